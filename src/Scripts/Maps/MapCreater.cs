/*
 * Holds the static terrain map as a flat byte array and answers tile questions from it.
 * RequestMapSeeds asks the static-data service for the lake data. On success, Parse fetches the
 * matching table, copies its bytes into the array and broadcasts an update so views refresh. The
 * lookups check the coordinates first, then work out a byte position from x and y and take bit
 * fields from that byte. GetSpriteName turns the type and layer id into a sprite name of the form
 * 0-<type>-<id>.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class MapCreater
{
    /// <summary>
    /// Shared map buffer for every static method. LoadMap overwrites it from the front, and Clear
    /// zeroes it.
    /// </summary>
    static byte[] m_map_bytes = new byte[600000];   // 500 * 500 个地块

    /// <summary>
    /// Sets every byte to 0. Call it before a smaller load if stale tail bytes from an earlier map
    /// must not stay behind.
    /// </summary>
    public static void Clear()
    {
        // 写死 优化代码速度
        for (int i = m_map_bytes.Length - 1; i >= 0; i--)
            m_map_bytes[i] = 0;
    }

    /// <summary>
    /// Returns -1 when the coordinates fail the check, otherwise the tile type from the high four
    /// bits of its byte.
    /// </summary>
    public static int GetTileTypeByPos(int x, int y)
    {
        if (MdUtil.CheckCoordVaild(x, y, false))
        {
            return GetUnitType(m_map_bytes, x, y);
        }

        return -1;
    }

    //根据所在位置获得对应小编号
    public static string GetSpriteName(LayerType layerType, int x, int y)
    {
        // Returns an empty name for invalid coordinates, for type and layer pairs not listed
        // below, and for id 0 on any type except WATER_PLAIN.
        string ret = string.Empty;

        if (!MdUtil.CheckCoordVaild(x, y, true))
        {
            return ret;
        }

        int unit_type = GetUnitType(m_map_bytes, x, y);

        if (layerType == LayerType.Outside)
        {
            int id = GetUnitOutsideId(m_map_bytes, x, y);
            if (unit_type == (int)GroundType.WATER_PLAIN)
            {
                // On the outer layer a WATER_PLAIN tile is drawn with TERRAINPLAIN sprites; the
                // other listed types use their own type.
                ret = GetSpriteName((int)GroundType.TERRAINPLAIN, id);
            }
            else if (unit_type == (int)GroundType.SWAMP ||
                unit_type == (int)GroundType.GRASS ||
                unit_type == (int)GroundType.MONUMENT)
            {
                ret = GetSpriteName(unit_type, id);
            }
            else if (unit_type == (int)GroundType.TERRAINPLAIN)
            {
                ret = GetSpriteName(unit_type, id);
            }
        }
        else if (layerType == LayerType.Middle)
        {
            int id = GetUnitMiddleId(m_map_bytes, x, y);
            if (unit_type == (int)GroundType.WATER_PLAIN ||
                unit_type == (int)GroundType.GRASS ||
                unit_type == (int)GroundType.WATER_SWAMP ||
                unit_type == (int)GroundType.BEACH)
            {
                ret = GetSpriteName(unit_type, id);
            }
            else if (unit_type == (int)GroundType.SWAMP ||
                unit_type == (int)GroundType.MONUMENT)
            {
                // On the middle layer, SWAMP and MONUMENT tiles borrow the GRASS sprite set.
                ret = GetSpriteName((int)GroundType.GRASS, id);
            }
        }
        else if (layerType == LayerType.Inside)
        {
            int id = GetUnitInsideId(m_map_bytes, x, y);
            // On the inner layer every tile is drawn with the WATER sprite set, whatever its type.
            ret = GetSpriteName((int)GroundType.WATER, id);
        }
        return ret;
    }

    //请求地图种子
    public static void RequestMapSeeds()
    {
        // Sends a getdata request to the static-data host. key0 names the data set and key1 gives
        // the server map id. Parse runs on success.
        MdNetParam param = new MdNetParam(Const.s_static_url, "getdata", 5, false, true);

        int map_id = MapModel.GetMapSvrId();
        param.AddParam("key0", "all_lake");
        param.AddParam("key1", map_id);

        param.m_fail_callback = MapSeedsFailCallBack;
        param.m_suc_callback = Parse;

        NetProtocol.AsyncRequest(param);
    }

    /// <summary>
    /// Failure does nothing, so the map bytes keep whatever was loaded before.
    /// </summary>
    static void MapSeedsFailCallBack(NetParam param)
    {
    }

    /// <summary>
    /// Runs as the success callback and can also be called with no argument. The table name is
    /// built from the map id; for example, map id 3 gives op_3_all_lake. A missing table or byte
    /// array returns without touching the buffer.
    /// </summary>
    public static void Parse(NetParam param = null)
    {
        int mapId = MapModel.GetMapSvrId();
        string name = "op_" + mapId + "_all_lake";
        DataTable table = DataManager.GetTable(name);

        if (table == null || table.m_byte_data == null)
        {
            return;
        }

        // Copies the bytes into the buffer before the broadcast, so listeners read the new map.
        LoadMap(table.m_byte_data);

        //重新刷新
        MsgManager.Broadcast("data:action_svr_lake_update", new Hashtable());   
    }

    //判断是否为水平原
    public static bool CheckIsWaterPlain(int x, int y)
    {
        if (MdUtil.CheckCoordVaild(x, y, true) && GetUnitType(m_map_bytes, x, y) == (int)GroundType.WATER_PLAIN)
        {
            return true;
        }

        return false;
    }

    //判断是否为水泽地
    public static bool CheckIsWaterSwamp(int x, int y)
    {
        if (MdUtil.CheckCoordVaild(x, y, true) && GetUnitType(m_map_bytes, x, y) == (int)GroundType.WATER_SWAMP)
        {
            return true;
        }
        return false;
    }

    //获取周围坐标
    public static Coord GetTileOffsetCoord(int m_x, int m_y, WaterOffset pos)
    {
        // Offsets along x are 2 and diagonal offsets are 1 on each axis. For example, (10, 10)
        // gives left (8, 10) and top_right (11, 9). An unknown value gives (0, 0).
        switch (pos)
        {
            case WaterOffset.left:
                return new Coord(m_x - 2, m_y);
            case WaterOffset.top_left:
                return new Coord(m_x - 1, m_y - 1);
            case WaterOffset.top:
                return new Coord(m_x, m_y - 2);
            case WaterOffset.top_right:
                return new Coord(m_x + 1, m_y - 1);
            case WaterOffset.right:
                return new Coord(m_x + 2, m_y);
            case WaterOffset.bottom_right:
                return new Coord(m_x + 1, m_y + 1);
            case WaterOffset.bottom:
                return new Coord(m_x, m_y + 2);
            case WaterOffset.bottom_left:
                return new Coord(m_x - 1, m_y + 1);
            default:
                return new Coord(0, 0);
        }
    }

    static bool LoadMap(byte[] data)
    {
        // Copies data.Length bytes from the front. Bytes past that keep their old values, and
        // input longer than the buffer makes Array.Copy throw.
        Array.Copy(data, m_map_bytes, data.Length);

        return true;
    }

    public enum WaterOffset
    {
        left = 0,
        top_left = 1,
        top = 2,
        top_right = 3,
        right = 4,
        bottom_right = 5,
        bottom = 6,
        bottom_left = 7
    }

    // 获取坐标周围坐标列表
    static List<Coord> GetAroundCoordList(Coord coord)
    {        
        List<Coord> ret = new List<Coord>();
        // Odd values 1, 3, 5 and 7 pick only the four diagonal neighbours; coordinates that fail
        // the check are left out.
        for (int i = 1; i < 8; i+=2)
        {
            Coord around_coord = GetTileOffsetCoord(coord.m_x, coord.m_y, (WaterOffset)i);
            if (MdUtil.CheckCoordVaild(around_coord.m_x, around_coord.m_y, false))
            {
                ret.Add(around_coord);
            }
        }
        return ret;
    }

    /// 取得地块信息
    static int GetUnitType(byte[] bytes, int x, int y)
    {
        int ret = 0;

        // Each row is 500 bytes, and a pair of columns shares one byte: (x + 1) % 2 subtracts 1
        // for even x. For example, (1, 1) and (2, 1) both give 0, while (3, 2) gives 2 + 500 =
        // 502. The type is the high four bits of that byte.
        int index = (x - 1) + (y - 1) * 500;
        index -= ((x + 1) % 2);
        ret = bytes[index] >> 4;

        return ret;
    }

    //获取最外层
    static int GetUnitOutsideId(byte[] bytes, int x, int y)
    {
        int ret = 0;

        // Uses the same byte as GetUnitType; the outer layer id is its low four bits.
        int index = (x - 1) + (y - 1) * 500;
        index -= ((x + 1) % 2);
        ret = bytes[index] & 0xF;

        return ret;
    }

    //获取中间层
    static int GetUnitMiddleId(byte[] bytes, int x, int y)
    {
        int ret = 0;

        // Uses the byte just after the type byte; for example, (1, 1) and (2, 1) both give 1. The
        // middle layer id is the value shifted right by 2, so its upper six bits.
        int index = (x) + (y - 1) * 500;
        index -= ((x + 1) % 2);
        ret = bytes[index] >> 2;

        return ret;
    }

    //获取最里层
    static int GetUnitInsideId(byte[] bytes, int x, int y)
    {
        int ret = 0;

        // Uses the same byte as the middle layer; the inner layer id is its lowest two bits.
        int index = (x) + (y - 1) * 500;
        index -= ((x + 1) % 2);
        ret = bytes[index] & 0x3;

        return ret;
    }

    //获得唯一ID
    public static int GetSeed(int x, int y)
    {

        // Uses the same position as the middle and inner layers and mixes three bytes with weights
        // 2, 3 and 5. For example, (3, 1) gives position 3, so the result is bytes[3] * 2 +
        // bytes[1] * 3 + bytes[1] * 5.
        int index = (x) + (y - 1) * 500;
        index -= ((x + 1) % 2);
        return m_map_bytes[index] * 2 + m_map_bytes[index / 2] * 3 + m_map_bytes[index / 3] * 5;
    }

    //把水泽地大编号转换为对应小编号(都是从1开始的)
    static int LakeSpriteIdToIdx(int id)
    {
        // Reverses LakeIdxToSpriteId: each hundred counts as 15. For example, 102 gives 1 * 15 + 2
        // = 17.
        int index = (id / 100) * 15 + (id % 100);
        return index;
    }

    //把水泽小编号转换为大编号
    static int LakeIdxToSpriteId(int idx)
    {
        // Splits an index into groups of 15. For example, 17 gives (17 / 15) * 100 + 17 % 15 =
        // 102.
        int id = (idx / 15) * 100 + (idx % 15);
        return id;
    }

    //根据大编号和type获取图片编号
    static string GetSpriteName(int type, int id)
    {
        // Id 0 means no sprite for every type except WATER_PLAIN, whose id is converted and used
        // even when it is 0.
        if (id == 0 && type != (int)GroundType.WATER_PLAIN)
        {
            return string.Empty;
        }

        if (type == (int)GroundType.WATER_PLAIN)
        {
            id = LakeIdxToSpriteId(id);
        }

        string name = "0-" + type + "-" + id; ;

        return name;
    }
}
