/*
 * Lazily wraps the block in a container on the first SetMapBlock, fixing its root sorting order at
 * -2000.
 */
using UnityEngine;

public class SvrMapLakeUnderControl : CellControl
{
    TransContainer m_ui_container;

    public override void SetMapBlock(bool force = false)
    {
        if (m_ui_container == null)
        {
            m_ui_container = new TransContainer(transform);
            m_ui_container.root.sortingOrder = -2000;
        }
    }
}
