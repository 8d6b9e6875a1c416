/*
 * Static attack state; Init clears the attacking flag and marks the last attack action invalid.
 */
using UnityEngine;

public static class MainSceneModel
{
    private static ActionDetail m_last_attack_action;
    private static bool m_is_attacking;

    static MainSceneModel()
    {

    }

    public static void Init()
    {
        m_is_attacking = false;
        m_last_attack_action.m_action_id = ActionDetail.INVALID_ACTION_ID;
    }
}
