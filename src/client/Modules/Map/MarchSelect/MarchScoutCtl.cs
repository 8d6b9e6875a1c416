/*
 * Runs the scout window for a map tile. On open it takes a clone of the tile, sets up a scout-type
 * march to its coordinate with a travel time, and builds a resource list where resource id 0
 * carries the scout cost for the tile's level. The normal scout button runs a chain of checks and
 * shows an error or prompt for the first one that fails. The instant button runs a shorter chain.
 * Both then recompute the march time, send the march request, and on success close the other map
 * windows and this one. m_march_param is shared by the buttons and action_broke_peace_time, which
 * sends whatever m_is_instant the last button set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MarchScoutCtl : WindowBaseCtl
{
    #region member
    /// <summary>
    /// March settings built on open and read by every button and callback until the next open.
    /// </summary>
    MarchSelectParam m_march_param = new MarchSelectParam(false);
    /// <summary>
    /// Target tile, taken through GetClone from the open parameters. Its coordinate, level, server
    /// id and peace state drive the checks.
    /// </summary>
    MapTileBase m_map_tile_base = new MapTileBase();
    #endregion
    #region action
    public MarchScoutCtl()
    { }
    public override IEnumerator action_open(Hashtable map)
    {
        // Reset on every open so settings from an earlier target do not carry over.
        m_march_param = new MarchSelectParam(false);
        m_map_tile_base = ((MapTileBase)map["tile"]).GetClone();
        m_march_param.m_march_type = (int)MARCH_TYPE.MT_SCOUT;
        m_march_param.m_target_coord = m_map_tile_base.m_tile_coord;
        // GetMarchTime receives the param and its buff by ref. The returned travel time is what
        // the view shows.
        m_march_param.m_cost_time = MarchSelectModel.GetMarchTime(ref m_march_param, ref m_march_param.m_buff);

        List<Resource> m_resource_list = MarchSelectModel.GetResourceList();
        for (int i = 0; i < m_resource_list.Count; ++i)
        {
            // Each entry is replaced by a new Resource that copies icon, id and name. m_own is
            // then used for the amount the scout needs, not the amount the player holds.
            Resource resource = new Resource();
            resource.m_icon_name = m_resource_list[i].m_icon_name;
            resource.m_id = m_resource_list[i].m_id;
            resource.m_name = m_resource_list[i].m_name;
            if (m_resource_list[i].m_id == 0)
            {
                List<int> scount_list = GameData.GetScoutList();
                // The scout list is indexed by tile level minus one, so a level 3 tile uses entry
                // 2. The level must be at least 1 and within the list.
                resource.m_own = scount_list[m_map_tile_base.m_tile_level - 1];
                // The view reads resource_num to show the cost and to choose its colour.
                AddParam(map, "resource_num", resource.m_own);
            }
            else
            {
                resource.m_own = 0;
            }
            m_resource_list[i] = resource;
        }
        m_march_param.m_resource_list = m_resource_list;
        AddParam(map, "server_id", m_map_tile_base.m_server_id);
        AddParam(map, "march_param", m_march_param);
        AddParam(map, "map_tile_base", m_map_tile_base);
        RenderView(map);
        yield break;
    }

    /// <summary>
    /// The checks run in this order: research level, new-hand protection, own peace time, target
    /// peace time, march limit, then resource 0. The first check that fails ends the handler.
    /// </summary>
    IEnumerator action_scout_btn(Hashtable map)
    {
        // A research level of 0 or less blocks scouting with the LOW_SPY error.
        if (0 >= ResearchModel.GetLevel(62))
        {
            DocmBaseData.ErrInfo docm_errinfo = new DocmBaseData.ErrInfo();
            if(!DocmData.TryErrInfoById((int)ERR.LOW_SPY,ref docm_errinfo))
            {
                docm_errinfo.info = "no err_info desc data!";
            }
            // Outside release builds the numeric error code is appended to the message. The same
            // pattern repeats for every check below.
            if (!Const.IS_RELEASE)
            {
                docm_errinfo.info += " " + (int)ERR.LOW_SPY;
            }
            SetErrorWindow(docm_errinfo.info);
            yield break;
        }

        if(UserData.IsNewHandProtecting())
        {
            DocmBaseData.ErrInfo docm_errinfo = new DocmBaseData.ErrInfo();
            if (!DocmData.TryErrInfoById((int)ERR.UNDER_NEW_HAND_PROTECT, ref docm_errinfo))
            {
                docm_errinfo.info = "no err_info desc data!";
            }
            if (!Const.IS_RELEASE)
            {
                docm_errinfo.info += " " + (int)ERR.UNDER_NEW_HAND_PROTECT;
            }
            SetErrorWindow(docm_errinfo.info);
            yield break;
        }
        // Own peace time asks for confirmation instead of failing. m_is_instant is set to false
        // first, so action_broke_peace_time sends a normal scout.
        if (MarchSelectModel.IsInPeaceTime())
        {
            DocmBaseData.ErrInfo docm_errinfo = new DocmBaseData.ErrInfo();
            if (!DocmData.TryErrInfoById((int)ERR.BROKE_PEACE_TIPS, ref docm_errinfo))
            {
                docm_errinfo.info = "no err_info desc data!";
            }
            if (!Const.IS_RELEASE)
            {
                docm_errinfo.info += " " + (int)ERR.BROKE_PEACE_TIPS;
            }
            m_march_param.m_is_instant = false;
            SetPromptInfoWindow(docm_errinfo.info, MsgHelper.Action("MarchScout", "action_broke_peace_time"));
            yield break;
        }

        if(MapModel.IsPeaceTime(m_map_tile_base))
        {
            DocmBaseData.ErrInfo docm_errinfo = new DocmBaseData.ErrInfo();
            if (!DocmData.TryErrInfoById((int)ERR.BROKE_PEACE_TARGET, ref docm_errinfo))
            {
                docm_errinfo.info = "no err_info desc data!";
            }
            if (!Const.IS_RELEASE)
            {
                docm_errinfo.info += " " + (int)ERR.BROKE_PEACE_TARGET;
            }
            SetErrorWindow(docm_errinfo.info);
            yield break;
        }

        if (MarchSelectModel.HasReachMarchSizeLimit())
        {
            DocmBaseData.ErrInfo docm_errinfo = new DocmBaseData.ErrInfo();
            if (!DocmData.TryErrInfoById((int)ERR.LEGION_MAX, ref docm_errinfo))
            {
                docm_errinfo.info = "no err_info desc data!";
            }
            if (!Const.IS_RELEASE)
            {
                docm_errinfo.info += " " + (int)ERR.LEGION_MAX;
            }
            SetErrorWindow(docm_errinfo.info);
            yield break;
        }
        // Only the first id 0 entry is checked. If the amount it needs is more than the player's
        // total, a one-button prompt opens whose ok callback goes to action_ok_add_reource.
        for(int i = 0; i < m_march_param.m_resource_list.Count; i++)
        {
            Resource resource = m_march_param.m_resource_list[i];

            if (resource.m_id == 0)
            {
                if (m_march_param.m_resource_list[i].m_own > ResourceModel.GetTotalResourceById(0))
                {
                    Hashtable param = new Hashtable();
                    param.Add("button_num", 1);
                    param.Add("title", DocmData.GetLabel(33136));
                    param.Add("content", DocmData.GetLabel(33137));
                    param.Add("center_btn_lb", DocmData.GetLabel(33138));
                    param.Add("ok_callback", MsgHelper.Action(m_cur_plugin, "action_ok_add_reource"));
                    MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"), param);
                    yield break;
                }
                break;
            }
        }
        // The time is recomputed just before the request is built, so the request carries the
        // settings as they are now.
        m_march_param.m_is_instant = false;
        m_march_param.m_cost_time = MarchSelectModel.GetMarchTime(ref m_march_param, ref m_march_param.m_buff);
        MdNetParam mdnp = MarchSelectModel.RequestMarch(m_march_param);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        // A failed request leaves the window open, and this handler shows nothing itself.
        if (NetProtocol.GetErrCode(mdnp) != (int)ERR.NO_ERR)
        {
            yield break;
        }

        // On success the other map windows close first, then this window closes through its own
        // close button action.
        MdUtil.CloseOtherMapWindow(null);
        MsgManager.Broadcast(MsgHelper.Action("MarchScout", "action_close_btn"), null);     
    }

    /// <summary>
    /// Opens the Resource window with the amount resource 0 still needs. Its callback re-renders
    /// this view so the cost colour updates.
    /// </summary>
    IEnumerator action_ok_add_reource(Hashtable hash_param)
    {
        Hashtable param = new Hashtable();
        param.Add("resource_id", 0);
        Dictionary<int, long> req_list = new Dictionary<int, long>();
        for (int i = 0; i < m_march_param.m_resource_list.Count; i++)
        {
            Resource resource = m_march_param.m_resource_list[i];

            if (resource.m_id == 0)
            {
                // Dictionary.Add throws on a duplicate key, but the break stops the loop after the
                // first id 0 entry.
                req_list.Add(0, m_march_param.m_resource_list[i].m_own);
                break;
            }
        }
        param.Add("require_dic", req_list);
        param.Add("resource_callback", MsgHelper.Action(m_cur_plugin, "action_add_resource_callback"));
        MsgManager.Broadcast(MsgHelper.Action("Resource", "action_open"), param);
        yield break;
    }

    public IEnumerator action_add_resource_callback(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// The instant scout skips the research, march limit and resource checks, and it checks target
    /// peace before new-hand protection.
    /// </summary>
    IEnumerator action_scout_instantly_btn(Hashtable map)
    {
        if (MapModel.IsPeaceTime(m_map_tile_base))
        {
            DocmBaseData.ErrInfo docm_errinfo = new DocmBaseData.ErrInfo();
            if (!DocmData.TryErrInfoById((int)ERR.BROKE_PEACE_TARGET, ref docm_errinfo))
            {
                docm_errinfo.info = "no err_info desc data!";
            }
            if (!Const.IS_RELEASE)
            {
                docm_errinfo.info += " " + (int)ERR.BROKE_PEACE_TARGET;
            }
            SetErrorWindow(docm_errinfo.info);
            yield break;
        }
        if (UserData.IsNewHandProtecting())
        {
            DocmBaseData.ErrInfo docm_errinfo = new DocmBaseData.ErrInfo();
            if (!DocmData.TryErrInfoById((int)ERR.UNDER_NEW_HAND_PROTECT, ref docm_errinfo))
            {
                docm_errinfo.info = "no err_info desc data!";
            }
            if (!Const.IS_RELEASE)
            {
                docm_errinfo.info += " " + (int)ERR.UNDER_NEW_HAND_PROTECT;
            }
            SetErrorWindow(docm_errinfo.info);
            yield break;
        }
        if (MarchSelectModel.IsInPeaceTime())
        {
            DocmBaseData.ErrInfo docm_errinfo = new DocmBaseData.ErrInfo();
            if (!DocmData.TryErrInfoById((int)ERR.BROKE_PEACE_TIPS, ref docm_errinfo))
            {
                docm_errinfo.info = "no err_info desc data!";
            }
            if (!Const.IS_RELEASE)
            {
                docm_errinfo.info += " " + (int)ERR.BROKE_PEACE_TIPS;
            }
            m_march_param.m_is_instant = true;
            // Unlike the normal button, own peace time here uses the Error window with status 1
            // and an ok callback to action_broke_peace_time. m_is_instant is set to true first.
            SetErrorWindow(docm_errinfo.info, MsgHelper.Action("MarchScout", "action_broke_peace_time"), string.Empty, 1);
            yield break;
        }
        m_march_param.m_is_instant = true;
        m_march_param.m_cost_time = MarchSelectModel.GetMarchTime(ref m_march_param, ref m_march_param.m_buff);
        MdNetParam mdnp = MarchSelectModel.RequestMarch(m_march_param);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        if (NetProtocol.GetErrCode(mdnp) != (int)ERR.NO_ERR)
        {
            yield break;
        }
        MdUtil.CloseOtherMapWindow(null);
        MsgManager.Broadcast(MsgHelper.Action("MarchScout", "action_close_btn"), null);
        
    }

    /// <summary>
    /// Runs after the player confirms breaking peace time. It sends the scout with whatever
    /// m_is_instant the calling button stored.
    /// </summary>
    IEnumerator action_broke_peace_time(Hashtable map)
    {
        m_march_param.m_cost_time = MarchSelectModel.GetMarchTime(ref m_march_param, ref m_march_param.m_buff);
        MdNetParam mdnp = MarchSelectModel.RequestMarch(m_march_param);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        if (NetProtocol.GetErrCode(mdnp) != (int)ERR.NO_ERR)
        {
            yield break;
        }

        MdUtil.CloseOtherMapWindow(null);
        MsgManager.Broadcast(MsgHelper.Action("MarchScout", "action_close_btn"), null);
    }

    /// <summary>
    /// Opens the Error window with only content and status. The default status is 0.
    /// </summary>
    private void SetErrorWindow(string content, int status = 0)
    {
        Hashtable hash_param = new Hashtable();
        hash_param.Add("status", status);
        hash_param.Add("content", content);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_param);
    }

    /// <summary>
    /// Like the plain overload, but also hands the Error window an ok callback.
    /// </summary>
    private void SetErrorWindow(string content, string ok_callback, string cancel_callback = "", int status = 0)
    {
        Hashtable hash_param = new Hashtable();
        hash_param.Add("status", status);
        hash_param.Add("content", content);
        hash_param.Add("ok_callback", ok_callback);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_param);
    }

    /// <summary>
    /// Two-button prompt with a fixed title and fixed button labels. The left button runs
    /// left_callback.
    /// </summary>
    private void SetPromptInfoWindow(string content, string left_callback, string cancel_callback = "")
    {
        Hashtable hash_param = new Hashtable();
        hash_param.Add("title", DocmData.GetLabel(124));
        hash_param.Add("content", content);
        hash_param.Add("button_num", 2);
        hash_param.Add("left_btn_lb", DocmData.GetLabel(30));
        hash_param.Add("right_btn_lb", DocmData.GetLabel(31));
        hash_param.Add("left_callback", left_callback);
        MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"), hash_param);
    }

    /// <summary>
    /// Forwards its table to action_close, which passes it to the view to close the window.
    /// </summary>
    public IEnumerator action_close_btn(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action("MarchScout", "action_close"), map);
        yield break;
    }

    public override IEnumerator action_close(Hashtable map)
    {
        RenderView(map);
        yield break;
    }
    #endregion
    #region action_back

    #endregion
}
