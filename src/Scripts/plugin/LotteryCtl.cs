/*
 * Drives a lottery window: each action_ method handles one UI event, usually sends a request
 * through NetProtocol.SyncRequest inside a coroutine, stops when the error code is nonzero, and
 * otherwise passes the map plus values added by AddParam to RenderView. action_open has to run
 * first because it loads m_lottery_info, which the claim and help handlers read. Several buttons
 * reopen the window by broadcasting "Lottery"/"action_open" with a "refresh" flag. The best-prize
 * handlers keep selection state across clicks so that a single expandable item toggles.
 */
using UnityEngine;
using System;
using System.Collections; 
using System.Collections.Generic;

public class LotteryCtl : WindowBaseCtl
{
	private LotteryInfo m_lottery_info;
	private int lucky_stone_id;
	
    /// <summary>
    /// Set by the last best-prize click or by action_arrow_bg, -1 until then, and reset by every
    /// open.
    /// </summary>
    private int m_cur_idx = -1;  //目标子项索引
    /// <summary>
    /// Together with m_is_open, records which best-prize item is currently expanded.
    /// </summary>
    private int m_last_sel_idx = -1;
    /// <summary>
    /// Becomes true after a successful chest open and blocks further single-chest clicks until
    /// action_open clears it.
    /// </summary>
    private bool m_chest_opened = false;

    /// <summary>
    /// Stays true when "login_get" fails, so the next open retries the request even without a
    /// "request" key.
    /// </summary>
    private bool m_need_request = false;
    private bool m_is_open = false;
	
	public override IEnumerator action_init(Hashtable map)
	{
		return base.action_init(map);		
	}
	
	public override IEnumerator action_open(Hashtable map)
	{
		ClearParam(map);
        // Reset on every open so that a selection from an earlier visit does not affect the first
        // toggle.
        m_cur_idx = -1;
        m_last_sel_idx = -1;
        if (map.ContainsKey("request"))
        {
            m_need_request = true;
        }

        if (m_need_request)
        {
            MdNetParam mdnp = new MdNetParam(Const.s_server_url, "login_get");
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
            int err_code = NetProtocol.GetErrCode(mdnp);
            if (err_code != 0)
            {
                yield break;
            }
            m_need_request = false;
        }

        //玩法前置要求，无封地时没有服务器列表，需要获取
        List<ServerBrief> svr_list = ServerModel.GetServerList();
        // The result of this request is not checked; the method continues to the render either
        // way.
        if (svr_list.Count == 0)
        {
            MdNetParam svr_param = ServerModel.Request();
            yield return StartCoroutine(NetProtocol.SyncRequest(svr_param));
        }
        
        // Read only after both possible requests have finished.
        m_lottery_info = LotteryModel.GetLotteryInfo();
        m_chest_opened = false;
        AddParam(map, "lottery_info", m_lottery_info);


        // The view always receives true for this key, whatever value the caller passed.
        if (map.ContainsKey("refresh"))
        {
            AddParam(map,"refresh",true);
        }
        
        RenderView(map);
        yield return false;
	}

    public override IEnumerator action_close(System.Collections.Hashtable map)
    {
	    RenderView(map);
        yield return false;
    }

    public IEnumerator action_close_btn (Hashtable map)
    {
        RenderView(map);
        yield return false;
    }

