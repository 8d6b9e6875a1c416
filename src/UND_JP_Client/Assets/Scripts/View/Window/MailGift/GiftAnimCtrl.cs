/*
 * Controls the mail gift opening animation. Opening stores the gift, the sender flag, the button
 * and the callback, plays the first open sound and renders. Tapping the background hands those
 * stored values to the MailDetail window's gift open action. The open action plays the second
 * sound and renders the next animation stage.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class GiftAnimCtl : WindowBaseCtl
{
    private string m_callback = string.Empty;

    private int m_sendself = 0;

    private MailChat m_gift;

    private Transform m_btn_tran;

    public override IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    public static void Init()
    {
    }

    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));
        // gift, is_self and cur_btn must be in the map; if is_self is absent, unboxing it throws.
        m_gift     = (MailChat)map["gift"];
        m_sendself = (int)map["is_self"];
        m_btn_tran = (Transform)map["cur_btn"];        
        m_callback = (string)map["callback"];
        MusicManager.Play(Enum_Music.Gift_Open_1.ToString());
        RenderView(map);
    }

    private IEnumerator action_gift_bg_btn(Hashtable map)
    {
        // The incoming map is cleared and refilled, so MailDetail receives exactly the values
        // saved at open.
        ClearParam(map);
        map.Add("gift", m_gift);
        map.Add("is_self", m_sendself);
        map.Add("cur_btn", m_btn_tran);
        map.Add("callback", m_callback);
        MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_gift_open_btn"), map);
        yield return false;
    }

    private IEnumerator action_mail_gift_open(Hashtable map)
    {
        MusicManager.Play(Enum_Music.Gift_Open_2.ToString());
        RenderView(map);
        yield return false;
    }

    public override IEnumerator action_close(Hashtable map)
    {
        RenderView(map);
        yield break;
    }
}
