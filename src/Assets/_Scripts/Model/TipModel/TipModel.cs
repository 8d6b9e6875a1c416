/*
 * Keeps the ordered queue of floating tips plus a held-back list for content types marked as
 * delayed. AddTips sends each tip either to the held list or, through InsertTip, to its sorted
 * place in the queue. A null tip instead pulls new entries from the server tips JSON. Marking a
 * type as delayed moves its queued tips out; unmarking it sends every held tip whose type is no
 * longer delayed back through InsertTip. Init must run before use: it clears all state and adds a
 * TipHelper to the manager object once.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * 飘字提示队列：TipHelper 每帧取队首弹出 Tip 窗口
 * 某些内容类型的提示可以暂缓（AddDelayTipsContentType），取消暂缓后重新排回队列
 * */
public class TipModel
{
    // 需要暂缓弹出的提示内容类型（接在 TIP_CONTENT_TYPE.DIG_GEMS_FINISH 之后）
    public enum TIP_CONTENT_TPYE
    {
        SHURA_TOWER_SWEEPING = 106,
        KVK_RESOURCE_PROTECT = 107,
        KVK_PERSONAL_VOTE = 108,
    }

    // 同类提示连续弹出时缩短的停留时间（秒）
    public static float m_offset_time = 0.5f;

    /// <summary>
    /// The visible queue: index 0 is the next tip, and InsertTip keeps the list sorted.
    /// </summary>
    static List<TipDetail> m_tip_list = new List<TipDetail>();
    /// <summary>
    /// Tips held back because their content type was delayed, in the order they were held.
    /// </summary>
    static List<TipDetail> m_delay_tip_list = new List<TipDetail>();
    /// <summary>
    /// Content types currently held back; AddTips checks every incoming tip against this set.
    /// </summary>
    static HashSet<int> m_delay_content_type_set = new HashSet<int>();
    /// <summary>
    /// Time mark for server tips: entries older than it were already queued, and after Init it is
    /// 0, so the first parse takes all of them.
    /// </summary>
    static long m_last_svr_tip_time = 0;

    public static void Init()
    {
        Clear();
        m_delay_content_type_set.Clear();
        m_last_svr_tip_time = 0;
        // Checking for an existing TipHelper keeps repeated Init calls from adding a second
        // component.
        if (Manager.GetManagerObj().GetComponent<TipHelper>() == null)
        {
            Manager.GetManagerObj().AddComponent<TipHelper>();
        }
    }

    public static void Clear()
    {
        m_tip_list.Clear();
        m_delay_tip_list.Clear();
    }

    /// <summary>
    /// 加入提示；tip 为 null 时读取服务器推送的提示表 svr_tips
    /// </summary>
    public static void AddTips(TipDetail tip)
    {
        // Each parsed server tip comes back through this method, so delayed types from the server
        // are held as well.
        if (tip == null)
        {
            ParseSvrTips();
            return;
        }
        if (m_delay_content_type_set.Contains(tip.m_content_type))
        {
            m_delay_tip_list.Add(tip);
            return;
        }
        InsertTip(tip);
    }

    public static void AddTips(string content, int content_type)
    {
        TipDetail tip = new TipDetail();
        tip.m_content = content;
        tip.m_content_type = content_type;
        AddTips(tip);
    }

    // 置顶的提示排在所有非置顶提示前面；同为置顶/非置顶时按 m_display_order 从大到小，再按加入顺序
    static void InsertTip(TipDetail tip)
    {
        // Starts at the end and stops at the first tip this one outranks. With [top order 5,
        // normal 9, normal 3], a normal tip of order 5 passes the top tip and the 9, beats the 3
        // and lands at index 2. An equal order never outranks, so equal tips stay in arrival
        // order.
        int idx = m_tip_list.Count;
        for (int i = 0; i < m_tip_list.Count; ++i)
        {
            TipDetail cur = m_tip_list[i];
            if ((tip.m_is_top && !cur.m_is_top) ||
                (tip.m_is_top == cur.m_is_top && tip.m_display_order > cur.m_display_order))
            {
                idx = i;
                break;
            }
        }
        m_tip_list.Insert(idx, tip);
    }

    public static bool HasTips()
    {
        return m_tip_list.Count > 0;
    }

    public static TipDetail GetTopTips()
    {
        if (m_tip_list.Count == 0)
            return null;
        // Returns the front tip without removing it; RemoveTopTips does the removal.
        return m_tip_list[0];
    }

    public static void RemoveTopTips()
    {
        if (m_tip_list.Count > 0)
            m_tip_list.RemoveAt(0);
    }

