/*
 * Renders the tip popup. preview_open builds a position tween from a curve prefab named by the
 * tip. view_open plays music and picks one of four tab layouts by m_tip_type. view_close removes
 * the tween and hides the window. The tab groups and the play tween are looked up once in
 * view_init.
 */
using UnityEngine;
using System.Collections;

public class TipView : WindowBaseView {
	private TabGroupGameobject m_tab_group = null;
	private TabGroupGameobject m_war_result_tab_group = null;

	private UIPlayTween m_tween = null;
	public override void view_init (Hashtable map) {
		string[] need_ids = {
			"tips_tab_group",
			"war_tab", "normal_tab", "rewards_tab", "attacking_tab",
			"war_result_tab_group", "war_win_tab", "war_lose_tab",
		};
		m_ui_container.Prepare (need_ids);
		m_tween = m_trans.GetComponent<UIPlayTween> ();

		m_tab_group = m_ui_container ["tips_tab_group"].transform.GetComponent<TabGroupGameobject> ();
		m_war_result_tab_group = m_ui_container ["war_result_tab_group"].transform.GetComponent<TabGroupGameobject> ();
		this.window_depth = Const.LAYER_BASIC + 84;
	}

	public void preview_open (Hashtable map) {
		TipDetail tp = (TipDetail)map["tip_detail"];

		// Loads a template prefab named by m_anim_name. Its TweenPosition curve and duration are
		// copied onto the window's own TweenPosition, which is added if missing. The start
		// position is set 140 units below the origin.
		GameObject obj = (GameObject)ResourceManager.Load("prefab/ui/tip_tween_curves/" + tp.m_anim_name, null);
		TweenPosition tp_icon = m_trans.gameObject.GetComponent<TweenPosition>();
		if (null == tp_icon) {
			tp_icon = m_trans.gameObject.AddComponent<TweenPosition>();
		}
		tp_icon.from = new Vector3 (0, -140, 0);
		tp_icon.animationCurve = obj.GetComponent<TweenPosition>().animationCurve;
		tp_icon.duration = obj.GetComponent<TweenPosition>().duration;
		m_ui_container["tip_item_root"].transform.localScale = Vector3.one;//由于ngui高版本的问题，需要手动改为1，否则一进游戏动画会不起作用，强制选择一个分辨率才正常
	}

	public override IEnumerator view_open (Hashtable map) {
		this.m_ui_container[m_trans].active = true;
		m_tween.Play (true);
		TipDetail tp = (TipDetail)map["tip_detail"];
		// An m_music of 0 means no music. For content types that IsTipFromCanFreeAction accepts,
		// the tip music is skipped while the Free track plays. Other tips always start their
		// music.
		if (tp.m_music != 0) {
			if ( this.IsTipFromCanFreeAction(tp) ){
				if ( !MusicManager.IsPlaying( ((Enum_Music)Enum_Music.Free).ToString() ) )
					MusicManager.Play (((Enum_Music)tp.m_music).ToString (), true);
			}else{
				MusicManager.Play (((Enum_Music)tp.m_music).ToString (), true);
			}
		}
		// Type 1 is normal, 2 war result, 3 attacking and 4 quest. Any other type leaves the tab
		// group as it was.
		switch (tp.m_tip_type) {
		case 1:
			this.InitNormalTips (tp);
			break;
		case 4:
			this.InitQuestTips (tp);
			break;
		case 3:
			this.InitAttackingTips (tp);
			break;
		case 2:
			this.InitWarResultTips (tp);
			break;
		}
		yield break;
	}

	public override IEnumerator view_close (Hashtable map) {
		// The tween set up in preview_open is destroyed on every close, so the next open rebuilds
		// it from its own curve prefab.
		TweenPosition tw = m_trans.gameObject.GetComponent<TweenPosition>();
		if (tw != null){
			DestroyImmediate(tw);
		}
		// With "immedate" the window hides at once and the closing tween is skipped.
		if ( map.Contains("immedate") ){
			m_ui_container[m_trans].active = false;
			yield break;
		}
		if(m_tween != null) {
			m_tween.Play(false);
		} else {
			m_ui_container[m_trans].active = false;
		}
		yield break;
	}
	void InitNormalTips(TipDetail tp) {
		m_tab_group.SetTab (m_ui_container ["normal_tab"].transform);
		// Content shorter than 20 characters is padded with trailing spaces to 20; "Done" gains 16
		// spaces. The padded text is written back into the TipDetail.
		if (tp.m_content.Length < 20) {
			tp.m_content = RepairSpace (tp.m_content,20);
		}
		m_ui_container ["normal_tab"] ["content_desc"].text = tp.m_content;
		m_ui_container ["normal_tab"] ["icon"].icon = tp.m_icon_name;
		m_ui_container ["normal_tab"] ["icon"].limit_tex_size = 100f;
	}
	void InitQuestTips(TipDetail tp) {
		m_tab_group.SetTab (m_ui_container ["rewards_tab"].transform);
		m_ui_container ["rewards_tab"]["reward_desc"].text = tp.m_content;
		m_ui_container ["rewards_tab"]["quest_desc"].text = tp.m_title;
		// A reward type of 0 or more shows the reward icon and hides the plain icon. A negative
		// type hides the reward icon and uses the plain icon.
		if (tp.m_reward.m_type >= 0) {
			if (tp.m_reward.m_type == 0) {
				Chest chest_item = ItemModel.GetChestById((int)tp.m_reward.m_id);
				// For a chest whose function type is 4, the first entry of the chest's own reward
				// list is shown instead of the chest. That list must not be empty.
				if (chest_item.m_function_type == 4) {
					m_ui_container ["rewards_tab"]["reward_icon"].reward = chest_item.m_reward_list [0];
				}
				else {
					m_ui_container ["rewards_tab"]["reward_icon"].reward = tp.m_reward;
				}
			}
			else {
				m_ui_container ["rewards_tab"]["reward_icon"].reward = tp.m_reward;
			}
			m_ui_container ["rewards_tab"]["reward_icon"].clickable = false;
			m_ui_container ["rewards_tab"]["normal_icon"].active = false;
		}
		else {
			m_ui_container ["rewards_tab"]["reward_icon"].active = false;
			// Content type 54 clears the texture and draws the player's VIP level icon. For other
			// types, the first child of normal_icon, if any, is destroyed before the plain icon is
			// set.
			if(tp.m_content_type == 54) {
				UITexture tex = (UITexture)(m_ui_container ["rewards_tab"]["normal_icon"].transform.GetComponent<UITexture>());
				tex.mainTexture = null;
				UiUtil.SetVipLevelIcon(m_ui_container ["rewards_tab"]["normal_icon"].transform, PlayerModel.GetSelfPlayerDetail().m_vip_level,true);
			}
			else {
				if (m_ui_container ["rewards_tab"]["normal_icon"].transform.childCount > 0) {
					DestroyImmediate ((m_ui_container ["rewards_tab"]["normal_icon"].transform.GetChild (0)).gameObject);
				}
				m_ui_container ["rewards_tab"]["normal_icon"].icon = tp.m_icon_name;
				m_ui_container ["rewards_tab"]["normal_icon"].limit_tex_size = 100f;
			}
		}
	}

