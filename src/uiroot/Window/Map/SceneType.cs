/// <summary>
/// 切换场景时传给主界面的场景类型("scene_type")
/// </summary>
public enum SceneType
{
	/// <summary>
	/// MdUtil sends 0 for FreeMap, 1 for WorldMap and 2 for ServerMap.
	/// </summary>
	MAIN_SCENE = 0,
	WORLD_SCENE = 1,
	CHANNEL_SCENE = 2,
}
