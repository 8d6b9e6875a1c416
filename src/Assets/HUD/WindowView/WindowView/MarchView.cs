/*
 * Shows the player's marches on two pages, a list page and a detail page, and switches between
 * them with a tab group. view_init looks up named nodes, sets up the row pool, the tween, the
 * detail scroll view and the troop grid. It also loads the troop and knight prefabs. Each refresh
 * entry point reads its data from a Hashtable and fills the page. Both pages call
 * SetMarchPrgoressbarInfo, which picks between a progress bar and a status text and sets the
 * speed-up and recall button states. Each refresh then starts a one-second repeating timer that
 * moves the bars forward and broadcasts a refresh message when a march ends. The timer cancels
 * itself once its page is no longer active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// m_ui_container, m_trans and m_item_path come from WindowBaseView. Every node lookup below goes
/// through m_ui_container by string name, so each name must match a node in the window prefab.
/// </summary>
public class MarchView : WindowBaseView {
    //行军路线界面
    private UIPlayTween play_tween;
    /// <summary>
    /// Holds the two page transforms added in view_init. SetTab is called with one of them to
    /// select the list page or the detail page.
    /// </summary>
    private TabGroup m_page_tab_group = new TabGroup();

    /// <summary>
    /// Prefab name that view_init appends to m_item_path before loading it as the row template.
    /// </summary>
    private string m_march_list_list_item_prefab = "march_list_list_item";
    /// <summary>
    /// Pool of list rows. SetMarchList sizes it to the march count through GopInstantiate.
    /// </summary>
    private InstantianObjList m_march_list_list = new InstantianObjList();
    /// <summary>
    /// Passed to the row pool's Init as the item size, so it has to agree with the row prefab's
    /// height set in the inspector.
    /// </summary>
    private int march_list_list_item_height = 145;   //UIinspect的高度

    /// <summary>
    /// March shown on the detail page. SetMarchDetail replaces it, and SetDetailInPending, the
    /// troop helpers and the resource helpers read it.
    /// </summary>
    private ActionDetail m_cur_march = new ActionDetail();
    /// <summary>
    /// Index i of this list pairs with index i of m_march_tran_list. SetInPending walks both lists
    /// together every second, so they must always have the same length.
    /// </summary>
    private List<ActionDetail> m_march_list = new List<ActionDetail>();
    /// <summary>
    /// Filled by GopInstantiate with one row transform per march.
    /// </summary>
    private List<Transform> m_march_tran_list = new List<Transform>();

    private int march_detail_list_item_height = 145;   //UIinspect的高度
    /// <summary>
    /// Scroll view of the detail page. SetMarchDetailList calls UpdateView on it after every
    /// section has been shown, hidden, resized and stacked.
    /// </summary>
    private CameraView m_march_detail_scroll_view = new CameraView();

    //子界面情况
    private ObjInstantian m_troops_obj = new ObjInstantian();

    public override void view_init(Hashtable map) {
        // These names, and every other string used in later lookups, must exist in the prefab
        // hierarchy, or the lookup fails when it is first used.
        m_ui_container.Prepare(new string[]{
            "march_list_page_title","march_detail_page_title",
            "march_list_page","march_detail_page",

            //行军状态
            "can_speed_up_status","can_recall_status","no_operate_status",

            //march_list
            "march_list_list_panel","march_list_list_root",

            //march_detail
            "march_detail_list_panel","march_detail_list_root",

            "detail_list_icon","detail_list_name","detail_list_lv_or_num",

            //march_produce_item 的进度条和无进度条情况
            "have_progress_bar_status","no_progress_bar_status"
        });

        //march_list_list兵种列表
        GameObject cur_prefab = (GameObject)ResourceManager.Load(m_item_path + m_march_list_list_item_prefab);
		// Vertical pool built from the loaded row prefab. Its root is the node that
		// view_refresh_march_list_page hides when the list is empty.
		m_march_list_list.Init(m_ui_container["march_list_list_panel"].transform, m_ui_container["march_list_list_root"].transform,
            cur_prefab, march_list_list_item_height, 0, 1, InstantianObjList.ScrollDirection.Vertical);

        //切换page
        m_page_tab_group.AddTab(m_ui_container["march_list_page"].transform);
        // Tab order follows the order of the AddTab calls: the list page first, then the detail
        // page.
        m_page_tab_group.AddTab(m_ui_container["march_detail_page"].transform);

        // The tween may be missing. view_open and view_close both check for null and, in that
        // case, fall back to plain activation.
        play_tween = m_trans.GetComponent<UIPlayTween>();

        //动态加载节点
        DynamicLoadNode();

        //兵种详细情况
        m_march_detail_scroll_view.Init(m_ui_container["march_detail_scroll_view"].transform,
           CameraView.ScrollDirection.Vertical);
        // The grid must be initialized here, before any SetTroopInfoRoot call uses Instantiate on
        // it.
        m_troops_obj.Init(m_ui_container["troops_root"].transform, 230f, 176f, 4);
    }

    /// <summary>
    /// Instantiates the troop and knight item prefabs and parents each one under a fixed slot in
    /// the detail scroll view. view_init calls it once; every extra call adds another copy.
    /// </summary>
    public void DynamicLoadNode() {
        GameObject prefab = ResourceManager.LoadInstantiate(m_item_path + "troop_simple_item");
        UiUtil.SetParent(prefab, m_ui_container["march_detail_scroll_view"]["troops_panel"]["troops_item"]["troop_simple_root"].transform);
        prefab = ResourceManager.LoadInstantiate(m_item_path + "knight_simple_item");
        UiUtil.SetParent(prefab, m_ui_container["march_detail_scroll_view"]["knight_info_root"]["knight_simple_root"].transform);
    }
    
	/// <summary>
	/// Activates the root before playing the tween so the opening animation is visible. The
	/// coroutine ends after a single yield.
	/// </summary>
	public override IEnumerator view_open(Hashtable map) {
        Util.SetActive(m_trans, true);

        //界面播放的动画
        if (play_tween != null) {
            play_tween.Play(true);
        }
        yield return false;
    }

    /// <summary>
    /// With a tween, the close animation is played in reverse. Without one, the root is deactivated
    /// at once.
    /// </summary>
    public override IEnumerator view_close(Hashtable map) {
        if (play_tween != null) {
            play_tween.Play(false);
        } else {
            m_ui_container[m_trans].active = false;
        }

        yield return false;
    }

	/// <summary>
	/// The map must hold "march_list" as a List&lt;ActionDetail&gt; and "re_pos" as a bool. A
	/// missing "re_pos" makes the bool unboxing throw. A missing "march_list" makes the Count check
	/// throw.
	/// </summary>
	private void view_refresh_march_list_page(Hashtable map) {
        m_page_tab_group.SetTab(m_ui_container["march_list_page"].transform);
        m_ui_container["march_list_page_title"].text = DocmData.GetEscLabel(36001, 
            UserData.GetUserName());

        //第一次开启
        if (BuildingModel.GetMaxLevelByFunction(6) < 
            BuildingModel.GetGameMaxLvByFunction(6)) {
            // While the highest built level of function 6 is below the game's maximum for that
            // function, label 36009 is shown; otherwise label 36020 is shown.
            m_ui_container["march_list_page"]["header_lb"].text = DocmData.GetLabel(36009);
        } else {
            m_ui_container["march_list_page"]["header_lb"].text = DocmData.GetLabel(36020);
        }

        // Replaces the shared list that SetInPending reads every tick.
        m_march_list = (List<ActionDetail>)map["march_list"];
        bool re_pos = (bool)map["re_pos"];

        // With zero marches, only the no_desc text (label 36015) is shown. The timer below still
        // starts, but its loop has nothing to walk.
        if (m_march_list.Count <= 0) {
            m_ui_container["no_desc"].active =true;
            m_ui_container["march_list_list_root"].active = false;
            m_ui_container["no_desc"].text = DocmData.GetLabel(36015); 
        } else {
			m_ui_container["no_desc"].active = false;
			m_ui_container["march_list_list_root"].active = true;
			SetMarchList(re_pos);
		}

        // Cancelling first keeps repeated refreshes from stacking timers. The first tick comes one
        // second later, then one every second.
        CancelInvoke("SetInPending");
        InvokeRepeating("SetInPending", 1f, 1f);
    }

    /// <summary>
    /// GopInstantiate resizes the pool to the march count and writes the row transforms into
    /// m_march_tran_list. re_pos is passed through unchanged; the timer-driven refresh sends false.
    /// </summary>
    private void SetMarchList(bool re_pos = true) {
        Transform cur_tran = null;
        ActionDetail cur_action_detail = new ActionDetail();

        m_march_list_list.GopInstantiate(m_march_list.Count, ref m_march_tran_list, re_pos);

        for (int i = 0, imax = m_march_list.Count; i < imax; i++) {
            cur_action_detail = m_march_list[i];
            cur_tran = m_march_tran_list[i];

            // The row name is built from the action id and the action type via Util.AddParam,
            // followed by "march_item", so each row's name identifies its march.
            cur_tran.name = Util.AddParam(cur_action_detail.m_action_id)+ Util.AddParam(cur_action_detail.m_action_type)+ "march_item"; //name相应变化
            // The cast requires m_param to be an ActionParamMarch; any other type throws
            // InvalidCastException.
            ActionParamMarch cur_action_param = (ActionParamMarch)cur_action_detail.m_param;

            //行军标识
            m_ui_container[cur_tran]["march_list_icon"].icon = DataUtil.GetIconName(ICON_TYPE.MARCH_TYPE, cur_action_detail.m_march_type);
            //行军类型
            m_ui_container[cur_tran]["march_list_type"].text = MarchSelectModel.GetMarchTypeLabel(cur_action_detail.m_action_type); 

            //行军目标
            if (cur_action_param.m_target_wild_type == 7) {
                // Target text by wild type: 7 uses the city name, 20 uses the manor name for this
                // server id, 21 uses the idol name mapped from the target position, and any other
                // type uses the tile name. The detail page repeats the same rule.
                m_ui_container[cur_tran]["march_list_target"].text = DocmData.GetEscLabel(36003,
                    cur_action_detail.m_target_city_name);
            } else if (cur_action_param.m_target_wild_type == 20) {
                m_ui_container[cur_tran]["march_list_target"].text = DocmData.GetEscLabel(36003,
                    ManorModel.GetManorName(20, 2500600, cur_action_detail.m_svr_id.ToString()));
            } else if (cur_action_param.m_target_wild_type == 21) {
                m_ui_container[cur_tran]["march_list_target"].text = DocmData.GetEscLabel(36003, 
                    MapIdolModel.GetIdolName(MapIdolModel.MapPosToIdolId(cur_action_detail.m_target_city_id)));
            } else {
                m_ui_container[cur_tran]["march_list_target"].text = DocmData.GetEscLabel(36003,
                    MapModel.TileName(cur_action_param.m_target_wild_type));
            }
            //行军兵力
            m_ui_container[cur_tran]["march_list_troop_num"].text = DocmData.GetEscLabel(36004, 
                Util.LongValueToCommaString(cur_action_param.m_total_num));
            //行军状态
            m_ui_container[cur_tran]["march_list_status"].text = MarchSelectModel.GetMarchStatusLabel(cur_action_detail.m_action_status);

            //跳转定位
            string str = cur_action_detail.m_target_crood.m_x.ToString() + '&' + cur_action_detail.m_target_crood.m_y.ToString();
            // Label 86 receives the server id and coordinates joined with '&'. For example, sid 3
            // at (120, 45) gives "3&120&45".
            m_ui_container[cur_tran]["march_list_location"].text = DocmData.GetEscLabel(86, 
            cur_action_detail.m_target_sid + "&" + str);

            //添加考虑到编码等原因的碰撞边界
            SetBoxcllider(m_ui_container[cur_tran]["march_list_location"].transform, new Vector2(20f, 20f));
            // Sets the row's bar or status text and its two button tabs, with the same rules the
            // detail page uses.
            SetMarchPrgoressbarInfo(cur_tran, cur_action_detail);
        }
    }

    /// <summary>
    /// Every branch sets exactly one tab under speedup_status_root and one under
    /// recall_btn_status_root. Statuses 0, 2, 12, 13 and status 8 with type 24/40 use a time bar,
    /// status 4 uses a load bar, and the rest show text. For example, status 3 with type 25 and
    /// m_can_recall false shows text only, with both buttons unavailable.
    /// </summary>
    private void SetMarchPrgoressbarInfo(Transform cur_transform, ActionDetail cur_march) {
        switch (cur_march.m_action_status) {
            //行军从我方出发
            case 0:
                // Outbound. The checks run in order: someone else's march gets no buttons, type
                // 24/40 gets a gem recall without speed-up, type 31 gets no buttons, and the
                // player's own march gets speed-up plus a gem recall.
                SetProgress(cur_transform, cur_march);
                if (cur_march.m_source_user_id != UserData.GetUserId()) {
                    m_ui_container[cur_transform]["speedup_status_root"]["can_not_speed_up_status"].SetTab();
                    m_ui_container[cur_transform]["recall_btn_status_root"]["can_not_recall_status"].SetTab();
                } else if (cur_march.m_action_type == 24 
                    || cur_march.m_action_type == 40) {
                    m_ui_container[cur_transform]["speedup_status_root"]["can_not_speed_up_status"].SetTab();
                    m_ui_container[cur_transform]["recall_btn_status_root"]["recall_use_gem_status"].SetTab();
                     //投放祈福无法撤回
                } else if (cur_march.m_action_type == 31) {
                    m_ui_container[cur_transform]["speedup_status_root"]["can_not_speed_up_status"].SetTab();
                    m_ui_container[cur_transform]["recall_btn_status_root"]["can_not_recall_status"].SetTab();
                } else if (cur_march.m_source_user_id == UserData.GetUserId()) {
                    m_ui_container[cur_transform]["speedup_status_root"]["speed_up_status"].SetTab();
                    m_ui_container[cur_transform]["recall_btn_status_root"]["recall_use_gem_status"].SetTab();
                } else {
                    m_ui_container[cur_transform]["speedup_status_root"]["speed_up_status"].SetTab();
                    m_ui_container[cur_transform]["recall_btn_status_root"]["can_not_recall_status"].SetTab();
                }
                break;
            //从目的地返回
            case 2:
                // Returning marches are never recallable. They can be sped up, except type 31.
                SetProgress(cur_transform, cur_march);
                //返回时状态都不能撤回
                if (cur_march.m_action_type == 24 
                    || cur_march.m_action_type == 40) {
                    m_ui_container[cur_transform]["speedup_status_root"]["speed_up_status"].SetTab();
                    m_ui_container[cur_transform]["recall_btn_status_root"]["can_not_recall_status"].SetTab();
                    //投放祈福状态没撤回，没行为目标状态
                } else if (cur_march.m_action_type == 31) {
                    m_ui_container[cur_transform]["speedup_status_root"]["can_not_speed_up_status"].SetTab();
                    m_ui_container[cur_transform]["recall_btn_status_root"]["can_not_recall_status"].SetTab();
                } else {
                    m_ui_container[cur_transform]["speedup_status_root"]["speed_up_status"].SetTab();
                    m_ui_container[cur_transform]["recall_btn_status_root"]["can_not_recall_status"].SetTab();
                }
                break;

            //驻扎
            case 4:
                // Load bar. The load-finished result is ignored here; only the timers act on it.
                // Recall is offered at no cost.
                SetLoadProgress(cur_transform, cur_march);
                m_ui_container[cur_transform]["speedup_status_root"]["can_not_speed_up_status"].SetTab();
                m_ui_container[cur_transform]["recall_btn_status_root"]["recall_use_noting_status"].SetTab();
                break;

            //无进度条且可立即撤销
            case 3:
                // No bar. Recall is free unless the march is type 25 with m_can_recall false.
                SetNoProgress(cur_transform, cur_march);
                m_ui_container[cur_transform]["speedup_status_root"]["can_not_speed_up_status"].SetTab();
                //驻防调动，拜访状态下 状态为可撤销，可行军时间可能大于0
                if(cur_march.m_action_type == 25 && !cur_march.m_can_recall){
                    m_ui_container[cur_transform]["recall_btn_status_root"]["can_not_recall_status"].SetTab();
                }else{
                    m_ui_container[cur_transform]["recall_btn_status_root"]["recall_use_noting_status"].SetTab();
                }
                break;

            //状态为搬迁驻守
            case 8:
                //恢复撤回状态搬迁驻守
                if (cur_march.m_action_type == 25 && cur_march.m_can_recall) {
                    // Type 25 with m_can_recall set is shown like status 3, with free recall.
                    SetNoProgress(cur_transform, cur_march);
                    m_ui_container[cur_transform]["speedup_status_root"]["can_not_speed_up_status"].SetTab();
                    m_ui_container[cur_transform]["recall_btn_status_root"]["recall_use_noting_status"].SetTab();
                } else if (cur_march.m_action_type == 24 
                    || cur_march.m_action_type == 40) {
                    m_ui_container[cur_transform]["speedup_status_root"]["can_not_speed_up_status"].SetTab();
                    m_ui_container[cur_transform]["recall_btn_status_root"]["recall_use_noting_status"].SetTab();
                    // Type 24/40 keep a time bar in this status, with free recall and no speed-up.
                    SetProgress(cur_transform, cur_march);
                } else {
                    m_ui_container[cur_transform]["speedup_status_root"]["can_not_speed_up_status"].SetTab();
                    m_ui_container[cur_transform]["recall_btn_status_root"]["can_not_recall_status"].SetTab();
                    SetNoProgress(cur_transform, cur_march);
                }
                break;

            //默认无进度条情况 
            case 1:
            // Status text only, no speed-up and no recall.
            case 5:
            case 6:
            case 7:
            case 9:
                SetNoProgress(cur_transform, cur_march);
                m_ui_container[cur_transform]["speedup_status_root"]["can_not_speed_up_status"].SetTab();
                m_ui_container[cur_transform]["recall_btn_status_root"]["can_not_recall_status"].SetTab();
                break;
                
            //剑圣赶赴
            case 12:
                // Time bar shown, but both buttons are unavailable.
                SetProgress(cur_transform, cur_march);
                m_ui_container[cur_transform]["speedup_status_root"]["can_not_speed_up_status"].SetTab();
                m_ui_container[cur_transform]["recall_btn_status_root"]["can_not_recall_status"].SetTab();
                break;
            //搜索行军
            case 14:
                // No bar, but a free recall is offered.
                SetNoProgress(cur_transform, cur_march);
                m_ui_container[cur_transform]["speedup_status_root"]["can_not_speed_up_status"].SetTab();
                //可能有回城行为
                m_ui_container[cur_transform]["recall_btn_status_root"]["recall_use_noting_status"].SetTab();
                break;
            //拜访行军.可撤销
            case 13:  
                // Time bar with a free recall and no speed-up.
                SetProgress(cur_transform, cur_march);
                m_ui_container[cur_transform]["speedup_status_root"]["can_not_speed_up_status"].SetTab();
                m_ui_container[cur_transform]["recall_btn_status_root"]["recall_use_noting_status"].SetTab();
                break;

            // Any status not listed above shows label 36017 in place of a status label, and
            // neither button is available.
            default:
                m_ui_container[cur_transform]["no_progress_bar_status"].selfActive = true; 
                m_ui_container[cur_transform]["no_progress_bar_status"]["march_list_progress_desc"].text = DocmData.GetLabel(36017);
                m_ui_container[cur_transform]["have_progress_bar_status"].selfActive = false; 
                m_ui_container[cur_transform]["speedup_status_root"]["can_not_speed_up_status"].SetTab();
                m_ui_container[cur_transform]["recall_btn_status_root"]["can_not_recall_status"].SetTab();
                break;
        }
    }

    /// <summary>
    /// time_left is in the same units SecToDHMS formats. With m_time_cost 600 and 150 left, the
    /// fraction is 0.25, so the slider is 0.75. When time_left is negative, the bar node keeps
    /// whatever state it had. The division is a float division, so an m_time_cost of 0 gives
    /// infinity or NaN rather than an exception.
    /// </summary>
    private void SetProgress(Transform cur_transform, ActionDetail cur_march) {
        m_ui_container[cur_transform]["no_progress_bar_status"].selfActive = false;

        //有进度条，显示时间
        long time_left = cur_march.m_time_end - TimerManager.GameTime();
        //进度条未完，时间刷新
        if (time_left >= 0) {
            m_ui_container[cur_transform]["have_progress_bar_status"].selfActive = true;
            m_ui_container[cur_transform]["no_progress_bar_status"].selfActive = false;

            m_ui_container[cur_transform]["have_progress_bar_status"].sliderValue = ConvertSliderValue((float)time_left / (float)cur_march.m_time_cost);
            m_ui_container[cur_transform]["have_progress_bar_status"].text = Util.SecToDHMS(time_left);
        }
    }

    //返回是否需要继续循环显示,如果越界则为超过界面上限，不需要
    //考虑在自己计时的形式下，会和服务器计算存在偏差 自己时间完但是服务没更新
    private bool SetLoadProgress(Transform cur_transform, ActionDetail cur_march) {
        // Returns true only while the loaded amount is strictly below m_load_total_num, and the
        // timers broadcast a refresh when it is false. Since ConvertSliderValue undoes the 1 minus
        // here, the slider equals loaded over total: 3000 of 12000 gives 0.25. A loaded amount
        // above the total leaves the bar untouched.
        m_ui_container[cur_transform]["no_progress_bar_status"].selfActive = false;

        long cur_loading_resource = ActionModel.GetCurLoadingRes(cur_march);

        if (cur_loading_resource <= cur_march.m_load_total_num) {
            m_ui_container[cur_transform]["have_progress_bar_status"].selfActive = true;
            m_ui_container[cur_transform]["no_progress_bar_status"].selfActive = false;

            m_ui_container[cur_transform]["have_progress_bar_status"].sliderValue = ConvertSliderValue(1-(float)cur_loading_resource / (float)cur_march.m_load_total_num);

            // Both amounts go through LongValueToString with 1 and are joined with '&' as the two
            // parameters of label 33048.
            string str = Util.LongValueToString(cur_loading_resource, 1) + "&" + Util.LongValueToString(cur_march.m_load_total_num, 1);
            m_ui_container[cur_transform]["have_progress_bar_status"].text = DocmData.GetEscLabel(33048, str); 
        }

        return cur_loading_resource < cur_march.m_load_total_num;
    }

    /// <summary>
    /// Shows the status label as text and hides the bar. Button tabs are left to the caller.
    /// </summary>
    private void SetNoProgress(Transform cur_transform, ActionDetail cur_march) {
        m_ui_container[cur_transform]["no_progress_bar_status"].selfActive = true;
        m_ui_container[cur_transform]["no_progress_bar_status"]["march_list_progress_desc"].text = 
            MarchSelectModel.GetMarchStatusLabel(cur_march.m_action_status);
        m_ui_container[cur_transform]["have_progress_bar_status"].selfActive = false; 
    }

    //这里是详细信息栏 包含进度条
    private void view_refresh_march_detail_page(Hashtable map) {
        SetMarchDetail(map);
        CancelInvoke("SetDetailInPending");
        InvokeRepeating("SetDetailInPending", 1f, 1f);
    }

    /// <summary>
    /// The map must hold "march_detail" and "is_self_action"; if the bool is missing, the unboxing
    /// throws.
    /// </summary>
    private void SetMarchDetail(Hashtable map) {
        m_cur_march = (ActionDetail)map["march_detail"];
        bool is_self_action = (bool)map["is_self_action"];

        m_page_tab_group.SetTab(m_ui_container["march_detail_page"].transform);
        m_ui_container["march_detail_page_title"].text = DocmData.GetEscLabel(36001, 
            UserData.GetUserName());

        // An id of 0 or less broadcasts a list-page refresh with a null map and returns before
        // m_param is cast or any field is written.
        if (m_cur_march.m_action_id <= 0) {
            //查看行军时，改行军被摧毁
            MsgManager.Broadcast(MsgHelper.Action("March", "action_refresh_march_list_page"), null);
            return;
        }

        // Same cast requirement as in SetMarchList: m_param must be an ActionParamMarch.
        ActionParamMarch cur_action_param = (ActionParamMarch)m_cur_march.m_param;

        m_ui_container["detail_info_icon"]["sp"].icon = DataUtil.GetIconName(ICON_TYPE.MARCH_TYPE, m_cur_march.m_march_type);
        m_ui_container["detail_info_title"].text = MarchSelectModel.GetMarchTypeLabel(m_cur_march.m_action_type);

        if (cur_action_param.m_target_wild_type == 7) {
            m_ui_container["detail_info_target"].text = DocmData.GetEscLabel(36003,
                m_cur_march.m_target_city_name);
        } else if (cur_action_param.m_target_wild_type == 20) {
            m_ui_container["detail_info_target"].text = DocmData.GetEscLabel(36003,
                 ManorModel.GetManorName(20, 2500600, m_cur_march.m_svr_id.ToString()));
        } else if (cur_action_param.m_target_wild_type == 21) {
            m_ui_container["detail_info_target"].text = DocmData.GetEscLabel(36003,
                MapIdolModel.GetIdolName(MapIdolModel.MapPosToIdolId(m_cur_march.m_target_city_id)));
        } else {
            m_ui_container["detail_info_target"].text = DocmData.GetEscLabel(36003,
                MapModel.TileName(cur_action_param.m_target_wild_type));
        }

        m_ui_container["detail_info_status"].text = DocmData.GetEscLabel(36005,
            MarchSelectModel.GetMarchStatusLabel(m_cur_march.m_action_status));

        // Same "sid&x&y" format as on the list rows.
        string str = m_cur_march.m_target_crood.m_x.ToString() + '&' + m_cur_march.m_target_crood.m_y.ToString();
        m_ui_container["detail_info_target_loc"].text = DocmData.GetEscLabel(86, 
            m_cur_march.m_target_sid + "&" + str);

        //添加考虑到编码等原因的碰撞边界
        SetBoxcllider(m_ui_container["detail_info_target_loc"].transform, new Vector2(20f, 20f));

        m_ui_container["detail_info_owner"].text = DocmData.GetEscLabel(36006, m_cur_march.m_source_user_name);

        //详细信息的进度条情况
        SetMarchPrgoressbarInfo(m_ui_container["march_detail_progress_root"].transform, m_cur_march);

        //兵种详情 knight, dragon, troops 等背景大小跟着变化
        SetMarchDetailList();
    }

    //详细兵种
    private void SetMarchDetailList() {
        // The sections are filled first, so their active flags and background sizes are final when
        // SetMarchDetailUpDown stacks them. UpdateView runs last so the scroll view measures the
        // final layout.
        ActionParamMarch cur_action_param = (ActionParamMarch)m_cur_march.m_param;

        SetTroopInfoRoot(m_cur_march);
        SetKnightInfoRoot(cur_action_param);
        SetDragonInfoRoot(cur_action_param);
        SetResourceInfoRoot(cur_action_param);
        SetMarchDetailUpDown(cur_action_param);
        m_march_detail_scroll_view.UpdateView();
    }

    private void SetTroopInfoRoot(ActionDetail cur_march_detail) {
        //具体是攻击时，应该用的是发起方的兵种列表
        ActionParamMarch cur_param_march = (ActionParamMarch)m_cur_march.m_param;
        List<Transform> temp_troop_items = new List<Transform>();
        List<TroopSize> cur_troop_status= new List<TroopSize>();

        // For type 24/40 while outbound (status 0), the attacker's troop list is shown; in every
        // other case the march's own list is shown.
        if ((cur_march_detail.m_action_type == 24 || 
            cur_march_detail.m_action_type == 40) &&  
            cur_march_detail.m_action_status == 0) {
            cur_troop_status = cur_param_march.m_attacker.m_troop_list;
        } else {
            cur_troop_status = cur_param_march.m_troop_list;
        }

        if (cur_troop_status.Count > 0) {
            m_ui_container["troops_info_root"].active = true;
            m_troops_obj.Instantiate(cur_troop_status.Count, ref temp_troop_items);
            // SortTroop reorders the list in place through ref. The items are created before
            // sorting but filled after it, so the rows follow the sorted order.
            DataUtil.SortTroop(ref cur_troop_status);
            for (int i = 0; i < cur_troop_status.Count; i++) {
                SetTroopItemValue(temp_troop_items[i], cur_troop_status[i]);
            }

            // Integer division rounds up to whole rows of 4. For example, 5 troops gives (5+3)/4 =
            // 2 rows, and 2*230+25 = 485; 4 troops gives 1 row, so 255.
            float height = (cur_troop_status.Count + 3) / 4 * 230f + 25;
            m_ui_container["troops_info_root"]["list_bg"].tex_size = new Vector2(
                m_ui_container["troops_info_root"]["list_bg"].tex_size.x, height);
        } else {
            m_ui_container["troops_info_root"].active = false;
        }
    }

    private void SetTroopItemValue(Transform tran, TroopSize troops) {
        //兵种的具体情况
        ActionParamMarch cur_action_param = (ActionParamMarch)m_cur_march.m_param;

        // The background uses small texture index 64 for every troop.
        m_ui_container[tran]["troop_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 64);

        m_ui_container[tran]["troop_icon"].icon = troops.m_icon_name;
        m_ui_container[tran]["num_desc"].text = Util.LongValueToCommaString(troops.m_num);

         //如果是特殊兵，显示特殊兵环形标记
        TroopBrief cur_brief = TrainModel.GetTroopBriefSimpleById(troops.m_id);
        // The troop's category and tier, looked up by id, choose the type icon and what goes under
        // gem_root.
        UiUtil.SetTroopType(m_ui_container[tran]["troop_type_icon"], cur_brief.m_category,
            cur_brief.m_tier, m_ui_container[tran]["gem_root"].transform);
    }

    //data_source的值是int 记录troops在troops_list中的位置
    private void SetTroopItemValue(Transform tran, int index) {
        //兵种的具体情况
        ActionParamMarch cur_action_param = (ActionParamMarch)m_cur_march.m_param;

        TroopSize troops = cur_action_param.m_troop_list[index];
        m_ui_container[tran]["icon"].icon = troops.m_icon_name;
        m_ui_container[tran]["num_desc"].text = Util.LongValueToCommaString(troops.m_num);
    }

    /// <summary>
    /// Shown only when m_has_knight is set; its level text uses label 6.
    /// </summary>
    private void SetKnightInfoRoot(ActionParamMarch cur_param_march) {
        UITransform cur_ui = m_ui_container["knight_info_root"];
        if (cur_param_march.m_has_knight) {
            m_ui_container["knight_info_root"].active = true;
            cur_ui["knight_bg"].icon =DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 41);

            cur_ui["knight_name_desc"].text = cur_param_march.m_knight.m_name;
            cur_ui["knight_level_desc"].text = DocmData.GetEscLabel(6, cur_param_march.m_knight.m_level.ToString()); 
            cur_ui["knight_icon"].icon = cur_param_march.m_knight.m_icon_name;
        } else {
            m_ui_container["knight_info_root"].active = false;
        }
    }

    /// <summary>
    /// Shown only when m_has_dragon is set; its icon uses the big icon name.
    /// </summary>
    private void SetDragonInfoRoot(ActionParamMarch cur_param_march) {
        UITransform cur_ui = m_ui_container["dragon_info_root"];
        if (cur_param_march.m_has_dragon) {
            m_ui_container["dragon_info_root"].active = true;

            cur_ui["dragon_name_desc"].text = cur_param_march.m_dragon.m_name;
            cur_ui["dragon_level_desc"].text = DocmData.GetEscLabel(6, cur_param_march.m_dragon.m_level.ToString()); 
            cur_ui["dragon_icon"].icon = cur_param_march.m_dragon.m_icon_big;
        } else {
            m_ui_container["dragon_info_root"].active = false;
        }
    }

    /// <summary>
    /// Each resource fills the node named "resource_&lt;id&gt;_item", so every id in the list needs
    /// a matching node. The background icon is picked by list position i, not by the id.
    /// </summary>
    private void SetResourceInfoRoot(ActionParamMarch cur_param_march) {
        if (GetTotalMarchResource(cur_param_march) > 0) {
            m_ui_container["resource_info_root"].active = true;
            List<Transform> cur_item_list = new List<Transform>();
            for (int i = 0; i < cur_param_march.m_resource_list.Count; i++) {
                Resource resource = cur_param_march.m_resource_list[i];
                m_ui_container["resource_info_root"]["resource_" + resource.m_id + "_item"]["bg_sp"].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE_MIN_ICON, i);
                SetResearchItemValue(resource, m_ui_container["resource_info_root"]["resource_" + resource.m_id + "_item"].transform);
            }
        } else {
            m_ui_container["resource_info_root"].active = false;
        }

        // After that, the section is forced hidden unless the march is type 8 or is returning
        // (status 2). For example, a type 8 march at status 0 that carries resources stays
        // visible.
        if (m_cur_march.m_action_type != 8 && 
            m_cur_march.m_action_status != 2) {
            m_ui_container["resource_info_root"].active = false;
        }
    }

    //目的地信息
    private void SetResearchItemValue(Resource resource, Transform tran) {
        // An amount of 0 or less is shown as "-".
        string cur_num = (resource.m_own <= 0) ? "-" : Util.LongValueToString(resource.m_own, 1);
        m_ui_container[tran]["total_desc"].text = cur_num;
    }

    /// <summary>
    /// Stacks the sections in the order dragon, knight, troops, resources, starting below
    /// march_detail_top_mark with no gap. cur_transform moves to each section that is present, so
    /// absent ones are skipped. For example, with no dragon, the knight sits under the top mark and
    /// the troops under the knight.
    /// </summary>
    private void SetMarchDetailUpDown(ActionParamMarch cur_param_march) {
        Transform cur_transform = m_ui_container["march_detail_top_mark"].transform;

        //最近的背景X轴为5，构成上下位置关系
        if (cur_param_march.m_has_dragon) {
            UiUtil.SetWidgetUpDown(cur_transform, m_ui_container["dragon_info_root"].transform, 0, true);
            cur_transform = m_ui_container["dragon_info_root"].transform;
        }
        
        if (cur_param_march.m_has_knight) {
            UiUtil.SetWidgetUpDown(cur_transform, m_ui_container["knight_info_root"].transform, 0, true);
            cur_transform = m_ui_container["knight_info_root"].transform;
        }

        bool has_attack_troop = false;
        //攻击方兵力
        if (cur_param_march.m_attacker.m_troop_list != null && cur_param_march.m_attacker.m_troop_list.Count > 0) {
            has_attack_troop = true;
        }

        bool has_own_troop = false;
        //己方兵力
        if (cur_param_march.m_troop_list != null && cur_param_march.m_troop_list.Count > 0) {
            has_own_troop = true;
        }

        //发起方兵力或己方兵力
        if (has_own_troop || has_attack_troop) {
            UiUtil.SetWidgetUpDown(cur_transform, m_ui_container["troops_info_root"].transform, 0, true);
            cur_transform = m_ui_container["troops_info_root"].transform;
        }

        //有具体的资源
        if (GetTotalMarchResource(cur_param_march) > 0) {
            UiUtil.SetWidgetUpDown(cur_transform, m_ui_container["resource_info_root"].transform, 0, true);
            cur_transform = m_ui_container["resource_info_root"].transform;
        }
    }

    /// <summary>
    /// Sums m_own over all resources; a null or empty list gives 0.
    /// </summary>
    private long GetTotalMarchResource(ActionParamMarch cur_param_march) {
        long total = 0;

        if (cur_param_march.m_resource_list != null && cur_param_march.m_resource_list.Count > 0) {
            for (int i = 0; i < cur_param_march.m_resource_list.Count; i++) {
                Resource cur_resource = cur_param_march.m_resource_list[i];
                total += cur_resource.m_own;
            }
        }

        return total;
    }

    //界面循环
    private void SetInPending() {
        // Once per second while the list page is active, this moves each row's bar forward. Any
        // march that has ended triggers a full list refresh and stops the current pass. When the
        // page is inactive, the timer cancels itself.
        if (!m_ui_container["march_list_page"].active) {
            CancelInvoke("SetInPending");
        } else {
        Transform cur_tran = null;
        ActionDetail cur_action_detail = new ActionDetail();

                for (int i = 0, imax = m_march_list.Count; i < imax; i++) {
                    cur_action_detail = m_march_list[i];
                    cur_tran = m_march_tran_list[i];

                    // Status 4 marches follow the load bar; all others follow the time countdown.
                    if (cur_action_detail.m_action_status != 4) {
                        long left_time = cur_action_detail.m_time_end - TimerManager.GameTime();

                        // Passing re_pos as false tells the refresh how to place the rebuilt rows.
                        // The break stops the pass because the refresh replaces the lists being
                        // walked.
                        if (left_time < 0) {
                            Hashtable cur_map = new Hashtable();
                            cur_map.Add("re_pos", false);
                            MsgManager.Broadcast(MsgHelper.Action("March", "action_refresh_march_list_page"), cur_map);
                            break;
                        } else {
                            // Only rows whose time bar is visible are updated, because
                            // SetMarchPrgoressbarInfo decided which node each row shows.
                            if (m_ui_container[cur_tran]["have_progress_bar_status"].active) {
                                m_ui_container[cur_tran]["have_progress_bar_status"].sliderValue = ConvertSliderValue((float)left_time / (float)cur_action_detail.m_time_cost);
                                m_ui_container[cur_tran]["have_progress_bar_status"].text = Util.SecToDHMS(left_time);
                            }
                        }
                    } else {
                        // Once the load bar is full or past full, the list is refreshed with a
                        // null map.
                        if (!SetLoadProgress(cur_tran, cur_action_detail)) {
                            MsgManager.Broadcast(MsgHelper.Action("March", "action_refresh_march_list_page"), null);
                            break;
                        }
                    }
                }
        }
    }

    /// <summary>
    /// Detail-page counterpart of SetInPending. It does not break out, so an ended march broadcasts
    /// a detail refresh every second until m_cur_march is replaced. It tests left_time &gt; 0, so
    /// exactly 0 already counts as ended, whereas the list timer waits for a negative value.
    /// </summary>
    private void SetDetailInPending() {
        if (!m_ui_container["march_detail_page"].active) {
            CancelInvoke("SetDetailInPending");
        } else {
        UITransform cur_transform = m_ui_container["march_detail_progress_root"];

                if (m_cur_march.m_action_status != 4) {
                    long left_time = m_cur_march.m_time_end - TimerManager.GameTime();

                    if (left_time > 0) {
                        cur_transform["have_progress_bar_status"].sliderValue = ConvertSliderValue((float)left_time / (float)m_cur_march.m_time_cost);
                        cur_transform["have_progress_bar_status"].text = Util.SecToDHMS(left_time);
                    } else {
                        MsgManager.Broadcast(MsgHelper.Action("March", "action_refresh_march_detail_page"), null);
                    }
                } else {
                    if (!SetLoadProgress(cur_transform.transform, m_cur_march)) {
                        MsgManager.Broadcast(MsgHelper.Action("March", "action_refresh_march_detail_page"), null);
                    }
                }
        }
    }


    /// <summary>
    /// Turns a remaining fraction into an elapsed fraction, so the bar fills as time passes: 0.25
    /// remaining gives 0.75.
    /// </summary>
    private float ConvertSliderValue(float left) {
        return 1 - left;
    }

    //为多行文本设置碰撞 注意数值的设置不能超过父节点的Y轴1080
    private void SetBoxcllider(Transform tran, Vector2 offset) {
        // Sizes the collider to the widget bounds plus the offset, so a click anywhere on the
        // wrapped text hits it. The two-argument Vector3 leaves z at 0. The node must carry a
        // BoxCollider; otherwise GetComponent returns null and setting size throws.
        BoxCollider temp_collider = tran.GetComponent<BoxCollider>();
        Bounds temp = NGUIMath.CalculateRelativeWidgetBounds(tran);

        temp_collider.size = new Vector3(temp.size.x + offset.x, temp.size.y + offset.y);
        temp_collider.center = temp.center;
    }
}
