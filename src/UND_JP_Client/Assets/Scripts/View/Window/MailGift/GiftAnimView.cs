/*
 * Plays the mail gift box animation in stages. view_init adds the ready and open box transforms to
 * a tab group and hides the open box, and view_open shows the window and loads the first animation
 * under the ready box. view_mail_gift_open hides that animation, loads the second and third with
 * the mask shown, waits two and a half seconds and then broadcasts the GiftAnim close. That close
 * ends in view_close, which hides the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GiftAnimView : WindowBaseView
{
    private TabGroup m_gift_tab = new TabGroup();

    private MysteryGift m_mystery_gift;

    public override void view_init(Hashtable map)
    {
        m_ui_container.Prepare(new string[] { "anim_page", "mail_gift_root" });
        m_gift_tab.AddTab(m_ui_container["gift_box_ready"].transform);
        m_gift_tab.AddTab(m_ui_container["gift_box_open"].transform);
        m_ui_container["anim_page"].active = true;
        m_ui_container["gift_box_open"].active = false;             
    }

    public override IEnumerator view_open(Hashtable map)
    {   
        // Any pending RefreshMysteryBoxTimeLeft invoke is cancelled before the window is shown.
        CancelInvoke("RefreshMysteryBoxTimeLeft");
        m_ui_container[m_trans].active = true;
        m_ui_container["anim_page"]["mask_bg"].active = false;
        m_ui_container["mail_gift_root"]["gift_box_ready"].active = true;
        ResourceManager.LoadAnimation(m_ui_container["mail_gift_root"]["gift_box_ready"].transform, "animation/youjian-xiangzi-01", null);
        yield break;
    }

    private IEnumerator view_mail_gift_open(Hashtable map)
    {
        // The first animation's object is hidden before the next one loads. The second one's
        // object is switched off and back on, so it is re-enabled even if it was already active.
        m_ui_container["mail_gift_root"]["gift_box_ready"]["youjian-xiangzi-01"].active = false;
        m_ui_container["anim_page"]["mask_bg"].active = true;
        ResourceManager.LoadAnimation(m_ui_container["mail_gift_root"]["gift_box_ready"].transform, "animation/youjian-xiangzi-02", null);
        m_ui_container["mail_gift_root"]["gift_box_ready"]["youjian-xiangzi-02"].active = false;
        m_ui_container["mail_gift_root"]["gift_box_ready"]["youjian-xiangzi-02"].active = true;
        ResourceManager.LoadAnimation(m_ui_container["mail_gift_root"]["gift_box_ready"].transform, "animation/youjian-xiangzi-03", null);
        // The close is sent 2.5 seconds after the last animation load.
        yield return new WaitForSeconds(2.5f);
        MsgManager.Broadcast(MsgHelper.Action("GiftAnim", "action_close"), map);
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        m_ui_container[m_trans].active = false;
        yield break;
    }

}
