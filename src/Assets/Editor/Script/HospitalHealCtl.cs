/*
 * Drives the heal dialog for one wounded troop by reacting to broadcast action messages. Opening
 * with a troop id loads that troop's wounded brief and detail from HospitalModel and hands them to
 * the view through RenderView. The normal heal and instant heal buttons check the requested count
 * locally, then send a synchronous network request; on success this window closes and the
 * "Hospital" plugin is told to reopen or show the running heal. m_last_troop_id is set only in
 * action_open and is the key for every later handler, so open must come first. m_heal_num and
 * m_cost_gems carry values between the heal button, the queue-full popup and its gem callback.
 */
using System.Collections;
using UnityEngine;

public class HospitalHealCtl : WindowBaseCtl
{

    #region  UI action callback functions
    public override IEnumerator action_open(Hashtable hash_param)
    {
        
        // The base open finishes before this window is activated and rendered.
        yield return StartCoroutine(base.action_open(hash_param));

        
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        
        // Without "troop_id" the window is shown but not rendered, and m_last_troop_id keeps its
        // previous value (-1 before any open).
        if (hash_param.ContainsKey("troop_id"))
        {
            m_last_troop_id = (int)hash_param["troop_id"];

            TroopWoundedBrief troop_brief = HospitalModel.GetWoundedBrief(m_last_troop_id);
            // The lookups go into the caller's own hashtable, so the view gets the original params
            // plus "brief" and "detail".
            AddParam(hash_param, "brief", troop_brief);
            TroopDetail troop_detail = HospitalModel.GetWoundedDetail(m_last_troop_id);
            AddParam(hash_param, "detail", troop_detail);
            RenderView(hash_param);
        }


    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        RenderView(hash_param);

        yield break;
    }
    
    /// <summary>
    /// Only re-renders with the given map; unlike action_black_bg it broadcasts nothing.
    /// </summary>
    private IEnumerator action_close_btn(Hashtable map)
    {
        RenderView(map);

        yield break;
    }

    private IEnumerator action_item_icon_btn(Hashtable map)
    {
        // The icon click reaches action_stats_btn through the message bus of this same plugin
        // rather than by a direct call.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_stats_btn"), new Hashtable());
        yield break;
    }

    private IEnumerator action_stats_btn(Hashtable map)
    {
        // The map is emptied first so the view receives only the stored troop id.
        ClearParam(map);
        AddParam(map,"troop_id", m_last_troop_id);
        RenderView(map);
        yield break;
    }

