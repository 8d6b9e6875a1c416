/*
 * 表里按百分比放大保存的数的基数
 * */
public class BigNum
{
	/// <summary>
	/// Stored table values divide by this base: a stored 150 over ONE_HUNDRED gives 1.5.
	/// </summary>
	public const int ONE_HUNDRED = 100;
}
