/*
 * Static helpers for NGUI widgets: they turn hex strings and color ids into Colors and wrap text
 * in NGUI color tags, set label styles and cut labels to length, and move or resize widgets by
 * bounds measured in a shared parent's space. The layout helpers each work out an offset on one
 * axis from two bounds and add it to localPosition, so they assume sizes and positions are already
 * current when called. The only mutable shared state is a weak table holding each widget's first
 * depth for SetShadowItemDepth. The rest switches colliders, selected children and gray tints on
 * or off, sets icons, and shows or clears the weak-load animation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

/*
 * 界面工具：控件排版、点击、文字样式与颜色、图标、加载动画
 * */
public class UiUtil
{
	public enum ButtonGroupColor
	{
		WHITE = 0,
		YELLE = 1,
		GREY = 2,
	}

	// 常用颜色
	public class StaticColor
	{
		public static Color White = Color.white;
		/// <summary>
		/// Built through IntToColor; the eight-digit strings end in FF, so these colors have full
		/// alpha.
		/// </summary>
		public static Color Color_Grey = IntToColor("#8E8E8EFF");
		public static Color Color_Orange = IntToColor("#ED9312FF");
		public static Color Color_GT_Green1 = IntToColor("#127807FF");
		public static Color Color_GT_Black1 = IntToColor("#4B340EFF");
	}

	// 转义颜色表（按编号）：0 正文棕，1 绿，2 红，3 蓝，4 紫，5 橙，6 黄，7 白，8 灰 ...
	static readonly string[] m_esc_color_list = new string[]
	{
		"4B340E", "127807", "B50D00", "3673FF", "A335EE", "ED9312", "FFD200", "FFFFFF",
		"8E8E8E", "32C0DC", "D23737", "005A05", "8A0808", "30B3CC", "FF2A00", "1C2A3C",
	};

	public const string WEAK_LOAD_PATH = "animation/ui_weak_load";
	public const string WEAK_LOAD_NAME = "ui_weak_load";
	public const string DRAGON_MODEL_PATH = "prefab/scene/DragonScene/DragonModel";

	/// <summary>
	/// Keys are held weakly, so an entry can be collected once its widget is gone; the value is the
	/// boxed depth seen on the first SetShadowItemDepth call, which keeps repeated calls from
	/// stacking their offsets.
	/// </summary>
	static ConditionalWeakTable<UIWidget, object> m_shadow_base_depth = new ConditionalWeakTable<UIWidget, object>();

	#region 颜色
	// "#RRGGBB" 或 "#RRGGBBAA"
	public static Color IntToColor(string hex)
	{
		// Null or empty input, and any text Convert cannot parse as hex (bad characters, or more
		// than eight digits overflowing a uint), falls back to white instead of throwing.
		if (string.IsNullOrEmpty(hex))
			return Color.white;
		hex = hex.TrimStart('#');
		uint val = 0;
		try
		{
			val = Convert.ToUInt32(hex, 16);
		}
		catch (Exception)
		{
			return Color.white;
		}
		// Any string of six digits or fewer is read as RGB with no alpha: it is shifted up a byte
		// and given FF, so "ED9312" becomes 0xED9312FF.
		if (hex.Length <= 6)
			val = (val << 8) | 0xFF;
		return IntToColor(val);
	}

	public static Color IntToColor(uint val)
	{
		// Reads the value as 0xRRGGBBAA, with red in the top byte and alpha in the bottom one;
		// 0x127807FF gives r about 0.07, g 0.47, b 0.03 and a 1.
		float r = ((val >> 24) & 0xFF) / 255f;
		float g = ((val >> 16) & 0xFF) / 255f;
		float b = ((val >> 8) & 0xFF) / 255f;
		float a = (val & 0xFF) / 255f;
		return new Color(r, g, b, a);
	}

	public static Color GetEnumColor(int color_id)
	{
		// Ids outside 0 to 15 fall back to entry 0, so a bad id never throws.
		if (color_id < 0 || color_id >= m_esc_color_list.Length)
			color_id = 0;
		return IntToColor("#" + m_esc_color_list[color_id]);
	}

	// 颜色名的枚举（YELLOW、GREEN ...）按名字取色，其他按编号取转义颜色
	static readonly string[,] m_color_name_list = new string[,]
	{
		{ "YELL", "FFD200" }, { "GREEN", "127807" }, { "RED", "B50D00" }, { "BLUE", "3673FF" },
		{ "PURPLE", "A335EE" }, { "ORANGE", "ED9312" }, { "WHITE", "FFFFFF" }, { "GREY", "8E8E8E" },
		{ "GRAY", "8E8E8E" }, { "BLACK", "1C2A3C" }, { "BROWN", "4B340E" },
	};

