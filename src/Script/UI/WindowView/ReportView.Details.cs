/*
 * Builds the body and footer of a report window for each kind of report, reading the report held
 * in m_report_detail and its typed parameter objects. Each Set...Detail method writes the title
 * label, calls SetTitleContent, then requests section items in a fixed order, and finally picks
 * the footer button tab through m_report_footer_tab.SetTab, based on the status field and the
 * report result. Section builders take an item from m_item_pool and record it in
 * m_need_trans_list. They fill its labels through m_ui_container keyed by that transform, then
 * reset its transform with CalChildTransPos. Title helpers fill a title item passed in by the
 * caller, choosing one status tab from the result code and from m_is_active. Sections are
 * requested in call order, and the last SetTab call reached decides the footer, so the order of
 * calls inside each method matters.
 */
using System;

public partial class ReportView : WindowBaseView
{
	/// <summary>
	/// Builds one comparison item for a tribe battle: names, positions and troop counts for the
	/// source and defending sides, plus the source hero. It reads both m_report_detail and
	/// m_report_param_tribe_battle, so the latter must already hold the tribe battle parameters for
	/// this report.
	/// </summary>
	private void SetTribeBattleFightContrastInfo()
	{
		UnityEngine.Transform cur_tran = null;
		cur_tran = m_item_pool.AddItem("tribe_battle_contrast_info_item");
		// The item is listed in m_need_trans_list and activated before any of its labels are
		// written.
		m_need_trans_list.Add(cur_tran);

		NGUITools.SetActive(cur_tran.gameObject,true);
		
		// Only a result of exactly 0 shows the win tab on the source side and the lose tab on the
		// defending side; every other value, including negatives, shows the opposite pair. All
		// four flags are written in both branches, so no tab relies on its default state.
		if(m_report_detail.m_result == 0)
		{
			m_ui_container[cur_tran]["attacker_win_tab"].active = true;
			m_ui_container[cur_tran]["attacker_lose_tab"].active = false;
			m_ui_container[cur_tran]["defender_win_tab"].active = false;
			m_ui_container[cur_tran]["defender_lose_tab"].active = true;
		}
		else
		{
			m_ui_container[cur_tran]["attacker_win_tab"].active = false;
			m_ui_container[cur_tran]["attacker_lose_tab"].active = true;
			m_ui_container[cur_tran]["defender_win_tab"].active = true;
			m_ui_container[cur_tran]["defender_lose_tab"].active = false;
		}
		
		m_ui_container[cur_tran]["top_info"]["attacker_name_lb"].text = UiUtil.ConstrainStringSafe(m_report_detail.m_source_user_name, 15, true);
		// The server id and both coordinates are joined with '&' into one argument for label 86;
		// for example, server 12 at (300, 450) gives "12&300&450".
		m_ui_container[cur_tran]["top_info"]["attacker_num_desc"].text = DocmData.GetEscLabel(86, System.Convert.ToString(m_report_detail.m_source_sever_id + "&" + m_report_detail.m_source_coord.m_x + "&" + m_report_detail.m_source_coord.m_y));
		
		// Troop counts pass through LongValueToCommaString first: m_raw_num feeds the fought
		// label, m_survive_num the survived label and m_died_num the killed label.
		m_ui_container[cur_tran]["troops_info"]["attacker_fouget_lb"].text = DocmData.GetEscLabel(38021, Util.LongValueToCommaString(m_report_param_tribe_battle.m_source_troop_result.m_raw_num));
		m_ui_container[cur_tran]["troops_info"]["attacker_survived_lb"].text = DocmData.GetEscLabel(38023, Util.LongValueToCommaString(m_report_param_tribe_battle.m_source_troop_result.m_survive_num));
		m_ui_container[cur_tran]["troops_info"]["attacker_killed_lb"].text = DocmData.GetEscLabel(38024, Util.LongValueToCommaString(m_report_param_tribe_battle.m_source_troop_result.m_died_num));
		
		m_ui_container[cur_tran]["hero_info"]["attacker_hero_name_lb"].text = m_report_param_tribe_battle.m_source_knight.m_name;
		// The hero level is written to the hero_info level label in every case; the nested labels
		// under attack_level_status_root are handled separately below.
		m_ui_container[cur_tran]["hero_info"]["attacker_hero_level_lb"].text = DocmData.GetEscLabel(6 , m_report_param_tribe_battle.m_source_knight.m_level.ToString());
		m_ui_container[cur_tran]["hero_info"]["attacker_hero_icon"].icon = m_report_param_tribe_battle.m_source_knight.m_icon_name;
		
		// At max level the nested level and experience labels are hidden and the max level label
		// is left alone. Otherwise the max level label is hidden and the level plus the gained
		// experience (m_add_exp) are written. Neither branch switches a label back on.
		if(m_report_param_tribe_battle.m_source_knight.m_max_level)
        {
			m_ui_container[cur_tran]["hero_info"]["attack_level_status_root"]["attacker_hero_level_lb"].active = false;
            m_ui_container[cur_tran]["hero_info"]["attack_level_status_root"]["attacker_hero_exp_lb"].active = false;
        }
        else
        {
			m_ui_container[cur_tran]["hero_info"]["attack_level_status_root"]["attacker_hero_max_level_lb"].active = false;
			m_ui_container[cur_tran]["hero_info"]["attack_level_status_root"]["attacker_hero_level_lb"].text = DocmData.GetEscLabel(6 , m_report_param_tribe_battle.m_source_knight.m_level.ToString()); 
			m_ui_container[cur_tran]["hero_info"]["attack_level_status_root"]["attacker_hero_exp_lb"].text = DocmData.GetEscLabel(38056, m_report_param_tribe_battle.m_source_knight.m_add_exp.ToString());     
        }     
		
		// The defending side repeats the name, position and troop layout under defender_info,
		// using the target fields of m_report_detail and m_defender_troop_result; there is no hero
		// block for this side.
		m_ui_container[cur_tran]["defender_info"]["top_info"]["defender_name_lb"].text = UiUtil.ConstrainStringSafe(m_report_detail.m_target_user_name, 15, true);
		m_ui_container[cur_tran]["defender_info"]["top_info"]["defender_num_desc"].text = DocmData.GetEscLabel(86, System.Convert.ToString(m_report_detail.m_target_server_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y));
		
		m_ui_container[cur_tran]["defender_info"]["troops_info"]["defender_fouget_lb"].text = DocmData.GetEscLabel(38021, Util.LongValueToCommaString(m_report_param_tribe_battle.m_defender_troop_result.m_raw_num));
		m_ui_container[cur_tran]["defender_info"]["troops_info"]["defender_survived_lb"].text = DocmData.GetEscLabel(38023, Util.LongValueToCommaString(m_report_param_tribe_battle.m_defender_troop_result.m_survive_num));
		m_ui_container[cur_tran]["defender_info"]["troops_info"]["defender_killed_lb"].text = DocmData.GetEscLabel(38024, Util.LongValueToCommaString(m_report_param_tribe_battle.m_defender_troop_result.m_died_num));

		// Runs after every label is written, resetting the item's scale, rotation and horizontal
		// position.
		CalChildTransPos(cur_tran);		
	}
	
