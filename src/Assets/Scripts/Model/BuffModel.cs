/*
 * Turns the buff totals held in user data into per-stat troop modifiers. GetTotalBuff and
 * GetTotalBuffLong read one summed value by buff id from either the hero-inclusive or the
 * without-dragon JSON array. The two TroopBuff builders take a troop's or fort's buff ids for each
 * stat, add up those stored values, and divide by 100 to get a float. The troop builder also folds
 * in a knight's march buffs. Nothing is cached, so each call reflects whatever UserData returns at
 * that moment.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BuffModel
{
    /// <summary>
    /// Returns the stored value at index buff_id, cast to int, or 0 when the chosen JSON is not
    /// valid or has no more than buff_id entries. has_hero picks GetBuffEffectNumJson when true and
    /// GetBuffEffectWithoutDragonJson when false.
    /// </summary>
    public static int GetTotalBuff(int buff_id, bool has_hero = true)
    {
        int int_num = 0;
        JSONObject json_data = new JSONObject();
	    if (has_hero)
	    {
            json_data = UserData.GetBuffEffectNumJson();
	    }
	    else
	    {
	        json_data = UserData.GetBuffEffectWithoutDragonJson();
	    }

	    // The count check keeps the lookup inside the array. For example, with 40 entries any
	    // buff_id of 40 or more yields 0.
	    if (JSONObject.IsValid(json_data) && json_data.list_count > buff_id)
	        int_num = (int) json_data[buff_id].l;

        return int_num;
    }

    /// <summary>
    /// Same lookup as GetTotalBuff, but returns the raw long without the int cast.
    /// </summary>
    public static long GetTotalBuffLong(int buff_id, bool has_hero = true)
    {
        long int_num = 0;
        JSONObject json_data = new JSONObject();
        if (has_hero)
        {
            json_data = UserData.GetBuffEffectNumJson();
        }
        else
        {
            json_data = UserData.GetBuffEffectWithoutDragonJson();
        }

        if (JSONObject.IsValid(json_data) && json_data.list_count > buff_id)
            int_num = json_data[buff_id].l;

        return int_num;
    }
    /// <summary>
    /// Builds a TroopBuff for one troop type by summing, per stat, the stored buffs whose ids
    /// appear in the troop's ab lists, then scaling by 1/100. When knight_id is positive, a knight
    /// march buff with a matching id adds m_num times 100 to that stat's running sum. An unknown
    /// troop_id leaves origin_buff as freshly constructed.
    /// </summary>
    public static TroopBuff GetTotalTroopBuffById(int troop_id, int knight_id = 0)
    {
        GameBaseData.Troop res_troop = new GameBaseData.Troop();
        GameBaseData.TroopBuffOrigin origin_buff = new GameBaseData.TroopBuffOrigin();
        if (GameData.TryGetTroopById(troop_id, ref res_troop))
        {
            origin_buff = res_troop.ab;
        }
        TroopBuff total_buff = new TroopBuff();
        // Stays empty when knight_id is 0 or less, so only stored user buffs count.
        List<KnightBuffBrief> knight_buff = new List<KnightBuffBrief>();
        if (knight_id > 0)
        {
            knight_buff = KnightModel.GetKnightDetail(knight_id).m_march_buff_brief;
        }

        // A stat whose id list is empty is skipped, which leaves that TroopBuff field as
        // constructed.
        if (origin_buff.attack.Count > 0)
        {
            int attack_num = 0;
            for (int i = 0; i < origin_buff.attack.Count; i++)
            {
                // Always reads the hero-inclusive table, because the default has_hero is true.
                attack_num += GetTotalBuff(origin_buff.attack[i]);

                for (int j = 0; j < knight_buff.Count; j++)
                {
                    if (origin_buff.attack[i] == knight_buff[j].m_id)
                    {
                        // Knight values are in final units, while stored buffs are in hundredths.
                        // Example: a stored total of 250 plus a knight m_num of 0.505 gives
                        // FloorToInt(250 + 50.5) = 300, so the attack buff becomes 3.0.
                        attack_num = Mathf.FloorToInt(attack_num + knight_buff[j].m_num * 100f);
                        // Removing the matched entry means each knight buff is applied at most
                        // once, even if its id appears again later. The break stops the scan
                        // before the shifted indexes are read.
                        knight_buff.RemoveAt(j);
                        break;
                    }
                }
            }
            // The float divisor keeps the fraction, so a sum of 325 becomes 3.25 rather than 3.
            total_buff.m_troop_attack_buff = attack_num / 100.0f;
        }

        // Defense, life, speed, upkeep and load follow the attack pattern. Because knight_buff
        // shrinks as entries match, stat order decides which stat receives a knight buff whose id
        // is listed under several stats.
        if (origin_buff.defense.Count > 0)
        {
            int defense_num = 0;
            for (int i = 0; i < origin_buff.defense.Count; i++)
            {
                defense_num += GetTotalBuff(origin_buff.defense[i]);
                for (int j = 0; j < knight_buff.Count; j++)
                {
                    if (origin_buff.defense[i] == knight_buff[j].m_id)
                    {
                        defense_num = Mathf.FloorToInt(defense_num + knight_buff[j].m_num * 100f);
                        knight_buff.RemoveAt(j);
                        break;
                    }
                }
            }
            total_buff.m_troop_defense_buff = defense_num / 100.0f;
        }

        if (origin_buff.life.Count > 0)
        {
            int life_num = 0;
            for (int i = 0; i < origin_buff.life.Count; i++)
            {
                life_num += GetTotalBuff(origin_buff.life[i]);

                for (int j = 0; j < knight_buff.Count; j++)
                {
                    if (origin_buff.life[i] == knight_buff[j].m_id)
                    {
                        life_num = Mathf.FloorToInt(life_num + knight_buff[j].m_num * 100f);
                        knight_buff.RemoveAt(j);
                        break;
                    }
                }
            }
            total_buff.m_troop_life_buff = life_num / 100.0f;
        }

        if (origin_buff.speed.Count > 0)
        {
            int speed_num = 0;
            for (int i = 0; i < origin_buff.speed.Count; i++)
            {
                speed_num += GetTotalBuff(origin_buff.speed[i]);

                for (int j = 0; j < knight_buff.Count; j++)
                {
                    if (origin_buff.speed[i] == knight_buff[j].m_id)
                    {
                        speed_num = Mathf.FloorToInt(speed_num + knight_buff[j].m_num * 100f);
                        knight_buff.RemoveAt(j);
                        break;
                    }
                }

            }
            total_buff.m_troop_speed_buff = speed_num / 100.0f;
        }
        if (origin_buff.upkeep.Count > 0)
        {
            int upkeep_num = 0;
            for (int i = 0; i < origin_buff.upkeep.Count; i++)
            {
                upkeep_num += GetTotalBuff(origin_buff.upkeep[i]);
                for (int j = 0; j < knight_buff.Count; j++)
                {
                    if (origin_buff.upkeep[i] == knight_buff[j].m_id)
                    {
                        upkeep_num = Mathf.FloorToInt(upkeep_num + knight_buff[j].m_num * 100f);
                        knight_buff.RemoveAt(j);
                        break;
                    }
                }

            }
            total_buff.m_troop_upkeep_buff = upkeep_num / 100.0f;
        }
        if (origin_buff.load.Count > 0)
        {
            int load_num = 0;
            for (int i = 0; i < origin_buff.load.Count; i++)
            {
                load_num += GetTotalBuff(origin_buff.load[i]);
                for (int j = 0; j < knight_buff.Count; j++)
                {
                    if (origin_buff.load[i] == knight_buff[j].m_id)
                    {
                        load_num = Mathf.FloorToInt(load_num + knight_buff[j].m_num * 100f);
                        knight_buff.RemoveAt(j);
                        break;
                    }
                }
            }
            total_buff.m_troop_load_buff = load_num / 100.0f;
        }
        return total_buff;
    }

    /// <summary>
    /// Builds a TroopBuff for a wall fort, using troop_id as a zero-based index into
    /// GameData.GetFortList rather than as an id lookup. Only stored hero-inclusive buffs are
    /// summed and scaled by 1/100; no knight buffs apply. An index at or beyond the list count
    /// returns a TroopBuff with every field as constructed.
    /// </summary>
    public static TroopBuff GetTotalWallBuffById(int troop_id)
    {

        List<GameBaseData.Fort> temp_fort_list = GameData.GetFortList();
        TroopBuff total_buff = new TroopBuff();

        if (temp_fort_list.Count > troop_id)
        {
            GameBaseData.TroopBuffOrigin origin_buff = temp_fort_list[troop_id].ab;
            if (origin_buff.attack.Count > 0)
            {
                int attack_num = 0;
                for (int i = 0; i < origin_buff.attack.Count; i++)
                {
                    attack_num += GetTotalBuff(origin_buff.attack[i]);
                }
                total_buff.m_troop_attack_buff = attack_num / 100.0f;
            }

            if (origin_buff.defense.Count > 0)
            {
                int defense_num = 0;
                for (int i = 0; i < origin_buff.defense.Count; i++)
                {
                    defense_num += GetTotalBuff(origin_buff.defense[i]);
                }
                total_buff.m_troop_defense_buff = defense_num / 100.0f;
            }

            if (origin_buff.life.Count > 0)
            {
                int life_num = 0;
                for (int i = 0; i < origin_buff.life.Count; i++)
                {
                    life_num += GetTotalBuff(origin_buff.life[i]);
                }
                total_buff.m_troop_life_buff = life_num / 100.0f;
            }

            if (origin_buff.speed.Count > 0)
            {
                int speed_num = 0;
                for (int i = 0; i < origin_buff.speed.Count; i++)
                {
                    speed_num += GetTotalBuff(origin_buff.speed[i]);
                }
                total_buff.m_troop_speed_buff = speed_num / 100.0f;
            }
            if (origin_buff.upkeep.Count > 0)
            {
                int upkeep_num = 0;
                for (int i = 0; i < origin_buff.upkeep.Count; i++)
                {
                    upkeep_num = upkeep_num + GetTotalBuff(origin_buff.upkeep[i]);
                }
                total_buff.m_troop_upkeep_buff = upkeep_num / 100.0f;
            }
            if (origin_buff.load.Count > 0)
            {
                int load_num = 0;
                for (int i = 0; i < origin_buff.load.Count; i++)
                {
                    load_num += GetTotalBuff(origin_buff.load[i]);
                }
                total_buff.m_troop_load_buff = load_num / 100.0f;
            }
        }
        return total_buff;
    }
}
