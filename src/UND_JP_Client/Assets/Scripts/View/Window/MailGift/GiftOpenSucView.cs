/*
 * Shows what an opened mail gift held: the sender icon, the wishes text, decorative icons for the
 * gift id and a scrolling list of rewards. view_init measures the first template row under the
 * reward list root and sets SetRewardItem as the fill callback, so rows are filled on demand by
 * index. view_open reads the gift from the map, and SetGiftInfo sets the labels and the row count.
 * The other helpers size the visible list from the row height and place the top block, the bottom
 * block and the background around it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GiftOpenSucView : WindowBaseView
{    
    private MailChat m_gift;

    private int m_is_self;

    private UIPlayTween m_play_tween;

    private InstantianObjList m_reward_list_panel_inst = new InstantianObjList(); //列表实例化

    private List<Reward> m_reward_list = new List<Reward>(); //发放的奖品列表

    /// <summary>
    /// Rows shown at once before the list stops growing taller; view_init lowers it to 4 on iPad.
    /// </summary>
    private int m_max_reward_show_num = 6; //同屏最大显示数量
    // 奖品高度

    private Bounds m_item_bounds;
    private Transform m_reward_item;

    public GiftOpenSucView()
    {
    }

    static string[] needAddWidgetObj = new string[]{"gift_page", 
        "window_top", "reward_list_panel", "reward_list_root",
        "m_bottom_right", "m_top_left"
    };

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;
        
        if (Util.IsIpad())
        {            
            m_max_reward_show_num = 4;
        }

        m_reward_list_panel_inst.Init(m_ui_container["reward_list_panel"].transform, m_ui_container["reward_list_root"].transform, null, height: 0f, weight: 0f, line_num: 1, cur_direction: InstantianObjList.ScrollDirection.Vertical, force_bounds: false);
        // The row height comes from the first child of the list root. With no child, m_item_bounds
        // keeps its default zero size and every list length works out to 0.
        if (m_ui_container["reward_list_root"].transform.childCount > 0)
        {
            Transform child = m_ui_container["reward_list_root"].transform.GetChild(0);
            m_item_bounds = NGUIMath.CalculateRelativeWidgetBounds(child, true);
        }

        m_reward_list_panel_inst.SetDynamic(SetRewardItem);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_ui_container["pop_window_frame"]["background"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_BG, 32);
        m_play_tween.Play(true);
        m_gift = (MailChat)hash_param["gift"];
        m_is_self = (int)hash_param["is_self"];
        // Only an is_collect of 1 sets the collected flag, and nothing here clears it.
        if (hash_param.Contains("is_collect") && (int)hash_param["is_collect"] == 1) {
            m_gift.m_is_gift_collect = true;
        }
        SetGiftInfo();
        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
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

    private void SetGiftInfo()
    {
        // m_from_icon must contain a '-'; the second '-'-separated part picks the hero icon, and
        // with no '-' index 1 throws.
        m_ui_container["window_top"]["player_icon"].icon = DataUtil.GetIconName(ICON_TYPE.HERO_MAIN, m_gift.m_from_icon.Split('-')[1]);
        m_ui_container["window_top"]["wishes_lb"].text = m_gift.m_content;
        m_ui_container["pop_window_frame"]["ado_top_icon"].icon = GiftModel.GetGiftWinAdoUI(m_gift.m_gift_id, 1);
        m_ui_container["pop_window_frame"]["ado_bottom_icon"].icon = GiftModel.GetGiftWinAdoUI(m_gift.m_gift_id, 2);
        m_reward_list = m_gift.m_reward_list;        
        int count = m_reward_list.Count;       
        // The reward count is given as the list's max index; SetRewardItem fills rows as they are
        // needed.
        m_reward_list_panel_inst.SetDyItemSize();
        m_reward_list_panel_inst.SetLayerMaxIdx(count);
        // Label 66003 is shown while the gift is not collected and 66002 once it is.
        m_ui_container["window_bottom"]["receive_lb"].text = !m_gift.m_is_gift_collect ? DocmData.GetLabel(66003) : DocmData.GetLabel(66002);
    }
   
    // 设置窗口的大小
    private void ChangeViewPort(int count)
    {
        Transform m_b = m_ui_container["m_bottom_right"].transform;
        Transform m_top = m_ui_container["m_top_left"].transform;

        // Half the list length places the two markers evenly about zero, both shifted down by 12.
        // Example: a row height of 100 and 3 rewards give 300, so the top marker goes to y 138 and
        // the bottom to y -162.
        float length = GetListItemLength(count) / 2; 
        m_top.localPosition = new Vector3(m_top.localPosition.x, length-12f, 0);
        m_b.localPosition = new Vector3(m_b.localPosition.x, -(length)-12f, 0);
        m_reward_list_panel_inst.ChangeCameraViewPort(m_top, m_b);
    }

    private float GetListItemLength(int count)
    {
        var item_height = this.m_item_bounds.size.y;
        float length;      
        // Below the cap the list is exactly count rows tall; at or above it, the height is the cap
        // plus half a row. Example: a cap of 6, a row height of 100 and 10 rewards give 650.
        if (count < m_max_reward_show_num)
        {
            length = count * item_height;
        }
        else
        {
            length = m_max_reward_show_num * item_height + item_height/2;
        }
        return length;
    }

    private void CalTransPos(int count)
    { 
        Vector3 _parent_pos = m_reward_list_panel_inst.GetParentPos();
        float center_y = _parent_pos.y;
        //顶部的挪动中心
        {
            Bounds bounds1 = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container["window_top"].transform);
            // Puts the bottom edge of window_top 10 units above the list parent's y, because
            // position plus bounds center minus extents equals center_y plus 10.
            m_ui_container["window_top"].transform.localPosition = new Vector3(0, center_y - bounds1.center.y + bounds1.extents.y+10f);
        }
        //文本框的挪动中心
        center_y -= GetListItemLength(count);
        Bounds bounds2 = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container["window_bottom"].transform);
        // Puts the top edge of window_bottom at the list's lower end, one list length below the
        // parent's y.
        m_ui_container["window_bottom"].transform.localPosition = new Vector3(0, center_y - bounds2.center.y - bounds2.extents.y);
    }

    //重新设置背景文本大小      
    private void ResizeBg()
    {
        // The frame and the list panel are hidden while gift_page is measured, so the bounds cover
        // only the rest of the content, and are then shown again.
        m_ui_container["pop_window_frame"].active = false;
        m_ui_container["reward_list_panel"].selfActive = false;
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container["gift_page"].transform);
        m_ui_container["reward_list_panel"].selfActive = true;
        m_ui_container["pop_window_frame"].active = true;
        Vector2 tex_size = m_ui_container["pop_window_frame"]["background"].tex_size;
        Vector3 bounds_size = bounds.size;
        // The background height is the measured height plus 76, and it is centered on the measured
        // bounds.
        tex_size.y = bounds_size.y + 76;
        m_ui_container["pop_window_frame"]["background"].tex_size = tex_size;
        m_ui_container["pop_window_frame"]["background"].transform.localPosition = new Vector3(0, bounds.center.y, 0);
    }

    void SetRewardItem(Transform trans, int index)
    {
        // The index comes from the list and stays below m_reward_list.Count, the limit set by
        // SetLayerMaxIdx.
        Reward reward = m_reward_list[index];
        m_ui_container[trans]["iap_onsale_name_desc"].text = reward.m_name;
        m_ui_container[trans]["iap_onsale_cost_desc"].text = "*" + Util.LongValueToCommaString(reward.m_num);
        RewardUtil.SetReward(m_ui_container[trans]["iap_onsale_icon"].transform, reward, true, false);
    }
}
