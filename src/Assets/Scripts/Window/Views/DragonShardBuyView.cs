/*
 * Shows a vertically scrolling list of items, each with the player's owned amount or its current
 * price, and greys out every button while a request is pending. view_init prepares the named
 * widgets once and binds SetDragonShardItemValue as the row filler. view_open then reads
 * item_list, own and an optional re_pos from the parameters and sets the row count. A button press
 * goes through SetBtnGrayRequest, which greys the buttons, hides the pressed one and stores a
 * loading object under m_cur_btn_type. view_reset_btn undoes this when it receives the matching
 * type.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using SQLite4Unity3d;
using System;

public class DragonShardBuyView : WindowBaseView
{
	private UIPlayTween m_play_tween;
	private TabGroup m_page_tab_root = new TabGroup();
	/// <summary>
	/// These widget names are prepared in view_init and then used as indexer keys into
	/// m_ui_container, so a renamed widget must be changed in both places.
	/// </summary>
	private static string[] needAddWidgetObj = new string[]{"dragonshard_buy_page",
															"dragonshard_info",
															"dragonshard_list_panel",
															"dragonshard_list_root"};
	/// <summary>
	/// Rows are filled on demand through SetDragonShardItemValue, which SetDynamic registers in
	/// view_init.
	/// </summary>
	private InstantianObjList m_dragon_shard_item_list = new InstantianObjList();
	private long m_own;
    private List<Item> m_item_list;

	private BUTTON_TYPE m_cur_btn_type;
    /// <summary>
    /// Holds one loading object per button type. SetBtnGrayRequest calls CleanLoadAnim for the key
    /// before Add, because Dictionary.Add throws if the key is already present.
    /// </summary>
    private Dictionary<BUTTON_TYPE, GameObject> m_load_list = new Dictionary<BUTTON_TYPE, GameObject>();

	public override void view_init(Hashtable hash_param)
	{
		base.view_init(hash_param);
		m_ui_container.Prepare(needAddWidgetObj);
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_play_tween.tweenTarget = m_trans.gameObject;
		m_page_tab_root.AddTab(m_ui_container["dragonshard_buy_page"].transform);

		m_dragon_shard_item_list.Init(m_ui_container["dragonshard_list_panel"].transform,
							m_ui_container["dragonshard_list_root"].transform,
							null, 170.0f, 0.0f, 1,
							InstantianObjList.ScrollDirection.Vertical, false);
		// The list calls this with each row's transform and data index, so it depends on
		// m_item_list, which is only set in view_open.
		m_dragon_shard_item_list.SetDynamic(SetDragonShardItemValue);
	}

    public override IEnumerator view_open(Hashtable hash_param)
	{
		UiUtil.SetClickable(m_trans, true);
		m_ui_container[m_trans].active = true;
		m_play_tween.Play(true);

		// This view only ever uses the buy button type. Calling CleanLoadAnim with NONE here
		// clears leftover loading objects on every open.
		m_cur_btn_type = BUTTON_TYPE.DRAGON_SHARD_BUY;
		NetParamCtlModel.CleanLoadAnim(m_load_list, BUTTON_TYPE.NONE);
		m_page_tab_root.SetTab(m_ui_container["dragonshard_buy_page"].transform);

        // item_list and own are required. If own is missing, unboxing the null entry to long
        // throws.
        m_item_list = (List<Item>)hash_param["item_list"];
        // re_pos defaults to true when the caller does not pass it.
        bool re_pos = true;
        if(hash_param.ContainsKey("re_pos"))
        {
            re_pos = (bool)hash_param["re_pos"];
        }
		m_own = (long)hash_param["own"];
		m_ui_container["dragonshard_info"]["owner_desc"].text = DocmData.GetEscLabel(11003,
																	Util.LongValueToCommaString(m_own));
        m_dragon_shard_item_list.SetLayerMaxIdx(m_item_list.Count, re_pos, false);

		yield break;
	}

    public override IEnumerator view_close(Hashtable hash_param)
    {
		BoxCollider max_box_collider = UiUtil.SetClickable(transform, false);
		if (max_box_collider != null)
		{
			max_box_collider.enabled = true;
		}
		if (m_play_tween != null)
		{
			m_play_tween.Play(false);
		}
		else
		{
			m_ui_container[m_trans].active = false;
		}
        CancelInvoke();
        yield break;
    }

	public void view_use_btn(Hashtable hash_param)
	{
		SetBtnGrayRequest(hash_param);
	}

	public void view_buy_use_btn_callback(Hashtable hash_param)
	{
		SetBtnGrayRequest(hash_param);
	}

    private void SetDragonShardItemValue(Transform trans, int idx)
    {
		// An index past the end of the data leaves the row untouched.
		if (idx >= m_item_list.Count)
		{
			return ;
		}

		// Prefixes the item id to the row name so that a click handler can read the id back from
		// the transform's name.
		trans.name = Util.AddParam(m_item_list[idx].m_id)+trans.name;
		m_ui_container[trans]["item_name"].text = m_item_list[idx].m_name;
		m_ui_container[trans]["item_icon"].icon = m_item_list[idx].m_icon_name;
		m_ui_container[trans]["item_desc"].text = m_item_list[idx].m_desc;
		m_ui_container[trans]["item_own_desc"].text = DocmData.GetEscLabel(26013, m_item_list[idx].m_own.ToString());
		// An owned count above zero shows the owned status. Zero or less shows the buy status with
		// the price from ItemModel, for example 12500 shown as "12,500".
		if (m_item_list[idx].m_own > 0)
		{
			m_ui_container[trans]["have_item_status"].active = true;
			m_ui_container[trans]["buy_item_status"].active = false;
		}
		else
		{
			m_ui_container[trans]["have_item_status"].active = false;
			m_ui_container[trans]["buy_item_status"].active = true;
			m_ui_container[trans]["buy_item_status"]["need_lb"].text = Util.LongValueToCommaString(
                ItemModel.GetItemNowPrice(m_item_list[idx].m_id));
		}

        // Rows that are built while a request is still pending come out grey, not just the rows
        // that existed when the button was pressed.
        RestoreGrayColor[] grays = trans.GetComponentsInChildren<RestoreGrayColor>();
		SetGrayBtn(grays);
    }

	private void SetGrayBtn(RestoreGrayColor[] grays)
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

	private IEnumerator view_reset_btn(Hashtable map)
	{
		// Greys are reset and the button is shown again only when the finished type matches the
		// current one; the type's loading object is cleared in every case.
		SeqType type = (SeqType)map["type"];
		if (m_cur_btn_type == type.m_type)
		{
			RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
			foreach (RestoreGrayColor gray in grays)
			{
				gray.Reset();
			}
			if (type.m_btn != null)
			{
				m_ui_container[type.m_btn].active = true;
			}
		}

		NetParamCtlModel.CleanLoadAnim(m_load_list, type.m_type);

		yield break;
	}

	private void SetBtnGrayRequest(Hashtable map)
	{
	 	// map["button"] must be a Transform.
	 	Transform button = (Transform)map["button"];
		RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
		foreach (RestoreGrayColor gray in grays)
		{
			gray.SetGray();
		}
		// The bounds are measured while the button is still active, so the loading object is
		// placed at the button's position and size before the button is hidden.
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(button);
		m_ui_container[button].active = false;
		GameObject obj = UiUtil.LoadWeadLoad(m_ui_container[button].parent, button.localPosition, bounds);
		NetParamCtlModel.CleanLoadAnim(m_load_list, m_cur_btn_type);
		m_load_list.Add(m_cur_btn_type, obj);
	}
}
