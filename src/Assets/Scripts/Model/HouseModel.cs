using UnityEngine;

//民居模块功能类
/// <summary>
/// House model.
/// </summary>
public class HouseModel
{

    //获取民居信息
    //@return：HouseBrief
	/// <summary>
	/// Gets the house brief.
	/// </summary>
	/// <returns>The house brief.</returns>
	/// <param name="level">Level.</param>
    public static HouseBrief GetHouseBrief(int level)
    {
        HouseBrief b = new HouseBrief();
        GameBaseData.Building house = BuildingModel.GetBuildingByType((int)BUILDING_TYPE.BT_HOUSE);
        int game_consts_income = (int)BUFF_TYPE.GOLD_INCOME_ADD;
        int game_const_troop_attack = (int)BUFF_TYPE.RECRUITIN_TROOP_ATTACK;
        int game_consts_train_speed = (int)BUFF_TYPE.RECRUITIN_SPEED_POP;
        b.m_self_bouns = 0;
        //只有等级为1以上的时候，才会显示额外的属性
        if (level > 0)
        {
            if (house.b.b0[level - 1].dict.ContainsKey(game_consts_income))  //拥有野外捕猎物的加成
            {
                b.m_self_bouns = (int)house.b.b0[level - 1].dict[game_consts_income].list[(int)ARRAY_INDEX.AI_1];
            }
            if (house.b.b0[level - 1].dict.ContainsKey(game_consts_train_speed))  //拥有招募兵的加成
            {
                b.m_self_train_speed = house.b.b0[level - 1].dict[game_consts_train_speed].list[(int)ARRAY_INDEX.AI_1] / (float)BigNum.ONE_HUNDRED;
            }
            if (house.b.b4[level - 1].dict.ContainsKey(game_const_troop_attack))  //士兵攻击系数
            {
                b.m_cur_troop_attack = house.b.b4[level - 1].dict[game_const_troop_attack].list[(int)ARRAY_INDEX.AI_1] / (float)BigNum.ONE_HUNDRED;
            }
        }
        //这里是总属性
        int global_bonus = BuffModel.GetTotalBuff((int)BUFF_TYPE.GOLD_OUTPUT_GLOBAL, true) + BuffModel.GetTotalBuff((int)BUFF_TYPE.INDUSTRY_OUTPUT_GLOBAL, true);
        b.m_self_bouns = b.m_self_bouns + (int)(b.m_self_bouns * (global_bonus / (double)NumeraryBase.TEN_THOUSANDTH));

#if D_FORBIDDEN_PRODUCTION
#else
        b.m_total_bouns = BuffModel.GetTotalBuff(game_consts_income, true);
#endif
        JSONObject base_json = UserData.GetBaseJson();
        if (JSONObject.IsValid(base_json))
        {
            JSONObject base_property_json = base_json["production"];
            JSONObject resource_json = base_property_json["0" ];
            b.m_total_bouns = (int)resource_json[(int)ARRAY_INDEX.AI_1].l;
        }
        else
        {
            b.m_total_bouns = b.m_total_bouns + (int)(global_bonus * 1f / (float)NumeraryBase.TEN_THOUSANDTH * b.m_total_bouns);
        }
        b.m_total_capacity = BuffModel.GetTotalBuff((int)BUFF_TYPE.RESOURCE_CAP, true);
        b.m_total_train_speed = (float)BuffModel.GetTotalBuff((int)BUFF_TYPE.RECRUITIN_SPEED_POP, true) / (float)BigNum.ONE_HUNDRED;
        return b;
    }
}
