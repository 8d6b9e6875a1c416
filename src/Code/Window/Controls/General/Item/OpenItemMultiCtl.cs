/*
 * Handles a window that opens a chest either once or many times at one go. action_open stores the
 * chest id, the use limit and an optional callback name from the open parameters. The two button
 * actions send either a single item-use request or a bulk VIP chest-open request through
 * NetParamCtlModel.AsyncRequest, both tagged SHOP_CHEST_USE. Init must run first so the async
 * success, failure and reset replies reach this controller's private handlers by message name. On
 * success, the status flag carried with the request picks the follow-up window, and both success
 * and failure close this window.
 */
using System.Collections;
using System;
using UnityEngine;
public class OpenItemMultiCtl : WindowBaseCtl
{
    private const BUTTON_TYPE m_cur_btn_type = BUTTON_TYPE.SHOP_CHEST_USE;

    /// <summary>
    /// Set only in action_open, so both request buttons depend on action_open having run first.
    /// </summary>
    private int m_cur_chest_id;
    private int m_use_limit;
	/// <summary>
	/// Stays empty unless the open parameters contain "call_back", and is passed unchanged into
	/// every success payload.
	/// </summary>
	private string m_callback = string.Empty;

	public static void Init()
	{
        // Each listener maps the ASY_REQ_PREFIX-prefixed name to the local action of the same
        // name, so replies from NetParamCtlModel.AsyncRequest land on action_reset_btn,
        // action_success_callback and action_fail_callback.
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("OpenItemMulti", "action_reset_btn"), MsgHelper.Action("OpenItemMulti", "action_reset_btn"), false);
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("OpenItemMulti", "action_success_callback"), MsgHelper.Action("OpenItemMulti", "action_success_callback"), true);
        MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("OpenItemMulti", "action_fail_callback"), MsgHelper.Action("OpenItemMulti", "action_fail_callback"), false);
	}
    private IEnumerator action_init(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_init(hash_param));

        yield break;
    }
    public override IEnumerator action_open(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_open(hash_param));
        
        // The unboxing casts throw if "use_limit" or "chest_id" is missing or is not a boxed int.
        // use_limit is written back through AddParam so RenderView can read it.
        this.m_use_limit = (int)hash_param["use_limit"];
        this.AddParam(hash_param, "use_limit", this.m_use_limit);
        this.m_cur_chest_id = (int)hash_param["chest_id"];
		if(hash_param.Contains("call_back"))
		{
			this.m_callback = (string)hash_param["call_back"];
		}
        // Rendering comes after the fields are captured, so the view sees this opening's chest and
        // limit.
        this.RenderView(hash_param);

        yield break;
    }
    public override IEnumerator action_close(Hashtable hash_param)
    {
        yield return StartCoroutine(base.action_close(hash_param));
        this.RenderView(hash_param);


        yield break;
    }

    public IEnumerator action_close_btn(Hashtable hash_param)
    {
        // Sends close to this window's own plugin with empty parameters, which reaches
        // action_close.
        MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), new Hashtable());
        yield break;
    }

    public IEnumerator action_open_single_btn(Hashtable hash_param)
    {
        Transform btn = (Transform)hash_param["button"];
        // Builds a request to use the current chest; the other fixed arguments are passed as they
        // are.
        MdNetParam net_param = ItemModel.ItemUse(m_cur_chest_id, -1, -1, 0, 0, 0);
        net_param.m_wait_time = 0.9f;
        // request_step 0 and the pressed button go to the view before the request starts, so it
        // can gray the buttons and swap that button for a loading widget while the reply is
        // pending.
        AddParam(hash_param, "request_step", 0);
        AddParam(hash_param, "button", btn);
        RenderView(hash_param);
        Hashtable suc_param = new Hashtable();
        // Status 0 marks the single-open path; action_success_callback switches on this value.
        suc_param.Add("call_back_status", 0);
        suc_param.Add("chest_id", this.m_cur_chest_id);
		suc_param.Add("call_back", this.m_callback);

        NetParamCtlModel.AsyncRequest(
            net_param,
            this.m_cur_plugin,
            BUTTON_TYPE.SHOP_CHEST_USE,
            btn,
            MsgHelper.Action("OpenItemMulti", "action_success_callback"),
            suc_param,
            MsgHelper.Action("OpenItemMulti", "action_fail_callback")
        );
        yield break;
    }
    public IEnumerator action_open_muti_btn(Hashtable hash_param)
    {
        Transform btn = (Transform)hash_param["button"];
        // Bulk open of the current chest, passing the use limit taken from the open parameters.
        MdNetParam net_param = ItemModel.VipChestOpen(this.m_cur_chest_id,this.m_use_limit);
        net_param.m_wait_time = 0.9f;
        AddParam(hash_param, "request_step", 0);
        AddParam(hash_param, "button", btn);
        RenderView(hash_param);
        Hashtable suc_param = new Hashtable();
        // Status 1 sends the success reply to the ItemChestDetail branch.
        suc_param.Add("call_back_status", 1);
        suc_param.Add("chest_id", this.m_cur_chest_id);
		suc_param.Add("call_back", this.m_callback);

        NetParamCtlModel.AsyncRequest(
            net_param,
            this.m_cur_plugin,
            BUTTON_TYPE.SHOP_CHEST_USE,
            btn,
            MsgHelper.Action("OpenItemMulti", "action_success_callback"),
            suc_param,
            MsgHelper.Action("OpenItemMulti", "action_fail_callback")
        );

        yield break;
    }
    private void action_success_callback(Hashtable hash_param)
    {
		// The cast throws if the key is missing. Any value other than 0 or 1 matches no case, but
		// the window still closes below.
		int back_flag = (int)hash_param["call_back_status"];
        MusicManager.Play(((Enum_Music)Enum.Parse(typeof(Enum_Music), "Open_Chest")).ToString(), true, 1.0f);
        Hashtable next_param = new Hashtable();
		RewardShowBrief reward_show_brief;
        switch (back_flag)
        {
            case 0:
                // Status 2 is forwarded to the OpenItem window together with the chest id and
                // callback name.
                next_param.Add("chest_id", (int)hash_param["chest_id"]);
				next_param.Add("call_back", (string)hash_param["call_back"]);
                next_param.Add("status", 2);
                MusicManager.Play(((Enum_Music)Enum.Parse(typeof(Enum_Music), "Open_Chest")).ToString(), true, 1.0f);
                MsgManager.Broadcast(MsgHelper.Action("OpenItem", "action_open"), next_param);
                MsgManager.Broadcast(MsgHelper.Action("OpenItem", "action_open_oneitem_page"), next_param);
                break;
            case 1:
                next_param.Add("chest_id", (int)hash_param["chest_id"]);
				next_param.Add("call_back", (string)hash_param["call_back"]);
                // The chest's reward brief is fetched here, and only its reward list is passed on.
                reward_show_brief = RewardShowModel.GetOpenChestRewardBrief((int)hash_param["chest_id"]);
                next_param.Add("reward_list", reward_show_brief.m_reward_list);
                MsgManager.Broadcast(MsgHelper.Action("ItemChestDetail", "action_open"), next_param);
                break;

        }
        // Runs after either branch, so this window closes once the follow-up window has been asked
        // to open.
        MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_close"), new Hashtable());
    }

    private void action_fail_callback(Hashtable hash_param)
    {
        MsgManager.Broadcast(MsgHelper.Action(this.m_cur_plugin, "action_close"), new Hashtable());
    }

    private IEnumerator action_reset_btn(Hashtable map)
    {
        // The reply's SeqType is added back under "type" so the view's reset handler can tell
        // which button type to restore.
        SeqType rst = (SeqType)map["type"];
        this.AddParam(map, "type", rst);
        this.RenderView(map);
        yield break;
    }
}
