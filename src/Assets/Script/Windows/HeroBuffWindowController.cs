/*
 * Gathers a dragon's buffs for the hero buff window and passes them to the view grouped by display
 * category. The detail comes from the caller's params, from the own dragon when player_id is the
 * user's own, or from a synchronous server request for another player; a failed request hides the
 * window and stops. Buffs are derived from the detail's equipment and bucketed into categories 0
 * to 8, and any buff whose category falls outside that range is logged and left out. Renaming goes
 * through the HeroChangeName window, which is given action_refresh_name to redraw the name.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HeroBuffCtl : WindowBaseCtl
{
    /// <summary>
    /// Detail last shown. action_refresh_name overwrites it with the own dragon's detail.
    /// </summary>
    private DragonDetail m_player_detail;

    public static void Init()
    {
    }

    IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        // Defaults to the own user when no player_id is given.
        int player_id = UserData.GetUserId();
        if (hash_param.ContainsKey("player_id")) {
            player_id = (int)hash_param["player_id"];
        }

        //read player info
        if (hash_param.ContainsKey("player_detail")) {
            m_player_detail = (DragonDetail)hash_param["player_detail"];
        } else if (player_id == UserData.GetUserId()) {
            m_player_detail = DragonModel.GetSelfDragonDetail();
        } else {
            MdNetParam mdnp = PlayerModel.RequestPlayerDetail(player_id);
            // Waits for the server reply before reading the other player's detail; any error code
            // other than SUC ends the open.
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
            int err_code = NetProtocol.GetErrCode(mdnp, true);
            if (err_code != (int)ERR_CODE.SUC) {
                Util.SetActive(gameObject, false);
                yield break;
            }
            m_player_detail = DragonModel.GetOhterDragonDetail();
        }

        List<DragonEquip> m_dragon_equip_list = new List<DragonEquip>();
        m_dragon_equip_list = DragonModel.GetDragonEquipList(m_player_detail);

        List<BuffReward> dragon_buff_list = new List<BuffReward>();
        dragon_buff_list = DragonModel.GetDragonBuffList(m_dragon_equip_list);

        Dictionary<int, List<BuffReward>> buff_list = new Dictionary<int, List<BuffReward>>();
        // One list per category from 0 to 8, empty ones included, so the view can read the
        // dictionary by index from 0 to Count-1.
        for (int i = 0; i <= 8; i++){
            buff_list.Add(i, new List<BuffReward>());
        }

        for (int i = 0; i < dragon_buff_list.Count; i++)
        {
            BuffReward buff = dragon_buff_list[i];
            int type = BuffInfoModel.GetBuffRewardDisplayCategoryById(buff.m_id);
            if (buff_list.ContainsKey(type))
            {
                buff_list[type].Add(dragon_buff_list[i]);
            }
            else
            {
                Debug.LogError("Error id:" + dragon_buff_list[i].m_id + ", type:" + type);
            }
        }

        AddParam(hash_param, "player_detail", m_player_detail);
        AddParam(hash_param, "buff_list", buff_list);
        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
    }

    public IEnumerator action_change_btn(Hashtable hash_param)
    {
        // The rename window receives the message name that reaches action_refresh_name, plus an
        // empty table as its params.
        Hashtable rparam = new Hashtable();
        rparam.Add("callback", MsgHelper.Action(m_cur_plugin, "action_refresh_name"));
        Hashtable cparam = new Hashtable();
        rparam.Add("callback_param", cparam);
        MsgManager.Broadcast(MsgHelper.Action("HeroChangeName", "action_open"), rparam);
        yield break;
    }

    public IEnumerator action_refresh_name(Hashtable hash_param)
    {
        // Always reloads the own dragon's detail, whichever player was shown.
        m_player_detail = DragonModel.GetSelfDragonDetail();
        AddParam(hash_param, "player_detail", m_player_detail);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_back_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }

    IEnumerator action_help_btn(Hashtable hash_param)
    {
        Hashtable hash_table = new Hashtable();
        hash_table.Add("src_type", GOAL_TYPE.DRAGON_STAR_MAX_NUM);
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), hash_table);
        yield break;
    }
}
