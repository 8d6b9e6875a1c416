/// <summary>
/// 集结栏位购买方式（rally_buy_slot 的 key1）
/// </summary>
public enum S2C_ACTION
{
	/// <summary>
	/// Sent as key1 by its int value; only these two values are defined.
	/// </summary>
	ACTION_BUY = 0,     // 购买
	ACTION_UNSEAL = 1,  // 解锁
}
