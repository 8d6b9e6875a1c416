/*
 * Groups a rally war's main action, per-slot actions keyed by long and defender city; only the
 * bool constructor allocates them, default leaves them null.
 */
using UnityEngine;
using System.Collections.Generic;

public struct RallyWarDetail
{
    public ActionDetail m_main_action;
    public Dictionary<long, ActionDetail> m_slot_action_hash;
    public ParamRallyCityInfo m_defender_city;
    public RallyWarDetail(bool init)
    {
        m_main_action = new ActionDetail();
        m_slot_action_hash = new Dictionary<long, ActionDetail>();
        m_defender_city = new ParamRallyCityInfo();
    }
}
