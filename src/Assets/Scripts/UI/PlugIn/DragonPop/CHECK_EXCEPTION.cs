// CheckRequirement.m_check_result: 0 all met, 1 resources missing, 4 gems missing.
public enum CHECK_EXCEPTION
{
    NO_EXCEPTION = 0,
    RESOURCE_NOT_ENOUGH = 1,
    /// <summary>
    /// Numbers 2 and 3 have no name here.
    /// </summary>
    GEM_NOT_ENOUGH = 4,
}
