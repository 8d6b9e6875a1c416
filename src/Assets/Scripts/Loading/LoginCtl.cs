/*
 * Drives the login loading sequence as a long coroutine that resets client data, waits for
 * GameCenter sign-in and URL replacement, loads the local base meta, connects a socket and sends
 * an init request. It then downloads the base assets, loads the static tables, connects to the
 * user-linker endpoint, initialises the models, opens FreeMap, Main and Effect, and waits for
 * FreeMap to report that it has opened. Progress is reported by writing keys such as progress,
 * max_progress, rate and net into the shared map and calling PreRenderView. Failures go through
 * SetErrorWindow, which either starts account replacement or shows an error window whose OK
 * re-opens m_cur_plugin through action_error_commit.
 */
using UnityEngine;
using System.Collections;
using System;

public class LoginCtl : WindowBaseCtl {

    /// <summary>
    /// Maps each plugin name to false until its '&lt;plugin&gt;:action_open:end' message arrives,
    /// then to true; action_open finishes only once every value is true.
    /// </summary>
    private Hashtable m_waiting_plugin;
    private WWW m_down_result = null;
    /// <summary>
    /// Volume of the start music, raised by 0.1 per SetBGMVolume call and clamped to 1.
    /// </summary>
    private float m_bgm_volume = 0f;


    public static void Init() {

        // The message target is the type name with 'Ctl' removed, so LoginCtl listens as 'Login',
        // the same name SetErrorWindow and CheckSymeraAccountReplace broadcast to.
        string name = typeof(LoginCtl).ToString().Replace("Ctl", string.Empty);

        MsgManager.AddListener("system:game_load", MsgHelper.Action(name, "action_open"), true);
        MsgManager.AddListener(
            MsgHelper.Action("system", "action_maintain_over"),
            MsgHelper.Action(name, "action_maintain_over"),
            false
        );
    }

    public override IEnumerator action_init(Hashtable map) {

        // The base init is started as its own coroutine and is not awaited, so the models below
        // initialise in the same frame.
        StartCoroutine(base.action_init(map));
        ThreePartModel.Instance.Init();
        AudioModel.InitMusicData();
        yield return false;
    }

