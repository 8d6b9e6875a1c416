/// <summary>
/// Reward display kinds with gaps at 2, 12 and 13. Casting any of those ints yields an unnamed
/// value, and ONE_CRYSTAL is the zero default.
/// </summary>
public enum REWARD_SHOW_TYPE
{
    ONE_CRYSTAL = 0,
    ONE_MATERIAL = 1,
    ONE_EQUIP = 3,
    ONE_SOUL = 4,  // 玄武令
    ONE_PARTS = 5,  // 零件碎片
    CRYSTAL = 6,
    MATERIAL = 7,
    SOUL = 8,
    PARTS = 9,
    ONE_SP_CRYSTAL = 10,
    SP_CRYSTAL = 11,
    EILIE_MONSTER_KILLED = 14,  // 饥饿的以利亚
    OPEN_CHEST = 15, // 城堡宝箱
    LORD_IMAGE=16,//领主图片解锁
}
