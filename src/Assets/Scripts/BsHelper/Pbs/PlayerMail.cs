/*
 * Groups one mail conversation with another player: star and block flags, page and count fields,
 * and a list of MailChat entries.
 */
using System.Collections.Generic;


public struct PlayerMail
{
    public PlayerId m_player_id;
    public bool m_star;
    public string m_playname;
    public int m_cur_page;
    public int m_total_num;
    public int m_unread_num;
    public List<MailChat> m_mail_detail_list;
    public long m_receive_id;
    public bool m_block;
}
