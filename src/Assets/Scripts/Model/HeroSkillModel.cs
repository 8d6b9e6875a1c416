/*
 * Builds display data for three parallel skill trees (lord, dragon and dragon monster) from static
 * game tables, designer text tables and per-user point counts, and prepares the server requests
 * that raise a skill's points. The brief builders read a skill's current and maximum points,
 * derive a status and the next point, and look up the buff value at each point in the skill's
 * per-point buff list. The list and detail builders walk the show-skill dictionaries by display
 * position and call the brief builders. Upgrade requests send every invested skill as id:points
 * pairs, write the expected new value into a cached local table before the reply arrives, and
 * attach a failure callback that broadcasts an update-failed message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
// using Const = GameBaseData.Const;  (GameBaseData holds no Const: the global Const is the one used)
using System.Data;
using static DocmBaseData;
using static GameBaseData;

/// <summary>
/// Stateless static helpers; the constructor holds no state, and every method reads from GameData,
/// DocmData and UserData at call time, so results reflect the user's points at the moment of the
/// call.
/// </summary>
public class HeroSkillModel
{
    // skill trees of GetSkillBriefList (type)
    public enum HERO_SKILL_TREE
    {
        /// <summary>
        /// Matches the type value 0 that GetSkillBriefList and GetSkillBrief treat as the lord
        /// tree; any other type value selects the monster or dragon path in those dispatchers.
        /// </summary>
        LORD = 0,
    }

    // states of HeroSkillBrief.m_status
    public enum SKILL_STATUS
    {
        /// <summary>
        /// The brief builders write m_status as plain integers: 0 when the skill is below its cap
        /// and its requirements are met, 1 when it is below its cap but the requirements are not
        /// met, and 2 when it is at its cap.
        /// </summary>
        REACH_MIN_LEVEL = 0,
        REACH_MAX_LEVEL = 2,
    }

    public HeroSkillModel()
    {
    }

    //获取领主技能的简短信息
    public static HeroSkillBrief GetHeroSkillBrief(int id, int show_id, int remain_point = -1)
    {
        HeroSkillBrief brief = new HeroSkillBrief();
        LordSkill docm = new LordSkill();
        Skill skill = new Skill();

        int user_level = UserData.GetUserLevel();

        // When the id is missing from the lord skill table, the brief comes back with every field
        // at its default, so callers cannot tell a missing skill from one with no points except by
        // its zero id.
        if (!GameData.TryGetLordSkillById(id, ref skill))
        {
            return brief;
        }

        brief.m_id = id;
        // The current points come from the user's saved data and the cap from the skill's
        // manipulate.max_point, and every later step compares against these two numbers.
        brief.m_cur_point = UserData.GetHeroSkillPoint(id);
        brief.m_top_point = skill.manipulate.max_point; 

        //策划表
        if (DocmData.TryLordSkillById(id, ref docm))
        {
            brief.m_name = docm.name;
            brief.m_desc = docm.desc;
        }
        brief.m_icon_name = DataUtil.GetIconName(DataUtil.eTableIconType.HERO_SKILL, brief.m_id); ; //icon
        brief.m_show_id = show_id;

        // Requirements are checked only below the cap, with the current point count as input; a
        // capped skill is status 2 whatever its requirements say.
        if (brief.m_cur_point < brief.m_top_point)
        {
            //未满级
            bool requirement_meeted = DataUtil.IsRequireMeeted(skill.required, brief.m_cur_point); //前置条件
            if (requirement_meeted)
            {
                brief.m_status = 0; //升级
            }
            else
            {
                brief.m_status = 1; //未解锁
            }
        }
        else
        {
            brief.m_status = 2; //满级
        }
        
        // A remain_point of -1 means "not supplied", so the user's saved remaining lord points are
        // used; any other value, including 0, is stored as given, which lets a caller preview a
        // planned spend.
        if (remain_point == -1)
        {
            brief.m_remain_point = UserData.GetLordRemainPoint();
        }
        else
        {
            brief.m_remain_point = remain_point;
        }


        //下一点数的效果
        if (brief.m_cur_point < brief.m_top_point)
        {
            // The next point is one above the current value, capped at the current value when
            // maxed. For example, current 3 and top 5 give next 4, while current 5 and top 5 give
            // next 5, so both buff reads hit the same entry.
            brief.m_next_point = brief.m_cur_point + 1;
        }
        else
        {
            brief.m_next_point = brief.m_cur_point;
        }



        //随机取一条Buff数据 读取当前点数的Buff数值
        List<BuffDict> buff_list = skill.effect.buff;
        brief.m_cur_point_buff_value = 0;
        int display_type = 0;
        int buff_id = 0;

        // The buff list is indexed by point minus one, so point 1 reads index 0 and point 0 reads
        // nothing and leaves the current value at 0. For current 3 the read is index 2.
        if (brief.m_cur_point > 0)
        {
            BuffDict cur_dict = buff_list[brief.m_cur_point - 1]; //统一点数读取规则 -1
            if (cur_dict.dict != null && cur_dict.dict.Count > 0)
            {
                // Only the first entry in the dictionary's enumeration order is used, so a point
                // level that carries several buffs shows just that one. Its key becomes the buff
                // id.
                KeyValuePair<int, Buff> kvp = cur_dict.dict.ElementAt(0);
                buff_id = kvp.Key;
                Buff buff = kvp.Value;

                // Index 3 of the buff's int list is taken as the display type and index 1 as the
                // raw amount, and GetBuffRewardRealVal converts the raw amount according to that
                // type.
                display_type = buff.list[3]; //百分比 %

                brief.m_cur_point_buff_value =
                    DataUtil.GetBuffRewardRealVal(display_type, cur_dict.dict[buff_id].list[1]);
            }
        }

        //下一点数buff
        if (brief.m_next_point <= buff_list.Count)
        {
            BuffDict next_dict = buff_list[brief.m_next_point - 1];
            if (next_dict.dict != null && next_dict.dict.Count > 0)
            {
                // This read overwrites buff_id and display_type from the current-point read, so
                // when both reads succeed the brief reports the next point's buff id and display
                // type.
                KeyValuePair<int, Buff> kvp = next_dict.dict.ElementAt(0);
                buff_id = kvp.Key;
                Buff buff = kvp.Value;
                display_type = buff.list[3]; //百分比 %

                brief.m_next_point_buff_value =
                    DataUtil.GetBuffRewardRealVal(display_type, next_dict.dict[buff_id].list[1]);
            }          
        }

        //dict --->>  存的buff_info_id --->>  store info (表格中的数据）
        brief.m_buff_id = buff_id;
        brief.m_display_type = display_type;   
        // The buff name is looked up from whichever id was read last, and it stays 0 when neither
        // point level had a buff entry.
        brief.m_buff_name = BuffInfoModel.GetBuffName(brief.m_buff_id);

        return brief;
    }

    /// <summary>
    /// Same steps and point-to-index rule as the lord brief, but it reads the dragon skill table,
    /// the dragon text table, the user's dragon points and the dragon remaining points.
    /// </summary>
    public static HeroSkillBrief GetDragonSkillBrief(int id, int show_id, int remain_point = -1)
    {
        HeroSkillBrief brief = new HeroSkillBrief();
        DragonSkill docm = new DragonSkill();
        Skill skill = new Skill();

        // A missing dragon skill id returns a default brief, as in the lord path.
        if (!GameData.TryGetDragonSkillById(id, ref skill))
        {
            return brief;
        }

        int level = DragonModel.GetSelfDragonBrief().m_level;

        brief.m_id = id;
        brief.m_cur_point = UserData.GetDragonSkillPoint(id);
        brief.m_top_point = skill.manipulate.max_point;

        //策划表
        if (DocmData.TryDragonSkillById(id, ref docm))
        {
            brief.m_name = docm.name;
            brief.m_desc = docm.desc;
        }
        brief.m_icon_name = DataUtil.GetIconName(DataUtil.eTableIconType.DRAGON_SKILL, brief.m_id); ; //icon
        brief.m_show_id = show_id;

        if (brief.m_cur_point < brief.m_top_point)
        {
            //未满级
            bool requirement_meeted = DataUtil.IsRequireMeeted(skill.required, brief.m_cur_point); //前置条件
            if (requirement_meeted)
            {
                brief.m_status = 0; //升级
            }
            else
            {
                brief.m_status = 1; //未解锁
            }
        }
        else
        {
            brief.m_status = 2; //满级
        }

        if (remain_point == -1)
        {
            // The -1 sentinel here falls back to the user's dragon remaining points rather than
            // the lord pool.
            brief.m_remain_point = UserData.GetDragonRemainPoint();
        }
        else
        {
            brief.m_remain_point = remain_point;
        }


        //下一点数的效果
        if (brief.m_cur_point < brief.m_top_point)
        {
            brief.m_next_point = brief.m_cur_point + 1;
        }
        else
        {
            brief.m_next_point = brief.m_cur_point;
        }



        //随机取一条Buff数据 读取当前点数的Buff数值
        List<BuffDict> buff_list = skill.effect.buff;
        brief.m_cur_point_buff_value = 0;
        int display_type = 0;
        int buff_id = 0;

        if (brief.m_cur_point > 0)
        {
            // The current-point buff again comes from index point minus one; for example, 2 points
            // read index 1.
            BuffDict cur_dict = buff_list[brief.m_cur_point - 1]; //统一点数读取规则 -1
            if (cur_dict.dict != null && cur_dict.dict.Count > 0)
            {
                KeyValuePair<int, Buff> kvp = cur_dict.dict.ElementAt(0);
                buff_id = kvp.Key;
                Buff buff = kvp.Value;

                display_type = buff.list[3]; //百分比 %

                brief.m_cur_point_buff_value =
                    DataUtil.GetBuffRewardRealVal(display_type, cur_dict.dict[buff_id].list[1]);           
            }
        }

        //下一点数buff
        if (brief.m_next_point <= buff_list.Count)
        {
            // As in the lord path, the next-point read replaces buff_id and display_type when it
            // succeeds.
            BuffDict next_dict = buff_list[brief.m_next_point - 1];
            if (next_dict.dict != null && next_dict.dict.Count > 0)
            {
                KeyValuePair<int, Buff> kvp = next_dict.dict.ElementAt(0);
                buff_id = kvp.Key;
                Buff buff = kvp.Value;
                display_type = buff.list[3]; //百分比 %

                brief.m_next_point_buff_value =
                    DataUtil.GetBuffRewardRealVal(display_type, next_dict.dict[buff_id].list[1]);                
            }
        }

        //dict --->>  存的buff_info_id --->>  store info (表格中的数据）
        brief.m_buff_id = buff_id;
        brief.m_display_type = display_type;
        brief.m_buff_name = BuffInfoModel.GetBuffName(brief.m_buff_id);

        return brief;
    }



    //获取Monster技能的简短信息
    public static HeroSkillBrief GetMonsterSkillBrief(int id, int show_id, int remain_point = -1)
    {
        HeroSkillBrief brief = new HeroSkillBrief();
        DragonMonsterSkill docm = new DragonMonsterSkill();
        Skill skill = new Skill();

        if (!GameData.TryGetDragonSkillMonsterById(id, ref skill))
        {
            return brief;
        }

        int level = DragonModel.GetSelfDragonBrief().m_level;

        brief.m_id = id;
        brief.m_cur_point = UserData.GetMonsterSkillPoint(id);
        brief.m_top_point = skill.manipulate.max_point;

        //策划表
        if (DocmData.TryDragonMonsterSkillById(id, ref docm))
        {
            brief.m_name = docm.name;
            brief.m_desc = docm.desc;
        }
        brief.m_icon_name = DataUtil.GetIconName(DataUtil.eTableIconType.DRAGON_MONSTER_SKILL, brief.m_id); ; //icon
        brief.m_show_id = show_id;

        if (brief.m_cur_point < brief.m_top_point)
        {
            //未满级
            bool requirement_meeted = DataUtil.IsRequireMeeted(skill.required, brief.m_cur_point); //前置条件
            if (requirement_meeted)
            {
                brief.m_status = 0; //升级
            }
            else
            {
                brief.m_status = 1; //未解锁
            }
        }
        else
        {
            brief.m_status = 2; //满级
        }

        if (remain_point == -1)
        {
            // The -1 sentinel reads the monster remaining points.
            brief.m_remain_point = UserData.GetMonsterRemainPoint();
        }
        else
        {
            brief.m_remain_point = remain_point;
        }


        //下一点数的效果
        if (brief.m_cur_point < brief.m_top_point)
        {
            brief.m_next_point = brief.m_cur_point + 1;
        }
        else
        {
            brief.m_next_point = brief.m_cur_point;
        }



        //随机取一条Buff数据 读取当前点数的Buff数值
        List<BuffDict> buff_list = skill.effect.buff;
        brief.m_cur_point_buff_value = 0;
        int display_type = 0;
        int buff_id = 0;

        if (brief.m_cur_point > 0)
        {
            // The point is shifted down by one to index the per-point buff list, so point 1 reads
            // index 0.
            BuffDict cur_dict = buff_list[brief.m_cur_point - 1]; //统一点数读取规则 -1
            if (cur_dict.dict != null && cur_dict.dict.Count > 0)
            {
                KeyValuePair<int, Buff> kvp = cur_dict.dict.ElementAt(0);
                buff_id = kvp.Key;
                Buff buff = kvp.Value;

                display_type = buff.list[3]; //百分比 %

                brief.m_cur_point_buff_value =
                    DataUtil.GetBuffRewardRealVal(display_type, cur_dict.dict[buff_id].list[1]);
                
            }
        }

        //下一点数buff
        if (brief.m_next_point <= buff_list.Count)
        {
            BuffDict next_dict = buff_list[brief.m_next_point - 1];
            if (next_dict.dict != null && next_dict.dict.Count > 0)
            {
                KeyValuePair<int, Buff> kvp = next_dict.dict.ElementAt(0);
                buff_id = kvp.Key;
                Buff buff = kvp.Value;
                display_type = buff.list[3]; //百分比 %

                brief.m_next_point_buff_value =
                    DataUtil.GetBuffRewardRealVal(display_type, next_dict.dict[buff_id].list[1]);        
            }          
        }

        //dict --->>  存的buff_info_id --->>  store info (表格中的数据）
        brief.m_display_type = display_type;
        brief.m_buff_id = buff_id;
        brief.m_buff_name = BuffInfoModel.GetBuffName(brief.m_buff_id);

        return brief;
    }




    /// <summary>
    /// Type 0 selects the lord brief and 1 the monster brief; any other value, not only 2, falls
    /// through to the dragon brief.
    /// </summary>
    public static HeroSkillBrief GetSkillBrief(int id, int show_id, int type, int remain_point = -1)
    {
        if (type == 0)
        {
            return GetHeroSkillBrief(id, show_id, remain_point);
        }
        else if (type == 1)
        {
            return GetMonsterSkillBrief(id, show_id, remain_point);
        }
        else
        {
            return GetDragonSkillBrief(id, show_id, remain_point);
        }
    }

    // 英雄技能 id 技能ID  level 点数等级
    public static float GetHeroBuffValue(int id, int level, int skill_type = 0)
    {
        float value = 0;
        Skill skill = new Skill();
        if (skill_type == 0)
        {
            if (!GameData.TryGetLordSkillById(id, ref skill))
            {
                return value;
            }
        }
        else if (skill_type == 1)
        {
            if (!GameData.TryGetDragonSkillMonsterById(id, ref skill))
            {
                return value;
            }
        }
        else if (skill_type == 2)
        {
            if (!GameData.TryGetDragonSkillById(id, ref skill))
            {
                return value;
            }
        }
        List<BuffDict> buff_list = skill.effect.buff;
        BuffDict dict = new BuffDict();
        int display_type = 0;
        int buff_id = 0;

        // Levels of 0 or below return 0, and levels inside the list read index level minus one.
        if (level > 0 && level <= buff_list.Count)
        {
            dict = buff_list[level - 1];
            if (dict.dict != null && dict.dict.Count > 0)
            {
                KeyValuePair<int, Buff> kvp = dict.dict.ElementAt(0);
                buff_id = kvp.Key;
                Buff buff = kvp.Value;
                display_type = buff.list[3]; //百分比 %
                value = DataUtil.GetBuffRewardRealVal(display_type, dict.dict[buff_id].list[1]);
            }
        }
        else if (level > buff_list.Count)
        {
            // Levels above the table length are clamped to the last entry. For example, with 5
            // entries, level 8 becomes 5 and reads index 4.
            level = buff_list.Count;
            dict = buff_list[level - 1];
            if (dict.dict != null && dict.dict.Count > 0)
            {
                KeyValuePair<int, Buff> kvp = dict.dict.ElementAt(0);
                buff_id = kvp.Key;
                Buff buff = kvp.Value;
                display_type = buff.list[3]; //百分比 %
                value = DataUtil.GetBuffRewardRealVal(display_type, dict.dict[buff_id].list[1]);
            }
        }

        return value;
    }


    //获得所有新解锁的技能列表
    public static List<HeroSkillBrief> GetUnlockSkillList(List<HeroSkillBrief> last_hero_skill_list, 
                                                          List<HeroSkillBrief> cur_hero_skill_list,
                                                          int skill_id)
    {
        // Both lists must be non-null and parallel, meaning the same skills in the same order,
        // since they are compared index by index. A null list returns null silently, while a
        // length mismatch is logged and returns null.
        if (cur_hero_skill_list == null || last_hero_skill_list == null)
        {
            return null;
        }

        if (cur_hero_skill_list.Count != last_hero_skill_list.Count)
        {
            Debuger.LogError("hero_skill_list.Count != m_last_hero_skill_list.Count");
            return null;
        }

        //获取新解锁的技能列表算法 （状态从1 --> 非1） || id == skill_id
        List<HeroSkillBrief> unlock_skill_list = new List<HeroSkillBrief>();  
        for (int i = 0; i < cur_hero_skill_list.Count; i++)
        {
            HeroSkillBrief last_skill_info = last_hero_skill_list[i];
            // Because && binds tighter than ||, an entry is kept when it moved from status 1 to
            // any other status, or when its id equals skill_id regardless of status. For example,
            // statuses [1,1,0] becoming [0,1,0] with skill_id matching index 2 yield entries 0 and
            // 2.
            if (last_skill_info.m_status == 1
                && cur_hero_skill_list[i].m_status != 1
                || skill_id == cur_hero_skill_list[i].m_id)
            {
                unlock_skill_list.Add(cur_hero_skill_list[i]);
            }
        }

        //没有新解锁的技能
        if (unlock_skill_list.Count == 0)
        {
            // Callers get null, not an empty list, when nothing changed, so a null check stands
            // for "no new unlocks".
            return null;
        }

        return unlock_skill_list;
    }

    
    public static List<HeroSkillBrief> GetHeroSkillBriefList()
    {
        List<HeroSkillBrief> hero_skill_list = new List<HeroSkillBrief>();

        // Dictionary keys are treated as display positions 0 to Count-1, and each brief gets its
        // position as show_id. A null dictionary gives an empty list.
        Dictionary<int, ShowSkill> lord_show_skill_dict = GameData.GetLordShowSkillDict();
        int list_count = (lord_show_skill_dict == null) ? 0 : lord_show_skill_dict.Count;
        int skill_id = 0;
        for (int i = 0; i < list_count; i++)
        {
            if (lord_show_skill_dict.ContainsKey(i))
            {
                skill_id = lord_show_skill_dict[i].id;
            }

            HeroSkillBrief brief = GetHeroSkillBrief(skill_id, i);

            hero_skill_list.Add(brief);
        }

        return hero_skill_list;
    }


    public static List<HeroSkillBrief> GetDragonSkillBriefList()
    {
        List<HeroSkillBrief> dragon_skill_list = new List<HeroSkillBrief>();

        Dictionary<int, ShowSkill> lord_show_skill_dict = GameData.GetDragonShowSkillDict();
        int list_count = (lord_show_skill_dict == null) ? 0 : lord_show_skill_dict.Count;
        int skill_id = 0;
        // Positions missing from the dragon show dictionary are skipped, so the list can be
        // shorter than the dictionary's count.
        for (int i = 0; i < list_count; i++)
        {            
            if (!lord_show_skill_dict.ContainsKey(i))
            {
                continue;
            }
            skill_id = lord_show_skill_dict[i].id;

            HeroSkillBrief brief = GetDragonSkillBrief(skill_id, i);

            dragon_skill_list.Add(brief);
        }

        return dragon_skill_list;
    }


    public static List<HeroSkillBrief> GetMonsterSkillBriefList()
    {
        List<HeroSkillBrief> monster_skill_list = new List<HeroSkillBrief>();

        Dictionary<int, ShowSkill> lord_show_skill_dict = GameData.GetDragonShowSkillMonsterDict();
        int list_count = (lord_show_skill_dict == null) ? 0 : lord_show_skill_dict.Count;
        int skill_id = 0;
        // The monster list also skips missing positions, and each entry's show_id keeps its
        // original position rather than its index in the result.
        for (int i = 0; i < list_count; i++)
        {
            if (lord_show_skill_dict.ContainsKey(i))
            {
                skill_id = lord_show_skill_dict[i].id;
            }
            else
            {
                continue;
            }

            HeroSkillBrief brief = GetMonsterSkillBrief(skill_id, i);

            monster_skill_list.Add(brief);
        }

        return monster_skill_list;
    }

    /// <summary>
    /// Type 0 returns the lord list and every other type returns the monster list.
    /// </summary>
    public static List<HeroSkillBrief> GetSkillBriefList(int type)
    {
        if (type == 0)
        {
            return GetHeroSkillBriefList();
        }
        else
        {
            return GetMonsterSkillBriefList();
        }
    }


    public static HeroSkillDetail GetHeroSkillDetail(int show_pos)
    {
        HeroSkillDetail detail = new HeroSkillDetail();

        //检索lord_show_skill表格 <key, show_pos> <value, skill_id>
        Dictionary<int, ShowSkill> lord_show_skill_dict = GameData.GetLordShowSkillDict();
        // An unknown position or an unknown skill id returns a detail with default fields and no
        // brief.
        if (!lord_show_skill_dict.ContainsKey(show_pos))
        {
            return detail;
        }

        int skill_id = lord_show_skill_dict[show_pos].id;

        //检索lord_skill表格
        Skill skill = new Skill();
        if (!GameData.TryGetLordSkillById(skill_id, ref skill))
        {
            return detail;
        }

        if (!lord_show_skill_dict.ContainsKey(show_pos))
        {
            return detail;
        }

        // The brief is built first because the requirement parse and the buff parse both take its
        // current point, and the buff parse also takes its next point, together with the skill's
        // full per-point buff list.
        detail.m_brief = GetHeroSkillBrief(skill_id, show_pos);
        detail.m_requirement = DataUtil.ParseRequireList(skill.required, detail.m_brief.m_cur_point);
        detail.m_buff_list = DataUtil.ParseBuffRewardMinus(skill.effect.buff, detail.m_brief.m_cur_point, detail.m_brief.m_next_point);

        return detail;
    }

    public static HeroSkillDetail GetDragonSkillDetail(int show_pos)
    {       
        HeroSkillDetail detail = new HeroSkillDetail();

        //检索lord_show_skill表格 <key, show_pos> <value, skill_id>
        Dictionary<int, ShowSkill> lord_show_skill_dict = GameData.GetDragonShowSkillDict();

        // The position must be a key of the dragon show dictionary; indexing a missing key throws
        // KeyNotFoundException instead of returning an empty detail.
        int skill_id = lord_show_skill_dict[show_pos].id;

        //检索lord_skill表格
        Skill skill = new Skill();
        if (!GameData.TryGetDragonSkillById(skill_id, ref skill))
        {
            return detail;
        }

        detail.m_brief = GetDragonSkillBrief(skill_id, show_pos);
        detail.m_requirement = DataUtil.ParseRequireList(skill.required, detail.m_brief.m_cur_point);
        detail.m_buff_list = DataUtil.ParseBuffRewardMinus(skill.effect.buff, detail.m_brief.m_cur_point, detail.m_brief.m_next_point);

        return detail;
    }

    public static HeroSkillDetail GetMonsterSkillDetail(int show_pos)
    {
        HeroSkillDetail detail = new HeroSkillDetail();

        //检索lord_show_skill表格 <key, show_pos> <value, skill_id>
        Dictionary<int, ShowSkill> lord_show_skill_dict = GameData.GetDragonShowSkillMonsterDict();
        // The same precondition holds for the monster show dictionary: an absent position throws
        // rather than returning a default detail.
        int skill_id = lord_show_skill_dict[show_pos].id;

        //检索lord_skill表格
        Skill skill = new Skill();
        if (!GameData.TryGetDragonSkillMonsterById(skill_id, ref skill))
        {
            return detail;
        }

        // The brief, requirement and buff parsing follow the lord detail order, fed by the monster
        // table's requirements and buffs.
        detail.m_brief = GetMonsterSkillBrief(skill_id, show_pos);
        detail.m_requirement = DataUtil.ParseRequireList(skill.required, detail.m_brief.m_cur_point);
        detail.m_buff_list = DataUtil.ParseBuffRewardMinus(skill.effect.buff, detail.m_brief.m_cur_point, detail.m_brief.m_next_point);


        return detail;
    }

    /// <summary>
    /// This overload returns a detail, not a list: type 0 gives the lord detail and any other type
    /// gives the monster detail.
    /// </summary>
    public static HeroSkillDetail GetSkillBriefList(int show_pos, int type)
    {
        if (type == 0)
        {
            return GetHeroSkillDetail(show_pos);
        }
        else
        {
            return GetMonsterSkillDetail(show_pos);
        }
    }


    //领主技能
    public static int GetHeroConsumedSkillPoint()
    {
        JSONObject user_skill_json = UserData.GetHeroSkillJson();
        string key = string.Empty;
        int used_point = 0;
        // The null check sits in the loop condition, so a missing JSON object sums to 0. Each
        // key's value is read as a double and truncated to int before it is added to the total.
        for (int i = 0; user_skill_json != null && i < user_skill_json.keys_count; i++)
        {
            key = user_skill_json.keys[i];
            used_point += (int)user_skill_json[key].Double; 
        }

        return used_point;
    }

    //龙技能
    public static int GetDragonConsumedSkillPoint()
    {
        JSONObject user_skill_json = UserData.GetDragonSkillJson();
        string key = string.Empty;
        int used_point = 0;
        // Sums the dragon points stored per skill key, truncating each value; no JSON gives 0.
        for (int i = 0; user_skill_json != null && i < user_skill_json.keys_count; i++)
        {
            key = user_skill_json.keys[i];
            used_point += (int)user_skill_json[key].Double;
        }

        return used_point;
    }

    //巨龙技能
    public static int GetMonsterConsumedSkillPoint()
    {
        JSONObject user_skill_json = UserData.GetMonsterSkillJson();
        string key = string.Empty;
        int used_point = 0;
        // Sums the monster points per skill key, truncating each value; no JSON gives 0.
        for (int i = 0; user_skill_json != null && i < user_skill_json.keys_count; i++)
        {
            key = user_skill_json.keys[i];
            used_point += (int)user_skill_json[key].Double;
        }

        return used_point;
    }


    public static MdNetParam RequestSkillUpgrade(int skill_id, int add_val, int cur_val, List<HeroSkillBrief> last_skill_list)
    {
        StringBuilder builder = new StringBuilder();
        MdNetParam net = new MdNetParam(Const.s_server_url, "lord_skill_upgrade_new", 0, false, false, false, true, true);
        for (int i = 0; i < last_skill_list.Count; i++)
        {
            // Skills with no points are left out unless they are the one being raised, so the
            // target always appears even when it goes from 0.
            if (last_skill_list[i].m_cur_point == 0
                && last_skill_list[i].m_id != skill_id)
            {
                continue;
            }

            builder.Append(last_skill_list[i].m_id.ToString());
            builder.Append(":");

            if (last_skill_list[i].m_id == skill_id)
            {
                // Only the target skill carries the added points; the others are sent at their
                // current values. For example, [10:2, 11:0, 12:1] with skill_id 12 and add_val 1
                // produces "10:2,12:2".
                builder.Append((last_skill_list[i].m_cur_point + add_val).ToString());

            }
            else
            {
                builder.Append(last_skill_list[i].m_cur_point.ToString());
            }

            if (i != last_skill_list.Count - 1)
            {
                builder.Append(",");
            }
        }

        net.AddParam("key0", builder.ToString());

        //网络不稳定 本地缓存一下
        DataTable table = DataManager.GetLocalTable("svr_lord_skill", true, 0, net.m_seq_num);
        if (table != null && table.m_data != null)
        {
            List<string> table_list = new List<string>();
            table_list.Add("svr_lord_skill");
            JSONObject json = table.m_data;
            json.SetField(skill_id.ToString(), new JSONObject(cur_val + add_val));
            DataManager.SetLocalTable("svr_lord_skill", json, net.m_seq_num, 0);
            // The failure callback and the clean-table registration are set only when a cached
            // table exists, so without one a failed request broadcasts nothing from here.
            net.m_fail_callback = LordSkillAddFail;
            net.SetCleanLocalTableCallBack(table_list);
        }


        return net;
    }

    /// <summary>
    /// Broadcasts the lord update-failed action on the "data" channel with no payload, so listeners
    /// can react to the cached value written before the request.
    /// </summary>
    public static void LordSkillAddFail(NetParam param)
    {
        MsgManager.Broadcast(MsgHelper.Action("data", "action_svr_lord_skill_update_fail"), null);
    }

    public static MdNetParam RequestDragonSkillUpgrade(int skill_id, int add_val, int cur_val, List<HeroSkillBrief> last_skill_list)
    {
        MdNetParam net = new MdNetParam(Const.s_server_url, "dragon_skill_upgrade_new", 0, false, false, false, true, true);
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < last_skill_list.Count; i++)
        {
            // The same id:points encoding as the lord request, sent to the dragon upgrade
            // endpoint.
            if (last_skill_list[i].m_cur_point == 0
                && last_skill_list[i].m_id != skill_id)
            {
                continue;
            }

            builder.Append(last_skill_list[i].m_id.ToString());
            builder.Append(":");

            if (last_skill_list[i].m_id == skill_id)
            {
                builder.Append((last_skill_list[i].m_cur_point + add_val).ToString());

            }
            else
            {
                builder.Append(last_skill_list[i].m_cur_point.ToString());
            }

            if (i != last_skill_list.Count - 1)
            {
                builder.Append(",");
            }
        }

        net.AddParam("key0", builder.ToString());

        //网络不稳定 本地缓存一下
        DataTable table = DataManager.GetLocalTable("svr_dragon_skill", true, 0, net.m_seq_num);
        if (table != null && table.m_data != null)
        {
            List<string> table_list = new List<string>();
            table_list.Add("svr_dragon_skill");
            JSONObject json = table.m_data;
            json.SetField(skill_id.ToString(), new JSONObject(cur_val + add_val));
            DataManager.SetLocalTable("svr_dragon_skill", json, net.m_seq_num, 0);
            // The dragon failure broadcast and table cleanup are attached only when the cached
            // table was found.
            net.m_fail_callback = DragonSkillAddFail;
            net.SetCleanLocalTableCallBack(table_list);
        }


        return net;
    }

    /// <summary>
    /// Broadcasts the dragon update-failed action with no payload.
    /// </summary>
    public static void DragonSkillAddFail(NetParam param)
    {
        MsgManager.Broadcast(MsgHelper.Action("data", "action_svr_dragon_skill_update_fail"), null);
    }


    public static MdNetParam RequestMonsterSkillUpgrade(int skill_id, int add_val, int cur_val, List<HeroSkillBrief> last_skill_list)
    {
        MdNetParam net = new MdNetParam(Const.s_server_url, "dragon_monster_skill_upgrade_new", 0, false, false, false, true, true);
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < last_skill_list.Count; i++)
        {
            // Zero-point skills other than the target are omitted from the monster payload as
            // well.
            if (last_skill_list[i].m_cur_point == 0
                && last_skill_list[i].m_id != skill_id)
            {
                continue;
            }

            builder.Append(last_skill_list[i].m_id.ToString());
            builder.Append(":");

            if (last_skill_list[i].m_id == skill_id)
            {
                builder.Append((last_skill_list[i].m_cur_point + add_val).ToString());

            }
            else
            {
                builder.Append(last_skill_list[i].m_cur_point.ToString());
            }

            if (i != last_skill_list.Count - 1)
            {
                builder.Append(",");
            }
        }

        net.AddParam("key0", builder.ToString());

        //网络不稳定 本地缓存一下
        DataTable table = DataManager.GetLocalTable("svr_dragon_monster_skill", true, 0, net.m_seq_num);
        if (table != null && table.m_data != null)
        {
            List<string> table_list = new List<string>();
            table_list.Add("svr_dragon_monster_skill");
            JSONObject json = table.m_data;
            json.SetField(skill_id.ToString(), new JSONObject(cur_val + add_val));
            DataManager.SetLocalTable("svr_dragon_monster_skill", json, net.m_seq_num, 0);
            net.m_fail_callback = DragonMonsterSkillAddFail;
            net.SetCleanLocalTableCallBack(table_list);
        }


        return net;
    }

    public static void DragonMonsterSkillAddFail(NetParam param)
    {
        // Broadcasts the monster update-failed action with no payload.
        MsgManager.Broadcast(MsgHelper.Action("data", "action_svr_dragon_monster_skill_update_fail"), null);
    }






    /// <summary>
    /// combo_level is 1-based and reads index level minus one. Levels beyond the table use the last
    /// entry, and a null or empty table gives 0. Index 1 of the entry is scaled by 0.01, so 25
    /// becomes 0.25.
    /// </summary>
    public static float GetHeroComboEffect(int combo_level)
    {
        int combo_effect = 0;

        List<DragonCombo> combo_list = GameData.GetDragonComboList();
        if (combo_list != null && combo_list.Count > 0)
        {
            if (combo_level <= combo_list.Count)
            {
                DragonCombo combo_item = combo_list[combo_level - 1];
                combo_effect = combo_item.list[1];
            }
            else
            {
                combo_effect = combo_list[combo_list.Count - 1].list[1];
            }
        }

        return combo_effect * 0.01f;
    }

    /// <summary>
    /// Same lookup on the alliance combo table: 1-based level, clamped to the last entry above the
    /// table length, and index 1 scaled by 0.01, so 40 gives 0.4.
    /// </summary>
    public static float GetDragonAllyComboEffect(int combo_level)
    {
        int combo_effect = 0;

        List<DragonCombo> combo_list = GameData.GetDragonAllianceComboList();
        if (combo_list != null && combo_list.Count > 0)
        {
            if (combo_level <= combo_list.Count)
            {
                DragonCombo combo_item = combo_list[combo_level - 1];
                combo_effect = combo_item.list[1];
            }
            else
            {
                combo_effect = combo_list[combo_list.Count - 1].list[1];
            }
        }

        return combo_effect * 0.01f;
    }   

}
