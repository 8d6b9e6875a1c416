/*
 * Mask 窗口的数据：登录后挂上网络请求结束的监听，请求结束时关闭 Mask
 * */
public class MaskModel
{
	/// <summary>
	/// Init only forwards to MaskCtl.Init and keeps no state of its own.
	/// </summary>
	public static void Init()
	{
		MaskCtl.Init();
	}
}
