/*
 * Shows a reward table by rank band: one row per ThemeEventReward, each with a rank text and a
 * nested set of reward items. Rows and their inner items are created with ObjInstantian and
 * chained one below another. The scroll view over rank_event_scroll_view is updated once
 * everything is laid out. The mode only changes which label ids are used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;


public class ThemeEventRankRewardsView : WindowBaseView
{

    private UIPlayTween m_play_tween;
    private static string[] needAddWidgetObj = {
        "Rewards_list_page"
    };

    private CameraView m_event_scroll_view = new CameraView();


    private TabGroup m_theme_event_rank_rewards_window_tab_group = new TabGroup();
    public ThemeEventRankRewardsView()
    {
    }

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_event_scroll_view.Init(m_ui_container["rank_event_scroll_view"].transform, CameraView.ScrollDirection.Vertical);        
        m_theme_event_rank_rewards_window_tab_group.AddTab(m_ui_container["Rewards_list_page"].transform);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);
        SetRewardsListPage(hash_param);
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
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
	
    private void SetRewardsListPage(Hashtable hash_param)
    {
        m_theme_event_rank_rewards_window_tab_group.SetTab("Rewards_list_page");
        List<ThemeEventReward> reward_list= (List<ThemeEventReward>)hash_param["reward_list"];
		// The cast has no key check; the controller always writes is_alliance_theme before
		// rendering.
		bool is_alliance_theme = (bool)hash_param["is_alliance_theme"];
		if(is_alliance_theme)
		{
			m_ui_container["rank_event_scroll_view"]["rank_rewards_info_lb"].text = DocmData.GetLabel("65108");
		}
		else
		{
        	m_ui_container["rank_event_scroll_view"]["rank_rewards_info_lb"].text = DocmData.GetLabel("65081");
		}
       
        ObjInstantian objinstant = new ObjInstantian();
        List<Transform> obj_instant_list = new List<Transform>();
        Transform center = m_ui_container["rank_list_root"].transform; 
        // Init gets 0 and 0 here; each row's position is then set by chaining it to the previous
        // row inside the loop.
        objinstant.Init(center, 0, 0);
        objinstant.Instantiate(reward_list.Count, ref obj_instant_list, true);
             
        for(int i = 0;i<reward_list.Count;i++)
        {
            ThemeEventReward item = reward_list[i];
            obj_instant_list[i].localScale = Vector3.one;
            Transform trans = obj_instant_list[i];
			// A band with m_from == m_to names a single rank. Otherwise both ends are joined with
			// "&" into one label argument; for example, ranks 4 to 10 pass "4&10".
			if(item.m_from == item.m_to)
			{
				if(is_alliance_theme)
				{
            		m_ui_container[trans]["rank_desc"].text = DocmData.GetEscLabel(65103, item.m_from.ToString());
				}
				else
				{
            		m_ui_container[trans]["rank_desc"].text = DocmData.GetEscLabel(65064, item.m_from.ToString());
				}
			}
			else
			{
				if(is_alliance_theme)
				{
            		m_ui_container[trans]["rank_desc"].text = DocmData.GetEscLabel(65106, item.m_from.ToString() + "&" + item.m_to.ToString());
				}
				else
				{
            		m_ui_container[trans]["rank_desc"].text = DocmData.GetEscLabel(65082, item.m_from.ToString() + "&" + item.m_to.ToString());
				}
			}
            
            List<Reward> reward_items = item.m_reward_list;
            // Each reward row gets its own ObjInstantian with an item size of 104, filling that
            // row's reward_list_root with one item per reward.
            const float REWARD_SCROLL_WIDTH = 104;
            
            ObjInstantian incenter = new ObjInstantian();
            List<Transform> incenterlist = new List<Transform>();

            Transform incenter_center = m_ui_container[trans]["reward_list_root"].transform; 
            incenter.Init(incenter_center, REWARD_SCROLL_WIDTH, 1);
            incenter.Instantiate(reward_items.Count, ref incenterlist, true);
            
            for (int k = 0; k < reward_items.Count; k++)
            {
                Reward reward = reward_items[k];
                incenterlist[k].localScale = Vector3.one;
                Transform rt= incenterlist[k];
                SetRewardItem(rt,reward);
            }
            // The row's own parts are laid out before the row is chained to row i-1 with a gap of
            // 2. Row 0 has no predecessor and is not chained.
            UiUtil.SetWidgetUpDown(m_ui_container[trans]["rank_desc_root"].transform, m_ui_container[trans]["reward_list_root"].transform, 0);
            if (i > 0)
            {
                Transform rt = obj_instant_list[i - 1];
                UiUtil.SetWidgetUpDown(rt, trans, 2);
            }
        }

        // After all rows exist, the title background is sized to the info label and the list root
        // is set against the title root. Only then is the scroll view updated.
        UiUtil.SetBackgroundHeight(m_ui_container["rank_rewards_info_lb"].transform, 
            m_ui_container["title_root"]["title_bg"].transform, 24, 4);
        UiUtil.SetWidgetUpDown(m_ui_container["title_root"].transform, 
            m_ui_container["rank_list_root"].transform, 0);
        m_event_scroll_view.UpdateView();
	}

    /// <summary>
    /// Release builds show only the reward name. Other builds prefix it with type and id in
    /// brackets; for example, type 3, id 1001 and name Gem give "(3)(1001)Gem".
    /// </summary>
    private void SetRewardItem(Transform trans,Reward reward)
    {
		if (Const.IS_RELEASE)
        {
			m_ui_container[trans]["name_desc"].text = reward.m_name;
		}
        else
        {
			m_ui_container[trans]["name_desc"].text = "(" + reward.m_type + ")(" + reward.m_id + ")" + reward.m_name;
		}

        RewardUtil.SetReward(m_ui_container[trans]["reward_icon"].transform, reward, true, false);
        // The count is shown with a leading "*", so a count of 5 gives "*5".
        m_ui_container[trans]["num_desc"].text = "*" + reward.m_num.ToString();
    }
}
