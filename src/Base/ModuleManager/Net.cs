/*
 * Queues HTTP requests in one NetQueue per request type, runs each request through a Unity WWW
 * coroutine with a timeout and an optional mask broadcast, and tracks synchronous requests in a
 * session table keyed by sequence number. AddRequest fills the queues and GetRequest hands out the
 * next request that a queue allows. SendRequest stores a sync request's session with m_result
 * holding the WWW, then sets m_result to null once the request finishes. SyncRequest and
 * GetProgress read that null as "finished". Init creates the NetHelper component and resets the
 * queues and sessions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Net : Manager
{
    public static NetHelper netHelper;
    /// <summary>
    /// One queue per m_request_type, created on the first request of that type.
    /// </summary>
    static Dictionary<int, NetQueue> m_type_to_queue_hash = new Dictionary<int, NetQueue>();
    /// <summary>
    /// Sync sessions by m_seq_num; a non-null m_result means running, a null one means finished.
    /// </summary>
    static Dictionary<int, NetParam> m_session_hash = new Dictionary<int, NetParam>();

    /// <summary>
    /// 初始化网络模块
    /// </summary>
    public static int Init()
    {
        netHelper = Manager.GetManagerObj().AddComponent<NetHelper>();
        // Calls Uninit on each queue, but the queues stay registered under their types.
        ClearRequest();
        m_session_hash.Clear();

        if (netHelper != null)
        {
            netHelper.StopRequest();
        }

        return 0;
    }

    /// <summary>
    /// 异步请求
    /// </summary>
    public static int AsyncRequest(NetParam param)
    {
        AddRequest(param);
        // The sequence number is returned even when the queue rejected the request.
        return param.m_seq_num;
    }

    /// <summary>
    /// 同步请求
    /// </summary>
    public static IEnumerator SyncRequest(NetParam param)
    {
        bool ret = AddRequest(param);
        if (!ret)
        {
            // A rejected request gets no session, so there is nothing to wait for.
            yield break;
        }

        // By default GetSessionOver removes the finished session, so GetProgress returns 0 for
        // this number afterwards.
        while (!GetSessionOver(param.m_seq_num))
        {
            yield return null;
        }
    }

    /// <summary>
    /// 获取进度
    /// </summary>
    public static float GetProgress(int seq_num)
    {
        // Returns 0 for an unknown number, the WWW progress while running, and 1 once finished but
        // not yet removed.
        if (m_session_hash.ContainsKey(seq_num))
        {
            if (m_session_hash[seq_num].m_result != null)
            {
                return m_session_hash[seq_num].m_result.progress;
            }
            else
            {
                return 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// 查询会话是否结束
    /// </summary>
    private static bool GetSessionOver(int seq_num, bool clear_code=true)
    {
        // An absent session counts as not over.
        if (m_session_hash.ContainsKey(seq_num))
        {
            if (m_session_hash[seq_num].m_result == null)
            {
                if(clear_code)
                    m_session_hash.Remove(seq_num);
                return true;
            }
            else
            {
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// 设置会话
    /// </summary>
    private static int SetSession(NetParam param)
    {
        // Reusing a sequence number overwrites the earlier session.
        if (m_session_hash.ContainsKey(param.m_seq_num))
        {
            m_session_hash.Remove(param.m_seq_num);
        }
        m_session_hash.Add(param.m_seq_num, param);
        return 0;
    }
    
    public static IEnumerator SendRequest(NetParam param)
    {
        // Real time is used, so Time.timeScale does not stretch the timeout.
        float begin_time = Time.realtimeSinceStartup;
        float curr_time = begin_time;
        bool is_time_out = false;
        bool has_broadcasted = false;

        WWW www = null;
        if (!string.IsNullOrEmpty(param.m_url))
        {
            www = new WWW(param.m_url);
            param.m_result = www;
            if (param.m_sync)
            {
                SetSession(param);

                // A negative wait time on a sync request defaults to 0.6 seconds.
                if (param.m_wait_time < 0.0f)
                {
                    param.m_wait_time = 0.6f;
                }
            }

            while (!www.isDone && !is_time_out)
            {
                curr_time = Time.realtimeSinceStartup;
                if (curr_time - begin_time > param.m_time_out)
                {
                    Debuger.LogError("async request time out, cost: " + (curr_time - begin_time));
                    is_time_out = true;
                }

                // Broadcasts the mask once, only when m_wait_time is positive; for example, with
                // 0.6 it fires after 0.6 s, then pauses 0.5 s.
                if (param.m_show_mask && !has_broadcasted && ((curr_time - begin_time) >= param.m_wait_time) && param.m_wait_time > 0.0f)
                {
                    has_broadcasted = true;
                    MsgManager.Broadcast(MsgHelper.Action("Mask", "action_mask_change"), null);
                    yield return new WaitForSeconds(0.5f);
                }

                yield return null;
            }

            // On failure m_result still holds the WWW; only m_error or m_is_time_out mark the
            // failure.
            if (www.error != null || is_time_out)// 查询结果错误
            {
                Debuger.LogError(Time.realtimeSinceStartup + ":[Net error]: " + param.m_url + " , err= " + www.error + " , time_out= " + is_time_out);

                if (www.error != null)
                {
                    param.m_error = www.error;
                }

                if (is_time_out)
                {
                    param.m_is_time_out = is_time_out;
                }
            }
            else// 查询成功结果
            {
                param.m_result = www;
                yield return new WaitForSeconds(0.01f);
            }
        }
        else
        {
            Debuger.LogError("[Net error]: request_url null or empty");
            param.m_error = "request url empty.";
        }
        param.m_time_cost = Time.realtimeSinceStartup - begin_time;
        // Enforces a minimum duration: with a wait time of 0.6 and a cost of 0.2, it waits another
        // 0.4 s.
        if (param.m_wait_time > param.m_time_cost)
        {
            yield return new WaitForSeconds(param.m_wait_time - param.m_time_cost);
        }

        if (param.m_over_callback != null)
        {
            param.m_over_callback(param);
        }

        // Lets this type's queue hand out its next request.
        SetCanRequest(param);

        if (www != null)
        {
            if (param.m_sync)
            {
                // Clearing the result and storing the session again is what ends SyncRequest's
                // wait.
                param.m_result = null;
                SetSession(param);
            }
        }
    }

    public static NetParam GetRequest()
    {
        // Takes the first queue in dictionary order that allows a request; returns null if none
        // does.
        foreach (var cur_type in m_type_to_queue_hash)
        {
            if (cur_type.Value.CanRequest())
            {
                return cur_type.Value.GetRequest();
            }
        }

        return null;
    }

    private static bool AddRequest(NetParam param)
    {
        int request_type = param.m_request_type;
        if (m_type_to_queue_hash.ContainsKey(request_type))
        {
            // m_abandon_other clears every queued request of this type; otherwise only those that
            // ClearCanAbandonRequest returns are cleared. Each cleared request gets its abandon
            // callback.
            if (param.m_abandon_other)
            {
                List<NetParam> abandon_request = m_type_to_queue_hash[request_type].ClearAllRequest();
                for (int i = 0; i < abandon_request.Count; i++)
                {
                    if (abandon_request[i].m_abandon_callback != null)
                    {
                        abandon_request[i].m_abandon_callback(abandon_request[i]);
                    }
                }
            }
            else
            {
                List<NetParam> abandon_request = m_type_to_queue_hash[request_type].ClearCanAbandonRequest();
                for (int i = 0; i < abandon_request.Count; i++)
                {
                    if (abandon_request[i].m_abandon_callback != null)
                    {
                        abandon_request[i].m_abandon_callback(abandon_request[i]);
                    }
                }
            }

            bool ret = m_type_to_queue_hash[request_type].AddRequest(param);
            // A rejected request gets its own abandon callback and the caller gets false.
            if (!ret)
            {
                if (param.m_abandon_callback != null)
                {
                    param.m_abandon_callback(param);
                }
                return false;
            }
        }
        else
        {
            NetQueue queue = new NetQueue();
            // The first request of a type is queued without checking AddRequest's result.
            queue.AddRequest(param);
            m_type_to_queue_hash.Add(request_type, queue);
        }

        return true;
    }

    private static void SetCanRequest(NetParam param)
    {
        int request_type = param.m_request_type;
        if (m_type_to_queue_hash.ContainsKey(request_type))
        {
            m_type_to_queue_hash[request_type].SetCanRequest();
        }
    }

    private static void ClearRequest()
    {
        foreach (var cur_type in m_type_to_queue_hash)
        {
            cur_type.Value.Uninit();
        }
    }
    
    private static int GetRequestNum(NetParam param)
    {
        // Throws KeyNotFoundException for a type that has never been queued.
        return m_type_to_queue_hash[param.m_request_type].RequestNum();
    }
    
    public static string ReplaceJsonData(string json)
    {
        // Removes tabs and line breaks everywhere, including inside JSON string values.
        json = json.Replace("\t", string.Empty);
        json = json.Replace("\n", string.Empty);
        json = json.Replace("\r", string.Empty);
        return json;
    }
}
