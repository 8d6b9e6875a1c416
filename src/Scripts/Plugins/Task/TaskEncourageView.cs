/*
 * Shows the popup's single detail page, filled from the TaskDetail passed in the params under
 * task_detail. Opening fades the panel in and starts a once-a-second timer, which stops itself
 * only when the detail page goes inactive. Closing cancels every Invoke on the component.
 */
using UnityEngine;
using System.Collections;

public class TaskEncourageView : WindowBaseView
{
    static string[] needAddWidgetObj = { "detail_page" };
    TabGroup m_task_encourage_window_tab_group = new TabGroup();

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);

		m_task_encourage_window_tab_group.AddTab(m_ui_container[ "detail_page" ].transform);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        //mask  table
		UiUtil.SetClickable(m_trans, true );
        m_ui_container[ m_trans ].active = true;
		m_trans.GetComponent<UIPanel>().alpha = 0f;
		// The alpha is set to 0 just above, so the 0.7 s tween always fades from fully transparent
		// to opaque.
		TweenAlpha.Begin( m_trans.gameObject, 0.7f, 1f );

        int page_state = 0;//0:普通版，1:增强版
        switch (page_state)
        {
            case 0:
                SetDetailPage(hash_param);
                break;

            default:
                break;
        }     

        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
		// Clicks are turned off for the whole window, but the collider returned here is switched
		// back on.
		BoxCollider max_box_collider = UiUtil.SetClickable(transform, false );
		if( max_box_collider != null )
		{
			max_box_collider.enabled = true;
		}
		m_ui_container[ m_trans ].active = false;
        CancelInvoke();
        yield break;
    }

    void SetDetailPage(Hashtable hash_param)
    {
        // Clears any repeat left from an earlier open, so reopening does not stack two timers.
        CancelInvoke("UpdateDetailPage");

        // task_detail must be present, because its fields are read straight away.
        TaskDetail detail = (TaskDetail)hash_param["task_detail"];
        m_task_encourage_window_tab_group.SetTab("detail_page");


        m_ui_container["people_root"]["bg_people_icon"].icon = detail.m_character_icon;
        m_ui_container["bg_people_icon"].MakePixelPerfect();
        m_ui_container["label_root"]["task_encourage_desc"].text = detail.m_finish_desc;
        m_ui_container["label_root"]["task_encourage_icon"].icon = DataUtil.GetIconName( ICON_TYPE.ICON_MISSING, 90 );

        InvokeRepeating("UpdateDetailPage", 1f, 1f);  
    }



    void UpdateDetailPage()
    {
        if (!m_ui_container["detail_page"].active)
        {
            CancelInvoke("UpdateDetailPage");
            return;
        }
    }

    public void view_ok_btn(Hashtable hash_param)
    {
    }
}
