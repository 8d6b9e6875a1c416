/*
 * Plays screen-space UI effects: a touch particle burst, reward icons that fly from a point on
 * screen to the matching HUD counter, lucky-bag rewards that fly into a random zone of the
 * DragonTrial window, a full-screen attack-warning overlay and a timed kvk event banner. Each
 * request arrives as a Hashtable; collection requests carry a list of CollectEffectBrief that
 * SetCollectEffectValue fills from the end positions UpdateRewardEndPos has just cached. Copies
 * are spawned by AddChild and moved by coroutines that store their DOTween tweeners in one shared
 * list. The completion callbacks sweep that list to destroy finished copies, and the last copy of
 * each normal brief also clears EffectModel.m_is_playing_tween.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Implements the WindowBaseView hooks view_init, view_open and view_close; every other view_*
/// method reads its inputs from a Hashtable.
/// </summary>
public class EffectView : WindowBaseView
{
    #region private var
    /// <summary>
    /// Flight targets in UI camera screen coordinates, one per collect type. UpdateRewardEndPos
    /// rewrites them at init and again before every collection effect, so they follow the current
    /// HUD layout.
    /// </summary>
    private Vector3 m_screen_pos_hero_exp;
    private Vector3 m_screen_pos_force;
    private Vector3 m_screen_pos_gems;
    private Vector3 m_screen_pos_item;
    private Vector3 m_screen_pos_food;
    private Vector3 m_screen_pos_wood;
    private Vector3 m_screen_pos_stone;
    private Vector3 m_screen_pos_iron;
    private Vector3 m_screen_pos_gold;
    private Vector3 m_screen_pos_map;
    #endregion

    #region const var
    /// <summary>
    /// Resource folder prefixes. A brief's m_prefab_name is appended to m_collect_efffect_path to
    /// form the load path, for example "animation/effect/collect_effect/" + "mainscene-gem".
    /// </summary>
    private string m_touch_efffect_path = "animation/effect/touch_effect/";
    private string m_collect_efffect_path = "animation/effect/collect_effect/";
    private string m_age_efffect_path = "animation/effect/age_effect/";
    private string m_scene_efffect_path = "animation/effect/scene_effect/";

    /// <summary>
    /// Prefab names per collect type. ITEM, OTHER, CRYSTAL, LUCKY_BAG and SCROLL all reuse
    /// m_item_prefab.
    /// </summary>
    private string m_hero_exp_prefab = "mainscene-bluelight";
    private string m_force_prefab = "mainscene-yellowlight";
    private string m_gems_prefab = "mainscene-gem";
    private string m_item_prefab = "effect_item";
    private string m_food_prefab = "mainscene-food";
    private string m_wood_prefab = "mainscene-wood";
    private string m_stone_prefab = "mainscene-stone";
    private string m_iron_prefab = "mainscene-iron";
    private string m_gold_prefab = "mainscene-gold";

    /// <summary>
    /// Tweeners of the flying copies that are still alive. The coroutines add to it, and either
    /// completion callback removes every tweener that has stopped playing, not just the one that
    /// fired.
    /// </summary>
    private List<Tweener> m_collect_treener_list = new List<Tweener>();

    /// <summary>
    /// Half-width in screen pixels of the square around the start point. Because the int
    /// Random.Range excludes its maximum, offsets run from -50 to 49.
    /// </summary>
    private int collect_effect_offset = 50;
    #endregion

    #region override function
    /// <summary>
    /// Child names handed to m_ui_container.Prepare when the view initialises.
    /// </summary>
    private static string[] needAddWidgetObj = new string[] { "touch_effect_root", "touch_effect" };

    public override void view_init(Hashtable map)
    {
        // Places this window 80 above the basic layer, so the effects draw above windows at that
        // layer.
        window_depth = Const.LAYER_BASIC + 80;
        m_ui_container.Prepare(needAddWidgetObj);
        // Caches the end positions once at init. This needs the Main and MainMetro plugins to
        // exist, because their widgets are read here.
        UpdateRewardEndPos();
    }

    public override IEnumerator view_open(Hashtable map)
    {
        // Shows the view root but starts the touch, attack-warning and kvk roots hidden; each one
        // is turned on only by its own request.
        m_ui_container[m_trans].active = true;
        m_ui_container["touch_effect_root"].active = false;
        m_ui_container["attack_warning_root"].active = false;
        m_ui_container["kvk_event_root"].active = false;
        yield break;
    }

    public override IEnumerator view_close(Hashtable map)
    {
        yield break;
    }
    #endregion

    /// <summary>
    /// Moves the existing touch particle to hash_param["touch_pos"] and replays it. The value is
    /// written straight to transform.position, so it is taken as a world position, unlike collect
    /// start points, which go through ScreenToWorldPoint.
    /// </summary>
    private void view_touch_effect(Hashtable hash_param)
    {
        m_ui_container["touch_effect_root"].active = true;

        Vector3 touch_screen_pos = (Vector3)hash_param["touch_pos"];
        m_ui_container["touch_effect_root"]["touch_effect"].transform.position = touch_screen_pos;

        ParticleSystem p = m_ui_container["touch_effect_root"]["touch_effect"].gameObject.GetComponent<ParticleSystem>();
        // Stop and Clear before Play make every touch restart the burst from nothing, instead of
        // adding to particles left over from the previous touch.
        if (p.isPlaying)
        {
            p.Stop();
        }
        p.Clear();
        p.Play();
    }

    #region private function
    /// <summary>
    /// For each brief: fill in its type-specific values, compute one flight time, then spawn
    /// m_collect_count copies, each jittered around the brief's start point.
    /// </summary>
    private void view_collect_effect(Hashtable hash_param)
    {
        // Refreshes the targets first so the copies fly to where the HUD widgets are now.
        UpdateRewardEndPos();
        m_ui_container["collect_effect_root"].active = true;
        List<CollectEffectBrief> collect_effect_brief_list = (List<CollectEffectBrief>)hash_param["collect_effect_brief_list"];

        for (int i = 0; i < collect_effect_brief_list.Count; i++)
        {
            CollectEffectBrief tmp_brief = collect_effect_brief_list[i];
            SetCollectEffectValue(ref tmp_brief);
            float move_time = GetMoveTime(tmp_brief);

            // m_collect_count was just set by SetCollectEffectValue: 4 to 6 copies for counters, 1
            // for item-like types. A type not handled there keeps whatever count the brief already
            // had.
            for (int j = 0; j < tmp_brief.m_collect_count; ++j)
            {
                Vector3 tmp_screen_pos_start = GetRandomStartPos(tmp_brief.screen_pos_start);

                GameObject obj = AddChild(m_ui_container["collect_effect_root"].transform,
                    m_collect_efffect_path + tmp_brief.m_prefab_name, tmp_screen_pos_start, tmp_brief.scale_start);
                // If the prefab fails to load, that copy is skipped and the loop goes on with the
                // rest.
                if (obj == null)
                {
                    continue;
                }

                // Gems and the five resources also tell the Main view to animate its counter,
                // passing the reward and the current gem total.
                if (tmp_brief.collect_efffect_type == (int)COLLECT_EFFECT_TYPE.GEMS ||
                    tmp_brief.collect_efffect_type == (int)COLLECT_EFFECT_TYPE.RESOURCE_FOOD ||
                    tmp_brief.collect_efffect_type == (int)COLLECT_EFFECT_TYPE.RESOURCE_WOOD ||
                    tmp_brief.collect_efffect_type == (int)COLLECT_EFFECT_TYPE.RESOURCE_STONE ||
                    tmp_brief.collect_efffect_type == (int)COLLECT_EFFECT_TYPE.RESOURCE_IRON ||
                    tmp_brief.collect_efffect_type == (int)COLLECT_EFFECT_TYPE.RESOURCE_GOLD)
                {
                    Hashtable param = new Hashtable();
                    param.Add("reward", tmp_brief.reward);
                    param.Add("gem", UserData.GetGems());
                    MsgManager.Broadcast(MsgHelper.Action("Main", "action_play_resource_anim"), param);
                    // Only the first copy that loads broadcasts the real reward. Swapping in a
                    // fresh Reward right after means later copies of the same brief send an empty
                    // one, so each amount is sent once per brief.
                    tmp_brief.reward = new Reward();
                }

                // Only the final copy gets EndOfCollectEffect, which also clears the playing flag;
                // every earlier copy only destroys finished copies.
                if (j == tmp_brief.m_collect_count - 1)
                {
                    StartCoroutine(PlayCollectEffect(obj, tmp_brief, move_time, true));
                }
                else
                {
                    StartCoroutine(PlayCollectEffect(obj, tmp_brief, move_time, false));
                }
            }
        }

        // The sound plays once per call, and only when the key is present; its value is never
        // read.
        if (hash_param.ContainsKey("play_sound"))
        {
            MusicManager.Play(Enum_Music.sgouji.ToString(), true);
        }
    }

    /// <summary>
    /// Same spawn, broadcast and flight sequence as view_collect_effect, reached through its own
    /// entry point with the same parameters.
    /// </summary>
    private void view_collect_reward_list_effect(Hashtable hash_param)
    {
        UpdateRewardEndPos();
        m_ui_container["collect_effect_root"].active = true;
        List<CollectEffectBrief> collect_effect_brief_list = (List<CollectEffectBrief>)hash_param["collect_effect_brief_list"];

        for (int i = 0; i < collect_effect_brief_list.Count; i++)
        {
            CollectEffectBrief tmp_brief = collect_effect_brief_list[i];
            SetCollectEffectValue(ref tmp_brief);
            float move_time = GetMoveTime(tmp_brief);

            for (int j = 0; j < tmp_brief.m_collect_count; ++j)
            {
                Vector3 tmp_screen_pos_start = GetRandomStartPos(tmp_brief.screen_pos_start);

                GameObject obj = AddChild(m_ui_container["collect_effect_root"].transform,
                    m_collect_efffect_path + tmp_brief.m_prefab_name, tmp_screen_pos_start, tmp_brief.scale_start);
                if (obj == null)
                {
                    continue;
                }

                if (tmp_brief.collect_efffect_type == (int)COLLECT_EFFECT_TYPE.GEMS ||
                    tmp_brief.collect_efffect_type == (int)COLLECT_EFFECT_TYPE.RESOURCE_FOOD ||
                    tmp_brief.collect_efffect_type == (int)COLLECT_EFFECT_TYPE.RESOURCE_WOOD ||
                    tmp_brief.collect_efffect_type == (int)COLLECT_EFFECT_TYPE.RESOURCE_STONE ||
                    tmp_brief.collect_efffect_type == (int)COLLECT_EFFECT_TYPE.RESOURCE_IRON ||
                    tmp_brief.collect_efffect_type == (int)COLLECT_EFFECT_TYPE.RESOURCE_GOLD)
                {
                    Hashtable param = new Hashtable();
                    param.Add("reward", tmp_brief.reward);
                    param.Add("gem", UserData.GetGems());
                    MsgManager.Broadcast(MsgHelper.Action("Main", "action_play_resource_anim"), param);
                    tmp_brief.reward = new Reward();
                }

                if (j == tmp_brief.m_collect_count - 1)
                {
                    StartCoroutine(PlayCollectEffect(obj, tmp_brief, move_time, true));
                }
                else
                {
                    StartCoroutine(PlayCollectEffect(obj, tmp_brief, move_time, false));
                }
            }
        }

        if (hash_param.ContainsKey("play_sound"))
        {
            MusicManager.Play(Enum_Music.sgouji.ToString(), true);
        }
    }


    /// <summary>
    /// Lucky-bag variant: no counter broadcast and no EndOfCollectEffect. Each copy flies with
    /// PlayLuckyBagCollectEffect, and is_goblin counts as false when the key is missing.
    /// </summary>
    private void view_lucky_bag_collect_effect(Hashtable hash_param)
    {
        UpdateRewardEndPos();
        m_ui_container["collect_effect_root"].active = true;
        bool is_goblin = false;
        if (hash_param.ContainsKey("is_goblin"))
        {
            is_goblin = (bool)hash_param["is_goblin"];
        }
        List<CollectEffectBrief> collect_effect_brief_list = (List<CollectEffectBrief>)hash_param["collect_effect_brief_list"];

        for (int i = 0; i < collect_effect_brief_list.Count; i++)
        {
            CollectEffectBrief tmp_brief = collect_effect_brief_list[i];
            SetCollectEffectValue(ref tmp_brief);
            float move_time = GetMoveTime(tmp_brief);

            for (int j = 0; j < tmp_brief.m_collect_count; ++j)
            {
                Vector3 tmp_screen_pos_start = GetRandomStartPos(tmp_brief.screen_pos_start);

                GameObject obj = AddChild(m_ui_container["collect_effect_root"].transform,
                    m_collect_efffect_path + tmp_brief.m_prefab_name, tmp_screen_pos_start, tmp_brief.scale_start);
                if (obj == null)
                {
                    continue;
                }

                StartCoroutine(PlayLuckyBagCollectEffect(obj, tmp_brief, move_time, is_goblin));
            }
        }
    }

    /// <summary>
    /// 获得移动到目标点的时间
    /// </summary>
    /// <param name="brief"></param>
    /// <returns></returns>
    private float GetMoveTime(CollectEffectBrief brief)
    {
        // Distance is measured from the un-jittered start to the end, so every copy of one brief
        // shares the same time.
        Vector3 dis = brief.screen_pos_start - brief.screen_pos_end;
        // Time grows with the square root of the pixel distance: 400 px gives sqrt(400)/25 = 0.8
        // s, while 100 px gives 0.4 s. Long flights therefore take only moderately longer.
        float time = Mathf.Sqrt(dis.magnitude) / 25;
        return time;
    }

    /// <summary>
    /// 创建出正常的GameObject
    /// </summary>
    /// <param name="parent_trans"></param>
    /// <param name="path"></param>
    /// <param name="pos"></param>
    /// <param name="scale"></param>
    /// <returns></returns>
    private GameObject AddChild(Transform parent_trans, string path, Vector3 pos, Vector3 scale)
    {
        // Returns null when the prefab cannot be loaded; every caller checks for this and skips
        // the copy.
        GameObject obj = ResourceManager.LoadInstantiate(path);
        if (obj == null)
        {
            return null;
        }
        // Copies the parent's layer onto the copy so it renders on the same camera layer as the
        // root it joins.
        Util.SetLayer(obj, parent_trans.gameObject.layer);

        m_ui_container[obj].parent = parent_trans;
        m_ui_container[obj].transform.localScale = scale;
        // pos arrives in screen pixels and is turned into a world point through the UI camera
        // before being assigned. Its z value is used as the depth from the camera.
        pos = UICameraManeger.GetInstance().GetUICamera().ScreenToWorldPoint(pos);
        m_ui_container[obj].transform.position = pos;

        return obj;
    }

    /// <summary>
    /// Turns on the age effect root. hash_param must contain an int under "next_age", because the
    /// unboxing cast throws if the key is missing or holds another type.
    /// </summary>
    private void view_age_effect(Hashtable hash_param)
    {
        m_ui_container["age_effect_root"].active = true;
        int next_age = (int)hash_param["next_age"];
    }
    #endregion

    /// <summary>
    /// Returns start_pos shifted by a random offset on x and y, each in [-collect_effect_offset,
    /// collect_effect_offset); z is left unchanged.
    /// </summary>
    private Vector3 GetRandomStartPos(Vector3 start_pos)
    {
        Vector3 pos = start_pos;
        int x_offset = UnityEngine.Random.Range(-collect_effect_offset, collect_effect_offset);
        int y_offset = UnityEngine.Random.Range(-collect_effect_offset, collect_effect_offset);

        pos.x += x_offset;
        pos.y += y_offset;

        return pos;
    }

    #region 奖励动效
    /// <summary>
    /// 奖励动效
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="brief"></param>
    /// <param name="move_time"></param>
    /// <param name="is_last"></param>
    /// <returns></returns>
    private IEnumerator PlayCollectEffect(GameObject obj, CollectEffectBrief brief, float move_time, bool is_last)
    {
        // Unless play_immediately is set, each copy waits a random 0.1 to 0.5 s, so a group of
        // copies leaves in a staggered spray.
        if (!brief.play_immediately)
        {
            float time = UnityEngine.Random.Range(0.1f, 0.5f);
            yield return new WaitForSeconds(time);
        }
        // Only a reward with an icon name is attached to the copy. The copy is made non-clickable
        // and shrinks to half size over the flight.
        if (brief.reward.m_icon_name != null)
        {
            m_ui_container[obj].reward = brief.reward;
            m_ui_container[obj].clickable = false;
            m_ui_container[obj].transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), move_time);
        }
        // The end point goes from screen to world, then into collect_effect_root local space,
        // because DOLocalMove moves the copy in its parent's local coordinates.
        Vector3 world_pos = UICameraManeger.GetInstance().GetUICamera().ScreenToWorldPoint(brief.screen_pos_end);
        Vector3 local_pos = m_ui_container["collect_effect_root"].transform.InverseTransformPoint(world_pos);
        Tweener tweener;
        if (is_last)
        {
            tweener = m_ui_container[obj].transform.DOLocalMove(local_pos, move_time, false).OnComplete(EndOfCollectEffect);
        }
        else
        {
            tweener = m_ui_container[obj].transform.DOLocalMove(local_pos, move_time, false).OnComplete(DestoryCollectEffect);
        }
        // Registering the tweener is what lets either completion callback later find this copy
        // through tweener.target and destroy it.
        m_collect_treener_list.Add(tweener);
        yield break;
    }

    /// <summary>
    /// Flies a copy to its end point, where it is always destroyed by DestoryCollectEffect. Shortly
    /// before arrival it tells the DragonTrial window which reward landed, and at which world
    /// point.
    /// </summary>
    private IEnumerator PlayLuckyBagCollectEffect(GameObject obj, CollectEffectBrief brief, float move_time, bool is_goblin)
    {
        if (!brief.play_immediately)
        {
            float time = UnityEngine.Random.Range(0.1f, 0.5f);
            yield return new WaitForSeconds(time);
        }
        if (brief.reward.m_icon_name != null)
        {
            m_ui_container[obj].reward = brief.reward;
            m_ui_container[obj].clickable = false;
            m_ui_container[obj].transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), move_time);
        }

        Vector3 world_pos = UICameraManeger.GetInstance().GetUICamera().ScreenToWorldPoint(brief.screen_pos_end);
        Vector3 local_pos = m_ui_container["collect_effect_root"].transform.InverseTransformPoint(world_pos);
        Tweener tweener = m_ui_container[obj].transform.DOLocalMove(local_pos, move_time, false).OnComplete(DestoryCollectEffect);
        m_collect_treener_list.Add(tweener);

        // Fires the reward message 0.05 s before the tween ends; for a 0.8 s flight that is 0.75 s
        // after the move starts. Any random start delay has already passed at this point.
        yield return new WaitForSeconds(move_time - 0.05f);
        if (!is_goblin)
        {
            // If the DragonTrial window is not active, the coroutine ends without sending
            // anything.
            if (WindowManager.GetAtive("DragonTrial") == false)
            {
                yield break;
            }
            Hashtable hash_param = new Hashtable();
            hash_param.Add("reward", brief.reward);
            // m_dragon_trial_pos is set only by GetLuckyBagItemPos, which runs when
            // m_end_pos_need_move is true; otherwise it carries whatever value the brief already
            // held.
            hash_param.Add("pos", brief.m_dragon_trial_pos);
            MsgManager.Broadcast(MsgHelper.Action("DragonTrial", "action_lucky_bag_get_reward"), hash_param);
        }
        yield return new WaitForSeconds(0.05f);
    }


    /// <summary>
    /// Walks the list backwards so that Remove does not shift entries that have not been visited
    /// yet. Every tweener that has stopped playing has its target's GameObject destroyed, so one
    /// callback may also clean up copies that finished earlier.
    /// </summary>
    private void DestoryCollectEffect()
    {
        for (int i = m_collect_treener_list.Count - 1; i >= 0; i--)
        {
            Tweener tweener = m_collect_treener_list[i];
            if (!tweener.IsPlaying())
            {
                Transform tran = (Transform)tweener.target;
                if (tran.gameObject != null)
                {
                    UnityEngine.Object.Destroy(tran.gameObject);
                }
                m_collect_treener_list.Remove(tweener);
            }
        }
    }

    /// <summary>
    /// Same sweep as DestoryCollectEffect, then clears EffectModel.m_is_playing_tween. Because only
    /// the last copy of each brief is chained here, the flag is cleared when that copy lands, even
    /// if earlier copies of another brief are still flying.
    /// </summary>
    private void EndOfCollectEffect()
    {
        for (int i = m_collect_treener_list.Count - 1; i >= 0; i--)
        {
            Tweener tweener = m_collect_treener_list[i];
            if (!tweener.IsPlaying())
            {
                Transform tran = (Transform)tweener.target;
                if (tran.gameObject != null)
                {
                    UnityEngine.Object.Destroy(tran.gameObject);
                }
                m_collect_treener_list.Remove(tweener);
            }
        }
        EffectModel.m_is_playing_tween = false;
    }
    #endregion

    /// <summary>
    /// Shows the attack warning only when show_anim is true; a missing key counts as false and
    /// hides the root.
    /// </summary>
    private void view_attack_warning_update(Hashtable map)
    {
        bool show_anim = false;
        if (map.ContainsKey("show_anim"))
        {
            show_anim = (bool)map["show_anim"];
        }

        if (show_anim)
        {
            // Loads the warning image into attack_warning_anim. It is then stretched to span from
            // the screen's top-left corner plus the header offset down to its bottom-right corner
            // plus the footer offset.
            IconCtrl.LoadIcon(m_ui_container["attack_warning_root"]["attack_warning_anim"].transform,
                DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 2), false);
            // Const.IS_ART only decides which widget component is looked up, UITexture or
            // UIBasicSprite; both branches size it the same way. If the component is missing, the
            // image keeps its size but the root is still shown.
            if (Const.IS_ART)
            {
                UITexture sprite = m_ui_container["attack_warning_anim"].transform.GetComponent<UITexture>();
                if (sprite != null)
                {
                    sprite.pivot = UIWidget.Pivot.Top;
                    Vector3 top_left_vec = m_ui_container["screen_top_left"].transform.localPosition + m_ui_container["header"].transform.localPosition;
                    Vector3 bottom_right_vec = m_ui_container["screen_bottom_right"].transform.localPosition + m_ui_container["footer"].transform.localPosition;
                    // Height is top y minus bottom y, and width is right x minus left x. For
                    // example, corners at y 640 and -640 give a height of 1280.
                    sprite.height = (int)(top_left_vec.y - bottom_right_vec.y);
                    sprite.width = (int)(bottom_right_vec.x - top_left_vec.x);
                    // Keeps smoke3's x and z but drops it to the world y of the screen's
                    // bottom-right marker.
                    Vector3 smoke_vec = m_ui_container["attack_warning_root"]["fight_warning_anim"]["smoke3"].transform.position;
                    m_ui_container["attack_warning_root"]["fight_warning_anim"]["smoke3"].transform.position =
                        new Vector3(smoke_vec.x, m_ui_container["screen_bottom_right"].transform.position.y, smoke_vec.z);
                }
            }
            else
            {
                UIBasicSprite sprite = m_ui_container["attack_warning_anim"].transform.GetComponent<UIBasicSprite>();
                if (sprite != null)
                {
                    sprite.pivot = UIWidget.Pivot.Top;
                    Vector3 top_left_vec = m_ui_container["screen_top_left"].transform.localPosition + m_ui_container["header"].transform.localPosition;
                    Vector3 bottom_right_vec = m_ui_container["screen_bottom_right"].transform.localPosition + m_ui_container["footer"].transform.localPosition;
                    sprite.height = (int)(top_left_vec.y - bottom_right_vec.y);
                    sprite.width = (int)(bottom_right_vec.x - top_left_vec.x);
                    Vector3 smoke_vec = m_ui_container["attack_warning_root"]["fight_warning_anim"]["smoke3"].transform.position;
                    m_ui_container["attack_warning_root"]["fight_warning_anim"]["smoke3"].transform.position =
                        new Vector3(smoke_vec.x, m_ui_container["screen_bottom_right"].transform.position.y, smoke_vec.z);
                }
            }
            m_ui_container["attack_warning_root"].active = true;
        }
        else
        {
            m_ui_container["attack_warning_root"].active = false;
        }
    }

    /// <summary>
    /// Shows the kvk banner only when show_anim is true and the attack warning is not showing. It
    /// also needs the effect to be unplayed this session and ShowKvkEvent to be on, so it appears
    /// at most once until DataManager.HasPlayKvkEffect is reset.
    /// </summary>
    private IEnumerator view_kvk_event_going(Hashtable map)
    {
        bool show_anim = false;
        if (map.ContainsKey("show_anim"))
        {
            show_anim = (bool)map["show_anim"];
        }

        if (show_anim && !m_ui_container["attack_warning_root"].active)
        {
            if (DataManager.HasPlayKvkEffect == false && UserData.ShowKvkEvent)
            {
                Vector3 top_left_vec = m_ui_container["screen_top_left"].transform.localPosition + m_ui_container["header"].transform.localPosition;
                Vector3 bottom_right_vec = m_ui_container["screen_bottom_right"].transform.localPosition + m_ui_container["footer"].transform.localPosition;
                // Sizes the banner texture to the same header-to-footer screen span as the attack
                // warning, as width then height.
                m_ui_container["kvk_event_root"]["UItexture"].tex_size = new Vector2(
                    bottom_right_vec.x - top_left_vec.x,
                    top_left_vec.y - bottom_right_vec.y
                );
                m_ui_container["kvk_event_root"].active = true;
                DataManager.HasPlayKvkEffect = true;
                // The banner closes by itself after 5 s, while a 0.5 s poll hides it early if an
                // attack warning appears in the meantime.
                Invoke("close_kvk_event", 5);
                InvokeRepeating("check_attack_anim", 0.5f, 0.5f);
            }
        }
        else
        {
            // Reached when show_anim is false or the attack warning is up. A request with
            // show_anim true that fails the once-only check changes nothing.
            m_ui_container["kvk_event_root"].active = false;
        }
        yield break;
    }

    /// <summary>
    /// Polling step: stops itself once the banner is already hidden, and hides the banner when the
    /// attack warning is showing, so the warning always takes precedence.
    /// </summary>
    private void check_attack_anim()
    {
        if (!m_ui_container["kvk_event_root"].active)
        {
            CancelInvoke("check_attack_anim");
            return;
        }

        if (m_ui_container["attack_warning_root"].active)
        {
            m_ui_container["kvk_event_root"].active = false;
            CancelInvoke("check_attack_anim");
            return;
        }
    }


    /// <summary>
    /// Called by the 5 s Invoke. The next poll then sees the banner hidden and cancels itself.
    /// </summary>
    private void close_kvk_event()
    {
        m_ui_container["kvk_event_root"].active = false;
    }

    //获取动效目标的屏幕坐标
    private void UpdateRewardEndPos()
    {
        // Hero, force, gem and resource targets come from the Main plugin; the item and world-map
        // targets come from MainMetro. Each widget's world position is projected to screen pixels
        // through the UI camera.
        Transform main_view_trans = WindowManager.GetPluginTrans("Main", true, string.Empty);
        Transform map_main_view_trans = WindowManager.GetPluginTrans("MainMetro", true, string.Empty);
        Camera main_cam = UICameraManeger.GetInstance().GetUICamera();

        m_screen_pos_hero_exp = main_cam.WorldToScreenPoint(m_ui_container[main_view_trans]["hero_info_root"]["hero_icon"].transform.position);
        m_screen_pos_force = main_cam.WorldToScreenPoint(m_ui_container[main_view_trans]["city_map_root"]["force_lb"].transform.position);
        m_screen_pos_gems = main_cam.WorldToScreenPoint(m_ui_container[main_view_trans]["city_map_root"]["gem_sp"].transform.position);
        m_screen_pos_item = main_cam.WorldToScreenPoint(m_ui_container[map_main_view_trans]["tools_bar_root"]["main_items_btn"]["bg"].transform.position);
        // 获得大厦资源的目标点屏幕位置
        m_screen_pos_food = main_cam.WorldToScreenPoint(m_ui_container[main_view_trans]["resource_info_root"]["[1]resouce_item"]["sp"].transform.position);
        m_screen_pos_wood = main_cam.WorldToScreenPoint(m_ui_container[main_view_trans]["resource_info_root"]["[2]resouce_item"]["sp"].transform.position);
        m_screen_pos_stone = main_cam.WorldToScreenPoint(m_ui_container[main_view_trans]["resource_info_root"]["[3]resouce_item"]["sp"].transform.position);
        m_screen_pos_iron = main_cam.WorldToScreenPoint(m_ui_container[main_view_trans]["resource_info_root"]["[4]resouce_item"]["sp"].transform.position);
        m_screen_pos_gold = main_cam.WorldToScreenPoint(m_ui_container[main_view_trans]["resource_info_root"]["[0]resouce_item"]["sp"].transform.position);

        m_screen_pos_map = main_cam.WorldToScreenPoint(m_ui_container[map_main_view_trans]["main_map_root"]["world_map_btn"].transform.position);
    }

    /// <summary>
    /// Fills count, prefab and screen end point on the brief through ref, so the caller's copy sees
    /// the changes. The int Random.Range(4, 7) yields 4, 5 or 6 copies; item-like types always get
    /// exactly 1.
    /// </summary>
    private void SetCollectEffectValue(ref CollectEffectBrief brief)
    {
        int type = brief.collect_efffect_type;
        COLLECT_EFFECT_TYPE tmp_type = (COLLECT_EFFECT_TYPE)type;
        switch (tmp_type)
        {
            case COLLECT_EFFECT_TYPE.HERO_EXP:
                brief.m_collect_count = UnityEngine.Random.Range(4, 7);
                brief.m_prefab_name = m_hero_exp_prefab;
                brief.screen_pos_end = m_screen_pos_hero_exp;
                break;
            case COLLECT_EFFECT_TYPE.FORCE:
                brief.m_collect_count = UnityEngine.Random.Range(4, 7);
                brief.m_prefab_name = m_force_prefab;
                brief.screen_pos_end = m_screen_pos_force;
                break;
            case COLLECT_EFFECT_TYPE.GEMS:
                brief.m_collect_count = UnityEngine.Random.Range(4, 7);
                brief.m_prefab_name = m_gems_prefab;
                brief.screen_pos_end = m_screen_pos_gems;
                break;
            case COLLECT_EFFECT_TYPE.ITEM:
                brief.m_collect_count = 1;
                brief.m_prefab_name = m_item_prefab;
                brief.screen_pos_end = m_screen_pos_item;
                break;
            case COLLECT_EFFECT_TYPE.RESOURCE_FOOD:
                brief.m_collect_count = UnityEngine.Random.Range(4, 7);
                brief.m_prefab_name = m_food_prefab;
                brief.screen_pos_end = m_screen_pos_food;
                break;
            case COLLECT_EFFECT_TYPE.RESOURCE_WOOD:
                brief.m_collect_count = UnityEngine.Random.Range(4, 7);
                brief.m_prefab_name = m_wood_prefab;
                brief.screen_pos_end = m_screen_pos_wood;
                break;
            case COLLECT_EFFECT_TYPE.RESOURCE_STONE:
                brief.m_collect_count = UnityEngine.Random.Range(4, 7);
                brief.m_prefab_name = m_stone_prefab;
                brief.screen_pos_end = m_screen_pos_stone;
                break;
            case COLLECT_EFFECT_TYPE.RESOURCE_IRON:
                brief.m_collect_count = UnityEngine.Random.Range(4, 7);
                brief.m_prefab_name = m_iron_prefab;
                brief.screen_pos_end = m_screen_pos_iron;
                break;
            case COLLECT_EFFECT_TYPE.RESOURCE_GOLD:
                brief.m_collect_count = UnityEngine.Random.Range(4, 7);
                brief.m_prefab_name = m_gold_prefab;
                brief.screen_pos_end = m_screen_pos_gold;
                break;
            case COLLECT_EFFECT_TYPE.OTHER:
                brief.m_collect_count = 1;
                brief.m_prefab_name = m_item_prefab;
                brief.screen_pos_end = m_screen_pos_map;
                break;
            case COLLECT_EFFECT_TYPE.CRYSTAL:
                brief.m_collect_count = 1;
                brief.m_prefab_name = m_item_prefab;
                brief.screen_pos_end = m_screen_pos_item;
                break;
            case COLLECT_EFFECT_TYPE.LUCKY_BAG:
                brief.m_collect_count = 1;
                brief.m_prefab_name = m_item_prefab;
                // A lucky bag either gets a random target inside a DragonTrial reward zone or uses
                // init_wrold_pos_end unchanged as its screen end point; SCROLL always uses it
                // unchanged.
                if (brief.m_end_pos_need_move)
                {
                    brief.screen_pos_end = GetLuckyBagItemPos(ref brief);
                }
                else
                {
                    brief.screen_pos_end = brief.init_wrold_pos_end;
                }
                break;
            case COLLECT_EFFECT_TYPE.SCROLL:
                brief.m_collect_count = 1;
                brief.m_prefab_name = m_item_prefab;
                brief.screen_pos_end = brief.init_wrold_pos_end;
                break;
        }
    }

    /// <summary>
    /// Chooses one of two reward zones in the DragonTrial window and a random point inside the
    /// rectangle between that zone's bottom_left and top_right markers. It saves the world point on
    /// the brief and returns it as screen pixels.
    /// </summary>
    public Vector3 GetLuckyBagItemPos(ref CollectEffectBrief brief)
    {
        Camera main_cam = UICameraManeger.GetInstance().GetUICamera();
        Transform transform = WindowManager.GetPluginTrans("DragonTrial", false, string.Empty);
        float value = UnityEngine.Random.value;
        // Random.value above 0.5 picks the top-right zone; otherwise the bottom-left zone is used.
        if (value > .5)
        {
            Vector3 trigram_top_pos = m_ui_container[transform]["reward_root"]["top_right_root"]["top_right"].transform.position;
            Vector3 trigram_bottom_pos = m_ui_container[transform]["reward_root"]["top_right_root"]["bottom_left"].transform.position;
            Vector3 delta = trigram_top_pos - trigram_bottom_pos;
            // Each axis is scaled by its own random factor, with z left at 0, so the point takes
            // the bottom-left marker's z. For example, bottom_left (0, 0), top_right (2, 1) and
            // factors 0.5 and 0.25 give (1, 0.25).
            Vector3 rang_pos = new Vector3((delta.x) * UnityEngine.Random.value, (delta.y) * UnityEngine.Random.value);
            Vector3 pos = rang_pos + trigram_bottom_pos;
            brief.m_dragon_trial_pos = pos;
            return main_cam.WorldToScreenPoint(pos);
        }
        else
        {
            Vector3 trigram_top_pos = m_ui_container[transform]["reward_root"]["bottom_left_root"]["top_right"].transform.position;
            Vector3 trigram_bottom_pos = m_ui_container[transform]["reward_root"]["bottom_left_root"]["bottom_left"].transform.position;
            Vector3 delta = trigram_top_pos - trigram_bottom_pos;
            Vector3 rang_pos = new Vector3((delta.x) * UnityEngine.Random.value, (delta.y) * UnityEngine.Random.value);
            Vector3 pos = rang_pos + trigram_bottom_pos;
            brief.m_dragon_trial_pos = pos;
            return main_cam.WorldToScreenPoint(pos);
        }
    }
}
