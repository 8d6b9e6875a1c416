/*
 * Two coroutines poll every 0.2 seconds until login is over, no guide is running and their static
 * flag is still set, then broadcast the Maintain open action and clear that flag. Because the flag
 * stays false afterwards, each coroutine can broadcast at most once per run of the app.
 */
using UnityEngine;
using System.Collections;

public class MaintainHelper : MonoBehaviour
{
    private static bool m_show_to_maintain = true;  //进入维护
    private static bool m_show_advice_update = true;//建议更新
    IEnumerator CheckOpenToMaintain()
    {
        while(!DataManager.LoginOver || !m_show_to_maintain || GuideModel.IsGuideing())
        {
            yield return new WaitForSeconds(0.2f);
        }
        MsgManager.Broadcast(MsgHelper.Action("Maintain", "action_open"), new Hashtable());
        m_show_to_maintain = false;
    }
    IEnumerator CheckOpenAdviceUpdate()
    {
        while (!DataManager.LoginOver || !m_show_advice_update || GuideModel.IsGuideing())
        {
            yield return new WaitForSeconds(0.2f);
        }
        MsgManager.Broadcast(MsgHelper.Action("Maintain", "action_open"), new Hashtable());
        m_show_advice_update = false;
    }
}