	void InitAttackingTips(TipDetail tp) {
		m_tab_group.SetTab (m_ui_container ["attacking_tab"].transform);
		m_ui_container ["attacking_tab"]["attack_desc"].text = tp.m_content;
		m_ui_container ["attacking_tab"]["title_desc"].text = tp.m_title;
		m_ui_container ["attacking_tab"]["icon"].icon = tp.m_icon_name;
	}

	void InitWarResultTips(TipDetail tp) {
		m_tab_group.SetTab (m_ui_container ["war_tab"].transform);
		m_ui_container ["war_tab"]["common_info"]["title_desc"].text = tp.m_title;
		m_ui_container ["war_tab"]["icon"].icon = tp.m_icon_name;
		// An m_war_status of 0 shows the win tab with six resource amounts. Any other value shows
		// the lose tab.
		if (tp.m_war_status == 0) {
			m_war_result_tab_group.SetTab (m_ui_container ["war_win_tab"].transform);
			m_ui_container ["war_win_tab"]["resource_icon"]["food_icon"].icon = DataUtil.GetIconName (ICON_TYPE.RESOURCE_MIN_ICON, 1);
			m_ui_container ["war_win_tab"]["resource_icon"]["wood_icon"].icon = DataUtil.GetIconName (ICON_TYPE.RESOURCE_MIN_ICON, 2);
			m_ui_container ["war_win_tab"]["resource_icon"]["stone_icon"].icon = DataUtil.GetIconName (ICON_TYPE.RESOURCE_MIN_ICON, 3);
			m_ui_container ["war_win_tab"]["resource_icon"]["ore_icon"].icon = DataUtil.GetIconName (ICON_TYPE.RESOURCE_MIN_ICON, 4);
			m_ui_container ["war_win_tab"]["resource_icon"]["gold_icon"].icon = DataUtil.GetIconName (ICON_TYPE.RESOURCE_MIN_ICON, 0);
			m_ui_container ["war_win_tab"]["resource_icon"]["gem_icon"].icon = DataUtil.GetIconName (ICON_TYPE.RESOURCE_MIN_ICON, 6);
			
			// m_resource_list is read as gold, food, wood, stone, ore and gem at indices 0 to 5,
			// so it must hold at least six entries.
			m_ui_container ["war_win_tab"]["resource_lbs"]["gold_lb"].text = Util.LongValueToString (tp.m_resource_list [0], 1);
			m_ui_container ["war_win_tab"]["resource_lbs"]["food_lb"].text = Util.LongValueToString (tp.m_resource_list [1], 1);
			m_ui_container ["war_win_tab"]["resource_lbs"]["wood_lb"].text = Util.LongValueToString (tp.m_resource_list [2], 1);
			m_ui_container ["war_win_tab"]["resource_lbs"]["stone_lb"].text = Util.LongValueToString (tp.m_resource_list [3], 1);
			m_ui_container ["war_win_tab"]["resource_lbs"]["ore_lb"].text = Util.LongValueToString (tp.m_resource_list [4], 1);
			m_ui_container ["war_win_tab"]["resource_lbs"]["gem_lb"].text = Util.LongValueToString (tp.m_resource_list [5], 1);
		} else {
			m_war_result_tab_group.SetTab (m_ui_container ["war_lose_tab"].transform);
		}
	}

	/// <summary>
	/// Returns the text followed by enough spaces to reach limitedLength. Text that is already that
	/// long comes back unchanged.
	/// </summary>
	string RepairSpace(string text,int limitedLength) {
		string space = string.Empty;
		for(int i = 0;i<limitedLength-text.Length;i++){
			space += " ";
		}
		space = text +  space;
		return space;
	}

	/// <summary>
	/// Returns true only for content types 3, 4, 34 and 38.
	/// </summary>
	private bool IsTipFromCanFreeAction( TipDetail tip ){
		if (tip.m_content_type == 3 ||
		    tip.m_content_type == 4 ||
		    tip.m_content_type == 34 ||
		    tip.m_content_type == 38) {
			return true;
		} else {
			return false;
		}
	}
}
