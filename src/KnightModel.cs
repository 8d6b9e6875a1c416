/*
 * Builds knight views from the player's knight JSON, where each knight is a positional array of
 * id, status, position id, total exp and action id. These are joined with static tables: GameData
 * supplies exp thresholds, position buffs and the max level, and DocmData supplies names and
 * position text. ParseKnight is the hub: it derives level from total exp, then current exp, cost
 * of the next level, salary, name, icons and buffs. Position queries pair each GameData position
 * with the knight that holds it through GetKnightByPositonId. Nothing is cached, so every call
 * re-reads UserData and the tables.
 */
using System.Collections.Generic;

public class KnightModel
{
    /// <summary>
    /// Builds display data from the id and level the caller passes, without reading the player's
    /// knight JSON. Outside release builds the name is prefixed with the id, for example "12-"
    /// followed by the name.
    /// </summary>
    public static KnightBrief GetKnightBrief(int id, int level)
    {
        KnightBrief knight_brief = new KnightBrief();
        knight_brief.m_id = id;
        knight_brief.m_name = KnightModel.GetKnightName(id);
        if (!Const.IS_RELEASE)
        {
            knight_brief.m_name = knight_brief.m_id.ToString() + "-" + knight_brief.m_name;
        }
        knight_brief.m_level = level;
        knight_brief.m_icon_name = DataUtil.GetIconName(ICON_TYPE.KNIGHT_ICON_BIG, knight_brief.m_id);
        knight_brief.m_icon_name_small = DataUtil.GetIconName(ICON_TYPE.KNIGHT_ICON_SMALL, knight_brief.m_id);
        return knight_brief;
    }

    /// <summary>
    /// The lookup key is series*1000+id as a string, so id 12 in series 3 matches table id "3012".
    /// When nothing matches or the table is empty, that key string itself is returned, so a missing
    /// entry shows as a number rather than a blank label.
    /// </summary>
    public static string GetKnightName(int id, int series = 0)
    {
        List<DocmBaseData.Knight> knight_list = DocmData.GetKnightDict();
        if (null != knight_list && knight_list.Count > 0)
        {
            for (int i = 0; i < knight_list.Count; i ++ )
            {
                DocmBaseData.Knight target_knight = knight_list[i];
                if (target_knight.id == (series * 1000 + id).ToString())
                {
                    return knight_list[i].name;
                }
            }
        }
        return (series * 1000 + id).ToString();
    }


    /// <summary>
    /// 获取指定持有球下一级需要花费的经验值
    /// </summary>
    /// <param name="hero_level">指定球的当前等级</param>
    /// <returns>总需要</returns>
    public static int GetKnightNextLevelExp(int hero_level)
    {
        // Entry i of the exp table holds the cumulative exp needed to reach level i, so the cost
        // of the next level is the difference between neighbouring entries. For example,
        // thresholds 0, 100 and 250 give a level-1 knight a cost of 150. At or above max level, or
        // with no table, int.MaxValue is returned as "never". The method relies on the table
        // having an entry for every level up to the max.
        int nextExp = int.MaxValue;
        List<GameBaseData.KnightExp> knight_exp_list = GameData.GetKnightExpList();
        if (null != knight_exp_list && knight_exp_list.Count > 0
            && hero_level < GetKnightMaxLevel())
        {
            GameBaseData.KnightExp kExp = knight_exp_list[hero_level + 1];
            nextExp = (int)kExp.a0 - (int)knight_exp_list[hero_level].a0;
        }
        return nextExp;
    }

    /// <summary>
    /// 获取指定持有球在指定球位上的名称
    /// </summary>
    /// <param name="id">指定球位id</param>
    /// <returns>球位名称</returns>
    public static string GetKnightPosName(int id)
    {
        // Position ids are 1-based while the docs list is 0-based, so id 3 reads entry 2. Ids
        // outside the list give an empty string.
        List<DocmBaseData.KnightPosition> KnightPositionList = DocmData.GetKnightPositionDict();
        int pos_index = id - 1;
        if (pos_index >= 0 && KnightPositionList.Count > pos_index)
        {
            return KnightPositionList[pos_index].name;
        }
        return string.Empty;
    }

