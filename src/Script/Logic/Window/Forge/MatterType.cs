// Matter types of the forge materials, as MATTER_TYPE (Matter.m_matter_type, MatterModel.GetMatterById)
public static class MatterType
{
    /// <summary>
    /// Int aliases of MATTER_TYPE's five values, with second names that map onto the same numbers.
    /// </summary>
    public const int MATERIAL = (int)MATTER_TYPE.MATERIAL;
    public const int SOUL = (int)MATTER_TYPE.SOUL;
    public const int PARTS = (int)MATTER_TYPE.PARTS;
    public const int CRYSTAL = (int)MATTER_TYPE.CRYSTAL;
    public const int SPECIAL_CRYSTAL = (int)MATTER_TYPE.SPECIAL_CRYSTAL;

    public const int EQUIPMENT = MATERIAL;      //装备材料
    public const int SOUL_STONE = SOUL;         //灵魂石
    public const int EQUIP_CODE = PARTS;        //部件
    /// <summary>
    /// SLATE_STONE and GEM_EQUIPMENT_CRYSTAL_SUPER both equal SPECIAL_CRYSTAL, so a switch cannot
    /// list them as separate cases.
    /// </summary>
    public const int SLATE_STONE = SPECIAL_CRYSTAL;
    public const int GEM_EQUIPMENT_CRYSTAL = CRYSTAL;
    public const int GEM_EQUIPMENT_CRYSTAL_SUPER = SPECIAL_CRYSTAL;
}
