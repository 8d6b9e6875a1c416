/*
 * Fills a world map cell with a server map tile prefab. Each SetMapBlock returns the cell's
 * children to the shared pool on WorldMapCamera, works out which tile belongs to the cell's
 * coordinate and takes an instance from the pool, loading the prefab into the pool first when it
 * is absent. Coordinates repeat in an 8 by 8 pattern measured from the centre cell (31, 45). Every
 * loaded prefab path is recorded once in s_loaded_assets_list.
 */
using System.Collections.Generic;
using UnityEngine;

public class SvrMapNewUnderControl : CellControl
{
    /// <summary>
    /// Full prefab paths already pooled, kept without duplicates and shared by all cells.
    /// </summary>
    public static List<string> s_loaded_assets_list = new List<string>();
    private string m_server_map_asset_path;
    private TransContainer m_ui_container;

    /// <summary>
    /// Keyed "x,y" by folded offset; every key has an even x+y and has x below 4 or y below 4, the
    /// shape that GetAssetName folds into.
    /// </summary>
    static private Dictionary<string, int> s_coordinates = new Dictionary<string, int>()
    {
        {"0,0", 8 },
        {"0,2", 10},
        {"0,4", 14},
        {"0,6", 4},
        {"1,1", 7 },
        {"1,3", 11},
        {"1,5", 13},
        {"1,7", 1},
        {"2,0", 2},
        {"2,2", 6},
        {"2,4", 12},
        {"2,6", 16},
        {"3,1", 3},
        {"3,3", 5},
        {"3,5", 9},
        {"3,7", 15},
        {"4,0", 14},
        {"4,2", 4},
        {"5,1", 13},
        {"5,3", 1},
        {"6,0", 12},
        {"6,2", 16},
        {"7,1", 9},
        {"7,3", 15},
    };

    /// <summary>
    /// Offsets are measured from this cell, so it maps to the key "0,0".
    /// </summary>
    static int cen_cor_x = 31;
    static int cen_cor_y = 45;

    public override void Init()
    {
        m_server_map_asset_path = "prefab/scene/ServerMap/Prefab/";
    }

    public override void SetMapBlock(bool force = false)
    {
        ReturnChild(transform);

        Coord cur_coord = MapBlockCreate.NameToCoord(transform.name);
        Transform child_trans = GetSvrChild(GetAssetName(cur_coord));
        if (child_trans != null)
        {
            // The tile is rotated 45 degrees about z, then parented at the cell's origin with unit
            // scale.
            child_trans.Rotate(0, 0, 45);
            child_trans.parent = transform;
            child_trans.localScale = Vector3.one;
            child_trans.localPosition = Vector3.zero;
        }

        if (m_ui_container == null)
        {
            m_ui_container = new TransContainer(transform);
            // The container is built once per cell, and its root gets sorting order -1000.
            m_ui_container.root.sortingOrder = -1000;
        }
    }

    private void ReturnChild(Transform parent)
    {
        // The loop ends only if Return takes the child out of parent, so that childCount shrinks
        // on each pass.
        while (parent.childCount > 0)
        {
            WorldMapCamera.m_gameobject_pool.Return(parent.GetChild(0));
        }
    }

    private Transform GetSvrChild(string asset_name, bool force_need = true)
    {
        // The prefab is loaded only when the pool lacks it. A failed load with force_need requests
        // a re-download and logs, and the method returns null so the cell stays empty.
        if (!WorldMapCamera.m_gameobject_pool.Check(asset_name))
        {
            GameObject asset_obj = (GameObject)ResourceManager.Load(m_server_map_asset_path + asset_name, null);
            if (asset_obj == null)
            {
                if (force_need)
                {
                    AssetUpdateManager.AssetReDownload("asset_bundle", m_server_map_asset_path + asset_name);
                    Debuger.LogError("[server map not exist]" + ": " + asset_name);
                }

                return null;
            }

            WorldMapCamera.m_gameobject_pool.Add(asset_obj);
        }

        Transform child_trans = WorldMapCamera.m_gameobject_pool.Get(asset_name);
        if (!s_loaded_assets_list.Contains(m_server_map_asset_path + asset_name))
        {
            s_loaded_assets_list.Add(m_server_map_asset_path + asset_name);
        }

        return child_trans;
    }

    private string GetAssetName(Coord cur_coord)
    {
        // C# % keeps the sign, so negative offsets get 8 added; for example, x 30 gives -1, then
        // 7.
        int block_x = (cur_coord.m_x - cen_cor_x) % 8;
        int block_y = (cur_coord.m_y - cen_cor_y) % 8;
        if (block_x < 0)
        {
            block_x += 8;
        }
        if (block_y < 0)
        {
            block_y += 8;
        }

        // Offsets with both parts at least 4 shift down by 4. For example, (36, 50) gives 5,5,
        // then 1,1 and server-map7, while (35, 53) gives 4,0 and server-map14.
        if (block_x - 4 >= 0 && block_y - 4 >= 0)
        {
            block_x -= 4;
            block_y -= 4;
        }

        if (s_coordinates.ContainsKey(block_x + "," + block_y))
        {
            return "server-map" + s_coordinates[block_x + "," + block_y];
        }
        else
        {
            // An odd x+y has no key, so the method logs and falls back to server-map1.
            Debug.LogError("Assets server-map" + block_x + "," + block_y + " doesn't exist");
            return "server-map1";
        }
    }
}
