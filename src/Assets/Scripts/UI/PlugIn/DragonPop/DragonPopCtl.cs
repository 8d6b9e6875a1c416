/*
 * Controls the dragon unlock popup. On open it sorts the dragon into one of four states and passes
 * the matching data to the view through the map, and its button handlers send unlock, help or
 * speed-up requests. A status-3 open stores the unlock requirement that the unlock buttons and
 * requirement items read. A status-4 open stores the running unlock action used by help, free and
 * speed-up. Handlers that change state re-broadcast action_open to refresh the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DragonPopCtl : WindowBaseCtl
{
    
    private CheckRequirement m_unlock_req;

    private ActionDetail m_action_detail;

    public DragonPopCtl() { }

    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));

        // Status codes read by DragonPopView: 1 when IsSelfDragonUnlock holds, 2 when
        // IsSvrDragonUnlock is false, 3 when no UNLOCK_DRAGAON action is listed, and 4 when one
        // is.
        if (DragonModel.IsSelfDragonUnlock())
        {
            AddParam(map, "status", 1);
        }
        else if (!DragonModel.IsSvrDragonUnlock())
        {
            AddParam(map, "status", 2);
        }
        else
        {
            // The id is reset first so an action from an earlier open is not reused. Only the
            // first listed unlock action is taken.
            m_action_detail.m_action_id = ActionDetail.INVALID_ACTION_ID;
            List<ActionDetail> unlock_action_list = ActionModel.GetActionDetailList((int)ACTION_TYPE.UNLOCK_DRAGAON);
            if (unlock_action_list.Count > 0)
                m_action_detail = unlock_action_list[0];

            if (m_action_detail.m_action_id == ActionDetail.INVALID_ACTION_ID)
            {
                AddParam(map, "status", 3);

                m_unlock_req = DragonModel.GetDragonUnlockRequirement();
                // Gem price: when check_result is 0 only the time is converted. Otherwise the
                // required resources are converted as well and added to the time cost.
                if (m_unlock_req.m_check_result == 0)
                    m_unlock_req.m_max_gem_cost = DataUtil.TimeToGem(m_unlock_req.m_time);
                else
                    m_unlock_req.m_max_gem_cost = DataUtil.ResourceToGem(m_unlock_req.m_require_list) + DataUtil.TimeToGem(m_unlock_req.m_time);

                AddParam(map, "check_result", m_unlock_req);
            }
            else
            {
                AddParam(map, "status", 4);
                AddParam(map, "action_detail", m_action_detail);
            }
        }

        RenderView(map);

        yield break;
    }

    public IEnumerator action_unlock_btn(Hashtable map)
    {
        // Uses m_unlock_req from the last status-3 open. The popup closes only when the error code
        // is zero.
        MdNetParam mdnp = DragonModel.RequestDragonUnlock(false, m_unlock_req.m_time);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        int err_code = NetProtocol.GetErrCode(mdnp, true);
        if (err_code != 0)
            yield break;

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);

        yield break;
    }

    public IEnumerator action_instant_unlock_btn(Hashtable map)
    {
        // Pays m_max_gem_cost. Unlike the timed unlock, it leaves the popup open whatever the
        // result.
        MdNetParam mdnp = DragonModel.RequestDragonUnlock(true, m_unlock_req.m_max_gem_cost);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        int err_code = NetProtocol.GetErrCode(mdnp, true);
        if (err_code != 0)
            yield break;

        yield break;
    }

    private IEnumerator action_resource_callback(Hashtable map)
    {
        Hashtable temp = new Hashtable();
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), temp);
        yield break;
    }

    /// <summary>
    /// The number parsed from the button name is used as a position in m_unlock_req.m_require_list.
    /// The Resource window gets a callback that reopens this popup.
    /// </summary>
    private IEnumerator action__d_requirement_item(Hashtable map)
    {
        Transform button = (Transform)map["button"];
        List<string> param_list = Util.GetParamList(button.name);
        if (param_list.Count > 0)
        {
            int index = int.Parse(param_list[0]);
            Requirement requir = m_unlock_req.m_require_list[index];
            Hashtable hash_param = new Hashtable();
            hash_param.Add("resource_id", requir.m_id);
            hash_param.Add("require_dic", DataUtil.GetRequireResourceIdList(m_unlock_req.m_require_list, 1, false));
            hash_param.Add("resource_callback", MsgHelper.Action(m_cur_plugin, "action_resource_callback"));
            MsgManager.Broadcast(MsgHelper.Action("Resource", "action_open"), hash_param);
        }

        yield break;
    }

    public IEnumerator action_help_upgrade_btn(Hashtable map)
    {
        MdNetParam mdnp = AllianceModel.RequestHelpSelf(m_action_detail.m_action_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        int err_code = NetProtocol.GetErrCode(mdnp, true);
        if (err_code == 0)
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), new Hashtable());
        yield break;
    }

    public IEnumerator action_free_btn(Hashtable map)
    {
        MdNetParam mdnp = ActionModel.RequestFreeSpeedUp(m_action_detail.m_action_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        yield break;
    }

    /// <summary>
    /// The SpeedUp window calls action_speed_up_refresh back, and that reopens the popup only if an
    /// unlock action is still listed.
    /// </summary>
    public IEnumerator action_speed_up_btn(Hashtable map)
    {
        Hashtable hash_table = new Hashtable();
        hash_table.Add("action_id", m_action_detail.m_action_id);
        hash_table.Add("action_callback", MsgHelper.Action(m_cur_plugin, "action_speed_up_refresh"));
        MsgManager.Broadcast(MsgHelper.Action("SpeedUp", "action_open"), hash_table);

        yield break;
    }

    public IEnumerator action_speed_up_refresh(Hashtable map)
    {
        List<ActionDetail> unlock_action_list = ActionModel.GetActionDetailList((int)ACTION_TYPE.UNLOCK_DRAGAON);
        if (unlock_action_list.Count > 0)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), new Hashtable());
        }

        yield break;
    }

    public override IEnumerator action_close(Hashtable map)
    {
        // After the base close, this clears the shared PopTipsCtl.PopTipsShowing flag.
        yield return StartCoroutine(base.action_close(map));
        RenderView(map);

        PopTipsCtl.PopTipsShowing = false;
        yield break;
    }

    public IEnumerator action_ok_btn(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }

    public IEnumerator action_close_btn(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }

    
}
