/*
 * Builds a staggered grid of cell objects and converts between cell ids, row/column coordinates
 * and local positions. Init must run before CalCell, which lays out a diamond of cloned blocks and
 * fills the id-to-object dictionary. MoveTo, GetCenterChild and UpdateAllWorldMap then read that
 * dictionary. The static helpers use the same id packing and row stagger, with the Const cell
 * size, to find footprints, borders, spawn points and distances.
 */
using System.Collections.Generic;
using UnityEngine;

public class FreeMapCreate : MonoBehaviour {
    private Transform m_map_block_parent;
    private GameObject m_map_block;

    private Transform m_root;

    private int m_cell_width = Const.FREE_MAP_WIDTH;
    private int m_cell_height = Const.FREE_MAP_HEIGHT;
    private int m_x_cell_num;
    private int m_y_cell_num;
    private GameObject cur_map_block;

    /// <summary>
    /// Keyed by packed id from CoordToId; CalCell fills it, and Add throws if two cells produce the
    /// same id.
    /// </summary>
    private Dictionary<int, GameObject> m_map_block_hash = new Dictionary<int, GameObject>();


    public FreeMapCreate () {
    }
    private static int MAX_SIZE = 1000;
    /// <summary>
    /// The row count is twice size, so the grid spans size columns and 2*size rows before CalCell
    /// trims it to a diamond.
    /// </summary>
    public void Init (Transform cur_parent, GameObject instant_block, int size, int cell_width, int cell_height) {
        m_cell_width = cell_width;
        m_cell_height = cell_height;

        m_map_block_parent = cur_parent;
        m_map_block = instant_block;
        m_root = this.transform;
        m_x_cell_num = size;
        //y轴
        m_y_cell_num = 2 * size;
    }

    /// <summary>
    /// Coordinate (1,1) maps to the origin and even rows shift right by half a cell. With width 100
    /// and height 50, (3,2) gives (250,-50,0).
    /// </summary>
    public Vector3 IdToPos (int id) {
        Coord coord = IdToCoord (id);
        int offset = (coord.m_y % 2 == 0) ? m_cell_width / 2 : 0;
        return new Vector3 ((coord.m_x - 1) * m_cell_width + offset, -(coord.m_y - 1) * m_cell_height, 0);
    }

    /// <summary>
    /// Inverse of IdToPos using truncation: (250,-50) gives row 50/50+1=2, offset 50, column
    /// 200/100+1=3, so (3,2).
    /// </summary>
    public int PosToId (float x, float y) {
        int m_y = (int) (-y);
        m_y = m_y / (m_cell_height) + 1;
        int offset = (m_y % 2 == 0) ? m_cell_width / 2 : 0;
        int m_x = (int) ((x - offset) / m_cell_width) + 1;
        return CoordToId (m_x, m_y);
    }
    /// <summary>
    /// Snaps a point to the nearest cell centre. Row index y_l is one less than the coordinate row,
    /// hence the (y_l+1) parity test. With width 100 and height 50, (130,-60) gives y_l=2, no
    /// offset, x=100, result (100,-100).
    /// </summary>
    public Vector3 FormatLocation (float x_l, float y_l) {
        y_l = Mathf.CeilToInt (-y_l / m_cell_height);
        int offset = ((y_l + 1) % 2 == 0) ? m_cell_width / 2 : 0;
        x_l = Mathf.RoundToInt ((x_l - offset) / m_cell_width) * m_cell_width + offset;
        return new Vector3 (x_l, -y_l * m_cell_height, 0);
    }

