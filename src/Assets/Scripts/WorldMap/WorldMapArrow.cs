/*
 * Draws one march on the world map: footprint strips from the march's source to its target, the
 * moving troop sprites, a coloured status circle, and a battle layer that can run a scripted
 * dragon-attack sequence against a monster. SetMapArrow is the entry point. It rebuilds only when
 * IsActionChange sees a difference from m_last_action, then runs the Set* helpers in a fixed order
 * and records the action. All child visuals come from the shared pool on WorldMapCamera through
 * GetChild and go back through ReturnChild, so each root is emptied before reuse and on disable.
 * Coroutines poll ActionModel and MapModel for the action's latest state to re-enter SetMapArrow
 * or finish a fight, while Update scrolls the footprint UVs every fifth frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class WorldMapArrow : MonoBehaviour
{
    /// <summary>
    /// UV offset that Update subtracts from each footprint texture every fifth frame. MOVE_SPEED is
    /// used normally; STAY_SPEED is used when IsKeepLineAction is true, so the footprints creep
    /// slower. At 0.03 a full wrap of uvRect.y takes 34 updates, which is about 170 frames.
    /// </summary>
    private const float MOVE_SPEED = 0.03f;
    private const float STAY_SPEED = 0.01f;   
    /// <summary>
    /// Lookup wrapper built on this transform in Init. It is indexed by child name ("arrow_root",
    /// "move_root", "road", "circle", "fight_root", "dragon") or by a Transform, and sets active
    /// state, sorting, layer, texture size and text. Awake creates it, so it exists before any Set*
    /// call.
    /// </summary>
    private TransContainer m_ui_container;
    private Transform m_trans;
    /// <summary>
    /// Footprint textures collected at the end of SetFootprint and scrolled by Update. It holds
    /// only the textures already under arrow_root when SetFootprint returns.
    /// </summary>
    private UITexture[] m_texs;
    /// <summary>
    /// Set true once SetMapArrow has built the visuals and cleared in Uninit; Update scrolls only
    /// while it is true.
    /// </summary>
    private bool m_is_running;
    private float m_arrow_speed;
    /// <summary>
    /// The action last passed to SetMapArrow, stored even when no rebuild follows. ShowTroop, the
    /// polling coroutines and the sound checks read it.
    /// </summary>
    private ActionDetail m_action;
    /// <summary>
    /// The action the visuals were last built for. It starts as INVALID_ACTION_ID, so the first
    /// call with a valid id counts as a change.
    /// </summary>
    private ActionDetail m_last_action;
    /// <summary>
    /// Map block of the tile being fought. Only PlayDragonFighttingAnim sets it, and every path
    /// that drops it calls SetMapBlock(false) first.
    /// </summary>
    private MapBlockControl m_block_control;
    /// <summary>
    /// Endpoints are kept so that CheckActionFakeStatus can call SetMapArrow again with the same
    /// source and target.
    /// </summary>
    private Vector3 m_source_pos;
    private Vector3 m_target_pos;
    private WorldMapCamera m_world_map_camera;
    /// <summary>
    /// Folder prefix for every prefab this class fetches through GetChild.
    /// </summary>
    private string m_task_asset_path = "prefab/scene/WorldMap/Prefab/MapTask/";
    private string m_dragon_asset_path = "prefab/scene/DragonScene/";
    private string m_monster_asset_path = "prefab/scene/WorldMap/Animation/";
    /// <summary>
    /// Whether the source sid was an enemy city when the visuals were last built. IsActionChange
    /// compares it, so a change in that status alone forces a rebuild.
    /// </summary>
    private bool m_is_enemy;
    /// <summary>
    /// Filled near the end of a fight on an elite monster, and handed to the popup queued by
    /// DelayOpenDragonChallengerRewardWindow.
    /// </summary>
    private RewardShowBrief m_challenger_reward_brief;

    /// <summary>
    /// Base sorting order. GetDepth adds a per-layer offset, for example GetDepth(3) = 3003 for the
    /// dragon march sprite and GetDepth(10) = 3010 for the dragon attack model.
    /// </summary>
    private int c_sort_depth = 3000;
    /// <summary>
    /// Fight effects sit at +offset from fight_root for the monster side and at -offset for the
    /// dragon side, with fight_root itself placed on the march target.
    /// </summary>
    private static Vector3 s_monster_pos_offset = new Vector3(30, 22, 5);
    /// <summary>
    /// Every asset path GetChild has loaded, kept without duplicates. It is static, so all arrows
    /// share it.
    /// </summary>
    public static List<string> s_loaded_asset_list = new List<string>();

    /// <summary>
    /// Awake.
    /// </summary>
    private void Awake()
    {
        // Init runs in Awake so that the container and reset state exist before any outside call
        // to SetMapArrow.
        Init();
    }

    /// <summary>
    /// Init this instance.
    /// </summary>
    private void Init()
    {
        m_trans = this.transform;
        m_ui_container = new TransContainer(m_trans);
        m_is_running = false;
        // Marking the last action invalid makes the next SetMapArrow with a valid id pass
        // IsActionChange and rebuild.
        m_last_action.m_action_id = ActionDetail.INVALID_ACTION_ID;
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    private void OnDisable()
    {
        // Children go back to the pool before the state reset. ReturnAllChild still reads m_action
        // to decide whether to stop the dragon sound.
        ReturnAllChild();
        Uninit();
    }

    /// <summary>
    /// Uninit this instance.
    /// </summary>
    private void Uninit()
    {
        m_is_running = false;
        // Resetting m_last_action means that re-enabling and calling SetMapArrow with the same
        // action rebuilds everything instead of returning early.
        m_last_action.m_action_id = ActionDetail.INVALID_ACTION_ID;
		if(m_block_control!=null){
        	// The monster block is restored and forgotten, so a later fight does not act on a
        	// stale block.
        	m_block_control.SetMapBlock(false);
            m_block_control = null;
		}
    }

    /// <summary>
    /// Shows the troop.
    /// </summary>
    public void ShowTroop()
    {
        // Sends the current m_action to the TroopPop handler. m_action is updated on every
        // SetMapArrow call, so this is the latest action even if nothing was rebuilt.
        System.Collections.Hashtable data = new System.Collections.Hashtable();
        data.Add("action", m_action);
        MsgManager.Broadcast(MsgHelper.Action("TroopPop", "action_open"), data);
    }

    /// <summary>
    /// Sets the map arrow.
    /// </summary>
    /// <param name="world_map_camera">World map camera.</param>
    /// <param name="from_p">From position.</param>
    /// <param name="to_p">To position.</param>
    /// <param name="cur_action">Current action.</param>
    public void SetMapArrow(WorldMapCamera world_map_camera, Vector3 from_p, Vector3 to_p, ActionDetail cur_action)
    {
        // m_action must be assigned before the change test, because IsActionChange compares
        // m_action with m_last_action.
        m_action = cur_action;

        // A repeated call with an unchanged action returns here, so running tweens, coroutines and
        // effects keep going undisturbed.
        if(!IsActionChange())
        {
            return;
        }

        // Stops every coroutine of the previous build, including CheckActionFakeStatus,
        // PlayDragonFighttingAnim and RepeatActive, before the helpers below start new ones.
        StopAllCoroutines();

        // A block still held from an earlier fight is restored before the new state is drawn.
        if (m_block_control != null)
        {
            m_block_control.SetMapBlock(false);
            m_block_control = null;
        }

        m_world_map_camera = world_map_camera;
        m_source_pos = from_p;
        m_target_pos = to_p;
        Vector3 world_direction = to_p - from_p;
        // The arrow object sits at the source, so every child below is placed by local offsets
        // from it. For example, from (100,50) to (400,450) the direction is (300,400).
        m_trans.localPosition = from_p;

        m_ui_container[m_trans].active = true;

        Vector3 direction = to_p - from_p;
        float euler_degree = 0f;
        // A zero-length march gets no arrow. Otherwise arrow_root is shown with sorting order
        // 32000 and the angle is computed.
        if (direction == Vector3.zero)
        {
            m_ui_container["arrow_root"].active = false;
        }
        else
        {
            m_ui_container["arrow_root"].active = true;
            m_ui_container["arrow_root"].sortingOrder = 32000; //永远在道路之上
            // Atan2 gives degrees in (-180,180], counter-clockwise from +x. For (300,400) this is
            // about 53.13, which drives the footprint rotation and the sprite suffix.
            euler_degree = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        }

        // Turns arrow_root off now and back on at the end of this frame, after all the helpers
        // below have attached their children.
        StartCoroutine(SetArrowRootAative(m_ui_container["arrow_root"].transform));

        // Order matters. SetFootprint must run before SetTroopCircleAni, which writes icons onto
        // the footprint children. Every helper must also run before m_last_action is updated,
        // because SetTroopPos and SetCircleAnimation compare against the previous action.
        SetTroopPos(direction, cur_action);

        SetTroopAni(direction, euler_degree, cur_action);

        SetFootprint(world_direction, euler_degree, cur_action);

        SetTroopCircleAni(direction, euler_degree, cur_action);

        // world_direction equals direction, so fight_root ends up on the target.
        SetFightingAnimation(world_direction, euler_degree, cur_action);

        // Recorded only after all helpers have run, for the reason given at the SetTroopPos call.
        m_last_action = cur_action; 

        m_is_running = true;

        // Statuses 12, 6 and 4 scroll the footprints at STAY_SPEED; all others use MOVE_SPEED.
        m_arrow_speed = IsKeepLineAction() ? STAY_SPEED : MOVE_SPEED;

        // Stored for the next IsActionChange comparison.
        m_is_enemy = ThemeEventModel.IsEnemiesCity(cur_action.m_source_sid);
    }

    private IEnumerator SetArrowRootAative(Transform trans)
    {
        // Deactivating and reactivating across the end of the frame gives every widget under trans
        // a fresh enable once its new children are in place.
        m_ui_container[trans].active = false;

        yield return new WaitForEndOfFrame();

        m_ui_container[trans].active = true;
    }

    private bool IsKeepLineAction()
    {
        // These are the same three statuses for which SetTroopCircleAni shows no circle.
        if (m_action.m_action_status == 12 || m_action.m_action_status == 6 || m_action.m_action_status == 4)
            return true;
        else
            return false;
    }

    private IEnumerator CheckActionFakeStatus()
    {
        // Started by SetTroopPos for moving marches. Each pass fetches a fresh copy of the action,
        // first from ActionModel with argument 4 and then from MapModel. It stops with an error
        // log if neither source has the action.
        while (true)
        {
            ActionDetail action = ActionModel.GetActionDetail(m_action.m_action_id, 4);
            if (action.m_action_id == ActionDetail.INVALID_ACTION_ID)
            {
                action = MapModel.GetMapAction(m_action.m_action_id);
            }

            if (action.m_action_id == ActionDetail.INVALID_ACTION_ID)
            {
                Debug.LogError("action update error!:" + m_action.m_action_id);
                break; ;
            }

            if (action.m_time_end > TimerManager.GameTime())
            {
                // Sleeps half of the remaining time, but never less than 1 s. With 10 s left it
                // waits 5 s; with under 2 s left the 1 s floor applies. The loop then rechecks the
                // action.
                float wait_time = Mathf.Max((m_action.m_time_end - TimerManager.GameTime()) / 2, 1);
                yield return new WaitForSeconds(wait_time);
            }
            else
            {
                // Once the end time has passed, a switch to battle status rebuilds the arrow
                // through SetMapArrow with the stored endpoints. In every case the loop ends after
                // this check.
                if (action.m_action_status == ActionDetail.STATUS_BATTLE)
                {
                    SetMapArrow(m_world_map_camera, m_source_pos, m_target_pos, action);
                }

                break; ;
            }
        }
    }
    
    private void SetFootprint(Vector3 direction, float euler_degree, ActionDetail cur_action)
    {
        // Clears arrow_root and attaches one or two footprint strips that point along direction. A
        // strip's texture height is its length in map units, and uvRect.height = length / 128
        // tiles the 128-unit texture along it.
        ReturnChild(m_ui_container["arrow_root"].transform);

		float len = direction.magnitude;
		float len_div = 333;
        float len_tex = 128;
		// Up to 666 units (2 × 333) one full-length strip is drawn. For example, len 500 gives a
		// 16×500 strip with a uv height of 3.90625. A longer march gets two strips of 333 × 1.3 ≈
		// 432.9 units each, one starting at the source and one ending at the target, with nothing
		// drawn between them.
		if(len <=  len_div*2){
        GetChild(m_task_asset_path, "worldmap_footprint", (arg1) =>
        {
            Transform tran = (Transform)arg1;
            tran.parent = m_ui_container["arrow_root"].transform;
            m_ui_container[tran].layer = m_ui_container["arrow_root"].layer;
            // The strip's length runs along local +y while euler_degree is measured from +x, hence
            // the -90 offset. The Bottom pivot at the origin makes the strip start at the source.
            tran.localEulerAngles = new Vector3(0, 0, euler_degree - 90);
            tran.localScale = Vector3.one;
            tran.localPosition = Vector3.zero;
            m_ui_container[tran].tex_size = new Vector2(16f, len);

            UITexture tex = m_ui_container[tran].transform.GetComponentInChildren<UITexture>();
            tex.type = UIBasicSprite.Type.Simple;
            tex.pivot = UIBasicSprite.Pivot.Bottom;
            tex.transform.localPosition = Vector3.zero;
            //to display texture from bottom to example => tex_size.y =1024 so y=1024/tex_height=1024/128=8,so uvRect.y=8
            Rect tuv = tex.uvRect;
            // Tiling follows the real length. At len 384 the height is 3, so the texture repeats
            // three times.
            tuv.height = len/len_tex;
            tex.uvRect = tuv;
        });
		}else{
			// only move 333 step
			float real_len = len_div*1.3f;
			GetChild(m_task_asset_path, "worldmap_footprint", (arg1) =>
			{
				Transform tran = (Transform)arg1;
				tran.parent = m_ui_container["arrow_root"].transform;
				m_ui_container[tran].layer = m_ui_container["arrow_root"].layer;
				tran.localEulerAngles = new Vector3(0, 0, euler_degree - 90);
				tran.localScale = Vector3.one;
				tran.localPosition = Vector3.zero;
				m_ui_container[tran].tex_size = new Vector2(16f,real_len );

				UITexture tex = m_ui_container[tran].transform.GetComponentInChildren<UITexture>();
				// The two long strips use opposite alpha-gradient types, so their ends blend
				// toward the empty middle of the path.
				tex.type = UIBasicSprite.Type.AlphaGradientInvert;
				tex.pivot = UIBasicSprite.Pivot.Bottom;
				tex.transform.localPosition = Vector3.zero;
				//to display texture from bottom to example => tex_size.y =1024 so y=1024/tex_height=1024/128=8,so uvRect.y=8
				Rect tuv = tex.uvRect;
				tuv.height = real_len/len_tex;
				tex.uvRect = tuv;
			});
			GetChild(m_task_asset_path, "worldmap_footprint", (arg1) =>
				{
					Transform tran = (Transform)arg1;
					tran.parent = m_ui_container["arrow_root"].transform;
					m_ui_container[tran].layer = m_ui_container["arrow_root"].layer;
					tran.localEulerAngles = new Vector3(0, 0, euler_degree - 90);
					tran.localScale = Vector3.one;
					// This strip is placed on the target, and its Top pivot makes it extend back
					// toward the source.
					tran.localPosition = direction ;
					m_ui_container[tran].tex_size = new Vector2(16f,real_len);

					UITexture tex = m_ui_container[tran].transform.GetComponentInChildren<UITexture>();
					tex.type = UIBasicSprite.Type.AlphaGradient;
					tex.pivot = UIBasicSprite.Pivot.Top;
					tex.transform.localPosition = Vector3.zero;
					//to display texture from bottom to example => tex_size.y =1024 so y=1024/tex_height=1024/128=8,so uvRect.y=8
					Rect tuv = tex.uvRect;
					tuv.height = real_len/len_tex;
					tex.uvRect = tuv;
				});
		}

        // Only textures already attached are captured. Pool hits attach at once inside GetChild;
        // loads that finish later are not included.
        m_texs = m_ui_container["arrow_root"].transform.GetComponentsInChildren<UITexture>();
    }

    private bool IsActionChange()
    {
        // Any difference in id, status, type, source or target city, or enemy status forces a
        // rebuild. A changed end time counts only outside battle, so server time updates during a
        // fight do not rebuild and restart the fight coroutine.
        if (m_last_action.m_action_id != m_action.m_action_id
            || m_last_action.m_action_status != m_action.m_action_status
            || m_last_action.m_action_type != m_action.m_action_type
            || m_last_action.m_source_city_id != m_action.m_source_city_id
            || m_last_action.m_target_city_id != m_action.m_target_city_id
            || (m_last_action.m_time_end != m_action.m_time_end && m_action.m_action_status != ActionDetail.STATUS_BATTLE)
            || m_is_enemy != ThemeEventModel.IsEnemiesCity(m_action.m_source_sid))
        {
            return true;
        }

        return false;
    }

    
    /// <summary>
    /// Sets the troop pos.
    /// </summary>
    /// <param name="direction">Direction.</param>
    /// <param name="cur_action">Action.</param>
    private void SetTroopPos(Vector3 direction, ActionDetail cur_action)
    {
        // move_root carries the troop sprites. Only STATUS_RUN and status 2 show it; every other
        // status hides it and returns.
        Transform tran = m_ui_container["move_root"].transform;
        // DOKill drops any tween left from an earlier build, including a pending SetTroopMovePos
        // chain, so two tweens never drive move_root at once.
        tran.DOKill();
        
        if(cur_action.m_action_status != ActionDetail.STATUS_RUN && cur_action.m_action_status != 2)
        {
            m_ui_container[tran].active = false;
            return;
        }

        m_ui_container[tran].active = true;

        // Progress is 1 minus the remaining time over the total time, clamped to 0..1. For
        // example, with a cost of 100 and 30 left, progress is 0.7.
        float real_percent = 1 - (cur_action.m_time_end - TimerManager.GameTime()) * 1f / (cur_action.m_time_cost);
        real_percent = Mathf.Clamp01(real_percent);

        // The position is reset only when id or status changed. Other changes, such as a new end
        // time, keep the current position and re-time the move from there.
        if (m_last_action.m_action_id != m_action.m_action_id
            || m_last_action.m_action_status != m_action.m_action_status)
        {
            if (m_last_action.m_action_id == ActionDetail.INVALID_ACTION_ID)
            {
                // On a first display the troop jumps to its progress point; at 0.7 with direction
                // (300,400) it lands at (210,280).
                tran.transform.localPosition = direction * real_percent;
            }
            else if (m_last_action.m_action_status == ActionDetail.STATUS_RUN && m_action.m_action_status == 2)
            {
                // On a switch from STATUS_RUN to status 2 the current offset is shifted by
                // direction. Any other status change restarts the troop at the origin.
                tran.transform.localPosition = direction + tran.transform.localPosition;
            }
            else
            {
                tran.transform.localPosition = Vector3.zero;
            }
        }

        // Stopping by name before starting ensures only one polling loop runs.
        StopCoroutine("CheckActionFakeStatus");
        StartCoroutine("CheckActionFakeStatus");

        List<MarchRoad> road_list = null;
        // A running march follows the road from source to target; any other status follows it from
        // target to source.
        if (cur_action.m_action_status == ActionDetail.STATUS_RUN) //Move to target city
        {
            road_list = MarchSelectModel.GetRoadList(cur_action.m_source_crood, cur_action.m_target_crood, cur_action.m_source_sid, cur_action.m_target_sid);
        }
        else //Return to source city
        {
            road_list = MarchSelectModel.GetRoadList(cur_action.m_target_crood, cur_action.m_source_crood, cur_action.m_target_sid, cur_action.m_source_sid);
        }

        // With no road points the troop tweens straight to direction over the remaining time plus
        // 0.3 s, at linear speed.
        if (road_list.Count <= 0)
        {
            float total_time = cur_action.m_time_end - TimerManager.GameTime() + 0.3f; //消除战斗让路效果的加大
            m_ui_container["move_root"].transform.DOLocalMove(direction, total_time).SetEase(Ease.Linear);
            return;
        }

        // Finds the road segment the troop is on. It takes the first pair of points, as offsets
        // from the arrow, whose x values lie strictly on either side of the troop's x, or whose
        // first x equals it. A troop at x 150 between road x 100 and 200 gives (50)(-50) < 0, so
        // that segment is picked. If no segment matches, cur_step stays 0 and SetTroopMovePos does
        // nothing.
        int cur_step = 0;
        Vector3 last_pos = tran.localPosition;
        
        for (int i = 1, imax = road_list.Count; i < imax; ++i)
        {
            MarchRoad road1 = road_list[i - 1];
            MarchRoad road2 = road_list[i];

            Vector3 to_road1_offset = m_world_map_camera.m_world_map_creat.CoordToLocalPos(road1.m_x, road1.m_y, 0) - m_trans.localPosition;
            Vector3 to_road2_offset = m_world_map_camera.m_world_map_creat.CoordToLocalPos(road2.m_x, road2.m_y, 0) - m_trans.localPosition;

            if ((last_pos.x - to_road1_offset.x) * (last_pos.x - to_road2_offset.x) < 0 || last_pos.x == to_road1_offset.x)
            {
                cur_step = i;
                break;
            }
        }

        MarchRoad last_road = road_list[road_list.Count - 1];
        // End point of the road as an offset from the arrow; used as the measure of total distance
        // left.
        Vector3 final_pos = m_world_map_camera.m_world_map_creat.CoordToLocalPos(last_road.m_x, last_road.m_y, 0) - m_trans.localPosition;

        SetTroopMovePos(direction, cur_action, road_list, cur_step, m_ui_container["move_root"].transform, final_pos);
    }

    private void SetTroopMovePos(Vector3 direction, ActionDetail cur_action, List<MarchRoad> road_list, int step, Transform move_root, Vector3 final_pos)
    {
        // Ends the chain. Each completed tween calls this again with step + 1 until the last
        // segment has been walked.
        if (step < 1 || step >= road_list.Count)
        {
            return;
        }

        MarchRoad road1 = road_list[step - 1];
        MarchRoad road2 = road_list[step];

        Vector3 from_p = move_root.localPosition;
        // Offset of the current segment's end point. It is used only to measure distance; the
        // tween target below lies on the straight line to direction.
        Vector3 to_p = m_world_map_camera.m_world_map_creat.CoordToLocalPos(road2.m_x, road2.m_y, 0) - m_trans.localPosition;

        float wilderness_distance = 0;
        float actual_distance = 0;

        // Weight for road points of type 11, taken from basic factor 124 scaled by 10000. A factor
        // of 20000 would give 0.5.
        float level_ratio = 10000f / GameData.GetBasicFactor(124);

        // Sums the remaining segments twice: wilderness_distance is the raw length, and
        // actual_distance weights segments that start on a type 11 point by level_ratio.
        for (int i = step; i < road_list.Count; ++i)
        {
            MarchRoad road11 = road_list[i - 1];
            MarchRoad road22 = road_list[i];

            float distance = MarchSelectModel.GetDistance(road11.m_x, road11.m_y, road22.m_x, road22.m_y);
            wilderness_distance += distance;
            if (road11.m_type == 11)
            {
                distance = distance * level_ratio;
            }
            actual_distance += distance;
        }

        float cur_level_ratio = 1;
        // The current segment is weighted by 5 when it starts on a type 11 point, and by 1
        // otherwise.
        if(road1.m_type == 11)
        {
            cur_level_ratio = 5f;
        }

        float need_distance = MarchSelectModel.GetDistance(from_p.x, from_p.y, to_p.x, to_p.y);
        float cur_speed_distance = need_distance * cur_level_ratio;
        float final_distance = MarchSelectModel.GetDistance(from_p.x, from_p.y, final_pos.x, final_pos.y);

        // Scales the straight-line distance left by the weighted-to-raw ratio of the road, so slow
        // road types stretch the total.
        float final_speed_distance = final_distance / wilderness_distance * actual_distance;

        // Worked case with no type 11 points: need 100 and final 400 give distance_percent 0.25
        // and speed_percent 0.25. With 20 s left, the tween lasts 5 s.
        float distance_percent = need_distance / final_distance;
        float speed_percent = cur_speed_distance / final_speed_distance;

        float speed = speed_percent * (cur_action.m_time_end - TimerManager.GameTime());
        // The troop moves the same fraction along the straight line to direction. From (0,0)
        // toward (400,0) at 0.25 it tweens to (100,0).
        Vector3 target = from_p + (direction - from_p) * distance_percent;

        m_ui_container["move_root"].transform.DOLocalMove(target, speed).SetEase(Ease.Linear).OnComplete(() => 
        {
            SetTroopMovePos(direction, cur_action, road_list, step + 1, m_ui_container["move_root"].transform, final_pos);
        });
    }

    private void SetTroopCircleAni(Vector3 direction, float euler_degree, ActionDetail cur_action)
    {
        // Picks a circle prefab and an arrow icon index. An enemy source overrides the status
        // rules with the enemy circle and icon 4. If neither value is set, both steps below are
        // skipped.
        string circle_type_name = string.Empty;
        int icon_type = -1;
        if (ThemeEventModel.IsEnemiesCity(cur_action.m_source_kid))
        {
            circle_type_name = "circle_kvk_enemy";
            icon_type = 4;
        }
        else
        {
            switch (cur_action.m_action_status)
            {
                case ActionDetail.STATUS_RUN:
                    // For a running march, the action type picks the colour: red with icon 2, blue
                    // with icon 0, blue-purple with icon 3 for type 31, and white with icon 1 for
                    // anything else.
                    if (cur_action.m_action_type == 12
                            || cur_action.m_action_type == 22
                            || cur_action.m_action_type == 10
                            || cur_action.m_action_type == 24
                            || cur_action.m_action_type == 39
                            || cur_action.m_action_type == 43
                            || cur_action.m_action_type == 40
                       )
                    {
                        circle_type_name = "circle_red";
                        icon_type = 2;
                    }
                    else if (cur_action.m_action_type == 9
                             || cur_action.m_action_type == 8
                             || cur_action.m_action_type == 35
                             || cur_action.m_action_type == 13
                             || cur_action.m_action_type == 23
                             || cur_action.m_action_type == 26
                             || cur_action.m_action_type == 25
                             || cur_action.m_action_type == 41
                             || cur_action.m_action_type == 42
                             || cur_action.m_action_type == 17
                        )
                    {
                        circle_type_name = "circle_blue";
                        icon_type = 0;
                    }
                    else if (cur_action.m_action_type == 31)
                    {
                        circle_type_name = "circle_bluepurple";
                        icon_type = 3;
                    }
                    else
                    {
                        circle_type_name = "circle_white";
                        icon_type = 1;
                    }
                    break;
                case 2:
                    circle_type_name = "circle_white";
                    icon_type = 1;
                    break;
                // Battle hides the circle and the arrow and empties the circle root. Statuses 12,
                // 4 and 6 set an icon but empty the circle root and draw no circle.
                case ActionDetail.STATUS_BATTLE:
                    m_ui_container["circle"].active = false;
                    m_ui_container["arrow_root"].active = false;
                    ReturnChild(m_ui_container["circle"].transform);
                    break;
                case 12:
                    m_ui_container["circle"].active = false;
                    icon_type = 3;
                    ReturnChild(m_ui_container["circle"].transform);
                    break;
                case 4:
                case 6:
                    m_ui_container["circle"].active = false;
                    icon_type = 0;
                    ReturnChild(m_ui_container["circle"].transform);
                    break;
            }
        }

        if (icon_type != -1)
        {
            Transform tran = m_ui_container["arrow_root"].transform;
            // The icon goes onto the "icon" node of each child of arrow_root, which are the
            // footprint strips from SetFootprint. Strips that are still loading do not get it.
            string icon = DataUtil.GetIconName(ICON_TYPE.MAP_ARROW, icon_type);
            for (int i = 0, imax = tran.childCount; i < imax; ++i)
            {
                Transform child_tran = tran.GetChild(i);
                m_ui_container[child_tran]["icon"].icon = icon;
            }
        }

        // 队列状态不设置圆圈
        if (circle_type_name == string.Empty)
        {
            return;
        }

        // Status 2 and running marches draw a circle. Battle, 12, 4 and 6 leave the name empty and
        // returned above.
        SetCircleAnimation(circle_type_name);
    }

    private void GetDirectionSuffix(float euler_degree, ref int prefab_suffix, ref float x_scale)
    {
        // Maps the angle into eight 45-degree sectors centred on the axes and returns a prefab
        // suffix plus an x mirror. For example, 53.13 degrees gives suffix 1 with scale 1, 135
        // gives suffix 1 mirrored, and 180 falls to the final branch, which gives suffix 4
        // mirrored.
        prefab_suffix = 0;
        x_scale = 1f;
        // Suffix number :上=4, 右上=1, 右=2, 右下=1 scaleX*-1, 下=0, 左下=3, 左=0 scaleX*-1, 左上=4 scaleX*-1
        if (euler_degree >= -22.5f && euler_degree < 22.5f)
        {
            prefab_suffix = 4;
        }
        else if (euler_degree >= 22.5f && euler_degree < 67.5f)
        {
            prefab_suffix = 1;
        }
        else if (euler_degree >= 67.5f && euler_degree < 112.5f)
        {
            prefab_suffix = 2;
        }
        else if (euler_degree >= 112.5f && euler_degree < 157.5f)
        {
            prefab_suffix = 1;
            x_scale = -1f;
        }
        else if (euler_degree < -22.5f && euler_degree >= -67.5f)
        {
            prefab_suffix = 0;
        }
        else if (euler_degree < -67.5f && euler_degree >= -112.5f)
        {
            prefab_suffix = 3;
        }
        else if (euler_degree < -112.5f && euler_degree >= -157.5f)
        {
            prefab_suffix = 0;
            x_scale = -1f;
        }
        else
        {
            prefab_suffix = 4;
            x_scale = -1f;
        }
    }

    /// <summary>
    /// Sets the troop animation.
    /// </summary>
    /// <param name="direction">Direction.</param>
    /// <param name="euler_degree">Euler degree.</param>
    /// <param name="cur_action">Action.</param>
    private void SetTroopAni(Vector3 direction, float euler_degree, ActionDetail cur_action)
    {
        // Empties the road root and, for STATUS_RUN or status 2 only, fills it with the march
        // sprites chosen by action type and direction.
        ReturnChild(m_ui_container["road"].transform);

        if (cur_action.m_action_status != ActionDetail.STATUS_RUN && cur_action.m_action_status != 2)
        {
            return;
        }

        if (cur_action.m_action_status == 2)
        {
            // A return-state march (status 2) removes the delayed tip types that a battle added in
            // SetFightingAnimation.
            DelaySetPopTipsContentType();
        }

        // Suffix number :上=4, 右上=1, 右=2, 右下=1 scaleX*-1, 下=0, 左下=3, 左=0 scaleX*-1, 左上=4 scaleX*-1
        int prefab_suffix = 0;
        float x_scale = 1;
        GetDirectionSuffix(euler_degree, ref prefab_suffix, ref x_scale);


        string prefab_name = string.Empty;
        // The action type selects the prefab family. Types 22 and 38 leave the name empty, so no
        // main march sprite is drawn for them.
        switch (cur_action.m_action_type)
        {
            case 9:
            case 12:
            case 17:
            case 25:
            case 26:
            case 41:
            case 42:
                prefab_name = "worldmap-battle-1-" + prefab_suffix;
                break;
            case 31:
                prefab_name = "worldmap-trade-0-" + prefab_suffix;
                break;
            case 8:
            case 13:
            case 23:
            case 35:
                prefab_name = "worldmap-gathering-0-" + prefab_suffix;
                break;
            case 10:
                prefab_name = "worldmap-hero-0-" + prefab_suffix;
                break;
            case 22:
            case 38:
                break;
            default:
                prefab_name = "worldmap-battle-1-" + prefab_suffix;
                break;
        }

        Transform road_root = m_ui_container["road"].transform;
        ReturnChild(road_root);
        // Assumes that m_param of a running or returning action is an ActionParamMarch.
        ActionParamMarch apm = (ActionParamMarch)cur_action.m_param;
        //巨森怪物不播放骑士动画
        if (apm.m_has_knight && !prefab_name.StartsWith("worldmap-gathering-0-"))
        {
            string dragon_march_name = "worldmap-hero-0-" + prefab_suffix;
            // The knight sprite is placed 95 units ahead along the march direction. It is skipped
            // for gathering prefabs.
            SetAnimation(road_root, dragon_march_name, 2, () =>
            {
                // Callbacks run after SetAnimation has reset the transform, so these scale and
                // offset values are the ones that stay.
                m_ui_container[road_root][dragon_march_name].transform.localScale = new Vector3(x_scale, 1, 1);
                m_ui_container[road_root][dragon_march_name].transform.localPosition = direction.normalized * 95;
            });
        };

        // The dragon sprite uses depth 3003, one above the other march sprites, and stays at the
        // root's origin.
        if (apm.m_has_dragon)
        {
            string dragon_march_name = "worldmap-dragon-0-" + prefab_suffix;
            SetAnimation(road_root, dragon_march_name, 3, () =>
            {
                m_ui_container[road_root][dragon_march_name].transform.localScale = new Vector3(x_scale, 1, 1);
            });
        }

        //敌方俘虏动画行程
        if (apm.m_has_captured_dragon)
        {
            //玩家是赢的的时候
            if (apm.m_source_has_win || cur_action.m_action_type == 37)
            {
                // Drawn 150 units behind the troop, only when a captured dragon is carried and the
                // source won or the type is 37.
                string dragon_capture_name = "worldmap-qiujinglong-0-" + prefab_suffix;
                SetAnimation(road_root, dragon_capture_name, 2, () =>
                {
                    m_ui_container[road_root][dragon_capture_name].transform.localScale = new Vector3(x_scale, 1, 1);
                    m_ui_container[road_root][dragon_capture_name].transform.localPosition = direction.normalized * -150;
                });
            }
        }

        //不能出藤甲兵的行军动画
        if (!string.IsNullOrEmpty(prefab_name))
        {
            SetAnimation(road_root, prefab_name, 2, () =>
            {
                m_ui_container[road_root][prefab_name].transform.localScale = new Vector3(x_scale, 1, 1);
            });
        }
    }

    private void SetAnimation(Transform root, string name, int layer, Callback callback)
    {
        // Fetches name from the pool or loads it, then gives it order GetDepth(layer) on sorting
        // layer 2, parents it under root with root's layer, and resets its transform before
        // callback. On a pool miss all of this happens after the load, so it can finish after the
        // caller has returned.
        GetChild(m_task_asset_path, name, (arg1) =>
        {
            Transform tran = (Transform)arg1;
            m_ui_container[tran].sortingOrder = GetDepth(layer);
            m_ui_container[tran].sortingLayerID = 2;
            m_ui_container[tran].parent = root;
            m_ui_container[tran].layer = m_ui_container[root].layer;
            m_ui_container[tran].transform.localPosition = Vector3.zero;
            m_ui_container[tran].transform.localScale = Vector3.one;
            m_ui_container[tran].transform.localEulerAngles = Vector3.zero;

            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// Sets the circle ani.
    /// </summary>
    /// <param name="name">Name.</param>
    private void SetCircleAnimation(string name)
    {
        // SetTroopCircleAni calls this before SetMapArrow updates m_last_action, so the comparison
        // still sees the new action against the old one.
        if (!IsActionChange())
        {
            return;
        }

        Transform road_root = m_ui_container["circle"].transform;
        ReturnChild(road_root);

        GetChild(m_task_asset_path, name, (arg1) =>
        {
            Transform tran = (Transform)arg1;
            m_ui_container[tran].parent = road_root;
            m_ui_container[tran].layer = m_ui_container[road_root].layer;
            // The circle is drawn at order 3001 on sorting layer 1, below the march sprites on
            // layer 2.
            m_ui_container[tran].sortingOrder = GetDepth(1);
            m_ui_container[tran].sortingLayerID = 1;
        });
    }

    /// <summary>
    /// Gets the depth.
    /// </summary>
    /// <returns>The depth.</returns>
    /// <param name="depth">Depth.</param>
    private int GetDepth(int depth = 0)
    {
        // Offset from c_sort_depth. The default of 0 returns the base value of 3000.
        return c_sort_depth + depth;
    }

    private void DelaySetPopTipsContentType()
    {
        // Clears the three delayed tip types. It is called directly for status 2 and through
        // Invoke when a battle's end time has passed.
        TipModel.DeleteDelayTipsContentType((int)TipModel.TIP_CONTENT_TPYE.SHURA_TOWER_SWEEPING);
        TipModel.DeleteDelayTipsContentType((int)TipModel.TIP_CONTENT_TPYE.KVK_RESOURCE_PROTECT);
        TipModel.DeleteDelayTipsContentType((int)TipModel.TIP_CONTENT_TPYE.KVK_PERSONAL_VOTE);
    }

        /// <summary>
    /// Sets the fighting animation.
    /// </summary>
    /// <param name="direction">Direction.</param>
    /// <param name="euler_degree">Euler degree.</param>
    /// <param name="cur_action">Action.</param>
    public void SetFightingAnimation(Vector3 direction, float euler_degree, ActionDetail cur_action)
    {
        // Empties fight_root. For any non-battle status it stops the dragon coroutine, stops this
        // user's preparation sound, clears DragonFighting and returns.
        ReturnChild(m_ui_container["fight_root"].transform);
        if (cur_action.m_action_status != ActionDetail.STATUS_BATTLE)
        {
            StopCoroutine("PlayDragonFighttingAnim");
            if(m_action.m_source_user_id == UserData.GetUserId())
                MusicManager.Stop(Enum_Music.dragon_attack_prepare.ToString());
            
            DragonModel.DragonFighting = false;
            return;
        }
        // Cancels a pending clear from an earlier battle. If the action is still running and found
        // in ActionModel, the three tip types are held until 1 s after its end; for example, an
        // end 12 s away schedules the clear after 13 s.
        CancelInvoke("DelaySetPopTipsContentType");
        long now = TimerManager.GameTime();
        if (cur_action.m_time_end > now)
        {
            ActionDetail actiondetail = ActionModel.GetActionDetail(cur_action.m_action_id, 4);
            if (actiondetail.m_action_id != ActionDetail.INVALID_ACTION_ID)
            {
                TipModel.AddDelayTipsContentType((int)TipModel.TIP_CONTENT_TPYE.SHURA_TOWER_SWEEPING);
                TipModel.AddDelayTipsContentType((int)TipModel.TIP_CONTENT_TPYE.KVK_RESOURCE_PROTECT);
                TipModel.AddDelayTipsContentType((int)TipModel.TIP_CONTENT_TPYE.KVK_PERSONAL_VOTE);
                Invoke("DelaySetPopTipsContentType", cur_action.m_time_end - now + 1);
            }
        }

        ActionParamMarch apm = (ActionParamMarch)cur_action.m_param;
        Transform fight_root = m_ui_container["fight_root"].transform;
        // The fight effects centre on the target.
        fight_root.localPosition = direction;
        
        // Restarted by name so that a rebuild never leaves two dragon sequences running.
        StopCoroutine("PlayDragonFighttingAnim");
        if (apm.m_has_dragon)
        {
            StartCoroutine("PlayDragonFighttingAnim");
        }
        //美术需求，秦龙结合体有了自己的点击效果，就不需要播放这个特效了
        if (cur_action.m_action_type != 22)
        {
            int prefab_suffix = 0;
            float x_scale = 1;
            //get direction
            GetDirectionSuffix(euler_degree, ref prefab_suffix, ref x_scale);

            string prefab_name = "worldmap-attack-0-1";

            // The attack sprite uses order 3005 and is mirrored with the x_scale from the
            // direction lookup.
            SetAnimation(fight_root, prefab_name, 5, () =>
            {
                // Suffix number :上=4, 右上=1, 右=2, 右下=1 scaleX*-1, 下=0, 左下=3, 左=0 scaleX*-1, 左上=4 scaleX*-1
                m_ui_container[fight_root][prefab_name].transform.localScale = new Vector3(x_scale, 1, 1);
            });
        }

        //美术需求，秦龙结合体有了自己的点击效果
        if (cur_action.m_action_type != 22)
        {
            string effect_name = "Worldmap-fighting01";

            GetChild(m_task_asset_path, effect_name, arg1 =>
            {
                Transform tran = (Transform)arg1;
                m_ui_container[tran].parent = fight_root;
                m_ui_container[tran].layer = fight_root.gameObject.layer;
                m_ui_container[tran].sortingLayerID = 2;
                // Render queue 4000 draws the fighting effect after geometry with lower queue
                // values.
                m_ui_container[tran].renderQueue = 4000;
            });
        }
    }

    /// <summary>
    /// 播放巨森攻击怪物的动画
    /// </summary>
    /// <returns></returns>
    private IEnumerator PlayDragonFighttingAnim()
    {
        // Runs the dragon-versus-target sequence. It shows the preparation pose and effects, polls
        // the server copy of the action, waits out the animation loop, and then plays the result
        // effects, rewards and popups. It finally waits for the battle status to end and cleans
        // fight_root and the block. Sound and DragonFighting change only when the march belongs to
        // this user.
        Transform fight_root = m_ui_container["fight_root"].transform;
        Transform dragon_tran = null;
        GetChild(m_task_asset_path, "DragonAttack", (obj) =>
        {
            dragon_tran = (Transform)obj;
            Util.ReStartAnimtor(dragon_tran);
        });

        if (m_action.m_source_user_id == UserData.GetUserId())
        {
            DragonModel.DragonFighting = true;
            MusicManager.Play(Enum_Music.dragon_attack_prepare.ToString(), false, 1f, true);
        }

        // dragon_tran is assigned inside the GetChild callback, so these lines require that
        // callback to have run already, which happens when the pool held an instance.
        m_ui_container[dragon_tran].sortingOrder = GetDepth(10);
        m_ui_container[dragon_tran].sortingLayerID = 3;
        m_ui_container[dragon_tran].parent = fight_root;
        m_ui_container[dragon_tran].layer = m_ui_container[fight_root].layer;
        m_ui_container[dragon_tran].transform.localPosition = -s_monster_pos_offset;
        m_ui_container[dragon_tran].transform.localScale = Vector3.one;
        m_ui_container[dragon_tran].transform.localEulerAngles = Vector3.zero;

        // Only monster tiles resolve a map block to animate. Player cities get effects without a
        // block.
        MapTileBase map_tile = MapModel.GetTile(m_action.m_target_crood);
        if (map_tile.m_server_type == MapTileBase.SERVER_TYPE_MONSTER_NOVICE || map_tile.m_server_type == MapTileBase.SERVER_TYPE_MONSTER_ELITE)
        {
            WorldMapCamera wmc = Util.FindInBrother<WorldMapCamera>(gameObject);
            MapBlockCreate world_map_create = wmc.m_world_map_creat;

            GameObject go = world_map_create.GetBlock(m_action.m_target_crood);
            if (go != null)
            {
                m_block_control = go.GetComponent<MapBlockControl>();
            }
        }

        //开始砍对象
        if (m_block_control != null)
        {
            // The block starts its hit animation and its own fight check.
            m_block_control.SetFightAssset(m_action, DRAGON_FIGHT_STATUS.HIT);
            m_block_control.BeginCheckFight();
        }

        string type_name = DRAGON_ADDITIONAL_ATTACK_TYPE.PREPARE.ToString().ToLower();
        if (map_tile.m_server_type == MapTileBase.SERVER_TYPE_MONSTER_NOVICE || map_tile.m_server_type == MapTileBase.SERVER_TYPE_MONSTER_ELITE)
        {
            // Preparation effects are named from the PREPARE attack type: one on the monster side
            // (monster tiles only) and one on the dragon side.
            PlayFightEffect("dragon_attack_effect_monster_" + type_name, fight_root, s_monster_pos_offset);
        }
        //开始挥刀
        PlayFightEffect("dragon_attack_effect_dragon_" + type_name, fight_root, -s_monster_pos_offset);
        //根据UI需求做了效果的定制，因此设定每个1秒3帧播放一次
        StartCoroutine(RepeatActive(m_ui_container["fight_root"]["dragon_attack_effect_dragon_" + type_name].transform, 1.0333f));

        ActionDetail action = new ActionDetail();
        ActionParamMarch apm = new ActionParamMarch();
        // Time at the start of the sequence. The loop below waits until the refreshed action
        // reports an end time after it.
        long cur_time = TimerManager.GameTime();
        while (true)
        {
            // Polls every 0.5 s. A lost action stops the sound, clears DragonFighting for this
            // user and ends the sequence.
            yield return new WaitForSeconds(0.5f);
            //动画播放完，开始请求服务器数据

            action = ActionModel.GetActionDetail(m_action.m_action_id, 4);
            if (action.m_action_id == ActionDetail.INVALID_ACTION_ID)
            {
                action = MapModel.GetMapAction(m_action.m_action_id);
            }

            if (action.m_action_id == ActionDetail.INVALID_ACTION_ID)
            {
                Debug.LogError("action update error!:" + m_action.m_action_id);

                if (m_action.m_source_user_id == UserData.GetUserId())
                {
                    MusicManager.Stop(Enum_Music.dragon_attack_prepare.ToString());
                    DragonModel.DragonFighting = false;
                }
                yield break;
            }

            apm = (ActionParamMarch)action.m_param;
            if (action.m_time_end > cur_time)
            {
                break;
            }
        }

        // If the action has left battle status by the time an end time is posted, the sequence
        // ends without result effects.
        if (action.m_action_status != ActionDetail.STATUS_BATTLE)
        {
            if(action.m_source_user_id == UserData.GetUserId())
            {
                MusicManager.Stop(Enum_Music.dragon_attack_prepare.ToString());
                DragonModel.DragonFighting = false;
            }

            yield break;
        }

        Animator dragon_anim = dragon_tran.GetComponentInChildren<Animator>();
        AnimatorStateInfo info = dragon_anim.GetCurrentAnimatorStateInfo(0);
        // Waits for the rest of the current loop plus one more full loop. For example,
        // normalizedTime 2.4 with a length of 1.5 s gives (3 - 2.4 + 1) × 1.5 = 2.4 s.
        float left_time = (Mathf.CeilToInt(info.normalizedTime) - info.normalizedTime + 1) * info.length;
        yield return new WaitForSeconds(left_time);

        //准备动画要结束，必要的动作要来了
        if (m_block_control != null)
        {
            // The block's outcome pose comes from the refreshed parameters: dead if the monster
            // died, otherwise hit back.
            if (apm.m_has_monster_dead)
            {
                m_block_control.SetFightAssset(action, DRAGON_FIGHT_STATUS.DEAD);
            }
            else
            {
                m_block_control.SetFightAssset(action, DRAGON_FIGHT_STATUS.HIT_BACK);
            }
        }

        float wait_time_effect_boold = 0.25f;
        float wait_time_effect_exp = 0.5f;
        float wait_time_effect_reward = 0.15f;
        float wait_time_effect_challenger_pop = 1.5f;
        float wait_time_effect_upgrade_pop = 2f;

        float crit_attack_effect_factor = 1.6f;
        float other_attack_effect_factor = 1.4f;

        // Result effects play only for player-city and monster tiles that carry an attack result.
        if (map_tile.m_server_type == MapTileBase.SERVER_TYPE_CITY_PLAYER || map_tile.m_server_type == MapTileBase.SERVER_TYPE_MONSTER_NOVICE || map_tile.m_server_type == MapTileBase.SERVER_TYPE_MONSTER_ELITE)
        {
            if (apm.m_has_attack_result)
            {
                if (map_tile.m_server_type == MapTileBase.SERVER_TYPE_MONSTER_NOVICE || map_tile.m_server_type == MapTileBase.SERVER_TYPE_MONSTER_ELITE)
                {
                    // The preparation effects are destroyed and replaced by effects named after
                    // the reported additional attack type, which is also used for the sound.
                    DestroyImmediate(m_ui_container[fight_root]["dragon_attack_effect_monster_" + type_name].gameObject);
                }
                DestroyImmediate(m_ui_container[fight_root]["dragon_attack_effect_dragon_" + type_name].gameObject);
                type_name = ((DRAGON_ADDITIONAL_ATTACK_TYPE)apm.m_additional_attack_type).ToString().ToLower();
                Debug.Log("apm.m_additional_attack_type: " + type_name);
                if (map_tile.m_server_type == MapTileBase.SERVER_TYPE_MONSTER_NOVICE || map_tile.m_server_type == MapTileBase.SERVER_TYPE_MONSTER_ELITE)
                {
                    PlayFightEffect("dragon_attack_effect_monster_" + type_name, fight_root, s_monster_pos_offset);
                }
                PlayFightEffect("dragon_attack_effect_dragon_" + type_name, fight_root, -s_monster_pos_offset);
                if (m_action.m_source_user_id == UserData.GetUserId())
                {
                    //收刀，歇口气
                    MusicManager.Stop(Enum_Music.dragon_attack_prepare.ToString());
                    MusicManager.Play("dragon_attack_" + type_name, false, 1f, false);
                }

                //挥刀动画倒计时不在这里
                WorldMapCamera.m_gameobject_pool.Return(m_ui_container["fight_root"]["DragonAttack"].transform);
                GetChild(m_task_asset_path, "DragonSkillAttack", (arg1) =>
                {
                    Transform tran = (Transform)arg1;
                    m_ui_container[tran].sortingOrder = GetDepth(10);
                    m_ui_container[tran].sortingLayerID = 3;
                    m_ui_container[tran].parent = m_ui_container["fight_root"].transform;
                    m_ui_container[tran].layer = m_ui_container["fight_root"].layer;

                    m_ui_container[tran].transform.localPosition = -s_monster_pos_offset;
                    m_ui_container[tran].transform.localScale = Vector3.one;
                    m_ui_container[tran].transform.localEulerAngles = Vector3.zero;
                    Util.ReStartAnimtor(tran);
                });
                //等待最后一招播放结束，转换为结束时候的静态动画
                StartCoroutine(DelayPlayDragonAttackFinish(action, type_name, apm));

                if (action.m_source_user_id == UserData.GetUserId())
                {
                    if (map_tile.m_server_type == MapTileBase.SERVER_TYPE_MONSTER_NOVICE || map_tile.m_server_type == MapTileBase.SERVER_TYPE_MONSTER_ELITE)
                    {
                        // For this user on a monster tile, the damage label appears 0.25 s later,
                        // scaled 1.6 for a crit and 1.4 for the other special attack types.
                        yield return new WaitForSeconds(wait_time_effect_boold);

                        ResourceManager.LoadAnimation(fight_root, "animation/dragon_attack_result_monster_blood", () =>
                        {
                            Transform tran = Util.GetTrans(fight_root, "dragon_attack_result_monster_blood");
                            tran.localPosition = s_monster_pos_offset;
                            m_ui_container[tran].sortingLayerID = 5;
                            if (apm.m_additional_attack_type == (int)DRAGON_ADDITIONAL_ATTACK_TYPE.CRIT)
                            {
                                tran.localScale = Vector3.one * crit_attack_effect_factor;
                            }
                            else if (apm.m_additional_attack_type == (int)DRAGON_ADDITIONAL_ATTACK_TYPE.MASSIVE || apm.m_additional_attack_type == (int)DRAGON_ADDITIONAL_ATTACK_TYPE.LETHAL ||
                            apm.m_additional_attack_type == (int)DRAGON_ADDITIONAL_ATTACK_TYPE.DOUBLE)
                            {
                                tran.localScale = Vector3.one * other_attack_effect_factor;
                            }
                            // The blood cost is shown as hundredths of a percent, so 1234 becomes
                            // "12.34%".
                            string blood_rate = (apm.m_target_blood_cost*1f / 100f).ToString("F2") + "%";
                            m_ui_container[tran].text = DocmData.GetEscLabel(33164, blood_rate);
                        });

                        // The experience label follows after another 0.5 s, only when the dragon
                        // is below max level and gained experience. It adds the upgrade effect and
                        // sound on a level-up.
                        if (!DragonModel.HasReachedMaxLevel() && apm.m_dragon_get_exp > 0)
                        {
                            yield return new WaitForSeconds(wait_time_effect_exp);

                            //参考美术调节气泡的层级高于LEVEL
                            ResourceManager.LoadAnimation(fight_root, "animation/dragon_attack_result_dragon_exp", () =>
                            {
                                Transform tran = Util.GetTrans(fight_root, "dragon_attack_result_dragon_exp");
                                m_ui_container[tran].sortingLayerID = 5;
                                if (apm.m_additional_attack_type == (int)DRAGON_ADDITIONAL_ATTACK_TYPE.CRIT)
                                {
                                    tran.localScale = Vector3.one * crit_attack_effect_factor;
                                }
                                else if (apm.m_additional_attack_type == (int)DRAGON_ADDITIONAL_ATTACK_TYPE.MASSIVE || apm.m_additional_attack_type == (int)DRAGON_ADDITIONAL_ATTACK_TYPE.LETHAL ||
                                    apm.m_additional_attack_type == (int)DRAGON_ADDITIONAL_ATTACK_TYPE.DOUBLE)
                                {
                                    tran.localScale = Vector3.one * other_attack_effect_factor;
                                }

                                m_ui_container[tran].active = true;
                                m_ui_container[tran].text = DocmData.GetEscLabel(33163, Util.LongValueToCommaString(apm.m_dragon_get_exp));
                                tran.localPosition = -s_monster_pos_offset;

                                if (apm.m_has_dragon_level_up)
                                {
                                    PlayFightEffect("dragon_attack_upgrade", fight_root, -s_monster_pos_offset);

                                    if (m_action.m_source_user_id == UserData.GetUserId())
                                    {
                                        MusicManager.Play(Enum_Music.dragon_attack_levelup.ToString(), false, 1f, false);
                                    }
                                }
                            });
                        }
                    }
                }

                // Rewards fly from the monster's screen position 0.15 s later. The position is
                // found with the camera that renders fight_root's layer.
                if (apm.m_has_attack_result && apm.m_dragon_attack_reward_list.Count > 0 && action.m_source_user_id == UserData.GetUserId())
                {
                    if (map_tile.m_server_type == MapTileBase.SERVER_TYPE_MONSTER_NOVICE || map_tile.m_server_type == MapTileBase.SERVER_TYPE_MONSTER_ELITE)
                    {
                        yield return new WaitForSeconds(wait_time_effect_reward);

                        Hashtable hash_param = new Hashtable();
                        hash_param.Add("stay_time", 1.2f);
                        hash_param.Add("anim_type", 1);
                        hash_param.Add("play_sound", true);
                        Camera camera = NGUITools.FindCameraForLayer(fight_root.gameObject.layer);
                        hash_param.Add("start_screen_pos", camera.WorldToScreenPoint(fight_root.TransformPoint(s_monster_pos_offset)));
                        hash_param.Add("reward_list", apm.m_dragon_attack_reward_list);
                        MsgManager.Broadcast(MsgHelper.Action("WorldMap", "action_play_collect_reward"), hash_param);
                    }
                }

                // Killing an elite monster queues the challenger reward window when the brief is
                // valid and not empty.
                if (apm.m_has_monster_dead && map_tile.m_server_type == MapTileBase.SERVER_TYPE_MONSTER_ELITE)
                {
                    m_challenger_reward_brief = PopTipsCtl.GetChallengerRewardBrief();
                    if (m_challenger_reward_brief.m_is_valid && m_challenger_reward_brief.m_reward_list.Count > 0)
                    {
                        DelayOpenDragonChallengerRewardWindow(wait_time_effect_challenger_pop);
                    }
                }

                if (apm.m_has_dragon_level_up && action.m_source_user_id == UserData.GetUserId())
                {
                    // Started on the popup helper's MonoBehaviour, so StopAllCoroutines on this
                    // arrow does not stop it.
                    PopWindowModel.GetPopWindowHelper().StartCoroutine(DelayOpenDragonUpgradeWindow(wait_time_effect_upgrade_pop));
                }
            }
        }

        // Polls every 0.5 s until the status leaves battle. If the action disappears,
        // DragonFighting is cleared for this user and the sequence ends without cleanup here.
        while (true)
        {
            action = ActionModel.GetActionDetail(m_action.m_action_id, 4);
            if (action.m_action_id == ActionDetail.INVALID_ACTION_ID)
            {
                action = MapModel.GetMapAction(m_action.m_action_id);
            }

            if (action.m_action_id == ActionDetail.INVALID_ACTION_ID)
            {
                if (m_action.m_source_user_id == UserData.GetUserId())
                {
                    Debug.LogError("action update error!:" + m_action.m_action_id);
                    DragonModel.DragonFighting = false;
                }
                yield break;
            }

            apm = (ActionParamMarch)action.m_param;
            if (action.m_action_status != ActionDetail.STATUS_BATTLE)
            {
                break;
            }

            yield return new WaitForSeconds(0.5f);
        }

        //比如别人打我和我打别人，这时将m_ui_container["fight_root"]的子对象将 dragon_attack_result_monster_blood 清除掉。
        ReturnChild(m_ui_container["fight_root"].transform);

        if (m_block_control != null)
        {
            // Restores and releases the monster block once the battle is over.
            m_block_control.SetMapBlock(false);
            m_block_control = null;
        }

        if (m_action.m_source_user_id == UserData.GetUserId())
        {
            DragonModel.DragonFighting = false;
        }
    }

    private IEnumerator RepeatActive(Transform root, float repeat_time)
    {
        // Unity treats a destroyed transform as null, so the loop ends when the effect is
        // destroyed or returned.
        while (root != null)
        {
            m_ui_container[root].active = false;
            m_ui_container[root].active = true;
            yield return new WaitForSeconds(repeat_time);
        }
    }

    private void DelayOpenDragonChallengerRewardWindow(float delay_time)
    {
        // Queues the reward popup with display order 0. It may not pop before realtimeSinceStartup
        // plus delay_time, and it carries the stored brief.
        PopWindowItem item = new PopWindowItem();
        Hashtable hash_param = new Hashtable();
        hash_param.Add("reward_brief", m_challenger_reward_brief);
        item.m_param = hash_param;
        item.m_plugin_name = "DragonChallengerReward";
        item.m_display_order = 0;
        item.m_pop_statrt_up_time = Time.realtimeSinceStartup + delay_time;
        item.m_can_pop = null;

        PopWindowModel.AddPopWindowItem(item);
    }

    private IEnumerator DelayOpenDragonUpgradeWindow(float dealy_time)
    {
        yield return new WaitForSeconds(dealy_time);

        // Clears DragonFighting only after the upgrade delay has passed.
        if(m_action.m_source_user_id == UserData.GetUserId())
        {
            DragonModel.DragonFighting = false;
        }
    }

    private IEnumerator DelayPlayDragonAttackFinish(ActionDetail action, string type_name, ActionParamMarch apm)
    {
        // Waits for the skill-attack animator to finish before returning the model and showing the
        // idle pose.
        yield return StartCoroutine(WaitForAnimatorFinish(m_ui_container["fight_root"]["DragonSkillAttack"].transform));
        WorldMapCamera.m_gameobject_pool.Return(m_ui_container["fight_root"]["DragonSkillAttack"].transform);
        GetChild(m_task_asset_path, "DragonIdle", (arg1) =>
        {
            Transform tran = (Transform)arg1;
            m_ui_container[tran].sortingOrder = GetDepth(10);
            m_ui_container[tran].sortingLayerID = 3;
            m_ui_container[tran].parent = m_ui_container["fight_root"].transform;
            m_ui_container[tran].layer = m_ui_container["fight_root"].layer;

            m_ui_container[tran].transform.localPosition = -s_monster_pos_offset;
            m_ui_container[tran].transform.localScale = Vector3.one;
            m_ui_container[tran].transform.localEulerAngles = Vector3.zero;
            Util.ReStartAnimtor(tran);
        });

        //切换会静态
        if (!apm.m_has_monster_dead && m_block_control != null)
        {
            m_block_control.SetFightAssset(action, DRAGON_FIGHT_STATUS.HIT_FINISH);
        }
    }

    private IEnumerator WaitForAnimatorFinish(Transform trans_root)
    {
        List<Animator> anims = new List<Animator>();
        Util.GetAllWidget<Animator>(trans_root, ref anims);

        // The wait is the animator length reported by Util for the whole root.
        float len = Util.GetAnimtorLength(trans_root);
        yield return new WaitForSeconds(len);
    }

    private void PlayFightEffect(string effect_name, Transform effect_parent, Vector3 pos)
    {
        // Loads the effect under effect_parent and then gives it the position, reset transform,
        // layer, sorting layer 5 and render queue 5000.
        ResourceManager.LoadAnimation(effect_parent, "animation/" + effect_name, () =>
        {
            Transform dragon_effect_attack_tran = Util.GetTrans(effect_parent, effect_name);
            if (dragon_effect_attack_tran != null)
            {
                m_ui_container[dragon_effect_attack_tran].transform.localScale = Vector3.one;
                m_ui_container[dragon_effect_attack_tran].transform.localPosition = pos;
                m_ui_container[dragon_effect_attack_tran].transform.localEulerAngles = Vector3.zero;
                m_ui_container[dragon_effect_attack_tran].layer = m_ui_container[effect_parent].layer;
                m_ui_container[dragon_effect_attack_tran].sortingLayerID = 5;
                m_ui_container[dragon_effect_attack_tran].renderQueue = 5000;
                
                // An optional "effect_under" part goes on sorting layer 2. When a block's main
                // asset exists, it takes a render queue one below that asset so it draws before
                // it.
                if(m_ui_container[dragon_effect_attack_tran]["effect_under"] != null)
                {
                    m_ui_container[dragon_effect_attack_tran]["effect_under"].sortingLayerID = 2;
                    if(m_block_control != null && m_block_control.m_map_ins_obj.m_main_asset != null)
                    {
                        m_ui_container[dragon_effect_attack_tran]["effect_under"].renderQueue = m_ui_container[m_block_control.m_map_ins_obj.m_main_asset].renderQueue -1;
                    }
                }
            }
        });
    }

    /// <summary>
    /// Returns the child.
    /// </summary>
    /// <param name="parent">Parent.</param>
    private void ReturnChild(Transform parent)
    {
        // Pending loads for parent are stopped first, so a late load cannot attach after the
        // parent has been emptied.
        if (parent == null)
            return;
        //暂停加载
        PrefabCtrl.StopLoadPrefab(parent);
        // Always takes child 0 and relies on pool Return or DestroyImmediate detaching it, so the
        // loop ends with the parent empty. Children unknown to the pool are destroyed.
        while (parent.childCount > 0)
        {
            Transform action_root_tran = parent.GetChild(0);
            if (WorldMapCamera.m_gameobject_pool.Check(action_root_tran.name))
            {
                WorldMapCamera.m_gameobject_pool.Return(action_root_tran);
            }
            else
            {
                DestroyImmediate(action_root_tran.gameObject);
            }
        }
    }
    

    /// <summary>
    /// Gets the child.
    /// </summary>
    /// <param name="asset_path">Asset path.</param>
    /// <param name="asset_name">Asset name.</param>
    /// <param name="callback">Callback.</param>
    private void GetChild(string asset_path, string asset_name, Callback<Object> callback)
    {
        // On a pool hit the callback runs synchronously with the pooled instance. On a miss the
        // asset is loaded, recorded once in s_loaded_asset_list, added to the pool and taken out
        // again before the callback.
        if (WorldMapCamera.m_gameobject_pool.Check(asset_name))
        {
            //取出
            Transform tran = WorldMapCamera.m_gameobject_pool.Get(asset_name);
            if (callback != null)
            {
                callback(tran);
            }
        }
        else
        {
            ResourceManager.Load(asset_path + asset_name, (obj) =>
            {
                if (obj != null)
                {
                    if (!s_loaded_asset_list.Contains(asset_path + asset_name))
                    {
                        s_loaded_asset_list.Add(asset_path + asset_name);
                    }

                    // If the pool yields no instance after the add, an exception report is sent
                    // and callback is not called. A failed load (null obj) does nothing.
                    WorldMapCamera.m_gameobject_pool.Add(obj as GameObject);
                    Transform tran = WorldMapCamera.m_gameobject_pool.Get(asset_name);
                    if (callback != null)
                    {
                        if (tran != null)
                        {
                            callback(tran);
                        }
                        else
                        {
                            BuglyAgent.ReportException("Asset Error", "WorldMapArrow.GetChild:" + asset_name + " is null", string.Empty);
                        }
                    }
                }
            });
        }
    }

    /// <summary>
    /// Returns all child.
    /// </summary>
    private void ReturnAllChild()
    {
        // Empties every visual root so that pooled objects are reused by other arrows.
        ReturnChild(m_ui_container["arrow_root"].transform);
        ReturnChild(m_ui_container["road"].transform);
        ReturnChild(m_ui_container["circle"].transform);
        ReturnChild(m_ui_container["fight_root"].transform);
        ReturnChild(m_ui_container["dragon"].transform);

        if (m_action.m_source_user_id == UserData.GetUserId())
        {
            // The cast sits in a try block because m_param may not be an ActionParamMarch; a
            // failed cast only logs.
            try
            {
                if (((ActionParamMarch)m_action.m_param).m_has_dragon)
                {
                    MusicManager.Stop(Enum_Music.dragon_attack_prepare.ToString());
                }
            }
            catch (System.Exception)
            {
            	Debug.Log("This action is not dragon action");
            }
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        // Runs every fifth frame and only while visuals are built. It moves each texture's uv y
        // down by m_arrow_speed and wraps it into 0..1, so 0.02 - 0.03 = -0.01 becomes 0.99.
        if (Time.frameCount % 5 == 0 && m_is_running && m_texs != null && m_texs.Length > 0)
        {
            for (int i = 0; i < m_texs.Length; i++)
            {
                UITexture tex = m_texs[i];
                float y = tex.uvRect.y - m_arrow_speed;

                if (y < 0)
                {
                    y += 1;
                }

                Rect uv = tex.uvRect;
                uv.y = y;
                tex.uvRect = uv;
            }
        }
    }
}
