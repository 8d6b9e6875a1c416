/*
 * Controls the dialog that changes the relation between the player's alliance and another one.
 * action_open stores the target alliance id, owner id and starting relation. The three select
 * buttons only change cur_select_diplomacy and re-render; nothing is sent before confirm. Each
 * render passes "al_relation" and "not_change", so the view can mark the choice and switch the
 * confirm button. Confirm sends the new relation and broadcasts the data-channel diplomacy change,
 * which AllianceDetailsCtl's listener turns into closing the details window. It then closes this
 * dialog.
 */
using System.Collections;

public class AllianceDiplomacyCtl : WindowBaseCtl
{
    private int aid;
    /// <summary>
    /// The relation at open; cur_select_diplomacy is compared with it to decide whether confirm has
    /// anything to send.
    /// </summary>
    private int orig_select_diplomacy;
    private int cur_select_diplomacy;
    private int owner_id;

    private string m_action_callback;
    private Hashtable m_call_back_param;

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        // -1 marks a missing id, and confirm does nothing while aid or owner_id is -1.
        aid = -1;
        if (hash_param.ContainsKey("aid"))
        {
            aid = (int)hash_param["aid"];
        }

        orig_select_diplomacy = 0;
        if (hash_param.ContainsKey("al_relation"))
        {
            orig_select_diplomacy = (int)hash_param["al_relation"];
        }

        owner_id = -1;
        if (hash_param.ContainsKey("owner_id"))
        {
            owner_id = (int)hash_param["owner_id"];
        }
        m_action_callback = string.Empty;
        if (hash_param.ContainsKey("callback"))
        {
            m_action_callback = (string)hash_param["callback"];
        }
        m_call_back_param = new Hashtable();
        if (hash_param.ContainsKey("callback_param"))
        {
            m_call_back_param = (Hashtable)hash_param["callback_param"];
        }

        ClearParam(hash_param);
        // The selection starts at the original relation, so the first render shows not_change as
        // true.
        cur_select_diplomacy = orig_select_diplomacy;
        AddParam(hash_param, "al_relation", orig_select_diplomacy);
        AddParam(hash_param, "not_change", IsDiplomacyNotChange());

        RenderView(hash_param);
        yield break;
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        if (!string.IsNullOrEmpty(m_action_callback))
        {
            MsgManager.Broadcast(m_action_callback, m_call_back_param);
        }
        ClearParam(hash_param);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_close_button(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action("AllianceDiplomacy", "action_close"), new Hashtable());
        yield break;
    }

    IEnumerator action_confirm_btn(Hashtable param)
    {
        ClearParam(param);

        if (aid == -1 || owner_id == -1)
            yield break;

        // An unchanged choice shows error description 10150 in the Error window instead of sending
        // a request.
        if (IsDiplomacyNotChange() == true)
        {
            Hashtable hash = new Hashtable();
            hash.Add("content", DocmData.GetErrorDesc(10150));
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash);
            yield break;
        }

        MdNetParam mdnp = AllianceModel.RequestSetRelation(aid, cur_select_diplomacy, owner_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

        Hashtable hash_table = new Hashtable();
        hash_table.Add("aid", aid);
        hash_table.Add("re_pos", true);
        // This broadcast and the close run after the request returns, without reading its error
        // code.
        MsgManager.Broadcast(MsgHelper.Action("data", "action_alliance_diplomacy_change"), new Hashtable());
        MsgManager.Broadcast(MsgHelper.Action("AllianceDiplomacy", "action_close"), new Hashtable());
         
        yield break;
    }

    IEnumerator action_cancel_btn(Hashtable param)
    {
        ClearParam(param);
        MsgManager.Broadcast(MsgHelper.Action("AllianceDiplomacy", "action_close"), new Hashtable());
        yield break;
    }

    IEnumerator action_friend_select_btn(Hashtable map)
    {
        cur_select_diplomacy = 3;
        AddParam(map, "al_relation", cur_select_diplomacy);
        AddParam(map, "not_change", IsDiplomacyNotChange());
        RenderView(map);
        yield break;
    }

    IEnumerator action_hostility_select_btn(Hashtable map)
    {
        cur_select_diplomacy = 1;
        AddParam(map, "al_relation", cur_select_diplomacy);
        AddParam(map, "not_change", IsDiplomacyNotChange());
        RenderView(map);
        yield break;
    }

    IEnumerator action_normal_select_btn(Hashtable map)
    {
        cur_select_diplomacy = 0;

        AddParam(map, "al_relation", cur_select_diplomacy);
        AddParam(map, "not_change", IsDiplomacyNotChange());
        RenderView(map);
        yield break;
    }

    bool IsDiplomacyNotChange()
    {
        // A start of 2 with the friend choice (3) also counts as unchanged. From 2, pressing
        // friend leaves confirm disabled, while normal (0) or hostility (1) enables it.
        return cur_select_diplomacy == orig_select_diplomacy || (orig_select_diplomacy == 2 && cur_select_diplomacy == 3);
    }
}
