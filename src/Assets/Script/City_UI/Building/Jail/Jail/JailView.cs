/*
 * Renders the jail building window as two tabbed pages: a list of captured dragons and a detail
 * page for one prisoner. On the list page the first row is a title and each later row shows one
 * JailBrief with a capture timer. The detail page shows a 3D dragon model loaded once at init, a
 * timer bar and whether the prisoner can be executed. Each page refreshes every second until it is
 * hidden. When a timer runs out, the page requests fresh data and asks the controller to re-render
 * it through view_refresh_jail_brief_list or view_refresh_jail_detail.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JailView : BuildingBaseView
{
    /// <summary>
    /// Row template names; SetStatsAllValue tells a title row from a prisoner row by checking
    /// whether the row's transform name contains one of these.
    /// </summary>
    private const string STATS_TITLE_ITEM_NAME = "capture_title";
    private const string STATS_ITEM_NAME = "capture_list_item";

    #region page（动画）
    // 插值动画
    private UIPlayTween m_play_tween = null;
    #endregion

    #region 监狱页
	private TabGroup m_jail_page_tab_group = new TabGroup();

    private TabGroup m_have_capture_tab_group = new TabGroup();
    /// <summary>
    /// Recycles row transforms while the list scrolls and calls SetStatsAllValue with each row and
    /// its index to fill it.
    /// </summary>
    private DynamicScrollObjList m_capture_list_panel_inst = new DynamicScrollObjList();
    /// <summary>
    /// Parallel to the key list given to the scroll list: index 0 holds the title name string, and
    /// every later index holds the JailBrief for that row.
    /// </summary>
    private List<object> m_data_list = new List<object>();

    /// <summary>
    /// Number of briefs when the list was last built; RefreshCaptureProgressBarList compares it
    /// with the model's count to detect prisoners that were added or removed.
    /// </summary>
    private int m_capture_dragon_count = 0;
    #endregion

    #region 监狱详情页    
    private CameraView m_jail_detail_scroll_view = new CameraView();
    private CameraView m_footer_camera_view = new CameraView();

    private TabGroup m_can_execute_hero_tab_group = new TabGroup();

    // 龙的动画播放组件
    private Animation m_dragon_animation;

	// 龙模型附加光
    private GameObject m_dragon_light;
    #endregion

	private static string[] needAddWidgetObj = new string[]{
		"jail_page", 
		"jail_detail_page",
        "have_capture_tab_group",
        "have_capture_tab_status",
        "have_no_capture_tab_status",
        "space_progress_bar",
        "capture_detail_progress_bar",
        "can_execute_hero_tab_group",
        "can_execute_hero_tab_status",
        "can_not_execute_hero_tab_status",
        "progress_bar",
        "capture_progress_bar",
        "capture_bg",
        "capture_detail_icon"
    };

    private List<JailBrief> m_jail_brief_list = new List<JailBrief>();
    private JailBrief m_max_level_hero;

    private JailDetail m_jail_detail;

	public override void view_init(Hashtable hash_param)
	{
		base.view_init(hash_param);

		m_ui_container.Prepare(needAddWidgetObj);

		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_play_tween.tweenTarget = m_trans.gameObject;

        m_jail_page_tab_group.AddTab(m_ui_container["jail_page"].transform);
        m_jail_page_tab_group.AddTab(m_ui_container["jail_detail_page"].transform);

        m_have_capture_tab_group.AddTab(m_ui_container["have_capture_tab_group"]["have_capture_tab_status"].transform);
        m_have_capture_tab_group.AddTab(m_ui_container["have_no_capture_tab_status"].transform);

        m_capture_list_panel_inst.Init(m_ui_container["capture_list_panel"].transform, m_ui_container["capture_list_root"].transform,
                                SetStatsAllValue, DynamicScrollObjList.ScrollDirection.Vertical, null, null, null, 0, 50, false);  

        m_can_execute_hero_tab_group.AddTab(m_ui_container["can_execute_hero_tab_group"]["can_execute_hero_tab_status"].transform);
        m_can_execute_hero_tab_group.AddTab(m_ui_container["can_not_execute_hero_tab_status"].transform);
        // Tilts the model holder by 23 degrees about its x axis before the model is added.
        m_ui_container["capture_detail_icon"].transform.localEulerAngles = new Vector3(-23, 0, 0);
        // The model loads asynchronously, and m_dragon_animation and m_dragon_light stay null
        // until this callback runs; the detail page checks both before using them.
        UiUtil.LoadDragonModel(m_ui_container["capture_detail_icon"].gameObject, (UnityEngine.Object obj) => 
        {
            if(obj != null)
            {
                UiUtil.CleanWeakLoad(m_ui_container["capture_detail_icon"].transform);
                m_ui_container["capture_detail_icon"].transform.localScale = 10 * Vector3.one;

                GameObject dragon_model = Util.AddChild(m_ui_container["capture_detail_icon"].gameObject, (UnityEngine.Object)obj as GameObject);
                ShaderUtil.FixDragonModel(dragon_model.transform);
                
                GameObject dragon_lights = ResourceManager.Load("prefab/scene/DragonScene/DragonLights") as GameObject;
                m_dragon_light = Util.AddChild(m_ui_container["capture_detail_icon"].gameObject, dragon_lights);
                Light[] light_array = m_dragon_light.GetComponentsInChildren<Light>();
                foreach(Light light in light_array)
                {
                    // Adds the model's layer to each light's culling mask; masking with 31 keeps
                    // the shift inside the 32 layers, so layer 8 sets bit 8 (value 256).
                    // SetJailDetailPage later replaces the mask with the window's layer alone.
                    light.cullingMask |= (1<<(dragon_model.layer & 31));
                }

                m_dragon_animation = dragon_model.GetComponentInChildren<Animation>();

                // The model and its lights get the same yaw of 145 degrees (55 + 90), so the
                // lighting turns with the dragon.
                dragon_model.transform.localEulerAngles = new Vector3(0, 55 +90, 0);
                m_dragon_light.transform.localEulerAngles = new Vector3(0, 55 + 90, 0);
                dragon_model.transform.localPosition = new Vector3(0, 0.01f, 0);
                m_dragon_animation.wrapMode = WrapMode.Loop;
                m_dragon_animation.Play("stand_01");
            }
        });
	}

	public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;

		m_play_tween.Play(true);

		// page_status must be present as an int; other values open the window without switching
		// pages.
		int page_status = (int)hash_param["page_status"];
        
        switch (page_status)
        {
            case (int)JailPageStatus.JAIL_PAGE:
                SetJailPage(hash_param);
                break;
            case (int)JailPageStatus.JAIL_DETAIL_PAGE:
                SetJailDetailPage(hash_param);
                break;
        }		

		yield break;
	}

	public override IEnumerator view_close(Hashtable hash_param)
	{
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);        
        if (max_box_collider != null)
        {
            // 防止这里出现按键关闭
            max_box_collider.enabled = true;
        }
  
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }

		yield break;
	}

    #region jail_page

    private void SetJailPage(Hashtable hash_param)
    {
        CancelInvoke("UpdateJailPage");

        m_jail_page_tab_group.SetTab("jail_page");

        // Sends the list page's transform to the controller's action_set_building_info before the
        // list is filled.
        Hashtable back_param = new Hashtable();
        back_param.Add("page_trans", m_ui_container["jail_page"].transform);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_set_building_info"), back_param);
        // The brief list is required; an empty list shows the no-capture state instead of building
        // rows.
        m_jail_brief_list = (List<JailBrief>)hash_param["jail_brief_list"];

        if(m_jail_brief_list.Count > 0)
        {
            SetHaveCaptureTabStatus(hash_param);    
        }
        else
        {
            SetHaveNoCaptureTabStatus(hash_param);
        }

        InvokeRepeating("UpdateJailPage", 1f, 1f);
    }

    private void UpdateJailPage()
    {
        // The list refresh stops as soon as the list page or the captured-list group is hidden,
        // for example after switching to the detail page.
        if (!m_ui_container["jail_page"].active ||
            !m_ui_container["have_capture_tab_group"].active)
        {
            CancelInvoke("UpdateJailPage");
            return;
        }

        RefreshCaptureProgressBarList();
    }

    // 返回按钮
    public void view_back_btn(Hashtable hash_param)
    {

    }

    #region have_capture_tab_status

    private void SetHaveCaptureTabStatus(Hashtable hash_param)
    {
        m_have_capture_tab_group.SetTab("have_capture_tab_status");

        // Both lists are rebuilt together so that row index i in the scroll list maps to
        // m_data_list[i]. With three briefs the keys are title, item, item, item, and row 2 gets
        // the second brief.
        m_data_list = new List<object>();
        List<string> key_list = new List<string>();

        key_list.Add(STATS_TITLE_ITEM_NAME);
        m_data_list.Add(STATS_TITLE_ITEM_NAME);

        m_max_level_hero = (JailBrief)hash_param["max_level_hero"];

        bool re_pos = (bool)hash_param["re_pos"];

        m_capture_dragon_count = m_jail_brief_list.Count;

        for (int i = 0; i < m_capture_dragon_count; i++)
        {
            key_list.Add(STATS_ITEM_NAME);
            m_data_list.Add(m_jail_brief_list[i]);
        }

        m_capture_list_panel_inst.SetItemListByMaxIdx(key_list, re_pos, false, null, true);
    }

    public void view__d_capture_list_item(Hashtable hash_param)
    {
        SetJailDetailPage(hash_param);
    }

    private void SetStatsAllValue(Transform trans, int item_idx)
    {
        if(trans.name.Contains(STATS_TITLE_ITEM_NAME))
        {
            // The title row is filled from the highest-level prisoner passed as max_level_hero,
            // with level and name joined by & as the label's arguments.
            m_ui_container[trans]["desc"].text = DocmData.GetEscLabel(16066, m_max_level_hero.m_dragon_level + "&" + m_max_level_hero.m_dragon_name);
        }
        else if(trans.name.Contains(STATS_ITEM_NAME))
        {
            SetCaptureListItem(trans, item_idx);
        }
    }

    private void SetCaptureListItem(Transform trans, int index)
    {
        // Rows whose index is past the end of m_data_list are left unchanged.
        if(index >= m_data_list.Count)
        {
            return ;
        }

        JailBrief item_data = (JailBrief)m_data_list[index];
        // Renames the row so that its name carries the prisoner's uid;
        // RefreshCaptureProgressBarList reads that first parameter back to find the brief for a
        // recycled row.
        trans.name = Util.AddParam(item_data.m_uid) + STATS_ITEM_NAME;
        
        m_ui_container[trans]["name_desc"].text = DocmData.GetEscLabel(55015, item_data.m_dragon_name + "&" + item_data.m_dragon_level);
        m_ui_container[trans]["capture_icon"].icon = item_data.m_dragon_small_icon_name;
        string player_name = DataUtil.GetFullUserName(item_data.m_playr_name, item_data.m_kid, item_data.m_alliance_nickname, !string.IsNullOrEmpty(item_data.m_alliance_nickname));
        m_ui_container[trans]["player_desc"].text = player_name;        
        SetCaptureProgressBar(trans, item_data);

        UiUtil.SetShadowItemDepth(m_ui_container[trans]["line_sp"].transform, index);
    }

    // 设置抓捕时间进度条 ，true: 表示时间已到
    private bool SetCaptureProgressBar(Transform trans, JailBrief brief)
    {
        // Time left is measured against game time. The status label is chosen from the dragon
        // status, and any other status gets an empty label.
        long left_time = brief.m_jail_action_time.m_end_time - TimerManager.GameTime();

        string status_title = "";

        if(brief.m_dragon_status == (int)DragonStatus.DRAGON_CAPTURE)
        {
            status_title = DocmData.GetLabel(55031);
        }
        else if(brief.m_dragon_status == (int)DragonStatus.DRAGON_HAVE_CAPTURED)
        {
            status_title = DocmData.GetLabel(55023);
        }
        else if(brief.m_dragon_status == (int)DragonStatus.DRAGON_EXECUTION)
        {
            status_title = DocmData.GetLabel(55024);
        }

        // Once time has run out the bar is full, the status label is hidden and the countdown
        // shows zero; returning true tells the caller to reload.
        if(left_time < 0)
        {
            m_ui_container[trans]["capture_progress_bar"].sliderValue = 1f;
            m_ui_container[trans]["capture_progress_bar"]["lb"].active = false;
            m_ui_container[trans]["capture_progress_bar"]["desc"].text = Util.SecToDHMS(0);
            return true;
        }

        // The fill is the elapsed share of the action's cost time: with a cost of 3600 and 900
        // left, the bar shows 0.75. Exactly zero left still takes this path and gives a full bar
        // without reporting expiry.
        m_ui_container[trans]["capture_progress_bar"].sliderValue = 1f - (1f * left_time) / brief.m_jail_action_time.m_cost_time;
        m_ui_container[trans]["capture_progress_bar"]["desc"].text = Util.SecToDHMS(left_time);
        m_ui_container[trans]["capture_progress_bar"]["lb"].text = status_title;

        return false;
    }

    private void RefreshCaptureProgressBarList()
    {
        // An empty list has nothing to refresh, so no reload is triggered either.
        if(m_data_list.Count <= 0)
        {
            return ;
        }

        bool need_refresh_jail = false;

        List<Transform> trans_list = m_capture_list_panel_inst.GetTransfromList();
        for(int i=0; i < trans_list.Count; ++i)
        {
            Transform trans = trans_list[i];

            // Rows whose names yield no parameters are skipped.
            List<string> param_list = Util.GetParamList(trans.name);
            if (param_list.Count <= 0)
            {
                continue;
            }

            // 第一个参数是英雄的uid
            int hero_uid = int.Parse(param_list[0]);
            JailBrief brief = JailModel.GetJailBrief(hero_uid);

            // A brief whose uid is not above zero is treated as missing from the model, and its
            // row is not updated.
            if (brief.m_uid > 0)
            {
                bool ret = SetCaptureProgressBar(trans, brief);
                need_refresh_jail = ret ? true : need_refresh_jail;
            }
        }

        // 需要读数据
        if(need_refresh_jail || m_capture_dragon_count != JailModel.GetJailBriefList().Count)
        {
            MdNetParam mdnp = new MdNetParam(Const.s_server_url, "login_get", 0, true, false, false, false, false);
            NetProtocol.AsyncRequest(mdnp);

            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_refresh_jail_brief_list"), new Hashtable());
        }
    }

    public void view_refresh_jail_brief_list(Hashtable hash_param)
    {
        SetJailPage(hash_param);
    }

    #endregion

    private void SetHaveNoCaptureTabStatus(Hashtable hash_param)
    {
        m_have_capture_tab_group.SetTab("have_no_capture_tab_status");
        m_ui_container[STATS_TITLE_ITEM_NAME]["desc"].text = DocmData.GetLabel(16065);
        
    }

    #endregion

    #region jail_detail_page

    private void SetJailDetailPage(Hashtable hash_param)
    {
        CancelInvoke("UpdateJailDetailPage");

        m_jail_page_tab_group.SetTab("jail_detail_page");

        // jail_detail must be present; it is kept for the repeating refresh, which reads its end
        // time every second.
        m_jail_detail = (JailDetail)hash_param["jail_detail"];

        DocmBaseData.Building tmp_building = default(DocmBaseData.Building);
        // If no building entry is found, the title falls back to the building id as text.
        if(!DocmData.TryBuildingById((int)Const.BUILDING_IDS.JAIL_1, ref tmp_building))
        {
            tmp_building.name = (int)Const.BUILDING_IDS.JAIL_1 + "";
        }
        m_ui_container["jail_detail_page"]["window_top_root"]["title_desc"].text = tmp_building.name;
        m_ui_container["capture_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_BG, 22);

        m_ui_container["show_captured_status"]["tielian_sp1"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_BG, 23);
        m_ui_container["show_captured_status"]["tielian_sp2"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_BG, 23);

        SetJailDetailScrollView(hash_param);
        m_ui_container["jail_detail_page"]["footer"].sortingLayerID = (int)SORT_LAYER_ENM.ALLIANCE_HELP_BANNER;

        string player_name = DataUtil.GetFullUserName(m_jail_detail.m_playr_name, m_jail_detail.m_kid, m_jail_detail.m_alliance_nickname, !string.IsNullOrEmpty(m_jail_detail.m_alliance_nickname));
        m_ui_container["player_name_desc"].text = DocmData.GetLabel(55016) + player_name;

        // The light is null until the model has finished loading; once present, its mask is reset
        // to the window's layer only.
        if (m_dragon_light != null)
        {
            Light[] light_array = m_dragon_light.GetComponentsInChildren<Light>();
            foreach(Light light in light_array)
            {
                light.cullingMask = (1<<m_trans.gameObject.layer);
            }
        }

        InvokeRepeating("UpdateJailDetailPage", 1f, 1f);
    }

    private void UpdateJailDetailPage()
    {
        if (!m_ui_container["jail_detail_page"].active)
        {
            CancelInvoke("UpdateJailDetailPage");
            return;
        }

        RefreshCaptureDetailProgressBar();
    }

    // 返回按钮
    public void view_detail_back_btn(Hashtable hash_param)
    {

    }

    // 英雄详情滚动视图
    private void SetJailDetailScrollView(Hashtable hash_param)
    {
        SetCaptureDetailInfoRoot(hash_param);
    }

    // 设置详情基本信息
    private void SetCaptureDetailInfoRoot(Hashtable hash_param)
    {
        m_ui_container["hero_name_level_desc"].text = DocmData.GetEscLabel(55004, m_jail_detail.m_dragon_name + "&" + m_jail_detail.m_dragon_level);

        if (m_dragon_animation != null)
        {
            m_dragon_animation.Play("stand_01");
        }

        SetCaptureDetailProgressBar();

        // Only DRAGON_CAN_EXECUTE shows the execute controls; every other execute status shows a
        // reason text instead.
        if(m_jail_detail.m_execute_status == (int)DragonExecuteStatus.DRAGON_CAN_EXECUTE)
        {
            SetCanExecuteHeroTabStatus(hash_param);    
        }
        else
        {
            SetCanNotExecuteHeroTabStatus(hash_param);
        }                
    }

    // 设置进度条
    private void SetCaptureDetailProgressBar()
    {
        long left_time = m_jail_detail.m_jail_action_time.m_end_time - TimerManager.GameTime();

        string status_title = "";

        if(m_jail_detail.m_dragon_status == (int)DragonStatus.DRAGON_CAPTURE)
        {
            status_title = DocmData.GetLabel(55022);
        }
        else if(m_jail_detail.m_dragon_status == (int)DragonStatus.DRAGON_HAVE_CAPTURED)
        {
            status_title = DocmData.GetLabel(55023);
        }
        else if(m_jail_detail.m_dragon_status == (int)DragonStatus.DRAGON_EXECUTION)
        {
            status_title = DocmData.GetLabel(55024);
        }

        // After expiry the bar is full and shows only a zero countdown. Before expiry the status
        // label is prefixed to the countdown, unlike the list rows, which use a separate label.
        if(left_time  < 0)
        {
            m_ui_container["capture_detail_progress_bar"].sliderValue = 1f;            
            m_ui_container["capture_detail_progress_bar"]["desc"].text = Util.SecToDHMS(0);
            return ;
        }

        m_ui_container["capture_detail_progress_bar"].sliderValue = 1f - (1f * left_time) / m_jail_detail.m_jail_action_time.m_cost_time;
        m_ui_container["capture_detail_progress_bar"]["desc"].text = status_title + Util.SecToDHMS(left_time);
    }

    private void RefreshCaptureDetailProgressBar()
    {
        long left_time = m_jail_detail.m_jail_action_time.m_end_time - TimerManager.GameTime();
        // On expiry a reload is requested without waiting. A prisoner in DRAGON_HAVE_CAPTURED
        // closes any execution popup and returns to the list. Any other status asks the controller
        // to reload this prisoner's detail by hero_uid.
        if(left_time < 0)
        {
            MdNetParam mdnp = new MdNetParam(Const.s_server_url, "login_get", 0, true, false, false, false, false);
            NetProtocol.AsyncRequest(mdnp);
            
            if(m_jail_detail.m_dragon_status == (int)DragonStatus.DRAGON_HAVE_CAPTURED)
            {
                MsgManager.Broadcast(MsgHelper.Action("JailExecutePop", "action_close"), null);
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_detail_back_btn"), new Hashtable());
            }
            else
            {
                Hashtable param = new Hashtable();
                param.Add("hero_uid" , m_jail_detail.m_uid);
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_refresh_jail_detail"), param);
            }
        }
        else
        {
            SetCaptureDetailProgressBar();
        }
    }

    public void view_release_hero_btn(Hashtable hash_param)
    {

    }

    public void view_hero_equip_btn(Hashtable hash_param)
    {

    }

    public void view_hero_research_btn(Hashtable hash_param)
    {

    }

    // 可处决状态
    private void SetCanExecuteHeroTabStatus(Hashtable hash_param)
    {        
        m_can_execute_hero_tab_group.SetTab("can_execute_hero_tab_status");

        // A prisoner still in DRAGON_CAPTURE shows the plain execute state; any other status shows
        // the item execute state.
        if(m_jail_detail.m_dragon_status == (int)DragonStatus.DRAGON_CAPTURE)
        {
            m_ui_container["execute_hero_status"].SetTab();
        }
        else
        {
            m_ui_container["item_execute_hero_status"].SetTab();    
        }
    }

    // 处决按键
    public void view_execute_hero_btn(Hashtable hash_param)
    {

    }

    // 不可处决状态
    private void SetCanNotExecuteHeroTabStatus(Hashtable hash_param)
    {
        m_can_execute_hero_tab_group.SetTab("can_not_execute_hero_tab_status");
        // DRAGON_EXECUTE_FREEDOM has its own text, and every other non-executable status shares a
        // single text.
        if(m_jail_detail.m_execute_status == (int)DragonExecuteStatus.DRAGON_EXECUTE_FREEDOM)
        {
            m_ui_container["can_not_execute_hero_tab_status"]["can_not_execute_desc"].text =  DocmData.GetLabel(55006);
        }
        else
        {
            m_ui_container["can_not_execute_hero_tab_status"]["can_not_execute_desc"].text =  DocmData.GetLabel(55025);
        }
    }
    // 提示mail给拥有者
    public void view_mail_owner_btn(Hashtable hash_param)
    {

    }

    public void view_refresh_jail_detail(Hashtable hash_param)
    {
        // Re-renders the whole detail page, which also restarts its repeating refresh.
        SetJailDetailPage(hash_param);
    }

    #endregion
}
