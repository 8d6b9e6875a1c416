/*
 * Groups quests by category, with a finished list and an optional recommended quest. NewList must
 * run before use; it creates the empty lists and leaves the recommendation fields untouched.
 */
using UnityEngine;
using System.Collections.Generic;

public struct QuestList
{
    public bool m_has_recommend;
    public Quest m_recommended;

    public List<Quest> m_economy_list;
    public List<Quest> m_research_list;
    public List<Quest> m_army_list;
    public List<Quest> m_war_list;
    public List<Quest> m_other_list;

    public List<Quest> m_finish_list;

    public void NewList()
    {
        m_economy_list = new List<Quest>();
        m_research_list = new List<Quest>();
        m_army_list = new List<Quest>();
        m_war_list = new List<Quest>();
        m_other_list = new List<Quest>();
        m_finish_list = new List<Quest>();
    }
}
