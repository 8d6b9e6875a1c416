/*
 * Shows the avatar icons in a scrolling grid, marks one as selected and sets the bottom tab to in
 * use, use item or buy and use for item 216. view_open builds all rows at once with
 * GopInstantiate, names each row with its index and icon id for the controller, and highlights the
 * starting choice either by list index or by icon id. Clicks come back through
 * view__d__d_player_avatar_change_list_item, which moves the highlight using m_last_select_idx and
 * recomputes the tab through SetBtnStatus.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#region include namesapce
using System;
#endregion

/// <summary>
/// 規則：private函數在前、public函數在後、View_target在最後
/// </summary>
public class PlayerAvatarChangeView : WindowBaseView
{
    private UIPlayTween play_tween;
    private TabGroupGameobject m_item_tab_group;

    /// <summary>
    /// List index of the highlighted row; it must be a row index, not an icon id, because the click
    /// handler indexes m_tran_list with it.
    /// </summary>
    private int m_last_select_idx = 0;
    private int m_using_idx;

    string item_name = "player_avatar_change_list_item";
    //道具資訊列表
    InstantianObjList m_icon_list_inst = new InstantianObjList();
    List<Transform> m_tran_list = new List<Transform>();

    ButtonGroup m_btn_group = new ButtonGroup();    //選中按鈕

    int m_cur_select_id = -1;

    #region base
    public override void view_init(Hashtable map)
    {

        m_ui_container.Prepare(new string[] { 
            "item_tab_group",
            "item_buy_use_tab",
            "item_use_tab",

            "gem_info",
            "item_gem_cost_lb",
            "item_own_num_lb",
            "player_avatar_change_list_panel",
            "player_avatar_change_list_root"
        });

        play_tween = m_trans.GetComponent<UIPlayTween>();

        GameObject cur_item_prefab = (GameObject)ResourceManager.Load(m_item_path + item_name);
        m_icon_list_inst.Init(m_ui_container["player_avatar_change_list_panel"].transform,
            m_ui_container["player_avatar_change_list_root"].transform, cur_item_prefab, 170, 196, 3,
            InstantianObjList.ScrollDirection.Vertical, true);


        m_item_tab_group = m_ui_container["item_tab_group"].transform.GetComponent<TabGroupGameobject>();
    }

    public override IEnumerator view_open(Hashtable map)
    {
        Util.SetActive(m_trans, true);

        //播放開啟式特效
        if (play_tween != null)
        {
            play_tween.Play(true);
        }

        List<SelectIconItem> icon_list = (List<SelectIconItem>)map["icon_list"];
        Item item = (Item)map["item"];
        m_using_idx = (int)map["using_idx"];
        m_cur_select_id = (int)map["select_idx"];
        m_last_select_idx = m_cur_select_id;

        bool is_open_from_info = (bool)map["is_open_from_info"];

        //在使用狀態
        if (m_using_idx == m_cur_select_id)
        {
            // Three states: the selection equals the icon in use; the passed item is not owned, so
            // its price is shown; or it is owned, so its count is shown. SetBtnStatus repeats this
            // choice on every click.
            m_item_tab_group.SetTab(m_ui_container["item_not_use_tab"].transform);
        }
        else
        {
            //未持有道具
            if (item.m_own <= 0)
            {
                m_item_tab_group.SetTab(m_ui_container["item_buy_use_tab"].transform);
                //花費
                m_ui_container["item_gem_cost_lb"].text = ItemModel.GetItemNowPrice(item.m_id).ToString();

                DataUtil.SetBtnInnerInfo(m_ui_container["gem_info"].transform);
            }
            else
            {
                m_item_tab_group.SetTab(m_ui_container["item_use_tab"].transform);

                //持有數量
                m_ui_container["item_own_num_lb"].text = DocmData.GetEscLabel(123, item.m_own.ToString());

                DataUtil.SetBtnInnerInfo(m_ui_container["item_use_tab"]["use_btn"]["item_info"].transform);
            }
        }


        // Fills m_tran_list with one row per icon, so m_tran_list[i] matches icon_list[i].
        m_icon_list_inst.GopInstantiate(icon_list.Count, ref m_tran_list);
        Transform cur_tran = null;
        SelectIconItem cur_icon = new SelectIconItem();
        for (int i = 0; i < icon_list.Count; i++)
        {
            cur_tran = m_tran_list[i];
            cur_icon = icon_list[i];

            // The row name carries the index, then the icon id; e.g. row 7 holding icon 25 gets
            // both prefixed, and the controller reads them back as cur_idx and cur_select_id.
            cur_tran.name = Util.AddParam(i) + Util.AddParam(cur_icon.m_id) + cur_tran.name;
            m_ui_container[cur_tran]["item_icon"].icon = cur_icon.m_icon_name;

            //開啟時有傳入目前頭像圖示的id則會表示是從玩家資訊進來的，用id找睡待訂框。
            //否則是使用圖示轉頭像的部分，使用cur_icon.m_id也就是圖示表的id。
            if (is_open_from_info)
            {
                // From player info, select_idx is a list index, so row i is compared directly;
                // select_idx 4 highlights row 4, and m_last_select_idx already holds 4.
                if (m_cur_select_id == i)
                {
                    m_ui_container[cur_tran]["selected_tab"].active = true;
                    m_ui_container[cur_tran]["unselect_tab"].active = false;
                    m_icon_list_inst.LookAtVertical(cur_tran);
                }
                else
                {
                    m_ui_container[cur_tran]["selected_tab"].active = false;
                    m_ui_container[cur_tran]["unselect_tab"].active = true;
                }
            }
            else
            {
                // Otherwise select_idx is an icon id, and the matching row's index is stored in
                // m_last_select_idx so the next click removes the right highlight; icon 25 at row
                // 7 gives 7.
                if (m_cur_select_id == cur_icon.m_id)
                {
                    m_ui_container[cur_tran]["selected_tab"].active = true;
                    m_ui_container[cur_tran]["unselect_tab"].active = false;
                    m_icon_list_inst.LookAtVertical(cur_tran);
                    m_last_select_idx = i;
                }
                else
                {
                    m_ui_container[cur_tran]["selected_tab"].active = false;
                    m_ui_container[cur_tran]["unselect_tab"].active = true;
                }
            }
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

    private void view__d__d_player_avatar_change_list_item(Hashtable map)
    {
        // cur_idx indexes m_tran_list and must lie within it; cur_select_id is the icon id used
        // for the tab choice.
        int cur_idx = (int)map["cur_idx"];
        int cur_select_id = (int)map["cur_select_id"];

        //上次的選中圖片移除
        m_ui_container[m_tran_list[m_last_select_idx]]["selected_tab"].active = false;
        m_ui_container[m_tran_list[m_last_select_idx]]["unselect_tab"].active = true;

        // Clicking the row that is already highlighted turns it off and then on again, leaving it
        // selected.
        m_ui_container[m_tran_list[cur_idx]]["selected_tab"].active = true;
        m_ui_container[m_tran_list[cur_idx]]["unselect_tab"].active = false;
        m_last_select_idx = cur_idx;

        SetBtnStatus(cur_idx, cur_select_id);
    }

    /// <summary>
    /// Compares the clicked icon id with the id in use, then picks the tab from the owned count of
    /// item 216, read fresh from ItemModel on each call.
    /// </summary>
    private void SetBtnStatus(int cur_idx, int cur_select_id)
    {
        Item cur_item = ItemModel.GetItemById(216);
        //在使用狀態
        if (m_using_idx == cur_select_id)
        {
            m_item_tab_group.SetTab(m_ui_container["item_not_use_tab"].transform);
        }
        else
        {
            //未持有道具
            if (cur_item.m_own <= 0)
            {
                m_item_tab_group.SetTab(m_ui_container["item_buy_use_tab"].transform);
                //花費
                m_ui_container["item_gem_cost_lb"].text = ItemModel.GetItemNowPrice(cur_item.m_id).ToString();
                DataUtil.SetBtnInnerInfo(m_ui_container["gem_info"].transform);
            }
            else
            {
                m_item_tab_group.SetTab(m_ui_container["item_use_tab"].transform);

                //持有數量
                m_ui_container["item_own_num_lb"].text = DocmData.GetEscLabel(123, cur_item.m_own.ToString());
                DataUtil.SetBtnInnerInfo(m_ui_container["item_use_tab"]["use_btn"]["item_info"].transform);
            }
        }
    }

    #endregion
}
