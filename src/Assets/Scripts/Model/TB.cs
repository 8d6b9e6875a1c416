/// <summary>
/// 表中的参数id
/// </summary>
public class TB
{
    // game_basic 中的参数id
    public enum FACTOR_TYPE
    {
        /// <summary>
        /// The value is the parameter id in game_basic, so changing it makes callers read a
        /// different parameter.
        /// </summary>
        GEM_PROMOTE_INTERVAL = 27,  // 宝石促销弹窗间隔
    }
}
