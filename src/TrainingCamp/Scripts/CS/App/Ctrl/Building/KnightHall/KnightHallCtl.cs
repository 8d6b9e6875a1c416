/*
 * Controller for the knight hall panel, driven by string-named actions sent through MsgManager.
 * Opening works out a status, where 0 means the knight list and any other value means positions.
 * The view then broadcasts action_heroes_btn or action_position_btn, which load lists from
 * KnightModel and pass them to the view through RenderView. Item buttons find their ids by parsing
 * the names of their ancestor transforms. They open the KnightAssign or KnightDetail windows and
 * pass the name of a callback action, and the callback rebroadcasts a list action with re_pos
 * false. Unassigning has two steps: the button stores the position id in a field, and a second
 * action sends the request and then refreshes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KnightHallCtl : BuildingBaseCtl {
    // 最近要被卸下的城内武将
    private int m_cur_unassign_pos_id = 0;

    // --------------------------- LOGIC -------------------------
    // 初始加载
    public override IEnumerator action_init(Hashtable hash_param) {
        // The base init finishes first. A knight list update from data then triggers
        // action_knight_upgrade_callback, which reloads the list and selects the knight tab.
        yield return StartCoroutine(base.action_init(hash_param));
        // 订阅武将数据更新
        MsgManager.AddListener(MsgHelper.Action("data", "action_svr_knight_list_update"), MsgHelper.Action("KnightHall", "action_knight_upgrade_callback"), false);        

        yield break;
    }

    // 打开武将系统面板
    public override IEnumerator action_open(Hashtable hash_param) {
        yield return StartCoroutine(base.action_open(hash_param));

        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }

        // Status is read back from the incoming table after ClearParam and added again, because
        // view_open casts map["status"] without checking for it. A missing status becomes 0, the
        // knight list.
        ClearParam(hash_param);
        int status = 0;
        if (hash_param.ContainsKey("status")) {
            status = (int)hash_param["status"];
        }
        AddParam(hash_param, "status", status);

        RenderView(hash_param);        
    }

    public override IEnumerator action_close(Hashtable hash_param) {
        yield return StartCoroutine(base.action_close(hash_param));

        // Clearing before RenderView lets the view's close run with no leftover parameters.
        ClearParam(hash_param);
        RenderView(hash_param);

        yield break;
    }

    private IEnumerator action_back_btn(Hashtable hash_param) {
        // The panel closes itself by broadcasting its own close action instead of calling
        // action_close directly.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }


    private IEnumerator action_no_pos_icon(Hashtable hash_param) {
        ClearParam(hash_param);

        // 查找id
        Transform btn_trans = (Transform)hash_param["button"];
        // The item root is two levels above the button. Its name starts with the position id that
        // SetPositionListInfo added with Util.AddParam.
        Transform item_trans = btn_trans.parent.parent;
        int pos_id = int.Parse((Util.GetParamList(item_trans.name))[0]);

        // 打开任命弹窗
        Hashtable param = new Hashtable();
        param.Add("pos_id", pos_id);
        // The assign window gets the name of action_knight_assign_callback, so it can trigger a
        // refresh of the position list without a reference to this controller.
        param.Add("assign_callback", MsgHelper.Action(m_cur_plugin, "action_knight_assign_callback"));
        MsgManager.Broadcast(MsgHelper.Action("KnightAssign", "action_open"), param);

        // The view's view_no_pos_icon records this id in m_cur_assign_pos_id.
        AddParam(hash_param, "pos_id", pos_id);
        RenderView(hash_param);
        yield break;
    }

    // 武将升级成功后回调
    private IEnumerator action_knight_upgrade_callback(Hashtable hash_param) {
        Hashtable param = new Hashtable();
        // With re_pos false the view keeps the current scroll position instead of jumping back
        // while it reloads.
        param.Add("re_pos", false);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_heroes_btn"), param);

        yield break;
    }

    // 更新之前武将数据
    private IEnumerator action_knight_assign_callback(Hashtable hash_param) {
        Hashtable param = new Hashtable();
        param.Add("re_pos", false);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_position_btn"), param);

        yield break;
    }

    private IEnumerator action_unassign_btn(Hashtable hash_param) {
        // 查找当前操作的id
        Transform btn_trans = (Transform)hash_param["button"];
        // The unassign button sits four levels below the position item whose name holds the id.
        Transform item_trans = btn_trans.parent.parent.parent.parent;
        m_cur_unassign_pos_id = int.Parse((Util.GetParamList(item_trans.name))[0]);

        // The confirm step is a separate action and reads m_cur_unassign_pos_id, so that field
        // must be set before this broadcast.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_unassign_btn_callback"), new Hashtable());

        yield break;
    }

    // 卸任弹窗里的卸任按钮回调
    private IEnumerator action_unassign_btn_callback(Hashtable hash_param) {
        KnightPosition pos = KnightModel.GetKnightPosition(m_cur_unassign_pos_id);

        // Nothing is sent for an empty position, which goes straight to the refresh below.
        KnightDetail knight_detail = pos.m_assigned_knight_detail;

        // 已经有武将
        if(knight_detail.m_is_assigned) {
            // 向服务器发送卸任协议
            MdNetParam net_param = KnightModel.RequestUnAssignKnight(knight_detail.m_id);
            // Waits for the server reply. Any nonzero error code ends the action with no refresh.
            yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
            int result = NetProtocol.GetErrCode(net_param, true);

            if (result != 0) {
                yield break;
            }
        }

        // 刷下界面
        Hashtable param = new Hashtable();
        param.Add("re_pos", false);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_position_btn"), param);

        yield break;
    }

    private IEnumerator action__d_hero_item(Hashtable hash_param) {
        Transform btn_trans = (Transform)hash_param["button"];
        List<string> str_list = Util.GetParamList(btn_trans.name);
        // The item's own name starts with the knight id, which SetKnightListInfo set as
        // AddParam(id) + "hero_item".
        int knight_id = int.Parse(str_list[0]);

        Hashtable param = new Hashtable();
        param.Add("knight_id", knight_id);
        param.Add("upgrade_callback", MsgHelper.Action(m_cur_plugin, "action_knight_upgrade_callback"));
        MsgManager.Broadcast(MsgHelper.Action("KnightDetail", "action_open"), param);

        RenderView(hash_param);

        yield break;
    }

    private IEnumerator action_heroes_btn(Hashtable hash_param) {
        ClearParam(hash_param);

        // re_pos is passed on only when it was given. Otherwise the view treats it as true.
        if (hash_param.ContainsKey("re_pos")) {
            AddParam(hash_param, "re_pos", (bool)hash_param["re_pos"]);
        }

        List<KnightDetail> hero_list = KnightModel.GetKnightList();
        AddParam(hash_param, "hero_list", hero_list);

        RenderView(hash_param);

        yield break;
    }

    private IEnumerator action_position_btn(Hashtable hash_param) {
        ClearParam(hash_param);

        // The default is true, so opening the tab normally repositions the list. Callbacks pass
        // false to keep it in place.
        bool re_pos = true;
        if (hash_param.ContainsKey("re_pos")) {
            re_pos = (bool)hash_param["re_pos"];
        }

        List<KnightPosition> hero_position_list = KnightModel.GetKnightPositionList();
        AddParam(hash_param, "position_list", hero_position_list);
        AddParam(hash_param, "re_pos", re_pos);
        RenderView(hash_param);

        yield break;
    }
}
