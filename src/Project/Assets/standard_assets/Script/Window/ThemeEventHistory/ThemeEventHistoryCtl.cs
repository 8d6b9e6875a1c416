/*
 * Controller for the theme event history window, which has two modes chosen by the
 * "is_alliance_theme" key on open. On open it requests either the alliance history or the personal
 * history and closes the window on a nonzero error code. Otherwise it passes the brief event list,
 * re_pos and the mode to the view. Clicking an event row stores that event's detail in
 * m_last_select_event_detail, which the reward button later hands to ThemeEventRankRewards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ThemeEventHistoryCtl : WindowBaseCtl
{
    private bool m_is_alliance_theme = false;
    /// <summary>
    /// This is replaced on each event row click. action_rank_reward_btn reads its
    /// m_event_rewards_list.
    /// </summary>
    private HistoryThemeEventPlayerDetail m_last_select_event_detail = new HistoryThemeEventPlayerDetail();
    public ThemeEventHistoryCtl()
	{
	}

    IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
		
		// The mode is reset on every open, so an open without the key falls back to personal
		// history instead of keeping the previous mode.
		m_is_alliance_theme = false;
		if(hash_param.ContainsKey("is_alliance_theme"))
		{
			m_is_alliance_theme  = (bool)hash_param["is_alliance_theme"];
		}
		MdNetParam mdnp;
		if(m_is_alliance_theme)
		{
			mdnp = ThemeEventModel.RequestAllianceThemeEventHistory();
		}
		else
		{
        	mdnp = ThemeEventModel.RequestEventHistory();
		}
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp);
        if(err_code != 0)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
            yield break;
        }

		var event_list = ThemeEventModel.GetHistoryEventBriefList(m_is_alliance_theme);

        // re_pos defaults to true when absent and is always written back, so the view always finds
        // the key after a successful open.
        var re_pos = true;
        if(hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }

        AddParam(hash_param, "re_pos", re_pos);
        AddParam(hash_param, "event_list", event_list);
		AddParam(hash_param, "is_alliance_theme", m_is_alliance_theme);
        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
    }

	public IEnumerator action_history_list_back_btn(Hashtable hash_param)
	{
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
	}

	public IEnumerator action__d_event_list_item(Hashtable hash_param)
	{
        Transform m_item = (Transform)hash_param["button"];
        List<string> param = Util.GetParamList(m_item.name);
        // Event ids are parsed as long, while action__d_rank_list_item parses player ids as int.
        long id = long.Parse(param[0]);
		if(m_is_alliance_theme)
		{			
        	m_last_select_event_detail = ThemeEventModel.GetAllianceHistoryEventAllianceList(id);
		}
		else
		{
			m_last_select_event_detail = ThemeEventModel.GetHistoryEventPlayerList(id);
		}
        AddParam(hash_param, "event_rank_detail", m_last_select_event_detail);
        RenderView(hash_param);
        yield break;
	}
	public IEnumerator action__d_rank_list_item(Hashtable hash_param)
	{
        Transform m_item = (Transform)hash_param["button"];
        List<string> param = Util.GetParamList(m_item.name);
        int id = int.Parse(param[0]);
        Hashtable map = new Hashtable();
        map.Add("player_id", id);
        MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_open"), map);
        yield break;
	}
	public IEnumerator action_history_rank_detail_back_btn(Hashtable hash_param)
	{
        RenderView(hash_param);
        yield break;
	}

    public IEnumerator action_rank_reward_btn(Hashtable hash_param)
    {
		// hash_param is cleared so that only the mode and the last selected event's reward list
		// reach the rewards window.
		hash_param.Clear();
		hash_param.Add("is_alliance_theme",m_is_alliance_theme);
        hash_param.Add("reward_list",m_last_select_event_detail.m_event_rewards_list);

        MsgManager.Broadcast(MsgHelper.Action("ThemeEventRankRewards", "action_open"), hash_param);
        yield break;
    }
}
