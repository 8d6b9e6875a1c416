/*
 * Draws the hero energy window: a progress bar of current against max energy with a countdown to
 * the next recovery, and a scrolling list of energy items whose rows are filled on demand by
 * SetExpItemValue. Owned items show the use state; the others show the buy state with the current
 * price. While a use or buy request is in flight, every RestoreGrayColor in the window is grayed
 * and the pressed button is replaced by a loading icon kept in m_load_list by button type.
 * view_reset_btn undoes this when the request for that type finishes. A repeating UpdateEnergy
 * call keeps the bar and countdown current while the window is shown.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class HeroAddEnergyView : WindowBaseView 
{
    private UIPlayTween m_play_tween;
    private BUTTON_TYPE m_cur_btn_type;
    private InstantianObjList m_exp_item_list = new InstantianObjList();
    /// <summary>
    /// Loading icons keyed by button type. SetBtnGrayRequest cleans the entry for a type before
    /// adding, because Dictionary.Add throws on a key already present.
    /// </summary>
    private Dictionary<BUTTON_TYPE, GameObject> m_load_list = new Dictionary<BUTTON_TYPE, GameObject>();
    /// <summary>
    /// Items currently listed. The list is replaced on every open and read by index in
    /// SetExpItemValue.
    /// </summary>
    private List<Item> m_item_list = new List<Item>();

    public override void view_init(Hashtable map)
    {
        m_ui_container.Prepare(new string[] 
        {
            "energy_progress_info",

           	"hero_buy_energy_list_panel", 
           	"hero_buy_energy_list_root", 

            "progress_bar",
        });

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        //btn
        m_exp_item_list.Init(
            m_ui_container["hero_buy_energy_list_panel"].transform, 
            m_ui_container["hero_buy_energy_list_root"].transform, 
            null,
            170.0f);
        // Each row is filled through SetExpItemValue, which receives the row transform and its
        // index into m_item_list.
        m_exp_item_list.SetDynamic(SetExpItemValue);
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        m_cur_btn_type = BUTTON_TYPE.HERO_ADD_ENERGY;

        NetParamCtlModel.CleanLoadAnim(m_load_list, BUTTON_TYPE.NONE);

        //slide 
        m_item_list = (List<Item>)hash_param["item_list"];

        // Defaults to true so a fresh open repositions the list. The controller passes false after
        // a use or purchase so the scroll position stays.
        bool re_pos = true;
        if (hash_param.ContainsKey("re_pos")) {
            re_pos = (bool)hash_param["re_pos"];
        }

        // progress bar
        int max_energy = UserData.GetHeroMaxEnergy();
        int cur_energy = UserData.GetHeroEnergy();
        // Energy is clamped to the max so neither the label nor the bar goes past full. For
        // example, 120 of 100 shows 100/100 with progress 1.0.
        cur_energy = cur_energy <= max_energy ? cur_energy : max_energy;
        float progress = (float)cur_energy / (float)max_energy;

        m_ui_container["progress_bar"]["energy_lb"].text = DocmData.GetEscLabel(8, Util.LongValueToCommaString(cur_energy) + "&" + Util.LongValueToCommaString(max_energy));
        m_ui_container["progress_bar"].sliderValue = progress;

        //heroEnergy icon name
        m_ui_container["energy_progress_info"]["icon1"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, (int)ITEM_ID.ENERGY);
        m_ui_container["energy_progress_info"]["icon1"].MakePixelPerfect();

        // Stops any timer left from a previous open so that repeated opens do not stack repeating
        // calls.
        CancelInvoke("UpdateEnergy");
        //recovery time
        long recover_time = UserData.GetEnergyRecoveryTime() < TimerManager.GameTime() ? 0 : UserData.GetEnergyRecoveryTime() - TimerManager.GameTime();
        // Full energy hides the countdown and centers the energy label. A pending recovery shows
        // the countdown, moves the label to the left anchor and starts UpdateEnergy every second.
        // In any other case only the countdown is hidden.
        if (cur_energy == max_energy) {
            m_ui_container["progress_bar"]["time_lb"].active = false;
            Vector3 old_pos = m_ui_container["progress_bar"]["energy_lb"].transform.localPosition;
            m_ui_container["progress_bar"]["energy_lb"].transform.localPosition = new Vector3(m_ui_container["progress_bar"]["progress_center"].transform.localPosition.x, old_pos.y, old_pos.z);
        } else if (recover_time > 0) {
            m_ui_container["progress_bar"]["time_lb"].text = Util.SecToDHMS(recover_time);
            InvokeRepeating("UpdateEnergy", 0.1f, 1.0f);
            Vector3 old_pos = m_ui_container["progress_bar"]["energy_lb"].transform.localPosition;
            m_ui_container["progress_bar"]["energy_lb"].transform.localPosition = new Vector3(m_ui_container["progress_bar"]["progress_left"].transform.localPosition.x, old_pos.y, old_pos.z);

        } else {
            m_ui_container["progress_bar"]["time_lb"].active = false;
        }

        // Sets the row count that drives the SetExpItemValue calls; re_pos decides whether the
        // list repositions.
        m_exp_item_list.SetLayerMaxIdx(m_item_list.Count, re_pos, false);

        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        if (m_play_tween != null) {
            m_play_tween.Play(false);
        } else {
            m_ui_container[m_trans].active = false;
        }
        yield break;
    }

    /// <summary>
    /// Rendered from the controller's action_use_btn. The map carries the pressed button, which is
    /// swapped for a loading icon.
    /// </summary>
    private void view_use_btn(Hashtable map)
    {
        SetBtnGrayRequest(map);
    }

    private void view_buy_use_btn_callback(Hashtable map)
    {
        SetBtnGrayRequest(map);
    }

    private void SetExpItemValue(Transform trans, int idx)
    {
        // Indices past the end of the current item list leave the row untouched.
        if (idx >= m_item_list.Count ) {
            return;
        }

        // Prefixes the row name with the item id. The controller's use and buy handlers parse it
        // back from this name.
        trans.name = Util.AddParam(m_item_list[idx].m_id) + trans.name;

        //name
        if (Const.IS_RELEASE) {
            m_ui_container[trans]["item_name"].text = m_item_list[idx].m_name;
        } else {
            m_ui_container[trans]["item_name"].text = m_item_list[idx].m_id + "-" + m_item_list[idx].m_name;
        }

        //icon
        m_ui_container[trans]["item_icon"].icon = m_item_list[idx].m_icon_name;

        //desc
        m_ui_container[trans]["item_desc"].text = m_item_list[idx].m_desc;

        //own
        m_ui_container[trans]["own_lb"].text = DocmData.GetEscLabel(38, Util.LongValueToCommaString(m_item_list[idx].m_own));

        // Owned items show the use state. With none owned, the buy state is shown with the current
        // gem price.
        if (m_item_list[idx].m_own > 0) {
            m_ui_container[trans]["have_item_status"].active = true;
            m_ui_container[trans]["buy_item_status"].active = false;
        } else {
            m_ui_container[trans]["have_item_status"].active = false;
            m_ui_container[trans]["buy_item_status"].active = true;
            //price
            m_ui_container[trans]["buy_item_status"]["gem_num_desc"].text = Util.LongValueToCommaString(ItemModel.GetItemNowPrice(m_item_list[idx].m_id));
        }

        // Row buttons follow the request state, so rows drawn while a request is pending come up
        // gray.
        RestoreGrayColor[] grays = trans.GetComponentsInChildren<RestoreGrayColor>();
        SetGrayBtn(grays);
    }

    private void UpdateEnergy()
    {
        // The timer stops itself once the window container is inactive.
        if (!m_ui_container[m_trans].active) {
            CancelInvoke("UpdateEnergy");
            return;
        }

        int max_energy = UserData.GetHeroMaxEnergy();
        int cur_energy = UserData.GetHeroEnergy();

        cur_energy = cur_energy <= max_energy ? cur_energy : max_energy;
        float progress = (float)cur_energy / (float)max_energy;

        m_ui_container["progress_bar"]["energy_lb"].text = DocmData.GetEscLabel(8, Util.LongValueToCommaString(cur_energy) + "&" + Util.LongValueToCommaString(max_energy));
        m_ui_container["progress_bar"].sliderValue = progress;

        long recover_time = UserData.GetEnergyRecoveryTime() < TimerManager.GameTime() ? 0 : UserData.GetEnergyRecoveryTime() - TimerManager.GameTime();
        // Same three cases as in view_open, except that the countdown is shown again when recovery
        // is pending and the label is not moved. Reaching full energy ends the timer.
        if (cur_energy == max_energy) {
            CancelInvoke("UpdateEnergy");
            m_ui_container["progress_bar"]["time_lb"].active = false;
        } else if (recover_time > 0) {
            m_ui_container["progress_bar"]["time_lb"].active = true;
            m_ui_container["progress_bar"]["time_lb"].text = Util.SecToDHMS(recover_time);
        } else {
            m_ui_container["progress_bar"]["time_lb"].active = false;
        }
    }

    private void SetGrayBtn(RestoreGrayColor[] grays)
    {
        // Buttons are gray while a request of the current button type is waiting and restored
        // otherwise.
        if (NetParamCtlModel.IsWaitingForReq(m_cur_btn_type)) {
            foreach (RestoreGrayColor gray in grays) {
                gray.SetGray();
            }
        } else {
            foreach (RestoreGrayColor gray in grays) {
                gray.Reset();
            }
        }
    }

    IEnumerator view_reset_btn(Hashtable map)
    {
        SeqType type = (SeqType)map["type"];

        // Only a reset for this window's button type restores colors and shows the hidden button
        // again. The loading icon for the reset's type is cleaned in every case.
        if (m_cur_btn_type == type.m_type) {
            RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
            foreach (RestoreGrayColor gray in grays) {
                gray.Reset();
            }
            if (type.m_btn != null) {
                m_ui_container[type.m_btn].active = true;
            }
        }
        NetParamCtlModel.CleanLoadAnim(m_load_list, type.m_type);
        yield break;
    }

    private void SetBtnGrayRequest(Hashtable map)
    {
        Transform btn = (Transform)map["button"];

        RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
        foreach (RestoreGrayColor gray in grays) {
            gray.SetGray();
        }

        // The button's bounds are measured before it is hidden so the loading icon can take its
        // position and size.
        Bounds width = NGUIMath.CalculateRelativeWidgetBounds(btn);
        m_ui_container[btn].active = false;

        GameObject load_icon = UiUtil.LoadWeadLoad(
            m_ui_container[btn].parent,
            btn.localPosition,
            width);

        // Any earlier icon for this type is cleaned first, since Dictionary.Add throws on a key
        // already present.
        NetParamCtlModel.CleanLoadAnim(m_load_list, m_cur_btn_type);
        m_load_list.Add(m_cur_btn_type, load_icon);
    }
}
