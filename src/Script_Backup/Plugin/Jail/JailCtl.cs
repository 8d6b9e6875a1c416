/*
 * Runs the jail building window: a list page of held dragons and a detail page for one of them.
 * action_open resolves the building position, refreshes data with a login_get request and, on page
 * 0, loads the list and the highest-level dragon from JailModel. Clicking a list entry stores it
 * in m_jail_detail, which the release, execute, equipment and mail actions then use, so they
 * assume an entry was picked or refreshed first. Release and execute go through confirmation
 * popups whose callbacks send the request and return to the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JailCtl : BuildingBaseCtl
{
    private JailDetail m_jail_detail;
    /// <summary>
    /// Last list read from JailModel; each load replaces the whole list rather than updating single
    /// items.
    /// </summary>
    private List<JailBrief> m_jail_brief_list = new List<JailBrief>();

    public JailCtl()
    {
    }

    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
        yield break;
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        // Building type 9 is looked up only when the caller gave no position.
        if (!hash_param.ContainsKey("building_pos"))
        {
            //通过building_type找到建筑位置
            int building_pos = BuildingModel.GetPosByType(9);
            hash_param.Add("building_pos", building_pos);
        }

        yield return StartCoroutine(base.action_open(hash_param));

        // JailModel is read only after this request succeeds; on failure the window closes
        // instead.
        MdNetParam param = new MdNetParam(Const.s_server_url, "login_get", 0, false, false, false, false, false);
        yield return StartCoroutine(NetProtocol.SyncRequest(param));

        int ret = NetProtocol.GetErrCode(param, true);
        if (ret != 0)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
            yield break;
        }

        int page_status;
        if (hash_param.ContainsKey("page_status"))
        {
            page_status = (int)hash_param["page_status"];
        }
        else
        {
            page_status = 0;
        }
        AddParam(hash_param, "page_status", page_status);
        // Only page 0 loads the list and sets re_pos to true, while list refreshes set it to
        // false. Other pages render with just page_status.
        if (page_status == 0)
        {
            m_jail_brief_list = JailModel.GetJailBriefList();
            AddParam(hash_param, "jail_brief_list", m_jail_brief_list);
            JailBrief max_level_hero = JailModel.GetMaxLevelDragon();
            AddParam(hash_param, "max_level_hero", max_level_hero);
            AddParam(hash_param, "re_pos", true);
        }

        RenderView(hash_param);
        yield break;
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_back_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action__d_capture_list_item(Hashtable hash_param)
    {
        Transform button = (Transform)hash_param["button"];
        // The entry's uid is carried in the button name. An empty parameter list does nothing, and
        // long.Parse throws if the first parameter is not numeric.
        List<string> param_list = Util.GetParamList(button.name);
        if (param_list.Count > 0)
        {
            long uid = long.Parse(param_list[0]);
            m_jail_detail = JailModel.GetJailDetail(uid);
            // A dragon with status 3 opens its march popup instead of the detail page.
            if(m_jail_detail.m_dragon_status == 3)
            {
                SwitchToWorldMap(m_jail_detail);
            }
            else
            {
                AddParam(hash_param, "jail_detail", m_jail_detail);
                RenderView(hash_param);
            }
        }
        yield break;
    }

    private void SwitchToWorldMap(JailDetail jail_detail)
    {
        // Looks up the action linked to the jail record. Only an action id above 0 closes all
        // windows and opens TroopPop with it; otherwise nothing happens.
        ActionDetail action_detail = ActionModel.GetActionDetail(jail_detail.m_jail_time_stamp.m_action_id, 4);

        if(action_detail.m_action_id > 0)
        {
            MdUtil.CloseAllWindow(string.Empty);
            Hashtable agr_map = new Hashtable(){{"action", action_detail}};
            MsgManager.Broadcast(MsgHelper.Action("TroopPop", "action_open"), agr_map);
        }
    }

    /// <summary>
    /// 获取当前龙的行军的坐标
    /// </summary>
    /// <param name="action_detail"></param>
    /// <returns></returns>
    private Coord GetMarchCoord(ActionDetail action_detail)
    {
        Coord source_coord = action_detail.m_source_crood;
        Coord target_coord = action_detail.m_target_crood;

        long dt = action_detail.m_time_end - TimerManager.GameTime();
        // percent is the share of m_time_cost still remaining, so 1 gives the target and 0 gives
        // the source. Example: source x 10, target x 20, cost 100 and 25 remaining give percent
        // 0.25 and x = 10 - (-10)*0.25 = 12.5, which becomes 13 after adding 0.5 and truncating.
        float percent = (1.0f * dt) / action_detail.m_time_cost;

        float x = source_coord.m_x - (source_coord.m_x - target_coord.m_x)*percent;
        float y = source_coord.m_y - (source_coord.m_y - target_coord.m_y)*percent;

        Coord cur_coord = new Coord((int)(x + 0.5f), (int)(y + 0.5f));

        return cur_coord;
    }
    /// <summary>
    /// 刷新提赦列表
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_refresh_jail_brief_list(Hashtable hash_param)
    {
        // Loads the same data as page 0 of action_open but skips the network request, and sets
        // re_pos to false.
        m_jail_brief_list = JailModel.GetJailBriefList();
        AddParam(hash_param, "jail_brief_list", m_jail_brief_list);
        JailBrief max_level_hero = JailModel.GetMaxLevelDragon();
        AddParam(hash_param, "max_level_hero", max_level_hero);
        AddParam(hash_param, "re_pos", false);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_detail_back_btn(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        param.Add("page_status", 0);
        // Going back reopens this plugin at page 0, which runs action_open again, including the
        // login_get request.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), param);
        RenderView(hash_param);
        yield break;
    }
    /// <summary>
    /// 释放龙
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_release_hero_btn(Hashtable hash_param)
    {
        Hashtable err_param = new Hashtable();
        err_param.Add("page_state", 1);
        err_param.Add("title", DocmData.GetLabel(55032));
        err_param.Add("content", DocmData.GetLabel(55028));
        err_param.Add("button_num", 2);
        err_param.Add("left_btn_lb", DocmData.GetLabel(17));
        err_param.Add("right_btn_lb", DocmData.GetLabel(55029));
        // Confirming the prompt runs action_release_callback, which sends the release request for
        // m_jail_detail.
        err_param.Add("right_callback", MsgHelper.Action(m_cur_plugin, "action_release_callback"));
        MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"), err_param);
        yield break;
    }

    private IEnumerator action_release_callback(Hashtable hash_param)
    {
        MdNetParam mdnp = DragonModel.RequestDragonRelease(m_jail_detail.m_uid);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        int err_code = NetProtocol.GetErrCode(mdnp, true);
        if (err_code != 0)
        {

            yield break;
        }
        // On success the execute popup closes and the window returns to the reloaded list; on
        // failure everything stays as it was.
        MsgManager.Broadcast(MsgHelper.Action("JailExecutePop", "action_close"), null);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_detail_back_btn"), null);
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// 英雄装备信息
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_hero_equip_btn(Hashtable hash_param)
    {
        // The uid is narrowed to int for the request, and the result is then read through
        // PlayerModel.GetOtherPlayerDetail.
        MdNetParam mdnp = PlayerModel.RequestPlayerDetail((int)m_jail_detail.m_uid);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        int err_code = NetProtocol.GetErrCode(mdnp, true);

        if (err_code != 0)
        {
            yield break;
        }

        PlayerDetail player_detail = PlayerModel.GetOtherPlayerDetail();

        Hashtable param = new Hashtable();
        param.Add("player_detail", player_detail);
        param.Add("status", 2);//状态码，显示 详情
        MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_open"), param);
        yield break;
    }
    /// <summary>
    /// 监狱洗点
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_hero_research_btn(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_execute_hero_btn(Hashtable hash_param)
    {
        // Status 4 opens JailExecutePop on its page 0 with the record. Any other status opens its
        // confirmation page, whose text depends on AltarModel.IsExecuteActive.
        if (m_jail_detail.m_dragon_status == 4)
        {
            Hashtable param = new Hashtable();
            param.Add("jail_detail", m_jail_detail);
            param.Add("page_state", 0);
            MsgManager.Broadcast(MsgHelper.Action("JailExecutePop", "action_open"), param);
        }
        else
        {
            Hashtable param = new Hashtable();
            param.Add("page_state", 1);
            if(AltarModel.IsExecuteActive())
            {
                param.Add("center_desc", DocmData.GetLabel(55030));
            }else
            {
                param.Add("center_desc", DocmData.GetLabel(55026));
            }
            
            param.Add("left_btn_callback", MsgHelper.Action("JailExecutePop", "action_close"));
            param.Add("left_btn_desc", DocmData.GetLabel(17));
            // Confirming runs action_execute_callback, which sends the kill request and then goes
            // back to the list.
            param.Add("right_btn_callback", MsgHelper.Action(m_cur_plugin, "action_execute_callback"));
            param.Add("right_btn_desc", DocmData.GetLabel(55027));
            MsgManager.Broadcast(MsgHelper.Action("JailExecutePop", "action_open"), param);
        }
        RenderView(hash_param);
        yield break;
    }

    private IEnumerator action_execute_callback(Hashtable hash_param)
    {
        MdNetParam mdnp = DragonModel.RequestDragonKill(m_jail_detail.m_uid);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        int err_code = NetProtocol.GetErrCode(mdnp, true);
        if (err_code != 0)
        {

            yield break;
        }
        MsgManager.Broadcast(MsgHelper.Action("JailExecutePop", "action_close"), null);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_detail_back_btn"), null);
    }

    public IEnumerator action_mail_owner_btn(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        // The mail is addressed to the owner's name with address editing turned off.
        List<string> address_list = new List<string>();
        address_list.Add(m_jail_detail.m_playr_name);
        param.Add("address_list", address_list);
        param.Add("can_addr_edit", false);
        param.Add("uid", (int)m_jail_detail.m_uid);

        //只有只发给自己的时候才标明类型，其他情况因为一个类型不了用户发送的目的
        param.Add("type", (int)E_MailBelongType.MAIL_TUTORIAL);
        MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_open"), param);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_refresh_jail_detail(Hashtable hash_param)
    {
        if(hash_param.ContainsKey("hero_uid"))
        {
            // hero_uid must be boxed as long, because an int there makes the unboxing cast throw.
            // Without the key nothing is refreshed.
            long hero_uid = (long)hash_param["hero_uid"];
            m_jail_detail = JailModel.GetJailDetail(hero_uid);
            AddParam(hash_param, "jail_detail", m_jail_detail);
            RenderView(hash_param);
        }
        yield break;
    }


}
