/*
 * Boots the game. Start hooks exception reporting, records the load start time and runs the
 * StartNow coroutine. StartNow sets up tweening, crash reporting, fonts, server endpoints,
 * managers and the chat socket, then starts polling for a Game Center user change. Reload, reached
 * through the "system reload" message, uninitializes the managers and calls Start again, so the
 * whole boot sequence runs once more. OnApplicationPause saves m_pause_time when the app goes to
 * the background. On return it uses that time to choose between a full reload and a set of lighter
 * refreshes.
 */
using UnityEngine;
using System.Collections;
using PLAT_FORM_TYPE = NET_COMMON.PLAT_FORM_TYPE;
using PublishMark = NET_COMMON.PublishMark;
using DG.Tweening;

public class GameStart : MonoBehaviour
{
	/// <summary>
	/// Unix time saved on pause; on resume it is subtracted from the current TimerManager.UnixTime
	/// to get how long the app was away.
	/// </summary>
	private long m_pause_time;
	/// <summary>
	/// Text of the language-specific loading config; it is read only when still null, so reloads
	/// reuse it.
	/// </summary>
	private string m_font_texture_str = null;
	/// <summary>
	/// Fonts whose glyph textures are pre-filled with every character of m_font_texture_str.
	/// </summary>
	public Font[] m_base_font;

	// Use this for initialization
	void Start()
	{
		Application.logMessageReceived += HandleLog;
		StatModel.SetValidLoad(true);
		StatModel.SetLoadBeginTime(Time.realtimeSinceStartup);
		// Stopping before starting keeps only one StartNow running when Start is re-entered from
		// Reload.
		StopCoroutine("StartNow");
		StartCoroutine("StartNow");
	}

	/// <summary>
	/// Only exceptions are reported. Message and stack are joined with "~~" and newlines become
	/// "~~" so the report is one line. It is cut to 2000 characters before the UDP send, so a
	/// 2500-character report keeps its first 2000.
	/// </summary>
	void HandleLog(string logString, string stackTrace, LogType type)
	{
		if (type == LogType.Exception)
		{
			LogManager.CBLog(logString, true, true);
			string upload_string = logString + "~~" + stackTrace;
			upload_string = upload_string.Replace("\n", "~~");
			int strLen = upload_string.Length <= 2000 ? upload_string.Length : 2000;
			upload_string = upload_string.Substring(0, strLen);
			UDPSender.sendMessageOnlyDeviceid(upload_string);
		}
	}

	IEnumerator StartNow()
	{
		// Clear(true) destroys any tweens still alive, such as those left from before a reload.
		DOTween.Init(false, true, null);
		DOTween.Clear(true);

		yield return new WaitForEndOfFrame();

		// The Const values read below, such as the release flag, version, app id and log switches,
		// are read only after this call.
		Const.SetContent();

		// BuglyAgent runs in debug mode outside release builds and automatically reports only
		// exception-level logs.
		BuglyAgent.ConfigDebugMode(!Const.IS_RELEASE);
		BuglyAgent.ConfigDefault("Bugly", Const.CLIENT_AD_VERSION.ToString(), Util.GetDeviceId(), 0L);
		BuglyAgent.ConfigAutoReportLogLevel(LogSeverity.LogException);
		BuglyAgent.InitWithAppId(Const.BUGLY_APP_ID);
		BuglyAgent.EnableExceptionHandler();
		FlurryStat.InitFacebook();
		GoogleConversionTracking.ReportRegist();

		LogManager.CBLog("[Stats]StartLoad", true, true);

		SetFontTexture();

		Debuger.LogWarning("[Game Start].");
		Debuger.s_log_console = true;
		Debuger.s_log_close = Const.LOG_CLOSE;
		Debuger.s_logerror_close = Const.LOG_CLOSE;
		Debuger.s_logwarning_close = Const.LOG_CLOSE;
		// SetHost runs before the editor overrides below, so on the Windows editor it chooses URLs
		// using WITH_ENCRYPT as set by Const.SetContent, not the false forced afterwards.
		SetHost();
		DataManager.WRITE_PROTOCOL = Const.WRITE_PROTOCOL;

		if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
		{
			Const.WITH_GAME_CENTER = false;
		}

		if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			Const.WITH_ENCRYPT = false;
		}