    public override IEnumerator action_open(Hashtable map) {

        BuglyAgent.AddSceneData("Advertise Id", Util.GetAdvertiseId());

        if (!Const.IS_RELEASE) {
            BuglyAgent.AddSceneData("Build Time", Util.SecToYMDHMS(Const.BUILD_VERSION_TIME));
        }

        // The data layer is torn down and re-initialised on every open, so a re-open after an
        // error or maintenance starts from fresh tables.
        DataManager.UnInit();
        GameData.Init();
        EquipData.Init();
        DocmData.Init();
        GuideModel.Init();
        DebugCommandModel.Init();
        MusicManager.Play(Enum_Music.start_music.ToString(), false, 1f);

        // Hashtable.Add throws if 'close_sound' is already present, so each open expects a map
        // that does not yet hold this key.
        map.Add("close_sound", true);
        yield return StartCoroutine(base.action_open(map));

        m_waiting_plugin = new Hashtable();

        ClearParam(map);

        // Phase one: the bar creeps from 0 at 0.04 per second toward a cap of 0.20 while sign-in
        // and URL replacement run; after 3 s it shows 0.12.
        int total_step = 3;
        AddParam(map, "step", total_step);
        AddParam(map, "rate", 0.04f);
        AddParam(map, "net", false);
        AddParam(map, "progress", 0.0f);
        AddParam(map, "max_progress", 0.20f);

        PreRenderView(map);

        // 连接GameCenter验证
        if (Const.WITH_GAME_CENTER) {

            // Polls every 0.1 s with no timeout, so loading waits here until GameCenter reports
            // the login done.
            CGameCenter.LogIn();

            while (true) {

                if (CGameCenter.IsLogInDone()) {
                    CGameCenter.SetLastUser();
                    break;
                }

                yield return new WaitForSeconds(0.1f);
            }
        }

        // Polls every 0.05 s until m_url_replace_over is set, with no timeout.
        UrlReplaceModel.StartReplaceUrl();
        while (!UrlReplaceModel.m_url_replace_over) {
            yield return new WaitForSeconds(0.05f);
        }

        // 账户绑定
        if (AccountUtil.IsAccountReplace) {
            // The replace flow runs in its own coroutine and this open ends; when the replacement
            // clears, that flow broadcasts action_error_commit, which re-opens m_cur_plugin.
            StartCoroutine(CheckSymeraAccountReplace());
            yield break;
        }

        // Load dbc
        if (!LoadLocalBaseMeta()) {
            SetErrorWindow(40001, true);
            yield break;
        }

        // The first connection uses the initial host and port; the user-linker endpoint replaces
        // it after the static files load.
        yield return StartCoroutine(SocketNet.Connect(Const.s_init_host, Const.s_init_port, false));

        TimerManager.SetGameTime(0);
        TimerManager.HasInitGameTime = false;

        // -1 puts UserData on no particular server before init; the player's real server and
        // kingdom are switched in after the static tables are loaded.
        MaintainModel.m_cur_sid = -1;

        UserData.SwitchServer(MaintainModel.m_cur_sid);
        UserData.SwitchKindom(MaintainModel.m_cur_sid);

        MdNetParam param = new MdNetParam(
            Const.s_static_url,
            "init",
            1,
            false, false, false, false, false
        );
        param.SetIsLogin();
        param.SetTimeOut(30);
        // key0 to key2 carry the account id, mail and password; key4 is "1" only for a new-game
        // account and empty otherwise.
        param.AddParam("key0", AccountUtil.AccountRid);
        param.AddParam("key1", AccountUtil.AccountMail);
        param.AddParam("key2", AccountUtil.AccountPassword);
        param.AddParam("key3", string.Empty);
        param.AddParam("key4", AccountModel.AccountNewGame ? "1" : string.Empty);

        // Phase two: the bar advances from 0.2 toward 0.8 while the init request runs.
        AddParam(map, "progress", 0.2f);
        AddParam(map, "max_progress", 0.8f);
        AddParam(map, "net", false);
        PreRenderView(map);

        yield return StartCoroutine(NetProtocol.SyncRequest(param));

        int ret = NetProtocol.GetErrCode(param, true);

        // An account replacement flagged during the request is routed through SetErrorWindow even
        // when ret is 0, which sends it to the replace flow rather than an error window.
        if (ret != 0 || AccountUtil.IsAccountReplace) {
            if (ret != 0) {
                LogManager.CBLog("[LoadingTrack]Load Init error:" + ret, true);
                UDPSender.sendMessage("[LoadingTrack]Load Init error:" + ret);
            }
            SetErrorWindow(ret, true);
            yield break;
        }

        int user_id = UserData.GetUserId();
        BuglyAgent.SetUserId(user_id.ToString());

        // 数据统计
        BuglyAgent.AddSceneData("Server Id", UserData.GetServerId().ToString());
        BuglyAgent.AddSceneData("Alliance Id", UserData.GetAllianceId().ToString());
        BuglyAgent.AddSceneData("Castle Level", BuildingModel.GetMaxLevel((int)BUILDING_TYPE.CASTLE).ToString());

        LogManager.CBLog("[LoadingTrack]Load Init suc, " + Time.realtimeSinceStartup, true);
        UDPSender.sendMessage("[LoadingTrack]Load Init suc, " + Time.realtimeSinceStartup);

        // While maintenance is RUNNING or ACTIVATE, loading stops here and the data layer is told
        // to update maintenance; the system maintain-over message later reaches
        // action_maintain_over, which re-opens m_cur_plugin.
        MaintainInfo maintain = MaintainModel.GetMaintain();
            if (maintain.m_status == (int)MAINTAIN_STATUS.RUNNING ||
                maintain.m_status == (int)MAINTAIN_STATUS.ACTIVATE) {
                MsgManager.Broadcast(
                    MsgHelper.Action("data", "action_op_new_maintain_update"),
                    new Hashtable()
                );

                yield break;
            }

        Const.WITH_APPSFLYER = (UserData.GetAppflyerFlag() == 1 ? true : false);
        if (Const.WITH_APPSFLYER) {
            AppsFlyer.AppLaunch();
        }

        // Builds the asset groups to fetch before play: the current doc, lake and sub-doc files
        // under static_files, plus FreeMap scene resources for non-new players at MARCH age. On a
        // shared key the lists are concatenated, so static_files [doc, lake, sub_doc] plus
        // FreeMap's static_files [x] gives four names.
        Hashtable hash_param = new Hashtable();
        var static_file_name_list = new System.Collections.Generic.List<string>();
        static_file_name_list.Add(LoginModel.GetCurDocName());
        static_file_name_list.Add(LoginModel.GetLakeName());
        static_file_name_list.Add(LoginModel.GetCurSubDocName());
        var asset_key_dic = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();
        asset_key_dic.Add("static_files", static_file_name_list);
        // 免新手引导
        if (GuideModel.IsNewUser() == false && PlayerModel.Age() == (int)PLAYER_AGE.MARCH) {
            var temp_dic = PreAssetDownLoadModel.GetSceneResource("FreeMap");
            foreach (var kv in temp_dic) {
                if (!asset_key_dic.ContainsKey(kv.Key)) {
                    asset_key_dic.Add(kv.Key, kv.Value);
                } else {
                    var name_list = asset_key_dic[kv.Key];
                    name_list.AddRange(kv.Value);
                    asset_key_dic[kv.Key] = name_list;
                }
            }
        }
        hash_param.Add("asset_key_dic", asset_key_dic);
        AssetUpdateManager.LoadMeta(hash_param);

        if (!AssetUpdateManager.IsFinishedBaseUpdate()) {
            float cur_min_progress = 0.2f;
            float cur_max_progress = 0.8f;
            int loaded_size = 0;
            int loaded_size_new = 0;
            int total_size = 0;
            // Every 0.05 s it reads loaded and total bytes and caps the bar by linear
            // interpolation, restarting from 0.2 at rate 0.001. For example, 30 MB of 60 MB gives
            // 0.2 + 0.6 / 60 × 30 = 0.5, and extra_info shows "30.00MB/60.00MB".
            while (true) {
                AssetUpdateManager.GetUpdateProgress(ref loaded_size_new, ref total_size);
                // Keeps the displayed loaded size from moving backwards if a later reading is
                // smaller.
                if (loaded_size_new >= loaded_size)
                {
                    loaded_size = loaded_size_new;
                }
                AddParam(map, "loaded_size", loaded_size);
                AddParam(map, "total_size", total_size);
                float cur_load_progress = cur_min_progress + (cur_max_progress - cur_min_progress) / total_size * loaded_size;
                AddParam(map, "progress", cur_min_progress);
                AddParam(map, "rate", 0.001f);
                AddParam(map, "max_progress", cur_load_progress);
                AddParam(map, "net", false);
                AddParam(map, "extra_info", "   " + (loaded_size / 1024f / 1024f).ToString("f2") + "MB/" + (total_size / 1024f / 1024f).ToString("f2") + "MB");
                PreRenderView(map);
                if (AssetUpdateManager.IsFinishedBaseUpdate()) {
                    yield return new WaitForSeconds(0.05f);
                    break;
                }
                yield return new WaitForSeconds(0.05f);
            }
        }

        LogManager.CBLog("[LoadingTrack]Downlaod package suc, " + Time.realtimeSinceStartup, true);
        UDPSender.sendMessage("[LoadingTrack]Downlaod package suc, " + Time.realtimeSinceStartup);

        // In Unity a destroyed MonoBehaviour compares equal to null, so the sequence stops here if
        // the controller was destroyed while the download loop was yielding.
        if (this == null) {
            Debug.LogError("reloading");
            yield break;
        }

        // Lua packages are loaded only after the base update has finished.
        MainLua.LoadAllPkg();

        // 优先加载引擎需要的表，其他表交由各自系统加载
        if (!LoadStaticFiles()) {
            SetErrorWindow(40001, true);
            yield break;
        }

        // The socket is pointed at the endpoint from UserLinkerModel; new users skip the
        // connection, and further down their socket is disconnected.
        string host = string.Empty;
        int port = 0;
        UserLinkerModel.GetServerEndPoint(ref host, ref port);
        Debuger.Log("[Connect user linker]:" + host + ":" + port);
        SocketNet.SetHost(host, port);
        if (GuideModel.IsNewUser() == false) {
            yield return StartCoroutine(SocketNet.Connect(string.Empty, 0, false));
        }

        PlayerDetail player_detail = PlayerModel.GetSelfPlayerDetail();
        // The server and kingdom come from the self player's detail, which replaces the -1 set
        // before init.
        UserData.SwitchServer(player_detail.m_svr_id);
        UserData.SwitchKindom(PlayerModel.GetSelfPlayerDetail().m_kindom_id);

        // Phase three: the bar moves from 0.8 toward 0.99 while models initialise and the plugins
        // open.
        AddParam(map, "progress", 0.8f);
        AddParam(map, "max_progress", 0.99f);
        AddParam(map, "net", false);
        PreRenderView(map);

        // From here on, localized labels are resolved through DocmData, whose doc table was loaded
        // by LoadStaticFiles.
        BaseLocalize.SetGet(DocmData.GetLabel);

        // Runs after the server switch because MapModel takes the current server id.
        ModelInit();

        MdUtil.RequestUpdate();
        MATStat.TrackDailyFirstOpen();

        // A new table is built because AddWaitPlugin uses Hashtable.Add, which would throw on a
        // name left from an earlier open. Only FreeMap is tracked, and it is registered before the
        // broadcasts so its end message has a listener.
        m_waiting_plugin = new Hashtable();
        AddWaitPlugin("FreeMap");
        // New users stop background downloads, reset the main-scene task config and close the
        // socket; everyone else keeps downloading.
        if (GuideModel.IsNewUser()) {
            AssetUpdateManager.SetStopDownload(true);
            ConfigUtil.ModifyField(ConfigType.MAIN_SCENE_TASK, new JSONObject(true));
            SocketNet.Disconnect();
        } else {
            AssetUpdateManager.SetStopDownload(false);
        }

        // 过滤掉无意义meta
        AssetUpdateManager.FilterNoBaseMeta();

        ConfigUtil.ResetUserConfig();
        UserData.ShowKvkEvent = ConfigUtil.GetBoolField(ConfigType.KVK_EVNT_ANIM_OPEN);
        Hashtable hash = new Hashtable();
        hash.Add("login", true);
        MsgManager.Broadcast(MsgHelper.Action("FreeMap", "action_open"), hash);
        MsgManager.Broadcast(MsgHelper.Action("Main", "action_open"), hash);
        MsgManager.Broadcast(MsgHelper.Action("Effect", "action_open"), hash);

        // Polls every 0.05 s with no timeout; a tracked plugin that never sends its end message
        // keeps the loading screen up.
        while (true) {
            bool all_over = true;
            foreach (DictionaryEntry de in m_waiting_plugin) {
                bool over = (bool)de.Value;
                if (!over) {
                    all_over = false;
                }
            }

            if (all_over) {
                break;
            }

            yield return new WaitForSeconds(0.05f);
        }

        LogManager.CBLog("[LoadingTrack]login over, " + Time.realtimeSinceStartup, true);
        UDPSender.sendMessage("[LoadingTrack]login over, " + Time.realtimeSinceStartup);

        // SetBGMVolume and LoginView.OnApplicationPause both read this flag.
        DataManager.LoginOver = true;

        yield return new WaitForSeconds(0.05f);

        MsgManager.Broadcast(
            MsgHelper.Action("system", "load_over"),
            new Hashtable()
        );

        // Closes the current plugin, which by the name derived in Init is this controller's own
        // window.
        MsgManager.Broadcast(
            MsgHelper.Action(m_cur_plugin, "action_close"),
            new Hashtable()
        );

        MdUtil.RequestUpdate();

        yield return false;
    }

