/*
 * Shows the forging-finish popup: a title, a recommendation line and the gem cost taken from
 * gem_cost. Opening plays the tween forward and fills the single page. Closing plays the tween
 * backward when there is one and otherwise hides the root. It also cancels pending Invoke calls,
 * which stops a scheduled UpdateForgingFinishPage.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ForgeForgingFinishView : WindowBaseView {
    private enum PAGE_STATE { FORGE_PAGE = 0 }  // the view's own pages (page_state 0), not the march window's PAGE_STATE
    private UIPlayTween m_play_tween;
    private TabGroup m_forge_forging_finish_window_tab_group = new TabGroup();
    
    private static string[] needAddWidgetObj = new string[] { "forging_finish_page" };

    public override void view_init(Hashtable hash_param) 
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();  
        m_play_tween.tweenTarget = m_trans.gameObject;
        m_forge_forging_finish_window_tab_group.AddTab(m_ui_container["forging_finish_page"].transform);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        int page_state = 0;
        switch ((PAGE_STATE)page_state)
        {
            case PAGE_STATE.FORGE_PAGE:  
            {
                SetForgingFinishPage(hash_param);
            }
            break;              
            default: break;
        }
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null)
            max_box_collider.enabled = true;

        if (m_play_tween != null)
        {
            // Played in reverse, the tween takes care of leaving the screen, so the root is hidden
            // directly only when no tween exists.
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }

        CancelInvoke();

        yield break;
    }

    private void SetForgingFinishPage(Hashtable hash_param)
    {
        // Any pending UpdateForgingFinishPage call is cancelled first, so reopening never leaves
        // two of them running.
        CancelInvoke("UpdateForgingFinishPage");
        m_forge_forging_finish_window_tab_group.SetTab("forging_finish_page");

        // Unboxed as int, matching what ForgeForgingFinishCtl stores under gem_cost.
        int gem_cost = (int)hash_param["gem_cost"];

        m_ui_container["pop_window_frame"]["title_desc"].text = DocmData.GetLabel((int)LabelConstTxt.FORGE_TEXT_7);
        m_ui_container["base_info_root"]["recommend_desc"].text = DocmData.GetLabel((int)LabelConstTxt.FORGE_TEXT_8);
        m_ui_container["base_info_root"]["gem_num_desc"].text = Util.LongValueToCommaString(gem_cost);

    }

   /// <summary>
   /// Stops its own scheduling once the finish page is no longer active.
   /// </summary>
   private void UpdateForgingFinishPage()
   {
       if (m_ui_container["forging_finish_page"].active == false)
       {
           CancelInvoke("UpdateForgingFinishPage");
           return;
       }
   }

    public void view_close_btn(Hashtable hash_param)
    {}

    public void view_speed_up_btn(Hashtable hash_param)
    {}

    public void view_cancel_btn(Hashtable hash_param)
    {}
}
