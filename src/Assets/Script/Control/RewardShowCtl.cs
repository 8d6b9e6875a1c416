/*
 * Drives the reward popup. action_open reads the RewardShowBrief passed under "reward_brief" and
 * looks up the equipment or material it names. It then adds that object plus "get_type" and
 * "action_type" to the parameters and renders the view, which picks its page from "action_type".
 * The looked-up equipment stays in m_svr_equip so the check-equipment button can pass it to
 * ForgePack later. Every button handler closes the window by broadcasting action_close to the
 * current plugin, and a successful shop item-open reply can reopen this window with a brief built
 * from a reward table row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RewardShowCtl : WindowBaseCtl 
{	

	public enum SHOW_ACTION_TYPE
	{
		SHOW_REWARD = 0,
		SHOW_MATTER = 1,
		SHOW_EQUIP = 2
	}

	SvrEquipment m_svr_equip = new SvrEquipment();

	public static void Init()
	{
		MsgManager.AddListener(Const.ASY_REQ_PREFIX + MsgHelper.Action("Shop", "action_item_open_success_callback"), MsgHelper.Action("RewardShow", "action_item_open_success_callback"), true);
	}

	public override IEnumerator action_open(Hashtable hash_param)
	{
		// close_sound is added before the base open runs, so the base open receives it.
		hash_param.Add("close_sound", 1);
		yield return StartCoroutine(base.action_open(hash_param));
		MusicManager.Play(Enum_Music.equipment_smelt_end.ToString(), false, 1.0f, false);
		RewardShowBrief reward_brief = (RewardShowBrief) hash_param["reward_brief"];
		REWARD_SHOW_TYPE action_type = (REWARD_SHOW_TYPE)reward_brief.m_show_type;

		int get_type = reward_brief.m_get_type;

		switch(action_type)
		{

			case REWARD_SHOW_TYPE.ONE_EQUIP:
			{
				//显示装备的页面
				m_svr_equip = EquipmentModel.GetSvrEquipment(reward_brief.m_reward_list[0].m_id);
				AddParam(hash_param, "svr_equip", m_svr_equip);
			}
			break;
			
			case REWARD_SHOW_TYPE.ONE_MATERIAL:
			{
				//显示材料的页面
				Matter mat_brief = RewardShowModel.GetMatterByRewardShowBrief(reward_brief);
				// An id of -1 means no matter was resolved, so the coroutine stops before
				// RenderView and nothing is shown.
				if(mat_brief.m_id == -1)
				{
					Debug.LogError("the reward_brief param error");
					yield break;
				}

				AddParam(hash_param, "mat_brief", mat_brief);
			}
			break;

			case REWARD_SHOW_TYPE.OPEN_CHEST:
			{
				//显示打开宝箱的页面
				m_svr_equip = new SvrEquipment();
				// The chest reward's item id and level are first turned into a server equipment
				// id, and that id is used for the lookup.
				long svr_equip_id = EquipmentModel.GetSvrEquipId((int)reward_brief.m_reward_list[0].m_id, reward_brief.m_reward_list[0].m_level);
				m_svr_equip = EquipmentModel.GetSvrEquipment(svr_equip_id);
				AddParam(hash_param, "svr_equip", m_svr_equip);
			}
			break;

			default:
			{
				// Any other show type ends here without rendering, so the window shows nothing.
				yield break;
			}
		}
		
		AddParam(hash_param, "get_type", get_type);
		// Stored as an int; view_open casts it back to REWARD_SHOW_TYPE.
		AddParam(hash_param, "action_type", (int)action_type);
		RenderView(hash_param);
	}
	

	public override IEnumerator action_close(Hashtable map)
	{
		RenderView(map);

		yield break;
	}

	IEnumerator action_matter_page_close_btn(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), map);
		yield break;
	}

	IEnumerator action_matter_page_black_bg(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), map);
		yield break;
	}

	IEnumerator action_item_open_success_callback(Hashtable map)
	{
		int status = (int)map["call_back_status"];
		switch(status)
		{
			// Status 2 reopens this window from a table row and returns without closing it; any
			// other status falls through to the close broadcast at the end.
			case 2:
			{
				DataTable map_data = DataManager.GetTable("svr_reward_window_new");
				for(int i = 0,imax=map_data.m_data.list_count; i < imax; ++i)
				{
					JSONObject rs = map_data.m_data[i];
					// A row qualifies only if its get_type is WINDOW and its type is 15; the break
					// after the broadcast stops at the first such row.
					if(rs["get_type"].n1 == (int)REWARD_GET_TYPE.WINDOW &&
					   rs["type"].n1 == 15)
					{
						//显示装备的页面
						Hashtable hash_param = new Hashtable();
						RewardShowBrief rsb = RewardShowModel.ParseRewardShowBrief(rs);
						hash_param.Add("reward_brief", rsb);
						MsgManager.Broadcast(MsgHelper.Action("RewardShow", "action_open"), hash_param);
		
		                break;
					}
				}

				yield break;
			}	
		}

		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), map);
	}

	IEnumerator action_reward_page_close_btn(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), map);
		yield break;
	}

	IEnumerator action_reward_ok_btn(Hashtable map)
	{
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), map);
		yield break;
	}

	IEnumerator action_check_equip_btn(Hashtable map)
	{
		Hashtable param = new Hashtable();
		param.Add("status", (int)EquipForgePack.FROM_CONSOLE);
		// m_svr_equip holds whatever the last action_open stored, which was not reset for the
		// material page.
		param.Add("svr_equip", m_svr_equip);
		
		MsgManager.Broadcast(MsgHelper.Action("ForgePack", "action_open"), param);
		MsgManager.Broadcast(MsgHelper.Action(m_cur_plugin, "action_close"), map);
		yield break;
	}

}
