/*
 * Drives the chat player popup. On open it works out from the clicked player's detail whether they
 * share the local user's alliance and whether they are blacklisted, and passes both to the view.
 * It also handles each popup button. The view, transport and reinforce buttons first request the
 * player's detail again and act on the fresh copy; on success they open another window and close
 * this one. While such a request is in flight m_is_requesting is true, and action_close skips
 * rendering, so the popup stays until the reply arrives. Rule checks that fail open an Error
 * window through SetErrorWindow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChatPopCtl : WindowBaseCtl
{
    /// <summary>
    /// Set from the open parameters and replaced by the server's copy after each successful detail
    /// request; later buttons use whichever copy is newest.
    /// </summary>
    private PlayerDetail m_player_info;

    /// <summary>
    /// Message name broadcast by the whisper button. It is empty when the opener passed none, and
    /// then whisper does nothing.
    /// </summary>
    private string m_action_call_back;

    /// <summary>
    /// True only while a network request started here is waiting for its reply.
    /// </summary>
    private bool m_is_requesting;

    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        // Reset so that a flag left over from an earlier open does not block action_close.
        m_is_requesting = false;

        m_player_info = (PlayerDetail)hash_param["player_detail"];
        Transform trans = (Transform)hash_param["trans"];

        m_action_call_back = string.Empty;
        if (hash_param.Contains("wispher_callback"))
        {
            m_action_call_back = (string)hash_param["wispher_callback"];
        }

        // A player counts as in the alliance only when their alliance id is positive and equal to
        // the local user's. Example: ids 12 and 12 give IN_ALLIANCE, while 0 and 0 give
        // NOT_IN_ALLIANCE.
        int status = (int)PlayerPopupStatus.NOT_IN_ALLIANCE;
        if (m_player_info.m_alliance_id > 0)
        {
            if (m_player_info.m_alliance_id == UserData.GetAllianceId())
            {
                status = (int)PlayerPopupStatus.IN_ALLIANCE;
            }
        }
        else
        {
            status = (int)PlayerPopupStatus.NOT_IN_ALLIANCE;
        }

        bool is_in_blacklist = BlackListModel.IsInBlackList(m_player_info.m_user_id);

        // These are the keys ChatPopView.view_open reads, so all three must be present before
        // rendering.
        AddParam(hash_param, "is_in_blacklist", is_in_blacklist);
        AddParam(hash_param, "trans", trans);
        AddParam(hash_param, "status", status);
        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        // While a request runs, the close is not rendered; the success paths broadcast their own
        // close after the reply.
        if (!m_is_requesting)
        {
            RenderView(hash_param);
        }

        yield break;
    }

    public IEnumerator action_view_player_btn(Hashtable hash_param)
    {
        m_is_requesting = true;

        // Fetches fresh detail for the same user; the result is read through GetOtherPlayerDetail
        // rather than from the request itself.
        MdNetParam mdnp = PlayerModel.RequestPlayerDetail(m_player_info.m_user_id);

        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        int ret = NetProtocol.GetErrCode(mdnp);

        // Cleared before the result check, so a failed request still lets the popup close.
        m_is_requesting = false;

        // On failure nothing is shown and the popup stays open.
        if (ret == (int)NetErrCode.ECD_SUCC)
        {
            m_player_info = PlayerModel.GetOtherPlayerDetail();

            Hashtable hash = new Hashtable();
            hash.Add("player_detail", m_player_info);
            MsgManager.Broadcast(MsgHelper.Action(PluginType.PlayerInfo, WinAction.open), hash);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, WinAction.close), null);
        }
    }

    public IEnumerator action_whisper_btn(Hashtable hash_param)
    {
        // With no callback the button neither broadcasts nor closes the popup.
        if (!string.IsNullOrEmpty(m_action_call_back))
        {
            MsgManager.Broadcast(m_action_call_back, null);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, WinAction.close), null);
        }

        yield break;
    }

    public IEnumerator action_transport_btn(Hashtable hash_param)
    {
        m_is_requesting = true;

        MdNetParam mdnp = PlayerModel.RequestPlayerDetail(m_player_info.m_user_id);

        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        int ret = NetProtocol.GetErrCode(mdnp);

        m_is_requesting = false;

        if (ret == (int)NetErrCode.ECD_SUCC)
        {
            m_player_info = PlayerModel.GetOtherPlayerDetail();

            // Transport is allowed only to a member of the local user's alliance, judged on the
            // fresh detail.
            if (!CanTransPort())
            {
                SetErrorWindow(DocmData.GetErrorDesc(10109));
                yield break;
            }

            Hashtable hash_table = new Hashtable();

            // Builds the march target from the player's city position and server id.
            MapTileBase mtb = new MapTileBase();
            mtb.m_tile_coord = Util.IntToCoord(m_player_info.m_city_pos);
            mtb.m_owner_id = m_player_info.m_user_id;
            mtb.m_server_type = 1;
            mtb.m_server_id = m_player_info.m_svr_id;

            // Any non-zero code stops here and shows its text; 0 lets the transport selection
            // open.
            int error_code = MarchSelectModel.GetTransportErrorCode(mtb.m_tile_coord, m_player_info.m_svr_id);
            if (error_code != 0)
            {
                SetErrorWindow(DocmData.GetErrorDesc(error_code));
                yield break;
            }

            hash_table.Add("tile", mtb);
            hash_table.Add("type", (int)MarchType.MT_TRANSPORT);

            MsgManager.Broadcast(MsgHelper.Action(PluginType.TransportSelect, WinAction.open), hash_table);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, WinAction.close), null);
        }
    }

    private bool CanTransPort()
    {
        return (m_player_info.m_alliance_id > 0 && m_player_info.m_alliance_id == UserData.GetAllianceId());
    }

    public IEnumerator action_reinforce_btn(Hashtable hash_param)
    {
        // These local checks run first and in this order. The first failure shows its error, and
        // no request is sent.
        bool has_embassy = BuildingModel.GetMaxLevelByFunction(BuildFunctionType.Embassy) > 0;
        if (!has_embassy)
        {
            SetErrorWindow(DocmData.GetErrorDesc(10192));
            yield break;
        }

        if (UserData.IsNewHandProtecting())
        {
            SetErrorWindow(DocmData.GetErrorDesc(10235));
            yield break;
        }

        if (MarchSelectModel.HasReachMarchSizeLimit())
        {
            SetErrorWindow(DocmData.GetErrorDesc(10194));
            yield break;
        }

        // A pending action of this dispatch type already aimed at the same user blocks a second
        // one.
        List<ActionDetail> action_list = ActionModel.GetActionDetailList((int)ActionDispatchType.POLITICAL_MOVE, 0);
        for (int i = 0; i < action_list.Count; i++)
        {
            if (action_list[i].m_target_user_id == m_player_info.m_user_id)
            {
                SetErrorWindow(DocmData.GetErrorDesc(10241));
                yield break;
            }
        }

        m_is_requesting = true;

        MdNetParam mdnp = PlayerModel.RequestPlayerDetail(m_player_info.m_user_id);

        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        int ret = NetProtocol.GetErrCode(mdnp);

        m_is_requesting = false;

        if (ret == (int)NetErrCode.ECD_SUCC)
        {
            m_player_info = PlayerModel.GetOtherPlayerDetail();

            // Reinforcing uses the same alliance rule as transport.
            if (!CanTransPort())
            {
                SetErrorWindow(DocmData.GetErrorDesc(10109));
                yield break;
            }

            Hashtable hash_table = new Hashtable();

            MapTileBase mtb = new MapTileBase();
            mtb.m_tile_coord = Util.IntToCoord(m_player_info.m_city_pos);
            mtb.m_owner_id = m_player_info.m_user_id;
            mtb.m_server_type = 1;

            // The base distance is scaled by a buff in units of 1/10000. Example: base 100 and
            // buff 2500 give round(100 * 1.25) = 125. The distance from the user's own city is
            // rounded up, so 124.1 counts as 125 and still passes.
            int max_march_distance = GameData.GetBasicFactor(81);
            max_march_distance = Mathf.RoundToInt(max_march_distance * (1 + BuffModel.GetTotalBuff(188, true) / 10000.0f));
            int distace = Mathf.CeilToInt(MarchSelectModel.GetDistance(CityModel.IdToCoord(UserData.GetCityId()), mtb.m_tile_coord));
            // A target beyond that range, or on another server, is refused with the same error.
            if (max_march_distance < distace || m_player_info.m_svr_id != UserData.GetServerId())
            {
                SetErrorWindow(DocmData.GetErrorDesc(10185));
                yield break;
            }

            hash_table.Add("tile", mtb);
            hash_table.Add("type", (int)MarchType.MT_SUPPORT_ARMY);

            // Unlike transport, this march also receives the target user id, and no server id is
            // set on the tile.
            hash_table.Add("uid", m_player_info.m_user_id);

            MsgManager.Broadcast(MsgHelper.Action(PluginType.MarchSelect, WinAction.open), hash_table);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, WinAction.close), null);
        }
    }

    /// <summary>
    /// Cancel and the background mask both just close the popup.
    /// </summary>
    public IEnumerator action_cancel_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, WinAction.close), null);
        yield break;
    }

    public IEnumerator action_ui_mask_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, WinAction.close), null);
        yield break;
    }

    /// <summary>
    /// Opens a one-button Error window; status defaults to 0.
    /// </summary>
    private void SetErrorWindow(string content, int status = 0)
    {
        Hashtable hash_param = new Hashtable();
        hash_param.Add("status", status);
        hash_param.Add("content", content);
        hash_param.Add("button_num", 1);
        MsgManager.Broadcast(MsgHelper.Action("Error", WinAction.open), hash_param);
    }

    //弹出加入黑名单确认窗口
    public IEnumerator action_add_block_btn(Hashtable hash_param)
    {
        // The popup closes before the confirmation opens. m_player_info keeps the target, and the
        // callback reads it afterwards.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, WinAction.close), null);
        Hashtable err_param = new Hashtable();
        err_param.Add("title", DocmData.GetLabel((int)ChatLabel.ADD_TO_BLACKLIST));
        err_param.Add("content", DocmData.GetLabel((int)ChatLabel.ADD_TO_BLACKLIST_DETAIL));
        err_param.Add("button_num", 2);
        err_param.Add("left_btn_lb", DocmData.GetLabel(17));//取消
        err_param.Add("right_btn_lb", DocmData.GetLabel(16));//确定
        // Confirming sends action_add_block_callback to this plugin.
        err_param.Add("right_callback", MsgHelper.Action(m_cur_plugin, "action_add_block_callback"));
        MsgManager.Broadcast(MsgHelper.Action(PluginType.PromptInfo, WinAction.open), err_param);
        yield break;
    }
    private IEnumerator action_add_block_callback(Hashtable hash_param)
    {
        m_is_requesting = true;

        // Sends the user's id, name and icon id. The result is checked, but nothing further
        // happens on either outcome.
        MdNetParam mdnp = BlackListModel.RequestInsertBlackList(m_player_info.m_user_id, m_player_info.m_user_name, m_player_info.m_player_icon_id);

        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        m_is_requesting = false;

        int err_code = NetProtocol.GetErrCode(mdnp);
        if (err_code != (int)NetErrCode.ECD_SUCC)
        {
            yield break;
        }
    }

    //屏蔽者可以移除黑名单
    public IEnumerator action_remove_block_btn(Hashtable hash_param)
    {
        // Unlike adding, removal has no confirmation, and the popup closes only after the server
        // accepts it.
        m_is_requesting = true;

        MdNetParam mdnp = BlackListModel.RequestRemoveBlackList(m_player_info.m_user_id);

        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        m_is_requesting = false;

        int err_code = NetProtocol.GetErrCode(mdnp);
        if (err_code != (int)NetErrCode.ECD_SUCC)
        {
            yield break;
        }

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, WinAction.close), null);
    }

    //点击改善部队
    public IEnumerator action_improve_march_num(Hashtable hash_param)
    {
        // Opens the march effect window with status 0 and leaves this popup open.
        Hashtable hash = new Hashtable();
        hash.Add("status", 0);
        MsgManager.Broadcast(MsgHelper.Action(PluginType.MarchEffect, WinAction.open), hash);
        yield break;
    }

    /// <summary>
    /// Two-button variant with caller-supplied callbacks and labels; buttom_num defaults to 2.
    /// </summary>
    private void SetErrorWindow(string content, string left_callback, string right_callback, string left_btn_lb, string right_btn_lb,
        int status = 0, int buttom_num = 2)
    {
        Hashtable hash_param = new Hashtable();
        hash_param.Add("status", status);
        hash_param.Add("content", content);
        hash_param.Add("left_callback", left_callback);
        hash_param.Add("right_callback", right_callback);
        hash_param.Add("left_btn_lb", left_btn_lb);
        hash_param.Add("right_btn_lb", right_btn_lb);
        hash_param.Add("button_num", buttom_num);

        MsgManager.Broadcast(MsgHelper.Action("Error", WinAction.open), hash_param);
    }
}
