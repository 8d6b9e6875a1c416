/*
 * Renders the gem mine screen from the detail list that the controller puts under "gem_mine_cur".
 * SetPageInfo branches on the model's digging status into one of three layouts. The digging and
 * finish layouts add a tab for the active mine above the shared scrolling list, while the free
 * layout hides that tab and moves the list up. In the digging layout, a repeating timer fills a
 * progress bar and countdown from the stored start and end times. Once the end time passes, it
 * broadcasts a refresh so the status is read again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GemMineView : BuildingBaseView {
	private static string[] needAddWidgetObj = new string[]
	{
	};

	public InstantianObjList m_gem_mine_item_list = new InstantianObjList();

	private UIPlayTween m_play_tween;
	/// <summary>
	/// Copied from the digging mine's detail and read by SetInDigginging on every tick.
	/// </summary>
	private long m_end_time;
	private long m_start_time;

	public GemMineView()
	{
	}
    
	public override void view_init(Hashtable map)
	{
		base.view_init(map);
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_ui_container.Prepare(needAddWidgetObj);
		m_gem_mine_item_list.Init(m_ui_container["gem_mine_list_panel"].transform, m_ui_container["gem_mine_list_root"].transform, m_ui_container["gem_mine_list_root"]["gem_mine_list_item"].gameObject , 240f, 200f, 3, InstantianObjList.ScrollDirection.Vertical, false);
	}

	public override IEnumerator view_open(Hashtable map)
	{
		UiUtil.SetClickable(transform, true);
		Util.SetActive(m_trans, true);
		if (m_play_tween != null)
		{
			m_play_tween.Play(true);
		}
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_set_building_info"), new Hashtable());
		m_ui_container["building_top_info_root"]["building_desc"].active = false;
		SetPageInfo(map);
		yield break;
	}

	public IEnumerator view_refresh(Hashtable map)
	{
		SetPageInfo(map);
		yield break;
	}

	public override IEnumerator view_close(Hashtable hash_param)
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

	IEnumerator view_finish_state_btn(Hashtable hash_param)
	{
		Hashtable hash_table = new Hashtable();
		Transform trans = m_ui_container["gem_mine_icon_root"].transform;
		List<Reward> reward_list = new List<Reward>();
		Reward reward = new Reward();
		reward.m_type = (int)Enum_Reward.Reward_Crystal;
		reward_list.Add(reward);
		Vector3 start_pos = UICameraManeger.GetInstance().GetUICamera().WorldToScreenPoint(trans.position);
		CollectEffectParam param = EffectModel.GetSimpleCollectParam(start_pos, reward_list, null);
		hash_table.Add("collect_effect_parma", param);
		MsgManager.Broadcast(MsgHelper.Action("Effect", "action_collect_effect"), hash_table);
		yield break;
	}

	void SetPageInfo(Hashtable map)
	{
		// Status 0, 1 and 2 pick the free, digging and finish layouts. Any other value leaves the
		// screen as it was.
		List<GemMineDetail> detail_list = (List<GemMineDetail>)map["gem_mine_cur"];
		int statu = GemMineModel.GetDiggingStatus();
		switch (statu)
		{
		case 0:
			SetFreeStatusInfo(detail_list);
			break;
		case 1:
			SetDiggingStatusInfo(detail_list);
			break;
		case 2:
			SetFinishStatusInfo(detail_list);
			break;
		default:
			break;
		}
	}

	void SetFreeStatusInfo(List<GemMineDetail> detail_list)
	{
		SetFreeTopInfo();
		SetFreeWidget();
		SetGemMimeListInfo(detail_list);
	}

	void SetDiggingStatusInfo(List<GemMineDetail> detail_list)
	{
		int id = GemMineModel.GetDiggingId();
		// The digging id is used directly as an index into the detail list, so it must lie between
		// 0 and Count - 1.
		SetOtherTopInfo(detail_list[id], 67000);
		SetOtherSameInfo(detail_list, id);
		m_ui_container["digging_state"].SetTab();
		m_start_time = detail_list[id].m_start_time;
		m_end_time = detail_list[id].m_end_time;
		// The timer is cancelled first so each refresh restarts one timer rather than adding
		// another. The 0 delay fills the bar at once.
		CancelInvoke("SetInDigginging");
		InvokeRepeating("SetInDigginging", 0f, 0.9f);
	}

	void SetFinishStatusInfo(List<GemMineDetail> detail_list)
	{
		int id = GemMineModel.GetDiggingId();
		SetOtherTopInfo(detail_list[id], 67026);
		SetOtherSameInfo(detail_list, id);
		m_ui_container["finish_state"].SetTab();
	}

	void SetOtherSameInfo(List<GemMineDetail> detail_list, int id)
	{
		SetOtherWidgetn();
		Transform trans = m_ui_container["gem_item_tab"]["gem_mine_icon_root"].transform;
		SetGemMineItemValue(trans, detail_list[id] , true);
		SetGemMimeListInfo(detail_list);
	}

	void SetGemMimeListInfo(List<GemMineDetail> detail_list)
	{
		List<Transform> trans_list = new List<Transform>();
		m_gem_mine_item_list.GopInstantiate(detail_list.Count, ref trans_list, true, false);
		for(int i=0; i<detail_list.Count; i++)
		{
			SetGemMineItemValue(trans_list[i], detail_list[i]);
		}
		m_gem_mine_item_list.UpdateCamera(true);
	}

	void SetGemMineItemValue(Transform trans, GemMineDetail gem_mine_cur, bool IsSlideItem=false)
	{
		// List rows get the mine id prepended to their name so the controller's click handler can
		// read it back. The top tab item keeps its name.
		if(!IsSlideItem)
			trans.name = Util.AddParam(gem_mine_cur.m_id)+trans.name;

		// A separate label is used when the day count is exactly 1.
		if(gem_mine_cur.m_day == 1)
		{
			m_ui_container[trans]["dig_time_lb"].text = DocmData.GetEscLabel(67035, Util.LongValueToCommaString(gem_mine_cur.m_day));
		}
		else
		{
			m_ui_container[trans]["dig_time_lb"].text = DocmData.GetEscLabel(67034, Util.LongValueToCommaString(gem_mine_cur.m_day));
		}
		m_ui_container[trans]["gem_mine_icon"].icon = gem_mine_cur.m_icon_name;
		m_ui_container[trans]["gem_mine_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 66);
		m_ui_container[trans]["gem_mine_name_desc"].text = gem_mine_cur.m_name;
		if(!IsSlideItem)
		{
			// Any non-zero status on a row shows the status background, and zero hides it.
			if(gem_mine_cur.m_status != 0)
			{
				m_ui_container[trans]["digging_statu_bg"].active = true;
				m_ui_container[trans]["digging_statu_bg"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_BG, 41);
			}
			else
			{
				m_ui_container[trans]["digging_statu_bg"].active = false;
			} 
		}
	}

	void SetFreeTopInfo()
	{
		m_ui_container["building_info_root"]["info_top_free_desc"].text = DocmData.GetLabel(67025);
		m_ui_container["building_info_root"]["info_top_free_statu"].SetTab();
	}

	void SetOtherTopInfo(GemMineDetail cur_detail, int label_id)
	{
		m_ui_container["building_info_root"]["info_top_digging_desc"].text = DocmData.GetLabel(label_id);
		m_ui_container["building_info_root"]["info_top_digging_statu"].SetTab();
		// The rate is divided by 100 before display, so 2500 becomes 25.
		m_ui_container["building_info_root"]["info_top_digging_statu"]["rate_desc"].text = DocmData.GetEscLabel(67001, GemMineModel.SetDecimal(cur_detail.m_rate/100f,2));
		m_ui_container["building_info_root"]["info_top_digging_statu"]["num_desc"].text = DocmData.GetEscLabel(67002, Util.LongValueToCommaString(cur_detail.m_digging_wokers));
		// Income is workers plus workers × rate / 10000, rounded, matching the amount the
		// controller sends on collect. For example, 40 workers at rate 2500 show 50.
		int income = (int)Mathf.RoundToInt(cur_detail.m_digging_wokers * (cur_detail.m_rate/10000f) + cur_detail.m_digging_wokers);
		m_ui_container["building_info_root"]["info_top_digging_statu"]["income_desc"].text = DocmData.GetEscLabel(67027, Util.LongValueToCommaString(income));
	}

	void SetFreeWidget()
	{
		m_ui_container["gem_item_tab"].active = false;
		// Stacks the info block, divider and list anchor downward. The free layout leaves out the
		// gem tab, so the list sits higher.
		UiUtil.SetWidgetUpDown(m_ui_container["building_info_root"].transform, m_ui_container["split_bg"].transform, 2f);
		UiUtil.SetWidgetUpDown(m_ui_container["split_bg"].transform, m_ui_container["gem_mine_top_left"].transform, -10f);
		// Shifts the list root by the gap between the anchor and the panel's top_left marker, then
		// moves the marker onto the anchor. As a result, a later call moves the root only by how
		// far the anchor itself has moved.
		m_ui_container["gem_mine_list_panel"]["gem_mine_list_root"].transform.position += 
			m_ui_container["gem_mine_top_left"].transform.position - m_ui_container["gem_mine_list_panel"]["top_left"].transform.position;
		m_ui_container["gem_mine_list_panel"]["top_left"].transform.position = m_ui_container["gem_mine_top_left"].transform.position;
	}

	void SetOtherWidgetn()
	{
		m_ui_container["gem_item_tab"].active = true;
		UiUtil.SetWidgetUpDown(m_ui_container["building_info_root"].transform, m_ui_container["gem_item_tab"].transform, 2f);
		UiUtil.SetWidgetUpDown(m_ui_container["gem_item_tab"].transform, m_ui_container["split_bg"].transform, 2f);
		UiUtil.SetWidgetUpDown(m_ui_container["split_bg"].transform, m_ui_container["gem_mine_top_left"].transform, -10f);
		m_ui_container["gem_mine_list_panel"]["gem_mine_list_root"].transform.position += 
			m_ui_container["gem_mine_top_left"].transform.position - m_ui_container["gem_mine_list_panel"]["top_left"].transform.position;
		m_ui_container["gem_mine_list_panel"]["top_left"].transform.position = m_ui_container["gem_mine_top_left"].transform.position;
	}

	void SetInDigginging()
	{
		// Stops ticking once the gem tab is hidden, as happens after a switch to the free layout.
		if(!m_ui_container["gem_item_tab"].active)
		{
			CancelInvoke("SetInDigginging");
			return;
		}
		// This is the remaining time. At exactly zero the bar is set full directly; below zero the
		// timer stops and a refresh is broadcast.
		long statu = m_end_time - TimerManager.GameTime();

		if(statu >= 0)
		{
			if(statu == 0)
			{
				m_ui_container["gem_item_tab"]["item_progress_bar"].sliderValue = 1f; 
			}
			else
			{
				// This is the fraction elapsed. With start 1000, end 1600 and now 1450, 150 of 600
				// remain, so the bar shows 1 - 0.25 = 0.75.
				m_ui_container["gem_item_tab"]["item_progress_bar"].sliderValue = ConvertSliderValue((float)statu/(float)(m_end_time - m_start_time));
			}

			m_ui_container["gem_item_tab"]["digging_state"]["time_desc"].text = Util.SecToDHMS(statu);
		}
		else
		{
			CancelInvoke("SetInDigginging");
			MsgManager.Broadcast(MsgHelper.Action("GemMine", "action_refresh"), new Hashtable()); 
		}
	}

	float ConvertSliderValue(float left)
	{
		return 1f - left;
	}
}
