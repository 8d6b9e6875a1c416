/*
 * Runs the chest-opening window. On open it reads a chest id and a status from the parameters,
 * then either only renders the view, uses or buys-and-uses one chest through a blocking request,
 * or goes to the head image page. The buttons send open-one, open-all or buy-and-open requests
 * through NetParamCtlModel.AsyncRequest, naming action_success_callback, which picks the
 * more-items page (status 1) or the one-item page (status 2), and action_fail_callback, which
 * closes the window. Init registers those names under ASY_REQ_PREFIX. Actions share the chest id,
 * the two reward briefs, the last open count and the message broadcast on close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OpenItemCtl : WindowBaseCtl
{
    /// <summary>
    /// Passed as the button type with every async request below.
    /// </summary>
    private const BUTTON_TYPE m_cur_btn_type = BUTTON_TYPE.SHOP_CHEST_USE;
    
    /// <summary>
    /// Set by the open action and the page actions whenever the parameters carry chest_id, and read
    /// by every request button; it stays 0 until one of them sets it.
    /// </summary>
    private int m_chest_id = 0;

    /// <summary>
    /// Filled by the one-item, more-items and decoration pages; the description and buy-and-use
    /// buttons check its chest's open item list.
    /// </summary>
    private RewardShowBrief m_reward_brief;

    /// <summary>
    /// Set only by status 4 of action_open; the change-image button uses its first reward.
    /// </summary>
    private RewardShowBrief m_lord_reward_brief;

    /// <summary>
    /// The count sent by the last open-all or buy request, handed to the more-items page.
    /// </summary>
    private int m_last_time_open_num = 0;
    
    private bool window_open = false;

    /// <summary>
    /// Message name broadcast after the window closes; empty when none was given.
    /// </summary>
    private string m_call_back = string.Empty;

    /// <summary>
    /// Registers the names that the async requests below send on reset, success and failure; it
    /// must run before any of those requests.
    /// </summary>
    public static void Init()
    {
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("OpenItem", "action_reset_btn"), MsgHelper.Action("OpenItem", "action_reset_btn"), false);
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("OpenItem", "action_success_callback"), MsgHelper.Action("OpenItem", "action_success_callback"), true);
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("OpenItem", "action_fail_callback"), MsgHelper.Action("OpenItem", "action_fail_callback"), false);
    }

    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));
    }

    public override IEnumerator action_open(Hashtable hash_param)
    {
        window_open = true;
        yield return StartCoroutine(base.action_open(hash_param));
        
        // Without chest_id, the id from the last open is kept.
        if (hash_param.ContainsKey("chest_id")) {
            m_chest_id = (int)hash_param["chest_id"];
        }

        // The Hashtable indexer returns null for a missing key, so a missing call_back also
        // becomes empty.
        m_call_back = hash_param["call_back"] != null ? (string)hash_param["call_back"] : string.Empty;

        // Status defaults to 1, which opens one chest right away unless ten or more are owned.
        int status = 1;
        if (hash_param.ContainsKey("status"))
        {
            status = (int)hash_param["status"];
        }
        if (status == 1)
        {
            // Picks the first open item the player owns. If none is owned, item and reward end as
            // the last one in the list, or as a new Item and a default Reward when the list is
            // empty.
            Chest chest = ItemModel.GetChestById(m_chest_id);
            Item item = new Item();
            Reward reward = default(Reward);
            for (int i = 0; i < chest.m_open_item_list.Count; i++)
            {
                item = ItemModel.GetItemById(chest.m_open_item_list[i]);
                reward = ItemModel.GetOtherReward(item);
                if (item.m_own > 0)
                {
                    break;
                }
            }
            
            // With ten or more chests and an owned open item, the window is rendered and no
            // request is sent.
            if (chest.m_own >= 10 && item.m_own > 0)
            {
                AddParam(hash_param, "chest_id", m_chest_id);
                RenderView(hash_param);
            }
            else 
            {
                // use item or buy and use
                MdNetParam mdnp;
                // An owned chest is used; otherwise it is bought at its current price and used in
                // the same request.
                if (chest.m_own > 0)
                {
                    mdnp = ItemModel.ItemUse(m_chest_id , -1 , -1 , 0 , 0 ,0);
                    // The coroutine waits here until the request returns, so the error code below
                    // is final.
                    yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
                }
                else
                {
                    mdnp = ItemModel.ItemBuyUse(m_chest_id , ItemModel.GetItemNowPrice(m_chest_id) , -1 , -1 , 0 , 0 ,0);
                    yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));
                }

                // Code 0 plays the sound, renders and moves to the one-item page; any other code
                // closes the window through a broadcast.
                int err_code = NetProtocol.GetErrCode(mdnp, true);
                if (err_code == 0) 
                {
                    MusicManager.Play(Enum_Music.Open_Chest.ToString(), true, 1f, false);
                    AddParam(hash_param, "chest_id", m_chest_id);
                    RenderView(hash_param);
                    MsgManager.Broadcast(MsgHelper.Action("OpenItem", "action_open_oneitem_page"), new Hashtable());
                }
                else
                {
                    MsgManager.Broadcast(MsgHelper.Action("OpenItem", "action_close"), new Hashtable());
                }
            }
        }
        else if(status == 2)
        {
            // Status 2 only renders; status 3 also moves to the one-item page, and neither sends a
            // request. Other status values do nothing after the base open.
            AddParam(hash_param, "chest_id", m_chest_id);
            RenderView(hash_param);
        }
        else if (status == 3)
        {
            AddParam(hash_param, "chest_id", m_chest_id);
            RenderView(hash_param);
            MsgManager.Broadcast(MsgHelper.Action("OpenItem", "action_open_oneitem_page"), new Hashtable());
        }
        else if(status == 4)
        {
            Hashtable map = new Hashtable();
            map.Add("chest_id", m_chest_id);
            // Status 4 needs reward_brief in the parameters; it is kept for the head image page
            // and the change-image button.
            m_lord_reward_brief = (RewardShowBrief)hash_param["reward_brief"];
            MsgManager.Broadcast(MsgHelper.Action("OpenItem", "action_open_head_image_page"), map);
        }
    }

    private void action_success_callback(Hashtable hash_param)
    {
        // call_back_status comes from the suc_param built when the request was sent: 1 for
        // open-all and buy, 2 for open-one.
        int call_back_status = (int)hash_param["call_back_status"];
        MusicManager.Play(Enum_Music.Open_Chest.ToString(), true, 1f, false);
        string action;
        switch (call_back_status)
        {
            case 1:
                action = "action_open_moreitem_page";
                break;
            case 2:
                action = "action_open_oneitem_page";
                break;
            default:
                action = string.Empty;
                break;
        }
        // Any status other than 1 or 2 broadcasts with an empty action name; hash_param still
        // carries chest_id for the page actions.
        MsgManager.Broadcast(MsgHelper.Action("OpenItem", action), hash_param);
    }

    private void action_fail_callback(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("OpenItem", "action_close"), new Hashtable());
    }

    public override IEnumerator action_close(Hashtable hash_param)
    {
        window_open = false;
        yield return StartCoroutine(base.action_close(hash_param));
        // Broadcasts m_call_back with null parameters after the base close, even when it is empty.
        MsgManager.Broadcast(m_call_back, null);
        RenderView(hash_param);
    }

    #region plugin view callback action

    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("OpenItem", "action_close"), new Hashtable());
        RenderView(hash_param);
        yield break;
    }

    public IEnumerator action_open_oneitem_page(Hashtable hash_param)
    {
        // chest_id and call_back are overwritten only when present; ClearParam then leaves
        // reward_brief as the only parameter.
        if (hash_param.ContainsKey("chest_id"))
        {
            m_chest_id = (int)hash_param["chest_id"];
        }

        if (hash_param.ContainsKey("call_back"))
        {
            m_call_back = (string)hash_param["call_back"];
        }

        m_reward_brief = RewardShowModel.GetOpenChestRewardBrief(m_chest_id);
        ClearParam(hash_param);
        AddParam(hash_param, "reward_brief", m_reward_brief);
        yield return new WaitForEndOfFrame();
        RenderView(hash_param);
    }

    public IEnumerator action_open_moreitem_page(Hashtable hash_param)
    {
        // Uses the stored chest id and the count from the last request rather than anything in
        // hash_param.
        m_reward_brief = RewardShowModel.GetOpenChestRewardBrief(m_chest_id);
        ClearParam(hash_param);
        AddParam(hash_param, "open_num", m_last_time_open_num);
        AddParam(hash_param, "reward_brief", m_reward_brief);
        yield return new WaitForEndOfFrame();
        RenderView(hash_param);
    }

    public IEnumerator action_open_head_image_page(Hashtable hash_param)
    {
        if (hash_param.ContainsKey("chest_id"))
        {
            m_chest_id = (int)hash_param["chest_id"];
        }
        if (hash_param.ContainsKey("call_back"))
        {
            m_call_back = (string)hash_param["call_back"];
        }
        ClearParam(hash_param);
        AddParam(hash_param, "reward_brief", m_lord_reward_brief);
        yield return new WaitForEndOfFrame();
        RenderView(hash_param);
    }

    public IEnumerator action_open_decoration_page(Hashtable hash_param)
    {
        if (hash_param.ContainsKey("chest_id"))
        {
            m_chest_id = (int)hash_param["chest_id"];
        }

        if (hash_param.ContainsKey("call_back"))
        {
            m_call_back = (string)hash_param["call_back"];
        }

        m_reward_brief = RewardShowModel.GetOpenChestRewardBrief(m_chest_id);
        ClearParam(hash_param);
        AddParam(hash_param, "reward_brief", m_reward_brief);
        yield return new WaitForEndOfFrame();
        RenderView(hash_param);
    }

    public IEnumerator action_open_all_btn(Hashtable hash_param)
    {
        // Same choice as in action_open: the first owned open item, or else the last one in the
        // list.
        Chest chest = ItemModel.GetChestById(m_chest_id);
        Item item = new Item();
        Reward reward = default(Reward);
        for (int i = 0; i < chest.m_open_item_list.Count; i++)
        {
            item = ItemModel.GetItemById(chest.m_open_item_list[i]);
            reward = ItemModel.GetOtherReward(item);
            if (item.m_own > 0)
            {
                break;
            }
        }

        int num;
        // Opens the smaller of the chests owned and the reward count: owning 25 with a reward
        // count of 10 sends 10, while owning 4 sends 4.
        if (chest.m_own > reward.m_num)
        {
            num = reward.m_num;
        }
        else
        {
            num = chest.m_own;
        }

        m_last_time_open_num = num;
        AddParam(hash_param, "button", hash_param["button"]);
        RenderView(hash_param);
        // Sent with 0 and a price of 0 here, while the buy path sends 1 and the item's price.
        MdNetParam mdnp = ItemModel.RequestChestOpenAll(0, m_chest_id, item.m_id, num, 0);
        mdnp.m_wait_time = 0.9f;
        Hashtable suc_param = new Hashtable();
        // Status 1 sends the success callback on to the more-items page.
        suc_param.Add("call_back_status", 1);
        suc_param.Add("chest_id", m_chest_id);
        NetParamCtlModel.AsyncRequest(mdnp, m_cur_plugin, m_cur_btn_type, (Transform)hash_param["button"], MsgHelper.Action("OpenItem", "action_success_callback"), suc_param, MsgHelper.Action("OpenItem", "action_fail_callback"));
        yield break;
    }

    public IEnumerator action_open_btn(Hashtable hash_param)
    {
        // Uses a single chest; status 2 below sends success on to the one-item page.
        MdNetParam mdnp = ItemModel.ItemUse(m_chest_id, -1, -1, 0, 0, 0);
        AddParam(hash_param, "request_step", 0);
        AddParam(hash_param, "button", hash_param["button"]);
        RenderView(hash_param);
        mdnp.m_wait_time = 0.9f;
        Hashtable suc_param = new Hashtable();
        suc_param.Add("call_back_status", 2);
        suc_param.Add("chest_id", m_chest_id);
        NetParamCtlModel.AsyncRequest(mdnp, m_cur_plugin, m_cur_btn_type, (Transform)hash_param["button"], MsgHelper.Action("OpenItem", "action_success_callback"), suc_param, MsgHelper.Action("OpenItem", "action_fail_callback"));
        yield break;
    }

    public IEnumerator action_open_moreitem_desc(Hashtable hash_param)
    {
        // ClearParam runs first, so when the brief's chest has no open items nothing is rendered.
        ClearParam(hash_param);
        if (m_reward_brief.m_chest.m_open_item_list.Count == 0)
        {
            yield break;
        }

        AddParam(hash_param, "reward_brief", m_reward_brief);
        RenderView(hash_param);
    }

    public IEnumerator action_buy_and_use_btn(Hashtable hash_param)
    {
        Chest chest = ItemModel.GetChestById(m_chest_id);
        if (m_reward_brief.m_chest.m_open_item_list.Count == 0)
        {
            yield break;
        }

        // The check reads the stored brief, but the item bought is always the first open item of
        // the chest as loaded here.
        int need_item_id = chest.m_open_item_list[0];
        Item item = ItemModel.GetItemById(need_item_id);
        // An item dearer than GetConsumeRemind asks for confirmation first, and the dialog calls
        // the callback with the item; otherwise the callback is broadcast at once.
        if (item.m_price > DataUtil.GetConsumeRemind())
        {
            Hashtable map = new Hashtable();
            map.Add("item", item);
            string call_back = MsgHelper.Action("OpenItem", "action_buy_and_use_btn_callback");
            string content = DocmData.GetLabel(16023);
            MdUtil.ConsumeRemind(call_back, content, map);
        }
        else
        {
            Hashtable map = new Hashtable();
            map.Add("item", item);
            MsgManager.Broadcast(MsgHelper.Action("OpenItem", "action_buy_and_use_btn_callback"), map);            
        }
    }

    public IEnumerator action_buy_and_use_btn_callback(Hashtable hash_param)
    {
        Item item = (Item)hash_param["item"];
        Chest chest = ItemModel.GetChestById(m_chest_id);
        Reward reward = ItemModel.GetOtherReward(item);

        // calc buy item number
        int num;
        // Same as open-all: the smaller of the chests owned and the reward count.
        if (chest.m_own > reward.m_num)
        {
            num = reward.m_num;
        }
        else
        {
            num = chest.m_own;
        }
        m_last_time_open_num = num;
        MdNetParam mdnp = ItemModel.RequestChestOpenAll(1, m_chest_id, item.m_id, num, item.m_price);
        AddParam(hash_param, "request_step", 0);
        AddParam(hash_param, "button", hash_param["button"]);
        RenderView(hash_param);

        mdnp.m_wait_time = 0.9f;
        Hashtable suc_param = new Hashtable();
        suc_param.Add("call_back_status", 1);
        suc_param.Add("chest_id", m_chest_id);
        NetParamCtlModel.AsyncRequest(mdnp, m_cur_plugin, m_cur_btn_type, (Transform)hash_param["button"], MsgHelper.Action("OpenItem", "action_success_callback"), suc_param, MsgHelper.Action("OpenItem", "action_fail_callback"));
        yield break;
    }

    private IEnumerator action_reset_btn(Hashtable map)
    {
        // Reads the sequence type from the message and puts it back into the same table, then
        // renders with it.
        SeqType rst = (SeqType)map["type"];
        AddParam(map, "type", rst);
        RenderView(map);
        yield break;
    }

    public IEnumerator action_change_image_btn(Hashtable hash_param)
    {
        // open head change page
        Hashtable map = new Hashtable();
        // Needs at least one reward in the lord brief; its id picks the avatar to select on the
        // avatar page.
        map.Add("select_id", (int)m_lord_reward_brief.m_reward_list[0].m_id);
        map.Add("is_open_from_info", false);
        MsgManager.Broadcast(MsgHelper.Action("PlayerAvatarChange", "action_open"), map);
        // The avatar page opens first, and this window then closes, passing on the same map.
        MsgManager.Broadcast(MsgHelper.Action("OpenItem", "action_close"), map);
        yield break;
    }

    public IEnumerator action_change_later_btn(Hashtable hash_param)
    {
        // Closes through the same broadcast as the close button, so m_call_back still fires.
        MsgManager.Broadcast(MsgHelper.Action("OpenItem", "action_close"), new Hashtable());
        yield break;
    }

    public IEnumerator action_decoration_ok_btn(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action("OpenItem", "action_close"), new Hashtable());
        yield break;
    }
    #endregion
}
