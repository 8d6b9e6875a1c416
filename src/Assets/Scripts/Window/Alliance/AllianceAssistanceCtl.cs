/*
 * Runs the alliance assistance window's controller. Each handler is a coroutine that fills the
 * shared hashtable and passes it to the view through RenderView. On open it waits for a server
 * request, then renders. If the request fails, it closes the window instead. The tab handlers
 * store the current page in m_page_state, which action_refresh_window uses to re-enter the same
 * tab through broadcast messages. Sending checks the amounts, scales them by 1000, posts them and
 * then refreshes. The transport handler reads the city position, distance and server id that the
 * view encoded into the list row's name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AllianceAssistanceCtl : WindowBaseCtl
{
    public AllianceAssistanceCtl()
    {

    }

    /// <summary>
    /// Only chains to the base initialisation; this window has no setup of its own.
    /// </summary>
    IEnumerator action_init(Hashtable hash_param)
    {

        yield return StartCoroutine(base.action_init(hash_param));

        yield break;
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        // Resets to 0 on every open, so an open without "page_state" always starts on the
        // requirement tab rather than the last tab used.
        m_page_state = 0;
        if(hash_param.Contains("page_state"))
        {
            m_page_state = (int)hash_param["page_state"];
        }
        // The view casts hash_param["page_state"] to int without checking for it, so the key must
        // always be written here, including the default.
        AddParam(hash_param, "page_state", m_page_state);
        MdNetParam assist_get_param = AllianceModel.RequestAssistGet();
        // Waits for the sync request to finish, so the view is rendered only after the server has
        // answered.
        yield return StartCoroutine(NetProtocol.SyncRequest(assist_get_param));

        int error_code = NetProtocol.GetErrCode(assist_get_param, true);
        if( (0 == error_code))
        {
            RenderView(hash_param);
        }
        else
        {
            // A nonzero error code closes this window by message instead of rendering a view with
            // no data.
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        }
        yield break;
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        // Rendering after the base close lets the view run its close animation.
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_back_btn(Hashtable hash_param)
    {
        // Closes this window first, then reopens the Alliance window with re_pos false.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        Hashtable hash = new Hashtable();
        hash.Add("re_pos", false);
        MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_open"), hash);
        yield break;
    }

    public IEnumerator action_refresh_window(Hashtable hash_param)
    {
        Hashtable hash = new Hashtable();
        // Page 0 rebuilds the requirement list with re_pos false instead of the tab's default
        // true. Page 1 re-enters the request tab with reset_res true, so the view zeroes the five
        // amounts. Any other state does nothing.
        switch (m_page_state)
        {
            case 0:
                hash.Add("re_pos", false);
                MsgManager.Broadcast(MsgHelper.Action("AllianceAssistance", "action_requirement_tab_btn"), hash);
                break;
            case 1:
                hash.Add("reset_res", true);
                MsgManager.Broadcast(MsgHelper.Action("AllianceAssistance", "action_request_tab_btn"), hash);
                break;
            default:
                break;
        }
        yield break;
    }

    public IEnumerator action_requirement_tab_btn(Hashtable hash_param)
    {
        m_page_state = 0;
        // Defaults to true when the tab button itself was clicked and no "re_pos" came in the
        // message.
        bool re_pos = true;
        if(hash_param.Contains("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }
        List<AllianceResourceHelp> arh_list = AllianceModel.GetAssistResource();
        AddParam(hash_param, "arh_list", arh_list);
        AddParam(hash_param, "re_pos", re_pos);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_request_tab_btn(Hashtable hash_param)
    {
        m_page_state = 1;
        AllianceResourceHelp arh = AllianceModel.GetSelfAssistResource();
        // The view compares this interval with the time since the player's own request to decide
        // whether a new one may be sent.
        long interval_time = GameData.GetBasicFactor(94);
        // Passed as the raw total; the view divides it by 1000 to work in the same units as the
        // five amount fields.
        int capacity = BuffModel.GetTotalBuff(176, true);
        List<Resource> resource_list = UserData.GetResoureList();
        // Defaults to false, so switching tabs keeps the amounts already typed. Only a refresh
        // after sending clears them.
        bool reset_res = false;
        if(hash_param.Contains("reset_res"))
        {
            reset_res = (bool)hash_param["reset_res"];
        }
        AddParam(hash_param, "arh", arh);
        AddParam(hash_param, "interval_time", interval_time);
        AddParam(hash_param, "capacity", capacity);
        AddParam(hash_param, "reset_res", reset_res);
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Only renders; the view's view_send_btn then broadcasts action_send_request with its amount
    /// dictionary.
    /// </summary>
    public IEnumerator action_send_btn(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    IEnumerator action_send_request(Hashtable hash_param)
    {

        // Checked before the amounts: if the highest level for building function 10 is 0, error
        // 10197 is shown and nothing is sent.
        bool has_market = BuildingModel.GetMaxLevelByFunction(10) > 0;
        if( !has_market )
        {
            SetErrorWindow(DocmData.GetErrorDesc(10197), 0);
            yield break;
        }

        int selected_resource_num = 0;
        // Keys 0 to 4 must all exist, or the indexing below throws; the view's ResetResource
        // always creates all five.
        Dictionary<int, int> res_dic = (Dictionary<int, int>)hash_param["res_dic"];
        List<int> res_list = new List<int>();
        for(int i = 0; i < 5; i++)
        {
            // The view works in thousands, so an entry of 12 is sent as 12000.
            int res_num = res_dic[i] * 1000;
            selected_resource_num += res_num;
            res_list.Add(res_num);
        }
        // An all-zero selection shows error 10114 and sends no request.
        if(0 == selected_resource_num)
        {
            SetErrorWindow(DocmData.GetErrorDesc(10114), 0);
            yield break;
        }

        MdNetParam assist_param = AllianceModel.RequestResourceNeed(res_list);
        yield return StartCoroutine(NetProtocol.SyncRequest(assist_param));

        int error_code = NetProtocol.GetErrCode(assist_param, true);
        if( (0 == error_code))
        {
            // On success, the refresh message re-enters the current tab; from the request tab this
            // also resets the amounts.
            MsgManager.Broadcast(MsgHelper.Action("AllianceAssistance", "action_refresh_window"), null);
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action("AllianceAssistance", "action_close"), null);
        }
    }

    public IEnumerator action_request_help_btn(Hashtable hash_param)
    {
        RenderView(hash_param);
        Hashtable help_param = new Hashtable();
        // HelpInfo opens with src_type 46.
        help_param.Add("src_type", 46);
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), help_param);
        yield break;
    }

    public IEnumerator action_transport_btn(Hashtable hash_param)
    {
        // SetTransportItem in the view encodes the row name as city position, distance and server
        // id, in that order; the button's parent carries that name.
        Transform trans = (Transform)hash_param["button"];
        List<string> str_list = Util.GetParamList(trans.parent.name);
        int city_pos = 0;
        int distace = 0;
        int sid = 0;
        // TryParse leaves a value at 0 if its field does not parse, so a bad name yields position
        // 0 instead of an exception.
        int.TryParse(str_list[0], out city_pos);
        int.TryParse(str_list[1], out distace);
        int.TryParse(str_list[2], out sid);

        Hashtable hash_table = new Hashtable();
        // Builds the target tile for the transport selection, owned by the current user, with
        // server type 1 and the row's server id.
        MapTileBase mtb = new MapTileBase { m_tile_coord = Util.IntToCoord(city_pos), m_owner_id = UserData.GetUserId(), m_server_type = 1, m_server_id = sid };

        // A nonzero code shows its error description and stops before the transport selection
        // opens.
        int error_code = MarchSelectModel.GetTransportErrorCode(mtb.m_tile_coord, sid);
        if(error_code != 0)
        {
            SetErrorWindow(DocmData.GetErrorDesc(error_code), 0);
            yield break;
        }

        hash_table.Add("tile", mtb);
        hash_table.Add("type", 2);

        MsgManager.Broadcast(MsgHelper.Action("TransportSelect", "action_open"), hash_table);
        yield break;
    }

    /// <summary>
    /// Opens the shared Error window with the given content and status; every validation failure in
    /// this controller uses status 0.
    /// </summary>
    private void SetErrorWindow(string content, int status = 0)
    {
        Hashtable error_param = new Hashtable { { "status", status }, { "content", content } };
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), error_param);
    }

    /// <summary>
    /// 0 is the requirement tab and 1 is the request tab; only action_refresh_window reads it back.
    /// </summary>
    private int m_page_state;
}
