/*
 * Runs a login options panel: it tweens the panel in and out and fills a UID input and a status
 * label from stored config. view_init must run first, because it caches the tween that open and
 * close use. On open, the label shows one of three modes, checked in this order: a replaced
 * account, the normal flow when quick login is off, or the stored quick-login UID. The button
 * handlers only rewrite the label or the input from config, so the config must already be changed
 * when they run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AMeauView : WindowBaseView
{
	public static float TEST_VERSION = 0.9f;
	public static bool TEST_USER = true;

	private UIPlayTween m_play_tween;
    public static bool DEVELOPER_USER;

	/// <summary>
	/// Points the cached tween at the panel root, so Play(true) and Play(false) animate the whole
	/// window.
	/// </summary>
	public override void view_init(Hashtable map)
	{
		m_ui_container.Prepare();
		m_play_tween = m_trans.GetComponent<UIPlayTween>();
		m_play_tween.tweenTarget = m_trans.gameObject;
	}

	public override IEnumerator view_open (Hashtable hash_param)
	{
        int input_uid = ConfigUtil.GetIntField(ConfigType.QUICK_LOGIN_KEY);
        // A stored key of 0 shows in the input as "0".
        m_ui_container["login_uid_input"].input.value = input_uid.ToString();

        bool IsLogin = DataManager.LoginOver;
		m_ui_container[m_trans].active = true;
		m_play_tween.Play(true);
        // The return button appears only once login has finished.
        if (!DataManager.LoginOver)
        {
            m_ui_container["return_btn"].active = false;
        }
        else
        {
            m_ui_container["return_btn"].active = true;
        }
        if (ConfigUtil.GetField(ConfigType.IS_ACCOUNT_REPLACE).b)
        {
            m_ui_container["load_status_info_lb"].text = "当前使用新账号";
        }
        else if (!ConfigUtil.GetField(ConfigType.USE_QUICK_LOGIN).b)
        {
            m_ui_container["load_status_info_lb"].text = "当前走正常账号流程";
        }
        else {
            m_ui_container["load_status_info_lb"].text = "当前使用UID ：" + input_uid.ToString();
        }
		yield break;
	}

	public override IEnumerator view_close (Hashtable hash_param) {
		// With no cached tween, the panel is hidden at once instead of animated out.
		if (m_play_tween != null) {
			m_play_tween.Play(false);
		} else {
			m_ui_container[m_trans].active = false;
		}
		yield break;
    }

    public IEnumerator view_clear_uid_btn(Hashtable hash_param)
    {
        m_ui_container["login_uid_input"].input.value = ConfigUtil.GetIntField(ConfigType.QUICK_LOGIN_KEY).ToString();
        m_ui_container["load_status_info_lb"].text = "当前走正常账号流程";
        yield break;
    }

    public IEnumerator view_set_uid_btn(Hashtable hash_param)
    {
        m_ui_container["load_status_info_lb"].text = "当前使用UID ：" + ConfigUtil.GetIntField(ConfigType.QUICK_LOGIN_KEY).ToString();
        yield break;
    }

    public IEnumerator view_new_account_btn(Hashtable hash_param)
    {
        m_ui_container["load_status_info_lb"].text = "当前使用新账号";
        yield break;
    }

    private void view_get_token_btn (Hashtable map)
	{
	}

	private IEnumerator GetAndSendNotiToken ()
	{
		yield break;
	}
}
