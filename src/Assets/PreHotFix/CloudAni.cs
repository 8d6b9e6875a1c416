/*
 * Drifts one pooled cloud sprite across the area given by Init, in a straight line lasting
 * m_move_time (30 seconds), scaled and mirrored in x. At the end of each drift, Update asks
 * CloudBirdAniControl.DestoryItem either to extend the drift or to return the cloud to the pool.
 */
using UnityEngine;

// A cloud of the city's sky: it drifts across the area of its CloudBirdAniControl, then gives itself back.
public class CloudAni : MonoBehaviour
{
	private CloudBirdAniControl m_ctl;

	private Vector2 m_area;

	private float m_size = 1f;

	private Vector3 m_from;

	private Vector3 m_to;

	private float m_move_time = 30f;

	private float m_passed_time;

	private bool m_moving;

	public void Init(CloudBirdAniControl ctl, Vector2 area, float size)
	{
		m_ctl = ctl;
		m_area = area;
		m_size = size;
		transform.localScale = Vector3.one * size;
	}

	// drifts from one side of the area round center_pos to the other
	public void CloudRandomMove(Vector3 center_pos)
	{
		float half_w = m_area.x / 2f;
		float half_h = m_area.y / 2f;
		float dir = Random.Range(0, 2) == 0 ? -1f : 1f;
		// dir is -1 or 1, since Random.Range(0, 2) on ints never returns 2; the cloud starts on
		// the side opposite its heading.
		m_from = center_pos + new Vector3(-dir * half_w, Random.Range(-half_h, half_h), 0f);
		m_to = center_pos + new Vector3(dir * half_w, Random.Range(-half_h, half_h), 0f);
		transform.localPosition = m_from;
		transform.localScale = new Vector3(dir * m_size, m_size, m_size);
		m_passed_time = 0f;
		m_moving = true;
	}

	// still in the area when its flight ended: it drifts on as far again
	public void ExtendMoveTime()
	{
		Vector3 pos = transform.localPosition;
		// Keeps the same displacement from the current spot: a drift from x -100 to 100 continues
		// on to 300.
		m_to = pos + (m_to - m_from);
		m_from = pos;
		m_passed_time = 0f;
		m_moving = true;
	}

	void Update()
	{
		if (!m_moving)
		{
			return;
		}
		m_passed_time += Time.deltaTime;
		float rate = Mathf.Clamp01(m_passed_time / m_move_time);
		transform.localPosition = Vector3.Lerp(m_from, m_to, rate);
		if (rate >= 1f)
		{
			m_moving = false;
			if (m_ctl != null)
			{
				m_ctl.DestoryItem(transform);
			}
		}
	}
}
