/*
 * Draws the alliance recommend window. It has a recommended page with a fixed list and a "more"
 * page with three filter tabs, a search input and a list that grows on drag-to-bottom. Each list's
 * fill callback reads its own data list by index and writes the alliance id into the row name. The
 * select-click handlers parse that id back to move the highlight without a full redraw. Search
 * text is sent to the controller when the keyboard's done key is pressed. The tab handlers then
 * receive the list, selection, scroll flag and search text, and echo the search text back into the
 * input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class AllianceRecommendView : WindowBaseView
{
    private UIPlayTween m_play_tween;
    private ButtonGroup m_btn_tab_group = new ButtonGroup();
    /// <summary>
    /// Last search text from the controller; each tab render writes it back into the input, so a
    /// render without one clears the field.
    /// </summary>
    private string m_search_match = string.Empty;

    public override void view_init(Hashtable map)
    {
        base.view_init(map);
        this.m_play_tween = this.m_trans.GetComponent<UIPlayTween>();

        this.m_btn_tab_group.InitGroup(UiUtil.GetEnumColor(UiUtil.ButtonGroupColor.YELLE), UiUtil.GetEnumColor(UiUtil.ButtonGroupColor.YELLE));
        // The three tabs are all, no-verifying and verifying, added in that order.
        this.m_btn_tab_group.AddButtonInGroup(m_ui_container["itme_all_btn_tab"].transform);
        this.m_btn_tab_group.AddButtonInGroup(m_ui_container["itme_no_verifying_btn_tab"].transform);
        this.m_btn_tab_group.AddButtonInGroup(m_ui_container["itme_verifying_btn_tab"].transform);

        //推荐联盟滚动列表初始化
        m_recommend_obj_list = new InstantianObjList();
        // Rows are created on demand: SetDynamic supplies the fill callback and SetLayerMaxIdx
        // later sets the row count.
        m_recommend_obj_list.Init(
            m_ui_container["recommend_alliance_list_panel"].transform, 
            m_ui_container["recommend_alliance_items_root"].transform, null, 
            168);
        m_recommend_obj_list.SetDynamic(
            SetRecommendItemValue);

        //更多联盟滚动列表初始化
        m_more_obj_list = new InstantianObjList();
        m_more_obj_list.Init(
            m_ui_container["more_alliance_list_panel"].transform,
            m_ui_container["more_alliance_items_list_root"].transform, null,
            168);
        m_more_obj_list.SetDynamic(
            SetMoreAllianceItemValue);
        // Reaching the bottom of the more list asks the controller for the next batch.
        m_more_obj_list.SetDragBottomCallback(AddMoreAllianceItem, 50);

        // Touching the input registers the done handler on its native editor, so a search fires
        // only from the keyboard's done key.
        this.m_ui_container["itme_search_input"].touchCallBack = SearchTouchCallBack;
    }

    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(this.m_trans, true);
        this.m_play_tween.Play(true);
        this.SetRecommendPageInfo(map);
        yield break;
    }

    private void SearchTouchCallBack()
    {
        this.m_ui_container["itme_search_input"].nativeEdit.SetClickDoneEvent(OnKeyBoardClickDone);
    }

    /// <summary>
    /// Sends the input's current text as the search term.
    /// </summary>
    private void OnKeyBoardClickDone()
    {
        Hashtable par = new Hashtable();
        par.Add("search_input_label", m_ui_container["itme_search_input"].input.value);

        MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_itme_search_btn"), par);
    }

    /// <summary>
    /// Shows the more page with its content hidden until the controller replies through
    /// view_itme_all_btn_tab, which turns the content back on.
    /// </summary>
    public void view_more_btn(Hashtable map)
    {
        this.m_ui_container["more_alliance_page"].active = true;
        this.m_ui_container["more_alliance_page"]["content"].active = false;
        this.m_ui_container["recommend_alliance_page"].active = false;
        this.m_ui_container["itme_search_input"].input.value = string.Empty;
        this.m_btn_tab_group.ClickOnObject(m_ui_container["itme_all_btn_tab"].transform);
        MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_itme_all_btn_tab"), new Hashtable());
    }

    #region 推荐联盟页
    /// <summary>
    /// List for the recommended page; rows are refilled from m_recommend_list by index.
    /// </summary>
    private InstantianObjList m_recommend_obj_list;
    private List<AllianceBrief> m_recommend_list;
    /// <summary>
    /// Alliance id shown as selected; 0 until a map with "aid" arrives.
    /// </summary>
    private int m_selected_alliance_aid = 0;
    private void SetRecommendPageInfo(Hashtable map)
    {
        // Without "aid" the previous selection is kept.
        if (map.ContainsKey("aid"))
        {
            this.m_selected_alliance_aid = (int)map["aid"];
        }

        this.m_ui_container["recommend_alliance_page"].active = true;
        this.m_ui_container["more_alliance_page"].active = false;

        // "alliance_list" must be in the map, since its Count sets how many rows the list shows.
        m_recommend_list = (List<AllianceBrief>)map["alliance_list"];
        this.m_recommend_obj_list.SetLayerMaxIdx(this.m_recommend_list.Count);
    }

    private void SetRecommendItemValue(Transform tran, int idx)
    {
        AllianceBrief op_brief = m_recommend_list[idx];
        // Unlike the report rows, the name carries the alliance id, not the index, and the select
        // handlers compare against it.
        tran.name = Util.AddParam(op_brief.m_id) + "alliance_recommend_item";
        m_ui_container[tran]["alliance_icon"].icon = op_brief.m_flag_small_icon_name;
        m_ui_container[tran]["alliance_leader_desc"].text = UiUtil.ConstrainStringSafe(DocmData.GetEscLabel(28109, op_brief.m_owner_name), 25, true);
        m_ui_container[tran]["alliance_name_desc"].text =
            UiUtil.ConstrainStringSafe(
            DocmData.GetEscLabel(76, op_brief.m_nick_name + "&" + op_brief.m_name),
            17,
            true);
        m_ui_container[tran]["language_lb"].text = DocmData.GetEscLabel(28002, AllianceModel.GetLanguageShortDesc(op_brief.m_language_id));
        m_ui_container[tran]["members_sp"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, 8);
        m_ui_container[tran]["gift_level_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, 3);
        m_ui_container[tran]["alliance_force_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 67);

        AllianceModel.SetAllianceStar(m_ui_container[tran]["alliance_level_root"].transform, op_brief.m_al_star);

        // E.g. 12 members of 50 gives "12&50" as the label argument.
        string member_num = op_brief.m_member_num.ToString() + '&' + op_brief.m_member_limit ;
        m_ui_container[tran]["member_num_desc"].text = DocmData.GetEscLabel(8, member_num);

        m_ui_container[tran]["gift_level_desc"].text = DocmData.GetEscLabel(28139, op_brief.m_gift_level.ToString());
        m_ui_container[tran]["alliance_force_desc"].text = Util.LongValueToCommaString(op_brief.m_force);
        // Rows filled after a selection change get their highlight here, because the select
        // handler touches only rows that already exist.
        if (op_brief.m_id == this.m_selected_alliance_aid)
        {
            m_ui_container[tran]["selected_bg"].active = true;
        }
        else
        {
            m_ui_container[tran]["selected_bg"].active = false ;
        } 
    }

    /// <summary>
    /// Rows whose name has no param are skipped, and a name that does not parse leaves id_temp at
    /// 0.
    /// </summary>
    public void view_alliance_recommend_select_click(Hashtable map)
    {
        m_selected_alliance_aid = (int)map["aid"];
        var trans_list = m_recommend_obj_list.GetTransfromList();
        // Only instantiated rows are updated; the rest pick up the selection when
        // SetRecommendItemValue fills them.
        for (int i = 0, count = trans_list.Count; i < count; i++)
        {
            List<string> param_list = Util.GetParamList(trans_list[i].name);
            if (param_list.Count == 0)
            {
                continue;
            }
            int id_temp = 0;
            int.TryParse(param_list[0], out id_temp);
            m_ui_container[trans_list[i]]["selected_bg"].active = (id_temp == m_selected_alliance_aid);
        }
    }

    #endregion

    public override IEnumerator view_close(Hashtable map)
    {
        this.m_play_tween.Play(false);
        yield break;
    }

    #region 更多联盟
    /// <summary>
    /// Scroll list for the more page, sized by m_more_alliance_list.
    /// </summary>
    private InstantianObjList m_more_obj_list;
    private List<AllianceBrief> m_more_alliance_list;
    /// <summary>
    /// Selected alliance on the more page, kept apart from the recommended page's selection.
    /// </summary>
    private int m_more_select_aid = 0;
    private InstantianObjList m_fliter_obj_list;
    private List<AllianceBrief> m_fliter_list;

    /// <summary>
    /// Same highlight update as the recommended page, but against m_more_select_aid.
    /// </summary>
    public void view_alliance_more_select_click(Hashtable map)
    {
        m_more_select_aid = (int)map["aid"];
        var trans_list = m_more_obj_list.GetTransfromList();
        for (int i = 0, count = trans_list.Count; i < count; i++)
        {
            List<string> param_list = Util.GetParamList(trans_list[i].name);
            if (param_list.Count == 0)
            {
                continue;
            }
            int id_temp = 0;
            int.TryParse(param_list[0], out id_temp);
            m_ui_container[trans_list[i]]["selected_bg"].active = (id_temp == m_more_select_aid);
        }
    }
    private void SetMoreAllianceItemValue(Transform tran, int idx)
    {
        AllianceBrief op_brief = m_more_alliance_list[idx];
        tran.name = Util.AddParam(op_brief.m_id) + "alliance_more_item";
        m_ui_container[tran]["alliance_icon"].icon = op_brief.m_flag_small_icon_name;
        m_ui_container[tran]["alliance_leader_desc"].text = UiUtil.ConstrainStringSafe(DocmData.GetEscLabel(28109, op_brief.m_owner_name), 25, true);
        // Unlike recommended rows, the name here is built with DataUtil.GetFullUserName from name,
        // kingdom id and nick.
        m_ui_container[tran]["alliance_name_desc"].text = UiUtil.ConstrainStringSafe(DataUtil.GetFullUserName(op_brief.m_name, op_brief.m_kid, op_brief.m_nick_name, true), 17, true);
        m_ui_container[tran]["language_lb"].text = DocmData.GetEscLabel(28002, AllianceModel.GetLanguageShortDesc(op_brief.m_language_id));
        m_ui_container[tran]["members_sp"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, 8);
        m_ui_container[tran]["gift_level_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, 3);
        m_ui_container[tran]["alliance_force_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 67);

        AllianceModel.SetAllianceStar(m_ui_container[tran]["alliance_level_root"].transform, op_brief.m_al_star);

        // Both counts are joined with '&' into one label argument, e.g. "12&50".
        string member_num = op_brief.m_member_num.ToString() + '&' + op_brief.m_member_limit.ToString();
        m_ui_container[tran]["member_num_desc"].text = DocmData.GetEscLabel(8, member_num);

        m_ui_container[tran]["gift_level_desc"].text = DocmData.GetEscLabel(28139, op_brief.m_gift_level.ToString());
        m_ui_container[tran]["alliance_force_desc"].text = Util.LongValueToCommaString(op_brief.m_force);

        if (op_brief.m_id == this.m_more_select_aid)
        {
            m_ui_container[tran]["selected_bg"].active = true;
        }
        else
        {
            m_ui_container[tran]["selected_bg"].active = false;
        } 
    }

    /// <summary>
    /// Static so it can be handed to SetDragBottomCallback; the controller loads the next batch.
    /// </summary>
    public static void AddMoreAllianceItem()
    {
        MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_add_more_item"), new Hashtable());
    }


    #endregion

    #region 联盟分组
    private ButtonGroup m_type_btn_group;
    /// <summary>
    /// The all tab reads the selection from the key "aid"; the two other tabs read it from
    /// "m_more_select_aid".
    /// </summary>
    public void view_itme_all_btn_tab(Hashtable map)
    {
        this.m_ui_container["more_alliance_page"]["content"].active = true;
        this.m_btn_tab_group.ClickOnObject(m_ui_container["itme_all_btn_tab"].transform);

        // The list scrolls back to its start unless the map says re_pos false.
        bool re_pos = true;
        if (map.ContainsKey("aid"))
        {
            this.m_more_select_aid = (int)map["aid"];
        }
        if (map.ContainsKey("re_pos"))
        {
            re_pos = (bool)map["re_pos"];
        }
        // The search text is cleared unless the map supplies one, then written to the input at the
        // end.
        this.m_search_match = string.Empty;
        if (map.ContainsKey("search_match"))
        {
            this.m_search_match = (string)map["search_match"];
        }

        // Without "alliance_list" the current list and panel visibility stay as they were.
        if (map.ContainsKey("alliance_list"))
        {
            this.m_more_alliance_list = (List<AllianceBrief>)map["alliance_list"];
            // An empty result hides the list panel and shows the no_list_lb label instead.
            if (this.m_more_alliance_list.Count > 0)
            {
                this.m_ui_container["more_alliance_page"]["no_list_lb"].active = false;
                this.m_ui_container["more_alliance_page"]["more_alliance_list_panel"].active = true;
                this.m_more_obj_list.SetLayerMaxIdx(this.m_more_alliance_list.Count, re_pos);
            }
            else
            {
                this.m_ui_container["more_alliance_page"]["more_alliance_list_panel"].active = false;
                this.m_ui_container["more_alliance_page"]["no_list_lb"].active = true;
            }
        }
        this.m_ui_container["itme_search_input"].input.value = m_search_match;

    }

    /// <summary>
    /// Same render as the all tab, but it highlights the verifying tab.
    /// </summary>
    public void view_itme_verifying_btn_tab(Hashtable map)
    {
        this.m_ui_container["more_alliance_page"]["content"].active = true;
        this.m_btn_tab_group.ClickOnObject(m_ui_container["itme_verifying_btn_tab"].transform);

        bool re_pos = true;
        if (map.ContainsKey("m_more_select_aid"))
        {
            this.m_more_select_aid = (int)map["m_more_select_aid"];
        }
        if (map.ContainsKey("re_pos"))
        {
            re_pos = (bool)map["re_pos"];
        }
        this.m_search_match = string.Empty;
        if (map.ContainsKey("search_match"))
        {
            this.m_search_match = (string)map["search_match"];
        }

        if (map.ContainsKey("alliance_list"))
        {
            this.m_more_alliance_list = (List<AllianceBrief>)map["alliance_list"];
            if (this.m_more_alliance_list.Count > 0)
            {
                this.m_ui_container["more_alliance_page"]["no_list_lb"].active = false;
                this.m_ui_container["more_alliance_page"]["more_alliance_list_panel"].active = true;
                this.m_more_obj_list.SetLayerMaxIdx(this.m_more_alliance_list.Count, re_pos);
            }
            else
            {
                this.m_ui_container["more_alliance_page"]["more_alliance_list_panel"].active = false;
                this.m_ui_container["more_alliance_page"]["no_list_lb"].active = true;
            }
        }
        this.m_ui_container["itme_search_input"].input.value = m_search_match;
    }

    /// <summary>
    /// Same render as the verifying tab, but it highlights the no-verifying tab.
    /// </summary>
    public void view_itme_no_verifying_btn_tab(Hashtable map)
    {
        this.m_ui_container["more_alliance_page"]["content"].active = true;
        this.m_btn_tab_group.ClickOnObject(m_ui_container["itme_no_verifying_btn_tab"].transform);

        bool re_pos = true;
        if (map.ContainsKey("m_more_select_aid"))
        {
            this.m_more_select_aid = (int)map["m_more_select_aid"];
        }
        if (map.ContainsKey("re_pos"))
        {
            re_pos = (bool)map["re_pos"];
        }
        this.m_search_match = string.Empty;
        if (map.ContainsKey("search_match"))
        {
            this.m_search_match = (string)map["search_match"];
        }

        if (map.ContainsKey("alliance_list"))
        {
            this.m_more_alliance_list = (List<AllianceBrief>)map["alliance_list"];
            if (this.m_more_alliance_list.Count > 0)
            {
                this.m_ui_container["more_alliance_page"]["no_list_lb"].active = false;
                this.m_ui_container["more_alliance_page"]["more_alliance_list_panel"].active = true;
                this.m_more_obj_list.SetLayerMaxIdx(this.m_more_alliance_list.Count, re_pos);
            }
            else
            {
                this.m_ui_container["more_alliance_page"]["more_alliance_list_panel"].active = false;
                this.m_ui_container["more_alliance_page"]["no_list_lb"].active = true;
            }
        }
        this.m_ui_container["itme_search_input"].input.value = m_search_match;

    }

    #endregion

    // 搜索框的清除按钮
    private void view_search_clear_btn(Hashtable map)
    {
        // Clears only the text; no new search is sent.
        this.m_ui_container["itme_search_input"].input.value = string.Empty;
    }

    /// <summary>
    /// The row count comes from the list passed in, so it must hold every row loaded so far, not
    /// just the new batch.
    /// </summary>
    private void view_add_more_item(Hashtable map)
    {
        this.m_more_alliance_list = (List<AllianceBrief>)map["alliance_list"];
        // re_pos false keeps the scroll position while the new rows are added.
        this.m_more_obj_list.SetLayerMaxIdx(this.m_more_alliance_list.Count, false);
    }
}
