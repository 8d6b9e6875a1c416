/*
 * 配置数据的公共定义
 * */
public class ConfigHelper
{
	// 对象变化的类型
	public enum ObjectChangedTypeEnum
	{
		/// <summary>
		/// Values start at 0, so a default ObjectChangedTypeEnum reads as ADD.
		/// </summary>
		ADD = 0,
		UPDATE = 1,
		DELETE = 2,
	}
}
