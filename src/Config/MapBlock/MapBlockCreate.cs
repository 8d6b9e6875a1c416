/*
 * Keeps a grid of map block objects around the camera, positioned on a CellWidth by CellHeight
 * lattice and named by their "x,y" coordinate. Init must run first: it reads the camera on this
 * object and the UIRoot width to work out how many cells to keep on each side of the centre. Each
 * CalCellByCamera pass moves reusable out-of-range blocks into a free pool and fills empty
 * in-range cells from that pool or from new instances. It then lets UpdateMapCell call SetMapBlock
 * on every block it placed. Other callers look up blocks by coordinate or name, or refresh their
 * content.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//大地图方块生成
public class MapBlockCreate : MonoBehaviour
{
    public Transform    m_camera_trans;         //镜头的transform
    private Camera      m_camera;               //镜头上面的组件

    public Transform    m_map_block_parent;     //水平面parent
    private GameObject  m_map_block;            //水平面
    
    //填充
    public int          CellWidth = 60;           //每块cell的宽度
    public int          CellHeight = 20;          //每块cell的高度
    /// <summary>
    /// Set by Init as the number of cells kept on each side of the camera centre, so
    /// CalCellByCamera covers 2 * x_cell_num + 1 columns and 2 * y_cell_num + 1 rows.
    /// </summary>
    private int         x_cell_num;               //水平面显示块行数
    private int         y_cell_num;               //水平面显示块列数
    /// <summary>
    /// Scratch values overwritten by both GetScreenCenter and GetCameraCenter on every call.
    /// </summary>
    private int         m_x_axis;
    private int         m_y_axis;

    //数据结构
    private Dictionary<string, GameObject>  m_map_block_hash = new Dictionary<string, GameObject>();    //计算要显示block的暂存容器
    private Dictionary<string, GameObject>  m_free_block_hash = new Dictionary<string, GameObject>();     //计算不需要显示block的暂存容器

    //优化相关
    private float       cur_cell_x;                 //镜头视野内的对象
    private float       cur_cell_y;
    private GameObject  cur_map_block;              //镜头视野内的对象

    private Vector3     lastCameraPos;              //镜头上一次的位置

    /// <summary>
    /// Blocks placed or moved during the current CalCellByCamera pass; UpdateMapCell drains it at
    /// the end of that pass.
    /// </summary>
    private BetterList<GameObject> m_need_change_list = new BetterList<GameObject>();

    //更多底层
    public int          m_more_than_screen = 1;

    //选中对象
    private string cur_block_name = "100,100";

    private bool        m_use_parity_check;           //是否开启奇偶性检测
    private bool        m_use_valid_check;            //是否开启服务器开关检测

    /// <summary>
    /// Must be called before CalCellByCamera, from a component on the camera's GameObject, with
    /// cur_parent under a UIRoot, because the cell counts depend on both.
    /// </summary>
    public void Init(Transform cur_parent, GameObject instant_block,int cell_width,int cell_height,int more_than_screen = 1,bool use_parity_check = false,bool use_valid_check = false)
    {
        CellWidth = cell_width;
        CellHeight = cell_height;

        m_map_block_parent = cur_parent;
        m_map_block = instant_block;
        m_more_than_screen = more_than_screen;
        m_use_parity_check = use_parity_check;
        m_use_valid_check = use_valid_check;

        //镜头相关
        m_camera_trans = this.transform;
        m_camera = m_camera_trans.GetComponent<Camera>();

        if (m_camera_trans == null)
            print("[world map camera err].");

        UIRoot root = cur_parent.GetComponentInParent<UIRoot>();
        int temp_x = root.manualWidth;
        // Height in UI units that matches the screen aspect, e.g. manualWidth 1280 on a 1920x1080
        // screen gives 1280 * 1080 / 1920 = 720.
        int temp_y = root.manualWidth * Screen.height / Screen.width;

        // Example: width 1280, orthographicSize 1, CellWidth 60 gives ceil(21.33) = 22, then (22 +
        // 1) / 2 = 11 by integer division, plus m_more_than_screen 1 = 12 cells per side.
        x_cell_num = (Mathf.CeilToInt(temp_x * m_camera.orthographicSize / CellWidth) + 1) / 2 + m_more_than_screen;
        y_cell_num = (Mathf.CeilToInt(temp_y * m_camera.orthographicSize / CellHeight) + 1) / 2 + m_more_than_screen;
    }

    //坐标转镜头下的localpos
    public Vector3 CoordToLocalPos(Vector3 camera_coordinate)
    {
        return CoordToLocalPos(camera_coordinate.x, camera_coordinate.y, camera_coordinate.z);
    }

    //坐标转镜头下的localpos
    public Vector3 CoordToLocalPos(float x, float y, float z = 0)
    {
        // Y grows downward in coordinates, so (3, 2) with 60x20 cells becomes local (180, -40, z).
        return new Vector3(x * CellWidth, -y * CellHeight, z);
    }

    //localpos转坐标
    public Coord LocalPosToCoord(Vector3 localpos)
    {
        Coord coord = new Coord();
        // The int cast truncates toward zero, so x -30 gives -0.5 and becomes 0, while
        // GetScreenCenter rounds instead.
        coord.m_x = (int)(localpos.x / CellWidth);
        coord.m_y = (int)(-localpos.y / CellHeight);
        return coord;
    }

    //计算CELL的显示
    public void CalCellByCamera()
    {
        //判断镜头是否有移动过
        if (m_camera_trans.localPosition != Vector3.zero && lastCameraPos == m_camera_trans.localPosition)
        {
            return;
        }
        //更新镜头位置
        lastCameraPos = m_camera_trans.localPosition;

        //取得当前镜头中心点处的坐标
        Coord cur_camera_center = GetScreenCenter();
        //计算镜头最大显示范围
        Coord min = new Coord();
        Coord max = new Coord();

        min.m_x = cur_camera_center.m_x - x_cell_num;
        min.m_y = cur_camera_center.m_y - y_cell_num;
        max.m_x = cur_camera_center.m_x + x_cell_num;
        max.m_y = cur_camera_center.m_y + y_cell_num;

        // Out-of-range blocks go to the free pool only if they have a CellControl whose CanReuse
        // is true; other blocks stay registered even when off screen.
        foreach (KeyValuePair<string, GameObject> item in m_map_block_hash)
        {
            Coord coord = NameToCoord(item.Key);
            //超出显示范围的块
            if (coord.m_x < min.m_x || coord.m_x > max.m_x || coord.m_y < min.m_y || coord.m_y > max.m_y)
            {
                CellControl ctl = item.Value.GetComponent<CellControl>();
                if (ctl != null && ctl.CanReuse())
                {
                    m_free_block_hash.Add(item.Key, item.Value);
                }
            }
        }

        // Removal happens in a separate loop because a Dictionary cannot be modified while it is
        // being enumerated.
        foreach (KeyValuePair<string, GameObject> item in m_free_block_hash)
        {
            //防止小块对象在（CELL大更新的块队列里）
            if (m_map_block_hash.ContainsKey(item.Key))
            {
                m_map_block_hash.Remove(item.Key);
            }
        }
        for (int x = min.m_x; x <= max.m_x; x++)
        {
            for (int y = min.m_y; y <= max.m_y; y++)
            {
                // When m_use_valid_check is on, it replaces the parity test. Parity then applies
                // only without it.
                if (m_use_valid_check)
                {
                    if (!MdUtil.CheckCoordVaild(x, y, true))
                        continue;
                }
                else if (m_use_parity_check && ((x + y) % 2 != 0))
                {
                    continue;
                }
                string name = CoordToName(x, y);
                if (!m_map_block_hash.ContainsKey(name))
                {
                    if (m_free_block_hash.Count != 0)
                    {
                        // A free block that used to hold this same name is preferred, so
                        // MapUnderControl sees an unchanged name and can skip rebuilding its
                        // content.
                        if (m_free_block_hash.ContainsKey(name))
                        {
                            cur_map_block = m_free_block_hash[name];
                            m_free_block_hash.Remove(name);
                        }
                        else
                        {
                            //取得一个废弃的块的名称
                            string last_name = string.Empty;
                            // Otherwise the first block the enumeration yields is taken, whatever
                            // its old position.
                            foreach (KeyValuePair<string, GameObject> item in m_free_block_hash)
                            {
                                cur_map_block = item.Value;
                                last_name = item.Key;
                                break;
                            }
                            m_free_block_hash.Remove(last_name);
                        }
                    }
                    else
                    {
                        // New instances are created only when the free pool is empty, and they get
                        // CellControl.Init once here.
                        cur_map_block = (GameObject)Instantiate(m_map_block);
                        CellControl ctl = cur_map_block.GetComponent<CellControl>();
                        if (ctl != null)
                        {
                            ctl.Init();
                        }
                        cur_map_block.transform.parent = m_map_block_parent;
                        Util.SetLayer(cur_map_block, m_map_block_parent.gameObject.layer);
                        cur_map_block.transform.localScale = Vector3.one;
                    }
                    cur_map_block.transform.localPosition = CoordToLocalPos(x, y);
                    // The name is the block's coordinate key, and MapUnderControl reads its
                    // coordinate back from this name.
                    cur_map_block.name = name;
                    m_map_block_hash.Add(name, cur_map_block);
                    m_need_change_list.Add(cur_map_block);
                }
            }
        }
        // Runs SetMapBlock on every block placed in this pass. Free blocks left unused keep their
        // old position and name.
        UpdateMapCell();
    }

    /// <summary>
    /// Caches the GetComponent result for each block GameObject, and entries are never removed.
    /// </summary>
    private Dictionary<GameObject, CellControl> m_ctl_dic = new Dictionary<GameObject, CellControl>();

    public void UpdateMapCell()
    {
        CellControl ctl = null;
        for (int i = 0, count = m_need_change_list.size; i < count; i++)
        {
            if (m_ctl_dic.ContainsKey(m_need_change_list[i]))
            {
                ctl = m_ctl_dic[m_need_change_list[i]];
            }
            else
            {
                ctl = m_need_change_list[i].GetComponent<CellControl>();
                m_ctl_dic.Add(m_need_change_list[i], ctl);
            }

            // Passes false, so a control may skip work when its name and state are unchanged.
            ctl.SetMapBlock(false);
        }
        m_need_change_list.Clear();
    }

    /// <summary>
    /// Uses the validated, clamped centre from GetCurCameraCenter rather than the raw screen
    /// centre, and returns null if no block is registered there.
    /// </summary>
    public GameObject GetCenterChild()
    {
        Coord coord = GetCurCameraCenter();
        string name = CoordToName(coord.m_x, coord.m_y);
        if (m_map_block_hash.ContainsKey(name))
        {
            return m_map_block_hash[name];
        }
        return null;
    }

    /// <summary>
    /// Only registered blocks are touched; need_clear calls ClearMapBlock before SetMapBlock, and
    /// force_refresh is passed straight through.
    /// </summary>
    public void UpdateAllWorldMap(bool need_clear = false, bool force_refresh = false)
    {
        CellControl ctl = null;
        foreach (KeyValuePair<string, GameObject> item in m_map_block_hash)
        {
            ctl = item.Value.GetComponent<CellControl>();
            if (ctl != null)
            {
                if (need_clear)
                {
                    ctl.ClearMapBlock();
                }
                ctl.SetMapBlock(force_refresh);
            }
        }
    }

    /// <summary>
    /// Entries must use the "x,y" key format; names of blocks not currently registered are ignored.
    /// </summary>
    public void UpdateBlockList(List<string> block_list, bool force_update = false)
    {
        for (int i = 0; i < block_list.Count; i++)
        {
            if (m_map_block_hash.ContainsKey(block_list[i]))
            {
                CellControl ctl = m_map_block_hash[block_list[i]].GetComponent<CellControl>();
                if (force_update)
                {
                    ctl.ClearMapBlock();
                }
                ctl.SetMapBlock(false);
            }
        }
    }

    public Coord GetCurCameraCenter()
    {
        return GetCameraCenter(true);
    }

    //拖拽过程中的屏幕中心
    private Coord GetScreenCenter()
    {
        // Rounds to the nearest cell, e.g. localPosition (130, -60) with 60x20 cells gives (2, 3).
        m_x_axis = Mathf.RoundToInt(m_camera_trans.localPosition.x / CellWidth);
        m_y_axis = Mathf.RoundToInt(-m_camera_trans.localPosition.y / CellHeight);
        return new Coord(m_x_axis, m_y_axis);
    }

    //拖拽结束时屏幕中心
    private Coord GetCameraCenter(bool valid)
    {
        m_x_axis = Mathf.RoundToInt(m_camera_trans.localPosition.x / CellWidth);
        // Adds 1 to y before rounding, so the same (130, -60) gives y = 4 here.
        m_y_axis = Mathf.RoundToInt(-m_camera_trans.localPosition.y / CellHeight + 1);

        // With valid set, an invalid coordinate has x shifted by one, and then x is clamped to
        // 1..500 and y to 1..1200.
        if (valid)
        {
            if (!MdUtil.CheckCoordVaild(m_x_axis, m_y_axis, true))
            {
                m_x_axis += 1;
            }

            m_x_axis = Mathf.Clamp(m_x_axis, 1, 500);
            m_y_axis = Mathf.Clamp(m_y_axis, 1, 1200);
        }
        return new Coord(m_x_axis, m_y_axis);
    }

    public Vector3 GetCurCameraLocalPos()
    {
        return m_camera_trans.localPosition;
    }

    public void SelectCenterChild()
    {
        GameObject child_object = GetCenterChild();
        if (child_object != null)
        {
            Hashtable table = new Hashtable();
            table.Add("block", child_object);

            // Listeners receive the block GameObject under the "block" key.
            MsgManager.Broadcast(MsgHelper.Action("WorldMap", "action_block_click"), table);
        }
    }

    public GameObject GetBlock(Coord coord)
    {
        string name = CoordToName(coord.m_x, coord.m_y);
        if (m_map_block_hash.ContainsKey(name))
        {
            return m_map_block_hash[name];
        }
        return null;
    }

    private static System.Text.StringBuilder s_fast_coord = new System.Text.StringBuilder(20);
    public static string CoordToName(int x, int y)
    {
        // Reuses one static builder by resetting its length, and returns a fresh string, e.g. (12,
        // -3) gives "12,-3".
        s_fast_coord.Length = 0;
        s_fast_coord.Append(x);
        s_fast_coord.Append(',');
        s_fast_coord.Append(y);
        return s_fast_coord.ToString();
    }

    public static Coord NameToCoord(string name)
    {
        Coord coord = new Coord();
        // Null, empty or text without exactly one comma leaves a new Coord unchanged; a part that
        // fails TryParse becomes 0, so "7,x" gives (7, 0).
        if (!string.IsNullOrEmpty(name))
        {
            string[] arrs = name.Split(',');
            if (arrs.Length == 2)
            {
                int.TryParse(arrs[0], out coord.m_x);
                int.TryParse(arrs[1], out coord.m_y);
            }
        }
        return coord;
    }
}