    /// <summary>
    /// 加载静态数据
    /// </summary>
    private bool LoadStaticFiles() {

        // Tables load in a fixed order; game, doc, equip and lake are required and return false on
        // failure, while sub_game and sub_doc only log. Each byte buffer is dropped after parsing,
        // and a GC at the end reclaims them.
        Load load = new Load("static_files", "game.bytes.txt");
        if (load.bytes == null || !DataManager.LoadStaticDataPB(load.bytes)) {
            LogManager.CBLog("[LoadingTrack]Load game error, " + Time.realtimeSinceStartup, true);
            UDPSender.sendMessage("[LoadingTrack]Load game error, " + Time.realtimeSinceStartup);
            Debuger.LogError("[init]Load game data failed");
            return false;
        }
        load.bytes = null;

        Load load_sub_game = new Load("static_files", "sub_game.bytes.txt");
        if (load_sub_game.bytes == null || !DataManager.LoadStaticDataPB(load_sub_game.bytes)) {
            Debuger.LogError("[init]Load sub_game data failed");
        }
        load_sub_game.bytes = null;

        string doc_name = LoginModel.GetCurDocName();
        Load doc_load = new Load("static_files", doc_name);
        if (doc_load.bytes == null || !DataManager.LoadStaticDataPB(doc_load.bytes)) {
            LogManager.CBLog("[LoadingTrack]Load doc error, " + doc_name + ", " + Time.realtimeSinceStartup, true);
            UDPSender.sendMessage("[LoadingTrack]Load doc error, " + doc_name + ", " + Time.realtimeSinceStartup);
            Debuger.LogError("[init]Load doc data failed");
            return false;
        }
        doc_load.bytes = null;

        string sub_doc_name = LoginModel.GetCurSubDocName();
        Load sub_doc_load = new Load("static_files", sub_doc_name);
        if (sub_doc_load.bytes == null || !DataManager.LoadStaticDataPB(sub_doc_load.bytes)) {
            Debuger.LogError("[init]Load sub_doc data failed");
        }
        sub_doc_load.bytes = null;

        Load export_load = new Load("static_files", "equip.bytes.txt");
        if (export_load.bytes == null || !DataManager.LoadStaticDataPB(export_load.bytes)) {
            LogManager.CBLog("[LoadingTrack]Load equip error, " + Time.realtimeSinceStartup, true);
            UDPSender.sendMessage("[LoadingTrack]Load equip error, " + Time.realtimeSinceStartup);
            Debuger.LogError("[init]Load euip data failed");
            return false;
        }
        export_load.bytes = null;

        string lake_name = LoginModel.GetLakeName();
        Load lake_load = new Load("static_files", lake_name);
        if (lake_load.bytes != null) {
            // Lake data is stored under a per-server table name; server 12 gives "op_12_all_lake".
            DataManager.LoadLocalTable("op_" + UserData.GetServerId() + "_all_lake", lake_load.bytes);
        } else {
            LogManager.CBLog("[LoadingTrack]Load lake error, " + lake_name + ", " + Time.realtimeSinceStartup, true);
            UDPSender.sendMessage("[LoadingTrack]Load lake error, " + lake_name + ", " + Time.realtimeSinceStartup);
            Debuger.LogError("[init]Load lake data failed");
            return false;
        }

        GC.Collect();
        return true;
    }

