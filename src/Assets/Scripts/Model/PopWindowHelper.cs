/*
 * Opens queued pop-up windows one at a time from LateUpdate, on every fifth frame. It releases due
 * delayed windows even while IapPromote is up, holds off while tips are pending, and waits 0.2
 * seconds after tips end. It then broadcasts the open action of the next eligible item and
 * remembers its name, so nothing else opens until that window closes.
 */
using UnityEngine;

public class PopWindowHelper : MonoBehaviour
{
    const float s_tip_interval = 0.2f;

    bool m_has_tip = false;
    float m_tip_finish_time = 0.0f;
    string m_last_pop_window = string.Empty;


    public bool IsShowingWindow()
    {
        return WindowManager.GetAtive(m_last_pop_window);
    }

    void LateUpdate()
    {
        if (Time.frameCount % 5 != 0)
        {
            return;
        }

        PopWindowModel.ProcessDelayPopWindowItem();

        if (WindowManager.GetAtive("IapPromote"))
        {
            return;
        }

        if (TipModel.HasTips() || (WindowManager.GetAtive("Tip")))
        {
            // These four windows may open over tips. An empty queue gives TopWindow a null name,
            // so tips still block then.
            if (PopWindowModel.TopWindow().m_plugin_name != "TaskEncourage" &&
                PopWindowModel.TopWindow().m_plugin_name != "CastleReward" &&
                PopWindowModel.TopWindow().m_plugin_name != "HeroUpgrade" &&
                PopWindowModel.TopWindow().m_plugin_name != "DragonUpgrade")
            {
                m_has_tip = true;
                return;
            }
        }

        if (m_has_tip)
        {
            m_tip_finish_time = Time.realtimeSinceStartup;
            m_has_tip = false;
        }

        // Example: tips end at 10.0, so passes before 10.2 return. Resetting to 0 then lets later
        // passes through.
        if (Time.realtimeSinceStartup - m_tip_finish_time < s_tip_interval)
        {
            return;
        }
        else
        {
            m_tip_finish_time = 0.0f;
        }

        if (WindowManager.GetAtive(m_last_pop_window))
        {
            return;
        }

        if (PopWindowModel.HasPopWindow())
        {
            PopWindowItem pwi = PopWindowModel.PopWindow();
            if (!string.IsNullOrEmpty(pwi.m_plugin_name))
            {
                MsgManager.Broadcast(MsgHelper.Action(pwi.m_plugin_name, "action_open"), pwi.m_param);
                m_last_pop_window = pwi.m_plugin_name;
            }
        }
    }
}
