/*
 * Drives the dragon window and its sub-pages: dragon info, equipment selection, preview,
 * buy-experience and skill tree. action_open picks the sub-page from a STATUS entry in the
 * parameter table, loads the dragon detail and equipment list from DragonModel, and hands
 * everything to RenderView through AddParam. The other action_* coroutines either redraw this
 * window with fresh parameters or broadcast an open or close action to another window through
 * MsgManager. The handlers share m_dragon_detail, m_dragon_equip_list, m_item and
 * m_skill_tree_tab, so what one handler loads is what the next one reads. Init links five outside
 * events to the refresh handlers near the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// m_cur_plugin, AddParam, ClearParam and RenderView are not declared here, so they come from
/// WindowBaseCtl; every handler takes the window's Hashtable and ends by rendering or broadcasting.
/// </summary>
public class HeroCtl : WindowBaseCtl {

    /// <summary>
    /// Sub-page selector; action_open treats 0 as dragon info, 1 as equipment selection, 2 as
    /// preview and 3 as skill tree, and action_hero_skill_tree_page overwrites it with
    /// eHeroSubPanel.skill_tree.
    /// </summary>
    int m_status;

    /// <summary>
    /// Set only in action_hero_page, to the revive item; both revive handlers read it, so the hero
    /// page must have been shown before either runs.
    /// </summary>
    Item m_item;

    // 龙data
    DragonDetail m_dragon_detail = new DragonDetail();

    // 龙装备list
    List<DragonEquip> m_dragon_equip_list = new List<DragonEquip>();

    /// <summary>
    /// Current skill tab; the tech item and reset handlers read it to choose between dragon and
    /// monster skills, so it must be set by a tab handler or the skill tree page first.
    /// </summary>
    int m_skill_tree_tab = eSkillTreeTab.DRAGON_SKILL;

    /// <summary>
    /// Each call maps an outside event name to one of this window's refresh actions, so name, icon,
    /// experience, equipment and status changes made elsewhere reach the handlers below.
    /// </summary>
    public static void Init(){
        MsgManager.AddListener(MsgHelper.Action("refresh", "hero_name_changed"), MsgHelper.Action(MsgHelper.Hero, "action_refresh_hero_name"), false);
        MsgManager.AddListener(MsgHelper.Action("refresh", "hero_icon_changed"), MsgHelper.Action(MsgHelper.Hero, "action_refresh_hero_icon"), false);
        MsgManager.AddListener(MsgHelper.Action("refresh", "action_hero_exp_update"), MsgHelper.Action(MsgHelper.Hero, "action_refresh_exp_progress"), false);
        MsgManager.AddListener(MsgHelper.Action("system", "equipment_pacakge_changed"), MsgHelper.Action(MsgHelper.Hero, "action_refresh_hero_equips"), false);
        // Any player data update triggers action_refresh_hero_status, which then ignores the
        // update when another player's dragon is on show.
        MsgManager.AddListener(MsgHelper.Action("data", "action_svr_player_update"), MsgHelper.Action(MsgHelper.Hero, "action_refresh_hero_status"), false);
    }

    /// <summary>
    /// Runs the base open to completion before reading parameters, then makes sure the object is
    /// active so RenderView has something visible to draw into.
    /// </summary>
    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        // Reset on every open so a status from an earlier visit is not reused; a table without
        // STATUS always lands on the dragon info page (0).
        m_status = 0;
        if (hash_param.ContainsKey(DataKey.STATUS))
        {
            m_status = (int)hash_param[DataKey.STATUS];
        }
        // 龙信息
        if (m_status == 0)
        {
            // 从DC详细装备界面穿装备过来
            if (hash_param.ContainsKey(DataKey.HERO_DETAIL))
            {
                // A detail handed in by another window replaces the player's own dragon, so this
                // window can show someone else's dragon; later handlers compare m_user_id with
                // UserData.GetUserId() to block edits in that case.
                m_dragon_detail = (DragonDetail)hash_param[DataKey.HERO_DETAIL];

                // 装备
                m_dragon_equip_list = DragonModel.GetDragonEquipList(m_dragon_detail);
            }
            else
            {
                // 龙基本信息
                m_dragon_detail = DragonModel.GetSelfDragonDetail();

                // 装备
                m_dragon_equip_list = DragonModel.GetDragonEquipList(m_dragon_detail);
            }
        }

        // 选择装备页面
        else if (m_status == 1)
        {
            // 选择的装备位置
            if (hash_param.ContainsKey(DataKey.POS))
            {
                // The equipment slot chosen by the caller is passed back through AddParam under
                // the same key, so RenderView receives it for the selection page.
                int pos = (int)hash_param[DataKey.POS];
                AddParam(hash_param, DataKey.POS, pos);
            }
        }

        // 进入预览页面的状态
        else if (m_status == 2)
        {
            // 进入预览页面的状态
            if (hash_param.ContainsKey(DataKey.RE_POS))
            {
                // Statuses 2 and 3 forward RE_POS in exactly the same way; a missing key simply
                // leaves it out.
                bool re_pos = (bool)hash_param[DataKey.RE_POS];
                AddParam(hash_param, DataKey.RE_POS, re_pos);
            }
        }

        // 技能树页面
        else if (m_status == 3)
        {
            // 进入预览页面的状态
            if (hash_param.ContainsKey(DataKey.RE_POS))
            {
                bool re_pos = (bool)hash_param[DataKey.RE_POS];
                AddParam(hash_param, DataKey.RE_POS, re_pos);
            }
        }

        // Always added, so RenderView gets the resolved status even when the caller gave none (0
        // in that case).
        AddParam(hash_param, DataKey.STATUS, m_status);

        // 界面刷新
        RenderView(hash_param);
    }

    /// <summary>
    /// Parameters are cleared before the final render, so the window is redrawn from an empty state
    /// as it closes.
    /// </summary>
    public override IEnumerator action_close(Hashtable hash_param)
    {
        // 数据清理
        ClearParam(hash_param);
        
        // 界面刷新
        RenderView(hash_param);

        yield break;
    }

    // 返回按钮响应
    IEnumerator action_back_btn(Hashtable hash_param) {
        // Cleared before leaving so the next open starts without this visit's parameters.
        ClearParam(hash_param);
        MdUtil.SwitchToMainScene();
        yield break;
    }

    // 龙界面响应
    IEnumerator action_hero_page(Hashtable hash_param) {

        // 龙信息
        AddParam(hash_param, DataKey.HERO_DETAIL, m_dragon_detail);

        // 装备
        AddParam(hash_param, DataKey.HERO_EQUIP_LIST, m_dragon_equip_list);

        // 龙经验item
        m_item = ItemModel.GetItemById((int)IDSeg.SpId.DRAGON_REVIVE_ITEM_ID);

        // Cached in m_item as well as passed to the view, because the revive handlers read the
        // field rather than the table.
        AddParam(hash_param, DataKey.ITEM, m_item);

        // 界面刷新
        RenderView(hash_param);

        yield break; 
    }

    // IAP按钮响应
    IEnumerator action_iap_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(MsgHelper.IapPromote, MsgHelper.open_action));

        yield break;
    }

    // 选择装备按钮响应
    IEnumerator action_hero_select_equipment_page(Hashtable hash_param)
    {
        // Only the player's own dragon can open equipment selection; for another player's dragon
        // the handler ends without redrawing.
        if (m_dragon_detail.m_user_id != UserData.GetUserId())
        {
            yield break;
        }

        // 界面刷新
        RenderView(hash_param);
    }

    // 装备按钮响应
    IEnumerator action__d_equipment_item(Hashtable hash_param)
    {
        // The slot comes from POS when the caller supplies it, otherwise from the first parameter
        // in the pressed button's name; for example, a first parameter of "3" gives pos 3.
        int pos = 0;
        // 装备类型
        if (hash_param.ContainsKey(DataKey.POS))
        {
            pos = (int)hash_param[DataKey.POS];
        }
        else
        {
            Transform button = (Transform)hash_param[DataKey.BUTTON];
            // int.Parse throws FormatException when the first name parameter is not an integer.
            pos = int.Parse(Util.GetParamList(button.name)[0]);
        }

        //如果为空返还
        if (m_dragon_equip_list.Count == 0)
        {
            // With no equipment entries there is nothing to index, so the press is ignored without
            // a message.
            yield break ;
        }

        //龙的状态是出征中是弹出提示
        if (m_dragon_detail.m_status == DragonStatus.MARCHING || m_dragon_detail.m_status == DragonStatus.CAPTURED || m_dragon_detail.m_status == DragonStatus.MARCH_RETURNING || m_dragon_detail.m_status == DragonStatus.IN_MAP)
        {
            // All four listed statuses block equipping; MARCH_RETURNING shows the marching message
            // and the other three, marching included, show the captured message.
            if (m_dragon_detail.m_status == DragonStatus.MARCH_RETURNING)
            {
                SetErrorWindow(DocmData.GetErrorDesc(ErrorDescKey.DRAGON_STATUS_MARCHING));
            }
            else
            {
                SetErrorWindow(DocmData.GetErrorDesc(ErrorDescKey.DRAGON_STATUS_CAPTURED));
            }
            yield break ;
        }

        //锻冶厂没建造不能跳转
        if (BuildingModel.GetMaxLevelByFunction((int) BUILDING_FUNCTION_TYPE.FORGE) <= 0)
        {
            // A forge level of 0 or less counts as not built, and equipping is refused before any
            // slot is looked up.
            SetErrorWindow(DocmData.GetErrorDesc(ErrorDescKey.FORGE_NOT_BUILD));
            yield break ;
        }

        // Slots are one-based: pos 3 reads index 2, and pos 0 or a pos above Count makes List
        // indexing throw ArgumentOutOfRangeException.
        DragonEquip de = m_dragon_equip_list[pos - 1];

        // Only LOCK, DRAGON and EMPTY are handled; any other slot status falls through and the
        // press does nothing.
        switch (de.m_equip_pos.m_status)
        {
            // 部位没有解锁
            case EQUIP_POS_STATUS.LOCK:
            {
                // A one-button prompt whose OK action reopens this window, so the player returns
                // here after reading why the slot is locked.
                Hashtable info_param = new Hashtable();
                info_param.Add(DataKey.BUTTON_NUM, 1);
                info_param.Add(DataKey.TITLE, DocmData.GetLabel(LabelKey.LACK_MATERIALS));
                info_param.Add(DataKey.CONTENT, DocmData.GetErrorDesc(ErrorDescKey.EQUIP_POS_LOCK));
                info_param.Add(DataKey.CENTER_BTN_LB, DocmData.GetLabel(LabelKey.OK));
                info_param.Add(DataKey.OK_CALLBACK, MsgHelper.Action(m_cur_plugin, MsgHelper.open_action));
                MsgManager.Broadcast(MsgHelper.Action(MsgHelper.PromptInfo, MsgHelper.open_action), info_param);
                yield break;
            }

            // 部位有装备，提示选择装备界面
            case EQUIP_POS_STATUS.DRAGON:
            // 部位是空的，提示选择装备界面
            case EQUIP_POS_STATUS.EMPTY:
            {
                // 获取装备仓库可以安装的装备，没有提示引导锻造
                List<SvrEquipment> m_svr_equip_list = EquipmentModel.GetEquipPackageList(pos);

                // With no fitting equipment in the package, a two-button prompt offers Cancel or
                // Forge; the right button calls this window's ok_forge action instead of opening
                // selection.
                if (m_svr_equip_list.Count <= 0)
                {
                    Hashtable info_param = new Hashtable();
                    info_param.Add(DataKey.BUTTON_NUM, 2);
                    info_param.Add(DataKey.TITLE, DocmData.GetLabel(LabelKey.LACK_MATERIALS));
                    info_param.Add(DataKey.CONTENT, DocmData.GetErrorDesc(ErrorDescKey.EQUIP_NONE_EQUIP));
                    info_param.Add(DataKey.LEFT_BTN_LB, DocmData.GetLabel(LabelKey.CANCEL));
                    info_param.Add(DataKey.RIGHT_BTN_LB, DocmData.GetLabel(LabelKey.FORGE_EQUIP));
                    info_param.Add(DataKey.RIGHT_CALLBACK, MsgHelper.Action(m_cur_plugin, MsgHelper.ok_forge_action));
                    MsgManager.Broadcast(MsgHelper.Action(MsgHelper.PromptInfo, MsgHelper.open_action), info_param);
                    yield break;
                }

                // The selection window gets the slot and a callback to action_refresh_hero_equips,
                // so the list here is reloaded after an item is chosen.
                Hashtable param = new Hashtable();
                param.Add(DataKey.POS, pos);
                param.Add(DataKey.CALLBACK, MsgHelper.Action(m_cur_plugin, "action_refresh_hero_equips"));
                MsgManager.Broadcast(MsgHelper.Action(MsgHelper.HeroSelectEquip, MsgHelper.open_action), param);
            }
            break;
        }
    }

    // 提示引导到锻造界面
    IEnumerator action_ok_forge(Hashtable hash_param)
    {
        // The forge guide is opened before this window closes itself, so the guide is already
        // requested when the close goes out.
        Hashtable hash_table = new Hashtable();
        hash_table.Add(DataKey.QUEST_GUIDE_TYPE, QuestGuideType.FORGE_ADD_EQUIP);
        MsgManager.Broadcast(MsgHelper.Action(MsgHelper.QuestGuide, MsgHelper.open_action), hash_table);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, MsgHelper.close_action), null);
        yield break;
    }

    // 购买经验界面响应
    IEnumerator action_hero_buy_experience_page(Hashtable hash_param)
    {
        // 龙经验道具
        List<Item> exp_item_list = DragonModel.GetDragonExpItemList();

        // 龙信息
        m_dragon_detail = DragonModel.GetSelfDragonDetail();

        // 进入购买经验界面状态
        if (hash_param.ContainsKey(DataKey.RE_POS))
        {
            bool re_pos = (bool)hash_param[DataKey.RE_POS];
            AddParam(hash_param, DataKey.RE_POS, re_pos);
        }
            
        // The detail is always reloaded as the player's own dragon here, replacing any other
        // player's dragon that was on show.
        AddParam(hash_param, DataKey.ITEM_LIST, exp_item_list);

        AddParam(hash_param, DataKey.HERO_DETAIL, m_dragon_detail);

        // 界面刷新
        RenderView(hash_param);
        yield break; 
    }

    // 技能树界面响应
    IEnumerator action_hero_skill_tree_page(Hashtable hash_param) {

        // The brief lists are fetched before ClearParam, and only the first element of each list
        // is ever read below.
        m_status = eHeroSubPanel.skill_tree;
        // 龙技能分类信息
        List<HeroSkillBrief> dragon_skill_brief = HeroSkillModel.GetDragonSkillBriefList();

        // 怪物技能分类信息
        List<HeroSkillBrief> monster_skill_brief = HeroSkillModel.GetMonsterSkillBriefList();

        // 数据清理
        ClearParam(hash_param);
        
        // 技能tab
        if (hash_param.ContainsKey(DataKey.TAB_STATUS))
        {
            // An explicit tab from the caller wins over the automatic choice below.
            m_skill_tree_tab = (int)hash_param[DataKey.TAB_STATUS];
        }
        else
        {
            // 如果有龙技能点先显示龙技能tab
            if (dragon_skill_brief.Count > 0)
            {
                // Automatic choice: dragon tab when the dragon has points left, else monster tab
                // when monsters do, else dragon tab; e.g. dragon 0 and monster 2 points give
                // MONSTER_SKILL, while 0 and 0 give DRAGON_SKILL.
                HeroSkillBrief remain = dragon_skill_brief[0];
                if (remain.m_remain_point > 0)
                {
                    m_skill_tree_tab = eSkillTreeTab.DRAGON_SKILL;
                }
                else
                {
                    // 否则如果有怪物技能点先显示怪物技能tab
                    if (monster_skill_brief.Count > 0)
                    {
                        HeroSkillBrief re = monster_skill_brief[0];
                        if (re.m_remain_point > 0)
                        {
                            m_skill_tree_tab = eSkillTreeTab.MONSTER_SKILL;
                        }
                        else
                        {
                            m_skill_tree_tab = eSkillTreeTab.DRAGON_SKILL;
                        }
                    }
                    else
                    {
                        m_skill_tree_tab = eSkillTreeTab.DRAGON_SKILL;
                    }

                }
            }
            else
            {
                // 否则如果有怪物技能点先显示怪物技能tab
                if (monster_skill_brief.Count > 0)
                {
                    HeroSkillBrief re = monster_skill_brief[0];
                    if (re.m_remain_point > 0)
                    {
                        m_skill_tree_tab = eSkillTreeTab.MONSTER_SKILL;
                    }
                    else
                    {
                        m_skill_tree_tab = eSkillTreeTab.DRAGON_SKILL;
                    }
                }
                else
                {
                    m_skill_tree_tab = eSkillTreeTab.DRAGON_SKILL;
                }
            }
        }
        // Stored both in the field and in the parameters, so later tech item and reset presses use
        // the tab shown here.
        AddParam(hash_param, DataKey.TAB_STATUS, m_skill_tree_tab);

        // 龙剩余技能点
        if (dragon_skill_brief.Count > 0)
        {
            HeroSkillBrief remain = dragon_skill_brief[0];
            // The remaining points go under plain string keys, and each key is added only when its
            // list is non-empty.
            AddParam(hash_param, "skill_remain_point", remain.m_remain_point);
        }

        // 技能树
        if (hash_param.ContainsKey(DataKey.RE_POS))
        {
            bool re_pos = (bool)hash_param[DataKey.RE_POS];
            AddParam(hash_param, DataKey.RE_POS, re_pos);
        }

        // 怪兽剩余技能点
        if (monster_skill_brief.Count > 0)
        {
            HeroSkillBrief remain = monster_skill_brief[0];
            AddParam(hash_param, "monster_remain_point", remain.m_remain_point);
        }

        // 界面刷新
        RenderView(hash_param);
        yield break; 
    }

    // 龙技能 tab按钮响应
    IEnumerator action_skill_tab_btn(Hashtable hash_param) {

        // 龙技能分类信息
        List<HeroSkillBrief> hero_skill_brief = HeroSkillModel.GetDragonSkillBriefList();

        // 龙技能tab
        m_skill_tree_tab = eSkillTreeTab.DRAGON_SKILL;

        // 技能树
        if (hash_param.ContainsKey(DataKey.RE_POS))
        {
            bool re_pos = (bool)hash_param[DataKey.RE_POS];
            AddParam(hash_param, DataKey.RE_POS, re_pos);
        }

        // Setting the field first makes later tech item and reset presses use dragon skills; only
        // the dragon brief list is sent to the view.
        AddParam(hash_param, DataKey.HERO_SKILL_BRIEF, hero_skill_brief);
        
        // 界面刷新
        RenderView(hash_param);
        yield break; 
    }

    // 怪物技能 tab按钮响应
    IEnumerator action_monster_skill_tab_btn(Hashtable hash_param) {

        // 怪物技能分类信息
        List<HeroSkillBrief> monster_skill_brief = HeroSkillModel.GetMonsterSkillBriefList();

        // 怪物技能tab
        m_skill_tree_tab = eSkillTreeTab.MONSTER_SKILL;

        // 保存页面参数
        if (hash_param.ContainsKey(DataKey.RE_POS))
        {
            bool re_pos = (bool)hash_param[DataKey.RE_POS];
            AddParam(hash_param, DataKey.RE_POS, re_pos);
        }

        // Mirrors the dragon tab handler, but sets the monster tab and sends the monster brief
        // list.
        AddParam(hash_param, DataKey.HERO_SKILL_BRIEF, monster_skill_brief);

        // 界面刷新
        RenderView(hash_param);

        yield break; 
    }

    // 技能点 响应
    IEnumerator action_skill_point_btn(Hashtable hash_param) {

        // 龙技能界面
        MsgManager.Broadcast(MsgHelper.Action(MsgHelper.DragonSkill, MsgHelper.open_action));
        yield break; 
    }

    // 技能按钮响应
    IEnumerator action__d_tech_item(Hashtable hash_param) {

        // The button's first name parameter is the skill id, and m_skill_tree_tab decides whether
        // it is looked up among dragon or monster skills.
        Transform button = (Transform)hash_param[DataKey.BUTTON];

        //item
        int item_id = int.Parse(Util.GetParamList(button.name)[0]);

        // This empty detail is replaced in both branches below; it only gives the variable a
        // starting value.
        var skill_detail = new HeroSkillDetail();

        // 龙技能
        if (m_skill_tree_tab == eSkillTreeTab.DRAGON_SKILL)
        {
            // 龙技能详细
            skill_detail = HeroSkillModel.GetDragonSkillDetail(item_id);
        }
        // 怪物技能
        else
        {
            // 怪物技能详细
            skill_detail = HeroSkillModel.GetMonsterSkillDetail(item_id);
        }

        // The add-skill window receives the tab as SKILL_TYPE so it knows which skill set the
        // detail belongs to.
        Hashtable hash_map = new Hashtable();
        hash_map.Add(DataKey.SKILL_TYPE, m_skill_tree_tab);
        hash_map.Add(DataKey.SKILL_DETAIL, skill_detail);
        MsgManager.Broadcast(MsgHelper.Action(MsgHelper.HeroSkillAdd, MsgHelper.open_action), hash_map);
        yield break; 
    }

    // 技能洗点按钮响应
    IEnumerator action_reset_skill_btn(Hashtable hash_param) {

        // Reset acts on whichever tab is current, so the monster tab resets monster skills.
        Hashtable hash_map = new Hashtable();
        hash_map.Add(DataKey.SKILL_TYPE, m_skill_tree_tab);
        MsgManager.Broadcast(MsgHelper.Action(MsgHelper.HeroResetSkill, MsgHelper.open_action), hash_map);
        yield break; 
    }

    // 技能界面返回按钮响应
    IEnumerator action_skill_tree_back_btn(Hashtable hash_param)
    {
        Hashtable hash_map = new Hashtable();

        // Reloads the player's own dragon before returning, then re-enters the hero page with a
        // fresh empty table, so that page works from these refreshed fields.
        m_dragon_detail = DragonModel.GetSelfDragonDetail();
        m_dragon_equip_list = DragonModel.GetDragonEquipList(m_dragon_detail);
        AddParam(hash_param, DataKey.HERO_DETAIL, m_dragon_detail);

        // The table added to above is not the one broadcast; the hero page receives only the empty
        // hash_map.
        MsgManager.Broadcast(MsgHelper.Action(MsgHelper.Hero, MsgHelper.hero_page), hash_map);
        yield break;
    }

    // 购买经验返回按钮响应
    IEnumerator action_buy_exp_back_btn(Hashtable hash_param)
    {
        Hashtable hash_map = new Hashtable();

        m_dragon_detail = DragonModel.GetSelfDragonDetail();
        m_dragon_equip_list = DragonModel.GetDragonEquipList(m_dragon_detail);
        AddParam(hash_param, DataKey.HERO_DETAIL, m_dragon_detail);

        MsgManager.Broadcast(MsgHelper.Action(MsgHelper.Hero, MsgHelper.hero_page), hash_map);
        yield break;
    }

    // 选择装备界面关闭按钮响应
    IEnumerator action_select_equip_back_btn(Hashtable hash_param) {

        // Unlike the other back buttons, this one re-enters the hero page without reloading the
        // dragon, relying on the callback passed when selection was opened.
        Hashtable hash_map = new Hashtable();

        MsgManager.Broadcast(MsgHelper.Action(MsgHelper.Hero, MsgHelper.hero_page), hash_map);
        yield break; 
    }

    // 龙buff 信息按钮响应
    IEnumerator action_hero_buff_info_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(MsgHelper.HeroBuff, MsgHelper.open_action));

        yield break;
    }

    //立即复活
    public IEnumerator action_instant_revive_btn(Hashtable hash_param)
    {
        // If the item's current price is below the consume-remind threshold, the callback runs at
        // once without asking; for example, a price of 50 against a threshold of 100 skips the
        // prompt.
        int item_id = m_item.m_id;
        if (ItemModel.GetItemNowPrice(item_id) < DataUtil.GetConsumeRemind())
        {
            Hashtable map = new Hashtable();
            map.Add(DataKey.ITEM_ID, item_id);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, MsgHelper.instant_revive_btn_callback_action), map);
            yield break;
        }
        // At or above the threshold, MdUtil.ConsumeRemind is asked to confirm first, with the same
        // callback action and item id.
        string call_back = MsgHelper.Action(m_cur_plugin, MsgHelper.instant_revive_btn_callback_action);
        string content = DocmData.GetLabel(LabelKey.ARE_YOU_INSTANT_REVIVE);
        Hashtable map1 = new Hashtable();
        map1.Add(DataKey.ITEM_ID, item_id);
        MdUtil.ConsumeRemind(call_back, content, map1);
        yield return false;
    }

    //立即复活回调
    public IEnumerator action_instant_revive_btn_callback(Hashtable hash_param)
    {
        // Revives with m_item rather than the ITEM_ID in the table, and waits for the server reply
        // before reading its error code.
        MdNetParam mdnp = DragonModel.RequestReviveSelfDragon(m_item);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp);
        if (err_code != ErrorCode.SUCCESS)
        {
            yield break;
        }
        // Only a successful reply reloads the dragon and re-enters the hero page; any error ends
        // the handler and leaves the view as it was.
        refreshHeroStatus();
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, MsgHelper.hero_page), new Hashtable());
    }

    // 打开联盟商店
    public IEnumerator action_alliance_store_btn(Hashtable map)
    {
        // Without an alliance, an error window opens instead of the store.
        if (AllianceModel.HasJoin())
        {
            MsgManager.Broadcast(MsgHelper.Action(MsgHelper.AllianceStore, MsgHelper.open_action), new Hashtable());
        }
        else
        {
            Hashtable hash_table = new Hashtable();
            hash_table.Add(DataKey.CONTENT, DocmData.GetErrorDesc(ErrorDescKey.NO_ALLIANCE));
            MsgManager.Broadcast(MsgHelper.Action(MsgHelper.Error, MsgHelper.open_action), hash_table);
        }

        yield break;
    }

    /// <summary>
    /// 打开龙buff界面
    /// </summary>
    public IEnumerator action_hero_btn(Hashtable has_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(MsgHelper.HeroBuff, MsgHelper.open_action), null);

        yield break;
    }


    #region 回调
    // 增加经验按钮响应
    IEnumerator action_add_exp_btn(Hashtable hash_param) {

        // 购买经验界面
        MsgManager.Broadcast(MsgHelper.Action(MsgHelper.DragonAddExp, MsgHelper.open_action));
        yield break; 
    }

    // 刷新龙装备
    IEnumerator action_refresh_hero_equips(Hashtable hash_param)
    {
        // 龙基本信息
        m_dragon_detail = DragonModel.GetSelfDragonDetail();
        // Always reloads the player's own dragon, then sends both detail and equipment list so the
        // redraw shows the new equipment.
        AddParam(hash_param, DataKey.HERO_DETAIL, m_dragon_detail);

        // 装备
        m_dragon_equip_list = DragonModel.GetDragonEquipList(m_dragon_detail);

        AddParam(hash_param, DataKey.HERO_EQUIP_LIST, m_dragon_equip_list);

        // 界面刷新
        RenderView(hash_param);

        yield break; 
    }

    // 经验进度条刷新回调
    IEnumerator action_refresh_exp_progress(Hashtable hash_param)
    {
        // 龙基本信息
        m_dragon_detail = DragonModel.GetSelfDragonDetail();
        // 装备
        m_dragon_equip_list = DragonModel.GetDragonEquipList(m_dragon_detail);

        // Reloads both fields, but only the detail is added to the parameters for this redraw.
        AddParam(hash_param, DataKey.HERO_DETAIL, m_dragon_detail);

        // 界面刷新
        RenderView(hash_param);

        yield break;
    }

    // 技能点刷新回调
    IEnumerator action_refresh_skill_point(Hashtable hash_param) {
        // Instead of redrawing directly, this re-enters the hero page with an empty table, which
        // rebuilds the page from the refreshed fields.
        Hashtable hash_map = new Hashtable();

        // 龙基本信息
        m_dragon_detail = DragonModel.GetSelfDragonDetail();
        // 装备
        m_dragon_equip_list = DragonModel.GetDragonEquipList(m_dragon_detail);

        AddParam(hash_param, DataKey.HERO_DETAIL, m_dragon_detail);

        // 界面刷新
        MsgManager.Broadcast(MsgHelper.Action(MsgHelper.Hero, MsgHelper.hero_page), hash_map);
        yield break;
    }

    // 龙名称刷新回调
    IEnumerator action_refresh_hero_name(Hashtable hash_param)
    {
        // 龙基本信息
        m_dragon_detail = DragonModel.GetSelfDragonDetail();
        // 装备
        m_dragon_equip_list = DragonModel.GetDragonEquipList(m_dragon_detail);

        AddParam(hash_param, DataKey.HERO_DETAIL, m_dragon_detail);

        // 界面刷新
        RenderView(hash_param);

        yield break;
    }

    // 龙头像刷新回调
    IEnumerator action_refresh_hero_icon(Hashtable hash_param) {

        // The own-dragon detail is loaded only for comparison; a different owner means another
        // player's dragon is on show.
        DragonDetail hero_detail = DragonModel.GetSelfDragonDetail();

        // 建筑物详细界面查看别人的龙
        if (m_dragon_detail.m_user_id != hero_detail.m_user_id)
        {
            // The viewed dragon is kept, so an icon change of the player's own dragon does not
            // replace it.
            AddParam(hash_param, DataKey.HERO_DETAIL, m_dragon_detail);
        }
        else
        {
            AddParam(hash_param, DataKey.HERO_DETAIL, hero_detail);  
        }

        // 装备
        m_dragon_equip_list = DragonModel.GetDragonEquipList(m_dragon_detail);

        // 界面刷新
        RenderView(hash_param);

        yield break;
    }


    // 龙信息刷新文本回调
    IEnumerator action_refresh_hero_status(Hashtable hash_param)
    {
        // Ignores the update while another player's dragon is on show, so a player data event
        // cannot swap the viewed dragon for the player's own.
        if (m_dragon_detail.m_user_id != UserData.GetUserId())
        {
            yield break;
        }

        //刷新龙的状态异常
        refreshHeroStatus();

        // 界面刷新
        RenderView(hash_param);

        yield break;
    }


    // 打开个人信息设置
    IEnumerator action_setting_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(MsgHelper.PlayerInfo, MsgHelper.open_action));
        yield return true;
    }

    // 问号按钮触发回调
    IEnumerator action_question_btn(Hashtable hash_param)
    {
        Hashtable hash_table = new Hashtable();
        // The question button and the help button below open the same help window with different
        // source types.
        hash_table.Add(DataKey.SRC_TYPE, HelpInfoSrcType.HERO_DRAGON);
        MsgManager.Broadcast(MsgHelper.Action(MsgHelper.HelpInfo, MsgHelper.open_action), hash_table);

        yield break;
    }

    // 帮助按钮触发回调
    IEnumerator action_help_btn(Hashtable hash_param)
    {
        Hashtable hash_table = new Hashtable();
        hash_table.Add(DataKey.SRC_TYPE, HelpInfoSrcType.BUILD_FUN);
        MsgManager.Broadcast(MsgHelper.Action(MsgHelper.HelpInfo, MsgHelper.open_action), hash_table);

        yield break;
    }

    /// <summary>
    /// 宝石按钮响应
    /// </summary>
    IEnumerator action_gem_btn(Hashtable hash_param) {
        MsgManager.Broadcast(MsgHelper.Action(MsgHelper.Iap, MsgHelper.open_action));
        yield break;
    }

    /// <summary>
    /// status defaults to 0, and every call in this class uses that default.
    /// </summary>
    void SetErrorWindow(string content, int status = 0){
        
        Hashtable hash_table = new Hashtable();
        hash_table.Add(DataKey.STATUS, status);
        hash_table.Add(DataKey.CONTENT, content);
        MsgManager.Broadcast(MsgHelper.Action(MsgHelper.Error, MsgHelper.open_action), hash_table);
    }

    #endregion

    // 增加能量按钮触发回调
    public IEnumerator action_add_energy_btn(Hashtable hash_param)
    {
        Hashtable map = new Hashtable();
        // The energy window is given the hero page as its callback, so closing it returns to this
        // page.
        map.Add(DataKey.CALL_BACK, MsgHelper.Action(MsgHelper.Hero, MsgHelper.hero_page));
        MsgManager.Broadcast(MsgHelper.Action(MsgHelper.HeroAddEnergy, MsgHelper.open_action), map);
        yield break;
    }

    // 目标坐标
    public IEnumerator action_march_target_desc(Hashtable hash_param)
    {
        if (m_dragon_detail.m_status == HeroStatus.MARCHING)
        {
            int target_sid = UserData.GetServerId();
            // The target position id is turned into map coordinates, all windows are closed, and
            // the world map opens on the dragon's target server.
            Coord coord = CityModel.IdToCoord(m_dragon_detail.m_target_pos_id);
            MdUtil.CloseAllWindow();
            MdUtil.SwitchToWorldMap(m_dragon_detail.m_target_sid, coord.m_x, coord.m_y);
        }

        yield break;
    }

    // 被俘虏坐标
    public IEnumerator action_captured_by_position_desc(Hashtable hash_param)
    {
        if (m_dragon_detail.m_status == HeroStatus.CAPTURED || m_dragon_detail.m_status == HeroStatus.MARCH_RETURNING || m_dragon_detail.m_status == HeroStatus.IN_MAP)
        {
            // Captured, returning and in-map dragons all jump to the captor's position on the
            // captor's server.
            Coord coord = CityModel.IdToCoord(m_dragon_detail.m_hero_captor_brief.m_pos_id);
            MdUtil.CloseAllWindow();
            MdUtil.SwitchToWorldMap(m_dragon_detail.m_hero_captor_brief.m_sid, coord.m_x, coord.m_y);
        }

        yield break;
    }

    // 邮件联系俘虏龙的人
    public IEnumerator action_mail_capturer_btn(Hashtable hash_param)
    {
        List<string> address_list = new List<string>();
        // The captor's player name is the only recipient, and address editing is turned off.
        address_list.Add(m_dragon_detail.m_hero_captor_brief.m_playr_name);

        Hashtable hash_table = new Hashtable();
        hash_table.Add(DataKey.CAN_ADDR_EDIT, false);
        hash_table.Add(DataKey.ADDRESS_LIST, address_list);
        hash_table.Add(DataKey.TYPE, MAIL_SEND_TYPE.PLAYER_TO_PLAYERS);
        MsgManager.Broadcast(MsgHelper.Action(MsgHelper.MailWrite, MsgHelper.open_action), hash_table);

        yield break;
    }

    public IEnumerator action_rescue_btn(Hashtable hash_param)
    {
        // 龙信息

        Coord coord = CityModel.IdToCoord(m_dragon_detail.m_hero_captor_brief.m_pos_id);
        
        // Switches to the captor's map position first, then closes only this window, not all
        // windows.
        MdUtil.SwitchToWorldMap(m_dragon_detail.m_hero_captor_brief.m_sid, coord.m_x, coord.m_y);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, MsgHelper.close_action), new Hashtable());

        yield break;
    }

    /// <summary>
    /// Same revive flow as action_instant_revive_btn_callback without the price check; it also
    /// relies on m_item set by action_hero_page.
    /// </summary>
    public IEnumerator action_revive_btn(Hashtable hash_param)
    {
        MdNetParam mdnp = DragonModel.RequestReviveSelfDragon(m_item);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int err_code = NetProtocol.GetErrCode(mdnp);
        if(err_code != ErrorCode.SUCCESS)
        {
            yield break;
        }
        refreshHeroStatus();
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, MsgHelper.hero_page), new Hashtable());
    }

    /// <summary>
    /// Shared by the revive handlers and the status refresh; it always loads the player's own
    /// dragon and its equipment together so the two fields stay in step.
    /// </summary>
    private void refreshHeroStatus()
    {
        // 龙基本信息
        m_dragon_detail = DragonModel.GetSelfDragonDetail();
        // 装备
        m_dragon_equip_list = DragonModel.GetDragonEquipList(m_dragon_detail);
    }

    /// <summary>
    /// 显示位置
    /// </summary>
    public IEnumerator action_display_equip_btn(Hashtable has_param) 
    {
        // Showing and hiding slot positions play the same sound; the redraw uses whatever
        // parameters the caller passed.
        MusicManager.Play(Enum_Music.dragon_equip_dakai.ToString(), false);
        // 界面刷新
        RenderView(has_param);
        yield break; 
    }

    /// <summary>
    /// 隐藏位置
    /// </summary>
    public IEnumerator action_hide_equip_btn(Hashtable has_param) 
    {
        MusicManager.Play(Enum_Music.dragon_equip_dakai.ToString(), false);
        // 界面刷新
        RenderView(has_param);
        yield break; 
    }
}
