/// <summary>
/// Scene kinds: MAIN is 0 and the default, then WORLD_MAP 1 and SERVER_MAP 2.
/// </summary>
public enum SCENE_TYPE
{
    MAIN = 0,
    WORLD_MAP = 1,
    SERVER_MAP = 2
}
