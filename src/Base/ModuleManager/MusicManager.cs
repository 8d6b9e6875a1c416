/*
 * Plays named audio clips through AudioSource components added to the shared manager object, and
 * tracks every live source per clip name in m_playing_hash. Clips are loaded from the Music/
 * resource path and cached in an ObjectPool, which may not evict a clip while its name still has
 * playing sources. Init must run first: Play returns false until the table exists, and every
 * coroutine runs on the component that Init adds. Names registered through InitBackgoundMusic
 * count as background music under the music switch, and every other name counts as a sound under
 * the sound switch. Fades, BGM changes and prominent-music ducking all read and write volumes
 * through the same table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MusicManager : Manager
{
    static string music_source_path = "Music/";

    /// <summary>
    /// Created by Init with capacity 10; eviction goes through CheckCanRemove and then UnloadMusic.
    /// </summary>
    static ObjectPool<string, AudioClip> m_music_pool;  //AudioClip池

    /// <summary>
    /// A key exists from the first Play of a name until Stop removes it or DestroyAudio empties its
    /// list, so key presence is what IsPlaying, CheckCanRemove and GetCurPlayingBGM treat as
    /// "playing".
    /// </summary>
    static Dictionary<string, List<AudioSource>> m_playing_hash;

    // 加载后置场景的bgm
    static List<string> m_scene_music_array = new List<string>();
    /// <summary>
    /// Only consulted when a source starts and when a switch changes; the fade entry points also
    /// return early while the music switch is off.
    /// </summary>
    static bool m_music_switch = true;
    static bool m_sound_switch = true;

    /// <summary>
    /// Component instance that hosts every coroutine, because the static methods cannot start
    /// coroutines themselves.
    /// </summary>
    static MusicManager music_manager;

    // 上次操作了的prominent音乐数
    static int m_cur_prominent_music_num = 0;

    /// <summary>
    /// 初始化
    /// </summary>
    public static void Init()
    {
        m_music_pool = new ObjectPool<string, AudioClip>(10);
        m_music_pool.HandleRemove = UnloadMusic;
        m_music_pool.CanRemove = CheckCanRemove;
        m_playing_hash = new Dictionary<string, List<AudioSource>>();

        // Must run before Play, since every Play starts its cleanup coroutine on this instance.
        music_manager = Manager.GetManagerObj().AddComponent<MusicManager>();

        Manager.GetManagerObj().AddComponent<AudioListener>();
    }

    /// <summary>
    /// 销毁
    /// </summary>
    public static void UnInit()
    {
        // Only the table is emptied; sources keep playing, and IsPlaying reports false for all
        // names afterwards.
        m_playing_hash.Clear();
        m_cur_prominent_music_num = 0;  // the prominent sounds' coroutines go with the manager's object
    }

    /// <summary>
    /// 初始化加载场景的bgm
    /// </summary>
    public static void InitBackgoundMusic(List<string> music_list)
    {
        // Appends to earlier registrations; duplicates are kept and nothing here empties the list.
        for (int i = 0; i < music_list.Count; ++i)
        {
            m_scene_music_array.Add(music_list[i]);
        }
    }

    /// <summary>
    /// 初始化背景音乐和音效开关
    /// </summary>
    public static void InitMusicSwitch(bool backgound_switch=true, bool sound_switch=true)
    {
        m_music_switch = backgound_switch;
        m_sound_switch = sound_switch;
    }


    /// <summary>
    /// 播放
    /// </summary>
    public static bool Play(string music, bool restart=false, float volume=1.0f, bool is_loop=false)
    {
		if (m_playing_hash == null)
		{
			return false;
		}

        // The mapped name is the key for the pool, the table and the resource path; an empty
        // mapping aborts.
        music = AudioModel.MapAudioClip(music);
        if(string.IsNullOrEmpty(music))
        {
            return false;
        }

        // check if is same
        if (m_playing_hash.ContainsKey(music) && !restart)
        {
            return true;
        }

        AudioClip audio = null;

        // On a pool miss, LoadMusic loads the clip and also adds it to the pool.
        if (!m_music_pool.GetObject(music, ref audio))
            audio = LoadMusic(music);

        if (audio == null)
        {
            return false;
        }

        // Each call adds a separate AudioSource to the shared manager object.
        AudioSource audio_source = Manager.GetManagerObj().AddComponent<AudioSource>();
        audio_source.clip = audio;

        // A muted category still creates and tracks the source at volume 0, so a later switch
        // change can raise it.
        if (m_scene_music_array.Contains(music))
        {
            volume = m_music_switch ? volume : 0.0f;
        }
        else
        {
            volume = m_sound_switch ? volume : 0.0f;
        }

        audio_source.loop = is_loop;
        audio_source.volume = volume;
        audio_source.Play();

        if (m_playing_hash.ContainsKey(music))
        {
            m_playing_hash[music].Add(audio_source);
        }
        else
        {
            List<AudioSource> list = new List<AudioSource>();
            list.Add(audio_source);
            m_playing_hash.Add(music, list);
        }

        // Watches the source and removes it from the table once it stops.
        music_manager.StartCoroutine(DestroyAudio(audio_source));

        return true;
    }

    /// <summary>
    /// 设置背景音乐开关
    /// </summary>
    public static void SetBackgoundSwitch(bool turn_on)
    {
        m_music_switch = turn_on;
        foreach (string music in m_scene_music_array)
        {
            if (m_playing_hash.ContainsKey(music))
            {
                foreach (AudioSource source in m_playing_hash[music])
                {
                    // Unmuting sets every background source to 1.0, whatever volume Play was
                    // given.
                    source.volume = turn_on ? 1.0f : 0.0f;
                }
            }
        }
    }

    /// <summary>
    /// 设置所有音效开关
    /// </summary>
    public static void SetSoundSwitch(bool turn_on)
    {
        m_sound_switch = turn_on;

        foreach (KeyValuePair<string, List<AudioSource>> value in m_playing_hash)
        {
            if (!m_scene_music_array.Contains(value.Key))
            {
                foreach (AudioSource source in m_playing_hash[value.Key])
                {
                    // Same rule for every name not registered as background music.
                    source.volume = m_sound_switch ? 1.0f : 0.0f;
                }
            }
        }
    }

    /// <summary>
    /// 停止播放
    /// </summary>
    public static void Stop(string music)
    {
        if (string.IsNullOrEmpty(music))
        {
            return;
        }

        if (!m_playing_hash.ContainsKey(music))
        {
            return;
        }

        List<AudioSource> playing_source_list = m_playing_hash[music];
        // The key goes before the sources are destroyed, so their DestroyAudio coroutines find a
        // null source and skip cleanup.
        m_playing_hash.Remove(music);

        for (int i = 0; i < playing_source_list.Count; i++)
        {
            AudioSource source = playing_source_list[i];
            AudioSource.Destroy(source);
        }
    }

    /// <summary>
    /// 是否在播放
    /// </summary>
    public static bool IsPlaying(string music)
    {
        if (string.IsNullOrEmpty(music))
        {
            return false;
        }

        return m_playing_hash.ContainsKey(music);
    }

    /// <summary>
    /// 是否循环
    /// </summary>
    public static bool IsLoop(string music)
    {
        // True if any one source for the name loops.
        if (string.IsNullOrEmpty(music) || !m_playing_hash.ContainsKey(music))
        {
            return false;
        }
        List<AudioSource> playing_source_list = m_playing_hash[music];
        for (int i = 0; i < playing_source_list.Count; i++)
        {
            AudioSource source = playing_source_list[i];
            if (source.loop)
                return true;
        }
        return false;
    }

    /// <summary>
    /// 设置是否循环
    /// </summary>
    public static void SetLoop(string music, bool flag)
    {
        if (string.IsNullOrEmpty(music) || !m_playing_hash.ContainsKey(music))
        {
            return;
        }
        List<AudioSource> playing_source_list = m_playing_hash[music];
        for (int i = 0; i < playing_source_list.Count; i++)
        {
            AudioSource source = playing_source_list[i];
            source.loop = flag;
        }
        return;
    }

    static bool CheckCanRemove(string music, AudioClip audio)
    {
        // Vetoes eviction while the name is in the playing table, so a playing clip stays cached.
        if (m_playing_hash.ContainsKey(music))
        {
            return false;
        }
        return true;
    }

    public static void SetMusicVolume(string music, float volume)
    {
        if (string.IsNullOrEmpty(music) || !m_playing_hash.ContainsKey(music))
        {
            return;
        }

        List<AudioSource> playing_source_list = m_playing_hash[music];
        for (int i = 0; i < playing_source_list.Count; i++)
        {
            AudioSource source = playing_source_list[i];
            source.volume = volume;
        }
    }

    public static float GetMusicVolume(string music)
    {
        if (string.IsNullOrEmpty(music) || !m_playing_hash.ContainsKey(music))
        {
            return 0.0f;
        }

        // Reports only the first source's volume; 0 when the name isn't playing or its list is
        // empty.
        List<AudioSource> playing_source_list = m_playing_hash[music];
        for (int i = 0; i < playing_source_list.Count; i++)
        {
            AudioSource source = playing_source_list[i];
            return source.volume;
        }

        return 0.0f;
    }

    public static string GetCurPlayingBGM()
    {
        // Returns the first registered background name that is playing, in registration order, or
        // an empty string.
        for (int i = 0; i < m_scene_music_array.Count; ++i)
        {
            if (IsPlaying(m_scene_music_array[i]))
            {
                return m_scene_music_array[i];
            }
        }

        return string.Empty;
    }
    
    /// <summary>
    /// 动态转换bgm
    /// </summary>
    public static void DelayChangeBGM(string music, float reduce_duration=2.0f, float add_duration=1.0f)
    {
        Hashtable hash_param = new Hashtable();
        hash_param.Add("music", music);
        hash_param.Add("reduce_duration", reduce_duration);
        hash_param.Add("add_duration", add_duration);

        // The string overload of StartCoroutine takes one argument, so the parameters travel in a
        // Hashtable.
        music_manager.StartCoroutine("RealDelayChangeBGM", hash_param);
    }

    public IEnumerator RealDelayChangeBGM(Hashtable hash_param)
    {
        string old_bgm = string.Empty;
        float reduce_duration = (float)hash_param["reduce_duration"];
        float add_duration = (float)hash_param["add_duration"];
        string music = (string)hash_param["music"];
        if (string.IsNullOrEmpty(music))
        {
            yield break;
        }

        for (int i = 0; i < m_scene_music_array.Count; ++i)
        {
            if (IsPlaying(m_scene_music_array[i]))
            {
                old_bgm = m_scene_music_array[i];
                break;
            }
        }

        // With nothing playing, the new BGM starts looping at 0.05 and fades in; otherwise the old
        // one fades to 0 over reduce_duration first and the new one starts after that wait.
        if (string.IsNullOrEmpty(old_bgm))
        {
            Play(music, false, 0.05f, true);
            DynamicAddMusicVolume(music, 0.05f, add_duration, 0);
        }
        else
        {
            DynamicReduceMusicVolume(old_bgm, 0.0f, reduce_duration, 0);
            yield return new WaitForSeconds(reduce_duration);
            Play(music, false, 0.05f, true);
            DynamicAddMusicVolume(music, 0.05f, add_duration, 0);
        }
    }

    /// <summary>
    /// 动态降低音量
    /// </summary>
    public static void DynamicReduceMusicVolume(string music, float target, float duration, int type, string callback="")
    {
        // Both fade entry points check only the music switch, even when the name is a sound.
        if (false == m_music_switch)
        {
            return;
        }

        Hashtable hash_param = new Hashtable();
        hash_param.Add("target", target);
        hash_param.Add("music", music);
        hash_param.Add("duration", duration);
        hash_param.Add("type", type);
        hash_param.Add("callback", callback);
        music_manager.StartCoroutine("RealDynamicReduceMusicVolume", hash_param);
    }

    /// <summary>
    /// 动态增加音量
    /// </summary>
    public static void DynamicAddMusicVolume(string music, float start, float duration, int type = 0)
    {
        if (false == m_music_switch)
        {
            return;
        }

        Hashtable hash_param = new Hashtable();
        hash_param.Add("start", start);
        hash_param.Add("music", music);
        hash_param.Add("duration", duration);
        hash_param.Add("type", type);
        music_manager.StartCoroutine("RealDynamicAddMusicVolume", hash_param);
    }

    public IEnumerator RealDynamicAddMusicVolume(Hashtable hash_param)
    {
        string music = (string)hash_param["music"];
        float start = (float)hash_param["start"];
        float duration = (float)hash_param["duration"];
        int type = (int)hash_param["type"];

        // The name need only be cached in the pool; if it isn't playing, every SetMusicVolume call
        // is ignored.
        if (string.IsNullOrEmpty(music) || !m_music_pool.ContainsKey(music))
        {
            yield break;
        }

        SetMusicVolume(music, start);
        yield return new WaitForSeconds(0.1f);

        float change = 1.0f - start;
        // For any other type, only the initial volume is applied.
        if (type == 0)
        {
            // Example: start 0.05, duration 1 gives change 0.95 over 50 ticks, so rate is 0.019
            // per 0.02 s wait. The loop stops once start passes 1.0, so the last volume set can
            // sit just above 1.
            float rate = change / (duration / 0.02f);
            while (start <= 1.0f)
            {
                start += rate;
                SetMusicVolume(music, start);
                yield return new WaitForSeconds(0.02f);
            }
        }
    }

    public IEnumerator RealDynamicReduceMusicVolume(Hashtable hash_param)
    {
        string music = (string)hash_param["music"];
        float target = (float)hash_param["target"];
        float duration = (float)hash_param["duration"];
        int type = (int)hash_param["type"];

        if (string.IsNullOrEmpty(music) || !m_music_pool.ContainsKey(music))
        {
            yield break;
        }
        yield return new WaitForSeconds(0.1f);

        // Read after the 0.1 s wait. Example: volume 1.0, target 0, duration 2 gives a rate of
        // 0.01 over about 100 ticks. A volume already at or below target skips the loop.
        float cur_volume = GetMusicVolume(music);
        float change = cur_volume - target;
        if (type == 0)
        {
            float rate = change / (duration / 0.02f);
            while (cur_volume > target)
            {
                cur_volume -= rate;
                SetMusicVolume(music, cur_volume);
                yield return new WaitForSeconds(0.02f);
            }
        }
    }

    /// <summary>
    /// prominent音乐，低音量的时候什么都不做
    /// </summary>
    public static void StartPlayProminentMusic(string music, float reduce_duration = 0.5f, float add_duration=0.5f)
    {
        // Returns without touching the counter, so a skipped request never blocks another one's
        // restore.
        if (false == m_music_switch)
        {
            return;
        }
        // Counts outstanding prominent requests; each coroutine decrements it once after its track
        // ends.
        m_cur_prominent_music_num++;

        string old_bgm = GetCurPlayingBGM();
        Hashtable hash_param = new Hashtable();
        hash_param.Add("bgm", old_bgm);
        hash_param.Add("music", music);
        hash_param.Add("reduce_duration", reduce_duration);
        hash_param.Add("add_duration", add_duration);
        music_manager.StartCoroutine("PlayProminentMusic", hash_param);
    }

    public IEnumerator PlayProminentMusic(Hashtable hash_param)
    {
        string music = (string)hash_param["music"];
        string bgm = (string)hash_param["bgm"];
        float reduce_duration = (float)hash_param["reduce_duration"];
        float add_duration = (float)hash_param["add_duration"];

        if (string.IsNullOrEmpty(music))
        {
            yield break;
        }

        // With no BGM playing, bgm is empty and the fade coroutine exits at its empty-name check.
        DynamicReduceMusicVolume(bgm, 0.0f, reduce_duration, 0);
        Play(music);
        
        // Indexed by the name as passed, and waits on the oldest source listed for it.
        List<AudioSource> source_list = m_playing_hash[music];
        if(source_list.Count > 0)
        {
            AudioSource cur_music = source_list[0];
            while (cur_music != null && cur_music.isPlaying)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
        
        m_cur_prominent_music_num --;
        // The BGM is restored only after the last overlapping prominent track finishes, so earlier
        // ones don't raise it mid-way.
        while (m_cur_prominent_music_num > 0)
        {
            yield return new WaitForSeconds(0.1f);
        }
        
        // Fades back from 0, regardless of the volume the BGM had before it was lowered.
        DynamicAddMusicVolume(bgm, 0.0f, add_duration, 0);
    }

    #region inner

    public static MusicManager GetMusicManager()
    {
        return music_manager;
    }

    static void UnloadMusic(string cur_music, AudioClip cur_audio)
    {
        // Unloads by the same path that LoadMusic used.
        ResourceManager.UnLoad(music_source_path + cur_music);
    }

    static AudioClip LoadMusic(string cur_music)
    {
        AudioClip audio = ResourceManager.Load(music_source_path + cur_music) as AudioClip;
        if (audio != null)
        {
            m_music_pool.AddObject(cur_music, audio);
        }
        return audio;
    }

    static IEnumerator DestroyAudio(AudioSource source)
    {
        // Polls every 0.1 s. A destroyed source compares equal to null and ends the loop.
        while (source != null && source.isPlaying)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // Cleanup looks the table up by the clip's own name, and drops the key when the last
        // source goes.
        if (source != null && source.clip != null && source.clip.name != null && m_playing_hash.ContainsKey(source.clip.name))
        {
            List<AudioSource> source_list = m_playing_hash[source.clip.name];
            source_list.Remove(source);

            if (source_list.Count == 0)
            {
                m_playing_hash.Remove(source.clip.name);
            }
            AudioSource.Destroy(source);
        }
    }

    public static Dictionary<string, List<AudioSource>> GetPlayingDic()
    {
        // Returns the live table itself, so callers that change it change the tracking.
        return m_playing_hash;
    }

    #endregion
}
