/*
 * Enumerates the named text looks for UI labels, plus a struct holding the settings one look
 * applies: font size and style, colour, an effect with its offset and colour, and letter spacing.
 * Nothing in this file links a LabelStyle member to its LabelStyleInfo.
 */
using UnityEngine;

public enum LabelStyle
{
	/// <summary>
	/// None is -1, so the first real style, Brown20N, gets 0 and each later member counts up by
	/// one. Inserting or reordering members changes the number of every later style, and Unity
	/// stores enum fields by that number.
	/// </summary>
	None = -1,

	Brown20N,
	Brown20B, //国家标题
	Brown20Nown, //非激活按钮
	Brown22N,
	Brown22B,
	Brown22BOutlineIcon,  //菜单Dialog颜色
	Brown24N, //联盟背包数量
	Brown24B,
	Brown26B,

	Red28B,

	Gray18N,
	GrayWhite18N, // 断线重连正在连接

	White18B,
	White20BOutline,
	White20BOutlinejindutiaoanniu,
	White22BShadow,
	White22BOutline, // 屏幕顶部名称
	White22BRedUnder,
	White24N, // 排行榜剩余时间
	White24B,

	BackGroundWhite24B,

	White26NOutline,
	White26BOutline, 

	Yellow20N,
	Yellow20NForgeInfo,
	Yellow20NEquipIcon, // 武器图标
	Yellow22N,

	Yellow22N2,
	Yellow22BOutline,
	Yellow22BShadow,
	LightYellow24BOutline,
	Yellow24BOutlineBlock,
	Yellow26BOutline,
	Yellow26BShadow, // 士兵训练

	Yellow26Nxuanzhong, // 士兵训练选中
	Yellow26Nweixuanzhong, // 士兵训练未选中

	LightYellow20N, 

	Yellow24BOutline,

	LightYellow26BOutline,
	Green22BOutline,

	Green20N, // 购买界面数量

	Green24N,
	Green26B,

	Red20N, // 聊天时间

	Red22BOutline,
	Red24B, //联盟设置
	Red24N2, // 联盟设置
	Red24N,

	Blue22N,

	Black20B,
	Black22B,
	Black26B,

	Pink14BOutlineLevel,

	Pink14BName,

	Pink14Btime, // 城堡上面时间

	ButtonOffWhite26BOutline,
	ButtonOffNumberWhite26NOutline,
	Free24B,
	AltarBoostOff24B,


	KnightName20BOutline, // 骑士名称
	KnightLevel18BOutline, // 骑士等级
	KnightAssign18NOutline, // 已经指派骑士
	KnightLevelMax18BOutline, // 已经满级
	KnightOut18NOutline, // 外出中

	TroopFortNameWhite18N,
	TroopFortNumberWhite18B,

	ResearchPointWhite18BOutline, // 研究科技当前等级
	ResearchNameWhite18NOutline,

				     Blue24N,

				     ToolbarWhite24N,

				     TipsWhite24BOutline,

				     White20B,

				     Green24B,
				     White22B,

				     ButtonOffRed26N,

				     TopBlock2White24B,
				     Yellow22B,

				     Yellow22Nresourcelow,

				     Red22B,
				     Green20B,

				     White17Btag,
				     Yellow36B,

				     BlueTipsNumber22BOutline,
				     Gift24B,
				     Gift22N,

				     ChatGiftTime22N,

				     ChatGiftText22N,

				     Yellow20B,

				     Red20B,
				     Tips26WhiteB,
				     Tips24WhiteN,

				     TrailFieldRed,
				     TrailFieldYellow,
				     TrailFieldBlue,
				     Blue24B,

				     EventKingdomYellow18N,
				     TitleName,
				     Chat24BrownN,
				     BackCity,
				     DecorationPop,

				     BuildingPop,

				     ThroneKingName,
				     ThroneAllianceName,
				     ThroneProtected,
				     ThroneCivilized,
				     GemKindNameWhite18N,
				     GemKindDayWhite18B,
	/// <summary>
	/// TOP, NORMAL and the two Red20BLACK entries carry on the same count after GemKindDayWhite18B.
	/// </summary>
	TOP,
	NORMAL,
	Red20BLACK,
	Red20BLACK_O,
}

public struct LabelStyleInfo
{
	public int fontSize;
	public FontStyle fontStyle;
	public Color color;
	/// <summary>
	/// UILabel.Effect is the effect enum of the NGUI label type; effectDistance and effectColor are
	/// stored whatever effect is chosen.
	/// </summary>
	public UILabel.Effect effectStyle;
	public Vector2 effectDistance;
	public Color effectColor;
	/// <summary>
	/// spacingX and spacingY are ints, so only whole-unit gaps can be set.
	/// </summary>
	public int spacingX;
	public int spacingY;
}
