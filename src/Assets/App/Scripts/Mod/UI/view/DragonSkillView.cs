/*
 * Shows a skill tree window with two tabs, dragon skills and monster skills, built from lists of
 * HeroSkillBrief passed in Hashtable parameters. view_init binds the tabs and scroll views once.
 * view_open picks a tab from "tab_status" and calls SetSkillTab or SetMonsterSkillTab, which fill
 * the tree through SetHeroSkillTree: the line lock states are set at once, and the
 * InitDragonSkillItem coroutine instantiates and fills the nodes over several frames.
 * view_refresh_skill_point later redraws a single node with SetDragonSkillItemValue and updates
 * both remaining-point badges from UserData. m_skill_tree_tab_status, shared by all of them,
 * decides which tree's scroll view is touched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// 英雄技能
/// </summary>
public class DragonSkillView : WindowBaseView
{
    TabGroup m_dragon_skill_window_tab_group = new TabGroup();
    /// <summary>
    /// Switches between the dragon and monster tree tabs; SetSkillTab and SetMonsterSkillTab each
    /// select one.
    /// </summary>
    TabGroup m_hero_tree_tab = new TabGroup();
    TabGroup m_page_tab_root = new TabGroup();
    /// <summary>
    /// Scroll views of the two trees; each one's UpdateView is called after its tree is filled.
    /// </summary>
    CameraView m_skill_tree_camera_view = new CameraView();
    CameraView m_monster_skill_tree_camera_view = new CameraView();
    UIPlayTween m_play_tween;
    /// <summary>
    /// Last list passed in for each tab; element 0 carries the remaining point count shown at the
    /// top.
    /// </summary>
    List<HeroSkillBrief> m_normal_skill_brief = null;
    List<HeroSkillBrief> m_monster_skill_brief = null;
    /// <summary>
    /// Holds FunctionConst.FUC_DRAGON_SKILL or FUC_MONSTER_SKILL once a tab is set; it starts at 0,
    /// which view_open treats as the monster tab.
    /// </summary>
    private int m_skill_tree_tab_status;
    /// <summary>
    /// Suffix of each node slot's name: the slot for a skill is Util.AddParam(show_id) followed by
    /// this.
    /// </summary>
    private string skill_tree_name = "tech_item";
    /// <summary>
    /// Prefab instantiated into each empty node slot by InitDragonSkillItem.
    /// </summary>
    private string m_dragon_skill_use_item = "prefab/ui/ui_use_item/research_status_root";
    /// <summary>
    /// Taken from the open parameters only to drive the badges; later refreshes read UserData
    /// instead.
    /// </summary>
    private int m_skill_remain_point = 0;
    private int m_monster_remain_point = 0;
    public DragonSkillView()
    {

    }
    /// <summary>
    /// Widget names handed to m_ui_container.Prepare in view_init, before the other methods look
    /// them up by name.
    /// </summary>
    private static string[] needAddWidgetObj = {
        "hero_skill_tree_scroll_view", "hero_monster_skill_tree_scroll_view", "hero_skill_tree_tab", "hero_monster_skill_tree_tab",
        "hero_skill_root", "hero_monster_root", "hero_skill_tree_page"
    };
    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        m_ui_container.Prepare(needAddWidgetObj);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        // Retargets the tween at the window root, so Play(true) and Play(false) animate the whole
        // window in and out.
        m_play_tween.tweenTarget = m_trans.gameObject;
        m_hero_tree_tab.AddTab(m_ui_container["hero_skill_tree_tab"].transform);
        m_hero_tree_tab.AddTab(m_ui_container["hero_monster_skill_tree_tab"].transform);
        m_page_tab_root.AddTab(m_ui_container["hero_skill_tree_page"].transform);
        // Both trees scroll vertically; their content is filled later, on open and on a tab
        // switch.
        m_skill_tree_camera_view.Init(m_ui_container["hero_skill_tree_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
        m_monster_skill_tree_camera_view.Init(m_ui_container["hero_monster_skill_tree_scroll_view"].transform, CameraView.ScrollDirection.Vertical);

    }
    public override IEnumerator view_open(Hashtable hash_param)
    {
        // For each badge, a missing key or a value of 0 or less hides it; for example, 3 shows a
        // badge reading 3. The chosen tab's setter may overwrite its own badge from the brief
        // list.
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);
        // The page tab is reset on every open.
        m_page_tab_root.SetTab(m_ui_container["hero_skill_tree_page"].transform);

        if (hash_param.ContainsKey("skill_remain_point"))
        {
            m_skill_remain_point = (int)hash_param["skill_remain_point"];
            if (m_skill_remain_point > 0)
            {
                m_ui_container["hero_skill_root"].active = true;
                m_ui_container["hero_skill_root"]["num_lb"].text = m_skill_remain_point.ToString();
            }
            else
            {
                m_ui_container["hero_skill_root"].active = false;
            }
        }
        else
        {
            m_ui_container["hero_skill_root"].active = false;
        }

        if (hash_param.ContainsKey("monster_remain_point"))
        {
            m_monster_remain_point = (int)hash_param["monster_remain_point"];
            if (m_monster_remain_point > 0)
            {
                m_ui_container["hero_monster_root"].active = true;
                m_ui_container["hero_monster_root"]["num_lb"].text = m_monster_remain_point.ToString();
            }
            else
            {
                m_ui_container["hero_monster_root"].active = false;
            }
        }
        else
        {
            m_ui_container["hero_monster_root"].active = false;
        }

        // Without tab_status the previous tab is kept, so a reopen returns to the last tab shown.
        if (hash_param.ContainsKey("tab_status"))
        {
            m_skill_tree_tab_status = (int)hash_param["tab_status"];
        }
        // Any status other than dragon, including the initial 0, opens the monster tab.
        if (m_skill_tree_tab_status == FunctionConst.FUC_DRAGON_SKILL)
        {
            SetSkillTab(hash_param);
        }
        else
        {
            SetMonsterSkillTab(hash_param);
        }

        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        // Removes every research_status_root node under hero_skill_tree_tab_root, so on the next
        // open the slots have no children and InitDragonSkillItem instantiates fresh nodes.
        List<Transform> tran_list = Util.GetAllTrans(m_ui_container["hero_skill_tree_tab_root"].transform, "research_status_root");
        for (int i = tran_list.Count - 1; i >= 0; i--)
        {
            UnityEngine.Object.DestroyImmediate(tran_list[i].gameObject);
        }
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            // Without a tween, the window is hidden directly.
            m_ui_container[m_trans].active = false;
        }
        // Cancels Invoke calls scheduled on this behaviour; coroutines such as InitDragonSkillItem
        // are not stopped by it.
        CancelInvoke();
        yield break;
    }

    /// <summary>
    /// Switches to the dragon tab and records the status before reading the parameters, so a call
    /// without hero_skill_brief still switches tabs but leaves the tree and badge unchanged.
    /// </summary>
    private void SetSkillTab(Hashtable hash_param)
    {
        ButtonGroupGameobject tab_group = m_ui_container["hero_skill_tab_group"].transform.GetComponent<ButtonGroupGameobject>();
        m_hero_tree_tab.SetTab(m_ui_container["hero_skill_tree_tab"].transform);
        tab_group.ClickOnObject(m_ui_container["skill_tab_btn"].transform);
        m_skill_tree_tab_status = FunctionConst.FUC_DRAGON_SKILL;

        // Defaults to true when absent and is passed to UpdateView after the tree is filled.
        bool re_pos = true;
        if (hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }
        if (!hash_param.ContainsKey("hero_skill_brief"))
        {
            return;
        }
        m_normal_skill_brief = (List<HeroSkillBrief>)hash_param["hero_skill_brief"];
        Transform item_root = m_ui_container["hero_skill_tree_scroll_view"].transform;
        SetHeroSkillTree(m_normal_skill_brief, item_root);
        //设置最上面的剩余技能点
        if (m_normal_skill_brief.Count > 0)
        {
            // The remaining points come from element 0 only; an empty list shows 0 and hides the
            // badge.
            m_ui_container["skill_point_desc"].text =
                DocmData.GetEscLabel(47077, m_normal_skill_brief[0].m_remain_point.ToString());
            if (m_normal_skill_brief[0].m_remain_point > 0)
            {
                m_ui_container["hero_skill_root"].active = true;
                m_ui_container["hero_skill_root"]["num_lb"].text = m_normal_skill_brief[0].m_remain_point.ToString();
            }
            else
            {
                m_ui_container["hero_skill_root"].active = false;
            }
        }
        else
        {
            m_ui_container["skill_point_desc"].text = DocmData.GetEscLabel(47077, "0");
            m_ui_container["hero_skill_root"].active = false;
        }
        // The reset button shows only once dragon points have been spent.
        if (HeroSkillModel.GetDragonConsumedSkillPoint() == 0)
        {
            m_ui_container[item_root]["reset_skill_btn"].active = false;
        }
        else
        {
            m_ui_container[item_root]["reset_skill_btn"].active = true;
        }
        // At this point InitDragonSkillItem has run only up to its first yield, so later nodes are
        // added after the view update.
        m_skill_tree_camera_view.UpdateView(re_pos, false, true);
    }

    /// <summary>
    /// Mirrors SetSkillTab for the monster tree, using the monster badge, the monster scroll view
    /// and the monster consumed-point count.
    /// </summary>
    private void SetMonsterSkillTab(Hashtable hash_param)
    {
        ButtonGroupGameobject tab_group = m_ui_container["hero_skill_tab_group"].transform.GetComponent<ButtonGroupGameobject>();
        m_hero_tree_tab.SetTab(m_ui_container["hero_monster_skill_tree_tab"].transform);
        tab_group.ClickOnObject(m_ui_container["monster_skill_tab_btn"].transform);
        m_skill_tree_tab_status = FunctionConst.FUC_MONSTER_SKILL;

        bool re_pos = true;
        if (hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }
        if (!hash_param.ContainsKey("hero_skill_brief"))
        {
            return;
        }
        m_monster_skill_brief = (List<HeroSkillBrief>)hash_param["hero_skill_brief"];
        Transform item_root = m_ui_container["hero_monster_skill_tree_scroll_view"].transform;
        SetHeroSkillTree(m_monster_skill_brief, item_root);
        //设置最上面的剩余技能点
        if (m_monster_skill_brief.Count > 0)
        {
            m_ui_container["skill_point_desc"].text =
                DocmData.GetEscLabel(47077, m_monster_skill_brief[0].m_remain_point.ToString());
        }
        else
        {
            m_ui_container["skill_point_desc"].text = DocmData.GetEscLabel(47077, "0");
        }
        // The Count check guards the index, so an empty list hides the badge instead of throwing.
        if (m_monster_skill_brief.Count > 0 && m_monster_skill_brief[0].m_remain_point > 0)
        {
            m_ui_container["hero_monster_root"].active = true;
            m_ui_container["hero_monster_root"]["num_lb"].text = m_monster_skill_brief[0].m_remain_point.ToString();
        }
        else
        {
            m_ui_container["hero_monster_root"].active = false;
        }
        if (HeroSkillModel.GetMonsterConsumedSkillPoint() == 0)
        {
            m_ui_container[item_root]["reset_skill_btn"].active = false;
        }
        else
        {
            m_ui_container[item_root]["reset_skill_btn"].active = true;
        }
        m_monster_skill_tree_camera_view.UpdateView(re_pos, false, true);
    }

    public void view_close_btn(Hashtable hash_param)
    {
    }

    IEnumerator view_skill_tab_btn(Hashtable hash_param)
    {
        // Passes the button's parameters straight through; without hero_skill_brief only the tab
        // changes.
        SetSkillTab(hash_param);
        yield break;
    }

    IEnumerator view_monster_skill_tab_btn(Hashtable hash_param)
    {
        SetMonsterSkillTab(hash_param);
        yield break;
    }

    /// <summary>
    /// Redraws one node after a skill changes. It needs the hero_skill_brief, is_unlock and type
    /// keys, and a missing is_unlock or type throws when unboxed. The node is looked up in the tree
    /// of the current tab, while type only chooses which point count the top label shows.
    /// </summary>
    IEnumerator view_refresh_skill_point(Hashtable hash_param)
    {
        HeroSkillBrief hero_skill_brief = (HeroSkillBrief)hash_param["hero_skill_brief"];
        bool is_need_anim = (bool)hash_param["is_unlock"];
        int type = (int)hash_param["type"];

        Transform item_root;
        //skill_tree_tab_status 1：魔物技能  2：龙技能
        if (m_skill_tree_tab_status == FunctionConst.FUC_DRAGON_SKILL)
        {
            item_root = m_ui_container["hero_skill_tree_scroll_view"].transform;
            m_ui_container[item_root]["reset_skill_btn"].active = (HeroSkillModel.GetDragonConsumedSkillPoint() != 0);
        }
        else
        {
            item_root = m_ui_container["hero_monster_skill_tree_scroll_view"].transform;
            m_ui_container[item_root]["reset_skill_btn"].active = (HeroSkillModel.GetMonsterConsumedSkillPoint() != 0);
        }

        Dictionary<string, Transform> line_item_tran_dic = new Dictionary<string, Transform>();
        Dictionary<string, Transform> common_line_item_tran_dic = new Dictionary<string, Transform>();
        // Builds the same line-name dictionaries as SetHeroSkillTree, for SetDragonSkillItemValue.
        Transform line_root = m_ui_container[item_root]["line_wall_tech_tree_sp_root"].transform;
        for (int i = 0; i < line_root.childCount; i++)
        {
            Transform cur_tran = line_root.GetChild(i);
            if (cur_tran.name.EndsWith("line_item"))
            {
                line_item_tran_dic.Add(cur_tran.name, this.transform);
            }
            else if (cur_tran.name.EndsWith("line_item_common"))
            {
                common_line_item_tran_dic.Add(cur_tran.name, this.transform);
            }
        }

        string temp_str = Util.AddParam(hero_skill_brief.m_show_id) + skill_tree_name;
        Transform trans = m_ui_container[item_root][temp_str].transform;

        int dragon_point = UserData.GetDragonRemainPoint();
        int monster_point = UserData.GetMonsterRemainPoint();
        int point = 0;
        // A type that is neither dragon nor monster leaves point at 0, so the label shows 0.
        if (type == FunctionConst.FUC_DRAGON_SKILL)
        {
            point = dragon_point;
        }
        else if (type == FunctionConst.FUC_MONSTER_SKILL)
        {
            point = monster_point;
        }
        m_ui_container["skill_point_desc"].text = DocmData.GetEscLabel(47077, point.ToString());

        // Both badges are refreshed from UserData whatever the current tab.
        if (dragon_point > 0)
        {
            m_ui_container["hero_skill_root"].active = true;
            m_ui_container["hero_skill_root"]["num_lb"].text = dragon_point.ToString();
        }
        else
        {
            m_ui_container["hero_skill_root"].active = false;
        }

        if (monster_point > 0)
        {
            m_ui_container["hero_monster_root"].active = true;
            m_ui_container["hero_monster_root"]["num_lb"].text = monster_point.ToString();
        }
        else
        {
            m_ui_container["hero_monster_root"].active = false;
        }

        // With animation, waits one second, then redraws the node, plays the unlock sound and
        // loads the effect under the node's anim_root.
        if (is_need_anim)
        {
            yield return new WaitForSeconds(1f);
            // 动画播放的话，必须等待Init完毕，因为动画贴图的刷新需要用到引用
            if (m_ui_container[trans].transform.childCount == 0)
            {
                yield return new WaitForEndOfFrame();
            }
            // Must run before the effect is loaded and shown, because it hides anim_root.
            SetDragonSkillItemValue(hero_skill_brief, item_root, line_item_tran_dic, common_line_item_tran_dic);
            MusicManager.Play(Enum_Music.Unlock_Skill.ToString());
            ResourceManager.LoadAnimation(m_ui_container[trans]["research_status_root"]["anim_root"].transform, "animation/HeroSkill_effect01");
            m_ui_container[trans]["research_status_root"]["anim_root"].active = true;
        }
        else
        {
            // 动画播放的话，必须等待Init完毕，因为动画贴图的刷新需要用到引用
            if (m_ui_container[trans].transform.childCount == 0)
            {
                yield return new WaitForEndOfFrame();
            }
            SetDragonSkillItemValue(hero_skill_brief, item_root, line_item_tran_dic, common_line_item_tran_dic);
            // Without animation, the effect root stays hidden after the redraw.
            m_ui_container[trans]["research_status_root"]["anim_root"].active = false;
        }
    }

    /// <summary>
    /// 设置技能树
    /// </summary>
    private void SetHeroSkillTree(List<HeroSkillBrief> skill_brief_list, Transform item_root)
    {
        // Builds the dictionaries once per tree; only their keys are read, and the values are
        // placeholders.
        Dictionary<string, Transform> line_item_tran_dic = new Dictionary<string, Transform>();
        Dictionary<string, Transform> common_line_item_tran_dic = new Dictionary<string, Transform>();
        Transform line_root = m_ui_container[item_root]["line_wall_tech_tree_sp_root"].transform;
        int i;
        Transform cur_tran;
        // A child whose name ends in "line_item" is an own line, and one ending in
        // "line_item_common" is a shared line. The second suffix never ends with the first, so the
        // two sets never overlap. Duplicate child names throw in Add.
        for (i = 0; i < line_root.childCount; i++)
        {
            cur_tran = line_root.GetChild(i);
            if (cur_tran.name.EndsWith("line_item"))
            {
                line_item_tran_dic.Add(cur_tran.name, this.transform);
            }
            else if (cur_tran.name.EndsWith("line_item_common"))
            {
                common_line_item_tran_dic.Add(cur_tran.name, this.transform);
            }
        }

        int item_num = skill_brief_list.Count;
        //设置普通技能
        for (i = 0; i < item_num; i++)
        {
            // Line states are set at once for every skill; the nodes themselves are filled by the
            // coroutine started below.
            SetSkillTreeItemValue(skill_brief_list[i], item_root, line_item_tran_dic, common_line_item_tran_dic);
        }

        Hashtable hash_param = new Hashtable();
        hash_param.Add("skill_brief_list", skill_brief_list);
        hash_param.Add("item_root", item_root);
        hash_param.Add("item_num", item_num);
        // A coroutine started by name takes a single argument, so the list, root and count travel
        // in one Hashtable.
        StartCoroutine("InitDragonSkillItem", hash_param);
    }

    /// <summary>
    /// 设置技能连线的解锁状态
    /// </summary>
    private Transform SetSkillTreeItemValue(HeroSkillBrief skill_brief, Transform item_root,
        Dictionary<string, Transform> line_item_tran_dic, Dictionary<string, Transform> common_line_item_tran_dic)
    {
        string temp_str = string.Empty;
        int show_id = skill_brief.m_show_id;
        temp_str = Util.AddParam(show_id) + skill_tree_name;
        Transform trans = m_ui_container[item_root][temp_str].transform;
        bool is_unlock = true;
        // Only full and can-upgrade count as unlocked; any other status locks the lines.
        if (skill_brief.m_status == HeroSkillBrief.SKILL_STATUS_FULL)
        {
        }
        else if (skill_brief.m_status == HeroSkillBrief.SKILL_STATUS_CAN_UPGRADE)
        {
        }
        else
        {
            is_unlock = false;
        }

        string line_name = Util.AddParam(show_id) + "line_item";
        if (line_item_tran_dic.ContainsKey(line_name))
        {
            m_ui_container[item_root]["line_wall_tech_tree_sp_root"][line_name]["unlock_status"].active = is_unlock;
            m_ui_container[item_root]["line_wall_tech_tree_sp_root"][line_name]["lock_status"].active = !is_unlock;
        }

        // 检查后继技能,
        string common_line_name;
        string prefix_str = Util.AddParam(show_id);
        // Matches with Contains, so the prefix may appear anywhere in the key; only the first
        // match in the dictionary's enumeration order is set, then the loop stops.
        foreach (string cur_key in common_line_item_tran_dic.Keys)
        {
            common_line_name = cur_key;
            if (common_line_name.Contains(prefix_str))
            {
                m_ui_container[item_root]["line_wall_tech_tree_sp_root"][common_line_name]["unlock_status"].active = is_unlock;
                m_ui_container[item_root]["line_wall_tech_tree_sp_root"][common_line_name]["lock_status"].active = !is_unlock;
                break;
            }
        }
        return trans;
    }

    /// <summary>
    /// Builds and fills every node of a tree. A slot with no child gets the prefab, and after every
    /// ten instantiations the coroutine yields to the end of the frame; for example, 25 new nodes
    /// spread over three frames (10, 10, 5). The first batch runs inside StartCoroutine itself.
    /// </summary>
    public IEnumerator InitDragonSkillItem(Hashtable hash_param)
    {
        List<HeroSkillBrief> skill_brief_list = (List<HeroSkillBrief>)hash_param["skill_brief_list"];
        Transform item_root = (Transform)hash_param["item_root"];
        int item_num = (int)hash_param["item_num"];
        int instant_num = 0;
        //设置普通技能
        for (int i = 0; i < item_num; i++)
        {
            HeroSkillBrief skill_brief = skill_brief_list[i];

            string temp_str = string.Empty;
            int show_id = skill_brief.m_show_id;
            temp_str = Util.AddParam(show_id) + skill_tree_name;
            Transform trans = m_ui_container[item_root][temp_str].transform;
            if (trans.childCount == 0)
            {
                GameObject skill_obj = ResourceManager.LoadInstantiate(m_dragon_skill_use_item);
                // Setting parent keeps the world position, so the local scale and position are
                // reset afterwards to sit at the slot's origin.
                skill_obj.transform.parent = trans;
                skill_obj.transform.localScale = Vector3.one;
                skill_obj.transform.localPosition = Vector3.zero;
                Transform cur_tran = skill_obj.transform;
                // Copies the slot's layer onto the node so it renders with the same camera as the
                // slot.
                m_ui_container[trans][cur_tran.name].layer = m_ui_container[trans].layer;
                instant_num++;
            }
            // The yield comes before the tenth node's labels are filled, so they are set in the
            // next frame.
            if (instant_num > 9)
            {
                instant_num = 0;
                yield return new WaitForEndOfFrame();
            }

            // Release builds show the name only; otherwise the id is prefixed, for example id 7
            // gives "7:" followed by the name.
            if (Const.IS_RELEASE)
            {
                m_ui_container[trans]["tech_name_desc"].text = skill_brief.m_name;
            }
            else
            {
                m_ui_container[trans]["tech_name_desc"].text = skill_brief.m_id + ":" + skill_brief.m_name;
            }
            // Label 8 gets "cur&top", for example "2&5" for two points out of five.
            m_ui_container[trans]["tech_level_desc"].text = DocmData.GetEscLabel(8, skill_brief.m_cur_point + "&" + skill_brief.m_top_point);
            // The 1f forces float division: 2 of 5 gives 0.4, while a top of 0 gives NaN or
            // infinity.
            m_ui_container[trans]["progress_bar"].sliderValue = skill_brief.m_cur_point * 1f / skill_brief.m_top_point;
            m_ui_container[trans]["tech_icon"].icon = skill_brief.m_icon_name;
            m_ui_container[trans]["researching_status"].active = false;

            bool is_unlock = true;
            if (skill_brief.m_status == HeroSkillBrief.SKILL_STATUS_FULL)
            {
                m_ui_container[trans]["full_level_status"].active = true;
                m_ui_container[trans]["can_upgrade_status"].active = false;
                m_ui_container[trans]["lock_status"].active = false;
                IconCtrl.LoadIcon(m_ui_container[trans]["full_level_status"]["full_level_sp"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, AtlasName.SMALL_TEXTURE_51));
            }
            else if (skill_brief.m_status == HeroSkillBrief.SKILL_STATUS_CAN_UPGRADE)
            {
                m_ui_container[trans]["can_upgrade_status"].active = true;
                m_ui_container[trans]["full_level_status"].active = false;
                m_ui_container[trans]["lock_status"].active = false;
            }
            else
            {
                is_unlock = false;
                m_ui_container[trans]["lock_status"].active = true;
                m_ui_container[trans]["full_level_status"].active = false;
                m_ui_container[trans]["can_upgrade_status"].active = false;
            }

            m_ui_container[trans]["anim_root"].active = false;
            IconCtrl.LoadIcon(m_ui_container[trans]["bg_sp"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, AtlasName.SMALL_TEXTURE_52));
            // Reads the node's own flag set just above, so the mask follows the status chosen in
            // this pass.
            if (m_ui_container[trans]["lock_status"].selfActive)
                UiUtil.SetLockMask(m_ui_container[trans].transform);
            else
                UiUtil.SetUnLockMask(m_ui_container[trans].transform);
        }
    }

    /// <summary>
    /// Redraws one node for view_refresh_skill_point: it sets the same texts, status and mask as
    /// InitDragonSkillItem, plus the line states as in SetSkillTreeItemValue. The slot must already
    /// hold its node, because its children are indexed directly.
    /// </summary>
    public Transform SetDragonSkillItemValue(HeroSkillBrief skill_brief, Transform item_root,
       Dictionary<string, Transform> line_item_tran_dic, Dictionary<string, Transform> common_line_item_tran_dic)
    {
        string temp_str = string.Empty;
        int show_id = skill_brief.m_show_id;
        temp_str = Util.AddParam(show_id) + skill_tree_name;
        Transform trans = m_ui_container[item_root][temp_str].transform;
        if (Const.IS_RELEASE)
        {
            m_ui_container[trans]["tech_name_desc"].text = skill_brief.m_name;
        }
        else
        {
            m_ui_container[trans]["tech_name_desc"].text = skill_brief.m_id + ":" + skill_brief.m_name;
        }
        m_ui_container[trans]["tech_level_desc"].text = DocmData.GetEscLabel(8, skill_brief.m_cur_point + "&" + skill_brief.m_top_point);
        m_ui_container[trans]["progress_bar"].sliderValue = skill_brief.m_cur_point * 1f / skill_brief.m_top_point;
        m_ui_container[trans]["tech_icon"].icon = skill_brief.m_icon_name;
        m_ui_container[trans]["researching_status"].active = false;
        bool is_unlock = true;
        if (skill_brief.m_status == HeroSkillBrief.SKILL_STATUS_FULL)
        {
            m_ui_container[trans]["full_level_status"].active = true;
            m_ui_container[trans]["can_upgrade_status"].active = false;
            m_ui_container[trans]["lock_status"].active = false;
            IconCtrl.LoadIcon(m_ui_container[trans]["full_level_status"]["full_level_sp"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, AtlasName.SMALL_TEXTURE_51));
        }
        else if (skill_brief.m_status == HeroSkillBrief.SKILL_STATUS_CAN_UPGRADE)
        {
            m_ui_container[trans]["can_upgrade_status"].active = true;
            m_ui_container[trans]["full_level_status"].active = false;
            m_ui_container[trans]["lock_status"].active = false;
        }
        else
        {
            is_unlock = false;
            m_ui_container[trans]["lock_status"].active = true;
            m_ui_container[trans]["full_level_status"].active = false;
            m_ui_container[trans]["can_upgrade_status"].active = false;
        }
        // Hides the effect root; view_refresh_skill_point shows it again afterwards when it
        // animates.
        m_ui_container[trans]["research_status_root"]["anim_root"].active = false;
        IconCtrl.LoadIcon(m_ui_container[trans]["bg_sp"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, AtlasName.SMALL_TEXTURE_52));

        if (m_ui_container[trans]["lock_status"].selfActive)
            UiUtil.SetLockMask(m_ui_container[trans].transform);
        else
            UiUtil.SetUnLockMask(m_ui_container[trans].transform);

        // Own line and first matching shared line follow the same is_unlock rule as
        // SetSkillTreeItemValue.
        string line_name = Util.AddParam(show_id) + "line_item";
        if (line_item_tran_dic.ContainsKey(line_name))
        {
            m_ui_container[item_root]["line_wall_tech_tree_sp_root"][line_name]["unlock_status"].active = is_unlock;
            m_ui_container[item_root]["line_wall_tech_tree_sp_root"][line_name]["lock_status"].active = !is_unlock;
        }

        // 检查后继技能,
        string common_line_name;
        string prefix_str = Util.AddParam(show_id);
        foreach (string cur_key in common_line_item_tran_dic.Keys)
        {
            common_line_name = cur_key;
            if (common_line_name.Contains(prefix_str))
            {
                m_ui_container[item_root]["line_wall_tech_tree_sp_root"][common_line_name]["unlock_status"].active = is_unlock;
                m_ui_container[item_root]["line_wall_tech_tree_sp_root"][common_line_name]["lock_status"].active = !is_unlock;
                break;
            }
        }
        return trans;
    }
}
