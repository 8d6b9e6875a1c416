/*
 * Renders the purchase success window. It shows a gem texture for the purchased gems and one row
 * per bonus reward, then resizes the background frame to fit the measured content. Init shifts the
 * window down, fixes the row cap and measures the row height from a template. SetIapInfo runs on
 * every open with the brief received under "ipb".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class IapPurchaseSuccessView : WindowBaseView
{
    private UIPlayTween m_play_tween = null;
    private IapPromoteBrief m_ipb;    
    private InstantianObjList m_reward_list_panel_inst = new InstantianObjList();
    private Bounds m_item_bounds = new Bounds();
    private Transform m_reward_item = null;
    
    /// <summary>
    /// Row cap for GetListItemLength: 6, or 4 on iPad.
    /// </summary>
    private int m_max_reward_show_num = 6;
    
    private static string[] needAddWidgetObj = new string[]{
        "iap_page",
        "window_top",
        "reward_list_panel",
        "reward_list_root",
        "m_bottom_right",
        "m_top_left"        
    };
    override public void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        if (Util.IsIpad())
        {
            m_max_reward_show_num = 4;
        }        
        // Set once at init: the window sits 70 units below its parent's origin.
        m_ui_container[m_trans].transform.localPosition = new Vector3(0, -70);
        m_reward_list_panel_inst.Init(m_ui_container["reward_list_panel"].transform, m_ui_container["reward_list_root"].transform, null, 0f, 0f, 1, InstantianObjList.ScrollDirection.Vertical, false);
        // Row height is measured from the first child under the root. With no child, the bounds
        // stay zero and list lengths come out as 0.
        if (m_ui_container["reward_list_root"].transform.childCount > 0)
        {
            var t = m_ui_container["reward_list_root"].transform.GetChild(0);
            m_item_bounds = NGUIMath.CalculateRelativeWidgetBounds(t, true);
        }
        m_reward_list_panel_inst.SetDynamic(SetRewardItem);
    }

    override public IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);
        m_ipb = (IapPromoteBrief)hash_param["ipb"];
        SetIapInfo();
        yield break;
    }
    override public IEnumerator view_close(Hashtable hash_param)
    {        
        if(m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {            
            m_ui_container[m_trans].active = false;
        }        
        yield break;
    }
        
    private void SetIapInfo()
    {
        m_ui_container["window_top"]["top_line_sp2"].icon = DataUtil.GetIconName(IconType.PublicUi, IconSmlType.IapEndLineIcon);
        // The gem texture depends on the gem count. MakePixelPerfect then resizes the widget to
        // the new texture.
        UiUtil.SetGemTexture(m_ui_container["gem_icon"].transform, m_ipb.m_get_gems);
        m_ui_container["gem_icon"].MakePixelPerfect();
        int count = m_ipb.m_bonus_list.Count;        
        m_reward_list_panel_inst.SetDyItemSize();
        m_reward_list_panel_inst.SetLayerMaxIdx(count, true, false);
        // ResizeBg runs after the list is sized, so the measured bounds include the new rows.
        ResizeBg();
    }

    private void ChangeViewPort(int count)
    {
        var bottom_right = m_ui_container["m_bottom_right"].transform;
        var up_left = m_ui_container["m_top_left"].transform;
        float height = GetListItemLength(count) / 2;
        up_left.localPosition = new Vector3(up_left.localPosition.x, height - 12f, 0);
        bottom_right.localPosition = new Vector3(bottom_right.localPosition.x, -height - 12f, 0);
        m_reward_list_panel_inst.ChangeCameraViewPort(up_left, bottom_right);
    }

    /// <summary>
    /// Fewer rows than the cap use their full height; otherwise the cap plus half a row. With a
    /// height of 50 and a cap of 6: 4 rows give 200, and 8 rows give 6*50+25 = 325. On iPad, 4 rows
    /// reach the cap of 4 and give 225.
    /// </summary>
    private float GetListItemLength(int count)
    {
        var item_height = m_item_bounds.size.y;
        float ret;
        if (count < m_max_reward_show_num)
        {
            ret = count * item_height;
        }
        else
        {
            //最高6行
            ret = m_max_reward_show_num * item_height + item_height / 2;
        }       
        return ret;
    }

    private void CalTransPos(int count)
    {
        //上边区域
        float upper = m_reward_list_panel_inst.GetParentPos().y;
        var up_bounds = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container["window_top"].transform);
        m_ui_container["window_top"].transform.localPosition = new Vector3(0, upper - up_bounds.center.y + up_bounds.extents.y + 10f);
        //下边
        upper -= GetListItemLength(count);
        var down_bounds = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container["window_bottom"].transform);
        m_ui_container["window_bottom"].transform.localPosition = new Vector3(0, upper - down_bounds.center.y - down_bounds.extents.y);
    }

    private void ResizeBg()
    {
        // The frame and list panel are hidden while iap_page is measured so its bounds exclude
        // them. Both are re-enabled right after.
        m_ui_container["pop_window_frame"].active = false;
        m_ui_container["reward_list_panel"].selfActive = false;
        var bounds = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container["iap_page"].transform);
        m_ui_container["reward_list_panel"].selfActive = true;
        m_ui_container["pop_window_frame"].active = true;
        Vector2 size = m_ui_container["pop_window_frame"]["frame_front_bg_root"].tex_size;
        Vector3 bounds_size = bounds.size;

        // Only the height changes: content height plus 76, so content 400 gives a 476-high frame.
        size.y = bounds_size.y + 76f;
        m_ui_container["pop_window_frame"]["frame_front_bg_root"].tex_size = size;

        // The frame is centred vertically on the measured content.
        m_ui_container["pop_window_frame"]["frame_front_bg_root"].transform.localPosition = new Vector3(0, bounds.center.y, 0);

        // The outer background is 20 wider and 2 taller than the frame, and sits 7 higher. For
        // example, a 600x476 frame gives 620x478.
        size += new Vector2(20f, 2f);
        m_ui_container["pop_window_frame"]["big_bg"].widget_size = size;
        m_ui_container["pop_window_frame"]["big_bg"].transform.localPosition = new Vector3(0, bounds.center.y + 7, 0);
        
    }
    private void SetRewardItem(Transform trans, int index)
    {
        Reward reward = m_ipb.m_bonus_list[index];
        m_ui_container[trans]["iap_onsale_name_desc"].text = reward.m_name;
        // The amount is shown with comma grouping through Util.LongValueToCommaString.
        m_ui_container[trans]["iap_onsale_cost_desc"].text = Util.LongValueToCommaString(reward.m_num);
        RewardUtil.SetReward(m_ui_container[trans]["iap_onsale_icon"].transform, reward, true, false, true);
    }
}
