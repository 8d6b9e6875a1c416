/// <summary>
/// 网络公共定义
/// </summary>
public class NET_COMMON
{
    // 客户端平台
    public enum PLAT_FORM_TYPE
    {
        /// <summary>
        /// ANDROID starts at 1, so 0 names no platform.
        /// </summary>
        ANDROID = 1,
        IOS = 2,
    }

    // 发布渠道标记
    public enum PublishMark
    {
        /// <summary>
        /// OFFICIAL is 0, the default of a PublishMark field.
        /// </summary>
        OFFICIAL = 0,
        GOOGLE_PLAY = 1,
        APP_STORE = 2,
    }
}
