/*
 * Controller for a popup where one unassigned knight is picked. The opener must pass
 * select_knight_id and may pass select_knight_callback, an action name. Checkbox clicks change
 * m_cur_select_id. The change button broadcasts the callback with knight_id. Close and cancel
 * broadcast it with an empty table, so the caller can tell that nothing was chosen, and all three
 * then close the plugin. The exp button opens the KnightExp window, whose upgrade callback reloads
 * the unassigned list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

 public class KnightSelectCtl : WindowBaseCtl {
    private List<KnightDetail> m_unassign_list;
    private int m_cur_select_id;
    private string m_select_knight_callback;

    private IEnumerator action_init(Hashtable hash_param) {
        yield return StartCoroutine(base.action_init(hash_param));
        yield break;
    }

    public override IEnumerator action_open(Hashtable hash_param) {
        yield return StartCoroutine(base.action_open(hash_param));

        // This is cast with no key check, so the opener must supply an int here. It also becomes
        // the starting selection.
        int select_knight_id = (int)hash_param["select_knight_id"];
        m_cur_select_id = select_knight_id;
        AddParam(hash_param, "select_knight_id", select_knight_id);

        // The list is cached in a field so action_knight_upgrade_callback can replace it after an
        // upgrade.
        m_unassign_list = KnightModel.GetUnAssignKnightList();
        AddParam(hash_param, "unassign_list", m_unassign_list);

        // This is reset on every open so that a callback from an earlier opener never fires.
        m_select_knight_callback = string.Empty;
        if(hash_param.ContainsKey("select_knight_callback")) {
            m_select_knight_callback = (string)hash_param["select_knight_callback"];
        }

        RenderView(hash_param);

        yield break;
    }

    public override IEnumerator action_close(Hashtable hash_param) {
        yield return StartCoroutine(base.action_close(hash_param));

        RenderView(hash_param);

        yield break;
    }

    // 关闭按钮
    public IEnumerator action_close_btn(Hashtable hash_param) {
        // 通知回调未选择武将
        if(!string.IsNullOrEmpty(m_select_knight_callback)) {
            Hashtable param = new Hashtable();
            // A table without knight_id tells the caller that no knight was chosen.
            MsgManager.Broadcast(m_select_knight_callback, param);
        }

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        RenderView(hash_param);
        yield break;
    }

    // 选择武将的选项框按钮
    public IEnumerator action_item_check_box_btn(Hashtable hash_param) {
        Transform trans = (Transform)hash_param["button"];
        // The id sits in the name of the checkbox's parent, which SetItemsListItem prefixed.
        trans = trans.parent;

        // 查找当前操作的id
        List<string> str_list = Util.GetParamList(trans.name);
        m_cur_select_id = int.Parse(str_list[0]);
        // The view's view_item_check_box_btn uses knight_id to update the checkboxes and the
        // change button state.
        AddParam(hash_param, "knight_id", m_cur_select_id);

        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_add_exp_btn(Hashtable hash_param) {
        Transform trans = (Transform)hash_param["button"];
        // The item root that carries the id is three levels above the exp button.
        trans = trans.parent.parent.parent;

        // 查找当前操作的id
        List<string> str_list = Util.GetParamList(trans.name);
        int knight_id = int.Parse(str_list[0]);

        Hashtable param = new Hashtable();
        param.Add("knight_id", knight_id);
        param.Add("upgrade_callback", MsgHelper.Action(m_cur_plugin, "action_knight_upgrade_callback"));
        MsgManager.Broadcast(MsgHelper.Action("KnightExp", "action_open"), param);

        RenderView(hash_param);
        yield break;
    }

    private IEnumerator action_knight_upgrade_callback(Hashtable hash_param) {
        m_unassign_list = KnightModel.GetUnAssignKnightList();
        // The list is read again because an upgrade can change level and exp. re_pos false keeps
        // the scroll position when the view rebuilds the page.
        AddParam(hash_param, "unassign_list", m_unassign_list);

        AddParam(hash_param, "re_pos", false);
        RenderView(hash_param);

        yield break;
    }

    // 取消按钮
    public IEnumerator action_cancel_btn(Hashtable hash_param) {
        // 通知回调未选择武将
        if (!string.IsNullOrEmpty(m_select_knight_callback)) {
            Hashtable param = new Hashtable();
            MsgManager.Broadcast(m_select_knight_callback, param);
        }

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        RenderView(hash_param);
        yield break;
    }

    // 拜访按钮
    public IEnumerator action_change_btn(Hashtable hash_param) {
        // 发送选择的武将id
        if (!string.IsNullOrEmpty(m_select_knight_callback)) {
            Hashtable param = new Hashtable();
            // If no checkbox was clicked, this is still the select_knight_id passed at open.
            param.Add("knight_id", m_cur_select_id);
            MsgManager.Broadcast(m_select_knight_callback, param);
        }

        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        RenderView(hash_param);
        yield break;
    }
}