	/// <summary>
	/// Builds the hero attack effect item from m_report_param_hero_attack.m_dragon_attack_info:
	/// combo level against max combo count, bonus percentages, and attack and combo counters.
	/// </summary>
	private void SetHeroAttackEffect()
	{
		UnityEngine.Transform cur_tran = null;
		cur_tran = m_item_pool.AddItem("hero_attack_effect_item");
		m_need_trans_list.Add(cur_tran);

		NGUITools.SetActive(cur_tran.gameObject,true);
		
		m_ui_container[cur_tran]["hero_attack_title_lb"].text = DocmData.GetLabel(38181);
		// Combo level and max combo count are joined with '&' for label 38316; for example, level
		// 3 of 10 gives "3&10".
		m_ui_container[cur_tran]["combo_desc"].text = DocmData.GetEscLabel(38316, m_report_param_hero_attack.m_dragon_attack_info.m_combo_level + "&" + m_report_param_hero_attack.m_dragon_attack_info.m_max_combo_num);

		// Both branches call SetTab on live_status with no argument and then write the same
		// counters. They differ only in the next bonus block, which is filled when
		// m_show_next_bonus is true and hidden when it is false. Percentages go to label 5 as
		// plain ToString output.
		if(m_report_param_hero_attack.m_show_next_bonus)
		{
			m_ui_container[cur_tran]["live_status"].SetTab();
			m_ui_container[cur_tran]["live_status"]["cur_bonus"]["info_desc"].text = DocmData.GetEscLabel(5,m_report_param_hero_attack.m_dragon_attack_info.m_cur_combo_attack_percent.ToString());
			m_ui_container[cur_tran]["live_status"]["next_bonus"]["info_desc"].text = DocmData.GetEscLabel(5,m_report_param_hero_attack.m_dragon_attack_info.m_next_combo_attack_percent.ToString());
			
			m_ui_container[cur_tran]["live_status"]["normal_attack_num"]["info_lb"].text = DocmData.GetEscLabel(38360,m_report_param_hero_attack.m_dragon_attack_info.m_normal_attack_num.ToString());
			m_ui_container[cur_tran]["live_status"]["crits_attack_num"]["info_lb"].text = DocmData.GetEscLabel(38361,m_report_param_hero_attack.m_dragon_attack_info.m_crit_attack_num.ToString());
			m_ui_container[cur_tran]["live_status"]["cur_combo_num"]["info_lb"].text = DocmData.GetEscLabel(38362,m_report_param_hero_attack.m_dragon_attack_info.m_cur_combo_num.ToString());
			m_ui_container[cur_tran]["live_status"]["max_combo_num"]["info_lb"].text = DocmData.GetEscLabel(38363,m_report_param_hero_attack.m_dragon_attack_info.m_max_combo_num.ToString());
			m_ui_container[cur_tran]["live_status"]["cur_al_bonus"]["info_desc"].text = DocmData.GetEscLabel(5,m_report_param_hero_attack.m_dragon_attack_info.m_cur_al_combo_attack_percent.ToString());
		}
		else
		{
			m_ui_container[cur_tran]["live_status"].SetTab();
			m_ui_container[cur_tran]["live_status"]["next_bonus"].active = false;
			m_ui_container[cur_tran]["live_status"]["cur_bonus"]["info_desc"].text = DocmData.GetEscLabel(5,m_report_param_hero_attack.m_dragon_attack_info.m_cur_combo_attack_percent.ToString());

			m_ui_container[cur_tran]["live_status"]["normal_attack_num"]["info_lb"].text = DocmData.GetEscLabel(38360,m_report_param_hero_attack.m_dragon_attack_info.m_normal_attack_num.ToString());
			m_ui_container[cur_tran]["live_status"]["crits_attack_num"]["info_lb"].text = DocmData.GetEscLabel(38361,m_report_param_hero_attack.m_dragon_attack_info.m_crit_attack_num.ToString());
			m_ui_container[cur_tran]["live_status"]["cur_combo_num"]["info_lb"].text = DocmData.GetEscLabel(38362,m_report_param_hero_attack.m_dragon_attack_info.m_cur_combo_num.ToString());
			m_ui_container[cur_tran]["live_status"]["max_combo_num"]["info_lb"].text = DocmData.GetEscLabel(38363,m_report_param_hero_attack.m_dragon_attack_info.m_max_combo_num.ToString());
			m_ui_container[cur_tran]["live_status"]["cur_al_bonus"]["info_desc"].text = DocmData.GetEscLabel(5,m_report_param_hero_attack.m_dragon_attack_info.m_cur_al_combo_attack_percent.ToString());
		}

		CalChildTransPos(cur_tran);		
	}
	
