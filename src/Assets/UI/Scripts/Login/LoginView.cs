/*
 * Shows the login loading screen: it prepares the progress bar and text, and it loads the
 * background and logo textures when preview_open runs. Every 0.1 s it moves the bar forward from
 * the progress keys held in the shared map. preview_open stores that map and restarts the timer;
 * view_open and view_close stop the timer, and view_close also unloads the textures and records
 * the load end time.
 */
using UnityEngine;
using System.Collections;

public class LoginView : WindowBaseView {

    private UIPlayTween play_tween;
    private Hashtable m_invoke_param;
    private float m_start_time;

    public override void view_init(Hashtable map) {

        m_ui_container.Prepare(new string[] {
            "loading_progress", "lbl_lb", "login_bg_sp", "login_logo_sp"
        });

        m_ui_container["loading_progress"].sliderValue = 0f;
        // With no random description, the text is "Loading " plus dots counted from startup time
        // modulo 4; at 7.5 s, 7.5 % 4 = 3.5, so i takes 1, 2 and 3, giving three dots.
        string s = LoginModel.GetRandomLoginLoadingDesc();
        if (s == null) {
            s = "Loading ";
            for (int i = 1; i < Time.realtimeSinceStartup % 4; i++) {
                s += ".";
            }
        }
        m_ui_container["lb_root"]["loading_lb"].text = s;

        window_depth = Const.LAYER_BASIC + 92;
    }

    public void preview_open(Hashtable map) {
        // Holds the caller's map by reference, so later writes to it reach SetProgress without
        // another call.
        m_invoke_param = map;
        UITexture bg_tex = m_ui_container["login_bg_sp"].transform.GetComponent<UITexture>();
        Object tex_bg = Resources.Load("texture/200-0", typeof(Texture));
        bg_tex.mainTexture = (Texture)tex_bg;

        UITexture logo_tex = m_ui_container["login_logo_sp"].transform.GetComponent<UITexture>();
        Object tex_logo = Resources.Load("texture/201-0", typeof(Texture));
        logo_tex.mainTexture = (Texture)tex_logo;

        Util.SetActive(m_trans, true);

        CancelInvoke("SetProgress");
        // The start time resets on each call, so rate-based progress restarts from the map's
        // progress value.
        m_start_time = Time.realtimeSinceStartup;
        InvokeRepeating("SetProgress", 0.01f, 0.1f);

        SetUpdateAssetInfo();
    }

    public override IEnumerator view_open(Hashtable map) {
        CancelInvoke("SetProgress");
        yield return false;
    }

    public override IEnumerator view_close(Hashtable map) {
        Util.SetActive(m_trans, false);

        UITexture bg_tex = m_ui_container["login_bg_sp"].transform.GetComponent<UITexture>();
        Resources.UnloadAsset(bg_tex.mainTexture);

        UITexture logo_tex = m_ui_container["login_logo_sp"].transform.GetComponent<UITexture>();
        Resources.UnloadAsset(logo_tex.mainTexture);

        CancelInvoke("SetProgress");

        StatModel.SetLoadEndTime(Time.realtimeSinceStartup);

        yield return false;
    }

    /// <summary>
    /// Resuming from pause before login is over marks this load as invalid for load-time stats.
    /// </summary>
    private void OnApplicationPause(bool pause) {
        if (!pause && !DataManager.LoginOver) {
            StatModel.SetValidLoad(false);
        }
    }

    /// <summary>
    /// The value is progress plus either the network progress of seq_num divided by step, or rate ×
    /// seconds since preview_open, capped at max_progress; the slider only moves forward. For
    /// example, progress 0.2, rate 0.001, 10 s and cap 0.5 give 0.21. Once progress exists,
    /// max_progress, step and net must exist too, or the unboxing casts throw.
    /// </summary>
    private void SetProgress() {
        if (!m_invoke_param.ContainsKey("progress")) {
            return;
        }
        
        float cur_progress = (float)m_invoke_param["progress"];
        float max_progress = (float)m_invoke_param["max_progress"];
        int step = (int)m_invoke_param["step"];
        bool net = (bool)m_invoke_param["net"];

        if (net) {
            int seq_num = (int)m_invoke_param["seq_num"];
            cur_progress += NetProtocol.GetProgress(seq_num) * 1.0f / step;
        } else {
            float rate = (float)m_invoke_param["rate"];
            cur_progress += rate * (Time.realtimeSinceStartup - m_start_time);
        }

        cur_progress = Mathf.Min(cur_progress, max_progress);

        float now_progress = m_ui_container["loading_progress"].sliderValue;
        if (now_progress < cur_progress) {
            m_ui_container["loading_progress"].sliderValue = cur_progress;
        } else {
            cur_progress = now_progress;
        }
    }

    private void SetUpdateAssetInfo() {
        // The panel is shown when either size key exists, but both are then read. The percentage
        // is loaded × 100 / total formatted with "n"; 31457280 of 62914560 gives 50.00.
        // Non-release builds append extra_info.
        if (m_invoke_param.ContainsKey("loaded_size") || m_invoke_param.ContainsKey("total_size")) {
            m_ui_container["update_info_root"].active = true;
            int loadedSize = (int)m_invoke_param["loaded_size"];
            int totalSize = (int)m_invoke_param["total_size"];

            string network_loading_lb = LoginModel.GetLoginAccountLabel(62079);
            m_ui_container["lbl_lb"].text = network_loading_lb + (loadedSize * 100.0f / totalSize).ToString("n") + "%";
            if (!Const.IS_RELEASE && m_invoke_param.ContainsKey("extra_info"))
            {
                m_ui_container["lbl_lb"].text = network_loading_lb + (loadedSize * 100.0f / totalSize).ToString("n") + "%" + (string)m_invoke_param["extra_info"];
            }
        }
        else {
            m_ui_container["update_info_root"].active = false;
        }
    }

    private string AdaptBytesSize(int total_size, int cur_size) {
        float total = 0f;
        float cur = 0f;

        if (total_size > 805306368) {
            total = 1f * total_size / 1073741824f;
            cur = 1f * cur_size / 1073741824f;
            return FormatFloat(cur) + "GB/" + FormatFloat(total) + "GB";
        } else if (total_size > 786432) {
            total = 1f * total_size / 1048576f;
            cur = 1f * cur_size / 1048576f;
            return FormatFloat(cur) + "MB/" + FormatFloat(total) + "MB";
        } else if (total_size > 768) {
            total = 1f * total_size / 1024f;
            cur = 1f * cur_size / 1024f;
            return FormatFloat(cur) + "KB/" + FormatFloat(total) + "KB";
        } else {
            return cur_size + "B/" + total_size + "B";
        }
    }

    private string FormatFloat(float f) {
        if (f >= 10) {
            return f.ToString("0");
        }
        return f.ToString("0.0");
    }
}
