/*
 * Reads the dragon trial state from the JSON returned by UserData.GetDragonTrial and turns it into
 * view data: the daily gift, shard count, small and big lucky bag rewards, monster progress and
 * the trial's open window. Each getter rereads the JSON, so its values follow whatever user data
 * currently holds. Init attaches a DragonTrialHelper to the manager object and starts its polling
 * coroutine. That coroutine uses GetDragonTrialStatus, GetDragonTrialMonsterInfo and
 * CurrentAttackTimes to decide when to send the request built by RequestAttackMonster. The Request
 * methods only build MdNetParam objects with an action name and keyed values; sending them is up
 * to the caller.
 */
using System;
using System.Collections.Generic;

public class DragonTrialModel {

    private static DragonTrialHelper m_dragon_trial_helper;
    public DragonTrialModel ()
    {

    }

    public static void Init()
    {
        // The helper component has to exist before StartCheckDataSync, which starts the coroutine
        // on it.
        m_dragon_trial_helper = Manager.GetManagerObj().AddComponent<DragonTrialHelper>();
        StartCheckDataSync();
    }

    public static void StartCheckDataSync()
    {
        // Started by method name, so the string must match the coroutine method in
        // DragonTrialHelper.
        m_dragon_trial_helper.StartCoroutine("CheckLocalDataSync");
    }

