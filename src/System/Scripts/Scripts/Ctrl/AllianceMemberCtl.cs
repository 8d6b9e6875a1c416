using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//联盟成员Ctl
public class AllianceMemberCtl : WindowBaseCtl
{
    private int m_alliance_id;
    private bool m_for_newhand_alliance;
    private string m_action_callback;
    private Hashtable m_call_back_param;

    public AllianceMemberCtl()
    {
        
    }

    public static void Init()
    {
        MsgManager.AddListener(MsgHelper.Action("data", "action_alliance_pos_change"), MsgHelper.Action("AllianceMember", "action_alliance_pos_change"), false);
        MsgManager.AddListener(MsgHelper.Action("data", "action_alliance_kick_member"), MsgHelper.Action("AllianceMember", "action_alliance_pos_change"), false);
    }

    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));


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
            m_for_newhand_alliance = PlayerModel.GetSelfPlayerDetail().m_newhand_alliance_status == (int)NewHandAllianceStatus.kInAlliance;
        }
        
        bool re_pos = true;

        if (map.Contains("re_pos"))
        {
            re_pos = (bool)map["re_pos"];
        }

        bool clear_all = true;

        if (map.ContainsKey("clear_all"))
        {
            clear_all = (bool)map["clear_all"];
        }

        if (clear_all)
        {
            mp_dic = AllianceModel.GetAllianceMemberPosDicNull(m_for_newhand_alliance);
        }
        else
        {
            mp_dic = AllianceModel.GetAllianceMemberPosDic(m_for_newhand_alliance);
        }
        

        AddParam(map, "mp_dic", mp_dic);
        AddParam(map, "re_pos", re_pos);
        AddParam(map, "aid", m_alliance_id);
        AddParam(map, "for_newhand", m_for_newhand_alliance);

        PreRenderView(map);


        MdNetParam mdnp = AllianceModel.RequestMembers(m_alliance_id);

        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        bool has_net_error = NetProtocol.GetErrCode(mdnp, true) != (int)kErrorCode.OK;

        if (!has_net_error)
        {
            mp_dic = AllianceModel.GetAllianceMemberPosDic(m_for_newhand_alliance);

        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action("AllianceMember", "action_close"), new Hashtable());
            yield break;
        }
  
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

    public IEnumerator action_back_btn(Hashtable map)
    {
        if (!string.IsNullOrEmpty(m_action_callback))
        {
            MsgManager.Broadcast(m_action_callback, m_call_back_param);
        }

        MsgManager.Broadcast(MsgHelper.Action("AllianceMember", "action_close"), map);
        yield break;
    }

    public IEnumerator action_alliance_pos_change(Hashtable map)
    {
        Hashtable hash = new Hashtable();

        hash.Add("re_pos", false);
        hash.Add("clear_all", false);
        hash.Add("aid", m_alliance_id);
        hash.Add("newhand_alliance", m_for_newhand_alliance);
        
        AddCallBack(ref hash); 

        MsgManager.Broadcast(MsgHelper.Action("AllianceMember", "action_open"), hash);


        yield break;
    }

    private void AddCallBack(ref Hashtable hash)
    {
        if (!string.IsNullOrEmpty(m_action_callback))
        {
            hash.Add("callback", m_action_callback);
            hash.Add("callback_param", m_call_back_param);
        }
    }

    private IEnumerator action__d_member_list_item(Hashtable map)
    {

        Transform trans = (Transform)map["button"];

        List<string> param_list = Util.GetParamList(trans.name);

        int uid = int.Parse(param_list[0]);

        PlayerBrief pb = AllianceModel.GetAllianceMemberById(uid);

        //如果帮派不相等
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

    private IEnumerator action_bottom_refresh(Hashtable map)
    {
        if (m_for_newhand_alliance)
        {
            RenderView(map);
        }
        yield break;
    }

}
