/*
 * Shows what a chest gives when opened, on several tab pages held in one TabGroup so that only one
 * page shows at a time. view_init prepares the widgets and binds two dynamic scroll lists. Their
 * row callbacks read m_need_reward_list, so each page setter fills that shared list before passing
 * its count to the scroll list. Every view_* entry ends by removing the loading widget, then
 * graying or restoring all RestoreGrayColor buttons depending on whether a SHOP_CHEST_USE request
 * is pending. A button press grays everything and replaces the pressed button with a loading
 * widget, and view_reset_btn undoes this when the reply arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class OpenItemView : WindowBaseView
{
    private const BUTTON_TYPE m_cur_btn_type = BUTTON_TYPE.SHOP_CHEST_USE;

    private UIPlayTween m_play_tween;
    /// <summary>
    /// Tabs are added in a fixed order in view_init and selected later by name through SetTab.
    /// </summary>
    private TabGroup m_open_item_tab_group = new TabGroup();
    /// <summary>
    /// Feeds open_moreitem_page, while m_get_more_reward_list feeds get_moreitem_page; both draw
    /// their rows from m_need_reward_list.
    /// </summary>
    private DynamicScrollObjList m_reward_list = new DynamicScrollObjList();
    private DynamicScrollObjList m_get_more_reward_list = new DynamicScrollObjList();
    /// <summary>
    /// Kept so the row callbacks can read the chest id for IsOpenChestAdvance after the page setter
    /// has returned.
    /// </summary>
    private RewardShowBrief m_reward_brief;
    /// <summary>
    /// Shared row source for both scroll lists. It is cleared on open and close and refilled by
    /// GetMoreItemPage and SetOpenMoreItemPage.
    /// </summary>
    private List<Reward> m_need_reward_list = null;

	/// <summary>
	/// The one loading widget currently shown in place of a pressed button.
	/// </summary>
	private GameObject m_load_anim;
    /// <summary>
    /// Passed to Prepare before any page is looked up by name in view_init.
    /// </summary>
    static string[] needAddWidgetObj = new string[]{
        "openitem_page",
        "open_moreitem_page",
        "open_oneitem_page",
        "get_moreitem_page",
        "open_head_image_page",
    };
    public override void view_init(Hashtable hash_param)
    {
        base.view_init(hash_param);
        // Must run before any m_ui_container lookup below.
        this.m_ui_container.Prepare(needAddWidgetObj);
        this.m_play_tween = this.m_trans.GetComponent<UIPlayTween>();
        // The tween targets the window root, so Play(true) and Play(false) animate the whole
        // window in and out.
        this.m_play_tween.tweenTarget = this.m_trans.gameObject;            

        this.m_open_item_tab_group.AddTab(this.m_ui_container["openitem_page"].transform);
        this.m_open_item_tab_group.AddTab(this.m_ui_container["open_moreitem_page"].transform);
        this.m_open_item_tab_group.AddTab(this.m_ui_container["open_oneitem_page"].transform);
        this.m_open_item_tab_group.AddTab(this.m_ui_container["get_moreitem_page"].transform);
        this.m_open_item_tab_group.AddTab(this.m_ui_container["open_head_image_page"].transform);
        this.m_open_item_tab_group.AddTab(this.m_ui_container["open_decoration_page"].transform);


        // Each list is given its panel, its row root and the callback that fills one row by index.
        this.m_reward_list.Init(this.m_ui_container["open_moreitem_page"]["chest_list_panel"].transform, this.m_ui_container["open_moreitem_page"]["chest_list_root"].transform, this.SetRewardListValue);
        this.m_get_more_reward_list.Init(this.m_ui_container["get_moreitem_page"]["chest_list_panel"].transform, this.m_ui_container["get_moreitem_page"]["chest_list_root"].transform, this.SetGetMoreRewardListValue);

        // Created here so view_open and view_close can always Clear it.
        this.m_need_reward_list = new List<Reward>();
    }

    public override IEnumerator view_open(Hashtable hash_param)
    {

        // The window is made clickable and active before the tween plays forward, so it is visible
        // while animating in.
        UiUtil.SetClickable(this.m_trans, true);
        this.m_ui_container[this.m_trans].active = true;
        this.m_play_tween.Play(true);

        // page_state is always 0, so view_open always shows the openitem page through
        // SetOpenitemPage.
        int page_state = 0;
        page_state = 0;
        // Drops rewards left over from an earlier opening, so no scroll row can index stale data.
        this.m_need_reward_list.Clear();
        switch (page_state)
        {
            case (int)OpenItemPageState.Openitem:
                {
                    this.SetOpenitemPage(hash_param);
                }
                break;
        }
        // Removes any loading widget left from an earlier request, then syncs the button gray
        // state with the pending request.
        this.CleanLoadAnim();
        RestoreGrayColor[] grays = this.m_trans.GetComponentsInChildren<RestoreGrayColor>();
        this.SetGrayBtn(grays);

        yield break;
    }

    private void SetGrayBtn(RestoreGrayColor[] grays)
    {
        // While a SHOP_CHEST_USE request is pending, every RestoreGrayColor under the window is
        // grayed. Otherwise all are reset, so reopening mid-request keeps the buttons gray.
        if (NetParamCtlModel.IsWaitingForReq(BUTTON_TYPE.SHOP_CHEST_USE))
        {
            foreach (var gray in grays)
            {
                gray.SetGray();
            }
        }
        else
        {
            foreach (var gray in grays)
            {
                gray.Reset();
            }
        }

    }
    public override IEnumerator view_close(Hashtable hash_param)
    {
        // With a tween the window animates out; without one it is hidden at once.
        if (this.m_play_tween != null)
            this.m_play_tween.Play(false);
        else
            this.m_ui_container[this.m_trans].active = false;
        this.m_need_reward_list.Clear();
        yield break;
    }
    public void view_open_oneitem_page(Hashtable hash_param)
    {
        RewardShowBrief reward_brief = (RewardShowBrief)hash_param["reward_brief"];
        // More than one reward shows the list page; one or none shows the single page. For
        // example, 3 rewards go to GetMoreItemPage and 1 goes to SetOpenOneItemPage.
        if (reward_brief.m_reward_list.Count > 1)
        {
            GetMoreItemPage(hash_param);
        }
        else
        {
            SetOpenOneItemPage(hash_param);
        }
        this.CleanLoadAnim();
        RestoreGrayColor[] grays = this.m_trans.GetComponentsInChildren<RestoreGrayColor>();
        this.SetGrayBtn(grays);
    }
    public void view_open_moreitem_page(Hashtable hash_param)
    {
        int open_num = (int)hash_param["open_num"];
        // Label 26036 is filled with the number of chests opened, taken from "open_num".
        this.m_ui_container["open_moreitem_page"]["content_desc"].text = DocmData.GetEscLabel(26036, open_num.ToString());
        SetOpenMoreItemPage(hash_param);
        this.CleanLoadAnim();
        RestoreGrayColor[] grays = this.m_trans.GetComponentsInChildren<RestoreGrayColor>();
        this.SetGrayBtn(grays);
    }

    public void view_open_moreitem_desc(Hashtable hash_param)
    {
        RewardShowBrief reward_brief = (RewardShowBrief)hash_param["reward_brief"];

        // Writes into open_oneitem_page's button area without switching tabs, so it only changes
        // the page already shown.
        string tab = "open_oneitem_page";
        this.m_ui_container[tab]["two_btn_status"].SetTab();
        Reward reward = new Reward();
        Item item = new Item();
        // Takes the first item in the chest's open list that the player owns. If none is owned,
        // the last item checked is kept, and with an empty list the default Item and Reward stay.
        for (int i = 0; i < reward_brief.m_chest.m_open_item_list.Count; i++)
        {
            item = ItemModel.GetItemById(reward_brief.m_chest.m_open_item_list[i]);
            reward = ItemModel.GetOtherReward(item);
            if (item.m_own > 0)
                break;
        }
        // The open count is the smaller of the item's reward count and the chests owned. For
        // example, a reward count of 10 with 3 chests owned gives 3.
        int open_num = reward.m_num <= reward_brief.m_chest.m_own ? reward.m_num : reward_brief.m_chest.m_own;
        // With no item owned, the buy-and-use button shows the item price; otherwise the open-all
        // button shows the owned count.
        if (item.m_own == 0)
        {
            this.m_ui_container[tab]["two_btn_status"]["buy_and_use_btn"].SetTab();
            this.m_ui_container[tab]["two_btn_status"]["buy_and_use_btn"]["price_desc"].text = Util.LongValueToCommaString(item.m_price);
            this.m_ui_container[tab]["two_btn_status"]["buy_and_use_btn"]["lb"].text = DocmData.GetEscLabel(26028, open_num.ToString());
            DataUtil.SetBtnInnerInfo(this.m_ui_container[tab]["two_btn_status"]["buy_and_use_btn"]["gem_info"].transform);
        }
        else
        {
            this.m_ui_container[tab]["two_btn_status"]["open_all_btn"].SetTab();
            this.m_ui_container[tab]["two_btn_status"]["open_all_btn"]["lb"].text = DocmData.GetEscLabel(26028, open_num.ToString());
            this.m_ui_container[tab]["two_btn_status"]["open_all_btn"]["own_desc"].text = DocmData.GetEscLabel(38, Util.LongValueToCommaString(item.m_own));
            DataUtil.SetBtnInnerInfo(this.m_ui_container[tab]["two_btn_status"]["open_all_btn"]["item_info"].transform);
        }
        this.CleanLoadAnim();
        RestoreGrayColor[] grays = this.m_trans.GetComponentsInChildren<RestoreGrayColor>();
        this.SetGrayBtn(grays);
    }

    public void view_open_head_image_page(Hashtable hash_param)
    {
        this.m_open_item_tab_group.SetTab("open_head_image_page");
        this.SetHeadImageItem(hash_param);
        this.CleanLoadAnim();
        RestoreGrayColor[] grays = this.m_trans.GetComponentsInChildren<RestoreGrayColor>();
        this.SetGrayBtn(grays);
    }

    public void view_open_decoration_page(Hashtable hash_param)
    {
        this.m_open_item_tab_group.SetTab("open_decoration_page");
        this.SetDecorationItem(hash_param);
        this.CleanLoadAnim();
        RestoreGrayColor[] grays = this.m_trans.GetComponentsInChildren<RestoreGrayColor>();
        this.SetGrayBtn(grays);
    }

    /// <summary>
    /// Fills the openitem page from the chest id alone, looking the chest up through ItemModel
    /// instead of using a reward brief.
    /// </summary>
    private void SetOpenitemPage(Hashtable hash_param)
    {
        int chest_id = (int)hash_param["chest_id"];
        string tab = "openitem_page";
        this.m_open_item_tab_group.SetTab(tab);
        Chest chest = ItemModel.GetChestById(chest_id);
        Item item = new Item();
        Reward reward = new Reward();
        // Same owned-item scan as the other setters: it stops at the first owned item, or else
        // ends on the last item.
        for (int i = 0; i < chest.m_open_item_list.Count; i++)
        {
            item = ItemModel.GetItemById(chest.m_open_item_list[i]);
            reward = ItemModel.GetOtherReward(item);
            if (item.m_own > 0)
                break;
        }
        this.m_ui_container[tab]["pop_window_frame"]["window_title_desc"].text = DocmData.GetLabel(49234);

        // Label 26027 gets chest count, chest name and item name joined with "&".
        this.m_ui_container[tab]["pop_window_frame"]["content_desc"].text = DocmData.GetEscLabel(26027, chest.m_own + "&" + chest.m_name + "&" + item.m_name);
        // For example, a reward count of 10 with 25 chests owned gives 10.
        int open_num = reward.m_num <= chest.m_own ? reward.m_num : chest.m_own;

        this.m_ui_container[tab]["info_root"]["open_all_btn"]["lb"].text = DocmData.GetEscLabel(26028, open_num.ToString());

        this.m_ui_container[tab]["info_root"]["own_desc"].text = DocmData.GetEscLabel(49238, item.m_own.ToString());
        DataUtil.SetBtnInnerInfo(this.m_ui_container[tab]["info_root"]["item_info"].transform);
    }

    /// <summary>
    /// Fills m_need_reward_list and get_moreitem_page from the reward brief, then picks one of four
    /// button states from the chest count.
    /// </summary>
    public void GetMoreItemPage(Hashtable hash_param)
    {
        this.m_need_reward_list.Clear();
        RewardShowBrief reward_brief = (RewardShowBrief)hash_param["reward_brief"];
        this.m_reward_brief = reward_brief;
        // Every reward is copied, whatever its m_num, since both branches add it.
        for (int i = 0, max = this.m_reward_brief.m_reward_list.Count; i < max; i++)
        {

            if (this.m_reward_brief.m_reward_list[i].m_num == 1)
            {
                this.m_need_reward_list.Add(this.m_reward_brief.m_reward_list[i]);
            }
            else
            {
                this.m_need_reward_list.Add(this.m_reward_brief.m_reward_list[i]);
            }

        }
        string tab = "get_moreitem_page";
        this.m_open_item_tab_group.SetTab(tab);
        Chest chest = reward_brief.m_chest;
        Item item = new Item();
        Reward reward = new Reward();
        for (int i = 0; i < chest.m_open_item_list.Count; i++)
        {
            item = ItemModel.GetItemById(chest.m_open_item_list[i]);
            reward = ItemModel.GetOtherReward(item);
            if (item.m_own > 0)
                break;
        }
        this.m_ui_container[tab]["content_desc"].text = chest.m_name;

        bool is_show = item.m_is_show;
        
        // More than one chest shows the open-many state if the item is shown or owned, else
        // not-on-sale. Exactly one chest shows the open-one state. Zero or fewer shows
        // cant_open_status.
        if (chest.m_own > 1)
        {
            if (is_show || item.m_own > 0)
            {
                this.m_ui_container[tab]["can_open_moreitem_status"].SetTab();
                // For example, 5 chests with a reward count of 10 gives 5.
                int open_num = chest.m_own <= reward.m_num ? chest.m_own : reward.m_num;
                // With no item owned, the buy button replaces open-all; only one of the two stays
                // active.
                if (item.m_own == 0)
                {
                    this.m_ui_container[tab]["can_open_moreitem_status"]["buy_and_use_btn"].active = true;
                    this.m_ui_container[tab]["can_open_moreitem_status"]["open_all_btn"].active = false;
                    this.m_ui_container[tab]["can_open_moreitem_status"]["buy_and_use_btn"]["lb"].text = DocmData.GetEscLabel(26028, open_num.ToString());
                    this.m_ui_container[tab]["can_open_moreitem_status"]["buy_and_use_btn"]["price_desc"].text = Util.LongValueToCommaString(item.m_price);
                    DataUtil.SetBtnInnerInfo(this.m_ui_container[tab]["can_open_moreitem_status"]["buy_and_use_btn"]["gem_info"].transform);
                }
                else
                {
                    this.m_ui_container[tab]["can_open_moreitem_status"]["open_all_btn"].active = true;
                    this.m_ui_container[tab]["can_open_moreitem_status"]["buy_and_use_btn"].active = false;
                    this.m_ui_container[tab]["can_open_moreitem_status"]["open_all_btn"]["lb"].text = DocmData.GetEscLabel(26028, open_num.ToString());
                    this.m_ui_container[tab]["can_open_moreitem_status"]["open_all_btn"]["own_desc"].text = Util.LongValueToCommaString(item.m_own);
                    this.m_ui_container[tab]["can_open_moreitem_status"]["open_all_btn"]["item_icon"].icon = item.m_icon_name;
                    DataUtil.SetBtnInnerInfo(this.m_ui_container[tab]["can_open_moreitem_status"]["open_all_btn"]["item_info"].transform);
                }
            }
            else
            {
                this.m_ui_container[tab]["item_not_onsale_status"].SetTab();
            }
        }
        else if (chest.m_own == 1)
        {
            this.m_ui_container[tab]["cant_open_moreitem_status"].SetTab();
            // This label uses the reward count directly, not the smaller value used in the
            // many-chests branch.
            this.m_ui_container[tab]["cant_open_moreitem_status"]["open_all_btn"]["lb"].text = DocmData.GetEscLabel(26028, reward.m_num.ToString());
            if (item.m_own > 0)
            {
                this.m_ui_container[tab]["cant_open_moreitem_status"]["open_all_btn"]["gem_status"].active = false;
                this.m_ui_container[tab]["cant_open_moreitem_status"]["open_all_btn"]["own_status"].active = true;
                this.m_ui_container[tab]["cant_open_moreitem_status"]["open_all_btn"]["own_status"]["item_icon"].icon = item.m_icon_name;
                this.m_ui_container[tab]["cant_open_moreitem_status"]["open_all_btn"]["own_status"]["own_desc"].text = Util.LongValueToCommaString(item.m_own);

            }
            else
            {
                // With one chest and no item owned, the not-on-sale state replaces the open-one
                // state set above.
                this.m_ui_container[tab]["item_not_onsale_status"].SetTab();
            }
        }
        else
        {
            this.m_ui_container[tab]["cant_open_status"].SetTab();
        }
        // Set for every branch, including the zero-chest state.
        this.m_ui_container[tab]["chest_left_desc"].text = DocmData.GetEscLabel(26035, Util.LongValueToCommaString(chest.m_own));
        // The row callbacks index m_need_reward_list, so the count given here matches the list
        // just filled.
        this.m_get_more_reward_list.SetLayerMaxIdx(this.m_need_reward_list.Count);
    }

    /// <summary>
    /// Does nothing while openitem_page is active. Once the page is hidden, it cancels its own
    /// repeating Invoke.
    /// </summary>
    private void UpdateOpenitemPage()
    {
        if (!this.m_ui_container["openitem_page"].active)
        {
            this.CancelInvoke("UpdateOpenitemPage");
            return;
        }
    }

    /// <summary>
    /// Shows a single reward and picks the button state from the number of chests owned.
    /// </summary>
    public void SetOpenOneItemPage(Hashtable hash_param)
    {
        RewardShowBrief reward_brief = (RewardShowBrief)hash_param["reward_brief"];

        this.m_reward_brief = reward_brief;
        string tab = "open_oneitem_page";
        this.m_open_item_tab_group.SetTab(tab);
        Chest chest = reward_brief.m_chest;
        Item item = new Item();
        Reward reward = new Reward();
        for (int i = 0; i < chest.m_open_item_list.Count; i++)
        {
            item = ItemModel.GetItemById(chest.m_open_item_list[i]);
            reward = ItemModel.GetOtherReward(item);
            if (item.m_own > 0)
                break;
        }
        // 10 or more chests shows the open-many hint unless the item is neither shown nor owned. 0
        // chests shows no buttons. 1 to 9 chests shows one button with the hint hidden.
        if (chest.m_own >= 10)
        {
            this.m_ui_container[tab]["one_btn_status"].SetTab();
            if (!item.m_is_show && item.m_own == 0)
            {
                this.m_ui_container[tab]["info_root"]["open_moreitem_desc"].active = false;
            }
            else
            {
                this.m_ui_container[tab]["info_root"]["open_moreitem_desc"].active = true;
            }
        }
        else if (chest.m_own == 0)
        {
            this.m_ui_container[tab]["no_btn_status"].SetTab();
        }
        else
        {
            this.m_ui_container[tab]["one_btn_status"].SetTab();
            this.m_ui_container[tab]["info_root"]["open_moreitem_desc"].active = false;
        }
        // Only the first reward is drawn; an empty list leaves reward_root as it was.
        if (reward_brief.m_reward_list.Count > 0)
        {
            this.m_ui_container[tab]["chest_left_desc"].text = DocmData.GetEscLabel(26035, Util.LongValueToCommaString(chest.m_own));
            Reward current_reward = reward_brief.m_reward_list[0];
            // Random hero-point rewards are drawn through RewardUtil.SetReward; other types are
            // assigned to the icon directly.
            if (current_reward.m_type == (int)ENUM_AWARD_TYPE.HERO_POINT_RANDOM)
            {
                RewardUtil.SetReward(m_ui_container[tab]["reward_root"]["reward_icon"].transform, reward_brief.m_reward_list[0], true ,true, true);
            }
            else
            {
                this.m_ui_container[tab]["reward_root"]["reward_icon"].reward = reward_brief.m_reward_list[0];
            }
            this.m_ui_container[tab]["reward_root"]["reward_icon"].clickable = false;
            this.m_ui_container[tab]["reward_root"]["reward_name"].text = reward_brief.m_reward_list[0].m_name;
            // The count is shown as "* " plus the number, for example "* 5".
            this.m_ui_container[tab]["reward_root"]["reward_lv"].text = "* " + reward_brief.m_reward_list[0].m_num;
            // Plays the open-chest animation under anim_root each time a reward is shown.
            ResourceManager.LoadAnimation(this.m_ui_container[tab]["reward_root"]["anim_root"].transform, "animation/ui-open_chest", null);
        }
    }

    /// <summary>
    /// Row callback for open_moreitem_page. index must be within m_need_reward_list, and tip_lb
    /// shows only when IsOpenChestAdvance holds for this chest and reward id.
    /// </summary>
    public void SetRewardListValue(Transform trans, int index)
    {
        Reward current_reward = this.m_need_reward_list[index];
        if (current_reward.m_type == (int)ENUM_AWARD_TYPE.HERO_POINT_RANDOM)
        {
            RewardUtil.SetReward(m_ui_container[trans]["reward_icon"].transform, m_need_reward_list[index], true ,true, true);
        }
        else
        {
            this.m_ui_container[trans]["reward_icon"].reward = this.m_need_reward_list[index];
        }
        this.m_ui_container[trans]["reward_icon"].clickable = false;
        this.m_ui_container[trans]["reward_name"].text = this.m_need_reward_list[index].m_name;
        this.m_ui_container[trans]["reward_lv"].text = "* " + this.m_need_reward_list[index].m_num;
        // Depends on m_reward_brief, which the page setter stores before the row count is set.
        if (ItemModel.IsOpenChestAdvance(this.m_reward_brief.m_chest.m_id, (int)this.m_need_reward_list[index].m_id))
        {
            this.m_ui_container[trans]["tip_lb"].active = true;
        }
        else
        {
            this.m_ui_container[trans]["tip_lb"].active = false;
        }
    }
    /// <summary>
    /// Row callback for get_moreitem_page, filling a row the same way as SetRewardListValue.
    /// </summary>
    public void SetGetMoreRewardListValue(Transform trans, int index)
    {

        Reward current_reward = this.m_need_reward_list[index];
        if (current_reward.m_type == (int)ENUM_AWARD_TYPE.HERO_POINT_RANDOM)
        {
            RewardUtil.SetReward(m_ui_container[trans]["reward_icon"].transform, m_need_reward_list[index], true, true, true);
        }
        else
        {
            this.m_ui_container[trans]["reward_icon"].reward = this.m_need_reward_list[index];
        }
        this.m_ui_container[trans]["reward_icon"].clickable = false;
        this.m_ui_container[trans]["reward_name"].text = this.m_need_reward_list[index].m_name;
        this.m_ui_container[trans]["reward_lv"].text = "* " + this.m_need_reward_list[index].m_num;
        if (ItemModel.IsOpenChestAdvance(this.m_reward_brief.m_chest.m_id, (int)this.m_need_reward_list[index].m_id))
        {
            this.m_ui_container[trans]["tip_lb"].active = true;
        }
        else
        {
            this.m_ui_container[trans]["tip_lb"].active = false;
        }
    }
    /// <summary>
    /// Follows GetMoreItemPage's branching, but feeds m_reward_list. Its owned branch sets no item
    /// icon, and the open-one branch refreshes own_status through SetBtnInnerInfo.
    /// </summary>
    public void SetOpenMoreItemPage(Hashtable hash_param)
    {
        this.m_need_reward_list.Clear();
        this.m_reward_brief = (RewardShowBrief)hash_param["reward_brief"];
        for (int i = 0, max = this.m_reward_brief.m_reward_list.Count; i < max; i++)
        {

            this.m_need_reward_list.Add(this.m_reward_brief.m_reward_list[i]);
        }
        string tab = "open_moreitem_page";
        this.m_open_item_tab_group.SetTab(tab);
        Chest chest = this.m_reward_brief.m_chest;
        Item item = new Item();
        Reward reward = new Reward();
        for (int i = 0; i < chest.m_open_item_list.Count; i++)
        {
            item = ItemModel.GetItemById(chest.m_open_item_list[i]);
            reward = ItemModel.GetOtherReward(item);
            if (item.m_own > 0)
                break;
        }
        bool is_show = item.m_is_show;
        // Same four states as GetMoreItemPage, chosen from the chest count and from whether the
        // item is shown or owned.
        if (chest.m_own > 1)
        {
            if (is_show || item.m_own > 0)
            {
                this.m_ui_container[tab]["can_open_moreitem_status"].SetTab();
                int open_num = chest.m_own <= reward.m_num ? chest.m_own : reward.m_num;
                if (item.m_own == 0)
                {
                    this.m_ui_container[tab]["can_open_moreitem_status"]["buy_and_use_btn"].active = true;
                    this.m_ui_container[tab]["can_open_moreitem_status"]["open_all_btn"].active = false;
                    this.m_ui_container[tab]["can_open_moreitem_status"]["buy_and_use_btn"]["lb"].text = DocmData.GetEscLabel(26028, open_num.ToString());
                    this.m_ui_container[tab]["can_open_moreitem_status"]["buy_and_use_btn"]["price_desc"].text = Util.LongValueToCommaString(item.m_price);
                    DataUtil.SetBtnInnerInfo(this.m_ui_container[tab]["can_open_moreitem_status"]["buy_and_use_btn"]["gem_info"].transform);
                }
                else
                {
                    this.m_ui_container[tab]["can_open_moreitem_status"]["open_all_btn"].active = true;
                    this.m_ui_container[tab]["can_open_moreitem_status"]["buy_and_use_btn"].active = false;
                    this.m_ui_container[tab]["can_open_moreitem_status"]["open_all_btn"]["lb"].text = DocmData.GetEscLabel(26028, open_num.ToString());
                    this.m_ui_container[tab]["can_open_moreitem_status"]["open_all_btn"]["own_desc"].text = Util.LongValueToCommaString(item.m_own);
                    DataUtil.SetBtnInnerInfo(this.m_ui_container[tab]["can_open_moreitem_status"]["open_all_btn"]["item_info"].transform);
                }
            }
            else
            {
                this.m_ui_container[tab]["item_not_onsale_status"].SetTab();
            }
        }
        else if (chest.m_own == 1)
        {
            this.m_ui_container[tab]["cant_open_moreitem_status"].SetTab();
            this.m_ui_container[tab]["cant_open_moreitem_status"]["open_all_btn"]["lb"].text = DocmData.GetEscLabel(26028, reward.m_num.ToString());
            if (item.m_own > 0)
            {
                this.m_ui_container[tab]["cant_open_moreitem_status"]["open_all_btn"]["gem_status"].active = false;
                this.m_ui_container[tab]["cant_open_moreitem_status"]["open_all_btn"]["own_status"].active = true;
                this.m_ui_container[tab]["cant_open_moreitem_status"]["open_all_btn"]["own_status"]["own_desc"].text = Util.LongValueToCommaString(item.m_own);
                DataUtil.SetBtnInnerInfo(this.m_ui_container[tab]["cant_open_moreitem_status"]["open_all_btn"]["own_status"].transform);
            }
            else
            {
                this.m_ui_container[tab]["item_not_onsale_status"].SetTab();
            }
        }
        else
        {
            this.m_ui_container[tab]["cant_open_status"].SetTab();
        }
        this.m_ui_container[tab]["chest_left_desc"].text = DocmData.GetEscLabel(26035, Util.LongValueToCommaString(chest.m_own));
        // Gives the open_moreitem_page list its row count from the list just filled.
        this.m_reward_list.SetLayerMaxIdx(this.m_need_reward_list.Count);
    }
    /// <summary>
    /// Sets only the first reward's icon, and only when that reward's type is HEAD_IMAGE.
    /// </summary>
    private void SetHeadImageItem(Hashtable hash_param)
    {
        RewardShowBrief reward_brief = (RewardShowBrief)hash_param["reward_brief"];
        Reward current_reward = reward_brief.m_reward_list[0];
        if (current_reward.m_type == (int)ENUM_AWARD_TYPE.HEAD_IMAGE)
        {
            this.m_ui_container["open_head_image_page"]["info_root"]["reward_icon"].icon = reward_brief.m_reward_list[0].m_icon_name;
        }
    }

    private void SetDecorationItem(Hashtable hash_param)
    {
        RewardShowBrief reward_brief = (RewardShowBrief)hash_param["reward_brief"];
        // An empty list or a non-skin first reward leaves the decoration page unchanged.
        if (reward_brief.m_reward_list.Count > 0)
        {
            Reward current_reward = reward_brief.m_reward_list[0];
            if (current_reward.m_type == (int)ENUM_AWARD_TYPE.PERSONAL_BARRAGE_SKIN)
            {
                this.m_ui_container["open_decoration_page"]["info_root"]["reward_icon"].icon = reward_brief.m_reward_list[0].m_icon_name;
                this.m_ui_container["open_decoration_page"]["info_root"]["reward_name_desc"].text = reward_brief.m_reward_list[0].m_name;
                this.m_ui_container["open_decoration_page"]["info_root"]["reward_num_desc"].text = "* " + reward_brief.m_reward_list[0].m_num.ToString();
                // Plays the same open-chest animation as the single reward page.
                ResourceManager.LoadAnimation(this.m_ui_container["open_decoration_page"]["reward_root"]["anim_root"].transform, "animation/ui-open_chest", null);
            }
        }
    }

    public void view_close_btn(Hashtable hash_param)
    {
    }

    /// <summary>
    /// The buy, open-all and open buttons all share SetBtnGrayRequest.
    /// </summary>
    public void view_buy_and_use_btn_callback(Hashtable hash_param)
    {
        SetBtnGrayRequest(hash_param);
    }
    public void view_open_all_btn(Hashtable hash_param)
    {
        SetBtnGrayRequest(hash_param);
    }
    public void view_open_btn(Hashtable hash_param)
    {
        SetBtnGrayRequest(hash_param);
    }
    /// <summary>
    /// Grays every button, hides the pressed one and puts a loading widget in its place until
    /// view_reset_btn or the next view_* call removes it.
    /// </summary>
    private void SetBtnGrayRequest(Hashtable map)
    {

        Transform btn = (Transform)map["button"];
        RestoreGrayColor[] grays = this.m_trans.GetComponentsInChildren<RestoreGrayColor>();
        foreach (var gray in grays)
        {
            gray.SetGray();
        }

        Transform btn_bg = btn;
        // Bounds are measured while the button is still active, so the loading widget takes its
        // place and size.
        Bounds widgetBound = NGUIMath.CalculateRelativeWidgetBounds(btn_bg);
        this.m_ui_container[btn].active = false;
        GameObject load_lb = UiUtil.LoadWeadLoad(m_ui_container[btn].parent, btn.localPosition, widgetBound);
        // Any earlier loading widget is destroyed before the new one is tracked, so at most one
        // exists.
        this.CleanLoadAnim();
        this.m_load_anim = load_lb;
    }
    private IEnumerator view_reset_btn(Hashtable map)
    {
        SeqType type = (SeqType)map["type"];
        // Only SHOP_CHEST_USE replies restore the buttons, but the loading widget is removed for
        // every reply type.
        if (type.m_type == BUTTON_TYPE.SHOP_CHEST_USE)
        {
            RestoreGrayColor[] grays = this.m_trans.GetComponentsInChildren<RestoreGrayColor>();
            foreach (var gray in grays)
            {
                gray.Reset();
            }
            // m_btn can be null, and then only the gray state is reset.
            if (type.m_btn != null)
            {
                m_ui_container[type.m_btn].active = true;
            }
        }
        this.CleanLoadAnim();
        yield break;
    }
	
	/// <summary>
	/// Destroys the tracked loading widget at once with DestroyImmediate, not at the end of the
	/// frame.
	/// </summary>
	private void CleanLoadAnim()
	{
		if(this.m_load_anim != null)
		{
			
			UnityEngine.GameObject.DestroyImmediate(this.m_load_anim);
		}
	}
}