    public void action_back_btn(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action("Lottery","action_open"), new Hashtable());
    }

    public void action_activity_goal_reward_btn(Hashtable map)
    {
        RenderView(map);
    }

    //抽取界面_点击蓝盘普通抽取按钮
    public IEnumerator action_normal_draw_btn(Hashtable map)
    {
        // Skips the spin when m_result % 4 equals 2 and goes straight to RenderView. For example,
        // 6 gives 2 and skips the spin, while 5 gives 1 and spins.
        if (m_lottery_info.m_result % 4 != 2)
        {
            int require = LotteryModel.GetNormalRequireCount();
            int stone_id = 252;
            // One spin of kind 1, with the stone count taken from GetNormalRequireCount.
            MdNetParam spin_param = LotteryModel.RequestLotterySpin(1, 1, stone_id, require);
            yield return StartCoroutine(NetProtocol.SyncRequest(spin_param));
            int error_code = NetProtocol.GetErrCode(spin_param);
            if (error_code != 0)
            {
                yield break;
            }
        }
        RenderView(map);
        yield return false;
    }

    //跳转到获取幸运石界面
    public void action_get_stone_btn(Hashtable map)
    {
		MsgManager.Broadcast(MsgHelper.Action("LotteryStone", "action_open"), null);
		RenderView(map);
	}

    public IEnumerator action_activity_draw_btn(Hashtable map)
    {
        // Same request form as the crazy draw, with a count of 1 and GetOnceRequireCount.
        MdNetParam once_param = LotteryModel.RequestLotterySpin(2, 1, 252, LotteryModel.GetOnceRequireCount());
        yield return StartCoroutine(NetProtocol.SyncRequest(once_param));
        int error_code = NetProtocol.GetErrCode(once_param);
        if (error_code != 0)
        {
            yield break;
        }
        RenderView(map);
    }

    public IEnumerator action_activity_crazy_draw_btn(Hashtable map)
    {
        // Count of 10 with GetCrazyRequireCount. On failure, nothing is rendered.
        MdNetParam crazy_param = LotteryModel.RequestLotterySpin(2, 10, 252, LotteryModel.GetCrazyRequireCount());
        yield return StartCoroutine(NetProtocol.SyncRequest(crazy_param));
        int error_code = NetProtocol.GetErrCode(crazy_param);
        if (error_code != 0)
        {
            yield break;
        }
        RenderView(map);
    }

    //抽奖结果界面_点击抽奖奖品确认按钮
    public void action_prize_detail_ok_btn(Hashtable map)
    {
        // Sends the lottery type to the "data" tips handler, then reopens this window with
        // refresh. action_prize_claim_btn does exactly the same.
        Hashtable update_param = new Hashtable();
        update_param.Add("type", m_lottery_info.m_type);

        MsgManager.Broadcast(MsgHelper.Action("data", "action_lottery_tips"), update_param);

        Hashtable lottery_param = new Hashtable();
        lottery_param.Add("refresh", true);

        MsgManager.Broadcast(MsgHelper.Action("Lottery", "action_open"), lottery_param);
    }

    //处理宝箱菜单激活事件
    public IEnumerator action__d_chest_item(Hashtable map)
    {
        //宝箱已经点开后将不再接受其他宝箱点击事件
        if (m_chest_opened)
        {
            yield break;
        }

        // The "button" key is checked after ClearParam, and a missing key ends the handler
        // silently.
        ClearParam(map);
        if(!map.ContainsKey("button"))
        {
            yield break;
        }

        Transform button_trans = (Transform)map["button"];
        // The chest index is the first parameter of the button's name. int.Parse throws before any
        // request when the name does not hold a number.
        int chest_idx = int.Parse(Util.GetParamList(button_trans.name)[0]);
        // The request does not carry chest_idx; the index goes only to the view, after success.
        NetParam chest_param = LotteryModel.RequestLotteryOpenChest(1, 0, 252, LotteryModel.GetNormalRequireCount());
		yield return StartCoroutine(NetProtocol.SyncRequest(chest_param));
		int error_code = NetProtocol.GetErrCode(chest_param);
		if (error_code != 0)
		{
			yield break;
		}
        m_chest_opened = true;
        AddParam(map, "chest_idx", chest_idx);
        RenderView(map);
        yield return false;
    }

    //一键开启宝箱按钮
    public IEnumerator action_open_all_btn(Hashtable map)
    {
		// When the cost exceeds the gems held, the in-app purchase window opens and no request is
		// sent.
		if(LotteryModel.GetOpenallChestCost() > UserData.GetGems())
		{
			MsgManager.Broadcast(MsgHelper.Action("Iap", "action_open"), null);
			yield break;
		}
        NetParam chest_param = LotteryModel.RequestLotteryOpenChest(3, LotteryModel.GetOpenallChestCost(), 252, LotteryModel.GetNormalRequireCount());
        yield return StartCoroutine(NetProtocol.SyncRequest(chest_param));
        int error_code = NetProtocol.GetErrCode(chest_param);
        if (error_code != 0)
        {
            yield break;
        }
        // Also blocks single-chest clicks afterwards.
        m_chest_opened = true;
        RenderView(map);
        yield return false;
    }


    public void action_prize_claim_btn(Hashtable map)
	{
		Hashtable update_param = new Hashtable();
		update_param.Add("type", m_lottery_info.m_type);

		MsgManager.Broadcast(MsgHelper.Action("data", "action_lottery_tips"), update_param);

		Hashtable lottery_param = new Hashtable();
		lottery_param.Add("refresh", true);

		MsgManager.Broadcast(MsgHelper.Action("Lottery", "action_open"), lottery_param);
	}


    public IEnumerator action_lucky_point_claim_btn(Hashtable map)
    {
        // Unlike the chest handler, the button is checked before ClearParam.
        if (!map.ContainsKey("button"))
        {
            yield break;
        }
        ClearParam(map);
        //领取目标奖励
        Transform button_trans = (Transform)map["button"];
        // The goal row is the button's grandparent, and the row's name holds the goal index.
        Transform goal_trans = button_trans.parent.parent;
        int goal_idx = int.Parse(Util.GetParamList(goal_trans.name)[0]);
        MdNetParam claim_param = LotteryModel.RequestLotteryEventClaim(goal_idx);
        yield return StartCoroutine(NetProtocol.SyncRequest(claim_param));
        int error_code = NetProtocol.GetErrCode(claim_param);
        // Renders only on success; a failed claim leaves the view unchanged.
        if (error_code == 0)
        {
            AddParam(map, "goal_item_trans", goal_trans);
            RenderView(map);
        }
        yield return false;
    }

    //点击帮助按钮
    public void action_normal_help_btn(Hashtable map)
    {
        Hashtable map_param = new Hashtable();
        map_param.Add("src_type", 22);
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), map_param);
    }

    /// <summary>
    /// 活动窗口规则点击帮助按钮
    /// </summary>
    public void action_activity_help_btn(Hashtable map)
    {
        //根据活动类型决定是抽奖还是异域商人
        Hashtable map_param = new Hashtable();
        // Type 2 selects help source 23, and every other type selects 22.
        if (m_lottery_info.m_type == 2)
            map_param.Add("src_type", 23);
        else
            map_param.Add("src_type", 22);

        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), map_param);
    }

    //处理优先奖item点击事件
    public IEnumerator action__d_best_prize_item(Hashtable map)
    {
        // "cur_idx" arrives from action_arrow_bg; a real click parses the index from the item's
        // name instead.
        if (map.ContainsKey("cur_idx"))
        {
            m_cur_idx = (int)map["cur_idx"];
        }
        else
        {
            Transform item_trans = (Transform)map["button"];
            m_cur_idx = int.Parse(Util.GetParamList(item_trans.name)[0]);    //当前选中的子项
        }
        List<LotteryNormalBigItem> big_list = LotteryModel.GetBigItemList();
        if (big_list.Count < m_cur_idx + 1)
        {
            Debug.LogError("error,big_list.Count < m_cur_idx,big_list.Count = " + big_list.Count + ",m_cur_idx = " + m_cur_idx);
        }
        AddParam(map, "item_index", m_cur_idx);
        AddParam(map, "big_item", big_list[m_cur_idx]);
        // Example trace: the first click on item 3 finds last = -1, takes the else branch, opens
        // it and sets last = 3. A second click on 3 closes it, and a third opens it again.
        // Clicking item 5 while 3 is open opens 5 and makes it the selection.
        if (m_cur_idx == m_last_sel_idx && !m_is_open)
        {
            //是当前选中的item，并且是关闭的，由于item是关闭状态点击item的，打开它
            AddParam(map, "to_open", true);
            m_is_open = true;
        }
        else if (m_cur_idx == m_last_sel_idx && m_is_open)
        {
            //是当前选中的item，并且是打开的，由于item是打开状态的，关闭它
            AddParam(map, "to_open", false);
            m_is_open = false;
        }
        else
        {
            //不是当前选中的item，打开它
            AddParam(map, "to_open", true);
            m_last_sel_idx = m_cur_idx;
            m_is_open = true;
        }
        RenderView(map);
        yield break;
    }

    public IEnumerator action_arrow_bg(Hashtable map)
    {
        Hashtable param = new Hashtable();
        param.Add("cur_idx", m_cur_idx);
        // Replays the current index through the plugin's own best-prize handler. Because m_cur_idx
        // then equals m_last_sel_idx, this toggles the selected item open or closed.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action__d_best_prize_item"), param);

        yield break;
    }
}
