/*
 * Loads localized text for the login flow from JSON TextAssets under Resources/Config. It maps the
 * stored language setting, or a Unity SystemLanguage, to the language suffix used in file names.
 * The account and error files are cached as TextAssets in static fields after their first load,
 * but their JSON is parsed again on every lookup. Label lookups index the "data" array first by
 * language id, then by text id, and read that entry's "info" string.
 */
using UnityEngine;

public class LoginModel : MonoBehaviour
{
	private static TextAsset m_account_text;
	private static TextAsset m_error_text;

    public static JSONObject GetLoginLoadingJson()
    {
        // The resource name joins the prefix with the language suffix, for example
        // "Config/loading_german".
        TextAsset text_asset = (TextAsset)Resources.Load("Config/loading_" + GetCurLanguageString());
        JSONObject login_loading_json = new JSONObject(text_asset.text);
        if (login_loading_json == null)
        {
            text_asset = (TextAsset)Resources.Load("Config/loading_english");
            login_loading_json = new JSONObject(text_asset.text);
        }
        return login_loading_json;
    }

    public static string GetCurLanguageString()
    {
        int language = ConfigUtil.GetIntField(ConfigType.LANGUAGE);
        return GetCurLanguageString(language);
    }

	/// <summary>
	/// 获取语言说明文件对应语言描述
	/// </summary>
    /// <returns>动力语言描述</returns>
    public static string GetCurLanguageString(int language)
    {
        // Any language id not listed falls back to "english", which is also the starting value.
        string language_info = "english";
        switch (language)
        {
            case (int)LANGUAGE_TYPE.ENGLISH:
                {
                    language_info = "english";
                    break;
                }
            case (int)LANGUAGE_TYPE.GERMAN:
                {
                    language_info = "german";
                    break;
                }
            case (int)LANGUAGE_TYPE.FRENCH:
                {
                    language_info = "french";
                    break;
                }
            case (int)LANGUAGE_TYPE.SPAIN:
                {
                    language_info = "spain";
                    break;
                } 
            case (int)LANGUAGE_TYPE.RUSSIAN:
                {
                    language_info = "russian";
                    break;
                }
            case (int)LANGUAGE_TYPE.CHINESE:
                {
                    language_info = "chinese";
                    break;
                }
            default:
                {
                    language_info = "english";
                    break;
                }
        }
        return language_info;
    }
    /// <summary>
    /// 获取语言DOC文件名
    /// </summary>
    /// <returns>doc名称</returns>
    public static string GetCurDocName()
    {
        string docName = "document_english.bytes.txt";
        int language = ConfigUtil.GetIntField(ConfigType.LANGUAGE);
        // For CHINESE this yields "document_chinese.bytes.txt".
        docName = "document_" + GetCurLanguageString() + ".bytes.txt";
        return docName;
    }
    public static string GetCurSubDocName()
    {
        string docName = "sub_document_english.bytes.txt";
        int language = ConfigUtil.GetIntField(ConfigType.LANGUAGE);
        docName = "sub_document_" + GetCurLanguageString() + ".bytes.txt";
        return docName;
    }

    public static string GetLakeName()
    {
        // The file name depends on the server: server id 7 gives "op_7_all_lake.bytes.txt".
        return "op_" + UserData.GetServerId() + "_" + "all_lake.bytes.txt";
    }

    /// <summary>
    /// 获取动力语言类型
    /// </summary>
    /// <param name="lang">Unity语言类型</param>
    /// <returns>动力语言类型</returns>
    public static int GetLangId(SystemLanguage lang)
    {
        // Only German, French, Spanish and Russian map to their own type. Every other system
        // language, Chinese included, maps to ENGLISH.
        LANGUAGE_TYPE language = LANGUAGE_TYPE.ENGLISH;
        switch (lang)
        {
            case SystemLanguage.German:
                {
                    language = LANGUAGE_TYPE.GERMAN;
                    break;
                }
            case SystemLanguage.French:
                {
                    language = LANGUAGE_TYPE.FRENCH;
                    break;
                }
            case SystemLanguage.Spanish:
                {
                    language = LANGUAGE_TYPE.SPAIN;
                    break;
                }
            case SystemLanguage.Russian:
                {
                    language = LANGUAGE_TYPE.RUSSIAN;
                    break;
                }
            default:
                {
                    language = LANGUAGE_TYPE.ENGLISH;
                    break;
                }
        }
        return (int)language;
    }

	/// <summary>
	/// 登录账户多语言json
	/// </summary>
	public static JSONObject GetLoginAccountJson()
	{
		// The asset is loaded once and kept in the static field; later calls reuse it.
		if (m_account_text == null)
		{
			m_account_text = (TextAsset)Resources.Load("Config/doc_account");
		}
		JSONObject login_account_json = new JSONObject(m_account_text.text);
		if (login_account_json == null)
		{
			Debug.LogError("account_english ERROR!");
			return null;
		}
		return login_account_json;
	}

	public static JSONObject GetAccountErrJson()
	{
		if (m_error_text == null)
		{
			m_error_text = (TextAsset)Resources.Load("Config/doc_loading_err");
		}
		JSONObject login_account_err_json = new JSONObject(m_error_text.text);
		if (login_account_err_json == null)
		{
			Debug.LogError("account_err_english ERROR!");
			return null;
		}
		return login_account_err_json;
	}

	/// <summary>
	/// 从文件中获取账户界面的string
	/// </summary>
	public static string GetLoginAccountLabel(int id)
	{
		return GetLoginAccountLabel(id.ToString());
	}

	/// <summary>
	///  从文件中获取账户界面的string
	/// </summary>
    /// <param name="id">文本id</param>
    /// <returns>文本描述</returns>
    public static string GetLoginAccountLabel(string id)
	{
        JSONObject login_account_json = GetLoginAccountJson();
		int language = ConfigUtil.GetIntField(ConfigType.LANGUAGE);
		if (JSONObject.IsValid(login_account_json) && login_account_json.HasField("data"))
		{
			JSONObject login_account_data_json = login_account_json["data"];
			// The data array is indexed by the raw language setting, so its entries must follow
			// the order of the LANGUAGE_TYPE values. An unknown text id returns an empty string.
			if (login_account_data_json[language][id] != null)
			{
                return login_account_data_json[language][id]["info"].str;
			}
			
		}
		return string.Empty;
	}

	public static string GetAccountErrLabel(int id)
	{
		JSONObject login_account_err_json = GetAccountErrJson();
		int language = ConfigUtil.GetIntField(ConfigType.LANGUAGE);
		if (JSONObject.IsValid(login_account_err_json) && login_account_err_json.HasField("data"))
		{
			JSONObject login_account_err_data_json = login_account_err_json["data"];
			if (login_account_err_data_json[language][id.ToString()] != null)
			{
				return login_account_err_data_json[language][id.ToString()]["info"].str;
			}
			
		}
		return string.Empty;
	}
    /// <summary>
    /// 获取登录随机轮播提示语
    /// </summary>
    public static string GetRandomLoginLoadingDesc()
    {
        JSONObject login_loading_json = GetLoginLoadingJson();
        if (JSONObject.IsValid(login_loading_json) && login_loading_json.HasField("data"))
        {
            JSONObject temp_object = login_loading_json["data"];
            int count = temp_object.list_count;
            // Unity's integer Random.Range excludes the upper bound, so the index runs from 0 to
            // count - 1. A missing "data" field makes the method return null rather than an empty
            // string.
            int rand_index = Random.Range(0, count);
            return temp_object[rand_index].str;
        }
        return null;
    }
}
