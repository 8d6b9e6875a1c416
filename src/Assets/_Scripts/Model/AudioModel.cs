/*
 * Routes UI button clicks and music settings to MusicManager. Init subscribes two message handlers
 * that apply the background and sound switches. InitMusicData registers the background clip names
 * and applies the saved switches. On each click, HandleClickAudio asks GetAudioClipName for a clip
 * chosen by window name and button name, falls back to the clip the caller passed, and then
 * applies guide-mode overrides before playing. Clips are passed to MusicManager as enum names
 * turned into strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Carries a click-sound choice. Enum_Music.none means nothing to play, and the volume defaults to
/// full.
/// </summary>
public class AudioData {

    public Enum_Music m_music;
    public bool m_restart;
    public float m_volume;


    public AudioData() {
        m_music = Enum_Music.none;
        m_restart = false;
        m_volume = 1f;
    }
}

public class AudioModel {

    /// <summary>
    /// Must run before the switch messages are sent, or the background and sound toggles will not
    /// reach MusicManager.
    /// </summary>
    public static void Init() {
        MsgManager.AddListener(MsgHelper.Action("music", "action_background_switch_update"), action_background_switch_update);
        MsgManager.AddListener(MsgHelper.Action("music", "action_sound_switch_update"), action_sound_switch_update);
    }

    /// <summary>
    /// 初始化背景音乐
    /// </summary>
    public static void InitMusicData() {
       
        // The clips are identified by their enum names, so renaming one of these enum members
        // changes the string that MusicManager receives.
        var bgm_list = new List<string>();
        bgm_list.Add(Enum_Music.main_scene1.ToString());
        bgm_list.Add(Enum_Music.main_scene2.ToString());
        bgm_list.Add(Enum_Music.o_comming_attack.ToString());
        bgm_list.Add(Enum_Music.start_music.ToString());
        bgm_list.Add(Enum_Music.world_scene.ToString());
        bgm_list.Add(Enum_Music.dragon_scene.ToString());

        MusicManager.InitBackgoundMusic(bgm_list);

        bool music = ConfigUtil.GetBoolField(ConfigType.MUSIC);
        bool sound = ConfigUtil.GetBoolField(ConfigType.SOUND);

        MusicManager.InitMusicSwitch(music, sound);
    }

    /// <summary>
    /// The message must carry a boxed bool under "turn_on". A missing key or a value of another
    /// type makes the unboxing cast throw.
    /// </summary>
    public static void action_background_switch_update(Hashtable param) {
        bool music_switch = (bool )param["turn_on"];
        MusicManager.SetBackgoundSwitch(music_switch);
    }

    public static void action_sound_switch_update(Hashtable param) {
        bool sound_switch = (bool )param["turn_on"];
        MusicManager.SetSoundSwitch(sound_switch);
    }

    /// <summary>
    /// Only "a_normal_click" is renamed, to the Click_Common enum name. Any other name, including
    /// an empty one, comes back unchanged.
    /// </summary>
    public static string MapAudioClip(string old_clip_name) {
        string new_clip_name = old_clip_name;
        switch (old_clip_name) {
            case "a_normal_click": {
                    new_clip_name = Enum_Music.Click_Common.ToString ();
                }
                break;
            default: {

                }
                break;
        }

        return new_clip_name;
    }

    public static void HandleClickAudio(UnityEngine.Transform btn_trans, Enum_Music music) {


        // The caller's clip is the fallback. It is replaced whenever the window or button lookup
        // finds a clip other than none.
        AudioData n_audio = new AudioData();
        n_audio.m_music = music;
        n_audio.m_restart = true;

        AudioData audio = GetAudioClipName(btn_trans);
        // The restart flag is forced on for the looked-up clip too, so every click sound that is
        // played restarts.
        audio.m_restart = true;
        if (audio.m_music != Enum_Music.none) {
            n_audio = audio;
        }
     
        // While a guide runs or the QuestGuide window is active, plain clicks are normalised to
        // Click_Common. The one exception is the two named buttons, which are muted instead.
        if (GuideModel.IsGuideing () || (WindowManager.GetAtive ("QuestGuide"))) {
            if (n_audio.m_music == Enum_Music.a_normal_click || n_audio.m_music == Enum_Music.Click_Common) {
                if (btn_trans.name.Contains("first_queue_btn") || btn_trans.name.Contains("upgrade_btn")) { //防止与建筑的操作音效重复
                    n_audio.m_music = Enum_Music.none;
                } else {
                    n_audio.m_music = Enum_Music.Click_Common;
                    n_audio.m_restart = true;
                }
            }
            if (n_audio.m_music == Enum_Music.Click_Guide_NewPlayer) {
                n_audio.m_restart = true;
            }
        }

        if (n_audio.m_music != Enum_Music.none) {
            MusicManager.Play(n_audio.m_music.ToString(), n_audio.m_restart, n_audio.m_volume);
        }
    }


    /// <summary>
    /// The window-specific choice is made first, and the button-name switch then overrides it. So
    /// "gem_btn" plays Click_Gems in any window, while "vip_btn" plays Click_VIP only in Main.
    /// </summary>
    public static AudioData GetAudioClipName(UnityEngine.Transform btn_trans) {
        string window_name = WindowManager.GetWindowName(btn_trans);
        string secne_name = SceneManager.GetSecneName(btn_trans);

        AudioData audio = new AudioData();

        switch (window_name) {
            case "Main": {
                    audio = HandleMainUiwindowClickName(btn_trans);
                }
                break;
            case "BuildingDetail": {
                    audio = HandleBuildingDetailUiwindowClickName(btn_trans);
                }
                break;
            default: {

                }
                break;
        }


        switch (btn_trans.name) {
            case "gem_btn": {
                    audio.m_music = Enum_Music.Click_Gems;
                }
                break;
            default: {

                }
                break;
        }

        return audio;
    }
    /// <summary>
    /// Groups Main window buttons into menu, map, VIP and gems sounds. Only the map group asks for
    /// a restart. Unlisted names return none.
    /// </summary>
    public static AudioData HandleMainUiwindowClickName(UnityEngine.Transform btn_trans) {
        AudioData audio = new AudioData();
        switch (btn_trans.name) {
            case "main_items_btn":
            case "main_quests_btn":
            case "main_alliance_btn":
            case "main_mail_btn":
            case "main_more_btn": {
                    audio.m_music = Enum_Music.Click_Menu;
                }
                break;
            case "main_scene_btn":
            case "world_map_btn":
            case "server_map_btn":
            case "kindom_server_btn":
            case "server_btn": {
                    audio.m_music = Enum_Music.Click_Map;
                    audio.m_restart = true;
                }
                break;
            case "vip_btn": {
                    audio.m_music = Enum_Music.Click_VIP;
                }
                break;
            case "gems_info_root":
            case "iap_promote_box": {
                    audio.m_music = Enum_Music.Click_Gems;
                }
                break;
            // "free_type" makes a sound only during a guide. Outside one it returns none, so the
            // caller's fallback clip is used.
            case "free_type": {
                    if (GuideModel.IsGuideing()) {
                        audio.m_music = Enum_Music.Free;
                    }
                }
                break;
            default: {

                }
                break;
        }

        return audio;
    }

    /// <summary>
    /// Returns none whenever no guide is running, so outside a guide the building window's buttons
    /// always use the caller's clip.
    /// </summary>
    public static AudioData HandleBuildingDetailUiwindowClickName(UnityEngine.Transform btn_trans) {
        AudioData audio = new AudioData();

        if (!GuideModel.IsGuideing()) {
            return audio;
        }

        switch (btn_trans.name) {
            case "upgrade_btn": {
                    // The sound depends on the button's current label text matching the localized
                    // label. The same button shows other text in other states, and then it stays
                    // silent here.
                    if (GetBtnLabelText(btn_trans).Equals(DocmData.GetLabel(79))) { //formula:【伐木场图标】（label 79）
                        audio.m_music = Enum_Music.Cut_Tree;
                    }
                }
                break;
            case "instant_btn": {
                    if (GetBtnLabelText(btn_trans).Equals(DocmData.GetLabel(80))) { //formula:【伐木场图标】（label 80）
                        audio.m_music = Enum_Music.Cut_Tree;
                    }
                }
                break;
            default: {

                }
                break;
        }

        return audio;
    }

    /// <summary>
    /// Returns an empty string when the transform has no UILabel, so label comparisons simply fail
    /// instead of throwing.
    /// </summary>
    public static string GetBtnLabelText(UnityEngine.Transform btn_trans) {
        string label = string.Empty;
        UILabel label_text = Util.GetOneWidget<UILabel>(btn_trans);
        if (label_text != null) {
            label = label_text.text;
        }           

        return label;
    }
}
