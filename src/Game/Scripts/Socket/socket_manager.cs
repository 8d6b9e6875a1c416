/*
 * Keeps one shared TCP client connection to a server picked from a configured list by user id, and
 * sends a fixed JSON request on a repeating timer. Init resolves the address, registers connect
 * and receive handlers with SocketManagerHelper and starts the timer, but Connect must be called
 * separately to open the socket. Socket completion callbacks do not call the handlers directly;
 * they flag the matching message type with SocketManagerHelper, under which ConnectFunc and
 * ReceiveFunc were registered. Send and receive errors close the socket and reconnect, and
 * m_client_socket is the state every path checks.
 */
using System.Collections;
using System.Net.Sockets;
using System.Net;
using UnityEngine;
using System;

public class SocketManager
{
    /// <summary>
    /// Delay added to TimerManager.GameTime() between periodic sends, in that clock's units.
    /// </summary>
    private const int REQUEST_INTERVAL = 30;
    /// <summary>
    /// Each receive reads at most this many bytes, so a longer reply arrives over several receive
    /// broadcasts.
    /// </summary>
    private const int BUFFER_SIZE = 256;
    private const int TIME_OUT = 3000;
    /// <summary>
    /// Terminator appended to the cached request.
    /// </summary>
    private const string DATA_SUFFIX = "\r\n\r\n";

    private Socket m_client_socket;
    private byte[] m_buffer;
    private IPEndPoint m_end_point;
    /// <summary>
    /// UTF-8 bytes of the JSON request; built on each successful connect and resent on every timer
    /// tick.
    /// </summary>
    private byte[] m_cached_msg;
    /// <summary>
    /// Set true only in Init(IPAddress, int); Connect and UnInit do nothing while it is false.
    /// </summary>
    private bool m_is_socket_enable;

    private static SocketManager m_socket_manager = null;

    public SocketManager()
    {
    }

    public static SocketManager GetInstance()
    {
        if (m_socket_manager == null)
        {
            m_socket_manager = new SocketManager();
        }
        return m_socket_manager;
    }

    public void Init()
    {
        int uid = UserData.GetUserId();
        // Server chosen by uid modulo list size, e.g. uid 7 with 3 entries uses index 1.
        string addr = Const.s_socket_url_list[uid % Const.s_socket_url_list.Count];
        if (string.IsNullOrEmpty(addr))
        {
            m_is_socket_enable = false;
            return;
        }
        // The address must split into exactly host and port; any other shape skips setup without
        // logging.
        string[] delimitStr = { ":" };
        string[] split_str = addr.Split(delimitStr, StringSplitOptions.None);
        if (split_str.Length == 2)
        {
            try
            {
                // Only the first resolved address is used; a failed lookup, an empty result or a
                // non-numeric port is caught below and disables the socket.
                Init(Dns.GetHostAddresses(split_str[0])[0], int.Parse(split_str[1]));
            }
            catch (Exception e)
            {
                m_is_socket_enable = false;
                UnityEngine.Debug.Log("Dns Exception : " + e);
            }
        }
    }

    public void Init(string ip, int port)
    {
        if (string.IsNullOrEmpty(ip))
        {
            m_is_socket_enable = false;
            return;
        }
        // IPAddress.Parse throws on malformed text, and nothing here catches it.
        IPAddress ip_address = IPAddress.Parse(ip);
        Init(ip_address, port);
    }

    public void Init(IPAddress ip_address, int port)
    {
        m_is_socket_enable = true;
        m_end_point = new IPEndPoint(ip_address, port);
        // Each call adds another SocketManagerHelper component to the manager object.
        Manager.GetManagerObj().AddComponent<SocketManagerHelper>();
        SocketManagerHelper.Init();

        SocketItem item = GetSocketItem((int)USOCKET_MSG_TYPE.USOCKET_TYPE_CONNECT, ConnectFunc);
        SocketManagerHelper.AddSocketMsg(item);
        item = GetSocketItem((int)USOCKET_MSG_TYPE.USOCKET_TYPE_RECEIVE, ReceiveFunc);
        SocketManagerHelper.AddSocketMsg(item);
        // The timer starts before any connection; ticks until then reach SendMessage with a null
        // socket and only log.
        StartTimer();
    }

    private SocketItem GetSocketItem(int type, Callback<Hashtable> func)
    {
        SocketItem item = new SocketItem();
        item.m_msg_type = type;
        item.m_msg_func = func;
        return item;
    }

    private void ConnectFunc(Hashtable map)
    {
        UnityEngine.Debug.Log("Connect Suc");
        // The request exists only after the first successful connect.
        UpdateCacheMsg();
        // Zero delay makes the first request go out right after connecting.
        StartTimer(0);
        m_buffer = new byte[BUFFER_SIZE];
        // Starts the receive loop, which ReceiveCallBack keeps re-arming.
        m_client_socket.BeginReceive(m_buffer, 0, BUFFER_SIZE, SocketFlags.None, ReceiveCallBack, m_client_socket);
    }

    private void ReceiveFunc(Hashtable map)
    {
        MsgManager.Broadcast(MsgHelper.Action("socket", "action_data_updated"), map);
    }

    public void UnInit()
    {
        if (!m_is_socket_enable)
            return;

        CloseSocket();
    }

