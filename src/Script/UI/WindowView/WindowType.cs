/// <summary>
/// 战报窗口的页面类型(与REPORT_TYPE的值一致)
/// </summary>
public class WindowType
{
    /// <summary>
    /// Values run from 0 to 27, one per report page, each unique and without gaps; because the
    /// summary ties them to REPORT_TYPE, a new page must take the same number as its REPORT_TYPE
    /// entry.
    /// </summary>
    public const int REPORT_BATTLE = 0;          // 攻击
    public const int REPORT_SCOUT = 1;           // 侦察
    public const int REPORT_TRANSPORT = 2;       // 运输
    public const int REPORT_NOMAL = 3;           // 增援
    public const int REPORT_MIN = 4;             // 占领
    public const int REPORT_HERO = 5;            // 集结战
    public const int REPORT_HERO_CALLBACK = 6;   // 集结增援
    public const int REPORT_DRAGON = 7;          // 释放龙
    public const int REPORT_MONSTER = 8;         // 龙被杀
    public const int REPORT_DRAGONS = 9;         // 龙战斗
    public const int REPORT_RESOURCE = 10;       // 龙采集
    public const int REPORT_DRAGON_ASSIGN = 11;  // 龙派遣
    public const int REPORT_VISIT = 12;          // 拜访
    public const int REPORT_COLLECT = 13;        // 收税
    public const int REPORT_TOLLAGE = 14;        // 过路费
    public const int REPORT_CAMP = 15;           // 营地
    public const int REPORT_HERO_SCOUT = 16;     // 王座侦察
    public const int REPORT_THRONE_1 = 17;       // 王座攻击
    public const int REPORT_THRONE_2 = 18;       // 王座集结战
    public const int REPORT_THRONE_3 = 19;       // 王座增援到达
    public const int REPORT_THRONE_4 = 20;       // 王座增援
    public const int REPORT_SCOUT_TRIBE = 21;    // 侦察神像
    public const int REPORT_IDOL = 22;           // 攻打神像
    public const int REPORT_THRONE_STATE = 23;   // 失去王座
    public const int REPORT_STRONGHOLD = 24;     // 王座争夺
    public const int REPORT_RESOURCE_FIELD = 25; // 王座和平时间
    public const int REPORT_DEFENSE_TRIBE = 26;  // 王座被攻击
    /// <summary>
    /// Highest value in use; a page added later takes the number of the REPORT_TYPE entry it
    /// mirrors, not just the next integer.
    /// </summary>
    public const int REPORT_HERO_ASSIGN = 27;    // 怪物巢穴采集
}