	public static Color GetEnumColor(Enum color_enum)
	{
		// Matches by substring in table order, so the first key found in the name wins;
		// ButtonGroupColor.YELLE matches YELL, and a name such as DARKRED matches RED.
		string name = color_enum.ToString().ToUpper();
		for (int i = 0; i < m_color_name_list.GetLength(0); ++i)
		{
			if (name.Contains(m_color_name_list[i, 0]))
				return IntToColor("#" + m_color_name_list[i, 1]);
		}
		// No color name matched, so the enum's integer value is used as an escape color id, and
		// the int overload's range check applies.
		return GetEnumColor(Convert.ToInt32(color_enum));
	}

	static string ColorToHex(Color color)
	{
		// Alpha is dropped because the tag takes only RRGGBB; each channel is rounded and clamped,
		// so 0.47 gives 120, written as 78.
		int r = Mathf.Clamp(Mathf.RoundToInt(color.r * 255f), 0, 255);
		int g = Mathf.Clamp(Mathf.RoundToInt(color.g * 255f), 0, 255);
		int b = Mathf.Clamp(Mathf.RoundToInt(color.b * 255f), 0, 255);
		return r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
	}

	// NGUI 颜色标记：[RRGGBB]str[-]
	public static string InsertColorForString(Color color, string str)
	{
		// Green text becomes "[127807]text[-]"; the closing [-] returns the text after it to the
		// previous color.
		return "[" + ColorToHex(color) + "]" + str + "[-]";
	}

	public static string InsertColorForString(int color_id, string str)
	{
		return InsertColorForString(GetEnumColor(color_id), str);
	}

	public static string InsertColorForString(Enum color_enum, string str)
	{
		return InsertColorForString(GetEnumColor(color_enum), str);
	}
	#endregion

	#region 文字
	public static void SetLabel(Transform trans, string text)
	{
		// A null transform, or one without a UILabel, leaves things unchanged and does not throw.
		if (trans == null)
			return;
		UILabel label = trans.GetComponent<UILabel>();
		if (label != null)
			label.text = text;
	}

	public static string GetLabel(Transform trans)
	{
		if (trans == null)
			return string.Empty;
		UILabel label = trans.GetComponent<UILabel>();
		return label != null ? label.text : string.Empty;
	}

	public static Font GetFont()
	{
		// FindObjectOfType searches the whole scene for any UILabel and borrows its true-type
		// font; when no label has one, the font comes from the Font/font resource.
		UILabel label = UnityEngine.Object.FindObjectOfType<UILabel>();
		if (label != null && label.trueTypeFont != null)
			return label.trueTypeFont;
		return Resources.Load("Font/font") as Font;
	}

	// 样式名即样式：颜色 + 字号 + B(粗)/N(常规) + Outline/Shadow，eg: Brown24B、White22BOutline
	public static void SetLabelStyle(Transform trans, LabelStyle style)
	{
		// LabelStyle.None, a null transform or a missing UILabel leave the label as it is.
		if (trans == null || style == LabelStyle.None)
			return;
		UILabel label = trans.GetComponent<UILabel>();
		if (label == null)
			return;
		string name = style.ToString();

		// The first run of digits in the style name is the font size: in White22BOutline the
		// digits "22" sit at indexes 5 and 6, so size_begin is 5 and size_end is 7.
		int size_begin = -1;
		int size_end = -1;
		for (int i = 0; i < name.Length; ++i)
		{
			if (char.IsDigit(name[i]))
			{
				if (size_begin < 0)
					size_begin = i;
				size_end = i + 1;
			}
			else if (size_begin >= 0)
			{
				// Stops at the first non-digit after the run, so any later digits in the name are
				// ignored.
				break;
			}
		}
		// A style name with no digits keeps the label's current size and font style, and only its
		// color and effect change.
		if (size_begin >= 0)
		{
			label.fontSize = int.Parse(name.Substring(size_begin, size_end - size_begin));
			// Bold only when the character right after the number is 'B'; White22BOutline has 'B'
			// at index 7, while an 'N' or any other character there gives normal.
			bool bold = size_end < name.Length && name[size_end] == 'B';
			label.fontStyle = bold ? FontStyle.Bold : FontStyle.Normal;
		}

		label.color = GetStyleColor(name);
		// Outline is tested before Shadow, and the effect color is always black; a name with
		// neither clears the effect.
		if (name.Contains("Outline"))
		{
			label.effectStyle = UILabel.Effect.Outline;
			label.effectColor = Color.black;
		}
		else if (name.Contains("Shadow"))
		{
			label.effectStyle = UILabel.Effect.Shadow;
			label.effectColor = Color.black;
		}
		else
		{
			label.effectStyle = UILabel.Effect.None;
		}
	}

