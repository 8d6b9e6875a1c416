/*
 * Builds the More menu's list and tracks which blog posts each user has read. GetMoreBriefList
 * turns every MoreInterface row into a MoreBrief with its doc name and icon, puts the unread blog
 * count on the blog plugin's entry, drops hidden rows, and sorts by display order and then by id.
 * The unread count compares blog times from UserData with a last-read time that config stores per
 * user id. UpdateBlogLastReadTime moves that mark up to the newest post, so the next count comes
 * out as 0.
 */
using System.Collections.Generic;

/*
 * “更多”菜单：功能列表读 MoreInterface 表（p 插件名，u 是否显示，d 排序，c 点击后关闭菜单），名字读 doc_more
 * 博客未读数：svr_blog_time 里晚于本地记录的已读时间的文章数
 * */
public class MoreModel
{
	const string BLOG_PLUGIN_NAME = "WebPageBlog";

	public static List<MoreBrief> GetMoreBriefList()
	{
		List<MoreBrief> list = new List<MoreBrief>();
		// The count is worked out once, before the rows are read, and not once per row.
		int blog_unread = GetBlogUnReadNum();
		foreach (KeyValuePair<int, GameBaseData.MoreInterface> pair in GameData.GetMoreInterfaceDict())
		{
			GameBaseData.MoreInterface mi = pair.Value;
			MoreBrief brief = new MoreBrief();
			brief.m_id = pair.Key;
			DocmBaseData.More doc_more = new DocmBaseData.More();
			// A missing doc entry leaves the item's text empty instead of failing.
			brief.m_desc = DocmData.TryMoreById(pair.Key, ref doc_more) ? doc_more.name : string.Empty;
			brief.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_SMALL_TEXTURE, pair.Key);
			brief.m_display_order = mi.d;
			brief.m_plugin_name = mi.p;
			brief.m_sld_close = mi.c == 1;
			brief.m_show = mi.u == 1;
			if (brief.m_plugin_name == BLOG_PLUGIN_NAME)
			{
				brief.m_subscripts_num = blog_unread;
				brief.m_show_subscriptes = blog_unread > 0;
			}
			// Hidden rows are still fully built; they are only left out of the returned list.
			if (brief.m_show)
				list.Add(brief);
		}
		// Ties on display order fall back to the id: two rows with d 2 and ids 7 and 3 put id 3
		// first.
		list.Sort(delegate (MoreBrief a, MoreBrief b)
		{
			if (a.m_display_order != b.m_display_order)
				return a.m_display_order.CompareTo(b.m_display_order);
			return a.m_id.CompareTo(b.m_id);
		});
		return list;
	}

	// 文章的发布时间：列表里的数字，或 [时间, ...]，或 {"time": 时间}
	static List<long> GetBlogTimeList()
	{
		List<long> time_list = new List<long>();
		JSONObject json = UserData.GetBlogTimeJson();
		if (!JSONObject.IsValid(json))
			return time_list;
		for (int i = 0, len = json.list_count; i < len; ++i)
		{
			JSONObject item = json[i];
			if (item == null)
				continue;
			// Items that match none of the three shapes are skipped and not counted.
			if (item.type == JSONObject.Type.NUMBER)
				time_list.Add(item.l);
			else if (item.HasField("time"))
				time_list.Add(item["time"].l);
			else if (item.list_count > 0 && item[0].type == JSONObject.Type.NUMBER)
				time_list.Add(item[0].l);
		}
		return time_list;
	}

	// 本地按用户记录的已读时间
	static long GetBlogLastReadTime()
	{
		JSONObject read_list = ConfigUtil.GetField(ConfigType.BLOG_LAST_READ_TIME_LIST);
		string uid = UserData.GetUserId().ToString();
		// A user with no entry gets 0, so every positive post time counts as unread.
		if (JSONObject.IsValid(read_list) && read_list.HasField(uid))
			return read_list[uid].l;
		return 0;
	}

	public static int GetBlogUnReadNum()
	{
		long last_read = GetBlogLastReadTime();
		int num = 0;
		List<long> time_list = GetBlogTimeList();
		for (int i = 0; i < time_list.Count; ++i)
		{
			// Only strictly later posts count: a post at exactly the stored read time counts as
			// read.
			if (time_list[i] > last_read)
				num++;
		}
		return num;
	}

	public static void UpdateBlogLastReadTime()
	{
		// Starting from the stored mark means it never moves back, even when the post list is
		// empty or older.
		long newest = GetBlogLastReadTime();
		List<long> time_list = GetBlogTimeList();
		for (int i = 0; i < time_list.Count; ++i)
		{
			if (time_list[i] > newest)
				newest = time_list[i];
		}
		JSONObject read_list = ConfigUtil.GetField(ConfigType.BLOG_LAST_READ_TIME_LIST);
		// A missing or invalid list is replaced by a new object; other users' entries are kept
		// only when the stored list was valid.
		if (!JSONObject.IsValid(read_list))
			read_list = new JSONObject(JSONObject.Type.OBJECT);
		read_list.SetField(UserData.GetUserId().ToString(), new JSONObject(newest));
		ConfigUtil.ModifyField(ConfigType.BLOG_LAST_READ_TIME_LIST, read_list);
	}
}
