/*
 * Drives the relocation window opened for a move item. action_open records the caller's confirm,
 * cancel and callback actions, gathers the target server, the current and default coordinates and
 * the item id, and renders the view. Both submit buttons lead to action_buy_submit_btn, which
 * reads the typed server and coordinates, rejects invalid or disallowed targets and asks for
 * confirmation. The confirmed callback reads the inputs again and sends a prepare request, then a
 * move or server-change request. m_item_id is set on open and decides which checks and which
 * request apply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemlocationshiftCtl : WindowBaseCtl
{
    /// <summary>
    /// Table handed back with callback_action after a successful move; when the opener gives none
    /// it stays null and an empty Hashtable is sent instead.
    /// </summary>
    private Hashtable callback_map;

    private int m_item_id;//迁城道具的id
    private string confirm_action = string.Empty;
    private string cancel_action = string.Empty;
    private string callback_action = string.Empty;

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

        // Hashtable returns null for a missing key, so these casts leave the action strings and
        // callback_map null instead of throwing when the opener omits them.
        confirm_action = (string)map["confirm"];
        cancel_action = (string)map["cancel"];
        callback_action = (string)map["callback"];
        callback_map = (Hashtable)map["callback_map"];

        ClearParam(map);

        // Without a caller-supplied coordinate, the x and y inputs are prefilled with 1,1.
        if (map.ContainsKey("default_coord"))
        {
            AddParam(map, "default_coord", map["default_coord"]);
        }
        else
        {
            AddParam(map, "default_coord", new Coord(1, 1));
        }

        // Item id falls back to 1. The key is checked first because unboxing a missing entry with
        // (int) would throw.
        m_item_id = 1;
        if (map.ContainsKey("item_id"))
        {
            m_item_id = (int)map["item_id"];
        }

        // The server field defaults to the player's own server unless the opener names another one
        // through svr_id.
        int cur_svr_id = PlayerModel.GetSelfPlayerDetail().m_svr_id;
        if (map.ContainsKey("svr_id"))
        {
            cur_svr_id = (int)map["svr_id"];
        }
        AddParam(map, "cur_svr", cur_svr_id);
        AddParam(map, "cur_coord", CityModel.GetCurrCoord());
        AddParam(map, "item_id", m_item_id);
        RenderView(map);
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
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        RenderView(map);
        yield return null;
        
    }

    public IEnumerator action_cancel_btn(Hashtable map)
    {
        ClearParam(map);

        if (!string.IsNullOrEmpty(cancel_action))
        {
            // The opener's cancel action gets an empty table, then the window closes under the
            // fixed plugin name Itemlocationshift.
            MsgManager.Broadcast(cancel_action, new Hashtable());
        }

        yield return MsgManager.Broadcast(MsgHelper.Action("Itemlocationshift", "action_close"), null);
    }

    public IEnumerator action_use_submit_btn(Hashtable map)
    {
        // Use and buy-and-use share one path, so every submit goes through the same validation and
        // confirmation.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_buy_submit_btn"), map);
        yield break;
    }

    public IEnumerator action_buy_submit_btn(Hashtable map)
    {
        ClearParam(map);

        int k = 0;
        int x = 0;
        int y = 0;

        // The button sits five levels below the panel holding the k, x and y inputs; changing that
        // hierarchy breaks this lookup and the identical one in the callback.
        UITransform tran = new UITransform(((Transform)map["button"]).parent.parent.parent.parent.parent);

        // Text that fails to parse leaves the value at 0.
        int.TryParse(tran["k_input"]["input_desc"].text, out k);
        int.TryParse(tran["x_input"]["input_desc"].text, out x);
        int.TryParse(tran["y_input"]["input_desc"].text, out y);

        if (!(MdUtil.CheckSvrIdVaild(k) && MdUtil.CheckCoordVaild(x, y)))
        {
            //弹出提示
            SetErrorWindow(DocmData.GetErrorDesc(10155));
            yield break;
        }

        // Choosing the player's own server with MAP_ITEM_ID_1 or MAP_ITEM_ID_2 is rejected, so
        // those items here only go to another server.
        if (k == PlayerModel.GetSelfPlayerDetail().m_svr_id)//切换地图服
        {
            if (m_item_id == ItemModel.MAP_ITEM_ID_2 || m_item_id == ItemModel.MAP_ITEM_ID_1)
            {
                //弹出提示
                SetErrorWindow(DocmData.GetErrorDesc(10189));
                yield break;
            }
        }

        // IsMeetSvrChangeCondition opens its own error window, so this branch just stops.
        if (m_item_id == ItemModel.MAP_ITEM_ID_2 || m_item_id == ItemModel.MAP_ITEM_ID_1)
        {
            if(!IsMeetSvrChangeCondition())
            {
                yield break;
            }
        }
        // Water swamp targets are refused while new-player protection is on; otherwise they only
        // change the confirmation text below.
        if(MapCreater.CheckIsWaterSwamp(x,y) && UserData.IsNewHandProtecting())
        {
            SetErrorWindow(DocmData.GetErrorDesc(10232));
            yield break;
        }


        string call_back = MsgHelper.Action(m_cur_plugin, "action_buy_submit_btn_callback");
        string title = DocmData.GetLabel(61017);

        string content = string.Empty;
        if(MapCreater.CheckIsWaterSwamp(x, y))
        {
            content = DocmData.GetErrorDesc(10231);
        }
        else
        {
            content = DocmData.GetErrorDesc(10233);
        }
        Hashtable hash_param = new Hashtable();
        Transform button = (Transform)map["button"];
        // The button is passed on so the callback can find the same input fields and read them
        // again.
        hash_param.Add("button", button);
        // Nothing is sent here. The move starts only when the player confirms and ConsumeRemind
        // broadcasts action_buy_submit_btn_callback.
        MdUtil.ConsumeRemind(call_back, content, hash_param, title, string.Empty, DocmData.GetLabel(33222));
        yield break;
    }

    public IEnumerator action_buy_submit_btn_callback(Hashtable map)
    {
        int k = 0;
        int x = 0;
        int y = 0;

        // Values are read again at confirm time, not carried over from the submit step.
        UITransform tran = new UITransform(((Transform)map["button"]).parent.parent.parent.parent.parent);

        int.TryParse(tran["k_input"]["input_desc"].text, out k);
        int.TryParse(tran["x_input"]["input_desc"].text, out x);
        int.TryParse(tran["y_input"]["input_desc"].text, out y);

        long tid = CityModel.CoordToId(new Coord(x, y));
        Coord old_coord = UserData.GetBaseBasic().m_coord;
        Coord new_coord = new Coord(x, y);
        // MapModel refreshes both the old and the new cell before the request.
        MapModel.Fresh(old_coord.m_x, old_coord.m_y);
        MapModel.Fresh(new_coord.m_x, new_coord.m_y);

        MdNetParam net_map = null;
        int err_code = 0;
        // The Mask stays open through both requests, which is why each request turns off its own
        // mask; every exit below closes the Mask again.
        MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"), null);

        net_map = ItemModel.GetMovePrepareParam(m_item_id, k);
        net_map.m_show_mask = false;
        yield return StartCoroutine(NetProtocol.SyncRequest(net_map));
        // A failed prepare closes the whole window, while a failure in the later move request
        // leaves the window open for another try.
        err_code = NetProtocol.GetErrCode(net_map, true);
        if (err_code != 0)
        {
            MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), null);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
            yield break;
        }
        // Prepare delay in seconds from UserData; with 0 or less the move request follows at once.
        int wait_time = UserData.GetMoveCityPrepareTime();
        
        if(wait_time>0)
        {
            yield return new WaitForSeconds(wait_time);
        }

        // These four item ids take the server-change request, which carries the target server k.
        // All other items move within the current map using the tile id from CityModel.CoordToId.
        if (m_item_id == ItemModel.MAP_ITEM_ID_2 || m_item_id == ItemModel.MAP_ITEM_ID_1
            || m_item_id == ItemModel.MAP_ITEM_ID_CHANGE_SVR_ONLY_TO_WILD || m_item_id == ItemModel.MAP_ITEM_ID_CHANGE_SVR_ONLY_TO_CITY)
        {
            net_map = ItemModel.GetMoveSvrChangeParam(k, old_coord, new_coord, m_item_id);
            yield return StartCoroutine(NetProtocol.SyncRequest(net_map));
            err_code = NetProtocol.GetErrCode(net_map, true);
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), null);
                yield break;
            }
        }
        else
        {
            net_map = ItemModel.GetMoveParam(tid, old_coord, new_coord);
            net_map.m_show_mask = false;
            yield return StartCoroutine(NetProtocol.SyncRequest(net_map));
            err_code = NetProtocol.GetErrCode(net_map, true);
            if (err_code != 0)
            {
                MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), null);
                yield break;
            }
        }

        //开启倒计时界面

        if (m_item_id == ItemModel.MAP_ITEM_ID_CHANGE_SVR_ONLY_TO_WILD)
        {
            // The countdown opens only for the wild-only server-change item, and only when k
            // differs from the player's m_kindom_id.
            if (k != PlayerModel.GetSelfPlayerDetail().m_kindom_id)
            {
                MsgManager.Broadcast(MsgHelper.Action("CountDown", "action_open"), null);
            }
        }

        MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), null);
        // After success the window closes, city distances are updated and then the opener's
        // callback runs.
        MsgManager.Broadcast("system:action_update_city_distance", null);
        MsgManager.Broadcast(MsgHelper.Action("Itemlocationshift", "action_close"), null);
        if (!string.IsNullOrEmpty(callback_action))
        {
            if(callback_map != null)
            {
                MsgManager.Broadcast(callback_action, callback_map);
            }
            else {
                MsgManager.Broadcast(callback_action, new Hashtable());
            }
        }
    }

    /// <summary>
    /// Opens the shared Error window with the given text; status defaults to 0.
    /// </summary>
    private void SetErrorWindow(string content, int status = 0)
    {
        Hashtable error_map = new Hashtable
        {
            {"status", status},
            {"content", content},
        };
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), error_map);
    }

	 /// <summary>
    /// 检查是否满足使用道具的条件
    /// </summary>
    /// <returns></returns>
    private bool IsMeetSvrChangeCondition()
    {
        //检查物品数量
        if (ItemModel.GetItemOwn(ItemModel.MAP_ITEM_ID_2) <= 0 && ItemModel.GetItemOwn(ItemModel.MAP_ITEM_ID_1) <= 0)
        {
            // The check passes when the player owns at least one of MAP_ITEM_ID_1 or
            // MAP_ITEM_ID_2, whichever of the two is in use. With neither owned, an error window
            // opens and false is returned.
            SetErrorWindow(DocmData.GetErrorDesc(10164));
            return false;
        }
        return true;
    }
}