    /// <summary>
    /// 获取每日固定奖励
    /// </summary>
    /// <returns>The regular gift data.</returns>
    public static RegularGiftData GetRegularGiftData()
    {
        RegularGiftData t_gift_data = new RegularGiftData();

        JSONObject t_trial_dragon_json = UserData.GetDragonTrial();

        // With no valid JSON, the gift data keeps its default values.
        if (JSONObject.IsValid(t_trial_dragon_json))
        {
            if (t_trial_dragon_json.HasField("trial_gift"))
            {
                JSONObject t_trial_gift_json = t_trial_dragon_json["trial_gift"];
                t_gift_data.m_vanish_time = t_trial_gift_json["end_time"].l;

                t_gift_data.m_reward = DataUtil.ParseReward(t_trial_gift_json["reward"]);
                // True only when has_gift equals 1.
                t_gift_data.m_have_regular_gift = t_trial_gift_json["has_gift"].n1 == 1;
                t_gift_data.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING,IconReference.DRAGON_GIFT_FREE);
            }
            else
            {
                t_gift_data.m_have_regular_gift = false;
            }

        }
        return t_gift_data;
    }

    /// <summary>
    /// 获取龙神元素拥有数量
    /// </summary>
    /// <returns>The dragon shard own number.</returns>
    public static Int64 GetDragonShardOwnNum()
    {
        JSONObject t_trial_dragon_json = UserData.GetDragonTrial();

        if (JSONObject.IsValid(t_trial_dragon_json))
        {
            if(t_trial_dragon_json.HasField("dragon_shard"))
            {
                // Returns 0 when the JSON or the dragon_shard field is missing.
                return t_trial_dragon_json["dragon_shard"].l;
            }
        }
        return 0;
    }


    #region 小福袋&大福袋
    /// <summary>
    /// 获取小福袋奖励
    /// </summary>
    /// <returns>The small lucky bag reward list.</returns>
    public static List<Reward> GetSmallLuckyBagRewardList()
    {
        List<Reward> lucky_bage_reward_list = new List<Reward>();
        JSONObject t_trial_dragon_json = UserData.GetDragonTrial();

        if (JSONObject.IsValid(t_trial_dragon_json))
        {
            if (t_trial_dragon_json.HasField("lucky_bag"))
            {
                // Reads lucky_bag.normal.reward; the rage rewards are read by
                // GetLuckyBagAllReward.
                JSONObject t_lucky_bag_json = t_trial_dragon_json["lucky_bag"]["normal"]["reward"];

                for (int i = 0,length = t_lucky_bag_json.list_count; i < length; i++)
                {
                    Reward t_reward = DataUtil.ParseReward(t_lucky_bag_json[i]);
                    lucky_bage_reward_list.Add(t_reward);
                }
            }
        }
        return lucky_bage_reward_list;
    }
    /// <summary>
    /// 获取大福袋行动所需信息
    /// </summary>
    /// <returns>The big lucky bag need data.</returns>
    public static BigLuckyBagNeedData GetBigLuckyBagNeedData()
    {
        BigLuckyBagNeedData result;
        result = new BigLuckyBagNeedData();
        result.m_collected_dic = new Dictionary<int, Reward>();

        result.m_cur_times = GetLuckyBagOpentime();
        result.m_all_reward_list = GetLuckyBagAllReward();

        for (int i = 0; i < result.m_all_reward_list.Count; i++) {
            if(result.m_all_reward_list[i].m_type == (int)REWARD_TYPE.LUCKY_MONEY_BAG_GEM)
            {
                // Counts up to and including the first gem reward; for example, a gem at index 4
                // gives 5. Without any gem reward, the default value stays.
                result.m_can_collect_times = (i + 1);
                break;
            }
        }

        // Uses the actual reward count rather than the fixed GetBigLuckyBagTotalNum.
        result.m_bag_num = result.m_all_reward_list.Count;
        result.m_end = false;

        return result;
    }

    /// <summary>
    /// 获取大福袋总奖励数量
    /// </summary>
    /// <returns>The lucky bag all reward.</returns>
    public static List<Reward> GetLuckyBagAllReward()
    {
        List<Reward> t_all_reward_list = new List<Reward>();
        JSONObject t_trial_dragon_json = UserData.GetDragonTrial();

        if (JSONObject.IsValid(t_trial_dragon_json))
        {
            if (t_trial_dragon_json.HasField("lucky_bag"))
            {
                JSONObject t_lucky_bag_json = t_trial_dragon_json["lucky_bag"]["rage"];

                for(int i = 0, length = t_lucky_bag_json["reward"].list_count; i < length; i++)
                {
                    t_all_reward_list.Add(DataUtil.ParseReward(t_lucky_bag_json["reward"][i]));
                }
            }
        }


        return t_all_reward_list;
    }
    /// <summary>
    /// 大福袋开启次数
    /// </summary>
    /// <returns>The lucky bag opentime.</returns>
    public static int GetLuckyBagOpentime()
    {
        JSONObject t_trial_dragon_json = UserData.GetDragonTrial();

        // Returns 0 when there is no lucky_bag field.
        if (t_trial_dragon_json.HasField("lucky_bag"))
        {
			return t_trial_dragon_json["lucky_bag"]["rage"]["time"].n1;
		}

        return 0;
   
    }
    #endregion

    /// <summary>
    /// 获取喝龙神元素道具件数
    /// </summary>
    /// <returns>The dragon shard add item.</returns>
    public static List<Item> GetDragonShardAddItem()
    {
        return ItemModel.GetItemsByFunction(ITEM_FUNCTION.DRAGON_SEED_ITEM, true, true);
    }

    /// <summary>
    /// 获取大福袋奖励数量
    /// </summary>
    /// <returns>The total number.</returns>
    public static int GetBigLuckyBagTotalNum()
    {
        // Fixed value that does not depend on the server data.
        return 25;
    }

   
    /// <summary>
    /// 获取当前活动状态
    /// </summary>
    /// <returns>The dragon trial status.</returns>
    public static int GetDragonTrialStatus()
    {
        JSONObject t_trial_dragon_json = UserData.GetDragonTrial();

        if (JSONObject.IsValid(t_trial_dragon_json) )
        {
            if(t_trial_dragon_json.HasField("monster"))
            {
                JSONObject t_monster_json = t_trial_dragon_json["monster"];
                // The caller compares this with DRAGON_STATUS values; -1 below means there is no
                // monster data.
                return t_monster_json["rage_mode"].n1;
            }
        }
        return -1;
    }
    //获取龙神动作列表
    public static List<string> GetMonsterAnimNameList(DragonTrialMonster m_monster)
    {
        List<string> anim_name_list = new List<string>();

        string dragon_anim = "Dragon01-fly";
        string dragon_attack_anim = "Dragon01-Attack03";
        string anim_pre = "animation/";
        string dragon_attack = "dragon_attack_effect_normal";
        string dragon_attack_effect = "dragon_attack_effect_heavy";


        string prefab_prefix = "prefab/scene/WorldMap/Animation/";
        anim_name_list.Add(prefab_prefix + dragon_anim);
        // Monster prefabs are named type-id-1 plus a suffix; with the fixed type 3 and id 20000
        // this gives 3-20000-1-appear-a1 under the prefab prefix.
        anim_name_list.Add(prefab_prefix + m_monster.m_monster_type + "-" + m_monster.m_monster_id + "-1" + "-appear-a1");
        anim_name_list.Add(prefab_prefix + m_monster.m_monster_type + "-" + m_monster.m_monster_id + "-1" + "-a1");
        anim_name_list.Add(prefab_prefix + m_monster.m_monster_type + "-" + m_monster.m_monster_id + "-1" + "-dead-a1");
        anim_name_list.Add(prefab_prefix + m_monster.m_monster_type + "-" + m_monster.m_monster_id + "-1" + "-hit-a1");

        anim_name_list.Add(prefab_prefix + dragon_attack_anim);


        anim_name_list.Add(anim_pre + dragon_attack);
        anim_name_list.Add(anim_pre + dragon_attack_effect);

        for (int i = 0; i < anim_name_list.Count; i++)
        {
            // Slashes become % and .assetbundle is appended; for example,
            // animation/dragon_attack_effect_normal becomes
            // animation%dragon_attack_effect_normal.assetbundle.
            anim_name_list[i] = anim_name_list[i].Replace("/", "%") + ".assetbundle";
        }

        return anim_name_list;
    }

    /// <summary>
    /// 获取龙神进度相关数据
    /// </summary>
    /// <returns>The dragon trial info.</returns>
    public static DragonTrialMonster GetDragonTrialMonsterInfo()
    {
        DragonTrialMonster result;
        result = new DragonTrialMonster();

        JSONObject t_trial_dragon_json = UserData.GetDragonTrial();
        if (JSONObject.IsValid(t_trial_dragon_json) )
        {
            if (t_trial_dragon_json.HasField("monster"))
            {
                JSONObject t_monster_json = t_trial_dragon_json["monster"];
                // Type and id are fixed here and are not read from the JSON.
                result.m_monster_type = 3;
                result.m_monster_id = 20000;
                // Picks the normal or rage sub-object by rage_mode; the total attack count is the
                // number of rewards in that sub-object.
                if(t_monster_json["rage_mode"].n1 == (int)DRAGON_STATUS.STATUS_NORMAL)
                {
                    result.m_cur_attack_times = t_monster_json["normal"]["atk_time"].n1;
                    List<Reward> t_reward_list = new List<Reward>();
                    for (int i = 0; i < t_monster_json["normal"]["reward"].list_count; i++)
                    {
                        t_reward_list.Add(DataUtil.ParseReward(t_monster_json["normal"]["reward"][i]));
                    }
                    result.m_total_reward_list = t_reward_list;
                    result.m_total_attack_times = t_reward_list.Count;

                }
                else
                {
                    result.m_cur_attack_times = t_monster_json["rage"]["atk_time"].n1;
                    List<Reward> t_reward_list = new List<Reward>();
                    for (int i = 0; i < t_monster_json["rage"]["reward"].list_count; i++)
                    {
                        t_reward_list.Add(DataUtil.ParseReward(t_monster_json["rage"]["reward"][i]));
                    }
                    result.m_total_reward_list = t_reward_list;
                    result.m_total_attack_times = t_reward_list.Count;
                }

                // A lucky bag becomes available once every attack has been made; for example, 5
                // rewards with atk_time 5 set it to true.
                if (result.m_cur_attack_times >= result.m_total_attack_times)
                {
                    result.m_has_lucky_bag = true;
                }
                else
                {
                    result.m_has_lucky_bag = false;
                }
             
            }
        }


        return result;
    }

    /// <summary>
    /// 龙神试炼基础信息
    /// </summary>
    /// <returns>The dragon trial base info.</returns>
    public static DragonTrialBaseInfo GetDragonTrialBaseInfo()
    {

        DragonTrialBaseInfo result;
        result = new DragonTrialBaseInfo();

        JSONObject t_trial_dragon_json = UserData.GetDragonTrial();
        if (JSONObject.IsValid(t_trial_dragon_json) )
        {
            if (t_trial_dragon_json.HasField("monster"))
            {
                JSONObject t_monster_json = t_trial_dragon_json["monster"];
                result.m_cur_status  = t_monster_json["rage_mode"].n1;
                result.m_dragonshard_own = GetDragonShardOwnNum();
    
				// The attack cost depends on whether the status is normal or rage.
				result.m_attack_cost = GetAttackCostByStatus(result.m_cur_status);
    

				result.m_next_free_time =  -1;
                int t_items = ItemModel.GetItemOwn((int)ITEM_ID.DRAGON_ATTACK_ONCE_FREE);
        
                result.m_can_free_attack_times = t_items;
                // Free attacks come only from DRAGON_ATTACK_ONCE_FREE items.
                if (result.m_can_free_attack_times > 0)
                {
                    result.m_can_free_attack = true;
                }
                else
                {
                    result.m_can_free_attack = false;
                }

                if (result.m_cur_status == (int)DRAGON_STATUS.STATUS_NORMAL)
                {
                    result.m_lucky_bag_icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, IconReference.DRAGON_GIFT_NORMAL);
                }
                else
                {
                    result.m_lucky_bag_icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, IconReference.DRAGON_GIFT_VIOLENT);
                }

                result.m_has_rage_mode = t_monster_json["rage_open"].n1 == 1 ? true : false;
            }


            // The open window is read whenever the JSON is valid, even without monster data.
            result.m_is_dragon_trial_open = t_trial_dragon_json["open"]["open_flag"].n1 == (int)DRAGON_TRIAL_STATUS.DRAGON_TIRAL_OPEN ? true : false;
            result.m_dragon_trial_status = t_trial_dragon_json["open"]["open_flag"].n1;
            result.m_dragon_trial_open_time = t_trial_dragon_json["open"]["btime"].l;
            result.m_dragon_trial_end_time = t_trial_dragon_json["open"]["etime"].l;

            result.m_player_has_dragon = DragonModel.IsSelfDragonUnlock();

        }

        return result;
    }
    

    /// <summary>
    /// 龙神活动刷新时间 -1代表活动结束
    /// </summary>
    /// <returns>The nearest update time.</returns>
    public static long GetNearestUpdateTime()
    {
        JSONObject t_trial_dragon_json = UserData.GetDragonTrial();
        long result = -1;
        // Also stays -1 when the player's own dragon is locked.
        if(JSONObject.IsValid(t_trial_dragon_json) && DragonModel.IsSelfDragonUnlock())
        {
            int t_trial_dragon_flag = t_trial_dragon_json["open"]["open_flag"].n1;

            // A waiting trial returns its begin time and an open trial its end time; any other
            // flag leaves -1.
            if(t_trial_dragon_flag == (int)DRAGON_TRIAL_STATUS.DRAGON_TIRAL_WAIT)
            {
                result = t_trial_dragon_json["open"]["btime"].l;
            }
            else if(t_trial_dragon_flag == (int)DRAGON_TRIAL_STATUS.DRAGON_TIRAL_OPEN)
            {
                result = t_trial_dragon_json["open"]["etime"].l;
            }
        }
        return result;
    }

    /// <summary>
    /// 获取当前状态攻击所需元素
    /// </summary>
    /// <returns>The attack cost by status.</returns>
    /// <param name="status">Status.</param>
    public static int GetAttackCostByStatus(int status)
    {
        if(status == (int)DRAGON_STATUS.STATUS_NORMAL)
        {
            // Any status other than normal, including -1, uses the rage factor.
            return GameData.GetBasicFactor((int)KEY_ID.DRAGON_ATTACK_FACTOR);
        }
        else
        {
            return GameData.GetBasicFactor((int)KEY_ID.DRAGON_ATTACK_FACTOR_RAGE);
        }
    }


    public static int CurrentAttackTimes(int attack_times)
    {
       
		DragonTrialMonster dragon_monster = GetDragonTrialMonsterInfo();
		int has_item_times = ItemModel.GetItemOwn((int)ITEM_ID.DRAGON_ATTACK_ONCE_FREE);


        // If the recorded count is already at or past the target, it is returned as is, so the
        // caller's comparison fails and nothing is sent.
        if (dragon_monster.m_cur_attack_times >= attack_times)
        {
            return dragon_monster.m_cur_attack_times;
        }

		DragonTrialBaseInfo base_info = GetDragonTrialBaseInfo();
		int dragonshard_own = (int)base_info.m_dragonshard_own;

        // Integer division: each attack costs m_attack_cost shards, and each free item adds one
        // more attack.
        int can_attack_times = dragonshard_own / (int)base_info.m_attack_cost + has_item_times;

        // Caps the target to what can be paid; for example, target 10, recorded 4, 250 shards at
        // cost 100 and 1 item give 2 + 1 = 3, which is not above 6, so 7 is returned.
        if(can_attack_times <= (attack_times - dragon_monster.m_cur_attack_times))
        {
            return (can_attack_times + dragon_monster.m_cur_attack_times);
        }

        return attack_times;

    }

    /// <summary>
    /// 检查普通打龙有没有初始化
    /// </summary>
    /// <returns><c>true</c>, if dragon trial has init was checked, <c>false</c> otherwise.</returns>
    public static bool CheckDragonTrialHasInit()
    {
        JSONObject t_trial_dragon_json = UserData.GetDragonTrial();

        if (JSONObject.IsValid(t_trial_dragon_json) )
        {
            if (t_trial_dragon_json.HasField("init"))
            {
                JSONObject t_monster_json = t_trial_dragon_json["init"];
                // Only an explicit unfinished flag returns false; missing JSON or a missing init
                // field counts as initialised.
                if(t_monster_json.n1 == (int)REQ_INIT_FINISH.REQ_INIT_UN_FINISHED)
                {
                    return false;
                }
            }
        }
        return true;
    }
    #region NetParam

    /// <summary>
    /// 初始化龙神试炼
    /// </summary>
    /// <returns>The dragon trial init.</returns>
    public static MdNetParam RequestDragonTrialInit()
    {
        // Builds the request with no parameters beyond the action name.
        MdNetParam param = new MdNetParam(Const.s_server_url, "trial_init", 0);
		return param;
    }

    /// <summary>
    /// 领取每日固定免费奖励
    /// </summary>
    /// <returns>The collect regulars gift.</returns>
    public static MdNetParam RequestCollectRegularsGift()
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "trial_gift_collect", 0);
        return param;
    }

    /// <summary>
    /// 领取小福袋
    /// </summary>
    /// <returns>The open small lucky bag.</returns>
    public static MdNetParam RequestOpenSmallLuckyBag()
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "trial_lucky_bag_normal", 0);
		return param;

    }

    /// <summary>
    /// 开启大福袋
    /// </summary>
    /// <param name="open_times">Open times.</param>
    public static MdNetParam RequestOpenBigLuckyBag(int open_times)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "trial_lucky_bag_rage", (int)PlayerInfoRequest.TRIAL_LUCKY);

        // The number of openings is sent as key0.
        param.AddParam("key0", open_times);

        return param;
    }

    /// <summary>
    /// 攻击龙神
    /// </summary>
    /// <returns>The attack monster.</returns>
	public static MdNetParam RequestAttackMonster(int status,int cur_times)
    {

        MdNetParam param = new MdNetParam(Const.s_server_url, "trial_attack", (int)PlayerInfoRequest.TRIAL);
        // Sends the status as key0 and the target attack count as key1, as the helper coroutine
        // supplies them.
        param.AddParam("key0", status);
        param.AddParam("key1", cur_times);

        return param;

    }


    public static MdNetParam RequestViolentMode(int cur_times)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "trial_rage_mode", 0);
        // The rage and normal mode switches both send the current count as key0.
        param.AddParam("key0", cur_times);
        return param; 
    }


    public static MdNetParam RequestNormalMode(int cur_times)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "trial_normal_mode", 0);
        param.AddParam("key0", cur_times);
        return param;
    }



	#endregion
}
