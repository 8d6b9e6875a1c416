/*
 * Holds global static switches and service endpoint strings that other code reads as shared
 * configuration. Nothing here validates or locks them, so each value is only a default that any
 * caller may overwrite at runtime.
 */
using UnityEngine;

public class Meau{
	public static bool IS_DEVELOPER_USE = false;
	public static bool IS_TEST_USE = true;
	public static bool WITH_ENCRYPT = true;

	public static bool GAME_RELOAD = false;

	public static bool USE_MEAU_PARAM = false;

	public static float VERSION = 1.0f;

	/// <summary>
	/// Each endpoint ends in '?' or an existing query, so callers can append parameters directly.
	/// </summary>
	public static string s_server_url = "http://203.0.113.10:12502?";
	public static string m_rank_url = "http://203.0.113.11:13200/?";
	public static string s_static_url = "http://203.0.113.11/op.example/test-pro.example/index_de.php?";
	public static string s_iap_url = "http://203.0.113.12:8080/iap_check?";
	public static string s_chat_url = string.Empty;
	public static string s_translator_url = "http://translate.google.com/translate_a/t?client=a&ie=UTF-8&oe=UTF-8&multires=1";
    public static string s_account_url = "http://203.0.113.13:9090/op.example/account_sys/index_de.php?";
	public static string s_help_url = "http://203.0.113.13:9090/op.example/help_sys/index_de.php?";
}
