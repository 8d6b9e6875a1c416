/*
 * Keeps a per-package cache of asset files on the device in step with server metadata, downloading
 * or copying whatever is missing or has a different md5. Init reads the saved local metadata and
 * the packaged metadata, then starts a background save thread. LoadMeta takes the server metadata
 * and queues the needed assets, and the Process* methods then move each asset one stage forward:
 * waiting, downloading, downloaded, saved, recorded in the local metadata file. Failures at any
 * stage go to a redownload list and are queued again. Lists that the save thread touches are only
 * changed under their own locks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;

public class AssetUpdateManager
{
    /// <summary>
    /// The same file name is used for the saved local metadata under the save path, the packaged
    /// metadata under ASSETS_RELEASE_PATH and the debug metadata under PACKAGE_GEN_PATH.
    /// </summary>
    public const string ASSETS_FILE_NAME = "asset_info_2_7_2.json";
    /// <summary>
    /// Feature markers are found by substring tests, either on a full asset key or on the parameter
    /// part of an AssetInfo.
    /// </summary>
    public const string FEATURE_FORCE = ".force";
    const string FEATURE_ZIP = ".zip";
    const string FEATURE_COMPRESS = ".compress";
    public const string FEATURE_OPTION = ".option";
    const string FEATURE_ASSETBUNDLE = ".assetbundle";
    const string FEATURE_TEXT = ".txt";
    const string FEATURE_LUA = ".lua";
    const string FEATURE_PNG = ".png";
    const string FEATURE_BYTES = ".bytes";
    /// <summary>
    /// Separates an asset name from its parameter string inside a key. For example, key
    /// "ui.png---.force" gives name "ui.png" and param ".force". The pattern has no regex
    /// metacharacters, so Regex.Split treats it literally.
    /// </summary>
    public const string SPLIT = "---";

    private static string m_base_pkg_name = "base";
    /// <summary>
    /// Set by FilterBaseMeta whenever it queues an asset from the base package.
    /// </summary>
    private static bool m_need_reload_base = false;
    /// <summary>
    /// GetUrl switches from this URL to m_load_bak_url once an asset has been tried more than 4
    /// times.
    /// </summary>
    private static string m_load_url = string.Empty;
    private static string m_load_bak_url = string.Empty;
    /// <summary>
    /// Package name mapped to (full asset key mapped to an object with md5, size and ts). It is
    /// replaced by each accepted LoadMeta.
    /// </summary>
    private static JSONObject m_server_data;
    /// <summary>
    /// Same shape as the server data, but it records what has been saved on this device. Only
    /// ProcessAssetsFileInfoUpdate adds to it, and SaveLocalAssetsInfo writes it to disk.
    /// </summary>
    private static JSONObject m_local_data;
    /// <summary>
    /// Metadata of the files packaged with the app. HasLocalTakeOver uses it to copy a packaged
    /// file instead of downloading it.
    /// </summary>
    private static JSONObject m_raw_data;
    
    /// <summary>
    /// Package mapped to (bare asset name mapped to full key with parameters), filled by
    /// RecordAssetKey. All JSON lookups go through this map, so an asset must be recorded before it
    /// can be found.
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> m_pkg_asset_dict = new Dictionary<string, Dictionary<string, string>>();
    /// <summary>
    /// Key prefix before the first dot mapped to bare asset name. It is used only by HasAssetKey.
    /// </summary>
    private static Dictionary<string, string> m_asset_name_dict = new Dictionary<string, string>();
    public static AssetUpdateHelper m_asset_update_helper;
    private static int m_load_parallel_num = 2;
    /// <summary>
    /// Progress counters. Total is the size of the assets queued by FilterBaseMeta and
    /// TryDownLoadAsset. Loaded is credited only after the metadata file is saved. Loading is the
    /// bytes received so far by active downloads.
    /// </summary>
    private static int m_needful_assets_total_size = 0;
    private static int m_needful_assets_loaded_size = 0;
    private static int m_needful_assets_loading_size = 0;
    /// <summary>
    /// Once set, filtering returns early and the save thread's loop ends.
    /// </summary>
    private static bool m_disk_full = false;
    private static bool m_stop_download = false;
    private static Thread m_save_file_thread = null;
    /// <summary>
    /// Scratch output buffer for ".compress" assets, allocated once. It is only touched inside
    /// m_lock_save_asset_to_disk.
    /// </summary>
    private static byte[] m_uncompress_buff = null;
    /// <summary>
    /// Serializes SaveAssetToDisk between the save thread and callers of HasLocalTakeOver, which
    /// also protects the shared buffers m_uncompress_buff and m_fi_cache_bytes.
    /// </summary>
    private static object m_lock_save_asset_to_disk = new object();
    /// <summary>
    /// Sequence number of the last asset table accepted. LoadMeta ignores tables whose number is
    /// not higher, and Init resets it to -1 so the next table is accepted.
    /// </summary>
    private static long m_svr_seq_num = -1;
    #region wait download
    /// <summary>
    /// Kept in descending priority order by AddWaitList. It has no lock, and the save thread never
    /// touches it.
    /// </summary>
    private static List<AssetInfo> m_wait_download_list = new List<AssetInfo>();
    /// <summary>
    /// Collects failures from the status pass, the save thread and the metadata update. It is
    /// locked because the save thread writes to it.
    /// </summary>
    private static List<AssetInfo> m_wait_redownload_list = new List<AssetInfo>();
    private static object m_lock_wait_redownload_list = new object();
    #endregion
    
    #region downloading and downloaded
    /// <summary>
    /// Records of active downloads. HasReachLimit caps them at two.
    /// </summary>
    private static List<DownloadAssetInfo> m_downloading_list = new List<DownloadAssetInfo>();
    /// <summary>
    /// Hand-off from ProcessAssetsDownloadingStatus to the save thread, guarded by
    /// m_lock_downloaded_list.
    /// </summary>
    private static List<DownloadAssetInfo> m_downloaded_list = new List<DownloadAssetInfo>();
    private static object m_lock_downloaded_list = new object();

    /// <summary>
    /// One record per download attempt. It is passed to DownloadHelper.BeginDownLoad, and its
    /// status, loaded size and bytes are read back by the status pass and the save thread.
    /// </summary>
    public class DownloadAssetInfo
    {
        public AssetInfo m_asset_info;
        /// <summary>
        /// m_begin_time is used only for the timeout log. m_last_begin_time starts the current
        /// 15-second stall window.
        /// </summary>
        public long m_begin_time;
        public long m_last_begin_time;
        public int m_down_load_status;
        public int m_loaded_size;
        /// <summary>
        /// Bytes received at the start of the current stall window. No growth over a whole window
        /// counts as a timeout.
        /// </summary>
        public int m_last_loaded_size;
        public byte[] m_bytes;
        public DownloadHelper m_download_helper;
    };
    #endregion

    #region save file and finish
    private static List<DownloadedAssetInfo> m_downloaded_info_list = new List<DownloadedAssetInfo>();
    private static object m_lock_downloaded_info_list = new object();
    /// <summary>
    /// An asset whose bytes are on disk but not yet in the local metadata. m_is_local marks a copy
    /// taken from the package; such copies are not credited to the loaded size.
    /// </summary>
    struct DownloadedAssetInfo
    {
        public bool m_is_local;
        public AssetInfo m_asset_info;
    }
    #endregion

    /// <summary>
    /// SetAssetPath must run before ReadLocalAssetsInfo, because the metadata file path and the
    /// possible cache wipe both depend on m_asset_save_path. Server data starts empty until
    /// LoadMeta fills it.
    /// </summary>
    public static void Init()
    {
        m_server_data = new JSONObject(JSONObject.Type.OBJECT);
        m_local_data = new JSONObject(JSONObject.Type.OBJECT);
        m_raw_data = new JSONObject(JSONObject.Type.OBJECT);
        m_pkg_asset_dict.Clear();
        m_asset_name_dict.Clear();
        SetAssetPath();
        ReadLocalAssetsInfo();
        ReadRawAssetsInfo();
        m_need_reload_base = false;
        ClearDownloadData();
        m_disk_full = false;
        m_stop_download = false;
        m_asset_update_helper = Manager.GetManagerObj().AddComponent<AssetUpdateHelper>();
        m_svr_seq_num = -1;

        MsgManager.AddListener(MsgHelper.Action("data", "action_op_meta_update"), LoadMeta);

        // The save thread exits when DataManager.IsPlaying turns false or the disk fills, so a
        // later Init starts a new thread only if the old one has stopped.
        if (m_save_file_thread == null || !m_save_file_thread.IsAlive)
        {
            m_save_file_thread = new Thread(ProcessAssetsLoading2SaveFile);
            m_save_file_thread.Start();
        }
    }

    /// <summary>
    /// Only resets queues and flags. The save thread, the listener and the metadata stay in place.
    /// </summary>
    public static void UnInit()
    {
        m_need_reload_base = false;
        ClearDownloadData();
    }

    /// <summary>
    /// Resets the progress counters to zero and empties every stage. The lists shared with the save
    /// thread are cleared under their locks.
    /// </summary>
    static void ClearDownloadData()
    {
        m_needful_assets_total_size = 0;
        m_needful_assets_loaded_size = 0;
        m_needful_assets_loading_size = 0;
        m_wait_download_list.Clear();
        m_downloading_list.Clear();
        lock (m_lock_wait_redownload_list)
        {
            m_wait_redownload_list.Clear();
        }
        lock (m_lock_downloaded_list)
        {
            m_downloaded_list.Clear();
        }
        lock (m_lock_downloaded_info_list)
        {
            m_downloaded_info_list.Clear();
        }
    }

    /// <summary>
    /// Accepts the asset table only if its sequence number is higher than the last one. The number
    /// is stored before the data is checked, so an invalid table with a new number still uses up
    /// that number.
    /// </summary>
    public static void LoadMeta(Hashtable param)
    {
        DataTable asset_table = OpData.GetAssetTable();
        if (asset_table != null && m_svr_seq_num < asset_table.m_seq_num)
        {
            m_svr_seq_num = asset_table.m_seq_num;
        }
        else
        {
            return;
        }

        JSONObject meta_data = asset_table.m_data;
        if (JSONObject.IsValid(meta_data))
        {
            // Each field is optional. A missing url, url_bak or pkg keeps the value from the
            // previous table.
            if (meta_data.HasField(ParamKey.url))
            {
                m_load_url = meta_data[ParamKey.url].str; 
            }

            if (meta_data.HasField(ParamKey.url_bak))
            {
                m_load_bak_url = meta_data[ParamKey.url_bak].str;
            }

            if (meta_data.HasField(ParamKey.pkg))
            {
                m_server_data = meta_data[ParamKey.pkg];
            }

            CheckAndMergeDebugJson();
        }
        else
        {
            Debug.LogError("op_meta is invalid");
            return;
        }

        // Maps package name to asset-name prefixes to fetch now. Without it the list is empty, and
        // only ".force" assets are queued.
        Dictionary<string, List<string>> asset_key_dic = new Dictionary<string, List<string>>();
        if (param.ContainsKey(MsgParam.asset_key_dic))
        {
            asset_key_dic = (Dictionary<string, List<string>>)param[MsgParam.asset_key_dic];
        }
        FilterBaseMeta(asset_key_dic);
    }

    /// <summary>
    /// Only in builds where Const.IS_ASSETS_RELEASE is false: merges the editor-generated debug
    /// metadata into the server data. If the file is absent it logs and leaves the server data as
    /// it is.
    /// </summary>
    static void CheckAndMergeDebugJson()
    {
        if (!Const.IS_ASSETS_RELEASE)
        {
            string asset_full_name = PACKAGE_GEN_PATH + AssetUpdateManager.ASSETS_FILE_NAME;
            if (!File.Exists(asset_full_name))
            {
                Debug.LogError("Const.IS_ASSETS_RELEASE is set true, need debug meta, check menu:AssetBundles>GenDebugAssetBundlesInfo and try again.");
                return;
            }
            JSONObject debug_json = new JSONObject(CFileUtil.LoadFile(asset_full_name));
            Merge2MetaJson(m_server_data, debug_json);
        }
    }

    /// <summary>
    /// Adds, package by package, only the source keys the target lacks, so target entries win. For
    /// example, target base {a:1} and source base {a:2,b:3} give base {a:1,b:3}. A package missing
    /// from the target is created.
    /// </summary>
    static void Merge2MetaJson(JSONObject target_json, JSONObject source_json)
    {
        var source_keys = source_json.keys;
        for (int i = 0, count = source_json.keys_count; i < count; ++i)
        {
            string pkg_name = source_keys[i];
            JSONObject source_pkg_json = source_json[pkg_name];
            JSONObject target_pkg_json = new JSONObject(JSONObject.Type.OBJECT);
            if (target_json.HasField(pkg_name))
            {
                target_pkg_json = target_json[pkg_name];
            }
            for (int j = 0, j_count = source_pkg_json.keys_count; j < j_count; ++j)
            {
                string asset_key = source_pkg_json.keys_at(j);
                if (!target_pkg_json.HasField(asset_key))
                {
                    target_pkg_json.SetField(asset_key, source_pkg_json[asset_key]);
                }
            }
            target_json.SetField(pkg_name, target_pkg_json);
        }
    }

    /// <summary>
    /// The input is lowercased and looked up among key prefixes before the first dot. For example,
    /// key "ui.png---.force" is stored as "ui". Stored keys are not lowercased.
    /// </summary>
    public static bool HasAssetKey(string asset_name)
    {
        if (m_asset_name_dict.ContainsKey(asset_name.ToLower()))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Rebuilds the first batch. An asset qualifies if its key contains ".force" or starts with a
    /// requested prefix. It is queued only if the local copy is missing or stale, or it is a debug
    /// asset, and no packaged copy could be installed instead. Every queued size is added to the
    /// progress total. Keys are read by index up to list_count.
    /// </summary>
    static private void FilterBaseMeta(Dictionary<string, List<string>> asset_key_dic)
    {
        m_needful_assets_total_size = 0;
        m_needful_assets_loaded_size = 0;
        m_needful_assets_loading_size = 0;
        if (m_server_data != null && m_server_data.type != JSONObject.Type.NULL)
        {
            var pkg_set = m_server_data.keys;
            for (int i = 0, count = m_server_data.keys_count; i < count; ++i)
            {
                string pkg_name = pkg_set[i];
                JSONObject pkg_json = m_server_data[pkg_name];
                var pkg_asset_set = pkg_json.keys;
                List<string> asset_key_list = new List<string>();
                if (asset_key_dic.ContainsKey(pkg_name))
                {
                    asset_key_list = asset_key_dic[pkg_name];
                }
                for (int j = 0, j_count = pkg_json.list_count; j < j_count; ++j)
                {
                    // When the disk is full, filtering stops partway, and whatever is already
                    // queued and counted stays.
                    if (m_disk_full)
                    {
                        return;
                    }
                    string asset_name = pkg_asset_set[j];
                    if (HasFeature(asset_name, FEATURE_FORCE) || NeedLoadData(asset_key_list, asset_name))
                    {
                        RecordAssetKey(pkg_name, asset_name);
                        // RecordAssetKey must come first: ParseAssetInfo receives only the bare
                        // name and looks the full key back up through GetAssetKey.
                        AssetInfo asset_item = ParseAssetInfo(pkg_json[asset_name], pkg_name, Regex.Split(asset_name, AssetUpdateManager.SPLIT)[0]);
                        if (NeedUpdateAsset(asset_item) || IsDebugAsset(asset_item.m_asset_name))
                        {
                            // A packaged copy is saved and recorded immediately, so it is neither
                            // queued nor added to the total.
                            if (HasLocalTakeOver(asset_item))
                            {
                                // Installing a base asset from the package clears
                                // MainLua.init_base_package.
                                if (asset_item.m_pkg_name == "base" && MainLua.init_base_package)
                                {
                                    MainLua.init_base_package = false;
                                }
                                continue;
                            }
                            if (asset_item.m_pkg_name == m_base_pkg_name)
                            {
                                m_need_reload_base = true;
                            }
                            m_needful_assets_total_size += asset_item.m_size;
                            m_wait_download_list.Add(asset_item);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Queues every asset that is neither ".force" nor ".option" and needs an update, without
    /// adding to the progress total. Keys are recorded for all entries, including the skipped ones.
    /// </summary>
    static public void FilterNoBaseMeta()
    {
        if (m_server_data != null && m_server_data.type != JSONObject.Type.NULL)
        {
            List<AssetInfo> localTakeover_Assets = new List<AssetInfo>();
            var pkg_set = m_server_data.keys;
            for (int i = 0, count = m_server_data.keys_count; i < count; ++i)
            {
                string pkg_name = pkg_set[i];
                JSONObject pkg_json = m_server_data[pkg_name];
                var pkg_asset_set = pkg_json.keys;
                for (int j = 0, j_count = pkg_json.list_count; j < j_count; ++j)
                {
                    if (m_disk_full)
                    {
                        return;
                    }
                    string asset_name = pkg_asset_set[j];
                    RecordAssetKey(pkg_name, asset_name);
                    if (HasFeature(asset_name, FEATURE_FORCE) || HasFeature(asset_name, FEATURE_OPTION))
                    {
                        continue;
                    }
                    AssetInfo asset_item = ParseAssetInfo(pkg_json[asset_name], pkg_name, Regex.Split(asset_name, AssetUpdateManager.SPLIT)[0]);
                    if (NeedUpdateAsset(asset_item) || IsDebugAsset(asset_item.m_asset_name))
                    {
                        if (HasLocalTakeOver(asset_item))
                        {
                            continue;
                        }
                        m_wait_download_list.Add(asset_item);
                    }
                }
            }
            // Every item added here has priority 0, because ".force" keys were skipped. Sorting
            // therefore moves priority-1 force items ahead; List.Sort is not stable, so the order
            // among equal priorities may change.
            m_wait_download_list.Sort(AssetInfoCompare);
        }
    }

    /// <summary>
    /// Reversed comparison, which sorts in descending priority.
    /// </summary>
    private static int AssetInfoCompare(AssetInfo x, AssetInfo y)
    {
        return y.m_priority.CompareTo(x.m_priority);
    }

    /// <summary>
    /// Gives 1 to assets whose parameter contains ".force" and 0 to the rest. The on-demand default
    /// of 10 in TryDownLoadAsset outranks both.
    /// </summary>
    private static int GetAssetInfoPriority(AssetInfo x)
    {
        if (HasFeature(x, FEATURE_FORCE))
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Acts only on a change. Stopping discards every queue and the progress, so resuming does not
    /// continue the old queue; assets have to be filtered or requested again.
    /// </summary>
    public static void SetStopDownload(bool stop)
    {
        if (m_stop_download != stop)
        {
            if (stop)
            {
                ClearDownloadData();
            }
            m_stop_download = stop;
            return;
        }
    }

    /// <summary>
    /// Starts at most one download per call, always the head of the wait list, and only while fewer
    /// than two are active and downloads are not stopped.
    /// </summary>
    public static void ProcessAssetsWait2Downloading()
    {
        if (m_wait_download_list.Count > 0 && !HasReachLimit() && !m_stop_download)
        {
            AssetInfo wait_downlad_item = m_wait_download_list[0];

            DownloadAssetInfo item = new DownloadAssetInfo();
            item.m_asset_info = m_wait_download_list[0];
            // Counts every start, including the first. GetUrl uses the backup URL once this
            // exceeds 4, so from the fifth attempt on.
            item.m_asset_info.m_retry_times++;
            item.m_begin_time = TimerManager.UnixTime();
            item.m_last_begin_time = item.m_begin_time;
            item.m_down_load_status = DownloadHelper.DownLoadStatus_NULL;
            item.m_download_helper = new DownloadHelper();

            m_wait_download_list.RemoveAt(0);
            m_downloading_list.Add(item);
            item.m_download_helper.BeginDownLoad(item);
            return;
        }
    }

    /// <summary>
    /// Walks the list backwards so that RemoveAt(i) does not skip entries. Successes go to the save
    /// thread, while failures and timeouts go to the redownload list. Records with any other status
    /// stay untouched.
    /// </summary>
    public static void ProcessAssetsDownloadingStatus()
    {
        if (m_downloading_list.Count > 0)
        {
            // Recomputed on each pass, from active downloads only.
            m_needful_assets_loading_size = 0;
            long now = TimerManager.UnixTime();
            List<DownloadAssetInfo> down_load_success_Assets = new List<DownloadAssetInfo>();
            List<AssetInfo> down_load_fail_Assets = new List<AssetInfo>();
            for (int i = m_downloading_list.Count - 1; i >= 0; i--)
            {
                bool remove_flag = false;
                var item = m_downloading_list[i];
                if (item.m_down_load_status == DownloadHelper.DownLoadStatus_SUC)
                {
                    down_load_success_Assets.Add(item);
                    remove_flag = true;
                }
                else if (item.m_down_load_status == DownloadHelper.DownLoadStatus_BEGIN)
                {
                    // Stall check. For example, with a window start of 100 and the time now 115:
                    // if the loaded size is still equal to the last size, the asset times out. If
                    // it grew from 0 to 4000, the window restarts at 115 with 4000 as the new
                    // baseline.
                    if (now - item.m_last_begin_time >= 15)
                    {
                        if (item.m_loaded_size - item.m_last_loaded_size == 0)
                        {
                            remove_flag = true;
                            down_load_fail_Assets.Add(item.m_asset_info);
                            string log_str = "[Download]Time Out Download:" + item.m_asset_info.m_asset_name + ", cost time:" + (now - item.m_begin_time);
                            Debuger.LogError(log_str);
                            UDPSender.sendMessageOnlyDeviceid(log_str);
                        }
                        else
                        {
                            item.m_last_begin_time = now;
                            item.m_last_loaded_size = item.m_loaded_size;
                        }
                    }
                    m_needful_assets_loading_size += item.m_loaded_size;
                }
                else if (item.m_down_load_status == DownloadHelper.DownLoadStatus_FAIL)
                {
                    down_load_fail_Assets.Add(item.m_asset_info);
                    remove_flag = true;
                    Debug.LogError("-------------[Download]Fail Download:" + item.m_asset_info.m_asset_name);
                }

                // Releases the helper before dropping the record. Only finished, failed or
                // timed-out entries reach this point.
                if (remove_flag)
                {
                    item.m_download_helper.UnInit();
                    m_downloading_list.RemoveAt(i);
                }
            }
            if (down_load_success_Assets.Count > 0)
            {
                // Batches are appended under a lock because the save thread reads and clears this
                // list.
                lock (m_lock_downloaded_list)
                {
                    m_downloaded_list.AddRange(down_load_success_Assets);
                }
            }
            if (down_load_fail_Assets.Count > 0)
            {
                lock (m_lock_wait_redownload_list)
                {
                    m_wait_redownload_list.AddRange(down_load_fail_Assets);
                }
            }
        }
    }

    /// <summary>
    /// Body of the save thread. Every 10 ms it moves the downloaded batch out under the lock, so
    /// that disk I/O runs without holding it. It then saves each item with an md5 check and passes
    /// the results on. Any exception is reported and ends the thread.
    /// </summary>
    public static void ProcessAssetsLoading2SaveFile()
    {
        try
        {
            while (DataManager.IsPlaying && !m_disk_full)
            {
                if (m_downloaded_list.Count > 0)
                {
                    List<AssetInfo> save_fail_List = new List<AssetInfo>();
                    List<DownloadedAssetInfo> down_load_and_save_Success_Assets = new List<DownloadedAssetInfo>();
                    List<DownloadAssetInfo> downLoad_List = new List<DownloadAssetInfo>();
                    lock (m_lock_downloaded_list)
                    {
                        downLoad_List.AddRange(m_downloaded_list);
                        m_downloaded_list.Clear();
                    }

                    for (int i = 0, count = downLoad_List.Count; i < count; i++)
                    {
                        var downLoad_asset_info = downLoad_List[i];
                        bool save_flag = SaveAssetToDisk(downLoad_asset_info.m_bytes, downLoad_asset_info.m_asset_info, true);
                        if (save_flag)
                        {
                            DownloadedAssetInfo success_asset_info;
                            success_asset_info.m_asset_info = downLoad_asset_info.m_asset_info;
                            success_asset_info.m_is_local = false;
                            down_load_and_save_Success_Assets.Add(success_asset_info);
                        }
                        else
                        {
                            Debug.LogError("-------------[Download]Save Download Fail:" + downLoad_asset_info.m_asset_info.m_asset_name);
                            if (m_disk_full)
                            {
                                // On a full disk, the files already written in this batch are not
                                // recorded, and the rest of the batch is neither saved nor queued
                                // again. The loop condition then stops the thread.
                                down_load_and_save_Success_Assets.Clear();
                                break;
                            }
                            save_fail_List.Add(downLoad_asset_info.m_asset_info);
                        }
                    }
                    if (down_load_and_save_Success_Assets.Count > 0)
                    {
                        lock (m_lock_downloaded_info_list)
                        {
                            m_downloaded_info_list.AddRange(down_load_and_save_Success_Assets);
                        }
                    }
                    if (save_fail_List.Count > 0)
                    {
                        lock (m_lock_wait_redownload_list)
                        {
                            m_wait_redownload_list.AddRange(save_fail_List);
                        }
                    }
                }
                Thread.Sleep(10);
            }
        }
        catch (Exception ex)
        {
            BuglyAgent.ReportException(ex, "ProcessAssetsLoading2SaveFile Error!");
        }

        Debuger.Log("[Download] Thread Stop");
    }

    /// <summary>
    /// Records saved assets in m_local_data using their server entries, then rewrites the metadata
    /// file once per batch. Downloaded sizes are credited only if that write succeeds. If it fails,
    /// downloaded assets go back for redownload, while packaged copies do not. HasLocalTakeOver
    /// also calls it directly.
    /// </summary>
    public static void ProcessAssetsFileInfoUpdate()
    {
        if (m_downloaded_info_list.Count > 0)
        {
            List<AssetInfo> foreign_update_successInfo_List = new List<AssetInfo>();
            List<DownloadedAssetInfo> downloaded_Success_Infos = new List<DownloadedAssetInfo>();
            int foreign_foreign_update_success_size = 0;

            lock (m_lock_downloaded_info_list)
            {
                downloaded_Success_Infos.AddRange(m_downloaded_info_list);
                m_downloaded_info_list.Clear();
            }

            for (int i = 0; i < downloaded_Success_Infos.Count; i++)
            {
                DownloadedAssetInfo downloaded_Success_Info = downloaded_Success_Infos[i];
                // The local entry mirrors the server md5, size and ts. If the lookup returns null,
                // UpdateAssetInfo does nothing for that asset.
                JSONObject j = GetAssetJson(m_server_data, downloaded_Success_Info.m_asset_info.m_pkg_name,downloaded_Success_Info.m_asset_info.m_asset_name);
                UpdateAssetInfo(downloaded_Success_Info.m_asset_info, j);
                if (!downloaded_Success_Info.m_is_local)
                {
                    foreign_update_successInfo_List.Add(downloaded_Success_Info.m_asset_info);
                    foreign_foreign_update_success_size += downloaded_Success_Info.m_asset_info.m_size;
                }
            }
            if (SaveLocalAssetsInfo())
            {
                m_needful_assets_loaded_size += foreign_foreign_update_success_size;
            }
            else if (foreign_update_successInfo_List.Count > 0)
            {
                lock (m_lock_wait_redownload_list)
                {
                    m_wait_redownload_list.AddRange(foreign_update_successInfo_List);
                }
            }
        }
    }

    /// <summary>
    /// Moves failed assets back into the wait list through AddWaitList, which keeps priority order.
    /// Each asset keeps its priority and its growing retry count.
    /// </summary>
    static public void ProcessAssetsWaitReDownload()
    {
        if (m_wait_redownload_list.Count > 0)
        {
            List<AssetInfo> reload_asset_list = new List<AssetInfo>();
            lock (m_lock_wait_redownload_list)
            {
                reload_asset_list.AddRange(m_wait_redownload_list);
                m_wait_redownload_list.Clear();
            }
            for (int i = 0, count = reload_asset_list.Count; i < count; i++)
            {
                AddWaitList(reload_asset_list[i]);
            }
        }
    }

    public static void SetDiskFull()
    {
        m_disk_full = true;
    }

    public static bool NeedReloadBase
    {
        get
        {
            return m_need_reload_base;
        }
        set
        {
            m_need_reload_base = value;
        }
    }

    /// <summary>
    /// At most two downloads run at once.
    /// </summary>
    static bool HasReachLimit()
    {
        return m_downloading_list.Count >= 2;
    }

    /// <summary>
    /// A missing file leaves m_local_data null. A read or decrypt failure parses an empty string.
    /// ValidityCheckAndSetRight then replaces anything unusable with an empty object.
    /// </summary>
    static void ReadLocalAssetsInfo()
    {
        Debug.LogWarning("AssetUpdateManager::ReadLocalAssetsInfo");
        string asset_full_name = GetAssetInfoFullName();
        m_local_data = null;
        if (File.Exists(asset_full_name))
        {
            string content = string.Empty;
            try
            {
                content = CFileUtil.LoadDecryptString(asset_full_name);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                content = string.Empty;
                BuglyReportManager.AddException(e);
            }
            m_local_data = new JSONObject(content);
        }
        ValidityCheckAndSetRight();
    }

    /// <summary>
    /// If the packaged metadata is missing or empty, an empty object is used, and no asset can then
    /// be installed from the package.
    /// </summary>
    static void ReadRawAssetsInfo()
    {
        string asset_full_name = AssetUpdateManager.ASSETS_RELEASE_PATH + AssetUpdateManager.ASSETS_FILE_NAME;
        string content = CFileUtil.LoadDecryptString(asset_full_name);
        if (!string.IsNullOrEmpty(content))
        {
            m_raw_data = new JSONObject(content);            
        }
        else
        {
            m_raw_data = new JSONObject(JSONObject.Type.OBJECT);
        }
    }

    /// <summary>
    /// Every asset entry in every package must have md5, size and ts. A single bad entry marks the
    /// whole file invalid. The break only leaves the inner loop, but the flag stays false.
    /// </summary>
    static void ValidityCheckAndSetRight()
    {
        bool validity_flag = true;
        if (m_local_data == null || m_local_data.type != JSONObject.Type.OBJECT)
        {
            validity_flag = false;
        }
        else
        {
            var pkg_set = m_local_data.keys;
            for (int i = 0, count = m_local_data.keys_count; i < count; ++i)
            {
                string pkg_name = pkg_set[i];
                JSONObject pkg_json = m_local_data[pkg_name];
                for (int j = 0, j_count = pkg_json.list_count; j < j_count; ++j)
                {
                    JSONObject j1 = pkg_json[j];
                    if (!j1.HasField(ParamKey.md5))
                    {
                        validity_flag = false;
                        break;
                    }
                    if (!j1.HasField(ParamKey.size))
                    {
                        validity_flag = false;
                        break;
                    }
                    if (!j1.HasField(ParamKey.ts))
                    {
                        validity_flag = false;
                        break;
                    }
                }
            }
        }
        if (!validity_flag)
        {
            m_local_data = new JSONObject(JSONObject.Type.OBJECT);
            // In release builds an invalid metadata file wipes every file under the save path,
            // including subfolders, so all assets are fetched again.
            if (Const.IS_RELEASE)
            {
                DirectoryInfo dn = new DirectoryInfo(GetAssetPath());
                FileInfo[] fis = dn.GetFiles("*.*", SearchOption.AllDirectories);
                foreach (var fi in fis)
                {
                    File.Delete(fi.FullName);
                }
            }
        }
    }

    /// <summary>
    /// Writes the whole local metadata as one string and returns CFileUtil.SaveDecryptString's
    /// result. ProcessAssetsFileInfoUpdate credits progress only when it is true.
    /// </summary>
    static bool SaveLocalAssetsInfo()
    {
        string content = m_local_data.ToString();
        string asset_full_name = AssetUpdateManager.GetAssetInfoFullName();   
        return CFileUtil.SaveDecryptString(content, asset_full_name);
    }

    /// <summary>
    /// For a duplicate, the first key seen wins in both maps. For example, "icon.png---.force"
    /// stores pkg["icon.png"] = "icon.png---.force" and name map "icon" = "icon.png". A key without
    /// SPLIT is its own name.
    /// </summary>
    static void RecordAssetKey(string pkg_name, string asset_key)
    {
        if (!AssetUpdateManager.m_pkg_asset_dict.ContainsKey(pkg_name))
        {
            AssetUpdateManager.m_pkg_asset_dict.Add(pkg_name, new Dictionary<string, string>());
        }
        string asset_name = Regex.Split(asset_key, AssetUpdateManager.SPLIT)[0];
        if (!AssetUpdateManager.m_pkg_asset_dict[pkg_name].ContainsKey(asset_name))
        {
            AssetUpdateManager.m_pkg_asset_dict[pkg_name].Add(asset_name, asset_key);
        }
        string file_name = asset_key.Split('.')[0];
        if (!m_asset_name_dict.ContainsKey(file_name))
        {
            m_asset_name_dict.Add(file_name, asset_name);
        } 
    }

    /// <summary>
    /// Returns an empty string for an unrecorded package or name, which callers then use as a key.
    /// </summary>
    static string GetAssetKey(string pkg_name, string asset_name)
    {
        if (!m_pkg_asset_dict.ContainsKey(pkg_name) || !m_pkg_asset_dict[pkg_name].ContainsKey(asset_name))
        {
            return string.Empty;
        }
        return m_pkg_asset_dict[pkg_name][asset_name];
    }

    /// <summary>
    /// asset_name is only used to find the full key. Name and param are set from that key only when
    /// it contains SPLIT. A null or NULL JSON entry gives an AssetInfo with none of these fields
    /// set here.
    /// </summary>
    static AssetInfo ParseAssetInfo(JSONObject asset_item_json, string pkg_name, string asset_name)
    {
        AssetInfo item = new AssetInfo();
        if (asset_item_json != null && asset_item_json.type != JSONObject.Type.NULL)
        {
            item.m_pkg_name = pkg_name;
            string asset_key = GetAssetKey(pkg_name, asset_name);
            if (asset_key.Contains(SPLIT))
            {
                string[] asset_filenames = Regex.Split(asset_key, AssetUpdateManager.SPLIT);
                item.m_asset_name = asset_filenames[0];
                item.m_param = asset_filenames[1];
            }
            item.m_md5 = asset_item_json[ParamKey.md5].str;
            item.m_size = (int)asset_item_json[ParamKey.size].n;
            item.m_timestamp = asset_item_json[ParamKey.ts].l;
            item.m_priority = GetAssetInfoPriority(item);
        }
        return item;
    }
    
    /// <summary>
    /// An update is needed when the local file is missing or empty, when the local metadata has no
    /// entry for the asset, or when that entry's md5 differs from the server md5. The file contents
    /// themselves are not hashed here.
    /// </summary>
    static bool NeedUpdateAsset(AssetInfo server_asset)
    {
        bool local_file_exist = false;
        string local_file_path = null;
        if (!local_file_exist)
        {
            // GetAssetFullName also creates the package directory as a side effect.
            local_file_path = GetAssetFullName(server_asset);
            FileInfo fi = new FileInfo(local_file_path);
            if (fi.Exists && fi.Length > 0)
            {
                local_file_exist = true;
            }
        }

        if (!local_file_exist)
        {
            return true;
        }

        JSONObject local_item_json = GetAssetJson(m_local_data, server_asset.m_pkg_name, server_asset.m_asset_name);
        if (local_item_json == null || local_item_json.type == JSONObject.Type.NULL)
        {
            return true;
        }

        if (local_item_json[ParamKey.md5].str == server_asset.m_md5)
        {
            return false;
        }

        return true;
    }

    static bool NeedUpdateAsset(string pkg_name,string asset_name)
    {
        AssetInfo assetInfo = GetAssetInfo(pkg_name, asset_name);
        return NeedUpdateAsset(assetInfo);
    }

    /// <summary>
    /// True only in non-release asset builds, for names that DebugDynamicAsset.IsDebugAsset
    /// accepts.
    /// </summary>
    static bool IsDebugAsset(string asset_name)
    {
        return ((!Const.IS_ASSETS_RELEASE) && (DebugDynamicAsset.IsDebugAsset(asset_name)));
    }

    /// <summary>
    /// Installs the packaged copy instead of downloading it. Debug assets are read from
    /// PACKAGE_GEN_PATH without an md5 comparison. Other assets need a packaged metadata entry
    /// whose md5 equals the server md5. The copy is saved without an md5 check and recorded at
    /// once, which also flushes any records the save thread has queued.
    /// </summary>
    static bool HasLocalTakeOver(AssetInfo asset_item)
    {
        string meta_path = string.Empty;
        if (IsDebugAsset(asset_item.m_asset_name))
        {
            meta_path = PACKAGE_GEN_PATH;
        }
        else
        {
            JSONObject raw_server_item = GetAssetJson(m_raw_data, asset_item.m_pkg_name, asset_item.m_asset_name);
            if (raw_server_item == null)
            {
                return false;
            }
            AssetInfo raw_server_item_parsed = ParseAssetInfo(raw_server_item, asset_item.m_pkg_name, asset_item.m_asset_name);
            if (raw_server_item_parsed.m_md5 != asset_item.m_md5)
            {
                return false;
            }
            meta_path = ASSETS_RELEASE_PATH;
        }
        meta_path += asset_item.m_pkg_name + "/";
        string file_name = AssetUpdateManager.GetAssetKey(asset_item.m_pkg_name, asset_item.m_asset_name);
        // Packaged non-debug file names use '@' where keys use '%'.
        if(!IsDebugAsset(asset_item.m_asset_name))
            file_name = file_name.Replace('%','@');

        byte[] data = CFileUtil.LoadObject(meta_path + file_name);
        bool save_flag = SaveAssetToDisk(data, asset_item, false);
        if (save_flag)
        {
            lock (m_lock_downloaded_info_list)
            {
                DownloadedAssetInfo success_asset_info;
                success_asset_info.m_asset_info = asset_item;
                success_asset_info.m_is_local = true;
                m_downloaded_info_list.Add(success_asset_info);
            }
            ProcessAssetsFileInfoUpdate();
            Debug.LogError("[Raw To Local]" + asset_item.m_pkg_name + "," + asset_item.m_asset_name + "," + asset_item.m_md5);
            return true;
        }
        else
        {
            Debug.LogError("[Raw To Local] Fail:" + file_name);
            return false;
        }
    }

    /// <summary>
    /// Lowercases the name and makes sure the package folder exists. The save path already ends in
    /// "/", so paths look like ".../AssetBundles/Android//base/ui.png".
    /// </summary>
    public static string GetAssetFullName(string pkg_name, string asset_name)
    {
        string dir = AssetUpdateManager.GetAssetPath() + "/" + pkg_name + "/";
        if (!Directory.Exists(dir))
        {
            CFileUtil.CreateDirectory(dir);
        }
        return dir + asset_name.ToLower();
    }

    static string m_asset_save_path = string.Empty;
    /// <summary>
    /// The save path always ends in "Android/". Any "/Assets/" folder directly under the persistent
    /// data path is deleted recursively.
    /// </summary>
    static void SetAssetPath()
    {
        m_asset_save_path = Application.persistentDataPath + "/AssetBundles/";
        m_asset_save_path += "Android/";
        if (!Directory.Exists(m_asset_save_path))
        {
            Debug.Log("create asset path=" + m_asset_save_path);
            CFileUtil.CreateDirectory(m_asset_save_path);
        }
        string old_asset_path = Application.persistentDataPath + "/Assets/";
        if (Directory.Exists(old_asset_path))
        {
            Directory.Delete(old_asset_path, true);
        }
    }

    static string GetAssetPath()
    {
        return m_asset_save_path;
    }

    /// <summary>
    /// Builds root/pkg/fullKey_timestamp and escapes it. For example, base, "ui.png---.force" and
    /// ts 42 give ".../base/ui.png---.force_42". More than 4 retries selects the backup root.
    /// </summary>
    public static string GetUrl(AssetInfo ai)
    {
        string url = string.Empty;
        if(ai.m_retry_times > 4)
            url = m_load_bak_url + "/" + ai.m_pkg_name + "/" + GetAssetKey(ai.m_pkg_name, ai.m_asset_name) + "_" + ai.m_timestamp;
        else
            url = m_load_url + "/" + ai.m_pkg_name + "/" + GetAssetKey(ai.m_pkg_name, ai.m_asset_name) + "_" + ai.m_timestamp;
        url = Uri.EscapeUriString(url);
        return url;
    }
    
    /// <summary>
    /// The metadata file sits in the save path next to the package folders.
    /// </summary>
    static string GetAssetInfoFullName()
    {
        return GetAssetPath() + ASSETS_FILE_NAME;
    }

    static string GetAssetFullName(AssetInfo asset)
    {
        return GetAssetFullName(asset.m_pkg_name, asset.m_asset_name);
    }

    /// <summary>
    /// Shared 1 KB read buffer, only touched under the save lock.
    /// </summary>
    static byte[] m_fi_cache_bytes = new byte[1024];
    /// <summary>
    /// Checks that the file has exactly bytes_len bytes and that they match the first bytes_len
    /// bytes of the array, reading 1 KB at a time. bytes may be longer, as with the shared
    /// decompression buffer. An empty file matches a length of 0.
    /// </summary>
    static bool IsFileByteMatch(FileInfo fi, byte[] bytes, int bytes_len)
    {
        if (fi.Length != bytes_len)
        {
            return false;
        }
        int i = 0;
        using (var fs = fi.OpenRead())
        {
            while (true)
            {
                int readLen = fs.Read(m_fi_cache_bytes, 0, m_fi_cache_bytes.Length);
                if (readLen == 0)
                {
                    break;
                }
                for (int j = 0; j < readLen; ++j)
                {
                    if (bytes[i] == m_fi_cache_bytes[j])
                    {
                        i++;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
        return i == bytes_len;
    }

    /// <summary>
    /// Everything happens under the save lock. Unless the asset is a debug asset, the raw size is
    /// checked (and the md5 too, if requested). The data is unpacked if needed, then written. The
    /// file is checked for existence, length and content, and a file that fails these checks is
    /// deleted. Any exception returns false.
    /// </summary>
    static bool SaveAssetToDisk(byte[] bytes, AssetInfo server_item, bool md5_check)
    {
        lock (m_lock_save_asset_to_disk)
        try
        {
            if (bytes == null)
            {
                return false;
            }
            string save_full_name = GetAssetFullName(server_item);
            if (!IsDebugAsset(server_item.m_asset_name))
            {
                // The size and md5 are those of the bytes as received, before unpacking.
                if (bytes.Length != server_item.m_size || (md5_check && Util.GetMd5(bytes) != server_item.m_md5))
                {
                    string log_str = "[Download]asset length error:" + save_full_name + ", need:" + server_item.m_size +", real:" + bytes.Length + ", md5 need:" + server_item.m_md5 + ", md5 download:" + Util.GetMd5(bytes);
                    Debug.LogError(log_str);
                    UDPSender.sendMessageOnlyDeviceid(log_str);
                    return false;
                }
            }
            byte[] bytes_need_save = bytes;
            int save_size = bytes.Length;
            // When both markers are present, ".zip" takes precedence.
            bool has_zip = HasFeature(server_item, FEATURE_ZIP);
            bool has_compress = HasFeature(server_item, FEATURE_COMPRESS);
            if (has_zip)
            {
                if (CFileUtil.UnCompressBytes(bytes, ref bytes_need_save))
                {
                    save_size = bytes_need_save.Length;
                }
                else
                {
                    string log_str = "[Download]uncompress dynamic zip error:" + save_full_name;
                    Debuger.LogError(log_str);
                    UDPSender.sendMessageOnlyDeviceid(log_str);
                    return false;
                }
            }
            else if(has_compress)
            {
                // 3 * 1024 * 1000 = 3,072,000 bytes is the largest unpacked size. A negative
                // return is an error code. After this, bytes_need_save is the shared buffer, and
                // only its first save_size bytes are valid.
                int mem_max = 3 * 1024 * 1000;
                if(m_uncompress_buff == null){
                    m_uncompress_buff = new byte[mem_max];
                }
                int save_size_r = ExternalLib.UnzipContent(bytes, bytes.Length, m_uncompress_buff, mem_max, false);
                if (save_size_r < 0)
                {
                    string log_str = "[Download]uncompress dynamic file error, ret code:" + save_size_r + ", " + save_full_name;
                    Debuger.LogError(log_str);
                    UDPSender.sendMessageOnlyDeviceid(log_str);
                    return false;
                }
                bytes_need_save = m_uncompress_buff;
                save_size = save_size_r;
            }
            // The explicit length matters because the shared buffer is larger than the content.
            bool save_ok = CFileUtil.SaveObject(bytes_need_save, save_size, save_full_name);
            if (save_ok)
            {
                FileInfo fi = new FileInfo(save_full_name);
                if (!fi.Exists)
                {
                    string log_str = "[Download]save dynamic file fail, expect len:" + bytes.Length + "," + save_size + "," + save_full_name;
                    Debuger.LogError(log_str);
                    UDPSender.sendMessageOnlyDeviceid(log_str);
                    save_ok = false;
                }
                else if (save_size != fi.Length)
                {
                    string log_str = "[Download]save dynamic file fail, expect len:" + bytes.Length + ", real len:" + save_size + fi.Length + "," + save_full_name;
                    Debuger.LogError(log_str);
                    UDPSender.sendMessageOnlyDeviceid(log_str);
                    save_ok = false;
                }
                else if (!IsFileByteMatch(fi, bytes_need_save, save_size))
                {
                    string log_str = "[Download]save dynamic file fail, expect byte," + save_size + "," + save_full_name;
                    Debuger.LogError(log_str);
                    UDPSender.sendMessageOnlyDeviceid(log_str);
                    save_ok = false;
                }
                if (!save_ok)
                {
                    // Removing the file makes NeedUpdateAsset report the asset as missing on the
                    // next check.
                    if (File.Exists(save_full_name))
                    {
                        File.Delete(save_full_name);
                    }
                    if (File.Exists(save_full_name))
                    {
                        File.Delete(save_full_name);
                    }
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        catch (Exception e)
        {
            Debuger.LogError("[Download]save to disk exception:" + e.Message);
            BuglyReportManager.AddException(e);
            return false;
        }
        return true;
    }

	/// <summary>
	/// On-demand request. A packaged copy is used if possible. If the asset is already queued at an
	/// equal or higher priority, nothing changes. If it is queued lower, it is removed and inserted
	/// again at the new priority, and its size is added to the total.
	/// </summary>
	public static void TryDownLoadAsset(AssetInfo asset_info, int priority = 10)
    {
        if (asset_info == null)
        {
            return;
        }
        if (HasLocalTakeOver(asset_info))
        {
            return;
        }
        bool add_flag = true;
        for (int i = 0; i < m_wait_download_list.Count; i++)
        {
            var asset = m_wait_download_list[i];
            if (asset.m_pkg_name == asset_info.m_pkg_name && asset.m_asset_name == asset_info.m_asset_name)
            {
                if (asset.m_priority >= priority)
                {
                    add_flag = false;
                }
                else
                {
                    m_wait_download_list.RemoveAt(i);
                }
                break;
            }
        }
        if (add_flag)
        {
            asset_info.m_priority = priority;
            m_needful_assets_total_size += asset_info.m_size;
            AddWaitList(asset_info);
        }
    }

    /// <summary>
    /// Assumes the list is sorted in descending priority. The item goes after every entry of equal
    /// or higher priority, so equal priorities stay first in, first out. For example, inserting 1
    /// into [10,1,0,0] gives index 2 and [10,1,1,0,0].
    /// </summary>
    static void AddWaitList(AssetInfo asset_info)
    {
        int insert_index = 0;
        for (int i = 0; i < m_wait_download_list.Count; i++)
        {
            if (m_wait_download_list[i].m_priority >= asset_info.m_priority)
            {
                insert_index++;
            }
            else
            {
                break;
            }
        }
        m_wait_download_list.Insert(insert_index, asset_info);
    }

    static bool HasFeature(AssetInfo asset_info, string feature)
    {
        return asset_info.m_param.Contains(feature);
    }

    static bool HasFeature(string asset_name, string feature)
    {
        return asset_name.Contains(feature);
    }

    private static void SendNetLog(string log_content)
    {
        Hashtable ht_log = new Hashtable();
        ht_log.Add(ParamKey.log_content, log_content);
        MsgManager.Broadcast(MsgHelper.Action(MsgData.AssetUpdateManager, MsgData.action_send_net_log), ht_log);
    }

    /// <summary>
    /// Returns false for an asset absent from the server metadata. Otherwise the asset counts as
    /// downloaded when its file exists and is current. If it is not and start_download is set, it
    /// is queued at the given priority.
    /// </summary>
    public static bool IsAssetDownloaded(string pkg_name, string asset_name, bool start_download = false, int priority = 10)
    {
        bool download_flag = false;
        asset_name = asset_name.ToLower();
        AssetInfo asset_info = GetAssetInfo(pkg_name, asset_name);
        if (asset_info == null)
        {
            return download_flag;
        }
        download_flag = File.Exists(GetAssetFullName(pkg_name, asset_name)) && !AssetUpdateManager.NeedUpdateAsset(asset_info);
        if (!download_flag )
        {
            if (start_download)
            {
                AssetUpdateManager.TryDownLoadAsset(asset_info, priority);
            }
        }
        return download_flag;
    }

    /// <summary>
    /// Slashes become '%' to match the flat keys. Deleting the file makes the asset stale, and it
    /// is then requested at the default priority 10.
    /// </summary>
    public static void AssetReDownload(string pkg_name, string asset_name)
    {
        asset_name = asset_name.Replace("/", "%").ToLower();
        AssetInfo asset_info = GetAssetInfo(pkg_name, asset_name);
        if (asset_info == null)
        {
            return;
        }
        string asset_full_name = GetAssetFullName(pkg_name, asset_name);
        if (File.Exists(asset_full_name))
        {
            File.Delete(asset_full_name);
        }
        AssetUpdateManager.TryDownLoadAsset(asset_info);
    }

    /// <summary>
    /// Lists the packages in the local metadata, with base first. A package is dropped if any of
    /// its ".force" assets still needs an update. If base is absent, the whole list comes back
    /// empty.
    /// </summary>
    public static List<string> GetAllPackageName()
    {
        List<string> pkg_list = new List<string>();
        if (m_local_data == null)
        {
            ReadLocalAssetsInfo();
        }
        if (m_server_data == null)
        {
            return pkg_list;
        }

        var pkg_set = m_local_data.keys;
        for (int i = 0, count = m_local_data.keys_count; i < count; ++i)
        {
            string pkg_name = pkg_set[i];
            if (pkg_name == AssetUpdateManager.m_base_pkg_name)
            {
                pkg_list.Insert(0, pkg_name);
            }
            else
            {
                pkg_list.Add(pkg_name);
            }
        }

        var server_pkg_set = m_server_data.keys;
        for (int i = 0, count = m_server_data.keys_count; i < count; ++i)
        {
            string pkg_name = server_pkg_set[i];
            // Server packages that are not already in the local metadata are skipped.
            if (!pkg_list.Contains(pkg_name))
            {
                continue;
            }
            JSONObject pkg_json = m_server_data[pkg_name];
            var pkg_asset_set = pkg_json.keys;
            for (int j = 0, j_count = pkg_json.list_count; j < j_count; ++j)
            {
                string asset_name = pkg_asset_set[j];
                AssetInfo asset_item = ParseAssetInfo(pkg_json[asset_name], pkg_name, Regex.Split(asset_name, AssetUpdateManager.SPLIT)[0]);
                if (HasFeature(asset_item, AssetUpdateManager.FEATURE_FORCE) && NeedUpdateAsset(asset_item))
                {
                    Debug.LogError(asset_item.m_pkg_name+"is NOT an integrity pkg, please download item first:"+asset_item.m_asset_name+", param:"+asset_item.m_param);
                    pkg_list.Remove(pkg_name);
                    break;
                }
            }
        }
        if (pkg_list.Count > 0 && pkg_list[0] != AssetUpdateManager.m_base_pkg_name)
        {
            Debug.LogError("No base package!");
            pkg_list.Clear();
        }
        return pkg_list;
    }

    /// <summary>
    /// Lowercases asset_name through ref. A name with a dot is mapped by its second dot segment, so
    /// "a.b.png" gives "b" and returns NONE. A name without a dot tries .lua, .png, .txt and
    /// .assetbundle in that order. Each failed probe of a name in the server metadata queues a
    /// download at priority 10.
    /// </summary>
    public static AssetType GetAssetType(ref string full_name, string pkg_name, ref string asset_name)
    {
        asset_name = asset_name.ToLower();
        if (string.IsNullOrEmpty(pkg_name) || string.IsNullOrEmpty(asset_name))
        {
            full_name = string.Empty;
            return AssetType.NONE;
        }

        string[] asset_seg_array = asset_name.Split('.');

        if (asset_seg_array.Length > 1)
        {
            AssetType asset_type = AssetType.NONE;
            full_name = GetAssetFullName(pkg_name, asset_name);
            // Checking also starts the download, so the first call for a missing asset returns
            // NONE while the download is queued.
            if (!IsAssetDownloaded(pkg_name, asset_name, true))
            {
                full_name = string.Empty;
                return AssetType.NONE;
            }

            switch ("." + asset_seg_array[1])
            {
                case FEATURE_LUA:
                    {
                        asset_type = AssetType.TEXT;
                        break;
                    }
                case FEATURE_TEXT:
                    {
                        asset_type = AssetType.TEXT;
                        break;
                    }
                case FEATURE_PNG:
                    {
                        asset_type = AssetType.TEXTURE;
                        break;
                    }
                case FEATURE_ASSETBUNDLE:
                    {
                        asset_type = AssetType.ASSETBUNDLE;
                        break;

                    }
                case FEATURE_BYTES:
                    {
                        asset_type = AssetType.BYTES;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            return asset_type;
        }

        string new_asset_name = string.Empty;
        new_asset_name = asset_name + FEATURE_LUA;
        full_name = GetAssetFullName(pkg_name, new_asset_name);
        if (IsAssetDownloaded(pkg_name, new_asset_name, true))
        {
            asset_name = new_asset_name;
            return AssetType.TEXT;
        }

        new_asset_name = asset_name + FEATURE_PNG;
        full_name = GetAssetFullName(pkg_name, new_asset_name);
        if (IsAssetDownloaded(pkg_name, new_asset_name, true))
        {
            asset_name = new_asset_name;
            return AssetType.TEXTURE;
        }

        new_asset_name = asset_name + FEATURE_TEXT;
        full_name = GetAssetFullName(pkg_name, new_asset_name);
        if (IsAssetDownloaded(pkg_name, new_asset_name, true))
        {
            asset_name = new_asset_name;
            return AssetType.TEXT;
        }

        new_asset_name = asset_name + FEATURE_ASSETBUNDLE;
        full_name = GetAssetFullName(pkg_name, new_asset_name);
        if (IsAssetDownloaded(pkg_name, new_asset_name, true))
        {
            asset_name = new_asset_name;
            return AssetType.ASSETBUNDLE;
        }

        full_name = string.Empty;
        return AssetType.NONE;
    }

    /// <summary>
    /// Lowercases the name. Returns null when the package or key is missing from the server
    /// metadata.
    /// </summary>
    public static AssetInfo GetAssetInfo(string pkg_name, string asset_name)
    {
        asset_name = asset_name.ToLower();
        JSONObject asset_json = GetAssetJson(m_server_data, pkg_name, asset_name);
        if (!JSONObject.IsValid(asset_json))
        {
            return null;
        }
        return ParseAssetInfo(asset_json, pkg_name, asset_name);
    }

    /// <summary>
    /// The current size is the saved bytes plus the bytes received so far by active downloads.
    /// </summary>
    public static void GetUpdateProgress(ref int cur_size, ref int total_size)
    {
        cur_size = m_needful_assets_loaded_size + m_needful_assets_loading_size;
        total_size = m_needful_assets_total_size;
    }

    /// <summary>
    /// True when the name starts with any of the three names that LoginModel returns.
    /// </summary>
    public static bool IsLoadingStaticData(string asset_name)
    {
        if (asset_name.StartsWith(LoginModel.GetCurDocName())
            || asset_name.StartsWith(LoginModel.GetLakeName())
            || asset_name.StartsWith(LoginModel.GetCurSubDocName())
        )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Prefix match against the list. An empty list gives false, and an empty prefix matches every
    /// name.
    /// </summary>
    public static bool NeedLoadData(List<string> asset_key_list, string asset_name)
    {
        for (int i = 0; i < asset_key_list.Count; ++i)
        {
            if (asset_name.StartsWith(asset_key_list[i]))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Also true before anything is queued, since 0 &gt;= 0. Assets queued by FilterNoBaseMeta do
    /// not count toward the total.
    /// </summary>
    public static bool IsFinishedBaseUpdate()
    {
        return m_needful_assets_loaded_size >= m_needful_assets_total_size;
    }

    /// <summary>
    /// Resolves the bare name to its full key through m_pkg_asset_dict, so lookups in the server,
    /// local and raw metadata all use keys recorded from the server data.
    /// </summary>
    private static JSONObject GetAssetJson(JSONObject assets_json, string pkg_name, string asset_name)
    {
        if (assets_json != null && assets_json.type != JSONObject.Type.NULL)
        {
            JSONObject pkg_json = assets_json[pkg_name];
            if (pkg_json != null && pkg_json.type != JSONObject.Type.NULL)
            {
                string asset_key = AssetUpdateManager.GetAssetKey(pkg_name, asset_name); 
                return pkg_json[asset_key];
            }
        }
        return null;
    }

    /// <summary>
    /// Stores the given server entry under the full key in the local package object, creating that
    /// object if it is absent.
    /// </summary>
    static void UpdateAssetInfo(AssetInfo asset_info, JSONObject asset_json)
    {
        if (asset_json == null)
        {
            return;
        }
        JSONObject pkg_json = m_local_data[asset_info.m_pkg_name];
        string asset_key = GetAssetKey(asset_info.m_pkg_name, asset_info.m_asset_name);
        if (pkg_json == null)
        {
            pkg_json = new JSONObject(JSONObject.Type.OBJECT);
        }
        pkg_json.SetField(asset_key, asset_json);
        m_local_data.SetField(asset_info.m_pkg_name, pkg_json);
    }

    /// <summary>
    /// Read-only folder of files packaged with the app, together with their metadata.
    /// </summary>
    public static string ASSETS_RELEASE_PATH
    {
        get
        {
            return Application.streamingAssetsPath + "/ResourcesAssetBundle/Android/";
        }
    }

    /// <summary>
    /// Relative editor folder from which the debug metadata and debug assets are read.
    /// </summary>
    public static string PACKAGE_GEN_PATH = "./Assets/ResourcesAssetBundle/Android/";
    public static string PACKAGE_PLATFORM_PUBLISH_PATH = "./Assets/StreamingAssets/ResourcesAssetBundle/Android/";

    /// <summary>
    /// Builds an entry in the metadata format, with key = name + SPLIT + param, plus md5, size and
    /// ts, the three fields ValidityCheckAndSetRight requires. For example, "ui.png" with ".force"
    /// gives key "ui.png---.force".
    /// </summary>
    public static JSONObject AssetInfoToJson(AssetInfo asset_item)
    {
        JSONObject pkg_json = new JSONObject(JSONObject.Type.OBJECT);
        pkg_json.SetField(ParamKey.key, new JSONObject(asset_item.m_asset_name + SPLIT + asset_item.m_param));
        pkg_json.SetField(ParamKey.md5, new JSONObject(asset_item.m_md5));
        pkg_json.SetField(ParamKey.size, new JSONObject(asset_item.m_size));
        pkg_json.SetField(ParamKey.ts, new JSONObject(asset_item.m_timestamp));
        return pkg_json;
    }
}
