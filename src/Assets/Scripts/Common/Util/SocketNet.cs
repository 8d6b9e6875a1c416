/*
 * Runs the client's request and response cycle over a Pomelo AsynchronousClient. Callers queue
 * NetParam requests per request type, and SocketNetHelper's Update calls SendRequest, ReceivePkg,
 * ProcessReceivePkg and ProcessTimeout every frame. Each request is tracked in m_session_hash by
 * its sequence number. A received package marks its session as received, but its callback runs
 * only once the session may process, which lets SyncRequest and DelayCheckParam hold results back
 * for a minimum wait. Init must run first, since it creates the client and the helper, and drops
 * or timeouts set m_need_reconnect, which the helper turns into a throttled Connect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using client_netio_protocol;
using Pomelo.DotNetClient;

//socket网络通信，通过封装的NetParam处理具体请求参数

public class SocketNet : MonoBehaviour
{
	/// <summary>
	/// Created by Init; its Update drives the whole cycle, so nothing is sent, received or timed
	/// out until this component exists.
	/// </summary>
	public static SocketNetHelper m_netHelper;
	/// <summary>
	/// One NetQueue per m_request_type; SendRequest takes at most one request from each queue per
	/// frame.
	/// </summary>
	private static Dictionary<int, NetQueue> m_type_to_queue_hash = new Dictionary<int, NetQueue>();	//系统中所有socket队列对象
	/// <summary>
	/// Filled by SetSession; entries leave when a response is processed, on timeout, when abandoned
	/// in AddRequest, or when Init or Connect clears everything.
	/// </summary>
	private static Dictionary<int, NetParam> m_session_hash = new Dictionary<int, NetParam>();	//网络流水号对应的网络会话
	/// <summary>
	/// Packages wait here until their session may process them; packages that are held back keep
	/// their order.
	/// </summary>
	private static List<Pomelo.DotNetClient.Package> m_receive_pkg_list = new List<Pomelo.DotNetClient.Package>();	//收到的网络数据包
	private static NetWorkState m_net_state = NetWorkState.CLOSED;	//网络状态
	public static bool m_need_reconnect = false; //socket 是否需要重新连接，当socket中断的时候，置为true
	public static bool m_need_sync_data = false; //socket需要重新同步数据，当socket连接成功时，置为true
	private static string m_host = string.Empty;	//服务器连接地址
	private static int m_port = 9090;		//服务器连接端口
	private static AsynchronousClient m_async_client = null;	//pomelo的Socket客户端对象
	/// <summary>
	/// Collected first and handled after the loop, so m_session_hash is not changed while it is
	/// being enumerated.
	/// </summary>
	private static List<NetParam> m_delete_seq_list = new List<NetParam>();	//顺序排列的队列，处理清理超时会话时使用的临时对象
	//初始化socket机制
	public static void Init(string host, int port)
	{
		m_host = host;
		m_port = port;
		m_async_client = AsynchronousClient.Instance();
		m_async_client.ClearAllPackage();
		m_async_client.Init(m_host, m_port, NetworkChanged);
		m_netHelper = Manager.GetManagerObj().AddComponent<SocketNetHelper>();
		m_net_state = NetWorkState.CLOSED;
		ClearRequest();
		m_session_hash.Clear();
		m_receive_pkg_list.Clear();
	}
	public static void SetHost(string host, int port)
	{
		m_host = host;
		m_port = port;
	}
	public static void GetHost(out string host, out int port)
	{
		host = m_host;
		port = m_port;
	}
	//连接服务器
	public static IEnumerator Connect(string host = "", int port = 0, bool show_mask = false)
	{
		// Only an attempt already in CONNECTING is refused; a CONNECTED socket is reinitialised
		// and reconnected.
		if (m_net_state == NetWorkState.CONNECTING)
		{
			Debuger.LogError("[Socket]No need connect, cur state is: " + m_net_state.ToString());
			yield break;
		}
		if (show_mask)
		{
			Hashtable hash_param = new Hashtable();
			hash_param.Add("status", (int)MaskStatus.TYPE_CONNECT);
			MsgManager.Broadcast(MsgHelper.Action("Mask", "action_open"), hash_param);
			MsgManager.Broadcast(MsgHelper.Action("Mask", "action_mask_change"), null);
		}
		Debuger.Log("[SocketNet] connect!!");
		// Both host and port must be given to replace the endpoint; otherwise the one from Init,
		// SetHost or NetworkChanged's backup lookup is used.
		if (host != string.Empty && port != 0)
		{
			m_host = host;
			m_port = port;
		}
		m_async_client.Init(m_host, m_port, NetworkChanged);
		Debuger.Log("[Socket]: start connect: " + m_host + ":" + m_port);
		LogManager.CBLog("[Socket]: start connect: " + m_host + ":" + m_port, true, false);
		UDPSender.sendMessage("[Socket]: start connect: " + m_host + ":" + m_port);
		// Pending requests are ended before the state is wiped: their callbacks run with
		// m_is_time_out set and their sessions are marked over, so waiting coroutines exit; then
		// queues, sessions and buffered packages from the old connection are dropped.
		ForceTimeoutSyncRequest();
		ClearRequest();
		m_session_hash.Clear();
		m_receive_pkg_list.Clear();
		m_net_state = NetWorkState.CLOSED;
		// The coroutine finishes once Reconnect is called; the outcome arrives later through
		// NetworkChanged, so closing the mask below does not mean the socket is connected.
		m_async_client.Reconnect();
		if (show_mask)
		{
			MsgManager.Broadcast(MsgHelper.Action("Mask", "action_close"), new Hashtable());
		}
	}
	//断开服务器连接
	public static void Disconnect()
	{
		m_async_client.Disconnect();
		// Reporting CLOSED here sets m_need_reconnect and loads the backup endpoint, so the helper
		// reconnects later once its conditions hold.
		NetworkChanged(NetWorkState.CLOSED);
	}
	//网络状态改变后的处理方法
	public static void NetworkChanged(NetWorkState state)
	{
		UnityEngine.Debug.LogError("[Socket]State change:" + state.ToString());
		m_net_state = state;
		if (state == NetWorkState.CONNECTING)
		{
			m_need_reconnect = false;
		}
		else if (state == NetWorkState.CONNECTED)
		{
			m_need_reconnect = false;
			// Makes the next SendRequest broadcast a full data refresh, if login is over.
			m_need_sync_data = true;
		}
		else if (state == NetWorkState.CLOSED || state == NetWorkState.ERROR || state == NetWorkState.DISCONNECTED)
		{
			m_need_reconnect = true;
		}
		else if (state == NetWorkState.TIMEOUT)
		{
			m_need_reconnect = true;
		}
		if (m_need_reconnect)
		{
			// Any failing state replaces m_host and m_port through
			// UserLinkerModel.GetBakServerEndPoint, so the next argument-less Connect uses that
			// endpoint.
			UserLinkerModel.GetBakServerEndPoint(ref m_host, ref m_port);
		}
	}
	//异步请求
	public static int AsyncRequest(NetParam param)
	{
		AddRequest(param);
		// If the caller cleared m_can_process_pkg, the helper holds the response until m_wait_time
		// has passed and then releases it; otherwise ProcessReceivePkg handles it as soon as it
		// arrives.
		if (!param.m_can_process_pkg)
		{
			m_netHelper.DelayCheckParam(param);
		}
		return param.m_seq_num;
	}
	//通过该方法执行网络请求
	public static IEnumerator SyncRequest(NetParam param)
	{
		bool is_weak = false;
		// Sync responses are held back. A negative m_wait_time becomes 0.6 s, used only to delay
		// the mask; a non-negative one also makes the request weak, so the release is padded to
		// m_wait_time. For example, with 1.0 and a reply after 0.3 s, it waits another 0.7 s.
		if (param.m_sync)
		{
			param.m_can_process_pkg = false;
			if (param.m_wait_time < 0.0f)
			{
				param.m_wait_time = 0.6f;
			}
			else
			{
				is_weak = true;
			}
		}
		bool ret = AddRequest(param);
		if (!ret)
		{
			yield break;
		}
		bool has_boradcasted = false;
		var begin_time = Time.realtimeSinceStartup;
		// Polls once per frame; an unknown sequence number counts as received, so a request
		// removed by a timeout or an abandon ends the loop.
		while (!GetReceivePkgOver(param.m_seq_num))
		{
			var curr_time = Time.realtimeSinceStartup;
			// The mask-change broadcast fires at most once, after m_wait_time seconds of waiting,
			// and is followed by a half-second pause.
			if (param.m_show_mask && !has_boradcasted && curr_time - begin_time >= param.m_wait_time && param.m_wait_time > 0.0f)
			{
				has_boradcasted = true;
				MsgManager.Broadcast(MsgHelper.Action("Mask", "action_mask_change"), null);
				yield return new WaitForSeconds(0.5f);
			}
			else
			{
				yield return null;
			}
		}
		param.m_time_cost = Time.realtimeSinceStartup - begin_time;
		if (is_weak)
		{
			if (param.m_wait_time > param.m_time_cost)
			{
				yield return new WaitForSeconds(param.m_wait_time - param.m_time_cost);
			}
		}
		// Only now can ProcessReceivePkg run the callback; the loop below waits until it has run
		// or the session is gone.
		SetCanProcesPkg(param.m_seq_num);
		while (!GetSessionOver(param.m_seq_num))
		{
			yield return null;
		}
	}
    //处理异常时的重连操作
    private static void HandleReload() 
    {
        m_async_client.Disconnect();
    }
    //异步操作，添加网络请求   
	private static bool AddRequest(NetParam param)
	{
		int user_type = param.m_request_type;
		param.m_begin_time = TimerManager.GameTime();
		// Before queuing, the type's queue drops requests by this param's policy: all of them with
		// m_abandon_other, those matching m_command with m_abandon_by_commond, otherwise those the
		// queue treats as abandonable.
		List<NetParam> remove_list = new List<NetParam>();
		if (m_type_to_queue_hash.ContainsKey(user_type))
		{
			//如果消息时终止服务器的数据返回，则清除所有数据
			if (param.m_abandon_other)
			{
				remove_list = m_type_to_queue_hash[user_type].ClearAllRequest();
			}
			else if (param.m_abandon_by_commond)
			{
				remove_list = m_type_to_queue_hash[user_type].ClearAbandonRequestByCommand(param.m_command);
			}
			else
			{
				remove_list = m_type_to_queue_hash[user_type].ClearCanAbandonRequest();
			}
			bool add_ret = m_type_to_queue_hash[user_type].AddRequest(param);
			if (add_ret)
			{
				SetSession(param);
			}
			else
			{
				// A param the queue refuses is handled like an abandoned one below: its
				// m_abandon_callback runs and it gets no session.
				remove_list.Add(param);
			}
		}
		else
		{
			NetQueue queue = new NetQueue();
			queue.AddRequest(param);
			m_type_to_queue_hash.Add(user_type, queue);
			SetSession(param);
		}
		// Dropped requests lose their sessions, so their responses find no session in
		// ProcessReceivePkg and are discarded.
		for (int i = 0; i < remove_list.Count; ++i)
		{
			if (m_session_hash.ContainsKey(remove_list[i].m_seq_num))
			{
				m_session_hash.Remove(remove_list[i].m_seq_num);

			}
			if (remove_list[i].m_abandon_callback != null)
			{
				remove_list[i].m_abandon_callback(remove_list[i]);
			}
		}
		return true;
	}
	//获取该请求是否完成
	private static bool GetSessionOver(int seq_no)
	{
		if (m_session_hash.ContainsKey(seq_no))
		{
			if (m_session_hash[seq_no].m_session_over)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		// A missing entry counts as over, because sessions are removed right after they finish or
		// time out.
		return true;
	}
	//获取请求收到的数据
	public static bool GetReceivePkgOver(int seq_no)
	{
		if (m_session_hash.ContainsKey(seq_no))
		{
			if (m_session_hash[seq_no].m_receive_pkg_over)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		return true;
	}
	//设置该请求为收到服务器返回消息
	private static void SetReceivePkgOver(int seq_no)
	{
		if (m_session_hash.ContainsKey(seq_no))
		{
			m_session_hash[seq_no].m_receive_pkg_over = true;
		}
	}
	//设置请求可以处理数据
	public static void SetCanProcesPkg(int seq_no)
	{
		if (m_session_hash.ContainsKey(seq_no))
		{
			m_session_hash[seq_no].m_can_process_pkg = true;
		}
	}
	//获取是否当前请求可以处理
	private static bool GetCanProcessPkg(int seq_no)
	{
		if (m_session_hash.ContainsKey(seq_no))
		{
			return m_session_hash[seq_no].m_can_process_pkg;
		}
		// Packages whose sequence number has no session pass this check, so they are never held in
		// m_receive_pkg_list.
		return true;
	}
	//清理数据
	private static void ClearRequest()
	{
		foreach(var i in m_type_to_queue_hash)
		{
			// Queues stay in the dictionary after Uninit and are reused by later requests of the
			// same type.
			i.Value.Uninit();
		}
		m_session_hash.Clear();
	}
	//设置数据最终抵达的回调
	private static int SetSession(NetParam param)
	{
		// A duplicate sequence number replaces the older param.
		if (m_session_hash.ContainsKey(param.m_seq_num))
		{
			m_session_hash.Remove(param.m_seq_num);
		}
		m_session_hash.Add(param.m_seq_num, param);
		return 0;
	}
	//设置异步操作为可以操作状态
	private static void SetCanRequest(NetParam param)
	{
		int user_type = param.m_request_type;

		if (m_type_to_queue_hash.ContainsKey(user_type))
		{
			// Reopens the type's queue after a request finishes, times out or is forced over;
			// SendRequest checks this through CanRequest.
			m_type_to_queue_hash[user_type].SetCanRequest();
		}
	}
	//发送请求
	public static void SendRequest()
	{
		foreach (var i in m_type_to_queue_hash)
		{
			// At most one request per type is handed to the client per call.
			if (i.Value.CanRequest())
			{
				var param = i.Value.GetRequest();
				m_async_client.AddSendPackage(param);
				Debuger.Log("[Socket]send request type:" + i.Key + ", cmd:" + param.m_command);
			}
		}

		// The flag is cleared even before login, so a reconnect during login broadcasts no
		// refresh.
		if (m_need_sync_data)
		{
			if (DataManager.LoginOver)
			{
				Hashtable sync_param = new Hashtable();
				sync_param.Add("is_all", true);
				MsgManager.Broadcast(MsgHelper.Action("socket", "action_data_need_refresh"), sync_param);
			}
			m_need_sync_data = false;
		}
	}
	//接受请求
	public static void ReceivePkg()
	{
		// Pops at most one package per frame; the first response's seq marks its session as
		// received, so waiting coroutines can go on.
		Pomelo.DotNetClient.Package pkg = m_async_client.PopReceivePackage(-1);
		if (pkg != null)
		{
			m_receive_pkg_list.Add(pkg);
			SetReceivePkgOver((int)pkg.m_response_list[0].seq);
		}
	}
	//处理数据
	public static void ProcessReceivePkg()
	{
		int idx = 0;
		// A held package keeps its place and idx moves past it; a handled package is removed and
		// idx stays, so the next package moves into that slot.
		while (idx < m_receive_pkg_list.Count)
		{
			Pomelo.DotNetClient.Package pkg = m_receive_pkg_list[idx];
            if (pkg.m_response_list != null && GetCanProcessPkg((int)pkg.m_response_list[0].seq))
			{

                // These service types are replies matched by seq: the response list is attached,
                // the callback runs, the queue reopens, and the session ends and is removed. A
                // reply with no session is simply dropped.
                if (pkg.m_response_list[0].service_type == 2004 
                    || pkg.m_response_list[0].service_type == 2013
                    || pkg.m_response_list[0].service_type == 2011
                    || pkg.m_response_list[0].service_type == 2006)//普通接口
				{
					//找到请求响应
                    if (m_session_hash.ContainsKey((int)pkg.m_response_list[0].seq))
					{
                        NetParam param = m_session_hash[(int)pkg.m_response_list[0].seq];
                        param.m_socket_response_list = pkg.m_response_list;
						if (param.m_over_callback != null)
						{
							param.m_over_callback(param);
						}
						SetCanRequest(param);
						param.m_session_over = true;
                        m_session_hash.Remove((int)pkg.m_response_list[0].seq);
					}
				}
                else if (pkg.m_response_list[0].service_type == 2008)//推送数据
				{
					// During a guide, push data is discarded, not delayed, because the package is
					// removed below either way.
					if (!GuideModel.IsGuideing())
					{
						Hashtable hash = new Hashtable();
						hash.Add("pkg", pkg);
						MsgManager.Broadcast(MsgHelper.Action("data", "push_data"), hash);
					}
				}
				else if(pkg.m_response_list[0].service_type == 2015)
				{
					Hashtable hashData = new Hashtable();
					hashData.Add("is_all", true);
					MsgManager.Broadcast(MsgHelper.Action("socket", "action_data_need_refresh"), hashData);
				}
				else if(pkg.m_response_list[0].service_type == 2014)
				{
					Hashtable hashData = new Hashtable();
					hashData.Add("is_all", false);
					MsgManager.Broadcast(MsgHelper.Action("socket", "action_data_need_refresh"), hashData);
				}

				//清理该请求
                if (m_receive_pkg_list.Count > idx)
                {
                    m_receive_pkg_list.RemoveAt(idx);
                }
                else
                {
                    break;
                }
			}
			else
			{
				++idx;
			}
		}
	}
	//强制终止掉之前的请求
	private static void ForceTimeoutSyncRequest()
	{
		m_delete_seq_list.Clear();
		// Sync sessions are finished in place; the others are finished after the loop and are also
		// marked received, so RealCheckParam stops waiting. Entries stay in m_session_hash;
		// Connect clears it right after.
		foreach (var i in m_session_hash)
		{
			var param = i.Value;
			if (param.m_sync)
			{
				param.m_is_time_out = true;
				if (param.m_over_callback != null)
				{
					param.m_over_callback(param);
				}
				SetCanRequest(param);
				param.m_session_over = true;
                Debuger.LogError("[Socket]Force Time out before reconnect, " + param.m_command + " request timeout, now reconnect socket, seq:" + param.m_seq_num);
			}
            else
			{
				m_delete_seq_list.Add(param);
			}
		}
        for (int i = 0; i < m_delete_seq_list.Count; ++i)
        {
			var param = m_delete_seq_list[i];
            param.m_is_time_out = true;
            if (param.m_over_callback != null)
            {
                param.m_over_callback(param);
            }
            SetCanRequest(param);
            param.m_session_over = true;
			param.m_receive_pkg_over = true;
			Debuger.LogError("[Socket]Force Time out before reconnect, " + param.m_command + " request timeout, now reconnect socket, seq:" + param.m_seq_num);
		}
	}
	//处理请求超时
	public static void ProcessTimeout()
	{
		m_delete_seq_list.Clear();
		bool is_timeout = false;
		foreach (var i in m_session_hash)
		{
			var param = i.Value;
			// m_time_out is in TimerManager.GameTime units: a begin of 1000 with a time-out of 500
			// expires once GameTime passes 1500.
			var end_time = param.m_begin_time + (long)param.m_time_out;
			if (end_time < TimerManager.GameTime())
			{
				m_delete_seq_list.Add(param);
				Debuger.LogError("[Socket]" + param.m_command + " request timeout, now reconnect socket, seq:" + param.m_seq_num);
				is_timeout = true;
			}
		}
		for (int i = 0; i < m_delete_seq_list.Count; ++i)
		{
			var param = m_delete_seq_list[i];
			param.m_is_time_out = true;
			// Asks the client to pop any package held for this sequence number; the result is
			// discarded.
			m_async_client.PopReceivePackage(param.m_seq_num);
			if (param.m_over_callback != null)
			{
				param.m_over_callback(param);
			}
			SetCanRequest(param);
			param.m_receive_pkg_over = true;
			param.m_session_over = true;
			m_session_hash.Remove(m_delete_seq_list[i].m_seq_num);
		}
		// Only set here, never cleared; NetworkChanged resets it on CONNECTING or CONNECTED.
		if (is_timeout)
		{
			m_need_reconnect = is_timeout;
		}
	}
    public static bool needReconnect
    {
        get
        {
            return m_need_reconnect;
        }
        set
        {
            m_need_reconnect = value;
        }
    }
}

public class SocketNetHelper : MonoBehaviour
{
	float m_last_reconnect_time;
	void Update()
	{
		SocketNet.SendRequest();
		SocketNet.ReceivePkg();
		SocketNet.ProcessReceivePkg();
		SocketNet.ProcessTimeout();
        // Reconnects only after login, not for new users, and at most once every 3 seconds;
        // restarting the coroutine by name stops a previous attempt first.
        if (DataManager.LoginOver && !GuideModel.IsNewUser() && SocketNet.needReconnect && Time.realtimeSinceStartup - m_last_reconnect_time > 3.0f)
		{
			UnityEngine.Debug.LogError("[SocketNetHelper] reconnect!!");
			m_last_reconnect_time = Time.realtimeSinceStartup;
			StopCoroutine("RealReconnect");
			StartCoroutine("RealReconnect");
		}
	}
	//连接
	IEnumerator RealReconnect()
	{
		yield return StartCoroutine(SocketNet.Connect());
	}
	//延迟处理数据请求
	public void DelayCheckParam(NetParam param)
	{
		StartCoroutine("RealCheckParam", param);
	}
	//延迟处理数据请求
	IEnumerator RealCheckParam(NetParam param)
	{
		var begin_time = Time.realtimeSinceStartup;
		while (!SocketNet.GetReceivePkgOver(param.m_seq_num))
		{
			yield return null;
		}
		param.m_time_cost = Time.realtimeSinceStartup - begin_time;
		// Same padding as SyncRequest: the response is released no sooner than m_wait_time after
		// the wait began.
		if (param.m_time_cost < param.m_wait_time)
		{
			yield return new WaitForSeconds(param.m_wait_time - param.m_time_cost);
		}
		SocketNet.SetCanProcesPkg(param.m_seq_num);
	}

}
