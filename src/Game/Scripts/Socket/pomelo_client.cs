/*
 * A singleton Pomelo client that sits between game code and one AsynchronousSocket, using two
 * locked queues. Game code and the heartbeat add packages to the send queue. A background thread
 * takes one package at a time while the state is CONNECTED, encodes it and writes it to the
 * socket. Incoming bytes reach ProcessMessage, which decodes them and keeps only certain service
 * types in the receive queue; game code then takes them with PopReceivePackage. Init only stores
 * settings and starts the thread. Reconnect is what actually builds and connects a socket,
 * reporting state through NetWorkChanged.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Pomelo.DotNetClient;

namespace Pomelo.DotNetClient
{
    public class AsynchronousClient
    {
        #region private_member

        private Action<NetWorkState> m_network_event;
        private Thread m_send_thread;
        private int m_port;

        /// <summary>
        /// 心跳管理
        /// </summary>
        private AsyncHeartBeatService m_heartbeat_service;

        /// <summary>
        /// 发送包后接收包的获取锁
        /// </summary>
        private Object m_send_lock = new Object();

        /// <summary>
        /// 发送包列表 发包时从队列的第一个还处理发送，收到包后根据协议处理并从队列中移除
        /// </summary>
        private List<Package> m_send_pack_list = new List<Package>();

        /// <summary>
        /// 收包正确时的， 用作接收
        /// </summary>
        private Object m_receive_lock = new Object();

        /// <summary>
        /// 包正确 收到消息之后放入这个列表 等待处理
        /// </summary>
        private List<Package> m_receive_pack_list = new List<Package>();

        /// <summary>
        /// Ensures incoming packages are decoded one at a time, even if socket callbacks overlap.
        /// </summary>
        private Object m_protocol_lock = new Object();

        private string m_host = string.Empty;

        private static AsynchronousClient g_async_instance = null;

        private uint m_req_id = 1;

        private ManualResetEvent m_timeout_event = new ManualResetEvent(false);

        private AsynchronousSocket m_async_socket = null;

        private bool m_need_reconnect = true;

        private Object m_socket_lock = new Object();
        private int m_send_wait_timeoutMSec = 3000;

        #endregion

        #region public_member

        /// <summary>
        /// Written only under m_socket_lock. The send thread reads it under the same lock to decide
        /// whether to send.
        /// </summary>
        public NetWorkState m_network_state;

        #endregion

        #region init_funciton

        private AsynchronousClient() { }

        /// <summary>
        /// Created lazily on first use; every later call returns the same instance.
        /// </summary>
        public static AsynchronousClient Instance()
        {
            if (g_async_instance == null)
            {
                g_async_instance = new AsynchronousClient();
            }
            return g_async_instance;
        }

        /// <summary>
        /// 获得IP
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        /// <param name="stat"></param>
        public void Init(string host, int port, Action<NetWorkState> stat = null)
        {
            // Only stores the target and the callback. No connection is opened until Reconnect is
            // called.
            m_host = host;
            m_port = port;
            m_network_event = stat;

            if (m_heartbeat_service == null)
            {
                // The heartbeat service is created once with a 20-second interval and reused on
                // later Init calls.
                m_heartbeat_service = new AsyncHeartBeatService(20, this);
            }

            lock (m_socket_lock)
            {
                // Resetting to CLOSED stops the send thread from using the old socket before it is
                // disposed.
                m_network_state = NetWorkState.CLOSED;
                if (m_async_socket != null)
                {
                    //先将之前的socket置空，避免重连的时候继续收包上来
                    m_async_socket.Dispose();
                    m_async_socket = null;
                }
            }

            // The thread exits once DataManager.IsPlaying becomes false, so a later Init starts a
            // new one. A thread that is still running is left alone.
            if (m_send_thread == null || m_send_thread.IsAlive == false)
            {
                Debuger.Log("[Socket] start thread!");
                m_send_thread = new Thread(SyncSendPackage);
                m_send_thread.Start();
            }
        }

        /// <summary>
        /// 发包线程
        /// </summary>
        public void SyncSendPackage()
        {
            Debuger.Log("[Socket] thread running!");

            // Each pass sends at most one package and then sleeps 10 ms, so the queue drains at
            // roughly 100 packages per second at most.
            while (DataManager.IsPlaying)
            {
                try
                {
                    // Sending happens under m_socket_lock, so Reconnect, Disconnect and Init
                    // cannot dispose or replace the socket in the middle of a send.
                    lock (m_socket_lock)
                    {
                        if (m_network_state == NetWorkState.CONNECTED)
                        {
                            // The heartbeat starts lazily on the first pass after CONNECTED.
                            // Reconnect and Disconnect stop it, so it restarts after every new
                            // connection.
                            if (m_heartbeat_service.m_is_running == false)
                            {
                                m_heartbeat_service.start();
                            }
                            Package package = null;

                            //获取包
                            lock (m_send_lock)
                            {
                                if (m_send_pack_list.Count > 0)
                                {
                                    Debuger.Log("[Socket] m_send_pack_list.Count > 0 !" + m_send_pack_list.Count);
                                    package = m_send_pack_list[0];
                                    // First in, first out: the package is removed before it is
                                    // sent. Any failure afterwards loses it rather than retrying
                                    // it.
                                    m_send_pack_list.RemoveAt(0);
                                }
                            }

                            //发其他包
                            if (package != null)
                            {
                                Debuger.Log("[Socket] sending request!");
                                byte[] buffer = PackageProtocol.encode(package);

                                // If no socket exists, the dequeued package is silently dropped.
                                if (m_async_socket != null)
                                {
                                    m_async_socket.send(buffer);
                                }

                                Debuger.Log("send suc, seq:" + package.m_request.seq);
                            }
                        }
                    }
                    // The sleep runs outside the locks. If an exception is thrown earlier in the
                    // pass, the sleep is skipped and the loop goes straight to the next pass.
                    Thread.Sleep(10);
                }
                catch (Exception ex)
                {
                    Debuger.Log("[Socket] send package thread error: " + ex.Message);
                }
            }
            Debuger.Log("sending thread stop!!!");
        }

        public void Reconnect()
        {
            Debuger.Log("[Socket]Reconnect!!!");
            //添加断网重连时，需要清空列表，否则上线之后，服务器与客户端SEQ无法对上
            lock (m_send_lock)
            {
                m_send_pack_list.Clear();
            }
            lock (m_receive_lock)
            {
                m_receive_pack_list.Clear();
            }
            // Stopped here; the send thread restarts it once the new socket reports CONNECTED.
            m_heartbeat_service.stop();

            lock (m_socket_lock)
            {
                // Set to CLOSED before disposal, so the send thread stops sending until the new
                // socket reports CONNECTED.
                m_network_state = NetWorkState.CLOSED;
                if (m_async_socket != null)
                {
                    //先将之前的socket置空，避免重连的时候继续收包上来
                    m_async_socket.Dispose();
                    m_async_socket = null;
                }

                //重新connect
                m_async_socket = new AsynchronousSocket();
                // Decoded bytes from the new socket go to ProcessMessage, and its state changes go
                // to NetWorkChanged. Connect returns at once, and CONNECTED arrives later through
                // that callback.
                m_async_socket.Init(m_host, m_port, this.ProcessMessage, this.NetWorkChanged);
                m_async_socket.Connect();
            }
        }

        /// <summary>
        /// Works like Reconnect but leaves no socket behind. The send thread stays alive and idles
        /// while the state is CLOSED.
        /// </summary>
        public void Disconnect()
        {
            lock (m_send_lock)
            {
                m_send_pack_list.Clear();
            }
            lock (m_receive_lock)
            {
                m_receive_pack_list.Clear();
            }
            m_heartbeat_service.stop();

            lock (m_socket_lock)
            {
                m_network_state = NetWorkState.CLOSED;
                if (m_async_socket != null)
                {
                    m_async_socket.Dispose();
                    m_async_socket = null;
                }
            }
        }

        /// <summary>
        /// Called on the socket's DNS, connect or receive threads. The state is updated under the
        /// lock, then the Init callback runs outside it on that same thread.
        /// </summary>
        public void NetWorkChanged(NetWorkState state)
        {
            Debuger.Log("[Socket] socket client NetWorkChanged!" + state);
            lock (m_socket_lock)
            {
                m_network_state = state;
            }

            if (m_network_event != null)
            {
                m_network_event(state);
            }
        }

        #endregion

        #region deal_package

        internal void ProcessMessage(byte[] bytes)
        {
            Debuger.Log("[Socket] socket client ProcessMessage!");
            lock (m_protocol_lock)
            {
                // Only the first entry of m_response_list decides how a package is routed.
                Package package = PackageProtocol.decode(bytes);
                // Packages are routed only when m_is_invalid_pkg is true; all others are logged
                // and dropped.
                if (package.m_is_invalid_pkg)
                {
                    // Type 2002 only refreshes the heartbeat timer and is never queued for game
                    // code.
                    if (package.m_response_list[0].service_type == 2002)//心跳包回复
                    {
                        m_heartbeat_service.resetTimeout();
                    }
                    else if (package.m_response_list[0].service_type == 2004
                            || package.m_response_list[0].service_type == 2011
                            || package.m_response_list[0].service_type == 2013
                            || package.m_response_list[0].service_type == 2006
                            )
                    {
                        // These types count as activity for the heartbeat and are also queued.
                        m_heartbeat_service.resetTimeout();
                        AddReceivePackage(package);
                    }
                    else if (package.m_response_list[0].service_type == 2008
                        || package.m_response_list[0].service_type == 2015
                        || package.m_response_list[0].service_type == 2014
                        )//视野数据，需要添加到视野map数据中
                    {
                        // These are queued without touching the heartbeat. Any service type not
                        // listed here is dropped.
                        AddReceivePackage(package);
                    }
                }
                else
                {
                    Debuger.Log("m_is_invalid_pkg!!!");
                }
            }
        }

        public void AddReceivePackage(Package pkg)
        {
            lock (m_receive_lock)
            {
                m_receive_pack_list.Add(pkg);
            }
        }

        /// <summary>
        /// 发包加锁 同一条时刻只允许发送一个包
        /// </summary>
        /// <param name="param"></param>
        public void AddSendPackage(NetParam param)
        {
            Debuger.Log("[Socket] socket client AddSendPackage!");
            // The package is built outside the lock from param, which also supplies the seq that
            // is logged.
            Package pkg = new Package(param);
            lock (m_send_lock)
            {
                Debuger.Log("add package:" + param.m_command + ", seq:" + pkg.m_request.seq);
                m_send_pack_list.Add(pkg);
            }
        }

        /// <summary>
        /// Used by the heartbeat service for packages that were already built.
        /// </summary>
        public void AddSendPackage(Package pkg)
        {
            Debuger.Log("[Socket] socket client AddSendPackage!");
            lock (m_send_lock)
            {
                m_send_pack_list.Add(pkg);
            }
        }

        /// <summary>
        /// 获取最新收到的包
        /// </summary>
        /// <returns></returns>
        public Package PopReceivePackage(int seq_no = -1)
        {
            // With the default -1, returns the oldest package. Otherwise returns the first package
            // whose first response has that seq. Returns null when nothing matches. For example,
            // with queued seqs [5, 7], calling with 7 returns that package and leaves [5], while
            // calling with 9 returns null.
            Package pkg = null;
            lock (m_receive_lock)
            {
                if (seq_no == -1)
                {
                    if (m_receive_pack_list.Count > 0)
                    {
                        pkg = m_receive_pack_list[0];
                        m_receive_pack_list.RemoveAt(0);
                        Debuger.Log("[Socket] socket client PopReceivePackage!");
                    }
                }
                else
                {
                    for (int i = 0; i < m_receive_pack_list.Count; ++i)
                    {
                        if (m_receive_pack_list[i].m_response_list[0].seq == seq_no)
                        {
                            pkg = m_receive_pack_list[i];
                            m_receive_pack_list.RemoveAt(i);
                            Debuger.Log("[Socket] socket client PopReceivePackage!");
                            break;
                        }
                    }
                }
            }
            return pkg;
        }

        /// <summary>
        /// 清除发送与收到的包 用于网络状态重新连接的时候需要清除的包，比如收到包错误的时候需要使用
        /// </summary>
        public void ClearAllPackage()
        {
            // Each lock is taken and released on its own rather than nested.
            lock (m_send_lock)
            {
                m_send_pack_list.Clear();
            }
            lock (m_receive_lock)
            {
                m_receive_pack_list.Clear();
            }
        }
        #endregion
    }
}
