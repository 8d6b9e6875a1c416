public enum REPORT_TYPE
{
    ATTACK = 0,
    SCOUT = 1,
    TRANSPORT = 2,
    REINFORCE = 3,
    OCCUPY = 4,
    RALLY_WAR = 5,
    RALLY_REINFORCE = 6,
    DRAGON_RELEASE = 7,
    DRAGON_KILLED = 8,
    DRAGON_FIGHT = 9,
    DRAGON_COLLECT = 10,
    DRAGON_ASSIGN = 11,
    VISIT = 12,
    COLLECT_TAX = 13,
    TOLLAGE = 14,
    CAMP = 15,
	THRONE_SCOUT = 16,    //新增王座侦察报告
    THRONE_ATTACK = 17,   //新增王座攻击报告
	THRONE_RALLY_WAR = 18,//新增王座集结战报告
	THRONE_REINFORCE = 19,//新增到达王座的部队的报告
	THRONE_DISPATCH = 20,  //新增王座的增援报告
	IDOL_SCOUT=21,//侦察神像邮件
	IDOL_ATTACK=22,//攻打神像邮件
	THRONE_LOSS = 23,//失去王座
	THRONE_CONTENTION=24,//王座争夺
	THRONE_PEACE_TIME=25,//王座和平时间
	THRONE_DEFEND=26,//王座被攻击的消息
    INVALID = -1,
}
