/// <summary>
/// Numbers report icon kinds. The values are sparse: 1 to 9 run in order, then 17, 18, 24 and later
/// values leave gaps at 10 to 16, 19 to 23, 27, 30, 32, 33 and 41 to 43. Zero also has no name, so
/// casting an arbitrary int can produce an unnamed value.
/// </summary>
public enum REPORT_ICON
{
    ATTACK_WIN = 1,
    ATTACK_LOSE = 2,
    SCOUT = 3,
    BE_SCOUT = 4,
    REINFORCE = 5,
    OCCUPY_TRANSPORT = 6,
    INVALID=7,
    DRAGON_RELEASE = 8,
    DRAGON_KILLED = 9,
    ALLIANCE_WAR = 17,  //跨服联盟战图标
    VISIT = 18,  //拜访
    COLLECT_TAX = 24,  //收税
    GET_THRONE_OR_PROVINCE = 25,  //进入跨服王座复活状态 或 占领城市时的邮件图标

    DRAGON_CAPTIVED = 26,  //龙被禁锢
    MANOR_DONATE = 28,  //代官捐献邮件
    DRAGON_FIGHT = 29, //龙之战
    DRAGON_RECALL = 31,//龙被召回  
    ATTACK_IDOL_WIN = 34,//攻打出征神像成功
    ATTACK_IDOL_LOSE=35,//攻打出征神像失败
    THRONE_PROTECT_END=36,//保护结束
    LOSE_THRONE=37,//失去王座
    THRONE_PROTECT_START=38,//保护期开始
    AWARD_TRAITOR=39,//叛国奖励
    AWARD_LOYOLA=40,//忠诚奖励        
    ATTACK_THRONE_WIN=44,    //攻打王座战斗结果
}
