/*
 * Drives the shop window: a shop or owned-items top tab, five category buttons, four recycled item
 * lists and a chest detail page with its reward rows. Each view_* coroutine receives a Hashtable
 * with keys such as Tab, Button, btn_type, chest_num, shop_item and my_item. It highlights the
 * matching buttons, updates the chest badges and rebuilds one list, whose row fillers read
 * m_shop_list or m_my_item_list by index. Buy and use handlers gray every RestoreGrayColor and
 * swap the pressed button for a weak-load indicator kept per BUTTON_TYPE in m_load_list.
 * view_reset_btn undoes this for a given type. view_init must run before any other handler, since
 * every handler uses the container and groups it prepares.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopView : WindowBaseView
{
    /// <summary>
    /// view_init points this at the window's own GameObject. Both close paths prefer playing it
    /// backward and only deactivate the root directly when it is missing.
    /// </summary>
    UIPlayTween play_tween;
    
    /// <summary>
    /// Each list holds one kind only: shop normal, shop chest, owned normal and owned chest.
    /// CreateShopList and CreateMyItemList pick one by category and tab. m_reward_item_list fills
    /// the chest detail page from two pooled templates.
    /// </summary>
    public InstantianObjList m_normal_item_list = new InstantianObjList();
    public InstantianObjList m_chest_item_list = new InstantianObjList();
    public InstantianObjList m_my_normal_item_list = new InstantianObjList();
    public InstantianObjList m_my_chest_item_list = new InstantianObjList();
    public InstantianObjList m_reward_item_list = new InstantianObjList();
    
    /// <summary>
    /// These switch between the have and no collect states beside the my-items button and the chest
    /// category button. Both show chest_num whenever it is positive and the state allows it.
    /// </summary>
    TabGroupGameobject m_my_item_collect_tab_group;
    TabGroupGameobject m_chest_collect_tab_group;

    /// <summary>
    /// The type group holds the five category buttons and the shop/my group holds the two top tabs.
    /// Handlers always select a button by its transform, so registration order is not used for
    /// lookup.
    /// </summary>
    ButtonGroup m_type_btn_group = new ButtonGroup();
    ButtonGroup m_shop_my_btn_group = new ButtonGroup();
    TabGroup m_item_list_tab_group = new TabGroup();
    TabGroup m_page_list_tab_group = new TabGroup();
    TabGroup m_chest_btn_status_tab_group = new TabGroup();

    //宝箱奖励列表
    List<Reward> m_reward_list;
    /// <summary>
    /// Holds one loading indicator per BUTTON_TYPE, made by SetBtnGrayRequest. Dictionary.Add
    /// throws on a repeated key, so the entry for a type is cleaned through
    /// NetParamCtlModel.CleanLoadAnim before a new one is added.
    /// </summary>
    Dictionary<BUTTON_TYPE, GameObject> m_load_list = new Dictionary<BUTTON_TYPE, GameObject>();
    //目前点击物品类型
    BUTTON_TYPE m_cur_btn_type;
    //商店列表
    List<Item> m_shop_list = new List<Item>();
    //玩家物品列表
    List<PlayerItem> m_my_item_list = new List<PlayerItem>();
    //上一次请求item的id
    int m_last_request_id = -1;

    /// <summary>
    /// This must run once before any other view_* call. It prepares the named widgets and wires the
    /// lists, button groups and tab groups that every handler uses.
    /// </summary>
    public override void view_init(Hashtable map)
    {
        string[] ui_param = {"items_list_page", "items_chest_detail_page", "normal_item_list_tab", "chest_item_list_tab", "my_normal_item_list_tab", "my_chest_item_list_tab", "normal_item_list_panel", "chest_item_list_panel", "my_normal_item_list_panel", "my_chest_item_list_panel", "items_normal_list_root", "items_chest_list_root", "items_my_normal_list_root", "items_my_chest_list_root", "items_reward_list_item", "items_reward_list_root", "misc_group_btn", "speedup_group_btn", "combat_group_btn", "resource_group_btn", "chest_group_btn", "shop_group_btn", "my_item_group_btn", "normal_item_status_tab_group", "chest_item_status_tab_group", "my_normal_item_status_tab_group", "my_chest_item_status_tab_group", "chest_can_open_status", "chest_can_not_open_status", "chest_can_buy_status", "item_list_back_btn", "items_chest_detail_back_btn", "my_item_collect_status_root", "my_item_have_collect_status", "my_item_no_collect_status", "chest_collect_status_root", "chest_have_collect_status", "chest_no_collect_status", "my_item_collect_num_label", "chest_collect_num_label"};

        m_ui_container.Prepare(ui_param);
        play_tween = m_trans.GetComponent<UIPlayTween>();
        play_tween.tweenTarget = m_trans.gameObject;
        m_normal_item_list.Init(m_ui_container["normal_item_list_panel"].transform, m_ui_container["items_normal_list_root"].transform, (GameObject)null);
        m_my_normal_item_list.Init(m_ui_container["my_normal_item_list_panel"].transform, m_ui_container["items_my_normal_list_root"].transform, (GameObject)null);
        m_chest_item_list.Init(m_ui_container["chest_item_list_panel"].transform, m_ui_container["items_chest_list_root"].transform, (GameObject)null);
        m_my_chest_item_list.Init(m_ui_container["my_chest_item_list_panel"].transform, m_ui_container["items_my_chest_list_root"].transform, (GameObject)null);
        // Pool order matters: index 0 is the title row and index 1 the reward row, which are the
        // template indices SetRewardDetail passes to GopInstantiate.
        List<InstantianObjList.Item> item_pool_list = new List<InstantianObjList.Item>();
        item_pool_list.Add(new InstantianObjList.Item() { m_name = "rewards_list_title_item", m_line_num = 1 });
        item_pool_list.Add(new InstantianObjList.Item() { m_name = "items_reward_list_item", m_line_num = 1 });
        m_reward_item_list.Init(m_ui_container["reward_item_list_panel"].transform, m_ui_container["reward_item_list_panel"]["items_reward_list_root"].transform, item_pool_list);

        m_type_btn_group.InitGroup(UiUtil.StaticColor.White, UiUtil.StaticColor.White);
        m_type_btn_group.AddButtonInGroup(m_ui_container["misc_group_btn"].transform);
        m_type_btn_group.AddButtonInGroup(m_ui_container["speedup_group_btn"].transform);
        m_type_btn_group.AddButtonInGroup(m_ui_container["combat_group_btn"].transform);
        m_type_btn_group.AddButtonInGroup(m_ui_container["resource_group_btn"].transform);
        m_type_btn_group.AddButtonInGroup(m_ui_container["chest_group_btn"].transform);
        m_shop_my_btn_group.InitGroup(UiUtil.StaticColor.White, UiUtil.StaticColor.Color_Grey);
        m_shop_my_btn_group.AddButtonInGroup(m_ui_container["shop_group_btn"].transform);
        m_shop_my_btn_group.AddButtonInGroup(m_ui_container["my_item_group_btn"].transform);
        m_item_list_tab_group.AddTab(m_ui_container["normal_item_list_tab"].transform);
        m_item_list_tab_group.AddTab(m_ui_container["chest_item_list_tab"].transform);
        m_item_list_tab_group.AddTab(m_ui_container["my_normal_item_list_tab"].transform);
        m_item_list_tab_group.AddTab(m_ui_container["my_chest_item_list_tab"].transform);
        // The page group switches between the list page and the chest detail page. view_refresh
        // checks the list page's active flag, so the visible page decides whether a refresh does
        // anything.
        m_page_list_tab_group.AddTab(m_ui_container["items_list_page"].transform);
        m_page_list_tab_group.AddTab(m_ui_container["items_chest_detail_page"].transform);
        // Only one of the three chest action states is visible at a time. view__d_chest_item picks
        // the buy state for the shop tab, and the open or not-open state for owned chests.
        m_chest_btn_status_tab_group.AddTab(m_ui_container["chest_can_open_status"].transform);
        m_chest_btn_status_tab_group.AddTab(m_ui_container["chest_can_not_open_status"].transform);
        m_chest_btn_status_tab_group.AddTab(m_ui_container["chest_can_buy_status"].transform);

        // GetComponent returns null when a root has no TabGroupGameobject, and every later SetTab
        // on that field would then throw.
        m_my_item_collect_tab_group = m_ui_container["my_item_collect_status_root"].transform.GetComponent<TabGroupGameobject>();
        m_chest_collect_tab_group = m_ui_container["chest_collect_status_root"].transform.GetComponent<TabGroupGameobject>();
    }

    /// <summary>
    /// The map must hold Tab, Button, btn_type and chest_num, plus shop_item or my_item for the
    /// chosen tab. Unboxing a missing value-type entry throws, so all four must be supplied on
    /// every open.
    /// </summary>
    public override IEnumerator view_open(Hashtable map)
    {
        m_ui_container[m_trans].active = true;
        play_tween.Play(true);
        // The list page is forced here, so reopening never starts on a chest detail page left from
        // an earlier visit.
        m_page_list_tab_group.SetTab(m_ui_container["items_list_page"].transform);
        ItemButton.TAB_TYPE cur_tab = (ItemButton.TAB_TYPE)map["Tab"];
        ITEM_CATEGORY cur_button = (ITEM_CATEGORY)map["Button"];

        m_cur_btn_type =  (BUTTON_TYPE)map["btn_type"];

        int chest_num = (int)map["chest_num"];
        // The my-items badge depends only on the count, whatever tab is opened.
        if (chest_num > 0)
        {
            m_my_item_collect_tab_group.SetTab(m_ui_container["my_item_have_collect_status"].transform);
            m_ui_container["my_item_collect_num_label"].text = chest_num.ToString();
        }
        else
        {
            m_my_item_collect_tab_group.SetTab(m_ui_container["my_item_no_collect_status"].transform);
        }

        // Example: chest_num 3 with Tab MY_ITEM shows 3 on both badges. With Tab SHOP only the
        // my-items badge shows 3. With chest_num 0 both badges show the no-collect state.
        if (chest_num > 0 && cur_tab == ItemButton.TAB_TYPE.MY_ITEM)
        {
            m_chest_collect_tab_group.SetTab(m_ui_container["chest_have_collect_status"].transform);
            m_ui_container["chest_collect_num_label"].text = chest_num.ToString();
        }
        else
        {
            m_chest_collect_tab_group.SetTab(m_ui_container["chest_no_collect_status"].transform);
        }


        // An unknown category falls back to MISC for the highlight only. The list is still built
        // with cur_button, so CreateShopList or CreateMyItemList takes its normal, non-chest path.
        switch (cur_button)
        {
            case ITEM_CATEGORY.MISC:
                m_type_btn_group.ClickOnObject(m_ui_container["misc_group_btn"].transform);
                break;
            case ITEM_CATEGORY.SPEED_UP:
                m_type_btn_group.ClickOnObject(m_ui_container["speedup_group_btn"].transform);
                break;
            case ITEM_CATEGORY.COMBAT:
                m_type_btn_group.ClickOnObject(m_ui_container["combat_group_btn"].transform);
                break;
            case ITEM_CATEGORY.RESOURCE:
                m_type_btn_group.ClickOnObject(m_ui_container["resource_group_btn"].transform);
                break;
            case ITEM_CATEGORY.CHEST:
                m_type_btn_group.ClickOnObject(m_ui_container["chest_group_btn"].transform);
                break;
            default:
                m_type_btn_group.ClickOnObject(m_ui_container["misc_group_btn"].transform);
                break;
        }

        // Any Tab value other than SHOP is treated as the owned-items tab here. view_refresh
        // instead logs an error for values that are neither SHOP nor MY_ITEM.
        if (cur_tab == ItemButton.TAB_TYPE.SHOP)
        {
            m_shop_my_btn_group.ClickOnObject(m_ui_container["shop_group_btn"].transform);
            List<Item> m_shop_item = new List<Item>();
            m_shop_item = (List<Item>)map["shop_item"];
            CreateShopList(cur_button, m_shop_item);
        }
        else
        {
            m_shop_my_btn_group.ClickOnObject(m_ui_container["my_item_group_btn"].transform);
            List<PlayerItem> m_user_item = new List<PlayerItem>();
            m_user_item = (List<PlayerItem>)map["my_item"];
            CreateMyItemList(cur_button, m_user_item);
        }
        yield return false;
    }

    /// <summary>
    /// This acts only while the chest detail page is visible, so a back press on the list page does
    /// nothing here. It broadcasts with an empty map. The list-page redraw in
    /// view_items_chest_detail_back_btn needs Tab, chest_num and the lists, which this view does
    /// not hold.
    /// </summary>
    public IEnumerator view_detail_back_to_list(Hashtable map)
    {
        if (m_ui_container["items_chest_detail_page"].active)
        {
            MsgManager.Broadcast(MsgHelper.Action("Shop", "action_items_chest_detail_back_btn"), new Hashtable());
        }
        yield break;
    }

    /// <summary>
    /// With a tween the root stays active at this point; only the fallback path hides it
    /// immediately.
    /// </summary>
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
        yield break;
    }
    
    /// <summary>
    /// The chest badge is cleared without condition because it only shows under the owned-items
    /// tab. Without a Button entry only the highlight and badge change and no list is rebuilt.
    /// </summary>
    IEnumerator view_shop_group_btn(Hashtable map)
    {
        m_shop_my_btn_group.ClickOnObject(m_ui_container["shop_group_btn"].transform);
        m_chest_collect_tab_group.SetTab(m_ui_container["chest_no_collect_status"].transform);
        if (map["Button"] != null)
        {
            ITEM_CATEGORY cur_button = (ITEM_CATEGORY)map["Button"];
            List<Item> m_shop_item = new List<Item>();
            m_shop_item = (List<Item>)map["shop_item"];
            m_cur_btn_type = (BUTTON_TYPE)map["btn_type"];
            CreateShopList(cur_button, m_shop_item);
        }
        yield return false;
    }

    /// <summary>
    /// chest_num is read before the Button check, so it must be present even when no rebuild
    /// follows. Unlike view_open, any positive count shows the chest badge, since this handler
    /// selects the owned-items tab.
    /// </summary>
    IEnumerator view_my_item_group_btn(Hashtable map)
    {
        m_shop_my_btn_group.ClickOnObject(m_ui_container["my_item_group_btn"].transform);

        int chest_num = (int)map["chest_num"];
        if (chest_num > 0)
        {
            m_chest_collect_tab_group.SetTab(m_ui_container["chest_have_collect_status"].transform);
            m_ui_container["chest_collect_num_label"].text = chest_num.ToString();
        }
        else
        {
            m_chest_collect_tab_group.SetTab(m_ui_container["chest_no_collect_status"].transform);
        }

        if (map["Button"] != null)
        {
            ITEM_CATEGORY cur_button = (ITEM_CATEGORY)map["Button"];
            List<PlayerItem> m_user_item = new List<PlayerItem>();
            m_user_item = (List<PlayerItem>)map["my_item"];
            m_cur_btn_type = (BUTTON_TYPE)map["btn_type"];
            CreateMyItemList(cur_button, m_user_item);
        }
        yield return false;
    }

    /// <summary>
    /// The five category handlers differ only in their button and their fixed ITEM_CATEGORY. The
    /// Tab entry decides whether the shop list or the owned list is rebuilt, and without it only
    /// the highlight moves. btn_type is read only inside that branch, so m_cur_btn_type is
    /// unchanged when Tab is absent.
    /// </summary>
    IEnumerator view_misc_group_btn(Hashtable map)
    {
        m_type_btn_group.ClickOnObject(m_ui_container["misc_group_btn"].transform);
        if (map["Tab"] != null)
        {
            ItemButton.TAB_TYPE cur_tab = (ItemButton.TAB_TYPE)map["Tab"];
            m_cur_btn_type = (BUTTON_TYPE)map["btn_type"];
            if (cur_tab == ItemButton.TAB_TYPE.SHOP)
            {
                List<Item> m_shop_item = new List<Item>();
                m_shop_item = (List<Item>)map["shop_item"];
                CreateShopList(ITEM_CATEGORY.MISC, m_shop_item);
            }
            else
            {
               
                List<PlayerItem> m_user_item = new List<PlayerItem>();
                m_user_item = (List<PlayerItem>)map["my_item"];
                CreateMyItemList(ITEM_CATEGORY.MISC, m_user_item);
            }
        }
        yield return false;
    }

    /// <summary>
    /// This follows the same pattern as view_misc_group_btn, with SPEED_UP as the fixed category.
    /// </summary>
    IEnumerator view_speedup_group_btn(Hashtable map)
    {
        m_type_btn_group.ClickOnObject(m_ui_container["speedup_group_btn"].transform);
        if (map["Tab"] != null)
        {
            ItemButton.TAB_TYPE cur_tab = (ItemButton.TAB_TYPE)map["Tab"];
            m_cur_btn_type = (BUTTON_TYPE)map["btn_type"];
            if (cur_tab == ItemButton.TAB_TYPE.SHOP)
            {
                List<Item> m_shop_item = new List<Item>();
                m_shop_item = (List<Item>)map["shop_item"];
                CreateShopList(ITEM_CATEGORY.SPEED_UP, m_shop_item);
            }
            else
            {
                List<PlayerItem> m_user_item = new List<PlayerItem>();
                m_user_item = (List<PlayerItem>)map["my_item"];
                CreateMyItemList(ITEM_CATEGORY.SPEED_UP, m_user_item);
            }
        }
        yield return false;
    }

    /// <summary>
    /// This follows the same pattern as view_misc_group_btn, with COMBAT as the fixed category.
    /// </summary>
    IEnumerator view_combat_group_btn(Hashtable map)
    {
        m_type_btn_group.ClickOnObject(m_ui_container["combat_group_btn"].transform);
        if (map["Tab"] != null)
        {
            ItemButton.TAB_TYPE cur_tab = (ItemButton.TAB_TYPE)map["Tab"];
            m_cur_btn_type = (BUTTON_TYPE)map["btn_type"];
            if (cur_tab == ItemButton.TAB_TYPE.SHOP)
            {
                List<Item> m_shop_item = new List<Item>();
                m_shop_item = (List<Item>)map["shop_item"];
                CreateShopList(ITEM_CATEGORY.COMBAT, m_shop_item);
            }
            else
            {
                List<PlayerItem> m_user_item = new List<PlayerItem>();
                m_user_item = (List<PlayerItem>)map["my_item"];
                CreateMyItemList(ITEM_CATEGORY.COMBAT, m_user_item);
            }
        }
        yield return false;
    }

    /// <summary>
    /// This follows the same pattern as view_misc_group_btn, with RESOURCE as the fixed category.
    /// </summary>
    IEnumerator view_resource_group_btn(Hashtable map)
    {
        m_type_btn_group.ClickOnObject(m_ui_container["resource_group_btn"].transform);
        if (map["Tab"] != null)
        {
            ItemButton.TAB_TYPE cur_tab = (ItemButton.TAB_TYPE)map["Tab"];
            m_cur_btn_type = (BUTTON_TYPE)map["btn_type"];
            if (cur_tab == ItemButton.TAB_TYPE.SHOP)
            {
                List<Item> m_shop_item = new List<Item>();
                m_shop_item = (List<Item>)map["shop_item"];
                CreateShopList(ITEM_CATEGORY.RESOURCE, m_shop_item);
            }
            else
            {
                List<PlayerItem> m_user_item = new List<PlayerItem>();
                m_user_item = (List<PlayerItem>)map["my_item"];
                CreateMyItemList(ITEM_CATEGORY.RESOURCE, m_user_item);
            }
        }
        yield return false;
    }

    /// <summary>
    /// CHEST is the one category that makes CreateShopList and CreateMyItemList switch to the chest
    /// list and its chest row filler.
    /// </summary>
    IEnumerator view_chest_group_btn(Hashtable map)
    {
        m_type_btn_group.ClickOnObject(m_ui_container["chest_group_btn"].transform);
        if (map["Tab"] != null)
        {
            ItemButton.TAB_TYPE cur_tab = (ItemButton.TAB_TYPE)map["Tab"];
            m_cur_btn_type = (BUTTON_TYPE)map["btn_type"];
            if (cur_tab == ItemButton.TAB_TYPE.SHOP)
            {
                List<Item> m_shop_item = new List<Item>();
                m_shop_item = (List<Item>)map["shop_item"];
                CreateShopList(ITEM_CATEGORY.CHEST, m_shop_item);
            }
            else
            {
                List<PlayerItem> m_user_item = new List<PlayerItem>();
                m_user_item = (List<PlayerItem>)map["my_item"];
                CreateMyItemList(ITEM_CATEGORY.CHEST, m_user_item);
            }
        }
        yield return false;
    }
    
    /// <summary>
    /// This uses the same hide path as view_close: reverse tween when present, otherwise deactivate
    /// the root.
    /// </summary>
    IEnumerator view_item_list_back_btn(Hashtable map)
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
    
    /// <summary>
    /// The whole refresh is skipped while the chest detail page is up, so neither badges nor lists
    /// change then. view_refresh_chest_item updates that page's count instead.
    /// </summary>
    IEnumerator view_refresh(Hashtable map)
    {
        if (!m_ui_container["items_list_page"].active)
        {
            yield break;
        }
        ItemButton.TAB_TYPE cur_tab = (ItemButton.TAB_TYPE)map["Tab"];
        ITEM_CATEGORY cur_button = (ITEM_CATEGORY)map["Button"];
        m_cur_btn_type = (BUTTON_TYPE)map["btn_type"];
        // need_re_pos is optional and defaults to false. It applies only to the owned-items list,
        // while a shop refresh always passes false.
        bool need_re_pos = false;
        if (map.ContainsKey("need_re_pos"))
        {
            need_re_pos = (bool)map["need_re_pos"];
        }

        int chest_num = (int)map["chest_num"];
        if (chest_num > 0)
        {
            m_my_item_collect_tab_group.SetTab(m_ui_container["my_item_have_collect_status"].transform);
            m_ui_container["my_item_collect_num_label"].text = chest_num.ToString();
        }
        else
        {
            m_my_item_collect_tab_group.SetTab(m_ui_container["my_item_no_collect_status"].transform);
        }

        if (chest_num > 0 && cur_tab == ItemButton.TAB_TYPE.MY_ITEM)
        {
            m_chest_collect_tab_group.SetTab(m_ui_container["chest_have_collect_status"].transform);
            m_ui_container["chest_collect_num_label"].text = chest_num.ToString();
        }
        else
        {
            m_chest_collect_tab_group.SetTab(m_ui_container["chest_no_collect_status"].transform);
        }

        if (cur_tab == ItemButton.TAB_TYPE.SHOP)
        {
            List<Item> m_shop_item = new List<Item>();
            m_shop_item = (List<Item>)map["shop_item"];
            CreateShopList(cur_button, m_shop_item, false);
        }
        else if (cur_tab == ItemButton.TAB_TYPE.MY_ITEM)
        {
            List<PlayerItem> m_user_item = new List<PlayerItem>();
            m_user_item = (List<PlayerItem>)map["my_item"];
            CreateMyItemList(cur_button, m_user_item, need_re_pos);
        }
        else
        {
            // For a Tab that is neither SHOP nor MY_ITEM, this only logs. The badges above were
            // already updated, and the lists stay as they were.
            Debug.LogError("[shop]cur_tab error!");
        }

        yield return false;
    }

    /// <summary>
    /// This is shared by every shop path. It cleans loading indicators with BUTTON_TYPE.NONE and
    /// selects the chest or normal tab. Then it points the matching list at its row filler and
    /// sizes it to the item count. re_pos defaults to true; view_refresh and the detail back path
    /// pass false.
    /// </summary>
    void CreateShopList(ITEM_CATEGORY cur_button, List<Item> need_shop_item_list, bool re_pos = true)
    {
        NetParamCtlModel.CleanLoadAnim(m_load_list, BUTTON_TYPE.NONE);
        if (cur_button == ITEM_CATEGORY.CHEST)
        {
            m_item_list_tab_group.SetTab(m_ui_container["chest_item_list_tab"].transform);
        }
        else
        {
            m_item_list_tab_group.SetTab(m_ui_container["normal_item_list_tab"].transform);
        }
        // The list is stored before sizing because the row fillers index m_shop_list by row. The
        // field holds the caller's list object itself, not a copy. An empty list gives a count of
        // 0.
        m_shop_list = need_shop_item_list;
        if (cur_button == ITEM_CATEGORY.CHEST)
        {
            m_chest_item_list.SetDynamic(SetChestShopItemValue);
            m_chest_item_list.SetLayerMaxIdx(m_shop_list.Count, re_pos, false);
        }
        else
        {
            m_normal_item_list.SetDynamic(SetNormalShopItemValue);
            m_normal_item_list.SetLayerMaxIdx(m_shop_list.Count, re_pos, false);
        }
    }

    /// <summary>
    /// This mirrors CreateShopList for owned items: same indicator cleanup and tab choice, but it
    /// stores m_my_item_list and uses the player-item row fillers.
    /// </summary>
    void CreateMyItemList(ITEM_CATEGORY cur_button, List<PlayerItem> need_user_item_list, bool re_pos = true)
    {
        NetParamCtlModel.CleanLoadAnim(m_load_list, BUTTON_TYPE.NONE);
        if (cur_button == ITEM_CATEGORY.CHEST)
        {
            m_item_list_tab_group.SetTab(m_ui_container["my_chest_item_list_tab"].transform);
        }
        else
        {
            m_item_list_tab_group.SetTab(m_ui_container["my_normal_item_list_tab"].transform);
        }
        // Both owned-item lists read this one field, so the category last passed here decides what
        // either filler sees.
        m_my_item_list = need_user_item_list;
        if (cur_button == ITEM_CATEGORY.CHEST)
        {
            m_my_chest_item_list.SetDynamic(SetChestPlayerItemValue);
            m_my_chest_item_list.SetLayerMaxIdx(m_my_item_list.Count, re_pos, false);
        }
        else
        {
            m_my_normal_item_list.SetDynamic(SetNormalPlayerItemValue);
            m_my_normal_item_list.SetLayerMaxIdx(m_my_item_list.Count, re_pos, false);
        }
    }

    /// <summary>
    /// This fills one normal shop row from m_shop_list[idx]. Every widget and the transform name,
    /// which carries the item id through Util.AddParam, is rewritten on each call, so a row shown
    /// for another index keeps no leftover values.
    /// </summary>
    void SetNormalShopItemValue(Transform cur_transform, int idx)
    {
        Item cur_param = m_shop_list[idx];
        cur_transform.name = Util.AddParam(cur_param.m_id) + "normal_item";
        m_ui_container[cur_transform]["item_item_img"].icon = cur_param.m_icon_name;
        m_ui_container[cur_transform]["item_name"].text = cur_param.m_name;
        m_ui_container[cur_transform]["item_desc"].text = cur_param.m_desc;
        m_ui_container[cur_transform]["item_num"].text = DocmData.GetEscLabel(26013, Util.LongValueToCommaString(cur_param.m_own));
        m_ui_container[cur_transform]["gem_info"]["gem_num_desc"].text = Util.LongValueToCommaString(cur_param.m_price);

        // Gray state is reapplied on every fill, so rows that appear while a request for
        // m_cur_btn_type is pending look disabled like the rest of the window.
        RestoreGrayColor[] grays = cur_transform.GetComponentsInChildren<RestoreGrayColor>();
        SetGrayBtn(grays);
        // Example: after a request for item 12, m_last_request_id is 12. Refilling item 12's row
        // keeps its weak-load indicator, while rows for items 7 or 30 have theirs cleared.
        if (cur_param.m_id != m_last_request_id)
        {
            UiUtil.CleanWeakLoad(cur_transform);
        }
    }

    /// <summary>
    /// This grays every given RestoreGrayColor while NetParamCtlModel reports a pending request for
    /// the current button type, and otherwise restores them all. It is all-or-nothing for the set
    /// passed in.
    /// </summary>
    void SetGrayBtn(RestoreGrayColor[] grays)
    {
        if (NetParamCtlModel.IsWaitingForReq(m_cur_btn_type))
        {
            foreach (RestoreGrayColor gray in grays)
            {
                gray.SetGray();
            }
        }
        else
        {
            foreach (RestoreGrayColor gray in grays)
            {
                gray.Reset();
            }
        }
    }

    /// <summary>
    /// Chest rows take their image and click rules from the Chest record that ItemModel returns for
    /// the row's id, rather than from the shop Item. Text and price still come from the Item.
    /// </summary>
    void SetChestShopItemValue(Transform cur_transform, int idx)
    {
        Item cur_param = m_shop_list[idx];
        cur_transform.name = Util.AddParam(cur_param.m_id) + "chest_item";
        m_ui_container[cur_transform]["item_name"].text = cur_param.m_name;
        m_ui_container[cur_transform]["item_desc"].text = cur_param.m_desc;
        m_ui_container[cur_transform]["item_num"].text = DocmData.GetEscLabel(26013, Util.LongValueToCommaString(cur_param.m_own));
        m_ui_container[cur_transform]["gem_info"]["gem_num_desc"].text = Util.LongValueToCommaString(cur_param.m_price);

        Chest cur_chest = ItemModel.GetChestById(cur_param.m_id);
        // The fallback reward shows the chest itself: its id, owned count and icon, with m_type 0.
        Reward model = default(Reward);
        model.m_type = 0;
        model.m_id = cur_chest.m_id;
        model.m_num = cur_chest.m_own;
        model.m_icon_name = cur_chest.m_icon_name;
        // For function_type 4 the chest's first listed reward is shown instead, so such a chest
        // needs a non-empty m_reward_list. Indexing [0] on an empty List throws.
        if (cur_chest.m_function_type == 4)
        {
            m_ui_container[cur_transform]["item_item_img"].reward = cur_chest.m_reward_list[0];
        }
        else
        {
            m_ui_container[cur_transform]["item_item_img"].reward = model;
        }

        // Only function_type 1 shows the forward button and makes the whole row clickable; every
        // other type hides the button and turns row clicks off.
        if (cur_chest.m_function_type != 1)
        {
            m_ui_container[cur_transform]["item_forword_button"].active = false;
            UiUtil.SetClickable(m_ui_container[cur_transform].transform, false);
        }
        else
        {
            m_ui_container[cur_transform]["item_forword_button"].active = true;
            UiUtil.SetClickable(m_ui_container[cur_transform].transform, true);
        }
        // These calls come after the row-level setting, so whatever that set, the image ends up
        // not clickable and the buy button clickable.
        UiUtil.SetClickable(m_ui_container[cur_transform]["item_item_img"].transform, false);
        UiUtil.SetClickable(m_ui_container[cur_transform]["buy_btn"].transform, true);
        RestoreGrayColor[] grays = cur_transform.GetComponentsInChildren<RestoreGrayColor>();
        SetGrayBtn(grays);
        if (cur_param.m_id != m_last_request_id)
        {
            UiUtil.CleanWeakLoad(cur_transform);
        }
    }

    /// <summary>
    /// This is the owned-item counterpart of SetNormalShopItemValue. It has no price, and
    /// can_use_status is visible exactly when m_can_use_direct is true.
    /// </summary>
    void SetNormalPlayerItemValue(Transform cur_transform, int idx)
    {
        PlayerItem cur_param = m_my_item_list[idx];
        cur_transform.name = Util.AddParam(cur_param.m_id) + "normal_item";
        m_ui_container[cur_transform]["item_item_img"].icon = cur_param.m_icon_name;
        m_ui_container[cur_transform]["item_name"].text = cur_param.m_name;
        m_ui_container[cur_transform]["item_desc"].text = cur_param.m_desc;
        m_ui_container[cur_transform]["item_num"].text = DocmData.GetEscLabel(26013, Util.LongValueToCommaString(cur_param.m_own));
        if (cur_param.m_can_use_direct)
        {
            m_ui_container[cur_transform]["can_use_status"].selfActive = true;
        }
        else
        {
            m_ui_container[cur_transform]["can_use_status"].selfActive = false;
        }
        RestoreGrayColor[] grays = cur_transform.GetComponentsInChildren<RestoreGrayColor>();
        SetGrayBtn(grays);
        if (cur_param.m_id != m_last_request_id)
        {
            UiUtil.CleanWeakLoad(cur_transform);
        }
    }

    /// <summary>
    /// Owned chest rows combine both sources. Text and the can-use flag come from the player item,
    /// and function_type from the Chest record decides the forward button, the image reward and the
    /// use button caption.
    /// </summary>
    void SetChestPlayerItemValue(Transform cur_transform, int idx)
    {
        PlayerItem cur_param = m_my_item_list[idx];
        cur_transform.name = Util.AddParam(cur_param.m_id) + "chest_item";
        if (cur_param.m_can_use_direct)
        {
            m_ui_container[cur_transform]["can_use_status"].selfActive = true;
        }
        else
        {
            m_ui_container[cur_transform]["can_use_status"].selfActive = false;
        }
        m_ui_container[cur_transform]["item_item_img"].icon = cur_param.m_icon_name;
        m_ui_container[cur_transform]["item_name"].text = cur_param.m_name;
        m_ui_container[cur_transform]["item_desc"].text = cur_param.m_desc;
        m_ui_container[cur_transform]["item_num"].text = DocmData.GetEscLabel(26013, Util.LongValueToCommaString(cur_param.m_own));

        Chest player_chest = ItemModel.GetChestById(cur_param.m_id);
        Reward model = default(Reward);
        model.m_type = 0;
        model.m_id = player_chest.m_id;
        model.m_num = player_chest.m_own;
        model.m_icon_name = player_chest.m_icon_name;
        if (player_chest.m_function_type != 1)
        {
            m_ui_container[cur_transform]["item_forword_button"].active = false;
            UiUtil.SetClickable(m_ui_container[cur_transform].transform, false);
        }
        else
        {
            m_ui_container[cur_transform]["item_forword_button"].active = true;
            UiUtil.SetClickable(m_ui_container[cur_transform].transform, true);
        }
        // Both branches turn off image clicks; only the shown reward differs. Type 4 has the same
        // need for a non-empty reward list as in the shop chest row.
        if (player_chest.m_function_type == 4)
        {
            m_ui_container[cur_transform]["item_item_img"].reward = player_chest.m_reward_list[0];
            m_ui_container[cur_transform]["item_item_img"].clickable = false;
        }
        else
        {
            m_ui_container[cur_transform]["item_item_img"].reward = model;
            m_ui_container[cur_transform]["item_item_img"].clickable = false;
        }
        UiUtil.SetClickable(m_ui_container[cur_transform]["use_btn"].transform, true);
        // The use button stays clickable for every chest type; only its caption depends on
        // function_type, with 10 taking a separate label.
        if (player_chest.m_function_type == 10)
        {
            m_ui_container[cur_transform]["use_btn"]["use_button_desc"].text = DocmData.GetLabel(66037);
        }
        else
        {
            m_ui_container[cur_transform]["use_btn"]["use_button_desc"].text = DocmData.GetLabel(26014);
        }
        RestoreGrayColor[] grays = cur_transform.GetComponentsInChildren<RestoreGrayColor>();
        SetGrayBtn(grays);
        if (cur_param.m_id != m_last_request_id)
        {
            UiUtil.CleanWeakLoad(cur_transform);
        }
    }
    
    /// <summary>
    /// This redraws the list page after leaving chest detail: the chest category is highlighted and
    /// badges come from chest_num. The chest list for the current Tab is rebuilt with re_pos false
    /// rather than the category handlers' default true. As in view_open, any Tab other than SHOP
    /// counts as owned items.
    /// </summary>
    IEnumerator view_items_chest_detail_back_btn(Hashtable map)
    {
        m_page_list_tab_group.SetTab(m_ui_container["items_list_page"].transform);
        m_type_btn_group.ClickOnObject(m_ui_container["chest_group_btn"].transform);
        
        ItemButton.TAB_TYPE cur_tab = (ItemButton.TAB_TYPE)map["Tab"];


        int chest_num = (int)map["chest_num"];
        if (chest_num > 0)
        {
            m_my_item_collect_tab_group.SetTab(m_ui_container["my_item_have_collect_status"].transform);
            m_ui_container["my_item_collect_num_label"].text = chest_num.ToString();
        }
        else
        {
            m_my_item_collect_tab_group.SetTab(m_ui_container["my_item_no_collect_status"].transform);
        }

        if (chest_num > 0 && cur_tab == ItemButton.TAB_TYPE.MY_ITEM)
        {
            m_chest_collect_tab_group.SetTab(m_ui_container["chest_have_collect_status"].transform);
            m_ui_container["chest_collect_num_label"].text = chest_num.ToString();
        }
        else
        {
            m_chest_collect_tab_group.SetTab(m_ui_container["chest_no_collect_status"].transform);
        }

        if (cur_tab == ItemButton.TAB_TYPE.SHOP)
        {
            m_shop_my_btn_group.ClickOnObject(m_ui_container["shop_group_btn"].transform);
            List<Item> m_shop_item = new List<Item>();
            m_shop_item = (List<Item>)map["shop_item"];
            CreateShopList(ITEM_CATEGORY.CHEST, m_shop_item, false);
        }
        else
        {
            m_shop_my_btn_group.ClickOnObject(m_ui_container["my_item_group_btn"].transform);
            List<PlayerItem> m_user_item = new List<PlayerItem>();
            m_user_item = (List<PlayerItem>)map["my_item"];
            CreateMyItemList(ITEM_CATEGORY.CHEST, m_user_item, false);
        }
        yield return false;
    }

    /// <summary>
    /// This shows the detail page for the Chest in the map. On the shop tab the buy state shows
    /// m_sale_price. Otherwise the player item from ItemModel decides between the can-open and
    /// can-not-open states through m_can_use_direct.
    /// </summary>
    IEnumerator view__d_chest_item(Hashtable map)
    {
        m_page_list_tab_group.SetTab(m_ui_container["items_chest_detail_page"].transform);
        Chest cur_chest = (Chest)map["Chest"];
        ItemButton.TAB_TYPE cur_tab = (ItemButton.TAB_TYPE)map["Tab"];
        m_ui_container["chest_item_img"].icon = cur_chest.m_icon_name;
        m_ui_container["chest_desc"].text = cur_chest.m_desc;
        m_ui_container["chest_name"].text = cur_chest.m_name;
        m_ui_container["chest_num"].text = DocmData.GetEscLabel(26013, Util.LongValueToCommaString(cur_chest.m_own));
        if (cur_tab == ItemButton.TAB_TYPE.SHOP)
        {
            m_chest_btn_status_tab_group.SetTab(m_ui_container["chest_can_buy_status"].transform);
            m_ui_container["chest_can_buy_status"]["gem_info"]["gem_num_desc"].text = Util.LongValueToCommaString(cur_chest.m_sale_price);
            DataUtil.SetBtnInnerInfo(m_ui_container["chest_can_buy_status"]["gem_info"].transform);
        }
        else
        {
            m_chest_btn_status_tab_group.SetTab(m_ui_container["chest_can_open_status"].transform);
            PlayerItem cur_item = ItemModel.GetPlayerItemById(cur_chest.m_id);
            if (cur_item.m_can_use_direct)
            {
                m_chest_btn_status_tab_group.SetTab(m_ui_container["chest_can_open_status"].transform);
            }
            else
            {
                m_chest_btn_status_tab_group.SetTab(m_ui_container["chest_can_not_open_status"].transform);
            }
        }
        SetRewardDetail(cur_chest);
        // Grays across the whole window, not only the detail page, according to the pending
        // request for m_cur_btn_type.
        RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
        SetGrayBtn(grays);
        yield return false;
    }

    /// <summary>
    /// This is a lighter update for the open detail page: only the owned count and gray state
    /// change, while name, rewards and action state are kept.
    /// </summary>
    IEnumerator view_refresh_chest_item(Hashtable hash_param)
    {
        Chest cur_chest = (Chest)hash_param["Chest"];

        m_ui_container["chest_num"].text = DocmData.GetEscLabel(26013, Util.LongValueToCommaString(cur_chest.m_own));
        RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
        SetGrayBtn(grays);
        yield break;
    }
    /// <summary>
    /// The reward list is stored first because SetRewardItemValue indexes m_reward_list by
    /// position. One title row comes from pool template 0 and Count reward rows from template 1,
    /// all collected into new_item_list.
    /// </summary>
    void SetRewardDetail(Chest detail)
    {
        m_reward_list = detail.m_reward_list;
        List<Transform> new_item_list = new List<Transform>();
        m_reward_item_list.GopInstantiate(1, ref new_item_list, 0, true);
        m_reward_item_list.GopInstantiate(m_reward_list.Count, ref new_item_list, 1);
        for (int idx = 0; idx < new_item_list.Count; idx++)
        {
            SetRewardItemValue(new_item_list[idx], idx);
        }
    }
    
    /// <summary>
    /// idx must lie within m_reward_list, which SetRewardDetail sets just before calling this.
    /// </summary>
    void SetRewardItemValue(Transform trans_root,int idx)
    {
        Reward cur_reward = m_reward_list[idx];
        m_ui_container[trans_root]["item_name"].text = cur_reward.m_name;
        m_ui_container[trans_root]["item_total_num"].text = DocmData.GetEscLabel(62, cur_reward.m_num.ToString());
        m_ui_container[trans_root]["item_desc"].text = cur_reward.m_desc;
        RewardUtil.SetReward(m_ui_container[trans_root]["chest_item_img"].transform, cur_reward);
    }
        
    //购买物品/宝箱请求之前，把按钮变灰防止进程卡住后按钮无法恢复，并保存last_request_id,用于当下次请求之后清除弱网络监控menu
    void SetBtnGrayRequest(Hashtable map)
    {
        // The map must hold the pressed button's Transform under button and an int under
        // last_select_id; a missing last_select_id throws on unboxing.
        Transform rquest_btn = (Transform)map["button"];
        m_last_request_id = (int)map["last_select_id"];
        // The parameterless GetComponentsInChildren skips inactive objects, so this grays every
        // active RestoreGrayColor in the window, not just the pressed button's row.
        RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
        foreach (RestoreGrayColor gray in grays)
        {
            gray.SetGray();
        }

        // Bounds are measured before the button is hidden, because NGUI's relative widget bounds
        // skip inactive widgets by default and would miss the button afterwards.
        Bounds rc = NGUIMath.CalculateRelativeWidgetBounds(rquest_btn);

        m_ui_container[rquest_btn].active = false;
        
        // The indicator is placed under the button's parent at the button's local position and
        // sized by the measured bounds, taking the hidden button's place.
        GameObject load =  UiUtil.LoadWeadLoad(m_ui_container[rquest_btn].parent, rquest_btn.localPosition, rc);
        // Any indicator already stored for this type is cleaned first, since Dictionary.Add would
        // throw on the existing key.
        NetParamCtlModel.CleanLoadAnim(m_load_list, m_cur_btn_type);
        m_load_list.Add(m_cur_btn_type, load);
    }

    /// <summary>
    ///page上的按钮数据恢复，弱网络控制menu的恢复
    /// 1.弱网络显示goto_weak_status_by_request_state时，会把其他按钮置灰并清除load动画
    /// 2.弱网络显示goto_weak_status_after_timeout时，只会清除load动画
    /// 3.事件返回时，通过msg.type（BUTTON_TYPE）判断当前异常按钮状态并恢复，此时清除正在load的动画
    /// </summary>
    IEnumerator view_reset_btn(Hashtable map)
    {
        //传入的BUTTON_TYPE
        SeqType type = (SeqType)map["type"];
        
        // Only a reply for the current button type resets grays and shows its button again. Other
        // types leave the UI alone but still have their indicator cleaned below. Passing false
        // skips inactive objects, so widgets hidden now keep their gray until a row fill runs
        // SetGrayBtn.
        if (m_cur_btn_type == type.m_type)
        {
            RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>(false);
            foreach (RestoreGrayColor gray in grays)
            {
                gray.Reset();
            }
            // m_btn may be null, in which case only the gray state is restored.
            if (type.m_btn != null)
            {
                m_ui_container[type.m_btn].active = true;
            }

        }
        NetParamCtlModel.CleanLoadAnim(m_load_list, type.m_type);
        yield break;
    }

    /// <summary>
    /// Each request handler writes is_scene_camera into the caller's map and then grays and swaps
    /// the pressed button. Hashtable.Add throws on an existing key, hence the remove first. This
    /// class never reads the flag; it stays in the map the caller passed.
    /// </summary>
    void view_buy_btn_callback(Hashtable map)
    {
        if (map.ContainsKey("is_scene_camera"))
        {
            map.Remove("is_scene_camera");
        }
        map.Add("is_scene_camera", false);
        SetBtnGrayRequest(map);
    }

    /// <summary>
    /// This is the same as view_buy_btn_callback, with is_scene_camera false.
    /// </summary>
    void view_chest_buy_btn_callback(Hashtable map)
    {
        if (map.ContainsKey("is_scene_camera"))
        {
            map.Remove("is_scene_camera");
        }
        map.Add("is_scene_camera", false);
        SetBtnGrayRequest(map);
    }
    
    /// <summary>
    /// This is the same as view_buy_btn_callback, with is_scene_camera false.
    /// </summary>
    void view_use_btn(Hashtable map)
    {
        if (map.ContainsKey("is_scene_camera"))
        {
            map.Remove("is_scene_camera");
        }
        map.Add("is_scene_camera", false);
        SetBtnGrayRequest(map);
    }

    /// <summary>
    /// This is the same as view_buy_btn_callback, with is_scene_camera false.
    /// </summary>
    void view_open_equipment_chest_callback(Hashtable map)
    {
        if (map.ContainsKey("is_scene_camera"))
        {
            map.Remove("is_scene_camera");
        }
        map.Add("is_scene_camera", false);
        SetBtnGrayRequest(map);
    }

    /// <summary>
    /// This is the same as view_buy_btn_callback, with is_scene_camera false.
    /// </summary>
    void view_confirm_use(Hashtable map)
    {
        if (map.ContainsKey("is_scene_camera"))
        {
            map.Remove("is_scene_camera");
        }
        map.Add("is_scene_camera", false);
        SetBtnGrayRequest(map);
    }

    /// <summary>
    /// This is the only handler that sets is_scene_camera to true; the graying and indicator
    /// handling are the same as the others.
    /// </summary>
    void view_chest_open_btn(Hashtable map)
    {
        if (map.ContainsKey("is_scene_camera"))
        {
            map.Remove("is_scene_camera");
        }
        map.Add("is_scene_camera", true);
        SetBtnGrayRequest(map);
    }
}
