/*
 * Drives the new player guide as a UI window, one step at a time, with steps supplied by GuidUtil.
 * Each step's m_action chooses how it runs: show a caption, wait for a named object and cover it
 * with a fake click button, tween a camera, scroll a list, or play a reward animation.
 * MoveToNextStep is the one place that advances. InitCurStep resets the shared flags and widgets
 * and dispatches the action; while m_init_step is true, Update and LateUpdate keep the highlight,
 * mask, arrow and show/hide lists in step every frame. Player taps, broadcast messages, tween
 * callbacks and coroutine ends all lead back to MoveToNextStep. When GuidUtil reports the stage
 * finished, FinishStage sends completion to the server and on success closes the guide and runs
 * stage-specific follow-up.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// 用于引导玩家进行一系列操作
/// </summary>
public class NewHandGuideView : WindowBaseView
{
    // 当前正在闪动的那个按钮
    private GameObject m_cur_click_obj = null;
    // 引导信息
    private GuidUtil m_guide_util = null;
    // 当前引导内容
    private GuideStep m_guide_step = null;
    // 是否已经播放音乐
    private bool m_play_guide_music = false;
    // 当前步骤是否初始化完成
    private bool m_init_step = false;
    // 普通引导是否初始化完成
    private bool m_normal_guide_init = false;
    // 等待的任务是否已经完成
    private bool m_waiting_task_over = false;
    // 等待按钮的结束时间
    private long m_wait_next_end_time = 0;
    // 被隐藏的物体，用于之后重新显示
    private Dictionary<string, GameObject> m_display_or_hide_tran_list = new Dictionary<string, GameObject>();

    // 移动棋盘到中心需要的最大时间
    private static float m_alpha_tween_time = 0.7f;
    // 需要add的对象，一些ui布局需要的数值计算需要从这些对象开始
    private static string[] needAddWidgetObj = new string[] { "ui_mask_layer_hide", 
                                                              "new_hand_caption", 
                                                              "new_hand_desc", 
                                                              "new_hand_caption_next_button", 
                                                              "can_next_status",
                                                              "wait_next_status",
                                                              "new_hand_caption_ok_button", 
                                                              "arrow_root",
                                                              "ui_mask_layer",
                                                              "fake_click_button", 
                                                              "mask_layer_root", 
                                                              "left_mask_layer", 
                                                              "right_mask_layer", 
                                                              "top_mask_layer", 
                                                              "bottom_mask_layer", 
                                                              "center_mask_layer", 
                                                              "encourage_ani_root",
                                                              "frame"
                                                            };
    /// <summary>
    /// Window depth is fixed at 85 above the basic layer constant, and every name in
    /// needAddWidgetObj is registered with the container so later m_ui_container lookups by those
    /// names resolve.
    /// </summary>
    public override void view_init(Hashtable map)
    {
        window_depth = Const.LAYER_BASIC + 85;
        m_ui_container.Prepare(needAddWidgetObj);        
    }

    /// <summary>
    /// 需要查找物体路径间隔
    /// </summary>
    float m_go_find_interval = 0.05f;

    public override IEnumerator view_open(Hashtable map)
    {
        // Setup is deferred until the end of the current frame; everything below runs after that
        // point.
        yield return new WaitForEndOfFrame();

        // 激活view ，因为第一次进入是不激活的。
        Util.SetActive(m_trans, true);        

        // A fresh GuidUtil is made on every open, so step progress lives in it. The stage it
        // reports is the one GuideModel prepares here and the one FinishStage later sends to the
        // server.
        m_guide_util = new GuidUtil();
        GuideModel.PrepareGuid(m_guide_util.GetCurStage());
        // Clearing the finishing guard lets MoveToNextStep start FinishStage again after an
        // earlier finish or failed attempt.
        m_finishing = false;
        m_play_guide_music = false;
        MdUtil.CloseAllWindow("");

        // When the current scene is anything other than FreeMap, the main scene is switched to
        // before the first step is set up.
        if (SceneManager.GetCurScene() != "FreeMap")
        {
            MdUtil.SwitchToMainScene();
        }

        // 加载点击箭头纹理
        IconCtrl.LoadIcon(m_ui_container["arrow_root"]["guide_button_arrow"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 5), false);
        // 加载边框纹理        
        IconCtrl.LoadIcon(m_ui_container["frame"].transform, DataUtil.GetIconName(ICON_TYPE.ICON_BG, 40), false);

        // Starts the first step; from here on every advance comes back through MoveToNextStep from
        // a tap, a message, a tween callback or a coroutine end.
        MoveToNextStep();

        // The click counter is static, so it is shared by every instance and reset only here, on
        // each open, after the first step has been started.
        m_newhand_log_count = 0;

        yield break;
    }

    // 新手引导中，点击按钮和检测新手引导进度的次数
    static long m_newhand_log_count = 0;

    /// <summary>
    /// Only hides the view. Guide state such as m_guide_step, m_guide_util and m_finishing is left
    /// as it is until the next view_open replaces it.
    /// </summary>
    public override IEnumerator view_close(Hashtable map)
    {
        // 将view 隐藏。
        Util.SetActive(m_trans, false);

        yield break;
    }

    /// <summary>
    /// 点击背景半透明遮罩层
    /// </summary>
    /// <param name="map"></param>
    void view_ui_mask_layer_hide(Hashtable map)
    {
        // 非强制引导时直接关闭
        if (!m_guide_step.m_force_check)
        {
            // A tap on the dim background closes the whole guide only when the step is not forced.
            // For forced steps the tap falls through the if and is ignored, so the step stays
            // current.
            MsgManager.Broadcast(MsgHelper.Action("NewHandGuide", "action_close"), null);
            return;
        }
    }

    /// <summary>
    /// 点击下一步按钮 回调方法
    /// </summary>
    /// <param name="map"></param>
    void view_new_hand_caption_next_button(Hashtable map)
    {
        NewhandLog("newhand_new_hand_caption_next_button");

        // 如果在第一步，则关闭菜单
        if (m_guide_util.GetCurStep() == 1)
        {
            // When GuidUtil reports step 1, every open window is closed through
            // MdUtil.CloseAllWindow before advancing.
            MdUtil.CloseAllWindow("");
        }
        MoveToNextStep();
    }

    /// <summary>
    /// 继续按钮 回调方法
    /// </summary>
    /// <param name="map"></param>
    void view_continue_button(Hashtable map)
    {
        NewhandLog("newhand_continue_button");
        MoveToNextStep();
    }

    /// <summary>
    /// 点击围棋遮罩层按钮，会自动调用相应对象OnClick()方法
    /// </summary>
    /// <param name="map"></param>
    void view_fake_click_button(Hashtable map)
    {
        string seq_id;
        GameObject recv_obj;

        // The recommended task id is fetched only to tag the click log; it has no effect on which
        // object receives the click.
        TaskDetail task_detail = TaskModel.GetRecommendTaskDetail();
        seq_id = task_detail.m_id.ToString();

        // With no m_msg_recev_obj, the click goes to the object FindClickObj resolved. Otherwise
        // it goes to the object named by m_msg_recev_obj, looked up afresh. If the chosen target
        // is missing nothing happens and the step does not advance, so a later tap is needed once
        // it exists.
        if (string.IsNullOrEmpty(m_guide_step.m_msg_recev_obj))
        {
            if (m_cur_click_obj != null)
            {
                NewhandLog(m_cur_click_obj.name, seq_id);
                // SendMessage with DontRequireReceiver raises no error when the target has no
                // OnClick method, and the step advances right after the message either way.
                m_cur_click_obj.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                MoveToNextStep();
            }
        }
        else
        {
            recv_obj = GameObject.Find(m_guide_step.m_msg_recev_obj);
            if (recv_obj != null)
            {
                NewhandLog(m_guide_step.m_msg_recev_obj, seq_id);
                recv_obj.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                MoveToNextStep();
            }
        }
    }

    // 新手引导obj点击log
    void NewhandLog(string btn_name, string task_id = "")
    {
        // Formats the real time since startup, the clicked name, the task id and the running
        // count, then increments the count, so the first log after an open shows count=0. Each
        // entry goes both to the local log and out over UDP.
        string log = string.Format("[NewhandTrack]NEW_HAND_CLICK_STEP:{0}, {1}, task_id:{2},count={3}",
                Time.realtimeSinceStartup, 
                btn_name,
                task_id,
                m_newhand_log_count);

        m_newhand_log_count++;
        LogManager.CBLog(log, true, false);
        UDPSender.sendMessage(log);
    }

    void view_new_hand_caption_ok_button(Hashtable map)
    {
        NewhandLog("newhand_new_hand_caption_ok_button");
        MoveToNextStep();
    }

    /// <summary>
    /// Starts FinishStage directly, without the m_finishing guard that MoveToNextStep checks.
    /// FinishStage's failure path passes the action_guide_finish action as the error window's
    /// commit.
    /// </summary>
    void view_guide_finish(Hashtable map)
    {
        StartCoroutine(FinishStage());
    }

    void view_waiting_task_over(Hashtable map)
    {
        // Completes a WAITING_TASK_OVER step when the step's m_param is waiting_task_over or
        // empty, so an empty param makes this message the default trigger. During any other step
        // the message is ignored.
        if (m_guide_step.m_click_object == "WAITING_TASK_OVER") 
        {
            if ( m_guide_step.m_param == "waiting_task_over" || string.IsNullOrEmpty(m_guide_step.m_param))
            {
                SetWaitingTaskOver();
            }
        }
    }

    void view_waiting_march_over(Hashtable map)
    {
        // Same as view_waiting_task_over, but only for steps whose m_param is exactly
        // waiting_march_over; an empty param does not match here.
        if (m_guide_step.m_click_object == "WAITING_TASK_OVER"
            && m_guide_step.m_param == "waiting_march_over")
        {
            SetWaitingTaskOver();
        }
    }

    void view_waiting_map_get_over(Hashtable map)
    {
        // Same pattern again, matching only steps whose m_param is waiting_map_get_over.
        if (m_guide_step.m_click_object == "WAITING_TASK_OVER"
            && m_guide_step.m_param == "waiting_map_get_over")
        {
            SetWaitingTaskOver();
        }
    }

    void SetWaitingTaskOver()
    {
        // When the step shows a caption (status 1 with the next button, 2 with the ok button), the
        // end of the wait only hides the highlight and unlocks the caption, and the player's tap
        // then advances. With no caption the step advances at once through MoveToNextStep.
        if (m_guide_step.m_caption_status == 1
            || m_guide_step.m_caption_status == 2)
        {
            m_waiting_task_over = true;
            m_ui_container["fake_click_button"].active = false;
            m_ui_container["mask_layer_root"].active = false;
            // In stage 2 with an end animation, unlocking the next button is left to
            // HandleResearchAni, which enables it only after its countdown animation reports it is
            // over.
            if (m_guide_util.GetCurStage() == 2)
            {
                if (!string.IsNullOrEmpty(m_guide_step.m_end_encourage_ani))
                {
                    StartCoroutine(HandleResearchAni());
                }
                else
                {
                    m_ui_container["encourage_ani_root"].active = false;
                    m_ui_container["new_hand_caption_next_button"]["can_next_status"].active = true;
                    m_ui_container["new_hand_caption_next_button"]["wait_next_status"].active = false;
                    m_ui_container["new_hand_caption_next_button"].clickable = true;
                }                
            }
            else
            {
                m_ui_container["new_hand_caption_next_button"]["can_next_status"].active = true;
                m_ui_container["new_hand_caption_next_button"]["wait_next_status"].active = false;
                m_ui_container["new_hand_caption_next_button"].clickable = true;
                // 如果不遮罩按钮，玩家连点按钮，会导致产生随机的v_target
                m_ui_container["ui_mask_layer"].active = true;
                if (!string.IsNullOrEmpty(m_guide_step.m_end_encourage_ani))
                {                    
                    m_ui_container["encourage_ani_root"].active = true;
                    // The end animation is loaded under encourage_ani_root; the next step's
                    // InitCurStep destroys those children again.
                    ResourceManager.LoadAnimation(m_ui_container["encourage_ani_root"].transform, m_guide_step.m_end_encourage_ani, null);
                    // 设置研究院相关的光云特效
                    if (m_guide_step.m_end_encourage_ani == "ui-hero_upgrade")
                    {
                        // The glow particle's render queue is changed in the same way wherever the
                        // ui-hero_upgrade animation is in use.
                        m_ui_container["encourage_ani_root"]["Particle-guangyun"].renderQueue = 2000;
                    }

                    MusicManager.Play(Enum_Music.m_war_win.ToString(), false, 1, false);
                }
                else
                {
                    m_ui_container["encourage_ani_root"].active = false;
                }
            }                        
        }
        else
        {            
            MoveToNextStep();
        }
    }

    /// <summary>
    /// Does nothing until InitCurStep has fully finished and set m_init_step. It then places the
    /// highlight again every frame, so the fake click button follows targets that move or scroll.
    /// Actions 2 to 4 need no per-frame work here, because their camera tweens or coroutines
    /// advance on their own.
    /// </summary>
    void Update()
    {
        if (m_init_step)
        {
            switch (m_guide_step.m_action)
            {
                case 0:
                    // For a caption step, the highlight is drawn only after NormalGuide has run
                    // and the step asks for a fake click on m_target. A target that cannot be
                    // found this frame hides the button, mask and arrow until it appears.
                    if (m_normal_guide_init
                        && m_guide_step.m_show_fake_click == 1 
                        && !string.IsNullOrEmpty(m_guide_step.m_target))
                    {
                        GameObject o = GameObject.Find(m_guide_step.m_target);

                        bool show_arrow = m_guide_step.m_show_arrow == 1 ? true : false;

                        if (o != null)
                        {
                            ShowFakeClickButton(o, m_guide_step.m_camera, show_arrow);
                        }
                        else
                        {
                            m_ui_container["fake_click_button"].active = false;
                            m_ui_container["mask_layer_root"].active = false;
                            m_ui_container["arrow_root"].active = false;
                        }
                    }
                    break;
                case 1:
                    // Waits until FindClickObj has resolved the click object, or has marked a
                    // WAITING_TASK_OVER step ready.
                    if (m_click_obj_init)
                    {
                        if (m_cur_click_obj != null && m_guide_step.m_click_object != "WAITING_TASK_OVER")
                        {
                            if (m_guide_step.m_show_fake_click == 1)
                            {
                                bool show_arrow = m_guide_step.m_show_arrow == 1 ? true : false;
                                ShowFakeClickButton(m_cur_click_obj, m_guide_step.m_camera, show_arrow);
                            }
                        }
                        else if (m_guide_step.m_click_object == "WAITING_TASK_OVER" && m_guide_step.m_show_fake_click == 1
                            && !string.IsNullOrEmpty(m_guide_step.m_target))
                        {
                            // While the wait runs, m_target is highlighted in place of a click
                            // object. Once SetWaitingTaskOver sets m_waiting_task_over, the button
                            // and mask are hidden on every frame, so the highlight cannot come
                            // back.
                            if (!m_waiting_task_over)
                            {
                                GameObject o = GameObject.Find(m_guide_step.m_target);
                                bool show_arrow = m_guide_step.m_show_arrow == 1 ? true : false;

                                if (o != null)
                                {
                                    ShowFakeClickButton(o, m_guide_step.m_camera, show_arrow);
                                }
                                else
                                {
                                    m_ui_container["fake_click_button"].active = false;
                                    m_ui_container["mask_layer_root"].active = false;
                                }
                            }
                            else
                            {
                                m_ui_container["fake_click_button"].active = false;
                                m_ui_container["mask_layer_root"].active = false;
                            }
                        }
                    }
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    break;
            }
        }        
    }

    /// <summary>
    /// Applies the step's show and hide lists again after all Update calls in the frame, so other
    /// code that re-enables a hidden object or hides a shown one is overridden before rendering.
    /// </summary>
    void LateUpdate()
    {
        if (m_guide_step.display_trans != null)
        {
            DisplayOrHideTrans(m_guide_step.display_trans, true);
        }

        if (m_guide_step.hide_trans != null)
        {
            DisplayOrHideTrans(m_guide_step.hide_trans, false);
        }
    }

    /// <summary>
    /// The single advance point. If GuidUtil says the stage is done, FinishStage starts once, and
    /// m_finishing makes repeated calls during the pending request do nothing. Otherwise the next
    /// step replaces m_guide_step and is initialised.
    /// </summary>
    public void MoveToNextStep()
    {
        if (m_guide_util.IsFinish())
        {
            //恢复游戏
            if (!m_finishing)
            {
                StartCoroutine(FinishStage());
            }
        }
        else 
        {
            m_guide_step = m_guide_util.NextStep();
            InitCurStep();
        }        
    }

    // 重置状态值
    void InitCurStep()
    {
        // All per-step flags are cleared first and m_init_step stays false until the very end, so
        // Update never acts on a half-built step.
        m_init_step = false;
        m_normal_guide_init = false;
        m_click_obj_init = false;
        m_move_camera_init = false;
        m_waiting_task_over = false;
        // Default widget state for a new step: the background catch layer is on, while the
        // caption, arrow, fake button and mask are off. The mask alpha goes back to 0 so its
        // fade-in starts again from transparent.
        m_ui_container["ui_mask_layer_hide"].active = true;
        m_ui_container["new_hand_caption"].active = false;
        m_ui_container["arrow_root"].active = false;
        m_ui_container["fake_click_button"].active = false;
        m_ui_container["mask_layer_root"].active = false;
        m_ui_container["mask_layer_root"].alpha = 0;
        m_ui_container["encourage_ani_root"].active = false;//特效激活状态用于判断是否有特效
        // Old effects are destroyed before the dispatch below, because several actions load a new
        // animation into this same root.
        DestroyTransChilds(m_ui_container["encourage_ani_root"].transform);//销毁特效
        ShowBlackLayer();
       
        // Actions 0 and 1 wait for a tap or a message. Action 2 and 3 advance from the camera
        // tween callback, 4 at the end of SetScrollCamera, and 5 through ShowAniCallBack. Any
        // other value starts nothing, so such a step advances only through a button handler or
        // message.
        switch (m_guide_step.m_action)
        {
            case 0:
                NormalGuide();
                break;
            case 1:
                StartCoroutine("FindClickObj");
                break;
            case 2:
                SetMainCamaraMove();                    
                break;
            case 3:
                SetWorldCameraMove();                    
                break;
            case 4:
                StartCoroutine("SetScrollCamera");
                break;
            case 5:
                StartCoroutine("ShowAnimation");
                break;
        }

        // Action 5 loads its own animation in ShowAnimation, so the encourage animation starts
        // here only for the other actions and only when m_encourage_flag is set.
        if (m_guide_step.m_action != 5
            && m_guide_step.m_encourage_flag)
        {
            if (!string.IsNullOrEmpty(m_guide_step.m_encourage_ani))
            {
                m_ui_container["encourage_ani_root"].active = true;
                ResourceManager.LoadAnimation(m_ui_container["encourage_ani_root"].transform, m_guide_step.m_encourage_ani, null);

                // 研究升级的时候设置光云的特效
                if (m_guide_step.m_end_encourage_ani == "ui-hero_upgrade")
                {
                    m_ui_container["encourage_ani_root"]["Particle-guangyun"].renderQueue = 2000;
                }
                        
                MusicManager.Play(Enum_Music.m_war_win.ToString(), false, 1, false);
            }
        }
        //show/hide
        if (m_guide_step.display_trans != null)
        {
            // Applied once at once here; LateUpdate then keeps it applied for as long as this step
            // is current.
            DisplayOrHideTrans(m_guide_step.display_trans, true);
        }
        if (m_guide_step.hide_trans != null)
        {
            DisplayOrHideTrans(m_guide_step.hide_trans, false);
        }
        m_init_step = true;
    }

    void DestroyTransChilds(Transform parentTrans)
    {
        // Children are copied into a list before destroying. DestroyImmediate takes each one out
        // of the hierarchy at once, which would shift the indices if the loop deleted while
        // reading GetChild.
        List<Transform> childsList = new List<Transform>();
        for (int i = 0;i < parentTrans.GetChildCount();i ++)
        {
            childsList.Add(parentTrans.GetChild(i));
        }
        foreach (Transform t in childsList)
        {
            GameObject.DestroyImmediate(t.gameObject);
        }
    }

    /// <summary>
    /// Caption-only step; setting m_normal_guide_init lets Update start placing the highlight on
    /// m_target.
    /// </summary>
    void NormalGuide()
    {
        ShowNewHandCaption(m_guide_step.m_caption_status, m_guide_step.m_label_id, m_guide_step.m_caption_pos_y, m_guide_step.m_show_caption_button);
        m_normal_guide_init = true;
    }

    /// <summary>
    /// 是否完成设置
    /// </summary>
    bool m_click_obj_init = false;

    /// <summary>
    /// Turns placeholder click names into real object names, shows the caption, then polls the
    /// scene every m_go_find_interval seconds until the object is found. Results are written back
    /// into m_guide_step.m_click_object, so the placeholder is replaced for the rest of the step.
    /// When m_param does not parse as an int, the name is kept unchanged.
    /// </summary>
    IEnumerator FindClickObj()
    {
        GameObject game_object = null;
        m_cur_click_obj = null;

        // 找到目标建筑的坐标位置，考虑到资源可能会刷新，所以这里实时任务目标资源地块并获取坐标
        if (m_guide_step.m_click_object == "MAP_CLICK_OBJECT")
        {
            // For MAP_CLICK_OBJECT, m_param is a tile type. The nearest tile of that type is
            // looked up at this moment, its coordinate is turned into a city id, and that id as a
            // string becomes the object name to find.
            int world_map_type = -1;
            if (int.TryParse(m_guide_step.m_param, out world_map_type))
            {
                Coord coord = new Coord(-1,-1);
                coord = MapModel.GetMinDistanceCoordByTileType(world_map_type);
                m_guide_step.m_click_object = CityModel.CoordToId(coord).ToString();
            }
        }
        // 兵营 ("]place" 显示空地容易引起歧义
        else if (m_guide_step.m_click_object.EndsWith("]place"))
        {
            // For ]place names, m_param is a building function id and the location of the
            // highest-level building of that type is used. A result of -1 from GetMaxLevelLocation
            // leaves the name as it was.
            int build_func_id = -1;
            if (int.TryParse(m_guide_step.m_param, out build_func_id))
            {
                int pos = BuildingModel.GetMaxLevelLocation(build_func_id);
                if (pos != -1)
                {
                    m_guide_step.m_click_object = Util.AddParam(pos) + "place";
                }
            }
        }
        else if (m_guide_step.m_click_object.EndsWith("]building_list_item"))
        {            
            // The building type in m_param is mapped to its building id, and the name is rebuilt
            // as the AddParam prefix of that id followed by building_list_item.
            int build_func_id = -1;
            m_play_guide_music = true;
            if (int.TryParse(m_guide_step.m_param, out build_func_id))
            {
                int build_id = BuildingModel.GetBuildingAttrByType(build_func_id).m_id;
                m_guide_step.m_click_object = Util.AddParam(build_id) + "building_list_item";
            }
        }

        // A WAITING_TASK_OVER step is marked ready before the search, so Update can highlight
        // m_target while the wait is in progress.
        if (m_guide_step.m_click_object == "WAITING_TASK_OVER")
        {
            m_click_obj_init = true;
        }

        // 显示对话
        if (m_guide_step.m_caption_status == 1
            || m_guide_step.m_caption_status == 2)
        {
            ShowNewHandCaption(m_guide_step.m_caption_status, m_guide_step.m_label_id,
                                m_guide_step.m_caption_pos_y, m_guide_step.m_show_caption_button);
        }

        // Keeps polling while the object is absent. GameObject.Find returns only active objects,
        // so a hidden target keeps this loop waiting.
        while (game_object == null)
        {
            game_object = GameObject.Find(m_guide_step.m_click_object);
            yield return new WaitForSeconds(m_go_find_interval);
        }

        // 某些按钮的subobj就是它自己，比如：开始参拜。
        m_cur_click_obj = game_object;
        // A non-empty m_sub_click_object narrows the click target to the child at that path under
        // the found object.
        if (m_guide_step.m_sub_click_object != string.Empty)
        {
            m_cur_click_obj = Util.GetTrans(m_cur_click_obj.transform, m_guide_step.m_sub_click_object).gameObject;
        }

        m_click_obj_init = true;        
    }   

    bool m_move_camera_init = false;
    /// <summary>
    /// Tweens the main map camera to a building or a named object, and advances from the tween's
    /// finish callback. m_move_camera_init is raised here and cleared in MoveCameraCallBack.
    /// </summary>
    void SetMainCamaraMove()
    {
        m_move_camera_init = true;
        Transform camera_trans = GameObject.Find(m_guide_step.m_camera).transform;
        float w = camera_trans.GetComponent<Camera>().orthographicSize;
        float h = camera_trans.GetComponent<Camera>().aspect * w;

        Vector3 target_trans_pos = new Vector3();//目标移动流程最终位置
        if (m_guide_step.m_click_object == "MOVE_SCENE_CAMERA_OBJECT")
        {
            //clickobject为建筑类型id
            int param = -1;
            int build_id = -1;
            // The building type in m_param is tried first. If it gives no location (-1), m_target
            // is parsed as a direct map id, and that id is turned into a map position.
            if (int.TryParse(m_guide_step.m_param, out param))
            {
                build_id = BuildingModel.GetMaxLevelLocation(param);
            }

            if (build_id == -1)
            {
                int.TryParse(m_guide_step.m_target, out build_id);
            }

            target_trans_pos = FreeMapCreate.IdToPos(build_id,Const.FREE_MAP_WIDTH, Const.FREE_MAP_HEIGHT);
        }
        else
        {
            // For a named target, the world position is adjusted by the camera's own
            // CheckCameraPosition. It is then moved into the camera parent's local space, which is
            // the space in which TweenPosition moves localPosition.
            GameObject cur_select_go = GameObject.Find(m_guide_step.m_target);
            target_trans_pos = cur_select_go.transform.position;
            FreeMapCamera cameraBehavior = camera_trans.GetComponent<FreeMapCamera>();
            target_trans_pos = cameraBehavior.CheckCameraPosition(target_trans_pos);
            target_trans_pos = camera_trans.parent.InverseTransformPoint(target_trans_pos);
        }

        float x_dis = Mathf.Abs(target_trans_pos.x - camera_trans.position.x);
        float y_dis = Mathf.Abs(target_trans_pos.y - camera_trans.position.y);
        float dis = Mathf.Sqrt(Mathf.Pow(x_dis, 2) + Mathf.Pow(y_dis, 2));
        // Duration grows with distance at one second per 1000 units, is capped at 0.6 s, and is
        // 0.05 s when the target is exactly at the camera. A distance of 300 gives 0.3 s and 900
        // gives 0.6 s.
        float dur = dis / 1000;
        if (dur > 0.6f)
        {
            dur = 0.6f;
        }
        if (dur == 0)
        {
            dur = 0.05f;
        }

        // The target is floored to whole units; z keeps the camera's current local depth.
        int x = Mathf.FloorToInt(target_trans_pos.x);
        int y = Mathf.FloorToInt(target_trans_pos.y);
                
        TweenPosition tp = TweenPosition.Begin(camera_trans.gameObject, dur, new Vector3(x, y, camera_trans.localPosition.z));
        // EventDelegate.Set replaces any earlier finish callback on this tween component, so each
        // move fires MoveCameraCallBack only once.
        EventDelegate.Set(tp.onFinished, MoveCameraCallBack);
    }

    /// <summary>
    /// 设置世界地图相机移动
    /// </summary>
    void SetWorldCameraMove()
    {
        // Same tween flow and duration rule as SetMainCamaraMove, but aimed at the world map
        // camera.
        m_move_camera_init = true;

        // 如果 m_guide_step.m_click_object ="MOVE_WORLD_SCENE_CAMERA" ，通过map_type找到最近的资源地块，设置为移动镜头点
        if (m_guide_step.m_click_object == "MOVE_WORLD_SCENE_CAMERA")
        {
            int map_type = -1;
            if (int.TryParse(m_guide_step.m_param, out map_type))
            {
                Coord coord = new Coord(-1, -1);
                // The nearest tile's id is written into m_target, so the lookup below and the rest
                // of the step use that tile.
                coord = MapModel.GetMinDistanceCoordByTileType(map_type);
                m_guide_step.m_target = CityModel.CoordToId(coord).ToString();
            }
        }

        // 获取跳转镜头的最终位置的Target
        GameObject game_object = GameObject.Find(m_guide_step.m_target);
        
        // 镜头
        Transform camera_trans = GameObject.Find(m_guide_step.m_camera).transform;

        // 最终位置计算
        Vector3 target_trans_pos = game_object.transform.position;
        target_trans_pos = camera_trans.parent.InverseTransformPoint(target_trans_pos);        
        // 跳转过程计算
        float x_dis = Mathf.Abs(target_trans_pos.x - camera_trans.position.x);
        float y_dis = Mathf.Abs(target_trans_pos.y - camera_trans.position.y);
        float dis = Mathf.Sqrt(Mathf.Pow(x_dis, 2) + Mathf.Pow(y_dis, 2));
        float dur = dis / 1000;
        if (dur > 0.6f)
        {
            dur = 0.6f;
        }
        if (dur == 0)
        {
            dur = 0.05f;
        }

        // Coordinates are cast to int, which truncates toward zero, while SetMainCamaraMove floors
        // them. For example, -2.5 becomes -2 here but -3 there.
        TweenPosition tp = TweenPosition.Begin(
                camera_trans.gameObject, 
                dur, 
                new Vector3((int)target_trans_pos.x, (int)target_trans_pos.y, camera_trans.localPosition.z));
        EventDelegate.Set(tp.onFinished, MoveCameraCallBack);
    }

    
    /// <summary>
    /// Scrolls one of four known list cameras so the target item comes into view, then advances.
    /// Each branch polls until its scroll camera object is active. An unknown camera name or an
    /// m_param that does not parse goes straight to MoveToNextStep.
    /// </summary>
    IEnumerator SetScrollCamera()
    {
        if (m_guide_step.m_camera == "create_buliding_scroll_view_scroll_camera")
        {
            int build_func_id = -1;
            if (int.TryParse(m_guide_step.m_param, out build_func_id))
            {
                // The building type becomes a list item name stored in m_target, built with the
                // same naming as in FindClickObj.
                int build_id = BuildingModel.GetBuildingAttrByType(build_func_id).m_id;              
                m_guide_step.m_target = Util.AddParam(build_id) + "building_list_item";

                GameObject game_object = null;

                while (game_object == null)
                {
                    game_object = GameObject.Find(m_guide_step.m_camera);
                    yield return new WaitForSeconds(m_go_find_interval);
                }

                GameObject scroll_camera_go = game_object;

                Transform target_trans = GameObject.Find(m_guide_step.m_target).transform;
                LookAtVertical(scroll_camera_go, target_trans);
            }
        }
        else if ("hero_list_panel_scroll_camera" == m_guide_step.m_camera)
        {
            int knight_id = -1;
            if (int.TryParse(m_guide_step.m_param, out knight_id))
            {
                // The hero list is scrolled by index, not by position. An index of -1 means the
                // knight id is not in the list, so only an error is logged and the step still
                // advances.
                int idx = KnightModel.GetIndexInHeroListById(knight_id);
                if (idx == -1)
                {
                    Debug.LogError("the idx is invalid");
                }
                else
                {
                    GameObject game_object = null;

                    while (game_object == null)
                    {
                        game_object = GameObject.Find(m_guide_step.m_camera);
                        yield return new WaitForSeconds(m_go_find_interval);
                    }

                    GameObject scroll_camera_go = game_object;

                    // KnightHallView is looked up on the camera's parents, and its hero list is
                    // asked to preview the index.
                    KnightHallView knight_hero_view = scroll_camera_go.transform.GetComponentInParent<KnightHallView>();
                    knight_hero_view.m_hero_ui_list.PreviewIndex(idx);
                }                
            }
        }
        else if ("position_scroll_view_scroll_camera" == m_guide_step.m_camera)
        {
            int pos_id = -1;
            if (int.TryParse(m_guide_step.m_param, out pos_id))
            {
                GameObject game_object = null;

                while (game_object == null)
                {
                    game_object = GameObject.Find(m_guide_step.m_camera);
                    yield return new WaitForSeconds(m_go_find_interval);
                }

                GameObject scroll_camera_go = game_object;

                // Position items are named with the AddParam prefix of the position id followed by
                // position_item.
                string name = Util.AddParam(pos_id) + "position_item";
                Transform target_trans = GameObject.Find(name).transform;
                LookAtVertical(scroll_camera_go, target_trans);
            }
        }
        else if ("speedup_list_root_scroll_camera" == m_guide_step.m_camera)
        {
            GameObject game_object = null;

            while (game_object == null)
            {
                game_object = GameObject.Find(m_guide_step.m_camera);
                yield return new WaitForSeconds(m_go_find_interval);
            }

            GameObject scroll_camera_go = game_object;

            // The speedup target may be absent; in that case only an error is logged and the
            // camera is left where it is.
            GameObject target_go = GameObject.Find(m_guide_step.m_target);
            Transform target_trans = target_go != null ? target_go.transform : null;
            if (target_trans != null)
            {
                LookAtVertical(scroll_camera_go, target_trans);
            }
            else
            {
                Debug.LogError("target_trans is null, target=" + m_guide_step.m_target);
            }
        }

        // Reached whichever branch ran, so an action 4 step never waits for input.
        MoveToNextStep();
    }

    /// <summary>
    /// Plays the reward effect, waits m_encourage_ani_time, then advances through ShowAniCallBack.
    /// In stage 3, the effect is moved to the training item's height and the item's label is hidden
    /// during the effect. The label is then counted up from 0 to the total troop count, and
    /// advancing waits for that count to end.
    /// </summary>
    IEnumerator ShowAnimation()
    {
        // 判断研究，训兵 逻辑相同，训练比研究多一条base动画
        if (m_guide_util.GetCurStage() == 3)
        {            
            if (!string.IsNullOrEmpty(m_guide_step.m_encourage_ani))
            {
                m_ui_container["encourage_ani_root"].active = true;
                ResourceManager.LoadAnimation(m_ui_container["encourage_ani_root"].transform, m_guide_step.m_encourage_ani, null);
                // 设置训练相关的光云特效
                if (m_guide_step.m_end_encourage_ani == "ui-hero_upgrade")
                {
                    m_ui_container["encourage_ani_root"]["Particle-guangyun"].renderQueue = 2000;
                }
                m_ui_container["encourage_ani_root"]["train_effect_root"].icon = DataUtil.GetIconName(ICON_TYPE.TROOP, 0);
                m_ui_container["encourage_ani_root"]["train_effect_root02"].icon = DataUtil.GetIconName(ICON_TYPE.TROOP, 0);

                MusicManager.Play(Enum_Music.m_war_win.ToString(), false, 1, false);
            }

            // m_target_go_param holds the list item name and, after a comma, the child path of the
            // label under it.
            string[] go_name = m_guide_step.m_target_go_param.Split(',');
            GameObject train_list_item = GameObject.Find(go_name[0]);
            // 先计算，再动画，最后复原
            Vector3 pos = m_ui_container["encourage_ani_root"].transform.position;
            // The effect root's local position is saved so it can be put back after the wait; only
            // its world y is changed, to the item's y.
            Vector3 local_pos = m_ui_container["encourage_ani_root"].transform.localPosition;

            // 把位置设置到合适位置，有一些延迟
            m_ui_container["encourage_ani_root"].transform.position = new Vector3(pos.x, train_list_item.transform.position.y, pos.z);

            GameObject item_own_lb = Util.GetTrans(train_list_item.transform, go_name[1]).gameObject;
            UiUtil.SetAlpha(item_own_lb.transform, 0.0f);
            
            yield return new WaitForSeconds(m_guide_step.m_encourage_ani_time);
     
            m_ui_container["encourage_ani_root"].active = false;
            // 把位置归位 有一些延迟
            m_ui_container["encourage_ani_root"].transform.localPosition = local_pos;
            
            UiUtil.SetAlpha(item_own_lb.transform, 1.0f);
            UILabel label = item_own_lb.GetComponent<UILabel>();
            MyFontAnimation font_ani = item_own_lb.AddComponent<MyFontAnimation>();

            // One string for each value from 0 up to the current total troop count, inclusive. A
            // total of 3 gives 0, 1, 2 and 3, which MyFontAnimation steps through.
            List<string> text_list = new List<string>();
            // 士兵动态刷新带来的估值问题
            for (int i = 0; i <= (int)UserData.GetTotalTroopNum(); i++)
            {
                text_list.Add(i.ToString());
            }

            // The label starts on the first entry, so it shows 0 before the animation plays.
            label.text = text_list[0];
            font_ani.Init(label, label.fontSize, 48, 0.4f, text_list, 0.5f);
            // The step advances only when the number animation reports it is over.
            font_ani.animationOver = () =>
                {
                    ShowAniCallBack();
                };
            // 播放数字动画
            font_ani.Play();            
        }
        else
        {            
            if (!string.IsNullOrEmpty(m_guide_step.m_encourage_ani))
            {                
                m_ui_container["encourage_ani_root"].active = true;
                ResourceManager.LoadAnimation(m_ui_container["encourage_ani_root"].transform, m_guide_step.m_encourage_ani, null);
                // 设置研究院相关的光云特效
                if (m_guide_step.m_end_encourage_ani == "ui-hero_upgrade")
		        {
                    m_ui_container["encourage_ani_root"]["Particle-guangyun"].renderQueue = 2000;
                }
                m_ui_container["encourage_ani_root"]["train_effect_root"].icon = DataUtil.GetIconName(ICON_TYPE.TROOP, 0);

                MusicManager.Play(Enum_Music.m_war_win.ToString(), false, 1, false);
            }

            // Outside stage 3, only the timed wait stands between the effect and advancing.
            yield return new WaitForSeconds(m_guide_step.m_encourage_ani_time);            
            ShowAniCallBack();
        }
    }

    /// <summary>
    /// 设置动态数字动画回调方法
    /// </summary>
    void ShowAniCallBack()
    {
        // 训练会和目标点忽闪，所以必须的关闭界面
        if (m_guide_util.GetCurStage() == 3)
        {
            // The Train close is sent only in stage 3; every stage then advances the same way.
            MsgManager.Broadcast(MsgHelper.Action("Train", "action_close"), new Hashtable());
        }

        MoveToNextStep();
    }

    /// <summary>
    /// Runs in stage 2 when a wait ends. It plays the end animation next to the research icon, then
    /// counts the time label down from the building's basic build time to its current build time.
    /// Unlike ShowAnimation it does not advance; it only enables the next button when the count
    /// ends, so the player's tap advances.
    /// </summary>
    IEnumerator HandleResearchAni()
    {
        if(!string.IsNullOrEmpty(m_guide_step.m_end_encourage_ani))
        {            
            m_ui_container["encourage_ani_root"].active = true;
            ResourceManager.LoadAnimation(m_ui_container["encourage_ani_root"].transform, m_guide_step.m_end_encourage_ani, null);
            // 设置研究院相关的光云特效
            if (m_guide_step.m_end_encourage_ani == "ui-hero_upgrade")
            {
                m_ui_container["encourage_ani_root"]["Particle-guangyun"].renderQueue = 2000;
            }

            MusicManager.Play(Enum_Music.m_war_win.ToString(), false, 1, false);
        }

        // Both build times come from the building found at the position of the BUILDING_RARECOURSE
        // type.
        BuildingDetail ba = BuildingModel.GetBuildingDetailByPos(BuildingModel.GetPosByType((int)Enum_Building.BUILDING_RARECOURSE));
        // Same two-name format as in ShowAnimation: the root object, then the child path of the
        // time label.
        string[] go_name = m_guide_step.m_target_go_param.Split(',');
        GameObject real_time_root = GameObject.Find(go_name[0]);
        GameObject time_desc_go = Util.GetTrans(real_time_root.transform, go_name[1]).gameObject;
        UiUtil.SetAlpha(time_desc_go.transform, 0f);
        
        // 先计算，再动画，最后复原
        Vector3 pos = m_ui_container["encourage_ani_root"].transform.position;
        Vector3 local_pos = m_ui_container["encourage_ani_root"].transform.localPosition;
        // The effect is placed at the height of the icon under researching_info_root.
        GameObject game_object_input = GameObject.Find("researching_info_root");
        game_object_input = Util.GetTrans(game_object_input.transform, "icon").gameObject;
        // 把位置设置到合适位置，有一些延迟
        m_ui_container["encourage_ani_root"].transform.position = new Vector3(pos.x, game_object_input.transform.position.y, pos.z);

        yield return new WaitForSeconds(m_guide_step.m_encourage_ani_time);

        m_ui_container["encourage_ani_root"].active = false;
        // 把位置归位 有一些延迟
        m_ui_container["encourage_ani_root"].transform.localPosition = local_pos;

        UILabel label = time_desc_go.GetComponent<UILabel>();
        // Before the count starts, the label shows the basic time formatted by SecToString; the
        // first list entry then replaces it.
        label.text = Util.SecToString(ba.m_basic_build_time);
        UiUtil.SetAlpha(time_desc_go.transform, 1);

        MyFontAnimation font_ani = time_desc_go.AddComponent<MyFontAnimation>();
        List<string> text_list = new List<string>();

        // Entries run downward in seconds. A basic time of 10 and a build time of 7 give four
        // labels, for 10, 9, 8 and 7, each formatted by SecToDHMS.
        for (int i = ba.m_basic_build_time; i >= ba.m_build_time; i--)
        {
            text_list.Add(Util.SecToDHMS(i));
        }

        label.text = text_list[0];
        font_ani.Init(label, label.fontSize, 48, 0.4f, text_list, 1f);
        //添加动画结束回调方法
        font_ani.animationOver = () =>
        {
            m_ui_container["new_hand_caption_next_button"]["can_next_status"].active = true;
            m_ui_container["new_hand_caption_next_button"]["wait_next_status"].active = false;
            m_ui_container["new_hand_caption_next_button"].clickable = true;
        };
        // 播放数字动画
        font_ani.Play();        
    }

    /// <summary>
    /// Finish callback for both camera tweens: it clears the move flag and advances.
    /// </summary>
    void MoveCameraCallBack()
    {
        m_move_camera_init = false;
        MoveToNextStep();
    }

    /// <summary>
    /// m_black_layer 0 hides the dim layer and 1 shows it; any other value leaves it as the
    /// previous step set it.
    /// </summary>
    void ShowBlackLayer()
    {
        if (m_guide_step.m_black_layer == 0)
        {
            m_ui_container["ui_mask_layer"].active = false;
        }
        else if (m_guide_step.m_black_layer == 1)
        {
            m_ui_container["ui_mask_layer"].active = true;
        }        
    }

    /// <summary>
    /// 获取语言表内容
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    string GetGuideLabel(int id)
    {
        // Falls back to "label" followed by the id when no guide text is found, so id 12 shows as
        // label12. Non-release builds add the user id to every text.
        string v_guide_label = "label" + id;
        string tmp = "";
        if (DocmData.TryguideById(id, ref tmp))
        {
            v_guide_label = tmp;
        }

        if (!Const.IS_RELEASE)
        {
            v_guide_label += " , uid= " + UserData.GetUserId();
        }
        return v_guide_label;
    }

    /// <summary>
    /// 显示NEW_HAND_CAPTION
    /// </summary>
    /// <param name="caption_status"></param>
    /// <param name="label_id"></param>
    /// <param name="caption_pos_y"></param>
    /// <param name="show_caption_button"></param>
    void ShowNewHandCaption(int caption_status, int label_id, int caption_pos_y, bool show_caption_button = true)
    {
        // 调整对话框的Y值
        Vector3 pos = m_ui_container["new_hand_caption"].transform.localPosition;
        // The vertical position is applied even when the caption is hidden, so a later shown
        // caption keeps it unless it is set again.
        m_ui_container["new_hand_caption"].transform.localPosition = new Vector3(pos.x, caption_pos_y, pos.z);
        if (caption_status == 0)
        {
            m_ui_container["new_hand_caption"].active = false;
        }
        else 
        {
            // 播放谈话音效
            MusicManager.Play(Enum_Music.people_talk_music.ToString(), false, 1, false);

            // The speaker icon and the text come from m_guide_step rather than from the
            // parameters; both callers pass that same step's values.
            m_ui_container["new_hand_caption"].active = true;
            // 设置谈话者图标
            m_ui_container["new_hand_caption"]["speaker"].icon = m_guide_step.m_icon_name;
            m_ui_container["new_hand_caption"]["speaker"].MakePixelPerfect();
            // Every active TweenAlpha under new_hand_window restarts from 0 to 1 over its own
            // duration, so the caption fades in each time it is shown. Inactive children keep
            // their current alpha.
            TweenAlpha[] children_alpha = m_ui_container["new_hand_window"].transform.GetComponentsInChildren<TweenAlpha>();

            // 底板的alpha状态 用tween播放出来               
            for (int i = 0; i < children_alpha.Length; i++)
            {
                if (children_alpha[i].transform.gameObject.activeSelf)
                {
                    float duration = children_alpha[i].duration;
                    children_alpha[i].value = 0;
                    TweenAlpha.Begin(children_alpha[i].transform.gameObject, duration, 1);
                }
            }

            m_ui_container["new_hand_desc"].text = GetGuideLabel(m_guide_step.m_label_id);
            m_ui_container["ui_mask_layer_hide"].active = true;

            // Caption status 1 shows the next button, status 2 the ok button, and any other status
            // neither. When show_caption_button is false, both buttons are hidden.
            if (show_caption_button && caption_status == 1)
            {
                m_ui_container["new_hand_caption_ok_button"].active = false;
                m_ui_container["new_hand_caption_next_button"].active = true;
                // 等待按钮显示不同状态            
                if (m_guide_step.m_click_object == "WAITING_TASK_OVER")
                {
                    // During a WAITING_TASK_OVER step the next button is locked and shows a
                    // countdown. SetWaitingTaskOver or HandleResearchAni unlocks it; the countdown
                    // reaching zero does not.
                    m_ui_container["new_hand_caption_next_button"]["can_next_status"].active = false;
                    m_ui_container["new_hand_caption_next_button"]["wait_next_status"].active = true;
                    m_ui_container["new_hand_caption_next_button"].clickable = false;
                    // set wait_next text
                    m_wait_next_end_time = 0;

                    if (m_guide_step.m_get_action_time == true)
                    {

                        // The end time is read from the first entry of the svr_action_list table,
                        // as element 9 of its basic array, taken as a long.
                        JSONObject svr_action_json = DataManager.GetTable("svr_action_list").m_data;
                        if(JSONObject.IsValid(svr_action_json) && svr_action_json.keys_count > 0)
                        {
                            JSONObject key_vaule = svr_action_json[svr_action_json.keys_at(0)];
                            JSONObject sub_val = key_vaule["basic"];
                            m_wait_next_end_time = sub_val[9].l;
                        }
                    }
                    else
                    {
                        // Otherwise the wait ends m_wait_next_time after the current game time.
                        m_wait_next_end_time =  TimerManager.GameTime() + m_guide_step.m_wait_next_time;
                    }
                    SetWaitNextBtnText();
                    // Any countdown left from an earlier step is cancelled before a new one is set
                    // to repeat every second, so two timers never run together.
                    CancelInvoke("UpdateWaitNextBtnText");
                    InvokeRepeating("UpdateWaitNextBtnText", 1.0f, 1.0f);
                }
                else 
                {
                    m_ui_container["new_hand_caption_next_button"]["can_next_status"].active = true;
                    m_ui_container["new_hand_caption_next_button"]["wait_next_status"].active = false;
                    m_ui_container["new_hand_caption_next_button"].clickable = true;
                }

                // 显示ok按钮
            }
            else if (show_caption_button && caption_status == 2)
            {
                m_ui_container["new_hand_caption_ok_button"].active = true;
                m_ui_container["new_hand_caption_next_button"].active = false;
            }// 不显示按钮
            else
            {
                m_ui_container["new_hand_caption_ok_button"].active = false;
                m_ui_container["new_hand_caption_next_button"].active = false;
            }
        }        
    }

    /// <summary>
    /// Called every second by InvokeRepeating. It stops itself once the wait label has been hidden
    /// by the unlock, or when the remaining time reaches zero.
    /// </summary>
    void UpdateWaitNextBtnText()
    {
        // 如果切到过度状态 那么取消
        if (m_ui_container["new_hand_caption_next_button"]["wait_next_status"].active == false)
        {
            CancelInvoke("UpdateWaitNextBtnText");
            return;
        }

        if(!SetWaitNextBtnText())
        {
            CancelInvoke("UpdateWaitNextBtnText");
            return;
        }
    }

    /// <summary>
    /// When m_get_action_time is set, the server end time is read again on each tick, so a changed
    /// end time updates the countdown. The remaining seconds are clamped at 0: with an end time 5
    /// ahead, the label reads 5, 4, and so on, and the false returned at 0 stops the timer.
    /// </summary>
    bool SetWaitNextBtnText()
    {
        if (m_guide_step.m_get_action_time)
        {
            JSONObject svr_action_json = DataManager.GetTable("svr_action_list").m_data;
            if (JSONObject.IsValid(svr_action_json) && svr_action_json.keys_count > 0)
            {
                JSONObject key_vaule = svr_action_json[svr_action_json.keys_at(0)];
                JSONObject sub_val = key_vaule["basic"];
                m_wait_next_end_time = sub_val[9].l;
            }
        }

        long cur_interval = m_wait_next_end_time - TimerManager.GameTime();

        if (cur_interval <= 0)
        {
            cur_interval = 0;
            m_ui_container["new_hand_caption_next_button"]["wait_next_status"].text = DocmData.GetEscLabel(10094, cur_interval.ToString());
            return false;
        }

        m_ui_container["new_hand_caption_next_button"]["wait_next_status"].text = DocmData.GetEscLabel(10094, cur_interval.ToString());
        return true;
    }

    /// <summary>
    /// 显示fake_click临时按钮，显示高亮范围
    /// </summary>
    /// <param name="target_go"></param>
    /// <param name="camera"></param>
    /// <param name="show_arrow"></param>
    void ShowFakeClickButton(GameObject target_go, string camera, bool show_arrow = false)
    {        
        Camera cur_camera = null;
        // uiCamera resolves the UI camera that renders the target; any other name is looked up as
        // a scene object that has a Camera.
        if (camera == "uiCamera")
        {
            cur_camera = UICameraManeger.GetInstance().GetUICameraByTrans(target_go.transform);
        }
        else
        {
            cur_camera = (GameObject.Find(camera)).transform.GetComponent<Camera>();
        }

        m_ui_container["fake_click_button"].active = true;

        // 两个tween一起使用会产生问题，所以只拿tween的to、from等属性，自行播放tween和确定alpha值
        TweenAlpha ta = m_ui_container["mask_layer_root"].transform.GetComponent<TweenAlpha>();
        float duration = ta.duration;
        float to = ta.to;
        AnimationCurve ac = ta.animationCurve;
        // The mask fade restarts on the same component using the copied duration and end value,
        // and the saved curve is then written back onto it.
        TweenAlpha.Begin(m_ui_container["mask_layer_root"].gameObject, duration, to);
        ta.animationCurve = ac;
    
        Bounds bds = new Bounds();

        Vector3 screenPos;

        // Building plots are measured by the building sprite under color_root, using
        // SpriteRenderer sprite bounds when present and NGUI widget bounds otherwise. Other
        // targets use their own widget bounds.
        if (target_go.name.EndsWith("]place"))
        {
            // 选择兵营地块
            screenPos = cur_camera.WorldToScreenPoint(
                m_ui_container[target_go]["color_root"]["building"].transform.position);
            SpriteRenderer spriteRender = m_ui_container[target_go]["color_root"]["building"].transform.GetComponent<SpriteRenderer>();
            if (spriteRender != null)
            {
                bds = spriteRender.sprite.bounds;
            }
            else
            {
                bds = NGUIMath.CalculateRelativeWidgetBounds(m_ui_container[target_go]["color_root"]["building"].transform);
            }            
        }
        else
        {
            bds = NGUIMath.CalculateRelativeWidgetBounds(target_go.transform);
            screenPos = cur_camera.WorldToScreenPoint(target_go.transform.position);            
        }

        // 目前Inset为0，后面可以改变
        if (m_guide_step.m_target_border > 0)
        {
            // A border enlarges both axes by twice its value: bounds of 100 by 50 with a border of
            // 10 become 120 by 70.
            bds.size += new Vector3(m_guide_step.m_target_border, m_guide_step.m_target_border) * 2;
        }        

        // The target's screen position is mapped back through the UI camera, so the button sits
        // over the target whichever camera renders it; z is flattened to 0.
        Camera ui_camera = UICameraManeger.GetInstance().GetUICamera();
        Vector3 pos = ui_camera.ScreenToWorldPoint(screenPos);
        m_ui_container["fake_click_button"].transform.position = new Vector3(pos.x, pos.y, 0);
        m_ui_container["fake_click_button"].boxcollider.center = bds.center;
        m_ui_container["fake_click_button"].boxcollider.size = bds.size;   
        m_ui_container["fake_click_button"]["button"].transform.localPosition = bds.center;

        // 为了建筑内部的点击出现菜单，只要碰到地块就行了。
        if (m_guide_step.m_camera.Contains("scroll_camera")
            || target_go.name == "building_upgrade_btn"
            || target_go.name == "building_function_1_btn")
        {
            // Scroll list items and the two building buttons scale by the UI camera's orthographic
            // size; other targets scale by the target camera's size. Each axis is the bounds
            // divided by that size plus 20, so 3 units at a size of 0.02 gives 170.
            m_ui_container["fake_click_button"].tex_size = 
                new Vector2(bds.size.x / (ui_camera.orthographicSize) + 20f, bds.size.y / (ui_camera.orthographicSize) + 20f);
        }
        else
        {
            m_ui_container["fake_click_button"].tex_size =
                new Vector2(bds.size.x / (cur_camera.orthographicSize) + 20f, bds.size.y / (cur_camera.orthographicSize) + 20f);
        }

        // 设置是否该使用遮罩层
        if (m_guide_step.m_show_mask_layer == 1)
        {
            // The mask and arrow read the tex_size and position set above, so they must be placed
            // after them.
            m_ui_container["mask_layer_root"].active = true;
            SetMaskLayer(m_ui_container["fake_click_button"].transform);
        }
        else
        {
            m_ui_container["mask_layer_root"].active = false;
        }
        
        // 设置箭头
        m_ui_container["arrow_root"].active = show_arrow;
        if (show_arrow)
        {
            SetArrow(m_ui_container["fake_click_button"].transform);
        }        
    }


    /// <summary>
    /// 设置是否显示物体
    /// 仅限localPosition
    /// </summary>
    /// <param name="trans_json"></param>
    /// <param name="display"></param>
    void DisplayOrHideTrans(JSONObject trans_json, bool display)
    {
        // trans_json is a list of object names. Hiding records each found object by name before
        // deactivating it, because GameObject.Find cannot find inactive objects. Showing therefore
        // takes the object from that record, and a name never recorded here is left as it is.
        if (!JSONObject.IsValid(trans_json))
        {
            Debug.LogError("the trans json is invalid");
            return;
        }

        GameObject go = null;

        for (int i = 0; i < trans_json.list_count; i++)
        {
            go = GameObject.Find(trans_json[i].str);

            if (!display && go != null)
            {
                // An existing entry is replaced, so the record always holds the most recent object
                // found under that name.
                if (m_display_or_hide_tran_list.ContainsKey(trans_json[i].str))
                {
                    m_display_or_hide_tran_list.Remove(trans_json[i].str);
                }

                m_display_or_hide_tran_list.Add(trans_json[i].str, go);
            }
            else if (display)
            {
                m_display_or_hide_tran_list.TryGetValue(trans_json[i].str, out go);
            }

            if (go != null)
            {
                NGUITools.SetActive(go, display);
            }
        }
    }    

    /// <summary>
    /// 引导流程完成后，设置后台数据
    /// </summary>
    bool m_finishing = false;
    /// <summary>
    /// m_finishing is set first so MoveToNextStep does not start a second finish while the request
    /// is pending; it stays set after a failure too.
    /// </summary>
    public IEnumerator FinishStage()
    {
        m_finishing = true;
        // Connects the socket, then sends the finish request for the current stage, waiting for
        // each coroutine in turn.
        yield return StartCoroutine(SocketNet.Connect("",0,true));

        int guide_index = m_guide_util.GetCurStage();
        MdNetParam finish_param = GuideModel.Finish(guide_index);
        yield return StartCoroutine(NetProtocol.SyncRequest(finish_param));
        // Only 0 counts as success; any other code opens an error window.
        int ret = NetProtocol.GetErrCode(finish_param, true);

        if (ret == 0)
        {
            // Stage 1 also broadcasts the user registration and resumes asset downloading.
            if (guide_index == 1)
            {
                MsgManager.Broadcast(MsgHelper.Action("system", "regist_user"), new Hashtable());
                // 恢复下载
                AssetUpdateManager.SetStopDownload(false);
                AssetUpdateManager.FilterNoBaseMeta(); //修正第1步完成时，没能获取基础资源的问题
            }
            // After success the guide window closes, and the request update, report and mail setup
            // run for every stage before the stage-specific follow-up below.
            MsgManager.Broadcast(MsgHelper.Action("NewHandGuide", "action_close"), null);

            MdUtil.RequestUpdate();
            ReportModel.Init();
            MailModel.Init();

            // 第5步需要处理
            if (guide_index == 5)
            {
                // Stage 5 clears the map cache and centres the view on the player's city
                // coordinate.
                MapModel.ClearCache();
                MdUtil.SelectCenterChild(CityModel.IdToCoord(UserData.GetCityId()));
            }
            else if (guide_index == 2)
            {
                // 研究院界面改变
                MsgManager.Broadcast(MsgHelper.Action("Research", "action_research_list_page"), new Hashtable());
            }
            else if (guide_index == 3)
            {
                MsgManager.Broadcast(MsgHelper.Action("system", "train_troop_finish"), new Hashtable());
            }
            else if (guide_index == 4)
            {
                MsgManager.Broadcast(MsgHelper.Action("KnightHall", "action_set_building_info"), new Hashtable());
                MsgManager.Broadcast(MsgHelper.Action("KnightHall", "action_position_btn"), null);
            }

            FinishCallBack(guide_index);

            LogManager.CBLog("[NewhandTrack]NEWHAND_FINISH_SUC:" + guide_index + ", " + Time.realtimeSinceStartup, true, false);
            LogUtil.OperateLog("[NewhandTrack]NEWHAND_FINISH_SUC:" + guide_index + ", " + Time.realtimeSinceStartup);
            UDPSender.sendMessage("[NewhandTrack]NEWHAND_FINISH_SUC:" + guide_index + ", " + Time.realtimeSinceStartup);
        }
        else
        {
            Hashtable hash_table = new Hashtable();
            hash_table.Add("content", DocmData.GetErrorDesc(ret));
            hash_table.Add("status", Const.ERROR_WINDOW_STATUS.NEW_HAND);
            // The error window's commit carries the action_guide_finish action, whose name matches
            // view_guide_finish, which starts FinishStage again.
            hash_table.Add("commit", MsgHelper.Action("NewHandGuide", "action_guide_finish"));
            MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_table);

            LogManager.CBLog("[NewhandTrack]NEWHAND_FINISH_ERROR:" + guide_index + ", " + Time.realtimeSinceStartup + ", err code:" + ret, true, false);
            LogUtil.OperateLog("[NewhandTrack]NEWHAND_FINISH_ERROR:" + guide_index + ", " + Time.realtimeSinceStartup + ", err code:" + ret);
            UDPSender.sendMessage("[NewhandTrack]NEWHAND_FINISH_ERROR:" + guide_index + ", " + Time.realtimeSinceStartup + ", err code:" + ret);
        }
    }
    
    /// <summary>
    /// 定义箭头指向方向，用0到3进行方向标记，放不下时依次尝试下一个方向
    /// </summary>
    /// <param name="trans"></param>
    void SetArrow(Transform trans)
    {
        // The centre is the fake button position plus its inner button offset, both in the same
        // local space, and the size is the button's tex_size.
        Vector3 arrow_pos = m_ui_container["fake_click_button"].transform.localPosition + m_ui_container["fake_click_button"]["button"].transform.localPosition;
        Vector3 button_size = m_ui_container["fake_click_button"].tex_size;

        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        // These are half screen extents in UIRoot units: the height is manualHeight, and the width
        // scales with the screen aspect. The product is computed in integers before conversion, so
        // a root 640 high on a 1136 by 640 screen gives 568.
        float boundW = root.manualHeight * Screen.width / Screen.height / 2;
        float boundH = root.manualHeight / 2;

        // 检测箭头界限
        bool find_best_pos = false;
        // 箭头边界
        float arrow_border = 110f;

        // Tries up to four sides, starting at m_arrow_direction and wrapping mod 4, so a start of
        // 3 tries 3, 0, 1, 2. Side 0 is right of the button, 1 below, 2 left and 3 above. A side
        // is used only if twice arrow_border still fits within the bounds, and the arrow is placed
        // one arrow_border out. With x 400, width 100 and half width 568, 400 + 50 + 220 = 670
        // fails on the right, so the next side is tried. If no side fits, the arrow keeps its last
        // placement.
        for (int i = 4, pos = m_guide_step.m_arrow_direction; i > 0 && find_best_pos == false; i--)
        {
            switch (pos % 4)
            {
                case 0:
                    if (arrow_pos.x + button_size.x / 2 + arrow_border * 2 < boundW)
                    {
                        m_ui_container["arrow_root"].transform.localPosition = new Vector3(arrow_pos.x + button_size.x / 2 + arrow_border, arrow_pos.y, 0);
                        m_ui_container["arrow_root"].transform.eulerAngles = new Vector3(0, 0, -90);
                        find_best_pos = true;
                    }
                    break;
                case 1:
                    if (arrow_pos.y - button_size.y / 2 - arrow_border * 2 > -boundH)
                    {
                        m_ui_container["arrow_root"].transform.localPosition = new Vector3(arrow_pos.x, arrow_pos.y - button_size.y / 2 - arrow_border, 0);
                        m_ui_container["arrow_root"].transform.eulerAngles = new Vector3(0, 0, 180);
                        find_best_pos = true;
                    }
                    break;
                case 2:
                    if (arrow_pos.x - button_size.x / 2 - arrow_border * 2 > -boundW)
                    {
                        m_ui_container["arrow_root"].transform.localPosition = new Vector3(arrow_pos.x - button_size.x / 2 - arrow_border, arrow_pos.y, 0);
                        m_ui_container["arrow_root"].transform.eulerAngles = new Vector3(180, 0, 90);
                        find_best_pos = true;
                    }
                    break;
                case 3:
                    if (arrow_pos.y + button_size.y / 2 + arrow_border * 2 < boundH)
                    {
                        m_ui_container["arrow_root"].transform.localPosition = new Vector3(arrow_pos.x, arrow_pos.y + button_size.y / 2 + arrow_border, 0);
                        m_ui_container["arrow_root"].transform.eulerAngles = new Vector3(0, 0, 0);
                        find_best_pos = true;
                    }
                    break;
                default:
                    break;
            }
            pos++;
        }
    }

    /// <summary>
    /// 设置黑色遮罩层的正方形大小，根据fake_click_button的大小变化 
    /// </summary>
    /// <param name="trans"></param>
    void SetMaskLayer(Transform trans)
    {
        // 注意是根据localPosition=center+parentCenter = center +fake_click_button.pos + fake_click_button.button.pos
        Vector3 v3_center = m_ui_container["fake_click_button"].transform.localPosition + m_ui_container["fake_click_button"]["button"].transform.localPosition;
        Vector3 v3_size = m_ui_container["fake_click_button"].tex_size;

        // 从中心点向左右上下延申所得到的坐标，组成一个方形边界，即为fake_click_button的范围
        int center_x = (int)v3_center.x;
        int center_y = (int)v3_center.y;

        int size_w = (int)v3_size.x;
        int size_h = (int)v3_size.y;

        // 先判断w > h 然后求出其相差值，将左右两侧遮罩层延宽出来
        // 将多余的高度切割一半贴在上侧遮罩层，另外一部分贴到底部遮罩层
        int width_half = (int)(v3_size.x / 2 + 0.5) + 85;
        // Half extents are half of tex_size rounded to the nearest integer plus 85: a tex_size of
        // 101 by 60 gives 136 and 115.
        int height_half = (int)(v3_size.y / 2 + 0.5) + 85;

        // Left and right pieces move only in x. Top, bottom and centre share the left edge at
        // center_x minus width_half and are resized to the padded width.
        m_ui_container["left_mask_layer"].transform.localPosition = new Vector3(center_x - width_half, 0, 0);
        m_ui_container["right_mask_layer"].transform.localPosition = new Vector3(center_x + width_half, 0, 0);
        m_ui_container["top_mask_layer"].transform.localPosition = new Vector3(center_x - width_half, center_y + height_half, 0);
        m_ui_container["top_mask_layer"].tex_size = new Vector2(2 * width_half, m_ui_container["top_mask_layer"].tex_size.y);
        m_ui_container["bottom_mask_layer"].transform.localPosition = new Vector3(center_x - width_half, center_y - height_half, 0);
        m_ui_container["bottom_mask_layer"].tex_size = new Vector2(2 * width_half, m_ui_container["bottom_mask_layer"].tex_size.y);
        m_ui_container["center_mask_layer"].transform.localPosition = new Vector3(center_x - width_half, center_y + height_half, 0);
        // The centre piece covers the whole padded box, twice each half extent.
        m_ui_container["center_mask_layer"].tex_size = new Vector2(2 * width_half, 2 * height_half);
    }

    /// <summary>
    /// Sends one completion event to each of four analytics trackers for stages 1, 2, 3, 5 and 6;
    /// any other stage number, including 4, sends nothing.
    /// </summary>
    void FinishCallBack(int m_cur_guide_stage)
    {
        if (m_cur_guide_stage == 1)
        {
            AppsFlyer.TrackAction(MATEvent.FINISH_FIRST_GUIDE_STAGE);
            KochavaUtil.TrackAction(MATEvent.FINISH_FIRST_GUIDE_STAGE);
            FlurryStat.TrackFacebookEvent(MATEvent.FINISH_FIRST_GUIDE_STAGE.ToString());
            MATStat.TrackAction(MATEvent.FINISH_FIRST_GUIDE_STAGE);
        }
        else if (m_cur_guide_stage == 2)
        {
            AppsFlyer.TrackAction(MATEvent.FINISH_ACADEMY_GUIDE_STAGE);
            KochavaUtil.TrackAction(MATEvent.FINISH_ACADEMY_GUIDE_STAGE);
            FlurryStat.TrackFacebookEvent(MATEvent.FINISH_ACADEMY_GUIDE_STAGE.ToString());
            MATStat.TrackAction(MATEvent.FINISH_ACADEMY_GUIDE_STAGE);
        }
        else if (m_cur_guide_stage == 3)
        {
            AppsFlyer.TrackAction(MATEvent.FINISH_MILITARY_GUIDE_STAGE);
            KochavaUtil.TrackAction(MATEvent.FINISH_MILITARY_GUIDE_STAGE);
            FlurryStat.TrackFacebookEvent(MATEvent.FINISH_MILITARY_GUIDE_STAGE.ToString());
            MATStat.TrackAction(MATEvent.FINISH_MILITARY_GUIDE_STAGE);
        }
        else if (m_cur_guide_stage == 5)
        {
            AppsFlyer.TrackAction(MATEvent.FINISH_OCCUPY_RESOURCE);
            KochavaUtil.TrackAction(MATEvent.FINISH_OCCUPY_RESOURCE);
            FlurryStat.TrackFacebookEvent(MATEvent.FINISH_OCCUPY_RESOURCE.ToString());
            MATStat.TrackAction(MATEvent.FINISH_OCCUPY_RESOURCE);
        }
        else if (m_cur_guide_stage == 6)
        {
            AppsFlyer.TrackAction(MATEvent.FINISH_ASSIGN_HERO_SKILL);
            KochavaUtil.TrackAction(MATEvent.FINISH_ASSIGN_HERO_SKILL);
            FlurryStat.TrackFacebookEvent(MATEvent.FINISH_ASSIGN_HERO_SKILL.ToString());
            MATStat.TrackAction(MATEvent.FINISH_ASSIGN_HERO_SKILL);
        }
    }


    /// <summary>
    /// Moves the scroll camera to the target's world y while keeping its x and z. It then
    /// recalculates the draggable bounds and constrains the camera into them, so the view stays
    /// within the list content.
    /// </summary>
    public void LookAtVertical(GameObject scroll_view_camera, Transform target_trans)
    {
        Vector3 camera_pos = scroll_view_camera.transform.position;
        scroll_view_camera.transform.position = new Vector3(camera_pos.x, target_trans.position.y, camera_pos.z);

        UIDraggableCamera scroll_camera = scroll_view_camera.GetComponent<UIDraggableCamera>();
        scroll_camera.CalculateBounds();
        scroll_camera.ConstrainToBounds(true);
    }

    /// <summary>
    /// When this refresh message arrives, the current step's show and hide lists are applied again,
    /// the same way LateUpdate does every frame.
    /// </summary>
    void view_main_refresh_progress_status(Hashtable hash_param)
    {
        if (m_guide_step.display_trans != null)
        {
            DisplayOrHideTrans(m_guide_step.display_trans, true);
        }

        if (m_guide_step.hide_trans != null)
        {
            DisplayOrHideTrans(m_guide_step.hide_trans, false);
        }
    }
}
