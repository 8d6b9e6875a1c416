/*
 * Builds and drives a game report window. view_init runs once: it registers the page and footer
 * tab groups, loads the troop and knight templates, and sets up the scroll views, the dynamic
 * report lists and the shared item pool. view_open reads "report_type" and "status" from the map
 * and broadcasts one "Report" action message chosen by the report type. For a detail report,
 * SetReportParam first casts m_report_detail.m_param into the typed field for its display type.
 * Each section builder then takes an item from m_item_pool, appends it to m_need_trans_list and
 * fills it from that field, and SetNeedTransUpDown stacks the items in the order they were
 * appended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class ReportView : WindowBaseView
{
    private const int MAX_LEVEL = 200;

    private UIPlayTween m_play_tween;
    private float offset = 0;
    /// <summary>
    /// Starts at 330 and is put back to 330 in view_close, so every opening of the window begins
    /// from the same value.
    /// </summary>
    private float y = 330f;
    /// <summary>
    /// Overwritten in view_open only when the map has a "status" key; otherwise it keeps the value
    /// from the previous opening.
    /// </summary>
    private int status = 0;
    /// <summary>
    /// Filled in view_init with seven page roots, and the order of the AddTab calls fixes each
    /// page's position in the group.
    /// </summary>
    private TabGroup m_page_tab = new TabGroup();
    /// <summary>
    /// Holds eight footer tabs, added in view_init in a fixed order from report_attack_tab to
    /// invalid_report_tab.
    /// </summary>
    private TabGroup m_report_footer_tab = new TabGroup();
    private TabGroup m_attack_result_status = new TabGroup();
    private TabGroup m_defender_hero_status = new TabGroup();
    private TabGroup m_attacker_knight_status = new TabGroup();
    private TabGroup m_defender_knight_status = new TabGroup();
    private TabGroup m_scout_assign_knight = new TabGroup();
    /// <summary>
    /// The typed report parameters below are written only by SetReportParam, one field per
    /// display-type group, and are read by the section builders. They are never cleared, so a field
    /// not matched by the current report still holds whatever an earlier report stored.
    /// </summary>
    private ReportParamThroneState m_report_param_throne_state;
    // 增援
    private ReportParamDispatch m_report_param_dispatch;
    // 战斗
    private ReportParamAggression m_report_param_aggression;
    // 侦查
    private ReportParamScout m_report_param_scout;
    // 龙讨伐
    private ReportParamDragonAttack m_report_param_hero_attack;
    // 部落战
    private ReportParamAggression m_report_param_tribe_battle;
    // 龙放置、销毁
    private ReportParamDragonDispose m_report_param_hero_dispose;
    // 访问
    private ReportParamVisit m_report_param_visit;
    // 屯兵
    private ReportParamCamp m_report_param_camp;

    /// <summary>
    /// Local position of the tollage page's king name label, captured once in view_init.
    /// </summary>
    private Vector3 tollage_king_name_label;

    private CameraView m_report_page_camera_view = new CameraView();
    private CameraView m_collect_tax_scroll_view = new CameraView();
    private ObjInstantian m_collect_tax_obj = new ObjInstantian();
    private CameraView m_tollage_scroll_view = new CameraView();
    /// <summary>
    /// Pool rooted at detail_item_list: AddItem hands out a section item by template name, and
    /// ReturnItems in view_open and view_close takes them all back.
    /// </summary>
    private ListItemPool m_item_pool = new ListItemPool();
    /// <summary>
    /// Each DynamicScrollObjList gets, in view_init, a panel, its item root, a value setter, drag
    /// and release handlers and a load-more handler.
    /// </summary>
    private DynamicScrollObjList m_resource_report_item = new DynamicScrollObjList();
    private InstantianObjList m_visit_report_list = new InstantianObjList();
    private DynamicScrollObjList m_dragon_fight_list = new DynamicScrollObjList();
    private DynamicScrollObjList m_transport_list = new DynamicScrollObjList();
    /// <summary>
    /// Holds a single ScrollInfo for detail_item_list, built at the end of view_init together with
    /// its starting x offset.
    /// </summary>
    private List<ScrollInfo> m_report_camera_list ;
    private ReportDetail m_report_detail;
    /// <summary>
    /// Section items in display order for the current detail report; SetNeedTransUpDown pairs each
    /// item with the next one, and view_open clears the list.
    /// </summary>
    private List<Transform> m_need_trans_list = new List<Transform>();
    /// <summary>
    /// 当前战报状态
    /// </summary>
    private bool m_is_active = false;
    /// <summary>
    /// 战报界面显示
    /// </summary>
    private int m_report_type;
    /// <summary>
    /// 矿产
    /// </summary>
    private List<ResourceReport> m_resource_report_list;
    /// <summary>
    /// Holds a DetailReportList.
    /// </summary>
    private DetailReportList m_detail_report_list;
    private TabGroup m_report_top_tab_status = new TabGroup();
    private int m_new_report_num;

    public ReportView()
        : base()
    {
       
    }

    /// <summary>
    /// Wires every widget once, before any view_open. The tab groups take their children in the
    /// order written here, and the three dynamic lists share the same argument pattern. The visit
    /// list is set up in steps: Init with no prefab, then SetDynamic, then the two bottom-drag
    /// callbacks.
    /// </summary>
    public override void view_init(Hashtable map)
    {
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_page_tab.AddTab(m_ui_container["report_page"].transform);
        m_page_tab.AddTab(m_ui_container["resource_page"].transform);
        m_page_tab.AddTab(m_ui_container["visit_page"].transform);
        m_page_tab.AddTab(m_ui_container["collect_tax_page"].transform);
        m_page_tab.AddTab(m_ui_container["tollage_page"].transform);
        m_page_tab.AddTab(m_ui_container["dragon_attack_page"].transform);
        m_page_tab.AddTab(m_ui_container["transport_page"].transform);
        m_report_footer_tab.AddTab(m_ui_container["report_attack_tab"].transform);
        m_report_footer_tab.AddTab(m_ui_container["report_scout_tab"].transform);
        m_report_footer_tab.AddTab(m_ui_container["other_report_tab"].transform);
        m_report_footer_tab.AddTab(m_ui_container["alliance_report_tab"].transform);
        m_report_footer_tab.AddTab(m_ui_container["alliance_attack_tab"].transform);
        m_report_footer_tab.AddTab(m_ui_container["report_hero_tab"].transform);
        m_report_footer_tab.AddTab(m_ui_container["report_monster_tab"].transform);
        m_report_footer_tab.AddTab(m_ui_container["invalid_report_tab"].transform);
        // Places the troop and knight prefabs into their template nodes before the scroll views
        // and the pool are initialised.
        DynamicLoadNode();
        m_report_page_camera_view.Init(m_ui_container["report_page"]["report_detail_list_panel"].transform);
        m_collect_tax_scroll_view.Init(m_ui_container["collect_tax_page"]["report_status_scroll_view"].transform);
        // Sets up the collect-tax list under tax_list_root with item_x 74, item_y 0 and 1, the
        // same argument order as the army grids further down.
        m_collect_tax_obj.Init(m_ui_container["collect_tax_page"]["report_status_scroll_view"]["have_report_status"]["tax_list_root"].transform, 74f, 0f, 1, false);
        m_tollage_scroll_view.Init(m_ui_container["tollage_page"]["report_status_scroll_view"].transform);
      
        m_item_pool.Init(m_ui_container["detail_item_list"].transform);

        GameObject report_info_item = (GameObject)ResourceManager.Load(m_item_path + "report_list_item");
        // Resource reports are filled by SetResourceValue. AddMoreReport is the load-more handler,
        // and ReportDragStatus and ReportReleaseStatus are the drag and release handlers.
        m_resource_report_item.Init(m_ui_container["resource_page"]["report_list_panel"].transform, m_ui_container["resource_page"]["report_list_panel"]["report_item_list"].transform, SetResourceValue, DynamicScrollObjList.ScrollDirection.Vertical, ReportDragStatus, ReportReleaseStatus, AddMoreReport,0, 50, false);
        
        // Same setup for dragon attack reports, with SetDragonFightValue as setter and
        // AddMoreDragonFightReport as load-more handler.
        m_dragon_fight_list.Init(m_ui_container["dragon_attack_page"]["report_list_panel"].transform, m_ui_container["dragon_attack_page"]["report_list_panel"]["report_item_list"].transform, SetDragonFightValue, DynamicScrollObjList.ScrollDirection.Vertical, ReportDragDragonFightStatus, ReportReleaseDragonFightStatus, AddMoreDragonFightReport, 0, 50, false);
        // The transport list is one level deeper, under report_list_panel_scroll_view, unlike the
        // other pages whose report_list_panel sits directly under the page.
        m_transport_list.Init(m_ui_container["transport_page"]["report_list_panel_scroll_view"]["report_list_panel"].transform, m_ui_container["transport_page"]["report_list_panel_scroll_view"]["report_list_panel"]["report_item_list"].transform, SetTransportValue, DynamicScrollObjList.ScrollDirection.Vertical, ReportDragTransportStatus, ReportReleaseTransportStatus, AddMoreTransportReport, 0, 50, false);

        // Two-entry group on the report page: gem_title_root first, page_status second.
        m_report_top_tab_status.AddTab(m_ui_container["report_page"]["gem_title_root"].transform);
        m_report_top_tab_status.AddTab(m_ui_container["report_page"]["page_status"].transform);

        // The visit list is built with a null prefab and gets its content through
        // SetDynamic(SetVisitValue) and the drag callbacks that follow.
        m_visit_report_list.Init(m_ui_container["visit_page"]["report_list_panel"].transform, m_ui_container["visit_page"]["report_list_panel"]["report_item_list"].transform, (GameObject)null);
        m_visit_report_list.SetDynamic(SetVisitValue);
        m_visit_report_list.SetDragBottomCallback(AddMoreVisitReport,50);
        m_visit_report_list.SetDragReleaseBottom(VisitReportDragStatus, VisitReportReleaseStatus, 50);
        // Read before any report is shown, so it records the label's position as laid out in the
        // prefab.
        tollage_king_name_label = m_ui_container["tollage_page"]["king_info_root"]["king_name_desc"].transform.localPosition;
        m_report_camera_list = new List<ScrollInfo>();
        ScrollInfo scroll_info = new ScrollInfo();
        scroll_info.m_trans = m_ui_container["detail_item_list"].transform;
        // Stores the list root's x offset at init time, before any scrolling has moved it.
        scroll_info.m_parent_x_offset = scroll_info.m_trans.localPosition.x;
        m_report_camera_list.Add(scroll_info);
    }

    /// <summary>
    /// Instantiates one troop_simple_item and one knight_simple_item and parents them under the
    /// troop and knight template nodes of report_detail_list_panel.
    /// </summary>
    public void DynamicLoadNode()
    {
        GameObject army_list_troops = ResourceManager.LoadInstantiate(m_item_path + "troop_simple_item");
        UiUtil.SetParent(army_list_troops, m_ui_container["report_detail_list_panel"]["army_list_info_item"]["army_list_troops_info"]["troop_simple_root"].transform);

        GameObject h_k = ResourceManager.LoadInstantiate(m_item_path + "knight_simple_item");
        UiUtil.SetParent(h_k, m_ui_container["report_detail_list_panel"]["knight_info_item"]["have_knight_status"]["knight_simple_root"].transform);
    }

    /// <summary>
    /// Makes the window visible, plays the open tween, then empties the pool and the section list
    /// so nothing from the previous report remains. It then broadcasts one page action with the
    /// incoming map passed on.
    /// </summary>
    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);
        m_play_tween.Play(true);

        //clear item pool
        m_item_pool.ReturnItems();
        m_need_trans_list.Clear();

        if (map.ContainsKey("report_type"))
        {
            // The map value must be a boxed int; unboxing any other type throws
            // InvalidCastException.
            m_report_type = (int)map["report_type"];
        }
        if (map.ContainsKey("status"))
        {
            status = (int)map["status"];
        }
        // REPORT_MIN shares the resource page message. A report type with no case broadcasts
        // nothing, so the window opens without any page message.
        switch (m_report_type)
        {
            case WindowType.REPORT_MIN:
            case WindowType.REPORT_RESOURCE:
                MsgManager.Broadcast(MsgHelper.Action("Report", "action_resource_page"), map);
                break;
            case WindowType.REPORT_VISIT:
                MsgManager.Broadcast(MsgHelper.Action("Report", "action_visit_page"), map);
                break;
            case WindowType.REPORT_COLLECT :
                MsgManager.Broadcast(MsgHelper.Action("Report", "action_collect_tax_page"), map);
                break;
            case WindowType.REPORT_TOLLAGE:
                MsgManager.Broadcast(MsgHelper.Action("Report", "action_tollage_page"), map);
                break;
			case WindowType.REPORT_TRANSPORT:
				MsgManager.Broadcast(MsgHelper.Action ("Report", "action_transport_page"), map);
				break;
            case WindowType.REPORT_NOMAL:
            case WindowType.REPORT_BATTLE:
            case WindowType.REPORT_SCOUT:
            case WindowType.REPORT_HERO:
            case WindowType.REPORT_MONSTER:
            case WindowType.REPORT_HERO_CALLBACK:
            case WindowType.REPORT_HERO_SCOUT:
            case WindowType.REPORT_DRAGON:
            case WindowType.REPORT_RESOURCE_FIELD:
            case WindowType.REPORT_STRONGHOLD:
            case WindowType.REPORT_DRAGON_ASSIGN:
            case WindowType.REPORT_HERO_ASSIGN:
            case WindowType.REPORT_CAMP:
            case WindowType.REPORT_SCOUT_TRIBE:
            case WindowType.REPORT_DEFENSE_TRIBE:
            case WindowType.REPORT_THRONE_1:
            case WindowType.REPORT_THRONE_2:
            case WindowType.REPORT_THRONE_3:
            case WindowType.REPORT_THRONE_4:
            case WindowType.REPORT_THRONE_STATE:
            case WindowType.REPORT_IDOL:
                // All battle, scout, hero, camp, tribe, throne and idol types open the same report
                // page, and m_report_detail.m_display_type later decides which sections are built
                // there.
                MsgManager.Broadcast(MsgHelper.Action("Report", "action_report_page"), map);
                break;
            case WindowType.REPORT_DRAGONS:
                MsgManager.Broadcast(MsgHelper.Action("Report", "action_dragon_attack_page"), map);
                break;
        }

        // Every step above runs on the coroutine's first step, and it ends at once.
        yield break;
    }

    /// <summary>
    /// Returns pooled items and resets y before hiding. With a tween, it plays backwards and the
    /// coroutine waits 0.1 s without deactivating the transform here; only when there is no tween
    /// is the transform deactivated directly.
    /// </summary>
    public override IEnumerator view_close(Hashtable map)
    {
        //clear item pool
        m_item_pool.ReturnItems();
        y = 330f;
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
            yield return new WaitForSeconds(0.1f);
        }
        else
        {
            Util.SetActive(m_trans, false);
        }
        yield break;
    }

    /// <summary>
    /// Casts m_report_detail.m_param to the type for its display type and stores it in that group's
    /// field. A param of another type throws InvalidCastException. TRIBE and BATTLE are also
    /// ReportParamAggression but go to m_report_param_tribe_battle, so builders reading
    /// m_report_param_aggression do not see them. Display types without a case change no field.
    /// </summary>
    private void SetReportParam()
    {
        switch (m_report_detail.m_display_type)
        {
            case REPORT_DISPLAY_TYPE.REINFORCE:
            case REPORT_DISPLAY_TYPE.TRANSPORT: //  Transport 运输           
            case REPORT_DISPLAY_TYPE.OCCUPY:
            case REPORT_DISPLAY_TYPE.MONSTER_NEST_COLLECT://Monster Nest Collect 怪物窝收取              
            case REPORT_DISPLAY_TYPE.RALLY_REINFORCE://Rally Reinforce  集结增援  
            case REPORT_DISPLAY_TYPE.DRAGON_ASSIGN:
            case REPORT_DISPLAY_TYPE.THRONE_REINFORCE:
            case REPORT_DISPLAY_TYPE.THRONE_DISPATCH:
                m_report_param_dispatch = (ReportParamDispatch)m_report_detail.m_param;
                break;
            case REPORT_DISPLAY_TYPE.RALLY_WAR:
            case REPORT_DISPLAY_TYPE.THRONE_ATTACK:
            case REPORT_DISPLAY_TYPE.THRONE_RALLY_WAR:
            case REPORT_DISPLAY_TYPE.ATTACK:
            case REPORT_DISPLAY_TYPE.IDOL_ATTACK:
                m_report_param_aggression = (ReportParamAggression)m_report_detail.m_param;
                break;
            case REPORT_DISPLAY_TYPE.TRIBE:
            case REPORT_DISPLAY_TYPE.BATTLE:
                m_report_param_tribe_battle = (ReportParamAggression)m_report_detail.m_param;
                break;
            case REPORT_DISPLAY_TYPE.SCOUT_THRONE:
            case REPORT_DISPLAY_TYPE.SCOUT_CITY:
            case REPORT_DISPLAY_TYPE.SCOUT_WILD:
            case REPORT_DISPLAY_TYPE.SCOUT_BATTLE_TRIBE:
            case REPORT_DISPLAY_TYPE.THRONE_SCOUT:
            case REPORT_DISPLAY_TYPE.IDOL_SCOUT:
                m_report_param_scout = (ReportParamScout)m_report_detail.m_param;
                break;
            case REPORT_DISPLAY_TYPE.DRAGON_FIGHT://Dragon Fight  龙讨伐       
                m_report_param_hero_attack = (ReportParamDragonAttack)m_report_detail.m_param;
                break;
            case REPORT_DISPLAY_TYPE.DRAGON_RELEASE://Dragon Release 龙撤回       
            case REPORT_DISPLAY_TYPE.DRAGON_KILLED://Dragon Destroy  龙被杀死   
                m_report_param_hero_dispose = (ReportParamDragonDispose)m_report_detail.m_param;
                break;
            case REPORT_DISPLAY_TYPE.VISIT://Visit  访问
                m_report_param_visit = (ReportParamVisit)m_report_detail.m_param;
                break;
            case REPORT_DISPLAY_TYPE.CAMP:
                // A camp report is stored only when m_result is 0. Any other result leaves
                // m_report_param_camp holding the previous camp report, or null.
                if (m_report_detail.m_result == 0)
                {
                    m_report_param_camp = (ReportParamCamp)m_report_detail.m_param;
                }
                break;
            case REPORT_DISPLAY_TYPE.THRONE_STATE_REPORT://王座状态报告
                m_report_param_throne_state = (ReportParamThroneState)m_report_detail.m_param;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 设置各组件上下关系
    /// </summary>
    private void SetNeedTransUpDown()
    {
        // Stops one short of the end so that each item is paired with its successor. Three items
        // give pairs (0,1) and (1,2), each with gap 2; zero or one item gives no call.
        for (int i = 0; i < m_need_trans_list.Count - 1; i++)
        {
            UiUtil.SetWidgetUpDown(m_ui_container[m_need_trans_list[i]].transform, m_ui_container[m_need_trans_list[i + 1]].transform, 2);
        }
    }

    /// <summary>
    /// Adds the header as a pooled item, sets its background icon from m_illust_icon_name, then
    /// picks a title setter by display type. Throne reinforce and dispatch reuse SetReinforceTitle,
    /// and display types without a case keep whatever title the pooled item already shows.
    /// </summary>
    private void SetTitleContent()
    {
        Transform trans = null;
        trans = m_item_pool.AddItem("header_info_item");
        m_need_trans_list.Add(trans);
        NGUITools.SetActive(trans.gameObject, true);
        m_ui_container[trans]["detail_report_bg_icon"].icon = m_report_detail.m_illust_icon_name;
        switch (m_report_detail.m_display_type)
        {
            case REPORT_DISPLAY_TYPE.ATTACK://1 Attack 战斗
            case REPORT_DISPLAY_TYPE.THRONE_ATTACK:
            case REPORT_DISPLAY_TYPE.IDOL_ATTACK:
                SetAttackTitle(trans);
                break;
            case REPORT_DISPLAY_TYPE.RALLY_WAR:
            case REPORT_DISPLAY_TYPE.THRONE_RALLY_WAR:
                SetRallyAttackTitle(trans);
                break;
            case REPORT_DISPLAY_TYPE.TRIBE:
            case REPORT_DISPLAY_TYPE.BATTLE:
                SetTribeBattleTitle(trans);
                break;
            case REPORT_DISPLAY_TYPE.DRAGON_FIGHT:
                SetHeroFightTitle(trans);
                break;
            case REPORT_DISPLAY_TYPE.SCOUT_THRONE:
            case REPORT_DISPLAY_TYPE.SCOUT_CITY:
            case REPORT_DISPLAY_TYPE.SCOUT_WILD:
            case REPORT_DISPLAY_TYPE.SCOUT_BATTLE_TRIBE:
            case REPORT_DISPLAY_TYPE.THRONE_SCOUT:
            case REPORT_DISPLAY_TYPE.IDOL_SCOUT:
                SetScoutTitle(trans);
                break;
            case REPORT_DISPLAY_TYPE.OCCUPY://OCCUPY 占领
                SetOccupyTitle(trans);
                break;
            case REPORT_DISPLAY_TYPE.MONSTER_NEST_COLLECT:
                SetHeroOcuppyTitle(trans);
                break;
            case REPORT_DISPLAY_TYPE.REINFORCE:
            case REPORT_DISPLAY_TYPE.RALLY_REINFORCE:
            case REPORT_DISPLAY_TYPE.DRAGON_ASSIGN:
                SetReinforceTitle(trans);
                break;
            case REPORT_DISPLAY_TYPE.TRANSPORT:
                SetTransportTitle(trans);
                break;
            case REPORT_DISPLAY_TYPE.DRAGON_RELEASE:
            case REPORT_DISPLAY_TYPE.DRAGON_KILLED:
                SetHeroTitle(trans);
                break;
            case REPORT_DISPLAY_TYPE.CAMP:
                SetCampTitle(trans);
                break;
            case REPORT_DISPLAY_TYPE.THRONE_STATE_REPORT:
                SetThroneStateTitle(trans);
                break;
            case REPORT_DISPLAY_TYPE.THRONE_REINFORCE:
            case REPORT_DISPLAY_TYPE.THRONE_DISPATCH:
                SetReinforceTitle(trans);
                break;
            default:
                break;
        }

        // Runs for every display type, because for non-battle reports it is what turns the result
        // sprite off on a header item that may be reused.
        SetAttackReportResultSprite(trans);

        // Called last, after the header's title and result sprite are set.
        CalChildTransPos(trans);
    }

    /// <summary>
    /// 战斗战报的胜负状态
    /// </summary>
    /// <param name="cur_tran"></param>
    private void SetAttackReportResultSprite(Transform cur_tran)
    {
        // These five display types are the same group that SetReportParam stores in
        // m_report_param_aggression.
        if (m_report_detail.m_display_type == REPORT_DISPLAY_TYPE.ATTACK || 
            m_report_detail.m_display_type == REPORT_DISPLAY_TYPE.RALLY_WAR ||
            m_report_detail.m_display_type == REPORT_DISPLAY_TYPE.THRONE_ATTACK ||
            m_report_detail.m_display_type == REPORT_DISPLAY_TYPE.THRONE_RALLY_WAR ||
            m_report_detail.m_display_type == REPORT_DISPLAY_TYPE.IDOL_ATTACK)
        {
            m_ui_container[cur_tran]["attack_result_sp"].active = true;
            // Results 0 and 21 load icon 18 and result 1 loads icon 17. Any other value, for
            // example 5, hides the sprite even for a battle report.
            if (m_report_detail.m_result == 0 || m_report_detail.m_result == 21) //win
            {
                IconCtrl.LoadIcon(m_ui_container[cur_tran]["attack_result_sp"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE,18), false);
            }
            else if (m_report_detail.m_result == 1)//lose
            {
                IconCtrl.LoadIcon(m_ui_container[cur_tran]["attack_result_sp"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 17), false);
            }else
            {
                m_ui_container[cur_tran]["attack_result_sp"].active = false;
            }
        }
        else
        {
            m_ui_container[cur_tran]["attack_result_sp"].active = false;
        }
    }

    /// <summary>
    /// 增援侦查卡片信息
    /// </summary>
    private void SetReinforceKnightInfoItem()
    {
        Transform trans = null;
        trans = m_item_pool.AddItem("knight_info_item");
        m_need_trans_list.Add(trans);
        NGUITools.SetActive(trans.gameObject, true);
        // A knight level of 0 stands for no knight: no_knight_status is shown and no icon or name
        // is set.
        if (m_report_param_dispatch.m_knight.m_level == 0)
        {
            m_ui_container[trans]["have_knight_status"].active = false; ;
            m_ui_container[trans]["no_knight_status"].active = true;
        }
        else
        {
            m_ui_container[trans]["have_knight_status"].active = true;
            m_ui_container[trans]["no_knight_status"].active = false;
            m_ui_container[trans]["have_knight_status"]["knight_icon"].icon = m_report_param_dispatch.m_knight.m_icon_name;
            m_ui_container[trans]["have_knight_status"]["knight_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 41);
            // Label 14 formats the level here, while the scout and camp knight cards use label
            // 38194.
            m_ui_container[trans]["have_knight_status"]["hero_knight_lv_desc"].text = DocmData.GetEscLabel(14, m_report_param_dispatch.m_knight.m_level.ToString());
            m_ui_container[trans]["have_knight_status"]["hero_knight_name_lb"].text = m_report_param_dispatch.m_knight.m_name;
        }
        CalChildTransPos(trans);
    }

    /// <summary>
    /// 侦查时敌方拥有的卡片或拥有的其他类型卡片
    /// </summary>
    private void SetScoutOtherKnightInfoItem()
    {
        Transform trans = null;
        trans = m_item_pool.AddItem("knight_info_item");
        m_need_trans_list.Add(trans);
        NGUITools.SetActive(trans.gameObject, true);
        if (m_report_detail.m_type == (int)REPORT_TYPE.THRONE_REPORT)
        {
            m_ui_container[trans]["hero_knight_title_lb"].text = DocmData.GetLabel(38413);
        }
        else
        {
            m_ui_container[trans]["hero_knight_title_lb"].text = DocmData.GetLabel(38369);
        }
        if (m_report_param_scout.m_knight.Count == 0)
        {
            m_ui_container[trans]["have_knight_status"].active = false; ;
            m_ui_container[trans]["no_knight_status"].active = true;
        }
        else
        {
            m_ui_container[trans]["have_knight_status"].active = true;
            m_ui_container[trans]["no_knight_status"].active = false;
            m_ui_container[trans]["have_knight_status"]["knight_icon"].icon = m_report_param_scout.m_knight[0].m_icon_name;
            m_ui_container[trans]["have_knight_status"]["knight_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 41);
            m_ui_container[trans]["have_knight_status"]["hero_knight_lv_desc"].text = DocmData.GetEscLabel(38194, m_report_param_scout.m_knight[0].m_level.ToString());
            m_ui_container[trans]["have_knight_status"]["hero_knight_name_lb"].text = m_report_param_scout.m_knight[0].m_name;
        }
        CalChildTransPos(trans);
    }
    //屯兵部队卡片
    private void SetCampReinforceKnightInfoItem()
    {
        Transform trans = null;
        trans = m_item_pool.AddItem("knight_info_item");
        m_need_trans_list.Add(trans);
        NGUITools.SetActive(trans.gameObject, true);
        if (m_report_param_camp.m_knight.m_level == 0)
        {
            m_ui_container[trans]["have_knight_status"].active = false; ;
            m_ui_container[trans]["no_knight_status"].active = true;
        }
        else
        {
            m_ui_container[trans]["have_knight_status"].active = true;
            m_ui_container[trans]["no_knight_status"].active = false;
            m_ui_container[trans]["have_knight_status"]["knight_icon"].icon = m_report_param_camp.m_knight.m_icon_name;
            m_ui_container[trans]["have_knight_status"]["knight_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 41);
            m_ui_container[trans]["have_knight_status"]["hero_knight_lv_desc"].text = DocmData.GetEscLabel(38194, m_report_param_camp.m_knight.m_level.ToString());
            m_ui_container[trans]["have_knight_status"]["hero_knight_name_lb"].text = m_report_param_camp.m_knight.m_name;
        }
        CalChildTransPos(trans);
    }

    /// <summary>
    /// 侦查时所有部队列表
    /// </summary>
    private void SetArmyInfoItemContent()
    {
        Transform trans = null;
        trans = m_item_pool.AddItem("army_list_info_item");
        m_need_trans_list.Add(trans);
        NGUITools.SetActive(trans.gameObject, true);
        m_ui_container[trans]["army_list_troops_title_lb"].text = DocmData.GetLabel(38011);

        Transform list_root_trans  = m_ui_container[trans]["army_list_troops_info"].transform;
        float item_x = 220;
        float item_y = 160;
        ObjInstantian item = new ObjInstantian();
        List<Transform> item_list = new List<Transform>();
        // Grid items are laid out with item_x 220, item_y 160 and 4, under arm_troops_list_item.
        item.Init(m_ui_container[trans]["arm_troops_list_item"].transform, item_x, item_y, 4, false);
        List<TroopSize> used_troop_list = new List<TroopSize>();
        if (m_report_param_scout.m_target_troop_list != null)
        {
            used_troop_list = m_report_param_scout.m_target_troop_list;
        }
        else if (m_report_param_dispatch.m_troop_list != null)
        {
            used_troop_list = m_report_param_dispatch.m_troop_list;
        }
        item.Instantiate(used_troop_list.Count, ref item_list, true);
        if (used_troop_list.Count <= 0)
        {
            m_ui_container[trans]["no_troop_status"].active = true;
            m_ui_container[trans]["have_troop_status"].active = false;
            m_ui_container[trans]["no_troop_desc"].text = DocmData.GetLabel(38303);
        }
        else
        {
            m_ui_container[trans]["no_troop_status"].active = false;
            m_ui_container[trans]["have_troop_status"].active = true;
            // Sorted after the grid is created and before it is filled, so the displayed order is
            // the order DataUtil.SortTroop produces.
            DataUtil.SortTroop(ref used_troop_list);
            for  (int i = 0; i < used_troop_list.Count; i++)
            {
                // An index suffix gives each cell its own name, for example
                // army_list_troops_info0, army_list_troops_info1.
                item_list[i].name = "army_list_troops_info" + i;
                item_list[i].localScale = Vector3.one;
                Transform troop_item = item_list[i];
                m_ui_container[troop_item]["troop_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 64);
                m_ui_container[troop_item]["troop_icon"].icon = used_troop_list[i].m_icon_name;
                // Troop counts are formatted through Util.LongValueToCommaString, while reward
                // counts further down use plain ToString.
                m_ui_container[troop_item]["item_num_desc"].text = Util.LongValueToCommaString(used_troop_list[i].m_num);
                UiUtil.SetTroopType(m_ui_container[troop_item]["troop_type_icon"], used_troop_list[i].m_category, used_troop_list[i].m_tier, m_ui_container[troop_item]["gem_root"].transform);
            }
        }
        // Runs after the grid is built, so the background height is based on the instantiated
        // items.
        UiUtil.SetBackgroundHeight(m_ui_container[trans]["arm_troops_list_item"].transform, m_ui_container[trans]["bg_top"].transform);//怪物窝被占领这种非常弱的能为0
        // The scout army section uses an offset of -30 here, while the camp version uses 12.
        UiUtil.SetWidgetUpDown(m_ui_container[trans]["scout_title_info"].transform, m_ui_container[trans]["info_root"].transform, -30);
        CalChildTransPos(trans);
    }

    /// <summary>
    /// 屯兵部队列表
    /// </summary>
    private void SetCampArmyInfoItemContent()
    {
        Transform trans = null;
        trans = m_item_pool.AddItem("army_list_info_item");
        m_need_trans_list.Add(trans);
        NGUITools.SetActive(trans.gameObject, true);
        m_ui_container[trans]["army_list_troops_title_lb"].text = DocmData.GetLabel(38011);
        Transform list_root_trans = m_ui_container[trans]["army_list_troops_info"].transform;
        float item_x = 220;
        float item_y = 160;
        ObjInstantian item = new ObjInstantian();
        List<Transform> item_list = new List<Transform>();
        item.Init(m_ui_container[trans]["arm_troops_list_item"].transform, item_x, item_y, 4, false);
        List<TroopSize> used_troop_list = new List<TroopSize>();
        if (m_report_param_camp.m_troop != null)
        {
            used_troop_list = m_report_param_camp.m_troop;
        }
        item.Instantiate(used_troop_list.Count, ref item_list, true);
        if (used_troop_list.Count <= 0)
        {
            m_ui_container[trans]["no_troop_status"].active = true;
            m_ui_container[trans]["have_troop_status"].active = false;
            m_ui_container[trans]["no_troop_desc"].text = DocmData.GetLabel(38303);
        }
        else
        {
            m_ui_container[trans]["no_troop_status"].active = false;
            m_ui_container[trans]["have_troop_status"].active = true;
            DataUtil.SortTroop(ref used_troop_list);
            for (int i = 0; i < used_troop_list.Count; i++)
            {
                item_list[i].name = "army_list_troops_info" + i;
                item_list[i].localScale = Vector3.one;
                Transform troop_item = item_list[i];
                m_ui_container[troop_item]["troop_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 64);
                m_ui_container[troop_item]["troop_icon"].icon = used_troop_list[i].m_icon_name;
                m_ui_container[troop_item]["item_num_desc"].text = Util.LongValueToCommaString(used_troop_list[i].m_num);
                UiUtil.SetTroopType(m_ui_container[troop_item]["troop_type_icon"], used_troop_list[i].m_category, used_troop_list[i].m_tier, m_ui_container[troop_item]["gem_root"].transform);
            }
        }
        UiUtil.SetBackgroundHeight(m_ui_container[trans]["arm_troops_list_item"].transform, m_ui_container[trans]["bg_top"].transform);//怪物窝被占领这种非常弱的能为0
        // The camp army section uses offset 12, against -30 in the scout version.
        UiUtil.SetWidgetUpDown(m_ui_container[trans]["scout_title_info"].transform, m_ui_container[trans]["info_root"].transform, 12);
        CalChildTransPos(trans);
    }
    /// <summary>
    /// 胜利战利品
    /// </summary>
    private void SetRewardsInfoItem()
    {
        List<Reward> used_rewards = new List<Reward>();
        if (m_report_param_aggression.m_reward_list != null)
        {
            used_rewards = m_report_param_aggression.m_reward_list;
        }
        if (m_report_param_dispatch.m_reward_list != null)
        {
            used_rewards = m_report_param_dispatch.m_reward_list;
        }

        if (used_rewards.Count < 1)
        {
            return;
        }

        Transform trans = null;
        trans = m_item_pool.AddItem("rewards_info_item");
        m_need_trans_list.Add(trans);
        NGUITools.SetActive(trans.gameObject, true);
        m_ui_container[trans]["generous_rewards_title_lb"].text = DocmData.GetLabel(38050);

        float item_x = 120;
        float item_y = 120;
        ObjInstantian item = new ObjInstantian();
        List<Transform> item_list = new List<Transform>();
        Transform prefab_trans = m_ui_container[trans]["reward_item"].transform;
        Transform root_trans = m_ui_container[trans]["reward_item_list"].transform;
        // Rewards are laid out with item_x 120, item_y 120 and 5, rooted at reward_item_list.
        item.Init(root_trans, item_x, item_y, 5, false);
        item.Instantiate(used_rewards.Count, ref item_list, true);
        for (int i = 0; i < used_rewards.Count; i++)
        {
            item_list[i].name = "reward_item_info" + i;
            item_list[i].localScale = Vector3.one;
            Transform troop_item = item_list[i];
            // RewardUtil.SetReward fills the icon from each Reward, and the count is written next
            // to it in the step that follows.
            RewardUtil.SetReward(m_ui_container[troop_item]["generous_rewards_icon"].transform, used_rewards[i]);
            m_ui_container[troop_item]["generous_rewards_num_desc"].text = used_rewards[i].m_num.ToString();
        }
        CalChildTransPos(trans);
    }

    /// <summary>
    /// 胜利额外战利品
    /// </summary>
    private void SetRewardsCollectItem()
    {
        List<Reward> used_rewards = new List<Reward>();
        if (m_report_param_aggression.m_extra_reward_list != null)
        {
            used_rewards = m_report_param_aggression.m_extra_reward_list;
        }
        if (m_report_param_dispatch.m_extra_reward_list != null)
        {
            used_rewards = m_report_param_dispatch.m_extra_reward_list;
        }

        if (used_rewards.Count < 1)
        {
            return;
        }

        Transform trans = null;
        trans = m_item_pool.AddItem("rewards_info_item");
        m_need_trans_list.Add(trans);
        NGUITools.SetActive(trans.gameObject, true);
        m_ui_container[trans]["generous_rewards_title_lb"].text = DocmData.GetLabel(38051);

        float item_x = 120;
        float item_y = 120;
        ObjInstantian item = new ObjInstantian();
        List<Transform> item_list = new List<Transform>();
        Transform prefab_trans = m_ui_container[trans]["reward_item"].transform;
        Transform root_trans = m_ui_container[trans]["reward_item_list"].transform;
        item.Init(root_trans, item_x, item_y, 5, false);
        item.Instantiate(used_rewards.Count, ref item_list, true);
        for (int i = 0; i < used_rewards.Count; i++)
        {
            item_list[i].name = "reward_item_info" + i;
            item_list[i].localScale = Vector3.one;
            Transform troop_item = item_list[i];
            RewardUtil.SetReward(m_ui_container[troop_item]["generous_rewards_icon"].transform, used_rewards[i]);
            m_ui_container[troop_item]["generous_rewards_num_desc"].text = used_rewards[i].m_num.ToString();
        }
        // Called only after all reward cells are filled, like every section builder here.
        CalChildTransPos(trans);
    }
}
