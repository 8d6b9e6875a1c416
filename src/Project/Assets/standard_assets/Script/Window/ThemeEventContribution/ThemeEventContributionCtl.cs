/*
 * Controller for the contribution ranking window. On open it requests all event info from the
 * server and closes the window if the request returns a nonzero error code. Otherwise it passes
 * the theme event member list to the view under "member_list". Clicking a member row opens the
 * PlayerInfo window for the id carried in that row's name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ThemeEventContributionCtl : WindowBaseCtl
{

    public ThemeEventContributionCtl()
    {
    }

    IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        MdNetParam mdnp = EventModel.RequestAllEventInfo();
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp);
        // Any nonzero code broadcasts this window's own close action and returns early, so
        // RenderView is skipped and "member_list" is never added.
        if(err_code != 0)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
            yield break;
        }

		List< ThemeAlMember > member_list = ThemeEventModel.GetThemeEventAlMember();
        AddParam(hash_param, "member_list", member_list);
        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
    }

    public IEnumerator action_member_list_back_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }

    public IEnumerator action__d_member_item(Hashtable hash_param)
    {
        // The view names each row Util.AddParam(member id) + "member_item", so the first parsed
        // parameter is the member id.
        Transform m_item = (Transform)hash_param["button"];
        List<string> param = Util.GetParamList(m_item.name);
        int id = int.Parse(param[0]);
        Hashtable map = new Hashtable();
        map.Add("player_id", id);
        MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_open"), map);
        yield break;
    }
}