	/// <summary>
	/// Lays out a successful attack report: resources, fight comparison, rewards and reward
	/// collection in that order, then the footer. The footer logic reads m_report_param_aggression,
	/// so that field must hold this report's parameters.
	/// </summary>
	private void SetAttackSuccessDetail()
	{
		m_ui_container["report_title_name"].text = m_report_detail.m_title;
		
		SetTitleContent();
		SetResourceInfoItem();
		SetFightContrastInfoItem();
		SetRewardsInfoItem();
		SetRewardsCollectItem();
		
		if(status == 0)
		{
			// Status 0 uses the personal attack tab and lets SetFooterMailBtnShow adjust its
			// buttons. After that, the battle button is hidden when no source troops survived
			// (survive_num 0 or less) and m_is_active is set.
			m_report_footer_tab.SetTab(m_ui_container["report_attack_tab"].transform);
			SetFooterMailBtnShow("report_attack_tab");
			if(m_report_param_aggression.m_attacker_troop_result.m_survive_num <= 0 && m_is_active )
			{
				m_ui_container["footer"]["report_attack_tab"]["battle_btn"].active = false;
			}
		}
		else if(status == 1)
		{
			// Status 1 sets the alliance attack tab first. That tab is replaced by the plain
			// alliance report tab when no source troops survived in an active report, or when the
			// target has no user id above 0; either condition alone is enough. A status other than
			// 0 or 1 leaves the footer untouched.
			m_report_footer_tab.SetTab(m_ui_container["alliance_attack_tab"].transform);
			
			if(m_report_param_aggression.m_attacker_troop_result.m_survive_num <= 0 && m_is_active )
			{
				m_report_footer_tab.SetTab(m_ui_container["alliance_report_tab"].transform);
			}
            
			if(m_report_detail.m_target_user_id <= 0 )
			{
				m_report_footer_tab.SetTab(m_ui_container["alliance_report_tab"].transform);
			}
		}		
	}
	
	/// <summary>
	/// Follows SetAttackSuccessDetail but shows only the idol item as content. In status 0 the mail
	/// button is hidden after SetFooterMailBtnShow runs, whatever that call set. Status 1 does not
	/// check the target user id.
	/// </summary>
	private void SetAttackIdolSuccessDetail()
	{
		m_ui_container["report_title_name"].text = m_report_detail.m_title;
		SetTitleContent();
		SetAttackIdolItem();
		if(status == 0)
		{
			m_report_footer_tab.SetTab(m_ui_container["report_attack_tab"].transform);
			SetFooterMailBtnShow("report_attack_tab");
			if(m_report_param_aggression.m_attacker_troop_result.m_survive_num <= 0 && m_is_active )
			{
				m_ui_container["footer"]["report_attack_tab"]["battle_btn"].active = false;
			}
			m_ui_container["footer"]["report_attack_tab"]["mail_btn"].active = false ;
		}
		else if(status == 1)
		{
			m_report_footer_tab.SetTab(m_ui_container["alliance_attack_tab"].transform);
			if(m_report_param_aggression.m_attacker_troop_result.m_survive_num <= 0 && m_is_active )
			{
				m_report_footer_tab.SetTab(m_ui_container["alliance_report_tab"].transform);
			}
		}		
	}
	
