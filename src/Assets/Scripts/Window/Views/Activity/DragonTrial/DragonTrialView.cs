/*
 * Runs a dragon-versus-monster trial window. On open it waits until the monster's animation
 * bundles report as downloaded. It then fills the status panel (free attacks, attack cost, shard
 * count, normal or violent tab), places pooled dragon and monster animation prefabs, and starts a
 * local countdown to the trial's end. Each attack result swaps the monster into a hit clip and
 * then back to idle, or into a dead clip followed by a lucky bag. The dragon plays an attack body
 * and effect before returning to its fly loop, and a GetReward coroutine flies a reward icon along
 * a curve into a randomly placed reward slot. All handlers share m_monster, m_base_info, the
 * object pool and the reward transform lists, and view_close returns pooled objects, destroys
 * reward slots and cancels the repeating timers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class DragonTrialView : WindowBaseView
{
    private UIPlayTween m_play_tween;

    /// <summary>
    /// Current monster snapshot, replaced from map["monster"] by most handlers; HP fractions and
    /// every monster asset name are derived from it.
    /// </summary>
    private DragonTrialMonster m_monster;

    /// <summary>
    /// Last base info received. view_refresh compares its m_cur_status with the incoming one, so it
    /// must already be set, which view_open does through SetAttackBaseInfo.
    /// </summary>
    private DragonTrialBaseInfo m_base_info;

    private GameObject m_temp;

    /// <summary>
    /// The monster's transient clip (appear, hit or dead) under anim_root, taken from the pool; it
    /// is set to null once the clip is handed back.
    /// </summary>
    private GameObject m_monster_anim_obj;

    /// <summary>
    /// The monster's looping idle clip under main_root, taken from the pool after the appear or hit
    /// clip has finished.
    /// </summary>
    private GameObject m_monster_main_obj;

    private GameObject m_dragon_main_obj;

    /// <summary>
    /// Dragon attack body clip; while it is out, the fly loop in m_dragon_main_obj is parked in the
    /// pool.
    /// </summary>
    private GameObject m_dragon_attack_obj;

    /// <summary>
    /// Attack effect (normal or heavy) placed under dragon_attack_anim_root and returned together
    /// with the attack body by DelayLoadDragonMainAnimation.
    /// </summary>
    private GameObject m_dragon_attack_special_obj;

    private Transform m_reward_anim_start_trans;

    private Transform m_reward_anim_start_root;

    /// <summary>
    /// World position of the original reward_icon, captured once in view_init; every flying icon is
    /// reset to this point before and after a flight.
    /// </summary>
    private Vector3 m_reward_anim_start_pos;

    private Vector3 m_reward_scale_start_pos;

    private Vector3 m_reward_anim_end_pos;

    /// <summary>
    /// Count of reward slots handed out since the window opened. It serves as the widget depth, so
    /// later slots draw over earlier ones, and once it passes REWARD_MAX the oldest slot is reused.
    /// </summary>
    private int m_reward_total_num;

    /// <summary>
    /// Instantiated reward slot items, oldest first. Recycling moves the reused slot to the end,
    /// and view_close destroys all of them.
    /// </summary>
    private List<Transform> m_reward_need_trans;

    /// <summary>
    /// Rewards appended as each slot is filled; PlayCollectEffect pairs entry i of this list with
    /// slot i of m_reward_need_trans.
    /// </summary>
    private List<Reward> m_total_reward_list;

    /// <summary>
    /// The flying icon grows to 2x over 0.4s while it travels its path for 0.8s. GetReward waits
    /// out the drop time before it fills the slot and resets the icon.
    /// </summary>
    private Vector3 m_top_reward_scale = new Vector3(2.0f, 2.0f, 2.0f);

    private float m_top_reward_scale_time = 0.4f;

    private float m_top_reward_drop_time = 0.8f;

    /// <summary>
    /// Set to false while any GetReward flight is pending and back to true when the pending queue
    /// empties.
    /// </summary>
    private bool m_can_close_window = true;

    /// <summary>
    /// Local positions of the corner markers inside the two reward regions. Each pair defines the
    /// rectangle that RandomAssignRewardItem samples in its own region's local space.
    /// </summary>
    private Vector3 m_top_right_at_top;

    private Vector3 m_bottom_left_at_top;

    private Vector3 m_top_right_at_bottom;

    private Vector3 m_bottom_left_at_bottom;

    /// <summary>
    /// Template cloned for each new reward slot; the clones are parented to one of the two reward
    /// regions.
    /// </summary>
    private Transform m_reward_item_trans;

    /// <summary>
    /// Free list of flying reward icons ready for reuse; GetAnimTrans takes from the front and
    /// ReturnTopRewardAnimTrans appends.
    /// </summary>
    private List<Transform> m_top_reward_anim_need_trans;

    /// <summary>
    /// Every flying icon ever used, including the original reward_icon, so ReturnAllRewardAnimTrans
    /// can reset them all and refill the free list.
    /// </summary>
    private List<Transform> m_top_reward_total_trans;

    /// <summary>
    /// Ids of GetReward flights still running. Each finishing flight removes the front entry, so
    /// only the count decides when m_can_close_window turns back to true.
    /// </summary>
    private List<int> m_attack_operate_queue;

    /// <summary>
    /// Static, so the id it hands to each GetReward keeps increasing across openings and across
    /// every instance of this view.
    /// </summary>
    static private int m_attack_times;

    /// <summary>
    /// Monster and dragon prefabs load from m_ani_path plus the asset name, while the pool's Check
    /// and Get use the bare name.
    /// </summary>
    private string m_ani_path = "prefab/scene/WorldMap/Animation/";
    private string m_dragon_normal_anim_asset = "Dragon01-fly";
    private string m_dragon_attack_anim_asset = "Dragon01-Attack03";

    /// <summary>
    /// Attack effects load from this prefix plus the effect name, and pool lookups again use the
    /// bare effect name.
    /// </summary>
    private string m_attack_anim_split = "animation/";
    private string m_dragon_normal_attack_anim = "dragon_attack_effect_normal";
    private string m_dragon_violent_attack_anim = "dragon_attack_effect_heavy";

    /// <summary>
    /// Holds every animation prefab instance, initialised with obj_pool_root, which view_open hides
    /// so that parked instances are not drawn.
    /// </summary>
    private GameObjectPool m_obj_pool = new GameObjectPool();

    /// <summary>
    /// At most this many reward slots are instantiated; from the 61st request on, GetRewardItem and
    /// GetRandomRewardItem recycle the oldest slot.
    /// </summary>
    static private int REWARD_MAX = 60;

    /// <summary>
    /// Suffix of every reward slot's name; SetRewardDetail prepends Util.AddParam of the running
    /// count.
    /// </summary>
    static private string REWARD_ITEM_NAME = "reward_item";

    static private int REWARD_MAX_NUM = 100;

    /// <summary>
    /// One-time setup: it caches the anchor transforms and the region corner positions, creates the
    /// lists, and seeds the flying-icon free list with the scene's own reward_icon, so the first
    /// flight reuses it instead of cloning it.
    /// </summary>
    public override void view_init(Hashtable map)
    {

        base.view_init(map);

        m_play_tween = m_trans.GetComponent<UIPlayTween>();

        m_ui_container.Prepare(new string[]
        {
            "dragon_trial_page",
            "decorate_root",
            "monster_info_root",
            "dragon_info_root",
            "dragon_trial_base_root",
            "obj_pool_root"
        });

        m_reward_anim_start_trans = m_ui_container["reward_start_root"]["reward_icon"].transform;

        m_reward_anim_start_root = m_ui_container["reward_start_root"].transform;

        m_reward_total_num = 0;

        m_reward_need_trans = new List<Transform>();

        m_top_right_at_top = m_ui_container["reward_root"]["top_right_root"]["top_right"].transform.localPosition;

        m_bottom_left_at_top = m_ui_container["reward_root"]["top_right_root"]["bottom_left"].transform.localPosition;

        m_top_right_at_bottom = m_ui_container["reward_root"]["bottom_left_root"]["top_right"].transform.localPosition;

        m_bottom_left_at_bottom = m_ui_container["reward_root"]["bottom_left_root"]["bottom_left"].transform.localPosition;

        m_reward_item_trans = m_ui_container["reward_root"]["top_right_root"]["reward_item"].transform;

        m_reward_anim_start_pos = m_reward_anim_start_trans.position;

        m_reward_anim_end_pos = new Vector3(507f, -200f, 0f);

        m_reward_scale_start_pos = new Vector3(124f, 36f, 0f);

        m_top_reward_anim_need_trans = new List<Transform>();

        // The original icon counts as both free and owned, so ReturnAllRewardAnimTrans resets it
        // along with any clones.
        m_top_reward_anim_need_trans.Add(m_reward_anim_start_trans);

        m_top_reward_total_trans = new List<Transform>();

        m_top_reward_total_trans.AddRange(m_top_reward_anim_need_trans);

        m_total_reward_list = new List<Reward>();

        m_attack_operate_queue = new List<int>();

        m_obj_pool.Init(m_ui_container["obj_pool_root"].transform);
    }

    /// <summary>
    /// Runs on every opening in this order: show the window and play its tween, wait for the
    /// downloads, then clear old animations before building new ones, so that no pooled object from
    /// an earlier opening stays placed.
    /// </summary>
    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);

        m_play_tween.Play(true);

        m_monster = (DragonTrialMonster)map["monster"];

        // Started by name and awaited, so nothing below touches monster prefabs until the polling
        // loop has seen every listed bundle as downloaded.
        yield return StartCoroutine("check_resource_download");

        m_ui_container["obj_pool_root"].active = false;

        m_reward_total_num = 0;

        ReturnAllAnim(true);

        // Must come before InitMonsterRoot, which reads m_base_info.m_lucky_bag_icon_name, and
        // before SetDragonTrialBaseInfo's timer, which relies on the same data.
        SetAttackBaseInfo(map);

        ReInitObjInstantList();

        InitDragonRoot(map);

        InitMonsterRoot(map);

        SetDragonTrialBaseInfo(map);

        // Resets the flying icons and forgets the slot list. The slot objects themselves were
        // already destroyed by view_close.
        ReturnAllRewardAnimTrans();

        m_reward_need_trans.Clear();

        m_total_reward_list.Clear();

        yield break;
    }

    List<string> m_resouce_list;
    /// <summary>
    /// Removes entries that already report as downloaded, walking backwards so that RemoveAt does
    /// not skip the next element. It then polls the rest once per second until the list is empty,
    /// with the main panels hidden and a loading indicator shown meanwhile.
    /// </summary>
    private IEnumerator check_resource_download()
    {
        if (m_resouce_list == null)
        {
            m_resouce_list = DragonTrialModel.GetMonsterAnimNameList(m_monster);
        }

        int max = m_resouce_list.Count;
        for (int j = max - 1; j >= 0; j--)
        {
            if (AssetUpdateManager.IsAssetDownloaded("asset_bundle", m_resouce_list[j], true, 11))
            {
                m_resouce_list.RemoveAt(j);
            }
        }

        UiUtil.CleanWeakLoad(m_ui_container["week_load_root"].transform);

        // The panels are hidden and the indicator shown only when something is still missing; the
        // code after the loop always restores the panels and clears the indicator.
        if (m_resouce_list.Count > 0)
        {
            m_ui_container["decorate_root"].active = false;
            m_ui_container["footer"].active  = false;
            m_ui_container["dragon_trial_base_root"].active = false;

            UiUtil.LoadWeadLoad(m_ui_container["week_load_root"].transform, new Vector3(0, 0, 0), NGUIMath.CalculateRelativeWidgetBounds(m_ui_container["week_load_root"].transform));
        }

        // Loops until every remaining asset reports downloaded, checking once per second; there is
        // no other exit.
        while (m_resouce_list.Count > 0)
        {
            max = m_resouce_list.Count;
            for (int j = max - 1; j >= 0; j--)
            {
                if (AssetUpdateManager.IsAssetDownloaded("asset_bundle", m_resouce_list[j], false, 10))
                {
                    m_resouce_list.RemoveAt(j);
                }
            }
            yield return new WaitForSeconds(1);
        }
        
        m_ui_container["decorate_root"].active = true;
        m_ui_container["footer"].active = true;
        m_ui_container["dragon_trial_base_root"].active = true;

        UiUtil.CleanWeakLoad(m_ui_container["week_load_root"].transform);
    }

    /// <summary>
    /// Only launches the collect effect for the gathered rewards; it does not close the window
    /// itself.
    /// </summary>
    public void view_back_btn(Hashtable map)
    {
        PlayCollectEffect();
    }

    /// <summary>
    /// Stops every coroutine first, so that a delayed animation coroutine cannot take objects from
    /// the pool after they have been returned below. It then clears animations, destroys the reward
    /// slots, resets the flying icons and cancels the repeating checks.
    /// </summary>
    public override IEnumerator view_close(Hashtable map)
    {
        base.StopAllCoroutines();

        ReturnAllAnim(true);

        ReturnAllRewardTrans();

        ReturnAllRewardAnimTrans();

        CancelInvoke("RefreshNextFreeAttackTime");

        CancelInvoke("CheckDragonTrialNeedClose");

        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }

        yield break;
    }

    /// <summary>
    /// Handles one attack result. is_attack=true leaves the HP bar alone here, because GetReward
    /// updates it 0.5s later in step with the hit, and DelayLoadLuckyBag drops it to zero on the
    /// final attack.
    /// </summary>
    public void view_trial_bg(Hashtable map)
    {
        m_monster = (DragonTrialMonster)map["monster"];
        SetAttackBaseInfo(map);
        SetMonsterBaseInfo(map, true);
        SetDragonAttackDetail(map);
    }

    /// <summary>
    /// Three-step flow chosen by request_step. Step 0 hides the button and broadcasts Mask open
    /// with status 2 plus the button's bounds, screen position and camera. Step 1 shows the button
    /// again and closes the mask. Any other step applies the new base info and rebuilds the monster
    /// and dragon.
    /// </summary>
    public void view_violent_btn(Hashtable map)
    {
        int request_step = (int)map["request_step"];
        Hashtable action_param = (Hashtable)map["action_param"];
        Transform button = (Transform)action_param["button"];
        if (request_step == 0)
        {
            Hashtable param = new Hashtable();
            Camera cur_camera = m_camera_obj.m_camera.GetComponent<Camera>();
            Vector3 button_screen_pos = cur_camera.WorldToScreenPoint(button.position);

            param.Add("status", 2);
            param.Add("button", button);
            param.Add("bounds", NGUIMath.CalculateRelativeWidgetBounds(button));
            param.Add("screen_pos", button_screen_pos);
            param.Add("camera", cur_camera);

            m_ui_container[button].active = false;
            MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"), param);
        }
        else if (request_step == 1)
        {
            m_ui_container[button].active = true;
            MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), null);
        }
        else
        {
            SetAttackBaseInfo(map);
            ChangeMode(map);
        }
    }

    /// <summary>
    /// Same three-step mask flow as view_violent_btn, applied to the normal-mode button.
    /// </summary>
    public void view_normal_btn(Hashtable map)
    {
        int request_step = (int)map["request_step"];
        Hashtable action_param = (Hashtable)map["action_param"];
        Transform button = (Transform)action_param["button"];
        if (request_step == 0)
        {
            Hashtable param = new Hashtable();
            Camera cur_camera = m_camera_obj.m_camera.GetComponent<Camera>();
            Vector3 button_screen_pos = cur_camera.WorldToScreenPoint(button.position);

            param.Add("status", 2);
            param.Add("button", button);
            param.Add("bounds", NGUIMath.CalculateRelativeWidgetBounds(button));
            param.Add("screen_pos", button_screen_pos);
            param.Add("camera", cur_camera);

            m_ui_container[button].active = false;
            MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"), param);
        }
        else if (request_step == 1)
        {
            m_ui_container[button].active = true;
            MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), null);
        }
        else
        {
            SetAttackBaseInfo(map);
            ChangeMode(map);
        }
    }

    /// <summary>
    /// Rebuilds the scene only when m_cur_status has changed; otherwise it just keeps the new base
    /// info without touching the panel.
    /// </summary>
    public void view_refresh(Hashtable map)
    {
        int last_status = m_base_info.m_cur_status;     
        m_base_info = (DragonTrialBaseInfo)map["base_info"];
        if (last_status != m_base_info.m_cur_status)
        {
            SetAttackBaseInfo(map);
            ChangeMode(map);
        }
    }

    public void view_set_dragonshard_btn_active(Hashtable map)
    {
        SetGetDragonShardBtnStatus(true);
    }

    public void view_get_dragonshard_btn(Hashtable map)
    {
        SetGetDragonShardBtnStatus(false);
    }

    /// <summary>
    /// ReturnAllAnim(false) parks the monster clips but leaves the dragon objects and the running
    /// coroutines in place, then shows the lucky bag icon from the new base info.
    /// </summary>
    public void view_lucky_bag_appera(Hashtable map)
    {
        m_monster = (DragonTrialMonster)map["monster"];

        SetMonsterBaseInfo(map);

        SetAttackBaseInfo(map);

        ReturnAllAnim(false);

        m_ui_container["lucky_bag_root"]["lucky_bag_icon"].icon = m_base_info.m_lucky_bag_icon_name;
    }

    public void view_lucky_bag_collect_callback(Hashtable map)
    {
        SetAttackBaseInfo(map);

        ChangeMode(map);

        ReturnAllRewardAnimTrans();
    }

    public void view_get_dragonshard_btn_callback(Hashtable map)
    {
        SetAttackBaseInfo(map);
    }

    /// <summary>
    /// Places a reward slot at the given world position under top_right_root and fills it
    /// immediately, with no flight; the reward joins m_total_reward_list for the collect effect.
    /// </summary>
    public void view_lucky_bag_get_reward(Hashtable map)
    {
        Vector3 reward_pos = (Vector3)map["pos"];

        Transform cur_reward_item = GetRewardItem(reward_pos);

        Reward reward = (Reward)map["reward"];

        SetRewardDetail(reward, cur_reward_item);

        m_total_reward_list.Add(reward);

    }

    /// <summary>
    /// Shows the lucky bag when the monster already has one or has used up its attacks (for
    /// example, 10 of 10). Otherwise it hides the free flying icons and starts the monster's appear
    /// clip.
    /// </summary>
    public void InitMonsterRoot(Hashtable map)
    {
        m_monster = (DragonTrialMonster)map["monster"];

        SetMonsterBaseInfo(map);

        if (m_monster.m_has_lucky_bag || m_monster.m_cur_attack_times >= m_monster.m_total_attack_times)
        {
            m_ui_container["lucky_bag_root"].active = true;

            m_ui_container["lucky_bag_root"]["lucky_bag_icon"].icon = m_base_info.m_lucky_bag_icon_name ;
        }
        else
        {
            m_ui_container["lucky_bag_root"].active = false;
            for (int i = 0; i < m_top_reward_anim_need_trans.Count; ++i)
            {
                m_ui_container[m_top_reward_anim_need_trans[i]].active = false;
            }
            InitMonsterAnim();
        }
    }

    /// <summary>
    /// Both branches call ReturnAllAnim(true), which also stops the animation coroutines and parks
    /// the dragon, so InitDragonRoot is needed in each branch to put the fly loop back.
    /// </summary>
    public void ChangeMode(Hashtable map)
    {
        m_monster = (DragonTrialMonster)map["monster"];

        SetMonsterBaseInfo(map);

        if (m_monster.m_has_lucky_bag)
        {
            ReturnAllAnim(true);
            InitDragonRoot(map);
            m_ui_container["lucky_bag_root"].active = true;

            m_ui_container["lucky_bag_root"]["lucky_bag_icon"].icon = m_base_info.m_lucky_bag_icon_name;      
        }
        else
        {
            m_ui_container["lucky_bag_root"].active = false;
            ReturnAllAnim(true);  
            InitMonsterAnim();
            InitDragonRoot(map);
        }
    }

    /// <summary>
    /// Asset names are built as type-id-1-clip; for monster type 3 and id 12 this gives
    /// "3-12-1-appear-a1" and later the idle clip "3-12-1-a1".
    /// </summary>
    public void InitMonsterAnim()
    {
        string anim_name = m_monster.m_monster_type + "-" + m_monster.m_monster_id + "-" + 1 + "-" + "appear-a1";
        string main_anim_name = m_monster.m_monster_type + "-" + m_monster.m_monster_id + "-" + 1 +"-" +  "a1";
     
        // The prefab is loaded only when the pool has no entry under this name; the pool then
        // supplies the instance through Get.
        if (!m_obj_pool.Check(anim_name))
        {
            PrefabCtrl.LoadPrefab(m_ui_container["obj_pool_root"]["monster_main_root"].transform,
                m_ani_path + anim_name,
                (Callback<GameObject>)(
                        (obj) =>
                        {

                            m_temp = obj;

                            m_obj_pool.Add(obj);

                        }
                   ));
        }

        m_monster_anim_obj = null;

        m_monster_anim_obj = m_obj_pool.Get(anim_name).gameObject;

        m_monster_anim_obj.transform.parent = m_ui_container["monster_info_root"]["anim_root"].transform;

        m_monster_anim_obj.transform.localPosition = Vector3.zero;

        SetAnimDepth(m_monster_anim_obj.transform);

        // Started by name so MonsterHitted, ReturnAllAnim and view_close can stop it before it
        // swaps in the idle clip.
        StartCoroutine("DelayLoadMainAnimation", main_anim_name);

    }

    /// <summary>
    /// Waits one frame so the animators have started, then waits per animator: the current state
    /// length for one whose name contains "appear", a fixed 1.4s for "hit", and nothing for any
    /// other. It then parks the transient clip and places the idle clip.
    /// </summary>
    public IEnumerator DelayLoadMainAnimation(string main_asset_name)
    {
        // main_root is looked up before the first yield and reused after the waits.
        var main_root = m_ui_container["monster_info_root"]["main_root"].transform;

        yield return new WaitForEndOfFrame();

        List<Animator> anims = new List<Animator>();

        Util.GetAllWidget<Animator>(m_monster_anim_obj.transform, ref anims);

        while (anims.Count > 0)
        {
            if (anims[0].gameObject.name.Contains("appear"))
            {
                var info = anims[0].GetCurrentAnimatorStateInfo(0);
                yield return new WaitForSeconds(info.length);
            }
            else if (anims[0].gameObject.name.Contains("hit"))
            {
                yield return new WaitForSeconds(1.4f);
            }
            anims.RemoveAt(0);
        }

        m_obj_pool.Return(m_monster_anim_obj.transform);

        m_monster_anim_obj = null;

        if (!m_obj_pool.Check(main_asset_name))
        {
            PrefabCtrl.LoadPrefab(m_ui_container["obj_pool_root"]["monster_main_root"].transform,
                m_ani_path + main_asset_name,
                (Callback<GameObject>)(
                        (obj) =>
                        {

                            m_temp = obj;

                            m_obj_pool.Add(obj);

                        }
                   ));
        }

        m_monster_main_obj = m_obj_pool.Get(main_asset_name).gameObject;

        m_monster_main_obj.transform.parent = main_root;

        m_monster_main_obj.transform.localPosition = Vector3.zero;

        SetAnimDepth(m_monster_main_obj.transform);
    }

    /// <summary>
    /// Plays the monster's dead clip, sets the HP bar to zero partway through, then parks the clip
    /// and shows the lucky bag.
    /// </summary>
    public IEnumerator DelayLoadLuckyBag()
    {
        var main_root = m_ui_container["monster_info_root"]["main_root"].transform;
        ReturnAllAnim(false);

        yield return new WaitForEndOfFrame();

        string dead_asset_name = m_monster.m_monster_type + "-" + m_monster.m_monster_id + "-" + 1 + "-" + "dead-a1";

        if (!m_obj_pool.Check(dead_asset_name))
        {
            PrefabCtrl.LoadPrefab(m_ui_container["obj_pool_root"]["monster_dead_root"].transform,
                m_ani_path + dead_asset_name,
                (Callback<GameObject>)(
                        (obj) =>
                        {

                            m_temp = obj;

                            m_obj_pool.Add(obj);

                        }
                   ));
        }

        m_monster_anim_obj = m_obj_pool.Get(dead_asset_name).gameObject;

        m_monster_anim_obj.transform.parent = m_ui_container["monster_info_root"]["anim_root"].transform;

        m_monster_anim_obj.transform.localPosition = Vector3.zero;

        SetAnimDepth(m_monster_anim_obj.transform);

        List<Animator> anims = new List<Animator>();

        Util.GetAllWidget<Animator>(m_monster_anim_obj.transform, ref anims);

        while (anims.Count > 0)
        {


            // Each animator named with "dead" costs 0.2s, then the death sound, 0.3s, the HP bar
            // update and 1.5s, so 2.0s in all; animators with other names add no wait.
            if (anims[0].gameObject.name.Contains("dead"))
            {

                AnimatorStateInfo info = anims[0].GetCurrentAnimatorStateInfo(0);

                yield return new WaitForSeconds(0.2f);

                MusicManager.Play(Enum_Music.DragonTrail_StoneMonsterDead.ToString(), true, 1, false);

                yield return new WaitForSeconds(0.3f);


                float monster_hp = 0;

                // monster_hp is 0 here, so the label receives "0" and the slider empties.
                m_ui_container["monster_info_root"]["monster_hp_progress"]["desc"].text = DocmData.GetEscLabel(5, (monster_hp * 100).ToString());

                m_ui_container["monster_info_root"]["monster_hp_progress"].sliderValue = monster_hp;

                yield return new WaitForSeconds(1.5f);

            }
            anims.RemoveAt(0);
        }

        m_obj_pool.Return(m_monster_anim_obj.transform);

        m_monster_anim_obj = null;
        m_ui_container["lucky_bag_root"].active = true;

        m_ui_container["lucky_bag_root"]["lucky_bag_icon"].icon = m_base_info.m_lucky_bag_icon_name;
    }

    /// <summary>
    /// Pulses the shard button's TweenAlpha forward and back, each way lasting its duration. It
    /// ends when the window goes inactive or when SetGetDragonShardBtnStatus(false) stops it by
    /// name.
    /// </summary>
    public IEnumerator GetDragonShardBtnAnim()
    {
        while (true)
        {
            if (!m_ui_container[m_trans].active)
            {
                yield break;
            }
            var tween_alpha = m_ui_container["get_dragonshard_btn"].transform.GetComponent<TweenAlpha>();

            tween_alpha.Play(true);

            yield return new WaitForSeconds(tween_alpha.duration);

            tween_alpha.Play(false);

            yield return new WaitForSeconds(tween_alpha.duration);

        }
    }

    /// <summary>
    /// Takes the dragon fly loop from the pool (loading it once if absent) and places it under
    /// dragon_anim_root. DelayLoadDragonMainAnimation later reuses the same pooled asset.
    /// </summary>
    public void InitDragonRoot(Hashtable map)
    {
        GameObject main_obj = m_ui_container["dragon_info_root"]["dragon_base_info"]["dragon_anim_root"].gameObject;


        string asset_name = m_dragon_normal_anim_asset;
        if (!m_obj_pool.Check(asset_name))
        {
            PrefabCtrl.LoadPrefab(m_ui_container["obj_pool_root"]["dragon_main_root"].transform,
                m_ani_path + asset_name,
                (Callback<GameObject>)(
                        (obj) =>
                        {
                            m_obj_pool.Add(obj);

                        }
                   ));
        }

        m_dragon_main_obj = m_obj_pool.Get(asset_name).gameObject;

        m_dragon_main_obj.transform.parent = m_ui_container["dragon_info_root"]["dragon_base_info"]["dragon_anim_root"].transform;

        m_dragon_main_obj.transform.localPosition = Vector3.zero;

        SetAnimDepth(m_dragon_main_obj.transform);
    }


    long m_time_left;
    /// <summary>
    /// Counts down locally from end time minus game time. With an end time of 1000 and a game time
    /// of 940, m_time_left starts at 60; each tick subtracts one, and the 60th tick reaches 0 and
    /// broadcasts the close.
    /// </summary>
    public void SetDragonTrialBaseInfo(Hashtable map)
    {
        DragonTrialBaseInfo base_info = (DragonTrialBaseInfo)map["base_info"];

        m_time_left = base_info.m_dragon_trial_end_time - TimerManager.GameTime();

        m_ui_container["refresh_time_root"]["refresh_time_desc"].text = Util.SecToDHMS(m_time_left);

        // Cancelled first so that reopening does not stack a second one-second timer.
        CancelInvoke("set_time_desc");

        InvokeRepeating("set_time_desc", 1, 1);

    }


    /// <summary>
    /// Stops itself as soon as the window is inactive; otherwise it shows the remaining time or, at
    /// zero or below, stops and broadcasts DragonTrial close.
    /// </summary>
    void set_time_desc()
    {
        if (!m_ui_container[m_trans].active)
        {
            CancelInvoke("set_time_desc");
            return;
        }

        m_time_left--;

        if (m_time_left > 0)
        {
            m_ui_container["refresh_time_root"]["refresh_time_desc"].text = Util.SecToDHMS(m_time_left);
        }
        else
        {
            CancelInvoke("set_time_desc");

            MsgManager.Broadcast(MsgHelper.Action("DragonTrial", "action_close"), null);

        }
    }


    /// <summary>
    /// HP is the fraction of attacks left: with a total of 4 and a current count of 1 it is 0.75,
    /// so the label gets "75" and the slider 0.75. When is_attack is true the value is computed but
    /// not shown.
    /// </summary>
    public void SetMonsterBaseInfo(Hashtable map, bool is_attack=false)
    {
        float monster_hp = (float)(m_monster.m_total_attack_times - m_monster.m_cur_attack_times) / (float)m_monster.m_total_attack_times;

        if (!is_attack)
        {
            m_ui_container["monster_info_root"]["monster_hp_progress"]["desc"].text = DocmData.GetEscLabel(5, (monster_hp * 100).ToString());

            m_ui_container["monster_info_root"]["monster_hp_progress"].sliderValue = monster_hp;
        }
    }

    /// <summary>
    /// Stores the base info and switches the panel. The free-attack tab shows the free count,
    /// otherwise the cost tab shows the comma-formatted cost. Status 0 gives the normal tab and a
    /// green bar, any other status the violent tab and a red bar. The background icon is assigned
    /// only when it differs from the current one.
    /// </summary>
    public void SetAttackBaseInfo(Hashtable map)
    {

        m_base_info = (DragonTrialBaseInfo)map["base_info"];

        #region free_attack
        if (m_base_info.m_can_free_attack)
        {
            m_ui_container["dragon_trial_base_root"]["can_free_attack_status"].SetTab();
           
            m_ui_container["dragon_trial_base_root"]["can_free_attack_status"]["free_attack_desc"].text = DocmData.GetEscLabel(65088, m_base_info.m_can_free_attack_times.ToString());
        }
        else
        {
            m_ui_container["dragon_trial_base_root"]["cant_free_attack_status"].SetTab();
            
            m_ui_container["dragon_trial_base_root"]["cant_free_attack_status"]["attack_cost_desc"].text = Util.LongValueToCommaString(m_base_info.m_attack_cost);
        }
        #endregion

        #region violent_or_normal

        if (m_base_info.m_cur_status == 0)
        {
            m_ui_container["dragon_trial_base_root"]["violent_btn_status"]["violent_btn"].SetTab();

            m_ui_container["monster_info_root"]["monster_hp_progress"]["fg_sp"].sprite = "progressbar_green";

            if (m_ui_container["trial_bg"].icon != DataUtil.GetIconName(ICON_TYPE.ICON_BG, 29))
            {
                m_ui_container["trial_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_BG, 29);
            }
     
        }
        else
        {
            m_ui_container["monster_info_root"]["monster_hp_progress"]["fg_sp"].sprite = "progressbar_red";
            m_ui_container["dragon_trial_base_root"]["violent_btn_status"]["normal_btn"].SetTab();

            if (m_ui_container["trial_bg"].icon != DataUtil.GetIconName(ICON_TYPE.ICON_BG, 30))
            {
                m_ui_container["trial_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_BG, 30);
            }
        }
        #endregion

        #region dragon_own
        m_ui_container["dragon_trial_base_root"]["dragonshard_own_root"]["dragonshard_own_desc"].text = Util.LongValueToCommaString(m_base_info.m_dragonshard_own);
        #endregion

        // The get-shards button appears only when there is no free attack and the cost exceeds
        // what is owned; for example, a cost of 500 against 300 owned shows it.
        if (m_base_info.m_attack_cost <= m_base_info.m_dragonshard_own || m_base_info.m_can_free_attack)
        {
            SetGetDragonShardBtnStatus(false);

        }
        else
        {
            SetGetDragonShardBtnStatus(true);
        }


        // Restarted on every call, so only one once-per-second end check runs at a time.
        CancelInvoke("CheckDragonTrialNeedClose");

        InvokeRepeating("CheckDragonTrialNeedClose", 1.0f, 1.0f);

    }

    /// <summary>
    /// Compares the trial end time with game time each second and broadcasts DragonTrial close once
    /// the end is reached.
    /// </summary>
    public void CheckDragonTrialNeedClose()
    {
        if (!m_ui_container[m_trans].active)
        {
            CancelInvoke("CheckDragonTrialNeedClose");
        }

        if (m_base_info.m_dragon_trial_end_time <= TimerManager.GameTime())
        {
            CancelInvoke("CheckDragonTrialNeedClose");
            MsgManager.Broadcast(MsgHelper.Action("DragonTrial", "action_close"), null);
        }        


    }

    /// <summary>
    /// While game time is before m_next_free_time, it shows the label plus the remaining time; once
    /// that time is reached it broadcasts a DragonTrial refresh and cancels itself.
    /// </summary>
    public void RefreshNextFreeAttackTime()
    {

        if (!m_ui_container[m_trans].active)
        {
            CancelInvoke("RefreshNextFreeAttackTime");
        }

        long current_time = TimerManager.GameTime();

        if (current_time < m_base_info.m_next_free_time)
        {
            m_ui_container["dragon_trial_base_root"]["cant_free_attack_status"]["next_free_attack_time_desc"].text = DocmData.GetLabel(65021) + Util.SecToDHMS(m_base_info.m_next_free_time - TimerManager.GameTime());
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action("DragonTrial", "action_refresh"), null);
            CancelInvoke("RefreshNextFreeAttackTime");
        }
    }


    /// <summary>
    /// Every pooled animation placed by this view gets the same sortingOrder of 2.
    /// </summary>
    public void SetAnimDepth(Transform trans)
    {
        m_ui_container[trans].sortingOrder = 2;
    }

    /// <summary>
    /// Always parks the monster clips. With stop_coroutine set, it also parks the dragon objects
    /// and every child of dragon_attack_anim_root, and stops the three delayed-animation coroutines
    /// by name.
    /// </summary>
    public void ReturnAllAnim(bool stop_coroutine = false)
    {
        if (m_monster_main_obj != null)
        {
            m_obj_pool.Return(m_monster_main_obj.transform);
        }

        if (m_monster_anim_obj != null)
        {
            m_obj_pool.Return(m_monster_anim_obj.transform);
        }

        if (stop_coroutine)
        {
            if (m_dragon_main_obj != null)
            {
                m_obj_pool.Return(m_dragon_main_obj.transform);

                m_dragon_main_obj = null;
            }

            if (m_dragon_attack_obj != null)
            {
                m_obj_pool.Return(m_dragon_attack_obj.transform);

                m_dragon_attack_obj = null;
            }


            int attack_anim_count = m_ui_container["dragon_info_root"]["dragon_base_info"]["dragon_attack_anim_root"].transform.childCount;
            if (m_ui_container["dragon_info_root"]["dragon_base_info"]["dragon_attack_anim_root"].transform.childCount != 0)
            {
                // Walks the children from last to first, so that removals caused by Return do not
                // shift the indices still to be visited.
                for (int i = attack_anim_count - 1; i >= 0; --i)
                {
                    m_obj_pool.Return(m_ui_container["dragon_info_root"]["dragon_base_info"]["dragon_attack_anim_root"].transform.GetChild(i));
                }
            }


            StopCoroutine("DelayLoadLuckyBag");

            StopCoroutine("DelayLoadMainAnimation");

            StopCoroutine("DelayLoadDragonMainAnimation");
        }
    }


    /// <summary>
    /// Order per attack: the monster reacts, the dragon attacks, then a reward flies. On the final
    /// attack (current count equal to total) no reward flies, and DelayLoadLuckyBag takes over
    /// instead.
    /// </summary>
    public void SetDragonAttackDetail(Hashtable map)
    {
        MonsterHitted(map);

        Reward cur_reward = (Reward)map["cur_reward"];

        DragonAttack(map);

        if (m_monster.m_cur_attack_times != m_monster.m_total_attack_times)
        {
            StartCoroutine("GetReward", cur_reward);
        }
    }

    /// <summary>
    /// Parks whatever monster clips are out and stops a pending DelayLoadMainAnimation, so that an
    /// earlier idle swap cannot fire during this hit. While attacks remain it shows the hit clip
    /// and queues the idle clip; otherwise it runs the dead and lucky-bag sequence.
    /// </summary>
    public void MonsterHitted(Hashtable map)
    {
        string anim_name = m_monster.m_monster_type + "-" + m_monster.m_monster_id + "-" + 1 + "-" + "hit-a1";
        string main_anim_name = m_monster.m_monster_type + "-" + m_monster.m_monster_id + "-" + 1 + "-" + "a1";

        if (m_monster_main_obj != null)
        {
            m_obj_pool.Return(m_monster_main_obj.transform);

            m_monster_main_obj = null;
        }

        if (m_monster_anim_obj != null)
        {
            m_obj_pool.Return(m_monster_anim_obj.transform);

            StopCoroutine("DelayLoadMainAnimation");

            m_monster_anim_obj = null;
        }

        if (m_monster.m_cur_attack_times < m_monster.m_total_attack_times)
        {

            if (!m_obj_pool.Check(anim_name))
            {
                PrefabCtrl.LoadPrefab(m_ui_container["obj_pool_root"]["monster_hit_root"].transform,
                    m_ani_path + anim_name,
                    (Callback<GameObject>)(
                            (obj) =>
                            {

                                m_temp = obj;

                                m_obj_pool.Add(obj);

                            }
                       ));
            }

            m_monster_anim_obj = m_obj_pool.Get(anim_name).gameObject;

            m_monster_anim_obj.transform.parent = m_ui_container["monster_info_root"]["anim_root"].transform;

            m_monster_anim_obj.transform.localPosition = Vector3.zero;

            SetAnimDepth(m_monster_anim_obj.transform);
        }
        
        if (m_monster.m_cur_attack_times < m_monster.m_total_attack_times)
        {
            StartCoroutine("DelayLoadMainAnimation", main_anim_name);
        }
        else
        {
            StartCoroutine("DelayLoadLuckyBag");
        }
       
    }

    /// <summary>
    /// Swaps the dragon fly loop for the attack body and plays the attack sound. It then places the
    /// effect chosen by status (0 gives normal, otherwise heavy), either inside the load callback
    /// the first time or immediately from the pool; both paths start DelayLoadDragonMainAnimation.
    /// </summary>
    public void DragonAttack(Hashtable map)
    {
        if (m_dragon_main_obj != null)
        {
            m_obj_pool.Return(m_dragon_main_obj.transform);

            m_dragon_main_obj = null;
        }
        string asset_name = m_dragon_attack_anim_asset;

        if (m_dragon_attack_obj != null)
        {
            m_obj_pool.Return(m_dragon_attack_obj.transform);

            m_dragon_attack_obj = null;

            // Stopping the pending restore keeps an earlier attack's coroutine from parking the
            // attack objects placed below.
            StopCoroutine("DelayLoadDragonMainAnimation");

        }

        string music_name = m_monster.m_cur_attack_times >= m_monster.m_total_attack_times ? Enum_Music.DragonTrail_Attack.ToString() : Enum_Music.DragonTrail_Attack.ToString();


        if (!m_obj_pool.Check(asset_name))
        {
            PrefabCtrl.LoadPrefab(m_ui_container["obj_pool_root"]["dragon_attack_root"].transform,
                m_ani_path + asset_name,
                (Callback<GameObject>)(
                        (obj) =>
                        {

                            m_obj_pool.Add(obj);

                        }
                   ));
        }

        m_dragon_attack_obj = m_obj_pool.Get(asset_name).gameObject;

        m_dragon_attack_obj.transform.parent = m_ui_container["dragon_info_root"]["dragon_attack_root"].transform;

        m_dragon_attack_obj.transform.localPosition = Vector3.zero;

        SetAnimDepth(m_dragon_attack_obj.transform);

        MusicManager.Play(music_name, true, 1, false);



        string attack_anim = m_base_info.m_cur_status == 0 ? m_dragon_normal_attack_anim : m_dragon_violent_attack_anim;
        string attack_anim_path = m_attack_anim_split + attack_anim;

        if (!m_obj_pool.Check(attack_anim))
        {
            PrefabCtrl.LoadPrefab(m_ui_container["obj_pool_root"]["dragon_fire_root"].transform,
                attack_anim_path,
                (Callback<GameObject>)(
                        (obj) =>
                        {

                            m_obj_pool.Add(obj);

                            m_dragon_attack_special_obj = (m_obj_pool.Get(attack_anim)).gameObject;

                            m_dragon_attack_special_obj.transform.parent = m_ui_container["dragon_info_root"]["dragon_attack_anim_root"].transform;

                            m_dragon_attack_special_obj.transform.localPosition = Vector3.zero;

                            SetAnimDepth(m_dragon_attack_special_obj.transform);

                            StartCoroutine("DelayLoadDragonMainAnimation");
                        }
                   ));
        }
        else
        {
            m_dragon_attack_special_obj = (m_obj_pool.Get(attack_anim)).gameObject;

            m_dragon_attack_special_obj.transform.parent = m_ui_container["dragon_info_root"]["dragon_attack_anim_root"].transform;

            m_dragon_attack_special_obj.transform.localPosition = Vector3.zero;

            SetAnimDepth(m_dragon_attack_special_obj.transform);

            StartCoroutine("DelayLoadDragonMainAnimation");
        }

    }

    /// <summary>
    /// Waits one frame, then 1.4s per Animator found in the attack body (two animators give 2.8s).
    /// It then parks the body and the effect and puts the fly loop back under dragon_anim_root.
    /// </summary>
    public IEnumerator DelayLoadDragonMainAnimation()
    {
        yield return new WaitForEndOfFrame();

        List<Animator> anims = new List<Animator>();

        Util.GetAllWidget<Animator>(m_dragon_attack_obj.transform, ref anims);

        while (anims.Count > 0)
        {
            yield return new WaitForSeconds(1.4f);
            anims.RemoveAt(0);
        }

        if (m_dragon_attack_obj != null)
        {
            m_obj_pool.Return(m_dragon_attack_obj.transform);

            m_dragon_attack_obj = null;
        }

        if (m_dragon_attack_special_obj != null)
        {
            m_obj_pool.Return(m_dragon_attack_special_obj.transform);

            m_dragon_attack_special_obj = null;
        }

        m_dragon_main_obj = m_obj_pool.Get(m_dragon_normal_anim_asset).gameObject;

        m_dragon_main_obj.transform.parent = m_ui_container["dragon_info_root"]["dragon_base_info"]["dragon_anim_root"].transform;

        m_dragon_main_obj.transform.localPosition = Vector3.zero;

        SetAnimDepth(m_dragon_main_obj.transform);
    }


    /// <summary>
    /// Takes an id and reads the HP before the first wait, so the bar shows this attack's value
    /// even if another attack arrives meanwhile. It updates the bar after 0.5s, waits 0.2s, then
    /// flies an icon into a new random slot and fills the slot on arrival. With two quick attacks
    /// the queue holds two ids; the first to finish leaves one, and only the second sets
    /// m_can_close_window back to true.
    /// </summary>
    public IEnumerator GetReward(Reward reward)
    {
        int cur_operate_index = m_attack_times;
        m_attack_times++;
        m_attack_operate_queue.Add(cur_operate_index);
        Reward cur_reward = reward;
        float monster_hp = (float)(m_monster.m_total_attack_times - m_monster.m_cur_attack_times) / (float)m_monster.m_total_attack_times;
        int cur_list_count = m_monster.m_reward_list.Count;
        yield return new WaitForSeconds(0.5f);

        m_ui_container["monster_info_root"]["monster_hp_progress"]["desc"].text = DocmData.GetEscLabel(5, (monster_hp * 100).ToString());

        m_ui_container["monster_info_root"]["monster_hp_progress"].sliderValue = monster_hp;

        yield return new WaitForSeconds(0.2f);

        m_can_close_window = false;

        var cur_anim_trans = GetAnimTrans();

        SetTopRewardValue(cur_anim_trans, cur_reward);

        var end_point = GetRandomRewardItem();

        m_total_reward_list.Add(cur_reward);

        Vector3[] cur_path = GetTopRewardAnimPath(end_point);

        // DOTween moves the icon through the three waypoints on a Catmull-Rom curve over 0.8s,
        // while it scales to 2x within the first 0.4s.
        cur_anim_trans.DOPath(cur_path, m_top_reward_drop_time, PathType.CatmullRom);

        cur_anim_trans.DOScale(m_top_reward_scale, m_top_reward_scale_time);

        yield return new WaitForSeconds(m_top_reward_drop_time);

        SetRewardDetail(cur_reward, end_point);

        // Returning the icon resets it to scale 1 at the start point and puts it back on the free
        // list.
        ReturnTopRewardAnimTrans(cur_anim_trans);

        m_attack_operate_queue.RemoveAt(0);

        if (m_attack_operate_queue.Count == 0)
        {
            m_can_close_window = true;
        }

    }

    public void InitAnimReward(Reward reward)
    {
        m_reward_anim_start_trans.position = m_reward_anim_start_pos;

        m_ui_container[m_reward_anim_start_trans].icon = reward.m_icon_name;

        m_ui_container[m_reward_anim_start_trans].active = true;
    }

    public void SetTopRewardValue(Transform trans, Reward cur_reward)
    {
        m_ui_container[trans].active = true;

        m_ui_container[trans].icon = cur_reward.m_icon_name;
    }

    /// <summary>
    /// Activates the slot, names it from the running count plus REWARD_ITEM_NAME, sets the icon and
    /// amount depths to that count so newer rewards draw on top, fills the icon through RewardUtil
    /// and shows the amount as "*" plus the number.
    /// </summary>
    public void SetRewardDetail(Reward reward, Transform cur_trans)
    {
        m_ui_container[cur_trans].active = true;

        cur_trans.name = Util.AddParam(m_reward_total_num) + REWARD_ITEM_NAME;

        m_ui_container[cur_trans]["reward_icon"].depth = m_reward_total_num;
        RewardUtil.SetReward(m_ui_container[cur_trans]["reward_icon"].transform, reward, show_dialog: true);

        m_ui_container[cur_trans]["reward_num"].depth = m_reward_total_num;
        m_ui_container[cur_trans]["reward_num"].text = "*" + reward.m_num;

        m_ui_container[cur_trans]["reward_icon"].clickable = false;//不可点
    }

    /// <summary>
    /// Reuses the front of the free list when it has one. Otherwise it clones the original icon
    /// under the start root at the start point with scale 1 and records the clone in
    /// m_top_reward_total_trans, so later resets cover it too.
    /// </summary>
    public Transform GetAnimTrans()
    {
        if (m_top_reward_anim_need_trans.Count == 0)
        {
            Transform new_obj = UnityEngine.Object.Instantiate(m_reward_anim_start_trans.gameObject).transform;

            new_obj.parent = m_reward_anim_start_root;

            new_obj.position = m_reward_anim_start_pos;

            new_obj.localScale = Vector3.one;

            m_top_reward_total_trans.Add(new_obj);

            return new_obj;
        }

        Transform cur_trans = m_top_reward_anim_need_trans[0];

        cur_trans.position = m_reward_anim_start_pos;

        m_top_reward_anim_need_trans.RemoveAt(0);

        return cur_trans;
    }

    public void ReturnTopRewardAnimTrans(Transform trans)
    {
        m_ui_container[trans].active = false;

        trans.position = m_reward_anim_start_pos;

        trans.localScale = Vector3.one;

        m_top_reward_anim_need_trans.Add(trans);
    }

    /// <summary>
    /// Hides and resets every icon ever used, then rebuilds the free list from the full list;
    /// clearing first keeps any icon from appearing twice.
    /// </summary>
    public void ReturnAllRewardAnimTrans()
    {
        for (int i = 0; i < m_top_reward_total_trans.Count; ++i)
        {
            m_ui_container[m_top_reward_total_trans[i]].active = false;

            m_top_reward_total_trans[i].position = m_reward_anim_start_pos;

            m_top_reward_total_trans[i].localScale = Vector3.one;
        }

        m_top_reward_anim_need_trans.Clear();

        m_top_reward_anim_need_trans.AddRange(m_top_reward_total_trans);
    }

    /// <summary>
    /// Destroys the slots immediately, from last to first, and empties the list; m_reward_total_num
    /// is reset separately in view_open.
    /// </summary>
    public void ReturnAllRewardTrans()
    {
        for (int i = m_reward_need_trans.Count - 1; i >= 0; --i)
        {
            UnityEngine.Object.DestroyImmediate(m_reward_need_trans[i].gameObject);
        }
        m_reward_need_trans.Clear();
    }

    public void ReInitObjInstantList()
    {
    }

    /// <summary>
    /// Bumps the counter and clones a new inactive slot, up to REWARD_MAX. The 61st call instead
    /// takes the oldest slot, moves it to the end of the list, and re-places it at pos under
    /// top_right_root.
    /// </summary>
    public Transform GetRewardItem(Vector3 pos)
    {
        m_reward_total_num++;
        if (m_reward_total_num > REWARD_MAX)
        {
            Transform ret_trans = m_reward_need_trans[0];

            m_reward_need_trans.RemoveAt(0);

            m_reward_need_trans.Add(ret_trans);

            ret_trans.parent = m_ui_container["reward_root"]["top_right_root"].transform;
            ret_trans.position = pos;

            ret_trans.localScale = Vector3.one;

            m_ui_container[ret_trans].active = false;

            return ret_trans;
        }
        else
        {
            Transform cur_trans = GameObject.Instantiate(m_reward_item_trans.gameObject).transform;

            m_reward_need_trans.Add(cur_trans);

            cur_trans.parent = m_ui_container["reward_root"]["top_right_root"].transform;
            cur_trans.position = pos;

            cur_trans.localScale = Vector3.one;

            m_ui_container[cur_trans].active = false;

            return cur_trans;
        }
    }

    /// <summary>
    /// Same allocation rule as GetRewardItem, but the slot is placed at a random point in one of
    /// the two reward regions.
    /// </summary>
    public Transform GetRandomRewardItem()
    {
        m_reward_total_num++;
        if (m_reward_total_num > REWARD_MAX)
        {
            Transform ret_trans = m_reward_need_trans[0];

            m_reward_need_trans.RemoveAt(0);

            m_reward_need_trans.Add(ret_trans);

            RandomAssignRewardItem(ret_trans);

            m_ui_container[ret_trans].active = false;

            return ret_trans;
        }
        else
        {
            Transform cur_trans = GameObject.Instantiate(m_reward_item_trans.gameObject).transform;

            m_reward_need_trans.Add(cur_trans);

            RandomAssignRewardItem(cur_trans);

            m_ui_container[cur_trans].active = false;

            return cur_trans;
        }
    }

    /// <summary>
    /// Picks a region on a coin flip: a value above 0.5 gives top_right_root, otherwise
    /// bottom_left_root. Each axis is scaled by its own random value from the region's bottom-left
    /// corner. With corners (0,0) and (200,100) and draws of 0.5 and 0.25, the slot lands at
    /// (100,25) with z set to 0.
    /// </summary>
    public void RandomAssignRewardItem(Transform cur_item)
    {
        float random_value = UnityEngine.Random.value;

        if (random_value > 0.5)
        {
            cur_item.parent = m_ui_container["reward_root"]["top_right_root"].transform;

            Vector3 tmp_pos = m_top_right_at_top - m_bottom_left_at_top;

            tmp_pos = new Vector3(tmp_pos.x * UnityEngine.Random.value, tmp_pos.y * UnityEngine.Random.value) + m_bottom_left_at_top;

            cur_item.localPosition = tmp_pos;

            cur_item.localScale = Vector3.one;

            m_ui_container[cur_item].depth = m_reward_total_num;
        }
        else
        {
            cur_item.parent = m_ui_container["reward_root"]["bottom_left_root"].transform;

            Vector3 tmp_pos = m_top_right_at_bottom - m_bottom_left_at_bottom;

            tmp_pos = new Vector3(tmp_pos.x * UnityEngine.Random.value, tmp_pos.y * UnityEngine.Random.value) + m_bottom_left_at_bottom;

            cur_item.localPosition = tmp_pos;

            cur_item.localScale = Vector3.one;

            m_ui_container[cur_item].depth = m_reward_total_num;
        }
    }

    /// <summary>
    /// Builds three world-space waypoints: one third and two thirds of the horizontal distance from
    /// the start, both at the height of the region's "top" marker, then the slot itself. A start of
    /// (0,0), a slot at x=90 and a top at y=30 give (30,30), (60,30) and the slot's position.
    /// </summary>
    public Vector3[] GetTopRewardAnimPath(Transform cur_trans)
    {
        List<Vector3> ret_pos = new List<Vector3>();

        Transform top_pos = m_ui_container[cur_trans.parent]["top"].transform;

        float x_distance;

        float y_distance;

        Vector3 first_pos;

        Vector3 end_pos;

        Vector3 third_pos;

        x_distance = cur_trans.position.x - m_reward_anim_start_pos.x;

        y_distance = top_pos.position.y  - m_reward_anim_start_pos.y;

        first_pos = m_reward_anim_start_pos + new Vector3(x_distance / 3.0f, y_distance );

        end_pos = m_reward_anim_start_pos + new Vector3((x_distance / 3.0f) * 2.0f, y_distance );

        third_pos = cur_trans.position;

        ret_pos.Add(first_pos);

        ret_pos.Add(end_pos);

        ret_pos.Add(third_pos);

        return ret_pos.ToArray();

    }

    /// <summary>
    /// Shows or hides the shard button's root and starts or stops the pulse. Alpha is reset to 1
    /// afterwards, so a pulse stopped mid-fade does not leave the button dim.
    /// </summary>
    public void SetGetDragonShardBtnStatus(bool status=false)
    {
        m_ui_container["get_dragonshard_root"].active = status;

        if (status)
        {
            StartCoroutine("GetDragonShardBtnAnim");
        }
        else
        {
            StopCoroutine("GetDragonShardBtnAnim");
        }

        m_ui_container["get_dragonshard_btn"].alpha = 1;
    }

    /// <summary>
    /// Sends at most 30 rewards. Each entry of m_total_reward_list is paired with the UI-camera
    /// screen position of the slot at the same index, and both lists go into the collect effect
    /// broadcast.
    /// </summary>
    private void PlayCollectEffect()
    {
        Hashtable window_param = new Hashtable();

        List<Reward> reward_list = new List<Reward>();

        int reward_num = Mathf.Min(30,m_reward_need_trans.Count);

        for(int i = 0; i < reward_num; i++)
        {
            reward_list.Add(m_total_reward_list[i]);
        }

        List<Vector3> screen_pos_list = new List<Vector3>();

        for (int i = 0; i < reward_num; i++)
        {
            var trans = m_reward_need_trans[i];

            var screen_pos = UICameraManeger.GetInstance().GetUICamera().WorldToScreenPoint(trans.position);

            screen_pos_list.Add(screen_pos);
        }

        CollectEffectParam tmp_param = EffectModel.GetSimpleCollectParam(screen_pos_list, reward_list, null, Vector3.zero, false, true);

        window_param.Add("collect_effect_parma", tmp_param);

        MsgManager.Broadcast(MsgHelper.Action("Effect", "action_collect_reward_list_effect"), window_param);
    }

    /// <summary>
    /// Updates only the owned-shard count and the get-shards button, using the same affordability
    /// rule as SetAttackBaseInfo, without touching the tabs, background or timers.
    /// </summary>
    private void view_refresh_dragon_shard_num(Hashtable map)
    {
        m_base_info = (DragonTrialBaseInfo)map["base_info"];
        m_ui_container["dragon_trial_base_root"]["dragonshard_own_root"]["dragonshard_own_desc"].text = Util.LongValueToCommaString(m_base_info.m_dragonshard_own);
        if (m_base_info.m_attack_cost <= m_base_info.m_dragonshard_own || m_base_info.m_can_free_attack)
        {
            SetGetDragonShardBtnStatus(false);

        }
        else
        {
            SetGetDragonShardBtnStatus(true);
        }
    }
}
