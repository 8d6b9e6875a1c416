/*
 * Plays a one-shot label effect: the label grows from one font size to another, cycles through a
 * list of texts, then shrinks back and is restored. Init supplies the label and timings, and Play
 * starts the coroutine. The coroutine saves the label's layout, animates it, restores it, fires
 * animationOver once and removes this component. If the object is disabled or destroyed mid-play,
 * RestoreIfPlaying puts back the saved layout and still fires the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class MyFontAnimation : MonoBehaviour
{	
	public UILabel m_label = null;
	public AnimationOver animationOver = null;
	
	public int m_from_font = 16;
	public int m_to_font = 48;
	public float m_font_duration = 1.0f;
	
	public List<string> m_text_list = new List<string>();
	public float m_text_duration = 1.0f;
	
	/// <summary>
	/// True only between capturing the label state and restoring it; it keeps RestoreIfPlaying from
	/// restoring stale values or firing the callback twice.
	/// </summary>
	bool m_playing = false;
	UILabel.Overflow m_saved_overflow;
	Vector2 m_saved_size;
	Vector3 m_saved_scale;
	int m_saved_font;
	UIWidget.Pivot m_saved_pivot;
	Vector3 m_saved_pos;
	
	/// <summary>
	/// Raises the start event.
	/// </summary>
	void Start()
	{
	}
	
	/// <summary>
	/// Raises the update event.
	/// </summary>
	void Update() { }
	
	public void Init(UILabel label, int from_font, int to_font, float duration, List<string> text_list, float text_duration)
	{	
		m_label = label;
		m_from_font = from_font;
		m_to_font = to_font;
		m_font_duration = duration;
		
		m_text_list = text_list;
		m_text_duration = text_duration;
	}
	
	void UnInit()
	{
		m_label = null;
		m_from_font = 16;
		m_to_font = 48;
		m_font_duration = 1.0f;
		
		m_text_list = new List<string>();
		m_text_duration = 1.0f;
		
		animationOver = null;
	}
	
	/// <summary>
	/// Without a label there is nothing to animate, so the callback fires at once and is cleared.
	/// </summary>
	public void Play()
	{
		if (m_label != null)
		{
			StartCoroutine(AdjustLabelFont());
		}
		else
		{
			if (animationOver != null)
			{
				animationOver();
				animationOver = null;
			}
		}
	}
	
	void OnEnable()
	{
		if (m_label != null)
		{
			m_label.transform.localScale = Vector3.one;
		}
		
		StopAllCoroutines();
	}
	
	void OnDisable()
	{
		if (m_label != null)
		{
			m_label.transform.localScale = Vector3.one;
		}
		
		StopAllCoroutines();
		RestoreIfPlaying();
	}
	
	void OnDestroy()
	{
		if (m_label != null)
		{
			m_label.transform.localScale = Vector3.one;
		}
		
		StopAllCoroutines();
		RestoreIfPlaying();
	}
	
	/// <summary>
	/// Undoes the coroutine's changes from the m_saved_* fields, which hold valid data only while
	/// m_playing is set, and kills any running scale tween so it cannot overwrite the restored
	/// scale.
	/// </summary>
	private void RestoreIfPlaying()
	{
		if (!m_playing)
		{
			return;
		}
		m_playing = false;
		if (m_label != null)
		{
			m_label.transform.DOKill();
			m_label.width = (int)m_saved_size.x;
			m_label.height = (int)m_saved_size.y;
			m_label.overflowMethod = m_saved_overflow;
			m_label.transform.localScale = m_saved_scale;
			m_label.fontSize = m_saved_font;
			m_label.pivot = m_saved_pivot;
			m_label.transform.localPosition = m_saved_pos;
		}
		if (animationOver != null)
		{
			animationOver();
			animationOver = null;
		}
	}
	
	IEnumerator AdjustLabelFont()
	{
		UILabel.Overflow overflow = m_label.overflowMethod;
		Vector2 size = m_label.localSize;
		Vector3 original_scale = m_label.transform.localScale;
		int original_font = m_label.fontSize;
		UIWidget.Pivot pivot = m_label.pivot;
		Vector3 original_pos = m_label.transform.localPosition;
		m_saved_overflow = overflow;
		m_saved_size = size;
		m_saved_scale = original_scale;
		m_saved_font = original_font;
		m_saved_pivot = pivot;
		m_saved_pos = original_pos;
		m_playing = true;
		
		// Free resizing with a centered pivot lets the label grow to the larger font around its
		// middle instead of clipping.
		m_label.overflowMethod = UILabel.Overflow.ResizeFreely;
		m_label.pivot = UIWidget.Pivot.Center;
		m_label.fontSize = m_to_font;
		
		// The label renders at the target size but starts scaled down. For example, 16 to 48 gives
		// 0.333, which looks like size 16 and then tweens up to scale 1.
		float adjust_time = (m_from_font * 1.0f) / (m_to_font * 1.0f);
		m_label.transform.localScale = new Vector3(adjust_time, adjust_time, adjust_time);
		Tween t = m_label.transform.DOScale(Vector3.one, m_font_duration);
		
		yield return new WaitForSeconds(m_font_duration);
		
		float time_begin = Time.realtimeSinceStartup;
		int text_index = 0;
		if (m_text_list.Count > 0)
		{
			while(text_index < m_text_list.Count)
			{
				m_label.text = m_text_list[text_index];
				yield return new WaitForEndOfFrame();
				// The index comes from elapsed real time rather than frame count. With 4 texts
				// over 1 s, at 0.6 s it is floor(0.6 * 4) = 2. Slow frames may skip entries, and
				// the loop ends once the full duration has passed.
				text_index = Mathf.FloorToInt((Time.realtimeSinceStartup - time_begin)/m_text_duration * m_text_list.Count);
			}
			// Ensures the last text is what stays visible, even if the final index was jumped
			// over.
			m_label.text = m_text_list[m_text_list.Count - 1];
		}
		
		m_label.transform.localScale = Vector3.one;
		t = m_label.transform.DOScale(new Vector3(adjust_time, adjust_time, adjust_time), m_font_duration);
		// At the end of the shrink, the scale and font are reset so the label shows the start size
		// at its natural scale.
		t.OnComplete(() =>
		             {
						m_label.transform.localScale = Vector3.one;
						m_label.fontSize = m_from_font;
			         });
		yield return new WaitForSeconds(m_font_duration);
		
		m_label.width = (int)size.x;
		m_label.height = (int)size.y;
		m_label.overflowMethod = overflow;
		m_label.transform.localScale = original_scale;
		m_label.fontSize = original_font;
		m_label.pivot = pivot;
		m_label.transform.localPosition = original_pos;
		m_playing = false;
		
		if (animationOver != null)
		{
			animationOver();
			animationOver = null;
		}
		
		// Removes only this component, not the GameObject. OnDestroy then sees m_playing false and
		// does not fire the callback again.
		Destroy(this);
	}
	
	public delegate void AnimationOver();
}
