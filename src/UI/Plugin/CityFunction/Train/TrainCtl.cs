/*
 * Drives a troop-training screen by handling action_ coroutines that receive a Hashtable, filling
 * it with model data and passing it to RenderView. The keys set here are the ones TrainView's
 * same-named view_ handlers read. action_open works out the building's function type and the
 * selected tab. TrainView.view_open then rebroadcasts one of the three tab actions, which query
 * TrainModel for the running training job and for the troops filtered by function type and tab.
 * The fields carry that state between calls, so the tab and button actions rely on action_open
 * having run first. Refresh, cancel and timer expiry all return through action_open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrainCtl : BuildingBaseCtl
{
    /// <summary>
    /// Function type of the building, passed with m_cur_status to GetTroopBriefListByFunctionType
    /// so the list only holds troops this building handles; it stays 0 when no building_pos was
    /// ever given.
    /// </summary>
    private int m_function_type = 0;
    /// <summary>
    /// Set true in action_open and false in action_close; action_train_btn_callback checks it after
    /// its delay so a window closed in the meantime is not rendered again.
    /// </summary>
    private bool m_window_open  = false;
    /// <summary>
    /// Holds a BUILDING_TROOP_STATUS tab value; action_refresh sends it back to action_open so a
    /// reload stays on the same tab.
    /// </summary>
    private int m_cur_status    = 0;
    private int m_cur_idx       = -1;
    /// <summary>
    /// Registers a listener that links the train-troop refresh message to this controller's
    /// action_refresh.
    /// </summary>
    public static void Init()
    {
        MsgManager.AddListener(MsgHelper.Action("refresh", "action_refresh_train_troop"), MsgHelper.Action("Train", "action_refresh"), false);
    }

    /// <summary>
    /// The base open runs to completion first, then the function type and tab are worked out and
    /// only train_status and re_position are put back into the table for the view.
    /// </summary>
    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        if(!this.gameObject.activeSelf)
            this.gameObject.SetActive(true);

        if(hash_param.ContainsKey("building_pos"))
        {
            int building_pos = (int)hash_param["building_pos"];
            BasicSpaceInfo space_info = CityModel.GetBasicSpaceInfo(building_pos);
            BuildingAttribute ba = BuildingModel.GetBuildingAttribute(space_info.m_building_id);
            m_function_type = ba.m_function_type;
        }

        // Runs after the building lookup, so a test_function_type entry overrides the building's
        // own value, e.g. building gives 2 and test gives 5, so 5 is used.
        if(hash_param.ContainsKey("test_function_type"))
        {
            m_function_type = (int)hash_param["test_function_type"];
        }

        // Defaults to NORMAL, so an empty table (as sent after a cancel) always opens on the
        // normal tab.
        m_cur_status = (int)BUILDING_TROOP_STATUS.NORMAL;
        if(hash_param.ContainsKey("train_status"))
        {
            m_cur_status = (int)hash_param["train_status"];
        }
        ClearParam(hash_param);

        AddParam(hash_param, "train_status", m_cur_status);

        //是否进行定位
        bool is_reposition = true;
        if(hash_param.ContainsKey("re_position"))
        {
            is_reposition = (bool)hash_param["re_position"];
        }
        AddParam(hash_param, "re_position", is_reposition);

        // Set before RenderView so the delayed button callback sees the window as open.
        m_window_open = true;
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Clearing the flag makes any pending action_train_btn_callback return without rendering.
    /// </summary>
    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param)); //手工操作事件的

        ClearParam(hash_param);
        m_window_open = false;
        RenderView(hash_param);
        yield break;
    }

    IEnumerator action_back_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        ClearParam(hash_param);
        RenderView(hash_param);
        yield break;
    }
#region TroopsList
    /// <summary>
    /// Training record from the last tab or callback fetch; cancel, speed-up and help all read its
    /// m_action_id, so those buttons need a tab action to have run.
    /// </summary>
    private TroopTrain m_troop_train;

    /// <summary>
    /// Keeps the troop from the last call that carried a "troop" key, so a later call without one
    /// reuses that earlier selection.
    /// </summary>
    private TroopBrief m_last_select_troop;
    IEnumerator action_train_item_list_train(Hashtable hash_param)
    {
        //选择士兵信息
        if(hash_param.ContainsKey("troop"))
        {
            TroopBrief troop = (TroopBrief)hash_param["troop"];
            m_last_select_troop = troop;
        }

        TroopDetail troop_detail = default(TroopDetail);
        troop_detail = TrainModel.GetTroopDetail(m_last_select_troop.m_id);

        //传递信息
        ClearParam(hash_param);
        AddParam(hash_param, "troop_detail", troop_detail);
        yield break;
    }

    #region 打开一个选择界面
    /// <summary>
    /// Reopens this plugin with re_position false so action_open passes that flag on instead of the
    /// default true.
    /// </summary>
    IEnumerator action_items_back_button(Hashtable hash_param)
    {
        Hashtable hash_table = new Hashtable();
        hash_table.Add("status", BUILDING_TROOP_STATUS.UPDATE);
        hash_table.Add("re_position", false);
        MsgManager.Broadcast(MsgHelper.Action("Train", "action_open"), hash_table);
        yield break;
    }

    /// <summary>
    /// The clicked item's name carries the troop id that TrainView.SetTrainItemValue prefixed onto
    /// it; the first parsed entry is taken, and int.Parse throws if it is not numeric.
    /// </summary>
    IEnumerator action__d_train_list_item(Hashtable hash_param)
    {
        Transform button = (Transform)hash_param["button"];
        List<string> param = Util.GetParamList(button.name);

        ClearParam(hash_param);
        AddParam(hash_param, "troop_id", int.Parse(param[0]));
        RenderView(hash_param);
        yield break;
    }
#endregion
    //------------------------------------------------
    //正在训练的士兵
    IEnumerator action_item_cancel_btn(Hashtable hash_param)
    {
        // Opens a confirm dialog whose confirm action is action_train_cancel on the current
        // plugin, so cancelling only happens after the player accepts.
        Hashtable err_param = new Hashtable();
        err_param.Add("status", 1);
        err_param.Add("content", DocmData.GetErrorDesc(10129));//是否立刻取消训练
        err_param.Add("confirm", MsgHelper.Action(m_cur_plugin, "action_train_cancel"));
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
        yield break;
    }

    IEnumerator action_item_speed_up_btn(Hashtable hash_param)
    {
        Hashtable hash_table = new Hashtable();
        long action_id =m_troop_train.m_action_id;
        hash_table.Add("action_id", action_id);
        // After a speed-up, action_refresh reopens the screen on the tab that was active.
        hash_table.Add("action_callback", MsgHelper.Action("Train", "action_refresh"));
        MsgManager.Broadcast(MsgHelper.Action("SpeedUp","action_open"), hash_table);
        yield break;
    }

    IEnumerator action_items_close_button(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("Train", "action_close"), null);
        yield break;
    }
#endregion
#region Training
    /// <summary>
    /// The three tab handlers differ only in the status they store. Each one defaults re_position
    /// to true unless the caller passed it, then fetches the training flag, current training record
    /// and troop list, and renders.
    /// </summary>
    IEnumerator action_normal_tab_btn(Hashtable hash_param)
    {
        ClearParam(hash_param);

        m_cur_status = (int)BUILDING_TROOP_STATUS.NORMAL;
        AddParam(hash_param, "train_status", m_cur_status);

        //是否进行定位
        bool is_reposition = true;
        if(hash_param.ContainsKey("re_position"))
        {
            is_reposition = (bool)hash_param["re_position"];
        }
        AddParam(hash_param, "re_position", is_reposition);

        //获得训练士兵相关信息
        bool is_training = TrainModel.HasTrainingTroop();
        AddParam(hash_param, "is_training", is_training);
        // Stored on the controller as well, because the cancel, speed-up and help buttons later
        // need its action id.
        m_troop_train = TrainModel.GetCurTrainingTroop();
        AddParam(hash_param, "troop_train", m_troop_train);

        List<TroopBrief> troop_brief_list = TrainModel.GetTroopBriefListByFunctionType(m_function_type, m_cur_status);
        AddParam(hash_param, "troop_brief_list", troop_brief_list);

        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Same steps as the normal tab with status SAVAGE.
    /// </summary>
    IEnumerator action_savage_tab_btn(Hashtable hash_param)
    {
        ClearParam(hash_param);

        m_cur_status = (int)BUILDING_TROOP_STATUS.SAVAGE;
        AddParam(hash_param, "train_status", m_cur_status);

        //是否进行定位
        bool is_reposition = true;
        if(hash_param.ContainsKey("re_position"))
        {
            is_reposition = (bool)hash_param["re_position"];
        }
        AddParam(hash_param, "re_position", is_reposition);

        //获得训练士兵相关信息
        bool is_training = TrainModel.HasTrainingTroop();
        AddParam(hash_param, "is_training", is_training);
        m_troop_train = TrainModel.GetCurTrainingTroop();
        AddParam(hash_param, "troop_train", m_troop_train);

        List<TroopBrief> troop_brief_list = TrainModel.GetTroopBriefListByFunctionType(m_function_type, m_cur_status);
        AddParam(hash_param, "troop_brief_list", troop_brief_list);

        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Same steps as the normal tab with status ELVES.
    /// </summary>
    IEnumerator action_elves_tab_btn(Hashtable hash_param)
    {
        ClearParam(hash_param);

        m_cur_status = (int)BUILDING_TROOP_STATUS.ELVES;
        AddParam(hash_param, "train_status", m_cur_status);

        //是否进行定位
        bool is_reposition = true;
        if(hash_param.ContainsKey("re_position"))
        {
            is_reposition = (bool)hash_param["re_position"];
        }
        AddParam(hash_param, "re_position", is_reposition);

        //获得训练士兵相关信息
        bool is_training = TrainModel.HasTrainingTroop();
        AddParam(hash_param, "is_training", is_training);
        m_troop_train = TrainModel.GetCurTrainingTroop();
        AddParam(hash_param, "troop_train", m_troop_train);

        List<TroopBrief> troop_brief_list = TrainModel.GetTroopBriefListByFunctionType(m_function_type, m_cur_status);
        AddParam(hash_param, "troop_brief_list", troop_brief_list);

        RenderView(hash_param);
        yield break;
    }


#endregion
    /// <summary>
    /// Opens the Error plugin with the given text; status defaults to 0, unlike the cancel confirm,
    /// which uses 1.
    /// </summary>
    private void SetErrorWindow(string content, int status = 0)
    {
        Hashtable err_param = new Hashtable();
        err_param.Add("status", status);
        err_param.Add("content", content);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
    }

    /// <summary>
    /// Sends the cancel request and waits for the reply. A nonzero error code stops here with no
    /// reopen. On success an empty table reopens the screen, which falls back to the NORMAL tab.
    /// </summary>
    public IEnumerator action_train_cancel(Hashtable map)
    {
        MdNetParam mdnp = TrainModel.RequestTroopTrainCancel(m_troop_train.m_action_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp, true);
        if (err_code != 0)
            yield break;

        MsgManager.Broadcast(MsgHelper.Action("Train", "action_open"), new Hashtable());
        yield break;
    }

    /// <summary>
    /// Reopens with RELOAD status and the current tab, e.g. a speed-up on the SAVAGE tab comes back
    /// to SAVAGE.
    /// </summary>
    public IEnumerator action_refresh(Hashtable map)
    {
        Hashtable hash_table = new Hashtable();
        hash_table.Add("status", BUILDING_TROOP_STATUS.RELOAD);
        hash_table.Add("train_status", m_cur_status);
        MsgManager.Broadcast(MsgHelper.Action("Train", "action_open"), hash_table);
        yield break;
    }
    /// <summary>
    /// Requests alliance help for the running training action and reopens the current plugin only
    /// when the reply has error code 0.
    /// </summary>
    IEnumerator action_item_help_btn(Hashtable hash_param)
    {
        MdNetParam mdnp = AllianceModel.RequestHelpSelf(m_troop_train.m_action_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp, true);
        if (err_code != 0)
            yield break;

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), null);
        yield break;
    }

    /// <summary>
    /// Waits 0.25 s before refreshing. It then rebuilds only the training flag, record and list
    /// without changing the tab or re_position, for view_train_btn_callback.
    /// </summary>
    IEnumerator action_train_btn_callback(Hashtable hash_param)
    {
        yield return new WaitForSeconds(0.25f);
        if(!m_window_open) yield break;

        ClearParam(hash_param);
        //获得训练士兵相关信息
        bool is_training = TrainModel.HasTrainingTroop();
        AddParam(hash_param, "is_training", is_training);
        m_troop_train = TrainModel.GetCurTrainingTroop();
        AddParam(hash_param, "troop_train", m_troop_train);

        List<TroopBrief> troop_brief_list = TrainModel.GetTroopBriefListByFunctionType(m_function_type, m_cur_status);
        AddParam(hash_param, "troop_brief_list", troop_brief_list);

        RenderView(hash_param);
        yield break;
    }
}
