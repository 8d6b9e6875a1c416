/// <summary>
/// 请求返回码
/// </summary>
public enum NetErrorTable
{
    /// <summary>
    /// Zero, which is also the default value of this enum type.
    /// </summary>
    NO_ERROR = 0,
}
