/*
 * Keeps per-device settings as a JSON object in config.txt under the persistent data path, with
 * one entry per ConfigType member keyed by its lowercased name. Every cached read and every write
 * first goes through Init, which loads the file once into the static cache, throws away a file
 * that does not parse to an object, adds defaults for missing keys and saves the result. The typed
 * getters read only from that cache and fall back to 0, an empty string or false when an entry is
 * absent or has another JSON type. Each ModifyField rewrites the whole file, and DeleteFile drops
 * both file and cache.
 */
using System;
using System.IO;
using UnityEngine;

public class ConfigUtil
{
	/// <summary>
	/// Null until the first Init and again after DeleteFile; Init treats anything that is not a
	/// JSON object as not loaded.
	/// </summary>
	private static JSONObject s_config_json;

	private static void Init()
	{
		// Once a valid object is cached, later calls return here without touching the disk.
		if (JSONObject.IsObject(ConfigUtil.s_config_json))
		{
			return;
		}
		string userPath = ConfigUtil.GetUserPath();
		if (File.Exists(userPath))
		{
			string jsonstr = CFileUtil.LoadFile(userPath);
			ConfigUtil.s_config_json = new JSONObject(jsonstr);
			if (!JSONObject.IsObject(ConfigUtil.s_config_json))
			{
				// A file that does not parse to an object is removed, and the empty object below
				// takes its place.
				File.Delete(userPath);
			}
		}
		if (!JSONObject.IsObject(ConfigUtil.s_config_json))
		{
			ConfigUtil.s_config_json = new JSONObject(JSONObject.Type.OBJECT);
		}
		// Every enum member missing from the stored object gets its default, so members added to
		// ConfigType appear in old files without losing existing values.
		ConfigType[] array = (ConfigType[])Enum.GetValues(typeof(ConfigType));
		ConfigType[] array2 = array;
		for (int i = 0; i < array2.Length; i++)
		{
			ConfigType type = array2[i];
			string configKey = ConfigUtil.GetConfigKey(type);
			if (!ConfigUtil.s_config_json.HasField(configKey))
			{
				ConfigUtil.s_config_json.SetField(configKey, ConfigUtil.GetDefaultField(type));
			}
		}
		// The file is written on every full Init, even when no key was added.
		CFileUtil.SaveFile(userPath, ConfigUtil.s_config_json.ToString());
	}

	private static JSONObject GetDefaultField(ConfigType type)
	{
		switch (type)
		{
		case ConfigType.SOUND:
			return new JSONObject(true);
		case ConfigType.MUSIC:
			return new JSONObject(true);
		case ConfigType.REMOTE_NOTIFICATION:
			return new JSONObject(true);
		case ConfigType.LANGUAGE:
			// The language default comes from the device's system language through
			// LoginModel.GetLangId.
			return new JSONObject(LoginModel.GetLangId(Application.systemLanguage));
		case ConfigType.TRANSLATE:
			return new JSONObject(true);
		case ConfigType.URL_TYPE:
			return new JSONObject("0");
		case ConfigType.VERSION:
			return new JSONObject("1.0");
		case ConfigType.ACCOUNT:
			return new JSONObject(string.Empty);
		case ConfigType.IS_ACCOUNT_REPLACE:
			return new JSONObject(false);
		case ConfigType.MAIN_SCENE_BUBBLE:
			return new JSONObject(false);
		case ConfigType.USE_QUICK_LOGIN:
			return new JSONObject(false);
		case ConfigType.QUICK_LOGIN_KEY:
			return new JSONObject(0);
		case ConfigType.MAIN_SCENE_TASK:
			return new JSONObject(true);
		case ConfigType.MAIN_SCENE_RALLY_WAR:
			return new JSONObject(true);
		case ConfigType.MAIN_SCENE_ATTACK:
			return new JSONObject(true);
		case ConfigType.ATTACK_ANIMATION:
			return new JSONObject(true);
		case ConfigType.MAIN_SCENE_BROADCAST:
			return new JSONObject(true);
		case ConfigType.FORGE_SCROLL_NUM:
			return new JSONObject(true);
		case ConfigType.RALLY_WAR_ANIMATION:
			return new JSONObject(true);
		case ConfigType.MAX_MAP:
			return new JSONObject(true);
		case ConfigType.BIG_LUCKY_BAG:
			return new JSONObject(JSONObject.Type.ARRAY);
		case ConfigType.DRAGON_TRIAL_ATTACK:
			return new JSONObject(0);
		case ConfigType.DRAGON_VIOLENT_TRIAL_ATTACK:
			return new JSONObject(0);
		case ConfigType.WORLD_CHAT_VIEW_TIME:
			return new JSONObject(0);
		case ConfigType.ALLIANCE_CHAT_VIEW_TIME:
			return new JSONObject(0);
		case ConfigType.LAST_UID:
			return new JSONObject(0);
		case ConfigType.BLOG_LAST_READ_TIME_LIST:
			return new JSONObject(JSONObject.Type.OBJECT);
		case ConfigType.MetaMD5:
			return new JSONObject(string.Empty);
		case ConfigType.KVK_EVNT_ANIM_OPEN:
			return new JSONObject(true);
		}
		// A member without a case logs an error and yields null.
		Debug.LogError("Your param type no default!!!" + type);
		return null;
	}

