/*
 * Shows the scroll bag window as a vertical list. view_init sets up the widget container, the
 * open/close tween, the single tab and three row templates. view_open plays the tween and passes
 * its parameters to ForgeScrollsBag's action_srolls_bag_page. SetSrollsBagPage, reached through
 * view_srolls_bag_page, rebuilds the list from a SrollsBagBrief as two titled sections, each
 * holding scroll items or one placeholder row, and starts a once-a-second check. view_close
 * reverses the tween and cancels that check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ForgeScrollsBagView : WindowBaseView
{
    /// <summary>
    /// Widgets the container prepares in view_init; "srolls_bag_page" is then used both as the tab
    /// and as the page that UpdateSrollsBagPage watches.
    /// </summary>
    private static string[] needAddWidgetObj = new string[]{
        "srolls_bag_page",
    };

    private UIPlayTween m_play_tween = null;

    private TabGroup m_forge_srolls_bag_window_tab_group = new TabGroup();
    private InstantianObjList m_srolls_bag_list_panel_inst = new InstantianObjList();

    public ForgeScrollsBagView()
    {
    }

    //init ui res
    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_forge_srolls_bag_window_tab_group.AddTab(m_ui_container["srolls_bag_page"].transform);


        // Template order fixes the index that GopInstantiate's third argument gets below: 0 for
        // titles (40 high), 1 for scroll items (160 by 154, m_line_num 4) and 2 for the
        // empty-section row (100 high).
        List<InstantianObjList.Item> lt_item = new List<InstantianObjList.Item>();
        lt_item.Add(new InstantianObjList.Item() { m_name = "srolls_bag_title_item", m_height = 40, m_line_num = 1 });
        lt_item.Add(new InstantianObjList.Item() { m_name = "srolls_bag_item", m_height = 160, m_width = 154,  m_line_num = 4 });
        lt_item.Add(new InstantianObjList.Item() { m_name = "non_srolls_bag_item", m_height = 100, m_line_num = 1 });

        m_srolls_bag_list_panel_inst.Init(
             m_ui_container["srolls_bag_list_panel"].transform,
             m_ui_container["srolls_bag_list_root"].transform,
             lt_item,
             InstantianObjList.ScrollDirection.Vertical,true,1
             );
    }

	public override IEnumerator view_open(Hashtable hash_param)
	{
        UiUtil.SetClickable(m_trans, true);

        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        int page_state = 0;
        switch(page_state)
        {
            case 0:
                {
                    MsgManager.Broadcast(MsgHelper.Action("ForgeScrollsBag", "action_srolls_bag_page"), hash_param);
                }                
                break;
        }

        yield break;
	}

    public override IEnumerator view_close(Hashtable hash_param)
    {
        BoxCollider max_box_collider = UiUtil.SetClickable(gameObject.transform, false);
        if (max_box_collider != null)
        {
            max_box_collider.enabled = true;
        }

        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }

        // Stops the repeating UpdateSrollsBagPage started by SetSrollsBagPage, along with any
        // other Invoke running on this view.
        CancelInvoke();

        yield break;
    }

    public void view_srolls_bag_page(Hashtable hash_param)
    {
        SetSrollsBagPage(hash_param);
    }

    void SetSrollsBagPage(Hashtable hash_param)
    {
        // Cancelled first so that rebuilding the page never leaves two repeating calls running.
        CancelInvoke("UpdateSrollsBagPage");
        m_forge_srolls_bag_window_tab_group.SetTab("srolls_bag_page");


        //top
        {
            m_ui_container["window_top_root"]["title_desc"].text = DocmData.GetLabel(49314);
        }

        SetBaseInfoRoot(hash_param);

        SrollsBagBrief sbb = (SrollsBagBrief) hash_param["srolls_bag_brief"];

        // Unboxing a missing "re_pos" throws, so callers must always set it, just as they must set
        // "srolls_bag_brief".
        bool re_pos = (bool)hash_param["re_pos"];

        // Each GopInstantiate call refills lt_item, and the code reads it straight after as
        // holding only the rows that call made, so row i pairs with list entry i.
        List<Transform> lt_item = new List<Transform>();
        // Only this first call passes true as the fourth argument; every later call for the page
        // passes false.
        m_srolls_bag_list_panel_inst.GopInstantiate(1, ref lt_item, 0, true, re_pos);
        SetSrollsBagTitleItem(lt_item[0], DocmData.GetLabel(49316));

        // Section layout, e.g. 5 entries in m_forge_srolls_list and none in m_unforge_srolls_list:
        // title 49316, 5 scroll items, title 49317, then one placeholder row with label 49342.
        if (sbb.m_forge_srolls_list.Count > 0)
        {          
            m_srolls_bag_list_panel_inst.GopInstantiate(sbb.m_forge_srolls_list.Count, ref lt_item, 1, false, re_pos);

            for (int i = 0; i < lt_item.Count; i++)
            {
                SetSrollsBagItem(lt_item[i], sbb.m_forge_srolls_list[i]);
            }
        }
        else
        {
            m_srolls_bag_list_panel_inst.GopInstantiate(1, ref lt_item, 2, false, re_pos);
            SetNonSrollsBagItem(lt_item[0], DocmData.GetLabel(49318));
        }

        m_srolls_bag_list_panel_inst.GopInstantiate(1, ref lt_item, 0, false, re_pos);
        SetSrollsBagTitleItem(lt_item[0], DocmData.GetLabel(49317));

        if (sbb.m_unforge_srolls_list.Count > 0)
        {
            m_srolls_bag_list_panel_inst.GopInstantiate(sbb.m_unforge_srolls_list.Count, ref lt_item, 1, false, re_pos);

            for (int i = 0; i < lt_item.Count; i++)
            {
                SetSrollsBagItem(lt_item[i], sbb.m_unforge_srolls_list[i]);
            }
        }
        else
        {
            m_srolls_bag_list_panel_inst.GopInstantiate(1, ref lt_item, 2, false, re_pos);
            SetNonSrollsBagItem(lt_item[0], DocmData.GetLabel(49342));
        }

        // First run comes after 1 second, then one every second, until the page is hidden or
        // view_close cancels it.
        InvokeRepeating("UpdateSrollsBagPage", 1, 1);        
    }

	void UpdateSrollsBagPage()
	{
        if(false == m_ui_container["srolls_bag_page"].active)
        {
            CancelInvoke("UpdateSrollsBagPage");
            return;
        }
	}

    public void view_srolls_bag_page_back_btn(Hashtable hash_param)
    {
    }

    void SetBaseInfoRoot(Hashtable hash_param)
    {
        
    }

    void SetSrollsBagTitleItem(Transform trans, string desc)
    {
        m_ui_container[trans]["desc"].text = desc;
    }

    public void view_srolls_bag_item(Hashtable hash_param)
    {
    }

    void SetSrollsBagItem(Transform trans, ScrollsBrief sb)
    {
        // The scroll id is packed into the object name with Util.AddParam, so a click handler can
        // read it back with Util.GetParamList, as action__d_equip_item does for equipment ids.
        m_ui_container[trans].transform.name = Util.AddParam(sb.m_id) + "srolls_bag_item";

        m_ui_container[trans]["icon"].icon = sb.m_icon_name;
        m_ui_container[trans]["name_desc"].text = sb.m_name;
        m_ui_container[trans]["new_status"]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 53);
        // The new-status mark shows only when m_status is 1.
        m_ui_container[trans]["new_status"].active = (sb.m_status == 1 ? true : false);
    }

    void SetNonSrollsBagItem(Transform trans, string desc)
    {
        m_ui_container[trans]["desc"].text = desc;
    }
    public void view_srolls_bag_help_btn(System.Collections.Hashtable hash_param)
    {
    }
}
