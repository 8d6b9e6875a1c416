/*
 * Draws the lord window's two pages. The profile page shows name, level, exp, kingdom, city, power
 * and VIP status with a live VIP countdown. The skill tree page uses nodes already placed under
 * the skill tree scroll view. view_init indexes those nodes and their connector lines by name
 * once. view_open then asks the controller for the page chosen by "status", and the controller's
 * data comes back into view_profile_tab_btn or view_skill_tab_btn. Each skill node is keyed by
 * Util.AddParam of its show id plus a suffix, and SetSkillTreeItemValue attaches a prefab to it on
 * first use before filling labels, lock state and lines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LordView : WindowBaseView
{
    // EditName窗口的"status"：改哪个名字
    public enum EDIT_NAME_STATUS
    {
        PLAYER_NAME = 0,
        CITY_NAME = 1,
    }

    /// <summary>
    /// Row height handed to m_title_obj.Init for laying out title rows.
    /// </summary>
    private float TITLE_ITEM_HEIGHT = 54f; // 称号项高度
    /// <summary>
    /// These suffixes are used both to index tree children in InitSkillTree and to build lookup
    /// keys from a skill's show id.
    /// </summary>
    private string SKILL_ITEM_NAME = "tech_item";
    private string LINE_ITEM_NAME = "line_item";
    private string LINE_COMMON_ITEM_NAME = "line_common_item";
    /// <summary>
    /// Prefab attached under each skill node that has no children yet.
    /// </summary>
    private string m_lord_skill_use_item = "prefab/ui/ui_use_item/research_status_root";

    private UIPlayTween m_play_tween = null;
    private CameraView m_lord_scroll_view = null;
    private CameraView m_lord_skill_tree_scroll_view = null;
    /// <summary>
    /// Static, so one value is shared by every LordView instance.
    /// </summary>
    private static bool m_skill_tree_has_init = false;
    /// <summary>
    /// Last PlayerDetail rendered; UpdateVipTime reads its VIP end time on every tick.
    /// </summary>
    private PlayerDetail m_pd;

    private ObjInstantian m_title_obj = null;

    private Dictionary<string, Transform> m_line_item_tran_dic = null; // 解锁线item
    private Dictionary<string, Transform> m_common_line_item_tran_dic = null; // 通用线item
    private Dictionary<string, Transform> m_tech_item_item_tran_dic = null; // 需解锁技能线item

    public LordView()
    {
    }

    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);

        m_ui_container.Prepare(new string[] { "lord_scroll_view", "lord_skill_tree_scroll_view", "lord_tab", "skill_tree_tab", "left_point_root", "skill_sp" });

        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        // The tween targets the window root itself, so Play(true) and Play(false) animate the
        // whole window.
        m_play_tween.tweenTarget = m_trans.gameObject;
        m_lord_scroll_view = new CameraView();
        m_lord_skill_tree_scroll_view = new CameraView();
        m_title_obj = new ObjInstantian();

        m_title_obj.Init(m_ui_container["lord_scroll_view"]["title_root"].transform, TITLE_ITEM_HEIGHT, 0, 1);

        m_lord_scroll_view.Init(m_ui_container["lord_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
        m_lord_skill_tree_scroll_view.Init(m_ui_container["lord_skill_tree_scroll_view"].transform, CameraView.ScrollDirection.Vertical);

        // The dictionaries must exist before InitSkillTree fills them.
        m_line_item_tran_dic = new Dictionary<string, Transform>();
        m_common_line_item_tran_dic = new Dictionary<string, Transform>();
        m_tech_item_item_tran_dic = new Dictionary<string, Transform>();

        InitSkillTree();
    }

    /// <summary>
    /// Scans only the direct children of the scroll view and of line_wall_tech_tree_sp_root, filing
    /// them by name suffix. Dictionary.Add throws if two children share a name. A name ending in
    /// "line_common_item" does not end in "line_item", so the two line kinds never mix.
    /// </summary>
    private void InitSkillTree()
    {
        Transform tech_tree_root = m_ui_container["lord_skill_tree_scroll_view"].transform;
        for (int i = 0; i < tech_tree_root.childCount; i++)
        {
            Transform item = tech_tree_root.GetChild(i);
            if (item.name.EndsWith(SKILL_ITEM_NAME))
            {
                m_tech_item_item_tran_dic.Add(item.name, item);
            }
        }

        Transform line_root = m_ui_container["lord_skill_tree_scroll_view"]["line_wall_tech_tree_sp_root"].transform;
        for (int i = 0; i < line_root.childCount; i++)
        {
            Transform item = line_root.GetChild(i);
            if (item.name.EndsWith(LINE_ITEM_NAME))
            {
                m_line_item_tran_dic.Add(item.name, item);
            }
            else if (item.name.EndsWith(LINE_COMMON_ITEM_NAME))
            {
                m_common_line_item_tran_dic.Add(item.name, item);
            }
        }
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {
        // base.view_open is started but not awaited, so the code below runs in the same frame as
        // its first step.
        StartCoroutine(base.view_open(hash_param));
        //玩家显示统一前置
        UiUtil.SetClickable(m_trans, true);

        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);

        // Unboxing throws if "status" is missing, which is why LordCtl.action_open always adds it.
        // Values other than 0 and 1 open the window with no page selected.
        int page_state = (int)hash_param["status"];
        switch (page_state)
        {
            case 0: // 领主信息页
                // The page is loaded by broadcasting back to the controller, which fetches the
                // data and sets its current tab before rendering.
                MsgManager.Broadcast(MsgHelper.Action("Lord", "action_profile_tab_btn"), null);
                break;
            case 1: // 技能页
                MsgManager.Broadcast(MsgHelper.Action("Lord", "action_skill_tab_btn"), null);
                break;
        }

        yield break;
    }

    public override IEnumerator view_close(Hashtable hash_param)
    {
        //玩家显示统一前置
        BoxCollider max_box_collider = UiUtil.SetClickable(base.transform, false);
        if (max_box_collider != null)
        {
            max_box_collider.enabled = true;
        }

        // 销毁技能研究状态
        List<Transform> tran_list = Util.GetAllTrans(m_ui_container["lord_skill_tree_scroll_view"].transform, "research_status_root");
        for (int i = tran_list.Count - 1; i >= 0; i--)
        {
            GameObject.DestroyImmediate(tran_list[i].gameObject);
        }

        // Without a tween the window is hidden directly; with one, hiding is left to the tween's
        // reverse play.
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }
        yield break;
    }

    private void view_profile_tab_btn(Hashtable hash_param)
    {
        SetLordTab(hash_param);
    }

    private IEnumerator view_skill_tab_btn(Hashtable hash_param)
    {
        List<HeroSkillBrief> skill_brief_list = (List<HeroSkillBrief>)hash_param["skill_brief_list"];

        // Switching to the skill page hides profile_info and marks the skill button and both tab
        // strips as selected.
        m_ui_container["profile_info"].active = false;
        m_ui_container["btn_group_root"]["skill_tab_btn"].SetButton();
        m_ui_container["tab_root"]["skill_tree_tab"].SetTab();
        m_ui_container["footer_tab_root"]["skill_tree_tab"].SetTab();

        // Passing 1 shows the remaining-point label and the reset button, which the profile page
        // hides.
        RefreshSkillPoint(1);

        // 默认显示第一次
        if (m_skill_tree_has_init == false)
        {
            int instant_num = 0;
            bool need_update_view = true;
            for (int i = 0; i < skill_brief_list.Count; i++)
            {
                if (SetSkillTreeItemValue(skill_brief_list[i]))
                {
                    instant_num++;
                }

                if (instant_num > 9)
                {
                    instant_num = 0;
                    yield return new WaitForEndOfFrame();
                }
				
				// The scroll view is updated only once, right after the first node is processed,
				// not once per node.
				if (need_update_view)
				{
                	m_lord_skill_tree_scroll_view.UpdateView(true, false, true);
					need_update_view = false;
				}
            }
        }
        else
        {
            // This path does not batch: every node is refreshed in one frame, and the scroll view
            // is updated once at the end.
            for (int i = 0; i < skill_brief_list.Count; i++)
            {
                SetSkillTreeItemValue(skill_brief_list[i]);
            }
            m_lord_skill_tree_scroll_view.UpdateView(true, false, true);
        }
    }

    private void SetTitleItemValue(Title title, Transform trans)
    {
        m_ui_container[trans]["title_desc"].text = title.m_name;
    }

    /// <summary>
    /// 状态：右上角文字格式  0：无边框字体 1：木板字体
    /// </summary>
    /// <param name="status"></param>
    private void RefreshSkillPoint(int status = 0)
    {
        int remain_point = UserData.GetLordRemainPoint();
        if (remain_point > 0)
        {
            m_ui_container["skill_sp"].active = true;
            m_ui_container["skill_sp"].text = remain_point.ToString();
        }
        else
        {
            m_ui_container["skill_sp"].active = false;
        }
        if (status == 0)
        {
            m_ui_container["left_point_root"].active = false;
        }
        else
        {
            m_ui_container["left_point_root"].active = true;
            m_ui_container["left_point_root"].text = DocmData.GetEscLabel(47031, remain_point.ToString());
            bool reset_state = (HeroSkillModel.GetHeroConsumedSkillPoint() == 0);
            m_ui_container["lord_skill_tree_scroll_view"]["reset_skill_btn"].active = !reset_state;
        }
    }

    private void SetLordTab(Hashtable hash_param)
    {
        // m_pd is kept for the VIP timer. A missing "pd" yields null here, and the first member
        // access below then throws.
        m_pd = (PlayerDetail)hash_param["pd"];

        m_ui_container["profile_info"].active = true;
        m_ui_container["btn_group_root"]["profile_tab_btn"].SetButton();
        m_ui_container["tab_root"]["lord_tab"].SetTab();
        m_ui_container["footer_tab_root"]["lord_tab"].SetTab();

        // 刷新技能点
        RefreshSkillPoint(0);

        // 称号位置
        Transform revise_tran = m_ui_container["btn_group_root"]["btn_group_2_bg"].transform;
        float offset;

        List<Title> cur_titile_list = new List<Title>();

        // With titles, info_root is placed under title_root at offset -10. Without them,
        // title_root is hidden and info_root goes under btn_group_2_bg at -25.
        if (cur_titile_list.Count > 0)
        {

            offset = -10;
            UiUtil.SetWidgetUpDown(revise_tran, m_ui_container["lord_scroll_view"]["title_root"].transform, 0, true);
            revise_tran = m_ui_container["lord_scroll_view"]["title_root"].transform;

            List<Transform> item_list = new List<Transform>();
            // Rows are created before sorting and filled afterward, so row i shows the i-th title
            // in sorted order.
            m_title_obj.Instantiate(cur_titile_list.Count, ref item_list);
            cur_titile_list.Sort(delegate(Title x, Title y)
            {
                // Orders titles by ManorModel.SortTitle, with ties broken by ascending m_id.
                int result = ManorModel.SortTitle(x).CompareTo(ManorModel.SortTitle(y));
                if (result == 0)
                {
                    result = x.m_id.CompareTo(y.m_id);
                }
                return result;
            });

            for (int i = 0; i < cur_titile_list.Count; i++)
            {
                SetTitleItemValue(cur_titile_list[i], item_list[i]);
            }
        }
        else
        {
            offset = -25;
            m_ui_container["lord_scroll_view"]["title_root"].active = false;
        }
        UiUtil.SetWidgetUpDown(revise_tran, m_ui_container["lord_scroll_view"]["info_root"].transform, offset, true);

        // 名字   // "名字 + 昵称"
        string desc_text;
        // Alliance members get label 76 with the alliance nick and user name joined by '&' as its
        // argument; everyone else sees the bare user name.
        if (m_pd.m_alliance_id > 0)
        {
            desc_text = DocmData.GetEscLabel(76, m_pd.m_alliance_nick_name + "&" + m_pd.m_user_name);
        }
        else
        {
            desc_text = m_pd.m_user_name;
        }
        m_ui_container["profile_info"]["name_desc"].text = desc_text;

        // 等级
        m_ui_container["exp_progress_bar"]["level_desc"].text = DocmData.GetEscLabel(47245, m_pd.m_level.ToString());

        // 形象
        m_ui_container["player_icon_btn"].icon = m_pd.m_player_icon_name;

        // 经验
        string exp_text;
        // At top level the exp text is a fixed label and the add-exp button is hidden. Otherwise
        // it shows current and next exp with comma grouping.
        if (m_pd.m_level == m_pd.m_top_level)
        {
            exp_text = DocmData.GetLabel(47000);
            m_ui_container["profile_info"]["add_exp_btn"].active = false;
        }
        else
        {
            m_ui_container["profile_info"]["add_exp_btn"].active = true;
            exp_text = DocmData.GetEscLabel(8, Util.LongValueToCommaString(m_pd.m_cur_level_exp) + "&" + Util.LongValueToCommaString(m_pd.m_next_level_exp));
        }

        m_ui_container["exp_progress_bar"]["exp_desc"].text = exp_text;

        float exp_percent;
        // Guards the division, so next exp 0 gives an empty bar instead of a NaN or infinite
        // value. For example, 1,500 of 3,000 exp gives 0.5.
        if (m_pd.m_next_level_exp == 0)
        {
            exp_percent = 0;
        }
        else
        {
            exp_percent = ((float)m_pd.m_cur_level_exp) / ((float)m_pd.m_next_level_exp);
        }
        m_ui_container["exp_progress_bar"]["exp_progress_bar"].sliderValue = exp_percent;

        // 国家
        DocmBaseData.World kindom_info = default(DocmBaseData.World);
        // An unknown kingdom id falls back to showing the server id as a number.
        if (DocmData.TryGetWorldById(m_pd.m_kindom_id, ref kindom_info))
        {
            m_ui_container["kindom_info"]["desc"].text = kindom_info.svr_name;
        }
        else
        {
            m_ui_container["kindom_info"]["desc"].text = m_pd.m_svr_id.ToString();
        }

        // 城池
        m_ui_container["city_info"]["desc"].text = DocmData.GetLabel(47246) + " " + UserData.GetCityName();

        // 战力描述
        m_ui_container["force_info"]["desc"].text = Util.LongValueToCommaString(m_pd.m_force);

        // 城池等级
        m_ui_container["castle_info"]["desc"].text = BuildingModel.GetMaxLevelByFunction((int)BuildingModel.BUILDING_BH_CODE.LORDINFO).ToString();

        // VIP等级
        m_ui_container["vip_level_info"]["desc"].text = m_pd.m_vip_level.ToString();

        // VIP过期时间
        CancelInvoke("UpdateVipTime");
        // The timer from any earlier render was cancelled just above, so rendering again never
        // stacks ticks. VIP counts as active only while its end time is strictly after game time.
        bool is_in_valid_time = m_pd.m_vip_end_time > TimerManager.GameTime();
        int vip_lebel_color;
        string vip_time_desc;
        if (is_in_valid_time == true)
        {
            vip_lebel_color = (int)COLOR.VIP_ON;
            vip_time_desc = Util.SecToDHMS(m_pd.m_vip_end_time - TimerManager.GameTime());
            UiUtil.SetLabelStyle(m_ui_container["vip_time_info"]["desc"].transform, LabelStyle.Green24N);
            // The first tick comes after one second, then one every second; UpdateVipTime cancels
            // it itself.
            InvokeRepeating("UpdateVipTime", 1, 1); // 开启vip时间的计时器
        }
        else
        { 
            vip_lebel_color = (int)COLOR.VIP_OFF;
            vip_time_desc = DocmData.GetLabel(12003);
            UiUtil.SetLabelStyle(m_ui_container["vip_time_info"]["desc"].transform, LabelStyle.Red24N);
        }
        m_ui_container["vip_time_info"]["desc"].text = vip_time_desc;
        m_lord_scroll_view.UpdateView(true, false, true);
    }

    /// <summary>
    /// Stops once the profile scroll view is no longer active. When time runs out, it stops and
    /// broadcasts action_refresh_lord_tab, which re-renders the profile through the controller and
    /// lands in the expired branch. An end time 90 seconds ahead shows SecToDHMS(90), then 89, and
    /// so on. A remaining time of exactly 0 is still shown, and expiry is handled on the next tick.
    /// </summary>
    private void UpdateVipTime()
    {
        if (m_ui_container["lord_scroll_view"].active == false)
        {
            CancelInvoke("UpdateVipTime");
        }
        else
        {
            long remainTime = m_pd.m_vip_end_time - TimerManager.GameTime();
            if (remainTime < 0)
            {
                CancelInvoke("UpdateVipTime");
                MsgManager.Broadcast(MsgHelper.Action("Lord", "action_refresh_lord_tab"), null);
            }
            else
            {
                m_ui_container["vip_time_info"]["desc"].text = Util.SecToDHMS(remainTime); 
            }
        }
    }


    /// <summary>
    /// Redraws one skill node after a point change. The node is found by its show id, and a show id
    /// with no indexed node makes the dictionary lookup throw.
    /// </summary>
    private IEnumerator view_refresh_skill_point(Hashtable hash_param)
    {
        HeroSkillBrief hero_skill_brief = (HeroSkillBrief)hash_param["hero_skill_brief"];
        bool is_need_anim = (bool)hash_param["is_unlock"];

        string temp_str = Util.AddParam(hero_skill_brief.m_show_id) + SKILL_ITEM_NAME;
        Transform trans = m_tech_item_item_tran_dic[temp_str];

        if (is_need_anim)
        {
            // With the unlock effect, the node waits a second, is refreshed, and then the sound
            // and the HeroSkill_effect01 animation start on anim_root. The activation must come
            // after SetSkillTreeItemValue, which switches anim_root off.
            yield return new WaitForSeconds(1);
            SetSkillTreeItemValue(hero_skill_brief);

            MusicManager.Play(Enum_Music.Unlock_Skill.ToString());

            ResourceManager.LoadAnimation(m_ui_container[trans]["research_status_root"]["anim_root"].transform, "animation/HeroSkill_effect01");
            m_ui_container[trans]["research_status_root"]["anim_root"].active = true;
        }
        else
        {
            SetSkillTreeItemValue(hero_skill_brief);
            m_ui_container[trans]["research_status_root"]["anim_root"].active = false;
        }

        // Passing 1 keeps the skill page's point label and reset button visible.
        RefreshSkillPoint(1);
        yield break;
    }

    private void SetSkillTreeTab(Hashtable hash_param)
    {
    }

    /// <summary>
    /// 设置技能树item的值
    /// </summary>
    /// <param name="skill_brief"></param>
    /// <returns> 是否是新建的item </returns>
    private bool SetSkillTreeItemValue(HeroSkillBrief skill_brief)
    {
        string temp_str = string.Empty;
        int id = skill_brief.m_show_id;
        temp_str = Util.AddParam(id) + SKILL_ITEM_NAME;

        bool item_is_new = false;
        Transform tran = m_tech_item_item_tran_dic[temp_str];
        // A node with no children has not received the prefab yet. The prefab is loaded once, set
        // to unit scale at the node's origin, and given the node's layer. The true return value
        // feeds the batching in view_skill_tab_btn.
        if (tran.childCount == 0)
        {
            GameObject go = ResourceManager.LoadInstantiate(m_lord_skill_use_item);
            go.transform.parent = tran;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            Transform anim_node = go.transform;

            m_ui_container[tran][anim_node.name].layer = m_ui_container[tran].layer;

            item_is_new = true;
        }

        m_ui_container[tran]["tech_name_desc"].text = skill_brief.m_name;
        m_ui_container[tran]["tech_level_desc"].text = DocmData.GetEscLabel((int)DocmData.LABEL.PER_2, skill_brief.m_cur_point + "&" + skill_brief.m_top_point);
        // The fill ratio is current over top points, so 2 of 5 gives 0.4; a top of 0 gives 0.
        m_ui_container[tran]["progress_bar"].sliderValue = skill_brief.m_top_point == 0 ? 0 : ((float)skill_brief.m_cur_point / (float)skill_brief.m_top_point);

        m_ui_container[tran]["tech_icon"].icon = skill_brief.m_icon_name;  // 如果值改变了会刷新

        bool is_unlock;
        bool is_full_level;
        bool can_upgrade;

        // Status maps to three states: max level is unlocked and full, min level is unlocked and
        // upgradable, and any other status is locked.
        if (skill_brief.m_status == (int)HeroSkillModel.SKILL_STATUS.REACH_MAX_LEVEL)
        {
            is_unlock = true;
            is_full_level = true;
            can_upgrade = false;

            // Only the full-level state loads the full-level icon, while the background below
            // always gets the researchable icon.
            IconCtrl.LoadIcon(m_ui_container[tran]["full_level_status"]["full_level_sp"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, (int)ICON_SMALL_TEXTURE.FULL_LEVEL), false);
        }
        else if (skill_brief.m_status == (int)HeroSkillModel.SKILL_STATUS.REACH_MIN_LEVEL)
        {
            is_unlock = true;
            is_full_level = false;
            can_upgrade = true;
        }
        else
        {
            is_unlock = false;
            is_full_level = false;
            can_upgrade = false;
        }

        m_ui_container[tran]["full_level_status"].active = is_full_level;
        m_ui_container[tran]["can_upgrade_status"].active = can_upgrade;
        m_ui_container[tran]["lock_status"].active = !is_unlock;
        // Every refresh hides the unlock animation and the researching marker; a caller that wants
        // the animation turns it on afterward.
        m_ui_container[tran]["research_status_root"]["anim_root"].active = false;
        m_ui_container[tran]["researching_status"].active = false;

        IconCtrl.LoadIcon(m_ui_container[tran]["bg_sp"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, (int)ICON_SMALL_TEXTURE.RESEARCHABLE), false);

        // Reads the lock marker that was just set, so the mask follows is_unlock.
        if (m_ui_container[tran]["lock_status"].selfActive)
        {
            UiUtil.SetLockMask(tran);
        }
        else
        {
            UiUtil.SetUnLockMask(tran);
        }

        string temp_str1 = Util.AddParam(id) + LINE_ITEM_NAME;
        // Not every skill has its own unlock line; only those indexed in InitSkillTree are
        // updated.
        if (m_line_item_tran_dic.ContainsKey(temp_str1))
        {
            tran = m_line_item_tran_dic[temp_str1];
            m_ui_container[tran]["unlock_status"].active = is_unlock;
            m_ui_container[tran]["lock_status"].active = !is_unlock;
        }

        string temp_str2 = Util.AddParam(id);
        // Common lines are matched by substring of the id text, and only the first matching key in
        // enumeration order is updated.
        foreach (string str in m_common_line_item_tran_dic.Keys)
        {
            if (str.Contains(temp_str2))
            {
                m_ui_container[m_common_line_item_tran_dic[str]]["unlock_status"].active = is_unlock;
                m_ui_container[m_common_line_item_tran_dic[str]]["lock_status"].active = !is_unlock;
                break;
            }
        }

        return item_is_new;
    }
}
