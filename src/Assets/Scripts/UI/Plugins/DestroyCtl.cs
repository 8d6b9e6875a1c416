/*
 * Drives the building removal window: when it opens it looks up the building detail by position
 * and passes it, with one item record, to the paired view. Three buttons send the same remove
 * request and differ only in removal type: plain, using an owned item, or buying and using one. On
 * a zero error code each plays a sound, asks the system plugin to refresh build progress, closes
 * the window and broadcasts any callbacks the opener passed in. When build actions are queued, the
 * blocked button instead opens a gem prompt; confirming it speeds up the first action, refreshes
 * the detail and retries the plain removal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class DestroyCtl : WindowBaseCtl
{
    /// <summary>
    /// Filled by action_can_not_destory_btn; action_instant_btn_callback reads its first entry, so
    /// it must not run before that handler.
    /// </summary>
    private List<ActionDetail> m_building_list;
    /// <summary>
    /// Gem price shown in the prompt, sent unchanged with the speed-up request so both use one
    /// figure.
    /// </summary>
    private int m_cost_gems;
    private BuildingDetail m_building_detail = new BuildingDetail();
    /// <summary>
    /// Message names from the opener's map; an empty or null value means nothing is broadcast.
    /// </summary>
    private string m_destroy_callback = string.Empty;
    private string m_pre_win_callback = string.Empty;

    public DestroyCtl()
    {
    }

    // Public Functions

    public override IEnumerator action_init(Hashtable map)
    {
        yield return StartCoroutine(base.action_init(map));
    }

    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));
        if (gameObject.activeSelf == false) gameObject.SetActive(true);

        // building_pos is required; if the key is missing, this unboxing cast throws.
        int pos = (int)map["building_pos"];
        m_building_detail = BuildingModel.GetBuildingDetailByPos(pos);

        if (map.ContainsKey("destroy_callback"))
            m_destroy_callback = (string)map["destroy_callback"];

        if (map.ContainsKey("pre_win_callback"))
            m_pre_win_callback = (string)map["pre_win_callback"];

        Item item_info = ItemModel.GetItemById(9);

        // Clears earlier render parameters so the view's view_open receives only the item record
        // and the building detail.
        ClearParam(map);
        AddParam(map, "item_info", item_info);
        AddParam(map, "building_detail", m_building_detail);
        RenderView(map);
        yield return false;
    }

    public override IEnumerator action_close(Hashtable map)
    {
        ClearParam(map);
        RenderView(map);

        yield return null;
    }

    public IEnumerator action_close_btn(Hashtable map)
    {
        ClearParam(map);
        yield return MsgManager.Broadcast(MsgHelper.Action("Destroy", "action_close"));
    }

    /// <summary>
    /// Sends a plain removal for the stored building along with its remove time and waits for the
    /// reply; on a non-zero error code nothing else happens and the window stays open.
    /// </summary>
    public IEnumerator action_can_destory_btn(Hashtable map)
    {
        MdNetParam net_param = BuildingModel.RequestRemove(m_building_detail.m_id, m_building_detail.m_pos_id,
                                (int)Const.REMOVE_TYPE.NORMAL, m_building_detail.m_remove_time);
        yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
        int err_code = NetProtocol.GetErrCode(net_param);
        if (err_code == 0)
        {
            MusicManager.Play(Enum_Music.cuihui.ToString());
            MsgManager.Broadcast(MsgHelper.Action("system", "action_refresh_build_progress"), new Hashtable());
            // Progress refresh and close come before DestroyCallback, so the opener's messages go
            // out after this window has been asked to close.
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
            DestroyCallback();
        }
    }

    /// <summary>
    /// Same flow as the plain removal but with the use-item removal type.
    /// </summary>
    public IEnumerator action_use_btn(Hashtable map)
    {
        MdNetParam net_param = BuildingModel.RequestRemove(m_building_detail.m_id, m_building_detail.m_pos_id,
                                (int)Const.REMOVE_TYPE.USE_ITEM, m_building_detail.m_remove_time);
        yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
        int err_code = NetProtocol.GetErrCode(net_param);
        if (err_code == 0)
        {
            MusicManager.Play(Enum_Music.cuihui.ToString());
            MsgManager.Broadcast(MsgHelper.Action("system", "action_refresh_build_progress"), new Hashtable());
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
            DestroyCallback();
        }
    }

    /// <summary>
    /// Same flow again with the buy-and-use removal type.
    /// </summary>
    public IEnumerator action_buy_and_use_btn(Hashtable map)
    {
        MdNetParam net_param = BuildingModel.RequestRemove(m_building_detail.m_id, m_building_detail.m_pos_id,
            (int)Const.REMOVE_TYPE.BUY_AND_USE_ITEM, m_building_detail.m_remove_time);
        yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
        int err_code = NetProtocol.GetErrCode(net_param);
        if (err_code == 0)
        {
            MusicManager.Play(Enum_Music.cuihui.ToString());
            MsgManager.Broadcast(MsgHelper.Action("system", "action_refresh_build_progress"), new Hashtable());
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
            DestroyCallback();
        }
    }

    /// <summary>
    /// Prices an instant finish of the first queued build action. It takes the seconds left,
    /// subtracts the free instant time, floors the result at 1 and converts it to gems. The
    /// prompt's ok button routes back to action_instant_btn_callback. With an empty list, nothing
    /// is shown.
    /// </summary>
    public IEnumerator action_can_not_destory_btn(Hashtable hash_param)
    {
        Hashtable map = new Hashtable();
        Item item = new Item();
         m_building_list = ActionModel.GetBuildList();
        if (m_building_list.Count > 0)
        {
            // Example: end time 1000, game time 400 and a free instant time of 300 leave 300
            // seconds to price; if the free time covered everything, the result would be raised to
            // 1.
            int time = (int)(m_building_list[0].m_time_end - TimerManager.GameTime() - DataUtil.GetFreeInstantTime());
            if (time <= 0)
            { 
               time = 1;
            }
            item.m_price = DataUtil.TimeToGem(time);
            m_cost_gems = item.m_price;
            map.Add("content", DocmData.GetLabel(16016));
            map.Add("cost_gems", item.m_price);
            map.Add("center_btn_lb", DocmData.GetLabel(16017));
            map.Add("ok_callback", MsgHelper.Action(m_cur_plugin, "action_instant_btn_callback"));
            map.Add("title", DocmData.GetLabel(16015));
            map.Add("buy_status", true);
            map.Add("consume_content", DocmData.GetLabel(16028));
            MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"),map);
            yield break;
        }
    }

    /// <summary>
    /// Runs after the prompt is confirmed. It speeds up the stored first action at the shown gem
    /// cost and stops with the prompt still open on any error. On success it closes the prompt,
    /// refreshes this window's detail, then broadcasts action_can_destory_btn so the removal goes
    /// ahead without a second click.
    /// </summary>
    private IEnumerator action_instant_btn_callback(Hashtable map)
    {
        MdNetParam mdnp = ActionModel.RequestGemSpeedUp(m_building_list[0].m_action_id, m_cost_gems);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp);
        if (err_code != 0)
            yield break;

        MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_close"));

        MsgManager.Broadcast(MsgHelper.Action("Destroy", "action_refresh_status"), new Hashtable());

        MsgManager.Broadcast(MsgHelper.Action("Destroy", "action_can_destory_btn"));
    }

    /// <summary>
    /// Both action_refresh_status and the view's countdown send a fresh detail here; it is kept and
    /// the window is rendered again with the same map.
    /// </summary>
    public IEnumerator action_refresh(Hashtable map)
    {
        m_building_detail = (BuildingDetail)map["building_detail"];
        RenderView(map);

        yield return null;
    }

    /// <summary>
    /// Re-reads the detail from the model and routes it through action_refresh, so every refresh
    /// takes the same path.
    /// </summary>
    public IEnumerator action_refresh_status(Hashtable map)
    {
        m_building_detail = BuildingModel.UpdateBuildingDetail(m_building_detail);
        Hashtable hash_table = new Hashtable();
        hash_table.Add("building_detail", m_building_detail);
        MsgManager.Broadcast(MsgHelper.Action("Destroy", "action_refresh"), hash_table);
        yield break;
    }

    /// <summary>
    /// Broadcasts the destroy callback first, then the pre-window callback, each with an empty
    /// table, and nulls each one after it is sent.
    /// </summary>
    private void DestroyCallback()
    {
        if (!string.IsNullOrEmpty(m_destroy_callback))
        {
            MsgManager.Broadcast(m_destroy_callback, new Hashtable());
            m_destroy_callback = null;
        }

        if (!string.IsNullOrEmpty(m_pre_win_callback))
        {
            MsgManager.Broadcast(m_pre_win_callback, new Hashtable());
            m_pre_win_callback = null;
        }
    }
}
