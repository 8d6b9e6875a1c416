/*
 * Shows a manor tile's tax page: three tax rates with the current one ticked, and only the tile
 * owner can press the rate buttons. view_init prepares the page, registers it as a tab and creates
 * a vertical CameraView over the tax scroll view. view_open plays the show tween and fills the
 * page through SetThroneTaxPage. view_select_box_btn calls that same method again to redraw from a
 * new hash. view_close disables clicks and plays the hide tween, or hides the root directly if
 * there is no tween.
 */
using System.Collections;
using System.Collections.Generic;

public class ManorTaxView : WindowBaseView
{


    private static string[] needAddWidgetObj = new string[] { "throne_tax_page" };

    private UIPlayTween m_play_tween = null;

    private TabGroup m_manor_pop_tab_group = new TabGroup();
    private ManorTileNeedData m_tile_data;
    private UnityEngine.Vector3 m_title_list_top_left_pos;
    private int page_state = 0;

    private CameraView m_buff_view = new CameraView();
    private CameraView m_tax_view = new CameraView();

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="hash_param"></param>
    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);

        m_ui_container.Prepare(needAddWidgetObj);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_manor_pop_tab_group.AddTab(m_ui_container["throne_tax_page"].transform);

        m_tax_view.Init(m_ui_container["throne_tax_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
    }

    /// <summary>
    /// 界面打开时，控件或数据属性等相关的设置
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);
        SetThroneTaxPage(hash_param);
        yield break;
    }

    /// <summary>
    /// 界面关闭时，控件或数据属性等相关的设置
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public override IEnumerator view_close(Hashtable hash_param)
    {
        UnityEngine.BoxCollider max_box_collider = UiUtil.SetClickable(this.transform, false);
        if (max_box_collider != null)
            max_box_collider.enabled = true;
        
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);

        }
        else
            m_ui_container[m_trans].active = false;
        yield break;
    }


    private void SetThroneTaxPage(Hashtable hash_param)
    {
        m_manor_pop_tab_group.SetTab("throne_tax_page");
        // The tip background is sized to its text before the tip root is placed against tex_root.
        UiUtil.SetBackgroundHeight(m_ui_container["tax_pop_info_root"]["tax_tips_desc"].transform, m_ui_container["tax_pop_info_root"]["tax_tip_bg"].transform);
        UiUtil.SetWidgetUpDown(m_ui_container["tax_pop_info_root"].transform, m_ui_container["tex_root"].transform, 0f);
        m_tile_data = (ManorTileNeedData)hash_param["map_tile_data"];
        // The hash must carry a TaxData under tex_data; m_cur_tax is used as an index into
        // m_tax_level_list.
        TaxData tex_data = (TaxData)hash_param["tex_data"];
        int level = tex_data.m_cur_tax;
        m_ui_container["manor_tax_icon"].icon = DataUtil.GetIconName(ICON_TYPE.REPORT_ILLUST, 24);

        // This expects item_list_root to have at least three children, in rate order, and at least
        // three levels; GetChild beyond the child count throws.
        for (int i = 0; i < 3; ++i)
        {
            UnityEngine.Transform btn_down = m_ui_container["throne_tax_page"]["tex_root"]["item_list_root"].transform.GetChild(i);
            m_ui_container[btn_down]["tex_desc"].text = tex_data.m_tax_level_list[i] + "%";
            // Cleared on every pass, so a redraw after the level or owner changes leaves no stale
            // lock marker.
            m_ui_container[btn_down]["cant_select_sp"].active = false;
            // Example: with m_cur_tax 1 the second button is ticked, and a viewer who is not the
            // owner also sees the lock sprite on it.
            if (i == level)
            {
                //设置不可选择状态
                if (m_tile_data.m_owner_data.m_id != UserData.GetUserId())
                {
                    m_ui_container[btn_down]["cant_select_sp"].active = true;
                }


                m_ui_container[btn_down]["select_box_btn"]["select_sp"].active = true;


            }
            else
            {
                m_ui_container[btn_down]["select_box_btn"]["select_sp"].active = false;
            }
        }
        m_ui_container["throne_tax_page"]["tex_root"]["tex_level_desc"].text = DocmData.GetLabel(60080) + " " + tex_data.m_tax_level_list[level] + "%";
        // Ownership is decided by comparing the tile owner's id with the current user id; it sets
        // the tip text and whether all three buttons respond.
        if (m_tile_data.m_owner_data.m_id == UserData.GetUserId())
        {
            m_ui_container["tex_root"]["tex_tips_desc"].text = DocmData.GetLabel(60214);
            m_ui_container["tex_root"]["item_list_root"]["0_tex_item"]["select_box_btn"].clickable = true;
            m_ui_container["tex_root"]["item_list_root"]["1_tex_item"]["select_box_btn"].clickable = true;
            m_ui_container["tex_root"]["item_list_root"]["2_tex_item"]["select_box_btn"].clickable = true;
        }
        else
        {
            m_ui_container["tex_root"]["tex_tips_desc"].text = DocmData.GetLabel(60196);
            m_ui_container["tex_root"]["item_list_root"]["0_tex_item"]["select_box_btn"].clickable = false;
            m_ui_container["tex_root"]["item_list_root"]["1_tex_item"]["select_box_btn"].clickable = false;
            m_ui_container["tex_root"]["item_list_root"]["2_tex_item"]["select_box_btn"].clickable = false;

        }

        // The scroll view is refreshed after the content and texts have changed, so it reflects
        // the final layout.
        m_tax_view.UpdateView(true, false, true);
    }

    /// <summary>
    /// The button hash must carry map_tile_data and tex_data, because the whole page is rebuilt
    /// from it.
    /// </summary>
    private void view_select_box_btn(Hashtable hash_param)
    {
        SetThroneTaxPage(hash_param);
    }

}
