/*
 * Builds the contribution window's member list page. Init caches the open and close tween, sets up
 * a vertical scroll view over "contribution_scroll_view" and registers the single tab. On open it
 * shows the window, plays the tween forward and fills one row per member from
 * hash_param["member_list"]. Only after that does it update the scroll view. Closing plays the
 * tween backwards, or hides the root directly when no tween component was found.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class ThemeEventContributionView : WindowBaseView
{
    private UIPlayTween m_play_tween;
    private TabGroup m_theme_event_contribution_window_tab_group = new TabGroup();
    private CameraView m_member_list_scroll_view;

    public ThemeEventContributionView()
    {
    }

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;
        m_member_list_scroll_view = new CameraView();
        m_member_list_scroll_view.Init(m_ui_container["contribution_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
        m_theme_event_contribution_window_tab_group.AddTab(m_ui_container["al_member_list_page"].transform);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);
        SetAlmemberListPage(hash_param);
        // This runs after SetAlmemberListPage, so the scroll view is updated with the rows just
        // created.
        m_member_list_scroll_view.UpdateView();
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        // With a tween the root is not deactivated here; only when no tween exists is the root
        // hidden directly.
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

    private void SetAlmemberListPage(Hashtable hash_param)
    {
        m_theme_event_contribution_window_tab_group.SetTab("al_member_list_page");
        List<ThemeAlMember> member_list = new List<ThemeAlMember>();
        member_list = (List<ThemeAlMember>)hash_param["member_list"];
        const float MEMBER_ITEM_HEIGHT = 96;

        int member_count = member_list.Count;
        UiUtil.SetBackgroundHeight(m_ui_container["alliance_member_root"]["title_root"]["member_info_lb"].transform
            , m_ui_container["alliance_member_root"]["title_root"]["title_bg"].transform, 10, 5);
        // An empty list shows no_construction_lb and hides the scroll view instead of laying out
        // zero rows.
        if (member_count == 0)
        {
            m_ui_container["no_construction_lb"].active = true;
            m_ui_container["contribution_scroll_view"].active = false;
        }
        else
        {
            m_ui_container["no_construction_lb"].active = false;
            m_ui_container["contribution_scroll_view"].active = true;           
                  
            ObjInstantian objinstant = new ObjInstantian();
            List<Transform> obj_instant_list = new List<Transform>();

            Transform p_center = m_ui_container["contribution_scroll_view"]["member_list_root"].transform;     

            objinstant.Init(p_center, MEMBER_ITEM_HEIGHT, 1.0f);
            objinstant.Instantiate(member_count, ref obj_instant_list, true);
             
            for(int i = 0;i<member_count;i++)
            {
                ThemeAlMember item = member_list[i];
                obj_instant_list[i].localScale = Vector3.one;
                Transform trans = obj_instant_list[i];
                // The member id is stored in the row name so that the controller's
                // action__d_member_item can parse it back from the clicked button.
                trans.name = Util.AddParam(item.m_id) + "member_item";
                // The rank is the 1-based list position, not a field of the member. For example,
                // the third member (i = 2) shows "3".
                m_ui_container[trans]["rank_desc"].text = (i+1).ToString();
                m_ui_container[trans]["name_desc"].text = item.m_name;
            }
        	
            UiUtil.SetWidgetUpDown(m_ui_container["contribution_scroll_view"]["title_root"].transform
                , m_ui_container["contribution_scroll_view"]["member_list_root"].transform
                , 6);
        }
    }
    public void view_member_item(Hashtable hash_param)
    {
    }
}
