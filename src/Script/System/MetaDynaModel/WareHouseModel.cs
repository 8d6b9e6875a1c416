/*
 * Computes the player's protected amount for each of five resources from buff totals.
 */
using UnityEngine;

public class WareHouseModel
{
	public WareHouseModel()
	{
	}

	//目的：获得玩家大院所有资源的保护量
	public static WareHouseBrief GetWareHouseBrief()
	{
        // Each base buff is scaled by buff 38, read as parts per ten thousand, and then floored: a
        // base of 1000 with 2500 gives floor(1000 × 1.25) = 1250.
        return new WareHouseBrief()
		{
			m_gold_protect = Mathf.FloorToInt(BuffModel.GetTotalBuff(99, true) * (1 + BuffModel.GetTotalBuff(38, true) / 10000f)),
			m_food_protect = Mathf.FloorToInt(BuffModel.GetTotalBuff(67, true) * (1 + BuffModel.GetTotalBuff(38, true) / 10000f)),
			m_wood_protect = Mathf.FloorToInt(BuffModel.GetTotalBuff(68, true) * (1 + BuffModel.GetTotalBuff(38, true) / 10000f)),
			m_stone_protect = Mathf.FloorToInt(BuffModel.GetTotalBuff(69, true) * (1 + BuffModel.GetTotalBuff(38, true) / 10000f)),
			m_ore_protect = Mathf.FloorToInt(BuffModel.GetTotalBuff(70, true) * (1 + BuffModel.GetTotalBuff(38, true) / 10000f))
		};
	}
}
