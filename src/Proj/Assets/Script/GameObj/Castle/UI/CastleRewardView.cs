/*
 * Builds and shows a scrollable list of a task's rewards, grouped under titled sections. view_init
 * prepares the widgets and binds the scroll list to SetItemValue. view_open plays the open tween
 * and fills the list through SetCommonPage. SetCommonPage builds two lists that match index for
 * index: m_data_list holds a title string or a Reward, and tag_list names the prefab for each row.
 * When the scroll list shows a row, it calls SetItemValue, which uses the row's name to pick the
 * title or reward filler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CastleRewardView : WindowBaseView
{
    /// <summary>
    /// Created here so that view_init can bind it to the panel and root before any list is set.
    /// </summary>
    private DynamicScrollObjList m_obj_list = new DynamicScrollObjList();
    private UIPlayTween m_play_tween;
    /// <summary>
    /// Each entry is a section title string or a Reward; its index matches the tag at the same
    /// index in the tag list passed to the scroll list.
    /// </summary>
    private List<object> m_data_list;

    private List<int> m_hide_line_list;

    private const string TITLE_ITEM_NAME = "title_item";
    private const string REWARD_ITEM_NAME = "castle_reward_item";

    public CastleRewardView()
    {
    }

    /// <summary>
    /// Widget names that must be prepared in the container before the indexers in view_init and
    /// SetCommonPage can look them up.
    /// </summary>
    private static string[] needAddWidgetObj = 
    {
        "common_page",
        "pop_window_frame",
        "castle_reward_panel",
        "castle_reward_root",
    };
    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        // This must run before the container lookups below, which read entries from this list.
        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_obj_list.Init(m_ui_container["castle_reward_panel"].transform,
            m_ui_container["castle_reward_root"].transform,
            SetItemValue,
            DynamicScrollObjList.ScrollDirection.Vertical);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);
        SetCommonPage(hash_param);
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        // The view stops taking clicks, but the collider that SetClickable returns is enabled
        // again.
        BoxCollider max_box_collider = UiUtil.SetClickable(this.transform, false);
        if (max_box_collider != null)
        {
            max_box_collider.enabled = true;
        }
        // With a tween, it plays in reverse to close; without one, the root is just deactivated.
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }

        // Cancels any pending Invoke calls on this behaviour so that none fires after the view
        // closes.
        CancelInvoke();
        yield break;
    }

    private void SetCommonPage(Hashtable hash_param)
    {
        m_ui_container["pop_window_frame"]["front_bg"].icon = DataUtil.GetIconName(1001, 32);
        m_ui_container["pop_window_frame"]["title_sp"].icon = DataUtil.GetIconName(1001, 36);
        m_ui_container["pop_window_frame"]["title_icon"].icon = DataUtil.GetIconName(1001, 39);

        // The caller must supply a TaskDetail under this key; the cast and the loops below assume
        // it is present and not null.
        TaskDetail task_detail = (TaskDetail)hash_param["task_detail"];

        m_ui_container["guang"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_BG, 8);

        m_data_list = new List<object>();
        List<String> tag_list = new List<string>();
        m_hide_line_list = new List<int>();

        List<Reward> reward_list = new List<Reward>();
        List<Reward> soldier_list = new List<Reward>();

        // Resource and soldier rewards are sorted into their own sections; any other type is
        // logged and left out.
        for (int i = 0; i < task_detail.m_reward_list.Count; ++i)
        {
            Reward reward = task_detail.m_reward_list[i];
            switch ((REWARD_TYPE)reward.m_type)
            {
                case REWARD_TYPE.RES_REWARD:
                    reward_list.Add(reward);
                    break;
                case REWARD_TYPE.SOLDIER_REWARD:
                    soldier_list.Add(reward);
                    break;
                default:
                    Debug.LogError(" other reward type : " + (REWARD_TYPE)reward.m_type);
                    break;
            }
        }

        int dataCnt = reward_list.Count;
        // Tracks where each section ends: with 3 resources, 2 unlocks and 1 soldier, the rows are
        // title, r, r, r, title, u, u, title, s, and the list collects 3, 6 and 8, each the index
        // of a section's last row.
        int height_cnt = dataCnt;

        if (dataCnt > 0)
        {
            m_data_list.Add(DocmData.GetLabel(13));
            tag_list.Add(TITLE_ITEM_NAME);
            foreach (Reward reward in reward_list)
            {
                tag_list.Add(REWARD_ITEM_NAME);
                m_data_list.Add(reward);
            }
            m_hide_line_list.Add(height_cnt);
        }
        dataCnt = task_detail.m_unlock_list.Count;
        if (dataCnt > 0)
        {
            m_data_list.Add(DocmData.GetLabel(19060));
            tag_list.Add(TITLE_ITEM_NAME);

            foreach (Reward reward in task_detail.m_unlock_list)
            {
                tag_list.Add(REWARD_ITEM_NAME);
                m_data_list.Add(reward);
            }
            height_cnt += (1 + dataCnt);
            m_hide_line_list.Add(height_cnt);
        }
        dataCnt = soldier_list.Count;
        if (dataCnt > 0)
        {
            m_data_list.Add(DocmData.GetLabel(26011));
            tag_list.Add(TITLE_ITEM_NAME);

            foreach (Reward reward in soldier_list)
            {
                tag_list.Add(REWARD_ITEM_NAME);
                m_data_list.Add(reward);
            }
            height_cnt += (1 + dataCnt);
            m_hide_line_list.Add(height_cnt);
        }

        // Each section adds its title row before its items, so tag_list and m_data_list stay the
        // same length and in the same order.
        m_obj_list.SetItemListByMaxIdx(tag_list, true);
    }

    private void SetCastleRewardItem(Transform trans, int index)
    {
        Reward reward = (Reward)m_data_list[index];
        RewardUtil.SetReward(m_ui_container[trans]["icon"].transform, reward, true);
        // Unique warrior rewards hide the count label; all other rewards show the count with comma
        // grouping.
        if (reward.m_type == (int)REWARD_TYPE.UNIQUE_WARRIOR_REWARD)
        {
            m_ui_container[trans]["num_desc"].active = false;
        }
        else
        {
            m_ui_container[trans]["num_desc"].text = DocmData.GetEscLabel(14038, Util.LongValueToCommaString(reward.m_num));
        }
        m_ui_container[trans]["name_desc"].text = reward.m_name;
    }

    private void SetTitleItem(Transform trans, int index)
    {
        string title_str = (string)m_data_list[index];
        m_ui_container[trans]["name_desc"].text = title_str;
    }

    private void SetItemValue(Transform trans, int index)
    {
        // The title tag is checked first; a row whose name matches neither tag is left unchanged.
        if (trans.name.Contains(TITLE_ITEM_NAME))
        {
            SetTitleItem(trans, index);
        }
        else if (trans.name.Contains(REWARD_ITEM_NAME))
        {
            SetCastleRewardItem(trans, index);
        }
    }
}
