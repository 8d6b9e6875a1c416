/*
 * Drives the manor title window and works out what it should show. action_open reads page_state
 * from the incoming hashtable and picks a title list from ManorModel: list 1 or 2, chosen by side,
 * by the viewed player's own title, or by the page itself. It adds that list and some render flags
 * to the same hashtable and passes it to RenderView. The button handlers send dub requests over
 * NetProtocol and, on success, reopen this window with page_state 0, so the list is rebuilt from
 * fresh model data. m_title_list, m_player, page_state and the callback pair persist between
 * calls, so the open action must run before any button or tab handler.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ManorTitleCtl : WindowBaseCtl
{

    /// <summary>
    /// The list currently shown. The tab handlers check the sign of its first title's first buff
    /// bonus to tell whether the wanted list is already loaded.
    /// </summary>
    private List<Title> m_title_list;
    private PlayerDetail m_player;
    private ManorTileNeedData m_map_tile_data;
    /// <summary>
    /// Message name broadcast by the close and back buttons. An empty string means no callback is
    /// sent.
    /// </summary>
    private string m_callback;
    private Hashtable m_callback_param;
    /// <summary>
    /// A value of 0 shows the honor list page, and 1 or 2 show the title page with list 1 or 2; any
    /// other value closes the window. It is kept so that action_refresh_title_page reloads the same
    /// list.
    /// </summary>
    private int page_state;

    public ManorTitleCtl()
    {
    }

    IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));

        // This is an unboxing cast, so it throws if the key is missing or does not hold an int;
        // every opener must pass page_state.
        page_state = (int)hash_param["page_state"];

        if (page_state == 0)
        {
            // When side is given, the list is chosen from it directly: side 0 gives list 1 and any
            // other value gives list 2.
            if (hash_param.ContainsKey("side"))
            {
                int side = (int)hash_param["side"];
                
                //防御
                if (side == 0)
                {
                    m_title_list = ManorModel.GetTitleList(1);
                }
                //侵略
                else
                {
                    m_title_list = ManorModel.GetTitleList(2);
                }

                if (hash_param.ContainsKey("player"))
                {
                    m_player = (PlayerDetail)hash_param["player"];
                }

                // title_type 0 makes the view set the award page heading.
                AddParam(hash_param, "title_list", m_title_list);
                AddParam(hash_param, "title_type", 0);
                // re_pos is passed through when the caller gives it and otherwise defaults to
                // true. The view reads it only when no title_index is set, and the reopen after a
                // dub passes false to keep the scroll position.
                if(hash_param.ContainsKey("re_pos")) {
                    AddParam(hash_param, "re_pos", hash_param["re_pos"]);
                }
                else {
                    AddParam(hash_param, "re_pos", true);
                }
            }
            else if (hash_param.ContainsKey("player"))
            {
                m_player = (PlayerDetail)hash_param["player"];

                if (hash_param.ContainsKey("callback"))
                {
                    m_callback = (string)hash_param["callback"];

                    if (hash_param.ContainsKey("callback_param"))
                    {
                        m_callback_param = (Hashtable)hash_param["callback_param"];
                    }
                    else
                    {
                        m_callback_param = new Hashtable();
                    }
                }
                else
                {
                    m_callback = string.Empty;
                }


                // When no side is given, the list follows the player's own title: the list whose
                // bonus sign matches that title is loaded.
                List<Title> title_list = ManorModel.GetUserOwnTitle(m_player.m_user_id);
                
                // For example, a held title with bonus 5 selects list 1, and if it sits at
                // position 3 there, title_index becomes 3. With no held title, list 1 is used and
                // no index is set.
                if(title_list.Count > 0) {
                    Title title_data = title_list[0];
                    if(title_data.m_buff_list[0].m_bonus > 0) {
                        m_title_list = ManorModel.GetTitleList(1);
                    }
                    else {
                        m_title_list = ManorModel.GetTitleList(2);
                    }
                    
                    // The loop has no break, so with duplicate ids the last match wins. If nothing
                    // matches, title_index stays unset and the view does not scroll.
                    for(int i = 0; i < m_title_list.Count; i++) {
                        Title s_title_data = m_title_list[i];
                        if(s_title_data.m_id == title_list[0].m_id) {
                            AddParam(hash_param, "title_index", i);
                        }
                    }
                }
                else {
                    m_title_list = ManorModel.GetTitleList(1);
                }
                
                AddParam(hash_param, "title_list", m_title_list);
                AddParam(hash_param, "title_type", 0);
                if(hash_param.ContainsKey("re_pos")) {
                    AddParam(hash_param, "re_pos", hash_param["re_pos"]);
                }
                else {
                    AddParam(hash_param, "re_pos", true);
                }
            }
            else
            {
                // With neither side nor player there is nothing to show, so the window broadcasts
                // its own close action.
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
            }
        }
        else if (page_state == 1)
        {
            // Pages 1 and 2 differ only in which list they load. The callback is stored so the
            // close or back button can fire it later.
            if (hash_param.ContainsKey("callback"))
            {
                m_callback = (string)hash_param["callback"];

                if (hash_param.ContainsKey("callback_param"))
                {
                    m_callback_param = (Hashtable)hash_param["callback_param"];
                }
                else
                {
                    m_callback_param = new Hashtable();
                }
            }
            else
            {
                m_callback = string.Empty;

            }

            m_title_list = ManorModel.GetTitleList(1);
            
            AddParam(hash_param, "title_list", m_title_list);
        }
        else if (page_state == 2)
        {
            if (hash_param.ContainsKey("callback"))
            {
                m_callback = (string)hash_param["callback"];

                if (hash_param.ContainsKey("callback_param"))
                {
                    m_callback_param = (Hashtable)hash_param["callback_param"];
                }
                else
                {
                    m_callback_param = new Hashtable();
                }
            }
            else
            {
                m_callback = string.Empty;

            }

            m_title_list = ManorModel.GetTitleList(2);
            
            AddParam(hash_param, "title_list", m_title_list);
        }
        else
        {
            // For an unknown page_state the window closes and stops before rendering.
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);
            yield break;
        }

        // The view switches on page_state, so it is written back into the hash before rendering.
        AddParam(hash_param, "page_state", page_state);

        RenderView(hash_param);
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));

        RenderView(hash_param);
    }


    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        // Close and back behave the same way: this window closes first, then the stored callback
        // is broadcast with its parameters.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);


        if (!string.IsNullOrEmpty(m_callback))
        {
            MsgManager.Broadcast(m_callback, m_callback_param);
        }

        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_back_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), null);


        if (!string.IsNullOrEmpty(m_callback))
        {
            MsgManager.Broadcast(m_callback, m_callback_param);
        }

        RenderView(hash_param);
        yield break;
    }

    //卸任
    public IEnumerator action_dismiss_btn(Hashtable hash_param)
    {
        // A click can come from a child of the list item. Stepping up one level reaches the
        // transform whose name holds the encoded title id, which Util.GetParamList reads back.
        Transform button = (Transform)hash_param["button"];
        if(!button.name.Contains("honor_list_item")) {
            button = button.parent;
        }
        List<string> param_list = Util.GetParamList(button.name);
        
        if(param_list.Count > 0) {
            int title_id = int.Parse(param_list[0]);
            Title title = ManorModel.GetTitle(title_id);
                        
            // Sends the request for the title's current holder and waits for it. Any non-zero
            // error code stops here without refreshing.
            MdNetParam mdnp = ManorModel.RequestDub(title.m_occupy_player_id, title.m_id);

            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

            int err_code = NetProtocol.GetErrCode(mdnp);
            if (0 != err_code)
            {
                yield break;
            }

            //重新打开此界面
            Hashtable param = new Hashtable();
            // The window reopens on the side the title belongs to: a positive first buff bonus
            // gives side 0 (list 1), otherwise side 1 (list 2). re_pos false keeps the scroll
            // position.
            if(title.m_buff_list[0].m_bonus > 0) {
                param.Add("side", 0);
            }
            else {
                param.Add("side", 1);
            }
            
            param.Add("re_pos", false);
            param.Add("page_state", 0);
            
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), param);

            RenderView(hash_param);
        
        }        
    }
    

    //任命
    public IEnumerator action_entitle_btn(Hashtable hash_param)
    {
        // A player may hold one title at a time, so if m_player already has one, an error window
        // is shown and no request is sent.
        if(HasTitle()) {
            string content = DocmData.GetErrorDesc(10175);
            SetErrorWindow(content);
        }
        else {
            Transform button = (Transform)hash_param["button"];
            if(!button.name.Contains("honor_list_item")) {
                button = button.parent;
            }
            List<string> param_list = Util.GetParamList(button.name);
            int title_id = int.Parse(param_list[0]);
            Title title = ManorModel.GetTitle(title_id);
            
            // Uses m_player, so a player must have been supplied when the window was opened.
            MdNetParam mdnp = ManorModel.RequestDismissDub(m_player.m_user_id, title_id);
        
            yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

            int err_code = NetProtocol.GetErrCode(mdnp);
            if (0 != err_code)
            {
                yield break;
            }

            //重新打开此界面
            Hashtable param = new Hashtable();
            if(title.m_buff_list[0].m_bonus > 0) {
                param.Add("side", 0);
            }
            else {
                param.Add("side", 1);
            }
            
            param.Add("re_pos", false);
            param.Add("page_state", 0);
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_open"), param);

            RenderView(hash_param);
        
        }        
    }
    
    
    
    //查看名字
    public IEnumerator action__d_honor_brief_list_item(Hashtable hash_param)
    {
        Transform button = (Transform)hash_param["button"];
        // The brief item's name holds the title id. Only occupied titles open the holder's
        // PlayerInfo window, passing action_refresh_title_page as its callback so this page
        // reloads afterwards.
        List<string> param_list = Util.GetParamList(button.name);
        if (param_list.Count > 0)
        {
            int title_id = int.Parse(param_list[0]);
            Title title = ManorModel.GetTitle(title_id);
            
            if (title.m_has_occupy)
            {
                Hashtable param = new Hashtable();
                param.Add("status", 0);
                param.Add("player_id", title.m_occupy_player_id);
                param.Add("callback", MsgHelper.Action(m_cur_plugin, "action_refresh_title_page"));
                MsgManager.Broadcast(MsgHelper.Action("PlayerInfo", "action_open"), param);
            }    
        }

        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_refresh_title_page(Hashtable hash_param) 
    {
        // Reloads the list only for pages 1 and 2; on page 0, m_title_list is left unchanged. The
        // view also calls this when a term's countdown runs out.
        if (page_state == 1)
        {
            m_title_list = ManorModel.GetTitleList(1);
            AddParam(hash_param, "title_list", m_title_list);
        }
        else if (page_state == 2)
        {
            m_title_list = ManorModel.GetTitleList(2);
            AddParam(hash_param, "title_list", m_title_list);
        }
        
        AddParam(hash_param, "page_state", page_state);

        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_loyola_tab_btn(Hashtable hash_param)
    {
        // If the loaded list already starts with a title whose bonus is positive, the click is
        // ignored. An empty list always reloads, and a bonus of 0 matches neither tab, so both
        // tabs would reload.
        if(m_title_list.Count > 0) {
            if(m_title_list[0].m_buff_list[0].m_bonus > 0) {
                yield break;
            }
        }

        m_title_list = ManorModel.GetTitleList(1);
        AddParam(hash_param, "title_list", m_title_list);

        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_traitor_tab_btn(Hashtable hash_param)
    {
        // This mirrors the loyalty tab: the click is ignored only when the first title's bonus is
        // negative.
        if(m_title_list.Count > 0) {
            if(m_title_list[0].m_buff_list[0].m_bonus < 0) {
                yield break;
            }
        }

        m_title_list = ManorModel.GetTitleList(2);
        AddParam(hash_param, "title_list", m_title_list);

        RenderView(hash_param);
        yield break;
    }
    
    
    /// <summary>
    /// Opens the shared Error window with the given text; status defaults to 0.
    /// </summary>
    private void SetErrorWindow(string content, int status = 0)
    {
        Hashtable param = new Hashtable();
        param.Add("status", status);
        param.Add("content", content);
        MsgManager.Broadcast(MsgHelper.Action("Error", "action_open"), param);
    }  

    /**
    *判断目前玩家是否已经拥有一个头衔
    */
    private bool HasTitle() {
        // Scans list 0 for a title whose holder id is positive and equals m_player's id. An id of
        // 0 or less never matches, so an unoccupied title never counts.
        List<Title> title_list = ManorModel.GetTitleList(0);
      
        bool has_own_title = false;
        foreach (Title title_info in title_list)
        {
            if (title_info.m_occupy_player_id > 0 && title_info.m_occupy_player_id == m_player.m_user_id)
            {
                has_own_title = true;
                break;
            }
        }
        return has_own_title;
    }
}
