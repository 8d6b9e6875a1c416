/*
 * Drives a citizen that wanders between random walkable grid nodes, pausing with a stand or stop_1
 * animation after each walk, then walks back to where it started and removes itself. The base
 * class reports each arrival through MoveComplete, which plays the pause animation with the tween
 * paused. The end of that animation starts StopForAWhile, which picks the next target. SetBuilding
 * switches to a two-step mode: a walk to a fixed point, then a building animation that faces the
 * origin.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CitizenPath : PeoplePathBase
{
    public enum CITIZEN_ACTION_STATUS
    { 
        move = 1,
        stop_1 = 2,
        stand = 3,
        touch = 4,
        building = 5
    }

    bool m_is_building;
    bool m_building;
    Vector3 m_start_pos;
    /// <summary>
    /// -1 means no walk has finished yet; the first MoveComplete replaces it, and each pause then
    /// lowers it by one.
    /// </summary>
    int m_move_count = -1;
    Callback m_last_callback = null;

    public override void Init(string actor)
    {
        InitPeople(actor);
        // The first walk starts here, so m_move_count is still -1 when it ends.
        RandomMove((int)CITIZEN_ACTION_STATUS.move);

        AnimatorStateInfo animatorInfo = m_sp_animator.GetCurrentAnimatorStateInfo(0);

    }

    protected override void MoveComplete()
    {
        if (!m_is_building)
        {
            if (m_move_count == -1)
            {
                // Integer Random.Range excludes the upper bound, so this is 4, 5 or 6. The first
                // path's starting point is kept as the home to return to.
                m_move_count = Random.Range(4, 7);
                m_start_pos = m_path_list[0];
            }
            if (m_move_count > 0)
            {
                // This is 0 or 1, an even choice between stand and stop_1. The tween stays paused,
                // and the animation's end calls IntervalAnimationOverCallBack.
                int temp_status = Random.Range(0, 2);
                int select_status = (temp_status == 0) ? (int)CITIZEN_ACTION_STATUS.stand : (int)CITIZEN_ACTION_STATUS.stop_1;
                SwitchStatus(select_status, false, IntervalAnimationOverCallBack);
                m_move_count--;
                if(m_collect_cion == null)
                    PeopleControlCtl.AddCollectIcon(this.gameObject, m_space_info.m_function_type);
            }
            else
            {
                // The delay is 5 to 9 seconds. RemoveSelf passes it to action_people_remove, which
                // queues a replacement for the same building after that delay.
                int interval = Random.Range(5, 10);
                RemoveSelf(interval);
            }
        }
        else
        {
            // The first completion walks to the fixed point. The next one faces the origin and
            // plays the building animation with the tween paused.
            if (!m_building)
            {
                Vector3 building_pos = new Vector3(0.1f, 0.1f, 0);
                MoveTo(building_pos, (int)CITIZEN_ACTION_STATUS.move);
                m_building = true;
            }
            else
            {
                Vector3 look_pos = new Vector3(0f, 0f, 0f);
                CheckDirection(look_pos);
                SwitchStatus((int)CITIZEN_ACTION_STATUS.building, false);

                m_building = false;
                
            }
        }
    }

    public void SetBuilding(bool building)
    {
        //如果在移动，停止
        m_is_building = building;
        // A pending pause is cancelled so it cannot start a walk after the mode change.
        // MoveComplete then acts on the new mode at once.
        StopCoroutine("StopForAWhile");
        MoveComplete();
    }

    void IntervalAnimationOverCallBack()
    {
        StopCoroutine("StopForAWhile");
        // Restarting rather than only starting keeps a single pause running if the animation end
        // fires twice.
        StartCoroutine("StopForAWhile");
    }

    IEnumerator StopForAWhile()
    {
        m_sp_animator.enabled = false;

        // Integer Random.Range gives 1 or 2 seconds.
        yield return new WaitForSeconds(Random.Range(1, 3));

        if (m_move_count > 0)
        {
            //move to target
            RandomMove((int)CITIZEN_ACTION_STATUS.move);
        }
        else
        {
            //move to base
            MoveTo(m_start_pos, (int)CITIZEN_ACTION_STATUS.move);
        }
    }

    void OnEnable()
    { 
        if(m_cache_tran != null)
        {
            base.OnEnable();
            // A disabled animator marks a citizen that was pausing when it was deactivated. The
            // coroutine stops with the object, so the next walk is started here instead.
            if (!m_sp_animator.enabled)
            {
                if (m_move_count > 0)
                {
                    //move to target
                    RandomMove((int)CITIZEN_ACTION_STATUS.move);
                }
                else
                {
                    //move to base
                    MoveTo(m_start_pos, (int)CITIZEN_ACTION_STATUS.move);
                }
            }
        }
    }

    void TouchAnimationOverCallBack()
    {
        SwitchStatus(m_move_ani);
        if (m_last_callback != null)
        {
            m_last_callback();
            m_last_callback = null;
        }
    }
}
