/*
 * Renders the jail execution popup as two tabbed pages and picks the page from the page_state that
 * the controller supplies. The execute page fills in the execution item's icon, name, description
 * and owned count, then switches between the owned and not-owned states. The other page shows the
 * centre text and the two button labels. Opening and closing play the window tween forward or
 * backward. Each page starts a repeating call every second that cancels itself once its page is no
 * longer active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JailExecutePopView : WindowBaseView
{
    private UIPlayTween m_play_tween = null;

    /// <summary>
    /// Holds the execute_page and other_page tabs in that order; SetTab by name shows one and hides
    /// the other.
    /// </summary>
    private TabGroup m_jail_execute_pop_tab_group = new TabGroup();

	private static string[] needAddWidgetObj = new string[]{
		"execute_page",
    };

	public override void view_init(Hashtable hash_param)
	{
		base.view_init(hash_param);

		m_ui_container.Prepare(needAddWidgetObj);

		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_play_tween.tweenTarget = m_trans.gameObject;

        m_jail_execute_pop_tab_group.AddTab(m_ui_container["execute_page"].transform);
        m_jail_execute_pop_tab_group.AddTab(m_ui_container["other_page"].transform);
	}

	public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;

		m_play_tween.Play(true);

        // page_state must be present and boxed as an int; any value other than the two known
        // states opens the window without switching pages.
        int page_state = (int)hash_param["page_state"];

        switch(page_state)
        {
            case (int)JailPopPageState.JAIL_EXECUTE_PAGE_STATE:
                SetExecutePage(hash_param);
                break;
            case (int)JailPopPageState.JAIL_OTHER_PAGE_STATE:
                SetOtherPage(hash_param);
                break;                
        }

		yield break;
	}

	public override IEnumerator view_close(Hashtable hash_param)
	{
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false); 
        if (max_box_collider != null)
        {
            // 防止这里出现按键关闭
            max_box_collider.enabled = true;
        }

        // With a tween, playing it backward handles the hide; without one, the window is
        // deactivated at once.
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

    #region execute_page

    private void SetExecutePage(Hashtable hash_param)
    {
        // Cancelling first keeps repeated opens from stacking several repeating calls.
        CancelInvoke("UpdateExecutePage");

        m_jail_execute_pop_tab_group.SetTab("execute_page");
        
        SetExecuteInfoRoot(hash_param);

        InvokeRepeating("UpdateExecutePage", 1f, 1f);
    }

    private void UpdateExecutePage()
    {
        // While the page is shown the repeating call does nothing; once the page is hidden it
        // cancels itself.
        if (!m_ui_container["execute_page"].active)
        {
            CancelInvoke("UpdateExecutePage");
            return;
        }
    }

    public void view_close_btn(Hashtable hash_param)
    {

    }

    /// <summary>
    /// SetExecutePage()内部，设置详情总界面
    /// </summary>
    private void SetExecuteInfoRoot(Hashtable hash_param)
    {
        Item item = (Item)hash_param["item"];
        // 处决令图标
        m_ui_container["item_info_root"]["icon"].icon = item.m_icon_name;

        // 处决令的名
        m_ui_container["item_info_root"]["name_desc"].text = item.m_name;
        
        // 处决令的描述
        m_ui_container["item_info_root"]["desc"].text = item.m_desc;
        
        // 显示物品拥有的物品个数
        m_ui_container["item_info_root"]["own_desc"].text  = DocmData.GetEscLabel(48005, item.m_own.ToString());
        
        // An owned count of zero or less shows the not-owned state, which is the same case where
        // the controller raises its spending reminder.
        if(item.m_own > 0)
        {
            m_ui_container["item_have_status"].SetTab();
        }
        else
        {
            m_ui_container["item_not_have_status"].SetTab();
        }
    }

    #endregion

    #region other_page

    private void SetOtherPage(Hashtable hash_param)
    {
        CancelInvoke("UpdateOtherPage");

        m_jail_execute_pop_tab_group.SetTab("other_page");

        SetOtherInfoRoot(hash_param);

        InvokeRepeating("UpdateOtherPage", 1f, 1f);
    }

    private void UpdateOtherPage()
    {
        if (!m_ui_container["other_page"].active)
        {
            CancelInvoke("UpdateOtherPage");
            return;
        }
    }

    public void view_other_close_btn(Hashtable hash_param)
    {

    }

    /// <summary>
    /// SetOtherPage()内部，设置详情总界面
    /// </summary>
    private void SetOtherInfoRoot(Hashtable hash_param)
    {
        // All three texts are cast directly to string; the controller opens this page only when
        // all of these keys are present.
        m_ui_container["other_info_root"]["other_desc"].text = (string)hash_param["center_desc"];

        m_ui_container["left_btn"]["desc"].text = (string)hash_param["left_btn_desc"];

        m_ui_container["right_btn"]["desc"].text = (string)hash_param["right_btn_desc"];
    }

    public void view_left_btn(Hashtable hash_param)
    {

    }

    public void view_right_btn(Hashtable hash_param)
    {

    }
    #endregion
}
