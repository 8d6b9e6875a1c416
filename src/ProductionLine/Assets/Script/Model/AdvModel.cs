/*
 * Holds static advertisement state. CalcRate turns each entry's m_show_rate into a running total
 * and stores the final sum in m_totle_rate. GetAdvDetail returns a detail carrying INVALID_ID, and
 * SendAllianceAD builds a request tagged with the alliance-chat notification.
 */
using System.Collections.Generic;

public static class AdvModel
{
    public static int INVALID_ID = 0;
	
	private static long m_user_update_seq = 0;
    private static List<AdvDetail> m_user_update = new List<AdvDetail>();

    private static List<int> m_show_rate = new List<int>();
    private static int m_totle_rate = 0;
	
	public static void Initialize()
	{
		m_user_update_seq = 0;
        m_user_update = new List<AdvDetail>();
	}

    public static void CalcRate()
    {
        int total = 0;
        // Builds a cumulative list: rates 10, 30 and 60 append 10, 40 and 100, which leaves
        // m_totle_rate at 100.
        for (int i = 0; i < m_user_update.Count; ++i) {
            total += m_user_update[i].m_show_rate;
            m_show_rate.Add(total);
        }
        m_totle_rate = total;
    }
	
	public static AdvDetail GetAdvDetail()
	{
		return new AdvDetail{
			m_id = INVALID_ID,
		};
	}

    public static MdNetParam SendAllianceAD(int type, string content)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "send_advertisement", MdConst.NTF_ALLIANCE_CHAT);
        param.AddParam("key0", type);
        param.AddParam("key1", content);
        return param;
    }
}
