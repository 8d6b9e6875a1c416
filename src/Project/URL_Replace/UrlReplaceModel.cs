/*
 * Holds the URL replacement state as statics, fills it from a JSON config and hands probing to a
 * UrlReplaceHelper component. Init must run first to create the helper and the dictionaries.
 * StartReplaceUrl then clears old lists, reloads the JSON (the downloaded url_replace.lua if
 * present, otherwise the bundled Config/UrlReplaceJson resource) and restarts the CheckUrlCanReach
 * coroutine. The JSON is walked down a key path built from Const flags to one node that lists
 * addresses per URL_TYPE, path tails and a timeout. m_url_replace_over is raised when the helper
 * finishes, or at once when replacement is turned off.
 */
using System.Collections.Generic;
using System.IO;

public class UrlReplaceModel {
    public static bool m_url_replace_over;
    private static UrlReplaceHelper m_url_replace_helper;
    public static Dictionary<string, List<string>> m_url_list_dic;
    public static Dictionary<string, string> m_url_tail_dic;
    /// <summary>
    /// Seconds a probe may run before its address is accepted; Init sets this to 0.2.
    /// </summary>
    public static float m_time_out;
    public UrlReplaceModel() {

    }

    public static string m_svr_tail = "platform=ios/vs=1.0/sid=0/cmd=login_get";

    /// <summary>
    /// Tails appended to the server base address. UnInit does not reset them, so a JSON without a
    /// tail keeps the previous value.
    /// </summary>
    public static string m_result_svr_tail = string.Empty;
    public static string m_result_rank_tail = string.Empty;
    public static string m_result_chat_tail = string.Empty;
    public static string m_result_iap_tail = string.Empty;

    public static void Init() {
        m_url_replace_helper = Manager.GetManagerObj().AddComponent<UrlReplaceHelper>();
        m_url_replace_over = false;
        m_time_out = 0.2f;
        m_url_list_dic = new Dictionary<string, List<string>>();
        m_url_tail_dic = new Dictionary<string, string>();
    }

    public static void UnInit() {
        // Clearing is needed because GetUrlFromJson uses Add, which would throw on a key left over
        // from an earlier run.
        m_url_list_dic.Clear();
        m_url_tail_dic.Clear();
        m_url_replace_over = false;
    }

    public static void StartReplaceUrl() {
        if (!Const.NEED_REPLACE_URL) {
            m_url_replace_over = true;
            return;
        }
        UnInit();
        LoadUrlFromDynamicAsset();
        // Stopping by name first keeps only one probing pass running when this is called again.
        m_url_replace_helper.StopCoroutine("CheckUrlCanReach");
        m_url_replace_helper.StartCoroutine("CheckUrlCanReach");
    }

    public static void LoadUrlFromDynamicAsset() {
        bool file_exists = System.IO.File.Exists(AssetUpdateManager.GetAssetFullName("base", "url_replace.lua"));
        if (file_exists) {
            string content = Load.ForceLoadLua("base", "url_replace.lua");
            JSONObject url_json = new JSONObject(content);
            LoadDataFromJson(url_json);
        } else {
            UnityEngine.Debug.LogError("the url replace lua don't download");
            UnityEngine.TextAsset url_replace_txt = (UnityEngine.TextAsset)UnityEngine.Resources.Load("Config/UrlReplaceJson");
            JSONObject url_json = new JSONObject(url_replace_txt.text);
            LoadDataFromJson(url_json);
        }
    }

    public static void LoadDataFromJson(JSONObject url_json) {
        GetUrlTimeOut(url_json);
        List<string> key_list = new List<string>();
        key_list.Add(Const.ACCOUNT_LOGIN_PLATFROM);
        if (Const.IS_RELEASE) {
            key_list.Add("release");
        } else {
            key_list.Add("debug");
            // For a debug build without encryption the path is [platform, "debug", backstage name,
            // "decrypt"].
            key_list.Add(((BACKSTAGE_SELECT_TYPE)Const.BACKSTAGE_SELECT).ToString());
        }
        if (Const.WITH_ENCRYPT) {
            key_list.Add("encrypt");
        } else {
            key_list.Add("decrypt");
        }
        url_json = GetUrlJson(url_json, key_list);
        foreach (URL_TYPE item in System.Enum.GetValues(typeof(URL_TYPE))) {
            GetUrlFromJson(url_json, item.ToString());
        }
        GetUrlTailFromJson(url_json);
    }

    public static void GetUrlTimeOut(JSONObject url_json) {
        if (url_json.HasField("time_out")) {
            // A top-level time_out applies first; a time_out inside the selected node, read in
            // GetUrlTailFromJson, overrides it.
            m_time_out = (float)url_json["time_out"].n;
        }
    }

    public static JSONObject GetUrlJson(JSONObject url_json, List<string> key_list) {
        for (int i = 0, j = key_list.Count; i < j; ++i) {
            // Each key descends one level into the nested objects.
            url_json = url_json[key_list[i]];
        }
        return url_json;
    }

    public static void GetUrlFromJson(JSONObject url_json, string url_type) {
        string url;
        List<string> url_list = new List<string>();
        if (url_json.HasField(url_type)) {
            for (int i = 0, j = url_json[url_type].list_count; i < j; ++i) {
                url = url_json[url_type][i].str;
                // Duplicates are dropped while first-seen order is kept, so index 0 stays the
                // default. A missing key yields an empty list, which the helper treats as nothing
                // to set.
                if (!url_list.Contains(url)) {
                    url_list.Add(url);
                }
            }
        }
        m_url_list_dic.Add(url_type, url_list);
    }

    public static void GetUrlTailFromJson(JSONObject url_json) {
        if (url_json.HasField("svr_tail")) {
            m_result_svr_tail = url_json["svr_tail"].str;
        }
        if (url_json.HasField("rank_tail")) {
            m_result_rank_tail = url_json["rank_tail"].str;
        }
        if (url_json.HasField("chat_tail")) {
            m_result_chat_tail = url_json["chat_tail"].str;
        }
        if (url_json.HasField("iap_tail")) {
            m_result_iap_tail = url_json["iap_tail"].str;
        }
        if (url_json.HasField("time_out")) {
            m_time_out = (float)url_json["time_out"].n;
        }
    }
}
