/*
 * Runs the city wall window, which has a training page (m_citywall_status 0) and a repair page
 * (any other value). view_open reads one Hashtable and fills the queue item, the page layout, the
 * heal badges and both space bars. It then broadcasts a tab action, and that tab's handler fills
 * the pooled list from a brief list. m_cur_status (0 normal, 1 savage, else elves) picks the tab
 * and is read by every step. While a queue item shows, SetInTraining ticks each second and
 * broadcasts action_open once the end time passes; view_train_or_heal_callback reruns the same
 * fill steps after a train or heal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CitywallView : BuildingBaseView {

	/// <summary>
	/// Handed to m_ui_container.Prepare in view_init before any other widget lookup in this class.
	/// </summary>
	private static string[] needAddWidgetObj = new string[] { 
		"normal_tab_btn",
        "savage_tab_btn",
        "elves_tab_btn",
		"heal_list_panel",
		"has_heal_status_root",
		"repair_bottom_right_pos",
		"train_bottom_right_pos",
		"train_progress_bar_status",
		"heal_progress_bar_status",
	};


	/// <summary>
	/// Open/close tween found on the root in view_init; when it is absent, the close paths hide the
	/// root directly.
	/// </summary>
	private UIPlayTween play_tween;
	/// <summary>
	/// 0 selects the training page. view_open does nothing for values other than 0 and 1.
	/// SetTrainHeal and the tab handlers treat any non-zero value as the repair page, and heal
	/// badges show only for exactly 1.
	/// </summary>
	private int m_citywall_status;
	/// <summary>
	/// Row pool under heal_list_panel; each tab handler asks it for one row transform per brief
	/// entry.
	/// </summary>
	public InstantianObjList m_train_list_inst = new InstantianObjList();
	private string train_item_name = "fort_list_item";
	private GameObject train_list_obj;
	/// <summary>
	/// The code uses this to pick the list tab: 0 normal, 1 savage, anything else elves.
	/// SetInTraining also sends it back as train_status when it reopens the view.
	/// </summary>
	private int m_cur_status; // 0:train 1:heal
	/// <summary>
	/// Assigned only when the open map has open_elves, so otherwise it keeps its previous value
	/// (false at first). True selects type_3_tab, the group with an elves button, instead of
	/// type_2_tab.
	/// </summary>
	private bool m_b_open_elves; // elves open
	/// <summary>
	/// Total shown on has_heal_status; 0 when the map lacks can_heal_count.
	/// </summary>
	private int m_can_heal_count;
	private CityWallSpace m_defense_space;
	private CityWallSpace m_heal_space;
	private bool m_is_training;
	private bool m_is_healing;
	/// <summary>
	/// Holds either the training or the healing queue entry, whichever SetTrainingInfo picked. An
	/// m_id of -1 means nothing is queued and keeps the tab and timer from being filled.
	/// </summary>
	private CityWallTrain m_defense_train;
	private TroopDetail m_troop_detail;
	private Transform m_traning_trans;
	/// <summary>
	/// Brief list of the tab being shown; SetHealItemValue reads it by the same index as the row
	/// transforms.
	/// </summary>
	private List<CityWallBrief> m_train_brief;


	/// <summary>
	/// Prepare runs first with the widget names. DynamicLoadNode then places the item prefabs, and
	/// only after that is the row pool set up over heal_list_panel and heal_list_root.
	/// </summary>
	public override void view_init (Hashtable map) {
		base.view_init (map);
		play_tween = m_trans.GetComponent<UIPlayTween>();
		m_ui_container.Prepare(needAddWidgetObj);
		DynamicLoadNode ();
		// The template argument is null; rows are created later by GopInstantiate in the tab
		// handlers.
		m_train_list_inst.Init (m_ui_container ["heal_list_panel"].transform, m_ui_container ["heal_list_root"].transform, (GameObject)null);
	}

	/// <summary>
	/// Called once from view_init. It puts one fort_list_item copy, without its BoxCollider if it
	/// had one, under heal_list_item, and one fort_simple_item under the queue tab's
	/// fort_simple_root. Both prefab paths are m_item_path plus the prefab name.
	/// </summary>
	public void DynamicLoadNode() {
		train_list_obj = ResourceManager.LoadInstantiate(m_item_path + train_item_name);
		BoxCollider bc = train_list_obj.GetComponent<BoxCollider>();
		if (bc != null)
			Object.DestroyObject(bc);
		UiUtil.SetParent(train_list_obj, m_ui_container["heal_list_panel"]["heal_list_item"].transform);

		GameObject item_gameobj = ResourceManager.LoadInstantiate(m_item_path + "fort_simple_item");
		UiUtil.SetParent(item_gameobj, m_ui_container["training_item_tab"]["training_info_item"]["fort_simple_root"].transform);
	}

	//<param  troop_status: train or heal>
	public override IEnumerator view_open (Hashtable map) {
		// Clicks are re-enabled, the root is shown and the open tween is started before any
		// content is filled.
		UiUtil.SetClickable(transform, true);
		Util.SetActive (m_trans, true);
		play_tween.Play(true);

		// Cast without a check. The open map must always carry citywall_status, train_status,
		// is_training, is_healing, defense_space and heal_space, or a cast here or in the helpers
		// throws.
		m_citywall_status = (int)map["citywall_status"];

        // Only re_position is forwarded with the tab broadcast. The tab handler also casts
        // train_status, citywall_status and a brief list without checks, so the map it finally
        // receives must hold those too.
        Hashtable param = new Hashtable();
        param.Add("re_position", map["re_position"]);
        if (map.ContainsKey("open_elves"))
        {
            m_b_open_elves = (bool)map["open_elves"];
        }
        
        if (m_b_open_elves)
        {
            m_ui_container["citywall_btn_group"]["type_3_tab"].SetTab();
        }
        else
        {
            m_ui_container["citywall_btn_group"]["type_2_tab"].SetTab();
        }

		// All five tab badges are hidden first because SetBuildingInfo only updates the badges of
		// the one group chosen by m_b_open_elves. The other group's badges would otherwise keep
		// their old state.
		SetHealStatusUnactive ();
		// set training info
		SetTrainingInfo (map);
		// set training heal toggle
		SetTrainHeal ();
		// set building info
		SetBuildingInfo (map);
		// set training space info
		SetSpaceInfo (map);

		// Read after the fill steps, which do not use it. It chooses the tab action below and is
		// the value SetInTraining later sends back.
		m_cur_status = (int)map ["train_status"];
		// Example: citywall_status 0 with train_status 1 broadcasts action_savage_tab_btn, and 2
		// or 3 reach the elves tab. citywall_status 1 ignores train_status and goes to
		// action_set_repair_page, which reads cur_status instead.
		if (m_citywall_status == 0) {
			// check cur_status
			if (m_cur_status == 0) {
				MsgManager.Broadcast (MsgHelper.Action(m_cur_plugin, "action_normal_tab_btn"), param);
			} else if(m_cur_status == 1) {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_savage_tab_btn"), param);
            } else
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_elves_tab_btn"), param);
            }
			
		} else if (m_citywall_status == 1){
			MsgManager.Broadcast (MsgHelper.Action(m_cur_plugin, "action_set_repair_page"), param);
		}

		yield break;
	}

	/// <summary>
	/// Broadcasts action_set_building_info with an empty map, then sets the total heal badge and
	/// one badge per tab button. A missing count key counts as 0. Tab badges appear only on the
	/// repair page (m_citywall_status exactly 1) and only inside the group chosen by
	/// m_b_open_elves.
	/// </summary>
	private void SetBuildingInfo(Hashtable map) {
		MsgManager.Broadcast (MsgHelper.Action(m_cur_plugin, "action_set_building_info"), new Hashtable ());
        if (map.ContainsKey("can_heal_count"))
        {
            m_can_heal_count = (int)map["can_heal_count"];
        }
        else
        {
            m_can_heal_count = 0;
        }
		
		// Example: can_heal_count 3 selects has_heal_status showing 3; 0 or a missing key selects
		// has_not_heal_status.
		if (m_can_heal_count > 0) {
			m_ui_container ["has_heal_status_root"] ["has_heal_status"].SetTab ();
			m_ui_container ["has_heal_status_root"] ["has_heal_status"] ["num_desc"].text = m_can_heal_count.ToString ();
		} else {
			m_ui_container ["has_heal_status_root"] ["has_not_heal_status"].SetTab ();
		}

		//set normal num 
		int normal_num = 0;
		if (map.ContainsKey ("normal_can_heal_count")) {
			normal_num = (int)map ["normal_can_heal_count"];
		}
		// Example: normal_can_heal_count 5 on the repair page shows 5 on the normal tab. On the
		// training page the badge is hidden whatever the count.
		if (normal_num > 0 && m_citywall_status == 1) {
            if (m_b_open_elves)
            {
                m_ui_container["type_3_tab"]["normal_tab_btn"]["has_heal_status"].active = true;
                m_ui_container["type_3_tab"]["normal_tab_btn"]["has_heal_status"]["num_desc"].text = normal_num.ToString();
            }
            else
            {
                m_ui_container["type_2_tab"]["normal_tab_btn"]["has_heal_status"].active = true;
                m_ui_container["type_2_tab"]["normal_tab_btn"]["has_heal_status"]["num_desc"].text = normal_num.ToString();
            }
		} else {
            if (m_b_open_elves)
            {
                m_ui_container["type_3_tab"]["normal_tab_btn"]["has_heal_status"].active = false;
            }
            else
            {
                m_ui_container["type_2_tab"]["normal_tab_btn"]["has_heal_status"].active = false;
            }
		}

		//set savage num
		int savage_num = 0;
		if (map.ContainsKey ("savage_can_heal_count")) {
			savage_num = (int)map["savage_can_heal_count"];
		}
        if (savage_num > 0 && m_citywall_status == 1)
        {
            if (m_b_open_elves)
            {
                m_ui_container["type_3_tab"]["savage_tab_btn"]["has_heal_status"].active = true;
                m_ui_container["type_3_tab"]["savage_tab_btn"]["has_heal_status"]["num_desc"].text = savage_num.ToString();
            }
            else
            {
                m_ui_container["type_2_tab"]["savage_tab_btn"]["has_heal_status"].active = true;
                m_ui_container["type_2_tab"]["savage_tab_btn"]["has_heal_status"]["num_desc"].text = savage_num.ToString();
            }
           
        }
        else
        {
            if (m_b_open_elves)
            {
                m_ui_container["type_3_tab"]["savage_tab_btn"]["has_heal_status"].active = false;
            }
            else
            {
                m_ui_container["type_2_tab"]["savage_tab_btn"]["has_heal_status"].active = false;
            }
        }

        // The key is read as spelled here. The elves badge exists only in type_3_tab, so when
        // m_b_open_elves is false this count is read but nothing changes.
        int elevs_num = 0;
        if (map.ContainsKey("elevs_can_heal_count"))
        {
            elevs_num = (int)map["elevs_can_heal_count"];
        }
        if (elevs_num > 0 && m_citywall_status == 1)
        {
            if (m_b_open_elves)
            {
                m_ui_container["type_3_tab"]["elves_tab_btn"]["has_heal_status"].active = true;
                m_ui_container["type_3_tab"]["elves_tab_btn"]["has_heal_status"]["num_desc"].text = elevs_num.ToString();
            }     
        }
        else
        {
            if (m_b_open_elves)
            {
                m_ui_container["type_3_tab"]["elves_tab_btn"]["has_heal_status"].active = false;
            }          
        }
	}

	/// <summary>
	/// Fills the training and healing space bars from the two CityWallSpace values, which are cast
	/// without checks. Each bar is used over max. The text is label 8 with both numbers passed
	/// through Util.LongValueToCommaString and joined by an ampersand.
	/// </summary>
	private void SetSpaceInfo(Hashtable map) {
		// update training
		m_defense_space = (CityWallSpace)map["defense_space"];
		// A max of 0 shows a full bar rather than dividing by zero; the text is still written from
		// the same values.
		if (m_defense_space.m_max == 0) {
			m_ui_container ["train_progress_bar_status"].sliderValue = 1;
			m_ui_container ["train_progress_bar_status"] ["desc"].text = DocmData.GetEscLabel (8, Util.LongValueToCommaString (m_defense_space.m_used) + "&" + Util.LongValueToCommaString (m_defense_space.m_max));
		} else {
			// Example: 1500 used of 3000 gives a bar of 0.5.
			m_ui_container ["train_progress_bar_status"].sliderValue = (float)m_defense_space.m_used / m_defense_space.m_max;
			m_ui_container ["train_progress_bar_status"] ["desc"].text = DocmData.GetEscLabel (8, Util.LongValueToCommaString (m_defense_space.m_used) + "&" + Util.LongValueToCommaString (m_defense_space.m_max));
		}

		// update heal
		m_heal_space = (CityWallSpace)map["heal_space"];
        
		if (m_heal_space.m_max == 0) {
			m_ui_container ["heal_progress_bar_status"].sliderValue = 1;
			m_ui_container ["heal_progress_bar_status"] ["desc"].text = DocmData.GetEscLabel (8, Util.LongValueToCommaString (m_heal_space.m_used) + "&" + Util.LongValueToCommaString (m_heal_space.m_max));
		} else {
			m_ui_container ["heal_progress_bar_status"].sliderValue = (float)m_heal_space.m_used / m_heal_space.m_max;
			m_ui_container ["heal_progress_bar_status"] ["desc"].text = DocmData.GetEscLabel (8, Util.LongValueToCommaString (m_heal_space.m_used) + "&" + Util.LongValueToCommaString (m_heal_space.m_max));
		}
	}

	/// <summary>
	/// Chooses which queue entry the tab shows, then lays the page out with or without the tab.
	/// </summary>
	private void SetTrainingInfo(Hashtable map) {
		// set training info
		m_is_training = (bool)map ["is_training"];
		m_is_healing = (bool)map ["is_healing"];
		// Training wins when both flags are true, so defense_heal is read only when is_training is
		// false.
		if (m_is_training) {
			m_defense_train = (CityWallTrain)map ["defense_train"];
			SetIsTraining (map);
		} else if (m_is_healing) {			
			// The heal entry reuses m_defense_train, so one tab, one timer and one action lookup
			// serve both queues.
			m_defense_train = (CityWallTrain)map ["defense_heal"];
			SetIsTraining (map);
		} else {
			SetIsNotTraining (map);
		}
	}

	/// <summary>
	/// Shows the queue tab at full scale and fills it. It then runs UiUtil.SetWidgetUpDown for the
	/// tab against the button group (offset -15) and for the group against train_top_left. Finally
	/// it moves the list so its top_left marker lands on train_top_left and refreshes the list
	/// camera.
	/// </summary>
	private void SetIsTraining(Hashtable map) {
		//show training item tab
		m_ui_container ["training_item_tab"].transform.localScale = Vector3.one;

		SetTrainingItemTabValue (map);

		// set widget top left position
		UiUtil.SetWidgetUpDown (m_ui_container ["training_item_tab"].transform, m_ui_container ["citywall_btn_group"].transform, -15, true);
		UiUtil.SetWidgetUpDown (m_ui_container ["citywall_btn_group"].transform, m_ui_container ["train_top_left"].transform, 0, true);
		// set list
		m_ui_container ["heal_list_panel"] ["heal_list_root"].transform.position += (m_ui_container ["train_top_left"].transform.position - m_ui_container ["heal_list_panel"] ["top_left"].transform.position);
		m_ui_container ["heal_list_panel"] ["top_left"].transform.position = m_ui_container ["train_top_left"].transform.position;

		// re_position defaults to true when the map lacks it.
		bool re_positon = true;
		if (map.ContainsKey ("re_position")) {
			re_positon = (bool)map ["re_position"];
		}
		m_train_list_inst.UpdateCamera (re_positon);
	}

	/// <summary>
	/// Same layout pass as SetIsTraining, except the queue tab is collapsed to a y scale of 0 and
	/// building_info_root is placed against the button group instead. That exact 0 y scale is one
	/// of the conditions that stops SetInTraining.
	/// </summary>
	private void SetIsNotTraining(Hashtable map) {
		// not show training item tab
		m_ui_container ["training_item_tab"].transform.localScale = new Vector3(1.0f, 0, 1.0f);

		// set widget top left position
		UiUtil.SetWidgetUpDown (m_ui_container ["building_info_root"].transform, m_ui_container ["citywall_btn_group"].transform, -15, true);
		UiUtil.SetWidgetUpDown (m_ui_container ["citywall_btn_group"].transform, m_ui_container ["train_top_left"].transform, 0, true);
		// set list
		m_ui_container ["heal_list_panel"] ["heal_list_root"].transform.position += (m_ui_container ["train_top_left"].transform.position - m_ui_container ["heal_list_panel"] ["top_left"].transform.position);
		m_ui_container ["heal_list_panel"] ["top_left"].transform.position = m_ui_container ["train_top_left"].transform.position;

		bool re_positon = true;
		if (map.ContainsKey ("re_position")) {
			re_positon = (bool)map ["re_position"];
		}
		m_train_list_inst.UpdateCamera (re_positon);
	}

	/// <summary>
	/// Fills the queue tab from m_defense_train and its action, then restarts the one-second
	/// SetInTraining timer. When m_id is -1 it returns before doing anything, so no timer is
	/// started either.
	/// </summary>
	private void SetTrainingItemTabValue(Hashtable map) {
		// if not train in queue ,not show
		if (m_defense_train.m_id == -1)
			return;

		// set icc
		m_ui_container ["training_item_tab"] ["training_info_item"] ["fort_bg"].icon = DataUtil.GetIconName (ICON_TYPE.ICON_SMALL_TEXTURE, 45);
		m_ui_container ["training_item_tab"] ["fort_icon"].icon = m_defense_train.m_icon_name;
		// set troop type info
		CityWallBrief tb = CityWallModel.GetCityWallBrief(m_defense_train.m_id);
		// The troop type icon and gem come from the brief looked up by the entry's id, not from
		// the entry itself.
		UiUtil.SetTroopType (m_ui_container ["training_item_tab"] ["fort_type_icon"], tb.m_category, tb.m_tier, m_ui_container["training_item_tab"]["gem_root"].transform);
		// set train num
		m_ui_container ["training_item_tab"] ["num_desc"].text = DocmData.GetEscLabel(61, Util.LongValueToCommaString(m_defense_train.m_num));

		// set action btn
		if (m_defense_train.action_btn_type == 1) {
			// action_btn_type 1 shows the help button; any other value shows the speed-up button.
			m_ui_container ["training_item_tab"] ["item_help_btn"].SetTab ();
		} else {
			m_ui_container ["training_item_tab"] ["item_speed_up_btn"].SetTab ();
		}

		// set progress
		ActionDetail ac = ActionModel.GetActionDetail(m_defense_train.m_action_id, (int)ActionHead.ATYPE_FORT_TRAINING);
		// Seconds remaining, measured from game time to the action's end. Example: a cost of 600
		// with 150 left gives a bar of 1 - 150/600 = 0.75. Once the end has passed nothing is
		// updated here; the first timer tick handles it.
		long left = ac.m_time_end - TimerManager.GameTime();
		if (left >= 0) {
			m_ui_container ["training_item_tab"] ["item_progress_bar"].sliderValue = ConvertSliderValue((float)left / ac.m_time_cost);
			m_ui_container ["training_item_tab"] ["time_desc"].text = Util.SecToDHMS (left);
		}

		// Cancelling first keeps repeated opens from stacking several SetInTraining timers. The
		// new timer first fires after one second and then every second.
		CancelInvoke ("SetInTraining");
		InvokeRepeating ("SetInTraining", 1, 1);
	}

	/// <summary>
	/// Timer tick. It stops itself once nothing is queued or the queue tab is inactive or
	/// collapsed. Otherwise it refreshes the bar and remaining time, and after the end time it
	/// broadcasts action_open with the current train_status.
	/// </summary>
	private void SetInTraining() {
		if (m_defense_train.m_id == -1 || !m_ui_container["training_item_tab"].active || m_ui_container["training_item_tab"].transform.localScale.y == 0) {
			CancelInvoke ("SetInTraining");
			return;
		}
		
		ActionDetail ac = ActionModel.GetActionDetail (m_defense_train.m_action_id, (int)ActionHead.ATYPE_FORT_TRAINING);
		long left = ac.m_time_end - TimerManager.GameTime();
		if (left >= 0) {
			// A zero cost shows a full bar instead of dividing by zero.
			if (ac.m_time_cost == 0) {
				m_ui_container ["training_item_tab"] ["item_progress_bar"].sliderValue = 1;
			} else {
				m_ui_container ["training_item_tab"] ["item_progress_bar"].sliderValue = ConvertSliderValue((float)left / ac.m_time_cost);
			}

			m_ui_container ["training_item_tab"] ["time_desc"].text = Util.SecToDHMS (left);
		} else {
			// The timer is not cancelled here. The reopen either collapses the tab, so the next
			// tick stops, or restarts the timer through SetTrainingItemTabValue; until then every
			// tick broadcasts again.
			Hashtable map = new Hashtable ();
			map.Add ("train_status", m_cur_status);
			MsgManager.Broadcast (MsgHelper.Action (m_cur_plugin, "action_open"), map);
		}
	}
		
	public override IEnumerator view_close(Hashtable hash_param){
		// The BoxCollider handed back by UiUtil.SetClickable(transform, false) is switched back
		// on, when there is one.
		BoxCollider max_box_collider = UiUtil.SetClickable (transform, false);
		if (max_box_collider != null) {
			max_box_collider.enabled = true;
		}
        
		// Plays the tween backwards, or hides the root directly when view_init found no
		// UIPlayTween.
		if (play_tween != null) {
			play_tween.Play(false);
		} else {
			m_ui_container [m_trans].active = false;
		}

		yield break;
	}
	// close
	private IEnumerator view_back_btn(Hashtable map) {
		// Same hide as view_close, without changing clickability.
		if (play_tween != null) {
			play_tween.Play(false);
		} else {
			m_ui_container [m_trans].active = false;
		}

		yield break;
	}

	private IEnumerator view_item_cancel_btn(Hashtable map) {
		yield break;
	}



    /// <summary>
    /// Highlights the normal button in the active group and fills the list. On the training page it
    /// always uses has_heal_tab with train_brief. On the repair page it uses heal_brief and
    /// switches to has_not_heal_tab when that list is empty. view_savage_tab_btn and
    /// view_elves_tab_btn repeat this flow.
    /// </summary>
    private IEnumerator view_normal_tab_btn(Hashtable map) {
        // All keys are cast without checks, so the map must carry train_status, citywall_status,
        // re_position and the brief list for the current page.
        m_cur_status = (int)map["train_status"];
        m_citywall_status = (int)map["citywall_status"];
        bool re_postion = (bool)map["re_position"];
        if (m_b_open_elves)
        {
            m_ui_container["type_3_tab"]["normal_tab_btn"].SetButton();
        }
        else
        {
            m_ui_container["type_2_tab"]["normal_tab_btn"].SetButton();
        }
      
        // set training
        if (m_citywall_status == 0)
        {
            // set tab
            m_ui_container["has_heal_tab"].SetTab();
            // An empty train_brief still shows has_heal_tab and asks the pool for zero rows.
            m_train_brief = (List<CityWallBrief>)map["train_brief"];
            List<Transform> tran_list = new List<Transform>();
            // GopInstantiate fills tran_list with rows for the entries. Rows and briefs are paired
            // by index, so tran_list must hold at least m_train_brief.Count items.
            m_train_list_inst.GopInstantiate(m_train_brief.Count, ref tran_list, re_postion, false);
            for (int i = 0; i < m_train_brief.Count; ++i) {
                SetHealItemValue(tran_list[i], i);
            }
        }
        else {
            // check if have some to heal
            m_train_brief = (List<CityWallBrief>)map["heal_brief"];
            // An empty heal list is the only case that leaves the pool untouched.
            if (m_train_brief.Count <= 0)
            {
                // set tab
                m_ui_container["has_not_heal_tab"].SetTab();
            }
            else {
                // set tab
                m_ui_container["has_heal_tab"].SetTab();

                List<Transform> tran_list = new List<Transform>();
                m_train_list_inst.GopInstantiate(m_train_brief.Count, ref tran_list, re_postion, false);
                for (int i = 0; i < m_train_brief.Count; ++i)
                {
                    SetHealItemValue(tran_list[i], i);
                }
            }
        }

        yield break;
    }
    
    /// <summary>
    /// Same flow as view_normal_tab_btn, highlighting the savage button of the active group.
    /// </summary>
    private IEnumerator view_savage_tab_btn(Hashtable map)
    {
        m_cur_status = (int)map["train_status"];
        m_citywall_status = (int)map["citywall_status"];
        bool re_postion = (bool)map["re_position"];

        if (m_b_open_elves)
        {
            m_ui_container["type_3_tab"]["savage_tab_btn"].SetButton();
        }
        else
        {
            m_ui_container["type_2_tab"]["savage_tab_btn"].SetButton();
        }
        // set training
        if (m_citywall_status == 0)
        {
            // set tab
            m_ui_container["has_heal_tab"].SetTab();
            m_train_brief = (List<CityWallBrief>)map["train_brief"];
            List<Transform> tran_list = new List<Transform>();
            m_train_list_inst.GopInstantiate(m_train_brief.Count, ref tran_list, re_postion, false);
            for (int i = 0; i < m_train_brief.Count; ++i)
            {
                SetHealItemValue(tran_list[i], i);
            }
        }
        else
        {
            // check if have some to heal
            m_train_brief = (List<CityWallBrief>)map["heal_brief"];
            if (m_train_brief.Count <= 0)
            {
                // set tab
                m_ui_container["has_not_heal_tab"].SetTab();
            }
            else
            {
                // set tab
                m_ui_container["has_heal_tab"].SetTab();

                List<Transform> tran_list = new List<Transform>();
                m_train_list_inst.GopInstantiate(m_train_brief.Count, ref tran_list, re_postion, false);
                for (int i = 0; i < m_train_brief.Count; ++i)
                {
                    SetHealItemValue(tran_list[i], i);
                }
            }
        }

        yield break;
    }

    /// <summary>
    /// Same flow as view_normal_tab_btn. Only type_3_tab has an elves button, so the highlight
    /// ignores m_b_open_elves.
    /// </summary>
    private IEnumerator view_elves_tab_btn(Hashtable map)
    {
        m_cur_status = (int)map["train_status"];
        m_citywall_status = (int)map["citywall_status"];

        bool re_postion = (bool)map["re_position"];

        m_ui_container["type_3_tab"]["elves_tab_btn"].SetButton();
        // set training
        if (m_citywall_status == 0)
        {
            // set tab
            m_ui_container["has_heal_tab"].SetTab();
            m_train_brief = (List<CityWallBrief>)map["train_brief"];
            List<Transform> tran_list = new List<Transform>();
            m_train_list_inst.GopInstantiate(m_train_brief.Count, ref tran_list, re_postion, false);
            for (int i = 0; i < m_train_brief.Count; ++i)
            {
                SetHealItemValue(tran_list[i], i);
            }
        }
        else
        {
            // check if have some to heal
            m_train_brief = (List<CityWallBrief>)map["heal_brief"];
            if (m_train_brief.Count <= 0)
            {
                // set tab
                m_ui_container["has_not_heal_tab"].SetTab();
            }
            else
            {
                // set tab
                m_ui_container["has_heal_tab"].SetTab();

                List<Transform> tran_list = new List<Transform>();
                m_train_list_inst.GopInstantiate(m_train_brief.Count, ref tran_list, re_postion, false);
                for (int i = 0; i < m_train_brief.Count; ++i)
                {
                    SetHealItemValue(tran_list[i], i);
                }
            }
        }

        yield break;
    }
    //<param cur_status: heal or train>
    private IEnumerator view_set_repair_page(Hashtable map) {
		// Reads cur_status, not train_status as view_open does. The badges are refreshed from this
		// map, so any count key it lacks reads as 0 and hides the matching badge.
		m_citywall_status = (int)map ["citywall_status"];
		m_cur_status = (int)map ["cur_status"];
		SetBuildingInfo (map);
		SetTrainHeal ();

		// Anything besides 0 and 1 goes to the elves tab. The broadcast map is empty, so the tab
		// handler's required keys must be supplied before it runs.
		if (m_cur_status == 0) {
			MsgManager.Broadcast (MsgHelper.Action(m_cur_plugin, "action_normal_tab_btn"), new Hashtable ());
		} else if(m_cur_status == 1) {
			MsgManager.Broadcast (MsgHelper.Action(m_cur_plugin, "action_savage_tab_btn"), new Hashtable ());
		}
        else
        {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_elves_tab_btn"), new Hashtable());
        }

		yield break;
	}

	/// <summary>
	/// 0 shows the training bar and repair_root and moves the list's bottom_right to
	/// train_bottom_right_pos. Any other value shows the heal bar, hides repair_root, uses
	/// repair_bottom_right_pos and sets the title to label 34054. The title is only written on the
	/// repair side.
	/// </summary>
	private void SetTrainHeal() {
		if (m_citywall_status == 0) {
			// training
			m_ui_container ["train_progress_bar_status"].SetTab();

			m_ui_container["repair_root"].active = true;

			m_ui_container ["heal_list_panel"] ["bottom_right"].transform.position = m_ui_container ["train_bottom_right_pos"].transform.position;
		} else {
			// healing
			m_ui_container ["heal_progress_bar_status"].SetTab();

			m_ui_container ["repair_root"].active = false;

			m_ui_container ["heal_list_panel"] ["bottom_right"].transform.position = m_ui_container ["repair_bottom_right_pos"].transform.position;

			m_ui_container ["window_top_root"] ["title_desc"].text = DocmData.GetLabel ("34054");
		}
	}

	/// <summary>
	/// Row tap handler: forwards the row's troop_id and building_name, plus the current tab, to
	/// CitywallTrain on the training page and to CitywallHeal otherwise.
	/// </summary>
	private void view__d_heal_list_item(Hashtable map) {
		Hashtable param = new Hashtable ();
		param.Add ("troop_id", map ["troop_id"]);
		param.Add ("building_name", map["building_name"]);
		param.Add ("cur_status", m_cur_status);

		// if citywall training, train troop in citywall
		// else heal troop in citywall
		if (m_citywall_status == 0) {
			MsgManager.Broadcast (MsgHelper.Action("CitywallTrain", "action_open"), param);	
		} else {
			MsgManager.Broadcast (MsgHelper.Action("CitywallHeal", "action_open"), param);	
		}
	}

	/// <summary>
	/// Dresses one pooled row from m_train_brief[idx]. On the training page a row with m_can_train
	/// false shows lock_status and the lock mask; on the repair page every row is unlocked.
	/// </summary>
	private void SetHealItemValue(Transform trans, int idx) {
		// Prepends the text from Util.AddParam of the brief id to the row's current name rather
		// than replacing it.
		trans.name = Util.AddParam (m_train_brief [idx].m_id) + trans.name;
		m_ui_container [trans] ["fort_list_item"] ["fort_bg"].icon = DataUtil.GetIconName (ICON_TYPE.ICON_SMALL_TEXTURE, 44);
		m_ui_container [trans] ["fort_list_item"] ["fort_icon"].icon = m_train_brief [idx].m_icon_name;
		UiUtil.SetTroopType (m_ui_container [trans] ["fort_list_item"] ["fort_type_icon"], m_train_brief [idx].m_category, m_train_brief [idx].m_tier, m_ui_container[trans]["fort_list_item"]["gem_root"].transform);
		m_ui_container [trans] ["fort_list_item"] ["fort_name_desc"].text = m_train_brief [idx].m_name;
		m_ui_container [trans] ["fort_list_item"] ["item_own_lb"].text = Util.LongValueToCommaString (m_train_brief[idx].m_own);

		if (m_citywall_status == 0) {
			if (m_train_brief [idx].m_can_train) {
				m_ui_container [trans] ["lock_status"].active = false;
				UiUtil.SetUnLockMask (m_ui_container[trans]["fort_list_item"].transform);
			} else {
				m_ui_container [trans] ["lock_status"].active = true;
				UiUtil.SetLockMask (m_ui_container[trans]["fort_list_item"].transform);
			}
		} else {
			m_ui_container [trans] ["lock_status"].active = false;
			UiUtil.SetUnLockMask (m_ui_container[trans]["fort_list_item"].transform);
		}
	}

	

	/// <summary>
	/// Turns a remaining fraction into an elapsed one: 0.25 left gives 0.75.
	/// </summary>
	private float ConvertSliderValue(float left) {
		return 1f - left;
	}

	/// <summary>
	/// Rebuilds the view after a train or heal. cur_status and city_status (not citywall_status)
	/// are both optional. The fill steps then run in view_open's order on this map, the queue tab
	/// tween plays, and the tab or repair-page action is broadcast with an empty map.
	/// </summary>
	private void view_train_or_heal_callback(Hashtable hash_param) {
        System.Collections.Hashtable param = new System.Collections.Hashtable();
        if (hash_param.ContainsKey("cur_status"))
        {
            m_cur_status = (int)hash_param["cur_status"];
        }

        if (hash_param.ContainsKey("city_status"))
        {
            m_citywall_status = (int)hash_param["city_status"];
        }

		// 刷新存兵情况
		SetHealStatusUnactive();
		// Although the status keys are optional, SetTrainingInfo and SetSpaceInfo cast
		// is_training, is_healing, defense_space and heal_space without checks.
		SetTrainingInfo(hash_param);
		// set training heal toggle
		SetTrainHeal ();
		// set building info
		SetBuildingInfo (hash_param);
		// train num button change，type progress display
		SetSpaceInfo (hash_param);

		//slide down in citywall page
		Transform widget_trans = m_ui_container ["citywall_page"] ["training_item_tab"].transform;
		m_ui_container [widget_trans].PlayTween(true, null);
        // Example: city_status 0 with cur_status 2 broadcasts action_elves_tab_btn; any non-zero
        // city_status goes to action_set_repair_page.
        if (m_citywall_status == 0)
        {
            if (m_cur_status == 0)
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_normal_tab_btn"), param);
            }
            else if (m_cur_status == 1)
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_savage_tab_btn"), param);
            }
            else
            {
                MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_elves_tab_btn"), param);
            }
        }
        else {
            MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_set_repair_page"), param);
        }
	}

    /// <summary>
    /// Hides every tab badge in both groups so SetBuildingInfo starts from a blank state;
    /// type_2_tab has no elves badge to hide.
    /// </summary>
    private void SetHealStatusUnactive()
    {
        m_ui_container["type_3_tab"]["normal_tab_btn"]["has_heal_status"].active = false;
        m_ui_container["type_3_tab"]["savage_tab_btn"]["has_heal_status"].active = false;
        m_ui_container["type_3_tab"]["elves_tab_btn"]["has_heal_status"].active = false;

        m_ui_container["type_2_tab"]["savage_tab_btn"]["has_heal_status"].active = false;
        m_ui_container["type_2_tab"]["normal_tab_btn"]["has_heal_status"].active = false;

    }
}
