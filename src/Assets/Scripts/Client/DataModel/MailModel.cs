/*
 * Defines the client-side mail data shapes. MainMailList pages MailBrief summaries for the main
 * mail screen, and DetailMailList pages MailDetail records for the detail view. PlayerId
 * identifies a sender and receiver pair, and its equality ignores direction. MailBrief and
 * MailDetail are plain field holders.
 */
using System.Collections.Generic;
/// <summary>
/// As a struct, this type is copied on assignment, so Init or Clear called on a copy leaves the
/// original untouched. Init must run before Clear, because Clear empties the list that Init
/// allocates.
/// </summary>
public struct DetailMailList
{
    public List<MailDetail> m_mail_detail_list;
    public string m_title_name;
    public int m_mail_sum;
    public int m_cur_page;
    public int m_unread_num;
    public long m_update_time;
    /// <summary>
    /// Resets only the list, title and time. The count and page fields keep their current values,
    /// which are zero on a fresh struct.
    /// </summary>
    public void Init()
    {
        m_mail_detail_list = new List<MailDetail>();
        m_title_name = string.Empty;
        m_update_time = 0;
    }
    /// <summary>
    /// Empties the existing list instead of allocating a new one, so any code holding that list
    /// sees it emptied.
    /// </summary>
    public void Clear()
    {
        m_mail_detail_list.Clear();
        m_mail_sum = 0;
        m_cur_page = 0;
        m_unread_num = 0;
        m_title_name = string.Empty;
        m_update_time = 0;
    }
}

public struct MainMailList
{
    public List<MailBrief> m_mail_brief_list;
    public string m_title_name;
    public int m_mail_sum;
    public int m_cur_page;
    public int m_unread_num;
    public long m_update_time;
    public void Init()
    {
        m_mail_brief_list = new List<MailBrief>();
        m_title_name = string.Empty;
        m_update_time = 0;
    }
    /// <summary>
    /// Unlike DetailMailList.Clear, this keeps m_title_name, so the title survives a Clear.
    /// </summary>
    public void Clear()
    {
        m_mail_brief_list.Clear();
        m_mail_sum = 0;
        m_cur_page = 0;
        m_unread_num = 0;
        m_update_time = 0;
    }
}

public struct PlayerId
{
    public long m_sender_id;
    public long m_receiver_id;
    public void Init()
    {
        // Both ids start at -1 from MailDetail.INVALID_MAIL_ID, which marks them as unset.
        m_sender_id = MailDetail.INVALID_MAIL_ID;
        m_receiver_id = MailDetail.INVALID_MAIL_ID;
    }
    /// <summary>
    /// Equality is symmetric in direction. For example, sender 5 with receiver 9 equals sender 9
    /// with receiver 5, so both directions of an exchange compare equal.
    /// </summary>
    public static bool operator ==(PlayerId p1, PlayerId p2)
    {
        return ((p1.m_receiver_id == p2.m_receiver_id && p1.m_sender_id == p2.m_sender_id) ||
            (p1.m_receiver_id == p2.m_sender_id && p1.m_sender_id == p2.m_receiver_id));
    }
    /// <summary>
    /// Negates the same two-way comparison, so != always stays the exact opposite of ==.
    /// </summary>
    public static bool operator !=(PlayerId p1, PlayerId p2)
    {
        return !((p1.m_receiver_id == p2.m_receiver_id && p1.m_sender_id == p2.m_sender_id) ||
            (p1.m_receiver_id == p2.m_sender_id && p1.m_sender_id == p2.m_receiver_id));
    }

}

// mail brief : 信件概要 ，用于主界面显示
// mail detail : 信件详细信息， 用于信件详细界面显示
public class MailBrief
{
    public long m_id;  // 信件id
    public string m_mail_title; // 标题
    public string m_mail_content; // 信件内容
    public long m_time; // 显示时间
    public int m_unread_num; // 未读邮件数
    public int m_total_num; // 邮件总数

    public string m_icon_name; // 头像名称 

    public string m_reward_icon_name; // 奖励图标名称
    public bool m_has_reward; // 是否有奖励

    public bool m_has_read; // 是否已阅读
    public int m_send_type; // 发送信件的类型
    public bool m_star; // 是否已收藏
    public PlayerId m_player_id; // 玩家Id
    public int m_display_type; // 信件显示类型
    public string m_translate_content; // 翻译后的信件内容
    public string m_translate_title; // 翻译后的信件标题
    public int m_raw_language;     // the raw language
    public int m_receiver_kid;     // receiver_kid
    public int m_sender_kid;       // sender_kid
}

public class MailDetail
{
    /// <summary>
    /// -1 marks an unset id here and is also reused for both PlayerId ids.
    /// </summary>
    public static long INVALID_MAIL_ID = -1;
    public long m_id; // 信件id
    public long m_time; // 显示时间
    public int m_display_type; // 信件显示类型
    public int m_doc_id; // 文档id

    public string m_icon_name; // 头像名称 

    public string m_title; // 标题
    public string m_from; // 信件来源
    public long m_receiver_aid; // 邮件拥有者ID
    public string m_content; // 信件内容
    public bool m_star; // 是否已收藏
    public bool m_has_reward; //是否拥有奖励
    public int m_send_type; // 发送类型

    // 信件奖励列表
    public List<Reward> m_reward_list;
    public bool m_has_collect_reward; // 玩家是否已经收取了奖励

    // 联盟激请信息
    public bool m_has_al_info;
    public AllianceInfo m_alliance_info;

    // 跳转信息
    public bool m_can_jump;     // 是否可以跳转
    public string m_jump_result; // 跳转点
    public int m_jump_type;     // 跳转类型

    public PlayerId m_player_id; // 玩家id

    public bool m_has_read; // 是否已读
    public int m_sender_avatar; // 发送者的头像 id
    public int m_receiver_avatar; // 接收者的头像 id
    public string m_sender_al_nickname;//发送者的联盟短名
    public string m_to;                //发送给谁
    public string m_receiver_al_nickname;//接收者的联盟短名
    public string m_translate_content; // 翻译后的信件内容
    public string m_translate_title;    //翻译后的信件标题
    public int m_raw_language;     // the raw language

    // 赛事信息
    public bool m_is_available;
    public long m_event_id;//赛事id
    public int m_event_type;//赛事类型
    public long m_points;   //积分
    public string m_event_title; //赛事名称
    public int m_kindoms;//第几王国
    public int m_event_ui;//跳转页面
    public int m_gift_id;//礼品id
    public bool m_is_pick_type;
    public int m_sender_kid;        //发件人 kid
    public int m_receiver_kid;      //收件人 kid
}
