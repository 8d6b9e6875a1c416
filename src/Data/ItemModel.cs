/*
 * Builds item, bag and chest views from the static item and chest tables (GameData), the localized
 * text tables (DocmData) and the player's bag JSON (UserData), and builds the server requests that
 * buy, use or open them or move the city. Most list queries walk the whole item dictionary, turn
 * each row into an Item through ParseItem, filter it by table flags, bitmasks and level
 * requirements, then sort by display order with the item id as tie-breaker. ParseItem is the hub:
 * it fills prices, flags, owned count, display requirements and use requirements, which
 * NeedShowInShop, IsUseLimit and IsItemUseLimit read. Each request builder returns an MdNetParam,
 * and some attach a success callback that refreshes map tiles and broadcasts events once the
 * server confirms. Nothing is cached, so every call rereads the tables and the bag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Static helper with no instance state; each query builds fresh objects, so changes to the bag or
/// tables show up on the next call.
/// </summary>
public class ItemModel
{
    // items of the location shift window
    public const int MAP_ITEM_ID_1 = (int)ITEM_ID.RETURN_NEW_HAND_KINDOM;
    public const int MAP_ITEM_ID_2 = (int)ITEM_ID.TIME_LIMIT_MOVE_CITY;
    public const int MAP_ITEM_ID_CHANGE_SVR_ONLY_TO_CITY = (int)ITEM_ID.MOVE_CITY_ON_SVR;
    public const int MAP_ITEM_ID_CHANGE_SVR_ONLY_TO_WILD = (int)ITEM_ID.NEW_HAND_MOVE_CITY_ON_SVR;

    /// <summary>
    /// Enum overload; it forwards to the int version, so both share the same filtering and sorting.
    /// </summary>
    public static List<Item> GetItemsByFunction(ITEM_FUNCTION function_id, bool show_own = false, bool force_get = false)
    {
        return GetItemsByFunction((int)function_id, show_own, force_get);
    }

    /// <summary>
    /// Returns the items of one shop category. type must lie in [0, ItemListType.Count); any other
    /// value gives an empty list rather than an error.
    /// </summary>
    public static List<Item> GetShopItemList(int type = 0)
    {
        var shop_item_list = new List<Item>();
        var datas = GameData.GetItemDict();
        if (type < 0 || type >= (int)ItemListType.Count)
        {
            return shop_item_list;
        }
        foreach (var data in datas)
        {
            GameBaseData.Item item = data.Value;
            // A row qualifies only when its category a1 equals type, its shop flag a3 is 1 and its
            // type bitmask a8 has bit 1 set; NeedShowInShop then checks its requirements against
            // the player's current state.
            if (item.a1 == type && item.a3 == 1 && IsType(item.a8, 1))
            {
                Item one_item = ParseItem(data.Key, item);
                if (NeedShowInShop(one_item))
                {
                    shop_item_list.Add(one_item);
                }
            }
        }
        // Sorts by display order and breaks ties by id, so the result doesn't depend on dictionary
        // order; e.g. (order 5, id 30), (order 2, id 40), (order 5, id 10) come out as ids 40, 10,
        // 30.
        shop_item_list.Sort((x, y) => x.m_display_order == y.m_display_order ? x.m_id.CompareTo(y.m_id) : x.m_display_order.CompareTo(y.m_display_order));
        return shop_item_list;
    }

    /// <summary>
    /// Collects items whose a8 bitmask contains every bit of item_type. With item_type 0 the mask
    /// test passes for every row, so only NeedShowInShop filters.
    /// </summary>
    public static List<Item> GetItemListByType(int item_type)
    {
        var item_list = new List<Item>();
        var datas = GameData.GetItemDict();
        foreach (var data in datas)
        {
            GameBaseData.Item item = data.Value;
            if ((item.a8 & item_type) == item_type)
            {
                Item one_item = ParseItem(data.Key, item);
                if (NeedShowInShop(one_item))
                {
                    item_list.Add(one_item);
                }
            }
        }
        // PvP shop and investigation lists follow the alliance store order (a11) instead of the
        // normal display order; both still break ties by id.
        if (IsType(item_type, (int)ItemShowType.PvpShop)
            || IsType(item_type, (int)ItemShowType.Investigation))
        {
            item_list.Sort((x, y) => x.m_alliancestore_order == y.m_alliancestore_order
                ? x.m_id.CompareTo(y.m_id) : x.m_alliancestore_order.CompareTo(y.m_alliancestore_order));
        }
        else
        {
            item_list.Sort((x, y) => x.m_display_order == y.m_display_order ?
                x.m_id.CompareTo(y.m_id) : x.m_display_order.CompareTo(y.m_display_order));
        }
        return item_list;
    }

    /// <summary>
    /// True when every bit of dest_type is set in cur_type; e.g. cur_type 5 (binary 101) gives true
    /// for dest_type 1 and false for dest_type 2, and dest_type 0 is always true.
    /// </summary>
    public static bool IsType(int cur_type, int dest_type)
    {
        return (cur_type & dest_type) == dest_type;
    }

    /// <summary>
    /// Checks each display requirement of the item against the player's current state and rejects
    /// the item as soon as one falls outside its [min, max] range; an empty requirement list always
    /// passes.
    /// </summary>
    static bool NeedShowInShop(Item item)
    {
        var rely_list = item.m_display_rely_list;
        foreach (var one in rely_list)
        {
            // These starting values let unknown requirement types pass, because m_min_num >
            // int.MaxValue and m_max_num < int.MinValue can never be true.
            int cur_value = int.MinValue;
            int cur_min_value = int.MaxValue;
            switch (one.m_type)
            {
                case (int)REWARD_TYPE.BUILDING:
                    // Building requirements compare the maximum against GetMaxLevel and the
                    // minimum against GetMinLevel; research and player level use one value for
                    // both bounds.
                    cur_value = BuildingModel.GetMaxLevel(one.m_id);
                    cur_min_value = BuildingModel.GetMinLevel(one.m_id);
                    break;
                case (int)REWARD_TYPE.RESEARCH:
                    cur_value = ResearchModel.GetLevel(one.m_id);
                    cur_min_value = cur_value;
                    break;
                case (int)REWARD_TYPE.USER_LEVEL:
                    cur_value = PlayerModel.GetSelfPlayerDetail().m_level;
                    cur_min_value = cur_value;
                    break;
                case (int)REWARD_TYPE.BUILDING_LV_FUNC:
                    cur_value = BuildingModel.GetMaxLevelByFunction(one.m_id);
                    cur_min_value = BuildingModel.GetMinLevelByFunction(one.m_id);
                    break;
                default:
                    break;
            }
            // Example: a requirement of min 3 and max 10 fails when the min level is 2, because 3
            // > 2, and passes when the levels run from 4 to 7.
            if (one.m_min_num > cur_min_value || one.m_max_num < cur_value)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Lists the bag items of one category together with their owned counts. The result is empty
    /// when the bag JSON has no valid item_list, the item table is empty or type is outside [0,
    /// ItemListType.Count).
    /// </summary>
    public static List<PlayerItem> GetMyItemList(int type = (int)ItemListType.All)
    {
        var my_item_list = new List<PlayerItem>();
        var datas = UserData.GetBagJson();
        JSONObject items = null;
        var shop_datas = GameData.GetItemDict();
        int cur_user_level = UserData.GetUserLevel();
        int cur_building_level = BuildingModel.GetMaxLevelByFunction((int)BUILDING_LV_FUNCTION.SHOP);
        if (JSONObject.IsValid(datas))
        {
            items = datas["item_list"];
        }
        if (JSONObject.IsValid(items) && shop_datas.Count > 0)
        {
            if (type < 0 || type >= (int)ItemListType.Count)
            {
                return my_item_list;
            }
            BetterList<string> keys = items.keys;
            for (int i = 0; i < items.keys_count; i++)
            {
                // Bag keys are item ids stored as strings, and int.Parse throws on a non-numeric
                // key. Ids missing from the item table are skipped.
                int key = int.Parse(keys[i]);
                if (!shop_datas.ContainsKey(key))
                {
                    continue;
                }
                GameBaseData.Item item = shop_datas[key];
                // Only rows whose category a1 equals type are kept. This is an equality match, not
                // the bitmask test that GetItemListByType uses.
                if (item.a1 == type)
                {
                    PlayerItem playerItem = ParsePlayerItem(item, items, key);
                    my_item_list.Add(playerItem);
                }
            }
            my_item_list.Sort((x, y) => x.m_display_order == y.m_display_order ? x.m_id.CompareTo(y.m_id) : x.m_display_order.CompareTo(y.m_display_order));
        }
        return my_item_list;
    }

    /// <summary>
    /// Builds a PlayerItem from one table row and the bag JSON. The owned count comes from the bag
    /// entry under the id's string key and is 0 when that entry is absent or invalid.
    /// </summary>
    static PlayerItem ParsePlayerItem(GameBaseData.Item shop_item, JSONObject bag_item_data, int id)
    {
        PlayerItem my_item;
        my_item = new PlayerItem();

        my_item.m_id = id;
        JSONObject item = bag_item_data[id.ToString()];
        if (JSONObject.IsValid(item))
        {
            // The bag stores counts as JSON integers, read through the long field l and narrowed
            // here to int.
            my_item.m_own = (int)item.l;
        }
        else
        {
            my_item.m_own = 0;
        }

        my_item.m_category = shop_item.a1;
        my_item.m_function_type = shop_item.a2;
        // Direct use starts from the table flag a4; the checks below can only turn it off, never
        // on.
        my_item.m_can_use_direct = shop_item.a4 == 1 ? true : false;
        // Recovery items also need the player level to reach a6 and the shop-function building
        // level to reach a15; failing either clears direct use.
        if (my_item.m_category == (int)ItemListType.Recovery)
        {
            if (UserData.GetUserLevel() < shop_item.a6)
            {
                my_item.m_can_use_direct = false;
            }
            int building_level = BuildingModel.GetMaxLevelByFunction((int)BUILDING_LV_FUNCTION.SHOP);
            if(building_level < shop_item.a15)
            {
                my_item.m_can_use_direct = false;
            }
        }
        else if (my_item.m_function_type == (int)ITEM_FUNCTION.DRAGON_EXP
            && DragonModel.HasReachedMaxLevel())
        {
            // Dragon experience items can't be used directly once the dragon has reached its max
            // level.
            my_item.m_can_use_direct = false;
        }
        my_item.m_display_order = shop_item.a7;
        DocmBaseData.Item itemDocm = GetItemDesc(my_item.m_id);
        my_item.m_name = itemDocm.name;
        my_item.m_desc = itemDocm.desc;

        // Outside release builds the id is put in front of the name, e.g. item 205 named X is
        // shown as "205-X".
        if (!Const.IS_RELEASE)
        {
            my_item.m_name = my_item.m_id + "-" + my_item.m_name;
        }
        my_item.m_icon_name = GetItemIconName(my_item.m_id);
        return my_item;
    }

    /// <summary>
    /// Builds a Chest view from the chest table row and the item table row with the same id, so the
    /// name, prices and order come from the item table. An id missing from the chest table returns
    /// a Chest that holds only an empty reward list.
    /// </summary>
    public static Chest GetChestById(int id)
    {
        Chest chest_item;
        chest_item = new Chest();
        chest_item.m_reward_list = new List<Reward>();
        var datas = GameData.GetChestDict();
        if (datas.ContainsKey(id))
        {
            GameBaseData.Chest chest = datas[id];
            chest_item.m_get_type = chest.a0;
            chest_item.m_function_type = chest.a2;
            chest_item.m_open_item_list = ParseItemIdList(chest.a3);
            Item item = GetItemById(id);
            chest_item.m_name = item.m_name;
            DocmBaseData.Item docmData = GetItemDesc(item.m_id);
            chest_item.m_desc = string.Empty;
            chest_item.m_desc = docmData.chest_desc;
            chest_item.m_icon_name = GetItemIconName(item.m_id);
            chest_item.m_id = item.m_id;
            chest_item.m_is_sale = item.m_is_sale;
            chest_item.m_price = item.m_price;
            chest_item.m_sale_price = item.m_sale_price;
            chest_item.m_type = item.m_type;
            chest_item.m_own = GetItemOwn(id);
            // A chest is buyable only when its item is shown in the shop (ParseItem also ties this
            // to the display requirements) and the player level reaches the item's required level.
            chest_item.m_can_buy = false;
            chest_item.m_display_order = item.m_display_order;
            if (item.m_is_show && item.m_player_level <= UserData.GetUserLevel())
            {
                chest_item.m_can_buy = true;
            }
            chest_item.m_reward_list = DataUtil.ParseRewardList(chest.a1);
            // Each reward entry whose IS_UNLOCK slot equals FunctionEnable.Enabled adds its ID
            // slot to m_advance_open_id, which IsOpenChestAdvance searches later.
            chest_item.m_advance_open_id = new List<int>();
            for (int i = 0, i_max = chest.a1.Count; i < i_max; i++)
            {
                var chest_reward = chest.a1[i];
                if(chest_reward.list[(int)RewardTableIndex.IS_UNLOCK] == (int)FunctionEnable.Enabled)
                {
                    chest_item.m_advance_open_id.Add(chest.a1[i].list[(int)RewardTableIndex.ID]);
                }
            }
        }
        return chest_item;
    }

    /// <summary>
    /// Narrows the long id to int before the lookup; ids missing from the chest table give false.
    /// </summary>
    public static bool IsEquipmentChest(long id)
    {
        var datas = GameData.GetChestDict();
        if (datas.ContainsKey((int)id))
        {
            return datas[(int)id].a2 == 4;
        }
        return false;
    }

    /// <summary>
    /// Returns the chests of one function type (a2) that the player can buy or already owns. The
    /// list follows dictionary enumeration order and isn't sorted.
    /// </summary>
    public static List<Chest> GetChestListByType(int type)
    {
        var chest_list = new List<Chest>();
        var datas = GameData.GetChestDict();
        foreach (var data in datas)
        {
            GameBaseData.Chest chest_data = data.Value;
            int chest_type = chest_data.a2;
            if (type == chest_type)
            {
                // GetChestById reparses the item row and reads the bag for every matching chest,
                // so the cost grows with the number of matches.
                Chest chest = GetChestById(data.Key);
                if (chest.m_can_buy || chest.m_own > 0)
                {
                    chest_list.Add(chest);
                }

            }
        }
        return chest_list;
    }

    /// <summary>
    /// Same scan as GetChestListByType, but it keeps only chests with a positive owned count.
    /// </summary>
    public static List<Chest> GetOwnChestListByType(int type)
    {
        var chest_list = new List<Chest>();
        var datas = GameData.GetChestDict();
        foreach (var data in datas)
        {
            GameBaseData.Chest chest_data = data.Value;
            int chest_type = chest_data.a2;
            if (type == chest_type)
            {
                Chest chest = GetChestById(data.Key);
                if (chest.m_own > 0)
                {
                    chest_list.Add(chest);
                }
            }
        }
        return chest_list;
    }

    /// <summary>
    /// Accepts any function type found in type_list and sorts by display order only. List.Sort
    /// isn't stable, so chests with equal orders have no fixed relative position.
    /// </summary>
    public static List<Chest> GetChestListByTypeList(List<int> type_list)
    {
        var chest_list = new List<Chest>();
        var datas = GameData.GetChestDict();
        foreach (var data in datas)
        {
            GameBaseData.Chest chest_data = data.Value;
            int chest_type = chest_data.a2;
            if (type_list.Contains(chest_type))
            {
                Chest chest = GetChestById(data.Key);
                if (chest.m_can_buy || chest.m_own > 0)
                {
                    chest_list.Add(chest);
                }
            }
        }
        chest_list.Sort((x, y) => x.m_display_order.CompareTo(y.m_display_order));
        return chest_list;
    }
    /// <summary>
    /// Owned-only form of GetChestListByTypeList; unlike that method, it leaves the result in
    /// dictionary order.
    /// </summary>
    public static List<Chest> GetOwnChestListByTypeList(List<int> type_list)
    {
        var chest_list = new List<Chest>();
        var datas = GameData.GetChestDict();
        foreach (var data in datas)
        {
            GameBaseData.Chest chest_data = data.Value;
            int chest_type = chest_data.a2;
            if (type_list.Contains(chest_type))
            {
                Chest chest = GetChestById(data.Key);
                if (chest.m_own > 0)
                {
                    chest_list.Add(chest);
                }
            }
        }
        return chest_list;
    }
    /// <summary>
    /// Returns a fully parsed Item, or a default Item when the id isn't in the table, so callers
    /// never receive null from here.
    /// </summary>
    public static Item GetItemById(int id)
    {
        Item item = new Item();
        var datas = GameData.GetItemDict();
        if (datas.ContainsKey(id))
        {
            item = ParseItem(id, datas[id]);
        }
        return item;
    }

    /// <summary>
    /// Uses the sale price only when ParseItem marked the item as on sale; e.g. price 100 with sale
    /// price 80 gives 80, and a sale price of 100 or more gives 100.
    /// </summary>
    public static int GetItemNowPrice(int item_id)
    {
        Item item = GetItemById(item_id);
        return (item.m_is_sale) ? item.m_sale_price : item.m_price;
    }

    public static int GetChestNum()
    {
        int num = 0;
        return num;
    }

    /// <summary>
    /// Converts one item table row into an Item. Column mapping: a0 price, a1 category, a2 function
    /// type, a3 shop flag, a4 usable flag, a5 sale price, a6 required player level, a7 display
    /// order, a8 type bitmask, a9 m_founds_price, a10 m_loyalty_price, a11 alliance store order,
    /// a12 auto-use flag, a13 function parameters, a14 rewards, a17 use requirements, a18 display
    /// requirements, a22 gift icon.
    /// </summary>
    static Item ParseItem(int key, GameBaseData.Item data)
    {
        Item one_item = new Item();
        one_item.m_id = key;
        one_item.m_icon_name = GetItemIconName(one_item.m_id);
        one_item.m_price = data.a0;
        one_item.m_category = data.a1;
        one_item.m_is_show = data.a3 == 1 ? true : false;
        one_item.m_can_use = data.a4 == 1 ? true : false;
        one_item.m_sale_price = data.a5;
        // An item counts as on sale only when its sale price is strictly lower than its regular
        // price.
        one_item.m_is_sale = (one_item.m_sale_price < one_item.m_price) ? true : false;
        one_item.m_player_level = data.a6;
        one_item.m_display_order = data.a7;
        one_item.m_type = data.a8;
        one_item.m_is_show_alliance = IsType(one_item.m_type, (int)ItemShowType.PvpShop);
        one_item.m_founds_price = data.a9;
        one_item.m_loyalty_price = data.a10;
        one_item.m_alliancestore_order = data.a11;
        one_item.m_function_type = data.a2;
        // The function value and duration are read only when a13 holds enough entries; shorter
        // lists leave those fields at their defaults.
        if(data.a13.list.Count > (int)ItemListNum.ContentValue)
        {
            one_item.m_function_value = data.a13.list[(int)ItemListNum.ContentValue];
        }
        if (data.a13.list.Count > (int)ItemListNum.LastTime)
        {
            one_item.m_function_last_time = data.a13.list[(int)ItemListNum.LastTime];
        }
        one_item.m_reward_list = DataUtil.ParseRewardList(data.a14);
        one_item.m_use_automatic = (data.a12 == 1 ? true : false);

        DocmBaseData.Item itemDocm = GetItemDesc(one_item.m_id);


        if (string.IsNullOrEmpty(one_item.m_name) || string.IsNullOrEmpty(one_item.m_desc))
        {
            one_item.m_name = itemDocm.name;
            one_item.m_desc = itemDocm.desc;
        }
        else
        {
            Debug.LogError("no item desc");
            one_item.m_name = one_item.m_id + "no name";
            one_item.m_desc = one_item.m_id + "no desc";
        }

        if (!Const.IS_RELEASE)
        {
            one_item.m_name = one_item.m_id + "-" + one_item.m_name;
        }
        one_item.m_gift_icon = data.a22;
        // The owned count is read from the bag at parse time, so an Item goes stale after a
        // purchase or use until it is parsed again.
        one_item.m_own = GetItemOwn(one_item.m_id);
        one_item.m_display_rely_list = ParseDisplayRelyList(data.a18);
        // The final shop flag needs both the table flag a3 and every display requirement; a player
        // outside a requirement's range gets m_is_show false even when a3 is 1.
        one_item.m_is_show = HasReachDisplayRely(one_item.m_display_rely_list) && one_item.m_is_show;
        one_item.m_rely_list = ParseRelyList(data.a17);
        // Use requirements (a17) form a separate list from display requirements (a18); m_use_limit
        // is true when any of them is not yet met.
        one_item.m_use_limit = IsUseLimit(one_item.m_rely_list);
        one_item.m_is_bonus = false;
        // The item is marked as a bonus only while a valid bonus action exists for it and that
        // action's end time is still ahead of the game clock.
        ActionDetail bonus_action = ActionModel.GetItemActionByItemId(one_item.m_id);
        if (bonus_action.m_action_id != ActionDetail.INVALID_ACTION_ID &&
            bonus_action.m_time_end > TimerManager.GameTime())
        {
            one_item.m_is_bonus = true;
        }
        return one_item;
    }

    /// <summary>
    /// Returns true at the first requirement whose minimum exceeds the player's current level for
    /// it; the maximums play no part here.
    /// </summary>
    static bool IsUseLimit(List<DisplayRely> rely_list)
    {
        bool is_limit = false;
        int age = PlayerModel.Age();
        foreach (DisplayRely one in rely_list)
        {
            int def;
            switch (one.m_type)
            {
                case (int)REWARD_TYPE.BUILDING:
                    // A building requirement whose id is lower than the id of the foundry tied to
                    // the player's current age is skipped, so it never limits use.
                    int over_age_building = BuildingModel.GetBuildingAttributeByAge((int)BUILING_TYPE.FOUNDRY,
                                                                                             age).m_id;
                    if (over_age_building > one.m_id)
                    {
                        continue;
                    }
                    def = BuildingModel.GetMaxLevel(one.m_id);
                    break;
                case (int)REWARD_TYPE.BUILDING_LV_FUNC:
                    def = BuildingModel.GetMaxLevelByFunction(one.m_id);
                    break;
                // Unknown requirement types log an error and count as level 0, so such a
                // requirement with a positive minimum blocks use.
                default:
                    Debug.LogError("Item rely type not exit : " + one.m_type);
                    def = 0;
                    break;
            }
            if (one.m_min_num > def)
            {
                is_limit = true;
                break;
            }
        }
        return is_limit;
    }

    /// <summary>
    /// Keeps only entries with a positive parsed type, which drops rows that ParseDisplayRely left
    /// unfilled.
    /// </summary>
    static List<DisplayRely> ParseDisplayRelyList(List<GameBaseData.Item.Rely> data)
    {
        var res = new List<DisplayRely>();
        for (int i = 0; i < data.Count; i++)
        {
            DisplayRely one = ParseDisplayRely(data[i].list);
            if (one.m_type > 0)
            {
                res.Add(one);
            }
        }
        return res;
    }

    /// <summary>
    /// Needs at least four values, read as type, id, minimum and maximum; a shorter list returns an
    /// unfilled DisplayRely.
    /// </summary>
    static DisplayRely ParseDisplayRely(List<int> data)
    {
        DisplayRely one;
        one = new DisplayRely();
        if (data.Count > 3)
        {
            one.m_type = data[0];
            one.m_id = data[1];
            one.m_min_num = data[2];
            one.m_max_num = data[3];
        }
        return one;
    }

    /// <summary>
    /// Turns the use-requirement rewards into DisplayRely entries and drops those whose type isn't
    /// positive.
    /// </summary>
    static List<DisplayRely> ParseRelyList(List<GameBaseData.Reward> data)
    {
        var res = new List<DisplayRely>();
        for (int i = 0; i < data.Count; i++)
        {
            DisplayRely one = ParseRely(data[i]);
            if (one.m_type > 0)
            {
                res.Add(one);
            }
        }
        return res;
    }

    /// <summary>
    /// Checks the display requirements against building max level, research level and player level;
    /// each value must lie inside [min, max], bounds included. Other requirement types don't change
    /// the result.
    /// </summary>
    static bool HasReachDisplayRely(List<DisplayRely> rely_list)
    {
        for (int i = 0; i < rely_list.Count; i++)
        {
            int cur_value = -1;
            switch (rely_list[i].m_type)
            {
                case (int)REWARD_TYPE.BUILDING:
                    cur_value = BuildingModel.GetMaxLevel(rely_list[i].m_id);
                    // Example: min 5 and max 5 pass only at exactly level 5.
                    if (cur_value < rely_list[i].m_min_num || cur_value > rely_list[i].m_max_num)
                    {
                        return false;
                    }
                    break;
                case (int)REWARD_TYPE.RESEARCH:
                    cur_value = ResearchModel.GetLevel(rely_list[i].m_id);
                    if (cur_value < rely_list[i].m_min_num || cur_value > rely_list[i].m_max_num)
                    {
                        return false;
                    }
                    break;
                case (int)REWARD_TYPE.USER_LEVEL:
                    cur_value = PlayerModel.GetSelfPlayerDetail().m_level;
                    if (cur_value < rely_list[i].m_min_num || cur_value > rely_list[i].m_max_num)
                    {
                        return false;
                    }
                    break;
                case (int)REWARD_TYPE.BUILDING_LV_FUNC:
                    cur_value = -1;
                    break;
                default:
                    break;
            }
        }
        return true;
    }

    /// <summary>
    /// Use requirements carry only type, id and minimum, so the maximum is set equal to the
    /// minimum; at least three values are needed.
    /// </summary>
    static DisplayRely ParseRely(GameBaseData.Reward data)
    {
        DisplayRely one;
        one = new DisplayRely();
        if (data.list.Count > 2)
        {
            one.m_type = data.list[0];
            one.m_id = data.list[1];
            one.m_min_num = data.list[2];
            one.m_max_num = one.m_min_num;
        }
        return one;
    }

    /// <summary>
    /// Returns the items with function type function_id. An item qualifies when its shop flag a3 is
    /// 1 and its display requirements are met, or when force_get is set; with show_own, owned items
    /// are added even when hidden.
    /// </summary>
    public static List<Item> GetItemsByFunction(int function_id, bool show_own = false, bool force_get = false)
    {
        var item_list = new List<Item>();
        var datas = GameData.GetItemDict();
        foreach (var data in datas)
        {
            int item_id = -1;
            if (data.Value.a2 == function_id)
            {
                // Display requirements are checked before ParseItem, so rows that fail the filter
                // are never fully parsed.
                List<DisplayRely> rely_list = ParseDisplayRelyList(data.Value.a18);
                bool is_show = HasReachDisplayRely(rely_list);
                if ((data.Value.a3 == 1 && is_show != false) || force_get)
                {
                    item_list.Add(ParseItem(data.Key, data.Value));
                }
                else if (show_own)
                {
                    if (int.TryParse(data.Key.ToString(), out item_id) && GetItemOwn(item_id) > 0)
                    {
                        item_list.Add(ParseItem(data.Key, data.Value));
                    }
                }
            }
        }
        item_list.Sort((x, y) => x.m_display_order == y.m_display_order ?
            x.m_id.CompareTo(y.m_id) : x.m_display_order.CompareTo(y.m_display_order));
        return item_list;
    }
    /// <summary>
    /// List overload: unlike the single-function version, it applies no shop flag, requirement or
    /// ownership filter.
    /// </summary>
    public static List<Item> GetItemsByFunction(List<int> function_list)
    {
        var item_list = new List<Item>();
        var datas = GameData.GetItemDict();
        foreach (var data in datas)
        {
            int item_function_type = data.Value.a2;
            if (function_list.Contains(item_function_type))
            {
                item_list.Add(ParseItem(data.Key, data.Value));
            }
        }
        item_list.Sort((x, y) => x.m_display_order == y.m_display_order ?
            x.m_id.CompareTo(y.m_id) : x.m_display_order.CompareTo(y.m_display_order));
        return item_list;
    }

    /// <summary>
    /// Builds the item_buy request with the item id in key0 and, in key1, the price the client
    /// expects, taken from GetItemNowPrice when the request is built.
    /// </summary>
    public static MdNetParam ItemBuy(int item_id)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "item_buy", 0);
        param.AddParam("key0", item_id);
        param.AddParam("key1", GetItemNowPrice(item_id));
        return param;
    }

    /// <summary>
    /// Builds the item_use request. key0 to key4 are always sent; key5 is sent only when flag is
    /// nonzero.
    /// </summary>
    public static MdNetParam ItemUse(int item_id, long target_id = (long)NetServerCommon.RequestDft.Sub,
                                     int second_class = (int)NetServerCommon.RequestDft.Sub,
                                     long rally_war_id = 0, int side = 0, int flag = 0)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "item_use", 0);
        param.AddParam("key0", item_id);
        param.AddParam("key1", target_id);
        param.AddParam("key2", second_class);
        param.AddParam("key3", rally_war_id);
        param.AddParam("key4", side);

        // Move items get a success callback. The city id is read now, before the request, so the
        // callback can refresh the old tile as well as target_id (cast to int) and then ask for a
        // map reload.
        if (GetItemById(item_id).m_function_type == (int)ITEM_FUNCTION.MOVE_ANYWHERE
            || item_id == (int)PROP_ID.MOVE_AND_ACCELERATE
            || item_id == (int)PROP_ID.MOVE_PROP)
        {
            int old_id = UserData.GetCityId();
            param.m_suc_callback = (arg1) =>
            {
                MapModel.Fresh(old_id);
                MapModel.Fresh((int)target_id);
                MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
            };
        }
        else if (GetItemById(item_id).m_function_type == (int)ITEM_FUNCTION.BUFF_PACKAGE_INFO)
        {
            // Buff package items only broadcast a change event on success; other items get no
            // callback from this method.
            param.m_suc_callback = (arg) =>
            {
                MsgManager.Broadcast("system:action_crystal_package_change", new Hashtable());
            };
        }
        if(flag != 0)
        {
            param.AddParam("key5", flag);
        }
        return param;
    }

    /// <summary>
    /// Builds vip_open_chest with the chest id in key0 and the count in key1.
    /// </summary>
    public static MdNetParam VipChestOpen(int chest_id, int num)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "vip_open_chest", 0);
        param.AddParam("key0", chest_id);
        param.AddParam("key1", num);
        return param;
    }
    public static MdNetParam GetLordImage(int item_id)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "get_lord_image", 0);
        param.AddParam("key0", item_id);
        return param;
    }

    /// <summary>
    /// Buy-and-use request. The key order differs from ItemUse: key1 is target_id, key2 is the
    /// price passed in by the caller, the remaining values shift to key3 to key5, and flag goes in
    /// key6 only when nonzero.
    /// </summary>
    public static MdNetParam ItemBuyUse(int item_id, int price, long target_id = (long)NetServerCommon.RequestDft.Sub, int second_class = (int)NetServerCommon.RequestDft.Sub, long rally_war_id = 0, int side = 0, int flag = 0)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "item_buy_and_use", 0);
        param.AddParam("key0", item_id);
        param.AddParam("key1", target_id);
        param.AddParam("key2", price);
        param.AddParam("key3", second_class);
        param.AddParam("key4", rally_war_id);
        param.AddParam("key5", side);
        Item item = GetItemById(item_id);
        // Same success callbacks as ItemUse: move items refresh the old and target tiles, and buff
        // packages broadcast a change event.
        if (item.m_function_type == (int)ITEM_FUNCTION.MOVE_ANYWHERE
            || item_id == (int)PROP_ID.MOVE_AND_ACCELERATE 
            || item_id == (int)PROP_ID.MOVE_PROP)
        {
            int old_id = UserData.GetCityId();
            param.m_suc_callback = (arg1) =>
            {
                MapModel.Fresh(old_id);
                MapModel.Fresh((int)target_id);
                MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
            };
        }
        else if (GetItemById(item_id).m_function_type == (int)ITEM_FUNCTION.BUFF_PACKAGE_INFO)
        {
            param.m_suc_callback =(arg)=>
            {
                MsgManager.Broadcast("system:action_crystal_package_change", new Hashtable());
            };
        }
        if (flag !=0)
        {
            param.AddParam("key6", flag);
        }
        return param;
    }

    /// <summary>
    /// Builds active_second_build_action with the gem cost in key0 and the added time in key1.
    /// </summary>
    public static MdNetParam ActiveSecondBuild(int gem_cost, long time_add)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "active_second_build_action", 0);
        param.AddParam("key0", gem_cost);
        param.AddParam("key1", time_add);
        return param;
    }

    /// <summary>
    /// All five keys are always sent; gem_num defaults to 0.
    /// </summary>
    public static MdNetParam RequestChestOpenAll(int type, int chest_id, int use_item_id, int chest_num, int gem_num = 0)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "chest_open_all", 0);
        param.AddParam("key0", type);
        param.AddParam("key1", chest_id);
        param.AddParam("key2", use_item_id);
        param.AddParam("key3", chest_num);
        param.AddParam("key4", gem_num);
        return param;
    }

    /// <summary>
    /// Reads the owned count of one item from the bag JSON item_list under the id's string key;
    /// returns 0 when the bag, the list or the key is missing.
    /// </summary>
    public static int GetItemOwn(int id)
    {
        var datas = UserData.GetBagJson();
        JSONObject items = null;
        if (JSONObject.IsValid(datas))
        {
            items = datas["item_list"];
            if (JSONObject.IsValid(items)
                && items.HasField(id.ToString())
                )
            {
                return (int)items[id.ToString()].l;
            }
        }
        return 0;
    }

    /// <summary>
    /// Parses every row without any filter, then sorts by display order and id.
    /// </summary>
    public static List<Item> GetAllItemList()
    {
        List<Item> list = new List<Item>();
        var datas = GameData.GetItemDict();
        foreach (var data in datas)
        {
            list.Add(ParseItem(data.Key, data.Value));
        }
        list.Sort((x, y) => x.m_display_order == y.m_display_order ?
            x.m_id.CompareTo(y.m_id) : x.m_display_order.CompareTo(y.m_display_order));
        return list;
    }

    /// <summary>
    /// Needs both the shop flag and the display requirements. ParseItem already folds the
    /// requirements into m_is_show, and this call checks them against the current state once more.
    /// </summary>
    public static bool IsItemInShop(int id)
    {
        Item item = GetItemById(id);
        return (item.m_is_show && HasReachDisplayRely(item.m_display_rely_list));
    }

    /// <summary>
    /// Looks up the localized text. Unknown ids log an error and fall back to the entry keyed by
    /// REWARD_TYPE.NONE, which has to exist, or the dictionary indexer throws.
    /// </summary>
    public static DocmBaseData.Item GetItemDesc(int item_id)
    {
        var descs = DocmData.GetItemDict();

        if (descs.ContainsKey(item_id))
        {
            return descs[item_id];
        }
        Debug.LogError("no document of item" + item_id);
        return descs[(int)REWARD_TYPE.NONE];
    }

    /// <summary>
    /// For chests whose get type isn't CHEST, the table rewards are replaced by the result stored
    /// in UserData.GetChestResult, so the rewards reflect whatever result was last stored there.
    /// </summary>
    public static Chest GetUseChestReward(int chest_id)
    {
        var chest = GetChestById(chest_id);
        if (chest.m_get_type != (int)ChestGetType.CHEST)
        {
            chest.m_reward_list = DataUtil.ParseRewardList(UserData.GetChestResult());
        }
        return chest;
    }

    public static int GetAddResourcePercentageFunctionId(int resource_id)
    {
        return (int)ITEM_FUNCTION.None;
    }

    /// <summary>
    /// Ids 86 through 119, both included, share the icon of item 86; every other id uses its own
    /// icon.
    /// </summary>
    public static string GetItemIconName(int item_id)
    {
        string icon_name = string.Empty;
        if (item_id >= 86 && item_id <= 119)
        {
            icon_name = DataUtil.GetIconName(ICON_TYPE.ITEM, 86);
        }
        else
        {
            icon_name = DataUtil.GetIconName(ICON_TYPE.ITEM, item_id);
        }
        return icon_name;
    }

    /// <summary>
    /// Builds a PlayerItem for one id. When the bag is valid, the id has to exist in the item table
    /// because shop_datas[id] is indexed directly; without a valid bag a default PlayerItem is
    /// returned.
    /// </summary>
    public static PlayerItem GetPlayerItemById(int id)
    {
        Dictionary<int, GameBaseData.Item> shop_datas = GameData.GetItemDict();
        var datas = UserData.GetBagJson();
        JSONObject items = null;
        PlayerItem item;
        item = new PlayerItem();
        if (JSONObject.IsValid(datas))
        {
            items = datas["item_list"];
        }
        if (JSONObject.IsValid(items))
        {
            string id_key = id.ToString();
            GameBaseData.Item data = shop_datas[id];
            item = ParsePlayerItem(data, items, id);
        }


        return item;
    }

    /// <summary>
    /// Returns m_use_limit and, when use is limited, sets notice_str from the first use requirement
    /// only. The foundry or research building, the shop function, and the troop, trap, APARTURE and
    /// hero soul functions each pick an error text; in every other case notice_str is left
    /// unchanged.
    /// </summary>
    public static bool IsItemUseLimit(int id, ref string notice_str)
    {
        Item item = GetItemById(id);
        bool res = item.m_use_limit;
        /// 默认取第一个功能限制
        if (res && item.m_rely_list.Count > 0)
        {
            DisplayRely rely = item.m_rely_list[0];

            if (rely.m_type == (int)REWARD_TYPE.BUILDING)
            {
                if (rely.m_id == (int)BUILING_TYPE.FOUNDRY
                    || rely.m_id == (int)BUILING_TYPE.RESEARCHINST)
                {
                    // For building requirements the message is formatted with the resource name
                    // derived from the item's function type.
                    string temple_name = FunctionTypeToString(item.m_function_type);
                    DocmBaseData.ErrInfo err_info;
                    err_info = new DocmBaseData.ErrInfo();
                    // A missing error text is replaced with a placeholder, and non-release builds
                    // also append the item id.
                    if (DocmData.TryErrInfoById(10159, ref err_info) == false)
                    {
                        err_info.info = "no err_info desc data!";
                    }
                    if (!Const.IS_RELEASE)
                    {
                        err_info.info += " " + id.ToString();
                    }
                    notice_str = DocmData.GetEscLabel(err_info.info, temple_name);
                }
                else
                {
                    Debug.LogError("Rely BUILDING_LEVEL type id error : " + rely.m_id);
                }
            }
            else if (rely.m_type == (int)REWARD_TYPE.BUILDING_LV_FUNC)
            {
                if (rely.m_id == (int)BUILDING_LV_FUNCTION.SHOP)
                {
                    DocmBaseData.ErrInfo err_info;
                    err_info = new DocmBaseData.ErrInfo();
                    if (DocmData.TryErrInfoById(10161, ref err_info) == false)
                    {
                        err_info.info = "no err_info desc data!";
                    }
                    if (!Const.IS_RELEASE)
                    {
                        err_info.info += " " + id.ToString();
                    }
                    notice_str = err_info.info;
                }
                else if (rely.m_id == (int)BUILDING_LV_FUNCTION.TROOP
                        || rely.m_id == (int)BUILDING_LV_FUNCTION.TRAP
                    || rely.m_id == (int)BUILDING_LV_FUNCTION.APARTURE
                        || rely.m_id == (int)BUILDING_LV_FUNCTION.HERO_SOUL)
                {
                    DocmBaseData.ErrInfo err_info;
                    err_info = new DocmBaseData.ErrInfo();
                    if (DocmData.TryErrInfoById(10160, ref err_info) == false)
                    {
                        err_info.info = "no err_info desc data!";
                    }
                    if (!Const.IS_RELEASE)
                    {
                        err_info.info += " " + id.ToString();
                    }
                    notice_str = err_info.info;
                }
                else
                {
                    Debug.LogError("Rely BUILDING_LV_FUNC type id error : " + rely.m_id);
                }
            }
            else
            {
                Debug.LogError("Rely type error : " + (REWARD_TYPE)rely.m_type);
            }

        }
        return res;
    }

    /// <summary>
    /// Maps a function type to a resource name by subtracting ITEM_FUNC.RESOURCE_TYPE_START.
    /// Results below RESOURCE_TYPE.STONE give an empty string, and so does a failed resource
    /// lookup.
    /// </summary>
    private static string FunctionTypeToString(int fun_type)
    {
        string str = string.Empty;
        int id = fun_type - (int)ITEM_FUNC.RESOURCE_TYPE_START;
        if (id >= (int)RESOURCE_TYPE.STONE)
        {
            DocmBaseData.Resource res;
            res = new DocmBaseData.Resource();
            if (DocmData.TryGetResourceById(id, ref res) == false)
            {
                Debug.LogError("no resource desc data");
                res.name = string.Empty;
            }
            str = res.name;
        }
        return str;
    }

    /// <summary>
    /// Returns true with a message when using the item needs confirmation. That happens whenever an
    /// action for its function type is active; with none active, it happens only for dragon
    /// protection while a dragon is captured.
    /// </summary>
    public static bool NeedConfirm(int id, ref string notice_str)
    {
        Item item = GetItemById(id);
        ActionDetail action = ActionModel.GetItemActionByItemFunc(item.m_function_type);
        DocmBaseData.ErrInfo err_info;
        err_info = new DocmBaseData.ErrInfo();
        if (action.m_action_id == ActionDetail.INVALID_ACTION_ID)
        {
            if (item.m_function_type == (int)ITEM_FUNCTION.PROTECT_MY_DRAGON
                && JailModel.HasCapturedDragon() == true)
            {
                if (DocmData.TryErrInfoById(10210, ref err_info) == false)
                {
                    err_info.info = "no err_info desc data!";
                }
                if (!Const.IS_RELEASE)
                {
                    err_info.info += " " + id.ToString();
                }
                notice_str = err_info.info;
                return true;
            }
            return false;
        }
        if (DocmData.TryErrInfoById(20116, ref err_info) == false)
        {
            err_info.info = "no err_info desc data!";
        }
        if (!Const.IS_RELEASE)
        {
            err_info.info += " " + id.ToString();
        }
        notice_str = err_info.info;
        return true;
    }

    /// <summary>
    /// Maps a move item id to its move type; any id not listed gives Nomale.
    /// </summary>
    public static int GetMoveType(int item_id)
    {
        int move_type = (int)MoveType.Nomale;
        switch (item_id)
        {
            case (int)PROP_ID.MOVE_PROP:
                move_type = (int)MoveType.ItemMove;
                break;
            case (int)PROP_ID.MOVE_AND_ACCELERATE:
                move_type = (int)MoveType.Special;
                break;
            case (int)PROP_ID.LORD_MOVE_FREE_1:
                move_type = (int)MoveType.Lerp;
                break;
            case (int)PROP_ID.LORD_MOVE_FREE_30:
                move_type = (int)MoveType.Delay30M;
                break;
            case (int)PROP_ID.MOVE_PROP_STEPS:
                move_type = (int)MoveType.Step;
                break;
            case (int)PROP_ID.SVR_MOVE:
                move_type = (int)MoveType.SvrMoveDirect;
                break;
            default:
                move_type = (int)MoveType.Nomale;
                break;
        }
        return move_type;
    }

    /// <summary>
    /// Inverse of GetMoveType for the listed types. Nomale and unknown types map to SVR_MOVE, so a
    /// round trip through both methods doesn't return the original value for ordinary items.
    /// </summary>
    public static int GetItemIdByType(int type)
    {
        int type_int = 0;
        switch (type)
        {
            case (int)MoveType.SvrMoveDirect:
                type_int = (int)PROP_ID.SVR_MOVE;
                break;
            case (int)MoveType.ItemMove:
                type_int = (int)PROP_ID.MOVE_PROP;
                break;
            case (int)MoveType.Special:
                type_int = (int)PROP_ID.MOVE_AND_ACCELERATE;
                break;
            case (int)MoveType.Lerp:
                type_int = (int)PROP_ID.LORD_MOVE_FREE_1;
                break;
            case (int)MoveType.Step:
                type_int = (int)PROP_ID.MOVE_PROP_STEPS;
                break;
            case (int)MoveType.Delay30M:
                type_int = (int)PROP_ID.LORD_MOVE_FREE_30;
                break;
            default:
                type_int = (int)PROP_ID.SVR_MOVE;
                break;
        }
        return type_int;
    }

    /// <summary>
    /// Builds move_city_prepare_new. key1 is 0 when the player owns the item and its sale price
    /// otherwise; key2 is the current city id.
    /// </summary>
    public static MdNetParam GetMovePrepareParam(int item_id, int sid)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "move_city_prepare_new", 0);
        Item item = GetItemById(item_id);
        param.AddParam("key0", item.m_id);
        if (item.m_own > 0)
        {
            param.AddParam("key1", 0);
        }
        else
        {
            param.AddParam("key1", item.m_sale_price);
        }
        param.AddParam("key2", UserData.GetCityId());
        param.AddParam("key3", GetMoveType(item_id));
        param.AddParam("key4", sid);
        return param;
    }

    /// <summary>
    /// Always uses MOVE_PROP with move type ItemMove; key5 carries tid, and key4 isn't sent. On
    /// success the tiles at both coordinates are refreshed and the map is reloaded.
    /// </summary>
    public static MdNetParam GetMoveParam(long tid, Coord old_coord, Coord new_coord)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "move_city_new", 0);
        Item item = GetItemById((int)PROP_ID.MOVE_PROP);
        if (item.m_own > 0)
        {
            param.AddParam("key1", 0);
        }
        else
        {
            param.AddParam("key1", item.m_sale_price);
        }
        param.AddParam("key0", item.m_id);
        param.AddParam("key2", UserData.GetCityId());
        param.AddParam("key3", (int)MoveType.ItemMove);
        param.AddParam("key5", tid);
        param.m_suc_callback = (arg1) =>
        {
            MapModel.Fresh(old_coord);
            MapModel.Fresh(new_coord);
            MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
        };
        return param;
    }

    /// <summary>
    /// Random move: key6 carries id, the item id and price are 0, and the move type comes from
    /// GetMoveType(0). Success triggers only the map reload; no tiles are refreshed here.
    /// </summary>
    public static MdNetParam GetMoveParamRandom(string id)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "move_city_new", 0);
        param.AddParam("key6", id);
        param.AddParam("key2", UserData.GetCityId());
        param.AddParam("key0", 0);
        param.AddParam("key1", 0);
        param.AddParam("key3", GetMoveType(0));
        param.m_suc_callback = (arg1) =>
        {
            MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
        };
        return param;
    }

    /// <summary>
    /// Cross-server move. The SVR_MOVE item is sent with price 0 and no table lookup; other items
    /// send 0 when owned and their sale price otherwise.
    /// </summary>
    public static MdNetParam GetMoveSvrChangeParam(int svr_id, Coord old_coord, Coord new_coord, int item_id)
    {
        MdNetParam param = new MdNetParam(Const.s_server_url, "move_city_new", 0);
        param.AddParam("key4", svr_id);
        param.AddParam("key3", GetMoveType(item_id));
        if (item_id == (int)PROP_ID.SVR_MOVE)
        {
            param.AddParam("key0", item_id);
            param.AddParam("key1", 0);
        }
        else
        {
            Item item = GetItemById(item_id);
            param.AddParam("key0", item.m_id);
            if (item.m_own > 0)
            {
                param.AddParam("key1", 0);
            }
            else
            {
                param.AddParam("key1", item.m_sale_price);
            }
        }


        // The target coordinate is sent as a city id through CityModel.CoordToId.
        param.AddParam("key5", CityModel.CoordToId(new_coord));
        param.AddParam("key2", UserData.GetCityId());

        // On success it refreshes both tiles, forces a server-change refresh and broadcasts map,
        // city-moved, chat and event updates so those views reload.
        param.m_suc_callback = (arg1) =>
        {
            MapModel.Fresh(old_coord);
            MapModel.Fresh(new_coord);

            var hash = new Hashtable();
            hash.Add("force_refresh", true);
            MsgManager.Broadcast("system:action_svr_change_refresh", hash);
            MsgManager.Broadcast("system:action_logic_get_map", new Hashtable());
            MsgManager.Broadcast(MsgHelper.Action("data", "city_moved"), new Hashtable());
            MsgManager.Broadcast(MsgHelper.Action("data", "action_chat_update"), null);
            MsgManager.Broadcast(MsgHelper.Action("data", "action_event_update"), null);
        };
        return param;
    }

    /// <summary>
    /// Copies the id and name of every province from the text tables; a null source gives an empty
    /// list.
    /// </summary>
    public static List<province> GetProvinceList()
    {
        List<DocmBaseData.Province> data = DocmData.GetProvinceList();
        List<province> list = new List<province>();
        if (data != null)
        {
            for (int i = 0; i < data.Count; i++)
            {
                province temp;
                temp = new province();

                DocmBaseData.Province pro = data[i];
                temp.id = pro.id;
                temp.name = data[i].name;
                list.Add(temp);
            }
        }
        return list;
    }

    /// <summary>
    /// Finds the id's position within its own category list, in the order GetMyItemList sorts it;
    /// returns -1 when that list doesn't contain the item.
    /// </summary>
    public static int GetIndexInMyItemListById(int id)
    {
        PlayerItem item = GetPlayerItemById(id);
        List<PlayerItem> item_list = GetMyItemList(item.m_category);
        for (int i = 0, i_max = item_list.Count; i < i_max; i++)
        {
            if (id == item_list[i].m_id)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Picks the item with the largest function value among GetItemsByFunction(item_func) with
    /// default flags. Because the comparison is strict, the first of equal maxima wins, e.g. values
    /// 5, 10, 10 pick the first 10; when no value exceeds 0, a default Item is returned.
    /// </summary>
    public static Item GetMaxBuffItemByItemFunc(int item_func)
    {
        List<Item> item_list = new List<Item>();
        item_list = GetItemsByFunction(item_func);
        int max = 0;
        Item chest = new Item();
        for (int i = 0; i < item_list.Count; i++)
        {
            if (max < item_list[i].m_function_value)
            {
                max = item_list[i].m_function_value;
                chest = item_list[i];
            }
        }
        return chest;
    }

    /// <summary>
    /// True when the player owns at least one of the listed items; an empty list gives false.
    /// </summary>
    public static bool HasChestOpenAllItem(List<int> item_id)
    {
        for (int i = 0; i < item_id.Count; i++)
        {
            Item temp_item = GetItemById(item_id[i]);
            if (temp_item.m_own > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns a copy, so the chest keeps a list separate from the table row.
    /// </summary>
    public static List<int> ParseItemIdList(List<int> data)
    {
        List<int> res = new List<int>();
        for (int i = 0; i < data.Count; i++)
        {
            res.Add(data[i]);
        }
        return res;
    }

    /// <summary>
    /// Returns the first BUFF reward of the item, or a default Reward when it has none.
    /// </summary>
    public static Reward GetOtherReward(Item item)
    {
        for (int i = 0, i_max = item.m_reward_list.Count; i < i_max; i++)
        {
            Reward data = item.m_reward_list[i];
            if (data.m_type == (int)REWARD_TYPE.BUFF)
            {
                return data;
            }
        }
        return new Reward();
    }

    /// <summary>
    /// Rebuilds the whole chest and checks reward_id against the advance-open ids collected in
    /// GetChestById.
    /// </summary>
    public static bool IsOpenChestAdvance(int chest_id, int reward_id)
    {
        var chest = GetChestById(chest_id);
        if (chest.m_advance_open_id.Contains(reward_id))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Scans the recovery bag list for any item with the BUILDING_LV_UP_TUJIAN function type and
    /// stops at the first match.
    /// </summary>
    public static bool HasCastleLevelUpChest()
    {
        var has_chest = false;
        var chests = GetMyItemList((int)ItemListType.Recovery);
        foreach (PlayerItem chest in chests)
        {
            if (chest.m_function_type == (int)ITEM_FUNCTION.BUILDING_LV_UP_TUJIAN)
            {
                has_chest = true;
                break;
            }
        }
        return has_chest;
    }
}
