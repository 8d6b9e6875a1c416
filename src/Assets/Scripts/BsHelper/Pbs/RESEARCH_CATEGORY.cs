/// <summary>
/// Research category ids are sparse: 1, then 6 to 10. As a result 0 and 2 to 5 have no name.
/// </summary>
public enum RESEARCH_CATEGORY
{
    ECONOMY = 1,
    FORT = 6, //过程类型
    DRAGON = 7, // 龙的能力系
    DRAGON_EUIP = 8,  // 龙魂研究系
    COMBAT = 9,  // 军事研究
    STRATEGIC_COMBAT = 10,  // 兵书
}
