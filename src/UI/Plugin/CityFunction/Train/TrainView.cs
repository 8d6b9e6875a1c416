/*
 * Renders the training screen. view_init prepares the named widgets and a vertical pooled troop
 * list. view_open picks the tab strip (type_3, which has an elves tab, or type_2) and asks the
 * controller for the stored tab. The view_ tab handlers then lay out the training banner and fill
 * the list from the table the controller built. While a troop is training, SetTrainingItemTabValue
 * shows it and starts a one-second SetInTraining timer that updates the progress bar and, when
 * time runs out, asks the controller to reopen on the same tab. Clicking a list item hands its
 * troop id, carried in the item's name, to the TrainTroops plugin.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TrainView : BuildingBaseView
{
    /// <summary>
    /// Widget names registered with m_ui_container in view_init; this has to happen before any
    /// lookup by these names.
    /// </summary>
    private static string[] needAddWidgetObj =
    {
        "train_list_tab", "training_list_tab", "Training_tab_btn", "lock_status", "normal_status",
        "no_troop_queue_status", "have_troop_queue_status",
        "train_list_panel", "train_list_root", "training_list_panel", "training_list_root",
        "train_top_left", "train_btn_group"
    };

    private TabGroup tab_train_item_group   = new TabGroup();
    /// <summary>
    /// Prefab name appended to m_item_path in DynamicLoadNode.
    /// </summary>
    private string train_item_name          = "troop_list_item";

    /// <summary>
    /// Optional; when missing, view_close hides the root widget directly instead of reversing the
    /// tween.
    /// </summary>
    private UIPlayTween play_tween = null;

    /// <summary>
    /// Pooled vertical list set up in view_init; SetTroopListInfo asks it for one item per troop.
    /// </summary>
    public InstantianObjList m_train_list_inst = new InstantianObjList();

    private GameObject train_list_obj     = null;

    #region build_default_params
    private int m_cur_status = 0;
    #endregion

    /// <summary>
    /// Only changed when the open table has "open_elves", so otherwise it keeps its value from the
    /// previous open; it picks the type_3 strip over type_2.
    /// </summary>
    private bool m_b_open_elves = false;

    private bool m_is_training = false;
    /// <summary>
    /// Read every second by SetInTraining, so it must stay the record currently shown in the
    /// banner.
    /// </summary>
    private TroopTrain m_troop_train;

    /// <summary>
    /// Kept so SetTrainItemValue can index it when filling each list item.
    /// </summary>
    private List<TroopBrief> m_troop_brief_list = null;

    private LevelHelpInfo m_help_info;
    /// <summary>
    /// Order matters here. Prepare runs before any named lookup, and DynamicLoadNode parents the
    /// loaded item prefab under train_list_item before Init takes that node as the list's template.
    /// </summary>
    public override void view_init(Hashtable map)
    {
        base.view_init(map);
        play_tween = this.m_trans.GetComponent<UIPlayTween>();

        m_ui_container.Prepare(needAddWidgetObj);
        tab_train_item_group.AddTab(m_ui_container["lock_status"].transform);
        tab_train_item_group.AddTab(m_ui_container["normal_status"].transform);
        
        DynamicLoadNode();
        m_train_list_inst.Init(m_ui_container["train_list_panel"].transform, m_ui_container["train_list_root"].transform,
                                m_ui_container["train_list_panel"]["train_list_item"].gameObject, 240, 200, 3, InstantianObjList.ScrollDirection.Vertical);
    }

    /// <summary>
    /// Loads the list-item prefab, removes its BoxCollider if it has one, and parents it under the
    /// template node; it also loads troop_simple_item into the training banner.
    /// </summary>
    public void DynamicLoadNode()
    {
        train_list_obj = ResourceManager.LoadInstantiate(m_item_path + train_item_name);
        BoxCollider train_list_bc = train_list_obj.GetComponent<BoxCollider>();
        if (train_list_bc != null)
            GameObject.DestroyObject(train_list_bc);

        UiUtil.SetParent(train_list_obj, m_ui_container["train_list_panel"]["train_list_item"].transform);

        GameObject troop_info_obj = ResourceManager.LoadInstantiate(m_item_path + "troop_simple_item");
        UiUtil.SetParent(troop_info_obj, m_ui_container["training_item_tab"]["healing_info_item"]["troop_simple_root"].transform);
    }

    /// <summary>
    /// train_status is cast without a check, which works because action_open always adds it. Only
    /// re_position is forwarded to the tab action. NORMAL and SAVAGE map to their own actions, and
    /// every other value, including ELVES, goes to the elves action.
    /// </summary>
    public override IEnumerator view_open(Hashtable map)
    {
        UiUtil.SetClickable(this.transform, true);
        Util.SetActive(m_trans, true);

        if(play_tween != null)
            play_tween.Play(true);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_set_building_info"), new Hashtable());
        m_cur_status = (int)map["train_status"];

        Hashtable param = new Hashtable();
        param.Add("re_position", map["re_position"]);

        if(map.ContainsKey("open_elves"))
        {
            m_b_open_elves = (bool)map["open_elves"];
        }

        if(m_b_open_elves)
        {
            m_ui_container["train_btn_group"]["type_3_tab"].SetTab();
        }
        else
        {
            m_ui_container["train_btn_group"]["type_2_tab"].SetTab();
        }

        if(m_cur_status == (int)BUILDING_TROOP_STATUS.NORMAL)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_normal_tab_btn"), param);
        }
        else if(m_cur_status == (int)BUILDING_TROOP_STATUS.SAVAGE)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_savage_tab_btn"), param);
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_elves_tab_btn"), param);
        }


        yield break;
    }

    /// <summary>
    /// Chains the layout from top to bottom. When training, the banner goes under building info,
    /// the buttons under the banner, and the top-left anchor under the buttons. Otherwise the
    /// banner is hidden and the buttons sit directly under building info.
    /// </summary>
    void SetTrainingInfo(Hashtable map)
    {
        m_is_training = (bool)map["is_training"];

        if(m_is_training)
        {
            m_ui_container["training_item_tab"].active = true;
            SetTrainingItemTabValue(map);
            UiUtil.SetWidgetUpDown(m_ui_container["building_info_root"].transform, m_ui_container["training_item_tab"].transform, 2, true);
            UiUtil.SetWidgetUpDown(m_ui_container["training_item_tab"].transform, m_ui_container["train_btn_group"].transform, -10, true);
            UiUtil.SetWidgetUpDown(m_ui_container["train_btn_group"].transform, m_ui_container["train_top_left"].transform, -10, true);
            // The list root moves by the same offset as the panel's top_left marker, e.g. an
            // anchor 50 units below the marker shifts the root 50 down. The marker is snapped on
            // the next line because this offset needs its old position.
            m_ui_container["train_list_panel"]["train_list_root"].transform.position += m_ui_container["train_top_left"].transform.position - m_ui_container["train_list_panel"]["top_left"].transform.position;
            m_ui_container["train_list_panel"]["top_left"].transform.position = m_ui_container["train_top_left"].transform.position;
        }
        else
        {
            m_ui_container["training_item_tab"].active = false;
            UiUtil.SetWidgetUpDown(m_ui_container["building_info_root"].transform, m_ui_container["train_btn_group"].transform, -10, true);
            UiUtil.SetWidgetUpDown(m_ui_container["train_btn_group"].transform, m_ui_container["train_top_left"].transform, -10, true);
            m_ui_container["train_list_panel"]["train_list_root"].transform.position += m_ui_container["train_top_left"].transform.position - m_ui_container["train_list_panel"]["top_left"].transform.position;
            m_ui_container["train_list_panel"]["top_left"].transform.position = m_ui_container["train_top_left"].transform.position;
        }
        // Called after the move so the list refreshes against the new positions.
        m_train_list_inst.UpdateCamera(true);
    }

    void SetTrainingItemTabValue(Hashtable map)
    {
        m_troop_train = (TroopTrain)map["troop_train"];

        // An m_id of -1 means no troop is training; returning here also skips starting the timer.
        if(m_troop_train.m_id == -1)  return;
        
        m_ui_container["training_item_tab"]["troop_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 64);
        m_ui_container["training_item_tab"]["troop_icon"].icon = m_troop_train.m_icon_name;
        TroopBrief troop_brief = TrainModel.GetTroopBriefSimpleById(m_troop_train.m_id);
        UiUtil.SetTroopType(m_ui_container["training_item_tab"]["troop_type_icon"],  troop_brief.m_category, troop_brief.m_tier, m_ui_container["training_item_tab"]["gem_root"].transform);
        m_ui_container["training_item_tab"]["num_desc"].text = DocmData.GetEscLabel(61, Util.LongValueToCommaString(m_troop_train.m_num));
        // Shows either the help button or the speed-up button, depending on the record's
        // action_btn_type.
        if(m_troop_train.action_btn_type == (int)ACTION_BTN_TYPE.HELP_BTN)
        {
            m_ui_container["training_item_tab"]["item_help_btn"].SetTab();
        }
        else
        {
            m_ui_container["training_item_tab"]["item_speed_up_btn"].SetTab();
        }

        //设置进度条和剩余时间
        ActionDetail action_detail = ActionModel.GetActionDetail(m_troop_train.m_action_id, 4);
        
        // The bar shows the elapsed fraction. With cost 600 s and 150 s left, 150/600 = 0.25
        // remaining gives a slider of 0.75. A cost of 0 fills the bar to avoid dividing by zero.
        // When time is already negative, the bar and text are left as they were.
        long left_time = action_detail.m_time_end - TimerManager.GameTime();
        if(left_time >= 0)
        {
            if(action_detail.m_time_cost == 0)
            {
                m_ui_container["training_item_tab"]["item_progress_bar"].sliderValue = 1;
            }else
            {
                m_ui_container["training_item_tab"]["item_progress_bar"].sliderValue = ConvertSliderValue((float)left_time / (float)action_detail.m_time_cost);
            }
            m_ui_container["training_item_tab"]["time_desc"].text = Util.SecToDHMS(left_time);
        }
        // Cancelling first stops repeated renders from stacking timers; the new timer first fires
        // after 1 s and then every 1 s.
        CancelInvoke("SetInTraining");
        InvokeRepeating("SetInTraining", 1, 1);
    }

    /// <summary>
    /// The cast requires the key to be present. A non-empty list gets one pooled item per troop,
    /// filled by index; an empty list shows the no_train_list_lb tab instead.
    /// </summary>
    void SetTroopListInfo(Hashtable map)
    {
        m_troop_brief_list = (List<TroopBrief>)map["troop_brief_list"];

        if (m_troop_brief_list.Count > 0)
        {
            m_ui_container["train_tab_root"]["train_list_tab"]["train_list_panel"].SetTab();

            List<Transform> train_troop_trans_list = new List<Transform>();
            m_train_list_inst.GopInstantiate(m_troop_brief_list.Count, ref train_troop_trans_list, true);

            for (int i = 0; i < m_troop_brief_list.Count; i++)
            {
                SetTrainItemValue(train_troop_trans_list[i], i);
            }
        }else
        {
            m_ui_container["train_tab_root"]["train_list_tab"]["no_train_list_lb"].SetTab();
        }
    }


    /// <summary>
    /// Turns off clicks, then reverses the open tween or, without one, hides the root immediately.
    /// </summary>
    public override IEnumerator view_close(Hashtable hash_param)
    {
        BoxCollider box_collider = UiUtil.SetClickable(this.transform, false);
        if (box_collider != null) box_collider.enabled = true;

        if (play_tween != null)
        {
            play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }

        yield break; 
    }

    //返回城区
    IEnumerator view_back_btn(Hashtable map)
    {
        yield break;
    }

    //训练取消
    IEnumerator view_item_cancel_btn(Hashtable map)
    {
        yield break;
    }

#region Training
    /// <summary>
    /// Highlights the normal tab in whichever strip view_open chose, then lays out the banner and
    /// fills the list.
    /// </summary>
    IEnumerator view_normal_tab_btn(Hashtable map)
    {
        m_cur_status = (int)map["train_status"];
        bool re_postion = (bool)map["re_position"];

        if(m_b_open_elves)
        {
            m_ui_container["type_3_tab"]["normal_tab_btn"].SetButton();
        }
        else
        {
            m_ui_container["type_2_tab"]["normal_tab_btn"].SetButton();
        }

        SetTrainingInfo(map);
        SetTroopListInfo(map);
        yield break;
    }

    /// <summary>
    /// Same as the normal tab handler, highlighting savage_tab_btn.
    /// </summary>
    IEnumerator view_savage_tab_btn(Hashtable map)
    {
        m_cur_status = (int)map["train_status"];
        bool re_postion = (bool)map["re_position"];

        if(m_b_open_elves)
        {
            m_ui_container["type_3_tab"]["savage_tab_btn"].SetButton();
        }
        else
        {
            m_ui_container["type_2_tab"]["savage_tab_btn"].SetButton();
        }

        SetTrainingInfo(map);
        SetTroopListInfo(map);
        yield break;
    }


    /// <summary>
    /// Always uses the type_3 strip, the only one these handlers address with an elves tab.
    /// </summary>
    IEnumerator view_elves_tab_btn(Hashtable map)
    {
        m_cur_status = (int)map["train_status"];
        bool re_postion = (bool)map["re_position"];
        m_ui_container["type_3_tab"]["elves_tab_btn"].SetButton();

        SetTrainingInfo(map);
        SetTroopListInfo(map);

        yield break;
    }
#endregion

    /// <summary>
    /// Prefixes the troop id onto the item's name, which the controller's click action reads back
    /// as the first parameter. m_can_train picks either the normal tab with the mask removed or the
    /// lock tab with the lock mask.
    /// </summary>
    void SetTrainItemValue(Transform trans, int idx)
    {
        trans.name = Util.AddParam(m_troop_brief_list[idx].m_id) + trans.name;

        m_ui_container[trans]["troop_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 63);
        m_ui_container[trans]["troop_list_item"]["troop_icon"].icon = m_troop_brief_list[idx].m_icon_name;

        UiUtil.SetTroopType(m_ui_container[trans]["troop_list_item"]["troop_type_icon"], m_troop_brief_list[idx].m_category, m_troop_brief_list[idx].m_tier, m_ui_container[trans]["troop_list_item"]["gem_root"].transform);

        m_ui_container[trans]["troop_list_item"]["troop_name_desc"].text = m_troop_brief_list[idx].m_name;
        m_ui_container[trans]["troop_list_item"]["item_own_lb"].text = Util.LongValueToCommaString(m_troop_brief_list[idx].m_own);

        if(m_troop_brief_list[idx].m_can_train)
        {
            m_ui_container[trans]["normal_status"].SetTab();
            UiUtil.SetUnLockMask(m_ui_container[trans]["troop_list_item"].transform);
        }
        else
        {
            m_ui_container[trans]["lock_status"].SetTab();
            UiUtil.SetLockMask(m_ui_container[trans]["troop_list_item"].transform);
        }
    }

    /// <summary>
    /// Opens TrainTroops with the id the controller parsed from the item name and the current tab
    /// as cur_status.
    /// </summary>
    void view__d_train_list_item(Hashtable map)
    {
        Hashtable param = new Hashtable();
        param.Add("troop_id", map["troop_id"]);
        param.Add("cur_status", m_cur_status);
        MsgManager.Broadcast(MsgHelper.Action("TrainTroops", "action_open"), param);
        
    }

    /// <summary>
    /// Repeats SetTrainingInfo's layout but fills the list first; the table comes from the
    /// controller's delayed callback.
    /// </summary>
    IEnumerator view_train_btn_callback(Hashtable hash_param)
    {
        m_is_training = (bool)hash_param["is_training"];

        SetTroopListInfo(hash_param);

        if(m_is_training)
        {
            m_ui_container["training_item_tab"].active = true;
            SetTrainingItemTabValue(hash_param);
            UiUtil.SetWidgetUpDown(m_ui_container["building_info_root"].transform, m_ui_container["training_item_tab"].transform, 2, true);
            UiUtil.SetWidgetUpDown(m_ui_container["training_item_tab"].transform, m_ui_container["train_btn_group"].transform, -10, true);
            UiUtil.SetWidgetUpDown(m_ui_container["train_btn_group"].transform, m_ui_container["train_top_left"].transform, -10, true);
            m_ui_container["train_list_panel"]["train_list_root"].transform.position += m_ui_container["train_top_left"].transform.position - m_ui_container["train_list_panel"]["top_left"].transform.position;
            m_ui_container["train_list_panel"]["top_left"].transform.position = m_ui_container["train_top_left"].transform.position;
        }
        else
        {
            m_ui_container["training_item_tab"].active = false;
            UiUtil.SetWidgetUpDown(m_ui_container["building_info_root"].transform, m_ui_container["train_btn_group"].transform, -10, true);
            UiUtil.SetWidgetUpDown(m_ui_container["train_btn_group"].transform, m_ui_container["train_top_left"].transform, -10, true);
            m_ui_container["train_list_panel"]["train_list_root"].transform.position += m_ui_container["train_top_left"].transform.position - m_ui_container["train_list_panel"]["top_left"].transform.position;
            m_ui_container["train_list_panel"]["top_left"].transform.position = m_ui_container["train_top_left"].transform.position;
        }
        m_train_list_inst.UpdateCamera(true);
        yield break;
    }


    /// <summary>
    /// Stops itself when there is no training troop, the banner is hidden, or the banner's y scale
    /// is 0. Otherwise it recomputes the bar. Once time runs out, it reopens Train on the current
    /// tab. If nothing is training after that, the banner gets hidden and the next tick cancels the
    /// timer.
    /// </summary>
    private void SetInTraining()
    {
        if(m_troop_train.m_id == -1 || !m_ui_container["training_item_tab"].active || m_ui_container["training_item_tab"].transform.localScale.y == 0)
        {
            CancelInvoke("SetInTraining");
            return;
        }

        ActionDetail action_detail = ActionModel.GetActionDetail(m_troop_train.m_action_id, 4);
        
        long left_time = action_detail.m_time_end - TimerManager.GameTime();
        if(left_time >= 0)
        {
            if(action_detail.m_time_cost == 0)
            {
                m_ui_container["training_item_tab"]["item_progress_bar"].sliderValue = 1;
            }else
            {
                m_ui_container["training_item_tab"]["item_progress_bar"].sliderValue = ConvertSliderValue((float)left_time / (float)action_detail.m_time_cost);
            }
            m_ui_container["training_item_tab"]["time_desc"].text = Util.SecToDHMS(left_time);
        }else
        {
            Hashtable map = new Hashtable();
            map["train_status"] = m_cur_status;
            MsgManager.Broadcast(MsgHelper.Action("Train", "action_open"), map);
        }
    }

    /// <summary>
    /// Converts a remaining fraction into an elapsed one, e.g. 0.25 becomes 0.75; there is no
    /// clamping, so a value above 1 gives a negative slider.
    /// </summary>
    private float ConvertSliderValue(float left)
    {
        return 1 - left;
    }
}
