/*
 * Drives screen-wide effects: collect animations, touch feedback, an incoming-attack warning and a
 * kvk event animation. Init wires three messages into this controller: attack-warning updates, kvk
 * event data changes, and the Cloud window closing, which marks the end of a scene change. After a
 * scene change the controller rebroadcasts an attack-warning update carrying the scene type. Each
 * action writes its results into the parameter table and calls RenderView, so the view does the
 * drawing. Update records where a press starts and treats a release near that point as a tap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EffectCtl : WindowBaseCtl 
{
    /// <summary>
    /// Screen position where the current press or touch began; Update compares it with the release
    /// position.
    /// </summary>
    private Vector3 m_button_down_pos;
    private bool m_is_touch_move = false;    
    /// <summary>
    /// Largest press-to-release distance, in screen pixels, that still counts as a tap and not a
    /// drag.
    /// </summary>
    private float touchClickThreshold = 40.0f;


    public static void Init()
    {
        MsgManager.AddListener ("system:action_attack_warning_update", MsgHelper.Action ("Effect", "action_attack_warning_update"), true);
        MsgManager.AddListener ("data:kvk_event_update", MsgHelper.Action ("Effect", "action_kvk_event_going"), true);
        // Closing the Cloud window routes to action_changed_scene_end, which re-evaluates the
        // attack warning for the scene now shown.
        MsgManager.AddListener (MsgHelper.Action ("Cloud", "action_close"), MsgHelper.Action ("Effect", "action_changed_scene_end"), true);        
    }

    public override IEnumerator action_open (Hashtable hash_param)
    {        
        RenderView(hash_param);
        yield break;
    }

    public override IEnumerator action_close (Hashtable hash_param)
    {
        yield break;
    } 

    public IEnumerator action_collect_effect (Hashtable hash_param)
    {
        // The key must be spelled exactly "collect_effect_parma" as senders write it; without it
        // nothing is rendered.
        if (hash_param.ContainsKey ("collect_effect_parma")) {
            CollectEffectParam param = (CollectEffectParam)hash_param ["collect_effect_parma"];
            List<CollectEffectBrief> brief_list = EffectModel.GetCollectEffectBriefList (param);
            AddParam (hash_param, "collect_effect_brief_list", brief_list);  
            // Any value under play_sound is replaced with true, so the key's presence alone turns
            // the sound on.
            if (hash_param.ContainsKey ("play_sound")) {
                AddParam (hash_param, "play_sound", true);  
            }  
            RenderView (hash_param);
            yield break;
        }        
        yield break;
    }

    public IEnumerator action_collect_reward_list_effect (Hashtable hash_param)
    {
        if (hash_param.ContainsKey ("collect_effect_parma")) {
            CollectEffectParam param = (CollectEffectParam)hash_param ["collect_effect_parma"];
            // Same flow as action_collect_effect, except the brief list comes from
            // GetCollectEffectBriefListWithPosList.
            List<CollectEffectBrief> brief_list = EffectModel.GetCollectEffectBriefListWithPosList (param);
            AddParam (hash_param, "collect_effect_brief_list", brief_list);  
            if (hash_param.ContainsKey ("play_sound")) {
                AddParam (hash_param, "play_sound", true);  
            }  
            RenderView (hash_param);
            yield break;
        }        
        yield break;
    }

    public IEnumerator action_lucky_bag_collect_effect (Hashtable hash_param)
    {
        // As with play_sound, any value under is_goblin is replaced with true.
        if (hash_param.ContainsKey ("is_goblin")) {
            AddParam (hash_param, "is_goblin", true);
        }
        if (hash_param.ContainsKey ("collect_effect_parma")) {
            CollectEffectParam param = (CollectEffectParam)hash_param ["collect_effect_parma"];
            List<CollectEffectBrief> brief_list = EffectModel.GetCollectEffectBriefList (param);
            AddParam (hash_param, "collect_effect_brief_list", brief_list);  
            if (hash_param.ContainsKey ("play_sound")) {
                AddParam (hash_param, "play_sound", true);  
            }  
            RenderView (hash_param);
            yield break;
        }        
        yield break;
    }

    public IEnumerator action_touch_effect (Hashtable hash_param)
    {
        if (hash_param.ContainsKey ("touch_pos")) {
            AddParam (hash_param, "touch_pos", hash_param ["touch_pos"]);
            RenderView (hash_param);
        }
        yield break;
    }

    public IEnumerator action_age_effect (Hashtable hash_param)
    {
        int next_age = EffectModel.GetNextAge ();
        AddParam (hash_param, "next_age", next_age);   
        yield break;
    }

    IEnumerator action_changed_scene_end (Hashtable map)
    {
        // scene_type is 0 only on FreeMap and 1 for every other scene, WorldMap included.
        int scene_type = 1;
        string cur_scene = SceneManager.GetCurScene ();
        if (cur_scene == "FreeMap") {
            scene_type = 0;
        }        
        Hashtable param = new Hashtable ();
        param.Add ("scene_type", scene_type);

        // Init listens for this system message, so it lands in action_attack_warning_update with
        // the scene type.
        MsgManager.Broadcast (MsgHelper.Action ("system", "action_attack_warning_update"), param);
        yield break;
    }

    IEnumerator action_attack_warning_update (Hashtable map)
    {
        bool show_anim = false;
        List<ActionDetail> incoming_action_list = WatchTowerModel.GetUnfriendlyList ();
        bool attack_icon = ConfigUtil.GetBoolField (ConfigType.ATTACK_ANIMATION);
        string cur_scene = SceneManager.GetCurScene ();       
        bool is_king = ManorModel.IsKing(UserData.GetUserId(),true);

        // The warning can only show on FreeMap or WorldMap, when BuildingModel.GetMaxLevel(39) is
        // above 0 and at least one unfriendly action exists.
        if (cur_scene == "FreeMap" || cur_scene == "WorldMap") {
            if (BuildingModel.GetMaxLevel (39) > 0 && incoming_action_list.Count > 0) {
                int attack_count = 0;
                int rally_war_count = 0;
                // Type 39 counts as an attack only when the player is king, type 12 always counts,
                // 24 and 40 count as rally wars, and other types are ignored.
                foreach (ActionDetail action in incoming_action_list) {

                    if (action.m_action_type == 39) {
                        if (is_king)
                        attack_count ++;
                    }

                    if (action.m_action_type == 12) {
                        attack_count ++;
                    } else if (action.m_action_type == 24 || action.m_action_type == 40) {
                        rally_war_count ++;
                    }
                }
                bool rallywar_ani_turn_on = ConfigUtil.GetBoolField (ConfigType.RALLY_WAR_ANIMATION);
                // && binds tighter than ||, so this reads (attacks and attack animation on) or
                // (rally animation on and rallies); for example one type 24 action with the attack
                // animation off but the rally animation on still gives true.
                show_anim = attack_count > 0 && attack_icon != false || rallywar_ani_turn_on && rally_war_count > 0;
            }
        }
       
        // show_anim is written on every path, so leaving the eligible scenes sends false and hides
        // the warning.
        AddParam (map, "show_anim", show_anim);
        RenderView (map);
        yield break;
    }

    IEnumerator action_kvk_event_going (Hashtable map)
    {
        yield return new WaitForEndOfFrame ();
        bool show_anim = false;
        // HasKvkEvent is sampled before the login wait, so an event that starts while waiting only
        // shows on the next update.
        if (ThemeEventModel.HasKvkEvent ()) {
            show_anim = true;
        }
        // 为了让低端机kvk特效显示上，所以登录过程中尽可能不加载特效
        while (!DataManager.LoginOver) {
            yield return new WaitForEndOfFrame ();
        }
        AddParam (map, "show_anim", show_anim);
        RenderView (map);
        yield break;
    }

    void PlayTouchEffect (Vector3 pos)
    {
    }
    /// <summary>
    /// Uses straight-line distance; for example a press at (0,0) and a release at (30,20) are about
    /// 36 apart, under 40, so it counts as a tap, while exactly 40 counts as moved.
    /// </summary>
    private bool CheckIsMoved (Vector3 prePos, Vector3 pos)
    {
        if ((prePos - pos).magnitude < touchClickThreshold) {
            return false;
        }
        return true;
    }

    void Update ()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
            // Frames with two or more touches are skipped, so only single-finger presses and
            // releases are tracked.
            if (Input.touchCount == 1) {
                Touch touch = Input.GetTouch (0);
                if (touch.phase == TouchPhase.Began) {
                    m_button_down_pos = (Vector3)touch.position;
                } else if (touch.phase == TouchPhase.Ended) {
                    Vector3 pos = (Vector3)touch.position;
                    if (!CheckIsMoved (m_button_down_pos, pos)) {
                        PlayTouchEffect (pos);
                    }
                }
            }
        } else {
            // On other platforms the left mouse button plays the role of the touch.
            if (Input.GetMouseButtonDown (0)) {
                m_button_down_pos = Input.mousePosition;
            } else if (Input.GetMouseButtonUp (0)) {
                Vector3 pos = Input.mousePosition;
                if (!CheckIsMoved (m_button_down_pos, pos)) {
                    PlayTouchEffect (pos);
                }
            }
        }
    }
}
