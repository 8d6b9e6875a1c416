/*
 * Sends this device's push token to the game server and resets the app badge. Init subscribes to
 * system messages: "load_over" and "regist_user" ask NotificationUtil for the token, while
 * "game_return" and "game_load" reset the badge number. When the token arrives, TokenCallback
 * stores it and sends an "apns_token" request. If that request fails, it is retried five seconds
 * later on a NotiHelper component, because this plain static class cannot run coroutines itself.
 * RequestChangePush only builds an "apns_switch" request and leaves sending it to the caller.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Notification控制器
/// 管理游戏中的推送(Notification)。
/// 所有的地方需要用到Notification的时候应该直接调用本controller即可
/// </summary>
public class NotificationCtl
{
    /// <summary>
    /// Stays empty until the first token callback.
    /// </summary>
    public static string Token
    {
        get { return m_token; }
    }
    private static string m_token = string.Empty;

    public static void Init()
    {
        // 点击加载资源
        MsgManager.AddListener(MsgHelper.Action("system", "load_over"), ServerNotification);
        // 账号登录
        MsgManager.AddListener(MsgHelper.Action("system", "regist_user"), ServerNotification);
        // 游戏运行中重新加载
        MsgManager.AddListener(MsgHelper.Action("system", "game_return"), ResetNotification);
        // 运行状态启动时重新加载
        MsgManager.AddListener(MsgHelper.Action("system", "game_load"), ResetNotification);
    }

    // 向服务器上传推送token
    private static void ServerNotification(Hashtable hash_param)
    {
        NotificationUtil.ServerNotification(TokenCallback);
    }

    private static void TokenCallback(string token)
    {
        m_token = token;
        MdNetParam mdnp = new MdNetParam(Const.s_server_url, "apns_token", 11, false, false, false, false, false);
        mdnp.AddParam("key0", token);
        mdnp.m_fail_callback = delegate(NetParam arg1)
        {
            if (s_noti_helper == null)
            {
                // Added only on the first failure and then reused for every later retry.
                s_noti_helper = Manager.GetManagerObj().AddComponent<NotiHelper>();
            }
            s_noti_helper.StartCoroutine(FailSendNotiToken(token));
        };
        NetProtocol.AsyncRequest(mdnp);
    }

    private static IEnumerator FailSendNotiToken(string token)
    {
        yield return new WaitForSeconds(5f);
        // Runs the whole send again, which also sets a new fail callback, so retries repeat every
        // five seconds until a request does not fail.
        TokenCallback(token);
    }

    #region 推送

    private static NotiHelper s_noti_helper;

    private static void ResetNotification(Hashtable map)
    {
        NotificationUtil.ResetBadgeNumber();
    }

    public static MdNetParam RequestChangePush(int type, int status)
    {
        MdNetParam mdnp_param = new MdNetParam(Const.s_server_url, "apns_switch",
                    11, false, false, false, false, false);
        mdnp_param.AddParam("key0", type);
        mdnp_param.AddParam("key1", status);
        return mdnp_param;
    }

    #endregion
}
