/*
 * Reads theme event, alliance theme event and KVK event data from server tables fetched through
 * DataManager, and turns their JSON into detail, brief, status and history objects for callers.
 * Public getters pick a table by name, then pass its sub-nodes ("basic", "localization", "result",
 * "reward", "calc_score") to private Parse helpers that each build one result type. Several
 * getters cache their parsed result in static fields keyed by the table's m_seq_num, so a repeat
 * call on an unchanged table returns the same object instead of parsing again. KVK state lives in
 * two static fields that SetKvkStatus and SetKvkKindomIdList must fill before HasKvkEvent,
 * GetKvkStatus or IsEnemiesCity can report anything but their defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public static class ThemeEventModel
{
    /// <summary>
    /// Each sequence field holds the m_seq_num of the table last parsed into its cache. Each starts
    /// at -1 and keeps that value until the first parse.
    /// </summary>
    private static long m_history_event_brief_seq = -1;
    /// <summary>
    /// These event ids are public static state; within this class only Init writes them, setting
    /// all three back to 0.
    /// </summary>
    public static long m_alliance_theme_event_id = 0;
    public static long m_theme_event_id = 0;
    public static long m_kvk_event_id = 0; 
    /// <summary>
    /// GetHistoryEventBriefList returns this cache while m_history_event_brief_seq matches the
    /// table. Callers get this same list instance, so any change they make shows up in later calls
    /// until a new sequence number replaces the list.
    /// </summary>
    private static List<ThemeBasicEventBrief> m_history_brief_list = new List<ThemeBasicEventBrief>();
    private static long m_event_brief_seq = -1;
    /// <summary>
    /// Cached brief for the current theme event. GetEventBrief replaces it whenever it sees a new
    /// sequence number or a missing table.
    /// </summary>
    private static ThemeBasicEventBrief m_brief = new ThemeBasicEventBrief();

    private static long m_alliance_event_brief_seq = -1;
    /// <summary>
    /// Plays the same caching role as m_brief, but for the alliance theme event table.
    /// </summary>
    private static ThemeBasicEventBrief m_alliance_brief = new ThemeBasicEventBrief();
    /// <summary>
    /// Both history ranking getters write their result here. Each call replaces it with a new
    /// object, so it holds whatever the last call built.
    /// </summary>
    private static HistoryThemeEventPlayerDetail m_rank_detail = new HistoryThemeEventPlayerDetail();
	
	private static long m_event_player_seq = -1;

    /// <summary>
    /// Guards m_member_list the way the other sequence fields guard their caches. Because it is
    /// public, code outside this class can change it, and that decides whether the next
    /// GetThemeEventAlMember call parses again.
    /// </summary>
    public static long m_event_member_seq = -1;
    private static List<ThemeAlMember> m_member_list = new List<ThemeAlMember>();
    /// <summary>
    /// SetKvkKindomIdList copies the server ids from the KVK sid_list into this list. It stays
    /// empty until then, so IsEnemiesCity returns false for every server.
    /// </summary>
    private static List<int> m_kvk_kindomid_list = new List<int>();
    /// <summary>
    /// Holds the raw int status last read by SetKvkStatus. The value -1 means no status was read,
    /// and Init restores it.
    /// </summary>
    private static int m_has_kvk_status = -1;

    /// <summary>
    /// Resets only the event ids and the KVK status. The cached briefs, lists and their sequence
    /// numbers are left untouched, so cached data survives this call.
    /// </summary>
    public static void Init()
	{
        m_alliance_theme_event_id = 0;
        m_theme_event_id = 0;
        m_kvk_event_id = 0;
        m_has_kvk_status = -1;
	}

    /// <summary>
    /// Builds the full view of the current theme event from "svr_theme_event_list". If the table is
    /// missing or its data is invalid, the returned detail holds only what ThemeEventDetail's
    /// constructor sets. The user and alliance results must be parsed before the goal reward lists,
    /// because their scores decide which goal tiers get m_has_get.
    /// </summary>
    public static ThemeEventDetail GetEventDetail()
    {
        ThemeEventDetail detail = new ThemeEventDetail();
        DataTable data = new DataTable();
        data = DataManager.GetTable("svr_theme_event_list");
        if (data != null && JSONObject.IsValid(data.m_data))
        {
            JSONObject json_data = data.m_data;
            if (JSONObject.IsValid(json_data))
            {
                // The brief parser reads both "basic" and "localization" from the root object, so
                // it receives the whole json_data rather than a sub-node.
                detail.m_basic = ParseThemeEventBrief(json_data);
                detail.m_self_result = ParseUserResult(json_data["result"]["user_result"]);
                detail.m_alliance_result = ParseAllianceResult(json_data["result"]["alliance_result"]);
                detail.m_score_rule = ParseScoreRuleList(json_data["calc_score"]["score_type_list"]);
                detail.m_rank_result = ParseRankResult(json_data["result"]["rank_result"]);
                detail.m_top_reward = DataUtil.ParseRewardList(json_data["reward"]["top_reward"]);
                // A tier whose upper bound m_to is at or below the user's score is flagged as
                // reached; the rule is traced in ParseGoalRewardList.
                detail.m_user_goal_reward = ParseGoalRewardList(json_data["reward"]["user_goal_reward"],detail.m_self_result.m_score);
                // No score is passed here, so the default of 0 applies and only tiers with an m_to
                // of 0 or less get flagged.
                detail.m_rank_reward = ParseGoalRewardList(json_data["reward"]["user_rank_reward"]);
                detail.m_alliance_goal_reward = ParseGoalRewardList(json_data["reward"]["al_goal_reward"],detail.m_alliance_result.m_score);
            }
        }
        return detail;
    }

    /// <summary>
    /// Alliance counterpart of GetEventDetail, reading "svr_theme_al_event_list". The alliance
    /// result is parsed with all its fields (isAllianceEvent true), the ranking holds alliances
    /// instead of users, and member contributions are added. No user result or user goal rewards
    /// are filled.
    /// </summary>
    public static ThemeEventDetail GetAllianceEventDetail()
    {
        ThemeEventDetail detail = new ThemeEventDetail();
        DataTable data = new DataTable();
        data = DataManager.GetTable("svr_theme_al_event_list");
        if (data != null && JSONObject.IsValid(data.m_data))
        {
            JSONObject json_data = data.m_data;
            if (JSONObject.IsValid(json_data))
            {
                detail.m_basic = ParseThemeEventBrief(json_data);
                detail.m_alliance_result = ParseAllianceResult(json_data["result"]["alliance_result"], true);
                detail.m_score_rule = ParseScoreRuleList(json_data["calc_score"]["score_type_list"]);
                detail.m_alliance_rank_result = ParseAllianceRankResult(json_data["result"]["rank_result"]);
                detail.m_top_reward = DataUtil.ParseRewardList(json_data["reward"]["top_reward"]);
                detail.m_rank_reward = ParseGoalRewardList(json_data["reward"]["al_rank_reward"]);
                // The alliance result was parsed a few lines above, so its score is ready here to
                // mark the alliance goal tiers.
                detail.m_alliance_goal_reward = ParseGoalRewardList(json_data["reward"]["al_goal_reward"],detail.m_alliance_result.m_score);
                // ParseAllianceContribution drops members whose score is zero or less, so this
                // list can be shorter than the server's array.
                detail.m_alliance_contribution = ParseAllianceContribution(json_data["result"]["alliance_contribution"]);
            }
        }
        return detail;
    }

    /// <summary>
    /// KVK counterpart reading "svr_kvk_event_list". It adds kingdom rankings, per-player kingdom
    /// contributions and the victory reward, and leaves all alliance fields unset.
    /// </summary>
    public static ThemeEventDetail GetKvkEventDetail()
    {
        ThemeEventDetail detail = new ThemeEventDetail();
        DataTable data = new DataTable();
        data = DataManager.GetTable("svr_kvk_event_list");
        if (data != null && JSONObject.IsValid(data.m_data))
        {
            JSONObject json_data = data.m_data;
            if (JSONObject.IsValid(json_data))
            {
                detail.m_basic = ParseThemeEventBrief(json_data);
                detail.m_self_result = ParseUserResult(json_data["result"]["user_result"]);
                detail.m_score_rule = ParseScoreRuleList(json_data["calc_score"]["score_type_list"]);
                detail.m_kindom_rank_result = ParseKindomResultList(json_data["result"]["rank_result"]);
                detail.m_kindom_contribution = ParseKindomContribution(json_data["result"]["kindom_contribution"]);
                detail.m_kindom_reward = ParseKindomReward(json_data["victory_reward"]);
                // Each rank entry's name is looked up by sid in the brief's sid_list, replacing
                // any name the entry already carried. This needs m_basic parsed first. A sid
                // missing from sid_list ends up with an empty name.
                for (int i = 0; i < detail.m_kindom_rank_result.Count; i++)
                {
                    detail.m_kindom_rank_result[i].m_name = GetSvrNameBySid(detail.m_basic.m_sid_list, detail.m_kindom_rank_result[i].m_sid);
                }
            }
        }
        return detail;
    }

    /// <summary>
    /// Reads the shared "basic" block and the localized texts of an event table. m_id is set to
    /// INVALID_ID first, so an invalid input returns a brief that callers can recognise by that id.
    /// Fields guarded by HasField are optional and keep their defaults when absent; all other
    /// fields are read without a check.
    /// </summary>
    private static ThemeEventBrief ParseThemeEventBrief(JSONObject data)
    {
        ThemeEventBrief theme_brief = new ThemeEventBrief();
        theme_brief.m_id = ThemeEventBrief.INVALID_ID;
        if (JSONObject.IsValid(data))
        {
            JSONObject brief = data["basic"];
            // Selects the localization sub-object for the configured language, falling back to key
            // "1"; the lookup is shown in ParseLocalization.
            JSONObject localization = ParseLocalization(data["localization"]);


            theme_brief.m_forecast_time = brief["forecast_time"].l;
            theme_brief.m_begin_time = brief["begin"].l;
            theme_brief.m_end_time = brief["end"].l;
            theme_brief.m_main_button_end = brief["main_button_end"].l;
            theme_brief.m_lable_end = brief["lable_end"].l;
            if(brief.HasField("user_goal_get"))
            {
                theme_brief.m_user_goal_get = brief["user_goal_get"].n1;
            }
            if(brief.HasField("al_goal_get"))
            {
                theme_brief.m_al_goal_get = brief["al_goal_get"].n1;
            }
            
            theme_brief.m_id = brief["id"].l;
            theme_brief.m_last_update_time = brief["last_update_time"].l;
            if (brief.HasField("is_kingdom"))
            {
                theme_brief.m_is_kingdom = brief["is_kingdom"].n1;
            }
            theme_brief.m_ui_name = brief["event_ui"].n1;
            theme_brief.m_theme_status = brief["status"].n1;
            theme_brief.m_auto_refresh_interval = brief["auto_refresh_interval"].n1;
            theme_brief.m_title = localization["title"].str;
            theme_brief.m_content = localization["content"].str;
            theme_brief.m_theme_info = localization["info"].str;
            if (localization.HasField("victory_reward_title"))
            {
                theme_brief.m_victory_reward_title = localization["victory_reward_title"].str;
            }
            if (localization.HasField("victory_reward_info"))
            {
                theme_brief.m_victory_reward_info = localization["victory_reward_info"].str;
            }
            if (brief.HasField("share_mode")) {
                theme_brief.m_share_mode = brief["share_mode"].n1;
            }
            if (brief.HasField("sid_list"))
            {
                // sid_list entries go through the same routine as kingdom rankings, so each one
                // gets a sid, an optional name and an icon name.
                theme_brief.m_sid_list = ParseKindomResultList(brief["sid_list"]);
            }

            if (brief.HasField("show_rank_score"))
            {
                // Only the value 1 counts as true; 0, 2 or any other number gives false.
                theme_brief.m_show_rank_score = brief["show_rank_score"].n1 == 1 ? true : false;
            }

            if (brief.HasField("show_contribution_score"))
            {
                theme_brief.m_show_contribution_score = brief["show_contribution_score"].n1 == 1 ? true : false;
            }
        }
        return theme_brief;
    }

    /// <summary>
    /// Every field is optional, and a missing key leaves the UserResult default in place. This
    /// method parses both the caller's own result and each row of the user ranking.
    /// </summary>
    private static UserResult ParseUserResult(JSONObject userResult)
    {
        UserResult result = new UserResult();
        if (JSONObject.IsValid(userResult))
        {
            if (userResult.HasField("uid"))
            {
                result.m_uid = userResult["uid"].n1;
            }
            if (userResult.HasField("uname"))
            {
                result.m_uname = userResult["uname"].str;
            }
            if (userResult.HasField("rank"))
            {
                result.m_rank = userResult["rank"].n1;
            }
            if (userResult.HasField("is_accurate"))
            {
                result.m_is_accurate = userResult["is_accurate"].n1;
            }
            if (userResult.HasField("score"))
            {
                result.m_score = userResult["score"].l;
            }
            if (userResult.HasField("sid"))
            { 
                result.m_sid = userResult["sid"].n1;
            }
            if (userResult.HasField("al_short_name"))
            {
                // The short name goes into both m_al_name and m_al_short_name, so code reading
                // either field gets the same text.
                result.m_al_name = userResult["al_short_name"].str;
                result.m_al_short_name = result.m_al_name;
            }
        }
        return result;
    }

    /// <summary>
    /// Reads only the score unless isAllianceEvent is true. Theme events use that for the user's
    /// alliance total. Alliance events and their ranking rows also need the name, id, rank and
    /// server.
    /// </summary>
    private static AllianceResult ParseAllianceResult(JSONObject allianceResult, bool isAllianceEvent = false)
    {
        AllianceResult result = new AllianceResult();
        if (JSONObject.IsValid(allianceResult))
        {
            result.m_score = allianceResult["score"].l;
            if (isAllianceEvent)
            {
                result.m_al_short_name = allianceResult["al_short_name"].str;
                result.m_aid = allianceResult["aid"].n1;
                result.m_al_name = allianceResult["alname"].str;
                result.m_rank = allianceResult["rank"].n1;
                // is_accurate is the only optional alliance field; when it is absent,
                // m_is_accurate keeps its default.
                if (allianceResult.keys.Contains("is_accurate")) {
                    result.m_is_accurate = allianceResult["is_accurate"].n1;
                }
				
                result.m_sid = allianceResult["sid"].n1;
            }
        }
        return result;
    }

    /// <summary>
    /// sid is required, while name, rank and score are optional. The icon name joins the fixed
    /// prefix 90, a hyphen and ServerModel.GetSerManorResId(sid). For example, if that call
    /// returned 7, the icon name would be "90-7".
    /// </summary>
    private static KindomResult ParseKindomResult(JSONObject kindomResult)
    {
        KindomResult result = new KindomResult();
        if (JSONObject.IsValid(kindomResult))
        {
            result.m_sid = kindomResult["sid"].n1;
            if (kindomResult.keys.Contains("name"))
            {
                result.m_name = kindomResult["name"].str;
            }
            if (kindomResult.keys.Contains("rank"))
            {
                result.m_rank = kindomResult["rank"].n1;
            }
            if (kindomResult.keys.Contains("score"))
            {
                result.m_score = kindomResult["score"].l;
            }
            result.m_icon_name = 90 + "-" + ServerModel.GetSerManorResId(result.m_sid);
        }
        return result;
    }

    /// <summary>
    /// Builds one rule per array element and keeps the server's order.
    /// </summary>
    private static List<ThemeEventScoreRule> ParseScoreRuleList(JSONObject scoreRuleList)
    {
        List<ThemeEventScoreRule> ruleList = new List<ThemeEventScoreRule>();
        for (int i = 0; i < scoreRuleList.list_count; ++i)
        {
            JSONObject rule = scoreRuleList[i];
            ruleList.Add(ParseScoreRule(rule));
        }     
        return ruleList;
    }

    /// <summary>
    /// The doc text is the str of the localization node chosen for the current language. Points are
    /// read as a long and then cast to float.
    /// </summary>
    private static ThemeEventScoreRule ParseScoreRule(JSONObject scoreRuleJson)
    {
        ThemeEventScoreRule scoreRule = new ThemeEventScoreRule();
        scoreRule.m_doc = ParseLocalization(scoreRuleJson["doc"]).str;
        scoreRule.m_points = (float)scoreRuleJson["points"].l;
        return scoreRule;
    }


    /// <summary>
    /// Each ranking row goes through ParseUserResult, so a row missing optional keys keeps the
    /// default values for them.
    /// </summary>
    private static List<UserResult> ParseRankResult(JSONObject userResultList)
    {
        List<UserResult> resultList = new List<UserResult>();
        for (int i = 0; i < userResultList.list_count; ++i)
        {
            JSONObject userResult = userResultList[i];
            resultList.Add(ParseUserResult(userResult));
        }
        return resultList;
    }

    /// <summary>
    /// Rows are parsed with isAllianceEvent true, so every ranking row carries the alliance's name,
    /// id, rank and server, not just its score.
    /// </summary>
    private static List<AllianceResult> ParseAllianceRankResult(JSONObject allianceResultList)
    {
        List<AllianceResult> resultList = new List<AllianceResult>();
        for (int i = 0; i < allianceResultList.list_count; ++i)
        {
            JSONObject allianceResult = allianceResultList[i];
            resultList.Add(ParseAllianceResult(allianceResult, true));
        }
        return resultList;

    }
    /// <summary>
    /// Serves both kingdom ranking rows and the sid_list arrays found inside briefs.
    /// </summary>
    private static List<KindomResult> ParseKindomResultList(JSONObject kindomResultList)
    {
        List<KindomResult> resultList = new List<KindomResult>();
        for (int i = 0; i < kindomResultList.list_count; ++i)
        {
            JSONObject kindomResult = kindomResultList[i];
            resultList.Add(ParseKindomResult(kindomResult));
        }
        return resultList;
    }

    /// <summary>
    /// Turns reward tiers into ThemeEventReward objects, each holding its from/to bounds and its
    /// reward items. A tier counts as reached when its m_to is at most selfScore. With a score of
    /// 600, a tier 0..500 is flagged m_has_get and a tier 501..1000 is not. An invalid reward_list
    /// gives an empty list.
    /// </summary>
    private static List<ThemeEventReward> ParseGoalRewardList(JSONObject reward_list, long selfScore = 0)
    {
        List<ThemeEventReward> goalRewards = new List<ThemeEventReward>();            
        if (JSONObject.IsValid(reward_list))
        {
            for (int i = 0; i < reward_list.list_count; ++i)
            {
                JSONObject goal_reward = reward_list[i];
                ThemeEventReward goalReward = new ThemeEventReward();
                goalReward.m_reward_list = DataUtil.ParseRewardList(goal_reward["reward"]);
                goalReward.m_from = goal_reward["from"].n1;
                goalReward.m_to = goal_reward["to"].n1;
                goalRewards.Add(goalReward);
                // The tier is already in the list, but the list holds the same object, so setting
                // the flag after Add still shows in the result.
                if (goalReward.m_to <= selfScore) {
                    goalReward.m_has_get = true;
                }
            }
        }
        return goalRewards;
    }

    /// <summary>
    /// Reads only wild_id and resolves its icon through ICON_TYPE.WILD. An invalid node leaves both
    /// fields at their defaults.
    /// </summary>
    private static KindomReward ParseKindomReward(JSONObject kindom_reward)
    {
        KindomReward rewards = new KindomReward();         
		if (JSONObject.IsValid(kindom_reward))
        {
            rewards.m_wild_id = kindom_reward["wild_id"].n1;
            rewards.m_icon_name = DataUtil.GetIconName(ICON_TYPE.WILD, rewards.m_wild_id);
        }
        return rewards;
    }
    /// <summary>
    /// Builds the theme event history request but does not send it. key0 carries the user's event
    /// info string, and the request type is the local constant.
    /// </summary>
    public static MdNetParam RequestEventHistory()
    {
        string additionInfo = UserData.GetEventInfo();
        const int TYPE_HISTORY_EVENT = 10;
        MdNetParam mnp = new MdNetParam(Const.s_server_url, "theme_event_history_info_get", TYPE_HISTORY_EVENT);
        mnp.AddParam("key0", additionInfo);

        return mnp;
    }


    /// <summary>
    /// Same request shape as RequestEventHistory, aimed at the alliance theme event history method.
    /// </summary>
    public static MdNetParam RequestAllianceThemeEventHistory()
    {
        string additionInfo = UserData.GetEventInfo();
        const int TYPE_HISTORY_EVENT = 10;
        MdNetParam mnp = new MdNetParam(Const.s_server_url, "al_theme_event_history_info_get", TYPE_HISTORY_EVENT);
        mnp.AddParam("key0", additionInfo);

        return mnp;
    }

    /// <summary>
    /// Same request shape as RequestEventHistory, aimed at the KVK event history method.
    /// </summary>
    public static MdNetParam RequestKVKEventHistory()
    {
        string additionInfo = UserData.GetEventInfo();
        const int TYPE_HISTORY_EVENT = 10;
        MdNetParam mnp = new MdNetParam(Const.s_server_url, "kvk_event_history_info_get", TYPE_HISTORY_EVENT);
        mnp.AddParam("key0", additionInfo);

        return mnp;
    }

    /// <summary>
    /// Returns the parsed history briefs from either the alliance table or the plain theme event
    /// history table. A missing table gives a fresh empty list and leaves the cache alone. When the
    /// table's m_seq_num equals m_history_event_brief_seq, the cached list is returned unchanged.
    /// </summary>
    public static List<ThemeBasicEventBrief> GetHistoryEventBriefList(bool is_alliance_theme = false)
    {
        DataTable data = new DataTable();
        if(is_alliance_theme == true)
        {
            data = DataManager.GetTable("svr_theme_al_event_history_list");
        }else
        {
            data = DataManager.GetTable("svr_theme_event_history_list");
        }
        if (data == null)
        {
            return new List<ThemeBasicEventBrief>();
        }
        if (data.m_seq_num == m_history_event_brief_seq)
        {
            return m_history_brief_list;
        }
        // The sequence number is recorded before parsing, so data that fails IsValid still leaves
        // an empty list cached for that sequence.
        m_history_event_brief_seq = data.m_seq_num;
        m_history_brief_list = new List<ThemeBasicEventBrief>();
        if (JSONObject.IsValid(data.m_data))
        {
            JSONObject history_list = data.m_data;
            for (int i = 0; i < history_list.list_count; ++i)
            {
                ThemeBasicEventBrief brief = new ThemeBasicEventBrief();
                JSONObject event_data = history_list[i];
                if (JSONObject.IsValid(event_data))
                {
                    brief = ParseHistoryEventBrief(event_data);
                    m_history_brief_list.Add(brief);
                }
                // The check runs after the entry is added, so indices 0 through 10 are processed
                // and at most eleven briefs are kept. An invalid entry still uses up its index.
                if (i > (10-1))
                {
                    break;
                }
            }
        }
        return m_history_brief_list;
    }

    /// <summary>
    /// Returns the current theme event brief and parses again only when the table's m_seq_num has
    /// changed. A missing table resets m_brief to a blank, Init-ed brief without updating
    /// m_event_brief_seq.
    /// </summary>
    public static ThemeBasicEventBrief GetEventBrief()
    {
        DataTable data = new DataTable();
        data = DataManager.GetTable("svr_theme_event_list");
        if (data == null)
        {
            m_brief = new ThemeBasicEventBrief();
            m_brief.Init();
            return m_brief;
        }
        if (data.m_seq_num == m_event_brief_seq)
        {
            return m_brief;
        }
        m_event_brief_seq = data.m_seq_num;
        // The brief is reset before parsing, so invalid data gives a blank brief instead of the
        // previous event's.
        m_brief = new ThemeBasicEventBrief();
        m_brief.Init();
        if (JSONObject.IsValid(data.m_data))
        {
            JSONObject event_data = data.m_data;
            m_brief = ParseEventBrief(event_data);
        }
        return m_brief;
    }

    /// <summary>
    /// Same caching rules as GetEventBrief, applied to the alliance table, m_alliance_brief and
    /// m_alliance_event_brief_seq.
    /// </summary>
    public static ThemeBasicEventBrief GetAllianceEventBrief() 
    {
        DataTable data = new DataTable();
        data = DataManager.GetTable("svr_theme_al_event_list");
        if (data == null)
        {
            m_alliance_brief = new ThemeBasicEventBrief();
            m_alliance_brief.Init();
            return m_alliance_brief;
        }
        if (data.m_seq_num == m_alliance_event_brief_seq)
        {
            return m_alliance_brief;
        }
        m_alliance_event_brief_seq = data.m_seq_num;
        m_alliance_brief = new ThemeBasicEventBrief();
        m_alliance_brief.Init();
        if (JSONObject.IsValid(data.m_data))
        {
            JSONObject event_data = data.m_data;
            m_alliance_brief = ParseEventBrief(event_data);
        }
        return m_alliance_brief;
    }

    /// <summary>
    /// Finds the history entry whose basic.id equals id and builds its ranking detail. There is no
    /// cache check here, so every call rebuilds m_rank_detail. The player list always starts with
    /// the user's own row, followed by the rank_result rows in order. That first row comes from
    /// user_result, or is a placeholder with rank 0 when user_result is invalid. If no entry
    /// matches, the returned detail is the one freshly set up by Init.
    /// </summary>
    public static HistoryThemeEventPlayerDetail GetHistoryEventPlayerList(long id)
    {
        DataTable data = new DataTable();
        data = DataManager.GetTable("svr_theme_event_history_list");
        if (data == null)
        {
            return new HistoryThemeEventPlayerDetail();
        }
		m_event_player_seq = data.m_seq_num;
        m_rank_detail = new HistoryThemeEventPlayerDetail();
        m_rank_detail.Init();
        if (JSONObject.IsValid(data.m_data))
        {
            JSONObject history_list = data.m_data;
            for (int i = 0; i < history_list.list_count; ++i)
            {
                // Entries without a valid basic node are skipped before their id is read.
                if (JSONObject.IsValid(history_list[i]["basic"]))
                {
                    if (history_list[i]["basic"]["id"].l == id)
                    {
                        JSONObject data_temp = history_list[i];
                        m_rank_detail.m_event_id = id;
                        // The detail's update time is taken from the event's end time.
                        m_rank_detail.last_update_time = data_temp["basic"]["end"].l;
                        List<HistoryThemeEventPlayerInfo> temp_list = new List<HistoryThemeEventPlayerInfo>();

                        if (JSONObject.IsValid(data_temp) && JSONObject.IsValid(data_temp["result"]["user_result"]))
                        {
                            JSONObject event_data = data_temp["result"]["user_result"];
                            HistoryThemeEventPlayerInfo user_info = ParseThemeEventPlayerInfo(event_data);
                            // A nonzero is_accurate becomes true and 0 becomes false. Only the
                            // user's own row gets this value; ranking rows keep the default.
                            user_info.m_is_accurate = Convert.ToBoolean(event_data["is_accurate"].n1);
                            temp_list.Add(user_info);
                        }
                        else
                        {
                            HistoryThemeEventPlayerInfo user_info = new HistoryThemeEventPlayerInfo();
                            user_info.rank = 0;
                            temp_list.Add(user_info);
                        }
                       
                        if (JSONObject.IsValid(data_temp["result"]["rank_result"]))
                        {
                            JSONObject player_list = data_temp["result"]["rank_result"];
                            for (int j = 0; j < player_list.list_count; ++j)
                            {
                                JSONObject event_data = player_list[j];
                                HistoryThemeEventPlayerInfo player_info = ParseThemeEventPlayerInfo(event_data);
                                temp_list.Add(player_info);
                            }
                        }
                        m_rank_detail.m_player_list = temp_list;
                        JSONObject reward_list = data_temp["reward"]["rank_reward"];
                        m_rank_detail.m_event_rewards_list = ParseRewardDetail(reward_list);
                        // Stops at the first entry with a matching id, so any later entry with the
                        // same id is ignored.
                        break;
                    }
                }
            }
        }
        return m_rank_detail;
    }

    /// <summary>
    /// Alliance version of GetHistoryEventPlayerList with the same list layout. Rows come from
    /// alliance_result and rank_result through ParseThemeEventAllianceInfo, so each row stands for
    /// an alliance, and the placeholder again has rank 0.
    /// </summary>
    public static HistoryThemeEventPlayerDetail GetAllianceHistoryEventAllianceList(long id)
    {
        DataTable data = new DataTable();
        data = DataManager.GetTable("svr_theme_al_event_history_list");
        if (data == null)
        {
            return new HistoryThemeEventPlayerDetail();
        }
        m_event_player_seq = data.m_seq_num;
        m_rank_detail = new HistoryThemeEventPlayerDetail();
        m_rank_detail.Init();
        if (JSONObject.IsValid(data.m_data))
        {
            JSONObject history_list = data.m_data;
            for (int i = 0; i < history_list.list_count; ++i)
            {
                if (JSONObject.IsValid(history_list[i]["basic"]))
                {
                    if (history_list[i]["basic"]["id"].l == id)
                    {
                        JSONObject data_temp = history_list[i];
                        m_rank_detail.m_event_id = id;
                        m_rank_detail.last_update_time = data_temp["basic"]["end"].l;
                        List<HistoryThemeEventPlayerInfo> temp_list = new List<HistoryThemeEventPlayerInfo>();

                        if (JSONObject.IsValid(data_temp) && JSONObject.IsValid(data_temp["result"]["alliance_result"]))
                        {
                            JSONObject event_data = data_temp["result"]["alliance_result"];
                            HistoryThemeEventPlayerInfo user_info = ParseThemeEventAllianceInfo(event_data);
                            user_info.m_is_accurate = Convert.ToBoolean(event_data["is_accurate"].n1);
                            temp_list.Add(user_info);
                        }
                        else
                        {
                            HistoryThemeEventPlayerInfo user_info = new HistoryThemeEventPlayerInfo();
                            user_info.rank = 0;
                            temp_list.Add(user_info);
                        }

                        if (JSONObject.IsValid(data_temp["result"]["rank_result"]))
                        {
                            JSONObject player_list = data_temp["result"]["rank_result"];
                            for (int j = 0; j < player_list.list_count; ++j)
                            {
                                JSONObject event_data = player_list[j];
                                HistoryThemeEventPlayerInfo player_info = ParseThemeEventAllianceInfo(event_data);
                                temp_list.Add(player_info);
                            }
                        }
                        m_rank_detail.m_player_list = temp_list;
                        JSONObject reward_list = data_temp["reward"]["rank_reward"];
                        m_rank_detail.m_event_rewards_list = ParseRewardDetail(reward_list);
                        break;
                    }
                }
            }
        }
        return m_rank_detail;
    }

    /// <summary>
    /// Returns member contributions from the plain theme event table, cached by m_event_member_seq.
    /// If the contribution node is missing, an empty list is cached for that sequence.
    /// </summary>
    public static List<ThemeAlMember> GetThemeEventAlMember()
    {
        DataTable data = new DataTable();
        data = DataManager.GetTable("svr_theme_event_list");
        if(data == null)
        {
            return new List<ThemeAlMember>();
        }
        if(data.m_seq_num == m_event_member_seq)
        {
            return m_member_list;
        }
        m_event_member_seq = data.m_seq_num;
        m_member_list = new List<ThemeAlMember>();
        if(JSONObject.IsValid(data.m_data))
        {
            JSONObject event_data = data.m_data;
            if(JSONObject.IsValid(event_data["result"]["alliance_contribution"]))
            {
                m_member_list = ParseAllianceContribution(event_data["result"]["alliance_contribution"]);
            }
        }
        return m_member_list;
    }

    /// <summary>
    /// Keeps only members whose score is above 0; for example, scores of 0 and 120 give a single
    /// entry. The uid is read as a long into m_id.
    /// </summary>
    public static List<ThemeAlMember> ParseAllianceContribution(JSONObject contributionList)
    {
        List<ThemeAlMember> themeMemberList = new List<ThemeAlMember>();
        for (int i = 0; i < contributionList.list_count; ++i)
        {
            JSONObject contribution = contributionList[i];
			if (contribution["score"].l > 0) {
                ThemeAlMember themeMember = new ThemeAlMember();
                themeMember.m_id = contribution["uid"].l;
                themeMember.m_name = contribution["uname"].str;
                themeMember.m_score = contribution["score"].l;
                themeMemberList.Add(themeMember);
            }
        }
        return themeMemberList;
    }

    /// <summary>
    /// Unlike ParseAllianceContribution, this applies no score filter. Every row becomes a
    /// UserResult with the player's id and name, the alliance id from "alid" and the alliance nick
    /// from "alnick".
    /// </summary>
    public static List<UserResult> ParseKindomContribution(JSONObject contributionList)
    {
        List<UserResult> themeMemberList = new List<UserResult>();
        for (int i = 0; i < contributionList.list_count; ++i)
        {
            JSONObject contribution = contributionList[i];
            UserResult member  = new UserResult();
            member.m_uid = contribution["uid"].n1;
            member.m_uname = contribution["uname"].str;
            member.m_aid = contribution["alid"].n1;
            member.m_al_short_name = contribution["alnick"].str;
            member.m_score = contribution["score"].l;
            themeMemberList.Add(member);
        }
        return themeMemberList;
    }

    /// <summary>
    /// Picks a table by event type, then decides whether the event's entry point should be
    /// displayed and which time it counts down to. An event_type not in the switch never replaces
    /// the freshly built table. The status starts as Init sets it and is returned unchanged when
    /// the table is missing.
    /// </summary>
    public static ThemeEventStatusDetail GetThemeEventStatus(int event_type)
    {
        DataTable data = new DataTable();
        switch (event_type)
        {
            case ThemeEventType.THEMEEVENT:
                data = DataManager.GetTable("svr_theme_event_list");
                break;
            case ThemeEventType.ALLIANCETHEMEEVENT:
                data = DataManager.GetTable("svr_theme_al_event_list");
                break;
            case ThemeEventType.KVKEVENT:
                data = DataManager.GetTable("svr_kvk_event_list");
                break;
        }
        ThemeEventStatusDetail status = new ThemeEventStatusDetail();
        status.Init();
        if (data == null)
        {
            return status;
        }
        if (JSONObject.IsValid(data.m_data))
        {
            JSONObject brief = data.m_data["basic"];
            status.m_status = (ThemeEventStatus)brief["status"].n1;
            status.m_should_display = false;
            status.m_event_id = brief["id"].l;
            // && binds tighter than ||, so this reads as INVAILD, or END with game time past
            // main_button_end. An ended event stays displayed until main_button_end passes. With
            // main_button_end at 1000, a game time of 900 keeps it shown and 1001 hides it.
            if (status.m_status == ThemeEventStatus.INVAILD ||
           status.m_status == ThemeEventStatus.END && TimerManager.GameTime() > brief["main_button_end"].l)
            {
                return status;
            }
            status.m_should_display = true;
            // FORECAST counts toward the begin time. Every other displayed status, END included,
            // counts toward the end time.
            if (status.m_status == ThemeEventStatus.FORECAST)
            {
                status.m_nearest_time = brief["begin"].l;
            }
            else
            {
                status.m_nearest_time = brief["end"].l;
            }
        }
        return status;
    }

    /// <summary>
    /// Runs the same display check as GetThemeEventStatus, but m_nearest_time follows each stage:
    /// begin for FORECAST, end for GOING and main_button_end for END. Any other displayed status
    /// leaves the value that Init set.
    /// </summary>
    public static ThemeEventStatusDetail GetThemeEventDataFreshStatus(int event_type)
    {
        DataTable data = new DataTable();
        switch (event_type)
        {
            case ThemeEventType.THEMEEVENT:
                data = DataManager.GetTable("svr_theme_event_list");
                break;
            case ThemeEventType.ALLIANCETHEMEEVENT:
                data = DataManager.GetTable("svr_theme_al_event_list");
                break;
            case ThemeEventType.KVKEVENT:
                data = DataManager.GetTable("svr_kvk_event_list");
                break;
        }
        ThemeEventStatusDetail status = new ThemeEventStatusDetail();
        status.Init();
        if (data == null)
        {
            return status;
        }
        if (JSONObject.IsValid(data.m_data))
        {
            JSONObject brief = data.m_data["basic"];
            status.m_status = (ThemeEventStatus)brief["status"].n1;
            status.m_should_display = false;
            status.m_event_id = brief["id"].l;
            if (status.m_status == ThemeEventStatus.INVAILD ||
           status.m_status == ThemeEventStatus.END && TimerManager.GameTime() > brief["main_button_end"].l)
            {
                return status;
            }
            status.m_should_display = true;
            if (status.m_status == ThemeEventStatus.FORECAST)
            {
                status.m_nearest_time = brief["begin"].l;
            }else if(status.m_status == ThemeEventStatus.GOING)
            {
                status.m_nearest_time = brief["end"].l;
            }else if(status.m_status == ThemeEventStatus.END)
            {
                status.m_nearest_time = brief["main_button_end"].l;
            }
        }
        return status;
    }

    /// <summary>
    /// Returns true only when the current theme event table's basic.id equals id; every other path
    /// returns false.
    /// </summary>
    public static bool IsThemeEventActive(long id)
    {
        DataTable data = new DataTable();
        data = DataManager.GetTable("svr_theme_event_list");
        if(data == null)
        {
            return false;
        }
        bool has_theme_event = false;
        if(JSONObject.IsValid(data.m_data))
        {
            JSONObject brief = data.m_data["basic"];
            if(brief["id"].l == id)
            {
                return true;
            }
        }
        return has_theme_event;
    }

    /// <summary>
    /// Reads one user ranking row. All keys are read without a check, and rank is narrowed from
    /// long to int.
    /// </summary>
    private static HistoryThemeEventPlayerInfo ParseThemeEventPlayerInfo(JSONObject event_data)
    {
        HistoryThemeEventPlayerInfo rank_info = new HistoryThemeEventPlayerInfo();
        rank_info.m_al_short_name = event_data["al_short_name"].str;
        rank_info.m_name = event_data["uname"].str;
        rank_info.m_uid = event_data["uid"].l;
        rank_info.m_sid = event_data["sid"].l;
        rank_info.rank = (int)event_data["rank"].l;
        
        return rank_info;
    }

    /// <summary>
    /// Fills the player row type with alliance data: aid goes into m_uid, and alname goes into both
    /// m_name and m_al_name. Lists built for players can therefore show alliances without change.
    /// </summary>
    private static HistoryThemeEventPlayerInfo ParseThemeEventAllianceInfo(JSONObject event_data)
    {
        HistoryThemeEventPlayerInfo rank_info = new HistoryThemeEventPlayerInfo();
        rank_info.m_al_short_name = event_data["al_short_name"].str;
        rank_info.m_al_name = event_data["alname"].str;
        rank_info.m_name = event_data["alname"].str;
        rank_info.m_uid = event_data["aid"].l;
        rank_info.m_sid = event_data["sid"].l;
        rank_info.rank = (int)event_data["rank"].l;
        return rank_info;
    }

    /// <summary>
    /// Parses a history brief, in which is_kingdom, sid_list and show_rank_score are optional.
    /// event_ui is stored as m_icon_name. The title comes only from the localization key for the
    /// configured language plus one. If that key is missing, m_name keeps its Init value, because
    /// this method has no fallback to "1".
    /// </summary>
    private static ThemeBasicEventBrief ParseHistoryEventBrief(JSONObject event_data)
    {
        JSONObject brief = event_data["basic"];
        ThemeBasicEventBrief theme_brief = new ThemeBasicEventBrief();
        theme_brief.Init();
        if (JSONObject.IsValid(brief))
        {
            theme_brief.m_id = brief["id"].l;
            theme_brief.m_icon_name = brief["event_ui"].l;
            theme_brief.m_begin_time = brief["begin"].l;
            theme_brief.m_end_time = brief["end"].l;
			if (brief.HasField("is_kingdom"))
			{
                // Only the value 1 sets m_has_multi_kindom; any other value leaves the Init
                // default.
                int is_kingdom = brief["is_kingdom"].n1;
                if (is_kingdom == 1)
                {
                    theme_brief.m_has_multi_kindom = true;
                }
			}
            // The localization key is the configured language plus one: config 0 maps to "1", 1
            // maps to "2", and so on.
            int languageInt = ConfigUtil.GetIntField(ConfigType.LANGUAGE);
            languageInt = languageInt + 1;
            JSONObject localization = event_data["localization"];
            if (localization.HasField(languageInt.ToString()))
            {
                theme_brief.m_name = localization[languageInt.ToString()]["title"].str;
            }
            if (brief.HasField("sid_list"))
            {
                theme_brief.m_sid_list = ParseKindomResultList(brief["sid_list"]);
            }

            if (brief.HasField("show_rank_score"))
            {
                theme_brief.m_show_rank_score = brief["show_rank_score"].n1 == 1 ? true : false;
            }
        }
        return theme_brief;
    }

    /// <summary>
    /// Parses the current event's brief from basic. Unlike the history parser, it also reads status
    /// and main_button_end, and it reads is_kingdom without a HasField check. The title uses the
    /// same language key lookup with no fallback.
    /// </summary>
    private static ThemeBasicEventBrief ParseEventBrief(JSONObject event_data)
    {
        JSONObject brief = event_data["basic"];
        ThemeBasicEventBrief theme_brief = new ThemeBasicEventBrief();
        theme_brief.Init();
        if (JSONObject.IsValid(brief))
        {
            theme_brief.m_id = brief["id"].l;
            theme_brief.m_icon_name = brief["event_ui"].l;
            theme_brief.m_begin_time = brief["begin"].l;
            theme_brief.m_end_time = brief["end"].l;
            theme_brief.m_status = (ThemeEventStatus)brief["status"].l;
            theme_brief.m_button_end = brief["main_button_end"].l;
            int is_kingdom = brief["is_kingdom"].n1;
            if (is_kingdom == 1)
            {
                theme_brief.m_has_multi_kindom = true;
            }
            int languageInt = ConfigUtil.GetIntField(ConfigType.LANGUAGE);
            languageInt = languageInt + 1;
            JSONObject localization = event_data["localization"];
            if (localization.HasField(languageInt.ToString()))
            {
                theme_brief.m_name = localization[languageInt.ToString()]["title"].str;
            }
        }
        return theme_brief;
    }

    /// <summary>
    /// Parses tiers the same way as ParseGoalRewardList but makes no score comparison, so m_has_get
    /// is never set here. The history getters use it for rank rewards.
    /// </summary>
    private static List<ThemeEventReward> ParseRewardDetail(JSONObject reward_list)
    {
        List<ThemeEventReward> goalRewards = new List<ThemeEventReward>();
        if (JSONObject.IsValid(reward_list))
        {
            for (int i = 0; i < reward_list.list_count; ++i)
            {
                JSONObject goal_reward = reward_list[i];
                ThemeEventReward goalRewardd = new ThemeEventReward();
                int from  = goal_reward["from"].n1;
                int to = goal_reward["to"].n1;

                goalRewardd.m_reward_list = DataUtil.ParseRewardList(goal_reward["reward"]);
                goalRewardd.m_from = from;
                goalRewardd.m_to = to;
                goalRewards.Add(goalRewardd);
            }
        }
        return goalRewards;
    }

    /// <summary>
    /// Looks up the configured language plus one as a key; for example, config 2 looks up "3". When
    /// that key is absent, it returns the "1" entry, and the caller then reads fields from the
    /// returned node.
    /// </summary>
    private static JSONObject ParseLocalization(JSONObject localization)
    {
        int languageInt = ConfigUtil.GetIntField(ConfigType.LANGUAGE);
        languageInt = languageInt + 1;
        if (localization.HasField(languageInt.ToString()))
        {
            return localization[languageInt.ToString()];
        }
        return localization["1"];
    }

    /// <summary>
    /// Builds a "send_event_score" request with uid as key0, score as key1 and request type 0; it
    /// is returned unsent.
    /// </summary>
    public static MdNetParam RequestDonateScore(int uid, int score)
    {
        MdNetParam mnp = new MdNetParam(Const.s_server_url, "send_event_score", 0);
        mnp.AddParam("key0", uid);
        mnp.AddParam("key1", score);
        return mnp;
    }

    /// <summary>
    /// Returns a label only for the theme and alliance theme types; KVK and any other value give an
    /// empty string.
    /// </summary>
    public static string GetEventTypeTitle(int event_type)
    {
        string type_tile = string.Empty;
        switch (event_type)
        {
            case ThemeEventType.THEMEEVENT:
                type_tile = DocmData.GetLabel(65077);
                break;
            case ThemeEventType.ALLIANCETHEMEEVENT:
                type_tile = DocmData.GetLabel(65110);
                break;
        }
        return type_tile;
    }

    /// <summary>
    /// Parses the KVK history with no cache, so it runs again on every call. It keeps the same cap
    /// of eleven entries as GetHistoryEventBriefList. Each entry gets its brief and its kingdom
    /// ranking, with names resolved through that entry's own sid_list.
    /// </summary>
    public static List<KVKHistoryDetail> GetKvkHistoryInfo()
    {
        DataTable data = new DataTable();
        data = DataManager.GetTable("svr_kvk_event_history_list");
        List<KVKHistoryDetail> ret = new List<KVKHistoryDetail>();
        if (data == null)
        {
            return ret;
        }
        if (JSONObject.IsValid(data.m_data))
        {
            JSONObject history_list = data.m_data;
            for (int i = 0; i < history_list.list_count; ++i)
            {
                KVKHistoryDetail detail = new KVKHistoryDetail();
                JSONObject event_data = history_list[i];
                if (JSONObject.IsValid(event_data))
                {
                    detail.m_history_brief = ParseHistoryEventBrief(event_data);
                    detail.m_result = ParseKindomResultList(event_data["result"]["rank_result"]);
                    for(int j = 0; j < detail.m_result.Count; j++){
                        detail.m_result[j].m_name = GetSvrNameBySid(detail.m_history_brief.m_sid_list, detail.m_result[j].m_sid);
                    }
                    ret.Add(detail);
                }
                if (i > (10 - 1))
                {
                    break;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Reads the participating kingdoms from basic.sid_list, but only while the status is GOING or
    /// FORECAST. Any other status, a missing table or a missing basic node gives an empty list.
    /// </summary>
    public static List<KindomResult> GetKvkKindomsList()
    {
        List<KindomResult> result = new List<KindomResult>();
        DataTable data = DataManager.GetTable("svr_kvk_event_list");
        if (data == null)
        {
            return result;
        }
        PlayerDetail player = PlayerModel.GetSelfPlayerDetail();
        int selfKindomId = player.m_kindom_id;
        if (JSONObject.IsValid(data.m_data))
        {
            JSONObject event_data = data.m_data;
            if(event_data.HasField("basic"))
            {
                if(event_data["basic"]["status"].n1 == (int)ThemeEventStatus.GOING || event_data["basic"]["status"].n1 == (int)ThemeEventStatus.FORECAST)
                {
                    result = ParseKindomResultList(event_data["basic"]["sid_list"]);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the live list rather than a copy, so a later SetKvkKindomIdList call clears and
    /// refills the list that earlier callers hold.
    /// </summary>
    public static List<int> GetKvkKindomIdList()
    {
        return m_kvk_kindomid_list;
    }

    /// <summary>
    /// The list is cleared first, so when the event is neither GOING nor FORECAST it ends up empty.
    /// </summary>
    public static void SetKvkKindomIdList()
    {
        m_kvk_kindomid_list.Clear();
        List<KindomResult> svrList = GetKvkKindomsList();
        foreach(KindomResult svr in svrList)
        {
            m_kvk_kindomid_list.Add(svr.m_sid);
        }
    }

    /// <summary>
    /// Searches the list in order and returns the first matching sid's name. If the sid is absent
    /// or the list is empty, it returns an empty string.
    /// </summary>
    public static string GetSvrNameBySid(List<KindomResult> kingdom_list, int sid)
    {
        foreach (var kingdom in kingdom_list)
        {
            if (kingdom.m_sid == sid)
            {
                return kingdom.m_name;
            }
        }
        return string.Empty;
    }


    /// <summary>
    /// The caller's own kingdom never counts as an enemy, even when it appears in the list. Any
    /// other server counts only if it is in m_kvk_kindomid_list, which stays empty until
    /// SetKvkKindomIdList has run.
    /// </summary>
    public static bool IsEnemiesCity(int server_id)
    {
        List<int> server_list = GetKvkKindomIdList();
        if(server_id == UserData.GetKindomId())
        {
            return false;
        }
        int count = server_list.Count;
        for(int i=0; i<count; i++)
        {
            if(server_list[i] == server_id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Resets the status to -1 first, so a missing table, invalid data or missing basic node leaves
    /// "no status" instead of an older value.
    /// </summary>
    public static void SetKvkStatus(Hashtable map)
    {
        DataTable data = new DataTable();
        data = DataManager.GetTable("svr_kvk_event_list");
        m_has_kvk_status = -1;
        if (data != null)
        {
            if (JSONObject.IsValid(data.m_data))
            {
                JSONObject event_data = data.m_data;
                if (event_data.HasField("basic"))
                {
					m_has_kvk_status = event_data["basic"]["status"].n1;

                }
            }
        }
    }
    public static int GetKvkStatus()
    {
        return m_has_kvk_status;
    }

    /// <summary>
    /// Returns true only for FORECAST or GOING. The unset value -1 and any other status give false.
    /// </summary>
    public static bool HasKvkEvent() {
        return m_has_kvk_status == (int)ThemeEventStatus.FORECAST || m_has_kvk_status == (int)ThemeEventStatus.GOING;
    }

}
