/*
 * Shows alliance members grouped by position in a scrolling list and lets the player pick
 * recipients, either for a gift (GIFT mode) or for one target of a point donation (POINT mode).
 * view_open copies the caller's parameters into fields. SetMemberContent then flattens the
 * position-to-members dictionary into a mixed list of header rows and member rows, and the dynamic
 * scroll list renders those rows on demand through SetItemValue. Selection lives in
 * m_selected_member_dic and only view_item_select_box_btn changes it; SetSelectedMemberStatus
 * updates the footer after every change. view_next_btn hands the selection on by broadcast, to
 * GiftWishesPost for gifts or to ThemeEventScoreDonate for points.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

public class GiftSelectMemberView : WindowBaseView
{
    
    /// <summary>
    /// Template names for the two row kinds; SetItemValue also matches cell names against them to
    /// pick a renderer.
    /// </summary>
    const string c_title_item_name = "member_title_item";
    const string c_member_item_name = "member_list_item";
    const string c_top_item_name = "top_list_item";
    
    #region property
    
    int MAX_CONTENT_NUM = 0;
    
    UIPlayTween m_play_tween = null;
    
    /// <summary>
    /// Row data for the scroll list: an int position for each header row, followed by that
    /// position's PlayerBrief entries; the index passed to SetItemValue addresses this list.
    /// </summary>
    List<object> m_data_list = null;
    
    /// <summary>
    /// Cached size of m_selected_member_dic, refreshed each time SetSelectedMemberStatus runs.
    /// </summary>
    int m_select_member_num = 0;
    
    /// <summary>
    /// GIFT_WISHES_ACTION_TYPE value as int, taken from "type" on open; it chooses the title, the
    /// footer, the button rules and the window opened next.
    /// </summary>
    int m_select_type = -1;
    
    /// <summary>
    /// Gifts available, from "num"; in GIFT mode the next button is enabled only while 1 to this
    /// many members are selected.
    /// </summary>
    int m_total_gift_num = 0;
    
    /// <summary>
    /// Score and goal are only carried through to the ThemeEventScoreDonate window in POINT mode.
    /// </summary>
    int m_total_score = 0;
    
    int m_goal = 0;
    
    /// <summary>
    /// From "for_newhand"; passed to AllianceModel.GetAlliancePosNumLimit when header rows show
    /// each position's member limit.
    /// </summary>
    bool m_for_newhand = false;
    
    DynamicScrollObjList m_member_obj_list = new DynamicScrollObjList();
    
    /// <summary>
    /// Members keyed by alliance position, supplied by the caller as "mp_dic"; header rows also
    /// read it to count the members under their position.
    /// </summary>
    Dictionary<int, List<PlayerBrief>> m_member_pos_dic = new Dictionary<int, List<PlayerBrief>>();

    /// <summary>
    /// Chosen members keyed by user id; entries are only ever added from m_total_member_dic, so
    /// this is always a subset of it.
    /// </summary>
    Dictionary<int, PlayerBrief> m_selected_member_dic = new Dictionary<int, PlayerBrief>();
    
    /// <summary>
    /// Every listed member keyed by user id, rebuilt by SetMemberContent; Dictionary.Add throws if
    /// the same user id appears under two positions.
    /// </summary>
    Dictionary<int, PlayerBrief> m_total_member_dic = new Dictionary<int, PlayerBrief>();
    
    /// <summary>
    /// Each button group holds a live and a grayed next button; SetTab shows exactly one of them.
    /// </summary>
    TabGroup m_gift_btn_group = new TabGroup();
    
    TabGroup m_point_btn_group = new TabGroup();
    
    int m_gift_id = -1;

    int m_aid = -1;

    /// <summary>
    /// Switches between the member list page and the empty page shown when no members are supplied.
    /// </summary>
    TabGroup m_page_tab      = new TabGroup();
    
    #endregion
    
    #region base
    /// <summary>
    /// Runs before the window opens: it wires the dynamic list to SetItemValue, registers the tab
    /// pairs and defaults the footer to the no-selection state.
    /// </summary>
    public override void view_init(Hashtable map)
    {
        base.view_init(map);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        
        // Vertical list whose visible cells are filled lazily by SetItemValue with their row
        // index; DragBottomCallback is registered for reaching the bottom.
        m_member_obj_list.Init(m_ui_container["member_list_panel"].transform, m_ui_container["member_list_panel"]["member_list_root"].transform,
            (trans, index) => { SetItemValue(trans, index); }, DynamicScrollObjList.ScrollDirection.Vertical, null, null, DragBottomCallback, 0, 50, false);
        
        m_gift_btn_group.AddTab(m_ui_container["gift_select_status"]["next_btn"].transform);
        m_gift_btn_group.AddTab(m_ui_container["gift_select_status"]["next_gray_btn"].transform);

        m_point_btn_group.AddTab(m_ui_container["point_select_status"]["next_btn"].transform);
        m_point_btn_group.AddTab(m_ui_container["point_select_status"]["next_gray_btn"].transform);

        m_ui_container["member_page"]["foot_status_group"]["no_select_status"].SetTab();

        m_page_tab.AddTab(m_ui_container["member_page"].transform);
        m_page_tab.AddTab(m_ui_container["empty_page"].transform);
    }

    public override IEnumerator view_open(Hashtable map)
    {
        StartCoroutine(base.view_open(map));
        m_play_tween.Play(true);
        
        // "type" and "aid" are required: unboxing a missing entry throws. The optional keys below
        // keep the value from a previous open when absent, because the fields are never reset.
        m_select_type = (int)map["type"];
        m_aid = (int)map["aid"];
        
        if (map.ContainsKey("num"))
        {
            m_total_gift_num = (int)map["num"];
        }
        
        if (map.ContainsKey("gift_id"))
        {
            m_gift_id = (int)map["gift_id"];
        }
        
        if (map.ContainsKey("total_score"))
        {
            m_total_score = (int)map["total_score"];
        }
        
        if (map.ContainsKey("goal"))
        {
            m_goal = (int)map["goal"];
        }
        
        // Fields must be set first, because SetMemberContent and SetSelectedMemberStatus read
        // m_select_type and m_total_gift_num.
        SetMemberContent(map);
        SetSelectedMemberStatus();
        yield break;
    }

    // preview use
    public IEnumerator preview_open(Hashtable map)
    {
        m_play_tween.Play(true);
        m_aid = (int)map["aid"];
        yield break;
    }

    /// <summary>
    /// Builds both row lists in step. For example, with Alliance.Position.MAX = 5 and mp_dic {3:
    /// [A, B], 1: [C]}, the data becomes [3, A, B, 1, C] and the templates [title, member, member,
    /// title, member]. Positions are visited from MAX down to 1, so a key of 0 or above MAX is
    /// never listed.
    /// </summary>
    void SetMemberContent(Hashtable map, bool pre_open = false)
    {
        m_member_pos_dic = (Dictionary<int, List<PlayerBrief>>)map["mp_dic"];
        // "mp_dic", "re_pos" and "for_newhand" must all be present in the map.
        bool re_pos = (bool)map["re_pos"];
        m_for_newhand = (bool)map["for_newhand"];

        List<string> temlate_name_list = new List<string>();
        m_data_list = new List<object>();
        // The selection is cleared on every rebuild, so each open starts with nothing chosen.
        m_selected_member_dic.Clear();
        m_total_member_dic.Clear();
        for (int pos = (int)Alliance.Position.MAX; pos > 0; -- pos)
        {
            if (!m_member_pos_dic.ContainsKey(pos))
            {
                continue;
            }
            m_data_list.Add(pos);
            temlate_name_list.Add(c_title_item_name);
            List<PlayerBrief> member_list = m_member_pos_dic[pos];
            foreach (PlayerBrief brief in member_list)
            {
                m_data_list.Add(brief);
                m_total_member_dic.Add(brief.m_user_id, brief);
                temlate_name_list.Add(c_member_item_name);
            }
        }

        if (!pre_open)
        {
            switch (m_select_type)
            {
                case (int)GIFT_WISHES_ACTION_TYPE.GIFT:
                {
                    // With no members, the empty page with the mode's title is shown and the
                    // scroll list is never filled.
                    if (m_total_member_dic.Count == 0)
                    {
                        m_page_tab.SetTab(m_ui_container["empty_page"].transform);
                        m_ui_container["empty_page"]["header"]["title"].text = DocmData.GetLabel(66038);
                    }
                    else
                    {
                        m_page_tab.SetTab(m_ui_container["member_page"].transform);
                        m_ui_container["top_desc_root"].active = false;

                        m_ui_container["member_page"]["header"]["title"].text = DocmData.GetLabel(66038);
                        m_ui_container["member_page"]["foot_status_group"]["gift_select_status"].SetTab();
                        // The footer starts grayed because the selection was just cleared.
                        m_gift_btn_group.SetTab(m_ui_container["gift_select_status"]["next_gray_btn"].transform);

                        // Aligns the list's top-left anchor with the mode's marker (tl_gift_pos
                        // here, tl_point_pos in POINT mode), converting coordinates through
                        // member_page as the common root.
                        m_ui_container["member_list_panel"]["top_left"].transform.localPosition =
                            UiUtil.GetLocalPostionByCommonRoot(m_ui_container["member_page"]["tl_gift_pos"].transform,
                                m_ui_container["member_list_panel"]["top_left"].transform, m_ui_container["member_page"].transform);

                        m_member_obj_list.SetItemListByMaxIdx(temlate_name_list, re_pos, false, null, true);
                    }
                }
                break;
                case (int)GIFT_WISHES_ACTION_TYPE.POINT:
                {
                    if (m_total_member_dic.Count == 0)
                    {
                        m_page_tab.SetTab(m_ui_container["empty_page"].transform);
                        m_ui_container["empty_page"]["header"]["title"].text = DocmData.GetLabel(65090);
                    }
                    else
                    {
                        m_page_tab.SetTab(m_ui_container["member_page"].transform);

                        // POINT mode fits the info background to its label (padding 15 and 5),
                        // places the description block against tl_point_pos, and only then shows
                        // it.
                        UiUtil.SetBackgroundHeight(m_ui_container["top_desc_root"]["info_lb"].transform,
                            m_ui_container["top_desc_root"]["info_bg"].transform, 15, 5);
                        UiUtil.SetWidgetUpDown(m_ui_container["member_page"]["top_desc_root"].transform,
                            m_ui_container["member_page"]["tl_point_pos"].transform, 3f, true);

                        m_ui_container["top_desc_root"].active = true;

                        m_ui_container["member_page"]["header"]["title"].text = DocmData.GetLabel(65090);
                        m_ui_container["member_page"]["foot_status_group"]["point_select_status"].SetTab();
                        m_point_btn_group.SetTab(m_ui_container["point_select_status"]["next_gray_btn"].transform);

                        m_ui_container["member_list_panel"]["top_left"].transform.localPosition =
                            UiUtil.GetLocalPostionByCommonRoot(m_ui_container["member_page"]["tl_point_pos"].transform,
                                m_ui_container["member_list_panel"]["top_left"].transform, m_ui_container["member_page"].transform);

                        m_member_obj_list.SetItemListByMaxIdx(temlate_name_list, re_pos, false, null, true);
                    }
                }
                break;
            
            }
        }
        else
        {
            m_page_tab.SetTab(m_ui_container["member_page"].transform);

            switch (m_select_type)
            {
                case (int)GIFT_WISHES_ACTION_TYPE.GIFT:
                {
                    m_ui_container["member_page"]["header"]["title"].text = DocmData.GetLabel(66038);
                }
                break;
                
                case (int)GIFT_WISHES_ACTION_TYPE.POINT:
                {
                    m_ui_container["member_page"]["header"]["title"].text = DocmData.GetLabel(65090);
                }
                break;
            }
            m_ui_container["member_page"]["foot_status_group"]["no_select_status"].SetTab();
            m_member_obj_list.SetItemListByMaxIdx(temlate_name_list, re_pos, false, null, true);
        }
    }
    
    public override IEnumerator view_close(Hashtable map)
    {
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

    /// <summary>
    /// Routes a cell by its GameObject name; a cell whose name contains neither template name gets
    /// no content.
    /// </summary>
    void SetItemValue(Transform go, int index)
    {
        if (go.name.Contains(c_title_item_name))
        {
            SetAllianceMemberTitleItemValue(go, index);
        }
        else if (go.name.Contains(c_member_item_name))
        {
            SetAllianceMemberItemValue(go, index);
        }
    }

    void SetAllianceMemberTitleItemValue(Transform tran, int index)
    {
        // The index must point at an int header entry; a PlayerBrief there would make this cast
        // throw.
        int pos = (int)m_data_list[index];
        int pos_num = m_member_pos_dic[pos].Count;
        
        DocmBaseData.AlliancePosition defDat;
        defDat = new DocmBaseData.AlliancePosition();
        // An unknown position falls back to a blank name instead of failing.
        if (!DocmData.TryAlliancePositionById(pos, ref defDat))
        {
            defDat.name = string.Empty;
        }
        m_ui_container[tran]["pos_desc"].text = defDat.name;
        m_ui_container[tran]["pos_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_POSITION, pos);

        // Label 8 receives the count and the limit joined by "&"; for example, 3 members and a
        // limit of 10 pass "3&10".
        m_ui_container[tran]["population"].text = DocmData.GetEscLabel(8, (pos_num.ToString() + "&" + AllianceModel.GetAlliancePosNumLimit(pos, m_for_newhand)));

        m_ui_container[tran]["population_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 20);

        UiUtil.SetShadowItemDepth(m_ui_container[tran]["bg"].transform, index);
    }

    void SetAllianceMemberItemValue(Transform tran, int index)
    {
        PlayerBrief element = (PlayerBrief)m_data_list[index];

        // Writes the user id into the cell name through Util.AddParam so other handlers can read
        // it back. The name still contains c_member_item_name, so SetItemValue routes the cell
        // here again when it is refilled.
        tran.name = Util.AddParam(element.m_user_id) + c_member_item_name;
        m_ui_container[tran]["name_desc"].text = UiUtil.ConstrainStringSafe(element.m_user_name, 15, true);
        m_ui_container[tran]["force_desc"].text = DocmData.GetEscLabel(28215,
            Util.LongValueToCommaString(element.m_force));

        m_ui_container[tran]["head_icon"].icon = element.m_player_icon_name;
        m_ui_container[tran]["head_icon"].limit_tex_size = 100;

        // Checkbox state is read from the dictionary on every fill, so a cell refilled for another
        // member shows that member's state.
        if (m_selected_member_dic.ContainsKey(element.m_user_id))
        {
            m_ui_container[tran]["item_select_box_selected_sp"].active = true;
        }
        else
        {
            m_ui_container[tran]["item_select_box_selected_sp"].active = false;
        }

        UiUtil.SetShadowItemDepth(m_ui_container[tran]["item_bg"].transform, index);
    }

    void DragBottomCallback()
    {
        
    }

    void view_bottom_refresh(Hashtable map)
    {
    }

    /// <summary>
    /// GIFT example: with 5 gifts, selecting 1 to 5 members makes the count green and enables next,
    /// while 0 or 6 makes it red and grays next. POINT mode enables next only for exactly one
    /// selection.
    /// </summary>
    void SetSelectedMemberStatus()
    {
        m_select_member_num = m_selected_member_dic.Count;

        switch (m_select_type)
        {
            case (int)GIFT_WISHES_ACTION_TYPE.GIFT:
            {
                m_ui_container["gift_select_status"]["desc_root"]["select_member_desc"].text
                    = DocmData.GetEscLabel(66012, m_select_member_num.ToString());

                m_ui_container["gift_select_status"]["desc_root"]["total_gift_desc"].text
                    = DocmData.GetEscLabel(66013, m_total_gift_num.ToString());

                if (m_select_member_num > m_total_gift_num || m_select_member_num == 0)
                {
                    m_ui_container["gift_select_status"]["desc_root"]["select_member_desc"].labelStyle = LabelStyle.Red24N2;
                    m_gift_btn_group.SetTab(m_ui_container["gift_select_status"]["next_gray_btn"].transform);
                }
                else
                {
                    m_ui_container["gift_select_status"]["desc_root"]["select_member_desc"].labelStyle = LabelStyle.Green20N;
                    m_gift_btn_group.SetTab(m_ui_container["gift_select_status"]["next_btn"].transform);
                }
            }
            break;
            
            case (int)GIFT_WISHES_ACTION_TYPE.POINT:
            {
                if (m_select_member_num != 1)
                {
                    m_point_btn_group.SetTab(m_ui_container["point_select_status"]["next_gray_btn"].transform);
                }
                else
                {
                    m_point_btn_group.SetTab(m_ui_container["point_select_status"]["next_btn"].transform);
                }
            }
            break;
        }
        
    }
    #endregion

    #region view btn
    /// <summary>
    /// Toggles one member. "multi_select", "button" (a container key for the clicked box) and
    /// "select_id" (the user id) are required. A selected id is removed. An unselected id that is
    /// in the list is added, and in single-select mode every other selection is cleared and
    /// unchecked first.
    /// </summary>
    IEnumerator view_item_select_box_btn(Hashtable map)
    {
        bool can_multi_select = (bool)map["multi_select"];
        string button = (string)map["button"];
        int id = (int)map["select_id"];
        // The box state is read before any change, so the flip below shows the state opposite to
        // the one at the moment of the click.
        bool isSelect = m_ui_container[button]["item_select_box_selected_sp"].active;
        if (m_selected_member_dic.ContainsKey(id))
        {
            m_selected_member_dic.Remove(id);
        }
        else if (m_total_member_dic.ContainsKey(id))
        {
            if (!can_multi_select)
            {
                m_selected_member_dic.Clear();

                Transform member_list_root_tran = m_ui_container["member_tab_root"]["member_list_panel"]["member_list_root"].transform;
                for (int i = 0, imax = member_list_root_tran.childCount; i < imax; ++ i)
                {
                    Transform cell = member_list_root_tran.GetChild(i);
                    Transform select_tran = cell.FindChild("item_select_box_btn");
                    if (select_tran != null)
                    {
                        m_ui_container[select_tran]["item_select_box_selected_sp"].active = false;
                    }
                }
            }
            m_selected_member_dic.Add(id, m_total_member_dic[id]);
        }

        m_ui_container[button]["item_select_box_selected_sp"].active = !isSelect;
        // Re-evaluates the footer counts and the next button after every toggle.
        SetSelectedMemberStatus();

        yield return false;
    }

    /// <summary>
    /// Forwards the click map with extra keys; Hashtable.Add throws if the map already holds one of
    /// them.
    /// </summary>
    IEnumerator view_next_btn(Hashtable map)
    {
        switch (m_select_type)
        {
            case (int)GIFT_WISHES_ACTION_TYPE.GIFT:
            {
                // The selection dictionary itself is passed on, not a copy.
                map.Add("member_list", m_selected_member_dic);
                map.Add("gift_id", m_gift_id);
                MsgManager.Broadcast(MsgHelper.Action("GiftWishesPost", MsgHelper.action_open), map);
            }
            break;
            
            case (int)GIFT_WISHES_ACTION_TYPE.POINT:
            {
                // Anything other than exactly one selection just closes this window.
                if (m_selected_member_dic.Count != 1)
                {
                    MsgManager.Broadcast(MsgHelper.Action("GiftSelectMember", MsgHelper.action_close), null);
                }
                else
                {
                    // Takes the only key as the donation target.
                    foreach (int member_id in m_selected_member_dic.Keys)
                    {
                        map.Add("target_uid", member_id);
                        break;
                    }
                    map.Add("total_score", m_total_score);
                    map.Add("goal", m_goal);
                    MsgManager.Broadcast(MsgHelper.Action("ThemeEventScoreDonate", MsgHelper.action_open), map);
                }
            }
            break;
        }
        yield return false;
    }
    #endregion

}
