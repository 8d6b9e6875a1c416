/*
 * Runs the dragon trial window: it loads the trial state from DragonTrialModel, counts attacks
 * locally, and reports the count to the server only at set points. The count is kept in
 * m_cur_attack_times and saved to a config field, a separate one for the common mode and the
 * violent mode. On open, a saved count that is ahead of the server is sent with
 * RequestAttackMonster; otherwise a login_get request refreshes the data. Taps on the trial
 * background spend shards or free attacks locally, and the mode buttons, shard purchase and lucky
 * bag flows each reload the model afterwards and re-render.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DragonTrialCtl : WindowBaseCtl
{
    /// <summary>
    /// Monster snapshot shown in the view; attack taps change its count, current reward, reward
    /// list and lucky bag flag locally.
    /// </summary>
    DragonTrialMonster m_monster;
    /// <summary>
    /// Mode, shard balance, attack cost and free attack state; attack taps change the shard and
    /// free attack values locally.
    /// </summary>
    DragonTrialBaseInfo m_base_info;
    /// <summary>
    /// Rewards gained from attacks since the window last opened; action_open resets it to an empty
    /// list, and it is attached to every reloaded monster snapshot.
    /// </summary>
    List<Reward> m_reward_list;
    /// <summary>
    /// Local attack count, which can be ahead of the server's m_monster.m_cur_attack_times until it
    /// is sent with RequestAttackMonster.
    /// </summary>
    int m_cur_attack_times;

    public DragonTrialCtl()
    {
    }

    public static void Init()
    {
        // When a DragonShardBuy "action_dragon_shard_update" message is sent, this listener routes
        // it to action_refresh_dragon_shard_num, so the shard balance redraws after a purchase.
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("DragonShardBuy", "action_dragon_shard_update"),
                                                       MsgHelper.Action("DragonTrial", "action_refresh_dragon_shard_num"),
                                                       false);
    }

    public override IEnumerator action_open(Hashtable map)
    {
        // The base open finishes before the trial data is read, and the window closes if either
        // request below fails.
        yield return StartCoroutine(base.action_open(map));

        if (!DragonTrialModel.CheckDragonTrialHasInit())
        {
            MdNetParam request_init = DragonTrialModel.RequestDragonTrialInit();
            yield return StartCoroutine(NetProtocol.SyncRequest(request_init));
            int ret = NetProtocol.GetErrCode(request_init);
            if (ret != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
                yield break;
            }
        }

        m_monster = DragonTrialModel.GetDragonTrialMonsterInfo();
        m_base_info = DragonTrialModel.GetDragonTrialBaseInfo();

        // 初始化计算战斗次数

        if (m_base_info.m_cur_status == (Int32)DragonTrialType.DRAGONTRIAL_COMMON)
        {
            // A missing field means no count has been saved for this mode yet. The server count
            // seeds it and is stored at once, so later opens read it back.
            if (!ConfigUtil.HasField(ConfigType.DRAGON_TRIAL_ATTACK))
            {
                m_cur_attack_times = m_monster.m_cur_attack_times;
                ConfigUtil.ModifyField(ConfigType.DRAGON_TRIAL_ATTACK, new JSONObject(m_cur_attack_times));
            }
            else
            {
                m_cur_attack_times = ConfigUtil.GetIntField(ConfigType.DRAGON_TRIAL_ATTACK);
            }
        }
        else
        {
            if (!ConfigUtil.HasField(ConfigType.DRAGON_VIOLENT_TRIAL_ATTACK))
            {
                m_cur_attack_times = m_monster.m_cur_attack_times;
                ConfigUtil.ModifyField(ConfigType.DRAGON_VIOLENT_TRIAL_ATTACK, new JSONObject(m_cur_attack_times));
            }
            else
            {
                m_cur_attack_times = ConfigUtil.GetIntField(ConfigType.DRAGON_VIOLENT_TRIAL_ATTACK);
            }
        }
        // The value read from config passes through the model before it is compared with the
        // server count.
        m_cur_attack_times = DragonTrialModel.CurrentAttackTimes(m_cur_attack_times);

        // Example: the server has 3 and the local count is 5, so the two unsent attacks are
        // reported with the count 5. If the local count is 3 or lower, only a login_get refresh is
        // sent.
        if (m_cur_attack_times > m_monster.m_cur_attack_times)
        {
            MdNetParam param = DragonTrialModel.RequestAttackMonster(m_base_info.m_cur_status, m_cur_attack_times);
            yield return StartCoroutine(NetProtocol.SyncRequest(param));
            int err_code = NetProtocol.GetErrCode(param);
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
                yield break;
            }
        }
        else
        {
            MdNetParam param = new MdNetParam(Const.s_server_url, "login_get", 0, false, false,
                                false, false, false);
            yield return StartCoroutine(NetProtocol.SyncRequest(param));

            int err_code = NetProtocol.GetErrCode(param);
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
                yield break;
            }
        }
        // The snapshots are read again because the request above may have changed the model.
        m_base_info = DragonTrialModel.GetDragonTrialBaseInfo();
        m_monster = DragonTrialModel.GetDragonTrialMonsterInfo();
        m_reward_list = new List<Reward>();
        AddParam(map, "monster", m_monster);
        AddParam(map, "base_info", m_base_info);

        RenderView(map);
    }

    /// <summary>
    /// Only the base info is reloaded, so any local attack progress in m_monster stays as it is.
    /// </summary>
    public IEnumerator action_refresh_dragon_shard_num(Hashtable map)
    {
        m_base_info = DragonTrialModel.GetDragonTrialBaseInfo();
        AddParam(map, "base_info", m_base_info);
        RenderView(map);
        yield break;
    }

    public override IEnumerator action_close(Hashtable map)
    {
        RenderView(map);
        yield break;
    }

    public IEnumerator action_back_btn(Hashtable map)
    {
        // The local count is saved before closing, so the next action_open resumes from it even if
        // it was never sent to the server.
        if (m_base_info.m_cur_status == (Int32)DragonTrialType.DRAGONTRIAL_COMMON)
        {
            ConfigUtil.ModifyField(ConfigType.DRAGON_TRIAL_ATTACK, new JSONObject(m_cur_attack_times));
        }
        else
        {
            ConfigUtil.ModifyField(ConfigType.DRAGON_VIOLENT_TRIAL_ATTACK, new JSONObject(m_cur_attack_times));
        }
        ClearParam(map);
        RenderView(map);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
        yield break;
    }

    public IEnumerator action_trial_bg(Hashtable map)
    {
        // Nothing happens while a lucky bag is waiting to be collected or once the count has
        // reached the total.
        if (m_monster.m_has_lucky_bag || m_cur_attack_times >= m_monster.m_total_attack_times)
        {
            yield break;
        }
        // An attack goes ahead if the shards cover the cost or a free attack remains. Otherwise
        // the shard button is prompted and no attack is counted.
        if (m_base_info.m_attack_cost <= m_base_info.m_dragonshard_own || m_base_info.m_can_free_attack)
        {
            // This order is needed: the attack count must be raised before the base info update
            // reads it to set the lucky bag flag.
            UpdateMonsterInfoAfterAttack();
            UpdateTrailBaseInfoAfterAttack();

            if (m_monster.m_total_attack_times <= m_cur_attack_times)
            {
            }
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_set_dragonshard_btn_active"));
            yield break;
        }
        AddParam(map, "cur_reward", m_monster.m_cur_reward);
        AddParam(map, "monster", m_monster);
        AddParam(map, "base_info", m_base_info);
        RenderView(map);
        yield break;
    }

    public IEnumerator action_violent_btn(Hashtable map)
    {
        if (!m_base_info.m_has_rage_mode)
        {
            // Without rage mode, the GetViolentModel window opens and no request is sent.
            MsgManager.Broadcast(MsgHelper.Action("GetViolentModel", "action_open"), new Hashtable());
            yield break;
        }

        MdNetParam param = DragonTrialModel.RequestViolentMode(m_cur_attack_times);
        // request_step tells the view the request stage: 0 before sending, 1 once it returns (even
        // on error), and 2 after the reloaded data is added.
        AddParam(map, "request_step", 0);
        RenderView(map);
        // The wait time is set on the request before it is sent.
        param.m_wait_time = (Single)0.9;
        yield return StartCoroutine(NetProtocol.SyncRequest(param));
        AddParam(map, "request_step", 1);
        RenderView(map);
        int err_code = NetProtocol.GetErrCode(param);
        if (err_code != 0)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
            yield break;
        }
        m_monster = DragonTrialModel.GetDragonTrialMonsterInfo();
        // The server count replaces the local count, and the local reward list is attached to the
        // new snapshot.
        m_cur_attack_times = m_monster.m_cur_attack_times;
        m_monster.m_reward_list = m_reward_list;
        m_base_info = DragonTrialModel.GetDragonTrialBaseInfo();
        AddParam(map, "request_step", 2);
        AddParam(map, "monster", m_monster);
        AddParam(map, "base_info", m_base_info);
        RenderView(map);
    }

    public IEnumerator action_normal_btn(Hashtable map)
    {
        // Same flow as action_violent_btn, but for the normal mode and without a custom wait time.
        MdNetParam param = DragonTrialModel.RequestNormalMode(m_cur_attack_times);
        AddParam(map, "request_step", 0);
        RenderView(map);
        yield return StartCoroutine(NetProtocol.SyncRequest(param));
        AddParam(map, "request_step", 1);
        RenderView(map);
        int err_code = NetProtocol.GetErrCode(param);
        if (err_code != 0)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
            yield break;
        }
        m_monster = DragonTrialModel.GetDragonTrialMonsterInfo();
        m_cur_attack_times = m_monster.m_cur_attack_times;
        m_monster.m_reward_list = m_reward_list;
        m_base_info = DragonTrialModel.GetDragonTrialBaseInfo();
        AddParam(map, "request_step", 2);
        AddParam(map, "monster", m_monster);
        AddParam(map, "base_info", m_base_info);
        RenderView(map);
    }

    public IEnumerator action_refresh(Hashtable map)
    {
        // This discards any local attack count that is ahead of the server and uses the model's
        // count.
        m_base_info = DragonTrialModel.GetDragonTrialBaseInfo();
        m_monster = DragonTrialModel.GetDragonTrialMonsterInfo();
        m_cur_attack_times = m_monster.m_cur_attack_times;
        m_monster.m_reward_list = m_reward_list;
        AddParam(map, "monster", m_monster);
        AddParam(map, "base_info", m_base_info);
        RenderView(map);
        yield break;
    }

    public IEnumerator action_get_dragonshard_btn(Hashtable map)
    {
        // Unsent local attacks are reported first, so the server count is current before the shard
        // shop opens.
        DragonTrialMonster svr_monster = DragonTrialModel.GetDragonTrialMonsterInfo();
        if (m_cur_attack_times > svr_monster.m_cur_attack_times)
        {
            MdNetParam param = DragonTrialModel.RequestAttackMonster(m_base_info.m_cur_status, m_cur_attack_times);
            yield return StartCoroutine(NetProtocol.SyncRequest(param));
            int err_code = NetProtocol.GetErrCode(param);
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
                yield break;
            }
        }

        Hashtable hash_param = new Hashtable();
        // The shop calls back into action_get_dragonshard_btn_callback, which reloads the
        // snapshots after a purchase.
        hash_param.Add("callback", MsgHelper.Action(m_cur_plugin, "action_get_dragonshard_btn_callback"));
        MsgManager.Broadcast(MsgHelper.Action("DragonShardBuy", "action_open"), hash_param);
        RenderView(map);
    }

    public IEnumerator action_get_dragonshard_btn_callback(Hashtable map)
    {
        m_monster = DragonTrialModel.GetDragonTrialMonsterInfo();
        m_cur_attack_times = m_monster.m_cur_attack_times;
        m_monster.m_reward_list = m_reward_list;
        m_base_info = DragonTrialModel.GetDragonTrialBaseInfo();
        AddParam(map, "monster", m_monster);
        AddParam(map, "base_info", m_base_info);
        RenderView(map);
        yield break;
    }

    public IEnumerator action_set_dragonshard_btn_active(Hashtable map)
    {
        RenderView(map);
        yield break;
    }

    public IEnumerator action_lucky_bag_icon(Hashtable map)
    {
        // The common mode opens the small lucky bag window and the other mode opens the big one;
        // both report back to action_lucky_bag_collect_callback.
        if (m_base_info.m_cur_status == (Int32)DragonTrialType.DRAGONTRIAL_COMMON)
        {
            Hashtable hash_param = new Hashtable();
            hash_param.Add("callback", MsgHelper.Action(m_cur_plugin, "action_lucky_bag_collect_callback"));
            MsgManager.Broadcast(MsgHelper.Action("SmallLuckyBag", "action_open"), hash_param);
        }
        else
        {
            Hashtable hash_param = new Hashtable();
            hash_param.Add("callback", MsgHelper.Action(m_cur_plugin, "action_lucky_bag_collect_callback"));
            MsgManager.Broadcast(MsgHelper.Action("BigLuckyBag", "action_open"), hash_param);
        }
        yield break;
    }

    public IEnumerator action_lucky_bag_collect_callback(Hashtable map)
    {
        m_monster = DragonTrialModel.GetDragonTrialMonsterInfo();
        m_cur_attack_times = m_monster.m_cur_attack_times;
        // The reloaded server count is written to config, so a stale local count is not used on
        // the next open.
        SaveFile();
        m_base_info = DragonTrialModel.GetDragonTrialBaseInfo();
        AddParam(map, "monster", m_monster);
        AddParam(map, "base_info", m_base_info);
        RenderView(map);
        yield break;
    }

    public IEnumerator action_lucky_bag_get_reward(Hashtable map)
    {
        // Both "pos" and "reward" must be in the map; a missing "pos" makes the unbox to Vector3
        // throw. The map is then cleared, so the view receives only these two values.
        Vector3 pos = (Vector3)map["pos"];
        Reward reward = (Reward)map["reward"];
        ClearParam(map);
        AddParam(map, "pos", pos);
        AddParam(map, "reward", reward);
        RenderView(map);
        yield break;
    }

    public void UpdateMonsterInfoAfterAttack()
    {
        // The count is raised by one and capped at the total. Example: with a total of 10, a count
        // of 9 becomes 10, and 10 stays 10.
        m_cur_attack_times++;
        if (m_cur_attack_times >= m_monster.m_total_attack_times)
        {
            m_cur_attack_times = m_monster.m_total_attack_times;
        }

        if (m_base_info.m_cur_status == (Int32)DragonTrialType.DRAGONTRIAL_COMMON)
        {
            if (!ConfigUtil.HasField(ConfigType.DRAGON_TRIAL_ATTACK))
            {
                ConfigUtil.ModifyField(ConfigType.DRAGON_TRIAL_ATTACK, new JSONObject(m_cur_attack_times));
            }
            else
            {
                ConfigUtil.ModifyField(ConfigType.DRAGON_TRIAL_ATTACK, new JSONObject(m_cur_attack_times));
            }
        }
        else
        {
            if (!ConfigUtil.HasField(ConfigType.DRAGON_VIOLENT_TRIAL_ATTACK))
            {
                ConfigUtil.ModifyField(ConfigType.DRAGON_VIOLENT_TRIAL_ATTACK, new JSONObject(m_cur_attack_times));
            }
            else
            {
                ConfigUtil.ModifyField(ConfigType.DRAGON_VIOLENT_TRIAL_ATTACK, new JSONObject(m_cur_attack_times));
            }
        }
        // A reward is added only below the total, at index count - 1. Example: a count of 4 takes
        // entry 3. The final attack adds no reward here and raises the lucky bag flag instead.
        // This needs at least total - 1 entries in m_total_reward_list.
        if (m_cur_attack_times < m_monster.m_total_attack_times)
        {
            m_monster.m_cur_reward = m_monster.m_total_reward_list[m_cur_attack_times - 1];
            m_reward_list.Add(m_monster.m_cur_reward);
        }
        // The new count and the reward list are copied into the snapshot that the view renders.
        m_monster.m_cur_attack_times = m_cur_attack_times;
        m_monster.m_reward_list = m_reward_list;
    }

    public void UpdateTrailBaseInfoAfterAttack()
    {
        // A free attack is used before shards are spent, and the flag clears when the free count
        // reaches zero. Example: with a cost of 5 and 12 shards owned, a paid attack leaves 7.
        if (m_base_info.m_can_free_attack)
        {
            m_base_info.m_can_free_attack_times--;
            if (m_base_info.m_can_free_attack_times <= 0)
            {
                m_base_info.m_can_free_attack = false;
            }
        }
        else
        {
            m_base_info.m_dragonshard_own -= m_base_info.m_attack_cost;
        }
        // The lucky bag appears only once the count reaches the total; action_trial_bg blocks
        // further attacks until it is collected.
        if (m_cur_attack_times >= m_monster.m_total_attack_times)
        {
            m_monster.m_has_lucky_bag = true;
        }
        else
        {
            m_monster.m_has_lucky_bag = false;
        }
    }

    /// <summary>
    /// Writes the local count to the field for the current mode, the same field that action_open
    /// reads.
    /// </summary>
    public void SaveFile()
    {
        if (m_base_info.m_cur_status == (Int32)DragonTrialType.DRAGONTRIAL_COMMON)
        {
            if (!ConfigUtil.HasField(ConfigType.DRAGON_TRIAL_ATTACK))
            {
                ConfigUtil.ModifyField(ConfigType.DRAGON_TRIAL_ATTACK, new JSONObject(m_cur_attack_times));
            }
            else
            {
                ConfigUtil.ModifyField(ConfigType.DRAGON_TRIAL_ATTACK, new JSONObject(m_cur_attack_times));
            }
        }
        else
        {
            if (!ConfigUtil.HasField(ConfigType.DRAGON_VIOLENT_TRIAL_ATTACK))
            {
                ConfigUtil.ModifyField(ConfigType.DRAGON_VIOLENT_TRIAL_ATTACK, new JSONObject(m_cur_attack_times));
            }
            else
            {
                ConfigUtil.ModifyField(ConfigType.DRAGON_VIOLENT_TRIAL_ATTACK, new JSONObject(m_cur_attack_times));
            }
        }
    }

}
