/*
 * Builds the battle-report sections of ReportView: a resource-gain panel and two forms of an
 * attacker-versus-defender comparison panel, one for a player or throne target and one for an idol
 * target. Each method takes a fresh item from m_item_pool by prefab name, records it in
 * m_need_trans_list and activates it. It then writes text, icons and visibility through
 * m_ui_container, indexed by that transform. All values are read from m_report_detail and the
 * m_report_param_* objects, so these must be filled before any method here runs. Each method ends
 * by calling CalChildTransPos on its item, after every child's visibility has been decided.
 */
using UnityEngine;

public partial class ReportView : WindowBaseView
	{
		/// <summary>
		/// Adds the resource panel and picks which resource list it shows, based on the report
		/// kind, the battle result and whether the current user is the source, the target or an
		/// attacker helper.
		/// </summary>
		private void SetResourceInfoItem()
		{
			Transform t = null;
			t = m_item_pool.AddItem("resource_info_item");
			m_need_trans_list.Add(t);
			NGUITools.SetActive(t.gameObject, true);
			// A war report is assumed when the aggression params carry a resource list or a
			// positive gem count. For example, a null list with m_gems_num 0 falls through to the
			// scout, dispatch and tribe-battle lists in the else branch.
			if (m_report_param_aggression.m_resource_list != null || m_report_param_aggression.m_gems_num > 0)
			{
				#region 战争战报获得资源信息
				// Wild type 106 is the enemy boss, as the comment below says. It shows only the
				// gem panel and returns early, so none of the side-based choices below apply to
				// it.
				if (m_report_detail.m_target_wild_type == 106)
				{
					//敌方boss
					m_ui_container[t]["normal_info"].active = false;
					m_ui_container[t]["gems_info"].active = true;
					m_ui_container[t]["gems_info"]["gems_sp"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, 43);
					// A gem count of zero prints "-". This happens when a resource list exists but
					// m_gems_num is 0, because this branch is still entered. Non-zero counts go
					// through LongValueToString with 1 as the second argument.
					m_ui_container[t]["gems_info"]["gems_lb"].text = m_report_param_aggression.m_gems_num != 0 ? Util.LongValueToString(m_report_param_aggression.m_gems_num, 1) : "-";
					//整体背景大小(高)
					CalChildTransPos(t);
					return;
				}

				// Outside the boss case, the normal resource panel is shown and the gem panel
				// hidden before choosing whose resources to list.
				m_ui_container[t]["normal_info"].active = true;
				m_ui_container[t]["gems_info"].active = false;
				// The branches are tried in order and the first match wins: status 1 with result
				// 0; then the current user as source with result 0, which reads the source troop's
				// own m_resource; then the current user as target; otherwise the result decides.
				if (status == 1 && m_report_detail.m_result == 0)
				{
					//参与已读发起胜利
					SetResourceList(t, m_report_param_aggression.m_resource_list);
				}
				else if (m_report_detail.m_source_user_id == UserData.GetUserId() && m_report_detail.m_result == 0)
				{
					//援助方胜利备份战报,获得资源
					SetResourceList(t, m_report_param_aggression.m_source_troop_result.m_resource);
				}
				else if (m_report_detail.m_target_user_id == UserData.GetUserId())
				{
					//防守方战报
					SetResourceList(t, m_report_param_aggression.m_resource_list);
				}
				else
				{
					// Result 1 uses the shared aggression resource list. Any other result searches
					// the attacker helpers for the current user.
					if (m_report_detail.m_result == 1)
					{
						//进攻方胜利
						SetResourceList(t, m_report_param_aggression.m_resource_list);
					}
					else
					{
						//援助方本人
						for (int i = 0; i < m_report_param_aggression.m_attacker_helper_list.Count; i++)
						{
							ReportWarHelper war_helper = m_report_param_aggression.m_attacker_helper_list[i];
							// Only the first helper whose user id equals the current user's is
							// used. If none matches, SetResourceList is never called and no
							// resource list is written to this item.
							if (war_helper.m_user_id == UserData.GetUserId())
							{
								SetResourceList(t, m_report_param_aggression.m_attacker_helper_list[i].m_resource);
								break;
							}
						}
					}
				}
				//整体背景大小(高)
				CalChildTransPos(t);
				#endregion
			}
			else
			{
				#region 普通战报获得资源信息
				// Each of the three report params is checked on its own, so more than one
				// SetResourceList call can land on the same item. This branch does not set the
				// visibility of normal_info or gems_info.
				if (m_report_param_scout.m_resource_list != null)
				{
					SetResourceList(t, m_report_param_scout.m_resource_list);
				}
				if (m_report_param_dispatch.m_resource_list != null)
				{
					SetResourceList(t, m_report_param_dispatch.m_resource_list);
				}
				if (m_report_param_tribe_battle.m_resource_list != null)
				{
					SetResourceList(t, m_report_param_tribe_battle.m_resource_list);
				}
				//整体背景大小(高)
				CalChildTransPos(t);
				#endregion
			}
		}

		/// <summary>
		/// Fills the comparison panel for a player or throne target, using the defender's
		/// normal_status tab. SetAttackIdolItem fills the same prefab's idol_status tab instead.
		/// </summary>
		private void SetFightContrastInfoItem()
		{
			Transform t = null;
			t = m_item_pool.AddItem("fight_contrast_info_item");
			m_need_trans_list.Add(t);
			NGUITools.SetActive(t.gameObject, true);
			// Both header icons come from the ICON_MISSING set with the fixed ids 136 and 137,
			// whatever the report contains.
			m_ui_container[t]["attack_top_info_root"]["attack_sp"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 136);
			m_ui_container[t]["defender_top_info_root"]["defender_sp"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 137);
			//进攻方
			m_ui_container[t]["attack_top_info_root"]["attack_name"].text = UiUtil.ConstrainStringSafe(DataUtil.GetFullUserName(m_report_detail.m_source_user_name, m_report_detail.m_source_kindom_id, m_report_detail.m_source_alliance_name, !string.IsNullOrEmpty(m_report_detail.m_source_alliance_name)), 10, true);
			// Label 86 receives the server id, x and y joined by "&". For example, server 12 at
			// (300, 450) passes "12&300&450".
			m_ui_container[t]["attacker_info"]["num_desc"].text = DocmData.GetEscLabel(86, m_report_detail.m_source_sever_id + "&" + m_report_detail.m_source_coord.m_x + "&" + m_report_detail.m_source_coord.m_y);
			m_ui_container[t]["attacker_info"]["player_icon"].icon = m_report_param_aggression.m_source_player_icon_name;
			m_ui_container[t]["attacker_info"]["kingdom_desc"].text = m_report_detail.m_source_server_name;
			m_ui_container[t]["attacker_info"]["force_lb"].text = DocmData.GetLabel(28110) + ":";
			// m_force_diff is negated for display, and the -1L literal makes the product a long.
			// For example, a diff of -5000 shows as 5,000.
			m_ui_container[t]["attacker_info"]["force_desc"].text = Util.LongValueToCommaString(m_report_param_aggression.m_attacker_troop_result.m_force_diff * -1L);
			// Attacker losses count deaths only, unlike the defender figure further down, which
			// adds the wounded.
			int num_lost = m_report_param_aggression.m_attacker_troop_result.m_died_num;
			if (num_lost != 0)
				m_ui_container[t]["attacker_info"]["troop_lost_desc"].text = Util.LongValueToCommaString(num_lost);
			else
				m_ui_container[t]["attacker_info"]["troop_lost_desc"].text = Util.LongValueToCommaString(num_lost);
			if (m_report_param_aggression.m_source_dragon.m_has_dragon)
			{   //进攻方信息传递
				// have_hero_tab and no_hero_tab are always set as a pair, so exactly one of them
				// shows.
				m_ui_container[t]["attacker_info"]["have_hero_tab"].active = true;
				m_ui_container[t]["attacker_info"]["no_hero_tab"].active = false;
				m_ui_container[t]["attacker_info"]["hero_name_lb"].text = m_report_param_aggression.m_source_dragon.m_name;
				m_ui_container[t]["attacker_info"]["hero_lv_desc"].text = DocmData.GetEscLabel(6, m_report_param_aggression.m_source_dragon.m_level.ToString());
				m_ui_container[t]["attacker_info"]["hero_icon"].icon = m_report_param_aggression.m_source_dragon.m_icon_name;
				// The dragon status flag is checked first, so it overrides both the max-level and
				// the experience display. Only the status branch hides hero_exp_root; the other
				// two branches hide hero_status instead.
				if (m_report_param_aggression.m_source_dragon_status)
				{
					m_ui_container[t]["attacker_info"]["hero_status"].text = DocmData.GetLabel(38200);
					m_ui_container[t]["attacker_info"]["hero_exp_root"].active = false;
				}
				else if (m_report_param_aggression.m_source_dragon.m_max_level)
				{
					m_ui_container[t]["attacker_info"]["hero_exp_desc"].text = DocmData.GetLabel(47166);
					m_ui_container[t]["attacker_info"]["hero_status"].active = false;
				}
				else
				{
					m_ui_container[t]["attacker_info"]["hero_exp_desc"].text = DocmData.GetEscLabel(60, Util.LongValueToCommaString(m_report_param_aggression.m_source_dragon.m_add_exp));
					m_ui_container[t]["attacker_info"]["hero_status"].active = false;
				}
			}
			else
			{   //进攻方战报无英雄信息
				m_ui_container[t]["attacker_info"]["no_hero_tab"].active = true;
				m_ui_container[t]["attacker_info"]["have_hero_tab"].active = false;
			}
			//进攻方信息传递
			m_ui_container[t]["attacker_info"]["knight_info"]["knight_name_desc"].text = m_report_param_aggression.m_source_knight.m_name;
			// The attacker knight is always written, with no level-0 check, unlike the defender
			// knight.
			m_ui_container[t]["attacker_info"]["knight_info"]["knight_lv_desc"].text = DocmData.GetEscLabel(6, m_report_param_aggression.m_source_knight.m_level.ToString());
			m_ui_container[t]["attacker_info"]["knight_info"]["knight_icon"].icon = DataUtil.GetIconName(ICON_TYPE.KNIGHT_ICON_SMALL, m_report_param_aggression.m_source_knight.m_id);
			// A max-level knight shows label 38218 in green with the amount hidden. Otherwise
			// label 27 appears in brown, followed by " +N" in green; for example, m_add_exp 1500
			// gives " +1,500".
			if (m_report_param_aggression.m_source_knight.m_max_level)
			{
				m_ui_container[t]["attacker_info"]["knight_info"]["knight_exp_add_lb"].text = DocmData.GetLabel(38218);
				m_ui_container[t]["attacker_info"]["knight_info"]["knight_exp_add_lb"].labelStyle = LabelStyle.Green24N;
				m_ui_container[t]["attacker_info"]["knight_info"]["knight_exp_add_desc"].active = false;
			}
			else
			{
				m_ui_container[t]["attacker_info"]["knight_info"]["knight_exp_add_lb"].text = DocmData.GetLabel(27);
				m_ui_container[t]["attacker_info"]["knight_info"]["knight_exp_add_lb"].labelStyle = LabelStyle.Brown24N;
				m_ui_container[t]["attacker_info"]["knight_info"]["knight_exp_add_desc"].text = " +" + Util.LongValueToCommaString(m_report_param_aggression.m_source_knight.m_add_exp);
				m_ui_container[t]["attacker_info"]["knight_info"]["knight_exp_add_desc"].labelStyle = LabelStyle.Green24N;
			}
			// These three rows show the side's raw, surviving and died counts. killed_lb reads the
			// same side's m_died_num, not the opponent's.
			m_ui_container[t]["attacker_info"]["fouget_lb"].text = DocmData.GetEscLabel(38021, Util.LongValueToCommaString(m_report_param_aggression.m_attacker_troop_result.m_raw_num));
			m_ui_container[t]["attacker_info"]["survived_lb"].text = DocmData.GetEscLabel(38023, Util.LongValueToCommaString(m_report_param_aggression.m_attacker_troop_result.m_survive_num));
			m_ui_container[t]["attacker_info"]["killed_lb"].text = DocmData.GetEscLabel(38345, Util.LongValueToCommaString(m_report_param_aggression.m_attacker_troop_result.m_died_num));

			//防守方
			m_ui_container[t]["defender_info"]["normal_status"].SetTab();
			// The defender name uses a limit of 15, against 10 for the attacker above.
			m_ui_container[t]["defender_top_info_root"]["defender_name"].text = UiUtil.ConstrainStringSafe(DataUtil.GetFullUserName(m_report_detail.m_target_user_name, m_report_detail.m_target_kindom_id, m_report_detail.m_target_alliance_name, !string.IsNullOrEmpty(m_report_detail.m_target_alliance_name)), 15, true);
			m_ui_container[t]["defender_info"]["normal_status"]["num_desc"].text = DocmData.GetEscLabel(86, m_report_detail.m_target_server_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y);
			// When the target city id equals this constant and the target user id is zero or
			// negative, the icon is the throne map icon for the target server's manor resource.
			// Otherwise the target player icon from the aggression params is used.
			if (m_report_detail.m_target_city_id == 2500600 && m_report_detail.m_target_user_id <= 0)
			{
				m_ui_container[t]["defender_info"]["normal_status"]["player_icon"].icon = DataUtil.GetIconName(ICON_TYPE.MAP_THRONE_ICON, ServerModel.GetSerManorResId(m_report_detail.m_target_server_id));
			}
			else
			{
				m_ui_container[t]["defender_info"]["normal_status"]["player_icon"].icon = m_report_param_aggression.m_target_player_icon_name;
			}
			m_ui_container[t]["defender_info"]["normal_status"]["kingdom_desc"].text = m_report_detail.m_target_server_name;
			m_ui_container[t]["defender_info"]["normal_status"]["force_lb"].text = DocmData.GetLabel(28110) + ":";
			m_ui_container[t]["defender_info"]["normal_status"]["force_desc"].text = Util.LongValueToCommaString(m_report_param_aggression.m_defender_troop_result.m_force_diff * -1L);
			// Defender losses add died and wounded, so 300 died plus 200 wounded shows 500. The
			// int sum is passed to the comma formatter.
			int num_lost_ade = m_report_param_aggression.m_defender_troop_result.m_died_num + m_report_param_aggression.m_defender_troop_result.m_wounded_num;
			if (num_lost != 0)
				m_ui_container[t]["defender_info"]["normal_status"]["troop_lost_desc"].text = Util.LongValueToCommaString(num_lost_ade);
			else
				m_ui_container[t]["defender_info"]["normal_status"]["troop_lost_desc"].text = Util.LongValueToCommaString(num_lost_ade);
			// The collapsed view is used only when no attacker troops survived and m_is_active is
			// true. It hides the force labels and detail rows, shows no_detail_status_root and
			// no_lost_troop_status, and switches the bonus button off. Any other combination fills
			// in the full defender detail.
			if (m_report_param_aggression.m_attacker_troop_result.m_survive_num <= 0 && m_is_active)
			{
				m_ui_container[t]["defender_info"]["normal_status"]["top_info"]["force_lb"].active = false;
				m_ui_container[t]["defender_info"]["normal_status"]["top_info"]["force_desc"].active = false;
				m_ui_container[t]["defender_info"]["normal_status"]["top_info"]["bg_root"]["no_lost_troop_status"].active = true;
				m_ui_container[t]["defender_info"]["normal_status"]["top_info"]["bg_root"]["lost_troop_status"].active = false;
				m_ui_container[t]["defender_info"]["normal_status"]["detail_status_root"].active = false;
				m_ui_container[t]["defender_root"]["normal_status"]["troop_lost_info"].active = false;
				m_ui_container[t]["defender_info"]["normal_status"]["no_detail_status_root"].active = true;
				m_ui_container[t]["bonus_detail_btn"].active = false;
			}
			else
			{
				m_ui_container[t]["defender_info"]["normal_status"]["top_info"]["force_lb"].active = true;
				m_ui_container[t]["defender_info"]["normal_status"]["top_info"]["force_desc"].active = true;
				m_ui_container[t]["defender_info"]["normal_status"]["top_info"]["bg_root"]["no_lost_troop_status"].active = false;
				m_ui_container[t]["defender_info"]["normal_status"]["top_info"]["bg_root"]["lost_troop_status"].active = true;
				m_ui_container[t]["defender_info"]["normal_status"]["detail_status_root"].active = true;
				m_ui_container[t]["defender_root"]["normal_status"]["troop_lost_info"].active = true;
				m_ui_container[t]["defender_info"]["normal_status"]["no_detail_status_root"].active = false;
				m_ui_container[t]["bonus_detail_btn"].active = true;
				// The defender dragon follows the same three-way rule as the attacker's: the
				// status flag first, then max level, then gained experience.
				if (m_report_param_aggression.m_target_dragon.m_has_dragon)
				{   //防守方英雄
					m_ui_container[t]["defender_info"]["normal_status"]["have_hero_tab"].active = true;
					m_ui_container[t]["defender_info"]["normal_status"]["no_hero_tab"].active = false;
					m_ui_container[t]["defender_info"]["normal_status"]["hero_name_lb"].text = m_report_param_aggression.m_target_dragon.m_name;
					m_ui_container[t]["defender_info"]["normal_status"]["hero_lv_desc"].text = DocmData.GetEscLabel(6, m_report_param_aggression.m_target_dragon.m_level.ToString());
					m_ui_container[t]["defender_info"]["normal_status"]["hero_icon"].icon = m_report_param_aggression.m_target_dragon.m_icon_name;
					if (m_report_param_aggression.m_target_dragon_status)
					{
						m_ui_container[t]["defender_info"]["normal_status"]["hero_status"].text = DocmData.GetLabel(38200);
						m_ui_container[t]["defender_info"]["normal_status"]["hero_exp_root"].active = false;
					}
					else if (m_report_param_aggression.m_target_dragon.m_max_level)
					{
						m_ui_container[t]["defender_info"]["normal_status"]["hero_exp_desc"].text = DocmData.GetLabel(47166);
						m_ui_container[t]["defender_info"]["normal_status"]["hero_status"].active = false;
					}
					else
					{
						m_ui_container[t]["defender_info"]["normal_status"]["hero_exp_desc"].text = DocmData.GetEscLabel(60, Util.LongValueToCommaString(m_report_param_aggression.m_target_dragon.m_add_exp));
						m_ui_container[t]["defender_info"]["normal_status"]["hero_status"].active = false;
					}
				}
				else
				{
					//防守方战报无英雄信息
					m_ui_container[t]["defender_info"]["normal_status"]["have_hero_tab"].active = false;
					m_ui_container[t]["defender_info"]["normal_status"]["no_hero_tab"].active = true;
				}
				// A knight level of 0 is treated as no defending knight. The
				// have_not_knight_status node is then shown instead of the name, level and
				// experience.
				if (m_report_param_aggression.m_target_knight.m_level == 0)
				{
					m_ui_container[t]["defender_info"]["normal_status"]["knight_info"]["have_not_knight_status"].active = true;
					m_ui_container[t]["defender_info"]["normal_status"]["knight_info"]["have_knight_status"].active = false;
				}
				else
				{
					m_ui_container[t]["defender_info"]["normal_status"]["knight_info"]["have_not_knight_status"].active = false;
					m_ui_container[t]["defender_info"]["normal_status"]["knight_info"]["have_knight_status"].active = true;
					m_ui_container[t]["defender_info"]["normal_status"]["knight_info"]["have_knight_status"]["knight_name_desc"].text = m_report_param_aggression.m_target_knight.m_name;
					m_ui_container[t]["defender_info"]["normal_status"]["knight_info"]["have_knight_status"]["knight_lv_desc"].text = DocmData.GetEscLabel(6, m_report_param_aggression.m_target_knight.m_level.ToString());
					m_ui_container[t]["defender_info"]["normal_status"]["knight_info"]["have_knight_status"]["knight_icon"].icon = DataUtil.GetIconName(ICON_TYPE.KNIGHT_ICON_SMALL, m_report_param_aggression.m_target_knight.m_id);
					if (m_report_param_aggression.m_target_knight.m_max_level)
					{
						m_ui_container[t]["defender_info"]["normal_status"]["knight_info"]["have_knight_status"]["knight_exp_add_lb"].text = DocmData.GetLabel(38218);
						m_ui_container[t]["defender_info"]["normal_status"]["knight_info"]["have_knight_status"]["knight_exp_add_lb"].labelStyle = LabelStyle.Green24N;
						m_ui_container[t]["defender_info"]["normal_status"]["knight_info"]["have_knight_status"]["knight_exp_add_desc"].active = false;
					}
					else
					{
						m_ui_container[t]["defender_info"]["normal_status"]["knight_info"]["have_knight_status"]["knight_exp_add_lb"].text = DocmData.GetLabel(27);
						m_ui_container[t]["defender_info"]["normal_status"]["knight_info"]["have_knight_status"]["knight_exp_add_lb"].labelStyle = LabelStyle.Brown24N;
						m_ui_container[t]["defender_info"]["normal_status"]["knight_info"]["have_knight_status"]["knight_exp_add_desc"].text = " +" + Util.LongValueToCommaString(m_report_param_aggression.m_target_knight.m_add_exp);
					}
				}
				m_ui_container[t]["defender_info"]["normal_status"]["fouget_lb"].text = DocmData.GetEscLabel(38021, Util.LongValueToCommaString(m_report_param_aggression.m_defender_troop_result.m_raw_num));
				m_ui_container[t]["defender_info"]["normal_status"]["survived_lb"].text = DocmData.GetEscLabel(38023, Util.LongValueToCommaString(m_report_param_aggression.m_defender_troop_result.m_survive_num));
				m_ui_container[t]["defender_info"]["normal_status"]["killed_lb"].text = DocmData.GetEscLabel(38345, Util.LongValueToCommaString(m_report_param_aggression.m_defender_troop_result.m_died_num));

				// Bear report types, whether defence or attack, hide the wounded row. Every other
				// type shows the defender's wounded count through label 38055.
				if (m_report_type == (int)MAIL_TYPE.MAIL_TYPE_DEF_BEAR || m_report_type == (int)MAIL_TYPE.MAIL_TYPE_ATK_BEAR)
				{
					m_ui_container[t]["defender_info"]["normal_status"]["wounded_num"].active = false;
				}
				else
				{
					m_ui_container[t]["defender_info"]["normal_status"]["wounded_num"].active = true;
					m_ui_container[t]["defender_info"]["normal_status"]["wounded_num"].text = DocmData.GetEscLabel(38055, Util.LongValueToCommaString(m_report_param_aggression.m_defender_troop_result.m_wounded_num));
				}
			}
			//战斗加成
			if (m_report_param_aggression.m_source_total_buff.Count == 0)
			{
				// The bonus-button checks after the main branch can only switch the button off. It
				// stays visible only if the collapsed view was not used, the source buff list is
				// non-empty and the target user id is positive.
				m_ui_container[t]["bonus_detail_btn"].active = false;
			}
			// m_is_active swaps the x positions of the two roots. When it is false, the defender
			// sits at -178 and the attacker at 184; when it is true, the positions are reversed.
			if (!m_is_active)
			{
				m_ui_container[t]["defender_root"].transform.localPosition = new Vector3(-178f, 0f, 0f);
				m_ui_container[t]["attacker_root"].transform.localPosition = new Vector3(184f, 0f, 0f);
			}
			else
			{
				m_ui_container[t]["defender_root"].transform.localPosition = new Vector3(184f, 0f, 0f);
				m_ui_container[t]["attacker_root"].transform.localPosition = new Vector3(-178f, 0f, 0f);
			}
			// A target without a positive user id never gets the bonus button, even when source
			// buffs exist.
			if(m_report_detail.m_target_user_id <= 0)
			{
				m_ui_container[t]["bonus_detail_btn"].active = false;
			}
			//整体背景大小(高)
			CalChildTransPos(t);
		}

		/// <summary>
		/// Fills the same comparison prefab for an idol defender, using the idol_status tab. The
		/// attacker half matches SetFightContrastInfoItem except that its name limit is 15. No root
		/// positions are swapped here, and the target user id is not checked.
		/// </summary>
		private void SetAttackIdolItem()
		{
			Transform t = null;
			t = m_item_pool.AddItem("fight_contrast_info_item");
			m_need_trans_list.Add(t);
			NGUITools.SetActive(t.gameObject, true);
			m_ui_container[t]["attack_top_info_root"]["attack_sp"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 136);
			m_ui_container[t]["defender_top_info_root"]["defender_sp"].icon = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 137);
			//进攻方
			m_ui_container[t]["attack_top_info_root"]["attack_name"].text = UiUtil.ConstrainStringSafe(DataUtil.GetFullUserName(m_report_detail.m_source_user_name, m_report_detail.m_source_kindom_id, m_report_detail.m_source_alliance_name, !string.IsNullOrEmpty(m_report_detail.m_source_alliance_name)), 15, true);
			m_ui_container[t]["attacker_info"]["num_desc"].text = DocmData.GetEscLabel(86, m_report_detail.m_source_sever_id + "&" + m_report_detail.m_source_coord.m_x + "&" + m_report_detail.m_source_coord.m_y);
			m_ui_container[t]["attacker_info"]["player_icon"].icon = m_report_param_aggression.m_source_player_icon_name;
			m_ui_container[t]["attacker_info"]["kingdom_desc"].text = m_report_detail.m_source_server_name;
			m_ui_container[t]["attacker_info"]["force_lb"].text = DocmData.GetLabel(28110) + ":";
			m_ui_container[t]["attacker_info"]["force_desc"].text = Util.LongValueToCommaString(m_report_param_aggression.m_attacker_troop_result.m_force_diff * -1L);
			int num_lost = m_report_param_aggression.m_attacker_troop_result.m_died_num;
			// Defender losses here count deaths only, without the wounded that
			// SetFightContrastInfoItem adds.
			int num_lost_ade = m_report_param_aggression.m_defender_troop_result.m_died_num;
			if (num_lost_ade != 0)
				m_ui_container[t]["attacker_info"]["troop_lost_desc"].text = Util.LongValueToCommaString(num_lost);
			else
				m_ui_container[t]["attacker_info"]["troop_lost_desc"].text = Util.LongValueToCommaString(num_lost);
			//进攻方，攻击兽人信息传递
			if (m_report_param_aggression.m_source_dragon.m_has_dragon)
			{   //进攻方信息传递
				m_ui_container[t]["attacker_info"]["have_hero_tab"].active = true;
				m_ui_container[t]["attacker_info"]["no_hero_tab"].active = false;
				m_ui_container[t]["attacker_info"]["hero_name_lb"].text = m_report_param_aggression.m_source_dragon.m_name;
				m_ui_container[t]["attacker_info"]["hero_lv_desc"].text = DocmData.GetEscLabel(6, m_report_param_aggression.m_source_dragon.m_level.ToString());
				m_ui_container[t]["attacker_info"]["hero_icon"].icon = m_report_param_aggression.m_source_dragon.m_icon_name;
				if (m_report_param_aggression.m_source_dragon_status)
				{
					m_ui_container[t]["attacker_info"]["hero_status"].text = DocmData.GetLabel(38200);
					m_ui_container[t]["attacker_info"]["hero_exp_root"].active = false;
				}
				else if (m_report_param_aggression.m_source_dragon.m_max_level)
				{
					m_ui_container[t]["attacker_info"]["hero_exp_desc"].text = DocmData.GetLabel(47166);
					m_ui_container[t]["attacker_info"]["hero_status"].active = false;
				}
				else
				{
					m_ui_container[t]["attacker_info"]["hero_exp_desc"].text = DocmData.GetEscLabel(60, Util.LongValueToCommaString(m_report_param_aggression.m_source_dragon.m_add_exp));
					m_ui_container[t]["attacker_info"]["hero_status"].active = false;
				}
			}
			else
			{   //进攻方战报无英雄信息
				m_ui_container[t]["attacker_info"]["no_hero_tab"].active = true;
				m_ui_container[t]["attacker_info"]["have_hero_tab"].active = false;
			}
			//进攻方信息传递
			m_ui_container[t]["attacker_info"]["knight_info"]["knight_name_desc"].text = m_report_param_aggression.m_source_knight.m_name;
			m_ui_container[t]["attacker_info"]["knight_info"]["knight_lv_desc"].text = DocmData.GetEscLabel(6, m_report_param_aggression.m_source_knight.m_level.ToString());
			m_ui_container[t]["attacker_info"]["knight_info"]["knight_icon"].icon = DataUtil.GetIconName(ICON_TYPE.KNIGHT_ICON_SMALL, m_report_param_aggression.m_source_knight.m_id);
			if (m_report_param_aggression.m_source_knight.m_max_level)
			{
				m_ui_container[t]["attacker_info"]["knight_info"]["knight_exp_add_lb"].text = DocmData.GetLabel(38218);
				m_ui_container[t]["attacker_info"]["knight_info"]["knight_exp_add_lb"].labelStyle = LabelStyle.Green24N;
				m_ui_container[t]["attacker_info"]["knight_info"]["knight_exp_add_desc"].active = false;
			}
			else
			{
				m_ui_container[t]["attacker_info"]["knight_info"]["knight_exp_add_lb"].text = DocmData.GetLabel(27);
				m_ui_container[t]["attacker_info"]["knight_info"]["knight_exp_add_lb"].labelStyle = LabelStyle.Brown24N;
				m_ui_container[t]["attacker_info"]["knight_info"]["knight_exp_add_desc"].text = " +" + Util.LongValueToCommaString(m_report_param_aggression.m_source_knight.m_add_exp);
				m_ui_container[t]["attacker_info"]["knight_info"]["knight_exp_add_desc"].labelStyle = LabelStyle.Green24N;
			}
			m_ui_container[t]["attacker_info"]["fouget_lb"].text = DocmData.GetEscLabel(38021, Util.LongValueToCommaString(m_report_param_aggression.m_attacker_troop_result.m_raw_num));
			m_ui_container[t]["attacker_info"]["survived_lb"].text = DocmData.GetEscLabel(38023, Util.LongValueToCommaString(m_report_param_aggression.m_attacker_troop_result.m_survive_num));
			m_ui_container[t]["attacker_info"]["killed_lb"].text = DocmData.GetEscLabel(38345, Util.LongValueToCommaString(m_report_param_aggression.m_attacker_troop_result.m_died_num));

			//兽人
			m_ui_container[t]["defender_info"]["idol_status"].SetTab();
			// The defender name uses a limit of 10 here, the reverse of the player panel.
			m_ui_container[t]["defender_top_info_root"]["defender_name"].text = UiUtil.ConstrainStringSafe(DataUtil.GetFullUserName(m_report_detail.m_target_user_name, m_report_detail.m_target_kindom_id, m_report_detail.m_target_alliance_name, !string.IsNullOrEmpty(m_report_detail.m_target_alliance_name)), 10, true);
			m_ui_container[t]["defender_info"]["idol_status"]["num_desc"].text = DocmData.GetEscLabel(86, m_report_detail.m_target_server_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y);
			// The target city id is converted into an idol id by MapIdolModel.MapPosToIdolId. That
			// id selects a MAP_IDOL icon in place of any player icon.
			int idol_id = MapIdolModel.MapPosToIdolId(m_report_detail.m_target_city_id);
			m_ui_container[t]["defender_info"]["idol_status"]["player_icon"].icon = DataUtil.GetIconName(ICON_TYPE.MAP_IDOL, idol_id);

			m_ui_container[t]["defender_info"]["idol_status"]["kingdom_desc"].text = m_report_detail.m_target_server_name;
			m_ui_container[t]["defender_info"]["idol_status"]["force_lb"].text = DocmData.GetLabel(28110) + ":";
			m_ui_container[t]["defender_info"]["idol_status"]["force_desc"].text = Util.LongValueToCommaString(m_report_param_aggression.m_defender_troop_result.m_force_diff * -1L);
			if (num_lost != 0)
				m_ui_container[t]["defender_info"]["idol_status"]["troop_lost_desc"].text = Util.LongValueToCommaString(num_lost_ade);
			else
				m_ui_container[t]["defender_info"]["idol_status"]["troop_lost_desc"].text = Util.LongValueToCommaString(num_lost_ade);
			// The same collapse rule as the player panel applies: no surviving attacker troops and
			// m_is_active true.
			if (m_report_param_aggression.m_attacker_troop_result.m_survive_num <= 0 && m_is_active)
			{
				m_ui_container[t]["defender_info"]["idol_status"]["top_info"]["force_lb"].active = false;
				m_ui_container[t]["defender_info"]["idol_status"]["top_info"]["force_desc"].active = false;

				m_ui_container[t]["defender_info"]["idol_status"]["top_info"]["bg_root"]["no_lost_troop_status"].active = true;
				m_ui_container[t]["defender_info"]["idol_status"]["top_info"]["bg_root"]["lost_troop_status"].active = false;
				m_ui_container[t]["defender_info"]["idol_status"]["detail_status_root"].active = false;
				m_ui_container[t]["defender_root"]["idol_status"]["troop_lost_info"].active = false;
				m_ui_container[t]["defender_info"]["idol_status"]["no_detail_status_root"].active = true;
				m_ui_container[t]["bonus_detail_btn"].active = false;
			}
			else
			{
				m_ui_container[t]["defender_info"]["idol_status"]["top_info"]["force_lb"].active = true;
				m_ui_container[t]["defender_info"]["idol_status"]["top_info"]["force_desc"].active = true;
				m_ui_container[t]["defender_info"]["idol_status"]["detail_status_root"].active = true;
				m_ui_container[t]["defender_info"]["idol_status"]["top_info"]["bg_root"]["no_lost_troop_status"].active = false;
				m_ui_container[t]["defender_info"]["idol_status"]["top_info"]["bg_root"]["lost_troop_status"].active = true;
				m_ui_container[t]["defender_root"]["idol_status"]["troop_lost_info"].active = true;
				m_ui_container[t]["defender_info"]["idol_status"]["no_detail_status_root"].active = false;
				// The idol defender's dragon shows only its name, level and icon. No status or
				// experience row is written for it.
				if (m_report_param_aggression.m_target_dragon.m_has_dragon)
				{   //防守方英雄
					m_ui_container[t]["defender_info"]["idol_status"]["have_hero_tab"].active = true;
					m_ui_container[t]["defender_info"]["idol_status"]["no_hero_tab"].active = false;
					m_ui_container[t]["defender_info"]["idol_status"]["hero_name_lb"].text = m_report_param_aggression.m_target_dragon.m_name;
					m_ui_container[t]["defender_info"]["idol_status"]["hero_lv_desc"].text = DocmData.GetEscLabel(6, m_report_param_aggression.m_target_dragon.m_level.ToString());
					m_ui_container[t]["defender_info"]["idol_status"]["hero_icon"].icon = m_report_param_aggression.m_target_dragon.m_icon_name;
				}
				else
				{   //防守方战报无英雄信息
					m_ui_container[t]["defender_info"]["idol_status"]["have_hero_tab"].active = false;
					m_ui_container[t]["defender_info"]["idol_status"]["no_hero_tab"].active = true;
				}
				//防守方
				if (m_report_param_aggression.m_target_knight.m_level == 0)
				{
					m_ui_container[t]["defender_info"]["idol_status"]["knight_info"]["have_not_knight_status"].active = true;
					m_ui_container[t]["defender_info"]["idol_status"]["knight_info"]["have_knight_status"].active = false;
				}
				else
				{
					m_ui_container[t]["defender_info"]["idol_status"]["knight_info"]["have_not_knight_status"].active = false;
					m_ui_container[t]["defender_info"]["idol_status"]["knight_info"]["have_knight_status"].active = true;
					// The defender knight icon uses the BLACK_KNIGHT_SQUARE type rather than
					// KNIGHT_ICON_SMALL, and no experience row is written.
					m_ui_container[t]["defender_info"]["idol_status"]["knight_info"]["have_knight_status"]["knight_icon"].icon = DataUtil.GetIconName(ICON_TYPE.BLACK_KNIGHT_SQUARE, m_report_param_aggression.m_target_knight.m_id);
					m_ui_container[t]["defender_info"]["idol_status"]["knight_info"]["have_knight_status"]["knight_name_desc"].text = m_report_param_aggression.m_target_knight.m_name;
					m_ui_container[t]["defender_info"]["idol_status"]["knight_info"]["have_knight_status"]["knight_lv_desc"].text = DocmData.GetEscLabel(6, m_report_param_aggression.m_target_knight.m_level.ToString());
				}
				m_ui_container[t]["defender_info"]["idol_status"]["fouget_lb"].text = DocmData.GetEscLabel(38021, Util.LongValueToCommaString(m_report_param_aggression.m_defender_troop_result.m_raw_num));
				m_ui_container[t]["defender_info"]["idol_status"]["survived_lb"].text = DocmData.GetEscLabel(38023, Util.LongValueToCommaString(m_report_param_aggression.m_defender_troop_result.m_survive_num));
				m_ui_container[t]["defender_info"]["idol_status"]["killed_lb"].text = DocmData.GetEscLabel(38345, Util.LongValueToCommaString(m_report_param_aggression.m_defender_troop_result.m_died_num));

				// The wounded row is always hidden for idol targets, whatever the report type.
				m_ui_container[t]["defender_info"]["idol_status"]["wounded_num"].active = false;
				//战斗加成
				if (m_report_param_aggression.m_source_total_buff.Count == 0)
				{
					// In this method the bonus button is only ever switched off, never on.
					m_ui_container[t]["bonus_detail_btn"].active = false;
				}
			}
			//整体背景大小(高)
			CalChildTransPos(t);
		}
	}
