/*
 * Routes alliance-mission data through EventModel using the alliance element type. It also ranks
 * alliance members by event score, then by force, then by name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AllianceMissionModel
{
    public AllianceMissionModel() { }
	
	public static EventDetail GetMissionDetail()
	{
		return EventModel.GetEventDetail(ElementType.ELEMENT_TYPE_ALLIANCE);
	}
	
	public static MdNetParam RequestAllianceMissionInfo()
	{
		return EventModel.RequestAllEventInfo();
	}

    public static List<PlayerBrief> GetAllianceHistoryContributionList()
    {
        var members = AllianceModel.GetAllianceMemberList();
        // The list from AllianceModel is sorted in place. Ties on event score fall to higher
        // force, then to the name in ascending order.
        members.Sort((x, y) => {
            return x.m_event_score == y.m_event_score ?
                (x.m_force == y.m_force ? x.m_user_name.CompareTo(y.m_user_name) : y.m_force.CompareTo(x.m_force))
                : y.m_event_score.CompareTo(x.m_event_score);
        });
        return members;
    }
}
