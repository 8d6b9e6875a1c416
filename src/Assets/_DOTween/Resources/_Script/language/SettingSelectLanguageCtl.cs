/*
 * Controller for the language selection window. On open it loads the language list from
 * SettingModel and picks the starting selection from the caller's "select_id" or, failing that,
 * the saved language config. It then passes both to the view through the param table. Item clicks
 * read the language id back from the clicked row's object name and re-render with the new
 * selection. Confirm switches to the last selected id and broadcasts a system reload, while cancel
 * and the top-right button broadcast a close to this plugin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 选择语言 Ctl
/// </summary>
public class SettingSelectLanguageCtl:WindowBaseCtl
{
	/// <summary>
	/// Current selection, shared across calls: set on open and by every item click, then read by
	/// confirm.
	/// </summary>
	private int m_select_id;
	private string m_callback = string.Empty;
	
	private Hashtable m_callback_param = new Hashtable();

	public SettingSelectLanguageCtl()
	{
	}
	public override IEnumerator action_open(Hashtable hash_param)
	{
		yield return StartCoroutine(base.action_open(hash_param));
		List<PlayerLanguageItem> m_language_list = new List<PlayerLanguageItem>();
		m_language_list = SettingModel.GetPlayerLanguageList();
		if(hash_param.Contains("select_id")){
			this.m_select_id = (int)hash_param["select_id"];
		}else{
			this.m_select_id = ConfigUtil.GetIntField(ConfigType.LANGUAGE);
		}
		
		if(hash_param.Contains("callback"))
		{
			this.m_callback = (string)hash_param["callback"];
		}
		else
		{
			this.m_callback = string.Empty;
		}
		if(hash_param.Contains("callback_param"))
		{
			this.m_callback_param = (Hashtable)hash_param["callback_param"];
		}
		else
		{
			this.m_callback_param = new Hashtable();
		}
		
		// The table is rebuilt here so the view gets the two keys its SetContent casts without
		// checking: select_id and language_list.
		this.ClearParam(hash_param);
		AddParam(hash_param,"select_id",m_select_id);
		AddParam(hash_param,"language_list",m_language_list);  
		RenderView(hash_param);
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		RenderView(hash_param);
		yield break;
	}

	IEnumerator action_confrm_btn(Hashtable param)
	{
		int last_id = ConfigUtil.GetIntField(ConfigType.LANGUAGE);
		SettingModel.SwitchLanguage(m_select_id);
		MsgManager.Broadcast(MsgHelper.Action("system", "reload"), null);
		yield break;
	}

	IEnumerator action_cancel_btn(Hashtable param)
	{
		MsgManager.Broadcast( MsgHelper.Action( this.m_cur_plugin, "action_close" ),new Hashtable() );
		yield break;
	}


	public IEnumerator action_item_click_btn(Hashtable map)
	{
		Transform trans = (Transform)map["button"];
		// The view names each row by putting the language id through Util.AddParam, so the first
		// parsed value is that id.
		List<string> param = Util.GetParamList(trans.parent.name);
		if(param.Count<1)
		{
			Debuger.LogError("PlayerLangugeItemName = " + trans.parent.name);
			yield break;
		}
		// If the text is not numeric, TryParse writes 0 into m_select_id.
		int.TryParse(param[0],out m_select_id);

		AddParam(map,"select_id",m_select_id);

		RenderView(map);

		yield break;
	}

	public IEnumerator action_topright_button(Hashtable map)
	{
		MsgManager.Broadcast( MsgHelper.Action( this.m_cur_plugin, "action_close" ),new Hashtable() );
		yield break;
	}

	public IEnumerator action__d_language_item(Hashtable map)
	{
		Transform trans = (Transform)map["button"];
		List<string> param = Util.GetParamList(trans.name);
		// Same flow as the item click, but the id is read from the clicked transform's own name
		// instead of its parent's.
		int.TryParse(param[0],out m_select_id);
		AddParam(map,"select_id",m_select_id);
		RenderView(map);
		yield break;
	}
}
