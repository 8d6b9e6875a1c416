/*
 * Runs a step-by-step quest tutorial overlay. view_open takes a BaseGuideUtil from the open map,
 * and MoveToNextStep keeps pulling the next BaseGuideStep until the util reports it is finished;
 * then a quest-finish request may be sent and the window closes itself by broadcasting
 * action_close. The InitCurStep coroutine prepares each step (scene switch, caption, overlay
 * reset), and DelayInitCurStep then polls once per second and dispatches on the step's action
 * type: find a click target, scroll a list, move the map camera or jump to a world-map coordinate.
 * For click steps, Update places a fake click button, an arrow and a four-sided mask over the
 * found target every frame. Tapping the fake button forwards OnClick to the real object and
 * advances. The step, the current target and the flags m_has_init and m_set_move are shared by all
 * of these paths.
 */
using System.Collections;
using UnityEngine;

public class QuestGuideView : WindowBaseView
{
    /// <summary>
    /// Set in view_open from map["guide_util"]; every advance asks it IsFinish and then NextStep,
    /// so it must be set before MoveToNextStep runs.
    /// </summary>
    private BaseGuideUtil m_guide_util;
    /// <summary>
    /// The step being shown. Only MoveToNextStep replaces it. Update, HandleLayerHide, the
    /// fake-click handler and every step coroutine read it.
    /// </summary>
    private BaseGuideStep m_guide_step = default(BaseGuideStep);
    /// <summary>
    /// Read according to m_quest_type: appended to list item names, looked up as a research, troop,
    /// hero or item id, or passed to MapModel as a tile type or resource id in SwitchToWorldMap.
    /// </summary>
    private int m_id;
    private int m_quest_type = -1;
    private int m_sp_guide_id = -1;
    /// <summary>
    /// Poll interval in seconds for the GameObject.Find loops. None of those loops has a retry
    /// limit; each keeps polling until its object appears.
    /// </summary>
    private float m_go_find_interval = 0.05f;
    private bool m_play_quest_music = false;
    /// <summary>
    /// Gate for Update. Only FindClickObj sets it (after the target is found) and DelayInitCurStep
    /// sets it (for action types 3 to 5). Close, the non-forced stop path and the start of each
    /// step clear it.
    /// </summary>
    private bool m_has_init = false;
    /// <summary>
    /// The resolved click target, possibly narrowed to a sub-target child. It stays null while
    /// FindClickObj is still searching, and HandleLayerHide's timeout depends on that.
    /// </summary>
    private GameObject m_cur_target_click_obj = null;
    /// <summary>
    /// Real time at which FindClickObj began searching; 0 means no search has started since open or
    /// close, so the one-second timeout in HandleLayerHide cannot fire.
    /// </summary>
    private float m_find_click_obj_time = 0;
    /// <summary>
    /// World-map coordinate chosen by SwitchToWorldMap; (-1,-1) means none. FindClickObj turns it
    /// into an "x,y" object name for MAP_CLICK_OBJECT steps.
    /// </summary>
    private Coord m_target_click_coord = new Coord(-1, -1);
    private Transform m_sceneCamera;
    private Camera m_ui_camera;
    private Camera m_render_camera;
    /// <summary>
    /// Target position in screen space, taken from m_render_camera. m_fake_click_screen_pos holds
    /// the same point mapped back through the UI camera into world space.
    /// </summary>
    private Vector3 m_click_screen_pos = Vector3.zero;
    private Vector3 m_fake_click_screen_pos = Vector3.zero;
    /// <summary>
    /// Ensures Update starts SetCamaraMove only once per move. SetCamaraMove sets it, and
    /// MoveCameraCallBack and Init clear it.
    /// </summary>
    private bool m_set_move = false;

    public QuestGuideView():base()
    {
    }

    /// <summary>
    /// Widget names handed to m_ui_container.Prepare in view_init; other children such as
    /// bg_people_icon and new_hand_desc are later reached through these entries by name.
    /// </summary>
    private static string[] needAddWidgetObj = {
        "ui_mask_layer_hide",
        "new_hand_caption",
        "arrow_root",
        "ui_mask_layer",
        "fake_click_button",
        "mask_layer_root",
        "left_mask_layer",
        "right_mask_layer",
        "top_mask_layer",
        "bottom_mask_layer",
        "center_mask_layer",
        "NewHandPanel",
        "new_hand_desc_bg",
    };

    public override void view_init(Hashtable map)
    {
        window_depth = Const.LAYER_BASIC + 85;
        m_ui_container.Prepare(needAddWidgetObj);
    }

    /// <summary>
    /// Resets per-open flags. Clearing m_set_move means a camera move cut short by closing cannot
    /// stop Update from starting the next one.
    /// </summary>
    private void Init()
    {
        m_set_move = false;
        m_find_click_obj_time = 0;
    }

