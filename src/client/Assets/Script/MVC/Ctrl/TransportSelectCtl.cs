/*
 * Drives the transport-selection window. Opening resolves the target tile and builds a fresh
 * transport march with every resource at zero. It then pushes market, resource, march-time and
 * march data into the hash handed to RenderView. InitMarchParam must run before AddTransportParam,
 * because the march time is computed from m_march_param and its target coordinate. The transport
 * button only checks the target and the selected total, then closes the world-map tile window.
 * action_transport_call takes the filled march back, adds per-resource tax and cost time, sends
 * the request, and then either refreshes or closes the window.
 */
using System.Collections;
using System.Collections.Generic;
using Hashtable = System.Collections.Hashtable;
using UnityEngine;

public class TransportSelectCtl : WindowBaseCtl
{
    private MarchSelectParam m_march_param = new MarchSelectParam();
    private MapTileBase m_map_tile_base = new MapTileBase();

    //排序用的比较函数
    System.Comparison<Resource> m_resource_sort_cmp =
        (Resource x, Resource y) => {
            // An id of 0 is overwritten with int.MaxValue in the Resource object itself, so those
            // entries sort last and keep that id afterwards; ids {0, 3, 1} sort as {1, 3,
            // int.MaxValue}.
            if (x.m_id == 0)
                x.m_id = int.MaxValue;
            if (y.m_id == 0)
                y.m_id = int.MaxValue;
            return x.m_id.CompareTo(y.m_id); };

    public TransportSelectCtl()
    {
    }

    IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        ClearParam(hash_param);

        if (hash_param.ContainsKey("tile"))
        {
            // A passed tile takes priority over a pos, and the tile kept is the one GetClone
            // returns. With neither key, the tile from the previous open stays in m_map_tile_base.
            m_map_tile_base = ((MapTileBase)(hash_param["tile"])).GetClone();
        }
        else if (hash_param.ContainsKey("pos"))
        {
            // pos is an integer city id, turned into a map coordinate before the tile lookup.
            m_map_tile_base = MapModel.GetTile(CityModel.IdToCoord((int)hash_param["pos"])).GetClone();
        }

        InitMarchParam();
        AddTransportParam(ref hash_param);
        RenderView(hash_param);
    }

    void InitMarchParam()
    {
        //初始化行军参数
        m_march_param = new MarchSelectParam();

        m_march_param.m_march_type = MarchType.TRANSPORT;
        m_march_param.m_target_coord = m_map_tile_base.m_tile_coord;

        //初始化资源列表
        m_march_param.m_resource_list = new List<Resource>();
        List<Resource> resource_list = MarchSelectModel.GetResourceList();
        resource_list.Sort(m_resource_sort_cmp);
        for (int i = 0; i < resource_list.Count; i++)
        {
            // Only the id is copied and m_own starts at 0, so the march begins with nothing
            // selected, in the same id order as the model's resource list.
            Resource res = new Resource();
            res.m_id = resource_list[i].m_id;
            res.m_own = 0;
            m_march_param.m_resource_list.Add(res);
        }
    }

    void AddTransportParam(ref Hashtable hash_param)
    {
        //市场数据
        MarketplaceBrief market_brief = MarketplaceModel.GetMarketplaceBrief();
        AddParam(hash_param, "market_brief", market_brief);

        //资源数据
        List<Resource> resource_list = MarchSelectModel.GetResourceList();
        // Sorted with the same comparer as in InitMarchParam, so this list and
        // m_march_param.m_resource_list come out in the same id order.
        resource_list.Sort(m_resource_sort_cmp);
        AddParam(hash_param, "resource_list", resource_list);

        //行军所需参数填充
        AddParam(hash_param, "march_time", MarchSelectModel.GetMarchTime(ref m_march_param, ref m_march_param.m_buff));

        //行军参数填充
        AddParam(hash_param, "march_param", m_march_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
    }

    /// <summary>
    /// Rebuilds the march from scratch, dropping any selection, and re-renders;
    /// action_transport_call broadcasts this after a failed request.
    /// </summary>
    public IEnumerator action_refresh(Hashtable hash_param)
    {
        InitMarchParam();
        AddTransportParam(ref hash_param);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_back_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        RenderView(hash_param);
        yield break;
    }
    
    public IEnumerator action_transport_btn(Hashtable hash_param)
    {
        // Target checks run first, using the stored coordinate and the tile's server id. Any
        // non-zero code is shown through the Error window and nothing else happens.
        int error_code = MarchSelectModel.GetTransportErrorCode(m_march_param.m_target_coord, m_map_tile_base.m_server_id);
        if (error_code != 0)
        {
            SetErrorWindow(DocmData.GetErrorDesc(error_code));
            yield break;
        }

        long selected_resource_num = GetTotalSelectResourceNum();
        if (selected_resource_num <= 0)
        {
            // An empty selection (total 0) stops here with the description for error 10114.
            SetErrorWindow(DocmData.GetErrorDesc(10114));
            yield break;
        }
        RenderView(hash_param);
        MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_close"), null);
    }

    /// <summary>
    /// 获取选取资源数量
    /// </summary>
    long GetTotalSelectResourceNum(int except_id = -1)
    {
        // Sums m_own over the march resources, skipping the entry whose id equals except_id; the
        // default -1 skips none unless a resource has that id. Own amounts {100, 0, 50} give 150.
        long num = 0;
        for (int i = 0; i < m_march_param.m_resource_list.Count; ++i)
        {
            Resource resource = m_march_param.m_resource_list[i];
            if (resource.m_id == except_id)
                continue;

            num += m_march_param.m_resource_list[i].m_own;
        }

        return num;
    }

    void SetErrorWindow(string content, int status = 0)
    {
        Hashtable hash_table = new Hashtable();
        hash_table.Add("status", status);
        hash_table.Add("content", content);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_table);
    }

    public IEnumerator action_transport_call(Hashtable hash_param)
    {
        //取得行军参数
        m_march_param = (MarchSelectParam)hash_param["march_param"];
        //市场数据
        MarketplaceBrief market_brief = MarketplaceModel.GetMarketplaceBrief();
        // Tax per resource is the owned amount times the market's current rate taken as a percent,
        // rounded half up by adding 0.5 before the cast: 250 at rate 3 gives 7.5 + 0.5 = 8.
        m_march_param.m_tax_list = new List<Resource>();
        for (int i = 0; i < m_march_param.m_resource_list.Count; ++i)
        {
            Resource brief = m_march_param.m_resource_list[i];

            Resource tax_brief = new Resource();
            tax_brief.m_id = brief.m_id;
            tax_brief.m_own = (long)(brief.m_own * (market_brief.m_cur_tax_rate / 100f) + 0.5f);

            m_march_param.m_tax_list.Add(tax_brief);
        }
        m_march_param.m_cost_time = MarchSelectModel.GetMarchTime(ref m_march_param, ref m_march_param.m_buff);

        //行军请求
        MdNetParam mdnp = MarchSelectModel.RequestMarch(m_march_param);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp);
        // On a failed request the window rebuilds itself through action_refresh; on success it
        // closes.
        if (err_code != 0)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_refresh"));
            yield break;
        }

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));

        yield break;
    }
}
