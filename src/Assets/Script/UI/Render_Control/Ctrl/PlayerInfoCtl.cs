/*
 * Shows a player's profile window and handles its buttons; the window is driven by broadcast
 * messages routed to its action_ coroutines. action_open resolves whose detail to show (a passed
 * detail, a player id fetched from the server, or the local user), loads that player's rank list
 * and renders. Tab buttons switch m_select_status and re-render, and other buttons open related
 * windows or send alliance and blacklist requests. m_player_detail is shared by every handler, so
 * action_open must have run first. A callback message stored at open is broadcast when the window
 * closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerInfoCtl : WindowBaseCtl
{
    /// <summary>
    ///  选手详细信息
    /// </summary>
    PlayerDetail m_player_detail;
    // 选手的排名
    List<Rank> m_player_rank_list;
    // 回调参数
    string m_callback;
    System.Collections.Hashtable m_callback_param;

    /// <summary>
    /// Selected tab: 0 stats, 1 buff detail, 2 dragon. Reset to -1 on open, so the first tab click
    /// always re-renders, even on tab 0.
    /// </summary>
    int m_select_status;
    public PlayerInfoCtl()
        : base()
    { }

    IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }
    public static void Init()
    {
        // Alliance position changes and kicks both re-fetch and redraw this window, because the
        // shown player's alliance data may be out of date.
        MsgManager.AddListener(MsgHelper.Action("data", "action_alliance_pos_change"), MsgHelper.Action("PlayerInfo", "action_refresh_player_info"),false);
        MsgManager.AddListener(MsgHelper.Action("data", "action_alliance_kick_member"), MsgHelper.Action("PlayerInfo", "action_refresh_player_info"), false);
    }
    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        // Detail is chosen in priority order: an explicit "player_detail", then "player_id", else
        // the local user. For example, {"player_id": 42, "status": 2} fetches player 42, loads
        // 42's ranks and renders tab 2.
        if (hash_param.ContainsKey("player_detail"))
        {
            m_player_detail = (PlayerDetail)hash_param["player_detail"];
            m_player_rank_list = RankModel.GetSelfRankList(m_player_detail.m_user_id);
        }
        else if (hash_param.ContainsKey("player_id"))
        {
            int player_id = (int)hash_param["player_id"];
            yield return StartCoroutine(GetPlayerDetail(player_id));
            m_player_rank_list = RankModel.GetSelfRankList(player_id);

        }
        else
        {
            //進來就不用再調detail
            m_player_detail = PlayerModel.GetSelfPlayerDetail();
            m_player_rank_list = RankModel.GetSelfRankList(UserData.GetUserId());
        }

        // The callback message and its parameters are kept until action_close broadcasts them; an
        // empty string means nothing is sent.
        if (hash_param.Contains("callback"))
        {
            m_callback = (string)hash_param["callback"];
            if (hash_param.Contains("callback_param"))
            {
                m_callback_param = (Hashtable)hash_param["callback_param"];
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

        AddParam(hash_param, "player_detail", m_player_detail);
        if (m_player_rank_list != null)
        {
            AddParam(hash_param, "rank_list", m_player_rank_list);
        }
        // The view gets the requested tab (default 0), while m_select_status stays -1 until a tab
        // button is pressed.
        int select_status = 0;
        m_select_status = -1;
        if (hash_param.ContainsKey("status"))
        {
            select_status = (int)hash_param["status"];
        }

        AddParam(hash_param, "status", select_status);
        RenderView(hash_param);

    }
    IEnumerator GetPlayerDetail(int player_id)
    {
        // The local user's detail comes from the model with no network call.
        if (player_id == UserData.GetUserId())
        {
            m_player_detail = PlayerModel.GetSelfPlayerDetail();
        }
        else
        {
            MdNetParam mdnp = PlayerModel.RequestPlayerDetail(player_id);
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
            int err_code = NetProtocol.GetErrCode(mdnp);
            // On a server error the window's object is hidden and m_player_detail keeps its
            // previous value.
            if (err_code != 0)
            {
                Util.SetActive(gameObject, false);
                yield break;
            }
            // The model holds the response only after SyncRequest completes, so this read must
            // come after the yield.
            m_player_detail = PlayerModel.GetOtherPlayerDetail();
        }
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {

        yield return StartCoroutine(base.action_close(hash_param));

        // The callback fires only after the base close has finished.
        if (!string.IsNullOrEmpty(m_callback))
        {
            MsgManager.Broadcast(m_callback, m_callback_param);
        }

        RenderView(hash_param);
    }

    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        // Closing goes through this plugin's own "action_close" message, so the stored callback is
        // sent there.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }

    public IEnumerator action_refresh_player_info(Hashtable hash_param)
    {
        // Re-fetches the same player, then redraws the current tab with "re_pos" forced to false.
        yield return StartCoroutine(GetPlayerDetail(m_player_detail.m_user_id));
        AddParam(hash_param, "re_pos", false);
        AddParam(hash_param, "player_detail", m_player_detail);
        AddParam(hash_param, "status", m_select_status);
        RenderView(hash_param);
    }

    public IEnumerator action_stats_tab_btn(Hashtable hash_param)
    {
        if (m_select_status != 0)
        {
            m_select_status = 0;
            SetRepos(hash_param);
            RenderView(hash_param);
        }
        yield break;
    }

    /// <summary>
    /// Keeps a "re_pos" value the caller supplied, else defaults it to true, so tab switches
    /// default to true and a refresh can pass false.
    /// </summary>
    void SetRepos(Hashtable hash_param)
    {
        bool re_pos = true;
        if (hash_param.Contains("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }
        AddParam(hash_param, "re_pos", re_pos);
    }

    public IEnumerator action_buff_detail_tab_btn(Hashtable hash_param)
    {
        if (m_select_status != 1)
        {
            //有buff种类
            Dictionary<int, List<BuffReward>> profile_buff = new Dictionary<int, List<BuffReward>>();
            //buff的list
            List<BuffReward> buff_list = new List<BuffReward>();
            // The dictionary has one entry per buff type from ATTACK through HEAL_MAX inclusive.
            // Each key is added once, so Add never meets a duplicate. It is rebuilt only when
            // switching into this tab.
            for (int i = (int)BUFF_TYPE.ATTACK; i <= (int)BUFF_TYPE.HEAL_MAX; i++)
            {
                buff_list = BuffInfoModel.GetPlayerBuffList( i);
                profile_buff.Add(i, buff_list);
            }
            m_select_status = 1;
            SetRepos(hash_param);
            AddParam(hash_param, "profile_buff", profile_buff);
            RenderView(hash_param);
        }
        yield break;
    }

    public IEnumerator action_dragon_tab_btn(Hashtable hash_param)
    {
        if (m_select_status != 2)
        {
            m_select_status = 2;
            SetRepos(hash_param);
            RenderView(hash_param);
        }
        yield break;
    }
    public IEnumerator action__d_equipment_item(Hashtable hash_param)
    {
        Transform button = (Transform)hash_param["button"];
        // The button's name carries a 1-based slot number as its first parameter; for example, a
        // first parameter of "3" selects list index 2.
        int pos = int.Parse(Util.GetParamList(button.transform.name)[0]);
        // The equipment list is parsed again from the detail's JSON on every click.
        List<DragonEquip> dragon_equip_list = DragonModel.ParseDragonEquipList(m_player_detail.m_equip_json, false);
        DragonEquip drag_equip = dragon_equip_list[pos - 1];
        // Only a slot whose status is E opens the equipment brief; clicks on other slots do
        // nothing.
        if (drag_equip.m_equip_pos.m_status == (int)DRAGON_EQUIP_POS_STATUS.E)
        {
            Hashtable param = new Hashtable();
            param.Add("dragon_svr_equip", drag_equip.m_svr_equip);
            MsgManager.Broadcast(MsgHelper.Action("ForgeOthersEquipBrief", "action_open"), param);
        }
        yield break;
    }

    public IEnumerator action_manage_btn(Hashtable hash_param)
    {

        

        Hashtable hash_table = new Hashtable();
        // The whole detail object is handed to the position manager under "player".
        hash_table.Add("player", m_player_detail);
        MsgManager.Broadcast(MsgHelper.Action("AllianceManagePosition", "action_open"), hash_table);
        yield break;
    }

    public IEnumerator action_alliance_btn(Hashtable hash_param)
    {
        Hashtable hash_table = new Hashtable();
        // Opens the alliance details for this player's alliance id.
        hash_table.Add("top", true);
        hash_table.Add("aid", m_player_detail.m_alliance_id);
        MsgManager.Broadcast(MsgHelper.Action("AllianceDetails", "action_open"), hash_table);
        yield break;
    }

    public IEnumerator action_invite_btn(Hashtable hash_param)
    {
        // The invite is sent for the shown player.
        MdNetParam mdnp = AllianceModel.RequestInvite(m_player_detail.m_user_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp);
        if (err_code == 0)
        {
        }
    }

    public IEnumerator action_block_btn(Hashtable hash_param)
    {
        // Blocking is two-step: this shows a confirmation with status 1, and its OK button routes
        // back to action_add_block_callback, which sends the request.
        Hashtable err_param = new Hashtable();
        err_param.Add("status", 1);
        err_param.Add("content", DocmData.GetLabel(31046));
        err_param.Add("ok_callback", MsgHelper.Action(m_cur_plugin, "action_add_block_callback"));//callback
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), err_param);
        yield break;
    }

    public IEnumerator action_unblock_btn(Hashtable hash_param)
    {

        MdNetParam mdnp = BlackListModel.RequestRemoveBlackList(m_player_detail.m_user_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp);
        if (err_code == 0)
        {
            // On success the window re-fetches the detail so it shows the new block state.
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_refresh_player_info"), null);
        }
    }

    // 发送信件
    public IEnumerator action_mail_btn(Hashtable hash_param)
    {

        Hashtable hash_table = new Hashtable();
        // The recipient is fixed to this player's name and cannot be edited.
        hash_table.Add("can_addr_edit", false);
        hash_table.Add("address_list", new List<string> { m_player_detail.m_user_name });
        hash_table.Add("type", MAIL_SEND_TYPE.PLAYER_TO_PLAYERS);
        MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_open"), hash_table);
        yield break;
    }
    IEnumerator action_add_block_callback(Hashtable hash_param)
    {
        
        // Sends the player's id, name and icon, then refreshes on success, the same way as
        // unblocking.
        MdNetParam mdnp = BlackListModel.RequestInsertBlackList(m_player_detail.m_user_id, m_player_detail.m_user_name,m_player_detail.m_player_icon_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp);
        if (err_code == 0)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_refresh_player_info"), null);
        }
    }
}
