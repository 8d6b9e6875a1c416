/*
 * Controls the avatar picker. On open it gathers the player's icon list, item 216 and the current
 * icon id, and tells the view what to select. Clicks on list items update the remembered choice,
 * and the use and buy-use buttons send a synchronous change request for that choice. On success
 * the window closes, and closing broadcasts lord_icon_change only when the chosen id differs from
 * the one set at open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#region include namesapce
#endregion

/// <summary>
/// 規則：private函數在前、public函數在後、Action_target在最後
/// </summary>
public class PlayerAvatarChangeCtl : WindowBaseCtl
{
    /// <summary>
    /// Icon id of the last clicked item, sent by both change requests.
    /// </summary>
    private int m_last_select_id;
    private int m_cur_id;
    private bool m_is_change;

    #region base
    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));

        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        List<SelectIconItem> icon_list = PlayerModel.GetPlayerIconList();
        Item item = ItemModel.GetItemById(216);
        m_cur_id = PlayerModel.GetSelfPlayerDetail().m_player_icon_id;
        int using_idx = m_cur_id;
        
        bool is_open_from_info = true;
        if (map.ContainsKey("select_id"))
        {
            m_cur_id = (int)map["select_id"];
        }
        m_last_select_id = m_cur_id;
        // A select_id larger than the icon count is treated as an icon id rather than a list
        // index, so the view matches it against each icon's m_id. Example: 10 icons with select_id
        // 25 gives false, while select_id 4 keeps true.
        if(m_cur_id > icon_list.Count)
        {
            is_open_from_info = false;
        }

        if (icon_list.Count < 1)
        {
            yield break;
        }
        m_is_change = false;


        AddParam(map, "icon_list", icon_list);
        AddParam(map, "item", item);
        AddParam(map, "select_idx", m_cur_id);
        AddParam(map, "using_idx", using_idx);
        AddParam(map, "is_open_from_info", is_open_from_info);

        RenderView(map);

        yield break;
    }

    public override IEnumerator action_close(Hashtable map)
    {
        if (m_is_change)
        {
            MsgManager.Broadcast(MsgHelper.Action("refresh", "lord_icon_change"));
        }
        
        RenderView(map);
        yield break;
    }

    public IEnumerator action_close_btn(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
        yield break;
    }

    private IEnumerator action__d__d_player_avatar_change_list_item(Hashtable map)
    {
        Transform button = (Transform)map["button"];

        // The view names each item with its index followed by its icon id; fewer than two
        // parameters stops here.
        List<string> name_list = Util.GetParamList(button.name);

        if (name_list.Count <= 1)
        {
            yield break;
        }

        int cur_idx = int.Parse(name_list[0]);
        m_last_select_id = int.Parse(name_list[1]);
        
        AddParam(map, "cur_idx", cur_idx);
        AddParam(map, "cur_select_id", m_last_select_id);

        RenderView(map);

        yield break;
    }

    private IEnumerator action_buy_use_btn(Hashtable hash_param)
    {
        MdNetParam mdnp = UserData.RequestChangePlayerIcon(m_last_select_id, 1, ItemModel.GetItemNowPrice(216), -1);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int error_code = NetProtocol.GetErrCode(mdnp);
        if (error_code == 0)
        {
            // m_is_change is set only after error code 0, and only to true when the choice differs
            // from m_cur_id.
            m_is_change = (m_last_select_id != m_cur_id);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
        }
    }

    private IEnumerator action_use_btn(Hashtable hash_param)
    {
        MdNetParam mdnp = UserData.RequestChangePlayerIcon(m_last_select_id, 0, 0, 216);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int error_code = NetProtocol.GetErrCode(mdnp);
        if (error_code == 0)
        {
            m_is_change = (m_last_select_id != m_cur_id);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
        }
    }
    #endregion
}
