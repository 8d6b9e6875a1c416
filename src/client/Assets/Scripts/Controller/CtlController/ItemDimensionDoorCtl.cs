/*
 * Drives a province-picker window that moves the player's base coordinate to a random spot in the
 * chosen province. Open stores the caller's cancel and callback action strings and the province
 * list, then selects the first province. Row clicks update the selection in m_last_select_id,
 * which the move callback later reads. Submit asks for confirmation; its callback runs a prepare
 * request, a server-given wait and a random-move request, then refreshes both map cells and calls
 * back the caller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemDimensionDoorCtl : WindowBaseCtl
{
    /// <summary>
    /// Passed unchanged to callback_action after a successful move; when null, an empty Hashtable
    /// is sent instead.
    /// </summary>
    private Hashtable callback_param;

    private string confirm_action = string.Empty;
    private string cancel_action = string.Empty;
    private string callback_action = string.Empty;

    private int m_last_select_id = 0;

    public override IEnumerator action_init(Hashtable map)
    {
        yield return StartCoroutine(base.action_init(map));
    }

    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        // Missing keys cast to null, and null action strings are skipped later by the
        // IsNullOrEmpty checks.
        confirm_action = (string)map["confirm"];
        cancel_action = (string)map["cancel"];
        callback_action = (string)map["callback"];
        callback_param = (Hashtable)map["callback_param"];
        
        List<province> province_list = ItemModel.GetProvinceList();
        ClearParam(map);
        // The default selection is the first province, so the list needs at least one entry.
        m_last_select_id = int.Parse(province_list[0].id);
        AddParam(map, "province_list", province_list);
        AddParam(map, "m_last_select_id", m_last_select_id);
        
        RenderView(map);
    }

    public override IEnumerator action_close(Hashtable map)
    {
        ClearParam(map);
        RenderView(map);

        yield return null;
    }

    public IEnumerator action_cancel_btn(Hashtable map)
    {
        ClearParam(map);

        if (!string.IsNullOrEmpty(cancel_action))
        {
            MsgManager.Broadcast(cancel_action, new Hashtable());
        }

        yield return MsgManager.Broadcast(MsgHelper.Action("ItemDimensionDoor", "action_close"), null);
    }

    IEnumerator action__d_province_item(Hashtable map)
    {
        Transform m_item = (Transform)map["button"];
        // The row id was encoded into the button name by the view's SetProvinceValue through
        // Util.AddParam, and is read back here.
        List<string> param = Util.GetParamList(m_item.name);
        int id = int.Parse(param[0]);

        m_last_select_id = id;

        ClearParam(map);
        // Only the selection is sent, without "province_list", so the view redraws its existing
        // list without sorting.
        AddParam(map, "m_last_select_id", m_last_select_id);
        RenderView(map);

        yield return false;
    }

    public IEnumerator action_submit_btn(Hashtable map)
    {
        ClearParam(map);

        string call_back = MsgHelper.Action(m_cur_plugin, "action_submit_btn_callback");
        string title = DocmData.GetLabel(61017);
        string content = DocmData.GetErrorDesc(10233);

        Hashtable hash_param = new Hashtable();
        Transform button = (Transform)map["button"];
        hash_param.Add("button", button);
        // On confirmation the remind dialog broadcasts action_submit_btn_callback with hash_param.
        MdUtil.ConsumeRemind(call_back, content, hash_param, title, string.Empty, DocmData.GetLabel(33222));
        yield break;
    }

    public IEnumerator action_submit_btn_callback(Hashtable map)
    {
        // The province is taken from the selection current at confirmation time.
        string ProvinceId = m_last_select_id.ToString();

        BaseBasic basic_info = UserData.GetBaseBasic();
        // The old coordinate is captured before any request so both the old and the new map cells
        // can be refreshed afterwards.
        Coord old_coord = basic_info.m_coord;

        // One mask covers the whole sequence, so each request's own mask is turned off. Every exit
        // after this point closes the mask.
        MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"), null);

        MdNetParam net_param = ItemModel.GetMovePrepareParam(0, UserData.GetServerId());
        net_param.m_show_mask = false;
        int try_time = 3;
        int err_code = 0;
        yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
        err_code = NetProtocol.GetErrCode(net_param, true);
        if (err_code != 0)
        {
            MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), null);
            yield break;
        }

        // Server-supplied wait in seconds between the prepare and move requests; zero or less
        // skips the wait.
        int wait_time = UserData.GetMoveCityPrepareTime();

        if (wait_time > 0)
        {
            yield return new WaitForSeconds(wait_time);
        }

        net_param = ItemModel.GetMoveParamRandom(ProvinceId);
        net_param.m_show_mask = false;

        yield return StartCoroutine(NetProtocol.SyncRequest(net_param));

        err_code = NetProtocol.GetErrCode(net_param, true);
        MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), null);
        if (err_code != 0)
        {
            yield break;
        }

        // After a successful move the base info already holds the new coordinate.
        Coord new_coord = UserData.GetBaseBasic().m_coord;

        MapModel.Fresh(old_coord.m_x, old_coord.m_y);
        MapModel.Fresh(new_coord.m_x, new_coord.m_y);

        MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
        MsgManager.Broadcast("system:action_update_city_distance", null);

        MsgManager.Broadcast(MsgHelper.Action("ItemDimensionDoor", "action_close"), null);
        // The caller's callback fires only after a successful move, never on request errors.
        if (!string.IsNullOrEmpty(callback_action))
        {
            if (callback_param != null)
            {
                MsgManager.Broadcast(callback_action, callback_param);
            }
            else
            {
                MsgManager.Broadcast(callback_action, new Hashtable());
            }
        }
    }
}