	static Color GetStyleColor(string style_name)
	{
		// The order of these tests matters: LightYellow must come before Yellow, which it
		// contains. A name that matches none of them, such as White22BOutline, falls through to
		// white.
		if (style_name.Contains("LightYellow"))
			return IntToColor("#FFF1B5FF");
		if (style_name.Contains("Brown"))
			return IntToColor("#4B340EFF");
		if (style_name.Contains("Red"))
			return IntToColor("#B50D00FF");
		if (style_name.Contains("Gray"))
			return IntToColor("#5E5E5DFF");
		if (style_name.Contains("Yellow") || style_name.Contains("Gift"))
			return IntToColor("#FFD200FF");
		if (style_name.Contains("Green"))
			return IntToColor("#127807FF");
		if (style_name.Contains("Blue"))
			return IntToColor("#3673FFFF");
		if (style_name.Contains("Black"))
			return IntToColor("#1C2A3CFF");
		if (style_name.Contains("Pink"))
			return IntToColor("#FF8FB8FF");
		return Color.white;
	}

	// 按字符数截断（汉字等宽字符算 2 个），超出加 "..."
	public static string ConstrainString(string str, int max_len)
	{
		return ConstrainStringSafe(str, max_len, true);
	}

	public static string ConstrainStringSafe(string str, int max_len, bool add_ellipsis = true)
	{
		// Null or empty text, or a max_len of zero or less, is returned unchanged.
		if (string.IsNullOrEmpty(str) || max_len <= 0)
			return str;
		int len = 0;
		for (int i = 0; i < str.Length; ++i)
		{
			// Characters above 127 count as 2 and ASCII characters as 1. With max 5, "ab中文" counts
			// 1, 2, 4, then 6 at index 3, so the result is "ab中..."; the ellipsis itself is not
			// counted against max_len.
			len += str[i] > 127 ? 2 : 1;
			if (len > max_len)
			{
				// 不拆开代理对
				int cut = i;
				// Each surrogate half counts 2, so the limit can fall between the two halves of a
				// pair; stepping back one drops the high half rather than leaving it alone.
				if (cut > 0 && char.IsHighSurrogate(str[cut - 1]))
					cut--;
				string ret = str.Substring(0, cut);
				return add_ellipsis ? ret + "..." : ret;
			}
		}
		// Text that fits is returned as it is, with no ellipsis.
		return str;
	}

	// 把第二个标签紧接在第一个标签的文字后面
	public static void MergeTwoLabels(Transform first, Transform second)
	{
		// Measures the whole subtree of both labels and leaves no gap between them.
		SetWidgetLeftRight(first, second, 0f, true);
	}
	#endregion

	#region 排版
	static Bounds GetBounds(Transform relative_to, Transform trans, bool whole)
	{
		// When whole is false, only the widget's own four world corners are mapped into
		// relative_to's space and its children are ignored. When whole is true, or trans has no
		// UIWidget, NGUI measures the whole subtree.
		if (!whole)
		{
			UIWidget widget = trans.GetComponent<UIWidget>();
			if (widget != null)
			{
				Vector3[] corners = widget.worldCorners;
				// Starting from a zero-size box at the first corner keeps relative_to's origin out
				// of the result.
				Bounds b = new Bounds(relative_to.InverseTransformPoint(corners[0]), Vector3.zero);
				for (int i = 1; i < 4; ++i)
					b.Encapsulate(relative_to.InverseTransformPoint(corners[i]));
				return b;
			}
		}
		return NGUIMath.CalculateRelativeWidgetBounds(relative_to, trans);
	}

	// down 紧贴在 up 的下方，间隔 padding；abs 为 true 时按整棵子树的范围计算
	// isForceCalcullateAfterAdd：刚加入的 widget 也要重新计算范围（这里的范围每次都是现算的）
	public static void SetWidgetUpDown(Transform up, Transform down, float padding = 0f, bool abs = false, bool isForceCalcullateAfterAdd = false)
	{
		// A null transform, the same transform twice, or a down with no parent to measure in
		// leaves things unchanged.
		if (up == null || down == null || up == down || down.parent == null)
			return;
		Transform parent = down.parent;
		Bounds up_bounds = GetBounds(parent, up, abs);
		Bounds down_bounds = GetBounds(parent, down, abs);
		// Both bounds are in down.parent's space, the same space as down.localPosition, so the
		// offset adds directly. With up's bottom at -40, padding 10 and down's top at 5, down
		// moves by -55.
		float offset = (up_bounds.min.y - padding) - down_bounds.max.y;
		down.localPosition += new Vector3(0f, offset, 0f);
	}

