/*
 * Sets each listed widget's depth to offset plus its index when UpdateOffset runs.
 */
using UnityEngine;

public class WidgetOffsetOrder : MonoBehaviour
{
    public int offset;
	public UIWidget[] widgets = new UIWidget[0];

    public void UpdateOffset() {
        for (int i = 0, imax = widgets.Length; i < imax; ++i)
        {
            widgets[i].depth = offset + i;
        }
    }
}