    /// <summary>
    /// 获取未被装配的球
    /// </summary>
    /// <returns>未被装配球的列表</returns>
    public static List<KnightDetail> GetUnAssignKnightList()
    {
        // A status element [1] of 0 marks a knight that holds no position. The result is sorted by
        // total exp descending, then by id ascending, so the most experienced free knight comes
        // first.
        List<KnightDetail> unassign_list = new List<KnightDetail>();
        JSONObject knight_json = UserData.GetKnightJson();

        if (JSONObject.IsValid(knight_json))
        {
            for (int i = 0; i < knight_json.list_count; i++)
            {
                if ((int)knight_json[i][1].l == 0)
                {
                    unassign_list.Add(ParseKnight(knight_json[i]));
                }
            }
        }
        unassign_list.Sort((x, y) =>
        {
            if (x.m_total_exp != y.m_total_exp)
                return y.m_total_exp.CompareTo(x.m_total_exp);
            return x.m_id.CompareTo(y.m_id);
        });
        return unassign_list;
    }

    public static bool HasUnMarchKnight()
    {
        // Returns true as soon as any knight's status differs from MARCH. An empty or invalid
        // knight JSON gives false.
        List<KnightDetail> knightList = new List<KnightDetail>();
        JSONObject knight_json = UserData.GetKnightJson();

        if (JSONObject.IsValid(knight_json))
        {
            for (int i = 0; i < knight_json.list_count; i++)
            {
                if ((int)knight_json[i][1].l != (int)GameConstDefine.KNIGHT_ASSIGN_STATUS.MARCH)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 获取已被装配的球
    /// </summary>
    /// <returns>已被装配球的列表</returns>
    public static List<KnightDetail> GetAssignKnightList()
    {
        // Keeps the JSON's own order; unlike the unassigned list, no sort is applied.
        List<KnightDetail> assign_list = new List<KnightDetail>();
        JSONObject knight_json = UserData.GetKnightJson();

        if (JSONObject.IsValid(knight_json))
        {
            for (int i = 0; i < knight_json.list_count; i++)
            {
                // 根据Excel表的description的定义，球状态字段有三个值，为0 or 2 or 4。2表示正在被装配
           
                if ((int)knight_json[i][1].l == (int)GameConstDefine.KNIGHT_ASSIGN_STATUS.ASSIGNED)
                {
                    assign_list.Add(ParseKnight(knight_json[i]));
                }
            }
        }
        return assign_list;
    }

    /// <summary>
    /// 是否是合法Id
    /// </summary>
    /// <param name="id">knightId</param>
    public static bool IsValidId(int id)
    {
        // Zero counts as valid and only negative ids fail, which keeps the -1 marker from
        // GetKnightByPositonId invalid.
        if (id >= 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 各持有球种类
    /// </summary>
    /// <returns>持有球列表</returns>
    public static List<KnightDetail> GetKnightList()
    {
        List<KnightDetail> knight_list = new List<KnightDetail>();
        JSONObject knight_json = UserData.GetKnightJson();
        if (JSONObject.IsValid(knight_json))
        {
            for (int i = 0; i < knight_json.list_count; i++)
            {
                knight_list.Add(ParseKnight(knight_json[i]));
            }
        }
        // Knights at or above max level sort after all others. The rest are ordered by total exp
        // descending, with id ascending breaking ties.
        int knight_max_level = GetKnightMaxLevel();
        knight_list.Sort((x, y) =>
        {
            if (x.m_level >= knight_max_level)
            {
                x.m_total_exp = -1;
                x.m_level = 0;
            }
            if (y.m_level >= knight_max_level)
            {
                y.m_total_exp = -1;
                y.m_level = 0;
            }
            if (y.m_total_exp == x.m_total_exp)
            {
                return x.m_id.CompareTo(y.m_id);
            }
            return y.m_total_exp.CompareTo(x.m_total_exp);
        });
        return knight_list;
    }

	public static KnightDetail GetKnightDetail(int knight_id)
	{
		// The id doubles as the array index. The entry at index knight_id is used only if its own
		// id element equals knight_id; otherwise a fresh KnightDetail is returned.
		KnightDetail konight_detail = new KnightDetail();
		JSONObject knight_json = UserData.GetKnightJson();
		if(JSONObject.IsValid(knight_json))
		{
			if(knight_json.list_count > knight_id)
			{
				if(knight_json[knight_id][0].l == knight_id)
				{
					konight_detail = ParseKnight(knight_json[knight_id]);
				}
			}

		}
		return konight_detail;
	}


    /// <summary>
    /// 转换Knight
    /// </summary>
    /// <param name="data">包含一个球信息的json</param>
    /// <returns>KnightDetail</returns>
    private static KnightDetail ParseKnight(JSONObject data)
    {
        // Requires an array-typed element; object or invalid data yields an unfilled KnightDetail.
        // The order of steps matters: level must come from total exp before current exp,
        // next-level cost and salary, because all three take the level.
        KnightDetail knight = new KnightDetail();
        if (null != data && JSONObject.IsValid(data) && data.type == JSONObject.Type.ARRAY)
        {
            knight.m_id = (int)data[0].l;
            knight.m_status = (int)data[1].l;
            knight.m_pos_id = (int)data[2].l;
            knight.m_total_exp = (int)data[3].l;
            knight.m_action_id = data[4].l;
            knight.m_level = KnightExpToLevel(knight.m_total_exp);
            knight.m_cur_exp = GetCurLevelExp(knight.m_total_exp, knight.m_level);
            knight.m_level_up_exp = GetKnightNextLevelExp(knight.m_level);
            knight.m_salary = GetKnightSalary(knight.m_level);
            knight.m_name = GetKnightName(knight.m_id);
            if (!Const.IS_RELEASE)
            {
                knight.m_name = knight.m_id.ToString() + "-" + knight.m_name;
            }
            knight.m_icon_name = DataUtil.GetIconName(ICON_TYPE.KNIGHT_ICON_BIG, knight.m_id);
            knight.m_icon_name_small = DataUtil.GetIconName(ICON_TYPE.KNIGHT_ICON_SMALL, knight.m_id);

            // Every knight gets the buff list of the single GameData knight entry, scaled by its
            // own level in ParseKnightAttackBuff. If that lookup fails, the list stays empty
            // rather than null.
            knight.m_march_buff_brief = new List<KnightBuffBrief>();
            GameBaseData.Knight GameDataKnight = new GameBaseData.Knight();
            if (GameData.TryGetKnight(ref GameDataKnight))
            {
                List<GameBaseData.Buff> knight_base_data_buff_list = GameDataKnight.b;
                if (null != knight_base_data_buff_list)
                {
                    for (int i = 0; i < knight_base_data_buff_list.Count; i++)
                    {
                        knight.m_march_buff_brief.Add(ParseKnightAttackBuff(knight_base_data_buff_list[i], knight.m_level));
                    }
                }
            }

            // m_can_level_up is true only below max level, the same bound below which
            // GetKnightNextLevelExp returns a real cost.
            knight.m_can_level_up = false;
            if (knight.m_level < GetKnightMaxLevel())
            {
                knight.m_can_level_up = true;
            }

            knight.m_is_assigned = false;
            if (knight.m_status == 2)
            {
                knight.m_is_assigned = true;
            }
        }
        return knight;
    }

    private static KnightBuffBrief ParseKnightAttackBuff(GameBaseData.Buff buff, int level)
    {
        KnightBuffBrief knightBuffBrief = new KnightBuffBrief();
        // The base value is list[1] times level, raised by the player's BT_WG_KNI_PRO total in
        // parts per ten thousand. For example, base 20 at level 3 with a total of 500 gives 60 ×
        // 1.05 = 63. The float is truncated to int before GetBuffRewardRealVal converts it, so
        // fractions are dropped at that step.
        knightBuffBrief.m_id = buff.list[0];
        knightBuffBrief.m_num = buff.list[1] * level * (1.0f + BuffModel.GetTotalBuff((int)GameConstDefine.BUFF_TYPE.BT_WG_KNI_PRO, true) / 10000.0f);
        knightBuffBrief.m_num = DataUtil.GetBuffRewardRealVal((int)BUFF_REAL_VAL_TYPE.BRVT_ALL, (int)knightBuffBrief.m_num);
        return knightBuffBrief;
    }
    /// <summary>
    /// 各球位信息
    /// </summary>
    /// <returns>球位列表</returns>
    public static List<KnightPosition> GetKnightPositionList()
    {
        // Produces one entry per key of the GameData position dictionary, in its enumeration
        // order. Each entry is built by GetKnightPosition, which re-reads the knight JSON every
        // time.
        List<KnightPosition> knight_position_list = new List<KnightPosition>();
        Dictionary<int, GameBaseData.KnightPos> knight_position_dict = GameData.GetKnightPosDict();
        foreach (KeyValuePair<int, GameBaseData.KnightPos> kv in knight_position_dict)
        {
            int pos_id = kv.Key;
            knight_position_list.Add(GetKnightPosition(pos_id));
        }
        return knight_position_list;
    }

    /// <summary>
    /// 指定球位信息
    /// </summary>
    /// <returns>球位信息</returns>
    public static KnightPosition GetKnightPosition(int id)
    {
        // An id unknown to GameData returns a bare KnightPosition with nothing set. The docs entry
        // is looked up with id - 1, the same 1-based to 0-based shift used in GetKnightPosName.
        GameBaseData.KnightPos knight_pos = new GameBaseData.KnightPos();
        KnightPosition knight_position = new KnightPosition();

        if (GameData.TryGetKnightPosById(id, ref knight_pos))
        {
            knight_position.m_id = id;
            int descid = id - 1;
            DocmBaseData.KnightPosition docm_position = new DocmBaseData.KnightPosition();
            if (DocmData.TryKnightPositionById(descid, ref docm_position))
            {
                knight_position.m_name = docm_position.name;
            }
            if (!Const.IS_RELEASE)
            {
                knight_position.m_name = knight_position.m_id.ToString() + "-" + knight_position.m_name;
            }
            string str =docm_position.desc;

            knight_position.m_buff_list = new List<KnightBuffBrief>();
            // 获取已经安置的球

            KnightDetail knight = GetKnightByPositonId(id);
            // GetKnightByPositonId marks a vacant position with knight id -1.
            if (knight.m_id != -1)
            {
                knight_position.m_is_assigned = true;
                knight_position.m_assigned_knight_detail = knight;

                if (knight.m_level > 0)
                {
                    
                    // Per-level buff lists are stored 0-based, so a level-3 knight reads b0[2]. A
                    // level-0 knight in a position contributes no buffs.
                    GameBaseData.BuffList knight_base_data_buff_list = knight_pos.b.b0[knight.m_level - 1];
                    for (int i = 0; i < knight_base_data_buff_list.list.Count; i++)
                    {
                        knight_position.m_buff_list.Add(ParseKnightBuff(knight_base_data_buff_list.list[i]));
                    }
                }
            }
            else
            {
                knight_position.m_is_assigned = false;
            }

           // The description always uses the first level's entry and only its first buff, whoever
           // holds the position. It is scaled by the same BT_WG_KNI_PRO bonus and converted using
           // that buff's own type from list[3]. With no levels or a null list, the fixed text
           // "0.5" is shown instead.
           GameBaseData.BuffList knight_desc_data_buff = new GameBaseData.BuffList();
           if(knight_pos.b.b0.Count > 0)
               knight_desc_data_buff = knight_pos.b.b0[0];
           if (null != knight_desc_data_buff.list)
           {
               float cur_knight_position_buff_val;
               GameBaseData.Buff cur_knight_position_buff = knight_desc_data_buff.list[0];
               cur_knight_position_buff_val = cur_knight_position_buff.list[1] * (1 + BuffModel.GetTotalBuff((int)GameConstDefine.BUFF_TYPE.BT_WG_KNI_PRO, true) / 10000.0f);
               cur_knight_position_buff_val = DataUtil.GetBuffRewardRealVal(knight_desc_data_buff.list[0].list[3], (int)cur_knight_position_buff_val);
               knight_position.m_desc = DocmData.GetEscLabel(str, cur_knight_position_buff_val.ToString());
           }
           else
           {
               knight_position.m_desc = DocmData.GetEscLabel(str, "0.5");
           }
        }
        return knight_position;
    }

    private static KnightBuffBrief ParseKnightBuff(GameBaseData.Buff knight_buff)
    {
        // list holds id, value, time and type at positions 0 to 3. Unlike the march buff, the
        // value is not multiplied by level, and the conversion is chosen by the buff's own type
        // rather than BRVT_ALL.
        KnightBuffBrief knightBuffBrief = new KnightBuffBrief();
        knightBuffBrief.m_id = knight_buff.list[0];
        knightBuffBrief.m_num = knight_buff.list[1] * (1 + BuffModel.GetTotalBuff((int)GameConstDefine.BUFF_TYPE.BT_WG_KNI_PRO, true) / 10000.0f);
        knightBuffBrief.m_time = knight_buff.list[2];
        knightBuffBrief.m_type = knight_buff.list[3];
        knightBuffBrief.m_num = DataUtil.GetBuffRewardRealVal(knightBuffBrief.m_type, (int)knightBuffBrief.m_num);
        return knightBuffBrief;
    }

    private static KnightDetail GetKnightByPositonId(int position)
    {
        // Returns the first knight whose position element [2] equals the given position id, or a
        // detail with id -1 if there is none.
        JSONObject knight_json = UserData.GetKnightJson();
        if (JSONObject.IsValid(knight_json))
        {
            for (int i = 0; i < knight_json.list_count; i++)
            {
                if ((int)knight_json[i][2].l == position)
                {
                    return ParseKnight(knight_json[i]);
                }
            }
        }
        KnightDetail knight = new KnightDetail();
        knight.m_id = -1;
        return knight;
    }

    /// <summary>
    /// 经验换算等级
    /// </summary>
    public static int KnightExpToLevel(int exp)
    {
        // Counts the thresholds from index 1 upward that exp reaches and stops at the first one it
        // misses. With thresholds 0, 100, 250 and 450, exp 260 gives level 2. The result is capped
        // at the GameData max level.
        int level = 0;
        List<GameBaseData.KnightExp> knight_exp_list = GameData.GetKnightExpList();
        if (null != knight_exp_list && knight_exp_list.Count > 0)
        {
            for (int i = 1; i < knight_exp_list.Count; i ++ )
            {
                if (exp < (int)knight_exp_list[i].a0)
                    break;
                level++;
            }
        }
        if (level > GetKnightMaxLevel())
        {
            level = GetKnightMaxLevel();
        }
        return level;
    }


    /// <summary>
    /// 获取当前等级已获经验
    /// </summary>
    /// <param name="exp">总经验值</param>
    /// <param name="level">等级</param>
    public static int GetCurLevelExp(int exp, int level)
    {
        // Exp earned within the current level is the total minus that level's threshold, for
        // example 260 - 250 = 10 in the case above. The level is capped first so the lookup stays
        // within the allowed levels.
        List<GameBaseData.KnightExp> knight_exp_list = GameData.GetKnightExpList();
        if (level > GetKnightMaxLevel())
        {
            level = GetKnightMaxLevel();
        }
        if (null != knight_exp_list && knight_exp_list.Count > 0)
        {
            return exp - (int)knight_exp_list[level].a0;
        }
        return 0;
    }

    /// <summary>
    /// 获取俸禄
    /// </summary>
    /// <param name="level">球等级</param>
    /// <returns>俸禄数量</returns>
    private static int GetKnightSalary(int level)
    {
        // Reads the third value of the first a2 entry in the level's exp row. With no exp table
        // the salary is 0.
        List<GameBaseData.KnightExp> knight_exp_list = GameData.GetKnightExpList();
        if (level > GetKnightMaxLevel())
        {
            level = GetKnightMaxLevel();
        }
        if (null != knight_exp_list && knight_exp_list.Count > 0)
        {
            return knight_exp_list[level].a2[0].list[2];
        }
        return 0;
    }


    /// <summary>
    /// 获取提升球经验的item列表
    /// </summary>
    /// <param name="knight_id">球id</param>
    /// <returns>item列表</returns>
    public static List<Item> GetExpItemList(int knight_id)
    {
        // Returns every item whose function is KNIGHT_EXP; the list is the same for any knight_id.
        List<Item> items = new List<Item>();
        KnightDetail knight = GetKnightDetail(knight_id);
        items = ItemModel.GetItemsByFunction((int)GameConstDefine.ITEMFUNCTION.KNIGHT_EXP, true);
        return items;
    }

    /// <summary>
    /// 发送球位装配请求
    /// </summary>
    /// <param name="knight_id">球id</param>
    /// <param name="pos">装配球位id</param>
    /// <returns>发送数据</returns>
    public static MdNetParam RequestAssignKnight(int knight_id, int pos)
    {
        // key0 carries the knight id and key1 the target position id.
        MdNetParam md_net_param = new MdNetParam(Const.s_server_url, "knight_assign", (int) GameConstDefine.NET_TYPE.NET_ALL);
        md_net_param.AddParam("key0", knight_id);
        md_net_param.AddParam("key1", pos);
        return md_net_param;
    }

    /// <summary>
    /// 发送球位卸载请求
    /// </summary>
    /// <param name="knight_id">球id</param>
    /// <returns>发送数据</returns>
    public static MdNetParam RequestUnAssignKnight(int knight_id)
    {
        // Unassigning reuses the "knight_assign" request, putting NO_POS_TO_FIGHT in key1 in place
        // of a real position id.
        MdNetParam md_net_param = new MdNetParam(Const.s_server_url, "knight_assign", (int)GameConstDefine.NET_TYPE.NET_ALL);
        md_net_param.AddParam("key0", knight_id);
        md_net_param.AddParam("key1", (int)GameConstDefine.KNIGHT_ASSIGN_STATUS.NO_POS_TO_FIGHT);
        return md_net_param;
    }

    /// <summary>
    /// 返回某个英雄的index
    /// </summary>
    /// <param name="id">英雄id</param>
    public static int GetIndexInHeroListById(int id)
    {
        // The index refers to GetKnightList's sorted order, so it lines up with a list built from
        // that same call. Returns -1 when the id is absent.
        List<KnightDetail> knight_list = GetKnightList();
        int index = -1;
        for (int i = 0, len = knight_list.Count; i < len; ++i)
        {
            KnightDetail detail = knight_list[i];
            if (id == detail.m_id)
            {
                index = i;
                break;
            }
        }
        return index;
    }

    public static int GetIndexInPositionList(int pos)
    {
        List<KnightPosition> knight_position_list = GetKnightPositionList();

        // Returns -1 when no position in GetKnightPositionList has this id.
        int index = -1;
        for (int i = 0, len = knight_position_list.Count; i < len; ++i)
        {
            KnightPosition detail = knight_position_list[i];
            if (pos == detail.m_id)
            {
                index = i;
                break;
            }
        }

        return index;
    }

    public static int GetIndexInPositionListByStatus(int position_status)
    {

        List<KnightPosition> knight_position_list = GetKnightPositionList();

        // Finds the first position whose assigned knight's status equals position_status, or
        // returns -1.
        int index = -1;
        for (int i = 0, len = knight_position_list.Count; i < len; ++i)
        {
            KnightPosition detail = knight_position_list[i];
            if (position_status == detail.m_assigned_knight_detail.m_status)
            {
                index = i;
                break;
            }
        }

        return index;
    }
	public static int GetKnightMaxLevel()
	{
		// Every level cap in this class reads this single basic factor, so changing it moves all
		// of them together.
		return GameData.GetBasicFactor((int)GameConstDefine.BASIC_FACTOR.KNIGHT_MAX_LEVEL);
	}
}
