/*
 * Wraps one TCP socket for the Pomelo client. Init stores the target and two callbacks. Connect
 * resolves the host asynchronously, connects to the first IPv4 or IPv6 address, and starts a
 * receive loop. Received bytes are rebuilt into whole packages: each starts with a 17-byte head
 * whose first uint is the total package size, including the head. ProcessBytes, ReadHead and
 * ReadBody switch between gathering the head and gathering the body, and they call back into each
 * other so one read can hold several packages. Each complete package goes to the message
 * processor. State changes are reported only when the state actually differs.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Threading;

namespace Pomelo.DotNetClient
{
    /// <summary>
    /// socket接口
    /// </summary>
    public class AsynchronousSocket
    {
        #region private_member

        private Socket m_socket;                                //用于连接的socket
        private NetWorkState m_network_stat;                    //连接的网络状态
        private ResponseObject m_rsp_obj;                       //收包的包对象，用于粘包管理
        private Action<byte[]> m_message_processor;             //包处理回调
        private Action<NetWorkState> m_network_event;           //连接状态返回

        private int m_port;                                     //连接端口
        private bool m_disposed = false;                        //是否已释放
        private String m_host = string.Empty;                   //连接的域名或IP地址
        private Object m_update_network_stat_lock = new Object();   //对网络状态数据操作的同步锁

        #endregion

        #region init_funciton

        public AsynchronousSocket() { }

        /// <summary>
        /// 需要链接的HOST与端口
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public void Init(string host, int port, Action<byte[]> processor, Action<NetWorkState> network = null)
        {
            // Also clears m_disposed and sets the state to CLOSED, so a CLOSED report straight
            // after Init is not forwarded.
            this.m_host = host;
            this.m_port = port;
            this.m_message_processor = processor;
            this.m_network_event = network;
            this.m_disposed = false;
            this.m_network_stat = NetWorkState.CLOSED;
        }

        /// <summary>
        /// 释放socket
        /// </summary>
		public void Dispose()
        {
            // Only the first call has any effect.
            if (this.m_disposed)
                return;

            this.m_disposed = true;
            this.m_host = null;
            this.m_port = 0;
            // Clearing the callbacks means that socket operations still pending after disposal
            // report nothing to the client.
            this.m_message_processor = null;
            this.m_network_event = null;
            if (this.m_socket != null)
            {
                try
                {
                    Debuger.Log("[Socket] Disconnect!" + m_socket.Handle);
                    // Shutdown and Close run only for a connected socket. In every case the
                    // reference is dropped, which makes any pending ReceiveCallback ignore its
                    // data.
                    if (m_socket.Connected)
                    {
                        this.m_socket.Shutdown(SocketShutdown.Both);
                        this.m_socket.Close();
                    }
                }
                catch (Exception e)
                {
                    Debuger.Log("[Socket] Disconnect Exception!" + e);
                }
                m_socket = null;
            }
        }

        /// <summary>
        /// 链接HOST
        /// </summary>
		public void Connect()
        {
            // Does nothing after Dispose.
            if (this.m_disposed)
                return;

            // CONNECTING is reported before the DNS lookup starts.
            NetWorkChanged(NetWorkState.CONNECTING);
            IPAddress ipAddress = null;
            bool isIpv4 = true;
            try
            {
                //获得ip地址
                Dns.BeginGetHostEntry(m_host, delegate (IAsyncResult result_addr)
                {
                    try
                    {
                        IPHostEntry hostEntry = Dns.EndGetHostEntry(result_addr);
                        // Takes the first address of either family in the order returned; isIpv4
                        // records which family it was.
                        foreach (var address in hostEntry.AddressList)
                        {
                            if (address.AddressFamily == AddressFamily.InterNetwork || address.AddressFamily == AddressFamily.InterNetworkV6)
                            {
                                ipAddress = address;
                                isIpv4 = address.AddressFamily == AddressFamily.InterNetwork;
                                break;
                            }
                        }

                        // Having no usable address is treated like any other lookup failure: the
                        // catch below reports ERROR.
                        if (ipAddress == null)
                        {
                            throw new Exception("can not parse host : " + m_host);
                        }
                        UDPSender.sendMessageOnlyDeviceid("[Socket]parse address suc, ip:" + ipAddress.ToString());

                        // The socket's family matches the chosen address, so IPv6-only hosts also
                        // work.
                        m_socket = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                        IPEndPoint ip_port = new IPEndPoint(ipAddress, m_port);
                        Debuger.Log("[Socket] start real connect!");
                        m_socket.BeginConnect(ip_port, new AsyncCallback(
                            (IAsyncResult result) =>
                            {
                                Socket client = (Socket)result.AsyncState;
                                try
                                {
                                    client.EndConnect(result);
                                    Debuger.Log("[Socket] connect success!");

                                    // PackageProtocol is initialised before CONNECTED is reported,
                                    // so the client's send thread cannot encode before it is
                                    // ready.
                                    PackageProtocol.Init();

                                    UDPSender.sendMessageOnlyDeviceid("[Socket]connect suc, is_ipv4:" + isIpv4);
                                    NetWorkChanged(NetWorkState.CONNECTED);
                                    // The receive loop starts only after CONNECTED has been
                                    // reported.
                                    Receive(client);
                                }
                                catch (SocketException)
                                {
                                    // Only a SocketException is caught here; it is reported as
                                    // ERROR.
                                    NetWorkChanged(NetWorkState.ERROR);
                                }
                            }), m_socket);
                    }
                    catch (Exception e)
                    {
                        Debuger.Log("[Socket] dns exception!" + e);
                        UDPSender.sendMessageOnlyDeviceid("[Socket] dns exception, error:" + e.Message);
                        NetWorkChanged(NetWorkState.ERROR);
                    }
                }, new Object());
            }
            catch (Exception e)
            {
                Debuger.Log("[Socket] connect exception!" + e);
                UDPSender.sendMessageOnlyDeviceid("[Socket] connect exception, error:" + e.Message);
                NetWorkChanged(NetWorkState.ERROR);
            }
        }

        /// <summary>
        /// 获得网络状态
        /// </summary>
        /// <returns></returns>
        public NetWorkState GetNetWorkState()
        {
            return m_network_stat;
        }

		/// <summary>
		/// 网络状态修改完毕后的回调
		/// </summary>
		/// <param name="state"></param>
		private void NetWorkChanged(NetWorkState state)
        {
            Debuger.Log("[Socket] NetWorkChanged!" + state);
            // Repeated states are ignored. For example, two CLOSED reports in a row forward only
            // the first.
            if (m_network_stat == state)
            {
                return;
            }
            m_network_stat = state;

            if (m_network_event != null)
                m_network_event(state);
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="buffer"></param>
		public void send(byte[] buffer)
        {
            try
            {
                Debuger.Log("[Socket] send!" + m_socket.Handle.ToString() + "----" + this.GetHashCode().ToString() + " --- " + Thread.CurrentThread.ManagedThreadId);
                // Writes without waiting for completion. A failure here or in sendCallback is
                // reported as CLOSED rather than ERROR.
                m_socket.BeginSend(buffer, 0, buffer.Length, SocketFlags.None, new AsyncCallback(sendCallback), m_socket);
            }
            catch (Exception e)
            {
                NetWorkChanged(NetWorkState.CLOSED);
                Debuger.Log("[Socket] send Exception!" + e);
            }
        }

        /// <summary>
        /// 发送完毕
        /// </summary>
        /// <param name="asyncSend"></param>
        private void sendCallback(IAsyncResult asyncSend)
        {
            Socket socket = (Socket)asyncSend.AsyncState;
            try
            {
                Debuger.Log("[Socket] send callback!");
                socket.EndSend(asyncSend);
            }
            catch (Exception e)
            {
                NetWorkChanged(NetWorkState.CLOSED);
                Debuger.Log("[Socket] send callback Exception!" + e);
            }
        }

		#endregion

		#region recieve_package

		/// <summary>
		/// 插入接收数据
		/// </summary>
		/// <param name="client"></param>
		private void Receive(Socket client)
        {
            try
            {
                Debuger.Log("[Socket] start recieve!");
                // Each connection gets fresh reassembly state, so reading always begins with a
                // head.
                m_rsp_obj = new ResponseObject();
                m_rsp_obj.m_working_socket = client;
                client.BeginReceive(m_rsp_obj.m_socket_buffer, 0, ResponseObject.m_socket_buffer_size, SocketFlags.None, new AsyncCallback(ReceiveCallback), m_rsp_obj);
            }
            catch (Exception e)
            {
                NetWorkChanged(NetWorkState.CLOSED);
                Debuger.Log("[Socket] receive Exception!" + e);
            }
        }

        /// <summary>
        /// 数据收取到时，解析
        /// </summary>
        /// <param name="ar"></param>
        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                ResponseObject rsp = (ResponseObject)ar.AsyncState;
                Socket rsp_socket = rsp.m_working_socket;
                // Data is read only if this callback belongs to the current socket. After Dispose,
                // m_socket is null, so stale callbacks are ignored and the loop ends.
                if (rsp_socket == m_socket)
                {
                    int read = rsp_socket.EndReceive(ar);
                    // A read of zero bytes means the peer closed the connection.
                    if (read > 0)
                    {
                        this.ProcessBytes(rsp, 0, read);
                        // Re-armed only after the whole chunk has been processed, because the next
                        // read reuses m_socket_buffer.
                        rsp_socket.BeginReceive(rsp.m_socket_buffer, 0, ResponseObject.m_socket_buffer_size, SocketFlags.None, new AsyncCallback(ReceiveCallback), rsp);
                    }
                    else
                    {
                        NetWorkChanged(NetWorkState.CLOSED);
                    }
                }
            }
            catch (Exception e)
            {
                NetWorkChanged(NetWorkState.CLOSED);
                Debuger.Log("[Socket] recieve callback Exception!" + e);
            }
        }

        /// <summary>
        /// 收包的粘包机制
        /// </summary>
        /// <param name="rrsp_obj"></param>
        /// <param name="offset"></param>
        /// <param name="limit"></param>
        private void ProcessBytes(ResponseObject rrsp_obj, int offset, int limit)
        {
            // Bytes from offset up to limit in m_socket_buffer go to whichever part of the package
            // is still being gathered.
            if (rrsp_obj.m_stat == SessionState.RECIEVING_HEAD)
            {
                this.ReadHead(rrsp_obj, offset, limit);
            }
            else if (rrsp_obj.m_stat == SessionState.RECIEVING_BODY)
            {
                this.ReadBody(rrsp_obj, offset, limit);
            }
        }

        /// <summary>
        /// 读包头 拿到整个包的总大小
        /// </summary>
        /// <param name="rrsp_obj"></param>
        /// <param name="offset"></param>
        /// <param name="limit"></param>
        /// <returns></returns>
        private bool ReadHead(ResponseObject rrsp_obj, int offset, int limit)
        {
            int remainning = limit - offset;
            // Head bytes still missing. For example, with 10 head bytes already gathered, lack is
            // 7.
            int lack = 17 - rrsp_obj.m_pkg_buffer_offset;
            // Continuing that example, a 30-byte read has 30 bytes remaining, which covers 7.
            // Those 7 bytes finish the head, and bytes 7 to 30 go on to the body.
            if (remainning >= lack)
            {
                PackageProtocol.writeBytes(offset, lack, rrsp_obj.m_socket_buffer, rrsp_obj.m_pkg_buffer_offset, rrsp_obj.m_pkg_head_fixed_buffer);     //将包头拼起来
                // The total size comes from the first uint of the head and includes the 17 head
                // bytes.
                int package_size = (int)PackageProtocol.readUInt(0, rrsp_obj.m_pkg_head_fixed_buffer);    //偏移位置为0开始，读取出uint的包总大小
                rrsp_obj.m_pkg_buffer = new byte[package_size];
                // The head is copied to the start of the package buffer, so the package the
                // processor receives begins with its head.
                PackageProtocol.writeBytes(0, 17, rrsp_obj.m_pkg_head_fixed_buffer, rrsp_obj.m_pkg_buffer);     //将包头加到包上
                offset = offset + lack;
                rrsp_obj.m_pkg_buffer_offset = 17;
                rrsp_obj.m_stat = SessionState.RECIEVING_BODY;

                // Always true here. When offset equals limit, ReadBody receives zero bytes, which
                // still completes a package that is only a head.
                if (offset <= limit)
                {
                    this.ProcessBytes(rrsp_obj, offset, limit);
                }
                return true;
            }
            else
            {
                // Not enough bytes to finish the head: all of them are stored, and the next read
                // continues from m_pkg_buffer_offset.
                PackageProtocol.writeBytes(offset, remainning, rrsp_obj.m_socket_buffer, rrsp_obj.m_pkg_buffer_offset, rrsp_obj.m_pkg_head_fixed_buffer);
                rrsp_obj.m_pkg_buffer_offset = rrsp_obj.m_pkg_buffer_offset + remainning;
                return false;
            }
        }

        /// <summary>
        /// 读包内容
        /// </summary>
        /// <param name="rrsp_obj"></param>
        /// <param name="offset"></param>
        /// <param name="limit"></param>
        private void ReadBody(ResponseObject rrsp_obj, int offset, int limit)
        {
            // The size is read again from the stored head, which stays valid for the package being
            // built.
            int package_size = (int)PackageProtocol.readUInt(0, rrsp_obj.m_pkg_head_fixed_buffer);
            int lack = package_size - rrsp_obj.m_pkg_buffer_offset;
            // For example, a 100-byte package with 17 bytes gathered lacks 83. With offset 7 and
            // limit 30, 7 + 83 exceeds 30, so the else branch stores 23 bytes and moves
            // m_pkg_buffer_offset to 40.
            if (offset + lack <= limit)
            {
                PackageProtocol.writeBytes(offset, lack, rrsp_obj.m_socket_buffer, rrsp_obj.m_pkg_buffer_offset, rrsp_obj.m_pkg_buffer);
                offset = offset + lack;
                if (this.m_message_processor != null)
                    this.m_message_processor(rrsp_obj.m_pkg_buffer);

                // Reset sets the offset back to 0, so the next head overwrites the old head bytes.
                rrsp_obj.Reset();
                if (offset < limit)
                {
                    // Leftover bytes in this chunk start the next package.
                    this.ProcessBytes(rrsp_obj, offset, limit);
                }
            }
            else
            {
                PackageProtocol.writeBytes(offset, limit - offset, rrsp_obj.m_socket_buffer, rrsp_obj.m_pkg_buffer_offset, rrsp_obj.m_pkg_buffer);
                rrsp_obj.m_pkg_buffer_offset = rrsp_obj.m_pkg_buffer_offset + limit - offset;
                rrsp_obj.m_stat = SessionState.RECIEVING_BODY;
            }
        }
        #endregion
    }
}
