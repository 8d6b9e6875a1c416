/*
 * Draws an NGUI slider split into equal segments, one per threshold value, with a labelled marker
 * at each segment end, and maps a raw value onto that segmented scale. InitProgress must run
 * first: it sets up the slider and the marker pool, lays out the markers and sets the first value.
 * SetSliderValue only maps later values. The fill area is trimmed by offset on each side, and
 * AdjustProgressForegroundPos shifts the foreground right by up to offset of the background width
 * as the value drops.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyOffsetProgress : MonoBehaviour
{	
	bool m_has_init = false;
	/// <summary>
	/// Fraction of the slider width left free on each side; 0.1 leaves the middle 80% for the
	/// segments.
	/// </summary>
	public float offset = 0f;
	UISlider m_slider;
	
	ObjInstantian m_progress_obj_list = new ObjInstantian();
	
	List<int> m_values = new List<int>();
	/// <summary>
	/// The foreground border as a fraction of its width; it is subtracted from the rate in every
	/// segment but the last.
	/// </summary>
	float m_border_offset;

	void Init()
	{
		m_slider = this.transform.GetComponent<UISlider>();
		m_progress_obj_list.Init(this.transform, 0, 0, 1, false);
	}
	
	public void InitProgress(List<int> values, long cur_value)
	{
		if (!m_has_init)
		{
			Init();
			m_has_init = true;
		}
		
		if (values == null || values.Count == 0)
		{
			Debug.LogError("MyOffsetProgress Values error!");
			return ;
		}
		m_values = values;
		
		m_progress_obj_list.ReturnAllItem();
		
		float slider_width = m_slider.foregroundWidget.width;
		
		// Example: width 500 and offset 0.1 leave 400 for the markers; with 4 values each segment
		// is 100 wide.
		float delta_width = slider_width * (1 - offset * 2);
		float item_width = delta_width / (m_values.Count);

		Vector3 original_pos = Vector3.zero;
		original_pos = m_slider.foregroundWidget.transform.localPosition;
		float begin_pos_x = original_pos.x - delta_width / 2;
		
		// With a first value of 0 the first marker sits at the left end; otherwise every marker
		// moves one segment right, so each one marks the end of its segment.
		begin_pos_x = m_values[0] != 0 ? (begin_pos_x + item_width) : begin_pos_x;
		
		float border_width = m_slider.foregroundWidget.border.x;
			
		m_border_offset = border_width / slider_width;
			
		Transform item = null;
		UISprite sprite = null;
		float pos_x = 0.0f;
		for (int i = 0; i < m_values.Count; i++)
		{
			item = m_progress_obj_list.AddItem();
			pos_x = begin_pos_x + item_width * i;
			original_pos = new Vector3(pos_x, 0, 0);
			item.localPosition = original_pos;
			
			UiUtil.SetLabel(Util.GetTrans(item, "label_desc"), "("+ m_values[i].ToString("n0")+")");			
			// The last marker's divider is hidden.
			if (i == m_values.Count - 1)
			{
				Util.SetActive(Util.GetTrans(item, "split_sp"), false);			
			}
		}
		float value_rate = CalculateProgressValueRate(cur_value);
		// Any positive value shows at least 1% fill.
		if (cur_value > 0 && value_rate < 0.01f)
		{
			value_rate = 0.01f;
		}
		m_slider.sliderValue = value_rate;
		AdjustProgressForegroundPos(value_rate);
	}
	
	public void SetSliderValue(int value)
	{
		if (!m_has_init)
		{
			Debuger.LogError("You must InitProgress before using!");
			return ;
		}
		float value_rate = CalculateProgressValueRate(value);
		m_slider.sliderValue = value_rate;
		AdjustProgressForegroundPos(value_rate);
	}
	
	float CalculateProgressValueRate(long cur_value)
	{
		if (cur_value <= 0)
		{
			return 0;
		}
		
		float rate = 1f;
		// Values must rise. The first value above cur_value picks the segment; a value at or past
		// the last threshold leaves the rate at 1.
		for (int i = 0; i < m_values.Count; i++)
		{
			if (cur_value < m_values[i])
			{
				int last_item_value = i <= 0 ? 0 : m_values[i-1];
				rate = (i + 1.0f * (cur_value - last_item_value) / (m_values[i] - last_item_value)) / m_values.Count;
				// i / (Count - 1) is integer division: 0 for every segment but the last, where it
				// is 1. Example: values 100, 200, 400 and 150 give i = 1 and (1 + 50 / 100) / 3 =
				// 0.5, minus the border offset.
				rate = rate - m_border_offset * (1 - (m_values.Count > 1 ? i / (m_values.Count - 1) : 1));
				break;
			}
		}
		rate = rate > 1 ? 1 : rate;
		rate = rate < 0 ? 0 : rate;
		return rate;
	}

	void AdjustProgressForegroundPos(float rate)
	{
		float delta_width = m_slider.backgroundWidget.width * offset;
		
		Vector3 original_pos = m_slider.backgroundWidget.transform.localPosition;
		// At rate 1 the foreground sits at the background's position; at rate 0 it moves right by
		// offset times the background width.
		original_pos.x = original_pos.x + delta_width * (1-rate);
		m_slider.foregroundWidget.transform.localPosition = original_pos;
	}
}
