/*
 * Draws a milestone progress bar. It places one pooled marker per threshold evenly across the
 * slider's foreground, moves a detached thumb to the current value, and sets the slider fill to
 * the same rate. InitProgress lazily builds the pool on first use and rebuilds the markers on
 * every call.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 進捗Bar
/// </summary>
public class MyProgress : MonoBehaviour
{					
	bool m_has_init = false;
	Transform m_tran_thumb;
	
	ObjInstantian m_progress_obj_list = new ObjInstantian();
	
	static string thumb_item_path = "prefab/ui/ui_use_item/progress_thumb";
	/// <summary>
	/// 進捗Bar初期化
	/// </summary>
	void Init()
	{
		// The pool creates marker items from the thumb prefab under this bar's transform.
		m_progress_obj_list.Init(this.transform, (GameObject)ResourceManager.Load(thumb_item_path, null), 0, 0, 1);
	}
	
	/// <summary>
	/// 進捗Barを初期化する
	/// </summary>
	/// <param name="values"></param>
	/// <param name="cur_value"></param>
	public void InitProgress(List<int> values, int cur_value)
	{
		if (!m_has_init)
		{
			Init();
			m_has_init = true;
		}
		
		// Prepends a zero start point, which changes the caller's list. For example, [100, 300]
		// becomes [0, 100, 300].
		values.Insert(0, 0);
		if (values == null || values.Count == 0)
		{
			Debug.LogError("Values error!");
			return ;
		}
		
		UISlider m_slider = GetComponent<UISlider>();
		
		UiUtil.SetLabel(Util.GetTrans(transform, "exp_value"), cur_value.ToString());
		
		//コンテンツの初期化
		m_progress_obj_list.ReturnAllItem();
		
		// Segments are equal width regardless of threshold gaps. A width of 300 with three points
		// gives 150 per segment.
		float item_width = m_slider.foregroundWidget.width / (values.Count - 1);
		
		Vector3 original_pos = Vector3.zero;
		original_pos = m_slider.foregroundWidget.transform.localPosition;
		float begin_pos_x = original_pos.x;
		
		for (int i = 0; i < values.Count; i++)
		{
			Transform item = m_progress_obj_list.AddItem();
			float pos_x = begin_pos_x + item_width * i;
			original_pos = new Vector3(pos_x, 0, 0);
			item.localPosition = original_pos;
			
			UiUtil.SetLabel(Util.GetTrans(item, "label"), values[i].ToString());
		}
		
		//進捗は0のコンテンツが右端と重なる
		if(m_tran_thumb == null)
		{
			// The thumb is taken from the slider once and cached, so the slider no longer moves it
			// and it is placed manually below.
			m_tran_thumb = m_slider.thumb;
			m_slider.thumb = null;
		}
		
		float value_rate = CalculateProgressValueRate(values, cur_value);
		m_tran_thumb.localPosition = new Vector3(begin_pos_x + m_slider.foregroundWidget.width * value_rate, m_tran_thumb.localPosition.y);
		
		m_slider.sliderValue = CalculateProgressValueRate(values, cur_value);
	}
	
	/// <summary>
	/// 該当量のパーセンテージを計算する
	/// </summary>
	float CalculateProgressValueRate(List<int> values, int cur_value)
	{
		// Finds the first threshold above cur_value and interpolates within that segment. For [0,
		// 100, 300] and 200, i = 2 gives (1 + 100 / 200) / 2 = 0.75. A value at or beyond the last
		// threshold keeps 1.
		float rate = 1f;
		for (int i = 0; i < values.Count; i++)
		{
			if (cur_value < values[i])
			{
				rate = (i - 1 + (1.0f * (cur_value - values[i - 1])/ (1.0f * (values[i] - values[i - 1])))) / (values.Count - 1);
				break;
			}
		}
		rate = rate > 1 ? 1 : rate;
		return rate;
	}
}
