/*
 * Animates a UISlider toward a target value, optionally filling it completely a number of times
 * first. AddProgressAnimation sets the target and adds laps; each ProgressGrowUp call advances the
 * value by speed times frame time, wrapping to 0 at 1 while laps remain, then clamps at the
 * target, clears the laps and fires the finish callback.
 */
using UnityEngine;

public class ProgressAnimation : MonoBehaviour{
	public UISlider m_slider;
	public delegate void OnProgressAnimationChange();
	public OnProgressAnimationChange onProgressAnimationChange = null;

	public delegate void OnProgressAnimationFinish();
	public OnProgressAnimationFinish onProgressAnimationFinish = null;

	private int m_exceed_count;
	private int m_cur_exceed_count;
	private float m_end_slider;
	private float m_speed;
	private bool m_grow_done ;

	// Use this for initialization
	void Start () {
		// Start resets every field, so an AddProgressAnimation call made before Start runs is
		// discarded.
		m_exceed_count = 0;
		m_cur_exceed_count = 0;
		m_end_slider = 1f;
		m_speed = 1f;
		m_grow_done = true;
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SetSpeed(int speed){
		m_speed = speed;
	}

	/// <summary>
	/// Laps add up across calls while the target is replaced; exceed_count 2 with end_slider 1
	/// wraps to 0 twice, then stops at 1.
	/// </summary>
	public void AddProgressAnimation(int end_slider,int exceed_count = 0){
		m_exceed_count += exceed_count;
		m_end_slider = end_slider;
		m_grow_done = false;
	}

	private void ProgressGrowUp(){
		if ( m_cur_exceed_count < m_exceed_count ){
			m_slider.value += m_speed * Time.deltaTime;
			if ( m_slider.value >= 1 ){
				++m_cur_exceed_count;
				m_slider.value = 0;
			}
		}else{
			m_slider.value += m_speed * Time.deltaTime;
			if ( m_slider.value >= m_end_slider ){
				m_slider.value = m_end_slider;
				m_exceed_count = 0;
				m_cur_exceed_count = 0;
				m_grow_done = true;
				if ( onProgressAnimationFinish != null ){
					onProgressAnimationFinish();
				}
			}
		}
		if ( onProgressAnimationChange != null ){
			onProgressAnimationChange();
		}
	}
}
