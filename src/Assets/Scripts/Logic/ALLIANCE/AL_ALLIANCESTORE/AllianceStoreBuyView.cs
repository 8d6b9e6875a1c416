/*
 * Renders the alliance store buy popup with two tab pages, manage and member, chosen by
 * page_state. Each page shows the item and pairs a slider with a numeric input. The page-specific
 * callbacks compute the largest affordable count from current loyalty and item price, capped at
 * max_buy_num. The shared SliderCallBack and InputCallBack then keep slider, input and total cost
 * in step. view_init must run before view_open, because it prepares the widgets and registers the
 * tabs that SetTab switches between.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AllianceStoreBuyView : WindowBaseView
{
    /// <summary>
    /// Hard cap on a single purchase, whatever the loyalty or supply.
    /// </summary>
    const int max_buy_num = 999;

    private UIPlayTween m_play_tween;
    private AllianceDetail m_self_al;
    private AllianceStoreItem m_asi;
    private PlayerDetail m_pd;
    /// <summary>
    /// Widget names passed to Prepare so they can later be looked up by name on m_ui_container.
    /// </summary>
    static string[] needAddWidgetObj = {
                                        "manage_item_info",
                                        "member_item_info",
                                        "manange_page",
                                        "member_page",
                                        "slider_bar",
                                        "short_input"
                                    };

    TabGroup m_alliance_store_buy_window_tab_group = new TabGroup();

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);
        // The tween plays forward on open and backward on close, with the window root as its
        // target.
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;
        m_alliance_store_buy_window_tab_group.AddTab(m_ui_container["manange_page"].transform);
        m_alliance_store_buy_window_tab_group.AddTab(m_ui_container["member_page"].transform);

    }

    public override IEnumerator view_open(Hashtable hash_param)
	{
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        // The manage callbacks read alliance loyalty from this field, so it must be set before the
        // slider or input can fire.
        m_self_al = AllianceModel.GetSelfAlliance();

       int page_state = (int)hash_param["page_state"];

        switch (page_state)
        {
            case 0:
                SetManangePage(hash_param);
                break;
            case 1:
                SetMemberPage(hash_param);
                break;
        }
        yield break;
    }

    public override IEnumerator view_close( Hashtable hash_param )
	{
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if ( max_box_collider != null ){
            max_box_collider.enabled = true;
        }

        // Without a tween the window is hidden directly. With one, the reverse play is used
        // instead.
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

    void SetManangePage(Hashtable hash_param)
    {
        m_asi = (AllianceStoreItem)hash_param["asi"];

        m_alliance_store_buy_window_tab_group.SetTab("manange_page");
        m_ui_container["manange_page"]["pop_window_frame"]["window_title_desc"].text = m_asi.m_name;
        m_ui_container["manange_page"]["info_root"]["item_desc"].text = m_asi.m_desc;
        m_ui_container["manange_page"]["info_root"]["al_own_desc"].text = DocmData.GetEscLabel(DocmConst.S_LOC_ID_28304, m_asi.m_total_supply.ToString());
        m_ui_container["manange_page"]["info_root"]["item_icon"].icon = m_asi.m_icon_name;

        // Callbacks are detached while the slider and input are reset, and reattached afterward,
        // so the resets are not handled as user changes.
        m_ui_container["manange_page"]["info_root"]["slider_bar"].sliderCallBack = null;
        m_ui_container["manange_page"]["info_root"]["short_input"].inputCallBack = null;

        m_ui_container["manange_page"]["info_root"]["slider_bar"].sliderValue = 0.0f;

        m_ui_container["manange_page"]["short_input"].input.value = "1";

        m_ui_container["manange_page"]["info_root"]["slider_bar"].sliderCallBack = ManageSliderCallBack;
        m_ui_container["manange_page"]["info_root"]["short_input"].inputCallBack = ManageInputCallBack;

        m_ui_container["manage_item_info"]["fund_desc"].text = Util.LongValueToCommaString(m_asi.m_price);
        m_ui_container["manage_item_info"]["fund_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, 2);
        DataUtil.SetBtnInnerInfo(m_ui_container["manage_item_info"].transform);
       

        m_ui_container["manange_page"]["info_root"]["mark_desc"].text = m_asi.m_star_num.ToString();
    }

    void SetMemberPage(Hashtable hash_param)
    {
        m_asi = (AllianceStoreItem)hash_param["asi"];
        m_pd = PlayerModel.GetSelfPlayerDetail();

        m_alliance_store_buy_window_tab_group.SetTab("member_page");
        m_ui_container["member_page"]["pop_window_frame"]["window_title_desc"].text = m_asi.m_name;
        m_ui_container["member_page"]["info_root"]["item_desc"].text = m_asi.m_desc;

        // Only limited items show the remaining supply. Only they are clamped to it in the member
        // callbacks.
        if (m_asi.m_is_limit)
        {
            m_ui_container["member_page"]["info_root"]["al_own_desc"].active = true;
            m_ui_container["member_page"]["info_root"]["al_own_desc"].text = DocmData.GetEscLabel(DocmConst.S_LOC_ID_28304, m_asi.m_total_supply.ToString());
        }
        else
        {
            m_ui_container["member_page"]["info_root"]["al_own_desc"].active = false;
        }
        
        m_ui_container["member_page"]["info_root"]["item_icon"].icon = m_asi.m_icon_name;

        m_ui_container["member_page"]["info_root"]["slider_bar"].sliderCallBack = null;
        m_ui_container["member_page"]["info_root"]["short_input"].inputCallBack = null;

        m_ui_container["member_page"]["info_root"]["slider_bar"].sliderValue = 0.0f;

        m_ui_container["member_page"]["short_input"].input.value = "1";

        m_ui_container["member_page"]["info_root"]["slider_bar"].sliderCallBack = MemberSliderCallBack;
        m_ui_container["member_page"]["info_root"]["short_input"].inputCallBack = MemberInputCallBack;

        m_ui_container["member_item_info"]["fund_desc"].text = Util.LongValueToCommaString(m_asi.m_price);
        m_ui_container["member_item_info"]["fund_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_ICON, 9);
        DataUtil.SetBtnInnerInfo(m_ui_container["member_item_info"].transform);
        
    }

    void ManageInputCallBack()
    {
        // Largest count the alliance's loyalty pays for. For example, loyalty 2500 at price 300
        // gives 8, while 500,000 at price 100 gives 5000, which is cut to 999.
        int num =(int)(m_self_al.m_cur_loyalty / m_asi.m_price);

        int max = num<= max_buy_num? num : max_buy_num;
        InputCallBack(m_ui_container["manange_page"], max);
    }

    void ManageSliderCallBack()
    {
        int num = (int)(m_self_al.m_cur_loyalty / m_asi.m_price);

        int max = num <= max_buy_num ? num : max_buy_num;
        SliderCallBack(m_ui_container["manange_page"], max);
    }

    void MemberInputCallBack()
    {
        // Member counts use the player's own loyalty, and limited items are also capped by total
        // supply. For example, loyalty 1000, price 50 and supply 12 give 20, then 12.
        int num = m_pd.m_cur_loyalty / m_asi.m_price;
        if (m_asi.m_is_limit)
            num = Mathf.Min(num, m_asi.m_total_supply);

        int max = (num <= max_buy_num) ? num : max_buy_num;
        InputCallBack(m_ui_container["member_page"], max);
    }

    void MemberSliderCallBack()
    {
        int num = m_pd.m_cur_loyalty / m_asi.m_price;
        if (m_asi.m_is_limit)
            num = Mathf.Min(num, m_asi.m_total_supply);

        int max = (num <= max_buy_num) ? num : max_buy_num;
        SliderCallBack(m_ui_container["member_page"], max);
    }

    void SliderCallBack(UITransform parent, int max)
    {

        float sli = parent["info_root"]["slider_bar"].sliderValue;
        // Maps slider 0..1 to counts 1..max. For example, max 10 with slider 0.5 gives
        // RoundToInt(4.5)+1 = 5, since halves round to even, and slider 1 gives 10. The clamp
        // below covers max 0, where slider 1 would give 0.
        int count = Mathf.RoundToInt((max - 1) * sli) + 1;

        if (count < 1)
        {
            count = 1;
        }

        if (count <= max_buy_num)
        {
            parent["info_root"]["short_input"].input.value = Util.LongValueToCommaString(count);
            // Cost is computed as long, so count times price cannot overflow int. For example, 999
            // × 5,000,000 still fits.
            parent["info_root"]["fund_desc"].text = Util.LongValueToCommaString(count * (long)m_asi.m_price);
        }
        else
        {
            count = max_buy_num;
            parent["info_root"]["short_input"].input.value = Util.LongValueToCommaString(count);
            parent["info_root"]["fund_desc"].text = Util.LongValueToCommaString(count * (long)m_asi.m_price);
        }
    }

    void InputCallBack(UITransform parent,int max)
    {


        // The typed text has its comma formatting removed through CommaStringToLongValue and is
        // then clamped to 1..max.
        string inputValue = parent["info_root"]["short_input"].text;

        inputValue = Util.CommaStringToLongValue(inputValue).ToString();

        int count = 0;

        if (string.IsNullOrEmpty(inputValue))
        {
            inputValue = "1";
        }

        int.TryParse(inputValue, out count);

        // An unparsable entry leaves count at 0, which the clamp raises to 1.
        count = Mathf.Clamp(count, 1, max);

        float sli = 0;

        int buycount = count <= max_buy_num ? count : max_buy_num; 

        // Inverse of the slider mapping. For example, count 5 with max 10 gives (5-1)/9 ≈ 0.444.
        // With max 1 or less the slider stays at 0, which avoids dividing by zero.
        if (max > 1)
        {
            sli = (buycount - 1) / ((float)max - 1);
        }

        parent["info_root"]["slider_bar"].sliderValue = sli;

        // The input is rewritten with the clamped, comma-formatted count, so the field shows the
        // quantity whose cost is displayed.
        parent["info_root"]["short_input"].input.value = Util.LongValueToCommaString(buycount);
        parent["info_root"]["fund_desc"].text = Util.LongValueToCommaString(buycount * (long)m_asi.m_price);
    }

}
