/// <summary>
/// Server maintenance and update states; RUNNING and ACTIVATE are aliases that share 2 and 3 with
/// MAINTAINING and FORCE_UPDATE.
/// </summary>
public enum MAINTAIN_STATUS
{
	NORMAL = 0,//正常
	TO_MAINTAIN,//即将维护
	MAINTAINING,//维护中
	FORCE_UPDATE,//强制更新
	ADVICE_UPDATE,//建议更新
	RUNNING = MAINTAINING,//维护中
	ACTIVATE = FORCE_UPDATE,//强制更新
}

public struct MaintainInfo
{
	public int m_status;//MAINTAIN_STATUS
	public long m_begin_time;//开始时间
	public long m_end_time;//结束时间
	public string m_app_url;//跳转地址
	public string m_maintain_info;//维护描述信息
};
