/*
 * Controls the bookmark window: it loads bookmarks per category from BookmarkModel, tracks edit
 * mode and the current selection, and sends delete, rename and go-to requests. Opening renders the
 * view, and the view's view_open broadcasts back to one of the four tab actions here. That tab
 * action loads the list, clears the selection when reset is true, and renders again with the list
 * and the selection. The selection is held in two parallel lists of positions and server ids. Row
 * names encode sid, pos and an editable flag, and the button handlers parse these back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BookmarkCtl : WindowBaseCtl
{
    /// <summary>
    /// The last category loaded. It is sent as status in the reopen and callback tables.
    /// </summary>
    BOOKMARK_TYPE m_cur_btn_type;
    private bool m_is_editing;
    List<BookmarkBrief> m_bookmark_list = new List<BookmarkBrief>();
    /// <summary>
    /// Parallel to m_select_sid_list: index i of both lists is one selected bookmark, so every add
    /// and removal must touch both lists at the same index.
    /// </summary>
    List<int> m_select_pos_list = new List<int>();
    List<int> m_select_sid_list = new List<int>();
    Coord m_coord = new Coord();

    public override IEnumerator action_init(Hashtable map)
    {
        yield return StartCoroutine(base.action_init(map));

        // Links the user/bookmark_rename broadcast to action_refresh_bookmark, so a rename redraws
        // this window in edit mode.
        MsgManager.AddListener(MsgHelper.Action("user", "bookmark_rename"), MsgHelper.Action("Bookmark", "action_refresh_bookmark"), false);
    }

    public override IEnumerator action_open(Hashtable map)
    {
        yield return StartCoroutine(base.action_open(map));
        if (gameObject.activeSelf == false)
        {
            gameObject.SetActive(true);
        }
        // By default reset and re_pos are true and edit mode is off, and any key present in the
        // map overrides its default. Example: the rename callback passes reset false and
        // is_editing true, so the selection survives and the window reopens in edit mode.
        bool reset = true;
        bool re_pos = true;
        m_is_editing = false;
        if (map.ContainsKey("reset") == true)
        {
            reset = (bool)map["reset"];
        }
        if (map.ContainsKey("is_editing") == true)
        {
            m_is_editing = (bool)map["is_editing"];
        }
        if (map.ContainsKey("re_pos") == true)
        {
            re_pos = (bool)map["re_pos"];
        }

        // ClearParam followed by these adds leaves exactly three keys. BookmarkView.view_open
        // casts all three without checking, so none of them may be dropped.
        ClearParam(map);
        AddParam(map, "reset", reset);
        AddParam(map, "re_pos", re_pos);
        AddParam(map, "is_editing", m_is_editing);
        RenderView(map);
        yield break;
    }

    public override IEnumerator action_close(Hashtable map)
    {
        ClearParam(map);
        RenderView(map);

        yield break;
    }
    //返回按钮
    public IEnumerator action_back_btn(Hashtable map)
    {
        ClearParam(map);
        MsgManager.Broadcast(MsgHelper.Action("Bookmark", "action_close"));
        yield break;
    }

    //全部
    public IEnumerator action_all_tab_btn(Hashtable map)
    {
        // Loads this category's list from the model. The friend, favourite and enemy handlers
        // below repeat the same steps with their own BOOKMARK_TYPE.
        m_cur_btn_type = BOOKMARK_TYPE.ALL;
        m_bookmark_list = BookmarkModel.GetBookmarkList((int)m_cur_btn_type);

        bool reset = true;
        bool re_pos = true;
        if (map.ContainsKey("re_pos") == true)
        {
            re_pos = (bool)map["re_pos"];
        }
        if (map.ContainsKey("reset") == true)
        {
            reset = (bool)map["reset"];
        }
        // A new, empty selection is started only when reset is true. Reopening with reset false,
        // as after a rename, keeps the bookmarks already chosen.
        if (reset == true)
        {
            m_select_pos_list = new List<int>();
            m_select_sid_list = new List<int>();
        }
        // The view reads all four keys by cast, so every tab handler must add every one of them.
        ClearParam(map);
        AddParam(map, "re_pos", re_pos);
        AddParam(map, "bookmark_list", m_bookmark_list);
        AddParam(map, "select_pos_list", m_select_pos_list);
        AddParam(map, "select_sid_list", m_select_sid_list);
        RenderView(map);
        yield break;
    }

    //好友
    public IEnumerator action_friend_tab_btn(Hashtable map)
    {
        // Same flow as the All tab, using FRIEND.
        m_cur_btn_type = BOOKMARK_TYPE.FRIEND;
        m_bookmark_list = BookmarkModel.GetBookmarkList((int)m_cur_btn_type);
        bool reset = true;
        bool re_pos = true;
        if (map.ContainsKey("re_pos") == true)
        {
            re_pos = (bool)map["re_pos"];
        }
        if (map.ContainsKey("reset") == true)
        {
            reset = (bool)map["reset"];
        }
        if (reset == true)
        {
            m_select_pos_list = new List<int>();
            m_select_sid_list = new List<int>();
        }
        ClearParam(map);
        AddParam(map, "re_pos", re_pos);
        AddParam(map, "bookmark_list", m_bookmark_list);
        AddParam(map, "select_pos_list", m_select_pos_list);
        AddParam(map, "select_sid_list", m_select_sid_list);
        RenderView(map);
        yield break;
    }

    //盟友
    public IEnumerator action_favourite_tab_btn(Hashtable map)
    {
        m_cur_btn_type = BOOKMARK_TYPE.FAVORITE;
        m_bookmark_list = BookmarkModel.GetBookmarkList((int)m_cur_btn_type);
        bool reset = true;
        bool re_pos = true;
        if (map.ContainsKey("re_pos") == true)
        {
            re_pos = (bool)map["re_pos"];
        }
        if (map.ContainsKey("reset") == true)
        {
            reset = (bool)map["reset"];
        }
        if (reset == true)
        {
            m_select_pos_list = new List<int>();
            m_select_sid_list = new List<int>();
        }
        ClearParam(map);
        AddParam(map, "re_pos", re_pos);
        AddParam(map, "bookmark_list", m_bookmark_list);
        AddParam(map, "select_pos_list", m_select_pos_list);
        AddParam(map, "select_sid_list", m_select_sid_list);
        RenderView(map);
        yield break;
    }

    //敌人
    public IEnumerator action_enemy_tab_btn(Hashtable map)
    {
        m_cur_btn_type = BOOKMARK_TYPE.ENEMY;
        m_bookmark_list = BookmarkModel.GetBookmarkList((int)m_cur_btn_type);
        bool reset = true;
        bool re_pos = true;
        if (map.ContainsKey("re_pos") == true)
        {
            re_pos = (bool)map["re_pos"];
        }
        if (map.ContainsKey("reset") == true)
        {
            reset = (bool)map["reset"];
        }
        if (reset == true)
        {
            m_select_pos_list = new List<int>();
            m_select_sid_list = new List<int>();
        }
        ClearParam(map);
        AddParam(map, "re_pos", re_pos);
        AddParam(map, "bookmark_list", m_bookmark_list);
        AddParam(map, "select_pos_list", m_select_pos_list);
        AddParam(map, "select_sid_list", m_select_sid_list);
        RenderView(map);
        yield break;
    }

    //编辑书签
    public IEnumerator action_item_edit_btn(Hashtable map)
    {
        Transform button = (Transform)map["button"];
        // The item root sits six levels above the edit button. Its name holds sid at index 0 and
        // pos at index 1, so changing how deeply the row prefab nests this button breaks the
        // lookup.
        Transform m_item_root = button.parent.parent.parent.parent.parent.parent;
        List<string> param = Util.GetParamList(m_item_root.name);
        int sid = int.Parse(param[0]);
        int pos = int.Parse(param[1]);
        BookmarkBrief bookmark = BookmarkModel.GetBookmark(sid, pos);

        // The rename window gets a callback to Bookmark action_open with reset false and
        // is_editing true. Finishing the rename therefore returns here in edit mode with the
        // selection kept.
        Hashtable has_param = new Hashtable();
        Hashtable callback_param = new Hashtable();
        callback_param.Add("status", m_cur_btn_type);
        callback_param.Add("reset", false);
        callback_param.Add("is_editing", true);
        callback_param.Add("re_pos", false);
        has_param.Add("bookmark", bookmark);
        has_param.Add("callback", MsgHelper.Action("Bookmark", "action_open"));
        has_param.Add("callback_param", callback_param);
        MsgManager.Broadcast(MsgHelper.Action("BookmarkRename", "action_open"), has_param);

        yield break;
    }

    IEnumerator action_refresh_bookmark(Hashtable param)
    {
        // Uses the same reopen table as the rename callback: stay in edit mode, keep the
        // selection, and pass re_pos false.
        Hashtable callback_param = new Hashtable();
        callback_param.Add("status", m_cur_btn_type);
        callback_param.Add("reset", false);
        callback_param.Add("is_editing", true);
        callback_param.Add("re_pos", false);
        MsgManager.Broadcast(MsgHelper.Action("Bookmark", "action_open"), callback_param);
        yield break;
    }

    //前往书签位置
    public IEnumerator action_item_goto_btn(Hashtable map)
    {
        Transform button = (Transform)map["button"];
        // The go button sits four levels below the item root, unlike the edit button's six. k
        // receives the sid at index 0, and CityModel.IdToCoord turns pos into map coordinates.
        Transform m_item_root = button.parent.parent.parent.parent;
        List<string> param = Util.GetParamList(m_item_root.name);
        int k = int.Parse(param[0]);
        int pos = int.Parse(param[1]);
        Coord coord = CityModel.IdToCoord(pos);

        //当在自己的主城里不能直接跳转到己方主城，返回世界地图
        if(MdUtil.SwitchToWorldMap(k, coord.m_x, coord.m_y, true, false))
        {
            // The window closes only when the map switch returns true.
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"));
        }

        yield break;
    }

    //删除
    public IEnumerator action_footer_delete_btn(Hashtable map)
    {
        // No request is sent while the selection is empty, but the window is still reopened below.
        if (m_select_pos_list.Count > 0 && m_select_sid_list.Count > 0)
        {
            MdNetParam net_param = BookmarkModel.RequestDelete(m_select_pos_list, m_select_sid_list);
            yield return StartCoroutine(NetProtocol.SyncRequest(net_param));

            //检测错误
            int err_code = NetProtocol.GetErrCode(net_param, true);
            // An error code stops here, so the selection and edit mode stay as they were.
            if (err_code != (int)NetErrorTable.NO_ERROR)
            {
                yield break;
            }
        }
        // This table leaves out reset and is_editing, so action_open falls back to reset true and
        // edit mode off. After a delete the selection is therefore cleared and the normal footer
        // shows, with re_pos false.
        Hashtable has_param = new Hashtable();
        has_param.Add("status", m_cur_btn_type);
        has_param.Add("re_pos", false);
        MsgManager.Broadcast(MsgHelper.Action("Bookmark", "action_open"), has_param);
        yield break;
    }

    //完成
    public IEnumerator action_footer_done_btn(Hashtable map)
    {
        // Leaves edit mode without clearing the selection lists. Only is_editing and re_pos are
        // sent to the view.
        m_is_editing = false;
        ClearParam(map);
        AddParam(map, "re_pos", false);
        AddParam(map, "is_editing", m_is_editing);
        RenderView(map);
        yield break;
    }

    //编辑
    public IEnumerator action_footer_edit_btn(Hashtable map)
    {
        m_is_editing = true;
        // Entering edit mode always starts an empty selection, and the view is handed the new
        // lists.
        m_select_pos_list = new List<int>();
        m_select_sid_list = new List<int>();
        ClearParam(map);
        AddParam(map, "re_pos", false);
        AddParam(map, "is_editing", m_is_editing);
        AddParam(map, "select_pos_list", m_select_pos_list);
        AddParam(map, "select_sid_list", m_select_sid_list);
        RenderView(map);
        yield break;
    }

    //编辑书签有关
    public IEnumerator action__d__d__d_bookmark_item(Hashtable map)
    {
        // Taps on a row are ignored outside edit mode.
        if (m_is_editing == false)
        {
            yield break;
        }
        Transform cur_transform = (Transform)map["button"];
        // The row name layout comes from CreateBookmarkList: index 0 is sid, index 1 is pos, index
        // 2 is the BOOKMARK_EDIT flag.
        List<string> param = Util.GetParamList(cur_transform.name);
        int sid = int.Parse(param[0]);
        int pos = int.Parse(param[1]);
        int editable = int.Parse(param[2]);

        //自己不可编辑
        PlayerDetail player = PlayerModel.GetSelfPlayerDetail();
        // The player's own city row cannot be selected when it is marked not editable, so it can
        // never be put into a delete request.
        if(player.m_svr_id == sid && player.m_city_pos == pos && editable == (int)BOOKMARK_EDIT.NOT_EDITABLE)
        {
            yield break;
        }

        // The tap toggles the entry. A found index is removed from both lists, otherwise the pair
        // is appended to both. Example: with sids [3, 3] and positions [10, 42], if GetSelectIndex
        // returns 1, the lists become [3] and [10].
        int select_idx = BookmarkModel.GetSelectIndex(m_select_sid_list, m_select_pos_list, sid, pos);
        if (select_idx >= 0)
        {
            m_select_pos_list.RemoveAt(select_idx);
            m_select_sid_list.RemoveAt(select_idx);
        }
        else
        {
            m_select_pos_list.Add(pos);
            m_select_sid_list.Add(sid);
        }
        ClearParam(map);
        // The view redraws only the tapped row, so that row's transform and ids are sent along
        // with the lists.
        AddParam(map, "cur_transform", cur_transform);
        AddParam(map, "cur_select_pos", pos);
        AddParam(map, "cur_select_sid", sid);
        AddParam(map, "select_pos_list", m_select_pos_list);
        AddParam(map, "select_sid_list", m_select_sid_list);
        RenderView(map);
        yield break;
    }

    private void SwitchToWorldMap(Coord coord)
    {
        MdUtil.CloseAllWindow(string.Empty);

        MdUtil.SwitchToWorldMap(coord.m_x, coord.m_y, false, true, false);

        // m_coord is stored before polling starts because the poll callbacks read it. The first
        // check runs after 0.01s, then once a second.
        if (SceneManager.GetCurScene() == "FreeMap")
        {
            m_coord = coord;
            InvokeRepeating("DelayOpenMapTip", 0.01f, 1);
        }
        else if (SceneManager.GetCurScene() == "WorldMap")
        {
            m_coord = coord;
            InvokeRepeating("DelayOpenMapTipOnWorldMap", 0.01f, 1);
        }
    }

    void DelayOpenMapTip()
    {
        // Polls until the scene is no longer FreeMap, then stops itself and opens the map tip at
        // the stored coordinate.
        if (SceneManager.GetCurScene() != "FreeMap")
        {
            CancelInvoke("DelayOpenMapTip");
            Hashtable param = new Hashtable();
            param.Add("position_id", CityModel.CoordToId(m_coord));
            MsgManager.Broadcast(MsgHelper.Action("MapTip", "action_open"), param);
        }
    }

    void DelayOpenMapTipOnWorldMap()
    {
        // Polls until this window's object has gone inactive, then stops itself and opens the map
        // tip for m_coord.
        if (Util.GetActive(m_trans.gameObject) == false)
        {
            CancelInvoke("DelayOpenMapTipOnWorldMap");
            Hashtable param = new Hashtable();
            param.Add("position_id", CityModel.CoordToId(m_coord));
            //延时0.01秒之前一直会报找不到ViewManager.m_plugin_to_view的cur_view的错，就在延时后的代码上加多了一层activeSelf的判断
            MsgManager.Broadcast(MsgHelper.Action("MapTip", "action_open"), param);
        }
    }
}
