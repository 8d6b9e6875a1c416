/*
 * Draws the equipment-slot unlock popup from the status and item passed in its parameters. Opening
 * makes the window clickable and visible, plays the tween and fills the page. Status 0 selects one
 * pair of title and info labels, and any other status selects another pair. The item block shows
 * either the owned state or the missing state. For a missing item, the gem figure comes from the
 * unlock gem cost when the item id is 217, otherwise from the item price.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ForgeUnlockEquipGrideView : WindowBaseView {
    private UIPlayTween m_play_tween = null;

    private TabGroup m_forge_unlock_equip_gride_tab_group = new TabGroup();

    #region Core Methods
    private static string[] needAddWidgetObj = new string[]{
        "unlock_equip_gride_page"
    };

    public override void view_init(Hashtable hash_param) {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_forge_unlock_equip_gride_tab_group.AddTab(m_ui_container["unlock_equip_gride_page"].transform);
    }

    public override IEnumerator view_open(Hashtable hash_param) {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        int page_state = 0;
        switch (page_state) {
            case 0:
                SetUnlockEquipGridePage(hash_param);
                break;
        }
        yield break;
    }

    /// <summary>
    /// Turns clickability off, re-enables the returned collider, and reverses the tween, or hides
    /// the root without one; CancelInvoke with no argument also stops the page check.
    /// </summary>
    public override IEnumerator view_close(Hashtable hash_param) {
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null) {
            max_box_collider.enabled = true;
        }

        if (m_play_tween != null) {
            m_play_tween.Play(false);
        }
        else {
            m_ui_container[m_trans].active = false;
        }
        CancelInvoke();
        yield break;
    }
    #endregion

    #region Dynamic Methods
    // UI Controller
    private void SetUnlockEquipGridePage(Hashtable hash_param) {
        CancelInvoke("UpdateUnlockEquipGridePage");
        m_forge_unlock_equip_gride_tab_group.SetTab("unlock_equip_gride_page");
        int status = (int)hash_param["status"];
        if (status == 0) {
            m_ui_container["unlock_equip_gride_page"]["pop_window_frame"]["window_title_desc"].text = DocmData.GetLabel(49252);
        }
        else {
            m_ui_container["unlock_equip_gride_page"]["pop_window_frame"]["window_title_desc"].text = DocmData.GetLabel(43079);
        }
        
        SetBaseInfoRoot(hash_param);
        InvokeRepeating("UpdateUnlockEquipGridePage", 1f, 1f);
    }

    #region Update Unlock Equip Gride Page
    /// <summary>
    /// Stops its own repeating call once the page is hidden.
    /// </summary>
    private void UpdateUnlockEquipGridePage() {
        if (!m_ui_container["unlock_equip_gride_page"].active) {
            CancelInvoke("UpdateUnlockEquipGridePage");
            return;
        }

    }
    #endregion

    public void view_close_btn(Hashtable hash_param) {

    }

    private void SetBaseInfoRoot(Hashtable hash_param) {
        int status = (int)hash_param["status"];
        if (status == 0) {
            m_ui_container["base_info_root"]["info_desc"].text = DocmData.GetLabel(49253);
        }
        else {
            m_ui_container["base_info_root"]["info_desc"].text = DocmData.GetLabel(43080);
        }
        SetItemInfoRoot(hash_param);
    }

    /// <summary>
    /// Requires an Item under "item". An owned count above zero shows the has-item block with a
    /// required count of 1. Zero or less shows the no-item block with a comma-formatted gem figure.
    /// </summary>
    private void SetItemInfoRoot(Hashtable hash_param) {
        Item item = (Item)hash_param["item"];
        m_ui_container["item_info_root"]["icon"].icon = item.m_icon_name;
        m_ui_container["item_info_root"]["name_desc"].text = item.m_name;
        m_ui_container["item_info_root"]["desc"].text = item.m_desc;
        m_ui_container["item_info_root"]["own_desc"].text = DocmData.GetEscLabel(26013, item.m_own.ToString() );

        if (item.m_own > 0) {
            m_ui_container["item_info_root"]["has_item_status"].active = true;
            m_ui_container["item_info_root"]["no_item_status"].active = false;
            m_ui_container["require_num"]["desc"].text = DocmData.GetEscLabel(49255, "1");
        }
        else {
            m_ui_container["item_info_root"]["has_item_status"].active = false;
            m_ui_container["item_info_root"]["no_item_status"].active = true;
            if (item.m_id == 217) {
                int gem_cost = EquipmentModel.GetUnlockGridCostGem();
                m_ui_container["gem_num"]["desc"].text = Util.LongValueToCommaString(gem_cost);
            }
            else {
                m_ui_container["gem_num"]["desc"].text = Util.LongValueToCommaString(item.m_price);
            }
        }
        
    }

    public void view_use_btn(Hashtable hash_param) {

    }

    public void view_buy_btn(Hashtable hash_param) {

    }
    #endregion 
}
