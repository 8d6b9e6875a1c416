/*
 * Holds timed quests in four lists grouped by state, plus a refresh time. Init must be called
 * first, because the struct's lists start null; TimeQuest.Init also initialises its nested
 * TimeQuestList in place.
 */
using UnityEngine;
using System.Collections.Generic;

public struct TimeQuest
{
    public long m_refresh_time;
    public TimeQuestList m_time_quest_list;

    public void Init()
    {
        m_refresh_time = 0;
        m_time_quest_list = new TimeQuestList();
        m_time_quest_list.Init();
    }
}

public struct TimeQuestList
{
    public List<TimeQuestBrief> m_unknow_list;
    public List<TimeQuestBrief> m_waitstart_list;
    public List<TimeQuestBrief> m_running_list;
    public List<TimeQuestBrief> m_finish_list;

    public void Init()
    {
        m_unknow_list = new List<TimeQuestBrief>();
        m_waitstart_list = new List<TimeQuestBrief>();
        m_running_list = new List<TimeQuestBrief>();
        m_finish_list = new List<TimeQuestBrief>();
    }
}
