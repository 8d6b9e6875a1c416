/*
 * Controls the window offering the dragon trial's violent mode. Opening reports how many of item
 * 835 the player owns, and the view then offers either a use button or a gem shop button. Use
 * sends the violent mode request with a render before and after it, so the view can cover the
 * button and then restore it. It then closes the window and refreshes DragonTrial.
 */
using System.Collections;
using UnityEngine;

public class GetViolentModelCtl : WindowBaseCtl 
{
	public override IEnumerator action_open( Hashtable map ) {
		yield return StartCoroutine(base.action_open(map));
		int num = ItemModel.GetItemOwn(835);
		AddParam(map, "own_num", num);
		RenderView(map);
	}	
	public override IEnumerator action_close(Hashtable map){		
		RenderView(map);					 
		yield break;
	}	
	public IEnumerator action_close_btn()
	{	
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
		yield break;
	}
	public IEnumerator action_go_gem_btn(Hashtable map)
	{		
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
		MsgManager.Broadcast(MsgHelper.Action("Iap", "action_open"));
		yield break;
	}
	public IEnumerator action_go_to_use_btn(Hashtable map)
	{						
		Transform button = (Transform)map["button"];
		int cur_times = 0;
		// The attack count is read from the config field if present. Otherwise it comes from the
		// current monster info and is stored, so later requests reuse the stored count.
		if(!ConfigUtil.HasField(ConfigType.DRAGON_TRIAL_ATTACK))
		{
			var tmp_monster = DragonTrialModel.GetDragonTrialMonsterInfo();
			cur_times = tmp_monster.m_cur_attack_times;
			ConfigUtil.ModifyField(ConfigType.DRAGON_TRIAL_ATTACK,new JSONObject(cur_times));
		}
		else
		{
			cur_times = ConfigUtil.GetIntField(ConfigType.DRAGON_TRIAL_ATTACK);
		}
		var net_param = DragonTrialModel.RequestViolentMode(cur_times);
		// Step 0 is rendered before the request and step 1 after it returns.
		AddParam(map, "request_step", 0);		
		AddParam(map, "button", button);
 		RenderView(map);
		// m_wait_time is set to 0.9 before the synchronous request runs.
		net_param.m_wait_time = 0.9f;
		yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
		AddParam(map, "request_step", 1);		
		AddParam(map, "button", button);
		RenderView(map);		
		// Both outcomes of the error code close this window and refresh DragonTrial.
		int err_code = NetProtocol.GetErrCode(net_param, true);		
		if(err_code != 0){			
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
			MsgManager.Broadcast(MsgHelper.Action("DragonTrial", "action_refresh"));
		}
		else
		{
			MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
			MsgManager.Broadcast(MsgHelper.Action("DragonTrial", "action_refresh"));		
		}
	}
}
