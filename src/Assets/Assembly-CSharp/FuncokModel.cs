/*
 * 本地功能开关的类型（FuncOpenModel.HasLocalFuncOpen）
 * */
public class FuncokModel
{
	// 主城气泡开关（ConfigType.MAIN_SCENE_BUBBLE）
	public const int BUBLLE_SWITCH = 4;
}
