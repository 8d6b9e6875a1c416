/*
 * Controls the chat window and switches between the world channel (category 0) and the alliance
 * channel (category 1). Each action_* coroutine handles a UI or data event, changes ChatModel
 * state, writes results into the shared map with AddParam and passes it to RenderView. Two pairs
 * of timestamps live in ChatModel. View times record how far the player has read. Tick times
 * record how far the periodic update has fetched. Sending text strips a leading "/name " whisper
 * prefix, blocks players who still have the default name prefix, and can report an alliance
 * dialogue quest as done. On close, the controller moves the model back to its max interval and
 * broadcasts the alliance tick time and the current channel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class ChatCtl : WindowBaseCtl
{
    /// <summary>
    /// Stays set after the window closes; if the open map has no "status", the last channel is used
    /// again (0 at first).
    /// </summary>
    private int m_category;
    /// <summary>
    /// Matches text that starts with one slash, a name and one space. "/Bob hi there" counts as a
    /// whisper to "Bob" with the body "hi there".
    /// </summary>
    private Regex m_wispher_regex = new Regex(@"^[/]{1}[A-Za-z0-9-_]+[ ]{1}");

    private string m_wispher_name = String.Empty;
    private string m_wispher_al_nick_name = String.Empty;

    public ChatCtl()
    {
    }

    public override IEnumerator action_init(Hashtable map)
    {       
        yield return StartCoroutine(base.action_init(map));

        // Routes data-layer events to this controller's actions; chat updates go to
        // action_interval_update.
        MsgManager.AddListener(MsgHelper.Action("data", "action_alliance_leave_update"), MsgHelper.Action("Chat", "action_alliance_leave_update"), true);
        MsgManager.AddListener(MsgHelper.Action("data", "action_chat_update"), MsgHelper.Action("Chat", "action_interval_update"), false);
        MsgManager.AddListener(MsgHelper.Action("data", "action_transport_failed"), MsgHelper.Action("Chat", "action_transport_failed"), false);
        MsgManager.AddListener(MsgHelper.Action("data", "action_transport_success"), MsgHelper.Action("Chat", "action_transport_success"), false);
    }

    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));

        if (map.ContainsKey("status"))
        {
            m_category = (int)map["status"];
        }

        // Runs before the change list is read, so the view time already counts the messages
        // present at open.
        UpdateChatViewTime();

        ChatModel.SetMinIntervalTime();

        ClearParam(map);
     
        List<Chat> change_list = ChatModel.GetChangeChatList(m_category);
        AddParam(map, "change_list", change_list);
            
        AddParam(map, "category", m_category);

        // The pending changes are cleared only after the map holds them, so each change is handed
        // to the view once.
        ChatModel.CleanChangeChatList(m_category);

        RenderView(map);
    }
        
    private void UpdateChatViewTime()
    {
        //Category 0 means world channel, Category 1 is alliance channel
        if (m_category == 0)
        {
            List<Chat> chat_list = ChatModel.GetChatList(m_category, ChatModel.GetWorldViewTime());
            if (chat_list.Count > 0)
            {
                // Advances the read marker to the newest tick in the list; if the list is empty,
                // the marker stays as it was.
                ChatModel.SetWorldViewTime(GetLatestTickTime(chat_list));
            }
        }
        else
        {
            List<Chat> chat_list = ChatModel.GetChatList(m_category, ChatModel.GetAllianceViewTime());
            if (chat_list.Count > 0)
            {
                ChatModel.SetAllianceViewTime(GetLatestTickTime(chat_list));
            }
        }
    }

    private IEnumerator action_alliance_leave_update(Hashtable map)
    {
        // Both alliance timestamps go back to zero after leaving the alliance, and then the view
        // is rendered.
        ChatModel.SetAllianceTickTime(0);
        ChatModel.SetAllianceViewTime(0);
        RenderView(map);
        yield break;
    }

    private IEnumerator action_transport_success(Hashtable map)
    {
        ClearParam(map);
        List<Chat> change_list = ChatModel.GetChangeChatList(m_category);
        ChatModel.CleanChangeChatList(m_category);
        // Passed to the view as "chat_list" here, but as "change_list" when the window opens or
        // the tab changes.
        AddParam(map, "chat_list", change_list);
        RenderView(map);
        yield break;
    }

    /// <summary>
    /// The world and alliance tab handlers differ only in the category they set; both read and then
    /// clear that channel's pending changes.
    /// </summary>
    private IEnumerator action_world_tab_btn(Hashtable map)
    {
        m_category = 0;
        UpdateChatViewTime();
        ClearParam(map);

        List<Chat> change_list = ChatModel.GetChangeChatList(m_category);      
        AddParam(map, "change_list", change_list);

        ChatModel.CleanChangeChatList(m_category);   
    
        AddParam(map, "category", m_category);
    
        RenderView(map);     
        yield break;
    }

    private IEnumerator action_alliance_tab_btn(Hashtable map)
    {
        m_category = 1;
        UpdateChatViewTime();
        ClearParam(map);

        List<Chat> change_list = ChatModel.GetChangeChatList(m_category);       
        AddParam(map, "change_list", change_list);

        ChatModel.CleanChangeChatList(m_category);
           
        AddParam(map, "category", m_category);

        RenderView(map);       
        yield break;
    }

    private IEnumerator action_transport_failed(Hashtable map)
    {
        RenderView(map);
        yield break;
    }

    private IEnumerator action_world_send_btn(Hashtable map)
    {
        ClearParam(map);
           
        // Players whose name still starts with the default prefix can't send and are shown a
        // prompt that leads to name editing.
        if(CheckName())
        {
            SetErrorWindow();
            yield break;
        }
    
        string text = (string)map["world_insert_label"];
        text = Regex.Replace(text, @"\p{Cs}", String.Empty); //去除emoji
        string wispher_name = String.Empty;
        bool is_whisper = m_wispher_regex.IsMatch(text);
        if (is_whisper)
        {
            int blank_idx = text.IndexOf(' ');
            // The regex requires a space after a non-empty name, so blank_idx is at least 2; "/Bob
            // hi" gives blank_idx 4, the name "Bob" and the body "hi".
            wispher_name = text.Substring(1, blank_idx - 1);
            text = text.Substring(blank_idx + 1);
        }
    
        // Checked after the prefix is stripped, so "/Bob " alone counts as empty and nothing is
        // sent.
        if (String.IsNullOrEmpty(text.Trim()))
        {
            AddParam(map, "empty_text", true);
            yield break;
        }
        
        Chat chat = ChatModel.GetDefaultChat(m_category);
        chat.m_is_wispher = is_whisper;
        chat.m_wispher_name = wispher_name;
        chat.m_content = text;
        AddParam(map, "empty_text", false);
        AddParam(map, "is_wispher", is_whisper);
        AddParam(map, "wispher_name", wispher_name);
 
        ChatModel.SendMessage(chat);
  
        // From the world send button, the quest check runs only while the alliance channel is
        // selected.
        if (m_category == 1)
        {
            List<Condition> conditions = new List<Condition>();
            bool has_task = TaskModel.HasTaskByTye((int)TaskType.TASK_DIALOGUE_WITH_ALLIANCE, ref conditions);
            if (has_task)
            {
                // A finish request is sent once for each matching condition that the task query
                // returns.
                for (int i = 0, imax = conditions.Count; i < imax; ++i)
                {
                    if (conditions[i].m_id == (int) TaskType.TASK_DIALOGUE_WITH_ALLIANCE)
                    {
                        MdNetParam md_param = QuestGuideModel.RequestQuestFinish(153, -1, -1);
                        if (md_param != null)
                        {
                            StartCoroutine(NetProtocol.SyncRequest(md_param));
                        }
                    }
                }
            }
        }

        RenderView(map);     
        yield break;
    }

    private IEnumerator action_alliance_send_btn(Hashtable map)
    {
        ClearParam(map);
           
        if(CheckName())
        {
            SetErrorWindow();
            yield break;
        }
    
        // Same flow as the world send, except that the quest check always runs.
        string text = (string)map["alliance_insert_label"];
        string wispher_name = String.Empty;
        bool is_whisper = m_wispher_regex.IsMatch(text);
        if (is_whisper)
        {
            int blank_idx = text.IndexOf(' ');
            wispher_name = text.Substring(1, blank_idx - 1);
            text = text.Substring(blank_idx + 1);
        }
    
        if (String.IsNullOrEmpty(text.Trim()))
        {
            AddParam(map, "empty_text", true);
            yield break;
        }
               
        Chat chat = ChatModel.GetDefaultChat(m_category);
        chat.m_is_wispher = is_whisper;
        chat.m_wispher_name = wispher_name;
        chat.m_content = text;
        AddParam(map, "empty_text", false);
        AddParam(map, "is_wispher", is_whisper);
        AddParam(map, "wispher_name", wispher_name);
          
        ChatModel.SendMessage(chat);

        List<Condition> conditions = new List<Condition>();
        bool has_task = TaskModel.HasTaskByTye((int)TaskType.TASK_DIALOGUE_WITH_ALLIANCE, ref conditions);
        if (has_task)
        {
            for (int i = 0, imax = conditions.Count; i < imax; ++i)
            {
                if (conditions[i].m_id == (int)TaskType.TASK_DIALOGUE_WITH_ALLIANCE)
                {
                    MdNetParam md_param = QuestGuideModel.RequestQuestFinish(153, -1, -1);
                    if (md_param != null)
                    {
                        StartCoroutine(NetProtocol.SyncRequest(md_param));
                    }
                }
            }
        }
      
        RenderView(map);     
        yield break;
    }

    /// <summary>
    /// Joins ids with colons: [3, 7, 9] gives "3:7:9", and an empty list gives "".
    /// </summary>
    private string IdListToString(List<int> id_list)
    {
        string ret = String.Empty;
        for (int i = 0; i < id_list.Count; ++i)
        {
            string str = (i == id_list.Count-1 ? id_list[i].ToString() : id_list[i] + ":");
            ret += str;
        }
        return  ret;
    }

    /// <summary>
    /// Called on each chat data update; it fetches the current channel's list from the tick time
    /// and moves both the tick and view times forward.
    /// </summary>
    private IEnumerator action_interval_update(Hashtable map)
    {
        bool is_self = false;
        if (map.Contains("is_self"))
        {
            is_self = (bool)map["is_self"];
        }
        
        ClearParam(map);
        if (m_category == 0)
        {
            
            List<Chat> chat_list = ChatModel.GetChatList(m_category, ChatModel.GetWorldTickTime());
            if (chat_list.Count > 0)
            {
                ChatModel.SetWorldTickTime(GetLatestTickTime(chat_list));
                ChatModel.SetWorldViewTime(GetLatestTickTime(chat_list));
            }
            AddParam(map, "chat_list", chat_list);
        }
        else
        {
           
            List<Chat> chat_list = ChatModel.GetChatList(m_category, ChatModel.GetAllianceTickTime());
            if (chat_list.Count > 0)
            {
                ChatModel.SetAllianceTickTime(GetLatestTickTime(chat_list));
                ChatModel.SetAllianceViewTime(GetLatestTickTime(chat_list));
            }
            AddParam(map, "chat_list", chat_list);
        }

        // is_self is read before ClearParam and then added back, so it reaches the view.
        AddParam(map, "is_self", is_self);
        AddParam(map, "category", m_category);
        
        RenderView(map);
        yield break;
    }

    /// <summary>
    /// Returns the largest m_tick_time, or 0 for an empty list; callers here use it only when the
    /// list is not empty.
    /// </summary>
    private long GetLatestTickTime(List<Chat> chat_list)
    {
        long ret = 0;
        foreach (Chat chat in chat_list)
        {
            if (ret < chat.m_tick_time)
            {
                ret = chat.m_tick_time;
            }
        }
        return ret;
    }


    private IEnumerator action__d__d__d__d__d__d_world_chat_message_item(Hashtable map)
    {
        yield break;
    }

    private IEnumerator action__d__d__d__d__d__d__d_report_chat_message_item(Hashtable map)
    {
        // These item handlers pass the pressed transform on to the view without change.
        Transform tran = (Transform)map["button"];
        
        AddParam(map, "button", tran);
        RenderView(map);
        yield break;
    }

    private IEnumerator action__d__d__d_share_chat_message_item(Hashtable map)
    {
        Transform tran = (Transform) map["button"];
        
        AddParam(map, "button", tran);
        RenderView(map);
        yield break;
    }

    private IEnumerator action_player_icon(Hashtable map)
    {
        Transform tran = (Transform) map["button"];
        
        AddParam(map, "button", tran);
        RenderView(map);
        yield break;
    }
  
    private IEnumerator action_world_wispher_button(Hashtable map)
    {
        ClearParam(map);
        // Both whisper buttons pass the stored whisper name to the view to fill in.
        AddParam(map, "wispher_name", m_wispher_name);
        RenderView(map);
        yield break;
    }
   
    private IEnumerator action__d__d__d__d__d__d_alliance_chat_message_item(Hashtable map)
    {
        Transform tran = (Transform) map["button"];

        AddParam(map, "button", tran);
        RenderView(map);
        yield break;
    }
    
  
    private IEnumerator action_alliance_wispher_button(Hashtable map)
    {
        ClearParam(map);
        AddParam(map, "wispher_name", m_wispher_name);
        RenderView(map);
        yield break;
    }

    private IEnumerator action_join_alliance_btn(Hashtable map)
    {
        MsgManager.Broadcast((MsgHelper.Action("Alliance", "action_open")), null);
        // Opens the alliance window first, then closes this plugin.
        MsgManager.Broadcast((MsgHelper.Action(m_cur_plugin, "action_close")), null);
        yield break;
    }

    private IEnumerator action_back_btn(Hashtable map)
    {
        MsgManager.Broadcast((MsgHelper.Action(m_cur_plugin, "action_close")), null);
        yield break;
    }
    
    private IEnumerator action_new_msg_btn(Hashtable map)
    {
        AddParam(map, "category", m_category);
        RenderView(map);
        yield break;
    }
    
    private IEnumerator action_unread_msg_btn(Hashtable map)
    {
        AddParam(map, "category", m_category);
        RenderView(map);
        yield break;
    }
    
    private IEnumerator action_unread_msg_close_btn(Hashtable map)
    {
        RenderView(map);
        yield break;
    }
    
    private IEnumerator action_clear_msg(Hashtable map)
    {
        ChatModel.clear_all_msg();
        RenderView(map);
        yield break;
    }

    public override IEnumerator action_close(Hashtable map)
    {
        // Restores the max interval set on close, matching SetMinIntervalTime on open, then
        // broadcasts the alliance tick time so the data layer can continue from it.
        ChatModel.SetMaxIntervalTime();
        Hashtable param = new Hashtable();
        param.Add("alliance_time", ChatModel.GetAllianceTickTime());
        MsgManager.Broadcast("data:action_chat_time_update", param);

        Hashtable set_param = new Hashtable();
        set_param.Add("chat_type", m_category);
        // The main screen is told which channel was last selected.
        MsgManager.Broadcast("Main:action_set_chat_channel", set_param);

        RenderView(map);     
        yield break;
    }
    
    private bool CheckName()
    {
        bool check_flag = false;
        PlayerDetail player_detail = PlayerModel.GetSelfPlayerDetail();
        string default_name_prefix = GameData.GetUserDefaultNamePrefix();
        
        // An empty or null default prefix never blocks the player.
        if (!String.IsNullOrEmpty(default_name_prefix)
            && player_detail.m_user_name.StartsWith(default_name_prefix))
        {
            check_flag = true;
        }
        return check_flag;
    }

    private void SetErrorWindow()
    {
        Hashtable hash_prompt = new Hashtable();
        hash_prompt.Add("button_num", 1);
        hash_prompt.Add("title", DocmData.GetLabel(47235));
        hash_prompt.Add("content", DocmData.GetLabel(47236));
        hash_prompt.Add("center_btn_lb", DocmData.GetLabel(16));
        hash_prompt.Add("ok_callback", MsgHelper.Action("EditName", "action_open"));
        Hashtable param = new Hashtable();
        // The status is passed on as callback data to the name edit window when the prompt is
        // confirmed.
        param.Add("status", (int)ChatWindStatus.WORLD);

        hash_prompt.Add("call_back_param", param);
        MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"), hash_prompt);
    }

    //翻译按钮
    private IEnumerator action_translate_btn(Hashtable map)
    {
        Transform tran = (Transform)map["button"];
        // The message row's name, three levels above the button, holds its parameters; report rows
        // keep the tick time at position 6 and other rows at position 4.
        string strParentName = tran.parent.parent.parent.name;
        List<string> param_list = Util.GetParamList(strParentName);
        Transform button = (Transform)map["button"];
        AddParam(map, "button", button);

        long tick_time = 0;
        // Rows with four or fewer parameters are ignored and nothing is rendered; if parsing
        // fails, tick_time stays 0.
        if (param_list.Count > 4)
        {
            if (strParentName.IndexOf("report") >= 0)
            {
                long.TryParse(param_list[6], out tick_time);
            }
            else
            {
                long.TryParse(param_list[4], out tick_time);
            }
            Hashtable hash_table = new Hashtable();
            AddParam(map, "tick_time", tick_time);
            AddParam(map, "category", m_category);
            RenderView(map);
        }

        yield break;
    }
}
