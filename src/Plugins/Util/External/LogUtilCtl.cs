/*
 * Init registers action_send_operate_log on the system channel; each message passes its
 * log_content string to LogUtil.OperateLog.
 */
using System.Collections;
using UnityEngine;

public class LogUtilCtl
{
    public static void Init()
    {
        MsgManager.AddListener(MsgHelper.Action("system", "action_send_operate_log"), action_send_operate_log);
    }

    public static void action_send_operate_log(Hashtable hash_param)
    {
        string strLog = (string)hash_param["log_content"];
        LogUtil.OperateLog(strLog);
    }
}
