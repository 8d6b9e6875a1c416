/*
 * Plays a frame animation on an NGUI UISprite by cycling through the atlas sprites whose names
 * start with mPrefix, sorted by name. RebuildSpriteList fills the name list and a list of start
 * ticks taken from the last number in each name, then restarts playback. Update advances one step
 * each 1/mFPS seconds. In plain mode each step shows the next sprite; with is_checking_stop each
 * sprite stays until a tick counter reaches the next sprite's number, passes are counted down in
 * m_ani_times, and animationOver fires once at the end. Every sprite shown is sized through
 * MyMakePixelPerfect.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Very simple sprite animation. Attach to a sprite and specify a common prefix, such as "idle".
/// All sprites with names starting with that prefix will be used, sorted alphabetically.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(UISprite))]
public class MyUIAnimation : MonoBehaviour
{
	UISprite mSprite;
    /// <summary>
    /// Seconds gathered since the last step; one step uses up 1/mFPS and the remainder carries
    /// over.
    /// </summary>
    float mDelta = 0f;
    int mIndex = 0;

    public delegate void AnimationOver();
    public AnimationOver animationOver = null;

    public float mFPS = 0f;
    Transform cur_tran = null;

    public bool is_checking_stop = false;
    /// <summary>
    /// Tick counter for is_checking_stop mode, compared with the start tick of the next sprite.
    /// </summary>
    int cur_frame = 0;
    /// <summary>
    /// When non-zero, the first sprite of a pass is held for a random 0.8 to 1.2 times this many
    /// seconds.
    /// </summary>
    public float m_interval_time = 0f;
    float m_run_interval = 0f;
    public bool m_need_disable_when_re_name = false;

    /// <summary>
    /// Only sprites whose names start with this prefix are animated.
    /// </summary>

    public string mPrefix = string.Empty;

    /// <summary>
    /// Whether the animation will loop or not.
    /// </summary>

    [HideInInspector]
    [SerializeField]
    bool mLoop = true;

    /// <summary>
    /// Whether this animated sprite is currently animating
    /// </summary>

    bool mActive = true;

    /// <summary>
    /// Cached list of sprites
    /// </summary>

    BetterList<string> mSpriteNames = new BetterList<string>();

    /// <summary>
    /// At 1 the sprite takes its texture's pixel size; any other value is passed to
    /// UiUtil.SetObjAdaptSpriteSize instead.
    /// </summary>
    public float m_sprite_size = 1f;
    
    /// <summary>
    /// Passes left in is_checking_stop mode; it drops by one at the end of each pass, and at 0 or
    /// below the animation keeps going only if loop is set.
    /// </summary>
    public int m_ani_times = 1;

    /// <summary>
    /// Number of frames in the animation
    /// </summary>

    public int frames { get { if (mSpriteNames.size == 0) RebuildSpriteList(); return mSpriteNames.size; } }

    /// <summary>
    /// Animation prefix name.
    /// </summary>

    public string namePrefix { get { return mPrefix; } set { if (mPrefix != value) { mPrefix = value; RebuildSpriteList(); } } }

    /// <summary>
    /// Whether the animation will loop or not.
    /// </summary>

    public bool loop { get { return mLoop; } set { mLoop = value; } }

    /// <summary>
    /// Whether this animation is still playing
    /// </summary>

    public bool isPlaying
    {
        get
        {
            return mActive;
        }
    }

    void Start () { RebuildSpriteList(); }

	/// <summary>
	/// Start tick of each sprite in is_checking_stop mode, parsed from the names and sorted
	/// ascending; it is read with the same index as mSpriteNames, so each animated sprite name
	/// needs to end in its start tick.
	/// </summary>
	BetterList<int> sp_name_frames = new BetterList<int> ();
	void Update ()
	{
		// Stepping needs at least two sprites and a positive mFPS; while not playing (edit mode
		// under ExecuteInEditMode) nothing steps.
		if (mActive && mSpriteNames.size > 1 && Application.isPlaying && mFPS > 0f)
		{
			mDelta += Time.deltaTime;
			float rate = 1f / mFPS;
			// At 10 fps the rate is 0.1 s; a step happens only once more than that has gathered,
			// and a long frame still takes only one step.
			if (rate < mDelta)
            {
                if (is_checking_stop) {
                    // Start of a pass: the first sprite is shown and the counter set to its start
                    // tick.
                    if (mIndex == 0 && cur_frame == 0) {
                        cur_frame = sp_name_frames[0];
                        if (mActive) {
                            mSprite.spriteName = mSpriteNames [mIndex];
                            mSprite.enabled = true;
                            MyMakePixelPerfect ();
                        }

                        if (m_interval_time != 0f) {
                            // Returning early keeps mDelta growing, so the hold ends once the
                            // gathered time reaches m_run_interval; the next interval is then
                            // drawn and mDelta set to rate, which the subtraction below brings
                            // back to 0.
                            if (mDelta < m_run_interval) return;
                            if (mIndex + 1 < mSpriteNames.size) ++mIndex;
                            m_run_interval = UnityEngine.Random.Range (m_interval_time * 0.8f, m_interval_time * 1.2f);
                            mDelta = rate;
                        }
                    }

                    // Example with boom_0, boom_3 and boom_5 (ticks 0, 3, 5): boom_0 shows for
                    // three steps, boom_3 for two and boom_5 for one, then the pass ends here and
                    // restarts at index 0.
                    if (mIndex + 1 >= mSpriteNames.size) {
                        mIndex = 0;
                        cur_frame = 0;
                        --m_ani_times;

                        if (m_ani_times <= 0) {
                            // The callback is cleared after it runs, so it fires once even when
                            // loop keeps the animation going.
                            if (animationOver != null) {
                                animationOver();
                                animationOver = null;
                            }
                        }

                        if (m_ani_times > 0) {
                            mActive = true;
                        } else {
                            mActive = loop;
                        }
                    } else if (++cur_frame >= sp_name_frames[mIndex + 1]) {
                        mIndex++;
                    }
                } else {
                    // Plain mode: one sprite per step; after the last one playback stops unless
                    // loop is set.
                    if (++mIndex >= mSpriteNames.size) {
                        mIndex = 0;
                        mActive = loop;
                    }
                }

				if (mActive) {
					mSprite.spriteName = mSpriteNames [mIndex];

					mSprite.enabled = true;
					MyMakePixelPerfect ();
				}

                // Subtracting rather than zeroing keeps the average speed at mFPS when frame times
                // vary.
                mDelta = (rate > 0f) ? mDelta - rate : 0f;
            }
		} else if (mActive && mSpriteNames.size == 1 && Application.isPlaying && mFPS > 0f) {
            // A single sprite is kept shown and sized every frame; no stepping takes place.
            if (mActive && mSprite.spriteName != mSpriteNames [0]) {
                mSprite.spriteName = mSpriteNames [0];
            }

            mSprite.enabled = true;
            MyMakePixelPerfect ();
        }
	}

	void MyMakePixelPerfect() {
		if (mSprite == null) return;

		if (m_sprite_size == 1f) {
			mSprite.MakePixelPerfect ();
		} else {
			UiUtil.SetObjAdaptSpriteSize (cur_tran, m_sprite_size);
		}
	}

	void RebuildSpriteList ()
	{
		if (cur_tran == null) {
			cur_tran = transform;
		}
		// Playback is stopped while the lists are rebuilt; Reset at the end always turns it back
		// on at index 0.
		mActive = false;
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		mSpriteNames.Clear();
        sp_name_frames.Clear();

        if (mSprite != null && mSprite.atlas != null)
		{
			List<UISpriteData> sprites = mSprite.atlas.spriteList;

            int frame = 0;
            for (int i = 0, imax = sprites.Count; i < imax; ++i)
			{
				UISpriteData sprite = sprites[i];

				// An empty prefix selects no sprite at all.
				if (!string.IsNullOrEmpty(mPrefix) && sprite.name.StartsWith(mPrefix))
				{
					mSpriteNames.Add(sprite.name);
                    
                    List<string> ret = new List<string>();
                    // Only the last number group that Util.SkipAndGetNumStr yields is parsed; a
                    // name without a number adds no tick.
                    Util.SkipAndGetNumStr(sprite.name, ref ret);
                    if (ret.Count > 0 && Int32.TryParse(ret[ret.Count -1], out frame)) {
						sp_name_frames.Add (frame);
                    }
                    
				}
			}

			// Names sort as strings, so run_10 comes before run_2; frame numbers need the same
			// digit count to play in order.
			mSpriteNames.Sort(string.Compare);
			sp_name_frames.Sort (SortFunc);

			if (mSpriteNames.size > 0 && mSprite != null)
			{
				mSprite.spriteName = mSpriteNames[0];
				MyMakePixelPerfect();
                // With m_need_disable_when_re_name the first sprite is set up but kept hidden
                // until Update shows a frame.
                if (m_need_disable_when_re_name) {
                    mSprite.enabled = false;
                }
			}
		}
		Reset();
	}

	/// <summary>
	/// Never returns 0, so equal ticks count as greater; the list still ends up ascending.
	/// </summary>
	int SortFunc(int a, int b) {
		int ret = (a >= b) ? 1 : -1;
        return ret;
	}

	/// <summary>
	/// Rebuilding also resets playback to the first sprite. The result is the plain-mode time from
	/// the first sprite to the last: 5 sprites at 10 fps give 4 × 0.1 = 0.4 s.
	/// </summary>
	public float GetPlayOnceTime(){
        RebuildSpriteList();
        print("count" + mSpriteNames.size);
        return (float)((mSpriteNames.size - 1) * (1d / mFPS));
	}

	/// <summary>
	/// Unlike Reset this also shows the first sprite at once; cur_frame and m_ani_times keep their
	/// values.
	/// </summary>
	public void ResetToFirstSprite(){
		mActive = true;
		mIndex = 0;
		if (mSpriteNames.size > 0){
			mSprite.spriteName = mSpriteNames[mIndex];
		}
		MyMakePixelPerfect();
	}

	/// <summary>
	/// Reset the animation to its starting state.
	/// </summary>
	public void Reset ()
	{
		mActive = true;
		mIndex = 0;
	}
}