    /// <summary>
    /// 加载数据
    /// </summary>
    private IEnumerator DownloadData(string url) {
        WWW www = null;
        float begin_time = Time.realtimeSinceStartup;
        float curr_time = begin_time;
        bool is_time_out = false;

        if (!string.IsNullOrEmpty(url)) {
            www = new WWW(url);


            while (!www.isDone && !is_time_out) {
                curr_time = Time.realtimeSinceStartup;

                if (curr_time - begin_time > 20) {
                    Debuger.LogError(
                        "[download time out]cost: " + (curr_time - begin_time) +
                        ", url:" + url
                    );
                    is_time_out = true;
                }
                yield return null;
            }

            if (www.error != null || is_time_out) {
                Debuger.LogError(
                    Time.realtimeSinceStartup + ":[download error]: " + url + 
                    " , err= " + www.error + " , time_out= " + is_time_out
                );
            } else {
                m_down_result = www;
                Debuger.Log(
                    Time.realtimeSinceStartup + ":[download suc]: " + url + 
                    " , len= " + www.text.Length
                );
                yield return new WaitForSeconds(0.01f);
            }
        }
    }

    /// <summary>
    /// 加载dbc
    /// </summary>
    private bool LoadLocalBaseMeta() {
        // Non-release builds read a file named from the BACKSTAGE_SELECT enum, "base_meta_<enum
        // name>.json.txt", while release builds always read base_meta.json.txt. The file is
        // decrypted, parsed as JSON and stored as op_meta; invalid JSON returns false, and the
        // caller then shows error 40001.
        string country = "base_meta_" + ((BACKSTAGE_SELECT_TYPE)Const.BACKSTAGE_SELECT).ToString();
        string base_meta_name = country + ".json.txt";
        if (Const.IS_RELEASE)
        {
            base_meta_name = "base_meta.json.txt";
        }
        string full_path = AssetUpdateManager.ASSETS_RELEASE_PATH + base_meta_name;
        string meta_s = CFileUtil.LoadDecryptString(full_path);
        JSONObject meta_json = new JSONObject(meta_s);
        if (!JSONObject.IsValid(meta_json)) {
            Debug.LogError("Load meta failed:" + full_path);
            return false;
        }
        DataManager.LoadLocalTable("op_meta", meta_json);
        return true;
    }