    public void StartTimer(int delay_time = REQUEST_INTERVAL)
    {
        long next_signal_time = TimerManager.GameTime() + delay_time;
        // Slot 100 is shared with RemoveTimer, which overwrites it with a null callback.
        DataRefreshCtl.SetNearestTimer(100, next_signal_time, TimerCallBack);
    }

    public void RemoveTimer()
    {
        DataRefreshCtl.SetNearestTimer(100, TimerManager.GameTime(), null);
    }

    private void TimerCallBack(Hashtable map)
    {
        // Rescheduling after the send keeps the cycle running even when the send triggered a
        // reconnect.
        SendMessage();
        StartTimer(REQUEST_INTERVAL);
    }

    public void Connect()
    {
        if (!m_is_socket_enable)
        {
            UnityEngine.Debug.LogError("Socket is Disabled");
            return;
        }
        m_client_socket = new Socket(m_end_point.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        try
        {
            UnityEngine.Debug.Log("Begin Connect!");
            m_client_socket.BeginConnect(m_end_point, ConnectCallBack, m_client_socket);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("Connect Exception : " + e);
        }
    }

    private void ConnectCallBack(IAsyncResult result)
    {
        try
        {
            Socket client_socket = result.AsyncState as Socket;
            client_socket.EndConnect(result);
            // Only flags CONNECT; a failed connect is logged here and never retried by this
            // method.
            SocketManagerHelper.SetSocketMsg((int)USOCKET_MSG_TYPE.USOCKET_TYPE_CONNECT);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("Connect call back exception : " + e);
        }
    }

    private void ReceiveCallBack(IAsyncResult result)
    {
        // The socket is null after CloseSocket, so a receive completing afterwards ends the loop.
        if (m_client_socket == null)
        {
            UnityEngine.Debug.LogError("Socket is Null");
            return;
        }
        if (!m_client_socket.Connected)
        {
            UnityEngine.Debug.LogError("Receive Break Off");
            Reconnect();
            return;
        }
        try
        {
            UnityEngine.Debug.Log("Receive");
            Socket client_socket = result.AsyncState as Socket;
            int count = client_socket.EndReceive(result);
            // Zero bytes means the peer closed; the socket is closed without reconnecting, and
            // later sends only log because the socket is null.
            if (count == 0)
            {
                UnityEngine.Debug.LogError("Receive Length Error");
                CloseSocket();
                return;
            }
            Hashtable map = new Hashtable();
            // Copied so the next BeginReceive can reuse m_buffer before the flagged data is
            // consumed.
            byte[] data = new byte[count];
            Array.Copy(m_buffer, data, count);
            map.Add("data", data);
            map.Add("size", count);
            SocketManagerHelper.SetSocketMsg((int)USOCKET_MSG_TYPE.USOCKET_TYPE_RECEIVE, true, map);
            m_client_socket.BeginReceive(m_buffer, 0, BUFFER_SIZE, SocketFlags.None, ReceiveCallBack, m_client_socket);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("Receive exception : " + e);
            Reconnect();
        }
    }

    private void UpdateCacheMsg()
    {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("uid", UserData.GetUserId());
        json.AddField("pid", Const.APP_ID);
        json.AddField("type", 1);
        json.AddField("service", 1);
        string str = json.ToString() + DATA_SUFFIX;
        m_cached_msg = System.Text.Encoding.UTF8.GetBytes(str);
    }

    private void SendMessage()
    {
        SendMessage(m_cached_msg);
    }

    public void SendMessage(byte[] bytes)
    {
        if (m_client_socket == null)
        {
            UnityEngine.Debug.LogError("Socket is Null");
            return;
        }
        if (!m_client_socket.Connected)
        {
            UnityEngine.Debug.LogError("Send Break Off");
            // This message is dropped; the reconnect opens a fresh socket for later ticks.
            Reconnect();
            return;
        }
        try
        {
            UnityEngine.Debug.Log("Send Socket Msg : " + System.Text.Encoding.UTF8.GetString(bytes));
            m_client_socket.BeginSend(bytes, 0, bytes.Length, SocketFlags.None, SendCallBack, m_client_socket);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("Send exception : " + e);
            Reconnect();
        }
    }

    private void SendCallBack(IAsyncResult result)
    {
        try
        {
            Socket client_socket = result.AsyncState as Socket;
            int len = client_socket.EndSend(result);
            if (len == 0)
            {
                UnityEngine.Debug.LogError("Send Length Error");
                CloseSocket();
                return;
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("Send call back exception : " + e);
            // Any EndSend failure rebuilds the connection.
            Reconnect();
        }
    }

    private void Reconnect()
    {
        // Closing first shuts down the old socket before Connect replaces the reference.
        CloseSocket();
        Connect();
    }

    public void CloseSocket()
    {
        if (m_client_socket != null)
        {
            UnityEngine.Debug.Log("Socket Close");
            try
            {
                if (m_client_socket.Connected)
                {
                    m_client_socket.Shutdown(SocketShutdown.Both);
                }
                m_client_socket.Close();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Close Excepiton : " + e);
            }
        }
        // Cleared even when Close threw, so every later check sees no socket.
        m_client_socket = null;
    }
}
