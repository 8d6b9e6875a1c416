/// <summary>
/// Relocation kinds are numbered from 1, so a zero-initialised value matches no named member.
/// </summary>
public enum RELOCATE_TYPE
{
    NORMAL = 1,
    DESERT = 2,
    KVK_RETURN = 3
}
