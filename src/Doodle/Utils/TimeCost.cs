/*
 * Measures real time between successive LogCost calls. Each call logs the prefix, the label, the
 * call count and the seconds elapsed, then resets the timer.
 */
using UnityEngine;

public class TimeCost
{
    private string m_prefix;

    private float m_time;

    private int m_count;

    public TimeCost(string prefix = "")
    {
        m_time = Time.realtimeSinceStartup;
        m_prefix = prefix;
        m_count = 0;
    }

    public void LogCost(string flag = "")
    {
        Debuger.LogWarning(m_prefix + ":  " + flag + "  " + m_count + "  " + (Time.realtimeSinceStartup - m_time));
        m_time = Time.realtimeSinceStartup;
        m_count++;
    }
}
