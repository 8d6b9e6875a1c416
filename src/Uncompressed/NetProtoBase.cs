/*
 * Sends protocol requests over HTTP or a socket and turns each finished request into data loading,
 * broadcasts and callbacks. AsyncRequest and SyncRequest build the URL, set NetOverCallBack as the
 * completion callback, broadcast a start message and pass the parameter to the chosen transport.
 * NetOverCallBack works out an error code, clears local-data tracking, and broadcasts success or
 * error both generally and per request type. For sync requests it also stores the code by sequence
 * number for GetErrCode. Init must run before SyncRequest, because the coroutines run on the
 * helper component that Init adds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NetProtoBase: Manager
{
	public static string m_sync_err_action = "action_sync_request_err";

	public static string m_sync_suc_action = "action_sync_request_suc";

	public static string m_net_suc_action = "action_request_suc";

	public static string m_net_err_action = "action_request_err";

	public static string m_net_request_start = "action_request_start";

	/// <summary>
	/// Error code for transport failures, timeouts and negative load results.
	/// </summary>
	public static int NET_ERROR = 10000;

	/// <summary>
	/// Maps a sequence number to the error code of a finished sync request. GetErrCode reads it
	/// and, by default, removes it.
	/// </summary>
	private static Dictionary<int, int> s_session_err_code = new Dictionary<int, int>();

	private static Hashtable s_param = new Hashtable();

	public static int m_last_net_cost = 0;

	/// <summary>
	/// Requests with m_need_local_data that are still waiting for a reply. ContainSameNetParam
	/// checks this list by command.
	/// </summary>
	public static List<NetParam> m_local_async_param = new List<NetParam>();

	public static NetProtocolHelper netProtocolHelper;

	public static void Init()
	{
		Net.Init();
		NetProtoBase.netProtocolHelper = Manager.GetManagerObj().AddComponent <NetProtocolHelper>();
		NetProtoBase.s_session_err_code.Clear();
		NetProtoBase.m_local_async_param.Clear();
		// Stops any coroutines left on the helper.
		NetProtoBase.netProtocolHelper.Stop();
	}

	public static void UnInit()
	{
	}

	public static int AsyncRequest(NetParam param)
	{
		// Async requests never show the mask.
		param.m_show_mask = false;
		param.m_url = NetProtoBase.ToUrl(param);
		param.m_over_callback = new Callback<NetParam>(NetProtoBase.NetOverCallBack);
		// An empty URL sends nothing, but the sequence number is still returned.
		if (!string.IsNullOrEmpty(param.m_url))
		{
			Hashtable hashtable = new Hashtable();
			hashtable.Add("net_param", param);
			MsgManager.Broadcast(MsgHelper.Action("system", NetProtoBase.m_net_request_start), hashtable);
			if (param.m_need_local_data)
			{
				NetProtoBase.m_local_async_param.Add(param);
			}
			if (param.m_is_socket)
			{
				SocketNet.AsyncRequest(param);
			}
			else
			{
				Net.AsyncRequest(param);
			}
		}
		return param.m_seq_num;
	}

	public static IEnumerator SyncRequest(NetParam param, bool set_mask = true)
	{
		param.m_url = NetProtoBase.ToUrl(param);
		param.m_over_callback = new Callback<NetParam>(NetProtoBase.NetOverCallBack);
		param.m_sync = true;
		if (!string.IsNullOrEmpty(param.m_url))
		{
			Hashtable new_param = new Hashtable();
			new_param.Add("net_param", param);
			MsgManager.Broadcast(MsgHelper.Action("system", NetProtoBase.m_net_request_start), new_param);
			if (param.m_is_socket)
			{
				// Runs the transport coroutine on the helper object and waits for it to finish.
				// NetOverCallBack fires through m_over_callback.
				yield return NetProtoBase.netProtocolHelper.StartCoroutine(SocketNet.SyncRequest(param));
			}
			else
			{
				yield return NetProtoBase.netProtocolHelper.StartCoroutine(Net.SyncRequest(param));
			}
		}
		yield break;
	}

	public static float GetProgress(int seq_num)
	{
		return Net.GetProgress(seq_num);
	}

	public static bool ContainSameNetParam(NetParam net_param)
	{
		bool result = false;
		for (int i = 0; i < NetProtoBase.m_local_async_param.Count; i++)
		{
			if (NetProtoBase.m_local_async_param[i].m_command == net_param.m_command)
			{
				result = true;
				break;
			}
		}
		return result;
	}

	private static void NetOverCallBack(NetParam param)
	{
		// Converts seconds to milliseconds, so 0.25 becomes 250.
		NetProtoBase.m_last_net_cost = (int)(param.m_time_cost * 1000f);
		int num = 0;
		if (param.m_error != null || param.m_is_time_out)
		{
			if (param.m_error != null)
			{
				LogManager.LocalLog(string.Concat(new object[]
				{
					"[seq]:",
					param.m_seq_num,
					", time:",
					TimerManager.GameTime(),
					", error:",
					param.m_error
				}));
			}
			else
			{
				LogManager.LocalLog(string.Concat(new object[]
				{
					"[seq]:",
					param.m_seq_num,
					", time:",
					TimerManager.GameTime(),
					", time_out:",
					param.m_is_time_out
				}));
			}
			// Any transport error or timeout becomes NET_ERROR, and the response is not parsed.
			num = NetProtoBase.NET_ERROR;
		}
		else if (param.m_is_socket)
		{
			num = NetProtoBase.LoadDataSocket(param);
		}
		else
		{
			num = NetProtoBase.LoadData(param);
		}
		param.m_err_code = num;
		if (param.m_need_local_data)
		{
			if (NetProtoBase.m_local_async_param.Contains(param))
			{
				NetProtoBase.m_local_async_param.Remove(param);
			}
			// On failure the local table's total list is cleared; on success the local table
			// itself is cleared.
			if (num != 0)
			{
				DataManager.ClearLocalTableTotalList(param);
			}
			else
			{
				DataManager.ClearLocalTable(param);
			}
		}
		if (num == 0)
		{
			Hashtable hashtable = new Hashtable();
			hashtable.Add("net_param", param);
			MsgManager.Broadcast(MsgHelper.Action("system", NetProtoBase.m_net_suc_action), hashtable);
			// Also broadcasts with the request type appended, so listeners can subscribe to one
			// type. For example, type 12 gives "action_request_suc_12".
			MsgManager.Broadcast(MsgHelper.Action("system", NetProtoBase.m_net_suc_action + "_" + param.m_request_type), hashtable);
			if (param.m_suc_callback != null)
			{
				param.m_suc_callback(param);
			}
		}
		else
		{
			Hashtable hashtable2 = new Hashtable();
			hashtable2.Add("net_param", param);
			MsgManager.Broadcast(MsgHelper.Action("system", NetProtoBase.m_net_err_action), hashtable2);
			MsgManager.Broadcast(MsgHelper.Action("system", NetProtoBase.m_net_err_action + "_" + param.m_request_type), hashtable2);
			if (param.m_fail_callback != null)
			{
				param.m_fail_callback(param);
			}
		}
		if (param.m_sync)
		{
			NetProtoBase.SetErrCode(param.m_seq_num, num);
			if (num != 0)
			{
				Hashtable hashtable3 = new Hashtable();
				hashtable3.Add("net_param", param);
				hashtable3.Add("err_code", num);
				MsgManager.Broadcast(MsgHelper.Action("system", NetProtoBase.m_sync_err_action), hashtable3);
			}
			else
			{
				Hashtable hashtable4 = new Hashtable();
				hashtable4.Add("net_param", param);
				MsgManager.Broadcast(MsgHelper.Action("system", NetProtoBase.m_sync_suc_action), hashtable4);
			}
		}
	}

	private static string ToUrl(NetParam param)
	{
		string text = string.Empty;
		if (!DebugJson.LoadLocalJson(param.m_request_type))
		{
			text = param.ToUrl();
		}
		else
		{
			// When local JSON is enabled for this type, the request reads a file under the
			// protocol path named after the type, so type 12 reads "12.json". The real URL is only
			// logged.
			text = "file://" + Util.GetProtocolPath() + param.m_request_type + ".json";
			Debuger.LogWarning("[http url]: \n" + param.ToUrl());
		}
		Debuger.LogWarning("[request url]: \n" + text);
		return text;
	}

	private static int LoadDataSocket(NetParam param)
	{
		string text;
		if (!DebugJson.LoadLocalJson(param.m_request_type))
		{
			text = Util.GetProtocolPath() + param.m_request_type + ".json";
			if (DataManager.WRITE_PROTOCOL)
			{
				Debuger.LogWarning("[save response]: \n" + text);
			}
		}
		int num = DataManager.LoadDataSocket(param);
		if (num != 0)
		{
			Debuger.LogError("[LoadData error]: " + num);
			// Positive codes pass through unchanged; negative codes become NET_ERROR.
			if (num < 0)
			{
				num = NetProtoBase.NET_ERROR;
			}
		}
		return num;
	}

	private static int LoadData(NetParam param)
	{
		string text;
		if (!DebugJson.LoadLocalJson(param.m_request_type))
		{
			text = Util.GetProtocolPath() + param.m_request_type + ".json";
			if (DataManager.WRITE_PROTOCOL)
			{
				Debuger.LogWarning("[save response]: \n" + text);
				CFileUtil.SaveFile(text, param.m_result.text);
			}
		}
		// Logs at most 15999 characters, so a 20000-character response logs Substring(0, 15999).
		int num = 16000;
		Debuger.LogWarning("[response]: \n" + ((param.m_result.text.Length > num) ? param.m_result.text.Substring(0, num - 1) : param.m_result.text));
		int num2 = DataManager.LoadData(param);
		if (num2 != 0)
		{
			Debuger.LogError("[LoadData error]: " + num2);
			if (num2 < 0)
			{
				num2 = NetProtoBase.NET_ERROR;
			}
		}
		return num2;
	}

	public static void SetErrCode(int seq_num, int err_code)
	{
		if (NetProtoBase.s_session_err_code.ContainsKey(seq_num))
		{
			NetProtoBase.s_session_err_code.Remove(seq_num);
		}
		// Removing the entry first lets a repeated sequence number overwrite its earlier code.
		NetProtoBase.s_session_err_code.Add(seq_num, err_code);
	}

	public static int GetErrCode(NetParam param, bool clear = true)
	{
		if (NetProtoBase.s_session_err_code.ContainsKey(param.m_seq_num))
		{
			int num = NetProtoBase.s_session_err_code[param.m_seq_num];
			if (clear)
			{
				NetProtoBase.s_session_err_code.Remove(param.m_seq_num);
			}
			return num;
		}
		// -1 means no code is stored for this sequence number: either the request is unfinished or
		// its code was already cleared.
		return -1;
	}

	public static int GetLastNetCost()
	{
		return NetProtoBase.m_last_net_cost;
	}
}
