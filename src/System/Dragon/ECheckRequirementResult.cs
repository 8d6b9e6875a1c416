// CheckRequirement.m_check_result before anything is checked (0: all met).
public enum ECheckRequirementResult
{
    /// <summary>
    /// Zero is also the default, so an unset result reads as NO_RESULT.
    /// </summary>
    NO_RESULT = 0,
}
