/*
 * Drives the lord window: static Init wires game-wide refresh and data events to this controller's
 * actions, and the other action_ coroutines answer buttons and those events. Opening picks a
 * starting page, stores it under "status" and renders. The view then broadcasts back
 * action_profile_tab_btn or action_skill_tab_btn, which load profile or skill data. Those two
 * actions record the page shown in m_cur_tab, and the exp update and skill failure handlers check
 * it so they only re-render the page that is visible. Most other buttons just build a parameter
 * table and broadcast action_open to another window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LordInfoView = LordView;

public class LordCtl : WindowBaseCtl
{
    /// <summary>
    /// Page ids kept in m_cur_tab as ints; PROFILE matches view status 0 and SKILL matches status
    /// 1.
    /// </summary>
    private enum LORD_PAGE
    {
        NONE = -1,
        PROFILE = 0,
        SKILL,
    }

    /// <summary>
    /// Page currently rendered, or -1 for none. It is reset on open and close, so events that
    /// arrive before a tab is chosen refresh nothing.
    /// </summary>
    private int m_cur_tab = -1;

    public LordCtl()
    {
    }

    /// <summary>
    /// Routes game-wide events to Lord actions. Name, icon and city renames re-render the profile
    /// page, and skill point and tree events update the skill page. Player data updates refresh
    /// exp, and a failed lord skill upgrade reloads the skill tab.
    /// </summary>
    public static void Init()
    {
        //刷新玩家名
        MsgManager.AddListener(MsgHelper.Action("refresh", "player_name_changed"), MsgHelper.Action("Lord", "action_refresh_lord_tab"));

        //刷新玩家形象
        MsgManager.AddListener(MsgHelper.Action("refresh", "lord_icon_change"), MsgHelper.Action("Lord", "action_refresh_lord_tab"));

        //主城改名
        MsgManager.AddListener(MsgHelper.Action("refresh", "city_name_change"), MsgHelper.Action("Lord", "action_refresh_lord_tab"));

        //更新技能点数
        MsgManager.AddListener(MsgHelper.Action("refresh", "hero_skill_point"), MsgHelper.Action("Lord", "action_refresh_skill_point"));
        MsgManager.AddListener(MsgHelper.Action("refresh", "hero_skill_tree_tab"), MsgHelper.Action("Lord", "action_refresh_skill_tree_tab"));

        //刷新经验条
        MsgManager.AddListener(MsgHelper.Action("data", "action_svr_player_update"), MsgHelper.Action("Lord", "action_update_exp"));

        MsgManager.AddListener(MsgHelper.Action("data", "action_svr_lord_skill_update_fail"), MsgHelper.Action("Lord", "action_refresh_skill_tab"));
    }

    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        m_cur_tab = -1;
        int status = 0;

        // A "status" passed by the caller wins. Otherwise the window opens on the skill page (1)
        // when unspent lord points remain: 2 points left gives status 1, and 0 left gives the
        // profile page (0).
        if (hash_param.Contains("status"))
        {
            status = (int)hash_param["status"];
        }
        else
        {
            int remain_point = UserData.GetLordRemainPoint();
            if (remain_point > 0)
            {
                status = 1;
            }
        }

        // The view's view_open unboxes hash_param["status"] as int, so this key has to be set
        // before rendering.
        AddParam(hash_param, "status", status);
        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        m_cur_tab = -1;
        RenderView(hash_param);
    }

    public IEnumerator action_add_exp_btn(Hashtable hash_param)
    {
        // Writes into the caller's own table, which is then forwarded to PlayerAddExp with "top"
        // set; Hashtable.Add throws if "top" is already present.
        hash_param.Add("top", true);
        MsgManager.Broadcast(MsgHelper.Action("PlayerAddExp", "action_open"), hash_param);

        yield break;
    }

    private IEnumerator action_refresh_lord_tab(Hashtable hash_param)
    {
        // Goes through the message bus rather than calling action_profile_tab_btn directly, so
        // fresh PlayerDetail is fetched and the page is rendered exactly as on a tab click.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_profile_tab_btn"), null);
        yield break;
    }

    private IEnumerator action_refresh_skill_tree_tab(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_skill_tab_btn"), null);
        yield break;
    }

    private IEnumerator action_refresh_skill_point(Hashtable hash_param)
    {
        // Expects "id", "show_id" and "is_unlock" in hash_param; a missing key makes the unboxing
        // cast throw.
        int id = (int)hash_param["id"];
        int show_id = (int)hash_param["show_id"];
        bool is_unlock = (bool)hash_param["is_unlock"];

        HeroSkillBrief hero_skill_brief = HeroSkillModel.GetSkillBrief(id, show_id, 0, -1);
        // view_refresh_skill_point reads these two keys to redraw one node and decide whether to
        // play the unlock effect.
        AddParam(hash_param, "hero_skill_brief", hero_skill_brief);
        AddParam(hash_param, "is_unlock", is_unlock);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_back_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
        yield break;
    }

    public IEnumerator action_profile_tab_btn(Hashtable hash_param)
    {
        PlayerDetail pd = PlayerModel.GetSelfPlayerDetail();
        // Set before rendering, so exp updates that arrive later know the profile page is showing.
        m_cur_tab = (int)LORD_PAGE.PROFILE;
        AddParam(hash_param, "pd", pd);
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_update_exp(Hashtable hash_param)
    {
        // Exp changes only matter while the profile page is shown; on the skill page the event is
        // dropped.
        if (m_cur_tab == (int)LORD_PAGE.PROFILE)
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_profile_tab_btn"), null);
        }
        yield break;
    }

    public IEnumerator action_skill_tab_btn(Hashtable hash_param)
    {
        List<HeroSkillBrief> skill_brief_list = HeroSkillModel.GetHeroSkillBriefList();
        m_cur_tab = (int)LORD_PAGE.SKILL;
        // view_skill_tab_btn walks this list to fill every node of the tree.
        AddParam(hash_param, "skill_brief_list", skill_brief_list);
        RenderView(hash_param);
        yield break;
    }

    /// <summary>
    /// 领主技能升级失败
    /// </summary>
    /// <param name="hash_param"></param>
    /// <returns></returns>
    public IEnumerator action_refresh_skill_tab(Hashtable hash_param)
    {
        // Waits one second first. Then, only if the skill page is still current, it closes the
        // HeroSkillAdd window and reloads the tree from model data.
        yield return new WaitForSeconds(1);
        if (m_cur_tab == (int)LORD_PAGE.SKILL)
        {
            MsgManager.Broadcast(MsgHelper.Action("HeroSkillAdd", "action_close"), null);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_skill_tab_btn"), null);
        }
    }

    public IEnumerator action_player_icon_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("PlayerAvatarChange", "action_open"), null);
        // Renders with the unchanged table right after asking PlayerAvatarChange to open.
        RenderView(hash_param);
        yield break;
    }

    //技能重置
    public IEnumerator action_reset_skill_btn(Hashtable hash_param)
    {
        Hashtable hash_map = new Hashtable();
        // Tells HeroResetSkill that the lord skill tree is the one to reset.
        hash_map.Add("skill_type", (int)HeroSkillModel.HERO_SKILL_TREE.LORD);
        MsgManager.Broadcast(MsgHelper.Action("HeroResetSkill", "action_open"), hash_map);
        yield break;
    }

    public IEnumerator action__d_tech_item(Hashtable hash_param)
    {
        Transform button = (Transform)hash_param["button"];

        // The skill id is the first parameter encoded in the clicked button's name; a non-numeric
        // value makes int.Parse throw FormatException.
        int item_id = int.Parse(Util.GetParamList(button.transform.name)[0]);

        HeroSkillDetail skill_detail = HeroSkillModel.GetHeroSkillDetail(item_id);
        Hashtable hash_map = new Hashtable();
        hash_map.Add("skill_type", (int)HeroSkillModel.HERO_SKILL_TREE.LORD);
        hash_map.Add("skill_detail", skill_detail);
        MsgManager.Broadcast(MsgHelper.Action("HeroSkillAdd", "action_open"), hash_map);
        yield break;
    }

    /// <summary>
    /// 帮助
    /// </summary>
    public IEnumerator action_more_btn(Hashtable hash_param)
    {
        Hashtable hash_table = new Hashtable();

        hash_table.Add("src_type", (int)FunctionHelper.HALP_SRC_TYPE.POST_HERO_SKILL);
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), hash_table);
        yield break;
    }

    public IEnumerator action_detail_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_open"), null);
        yield break;
    }

    public IEnumerator action_skill_help_btn(Hashtable hash_param)
    {
        Hashtable hash_table = new Hashtable();

        hash_table.Add("src_type", (int)FunctionHelper.HALP_SRC_TYPE.RULER_SKILL_HELP);
        MsgManager.Broadcast(MsgHelper.Action("HelpInfo", "action_open"), hash_table);
        yield break;
    }

    public IEnumerator action_edit_name_btn(Hashtable hash_param)
    {

        Hashtable rparam = new Hashtable();

        // EditName receives this event as its callback, and Init maps it to
        // action_refresh_lord_tab, so firing it redraws the profile page. The empty cparam table
        // is what the callback is given.
        rparam.Add("callback", MsgHelper.Action("refresh", "player_name_changed"));

        Hashtable cparam = new Hashtable();  //给callback方法用的参数
        rparam.Add("callback_param", cparam);
        // PLAYER_NAME (0) tells EditName that the player's own name is being edited.
        rparam.Add("status", (int)LordInfoView.EDIT_NAME_STATUS.PLAYER_NAME);
        MsgManager.Broadcast(MsgHelper.Action("EditName", "action_open"), rparam);

        yield break;
    }

    public IEnumerator action_edit_city_name_btn(Hashtable hash_param)
    {

        Hashtable rparam = new Hashtable();

        // Same flow as the player rename, but the callback is city_name_change and status
        // CITY_NAME (1) selects the city name.
        rparam.Add("callback", MsgHelper.Action("refresh", "city_name_change"));

        Hashtable cparam = new Hashtable();  //给callback方法用的参数
        rparam.Add("callback_param", cparam);
        rparam.Add("status", (int)LordInfoView.EDIT_NAME_STATUS.CITY_NAME);
        MsgManager.Broadcast(MsgHelper.Action("EditName", "action_open"), rparam);

        yield break;
    }
}
