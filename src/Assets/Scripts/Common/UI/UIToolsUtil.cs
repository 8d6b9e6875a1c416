/*
 * Finds the image name a list item's background shows and parses a spacing table keyed by such
 * names; GetUIName supplies the name side, and BlockDistanceParseFromTXT builds the
 * name-to-distance lookup from text.
 */
using UnityEngine;
using System.Collections.Generic;

/*
 * 列表项上下间距：按背景图名查 Config/Block_Distance 的配置
 * */
public class UIToolsUtil
{
	// 背景的图名：精灵名 / 贴图名，都没有时用节点名
	public static string GetUIName(Transform trans)
	{
		if (trans == null)
			return string.Empty;
		// A sprite with an empty sprite name falls through to the texture, and a texture component
		// without a texture falls through to the node name.
		UISprite sprite = trans.GetComponent<UISprite>();
		if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName))
			return sprite.spriteName;
		UITexture texture = trans.GetComponent<UITexture>();
		if (texture != null && texture.mainTexture != null)
			return texture.mainTexture.name;
		return trans.name;
	}

	/// <summary>
	/// 解析间距配置：每行（或 ; 分隔）一条 "上图名-下图名=间距"，也可用 : , 或 tab 分隔数值
	/// </summary>
	public static Dictionary<string, float> BlockDistanceParseFromTXT(string content)
	{
		Dictionary<string, float> dic = new Dictionary<string, float>();
		if (string.IsNullOrEmpty(content))
			return dic;
		string[] lines = content.Split(new char[] { '\n', '\r', ';' }, System.StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < lines.Length; ++i)
		{
			string line = lines[i].Trim();
			if (line.Length == 0 || line.StartsWith("#") || line.StartsWith("//"))
				continue;
			// The last separator wins, so "bg_a-bg_b=12.5" gives key "bg_a-bg_b" and 12.5; idx 0
			// means an empty key and the line is skipped.
			int idx = line.LastIndexOfAny(new char[] { '=', ':', ',', '\t' });
			if (idx <= 0)
				continue;
			string key = line.Substring(0, idx).Trim();
			float val;
			// Invariant culture keeps '.' as the decimal point on any locale; an unparsable value
			// drops the line, and a repeated key keeps its last value.
			if (float.TryParse(line.Substring(idx + 1).Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out val))
				dic[key] = val;
		}
		return dic;
	}
}
