// Skill states of HeroSkillBrief.m_status
public enum HERO_SKILL_STATUS
{
    /// <summary>
    /// Status 1 has no member here; only 0 and 2 are named.
    /// </summary>
    VALID = 0,
    SKILL_FULL_LV = 2,
}
