/*
 * Drives a language picker window for an alliance. Opening reads a selected index and a status
 * from the incoming parameters, fetches the language description list from AllianceModel, and
 * renders both. Item clicks parse the chosen index back out of a transform name and re-render with
 * the new selection. Confirm does one of two things, depending on status: it sends a
 * change-language request and then closes and triggers the Alliance manage action, or it hands the
 * index to the AllianceCreate window and closes. Closing resets both fields to zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class AllianceSelectLanguageCtl : WindowBaseCtl
{
    /// <summary>
    /// Index into the language description list. It is set on open, replaced by item clicks, sent
    /// on confirm and reset to 0 on close.
    /// </summary>
    private int m_select_language = 0;

    /// <summary>
    /// 0 sends the choice to the server in action_confrm_btn. Any other value forwards it to the
    /// AllianceCreate window instead.
    /// </summary>
    private int status = 0;
    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        List<string> m_language_list = new List<string>();
        m_language_list = AllianceModel.GetLanguageDescList();
        if (hash_param.Contains("select_id"))
        {
            m_select_language = (int)hash_param["select_id"];
        }
        if (hash_param.Contains("status"))
        {
            status = (int)hash_param["status"];
        }
        // The map is cleared before rendering, so only select_id and language_list reach the view.
        // An open without select_id keeps the current value, which close has reset to 0.
        ClearParam(hash_param);
        AddParam(hash_param, "select_id", m_select_language);
        AddParam(hash_param, "language_list", m_language_list);
        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        m_select_language = 0;
        status = 0;
        ClearParam(hash_param);
        RenderView(hash_param);
        yield break;
    }

    private IEnumerator action_confrm_btn(Hashtable param)
    {
        ClearParam(param);
        if (status == 0)
        {
            // The request is awaited before this window closes and the Alliance manage action is
            // broadcast.
            MdNetParam mdnp = AllianceModel.RequestChangeLanguage((int)m_select_language);
            yield return base.StartCoroutine(NetProtocol.SyncRequest(mdnp));
            MsgManager.Broadcast(MsgHelper.Action("AllianceSelectLanguage", "action_close"), new Hashtable());
            MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_manage_btn"), new Hashtable());
        }
        else
        {
            Hashtable hash_table = new Hashtable();
            hash_table.Add("language_id", m_select_language);
            MsgManager.Broadcast(MsgHelper.Action("AllianceCreate", "action_change_language"), hash_table);
            MsgManager.Broadcast(MsgHelper.Action("AllianceSelectLanguage", "action_close"), new Hashtable());
        }
    }

    private IEnumerator action_cancel_btn(Hashtable param)
    {
        ClearParam(param);
        MsgManager.Broadcast(MsgHelper.Action("AllianceSelectLanguage", "action_close"), new Hashtable());
        yield break;
    }

    public IEnumerator action_item_click_btn(Hashtable map)
    {
        // The index is the first parameter encoded in the parent's name. If it does not parse,
        // TryParse leaves m_select_language at 0, so the first language becomes selected.
        UnityEngine.Transform trans = (UnityEngine.Transform)map["button"];
        List<string> param = Util.GetParamList(trans.parent.name);
        int.TryParse(param[0], out m_select_language);
        AddParam(map, "select_id", m_select_language);
        RenderView(map);
        yield break;
    }

    public IEnumerator action_topright_button(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action("AllianceSelectLanguage", "action_close"), new Hashtable());
        yield break;
    }
    public IEnumerator action__d_alliance_language_item(Hashtable map)
    {
        // Same as action_item_click_btn, but the index is read from the clicked item's own name,
        // which the view builds as Util.AddParam(idx) + "alliance_language_item".
        UnityEngine.Transform trans = (UnityEngine.Transform)map["button"];
        var param = Util.GetParamList(trans.name);
        int.TryParse(param[0], out m_select_language);
        AddParam(map, "select_id", m_select_language);
        RenderView(map);
        yield break;
    }
}