	/// <summary>
	/// Lays out a scout report. Every section below is driven by a flag or a level in
	/// m_report_param_scout, so the set of visible sections comes entirely from those parameters.
	/// </summary>
	private void SetScoutOtherDetail()
	{
		m_ui_container["report_title_name"].text = m_report_detail.m_title;
		
		SetTitleContent();
		
		//野怪侦查无侦查描述(除了黑市商人)
		if(m_report_detail.m_type == (int)SourceType.ST_NORMAL_SCOUT && m_report_detail.m_target_user_id <= 0)
		{	
			 // A normal scout of a target with no user id above 0 shows only the description item
			 // and skips every flag check below.
			 SetScoutDescItem();
		}
		else
		{
			if(m_report_param_scout.m_show_scout_desc )
            {
			    SetScoutDescItem();
            }
			
			if(m_report_param_scout.m_show_resource)
            {
				SetScoutResourceInfoItem();
            }
			
			if(m_report_param_scout.m_show_building)
            {
				SetScoutBuildingInfoItem();
            }
			
			// This and the two checks after it use 0 or less for hidden, 1 for the rough summary,
			// and any higher value for the full detail item; for example, m_show_troop_type 2
			// calls SetScoutArmyInfoItemContent.
			if(m_report_param_scout.m_show_troop_type > 0)
			{
				if(m_report_param_scout.m_show_troop_type == 1)
				{
					SetScoutArmyRough();
				}
				else
				{
					SetScoutArmyInfoItemContent();	
				}
			}
			
			if(m_report_param_scout.m_show_citywall_type > 0)
			{
				if(m_report_param_scout.m_show_citywall_type == 1)
				{
					SetScoutDefendsRough();
				}
				else
				{
					SetScoutDefendsInfoItem();
				}
			}
			
			if(m_report_param_scout.m_show_reinforce_troop > 0)
			{	
				if(m_report_param_scout.m_show_reinforce_troop == 1)
				{
					SetScoutReinforceRough();	
				}
				else
				{
					SetScoutReinforceInfoItem();
				}
			}

			if(m_report_param_scout.m_show_dragon)
            {
				SetScoutHeroStatus();
            }

			if(m_report_param_scout.m_show_research)
            {
				SetScoutResearchInfoItem();
            }

			//如果为玩家
			if(m_report_detail.m_type == (int)SourceType.ST_PLAYER)
			{	
				// Knight info uses SetKnightScoutItem for player reports and
				// SetScoutOtherKnightInfoItem for every other type; both are gated by
				// m_show_knight.
				if(m_report_param_scout.m_show_knight)
                {
					SetKnightScoutItem();	
                }
			}
			else
			{	
				if(m_report_param_scout.m_show_knight)
                {
				    SetScoutOtherKnightInfoItem();	
                }
			}
			
			// Any positive m_show_dragon_type adds the hero skill buff section; the exact value is
			// not checked here.
			if(m_report_param_scout.m_show_dragon_type > 0)
			{
				SetScoutHeroSkillBuff();
			}
		}
			
		// Status 0 uses the scout tab. Its mail button is hidden for throne scouts and for normal
		// scouts of targets without a user id; status 1 uses the alliance report tab.
		if(status == 0)
		{
			m_report_footer_tab.SetTab(m_ui_container["report_scout_tab"].transform);
			
			if(m_report_detail.m_type == (int)SourceType.ST_THRONE_SCOUT)
			{
				m_ui_container["report_scout_tab"]["mail_btn"].active = false ;
			}
			else if(m_report_detail.m_type == (int)SourceType.ST_NORMAL_SCOUT && m_report_detail.m_target_user_id <= 0)
			{
				m_ui_container["report_scout_tab"]["mail_btn"].active = false ;
			}
		}
		else if(status == 1)
		{
			m_report_footer_tab.SetTab(m_ui_container["alliance_report_tab"].transform);
		}
	}
	
	/// <summary>
	/// Shows only the title section, with the scout tab for status 0 and the alliance report tab
	/// for status 1.
	/// </summary>
	private void SetScoutedDetail()
	{
		m_ui_container["report_title_name"].text = m_report_detail.m_title;
		
		SetTitleContent();
		
		if(status == 0)
		{
			m_report_footer_tab.SetTab(m_ui_container["report_scout_tab"].transform);
		}
		else if(status == 1)
		{
			m_report_footer_tab.SetTab(m_ui_container["alliance_report_tab"].transform);
		}
	}

	/// <summary>
	/// Same layout and footer choice as SetScoutedDetail, for anti-scout reports.
	/// </summary>
	private void SetAntiScoutedDetail()
	{
		m_ui_container["report_title_name"].text = m_report_detail.m_title;
		
		SetTitleContent();
		
		if(status == 0)
		{
			m_report_footer_tab.SetTab(m_ui_container["report_scout_tab"].transform);
		}
		else if(status == 1)
		{
			m_report_footer_tab.SetTab(m_ui_container["alliance_report_tab"].transform);
		}
	}
	
	/// <summary>
	/// Occupation report: resources, rewards and reward collection, then the occupy tab for status
	/// 0 or the alliance report tab for status 1.
	/// </summary>
	private void SetOccupyDetail()
	{
		m_ui_container["report_title_name"].text = m_report_detail.m_title;
		
		SetTitleContent();
		SetResourceInfoItem();
		SetRewardsInfoItem();
		SetRewardsCollectItem();
		
		if(status == 0)
		{
			m_report_footer_tab.SetTab(m_ui_container["report_occupy_tab"].transform);
		}
		else if(status == 1)
		{
			m_report_footer_tab.SetTab(m_ui_container["alliance_report_tab"].transform);
		}
	}
	
	/// <summary>
	/// Throne reinforcement report with army, rewards and reward collection sections.
	/// </summary>
	private void SetThroneReinforceDetail()
	{
		m_ui_container["report_title_name"].text = m_report_detail.m_title;
		
		SetTitleContent();
		SetArmyInfoItemContent();
		SetRewardsInfoItem();
		SetRewardsCollectItem();
		
		// The footer is decided by two checks in sequence. Status 0 always ends on the invalid
		// tab. Status 1 ends on the invalid tab when the result is INDEX_RESULT_TARGET_OCCUPY, and
		// on the alliance report tab otherwise.
		if(status == 0)
		{
			m_report_footer_tab.SetTab(m_ui_container["invalid_report_tab"].transform);
		}

		if (m_report_detail.m_result == (int)IndexResult.INDEX_RESULT_TARGET_OCCUPY)
		{
			m_report_footer_tab.SetTab(m_ui_container["invalid_report_tab"].transform);
		}
		else if(status == 1)
		{
			m_report_footer_tab.SetTab(m_ui_container["alliance_report_tab"].transform);
		}
	}
	
