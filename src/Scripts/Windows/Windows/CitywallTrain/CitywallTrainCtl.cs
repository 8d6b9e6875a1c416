/*
 * Drives the city wall defense training window: it takes button and callback messages, checks the
 * requested count against the wall's model data, sends train, instant-train and gem speed-up
 * requests, and routes other windows through MsgManager broadcasts. action_open loads brief,
 * detail and space for a troop id into the parameter table before rendering, so the view only
 * draws when a troop id was given. m_last_troop_id, m_train_num, m_troop_status and m_cost_gems
 * hold state between separate messages. Popups opened from here call back into this controller by
 * action name. Those callbacks reopen the window for the stored troop or carry on a pending train.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CitywallTrainCtl : WindowBaseCtl
{
    /// <summary>
    /// Status passed in as cur_status; when a later open omits it, the last value is re-sent to the
    /// view and forwarded to the Citywall window.
    /// </summary>
    private int m_troop_status;
    /// <summary>
    /// Last count read from num_lb; an action_train_btn call without that key reuses it.
    /// </summary>
    private int m_train_num;
    /// <summary>
    /// Set in SetMaxQueueErrorWindow and spent in action_train_pop_callback, so the popup must open
    /// before its callback runs.
    /// </summary>
    private int m_cost_gems;
    /// <summary>
    /// Stays -1 until the window is opened with a troop_id; every later lookup uses this id.
    /// </summary>
    private int m_last_troop_id = -1;

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        // Without troop_id no brief, detail or space is added, and the view's open returns before
        // showing anything.
        if (hash_param.ContainsKey("troop_id"))
        {
            m_last_troop_id = (int)hash_param["troop_id"];
            CityWallBrief brief = CityWallModel.GetCityWallBrief(m_last_troop_id);
            AddParam(hash_param, "brief", brief);

            CityWallDetail detail = CityWallModel.GetCityWallDetail(m_last_troop_id);
            AddParam(hash_param, "detail", detail);

            CityWallSpace space = CityWallModel.GetSpace();
            AddParam(hash_param, "space", space);

            if (hash_param.Contains("cur_status"))
            {
                m_troop_status = (int)hash_param["cur_status"];
            }
            // Always re-added, so the view gets the stored status even when the caller left
            // cur_status out.
            AddParam(hash_param, "cur_status", m_troop_status);

        }

        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    IEnumerator action_close_btn(Hashtable map)
    {
        RenderView(map);
        yield break;
    }

    IEnumerator action_item_icon_btn(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_item_stats_btn"), new Hashtable());
        yield break;
    }

    /// <summary>
    /// Replaces the incoming map's contents with only the stored troop id, which the view's handler
    /// reads to open the troop detail window.
    /// </summary>
    IEnumerator action_item_stats_btn(Hashtable map)
    {
        ClearParam(map);
        AddParam(map, "troop_id", m_last_troop_id);
        RenderView(map);
        yield break;
    }

    IEnumerator action_train_btn(Hashtable map)
    {
        // Counts come as comma-formatted text such as "1,200"; they are converted to a long and
        // then parsed as int.
        if (map.ContainsKey("num_lb"))
        {
            m_train_num = int.Parse(Util.CommaStringToLongValue((string)map["num_lb"]).ToString());
        }

        CityWallDetail detail = CityWallModel.GetCityWallDetail(m_last_troop_id);
        // The over-maximum check runs first and sends the count to action_lack_btn, which opens
        // the resource window for the first unmet requirement. A count of zero is reported only
        // when it does not exceed the maximum.
        if (m_train_num > detail.m_max_train_num)
        {
            Hashtable param = new Hashtable();

            param.Add("train_num", m_train_num);

            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_lack_btn"), param);
            yield break;
        }

        if (m_train_num == 0)
        {
            SetErrorWindow(DocmData.GetErrorDesc(10009));
            yield break;
        }

        // When the queue is busy, the message shows label 34035, or 34045 while healing, filled
        // with the wall building's name. "36" is used when the building entry is not found.
        if (!CityWallModel.IsTrainAvailable())
        {
            int content_id = 34035;
            if (CityWallModel.IsHealing())
            {
                content_id = 34045;
            }
            DocmBaseData.Building docm_building = default(DocmBaseData.Building);
            if (!DocmData.TryBuildingById((int)DataTable.BUILDING_ID.CITY_WALL, ref docm_building))
            {
                docm_building.name = "36";
            }

            SetMaxQueueErrorWindow(DocmData.GetEscLabel(content_id, docm_building.name));

            yield break;
        }

        MdNetParam mdnp = CityWallModel.RequestTrain(m_last_troop_id, m_train_num);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp);
        // On a server error the window reopens through action_resource_callback, so it redraws
        // with fresh model data.
        if (err_code != 0)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_resource_callback"), new Hashtable());
            yield break;
        }
        // On success this window closes and the Citywall window is told that training started.
        MsgManager.Broadcast(MsgHelper.Action("CitywallTrain", "action_close"), new Hashtable());
        Hashtable hash_table = new Hashtable();
        hash_table.Add("status", (int)STATUS.TRAIN);
        MsgManager.Broadcast(MsgHelper.Action("Citywall", "action_train_or_heal_callback"), hash_table);
        MusicManager.Play(Enum_Music.xunlian_1.ToString(), false);
        yield break;
    }

    IEnumerator action_instant_train_btn(Hashtable map)
    {
        // Unlike action_train_btn, this reads num_lb directly and does not store it in
        // m_train_num.
        int num = int.Parse(Util.CommaStringToLongValue((string)map["num_lb"]).ToString());
        if (num == 0)
        {
            SetErrorWindow(DocmData.GetErrorDesc(10009));
            yield break;
        }

        CityWallDetail detail = CityWallModel.GetCityWallDetail(m_last_troop_id);
        if (num > detail.m_max_train_num)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_resource_callback"), new Hashtable());
            SetErrorWindow(DocmData.GetErrorDesc(10219));
            yield break;
        }

        // The request here is built only to read its key5 parameter against the consume-remind
        // threshold; it is not sent. The callback builds and sends its own request.
        MdNetParam mdnp = CityWallModel.RequestInstantTrain(m_last_troop_id, num);
        // Below the threshold the callback runs at once; otherwise MdUtil.ConsumeRemind is given
        // the same callback and count.
        if ((int)mdnp.m_params["key5"] < DataUtil.GetConsumeRemind())
        {
            Hashtable hash_param = new Hashtable();
            hash_param.Add("citywall_num", num);
            MsgManager.Broadcast(MsgHelper.Action("CitywallTrain", "action_instant_train_btn_callback"), hash_param);
        }
        else
        {
            string call_back = MsgHelper.Action("CitywallTrain", "action_instant_train_btn_callback");
            Hashtable call_back_param = new Hashtable();
            call_back_param.Add("citywall_num", num);
            string content = DocmData.GetLabel(16027);
            MdUtil.ConsumeRemind(call_back, content, call_back_param);
        }
        yield break;
    }

    IEnumerator  action_instant_train_btn_callback(Hashtable hash_param)
    {
        // num stays 0 when citywall_num is missing, and that 0 goes into the request unchecked.
        int num = 0;
        if (hash_param.Contains("citywall_num"))
        {
            num = (int)hash_param["citywall_num"];
        }
        MdNetParam mdnp = CityWallModel.RequestInstantTrain(m_last_troop_id, num);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp);
        if (err_code != 0)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_resource_callback"), new Hashtable());
            yield break;
        }
        MsgManager.Broadcast(MsgHelper.Action("CitywallTrain", "action_close"), new Hashtable());
        Hashtable hash_table = new Hashtable();
        hash_table.Add("status", (int)STATUS.TRAIN);
        hash_table.Add("train_status", m_troop_status);
        MsgManager.Broadcast(MsgHelper.Action("Citywall", "action_open"), hash_table);
        MusicManager.Play(Enum_Music.xunlian_1.ToString(), false);
        yield break;
    }

    IEnumerator action_speed_up_btn(Hashtable hash_param)
    {
        Hashtable hash_table = new Hashtable();
        // Uses the training action id and falls back to the healing action id when training's is
        // 0.
        CityWallTrain train = CityWallModel.GetTraining();
        long action_id = train.m_action_id;
        if (action_id == 0)
        {
            action_id = CityWallModel.GetHealing().m_action_id;
        }
        hash_table.Add("action_id", action_id);
        hash_table.Add("action_callback", MsgHelper.Action(m_cur_plugin, "action_speed_up_callback"));
        MsgManager.Broadcast(MsgHelper.Action("SpeedUp", "action_open"), hash_table);
        yield break;
    }

    IEnumerator action_speed_up_callback(Hashtable hash_param)
    {
        Hashtable temp = new Hashtable();
        temp.Add("troop_id", m_last_troop_id);
        temp.Add("train_status", m_troop_status);
        MsgManager.Broadcast(MsgHelper.Action("Citywall", "action_open"), temp);
        MsgManager.Broadcast(MsgHelper.Action("CitywallTrain", "action_open"), temp);
        yield break;
    }

    /// <summary>
    /// Opens the training popup with the gems needed to finish the running training, or else
    /// healing, action. With neither running it returns without showing anything.
    /// </summary>
    private void SetMaxQueueErrorWindow(string content)
    {
        CityWallTrain train = CityWallModel.GetTraining();
        if (train.m_action_id == 0)
        {
            train = CityWallModel.GetHealing();
            if (train.m_action_id == 0)
            {
                return;
            }
        }

        ActionDetail action_detail = ActionModel.GetActionDetail(train.m_action_id, (int)DataTable.ACTION_CATEGORY.TRAIN);
        // Seconds left on the action: for example m_time_end 1000 at game time 940 gives 60, which
        // TimeToGem turns into the gem cost.
        int interval = (int)(action_detail.m_time_end - TimerManager.GameTime());
        m_cost_gems = DataUtil.TimeToGem(interval);
        Hashtable param = new Hashtable();
        param.Add("recommend_desc", content);
        param.Add("speed_up_callback", MsgHelper.Action(m_cur_plugin, "action_train_pop_callback"));
        param.Add("cost_gems", m_cost_gems);
        MsgManager.Broadcast(MsgHelper.Action(DataTable.WindowNameString(DataTable.WindowName.TROOP_TRAINING_POP), "action_open"), param);
    }

    IEnumerator action_train_pop_callback(Hashtable hash_param)
    {
        CityWallTrain train = CityWallModel.GetTraining();
        if (train.m_action_id == 0)
        {
            train = CityWallModel.GetHealing();
        }
        if (train.m_action_id != 0)
        {
            // Spends the gems computed when the popup opened, not a new estimate.
            MdNetParam mdnp = ActionModel.RequestGemSpeedUp(train.m_action_id, m_cost_gems);
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
            int err_code = NetProtocol.GetErrCode(mdnp);
            if (err_code != 0)
            {
                yield break;
            }
        }
        // After the speed-up, or when no action is running, the train action runs again with a
        // null map, so it works from the stored m_train_num.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_train_btn"), null);
    }

    public IEnumerator action_guide_btn(Hashtable map)
    {
        // The fourth ancestor of the button carries a name of the form read by Util.GetParamList:
        // [0] a type, [1] an id, [2] a level.
        Transform tran = (Transform)map["button"];
        List<string> param = Util.GetParamList(tran.parent.parent.parent.parent.name);
        int type = int.Parse(param[0]);
        int level = int.Parse(param[2]);
        // Type 8 becomes 103. Type 7 or 31 becomes 100 at level 0 and 101 otherwise. Any other
        // type becomes -1.
        switch (int.Parse(param[0]))
        {
            case 8:
                type = 103;
                break;
            case 7:
                if (level == 0)
                {
                    type = 100;
                }
                else
                {
                    type = 101;
                }
                break;
            case 31:
                if (level == 0)
                {
                    type = 100;
                }
                else
                {
                    type = 101;
                }
                break;
            default:
                type = -1;
                break;
        }
        int id = int.Parse(param[1]);
        // For 100 and 101 the parsed id is a building type and is swapped for that building's
        // attribute id.
        if (type == 100 || type == 101)
        {
            BuildingAttribute ba = BuildingModel.GetBuildingAttrByType(id);
            id = ba.m_id;
        }
        // Type 100 becomes 150 when that building is found upgrading (position not -1). For
        // example "7_5_0" gives 100, or 150 if building 5 is upgrading.
        if (type == 100)
        {
            int building_pos = BuildingModel.GetUpgradingBuildingPos(id);
            if (building_pos != -1)
            {
                type = 150;
            }
        }
        Hashtable hash_table = new Hashtable();
        hash_table.Add("quest_guide_type", type);
        hash_table.Add("id", id);
        MsgManager.Broadcast(MsgHelper.Action("QuestGuide", "action_open"), hash_table);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        yield break;
    }

    void SetErrorWindow(string content, int status = 0)
    {
        Hashtable tempEntry = new Hashtable();
        tempEntry.Add("status", status);
        tempEntry.Add("content", content);
        MsgManager.Broadcast(MsgHelper.Action(DataTable.WindowNameString(DataTable.WindowName.ERROR), "action_open"), tempEntry);
    }

    public IEnumerator action_lack_btn(Hashtable map)
    {
        // Defaults to 1 when no count was passed.
        int num = 1;
        if (map.ContainsKey("train_num"))
        {
            num = (int)map["train_num"];
        }
        CityWallDetail detail = CityWallModel.GetCityWallDetail(m_last_troop_id);
        // Checks each requirement at the given count and opens the resource window only for the
        // first unmet one, then stops.
        for (int i = 0; i < detail.m_requirement.Count; i++)
        {
            Requirement require = detail.m_requirement[i];
            require = CityWallModel.UpdateRequirementMeet(require, num);
            if (require.m_meeted == false)
            {
                Hashtable param = new Hashtable();
                param.Add("resource_id", require.m_id);
                param.Add("require_dic", DataUtil.GetRequireResourceIdList(detail.m_requirement, num, false));
                param.Add("resource_callback", MsgHelper.Action(m_cur_plugin, "action_resource_callback"));
                MsgManager.Broadcast(MsgHelper.Action("Resource", "action_open"), param);
                break;
            }
        }
        yield break;
    }

    IEnumerator action_resource_callback(Hashtable map)
    {
        Hashtable temp = new Hashtable();
        temp.Add("troop_id", m_last_troop_id);
        // Reopens this window for the stored troop so it reloads the model data. cur_status is not
        // sent, so the stored status is kept.
        MsgManager.Broadcast(MsgHelper.Action("CitywallTrain", "action_open"), temp);
        yield break;
    }

    IEnumerator action__d_requirement_item(Hashtable map)
    {
        Transform button = (Transform)map["button"];
        // The index comes from the prefix that the view's SetRequirementValue adds to each row
        // name.
        List<string> param_list = Util.GetParamList(button.name);
        if (param_list.Count > 0)
        {
            int index = int.Parse(param_list[0]);
            CityWallDetail detail = CityWallModel.GetCityWallDetail(m_last_troop_id);
            Requirement requir = detail.m_requirement[index];
            Hashtable hash_param = new Hashtable();
            hash_param.Add("resource_id", requir.m_id);
            int num = int.Parse(Util.CommaStringToLongValue((string)map["num_lb"]).ToString());
            // Passes true here, where action_lack_btn passes false, to GetRequireResourceIdList.
            hash_param.Add("require_dic", DataUtil.GetRequireResourceIdList(detail.m_requirement, num, true));
            hash_param.Add("resource_callback", MsgHelper.Action(m_cur_plugin, "action_resource_callback"));
            MsgManager.Broadcast(MsgHelper.Action("Resource", "action_open"), hash_param);
        }
        yield break;
    }

    IEnumerator action_black_bg(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }
}
