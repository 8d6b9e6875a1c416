/*
 * Static helpers shared by the UI and game code: recursive searches over Transform hierarchies,
 * activation, layer and render-queue changes, and encoding parameters into node names as "[x]"
 * prefixes that GetParamList decodes again. It also formats numbers and durations, converts Unix
 * seconds to local time, pulls coordinates out of free text through SkipAndGetNumStr, validates
 * names and answers device and path queries. The only static state is the fixed Unix epoch and the
 * advertise id read by GetAdvertiseId.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;

/*
 * 通用工具：节点查找/显隐、参数名拼接、时间与数字格式、设备信息
 * */
public static class Util
{
	// 地块类型无效（MapCreater.GetTileTypeByPos 坐标不合法时返回）
	public const int EmptyTileType = -1;

	/// <summary>
	/// Being long, these constants make the int-based TimeToFormat compute in long.
	/// </summary>
	const long SEC_PER_MIN = 60;
	const long SEC_PER_HOUR = 3600;
	const long SEC_PER_DAY = 86400;

	static string m_advertise_id = string.Empty;
	/// <summary>
	/// Unix epoch in UTC; UnixTimeToDateTime adds server seconds to it before converting to local
	/// time.
	/// </summary>
	static readonly DateTime m_unix_start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	#region 节点
	/// <summary>
	/// Both overloads ignore null and call GameObject.SetActive only when the state differs, so
	/// repeated calls with the same value do not re-run enable or disable callbacks.
	/// </summary>
	public static void SetActive(this Transform trans, bool active)
	{
		if (trans == null)
			return;
		SetActive(trans.gameObject, active);
	}

	public static void SetActive(GameObject obj, bool active)
	{
		if (obj == null)
			return;
		if (obj.activeSelf != active)
			obj.SetActive(active);
	}

	public static bool GetActive(GameObject obj)
	{
		// activeSelf is the node's own flag, so this can be true while an inactive parent hides
		// it.
		return obj != null && obj.activeSelf;
	}

	public static bool GetActive(Transform trans)
	{
		return trans != null && GetActive(trans.gameObject);
	}

	public static void SetActiveChildren(GameObject obj, bool active)
	{
		if (obj == null)
			return;
		Transform trans = obj.transform;
		// Only direct children change; grandchildren keep their own flags.
		for (int i = 0, len = trans.childCount; i < len; ++i)
		{
			SetActive(trans.GetChild(i), active);
		}
	}

	// 按名字深度优先查找子孙节点（含自己）
	public static Transform GetTrans(Transform root, string name)
	{
		// FindTrans is depth-first pre-order, so the root wins, then the first match down the
		// first branch; Transform.Find can only succeed where it failed for a slash path such as
		// "a/b", since plain child names were already searched.
		Transform ret = FindTrans(root, name);
		// 找不到时按子节点名取(预制体占位时由它补上)
		return ret != null || root == null ? ret : root.Find(name);
	}

	static Transform FindTrans(Transform root, string name)
	{
		if (root == null)
			return null;
		if (root.name == name)
			return root;
		for (int i = 0, len = root.childCount; i < len; ++i)
		{
			Transform ret = FindTrans(root.GetChild(i), name);
			if (ret != null)
				return ret;
		}
		return null;
	}

	// 第一个名字相同且激活的子孙节点
	public static Transform GetActiveTrans(Transform root, string name)
	{
		// An inactive node prunes its whole subtree, because every descendant is then inactive in
		// hierarchy too.
		if (root == null || !root.gameObject.activeInHierarchy)
			return null;
		if (root.name == name)
			return root;
		for (int i = 0, len = root.childCount; i < len; ++i)
		{
			Transform ret = GetActiveTrans(root.GetChild(i), name);
			if (ret != null)
				return ret;
		}
		return null;
	}

	public static List<Transform> GetAllTrans(Transform root, string name)
	{
		List<Transform> ret_list = new List<Transform>();
		CollectTrans(root, name, false, ret_list);
		return ret_list;
	}

	public static List<Transform> GetAllTransContains(Transform root, string name)
	{
		List<Transform> ret_list = new List<Transform>();
		CollectTrans(root, name, true, ret_list);
		return ret_list;
	}