	/// <summary>
	/// Reinforcement report with the same sections as the throne variant.
	/// </summary>
	private void SetReinforceDetail()
	{
		m_ui_container["report_title_name"].text = m_report_detail.m_title;
		
		SetTitleContent();
		SetArmyInfoItemContent();
		SetRewardsInfoItem();
		SetRewardsCollectItem();
		
		if(status == 0)
		{
			m_report_footer_tab.SetTab(m_ui_container["other_report_tab"].transform);
		}

		// This check runs after the status 0 branch, so a target-occupied result replaces the
		// other report tab with the invalid tab for any status. A status 1 report without that
		// result gets the alliance report tab.
		if (m_report_detail.m_result == (int)IndexResult.INDEX_RESULT_TARGET_OCCUPY)
		{
			m_report_footer_tab.SetTab(m_ui_container["invalid_report_tab"].transform);
		}
		else if(status == 1)
		{
			m_report_footer_tab.SetTab(m_ui_container["alliance_report_tab"].transform);
		}
	}
	
	/// <summary>
	/// Writes only the title content and the army section; it sets neither the title label nor a
	/// footer tab.
	/// </summary>
	private void SetRallyReinforceDetail()
	{
		SetTitleContent();
		SetArmyInfoItemContent();
	}
	
	/// <summary>
	/// Transport report: resources, rewards and reward collection, then the other report tab for
	/// status 0 or the alliance report tab for status 1.
	/// </summary>
	private void SetTransportDetail()
	{
		m_ui_container["report_title_name"].text = m_report_detail.m_title;
		
		SetTitleContent();
		SetResourceInfoItem();
		SetRewardsInfoItem();
		SetRewardsCollectItem();
		
		if(status == 0)
		{
			m_report_footer_tab.SetTab(m_ui_container["other_report_tab"].transform);
		}
		else if(status == 1)
		{
			m_report_footer_tab.SetTab(m_ui_container["alliance_report_tab"].transform);
		}
	}
	
	/// <summary>
	/// Hero attack report: the fight comparison, the effect item, and rewards only when
	/// m_show_attack_reward is set.
	/// </summary>
	private void SetHeroAttackDetail()
	{
		m_ui_container["report_title_name"].text = m_report_detail.m_title;
		
		SetTitleContent();
		SetHeroFightContrastInfo();
		SetHeroAttackEffect();
		
		if(m_report_param_hero_attack.m_show_attack_reward)
		{
			SetHeroRewardInfo();
		}

		// Unlike most layouts here, any status other than 1, not just 0, gets the monster report
		// tab.
		if(status == 1)
		{
			m_report_footer_tab.SetTab(m_ui_container["alliance_report_tab"].transform);
		}
		else
		{
			m_report_footer_tab.SetTab(m_ui_container["report_monster_tab"].transform);
		}
	}

	/// <summary>
	/// Always shows rewards and always ends on the occupy tab; status is not consulted.
	/// </summary>
	private void SetHeroCollectDetail()
	{
		m_ui_container["report_title_name"].text = m_report_detail.m_title;
		SetTitleContent();

		SetHeroRewardInfo();
		m_report_footer_tab.SetTab(m_ui_container["report_occupy_tab"].transform);
	}
	
	/// <summary>
	/// Tribe attack report: resources, then the tribe comparison item, with the tribe report tab
	/// whatever the status.
	/// </summary>
	private void SetAttackTribleDetail()
	{
		m_ui_container["report_title_name"].text = m_report_detail.m_title;
		SetTitleContent();		

		SetResourceInfoItem();
		SetTribeBattleFightContrastInfo();
		
		m_report_footer_tab.SetTab(m_ui_container["trible_report_tab"].transform);
	}
	
	private void SetAttackBattleDetail()
	{
		m_ui_container["report_title_name"].text = m_report_detail.m_title;
		SetTitleContent();
		
		// Rewards are added only for result 0, and they are requested before the comparison item.
		// The tribe report tab is used regardless of status.
		if(m_report_detail.m_result == 0)
		{
			SetHeroRewardInfo();
		}
		
		SetTribeBattleFightContrastInfo();
		
		m_report_footer_tab.SetTab(m_ui_container["trible_report_tab"].transform);
	}
	
	/// <summary>
	/// Report for an action that did not take place as sent: rewards and collection, then a footer
	/// chosen by status.
	/// </summary>
	private void SetReportInvaildDetail()
	{
		m_ui_container["report_title_name"].text = m_report_detail.m_title;

		SetTitleContent();
		SetRewardsInfoItem();
		SetRewardsCollectItem();
		
		if(status == 0)
		{
			m_report_footer_tab.SetTab(m_ui_container["invalid_report_tab"].transform);
			
			// In status 0 a result of 31 replaces the invalid tab with the scout tab; status 1
			// uses the alliance report tab for every result.
			if(m_report_detail.m_result == 31)
			{
				m_report_footer_tab.SetTab(m_ui_container["report_scout_tab"].transform);
			}
		}
		else if(status == 1)
		{
			m_report_footer_tab.SetTab(m_ui_container["alliance_report_tab"].transform);
		}
	}
	
	
	/// <summary>
	/// Adjusts the footer buttons of the named tab, but only when the target wild type is one of
	/// the two hero monster types; other reports leave the tab untouched.
	/// </summary>
	private void SetFooterMailBtnShow(string tab_name,int type = 0)
	{
		if(m_report_detail.m_target_wild_type == (int)WildType.WT_NEW_HERO_MONSTER 
			|| m_report_detail.m_target_wild_type == (int)WildType.WT_HERO_MONSTER)
		{
			// With type 0, which is the default and the only value passed in this code, the mail
			// button is shown exactly when the target user id is above 0. Any other type hides
			// hero_mail_btn instead.
			if(type == 0)
			{
				if(m_report_detail.m_target_user_id > 0 )
				{
					m_ui_container[tab_name]["mail_btn"].active = true ;
				}
				else
				{
					m_ui_container[tab_name]["mail_btn"].active = false ;	
				}
			}
			else
			{	
				m_ui_container[tab_name]["hero_mail_btn"].active = false;
			}
			
			// In both cases the battle button is hidden when the target user id is 0 or negative.
			if(m_report_detail.m_target_user_id <= 0)
			{
				m_ui_container[tab_name]["battle_btn"].active = false;
			}
		}
	}
	