    /// <summary>
    /// Each call raises the volume by 0.1 up to 1, so ten calls go from 0 to full. The repeating
    /// invoke is cancelled when a call finds the volume already at 1 or login over, and that call
    /// still applies the clamped volume.
    /// </summary>
    public void SetBGMVolume() {
        if (m_bgm_volume >= 1f || DataManager.LoginOver) {
            CancelInvoke("SetBGMVolume");
        }

        m_bgm_volume += 0.1f;

        if (m_bgm_volume >= 1f) {
            m_bgm_volume = 1f;
        }

        MusicManager.SetMusicVolume(Enum_Music.start_music.ToString(), m_bgm_volume);
    }

    /// <summary>
    /// Initialises the game models in a fixed order. PlayerModel and ActionModel are cleared rather
    /// than initialised, and MapModel is bound to the server id switched in just before.
    /// </summary>
    private void ModelInit() {
        AudioModel.Init();

        IapUtil.Initialize();
        CityModel.Init();
        MapModel.Init();
        MapModel.SetMapSvrId(UserData.GetServerId());
        TaskModel.Init();
        EquipmentModel.Init();
        ReportModel.Init();
        PlayerModel.Clear();
        ActionModel.Clear();
        MailModel.Init();
        TipModel.Init();
        RewardShowModel.Init();
        DragonModel.Init();
        MainModel.Init();
        EventModel.Initialize();

        AllianceModel.Initialize();
        ChatModel.Initialize();
        EditModel.Init();
        Md5Model.Init();
        BuildingModel.Init();
        ServerModel.Init();
        EffectModel.Init();
        AccountModel.Init();
        ResearchModel.Init();
        BroadcastModel.Init();
        GuideModel.Init();
        MarchSelectModel.Init();
        BlackListModel.Init();
        SpecialGuideModel.Init();
        PopWindowModel.Init();
        MaskModel.Init();
        PopQueueModel.Init();
        MainSceneModel.Init();

        CoordJumpModel.Init();

        DragonTrialModel.Init();

        NetParamCtlModel.Init();

        PreAssetDownLoadModel.Init();

        UserLinkerModel.Init();

        ThemeEventModel.Init();

        NotificationCtl.Init();
    }

