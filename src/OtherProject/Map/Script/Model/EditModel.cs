/*
 * Holds the static state of a city edit session: the edit mode and status flags, the list of
 * picked-up map positions, a per-decoration count of pieces placed during the session, and a
 * working list of space records. GetOneSpaceInfo reads that working list first and falls back to
 * CityModel. Every lookup below, including GetPickedUpList and GetBuildingBasicByPos, therefore
 * sees session changes before saved city data. GetPickedUpList merges picked-up buildings with
 * unplaced decorations from user data and subtracts what AddDecorationUseById has counted. That
 * counter keeps reducing later lists until CleanDecorationDic clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EditModel {
	
	public EditModel ()
	{
		
	}



	/**
  	 * 当前是否处于编辑状态
  	 */
	private static int m_edit_status = (int)EDIT_STATUS.EDIT_BUILD_NONE;

	/**
	 * 当前编辑模式
	 * 0与内政官对话
	 * 1编辑建设建筑
	 * 2编辑建设装饰物
	 */	
	private static int m_edit_mode = (int)EditType.CHAT_2_FAIRY;

	//是否可开启编辑状态模式……
	private static bool m_is_edit = false;

	//是否有建筑位置信息有本地与服务器交互时的变动
	private static bool m_has_local_change = false;

	//拾取列表
	private static List<int> m_picked_up_list = new List<int>();

	//已经修建的小装饰
	private static int m_decoration_builded = 0;
	/// <summary>
	/// Keyed by decoration id as a string, so it matches the config keys built in GetPickedUpList;
	/// the value is how many of that decoration were placed in this session.
	/// </summary>
	private static Dictionary<string,int> m_decoration_has_use_dic = new Dictionary<string, int>();

	/// <summary>
	/// Working space list for the session; GetOneSpaceInfo searches it before falling back to
	/// CityModel.
	/// </summary>
	private static List<SpaceInfo> m_edit_space_info_list = new List<SpaceInfo>();
	//初始化
	public static void Init()
	{
		// Resets only the mode, the two flags and the picked list; m_edit_status, the decoration
		// counts and the space list keep their values.
		m_edit_mode = (int)EditType.CHAT_2_FAIRY;
		m_is_edit = false;
		m_has_local_change = false;
		m_picked_up_list = new List<int>();	
	}
	/// <summary>
	/// 是否有本地空间表的变动
	/// </summary>
	/// <value><c>true</c> if has local change; otherwise, <c>false</c>.</value>
	public static bool hasLocalChange {
		get { return m_has_local_change; }
		set { m_has_local_change = value; }
	}

	/// <summary>
	/// 是否开启编辑状态
	/// </summary>
	/// <value><c>true</c> if is edit; otherwise, <c>false</c>.</value>
	public static bool isEdit {
		get { return m_is_edit; }
		set { m_is_edit = value; }
	}
	/// <summary>
	/// 设置编辑模式
	/// </summary>
	/// <param name="mode">编辑模式</param>
	public static void SetEditMode(int mode)
	{
		m_edit_mode = mode;
	}

	/// <summary>
	/// 获取当前编辑模式
	/// </summary>
	public static int GetEditMode()
	{
		return m_edit_mode;
	}
	/// <summary>
	/// 设置编辑状态
	/// </summary>
	/// <param name="status">Status.</param>
	public static void SetEditStatus(int status)
	{
		m_edit_status = status;
	}

	/// <summary>
	/// 获取编辑状态
	/// </summary>
	/// <returns>The edit status.</returns>
	public static int GetEditStatus()
	{
		return m_edit_status;
	}

	/// <summary>
	/// 清空拾取的列表
	/// </summary>
	public static void ClearPickUpList()
	{
		m_picked_up_list.Clear ();
	}

	/// <summary>
	/// 拾取某个位置
	/// </summary>
	/// <param name="pos_id">Current cell position</param>
	public static void AddPickUpPos(int pos_id)
	{
		m_picked_up_list.Add (pos_id);
	}

	/// <summary>
	/// 从拾取列表中去掉某个位置
	/// </summary>
	/// <param name="pos_id">当前卡片的位置</param>
	public static void RemovePickUpPos(int pos_id)
	{
		// Remove deletes only the first occurrence, so a position added twice by AddPickUpPos
		// needs two removals.
		if (m_picked_up_list.Contains (pos_id))
		{
			m_picked_up_list.Remove (pos_id);
		}
	}

	public static void SetBeginEdit()
	{
		// Stores the list CityModel returns; AddSpaceList and SetEndEdit then act on that same
		// list reference.
		m_edit_space_info_list = CityModel.GetSpaceInfo ();
	}
	public static void AddSpaceList(SpaceInfo info)
	{
		m_edit_space_info_list.Add (info);
	}

	public static void SetEndEdit()
	{
		m_edit_space_info_list.Clear ();
	}
	public static SpaceInfo GetOneSpaceInfo(int building_pos)
	{
		// Linear search where the first record with a matching id wins, so a record appended later
		// by AddSpaceList does not override an earlier one with the same id.
		for(int i = 0, count = m_edit_space_info_list.Count; i < count; i++)
		{
			var info = m_edit_space_info_list [i];
			if (info.m_id == building_pos) {
				return info;
			}
		}
	
		// Positions that are not in the working list are read from the saved city data.
		return CityModel.GetOneSpaceInfo (building_pos);
	}

	/// <summary>
	/// 当前状态，点击确定时，文件小装饰物已放置数量
	/// 目前城镇空间表不记录小装饰物，所以编辑模式下记录已放置的小装饰物
	/// </summary>
	/// <param name="id">Identifier.</param>
	public static void AddDecorationUseById(int id)
	{
		int has_use_num = 0;
		// Removing and re-adding the key increments the stored count; for example, two calls with
		// id 5 leave key "5" at 2.
		if(m_decoration_has_use_dic.ContainsKey(id.ToString()))
		{
			has_use_num = m_decoration_has_use_dic [id.ToString()];
			m_decoration_has_use_dic.Remove (id.ToString());
		}
	
		has_use_num++;
		m_decoration_has_use_dic.Add (id.ToString(), has_use_num);
	}

	public static void CleanDecorationDic()
	{
		m_decoration_has_use_dic.Clear ();
	}
	/// <summary>
	/// 获取某个位置的建筑基础信息
	/// </summary>
	/// <returns>The building basic by position.</returns>
	/// <param name="pos_id">Position identifier.</param>
	public static BuildingBasic GetBuildingBasicByPos(int pos_id)
	{
		// Goes through GetOneSpaceInfo, so the building id and level reflect in-session edits.
		SpaceInfo info = GetOneSpaceInfo (pos_id);
		return BuildingModel.GetBuildingBasic (info.m_building_id, info.m_building_level);
	}


	/// <summary>
	/// 获取拾取建筑分类列表
	/// </summary>
	/// <returns>The picked up list.</returns>
	public static List<EditBuildingBasic> GetPickedUpList(int build_type)
	{
		List<EditBuildingBasic> result = new List<EditBuildingBasic> ();
		
		// Records which buildings already have an entry, so that one entry collects all the picked
		// positions of a building.
		HashSet<int> set = new HashSet<int> ();
		
		for (int j = 0; j < m_picked_up_list.Count; j++) {
			
			SpaceInfo info = GetOneSpaceInfo (m_picked_up_list [j]);
			
			//取每个建筑的第一个位置做展示列表
			if (set.Contains(info.m_building_id) || GetEditBuildType(info) != build_type) {
				// Skips positions whose building already has an entry or whose edit type differs
				// from the requested build_type.
				continue;
			}
			
			EditBuildingBasic e;
			e = new EditBuildingBasic ();
			e.m_pos_list = new List<int> ();
			e.m_building_basic = BuildingModel.GetBuildingBasic (info.m_building_id, info.m_building_level);
			
			// Later picked positions with the same building id are appended below without checking
			// their edit type again.
			e.m_pos_list.Add (info.m_id);
			
			//后面若有同id建筑，加入到位置列表
			for(int m = j + 1; m < m_picked_up_list.Count; m++){
				SpaceInfo cur_info = GetOneSpaceInfo(m_picked_up_list[m]);
				if(info.m_building_id == cur_info.m_building_id){
					e.m_pos_list.Add(cur_info.m_id);
				}
			}
			
			set.Add (e.m_building_basic.m_id);
			result.Add(e);
			
		}
		
		// Decorations are merged in for every type except plain buildings, and each unplaced piece
		// appears as a -1 position.
		if (build_type != (int)BUILD_TYPE.BUILD_BUILD) {

			//加入剩余装饰物
			List<string> keys = new List<string>();
			JSONObject decoration_json = UserData.GetDecorationJson();

			Dictionary<int, GameBaseData.DecorationConfig> dic = GameData.GetDecorationConfigDict();
			
			if(JSONObject.IsValid(decoration_json))
			{

				JSONObject list = decoration_json["decoration_list"];
				foreach(KeyValuePair<int, GameBaseData.DecorationConfig> kv in dic)
				{
					// list[0] of a decoration config is the same value GetEditBuildType returns
					// for big decorations, so the filter uses the same type scheme.
					if(kv.Value.list[0] == build_type)
					{
						keys.Add(kv.Key.ToString());
					}
				}

			
				for(int i = 0 ; i < keys.Count; i++)
				{
					int index = -1;
					for(int j = 0; j < result.Count; j++)
					{
						EditBuildingBasic t_edit = result[j];
						if(t_edit.m_building_basic.m_id.ToString() == keys[i])
						{
							index = j;
							break;
						}
					}

					JSONObject j_decoration = list[keys[i]];
					int num = 0;

					if(JSONObject.IsValid(j_decoration))
					{
						num = j_decoration["still_have_num"].n1;
					}
			
					if(m_decoration_has_use_dic.ContainsKey(keys[i]))
					{
						// Session placements are subtracted from the owned count; for example,
						// still_have_num 3 with 1 used leaves 2, so two -1 positions are added.
						num -= m_decoration_has_use_dic[keys[i]];
					}

					if(num > 0)
					{
						// If the decoration already has an entry from picked-up positions, the -1
						// slots are appended to it; otherwise a new entry is created at level 1.
						if(index != -1)
						{
							EditBuildingBasic t_edit = result[index];
							for(int j = 0; j < num; j++)
							{
								t_edit.m_pos_list.Add(-1);
							}
							result.RemoveAt(index);
							result.Insert(index, t_edit);
						}
						else
						{
							EditBuildingBasic edit;
							edit = new EditBuildingBasic ();
							edit.m_pos_list = new List<int> ();
							edit.m_building_basic = BuildingModel.GetBuildingBasic (int.Parse(keys[i]), 1);
							for(int j = 0; j < num; j++)
							{
								edit.m_pos_list.Add(-1);
							}
							result.Add(edit);
						}
					}

				}
			}
		}

		return result;
	}

	public static int GetEditBuildType(SpaceInfo info)
	{
		// Anything that is not a big decoration, including BUILD_DECORATE, counts as a building; a
		// big decoration takes its type from its config, or BUILD_SPEC when no config is found.
		int edit_build_type = (int)BUILD_TYPE.BUILD_BUILD;

		if (info.m_type == (int)SpaceInfo.BUILD_DECORATE) {
			edit_build_type = (int)BUILD_TYPE.BUILD_BUILD;
		}
		else if (info.m_type == (int)SpaceInfo.DECORATE_BIG)
		{
			GameBaseData.DecorationConfig dec;
			dec = new GameBaseData.DecorationConfig ();
			
			if(GameData.TryGetDecorationConfigById(info.m_building_id,ref dec))
			{
				edit_build_type = dec.list[0];
			}
			else
			{
				edit_build_type = (int)BUILD_TYPE.BUILD_SPEC;
			}
		}

		return edit_build_type;
	}
}