	/// <summary>
	/// Normalises a filled item: scale becomes one, rotation is cleared, and x and z are set to 0
	/// while the current y is kept. A null or destroyed transform is skipped through Unity's object
	/// truth test.
	/// </summary>
	private void CalChildTransPos(UnityEngine.Transform trans)
	{
		UnityEngine.Transform cur_tran = trans;
		if(cur_tran)
		{
			cur_tran.localScale = UnityEngine.Vector3.one;
			UnityEngine.Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(cur_tran);
			float cenX, cenY;
			cenX = bounds.center.x;
			cenY = bounds.center.y;
			cur_tran.localPosition = new UnityEngine.Vector3(0, cur_tran.localPosition.y, 0);
			cur_tran.localEulerAngles = UnityEngine.Vector3.zero;
		}
	}
	
	/// <summary>
	/// Fills the title item of an attack report. SetAttackHeroStatus runs first to set the hero
	/// banner, then one of three status tabs is chosen from the result.
	/// </summary>
	private void SetAttackTitle(UnityEngine.Transform cur_tran)
	{
		ReportParamAggression param = (ReportParamAggression)m_report_detail.m_param;

		SetAttackHeroStatus(cur_tran);
		
		// Results 0, 1 and 21 show a normal title: passive_pos_status when m_is_active is false
		// and common_pos_status when it is true. Every other result shows report_invaild_status
		// together with the result text.
		if((m_report_detail.m_result == 0) || (m_report_detail.m_result == 1) || (m_report_detail.m_result == 21))
		{
			if(!m_is_active)
			{
				m_ui_container[cur_tran]["passive_pos_status"].SetTab();
				m_ui_container[cur_tran]["passive_pos_status"]["report_detial_title_lb"].text = m_report_detail.m_title;
				m_ui_container[cur_tran]["passive_pos_status"]["detail_date_desc"].text = Util.SecToYMDHMS(m_report_detail.m_time);
				m_ui_container[cur_tran]["passive_pos_status"]["detail_report_id_lb"].text = DocmData.GetEscLabel(38003, Util.LongValueToCommaString(m_report_detail.m_id));
				m_ui_container[cur_tran]["passive_pos_status"]["describe_desc4"].text = m_report_detail.m_target_city_name;
				m_ui_container[cur_tran]["passive_pos_status"]["common_pos"].text = DocmData.GetEscLabel(86, System.Convert.ToString(m_report_detail.m_target_server_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y));
            }
			else
			{
				m_ui_container[cur_tran]["common_pos_status"].SetTab();
				m_ui_container[cur_tran]["common_pos_status"]["report_detial_title_lb"].text = m_report_detail.m_title;
				m_ui_container[cur_tran]["common_pos_status"]["detail_date_desc"].text = Util.SecToYMDHMS(m_report_detail.m_time);
				m_ui_container[cur_tran]["common_pos_status"]["detail_report_id_lb"].text = DocmData.GetEscLabel(38003, Util.LongValueToCommaString(m_report_detail.m_id));
				// For mayor attack and mayor occupy reports, the name comes from the throne name
				// of the world found by the source server id, with no alliance part. If
				// TryGetWorldById fails, describe_desc1 is not written at all.
				if (m_report_detail.m_type == (int)SourceType.ST_MAYOR_ATTACK || m_report_detail.m_type == (int)SourceType.ST_MAYOR_OCCUPY)
				{
					DocmBaseData.World t = new DocmBaseData.World();
					if (DocmData.TryGetWorldById(m_report_detail.m_source_sever_id, ref t))
					{
						m_ui_container[cur_tran]["common_pos_status"]["describe_desc1"].text = DocmData.GetEscLabel(38066, DataUtil.GetFullUserName(t.throne_name, m_report_detail.m_target_kindom_id, string.Empty, false));
					}
				}
				else
				{
					// Other reports show the target name with kingdom and alliance. The last
					// argument is true only when the alliance name is non-empty, and that name
					// must not be null because Equals is called on it.
					m_ui_container[cur_tran]["common_pos_status"]["describe_desc1"].text = DocmData.GetEscLabel(38066, DataUtil.GetFullUserName(m_report_detail.m_target_user_name, m_report_detail.m_target_kindom_id, m_report_detail.m_target_alliance_name, !m_report_detail.m_target_alliance_name.Equals(string.Empty)));
				}
				m_ui_container[cur_tran]["common_pos_status"]["common_pos"].text = DocmData.GetEscLabel(86, System.Convert.ToString(m_report_detail.m_target_server_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y));
            }
		}
		else
		{
			m_ui_container[cur_tran]["report_invaild_status"].SetTab();
			m_ui_container[cur_tran]["report_invaild_status"]["report_detial_title_lb"].text = m_report_detail.m_title;
			m_ui_container[cur_tran]["report_invaild_status"]["detail_date_desc"].text = Util.SecToYMDHMS(m_report_detail.m_time);
			m_ui_container[cur_tran]["report_invaild_status"]["detail_report_id_lb"].text =	DocmData.GetEscLabel(38003,Util.LongValueToCommaString(m_report_detail.m_id));
			m_ui_container[cur_tran]["report_invaild_status"]["describe_desc1"].text = DocmData.GetEscLabel(38114, DataUtil.GetFullUserName(m_report_detail.m_target_user_name, m_report_detail.m_target_kindom_id, string.Empty, false));
			m_ui_container[cur_tran]["report_invaild_status"]["report_invaild_pos"].text = DocmData.GetEscLabel(86, System.Convert.ToString(m_report_detail.m_target_server_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y));

			// The result text is written first; the background resize and the top and bottom block
			// placement come after it, so they act on the final label content.
			m_ui_container[cur_tran]["report_invaild_status"]["describe_desc2"].text = GetReportResultInfo(m_report_detail.m_result);
			UiUtil.SetBackgroundHeight(m_ui_container[cur_tran]["report_invaild_status"]["describe_desc2"].transform, m_ui_container[cur_tran]["report_invaild_status"]["bg"].transform, 20, 5f);

			UiUtil.SetWidgetUpDown(m_ui_container[cur_tran]["top_info_root"].transform, m_ui_container[cur_tran]["bottom_info_root"].transform, 0, true);
		}
	}
	
