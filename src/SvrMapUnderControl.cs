/*
 * Shows or hides a map cell's container root according to the server tile at the cell's
 * coordinate: type 1 hides it, and any other type shows it.
 */
using UnityEngine;
using WorldTile = ServerBrief;

public class SvrMapUnderControl : CellControl
{
    private TransContainer m_ui_container;

    public override void SetMapBlock(bool force = false)
    {
        // Built once, with its root at sorting order -1000.
        if (m_ui_container == null)
        {
            m_ui_container = new TransContainer(transform);
            m_ui_container.root.sortingOrder = -1000;
        }

        Coord cur_coord = MapBlockCreate.NameToCoord(transform.name);
        WorldTile cur_tile = ServerModel.GetServerTile(CityModel.CoordToId(cur_coord));
        if (cur_tile.m_type == 1)
        {
            // active is written only when it has to change.
            if (m_ui_container.root.active)
            {
                m_ui_container.root.active = false;
            }
        }
        else
        {
            if (!m_ui_container.root.active)
            {
                m_ui_container.root.active = true;
            }
        }
    }
}
