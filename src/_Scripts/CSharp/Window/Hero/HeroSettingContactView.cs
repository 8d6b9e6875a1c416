/*
 * Shows the contact-support window. It prepares its two labels, plays its tween forward on open
 * and backward on close, and hides the root directly when there is no tween. Each time it opens,
 * it fills the email label with the support address for the player's server.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroSettingContactView : WindowBaseView
{
    private UIPlayTween m_tween;

    public override void view_init(Hashtable map)
    {
        string[] widget_names = new string[]
        {
            "setting_contact_lb",
            "email_desc",
        };
        
        m_ui_container.Prepare(widget_names);

        m_tween = m_trans.GetComponent<UIPlayTween>();
    }

    public override IEnumerator view_open(Hashtable map)
    {
        m_ui_container[m_trans].active = true;
        if (m_tween != null)
        {
            m_tween.Play(true);
        }

        string mail_addr = MailModel.GetSupportMailAddress(UserData.GetServerId());
        m_ui_container["email_desc"].text = mail_addr;

        yield break;
    }

    public override IEnumerator view_close(Hashtable map)
    {
        if (m_tween != null)
        {
            m_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }

        yield break;
    }
}
