/// <summary>
/// Numbers the pop-up window kinds. The values run without gaps from TopPop at 0 to UpdateLordImage
/// at 13, and TopPop, being zero, is the default value of an uninitialised field of this type.
/// </summary>
public enum PopWindowOrder
{
	TopPop = 0,
	/// <summary>
	/// 领主等级提升相关的任务奖励
	/// </summary>
	TaskEncourage = 1,
	/// <summary>
	/// 领主等级提升弹窗
	/// </summary>
	LordLevelUp = 2,
	/// <summary>
	/// 据点升级时的预览
	/// </summary>
	CastleLevelUpReward = 3,
	/// <summary>
	/// 龙解锁
	/// </summary>
	DragonUnlock = 4,
	/// <summary>
	/// 龙升级
	/// </summary>
	DragonLevelUp = 5,
	/// <summary>
	/// 首日特惠结算
	/// </summary>
	BountyReward = 6,
	/// <summary>
	/// 首日特惠累计
	/// </summary>
	BountyGoalReward = 7,
	/// <summary>
	/// 击杀卡瓦奖励
	/// </summary>
	DragonChallengerReward = 8,
	/// <summary>
	/// 合成装备完成
	/// </summary>
	ComposeEquipFinish = 9,
	/// <summary>
	/// 评分
	/// </summary>
	Rate = 10,
	/// <summary>
	/// 主题活动结束奖励提示
	/// </summary>
	ThemeEventRewardTip = 11,
	/// <summary>
	/// 玩法活动结束奖励提示
	/// </summary>
	EventRewardTip = 12,

    UpdateLordImage = 13,
}
