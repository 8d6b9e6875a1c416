/*
 * Holds the world-map view of all game servers. Init resets the server table and loads two bundled
 * configs: a lake table cached across calls, and a throne map reloaded each time. Save rebuilds
 * the table, keyed by tile id, from the server list in UserData and derives the map size. Lookups
 * by tile or server id then read that table, and each server entry is a positional JSON array
 * decoded by ParseSvrData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ServerModel 
{
	private static Dictionary<int, string> m_lake_dic;

	private static Coord m_map_size = new Coord();
	private static JSONObject m_throne_map = null;

	private static JSONObject m_lake_json;
	private static Dictionary<int, ServerBrief> m_server_hash;

	public static void Init()
	{
		m_throne_map = null;
		m_server_hash = new Dictionary<int, ServerBrief>();

		m_lake_dic = new Dictionary<int,string>();

		
		// m_lake_json is never reset, so the file is loaded once and reused by later Init calls;
		// duplicate ids in it make Dictionary.Add throw.
		if(m_lake_json == null)
		{
			TextAsset lake_text = (TextAsset)ResourceManager.Load("Config/server_center_lake");
			if(lake_text.text != null)
			{
				m_lake_json = new JSONObject(lake_text.text);
			}
		}
		if(m_lake_json != null)
		{
			for(int i=0,icount=m_lake_json.list_count;i<icount;++i)
			{
				m_lake_dic.Add(m_lake_json[i][0].n1,m_lake_json[i][1].str);
			}
		}


		if (m_throne_map == null)
		{
			TextAsset map_info_text = (TextAsset)ResourceManager.Load("Config/server_map");
			if(map_info_text.text != null)
			{
				m_throne_map = new JSONObject(map_info_text.text);
			}
		}
	}

	public static List<ServerBrief> GetServerList()
	{
		List<ServerBrief> server_list = new List<ServerBrief>();

		JSONObject svr_list_json = UserData.GetSvrListJson();
		if (JSONObject.IsValid(svr_list_json))
		{
			BetterList<string> keys = svr_list_json.keys;
			for (int i = 0; i < svr_list_json.keys_count; ++i)
			{
				if (svr_list_json[i].type == JSONObject.Type.NULL)
					continue;

				string one_key = keys[i];
				ServerBrief server = ParseSvrData(svr_list_json[one_key]);
				server_list.Add(server);
			}
		}

		return server_list;
	}

	public static void Save()
	{
		m_server_hash.Clear();
		JSONObject svr_list_json = UserData.GetSvrListJson();
		if(JSONObject.IsValid(svr_list_json))
		{
			int add_x = Int32.MinValue;
			int add_y = Int32.MinValue;
			
			BetterList<string> key_list = svr_list_json.keys;
			for (int i = 0, icount = svr_list_json.keys_count; i < icount; ++i)
			{
				string key_one = key_list[i];
				JSONObject svr_one_json = svr_list_json[key_one];

				ServerBrief sb = ParseSvrData(svr_one_json);
				// Tracks the largest distance from x 250 and y 500, then 3 and 6 are added. E.g.
				// servers at x 240 and 262 give add_x 12 and a width of 15. Duplicate tile ids
				// make the Add below throw.
				add_y = Mathf.Max(Mathf.Abs(500 - sb.m_tile_coord.m_y),add_y);
				add_x = Mathf.Max(Mathf.Abs(250 - sb.m_tile_coord.m_x),add_x);

				m_server_hash.Add(sb.m_tile_id, sb);
			}

			m_map_size.m_x = add_x + 3;
			m_map_size.m_y = add_y + 6;
		}
	}

	private static void UpdateServerBrief(int tile_id, bool is_heart, ref ServerBrief sb)
	{
		sb.m_tile_id = tile_id;
		sb.m_tile_coord = CityModel.IdToCoord(tile_id);
		sb.m_city_heart_type = is_heart ? 1 : 2;
	}

	/// <summary>
	/// Requires Init, which creates the table, and Save, which fills it. An unknown tile gets a
	/// fresh brief at that tile's coordinate, with type 0, an empty asset and m_is_valid true.
	/// </summary>
	public static ServerBrief GetServerTile(int tile_id)
	{
		ServerBrief sb = new ServerBrief();

		if (m_server_hash.ContainsKey(tile_id))
		{
			sb = m_server_hash[tile_id];
		}
		else
		{
			Coord cur_center = CityModel.IdToCoord(tile_id);
			int city_normal_type = GetLocalNormalType(cur_center.m_x, cur_center.m_y, m_throne_map);
			sb.m_tile_id = tile_id;
			sb.m_tile_coord = cur_center;
			sb.m_type = 0;	// tile type ,默认是normal类型
			sb.m_main_asset = string.Empty;
			sb.m_is_valid = true;
		}

		return sb;
	}

	/// <summary>
	/// Linear scan over the table; with no match a new ServerBrief is returned, and callers test
	/// m_is_valid, as GetSerManorResId does.
	/// </summary>
	public static ServerBrief GetTileBySvrId(int server_id)
	{
		foreach(KeyValuePair<int, ServerBrief> kvp in m_server_hash)
		{
			ServerBrief sb = kvp.Value;
			if(sb.m_id == server_id)
				return kvp.Value;
		}

		return new ServerBrief();
	}

	public static ServerBrief GetCurrTile()
	{
		int server_id = UserData.GetServerId();
		return GetTileBySvrId(server_id);
	}


	/// <summary>
	/// m_x receives the largest server id and m_y the smallest. With an empty table the result is
	/// (0, int.MaxValue), and since the maximum starts at 0 it never goes below 0.
	/// </summary>
	public static Coord GetServerIdnterval()
	{
		Coord coord = new Coord();
		int cur_max = 0;
		int cur_min = int.MaxValue;
		foreach(KeyValuePair<int, ServerBrief> kvp in m_server_hash)
		{
			int server_id = kvp.Value.m_id;
			if(server_id > cur_max)
			{
				cur_max = server_id;
			}
			if(server_id < cur_min)
			{
				cur_min = server_id;
			}
		}
		coord.m_x = cur_max;
		coord.m_y = cur_min;
		return coord;
	}

	public static Coord GetSvrMapSize()
	{
		return m_map_size;
	}

	public static int GetServerCount()
	{
		int total_count = 0;

		JSONObject svr_list_json = UserData.GetSvrListJson();
		if (JSONObject.IsValid(svr_list_json))
		{
			total_count = svr_list_json.keys_count;
		}

		return total_count;
	}

	public static int GetSerManorResId(int server_id)
	{
		ServerBrief server_brief = GetTileBySvrId(server_id);
		int manor_res_id = 0;
		if (server_brief.m_is_valid)
		{
			manor_res_id = server_brief.m_monor_res_id;
		}
		return manor_res_id;
	}

	public static MdNetParam Request()
	{
		MdNetParam md_param = new MdNetParam(Const.s_server_url, "svr_get", 20, false, false, false, false, false);

		return md_param;
	}

	/// <summary>
	/// Fields are read by position: id, language, open time, status, three 0/1 flags, tile id,
	/// alliance name and short name, king, type, block size and flag id. Then come an optional
	/// resource id at 14, which defaults to 0 when the array has 14 or fewer items, the move flag
	/// and the owner sid.
	/// </summary>
	private static ServerBrief ParseSvrData(JSONObject server_data)
	{
		ServerBrief sb = new ServerBrief();

		JSONObject svr_data = server_data;

		// id
		sb.m_id = (int)svr_data[0].l;

		DocmBaseData.World world_data = new DocmBaseData.World();
		if(DocmData.TryGetWorldById(sb.m_id, ref world_data))
		{
			sb.m_name = world_data.svr_name;
		}

		// language
		sb.m_language = svr_data[1].str;

		// open_time
		sb.m_open_time = svr_data[2].l;

		// status
		sb.m_server_status = (int)svr_data[3].l;

		// current
		sb.m_is_current = ((int)svr_data[4].l == 1) ? true : false;

		// has_created
		sb.m_has_created = ((int)svr_data[5].l == 1) ? true : false;

		// is_protected
		sb.m_is_protected = ((int)svr_data[6].l == 1) ? true : false;

		// tile_id
		sb.m_tile_id = (int)svr_data[7].l;

		// x,y
		sb.m_tile_coord = CityModel.IdToCoord(sb.m_tile_id);

		// alliance
		sb.m_alliance = svr_data[8].str;
		
		// alliance short name
		sb.m_alliance_short = svr_data[9].str;
		
		// king_name
		sb.m_king = svr_data[10].str;

		// type
		sb.m_type = (int)svr_data[11].l;
		// always lord city
		sb.m_city_heart_type = 1;

		// svr size
		sb.m_block_size = (int)svr_data[12].l;

		sb.m_alliance_flag_id = (int)svr_data[13].l;
		sb.m_monor_res_id = svr_data.list_count <= 14 ? 0 : (int)svr_data[14].l;


		// Type 101 uses the fixed prefix 8-20 and picks 8 or the resource id as the last part.
		// Other types join type and block size; e.g. type 5 with block size 3 gives 5-3.
		if (sb.m_type == 101)
		{
			if(ThemeEventModel.IsEnemiesCity(sb.m_id))
			{
				sb.m_main_asset = 8 + "-" + 20 + "-" + 8;
			}
			else
			{
				sb.m_main_asset = 8 + "-" + 20 + "-" + sb.m_monor_res_id;
			}
		}
		else
		{
			sb.m_main_asset = sb.m_type + "-" + sb.m_block_size;
		}
		sb.m_is_valid = true;

		sb.m_can_move = svr_data[15].n1 == 1;
		sb.m_owner_sid = svr_data[16].n1;

		return sb;
	}

	/// <summary>
	/// Indexes become zero-based up to 500 and 1200, wrap above those limits, and are clamped at 0.
	/// The sum mod 5 has 1 and 4 folded into 0; e.g. a sum of 14 gives 4, then 0. Without map data,
	/// a random 0 to 4 is returned.
	/// </summary>
	private static int GetLocalNormalType(int x, int y, JSONObject local_data)
	{
		if (local_data == null)
		{
			int random = UnityEngine.Random.Range(0, 5);
			return random;
		}

		x = x <= 500 ? (x - 1) : x % 500;
		y = y <= 1200 ? (y - 1) : y % 1200;
		x = x >= 0 ? x : 0;
		y = y >= 0 ? y : 0;

		int ret = 0;
		ret = ((int)local_data["x_s"][x].l + (int)local_data["y_s"][y].l + x + y) % 5;
		
		if(ret == 1)
		{
			ret = 0;
		}
		else if(ret == 4)
		{
			ret = 0;
		}
		return ret;
	}

	/// <summary>
	/// Types 0, 1 and 2 to 4 use ranges 10, 6 and 4, while other types keep sub type 0. E.g. type 1
	/// with sub type 3 gives 1-3.
	/// </summary>
	private static string GetLocalSpTypeByData(Coord cur_coord, int type, JSONObject tile_data)
	{
		int range_num = 0;
		int sub_type = 0;
		switch (type)
		{
		case 0:
			range_num = 10;
			break;
		case 1:
			range_num = 6;
			break;
		case 2:
		case 3:
		case 4:
			range_num = 4;
			break;
		}

		if (range_num != 0)
		{
			sub_type = GetTileLocalSubType(cur_coord, range_num, tile_data);
		}
		
		string main_asset = type + "-" + sub_type;
		return main_asset;
	}

	/// <summary>
	/// Returns 1 to random_max_num, with coordinates made zero-based and capped at 499 and 1199.
	/// E.g. a table difference of 7, map server id 2 and range 4 give 9 % 4 + 1 = 2. Without table
	/// data only the map server id is used.
	/// </summary>
	private static int GetTileLocalSubType(Coord cur_coord, int random_max_num, JSONObject tile_data)
	{
		if (tile_data == null)
		{
			// default
			return (MapModel.GetMapSvrId() % random_max_num) + 1;
		}

		int x = cur_coord.m_x < 499 ? cur_coord.m_x - 1 : 499;
		int y = cur_coord.m_y < 1199 ? cur_coord.m_y - 1 : 1199;
		x = x >= 0 ? x : 0;
		y = y >= 0 ? y : 0;
		return (Mathf.Abs((int)tile_data["x_s"][x].l - (int)tile_data["y_s"][y].l) + MapModel.GetMapSvrId()) % random_max_num + 1;
	}
}
