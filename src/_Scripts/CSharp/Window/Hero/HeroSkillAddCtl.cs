/*
 * Controls the skill point window for hero, monster and dragon skills. Opening requires a
 * skill_detail entry, resets the pending point count and renders. The plus and minus buttons keep
 * that count between 0 and the skill's top point and re-render through a broadcast to
 * action_refresh_window. The add button sends an upgrade request for the matching skill type,
 * compares the skill lists from before and after to broadcast unlock refreshes, then reopens this
 * window with fresh details and the effect flag set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeroSkillAddCtl : WindowBaseCtl {
    /// <summary>
    /// Skill being edited. It is replaced on every open, including the reopen that follows an
    /// upgrade.
    /// </summary>
    private HeroSkillDetail m_skill_detail;
    /// <summary>
    /// Set at the end of action_add_skill_btn, then passed out once by action_topright_button,
    /// which resets it.
    /// </summary>
    private bool m_is_add_skill;
    /// <summary>
    /// 0 selects hero skills and 1 monster skills; any other value takes the dragon branch in
    /// action_add_skill_btn.
    /// </summary>
    private int m_skill_type;

    /// <summary>
    /// 当前已经点击过的加点数量（仅用于显示，不计入总数量）
    /// </summary>
    private int m_add_point;

    public override IEnumerator action_open(Hashtable hash_param) 
    {
        yield return StartCoroutine(base.action_open(hash_param));
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
        
        // Without a skill_detail there is nothing to show, so the window closes itself before
        // skill_type is read.
        if(!hash_param.ContainsKey("skill_detail")) {
            MsgManager.Broadcast(MsgHelper.Action("HeroSkillAdd","action_close"), null);
            yield break;
        }
        
        m_skill_type = (int)hash_param["skill_type"];
        m_skill_detail = (HeroSkillDetail)hash_param["skill_detail"];
        m_add_point = 0;

        bool show_effect = false;
        // Defaults to false. action_add_skill_btn reopens the window with it set to true.
        if (hash_param.ContainsKey("show_effect"))
            show_effect = (bool)hash_param["show_effect"];

        AddParam(hash_param, "show_effect", show_effect);
        AddParam(hash_param, "add_point", m_add_point);
        AddParam(hash_param, "cur_point", m_add_point + m_skill_detail.m_brief.m_cur_point);
        AddParam(hash_param, "skill_detail", m_skill_detail);
        AddParam(hash_param, "skill_type", m_skill_type);

        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param) {
        ClearParam(hash_param);
        RenderView(hash_param);
        yield break;
    }

    private IEnumerator action_topright_button(Hashtable hash_param) {
        ClearParam(hash_param);
		AddParam(hash_param, "is_add_skill", m_is_add_skill);
        m_is_add_skill = false;

        RenderView(hash_param);
        yield break;
    }
    
    private IEnumerator action_point_subtract(Hashtable hash_param) {
        Hashtable map = new Hashtable();

        // Clamped at zero, so pressing minus at 0 leaves 0. The redraw goes through a broadcast to
        // action_refresh_window rather than happening here.
        m_add_point--;
        if (m_add_point < 0) {
            m_add_point = 0;   
        }

        MsgManager.Broadcast(MsgHelper.Action("HeroSkillAdd", "action_refresh_window"), null);
        yield break;
    }

    private IEnumerator action_point_add(Hashtable hash_param) {
        Hashtable map = new Hashtable();

        // Clamped at m_top_point: with a top of 5, pressing plus at 5 leaves 5.
        m_add_point++;
        if (m_add_point > m_skill_detail.m_brief.m_top_point) {
            m_add_point = m_skill_detail.m_brief.m_top_point;
        }

        MsgManager.Broadcast(MsgHelper.Action("HeroSkillAdd", "action_refresh_window"), null);
        yield break;
    }

    private IEnumerator action_refresh_window(Hashtable hash_param) {
        AddParam(hash_param, "add_point", m_add_point);
        // cur_point is the pending count plus the stored point, so 2 pending on a skill at 3 shows
        // 5.
        AddParam(hash_param, "cur_point", m_add_point + m_skill_detail.m_brief.m_cur_point);

        RenderView(hash_param);
        yield break;
    }

    private IEnumerator action_add_skill_btn(Hashtable hash_param) {
        ClearParam(hash_param);
        // The matching skill list is read before the request so it can be compared with the list
        // read after it.
        List<HeroSkillBrief> last_skill_list = null;

        MdNetParam mdnp;
        if (m_skill_type == 0) {
            last_skill_list = HeroSkillModel.GetHeroSkillBriefList();
            mdnp = HeroSkillModel.RequestSkillUpgrade(m_skill_detail.m_brief.m_id, 1, m_skill_detail.m_brief.m_cur_point, last_skill_list);
        }
        else if (m_skill_type == 1) {
            last_skill_list = HeroSkillModel.GetMonsterSkillBriefList();
            mdnp = HeroSkillModel.RequestMonsterSkillUpgrade(m_skill_detail.m_brief.m_id, 1, m_skill_detail.m_brief.m_cur_point, last_skill_list);
        }
        else {
            last_skill_list = HeroSkillModel.GetDragonSkillBriefList();
            mdnp = HeroSkillModel.RequestDragonSkillUpgrade(m_skill_detail.m_brief.m_id, 1, m_skill_detail.m_brief.m_cur_point, last_skill_list);
        }

        NetProtocol.AsyncRequest(mdnp);

        List<HeroSkillBrief> cur_skill_list = null;
        Hashtable hash_map = new Hashtable();

        HeroSkillDetail skill_detail;
        if (m_skill_type == 0) {
            cur_skill_list = HeroSkillModel.GetHeroSkillBriefList();
            skill_detail = HeroSkillModel.GetHeroSkillDetail(m_skill_detail.m_brief.m_show_id);
        }
        else if (m_skill_type == 1) {
            cur_skill_list = HeroSkillModel.GetMonsterSkillBriefList();
            skill_detail = HeroSkillModel.GetMonsterSkillDetail(m_skill_detail.m_brief.m_show_id);
        }
        else {
            cur_skill_list = HeroSkillModel.GetDragonSkillBriefList();
            skill_detail = HeroSkillModel.GetDragonSkillDetail(m_skill_detail.m_brief.m_show_id);
        }

        List<HeroSkillBrief> unlock_skill_list = HeroSkillModel.GetUnlockSkillList(last_skill_list, cur_skill_list, skill_detail.m_brief.m_id);
        if (null != unlock_skill_list)
        {
            for (int i = 0; i < unlock_skill_list.Count; i++)
            {
                Hashtable map = new Hashtable();

                map.Add("id", unlock_skill_list[i].m_id);
                map.Add("show_id", unlock_skill_list[i].m_show_id);
                // The upgraded skill itself is sent with is_unlock false, and every other returned
                // entry is reported as unlocked.
                map.Add("is_unlock", unlock_skill_list[i].m_id == m_skill_detail.m_brief.m_id ? false : true);

                MsgManager.Broadcast(MsgHelper.Action("refresh", "hero_skill_point"), map);
            }
        } 
		
		hash_map.Clear();
		hash_map.Add("skill_type", m_skill_type);
        hash_map.Add("skill_detail", skill_detail);
        hash_map.Add("show_effect", true);

        // Reopening through action_open resets m_add_point to 0 and redraws with the refreshed
        // detail.
        MsgManager.Broadcast(MsgHelper.Action("HeroSkillAdd", "action_open"), hash_map);

        MusicManager.Play(Enum_Music.herojiadian.ToString(), true);

        m_is_add_skill = true;
        yield break;
    }
    
    private IEnumerator action_help_btn(Hashtable hash_param) 
    {
        Hashtable hash_table = new Hashtable();

        // Help uses a different mapping from the upgrade: 2 selects dragon and every other
        // non-zero value selects monster power, so type 1 still matches the monster branch.
        if (m_skill_type == 0)
        {
            hash_table.Add("src_type", Define.ECardType.HERO_SKILL);
        }
        else if (m_skill_type == 2)
        {
            hash_table.Add("src_type", Define.ECardType.DRAGON);
        }
        else
        {
            hash_table.Add("src_type", Define.ECardType.MONSTER_POWER);
        }

        hash_table.Add("id", (long)m_skill_detail.m_brief.m_id);
        hash_table.Add("lv", m_skill_detail.m_brief.m_cur_point);

        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), hash_table);
		yield break;
    }
}
