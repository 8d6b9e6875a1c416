/// <summary>
/// 主界面所在的场景(与SceneType的值一致)
/// </summary>
public enum MainScene
{
    /// <summary>
    /// A SceneType value casts straight to the matching scene here.
    /// </summary>
    main = 0,
    world_map = 1,
    kindom_map = 2,
}
