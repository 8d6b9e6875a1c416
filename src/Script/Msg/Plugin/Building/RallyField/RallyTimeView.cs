/*
 * Draws the list of rally times as selectable rows. view_init prepares the page, aims the tween at
 * the root, registers the tab and sets up a row instantiator under item_list_root. Opening builds
 * one row per time from the model, labels each with its hour-formatted time and highlights the
 * first. The select handler later moves the highlight to the index the controller chose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class RallyTimeView : WindowBaseView
{
	UIPlayTween m_play_tween;
	TabGroup m_rally_time_tab_group = new TabGroup();
    public RallyTimeView() {}
    static string[] needAddWidgetObj = new string[]{
        "rally_time_page"
    };
    
    ObjInstantian m_time_item = new ObjInstantian();
    List<Transform> m_item_tran_list = new List<Transform>();

	public override void view_init (Hashtable hash_param)
	{
		base.view_init (hash_param);
		m_ui_container.Prepare (needAddWidgetObj);
		m_play_tween = m_trans.GetComponent<UIPlayTween> ();
		m_play_tween.tweenTarget = m_trans.gameObject;
        m_rally_time_tab_group.AddTab(m_ui_container["rally_time_page"].transform);
        // Rows are created under item_list_root using these fixed layout arguments.
        m_time_item.Init(m_ui_container["item_list_root"].transform, 80.0f, 0.0f, 1, false);
	}

    public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(m_trans, true);
		m_ui_container [m_trans].active = true;
		m_play_tween.Play (true);
        // page_state is always 0, so the switch always builds the time page.
        int page_state = 0;
		switch (page_state)
		{
		case 0:
			SetRallyTimePage (hash_param);
			break;
		}
		yield break;
	}

    public override IEnumerator view_close(Hashtable hash_param)
	{
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
		if (max_box_collider != null)
		{
			max_box_collider.enabled = true;
		}
		if (m_play_tween != null)
		{
			m_play_tween.Play (false);
		}
		else
		{
			m_ui_container[m_trans].active = false;
		}
		yield break;
	}

    void SetRallyTimePage(Hashtable hash_param)
    {
        CancelInvoke("UpdateRallyTimePage");
        // The view reads the same model list as the controller, so row i matches the controller's
        // m_rally_time[i] as long as the list is unchanged between the two calls.
        List<int> m_rally_time = MarchSelectModel.GetRallyTimelist();
        m_rally_time_tab_group.SetTab("rally_time_page");
        // The transform list is filled with one row per time entry.
        m_time_item.Instantiate(m_rally_time.Count, ref m_item_tran_list, true);
        for (int i = 0; i < m_item_tran_list.Count; i++)
        {
            Transform item_tran = m_item_tran_list[i];
            // A name already starting with "[" is left alone, so a reused row is not prefixed
            // twice. The controller reads this prefix back as the row's index.
            if (!item_tran.name.StartsWith("["))
                item_tran.name = Util.AddParam(i) + item_tran.name;
            m_ui_container[item_tran]["time_desc"].text = Util.SecToHourTime(m_rally_time[i]);
            // Highlighting row 0 matches the controller's default prepare time, m_rally_time[0].
            if (i == 0)
            {
                m_ui_container[item_tran]["select_box_btn"]["select_sp"].active = true;
            }
            else
            {
                m_ui_container[item_tran]["select_box_btn"]["select_sp"].active = false;
            }
        }
        // The timer starts after one second, repeats every second and stops itself once the page
        // is inactive.
        InvokeRepeating("UpdateRallyTimePage", 1, 1);
    }

    void UpdateRallyTimePage()
    {
        if (!m_ui_container["rally_time_page"].active)
        {
            CancelInvoke("UpdateRallyTimePage");
            return;
        }
    }

    /// <summary>
    /// The close, cancel and set handlers change nothing on screen. The controller does that work
    /// through broadcasts.
    /// </summary>
    public void view_close_btn(Hashtable hash_param)
    {

    }

    public void view_select_box_btn(Hashtable hash_param)
    {
        // The controller sets idx. With idx 2 and four rows, row 2 is lit and rows 0, 1 and 3 are
        // cleared.
        int idx = (int)hash_param["idx"];
        for (int i = 0; i < m_item_tran_list.Count; i++)
        {
            Transform item_tran = m_item_tran_list[i];
            if (i == idx)
            {
                m_ui_container[item_tran]["select_box_btn"]["select_sp"].active = true;
            }
            else
            {
                m_ui_container[item_tran]["select_box_btn"]["select_sp"].active = false;
            }
        }
    }

    public void view_cancel_btn(Hashtable hash_param)
    {

    }

    public void view_set_btn(Hashtable hash_param)
    {

    }
}
