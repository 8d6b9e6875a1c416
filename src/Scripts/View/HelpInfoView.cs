/*
 * Builds a help window with a building page and a word page, filling rows from a LevelHelpInfo
 * passed in a Hashtable. view_init looks up named widgets, sets up the row spawners
 * (ObjInstantian) and two vertical scroll views, and view_open and view_close play the window
 * tween forward or backward. Each page opener switches the tab group to its page, sets the title,
 * then lays out sections from top to bottom, passing a pre_tran reference so each new section is
 * placed against the previous one, and finally refreshes its scroll view. Building rows use a
 * computed grid of up to eight columns. Word rows join their content lines into one label and pick
 * a backdrop by comparing the row's level with the current level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using DG.Tweening;

public class HelpInfoView : WindowBaseView
{
    /// <summary>
    /// Tween on the window root. When it is null, opening only activates the root and closing
    /// deactivates it directly.
    /// </summary>
    private UIPlayTween play_tween = null;
    /// <summary>
    /// Tab group on the window root that shows one page at a time (build_help_page, word_help_page
    /// or crystal_info_page).
    /// </summary>
    private TabGroupGameobject m_page_tab_group;
    /// <summary>
    /// Per-row backdrop tab group. SetHelpInfoItemValue overwrites it for every row it fills, so it
    /// always refers to the last row handled.
    /// </summary>
    private TabGroupGameobject m_bg_tab_group;

    /// <summary>
    /// Spawners for repeated rows, one per list section. Each is bound to its parent transform once
    /// in view_init and then refilled every time a page opens.
    /// </summary>
    private ObjInstantian m_build_help_list = new ObjInstantian();
    private ObjInstantian m_build_help_buff_list = new ObjInstantian();
    private ObjInstantian m_top_build_help_list = new ObjInstantian();
    private ObjInstantian m_top_build_show_help_list = new ObjInstantian();
    private ObjInstantian m_top_build_factor_help_list = new ObjInstantian();
    private ObjInstantian m_word_help_list = new ObjInstantian();

    /// <summary>
    /// Vertical scroll views for the two pages. Each is refreshed after its page content is laid
    /// out.
    /// </summary>
    private CameraView m_build_help_scroll_view = new CameraView();
    private CameraView m_word_help_scroll_view = new CameraView();

    public HelpInfoView()
    {
    }

    public override void view_init(Hashtable map)
    {
        // Registers the widget names used below so later indexer lookups on m_ui_container can
        // find them.
        m_ui_container.Prepare(new string[] { 
        "build_help_page", 
        "word_help_page",
        "build_help_top_desc_lb",
        "build_scroll_view", 
        "build_help_list_panel",
        "build_help_list_root",
        "title",

        "word_help_split_bg",
        "word_help_list_panel",
        "word_help_list_root",
        
        "remove_tab_root",
        "help_bg",
        });

        m_page_tab_group = m_trans.GetComponent<TabGroupGameobject>();

        // All building-page spawners use zero spacing with one column. Their rows are stacked
        // manually through UiUtil.SetWidgetUpDown instead.
        m_build_help_buff_list.Init(m_ui_container["buff_build_help_list_root"].transform, 0.0f, 0.0f, 1, false);
        m_top_build_help_list.Init(m_ui_container["top_build_help_item"]["build_help_list_root"].transform, 0.0f, 0.0f, 1, false);
        m_top_build_factor_help_list.Init(m_ui_container["top_build_factor_help_item"]["build_help_list_root"].transform, 0.0f, 0.0f, 1, false);
        m_top_build_show_help_list.Init(m_ui_container["top_build_show_help_item"]["build_help_list_root"].transform, 0.0f, 0.0f, 1, false);
        m_build_help_list.Init(m_ui_container["build_help_item_root"].transform, 0.0f, 0.0f, 1, false);
        // The word list uses the explicit sizes 114 and 598 with one column.
        m_word_help_list.Init(m_ui_container["word_help_list_root"].transform, 114.0f, 598.0f, 1, false);
        m_build_help_scroll_view.Init(m_ui_container["build_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
        m_word_help_scroll_view.Init(m_ui_container["word_scroll_view"].transform, CameraView.ScrollDirection.Vertical);

        // Sizes the help_bg backdrop to the word scroll camera's collider height plus 20. For
        // example, a collider 500 high gives a backdrop 520 high; the width is kept.
        Transform camera_tran = m_word_help_scroll_view.GetCamera().transform;
        BoxCollider camera_box = camera_tran.GetComponent<BoxCollider>();
        
        m_ui_container["help_bg"].tex_size = new Vector2(m_ui_container["help_bg"].tex_size.x, camera_box.size.y + 20);

        play_tween = m_trans.GetComponent<UIPlayTween>();
    }

    /// <summary>
    /// Activates the root before playing the tween so the tween runs on a visible object. There is
    /// no per-frame work, so the coroutine ends at once.
    /// </summary>
    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);
        if (play_tween != null)
        {
            play_tween.Play(true);
        }
        yield break;
    }

    /// <summary>
    /// Plays the tween in reverse when one exists. Otherwise the root is hidden immediately.
    /// </summary>
    public override IEnumerator view_close(Hashtable map)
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

    /// <summary>
    /// Expects the map to contain "help_info" (LevelHelpInfo), "building_detail" (BuildingDetail)
    /// and "re_pos" (bool). The direct casts throw if a key is missing or has the wrong type.
    /// Sections are chained in this order: info header, extra buffs, level table (display type 1/2
    /// or 4), top title, top show table, top level table, top factor table.
    /// </summary>
    private void view_open_build_help_page(Hashtable map)
    {
        m_page_tab_group.SetTab(m_ui_container["build_help_page"].transform);

        LevelHelpInfo help_info = (LevelHelpInfo)map["help_info"];
        BuildingDetail building_info = (BuildingDetail)map["building_detail"];
        bool is_center = (bool)map["re_pos"];

        m_ui_container["build_help_page"]["window_top_root"]["title"].text = help_info.m_head_title;
        m_ui_container["build_help_top_desc_lb"].text = help_info.m_content;

        // pre_tran is the bottom-most section placed so far. Each visible section is positioned
        // against it and then becomes the new pre_tran, so hidden sections leave no gap.
        Transform pre_tran = m_ui_container["build_scroll_view"]["win_info_root"].transform;

        // An id of -1 hides the whole remove area. Otherwise one of its three states is chosen:
        // not removable; removable but blocked while construction is ready or upgrading; or
        // removable.
        if (building_info.m_id == -1)
        {
            m_ui_container["remove_tab_root"].active = false;
        }
        else
        {
            if (building_info.m_can_remove)
            {
                if (building_info.m_build_status == (int)Building_Status.HAVE_CONSTRUCTION_READY || building_info.m_build_status == (int)Building_Status.HAVE_CONSTRUCTION_UPGRADE)
                {
                    m_ui_container["remove_tab_root"]["cannt_remove_status_root"].SetTab();
                }
                else
                {
                    m_ui_container["remove_tab_root"]["can_remove_status_root"].SetTab();
                }
            }
            else
            {
                m_ui_container["remove_tab_root"]["remove_empty_status_root"].SetTab();
            }
        }

        // Places the remove area against the title root first, then sizes the info background to
        // the content. It uses a larger margin pair (12, 6) when the can_remove state is the one
        // shown.
        UiUtil.SetWidgetUpDown(m_ui_container["build_scroll_view"]["win_info_root"]["title_root"].transform, m_ui_container["remove_tab_root"].transform, 0.0f, true);
        if (m_ui_container["build_scroll_view"]["win_info_root"]["can_remove_status_root"].active)
        {
            UiUtil.SetBackgroundHeight(m_ui_container["build_scroll_view"]["win_info_root"]["content_root"].transform, m_ui_container["build_scroll_view"]["win_info_root"]["bg"].transform, 12, 6);
        }
        else
        {
            UiUtil.SetBackgroundHeight(m_ui_container["build_scroll_view"]["win_info_root"]["content_root"].transform, m_ui_container["build_scroll_view"]["win_info_root"]["bg"].transform, 0, 5);
        }


        // The extra-buff block appears only when there are descriptions. Its backgrounds are sized
        // after SetBuffHelpItem has filled the rows, because their height depends on those rows.
        if (help_info.m_extra_buff_desc_list.Count > 0)
        {
            SetBuffHelpItem(m_build_help_buff_list, help_info);
            UiUtil.SetBackgroundHeight(m_ui_container["buff_build_help_item"]["form_root"]["buff_build_help_list_root"].transform, m_ui_container["buff_build_help_item"]["form_root"]["big_bg"].transform, 30, 0.0f);
            UiUtil.SetBackgroundHeight(m_ui_container["buff_build_help_item"]["form_root"]["buff_build_help_list_root"].transform, m_ui_container["buff_build_help_item"]["form_root"]["big_bg_kuang"].transform, 4, 0.0f);

            UiUtil.SetWidgetUpDown(m_ui_container["buff_build_help_item"]["split_root"].transform, m_ui_container["buff_build_help_item"]["form_root"].transform, 0.0f, true);
            UiUtil.SetWidgetUpDown(pre_tran, m_ui_container["buff_build_help_item"].transform, 0.0f, true);
            pre_tran = m_ui_container["buff_build_help_item"].transform;
        }

        else
        {
            m_ui_container["buff_build_help_item"].active = false;
        }

        // Display types 1 and 2 show one table whose header lists buff names. A buff id with no
        // BuffInfo falls back to the id text. Non-release builds also prefix every name with its
        // id, for example "1203 Name".
        if (help_info.m_display_type == 1 || help_info.m_display_type == 2)
        {
            LevelBonus title_value = new LevelBonus();
            title_value.m_title = DocmData.GetLabel(15059);
            title_value.m_content_list = new List<string>();
            for (int i = 0; i < help_info.m_buff_level_id_list.Count; i++ )
            {
                string full_buff_name = string.Empty;
                DocmBaseData.BuffInfo buff_info = new DocmBaseData.BuffInfo();
                if (DocmData.TryBuffInfoById(help_info.m_buff_level_id_list[i], ref buff_info))
                {
                    full_buff_name = buff_info.name;
                }
                else
                {
                    full_buff_name = help_info.m_buff_level_id_list[i].ToString();
                }
                
                if (!Const.IS_RELEASE)
                    full_buff_name = help_info.m_buff_level_id_list[i].ToString() + " " + full_buff_name;

                title_value.m_content_list.Add(full_buff_name);
            }

            // With no buff ids, the header holds the single buff name. show_title is then false,
            // so the table's split_root is hidden.
            if (title_value.m_content_list.Count == 0)
            {
                title_value.m_content_list.Add(help_info.m_single_buff_name);
            }


            bool show_title = (help_info.m_buff_level_id_list.Count > 0);
            
            List<Transform> cur_tran_list = new List<Transform>();
            // Spawns one build_help_item. The table rows are built by a fresh spawner bound to
            // that item's own list root.
            m_build_help_list.Instantiate(1, ref cur_tran_list, true);
            ObjInstantian buff_help_list = new ObjInstantian();
            buff_help_list.Init(m_ui_container["build_help_item"]["build_help_list_root"].transform, 0.0f, 0.0f, 1, false);

            SetBuildingItem(m_ui_container["build_help_item"].transform, buff_help_list, title_value, help_info.m_level_list, show_title, help_info.m_cur_level);

            UiUtil.SetBackgroundHeight(m_ui_container["build_help_item"]["item_root"]["form_root"].transform, m_ui_container["build_help_item"]["item_root"]["big_bg"].transform, 30, 0.0f);
            UiUtil.SetBackgroundHeight(m_ui_container["build_help_item"]["item_root"]["form_root"].transform, m_ui_container["build_help_item"]["item_root"]["big_bg_kuang"].transform, 4, 0.0f);

            UiUtil.SetWidgetUpDown(m_ui_container["build_help_item"]["split_root"].transform, m_ui_container["build_help_item"]["item_root"].transform, 0.0f, true);
            // The 5-unit gap separates this table from the section above. The inner parts of the
            // table are stacked with 0.
            UiUtil.SetWidgetUpDown(pre_tran, m_ui_container["build_help_item"].transform, 5.0f, true);
            pre_tran = m_ui_container["build_help_item"].transform;
        }
        else if (help_info.m_display_type == 4)
        {
            List<Transform> cur_tran_list = new List<Transform>();
            m_build_help_list.Instantiate(help_info.m_special_buff_factor_level_list.Count, ref cur_tran_list, true);

            LevelBonus tmp_info = new LevelBonus();
            tmp_info.m_content_list = new List<string>();
            tmp_info.m_content_list.Add(DocmData.GetLabel(67011));
            tmp_info.m_content_list.Add(DocmData.GetLabel(67012));
            tmp_info.m_content_list.Add(DocmData.GetLabel(67013));
            tmp_info.m_content_list.Add(DocmData.GetLabel(67014));


            Transform former_tran = null;
            for (int i = 0; i < help_info.m_special_buff_factor_level_list.Count; i++)
            {
                // Only the first table shows its split/title row. The later tables pass show_title
                // false, which hides their split_root.
                bool show_title = false;
                if (i == 0)
                {
                    show_title = true;
                }
                tmp_info.m_title = DocmData.GetEscLabel(67010, (i + 1).ToString());

                ObjInstantian buff_help_list = new ObjInstantian();
                buff_help_list.Init(m_ui_container[cur_tran_list[i]]["build_help_list_root"].transform, 0.0f, 0.0f, 1, false);

                // cur_level 0 is passed here, so per-row highlighting in SetBuildingInfoItemValue
                // compares titles against "0". The current table is marked below instead.
                SetBuildingItem(cur_tran_list[i], buff_help_list, tmp_info, help_info.m_special_buff_factor_level_list[i], true, 0, show_title);

                if (show_title)
                {
                    UiUtil.SetWidgetUpDown(m_ui_container[cur_tran_list[i]]["split_root"].transform, m_ui_container["build_help_item"]["item_root"].transform, 0.0f, true);
                }

                if (former_tran != null)
                {
                    UiUtil.SetWidgetUpDown(former_tran, cur_tran_list[i], 5.0f, true);
                }
                else
                {
                    UiUtil.SetWidgetUpDown(pre_tran, cur_tran_list[i], 5.0f, true);
                }


                //设置选中框
                if (i == help_info.m_cur_level - 1)
                {
                    float title_height = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container[cur_tran_list[i]]["title_root"].transform).size.y;

                    m_ui_container[cur_tran_list[i]]["title_root"]["selected_bg"].active = true;
                    m_ui_container[cur_tran_list[i]]["title_root"]["selected_bg"].tex_size = new Vector2(m_ui_container[cur_tran_list[i]]["title_root"]["selected_bg"].tex_size.x, title_height);
                }


                former_tran = cur_tran_list[i];
            }
            // Subsequent sections chain below the last special table. If the list is empty,
            // former_tran stays null and pre_tran becomes null.
            pre_tran = former_tran;

        }



        // The "top" title row is shown when any of the three top tables has data. The tables
        // follow in a fixed order: show, level, factor.
        if (help_info.m_top_buff_factor_level_list.Count > 0 || help_info.m_top_level_list.Count > 0 || help_info.m_top_buff_show_level_list.Count > 0)
        {
            UiUtil.SetWidgetUpDown(pre_tran, m_ui_container["top_build_title_root"].transform, 5.0f, true);
            pre_tran = m_ui_container["top_build_title_root"].transform;
        }
        else
        {
            m_ui_container["top_build_title_root"].active = false;
        }
        if (help_info.m_top_buff_show_level_list.Count > 0)
        {
            SetBuildingItem(m_ui_container["top_build_show_help_item"].transform, m_top_build_show_help_list, help_info.m_top_buff_show_title, help_info.m_top_buff_show_level_list, true, help_info.m_cur_level);

            UiUtil.SetBackgroundHeight(m_ui_container["top_build_show_help_item"]["form_root"].transform, m_ui_container["top_build_show_help_item"]["big_bg"].transform, 30, 0.0f);
            UiUtil.SetBackgroundHeight(m_ui_container["top_build_show_help_item"]["form_root"].transform, m_ui_container["top_build_show_help_item"]["big_bg_kuang"].transform, 4, 0.0f);
            UiUtil.SetWidgetUpDown(pre_tran, m_ui_container["top_build_show_help_item"].transform, 0.0f, true);
            pre_tran = m_ui_container["top_build_show_help_item"].transform;
        }
        else
        {
            m_ui_container["top_build_show_help_item"].active = false;
        }
        if (help_info.m_top_level_list.Count > 0)
        {
            LevelBonus title_value = new LevelBonus();

            title_value.m_title = DocmData.GetLabel(15059);
            title_value.m_content_list = new List<string>();
            // Builds the header the same way as the display-type-1/2 case. Here there is no
            // single-name fallback when m_top_buff_id_list is empty.
            for (int i = 0; i < help_info.m_top_buff_id_list.Count; i++)
            {
                string full_buff_name = string.Empty;
                DocmBaseData.BuffInfo buff_info = new DocmBaseData.BuffInfo();
                if (DocmData.TryBuffInfoById(help_info.m_top_buff_id_list[i], ref buff_info))
                {
                    full_buff_name = buff_info.name;
                }
                else
                {
                    full_buff_name = help_info.m_top_buff_id_list[i].ToString();
                }

                if (!Const.IS_RELEASE)
                    full_buff_name = help_info.m_top_buff_id_list[i].ToString() + " " + full_buff_name;

                title_value.m_content_list.Add(full_buff_name);
            }

            bool show_title = (help_info.m_top_buff_id_list.Count > 0);

            SetBuildingItem(m_ui_container["top_build_help_item"].transform, m_top_build_help_list, title_value, help_info.m_top_level_list, show_title, help_info.m_cur_level);

            UiUtil.SetBackgroundHeight(m_ui_container["top_build_help_item"]["form_root"].transform, m_ui_container["top_build_help_item"]["big_bg"].transform, 30, 0.0f);
            UiUtil.SetBackgroundHeight(m_ui_container["top_build_help_item"]["form_root"].transform, m_ui_container["top_build_help_item"]["big_bg_kuang"].transform, 4, 0.0f);
            UiUtil.SetWidgetUpDown(pre_tran, m_ui_container["top_build_help_item"].transform, 0.0f, true);
            pre_tran = m_ui_container["top_build_help_item"].transform;
        }
        else
        {
            m_ui_container["top_build_help_item"].active = false;
        }
        if (help_info.m_top_buff_factor_level_list.Count > 0)
        {
            SetBuildingItem(m_ui_container["top_build_factor_help_item"].transform, m_top_build_factor_help_list, help_info.m_top_buff_factor_title, help_info.m_top_buff_factor_level_list, true, help_info.m_cur_level);

            UiUtil.SetBackgroundHeight(m_ui_container["top_build_factor_help_item"]["form_root"].transform, m_ui_container["top_build_factor_help_item"]["big_bg"].transform, 30, 0.0f);
            UiUtil.SetBackgroundHeight(m_ui_container["top_build_factor_help_item"]["form_root"].transform, m_ui_container["top_build_factor_help_item"]["big_bg_kuang"].transform, 4, 0.0f);
            UiUtil.SetWidgetUpDown(pre_tran, m_ui_container["top_build_factor_help_item"].transform, 0.0f, true);
            pre_tran = m_ui_container["top_build_factor_help_item"].transform;
        }
        else
        {
            m_ui_container["top_build_factor_help_item"].active = false;
        }


        // re_pos is passed through to UpdateView as its first argument, after all section heights
        // are final.
        m_build_help_scroll_view.UpdateView(is_center, false, true);
    }

    /// <summary>
    /// Expects "help_info" and "re_pos" in the map. The word page has a single list filled by
    /// SetHelpItem.
    /// </summary>
    private void view_open_word_help_page(Hashtable map)
    {
        m_page_tab_group.SetTab(m_ui_container["word_help_page"].transform);

        LevelHelpInfo help_info = (LevelHelpInfo)map["help_info"];
        bool is_center = (bool)map["re_pos"];

        m_ui_container["word_help_page"]["window_top_root"]["title"].text = help_info.m_head_title;
        SetHelpItem(m_word_help_list, help_info);
        m_word_help_scroll_view.UpdateView(is_center, false, true);
    }

    private void view_open_crystal_info_page(Hashtable map)
    {
        m_page_tab_group.SetTab(m_ui_container["crystal_info_page"].transform);
    }
    /// <summary>
    /// Fills one table: the title row from title_info, then one row per help_info_list entry,
    /// stacked under the title. help_info_list must contain at least one entry, because its first
    /// item's content count sets the column grid shared by all rows and the title.
    /// </summary>
    private void SetBuildingItem(Transform tran_root, ObjInstantian help_list_obj, LevelBonus title_info, List<LevelBonus> help_info_list, bool is_center, int cur_level, bool show_title = true)
    {
        List<Transform> cur_tran_list = new List<Transform>();
        help_list_obj.Instantiate(help_info_list.Count, ref cur_tran_list, true);

        LevelBonus cur_item = new LevelBonus();
        Transform cur_tran = cur_tran_list[0];
        int count = help_info_list[0].m_content_list.Count;
        // The grid starts further left as the column count grows and always ends at x = 360. For
        // example, with 3 columns, left_start_pos = -140 - 90 = -230 and grid_width = (360 + 230)
        // / 3 ≈ 196.7. With 8 columns, left_start_pos = -380 and each column is 92.5 wide.
        float left_start_pos = -140f - 30 * count;
        float grid_width = (360f - left_start_pos) / count;

        SetBuildingInfoItemValue(m_ui_container[tran_root]["title_root"].transform, title_info, cur_level, left_start_pos, grid_width, is_center);

        Transform pre_tran = m_ui_container[tran_root]["title_root"].transform;
        for (int i = 0, cnt = help_info_list.Count; i < cnt; i++)
        {
            cur_item = help_info_list[i];
            cur_tran = cur_tran_list[i];

            // Data rows get idx i + 1 and the title row gets idx 0. Because of the even/odd
            // background rule, the title shows its bg, the first data row does not, and the rows
            // alternate from there.
            SetBuildingInfoItemValue(cur_tran, cur_item, cur_level, left_start_pos, grid_width, is_center, i + 1);
            UiUtil.SetWidgetUpDown(pre_tran, cur_tran, 0.0f, true);
            pre_tran = cur_tran;
        }

        if (show_title)
        {
            UiUtil.SetWidgetUpDown(m_ui_container[tran_root]["split_root"].transform, m_ui_container[tran_root]["form_root"].transform, 0.0f, true);
        }
        else
        {
            m_ui_container[tran_root]["split_root"].active = false;
        }
        // The backgrounds are resized only after all rows are placed, so they fit the final height
        // of form_root (30 and 4 are the margins for the two frames).
        UiUtil.SetBackgroundHeight(m_ui_container[tran_root]["form_root"].transform, m_ui_container[tran_root]["big_bg"].transform, 30, 0.0f);
        UiUtil.SetBackgroundHeight(m_ui_container[tran_root]["form_root"].transform, m_ui_container[tran_root]["big_bg_kuang"].transform, 4, 0.0f);

    }

    /// <summary>
    /// Uses m_level_list and m_cur_level. The COMMON display type uses the simple overload, which
    /// ignores level and highlighting. Other types use the overload that picks a backdrop per row.
    /// Each row after the first is placed against the row before it.
    /// </summary>
    private void SetHelpItem(ObjInstantian help_list_obj, LevelHelpInfo help_info)
    {
        List<LevelBonus> help_info_list = new List<LevelBonus>();
        help_info_list = help_info.m_level_list;
        int cur_level = help_info.m_cur_level;

        List<Transform> cur_tran_list = new List<Transform>();
        help_list_obj.Instantiate(help_info_list.Count, ref cur_tran_list, true);

        LevelBonus cur_item = new LevelBonus();
        Transform cur_tran = null;
        for (int i = 0, cnt = help_info_list.Count; i < cnt; i++)
        {
            cur_item = help_info_list[i];
            cur_tran = cur_tran_list[i];
            if (help_info.m_display_type == (int)HelpInfoDisplayType.COMMON)
            {
                SetHelpInfoItemValue(ref cur_tran, cur_item);
            }
            else
            {
                SetHelpInfoItemValue(ref cur_tran, cur_item, i, cur_level, help_info.m_display_type);
            }
            if (i > 0)
                UiUtil.SetWidgetUpDown(cur_tran_list[i - 1], cur_tran_list[i], 0.0f, true);
        }
    }

    /// <summary>
    /// Writes one description per row. Each row's bg height is its label height plus 18, and the bg
    /// is visible on even rows only, which gives alternating stripes. Finally the form is placed
    /// against the header split with a 2-unit gap.
    /// </summary>
    private void SetBuffHelpItem(ObjInstantian help_list_obj, LevelHelpInfo help_info)
    {
        m_ui_container["buff_build_help_item"]["title_desc"].text = DocmData.GetLabel(16055);

        List<Transform> cur_tran_list = new List<Transform>();

        Transform cur_tran = null;
        Transform former_tran = null;

        help_list_obj.Instantiate(help_info.m_extra_buff_desc_list.Count, ref cur_tran_list, true);

        for (int i = 0, cnt = help_info.m_extra_buff_desc_list.Count; i < cnt; i++)
        {
            cur_tran = cur_tran_list[i];
            m_ui_container[cur_tran]["item_attr_lb"].text = help_info.m_extra_buff_desc_list[i];
            m_ui_container[cur_tran]["bg"].tex_size = new Vector2(m_ui_container[cur_tran]["bg"].tex_size.x, m_ui_container[cur_tran]["item_attr_lb"].lb_size.y + 18.0f);

            if (i > 0)
                UiUtil.SetWidgetUpDown(former_tran, cur_tran_list[i], 0.0f, true);

            SetBgSprite(m_ui_container[cur_tran]["bg"].transform, i % 2 == 0);

            former_tran = cur_tran;
        }

        UiUtil.SetWidgetUpDown(m_ui_container["buff_build_help_item"]["split_root"].transform, m_ui_container["buff_build_help_item"]["form_root"].transform, 2.0f, true);
    }


    /// <summary>
    /// Despite the parameter name, this only toggles the given background on (true) or off (false).
    /// </summary>
    private void SetBgSprite(Transform bg_tran, bool is_title)
    {
        if (is_title)
        {
            m_ui_container[bg_tran].active = true;
        }
        else
        {
            m_ui_container[bg_tran].active = false;
        }
    }

    /// <summary>
    /// Lays out one row of the grid: the level label fills the space left of the first column, and
    /// each of the up to eight attribute labels sits centred in its column. Label slots beyond the
    /// content count are hidden. Columns past eight are never shown, because the loops stop at 8.
    /// </summary>
    private void SetBuildingInfoItemValue(Transform cur_tran, LevelBonus cur_item, int cur_level, float left_start_pos, float grid_width, bool is_center, int idx = 0)
    {

        UILabel level_label = m_ui_container[cur_tran]["item_level_lb"].transform.GetComponent<UILabel>();
        level_label.overflowMethod = UILabel.Overflow.ResizeHeight;

        // With left_start_pos = -230, the level label is 110 wide and centred at x = -180 - 115 =
        // -295.
        level_label.width = (int)(left_start_pos + 340);
        level_label.alignment = NGUIText.Alignment.Center;
        m_ui_container[cur_tran]["item_level_lb"].transform.localPosition = new Vector3(-180 + left_start_pos / 2, m_ui_container[cur_tran]["item_level_lb"].transform.localPosition.y, 0.0f);

        m_ui_container[cur_tran]["item_level_lb"].text = cur_item.m_title;

        int count = cur_item.m_content_list.Count;
        for (int i = 1; i <= 8; i++)
        {
            if (i <= count)
            {
                m_ui_container[cur_tran]["item_attr_lb" + i].text = cur_item.m_content_list[i - 1];

                UILabel attr_label = m_ui_container[cur_tran]["item_attr_lb" + i].transform.GetComponent<UILabel>();
                attr_label.overflowMethod = UILabel.Overflow.ResizeHeight;

                attr_label.width = (int)(grid_width * 0.9f);
                attr_label.alignment = is_center ? NGUIText.Alignment.Center : NGUIText.Alignment.Left;

                // Column i (1-based) is centred at grid_width * (i - 0.5) + left_start_pos. With
                // the 3-column example, column 1 is at about -131.7 and column 3 at about 261.7.
                // The label uses 90% of the column width so neighbouring labels keep a small gap.
                m_ui_container[cur_tran]["item_attr_lb" + i].transform.localPosition = new Vector3(grid_width * (i - 0.5f) + left_start_pos, 0.0f, 0.0f);
            }
            else
            {
                m_ui_container[cur_tran]["item_attr_lb" + i].active = false;
            }
        }
        Transform content_root = m_ui_container[cur_tran]["lb_root"].transform;

        Bounds content_bounds = NGUIMath.CalculateRelativeWidgetBounds(content_root);
        // Row height is the taller of the attribute labels and the level label. The background,
        // selection frame and separators all use that height plus 18, so wrapped text in any cell
        // grows the whole row.
        float max_height = Mathf.Max(content_bounds.size.y, NGUIMath.CalculateRelativeWidgetBounds(m_ui_container[cur_tran]["item_level_lb"].transform).size.y);
        m_ui_container[cur_tran]["bg"].tex_size = new Vector2(m_ui_container[cur_tran]["bg"].tex_size.x, max_height + 18.0f);


        SetBgSprite(m_ui_container[cur_tran]["bg"].transform, idx % 2 == 0);
        if (m_ui_container[cur_tran]["selected_bg"] != null)
        {
            // The selection frame is shown when the row title is exactly the current level as
            // text. For example, a title of "3" with cur_level 3 matches, but "Lv3" does not.
            if (cur_item.m_title == cur_level.ToString())
            {
                m_ui_container[cur_tran]["selected_bg"].active = true;
                m_ui_container[cur_tran]["selected_bg"].tex_size = new Vector2(m_ui_container[cur_tran]["selected_bg"].tex_size.x, max_height + 18.0f);
            }
            else
            {
                m_ui_container[cur_tran]["selected_bg"].active = false;
            }
        }

        for (int i = 1; i <= 8; ++i)
        {
            if (i <= count)
            {
                // Separator i sits at the left edge of column i, which is grid_width * (i - 1) +
                // left_start_pos. So separator 1 is at the grid start, -230 in the example.
                m_ui_container[cur_tran]["split_root"]["item_sp" + i].transform.localPosition = new Vector3(grid_width * (i - 1) + left_start_pos, 0.0f, 0.0f);
                m_ui_container[cur_tran]["split_root"]["item_sp" + i].tex_size = new Vector2(m_ui_container[cur_tran]["split_root"]["item_sp" + i].tex_size.x, max_height + 18.0f);
            }
            else
            {
                m_ui_container[cur_tran]["split_root"]["item_sp" + i].active = false;
            }
        }
    }

    /// <summary>
    /// Word-page row for non-COMMON types. It joins the content lines into one label, decides the
    /// row's level, and selects a backdrop tab by comparing that level with cur_level. It then
    /// sizes every backdrop variant to the label and fits the row's BoxCollider to its bounds.
    /// </summary>
    private void SetHelpInfoItemValue(ref Transform cur_tran, LevelBonus cur_item, int cur_index, int cur_level, int type)
    {
        List<string> content_list = cur_item.m_content_list;

        m_ui_container[cur_tran]["item_level_lb"].text = cur_item.m_title;

        // Each line is prefixed with a newline and the first character is then removed. For
        // example, ["a", "b"] becomes "\na\nb" and then "a\nb". An empty list leaves an empty
        // string.
        string content_str = string.Empty;
        foreach (var v in content_list)
        {
            content_str = content_str + "\n" + v;
        }
        if (!string.IsNullOrEmpty(content_str))
        {
            content_str = content_str.Substring(1);
        }
        m_ui_container[cur_tran]["item_attr_lb"].text = content_str;
        UILabel attr_label = m_ui_container[cur_tran]["item_attr_lb"].transform.GetComponent<UILabel>();

        if (type == (int)HelpInfoDisplayType.COMBI)
        {
            attr_label.alignment = NGUIText.Alignment.Center;
        }
        else
        {
            attr_label.alignment = NGUIText.Alignment.Left;
        }
        m_bg_tab_group = m_ui_container[cur_tran]["item_select_bg_status_root"].transform.GetComponent<TabGroupGameobject>();

        // The level is the first run of digits in the title, so "Lv 12" gives 12. When there are
        // no digits, the match value is empty, TryParse fails, and the 1-based row index is used
        // instead.
        Regex reg = new Regex(@"\d+");
        Match rm = reg.Match(cur_item.m_title);
        string value = cur_item.m_title;
        if (rm.Groups.Count > 0)
            value = rm.Groups[0].Value;
        int level = 0;
        if (!Int32.TryParse(value, out level))
        {
            //尝试转换为int失败
            level = cur_index + 1;
        }


        // The current level gets the selected tab. Below and above the current level, the striping
        // parity is reversed: lower rows have a backdrop on odd indices and higher rows on even
        // indices.
        if (level == cur_level)
        {
            m_bg_tab_group.SetTab(m_ui_container[cur_tran]["item_selected_tab"].transform);
        }
        else if (level < cur_level)
        {
            if (cur_index % 2 != 0)
            {
                m_bg_tab_group.SetTab(m_ui_container[cur_tran]["item_have_backdrop"].transform);
            }
            else
            {
                m_bg_tab_group.SetTab(m_ui_container[cur_tran]["item_no_backdrop"].transform);
            }
        }
        else if (level > cur_level)
        {
            if (cur_index % 2 == 0)
            {
                m_bg_tab_group.SetTab(m_ui_container[cur_tran]["item_have_backdrop"].transform);
            }
            else
            {
                m_bg_tab_group.SetTab(m_ui_container[cur_tran]["item_no_backdrop"].transform);
            }
        }

        Transform attr_lb_tran = m_ui_container[cur_tran]["item_attr_lb"].transform;
        Transform no_backdrop_tran = m_ui_container[cur_tran]["item_bg_other_mask3"].transform;
        Transform selected_bg_tran = m_ui_container[cur_tran]["item_selected_tab"]["selected_bg_1"].transform;
        Transform have_backdrop_tran = m_ui_container[cur_tran]["item_have_backdrop"]["have_backdrop_1"].transform;
        Transform no_backdrop_only_tran = m_ui_container[cur_tran]["item_no_backdrop"]["no_backdrop"].transform;
        Transform item_sp_tran = m_ui_container[cur_tran]["item_sp"].transform;

        // All backdrop variants are sized to the attribute label (margins 20 and 5.0), so
        // whichever tab becomes visible later already has the right height.
        UiUtil.SetBackgroundHeight(attr_lb_tran, no_backdrop_tran, 20, 5.0f);
        UiUtil.SetBackgroundHeight(attr_lb_tran, selected_bg_tran, 20, 5.0f);
        UiUtil.SetBackgroundHeight(attr_lb_tran, have_backdrop_tran, 20, 5.0f);
        UiUtil.SetBackgroundHeight(attr_lb_tran, no_backdrop_only_tran, 20, 5.0f);
        UiUtil.SetBackgroundHeight(attr_lb_tran, item_sp_tran, 20, 5.0f);

        // The collider keeps its width but takes the height and centre of the row's widget bounds,
        // measured after the label text and backdrops have been set.
        BoxCollider cur_tran_box = cur_tran.GetComponent<BoxCollider>();
        Bounds cur_bound = NGUIMath.CalculateRelativeWidgetBounds(cur_tran);

        cur_tran_box.size = new Vector3(cur_tran_box.size.x, cur_bound.size.y);
        cur_tran_box.center = cur_bound.center;
    }

    /// <summary>
    /// COMMON word-page row: a title label and one content label of newline-joined lines, with no
    /// level highlighting.
    /// </summary>
    private void SetHelpInfoItemValue(ref Transform cur_tran, LevelBonus cur_item)
    {
        List<string> content_list = cur_item.m_content_list;

        m_ui_container[cur_tran]["item_title_lb"].text = cur_item.m_title;

        string content_str = string.Empty;
        foreach (var v in content_list)
        {
            content_str = content_str + "\n" + v;
        }
        if (!string.IsNullOrEmpty(content_str))
        {
            content_str = content_str.Substring(1);
        }
        m_ui_container[cur_tran]["item_content_lb"].text = content_str;
        Vector3 temp_pos = m_ui_container[cur_tran]["item_content_lb"].transform.localPosition;
        // When the title is empty, the content label is moved up to y = 30 to take the title's
        // place. Otherwise it stays at y = 0. The backdrop is then sized to the content root.
        if (string.IsNullOrEmpty(cur_item.m_title))
        {
            temp_pos.y = 30f;
        }
        else
        {
            temp_pos.y = 0f;
        }
        m_ui_container[cur_tran]["item_content_lb"].transform.localPosition = temp_pos;
        Transform content_root = m_ui_container[cur_tran]["item_content_root"].transform;
        Transform no_backdrop_tran = m_ui_container[cur_tran]["item_bg_other_mask3"].transform;

        UiUtil.SetBackgroundHeight(content_root, no_backdrop_tran, 20, 5.0f);

        BoxCollider cur_tran_box = cur_tran.GetComponent<BoxCollider>();
        Bounds cur_bound = NGUIMath.CalculateRelativeWidgetBounds(cur_tran);

        cur_tran_box.size = new Vector3(cur_tran_box.size.x, cur_bound.size.y);
        cur_tran_box.center = cur_bound.center;
    }

}
