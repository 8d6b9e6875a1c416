/// <summary>
/// An ad slot with a valid flag, icon, stay time, target link and time window.
/// </summary>
public struct IdfaAd
{
	public bool m_valid;

	public string m_icon_name;
	public int m_stay_time;
	public string m_target_url;
	public long m_start_time;
	public long m_end_time;
}
