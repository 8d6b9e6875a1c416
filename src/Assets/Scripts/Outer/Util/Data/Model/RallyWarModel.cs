/*
 * Builds rally war views from the action lists held by ActionModel. Attack rallies are the rallies
 * launched by members of the player's alliance; defend rallies merge city and world defences, plus
 * throne defences once the alliance's throne status is 2. Lookups search these lists, which are
 * rebuilt on every call, for a main action or a reinforcement slot. When nothing matches they
 * return an ActionDetail whose id is ActionDetail.INVALID_ACTION_ID instead of null, so callers
 * must compare ids. Detail and history data are parsed from the cached svr_rally_war_info and
 * svr_rally_history tables, and the Request methods only build MdNetParam objects for the caller
 * to send.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RallyWarModel
{
	public RallyWarModel ()
	{
	}
	//进攻集结战
	//RallyWarModel.GetRallyWarAttack()
	public static List<ActionDetail> GetRallyWarAttack()
	{
		// Lists for action types 24 and 40 (rally war and throne rally war, per the note in
		// CanSpeedRallyWar) are fetched with the same second argument and combined before
		// filtering.
		List<ActionDetail> war_list = ActionModel.GetActionDetailList(24, 2);
		List<ActionDetail> gz_war_list = ActionModel.GetActionDetailList(40, 2);
		war_list.AddRange (gz_war_list);

		int self_alliance = UserData.GetAllianceId ();
		//过滤掉不是本联盟的部队
		for(int i = war_list.Count - 1; i >= 0; i--)
		{
			// The loop walks from the end so that RemoveAt never shifts an item that has not been
			// visited yet. A forward loop would skip the element that follows each removal.
			if(war_list[i].m_source_alliance_id != self_alliance)
				war_list.RemoveAt(i);
		}

		// The list is sorted by descending action id, so ids 5, 9, 7 come out as 9, 7, 5.
		// GetRallyWarDefend uses the same order.
		war_list.Sort(delegate (ActionDetail x, ActionDetail y)
		              {
			return y.m_action_id.CompareTo(x.m_action_id);
		});
		
		return war_list;
	}
	//防守集结战  添加王座战，

	//RallyWarModel.GetRallyWarDefend()
	public static List<ActionDetail> GetRallyWarDefend()
	{
		//城市的守城集结。
		List<ActionDetail> war_list = ActionModel.GetActionDetailList(24, 3);
		// Unlike the attack list, the defend list is not filtered by alliance.
		List<ActionDetail> world_war_list = ActionModel.GetActionDetailList(24, 1);

		List<ActionDetail> def_list;
		if(AllianceModel.GetSelfAlliance().m_throne_status == 2)       //占领王座以后，添加王座的部队
		{
			def_list = ActionModel.GetActionDetailList(40, 3);
			war_list.AddRange(def_list);
		}
		bool is_add;
		// World rallies are appended only if their action id is not already present. For example,
		// if war_list holds {3, 8} and world_war_list holds {8, 11}, only 11 is added. Because
		// appended items join war_list, repeated ids inside world_war_list are also added only
		// once. The check is a nested scan, so its cost grows with the product of the two list
		// sizes.
		for(int i=0; i < world_war_list.Count; i++)
		{
			is_add = true;
			for (int j = 0; j < war_list.Count; j++)
			{
				ActionDetail action = world_war_list[i];
				if( action.m_action_id == war_list[j].m_action_id)
				{
					is_add = false;
					break;
				}
			}

			if(is_add)
			{
				war_list.Add(world_war_list[i]);
			}
		}

		int self_alliance = UserData.GetAllianceId ();
		// The merged list is sorted newest-id-first with the same comparer as the attack list.
		war_list.Sort(delegate (ActionDetail x, ActionDetail y)
		{
			return y.m_action_id.CompareTo(x.m_action_id);
		});
		
		return war_list;

	}

	//判断是否有发起中的集结战，用于是否允许发起下一个集结战
	public static bool HasSponsoredRallywar()
	{
		// The attack list already holds only own-alliance rallies, so the player's own rallies are
		// found by matching the source user id against the current user.
		List<ActionDetail> sponsored_rallywar = GetRallyWarAttack();
		for(int i=0; i < sponsored_rallywar.Count; i++)
		{
			if(sponsored_rallywar[i].m_source_user_id == UserData.GetUserId())
			{
				return true;
			}
		}
		return false;
	}

	
	//RallyWarModel.GetRallyStatus
	//从集结列表中判断集结战发起方0或者参与方1
	public static int GetRallyStatus(long main_action_id)
	{
		// The attack list is searched first, so an id present in both lists reports RALLY_ATTACK.
		// The method returns 0 when the id is in neither list.
		int rally_status = 0;
		//发起方
		List<ActionDetail> sopnsor_list = GetRallyWarAttack ();
		for(int i=0; i < sopnsor_list.Count; i++)
		{
			if(sopnsor_list[i].m_action_id == main_action_id)
			{
				return (int)Const.RallySide.RALLY_ATTACK;
			}
		}
		//参与方
		List<ActionDetail> joinner_list = GetRallyWarDefend ();
		for(int i=0; i < joinner_list.Count; i++)
		{
			if(joinner_list[i].m_action_id == main_action_id)
			{
				return (int)Const.RallySide.RALLY_DEFEND;
			}
		}
		return rally_status;
	}
	
	//RallyWarModel.GetRallyMainAction
	public static ActionDetail GetRallyMainAction(long main_action_id, int side = (int)Const.RallySide.RALLY_ATTACK)
	{
		// Any side other than RALLY_ATTACK falls through to the defend list.
		List<ActionDetail> war_list = new List<ActionDetail>();
		if(side == (int)Const.RallySide.RALLY_ATTACK)
		{
			war_list = RallyWarModel.GetRallyWarAttack();
		}
		else
		{
			war_list = RallyWarModel.GetRallyWarDefend();
		}
		// Returned when no main action has the id. Callers detect this case by comparing with
		// ActionDetail.INVALID_ACTION_ID.
		ActionDetail main_action = new ActionDetail();
		main_action.m_action_id = ActionDetail.INVALID_ACTION_ID;
		for (int j=0; j < war_list.Count; j++)
		{
			if(war_list[j].m_action_id == main_action_id)
			{
				return war_list[j];
			}
		}
		return main_action;
	}


	//RallyWarModel.GetRallyReinforceAction
	public static ActionDetail GetRallyReinforceAction(long reinforce_action_id)
	{
		// The reinforcement is looked up in the slot map of the rally detail. This lookup
		// re-parses the cached detail table and carries GetRallyWarDetail's side effects.
		ActionDetail reinforce_action = new ActionDetail();
		reinforce_action.m_action_id = ActionDetail.INVALID_ACTION_ID;
		// The argument passed is the reinforcement id, but GetRallyWarDetail does not use its
		// argument; it always reads the single cached svr_rally_war_info table.
		RallyWarDetail rally_detail = GetRallyWarDetail(reinforce_action_id);
		if(rally_detail.m_slot_action_hash.ContainsKey(reinforce_action_id))
			return rally_detail.m_slot_action_hash[reinforce_action_id];
		return reinforce_action;
	}


	//RallyWarModel.GetRallyMainActionForReinforce
	public static ActionDetail GetRallyMainActionForReinforce(long reinforce_action_id, int range_type = (int)Const.RallySide.RALLY_ATTACK)
	{
		// This method finds the rally whose slot list contains the given reinforcement and returns
		// it. The result stays the invalid placeholder if nothing matches or if range_type is not
		// one of the three cases.
		ActionDetail main_action = new ActionDetail();
		main_action.m_action_id = ActionDetail.INVALID_ACTION_ID;
		List<ActionDetail> war_list = new List<ActionDetail>();
		switch(range_type)
		{
		case (int)Const.RallySide.RALLY_ATTACK:
			war_list = RallyWarModel.GetRallyWarAttack();
			main_action = RallyWarModel.GetRallyReinforce(war_list, reinforce_action_id, (int)Const.RallySide.RALLY_ATTACK);
			break;
		case (int)Const.RallySide.RALLY_DEFEND:
			war_list = RallyWarModel.GetRallyWarDefend();
			main_action = RallyWarModel.GetRallyReinforce(war_list, reinforce_action_id, (int)Const.RallySide.RALLY_DEFEND);
			break;
		// The combined mode searches attacker slots of attack rallies first. It falls back to
		// defender slots of defend rallies only if the first search fails.
		case (int)Const.RallySide.RALLY_COMBAIND:
			war_list = RallyWarModel.GetRallyWarAttack();
			main_action = RallyWarModel.GetRallyReinforce(war_list, reinforce_action_id, (int)Const.RallySide.RALLY_ATTACK);
			if(main_action.m_action_id == ActionDetail.INVALID_ACTION_ID)
			{
				war_list = RallyWarModel.GetRallyWarDefend();
				main_action = RallyWarModel.GetRallyReinforce(war_list, reinforce_action_id, (int)Const.RallySide.RALLY_DEFEND);
			}
			break;
		}
		
		return main_action;
	}
	
	//RallyWarModel.GetRallyReinforce
	//根据部队的action id获取
	public static ActionDetail GetRallyReinforce(List<ActionDetail> action_list, long reinforce_action_id, int status = 0)
	{
		// This method scans each rally's slot list for the reinforcement id and returns the first
		// rally that contains it. Unlike HasAction, it does not match the rally's own main action
		// id.
		ActionDetail main_action = new ActionDetail();
		main_action.m_action_id = ActionDetail.INVALID_ACTION_ID;
		for(int i=0; i < action_list.Count; i++)
		{
			// Every action in the list must carry an ActionParamMarch parameter; otherwise the
			// cast throws InvalidCastException.
			ActionParamMarch rally_ation = (ActionParamMarch)action_list[i].m_param;
			// Any status other than RALLY_ATTACK searches the defender slots.
			if(status == (int)Const.RallySide.RALLY_ATTACK)
			{
				for(int j=0; j< rally_ation.m_attacker.m_slot_list.Count; j++)
				{
					RallyWarSlot slot = rally_ation.m_attacker.m_slot_list[j];
					if( slot.m_action_id == reinforce_action_id)
					{
						return action_list[i];
					}
				}
			}
			else
			{
				for(int j=0; j< rally_ation.m_defender.m_slot_list.Count; j++)
				{
					if(rally_ation.m_defender.m_slot_list[j].m_action_id == reinforce_action_id)
					{
						return action_list[i];
					}
				}
			}
		}
		return main_action;
	}
	
	//RallyWarModel.IsAttacker
	public static int IsAttackOrDefendReinforce(ActionDetail reinforce_action)
	{
		// The method returns -1 when the action belongs to no known rally. Attack rallies are
		// checked before defend rallies.
		int result = -1;
		List<ActionDetail> action_list = new List<ActionDetail>();
		//RallyWarModel.IsAttacker
		action_list = RallyWarModel.GetRallyWarAttack();
		for(int i=0; i < action_list.Count; i++)
		{
			// On the attack side, HasAction also matches the rally leader's main action, so a
			// leader's own march is reported as RALLY_ATTACK.
			if(HasAction(action_list[i], reinforce_action.m_action_id, (int)Const.RallySide.RALLY_ATTACK))
			{
				return (int)Const.RallySide.RALLY_ATTACK;
			}
		}
		
		//RallyWarModel.IsDefender
		action_list = RallyWarModel.GetRallyWarDefend();
		for(int i=0; i < action_list.Count; i++)
		{
			if(HasAction(action_list[i], reinforce_action.m_action_id, (int)Const.RallySide.RALLY_DEFEND))
			{
				return (int)Const.RallySide.RALLY_DEFEND;
			}
		}
		return result;
	}
	
	//is action in this rally action
	//RallyWarModel.HasAction
	public static bool HasAction(ActionDetail main_action, long action_id, int status)
	{
		// The cast requires the main action to carry an ActionParamMarch parameter.
		ActionParamMarch rally_ation = (ActionParamMarch)main_action.m_param;
		if(status == (int)Const.RallySide.RALLY_ATTACK)
		{
			// Only the attack side treats the main action itself as part of the rally; the defend
			// side matches slot actions only.
			if(main_action.m_action_id == action_id)
			{
				return true;
			}
			for(int j=0; j< rally_ation.m_attacker.m_slot_list.Count; j++)
			{
				RallyWarSlot slot = rally_ation.m_attacker.m_slot_list[j];
				if( slot.m_action_id == action_id)
				{
					return true;
				}
			}
		}
		else
		{
			for(int j=0; j< rally_ation.m_defender.m_slot_list.Count; j++)
			{
				if(rally_ation.m_defender.m_slot_list[j].m_action_id == action_id)
				{
					return true;
				}
			}
		}
		return false;
	}

	//RallyWarModel.CanSpeedRallyWar
	public static bool CanSpeedRallyWar(ActionDetail action)
	{
		bool can_speed = false;
		if(action.m_action_type == 24 || action.m_action_type == 40)   //集结战和王座集结战
		{
			if(action.m_action_id <= 0)
			{
				return can_speed;
			}
			//is leader send dispatch, result is rally main action,no more action
			ActionDetail main_action = GetRallyMainAction(action.m_action_id, (int)Const.RallySide.RALLY_ATTACK);
			if(main_action.m_action_id != ActionDetail.INVALID_ACTION_ID)
			{
			}
		}
		return can_speed;
	}
	
	//RallyWarModel.GetRallyReinforceLimit
	public static int GetRallyReinforceLimit(int side, long action_id)
	{
		// The method returns the remaining reinforcement capacity of the matching rally, or 0 if
		// no rally in the chosen list has that id.
		int reinforce_limit = 0;
		List<ActionDetail> war_list = new List<ActionDetail>();
		if(side == (int)Const.RallySide.RALLY_ATTACK)
		{
			war_list = GetRallyWarAttack();
		}
		else
		{
			war_list = GetRallyWarDefend();
		}
		
		for(int i=0; i < war_list.Count; i++)
		{
			ActionDetail main_action = war_list[i];
			if(main_action.m_action_id == action_id)
			{
				ActionParamMarch rally_action = (ActionParamMarch)main_action.m_param;
				if(side == (int)Const.RallySide.RALLY_ATTACK)
				{
					// Remaining capacity is the limit minus the troops already sent. For example,
					// a limit of 500000 with 320000 sent gives 180000. The result is not clamped
					// at zero.
					reinforce_limit = rally_action.m_attacker.m_reinforce_troop_limit - rally_action.m_attacker.m_reinforce_troop_num;
				}
				else
				{
					reinforce_limit = rally_action.m_defender.m_reinforce_troop_limit - rally_action.m_defender.m_reinforce_troop_num;
				}
				break;
			}
		}
		
		return reinforce_limit;
	}
	
	//RallyWarModel.GetRallyWarDetail
	//------------------------------------
	//集结战详情
	//------------------------------------
	public static RallyWarDetail GetRallyWarDetail(long action_id)
	{
		// The detail starts empty and is returned as is, with an error log, if the table has not
		// been loaded.
		RallyWarDetail detail = new RallyWarDetail(false);
		DataTable table = DataManager.GetTable("svr_rally_war_info");
		if (table == null)
		{
			Debuger.LogError("GetRallyWarDetail no data.");
			return detail;
		}
		JSONObject data_object = table.m_data;
		// The main action is pushed into ActionModel before the slot actions are parsed.
		detail.m_main_action = ActionModel.ParseActionDetail(data_object["main_action"]);

		ActionModel.UpdateActionDetail(detail.m_main_action);

		JSONObject data_json = null;
		if(data_object.HasField("reinforce_attacker"))
		{
			data_json = data_object["reinforce_attacker"];
		}

		// When both reinforcement fields are present, the defender list replaces the attacker
		// list, so only one side's slots are loaded.
		if(data_object.HasField("reinforce_defender"))
		{
			data_json = data_object["reinforce_defender"];
		}

		if(data_object.HasField("city_info"))
		{
			detail.m_defender_city = ParseParamRallyCityInfo(data_object["city_info"]);
		}
		
		if(data_json != null)
		{
			for (int i=0; i < data_json.list_count; i++)
			{
				JSONObject slot_json = data_json[i];
				ActionDetail action = ActionModel.ParseActionDetail(slot_json);
				//update self action
				if(action.m_source_user_id == UserData.GetUserId())
				{
					// Only the player's own slot actions are written back into ActionModel; other
					// players' slots are kept only in the slot map.
					Debuger.Log("Update self action: " + action.m_action_id);
					ActionModel.UpdateActionDetail(action);
				}
				// Dictionary.Add throws if two slots share an action id.
				detail.m_slot_action_hash.Add(action.m_action_id, action);
			}
			// The action list table is refreshed once, after all updates, so its listeners see the
			// new main and own slot actions together.
			DataManager.UpdateTable("svr_action_list");
		}
		else
		{
			// With no reinforcement data, the main action id is marked invalid. Callers then treat
			// the whole detail as missing, even though m_main_action was parsed and pushed to
			// ActionModel.
			detail.m_main_action.m_action_id = ActionDetail.INVALID_ACTION_ID;
		}
		return detail;
	}
	
	//RallyWarModel.GetRallyHistoryList
	public static List<RallyHistory> GetRallyHistoryList()
	{
		List<RallyHistory> rally_history_list = new List<RallyHistory>();
		
		DataTable table = DataManager.GetTable("svr_rally_history");
		if (table == null)
		{
			Debuger.LogError("GetRallyHistoryList no data.");
			return rally_history_list;
		}
		RallyHistory history;
		history = new RallyHistory();
		JSONObject data_object = table.m_data;
		for (int i=0; i < data_object.list_count; i++)
		{
			JSONObject jdata = data_object[i];
			// Each side is an array of the form [alliance id, alliance nick, user name, result,
			// wild type, kingdom id]. The last two entries are optional.
			history.m_source_aid = (int)jdata["attacker"][0].l;
			history.m_source_al_nick_name = jdata["attacker"][1].str;
			history.m_source_user_name = jdata["attacker"][2].str;
			// For example, an attacker array of length 5 has a wild type at index 4 but no kingdom
			// id. In that case m_source_kid falls back to the player's own kingdom.
			if(jdata["attacker"].list_count > 4)
			{
				history.m_source_wild_type = (int)jdata["attacker"][4].l;
			}
			else
			{
				history.m_source_wild_type = -1;
			}
			if(jdata["attacker"].list_count > 5)
			{
				history.m_source_kid = (int)jdata["attacker"][5].l;
			}
			else
			{
				history.m_source_kid = UserData.GetKindomId();
			}
			history.m_target_aid = (int)jdata["defender"][0].l;
			history.m_target_al_nick_name = jdata["defender"][1].str;
			history.m_target_user_name = jdata["defender"][2].str;
			if(jdata["defender"].list_count > 4)
			{
				history.m_target_wild_type = (int)jdata["defender"][4].l;
			}
			else
			{
				history.m_target_wild_type = -1;
			}
			
			history.m_reprot_id = jdata["report"].l;
			history.m_time = jdata["time"].l;
			
			// The result is taken from the side the player's alliance was on. Any alliance other
			// than the attacker is treated as the defending participant.
			if(history.m_source_aid == UserData.GetAllianceId())   //发起集结战
			{
				history.m_result = (int)jdata["attacker"][3].l;
			}	
			else   //参与集结战
			{
				history.m_result = (int)jdata["defender"][3].l;
			}

			if(jdata["defender"].list_count > 5)
			{
				history.m_target_kid = (int)jdata["defender"][5].l;
			}
			else
			{
				history.m_target_kid = UserData.GetKindomId();
			}
			rally_history_list.Add(history);
		}
		
		return rally_history_list;
	}

	//RallyWarModel.ParseParamRallyCityInfo
	public static ParamRallyCityInfo ParseParamRallyCityInfo(JSONObject city_info)
	{
		ParamRallyCityInfo rally_city_info = new ParamRallyCityInfo();
		// An invalid JSON value yields a default-constructed city info with no fields parsed.
		if(!JSONObject.IsValid(city_info))
			return rally_city_info;

		rally_city_info.m_alnick = city_info["alnick"].str;
		rally_city_info.m_has_dragon = DataUtil.ParseDragon(ref rally_city_info.m_dragon, city_info["dragon"]);
		rally_city_info.m_troop_list = DataUtil.ParseTroopList(city_info["troop"], 0);
		rally_city_info.m_troop_force = (int)city_info["troop_force"].l;
		rally_city_info.m_troop_num = (int)city_info["troop_num"].l;
		rally_city_info.m_name = city_info["uname"].str;
		rally_city_info.m_uid = (int)city_info["uid"].l;
		// A missing ksid means the city is in the player's own kingdom.
		if(JSONObject.IsValid(city_info["ksid"]))
		{
			rally_city_info.m_kid = (int)city_info["ksid"].l;
		}
		else
		{
			rally_city_info.m_kid = PlayerModel.GetSelfPlayerDetail().m_kindom_id;
		}

		// The knight entry is read as [index, level]. A level of 0 means the city has no knight,
		// and an empty KnightBrief is stored in that case.
		if (city_info["knight"][1].n1 == 0)
		{ 
			rally_city_info.m_has_knight =false;
		    rally_city_info.m_knight = new KnightBrief();
		}
		else
		{
		    int knight_index = city_info["knight"][0].n1;
		    int knight_level = city_info["knight"][1].n1;
			rally_city_info.m_has_knight = true;
		    rally_city_info.m_knight = KnightModel.GetKnightBrief(knight_index, knight_level);
		}

		return rally_city_info;
	}
	                                     

	//集结战申请 请求到的部队
	//RallyWarModel.GetCurWarNum
	public  static int GetCurWarNum()
	{
		// Each call rebuilds both lists. An action present in both the attack and defend lists is
		// counted twice.
		int join_num = GetRallyWarAttack().Count + GetRallyWarDefend().Count;
		return join_num;
	}

	//RallyWarModel.GetPrivateUnLockItem
	public static Item GetPrivateUnLockItem()
	{
		Item item = new Item();
		// Item 303 is fetched from ItemModel; the Item allocated on the previous line is
		// discarded.
		item = ItemModel.GetItemById(303); 
		return item;
	}
	//RallyWarModel.GetPublicUnLockItem
	public static Item GetPublicUnLockItem()
	{
		Item item = new Item();
		item = ItemModel.GetItemById(304);
		return item;
	}
	//RallyWarModel.HasPrivateSlot
	public static bool HasPrivateSlot(long main_action_id, int side)
	{
		//有自己的私人位置；
		DataTable table = DataManager.GetTable("svr_rally_war_info");
		if (table == null)
		{
			Debuger.LogError("GetRallyWarDetail no data.");
			return false;
		}
		// The main action is re-parsed from the cached table on every call instead of being taken
		// from ActionModel.
		JSONObject data_object = table.m_data;
		ActionDetail main_action = ActionModel.ParseActionDetail(data_object["main_action"]);
		List<RallyWarSlot> slot_list = new List<RallyWarSlot>();
		// On the attack side the rally leader always owns a slot; on the defend side the target
		// user does. Otherwise the player needs a slot whose uid matches the current user.
		if(side == (int)Const.RallySide.RALLY_ATTACK)
		{
			if(main_action.m_source_user_id == UserData.GetUserId())
			{
				return true;
			}
			ActionParamMarch rally_ation = (ActionParamMarch)main_action.m_param;
			slot_list = rally_ation.m_attacker.m_slot_list;
		}
		else
		{
			if(main_action.m_target_user_id == UserData.GetUserId())
			{
				return true;
			}
			ActionParamMarch param = (ActionParamMarch)main_action.m_param;
			slot_list = param.m_defender.m_slot_list;
		}
		for(int i=0; i < slot_list.Count; i++)
		{
			RallyWarSlot slot = slot_list[i];
			if(slot.m_uid == UserData.GetUserId())
			{
				return true;
			}
		}
		return false;
	}

	//集结战详情
	//RallyWarModel.RequestRallyDetail
	public static MdNetParam RequestRallyDetail(long rally_war_id, int side)
	{
		// The request carries the rally id and side as key0 and key1. Its AjaxType lets the
		// response be handled as rally detail data.
		MdNetParam mnp = new MdNetParam(Const.s_server_url, "rally_war_info", (int)Const.AjaxType.SVR_RALLY_WAR_INFO, false, false, false, false, false);
		mnp.AddParam("key0", rally_war_id);
		mnp.AddParam("key1", side);                                  //0发起方；1跟随方
		
		return mnp;
	}
	//RallyWarModel.RequestRallyDismiss
	public static MdNetParam RequestRallyDismiss(long main_action_id, int item_id = -1, int price = 0)
	{
		// Request type 0 is used. The defaults of -1 for item_id and 0 for price are sent as is.
		MdNetParam mnp = new MdNetParam(Const.s_server_url, "rally_dismiss", 0, false, false, false, false, false);
		mnp.AddParam("key0", main_action_id);
		mnp.AddParam("key1", item_id);
		mnp.AddParam("key2", price);
		return mnp;
	}
	//RallyWarModel.RequestRallyRecall
	public static MdNetParam RequestRallyRecall(long reinforce_aciont_id, long main_action_id, int item_id = -1, int price = 0)
	{
		MdNetParam mnp = new MdNetParam(Const.s_server_url, "rally_recall", 0, false, false, false, false, false);
		
		mnp.AddParam("key0", reinforce_aciont_id);
		mnp.AddParam("key1", main_action_id);
		mnp.AddParam("key2", item_id);
		mnp.AddParam("key3", price);
		return mnp;
	}
	//RallyWarModel.RequestRallyBuySlot
	public static MdNetParam RequestRallyBuySlot(long main_action_id, int cost_type, long item_id, int gem_num, int is_private, int side)
	{
		// The parameters are sent positionally as key0 to key5 in the order of the method's
		// arguments.
		MdNetParam mnp = new MdNetParam(Const.s_server_url, "rally_buy_slot", 0, false, false, false, false, false);
		mnp.AddParam("key0", main_action_id);
		mnp.AddParam("key1", cost_type);
		mnp.AddParam("key2", item_id);
		mnp.AddParam("key3", gem_num);
		mnp.AddParam("key4", is_private);
		mnp.AddParam("key5", side);                              //0攻击方；1防守方
		return mnp;
	}
	//RallyWarModel.RequestRallyHistory
	public static MdNetParam RequestRallyHistory()
	{
		// No keys are added; the request is identified only by its action name and AjaxType.
		MdNetParam mnp = new MdNetParam(Const.s_server_url, "rally_history", (int)Const.AjaxType.SVR_RALLY_HISTORY, false, false, false, false, false);
		return mnp;
	}
}
