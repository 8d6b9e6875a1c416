/*
 * Renders one server-map block from its ServerBrief tile. SetMapBlock reads the tile for the
 * block's "x,y" name and hides blocks outside x 1–500, y 1–1200. It then fills child roots with
 * pooled prefabs for the main building and its numbered animations, the server info panel, the
 * alliance flag, and the protection and selection markers. Every instance comes from the static
 * WorldMapCamera.m_gameobject_pool and goes back there before a root is refilled. Sorting order
 * and z come from the tile's y row, so rows with larger y draw over smaller ones. Init must run
 * before SetMapBlock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SvrMapBlockControl : CellControl
{
    public string m_world_map_asset_path;
    public string m_svr_map_asset_path;
    public string m_ani_path;
    string m_main_asset_path;
    TransContainer m_ui_container;
    /// <summary>
    /// Static: the select_root of the block that last received the marker. Its children are
    /// returned when another block takes the selection.
    /// </summary>
    static GameObject m_last_select_obj;

    /// <summary>
    /// Tile id of the selected block, shared by every block. SetSelected, SetSelectedChild and
    /// SelectLocalPos write it, and SetSelectFlag compares each block's tile id against it, so at
    /// most one block shows the marker.
    /// </summary>
    static int m_last_select_coord = 0;
    static bool m_select_cur_pos = false;//首次进入要自动选择自己
    private ServerBrief m_map_tile;

    /// <summary>
    /// Holds the pooled instances currently attached to this block so that SetDepth can give each
    /// one a sorting order.
    /// </summary>
    public struct MapInstantObj
    {
        public GameObject m_main_asset;
        public GameObject m_protect;
        public List<GameObject> m_animation_list;
        public GameObject m_alliance_flag;
        public GameObject m_fire_smoking;
        public GameObject m_type_asset;

        /// <summary>
        /// The flag is never read. The constructor exists to create the animation list, which the
        /// default struct value would leave null.
        /// </summary>
        public MapInstantObj(bool reset)
        {
            m_main_asset = null;
            m_animation_list = new List<GameObject>();
            m_protect = null;
            m_alliance_flag = null;
            m_fire_smoking = null;
            m_type_asset = null;
        }
    }
    Transform m_level_lb;
    Transform m_level_sp;
    string main_asset;
    MapInstantObj m_map_ins_obj;

    /// <summary>
    /// Creates the container that every other method reads and prepares the named child roots, so
    /// it must run before SetMapBlock.
    /// </summary>
    public override void Init()
    {
        m_map_ins_obj = new MapInstantObj(true);

        m_ui_container = new TransContainer(transform);
        m_svr_map_asset_path = "prefab/scene/ServerMap/Prefab/";
        m_world_map_asset_path = "prefab/scene/WorldMap/Prefab/";
        m_ani_path = "prefab/scene/WorldMap/Animation/";
        m_ui_container.Prepare(new string[]
            {
                "main_root",
                "protect_root",
                "select_root",
                "alliance_root",
                "type_root",
                "click_root",
                "svr_status_desc",
            }
        );
    }

    /// <summary>
    /// Forwards a click to ServerMap's action_block_click, passing this block's GameObject under
    /// "block".
    /// </summary>
    void OnClick()
    {
        Hashtable map = new Hashtable();
        map.Add("block", gameObject);
        MsgManager.Broadcast(MsgHelper.Action("ServerMap", "action_block_click"), map);
    }

    /// <summary>
    /// Holds the tile's m_block_size, copied in SetMapBlock. It sets both the asset name suffix and
    /// the click area scale.
    /// </summary>
    int m_scale_value;
    int m_my_min_length = 128;
    /// <summary>
    /// Scale applied to type 101 main and animation assets.
    /// </summary>
    Vector3 m_scale = new Vector3(0.8f, 0.8f, 0.8f);
    /// <summary>
    /// Placeholder prefab placed in main_root for invalid tiles.
    /// </summary>
    string empty_click_node = "empty_click_node";

    /// <summary>
    /// Size-dependent prefab suffix: a block size of 2 gives "-2", so "wild_protected" becomes
    /// "wild_protected-2". Sizes of 0 or 1 use the plain name.
    /// </summary>
    string scale_string
    {
        get
        {
            if (m_scale_value > 1)
            {
                return "-" + m_scale_value;
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public override void SetMapBlock(bool force = false)
    {
        // The block's own name, such as "12,34", gives the coord whose tile data is drawn.
        Coord coord = MapBlockCreate.NameToCoord(m_ui_container.root.transform.name);
        m_map_tile = ServerModel.GetServerTile(CityModel.CoordToId(coord));

        if (m_map_tile.m_type == 0 || m_map_tile.m_type == 1)
        {
            m_main_asset_path = m_world_map_asset_path;
        }
        else
        {
            m_main_asset_path = m_svr_map_asset_path;
        }
        // Out-of-range tiles are hidden, and nothing else is refreshed for them, so their pooled
        // children stay attached.
        if (m_map_tile.m_tile_coord.m_x < 1 || m_map_tile.m_tile_coord.m_x > 500 ||
            m_map_tile.m_tile_coord.m_y < 1 || m_map_tile.m_tile_coord.m_y > 1200)
        {
            m_ui_container.root.selfActive = false;
            return;
        }
        m_ui_container.root.selfActive = true;
        m_scale_value = m_map_tile.m_block_size;

        // City-heart type 2 draws nothing. All pooled children go back to the pool, and
        // SetClickable then disables clicks for the block.
        if (m_map_tile.m_city_heart_type == 2)
        {
            ReturnAllChild();
            SetClickable(); 
            return;
        }

        // The order matters: SetZAxis ends with SetDepth, which reads the instances that
        // SetMainAsset, SetAllianceFlag and SetProtectFlag store in m_map_ins_obj.
        SetMainAsset();
        SetType();
        SetAllianceFlag();
        SetProtectFlag();
        SetSelectFlag();
        SetClickable();
        SetZAxis();
    }

    void ReturnAllChild()
    {
        ReturnChild(m_ui_container["main_root"].transform);
        ReturnChild(m_ui_container["protect_root"].transform);
        ReturnChild(m_ui_container["select_root"].transform);
        ReturnChild(m_ui_container["alliance_root"].transform);
        ReturnChild(m_ui_container["type_root"].transform);
    }

    //联盟--旗帜
    void SetAllianceFlag()
    {
        // The flag is always returned and rebuilt, unlike the main asset, which is reused when
        // unchanged.
        ReturnChild(m_ui_container["alliance_root"].transform);
        m_map_ins_obj.m_alliance_flag = null;
        if (!string.IsNullOrEmpty(m_map_tile.m_alliance))
        {
            string icon_name = DataUtil.GetIconName(ICON_TYPE.ALLIANCE_FLAG_SMALL, m_map_tile.m_alliance_flag_id);
            string asset_name = icon_name + scale_string;

            Transform alliance_flag = GetChild(asset_name);
            if (alliance_flag == null)
            {
                return;
            }

            m_map_ins_obj.m_alliance_flag = alliance_flag.gameObject;
            alliance_flag.parent = m_ui_container["alliance_root"].transform;
            // Placed 50 units left of the block center.
            alliance_flag.localPosition = Vector3.left * 50;
        }
    }
    
    //选中点
    public override void SetSelected()
    {
        // Records this tile as the shared selection and redraws its marker. The previous block's
        // marker is removed inside SetSelectFlag.
        m_last_select_coord = m_map_tile.m_tile_id;
        SetSelectFlag();
    }

    /// <summary>
    /// Changes the shared selection without redrawing; blocks show the change on their next
    /// SetMapBlock.
    /// </summary>
    public static void SetSelectedChild(int tile_id)
    {
        m_last_select_coord = tile_id;
    }

    /// <summary>
    /// Adds 254 * 2 = 508 units on the y axis to the given position.
    /// </summary>
    Vector3 SetMovePosition(Vector3 v3)
    {
        Vector3 vec = Vector3.zero;
        vec += Vector3.up * 254f * 2;
        v3 += vec;
        return v3;
    }

    //主资源
    void SetMainAsset()
    {
        Transform parent = m_ui_container["main_root"].transform;
        //资源号
        string asset_name = m_map_tile.m_main_asset;

        // Three cases. An empty asset name clears main_root. An asset not yet under main_root
        // triggers a full rebuild. An asset already present is kept as it is.
        if (string.IsNullOrEmpty(asset_name))
        {
            //资源号有问题则清理孩子
            ReturnChild(m_ui_container["main_root"].transform);
        }
        else if (m_ui_container["main_root"][asset_name] == null)
        {
            //清理孩子
            ReturnChild(parent);

            //主资源
            m_map_ins_obj.m_main_asset = null;
            m_map_ins_obj.m_animation_list.Clear();
            // Valid tiles get the building and its animations. Invalid tiles get only the
            // empty_click_node placeholder.
            if (m_map_tile.m_is_valid)
            {
                Transform main_asset = null;
                // Types 0, 1 and 101 load from the world-map folders; every other type loads from
                // the server-map folder.
                if (LoadAssetFromWorldMap() == true)
                {
                    main_asset = GetChild(asset_name);
                }
                else
                {
                    main_asset = GetSvrChild(asset_name);
                }
                if (main_asset == null)
                {
                    return;
                }
                   

                m_map_ins_obj.m_main_asset = main_asset.gameObject;
                m_ui_container[main_asset].parent = parent;

                m_map_ins_obj.m_animation_list.Clear();

                // Type 101 assets are shrunk to 0.8.
                if (m_map_tile.m_type == 101)
                {
                    m_ui_container[main_asset].transform.localScale = m_scale;
                }

                // Probes "-a1", "-a2", ... until one fails to load. force_need false keeps the
                // expected final miss out of the error log. For example, if "x-a1" and "x-a2"
                // exist, the block gets two animations and the "x-a3" miss ends the loop.
                int i = 1;
                while (true)
                {
                    Transform ani = null;
                    if (LoadAssetFromWorldMap() == true)
                    {
                        ani = GetAniChild(asset_name + "-a" + i, false);
                    }
                    else
                    {
                        ani = GetSvrChild(asset_name + "-a" + i, false);
                    }
                    if (ani == null)
                    {
                        break;
                    }
                    m_map_ins_obj.m_animation_list.Add(ani.gameObject);
                    m_ui_container[ani].parent = parent;
                    m_ui_container[ani].transform.localPosition = Vector3.zero;
                    if (m_map_tile.m_type == 101)
                    {
                        m_ui_container[ani].transform.localScale = m_scale;
                    }

                    ++i;
                }

                // The "-p" series is appended after the "-a" animations in the same list, so
                // SetDepth gives these the next sorting orders.
                int j = 1;
                while (true)
                {
                    Transform ani = null;
                    if (LoadAssetFromWorldMap() == true)
                    {
                        ani = GetAniChild(asset_name + "-p" + j, false);
                    }
                    else
                    {
                        ani = GetSvrChild(asset_name + "-p" + j, false);
                    }
                    if (ani == null)
                    {
                        break;
                    }
                    m_map_ins_obj.m_animation_list.Add(ani.gameObject);
                    m_ui_container[ani].parent = parent;
                    m_ui_container[ani].transform.localPosition = Vector3.zero;
                    if (m_map_tile.m_type == 101)
                    {
                        m_ui_container[ani].transform.localScale = m_scale;
                    }

                    ++j;
                }
            }
            else
            {
                Transform transform = GetChild(empty_click_node);
                if (transform == null)
                {
                    return;
                }
                m_ui_container[transform].parent = parent;
                if (m_map_tile.m_type == 101)
                {
                    m_ui_container[transform].transform.localScale = m_scale;
                }
            }

            // Types 0 and 1 make the whole block unclickable; all other types make it clickable.
            if (m_map_tile.m_type == 0 || m_map_tile.m_type == 1)
            {
                m_ui_container.root.clickable = false;
            }
            else
            {
                m_ui_container.root.clickable = true;
            }
        }
        else
        {
            // Only valid tiles are reactivated. m_animation_list keeps the instances recorded when
            // the asset was built, and SetDepth reuses them.
            if (m_map_tile.m_is_valid)
            {
                m_ui_container[parent].selfActive = true;
            }
        }
    }

    //类型
    void SetType()
    {
        string asset_name = string.Empty;
        UnityEngine.Transform parent = m_ui_container["type_root"].transform;

        // Only type 101 tiles show the server info panel; every other type has type_root emptied.
        if (m_map_tile.m_type == 0 || m_map_tile.m_type == 1)
        {
            ReturnChild(parent);
            return;
        }

        if (m_map_tile.m_type == 101)
        {
            asset_name = "server_type_root";
            // The panel is built only when it is missing; otherwise the existing one is
            // reactivated for valid tiles.
            if (m_ui_container["type_root"][asset_name] == null)
            {
                //清理孩子
                ReturnChild(parent);

                m_map_ins_obj.m_type_asset = null;
                {
                    Transform asset_trans = null;
                    asset_trans = GetSvrChild(asset_name);

                    if (asset_trans == null)
                    {
                        return;
                    }

                    m_map_ins_obj.m_type_asset = asset_trans.gameObject;
                    m_ui_container[asset_trans].parent = parent;
                    m_ui_container[asset_trans]["here_lb"].selfActive = m_map_tile.m_is_current;
                    // The panel's sorting layer is set after a delay by the coroutine below.
                    StartCoroutine(SetTypeLayerId());
                }
            }
            else
            {
                if (m_map_tile.m_is_valid)
                {
                    m_ui_container["type_root"][asset_name].active = true;
                    m_ui_container["type_root"]["here_lb"].selfActive = m_map_tile.m_is_current;
                }
            }
            // Labels are rewritten on every call, even when the panel is reused.
            SetServerType(m_ui_container["type_root"][asset_name]);
        }
        else
        {
            ReturnChild(parent);
            return;
        }
    }

    //服务器类型地块
    void SetServerType(UITransform server_item)
    {
        // Fills the panel from the tile: name, alliance and king titles, age since opening, and a
        // population label.
        string svr_name = m_map_tile.m_name;
        server_item["svr_name_lb"].text = svr_name;

        server_item["svr_status_desc"].active = false;

        string alliance_title = string.Empty;
        string king_title = string.Empty;

        // Without an alliance short name, both titles get label 25 appended in place of a name.
        if (string.IsNullOrEmpty(m_map_tile.m_alliance_short))
        {
            alliance_title = DocmData.GetLabel(10071) + DocmData.GetLabel(25);
            king_title = DocmData.GetLabel(10075) + DocmData.GetLabel(25);
        }
        else
        {
            alliance_title = DocmData.GetLabel(10071) + DocmData.GetEscLabel(22014, m_map_tile.m_alliance_short + "&" + m_map_tile.m_alliance);
            // When m_owner_sid differs from this server's m_id, the king line uses label 60239 in
            // place of 10075.
            if (m_map_tile.m_owner_sid != m_map_tile.m_id)
            {
                king_title = DocmData.GetLabel(60239) + DocmData.GetEscLabel(22014, m_map_tile.m_alliance_short + "&" + m_map_tile.m_king);
            }
            else
            {
                king_title = DocmData.GetLabel(10075) + DocmData.GetEscLabel(22014, m_map_tile.m_alliance_short + "&" + m_map_tile.m_king);
            }
        }

        server_item["alliance_lb"].text = alliance_title;
        server_item["king_lb"].text = king_title;

        long now_time = TimerManager.GameTime();
        long target_time = (m_map_tile.m_open_time);
        long target_time1 = target_time;
        long diff_time = now_time - target_time1;


        // The difference is treated as seconds: × 1000 gives milliseconds and × 10000 gives 100 ns
        // ticks. 90000 s becomes 900,000,000,000 ticks, which is 1 day and 1 hour.
        System.TimeSpan diff_span = new System.TimeSpan(diff_time * 1000 * 10000);

        server_item["create_time_lb"].text = this.FormatDate(diff_span);

        // The label id is m_server_status + 10110, so status 2 reads label 10112.
        server_item["population_lb"].text = DocmData.GetEscLabel(10073, DocmData.GetLabel(m_map_tile.m_server_status + 10110));

        UiUtil.UpdatePanel(server_item["position_root"].transform);
    }

    /// <summary>
    /// Builds label 10072 followed by an age, using 365-day years and 30-day months. It shows years
    /// and months, or months and days, or days alone.
    /// </summary>
    string FormatDate(System.TimeSpan span)
    {
        string formatstring = DocmData.GetLabel(10072);

        int ystring = 0;
        int mstring = 0;
        int dstring = 0;
        int ydays = 0;
        // Example: 400 days gives 1 year and 35 remaining days, which is 1 month and 5 days; only
        // "1 year 1 month" is shown because days are dropped once years are nonzero. 45 days shows
        // "1 month 15 days", and 0 days is shown as 1 day.
        ydays = span.Days / 365;
        mstring = (span.Days % 365) / 30;
        dstring = (span.Days % 365) % 30;
        ystring = ydays;

        if (ydays == 0)
        {
            if (mstring == 0)
            {
                if(dstring == 0) //两个都为零的时候，显示1天
                {
                    dstring = 1;
                }
                formatstring += dstring + " " + DocmData.GetLabel(10097);
            }
            else
            {
                formatstring += mstring + " " + DocmData.GetLabel(10093);
                if (dstring != 0)
                    formatstring += " " + dstring + " " + DocmData.GetLabel(10097);
            }
        }
        else
        {
            formatstring += ydays + " " + DocmData.GetLabel(10092);
            if (mstring != 0)
                formatstring += " " + mstring + " " + DocmData.GetLabel(10093);
        }
        return formatstring;
    }

    //保護
    void SetProtectFlag()
    {
        // The protection root is always emptied and is rebuilt only while m_is_protected is set.
        Transform parent = m_ui_container["protect_root"].transform;

        ReturnChild(parent);
        m_map_ins_obj.m_protect = null;
        if (m_map_tile.m_is_protected)
        {
            // The root scale is reset, then the marker is shrunk to 0.85 and takes the root's
            // layer.
            parent.localScale = Vector3.one;

            string asset_name = "wild_protected" + scale_string;
            if (m_ui_container[parent][asset_name] == null)
            {
                Transform asset_trans = GetChild(asset_name);

                if (asset_trans == null)
                {
                    Debuger.LogError("[building not exist]: wild_protected");
                    return;
                }

                m_map_ins_obj.m_protect = asset_trans.gameObject;
                m_ui_container[asset_trans].parent = parent;
                m_ui_container[asset_trans].layer = parent.gameObject.layer;
                m_ui_container[asset_trans].transform.localScale = Vector3.one * 0.85f;
            }
            m_ui_container[parent].active = true;
        }
    }

    //被选中时
    void SetSelectFlag()
    {
        // Empties this block's select_root, then draws the marker only if this tile holds the
        // shared selection. The previously marked root is emptied first, so only one marker
        // exists.
        GameObject parent = m_ui_container["select_root"].gameObject;

        ReturnChild(parent.transform);

        if (m_last_select_coord == m_map_tile.m_tile_id)
        {
            if (m_last_select_obj != null)
            {
                ReturnChild(m_last_select_obj.transform);
            }
            m_last_select_obj = parent;

            if (m_ui_container[m_last_select_obj]["wild-selected" + scale_string] == null)
            {
                Transform asset_trans = GetChild("wild-selected" + scale_string);
                if (asset_trans == null)
                {
                    Debuger.LogError("[building not exist]: wild_protected");
                    return;
                }

                m_ui_container[asset_trans].parent = parent.transform;
                m_ui_container[asset_trans].transform.localPosition = Vector3.zero;
                m_ui_container[asset_trans].layer = parent.layer;
                m_ui_container[asset_trans].transform.localScale = Vector3.one;
                // The marker is drawn five below the block's base depth.
                m_ui_container[asset_trans].sortingOrder = GetDepth() - 5;
            }

            m_ui_container[parent].selfActive = true;
        }
    }

    void SetClickable()
    {
        // Clicks are off for city-heart type 2 and for types 0 and 1.
        if (m_map_tile.m_city_heart_type == 2)
        {
            m_ui_container["click_root"].clickable = false;
        }
        else if (m_map_tile.m_type == 0 || m_map_tile.m_type == 1)
        {
            m_ui_container["click_root"].clickable = false;
        }
        else
        {
            // The click area is scaled by block size, so a size-3 block gets a 3x click_root.
            m_ui_container["click_root"].transform.localScale = Vector3.one * m_scale_value;
            m_ui_container["click_root"].clickable = true;
        }
    }

    //Z值
    void SetZAxis()
    {
        // z = y × -0.5, so row 10 sits at z -5 and each further row steps another 0.5 lower.
        m_ui_container.root.transform.localPosition = new Vector3(m_ui_container.root.transform.localPosition.x, m_ui_container.root.transform.localPosition.y, m_map_tile.m_tile_coord.m_y * -0.5f);
        SetDepth();
    }

    IEnumerator SetTypeLayerId()
    {
        // m_map_ins_obj.m_type_asset is read only after two frame ends, so the coroutine uses
        // whatever SetType has stored by then.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        m_ui_container[m_map_ins_obj.m_type_asset].sortingLayerID = 2;
    }

    void SetDepth()
    {
        // Worked example: row 10 with no city-heart bonus gives depth 150. The main asset gets
        // 150, two animations get 151 and 152, and with i = 2 the protect marker gets 157 and the
        // alliance flag 161.
        if (m_map_ins_obj.m_main_asset != null)
        {
            m_ui_container[m_map_ins_obj.m_main_asset].sortingOrder = GetDepth();
        }

        int i = 0;
        for (; i < m_map_ins_obj.m_animation_list.Count; ++i)
        {
            m_ui_container[m_map_ins_obj.m_animation_list[i]].sortingOrder = GetDepth() + i + 1;
        }

        if (m_map_ins_obj.m_alliance_flag != null)
        {
            m_ui_container[m_map_ins_obj.m_alliance_flag].sortingOrder = GetDepth() + i + 9;
        }

        if (m_map_ins_obj.m_protect != null)
        {
            m_ui_container[m_map_ins_obj.m_protect].sortingOrder = GetDepth() + i + 5;
        }
    }

    public static void SelectLocalPos(Coord coord)
    {
        m_select_cur_pos = true;
        m_last_select_coord = CityModel.CoordToId(coord);
    }
    int GetDepth()
    {
        // Fifteen orders per row, plus 15 × block size for non-0/1 city-heart type 1 tiles. Row 10
        // with block size 3 gives 150 + 45 = 195.
        int depth = m_map_tile.m_tile_coord.m_y * 15;

        if (m_map_tile.m_type != 0 && m_map_tile.m_type != 1 && m_map_tile.m_city_heart_type == 1)
        {
            depth += 15 * m_map_tile.m_block_size;
        }
        return depth;
    }

    //把所有孩子回收到对象池
    void ReturnChild(Transform parent)
    {
        // Always removes child 0, so pool.Return must take the child off this parent or the loop
        // never ends.
        while (parent.childCount > 0)
        {
            WorldMapCamera.m_gameobject_pool.Return(parent.GetChild(0));
        }
    }

    /// <summary>
    /// Loads from the server-map folder only when the shared pool has no entry for the name,
    /// registers the prefab, then takes an instance. A missing prefab returns null and is logged
    /// only when force_need is true.
    /// </summary>
    Transform GetSvrChild(string asset_name, bool force_need = true)
    {
        if (!WorldMapCamera.m_gameobject_pool.Check(asset_name))
        {
            GameObject go = (GameObject)ResourceManager.Load(m_svr_map_asset_path + asset_name);
            if (go == null)
            {
                if (force_need == true)
                {
                    Debuger.LogError("[building not exist]: " + m_map_tile.m_tile_id + ", " + asset_name);
                }
                return null;
            }
            else
            {
                WorldMapCamera.m_gameobject_pool.Add(go);
            }
        }

        Transform child = WorldMapCamera.m_gameobject_pool.Get(asset_name);
        return child;
    }

    /// <summary>
    /// Same as GetSvrChild but loads from the world-map prefab folder.
    /// </summary>
    Transform GetChild(string asset_name, bool force_need = true)
    {
        if (!WorldMapCamera.m_gameobject_pool.Check(asset_name))
        {
            GameObject go = (GameObject)ResourceManager.Load(m_world_map_asset_path + asset_name);
            if (go == null)
            {
                if(force_need == true)
                {
                    Debuger.LogError("[building not exist]: " + m_map_tile.m_tile_id + ", " + asset_name);
                }
                return null;
            }
            else
            {
                WorldMapCamera.m_gameobject_pool.Add(go);
            }
        }

        Transform child = WorldMapCamera.m_gameobject_pool.Get(asset_name);
        return child;
    }

    /// <summary>
    /// Same as GetSvrChild but loads from the world-map animation folder.
    /// </summary>
    Transform GetAniChild(string asset_name, bool force_need = true)
    {
        if (!WorldMapCamera.m_gameobject_pool.Check(asset_name))
        {
            GameObject go = (GameObject)ResourceManager.Load(m_ani_path + asset_name);
            if (go == null)
            {
                if (force_need == true)
                {
                    Debuger.LogError("[building not exist]: " + m_map_tile.m_tile_id + ", " + asset_name);
                }
                return null;
            }
            else
            {
                WorldMapCamera.m_gameobject_pool.Add(go);
            }
        }

        Transform child = WorldMapCamera.m_gameobject_pool.Get(asset_name);
        return child;
    }

    private bool LoadAssetFromWorldMap()
    {
        // Types 0, 1 and 101 use the world-map folders; every other type uses the server-map
        // folder.
        if (m_map_tile.m_type == 0 || m_map_tile.m_type == 101 || m_map_tile.m_type == 1)
        {
            return true;
        }
        return false;
    }
}
