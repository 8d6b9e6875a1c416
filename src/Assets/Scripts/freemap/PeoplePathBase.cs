/*
 * Base movement for map people: a Seeker finds an A* path to a target, and the object tweens along
 * its points one segment at a time with DOTween. Each segment's direction picks one of four walk
 * cases, set by animation clip and mirroring. At the last point a flag is set, and Update, every
 * Helper.FRAME_INTERVAL_5 frames, calls the subclass's MoveComplete and refreshes depth sorting.
 * Animation-end events arrive through AnimationOverCallBackParent and run the one-shot callback
 * passed to SwitchStatus. InitPeople must run before everything else.
 */
using DG.Tweening;
using Pathfinding;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Seeker))]
public class PeoplePathBase : MonoBehaviour
{
    public enum ACTION_DIRECTION
    { 
        first       =       1,
        second      =       2
    }

    protected Transform m_cache_tran;
    //不会抖动的图片位置
    protected Transform m_position_tran;
    /// <summary>
    /// Points of the current path; m_now_pos indexes the point currently being walked to.
    /// </summary>
    protected List<Vector3> m_path_list;
    int m_now_pos = 0;
    Seeker m_seeker;
    Tweener m_tweener;
    /// <summary>
    /// Set when the path ends. Update calls MoveComplete, so it runs outside the tween's completion
    /// callback.
    /// </summary>
    protected bool m_has_moved_compute = false;
    float m_last_time;
    protected TransContainer m_ui_container;
    SpriteRenderer m_sr;
    public SpriteRenderer m_collect_cion;
    public SpaceInfo m_space_info;
    /// <summary>
    /// World units per second. Each segment's tween lasts length divided by m_speed, so 3 units at
    /// 0.06 take 50 seconds.
    /// </summary>
    public float m_speed = 0.06f;

    protected Animator m_sp_animator;
    //当前行为状态
    protected int m_cur_status = 1;
    //移动时采用的动作
    protected int m_move_ani = (int)CitizenPath.CITIZEN_ACTION_STATUS.move;
    protected string m_actor_name = string.Empty;

    protected int m_tran_direction = 0;

    float delay = 0f;
    /// <summary>
    /// Local y of the first child, used as the base for depth sorting.
    /// </summary>
    float m_people_offset;
    public void Reset()
    {
        m_now_pos = 0;
    }

    /// <summary>
    /// Seeker path callback. It restarts from point 0 of the new path and begins tweening with the
    /// move animation stored by MoveTo.
    /// </summary>
    void searchComplete(Path p)
    {
        if(this.transform == null || m_position_tran == null)
        {
            return;
        }
        m_now_pos = 0;
        if (p != null)
        {
            m_path_list = p.vectorPath;
            SwitchStatus(m_move_ani);
            MovingObj();
        }
        else
        {
            Debug.Log("Find No Path");
        }
    }

    /// <summary>
    /// Advances to the next point and tweens there. OnComplete calls back here, so the path is
    /// walked segment by segment until the index passes the last point. Point 0 is the start, so
    /// the first call heads to point 1.
    /// </summary>
    protected void MovingObj()
    {
        m_now_pos++;
        if (m_now_pos >= m_path_list.Count)
        {
            m_has_moved_compute = true;
            return;
        }
        Vector3 position = m_path_list[m_now_pos];

        float delta_x = (position - m_path_list[m_now_pos - 1]).magnitude;
        float delata_time = delta_x / m_speed;
        m_tweener = m_cache_tran.DOMove(position, delta_x / m_speed);
        m_last_time = Time.realtimeSinceStartup;

        CheckDirection(position);

        // SetUpdate(false) ties the tween to scaled time, so it slows and stops with
        // Time.timeScale.
        m_tweener.SetUpdate(false);
        m_tweener.SetEase(DG.Tweening.Ease.Linear);
        m_tweener.OnComplete(() =>
        {
            MovingObj();
        });
    }

    public void MoveTo(Vector3 target, int move_ani)
    {
        // The running tween is killed so the old path stops while the new search runs. m_move_ani
        // is stored for searchComplete to use.
        m_tweener.Kill();
        m_seeker.StartPath(this.transform.position, target);
        m_move_ani = move_ani;
    }

    public void RandomMove(int move_ani)
    {
        var graph = AstarPath.active.graphs[0] as GridGraph;
        int node_count = graph.nodes.Length;

        GridNode pb;
        // Draws node indices uniformly until one is walkable, so every walkable node is equally
        // likely.
        while (true)
        {
            int node_index = Random.Range(0, node_count);
            if(graph.nodes[node_index].Walkable)
            {
                pb = graph.nodes[node_index];
                break;
            }
        }

        MoveTo((Vector3)pb.position, move_ani);
    }

    protected virtual void MoveComplete()
    {

    }

    void Update()
    {
        if(m_sr == null)
        {
            return;
        }
        if(m_cache_tran != null && Time.frameCount % Helper.FRAME_INTERVAL_5 == 0)
        {
            m_sr.sortingOrder = GetDepth();
            if(m_has_moved_compute)
            {
                MoveComplete();
                m_has_moved_compute = false;               
            }

            if(m_collect_cion != null)
            {
                m_collect_cion.sortingOrder = m_sr.sortingOrder + 1;
            }
        }
        
    }

    /// <summary>
    /// The cast applies to the difference before multiplying, and lower positions draw on top.
    /// Example: offset 20 and local y 5.7 give (int)14.3 = 14, so 14 * 5 + 10002 = 10072; local y
    /// -10 gives 30 * 5 + 10002 = 10152.
    /// </summary>
    int GetDepth()
    {
        return (int)(m_people_offset - m_cache_tran.localPosition.y) * 5 + 10002;
    }

