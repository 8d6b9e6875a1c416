/*
 * Runs the big lucky bag window that follows a dragon trial fight. It first reports any pending
 * attack to the server. It then rebuilds which grid slots the player has opened, either from picks
 * saved locally through ConfigUtil or from the model, and passes that data to the view. Each click
 * on a closed slot raises the open count, saves the slot index locally, gives that slot the next
 * reward in order and sends the new count to the server. The saved picks are wiped once every
 * allowed pick is used, and the close button broadcasts the caller's callback message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BigLuckyBagCtl : WindowBaseCtl
{
    /// <summary>
    /// Fetched from DragonTrialModel on open and again after a resync; its m_collected_dic maps a
    /// grid slot index to the reward shown in that slot.
    /// </summary>
    private BigLuckyBagNeedData m_lucky_bag_data;  
    private Dictionary<int, Reward> m_have_collect_dic = new Dictionary<int, Reward>();
    private int m_lucky_bag_num = 25;
    /// <summary>
    /// Message name broadcast on close; it is set to an empty string when the opener passed none,
    /// which skips the broadcast.
    /// </summary>
    private string m_callback;
    private Hashtable m_callback_param;

    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));

        DragonTrialMonster monster = DragonTrialModel.GetDragonTrialMonsterInfo();
        DragonTrialBaseInfo base_info = DragonTrialModel.GetDragonTrialBaseInfo();
        // A mismatch means some attacks were not yet reported, so the full total is sent before
        // any bag data is read; on an error both this window and DragonTrial close.
        if (monster.m_cur_attack_times != monster.m_total_attack_times)
        {
            MdNetParam mdnp = DragonTrialModel.RequestAttackMonster(base_info.m_cur_status, monster.m_total_attack_times);
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
            int err_code = NetProtocol.GetErrCode(mdnp);
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
                MsgManager.Broadcast(MsgHelper.Action("DragonTrial", "action_close"), null);
                yield break;
            }
        }

        if (map.ContainsKey("callback"))
        {
            m_callback = (string)map["callback"];
            if (map.ContainsKey("callback_param"))
            {
                m_callback_param = (Hashtable)map["callback_param"];
            }
            else
            {
                m_callback_param = new Hashtable();
            }
        }
        else
        {
            m_callback = string.Empty;
        }

        m_lucky_bag_data = DragonTrialModel.GetBigLuckyBagNeedData();


        // Starts at the server's count and becomes the number of locally saved picks when a save
        // exists.
        int local_open_times = m_lucky_bag_data.m_cur_times;
        JSONObject config_json = new JSONObject();
        if (ConfigUtil.HasField(ConfigType.BIG_LUCKY_BAG))
        {
            config_json = ConfigUtil.GetField(ConfigType.BIG_LUCKY_BAG);
            local_open_times = config_json.list_count;
            // Saved picks are stored in click order, so entry i (its slot in n1) gets the i-th
            // reward, the same rule action_uncollect_img uses. Each saved slot must be unique,
            // since Dictionary.Add throws on a repeated key.
            for (int i = 0; i < config_json.list_count; i++)
            {
                m_lucky_bag_data.m_collected_dic.Add(config_json[i].n1, m_lucky_bag_data.m_all_reward_list[i]);
            }
        }
        else
        {
            // With no save, the first m_bag_num slots are filled in order with the first rewards.
            for (int i = 0; i < m_lucky_bag_data.m_bag_num; i++)
            {
                m_lucky_bag_data.m_collected_dic.Add(i, m_lucky_bag_data.m_all_reward_list[i]);
            }
        }

        if (local_open_times > m_lucky_bag_data.m_cur_times)//重连时服务器回包慢本地选信息显示
        {
            // Example: 7 saved picks with m_can_collect_times 5 sends 5, while 3 saved picks
            // against a server count of 1 sends 3, bringing the server up to the local state.
            if (local_open_times > m_lucky_bag_data.m_can_collect_times)
            {
                local_open_times = m_lucky_bag_data.m_can_collect_times;
            }

            MdNetParam mdnp = DragonTrialModel.RequestOpenBigLuckyBag(local_open_times);
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
            int err_code = NetProtocol.GetErrCode(mdnp);
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
                yield break;
            }

            // The data is fetched again after the request and the slot map is rebuilt from the
            // saved picks, so each reward stays in the slot the player chose.
            m_lucky_bag_data = DragonTrialModel.GetBigLuckyBagNeedData();
            m_lucky_bag_data.m_collected_dic.Clear();
            for (int i = 0; i < config_json.list_count; i++)
            {
                m_lucky_bag_data.m_collected_dic.Add(config_json[i].n1, m_lucky_bag_data.m_all_reward_list[i]);
            }
        }       

        // The view's open and uncollect handlers read this key back from the map.
        AddParam(map, "lucky_bag_data", m_lucky_bag_data);

        RenderView(map);


    }

    public override IEnumerator action_close(Hashtable map)
    {
        RenderView(map);

        yield break;
    }

    public IEnumerator action_info_btn(Hashtable hash_param)
    {
        Hashtable hash_table = new Hashtable();
        hash_table.Add("src_type", HELP_INFO_TYPE.PROMOTE);
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), hash_table);
        yield break;
    }

    /// <summary>
    /// Renders first so the view can play the collect effect while the slots still exist. ClearFile
    /// wipes the saved picks only when all picks are used, and the callback is sent only while
    /// DragonTrial is still active.
    /// </summary>
    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        RenderView(hash_param);
        ClearFile();
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        if (!string.IsNullOrEmpty(m_callback) && WindowManager.GetAtive("DragonTrial"))
        {
            MsgManager.Broadcast(m_callback, m_callback_param);
        }
        yield break;
    }

    public IEnumerator action_uncollect_img(Hashtable hash_param)
    {
        // The click can land on a child of the slot, so the code climbs to the ancestor whose name
        // contains reward_item; the slot index is the first parameter the view wrote into that
        // name.
        Transform trans_btn = (Transform)hash_param["button"];
        while (!trans_btn.name.Contains("reward_item"))
        {
            trans_btn = trans_btn.parent;
        }
        List<string> param_list = Util.GetParamList(trans_btn.name);
        int reward_index = int.Parse(param_list[0]);
        // Example: with two picks done, the count becomes 3 and the clicked slot gets
        // m_all_reward_list[2]. Rewards follow click order, not slot position.
        m_lucky_bag_data.m_cur_times += 1;
        //保存文件玩家点击的Index
        SaveFile(reward_index);

        m_lucky_bag_data.m_collected_dic.Add(reward_index, m_lucky_bag_data.m_all_reward_list[m_lucky_bag_data.m_cur_times - 1]);
        
        MdNetParam mdnp = DragonTrialModel.RequestOpenBigLuckyBag(m_lucky_bag_data.m_cur_times);
        // The last pick clears the saved picks and waits for the server's answer; earlier picks
        // are sent without waiting.
        if (m_lucky_bag_data.m_cur_times >= m_lucky_bag_data.m_can_collect_times)
        {
            ClearFile();
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
            int err_code = NetProtocol.GetErrCode(mdnp);
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action("DragonTrial", "action_close"), null);
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
                yield break;
            }
            // After the last pick succeeds, the dragon_violent_trial_attack field is reset to 0.
            SaveFile();           
        }
        else
        {
            NetProtocol.AsyncRequest(mdnp);
        }             
        AddParam(hash_param, "lucky_bag_data", m_lucky_bag_data);

        MusicManager.Play(Enum_Music.Open_Chest.ToString());
        RenderView(hash_param);
    }    

    /// <summary>
    /// Appends the slot index to the big_lucky_bag array, creating the array on the first pick;
    /// action_open reads the array back in the same order.
    /// </summary>
    public void SaveFile(int index)
    {
        //把字段存取到文件
        if (!ConfigUtil.HasField(ConfigType.BIG_LUCKY_BAG))
        {
            JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
            json.AddField(index);
            ConfigUtil.ModifyField("big_lucky_bag", json);
        }
        else
        {
            JSONObject field = ConfigUtil.GetField(ConfigType.BIG_LUCKY_BAG);
            field.AddField(index);
            ConfigUtil.ModifyField("big_lucky_bag", field);
        }
    }

    /// <summary>
    /// Wipes the saved picks only once the open count reaches the allowed count, so closing part
    /// way through keeps them for the next open.
    /// </summary>
    public void ClearFile()
    {
        if (m_lucky_bag_data.m_cur_times >= m_lucky_bag_data.m_can_collect_times)
        {
            JSONObject field = new JSONObject(JSONObject.Type.ARRAY);
            ConfigUtil.ModifyField("big_lucky_bag", field);
        }

    }

    public void SaveFile()
    {
        ConfigUtil.ModifyField("dragon_violent_trial_attack", new JSONObject(0));
    }
}
