//-----------------------------------------
//            消息名辅助类
// 消息名格式  "插件名:动作名"  eg: "FreeMap:action_open"
// 动作结束后界面广播  "插件名:动作名:end"
//-----------------------------------------

using UnityEngine;

/// <summary>
/// Builds and names the strings used as message names. A message is the plugin name, a colon and
/// the action name, as Action joins them. MsgManager.SendToPlugin splits a name at its first colon
/// to find the plugin and the action. The constants are plugin names, action names, message sources
/// and parameter keys. Several sets hold equal strings: open_action and WinAction.open equal
/// action_open, and Error equals ERROR_PLUGIN.ERROR. Either spelling therefore makes the same
/// message.
/// </summary>
public class MsgHelper
{
	// 插件名
	public const string Hero = "Hero";
	public const string Iap = "Iap";
	public const string IapPromote = "IapPromote";
	public const string Error = "Error";
	public const string HelpInfo = "HelpInfo";
	public const string PromptInfo = "PromptInfo";
	public const string PlayerInfo = "PlayerInfo";
	public const string QuestGuide = "QuestGuide";
	public const string MailWrite = "MailWrite";
	public const string AllianceStore = "AllianceStore";
	public const string DragonAddExp = "DragonAddExp";
	public const string DragonSkill = "DragonSkill";
	public const string HeroAddEnergy = "HeroAddEnergy";
	public const string HeroBuff = "HeroBuff";
	public const string HeroResetSkill = "HeroResetSkill";
	public const string HeroSelectEquip = "HeroSelectEquip";
	public const string HeroSkillAdd = "HeroSkillAdd";

	// 动作名
	public const string action_open = "action_open";
	public const string action_close = "action_close";
	public const string action_refresh = "action_refresh";
	/// <summary>
	/// open_action and close_action have the same values as action_open and action_close. A
	/// listener added under one matches a broadcast under the other.
	/// </summary>
	public const string open_action = "action_open";
	public const string close_action = "action_close";
	public const string hero_page = "action_hero_page";
	public const string ok_forge_action = "action_ok_forge";
	public const string instant_revive_btn_callback_action = "action_instant_revive_btn_callback";
	public const string action_attack_warning_update = "action_attack_warning_update";
	public const string action_incoming_attack_group_btn = "action_incoming_attack_group_btn";
	public const string action_reinforce_transport_group_btn = "action_reinforce_transport_group_btn";
	public const string ACTION_OP_ACCOUNT_STATUS_UPDATE = "action_op_account_status_update";

	/*
	 * 组合消息名
	 * plugin    :插件名 eg:Horn
	 * action    :动作名 eg:action_open
	 * */
	public static string Action(string plugin, string action)
	{
		// Example: Action("Hero", "action_open") gives "Hero:action_open". Nothing is checked
		// here. A null plugin concatenates as empty, giving ":action_open", and SendToPlugin drops
		// that because the colon is at index 0. An action that already holds a colon gives a name
		// SendToPlugin also ignores.
		return plugin + ":" + action;
	}
}

/// <summary>
/// 按钮请求返回时恢复按钮用的参数（消息参数"type"）
/// </summary>
public class SeqType
{
	/// <summary>
	/// NetParamCtlModel.RequestOver fills this and sends it under the "type" key of
	/// action_reset_btn. m_type names the button whose wait has ended, and m_btn is its transform.
	/// </summary>
	public BUTTON_TYPE m_type;
	public Transform m_btn;
}

/// <summary>
/// 消息前缀：不是插件的消息源
/// </summary>
public class MsgHandlerTypes
{
	/// <summary>
	/// SYSTEM has the same value as SYSTEM_PLUGIN.SYSTEM, so both constants name the same source.
	/// </summary>
	public const string SYSTEM = "system";
	public const string DATA = "data";
	public const string REFRESH = "refresh";
	public const string SOCKET = "socket";
}

/// <summary>
/// 消息参数的键
/// </summary>
public class MsgConst
{
	public const string DATA_BUTTON = "button";
	public const string DATA_DELTA = "delta";
	public const string DATA_TRANS = "trans";
	public const string DATA_REWARD = "reward";
}

public class MsgData
{
	public const string AssetUpdateManager = "AssetUpdateManager";
	public const string action_send_net_log = "action_send_net_log";
}

public class MsgParam
{
	public const string asset_key_dic = "asset_key_dic";
}

public class SYSTEM_PLUGIN
{
	public const string SYSTEM = "system";
}

public class MASK_PLUGIN
{
	public const string MASK = "Mask";
}

public class ERROR_PLUGIN
{
	public const string ERROR = "Error";
}

public class ACCOUNT_PLUGIN
{
	public const string ACCOUNT = "Account";
}

public class ACCOUNT_INPUT_PLUGIN
{
	public const string ACCOUNT_INPUT = "AccountInput";
}

public class ACCOUNT_POP_PLUGIN
{
	public const string ACCOUNT_POP = "AccountPop";
}

public class PluginType
{
	public const string MarchEffect = "MarchEffect";
	public const string MarchSelect = "MarchSelect";
	public const string PlayerInfo = "PlayerInfo";
	public const string PromptInfo = "PromptInfo";
	public const string TransportSelect = "TransportSelect";
}

public class WinAction
{
	/// <summary>
	/// These equal MsgHelper.action_open and action_close, so window actions built from either
	/// constant match.
	/// </summary>
	public const string open = "action_open";
	public const string close = "action_close";
}
