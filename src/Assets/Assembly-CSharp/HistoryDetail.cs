/*
 * One past event run. m_result and m_even_reward are filled together, so the reward at each index
 * belongs to the result at that index.
 */
using System.Collections.Generic;

// A past event of the event history (EventModel.GetHistoryDetail)
public struct HistoryDetail
{
    public int m_event_type;
    public int m_content_type;
    public long m_start_time;
    public long m_end_time;
    public string m_start_str;
    public string m_end_str;
    public List<SelfResult> m_result;
    public List<EventReward> m_even_reward;
}
