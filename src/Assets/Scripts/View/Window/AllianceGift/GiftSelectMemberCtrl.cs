/*
 * Lets the player pick alliance members as gift recipients, as the controller half of a window
 * that RenderView draws. Opening reads options from the message map into fields and draws once
 * from cached member data. It then fetches the member list from the server and draws again with
 * the gift settings added. Member changes from the data layer reopen the alliance member window
 * with the same alliance and callback. The stored callback name and parameters travel with every
 * reopen and are broadcast when the member back button is pressed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GiftSelectMemberCtl:WindowBaseCtl
{
    /// <summary>
    /// Alliance whose members are listed: "aid" from the open map when present, otherwise the
    /// player's own alliance.
    /// </summary>
    private int m_alliance_id;
    private bool m_for_newhand_alliance;
    private bool m_can_multi_select;//是否可以多选
    private string m_action_callback;
    private Hashtable m_call_back_param;
	private int m_num;
	private int m_total_score;

	private int m_goal;
 	private int m_gift_id = -1;
	private int m_type = -1;

    /// <summary>
    /// Both a position change and a kick reported by the data layer go to
    /// action_alliance_pos_change, so either one reopens the member list.
    /// </summary>
    public static void Init()
    {
        MsgManager.AddListener(MsgHelper.Action("data", "action_alliance_pos_change"), MsgHelper.Action("GiftSelectMember", "action_alliance_pos_change"), false);
        MsgManager.AddListener(MsgHelper.Action("data", "action_alliance_kick_member"), MsgHelper.Action("GiftSelectMember", "action_alliance_pos_change"), false);
    }

    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));
        // The callback fields are reset on every open, so a callback from an earlier open is never
        // broadcast again.
        m_action_callback = string.Empty;
        if (map.ContainsKey("callback"))
        {
            m_action_callback = (string)map["callback"];
        }
        m_call_back_param = new Hashtable();
        if (map.ContainsKey("callback_param"))
        {
            m_call_back_param = (Hashtable)map["callback_param"];
        }
        Dictionary<int, List<PlayerBrief>> mp_dic = new Dictionary<int, List<PlayerBrief>>();
        m_alliance_id = -1;
        if (map.Contains("aid"))
        {
            m_alliance_id = (int)map["aid"];
        }
        else
        {
            m_alliance_id = UserData.GetAllianceId();
        }
        m_for_newhand_alliance = false;
        if (map.Contains("newhand_alliance"))
        {
            m_for_newhand_alliance = (bool)map["newhand_alliance"];
        }
        else
        {
            m_for_newhand_alliance = (PlayerModel.GetSelfPlayerDetail().m_newhand_alliance_status == 1);
        }
        m_can_multi_select = true;
        if (map.Contains("multi_select"))
        {
            m_can_multi_select = (bool)map["multi_select"];
        }
        bool re_pos = true;
        if (map.Contains("re_pos"))
        {
            re_pos = (bool)map["re_pos"];
        }
        bool clear_all = true;
        if(map.ContainsKey("clear_all"))
        {
            clear_all = (bool)map["clear_all"];
        }
        // With clear_all (the default) the dictionary comes from GetGiftSelectMemberPosDicNull.
        // False selects GetGiftSelectMemberExceptOtherSvr, the same source used after the server
        // refresh.
        if(clear_all)
        {
            mp_dic = GiftModel.GetGiftSelectMemberPosDicNull(m_for_newhand_alliance);
        }
        else
        {
            mp_dic = GiftModel.GetGiftSelectMemberExceptOtherSvr(m_for_newhand_alliance);
        }
		// num, gift_id, total_score and goal are set only when their keys are present, so a
		// missing key keeps the value from an earlier open of this controller.
		if(map.ContainsKey("num"))
		{
			m_num = (int)map["num"];
		}
        if(map.ContainsKey("gift_id"))
        {
            m_gift_id = (int)map["gift_id"];
        }
        // "type" is read without a check; if the key is absent, unboxing the null throws.
        m_type = (int)map["type"];
        if(map.ContainsKey("total_score"))
        {
            m_total_score = (int)map["total_score"];
        }
        
        if(map.ContainsKey("goal"))
        {
            m_goal = (int)map["goal"];
        }

        // The first draw uses the cached dictionary and carries no gift settings; those are added
        // only for the second draw.
        AddParam(map, "mp_dic", mp_dic);
        AddParam(map, "re_pos", re_pos);
        AddParam(map, "aid", m_alliance_id);
        AddParam(map, "for_newhand", m_for_newhand_alliance);
        PreRenderView(map);

        // A nonzero error code closes the window and stops before the second draw. On success the
        // dictionary is read again so it holds the fetched members.
        MdNetParam mdnp = AllianceModel.RequestMembers(m_alliance_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        bool has_net_error = NetProtocol.GetErrCode(mdnp, true) != 0;

        if (!has_net_error)
        {
            mp_dic = GiftModel.GetGiftSelectMemberExceptOtherSvr(m_for_newhand_alliance);
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action("GiftSelectMember", "action_close"), new Hashtable());
            yield break;
        }


		AddParam(map, "type", m_type);
		AddParam(map, "total_score", m_total_score);
		AddParam(map, "goal", m_goal);
		AddParam(map, "gift_id", m_gift_id);
		AddParam(map, "num", m_num);
        AddParam(map, "mp_dic", mp_dic);
        AddParam(map, "re_pos", re_pos);
        AddParam(map, "aid", m_alliance_id);
        AddParam(map, "for_newhand", m_for_newhand_alliance);
        RenderView(map);
    }

    public override IEnumerator action_close(Hashtable map)
    {
        RenderView(map);
        yield break;
    }

    /// <summary>
    /// Reopens the AllianceMember window with no repositioning and no clearing, keeping this
    /// window's alliance id, newhand flag and callback.
    /// </summary>
    public IEnumerator action_alliance_pos_change(Hashtable map)
    {

        Hashtable hash = new Hashtable();
        hash.Add("re_pos", false);
        hash.Add("clear_all", false);
        hash.Add("aid", this.m_alliance_id);
        hash.Add("newhand_alliance", this.m_for_newhand_alliance);
        AddCallBack(ref hash);
        MsgManager.Broadcast(MsgHelper.Action("AllianceMember", "action_open"), hash);
        yield break;
    }

    /// <summary>
    /// Adds the callback keys only when a callback name was given, so "callback_param" is never
    /// added without "callback".
    /// </summary>
    private void AddCallBack(ref Hashtable hash)
    {
        if (!string.IsNullOrEmpty(this.m_action_callback))
        {
            hash.Add("callback", this.m_action_callback);
            hash.Add("callback_param", this.m_call_back_param);
        }
    }

    //点击成员列表item
    private IEnumerator action__d_member_list_item(Hashtable map)
    {
        // The row's name carries parameters, and the first is the member uid. A member of another
        // alliance than the player's opens the player info window on top. Any other member of this
        // alliance opens the member dialog anchored to the row. Tapping yourself does nothing.
        Transform trans = (Transform)map["button"];
        List<string> param_list = Util.GetParamList(trans.name);
        int uid = int.Parse(param_list[0]);
        PlayerBrief pb = AllianceModel.GetAllianceMemberById(uid);

        if (pb.m_alliance_id > 0 && pb.m_alliance_id != UserData.GetAllianceId())
        {
            Hashtable hash_table = new Hashtable();
            hash_table.Add("player_id", pb.m_user_id);
            hash_table.Add("top", true);
            MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_open"), hash_table);
        }
        else
        {
            if (pb.m_user_id != UserData.GetUserId())
            {
                Hashtable hash = new Hashtable();
                hash.Add("trans", trans);
                hash.Add("player", AllianceModel.PbToPd(pb));
                MsgManager.Broadcast(MsgHelper.Action("AllianceMemberDialog", "action_open"), hash);
            }
        }
        yield break;
    }

    /// <summary>
    /// Redraws only in newhand alliance mode; otherwise the action does nothing.
    /// </summary>
    private IEnumerator action_bottom_refresh(Hashtable map)
    {
        if (m_for_newhand_alliance)
        {
            RenderView(map);
        }
        yield break;
    }

    //多选时候点击
    private IEnumerator action_item_select_box_btn(Hashtable map)
    {
        // The select box sits inside the row, so the id is parsed from the parent's name. The view
        // gets the row name, the id and whether more than one member may be selected.
        Transform button = (Transform)map["button"];
        Transform m_item_root = button.parent;
        List<string> param = Util.GetParamList(m_item_root.name);
        int id = int.Parse(param[0]);      //人员sid

        AddParam(map, "button", m_item_root.name);
        AddParam(map, "select_id", id);
        AddParam(map, "multi_select", m_can_multi_select);
        RenderView(map);
        yield return false;
    }

    private IEnumerator action_next_btn(Hashtable map)
    {
        RenderView(map);
        yield return false;
    }

    /***********已选成员***********/
    public IEnumerator action_member_back_btn(Hashtable map)
    {
        // The caller's callback is broadcast with its saved parameters before the close message is
        // sent.
        if (!string.IsNullOrEmpty(this.m_action_callback))
        {
            MsgManager.Broadcast(this.m_action_callback, this.m_call_back_param);
        }
        MsgManager.Broadcast(MsgHelper.Action("GiftSelectMember", "action_close"), map);
        yield break;
    }
}
