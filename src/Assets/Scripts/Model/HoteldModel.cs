/*
 * Builds a hotel summary whose march and reinforce speed rates are the matching buff totals
 * divided by 100.
 */
using UnityEngine;

//旅馆模块功能类
public class HoteldModel
{
	//获取旅馆数据
	public static HotelBrief GetHotelBrief()
	{
		HotelBrief breif = new HotelBrief ();
		breif.m_march_speed_rate = BuffModel.GetTotalBuff ((int)BUFF_TYPE.HOTEL_TROOP_SPEED, true) / 100f;
		breif.m_reinforce_speed_rate = BuffModel.GetTotalBuff ((int)BUFF_TYPE.HERO_GROUP_SPEED, true) / 100f;
		return breif;
	}
}
