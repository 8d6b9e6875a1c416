/*
 * Fills a map block with an inside-layer prefab and a middle-layer prefab chosen from the
 * coordinate it reads back from its own name. It takes instances from WorldMapCamera's pool or
 * downloads them into that pool. It then sets sorting orders from the coordinate so that lower
 * rows draw above higher ones. A block refuses reuse while it still holds any DynamicLoadPrefab.
 * It rebuilds only when its name or the map server id changes, or when forced.
 */
using UnityEngine;

/// <summary>
/// mapundercontrol的脚本文件
/// </summary>
public class MapUnderControl : CellControl
{
    private const int x_depth_weight = 5;
    private const int y_depth_weight = 20;

    public static string m_asset_path;
    public override bool CanReuse()
    {
        // GetComponentsInChildren checks this object and its active children; inactive children
        // are not searched.
        DynamicLoadPrefab[] prefab_array = gameObject.GetComponentsInChildren<DynamicLoadPrefab>();
        if (prefab_array != null && prefab_array.Length != 0)
        {
            return false;
        }
        return true;
    }

    public override void Init()
    {
        base.Init();
        // Static path shared by every instance; GetChild prefixes each asset name with it.
        m_asset_path = "prefab/scene/WorldMap/Prefab/";

    }
    private Transform m_throne_under_transform;
    private string m_last_name;
    private Coord m_cur_coord;
    private int m_sid;
    private TransContainer m_ui_container;
    public override void SetMapBlock(bool force = false)
    {
        if (m_ui_container == null)
        {
            m_ui_container = new TransContainer(base.transform);
            m_ui_container.Prepare("inside_root", "middle_root");
        }

        // Skips everything when both the name (coordinate) and the server id match the last build
        // and force is false.
        if (m_last_name == this.transform.name
            && m_sid == MapModel.GetMapSvrId()
            && !force)
        {
            return;
        }

        m_last_name = transform.name;
        m_cur_coord = MapBlockCreate.NameToCoord(transform.name);
        m_sid = MapModel.GetMapSvrId();
        string str = string.Empty;
        //提前进行坐标合法性的判断
        if (MdUtil.CheckCoordVaild(m_cur_coord.m_x, m_cur_coord.m_y, true))
        {
            str = MapCreater.GetSpriteName(LayerType.Inside, m_cur_coord.m_x, m_cur_coord.m_y);
        }
        else
        {
            // Coordinates that fail the validity check still get a fixed fallback inside sprite.
            str = "0-5-1";
        }

        bool flag = true;
        // A child with the wanted name already under inside_root is kept as is; otherwise the
        // whole root is emptied before loading.
        if (m_ui_container["inside_root"][str] == null)
        {
            ReturnChild(m_ui_container["inside_root"].transform);
        }
        else
        {
            flag = false;
        }
        if (flag && !string.IsNullOrEmpty(str))
        {
            GetChild(m_ui_container["inside_root"].transform, str, (arg1) =>
            {
                arg1.localPosition = Vector3.one;
                SetDepth();
            });
        }

        //坐标超出地图不需要刷新中间层级的东西同时需要将已经创建出来的删除
        if (!MdUtil.CheckCoordVaild(m_cur_coord.m_x, m_cur_coord.m_y, true))
        {
            ReturnChild(m_ui_container["middle_root"].transform);
            SetDepth();
            return;
        }

        bool flag2 = true;
        string str2 = string.Empty;
        // For the one coordinate whose CityModel id equals 2500600, the middle sprite depends on
        // whether the current server id is an enemies city.
        if (CityModel.CoordToId(m_cur_coord) == 2500600)
        {
            if (ThemeEventModel.IsEnemiesCity(m_sid))
            {
                str2 = "8-20-11";
            }
            else
            {
                str2 = "8-20-under";
            }
        }
        else
        {
            str2 = MapCreater.GetSpriteName(LayerType.Middle, m_cur_coord.m_x, m_cur_coord.m_y);
        }

        if (m_ui_container["middle_root"][str2] == null)
        {
            ReturnChild(m_ui_container["middle_root"].transform);
        }
        else
        {
            flag2 = false;
        }
        if (flag2 && !string.IsNullOrEmpty(str2))
        {
            GetChild(m_ui_container["middle_root"].transform, str2, (arg1) =>
            {
                arg1.localPosition = Vector3.one;
                SetDepth();
            });
        }
        SetDepth();
    }
    private void SetDepth()
    {
        // Rows weigh 20 and columns 5, e.g. coordinate (10, 30) gives -1000 + 600 + 50 = -350, so
        // inside_root gets -351 and middle_root -350.
        int depth = -1000 + m_cur_coord.m_y * y_depth_weight + m_cur_coord.m_x * x_depth_weight;
        m_ui_container["inside_root"].sortingOrder = depth - 1;
        m_ui_container["middle_root"].sortingOrder = depth;

        if (m_ui_container["middle_root"]["8-20-under"] != null)
        {
            // These two named middle children are raised by 100 from their current order on each
            // call.
            m_ui_container["middle_root"]["8-20-under"].sortingOrder += 100;
        }
        if (m_ui_container["middle_root"]["8-20-11"] != null)
        {
            m_ui_container["middle_root"]["8-20-11"].sortingOrder += 100;
        }
    }
    private void ReturnChild(Transform parent)
    {
        // The loop ends only because each branch detaches child 0 from parent, either through the
        // pool's Return or DestroyImmediate.
        while (parent.childCount > 0)
        {
            Transform trans = parent.GetChild(0);
            if (WorldMapCamera.m_gameobject_pool.Check(trans.name))
            {
                WorldMapCamera.m_gameobject_pool.Return(trans);
            }
            else
            {
                GameObject.DestroyImmediate(trans.gameObject);
            }
        }
        PrefabCtrl.StopLoadPrefab(parent);
    }

    private void GetChild(Transform trans_parent, string asset_name, Callback<Transform> callback, bool warning = true, bool is_particle = false)
    {
        // Pooled assets are attached synchronously; otherwise the download callback adds the
        // loaded object to the pool and then takes it back out by the same name.
        if (WorldMapCamera.m_gameobject_pool.Check(asset_name))
        {
            Transform trans = WorldMapCamera.m_gameobject_pool.Get(asset_name);
            if (callback != null)
            {
                // Parenting and reset to zero position and unit scale happen only when a callback
                // is given.
                trans.parent = trans_parent;
                trans.localPosition = Vector3.zero;
                trans.localScale = Vector3.one;
                callback(trans);
            }
        }
        else
        {
            PrefabCtrl.DownloadPrefab(m_asset_path + asset_name, (obj) =>
            {
                if (obj != null)
                {
                    WorldMapCamera.m_gameobject_pool.Add(obj);
                    Transform trans = WorldMapCamera.m_gameobject_pool.Get(asset_name);

                    if (is_particle)
                    {
                        Util.AdaptParticles(trans);
                    }

                    if (callback != null)
                    {
                        trans.parent = trans_parent;
                        trans.localPosition = Vector3.zero;
                        trans.localScale = Vector3.one;
                        callback(trans);
                    }
                }
                else
                {
                    if (warning)
                    {
                        // A failed download is logged only when warning is true, and the callback
                        // is not invoked.
                        Debug.LogError("Not Exist:" + m_asset_path + asset_name);
                    }
                }
            });
        }
    }
}