    public virtual void Init(string actor)
    {

    }

    /// <summary>
    /// Every subclass Init must call this first. It caches the transform, seeker, animator and
    /// sprite of the position_root child, and wires searchComplete as the seeker's callback.
    /// </summary>
    protected void InitPeople(string actor)
    {
        m_cache_tran = this.transform;
        m_people_offset = m_cache_tran.GetChild(0).localPosition.y;
        m_seeker = this.GetComponent<Seeker>();
        m_seeker.pathCallback = searchComplete;
        m_ui_container = new TransContainer(this.transform);
        m_position_tran = m_ui_container["position_root"].transform;
        m_sr = m_position_tran.GetOneWidget<SpriteRenderer>();
        m_sp_animator = this.transform.GetOneWidget<Animator>();
        m_actor_name = actor;

        m_ui_container.root.sortingOrder = GetDepth();
    }

    /// <summary>
    /// Turns the heading to the target into a case by its Atan2 angle: 1 for 0 to -90 degrees, 2
    /// for -90 to -180, 3 for 0 to 90, and 4 for 90 to 180. Example: a target offset of (-1, -1)
    /// gives -135 degrees, case 2.
    /// </summary>
    protected void CheckDirection(Vector3 look_target)
    {
        Vector3 dir = look_target - m_cache_tran.position;
        float degree = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

        if (degree <= 0 && degree >= -90)
        {
            m_tran_direction = 1;
        }
        else if (degree < -90 && degree >= -180)
        {
            m_tran_direction = 2;
        }
        else if (degree >= 0 && degree < 90)
        {
            m_tran_direction = 3;
        }
        else if (degree >= 90 && degree <= 180)
        {
            m_tran_direction = 4; 
        }
        else
        {
            Debug.Log("[special degree]:" + degree);
        }

        SetAnimation(m_tran_direction);
    }

    /// <summary>
    /// Cases 1 and 2 use the first clip, and cases 3 and 4 use the second. Cases 2 and 4 mirror the
    /// sprite with a 180 degree turn about y. The animator is always re-enabled, which ends
    /// CitizenPath's pause freeze.
    /// </summary>
    protected void SetAnimation(int tran_direction)
    {
        if(tran_direction == 1)
        {
            //行走左
            m_sp_animator.Play(GetAnimationPrefix(PeoplePathBase.ACTION_DIRECTION.first));
            m_position_tran.localEulerAngles = new Vector3(0, 0, 0);
        }
        else if(tran_direction == 2)
        {
            //反转
            m_sp_animator.Play(GetAnimationPrefix(PeoplePathBase.ACTION_DIRECTION.first));
            m_position_tran.localEulerAngles = new Vector3(0, 180, 0);
        }
        else if (tran_direction == 3)
        {
            m_sp_animator.Play(GetAnimationPrefix(PeoplePathBase.ACTION_DIRECTION.second));
            m_position_tran.localEulerAngles = new Vector3(0, 0, 0);
        }
        else if (tran_direction == 4)
        {
            m_sp_animator.Play(GetAnimationPrefix(PeoplePathBase.ACTION_DIRECTION.second));
            m_position_tran.localEulerAngles = new Vector3(0, 180, 0);
        }
        m_sp_animator.enabled = true;
    }

    /// <summary>
    /// The clip name joins actor, status and direction with underscores, so status 3 with the
    /// second direction gives the actor name plus "_3_2".
    /// </summary>
    string GetAnimationPrefix(PeoplePathBase.ACTION_DIRECTION direction)
    {
        return m_actor_name + "_" + m_cur_status + "_" + ((int)direction);      
    }

    /// <summary>
    /// Sets the status and replays the clip for the current or given direction. tween_status false
    /// pauses the path tween and true resumes it. The callback waits for the next animation-end
    /// event.
    /// </summary>
    protected void SwitchStatus(int switch_status, bool tween_status = true, Callback ani_over_callback = null, int direction = -1)
    {
        m_animation_callback = null;
        if (tween_status)
        {
            m_tweener.Play<Tweener>();
        }
        else
        {
            m_tweener.Pause<Tweener>();          
        }

        m_animation_callback = ani_over_callback;
        m_cur_status = switch_status;
        if (direction != -1)
        {
            SetAnimation(direction);
        }
        else
        {
            SetAnimation(m_tran_direction);
        }
    }

    protected Callback m_animation_callback;
    //people被动接收
    void AnimationOverCallBackParent(string name)
    {
        if (m_animation_callback != null)
        {
            m_animation_callback();
            m_animation_callback = null;
        }
    }

    /// <summary>
    /// The tween pauses and resumes with the object's active state; the m_cache_tran check skips
    /// objects that were never initialised.
    /// </summary>
    protected void OnDisable()
    {
        if (m_cache_tran != null && m_tweener != null)
        {
            m_tweener.Pause();
        }    
    }

    protected void OnEnable()
    {
        if (m_cache_tran != null)
        {
            if(m_tweener != null)
                m_tweener.Play<Tweener>();
        }      
    }

    /// <summary>
    /// Sends itself and the replacement delay to action_people_remove before calling Destroy, which
    /// Unity carries out at the end of the frame.
    /// </summary>
    protected void RemoveSelf(int interval)
    {
        System.Collections.Hashtable map = new System.Collections.Hashtable();
        map.Add("people", this.gameObject);
        map.Add("interval", interval);
        MsgManager.Broadcast(MsgHelper.Action("building", "action_people_remove"), map);
        GameObject.Destroy(this.gameObject);
    }

    protected void SetSpeed(float speed)
    {
        this.m_speed = speed;
    }
}
