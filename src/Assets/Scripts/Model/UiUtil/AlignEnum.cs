// How UiUtil.SetBackgroundHeight lines a background up with its content.
public enum AlignEnum
{
	/// <summary>
	/// SetBackgroundHeight tests only for TOP; any other value spreads the padding evenly over the
	/// top and the bottom.
	/// </summary>
	TOP = 0,
}