    private IEnumerator action_heal_btn(Hashtable map)
    {

        // When "num_lb" is missing, m_heal_num keeps the count stored by an earlier call.
        if (map.ContainsKey("num_lb"))
        {
            // The label holds a comma-grouped number, e.g. "1,250" becomes 1250; the long is
            // turned back into a string and parsed as an int.
            m_heal_num = int.Parse(Util.CommaStringToLongValue((string) map["num_lb"]).ToString());
        }

        TroopDetail troop_detail = HospitalModel.GetWoundedDetail(m_last_troop_id);
        // The checks run in a fixed order and the first failure wins: more than the troop's max
        // opens the resource-lack flow, zero shows an error, a full heal queue offers a gem
        // speed-up, and an unavailable heal shows an error.
        if (m_heal_num > troop_detail.m_max_train_num)
        {
            Hashtable temp_param = new Hashtable();
            temp_param.Add("heal_num", m_heal_num);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_lack_btn"), temp_param);

            yield break;
        }
        
        if (m_heal_num == 0)
        {
            SetErrorWindow(DocmData.GetErrorDesc(10009), 0);
            yield break;
        }    



        // A full queue opens the popup whose gem cost comes from the heal already running.
        if (HospitalModel.IsHealMaxQueue())
        {
            SetMaxQueueErrorWindow(DocmData.GetLabel(24035));
            yield break;
        }
        
        
        if (!HospitalModel.IsHealAvailable())
        {
            SetErrorWindow(DocmData.GetErrorDesc(10043), 0);
            yield break;
        }

        MdNetParam mdnp = HospitalModel.RequestTroopHeal(m_last_troop_id, m_heal_num);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int error_code = NetProtocol.GetErrCode(mdnp);
        // On a server error the handler stops silently and this window stays open.
        if (error_code != 0)
        {
            yield break;
        }





        
        
        // This window is closed before the Hospital window is told about the new heal.
        MsgManager.Broadcast(MsgHelper.Action("HospitalHeal","action_close"),null);
        Hashtable hash_table = new Hashtable();
        hash_table.Add("status", (int)VIEW_STATUS.HEALING);
        // A time of 0 means the heal completes at once, so the Hospital window is simply reopened;
        // otherwise its heal callback is asked to show the running heal.
        int need_time = HospitalModel.GetRealTrainTime(m_last_troop_id, m_heal_num);
        if (need_time == 0 )
        {
            //instant
            MsgManager.Broadcast(MsgHelper.Action("Hospital", "action_open"), hash_table);
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action("Hospital", "action_heal_btn_callback"), hash_table);
        }

        
    }
    
    private IEnumerator action_instant_heal_btn(Hashtable map)
    {
        // This handler requires "num_lb" in the map. Here zero is checked before the max, and an
        // over-max count shows an error and reopens the window instead of opening the resource
        // flow.
        int num = int.Parse(Util.CommaStringToLongValue((string) map["num_lb"]).ToString());
        
        if (num == 0)
        {
            SetErrorWindow(DocmData.GetErrorDesc(10009), 0);
            yield break;
        }
        
        TroopDetail troop_detail = HospitalModel.GetWoundedDetail(m_last_troop_id);
        if (num > troop_detail.m_max_train_num)
        {
            SetErrorWindow(DocmData.GetErrorDesc(10219), 0);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_resource_callback"), new Hashtable());
            yield break;
        }


        // This request object is only built to read its "key5" parameter; it is never sent, and
        // the callback builds a new one.
        MdNetParam mdnp_fake = HospitalModel.RequestInstantTroopHeal(m_last_troop_id, num);

        // Below the consume-reminder threshold the callback is broadcast at once; otherwise
        // MdUtil.ConsumeRemind is given the same callback and params.
        if ((int) mdnp_fake.m_params["key5"] < DataUtil.GetConsumeRemind())
        {
            Hashtable param = new Hashtable();
            param.Add("troop_num", num);
            
            MsgManager.Broadcast(MsgHelper.Action("HospitalHeal", "action_instant_heal_btn_callback"),param);
            yield break;
        }

        string call_back = MsgHelper.Action("HospitalHeal", "action_instant_heal_btn_callback");
        Hashtable call_back_param = new Hashtable();
        call_back_param.Add("troop_num", num);
        string content = DocmData.GetLabel(16028);
        
        MdUtil.ConsumeRemind(call_back, content, call_back_param);
        
        yield break;
        
    }

    /// <summary>
    /// Final step of an instant heal, reached either directly or after the reminder. A missing
    /// "troop_num" leaves num at 0.
    /// </summary>
    private IEnumerator action_instant_heal_btn_callback(Hashtable hash_param)
    {
        int num = 0;
        if (hash_param.Contains("troop_num"))
        {
             num = (int) hash_param["troop_num"];
        }
        MdNetParam mdnp = HospitalModel.RequestInstantTroopHeal(m_last_troop_id, num);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int error_code = NetProtocol.GetErrCode(mdnp);
        
        if (error_code != 0)
        {
            // On failure the window is reopened through action_resource_callback, so it renders
            // fresh data for the same troop.
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_resource_callback"), new Hashtable());
            yield break;
        }
        
        MsgManager.Broadcast(MsgHelper.Action("HospitalHeal", "action_close"), null);
        Hashtable hash_table = new Hashtable();
        hash_table.Add("status", (int)VIEW_STATUS.HEALING);

        MsgManager.Broadcast(MsgHelper.Action("Hospital","action_open"),hash_table);
 
        
    }

    private IEnumerator action_speed_up_btn(Hashtable hash_param)
    {

        
        
        Hashtable info = new Hashtable();
        // The speed-up window gets the current heal's action id and a callback into this plugin.
        long action_id = HospitalModel.GetHealingBreif().m_action_id;
        info.Add("action_id", action_id);
        info.Add("action_callback", MsgHelper.Action(m_cur_plugin,"action_speed_up_callback"));
        MsgManager.Broadcast(MsgHelper.Action("SpeedUp", "action_open"), info);

        yield break;
    }

    /// <summary>
    /// After a speed-up, the Hospital window is reopened first and then this dialog, both with the
    /// stored troop id.
    /// </summary>
    private IEnumerator action_speed_up_callback(Hashtable hash_param)
    {
        
        Hashtable temp = new Hashtable();
        temp.Add("troop_id", m_last_troop_id);

        MsgManager.Broadcast(MsgHelper.Action("Hospital", "action_open"), temp);
        MsgManager.Broadcast(MsgHelper.Action("HospitalHeal", "action_open"), temp);
        
        yield break;

    }

    /// <summary>
    /// Prices finishing the current heal. left_time is end minus now in seconds, e.g. end 1000 and
    /// now 940 give 60, which DataUtil.TimeToGem converts. The price is kept in m_cost_gems so the
    /// confirm callback spends the amount the popup showed.
    /// </summary>
    void SetMaxQueueErrorWindow(string content)
    {

        TroopHealBrief healing_breif = HospitalModel.GetHealingBreif();
        ActionDetail action_detail = ActionModel.GetActionDetail(healing_breif.m_action_id, (int)ACTION_TYPE.AC_HEAL);

        int left_time = (int) (action_detail.m_time_end - TimerManager.GameTime());

        m_cost_gems = DataUtil.TimeToGem(left_time);
        
        Hashtable info = new Hashtable();
        info.Add("recommend_desc", content);
        info.Add("speed_up_callback", MsgHelper.Action(m_cur_plugin,"action_train_pop_callback"));
        info.Add("cost_gems",m_cost_gems);
        MsgManager.Broadcast(MsgHelper.Action("TroopTrainingPop", "action_open"), info);
    }

    /// <summary>
    /// Popup confirm. If a heal is running (action id not 0), it is finished with the stored gem
    /// cost, and then the heal button flow is broadcast again. A server error stops before that
    /// retry.
    /// </summary>
    private IEnumerator action_train_pop_callback(Hashtable hash_param)
    {

        
        TroopHealBrief healing_brief = HospitalModel.GetHealingBreif();
        if (healing_brief.m_action_id != 0)
        {
            MdNetParam mdnp =
                ActionModel.RequestGemSpeedUp(healing_brief.m_action_id, m_cost_gems);
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
            int err_code = NetProtocol.GetErrCode(mdnp);
            if (err_code != 0)
            {
                yield break;
            }

        }

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_heal_btn"), null);


    }

    /// <summary>
    /// status defaults to 0, and every call in this class passes 0.
    /// </summary>
    void SetErrorWindow(string content, int status = 0)
    {
        Hashtable info = new Hashtable();
        info.Add("status", status);
        info.Add("content", content);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), info);
    }

    /// <summary>
    /// Checks each requirement of the troop for num troops (1 when "heal_num" is absent). The
    /// Resource window opens for the first unmet one only, along with the full requirement list for
    /// num and a callback that reopens this dialog. If all requirements are met, nothing opens.
    /// </summary>
    public IEnumerator action_lack_btn(Hashtable map)
    {
        int num = 1;
        if (map.ContainsKey("heal_num"))
        {
            num = (int)map["heal_num"];
        }   
        
        TroopDetail troop_detail = HospitalModel.GetWoundedDetail(m_last_troop_id);
        for (int i = 0; i < troop_detail.m_requirement.Count; i++)
        {
            Requirement requirement = troop_detail.m_requirement[i];
            // The decision uses the returned requirement's m_meeted; the list entry itself is not
            // reassigned.
            requirement = HospitalModel.UpdateRequirementMeet(requirement,num);
            if (!requirement.m_meeted)
            {
                Hashtable param = new Hashtable();
                param.Add("resource_id", requirement.m_id);
                param.Add("require_dic",DataUtil.GetRequireResourceIdList(troop_detail.m_requirement,num));
                param.Add("resource_callback", MsgHelper.Action(m_cur_plugin, "action_resource_callback"));

                MsgManager.Broadcast(MsgHelper.Action("Resource", "action_open"), param);
                break;
            }
        }

        yield break;
        
    }

    /// <summary>
    /// Reopens this dialog for the stored troop, so the data is looked up again after resources
    /// change.
    /// </summary>
    IEnumerator action_resource_callback(Hashtable map)
    {
        Hashtable temp = new Hashtable();
        temp.Add("troop_id", m_last_troop_id);

        MsgManager.Broadcast(MsgHelper.Action("HospitalHeal", "action_open"), temp);
        yield break;
    }

    /// <summary>
    /// The clicked button's name carries parameters, and the first one is an index into the troop's
    /// requirement list. A name without parameters does nothing. The current count label is also
    /// stored in m_heal_num.
    /// </summary>
    IEnumerator action__d_resource_item(Hashtable map)
    {
        Transform button = (Transform)map["button"];
        System.Collections.Generic.List<string> param_list = Util.GetParamList(button.name);
        if (param_list.Count > 0)
        {

            int index = int.Parse(param_list[0]);
            
            TroopDetail detail = HospitalModel.GetWoundedDetail(m_last_troop_id);
            Requirement requir = detail.m_requirement[index];
            Hashtable hash_param = new Hashtable();
            hash_param.Add("resource_id", requir.m_id);
            m_heal_num = int.Parse(Util.CommaStringToLongValue((string) map["num_lb"]).ToString());
            hash_param.Add("require_dic",DataUtil.GetRequireResourceIdList(detail.m_requirement, m_heal_num));
            hash_param.Add("resource_callback", MsgHelper.Action(m_cur_plugin, "action_resource_callback"));
            MsgManager.Broadcast(MsgHelper.Action("Resource", "action_open"), hash_param);
        }
        
        yield break;
    }


    /// <summary>
    /// A tap on the backdrop closes the window through its own action_close message.
    /// </summary>
    IEnumerator action_black_bg(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin,"action_close"),null);
        yield break;
    }
    
    #endregion
    
    #region data track
    /// <summary>
    /// Last count parsed from "num_lb"; it is reused when a later call has no label.
    /// </summary>
    int m_heal_num = 0;
    /// <summary>
    /// The gem price shown in the queue-full popup, spent in action_train_pop_callback.
    /// </summary>
    int m_cost_gems = 0;
    /// <summary>
    /// Stays -1 until action_open receives a "troop_id".
    /// </summary>
    int m_last_troop_id=-1;
    #endregion
}