	// right 紧贴在 left 的右边，间隔 padding_between
	public static void SetWidgetLeftRight(Transform left, Transform right, float padding_between = 0f, bool abs_right = false)
	{
		if (left == null || right == null || left == right || right.parent == null)
			return;
		Transform parent = right.parent;
		Bounds left_bounds = GetBounds(parent, left, abs_right);
		Bounds right_bounds = GetBounds(parent, right, abs_right);
		// With left's right edge at 100, a gap of 4 and right's left edge at 80, right moves 24
		// along x; abs_right applies to the measurement of both transforms.
		float offset = (left_bounds.max.x + padding_between) - right_bounds.min.x;
		right.localPosition += new Vector3(offset, 0f, 0f);
	}

	// 在 root 里按 pivot 角落放置 widget，x/y 为到边的距离
	public static void SetWidgetInternalAnchor(Transform root, Transform widget, float x, float y, UIWidget.Pivot pivot)
	{
		if (root == null || widget == null || widget.parent == null)
			return;
		Transform parent = widget.parent;
		Bounds root_bounds = GetBounds(parent, root, false);
		Bounds w_bounds = GetBounds(parent, widget, false);
		// The pivot offset picks the point on each box to line up. With a root spanning x 0 to
		// 200, an x of 10 and a right pivot (po.x 1), the target is 190; a widget spanning 50 to
		// 90 measures 90 there and moves 100. At a centre pivot (0.5) the insets cancel and the
		// midpoints line up.
		Vector2 po = UIWidget.GetPivotOffset(pivot);
		// po: (0,0) 左下 (1,1) 右上
		float target_x = Mathf.Lerp(root_bounds.min.x + x, root_bounds.max.x - x, po.x);
		float target_y = Mathf.Lerp(root_bounds.min.y + y, root_bounds.max.y - y, po.y);
		float cur_x = Mathf.Lerp(w_bounds.min.x, w_bounds.max.x, po.x);
		float cur_y = Mathf.Lerp(w_bounds.min.y, w_bounds.max.y, po.y);
		widget.localPosition += new Vector3(target_x - cur_x, target_y - cur_y, 0f);
	}

	// 背景高度包住内容：内容高度 + 上下各 padding + extra（加在底部）
	public static void SetBackgroundHeight(Transform content, Transform bg, float padding = 0f, float extra = 0f)
	{
		if (content == null || bg == null || bg.parent == null)
			return;
		UIWidget bg_widget = bg.GetComponent<UIWidget>();
		if (bg_widget == null)
			return;
		// The content is measured as a whole subtree, while bg is measured by its own widget only.
		Bounds c = NGUIMath.CalculateRelativeWidgetBounds(bg.parent, content);
		// Content 80 tall with padding 10 and extra 6 gives a height of 106.
		bg_widget.height = Mathf.RoundToInt(c.size.y + padding * 2f + extra);
		// Measured after the resize, because changing the height moves bg's edges around its
		// pivot.
		Bounds b = GetBounds(bg.parent, bg, false);
		// Moves bg so its top sits padding above the content's top (content top 40 and padding 10
		// put bg's top at 50), so extra only lengthens the bottom.
		float offset = (c.max.y + padding) - b.max.y;
		bg.localPosition += new Vector3(0f, offset, 0f);
	}

	// 背景高度包住内容：align 为 TOP 时背景顶边与内容顶边对齐，高度为内容高度 + padding
	// （align 用 Enum 接收，免得字面量 0 的调用与上面的重载冲突）
	public static void SetBackgroundHeight(Transform content, Transform bg, Enum align, float padding)
	{
		// Equals on the boxed enum is true only for AlignEnum.TOP itself, not for another enum
		// type's 0. TOP puts all of padding at the bottom with the top edges flush; any other
		// value puts half on each side. Either way the height grows by padding.
		if (!AlignEnum.TOP.Equals(align))
			SetBackgroundHeight(content, bg, padding / 2f);
		else
			SetBackgroundHeight(content, bg, 0f, padding);
	}

