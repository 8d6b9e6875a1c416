/*
 * Covers the screen with a cloud animation while the game moves from one set of panels to another.
 * view_open plays the clouds in and waits for part of the tween. It then broadcasts the given
 * close actions and pre-downloads the assets the target scene needs. Next it broadcasts the open
 * actions and waits until each one reports back through an ":end" message, and only then
 * broadcasts its own close. view_close plays the clouds back out and hides the root.
 * PreAssetDownload and ShowLoadProgress run side by side and share the size counters and
 * m_has_finish, which is the handshake that ends the download wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CloudView : WindowBaseView
{
    private UIPlayTween m_tweener;
    private InstantianObjList list_item_list = new InstantianObjList();
    private NeedTrans m_need_trans;

    /// <summary>
    /// Names of the open actions that have not yet sent their ":end" message. view_open refills it
    /// and polls until it is empty, and ActionEnd removes entries.
    /// </summary>
    private List<string> m_last_action = new List<string>();

    private List<UITweener> m_cloud_line_tweener = new List<UITweener>();
    /// <summary>
    /// Longest unscaled duration among the cloud tweeners, measured in view_init before
    /// SetAnimationTime shrinks them, so m_wait_time * m_close_rate equals the longest scaled
    /// duration.
    /// </summary>
    private float m_wait_time = 0;
    private float m_close_rate = 0.3f;

    public override void view_init(Hashtable map)
    {
        Debuger.LogWarning("CloudView view_init.");
        m_ui_container.Prepare("cloud_left",
                               "cloud_right",
                               "cloud_under",
                               "load_progress_root");

        // The scene resource config maps a scene name to packages, and each package to a list of
        // asset names, which PreAssetDownload reads. The text asset is released once it has been
        // parsed.
        TextAsset textAsset = Resources.Load("Config/scene_resources") as TextAsset;
        m_scene_resource_json = new JSONObject(textAsset.text);
        Resources.UnloadAsset(textAsset);

        #region 获取两个云动画动画配置
        // Only direct children of each cloud root are checked. Children without a UITweener are
        // skipped. Every tweener found also raises m_wait_time if it is longer.
        Transform trans_lt = m_ui_container["cloud_left"].transform;
        int count = trans_lt.childCount;
        for (int i = 0; i < count ; i++)
        {
            UITweener tweener = trans_lt.GetChild(i).GetComponent<UITweener>();
            if (tweener != null)
            {
                m_cloud_line_tweener.Add(tweener);
                if (tweener.duration > m_wait_time)
                {
                    m_wait_time = tweener.duration;
                }
            }
        }

        Transform trans_rt = m_ui_container["cloud_right"].transform;
        count = trans_rt.childCount;
        for (int i = 0; i < count; i++)
        {
            UITweener tweener = trans_rt.GetChild(i).GetComponent<UITweener>();
            if (tweener != null)
            {
                m_cloud_line_tweener.Add(tweener);
                if (tweener.duration > m_wait_time)
                {
                    m_wait_time = tweener.duration;
                }
            }
        }
        #endregion

        // The UIPlayTween component must be on this object. It drives the whole window root
        // forward on open and backward on close.
        m_tweener = this.GetComponent<UIPlayTween>();
        m_tweener.tweenTarget = m_trans.gameObject;
        // Shortens every cloud tween to m_close_rate of its length once. For example, a 2 s tween
        // becomes 0.6 s, and the waits below use 2 * 0.3 = 0.6 s to match.
        SetAnimationTime(false);

        window_depth = Const.LAYER_BASIC + 86;
    }

    public override IEnumerator view_open(Hashtable map)
    {
        Debuger.LogWarning("CloudView view_open.");
        // 如果之前在关闭中则取消
        StopCoroutine("view_close");
        m_ui_container.root.active = true;
        m_ui_container["load_progress_root"].active = false;

        // action_param, action_list and action_close_list are required, and if any is missing the
        // view closes itself at once. action_param_list and call_back_action are optional and
        // default to empty.
        Hashtable action_param = (Hashtable)map["action_param"];
        if (action_param == null)
        {
            MsgManager.Broadcast(MsgHelper.Action("Cloud", "action_close"), new Hashtable());
            yield break;
        }

        List<string> action_list = (List<string>)action_param["action_list"];
        if (action_list == null)
        {
            MsgManager.Broadcast(MsgHelper.Action("Cloud", "action_close"), new Hashtable());
            yield break;
        }

        List<Hashtable> action_param_list = new List<Hashtable>();
        if (action_param.Contains("action_param_list"))
        {
            action_param_list = (List<Hashtable>)action_param["action_param_list"];
        }

        Hashtable call_back_action = new Hashtable();
        if (action_param.Contains("call_back_action"))
        {
            call_back_action = (Hashtable)action_param["call_back_action"];
        }

        List<string> action_close_list = (List<string>)action_param["action_close_list"];
        if (action_close_list == null)
        {
            MsgManager.Broadcast(MsgHelper.Action("Cloud", "action_close"), new Hashtable());
            yield break;
        }
        
        // Filled before any ":end" listener is added, so an action that finishes right away still
        // finds its entry to remove.
        m_last_action.Clear();
        m_last_action.AddRange(action_list);

        m_tweener.Play(true);
        m_ui_container["cloud_under"].clickable = true;
        // The extra frame's deltaTime makes sure the clouds have fully closed in before the old
        // panels are closed behind them.
        yield return new WaitForSeconds(m_wait_time * m_close_rate + Time.deltaTime);

        // 先关闭打开的面板
        for (int i = 0; i < action_close_list.Count; ++i)
        {
            MsgManager.Broadcast(action_close_list[i], new Hashtable());
        }

        // 加载相应资源
        string new_scene = (string)action_param["new_scene"];
        // Does not return until the progress bar has reached 100% or was never shown, so new
        // scenes open only after their assets are present.
        yield return StartCoroutine(PreAssetDownload(new_scene));

        // 加载世界切换相应数据
        if (new_scene == "WorldMap")
        {
            // If the lake table for the current map server is not loaded, the same server id is
            // set again through MapModel.SetMapSvrId.
            int svr_id = MapModel.GetMapSvrId();
            DataTable dt = DataManager.GetTable("op_" + svr_id + "_all_lake");
            if (dt == null)
            {
                MapModel.SetMapSvrId(MapModel.GetMapSvrId());
            }
        }

        for (int i = 0; i < action_list.Count; ++i)
        {
            Hashtable new_param = new Hashtable();
            // When action_param_list is given, it is indexed in step with action_list and must be
            // at least as long. Otherwise every action gets an empty Hashtable.
            if (action_param_list.Count > 0)
            {
                new_param = action_param_list[i];
            }
            // The listener is registered before the broadcast so that an action which ends during
            // the broadcast itself is still caught.
            MsgManager.AddListener(action_list[i] + ":end", ActionEnd);
            MsgManager.Broadcast(action_list[i], new_param);
        }

        yield return new WaitForSeconds(Time.deltaTime);
        // Checks once per frame. If an opened action never sends its ":end" message, this loop
        // never exits and the clouds stay up.
        while (m_last_action.Count > 0)
        {
            yield return null;
        }

        yield return new WaitForSeconds(Time.deltaTime);
        MsgManager.Broadcast(MsgHelper.Action("Cloud", "action_close"), new Hashtable());

        foreach (DictionaryEntry de in call_back_action)
        {
        }
        yield return false;
    }

    public override IEnumerator view_close(Hashtable map)
    {
        // Reverses the cloud tween and waits the same scaled time before hiding the root, so the
        // hide happens after the clouds have left.
        m_tweener.Play(false);
        m_ui_container["cloud_under"].clickable = false;
        yield return new WaitForSeconds(m_wait_time * m_close_rate);
        Debuger.Log("CloudView active false.");
        m_ui_container.root.active = false;
    }

    /// <summary>
    /// Matches by prefix: the first pending action whose name starts with map["plugin"] is removed,
    /// together with its listener. If two pending actions share that prefix, each ":end" message
    /// clears only one of them.
    /// </summary>
    void ActionEnd(Hashtable map)
    {
        string act_plugin = (string)map["plugin"];
        for (int i = 0; i < m_last_action.Count; ++i)
        {
            string act = m_last_action[i];
            if (act.StartsWith(act_plugin))
            {
                MsgManager.RemoveListener(act + ":end", ActionEnd);
                m_last_action.RemoveAt(i);
                break;
            }
        }
    }

    // 设置动画播放时间 forward 为 true 播放关闭构造，false 为播放打开动画
    private void SetAnimationTime(bool forward = true)
    {
        // Each call scales durations again, so two calls in the same direction compound. true
        // divides by m_close_rate and false multiplies by it, so a matching pair restores the
        // original lengths.
        for (int i = 0; i < m_cloud_line_tweener.Count; i++)
        {
            if (forward)
            {
                m_cloud_line_tweener[i].duration = m_cloud_line_tweener[i].duration / m_close_rate;
            }
            else
            {
                m_cloud_line_tweener[i].duration = m_cloud_line_tweener[i].duration * m_close_rate;
            }
        }
    }

    #region 加载相关数据
    // 将进入下个界面需要下载资源预加载
    List<PreAsset> m_preasset_list = new List<PreAsset>();
    /// <summary>
    /// Set by ShowLoadProgress once the bar has finished or is not needed. PreAssetDownload waits
    /// on it after its own polling loop ends.
    /// </summary>
    bool m_has_finish = false;
    /// <summary>
    /// Sums of AssetInfo.m_size over the queued assets. The progress text divides them by 1024
    /// twice and labels the result MB.
    /// </summary>
    long m_load_total_size = 0;
    long m_load_cur_size = 0;
    struct PreAsset
    {
        public string m_pkg_name;
        public string m_asset_name;
        public AssetInfo m_ai;
    }

    JSONObject m_scene_resource_json = new JSONObject(JSONObject.Type.OBJECT);

    IEnumerator PreAssetDownload(string new_scene)
    {
        // Counters are reset on every call because the view is reused for each transition.
        m_load_total_size = 0;
        m_load_cur_size = 0;
        List<PreAsset> resource_list = new List<PreAsset>();
        // 固定资源
        if (m_scene_resource_json.HasField(new_scene))
        {
            JSONObject scene_pkg_json = m_scene_resource_json[new_scene];
            // For each package listed under the scene, only assets not yet downloaded are queued.
            // An asset with no AssetInfo is logged and skipped, so it is never waited for.
            for (int i = 0, imax = scene_pkg_json.keys_count; i < imax; ++i)
            {
                string key = scene_pkg_json.keys_at(i);
                JSONObject scene_json = scene_pkg_json[key];
                for (int j = 0, jmax = scene_json.list_count; j < jmax; ++j)
                {
                    string resource_name = scene_json[j].str;
                    if (!AssetUpdateManager.IsAssetDownloaded(key, resource_name, false, 10))
                    {
                        PreAsset pa = new PreAsset();
                        pa.m_pkg_name = key;
                        pa.m_asset_name = resource_name;
                        pa.m_ai = AssetUpdateManager.GetAssetInfo(pa.m_pkg_name, pa.m_asset_name);
                        if (pa.m_ai != null)
                        {
                            resource_list.Add(pa);
                        }
                        else
                        {
                            UnityEngine.Debug.LogError("PreAssetDownload Error:" + key + ", " + resource_name);
                        }
                    }
                }
            }
        }

        if (new_scene == "WorldMap")
        {
            #region 匹配相应端的湖
            int svr_id = MapModel.GetMapSvrId();
            // Lake file name for the current map server; for example, server 12 gives
            // "op_12_all_lake.bytes.txt".
            string lake_file = "op_" + svr_id + "_all_lake.bytes.txt";

            if (!AssetUpdateManager.IsAssetDownloaded("static_files", lake_file, false, 10))
            {
                PreAsset pa = new PreAsset();
                pa.m_pkg_name = "static_files";
                pa.m_asset_name = lake_file;
                pa.m_ai = AssetUpdateManager.GetAssetInfo(pa.m_pkg_name, pa.m_asset_name);
                if (pa.m_ai != null)
                    resource_list.Add(pa);
            }
            #endregion

            #region 匹配相应端的王城
            int throne_id = ServerModel.GetSerManorResId(MapModel.GetMapSvrId());
            string m_asset_path = "prefab/scene/WorldMap/Prefab/";
            //两种包都要检查 图标和特效
            string rst = "" + 8 + "-" +20 + "-" + throne_id;

            if (!AssetUpdateManager.IsAssetDownloaded("asset_bundle", m_asset_path + rst, false, 10))
            {
                PreAsset pa = new PreAsset();
                pa.m_pkg_name = "asset_bundle";
                pa.m_asset_name = m_asset_path + rst;
                pa.m_ai = AssetUpdateManager.GetAssetInfo(pa.m_pkg_name, pa.m_asset_name);
                if(pa.m_ai != null)
                    resource_list.Add(pa);
            }
            string rst_anim = "" + 8 + "-" + 20 + "-" + throne_id+"a1";
            if (!AssetUpdateManager.IsAssetDownloaded("asset_bundle", m_asset_path + rst_anim, false, 10))
            {
                PreAsset pa = new PreAsset();
                pa.m_pkg_name = "asset_bundle";
                pa.m_asset_name = m_asset_path + rst_anim;
                pa.m_ai = AssetUpdateManager.GetAssetInfo(pa.m_pkg_name, pa.m_asset_name);
                if (pa.m_ai != null)
                    resource_list.Add(pa);
            }
            #endregion
        }

        // The full size is summed before ShowLoadProgress starts, so its ratio has a fixed
        // denominator.
        foreach (PreAsset pa in resource_list)
        {
            m_load_total_size += pa.m_ai.m_size;
            AssetUpdateManager.TryDownLoadAsset(pa.m_ai, 11);
        }

        // Started without waiting so that the bar animates while the loop below polls the
        // downloads.
        StartCoroutine(ShowLoadProgress());

        while (resource_list.Count > 0)
        {
            // Walks backwards so that RemoveAt does not skip the next entry. Each finished asset
            // adds its size exactly once, because it is then removed.
            for (int i = resource_list.Count - 1; i >= 0; --i)
            {
                PreAsset pa = resource_list[i];
                if (AssetUpdateManager.IsAssetDownloaded(pa.m_pkg_name, pa.m_asset_name, false, 10))
                {
                    m_load_cur_size += pa.m_ai.m_size;
                    resource_list.RemoveAt(i);
                }
            }
            yield return new WaitForSeconds(0.2f);
        }

        while (!m_has_finish)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator ShowLoadProgress()
    {
        m_has_finish = false;
        // With nothing to download, the bar stays hidden and m_has_finish is set at once.
        if (m_load_total_size > 0)
        {
            m_ui_container["load_progress_root"].active = true;
            m_ui_container["load_progress_root"].sliderValue = 0;
            m_ui_container["load_progress_root"].text = "0%";
            while (!m_has_finish)
            {
                // Eases the bar 40% of the way towards the real ratio each frame and rounds up to
                // a whole percent. For example, 0.5 toward 1.0 gives 0.7, which is 70. Rounding up
                // lets the bar reach 100 after all bytes are counted: 0.99 toward 1.0 gives 0.994,
                // which rounds to 100.
                int sliderValue = Mathf.CeilToInt(100 * Mathf.Lerp(m_ui_container["load_progress_root"].sliderValue, 1.0f * m_load_cur_size / m_load_total_size, 0.4f));
                m_ui_container["load_progress_root"].sliderValue = sliderValue / 100f;
                string extra_info = string.Empty;
                // Non-release builds also show the loaded and total megabytes.
                if (!Const.IS_RELEASE)
                {
                    extra_info += "     " + (m_load_cur_size / 1024f / 1024f).ToString("f2") + "MB/" + (m_load_total_size / 1024f / 1024f).ToString("f2") + "MB";
                }
                m_ui_container["load_progress_root"].text = DocmData.GetEscLabel(138, sliderValue.ToString()) + extra_info;
                // At 100% the bar stays visible for 0.1 s, then hides and releases
                // PreAssetDownload.
                if (sliderValue == 100)
                {
                    yield return new WaitForSeconds(0.1f);
                    m_ui_container["load_progress_root"].active = false;
                    m_has_finish = true;
                }
                else yield return new WaitForEndOfFrame();
            }
        }
        else
            m_has_finish = true;
    }
    #endregion
}
