/*
 * Displays the dragon experience window: a level label, an experience counter with a progress bar,
 * and a scrolling list of experience items whose rows SetExpItemValue fills on demand. Buttons are
 * grayed while a request of this window's button type is pending. Sending a request hides the
 * pressed button and puts a loading effect at its bounds, tracked in m_load_list by button type. A
 * matching reset message restores the buttons and removes that effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DragonAddExpView : WindowBaseView
{
    private UIPlayTween m_play_tween;
    private List<Item> m_item_list;
    private BUTTON_TYPE m_cur_btn_type;

    private TabGroup m_page_tab_root = new TabGroup();

    /// <summary>
    /// Widget names resolved in view_init; the list panel and list root must exist for the list
    /// setup.
    /// </summary>
    private static string[] needAddWidgetObj = new string[]{ "hero_buy_experience_page", 
                "level_progress_info", "hero_buy_experience_list_panel", "hero_buy_experience_list_root"};

    private InstantianObjList m_exp_item_list = new InstantianObjList();
    /// <summary>
    /// One loading effect per button type, because Dictionary.Add throws on a duplicate key.
    /// </summary>
    private Dictionary<BUTTON_TYPE, GameObject> m_load_list = new Dictionary<BUTTON_TYPE, GameObject>();

    public DragonAddExpView()
    {
    }

    //Public Functions

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_page_tab_root.AddTab(m_ui_container["hero_buy_experience_page"].transform);
        m_exp_item_list.Init(m_ui_container["hero_buy_experience_list_panel"].transform, 
            m_ui_container["hero_buy_experience_list_root"].transform,
            null, 170f, 0f);
        // Rows are filled on demand by SetExpItemValue.
        m_exp_item_list.SetDynamic(SetExpItemValue);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);
        m_cur_btn_type = BUTTON_TYPE.DRAGON_ADD_EXP;

        NetParamCtlModel.CleanLoadAnim(m_load_list, BUTTON_TYPE.NONE);

        m_page_tab_root.SetTab(m_ui_container["hero_buy_experience_page"].transform);

        m_item_list = (List<Item>)hash_param["item_list"];
        bool re_pos = true;
        if (hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }

        DragonDetail hero_detail = (DragonDetail)hash_param["hero_detail"];
        // Top-level dragons get the list hidden and no progress update.
        if (hero_detail.m_level >= hero_detail.m_top_level)
        {
            m_ui_container["hero_buy_experience_list_panel"].active = false;
            yield break;
        }
        if (hero_detail.m_level < hero_detail.m_top_level)
        {
            m_ui_container["hero_buy_experience_list_panel"].active = true;
            m_ui_container["level_progress_info"]["level_lb"].text = DocmData.GetEscLabel(6, hero_detail.m_level.ToString());
            // The bar fraction is current over next-level experience; for example, 1,200 of 3,000
            // gives 0.4, and a next-level value of 0 fills the bar instead of dividing by zero.
            m_ui_container["level_progress_info"]["progress_bar"]["count_desc"].text = DocmData.GetEscLabel(8,
                    Util.LongValueToCommaString(hero_detail.m_cur_level_exp) + "&" + Util.LongValueToCommaString(hero_detail.m_next_level_exp));
            if (hero_detail.m_next_level_exp == 0)
                m_ui_container["level_progress_info"]["progress_bar"].sliderValue = 1;
            else
                m_ui_container["level_progress_info"]["progress_bar"].sliderValue = (float)hero_detail.m_cur_level_exp / (float)hero_detail.m_next_level_exp;
        }

        // Sets the list length to the item count and passes re_pos through.
        m_exp_item_list.SetLayerMaxIdx(m_item_list.Count, re_pos);

        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        //prevent from click
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null)
        {
            max_box_collider.enabled = true;
        }
        if (m_play_tween != null)
            m_play_tween.Play(false);
        else
            m_ui_container[m_trans].active = false;
        CancelInvoke();
        yield break;
    }

    void SetExpItemValue(Transform trans, int idx)
    {
        // Guards against rows asked for past the end of the item list.
        if (idx >= m_item_list.Count)
            return;

        // The id prefixed here is what the controller parses back from the button's
        // great-grandparent name.
        trans.name = Util.AddParam(m_item_list[idx].m_id) + trans.name;
        m_ui_container[trans]["item_name"].text = m_item_list[idx].m_name;
        m_ui_container[trans]["item_icon"].icon = m_item_list[idx].m_icon_name;
        m_ui_container[trans]["item_desc"].text = m_item_list[idx].m_desc;
        m_ui_container[trans]["own_lb"].text = DocmData.GetEscLabel(38, Util.LongValueToCommaString(m_item_list[idx].m_own));
        // Owned items show the use state; otherwise the buy state is shown with the current price.
        if (m_item_list[idx].m_own > 0)
        {
            m_ui_container[trans]["have_item_status"].active = true;
            m_ui_container[trans]["buy_item_status"].active = false;
        }
        else
        {
            m_ui_container[trans]["have_item_status"].active = false;
            m_ui_container[trans]["buy_item_status"].active = true;
            m_ui_container[trans]["buy_item_status"]["need_lb"].text = Util.LongValueToCommaString(ItemModel.GetItemNowPrice(m_item_list[idx].m_id));
        }
        // Gives each newly filled row the pending-request gray state, so it matches the buttons
        // already on screen.
        RestoreGrayColor[] rgcs = trans.GetComponentsInChildren<RestoreGrayColor>();
        SetGrayBtn(rgcs);
    }

    //Private Functions
    private void view_use_btn(Hashtable map)
    {
       
            // The use render and the buy-use callback render lock the buttons in the same way.
            p_set_res_btn_action_locked(map);
      
    }

    private void view_buy_use_btn_callback(Hashtable map)
    {
        p_set_res_btn_action_locked(map);
    }

    private void SetGrayBtn(RestoreGrayColor[] grays)
    {
        if (NetParamCtlModel.IsWaitingForReq(m_cur_btn_type))
        {
            foreach (RestoreGrayColor item in grays)
            {
                item.SetGray();
            }
        }
        else
        {
            foreach (RestoreGrayColor item in grays)
            {
                item.Reset();
            }
        }
    }

    private IEnumerator view_reset_btn(Hashtable map)
    {
        SeqType type = (SeqType)map["type"];
        // Only a reset for this window's button type restores the gray buttons and shows the
        // hidden button again; loading effects for the reported type are cleaned either way.
        if (m_cur_btn_type == type.m_type)
        {
            RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>(true);
            foreach (RestoreGrayColor rgc in grays)
            {
                rgc.Reset();
            }
            if (type.m_btn != null)
            {
                m_ui_container[type.m_btn].active = true;
            }
        }
        NetParamCtlModel.CleanLoadAnim(m_load_list, type.m_type);
        yield break;
    }

    /// <summary>
    /// Grays every button, including inactive ones, then hides the pressed button. The button's
    /// widget bounds are measured before it is hidden, and a loading effect is placed at that spot
    /// under its parent.
    /// </summary>
    private void p_set_res_btn_action_locked(Hashtable map)
    {
        Transform btn = (Transform)map["button"];
        RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>(true);
        foreach (RestoreGrayColor rgc in grays)
        {
            rgc.SetGray();
        }
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(btn);
            m_ui_container[btn].active = false;
            {
                GameObject effect_go = UiUtil.LoadWeadLoad(m_ui_container[btn].parent, btn.localPosition, b);
                // Clears any earlier effect of this type before Add, which throws if the key is
                // still present.
                NetParamCtlModel.CleanLoadAnim(m_load_list, m_cur_btn_type);
                m_load_list.Add(m_cur_btn_type, effect_go);
            }
        }

    }
}
