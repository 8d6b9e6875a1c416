/*
 * Converts the rank JSON cached in UserData into RankBrief, RankDetail, Rank and RankPlayerInfo
 * values for the rank screens, and builds the rank request. The rank type chooses between player
 * and alliance data: types of 100 or more are alliance ranks. Display names and descriptions are
 * looked up in the DocmData rank table by type id. Invalid or missing JSON never throws at the top
 * level; it yields empty lists or default objects instead.
 */
using System.Collections.Generic;

public class RankModel
{
	public RankModel()
	{
	}

	//RankModel.GetChampionRankList
	public static List<RankBrief> GetChampionRankList(int rank_type)
	{
		// For example, rank type 105 maps to TYPE_ALLIANCE, while type 7 maps to TYPE_RANK.
		int rank_class = GetRrankClass(rank_type);
		List<RankBrief> champion_list = new List<RankBrief>();
		JSONObject rank_json = null;
		Dictionary<int, DocmBaseData.Rank> rank_dict = DocmData.GetRankDict();
		if(rank_class == (int)Const.RankType.TYPE_RANK)
		{
			rank_json = UserData.GetPlayerChampionRank();
		}
		else
		{
			rank_json = UserData.GetAllianceChampionRank();
		}
		if(JSONObject.IsValid(rank_json) && rank_json.HasField("rank_list"))
		{
			// One compute_time value is stamped on every brief in the list.
			long last_refresh_time = rank_json["compute_time"].l;
			for(int i=0; i < rank_json["rank_list"].list_count; i++)
			{
				RankBrief rank_brief = new RankBrief();
				rank_brief.m_Champion = ParseRank(rank_json["rank_list"][i]);

				// The name lookup is keyed by each entry's own type, not by the requested
				// rank_type. Entries whose type is missing from the table keep a default name.
				if(rank_dict.ContainsKey(rank_brief.m_Champion.m_type))
				{
					rank_brief.m_rank_type_name = rank_dict[rank_brief.m_Champion.m_type].name;
				}
				rank_brief.m_last_refresh_time = last_refresh_time;

				champion_list.Add(rank_brief);
			}
		}

		return champion_list;
	}

	//RankModel.GetRankDetail
	public static RankDetail GetRankDetail(int rank_type)
	{
		// When the JSON is invalid, the result has an empty list and default values for the self
		// rank, page count and text.
		int rank_class = GetRrankClass(rank_type);
		RankDetail rank_detail = new RankDetail();
		rank_detail.m_rank_list = new List<Rank>();

		JSONObject rank_json = null;
		Dictionary<int, DocmBaseData.Rank> rank_dict = DocmData.GetRankDict();
		if(rank_class == (int)Const.RankType.TYPE_RANK)
		{
			rank_json = UserData.GetPlayerRankJson();
		}
		else
		{
			rank_json = UserData.GetAllianceRankJson();
		}
		
		if(JSONObject.IsValid(rank_json) && rank_json.HasField("rank_list"))
		{
			rank_detail.m_last_refresh_time = rank_json["compute_time"].l;
			
			if(rank_json.HasField("self_rank"))
			{
				// A missing self_rank yields an empty Rank rather than a null value.
				rank_detail.m_user_rank = ParseRank(rank_json["self_rank"]);;
			}
			else
			{
				rank_detail.m_user_rank = new Rank();
			}
			
			rank_detail.m_rank_list = ParseRankList(rank_json["rank_list"]);

			// The value is read from total_num and stored in m_total_page_num as is.
			rank_detail.m_total_page_num = (int)rank_json["total_num"].l;

			if(rank_dict.ContainsKey(rank_type))
			{
				DocmBaseData.Rank rank_info = rank_dict[rank_type];
				 rank_detail.m_desc = rank_info.desc;
	
				rank_detail.m_rank_type_name = rank_dict[rank_type].name;
			}
		}
		return rank_detail;
	}

	//RankModel.GetSelfRank
	//可以获取联盟排行
	public static Rank GetSelfRank(int rank_class = 0)
	{
		// The argument is a rank class, not a rank type: 0 is compared directly with TYPE_RANK,
		// without going through GetRrankClass.
		Rank self_rank = new Rank();
		
		JSONObject rank_json = null;
		if(rank_class == (int)Const.RankType.TYPE_RANK)
		{
			rank_json = UserData.GetPlayerRankJson();
		}
		else
		{
			rank_json = UserData.GetAllianceRankJson();
		}
		
		if(JSONObject.IsValid(rank_json) && rank_json.HasField("self_rank"))
		{
			self_rank = ParseRank(rank_json["self_rank"]);
		}
		
		return self_rank;
	}

	//RankModel.GetSelfRankList
	public static List<Rank> GetSelfRankList(int id)
	{
		List<Rank> self_rank_list = new List<Rank> ();
		Rank self_rank = new Rank ();

		JSONObject rank_json = null;

		// The player's own ranks come from a separate JSON. For any other player, the first
		// element of the player rank list JSON is used.
		if (id == UserData.GetUserId()) {
			rank_json = UserData.GetSelfRankListJson ();
		}
		else
		{
			rank_json = UserData.GetPlayerRankListJson ();
			if(JSONObject.IsValid(rank_json))
				rank_json = rank_json[0];
		}
		if (JSONObject.IsValid (rank_json) && rank_json.HasField ("self_rank")) {
			// Each entry is parsed with ParseSelfRankList, which reads only type, rank and value,
			// so the user fields stay at their defaults.
			for (int i=0; i<rank_json["self_rank"].list_count; i++) {       //获取统计后的排名
					self_rank =  ParseSelfRankList (rank_json["self_rank"][i]);			
					self_rank_list.Add(self_rank);
			}
		}

		return self_rank_list;
	}

