/*
 * Holds the top and bottom background references of a UI root and looks up vertical offsets
 * between stacked panels. The offsets come from a text asset that is parsed once into a static
 * dictionary keyed "upper-lower". The lookups build that key from background names. They return
 * false and leave offset unchanged when any piece is missing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// UI对其，挂在每个UI的根节点上
/// </summary>
public class UIAlignInfo : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// 上面的节点
	/// </summary>
	public Transform up;
	/// <summary>
	/// 上面节点的背景图集
	/// </summary>
	public Transform up_bg;
	/// <summary>
	/// 下面节点的背景图集
	/// </summary>
	public Transform down_bg;
	/// <summary>
	/// 来自ScroolView
	/// </summary>
	public bool bScroolView = false ;
	private static Dictionary<string, float> ui_up_down_info_dic;
	public static Dictionary<string,float> GetUpDownInfo()
	{
		// Loads lazily, once. A missing asset caches an empty dictionary, so later calls do not
		// retry.
		if (UIAlignInfo.ui_up_down_info_dic == null)
		{
			TextAsset content_data = Resources.Load<TextAsset>("Config/Block_Distance");
			if (content_data == null)
				UIAlignInfo.ui_up_down_info_dic = new Dictionary<string, float>();
			else
			{
				// Spaces are stripped before parsing, and the asset is unloaded after its contents
				// are parsed.
				string content_txt = content_data.text.Replace(" ", string.Empty);
				UIAlignInfo.ui_up_down_info_dic = UIToolsUtil.BlockDistanceParseFromTXT(content_txt);
				Resources.UnloadAsset(content_data);
			}
		}
		
		return ui_up_down_info_dic;
	}

	public static bool GetUpDownInfo(Transform up, Transform down, ref float offset)
	{
		bool bState = false;
		UIAlignInfo uiAlignInfo = up.GetComponent<UIAlignInfo>();
		if (uiAlignInfo == null)
			return bState;
		// The upper panel contributes its down_bg name and the lower panel its up_bg name. When up
		// and down are the same transform, its down_bg name fills both halves, giving a key such
		// as "bgA-bgA".
		Transform up_bg = uiAlignInfo.down_bg;
		if (up_bg == null)
			return bState;

		string up_name = UIToolsUtil.GetUIName(up_bg);
		string down_name = string.Empty;
		if (up == down)
		{
			down_name = up_name;
		}
		else
		{
			UIAlignInfo uiAlignInfo2 = down.GetComponent<UIAlignInfo>();
			if (uiAlignInfo2 == null)
				return bState;
			Transform down_bg = uiAlignInfo2.up_bg;
			if (down_bg == null)
				return bState;

			down_name = UIToolsUtil.GetUIName(down_bg);
		}

		string key = up_name + "-" + down_name;
		Dictionary<string, float> dic = GetUpDownInfo();
		if (dic.ContainsKey(key))
		{
			offset = dic[key];
			bState = true;
		}

		return bState;
	}

	public static bool GetUpDownInfo(string up, string down, ref float offset)
	{
		string key = up + "-" + down;
		Dictionary<string, float> dic = GetUpDownInfo();
		if (dic.ContainsKey(key))
		{
			offset = dic[key];
			return true;
		}
		return false;
	}

	public static bool HasUpDownInfo(string up, string down)
	{
		string key = up + "-" + down;
		Dictionary<string, float> dic = GetUpDownInfo();

		if (dic.ContainsKey(key))
			return true;

		return false;
	}
	public Transform GetUIAlignInfoBG()
	{
		// Returns a background only when one transform serves as both top and bottom.
		if (up_bg != down_bg)
			return null;
		return up_bg;
	}

	public static Transform GetUIAlignInfoBG(Transform tran)
	{
		UIAlignInfo uiAlignInfo = tran.GetComponent<UIAlignInfo>();
		if (uiAlignInfo == null)
		{
			return null;
		}
		return uiAlignInfo.GetUIAlignInfoBG();
	}
}
