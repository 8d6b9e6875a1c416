/*
 * Tracks the player's gem mine by reading the user's gem mine JSON record and comparing its
 * end_time with TimerManager.GameTime. It combines the record with the mine table and name table
 * for the current building level to build one detail per mine slot. It also builds the start,
 * interrupt and collect requests and opens the related prompts. Details are rebuilt from scratch
 * on every call, so nothing is cached between calls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GemMineModel
{
	public GemMineModel ()
	{
	}

	//判断正在挖掘的状态，0是没开始挖，1是正在挖，2是挖完
	public static int GetDiggingStatus()
	{
		// An end time of 0, including when no valid record exists, means digging has not started.
		// An end time equal to now already counts as finished: end 1000 at game time 1000 gives 2.
		long endTime = GetEndTime ();
		if (endTime == 0) {
			return 0;
		} else if (endTime > TimerManager.GameTime ()) {
			return 1;
		} else {
			return 2;
		}
	}

	// 获取离结束最近且未结束的时间
	public static long GetNearestEndTime()
	{
		long endTime = GetEndTime ();
		int diggingState = GetDiggingStatus ();
		// long.MaxValue marks that no dig is running, so it never wins a smallest-value
		// comparison.
		if (diggingState == 1 && endTime > TimerManager.GameTime ())
			return endTime;
		else
			return long.MaxValue;
	}

	//获取结束的时间
	public static long GetEndTime()
	{
		JSONObject gemMine = UserData.GetGemMine();
		long endTime = 0;
		if (JSONObject.IsValid(gemMine)) 
		{
			endTime = gemMine["end_time"].l;
		}
		
		return endTime;
	}

	public static List<GemMineDetail> GetGemMineDetailList()
	{
		List<GemMineDetail> listDetail = new List<GemMineDetail>();
		// Both tables are keyed by the highest level of building 64. Each entry's position becomes
		// its detail's id and selects its name, so name_list needs at least as many entries as
		// list. Either lookup failing logs an error and leaves the result empty.
		int n_level = BuildingModel.GetMaxLevel (64);
		GameBaseData.GemMine gemMineData = new GameBaseData.GemMine();
        DocmBaseData.GemFactory gemFactoryName =new DocmBaseData.GemFactory();
		if (GameData.TryGetGemMineById (n_level, ref gemMineData)) 
		{
            if (DocmData.TryGetGemFactoryDictById(n_level, ref gemFactoryName)) 
			{
				for (int index=0; index<gemMineData.list.Count; index++) {
                    listDetail.Add(ParseGemMineDetal(gemMineData.list[index], gemFactoryName.name_list[index], index));
				}
			}
			else 
			{
				Debug.LogError("Can't get level "+n_level+" Gem Mine's name");
			}
		}else 
		{
			Debug.LogError("Can't get level "+n_level+" Gem Mine's data");
		}

		return listDetail;
		
	}

	public static GemMineDetail GetGemMineDetailById(int id)
	{
		GemMineDetail detailData = new GemMineDetail();
		// The whole list is rebuilt and scanned on each call. Because m_id equals position, id 2
		// matches the third entry. An unknown id returns a new default detail, never null.
		List<GemMineDetail> listDetail = GetGemMineDetailList ();
		for (int i = 0; i < listDetail.Count; i++) {
			if( listDetail [i].m_id == id)
			{
				detailData = listDetail [i];
				return detailData;
			}
		}
		return detailData;
	}
	public static int GetDiggingId()
	{
		JSONObject gemMine = UserData.GetGemMine();
		// -1 stands for no valid gem mine record.
		int id = -1;
		if (JSONObject.IsValid(gemMine)) 
		{
			id = gemMine["id"].n1;
		}
		return id;
	}

	public static GemMineDetail ParseGemMineDetal(GameBaseData.GemMineBrief data, string name, int id)
	{
		GemMineDetail detailData = new GemMineDetail ();
		detailData.m_id = id;
		detailData.m_rate = data.r;
		detailData.m_min_workers = data.g1;
		detailData.m_max_workers = data.g2;
		detailData.m_icon_name = DataUtil.GetIconName (ICON_TYPE.GEM_FACTORY_FRONT, detailData.m_id);
		detailData.m_name = name;
		detailData.m_total_time = data.t;
		// Integer division drops the remainder: t of 100000 seconds gives 1 day.
		detailData.m_day = SecondToDay(detailData.m_total_time);

		JSONObject gemMine = UserData.GetGemMine();
		// Only the slot whose position equals the saved id receives live digging state. Every
		// other slot gets zero times, zero workers, level 0 and status 0.
		if(id == gemMine["id"].n1)
		{
			detailData.m_start_time = gemMine["start_time"].l;
			detailData.m_end_time = gemMine["end_time"].l;
            detailData.m_digging_wokers = gemMine["worker_num"].n1;
			detailData.m_level = gemMine["lv"].n1;
			detailData.m_status = GetDiggingStatus();
		}else
		{
			detailData.m_start_time = 0;
			detailData.m_end_time = 0;
			detailData.m_digging_wokers = 0;
			detailData.m_level = 0;
			detailData.m_status = 0;
		}

		return detailData;
	}

	public static int SecondToDay(long second)
	{
		return (int)(second/86400);
	}

	/// <summary>
	/// For example, 3.14159 with 2 places gives "3.14"; F formatting rounds rather than truncates.
	/// </summary>
	public static string SetDecimal(float my_decimal,int decimal_places)
	{
		//"F2"
		return my_decimal.ToString ("F"+decimal_places);
	}

	//发送开始挖矿消息
	public static MdNetParam RequestGemMineStartDig(int worker_num, int total_time, int id, int level)
	{
		// Only builds the request; sending it is up to the caller. The values go out as key0 to
		// key3 in the order worker count, total time, slot id, level.
		MdNetParam param = new MdNetParam(Const.s_server_url, "start_mining", 0, false, false, false, false, false);
		param.AddParam("key0", worker_num);
		param.AddParam("key1", total_time);
		param.AddParam("key2", id);
		param.AddParam("key3", level);		
		return param;
	}

	//发送结束挖矿消息
	public static MdNetParam RequestGemMineEndDig()
	{
		MdNetParam param = new MdNetParam(Const.s_server_url, "interrupt_mining", 0, false, false, false, false, false);		
		return param;
	}

	//发送领取矿结果消息
	public static MdNetParam RequestGemMineCollect (long reward_num)
	{

		MdNetParam param = new MdNetParam(Const.s_server_url, "collect_mining_result", 0, false, false, false, false, false);		
		param.AddParam("reward_num", reward_num);		
		return param;
	}

	/// <summary>
	/// Two-button prompt with the callback name attached only to the left button. An empty title
	/// falls back to label 124, and a null parameter table becomes an empty one so the prompt
	/// always receives a table.
	/// </summary>
	public static void GemMineRemind(string call_back, string content, Hashtable call_back_param=null, string title="", string left_lb="", string right_lb="")
	{
		if(title == string.Empty)
		{
			title = DocmData.GetLabel(124);
		}

		if(null == call_back_param)
		{
			call_back_param = new Hashtable();
		}

		Hashtable ht = new Hashtable();
		ht.Add("left_callback", call_back);
		ht.Add("call_back_param", call_back_param);
		ht.Add("title", title);
		ht.Add("content", content);
		ht.Add("button_num", 2);
		ht.Add("left_btn_lb", left_lb);
		ht.Add("right_btn_lb", right_lb);
		MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"), ht);
	}

	/// <summary>
	/// One-button prompt with a centre label and no callback, titled with the same label 124.
	/// </summary>
	public static void DiggingRemind()
	{
		string title = DocmData.GetLabel(124);
		string middle_btn=DocmData.GetLabel(67023);
		string content = DocmData.GetErrorDesc(10254);

		Hashtable ht = new Hashtable();
		ht.Add("title", title);
		ht.Add("content", content);
		ht.Add("button_num", 1);		
		ht.Add("center_btn_lb", middle_btn);
		MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_open"), ht);	

	}
}
