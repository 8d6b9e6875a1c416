/*
 * Renders the level-up item window: a header with the needed item's icon, name and owned/needed
 * counts, and a list whose rows are filled on demand from m_item_list. While a use or buy request
 * is pending, every RestoreGrayColor under the window is grayed and the clicked button is swapped
 * for a loading animation, which is kept in m_load_list by request type. view_reset_btn undoes
 * this when a reset arrives for the current type.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LevelUpItemView : WindowBaseView
{
	private InstantianObjList m_item_list_panel_inst = new InstantianObjList();
	private UIPlayTween play_tween = null;
	private BUTTON_TYPE m_cur_btn_type;
	/// <summary>
	/// Holds at most one loading animation per request type; Dictionary.Add throws on a duplicate
	/// key, so the old entry must be gone before a new one is added.
	/// </summary>
	private Dictionary<BUTTON_TYPE, GameObject> m_load_list = new Dictionary<BUTTON_TYPE, GameObject>();
	private List<Item> m_item_list;

	public LevelUpItemView()
	{
	}

	public override void view_init(Hashtable map)
	{
		m_ui_container.Prepare(new string[]{"item_title","item_icon","item_desc","gem_num"});
		play_tween=m_trans.GetComponent<UIPlayTween>();
		// SetItemListValue is registered as the fill callback; it takes a row transform and an
		// index into m_item_list.
		m_item_list_panel_inst.Init(m_ui_container["items_list_panel"].transform, m_ui_container["items_list_root"].transform, (GameObject)null);
		m_item_list_panel_inst.SetDynamic(SetItemListValue);
	}

	public override IEnumerator view_open(Hashtable map)
	{
		Util.SetActive(m_trans, true);

		if (play_tween != null)
		{
			play_tween.Play(true);
		}
		m_cur_btn_type = BUTTON_TYPE.LEVEL_UP_ITEM;
		NetParamCtlModel.CleanLoadAnim(m_load_list, BUTTON_TYPE.NONE);
		Item UseItem = (Item)map["item"];
		int owned_num=(int)map["owned_num"];
		int needed_num=(int)map["needed_num"];
		m_ui_container["item_icon"].icon = UseItem.m_icon_name;
		m_ui_container["window_title_desc"].text = GetItemName(UseItem.m_name);
		m_ui_container["own_desc"].text = owned_num.ToString();
		m_ui_container["need_desc"].text = DocmData.GetLabel (89) + needed_num.ToString();

		m_item_list = (List<Item>)map["item_list"];
		m_item_list_panel_inst.SetLayerMaxIdx(m_item_list.Count);
		yield break;
	}

	private void SetItemListValue(Transform trans, int index)
	{
		Item item = m_item_list[index];
		// The item id is encoded in the row name so that LevelUpItemCtl can read it back from a
		// button's ancestor.
		trans.name = Util.AddParam(item.m_id) + "items_list_item";
		m_ui_container[trans]["item_icon"].icon = item.m_icon_name;
		m_ui_container[trans]["item_name"].text = item.m_name;
		m_ui_container[trans]["item_desc"].text = item.m_desc;
		// Only a category 4 item with a positive owned count shows the owned tab and count;
		// everything else, including owned items of other categories, shows the buy tab with the
		// sale price in comma form.
		if(item.m_own>0&&item.m_category==4)
		{
			m_ui_container[trans]["have_item_status"].SetTab();
			m_ui_container[trans]["own_lb"].text = DocmData.GetEscLabel(26013,item.m_own.ToString());
		}
		else
		{
			m_ui_container[trans]["buy_item_status"].SetTab();
			m_ui_container[trans]["need_lb"].text = Util.LongValueToCommaString(item.m_sale_price);
		}
		// Rows built while a request is pending come out grayed, like the rest of the window.
		RestoreGrayColor[] grays = trans.GetComponentsInChildren<RestoreGrayColor>();
		SetGrayBtn(grays);

	}

	public override IEnumerator view_close(Hashtable map)
	{
		if (play_tween != null)
		{
			play_tween.Play(false);
		}
		else
		{
			m_ui_container[m_trans].active=false;
		}
		yield return false;
	}

	private void view_refresh_item_list(Hashtable map)
	{
		m_cur_btn_type = BUTTON_TYPE.LEVEL_UP_ITEM;
		NetParamCtlModel.CleanLoadAnim(m_load_list, BUTTON_TYPE.NONE);
		int owned_num=(int)map["owned_num"];
		int needed_num=(int)map["needed_num"];
		m_ui_container["own_desc"].text = owned_num.ToString ();
		m_ui_container["need_desc"].text = DocmData.GetLabel (89) + needed_num.ToString();
		m_item_list = (List<Item>)map["item_list"];
		m_item_list_panel_inst.SetLayerMaxIdx(m_item_list.Count, false);
	}
		
	/// <summary>
	/// Keeps the text after the first dash: "Rune-Power" gives "Power", a trailing dash as in
	/// "Rune-" gives an empty string, and a name without a dash comes back unchanged.
	/// </summary>
	private string GetItemName(string name)
	{
		if (name != null && !string.IsNullOrEmpty(name) && name.Contains ("-")) {
			int idex = name.IndexOf ('-');
			if (name.Length > idex + 1) {
				name = name.Substring (name.IndexOf ('-') + 1);
			} else {
				name = string.Empty;
			}
		}
		return name;
	}

	private void view_use_btn(Hashtable map)
	{
		SetBtnGrayRequest(map);
	}

	private void view_buy_btn_callback(Hashtable map)
	{
		SetBtnGrayRequest(map);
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

	IEnumerator view_reset_btn(Hashtable map)
	{
		SeqType type = (SeqType)map["type"];
		// Colors and the button are restored only for a reset of the tracked request type, but the
		// loading animation for that type is cleaned either way.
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
		Transform button = (Transform)map["button"];
		RestoreGrayColor[] grays = m_trans.GetComponentsInChildren<RestoreGrayColor>();
		foreach (RestoreGrayColor gray in grays)
		{
			gray.SetGray();
		}
		// Bounds are taken before the button is hidden and are passed, with its local position, to
		// UiUtil.LoadWeadLoad.
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(button);
		m_ui_container[button].active = false;
		GameObject load_anim = UiUtil.LoadWeadLoad(m_ui_container[button].parent, button.localPosition, bounds);
		NetParamCtlModel.CleanLoadAnim(m_load_list, m_cur_btn_type);
		m_load_list.Add(m_cur_btn_type, load_anim);
	}

}
