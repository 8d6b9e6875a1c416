/*
 * A Unity mail-composing window: view_open fills the recipient and body from its map,
 * view_send_btn checks the input and sends it through MailModel and NetProtocol, and the close
 * handlers ask for confirmation while text remains. The body lives in two places that must agree:
 * an editable scroll input under content_part_root and a read-only static_desc label under
 * static_input_root. OpenStaticLabel and the input callbacks copy text between them and switch
 * which root is active. The tab chosen at open, from type and m_addr_can_edit, is the one the
 * address is read back from at send. m_uid and the stored callback, also set at open, decide how
 * the request is built and what is broadcast after a successful send.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class MailWriteView : WindowBaseView
{
    UIPlayTween play_tween;
    /// <summary>
    /// Holds the editable and read-only recipient tabs, added in view_init; SetTab shows one of
    /// them.
    /// </summary>
    TabGroup m_can_edit_tab_group = new TabGroup();
    /// <summary>
    /// Set again from "can_addr_edit" on every open; view_send_btn uses it both to pick the tab and
    /// to skip the name check for type 4.
    /// </summary>
    bool m_addr_can_edit = true;
    /// <summary>
    /// Message name broadcast after a successful send; an empty value means nothing is broadcast.
    /// It changes only when the open map has "call_back".
    /// </summary>
    private string m_call_back = string.Empty;
    private Hashtable m_call_back_param = new Hashtable();
    /// <summary>
    /// Reset to -1 on each open; a positive value sends by uid and makes recipient checks ignore a
    /// leading "(...)" part.
    /// </summary>
    private int m_uid = -1;

    /// <summary>
    /// Line cap used twice: LimitText trims the editor to it, and view_send_btn rejects bodies with
    /// more lines.
    /// </summary>
    private const int SEND_MAX_LINE = 25;

    public override void view_init(Hashtable map)
    {
        // Prepare is given the names looked up directly on the container; the others are reached
        // through their parent entries.
        m_ui_container.Prepare(new string[] { "can_input_tab", "can_not_input_tab", "content_input" });
        m_can_edit_tab_group.AddTab(m_ui_container["can_input_tab"].transform);
        m_can_edit_tab_group.AddTab(m_ui_container["can_not_input_tab"].transform);

        m_ui_container["content_part_root"]["content_scroll_ctl"].inputCallBack = ContentInputCallback;
        m_ui_container["content_part_root"]["content_scroll_ctl"].touchCallBack = ContentInputTouchCallback;

        m_ui_container["can_input_tab"]["to_input"].inputCallBack = ToInputCallBack;
        m_ui_container["can_input_tab"]["to_input"].touchCallBack = ToTouchCallBack;
        play_tween = m_trans.GetComponent<UIPlayTween>();
    }

    private void ToInputCallBack()
    {
    }

    /// <summary>
    /// Touching the address field copies the committed body from static_desc into both editable
    /// fields, then shows the editor, so the body stays in step while focus moves.
    /// </summary>
    private void ToTouchCallBack()
    {
        Util.ChangeWindowPos("MailWrite", 0);
        m_ui_container["can_input_tab"]["to_input"].nativeEdit.SetRectNative(m_ui_container["can_input_tab"]["to_input"].input.label.transform);
        m_ui_container["content_input"].text = m_ui_container["static_input_root"]["static_desc"].text;
        m_ui_container["content_scroll_ctl"].input.value = m_ui_container["static_input_root"]["static_desc"].text;
        m_ui_container["static_input_root"].active = false;
        m_ui_container["content_part_root"].active = true;
    }

    /// <summary>
    /// Switches the body to editing mode and seeds the editor from static_desc, the last committed
    /// text. Then it caps the lines: with 30 lines, LimitText keeps the first 25. At exactly 25
    /// lines the text is rebuilt unchanged.
    /// </summary>
    private void ContentInputTouchCallback()
    {
        m_ui_container["static_input_root"].active = false;
        m_ui_container["content_input"].text = m_ui_container["static_input_root"]["static_desc"].text;
        m_ui_container["content_scroll_ctl"].input.value = m_ui_container["static_input_root"]["static_desc"].text;
        m_ui_container["content_part_root"]["content_scroll_ctl"].nativeEdit.SetRectNative(
            m_ui_container["content_part_root"]["input_widget"].transform);
        m_ui_container["content_part_root"].active = true;
        string val = m_ui_container["content_part_root"]["content_scroll_ctl"].input.value;
        string[] arrStr = val.Split('\n');
        if (arrStr.Length >= SEND_MAX_LINE)
        {
            m_ui_container["content_part_root"]["content_scroll_ctl"].input.value = LimitText(arrStr);
           
            m_ui_container["content_part_root"]["content_input"].text = LimitText(arrStr);
        }
    }

    /// <summary>
    /// Commits the edited value to the static label and hides the editor. OpenStaticLabel goes the
    /// other way, reading from content_input.
    /// </summary>
    private void ContentInputCallback()
    {
        m_ui_container["static_input_root"]["static_desc"].text = m_ui_container["content_scroll_ctl"].input.value;
        m_ui_container["content_part_root"].active = false;
        m_ui_container["static_input_root"].active = true;
    }

    /// <summary>
    /// The map must hold "address", "content", "type" and "can_addr_edit". The casts throw if
    /// "type" or "can_addr_edit" is missing, because unboxing null fails.
    /// </summary>
    public override IEnumerator view_open(Hashtable map)
    {
        m_ui_container[m_trans].active = true;
		if (play_tween != null)
		{
			play_tween.Play (true);
		}
        m_ui_container["title"].text = DocmData.GetLabel(46015);

        string address = (string)map["address"];
        string content = (string)map["content"];
        int type = (int)map["type"];

        m_addr_can_edit = (bool)map["can_addr_edit"];

        // Alliance mail (type 1) or a locked address shows the read-only tab and hides info_lb;
        // view_send_btn makes the same test to read the address back.
        if (type == 1 || m_addr_can_edit == false)
        {
            m_ui_container[("info_lb")].active = false;
            m_can_edit_tab_group.SetTab(m_ui_container["can_not_input_tab"].transform);
            m_ui_container["can_not_input_tab"]["to_display"].text = address;
        }
        else
        {
            m_can_edit_tab_group.SetTab(m_ui_container["can_input_tab"].transform);
            m_ui_container["can_input_tab"]["to_input"].text = address;
            m_ui_container["can_input_tab"]["to_input"].input.value = address;
        }

        if (map.ContainsKey("call_back"))
        {
            m_call_back = (string)map["call_back"];
        }

        if (map.ContainsKey("call_back_param"))
        {
            m_call_back_param = (Hashtable)map["call_back_param"];
        }

        m_uid = -1;
        if (map.ContainsKey("uid"))
        {
            m_uid = (int)map["uid"];
        }

        // The body is seeded into all three holders so that whichever is read next sees the same
        // text.
        m_ui_container["content_input"].text = content;
        m_ui_container["content_scroll_ctl"].input.value = content;
        m_ui_container["static_input_root"]["static_desc"].text = content;
        m_ui_container["static_input_root"].active = false;

        // A simulated click focuses the address field when it can be edited, otherwise the body.
        if (m_addr_can_edit == true)
        {
            m_ui_container["can_input_tab"]["to_input"].input.OnClick();
        }
        else
        {
            m_ui_container["content_part_root"]["content_scroll_ctl"].input.OnClick();
        }

        yield break;
    }

    public override IEnumerator view_close(Hashtable map)
    {
        // Commits the editor text before the window goes away, so static_desc holds the latest
        // body.
        OpenStaticLabel();
        if (play_tween != null)
        {
            play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }
        yield return false;
    }

    /// <summary>
    /// Steps in order: commit the body, read the address and body, check them, build a SendMail,
    /// send, and on error code 0 close this window and related ones. Every rejection opens the
    /// Error window and ends the coroutine.
    /// </summary>
    public IEnumerator view_send_btn(Hashtable map)
    {
        OpenStaticLabel();

        int type = (int)map["type"];
        string address = string.Empty;

        if (type == 1 || m_addr_can_edit == false)
        {
            address = m_ui_container["can_not_input_tab"]["to_display"].text;
        }
        else
        {
            address = m_ui_container["can_input_tab"]["to_input"].text;
        }

        string content = string.Empty;

        // Type 4 appends "iap_content" after a blank line, when the map has it.
        if (type == 4)
        {
            if (map.Contains("iap_content"))
            {
                string iap_content = (string)map["iap_content"];
                content = m_ui_container["content_input"].text + "\n\n" + iap_content;
            }
            else
            {
                content = m_ui_container["content_input"].text;
            }
        }
        else
        {
            content = m_ui_container["content_input"].text;
        }

        // Trims spaces and drops one trailing separator: "a;b; " becomes "a;b". A second trailing
        // ';' would stay.
        address = address.Trim();

        if (address.EndsWith(";"))
        {
            address = address.Substring(0, address.Length - 1);
        }

        if (string.IsNullOrEmpty(address))
        {
            Hashtable param = new Hashtable();
            param.Add("content", DocmData.GetErrorDesc(10116));
            MsgManager.Broadcast(MsgHelper.Action("Error",
               WindowManager.WindowAction.action_open),
                param);
            yield break;
        }

        if (string.IsNullOrEmpty(content))
        {
            Hashtable param = new Hashtable();
            param.Add("content", DocmData.GetErrorDesc(10020));
            MsgManager.Broadcast(MsgHelper.Action("Error",
               WindowManager.WindowAction.action_open),
                param);
            yield break;
        }

        SendMail param1 = new SendMail();
        param1.m_user_list = new List<string>();
        param1.m_send_type = type;

        if (type == 0 || type == 4)
        {
            // Each ';'-separated entry is checked on its own; an empty entry, as in "a;;b", goes
            // to CheckInputName as an empty name.
            string[] address_list = address.Split(';');
            for (int i = 0; i < address_list.Length; ++i)
            {
                string name_param = string.Empty;

                // With a uid, the name check sees only the text after the first ')': "(Tag)Name"
                // checks "Name", but the full entry is still added to the list. If there is no
                // ')', IndexOf gives -1, so the whole entry is checked.
                if (m_uid > 0)
                {
                    if (address_list[i].Contains("("))
                    {
                        name_param = address_list[i].Substring(address_list[i].IndexOf(')') + 1);
                    }
                    else
                    {
                        name_param = address_list[i];
                    }

                }
                else
                {
                    name_param = address_list[i];
                }

                EnumErrType err_type = Util.CheckInputName(name_param, 3);

				// Type 4 with a locked address skips the name check entirely.
				if(m_addr_can_edit == false && type == 4)
				{
					err_type = EnumErrType.none;
				}

				if (err_type != EnumErrType.none)
                {
                    Hashtable param = new Hashtable();
                    param.Add("content", DocmData.GetErrorDesc(10039));
                    MsgManager.Broadcast(MsgHelper.Action("Error",
                       WindowManager.WindowAction.action_open),
                        param);
                    yield break;
                }

                param1.m_user_list.Add(address_list[i]);
            }

            // The limit of 5 recipients is checked only after every entry has passed its name
            // check.
            if (param1.m_user_list.Count > 5)
            {
                Hashtable param = new Hashtable(); 
                param.Add("content", DocmData.GetErrorDesc(10124));
                MsgManager.Broadcast(MsgHelper.Action("Error",
                   WindowManager.WindowAction.action_open),
                    param);
                yield break;
            }
        }
        else if (type == 1)
        {

            // The alliance name is the text after the first ')': "(ABC)Guild" gives "Guild". With
            // no ')', IndexOf is -1 and the whole string is kept.
            address = address.Substring(address.IndexOf(')') + 1, address.Length - address.IndexOf(')') - 1);

            param1.m_alliance_name = address;
            EnumErrType err_type = Util.CheckInputName(address, 3);

            if (err_type != EnumErrType.none)
            {
                Hashtable param = new Hashtable();
                param.Add("content", DocmData.GetErrorDesc(10039));
                MsgManager.Broadcast(MsgHelper.Action("Error",
                   WindowManager.WindowAction.action_open),
                    param);
                yield break;
            }
        }

        content.TrimEnd();

        // Removes UTF-16 surrogate code units, which drops characters outside the Basic
        // Multilingual Plane, such as most emoji, before the length and emptiness checks.
        content = Regex.Replace (content, @"\p{Cs}", string.Empty);
        
        // Only these four exact strings are rejected; other whitespace-only bodies such as "   "
        // pass.
        if (content == string.Empty || content == " " || content == "\n" || content == "\n\n")
        {
            SetErrorWindow(DocmData.GetErrorDesc(10201));
            yield break;
        }

        // The 400 limit counts UTF-16 code units left after surrogate removal; type 4 is exempt.
        if (content.Length > 400 && type != 4)
        {
            SetErrorWindow(DocmData.GetErrorDesc(10223));
            yield break;
        }

        // More than 25 lines is rejected, which matches the editor cap: 25 lines pass, 26 fail.
        // Type 4 is exempt.
        string[] strs = content.Split('\n');
        if(strs.Length > SEND_MAX_LINE && type != 4)
        {
            SetErrorWindow(DocmData.GetErrorDesc(10224));
            yield break;
        }

        param1.m_content = content;

              
        MdNetParam net_param;

		// A positive uid sends by uid with only type and body for every type except 4; all other
		// cases send the whole SendMail, including the recipient list or alliance name.
		if(m_uid > 0 && type != 4)
		{
			net_param = MailModel.RequestSendMail(param1.m_send_type, m_uid, param1.m_content);
		}
        else if (type == 4)
        {
            net_param = MailModel.RequestSendMail(param1);
        }
        else
        {
            net_param = MailModel.RequestSendMail(param1);
        }

        // Waits for the request; on error code 0 this window closes, the stored callback fires,
        // and HeroSettingContact and Error close if they are active.
        yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
        int err_code = NetProtocol.GetErrCode(net_param, true);
        if (err_code == 0)
        {
            MsgManager.Broadcast(MsgHelper.Action("MailWrite",
               WindowManager.WindowAction.action_close),
                new Hashtable());
            if (!m_call_back.Equals(string.Empty))
            {
                MsgManager.Broadcast(m_call_back, m_call_back_param);
            }
            if(WindowManager.GetAtive("HeroSettingContact"))
            {
                MsgManager.Broadcast(MsgHelper.Action("HeroSettingContact",
               WindowManager.WindowAction.action_close),
                new Hashtable());
            }
            if(WindowManager.GetAtive("Error"))
            {
                MsgManager.Broadcast(MsgHelper.Action("Error",
               WindowManager.WindowAction.action_close),
                new Hashtable());
            }
        }
        yield return null;
    }

    /// <summary>
    /// status defaults to 0, the plain error window; view_close_btn uses 1 for the confirm form.
    /// </summary>
    private void SetErrorWindow(string content, int status = 0)
    {
        Hashtable param = new Hashtable();
        param.Add("status", status);
        param.Add("content", content);
        MsgManager.Broadcast(MsgHelper.Action("Error",
            WindowManager.WindowAction.action_open),
            param);
    }

    /// <summary>
    /// Opens the editor directly and focuses it, skipping the text copying the touch callbacks do.
    /// </summary>
    public void view_to_input_sp(Hashtable map)
    {
        m_ui_container["static_input_root"].active = false;
        m_ui_container["content_part_root"].active = true;
        m_ui_container["content_part_root"].input.OnClick();
    }

    /// <summary>
    /// Waits for the end of the frame before reading the fields. If the body, the static label or
    /// the address holds text, it asks for confirmation, and the Error window's confirm sends
    /// action_confirm_close; otherwise it sends action_confirm_close at once.
    /// </summary>
    IEnumerator view_close_btn(Hashtable map)
    {
        yield return new WaitForEndOfFrame();
        if (m_ui_container["content_input"].text != string.Empty || m_ui_container["static_desc"].text != string.Empty ||
            m_ui_container["to_input"].text != string.Empty)
        {
            OpenStaticLabel();

            Hashtable err_param = new Hashtable();
            err_param.Add("status", 1);
            err_param.Add("ok_btn_desc", DocmData.GetLabel(33224));
            err_param.Add("content", DocmData.GetLabel(10064));
            err_param.Add("confirm", MsgHelper.Action("MailWrite",
				WindowManager.WindowAction.action_confirm_close));
            MsgManager.Broadcast(MsgHelper.Action("Error",
            WindowManager.WindowAction.action_open),
                err_param);
        }
        else
        {
            OpenStaticLabel();
            MsgManager.Broadcast(MsgHelper.Action("MailWrite",
				WindowManager.WindowAction.action_confirm_close),
                new Hashtable());
        }

        yield break;
    }

    public void view_black_bg(Hashtable map)
    {
        OpenStaticLabel();
    }

    /// <summary>
    /// Copies content_input into static_desc and shows the read-only label; called before close and
    /// send so that they read committed text.
    /// </summary>
    public void OpenStaticLabel()
    {
        m_ui_container["static_input_root"]["static_desc"].text = m_ui_container["content_input"].text;
        m_ui_container["static_input_root"].active = true;
        m_ui_container["content_part_root"].active = false;
    }

    /// <summary>
    /// Rejoins at most the first SEND_MAX_LINE entries with '\n', without a trailing newline:
    /// ["a","b"] gives "a\nb". An empty array gives an empty string.
    /// </summary>
    private string LimitText(string[] arr)
    {
        string strResult = string.Empty;

        for (int i = 0; i < arr.Length && i < SEND_MAX_LINE ; ++i)
        {
            if (i == 0)
            {
                strResult = strResult + arr[i];
            }
            else
            {
                strResult = strResult + "\n" + arr[i];
            }
            
        }
        return strResult;
    }

    public MailWriteView() : base()
    {
    }
}