	// 背景宽度包住内容：内容宽度 + 左右各 padding + extra（加在右边）
	public static void SetBackgroundWidth(Transform content, Transform bg, float padding = 0f, float extra = 0f)
	{
		if (content == null || bg == null || bg.parent == null)
			return;
		UIWidget bg_widget = bg.GetComponent<UIWidget>();
		if (bg_widget == null)
			return;
		Bounds c = NGUIMath.CalculateRelativeWidgetBounds(bg.parent, content);
		bg_widget.width = Mathf.RoundToInt(c.size.x + padding * 2f + extra);
		Bounds b = GetBounds(bg.parent, bg, false);
		// Lines bg's left edge up padding to the left of the content, so extra only widens the
		// right; content 120 wide with padding 8 gives a width of 136.
		float offset = (c.min.x - padding) - b.min.x;
		bg.localPosition += new Vector3(offset, 0f, 0f);
	}

	public static void SetBackgroundSize(Transform content, Transform bg, Vector2 padding)
	{
		// Halves the padding per side, so the total added on each axis equals padding.x and
		// padding.y; the width is set first, and each call measures again.
		SetBackgroundWidth(content, bg, padding.x / 2f);
		SetBackgroundHeight(content, bg, padding.y / 2f);
	}

	// 控件大小适配文字：bg 包住 label，左右各 padding_x，上下各 padding_y
	public static void AdaptWidgetSize(Transform label, Transform bg, float padding_x, float padding_y)
	{
		// Unlike SetBackgroundSize, padding here is per side: a padding_x of 8 adds 16 to the
		// width.
		SetBackgroundWidth(label, bg, padding_x);
		SetBackgroundHeight(label, bg, padding_y);
	}

	// target 在 common_root 下的位置，换算成 dest 所在（dest.parent）坐标系的本地坐标
	public static Vector3 GetLocalPostionByCommonRoot(Transform target, Transform dest, Transform common_root)
	{
		// target is first brought into common_root's space. The ancestors of dest, from
		// dest.parent up to but not including common_root, are then undone in turn. dest must not
		// be null, and common_root should be an ancestor of both transforms, or the walks run on
		// to the top of the hierarchy.
		Vector3 pos = PosInRoot(target, common_root);
		List<Transform> chain = new List<Transform>();
		Transform cur = dest.parent;
		while (cur != null && cur != common_root)
		{
			chain.Add(cur);
			cur = cur.parent;
		}
		// Walks from the outermost ancestor inwards, which reverses the order PosInRoot used to
		// apply them.
		for (int i = chain.Count - 1; i >= 0; --i)
		{
			Transform t = chain[i];
			// Reverses pos = rotation * (scale * p) + position by removing the position, then the
			// rotation, then dividing out the scale.
			Vector3 p = Quaternion.Inverse(t.localRotation) * (pos - t.localPosition);
			Vector3 s = t.localScale;
			// An axis with zero scale maps to 0 rather than dividing by zero.
			pos = new Vector3(s.x != 0f ? p.x / s.x : 0f, s.y != 0f ? p.y / s.y : 0f, s.z != 0f ? p.z / s.z : 0f);
		}
		return pos;
	}

	static Vector3 PosInRoot(Transform trans, Transform root)
	{
		Vector3 pos = trans.localPosition;
		Transform cur = trans.parent;
		while (cur != null && cur != root)
		{
			// Applies each parent's scale, then its rotation, then its position, as a local
			// position becomes its parent's; the walk stops below root, so the result is in root's
			// local space.
			pos = cur.localRotation * Vector3.Scale(pos, cur.localScale) + cur.localPosition;
			cur = cur.parent;
		}
		return pos;
	}

	public static void SetParent(GameObject obj, Transform parent)
	{
		if (obj == null)
			return;
		SetParent(obj.transform, parent);
	}

	public static void SetParent(Transform trans, Transform parent)
	{
		if (trans == null)
			return;
		// Resetting the local transform after reparenting makes the object take the parent's
		// layout rather than keep its world placement; the parent's layer is then handed to
		// Util.SetLayer.
		trans.parent = parent;
		trans.localPosition = Vector3.zero;
		trans.localRotation = Quaternion.identity;
		trans.localScale = Vector3.one;
		if (parent != null)
			Util.SetLayer(trans, parent.gameObject.layer);
	}

	// 列表第 index 项的阴影压在下一项上面：越靠前深度越高
	public static void SetShadowItemDepth(Transform trans, int index)
	{
		if (trans == null)
			return;
		UIWidget widget = trans.GetComponent<UIWidget>();
		if (widget == null)
			return;
		object base_depth;
		// The first call records the widget's depth, and later calls subtract index from that
		// stored value, so repeated calls don't keep lowering it. With base 10, index 0 gives 10
		// and index 3 gives 7; a widget reused at another index keeps its first base.
		if (!m_shadow_base_depth.TryGetValue(widget, out base_depth))
		{
			base_depth = widget.depth;
			m_shadow_base_depth.Add(widget, base_depth);
		}
		widget.depth = (int)base_depth - index;
	}

