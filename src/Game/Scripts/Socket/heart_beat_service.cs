/*
 * Keeps the Pomelo connection alive by sending a heartbeat request once the link has been idle for
 * a set time. A one-second timer polls and measures how long it has been since the last recorded
 * activity. When that passes the interval, and login is complete, it queues a heartbeat package
 * through the owning AsynchronousClient. The client calls resetTimeout when certain responses
 * arrive, so live traffic delays the next heartbeat.
 */
using System;
using System.Timers;

namespace Pomelo.DotNetClient
{
    public class AsyncHeartBeatService
    {
        private int interval;
        public int timeout;
        private Timer timer;
        private DateTime lastTime;
        public bool m_is_running = false;
        private AsynchronousClient m_pc;
        public AsyncHeartBeatService(int interval, AsynchronousClient pc)
        {
            // The interval is given in seconds and stored in milliseconds. For example, 20 becomes
            // 20000.
            this.interval = (interval * 1000);
            m_pc = pc;
        }

        /// <summary>
        /// Called by the client when a qualifying response arrives, which restarts the idle
        /// measurement from now.
        /// </summary>
        internal void resetTimeout()
        {
            timeout = 0;
            lastTime = DateTime.Now;
        }

        public void sendHeartBeat(object source, ElapsedEventArgs e)
        {
            try
            {
                // Once the game stops playing, the timer stops itself instead of firing forever.
                if (!DataManager.IsPlaying)
                {
                    this.stop();
                    return;
                }

                TimeSpan span = DateTime.Now - lastTime;
                // Milliseconds since the last heartbeat or response. With a 20000 ms interval, a
                // reading of 15000 returns early, and a heartbeat is sent only after the first
                // tick at or above 20000.
                timeout = (int)span.TotalMilliseconds;
                //如果距离上次响应包或者心跳包的时间小于interval。
                if (timeout < this.interval)
                {
                    return;
                }

                // Idle time keeps building during login or for a new user, so the first tick after
                // login can send right away.
                if (!DataManager.LoginOver || GuideModel.IsNewUser())
                {
                    return;//心跳包只有在登录完成后才发送
                }

                // The timestamp is set before the package is built, so a failure below still waits
                // a full interval before the next try.
                lastTime = DateTime.Now;

                //发送
                Package package = new Package();
                package.m_request = new client_netio_protocol.ClientRequest();
                package.m_request.service_type = 2001;
                package.m_request.uid = (uint)UserData.GetUserId();
                package.m_request.sid = UserData.GetServerId();
                package.m_request.aid = UserData.GetAllianceId();
                package.m_request.seq = 0;
                package.m_request.time = 0;
                package.m_request.m_scene = SceneManager.GetCurSceneType();
                package.m_request.m_sid = MapModel.GetMapSvrId();
                package.m_request.m_pos = MapModel.GetCurCenterPos();
                package.m_request.cid = CityModel.GetCurrId();
                package.m_request.clv = BuildingModel.GetMaxLevelByFunction(0);
                package.m_request.login_time = UserData.LoginTime();
                package.m_request.cmd = "heart_beat";
                // The package only joins the client's send queue here; the client's send thread
                // encodes and transmits it.
                m_pc.AddSendPackage(package);
            }
            catch (Exception ex)
            {
                Debuger.Log("[Socket]send heart beat exception:" + ex.Message);
            }
        }

        /// <summary>
        /// Calls stop first so that repeated starts never leave two timers firing. The timer only
        /// polls every second; the actual send rate is set by the interval check in sendHeartBeat.
        /// </summary>
        public void start()
        {
            stop();
            timer = new Timer();
            timer.Interval = 1000; //间隔秒扫描
            timer.AutoReset = true;
            timer.Elapsed += sendHeartBeat;
            timer.Enabled = true;
            m_is_running = true;
            timeout = 0;
            lastTime = DateTime.Now;
        }

        /// <summary>
        /// Safe to call repeatedly. It also clears m_is_running, which lets the client's send
        /// thread restart the service after the next CONNECTED state.
        /// </summary>
        public void stop()
        {
            if (timer != null)
            {
                timer.Enabled = false;
                timer.Dispose();
                timer = null;
            }
            m_is_running = false;
        }
    }
}
