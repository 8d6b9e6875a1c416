/*
 * Shows a one-page brief of another player's equipment: name, description, icon and quality icon,
 * all read from "dragon_svr_equip" in the open parameters. view_init prepares the widgets and the
 * tween, view_open shows the page and fills it, and view_close plays the reverse tween and cancels
 * every pending invoke.
 */
using UnityEngine;
using System.Collections;

public class ForgeOthersEquipBriefView : WindowBaseView
{
    UIPlayTween m_play_tween;

    TabGroup m_forge_others_equip_brief_tab_group = new TabGroup();

    static string[] needAddWidgetObj = { "others_equip_brief_page", "equip_info_root" };
    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);

        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        // The tab group holds only this page, so SetTab always shows it.
        m_forge_others_equip_brief_tab_group.AddTab(m_ui_container["others_equip_brief_page"].transform);
    }



    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);

        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        // page_state is fixed here, so the switch always takes the OthersEquipBrief case.
        int page_state = (int)ForgeCtl.OthersEquipBriefPage.OthersEquipBrief;
        switch (page_state)
        {
            case (int)ForgeCtl.OthersEquipBriefPage.OthersEquipBrief:
                SetOthersEquipBriefPage(hash_param);
                break;
            default:
                break;
        }
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (null != max_box_collider)
            max_box_collider.enabled = true;

        if (m_play_tween != null)
            m_play_tween.Play(false);
        else
            m_ui_container[m_trans].active = false;

        // With no method name, every pending invoke on this behaviour is stopped.
        CancelInvoke();

        yield break;
    }

    void SetOthersEquipBriefPage(Hashtable hash_param)
    {
        CancelInvoke("UpdateOthersEquipBriefPage");
        m_forge_others_equip_brief_tab_group.SetTab("others_equip_brief_page");

        SetBaseInfoRoot(hash_param);
    }

    /// <summary>
    /// Returns without work while the page is active; once the page is hidden it cancels its own
    /// repeat.
    /// </summary>
    void UpdateOthersEquipBriefPage()
    {
        if (!m_ui_container["others_equip_brief_page"].active)
        {
            CancelInvoke("UpdateOthersEquipBriefPage");
            return;
        }

    }


    public void view_close_btn(Hashtable hash_param)
    {
        
    }



    void SetBaseInfoRoot(Hashtable hash_param)
    {
        // "dragon_svr_equip" must hold a DragonSvrEquipment, as the controller's action_open
        // supplies, or the cast throws.
        DragonSvrEquipment dragon_svr_equip = (DragonSvrEquipment)hash_param["dragon_svr_equip"];
        m_ui_container["others_equip_brief_page"]["equip_title_desc"].text = dragon_svr_equip.m_ge.m_baisc.m_name;
        m_ui_container["base_info_root"]["desc"].text = dragon_svr_equip.m_ge.m_baisc.m_desc;
        SetEquipInfoRoot(dragon_svr_equip);
    }

    void SetEquipInfoRoot(DragonSvrEquipment hse)
    {
        m_ui_container["equip_info_root"]["icon"].icon = hse.m_ge.m_baisc.m_icon_name;
        // The quality icon is chosen from the equipment's level.
        m_ui_container["equip_info_root"]["quality_icon"].icon = DataUtil.GetIconName((int)ICON_TYPE.EQUIPMENT_QUALITY, hse.m_level);
    }


}