	public static void SetAlpha(Transform trans, float alpha)
	{
		if (trans == null)
			return;
		UIRect rect = trans.GetComponent<UIRect>();
		// A UIRect on trans itself, widget or panel, takes the alpha and the method returns. Only
		// without one does every widget below get set one by one, inactive ones included.
		if (rect != null)
		{
			rect.alpha = alpha;
			return;
		}
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>(true);
		for (int i = 0; i < widgets.Length; ++i)
		{
			widgets[i].alpha = alpha;
		}
	}

	public static void MakePixelPerfect(Transform trans)
	{
		if (trans == null)
			return;
		UIWidget widget = trans.GetComponent<UIWidget>();
		if (widget != null)
			widget.MakePixelPerfect();
	}

	// 图标按原比例缩放，长边为 max_size
	public static void AdjustToMaxSize(Transform trans, float max_size)
	{
		UIWidget widget = trans == null ? null : trans.GetComponent<UIWidget>();
		if (widget == null)
			return;
		// Resets to the native size first, so the scale is based on the original image and not on
		// an earlier call; 64x32 with max_size 48 becomes 48x24.
		widget.MakePixelPerfect();
		float w = widget.width;
		float h = widget.height;
		float max = Mathf.Max(w, h);
		// A zero-size widget is left as it is rather than dividing by zero.
		if (max <= 0f)
			return;
		float scale = max_size / max;
		widget.SetDimensions(Mathf.RoundToInt(w * scale), Mathf.RoundToInt(h * scale));
	}

	// 图标按原图大小乘以 relative_size
	public static void SetObjAdaptTexture(Transform trans, float relative_size)
	{
		UIWidget widget = trans == null ? null : trans.GetComponent<UIWidget>();
		if (widget == null)
			return;
		widget.MakePixelPerfect();
		// Native 100x60 at 0.5 becomes 50x30; starting from the native size keeps repeated calls
		// from compounding.
		widget.SetDimensions(Mathf.RoundToInt(widget.width * relative_size), Mathf.RoundToInt(widget.height * relative_size));
	}

	public static void SetObjAdaptSpriteSize(Transform trans, float sprite_size)
	{
		// The value is passed on unchanged as a size ratio.
		SetObjAdaptTexture(trans, sprite_size);
	}

	// 面板内容改变后重新计算
	public static void UpdatePanel(Transform trans)
	{
		if (trans == null)
			return;
		UIPanel panel = trans.GetComponent<UIPanel>();
		// Falls back to the nearest UIPanel among the parents when trans has none itself.
		if (panel == null)
			panel = NGUITools.FindInParents<UIPanel>(trans);
		if (panel != null)
			panel.Refresh();
	}

	public static void SetUICameraLayer(GameObject camera_obj, int layer)
	{
		if (camera_obj == null)
			return;
		camera_obj.layer = layer;
		Camera cam = camera_obj.GetComponent<Camera>();
		if (cam != null)
			cam.cullingMask = 1 << layer;
	}

	// 全屏窗口：带显示中的 full_screen_window_frame 框
	public static bool IsFullScreenWindow(Transform window)
	{
		return Util.GetActiveTrans(window, "full_screen_window_frame") != null;
	}
	#endregion

	#region 点击
	// 打开/关闭节点下所有碰撞体，返回其中最大的一个（全屏遮罩）
	public static BoxCollider SetClickable(Transform trans, bool clickable = true)
	{
		if (trans == null)
			return null;
		// Covers BoxColliders on trans and all of its children, inactive ones too, and switches
		// each one. The largest is chosen by local size x times y with scale ignored, and ties
		// keep the first one found. Starting at -1 means even a zero-size collider is returned,
		// and null comes back only when there is none.
		BoxCollider max_collider = null;
		float max_area = -1f;
		BoxCollider[] colliders = trans.GetComponentsInChildren<BoxCollider>(true);
		for (int i = 0; i < colliders.Length; ++i)
		{
			BoxCollider c = colliders[i];
			c.enabled = clickable;
			float area = Mathf.Abs(c.size.x * c.size.y);
			if (area > max_area)
			{
				max_area = area;
				max_collider = c;
			}
		}
		return max_collider;
	}

	public static BoxCollider SetClickable(GameObject obj, bool clickable = true)
	{
		return obj == null ? null : SetClickable(obj.transform, clickable);
	}

