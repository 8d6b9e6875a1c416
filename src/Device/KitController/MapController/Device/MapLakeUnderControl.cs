/*
 * Creates the block's TransContainer once on the first SetMapBlock and sets its root sorting order
 * to -2000; later calls do nothing.
 */
using UnityEngine;

/// <summary>
/// maplakeundercontrol的脚本文件
/// </summary>
public class MapLakeUnderControl : CellControl
{
    private TransContainer m_ui_container;
    public override void SetMapBlock(bool force = false)
    {
        if (m_ui_container == null)
        {
            m_ui_container = new TransContainer(base.transform);
            m_ui_container.root.sortingOrder = -2000;
        }
    }
}
