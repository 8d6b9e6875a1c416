/*
 * Applies player settings: each switch method writes one config field through
 * ConfigUtil.ModifyField and then broadcasts a message, so listeners of that message can read the
 * new value. Several toggles share the data login update message with no payload, while music and
 * sound pass the flag under turn_on. The class also builds the list of selectable languages from
 * the language dictionary, and a request for the document data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SettingModel 
{


	public static void SwitchMusic(bool turn_on)
	{
		ConfigUtil.ModifyField(ConfigType.MUSIC, new JSONObject(turn_on));

		Hashtable data = new Hashtable();
		data.Add("turn_on", turn_on);
		MsgManager.Broadcast(MsgHelper.Action("music", "action_background_switch_update"), data);
	}

	/// <summary>
	/// Besides the config, it also mirrors the flag into UserData.ShowKvkEvent, and the message
	/// carries force_refresh set to true alongside turn_on.
	/// </summary>
	public static void SwitchKvkAnim(bool turn_on)
	{
		ConfigUtil.ModifyField(ConfigType.KVK_EVNT_ANIM_OPEN, new JSONObject(turn_on));
		UserData.ShowKvkEvent = turn_on;

		Hashtable data = new Hashtable();
		data.Add("turn_on", turn_on);
		data.Add ("force_refresh", true);
		MsgManager.Broadcast(MsgHelper.Action("kvk", "action_kvk_anim_switch_update"), data);
	}

	public static void SwitchSound(bool turn_on)
	{
		ConfigUtil.ModifyField(ConfigType.SOUND, new JSONObject(turn_on));

		Hashtable data = new Hashtable();
		data.Add("turn_on", turn_on);
		MsgManager.Broadcast(MsgHelper.Action("music", "action_sound_switch_update"), data);
	}

	/// <summary>
	/// Broadcasts the city list update with null data rather than a message of its own.
	/// </summary>
	public static void SwitchBubble(bool turn_on)
	{
		ConfigUtil.ModifyField(ConfigType.MAIN_SCENE_BUBBLE, new JSONObject(turn_on));

		MsgManager.Broadcast(MsgHelper.Action("data", "action_svr_city_list_update"), null);
	}

	public static void SwitchTask(bool turn_on)
	{
        ConfigUtil.ModifyField(ConfigType.MAIN_SCENE_TASK, new JSONObject(turn_on));
        
        MsgManager.Broadcast(MsgHelper.Action("data", "action_svr_login_update"), null);
	}

	public static void SwitchRallyWar(bool turn_on)
	{
		ConfigUtil.ModifyField(ConfigType.MAIN_SCENE_RALLY_WAR, new JSONObject(turn_on));
		
		MsgManager.Broadcast(MsgHelper.Action("data", "action_svr_login_update"), null);
	}

	/// <summary>
	/// Shares the attack warning update message with SwitchRallyWarAni, so listeners of that
	/// message are notified for both animation toggles.
	/// </summary>
	public static void SwitchAttackAnim(bool turn_on)
	{
		ConfigUtil.ModifyField(ConfigType.ATTACK_ANIMATION, new JSONObject(turn_on));

		MsgManager.Broadcast(MsgHelper.Action("system", "action_attack_warning_update"), null);
	}

	public static void SwitchAttack(bool turn_on)
	{
		ConfigUtil.ModifyField(ConfigType.MAIN_SCENE_ATTACK, new JSONObject(turn_on));

		MsgManager.Broadcast(MsgHelper.Action("data", "action_svr_login_update"), null);
	}

	public static void SwitchRallyWarAni(bool turn_on)
	{
		ConfigUtil.ModifyField(ConfigType.RALLY_WAR_ANIMATION, new JSONObject(turn_on));

		MsgManager.Broadcast(MsgHelper.Action("system", "action_attack_warning_update"), null);
	}

	public static void SwitchMapMax(bool turn_on)
	{
		ConfigUtil.ModifyField(ConfigType.MAX_MAP, new JSONObject(turn_on));

		MsgManager.Broadcast(MsgHelper.Action("system", "action_update_max_status"), null);
	}

	public static void SwitchBroadcast(bool turn_on)
	{
		ConfigUtil.ModifyField(ConfigType.MAIN_SCENE_BROADCAST, new JSONObject(turn_on));

		MsgManager.Broadcast(MsgHelper.Action("data", "action_svr_login_update"), null);
	}

	public static void SwitchTranslate(bool turn_on)
	{
		ConfigUtil.ModifyField(ConfigType.TRANSLATE, new JSONObject(turn_on));

		MsgManager.Broadcast(MsgHelper.Action("data", "action_svr_login_update"), null);
	}

	/// <summary>
	/// Only persists the value; unlike the boolean switches that notify, no message is broadcast
	/// here, and the same holds for SwitchForgeScroll.
	/// </summary>
	public static void SwitchLanguage(int id)
	{
		ConfigUtil.ModifyField(ConfigType.LANGUAGE, new JSONObject(id));
	}

	public static void SwitchForgeScroll(bool turn_on)
	{
		ConfigUtil.ModifyField(ConfigType.FORGE_SCROLL_NUM, new JSONObject(turn_on));
	}

	/// <summary>
	/// Only languages whose status is 1 are returned, in the dictionary's enumeration order, each
	/// with an icon name derived from its id.
	/// </summary>
	public static List<PlayerLanguageItem> GetPlayerLanguageList()
	{
		List<PlayerLanguageItem> data = new List<PlayerLanguageItem>();
		PlayerLanguageItem item = new PlayerLanguageItem();

		Dictionary<int, DocmBaseData.Language> languageDic = DocmData.GetLanguageDict();
		foreach (KeyValuePair<int, DocmBaseData.Language> kvp in languageDic)
		{
			item.m_id = kvp.Key;
			var lan=kvp.Value;

			item.m_status = lan.status;
			item.m_name = kvp.Value.desc;
			item.m_icon_name = DataUtil.GetIconName(ICON_TYPE.LANGUAGE, item.m_id);

			if(item.m_status == 1)
			data.Add(item);
		}

		return data;
	}

    /// <summary>
    /// Falls back to id 0 when the id is missing or its status is not 1; e.g. id 7 with status 0
    /// yields m_id 0. The name is filled only if the resulting id is in the dictionary, and
    /// m_status stays at its default in the fallback.
    /// </summary>
    public static PlayerLanguageItem GetPlayerLanguageById(int id)
    {
        PlayerLanguageItem p = new PlayerLanguageItem();
        p.m_id = 0;

        Dictionary<int, DocmBaseData.Language> languageDic = DocmData.GetLanguageDict();
        foreach (KeyValuePair<int, DocmBaseData.Language> kvp in languageDic)
        {
            var k = kvp.Key;
            var s = kvp.Value.status;
            if (k ==id && s == 1)
            {
                p.m_id = k;
                p.m_status = s;
                break;
            }
        }

        if (languageDic.ContainsKey(p.m_id))
        {
            p.m_name = languageDic[p.m_id].desc;
        }
        p.m_icon_name = DataUtil.GetIconName(ICON_TYPE.LANGUAGE, p.m_id);

        return p;
    }

    /// <summary>
    /// Builds a getdata request against the static data url with key0 set to doc.
    /// </summary>
    public static MdNetParam RequestLang(int language)
	{
		MdNetParam md_param = new MdNetParam(Const.s_static_url, "getdata", 16, false, true, false, false, false);
		md_param.AddParam("key0", "doc");
		return md_param;
	}
}
