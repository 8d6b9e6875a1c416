/*
 * Runs the alliance flag selection window's controller. On open it reads options from the message:
 * whether editing is allowed, a callback message, and whether the flag was just changed. It loads
 * the icon list and the current flag id, which becomes both the saved and the selected flag.
 * Clicking or dragging an icon updates the selection from the button's name. Buying sends a change
 * request only when the selection differs, then reopens this window marked as changed, so that
 * closing it also reopens the Alliance window.
 */
using System.Collections;
using System.Collections.Generic;

public class AllianceChangeFlagCtl : WindowBaseCtl
{
    /// <summary>
    /// The alliance's flag id when the window opened; action_buy_use_btn compares the selection
    /// with it.
    /// </summary>
    private int m_flag_icon_id;
    /// <summary>
    /// Set only by a reopen after a successful change; on close it triggers reopening the Alliance
    /// window with re_pos false.
    /// </summary>
    private bool m_change = false;
    /// <summary>
    /// A message name broadcast on close. It is reset on every open without a callback, so an
    /// earlier callback is never reused.
    /// </summary>
    private string callback = string.Empty;

    private int m_last_select_id = 1;
    public AllianceChangeFlagCtl()
    {

    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);
        // Editing is allowed unless the message explicitly says otherwise.
        bool can_edit = true;

        if (hash_param.ContainsKey("can_edit"))
        {
            can_edit = (bool)hash_param["can_edit"];
        }
        if (hash_param.ContainsKey("callback"))
        {
            callback = (string)hash_param["callback"];

        } else
        {
            callback = string.Empty;
        }

        m_change = false;
        if (hash_param.ContainsKey("flag_change"))
        {
            m_change = (bool)hash_param["flag_change"];
        }

        List<SelectIconItem> icon_list = AllianceModel.GetAllianceFlagIconList();
        int gems = GameData.GetBasicFactor(46);

        int idx = AllianceModel.GetSelfAlliance().m_flag_id;
        m_flag_icon_id = idx;
        // Both start at the current flag, so buying right after opening sends nothing.
        m_last_select_id = idx;

        AddParam(hash_param, "gems", gems);
        AddParam(hash_param, "icon_list", icon_list);
        AddParam(hash_param, "select_idx", idx);
        AddParam(hash_param, "can_edit", can_edit);

        RenderView(hash_param);
        yield break;
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        ClearParam(hash_param);
        if (!string.IsNullOrEmpty(callback))
        {
            // The stored callback is broadcast with no parameters before the Alliance reopen
            // below.
            MsgManager.Broadcast(callback, null);
        }

        if (m_change)
        {
            Hashtable hash = new Hashtable();
            hash.Add("re_pos", false);
            MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_open"), hash);
        }

        RenderView(hash_param);
        yield break;
    }

    IEnumerator action_topright_button(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("AllianceChangeFlag", "action_close"), null);

        yield break;
    }

    IEnumerator action_buy_use_btn(Hashtable hash_param)
    {
        // An unchanged selection returns without a request.
        if (m_last_select_id == m_flag_icon_id)
        {//值没改变不提交
            yield break;
        }
        int new_icon_id = m_last_select_id;
        int gems = GameData.GetBasicFactor(46);
        // The cost passed is basic factor 46, the same value given to the view as "gems" on open.
        MdNetParam mdnp = AllianceModel.RequestChangeAllianceFlagIcon(new_icon_id, 1, (int)gems, -1);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int error_code = NetProtocol.GetErrCode(mdnp, true);
        if (0 == error_code)
        {//成功了
            Hashtable hash = new Hashtable();
            // The callback is carried into the reopen so it still fires when the window finally
            // closes.
            hash.Add("callback", callback);
            hash.Add("flag_change", true);
            MsgManager.Broadcast(MsgHelper.Action("AllianceChangeFlag", "action_open"), hash);
        }
        yield break;
    }

    IEnumerator action_use_btn(Hashtable hash_param)
    {
        yield break;

    }

    IEnumerator action__d__d_flag_change_list_item(Hashtable hash_param)
    {

        if( AddButtonParam(hash_param) )
        {
            RenderView(hash_param);
        }
        yield break;
    }

    IEnumerator action_drag_big_icon(Hashtable hash_param)
    {
        if (AddButtonParam(hash_param))
        {
            RenderView(hash_param);
        }
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// Reads the selection from the clicked button's name. It needs at least two parameters: the
    /// list index, then the icon id. For example, parameters "3" and "12" select index 3 with id
    /// 12. With fewer, it returns false, the selection stays as it was and the caller skips
    /// rendering. int.Parse throws on a non-numeric entry.
    /// </summary>
    private bool AddButtonParam(Hashtable hash_param)
    {
        UnityEngine.Transform trans = (UnityEngine.Transform)hash_param["button"];
        List<string> str_list = Util.GetParamList(trans.name);
        if (str_list.Count <= 1)
        {
            return false;
        }

        int cur_idx = int.Parse(str_list[0]);
        int cur_id = int.Parse(str_list[1]);
        m_last_select_id = cur_id;

        // Clears the shared parameters so only the new index and id reach the view.
        ClearParam(hash_param);

        AddParam(hash_param, "cur_idx", cur_idx);
        AddParam(hash_param, "cur_id", cur_id);

        return true;
    }
    
  
}
