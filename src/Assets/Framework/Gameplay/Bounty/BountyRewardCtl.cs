/*
 * Runs the reward pop-up shown when a bounty or a goal stage is completed. Opening needs an active
 * bounty and a page_state in the table. The reward list for that page is kept in m_reward_list,
 * and the table goes on to RenderView. Each button handler plays a collect effect built from that
 * stored list and then asks its own plugin to close; the check button also opens the Bounty
 * window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BountyRewardCtl : WindowBaseCtl
{
    /// <summary>
    /// Rewards from the latest open. action_open replaces this list each time and PlayCollectEffect
    /// reads it, so the button handlers rely on an earlier open having set it.
    /// </summary>
    List<Reward> m_reward_list = new List<Reward>();
    IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));

    }
    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        // With no active bounty, the window closes itself at once and draws nothing.
        if(!BountyModel.HasBounty())
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
            yield break;
        }
        MusicManager.Play(Enum_Music.taskwanc.ToString(), false, 1, false);
        // -1 marks an absent page_state. Value 1 means a bounty reward and 0 a goal reward; any
        // other value closes the window.
        int page_state = -1;
        m_reward_list = new List<Reward>();
        if (hash_param.ContainsKey("page_state"))
        {
            page_state = (int)hash_param["page_state"];
            if (page_state == 1)
            {
                BountyBrief bounty_brief = (BountyBrief)hash_param["bounty_brief"];
                m_reward_list = bounty_brief.m_reward_list;   
                AddParam(hash_param, "bounty_brief", bounty_brief);
                AddParam(hash_param, "page_state", page_state);
                RenderView(hash_param);
            }
            else if (page_state == 0)
            {
                GoalBrief goal_brief = (GoalBrief)hash_param["goal_brief"];
                // A goal keeps one reward list per stage, and only the list at m_finish_stage_idx
                // is used, so an index of 2 takes the third list. The index must lie inside
                // m_reward_list, or the lookup throws.
                m_reward_list = goal_brief.m_reward_list[goal_brief.m_finish_stage_idx];
                // is_last is passed on only for the goal page, whose view casts it to bool, so
                // callers opening page 0 must supply it.
                AddParam(hash_param, "is_last", hash_param["is_last"]);
                AddParam(hash_param, "goal_brief", goal_brief);
                AddParam(hash_param, "page_state", page_state);
                RenderView(hash_param);
            }
            else
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
            }
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        }
    }
    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);

        PopTipsCtl.PopTipsShowing = false;
    }

    void PlayCollectEffect(Hashtable map)
    {
        // The table must hold the pressed button under "button". The UI camera turns its world
        // position into a screen point, so the effect starts where the button is drawn.
        Transform ui_button = (Transform)map["button"];
        Vector3 world_pos = UICameraManeger.GetInstance().GetUICamera().WorldToScreenPoint(ui_button.position);
        CollectEffectParam param = EffectModel.GetSimpleCollectParam(world_pos, m_reward_list);
        Hashtable ht = new Hashtable();
        ht.Add("collect_effect_parma", param);
        ht.Add("play_sound", true);
        MsgManager.Broadcast(MsgHelper.Action("Effect", "action_collect_effect"), ht);
    }

    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        RenderView(hash_param);
        yield break;
    }
    public IEnumerator action_check_bounty_btn(Hashtable hash_param)
    {
        PlayCollectEffect(hash_param);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        // The effect is sent first, then this window closes and the Bounty window opens with an
        // empty table.
        MsgManager.Broadcast(MsgHelper.Action("Bounty", "action_open"), new Hashtable());  
        RenderView(hash_param);
        yield break;
    }
    public IEnumerator action_next_bounty_btn(Hashtable hash_param)
    {
        PlayCollectEffect(hash_param);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        RenderView(hash_param);
        yield break;
    }
    public IEnumerator action_ok_bounty_btn(Hashtable hash_param)
    {
        PlayCollectEffect(hash_param);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());        
        RenderView(hash_param);
        yield break;
    }

}