    /// <summary>
    /// Scans row by row between the snapped corners m_zero and max_pos. For each candidate it keeps
    /// the cell only if its x lies within a width that shrinks with the row's distance from row 0,
    /// which yields the diamond.
    /// </summary>
    public void CalCell () {
        //交错的offset
        int col_offset = 0;

        float x_loca = 0f; //枚举的x，y
        float y_loca = 0f;
        //center的x,y
        float x_c = m_x_cell_num / 2f;
        float y_c = m_y_cell_num / 2f;

        // Corners are snapped with FormatLocation so scan positions fall on cell centres.
        Vector2 m_zero = FormatLocation (-(x_c + 1) * m_cell_width, y_c * m_cell_height);
        Vector2 max_pos = FormatLocation (x_c * m_cell_width, -(y_c - 2) * m_cell_height);

        m_map_block_hash.Clear ();

        int loop = 1;
        int colume = 0;

        // loop counts columns in the current row. When x passes max_pos.x the row advances and
        // loop resets to 0, which the loop increment turns into 1.
        for (; ; loop++) {
            x_loca = (loop * m_cell_width + m_zero.x);
            if (x_loca <= max_pos.x) {
                y_loca = -colume * m_cell_height + m_zero.y;
                // The stagger sign depends on the parity of the starting row, so alternate rows
                // line up with the half-cell offset used by PosToId.
                if (((int) m_zero.y / m_cell_height) % 2f == 0) {
                    col_offset = (colume + 1) % 2 == 0 ? -m_cell_width / 2 : 0;
                } else {
                    col_offset = (colume + 1) % 2 == 0 ? m_cell_width / 2 : 0;
                }
                x_loca += col_offset;
                int id = this.PosToId (x_loca, y_loca);
                Coord _c = IdToCoord (id);
                // Row 0 allows m_x_cell_num cells and each step away from it removes one, trimming
                // both sides symmetrically.
                int x_num = m_x_cell_num - Mathf.Abs (_c.m_y);
                if (x_loca <= 0) {
                    if (Mathf.Abs (x_loca) > x_num / 2f * m_cell_width)
                        continue;
                } else {
                    if (x_loca >= x_num / 2f * m_cell_width)
                        continue;
                }

                cur_map_block = GameObject.Instantiate (m_map_block);
                var cell_control = cur_map_block.GetComponent<FreeCellControl>();
                // Init is called before parenting and positioning; the block is then set to the
                // parent's layer and to unit scale.
                if (cell_control!=null)  {
                    cell_control.Init();
                }
                cur_map_block.transform.parent = m_map_block_parent;
                Util.SetLayer (cur_map_block, m_map_block_parent.gameObject.layer);
                cur_map_block.transform.localScale = Vector3.one;
                // Rounding keeps cells on whole units; the object name is its id, matching the
                // dictionary key.
                cur_map_block.transform.localPosition = new Vector3 (Mathf.RoundToInt (x_loca), Mathf.RoundToInt (y_loca), 0);
                cur_map_block.name = id.ToString ();
                m_map_block_hash.Add (id, cur_map_block);
            } else {
                colume++;
                loop = 0;
                y_loca = -colume * m_cell_height + m_zero.y;
                if (y_loca < max_pos.y)
                    break;
            }
        }

        // Runs SetMapBlock on every created cell once the whole grid exists.
        UpdateAllWorldMap ();
    }

    //move self to a position(move the center to the pos )
    public void MoveTo (Vector3 pos) {
        GameObject tmp_go = GetCenterChild ();
        if (tmp_go == null) {
            Debug.LogError ("[MoveTo]: center child is null!");
            return;
        }
        // Shifts the root so the centre block ends up at pos; this needs CalCell to have created
        // coordinate (0,0).
        m_root.localPosition = pos - tmp_go.transform.localPosition;
    }

    public Transform Root () {
        return m_root;
    }

    //return null if not get
    public GameObject GetCenterChild () {
        // Coordinate (0,0) packs to id 0.
        int id = CoordToId (0, 0);
        if (m_map_block_hash.ContainsKey (id)) {
            return m_map_block_hash[id];
        } else
            return null;
    }

    public void UpdateAllWorldMap () {
        FreeCellControl _cell_control = null;
        foreach (KeyValuePair<int, GameObject> _pair in m_map_block_hash) {
            _cell_control = _pair.Value.GetComponent<FreeCellControl> ();
            if (_cell_control != null) {
                _cell_control.SetMapBlock ();
            }
        }
    }

    public Dictionary<int, GameObject> GetObject () {
        return m_map_block_hash;
    }

    //获取锚点
    public static int CoordToId (int x, int y) {
        x = x >= 0 ? x * MAX_SIZE * 10 : (MAX_SIZE - x) * MAX_SIZE * 10;
        y = y >= 0 ? y : MAX_SIZE - y;
        return x + y;
    }

    /// <summary>
    /// Reverses CoordToId: a part above 1000 becomes 1000 minus it, so 1002 returns -2.
    /// </summary>
    public static Coord IdToCoord (int id) {
        int x = id / (MAX_SIZE * 10);
        int y = id % (MAX_SIZE * 10);
        x = x <= MAX_SIZE ? x : MAX_SIZE - x;
        y = y <= MAX_SIZE ? y : MAX_SIZE - y;
        return new Coord (x, y);
    }

    public static Vector3 IdToPos (int id, int cell_width, int cell_height) {
        Coord coord = IdToCoord (id);
        int offset = (coord.m_y % 2 == 0) ? cell_width / 2 : 0;
        return new Vector3 ((coord.m_x - 1) * cell_width + offset, -(coord.m_y - 1) * cell_height, 0);
    }

    /// <summary>
    /// Unlike the instance version, this one uses ceiling for the row and rounding for the column.
    /// </summary>
    public static int PosToId (float x, float y, int cell_width, int cell_height) {
        int m_y = Mathf.CeilToInt (-y);
        m_y = m_y / (cell_height) + 1;
        int offset = (m_y % 2 == 0) ? cell_width / 2 : 0;
        int m_x = Mathf.RoundToInt ((x - offset) / cell_width) + 1;
        return CoordToId (m_x, m_y);
    }

