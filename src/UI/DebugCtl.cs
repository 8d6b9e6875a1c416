/*
 * Controls the debug window. The tab, filter, refresh and toggle actions only re-render. The
 * remaining buttons open the CMD plugin, edit quick-login settings through ConfigUtil, or replace
 * the account and broadcast a system reload.
 */
using LY.ThinkingData.Analytics;
using System.Collections;

public class DebugCtl : WindowBaseCtl
{
    public static void Init()
    {

    }
    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));

    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));

        RenderView(hash_param);
    }

    IEnumerator action_left_close_btn(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), param);
        yield break;
    }

    public IEnumerator action_basic_info_group_btn(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_log_group_btn(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }
    public IEnumerator action_refresh(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
        yield break;
    }

    public IEnumerator action__d_type_item(Hashtable hash_param)
    {
        // view__d_type_item reads the clicked toggle from the "button" entry, so it is put back
        // into the render map.
        AddParam(hash_param, "button", (UnityEngine.Transform)hash_param["button"]);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_filter_btn(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_cmd_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("CMD", "action_open"));
        yield break;
    }

    public IEnumerator action_clear_uid_btn(Hashtable hash_param)
    {
        // Turns quick login off and overwrites the stored quick-login key; unlike the other
        // account buttons, this one broadcasts no reload.
        ConfigUtil.ModifyField(ConfigType.USE_QUICK_LOGIN, new JSONObject(false));
        ConfigUtil.ModifyField(ConfigType.QUICK_LOGIN_KEY, new JSONObject(0));
        yield break;
    }
    public IEnumerator action_new_account_btn(Hashtable hash_param)
    {
        AccountUtil.ReplaceAccount();
        MsgManager.Broadcast(MsgHelper.Action("system", "reload"));
        yield break;
    }

    public IEnumerator action_reload_with_uid_btn(Hashtable hash_param)
    {
        // A null entry casts to a null string, which int.TryParse rejects, so a missing value
        // takes the format-error branch.
        string uid_str = (string)hash_param["login_uid_desc"];
        int uid = 0;
        // Both error broadcasts share this map, which holds status 0 plus the content text of the
        // branch taken.
        Hashtable param = new Hashtable();
        param.Add("status", 0);
        // Accepts only a whole number above 0 that differs from the stored QUICK_LOGIN_KEY. For
        // "123" with 456 stored, quick login is switched on with 123 and the game reloads. "123"
        // with 123 stored, or "abc", "0" or "-5", opens the Error window with a message instead.
        if (int.TryParse(uid_str, out uid) && uid > 0)
        {
            if (uid != ConfigUtil.GetIntField(ConfigType.QUICK_LOGIN_KEY))
            {
                ConfigUtil.ModifyField(ConfigType.USE_QUICK_LOGIN, new JSONObject(true));
                ConfigUtil.ModifyField(ConfigType.QUICK_LOGIN_KEY, new JSONObject(uid));
                MsgManager.Broadcast(MsgHelper.Action("system", "reload"));
            }
            else
            {
                param.Add("content", "UID没有发生变化");
                MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), param);
            }
        }
        else
        {
            param.Add("content", "输入的UID格式不正确(全数字并且大于0，不做其他验证)。");
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), param);
        }
        yield break;
    }
}
