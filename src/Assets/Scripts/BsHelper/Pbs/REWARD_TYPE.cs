public enum REWARD_TYPE
{
    ITEM = 0,
    GEM = 1,
    HONOR = 2,
    RESOURCE = 3,
    TROOP = 4,
    LORD_EXP = 5,
    POPULATION = 6,
    BUILDING_LEVEL = 7,
    RESEARCH_LEVEL = 8,
    LORD_LEVEL = 9,
    AL_GIFT = 10,
    VIP_POINT = 11,
    RATE = 12,
    HAPPYNESS = 13,  // 领主幸福损
    VIP_LV = 14,
    VIP_TIME = 15,
    FORT = 16,  // 城防奖励
    KNIGHT_EXP = 17,
    KNIGHT_LV = 18,
    SPEEDUP_TIME = 19,  // 加党减时
    SPEEDUP_PERCENT = 20,
    DRAGON_SKILL_LEVEL = 21,
    KNIGHT_HIGH_LEVEL = 22,
    EQUIP = 23,
    EQUIP_CRYSTAL = 24,
    EQUIP_MATERIAL = 25,
    FUND = 26,
    LOYALTY = 27,  // 忠诚
    SKILL_POINT = 28,
    INTEGRATION = 29,
    BUILDING = 30,  // 建筑的奖励
    BUILDING_LV_FUNC = 31,
    EQUIP_SOUL = 32,  // 玄武令 专属
    EQUIP_PARTS = 33,  // 零件碎片，专属
    HERO_ENERGY = 34, // 玄武令 专属
    EQUIP_SPECIAL_CRYSTAL = 35, //  一种操作，专属
    MONSTER_SKILL_LEVEL = 36,  // 怪物技能等级
    GAME_AGES = 38,
    PLAYER_REG_TIMES = 39,  // 玩家的注册次数

    THRONE_RESEARCH_LEVEL = 40,	
    LORD_SKILL_POINT = 41,
    LORD_SKILL_LEVEL = 42,
    THRONE_RESOURCE = 43,  
    DRAGON_EXP = 44,  // 龙经验
    DRAGON_LEVEL = 45,  // 龙等级
    DRAGON_SKILL_TOTAL = 46,  // 龙技能进度
    LORD_SKILL_TOTAL = 47,
    DRAGON_MONSTER_SKILL_TOTAL = 48,  // 龙技能+阵营技能进度
    THRONE_RESEARCH_SPEEDUP = 49,
    EQUIP_MATERIAL_TYPE= 50,

    SCROLL = 51, // 道具 圣典笔记
    DRAGON_SHARD = 52, // 道具 龙鳞

    GOBLIN = 53,  // 宝石工会 宝石
    LORD_IMAGE=54,//领主图片解锁
	DECORATION = 55, // 资源建筑美化度值

	OTHER = 100,
    END
}
