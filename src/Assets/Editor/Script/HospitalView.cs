/*
 * Renders the hospital building window from a hashtable of prepared data: a capacity bar, the
 * current healing tab and a pooled, scrolling list of wounded troops. The healing tab is shown or
 * collapsed by setting its height scale to 1 or 0. The wounded list is then moved to sit under
 * whatever is above it. While a heal runs, SetInHealing repeats every second to move the progress
 * bar and countdown. It stops itself once no heal is shown and asks the Hospital plugin to reopen
 * when time runs out. Tapping a wounded item sends its troop id to the HospitalHeal plugin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class HospitalView : BuildingBaseView
{

    #region  UI widegts

    /// <summary>
    /// Plays the show and hide animation; when it is null, close hides the root instead.
    /// </summary>
    private UIPlayTween play_tween;
    
    #endregion
    
    #region  temp records

    /// <summary>
    /// Pooled list instances; m_heal_list_inst is the one filled with wounded troops.
    /// </summary>
    public InstantianObjList m_heal_troops_item_list = new InstantianObjList();
    private InstantianObjList m_in_heal_list_item_list = new InstantianObjList();

    /// <summary>
    /// tab_heal_list_group switches between the empty-list root and the list root.
    /// </summary>
    private TabGroup tab_heal_group = new TabGroup();
    private TabGroup tab_heal_list_group = new TabGroup();
    private TabGroup tab_heal_item_group = new TabGroup();
    private TabGroup tab_healing_item_group = new TabGroup();

    /// <summary>
    /// Prefab name added to m_item_path in DynamicLoadNode.
    /// </summary>
    private string heal_item_name = "troop_list_item";

    /// <summary>
    /// Template instance handed to m_heal_list_inst.Init for its pooled items.
    /// </summary>
    private GameObject heal_list_obj;
    private InstantianObjList m_heal_list_inst = new InstantianObjList();

    private LevelHelpInfo m_help_info;
    private List<TroopWoundedBrief> m_wounded_brief=new List<TroopWoundedBrief>();
    private HospitalSpace m_heal = new HospitalSpace();
    private TroopHealBrief m_troop_healing;

    private TroopDetail m_troop_detail;
    private Transform m_traning_trans;
    #endregion
    
    #region  UI behaviour functions

    /// <summary>
    /// Widget names registered with the container in view_init so later lookups by name resolve.
    /// </summary>
    private static string[] needAddWidgetObj = new string[]{
        "heal_list_tab", 
        "split_bg",
        "no_wounded_status_root", "heal_status_root", 
        "no_healing_status", "have_healing_status",   
        "progress_bar", 
        "heal_list_panel",
        "heal_list_root"
    };

    public override void view_init(Hashtable map)
    {
        base.view_init(map);

        play_tween = m_trans.GetComponent<UIPlayTween>();

        m_ui_container.Prepare(needAddWidgetObj);
        tab_heal_list_group.AddTab(m_ui_container["no_wounded_status_root"].transform);
        tab_heal_list_group.AddTab(m_ui_container["heal_status_root"].transform);

                
        // Must run before Init, because Init takes heal_list_obj as its template.
        DynamicLoadNode();
        m_heal_list_inst.Init(m_ui_container["heal_list_panel"].transform,
            m_ui_container["heal_list_root"].transform, heal_list_obj,
            320, 240, 3, InstantianObjList.ScrollDirection.Vertical);
        
        
    }

    public void DynamicLoadNode()
    {
        heal_list_obj = ResourceManager.LoadInstantiate(m_item_path + heal_item_name);
        UiUtil.SetParent(heal_list_obj, m_ui_container["heal_list_root"].transform);

        GameObject healing_item_obj = ResourceManager.LoadInstantiate(m_item_path + "troop_simple_item");
        // The simple troop item is placed inside the healing tab's info item.
        UiUtil.SetParent(healing_item_obj,m_ui_container["healing_item_tab"]["healing_info_item"]["troop_simple_root"].transform);
    }

    public override IEnumerator view_open(Hashtable map)
    {   
        UiUtil.SetClickable(transform, true);
        Util.SetActive(m_trans, true);
        play_tween.Play(true);
        

        // The map must supply "help_info", "hospital_space", "is_healing", "wouneded_brief", and
        // "troop_healing" when a heal runs. Building info is filled first, then healing, then the
        // wounded list.
        m_help_info = (LevelHelpInfo)map["help_info"];
        SetBuildingInfo(map);
        SetHealingInfo(map);
        SetWounededInfo(map);
        
        yield break;
    }
    
    private void SetWounededInfo(Hashtable map)
    {
        m_wounded_brief = (List<TroopWoundedBrief>)map["wouneded_brief"];

        // An empty list shows the empty-state root and instantiates no items.
        if (m_wounded_brief.Count <= 0)
        {
            tab_heal_list_group.SetTab(m_ui_container["no_wounded_status_root"].transform);
        }
        else
        {

            tab_heal_list_group.SetTab(m_ui_container["heal_status_root"].transform);

            List<Transform> heal_item_trans = new List<Transform>();
            // Scroll repositioning defaults to true unless the map says otherwise.
            bool re_position = true;
            if (map.Contains("re_position"))
            {
                re_position = (bool)map["re_position"];
            }
            // heal_item_trans is filled with one transform per wounded brief, and the loop indexes
            // it in the same order.
            m_heal_list_inst.GopInstantiate(m_wounded_brief.Count, ref heal_item_trans, re_position, false);
            for(int i=0; i<m_wounded_brief.Count; i++)
            {
                 SetHealItemValue(heal_item_trans[i], i);
            }

        }
    }

    
    private void SetHealingInfo(Hashtable map)
    {
        
        bool is_healing = (bool)map["is_healing"];

        if (is_healing)
        {
            // The tab is shown or hidden through its y scale rather than its active state;
            // SetInHealing stops when that scale is 0.
            m_ui_container["healing_item_tab"].transform.localScale=Vector3.one;

            SetHealingItemTabValue(map);
            // Stacks the widgets top to bottom: building info, healing tab, split_bg, then the
            // troop_top_left anchor.
            UiUtil.SetWidgetUpDown(m_ui_container["building_info_root"].transform, m_ui_container["healing_item_tab"].transform, 0);
            UiUtil.SetWidgetUpDown(m_ui_container["healing_item_tab"].transform, m_ui_container["split_bg"].transform, 0);
            UiUtil.SetWidgetUpDown(m_ui_container["split_bg"].transform, m_ui_container["troop_top_left"].transform, 0);
            
            // Moves the list root by the same offset that puts the top_left marker on
            // troop_top_left. For example, a marker at y=100 and an anchor at y=60 shift the root
            // by -40 and set the marker to 60.
            m_ui_container["heal_list_panel"]["heal_list_root"].transform.position +=
                m_ui_container["troop_top_left"].transform.position -
                    m_ui_container["heal_status_root"]["heal_list_panel"]["top_left"].transform.position;
            m_ui_container["heal_status_root"]["heal_list_panel"]["top_left"].transform.position =
                m_ui_container["troop_top_left"].transform.position;
            

        }
        else
        {

            // A y scale of 0 collapses the tab, so split_bg attaches directly under the building
            // info.
            m_ui_container["healing_item_tab"].transform.localScale=new Vector3(1,0,1);

            UiUtil.SetWidgetUpDown(m_ui_container["building_info_root"].transform, m_ui_container["split_bg"].transform, 0);
            UiUtil.SetWidgetUpDown(m_ui_container["split_bg"].transform, m_ui_container["troop_top_left"].transform, 0);
            
            m_ui_container["heal_list_panel"]["heal_list_root"].transform.position +=
                m_ui_container["troop_top_left"].transform.position -
                    m_ui_container["heal_status_root"]["heal_list_panel"]["top_left"].transform.position;
            m_ui_container["heal_status_root"]["heal_list_panel"]["top_left"].transform.position =
                m_ui_container["troop_top_left"].transform.position;
        }

        bool re_position = true;
        if (map.Contains("re_position"))
        {
            re_position = (bool)map["re_position"];
        }
        // The list camera is updated only after the list has moved.
        m_heal_list_inst.UpdateCamera(re_position);
    }
        
    public override IEnumerator view_close(Hashtable hash_param)
    {

        // Clicks are turned off for the window, and the collider that SetClickable returns is
        // switched back on.
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null)
        {
            max_box_collider.enabled = true;
        }
        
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

    private IEnumerator view_back_btn(Hashtable map)
    {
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
    
    private IEnumerator view_item_cancel_btn(Hashtable map)
    {
        yield break;
    }    
    #endregion
    
    #region  caculate data functions

    void SetBuildingInfo(Hashtable map)
    {
        // Tells this view's own plugin to set the building info before the capacity bar is filled.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_set_building_info"), new Hashtable());
        
        m_heal = (HospitalSpace)map["hospital_space"];
        // A max of 0 shows a full bar instead of dividing; otherwise used 30 of 120 gives 0.25.
        if (m_heal.m_max == 0)
        {
            m_ui_container["progress_bar"].sliderValue = 1;
            m_ui_container["progress_bar"]["Label"].text =
                DocmData.GetEscLabel(8, Util.LongValueToCommaString(m_heal.m_used) + "&" + Util.LongValueToCommaString(m_heal.m_max));
        }
        else
        {
            m_ui_container["progress_bar"].sliderValue = (float)m_heal.m_used / (float)m_heal.m_max;
            m_ui_container["progress_bar"]["Label"].text =
                DocmData.GetEscLabel(8, Util.LongValueToCommaString(m_heal.m_used) + "&" + Util.LongValueToCommaString(m_heal.m_max));
        }
        
    }
    
    void SetHealItemValue(Transform trans, int idx)
    {
        // Puts the troop id at the front of the item's name as a parameter.
        trans.name = Util.AddParam(m_wounded_brief[idx].m_id) + trans.name;

        m_ui_container[trans]["troop_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 63);
        m_ui_container[trans]["troop_icon"].icon = m_wounded_brief[idx].m_icon_name;
        m_ui_container[trans]["troop_name_desc"].text = m_wounded_brief[idx].m_name;
        m_ui_container[trans]["item_own_lb"].text = Util.LongValueToCommaString(m_wounded_brief[idx].m_own);

        UiUtil.SetTroopType(m_ui_container[trans]["troop_type_icon"],m_wounded_brief[idx].m_category,m_wounded_brief[idx].m_tier,m_ui_container[trans]["gem_root"].transform);

    }

    void SetHealingItemTabValue(Hashtable map)
    {
        m_troop_healing = (TroopHealBrief)map["troop_healing"];

        // An id of -1 means no heal is running, so the tab is left unchanged and no timer starts.
        if (m_troop_healing.m_id == -1)
        {
            return;
        }
        
        m_ui_container["healing_item_tab"]["healing_info_item"]["troop_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 64);
        m_ui_container["healing_item_tab"]["troop_icon"].icon = m_troop_healing.m_icon_name;
        TroopBrief healingTroop = TrainModel.GetTroopBriefSimpleById(m_troop_healing.m_id);
        UiUtil.SetTroopType(m_ui_container["healing_item_tab"]["troop_type_icon"], healingTroop.m_category, healingTroop.m_tier,
            m_ui_container["healing_item_tab"]["gem_root"].transform);
		m_ui_container["healing_item_tab"]["num_desc"].text = DocmData.GetEscLabel(61, Util.LongValueToCommaString(m_troop_healing.m_num));
        // An action_btn_type of 1 shows the help button; any other value shows the speed-up
        // button.
        if (m_troop_healing.action_btn_type == 1)
        {
            m_ui_container["healing_item_tab"]["item_help_btn"].SetTab();
        }
        else
        {
            m_ui_container["healing_item_tab"]["item_speed_up_btn"].SetTab();
        }
        
        ActionDetail action_detail = ActionModel.GetActionDetail(m_troop_healing.m_action_id, (int)ACTION_TYPE.AC_HEAL);

        // Progress is 1 minus remaining over total, e.g. a total of 100 with 25 left gives 0.75. A
        // total of 0 shows a full bar. A negative remaining time leaves the bar and text
        // unchanged.
        long left_time = action_detail.m_time_end - TimerManager.GameTime();
        if (left_time >= 0)
        {
            if (action_detail.m_time_cost == 0)
            {
                m_ui_container["healing_item_tab"]["item_progress_bar"].sliderValue = 1f;
            }
            else
            {
                m_ui_container["healing_item_tab"]["item_progress_bar"].sliderValue =
                    ConvertSliderValue((float) left_time/(float) action_detail.m_time_cost);
            }

            m_ui_container["healing_item_tab"]["time_desc"].text =
                Util.SecToDHMS(left_time);
        }



        // Cancelling first keeps a single repeating timer however often this runs; the first tick
        // comes after 0.1 s, then one every second.
        CancelInvoke("SetInHealing");
        InvokeRepeating("SetInHealing", 0.1f, 1f);
    }

    

    #endregion
    
    #region UI action callback functions

    
    /// <summary>
    /// Refreshes the wounded list, then the healing tab, then the layout (which fills the tab again
    /// when a heal runs), then plays the tab's tween under "hospital_page".
    /// </summary>
    private void view_heal_btn_callback(Hashtable map)
    {
        SetWounededInfo(map);
        SetHealingItemTabValue(map);
        SetHealingInfo(map);
        Transform show_tab = m_ui_container["hospital_page"]["healing_item_tab"].transform;
        m_ui_container[show_tab].PlayTween(true, null);
    }

    /// <summary>
    /// Opens the heal dialog for the troop id the click carried.
    /// </summary>
    private  void view__d_troop_list_item(Hashtable map)
    {
        
        Hashtable hash_param = new Hashtable();

        hash_param.Add("troop_id", map["troop_id"]);
        
        MsgManager.Broadcast(MsgHelper.Action("HospitalHeal", "action_open"), hash_param);
    }
    
    private  void SetInHealing()
    {
        
        // Stops the timer when no heal is running or the tab is inactive or collapsed.
        if (m_troop_healing.m_id == -1 || 
            m_ui_container["healing_item_tab"].active==false ||
            m_ui_container["healing_item_tab"].transform.localScale.y == 0)
        {
            CancelInvoke("SetInHealing");
            return;
        }
    
        
        ActionDetail action_detail = ActionModel.GetActionDetail(m_troop_healing.m_action_id, (int)ACTION_TYPE.AC_HEAL);

        long left_time = action_detail.m_time_end - TimerManager.GameTime();
        if (left_time >= 0)
        {
            if (action_detail.m_time_cost == 0)
            {
                m_ui_container["healing_item_tab"]["item_progress_bar"].sliderValue = 1f;
            }
            else
            {
                m_ui_container["healing_item_tab"]["item_progress_bar"].sliderValue =
                    ConvertSliderValue((float) left_time/(float) action_detail.m_time_cost);
            }

            m_ui_container["healing_item_tab"]["time_desc"].text =
                Util.SecToDHMS(left_time);
        }
        else
        {
            // Once time runs out, the Hospital window is asked to reopen with empty params. The
            // timer is not cancelled here; it keeps firing until a stop condition above holds.
            MsgManager.Broadcast(MsgHelper.Action("Hospital", "action_open"), new Hashtable());
        }
    }
    
    /// <summary>
    /// Turns the remaining fraction into the completed fraction, e.g. 0.25 left gives 0.75.
    /// </summary>
    private  float ConvertSliderValue(float left)
    {
        return 1 - left;
    }
	#endregion



}