	public static void GetContainTrans(Transform root, string name, ref List<Transform> ret_list)
	{
		// The list is appended to, not cleared, so results from several calls accumulate.
		if (ret_list == null)
			ret_list = new List<Transform>();
		CollectTrans(root, name, true, ret_list);
	}

	static void CollectTrans(Transform root, string name, bool contains, List<Transform> ret_list)
	{
		if (root == null)
			return;
		// Every match is kept in pre-order, root first, including matches nested under other
		// matches.
		if (contains ? root.name.Contains(name) : root.name == name)
			ret_list.Add(root);
		for (int i = 0, len = root.childCount; i < len; ++i)
		{
			CollectTrans(root.GetChild(i), name, contains, ret_list);
		}
	}

	// 所有子孙节点数（含自己）
	public static int GetChildCount(Transform root)
	{
		if (root == null)
			return 0;
		// The root counts itself, so a leaf gives 1 and null gives 0.
		int count = 1;
		for (int i = 0, len = root.childCount; i < len; ++i)
		{
			count += GetChildCount(root.GetChild(i));
		}
		return count;
	}

	public static T GetOneWidget<T>(this Transform root) where T : Component
	{
		if (root == null)
			return null;
		// The true argument includes inactive objects, and the search starts at root itself.
		return root.GetComponentInChildren<T>(true);
	}

	public static void GetAllWidget<T>(Transform root, ref List<T> ret_list) where T : Component
	{
		if (ret_list == null)
			ret_list = new List<T>();
		if (root == null)
			return;
		// Appends without clearing, like GetContainTrans.
		ret_list.AddRange(root.GetComponentsInChildren<T>(true));
	}

	public static T FindInParents<T>(GameObject obj) where T : Component
	{
		if (obj == null)
			return null;
		Transform trans = obj.transform;
		// Walks from the object itself up to the scene root, returning the nearest component.
		while (trans != null)
		{
			T comp = trans.GetComponent<T>();
			if (comp != null)
				return comp;
			trans = trans.parent;
		}
		return null;
	}

	// 在兄弟节点（同一父节点下）查找组件
	public static T FindInBrother<T>(GameObject obj) where T : Component
	{
		if (obj == null)
			return null;
		Transform parent = obj.transform.parent;
		// A root object has no siblings, so only its own component is checked.
		if (parent == null)
			return obj.GetComponent<T>();
		// obj is one of the parent's children, so it is checked in sibling order together with the
		// others.
		for (int i = 0, len = parent.childCount; i < len; ++i)
		{
			T comp = parent.GetChild(i).GetComponent<T>();
			if (comp != null)
				return comp;
		}
		return null;
	}

	// 列表按钮所在滚动区域的相机：逐级向上，在每一级的子节点里找相机
	public static Camera FindListCamera(Transform trans)
	{
		// Each level checks the node, then its other siblings, then moves up; e.g. a button under
		// Grid under Panel finds a Camera that sits beside Panel. Camera.main is the fallback.
		Transform cur = trans;
		while (cur != null)
		{
			Camera cam = cur.GetComponent<Camera>();
			if (cam != null)
				return cam;
			Transform parent = cur.parent;
			if (parent != null)
			{
				for (int i = 0, len = parent.childCount; i < len; ++i)
				{
					Transform child = parent.GetChild(i);
					if (child == cur)
						continue;
					cam = child.GetComponent<Camera>();
					if (cam != null)
						return cam;
				}
			}
			cur = parent;
		}
		return Camera.main;
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		if (prefab == null)
			return null;
		// The name drops the "(Clone)" suffix Instantiate adds, so name lookups match the prefab
		// name.
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		go.name = prefab.name;
		if (parent != null)
		{
			Transform trans = go.transform;
			// Setting parent keeps the world position, so the local transform is reset to the
			// parent's origin at unit scale, and the whole clone takes the parent's layer.
			trans.parent = parent.transform;
			trans.localPosition = Vector3.zero;
			trans.localRotation = Quaternion.identity;
			trans.localScale = Vector3.one;
			SetLayer(go, parent.layer);
		}
		return go;
	}

	public static void SetLayer(this GameObject obj, int layer)
	{
		if (obj == null)
			return;
		SetLayer(obj.transform, layer);
	}

