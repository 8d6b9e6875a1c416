/*
 * Runs the blog window's controller side. On open it builds the page address from Const.s_blog_url
 * plus the shared network query parameters and passes it to the view under "url" before rendering.
 * The window closes itself when another ordinary window starts opening, when the app resumes, or
 * when the close or mail button is pressed. Messages from the embedded page arrive as JSON text
 * and become either external browser launches or message-bus broadcasts whose parameters are
 * decoded from key, type and value triples.
 */
using System.Collections;
using SmartLocalization;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class WebPageBlogCtl : WindowBaseCtl
{

    private IEnumerator action_init(Hashtable hash_param)
    {
        // The base initialisation runs to completion before the listener is added, so
        // action_other_view_open is called each time any window begins opening.
        yield return StartCoroutine(base.action_init(hash_param));

        MsgManager.AddListener("window_action_open:begin", MsgHelper.Action("WebPageBlog", "action_other_view_open"), false);
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        PlayerModel.ClearHelpBubble();
        var sb = new StringBuilder();
        MdNetParam.AddBasesParam(sb);
        var url_param = sb.ToString();
        // AddBasesParam can produce a query that starts with '&', and that first character is
        // dropped so the query can follow the base URL directly. For example, "&a=1&b=2" becomes
        // "a=1&b=2". An empty query is left as it is, and the URL is then just the base.
        if (url_param.Length > 0 && url_param[0] == '&') {
            url_param = url_param.Substring(1);
        }
        var url = Const.s_blog_url + url_param;
        // The view reads "url" from this table in SetWebPage, so the key has to be added before
        // RenderView.
        AddParam(hash_param, "url", url);

        RenderView(hash_param);
    }

    public IEnumerator action_other_view_open(Hashtable hash_param)
    {
        // hash_param["trans"] is the transform of the window that is opening, and removing
        // WINDOW_END from its name gives the window name. The overlay-type names listed here and
        // this blog window itself leave the blog open. Any other window closes it.
        Transform trans = (Transform)hash_param["trans"];
        string win_name = trans.name.Replace(WindowManager.WINDOW_END, string.Empty);
        if (win_name != "Tip" &&
            win_name != "Mask" &&
            win_name != "Main" &&
            win_name != "Effect" &&
            win_name != "WebPageBlog"
            ) {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        }
        yield break;
    }

    public IEnumerator action_svr_blog_time_update(Hashtable hash_param)
    {
        // The refresh defaults to true when the key is absent. Only an explicit false skips the
        // re-render.
        bool need_refresh = true;
        if (hash_param.ContainsKey("need_refresh")) {
            need_refresh = (bool)hash_param["need_refresh"];
        }
        if (need_refresh) {
            ClearParam(hash_param);
            RenderView(hash_param);
        }
        yield break;
    }

    void OnApplicationPause(bool pause)
    {
        // Only a resume (pause false) closes the window here. On pause, the view tears down its
        // web view in its own OnApplicationPause.
        if (pause == false) {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        }
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
    }

    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        yield break;
    }

    public IEnumerator action_mail_us_btn(Hashtable hash_param)
    {

        List<string> address_list = new List<string>();
        address_list.Add(DocmData.GetLabel(63022));

        Hashtable hash_table = new Hashtable();
        hash_table.Add("type", (int)MAIL_TYPE.USER_MAIL);

        // The mail composer is opened in user-mail mode before this window closes.
        MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_open"), hash_table);

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());

        yield break;
    }

    public IEnumerator action_open_url(Hashtable hash_param)
    {
        // args is JSON text already unescaped by the view's open_url handler. It must be an array
        // of objects, each with an "event" string holding an address. Invalid JSON, or a value
        // that is not an array, ends the coroutine without opening anything.
        string args = (string)hash_param["args"];
        Debug.Log("page_msg args:" + args);
        JSONObject args_json = new JSONObject(args);
        if (!JSONObject.IsValid(args_json) || args_json.type != JSONObject.Type.ARRAY)
            yield break;

        for (int i = 0, imax = args_json.list_count; i < imax; i++) {
            JSONObject event_json = args_json[i];

            string msg_name = event_json["event"].str;

            // EscapeUriString percent-encodes characters that a URI does not allow and keeps
            // reserved ones such as ':' and '/', so a full address passes through whole.
            string val = Uri.EscapeUriString(msg_name);
            Application.OpenURL(val);
            
        }
    }


    public IEnumerator action_page_msg(Hashtable hash_param)
    {
        // Each array element has the form {"event": name, "params": [[key, type, value], ...]},
        // and each element becomes one broadcast of name with a Hashtable built from its params.
        // For example, [{"event":"X","params":[["n","int","3"]]}] broadcasts X with n = 3.
        string args = (string)hash_param["args"];
        Debug.Log("page_msg args:" + args);
        JSONObject args_json = new JSONObject(args);
        if (!JSONObject.IsValid(args_json) || args_json.type != JSONObject.Type.ARRAY)
            yield break;

        for (int i = 0, imax = args_json.list_count; i < imax; i++) {
            JSONObject event_json = args_json[i];

            string msg_name = event_json["event"].str;

            Hashtable msg_param = new Hashtable();

            JSONObject params_json = event_json["params"];
            for (int j = 0, jmax = params_json.list_count; j < jmax; j++) {
                JSONObject param_json = params_json[j];
                string key = param_json[0].str;
                // The first occurrence of a key wins. Later duplicates are skipped, so
                // Hashtable.Add never sees the same key twice.
                if (!msg_param.ContainsKey(key)) {
                    string type = param_json[1].str;
                    switch (type) {
                        case "string":
                            msg_param.Add(key, param_json[2].str);
                            break;
                        case "bool":
                            msg_param.Add(key, bool.Parse(param_json[2].str));
                            break;
                        case "int":
                            msg_param.Add(key, int.Parse(param_json[2].str));
                            break;
                        case "float":
                            // The invariant culture makes "1.5" parse as one and a half whatever
                            // the device locale is.
                            msg_param.Add(key, float.Parse(param_json[2].str, System.Globalization.CultureInfo.InvariantCulture));
                            break;
                        // An unknown type adds nothing for the key, so a later entry with the same
                        // key and a known type can still be added.
                        default:
                            // do nothing
                            break;
                    }
                }
            }
            MsgManager.Broadcast(msg_name, msg_param);
        }
    }
}
