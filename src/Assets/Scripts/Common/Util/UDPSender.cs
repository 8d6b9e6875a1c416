/*
 * Sends log lines as UDP datagrams to a host and port taken from Const. Init resolves the host
 * asynchronously and creates the UdpClient. Callers append tagged messages to a locked list, and
 * UDPSenderHelper's Update sends the oldest one each frame. m_is_sending allows one send at a time
 * and is cleared in SendCallback. Nothing is sent until resolution sets m_is_init_suc, so earlier
 * messages wait in the list.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
public class UDPSender : MonoBehaviour {
	private static IPEndPoint m_remoteEndPoint;
	private static UdpClient m_client;

    private static string m_ip = "203.0.113.10";
	private static int m_port = 28001;

	private static List<string> m_msg_list = new List<string>();
	private static bool m_is_sending = false;
	static string m_did = Util.GetDeviceId();
	private static object m_msg_list_lock = new object();
	private static bool m_is_init_suc = false;

	public static void Init()
	{
		m_ip = Const.s_udp_host;
		m_port = Const.s_udp_port;
		Debug.Log("[UDPSender]init, ip:" + m_ip + ", port:" + m_port);
		IPAddress ipAddress = null;
		// The callback runs when the lookup completes, possibly after Init has returned; the first
		// IPv4 or IPv6 address in list order is used.
		System.Net.Dns.BeginGetHostEntry(m_ip, (IAsyncResult result_addr) => 
		{
			try
			{
				IPHostEntry ipEntry = (IPHostEntry)System.Net.Dns.EndGetHostEntry(result_addr);
				var addrArr = ipEntry.AddressList;
				foreach (IPAddress tmp in addrArr)
				{
					if (tmp.AddressFamily == AddressFamily.InterNetwork || tmp.AddressFamily == AddressFamily.InterNetworkV6)
					{
						ipAddress = tmp;
						break;
					}
				}

				Debug.Log("[UDPSender]host suc, ip:" + ipAddress.ToString());
				if (ipAddress != null)
				{
					m_remoteEndPoint = new IPEndPoint(ipAddress, m_port);
					m_client = new UdpClient(ipAddress.AddressFamily);
					m_is_init_suc = true;
				}
			}
			catch (Exception e)
			{
				Debuger.Log("[Socket]udp get host:" + e.Message);
			}

		}, new object());

		m_is_sending = false;
		m_did = Util.GetDeviceId();
		Manager.GetManagerObj().AddComponent<UDPSenderHelper>();
	}

	public static void sendMessage(string message)
	{
		// Fields are appended as |key=value pairs after the message text.
		message = message + "|did=" + m_did + "|ts=" + TimerManager.GameTime() + "|uid=" + UserData.GetUserId() + "|platform=" + Util.GetPlatform()+ "|advs="+ Const.CLIENT_AD_VERSION;
		lock (m_msg_list_lock)
		{
			m_msg_list.Add(message);
		}
	}

	public static void sendMessageOnlyDeviceid(string message)
	{
		message = message + "|did=" + m_did;
		lock (m_msg_list_lock)
		{
			m_msg_list.Add(message);
		}
	}

	public static void RealSendMessage()
	{
		// Returns without sending while a send is in flight or before the host is resolved; the
		// message stays queued.
		if (m_msg_list.Count == 0 || m_is_sending || !m_is_init_suc)
		{
			return;
		}
		m_is_sending = true;
		string msg = string.Empty;
		lock (m_msg_list_lock)
		{
			msg = m_msg_list[0];
			m_msg_list.RemoveAt(0);
		}
		try
		{
			if (msg != string.Empty)
			{
				Debuger.Log("[UDPSender]sending:" + msg);
				byte[] senddata = Encoding.UTF8.GetBytes(msg);
				// The message is already removed from the list, so it is not retried if the send
				// fails; m_is_sending is cleared in SendCallback or in the catch below.
				m_client.BeginSend(senddata, senddata.Length, m_remoteEndPoint, new AsyncCallback(SendCallback), m_client);
			}
			else
			{
				m_is_sending = false;
			}
		}
		catch (Exception e)
		{
			Debuger.Log("[UDPSender]err:" + e.Message.ToString());
			m_is_sending = false;
		}
	}
	private static void SendCallback(IAsyncResult ar)
	{
		try
		{
			UdpClient udpClient = (UdpClient)ar.AsyncState;
			Debuger.Log("[UDPSender]number of bytes sent:" + udpClient.EndSend(ar));
			m_is_sending = false;
		}
		catch (Exception e)
		{
			Debuger.Log("[Socket]udp send call back, " + e.Message);
			m_is_sending = false;
		}
	}
}

public class UDPSenderHelper : MonoBehaviour
{
	void Update()
	{
 			UDPSender.RealSendMessage();
	}
}
