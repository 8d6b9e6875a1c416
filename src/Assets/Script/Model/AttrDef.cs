// Attributes of the lord and the dragon kept as buffs (BUFF_TYPE numbers).
public enum AttrDef
{
    /// <summary>
    /// Each member takes a BUFF_TYPE number, so an int cast gives the buff id.
    /// </summary>
    Energy = BUFF_TYPE.DRAGON_STAMINA_LIMIT,
    DragonSkillPoint = BUFF_TYPE.INCREACE_DRAGON_SKILL_POINT,
    LordSkillPoint = BUFF_TYPE.INCREACE_LORD_SKILL_POINT,
    DragonMonsterSkillPoint = BUFF_TYPE.INCREACE_MONSTER_SKILL_POINT,
}
