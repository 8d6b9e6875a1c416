/*
 * Draws the item list popup. Each row shows an item's icon, name, description and owned count or
 * price, plus a countdown bar while a timed bonus is active. Rows come from a pooled
 * InstantianObjList. Each row is renamed with its index and item id so the controller buttons and
 * the timer can map it back to its item, and rows are stacked one under another. Once per second
 * UpdateItemStatus advances the bars. When a bonus runs out it stops the timer and asks the
 * controller to reload, which rebuilds the rows and starts the timer again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MarchEffectView : WindowBaseView
{
    #region member
    UIPlayTween m_play_tween;

    GameObject items_obj = null;
    string items_name = "items_list_item";
    /// <summary>
    /// Widget names the container prepares in view_init so they can later be looked up by name.
    /// </summary>
    static string[] needAddWidgetObj = new string[] 
    { 
        "pop_window_page",
        "pop_window_center",
        "window_title_desc",
        "center_root",

        "items_list_panel",
        "items_list_root",

        "item_icon",
        "item_desc",
        "item_name",
        "progress_bar",

        "have_item_status",
        "buy_item_status",
        "have_progress_status",
        "have_no_progress_status"
    };
    /// <summary>
    /// Pool that supplies row objects under items_list_root, set up in view_init with the loaded
    /// row template.
    /// </summary>
    InstantianObjList m_items_list_obj = new InstantianObjList();
    /// <summary>
    /// Items from the controller. Row i always shows m_item_list[i].
    /// </summary>
    List<Item> m_item_list = new List<Item>();
    /// <summary>
    /// Row transforms for the current list in display order, replaced on every SetItemListValue.
    /// </summary>
    List<Transform> m_item_trans_list = new List<Transform>();
    #endregion
    #region main
    public override void view_init(Hashtable map)
    {
        m_play_tween = m_trans.GetComponent<UIPlayTween>();
        m_play_tween.tweenTarget = m_trans.gameObject;

        // The row template is loaded from m_item_path followed by items_name and handed to the
        // pool.
        items_obj = (GameObject)(object)ResourceManager.Load(m_item_path + items_name);
        m_items_list_obj.Init(m_ui_container["items_list_panel"].transform, m_ui_container["items_list_root"].transform, items_obj, 150.0f);
        m_ui_container.Prepare(needAddWidgetObj);
    }

    public override IEnumerator view_open(Hashtable map)
    {
        UiUtil.SetClickable(m_trans, true);
        m_ui_container[m_trans].active = true;
        m_play_tween.Play(true);
        SetItemListValue(map);
        yield break;
    }

    /// <summary>
    /// Builds all rows from the controller's table. It is used both on open and on refresh.
    /// </summary>
    private void SetItemListValue(Hashtable map)
    {
        m_item_list = (List<Item>)map["item_list"];
        // On open the controller adds no re_pos entry, so the value stays true. A refresh always
        // supplies it, normally false.
        bool re_pos = true;
        if(map.ContainsKey("re_pos"))
        {
            re_pos = (bool)map["re_pos"];
        }
        int type = (int)map["status"];
        m_item_trans_list = new List<Transform>();
        // The pool fills m_item_trans_list with one row per item. re_pos is passed through
        // unchanged.
        m_items_list_obj.GopInstantiate(m_item_list.Count, ref m_item_trans_list, re_pos);
        for (int i = 0; i < m_item_list.Count; i++)
        {
            SetShopItem(m_item_trans_list[i], i);
            if (i > 0)
            {
                Transform prev = m_item_trans_list[i - 1].transform;
                Transform now = m_item_trans_list[i].transform;
                // Each row after the first is placed directly below the previous one with zero
                // spacing. This matters because rows switch between 222 and 270 background
                // heights.
                UiUtil.SetWidgetUpDown(prev, now, 0.0f);
            }
        }
        // Only the three BUTTON_STATUS cases set the title and description. Any other status keeps
        // whatever text was already shown.
        switch (type)
		{
            case (int)BUTTON_STATUS.MARCH_SUPPLY:
                {
                    m_ui_container["window_title_desc"].text = DocmData.GetLabel(33062);
                    m_ui_container["desc"].text = DocmData.GetLabel(33063);
                    break;
                }
            case (int)BUTTON_STATUS.ENCAMP_SUPPLY:
                {                
                    m_ui_container["window_title_desc"].text = DocmData.GetLabel(33064);
                    m_ui_container["desc"].text = DocmData.GetLabel(33065);                   
                    break;
                }
            case (int)BUTTON_STATUS.MARCH_CAPACITY:
                {
                    m_ui_container["window_title_desc"].text = DocmData.GetLabel(33060);
                    m_ui_container["desc"].text = DocmData.GetLabel(33061);
                    break;
                }
		}
        // Cancelling first keeps one repeating timer even after many rebuilds. The timer first
        // fires after one second and then every second.
        CancelInvoke("UpdateItemStatus");
        InvokeRepeating("UpdateItemStatus", 1, 1);
    }

    /// <summary>
    /// Stops itself once the popup page is hidden, so the timer does not outlive the window.
    /// </summary>
    private void UpdateItemStatus()
    {
        if (!m_ui_container["pop_window_page"].active)
        {
            CancelInvoke("UpdateItemStatus");
            return;
        }
        for (int i = 0, count = m_item_trans_list.Count; i < count; i++)
        {
            Transform trans = m_item_trans_list[i];
            if(!m_ui_container[trans].active)
            {
                continue;
            }
            // The first two name params are the index and item id written by SetShopItem. A failed
            // parse leaves the value at 0.
            List<string> param = Util.GetParamList(trans.name);
            int idx = 0;
            int item_id = 0;
            int.TryParse(param[0], out idx);
            int.TryParse(param[1], out item_id);
            if (m_item_list[idx].m_is_bonus)
            {
                ActionDetail action = ActionModel.GetItemActionByItemId(item_id);
                long left_time = action.m_time_end - TimerManager.GameTime();
                if (left_time >= 0)
                {
                    // The bar fills as time passes. With a cost of 3600 seconds and 900 left, the
                    // value is 1 - 900/3600 = 0.75.
                    m_ui_container[trans]["progress_bar"].sliderValue = 1 - (float)left_time/ (float)action.m_time_cost;
                    m_ui_container[trans]["progress_bar"].text = Util.SecToDHMS(left_time);
                }
                else
                {
                    // An expired bonus stops the timer, shrinks the row background back to the
                    // no-bar height and asks the controller to reload. The reload runs
                    // SetItemListValue, which restarts the timer.
                    CancelInvoke("UpdateItemStatus");
                    m_ui_container[trans]["item_background"].tex_size = new Vector2(720, 222);
                    MsgManager.Broadcast(MsgHelper.Action("MarchEffect", "action_refresh_item_list"), new Hashtable());
                }
            }
        }
    }

    void view_refresh_item_list(Hashtable hash_param)
    {
        SetItemListValue(hash_param);
    }

    /// <summary>
    /// Fills one row from m_item_list[idx]. An index past the end of the list is ignored.
    /// </summary>
    private void SetShopItem(Transform trans, int idx)
    {
        if (idx >= m_item_list.Count)
        {
            return;
        }
        // The index and item id are added in front of the row name. The controller's buttons and
        // UpdateItemStatus read them back as the first two params.
        trans.name = Util.AddParam(idx) + Util.AddParam(m_item_list[idx].m_id) + trans.name;
        m_ui_container[trans]["item_name"].text = m_item_list[idx].m_name;
        m_ui_container[trans]["item_icon"].icon = m_item_list[idx].m_icon_name;
        m_ui_container[trans]["item_desc"].text = m_item_list[idx].m_desc;

        if (m_item_list[idx].m_own > 0)    //已经拥有道具数量大于0
        {
            m_ui_container[trans]["have_item_status"].active = true;
            m_ui_container[trans]["buy_item_status"].active = false;

            // Both states show the owned count. Only the buy state adds the current price taken
            // from ItemModel.
            m_ui_container[trans]["have_item_status"]["own_lb"].text = DocmData.GetEscLabel((int)DOCM_E.DOCM_ITEM_OWN, Util.LongValueToCommaString(m_item_list[idx].m_own));
        }
        else  //已经拥有道具数量等于0
        {
            m_ui_container[trans]["have_item_status"].active = false;
            m_ui_container[trans]["buy_item_status"].active = true;

            m_ui_container[trans]["buy_item_status"]["need_lb"].text = Util.LongValueToCommaString(ItemModel.GetItemNowPrice(m_item_list[idx].m_id));
            m_ui_container[trans]["buy_item_status"]["own_lb"].text = DocmData.GetEscLabel((int)DOCM_E.DOCM_ITEM_OWN, Util.LongValueToCommaString(m_item_list[idx].m_own));
        }
       
        // Rows start without a bar. Only a bonus with time left switches to the bar and the taller
        // 270-high background, while non-bonus rows are set to 222.
        m_ui_container[trans]["have_no_progress_status"].active = true;
        m_ui_container[trans]["have_progress_status"].active = false;
        if (m_item_list[idx].m_is_bonus)
        {
            ActionDetail action = ActionModel.GetItemActionByItemId(m_item_list[idx].m_id);
            //buff已经失效
            long left_time = action.m_time_end - TimerManager.GameTime();
            if (left_time >= 0)
            {
                m_ui_container[trans]["have_no_progress_status"].active = false;
                m_ui_container[trans]["have_progress_status"].active = true;
                m_ui_container[trans]["have_progress_status"]["progress_bar"].sliderValue = 1 - (float)left_time / (float)action.m_time_cost;
                m_ui_container[trans]["have_progress_status"]["progress_bar"].text = Util.SecToDHMS(left_time);
                m_ui_container[trans]["item_background"].tex_size = new Vector2(720, 270);
            }
        }
        else
        {
            m_ui_container[trans]["item_background"].tex_size = new Vector2(720, 222);
        }
    }

    /// <summary>
    /// Plays the tween in reverse when there is one, otherwise hides the window directly.
    /// </summary>
    public override System.Collections.IEnumerator view_close(System.Collections.Hashtable map)
    {
        if (m_play_tween != null)
        {
            m_play_tween.Play(false);
        }
        else
        {
            m_ui_container[m_trans].active = false;
        }
        yield break;
    }
    /// <summary>
    /// Hides the window at once, with no tween.
    /// </summary>
    IEnumerator view_close_btn(Hashtable map)
    {
        m_ui_container[m_trans].active = false;
        yield return false;
    }
    #endregion
    #region action_back

    #endregion
}
