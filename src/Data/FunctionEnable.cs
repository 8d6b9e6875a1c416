// Whether a chest's reward is unlocked (its IS_UNLOCK field).
public enum FunctionEnable
{
    /// <summary>
    /// Only 1 means enabled; zero, the enum default, has no name here.
    /// </summary>
    Enabled = 1,
}
