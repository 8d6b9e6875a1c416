/*
 * Drives the dialog for changing one alliance member's position or kicking them. action_open
 * stores the member and starts the picked rank at the member's current position. Row clicks update
 * m_target_user_pos. The assign button then asks for confirmation, reports a full rank, or goes
 * straight to action_change_pos. A successful change broadcasts the position-change data event,
 * and every close fires the callback message the opener supplied, with its parameters.
 */
using System.Collections;
public class AllianceManagePositionCtl : WindowBaseCtl
{
    /// <summary>
    /// The member being edited; kick and position requests use its user id, and its position id is
    /// the current rank sent with a change.
    /// </summary>
    private PlayerDetail m_player;
    /// <summary>
    /// Rank currently picked in the list; it equals the member's own rank until a row is clicked.
    /// </summary>
    private int m_target_user_pos;
    /// <summary>
    /// Message name broadcast on close; empty means no callback.
    /// </summary>
    private string m_action_callback;
    private Hashtable m_call_back_param = null;
    #region Property


    #endregion // Property

    #region Function
    public static void Init()
    {
        // Any alliance position change, including the one this dialog sends, closes the dialog.
        MsgManager.AddListener(MsgHelper.Action(ActionGroup.DATA, DataAction.ACTION_ALLIANCE_POS_CHANGE), MsgHelper.Action(ActionGroup.ALLIANCE_MANAGE_POSITION, ActionEvent.CLOSE), false);
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        m_player = (PlayerDetail)hash_param[ActionParam.PLAYER];
        m_target_user_pos = m_player.m_alliance_position_id;
        m_action_callback = string.Empty;
        if (hash_param.ContainsKey(ActionParam.CALLBACK))
        {
            m_action_callback = (string)hash_param[ActionParam.CALLBACK];
        }
        // Replaced on every open, so a previous opener's parameters are never reused.
        m_call_back_param = new Hashtable();
        if (hash_param.ContainsKey(ActionParam.CALLBACK_PARAM))
        {
            m_call_back_param = (Hashtable)hash_param[ActionParam.CALLBACK_PARAM];
        }
        // Only the player reaches the view.
        ClearParam(hash_param);
        AddParam(hash_param, ActionParam.PLAYER, m_player);
        RenderView(hash_param);

    }

    #endregion // Function

    #region  event function
    public override IEnumerator action_close(Hashtable hash_param)
    {
        // Runs on every close path, so the opener hears back whether the member was changed,
        // kicked or left alone.
        if (!string.IsNullOrEmpty(m_action_callback))
        {
            MsgManager.Broadcast(m_action_callback, m_call_back_param);
        }
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_close_button(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action(ActionGroup.ALLIANCE_MANAGE_POSITION, ActionEvent.CLOSE), new Hashtable());
        yield break;
    }

    IEnumerator action_kick_btn(Hashtable map)
    {
        Hashtable err_param = new Hashtable();
        err_param.Add(ActionParam.CONTENT, DocmData.GetLabel(28131));
        err_param.Add(ActionParam.BUTTON_NUM, 2);
        err_param.Add(ActionParam.LEFT_BTN_LB, DocmData.GetLabel(17));
        err_param.Add(ActionParam.RIGHT_BTN_LB, DocmData.GetLabel(28130));
        // The prompt's right button calls back into this plugin's action_kick_callback.
        err_param.Add(ActionParam.RIGHT_CALLBACK, MsgHelper.Action(m_cur_plugin, ActionEvent.ACTION_KICK_CALLBACK));
        MsgManager.Broadcast(MsgHelper.Action(ActionGroup.PROMPT_INFO, ActionEvent.OPEN), err_param);
        yield break;
    }

    IEnumerator action_kick_callback(Hashtable map)
    {
        MdNetParam mdnp = AllianceModel.RequestKick(m_player.m_user_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int ret = NetProtocol.GetErrCode(mdnp);
        // The kick data event and the close are broadcast only after the request returns.
        MsgManager.Broadcast(MsgHelper.Action(ActionGroup.DATA, DataAction.ACTION_ALLIANCE_KICK_MEMBER), null);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, ActionEvent.CLOSE), new Hashtable());
    }

    IEnumerator action__d_pos_item(Hashtable map)
    {
        UnityEngine.Transform tran = (UnityEngine.Transform)map[ActionParam.BUTTON];
        string item_name = tran.name;
        System.Collections.Generic.List<string> param_list = Util.GetParamList(item_name);
        int pos = 0;
        // A name whose first parameter is not a number gives rank 0, because TryParse sets its
        // output to zero on failure.
        int.TryParse(param_list[0], out pos);
        m_target_user_pos = pos;
        AddParam(map, ActionParam.POS, pos);
        RenderView(map);
        yield break;
    }

    IEnumerator action_assign_btn(Hashtable map)
    {
        // Choosing the chancellor rank always goes through a confirmation whose right button
        // triggers action_change_pos.
        if (m_target_user_pos == (int)ALLIANCE_RANK.ALLIANCE_CHANCELLOR)
        {
            Hashtable hash = new Hashtable();
            hash.Add(ActionParam.CONTENT, DocmData.GetErrorDesc(10149));
            hash.Add(ActionParam.BUTTON_NUM, 2);
            hash.Add(ActionParam.RIGHT_CALLBACK, MsgHelper.Action(m_cur_plugin, ActionEvent.ACTION_CHANGE_POS));
            MsgManager.Broadcast(MsgHelper.Action(ActionGroup.ERROR, ActionEvent.OPEN), hash);
        }
        else if (AllianceModel.GetAlliancePosNum(m_target_user_pos) >= AllianceModel.GetAlliancePosNumLimit(m_target_user_pos, false))
        {
            // Reached when the chosen rank already holds its member limit; the error text is
            // filled with the rank's name, or an empty name if no position record exists.
            Hashtable hash = new Hashtable();
            DocmBaseData.AlliancePosition alliance_position = new DocmBaseData.AlliancePosition();
            string name = string.Empty;
            if (DocmData.TryAlliancePositionById(m_target_user_pos, ref alliance_position))
            {
                name = alliance_position.name;
            }
            hash.Add(ActionParam.CONTENT, DocmData.GetEscLabel(DocmData.GetErrorDesc(10152), name));
            MsgManager.Broadcast(MsgHelper.Action(ActionGroup.ERROR, ActionEvent.OPEN), hash);
        }
        else
        {
            // Sent with a null map, since action_change_pos reads only fields.
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, ActionEvent.ACTION_CHANGE_POS), null);
        }
        yield break;
    }

    IEnumerator action_change_pos(Hashtable map)
    {
        // Sends both the member's current rank and the target rank.
        MdNetParam mdnp = AllianceModel.RequestMemberPosition(m_player.m_user_id, m_player.m_alliance_position_id, (int)m_target_user_pos);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int ret = NetProtocol.GetErrCode(mdnp);
        // On a nonzero error code nothing is broadcast, and the dialog stays open.
        if (ret == 0)
        {
            Hashtable param = new Hashtable();
            param.Add(ActionParam.USER_ID, m_player.m_user_id);
            MsgManager.Broadcast(MsgHelper.Action(ActionGroup.DATA, DataAction.ACTION_ALLIANCE_POS_CHANGE), param);
            MsgManager.Broadcast(MsgHelper.Action(ActionGroup.ALLIANCE_MANAGE_POSITION, ActionEvent.CLOSE), new Hashtable());
        }
    }
    #endregion
}
