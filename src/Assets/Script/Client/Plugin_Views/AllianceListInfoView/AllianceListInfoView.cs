/*
 * Renders the alliance list window: three tab buttons, a search field, and a scrolling list whose
 * rows are built on demand from m_alliance_info_list. Each view_ tab method reads the list, search
 * text and re_pos that the matching controller tab handler put in the map. It then highlights its
 * tab and resizes the scroll list, and SetAllianceInfoItemValue fills the rows by index. The
 * keyboard done event and a drag to the bottom turn back into controller messages for a search and
 * for the next page.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using NGUI_Ex;

public class AllianceListInfoView : WindowBaseView
{
    private UIPlayTween m_play_tween = null;

    /// <summary>
    /// The three tabs share one group, so only one shows as selected.
    /// </summary>
    private ButtonGroup m_alliance_btn_group = new ButtonGroup();
    private InstantianObjList m_alliance_instantobj_list = new InstantianObjList();
    /// <summary>
    /// The list last received from the controller; row callbacks index into it, so it is replaced
    /// before the row count changes.
    /// </summary>
    private List<AllianceBrief> m_alliance_info_list = new List<AllianceBrief>();
    private GameObject alliance_info_item = null;

    #region Function
    public override void view_init(Hashtable map)
    {
        base.view_init(map);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_alliance_btn_group.InitGroup(UiUtil.GetEnumColor(COLOR_ENUM.YELLOW), UiUtil.GetEnumColor(COLOR_ENUM.YELLOW));
        m_alliance_btn_group.AddButtonInGroup(m_ui_container["all_tab_btn"].transform);
        m_alliance_btn_group.AddButtonInGroup(m_ui_container["friendly_tab_btn"].transform);
        m_alliance_btn_group.AddButtonInGroup(m_ui_container["hostile_tab_btn"].transform);
        // The scroll list creates rows from alliance_info_item under member_list_root; SetDynamic
        // below fills each row by index.
        m_alliance_instantobj_list.Init(m_ui_container["member_list_panel"].transform,
            m_ui_container["member_list_root"].transform,
            alliance_info_item,
            62f, 0f, 1, InstantianObjList.ScrollDirection.Vertical, false);
        // The callback gets a row transform and its data index each time a row is shown.
        m_alliance_instantobj_list.SetDynamic(SetAllianceInfoItemValue);
        // Reaching the bottom asks the controller for the next page.
        m_alliance_instantobj_list.SetDragBottomCallback(AddMoreReportItem, 50);
        // The done handler is attached when the field is touched, so each edit ends in a search
        // broadcast.
        m_ui_container["member_input_item"].touchCallBack = SearchTouchCallBack;
    }

    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);
        m_play_tween.Play(true);
        // Hidden until a tab handler renders, so no stale rows show while the data request runs.
        m_ui_container["member_tab_root"].active = false;
        // Cleared on every open; the tab handler puts back any kept search text.
        m_ui_container["member_input_item"].input.value = string.Empty;
        int selected_tab = (int)AllianceListInfoCtl.ALLIANCE_INFO_TAB.ALL_TAB;
        if (map.Contains(ActionParam.M_SELECTED_TAB))
        {
            selected_tab = (int)map[ActionParam.M_SELECTED_TAB];
        }
        // Highlights the tab from M_SELECTED_TAB, which defaults to the all tab.
        switch (selected_tab)
        {
            case (int)AllianceListInfoCtl.ALLIANCE_INFO_TAB.ALL_TAB :
                m_alliance_btn_group.ClickOnObject(m_ui_container["all_tab_btn"].transform);
                break;
            case (int)AllianceListInfoCtl.ALLIANCE_INFO_TAB.FRIENDLY_TAB :
                m_alliance_btn_group.ClickOnObject(m_ui_container["friendly_tab_btn"].transform);
                break;
            case (int)AllianceListInfoCtl.ALLIANCE_INFO_TAB.HOSTILITY_TAB :
                m_alliance_btn_group.ClickOnObject(m_ui_container["hostile_tab_btn"].transform);
                break;
        }
        yield break;
    }

    public override IEnumerator view_close(Hashtable map)
    {
        m_play_tween.Play(false);
        yield break;
    }

    void SearchTouchCallBack()
    {
        m_ui_container["member_input_item"].nativeEdit.SetClickDoneEvent(OnKeyBoardClickDone);
    }

    void OnKeyBoardClickDone()
    {
        Hashtable hash_table = new Hashtable();
        // Raw input text; the controller validates it before searching.
        hash_table.Add("member_serach_lb", m_ui_container["member_input_item"].input.value);
        MsgManager.Broadcast(MsgHelper.Action(ActionGroup.ALLIANCE_LIST_INFO, PluginAllianceListInfo.ACTION_SEARCH_BTN), hash_table);
    }

    private void SetAllianceInfoItemValue(Transform tran, int idx)
    {
        AllianceBrief alliance_brief = m_alliance_info_list[idx];
        // Encodes idx in the name, so the controller's action__d_alliacne_info_item can find the
        // brief when the row is clicked.
        tran.name = Util.AddParam(idx) + "alliacne_info_item";
        m_ui_container[tran]["chancellor_desc"].text = DocmData.GetEscLabel(28088, alliance_brief.m_owner_name);
        m_ui_container[tran]["name_desc"].text = DataUtil.GetFullUserName(alliance_brief.m_name, alliance_brief.m_kid, alliance_brief.m_nick_name, true);        
        // Shows the member count as current, slash, limit, for example 12/50.
        m_ui_container[tran]["count_desc"].text = string.Concat(alliance_brief.m_member_num, StringDefines.SLASH, alliance_brief.m_member_limit);
        m_ui_container[tran]["force_desc"].text = Util.LongValueToCommaString(alliance_brief.m_force);
        m_ui_container[tran]["eng_desc"].text = AllianceModel.GetLanguageShortDesc(alliance_brief.m_language_id);
        m_ui_container[tran]["eng_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, (int)ALLIANCE_ICON.LANG);
        m_ui_container[tran]["count_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, (int)ICON_MISSING.USER);
        m_ui_container[tran]["force_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, (int)ICON_MISSING.ALLIANCE_POWER);
        m_ui_container[tran]["flag_icon"].icon = alliance_brief.m_flag_big_icon_name;
        m_ui_container[tran]["flag_icon"].limit_tex_size = 150;
        
        // Relation is looked up live, so rows re-rendered after a diplomacy change show the new
        // icon; NONE hides the icon, and any other value picks the icon for that relation.
        int relation = AllianceModel.GetAllianceRelation(alliance_brief.m_id);
        if (relation == (int)ALLIANCE_RELATION.NONE)
        {
            m_ui_container[tran]["relation_icon"].active = false;
        }
        else
        {
            m_ui_container[tran]["relation_icon"].active = true;
            m_ui_container[tran]["relation_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_RELATION, relation);
            m_ui_container[tran]["relation_icon"].MakePixelPerfect();
        }        
    }

    /// <summary>
    /// Static so it can be handed over as the drag callback; it sends an empty map.
    /// </summary>
    public static void AddMoreReportItem()
    {
        MsgManager.Broadcast(MsgHelper.Action(ActionGroup.ALLIANCE_LIST_INFO, PluginAllianceListInfo.ACTION_ADD_MORE_ITEM), new Hashtable());
    }

    void view_add_more_item(Hashtable map)
    {
        // Swaps in the longer list before raising the row count, so the new rows index valid
        // entries.
        m_alliance_info_list = (List<AllianceBrief>)map[ActionParam.ALLIANCE_INFO_LIST];
        // Passes false in the place where the tab handlers pass re_pos.
        m_alliance_instantobj_list.SetLayerMaxIdx(m_alliance_info_list.Count, false, false);
    }

    void view_all_tab_btn(Hashtable map)
    {
        // Shows the list area that view_open hid.
        m_ui_container["member_tab_root"].active = true;
        string search_param = string.Empty;
        if (map.ContainsKey(ActionParam.SEARCH_MATCH))
        {
            search_param = (string)map[ActionParam.SEARCH_MATCH];
        }
        bool re_pos = true;
        if (map.Contains(ActionParam.RE_POS))
        {
            re_pos = (bool)map[ActionParam.RE_POS];
        }
        // Shows the search text the controller used, or empty if none was sent.
        m_ui_container["member_input_item"].input.value = search_param;
        m_alliance_btn_group.ClickOnObject(m_ui_container["all_tab_btn"].transform);
        
        // The controller adds the list only after a successful request; an empty list hides the
        // rows.
        if (map.ContainsKey(ActionParam.ALLIANCE_INFO_LIST))
        {
            m_alliance_info_list = (List<AllianceBrief>)map[ActionParam.ALLIANCE_INFO_LIST];
            if (m_alliance_info_list.Count > 0)
            {
                m_ui_container["no_list_lb"].active = false;
                m_ui_container["member_tab"].active = true;
					m_alliance_instantobj_list.SetLayerMaxIdx(m_alliance_info_list.Count, re_pos, false);
            }
            else
            {
                m_ui_container["member_tab"].active = false;
            }
            
        }
    }

    /// <summary>
    /// Same steps as view_all_tab_btn, with the friendly tab highlighted.
    /// </summary>
    void view_friendly_tab_btn(Hashtable map)
    {
        m_ui_container["member_tab_root"].active = true;
        string search_param = string.Empty;
        if (map.ContainsKey(ActionParam.SEARCH_MATCH))
        {
            search_param = (string)map[ActionParam.SEARCH_MATCH];
        }
        bool re_pos = true;
        if (map.Contains(ActionParam.RE_POS))
        {
            re_pos = (bool)map[ActionParam.RE_POS];
        }
        m_ui_container["member_input_item"].input.value = search_param;
        m_alliance_btn_group.ClickOnObject(m_ui_container["friendly_tab_btn"].transform);
        
        if (map.ContainsKey(ActionParam.ALLIANCE_INFO_LIST))
        {
            m_alliance_info_list = (List<AllianceBrief>)map[ActionParam.ALLIANCE_INFO_LIST];
            if (m_alliance_info_list.Count > 0)
            {
                m_ui_container["no_list_lb"].active = false;
                m_ui_container["member_tab"].active = true;
					m_alliance_instantobj_list.SetLayerMaxIdx(m_alliance_info_list.Count, re_pos, false);
            }
            else
            {
                m_ui_container["member_tab"].active = false;
            }
        }
    }

    /// <summary>
    /// Same steps as view_all_tab_btn, with the hostile tab highlighted.
    /// </summary>
    void view_hostile_tab_btn(Hashtable map)
    {
        m_ui_container["member_tab_root"].active = true;
        string search_param = string.Empty;
        if (map.ContainsKey(ActionParam.SEARCH_MATCH))
        {
            search_param = (string)map[ActionParam.SEARCH_MATCH];
        }
        bool re_pos = true;
        if (map.Contains(ActionParam.RE_POS))
        {
            re_pos = (bool)map[ActionParam.RE_POS];
        }
        m_ui_container["member_input_item"].input.value = search_param;
        m_alliance_btn_group.ClickOnObject(m_ui_container["hostile_tab_btn"].transform);
        
        
        if (map.ContainsKey(ActionParam.ALLIANCE_INFO_LIST))
        {
            m_alliance_info_list = (List<AllianceBrief>)map[ActionParam.ALLIANCE_INFO_LIST];
            if (m_alliance_info_list.Count > 0)
            {
                m_ui_container["no_list_lb"].active = false;
                m_ui_container["member_tab"].active = true;
					m_alliance_instantobj_list.SetLayerMaxIdx(m_alliance_info_list.Count, re_pos, false);
            }
            else
            {
                m_ui_container["member_tab"].active = false;
            }
        }
    }

    void view_input_clear_btn(Hashtable map)
    {
        // Only clears the field; the controller's refetch brings the new list.
        m_ui_container["member_input_item"].input.value = string.Empty;
    }
    #endregion
}
