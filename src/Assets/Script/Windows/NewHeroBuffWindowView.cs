/*
 * Draws the hero buff window. A header shows the hero's icon, name, level and experience bar,
 * followed by one section per non-empty buff category, stacked vertically. HeroBuffCtl supplies a
 * dictionary from category index to buff list. Sections are instantiated for the non-empty
 * categories only, and each is filled by SetBuffListItem with striped rows and backgrounds sized
 * to fit. view_refresh_name redraws only the name after a rename. A one-second repeating check
 * stops itself once the buff page is hidden.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HeroBuffView : WindowBaseView
{
    private UIPlayTween m_play_tween;
    /// <summary>
    /// Widget names registered with the UI container before they are looked up by name.
    /// </summary>
    private static string[] needAddWidgetObj = new string[] { 
        "buff_page",
        "hero_name_lb",
        "change_btn",
        "no_buff_lb",
        "level_progress_info"
    };

    private InstantianObjList m_buff_list_panel_inst = new InstantianObjList();

    private PlayerDetail m_player_detail;

    /// <summary>
    /// Category index to buffs. SetBuffPage reads it by loop index, so keys are expected to run
    /// from 0 to Count-1.
    /// </summary>
    private Dictionary<int, List<BuffReward>> m_profile_buff = new Dictionary<int, List<BuffReward>>();

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);

        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        // Sections are created under buff_list_root by GopInstantiate on each SetBuffPage.
        m_buff_list_panel_inst.Init(m_ui_container["buff_list_panel"].transform, m_ui_container["buff_list_root"].transform, (GameObject)null, 0);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        // The base open is started without waiting for it to finish.
        StartCoroutine(base.view_open(hash_param));

        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        SetBuffPage(hash_param);

        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        // Clicking is turned off for the close tween, and the collider returned by SetClickable is
        // enabled again afterward.
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null)
        {
            max_box_collider.enabled = true;
        }
        if (m_play_tween != null) {
            m_play_tween.Play(false);
        } else {
            m_ui_container[m_trans].active = false;
        }
        yield break;
    }

    private void SetBuffPage(Hashtable hash_param)
    {
        // Cancels the previous timer so that reopening does not stack repeating checks.
        CancelInvoke("UpdateBuffPage");

        m_ui_container["buff_page"]["window_top_root"]["window_title_desc"].text = DocmData.GetLabel(47210);
        m_profile_buff = ((Dictionary<int, List<BuffReward>>)hash_param["buff_list"]);
        DragonDetail player_detail = (DragonDetail)hash_param["player_detail"];

        m_ui_container["hero_icon"].icon = player_detail.m_icon_name;

        m_ui_container["hero_name_lb"].text = DocmData.GetEscLabel(3, player_detail.m_name + "&" + player_detail.m_level);
        // Lays the rename button beside the name label with a gap of 10, so it follows the name's
        // length.
        UiUtil.SetWidgetLeftRight(m_ui_container["hero_name_lb"].transform, m_ui_container["change_btn"].transform, 10, true);

        // At or above top level the bar is replaced by the top-level marker; otherwise the bar
        // shows current over needed experience.
        if (player_detail.m_level >= player_detail.m_top_level)
        {
            m_ui_container["level_progress_info"]["progress_bar"].active = false;
            m_ui_container["level_progress_info"]["top_level_status"].active = true;
        }
        else if (player_detail.m_level < player_detail.m_top_level) 
        {
            m_ui_container["level_progress_info"]["progress_bar"].active = true;
            m_ui_container["level_progress_info"]["top_level_status"].active = false; 
            m_ui_container["level_progress_info"]["progress_bar"]["count_desc"].text = DocmData.GetEscLabel(8, Util.LongValueToCommaString(player_detail.m_cur_level_exp) + "&" + Util.LongValueToCommaString(player_detail.m_next_level_exp));
            
            // A zero requirement shows a full bar instead of dividing by zero. For example, 250 of
            // 1000 gives 0.25.
            if (player_detail.m_next_level_exp == 0) {
                m_ui_container["level_progress_info"]["progress_bar"].sliderValue = (float)(1);
            } else {
                m_ui_container["level_progress_info"]["progress_bar"].sliderValue = (float)player_detail.m_cur_level_exp / (float)player_detail.m_next_level_exp;
            }
        }

        List<Transform> trans_out = new List<Transform>();
        // Counts the non-empty categories first so exactly that many sections are instantiated.
        // For example, 9 categories with 3 empty gives 6.
        int list_count = m_profile_buff.Count;
        for (int i = 0; i < m_profile_buff.Count; i ++)
        {
            List<BuffReward> buffirewardlist = new List<BuffReward>();
            buffirewardlist = m_profile_buff[i];
            if (buffirewardlist.Count <= 0)
                list_count--; 
        }
        m_buff_list_panel_inst.GopInstantiate(list_count, ref trans_out);

        // j walks every category while buff_num indexes the instantiated sections, so the two
        // diverge once an empty category is skipped. Each section after the first is placed below
        // the one before it.
        int j = 0;
        int buff_num = 0;
        for (; j < m_profile_buff.Count; j++)
        {
            List<BuffReward> buffirewardlist_for_pos = new List<BuffReward>();
            buffirewardlist_for_pos = m_profile_buff[j];
            if (buffirewardlist_for_pos.Count > 0)
            {
                SetBuffListItem(trans_out[buff_num], j);
            
                if (buff_num > 0)
                {
                    Transform front = trans_out[buff_num - 1];
                    Transform behind = trans_out[buff_num];
                    UiUtil.SetWidgetUpDown(front, behind, 0, true);
                }
                buff_num++;
            }
        }
        // The last section is linked above information_tab. With no sections, the no-buff label
        // shows instead.
        if (list_count >= 1)
        {
            UiUtil.SetWidgetUpDown(trans_out[list_count - 1], m_ui_container["buff_page"]["information_tab"].transform, 0, true);
            m_ui_container["no_buff_lb"].active = false;
        }
        else
        {
            m_ui_container["no_buff_lb"].active = true;
        }
        // Checks once a second whether the buff page is still shown and cancels itself when it is
        // not.
        InvokeRepeating("UpdateBuffPage", 1.0f, 1.0f);
    }

    void UpdateBuffPage()
    {
        if (!m_ui_container["buff_page"].active) { 
            CancelInvoke("UpdateBuffPage");
            return; 
        }
    }

    public void view_back_btn(Hashtable hash_param)
    {
        
    }

    private void view_refresh_name(Hashtable hash_param)
    {
        DragonDetail player_detail = (DragonDetail)hash_param["player_detail"];
        m_ui_container["hero_name_lb"].text = DocmData.GetEscLabel(3, player_detail.m_name + "&" + player_detail.m_level);
        UiUtil.SetWidgetLeftRight(m_ui_container["hero_name_lb"].transform, m_ui_container["change_btn"].transform, 10, true);
    }

    private void SetBuffListItem(Transform trans, int index)
    {
        SetBuffTitleInfoRoot(trans, index);

        List<BuffReward> buffirewardlist = new List<BuffReward>();
        buffirewardlist = m_profile_buff[index];

        // row insta
        ObjInstantian ins = new ObjInstantian();
        List<Transform> trans_outs = new List<Transform>();
        ins.Init(m_ui_container[trans]["item_list_root"]["info_root"].transform, 0, 0f, 1);
        ins.Instantiate(buffirewardlist.Count, ref trans_outs);
        for (int i = 0; i < buffirewardlist.Count; i++)
        {
            Transform trans_tmp = trans_outs[i];
            BuffReward buffreward_temp = buffirewardlist[i];

            m_ui_container[trans_tmp]["name_desc"].text = buffreward_temp.m_name;
            
            m_ui_container[trans_tmp]["value_desc"].text = DataUtil.GetBuffNumDesc(buffreward_temp.m_id,buffreward_temp.m_type, (int)buffreward_temp.m_val);

            if ((i & 1) == 0)
            {
                m_ui_container[trans_tmp]["bg"].active = true;
            }
            else
            {
                m_ui_container[trans_tmp]["bg"].active = false;
            }
        }

        Transform info_root_obj = m_ui_container[trans]["item_list_root"]["info_root"].transform;
        // The bounds of all rows in info_root size the backgrounds: bg gets 30 extra height and
        // the frame 4, both centered on the rows. For example, rows 200 high give 230 and 204.
        Bounds total_bounds = NGUIMath.CalculateRelativeWidgetBounds(info_root_obj);

        Transform bg = m_ui_container[trans]["item_list_root"]["bg"].transform;
        UIWidget w = bg.GetComponent<UIWidget>();
        w.height = (int)(total_bounds.size.y + 30);
        bg.localPosition = new Vector3(bg.localPosition.x, total_bounds.center.y + info_root_obj.localPosition.y, bg.localPosition.z);

        Transform bg_kuang = m_ui_container[trans]["item_list_root"]["bg_kuang"].transform;
        UIWidget w1 = bg_kuang.GetComponent<UIWidget>();
        w1.height = (int)(total_bounds.size.y + 4);
        bg_kuang.localPosition = new Vector3(bg_kuang.localPosition.x, total_bounds.center.y + info_root_obj.localPosition.y, bg_kuang.localPosition.z);
        //SetGroudlHight
        UiUtil.SetBackgroundHeight(m_ui_container[trans]["item_list_root"]["info_root"].transform, m_ui_container[trans]["item_list_root"]["bg"].transform, 30, 0);
        UiUtil.SetBackgroundHeight(m_ui_container[trans]["item_list_root"]["info_root"].transform, m_ui_container[trans]["item_list_root"]["bg_kuang"].transform, 4, 0);
        // The row block is placed below the section title.
        UiUtil.SetWidgetUpDown(m_ui_container[trans]["title_info_root"].transform, m_ui_container[trans]["item_list_root"].transform, 0, true);
    }

    private void SetBuffTitleInfoRoot(Transform trans, int index)
    {
        // The section title comes from the display category index.
        m_ui_container[trans]["title_desc"].text = BuffInfoModel.GetBuffTitleNameByDisplayCategory(index);
    }

    private void SetTitleInfoRoot(Transform trans, int index)
    {
        switch(index)
        {
            case (int)BUFF_DISPLAY_CATEGORY.BASE:
                m_ui_container[trans]["title_info_root"]["title_desc"].text = DocmData.GetLabel(47122);
                break;
            case (int)BUFF_DISPLAY_CATEGORY.GROW:
                m_ui_container[trans]["title_info_root"]["title_desc"].text = DocmData.GetLabel(47123);
                break;
            case (int)BUFF_DISPLAY_CATEGORY.EQUIPMENT:
                m_ui_container[trans]["title_info_root"]["title_desc"].text = DocmData.GetLabel(47124);
                break;
            case (int)BUFF_DISPLAY_CATEGORY.HEXAGRAM:
                m_ui_container[trans]["title_info_root"]["title_desc"].text = DocmData.GetLabel(47125);
                break;
            case (int)BUFF_DISPLAY_CATEGORY.SKILL:
                m_ui_container[trans]["title_info_root"]["title_desc"].text = DocmData.GetLabel(47126);
                break;
            case (int)BUFF_DISPLAY_CATEGORY.GUILD_TEC:
                m_ui_container[trans]["title_info_root"]["title_desc"].text = DocmData.GetLabel(47127);
                break;
        }
        
    }

}
