/*
 * Chooses between two skill trees, tab 2 for the dragon skill list and tab 1 for the monster skill
 * list, and passes the chosen list and its remaining points to the view through RenderView. Init
 * registers message routes so that refresh messages and the two upgrade-fail data messages reach
 * the action methods here. m_skill_tree_tab is the shared state: action_open and the two tab
 * actions set it, while the refresh, detail and reset actions read it. They use it to choose a
 * list, a detail lookup or the skill_type value. The HeroSkillAdd, HeroResetSkill and HelpInfo
 * windows are opened by broadcast messages.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

public class DragonSkillCtl : WindowBaseCtl
{
	/// <summary>
	/// 2 selects the dragon tree and 1 selects the monster tree. Any other value makes the two
	/// refresh actions do nothing.
	/// </summary>
	private int m_skill_tree_tab = 2;
	/// <summary>
	/// The routes only exist after this static call. Both upgrade-fail messages go to the same
	/// handler, action_refresh_skill_tree.
	/// </summary>
	public static void Init()
	{
        MsgManager.AddListener(MsgHelper.Action("refresh", "hero_skill_point"), 
        						MsgHelper.Action("DragonSkill", "action_refresh_skill_point"));
        MsgManager.AddListener(MsgHelper.Action("refresh", "hero_skill_tree_tab"),
                                MsgHelper.Action("DragonSkill", "action_refresh_skill_tree_tab"));
        MsgManager.AddListener(MsgHelper.Action("data", "action_svr_dragon_monster_skill_update_fail"),
                                MsgHelper.Action("DragonSkill", "action_refresh_skill_tree"));
        MsgManager.AddListener(MsgHelper.Action("data", "action_svr_dragon_skill_update_fail"),
                                MsgHelper.Action("DragonSkill", "action_refresh_skill_tree"));
	}

    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
        yield break;
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        List<HeroSkillBrief> dragon_skill_brief = HeroSkillModel.GetDragonSkillBriefList();
        List<HeroSkillBrief> monster_skill_brief = HeroSkillModel.GetMonsterSkillBriefList();
        ClearParam(hash_param);
        // A caller-given tab_status wins, and in that case no hero_skill_brief is added here.
        // Otherwise the dragon tab is the default, and the monster tab is chosen only when the
        // dragon tree has no points left and the first monster brief does. For example, dragon
        // remain 0 and monster remain 3 gives tab 1 with the monster list; both at 0 gives tab 2
        // with the dragon list.
        if(hash_param.ContainsKey("tab_status"))
        {
            m_skill_tree_tab = (int)hash_param["tab_status"];
        }
        else
        {
            m_skill_tree_tab = 2;
            AddParam(hash_param, "hero_skill_brief", dragon_skill_brief);
            if(dragon_skill_brief.Count > 0 && dragon_skill_brief[0].m_remain_point > 0)
            {
                m_skill_tree_tab = 2;
                AddParam(hash_param, "hero_skill_brief", dragon_skill_brief);
            }
            else if(monster_skill_brief.Count > 0)
            {
                HeroSkillBrief brief = monster_skill_brief[0];
                if(brief.m_remain_point > 0)
                {
                    m_skill_tree_tab = 1;
                    AddParam(hash_param, "hero_skill_brief", monster_skill_brief);
                }
            }
        }
        // tab_status is always sent. Each remaining-point value is sent only when its list is
        // non-empty, and it is read from the first brief only.
        AddParam(hash_param, "tab_status", m_skill_tree_tab);
        if(dragon_skill_brief.Count > 0)
        {
            AddParam(hash_param, "skill_remain_point", dragon_skill_brief[0].m_remain_point);
        }
        if(monster_skill_brief.Count > 0)
        {
            AddParam(hash_param, "monster_remain_point", monster_skill_brief[0].m_remain_point);
        }
        if(hash_param.ContainsKey("re_pos"))
        {
            AddParam(hash_param, "re_pos", (bool)hash_param["re_pos"]);
        }
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_skill_tree_back_btn(Hashtable hash_param)
    {
        // Closes by sending a message with an empty table, so that the close goes through the same
        // route as other callers.
        MsgManager.Broadcast(MsgHelper.Action("DragonSkill", "action_close"), new Hashtable());
        yield break;
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        RenderView(hash_param);
        yield break;
    }

    private IEnumerator action_refresh_skill_tree_tab(Hashtable hash_param)
    {
        // Rebuilds the current tree by broadcasting that tab's button action to m_cur_plugin with
        // no parameters.
        if (m_skill_tree_tab == 2)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_skill_tab_btn"), null);
        }
        else if (m_skill_tree_tab == 1)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_monster_skill_tab_btn"), null);
        }
        yield break;
    }

    private IEnumerator action_refresh_skill_tree(Hashtable hash_param)
    {
        // Waits one second, then closes HeroSkillAdd and broadcasts the current tab's button
        // action so the tree is reloaded.
        yield return new WaitForSeconds(1.0f);
        MsgManager.Broadcast(MsgHelper.Action("HeroSkillAdd", "action_close"), null);
        if (m_skill_tree_tab == 2)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_skill_tab_btn"), null);
        }
        else if (m_skill_tree_tab == 1)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_monster_skill_tab_btn"), null);
        }
		yield break;
    }

    private IEnumerator action_refresh_skill_point(Hashtable hash_param)
    {
		// id, show_id and is_unlock must all be present. Unboxing a missing entry throws.
		int id = (int)hash_param["id"];
        int show_id = (int)hash_param["show_id"];
        HeroSkillBrief skill_tree;
        // Any tab other than 2 looks up the brief as tree type 1.
        if (m_skill_tree_tab == 2)
        {
            skill_tree = HeroSkillModel.GetSkillBrief(id, show_id, 2);
        }
        else
        {
            skill_tree = HeroSkillModel.GetSkillBrief(id, show_id, 1);
        }
        AddParam(hash_param, "hero_skill_brief", skill_tree);
		bool is_unlock = (bool)hash_param["is_unlock"];
		AddParam(hash_param, "is_unlock", is_unlock);
		// Sends the current tab as type together with the single brief.
		AddParam(hash_param, "type", m_skill_tree_tab);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        RenderView(hash_param);
        yield break;
    }

    private IEnumerator action_skill_tab_btn(Hashtable hash_param)
    {
        // Reloads the dragon list from HeroSkillModel every time and switches the shared tab to 2,
        // which the later refresh, detail and reset actions then use.
        List<HeroSkillBrief> skill_tree = HeroSkillModel.GetDragonSkillBriefList();
		m_skill_tree_tab = 2;
        
        // re_pos is passed through only when the caller supplied it.
        if(hash_param.ContainsKey("re_pos"))
        {
            bool re_pos = (bool)hash_param["re_pos"];
            AddParam(hash_param, "re_pos", re_pos);
        }
        AddParam(hash_param, "hero_skill_brief", skill_tree);
        RenderView(hash_param);
        yield break;
    }

    private IEnumerator action_monster_skill_tab_btn(Hashtable hash_param)
    {
        // Same as action_skill_tab_btn, but it loads the monster list and sets tab 1.
        List<HeroSkillBrief> skill_tree = HeroSkillModel.GetMonsterSkillBriefList();
		m_skill_tree_tab = 1;
        
        if(hash_param.ContainsKey("re_pos"))
        {
            bool re_pos = (bool)hash_param["re_pos"];
            AddParam(hash_param, "re_pos", re_pos);
        }
        AddParam(hash_param, "hero_skill_brief", skill_tree);
        RenderView(hash_param);
        yield break;
    }

	private IEnumerator action__d_tech_item(Hashtable hash_param)
    {
        Transform button = (Transform)hash_param["button"];
        // The first parameter encoded in the button name must parse as an int, or int.Parse
        // throws.
        int item_id = int.Parse(Util.GetParamList(button.name)[0]);
        // This placeholder object is always replaced by one of the two lookups below.
        HeroSkillDetail skill_detail = new HeroSkillDetail();
        if(m_skill_tree_tab == 2)
        {
            skill_detail = HeroSkillModel.GetDragonSkillDetail(item_id);
        }
        else
        {
            skill_detail = HeroSkillModel.GetMonsterSkillDetail(item_id);
        }
        Hashtable hash_map = new Hashtable();
		hash_map.Add("skill_type", m_skill_tree_tab);
        hash_map.Add("skill_detail", skill_detail);
        MsgManager.Broadcast(MsgHelper.Action("HeroSkillAdd", "action_open"), hash_map);
        yield break;
    }

    private IEnumerator action_reset_skill_btn(Hashtable hash_param)
    {
        Hashtable hash_map = new Hashtable();
		// skill_type tells the reset window which tree to reset.
		hash_map.Add("skill_type", m_skill_tree_tab);
        MsgManager.Broadcast(MsgHelper.Action("HeroResetSkill", "action_open"), hash_map);
        yield break;
    }

    private IEnumerator action_help_btn(Hashtable hash_param)
    {
        Hashtable hash_table = new Hashtable();
        hash_table.Add("src_type", (int)HelpInfo.HELP_CONTENT_TYPE.DRAGON_SKILL);
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), hash_table);
        yield break;
    }
}