	public static void ResetUserConfig()
	{
		// Per-user entries are reset only when the stored LAST_UID differs from the current user;
		// e.g. stored 0 and user 1234 resets five entries and stores 1234, while the same id again
		// leaves them alone. Each ModifyField saves the file, so a reset writes it six times.
		int intField = ConfigUtil.GetIntField(ConfigType.LAST_UID);
		if (intField != UserData.GetUserId())
		{
			ConfigUtil.ModifyField(ConfigType.BIG_LUCKY_BAG, new JSONObject(JSONObject.Type.ARRAY));
			ConfigUtil.ModifyField(ConfigType.DRAGON_TRIAL_ATTACK, new JSONObject(0));
			ConfigUtil.ModifyField(ConfigType.DRAGON_VIOLENT_TRIAL_ATTACK, new JSONObject(0));
			ConfigUtil.ModifyField(ConfigType.WORLD_CHAT_VIEW_TIME, new JSONObject(0L));
			ConfigUtil.ModifyField(ConfigType.ALLIANCE_CHAT_VIEW_TIME, new JSONObject(0L));
			ConfigUtil.ModifyField(ConfigType.LAST_UID, new JSONObject(UserData.GetUserId()));
		}
	}

	public static bool HasConfigFile()
	{
		return File.Exists(ConfigUtil.GetUserPath());
	}

	public static int GetIntField(ConfigType type)
	{
		JSONObject field = ConfigUtil.GetField(type);
		int result = 0;
		if (field != null && field.type == JSONObject.Type.NUMBER)
		{
			// The number is read through its long value and cast, so a value outside the int range
			// does not survive intact.
			result = (int)field.l;
		}
		return result;
	}

	public static long GetLongField(ConfigType type)
	{
		JSONObject field = ConfigUtil.GetField(type);
		long result = 0L;
		if (field != null && field.type == JSONObject.Type.NUMBER)
		{
			result = field.l;
		}
		return result;
	}

	public static float GetFloatField(ConfigType type)
	{
		JSONObject field = ConfigUtil.GetField(type);
		float result = 0f;
		if (field != null && field.type == JSONObject.Type.NUMBER)
		{
			// Float values come from the double field n, not from l.
			result = (float)field.n;
		}
		return result;
	}

	public static string GetStringField(ConfigType type)
	{
		JSONObject field = ConfigUtil.GetField(type);
		string result = string.Empty;
		if (field != null && field.type == JSONObject.Type.STRING)
		{
			result = field.str;
		}
		return result;
	}

	public static bool GetBoolField(ConfigType type)
	{
		JSONObject field = ConfigUtil.GetField(type);
		bool result = false;
		if (field != null && field.type == JSONObject.Type.BOOL)
		{
			result = field.b;
		}
		return result;
	}

	public static bool HasField(ConfigType type)
	{
		// Reads the file directly instead of the cache, so it sees only what has been saved and
		// never adds defaults.
		string configKey = ConfigUtil.GetConfigKey(type);
		string userPath = ConfigUtil.GetUserPath();
		JSONObject jSONObject = null;
		if (File.Exists(userPath))
		{
			string jsonstr = CFileUtil.LoadFile(userPath);
			jSONObject = new JSONObject(jsonstr);
			if (JSONObject.IsObject(jSONObject))
			{
				jSONObject = jSONObject[configKey];
			}
			else
			{
				// A file that does not parse to an object is deleted here too, but the in-memory
				// cache is left as it is.
				File.Delete(userPath);
			}
		}
		return JSONObject.IsValid(jSONObject);
	}

	public static JSONObject GetField(ConfigType type)
	{
		// Init makes sure the cache exists and holds every ConfigType key before the lookup.
		ConfigUtil.Init();
		string configKey = ConfigUtil.GetConfigKey(type);
		JSONObject jSONObject = ConfigUtil.s_config_json[configKey];
		return jSONObject;
	}

	public static void ModifyField(ConfigType type, JSONObject val)
	{
		ConfigUtil.ModifyField(ConfigUtil.GetConfigKey(type), val);
	}

	public static void ModifyField(string type, JSONObject val)
	{
		ConfigUtil.Init();
		string userPath = ConfigUtil.GetUserPath();
		// The key is lowercased to match GetConfigKey, so a string key works in any case; the
		// whole document is then saved.
		ConfigUtil.s_config_json.SetField(type.ToLower(), val);
		CFileUtil.SaveFile(userPath, ConfigUtil.s_config_json.ToString());
	}

	public static void DeleteFile()
	{
		string userPath = ConfigUtil.GetUserPath();
		CFileUtil.DeleteFile(userPath);
		// Clearing the cache makes the next access rebuild defaults and recreate the file.
		ConfigUtil.s_config_json = null;
	}

	private static string GetConfigKey(ConfigType type)
	{
		return type.ToString().ToLower();
	}

	private static string GetUserPath()
	{
		string persistentDataPath = Util.GetPersistentDataPath();
		return persistentDataPath + "/config.txt";
	}
}
