/*
 * Shows a single reward from a reward brief and lets the player open it as an item. If the brief
 * is invalid or empty, release builds close the window at once, while other builds substitute a
 * fixed parsed reward. The open button uses the reward as an item, opens a chest detail or
 * open-item window depending on the chest's function type, then closes this window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class DragonChallengerRewardCtl : WindowBaseCtl
{
    private Reward m_reward;

    public DragonChallengerRewardCtl()
    {
    }

    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
        yield break;
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        // The sound plays before the base open runs, even when the window then closes at once.
        MusicManager.Play(Enum_Music.VIP_Level_Up.ToString());
        yield return StartCoroutine(base.action_open(hash_param));
        RewardShowBrief brief = (RewardShowBrief)hash_param["reward_brief"];
        if (!brief.m_is_valid || brief.m_reward_list.Count <= 0)
        {
            if (!Const.IS_RELEASE)
            {
                m_reward = DataUtil.ParseReward(new JSONObject("[0, 77, 1]"));
            }
            else
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
                yield break;
            }
        }
        else
        {
            // Only the first reward is shown; any others in the list are ignored.
            m_reward = brief.m_reward_list[0];
        }
        AddParam(hash_param, "reward", m_reward);
        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
    }

    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_open_btn(Hashtable hash_param)
    {
        // The reward id is cast to int both for the use request and for the chest lookup.
        MdNetParam net_param = ItemModel.ItemUse((int)m_reward.m_id);
        yield return StartCoroutine(NetProtocol.SyncRequest(net_param));
        int err_code = NetProtocol.GetErrCode(net_param);
        if (err_code == 0)
        {
            Hashtable pop_param = new Hashtable();
            Chest chest = ItemModel.GetChestById((int)m_reward.m_id);
            pop_param.Add("chest_id", chest.m_id);
            pop_param.Add("status", 3);
            // Both follow-up windows get status 3; experience chests open neither and only close
            // this window.
            if (chest.m_function_type == (int)Const.CHEST_TYPE.LAND)
            {
                MsgManager.Broadcast(MsgHelper.Action("ItemChestDetail", "action_open"), pop_param);
            }
            else if (chest.m_function_type != (int)Const.CHEST_TYPE.EXP_CHEST)
            {
                MsgManager.Broadcast(MsgHelper.Action("OpenItem", "action_open"), pop_param);
            }
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
        }
        // Renders whatever the outcome, so a failed request still reaches view_open_btn.
        RenderView(hash_param);
    }
}
