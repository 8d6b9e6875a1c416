/*
 * Renders the knight hall panel. A button group switches between two tabs: a grid of all knights
 * and a vertical stack of position slots. view_init prepares named widgets, puts loaded prefabs
 * into the hidden item templates, and sets up pooled lists. view_open resets the buttons and asks
 * the controller for data that matches the status. The data comes back through view_heroes_btn or
 * view_position_btn, which rebuild the items. Each item's transform name is prefixed with its id
 * through Util.AddParam, so the controller can parse the id from a clicked button.
 * m_cur_assign_pos_id holds the position whose empty icon was clicked and is cleared the next time
 * that position is drawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KnightHallView : BuildingBaseView {
    // ui引用
    private UIPlayTween m_play_tween;

    // 武将列表
    public InstantianObjList m_hero_ui_list = new InstantianObjList();
    // 武将部署列表
    private CameraView m_position_scroll_view = new CameraView(); // 滑动列表
    /// <summary>
    /// Pooled position items. SetPositionListInfo places them by hand, one under another.
    /// </summary>
    private ObjInstantian m_position_instant_list = new ObjInstantian();

    // 武将列表 武将预制
    private string m_hero_item = "hero_item";

    // logic数据
    private List<KnightDetail> m_hero_list = new List<KnightDetail>();
    private List<KnightPosition> m_position_list = new List<KnightPosition>();

    private TabGroup m_hero_position_tabs = new TabGroup();
    private ButtonGroup m_hero_position_btn_group = new ButtonGroup();

    // 当前操作的武将id
    private int m_cur_assign_pos_id = -1;

    public override void view_init(Hashtable map) {
        base.view_init(map);

        // hero_item and position_item are templates, so they are hidden right after they are
        // prepared.
        m_ui_container.Prepare("heroes_btn", "position_btn", "general_tab", "hero_list_panel", "hero_list_root", "hero_item", "position_tab", "position_list_panel", "position_list_root", "position_item", "gems_num_desc", "buff_brief_panel");
        m_ui_container["hero_item"].active = false;
        m_ui_container["position_item"].active = false;

        m_play_tween = m_trans.GetComponent<UIPlayTween>();

        // 武将列表
        // 动态加载部分节点
        DynamicLoadNode();
        GameObject prefab_hero_item = (GameObject)ResourceManager.Load(m_item_path + m_hero_item);
        // The knight grid is built from the hero_item prefab loaded from m_item_path.
        m_hero_ui_list.Init(m_ui_container["hero_list_panel"].transform, m_ui_container["hero_list_root"].transform, prefab_hero_item, 240f, 200f, 3);

        // 武将部署
        m_position_scroll_view.Init(m_ui_container["position_scroll_view"].transform, CameraView.ScrollDirection.Vertical);
        // The position pool is only parented here. Its items are placed later in
        // SetPositionListInfo.
        m_position_instant_list.Init(m_ui_container["position_info_root"].transform, 0, 0f, 1);

        // 武将部署和武将列表切换 tab
        m_hero_position_tabs.AddTab(m_ui_container["general_tab"].transform);
        m_hero_position_tabs.AddTab(m_ui_container["position_tab"].transform);

        // 武将部署和武将列表切换 button
        // 两个button不在同一个panel下，为实现统一切换按钮使用button_group
        m_hero_position_btn_group.InitGroup();
        m_hero_position_btn_group.AddButtonInGroup(m_ui_container["heroes_btn"].transform);
        m_hero_position_btn_group.AddButtonInGroup(m_ui_container["position_btn"].transform);
    }

    // 界面动态加载
    public void DynamicLoadNode () {
        // The knight_list_item goes inside the hero_item template, so every cloned grid entry
        // includes it. Its BoxCollider, if it has one, is destroyed.
        GameObject knight_list_item = ResourceManager.LoadInstantiate(m_item_path + "knight_list_item");
        UiUtil.SetParent(knight_list_item, m_ui_container["general_position_root_tab_group"]["general_tab"]["hero_item"].transform);
        BoxCollider box_collider = knight_list_item.GetComponent<BoxCollider>();
        if (box_collider != null) {
            GameObject.DestroyObject(box_collider);
        }

        GameObject knight_simple_item = ResourceManager.LoadInstantiate(m_item_path + "knight_simple_item");
        // The knight_simple_item goes inside the assigned_item template of a position entry.
        UiUtil.SetParent(knight_simple_item, m_ui_container["general_position_root_tab_group"]["position_tab"]["assigned_item"]["knight_simple_root"].transform);
    }

    public override IEnumerator view_open(Hashtable map) {
        // 允许点击
        UiUtil.SetClickable(transform, true);
        m_ui_container[m_trans].active = true;
        if(m_play_tween != null) {
            m_play_tween.Play(true);
        }
        // 按钮状态重置
        m_hero_position_btn_group.ResetButton();

        // 设置建筑信息面板
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_set_building_info"), new Hashtable());

        // map must contain status. 0 requests the knight list and any other value requests
        // positions. The controller then calls back into the matching view method.
        int status = (int)map["status"];
        switch (status) {
            case 0: // 武将
                MsgManager.Broadcast(MsgHelper.Action("KnightHall", "action_heroes_btn"), null);
                break;
            default: // 部署
                MsgManager.Broadcast(MsgHelper.Action("KnightHall", "action_position_btn"), null);
                break;
        }

        yield break;
    }

    public override IEnumerator view_close(Hashtable map) {
        // 避免同時open太快引發的bug
        BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
        if (max_box_collider != null) max_box_collider.enabled = true;

        if(m_play_tween != null) {
            m_play_tween.Play(false);
        }

        // Clears the view's stored parameters so the next open starts fresh.
        ClearParam();

        yield break;
    }

    // 武将列表 按钮消息
    private void view_heroes_btn(Hashtable map) {
        // 按钮状态更改
        m_hero_position_btn_group.ClickOnObject(m_ui_container["heroes_btn"].transform);
        // 切换tab
        m_hero_position_tabs.SetTab(m_ui_container["general_tab"].transform);

        bool re_pos = true;
        if (map.ContainsKey("re_pos")) {
            re_pos = (bool)map["re_pos"];
        }

        m_hero_list = (List<KnightDetail>)map["hero_list"];
        List<Transform> ret_list = new List<Transform>();
        // The pool returns one transform per knight. Each is filled by index, so ret_list and
        // m_hero_list must line up.
        m_hero_ui_list.GopInstantiate(m_hero_list.Count, ref ret_list, re_pos);

        for(int i = 0; i < ret_list.Count; ++i) {
            SetKnightListInfo(ret_list[i], i);
        }

        // Both the selected and unselected tab labels show the knight count, so it reads the same
        // in either state.
        m_ui_container["heroes_btn"]["tab_selected_bg"].text = DocmData.GetEscLabel(20024, m_hero_list.Count.ToString());
        m_ui_container["heroes_btn"]["tab_unselect_bg"].text = DocmData.GetEscLabel(20024, m_hero_list.Count.ToString());
    }
    
    // 空缺部署icon
    private void view_no_pos_icon(Hashtable hash_param) {
        // Only records the id. SetPositionListInfo clears it once that position is drawn again.
        m_cur_assign_pos_id = (int)hash_param["pos_id"];
    }

    // 武将部署 按钮消息
    private void view_position_btn(Hashtable map) {
        // 按钮状态更改
        m_hero_position_btn_group.ClickOnObject(m_ui_container["position_btn"].transform);
        // 切换tab
        m_hero_position_tabs.SetTab(m_ui_container["position_tab"].transform);

        bool re_pos = true;
        if (map.ContainsKey("re_pos")) {
            re_pos = (bool)map["re_pos"];
        }

        m_position_list = (List<KnightPosition>)map["position_list"];
        // All position items go back to the pool and are added again for each refresh. Names are
        // prefixed once per reuse.
        m_position_instant_list.ReturnAllItem();
        Transform last_trans = null;
        for (int i = 0; i < m_position_list.Count; ++i) {
            Transform cur_trans = m_position_instant_list.AddItem();
            SetPositionListInfo(cur_trans, i, ref last_trans);
        }

        // With re_pos true the scroll view resets its position. With false it keeps it.
        m_position_scroll_view.UpdateView(re_pos);
    }

    // 武将列表设置
    private void SetKnightListInfo (Transform cur_trans, int idx) {
        KnightDetail knight = m_hero_list[idx];

        // 设置id
        cur_trans.name = Util.AddParam(knight.m_id) + "hero_item";

        // 设置姓名
        m_ui_container[cur_trans]["item_name"].text = knight.m_name;

        // 设置武将头像
        m_ui_container[cur_trans]["item_icon"].icon = knight.m_icon_name;
        // Background and progress-bar icons are loaded for every item because pooled items are
        // reused.
        IconCtrl.LoadIcon(m_ui_container[cur_trans]["knight_bg"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 40));
        IconCtrl.LoadIcon(m_ui_container[cur_trans]["progress_bar_bg"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 61));
        
        // 设置武将状态
        if(knight.m_is_assigned) {
            // An assigned knight shows its position name. An unassigned knight with m_status 1
            // shows the out tab, and any other status shows the normal tab.
            m_ui_container[cur_trans]["positioned_status"].SetTab();
            m_ui_container[cur_trans]["positioned_status"]["positioned_lb"].text = KnightModel.GetKnightPosName(knight.m_pos_id);
        } else {
            // 外出状态
            if(knight.m_status == 1) {
                m_ui_container[cur_trans]["out_status"].SetTab();
            }
            else {
                m_ui_container[cur_trans]["normal_status"].SetTab();
            }
        }

        // 设置等级和经验
        m_ui_container[cur_trans]["item_own_level"]["lb"].text = knight.m_level.ToString();
        // Both level labels get the same text, and the branch below decides which one is shown.
        m_ui_container[cur_trans]["height_light_item_own_level"]["lb"].text = knight.m_level.ToString();

        // 不是最大等级
        if (knight.m_can_level_up) {
            m_ui_container[cur_trans]["item_own_level"].active = true;
            m_ui_container[cur_trans]["height_light_item_own_level"].active = false;

            // 设置经验条
            m_ui_container[cur_trans]["exp_progress_bar"]["desc"].text = Util.LongValueToCommaString(knight.m_cur_exp);
            // The * 1.0 forces floating-point division. For example, 300 of 1200 exp gives a
            // slider value of 0.25.
            m_ui_container[cur_trans]["exp_progress_bar"].sliderValue = (float)(knight.m_cur_exp * 1.0 / knight.m_level_up_exp);
        }
        // 已经升满级了
        else {
            m_ui_container[cur_trans]["item_own_level"].active = false;
            m_ui_container[cur_trans]["height_light_item_own_level"].active = true;

            m_ui_container[cur_trans]["exp_progress_bar"]["desc"].text = DocmData.GetLabel(20032);
            // At max level the bar is full and shows a fixed label in place of an exp count.
            m_ui_container[cur_trans]["exp_progress_bar"].sliderValue = 1.0f;
        }
    }

    // 武将部署设置
    private void SetPositionListInfo (Transform cur_trans, int idx, ref Transform last_trans) {
        // The id is put in front of the existing name, and action_no_pos_icon and
        // action_unassign_btn later parse it back.
        KnightPosition knight_pos = m_position_list[idx];

        // 设置id
        cur_trans.name = Util.AddParam(knight_pos.m_id) + cur_trans.name; // 部署位置id

        // The assigned or empty content is filled first so its height is final before the item is
        // positioned below.
        if (knight_pos.m_is_assigned) {
            SetAssignedPositionItem(cur_trans, knight_pos);
        } else {
            SetNormalPositionItem(cur_trans, knight_pos);
        }

        // The first item sits at the origin. Each later one goes below the previous one with a gap
        // of 3, and last_trans is passed by ref so the caller's loop carries it on.
        if(last_trans == null) {
            cur_trans.localPosition = Vector3.zero;
        }
        else {
            UiUtil.SetWidgetUpDown(last_trans, cur_trans, 3);
        }
        last_trans = cur_trans;

        // 收起部署
        if (m_cur_assign_pos_id != -1) {
            // Once the waiting position has been drawn again, the pending id goes back to -1.
            if (knight_pos.m_id == m_cur_assign_pos_id) {
                m_cur_assign_pos_id = -1;
            }
        }
    }

    // 普通状态部署 空槽位
    private void SetNormalPositionItem (Transform cur_trans, KnightPosition knight_pos) {
        // An empty slot shows the normal tab with a placeholder knight icon and the position's
        // name and description.
        m_ui_container[cur_trans]["normal_item"].SetTab();
        m_ui_container[cur_trans]["normal_item"]["knight_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 41);
        m_ui_container[cur_trans]["normal_item"]["black_knight_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 112);
        
        // pos名称
        m_ui_container[cur_trans]["name_desc"].text = knight_pos.m_name;

        // pos描述
        m_ui_container[cur_trans]["detail_desc"].text = knight_pos.m_desc;
    }

    // 已经被任命的武将pos部署
    private void SetAssignedPositionItem (Transform cur_trans, KnightPosition knight_pos) {
        // 个性化设置
        m_ui_container[cur_trans]["assigned_item"].SetTab();

        // This branch runs only for assigned positions, so the assigned knight detail is expected
        // to be present.
        KnightDetail knight_detail = knight_pos.m_assigned_knight_detail;

        // pos名称
        m_ui_container[cur_trans]["pos_name_desc"].text = knight_pos.m_name;

        // 武将 姓名&等级
        m_ui_container[cur_trans]["knight_name_lv_desc"].text = DocmData.GetEscLabel(20041, knight_detail.m_level + "&" + knight_detail.m_name);

        // 军饷
        m_ui_container[cur_trans]["salary_name_desc"].text = DocmData.GetEscLabel(20042, knight_detail.m_salary.ToString()); // 服务器端回来的军饷

        // 武将头像
        m_ui_container[cur_trans]["knight_icon"].icon = knight_detail.m_icon_name;
        IconCtrl.LoadIcon(m_ui_container[cur_trans]["assigned_item"]["knight_bg"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 41));

        // 配置buff属性
        List<KnightBuffBrief> buff_list = knight_pos.m_buff_list;
        // A new ObjInstantian is created on each render, rooted at buff_brief_root, to list this
        // position's buffs.
        ObjInstantian buff_instant = new ObjInstantian();
        buff_instant.Init(m_ui_container[cur_trans]["buff_brief_root"].transform, 42f, 600f, 1);
        List<Transform> ret_list = new List<Transform>();
        buff_instant.Instantiate(buff_list.Count, ref ret_list, true);
        for (int i = 0; i < ret_list.Count; ++i) {
            // Buffs and their transforms are paired by index.
            SetKnightBuff(ret_list[i], buff_list[i], i);
        }

        UIWidget widget = m_ui_container[cur_trans]["bg"].transform.GetComponent<UIWidget>();
        if (widget) {  // 根据内容撑满背景高度
	        // The background height follows the content. For example, content bounds 300 high give
	        // a height of 342.
	        Bounds visibleBounds = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container[cur_trans]["assigned_item_root"].transform);
            widget.height = (int)(visibleBounds.size.y + 42f);
        }
        
        // The buff panel background is then sized to the buff rows just created.
        UiUtil.SetBackgroundHeight(m_ui_container[cur_trans]["buff_brief_root"].transform, m_ui_container[cur_trans]["buff_brief_panel"]["bg"].transform, 10, 5);
    }

    // 已经被任命的武将pos部署 设置武将buff
    private void SetKnightBuff (Transform cur_trans, KnightBuffBrief brief, int index) {
        // Buff名称
        DocmBaseData.BuffInfo buff_info = new DocmBaseData.BuffInfo();
        // If the lookup fails, the raw buff id is shown as the name.
        if (DocmData.TryBuffInfoById(brief.m_id, ref buff_info)) {
            m_ui_container[cur_trans]["buff_name_desc"].text = buff_info.name;
        } else {
            m_ui_container[cur_trans]["buff_name_desc"].text = brief.m_id.ToString();
        }

        // Buff数值
        m_ui_container[cur_trans]["buff_num_desc"].text = DocmData.GetEscLabel(2, brief.m_num.ToString());
    }
}