	/// <summary>
	/// Rally variant of SetAttackTitle. Only results 0 and 1 count as normal, so 21 goes to the
	/// invalid tab here. The active title uses label 38296.
	/// </summary>
	private void SetRallyAttackTitle(UnityEngine.Transform cur_tran)
	{
		ReportParamAggression param = (ReportParamAggression)m_report_detail.m_param;

		SetAttackHeroStatus(cur_tran);
		
		if((m_report_detail.m_result == 0) || (m_report_detail.m_result == 1))
		{
			if(!m_is_active)
			{
				m_ui_container[cur_tran]["passive_pos_status"].SetTab();
				m_ui_container[cur_tran]["passive_pos_status"]["report_detial_title_lb"].text = m_report_detail.m_title;
				m_ui_container[cur_tran]["passive_pos_status"]["detail_date_desc"].text = Util.SecToYMDHMS(m_report_detail.m_time);
				m_ui_container[cur_tran]["passive_pos_status"]["detail_report_id_lb"].text =	DocmData.GetEscLabel(38003,Util.LongValueToCommaString(m_report_detail.m_id));
				m_ui_container[cur_tran]["passive_pos_status"]["describe_desc4"].text = m_report_detail.m_target_city_name;
				m_ui_container[cur_tran]["passive_pos_status"]["common_pos"].text = DocmData.GetEscLabel(86, System.Convert.ToString(m_report_detail.m_target_server_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y));
            }
			else
			{
				m_ui_container[cur_tran]["common_pos_status"].SetTab();
				m_ui_container[cur_tran]["common_pos_status"]["report_detial_title_lb"].text = m_report_detail.m_title;
				m_ui_container[cur_tran]["common_pos_status"]["detail_date_desc"].text = Util.SecToYMDHMS(m_report_detail.m_time);
				m_ui_container[cur_tran]["common_pos_status"]["detail_report_id_lb"].text =	DocmData.GetEscLabel(38003,Util.LongValueToCommaString(m_report_detail.m_id));
				m_ui_container[cur_tran]["common_pos_status"]["describe_desc1"].text = DocmData.GetEscLabel(38296, DataUtil.GetFullUserName(m_report_detail.m_target_user_name, m_report_detail.m_target_kindom_id, m_report_detail.m_target_alliance_name, !m_report_detail.m_target_alliance_name.Equals(string.Empty)));
				m_ui_container[cur_tran]["common_pos_status"]["common_pos"].text = DocmData.GetEscLabel(86, System.Convert.ToString(m_report_detail.m_target_server_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y));
			}
		}
		else
		{
			// The invalid title passes the raw target user name without kingdom formatting, and no
			// background or layout adjustment follows the result text.
			m_ui_container[cur_tran]["report_invaild_status"].SetTab();
			m_ui_container[cur_tran]["report_invaild_status"]["report_detial_title_lb"].text = m_report_detail.m_title;
			m_ui_container[cur_tran]["report_invaild_status"]["detail_date_desc"].text = Util.SecToYMDHMS(m_report_detail.m_time);
			m_ui_container[cur_tran]["report_invaild_status"]["detail_report_id_lb"].text =	DocmData.GetEscLabel(38003,Util.LongValueToCommaString(m_report_detail.m_id));
			m_ui_container[cur_tran]["report_invaild_status"]["describe_desc1"].text = DocmData.GetEscLabel(38114, m_report_detail.m_target_user_name);
			m_ui_container[cur_tran]["report_invaild_status"]["report_invaild_pos"].text = DocmData.GetEscLabel(86, System.Convert.ToString(m_report_detail.m_target_server_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y));
			
			m_ui_container[cur_tran]["report_invaild_status"]["describe_desc2"].text = GetReportResultInfo(m_report_detail.m_result);
		}
	}
	
	//派遣增援的报告
	private void SetDemissedReinforceStatus(UnityEngine.Transform cur_tran)
	{
		// The cast requires m_param to be a ReportParamDispatch; any other type throws
		// InvalidCastException. The banner is activated and gets the target user name, through
		// label 38286 for mayor reinforcements and 38285 for every other type.
		ReportParamDispatch param = (ReportParamDispatch)m_report_detail.m_param;
		m_ui_container[cur_tran]["detail_icon_info_root"].active = true;
		
		if(m_report_detail.m_type == (int)SourceType.ST_MAYOR_REINFORCE )
		{
			m_ui_container[cur_tran]["detail_icon_info_root"]["title_desc"].text = DocmData.GetEscLabel(38286, m_report_detail.m_target_user_name);	
		}
		else
		{
			m_ui_container[cur_tran]["detail_icon_info_root"]["title_desc"].text = DocmData.GetEscLabel(38285, m_report_detail.m_target_user_name);	
		}
	}
	
