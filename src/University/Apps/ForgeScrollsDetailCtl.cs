/*
 * Drives the scroll detail window: each action runs its base step, adds values to the Hashtable
 * and calls RenderView so the paired view can draw them. Opening forwards the brief under
 * "srolls_brief", and a quality click parses the index from the button's name. Closing broadcasts
 * any stored callback once and then clears it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ForgeScrollsDetailCtl : WindowBaseCtl
{
	private string m_callback = string.Empty;

	private IEnumerator action_init( Hashtable hash_param )
	{
		yield return StartCoroutine( base.action_init(hash_param) );
	}
	public override IEnumerator action_open( Hashtable hash_param )
	{
		yield return StartCoroutine(base.action_open(hash_param));
		
		ScrollsEquipBrief srolls_brief = (ScrollsEquipBrief)hash_param["srolls_brief"];
		
		AddParam(hash_param, "srolls_brief", srolls_brief);
	
		RenderView(hash_param);
	}

	public override IEnumerator action_close( Hashtable hash_param )
	{
		yield return StartCoroutine(base.action_close(hash_param));

		if(!string.IsNullOrEmpty(m_callback))
		{
			MsgManager.Broadcast(m_callback , new Hashtable());
		}

		m_callback = string.Empty;
		
		RenderView( hash_param );
	}

	#region ACTION action_close_btn:关闭按钮点击动作
	public IEnumerator action_close_btn( Hashtable hash_param )
	{
		// Closing goes through a broadcast to the current plugin's action_close.
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());

		RenderView( hash_param );
		yield break;
	}
	#endregion 

	#region ACTION action__d_equip_item_quality_btn:装备部件品质点击按钮
	public IEnumerator action__d_equip_item_quality_btn( Hashtable hash_param )
	{
		Transform tran = (Transform)hash_param[ "button" ];
		List<string> param_list = Util.GetParamList(tran.name);
		int select_quality_index = 0;
		// The first parameter in the button name must parse as an integer; otherwise an error is
		// logged and nothing is rendered.
		if (!int.TryParse(param_list[0], out select_quality_index))
		{
			Debug.LogError("param error");
			yield break;
		}
		
		AddParam(hash_param, "select_quality_index", select_quality_index);
		
		RenderView( hash_param );
		yield break;
	}
	#endregion 

	#region ACTION action_guide_btn:引导按钮点击动作
	public IEnumerator action_guide_btn( Hashtable hash_param )
	{
		RenderView( hash_param );
		yield break;
	}
	#endregion 
}
