/*
 * Builds the watch tower's lists of incoming actions from ActionModel details, grouped by relation
 * value and filtered by status, type and alliance. GetUnfriendlyList first prunes the relation-3
 * list, and returns nothing while building 39 has no level. It then merges relation-1 actions with
 * selected relation-3 actions, skipping repeated action ids. GetFriendlyList keeps relation-1
 * actions of types 8 and 9 that come from the user's own alliance.
 */
using UnityEngine;
using System.Collections.Generic;

public class WatchTowerModel
{
    public WatchTowerModel()
    {
    }

    public static List<ActionDetail> GetUnfriendlyList()
    {
        List<ActionDetail> unfriendlyList = ActionModel.GetActionDetailListByRelation(1);
        List<ActionDetail> selfList = ActionModel.GetActionDetailListByRelation(0);
        List<ActionDetail> allianceList = ActionModel.GetActionDetailListByRelation(3);

        // The walk runs backwards so that RemoveAt does not shift unvisited entries. Types 39 and
        // 40 are kept only when the user's alliance holds the throne and the action comes from
        // another alliance.
        for (int i = allianceList.Count - 1; i >= 0; i--) {
            if (allianceList[i].m_action_type == 39 ||
                allianceList[i].m_action_type == 40) {
                if (ManorModel.GetThroneOccupyAllianceId() == UserData.GetAllianceId()) {
                    if (allianceList[i].m_source_alliance_id != UserData.GetAllianceId())
                        continue;
                }
                allianceList.RemoveAt(i);
            }
        }

        List<ActionDetail> returnList = new List<ActionDetail>();

        // A max level below 1 for building 39 yields an empty list, whatever actions exist.
        if (BuildingModel.GetMaxLevel(39) < 1) {
            return returnList;
        }
        for (int i = 0; i < unfriendlyList.Count; i++) {
            // Only actions with status 0 are listed, here and in the relation-3 loop below.
            if (unfriendlyList[i].m_action_status == 0) {
                if (unfriendlyList[i].m_action_type == 12 ||
                                               unfriendlyList[i].m_action_type == 24 ||
                                               unfriendlyList[i].m_action_type == 39 ||
                                               unfriendlyList[i].m_action_type == 40) {
                    returnList.Add(unfriendlyList[i]);
                }
            }
        }

        bool isKing = ManorModel.IsKing(UserData.GetUserId(), true);
        for (int i = 0; i < allianceList.Count; i++) {
            if (allianceList[i].m_action_status == 0) {
                if (allianceList[i].m_action_type == 39 ||
                                                allianceList[i].m_action_type == 40) {
                    bool isNotAdd = false;
                    foreach (ActionDetail mapDet in returnList) {
                        if (mapDet.m_action_id == allianceList[i].m_action_id) {
                            isNotAdd = true;
                            break;
                        }
                    }
                    // A relation-3 action of type 39 or 40 is added for the king, or for a user
                    // with any relation-0 action of type 41.
                    if (!isNotAdd && isKing) {
                        returnList.Add(allianceList[i]);
                    } else if (!isNotAdd) {
                        for (int j = 0; j < selfList.Count; j ++) {
                            if (selfList [j].m_action_type == 41||isKing){
                                returnList.Add(allianceList[i]);
                                break;                                
                            }
                        }
					}
				} else if (allianceList[i].m_action_type == 12) {
					// A relation-3 type 12 action is added only when the user has a type 13 action
					// aimed at the same target city; the id check keeps repeated matches from
					// adding it twice.
					for (int j = 0; j < selfList.Count; j ++) {
						if (selfList [j].m_action_type == 13 && selfList[j].m_target_city_id == allianceList[i].m_target_city_id) {
							bool isNotAdd = false;
							foreach (ActionDetail mapDet in returnList) {
								if (mapDet.m_action_id == allianceList[i].m_action_id) {
									isNotAdd = true;
									break;
								}
							}
							if (!isNotAdd) {
								returnList.Add(allianceList[i]);
							}		
						}
					}
				}
            }
        }
        return returnList;
    }

    public static List<ActionDetail> GetFriendlyList()
    {
        List<ActionDetail> selfList = ActionModel.GetActionDetailListByRelation(1);

        List<ActionDetail> returnList = new List<ActionDetail>();
        for (int i = 0; i < selfList.Count; i++) {
            if (selfList[i].m_action_status == 0) {
                if (selfList[i].m_action_type == 8 ||
                selfList[i].m_action_type == 9) {
                    returnList.Add(selfList[i]);
                }
            }
        }

        // Keeps only actions whose source alliance is the user's own; walking backwards keeps
        // RemoveAt from skipping entries.
        for (int i = returnList.Count - 1; i >= 0; i--) {
            if (returnList[i].m_source_alliance_id != UserData.GetAllianceId()) {
                returnList.RemoveAt(i);
            }
        }

        return returnList;
    }
}
