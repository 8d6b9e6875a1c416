/*
 * Groups alliance members into per-position lists for choosing gift recipients, builds the
 * give_gift server request, and checks mail for gifts. Both member methods start from the preset
 * empty lists made by GetGiftSelectMemberPosDicNull, then fill them from a member list while
 * leaving out the current user.
 */
using System.Collections.Generic;

public class GiftModel
{
	public GiftModel() { }

	public static Dictionary<int, List<PlayerBrief>> GetGiftSelectMemberPosDic(bool for_newhand_alliance)
	{
		Dictionary<int, List<PlayerBrief>> dic = GetGiftSelectMemberPosDicNull(for_newhand_alliance);
		List<PlayerBrief> guild_members = AllianceModel.GetAllianceMemberList(0, string.Empty);
		foreach (PlayerBrief brief in guild_members)
		{
			// Positions with no preset list get one on first sight, so a list can exist and stay
			// empty when its only member is the current user.
			if (!dic.ContainsKey(brief.m_alliance_position_id))
			{
				List<PlayerBrief> list = new List<PlayerBrief>();
				dic.Add(brief.m_alliance_position_id, list);
			}
			if (UserData.GetUserId() != brief.m_user_id)
			{
				dic[brief.m_alliance_position_id].Add(brief);
			}
		}
		return dic;
	}

	public static Dictionary<int, List<PlayerBrief>> GetGiftSelectMemberPosDicNull(bool for_newhand_alliance)
	{
		Dictionary<int, List<PlayerBrief>> dic = new Dictionary<int, List<PlayerBrief>>();
		// Creates keys 6, 5, 4, 3, 1; position 2 is never preset, and for_newhand_alliance keeps
		// only 6 and 1.
		for (int i = 6; i > 0; i--)
		{
			if (i == 2)
			{
				continue;
			}
			if (for_newhand_alliance && (i != 1 && i != 6))
			{
				continue;
			}
			List<PlayerBrief> list = new List<PlayerBrief>();
			dic.Add(i, list);
		}
		return dic;
	}


	public static MdNetParam RequestGiftSendAdd(int gift_id, string content, List<int> user_id_list)
	{
		MdNetParam param = new MdNetParam(Const.s_server_url, "give_gift",
		  3, false, false, false, false, false);
		string user_id_limit = "";
		foreach (int id in user_id_list)
		{
			// Builds a colon-joined id string: [5, 9] gives ":5:9", trimmed to "5:9"; an empty
			// list stays "".
			user_id_limit += ":" + id;
		}
		if (user_id_list.Count > 0)
		{
			user_id_limit = user_id_limit.Substring(1);
		}
		param.AddParam("key0", gift_id);
		param.AddParam("key1", content);
		param.AddParam("key2", user_id_limit);
		return param;
	}

	public static string GetGiftWinAdoUI(int gift_id, int pos)
	{
		// The icon name is the gift's m_gift_icon, a dash and pos, e.g. icon "a" with pos 2 gives
		// "a-2".
		return DataUtil.GetIconName(ICON_TYPE.GIFT, ItemModel.GetItemById(gift_id).m_gift_icon + "-" + pos);
	}

	public static bool IsGift(MailChat chat)
	{
		// Any gift id of -1 or below means no gift.
		return chat.m_gift_id > -1;
	}

	public static bool IsGift(MailDetail detail)
	{
		return detail.m_gift_id > -1;
	}
	
	public static Dictionary<int, List<PlayerBrief>> GetGiftSelectMemberExceptOtherSvr(bool for_newhand_alliance)
	{
		Dictionary<int, List<PlayerBrief>> dic = GetGiftSelectMemberPosDicNull(for_newhand_alliance);
		// Matches GetGiftSelectMemberPosDic except for where the member list comes from.
		List<PlayerBrief> guild_members = AllianceModel.GetAllianceMemberExceptOtherSvr();
		int my_user_id=	UserData.GetUserId();
		foreach (PlayerBrief brief in guild_members)
		{
			if (!dic.ContainsKey(brief.m_alliance_position_id))
			{
				List<PlayerBrief> list = new List<PlayerBrief>();
				dic.Add(brief.m_alliance_position_id, list);
			}
			if (my_user_id != brief.m_user_id)
			{
				dic[brief.m_alliance_position_id].Add(brief);
			}
		}
		return dic;
	}
}
