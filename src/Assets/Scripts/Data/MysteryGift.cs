/// <summary>
/// Mystery gift states, internal and numbered NORMAL 0 to ACC_CLAIM 2, plus the gift record.
/// </summary>
enum MYSTERYGIGT_STATUS
{
	NORMAL = 0,
	ACC_SET,
	ACC_CLAIM,
}

public struct MysteryGift
{
	public bool m_is_valid;
	public long m_end_time;
	public Reward m_reward;
	public int m_status;
}
