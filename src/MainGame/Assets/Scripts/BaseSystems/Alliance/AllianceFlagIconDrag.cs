/*
 * Turns drags into swipes: deltas are summed from press to release, and a mostly horizontal total
 * past 10 units fires DragLeftCallback or DragRightCallback; each step also goes to
 * OnDragCallback.
 */
using UnityEngine;

public class AllianceFlagIconDrag : MonoBehaviour
{
	private Vector2 m_detla_pos;

	public Callback DragLeftCallback;

	public Callback DragRightCallback;

	public Callback<Vector2> OnDragCallback;

	public void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			this.m_detla_pos = Vector2.zero;
		}
		else if (this.m_detla_pos.x < 0f)
		{
			// For example, a total of (-25, 8) fires the left callback, while (-8, 0) fires
			// nothing.
			if (this.m_detla_pos.x < -10f && Mathf.Abs(this.m_detla_pos.x) > Mathf.Abs(this.m_detla_pos.y) && this.DragLeftCallback != null)
			{
				this.DragLeftCallback();
			}
		}
		else if (this.m_detla_pos.x > 10f && Mathf.Abs(this.m_detla_pos.x) > Mathf.Abs(this.m_detla_pos.y) && this.DragRightCallback != null)
		{
			this.DragRightCallback();
		}
	}

	private void OnDrag(Vector2 delta)
	{
		this.m_detla_pos += delta;
		this.OnDragCallback(delta);
	}
}
