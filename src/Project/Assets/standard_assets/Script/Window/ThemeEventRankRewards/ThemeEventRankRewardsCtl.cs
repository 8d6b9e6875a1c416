/*
 * Controller for the rank rewards window. On open it reads reward_list from hash_param, defaults
 * is_alliance_theme to false when absent, writes both back and renders. It makes no server
 * request, so the caller must supply reward_list. The back button broadcasts this window's own
 * close action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ThemeEventRankRewardsCtl : WindowBaseCtl
{
    public ThemeEventRankRewardsCtl()
    {
    }

    IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        List<ThemeEventReward> reward_list = (List<ThemeEventReward>)hash_param["reward_list"];
		bool is_alliance_theme = false;
		if(hash_param.ContainsKey("is_alliance_theme"))
		{
			is_alliance_theme = (bool)hash_param["is_alliance_theme"];
		}
        AddParam(hash_param, "reward_list", reward_list);
		AddParam(hash_param,"is_alliance_theme",is_alliance_theme);		
        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
    }

    public IEnumerator action_rewards_list_back_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }
}