	public static void SetLayer(Transform trans, int layer)
	{
		if (trans == null)
			return;
		trans.gameObject.layer = layer;
		for (int i = 0, len = trans.childCount; i < len; ++i)
		{
			SetLayer(trans.GetChild(i), layer);
		}
	}

	// 设置所有渲染器的渲染队列和排序
	public static void AdjustRenderQueue(Transform trans, int render_queue, int sorting_order)
	{
		if (trans == null)
			return;
		// Reading Renderer.material makes a per-renderer material instance, so the queue change
		// does not touch the shared material asset.
		Renderer[] renderers = trans.GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < renderers.Length; ++i)
		{
			Renderer r = renderers[i];
			if (r.material != null)
				r.material.renderQueue = render_queue;
			r.sortingOrder = sorting_order;
		}
	}

	// 对象池取出的粒子重新从头播放
	public static void AdaptParticles(Transform trans)
	{
		if (trans == null)
			return;
		ParticleSystem[] particles = trans.GetComponentsInChildren<ParticleSystem>(true);
		for (int i = 0; i < particles.Length; ++i)
		{
			// Clear drops particles left from earlier use before Play restarts the system.
			particles[i].Clear();
			particles[i].Play();
		}
	}

	// 节点下第一个动画当前片段的长度（秒）
	public static float GetAnimtorLength(Transform trans)
	{
		if (trans == null)
			return 0f;
		Animator animator = trans.GetComponentInChildren<Animator>(true);
		if (animator != null)
		{
			// Only layer 0's current state is read, and an Animator wins over a legacy Animation
			// when both exist.
			return animator.GetCurrentAnimatorStateInfo(0).length;
		}
		Animation animation = trans.GetComponentInChildren<Animation>(true);
		if (animation != null && animation.clip != null)
		{
			return animation.clip.length;
		}
		return 0f;
	}

	public static void ReStartAnimtor(Transform trans)
	{
		if (trans == null)
			return;
		Animator[] animators = trans.GetComponentsInChildren<Animator>(true);
		for (int i = 0; i < animators.Length; ++i)
		{
			// Rebind resets each Animator to its default state.
			animators[i].Rebind();
		}
	}

	// 弹出输入法时把窗口上移 offset_y，收起时移回（offset_y = 0）
	public static void ChangeWindowPos(string plugin_name, float offset_y, bool only_ipad = true)
	{
		// Moving back with offset_y 0 is never blocked by the device check; only the y of
		// localPosition is replaced.
		if (only_ipad && offset_y != 0 && !IsIpad())
			return;
		Transform trans = WindowManager.GetPluginTrans(plugin_name, false);
		if (trans == null)
			return;
		Vector3 pos = trans.localPosition;
		trans.localPosition = new Vector3(pos.x, offset_y, pos.z);
	}
	#endregion

	#region 参数名
	// 把参数拼到节点名前面： AddParam(id) + "list_item" -> "[id]list_item"
	public static string AddParam(this object param)
	{
		// Convert.ToString turns null into an empty string, giving "[]".
		return "[" + Convert.ToString(param) + "]";
	}

	public static string AddParamList(List<object> param_list)
	{
		StringBuilder builder = new StringBuilder();
		if (param_list != null)
		{
			for (int i = 0; i < param_list.Count; ++i)
			{
				builder.Append(AddParam(param_list[i]));
			}
		}
		return builder.ToString();
	}

	// 取出节点名里的参数（去掉最后的原名）
	public static List<string> GetParamList(this string name)
	{
		List<string> param_list = new List<string>();
		if (string.IsNullOrEmpty(name))
			return param_list;
		// 方括号里的参数： [3]reward_item, resource_item[0]
		while (name.IndexOf('[') >= 0 && name.IndexOf(']') > name.IndexOf('['))
		{
			// Takes the text between the first '[' and the first ']' and drops everything up to
			// that ']': "[3][7]item" gives ["3","7"]. A ']' before the first '[' ends parsing.
			param_list.Add(name.Substring(name.IndexOf('[') + 1, name.IndexOf(']') - name.IndexOf('[') - 1));
			name = name.Substring(name.IndexOf(']') + 1);
		}
		return param_list;
	}

	public static long GetLongParam(string name)
	{
		List<string> param_list = GetParamList(name);
		// Only the first parameter is read; a missing or non-numeric one gives 0.
		long ret = 0;
		if (param_list.Count > 0)
			long.TryParse(param_list[0], out ret);
		return ret;
	}
	#endregion

	#region 数字
	// 1234567 -> "1,234,567"
	public static string LongValueToCommaString(this long value)
	{
		// Invariant culture keeps ',' as the group separator on any locale.
		return value.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture);
	}

	public static string LongValueToCommaString(this int value)
	{
		return LongValueToCommaString((long)value);
	}

	// "1,234,567" -> 1234567
	public static long CommaStringToLongValue(string str)
	{
		if (string.IsNullOrEmpty(str))
			return 0;
		long ret = 0;
		// Text that is not a whole number or overflows long gives 0.
		long.TryParse(str.Replace(",", string.Empty).Trim(), out ret);
		return ret;
	}

	// 大数缩写：1234 -> "1.2K"，2500000 -> "2.5M"，digits 为小数位数（舍去）
	public static string LongValueToString(long value, int digits)
	{
		long abs = Math.Abs(value);
		string unit;
		double div;
		if (abs >= 1000000000L)
		{
			unit = "B";
			div = 1000000000d;
		}
		else if (abs >= 1000000L)
		{
			unit = "M";
			div = 1000000d;
		}
		else if (abs >= 1000L)
		{
			unit = "K";
			div = 1000d;
		}
		else
		{
			return value.ToString();
		}
		// Digits are truncated toward zero: 1299 with digits 1 gives 12.99, then 12, then 1.2, so
		// "1.2K". The '#' format drops trailing zeros, so 1000 gives "1K".
		double scale = Math.Pow(10, Math.Max(digits, 0));
		double num = Math.Truncate(value / div * scale) / scale;
		string format = digits > 0 ? "0." + new string('#', digits) : "0";
		return num.ToString(format, System.Globalization.CultureInfo.InvariantCulture) + unit;
	}

	// 把字符串里的数字段依次取出 eg: "anim_12_03" -> ["12", "03"]
	public static void SkipAndGetNumStr(string str, ref List<string> ret_list)
	{
		if (ret_list == null)
			ret_list = new List<string>();
		if (string.IsNullOrEmpty(str))
			return;
		StringBuilder builder = new StringBuilder();
		for (int i = 0; i < str.Length; ++i)
		{
			// Each run of digits becomes one entry, so "a1b22" gives ["1","22"] and minus signs
			// are dropped.
			if (char.IsDigit(str[i]))
			{
				builder.Append(str[i]);
			}
			else if (builder.Length > 0)
			{
				ret_list.Add(builder.ToString());
				builder.Length = 0;
			}
		}
		if (builder.Length > 0)
			ret_list.Add(builder.ToString());
	}
	#endregion

	#region 时间
	static string TwoDigits(long num)
	{
		return num.ToString("00");
	}

	// "hh:mm:ss"
	public static string SecToHMS(long sec)
	{
		if (sec < 0)
			sec = 0;
		// Hours are not capped at 24: 90061 seconds gives "25:01:01", and 100 hours prints "100".
		return TwoDigits(sec / SEC_PER_HOUR) + ":" + TwoDigits(sec % SEC_PER_HOUR / SEC_PER_MIN) + ":" + TwoDigits(sec % SEC_PER_MIN);
	}

	// 满一天时 "1d 02:03:04"，否则 "hh:mm:ss"
	public static string SecToDHMS(long sec)
	{
		if (sec < 0)
			sec = 0;
		// 93784 seconds is 1 day plus 7384 seconds, giving "1d 02:03:04".
		long day = sec / SEC_PER_DAY;
		string hms = SecToHMS(sec % SEC_PER_DAY);
		if (day > 0)
			return day + "d " + hms;
		return hms;
	}

	// 时长："1d 2h 3m 4s"，省去为 0 的单位
	public static string SecToString(long sec)
	{
		if (sec <= 0)
			return "0s";
		StringBuilder builder = new StringBuilder();
		long day = sec / SEC_PER_DAY;
		// Units are independent, so gaps occur: 3601 gives "1h 1s". The final space is trimmed.
		long hour = sec % SEC_PER_DAY / SEC_PER_HOUR;
		long min = sec % SEC_PER_HOUR / SEC_PER_MIN;
		long s = sec % SEC_PER_MIN;
		if (day > 0)
			builder.Append(day).Append("d ");
		if (hour > 0)
			builder.Append(hour).Append("h ");
		if (min > 0)
			builder.Append(min).Append("m ");
		if (s > 0)
			builder.Append(s).Append("s ");
		return builder.ToString().TrimEnd();
	}

	// 时长取小时、分钟："8h"、"1h 30m"、"5m"
	public static string SecToHourTime(long sec)
	{
		if (sec < 0)
			sec = 0;
		// Seconds are dropped and hours are not split into days: 5430 gives "1h 30m", and 59 gives
		// "0m".
		long hour = sec / SEC_PER_HOUR;
		long min = sec % SEC_PER_HOUR / SEC_PER_MIN;
		if (hour > 0 && min > 0)
			return hour + "h " + min + "m";
		if (hour > 0)
			return hour + "h";
		return min + "m";
	}

	// 时长取最大的单位："2d"、"3h"、"5m"、"10s"
	public static string TimeToFormat(int sec)
	{
		if (sec < 0)
			sec = 0;
		// Truncates to the largest unit: 7199 gives "1h".
		if (sec >= SEC_PER_DAY)
			return (sec / SEC_PER_DAY) + "d";
		if (sec >= SEC_PER_HOUR)
			return (sec / SEC_PER_HOUR) + "h";
		if (sec >= SEC_PER_MIN)
			return (sec / SEC_PER_MIN) + "m";
		return sec + "s";
	}

	// 距今多久："5m ago"
	public static string TimeToFormatString(int sec)
	{
		return TimeToFormat(sec) + " ago";
	}

	// 服务器时间（秒）转成本地时间
	public static DateTime UnixTimeToDateTime(long time)
	{
		// ToLocalTime applies the device time zone, so the same server time prints differently on
		// different devices.
		return m_unix_start.AddSeconds(time).ToLocalTime();
	}

	// "yyyy-MM-dd HH:mm:ss"
	public static string SecToYMDHMS(long time)
	{
		return UnixTimeToDateTime(time).ToString("yyyy-MM-dd HH:mm:ss");
	}

	// "yyyy-MM-dd HH:mm"
	public static string GetYearMonthDayTime(long time)
	{
		return UnixTimeToDateTime(time).ToString("yyyy-MM-dd HH:mm");
	}

	public static string GetTimeString(long time)
	{
		return GetYearMonthDayTime(time);
	}

	// "MM-dd HH:mm"
	public static string GetMonthDayTime(long time)
	{
		return UnixTimeToDateTime(time).ToString("MM-dd HH:mm");
	}

	// 12 小时制 "MM-dd hh:mm AM"
	public static string GetMonthDayTimeTelve(long time)
	{
		// Invariant culture keeps AM/PM in English; the other formatters use the current culture,
		// where ':' is the culture's time separator.
		return UnixTimeToDateTime(time).ToString("MM-dd hh:mm tt", System.Globalization.CultureInfo.InvariantCulture);
	}

	// 一天中的 "HH:mm"
	public static string SecTo24HM(long time)
	{
		return UnixTimeToDateTime(time).ToString("HH:mm");
	}
	#endregion

	#region 坐标
	public static Coord IntToCoord(this int pos)
	{
		return CityModel.IdToCoord(pos);
	}

	// 从坐标文本里取数字："X:100 Y:200"
	public static Coord StringToCrood(string str)
	{
		List<string> num_list = new List<string>();
		SkipAndGetNumStr(str, ref num_list);
		Coord coord = new Coord();
		// The last two numbers become x and y, so a leading kingdom number is ignored; with fewer
		// than two numbers, the Coord stays as constructed.
		if (num_list.Count >= 2)
		{
			int.TryParse(num_list[num_list.Count - 2], out coord.m_x);
			int.TryParse(num_list[num_list.Count - 1], out coord.m_y);
		}
		return coord;
	}

	// 带王国的坐标文本："K:12 X:100 Y:200"，王国号写入 sid
	public static Coord StringToKindomCoords(string str, ref int sid)
	{
		List<string> num_list = new List<string>();
		SkipAndGetNumStr(str, ref num_list);
		if (num_list.Count >= 3)
		{
			// The third number from the end is the kingdom; sid is unchanged when there are fewer
			// than three numbers.
			int.TryParse(num_list[num_list.Count - 3], out sid);
		}
		return StringToCrood(str);
	}
	#endregion

	#region 输入检查
	public static EnumErrType CheckInputName(string name, int min_len = 1)
	{
		// Whitespace-only names count as empty, but min_len is checked on the untrimmed name, so
		// surrounding spaces count.
		if (string.IsNullOrEmpty(name) || name.Trim().Length == 0)
			return EnumErrType.name_empty_err;
		if (name.Length < min_len)
			return EnumErrType.name_short_err;
		for (int i = 0; i < name.Length; ++i)
		{
			char c = name[i];
			// Control characters and the listed symbols are rejected at the first occurrence.
			if (char.IsControl(c) || "<>\"'\\/&%#$^*|=".IndexOf(c) >= 0)
				return EnumErrType.name_sp_char_err;
		}
		return EnumErrType.none;
	}

	// 联盟简称：3 个字母或数字
	public static EnumErrType CheckInputNickName(string nickname)
	{
		if (string.IsNullOrEmpty(nickname))
			return EnumErrType.name_empty_err;
		// Any length other than exactly 3, longer or shorter, returns name_short_err.
		if (nickname.Length != 3)
			return EnumErrType.name_short_err;
		for (int i = 0; i < nickname.Length; ++i)
		{
			char c = nickname[i];
			// The c > 127 test limits input to ASCII, since char.IsLetterOrDigit also accepts
			// letters from other scripts.
			if (c > 127 || !char.IsLetterOrDigit(c))
				return EnumErrType.name_sp_char_err;
		}
		return EnumErrType.none;
	}

	// 不区分大小写的包含匹配（搜索关键字）
	public static bool CompareStringCaseInsensitive(string src, string match)
	{
		// An empty term matches everything, including an empty src, because it is tested first.
		if (string.IsNullOrEmpty(match))
			return true;
		if (string.IsNullOrEmpty(src))
			return false;
		return src.IndexOf(match, StringComparison.OrdinalIgnoreCase) >= 0;
	}
	#endregion

	#region 设备与路径
	/// <summary>
	/// Height over width: 2048 by 1536 gives 1.33 (true), and 1334 by 750 gives 1.78 (false); a
	/// landscape screen is always below 1.
	/// </summary>
	public static bool IsIpad()
	{
		// 与 WindowManager 选 ipad 窗口的比例一致
		return ((double)Screen.height) / Screen.width < 1.45;
	}

	public static string GetDeviceId()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	public static string GetDevice()
	{
		return SystemInfo.deviceModel;
	}

	public static string GetOS()
	{
		return SystemInfo.operatingSystem;
	}

	public static string GetPlatform()
	{
		// Every other platform, including the editor, reports "pc".
		switch (Application.platform)
		{
			case RuntimePlatform.IPhonePlayer:
				return "ios";
			case RuntimePlatform.Android:
				return "android";
			default:
				return "pc";
		}
	}

	public static string GetAdvertiseId()
	{
		return m_advertise_id;
	}

	public static string GetPersistentDataPath()
	{
		// The trailing slash lets the folder helpers below append subfolder names directly.
		return Application.persistentDataPath + "/";
	}

	// 本地协议数据（DebugJson 打开时读取 <table>.json）
	public static string GetProtocolPath()
	{
		return GetPersistentDataPath() + "Protocol/";
	}

	public static string GetAssetPath()
	{
		return GetPersistentDataPath() + "Asset/";
	}

	public static byte[] LoadAssetBundle(string path, string name)
	{
		string full_name = Path.Combine(path, name);
		// A missing file gives null, but read errors still throw, unlike CFileUtil.LoadFileBytes.
		if (!File.Exists(full_name))
			return null;
		return File.ReadAllBytes(full_name);
	}

	public static string GetMd5(byte[] bytes)
	{
		if (bytes == null)
			return string.Empty;
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(bytes);
			StringBuilder builder = new StringBuilder();
			for (int i = 0; i < hash.Length; ++i)
			{
				// Each byte becomes two lowercase hex digits, giving a 32-character string.
				builder.Append(hash[i].ToString("x2"));
			}
			return builder.ToString();
		}
	}
	#endregion
}