	//攻击英雄效果显示信息
	private void SetAttackHeroStatus(UnityEngine.Transform cur_tran)
	{
		// The cast requires m_param to be a ReportParamAggression. In a passive report
		// (m_is_active false) a new hero monster target is checked first, unless the result is
		// INDEX_RESULT_ASELF_DEFEATED. Then come source dragon status and target dragon status,
		// each writing the target user name; if none holds, the banner is hidden.
		ReportParamAggression param = (ReportParamAggression)m_report_detail.m_param;
		if(!m_is_active)
		{
			if(m_report_detail.m_target_wild_type == (int)WildType.WT_NEW_HERO_MONSTER 
				&& m_report_detail.m_result != (int)IndexResult.INDEX_RESULT_ASELF_DEFEATED)
			{
				m_ui_container[cur_tran]["detail_icon_info_root"]["title_desc"].text = DocmData.GetLabel(38480);
			}
			else if(param.m_source_dragon_status)
			{
				m_ui_container[cur_tran]["detail_icon_info_root"]["title_desc"].text = DocmData.GetEscLabel(38249, m_report_detail.m_target_user_name);
			}
			else if(param.m_target_dragon_status)
			{
				m_ui_container[cur_tran]["detail_icon_info_root"]["title_desc"].text = DocmData.GetEscLabel(38250, m_report_detail.m_target_user_name);
			}
			else
			{
				m_ui_container[cur_tran]["detail_icon_info_root"].active = false;
			}
		}
		else
		{
			// In an active report the same dragon flags pick the swapped label ids, 38250 for
			// source and 38249 for target, and fill them with the source user name.
			if(param.m_source_dragon_status)
			{
				m_ui_container[cur_tran]["detail_icon_info_root"]["title_desc"].text = DocmData.GetEscLabel(38250, m_report_detail.m_source_user_name);
			}
			else if(param.m_target_dragon_status)
			{
				m_ui_container[cur_tran]["detail_icon_info_root"]["title_desc"].text = DocmData.GetEscLabel(38249, m_report_detail.m_source_user_name);
			}
			else
			{
				// When neither dragon flag is set, a defeat against either hero monster type picks
				// a fixed label by monster type, and a scout defeat picks another. Any other
				// result hides the banner.
				if(m_report_detail.m_result == (int)IndexResult.INDEX_RESULT_ASELF_DEFEATED 
					&& (m_report_detail.m_target_wild_type == (int)WildType.WT_NEW_HERO_MONSTER 
						|| m_report_detail.m_target_wild_type == (int)WildType.WT_HERO_MONSTER))
				{
					if(m_report_detail.m_target_wild_type == (int)WildType.WT_NEW_HERO_MONSTER)
					{
						m_ui_container[cur_tran]["detail_icon_info_root"]["title_desc"].text = DocmData.GetLabel(38319);
					}
					else
					{
						m_ui_container[cur_tran]["detail_icon_info_root"]["title_desc"].text = DocmData.GetLabel(38320);
					}
				}
				else if(m_report_detail.m_result == (int)IndexResult.INDEX_RESULT_ASELF_SCOUT_DEFEATED)
				{
					m_ui_container[cur_tran]["detail_icon_info_root"]["title_desc"].text = DocmData.GetLabel(38377);
				}
				else
				{
					m_ui_container[cur_tran]["detail_icon_info_root"].active = false;
				}
			}
		}
	}
	
	/// <summary>
	/// Title for hero monster fights; the banner is always hidden first.
	/// </summary>
	private void SetHeroFightTitle(UnityEngine.Transform cur_tran)
	{
		m_ui_container[cur_tran]["detail_icon_info_root"].active = false;
		
		// Defeated or occupied results show common_pos_status with label 43 inside; any other
		// result shows the invalid status with label 38306 and the result text. Level and name are
		// joined with '&' in both cases; for example, level 5 and name Dragon gives "5&Dragon".
		if(m_report_detail.m_result == (int)IndexResult.INDEX_RESULT_HEROMONSTER_DEFEATED 
			|| m_report_detail.m_result == (int)IndexResult.INDEX_RESULT_HEROMONSTER_OCCUPIED)
		{
			m_ui_container[cur_tran]["common_pos_status"].SetTab();
			m_ui_container[cur_tran]["common_pos_status"]["describe_desc1"].text = DocmData.GetEscLabel(38299, DocmData.GetEscLabel(43, m_report_detail.m_target_wild_level + "&" + m_report_detail.m_target_user_name));
			m_ui_container[cur_tran]["common_pos_status"]["common_pos"].text = DocmData.GetEscLabel(86, System.Convert.ToString(m_report_detail.m_target_server_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y));
		}
		else
		{
			m_ui_container[cur_tran]["report_invaild_status"].SetTab();
			m_ui_container[cur_tran]["report_invaild_status"]["describe_desc1"].text = DocmData.GetEscLabel(38299,  DocmData.GetEscLabel(38306 , m_report_detail.m_target_wild_level + "&" + m_report_detail.m_target_user_name));
			m_ui_container[cur_tran]["report_invaild_status"]["report_invaild_pos"].text = DocmData.GetEscLabel(86,System.Convert.ToString(m_report_detail.m_target_server_id + "&" + m_report_detail.m_target_coord.m_x + "&" + m_report_detail.m_target_coord.m_y));
			m_ui_container[cur_tran]["report_invaild_status"]["describe_desc2"].text = GetReportResultInfo(m_report_detail.m_result);
		}
	}
	
	private void SetTribeBattleTitle(UnityEngine.Transform cur_tran)
	{
	}
}
