/// <summary>
/// 与服务器约定的公共定义
/// </summary>
public class NetServerCommon
{
    // 请求参数的默认值
    public enum RequestDft
    {
        Sub = -1,   // 未指定的子参数
    }
}
