/*
 * Controls the altar window. On open, it fills the per-action parameter table with the page to
 * show and that page's data, then renders the matching view method. Button actions reload the
 * execution-history lists and re-render. m_open_history, set during open, decides whether backing
 * out of the history page closes the window or reopens the altar page.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class AltarCtl : BuildingBaseCtl {

    /// <summary>
    /// True only when this opening went straight to the history page.
    /// </summary>
    private bool m_open_history;

    /// <summary>
    /// 界面初始化
    /// </summary>
    IEnumerator action_init(Hashtable hash_param) 
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    /// <summary>
    /// 界面打开回调
    /// </summary>
    public override IEnumerator action_open(Hashtable hash_param)
    {
        // The caller may omit the building position. It is then looked up from the altar building
        // type and written into the argument table before the base open runs.
        if (!hash_param.ContainsKey("building_pos"))
        {
            int building_pos = BuildingModel.GetPosByType((int)BuildingModel.BuilingType.Altar);
            hash_param.Add("building_pos", building_pos);
        }

        yield return StartCoroutine(base.action_open(hash_param));

        // Reset on each open, so an earlier history-first opening does not change what the back
        // button does.
        m_open_history = false;

        int page_state;
        if (hash_param.ContainsKey("page_state"))
        {
            page_state = (int)hash_param["page_state"];
        }
        else
        {
            page_state = (int)AltarView.PageState.AltarPage;
        }
        // AddParam writes to the action's own table, which is where view_open reads page_state
        // from; hash_param itself is not changed.
        AddParam(hash_param, "page_state", page_state);//页面类型

        MdNetParam param = new MdNetParam(Const.s_server_url, "login_get");
        yield return StartCoroutine(NetProtocol.SyncRequest(param));
        int ret = NetProtocol.GetErrCode(param, true);
        if (ret != 0) // 时间同步不成功,关闭祭坛界面
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        }

        if (page_state == (int)AltarView.PageState.AltarPage)
        {
            AltarDetail altar_detail = AltarModel.GetAltarDetail();
            LevelHelpInfo help_info = HelpModel.GetHelpInfo(1000, m_building_detail.m_id, m_building_detail.m_level);
            AddParam(hash_param, "help_info", help_info);

            AddParam(hash_param, "altar_detail", altar_detail);
        }
        else if(page_state == (int)AltarView.PageState.ExecuteHistoryPage)
        {
            // Opening directly on history always starts on the executor tab, because btn_status is
            // fixed to ExecuteStatusBtn.
            m_open_history = true;
            List<AltarExecuteHistory> execute_history_list = AltarModel.GetAltarExecuteHistoryList();
            AddParam(hash_param, "execute_history_list", execute_history_list);
            AddParam(hash_param, "btn_status", (int)AltarView.ExecuteHistoryBtnStatus.ExecuteStatusBtn);
        }

        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
    }

    /// <summary>
    /// 点击返回按钮
    /// </summary>
    public IEnumerator action_back_btn(Hashtable hash_param)
    {
        // A null parameter is accepted, since action_execute then starts from an empty table.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// 点击记录按钮,前往卡牌记录界面
    /// </summary>
    public IEnumerator action_history_btn(Hashtable hash_param)
    {
        // Reached from the altar page, so m_open_history stays false and backing out returns to
        // the altar page.
        List<AltarExecuteHistory> execute_history_list = AltarModel.GetAltarExecuteHistoryList();
        AddParam(hash_param, "execute_history_list", execute_history_list);
        AddParam(hash_param, "btn_status", (int)AltarView.ExecuteHistoryBtnStatus.ExecuteStatusBtn); 
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// 点击执行记录界面返回
    /// </summary>
    public IEnumerator action_execute_back_btn(Hashtable hash_param)
    {
        if (m_open_history)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        }
        else
        {
            // Reopening with a null table lets action_open default page_state to the altar page.
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), null);
        }
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// 点击执行者按钮
    /// </summary>
    public IEnumerator action_execute_tab_btn(Hashtable hash_param)
    {
        // No btn_status is set here, because view_execute_tab_btn selects the executor tab
        // directly.
        List<AltarExecuteHistory> execute_history_list = AltarModel.GetAltarExecuteHistoryList();
        AddParam(hash_param, "execute_history_list", execute_history_list);
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// 点击被执行者按钮
    /// </summary>
    public IEnumerator action_be_execute_tab_btn(Hashtable hash_param)
    {
        List<AltarExecuteHistory> execute_history_list = AltarModel.GetAltarBeExecuteHistoryList();
        // Stored under a separate key, which SetBeExecuteTabStatus reads.
        AddParam(hash_param, "be_execute_history_list", execute_history_list);
        RenderView(hash_param);
        yield break;
    }
}
