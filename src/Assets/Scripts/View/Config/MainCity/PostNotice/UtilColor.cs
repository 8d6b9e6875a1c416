/*
 * Holds the two hint colors, white and red, as public static fields that any code can reassign.
 */
using UnityEngine;

/*
 * 输入字数提示的颜色：正常 / 超出上限
 * */
public class UtilColor
{
	public static Color UnitTextUIColor = Color.white;
	public static Color UnityTextUIColor = Color.red;
}
