/*
 * Keeps world and alliance chat in memory, merges the server's chat data into it and builds the
 * chat server requests. ChatModel owns one ChatDetail per channel: category 0 is world, and any
 * other value is alliance. Initialize must run first, because its clear_all_msg gives both details
 * their lists. Outgoing chats are added locally by SendSelf with their send time remembered, so
 * Parse can drop the server's echo of them. UpdateChats reads the svr_chat table, merges entries
 * by tick time, appends pending system broadcasts to world chat and notifies the UI. Each
 * channel's highest tick time goes back with the next fetch, so only newer chats return.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counters for the chat UI; the constructor leaves every field at its default (flag false), and
/// only Init sets m_unread_msg_flag to true.
/// </summary>
public class ChatStatus
{
    public int m_new_msg_top_index;
    public int m_unread_top_index;
    public int m_new_msg_num;
    public int m_unread_msg_num;
    public bool m_unread_msg_flag;

    public ChatStatus()
    {
    }

    public void Init()
    {
        m_new_msg_top_index = 0;
        m_unread_top_index = 0;
        m_new_msg_num = 0;
        m_unread_msg_num = 0;
        m_unread_msg_flag = true;
    }
}

#region 聊天详细信息
/// <summary>
/// One chat line as the UI shows it. Because it is a struct, methods that change a chat take it by
/// ref, and list entries are replaced rather than edited in place.
/// </summary>
public struct Chat
{
    /// <summary>
    /// Parse uses this value as the key to find and replace an already stored entry.
    /// </summary>
    public long m_tick_time;//同步时间
    public int m_type;//聊天类型（普通0，联盟1）
    /// <summary>
    /// For the player's own messages, this is the value matched against the server echo.
    /// </summary>
    public long m_time;//聊天时间
    public bool m_is_self;//是不是自己
    public int m_user_id;//发送消息玩家id;
    public string m_user_name;//姓名
    public int m_user_al_id;//玩家联盟id
    public string m_alliance_name;//联盟名字
    public string m_content;//聊天内容
    public bool m_is_wispher;//私密
    public string m_wispher_name;//私密对象
    public int m_player_icon_id;//玩家头像
    public int m_vip_level;//Vip等级
    public bool m_is_vip_active;//玩家是否拥有vip
    public bool m_is_share_report;//是否是分享战报

    public int m_kingdom_id;//玩家服务器ID
    //new hand task share assistance
    public long m_report_id;
    public int m_share_assistance_type;
    public string m_al_nick_name;
    public string m_tatget_nick_name;

    public string m_title_string;
    public int m_newhand_alliance_status;
    public bool m_is_broadcast;
    public string m_click_action_name;
    public System.Collections.Hashtable m_click_action_params;

    public string m_translate_content;
    public int m_raw_language;
    public int m_trans_language;
    public bool m_default_show;
    public string m_param;

    /// <summary>
    /// Resets only the fields listed; the translation fields and m_param keep their values, which
    /// on a fresh new Chat() are null, 0 and false.
    /// </summary>
    public void Init()
    {
        m_tick_time = 0;
        m_type = 0;
        m_time = 0;
        m_is_self = false;
        m_user_id = 0;
        m_kingdom_id = 0;
        m_user_name = string.Empty;
        m_user_al_id = 0;
        m_alliance_name = string.Empty;
        m_content = string.Empty;
        m_is_wispher = false;
        m_wispher_name = string.Empty;
        m_player_icon_id = 0;
        m_vip_level = 0;
        m_is_vip_active = false;
        m_is_share_report = false;
        m_report_id = 0;
        m_share_assistance_type = 0;
        m_al_nick_name = string.Empty;
        m_tatget_nick_name = string.Empty;
        m_title_string = string.Empty;
        m_newhand_alliance_status = 0;
        m_is_broadcast = false;
        m_click_action_name = null;
        m_click_action_params = null;
    }
}

/// <summary>
/// Chat state for one channel; the lists stay null until Clear runs. Because this is a struct,
/// ChatModel calls its methods directly on its static fields so that m_sync_time changes persist; a
/// copy would share the lists but not m_sync_time.
/// </summary>
public struct ChatDetail
{
    public List<Chat> m_chat_list;
    public List<long> m_self_time_list;
    /// <summary>
    /// Entries that Parse replaced in place since the last CleanChangeList, so the UI can redraw
    /// them.
    /// </summary>
    private List<Chat> m_change_chat_list;
    /// <summary>
    /// Highest tick time seen, sent as gtime or atime so the server returns only newer chats.
    /// </summary>
    public long m_sync_time;

    public void Clear()
    {
        this.m_chat_list = new List<Chat>();
        this.m_change_chat_list = new List<Chat>();
        this.m_self_time_list = new List<long>();
        this.m_sync_time = 0;
    }

    /// <summary>
    /// The sent chat shows at once; its m_time is recorded so Parse can drop the server's echo
    /// instead of showing the chat twice.
    /// </summary>
    public void SendSelf(Chat chat)
    {
        this.m_chat_list.Add(chat);
        this.m_self_time_list.Add(chat.m_time);
    }

    /// <summary>
    /// Returns at most the last two chats, oldest first, or an empty list when none are stored.
    /// </summary>
    public List<Chat> GetPeekChatList()
    {
        List<Chat> list = new List<Chat>();
        for (int i = this.m_chat_list.Count - 1; i >= 0; i--)
        {
            Chat item = this.m_chat_list[i];
            list.Insert(0, item);
            if (list.Count == 2)
            {
                break;
            }
        }
        return list;
    }

    /// <summary>
    /// Returns chats with tick time strictly greater than last_time, in stored order; a chat whose
    /// tick equals last_time is left out.
    /// </summary>
    public List<Chat> GetChatList(long last_time)
    {
        List<Chat> list = new List<Chat>();
        int count = this.m_chat_list.Count;
        for (int i = 0; i < count; i++)
        {
            Chat item = this.m_chat_list[i];
            if (item.m_tick_time > last_time)
            {
                list.Add(item);
            }
        }
        return list;
    }

    /// <summary>
    /// Returns the live list; CleanChangeList swaps in a new one, so a list obtained earlier keeps
    /// its old entries.
    /// </summary>
    public List<Chat> GetChangeChatList()
    {
        return this.m_change_chat_list;
    }

    public void CleanChangeList()
    {
        this.m_change_chat_list = new List<Chat>();
    }

    /// <summary>
    /// Each element of world_json is an array. Indices 0 to 17 are read (5 aside), and 18 and 19
    /// only if present. Indices 20 to 23 are read together only when there are more than 23 items,
    /// 24 is m_param, and 25 the kingdom id, which otherwise defaults to the player's own kingdom.
    /// </summary>
    public void Parse(JSONObject world_json, int category)
    {
        if (JSONObject.IsValid(world_json))
        {
            int user_id = UserData.GetUserId();

            for (int i = 0, count = world_json.list_count; i < count; i++)
            {
                Chat chat;
                chat = new Chat();
                JSONObject single_chat = world_json[i];
                if (JSONObject.IsValid(single_chat))
                {
                    chat.m_type = category;
                    chat.m_tick_time = single_chat[0].l;
                    chat.m_user_id = (int)single_chat[1].l;
                    chat.m_is_self = (chat.m_user_id == user_id);
                    chat.m_user_name = single_chat[2].str;
                    chat.m_content = single_chat[3].str;
                    chat.m_alliance_name = single_chat[4].str;
                    chat.m_user_al_id = (int)single_chat[6].l;
                    chat.m_is_wispher = (single_chat[7].l == 1);
                    chat.m_wispher_name = single_chat[8].str;
                    chat.m_vip_level = (int)single_chat[9].l;
                    chat.m_player_icon_id = (int)single_chat[10].l;
                    chat.m_is_vip_active = (single_chat[11].l == 1);
                    chat.m_is_share_report = (single_chat[12].l == 1);
                    chat.m_report_id = single_chat[13].l;
                    chat.m_share_assistance_type = (int)single_chat[14].l;
                    chat.m_al_nick_name = single_chat[15].str;
                    chat.m_tatget_nick_name = single_chat[16].str;
                    chat.m_time = single_chat[17].l;

                    chat.m_title_string = string.Empty;
                    if (single_chat.list_count > 18)
                        chat.m_title_string = single_chat[18].str;

                    chat.m_newhand_alliance_status = 0;
                    if (single_chat.list_count > 19)
                        chat.m_newhand_alliance_status = single_chat[19].n1;

                    chat.m_translate_content = string.Empty;
                    if (single_chat.list_count > 23)
                    {
                        chat.m_raw_language = (int)single_chat[20].l;
                        chat.m_trans_language = (int)single_chat[21].l;
                        chat.m_default_show = ((int)single_chat[22].l == 1);
                        chat.m_translate_content = single_chat[23].str;
                    }

                    if (single_chat.list_count > 24)
                    {
                        chat.m_param = single_chat[24].str;
                    }

                    if (single_chat.list_count > 25)
                    {
                        chat.m_kingdom_id = single_chat[25].n1;
                    }
                    else
                    {
                        chat.m_kingdom_id = PlayerModel.GetSelfPlayerDetail().m_kindom_id;
                    }

                    // Runs after m_param is set, because it reads m_param and may rewrite content,
                    // name, icon and click action.
                    CheckSystemChatBrocast(ref chat);
                }

                // Raised even for entries dropped below, so the next fetch does not ask for them
                // again.
                if (this.m_sync_time < chat.m_tick_time)
                    this.m_sync_time = chat.m_tick_time;

                if (chat.m_is_self)
                {
                    Debug.LogError("receive m_time = " + chat.m_time);
                    foreach (long time in this.m_self_time_list)
                    {
                        Debug.LogError("local m_time = " + time);
                    }
                }
                // An echo of the player's own message is matched by m_time against SendSelf's
                // record. The local copy already stored stays as it is, and one recorded time is
                // consumed, so two sends with the same m_time need two echoes.
                if (chat.m_is_self && this.m_self_time_list.Contains(chat.m_time))
                {
                    int index = this.m_self_time_list.IndexOf(chat.m_time);
                    this.m_self_time_list.RemoveAt(index);
                }
                else
                {
                    // Chats from blacklisted senders are skipped. Otherwise every stored entry
                    // with the same tick time is overwritten and recorded as changed, and only an
                    // unseen tick time is appended.
                    if (!BlackListModel.IsInBlackList(chat.m_user_id))
                    {
                        bool isFind = false;
                        int chat_count = this.m_chat_list.Count;
                        int j = chat_count - 1;
                        while (j >= 0)
                        {
                            if (this.m_chat_list[j].m_tick_time == chat.m_tick_time)
                            {
                                this.m_change_chat_list.Add(chat);
                                this.m_chat_list[j] = chat;
                                isFind = true;
                            }
                            j--;
                        }

                        if (!isFind)
                        {
                            this.m_chat_list.Add(chat);
                        }
                    }
                    // Caps the list at Const.CHAT_NUM_MAX by dropping the oldest entry; at most
                    // one chat is added per pass, so one removal is enough.
                    if (this.m_chat_list.Count > Const.CHAT_NUM_MAX)
                    {
                        this.m_chat_list.RemoveAt(0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// m_param is split on '#', with a kind id first; a first field that does not parse as an
    /// integer gives 0 and is handled like kind 0. The chat is passed by ref so the rewrites reach
    /// the caller's copy.
    /// </summary>
    void CheckSystemChatBrocast(ref Chat chat)
    {
        if (!string.IsNullOrEmpty(chat.m_param))
        {
            string[] split = chat.m_param.Split(new char[] { '#' });
            int brocast_id = 0;
            int.TryParse(split[0], out brocast_id);
            switch (brocast_id)
            {
                case 0:
                case 1:
                case 2:
                    // Kinds 0 to 2 need at least three fields: kind, player id and text parameter.
                    // The kind also selects the chat template, whose content and character give
                    // the text and icon, and a click opens player info for that player id. Without
                    // a template the chat stays unchanged.
                    if (split.Length >= 3)
                    {
                        int id = 0;
                        int.TryParse(split[1], out id);
                        string param1 = split[2];
                        DocmBaseData.Chat chat_data = default(DocmBaseData.Chat);
                        if (DocmData.TryChatById(brocast_id, ref chat_data))
                        {
                            chat.m_content = DocmData.GetEscLabel(chat_data.content, param1);
                            // A character value that does not parse sets the icon id to 0.
                            int.TryParse(chat_data.character, out chat.m_player_icon_id);
                            chat.m_user_name = DocmData.GetLabel(112);//System
                            chat.m_is_broadcast = true;
                            chat.m_click_action_name = MsgHelper.Action("PlayerInfo", "action_open");
                            Hashtable info_param = new Hashtable();
                            info_param.Add("player_id", id);
                            chat.m_click_action_params = info_param;
                        }
                    }
                    break;
                case 4:
                    // Kind 4 needs four fields: field 1 is the label id and field 3 its parameter,
                    // while field 2 is not read.
                    if (split.Length >= 4)
                    {
                        int docm_id = 0;
                        int.TryParse(split[1], out docm_id);
                        string param3 = split[3];
                        chat.m_content = DocmData.GetEscLabel(docm_id, param3);
                    }
                    break;
                case 3:
                    // Kind 3 needs five fields, holding two titles as the pairs (field 1, field 2)
                    // and (field 3, field 4). When the second field of a pair is non-empty, label
                    // 76 formats 'second&first'; otherwise the first field is used as is. Label
                    // 31061 then receives 'title2&title'.
                    if (split.Length >= 5)
                    {
                        string title_string;
                        if (!string.IsNullOrEmpty(split[2]))
                        {
                            title_string = DocmData.GetEscLabel(76, split[2] + "&" + split[1]);
                        }
                        else
                        {
                            title_string = split[1];
                        }
                        string title_string2;
                        if (!string.IsNullOrEmpty(split[4]))
                        {
                            title_string2 = DocmData.GetEscLabel(76, split[4] + "&" + split[3]);
                        }
                        else
                        {
                            title_string2 = split[3];
                        }

                        chat.m_user_name = DocmData.GetLabel(112);//System
                        chat.m_is_broadcast = true;
                        chat.m_content = DocmData.GetEscLabel(31061, title_string2 + "&" + title_string);
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// 添加需要客户端占位的系统邮件
    /// </summary>
    public void AddBroadcastChats(int category)
    {
        // Turns pending junior broadcasts into system chats appended to this channel. Each tick
        // time is one more than the last stored chat's, so three broadcasts after tick 500 get
        // 501, 502 and 503. At least one chat must already be stored while broadcasts are pending,
        // and a later server chat with the same tick time replaces such an entry in Parse.
        List<BroadcastBrief> brief_list = BroadcastModel.GetJuniorBroadcastList();


        int user_id = UserData.GetUserId();

        for (int i = 0, count = brief_list.Count; i < count; i++)
        {
            BroadcastBrief brief = brief_list[i];
            Chat single_chat;
            single_chat = new Chat();
            single_chat.Init();
            single_chat.m_type = category;
            single_chat.m_tick_time = m_chat_list[m_chat_list.Count - 1].m_tick_time + 1;
            single_chat.m_user_id = 0;
            single_chat.m_is_self = (single_chat.m_user_id == user_id);
            single_chat.m_user_name = DocmData.GetLabel(112);//System

            single_chat.m_content = BroadcastModel.GetBroadcastLabel(brief.m_type, brief.m_label_params);

            
            single_chat.m_player_icon_id = 0;
            single_chat.m_time = TimerManager.GameTime();
            single_chat.m_is_broadcast = true;
            single_chat.m_click_action_name = brief.m_action;
            single_chat.m_click_action_params = brief.m_action_params;

            m_chat_list.Add(single_chat);

            if (m_chat_list.Count > Const.CHAT_NUM_MAX)
            {
                m_chat_list.RemoveAt(0);
            }
        }

        // Emptied afterwards, so each broadcast is added only once.
        BroadcastModel.ClearJuniorBroadcastList();
    }
}
#endregion

#region 聊天功能集合
public static class ChatModel
{
    /// <summary>
    /// Struct fields whose lists stay null until clear_all_msg calls Clear, so Parse and SendSelf
    /// can only be used after Initialize.
    /// </summary>
    private static ChatDetail m_world_chat = new ChatDetail();
    private static ChatDetail m_alliance_chat = new ChatDetail();

    /// <summary>
    /// GetDefaultChat adds one to these to form an outgoing chat's tick time; clear_all_msg resets
    /// them to 0.
    /// </summary>
    private static long m_world_tick_time = 0;
    private static long m_alliance_tick_time = 0;

    private static bool m_chat_init_twice = false;

    /// <summary>
    /// Highest push_list time seen, sent as ttime; it starts at game time multiplied by one
    /// million.
    /// </summary>
    private static long m_tip_sync_time;

    /// <summary>
    /// Their setters write these to config, and clear_all_msg reloads them from there.
    /// </summary>
    private static long m_world_view_time = 0;
    private static long m_alliance_view_time = 0;

    private static int m_interval_time;
    /// <summary>
    /// Error code 0 broadcasts the transport success message, and any other code broadcasts the
    /// failure message.
    /// </summary>
    public static void TransportReceiveCallBack(NetParam param)
    {
        if (param.m_err_code == 0)
        {
            MsgManager.Broadcast(MsgHelper.Action("data", "action_transport_success"), new Hashtable());
        }
        else
        {
            MsgManager.Broadcast(MsgHelper.Action("data", "action_transport_failed"), new Hashtable());
        }
    }

    public static void SetChatStatus(bool value)
    {
        m_chat_init_twice = value;
    }

    public static bool GetChatStatus()
    {
        return m_chat_init_twice;
    }

    public static long GetWorldTickTime()
    {
        return m_world_tick_time;
    }

    public static void SetWorldTickTime(long value)
    {
        m_world_tick_time = value;
    }

    public static long GetWorldViewTime()
    {
        return m_world_view_time;
    }

    public static void SetWorldViewTime(long value)
    {
        m_world_view_time = value;
        ConfigUtil.ModifyField(ConfigType.WORLD_CHAT_VIEW_TIME, new JSONObject(value));
    }

    public static long GetAllianceTickTime()
    {
        return m_alliance_tick_time;
    }

    public static void SetAllianceTickTime(long value)
    {
        m_alliance_tick_time = value;
    }

    public static long GetAllianceViewTime()
    {
        return m_alliance_view_time;
    }

    public static void SetAllianceViewTime(long value)
    {
        m_alliance_view_time = value;
        ConfigUtil.ModifyField(ConfigType.ALLIANCE_CHAT_VIEW_TIME, new JSONObject(value));
    }

    public static int GetIntervalTime()
    {
        return m_interval_time;
    }

    public static void SetMaxIntervalTime()
    {
        m_interval_time = Const.CHAT_MAX_INTERVAL;
    }

    public static void SetMinIntervalTime()
    {
        m_interval_time = Const.CHAT_MIN_INTERVAL;
        MsgManager.Broadcast("data:svr_chat_change", new Hashtable());
    }

    /// <summary>
    /// Clears all state, then listens: leaving an alliance clears only alliance chat, while a city
    /// move closes the chat window and clears everything.
    /// </summary>
    public static void Initialize()
    {
        clear_all_msg();

        MsgManager.AddListener(MsgHelper.Action("system", "action_alliance_leave"), action_alliance_leave);
        MsgManager.AddListener(MsgHelper.Action("data", "city_moved"), action_clear_all_msg);
    }

    static void action_alliance_leave(Hashtable map)
    {
        m_alliance_chat.Clear();
        MsgManager.Broadcast(MsgHelper.Action("data", "action_alliance_leave_update"), new Hashtable());
    }

    static void action_clear_all_msg(Hashtable map)
    {
        WindowManager.RemoveWindow("Chat_uiwindow");
        clear_all_msg();
    }

    /// <summary>
    /// Resets both channels: tick times go to 0, view times are reloaded from config (and written
    /// back by their setters), and the interval is set to the maximum. Both lists are emptied and
    /// sync times set to 0, so the next fetch asks from the start.
    /// </summary>
    public static void clear_all_msg()
    {
        SetWorldTickTime(0);
        SetAllianceTickTime(0);

        SetWorldViewTime(ConfigUtil.GetLongField(ConfigType.WORLD_CHAT_VIEW_TIME));

        SetAllianceViewTime(ConfigUtil.GetLongField(ConfigType.ALLIANCE_CHAT_VIEW_TIME));

        m_tip_sync_time = TimerManager.GameTime() * 1000 * 1000;

        m_interval_time = Const.CHAT_MAX_INTERVAL;

        m_world_chat.Clear();
        m_alliance_chat.Clear();

        m_chat_init_twice = false;
    }

    /// <summary>
    /// Category 0 selects world chat and any other value alliance chat; the accessors below follow
    /// the same rule.
    /// </summary>
    public static List<Chat> GetPeekChatList(int category)
    {
        if (category == 0)
            return m_world_chat.GetPeekChatList();
        else
            return m_alliance_chat.GetPeekChatList();
    }

    public static List<Chat> GetChatList(int category, long last_time)
    {
        if (category == 0)
            return m_world_chat.GetChatList(last_time);
        else
            return m_alliance_chat.GetChatList(last_time);
    }

    public static List<Chat> GetChangeChatList(int category)
    {
        if (category == 0)
            return m_world_chat.GetChangeChatList();
        else
            return m_alliance_chat.GetChangeChatList();
    }

    public static void CleanChangeChatList(int category)
    {
        if (category == 0)
        {
            m_world_chat.CleanChangeList();
        }
        else
        {
            m_alliance_chat.CleanChangeList();
        }
    }

    /// <summary>
    /// In non-release builds, content containing [config] that splits on '=' into exactly three
    /// parts edits config instead of being sent: '[config]=name=value' sets field name to value and
    /// returns 0. Otherwise the chat is stored locally first, the UI is told with is_self true, and
    /// the send request's result is returned.
    /// </summary>
    public static int SendMessage(Chat chat)
    {
        if (!Const.IS_RELEASE && chat.m_content.Contains("[config]"))
        {
            string[] content = chat.m_content.Split('=');
            if (content.Length == 3)
            {
                ConfigUtil.ModifyField(content[1], new JSONObject(content[2]));
                return 0;
            }
        }

        if (chat.m_type == 0)
        {
            m_world_chat.SendSelf(chat);
        }
        else
        {
            m_alliance_chat.SendSelf(chat);
        }
        Hashtable map = new Hashtable();
        map.Add("is_self", true);
        MsgManager.Broadcast(MsgHelper.Action("data", "action_chat_update"), map);
        MdNetParam mdNetParam = RequestSendMessage(chat);
        return NetProtocol.AsyncRequest(mdNetParam);
    }

    /// <summary>
    /// Returns the push_list array of the svr_chat table, or null when the table is not loaded.
    /// </summary>
    public static JSONObject GetPushListJson()
    {
        JSONObject push_list = null;
        DataTable data_table = DataManager.GetTable("svr_chat");
        if (data_table != null)
        {
            JSONObject json = data_table.m_data;
            {

                //服务器告诉你有人回复你留言消息, 举例
                //{"global_list":[],"group_list":[], "svr_time":1465190353746,
                //"push_list":[[1465190353747,12,8000003,1]]}
                push_list = json["push_list"];
            }
        }
        
        return push_list;
    }

    /// <summary>
    /// Returns with no message when the table is missing. World chat is parsed before its
    /// broadcasts are appended, so they follow the newest server tick; alliance chat gets no
    /// broadcasts. The update message goes out even when both lists were empty.
    /// </summary>
    public static void UpdateChats()
    {
        DataTable data_table = DataManager.GetTable("svr_chat");
        if (data_table == null)
        {
            return;
        }

        JSONObject data_json = data_table.m_data;

        JSONObject world_json = data_json["global_list"];
        JSONObject alliance_json = data_json["group_list"];

        m_world_chat.Parse(world_json, 0);
        m_world_chat.AddBroadcastChats(0);

        m_alliance_chat.Parse(alliance_json, 1);

        JSONObject push_list = data_json["push_list"];

        if (JSONObject.IsValid(push_list))
        {
            for (int i = 0, count = push_list.list_count; i < count; i++)
            {
                long time = push_list[i][0].l;

                if (time > m_tip_sync_time)
                    m_tip_sync_time = time;
            }
        }
        MsgManager.Broadcast(MsgHelper.Action("data", "action_chat_update"), new Hashtable());
    }

    /// <summary>
    /// cmd 2 asks for chats newer than each channel's sync time and pushes newer than
    /// m_tip_sync_time.
    /// </summary>
    public static MdNetParam RequestGetMessage(bool can_abondon = true)
    {
        MdNetParam param = new MdNetParam(Const.s_chat_url, "chat", 8,
            can_abondon, false, false, false, false);
        param.AddParam("cmd", 2);
        param.AddParam("gtime", m_world_chat.m_sync_time);
        param.AddParam("atime", m_alliance_chat.m_sync_time);
        param.AddParam("ttime", m_tip_sync_time);
        param.AddParam("uin", PlayerModel.GetSelfPlayerDetail().m_user_name);
        param.AddParam("op_en_flag", Const.WITH_ENCRYPT ? 1 : 0);
        return param;
    }

    /// <summary>
    /// cmd 1 sends a chat. ctime carries m_time, which Parse reads back from index 17 of the echoed
    /// entry to recognise the player's own message, and customize_param is sent only when m_param
    /// is set.
    /// </summary>
    static MdNetParam RequestSendMessage(Chat chat)
    {
        MdNetParam param = new MdNetParam(Const.s_chat_url, "chat", 9,
            false, false, false, false, false);
        param.AddParam("cmd", 1);
        param.AddParam("type", chat.m_type);
        param.AddParam("txt", chat.m_content);
        param.AddParam("wishper", chat.m_is_wispher ? 1 : 0);
        param.AddParam("wishper_name", chat.m_wispher_name);
        param.AddParam("op_en_flag", Const.WITH_ENCRYPT ? 1 : 0);
        param.AddParam("uin", chat.m_user_name);
        param.AddParam("aln", chat.m_alliance_name);
        param.AddParam("icon", chat.m_player_icon_id);
        param.AddParam("cvip", chat.m_vip_level);
        param.AddParam("cavip", chat.m_is_vip_active ? 1 : 0);
        param.AddParam("share_report", chat.m_is_share_report ? 1 : 0);
        param.AddParam("report_id", chat.m_report_id);
        param.AddParam("share_req", chat.m_share_assistance_type);
        param.AddParam("alnick", chat.m_al_nick_name);
        param.AddParam("t_nick", chat.m_tatget_nick_name);
        param.AddParam("ctime", chat.m_time);
        Debug.LogError("ctime = " + chat.m_time);
        param.AddParam("title_id", chat.m_title_string);
        param.AddParam("new_al_status", chat.m_newhand_alliance_status);
        param.AddParam("ksid", PlayerModel.GetSelfPlayerDetail().m_kindom_id);
        if (!string.IsNullOrEmpty(chat.m_param))
        {
            param.AddParam("customize_param", chat.m_param);
        }
        return param;
    }

    /// <summary>
    /// cmd 4 carries the same chat fields except the kingdom id, plus the chat's tick time and the
    /// player's language id as the target.
    /// </summary>
    public static MdNetParam RequestTransportMessage(Chat chat)
    {
        MdNetParam param = new MdNetParam(Const.s_chat_url, "chat", 9,
            false, false, false, false, false);
        param.AddParam("cmd", 4);
        param.AddParam("txt", chat.m_content);
        param.AddParam("op_en_flag", Const.WITH_ENCRYPT ? 1 : 0);
        param.AddParam("type", chat.m_type);

        param.AddParam("wishper", chat.m_is_wispher ? 1 : 0);
        param.AddParam("wishper_name", chat.m_wispher_name);
        param.AddParam("uin", chat.m_user_name);
        param.AddParam("aln", chat.m_alliance_name);
        param.AddParam("icon", chat.m_player_icon_id);
        param.AddParam("cvip", chat.m_vip_level);
        param.AddParam("cavip", chat.m_is_vip_active ? 1 : 0);
        param.AddParam("share_report", chat.m_is_share_report ? 1 : 0);
        param.AddParam("report_id", chat.m_report_id);
        param.AddParam("share_req", chat.m_share_assistance_type);
        param.AddParam("alnick", chat.m_al_nick_name);
        param.AddParam("t_nick", chat.m_tatget_nick_name);
        param.AddParam("ctime", chat.m_time);
        param.AddParam("title_id", chat.m_title_string);
        param.AddParam("new_al_status", chat.m_newhand_alliance_status);
        if (!string.IsNullOrEmpty(chat.m_param))
        {
            param.AddParam("customize_param", chat.m_param);
        }
        param.AddParam("trans_msgtime", chat.m_tick_time);
        param.AddParam("target_lang", UserData.GetLanguageId());
        return param;
    }

    /// <summary>
    /// Builds an outgoing chat from the player's own details; its tick time is the channel's stored
    /// tick plus one, and owned titles are joined into one string.
    /// </summary>
    public static Chat GetDefaultChat(int cateory)
    {
        Chat chat;
        chat = new Chat();
        {
            chat.Init();
            chat.m_type = cateory;
            PlayerDetail detail = PlayerModel.GetSelfPlayerDetail();
            chat.m_user_name = detail.m_user_name;
            chat.m_user_id = detail.m_user_id;
            chat.m_user_al_id = detail.m_alliance_id;
            chat.m_alliance_name = detail.m_alliance_name;
            chat.m_player_icon_id = detail.m_player_icon_id;
            chat.m_vip_level = detail.m_vip_level;
            chat.m_is_vip_active = VipModel.IsVipActive(detail);
            chat.m_is_self = true;
            chat.m_is_wispher = false;
            chat.m_wispher_name = string.Empty;
            chat.m_content = string.Empty;
            chat.m_time = TimerManager.GameTime();
            chat.m_tick_time = cateory == 0 ? GetWorldTickTime() + 1 : GetAllianceTickTime() + 1;
            chat.m_is_share_report = false;
            chat.m_report_id = 0;
            chat.m_share_assistance_type = 0;
            chat.m_al_nick_name = detail.m_alliance_nick_name;
            chat.m_tatget_nick_name = string.Empty;
            List<Title> id_list = ManorModel.GetUserOwnTitle(detail.m_user_id, false);
            chat.m_title_string = IdListToString(id_list);
            chat.m_newhand_alliance_status = detail.m_newhand_alliance_status;
            chat.m_kingdom_id = detail.m_kindom_id;
        }
        return chat;
    }

    /// <summary>
    /// Joins title ids with ':' and no trailing separator: ids 3, 7, 9 give "3:7:9", and an empty
    /// list gives an empty string.
    /// </summary>
    static string IdListToString(List<Title> id_list)
    {
        string temp = string.Empty;
        for (int i = 0; i < id_list.Count; i++)
        {
            string str;
            if (i == id_list.Count - 1)
            {
                Title item = id_list[i];
                str = item.m_id.ToString();
            }
            else
            {
                str = id_list[i].m_id + ":";
            }
            string temp2 = str;
            temp += temp2;
        }
        return temp;
    }
}
#endregion
