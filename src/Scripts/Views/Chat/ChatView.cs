/*
 * Runs the chat window for the world and alliance channels: chats become pooled item transforms
 * stacked downward under a list root, and a draggable camera scrolls over them. view_open and the
 * tab handlers call RecoverChatList, which rebinds every stored chat to a new pooled item and lays
 * the list out again; view_interval_update appends batches through SetChatInfo. Per-channel
 * ChatStatus objects hold banner counts and list indices, and three collections track translation
 * state per message tick time. Click handlers parse ids packed into each item's transform name, so
 * SetChatItemValue and those handlers must keep the same field order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


using System.Text.RegularExpressions;

public class ChatView : WindowBaseView
{
    private const int C_MORE_SHOW_LINE = 2;
    
    //盒子最大的行数
    private const int SEND_MAX_LINE = 15;
    
    private const int SHOW_MAX_LINE = 8;

    
    /// <summary>
    /// Tween on the window root; view_open plays it forward and view_close plays it backward, then
    /// waits 0.1 s before releasing cameras.
    /// </summary>
    private UIPlayTween m_play_tween;
    
    /// <summary>
    /// Transforms that follow the world scroll camera. SetSpecialScrollCamera builds the list,
    /// recording each transform's starting x offset, and it is passed to HandleSpeicialCamera and
    /// later to ReturnSpecialCamera.
    /// </summary>
    private List<ScrollInfo> m_world_camera_list;
    private List<ScrollInfo> m_alliance_camera_list;      
    /// <summary>
    /// Holds the unread and new-message banner roots, which share the status camera instead of
    /// scrolling with either list.
    /// </summary>
    private List<ScrollInfo> m_status_camera_list;
    
    /// <summary>
    /// Tab buttons, world added first and alliance second; RecoverChatList selects one by its
    /// transform.
    /// </summary>
    private ButtonGroup m_chat_btn_group = new ButtonGroup();
    private TabGroup m_chat_tab_group = new TabGroup();
    /// <summary>
    /// Footer switcher between the world send bar, the alliance send bar and the no-send state
    /// shown to players without an alliance. Once the player has joined, the alliance channel also
    /// uses the world send bar.
    /// </summary>
    private TabGroup m_send_tab_group = new TabGroup();
    private TabGroup m_alliance_tab_group = new TabGroup();   
    
    /// <summary>
    /// Item pools: m_self_obj_inst clones the self template and m_other_obj_inst the other
    /// template. An item must go back to the pool it came from, and GetChatTransform and
    /// RecoverChatTransform pick that pool by m_chat.m_is_self.
    /// </summary>
    private ObjInstantian m_self_obj_inst = new ObjInstantian();
    private ObjInstantian m_other_obj_inst = new ObjInstantian();
    
    /// <summary>
    /// Special cameras that UICameraManeger hands out for each channel and for the banners;
    /// view_close needs them to return the cameras.
    /// </summary>
    private CameraQueueObj m_world_camera = new CameraQueueObj();
    private CameraQueueObj m_alliance_camera = new CameraQueueObj();
    private CameraQueueObj m_status_camera = new CameraQueueObj();
    
    /// <summary>
    /// Minimum batch size that raises the unread banner in CheckUnreadMsgStatus; view_init lowers
    /// it to 8 on iPad.
    /// </summary>
    private int C_UNREAD_NUM_MAX = 10;
    /// <summary>
    /// Per-channel item ceiling. GetChatTransform evicts the oldest items while a list holds this
    /// many, so after an append a list holds at most ten more items than Const.CHAT_NUM_MAX.
    /// </summary>
    private readonly int LIST_NUM_MAX = Const.CHAT_NUM_MAX + 10;
    
    /// <summary>
    /// Per-channel counters: the new-message count, the index of the first new item, the unread
    /// count and its top index, and the unread flag. GetChatStatus picks one by category, with 0
    /// meaning world.
    /// </summary>
    private ChatStatus m_world_cs = new ChatStatus();
    private ChatStatus m_alliance_cs = new ChatStatus();
    
    /// <summary>
    /// Alpha pulse on the new-message banner; view_init replaces this instance with the component
    /// found on new_msg_root.
    /// </summary>
    private TweenAlpha m_new_msg_tween = new TweenAlpha();
    
    /// <summary>
    /// Static, so every ChatView shares these lists, and view_init replaces both with empty ones.
    /// ChatTranform is a struct, so an entry is changed by copying it out, editing the copy and
    /// writing it back by index.
    /// </summary>
    private static List<ChatTranform> m_world_list;
    private static List<ChatTranform> m_alliance_list;
    
    private Vector3 m_chat_world_list_bottom_right_default_pos = Vector3.zero;
    private Vector3 m_chat_world_list_panel_default_pos = Vector3.zero;
    
    /// <summary>
    /// When true, arriving messages do not scroll the view to the bottom. The translate and
    /// player-icon handlers set it. Drags, tab switches, opening the window and the player's own
    /// messages clear it.
    /// </summary>
    private bool m_want_stop_in_chat = false;
    
    private bool m_is_pressing = false;

    /// <summary>
    /// Language setting, read from ConfigUtil in view_open.
    /// </summary>
    private int m_language_flag;

    /// <summary>
    /// Tick times of messages whose translated/raw display the user has toggled. SetChatItemValue
    /// compares membership here with m_chat.m_default_show. RecoverChatList, the tab handlers and
    /// view_close clear it.
    /// </summary>
    private Hashtable m_no_translate_table = new Hashtable();
    
    /// <summary>
    /// Tick times of foreign messages whose translate button has not been pressed yet.
    /// view_translate_btn sends the request for such a message and removes its key.
    /// </summary>
    private Hashtable m_wait_translate_table = new Hashtable();

    /// <summary>
    /// Tick times with a translation request in flight. Their translate button stays hidden until
    /// translated content in the user's language arrives or view_transport_failed clears the list.
    /// </summary>
    private List<long> m_waiting_translate_list = new List<long>();
    
    /// <summary>
    /// Translate setting, read in view_open; it reverses the meaning of an entry in
    /// m_no_translate_table.
    /// </summary>
    private bool m_translate_turn_on = false;

    /// <summary>
    /// Distance from the Main plugin's footer up to its header, computed once in view_init.
    /// </summary>
    private float fViewPortHeight;
    /// <summary>
    /// Default sizes of the world input label, its background and the footer background, captured
    /// in view_init. CaculateNewMsgTranPos uses the footer size as the baseline for measuring how
    /// far the input has grown.
    /// </summary>
    private Vector2 m_input_default_lbsize;
    private Vector2 m_input_default_bgsize;
    private Vector2 m_input_root_default_bgsize;
    private int m_input_fnt_height;
    /// <summary>
    /// Character limit of the world input; it is shown as the denominator of the character counter.
    /// </summary>
    private int m_input_limit_size;
    private UIInput m_input;
    private NativeEditBox m_edit_box;
    private TransContainer ui_camera_trans;
    private float m_input_text_height;
    private float m_input_text_last_rows;
    private string m_input_text;
    private float lastHeight;
    private float KeyBoardHeight;
    private float ViewPortKeyBoardHeight;
    /// <summary>
    /// Category of the channel on screen, with 0 meaning world. RecoverChatList and
    /// view_interval_update set it, and it is used wherever no category is passed in.
    /// </summary>
    private int m_cateory;
    /// <summary>
    /// Widgets around the world input, gathered once in view_init; view_open uses its character
    /// counter label.
    /// </summary>
    private ChatRelatedParam m_chat_param;
    
    /// <summary>
    /// Runs once per instance. It resolves named widgets, fills the button and tab groups, hooks
    /// the drag and input callbacks, sets up the item pools and records the default sizes of the
    /// world input. It must finish before view_open, which relies on the cameras lists, pools and
    /// m_chat_param it prepares.
    /// </summary>
    public override void view_init(Hashtable map)
    {
        base.view_init(map);
        m_play_tween = m_trans.GetComponent<UIPlayTween>();

        m_ui_container.Prepare(
                               "world_tab_btn",
                               "alliance_tab_btn",   
                              
                               "world_chat_scroll",
                               "alliance_chat_scroll",
                               
                               "world_status_root",
                               "new_msg_root",
                               "alliance_status_root",
                               
                               "world_list_root",                               
                               "not_join_alliance_status_root",
                               "join_alliance_status_root",
                               
                               "alliance_list_root",
                               
                               "send_root",
                               
                               "alliance_chat_scroll_camera",
                               "world_chat_scroll_camera",
                               
                               "world_input",
                               "alliance_input",
                               
                               "world_insert_label",
                               "alliance_insert_label",
                               
                               "alliance_send_status_root",
                               "world_send_status_root",
                               
                               "unread_root"
                               );

        m_chat_btn_group.InitGroup();
        m_chat_btn_group.AddButtonInGroup(m_ui_container["world_tab_btn"].transform);
        m_chat_btn_group.AddButtonInGroup(m_ui_container["alliance_tab_btn"].transform);

        m_chat_tab_group.AddTab(m_ui_container["alliance_status_root"].transform);
        m_chat_tab_group.AddTab(m_ui_container["world_status_root"].transform);

        m_send_tab_group.AddTab(m_ui_container["world_send_status_root"].transform);
        m_send_tab_group.AddTab(m_ui_container["alliance_send_status_root"].transform);
        m_send_tab_group.AddTab(m_ui_container["no_send_status_root"].transform);

        m_alliance_tab_group.AddTab(m_ui_container["not_join_alliance_status_root"].transform);
        m_alliance_tab_group.AddTab(m_ui_container["join_alliance_status_root"].transform);
        
        // Both scroll cameras report drags to CameraDragCallback and draw from the shared UI
        // camera.
        m_ui_container["world_chat_scroll_camera"].draggableCamera.onDrag = this.CameraDragCallback;
        m_ui_container["world_chat_scroll_camera"].sourceCamera = UICameraManeger.GetInstance().GetUICamera();
        m_ui_container["alliance_chat_scroll_camera"].draggableCamera.onDrag = this.CameraDragCallback;
        m_ui_container["alliance_chat_scroll_camera"].sourceCamera = UICameraManeger.GetInstance().GetUICamera();

        // The lists are static, so assigning them here also discards items left by any earlier
        // instance.
        m_world_list = new List<ChatTranform>();
        m_alliance_list = new List<ChatTranform>();
        SetSpecialScrollCamera();// 设置相机滚动
        
        // Each scroll collider is recentred on its camera, and its list root is raised by half the
        // collider height. The first item is placed with its top edge at the root's origin, so the
        // list starts at the top of the visible area; a collider 600 high, for example, puts the
        // root at y = 300.
        BoxCollider bc = m_ui_container["world_chat_scroll_camera"].transform.GetComponent<BoxCollider>();
        Vector3 collider_size = bc.size;
        bc.center = Vector3.zero;
        Vector3 p_root_pos = m_ui_container["world_list_root"].transform.localPosition;
        p_root_pos.y = collider_size.y / 2;
        m_ui_container["world_list_root"].transform.localPosition = p_root_pos;
        
        bc = m_ui_container["alliance_chat_scroll_camera"].transform.GetComponent<BoxCollider>();
        collider_size = bc.size;
        bc.center = Vector3.zero;
        p_root_pos = m_ui_container["alliance_list_root"].transform.localPosition;
        p_root_pos.y = collider_size.y / 2;
        m_ui_container["alliance_list_root"].transform.localPosition = p_root_pos;
        
        // The two templates under chat_example_item_root seed the pools, and view_open hides that
        // root so that only pooled copies show.
        m_self_obj_inst.Init(m_ui_container["chat_example_item_root"]["self_message_item_root"].transform, 0, 0, 1, false);
        m_other_obj_inst.Init(m_ui_container["chat_example_item_root"]["other_message_item_root"].transform, 0, 0, 1, false);
        
        m_new_msg_tween = m_ui_container["new_msg_root"].transform.GetComponent<TweenAlpha>();
        
        
        if (Util.IsIpad())
        {   
            C_UNREAD_NUM_MAX = 8;
        }

        // The alliance input callback only trims lines. The world input callback also calls
        // ChangeWindowByKeyBoardHeight, and only the world input has change, cancel and touch
        // handlers.
        m_ui_container["footer"]["alliance_input"].inputCallBack = AllianceChatInputCallBack;
        m_ui_container["footer"]["world_input"].inputCallBack = WorldChatInputCallBack;
        m_ui_container["footer"]["world_input"].touchCallBack = TouchCallback;

        m_ui_container["footer"]["world_input"].inputChange = WorldInputChange;
        m_ui_container["footer"]["world_input"].inputCancel = WorldInputCancel;

        var MainGame = WindowManager.GetPluginTrans("Main");

        var mainContainer = new TransContainer(MainGame);

        // Vertical gap between the Main plugin's header and footer anchors; a header at 500 and a
        // footer at -500, for example, give 1000.
        fViewPortHeight = mainContainer["header"].transform.localPosition.y - mainContainer["footer"].transform.localPosition.y;

        m_input = m_ui_container["footer"]["world_input"].input;
        m_edit_box = m_ui_container["footer"]["world_input"].nativeEdit;
        m_input_default_lbsize = m_ui_container["footer"]["world_input"]["world_insert_label"].lb_size;
        m_input_default_bgsize = m_ui_container["footer"]["world_input"]["name_under"].tex_size;
        m_input_root_default_bgsize = m_ui_container["footer"]["world_send_status_root"]["di2"].tex_size;
        m_input_fnt_height = m_ui_container["footer"]["world_input"].fnt_size;
        m_input_limit_size = m_ui_container["footer"]["world_input"].input.characterLimit;

        m_chat_param = new ChatRelatedParam();
        m_chat_param.m_char_count = m_ui_container["footer"]["world_input_root"]["world_num_lb"].transform.GetComponent<UILabel>();
        m_chat_param.m_input_bg = m_ui_container["footer"]["world_input"]["name_under"].transform.GetComponent<UISprite>();
        m_chat_param.m_input_parent_root = m_ui_container["footer"]["world_send_status_root"]["di2"]["bg"].transform.GetComponent<UISprite>();
        m_chat_param.m_input_panel = m_ui_container["footer"]["world_input"]["Panel"].panel;
        m_chat_param.m_input_bc = m_ui_container["footer"]["world_input"].boxcollider;
        m_chat_param.m_input_label = m_input.label;
        m_chat_param.m_input_root = m_ui_container["footer"]["world_send_status_root"]["world_input_root"].transform;
        m_chat_param.m_new_msg_root = m_ui_container["footer"]["new_msg_root"].transform;

        m_ui_container["footer"]["world_input"].input.defaultText = string.Empty;
        // On Android both input labels are kept single-line.
        if (Application.platform == RuntimePlatform.Android)
        {
            m_ui_container["footer"]["world_input"].input.label.multiLine = false;
            m_ui_container["footer"]["alliance_input"].input.label.multiLine = false;
        }
        // The counter starts as 0 out of the input's character limit, wrapped in green color
        // markup. view_open hides it while no saved draft exists.
        m_input_text = UiUtil.InsertColorForString((int)ESCCOLOR.GREEN, "0/" + m_input_limit_size);
        m_chat_param.m_char_count.text = m_input_text;
    }
    
    /// <summary>
    /// Builds the transform lists passed to HandleSpeicialCamera, recording each transform's
    /// current local x as m_parent_x_offset. It must run after the widgets are prepared and before
    /// RecoverChatList requests cameras.
    /// </summary>
    private void SetSpecialScrollCamera()//特殊相机的设置
    {
        m_world_camera_list = new List<ScrollInfo>();
        ScrollInfo info = new ScrollInfo();
        info.m_trans = m_ui_container["world_list_root"].transform;
        info.m_parent_x_offset = info.m_trans.localPosition.x;
        m_world_camera_list.Add(info);
        
        m_status_camera_list = new List<ScrollInfo>();
        info = new ScrollInfo();
        info.m_trans = m_ui_container["unread_root"].transform;
        info.m_parent_x_offset = info.m_trans.localPosition.x;
        m_status_camera_list.Add(info);
        info = new ScrollInfo();
        info.m_trans = m_ui_container["new_msg_root"].transform;
        info.m_parent_x_offset = info.m_trans.localPosition.x;
        m_status_camera_list.Add(info);
        
        m_alliance_camera_list = new List<ScrollInfo>();
        info = new ScrollInfo();
        info.m_trans = m_ui_container["alliance_list_root"].transform;
        info.m_parent_x_offset = info.m_trans.localPosition.x;
        m_alliance_camera_list.Add(info);
    }

    /// <summary>
    /// Runs when world input is cancelled; it fits the Chat plugin to the full screen height and
    /// width again.
    /// </summary>
    private void WorldInputCancel()
    {
        WindowManager.ReAdjustPluginTrans("Chat", Screen.height, Screen.width);
    }

    private void TouchCallback()
    {

        Debug.Log("TouchCallback");
    }

    /// <summary>
    /// Saves the world input text in the static m_last_input_text. view_open writes it back, so a
    /// draft survives closing the window.
    /// </summary>
    private void WorldInputChange()
    {
        m_last_input_text = m_input.value;
    }

    private IEnumerator InputChange()
    {

        yield break;
    }

    /// <summary>
    /// Shows the window and tweens it in, hides the item templates, reads the translate and
    /// language settings and rebuilds the list for map["category"]. The saved draft is put back
    /// into the world input, and the counter shows only when that draft is not empty.
    /// </summary>
    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);
        m_play_tween.Play(true);
        m_ui_container["chat_example_item_root"].active = false;

        m_want_stop_in_chat = false;
        m_translate_turn_on = ConfigUtil.GetBoolField(ConfigType.TRANSLATE);
        RecoverChatList(map);

        m_ui_container["world_input"].input.value = m_last_input_text;
        m_chat_param.m_char_count.alpha = string.IsNullOrEmpty(m_last_input_text) ? 0 : 1;

        m_language_flag = ConfigUtil.GetIntField(ConfigType.LANGUAGE);
        yield break;
    }
    
    /// <summary>
    /// Sets the collider height of the current channel's camera to the gap between the left_top and
    /// right_bottom markers (400 and -300 give 700), recentres the collider, then jumps to the
    /// newest item.
    /// </summary>
    private void FixCameraViewSize()
    {
        Transform t_tran = GetCameraTrans(m_cateory);
        BoxCollider bcol = t_tran.GetComponent<BoxCollider>();
        var size = bcol.size;
        float top, bottom;
        top = m_ui_container["chat_tab_root"]["left_top"].transform.localPosition.y;
        bottom = m_ui_container["chat_tab_root"]["right_bottom"].transform.localPosition.y;
        size.y = top - bottom;
        bcol.size = size;
        bcol.center = Vector3.zero;
        MoveCamera(m_cateory, true);
    }

    void Update()
    {

    }
    private void ChangeWindowByKeyBoardHeight(int keyboard_height = -1, int offset_up = 0)
    {

    }

    /// <summary>
    /// Rebuilds one channel completely. It resets the channel's ChatStatus, applies updated chats
    /// from map["change_list"] and returns every pooled item and the window's scroll camera. It
    /// then takes a special camera, binds each stored chat to a new pooled transform, fills and
    /// stacks the items and jumps to the newest one. map["category"] must hold a boxed int; 0
    /// selects world and any other value selects alliance.
    /// </summary>
    private void RecoverChatList(Hashtable map)
    {
        int cateory = (int)map["category"];
        m_cateory = cateory;
        ChatStatus cs = GetChatStatus(cateory);
        cs.Init();
        
        // update_chat_list matches by tick time against the list of m_cateory, which is set just
        // above, so the changes land in this channel.
        if (map.ContainsKey("change_list"))
        {
            List<Chat> change_list = (List<Chat>)map["change_list"];
            update_chat_list(change_list);
        }
        
        // Both pools are emptied because RecoverChatTransform below takes a new transform for
        // every entry in the list.
        m_self_obj_inst.ReturnAllItem();
        m_other_obj_inst.ReturnAllItem();
        UICameraManeger.GetInstance().ReturnWindowScrollCamera(m_trans);
        
        if (cateory == 0)
        {            
            m_chat_btn_group.ClickOnObject(m_ui_container["world_tab_btn"].transform);
            m_chat_tab_group.SetTab(m_ui_container["world_status_root"].transform);
            m_send_tab_group.SetTab(m_ui_container["world_send_status_root"].transform);
            
            // Switching the special camera's UICamera off and on makes Unity run its OnDisable and
            // OnEnable handlers.
            m_world_camera = UICameraManeger.GetInstance().HandleSpeicialCamera(m_ui_container["world_chat_scroll_camera"].transform, m_world_camera_list);
            if (m_world_camera.m_use_tran != null)
            {
                m_world_camera.m_use_tran.GetComponent<UICamera>().enabled = false;
                m_world_camera.m_use_tran.GetComponent<UICamera>().enabled = true;
            }         
            UIDraggableCamera dc = m_ui_container["world_chat_scroll_camera"].draggableCamera;
            
            RecoverChatTransform(m_world_list, m_ui_container["world_list_root"].transform);
            
            // If any message had its translation toggled, the items are refilled without being
            // moved. Otherwise each item is stacked 10 units under the previous one. The toggles
            // are cleared in both cases.
            bool model_turn_on = m_no_translate_table.Keys.Count > 0;
            m_no_translate_table.Clear();

            if (model_turn_on)
            {
                Bounds bounds = new Bounds();
                for (int i = 0, max = m_world_list.Count; i < max; i++)
                {
                    m_world_list[i].m_tran.GetComponent<UIDragCamera>().draggableCamera = dc;
                    bounds = SetChatItemValue(m_world_list[i]);
                }
            }
            else
            {
                Bounds bounds = new Bounds();
                for (int i = 0, max = m_world_list.Count; i < max; i++)
                {
                    m_world_list[i].m_tran.GetComponent<UIDragCamera>().draggableCamera = dc;
                    bounds = SetChatItemValue(m_world_list[i]);
                    if (i >= 1)
                    {
                        UiUtil.SetWidgetUpDown(m_world_list[i - 1].m_tran, m_world_list[i].m_tran, 10, true);
                    }
                    else
                    {
                        // Places the first item so the top of its bounds lands at y = 0. With a
                        // bounds centre of -20 and a height of 100, y = -50 + 20 = -30, and the
                        // top lands at -30 - 20 + 50 = 0.
                        m_world_list[i].m_tran.localPosition = new Vector3(0, -bounds.size.y / 2 - bounds.center.y, 0);
                    }
                }
            }
            
            if (m_world_list.Count > 0)
            {
                // Jumps immediately so the newest message sits at the bottom of the view.
                AdjustCamera(cateory, m_world_list.Count - 1, true);
            }
        }
        else
        {
            m_chat_btn_group.ClickOnObject(m_ui_container["alliance_tab_btn"].transform);
            m_chat_tab_group.SetTab(m_ui_container["alliance_status_root"].transform);
            
            // Without an alliance, only the not-joined panel and the no-send footer show, and no
            // items or camera are set up.
            if (AllianceModel.HasJoin())
            {
                m_alliance_tab_group.SetTab(m_ui_container["join_alliance_status_root"].transform);
                m_send_tab_group.SetTab(m_ui_container["world_send_status_root"].transform);

                m_alliance_camera = UICameraManeger.GetInstance().HandleSpeicialCamera(m_ui_container["alliance_chat_scroll_camera"].transform, m_alliance_camera_list);
                if (m_alliance_camera.m_use_tran != null)
                {
                    m_alliance_camera.m_use_tran.GetComponent<UICamera>().enabled = false;
                    m_alliance_camera.m_use_tran.GetComponent<UICamera>().enabled = true;
                }
                
                UIDraggableCamera dc = m_ui_container["alliance_chat_scroll_camera"].draggableCamera;

                RecoverChatTransform(m_alliance_list, m_ui_container["alliance_list_root"].transform);

                bool model_turn_on = m_no_translate_table.Keys.Count > 0;
                m_no_translate_table.Clear();
                if (model_turn_on)
                {
                    Bounds bounds = new Bounds();
                    for (int i = 0, max = m_alliance_list.Count; i < max; i++)
                    {
                        ChatTranform ct = m_alliance_list[i];
                        ct.m_tran.GetComponent<UIDragCamera>().draggableCamera = dc;
                        bounds = SetChatItemValue(m_alliance_list[i]);
                    }
                }
                else
                {
                    Bounds bounds = new Bounds();
                    for (int i = 0, max = m_alliance_list.Count; i < max; i++)
                    {
                        ChatTranform ct = m_alliance_list[i];
                        ct.m_tran.GetComponent<UIDragCamera>().draggableCamera = dc;
                        bounds = SetChatItemValue(m_alliance_list[i]);
                        if (i >= 1)
                        {
                            ChatTranform pre_ct = m_alliance_list[i - 1];
                            UiUtil.SetWidgetUpDown(pre_ct.m_tran, m_alliance_list[i].m_tran, 10, true);
                        }
                        else
                        {
                            m_alliance_list[i].m_tran.localPosition = new Vector3(0, -bounds.size.y / 2 - bounds.center.y, 0);
                        }
                    }
                }

                if (m_alliance_list.Count > 0)
                {
                    AdjustCamera(cateory, m_alliance_list.Count - 1, true);
                }
            }
            else
            {
                m_send_tab_group.SetTab(m_ui_container["no_send_status_root"].transform);
                m_alliance_tab_group.SetTab(m_ui_container["not_join_alliance_status_root"].transform);
            }
        }

        // Banners always start hidden after a rebuild. The status camera is then taken, and the
        // banner's footer position is stored in the static m_original_new_msg_pos, the baseline
        // CaculateNewMsgTranPos works from.
        m_ui_container["new_msg_root"].active = false;
        m_ui_container["unread_root"].active = false;

        m_status_camera = UICameraManeger.GetInstance().HandleSpeicialCamera(m_ui_container["status_camera"].transform, m_status_camera_list);
        m_original_new_msg_pos = m_ui_container["footer"]["new_msg_root"].transform.localPosition;

        // For alliance members, a Chat action_interval_update broadcast follows every rebuild,
        // whichever channel was opened.
        if (AllianceModel.HasJoin())
        {
            MsgManager.Broadcast(MsgHelper.Action("Chat", "action_interval_update"), null);
        }
    }

    /// <summary>
    /// Color markup that SetChatItemValue wraps around every message text; COLOR_SUFFIX closes it.
    /// </summary>
    private static readonly string LABEL_COLOR = "[EEF6FF]";
    private static readonly string COLOR_SUFFIX = "[-]";

    /// <summary>
    /// Icon size applied to every non-broadcast player icon; broadcast icons keep their native size
    /// through MakePixelPerfect.
    /// </summary>
    private static readonly Vector2 PLAYER_ICON_SIZE = new Vector2(86f, 86f);

    /// <summary>
    /// Runs on every drag of either scroll camera. Once the first new message comes into view, its
    /// banner is hidden and the new-message count drops to 0. The unread banner is hidden the same
    /// way. Any pause of scrolling to the bottom is lifted.
    /// </summary>
    private void CameraDragCallback()
    {
        ChatStatus cs = GetChatStatus(m_cateory);
        if (m_ui_container["new_msg_root"].active)
        {
            if (IsCameraInView(m_cateory, cs.m_new_msg_top_index))
            {
                m_ui_container["new_msg_root"].active = false;
                cs.m_new_msg_num = 0;
            }
        }
        if (m_ui_container["unread_root"].active)
        {
            if (IsCameraInView(m_cateory, cs.m_unread_top_index))
            {
                m_ui_container["unread_root"].active = false;
            }
        }
        m_want_stop_in_chat = false;        
    }
    
    /// <summary>
    /// 0 selects world and any other category selects alliance; GetChatTransList, GetCameraTrans
    /// and GetPanelOffset use the same rule.
    /// </summary>
    private ChatStatus GetChatStatus(int cateory)
    {
        return (cateory == 0 ? m_world_cs : m_alliance_cs);
    }
    
    /// <summary>
    /// Turns colon-separated title ids into comma-separated names, so "3:7" gives the name of title
    /// 3, a comma, and the name of title 7. An id with no entry adds an empty name but keeps its
    /// comma. Split always returns at least one element, so Remove always has a trailing comma to
    /// drop.
    /// </summary>
    private string StringToTitleContent(string title_str)
    {
        string out_str = string.Empty;
        string[] arr = title_str.Split(':');
        foreach (string title_id_str in arr)
        {
            int title_id;
            int.TryParse(title_id_str, out title_id);
            DocmBaseData.TitleDesc tt = new DocmBaseData.TitleDesc();
            string n_desc = string.Empty;
            if (DocmData.TryGetTitleDescById(title_id, ref tt))
            {
                n_desc = tt.name;
            }
            string f_desc = n_desc + ",";
            out_str += f_desc;
        }
        out_str = out_str.Remove(out_str.Length - 1);
        return out_str;
    }

    /// <summary>
    /// Returns the name for a language id, or an empty string when DocmData has no entry for it.
    /// </summary>
    public string GetLanguageName(int id)
    {
        var result = string.Empty;
        DocmBaseData.Lang lang = new DocmBaseData.Lang();
        if (DocmData.TryLangById(id, ref lang))
        {
            result = lang.name;
        }
        return result;
    }

    /// <summary>
    /// Fills one item from its chat and returns the bounds of other_root, which callers use to
    /// place the first item. It picks translated or raw text, the title, VIP and name rows, the
    /// icon and the time, and packs the chat's ids into the transform name. It then sizes the
    /// item's collider and background mask to the measured bounds. It must run after the item is
    /// parented and before it is stacked, because stacking uses the size set here.
    /// </summary>
    private Bounds SetChatItemValue(ChatTranform ct)
    {
        UITransform ut = m_ui_container[ct.m_tran];
        string msg_desc = string.Empty;

        // Own messages always show the raw text and no translate row.
        if (ct.m_chat.m_is_self)
        {
            msg_desc = LABEL_COLOR + ct.m_chat.m_content + COLOR_SUFFIX;
            ut["translate_root"].active = false;
        }
        else
        {
            ut["translate_root"].active = true;
            // With no translation, or with a message already in the user's language, the raw text
            // shows and the translate row stays hidden.
            if (string.IsNullOrEmpty(ct.m_chat.m_translate_content) || ct.m_chat.m_raw_language == UserData.GetLanguageId())
            {
                msg_desc = LABEL_COLOR + ct.m_chat.m_content + COLOR_SUFFIX;
                ut["translate_root"].active = false;
            }
            else if (ct.m_chat.m_trans_language == UserData.GetLanguageId())
            {
                // A translation into the user's language exists: the button shows, any loading
                // animation is removed and the message leaves the pending list.
                UiUtil.CleanWeakLoad(ut["translate_root"].transform);
                ut["translate_root"]["translate_btn"].active = true;
                if (m_waiting_translate_list.Contains(ct.m_chat.m_tick_time))
                {
                    m_waiting_translate_list.Remove(ct.m_chat.m_tick_time);
                }

                // Whether the translation or the raw text shows depends on whether the user
                // toggled this message, compared with m_default_show, and the translate setting
                // reverses that comparison. With the setting on and m_default_show true, an
                // untoggled message (false != true) shows the translation and a toggled one the
                // raw text. With the setting off, an untoggled message shows the translation only
                // when m_default_show is false.
                if (m_translate_turn_on)
                {
                    if (m_no_translate_table.ContainsKey(ct.m_chat.m_tick_time) != ct.m_chat.m_default_show)
                    {
                        msg_desc = LABEL_COLOR + ct.m_chat.m_translate_content + COLOR_SUFFIX;
                        // When the translation shows, the caption is the CHAT_TRANSLATE text with
                        // the source language name. The raw branch uses
                        // CHAT_TRANSLATE_BACK_TO_RAW.
                        ut["translate_root"]["translate_desc"].text = DocmData.GetEscLabel(ESCID.CHAT_TRANSLATE, GetLanguageName(ct.m_chat.m_raw_language));
                    }
                    else
                    {
                        msg_desc = LABEL_COLOR + ct.m_chat.m_content + COLOR_SUFFIX;
                        ut["translate_root"]["translate_desc"].text = DocmData.GetLabel(LABELID.CHAT_TRANSLATE_BACK_TO_RAW);
                    }
                }
                else
                {
                    if (m_no_translate_table.ContainsKey(ct.m_chat.m_tick_time) == ct.m_chat.m_default_show)
                    {
                        msg_desc = LABEL_COLOR + ct.m_chat.m_translate_content + COLOR_SUFFIX;
                        ut["translate_root"]["translate_desc"].text = DocmData.GetEscLabel(ESCID.CHAT_TRANSLATE, GetLanguageName(ct.m_chat.m_raw_language));
                    }
                    else
                    {
                        msg_desc = LABEL_COLOR + ct.m_chat.m_content + COLOR_SUFFIX;
                        ut["translate_root"]["translate_desc"].text = DocmData.GetLabel(LABELID.CHAT_TRANSLATE_BACK_TO_RAW);
                    }
                }
            }
            else
            {
                // The translated content is not in this language yet. If no request is in flight,
                // the button shows and the tick time is queued in m_wait_translate_table, so a
                // press sends a request. While a request is in flight the button stays hidden.
                if (!m_waiting_translate_list.Contains(ct.m_chat.m_tick_time))
                {
                    UiUtil.CleanWeakLoad(ut["translate_root"].transform);
                    ut["translate_root"]["translate_btn"].active = true;
                    if (!m_wait_translate_table.ContainsKey(ct.m_chat.m_tick_time))
                    {
                        m_wait_translate_table.Add(ct.m_chat.m_tick_time, string.Empty);
                    }
                }
                else
                {
                    ut["translate_root"]["translate_btn"].active = false;
                }
                ut["translate_root"]["translate_desc"].text = DocmData.GetLabel(LABELID.CHAT_TRANSLATE_BACK_TO_RAW);
                msg_desc = LABEL_COLOR + ct.m_chat.m_content + COLOR_SUFFIX;
            }
        }

        // msg_desc is written both to the item's own msg_desc and to the chat panel chosen below.
        ut["msg_desc"].text = msg_desc;

        // ChatItemContainer keeps the Chat on the transform, so items with user id 0 can later
        // broadcast their click action. The component is added on first use because pooled items
        // are reused.
        ChatItemContainer ic = ct.m_tran.GetComponent<ChatItemContainer>();
        if (ic == null)
        {
            ic = ct.m_tran.gameObject.AddComponent<ChatItemContainer>();
        }
        ic.m_chat = ct.m_chat;

        // With titles, other_root is moved down 24 units at the end, after measuring, to leave
        // room for the title row.
        bool has_title = ManorModel.GetUserOwnTitle(ct.m_chat.m_user_id).Count > 0;

        if (has_title)
        {
            List<Title> title_list = ManorModel.GetUserOwnTitle(ct.m_chat.m_user_id);
            ut["has_title_status"].SetTab();
            UiUtil.SetTitle(ut["has_title_status"].transform, title_list, ic.m_chat.m_is_self);
        }
        else
        {
            ut["no_title_status"].SetTab();
        }
        
        UITransform point_tran;
        if (ct.m_chat.m_is_vip_active)
        {
            point_tran = ut["vip_status_root"];
            UiUtil.SetVipLevelIcon(ut["vip_icon"].transform, ct.m_chat.m_vip_level, true, true);
        }
        else
        {
            point_tran = ut["normal_status_root"];
        }
        
        point_tran.SetTab();
        point_tran["name_desc"].text = GetNameDesc(ct.m_chat);
        point_tran["name_desc"].labelStyle = LabelStyle.Brown24B;
        // Elapsed time since the message, in TimerManager.GameTime units, passed to the formatter
        // as an int.
        ut["time_desc"].text = Util.TimeToFormatString((int)(TimerManager.GameTime() - ct.m_chat.m_time));
        
        if (ct.m_chat.m_is_broadcast)
        {
            ut["player_icon"].icon = DataUtil.GetIconName(ICON_TYPE.NPC_CHAT, ct.m_chat.m_player_icon_id);
            ut["player_icon"].MakePixelPerfect(); 
        }
        else
        {
            // World messages from another kingdom use a fixed icon id instead of the sender's
            // icon.
            if (ct.m_chat.m_kingdom_id != UserData.GetKindomId() && ct.m_chat.m_type == (int)CHAT_TYPE.CHAT_WORLD)
               ut["player_icon"].icon = DataUtil.GetIconName(ICON_TYPE.PLAYER, 1000);
            else
                ut["player_icon"].icon = DataUtil.GetIconName( ICON_TYPE.PLAYER, ct.m_chat.m_player_icon_id);
            ut["player_icon"].tex_size = PLAYER_ICON_SIZE;
        }
        
        UITransform tp;
        // Each branch packs fields into the transform name with AddParam. view_player_icon and the
        // report, share and alliance item handlers read them back by position through
        // Util.GetParamList, so reordering the fields here breaks those handlers. World and
        // alliance items: user id, name, alliance id, newhand status, tick time, icon id. Report
        // items: user id, name, report id, alliance id, newhand status, icon id, tick time. Share
        // items: assistance type, user id, name.
        if (ct.m_chat.m_type == (int)CHAT_TYPE.CHAT_WORLD)
        {
            ct.m_tran.name = ct.m_chat.m_user_id.AddParam() +
                             ct.m_chat.m_user_name.AddParam() +
                             ct.m_chat.m_user_al_id.AddParam() +
                             ct.m_chat.m_newhand_alliance_status.AddParam() +
                             ct.m_chat.m_tick_time.AddParam()+
                             ct.m_chat.m_player_icon_id.AddParam()+
                             "world_chat_message_item";
            tp = ut["player_chat"];
        }
        else if (ct.m_chat.m_is_share_report)
        {
            ct.m_tran.name = ct.m_chat.m_user_id.AddParam() +
                             ct.m_chat.m_user_name.AddParam() +
                             ct.m_chat.m_report_id.AddParam() +
                             ct.m_chat.m_user_al_id.AddParam() +
                             ct.m_chat.m_newhand_alliance_status.AddParam() +
        	                 ct.m_chat.m_player_icon_id.AddParam()+
                             ct.m_chat.m_tick_time.AddParam() +
                             "report_chat_message_item";
            
            tp = ut["otehr_chat"];
            // Report and share items show a fixed icon in other_icon, limited to a size of 42.
            tp["other_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 56);
            tp["other_icon"].limit_tex_size = 42;
        }
        else if (ct.m_chat.m_share_assistance_type != (int)SHARE_ASSISTANCE_TYPE.CLOSED)
        {
            ct.m_tran.name = ct.m_chat.m_share_assistance_type.AddParam() + ct.m_chat.m_user_id.AddParam() + ct.m_chat.m_user_name.AddParam()+"share_chat_message_item";
            
            tp = ut["otehr_chat"];
            tp["other_icon"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 56);
            tp["other_icon"].limit_tex_size = 42;
        }
        else
        {
            ct.m_tran.name = ct.m_chat.m_user_id.AddParam() +
                             ct.m_chat.m_user_name.AddParam() +
                             ct.m_chat.m_user_al_id.AddParam() +
                             ct.m_chat.m_newhand_alliance_status.AddParam() +
                             ct.m_chat.m_tick_time.AddParam() +
                             ct.m_chat.m_player_icon_id.AddParam() + 
                             "alliance_chat_message_item";
            tp = ut["player_chat"];
        }
        
        tp.SetTab();
        tp["msg_desc"].text = msg_desc;
        
        // mask and player_icon are switched off while other_root is measured and back on
        // afterwards. The mask is then sized from these bounds, made 23 taller and centred 5 below
        // them.
        ut["mask"].active = false;
        ut["player_icon"].active = false;
        
        // For messages from others with a visible translate row, that row is placed under the chat
        // panel before measuring, so the bounds include it.
        bool translate_show = ut["translate_root"].active;
        if(!ct.m_chat.m_is_self){
            if (translate_show)
            {
                UiUtil.SetWidgetUpDown(tp.transform, ut["translate_root"].transform, 10, true);
            }
        }
        
        
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(ut["other_root"].transform);
        
        ut["mask"].active = true;
        ut["player_icon"].active = true;
        
        // The item's collider matches the content, so the whole message area takes touches and
        // drags.
        BoxCollider bc = ct.m_tran.GetComponent<BoxCollider>();
        bc.center = bounds.center;
        bc.size = bounds.size;
        ut["mask"].tex_size = new Vector2(ut["mask"].tex_size.x, bounds.size.y + 23);
        
        Vector3 mask_pos = ut["mask"].transform.localPosition;
        mask_pos.y = bounds.center.y - 5;
        ut["mask"].transform.localPosition = mask_pos;

        if (has_title)
        {
            ut["other_root"].transform.localPosition = new Vector3(0, -24, 0);
        }
        else
        {
            ut["other_root"].transform.localPosition = Vector3.zero;
        }
        
        return bounds;
    }

    /// <summary>
    /// Builds the name line. In the world channel, the player's own whispers wrap the target in the
    /// COMMON_TO text and own plain messages show the WORLD_CHAT label. Others' whispers wrap the
    /// sender in COMMON_D_FROM, and a nickname becomes a prefix such as "(ABC) Name". Non-broadcast
    /// world names then pass through GetFullUserName with the sender's kingdom. Alliance channel
    /// names use no nickname and no kingdom.
    /// </summary>
    private string GetNameDesc(Chat chat)
    {
        string name = string.Empty;
        if (chat.m_type == (int)CHAT_TYPE.CHAT_WORLD)
        {
            bool has_nick;
            if (chat.m_is_self)
            {
                has_nick = !string.IsNullOrEmpty(chat.m_tatget_nick_name);
                if (chat.m_is_wispher)
                {
                    if (!has_nick)
                    {
                        name = chat.m_wispher_name;
                    }
                    else
                    {
                        name = "(" + chat.m_tatget_nick_name + ") " + chat.m_wispher_name;
                    }
                    name = DocmData.GetEscLabel(ESCID.COMMON_TO, name);
                }
                else
                {
                    name = DocmData.GetLabel(LABELID.WORLD_CHAT);
                }
            }
            else
            {
                has_nick = !string.IsNullOrEmpty(chat.m_al_nick_name);
                if (chat.m_is_wispher)
                {
                    if (!has_nick)
                    {
                        name = chat.m_user_name;
                    }
                    else
                    {
                        name = "(" + chat.m_al_nick_name + ") " + chat.m_user_name;
                    }
                    name = DocmData.GetEscLabel(ESCID.COMMON_D_FROM, name);
                }
                else
                {
                    if (!has_nick)
                    {
                        name = chat.m_user_name;
                    }
                    else
                    {
                        name = "(" + chat.m_al_nick_name + ") " + chat.m_user_name;
                    }
                }
            }
            
            if (!chat.m_is_broadcast)
            {
                name = DataUtil.GetFullUserName(name, chat.m_kingdom_id, string.Empty, false);
            }
        }
        else
        {
            if (chat.m_is_self)
            {
                if (chat.m_is_wispher)
                {
                    name = DocmData.GetEscLabel(ESCID.COMMON_TO, chat.m_wispher_name);
                }
                else
                {
                    name = DocmData.GetLabel(LABELID.WORLD_CHAT);
                }
            }
            else
            {
                if (chat.m_is_wispher)
                {
                    name = DocmData.GetEscLabel(ESCID.COMMON_D_FROM, chat.m_user_name);
                }
                else
                {
                    name = chat.m_user_name;
                }
            }
        }
        
        return name;
    }

    /// <summary>
    /// Runs after leaving an alliance: it empties the alliance list, resets that camera's position
    /// and broadcasts Chat action_close.
    /// </summary>
    private void view_alliance_leave_update(Hashtable map)
    {
        m_alliance_list.Clear();
        m_ui_container["alliance_chat_scroll_camera"].transform.localPosition = Vector3.zero;
        MsgManager.Broadcast(MsgHelper.Action("Chat", "action_close"), null);
    }

    /// <summary>
    /// Periodic push of new chats. map must carry category (int), is_self (bool) and chat_list. The
    /// player's own messages lift the pause on scrolling. For the alliance channel without
    /// membership, a full RecoverChatList shows the not-joined state; otherwise the batch is
    /// appended.
    /// </summary>
    public void view_interval_update(Hashtable map)
    {
        int cateory = (int)map["category"];
        bool is_self = (bool)map["is_self"];
        m_cateory = cateory;
        List<Chat> chat_list = (List<Chat>)map["chat_list"];

        if (is_self)
        {
            m_want_stop_in_chat = false;
        }

        if (cateory == (int)CHAT_TYPE.CHAT_ALLIANCE && !AllianceModel.HasJoin())
        {
            RecoverChatList(map);
        }
        else
        {
            SetChatInfo(cateory, is_self, chat_list);
        }
    }

    /// <summary>
    /// Appends a batch. It first decides whether to follow the bottom and updates the banners; both
    /// steps read the list count before the new items are added. It then creates, fills and stacks
    /// each item. When following, the camera moves to the newest item. Otherwise, once the list has
    /// reached the item ceiling, the drag camera is constrained again to the changed bounds.
    /// </summary>
    private void SetChatInfo(int category, bool is_self, List<Chat> chat_list)
    {
        if (chat_list.Count > 0)
        {
            bool status = CheckNewMsgStatus(category, is_self, chat_list.Count);
            CheckUnreadMsgStatus(category, chat_list.Count);
            Bounds bounds = new Bounds();
            int layer_num;
            UIDraggableCamera dc = new UIDraggableCamera();
            if (category == 0)
            {
                layer_num = m_ui_container["world_chat_scroll"].gameObject.layer;
                dc = m_ui_container["world_chat_scroll_camera"].draggableCamera;
            }
            else
            {
                layer_num = m_ui_container["alliance_chat_scroll"].gameObject.layer;
                dc = m_ui_container["alliance_chat_scroll_camera"].draggableCamera;
            }

            List<ChatTranform> chat_tran_list = GetChatTransList(category);

            for (int i = 0, max = chat_list.Count; i < max; i++)
            {
                ChatTranform ct = GetChatTransform(chat_list[i], category);
                Util.SetLayer(ct.m_tran.gameObject, layer_num);
                ct.m_tran.GetComponent<UIDragCamera>().draggableCamera = dc;
                bounds = SetChatItemValue(ct);
                // chat_tran_list already contains ct, so the previous item is at Count - 2; when
                // ct is the only item, it is placed at the top.
                if(chat_tran_list.Count > 1)
                {
                    UiUtil.SetWidgetUpDown(chat_tran_list[chat_tran_list.Count - 2].m_tran, ct.m_tran, 10, true);
                }
                else
                {
                    ct.m_tran.localPosition = new Vector3(0, -bounds.size.y / 2 - bounds.center.y, 0);
                }
            }
            
            if(status)
            {
                // CheckUnreadMsgStatus has already cleared m_unread_msg_flag, so this passes false
                // and the camera moves with a spring.
                MoveCamera(category, GetChatStatus(category).m_unread_msg_flag);
            }
            else
            {
                if (chat_tran_list.Count >= LIST_NUM_MAX)
                {
                    dc.StartCoroutine(Constrain(dc));
                }
            }
        }
    }

    /// <summary>
    /// Refills and restacks every item of one channel in place after translation state changes.
    /// With adjust_camera it moves to the newest item, jumping only while the unread flag is set.
    /// Otherwise it constrains the drag camera again so it stays inside the changed content.
    /// </summary>
    private void ResetAllChatItem(int category, bool adjust_camera = false)
    {
        Bounds bounds = new Bounds();
        int layer_num;
        UIDraggableCamera dc = new UIDraggableCamera();
        if (category == 0)
        {
            layer_num = m_ui_container["world_chat_scroll"].gameObject.layer;
            dc = m_ui_container["world_chat_scroll_camera"].draggableCamera;

            for (int i = 0, max = m_world_list.Count; i < max; i++)
            {
                ChatTranform ct = m_world_list[i];
                ct.m_tran.GetComponent<UIDragCamera>().draggableCamera = dc;
                bounds = SetChatItemValue(m_world_list[i]);
                if (i >= 1)
                {
                    ChatTranform pre_ct = m_world_list[i - 1];
                    UiUtil.SetWidgetUpDown(pre_ct.m_tran, m_world_list[i].m_tran, 10, true);
                }
                else
                {
                    ChatTranform c_ct = m_world_list[i];
                    c_ct.m_tran.localPosition = new Vector3(0, -bounds.size.y / 2 - bounds.center.y, 0);
                }
            }
        }
        else
        {
            layer_num = m_ui_container["alliance_chat_scroll"].gameObject.layer;
            dc = m_ui_container["alliance_chat_scroll_camera"].draggableCamera;

            for (int i = 0, max = m_alliance_list.Count; i < max; i++)
            {
                ChatTranform ct = m_alliance_list[i];
                ct.m_tran.GetComponent<UIDragCamera>().draggableCamera = dc;
                bounds = SetChatItemValue(m_alliance_list[i]);
                if (i >= 1)
                {
                    ChatTranform pre_ct = m_alliance_list[i - 1];
                    UiUtil.SetWidgetUpDown(pre_ct.m_tran, m_alliance_list[i].m_tran, 10, true);
                }
                else
                {
                    m_alliance_list[i].m_tran.localPosition = new Vector3(0, -bounds.size.y / 2 - bounds.center.y, 0);
                }
            }
        }

        if (adjust_camera)
        {
            MoveCamera(category, GetChatStatus(category).m_unread_msg_flag);
        }
        else
        {
            dc.StartCoroutine(Constrain(dc));
        }
    }

    /// <summary>
    /// Constrains the camera of the channel on screen again, passing immediate through to
    /// ConstrainToBounds.
    /// </summary>
    private void AutoCalcConstrain(bool immediate = false)
    {
        UIDraggableCamera dc = this.GetDraggableCamera();
        dc.StartCoroutine(Constrain(dc, immediate));
    }
    
    private UIDraggableCamera GetDraggableCamera()
    {
        UIDraggableCamera dc;

        if (m_cateory == 0)
        {
            dc = m_ui_container["world_chat_scroll_camera"].draggableCamera;
        }
        else
        {
            dc = m_ui_container["alliance_chat_scroll_camera"].draggableCamera;
        }
        return dc;
    }

    /// <summary>
    /// Waits for two end-of-frame points so widgets moved this frame have settled; only then are
    /// the camera bounds recomputed and the camera pulled back inside them.
    /// </summary>
    private IEnumerator Constrain(UIDraggableCamera ui_dc, bool immediate = false)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        ui_dc.CalculateBounds();
        ui_dc.ConstrainToBounds(immediate);
    }

    /// <summary>
    /// Returns true when the view should follow the newest messages, and then hides the banner.
    /// That happens when scrolling is not paused and the newest item is visible, the list is empty,
    /// the batch is the player's own, or the keyboard is up. Otherwise it adds the batch to the
    /// new-message count, capped at Const.CHAT_NUM_MAX, shows or updates the banner and pulses it.
    /// </summary>
    private bool CheckNewMsgStatus(int cateory, bool is_self, int new_msg_num)
    {
        bool out_result;
        
        if (!m_want_stop_in_chat)
        {
            if (IsCameraInView(cateory) || FirstOpen(cateory) || is_self || hasKeyBoardShow())
            {
                out_result = true;
                m_ui_container["new_msg_root"].active = false;
                return out_result;
            }
        }
        out_result = false;
        ChatStatus cs = GetChatStatus(cateory);

        cs.m_new_msg_num += new_msg_num;
        if (cs.m_new_msg_num > Const.CHAT_NUM_MAX)
        {
            cs.m_new_msg_num = Const.CHAT_NUM_MAX;
        }

        if (!m_ui_container["new_msg_root"].active)
        {
            // This runs before the batch is appended, so Count is the index the first new item
            // will take; 30 items on screen make it 30. GetChatTransform lowers it when old items
            // are evicted.
            List<ChatTranform> chat_tran_list = GetChatTransList(cateory);
            cs.m_new_msg_top_index = chat_tran_list.Count;
            cs.m_new_msg_top_index = Mathf.Max(0, cs.m_new_msg_top_index);

            // The banner is placed above the world send bar, then raised by however much the input
            // has grown.
            UiUtil.SetWidgetUpDown(m_ui_container["new_msg_root"].transform, m_ui_container["footer"]["world_send_status_root"].transform, 10, false);

            m_ui_container["new_msg_root"].active = true;
            m_ui_container["new_msg_root"].transform.localPosition = CaculateNewMsgTranPos();
            m_ui_container["new_msg_root"]["time_desc"].text = cs.m_new_msg_num.ToString();
        }
        else
        {
            m_ui_container["new_msg_root"]["time_desc"].text = cs.m_new_msg_num.ToString();
        }
        
        m_new_msg_tween.ResetToBeginning();
        m_new_msg_tween.PlayForward();
        // Stops the pulse after 0.9 s and leaves the banner fully opaque.
        StartCoroutine(DelayCancelChatAlpha(0.9f));        
        return out_result;
    }

    /// <summary>
    /// Static, so instances share it; RecoverChatList sets it.
    /// </summary>
    private static Vector3 m_original_new_msg_pos = Vector3.zero;

    /// <summary>
    /// Starts from the banner's stored footer position and raises it by how far the active send bar
    /// background exceeds its default height; a default of 80 and a current 120 lift it by 40. With
    /// neither bar active the offset is 0.
    /// </summary>
    private Vector3 CaculateNewMsgTranPos()
    {
        Vector3 result = m_original_new_msg_pos;
        Vector2 new_input_bgsize = Vector2.zero;
        float offset = m_input_root_default_bgsize.y;
        if (m_ui_container["footer"]["world_send_status_root"].active)
        {
            new_input_bgsize = m_ui_container["footer"]["world_send_status_root"]["di2"].tex_size;
            offset = new_input_bgsize.y;
        }
        else if (m_ui_container["footer"]["alliance_send_status_root"].active)
        {
            offset = m_ui_container["footer"]["alliance_send_status_root"]["di2"].tex_size.y;
        }

        float final_offset = offset - m_input_root_default_bgsize.y;

        result += new Vector3(0, final_offset, 0);

        return result;
    }
    
    /// <summary>
    /// Acts only on the first batch after the flag was set, because the flag is always cleared at
    /// the end. A batch of at least C_UNREAD_NUM_MAX messages, with no keyboard showing, shows the
    /// unread banner with the count capped at Const.CHAT_NUM_MAX. It also records the list count
    /// before the batch is appended, which is the index of the first unread message.
    /// </summary>
    private void CheckUnreadMsgStatus(int cateory, int count = 0)
    {
        //如果要执行函数则表示当前是不在未读消息顶端，则显示未读消息按钮，继续显示未读消息数量
        ChatStatus cs = GetChatStatus(cateory);
        
        if (cs.m_unread_msg_flag && count >= C_UNREAD_NUM_MAX && !hasKeyBoardShow())
        {
            if (count > Const.CHAT_NUM_MAX)
            {
                count = Const.CHAT_NUM_MAX;
            }
            
            cs.m_unread_msg_num = count;
            m_ui_container["unread_root"].active = true;
            
            m_ui_container["unread_root"]["title_desc"].text = DocmData.GetEscLabel(ESCID.CHAT_UNREAD_MESSAGES, count.ToString());
            
            List<ChatTranform> chat_tran_list = GetChatTransList(cateory);
            cs.m_unread_top_index = chat_tran_list.Count;
            cs.m_unread_top_index = Mathf.Max(0, cs.m_unread_top_index);
        }
        cs.m_unread_msg_flag = false;
    }

    private IEnumerator DelayCancelChatAlpha(float dealy_time)
    {
        yield return new WaitForSeconds(dealy_time);
        m_new_msg_tween.enabled = false;
        m_new_msg_tween.value = 1.0f;
    }

    /// <summary>
    /// An empty list counts as a first open, which makes CheckNewMsgStatus follow the bottom.
    /// </summary>
    private bool FirstOpen(int cateory)
    {
        return GetChatTransList(cateory).Count == 0;
    }
    
    /// <summary>
    /// An index of -1 means the newest item; an empty list leaves the camera where it is.
    /// </summary>
    private void MoveCamera(int cateory, bool immediately = false, int index = -1)
    {
        List<ChatTranform> chat_tran_list = GetChatTransList(cateory);
        if (chat_tran_list.Count > 0)
        {
            if (index == -1)
            {
                index = chat_tran_list.Count - 1;
            }
            AdjustCamera(cateory, index, immediately);
        }
    }

    /// <summary>
    /// Pressing the banner hides it, zeroes the count and springs to the newest message.
    /// </summary>
    private void view_new_msg_btn(Hashtable map)
    {
        m_ui_container["new_msg_root"].active = false;
        int cateory = (int)map["category"];
        ChatStatus cs = GetChatStatus(cateory);
        cs.m_new_msg_num = 0;
        MoveCamera(cateory);
    }

    /// <summary>
    /// Scrolls with a spring to the first unread message recorded by CheckUnreadMsgStatus.
    /// </summary>
    private void view_unread_msg_btn(Hashtable map)
    {
        m_ui_container["unread_root"].active = false;
        int cateory = (int)map["category"];
        MoveCamera(cateory, false, GetChatStatus(cateory).m_unread_top_index);
    }
    
    private void view_unread_msg_close_btn(Hashtable map)
    {
        m_ui_container["unread_root"].active = false;
    }

    private List<ChatTranform> GetChatTransList(int cateory)
    {
        List<ChatTranform> l_tran = new List<ChatTranform>();
        if (cateory == 0)
        {
            l_tran = m_world_list;
        }
        else
        {
            l_tran = m_alliance_list;
        }
        return l_tran;
    }
    
    private Transform GetCameraTrans(int cateory)
    {
        Transform t_tran;
        if (cateory == 0)
        {
            t_tran = m_ui_container["world_chat_scroll_camera"].transform;
        }
        else
        {
            t_tran = m_ui_container["alliance_chat_scroll_camera"].transform;
        }
        return t_tran;
    }

    /// <summary>
    /// Tests whether the top or bottom edge of an item lies strictly inside the camera's vertical
    /// span; a list of 0 or 1 items counts as in view. top and bottom hold the lower and upper ends
    /// of the span, and item edges are shifted into camera space by the list root's y. A camera at
    /// -400 with a 600 collider centred at 0 spans -700 to -100. An item at -500 with extents 40
    /// under a root at 300 has edges at -160 and -240, so it is in view.
    /// </summary>
    private bool IsCameraInView(int cateory, int index = -1)
    {
        bool result;
        Transform c_tran = GetCameraTrans(cateory);
        float panel_offset = GetPanelOffset(cateory);
        List<ChatTranform> chat_tran_list = GetChatTransList(cateory);

        BoxCollider bcol = c_tran.GetComponent<BoxCollider>();

        float top = c_tran.localPosition.y - bcol.size.y / 2 + bcol.center.y;
        float bottom = c_tran.localPosition.y + bcol.size.y / 2 + bcol.center.y;

        if (chat_tran_list.Count > 1)
        {
            if (index == -1)
            {
                index = chat_tran_list.Count - 1;
            }
            Transform t_tran = chat_tran_list[index].m_tran;
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(t_tran);
            float t_height = bounds.extents.y + t_tran.localPosition.y + bounds.center.y;
            float t_height2 = -bounds.extents.y + t_tran.localPosition.y + bounds.center.y;
            t_height += panel_offset;
            t_height2 += panel_offset;

            result = (top < t_height && bottom > t_height) || (top < t_height2 && bottom > t_height2);
        }
        else
        {
            result = true;
        }
        return result;
    }
    
    /// <summary>
    /// Uses the same span as IsCameraInView but is true only when the item's lower edge lies within
    /// it, with 10 units allowed below. For the span -700 to -100, a lower edge at -705 passes and
    /// one at -711 fails.
    /// </summary>
    private bool IsCameraAllInView(int cateory, int index = -1)
    {
        bool result;
        Transform c_tran = GetCameraTrans(cateory);
        float panel_offset = GetPanelOffset(cateory);
        List<ChatTranform> chat_tran_list = GetChatTransList(cateory);

        BoxCollider bcol = c_tran.GetComponent<BoxCollider>();

        float top = c_tran.localPosition.y - bcol.size.y / 2 + bcol.center.y;
        float bottom = c_tran.localPosition.y + bcol.size.y / 2 + bcol.center.y;

        if (chat_tran_list.Count > 1)
        {
            if (index == -1)
            {
                index = chat_tran_list.Count - 1;
            }
            Transform t_tran = chat_tran_list[index].m_tran;
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(t_tran);
            float t_height = bounds.extents.y + t_tran.localPosition.y + bounds.center.y;
            float t_height2 = -bounds.extents.y + t_tran.localPosition.y + bounds.center.y;
            t_height += panel_offset;
            t_height2 += panel_offset;

            result = (top <= t_height2 + 10 && bottom >= t_height2);
        }
        else
        {
            result = true;
        }
        return result;
    }    

    /// <summary>
    /// Computes a camera y and moves the camera there. max_y puts the newest item's lower edge at
    /// the bottom of the view, and min_y puts the target item's upper edge at the top. If showing
    /// the target at the top would scroll past the newest item (min_y &lt; max_y), max_y is used
    /// instead. That value is capped at bo_height, built from the first item's upper edge and the
    /// collider centre. The list must be non-empty and the index valid.
    /// </summary>
    private void AdjustCamera(int cateory, int index, bool immediately)
    {
        Transform c_tran = GetCameraTrans(cateory);

        Vector3 end_pos = c_tran.localPosition;
        Vector3 end_pos2 = c_tran.localPosition;
        List<ChatTranform> chat_tran_list = GetChatTransList(cateory);

        ChatTranform lct = chat_tran_list[chat_tran_list.Count - 1];
        Transform l_tran = lct.m_tran;
        ChatTranform ct = chat_tran_list[index];
        Transform t_tran = ct.m_tran;

        Bounds l_bound = NGUIMath.CalculateRelativeWidgetBounds(l_tran);
        Bounds t_bound = NGUIMath.CalculateRelativeWidgetBounds(t_tran);

        float l_height = l_tran.localPosition.y + l_bound.center.y;
        float t_height = t_tran.localPosition.y + t_bound.center.y;

        end_pos.y = l_height;
        end_pos2.y = t_height;

        BoxCollider bcol = c_tran.GetComponent<BoxCollider>();

        float panel_height = bcol.size.y;

        // With the last item's centre at -900, extents of 50, a list root at 300 and a 600
        // collider centred at 0: max_y = -900 - 50 + 300 + 300 = -350. The view then spans -650 to
        // -50, and its bottom meets the item's lower edge at -950 + 300 = -650.
        float max_y = end_pos.y - l_bound.extents.y + l_tran.parent.localPosition.y + panel_height / 2 - bcol.center.y;
        float min_y = end_pos2.y + t_bound.extents.y + l_tran.parent.localPosition.y - panel_height / 2 - bcol.center.y;

        if (min_y < max_y)
        {
            min_y = max_y;

            Vector3 pos = Vector3.zero;
            ChatTranform bct = chat_tran_list[0];
            Transform b_tran = bct.m_tran;

            Bounds b_bound = NGUIMath.CalculateRelativeWidgetBounds(b_tran);

            pos.y = b_tran.localPosition.y + b_bound.center.y + bcol.center.y;
            float bo_height = pos.y + b_bound.extents.y;

            if (max_y > bo_height)
            {
                min_y = bo_height;
            }
        }

        end_pos.y = min_y;

        UIDraggableCamera dc = GetDraggableCamera();
        // An active drag is ended with a press and a release so it does not fight the spring.
        if (dc.IsDraging)
        {
            dc.Press(true);
            dc.Press(false);
        }

        if (immediately)
        {
            // Immediate moves jump into place; other moves use a SpringPosition of strength 13 in
            // local space.
            SpringPosition.BeginImmediately(c_tran.gameObject, end_pos, false);
        }
        else
        {
            SpringPosition sp = SpringPosition.Begin(c_tran.gameObject, end_pos, 13);
            sp.worldSpace = false;
        }
    }
    
    /// <summary>
    /// The list root's y, which converts item positions from list-root space into camera space.
    /// </summary>
    private float GetPanelOffset(int cateory)
    {
        float result;
        if (cateory == 0)
        {
            result = m_ui_container["world_list_root"].transform.localPosition.y;
        }
        else
        {
            result = m_ui_container["alliance_list_root"].transform.localPosition.y;
        }
        return result;
    }

    /// <summary>
    /// Builds the whisper prefix for the input: "Bob" gives "/Bob ", or "/Bob" when need_empty is
    /// false, and null or empty gives an empty string.
    /// </summary>
    private string GetWispherPre(string name, bool need_empty = true)
    {
        if (string.IsNullOrEmpty(name))
        {
            return string.Empty;
        }
        
        name = "/" + name;
        if (need_empty)
        {
            name = name + " ";
        }
        return name;
    }

    /// <summary>
    /// Fills the world input with a whisper prefix for m_wispher_name, which view_player_icon sets,
    /// then selects the input and opens it.
    /// </summary>
    private void view_world_wispher_button(Hashtable map)
    {
        string name = GetWispherPre(m_wispher_name);
        m_ui_container["world_insert_label"].text = name;
        m_ui_container["world_input"].input.value = name;
        
        UICamera.selectedObject = m_ui_container["world_input"].gameObject;
        m_ui_container["world_input"].input.OnClick();
    }

    /// <summary>
    /// Same as view_world_wispher_button, and it also acts on the world input.
    /// </summary>
    private void view_alliance_wispher_button(Hashtable map)
    {
        string name = GetWispherPre(m_wispher_name);
        m_ui_container["world_insert_label"].text = name;
        m_ui_container["world_input"].input.value = name;
        
        UICamera.selectedObject = m_ui_container["world_input"].gameObject;
        m_ui_container["world_input"].input.OnClick();        
    }
    
    /// <summary>
    /// Waits until the end of the frame, clears the translation toggles and the pause on scrolling,
    /// then rebuilds for map["category"].
    /// </summary>
    private IEnumerator view_world_tab_btn(Hashtable map)
    {
        yield return new WaitForEndOfFrame();
        m_no_translate_table.Clear();

        m_want_stop_in_chat = false;
        RecoverChatList(map);
    }
    
    private IEnumerator view_alliance_tab_btn(Hashtable map)
    {
        yield return new WaitForEndOfFrame();
        m_no_translate_table.Clear();

        m_want_stop_in_chat = false;
        RecoverChatList(map);
    }
    
    /// <summary>
    /// Runs after a send; empty sends change nothing. A whisper leaves "/name " in the input, the
    /// label, the native edit box and the saved draft, so the next message goes to the same player;
    /// a normal send clears all four. bInvalidChange and need_clear_text are set on both paths.
    /// </summary>
    public void view_world_send_btn(Hashtable map)
    {
        bool empty_text = (bool)map["empty_text"];
                
        if (empty_text)
        {
            return;
        }

        bool is_wispher = (bool)map["is_wispher"];

        if (is_wispher)
        {
            string name = GetWispherPre((string)map["wispher_name"]);
            m_ui_container["world_insert_label"].text = name;
            m_ui_container["world_input"].input.value = name;
            m_ui_container["world_input"].nativeEdit.SetTextNative(name);
            m_ui_container["world_input"].nativeEdit.bInvalidChange = true;
            need_clear_text = true;
            m_last_input_text = name;
        }
        else
        {
            m_ui_container["world_input"].input.value = string.Empty;
            m_ui_container["world_insert_label"].text = string.Empty;
            m_ui_container["world_input"].nativeEdit.SetTextNative(string.Empty);
            m_ui_container["world_input"].nativeEdit.bInvalidChange = true;
            need_clear_text = true;
            m_last_input_text = string.Empty;
        }
    }

    private bool need_clear_text = false;

    /// <summary>
    /// Alliance version, without the native edit box or the saved draft; a normal send also clears
    /// defaultText.
    /// </summary>
    public void view_alliance_send_btn(Hashtable map)
    {
        bool empty_text = (bool)map["empty_text"];

        if (empty_text)
        {
            return;
        }

        bool is_wispher = (bool)map["is_wispher"];

        if (is_wispher)
        {
            string name = GetWispherPre((string)map["wispher_name"]);
            m_ui_container["alliance_insert_label"].text = name;
            m_ui_container["alliance_input"].input.value = name;
        }
        else
        {
            m_ui_container["alliance_input"].input.value = string.Empty;
            m_ui_container["alliance_input"].input.defaultText = string.Empty;
            m_ui_container["alliance_insert_label"].text = string.Empty;
        }
    }

    /// <summary>
    /// Clears all translation state and tweens out, then after 0.1 s returns the three special
    /// cameras to UICameraManeger. Pooled items and the static lists are kept, and RecoverChatList
    /// rebinds them on the next open.
    /// </summary>
    public override IEnumerator view_close(Hashtable map)
    {
        m_no_translate_table.Clear();
        m_waiting_translate_list.Clear();
        m_wait_translate_table.Clear();

        m_play_tween.Play(false);
        yield return new WaitForSeconds(0.1f);

        UICameraManeger.GetInstance().ReturnSpecialCamera(m_world_camera, m_world_camera_list);
        UICameraManeger.GetInstance().ReturnSpecialCamera(m_alliance_camera, m_alliance_camera_list);
        UICameraManeger.GetInstance().ReturnSpecialCamera(m_status_camera, m_status_camera_list);

    }

    /// <summary>
    /// Returns every pooled item, empties both lists and moves both scroll cameras back to y = 0.
    /// </summary>
    private IEnumerator view_clear_msg(Hashtable map)
    {
        m_self_obj_inst.ReturnAllItem();
        m_other_obj_inst.ReturnAllItem();
        m_alliance_list.Clear();
        Vector3 pos = m_ui_container["alliance_chat_scroll_camera"].transform.localPosition;
        pos.y = 0;
        m_ui_container["alliance_chat_scroll_camera"].transform.localPosition = pos;
        m_world_list.Clear();
        pos = m_ui_container["world_chat_scroll_camera"].transform.localPosition;
        pos.y = 0;
        m_ui_container["world_chat_scroll_camera"].transform.localPosition = pos;
        
        yield break;
    }

    /// <summary>
    /// When the current input starts with "/" and a name character, extracts the whisper name. In
    /// "/bob hi" the first space is at 3 in "bob hi", so Substring(1, 3) gives "bob". A name longer
    /// than SEND_MAX_LINE is cut by ConstrainStringSafe, and the input is replaced by the prefix
    /// alone, which drops the rest of the text.
    /// </summary>
    private void InputCallback()
    {
        string content = UIInput.current.value;
        
        bool is_wispher = m_wispher_regex.IsMatch(content);
        if (is_wispher)
        {
            string w_name = content.Substring(1);
            
            int index = w_name.IndexOf(' ');
            if (index > 0)
            {
                w_name = content.Substring(1, index);
            }
            
            if (w_name.Length > SEND_MAX_LINE)
            {
                w_name = UiUtil.ConstrainStringSafe(w_name, SEND_MAX_LINE);
                UIInput.current.value = GetWispherPre(w_name);
            }
        }
    }
    
    /// <summary>
    /// Gives every stored chat a new pooled transform from the pool that matches m_is_self,
    /// parented under the list root with identity rotation, zero position and unit scale. Each copy
    /// is written back because ChatTranform is a struct. Both pools are expected to have been
    /// emptied first.
    /// </summary>
    private void RecoverChatTransform(List<ChatTranform> chat_tran_list, Transform parent)
    {
        for (int i = 0, max = chat_tran_list.Count; i < max; i++)
        {
            ChatTranform ct = chat_tran_list[i];
            Transform tran = null;
            if (ct.m_chat.m_is_self){
                tran = m_self_obj_inst.AddItem();
            }else{
                tran = m_other_obj_inst.AddItem();
            }
            ct.m_tran = tran;
            ct.m_tran.parent = parent;
            ct.m_tran.localRotation = Quaternion.identity;
            ct.m_tran.localPosition = Vector3.zero;
            ct.m_tran.localScale = Vector3.one;
            chat_tran_list[i] = ct;
        }
    }

    /// <summary>
    /// Creates the item for a new chat and appends it to the channel's list. While the list is at
    /// LIST_NUM_MAX, the oldest item goes back to its pool, and the banner indices are lowered so
    /// they still point at the same messages; with m_new_msg_top_index at 40, one eviction makes it
    /// 39. Returns the appended entry, already active.
    /// </summary>
    private ChatTranform GetChatTransform(Chat chat, int category)
    {
        ObjInstantian o_ins = null;
        if (chat.m_is_self)
        {
            o_ins = m_self_obj_inst;
        }
        else
        {
            o_ins = m_other_obj_inst;
        }

        List<ChatTranform> chat_tran_list = null;
        string root_name = string.Empty;
        if (category == 0)
        {
            chat_tran_list = m_world_list;
            root_name = "world_list_root";
        }
        else
        {
            chat_tran_list = m_alliance_list;
            root_name = "alliance_list_root";
        }

        while (chat_tran_list.Count >= LIST_NUM_MAX)
        {
            ChatTranform ct = chat_tran_list[0];
            if (ct.m_chat.m_is_self){
                m_self_obj_inst.ReturnItem(ct.m_tran);
            }else{
                m_other_obj_inst.ReturnItem(ct.m_tran);
            }
            chat_tran_list.RemoveAt(0);
            ChatStatus cs = GetChatStatus(category);
            if (cs.m_unread_top_index > 0)
            {
                cs.m_unread_top_index--;
            }

            if (cs.m_new_msg_top_index > 0)
            {
                cs.m_new_msg_top_index--;
            }
        }

        ChatTranform tran;
        tran = new ChatTranform();
        tran.m_chat = chat;
        tran.m_tran = o_ins.AddItem();
        tran.m_tran.parent = m_ui_container[root_name].transform;
        tran.m_tran.localRotation = Quaternion.identity;
        tran.m_tran.localPosition = Vector3.zero;
        tran.m_tran.localScale = Vector3.one;
        chat_tran_list.Add(tran);

        Util.SetActive(chat_tran_list[chat_tran_list.Count - 1].m_tran, true);
        return chat_tran_list[chat_tran_list.Count - 1];
    }
    
    /// <summary>
    /// Keeps the alliance input to its first SEND_MAX_LINE lines once it has that many or more.
    /// </summary>
    private void AllianceChatInputCallBack()
    {
        string text = m_ui_container["footer"]["alliance_input"].input.value;
        string[] arr = text.Split('\n');
        
        if(arr.Length >= SEND_MAX_LINE)
        {
            m_ui_container["footer"]["alliance_input"].input.value = LimitText(arr);
            m_ui_container["footer"]["alliance_insert_label"].text = LimitText(arr);
        }
    }
    
    /// <summary>
    /// Runs on world input: calls ChangeWindowByKeyBoardHeight with a height of 0 and the window
    /// manager's upward offset, then applies the line limit.
    /// </summary>
    private void WorldChatInputCallBack()
    {
        ChangeWindowByKeyBoardHeight(0, WindowManager.offset_up_height);
        CheckInputValueRows();
    }

    private void CheckInputValueRows()
    {

        string text = m_ui_container["footer"]["world_input"].input.value;
        string[] arr = text.Split('\n');

        if (arr.Length >= SEND_MAX_LINE)
        {
            m_ui_container["footer"]["world_input"].input.value = LimitText(arr);
            m_ui_container["footer"]["world_insert_label"].text = LimitText(arr);
        }
    }

    private string LimitText(string[] arr)
    {
        string out_string = string.Empty;
        for (int i = 0; i < SEND_MAX_LINE; i++)
        {
            if (i == 0)
            {
                out_string += arr[i];
            }
            else
            {
                out_string = out_string + "\n" + arr[i];
            }
        }
        return out_string;
    }

    /// <summary>
    /// Pauses scrolling, then either sends a translation request or toggles the display. If the
    /// tick time is waiting, the last chat with that tick time goes to
    /// ChatModel.RequestTransportMessage, with TransportReceiveCallBack for success, failure and
    /// abandon. The key then moves to the pending list, and a loading animation replaces the button
    /// in its place. Otherwise the tick time is toggled in m_no_translate_table and the channel is
    /// redrawn, snapping to the bottom only when the toggled message is the newest.
    /// </summary>
    private IEnumerator view_translate_btn(Hashtable map)
    {
        m_want_stop_in_chat = true;
        int category = (int)map["category"];
        long tick_time = (long)map["tick_time"];
        Transform trans = (Transform)map["item_trans"];
        bool need_adjust = false;

        if (m_wait_translate_table.ContainsKey(tick_time))
        {
            Chat curr_chat=new Chat();
            if (category == (int)CHAT_TYPE.CHAT_WORLD)
            {
                for (var i = 0; i < m_world_list.Count; ++i)
                {
                    var ct = m_world_list[i];
                    if (ct.m_chat.m_tick_time == tick_time)
                    {
                        curr_chat = ct.m_chat;
                    }
                }
            }
            else
            {
                for (var i = 0; i < m_alliance_list.Count; ++i)
                {
                    var ct = m_alliance_list[i];
                    if (ct.m_chat.m_tick_time == tick_time)
                    {
                        curr_chat = ct.m_chat;
                    }
                }
            }
            var mdnp = ChatModel.RequestTransportMessage(curr_chat);
            mdnp.m_suc_callback = ChatModel.TransportReceiveCallBack;
            mdnp.m_fail_callback = ChatModel.TransportReceiveCallBack;
            mdnp.m_abandon_callback = ChatModel.TransportReceiveCallBack;
            NetProtocol.AsyncRequest(mdnp);
            m_wait_translate_table.Remove(tick_time);

            if (!m_waiting_translate_list.Contains(tick_time))
            {
                m_waiting_translate_list.Add(tick_time);
            }

            Transform btn_trans = (Transform)map["button"];

            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(btn_trans);

            m_ui_container[btn_trans].active = false;
            GameObject load_anim = UiUtil.LoadWeadLoad(m_ui_container[btn_trans].parent, btn_trans.localPosition, bounds);
        }
        else
        {
            if (category == (int)CHAT_TYPE.CHAT_WORLD)
            {
                for (var i = 0; i < m_world_list.Count; ++i)
                {
                    var ct = m_world_list[i];
                    if (ct.m_chat.m_tick_time == tick_time)
                    {
                        need_adjust = (i == m_world_list.Count - 1);
                        if (m_no_translate_table.ContainsKey(ct.m_chat.m_tick_time))
                        {
                            m_no_translate_table.Remove(ct.m_chat.m_tick_time);
                        }
                        else
                        {
                            m_no_translate_table.Add(ct.m_chat.m_tick_time, string.Empty);
                        }
                        break;
                    }
                }
            }
            else
            {
                for (var i = 0; i < m_alliance_list.Count; ++i)
                {
                    var ct = m_alliance_list[i];
                    if (ct.m_chat.m_tick_time == tick_time)
                    {
                        need_adjust = (i == m_alliance_list.Count - 1);
                        if (m_no_translate_table.ContainsKey(ct.m_chat.m_tick_time))
                        {
                            m_no_translate_table.Remove(ct.m_chat.m_tick_time);
                        }
                        else
                        {
                            m_no_translate_table.Add(ct.m_chat.m_tick_time, string.Empty);
                        }
                        break;
                    }
                }
            }
            ResetAllChatItem(category, need_adjust);
        }
        yield break;
    }

    /// <summary>
    /// Reads the user id from field 0 and the report id from field 2 of the item's transform name
    /// and fetches the report details. When the error code is 0, it opens the Report window with
    /// the chat flag set.
    /// </summary>
    private IEnumerator view__d__d__d__d__d__d__d_report_chat_message_item(Hashtable map)
    {
        Transform tran = (Transform)map["button"];
        List<string> param_list = Util.GetParamList(tran.name);
        int user_id = 0;
        long report_id;
        long.TryParse(param_list[2], out report_id);
        int.TryParse(param_list[0], out user_id);

        MdNetParam mdparam = ReportModel.RequestGetReportDetail(report_id);
        // Waits for the request to finish before reading its error code.
        yield return StartCoroutine(NetProtocol.SyncRequest(mdparam));
        int ret = NetProtocol.GetErrCode(mdparam, true);
        if (ret == 0)
        {
            Hashtable hash_table = new Hashtable();
            hash_table.Add("report_detail", ReportModel.GetOpReportDetail(report_id,user_id));
            hash_table.Add("status", 1);
            hash_table.Add("chat",true);
            MsgManager.Broadcast(MsgHelper.Action("Report", "action_open"), hash_table);
        }
    }
    
    /// <summary>
    /// Reads the user id from field 1 of a share item's name and opens AllianceAssistance for that
    /// user without the alliance window.
    /// </summary>
    private IEnumerator view__d__d__d_share_chat_message_item(Hashtable map)
    {
        Transform tran = (Transform)map["button"];
        List<string> param_list = Util.GetParamList(tran.name);
        int user_id = 0;
        int.TryParse(param_list[1], out user_id);
        
        Hashtable hash = new Hashtable();
        hash.Add("user_id", user_id);
        hash.Add("open_al_window", false);
        MsgManager.Broadcast(MsgHelper.Action("AllianceAssistance", "action_open"), hash);        
        yield break;
    }

    /// <summary>
    /// Handles an icon press. The item is the button's parent, and its name carries the packed
    /// fields. Scrolling is paused. A user id of 0, including an unparsable one because TryParse
    /// then yields 0, marks an item whose stored click action is broadcast. Own messages, and
    /// presses while the keyboard is up, do nothing. Otherwise it stores m_wispher_name and opens
    /// ChatPop with a PlayerDetail.
    /// </summary>
    private IEnumerator view_player_icon(Hashtable map)
    {
        m_want_stop_in_chat = true;
        Transform tran = (Transform)map["button"];

        tran = tran.parent;
        List<string> param_list = Util.GetParamList(tran.name);
        int user_id = UserData.GetUserId();
        bool is_share = tran.name.Contains("share_chat_message_item");
        int.TryParse(param_list[is_share ? 1 : 0], out user_id);

        if (user_id == 0)
        {
            // when user_id == 0, this item is an operation, not a normal chat player item.
            ChatItemContainer chat_container = tran.GetComponent<ChatItemContainer>();
            if (chat_container == null ||
                string.IsNullOrEmpty(chat_container.m_chat.m_click_action_name) ||
                chat_container.m_chat.m_click_action_params == null)
            {
                yield break;
            }
            MsgManager.Broadcast(chat_container.m_chat.m_click_action_name, chat_container.m_chat.m_click_action_params);

            yield break;
        }
        
        if (user_id == UserData.GetUserId() || hasKeyBoardShow())
        {
            yield break;
        }

        m_wispher_name = param_list[is_share ? 2 : 1];
        
        int aid = 0;
        int newhand_alliance_status = 0;
        bool is_alliance = false;
        // The positions of the alliance id and newhand status depend on the item type and match
        // the order SetChatItemValue writes; share items leave both at 0.
        if (tran.name.Contains("report_chat_message_item"))
        {
            int.TryParse(param_list[3], out aid);
            int.TryParse(param_list[4], out newhand_alliance_status);
            is_alliance = true;
        }
        else if (tran.name.Contains("alliance_chat_message_item"))
        {
            int.TryParse(param_list[2], out aid);
            int.TryParse(param_list[3], out newhand_alliance_status);
            is_alliance = true;
        }
        else if (tran.name.Contains("world_chat_message_item"))
        {
            int.TryParse(param_list[2], out aid);
            int.TryParse(param_list[3], out newhand_alliance_status);
            is_alliance = false;
        }
        
        int icon_id = 0;
        // Field 5 is the icon id for world, alliance and report items.
        if (param_list.Count > 5)
        {
            int.TryParse(param_list[5], out icon_id);
        }
        
        
        Hashtable hash_table = new Hashtable();
        PlayerDetail pd = new PlayerDetail();
        pd.m_user_id = user_id;
        pd.m_alliance_id = aid;
        pd.m_user_name = m_wispher_name;
        pd.m_player_icon_id = icon_id;
        pd.m_newhand_alliance_status = newhand_alliance_status;
        
        
        // Alliance-channel and report items open the popup only for members of the player's own
        // alliance; other players get error 10109.
        if (is_alliance)
        {
            if (aid > 0 && aid == UserData.GetAllianceId())
            {
                hash_table.Add("player_detail", pd);
                hash_table.Add("trans", tran);
                hash_table.Add("wispher_callback", MsgHelper.Action("Chat", "action_alliance_wispher_button"));
                MsgManager.Broadcast(MsgHelper.Action("ChatPop", "action_open"), hash_table);
            }
            else
            {
                hash_table.Add("content", DocmData.GetErrorDesc(10109));
                MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), hash_table);
            }
        }
        else
        {   
            // World items always open the popup, and both branches pass
            // action_alliance_wispher_button as the whisper callback.
            hash_table.Add("player_detail", pd);
            hash_table.Add("trans", tran);
            hash_table.Add("wispher_callback", MsgHelper.Action("Chat", "action_alliance_wispher_button"));
            MsgManager.Broadcast(MsgHelper.Action("ChatPop", "action_open"), hash_table);
        }
    }

    /// <summary>
    /// On alliance items, only entries with user id 0 react here, by broadcasting their stored
    /// click action.
    /// </summary>
    private IEnumerator view__d__d__d__d__d__d_alliance_chat_message_item(Hashtable map)
    {
        Transform tran = (Transform)map["button"];

        List<string> param_list = Util.GetParamList(tran.name);
        int user_id = UserData.GetUserId();
        int.TryParse(param_list[0], out user_id);

        if (user_id == 0)
        {
            // when user_id == 0, this item is an operation, not a normal chat player item.
            ChatItemContainer chat_container = tran.GetComponent<ChatItemContainer>();
            if (chat_container == null ||
                string.IsNullOrEmpty(chat_container.m_chat.m_click_action_name) ||
                chat_container.m_chat.m_click_action_params == null)
            {
                yield break;
            }
            MsgManager.Broadcast(chat_container.m_chat.m_click_action_name, chat_container.m_chat.m_click_action_params);
        }
        yield break;
    }

    #region private variables

    private int test_waitendofframe = 3;

    #endregion

    #region private structs/class.

    /// <summary>
    /// Widgets around the world input, filled in view_init.
    /// </summary>
    private struct ChatRelatedParam
    {
        public UISprite m_input_bg;
        public UIPanel m_input_panel;
        public UILabel m_char_count;
        public BoxCollider m_input_bc;
        public UISprite m_input_parent_root;
        public UILabel m_input_label;
        public Transform m_input_root;
        public Transform m_new_msg_root;
    }

    /// <summary>
    /// Pairs a chat with the pooled transform that shows it; because it is a struct, list entries
    /// are copies.
    /// </summary>
    private struct ChatTranform
    {
        public Chat m_chat;
        public Transform m_tran;
    }

    #endregion

    #region regex

    /// <summary>
    /// Whisper syntax: one "/" at the start followed by a name character.
    /// </summary>
    private Regex m_wispher_regex = new Regex("^[/]{1}[A-Za-z0-9-_]");

    #endregion

    #region private variables

    /// <summary>
    /// when create new msg  , we hide them.
    /// but when  user open our window , we expect they are showed.
    /// there is last msg content.
    /// </summary>
    private static string m_last_input_text = string.Empty;

    #endregion

    #region whisper

    /// <summary>
    /// Name of the player last pressed in view_player_icon; the whisper buttons turn it into the
    /// input prefix.
    /// </summary>
    private string m_wispher_name = string.Empty;

    #endregion

    #region about Keyboard

    /// <summary>
    /// The keyboard counts as shown whenever ViewPortKeyBoardHeight is non-zero. While it is shown,
    /// the unread banner and player popups are blocked and new messages follow the bottom.
    /// </summary>
    private bool hasKeyBoardShow()
    {
        return ViewPortKeyBoardHeight != 0;
    }

    #endregion
    /// <summary>
    /// A translation request failed. Every pending tick time is dropped, so SetChatItemValue shows
    /// the buttons again and queues them, and a press sends a new request.
    /// </summary>
    private IEnumerator view_transport_failed(Hashtable map)
    {
        m_waiting_translate_list.Clear();
        ResetAllChatItem(m_cateory);
        yield break;
    }

    /// <summary>
    /// Translated chats arrive in map["chat_list"] and replace the stored ones. The channel is
    /// redrawn and snaps to the bottom only if the newest item's lower edge was already in view.
    /// </summary>
    private IEnumerator view_transport_success(Hashtable map)
    {
        List<Chat> change_list = (List<Chat>)map["chat_list"];
        update_chat_list(change_list);

        ResetAllChatItem(m_cateory, IsCameraAllInView(m_cateory));

        yield break;
    }

    /// <summary>
    /// Replaces the Chat of every entry in the current channel whose m_tick_time matches a changed
    /// chat, so the tick time acts as the message key and duplicates are all replaced. Entries are
    /// written back by index because ChatTranform is a struct. Only the list for m_cateory is
    /// searched.
    /// </summary>
    private void update_chat_list(List<Chat> change_list)
    {
        for (int i = 0; i < change_list.Count; i++)
        {
            if (m_cateory == (int)CHAT_TYPE.CHAT_WORLD)
            {
                for (int j = 0; j < m_world_list.Count; j++)
                {
                    var ct = m_world_list[j];
                    if (ct.m_chat.m_tick_time == change_list[i].m_tick_time)
                    {
                        ct = m_world_list[j];
                        ct.m_chat = change_list[i];
                        m_world_list[j] = ct;
                    }
                }
            }
            else
            {
                for (int j = 0; j < m_alliance_list.Count; j++)
                {
                    var ct = m_alliance_list[j];
                    if (ct.m_chat.m_tick_time == change_list[i].m_tick_time)
                    {
                        ct = m_alliance_list[j];
                        ct.m_chat = change_list[i];
                        m_alliance_list[j] = ct;
                    }
                }
            }
        }

    }
}
