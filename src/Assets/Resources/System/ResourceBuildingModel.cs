/// <summary>
/// Builds production figures for a resource building type: the building's own output at a given
/// level, scaled by buffs, beside city-wide totals from ResourceModel. Only function types 15 to 18
/// produce data; any other type returns a default brief.
/// </summary>
public class ResourceBuildingModel
{

    public static ResourceBuildingBrief GetResourceBuildingBrief(int function_type, int level)
    {
        ResourceBuildingBrief brief = new ResourceBuildingBrief();

        JSONObject base_json = UserData.GetBaseJson();
        GameBaseData.Building data = BuildingModel.GetBuildingByType(function_type);

        if (JSONObject.IsValid(base_json))
        {
            int bonus_id = -1;			// 0-rss/1-food/2-lumber/3-stone/4-ore
            // Maps function types 15 to 18 to resource ids 1 to 4; anything else leaves -1 and
            // skips all filling below.
            switch (function_type)
            {
                case 15:
                    bonus_id = 1;
                    break;
                case 16:
                    bonus_id = 2;
                    break;
                case 17:
                    bonus_id = 3;
                    break;
                case 18:
                    bonus_id = 4;
                    break;
            }

            if (bonus_id > 0)
            {
                brief.m_id = bonus_id;

                brief.m_total_production = ResourceModel.GetTotalProduction(bonus_id);
                brief.m_upkeep = ResourceModel.GetTotalUpkeep(bonus_id);
                brief.m_is_upkeep = (brief.m_id == (int)GameBaseData.Resource.TYPE_FOOD);
                brief.m_total_capacity = ResourceModel.GetTotalCapacity(bonus_id);
                
                // The defaults equal the food case. Each resource picks its production buff, its
                // per-level value key in the building buffs, and its bonus buff.
                int building_buff_type = 2;
                int building_value_key = 87;
                int building_bonus_buff_id = 49;
                switch (bonus_id)
                {
                    case (int)GameBaseData.Resource.TYPE_MONEY:
                        building_buff_type = 1;
                        building_value_key = 86;
                        building_bonus_buff_id = 53;
                        break;
                    case (int)GameBaseData.Resource.TYPE_FOOD:
                        building_buff_type = 2;
                        building_value_key = 87;
                        building_bonus_buff_id = 49;
                        break;
                    case (int)GameBaseData.Resource.TYPE_WOOD:
                        building_buff_type = 3;
                        building_value_key = 88;
                        building_bonus_buff_id = 50;
                        break;
                    case (int)GameBaseData.Resource.TYPE_STONE:
                        building_buff_type = 4;
                        building_value_key = 89;
                        building_bonus_buff_id = 51;
                        break;
                    case (int)GameBaseData.Resource.TYPE_ORE:
                        building_buff_type = 5;
                        building_value_key = 90;
                        building_bonus_buff_id = 52;
                        break;
                    default:
                        break;
                }

                brief.m_self_production = 0;
                // Level 0 has no entry in b0, so own production starts at 0; level n reads entry
                // n-1.
                if (level > 0)
                {                    
                    brief.m_self_production = data.b.b0[level - 1].dict[building_value_key].list[GameBaseData.Buff.IDX_VAL];
                }
                // Buffs are in units of 1/10000 and the product is truncated: a base of 1000 with
                // a total of 2500 adds 250, giving 1250.
                int villa_buff = BuffModel.GetTotalBuff(building_buff_type) + BuffModel.GetTotalBuff(36);
                brief.m_self_production += (int)(brief.m_self_production * (villa_buff / 10000.0));
                // The bonus buff is divided by 100, so 1500 gives 15.
                brief.m_total_bonus = BuffModel.GetTotalBuff(building_bonus_buff_id) / 100f;
            }
        }

        return brief;
    }
}
