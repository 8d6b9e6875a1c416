/*
 * Drives a speed-up window that lists items able to shorten a running action's remaining time,
 * shows a progress bar and countdown, and switches between a normal and a free layout. view_open
 * and view_refresh_window read the action id, an optional action type and the item list from the
 * message table. SetItemListInfo then builds one row per item, fills each through
 * SetSpeedUpItemValue, sizes the list and the scroll camera collider, and starts a once-per-second
 * CheckTaskStatus poll. That poll either broadcasts a refresh or close for the action, or switches
 * tabs and updates the countdown. Button clicks gray every button and show a loading animation
 * keyed by the current button type until view_reset_btn restores them, while Update watches the
 * scroll camera to pin a free-time header when the free row scrolls out of view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class SpeedUpView: WindowBaseView
{
    CameraView m_camera_view = new CameraView();

    ObjInstantian m_obj_ins = new ObjInstantian();

    private UIPlayTween play_tween;

    /// <summary>
    /// Scroll info for the free_root header; its starting x is captured once in view_init, and it
    /// is handed to the camera manager both when the status camera is taken and when it is
    /// returned.
    /// </summary>
    private ScrollInfo m_camera_scroll;

    /// <summary>
    /// Replaced at the end of every SetItemListInfo by the camera manager's result and handed back
    /// in view_close.
    /// </summary>
    private CameraQueueObj m_status_camera = new CameraQueueObj();

    Transform m_free_tran;//仅当有免费时使用
    /// <summary>
    /// The desc1 label inside the free row; its bounds in m_free_tran_bounds are measured once per
    /// list rebuild and feed IsFreeTransInView.
    /// </summary>
    Transform m_free_tran_lb;
    Transform m_item_panel;
    UITransform m_free_root_uitrans;

    /// <summary>
    /// Collider on the list's scroll camera; each rebuild resizes it to the span of the list's
    /// corner markers, and IsFreeTransInView treats it as the visible window.
    /// </summary>
    BoxCollider m_camera_bc;
    Bounds m_free_tran_bounds;
    /// <summary>
    /// Camera local position at the last visibility check; Update calls CameraMoveCallback only
    /// after the camera has moved more than 0.1 from it.
    /// </summary>
    Vector3 m_last_camera_pos;

    /// <summary>
    /// Stays -1 until GetHashParam runs; m_action_type is only set when the table carries
    /// action_type, so a later table without it keeps the earlier value.
    /// </summary>
    long m_action_id = -1;
    int m_action_type = -1;
    Transform m_camera_trans;
    /// <summary>
    /// Reset to SPEED_UP on every open; it keys both the loading animation in m_load_list and the
    /// waiting check in SetGrayBtn.
    /// </summary>
    BUTTON_TYPE m_cur_btn_type = BUTTON_TYPE.SPEED_UP;
    TabGroup m_speedup_tabgrp = new TabGroup();
    List<Item> m_item_list;
    /// <summary>
    /// Holds one loading animation per button type; entries are passed to
    /// NetParamCtlModel.CleanLoadAnim before a new one is added and whenever a reply or rebuild
    /// arrives.
    /// </summary>
    Dictionary<BUTTON_TYPE, GameObject> m_load_list = new Dictionary<BUTTON_TYPE, GameObject>();

    /// <summary>
    /// Names handed to m_ui_container.Prepare in view_init so these widgets can be looked up by
    /// name.
    /// </summary>
    static string[] needAddWidgetObj = {
               "speedup_list_root",
               "speedup_list_item",
               "speedup_progress_item",
               "speedup_item_root",
               "free_root",
               "title_desc",
               "speedup_item_header_pos_root",
               "speedup_item_content_pos_root"
            };
    public override void view_init(Hashtable map)
    {
        m_ui_container.Prepare(needAddWidgetObj);

        play_tween = m_trans.GetComponent<UIPlayTween>();

        // The two layouts; InitNormalSpeedupView shows free_tab when forced and normal_tab
        // otherwise.
        m_speedup_tabgrp.AddTab(m_ui_container["normal_tab"].transform);
        m_speedup_tabgrp.AddTab(m_ui_container["free_tab"].transform);

        m_camera_view.Init(m_ui_container["speedup_list_root"].transform, CameraView.ScrollDirection.Vertical);

        m_obj_ins.Init(m_ui_container["speedup_item_root"].transform, 222f, 0f, 1, false);

        m_camera_scroll = new ScrollInfo();
        m_camera_scroll.m_trans = m_ui_container["free_root"].transform;
        // Stores free_root's starting local x as the scroll info's parent offset, read before any
        // later layout moves it.
        m_camera_scroll.m_parent_x_offset = m_camera_scroll.m_trans.localPosition.x;
        m_camera_trans = m_ui_container["speedup_list_root_scroll_camera"].transform;
        m_camera_bc = m_camera_trans.GetComponent<BoxCollider>();
        m_free_root_uitrans = m_ui_container["free_root"];
        m_item_panel = m_ui_container["speedup_list_root"].transform;
        m_last_camera_pos = Vector3.zero;
    }

    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);
        play_tween.Play(true);

        m_cur_btn_type = BUTTON_TYPE.SPEED_UP;
        // re_pos must be in the open table as a boxed bool, or the unboxing cast throws; it is
        // passed through to the row instantiator and the camera view.
        bool re_pos = (bool)map["re_pos"];
        // Parameters must be read before the view is built, because the action id and item list
        // drive every row.
        GetHashParam(map);
        InitNormalSpeedupView(false, re_pos);

        yield break;
    }

    /// <summary>
    /// Use, buy-and-use, instant, free and help clicks all get the same pending-request treatment.
    /// </summary>
    void view_use_item_btn(Hashtable map)
    {
        SetBtnGrayRequest(map);
    }

    void view_buy_and_use_item_btn_callback(Hashtable map)
    {
        SetBtnGrayRequest(map);
    }

    void view_instant_btn(Hashtable map)
    {
        SetBtnGrayRequest(map);
    }

    void view_free_btn(Hashtable map)
    {
        SetBtnGrayRequest(map);
    }

    void view_help_btn(Hashtable map)
    {
        SetBtnGrayRequest(map);
    }

    /// <summary>
    /// Marks a request as in flight: grays every RestoreGrayColor under the window, hides the
    /// clicked button and puts a loading animation at its position with its bounds, stored under
    /// the current button type so view_reset_btn can later undo it.
    /// </summary>
    void SetBtnGrayRequest(Hashtable map)
    {
        Transform trans = (Transform)map["button"];
        RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
        foreach (RestoreGrayColor gray in grays)
        {
            gray.SetGray();
        }
        
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(trans);

        m_ui_container[trans].active = false;

        GameObject load_obj = UiUtil.LoadWeadLoad(m_ui_container[trans].parent, trans.localPosition, bounds);
        // Whatever is recorded for this type goes through CleanLoadAnim first, since
        // Dictionary.Add throws if the key is still present.
        NetParamCtlModel.CleanLoadAnim(m_load_list, m_cur_btn_type);
        m_load_list.Add(m_cur_btn_type, load_obj);
    }

    /// <summary>
    /// With a tween, plays it backward and waits 0.1 s before returning the status camera to the
    /// manager; without one, the window is only deactivated.
    /// </summary>
    public override IEnumerator view_close(Hashtable map)
    {
        if (play_tween != null)
        {
            play_tween.Play(false);
            yield return new WaitForSeconds(0.1f);
            UICameraManeger.GetInstance().ReturnSpecialCamera(m_status_camera, m_camera_scroll);
        }
        else
        {
            Util.SetActive(m_trans, false);
        }
    }

    /// <summary>
    /// Fills one row from m_item_list[idx] and picks its status tab from m_own: -1 is the free row
    /// and is recorded in m_free_tran, any other nonzero count is a usable item, and zero shows the
    /// buy layout when m_is_show is set and a disabled use layout otherwise. The row's buttons are
    /// then grayed or restored to match any pending request.
    /// </summary>
    void SetSpeedUpItemValue(Transform trans, int idx)
    {
        Item item = m_item_list[idx];
        m_ui_container[trans]["icon"].icon = item.m_icon_name;
        // Prefixes the item id onto the row's name through Util.AddParam; TaskCtl reads such name
        // prefixes back with Util.GetParamList.
        trans.name = Util.AddParam(item.m_id) + trans.name;

        SpeedUpBase speed_up = SpeedUpModel.GetSpeedUpBase(m_action_id);
        if (item.m_own == -1)
        {
            m_ui_container[trans]["speedup_free_status"].SetTab();
            // Seconds left on the action, for example end time 1000 and game time 700 give 300.
            long cost_time = speed_up.m_end_time - TimerManager.GameTime();
            m_ui_container[trans]["speedup_free_status"]["desc"].text = item.m_desc;
            m_free_tran = trans;

            // Type 0 enables the free button at once; other types show the disabled button plus
            // the wait until free, for example 300 s left with 120 s free shows 180 s.
            if (speed_up.m_speedup_type == 0)
            {
                m_ui_container[trans]["free_btn"].active = true;
                m_ui_container[trans]["can_not_free_btn"].active = false;
                m_ui_container[trans]["speedup_free_status"]["desc1"].active = false;
                m_ui_container[trans]["speedup_free_status"]["desc2"].active = false;
            }
            else
            {
                m_ui_container[trans]["free_btn"].active = false;
                m_ui_container[trans]["can_not_free_btn"].active = true;
                m_ui_container[trans]["speedup_free_status"]["desc1"].text = DocmData.GetLabel(15011);
                m_ui_container[trans]["speedup_free_status"]["desc2"].text = Util.SecToDHMS(cost_time - speed_up.m_free_time);
                int level = PlayerModel.GetSelfPlayerDetail().m_vip_level;
                // A player with active VIP gets a description built from their VIP level and the
                // free duration joined by "&".
                if (VipModel.IsSelfVipActive())
                {
                    m_ui_container[trans]["speedup_free_status"]["desc"].text = DocmData.GetEscLabel(48014, level + "&" + Util.SecToString(speed_up.m_free_time));
                }
                else
                {
                    m_ui_container[trans]["speedup_free_status"]["desc"].text = DocmData.GetEscLabel(48015, Util.SecToString(speed_up.m_free_time));
                }
            }
        }
        else if (item.m_own != 0)
        {
            m_ui_container[trans]["speedup_use_status"].SetTab();
            m_ui_container[trans]["speedup_use_status"]["desc"].text = item.m_desc;
            m_ui_container[trans]["use_item_btn"].active = true;
            m_ui_container[trans]["can_not_use_item_btn"].active = false;
            m_ui_container[trans]["own_num_label"].text = DocmData.GetEscLabel(48005, Util.LongValueToCommaString(item.m_own));
        }
        else if (item.m_is_show)
        {
            m_ui_container[trans]["speedup_buy_status"].SetTab();
            m_ui_container[trans]["speedup_buy_status"]["desc"].text = item.m_desc;
            m_ui_container[trans]["gem_num_desc"].text = Util.LongValueToCommaString(item.m_sale_price);
        }
        else
        {
            // Not owned and not offered for sale: same layout as an owned item, but the disabled
            // use button replaces the real one and the count shows zero.
            m_ui_container[trans]["speedup_use_status"].SetTab();
            m_ui_container[trans]["speedup_use_status"]["desc"].text = item.m_desc;
            m_ui_container[trans]["use_item_btn"].active = false;
            m_ui_container[trans]["can_not_use_item_btn"].active = true;
            m_ui_container[trans]["own_num_label"].text = DocmData.GetEscLabel(48005, Util.LongValueToCommaString(item.m_own));
        }
        m_ui_container[trans]["title"].text = item.m_name;
        RestoreGrayColor[] grays = trans.GetComponentsInChildren<RestoreGrayColor>();
        SetGrayBtn(grays);
    }

    /// <summary>
    /// Selects the free or normal tab, then rebuilds the whole list, which also restarts the status
    /// poll.
    /// </summary>
    void InitNormalSpeedupView(bool force_free = false, bool re_pos = true)
    {
        if (force_free)
        {
            m_speedup_tabgrp.SetTab(m_ui_container["free_tab"].transform);
            
        }
        else
        {
            m_speedup_tabgrp.SetTab(m_ui_container["normal_tab"].transform);
        }
        SetItemListInfo(re_pos);
    }

    //有外部关闭倒计时相关UI的条件(action已经完成、进度达到100%)
    public bool CheckGuideRefreshWindow(SpeedUpBase speed_up_base)
    {
        // True only while a guide is running, the expired action is the one this window shows, and
        // the window is active; CheckTaskStatus then broadcasts a refresh instead of a close.
        bool need_refresh_window = false;
        if (GuideModel.IsGuideing()
            && speed_up_base.m_action_id == m_action_id
            && (speed_up_base.m_end_time - TimerManager.GameTime()) <= 0
                && Util.GetActive(m_trans.gameObject))
        {
            need_refresh_window = true;
        }

        return need_refresh_window;
    }

    /// <summary>
    /// Any one condition sets the flag: window inactive, no time left, a different action id, or
    /// one of the listed action statuses; every check runs, so later ones never clear an earlier
    /// result.
    /// </summary>
    public bool CheckNeedClose(SpeedUpBase speed_up_base)
    {
        bool need_close = false;

        if (!Util.GetActive(m_trans.gameObject))
        {
            need_close = true;
        }

        if ((speed_up_base.m_end_time - TimerManager.GameTime()) <= 0)
        {
            need_close = true;
        }

        if (speed_up_base.m_action_id != m_action_id)
        {
            need_close = true;
        }

        switch (speed_up_base.m_action_status)
        {
            case 1:
            case 3:
            case 4:
            case 5:
            case 6:
            case 7:
            case 8:
            case 9:
            case 13:
            case 14:
            case 100:
                need_close = true;
                break;
        }

        return need_close;
    }

    /// <summary>
    /// Runs every second from the InvokeRepeating in SetItemListInfo. The guide check comes first
    /// because an expired action would also pass CheckNeedClose, and both branches cancel the poll
    /// before broadcasting.
    /// </summary>
    public void CheckTaskStatus()
    {
        // Looked up by id and type here and in CameraMoveCallback, while SetSpeedUpItemValue looks
        // it up by id alone.
        SpeedUpBase speed_up_base = SpeedUpModel.GetSpeedUpBase(m_action_id, m_action_type);

        if (CheckGuideRefreshWindow(speed_up_base))
        {
            CancelInvoke("CheckTaskStatus");

            Hashtable hash_table = new Hashtable();
            hash_table.Add("action_id", m_action_id);
            MsgManager.Broadcast(MsgHelper.Action("SpeedUp", "action_refresh_window"), hash_table);

            return;
        }
        else if (CheckNeedClose(speed_up_base))//在刷新的action之前判断
        {
            CancelInvoke("CheckTaskStatus");
            MsgManager.Broadcast(MsgHelper.Action("SpeedUp", "action_close"));

            return;
        }

        switch (speed_up_base.m_speedup_type)
        {
            case 1://神器升阶
            case 2://装备升阶
                // Upgrade types return to the normal layout whenever it is not the one showing.
                if (!m_ui_container["normal_tab"].active)
                {
                    InitNormalSpeedupView(false, true);
                }
                break;
            case 0:
                // Type 0 switches to the free layout once free speed-up is allowed for the action
                // type and remaining time has dropped to the free allowance, for example 299 s
                // left against 300 s free; the tab check keeps the list from being rebuilt on
                // every tick.
                if ((bool)ActionModel.ActionCanFreeSpeedUp(speed_up_base.m_action_type) && (speed_up_base.m_end_time - TimerManager.GameTime()) <= speed_up_base.m_free_time
                    && !m_ui_container["free_tab"].active)
                {
                    InitNormalSpeedupView(true, true);
                }
                break;
        }

        UpdateGemsAndProgress(speed_up_base);

    }

    //更新GEMS数量、进度条和倒计时
    public void UpdateGemsAndProgress(SpeedUpBase speed_up_base)
    {
        // The slider fills as time runs out: with m_cost_time 600 and 150 s left it shows 1 -
        // 150/600 = 0.75.
        long cost_time = speed_up_base.m_end_time - TimerManager.GameTime();

        if (speed_up_base.m_speedup_type == 0)
        {
            m_ui_container["free_tab"]["progress_bar"].text = Util.SecToDHMS(cost_time);
            m_ui_container["free_tab"].sliderValue = 1 - (float)cost_time / (float)speed_up_base.m_cost_time;

   
        }
        else
        {
            m_ui_container["normal_tab"]["progress_bar"].text = Util.SecToDHMS(cost_time);
            m_ui_container["normal_tab"].sliderValue = 1 - (float)cost_time / (float)speed_up_base.m_cost_time;

            if (m_free_tran != null)
            {
                m_ui_container[m_free_tran]["speedup_free_status"]["desc1"].text = DocmData.GetLabel(15011);
                m_ui_container[m_free_tran]["speedup_free_status"]["desc2"].text = Util.SecToDHMS(cost_time - speed_up_base.m_free_time);
                // Repositions desc1 and desc2 against desc with a 10 offset after their text
                // changes.
                UiUtil.SetWidgetUpDown(m_ui_container[m_free_tran]["speedup_free_status"]["desc"].transform, m_ui_container[m_free_tran]["speedup_free_status"]["desc1"].transform, 10f, true);
                UiUtil.SetWidgetUpDown(m_ui_container[m_free_tran]["speedup_free_status"]["desc"].transform, m_ui_container[m_free_tran]["speedup_free_status"]["desc2"].transform, 10f, true);
            }
        }

        // The pinned header's text is refreshed only while it is shown.
        if (m_free_root_uitrans.active)
        {
            SetFreeTitleInfo(speed_up_base);
        }

    }

    /// <summary>
    /// Rebuilds the list without resetting the tab or button type; re_pos must be present in the
    /// table as a bool.
    /// </summary>
    public void view_refresh_window(Hashtable map)
    {
        GetHashParam(map);
        bool re_pos = (bool)map["re_pos"];
        SetItemListInfo(re_pos);
    }

    /// <summary>
    /// Rebuild order: stop the poll, pass every loading animation to CleanLoadAnim with NONE,
    /// recreate and fill the rows, place the list bounds and collider, sync the pinned header, take
    /// the status camera, then restart the poll after 0.01 s at 1 s intervals.
    /// </summary>
    void SetItemListInfo(bool re_pos)
    {
        CancelInvoke("CheckTaskStatus");
        NetParamCtlModel.CleanLoadAnim(m_load_list, BUTTON_TYPE.NONE);
        List<Transform> trans_list = new List<Transform>();

        m_obj_ins.Instantiate(m_item_list.Count, ref trans_list, re_pos);

        // Cleared before filling, so m_free_tran only names a free row from this rebuild; with
        // none, the pinned header stays hidden.
        m_free_tran = null;
        for (int i = 0; i < m_item_list.Count; i++)
        {
            SetSpeedUpItemValue(trans_list[i], i);
        }

        Vector3 top_vec = m_ui_container["speedup_list_root"]["top_left"].transform.position;

        // With a free row the progress item moves into the content root and the list top lines up
        // with free_pos; otherwise it sits in the header root and the top lines up with
        // normal_pos.
        if (m_free_tran != null)
        {
            m_ui_container["speedup_progress_item"].parent = m_ui_container["speedup_item_content_pos_root"].transform;
            m_free_tran_lb = m_ui_container[m_free_tran]["speedup_free_status"]["desc1"].transform;
            m_free_tran_bounds = NGUIMath.CalculateRelativeWidgetBounds(m_free_tran_lb);
            Vector3 pos = m_ui_container["free_pos"].transform.position;
            top_vec.y = pos.y;

            m_ui_container["speedup_progress_item"].selfActive = false;
            m_ui_container["speedup_progress_item"].selfActive = true;
        }
        else
        {
            m_ui_container["speedup_progress_item"].parent = m_ui_container["speedup_item_header_pos_root"].transform;
            top_vec.y = m_ui_container["normal_pos"].transform.position.y;
        }

        m_ui_container["speedup_progress_item"].transform.localPosition = Vector3.zero;

        Transform top_tran = m_ui_container["speedup_list_root"]["top_left"].transform;
        Transform bottom_tran = m_ui_container["speedup_list_root"]["bottom_right"].transform;

        top_tran.position = top_vec;
        bottom_tran.position = m_ui_container["br_pos"].transform.position;
        m_camera_view.UpdateView(re_pos, false, true);

        // The collider spans the moved corner markers in local space, for example a top-left y of
        // 200 and a bottom-right y of -300 give a height of 500.
        Vector3 vec = (top_tran.localPosition - bottom_tran.localPosition);
        m_camera_bc.size = new Vector3(vec.x, vec.y, vec.z);

        // Runs the visibility check at once, so the pinned header matches the new layout before
        // the next Update.
        CameraMoveCallback();

        m_status_camera = UICameraManeger.GetInstance().HandleSpeicialCamera(
            m_ui_container["status_camera"].transform, m_camera_scroll);

        InvokeRepeating("CheckTaskStatus", 0.01f, 1f);
    }

    /// <summary>
    /// action_id must be a boxed long and speed_up a SpeedUp, or the casts throw; action_type is
    /// optional.
    /// </summary>
    void GetHashParam(Hashtable map)
    {
        m_action_id = (long)map["action_id"];
        SpeedUp speed_up = (SpeedUp)map["speed_up"];
        if (map.ContainsKey("action_type"))
        {
            m_action_type = (int)map["action_type"];
        }
        m_item_list = speed_up.m_item_list;
    }

    /// <summary>
    /// Shows the pinned free header only while the free row's label is outside the camera window,
    /// and fills its text when it first appears; with no free row the header is always hidden.
    /// </summary>
    void CameraMoveCallback()
    {
        m_last_camera_pos = m_camera_trans.localPosition;
        if (m_free_tran == null)
        {
            m_free_root_uitrans.active = false;
            return;
        }
        if (IsFreeTransInView())
        {
            if (m_free_root_uitrans.active)
            {
                m_free_root_uitrans.active = false;
            }
        }
        else
        {
            if (!m_free_root_uitrans.active)
            {
                m_free_root_uitrans.active = true;
                SpeedUpBase speed_up_base = SpeedUpModel.GetSpeedUpBase(m_action_id, m_action_type);
                SetFreeTitleInfo(speed_up_base);
            }

        }
    }

    /// <summary>
    /// NGUI color markup: a bracketed hex tag starts a color and [-] returns to the previous one.
    /// </summary>
    readonly string LABEL_COLOR_1 = "[f0eccd]", LABEL_COLOR_2 = "[bb5bdb]", COLOR_SUFFIX = "[-]";

    /// <summary>
    /// lave_time is the wait until free use, for example 500 s left with 300 s free gives 200,
    /// shown as a countdown in the second color nested inside the first; at zero or below a fixed
    /// label is shown instead.
    /// </summary>
    void SetFreeTitleInfo(SpeedUpBase speed_up_base)
    {
        string str = "";
        long lave_time = (speed_up_base.m_end_time - TimerManager.GameTime()) - speed_up_base.m_free_time;

        if (lave_time > 0)
        {
            str = LABEL_COLOR_1 + DocmData.GetEscLabel(48016,LABEL_COLOR_2 + Util.SecToDHMS(lave_time) + COLOR_SUFFIX) + COLOR_SUFFIX;
        }
        else
        {
            str = DocmData.GetLabel(48013);
        }
        m_free_root_uitrans["title_desc"].text = str;
    }

    /// <summary>
    /// Compares vertical ranges: the camera window from the camera's local y and its collider, and
    /// the label's range from its bounds, converted from its parent into world space and then into
    /// m_item_panel's space, with the bottom raised by 3. Returns true when either the label's top
    /// or bottom lies strictly inside the window.
    /// </summary>
    bool IsFreeTransInView()
    {
        float camera_top = m_camera_trans.localPosition.y - m_camera_bc.size.y / 2f + m_camera_bc.center.y;
        float camera_bottom = m_camera_trans.localPosition.y + m_camera_bc.size.y / 2f + m_camera_bc.center.y;
        float free_tran_lb_top = m_free_tran_bounds.extents.y + m_free_tran_lb.localPosition.y + m_free_tran_bounds.center.y;
        float free_tran_lb_bottom = -m_free_tran_bounds.extents.y + m_free_tran_lb.localPosition.y + m_free_tran_bounds.center.y + 3f;

        Vector3 free_tran_top_vec = new Vector3(0, free_tran_lb_top, 0);
        Vector3 free_tran_bottom_vec = new Vector3(0, free_tran_lb_bottom, 0);
        free_tran_top_vec = m_free_tran_lb.parent.TransformPoint(free_tran_top_vec);
        free_tran_bottom_vec = m_free_tran_lb.parent.TransformPoint(free_tran_bottom_vec);

        free_tran_top_vec = m_item_panel.InverseTransformPoint(free_tran_top_vec);
        free_tran_bottom_vec = m_item_panel.InverseTransformPoint(free_tran_bottom_vec);

        free_tran_lb_top = free_tran_top_vec.y;
        free_tran_lb_bottom = free_tran_bottom_vec.y;

        bool b = (camera_top < free_tran_lb_top && camera_bottom > free_tran_lb_top)
            || (camera_top < free_tran_lb_bottom && camera_bottom > free_tran_lb_bottom);

        return b;
    }

    /// <summary>
    /// Polls every frame, but the visibility check runs only when the camera has moved more than
    /// 0.1.
    /// </summary>
    private void Update()
    {
        if ((m_last_camera_pos - m_camera_trans.localPosition).magnitude > 0.1f)
        {
            CameraMoveCallback();
        }
    }

    /// <summary>
    /// Grays the given buttons while a request for the current button type is waiting and restores
    /// them otherwise, so rows rebuilt during a request stay gray.
    /// </summary>
    void SetGrayBtn(RestoreGrayColor[] grays)
    {
        bool is_waiting = NetParamCtlModel.IsWaitingForReq(m_cur_btn_type);

        if (is_waiting)
        {
            foreach (RestoreGrayColor gray in grays)
            {
                gray.SetGray();
            }
        }
        else
        {
            foreach (RestoreGrayColor gray in grays)
            {
                gray.Reset();
            }
        }
    }

    /// <summary>
    /// Undoes SetBtnGrayRequest when the reply's type matches the current button type. Inactive
    /// children are included so hidden buttons are restored too, and the clicked button is shown
    /// again if the reply names it; the animation for the reply's type is cleaned either way.
    /// </summary>
    IEnumerator view_reset_btn(Hashtable map)
    {
        SeqType type = (SeqType)map["type"];
        if (m_cur_btn_type == type.m_type)
        {
            RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>(true);
            foreach (RestoreGrayColor gray in grays)
            {
                gray.Reset();
            }
            if (type.m_btn != null)
            {
                m_ui_container[type.m_btn].active = true;
            }
        }

        NetParamCtlModel.CleanLoadAnim(m_load_list, type.m_type);

        yield break;
    }
}
