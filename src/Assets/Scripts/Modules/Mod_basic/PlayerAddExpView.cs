/*
 * Shows the player's level, an experience progress bar and a scrolling list of experience items,
 * each row either offering to use owned items or showing the price to buy and use. Rows are filled
 * by SetExpItemValue through InstantianObjList, and each row's name gets the item id prefixed so
 * the controller can read it back. Using an item or confirming a purchase greys every button and
 * swaps the pressed one for a loading animation kept in m_load_list under the current button type.
 * view_reset_btn undoes this when the matching request type reports back.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

#region include namesapce
#endregion

/// <summary>
/// 規則：private函數在前、public函數在後、View_target在最後
/// </summary>
public class PlayerAddExpView : WindowBaseView
{
    private UIPlayTween m_play_tween;

    TabGroup m_page_tab_root = new TabGroup();

    private static string[] needAddWidgetObj = { "hero_buy_experience_page", 
                                                   "level_progress_info", 
                                                   "hero_buy_experience_list_panel", 
                                                   "hero_buy_experience_list_root"
                                               };

    InstantianObjList m_exp_item_list = new InstantianObjList();

    private List<Item> m_item_list;

    private BUTTON_TYPE m_cur_btn_type;

    /// <summary>
    /// Loading animations by button type; SetBtnGrayRequest removes the existing entry before
    /// adding, so Dictionary.Add never meets a duplicate key.
    /// </summary>
    private Dictionary<BUTTON_TYPE, GameObject> m_load_list = new Dictionary<BUTTON_TYPE, GameObject>();
    
    #region base
    //初成員始化資料（建構程序）
    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);

        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_page_tab_root.AddTab(m_ui_container["hero_buy_experience_page"].transform);
        
        m_exp_item_list.Init(
            m_ui_container["hero_buy_experience_list_panel"].transform,
            m_ui_container["hero_buy_experience_list_root"].transform,
            null,
            170, 0,
            1,
            InstantianObjList.ScrollDirection.Vertical);
        // Registers SetExpItemValue as the fill callback, called with a row transform and its list
        // index.
        m_exp_item_list.SetDynamic(SetExpItemValue);
    }

    //開啟(含預先處理)
    public override IEnumerator view_open(Hashtable hash_param)
    {
        // The base coroutine is started but not awaited, so the rest of this method does not wait
        // for it.
        StartCoroutine(base.view_open(hash_param));

        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        //開啟動畫
        m_play_tween.Play(true);

        m_cur_btn_type = BUTTON_TYPE.PLAYER_ADD_EXP;

        // Loading animations left from a previous opening are cleared before the list is shown
        // again.
        NetParamCtlModel.CleanLoadAnim(m_load_list, BUTTON_TYPE.NONE);

        m_page_tab_root.SetTab(m_ui_container["hero_buy_experience_page"].transform);

        //取得要顯示的道具列表
        m_item_list = (List<Item>)hash_param["item_list"];

        //是否要回列表頭部
        bool re_pos = true;
        // re_pos stays true unless the controller passed false, as it does when reopening after a
        // player update.
        if (hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }

        //玩家資訊
        PlayerDetail player_detail = (PlayerDetail)hash_param["player_detail"];

        //玩家已經滿等
        if (player_detail.m_level >= player_detail.m_top_level)
        {
            //不進行列表顯示
            m_ui_container["hero_buy_experience_list_panel"].active = false;
            // Returns before SetLayerMaxIdx, so at top level the list keeps its previous row count
            // and only its panel is hidden.
            yield break;
        }

        //玩家未滿等
        if (player_detail.m_level < player_detail.m_top_level)
        {
            m_ui_container["hero_buy_experience_list_panel"].active = true;

            m_ui_container["level_progress_info"]["level_lb"].text = DocmData.GetEscLabel(6, player_detail.m_level.ToString());
            // Label 8 receives both numbers joined by '&', e.g. 1,250 and 5,000 as "1,250&5,000".
            m_ui_container["level_progress_info"]["progress_bar"]["count_desc"].text = DocmData.GetEscLabel(8, Util.LongValueToCommaString(player_detail.m_cur_level_exp) + "&" + Util.LongValueToCommaString(player_detail.m_next_level_exp));
            // A zero next_level_exp would make the float division infinite or NaN, so the bar is
            // forced full instead.
            if (player_detail.m_next_level_exp == 0)
            {
                m_ui_container["level_progress_info"]["progress_bar"].sliderValue = 1;
            }
            else
            {
                // Casting to float avoids integer division: 250 of 1000 gives 0.25 rather than 0.
                m_ui_container["level_progress_info"]["progress_bar"].sliderValue = player_detail.m_cur_level_exp / (float)player_detail.m_next_level_exp;
            }
        }

        //設定列表筆數
        m_exp_item_list.SetLayerMaxIdx(m_item_list.Count, re_pos);

        yield break;
    }



    //結束(含預先處理)
    public override IEnumerator view_close(Hashtable hash_param)
    {
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null)
        {
            max_box_collider.enabled = true;
        }

        if (m_play_tween != null)
        {
            //關閉動畫
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }
        
        CancelInvoke();

        yield break;
    }
    #endregion
    #region Target
    private void SetExpItemValue(Transform trans, int idx)
    {
        // The list can ask for more rows than there are items; such rows are left untouched.
        if (idx >= m_item_list.Count)
        {
            return;
        }

        // The controller reads the first parameter of this name, three levels above the pressed
        // button, as the item id.
        trans.name = Util.AddParam(m_item_list[idx].m_id) + trans.name;

        m_ui_container[trans]["item_name"].text = m_item_list[idx].m_name;
        m_ui_container[trans]["item_icon"].icon = m_item_list[idx].m_icon_name;
        m_ui_container[trans]["item_desc"].text = m_item_list[idx].m_desc;

        //持有數量
        m_ui_container[trans]["own_lb"].text = DocmData.GetEscLabel(38, Util.LongValueToCommaString(m_item_list[idx].m_own));

        //持有道具數量不為0
        if (m_item_list[idx].m_own > 0)
        {
            // m_own above zero shows the use status; zero or less shows the buy status with the
            // current price from ItemModel.
            m_ui_container[trans]["have_item_status"].active = true;
            m_ui_container[trans]["buy_item_status"].active = false;
        }
        else
        {
            m_ui_container[trans]["have_item_status"].active = false;
            m_ui_container[trans]["buy_item_status"].active = true;

            //花費
            m_ui_container[trans]["buy_item_status"]["need_lb"].text = Util.LongValueToCommaString(ItemModel.GetItemNowPrice(m_item_list[idx].m_id));
        }

        // Each filled row takes the grey state of any pending PLAYER_ADD_EXP request, so scrolling
        // during a request does not bring back pressable buttons.
        RestoreGrayColor[] grays = trans.GetComponentsInChildren<RestoreGrayColor>();
        SetGrayBtn(grays);
    }

    private void view_use_btn(Hashtable map)
    {
        SetBtnGrayRequest(map);
    }

    private void view_buy_use_btn_callback(Hashtable map)
    {
        SetBtnGrayRequest(map);
    }

    void SetGrayBtn(RestoreGrayColor[] grays)
    {
        if (NetParamCtlModel.IsWaitingForReq(m_cur_btn_type))
        {
            foreach (RestoreGrayColor gray in grays)
            {
                gray.SetGray();
            }
        }
        else
        {
            foreach (RestoreGrayColor gray in grays)
            {
                gray.Reset();
            }
        }
    }

    /// <summary>
    /// Greys every button in the window, hides the pressed one and places a loading animation at
    /// its local position with its widget bounds.
    /// </summary>
    void SetBtnGrayRequest(Hashtable map)
    {
        Transform button = (Transform)map["button"];
        //灰掉所有按鈕
        RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
        foreach (RestoreGrayColor gray in grays)
        {
            gray.SetGray();
        }

        //把按鈕換成讀取動畫
        Bounds bnd = NGUIMath.CalculateRelativeWidgetBounds(button);
        m_ui_container[button].active = false;
        GameObject load_obj = UiUtil.LoadWeadLoad(m_ui_container[button].parent, button.localPosition, bnd);

        // The entry for m_cur_btn_type must be cleared first, because Dictionary.Add throws on a
        // key that is already present.
        NetParamCtlModel.CleanLoadAnim(m_load_list, m_cur_btn_type);
        m_load_list.Add(m_cur_btn_type, load_obj);
    }

    IEnumerator view_reset_btn(Hashtable map)
    {
        SeqType type = (SeqType)map["type"];

        // Only a reset for PLAYER_ADD_EXP restores colours and re-shows the hidden button, but the
        // loading animation for the reported type is always cleared.
        if (m_cur_btn_type == type.m_type)
        {
            RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
            foreach (RestoreGrayColor gray in grays)
            {
                gray.Reset();
            }
            if (type.m_btn != null)
            {
                m_ui_container[type.m_btn].active = true;
            }
        }
        NetParamCtlModel.CleanLoadAnim(m_load_list, type.m_type);
        yield break;
    }


    #endregion
}
