/*
 * Holds one event as GetEventDetail builds it. If the event is missing, every list stays null;
 * otherwise m_max_goal_point is the largest upper bound among the goal brackets.
 */
using System.Collections.Generic;

// An event of the server's event list with the player's result and its rewards (EventModel.GetEventDetail).
public struct EventDetail
{
    public EventBrief m_basic;
    public SelfResult m_result;
    public List<EventScoreRule> m_score_rule;
    public List<EventReward> m_goal_reward;
    public int m_max_goal_point;
    public List<EventReward> m_rank_reward;
    public List<AlMemberInfo> m_al_member;
}
