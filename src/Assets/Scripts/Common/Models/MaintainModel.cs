/*
 * Reads the op_new_maintain data table and reduces it to one MaintainInfo for the client,
 * combining global maintenance, the status of the server in m_cur_sid and client version checks
 * against the min and max versions. GetMaintain merges the results of GetMaintainBySid and
 * UpdateStatus in a fixed priority and fills in the message text, substituting the $MAINTAIN_TIME$
 * placeholder. Results are written into the shared static m_info, so fields that a given call does
 * not set keep their earlier values. A missing table yields a fresh MaintainInfo instead of
 * m_info.
 */
using UnityEngine;


//运维下发的信息
public class MaintainModel
{
    /// <summary>
    /// Shared result of GetMaintain, reused across calls instead of rebuilt.
    /// </summary>
    static private MaintainInfo m_info;

    /// <summary>
    /// Server id that GetMaintain looks up in svrList; -1 by default.
    /// </summary>
    static public int m_cur_sid = -1;

    /// <summary>
    /// Sequence number of the table at the last GetMaintain read.
    /// </summary>
    private static long m_last_update_seq = 0;

    public static MaintainInfo GetMaintain()
    {
        DataTable dt = DataManager.GetTable("op_new_maintain");
        if (dt == null)
        {
            return new MaintainInfo();
        }

        int cur_sid = m_cur_sid;

        MaintainInfo cur_svr_status = GetMaintainBySid(cur_sid);

        m_last_update_seq = dt.m_seq_num;
        // Without a usable global block, only a current-server status of 1 or 2 is copied into
        // m_info; any other status returns m_info unchanged from its last state.
        JSONObject data = dt.m_data;
        
        //兼容旧版本
        if (!data.HasField("global") || !JSONObject.IsValid(data["global"]) || data["global"].type == JSONObject.Type.NULL)
        {
            //当前服没有时间，取当前服的时间
            if (cur_svr_status.m_status == 2)
            {
                m_info.m_status = 2;
                m_info.m_begin_time = cur_svr_status.m_begin_time;
                m_info.m_end_time = cur_svr_status.m_end_time;
            }
            else if (cur_svr_status.m_status == 1)
            {
                m_info.m_status = 1;
                m_info.m_begin_time = cur_svr_status.m_begin_time;
                m_info.m_end_time = cur_svr_status.m_end_time;
            }
            return m_info;
        }

        // Priority: client below the min version (3), global maintenance (2), this server in
        // maintenance (2), global pending (1), this server pending (1), client below the max
        // version (4), else 0. Begin and end times start from the global block and are replaced by
        // the server's own when a server branch wins.
        int update_status = UpdateStatus();
        //全局
        int status = (int)data["global"]["status"].n;
        m_info.m_begin_time = data["global"]["begin"].l;
        m_info.m_end_time = data["global"]["end"].l;

        if (update_status == 3)
        {
            m_info.m_status = 3;
            m_info.m_maintain_info = data["base"]["update_info"].str;
        }
        else if (status == 2)
        {
            m_info.m_status = 2;
            m_info.m_maintain_info = data["base"]["maintain_info"].str;
            if (m_info.m_maintain_info.Contains("$MAINTAIN_TIME$"))
            {
                // For active global maintenance the placeholder shows the end time; the later
                // branches use the begin time.
                m_info.m_maintain_info = m_info.m_maintain_info.Replace("$MAINTAIN_TIME$", Util.GetMonthDayTimeTelve(m_info.m_end_time));
            }
        }
        else if (cur_svr_status.m_status == 2)
        {
            m_info.m_status = 2;
            m_info.m_begin_time = cur_svr_status.m_begin_time;
            m_info.m_end_time = cur_svr_status.m_end_time;
            m_info.m_maintain_info = data["base"]["maintain_info"].str;
            if (m_info.m_maintain_info.Contains("$MAINTAIN_TIME$"))
            {
                m_info.m_maintain_info = m_info.m_maintain_info.Replace("$MAINTAIN_TIME$", Util.GetMonthDayTimeTelve(m_info.m_begin_time));
            }
        }
        else if (status == 1)
        {
            m_info.m_status = 1;
            m_info.m_maintain_info = data["base"]["to_maintain"].str;
            if (m_info.m_maintain_info.Contains("$MAINTAIN_TIME$"))
            {
                m_info.m_maintain_info = m_info.m_maintain_info.Replace("$MAINTAIN_TIME$", Util.GetMonthDayTimeTelve(m_info.m_begin_time));
            }
        }
        else if (cur_svr_status.m_status == 1)
        {
            m_info.m_status = 1;
            m_info.m_begin_time = cur_svr_status.m_begin_time;
            m_info.m_end_time = cur_svr_status.m_end_time;
            m_info.m_maintain_info = data["base"]["to_maintain"].str;
            if (m_info.m_maintain_info.Contains("$MAINTAIN_TIME$"))
            {
                m_info.m_maintain_info = m_info.m_maintain_info.Replace("$MAINTAIN_TIME$", Util.GetMonthDayTimeTelve(m_info.m_begin_time));
            }
        }
        else if (update_status == 4)
        {
            m_info.m_status = 4;
            m_info.m_maintain_info = data["base"]["update_info"].str;
        }
        else
        {
            m_info.m_status = 0;
        }

        // The url is copied whichever branch won.
        m_info.m_app_url = data["global"]["url"].str;

        return m_info;
    }