	private static Rank ParseSelfRankList(JSONObject data)
	{
		Rank rank = new Rank();
		
		if(JSONObject.IsValid(data))
		{
			rank.m_type = (int)data["type"].l;    
			rank.m_rank = (int)data["rank"].l;
			rank.m_might = data["value"].l;
		}
		
		return rank;
	}

	//RankModel.GetRankTypeName
	public static string GetRankTypeName(int rank_type)
	{
		
		string rank_type_name = string.Empty;
		DocmBaseData.Rank rank;
		rank = new DocmBaseData.Rank();			
		// In release builds an unknown rank type yields an empty string. Other builds return a
		// readable diagnostic instead.
		if(DocmData.TryGetRankById(rank_type, ref rank))
		{
			rank_type_name = rank.name;
		}
		else if(!Const.IS_RELEASE)
		{
			rank_type_name = "Missing Docm(rank_type = "+rank_type.ToString()+")";
			
		}
		
		return rank_type_name;
	}

	//RankModel.Request
	public static MdNetParam Request(int rank_type, int page_no, string search_name = "")
	{
		// m_cur_page carries the page number, and the search name is added as key1 only when it is
		// not empty.
		MdNetParam mnp = new MdNetParam(Const.m_rank_url, "rank", (int)Const.AjaxType.RANK, false, false, false, false, false);
		mnp.m_cur_page = page_no;
		mnp.AddParam("key0", rank_type);
		if(!string.IsNullOrEmpty(search_name))
			mnp.AddParam("key1", search_name);
		return mnp;
	}

	private static Rank ParseRank (JSONObject data)
	{
		Rank rank = new Rank ();
		if (JSONObject.IsValid (data)) {
			rank.m_type = (int)data["type"].l;
			rank.m_rank = (int)data ["rank"].l;
			rank.m_might = data["value"].l;
			// From here on, data points at extra_info, so the uid, name, level and alliance fields
			// are read from that nested object.
			data = data["extra_info"];
			if(data.HasField("uid"))
			{
				rank.m_user_id = (int)data ["uid"].l;
			}

			if(data.HasField("uname"))
			{
				// Entries without a positive uid show localized label 25 instead of the server
				// name.
				if(rank.m_user_id > 0)
				{
					rank.m_user_name = data["uname"].str;
				}
				else
				{
					rank.m_user_name = DocmData.GetLabel(25);
				}
			}
			if(data.HasField("ulevel"))
			{
				rank.m_user_level =	(int)data ["ulevel"].l;
			}

			// Unlike uid, uname and ulevel, the alliance fields are read without a HasField check.
			rank.m_user_aid =	(int)data ["aid"].l;
			rank.m_user_alliance = data ["alname"].str;
			rank.m_user_al_nick_name = data ["al_nick_name"].str;
		}

		return rank;
	}

	private static List<Rank> ParseRankList (JSONObject data)
	{
		List<Rank> list = new List<Rank> ();
		if (JSONObject.IsValid (data)) {
			for(int i = 0; i < data.list_count; i ++)
			{
				list.Add(ParseRank(data[i]));
			}
		}
		
		return list;
	}

	public static int GetRrankClass(int rank_type)
	{
		int rank_class = (int)Const.RankType.TYPE_RANK;
		// The threshold of 100 splits rank types into player and alliance classes.
		if(rank_type >= 100)
		{
			rank_class = (int)Const.RankType.TYPE_ALLIANCE;
		}
		return rank_class;
	}

	public static RankPlayerInfo GetRankPlayerInfo(int rank_type, int uid)
	{
		RankPlayerInfo rank_player_info = new RankPlayerInfo();

		int rank_class = GetRrankClass(rank_type);
		JSONObject rank_json = null;
		if(rank_class == (int)Const.RankType.TYPE_RANK)
		{
			rank_json = UserData.GetPlayerRankJson();
		}
		else
		{
			rank_json = UserData.GetAllianceRankJson();
		}
		if(JSONObject.IsValid(rank_json) && rank_json.HasField("rank_list"))
		{
			JSONObject rank_list_json = rank_json["rank_list"];
			for(int i=0; i < rank_list_json.list_count; i++)
			{
				// The scan stops at the first entry whose extra_info uid matches. If none matches,
				// a default RankPlayerInfo is returned.
				JSONObject rank_json_item = rank_list_json[i]["extra_info"];
				if((int)rank_json_item["uid"].l == uid)
				{
					rank_player_info.m_uid = (int)rank_json_item["uid"].l;
					rank_player_info.m_user_name = rank_json_item["uname"].str;
					rank_player_info.m_level = (int)rank_json_item["ulevel"].l;
					rank_player_info.m_alliance_name = rank_json_item["alname"].str;
					rank_player_info.m_alliance_nick_name = rank_json_item["al_nick_name"].str;
					rank_player_info.m_position = (int)rank_json_item["alposition"].l;
					rank_player_info.m_force = (int)rank_json_item["force"].l; 
				    rank_player_info.m_aid = (int)rank_json_item["aid"].l; 
					break;
				}
			}
		}
		return rank_player_info;
	}

	//RankModel.GetRankShowMaxNum
	public static int GetRankShowMaxNum()
	{
		return GameData.GetBasicFactor((int)Const.BasicFactor.FACTOR_RANK_MAX_LIST);
	}
	//RankModel.GetRankRequestNum
	public static int GetRankRequestNum()
	{
		return GameData.GetBasicFactor((int)Const.BasicFactor.FACTOR_RANK_REQUEST);
	}
	//RankModel.GetRankDragShowNum
	public static int GetRankDragShowNum()
	{
		return GameData.GetBasicFactor((int)Const.BasicFactor.FACTOR_RANK_DRAG_SHOW);
	}
}