    /// <summary>
    /// 检查账号替换
    /// </summary>
    public IEnumerator CheckSymeraAccountReplace() {

        // Opens the account input window in change mode and polls at each end of frame until
        // IsAccountReplace clears, then broadcasts Login action_error_commit to re-open
        // m_cur_plugin.
        if (AccountUtil.IsAccountReplace) {
            Hashtable account_param = new Hashtable();
            account_param.Add("page_state", ACCOUNT_INPUT_TYPE.CHANGE_PAGE_TYPE);
            MsgManager.Broadcast(
                MsgHelper.Action("AccountInput", "action_open"),
                account_param
            );

            while (true) {
                if (!AccountUtil.IsAccountReplace) {
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
            MsgManager.Broadcast(MsgHelper.Action("Login", "action_error_commit"), null);
        }

        yield break;
    }

    public override IEnumerator action_close(Hashtable map) {
        // Stops the start music through FreeMap before rendering the closed view.
        MsgManager.Broadcast(
            MsgHelper.Action("FreeMap", "action_stop_start_music"),
            null
        );
        RenderView(map);
        yield break;
    }

    public IEnumerator action_error_commit(Hashtable map) {
        Debuger.LogWarning("action_error_commit --");
        // This is the OK callback of the error window and the end of the account-replace flow, so
        // either one restarts m_cur_plugin.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), new Hashtable());
        yield return false;
    }

    /// <summary>
    /// Out-of-date version, locked or non-existent login codes, or a pending account replacement,
    /// start the replace-account flow instead of showing an error. Otherwise an error window opens;
    /// with use_default its content is account label 10000 and its title is label 124, replacing
    /// the code's own description.
    /// </summary>
    private void SetErrorWindow(int ret, bool use_default) {
        if (ret == (int)SEVERITY_CODE.USER_HOST_VER_OUT_DATE ||
            ret == (int)SEVERITY_CODE.USER_ID_VER_OUT_DATE ||
            ret == (int)SEVERITY_CODE.LOGIN_ID_LOCK ||
            ret == (int)SEVERITY_CODE.LOGIN_NOT_EXIST || AccountUtil.IsAccountReplace ) {

            AccountUtil.ReplaceAccount();
            StartCoroutine(CheckSymeraAccountReplace());
            return;
        }

        Hashtable table = new Hashtable();

        string ret_str = DocmData.GetErrorDesc(ret);
        if (use_default) {
            ret_str = LoginModel.GetAccountErrLabel(10000);
            string err_str = LoginModel.GetAccountErrLabel(124);
            table.Add("err_title", err_str);
        }

        table.Add("status", 0);
        table.Add("content", ret_str);
        table.Add("ok_callback", MsgHelper.Action("Login", "action_error_commit"));

        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), table);
    }

    private void AddWaitPlugin(string plugin) {
        // For FreeMap the listener waits on "FreeMap:action_open:end"; Hashtable.Add throws if the
        // name is already being waited on.
        m_waiting_plugin.Add(plugin, false);
        MsgManager.AddListener(
            plugin + ":action_open:end",
            PluginInitCallBack
        );
    }

    /// <summary>
    /// Marks the named plugin done by replacing its entry with true, then removes its listener;
    /// names that are not being waited on are ignored.
    /// </summary>
    private void PluginInitCallBack(Hashtable map) {
        string plugin = (string)map["plugin"];

        if (m_waiting_plugin.ContainsKey(plugin)) {
            m_waiting_plugin.Remove(plugin);
            m_waiting_plugin.Add(plugin, true);

            MsgManager.RemoveListener(
                plugin + ":action_open:end",
                PluginInitCallBack
            );
        }
    }

    public void action_maintain_over(Hashtable map) {
        // Re-opens m_cur_plugin once maintenance ends, restarting the whole load.
        MsgManager.Broadcast(
            MsgHelper.Action(m_cur_plugin, "action_open"),
            new Hashtable()
        );
    }
}