    public static MaintainInfo GetMaintainBySid(int sid)
    {
        DataTable dt = DataManager.GetTable("op_new_maintain");

        MaintainInfo dis_info = new MaintainInfo();
        if (dt == null)
        {
            return dis_info;
        }

        JSONObject data = dt.m_data;

        if (!JSONObject.IsValid(data["svrList"]))
        {
            return dis_info;
        }

        JSONObject svr = null;
        // There is no break, so if several entries share the sid, the last one wins; ids are
        // compared as strings.
        for (int i = 0; i < data["svrList"].list_count; ++i)
        {
            if (data["svrList"][i]["sid"].str == sid.ToString())
            {
                svr = data["svrList"][i];
            }
        }

        if (svr == null)
        {
            return dis_info;
        }

        // Any status other than 1 or 2 is stored as 0.
        int status = svr["status"].n1;
        dis_info.m_begin_time = svr["sb"].l;
        dis_info.m_end_time = svr["se"].l;

        if (status == 2)
        {
            dis_info.m_status = 2;
        }
        else if (status == 1)
        {
            dis_info.m_status = 1;
        }
        else
        {
            dis_info.m_status = 0;
        }

        return dis_info;
    }

    public static bool IsCurSvrInMaintain(int sid)
    {
        MaintainInfo info = GetMaintainBySid(sid);

        // True when the status is 2 or game time lies in [begin, end): begin 100, end 200 and now
        // 150 give true even at status 0.
        if (info.m_status == 2 || (info.m_begin_time <= TimerManager.GameTime() && info.m_end_time > TimerManager.GameTime()))
        {
            return true;
        }

        return false;
    }

    private static int UpdateStatus()
    {
        DataTable dt = DataManager.GetTable("op_new_maintain");

        if (dt == null)
        { 
            return 0; 
        }
        JSONObject data = dt.m_data;


        // Versions are compared as floats: with min 1.2 and max 1.5, a current version of 1.3
        // gives 4, 1.1 gives 3, and 1.5 or above gives 0.
        float max = (float)data["global"]["max_ver"].n;
        float min = (float)data["global"]["min_ver"].n;

        float cur = Const.CLIENT_VERSION;
        if (cur < min)
        {
            return 3;
        }
        else if (cur < max)
        {
            return 4;
        }

        return 0;
    }
}