    /// <summary>
    /// The map must hold guide_util, plus id, quest_type and sp_guide_id as boxed ints; unboxing a
    /// missing key throws. The util is validated first, so an invalid guide closes before any id is
    /// read.
    /// </summary>
    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);
        m_play_quest_music = false;
        m_guide_util = (BaseGuideUtil)map["guide_util"];
        if (m_guide_util.IsInvalidGuide())
        {
            Debug.Log("[invalid guide]");
            MsgManager.Broadcast(MsgHelper.Action("QuestGuide", "action_close"), null);
            yield break;
        }
        m_id = (int)map["id"];
        m_quest_type = (int)map["quest_type"];
        m_sp_guide_id = (int)map["sp_guide_id"];
        // Some guides start by closing every open window, before the first step is built.
        if (m_guide_util.IsNeedCloseAllWindow())
        {
            MdUtil.CloseAllWindow(string.Empty);
        }
        // Loads the arrow icon and the description background on every open, before the first step
        // can show either of them.
        IconCtrl.LoadIcon(m_ui_container["arrow_root"]["guide_button_arrow"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 5), false);
        IconCtrl.LoadIcon(m_ui_container["new_hand_desc_bg"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_BG, 40), false);
        // Init must run before MoveToNextStep so that the first step starts with cleared flags.
        Init();
        MoveToNextStep();
    }

    /// <summary>
    /// The single advance point. The fake click, both caption buttons, the scroll and world-map
    /// coroutines and the camera-move callback all end here.
    /// </summary>
    public void MoveToNextStep()
    {
        if (m_guide_util.IsFinish())
        {
            Debug.Log("[quest guide finish]");
            // The finish request is built for every quest type, but it is only sent for types
            // other than 129 and 153. The window closes in either case, even when the model
            // returns null.
            MdNetParam param = QuestGuideModel.RequestQuestFinish(m_quest_type, m_id, m_sp_guide_id);
            if (param != null)
            {
                if (m_quest_type != 129
                    && m_quest_type != 153)
                {
                    StartCoroutine(NetProtocol.SyncRequest(param));
                }                
            }
            MsgManager.Broadcast(MsgHelper.Action("QuestGuide", "action_close"), null);
        }
        else
        {
            // m_guide_step is assigned before InitCurStep starts, so the step argument and the
            // field refer to the same object inside that coroutine.
            m_guide_step = m_guide_util.NextStep();
            StartCoroutine("InitCurStep", m_guide_step);
        }
    }

    public override IEnumerator view_close(Hashtable map)
    {
        // Clearing m_has_init stops Update from moving the overlay while the window is hidden;
        // resetting the search time keeps a stale timeout from closing the next guide.
        m_has_init = false;
        m_find_click_obj_time = 0;
        Util.SetActive(m_trans, false);
        yield break;
    }

    /// <summary>
    /// Taps and drags on the hidden full-screen mask both go through HandleLayerHide.
    /// </summary>
    public IEnumerator view_ui_mask_layer_hide(Hashtable map)
    {
        HandleLayerHide();
        yield break;
    }

    public IEnumerator view_drag_ui_mask_layer_hide(Hashtable map)
    {
        HandleLayerHide();
        yield break;
    }

    /// <summary>
    /// On a non-forced step, any touch outside the target ends the whole guide. On a forced click
    /// step (types 0 to 2), a touch closes the guide only if the target has failed: still unfound
    /// at least 1 s of real time after the search began, or found but now inactive. Example: search
    /// started at 10.0 s and a tap comes at 11.2 s with no target, so 1.2 ≥ 1 and the guide closes.
    /// Forced steps of other types ignore these touches.
    /// </summary>
    private void HandleLayerHide()
    {
        if (!m_guide_step.m_force_check)
        {
            Debug.Log("[quest guide stop]");
            m_has_init = false;
            m_ui_container["ui_mask_layer_hide"].active = false;
            MsgManager.Broadcast(MsgHelper.Action("QuestGuide", "action_close"), null);
        }
        else if (m_guide_step.m_action_type == 0
            || m_guide_step.m_action_type == 2
            || m_guide_step.m_action_type == 1)
        {
            if ((m_cur_target_click_obj == null && m_find_click_obj_time > 0 && Time.realtimeSinceStartup - m_find_click_obj_time >= 1f) || (m_cur_target_click_obj != null && !m_cur_target_click_obj.active))
            {
                MsgManager.Broadcast(MsgHelper.Action("QuestGuide", "action_close"), null);
            }
        }
    }

    /// <summary>
    /// With no m_msg_recev_obj, OnClick goes to the target itself. Otherwise it goes to the object
    /// with that name, and is skipped silently if that object is not found. The guide advances
    /// either way. The fake button is only active while Update sees a live target.
    /// </summary>
    private void view_fake_click_button(Hashtable map)
    {
        if (string.IsNullOrEmpty(m_guide_step.m_msg_recev_obj))
        {
            m_cur_target_click_obj.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            GameObject go = GameObject.Find(m_guide_step.m_msg_recev_obj);
            if (go != null)
            {
                go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            }            
        }
        MoveToNextStep();
    }

    /// <summary>
    /// The caption's next and ok buttons both advance; InitCurStep hides one of the two depending
    /// on the caption status.
    /// </summary>
    private void view_new_hand_caption_next_button(Hashtable map)
    {
        MoveToNextStep();
    }

    private void view_new_hand_caption_ok_button(Hashtable map)
    {
        MoveToNextStep();
    }

    /// <summary>
    /// Sets up one step and then hands off to DelayInitCurStep. An action type of -1 marks an
    /// invalid step and closes the guide at once.
    /// </summary>
    private IEnumerator InitCurStep(BaseGuideStep step)
    {
        if (step.m_action_type == -1)
        {
            Debug.Log("[invalid quest guide]");
            MsgManager.Broadcast(MsgHelper.Action("QuestGuide", "action_close"), null);
            yield break;
        }
        // With a delay, the whole panel is hidden for m_delay_time seconds and then shown again
        // before setup continues.
        if (m_guide_step.m_delay_time > 0)
        {
            m_ui_container["NewHandPanel"].active = false;
            yield return new WaitForSeconds(m_guide_step.m_delay_time);
            m_ui_container["NewHandPanel"].active = true;
        }
        // Cleared here so Update does not keep drawing the previous step's target while this step
        // is being set up.
        m_has_init = false;
        m_ui_container["new_hand_caption"].active = false;
        m_ui_container["ui_mask_layer"].active = m_guide_step.m_black_layer;
        // Scene type 0 makes sure FreeMap is loaded and type 1 makes sure WorldMap is loaded. Type
        // 2 and any other value leave the scene as it is.
        if (step.m_scene_type == 0)
        {
            if (SceneManager.GetCurScene() != "FreeMap")
            {
                MdUtil.SwitchToMainScene();
            }
        }
        else if (step.m_scene_type == 1)
        {
            if (SceneManager.GetCurScene() != "WorldMap")
            {
                int server_id = UserData.GetServerId();
                int cur_map_server = MapModel.GetMapSvrId();
                // When the map server differs from the user's own server, the map is reset to the
                // user's server and centred on the city's coordinates; otherwise the switch is
                // made with (0,0) and a different flag set.
                if (cur_map_server != server_id)
                {
                    MapModel.SetMapSvrId(server_id);
                    Coord city_coord = CityModel.GetCurrCoord();
                    MdUtil.SwitchToWorldMap(city_coord.m_x, city_coord.m_y, false, false, false);
                }
                else
                {
                    MdUtil.SwitchToWorldMap(0, 0, false, true, false);
                }
            }
        }
        else if (step.m_scene_type == 2)
        {
            // do nothing
        }
        // The caption is shown while the portrait is set; the caption-status branch below then
        // decides whether it stays visible.
        m_ui_container["new_hand_caption"].active = true;
        m_ui_container["bg_people_icon"].icon = m_guide_step.m_people_icon_name;
        m_ui_container["bg_people_icon"].MakePixelPerfect();
        // 动态提示动画
        TweenAlpha[] tween_alpha_arr = m_ui_container["other_root"].transform.GetComponentsInChildren<TweenAlpha>();
        for (int i = 0; i < tween_alpha_arr.Length; i++)
        {
            if (tween_alpha_arr[i].transform.gameObject.activeSelf)
            {
                tween_alpha_arr[i].value = 0;
                float dur = tween_alpha_arr[i].duration;
                TweenAlpha.Begin(tween_alpha_arr[i].transform.gameObject, dur, 1);
            }
        }
        // Status 0 hides the caption. Status 1 shows the label and hides the ok button, leaving
        // next. Status 2 hides the next button, leaving ok. Any other status leaves the caption as
        // shown above.
        if (m_guide_step.m_caption_status == 0)
        {
            m_ui_container["new_hand_caption"].active = false;
        }
        else if (m_guide_step.m_caption_status == 1)
        {
            MusicManager.Play(Enum_Music.people_talk_music.ToString(), false, 1f, false);
            m_ui_container["new_hand_caption"].active = true;
            m_ui_container["new_hand_desc"].text = m_guide_step.m_label;
            m_ui_container["new_hand_caption_ok_button"].active = false;
        }
        else if (m_guide_step.m_caption_status == 2)
        {
            MusicManager.Play(Enum_Music.people_talk_music.ToString(), false, 1f, false);
            m_ui_container["new_hand_caption"].active = true;
            m_ui_container["new_hand_desc"].text = m_guide_step.m_label;
            m_ui_container["new_hand_caption_next_button"].active = false;
        }
        // Resets the highlight pieces to hidden; Update turns them on again once a live click
        // target exists.
        m_ui_container["arrow_root"].active = false;
        m_ui_container["fake_click_button"].active = false;
        m_ui_container["mask_layer_root"].active = false;
        m_ui_container["mask_layer_root"].alpha = 0;

        // Polls DelayInitCurStep 0.1 s from now and then every second, until that method cancels
        // itself.
        InvokeRepeating("DelayInitCurStep", 0.1f, 1f);
    }

    /// <summary>
    /// Only base ids 0, 1 and 2 cancel the repeat and dispatch; any other base id makes this run
    /// again every second with no effect. Types 3 and 4 rely on Update to start the camera move.
    /// Type 5 has no Update branch, so it waits for a caption button. Types 0 to 2 search for a
    /// click target, 6 scrolls a list, 7 positions a panel and 8 jumps on the world map.
    /// </summary>
    private void DelayInitCurStep()
    {
        Debug.Log("[DelayInitCurStep]");
        if (m_guide_step.m_base_id == 0 ||
            m_guide_step.m_base_id == 1 ||
            m_guide_step.m_base_id == 2)
        {
            CancelInvoke("DelayInitCurStep");
            Debug.Log("[DelayInitCurStep finish]");
            switch (m_guide_step.m_action_type)
            {
                case 3:
                case 4:
                case 5:
                    m_has_init = true;
                    break;
                case 0:
                case 1:
                case 2:
                    StartCoroutine("FindClickObj");
                    break;
                case 6:
                    Debug.Log("[move scoll camera]:" + m_guide_step.m_scroll_camera_name);
                    StartCoroutine("SetScrollCameraView");
                    break;
                case 7:
                    StartCoroutine("SetScrollPanel");
                    break;
                case 8:
                    StartCoroutine("SwitchToWorldMap");
                    break;
                default:
                    // do nothing
                    break;
            }
        }
    }

    /// <summary>
    /// Waits for the named panel, then sets its local y to m_scroll_camera_pos and its clip-offset
    /// y to m_param parsed as an integer, keeping both x values. Example: m_param "-240" gives
    /// clipOffset (x, -240). A non-integer m_param makes int.Parse throw.
    /// </summary>
    private IEnumerator SetScrollPanel()
    {
        GameObject game_object = null;
        while (game_object == null)
        {
            game_object = GameObject.Find(m_guide_step.m_target_click_obj);
            // The wait also runs once after the object is found, so every poll loop waits at least
            // one interval.
            yield return new WaitForSeconds(m_go_find_interval);
        }
        Vector3 pos = game_object.transform.localPosition;
        game_object.transform.localPosition = new Vector3(pos.x, m_guide_step.m_scroll_camera_pos, pos.z);
        UIPanel panel = game_object.GetComponent<UIPanel>();
        Vector2 clip_offset = panel.clipOffset;
        panel.clipOffset = new Vector2(clip_offset.x, int.Parse(m_guide_step.m_param));
        MoveToNextStep();
    }

    /// <summary>
    /// Once per second, picks the nearest map coordinate for the quest: type 129 uses m_id directly
    /// as a tile type, 130 first converts a resource id to a tile type, and 131 and 144 use the
    /// nearest attacked player. Any other type leaves the loop at once and keeps the coordinate at
    /// (-1,-1).
    /// </summary>
    private IEnumerator SwitchToWorldMap()
    {
        Debug.LogError("SwitchToWorldMap : start=" + TimerManager.GameTime());
        // Reset so that a coordinate from an earlier step is never reused by a MAP_CLICK_OBJECT
        // search.
        m_target_click_coord = new Coord(-1, -1);
        while (true)
        {
            Coord coord = new Coord(-1, -1);
            if (m_quest_type == 129)
            {
                coord = MapModel.GetMinDistanceCoordByTileType(m_id);
            }
            else if (m_quest_type == 130)
            {
                int tile_type = MapModel.GetTileTypeByResId(m_id);
                if (tile_type != -1)
                {
                    coord = MapModel.GetMinDistanceCoordByTileType(tile_type);
                }
                else
                {
                    Debug.LogError("invalid res_id=" + m_id);
                    MsgManager.Broadcast(MsgHelper.Action("QuestGuide", "action_close"), null);
                    // This break, like the one for other quest types, still reaches MoveToNextStep
                    // below after the close broadcast.
                    break;
                }
            }
            else if (m_quest_type == 131 ||
                m_quest_type == 144)
            {
                coord = MapModel.GetMinDistanceAttackedPlayerCoord();
            }
            else
            {
                break;
            }
            // Keeps retrying every second while either axis is -1. On success it switches the map,
            // waits 1 s, selects the centre child, and only then stores the coordinate for
            // FindClickObj.
            if (coord.m_x != -1 && coord.m_y != -1)
            {
                MdUtil.SwitchToWorldMap(coord.m_x, coord.m_y, false, false, false);
                yield return new WaitForSeconds(1f);
                MdUtil.SelectCenterChild(coord);
                m_target_click_coord = coord;
                break;
            }
            yield return new WaitForSeconds(1f);
        }
        Debug.LogError("SwitchToWorldMap : end=" + TimerManager.GameTime());
        MoveToNextStep();
    }

    /// <summary>
    /// Waits for the scroll camera named by the step, then brings the item for m_id into view. It
    /// does this by moving the camera with LookAtVertical to an item named Util.AddParam(n) plus a
    /// suffix, or by calling PreviewIndex on the owning view's list. Every path, including the
    /// early breaks, ends in MoveToNextStep.
    /// </summary>
    private IEnumerator SetScrollCameraView()
    {
        GameObject game_object = null;
        while (game_object == null)
        {
            game_object = GameObject.Find(m_guide_step.m_scroll_camera_name);
            yield return new WaitForSeconds(m_go_find_interval);
        }
        GameObject scroll_camera_go = game_object;
        int idx = 0;
        switch (m_quest_type)
        {
            case 121:
            case 124:
            case 125:
            case 126:
            {
                    AllianceView alliance_view = game_object.transform.GetComponentInParent<AllianceView>();
                    alliance_view.PreviewResearchItem(m_guide_step.m_target_click_obj);
                    break;
                }
            case 100:
            {
                    // Looked up without a null check; the item named for this building id must
                    // already exist when the camera is found.
                    string item_name = Util.AddParam(m_id) + "building_list_item";
                    Transform item_trans = GameObject.Find(item_name).transform;
                    LookAtVertical(scroll_camera_go, item_trans);
                    m_play_quest_music = true;
                    break;
                }
            case 103:
            {
                    if (m_guide_step.m_scroll_camera_name == "research_list_panel_scroll_camera")
                    {
                        int category = ResearchModel.GetResearchCategory(m_id);
                        string item_name = Util.AddParam(category) + "research_list_item";
                        Transform item_trans = GameObject.Find(item_name).transform;
                        LookAtVertical(scroll_camera_go, item_trans);
                    }
                    else if (m_guide_step.m_scroll_camera_name == "tech_tree_scroll_view_scroll_camera")
                    {
                        idx = ResearchModel.GetIndexInResearchBriefListByID(m_id);
                        string item_name = Util.AddParam(idx) + "tech_item";
                        Transform item_trans = GameObject.Find(item_name).transform;
                        LookAtVertical(scroll_camera_go, item_trans);
                    }
                    break;
                }
            case 107:
            {
                    idx = TrainModel.GetIndexInTroopBriefListByID(m_id);
                    // An id missing from the troop list gives -1. The break leaves the switch
                    // without scrolling, and the guide still advances.
                    if (idx == -1)
                    {
                        Debug.LogError("the idx is invalid");
                        break;
                    }
                    TrainView train_view_comp = scroll_camera_go.transform.GetComponentInParent<TrainView>();
                    train_view_comp.m_train_list_inst.PreviewIndex(idx);
                    break;
                }
            case 109:
            {
                    idx = CityWallModel.GetIndexInTroopBriefListByID(m_id);
                    CitywallView city_wall_view = scroll_camera_go.transform.GetComponentInParent<CitywallView>();
                    city_wall_view.m_train_list_inst.PreviewIndex(idx);
                    break;
                }
            case 140:
            {
                    idx = KnightModel.GetIndexInHeroListById(m_id);
                    if (idx == -1)
                    {
                        Debug.LogError("the idx is invalid");
                        break;
                    }
                    KnightHallView knight_hero_view = scroll_camera_go.transform.GetComponentInParent<KnightHallView>();
                    knight_hero_view.m_hero_ui_list.PreviewIndex(idx);
                    break;
                }
            case 142:
            {
                    // idx still holds its initial 0 at this point, so the item looked up is always
                    // the one named with index 0.
                    string item_name = Util.AddParam(idx) + "position_item";
                    Transform item_trans = GameObject.Find(item_name).transform;
                    LookAtVertical(scroll_camera_go, item_trans);
                    break;
                }
            case 152:
            {
                    if (m_guide_step.m_scroll_camera_name == "tech_tree_scroll_view_scroll_camera")
                    {
                        idx = ResearchModel.GetIndexInResearchBriefListByID(m_id);
                        string item_name = Util.AddParam(idx) + "tech_item";
                        Transform item_trans = GameObject.Find(item_name).transform;
                        LookAtVertical(scroll_camera_go, item_trans);
                    }
                    break;
                }
            case 154:
            {
                    if (m_guide_step.m_scroll_camera_name == "tech_tree_scroll_view_scroll_camera")
                    {
                        idx = 0;
                        string item_name = Util.AddParam(idx) + "tech_item";
                        Transform item_trans = GameObject.Find(item_name).transform;
                        LookAtVertical(scroll_camera_go, item_trans);
                    }
                    break;
                }
            case 116:
            {
                    idx = ItemModel.GetIndexInMyItemListById(m_id);
                    if (idx == -1)
                    {
                        Debug.LogError("the idx is invalid");
                        break;
                    }
                    ShopView shop_view = scroll_camera_go.transform.GetComponentInParent<ShopView>();
                    shop_view.m_my_normal_item_list.PreviewIndex(idx);
                    break;
                }
            default:
            {
                    // Quest types without their own case pick the behaviour from the scroll
                    // camera's name; an unmatched name scrolls nothing.
                    if (m_guide_step.m_scroll_camera_name == "create_buliding_scroll_view_scroll_camera")
                    {
                        string item_name = Util.AddParam(m_id) + "building_list_item";
                        Transform item_trans = GameObject.Find(item_name).transform;
                        LookAtVertical(scroll_camera_go, item_trans);
                    }
                    else if (m_guide_step.m_scroll_camera_name == "research_list_panel_scroll_camera")
                    {
                        int category = ResearchModel.GetResearchCategory(m_id);
                        idx = ResearchModel.GetIndexByResearchCategory(category);
                        ResearchView research_view = scroll_camera_go.transform.GetComponentInParent<ResearchView>();
                        research_view.m_tect_type_ui_list.PreviewIndex(idx);
                    }
                    else if (m_guide_step.m_scroll_camera_name == "tech_tree_scroll_view_scroll_camera")
                    {
                        idx = ResearchModel.GetIndexInResearchBriefListByID(m_id);
                        string item_name = Util.AddParam(idx) + "tech_item";
                        Transform item_trans = GameObject.Find(item_name).transform;
                        LookAtVertical(scroll_camera_go, item_trans);
                    }
                    else if (m_guide_step.m_scroll_camera_name == "speedup_list_root_scroll_camera")
                    {
                        GameObject target_go = GameObject.Find(m_guide_step.m_target_click_obj);
                        if (target_go != null)
                        {
                            LookAtVertical(scroll_camera_go, target_go.transform);
                        }
                        else
                        {
                            Debug.LogError("target_trans is null, target=" + m_guide_step.m_target_click_obj);
                        }
                    }
                    else if (m_guide_step.m_scroll_camera_name == "my_chest_item_list_panel_scroll_camera")
                    {
                        // For the chest list, m_param carries the item id as integer text, not a
                        // list index.
                        int item_id = int.Parse(m_guide_step.m_param);
                        idx = ItemModel.GetIndexInMyItemListById(item_id);
                        if (idx == -1)
                        {
                            Debug.LogError("the idx is invalid");
                            break;
                        }
                        ShopView shop_view = scroll_camera_go.transform.GetComponentInParent<ShopView>();
                        shop_view.m_my_chest_item_list.PreviewIndex(idx);
                    }
                    break;
                }
        }
        MoveToNextStep();
    }

    /// <summary>
    /// Records the start time for HandleLayerHide's timeout, then polls for the target. A
    /// MAP_CLICK_OBJECT step searches for the "x,y" name of the chosen map coordinate; for example,
    /// coord (12,34) gives "12,34". m_has_init is only set once the target and any sub-target are
    /// resolved.
    /// </summary>
    private IEnumerator FindClickObj()
    {
        m_find_click_obj_time = Time.realtimeSinceStartup;
        Debug.Log("FindClickObj : start=" + TimerManager.GameTime());
        GameObject game_object = null;
        string target_click_obj = m_guide_step.m_target_click_obj;
        if (m_guide_step.m_target_click_obj == "MAP_CLICK_OBJECT")
        {
            target_click_obj = m_target_click_coord.m_x + "," + m_target_click_coord.m_y;
        }
        // Nulled before the search so HandleLayerHide treats this step as still searching.
        m_cur_target_click_obj = null;
        while (game_object == null)
        {
            game_object = GameObject.Find(target_click_obj);
            yield return new WaitForSeconds(m_go_find_interval);
        }
        m_cur_target_click_obj = game_object;
        // A sub-target is looked up as an active child of the found object. If it is missing, the
        // guide closes instead of highlighting the parent.
        if (m_guide_step.m_sub_target_click_obj != string.Empty)
        {
            Transform tran = Util.GetActiveTrans(m_cur_target_click_obj.transform, m_guide_step.m_sub_target_click_obj);
            if (tran != null)
            {
                m_cur_target_click_obj = tran.gameObject;
            }
            else
            {
                m_cur_target_click_obj = null;
                MsgManager.Broadcast(MsgHelper.Action("QuestGuide", "action_close"), null);
                yield break;
            }
        }
        Debug.Log("FindClickObj : end=" + TimerManager.GameTime() + ", go = " + game_object);
        m_has_init = true;
    }

    /// <summary>
    /// Runs every frame once m_has_init is set. Types 3 and 4 start a single camera move. Types 0
    /// to 2 re-fit the highlight to the target each frame, so the overlay follows a target that
    /// moves or scrolls.
    /// </summary>
    private void Update()
    {
        if (!m_has_init)
        {
            return;
        }
        switch (m_guide_step.m_action_type)
        {
            case 3:
            case 4:
            {
                    if (!m_set_move)
                    {
                        StartCoroutine("SetCamaraMove");
                    }
                    break;
                }
            case 0:
            case 1:
            case 2:
            {
                    if (m_cur_target_click_obj != null && m_cur_target_click_obj.active)
                    {
                        // "uiCamera" means the UI camera that renders the target itself; any other
                        // value names a scene object whose Camera component is used.
                        if (m_guide_step.m_camera == "uiCamera")
                        {
                            m_render_camera = UICameraManeger.GetInstance().GetUICameraByTrans(m_cur_target_click_obj.transform);
                        }
                        else
                        {
                            m_render_camera = GameObject.Find(m_guide_step.m_camera).transform.GetComponent<Camera>();
                        }
                        m_ui_container["arrow_root"].active = true;
                        m_ui_container["fake_click_button"].active = true;
                        m_ui_container["mask_layer_root"].active = true;
                        TweenAlpha tween_alpha = m_ui_container["mask_layer_root"].transform.GetComponent<TweenAlpha>();
                        float duration = tween_alpha.duration;
                        float to = tween_alpha.to;
                        AnimationCurve animation_curve = tween_alpha.animationCurve;
                        TweenAlpha.Begin(m_ui_container["mask_layer_root"].gameObject, duration, to);
                        tween_alpha.animationCurve = animation_curve;
                        Bounds b = default(Bounds);
                        // Building places (names ending in "]place") and map tiles are measured by
                        // their color_root/building child. Sprite bounds are used if that child
                        // has a SpriteRenderer; otherwise the size is zeroed so the default size
                        // below applies.
                        if (m_cur_target_click_obj.name.EndsWith("]place") || m_guide_step.m_target_click_obj == "MAP_CLICK_OBJECT")
                        {
                            b = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container[m_cur_target_click_obj]["color_root"]["building"].transform);
                            m_click_screen_pos = m_render_camera.WorldToScreenPoint(m_ui_container[m_cur_target_click_obj]["color_root"]["building"].transform.position);
                            SpriteRenderer sp_renderer = m_ui_container[m_cur_target_click_obj]["color_root"]["building"].transform.GetComponent<SpriteRenderer>();
                            if (sp_renderer != null)
                            {
                                b = sp_renderer.sprite.bounds;
                            }
                            else
                            {
                                b.size = Vector3.zero;
                            }
                        }
                        else
                        {
                            b = NGUIMath.CalculateRelativeWidgetBounds(m_cur_target_click_obj.transform);
                            m_click_screen_pos = m_render_camera.WorldToScreenPoint(m_cur_target_click_obj.transform.position);
                        }
                        m_ui_camera = UICameraManeger.GetInstance().GetUICamera();
                        // The target's screen point is mapped back through the UI camera, so the
                        // fake button sits over the target on the UI layer whatever camera draws
                        // the target; z is forced to 0.
                        m_fake_click_screen_pos = m_ui_camera.ScreenToWorldPoint(m_click_screen_pos);
                        m_ui_container["fake_click_button"].transform.position = new Vector3(m_fake_click_screen_pos.x, m_fake_click_screen_pos.y, 0);
                        m_ui_container["fake_click_button"].boxcollider.center = b.center;
                        // A zero size falls back to a 150 by 150 box (2 × 75). A border then adds
                        // twice its value on each axis; for example, a border of 10 turns 100 × 40
                        // into 120 × 60.
                        if (b.size == Vector3.zero)
                        {
                            b.size = Vector3.one * 2 * 75;
                        }
                        if (m_guide_step.m_target_border != 0)
                        {
                            b.size += new Vector3(m_guide_step.m_target_border, m_guide_step.m_target_border) * 2;
                        }
                        m_ui_container["fake_click_button"].boxcollider.size = b.size;
                        m_ui_container["fake_click_button"]["button"].transform.localPosition = b.center;
                        // The texture size is the bounds divided by the chosen camera's
                        // orthographic size, plus 20. Example: a width of 200 with size 1 gives
                        // 220. Scroll cameras and the two building buttons divide by the UI
                        // camera, everything else by the render camera.
                        if (m_guide_step.m_camera.Contains("scroll_camera") || m_cur_target_click_obj.name == "building_upgrade_btn" || m_cur_target_click_obj.name == "building_function_1_btn")
                        {
                            m_ui_container["fake_click_button"].tex_size = new Vector2(b.size.x / m_ui_camera.orthographicSize + 20, b.size.y / m_ui_camera.orthographicSize + 20);
                        }
                        else
                        {
                            m_ui_container["fake_click_button"].tex_size = new Vector2(b.size.x / m_render_camera.orthographicSize + 20, b.size.y / m_render_camera.orthographicSize + 20);
                        }
                        if (m_guide_step.m_show_arrow)
                        {
                            m_ui_container["arrow_root"].active = true;
                            SetArrow(m_ui_container["fake_click_button"].transform);
                        }
                        else
                        {
                            m_ui_container["arrow_root"].active = false;
                        }
                        SetMaskLayer(m_ui_container["fake_click_button"].transform);
                    }
                    else
                    {
                        m_ui_container["arrow_root"].active = false;
                        m_ui_container["fake_click_button"].active = false;
                        m_ui_container["mask_layer_root"].active = false;
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Sets m_set_move first so Update does not start a second move. It then waits for the target,
    /// clamps its position through FreeMapCamera.CheckCameraPosition and tweens the scene camera
    /// there. Duration is distance / 1000, capped at 0.6 s, and a zero distance uses 0.05 s.
    /// Example: a delta of (300,400) gives 500, so 0.5 s; a delta of (900,1200) gives 1.5, capped
    /// to 0.6.
    /// </summary>
    private IEnumerator SetCamaraMove()
    {
        m_set_move = true;
        m_cur_target_click_obj = null;
        while (m_cur_target_click_obj == null)
        {
            m_cur_target_click_obj = GameObject.Find(m_guide_step.m_target_click_obj);
            yield return new WaitForSeconds(m_go_find_interval);
        }
        m_sceneCamera = GameObject.Find("scene_camera").transform;
        Vector3 dest_camera_pos = m_cur_target_click_obj.transform.position;
        FreeMapCamera scene_camera = m_sceneCamera.GetComponent<FreeMapCamera>();
        dest_camera_pos = scene_camera.CheckCameraPosition(dest_camera_pos);
        // The destination is converted into the camera parent's local space because the tween
        // drives localPosition; x and y are truncated to whole units and z is kept.
        Vector3 dest_camera_local_pos = m_sceneCamera.parent.InverseTransformPoint(dest_camera_pos);
        float delta_x = Mathf.Abs(dest_camera_local_pos.x - m_sceneCamera.localPosition.x);
        float delta_y = Mathf.Abs(dest_camera_local_pos.y - m_sceneCamera.localPosition.y);
        float delta_len = Mathf.Sqrt(Mathf.Pow(delta_x, 2) + Mathf.Pow(delta_y, 2));
        float delay_time = delta_len / 1000f;
        if (delay_time > 0.6f)
        {
            delay_time = 0.6f;
        }
        if (delay_time == 0)
        {
            delay_time = 0.05f;
        }
        TweenPosition twps = TweenPosition.Begin(m_sceneCamera.gameObject, delay_time, new Vector3((int)dest_camera_local_pos.x, (int)dest_camera_local_pos.y, m_sceneCamera.localPosition.z));
        // The camera callback is what advances the guide, so a move steps forward only when the
        // tween ends.
        EventDelegate.Set(twps.onFinished, MoveCameraCallBack);
    }

    private void MoveCameraCallBack()
    {
        m_set_move = false;
        MoveToNextStep();
    }

    /// <summary>
    /// Places the arrow beside the highlight, trying up to four sides. It starts from the
    /// configured direction (the iPad value on iPad) and cycles right, down, left, up via step % 4.
    /// A side is accepted only if the arrow plus a further 110 units stays inside the screen
    /// half-extents. If no side fits, the arrow keeps its previous placement.
    /// </summary>
    private void SetArrow(Transform trans)
    {
        // The highlight centre is the fake button's position plus the inner button's offset, and
        // the highlight size is its tex_size.
        Vector3 pos = m_ui_container["fake_click_button"].transform.localPosition + m_ui_container["fake_click_button"]["button"].transform.localPosition;
        Vector3 size = m_ui_container["fake_click_button"].tex_size;
        UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(gameObject);
        // Half the screen in UIRoot units. Example: manualHeight 640 on a 1136 × 640 screen gives
        // half_x 568 and half_y 320.
        float half_x = uiRoot.manualHeight * Screen.width / Screen.height / 2;
        float half_y = uiRoot.manualHeight / 2;
        if (m_guide_step.m_action_type == 0
            || m_guide_step.m_action_type == 2
            || m_guide_step.m_action_type == 1)
        {
            bool is_valid = false;
            float delta_distance = 110f;
            int step = Util.IsIpad() ? m_guide_step.m_ipad_arrow_direction : m_guide_step.m_arrow_direction;
            for (int i = 4; i > 0 && !is_valid; i--)
            {
                switch ((step % 4))
                {
                    // 右
                    case 0:
                       { 
                            // Example: pos.x 500 and size.x 100 give 500 + 50 + 220 = 770, which
                            // is not below 568, so the loop moves on to the down side.
                            float right_x = pos.x + size.x / 2 + delta_distance * 2;
                            if (right_x < half_x)
                            {
                                m_ui_container["arrow_root"].transform.localPosition = new Vector3(pos.x + size.x / 2 + delta_distance, pos.y, 0);
                                m_ui_container["arrow_root"].transform.eulerAngles = new Vector3(0, 0, -90);
                                is_valid = true;
                            }
                            break;
                        }
                    // 下
                    case 1:
                        {
                            float down_y = pos.y - size.y / 2 - delta_distance * 2;
                            if (down_y > -half_y)
                            {
                                m_ui_container["arrow_root"].transform.localPosition = new Vector3(pos.x, pos.y - size.y / 2 - delta_distance, 0);
                                m_ui_container["arrow_root"].transform.eulerAngles = new Vector3(0, 0, 180);
                                is_valid = true;
                            }
                            break;
                        }
                    // 左
                    case 2:
                        {
                            float left_x = pos.x - size.x / 2 - delta_distance * 2;
                            if (left_x > -half_x)
                            {
                                m_ui_container["arrow_root"].transform.localPosition = new Vector3(pos.x - size.x / 2 - delta_distance, pos.y, 0);
                                m_ui_container["arrow_root"].transform.eulerAngles = new Vector3(180, 0, 90);
                                is_valid = true;
                            }
                            break;
                        }
                    // 上
                    case 3:
                        {
                            float up_y = pos.y + size.y / 2 + delta_distance * 2;
                            if (up_y < half_y)
                            {
                                m_ui_container["arrow_root"].transform.localPosition = new Vector3(pos.x, pos.y + size.y / 2 + delta_distance, 0);
                                m_ui_container["arrow_root"].transform.eulerAngles = new Vector3(0, 0, 0);
                                is_valid = true;
                            }
                            break;
                        }
                    default:
                        break;
                }
                step++;
            }
        }
    }

    /// <summary>
    /// Places the mask strips around the highlight. The half-extents are rounded and then padded by
    /// 85. Example: size 100 × 40 at (10,20) gives w = 135 and h = 105, so left is at -125 and
    /// right at 145. Top and bottom start at x -125, at y 125 and -85, and are 270 wide. The centre
    /// piece is 270 × 210 at (-125,125).
    /// </summary>
    private void SetMaskLayer(Transform trans)
    {
        Vector3 pos = m_ui_container["fake_click_button"].transform.localPosition + m_ui_container["fake_click_button"]["button"].transform.localPosition;
        Vector3 size = m_ui_container["fake_click_button"].tex_size;
        int x = (int)pos.x;
        int y = (int)pos.y;
        int left_width = (int)(size.x / 2 + 0.5) + 85;
        int left_height = (int)(size.y / 2 + 0.5) + 85;
        m_ui_container["left_mask_layer"].transform.localPosition = new Vector3(x - left_width, 0, 0);
        m_ui_container["right_mask_layer"].transform.localPosition = new Vector3(x + left_width, 0, 0);
        m_ui_container["top_mask_layer"].transform.localPosition = new Vector3(x - left_width, y + left_height, 0);
        m_ui_container["top_mask_layer"].tex_size = new Vector2(2 * left_width, m_ui_container["top_mask_layer"].tex_size.y);
        m_ui_container["bottom_mask_layer"].transform.localPosition = new Vector3(x - left_width, y - left_height, 0);
        m_ui_container["bottom_mask_layer"].tex_size = new Vector2(2 * left_width, m_ui_container["bottom_mask_layer"].tex_size.y);
        m_ui_container["center_mask_layer"].transform.localPosition = new Vector3(x - left_width, y + left_height, 0);
        m_ui_container["center_mask_layer"].tex_size = new Vector2(2 * left_width, 2 * left_height);
    }

    /// <summary>
    /// Moves the scroll camera to the target's world y, keeping x and z. A SpringPosition on the
    /// camera is disabled first, then the draggable bounds are recalculated and the position
    /// constrained to them. The camera must carry a UIDraggableCamera.
    /// </summary>
    public void LookAtVertical(GameObject scroll_view_camera, Transform target_trans)
    {
        Vector3 pos = scroll_view_camera.transform.position;
        scroll_view_camera.transform.position = new Vector3(pos.x, target_trans.position.y, pos.z);
        UIDraggableCamera comp = scroll_view_camera.GetComponent<UIDraggableCamera>();
        SpringPosition camera_spring = scroll_view_camera.GetComponent<SpringPosition>();
        if (camera_spring != null)
        {
            camera_spring.enabled = false;
        }
        comp.CalculateBounds();
        comp.ConstrainToBounds(true);
    }

    /// <summary>
    /// Forwards a message and its parameters unchanged to MsgManager.Broadcast.
    /// </summary>
    private void PreviewIndex(string msg, Hashtable param)
    {
        MsgManager.Broadcast(msg, param);
    }
}
