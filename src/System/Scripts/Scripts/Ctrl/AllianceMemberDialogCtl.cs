using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//联盟查看玩家对话框Ctl
public class AllianceMemberDialogCtl : WindowBaseCtl
{
    // 玩家
    private PlayerDetail m_player;

    // 是否在网络请求中
    private bool m_is_requesting = false;

    public AllianceMemberDialogCtl()
    {
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {   
        m_is_requesting = false;

        Transform trans = (Transform)hash_param["trans"];
        m_player = (PlayerDetail)hash_param["player"];

        //以下为获取参数，显示对话框
        AddParam(hash_param, "trans", trans);
        AddParam(hash_param, "player", m_player);

        RenderView(hash_param);

        yield break;
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        if (!m_is_requesting)
        {
            RenderView(hash_param);
        }
    }

    public IEnumerator action_view_player_btn(Hashtable hash_param)
    {
        Hashtable hash_table = new Hashtable();
        hash_table.Add("player_id", m_player.m_user_id);
        hash_table.Add("top", true);
        MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_open"), hash_table);
        MsgManager.Broadcast(MsgHelper.Action("AllianceMemberDialog", "action_close"), null);
        yield break;
    }

    public IEnumerator action_reinforce_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("AllianceMemberDialog", "action_close"), null);


        bool has_embassy = BuildingModel.GetMaxLevelByFunction((int)kBuildingFunc.kDorm) > 0;

        if (!has_embassy)
        {
            SetErrorWindow(DocmData.GetErrorDesc((int)kErrorCode.kWithOutEmbassy), (int)ScreenErrorBgType.kScreenErrorBgTypeFull);
            yield break;
        };

        bool has_rallyfield = BuildingModel.GetMaxLevelByFunction((int)kBuildingFunc.kAgency) > 0;

        if (!has_rallyfield)
        {
            SetErrorWindow(DocmData.GetErrorDesc((int)kErrorCode.kWithOutRallyField), (int)ScreenErrorBgType.kScreenErrorBgTypeFull);
            yield break;
        };

        if (UserData.IsNewHandProtecting())
        {
            SetErrorWindow(DocmData.GetErrorDesc((int)kErrorCode.kNewHandProcectedInRelief), (int)ScreenErrorBgType.kScreenErrorBgTypeFull);
            yield break;
        }

        if (MarchSelectModel.HasReachMarchSizeLimit())
        {
            SetErrorWindow(DocmData.GetErrorDesc((int)kErrorCode.kMarchLimit), (int)ScreenErrorBgType.kScreenErrorBgTypeFull);
            yield break;
        }

        List<ActionDetail> action_list = ActionModel.GetActionDetailList((int)kActionType.kInEscort, 0);

        for (int i = 0; i < action_list.Count; i++)
        {
            ActionDetail ad = action_list[i];

            if (ad.m_target_user_id == m_player.m_user_id)
            {
                SetErrorWindow(DocmData.GetErrorDesc((int)kErrorCode.kAlreadyInEscort), (int)ScreenErrorBgType.kScreenErrorBgTypeFull);
                yield break;
            }
        }

        Hashtable hash_table = new Hashtable();

        //部队系统不用用户UID，uid可能是假的，所以用城市位置取得TILE
        MapTileBase mtb = new MapTileBase();
        int pos = m_player.m_city_pos;

        mtb.m_tile_coord = Util.IntToCoord(pos);

        //部队系统有最大行军距离，最大行军距离不足的话，不允许发起部队
        int max_march_distance = GameData.GetBasicFactor((int)kBasicFactor.kMarchDistance);
        max_march_distance = Mathf.RoundToInt(max_march_distance * (1f + BuffModel.GetTotalBuff((int)kBuffType.kAllMarchDistance, true) / 10000f));
        int distace = Mathf.CeilToInt(MarchSelectModel.GetDistance(CityModel.IdToCoord(UserData.GetCityId()), mtb.m_tile_coord));

        if (max_march_distance < distace || m_player.m_svr_id != UserData.GetServerId())
        {
            SetErrorWindow(DocmData.GetErrorDesc((int)kErrorCode.kWithOutMarchDistance), (int)ScreenErrorBgType.kScreenErrorBgTypeFull);
            yield break;
        }

        hash_table.Add("tile", mtb);

        hash_table.Add("type", (int)kMarchType.kEscort);

        hash_table.Add("uid", m_player.m_user_id);

        MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_open"), hash_table);
    }

    public IEnumerator action_improve_march_num(Hashtable hash_param)
    {
        Hashtable hash = new Hashtable();
        hash.Add("status", (int)ImproveMarchNumStatus.LABOR_ROOM);
        MsgManager.Broadcast(MsgHelper.Action("MarchEffect", "action_open"), hash);
        yield break;
    }

    public IEnumerator action_transport_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("AllianceMemberDialog", "action_close"), null);

        Hashtable hash_table = new Hashtable();

        MapTileBase mtb = new MapTileBase();
        mtb.m_tile_coord = Util.IntToCoord(m_player.m_city_pos);

        mtb.m_server_id = m_player.m_svr_id;
        //source 从home点出发运输
        int error_code = MarchSelectModel.GetTransportErrorCode(mtb.m_tile_coord, m_player.m_svr_id);

        if (m_player.m_svr_id != UserData.GetServerId())
        {
            error_code = (int)kErrorCode.kWithOutMarchDistance;
        }

        if (error_code != (int)kErrorCode.OK)
        {
            SetErrorWindow(DocmData.GetErrorDesc(error_code), (int)ScreenErrorBgType.kScreenErrorBgTypeFull);
            yield break;
        }

        hash_table.Add("tile", mtb);
        hash_table.Add("type", (int)kViewTileDialogType.kTransport);
        MsgManager.Broadcast(MsgHelper.Action("TransportSelect", "action_open"), hash_table);
    }

    private void SetErrorWindow(string content, int status = (int)ScreenErrorBgType.kScreenErrorBgTypeFull)
    {
        Hashtable hash = new Hashtable();

        hash.Add("status", status);
        hash.Add("content", content);
        hash.Add("button_num", 1);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash);
    }

    private IEnumerator action_manage_btn(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action("AllianceMemberDialog", "action_close"), null);
        Hashtable hash = new Hashtable();
        hash["player"] = m_player;
        MsgManager.Broadcast(MsgHelper.Action("AllianceManagePosition", "action_open"), hash);
        yield break;
    }

    private void SetErrorWindow(string content, string left_callback, string right_callback, string left_btn_lb, string right_btn_lb, int status = (int)ScreenErrorBgType.kScreenErrorBgTypeFull, int buttom_num = 2)
    {
        Hashtable hash = new Hashtable();

        hash.Add("status", status);
        hash.Add("content", content);
        hash.Add("left_callback", left_callback);
        hash.Add("right_callback", right_callback);
        hash.Add("left_btn_lb", left_btn_lb);
        hash.Add("right_btn_lb", right_btn_lb);
        hash.Add("button_num", buttom_num);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash);
    }
}