		GamePlugin.PluginRegister();
		Manager.ManagerInit();
		UDPSender.Init();

		// The reload message re-runs the boot through Reload; the end of the login window's close
		// animation removes that window.
		MsgManager.AddListener(MsgHelper.Action("system", "reload"), Reload);
		MsgManager.AddListener("Login_uiwindow:action_close:end", DestroyLogin);

		SocketNet.Init("chat.game.example", 27500);

		// Polling starts only after the managers and the socket are initialized.
		StopCoroutine("CheckIsUserChange");
		StartCoroutine("CheckIsUserChange");
	}

	/// <summary>
	/// Chooses endpoints by release flag and then encryption flag. In non-release builds with
	/// encryption, URL_TYPE 0 or 1 picks a URL set, and any other value leaves those URLs as they
	/// were. When Meau.USE_MEAU_PARAM is set, the six service URLs come from Meau, but the help and
	/// blog URLs are not overridden.
	/// </summary>
	void SetHost()
	{
		if (Const.IS_RELEASE)
		{
			if (Const.WITH_ENCRYPT)
			{
				Const.s_server_url = "http://api.game.example/module=bob_hu/";
				Const.m_rank_url = "http://api.game.example/module=bob_rank/";
				Const.s_static_url = "http://pro.game.example/pro_sys/index_android_en.php?";
				Const.s_iap_url = "http://api.game.example/module=bob_purchase_check/";
				Const.s_chat_url = "http://api.game.example/module=bob_chat_svr/";
				Const.s_account_url = "http://account.game.example/account/index_en.php?";
			}
			else
			{
				// A release build without encryption replaces only the static URL; the other
				// service URLs keep their prior values.
				Const.s_static_url = "http://pro.game.example/pro_sys/index_android_de.php?";
			}

			Const.s_help_url = "https://help.game.example/blazeofbattle?";
			Const.s_socket_url = "203.0.113.10:27000";
			Const.s_blog_url = "https://blog.game.example?";
		}
		else
		{

			DataManager.WRITE_PROTOCOL = true;

			if (Const.WITH_ENCRYPT)
			{
				if (ConfigUtil.GetIntField(ConfigType.URL_TYPE) == 0)
				{
					Const.s_server_url = "http://dev.game.example:9090/module=bob_dev_group_hu/";
					Const.m_rank_url = "http://dev.game.example:9090/module=bob_dev_group_rank/";
					Const.s_static_url = "http://dev-pro.game.example:9090/op.game.example/bob_dev_group_op_sys/pro_sys/index_android_en.php?";
					Const.s_iap_url = "http://dev.game.example:9090/module=bob_dev_group_purchase_check/";
					Const.s_chat_url = "http://dev.game.example:9090/module=bob_dev_group_chat_svr/";
					Const.s_account_url = "http://dev-account.game.example:9090/op.game.example/bob_dev_group_account_sys/account/index_en.php?";
				}
				else if (ConfigUtil.GetIntField(ConfigType.URL_TYPE) == 1)
				{
					Const.s_server_url = "http://203.0.113.20:12500/bitnami@ip-172-31-3-93:/data1/wa_data_hu?";
					Const.m_rank_url = "http://test.game.example:14500?";
					Const.s_static_url = "http://test.game.example:9090/op.game.example/gt_test_op_sys/pro_sys/index_android_en.php?";
					Const.s_iap_url = "http://test.game.example:1818/gt_iap_check?";
					Const.s_chat_url = "http://test.game.example:9090/op.game.example/account_sys/account/index_en.php?";
				}
			}
			else
			{
				Const.s_server_url = "http://dev.game.example:9090/module=bob_dev_group_hu_op/";
				Const.m_rank_url = "http://dev.game.example:9090/module=bob_dev_group_rank/";
				Const.s_static_url = "http://dev-pro.game.example:9090/op.game.example/bob_dev_group_op_sys/pro_sys/index_android_de.php?";
				Const.s_iap_url = "http://dev.game.example:9090/module=bob_dev_group_purchase_check/";
				Const.s_chat_url = "http://dev.game.example:9090/module=bob_dev_group_chat_svr/";
				Const.s_account_url = "http://dev-account.game.example:9090/op.game.example/bob_dev_group_account_sys/account/index_de.php?";

			}
			Const.s_help_url = "https://test-account.game.example:9100/blazeofbattle/?";
			Const.s_blog_url = "https://dev-group-account.game.example:9101/?";

			if (Meau.USE_MEAU_PARAM)
			{
				Const.s_server_url = Meau.s_server_url;
				Const.m_rank_url = Meau.m_rank_url;
				Const.s_static_url = Meau.s_static_url;
				Const.s_iap_url = Meau.s_iap_url;
				Const.s_chat_url = Meau.s_chat_url;
				Const.s_account_url = Meau.s_account_url;
			}
		}
	}

	/// <summary>
	/// A pause records the time and broadcasts game_background. A resume broadcasts game_return,
	/// cancels pending cloud messages and measures the time away.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			m_pause_time = TimerManager.UnixTime();
			if (DataManager.LoginOver)
			{
				LogManager.CBLog("game_background:" + Time.realtimeSinceStartup.ToString(), true, false);
			}
			BuglyAgent.PrintLog(LogSeverity.LogError, "game_background:{0}, {1}", new object[] { TimerManager.GameTime(), Time.realtimeSinceStartup });
			MsgManager.Broadcast("system:game_background", new Hashtable());
		}
		else
		{
			MsgManager.Broadcast("system:game_return", new Hashtable());
			Prime31.GoogleCloudMessaging.cancelAll();
			// Example: paused at 1000 and resumed at 1400 gives 400, which is compared first
			// against RELOAD_INTERVAL.
			long pause_interval_time = TimerManager.UnixTime() - m_pause_time;
			string pasuseDebugInfo = "OnApplicationPause Time:" + pause_interval_time + ", " + TimerManager.UnixTime() + ", " + m_pause_time;
			Debug.LogError(pasuseDebugInfo);

			UDPSender.sendMessageOnlyDeviceid(pasuseDebugInfo);

			BuglyAgent.PrintLog(LogSeverity.LogError, pasuseDebugInfo);
			// Time-based recovery happens only after login and outside the guide; otherwise the
			// resume only logs.
			if (DataManager.LoginOver && !GuideModel.IsGuideing())
			{
				// A long absence switches to the current server id and reloads everything, and
				// none of the lighter steps below run. Shorter absences check the IAP, chat and
				// network thresholds independently.
				if (pause_interval_time > Const.RELOAD_INTERVAL)
				{
					UserData.SwitchServer(MaintainModel.m_cur_sid);
					UserData.SwitchKindom(MaintainModel.m_cur_sid);

					MsgManager.Broadcast(MsgHelper.Action("system", "reload"));
				}
				else
				{
					if (pause_interval_time > IapModel.GetBackgroundPopInterval())
					{
						StopCoroutine("CheckPopIapWindow");
						StartCoroutine("CheckPopIapWindow");
					}

					if (pause_interval_time > Const.BACKGROUND_INTERVAL)
					{
						Hashtable ht = new Hashtable();
						ht.Add("chat_type", 0);
						MsgManager.Broadcast("Main:action_set_chat_channel", ht);
					}

					// A long enough gap reconnects the socket; a shorter one asks for a full data
					// refresh over the existing connection.
					if (pause_interval_time > Const.BACKGROUND_NET_RECONNECT_INTERVAL)
					{
						StartCoroutine(SocketNet.Connect(string.Empty));
					}
					else
					{
						Hashtable ht = new Hashtable();
						ht.Add("is_all", true);
						MsgManager.Broadcast(MsgHelper.Action("socket", "action_data_need_refresh"), ht);
					}


					// The map cache is cleared and refetched on every short resume, whatever the
					// thresholds.
					MapModel.ClearCache();
					Hashtable tem = new Hashtable();
					tem.Add("is_foreground", true);
					MsgManager.Broadcast("system:action_logic_get_map", tem);
				}
			}
			if (DataManager.LoginOver)
			{
				LogManager.CBLog("game_return:" + Time.realtimeSinceStartup.ToString(), true, false);
				UDPSender.sendMessage("game_return:" + Time.realtimeSinceStartup);
			}

			FlurryStat.InitFacebook();
		}
	}

	/// <summary>
	/// Polls every 0.02 seconds for up to 5 seconds of real time. At the first moment
	/// MdUtil.CanPopIapWindow is true, it reopens the IapPromote window (close then open) unless
	/// the Iap or promote window is already shown, and then stops either way.
	/// </summary>
	IEnumerator CheckPopIapWindow()
	{
		float start_time = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - start_time < 5.0f)
		{
			if (MdUtil.CanPopIapWindow())
			{
				if (!WindowManager.GetAtive("Iap") && !WindowManager.GetIapPromoteActive())
				{
					MsgManager.Broadcast(MsgHelper.Action("IapPromote", "action_close"));
					MsgManager.Broadcast(MsgHelper.Action("IapPromote", "action_open"));
				}
				yield break;
			}
			yield return new WaitForSeconds(0.02f);
		}
	}

	void OnApplicationQuit()
	{
		DataManager.IsPlaying = false;
	}


	/// <summary>
	/// Checks once a second. A user change before login is ignored and polling continues. After
	/// login it switches to the current server id, reloads and ends the loop; the reload's StartNow
	/// starts a new poll.
	/// </summary>
	IEnumerator CheckIsUserChange()
	{
		Debug.LogError("[GameStart CheckIsUserChange]");
		while (true)
		{
			if (CGameCenter.IsUserChanged())
			{
				Debug.LogError("[GameStart] :yes");
				if (DataManager.LoginOver)
				{
					Debug.LogError("[GameStart] LoginOver :yes");
					UserData.SwitchServer(MaintainModel.m_cur_sid);
					UserData.SwitchKindom(MaintainModel.m_cur_sid);
					MsgManager.Broadcast(MsgHelper.Action("system", "reload"));
					break;
				}
			}
			yield return new WaitForSeconds(1.0f);
		}
	}

	void DestroyLogin(Hashtable ht)
	{
		WindowManager.RemoveWindow("Login_uiwindow");
	}

	/// <summary>
	/// Resets the load statistics as Start does, and uninitializes the managers before Start
	/// rebuilds them.
	/// </summary>
	void Reload()
	{
		Debuger.LogWarning("Reload");
		StatModel.SetValidLoad(true);
		StatModel.SetLoadBeginTime(Time.realtimeSinceStartup);
		Manager.ManagerUnInit();
		Start();
	}

	/// <summary>
	/// Builds the resource name "loading_" plus a language string. The current language is used
	/// when a config file exists; otherwise Application.systemLanguage is mapped to a language id
	/// first. The loaded text is requested in every base font so its glyphs are in the font
	/// textures; texture sizes are logged before and after each request.
	/// </summary>
	void SetFontTexture()
	{
		if (m_font_texture_str == null)
		{
			string load_res = "loading_";
			if (ConfigUtil.HasConfigFile())
			{
				load_res = load_res + LoginModel.GetCurLanguageString();
			}
			else
			{
				int lang_id = LoginModel.GetLangId(Application.systemLanguage);
				load_res = load_res + LoginModel.GetCurLanguageString(lang_id);
			}

			TextAsset ta = Resources.Load("Config/" + load_res) as TextAsset;
			m_font_texture_str = ta.text;
			// Only the copied string is kept, so the asset is unloaded right away.
			Resources.UnloadAsset(ta);
		}

		for (int i = 0; i < m_base_font.Length; i++)
		{
			Texture texture = m_base_font[i].material.mainTexture;
			Debug.Log(string.Format("texture:{0}   {1}", texture.width, texture.height));
			m_base_font[i].RequestCharactersInTexture(m_font_texture_str);
			texture = m_base_font[i].material.mainTexture;
			Debug.Log(string.Format("texture:{0}   {1}", texture.width, texture.height));
		}
	}
}
