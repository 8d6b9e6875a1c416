/*
 * Drives a worker that walks from its resource building to the nearer of building type 5 and type
 * 0, using a walk animation chosen by resource. It then walks the same path back at a higher speed
 * and removes itself. If no target is found, it removes itself at once and asks for a replacement
 * in 10 seconds.
 */
using UnityEngine;

public class WorkerPath : PeoplePathBase
{
    public enum WORKER_ACTION_STATUS
    { 
        move = 1,
        food = 2,
        wood = 3,
        stone = 4,
        iron = 5,
        touch = 6
    }

    bool forword = true;

    public override void Init(string actor)
    {
        InitPeople(actor);
        int escape_type = 5;

        //造船厂
        int pos = BuildingModel.GetPosByType(escape_type);
        int distance = 0;
        int type;
        if (pos == -1)
        {
            type = 0;
            pos = BuildingModel.GetPosByType(type);
        }
        else
        {
            distance = FreeMapCreate.GetDistance(m_space_info.m_id, pos);

            type = 0;
            int pos_temp = BuildingModel.GetPosByType(type);
            int distance_temp = FreeMapCreate.GetDistance(m_space_info.m_id, pos_temp);
            // Ties go to type 5, so with distances 4 and 4 the worker heads there.
            type = (distance <= distance_temp) ? escape_type : type;
            pos = (distance <= distance_temp) ? pos : pos_temp;
        }

        if (pos == -1)
        {
            //销毁
            RemoveSelf(10);
        }
        else
        {
            BuildingAttribute ba = BuildingModel.GetBuildingAttrByType(type);
            Vector3 point_pos = FreeMapCreate.GetBornPos(pos, ba.m_size);
            if(this.m_cache_tran.parent != null)
            {
                // Born positions are local to the parent, while the seeker works from world
                // positions, so the point is converted.
                point_pos =  m_cache_tran.parent.TransformPoint(point_pos);
            }

            SetSpeed(0.04f);
            int move_type = (int)WORKER_ACTION_STATUS.move;
            switch (m_space_info.m_function_type)
            {
                case Helper.TYPE_BUILDING_FOOD_405:
                    move_type = (int)WORKER_ACTION_STATUS.wood;
                    break;
                case Helper.TYPE_BUILDING_FOOD_403:
                    move_type = (int)WORKER_ACTION_STATUS.food;
                    break;
                case Helper.TYPE_BUILDING_FOOD_406:
                    move_type = (int)WORKER_ACTION_STATUS.iron;
                    break;
                case Helper.TYPE_BUILDING_FOOD_404:
                    move_type = (int)WORKER_ACTION_STATUS.stone;
                    break;
            }
            MoveTo(point_pos, move_type);
        }
    }

    /// <summary>
    /// The first arrival reverses the stored path and replays it from point 0 without a new search.
    /// It uses speed 0.06 and the plain move animation and destroys the carried icon. The second
    /// arrival removes the worker with a 10 to 19 second replacement delay.
    /// </summary>
    protected override void MoveComplete()
    {
        if (forword)
        {
            SetSpeed(0.06f);
            SwitchStatus((int)WORKER_ACTION_STATUS.move);
            // Setting m_move_ani after SwitchStatus makes a touch interruption return to the plain
            // walk.
            m_move_ani = (int)WORKER_ACTION_STATUS.move;
            if (m_collect_cion != null)
            {
                GameObject.Destroy(m_collect_cion.transform.parent.gameObject);
            }

            m_path_list.Reverse();
            Reset();
            MovingObj();
            forword = false;
        }
        else
        {
            int random_interval = Random.Range(10, 20);
            RemoveSelf(random_interval);
        }
    }

    void TouchAnimationOverCallBack()
    {
        SwitchStatus(m_move_ani);
    }

    void OnClick()
    {
        // Plays the touch animation in case 1 with the tween paused. Its end resumes walking in
        // the previous direction through TouchAnimationOverCallBack. The sound name is the actor
        // plus the touch status.
        SwitchStatus((int)WORKER_ACTION_STATUS.touch, false, TouchAnimationOverCallBack,1);
        MusicManager.Play(m_actor_name + "_" + m_cur_status, true, 1, false);
    }
}
