/*
 * Drives the alliance mission window. Each action_* coroutine takes a Hashtable, reads data
 * through AllianceMissionModel or AllianceModel (after a request where needed), adds the view's
 * keys with AddParam and ends with RenderView. Actions that lead to other windows broadcast to
 * those plugins instead. action_open makes the mission request first and closes the window through
 * its own action_close when that request fails. m_mission_detail keeps the detail from the last
 * read, so action_view_btn can pass on its rank rewards without another request. Member rows open
 * PlayerInfo with an id taken from the button's name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AllianceMissionCtl : WindowBaseCtl
{
    /// <summary>
    /// Starts as an empty EventDetail so action_view_btn has an object even before any read; it is
    /// replaced on every GetMissionDetail call.
    /// </summary>
    private EventDetail m_mission_detail = new EventDetail();
    /// <summary>
    /// Contribution list from the last member request that succeeded.
    /// </summary>
    private List<PlayerBrief> m_alliance_member_list = new List<PlayerBrief>();

    public AllianceMissionCtl() { }

    /**
     * @brief 初始化
     */
    private IEnumerator action_init(Hashtable hash_param)
    {
        // The base init runs to completion before this coroutine ends.
        yield return base.StartCoroutine(base.action_init(hash_param));
        yield break;
    }

    /**
     * @brief 开啟
     */
    public override IEnumerator action_open(Hashtable hash_param)
    {
        // The base open finishes before the request, so the window is set up even when a failed
        // request closes it again.
        yield return base.StartCoroutine(base.action_open(hash_param));

        // 請求同盟主線任務
        MdNetParam mdnp = AllianceMissionModel.RequestAllianceMissionInfo();
        yield return base.StartCoroutine(NetProtocol.SyncRequest(mdnp));
        // Any non-zero code is a failure: the window closes through its own action_close with a
        // null map, and nothing is rendered.
        int err_code = NetProtocol.GetErrCode(mdnp);
        if (err_code != 0)
        {
            // 关闭同盟详情
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
            yield break;
        }

        // Defaults to the detail page when the caller passes no page_state; a given value is
        // unboxed to MISSION_PAGE.
        MISSION_PAGE page_state = MISSION_PAGE.MISSION_DETAIL_PAGE;
        if (hash_param.ContainsKey("page_state"))
        {
            page_state = (MISSION_PAGE)hash_param["page_state"];
        }

        // 同盟進度
        m_mission_detail = AllianceMissionModel.GetMissionDetail();
        // Read after the request, so the model already holds the reply's data.
        AddParam(hash_param, "mission_detail", m_mission_detail);

        // Only the detail page gets tab_state (Tab_1). The member page, or any other value, leaves
        // just mission_detail and page_state.
        switch (page_state)
        {
            case MISSION_PAGE.MISSION_DETAIL_PAGE:
                AddParam(hash_param, "tab_state", AllianceDetailTab.Tab_1);
                break;
            case MISSION_PAGE.ALLI_MEMBER_PAGE:
                break;
        }

        // Written back even when it was defaulted, so the view always finds page_state.
        AddParam(hash_param, "page_state", page_state);

        RenderView(hash_param);

        yield break;
    }

    /**
     * @brief 關閉
     */
    public override IEnumerator action_close(Hashtable hash_param)
    {
        // Closing renders the map as given and makes no request.
        RenderView(hash_param);
        yield break;
    }

    /**
     * @brief 按下頁籤
     */
    public IEnumerator action_alliance_mission_tab_btn(Hashtable hash_param)
    {
        // Reads the model's cached detail again; no request is sent on a tab press.
        m_mission_detail = AllianceMissionModel.GetMissionDetail();
        AddParam(hash_param, "mission_detail", m_mission_detail);
        RenderView(hash_param);
        yield break;
    }

    /**
     * @brief 點擊貢獻
     */
    public IEnumerator action_solo_history_tab_btn(Hashtable hash_param)
    {
        // Requests the members of the player's own alliance. The contribution list is read from
        // AllianceMissionModel only after this request succeeds.
        MdNetParam mdnp = AllianceModel.RequestMembers(UserData.GetAllianceId());
        yield return base.StartCoroutine(NetProtocol.SyncRequest(mdnp));
        bool has_net_error = (NetProtocol.GetErrCode(mdnp) == 0) ? false : true;
        if (has_net_error == false)
        {
            m_alliance_member_list = AllianceMissionModel.GetAllianceHistoryContributionList();
            AddParam(hash_param, "alliance_member_list", m_alliance_member_list);
            // re_pos is added only on success, together with the list.
            AddParam(hash_param, "re_pos", true);
        }
        else
        {
            // On failure the whole window closes, with an empty Hashtable rather than null, and
            // RenderView is skipped.
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
            yield break;
        }
        RenderView(hash_param);

        yield break;
    }

    /**
     * @brief 点击查看排名
     */
    public IEnumerator action_view_btn(Hashtable hash_param)
    {
        // Opens EventReward with the cached detail's m_rank_reward. No request is made, so it
        // shows whatever the last open or refresh read.
        Hashtable map = new Hashtable();
        map.Add("page_status", EVENT_REWARD_PAGE_STATUS.ALLIANCE_ALL);
        map.Add("reward_list", m_mission_detail.m_rank_reward);
        MsgManager.Broadcast(MsgHelper.Action("EventReward", "action_open"), map);
        yield break;
    }

    /**
     * @brief 查看成员詳細介面
     */
    public IEnumerator action_member_view_btn(Hashtable hash_param)
    {
        RenderView(hash_param);

        yield break;
    }

    /**
     * @brief 歷史成員清單物件回呼
     */
    public IEnumerator action__d_history_list_item(Hashtable hash_param)
    {
        // 參數處理
        Transform button = hash_param["button"] as Transform;
        // The row's id is the first parameter packed into the button name. An empty parameter list
        // throws on param[0].
        List<string> param = Util.GetParamList(button.name);

        int id = 0;
        // If the text doesn't parse, id stays 0 and PlayerInfo opens with player_id 0.
        int.TryParse(param[0], out id);

        // 將要觀看的成員id
        Hashtable map = new Hashtable();
        map.Add("player_id", id);
        MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_open"), map);

        // Renders after the broadcast, with the row's map unchanged.
        RenderView(hash_param);

        yield break;
    }

    /**
     * @brief 刷新主線任務詳情
     */
    public IEnumerator action_refresh_mission_detail(Hashtable hash_param)
    {
        // 請求同盟主線任務
        MdNetParam mdnp = AllianceMissionModel.RequestAllianceMissionInfo();
        // On failure the view is left as it was; unlike action_open, the window stays open.
        yield return base.StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp);
        if (err_code != 0)
        {
            yield break;
        }

        // 同盟進度
        m_mission_detail = AllianceMissionModel.GetMissionDetail();
        AddParam(hash_param, "mission_detail", m_mission_detail);

        RenderView(hash_param);

        yield break;
    }

    /**
     * @brief 点击返回主线任务界面 按钮
     */
    public IEnumerator action_mission_detail_back_btn(Hashtable hash_param)
    {
        // Closes through the controller's own action_close, then renders the map as given.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);

        RenderView(hash_param);

        yield break;
    }


    /**
     * @brief 點擊查看成員詳情
     */
    public IEnumerator action__d_member_list_item(Hashtable hash_param)
    {
        // 參數處理
        Transform button = hash_param["button"] as Transform;
        List<string> param = Util.GetParamList(button.name);

        int uid = 0;
        int.TryParse(param[0], out uid);


        // 將要觀看的成員id
        Hashtable map = new Hashtable();
        map.Add("player_id", uid);
        MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_open"), map);

        RenderView(hash_param);

        yield break;
    }

    /**
     * @brief 点击返回到主线任务详情界面
     */
    public IEnumerator action_member_back_btn(Hashtable hash_param)
    {
        // Going back reruns the mission request through action_refresh_mission_detail instead of
        // rendering here. If that request fails, nothing is redrawn.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_refresh_mission_detail"), null);
        
        yield break;
    }



	public IEnumerator action_alliance_detail_tab_btn(Hashtable hash_param)
	{
		// ClearParam runs before the two AddParam calls, so whatever it removes cannot take
		// mission_detail or page with it. The three tab actions differ only in page: 0 detail, 1
		// goal, 2 member.
		ClearParam(hash_param);

		m_mission_detail = AllianceMissionModel.GetMissionDetail();
		AddParam(hash_param, "mission_detail", m_mission_detail);

		AddParam(hash_param, "page", 0);

		RenderView(hash_param);

		yield break;
	}

	public IEnumerator action_alliance_goal_tab_btn(Hashtable hash_param)
	{
		ClearParam(hash_param);

		m_mission_detail = AllianceMissionModel.GetMissionDetail();
		AddParam(hash_param, "mission_detail", m_mission_detail);

		AddParam(hash_param, "page", 1);

		RenderView(hash_param);

		yield break;
	}

	public IEnumerator action_alliance_member_tab_btn(Hashtable hash_param)
	{
		ClearParam(hash_param);

		m_mission_detail = AllianceMissionModel.GetMissionDetail();
		AddParam(hash_param, "mission_detail", m_mission_detail);

		AddParam(hash_param, "page", 2);

		RenderView(hash_param);

		yield break;
	}

	/**
     * @brief 點擊查看同盟成員詳情
     */
	public IEnumerator action__d_member_item(Hashtable hash_param)
	{
		// 參數處理
		Transform button = hash_param["button"] as Transform;
		// Same id parsing as the history row: the first name parameter, or 0 when it doesn't
		// parse.
		List<string> param = Util.GetParamList(button.name);

		int uid = 0;
		int.TryParse(param[0], out uid);

		// 將要觀看的成員id
		Hashtable map = new Hashtable();
		map.Add("player_id", uid);
		MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_open"), map);

		RenderView(hash_param);

		yield break;
	}
}
