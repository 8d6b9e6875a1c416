/*
 * Probes candidate addresses for each URL_TYPE one after another and writes the chosen address
 * into Const, then sets UrlReplaceModel.m_url_replace_over so callers can tell the pass has
 * finished. The address lists and the timeout come from UrlReplaceModel, which must have filled
 * m_url_list_dic before the coroutine starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UrlReplaceHelper : MonoBehaviour {
    public UrlReplaceHelper() {
    }

    /// <summary>
    /// Each type's probe runs to completion before the next one starts, in enum order, so the done
    /// flag is raised only after every type has been handled.
    /// </summary>
    private IEnumerator CheckUrlCanReach() {
        foreach (URL_TYPE url_type in System.Enum.GetValues(typeof(URL_TYPE))) {
            yield return StartCoroutine(RealCheckUrlCanReach(url_type));
        }
        UrlReplaceModel.m_url_replace_over = true;
    }

    /// <summary>
    /// Picks one address for the given type. The first entry is the default, and only entries from
    /// index 1 on are requested, stopping at the first one that finishes without error.
    /// </summary>
    private IEnumerator RealCheckUrlCanReach(URL_TYPE url_type) {
        List<string> url_list = UrlReplaceModel.m_url_list_dic[url_type.ToString()];
        string can_reach_url;
        if (url_list.Count > 0) {
            can_reach_url = url_list[0];
        } else {
            can_reach_url = string.Empty;
            // An empty list ends the coroutine here, so every Const value for this type is left
            // unchanged.
            yield break;
        }
        for (int i = 1, imax = url_list.Count; i < imax; ++i) {
            string url = url_list[i];
            WWW www = new WWW(url);
            float cur_time = Time.realtimeSinceStartup;
            while (!www.isDone) {
                if (!string.IsNullOrEmpty(www.error)) {
                    continue;
                }
                // Once a request has been running for m_time_out seconds (0.2 by default), its
                // address is taken as the chosen one, and setting i to imax ends the outer loop as
                // well.
                if (Time.realtimeSinceStartup - cur_time >= UrlReplaceModel.m_time_out) {
                    can_reach_url = url;
                    i = imax;
                    break;
                }
                yield return new WaitForEndOfFrame();
            }

            if (string.IsNullOrEmpty(www.error)) {
                can_reach_url = url;
                break;
            }
        }

        switch (url_type)
        {
            case URL_TYPE.server_url:
                // Server, rank, chat and IAP endpoints share one base address, each with its own
                // tail read from the JSON.
                Const.s_server_url = can_reach_url + UrlReplaceModel.m_result_svr_tail;
                Const.m_rank_url = can_reach_url + UrlReplaceModel.m_result_rank_tail;
                Const.s_chat_url = can_reach_url+UrlReplaceModel.m_result_chat_tail;
                Const.s_iap_url = can_reach_url + UrlReplaceModel.m_result_iap_tail;
                UnityEngine.Debug.LogError("-------server_url has set :" + can_reach_url + "--------");
                break;
            case URL_TYPE.static_url:
                Const.s_static_url = can_reach_url;
                UnityEngine.Debug.LogError("-------static_url has set :" + can_reach_url + "--------");
                break;
            case URL_TYPE.account_url:
                Const.s_account_url = can_reach_url;
                UnityEngine.Debug.LogError("-------account_url has set :" + can_reach_url + "--------");
                break;
            case URL_TYPE.socket_url:
                // The full list is kept alongside the chosen entry.
                Const.s_socket_url_list = url_list;
                Const.s_socket_url = can_reach_url;
                UnityEngine.Debug.LogError("-------socket_url has set :" + can_reach_url + "--------");
                break;
            case URL_TYPE.init_url:
                // Expects "host:port". For "game:9000" the host becomes "game" and s_init_port
                // becomes 9000; a port that fails to parse sets s_init_port to 0.
                Const.s_init_host = can_reach_url.Split(new char[] { ':' })[0];
                int.TryParse(can_reach_url.Split(new char[] { ':' })[1], out Const.s_init_port);
                UnityEngine.Debug.LogError("-------init_url has set :" + can_reach_url + "--------");
                break;
            default:
                break;
        }
    }
}
