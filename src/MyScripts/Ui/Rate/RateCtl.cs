/*
 * Controls the rating prompt. Opening reads the reward count from UserData and hands it to the
 * view as reward_count. The rate button sends a rating_reward_collect request with that count as
 * key0, without waiting for its result. It then opens the escaped app URL from MaintainModel and
 * closes the window through the Rate close action.
 */
using System;
using System.Collections;
using UnityEngine;

public class RateCtl : WindowBaseCtl
{
	public override IEnumerator action_init(Hashtable map)
	{
		return base.action_init(map);
	}

	public override IEnumerator action_open(Hashtable map)
	{
		int reward_count = UserData.GetRatingReward();
		this.AddParam(map, "reward_count", reward_count);
		this.RenderView(map);
		yield return false;
	}

	public override IEnumerator action_close(Hashtable map)
	{
		this.RenderView(map);
		yield return false;
	}

	public void action_close_btn(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action("Rate", "action_close"), new Hashtable());
	}

	public IEnumerator action_rate_btn(Hashtable map)
	{
		MdNetParam net_param = new MdNetParam(Const.s_server_url, "rating_reward_collect", 0, false, false, false, false, false);
		int reward_count = UserData.GetRatingReward();
		net_param.AddParam("key0", reward_count);
		NetProtocol.AsyncRequest(net_param);
		MaintainInfo maintain = MaintainModel.GetMaintain();
		Application.OpenURL(Uri.EscapeUriString(maintain.m_app_url));
		MsgManager.Broadcast(MsgHelper.Action("Rate", "action_close"), new Hashtable());
		yield return false;
	}
}
