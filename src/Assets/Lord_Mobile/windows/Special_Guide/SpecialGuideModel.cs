/*
 * Starts special guides from a config table in OpData keyed by guide id as a string. Entry b holds
 * the guide type, target id, count and level; the optional entry g holds a template guide id, a
 * force flag and label ids. StartSpecialGuide forces a guide unless the player already finished
 * it, while CheckSpGuide and PopTaskRewardTips use the current guide id from UserData and wait for
 * CanStartGuide. Every path ends in a QuestGuide open broadcast, and Init attaches
 * SpGuideTipsHelper to drive the polling.
 */
using UnityEngine;
using System;
using System.Collections;

public class SpGuideConfigBrief
{
	public int m_id;
	public int m_guide_id;
	public int m_target_id;
	public int m_target_num;
	public int m_target_level;
	/// <summary>
	/// Set to -1 when the config has no g entry.
	/// </summary>
	public int m_temp_guide_id;
	public bool m_force;
	public System.Collections.Generic.List<string> m_label_list;
}

public class SpecialGuideModel {

	public static void Init()
	{
		GameObject manager_obj = Manager.GetManagerObj();
		manager_obj.AddComponent<SpGuideTipsHelper>();
	}

	/// <summary>
	/// Returns early if guide_id is in the player's finish_guide_list; ids absent from the config
	/// are skipped silently.
	/// </summary>
	public static void StartSpecialGuide(int guide_id)
	{
		JSONObject playerData = UserData.GetPlayerJson ();
		JSONObject finish_list = playerData ["finish_guide_list"];
		if(finish_list != null)
		{
			for(int i=0; i<finish_list.list_count; ++i)
			{
				if(finish_list[i].n1 == guide_id)
				{
					return;
				}
			}
		}

		JSONObject sp_guide_config = OpData.GetSpGuideConfig();
		if(JSONObject.IsValid(sp_guide_config) && sp_guide_config.HasField(guide_id.ToString()))
		{
			JSONObject sp_guide_json = sp_guide_config[guide_id.ToString()];
			SpGuideConfigBrief brief = ParseSpGuideConfig(guide_id, sp_guide_json);
			StartGuide(brief, true);
		}
	}

	public static void CheckSpGuide(Hashtable hash)
	{
		int cur_guide_id = UserData.GetSpGuideId();
		if(cur_guide_id <= 0)
			return;

		JSONObject sp_guide_config = OpData.GetSpGuideConfig();
		if(JSONObject.IsValid(sp_guide_config) && sp_guide_config.HasField(cur_guide_id.ToString()))
		{
			JSONObject sp_guide_json = sp_guide_config[cur_guide_id.ToString()];
			SpGuideConfigBrief brief = ParseSpGuideConfig(cur_guide_id, sp_guide_json);

			StartGuide(brief);
		}
		else
		{
			Debug.LogError("sp_guide_config json or guide id is invalid, guide_id =" + cur_guide_id);
		}
	}

	/// <summary>
	/// The force argument skips the CanStartGuide check, whereas m_force is only handed to the
	/// window under the force key.
	/// </summary>
	private static void StartGuide(SpGuideConfigBrief brief, bool force = false)
	{
		if(!CanStartGuide() && !force)
			return;

		Hashtable data = new Hashtable ();
		data.Add ("quest_guide_type", (int)brief.m_guide_id);
		data.Add ("id", (int)brief.m_target_id);
		data.Add ("target_num", (int)brief.m_target_num);
		data.Add ("target_level", (int)brief.m_target_level);
		data.Add ("template_guide_id", (int)brief.m_temp_guide_id);
		data.Add ("force", (bool)brief.m_force);
		data.Add ("label_list", brief.m_label_list);
		data.Add ("sp_guide_id", (int)brief.m_id);
		
		
		MsgManager.Broadcast (MsgHelper.Action ("QuestGuide", "action_open"), data);
	}

	/// <summary>
	/// True only when the window may pop, no tips or popup windows are queued or showing, and only
	/// the main scene is open.
	/// </summary>
	public static bool CanStartGuide()
	{
		return MdUtil.CanPopSpGuideWindow() && !TipModel.HasTips() && !PopTipsCtl.PopTipsShowing && MdUtil.IsOnlyMainSceneOpen() && !PopWindowModel.HasPopWindow() && !PopWindowModel.IsShowingWindow();
	}

	private static SpGuideConfigBrief ParseSpGuideConfig(int id, JSONObject config_json)
	{
		SpGuideConfigBrief brief = new SpGuideConfigBrief();
		brief.m_id = id;

		JSONObject main_info = config_json["b"];
		brief.m_guide_id = (int)main_info[0].l;
		brief.m_target_id = (int)main_info[1].l;
		brief.m_target_num = (int)main_info[2].l;
		brief.m_target_level = (int)main_info[3].l;
		brief.m_temp_guide_id = -1;
		brief.m_force = false;
		brief.m_label_list = new System.Collections.Generic.List<string>();

		// With no valid g entry the defaults set above remain; each label id missing from the
		// guide dictionary becomes a placeholder text naming that id.
		JSONObject addition_info = config_json["g"];
		System.Collections.Generic.Dictionary<int, string> guide_dict = DocmData.GetguideDict();
		if(JSONObject.IsValid(addition_info) && addition_info.list_count > 0)
		{
			brief.m_temp_guide_id = (int)addition_info[0].l;
			brief.m_force = (int)addition_info[1].l == 1;
			
			for(int i=0; i<addition_info[2].list_count; ++i)
			{
				int label_id = (int)addition_info[2][i].l;
				string label_name = "label_id is not exist, label_id="  + label_id;
				if (guide_dict.ContainsKey(label_id))
				{
					label_name = guide_dict[label_id];		
				}
				
				brief.m_label_list.Add(label_name);
			}
		}

		return brief;
	}

	/// <summary>
	/// Builds a person_guide request carrying the guide id as key0.
	/// </summary>
	public static MdNetParam RequestFinishSpGuide(int guide_id)
	{
		MdNetParam md_param = new MdNetParam(Const.s_server_url, "person_guide", 0, false, false, false, false, false);
		md_param.AddParam("key0", guide_id);

		return md_param;
	}


	//*************************************************************************************
	// every start game pop the task tips
	public static bool HasTaskTips()
	{
		// True only when the current guide id is positive and the config holds an entry for it.
		int sp_guide_id = UserData.GetSpGuideId();
		bool is_num = false;
		JSONObject sp_guide_config = OpData.GetSpGuideConfig();
		if(JSONObject.IsValid(sp_guide_config) && sp_guide_config.HasField(sp_guide_id.ToString()))
		{
			is_num = true;//有任务
		}

		if(sp_guide_id <= 0 || is_num == false)
			return false;

		return true;
	}

	/// <summary>
	/// Same lookup as CheckSpGuide; StartGuide is called unforced, so it still waits for
	/// CanStartGuide.
	/// </summary>
	public static void PopTaskRewardTips()
	{
		int sp_guide_id = UserData.GetSpGuideId();
		if(sp_guide_id <= 0)
			return;

		JSONObject sp_guide_config = OpData.GetSpGuideConfig();
		if(JSONObject.IsValid(sp_guide_config) && sp_guide_config.HasField(sp_guide_id.ToString()))
		{
			JSONObject sp_guide_json = sp_guide_config[sp_guide_id.ToString()];
			SpGuideConfigBrief brief = ParseSpGuideConfig(sp_guide_id, sp_guide_json);
			
			StartGuide(brief);
		}
		else
		{
			Debug.LogError("sp_guide_config json or guide id is invalid, guide_id =" + sp_guide_id);
		}
	}
}
