/*
 * Drives a ranking window. When the window opens, or when a title-info update message arrives, it
 * requests manor info for a fixed tile id. It then reads the rank list from ManorModel and passes
 * it, with a re_pos flag, to RenderView through the shared hash_param. A failed request broadcasts
 * action_close to the current plugin. Clicking a rank item reads an alliance id from the button's
 * name and opens the alliance details window, or an error window when the id is not valid.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ManorRankCtl : WindowBaseCtl
{
    private ManorTileNeedData m_map_tile_data;
    private bool m_open_from_al = false;
    private int level = 0;


    public ManorRankCtl()
    {
    }


    /// <summary>
    /// 初始化后，执行相关处理
    /// </summary>
    /// <returns></returns>
    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
        // Registers action_refresh_detail under the ManorRank name, so every server title-info
        // update requests the data again and re-renders the list.
        MsgManager.AddListener("data:action_svr_all_title_info_update", MsgHelper.Action("ManorRank", "action_refresh_detail"));
    }

    /// <summary>
    /// 打开界面时，执行相关处理
    /// </summary>
    /// <returns></returns>
    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        // The tile data goes to the view only when the caller supplied it; otherwise
        // m_map_tile_data keeps whatever value it held before.
        if (hash_param.ContainsKey("map_tile_data"))
        {
            m_map_tile_data = (ManorTileNeedData)hash_param["map_tile_data"];
            AddParam(hash_param, "map_tile_data", m_map_tile_data);
        }

        //标记是否需要根据个人排名
        bool re_pos = true;
        if (hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }
      

        int tile_id = 2500600;
        MdNetParam mdnp = ManorModel.RequestManorInfo(tile_id);
        // The request is yielded so that the rank list read below reflects the server response.
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        int ret = NetProtocol.GetErrCode(mdnp, true);
        // A nonzero code broadcasts action_close with an empty table; execution still continues to
        // the list read and render below.
        if (ret != 0)
        {
            Hashtable hash = new Hashtable();
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), hash);
        }


        List<ManorRank> manor_rank_list = ManorModel.GetManorRankList();
        AddParam(hash_param, "manor_rank_list", manor_rank_list);
        AddParam(hash_param, "re_pos", re_pos);

        RenderView(hash_param);
    }
    /// <summary>
    /// 关闭界面时，执行相关处理
    /// </summary>
    /// <returns></returns>
    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));

        RenderView(hash_param);
    }

    public IEnumerator action_back_btn(Hashtable hash_param)
    {
        // Closing goes through the message bus, and the view is then rendered with the incoming
        // parameters.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        RenderView(hash_param);
        yield break;
    }

    private IEnumerator action_refresh_detail(Hashtable hash_param){

        ClearParam(hash_param);

        //标记是否需要根据个人排名
        bool re_pos = false;
        // Here re_pos comes from the broadcast message's table.
        if (hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }

        int tile_id = 2500600;
        MdNetParam mdnp = ManorModel.RequestManorInfo(tile_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int ret = NetProtocol.GetErrCode(mdnp, true);
        if (ret != 0)
        {
            Hashtable hash = new Hashtable();
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), hash);
        }

        List<ManorRank> manor_rank_list = ManorModel.GetManorRankList();
        AddParam(hash_param, "manor_rank_list", manor_rank_list);
        AddParam(hash_param, "re_pos", re_pos);

        RenderView(hash_param);

    }

    /// <summary>
    /// 点击名城详细
    /// </summary>
    /// <returns></returns>
    private IEnumerator action__d_rank_item(Hashtable map)
    {
        UnityEngine.Transform button = (UnityEngine.Transform)map["button"];
        // The button's name carries parameters; Util.GetParamList splits it, and the first entry
        // is taken as the alliance id.
        List<string> param = Util.GetParamList(button.name);

        int alliance_id = 0;
        // TryParse leaves alliance_id at 0 when the text is not a number, and that value then goes
        // to AllianceModel.IsValidId.
        int.TryParse(param[0], out alliance_id);

        if (AllianceModel.IsValidId(alliance_id))
        {
            Hashtable hash_table = new Hashtable();
            hash_table.Add("top", true);
            hash_table.Add("aid", alliance_id);

            MsgManager.Broadcast(MsgHelper.Action("AllianceDetails", "action_open"), hash_table);
        }
        else
        {
            Hashtable hash_table = new Hashtable();
            string content = string.Empty;
            // For an invalid id, the description for error code 20028 is shown with status 0.
            content = DocmData.GetErrorDesc(20028);

            hash_table.Add("content", content);
            hash_table.Add("status", (int)0);
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_table);
            yield break;
        }
    }
}