	public static void SetSelfClickable(Transform trans, bool clickable)
	{
		if (trans == null)
			return;
		// Only the collider on trans itself changes; children are untouched.
		Collider collider = trans.GetComponent<Collider>();
		if (collider != null)
			collider.enabled = clickable;
	}

	// 按钮选中状态：显示名字含 select 的子节点
	public static void SetBtnClickStatus(Transform trans, bool selected)
	{
		if (trans == null)
			return;
		for (int i = 0, len = trans.childCount; i < len; ++i)
		{
			Transform child = trans.GetChild(i);
			// "unselect" is tested first because it also contains "select"; only direct children
			// are changed.
			if (child.name.Contains("unselect"))
				Util.SetActive(child, !selected);
			else if (child.name.Contains("select"))
				Util.SetActive(child, selected);
		}
	}

	static void SetSpriteGray(Transform trans, bool gray)
	{
		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>(true);
		for (int i = 0; i < widgets.Length; ++i)
		{
			// Labels are skipped, so text keeps its color. Every other widget's color is replaced,
			// and unlocking sets white, dropping any earlier tint.
			if (widgets[i] is UILabel)
				continue;
			widgets[i].color = gray ? StaticColor.Color_Grey : Color.white;
		}
	}

	// 未解锁：变灰
	public static void SetLockMask(Transform trans)
	{
		if (trans == null)
			return;
		SetSpriteGray(trans, true);
	}

	public static void SetUnLockMask(Transform trans)
	{
		if (trans == null)
			return;
		SetSpriteGray(trans, false);
	}
	#endregion

	#region 图标
	static void SetIcon(Transform trans, string icon_name)
	{
		if (trans == null)
			return;
		UISprite sprite = trans.GetComponent<UISprite>();
		// A UISprite just changes its sprite name; any other target goes through
		// ResourceManager.LoadIcon.
		if (sprite != null)
		{
			sprite.spriteName = icon_name;
			return;
		}
		ResourceManager.LoadIcon(trans, icon_name);
	}

	// 兵种图标 + 等阶（gem_root 下前 tier 个 gem 显示）
	public static void SetTroopType(UITransform icon, int category, int tier, Transform gem_root)
	{
		if (icon != null)
			icon.icon = DataUtil.GetIconName(ICON_TYPE.TROOP_CATEGORY, category);
		if (gem_root == null)
			return;
		List<Transform> gem_list = Util.GetAllTransContains(gem_root, "gem");
		int idx = 0;
		for (int i = 0; i < gem_list.Count; ++i)
		{
			// gem_root and any node named with "root" are skipped and don't advance idx, so with
			// tier 2 the first two real gems in list order show and the rest hide.
			if (gem_list[i] == gem_root || gem_list[i].name.Contains("root"))
				continue;
			Util.SetActive(gem_list[i], idx < tier);
			idx++;
		}
	}

	// VIP 等级图标；未激活时变灰
	public static void SetVipLevelIcon(Transform trans, int level, bool is_active, bool is_small = false)
	{
		if (trans == null)
			return;
		// is_small picks the VIP_NUM icon set and otherwise VIP_BIG; an inactive level is tinted
		// grey.
		SetIcon(trans, DataUtil.GetIconName(is_small ? ICON_TYPE.VIP_NUM : ICON_TYPE.VIP_BIG, level));
		UIWidget widget = trans.GetComponent<UIWidget>();
		if (widget != null)
			widget.color = is_active ? Color.white : StaticColor.Color_Grey;
	}

	// 宝石堆图标：按数量取不大于它的最大礼包档位
	static readonly int[] m_gem_pack_list = new int[] { 10, 50, 100, 240, 375, 665, 1600 };

	public static void SetGemTexture(Transform trans, int gem_num)
	{
		if (trans == null)
			return;
		// The loop relies on the tiers rising: it keeps the largest tier not above gem_num, so 300
		// gives 240 and the icon "240gems", while anything below 10 still uses 10.
		int pack = m_gem_pack_list[0];
		for (int i = 0; i < m_gem_pack_list.Length; ++i)
		{
			if (gem_num >= m_gem_pack_list[i])
				pack = m_gem_pack_list[i];
		}
		GemTextureUtil gem = trans.GetComponent<GemTextureUtil>();
		// The exact count, not the tier, is stored on the GemTextureUtil.
		if (gem != null)
			gem.m_gem_num = gem_num;
		SetIcon(trans, pack + "gems");
	}

