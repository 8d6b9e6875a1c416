/*
 * Runs the wish message input page. It keeps a "count/limit" counter in the header in step with
 * the text and clears the prefilled default text the first time the input is focused after each
 * open.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

public class GiftWishesPostView : WindowBaseView
{
    #region property
    int MAX_CONTENT_NUM = 0;
    
    UIPlayTween m_play_tween = null;

    /// <summary>
    /// Re-armed by SetRootPage, so only the first focus after each open clears the default text.
    /// </summary>
    bool  isFirstOnSelect = true;
    #endregion

    #region base
    public override void view_init(Hashtable map)
    {
        base.view_init(map);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();

        m_ui_container["wishes_page"]["text_box"].inputChange = InputChange;
        m_ui_container["wishes_page"]["text_box"].touchCallBack = TouchCalllBack;
        m_ui_container["wishes_page"]["text_box"].inputCallBack = InputCalllBack;

        // The counter's limit comes from the input's own character limit.
        MAX_CONTENT_NUM = m_ui_container["wishes_page"]["text_box"].input.characterLimit;
        
        // On the first focus, wipes the value, placeholder, label and mirrored description
        // together; later focuses leave typed text alone.
        EventDelegate.Set(m_ui_container["wishes_page"]["text_box"].input.onSelect, ()=>
        {
            if (isFirstOnSelect)
            {
                m_ui_container["wishes_page"]["text_box"].input.value = string.Empty;
                m_ui_container["wishes_page"]["text_box"].input.defaultText = string.Empty;
                m_ui_container["wishes_page"]["text_box"].input.label.text = string.Empty;
                m_ui_container["wishes_page"]["wishes_desc"].text = string.Empty;
            }
            isFirstOnSelect = false;
        });
    }
    
    public override IEnumerator view_open(Hashtable map)
    {
        StartCoroutine(base.view_open(map));
        Util.SetActive(m_trans, true);
        m_play_tween.Play(true);
        
        SetRootPage(map);

        yield break;
    }

    public override IEnumerator view_close(Hashtable map)
    {
        m_play_tween.Play(false);
        yield break;
    }
    
    void SetRootPage(Hashtable hash_param)
    {
        // Prefills both the input and the mirrored description with label 66005, then recounts so
        // the header matches the prefilled text.
        m_ui_container["wishes_page"]["text_box"].input.value = DocmData.GetLabel(66005);
        m_ui_container["wishes_page"]["wishes_desc"].text = DocmData.GetLabel(66005);
        
        isFirstOnSelect = true;
        
        InputChange();
    }
    
    /// <summary>
    /// Counts the length of the description label, not the input value. With a limit of 100, 40
    /// characters give a white "40/100"; at 100 or more the number turns red inside a white "/100".
    /// </summary>
    void InputChange()
    {
        string wishes_desc_text = m_ui_container["wishes_page"]["wishes_desc"].text;
        int content_num = wishes_desc_text.Length;
        string label_content;
        if (content_num >= MAX_CONTENT_NUM)
        {
            label_content = UiUtil.InsertColorForString (VALUE_COLOR.WHITE, UiUtil.InsertColorForString(VALUE_COLOR.RED, content_num.ToString()) + "/" + MAX_CONTENT_NUM);
        }
        else
        {
            label_content = UiUtil.InsertColorForString (VALUE_COLOR.WHITE, content_num + "/" + MAX_CONTENT_NUM);
        }
        
        m_ui_container["wishes_page"]["header"]["text_desc"].text = label_content;
    }

    void TouchCalllBack()
    {
        
    }

    void InputCalllBack()
    {
        
    }
    #endregion

    #region view btn

    /// <summary>
    /// Closing goes through a broadcast to the GiftWishesPost close action rather than closing the
    /// view directly.
    /// </summary>
    public IEnumerator view_wishes_back_btn(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action("GiftWishesPost", MsgHelper.action_close), null);
        yield break;
    }
    #endregion
}
