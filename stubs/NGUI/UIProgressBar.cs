// Stand-in for NGUI: UIProgressBar and UISlider. The bar keeps its value (0..1) and shows it (a filled foreground's fill amount, the thumb's place); a change runs onChange with
// UIProgressBar.current set.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public enum FillDirection
	{
		LeftToRight,
		RightToLeft,
		BottomToTop,
		TopToBottom,
	}

	public static UIProgressBar current;

	public Transform thumb;
	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;
	public FillDirection fillDirection = FillDirection.LeftToRight;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	protected float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val) return;
			mValue = val;
			ForceUpdate();
			if (NGUITools.GetActive(this) && EventDelegate.IsValid(onChange))
			{
				UIProgressBar before = current;
				current = this;
				try
				{
					EventDelegate.Execute(onChange);
				}
				finally
				{
					current = before;
				}
			}
		}
	}

	bool isInverted { get { return fillDirection == FillDirection.RightToLeft || fillDirection == FillDirection.TopToBottom; } }

	bool isHorizontal { get { return fillDirection == FillDirection.LeftToRight || fillDirection == FillDirection.RightToLeft; } }

	void ForceUpdate()
	{
		float v = value;
		UIBasicSprite sprite = foregroundWidget as UIBasicSprite;
		// Only a filled sprite shows the value here; NGUI sets any other foreground's draw region
		// to the value instead.
		if (sprite != null && sprite.type == UIBasicSprite.Type.Filled)
		{
			sprite.fillAmount = v;
			sprite.invert = isInverted;
		}
		if (thumb != null)
		{
			UIWidget w = backgroundWidget != null ? backgroundWidget : foregroundWidget;
			if (w != null)
			{
				Vector3[] c = w.worldCorners;
				float f = isInverted ? 1f - v : v;
				Vector3 from, to;
				if (isHorizontal)
				{
					from = Vector3.Lerp(c[0], c[1], 0.5f);
					to = Vector3.Lerp(c[2], c[3], 0.5f);
				}
				else
				{
					from = Vector3.Lerp(c[0], c[3], 0.5f);
					to = Vector3.Lerp(c[1], c[2], 0.5f);
				}
				thumb.position = Vector3.Lerp(from, to, f);
			}
		}
	}
}

public class UISlider : UIProgressBar
{
	/// The old name of value.
	public float sliderValue
	{
		get { return value; }
		set { this.value = value; }
	}
}
