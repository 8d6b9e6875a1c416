/*
 * Central store of the client's tunable values: compile-time constants, static fields that start
 * with built-in defaults and may be reassigned at run time, and enums and nested classes of shared
 * ids. SetContent overwrites some static flags and CLIENT_VERSION from the game_config resource.
 * The lazily computed properties cache their result on first read, so SetContent must run before
 * anything reads BUGLY_APP_ID if IS_RELEASE is to affect it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class Const
{
	/// <summary>
	/// const members are copied into every place that uses them, while the static fields further
	/// down can be changed at run time by SetContent or other code.
	/// </summary>
	public const int REQUEST_TIME_OUT = 15;

	public const int IAP_REQUEST_TIME_OUT = 120;

	public const string USER_PATH = "UserData/";

	public const string IAP_USER_INFO_FILE = "iap_info.txt";

	public const float TIP_STAY_TIME = 2f;

	public const float TIP_STAY_TIME_MIN = 0.5f;

	public const int TIP_MAX_CONTINUE_NUM = 3;

	public const int ONLINE_TIME_INTERVAL = 300;

	public const int EQUIP_MAX_LEVEL = 6;

	public const int EQUIP_MIN_LEVEL = 1;

	public const int MATTER_COMBINE_NUM = 4;

	public const int EQUIP_NORMAL_COMPOSE_NUM = 4;

	public const int EQUIP_MAX_INLAY_CRYSTAL = 3;

	public const int PACKAGE_ONCE_UNLOCK_NUM = 4;

	public const int ALLIANCE_STAR_MAX = 3;

	public const int ALLIANCE_STAR_MIN = 1;

	public const int ALLIANCE_REQUEST_RATE = 1000;

	public const int MAP_BLOCK_X_RANGE = 10;

	public const int MAP_BLOCK_Y_RANGE = 10;

	public const int MAP_MIN_X = 1;

	public const int MAP_MIN_Y = 1;

	public const int MAP_MAX_X = 500;

	public const int MAP_MAX_Y = 1200;

	public const int PROVINCE_SIZE = 2;

	public const int THRONE_POS = 2500600;

	public const int THRONE_SIZE = 3;

	public const int COORD_BASE = 10000;

	public const int SERVER_MAP_MAX_X = 500;

	public const int SERVER_MAP_MAX_Y = 1000;

	public const int LEVEL_UP_QUEST_ID = 286;

	public const int NEW_HAND_PROTECTED_LEVEL = 5;

	public const string MAIN_SCENE_PLUGIN_NAME = "FreeMap";

	public const string WORLD_MAP_PLUGIN_NAME = "WorldMap";

	public const string SERVER_MAP_PLUGIN_NAME = "ServerMap";

	public const string DRAGON_SCENE_PLUGIN_NAME = "DragonScene";

	public const int MAX_DEPTH = 10000;

	public const float REQ_WAIT_TIME = 0.9f;

	public const float CLOSE_WINDOW_WAIT_TIME = 0.5f;

	public const float ASY_REQ_WAIT_TIME = 0.6f;

	/// <summary>
	/// These flags hold built-in defaults; SetContent replaces IS_RELEASE, LOG_CLOSE,
	/// WRITE_PROTOCOL, IS_ASSETS_RELEASE, EDITOR_BG_IAP, IS_IPAD, WITH_KOCHAVA and IS_ART only when
	/// game_config has the key, and the rest keep these values.
	/// </summary>
	public static bool IS_RELEASE = true;

	public static bool WITH_ENCRYPT = true;

	public static bool LOG_CLOSE = false;

	public static bool WRITE_PROTOCOL = false;

	public static bool IS_ASSETS_RELEASE = true;

	public static bool SHOW_LUA_LOG = false;

	public static bool WITH_KOCHAVA = false;

	public static bool WITH_APPSFLYER = false;

	public static bool WITH_GAME_CENTER = false;

	public static bool THROW_CATCHED_EXCEPTION = true;

	public static bool NEED_REPLACE_URL = true;

	[HideInInspector]
	public static bool IS_ART = false;

	public static string APP_ID = "YOUR_APP_ID";

	/// <summary>
	/// Replaced by the CLIENT_VERSION string of game_config in SetContent.
	/// </summary>
	public static float CLIENT_VERSION = 1f;

	public static int GET_PARAM_LENGTH = 81960;

	public static int RELOAD_INTERVAL = 7200;

	public static int CHAT_MAX_INTERVAL = 15;

	public static int CHAT_MIN_INTERVAL = 3;

	public static int BACKGROUND_INTERVAL = 600;

	public static int BACKGROUND_NET_RECONNECT_INTERVAL = 30;

	public static int REQUEST_BASE_INTERVAL = 60;

	public static int REQUEST_IAP_PROMOTE_INTERVAL = 300;

	public static int REQUEST_UPDATE_INTERVAL = 120;

	public static int REQUEST_RETRY_INTERVAL = 10;

	public static int REQUEST_EVENT_UPDATE_INTERVAL = 300;

	public static int REQUEST_ASSET_INTERVAL = 300;

	/// <summary>
	/// The endpoint and host fields below are plain static strings that code may replace at run
	/// time; s_socket_url_list starts empty.
	/// </summary>
	public static string s_route_flag = "module=";

	public static string s_server_url = "http://192.168.10.113:12200/?";

	public static string m_rank_url = "http://192.168.10.113:13200/?";

	public static string s_static_url = "http://192.168.10.113/op.game.example/test-pro.game.example/index_de.php?";

	public static string s_iap_url = "http://192.168.10.112:8080/maidong_iap_check?";

	public static string s_chat_url = string.Empty;

	public static string s_translator_url = "http://translate.google.com/translate_a/t?client=a&ie=UTF-8&oe=UTF-8&multires=1";

	public static string s_account_url = "http://203.0.113.10:9090/op.game.example/account_sys/index_de.php?";

	public static string s_help_url = "http://203.0.113.10:9090/op.game.example/help_sys/index_de.php?";

	public static string s_socket_url = "socket.game.example:26001";

	public static string s_init_host = "203.0.113.11";

	public static string s_blog_url = "https://dev-account.game.example:9101/?";

	public static int s_init_port = 27500;

	// 客户端日志的 UDP 收集服务器
	public static string s_udp_host = "203.0.113.11";
	public static int s_udp_port = 28001;

	public static List<string> s_socket_url_list = new List<string>();

	public static int MAX_MAIL_NUM = 100;

	public static int MAIL_NUM_PER_PAGE = 20;

	public static int MAIL_APPLICATION_VALID_TIME = 10800;

	public static int CHAT_NUM_MAX = 40;

	public static int EVENT_NUM_PER_PAGE = 8;

	public static int MAP_ABANDON_INT = 60;

	public static int MAX_CACHE_CAPACITY = 1000;

	/// <summary>
	/// readonly fixes only the list reference; items can still be added, removed or changed at run
	/// time.
	/// </summary>
	public static readonly List<int> MAP_PROVINCE_POS_LIST = new List<int>
	{
		1260400,
		3740400,
		1260800,
		3740800
	};

	public static readonly List<int> MAP_IDOL_POS_LIST = new List<int>
	{
		2500560,
		2210629,
		2790629
	};

	public static int MAX_SUB_BASE_NUM = 9;

	public static int FREE_MAP_WIDTH = 56;

	public static int FREE_MAP_HEIGHT = 21;

	public static int LAYER_BASIC = 1000;

	public static int BACKSTAGE_SELECT = 0;

	public static int FORCE_FRESH_ACTION_DELAY_TIME = 5;

	public static bool IS_IPAD = false;

	public static bool EDITOR_BG_IAP = false;

	public static string ACCOUNT_LOGIN_PLATFROM = "android";

	public static string ACCOUNT_TYPE = "symera";

	public static string SUB_PREFIX = "sub_";

	public static string ASY_REQ_PREFIX = "async_request_";

	/// <summary>
	/// These private backing fields use an empty string or 0 to mean not yet computed.
	/// </summary>
	private static string S_BUGLY_APP_ID = string.Empty;

	private static string S_CLIENT_AD_VERSION = string.Empty;

	private static long S_BUILD_VERSION_TIME = 0L;

	public static string BUGLY_APP_ID
	{
		get
		{
			// The id is chosen once from the platform and IS_RELEASE and then cached, so a later
			// change of IS_RELEASE has no effect on it.
			if (string.IsNullOrEmpty(Const.S_BUGLY_APP_ID))
			{
				if (Application.platform == RuntimePlatform.Android)
				{
					Const.S_BUGLY_APP_ID = ((!Const.IS_RELEASE) ? "YOUR_BUGLY_APP_ID_ANDROID_DEV" : "YOUR_BUGLY_APP_ID_ANDROID");
				}
				else
				{
					Const.S_BUGLY_APP_ID = ((!Const.IS_RELEASE) ? "YOUR_BUGLY_APP_ID_OTHER_DEV" : "YOUR_BUGLY_APP_ID_OTHER");
				}
			}
			return Const.S_BUGLY_APP_ID;
		}
	}

	public static string CLIENT_AD_VERSION
	{
		get
		{
			// An empty version is never cached, so every read asks ExportFunction.GetAppVersion
			// again until it returns text.
			if (string.IsNullOrEmpty(Const.S_CLIENT_AD_VERSION))
			{
				Const.S_CLIENT_AD_VERSION = ExportFunction.GetAppVersion();
				Debug.Log("App Version:" + Const.S_CLIENT_AD_VERSION);
			}
			return Const.S_CLIENT_AD_VERSION;
		}
	}

	public static long BUILD_VERSION_TIME
	{
		get
		{
			// 0 means not yet loaded; if the computed sum were 0 itself, the resource would be
			// read again on every access.
			if (Const.S_BUILD_VERSION_TIME == 0L)
			{
				// Only the first line of Config/build_config is used and it must be a whole
				// number, or Convert.ToInt64 throws; e.g. a first line of 1000 gives 1000 + 28800
				// = 29800. A missing resource loads as null and fails on .text.
				TextAsset textAsset = (TextAsset)Resources.Load("Config/build_config");
				Const.S_BUILD_VERSION_TIME = Convert.ToInt64(textAsset.text.Split(new char[]
				{
					'\n'
				})[0]) + 28800L;
				// The asset is released right after parsing; later reads use the cached value.
				Resources.UnloadAsset(textAsset);
			}
			return Const.S_BUILD_VERSION_TIME;
		}
	}

	public static void SetContent()
	{
		// As with build_config, a missing resource loads as null and the next line fails.
		TextAsset textAsset = (TextAsset)Resources.Load("Config/game_config");
		JSONObject json = new JSONObject(textAsset.text);
		Const.SetBoolValue(json, ref Const.IS_RELEASE, "IS_RELEASE");
		Const.SetBoolValue(json, ref Const.LOG_CLOSE, "LOG_CLOSE");
		Const.SetBoolValue(json, ref Const.WRITE_PROTOCOL, "WRITE_PROTOCOL");
		Const.SetBoolValue(json, ref Const.IS_ASSETS_RELEASE, "IS_ASSETS_RELEASE");
		Const.SetBoolValue(json, ref Const.EDITOR_BG_IAP, "EDITOR_BG_IAP");
		Const.SetBoolValue(json, ref Const.IS_IPAD, "IS_IPAD");
		Const.SetBoolValue(json, ref Const.WITH_KOCHAVA, "WITH_KOCHAVA");
		// CLIENT_VERSION is required and must be a string holding a number; invariant culture
		// makes '.' the decimal separator on every device, so 1.5 parses the same under any
		// locale.
		Const.CLIENT_VERSION = float.Parse(json["CLIENT_VERSION"].str, CultureInfo.InvariantCulture);
		Const.SetBoolValue(json, ref Const.IS_ART, "IS_ART");
		Resources.UnloadAsset(textAsset);
	}

	public static void SetBoolValue(JSONObject json, ref bool valuef, string f_name)
	{
		// An absent key leaves the variable at its current value, which is why the fields above
		// carry defaults.
		if (json.HasField(f_name))
		{
			valuef = json[f_name].b;
		}
	}

	public static bool IsRleaseOrEditor()
	{
		// True for any non-release build, and for a release build only in the macOS editor; a
		// release build elsewhere, including the Windows editor, gets false.
		return !Const.IS_RELEASE || Application.platform == RuntimePlatform.OSXEditor;
	}

	/// <summary>
	/// These action and plugin names are compared as text, so each value has to match wherever it
	/// is used.
	/// </summary>
	public const string ACTION_OPEN = "action_open";

	public const string ACTION_CLOSE = "action_close";

	public const string ACTION_REFRESH_WINDOW = "action_refresh_window";

	public const string ACTION_REFRESH_STORE_WINDOW = "action_refresh_store_window";

	public const string WINDOW_PLUGIN_BUFF = "Buff";

	public const string WINDOW_PLUGIN_ERROR = "Error";

	public const string WINDOW_PLUGIN_ALLIANCE_STORE = "AllianceStore";

	public const string MSG_DEST_TYPE_DATA = "data";

	// "status" of the Error window: a normal message
	public const int ERROR_TIPS = 0;

	// action types of the server (ACTION_TYPE)
	public const int ACT_BUILD = (int)ACTION_TYPE.BUILD_UPGRADE;

	/// <summary>
	/// Takes the value of ACTION_TYPE.BUILD_REMOVE, so it follows that enum instead of holding its
	/// own number.
	/// </summary>
	public const int ACT_BUILD_DECORATION = (int)ACTION_TYPE.BUILD_REMOVE;

	public const int ACT_REMOVE_OBSTACLE = (int)ACTION_TYPE.REMOVE_OBSTACLE;

	// requirement type of a resource
	public const int REQ_RESOURCE = 3;

	// upgrade_type of a building request paid with gems
	public const int GEM_USE = 1;

	public class ERROR_WINDOW_STATUS
	{
		public const int NEW_HAND = 0;
	}

	public class STATIC_FUNC_ID
	{
		/// <summary>
		/// Mirrors BUILDING_FUNCTION_TYPE.CASTLE as an int constant.
		/// </summary>
		public const int CASTLE = (int)BUILDING_FUNCTION_TYPE.CASTLE;
	}

	/// <summary>
	/// Members are listed out of numeric order but each has an explicit value, so moving lines is
	/// harmless while changing a number changes every cast to or from int.
	/// </summary>
	public enum MAIL_MAIN_LIST_TYPE
	{
		INDIVIDUAL = 0,
		ALLIANCE = 1,
		REPORT = 2,
		SYSTEM = 3,
		MULTI_MAIL = 6,
		FOLLOW_US_INVITE = 7,
		OPEN_THE_DOOR = 8,
		RESPONSE_ALLIANCE = 11,
		WORLD_INVITE = 9,
		ALLIANCE_INVITE = 5,
		SYSTEM_SEND = 10,
		ENCOURAGE = 4,
	}

	public enum MAIL_OP_TYPE
	{
		MAIN_LIST = 0,
		DETAIL_LIST = 1,
	}

	public enum MAIL_OPERATE_TYPE
	{
		DELETE = 0,
		READ = 1,
		STAR = 2,
		UNSTAR = 3,
		COLLECT_REWARD = 4,
	}

	public enum MAIL_MAIN_LIST_OP_TYPE
	{
		MAKE_INVALID = 5,
	}

	public enum MAIL_PRIORITY_LEVEL
	{
		UNREAD = 1,
		HAS_REWARD = 2,
	}

	public enum FETCH_PAGE_TYPE
	{
		FIRST_PAGE = 1,
	}

	public enum MAIL_SEND_TYPE
	{
		PLAYER = 0,
		ALLIANCE = 1,
		FEEDBACK = 2,
	}

	// m_send_type of a mail of the server (MAIL_SEND_TYPE)
	public enum MAIL_PLAYER_ID_SEND_TYPE
	{
		FACEBOOK = 2,
		FEEDBACK = 4,
		MAIL_MULTI = 6,
	}

	public enum WORLD_INVITE_MAIL_TYPE
	{
		ATTACK = 0,
		SPY = 1,
	}

	public enum PU_EVENT_TYPE
	{
		MULTIPLE = 999,
	}

	public enum MAIL_JUMP_TYPE
	{
		NONE = 0,
		OPEN_URL = 1,
		OPEN_IAP = 2,
		OPEN_EVENT = 3,
		OPEN_PLAYERINFO = 4,
		OPEN_URL_BASE64 = 5,
		OPEN_HELP_VIEW = 6,
	}

	// icon ids of ICON_TYPE.MAIL_ICON
	public enum MAIL_PHOTO_TYPE
	{
		REPORT = 1,
		ALLIANCE_INVITE = 2,
		CHATACTION_MAIL = 3,
		ATTACK_CITY = 4,
		INVITE = 5,
		MULTI_MAIL = 6,
		FACEBOOK = 7,
		RESPONSE = 8,
	}

	// label ids of DocmData
	public enum MAIL_MAIN_LIST_TITLE_LABEL
	{
		REPORT = 112,
		WORLD_INVITE = 46054,
	}

	public enum MAIL_SECOND_LIST_TITLE_LABEL
	{
		WORLD_INVITE_INFO = 46091,
		ATTACK_INVITE_INFO = 46092,
	}

	public enum WORLD_CONTENT_COLOR_LABEL
	{
		ALLIANCE_NAME = 1,
	}

	// doc ids of the mails of the server
	public enum MAIL_DOCM_ID
	{
		GIVE_GIFT = 1,
		GIVE_FOR_FREE = 2,
		GIVE_GIFT_PICK = 3,
		NO_POWER = 4,
		TITLE_DONE = 5,
		FEEDBACK_REPLY = 6,
		ATTACKED_ACTION = 7,
		ATTACKING_ACTION = 8,
		ATTACKED_ACTION_RST_DEF = 9,
		ATTACKED_ACTION_RST_ATTACK = 10,
		ATTACKING_ACTION_RST_DEF = 11,
		ATTACKING_ACTION_RST_ATTACK = 12,
		WORLD_INVITE_5 = 13,
		WORLD_INVITE_6 = 14,
		SPY_ACTION = 15,
		SPY_ACTION_RST_DEF = 16,
		SPY_ACTION_RST_ATTACK = 17,
		ASSEMBLE_NOTIFICATION_1 = 18,
		NOT_IN_ALLIANCE = 19,
		INVITED_BY_ALLIANCE = 20,
		WORLD_INVITE_1 = 21,
		WORLD_INVITE_2 = 22,
		WORLD_INVITE_3 = 23,
		WORLD_INVITE_4 = 24,
		WORLD_INVITE_MARCHRETREAT = 25,
		SPY_COUNT_DOWN = 26,
		ASSEMBLE_NOTIFICATION_1_RST = 27,
		ATTACK_ENG_1 = 28,
		ATTACK_ENG_2 = 29,
		REDEYE_ATTACK_ENG = 30,
		LORDTITLE_ASSIGN = 31,
		LORDTITLE_TAKEN = 32,
		GIFT_RECEIVE = 33,
		NEWBIE_NEXT_DAY = 34,
		THANK_YOU = 35,
	}

	public enum RallySide
	{
		RALLY_ATTACK = 0,
		RALLY_DEFEND = 1,
		RALLY_COMBAIND = 2,
	}

	public enum RankType
	{
		TYPE_RANK = 0,
		TYPE_ALLIANCE = 1,
	}

	// request types (queues) of MdNetParam
	public enum NetGroup
	{
		REPORT = 12,
	}

	public enum AjaxType
	{
		RANK = 5,
		SVR_RALLY_WAR_INFO = 6,
		SVR_RALLY_HISTORY = 7,
	}

	// ids of the basic factors of GameData (ids no other factor uses: 1 is the loyalty per help, 2 BasicFactorIndex.SLOT)
	public enum BasicFactor
	{
		FACTOR_RANK_MAX_LIST = 151,
		FACTOR_RANK_REQUEST = 152,
		FACTOR_RANK_DRAG_SHOW = 153,
	}

	public enum ShowTroopType
	{
		NOT_KNOW_NUM = 0,
	}

	public enum ThemeEvent
	{
		NORMAL = 0,
		THEME_EVENT = 1,
	}

	public enum EventListType
	{
		THEME_TASK_1 = 1,
		THEME_TASK_2 = 2,
	}

	public enum SceneType : uint
	{
		SCENE_TYPE_MAIN_CITY = 1,
		SCENE_TYPE_WOW_MAIN_CITY = 2,
	}

	public enum REMOVE_TYPE
	{
		NORMAL = 0,
		USE_ITEM = 1,
		BUY_AND_USE_ITEM = 2,
	}

	public enum REQUEST_CALL_BACK
	{
		SUCCESS = 0,
	}

	public enum CHEST_TYPE
	{
		LAND = 1,
		EXP_CHEST = 2,
	}

	public enum BUILDING_IDS
	{
		/// <summary>
		/// Takes its value from BUILDING_ID.JAIL.
		/// </summary>
		JAIL_1 = BUILDING_ID.JAIL,
	}

	// the mail list an invite mail is kept in
	public class MailToId
	{
		/// <summary>
		/// Holds WORLD_INVITE's value 9, not the 3 of the SYSTEM member, despite its name.
		/// </summary>
		public const int SYSTEM = (int)MAIL_MAIN_LIST_TYPE.WORLD_INVITE;
	}

	public enum ITEM_CID
	{
		DRAGON_EXECUTE = 1,
	}
}