    //直接传入id，size和方位信息，得到一个出生点位置
    public static Vector3 GetBornPos (int id, int size, int direction = 0) {
        Vector3 center_pos = IdToPos (id, Const.FREE_MAP_WIDTH, Const.FREE_MAP_HEIGHT);
        float offset_x = (size * Const.FREE_MAP_WIDTH) / 4f;
        float offset_y = (size * Const.FREE_MAP_HEIGHT) / 2f;
        Vector3 tmp_pos = center_pos;
        switch (direction) {
            case 0: //右下
                tmp_pos += new Vector3 (offset_x, -offset_y, 0);
                break;
            case 1: //左下
                tmp_pos += new Vector3 (-offset_x, -offset_y, 0);
                break;
            case 2: //右上
                tmp_pos += new Vector3 (offset_x, offset_y, 0);
                break;
            case 3: //左上
                tmp_pos += new Vector3 (-offset_x, offset_y, 0);
                break;
            default:
                break;
        }
        if (size % 2 == 0) {
            tmp_pos += Vector3.right * (Const.FREE_MAP_WIDTH / 2);
        }
        return tmp_pos;
    }

    //获取两个id之间的距离
    public static int GetDistance (int id_x, int id_y) {
        Vector3 _pos_x = IdToPos (id_x, Const.FREE_MAP_WIDTH, Const.FREE_MAP_HEIGHT);
        Vector3 _pos_y = IdToPos (id_y, Const.FREE_MAP_WIDTH, Const.FREE_MAP_HEIGHT);
        return (int) (_pos_x - _pos_y).magnitude;
    }

    //获取范围内的格子的真实id
    public static List<int> GetAllCoords (int center, int size) {
        Coord parent_coord = IdToCoord (center);
        List<int> result = new List<int> ();
        int x_left = 0;
        if (size == 1) {
            result.Add (center);
            return result;
        } else if (size % 2 == 0) {
            x_left = parent_coord.m_x - (size / 2 - 1);
        } else {
            x_left = parent_coord.m_x - (size / 2);
        }

        for (int i = size; i > 0; i--) {
            // The half-cell stagger moves each row's left edge by (size-i)/2, rounded up when the
            // centre row is even.
            int _tmp_l = parent_coord.m_y % 2 != 0 ? (size - i) / 2 : Mathf.CeilToInt ((size - i) / 2f);
            int _tmp_x = x_left + _tmp_l;
            int _tmp_y = parent_coord.m_y + (size - i);
            for (int j = 0; j < i; j++) {
                result.Add (CoordToId (_tmp_x + j, _tmp_y));
            }

            if (size - i != 0) {
                _tmp_y = parent_coord.m_y - (size - i);
                for (int j = 0; j < i; j++) {
                    result.Add (CoordToId (_tmp_x + j, _tmp_y));
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Walks the same rows as GetAllCoords but keeps only each row's first and last cell.
    /// Single-cell tip rows are added once. The lists are joined as tl, reversed br, tr, reversed
    /// bl, so the ids run in one continuous loop around the footprint's edge.
    /// </summary>
    public static List<int> GetBorderCoords (int center, int size) {
        Coord parent_coord = IdToCoord (center);
        List<int> result = new List<int> ();

        List<int> tl = new List<int> ();
        List<int> tr = new List<int> ();
        List<int> br = new List<int> ();
        List<int> bl = new List<int> ();

        int x_left = 0;
        if (size == 1) {
            result.Add (center);
            return result;
        } else if (size % 2 == 0) {
            x_left = parent_coord.m_x - (size / 2 - 1);
        } else {
            x_left = parent_coord.m_x - (size / 2);
        }
        for (int i = size; i > 0; i--) {
            int _tmp_l = parent_coord.m_y % 2 != 0 ? (size - i) / 2 : Mathf.CeilToInt ((size - i) / 2f);
            int _tmp_x = x_left + _tmp_l;
            int _tmp_y = parent_coord.m_y + (size - i);
            tl.Add (CoordToId (_tmp_x, _tmp_y));
            if (i > 1) {
                br.Add (CoordToId (_tmp_x + (i - 1), _tmp_y));
            }
            if (size - i != 0) {
                _tmp_y = parent_coord.m_y - (size - i);
                bl.Add (CoordToId (_tmp_x, _tmp_y));
                if (i > 1) {
                    tr.Add (CoordToId (_tmp_x + (i - 1), _tmp_y));
                }
            }
        }

        result.AddRange (tl);
        br.Reverse ();
        result.AddRange (br);
        result.AddRange (tr);
        bl.Reverse ();
        result.AddRange (bl);

        return result;
    }
}
