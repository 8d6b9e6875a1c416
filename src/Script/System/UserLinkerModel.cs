/*
 * Tracks which server endpoint the socket uses, read from the svr_user_link table or, when that
 * table is missing, from op_user_link. Init resets the saved endpoint and listens for load_over.
 * LoadOver records the current endpoint and only then starts listening for link updates, so
 * NetworkChanged always has a baseline to compare against. A changed endpoint is passed to
 * SocketNet with a reconnect request, and GetBakServerEndPoint rotates through the table's
 * entries.
 */
using UnityEngine;
using System;
using System.Collections;

public class UserLinkerModel {

	private static string s_old_host = string.Empty;
	private static int s_old_port = 0;
	private static int s_cur_bak_idx = 0;

	public static void Init()
	{
		s_old_host = string.Empty;
		s_old_port = 0;
		s_cur_bak_idx = 0;
		// Removing the listener here means a repeated Init cannot leave NetworkChanged registered
		// twice once LoadOver runs again.
		MsgManager.RemoveListener(MsgHelper.Action("data", "action_svr_user_link_update"), NetworkChanged);
		MsgManager.AddListener(MsgHelper.Action("system", "load_over"), LoadOver);
	}

	public static void LoadOver(Hashtable map)
	{
		GetServerEndPoint(ref s_old_host, ref s_old_port);
		MsgManager.AddListener(MsgHelper.Action("data", "action_svr_user_link_update"), NetworkChanged);
	}

	public static void NetworkChanged(Hashtable map)
	{
		string host = string.Empty;
		int port = 0;

		GetServerEndPoint(ref host, ref port);
		if (host != s_old_host || port != s_old_port) {
			SocketNet.SetHost(host, port);
			SocketNet.needReconnect = true;
			s_old_host = host;
			s_old_port = port;
			// A new endpoint restarts the backup rotation, so the next backup lookup picks entry
			// 1.
			s_cur_bak_idx = 0;

			string str = "----------------------------[Net Change]:" + host + ", " + port + ", ," + s_old_host + ", " + s_old_port;
			Debuger.Log (str);
			UDPSender.sendMessageOnlyDeviceid (str);
		}
	}

	public static void GetServerEndPoint(ref string host, ref int port)
	{
		DataTable oLinker = DataManager.GetTable("svr_user_link");
		if (oLinker == null)
			oLinker = DataManager.GetTable("op_user_link");

        // When neither table exists, host and port keep the values passed in.
        if (oLinker == null)
            return;
        JSONObject data = oLinker.m_data;
		JSONObject oInfo = data[0];
		host = oInfo["ip"].str;
		port = oInfo["port"].n1;
	}

	public static void GetBakServerEndPoint(ref string host, ref int port)
	{
		DataTable oLinker = DataManager.GetTable("svr_user_link");
		if (oLinker == null)
			oLinker = DataManager.GetTable("op_user_link");

        if (oLinker == null)
            return;
        JSONObject data = oLinker.m_data;
		if (JSONObject.IsValid(data) && data.list_count >= 1) {
			// The index advances before the read: with three entries it goes 1, 2, 0, 1; with one
			// entry it stays 0.
			s_cur_bak_idx = (s_cur_bak_idx + 1) % data.list_count;
			JSONObject oInfo = data[s_cur_bak_idx];
			host = oInfo["ip"].str;
			port = oInfo["port"].n1;

			string str = "----------------------------[Net Fail]:" + s_cur_bak_idx + ", " + host + ", " + port;
			Debuger.Log (str);
			UDPSender.sendMessageOnlyDeviceid (str);
		} else {
			BuglyAgent.ReportException("Svr Error", "GetBakServerEndPoint Error", string.Empty);
		}
	}

	public static MetaUrlInfo GetMetaUrlInfo()
	{
		MetaUrlInfo info = new MetaUrlInfo();
		DataTable oStatic = DataManager.GetTable("op_static_file");
		if (oStatic == null) {
			Debuger.LogError("Get Meta url info failed");
			return info;
		}
		info.m_name = oStatic.m_data ["name"].str;
		// Both URLs append "/name_ts": name "meta" with ts 42 gives the base plus "/meta_42".
		info.m_url = oStatic.m_data ["url"].str + "/" + info.m_name + "_" + oStatic.m_data ["ts"].l;
		info.m_bak_url = oStatic.m_data ["url_bak"].str + "/" + info.m_name + "_" + oStatic.m_data ["ts"].l;
		info.m_size = oStatic.m_data ["size"].n1;
		info.m_md5 = oStatic.m_data ["md5"].str;
		return info;
	}

	public struct MetaUrlInfo {
		public string m_name;
		public string m_url;
		public string m_bak_url;
		public string m_md5;
		public int m_size;
	}

}
