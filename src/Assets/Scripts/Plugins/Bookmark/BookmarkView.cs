/*
 * Draws the bookmark window from tables the controller sends, and passes state changes back to it.
 * view_open sets the footer for edit mode, then broadcasts one of the controller's four tab
 * actions, chosen by m_status. The matching view_*_tab_btn handler stores the list and selection
 * and rebuilds the rows. Rows are pooled by an InstantianObjList, and each row's name encodes sid,
 * pos and an editable flag that BookmarkCtl parses when the row or its buttons are tapped. The
 * selection is two parallel lists of positions and server ids, looked up through
 * BookmarkModel.GetSelectIndex.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BookmarkView : WindowBaseView
{
    UIPlayTween play_tween;
    private bool m_is_editing;
    /// <summary>
    /// The category shown last, as a BOOKMARK_TYPE value. view_open uses it to pick which tab
    /// action to request, so the window reopens on that tab.
    /// </summary>
    private int m_status;

    TabGroup m_footer_tab_group = new TabGroup();
    ButtonGroup m_type_btn_group = new ButtonGroup();

    /// <summary>
    /// Paired by index with m_select_sid_list. Both are only ever replaced from the controller's
    /// tables and are not edited here.
    /// </summary>
    List<int> m_select_pos_list = new List<int>();
    List<BookmarkBrief> m_bookmark_list = new List<BookmarkBrief>();
    /// <summary>
    /// Filled by GopInstantiate. Entry i is the row for m_bookmark_list[i].
    /// </summary>
    List<Transform> m_bookmark_tran_list = new List<Transform>();
    List<int> m_select_sid_list = new List<int>();
    public override void view_init(Hashtable map)
    {
        // These names are prepared up front so that later m_ui_container lookups by these keys
        // resolve.
        m_ui_container.Prepare(new string[] { "footer_normal_status", "footer_edit_status", "all_tab_btn",
        "friend_tab_btn", "favourite_tab_btn", "enemy_tab_btn", "bookmark_list_panel", "bookmark_list_root", "item_goto_btn"});

        // The row prefab path joins the base view's m_item_path with the prefab name field. The
        // loaded prefab and the row height field are then given to the pooled list.
        GameObject item_prefab = (GameObject)ResourceManager.Load(m_item_path + m_bookmark_list_item_prefab, null);
        m_bookmark_item_list.Init(m_ui_container["bookmark_list_panel"].transform,
                                  m_ui_container["bookmark_list_root"].transform,
                                  item_prefab,
                                  bookmark_list_item_height,
                                  0f,
                                  1,
                                  InstantianObjList.ScrollDirection.Vertical,
                                  true);
        
        // The button group marks the active category. The footer tab group swaps between the
        // normal footer and the edit footer.
        m_type_btn_group.InitGroup();
        m_type_btn_group.AddButtonInGroup(m_ui_container["all_tab_btn"].transform);
        m_type_btn_group.AddButtonInGroup(m_ui_container["friend_tab_btn"].transform);
        m_type_btn_group.AddButtonInGroup(m_ui_container["favourite_tab_btn"].transform);
        m_type_btn_group.AddButtonInGroup(m_ui_container["enemy_tab_btn"].transform);
        m_footer_tab_group.AddTab(m_ui_container["footer_normal_status"].transform);
        m_footer_tab_group.AddTab(m_ui_container["footer_edit_status"].transform);

        // play_tween may be null, so open and close check it before playing.
        play_tween = m_trans.GetComponent<UIPlayTween>();
    }

    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);
        if (play_tween != null)
        {
            play_tween.Play(true);
        }

        // These casts throw if a key is missing. BookmarkCtl.action_open always adds all three.
        bool reset = (bool)map["reset"];
        bool re_pos = (bool)map["re_pos"];
        m_is_editing = (bool)map["is_editing"];

        // The footer is set now. The rows are built later, when the controller answers the tab
        // broadcast.
        SetFooterStatus();

        // Only reset and re_pos are forwarded. The tab action uses reset to decide whether to
        // clear the selection.
        Hashtable param = new Hashtable();
        param.Add("reset", reset);
        param.Add("re_pos", re_pos);

        if (param.ContainsKey("status") == true)
        {
            m_status = (int)param["status"];
        }
        // Any value outside the four categories falls back to the All tab.
        switch (m_status)
        {
            case (int)BOOKMARK_TYPE.ALL:
                MsgManager.Broadcast(MsgHelper.Action("Bookmark", "action_all_tab_btn"), param);
                break;

            case (int)BOOKMARK_TYPE.FRIEND:
                MsgManager.Broadcast(MsgHelper.Action("Bookmark", "action_friend_tab_btn"), param);
                break;

            case (int)BOOKMARK_TYPE.FAVORITE:
                MsgManager.Broadcast(MsgHelper.Action("Bookmark", "action_favourite_tab_btn"), param);
                break;

            case (int)BOOKMARK_TYPE.ENEMY:
                MsgManager.Broadcast(MsgHelper.Action("Bookmark", "action_enemy_tab_btn"), param);
                break;

            default:
                MsgManager.Broadcast(MsgHelper.Action("Bookmark", "action_all_tab_btn"), param);
                break;
        }
        yield return false;
    }

    public override IEnumerator view_close(Hashtable map)
    {
        if (play_tween != null)
        {
            play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }

        yield return false;
    }

    void view_all_tab_btn(Hashtable map)
    {
        // Recording the category lets the next view_open request this same tab again.
        m_status = (int)BOOKMARK_TYPE.ALL;
        m_type_btn_group.ClickOnObject(m_ui_container["all_tab_btn"].transform);
        m_bookmark_list = (List<BookmarkBrief>)map["bookmark_list"];
        m_select_pos_list = (List<int>)map["select_pos_list"];
        m_select_sid_list = (List<int>)map["select_sid_list"];
        bool re_pos = (bool)map["re_pos"];

        CreateBookmarkList(re_pos);
    }

    void view_friend_tab_btn(Hashtable map)
    {
        m_status = (int)BOOKMARK_TYPE.FRIEND;
        m_type_btn_group.ClickOnObject(m_ui_container["friend_tab_btn"].transform);
        m_bookmark_list = (List<BookmarkBrief>)map["bookmark_list"];
        m_select_pos_list = (List<int>)map["select_pos_list"];
        m_select_sid_list = (List<int>)map["select_sid_list"];
        bool re_pos = (bool)map["re_pos"];

        CreateBookmarkList(re_pos);
    }

    void view_favourite_tab_btn(Hashtable map)
    {
        m_status = (int)BOOKMARK_TYPE.FAVORITE;
        m_type_btn_group.ClickOnObject(m_ui_container["favourite_tab_btn"].transform);
        m_bookmark_list = (List<BookmarkBrief>)map["bookmark_list"];
        m_select_pos_list = (List<int>)map["select_pos_list"];
        m_select_sid_list = (List<int>)map["select_sid_list"];
        bool re_pos = (bool)map["re_pos"];

        CreateBookmarkList(re_pos);
    }

    void view_enemy_tab_btn(Hashtable map)
    {
        m_status = (int)BOOKMARK_TYPE.ENEMY;
        m_type_btn_group.ClickOnObject(m_ui_container["enemy_tab_btn"].transform);
        m_bookmark_list = (List<BookmarkBrief>)map["bookmark_list"];
        m_select_pos_list = (List<int>)map["select_pos_list"];
        m_select_sid_list = (List<int>)map["select_sid_list"];
        bool re_pos = (bool)map["re_pos"];

        CreateBookmarkList(re_pos);
    }

    void view_footer_done_btn(Hashtable map)
    {
        // Done keeps the current list and selection. The rows are rebuilt in normal status and the
        // footer is swapped.
        m_is_editing = (bool)map["is_editing"];
        bool re_pos = (bool)map["re_pos"];

        CreateBookmarkList(re_pos);
        SetFooterStatus();
    }

    void view_footer_edit_btn(Hashtable map)
    {
        // Edit mode arrives with new, empty selection lists from the controller, so every row
        // starts unselected.
        m_is_editing = (bool)map["is_editing"];
        m_select_pos_list = (List<int>)map["select_pos_list"];
        m_select_sid_list = (List<int>)map["select_sid_list"];
        bool re_pos = (bool)map["re_pos"];
        
        CreateBookmarkList(re_pos);
        SetFooterStatus();
    }

    /// <summary>
    /// These are field initializers, so they already hold their values when view_init uses them,
    /// even though they are declared below it.
    /// </summary>
    private int bookmark_list_item_height = 182;
    private string m_bookmark_list_item_prefab = "bookmark_list_item";
    InstantianObjList m_bookmark_item_list = new InstantianObjList();
    void CreateBookmarkList(bool re_pos = true)
    {
        Transform item_trans = null;
        BookmarkBrief item;

        // Pooling yields exactly m_bookmark_list.Count rows in m_bookmark_tran_list, so the loop
        // can index both by i. re_pos is passed straight through.
        m_bookmark_item_list.GopInstantiate(m_bookmark_list.Count, ref m_bookmark_tran_list, re_pos, false, null);

        for (int i = 0, max = m_bookmark_list.Count; i < max; i++)
        {
            item = m_bookmark_list[i];
            item_trans = m_bookmark_tran_list[i];

            // The flag is stored as a BOOKMARK_EDIT number so that it can be written into the row
            // name.
            int editable = item.m_editable ? (int)BOOKMARK_EDIT.EDITABLE : (int)BOOKMARK_EDIT.NOT_EDITABLE;
            // BookmarkCtl reads index 0 as sid, 1 as pos and 2 as the editable flag. Changing this
            // order breaks its row tap and edit handlers.
            item_trans.name = Util.AddParam(item.m_sid) + Util.AddParam(item.m_pos) + Util.AddParam(editable) + "bookmark_item";
            if (m_is_editing == true)
            {
                // Edit mode hides the normal layout and shows the editable or not-editable state,
                // plus the select mark taken from the parallel lists.
                m_ui_container[item_trans]["normal_status"].active = false;
                m_ui_container[item_trans]["edit_status"].active = true;
                if (item.m_editable == true)
                {
                    m_ui_container[item_trans]["can_edit_status"].active = true;
                    m_ui_container[item_trans]["can_not_edit_status"].active = false;
                }
                else
                {
                    m_ui_container[item_trans]["can_edit_status"].active = false;
                    m_ui_container[item_trans]["can_not_edit_status"].active = true;
                }
                if (IsSelected(item.m_sid, item.m_pos))
                {
                    m_ui_container[item_trans]["select_status"].active = true;
                    m_ui_container[item_trans]["unselect_status"].active = false;
                }
                else
                {
                    m_ui_container[item_trans]["select_status"].active = false;
                    m_ui_container[item_trans]["unselect_status"].active = true;
                }

                m_ui_container[item_trans]["edit_item_icon"].icon = item.m_icon_name;
                m_ui_container[item_trans]["edit_item_icon"].limit_tex_size = 120f;
                m_ui_container[item_trans]["edit_item_name"].text = item.m_name;
                string pos = string.Empty;
                // The location text is sid, x and y joined by &. For example, sid 3 at (120, 45)
                // gives 3&120&45, which is passed to DocmData.GetEscLabel.
                pos = item.m_sid.ToString() + "&" + item.m_coord.m_x.ToString() + '&' + item.m_coord.m_y.ToString();
                m_ui_container[item_trans]["edit_item_loc"].text = DocmData.GetEscLabel(EscLabel.EscLabelBookmarkEditItemPos, pos);
                // A depth of i - 10000 gives each row a distinct, rising value: row 0 gets -10000
                // and row 3 gets -9997. The normal branch does the same.
                m_ui_container[item_trans]["edit_item_bg"].transform.GetComponent<UISprite>().depth = i - 10000;
            }
            else
            {
                // Normal mode fills the normal_* widgets with the same data and leaves the select
                // marks untouched.
                m_ui_container[item_trans]["normal_status"].active = true;
                m_ui_container[item_trans]["edit_status"].active = false;

                m_ui_container[item_trans]["normal_item_icon"].icon = item.m_icon_name;
                m_ui_container[item_trans]["normal_item_icon"].limit_tex_size = 120f;
                m_ui_container[item_trans]["normal_item_name"].text = item.m_name;
                string pos = string.Empty;
                pos = item.m_sid.ToString() + "&" + item.m_coord.m_x.ToString() + '&' + item.m_coord.m_y.ToString();
                m_ui_container[item_trans]["normal_item_loc"].text = DocmData.GetEscLabel(EscLabel.EscLabelBookmarkEditItemPos, pos);
                m_ui_container[item_trans]["normal_item_bg"].transform.GetComponent<UISprite>().depth = i - 10000;
            }
        }
    }

    /// <summary>
    /// Exactly one footer is active at a time, chosen by m_is_editing.
    /// </summary>
    void SetFooterStatus()
    {
        if (m_is_editing == true)
        {
            m_ui_container["footer_normal_status"].active = false;
            m_ui_container["footer_edit_status"].active = true;
        }
        else
        {
            m_ui_container["footer_normal_status"].active = true;
            m_ui_container["footer_edit_status"].active = false;
        }
    }

    bool IsSelected(int sid, int pos)
    {
        // A non-negative index from the model means the sid and pos pair is in the selection.
        return BookmarkModel.GetSelectIndex(m_select_sid_list, m_select_pos_list, sid, pos) >= 0;
    }

    void view__d__d__d_bookmark_item(Hashtable map)
    {
        // Only the tapped row is updated, not the whole list. The casts rely on the keys that
        // BookmarkCtl adds after a toggle.
        Transform cur_transform = (Transform)map["cur_transform"];
        int cur_pos = (int)map["cur_select_pos"];
        int cur_sid = (int)map["cur_select_sid"];
        m_select_pos_list = (List<int>)map["select_pos_list"];
        m_select_sid_list = (List<int>)map["select_sid_list"];
        if (IsSelected(cur_sid, cur_pos))
        {
            m_ui_container[cur_transform]["select_status"].active = true;
            m_ui_container[cur_transform]["unselect_status"].active = false;
        }
        else
        {
            m_ui_container[cur_transform]["select_status"].active = false;
            m_ui_container[cur_transform]["unselect_status"].active = true;
        }
    }
}
