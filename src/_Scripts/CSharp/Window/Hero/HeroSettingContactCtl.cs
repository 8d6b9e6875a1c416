/*
 * Handles the buttons of the contact-support window. Opening waits for the base open, makes sure
 * the object is active and renders; closing clears the parameters and renders. The email and
 * purchase buttons open the in-game MailWrite window with a support mail and a follow-up to Mail.
 * The other-email button instead builds a mailto link carrying player and device details and hands
 * it to the operating system.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroSettingContactCtl : WindowBaseCtl
{
    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }

        RenderView(map);
    }

    public override IEnumerator action_close(Hashtable map)
    {
        ClearParam(map);
        RenderView(map);
        yield break;
    }
    
    /// <summary>
    /// Only broadcasts the close action; the teardown itself runs in action_close.
    /// </summary>
    public IEnumerator action_close_btn(Hashtable map)
    {
        ClearParam(map);
        MsgManager.Broadcast(MsgHelper.Action("HeroSettingContact", "action_close"), null);
        yield break;
    }

    public IEnumerator action_email_btn(Hashtable map)
    {
        System.DateTime startTime = new System.DateTime(1970, 1, 1);
        startTime = startTime.AddSeconds(TimerManager.GameTime());

        string mail_addr = MailModel.GetSupportMailAddress(UserData.GetServerId());
        string val = string.Empty;
        BaseBasic city_base = UserData.GetBaseBasic();
        
        Debug.Log("val = " + val);

		Hashtable hash_table = new Hashtable();
        List<string> addr_list = new List<string>();

        hash_table.Add("type", Define.EMailType.SUPPORT);
        hash_table.Add("uid", 1);
        hash_table.Add("content", val);
        // Gives the mail window Mail's action_open to use as its follow-up, together with
        // call_back_param carrying an unread support status and need_update true.
        hash_table.Add("call_back", MsgHelper.Action("Mail", "action_open"));

        Hashtable call_back_param = new Hashtable();
        call_back_param.Add("status", Define.ESupportClick.UNREAD);
        call_back_param.Add("need_update", true);

        hash_table.Add("call_back_param", call_back_param);

		MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_open"), hash_table);
		yield return false;
	}

    public IEnumerator action_other_email_btn(Hashtable map)
    {
        System.DateTime startTime = new System.DateTime(1970, 1, 1);
        // Game time is added as seconds to the epoch start and formatted in the footer as
        // year-month-day hour:minute:second.
        startTime = startTime.AddSeconds(TimerManager.GameTime());

        string mail_addr = MailModel.GetSupportMailAddress(UserData.GetServerId());
        string val = string.Empty;

        HelpItem hi = MailModel.GetSupportMailInfo();

        // The body starts with three newlines. Next comes a one-line footer of player, city,
        // server, user, device, account, time, platform and key-level values, and then the help
        // item's content.
        val = "mailto:" + mail_addr + "?&subject=";
        val += hi.m_title + "&body=";

        BaseBasic city_base = UserData.GetBaseBasic();

        val += "\n\n\nfrom:" + UserData.GetUserName()
                + "    (" + city_base.m_name + ")    CID:" + CityModel.CoordToId(city_base.m_coord)
                + ", SID:" + UserData.GetServerId()
                + ", UID:" + UserData.GetUserId()
                + ", GID:" + CGameCenter.GetLocalUser()
                + ", DID:" + Util.GetDeviceId()
                + ", ACCOUNT:" + AccountUtil.AccountMail
                + ", time:" + startTime.ToString("yyyy-MM-dd HH:mm:ss")
                + ", platform:" + Util.GetPlatform()
                + ", kflv:" + UserData.GetPlayerKeyLv() + "\n";

        val += hi.m_content;
        
        // EscapeUriString percent-encodes the spaces and newlines in the body before OpenURL hands
        // the whole link to the system.
        Application.OpenURL(System.Uri.EscapeUriString(val));
        yield return false;
    }

    public IEnumerator action_iap_btn(Hashtable map)
    {
        System.DateTime startTime = new System.DateTime(1970, 1, 1);
        startTime = startTime.AddSeconds(TimerManager.GameTime());

        string charge_mail_addr = MailModel.GetChargeMailAddress(UserData.GetServerId());
        string iap_val = string.Empty;

        HelpItem hi = MailModel.GetChargeMailInfo();
        BaseBasic bb = UserData.GetBaseBasic();

        iap_val += hi.m_content + "\n";

        string iap_desc = string.Empty;
        // The purchase summary goes through ExternalLib.EncryptString and is sent after a
        // localized heading under its own iap_content key, while content holds only the charge
        // help text.
        iap_desc = IapModel.GetIapBoughtBrief(3);
        string iap_content = DocmData.GetLabel(46076) + "\n" + ExternalLib.EncryptString(iap_desc);

        Hashtable hash_table = new Hashtable();
        List<string> addr_list = new List<string>();

        hash_table.Add("type", Define.EMailType.SUPPORT);
        hash_table.Add("uid", 1);
        hash_table.Add("call_back", MsgHelper.Action("Mail", "action_open"));

        Hashtable call_back_param = new Hashtable();
        call_back_param.Add("status", Define.ESupportClick.UNREAD);
        call_back_param.Add("need_update", true);
        hash_table.Add("call_back_param", call_back_param);

        hash_table.Add("content", iap_val);
        hash_table.Add("iap_content", iap_content);
        MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_open"), hash_table);

        Debug.Log("iap_val = " + iap_val);
        yield return false;
    }
}