    /// <summary>
    /// 取出（并移除）一个指定内容类型的提示，先找暂缓的，没有返回 null
    /// </summary>
    public static TipDetail PopTipsByContentType(int content_type)
    {
        // Held tips are searched first, so a delayed tip of this type is returned even when
        // another one of the same type is queued.
        TipDetail tip = PopFromList(m_delay_tip_list, content_type);
        if (tip == null)
            tip = PopFromList(m_tip_list, content_type);
        return tip;
    }

    static TipDetail PopFromList(List<TipDetail> list, int content_type)
    {
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i].m_content_type == content_type)
            {
                TipDetail tip = list[i];
                list.RemoveAt(i);
                return tip;
            }
        }
        return null;
    }

    public static void AddDelayTipsContentType(int content_type)
    {
        m_delay_content_type_set.Add(content_type);
        // 已在队列里的同类提示也暂缓
        for (int i = m_tip_list.Count - 1; i >= 0; --i)
        {
            if (m_tip_list[i].m_content_type == content_type)
            {
                // Walking backwards and inserting at the front keeps the moved tips in queue
                // order, ahead of tips held earlier: with X already held and A, B queued, the held
                // list ends as A, B, X.
                m_delay_tip_list.Insert(0, m_tip_list[i]);
                m_tip_list.RemoveAt(i);
            }
        }
    }

    public static void DeleteDelayTipsContentType(int content_type)
    {
        // Removing the type and rescheduling at once releases every held tip of that type.
        m_delay_content_type_set.Remove(content_type);
        ReScheduleDelayTips();
    }

    /// <summary>
    /// 不再暂缓的提示排回队列
    /// </summary>
    public static void ReScheduleDelayTips()
    {
        // The index moves on only past tips that stay held, because a removal shifts the next tip
        // into slot i. Each released tip takes its sorted place through InsertTip, not the end of
        // the queue.
        for (int i = 0; i < m_delay_tip_list.Count; )
        {
            TipDetail tip = m_delay_tip_list[i];
            if (m_delay_content_type_set.Contains(tip.m_content_type))
            {
                ++i;
                continue;
            }
            m_delay_tip_list.RemoveAt(i);
            InsertTip(tip);
        }
    }

    /// <summary>
    /// VIP 升级提示：tips 表 tip_id 的文本，参数为 vip_data（&分隔）
    /// </summary>
    public static TipDetail ParseVipLevelUpTip(int tip_id, string vip_data)
    {
        TipDetail tip = new TipDetail();
        tip.m_content = DocmData.GetEscLabel(DocmData.GetTipsContentLabel(tip_id), vip_data);
        tip.m_content_type = tip_id;
        // The icon is named from the part of vip_data before the first '&': "5&x" uses "5". Null
        // data gives an empty name.
        tip.m_icon_name = DataUtil.GetIconName(ICON_TYPE.VIP_BIG, vip_data == null ? string.Empty : vip_data.Split('&')[0]);
        return tip;
    }

    /// <summary>
    /// 士兵提示（训练开始/结束等）：tips 表 noti_type 的文本，参数为士兵名
    /// </summary>
    public static TipDetail ParseTroopTip(int noti_type, int troop_id)
    {
        // The troop's name and icon come from TrainModel by id; its name fills the tips label.
        TroopDetail troop = TrainModel.GetTroopDetail(troop_id);
        TipDetail tip = new TipDetail();
        tip.m_content = DocmData.GetEscLabel(DocmData.GetTipsContentLabel(noti_type), troop.m_name);
        tip.m_icon_name = troop.m_icon_name;
        tip.m_content_type = noti_type;
        return tip;
    }

    // svr_tips: [[时间, 通知类型, "参数&参数..."], ...]，只取上次之后的
    static void ParseSvrTips()
    {
        JSONObject tips_json = UserData.GetSvrTipsJson();
        if (!JSONObject.IsValid(tips_json))
            return;
        long last_time = m_last_svr_tip_time;
        for (int i = 0, len = tips_json.list_count; i < len; ++i)
        {
            JSONObject item = tips_json[i];
            long time = item[0].l;
            // Entries older than the mark are skipped. last_time ends as the newest time plus 1,
            // so with times 100 and 105 the mark becomes 106 and a later parse skips both unless
            // newer entries have arrived.
            if (time < m_last_svr_tip_time)
                continue;
            int noti_type = (int)item[1].l;
            string param = item[2].str;

            TipDetail tip = new TipDetail();
            tip.m_tip_type = (int)Tip_Type.TIP_FLOAT_SERVER;
            tip.m_content_type = noti_type;
            tip.m_content = DocmData.GetEscLabel(DocmData.GetTipsContentLabel(noti_type), param);
            AddTips(tip);
            if (time >= last_time)
                last_time = time + 1;
        }
        m_last_svr_tip_time = last_time;
    }
}
