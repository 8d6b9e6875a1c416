// The hotel's march speed bonuses (HoteldModel.GetHotelBrief)
public struct HotelBrief
{
	/// <summary>
	/// Both rates are floats, so fractional speed bonuses keep their precision.
	/// </summary>
	public float m_march_speed_rate;
	public float m_reinforce_speed_rate;
}
