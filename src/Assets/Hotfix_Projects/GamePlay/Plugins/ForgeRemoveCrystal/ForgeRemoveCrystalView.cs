/*
 * Draws the crystal-removal window from the params the controller supplies. view_init prepares the
 * widgets, the open and close tween, the single tab and a vertical dynamic list whose rows are
 * filled on demand by SetRemoveItemListItem. view_open shows the window and fills the title, the
 * description of the crystal in the chosen slot, and a list sized to the item count plus one. Row
 * 0 is a fixed free option. Each later row shows one item as either a use row (owned) or a buy row
 * (gem price). Every row's name carries an id that the controller parses back when a button in
 * that row is clicked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ForgeRemoveCrystalView : WindowBaseView
{
    /// <summary>
    /// Widget names handed to m_ui_container.Prepare before any lookup by name.
    /// </summary>
    private static string[] needAddWidgetObj = new string[]{
        "forge_remove_crystal_page",
    };

    /// <summary>
    /// If null, view_close deactivates the window directly instead of playing the tween back.
    /// </summary>
    private UIPlayTween m_play_tween = null;

    private TabGroup m_forge_remove_crystal_tab_group = new TabGroup();
    /// <summary>
    /// The rows are pooled and filled through SetRemoveItemListItem rather than built once.
    /// </summary>
    private InstantianObjList m_remove_item_list_panel_inst = new InstantianObjList();

    private int m_slot_index = 0;
	private SvrEquipment m_svr_equip = default(SvrEquipment);
    private List<Item> m_item_list = new List<Item>();

    public ForgeRemoveCrystalView()
    {
    }

    //init ui res
    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        // The tween animates the window's own object, so Play(true) and Play(false) open and close
        // it.
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_forge_remove_crystal_tab_group.AddTab(m_ui_container["forge_remove_crystal_page"].transform);

        // The rows live under remove_item_list_root inside remove_item_list_panel and scroll
        // vertically.
        m_remove_item_list_panel_inst.Init(
             m_ui_container["remove_item_list_panel"].transform,
             m_ui_container["remove_item_list_root"].transform,
             null,
             0,
             0,
             1,
             InstantianObjList.ScrollDirection.Vertical,
             false
             );

        // From here on, each visible row calls SetRemoveItemListItem(row, index).
        m_remove_item_list_panel_inst.SetDynamic(SetRemoveItemListItem);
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
                    SetForgeRemoveCrystalPage(hash_param);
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

        // With a tween, closing plays it in reverse; without one, the object is simply hidden.
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }
        // Stops every pending Invoke on this view, including UpdateForgeRemoveCrystalPage.
        CancelInvoke();

        yield break;
    }


    void SetForgeRemoveCrystalPage(Hashtable hash_param)
    {
        // Cancelling before refilling keeps repeated opens from stacking pending updates.
        CancelInvoke("UpdateForgeRemoveCrystalPage");
        m_forge_remove_crystal_tab_group.SetTab("forge_remove_crystal_page");

        m_svr_equip = (SvrEquipment )hash_param["svr_equip"];
        m_slot_index = (int)hash_param["slot_index"];
        // item_list must not be null, because its Count sizes the list below.
        m_item_list = (List<Item >)hash_param["item_list"];

        //top
        {
            m_ui_container["window_top_root"]["window_title_desc"].text = DocmData.GetLabel(49257);
        }

        SetBaseInfoRoot(hash_param);

        //remove_item_list_panel
        {            
            // The extra row is the free option at index 0. With 2 items there are 3 rows: 0 is
            // free, 1 is m_item_list[0] and 2 is m_item_list[1].
            m_remove_item_list_panel_inst.SetLayerMaxIdx(m_item_list.Count + 1, true, false);
        }        
    }

	/// <summary>
	/// Cancels its own repeating invoke once the page is hidden.
	/// </summary>
	void UpdateForgeRemoveCrystalPage()
	{
        if(false == m_ui_container["forge_remove_crystal_page"].active)
        {
            CancelInvoke("UpdateForgeRemoveCrystalPage");
            return;
        }
	}

    public void view_back_btn(Hashtable hash_param)
    {

    }
    
    void SetBaseInfoRoot(Hashtable hash_param)
    {
        {
            // m_slot_index must lie inside m_crystal_list or this throws.
            Matter m = m_svr_equip.m_crystal_list[m_slot_index];

            // The crystal's level and name go to label 49258 as a single string joined by '&'.
            m_ui_container["base_info_root"]["remove_crystal_desc"].text = DocmData.GetEscLabel(49258, m.m_level + "&" + m.m_name);
        }
    }

    void SetRemoveItemListItem(Transform trans, int index)
    {
        // Row 0 is the free option with fixed labels and icon; it shows only the free button.
        if(0 == index)
        {
            // The row name is the channel for the id: the controller's button actions parse it
            // back with Util.GetParamList.
            m_ui_container[trans].transform.name = Util.AddParam(0) + "remove_item_list_item";

            m_ui_container[trans]["title_desc"].text = DocmData.GetLabel(49259);
            m_ui_container[trans]["desc"].text = DocmData.GetLabel(49260);
            m_ui_container[trans]["icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 81);

            m_ui_container[trans]["free_status"].active = true;
            m_ui_container[trans]["use_status"].active = false;
            m_ui_container[trans]["buy_status"].active = false;
        } 
        else
        {
            // Rows are shifted by one because of the free row, so row index i shows m_item_list[i
            // - 1].
            Item item = m_item_list[index - 1];

            m_ui_container[trans].transform.name = Util.AddParam(item.m_id) + "remove_item_list_item";

            m_ui_container[trans]["title_desc"].text = item.m_name;

            m_ui_container[trans]["desc"].text = item.m_desc;
            m_ui_container[trans]["icon"].icon = item.m_icon_name;

            // Owned items get the use button and buy-only items get the gem button. With m_own = 3
            // the row shows use status with 3 owned; with m_own = 0 it shows buy status and the
            // price.
            if (item.m_own > 0)
            {
                m_ui_container[trans]["use_status"]["own_desc"].text = DocmData.GetEscLabel(38, Util.LongValueToCommaString(item.m_own));

                m_ui_container[trans]["free_status"].active = false;
                m_ui_container[trans]["use_status"].active = true;
                m_ui_container[trans]["buy_status"].active = false;
            } 
            else
            {
                // The buy row still shows the owned count, which is never above 0 here.
                m_ui_container[trans]["buy_status"]["own_desc"].text = DocmData.GetEscLabel(38, Util.LongValueToCommaString(item.m_own));

                m_ui_container[trans]["buy_status"]["gem_num"]["desc"].text = Util.LongValueToCommaString(item.m_price);

                m_ui_container[trans]["free_status"].active = false;
                m_ui_container[trans]["use_status"].active = false;
                m_ui_container[trans]["buy_status"].active = true;

                DataUtil.SetBtnInnerInfo(m_ui_container[trans]["gem_num"].transform);
            }            
        }      
    }

    public void view_use_item_btn(Hashtable hash_param)
    {
    }

    public void view_buy_use_item_btn(Hashtable hash_param)
    {
    }

    public void view_free_btn(Hashtable hash_param)
    {
    }

}
