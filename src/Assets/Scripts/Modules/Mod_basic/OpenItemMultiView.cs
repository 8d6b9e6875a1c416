/*
 * Drives a window with one tab page that shows a use limit and offers a single and a multi open
 * button. Opening plays the tween, fills the page from hash_param, then greys or restores every
 * RestoreGrayColor child according to whether a SHOP_CHEST_USE request is still pending. Pressing
 * either button greys all buttons and swaps the pressed one for a loading animation held in
 * m_load_anim. view_reset_btn restores them when the matching request type reports back, and each
 * new loading animation destroys the previous one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 規則：private函數在前、public函數在後、View_target在最後
/// </summary>
public class OpenItemMultiView : WindowBaseView
{

    /// <summary>
    /// Request type whose reset message restores the buttons; view_reset_btn ignores other types
    /// apart from removing the loading animation.
    /// </summary>
    private const BUTTON_TYPE m_cur_btn_type = BUTTON_TYPE.SHOP_CHEST_USE;

    private UIPlayTween m_play_tween;

    TabGroup m_open_item_multi_window_tab_group = new TabGroup();

    GameObject m_load_anim;

    private static string[] needAddWidgetObj = { 
                                                  "select_oneitem_page"
                                              };

    #region base
    //初成員始化資料（建構程序）
    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        m_open_item_multi_window_tab_group.AddTab(m_ui_container["select_oneitem_page"].transform);
    }

    //開啟(含預先處理)
    public override IEnumerator view_open(Hashtable hash_param)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        //開啟動畫
        m_play_tween.Play(true);
        
        // With page_state set to 0 here, the switch always selects the single-item page.
        int page_state = 0;

        switch (page_state)
        {
            case 0:
                SetSelectOneitemPage(hash_param);
                break;
        }
        
        // Removes any loading animation left from an earlier request before the grey state is
        // recomputed.
        CleanLoadAnim();
        RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
        // A window reopened while a request is still pending shows its buttons grey rather than
        // pressable.
        SetGrayBtn(grays);

        yield break;
    }

    /// <summary>
    /// Greys all given buttons while NetParamCtlModel reports a pending SHOP_CHEST_USE request,
    /// otherwise resets them to their normal colour.
    /// </summary>
    void SetGrayBtn(RestoreGrayColor[] grays)
    {
        if (NetParamCtlModel.IsWaitingForReq(BUTTON_TYPE.SHOP_CHEST_USE))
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


    void SetSelectOneitemPage(Hashtable hash_param)
    {
        m_open_item_multi_window_tab_group.SetTab("select_oneitem_page");
        
        // hash_param must carry a boxed int under "use_limit"; a missing key unboxes null and
        // throws NullReferenceException. Example: use_limit 10 puts "10" into label 12028.
        int use_limit = (int)hash_param["use_limit"];
        m_ui_container["open_muti_btn"]["desc"].text = DocmData.GetEscLabel(12028, use_limit.ToString());
    }

    public void view_close_btn(Hashtable hash_param)
    {

    }

    public void view_open_single_btn(Hashtable hash_param)
    {
        SetBtnGrayRequest(hash_param);
    }

    public void view_open_muti_btn(Hashtable hash_param)
    {
        SetBtnGrayRequest(hash_param);
    }

    /// <summary>
    /// Shared by both button handlers: greys every button, hides the pressed one and places a
    /// loading animation at its local position with its widget bounds.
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

        // The old animation is destroyed before the new one is stored, so at most one exists at a
        // time.
        CleanLoadAnim();
        m_load_anim = load_obj;
    }

    /// <summary>
    /// Only a reset for m_cur_btn_type restores colours and re-shows the hidden button; the loading
    /// animation is removed for any type.
    /// </summary>
    IEnumerator view_reset_btn(Hashtable map)
    {
        SeqType type = (SeqType)map["type"];

        if (type.m_type == m_cur_btn_type)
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
        CleanLoadAnim();
        yield break;
    }

    void CleanLoadAnim()
    {
        // Unity's overloaded null check treats a destroyed object as null, so a second call after
        // DestroyImmediate does nothing.
        if (m_load_anim != null)
        {
            Object.DestroyImmediate(m_load_anim);
        }
    }
    #endregion
}
