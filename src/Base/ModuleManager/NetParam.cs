/*
 * Holds one request's settings, callbacks and outcome, which Net reads and writes as the request
 * moves from queue to download to callback. Init assigns a fresh sequence number from a counter
 * shared by all instances. Init also creates m_params, so it must run before AddParam.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NetParam
{
    // 正常响应模式
    public bool m_is_response_valid = true;

    // 重试次数
    public int m_retry_time = 1;

    // 请求超时时间
    public float m_time_out = 15;

    // 最小超时时间
    public float m_wait_time = -1.0f;

    /// <summary>
    /// When set, SendRequest records the request in Net's session table and defaults m_wait_time to
    /// 0.6.
    /// </summary>
    public bool m_sync;

    public string m_host;

    public string m_command;

    public int m_request_type;

    public bool m_can_abandon;

    public bool m_abandon_other;

    public bool m_is_time_out;

    public string m_error;

    /// <summary>
    /// Holds the WWW while downloading; for sync requests it is set back to null at the end to mark
    /// the session finished.
    /// </summary>
    public WWW m_result;

    public int m_err_code;

    public float m_time_cost;

    public Callback<NetParam> m_suc_callback;

    public Callback<NetParam> m_fail_callback;

    public Callback<NetParam> m_over_callback;

    public Callback<NetParam> m_abandon_callback;

    public int m_seq_num;

    public string m_url;

    public int m_cur_page;

    /// <summary>
    /// Shared by all instances and changed without locking.
    /// </summary>
    private static int m_static_seq_num = 0;

    public long m_begin_time;

    public int m_is_login = 0;

    // 缓存数据
    public Hashtable m_params;

    // 显示plz wait
    public bool m_show_mask;

    // socket类型的session判断
    public bool m_session_over = false;

    // 接受协议是否处理完成
    public bool m_receive_pkg_over = false;

    // 是否可以处理协议
    public bool m_can_process_pkg = true;

    // socket类型
    public bool m_is_socket = true;

    // socket 服务类型
    public int m_service_type = 2003;

    // socket 协议数据
    public List<client_netio_protocol.ClientResponse> m_socket_response_list;

    // 是否是pb数据
    public bool m_is_pb_data = false;

    // 请求失败，尝试二次请求
    public bool m_need_retry = false;

    // 当前网络请求命令下发前，清除指定命令已经存在的网络请求
    public bool m_abandon_by_commond = false;

    // 是否请求失败需要本地数据返回前端
    public bool m_need_local_data = false;

    // 需要清除的本地表格
    public List<string> m_local_table = null;


    public void Init(string host, string command, int request_type = 0, bool can_abandon = false, bool abandon_other = false, bool is_socket = false, bool abandon_other_by_command = false, bool need_local_data = false)
    {
        m_host = host;
        m_can_abandon = can_abandon;
        m_abandon_other = abandon_other;
        m_command = command;
        m_request_type = request_type;
        m_params = new Hashtable();
        m_static_seq_num++;
        // Example: a counter of 10000000 increments to 10000001, passes the limit and resets, so
        // this request gets sequence 0.
        if (m_static_seq_num > 10000000)
            m_static_seq_num = 0;
        m_seq_num = m_static_seq_num;
        // Every request shows the mask by default; Net broadcasts it only after a positive
        // m_wait_time has elapsed.
        m_show_mask = true;

        m_is_socket = is_socket;

        m_abandon_by_commond = abandon_other_by_command;
        m_need_local_data = need_local_data;
    }

    public void AddParam(object k, object v)
    {
        // A repeated key replaces the earlier value.
        if (m_params.ContainsKey(k))
        {
            m_params.Remove(k);
        }
        m_params.Add(k, v);
    }

    public void SetIsLogin()
    {
        m_is_login = 1;
    }

    public void SetRetryTimes(int retry)
    {
        m_retry_time = retry;
    }

    public void SetTimeOut(int time_out)
    {
        // Takes whole seconds only.
        m_time_out = time_out;
    }

    public void SetCallBack(Callback<NetParam> suc, Callback<NetParam> fail)
    {
        m_suc_callback = suc;
        m_fail_callback = fail;
    }

    public virtual string ToUrl()
    {
        // The base returns an empty string; SendRequest reads m_url rather than calling this.
        return string.Empty;
    }

    // 设置网络请求结束后，由DataManager去清除本地数据表的回调函数
    // 若m_need_local_data变量开启，请求失败情况下，本地数据表内容不会被清空
    public void SetCleanLocalTableCallBack(List<string> name_list)
    {
        m_local_table = name_list;

        // Without m_abandon_by_commond the list is stored but no callback is set; Net runs the
        // abandon callback when it drops this request from its queue.
        if (m_abandon_by_commond)
        {
            m_abandon_callback = DataManager.ClearLocalTable;
        }
    }
}