	// 称号图标：依次填到 root 下名字含 title 的图标上，多余的隐藏
	public static void SetTitle(Transform root, List<Title> title_list, bool is_self)
	{
		if (root == null)
			return;
		List<Transform> icon_list = Util.GetAllTransContains(root, "title_icon");
		for (int i = 0; i < icon_list.Count; ++i)
		{
			// A null list, or icons past the end of the list, are hidden.
			bool show = title_list != null && i < title_list.Count;
			Util.SetActive(icon_list[i], show);
			if (show)
				SetIcon(icon_list[i], title_list[i].m_icon_name);
		}
		// Each icon is placed 2 units after its neighbour, hidden icons included. For self, the
		// last icon stays put and each earlier one goes to its right, so the first title ends up
		// rightmost. Otherwise the first icon stays put and each later one goes to its right.
		if (icon_list.Count > 1)
		{
			// 自己发的消息靠右，从右往左排
			for (int i = 1; i < icon_list.Count; ++i)
			{
				if (is_self)
					SetWidgetLeftRight(icon_list[icon_list.Count - i], icon_list[icon_list.Count - i - 1], 2f);
				else
					SetWidgetLeftRight(icon_list[i - 1], icon_list[i], 2f);
			}
		}
	}

	public static void SetTitle(Transform root, List<Title> title_list, int is_self)
	{
		// Only 1 counts as self; every other value is false.
		SetTitle(root, title_list, is_self == 1);
	}

	// 图标闪光：颜色、缩放后在 1 和 min_alpha 间往返，times 次后停止
	public static void SetTextureFlash(Transform trans, Vector2 scale, Color color, bool loop, float min_alpha, float duration, float times)
	{
		if (trans == null)
			return;
		UIWidget widget = trans.GetComponent<UIWidget>();
		if (widget != null)
			widget.color = color;
		trans.localScale = new Vector3(scale.x, scale.y, 1f);
		// Fades from full alpha down to min_alpha over duration; from is forced to 1 so every
		// start begins fully visible.
		TweenAlpha tween = TweenAlpha.Begin(trans.gameObject, duration, min_alpha);
		tween.from = 1f;
		// PingPong only for an endless loop (loop with times of zero or less). Otherwise the tween
		// plays once, and a counted loop replays it from the finish callback below.
		tween.style = loop && times <= 0f ? UITweener.Style.PingPong : UITweener.Style.Once;
		if (loop && times > 0f)
		{
			// Duration 0.5 with times 4 stops after about 2 seconds; the time is checked only when
			// a pass ends, so the last pass can run past it.
			float end_time = Time.time + duration * times;
			tween.AddOnFinished(delegate ()
			{
				if (Time.time >= end_time)
				{
					// Stops and restores full alpha so the icon isn't left faded.
					tween.enabled = false;
					tween.value = 1f;
				}
				else
				{
					// The sign of amountPerDelta shows which way the last pass ran, so this plays
					// the other way and alternates fading out and back in.
					tween.Play(tween.amountPerDelta < 0f);
				}
			});
		}
	}
	#endregion

	#region 加载
	// 在 parent 下 pos 处显示弱加载动画，大小随 bounds
	public static GameObject LoadWeadLoad(Transform parent, Vector3 pos, Bounds bounds)
	{
		if (parent == null)
			return null;
		GameObject obj = ResourceManager.LoadInstantiate(WEAK_LOAD_PATH);
		if (obj == null)
			return null;
		// The fixed name is what CleanWeakLoad searches for later.
		obj.name = WEAK_LOAD_NAME;
		Transform trans = obj.transform;
		trans.parent = parent;
		// Placed at pos plus the centre of bounds, and scaled by bounds height over 100, so a
		// height of 50 gives 0.5.
		trans.localPosition = pos + bounds.center;
		trans.localScale = Vector3.one * bounds.size.y / 100f;
		Util.SetLayer(obj, parent.gameObject.layer);
		return obj;
	}

	public static void CleanWeakLoad(Transform trans)
	{
		if (trans == null)
			return;
		List<Transform> list = Util.GetAllTrans(trans, WEAK_LOAD_NAME);
		for (int i = 0; i < list.Count; ++i)
		{
			// Destroy takes effect at the end of the frame, so the objects are still in the
			// hierarchy for the rest of this one.
			UnityEngine.Object.Destroy(list[i].gameObject);
		}
	}

	// 加载龙模型：加载期间在 root 下显示弱加载，完成后回调（由回调方清理弱加载）
	public static void LoadDragonModel(GameObject root, Callback<UnityEngine.Object> call_back)
	{
		if (root != null)
			LoadWeadLoad(root.transform, Vector3.zero, new Bounds(Vector3.zero, Vector3.one * 100f));
		ResourceManager.Load(DRAGON_MODEL_PATH, call_back);
	}
	#endregion
}
