/*
 * Controls the free-map scene: it turns broadcast messages into coroutine actions, mostly passing
 * the incoming Hashtable to RenderView, sometimes with added parameters. It also handles clicks on
 * map spaces and collectable icons, and drives the scene's background music. Init wires messages
 * from other systems to FreeMap actions. action_init must run before the others, because it caches
 * m_trans and the camera that later handlers use. A click on a space flows through
 * action_block_mesh_collider into DoClickedTween and OnTweenColorCallBack, with the last clicked
 * position and transform kept in fields between clicks. CheckMusic runs every two seconds while
 * the scene is active and alternates two main tracks through a queue.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;

public class FreeMapCtl : SceneBaseCtl
{
    bool m_building_mode = false;
    /// <summary>
    /// Read by action_block_mesh_collider and action_map_background: while true, clicks on spaces
    /// or the background are no longer handled as normal selections, and they only reach the view
    /// when EditModel.isEdit is also set.
    /// </summary>
    public bool BuildingMode
    {
        get { return m_building_mode; }
        set { m_building_mode = value; }
    }

    /// <summary>
    /// Static registration that routes messages raised elsewhere to this controller's actions. Each
    /// call pairs a source action with a FreeMap action, so the handler coroutines below run when
    /// other systems broadcast. action_age_change_end has two listeners, and the music one is
    /// registered first.
    /// </summary>
    public static void Init()
    {
        MsgManager.AddListener(
            MsgHelper.Action("data", "action_svr_action_list_update"),
            MsgHelper.Action("FreeMap", "action_svr_city_list_update")
        );
        MsgManager.AddListener(
            MsgHelper.Action("system", "guide_begin"),
            MsgHelper.Action("FreeMap", "action_guide_begin")
        );

        //选中删除模式
        MsgManager.AddListener(
            MsgHelper.Action("system", "action_select_erase_model"),
            MsgHelper.Action("FreeMap", "action_select_erase_model")
        );

        MsgManager.AddListener(
            MsgHelper.Action("Main", "action_open"),
            MsgHelper.Action("FreeMap", "action_change_to_scene")
        );

        MsgManager.AddListener(
            MsgHelper.Action("system", "action_age_change_end"), // 挂载在国家阶段切换完成上让背景音乐在回城音乐的时间前就完成淡出
            MsgHelper.Action("FreeMap", "action_check_music")
        );
        MsgManager.AddListener(
            MsgHelper.Action("system", "action_age_change_end"),
            MsgHelper.Action("FreeMap", "action_age_change_end")
        );
        MsgManager.AddListener(
            MsgHelper.Action("BuildingBlockPop", "action_close"),
            MsgHelper.Action("FreeMap", "action_block_pop_close")
        );
    }

    /// <summary>
    /// Caches the root transform and the FreeMapCamera found under it, activates the object and
    /// puts "trans" into the map before base initialisation. The base coroutine is started but not
    /// yielded on, so this method finishes after one frame without waiting for it.
    /// </summary>
    public override IEnumerator action_init(Hashtable map)
    {
        m_trans = transform;
        Util.SetActive(m_trans, true);

        ClearParam(map);

        AddParam(map, "trans", m_trans);

        m_scene_camera = Util.GetOneWidget<FreeMapCamera>(transform);

        //ctl调用action为协程，区别来源加plugin,而其它系统插件使用staticaction, 只能搜索当前加载的认定为重名也会调用
        StartCoroutine(base.action_init(map));
        yield return null;
    }

    public override IEnumerator action_uninit(Hashtable map)
    {
        Debug.LogWarning(m_trans.name + " action_uninit");
        RenderView(map);
        yield return null;
    }

    /// <summary>
    /// Starts CheckMusic after 0.1 seconds and then every 2 seconds. It then loads the map config
    /// for the requested id, which falls back to 0 when the map has no "id", plus the full space
    /// list, and hands both to the view.
    /// </summary>
    public override IEnumerator action_open(Hashtable map)
    {
        Debug.LogWarning(m_trans.name + " action_open");
        InvokeRepeating("CheckMusic", 0.1f, 2f);

        int id = 0;
        if (map.Contains("id"))
        {
            id = (int)map["id"];
        }

        FreeMapInfo map_config = CityModel.GetMapInfo(id);

        AddParam(map, "map_config", map_config);

        List<SpaceInfo> space_info_list = CityModel.GetSpaceInfo();
        AddParam(map, "space_info_list", space_info_list);

        RenderView(map);

        yield return false;
    }

    /// <summary>
    /// Silences every track this controller may have started and stops a running
    /// action_stop_start_music coroutine, so a pending fade cannot restart CheckMusic after the
    /// scene closes.
    /// </summary>
    public override IEnumerator action_close(Hashtable map)
    {
        MusicManager.Stop(Enum_Music.o_comming_attack.ToString());
        MusicManager.Stop(Enum_Music.main_scene1.ToString());
        MusicManager.Stop(Enum_Music.main_scene2.ToString());
        MusicManager.Stop(Enum_Music.start_music.ToString());
        Debug.LogWarning(m_trans.name + " action_close");
        StopCoroutine("action_stop_start_music");

        RenderView(map);
        yield return null;
    }

    //新手引导开启
    IEnumerator action_guide_begin(Hashtable map)
    {
        RenderView(map);
        yield break;
    }

    /// <summary>
    /// Any "force" key, whatever its value, makes the update render even in edit mode; without it,
    /// server list updates are ignored while editing. Rendering waits frame by frame until
    /// CityModel.AgeChangeOver is true, so the city is not redrawn in the middle of an age change.
    /// </summary>
    IEnumerator action_svr_city_list_update(Hashtable map)
    {
        bool force = false;
        if (map.Contains("force"))
        {
            force = true;
        }
        if (EditModel.isEdit && force == false)
        {
            yield break;
        }

        while (!CityModel.AgeChangeOver)
        {
            yield return new WaitForEndOfFrame();
        }

        RenderView(map);
        yield return false;
    }

    IEnumerator action_pick_up_all_building(Hashtable map)
    {
        RenderView(map);
        yield return false;
    }

    /// <summary>
    /// Copies pos_id and building_id into the view parameters as ints; the casts require both keys
    /// to be present with int values.
    /// </summary>
    IEnumerator action_settle_down_building(Hashtable map)
    {
        int pos_id = (int)map["pos_id"];
        AddParam(map, "pos_id", pos_id);
        AddParam(map, "building_id", (int)map["building_id"]);

        RenderView(map);

        yield return false;
    }

    IEnumerator action_pick_up_button(Hashtable map)
    {
       
        RenderView(map);

        yield return false;
    }


    /// <summary>
    /// Clicks on a bubble are redirected to the block under it: the code climbs parents up to the
    /// ancestor named scale_root, takes its block_mesh_collider child and re-broadcasts that as the
    /// "button" of action_block_mesh_collider on the current plugin, so both kinds of click share
    /// one path.
    /// </summary>
    IEnumerator action_block_bubble_collider(Hashtable map)
    {
        Transform trans = (Transform)map["button"];
        while (trans.name != "scale_root")
        {
            trans = trans.parent;
        }
        trans = Util.GetTrans(trans, "block_mesh_collider");

        Hashtable temp = new Hashtable();
        temp.Add("button", trans);
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_block_mesh_collider"), temp);

        yield break;
    }

    /// <summary>
    /// Runs when the block pop-up closes. Resetting m_last_click_pos to -1 means the next click on
    /// the same building opens the pop-up again instead of being treated as a second, closing
    /// click. The menu is collapsed, and the last transform is forgotten only when its object info
    /// type is 0.
    /// </summary>
    IEnumerator action_block_pop_close(Hashtable map)
    {
        m_last_click_pos = -1;

        if (m_last_clicked_trans != null)
        {
            FreeObjHandle handle = m_last_clicked_trans.GetComponent<FreeObjHandle>();
            handle.SetExpandMenu(false);

            if (handle.m_obj_info.m_type == 0)
                m_last_clicked_trans = null;
        }

        yield break;
    }


    /// <summary>
    /// The clicked collider sits two levels below the object that carries FreeObjHandle and whose
    /// name holds the parameters; its first parameter is parsed as the space position id. Three
    /// paths follow: building mode (only edit mode renders), edit mode (build blocks are ignored,
    /// other spaces render with the optional is_settle_down flag), and normal play.
    /// </summary>
    IEnumerator action_block_mesh_collider(Hashtable map)
    {
        Transform trans = (Transform)map["button"];
        trans = trans.parent.parent;

        //建造模式下，如果有岛中选中建筑，则放置到岛中
        if (BuildingMode == true)
        {
            if (EditModel.isEdit)
            {    
                AddParam(map, "BuildingMode", true);
                RenderView(map);
            }
            yield break;
        }

        AddParam(map, "button", trans);
        Debug.Log("m_last_trans: " + trans.name);

        List<string> param_list = Util.GetParamList(trans.name);
        if (param_list.Count < 1)
        {
            Debuger.LogWarning("OnTweenColorCallBack last trans error: " + trans.name);
            yield break;
        }

        Debuger.LogWarning("click: " + trans.name + " , " + param_list[0]);
        int building_pos = int.Parse(param_list[0]);

        if (EditModel.isEdit)
        {
            m_click_space_info = EditModel.GetOneSpaceInfo(building_pos);

            if (m_click_space_info.m_type == (int)Enum_SpaceType.build_block)
            {
                yield break;
            }

            //这里计时器会被频繁停止
            MusicManager.Play(Enum_Music.dianjianzhu.ToString(), false, 1, false);

            //移动建筑，点击建筑落地时不隐藏菜单
            if (map.Contains("is_settle_down"))
            {
                bool is_settle_down = (bool)map["is_settle_down"];
                AddParam(map, "is_settle_down", is_settle_down);
            }

            RenderView(map);
            yield break;
        }

        // Normal play: bubbles are hidden with force_hide before the tween. DoClickedTween updates
        // m_last_click_pos, so the check below sees the new value. A second click on the same
        // building leaves it at -1, and no click sound is played.
        m_click_space_info = CityModel.GetOneSpaceInfo(building_pos);
        Hashtable force_hide = new Hashtable();
        force_hide.Add("force_hide", true);
        MsgManager.Broadcast(MsgHelper.Action("system", "action_main_scene_click_space"), force_hide);

        DoClickedTween(trans);

        if (m_click_space_info.m_type == (int)Enum_SpaceType.building)
        {
            if (m_last_click_pos != -1)
            {
                //这里计时器会被频繁停止
                MusicManager.Play(Enum_Music.dianjianzhu.ToString(), true, 1, false);
            }

            Hashtable param = new Hashtable();
            param.Add("pos_id", building_pos);
            MsgManager.Broadcast(MsgHelper.Action("system", "action_main_scene_click_building"), param);
        }
        else if (m_click_space_info.m_type == (int)Enum_SpaceType.build_block ||
            m_click_space_info.m_type == (int)Enum_SpaceType.pick_upable)
        {
            MusicManager.Play(Enum_Music.Click_Tree.ToString(), false, 1, false);
        }

        RenderView(map);

        yield return false;
    }

    /// <summary>
    /// Second click on the same building toggles its pop-up off. Any other click shows the mask,
    /// closes the pop-up of a different previous space and remembers this transform. The callback
    /// then runs by type: buildings open at once, build blocks only after the color tween is
    /// killed, and pick-up objects open at once while the tween plays for feedback. m_tween_on_play
    /// stops a new pick-up tween from starting before SetClickAble clears it.
    /// </summary>
    void DoClickedTween(Transform trans)
    {
        FreeObjHandle handle = trans.GetComponent<FreeObjHandle>();
        // The model is the child of main_root named after the built object of the handle's
        // building instance.
        Transform model = Util.GetTrans(Util.GetTrans(trans, "main_root"), handle.m_building_inst_obj.m_builded_obj.name);
        //main_root:spc_0(clone),obj_0(clone)[模型]

        if (m_last_click_pos == m_click_space_info.m_id 
            && m_click_space_info.m_type == (int)Enum_SpaceType.building
            && m_last_clicked_trans == trans)
        {
            MsgManager.Broadcast(MsgHelper.Action("BuildingBlockPop", "action_close"), null);
            handle.SetExpandMenu(false);
            m_last_click_pos = -1;
        }
        else
        {                
            //开启遮罩
            Hashtable temp2 = new Hashtable();
            temp2.Add("status", 1);
            MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"), temp2);

            //关闭上个气泡界面
            if (m_last_clicked_trans != null && m_last_click_pos != m_click_space_info.m_id)
            {
                MsgManager.Broadcast(MsgHelper.Action("BuildingBlockPop", "action_close"), null);
            }
            m_last_clicked_trans = trans;

            if (m_click_space_info.m_type == (int)Enum_SpaceType.building)
            {
                //立即回调
                OnTweenColorCallBack();
            }
            else if (m_click_space_info.m_type == (int)Enum_SpaceType.build_block)
            {
                //执行动画
                PlayAnimationOnClick(model, OnTweenColorCallBack);

            }
            else if (m_click_space_info.m_type == (int)Enum_SpaceType.pick_upable)
            {
                OnTweenColorCallBack();
                //可采集物
                if (!m_tween_on_play)
                {
                    m_tween_on_play = true;
                    //执行动画
                    PlayAnimationOnClick(model, SetClickAble);
                }
            }
            m_last_click_pos = m_click_space_info.m_id;

        }
    }

    /// <summary>
    /// Tints the first SpriteRenderer under tc from white to RGB 131,131,118 (about 0.51, 0.51,
    /// 0.46) in 0.2 seconds. Two yoyo loops darken and then restore it over 0.4 seconds in total,
    /// and call_back runs when the tween is killed. The scale is reset to one before the punch so
    /// that repeated clicks do not build up a scale offset. The punch uses m_last_clicked_trans,
    /// which DoClickedTween sets before calling.
    /// </summary>
    void PlayAnimationOnClick(Transform tc, TweenCallback call_back)
    {
        SpriteRenderer sr = Util.GetOneWidget<SpriteRenderer>(tc);
        Color32 color32 = new Color32(131, 131, 118, 255);
        Color end_color = new Color(color32.r/255f, color32.g / 255f, color32.b / 255f);
        sr.color = Color.white;
        Tweener tweener = sr.DOColor(end_color, 0.2f);
        tweener.SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).OnKill(call_back);

        m_last_clicked_trans.localScale = Vector3.one;
        m_last_clicked_trans.DOPunchScale(Vector3.one * 0.1f, 0.2f, 10);
    }

    void SetClickAble()
    {
        m_tween_on_play = false;
    }

    /// <summary>
    /// Always closes the mask first, even when no pop-up is chosen. An idle space opens
    /// CreateBuilding whatever its type. Otherwise buildings and pick-up objects open
    /// BuildingBlockPop, and build blocks open BuildingDetail. Any other type leaves service empty,
    /// and nothing is broadcast.
    /// </summary>
    void OnTweenColorCallBack()
    {
        //关闭遮罩
        MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), new Hashtable());

        //文字气泡界面
        Hashtable param = new Hashtable();
        param.Add("building_pos", m_click_space_info.m_id);
        param.Add("building_trans", m_last_clicked_trans);

        string service = string.Empty;
        switch (m_click_space_info.m_status)
        {
            case (int)Enum_SpaceState.idle:
                service = "CreateBuilding";
                break;
            default:
                {
                    if (m_click_space_info.m_type == (int)Enum_SpaceType.building || m_click_space_info.m_type == (int)Enum_SpaceType.pick_upable)
                    {
                        service = "BuildingBlockPop";
                    }
                    else if (m_click_space_info.m_type == (int)Enum_SpaceType.build_block)
                    {
                        service = "BuildingDetail";
                    }
                }
                break;
        }
        if (!string.IsNullOrEmpty(service))
        {
            MsgManager.Broadcast(MsgHelper.Action(service, "action_open"), param);
        }
    }
    

    IEnumerator action_reset_obj_color(Hashtable map)
    {
        RenderView(map);
        yield return false;
    }

    IEnumerator action_building(Hashtable map)
    {
        RenderView(map);
        yield return false;
    }

    IEnumerator action_select(Hashtable map)
    {
        RenderView(map);

        yield return false;
    }

    IEnumerator action_not_select(Hashtable map)
    {
        RenderView(map);
        yield return false;
    }

    IEnumerator action_select_erase_model(Hashtable map)
    {
        RenderView(map);
        yield return false;
    }

    /// <summary>
    /// Without scene_type the scene is taken to be MAIN_SCENE, so only an explicit FREEMAP_SCENE
    /// value renders the view.
    /// </summary>
    IEnumerator action_change_to_scene(Hashtable map)
    {
        int cur_scene = (int)Enum_SceneStat.MAIN_SCENE;
        if (map.ContainsKey("scene_type"))
        {
            cur_scene = (int)map["scene_type"];
        }

        //通知进入岛
        if (cur_scene == (int)Enum_SceneStat.FREEMAP_SCENE)
        {
            RenderView(map);
        }
        yield return false;
    }

    /// <summary>
    /// Both move actions forward the same map to action_move__d_place, marked with "building" true
    /// here and false in the _d variant, so one view handler serves both.
    /// </summary>
    IEnumerator action_move_moving_block(Hashtable map)
    {
        map.Add("building", true);
        MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_move__d_place"), map);
        yield return false;
    }

    IEnumerator action_move__d_moving_block(Hashtable map)
    {
        map.Add("building", false);
        MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_move__d_place"), map);
        yield return false;
    }

    IEnumerator action_move__d_place(Hashtable map)
    {
        RenderView(map);
        yield return false;
    }

    IEnumerator action_move_place_over(Hashtable map)
    {
        RenderView(map);
        yield return false;
    }

    IEnumerator action_edit_save(Hashtable map)
    {
        RenderView(map);
        yield return false;
    }

    IEnumerator action_edit_cancle(Hashtable map)
    {
        RenderView(map);
        yield return false;
    }

    IEnumerator action_edit_start(Hashtable map)
    {
        RenderView(map);
        yield return false;
    }

    /// <summary>
    /// Adds the current UserData.AllowMainSceneClickMenu result so that the view can re-enable or
    /// block menu clicks when editing ends.
    /// </summary>
    IEnumerator action_edit_end(Hashtable map)
    {
        AddParam(map, "allow_click_menu", UserData.AllowMainSceneClickMenu());
        RenderView(map);
        yield return false;
    }

    IEnumerator action_single_edit_begin(Hashtable map)
    {
        AddParam(map, "pos_id", map["pos_id"]);
        RenderView(map);
        yield return false;
    }    

    /// <summary>
    /// Re-runs action_edit_end on the current plugin with an empty map, which re-reads the click
    /// permission without any other edit state.
    /// </summary>
    IEnumerator action_refresh_allow_click_background(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_edit_end"), new Hashtable() { });
        yield break;
    }

    /// <summary>
    /// A background click in building mode is consumed here and reaches the view only while
    /// editing. Otherwise an empty map is broadcast to hide bubbles; unlike space clicks,
    /// force_hide is not set.
    /// </summary>
    IEnumerator action_map_background(Hashtable map)
    {
        //建造模式下，如果有岛中选中建筑，则放置到岛中
        if (BuildingMode == true)
        {
            if (EditModel.isEdit)
            {
                AddParam(map, "BuildingMode", true);
                RenderView(map);
            }
            yield break;
        }

        Hashtable hashtable = new Hashtable();
        //隐藏气泡
        MsgManager.Broadcast(MsgHelper.Action("system", "action_main_scene_click_space"), hashtable);

        RenderView(map);
        yield return false;
    }

    /// <summary>
    /// The first name parameter of the icon is its collect type. COIN becomes a coin resource
    /// reward, and any other type becomes an item whose id is the type itself. The amount is read
    /// with CollectNum before FreeMapCollect and the server request are run. The icon is destroyed
    /// and animated only when the synchronous request succeeds. Unity's Destroy takes effect at the
    /// end of the frame, so the transform can still be passed to the view in this frame.
    /// </summary>
    IEnumerator action__d_collect_icon(Hashtable map)
    {
        Hashtable force_hide = new Hashtable();
        force_hide.Add("force_hide", true);
        MsgManager.Broadcast(MsgHelper.Action("system", "action_main_scene_click_space"), force_hide);

        Transform trans = (Transform)map["button"];
        List<string> param_list = Util.GetParamList(trans.name);
        if (param_list.Count < 1)
        {
            Debuger.LogWarning("OnTweenColorCallBack last trans error: " + trans.name);
            yield break;
        }

        int type = int.Parse(param_list[0]);
        Reward reward = new Reward();
        if (type == (int)Enum_CollectResource.COIN)
        {
            //金币
            reward.m_type = (int)Enum_FightUnits.RES;
            reward.m_id = (int)Enum_Resource.coin;
        }
        else
        {
            //食物
            reward.m_type = (int)Enum_FightUnits.ITEM;
            reward.m_id = type;
        }
        int add = CityModel.CollectNum(type);
        reward.m_num = add;

        Debuger.Log("COLLect!! : " + param_list[0] + " num: " + reward.m_num);
        EffectModel.m_is_playing_tween = true;

        CityModel.FreeMapCollect(type);

        MdNetParam mdnp = CityModel.RequestCollectResource(type);
        yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
        int code = NetProtocol.GetErrCode(mdnp);
        if (code == (int)Enum_GameErrorCode.SUCEESS && trans != null)
        { 
            Destroy(trans.gameObject);
            AddParam(map, "icon", trans);
            AddParam(map, "type", type);
            AddParam(map, "num", add);
            RenderView(map);
        }

        yield return false;
    }

    //阶段切换
    IEnumerator action_age_change_end(Hashtable map)
    {
        RenderView(map);
        yield break;
    }

    //阶段切换
    IEnumerator action_age_change(Hashtable map)
    {
        RenderView(map);
        yield break;
    }

    /// <summary>
    /// 播放主城音乐
    /// </summary>
    IEnumerator action_check_music(Hashtable param)
    {
        MusicManager.Stop(Enum_Music.Start_to_Build.ToString());
        yield break;
    }

    /// <summary>
    /// Fades out start_music over the time it has left, at most 1 second. For example, a 30 second
    /// clip at 29.6 seconds gets 0.4 seconds, and one at 10 seconds gets 1 second. CheckMusic is
    /// paused during the fade and then restarted. Setting m_is_open makes its next pick
    /// main_scene1.
    /// </summary>
    IEnumerator action_stop_start_music(Hashtable param)
    {
        CancelInvoke("CheckMusic");
        MusicManager.Stop(Enum_Music.o_comming_attack.ToString());
        MusicManager.Stop(Enum_Music.main_scene1.ToString());
        MusicManager.Stop(Enum_Music.main_scene2.ToString());

        Dictionary<string, List<AudioSource>> music_list_dic = MusicManager.GetPlayingDic();
        if (music_list_dic.ContainsKey(Enum_Music.start_music.ToString()))
        {
            List<AudioSource> music_list = music_list_dic[Enum_Music.start_music.ToString()];

            if (music_list.Count > 0)
            {
                AudioSource music = music_list[0];

                float cur_time = music.time;
                float totle_time = music.clip.length;
                float need_play_time = Mathf.Min(totle_time - cur_time, 1);

                MusicManager.DynamicReduceMusicVolume(Enum_Music.start_music.ToString(), 0, need_play_time, 0);
                yield return new WaitForSeconds(need_play_time);
            }
        }
        InvokeRepeating("CheckMusic", 0.1f, 2f);
        m_is_open = true;//这轮播放已经被打断了

        yield break;
    }

    string m_plugin_path = "prefab/scene/FreeMap/";
    private bool m_can_stop_start_music = true;
    /// <summary>
    /// Rotation of the two main tracks; CheckMusic fills it with main_scene1 and main_scene2 when
    /// it is empty and only ever dequeues and re-enqueues, so both names stay in it.
    /// </summary>
    private Queue<string> m_music_queue = new Queue<string>();
    /// <summary>
    /// True when the next main track chosen should be main_scene1; cleared after that choice so
    /// that later picks go to main_scene2.
    /// </summary>
    private bool m_is_open = true;

    FreeMapCamera m_scene_camera;
    SpaceInfo m_click_space_info;
    /// <summary>
    /// Position id of the space whose pop-up was last opened; -1 after a toggle-off or a pop-up
    /// close.
    /// </summary>
    int m_last_click_pos;
    Transform m_last_clicked_trans = null;
    /// <summary>
    /// Guards the pick-up color tween so a new one cannot start until SetClickAble runs on kill.
    /// </summary>
    bool m_tween_on_play = false;
    string m_last_play_music = null;
    /// <summary>
    /// 检查是否播放
    /// </summary>
    private void CheckMusic()
    {
        Dictionary<string, List<AudioSource>> music_list_dic = MusicManager.GetPlayingDic();


        if (music_list_dic.ContainsKey(Enum_Music.start_music.ToString()) &&
            !WindowManager.GetAtive("Login"))
        {
            //循环背景音乐
            if (music_list_dic.ContainsKey(Enum_Music.main_scene1.ToString()) ||
                music_list_dic.ContainsKey(Enum_Music.main_scene2.ToString()))
            {
                MusicManager.Stop(Enum_Music.start_music.ToString());
            }
        }

        if (m_music_queue.Count == 0)
        {
            m_music_queue.Enqueue(Enum_Music.main_scene1.ToString());
            m_music_queue.Enqueue(Enum_Music.main_scene2.ToString());
        }
        if ((m_trans as Transform).gameObject.activeSelf == false)
        {
            CancelInvoke("CheckMusic");
            return;
        }

        // The unfriendly action list is filtered by config switches. The index only advances when
        // nothing is removed, so adjacent matches are all dropped. For example, [RallyWar,
        // RallyMonster, Attack] with rally animation off becomes [Attack].
        List<ActionDetail> detail = WatchTowerModel.GetUnfriendlyList();
        if (!ConfigUtil.GetBoolField(ConfigType.RALLY_WAR_ANIMATION))
        {
            //屏蔽集结战争动画
            for (int i = 0; i < detail.Count;)
            {
                if (detail[i].m_action_type == (int)Enum_ActionState.RallyWar
                    || detail[i].m_action_type == (int)Enum_ActionState.RallyMonster)
                {
                    detail.RemoveAt(i);
                    continue;
                }
                i++;
            }
        }
        if (!ConfigUtil.GetBoolField(ConfigType.ATTACK_ANIMATION))
        {
            //屏蔽攻击动画
            for (int i = 0; i < detail.Count;)
            {
                if (detail[i].m_action_type == (int)Enum_ActionState.Attack 
                    || detail[i].m_action_type == (int)Enum_ActionState.PIT_ATTACK)
                {
                    detail.RemoveAt(i);
                    continue;
                }
                i++;
            }
        }

        // When unfriendly actions remain, the attack warning starts if it is not already playing.
        // If it starts, the current main track is stopped. If it fails and the main track has also
        // stopped, that track is replayed.
        if (detail.Count > 0)
        {      
            if (!MusicManager.IsPlaying(Enum_Music.o_comming_attack.ToString()))
            {          
                if (MusicManager.Play(Enum_Music.o_comming_attack.ToString(), false, 1.0f, false))
                {                 
                    MusicManager.Stop(m_last_play_music);
                }
                else if (!MusicManager.IsPlaying(m_last_play_music))
                {
                    MusicManager.Play(m_last_play_music, false, 1.0f, false);
                }
            }

        }
        else
        {
            MusicManager.Stop(Enum_Music.o_comming_attack.ToString());

            if (!MusicManager.IsPlaying(m_last_play_music))
            {
              
                if (m_is_open)
                {
                    // Because the queue holds both names, cycling ends within two steps. For
                    // example, with the queue [scene2, scene1], scene2 moves to the back, then
                    // scene1 is taken and moved back to make [scene2, scene1] again. Playback
                    // starts at volume 0.05 and is passed to DynamicAddMusicVolume with 0.05 and
                    // 1.
                    while (true)
                    {
                        m_last_play_music = m_music_queue.Dequeue();
                        m_music_queue.Enqueue(m_last_play_music);
                        if (m_last_play_music == Enum_Music.main_scene1.ToString())
                        {
                            break;
                        }
                    }

                    MusicManager.Play(m_last_play_music, false, 0.05f, false);
                    MusicManager.DynamicAddMusicVolume(m_last_play_music, 0.05f, 1f, 0);
                    m_is_open = false;
                }
                else
                {
                    while (true)
                    {
                        m_last_play_music = m_music_queue.Dequeue();
                        m_music_queue.Enqueue(m_last_play_music);
                        if (m_last_play_music == Enum_Music.main_scene2.ToString())
                        {
                            break;
                        }
                    }

                    // If main_scene2 cannot be played, the next queued track, which is
                    // main_scene1, is tried with the same volume settings.
                    if (MusicManager.Play(m_last_play_music, false, 0.05f, false))
                    {
                        MusicManager.DynamicAddMusicVolume(m_last_play_music, 0.05f, 1f, 0);
                    }
                    else
                    {
                        m_last_play_music = m_music_queue.Dequeue();
                        m_music_queue.Enqueue(m_last_play_music);
                        if (MusicManager.Play(m_last_play_music, false, 0.05f, false))
                        {
                            MusicManager.DynamicAddMusicVolume(m_last_play_music, 0.05f, 1f, 0);
                        }
                    }
                }
            }
            else if (MusicManager.IsLoop(m_last_play_music))
            {
                MusicManager.SetLoop(m_last_play_music, false);
            }
        }
    }
}
