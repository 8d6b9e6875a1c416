/*
 * Keeps the client's cache of world map tiles and of other players' marches for one map server,
 * and turns server replies into MapTileBase values for the view. Request or RequestSyncData splits
 * a visible rectangle into 10 by 10 blocks and asks only for blocks not yet stamped in
 * m_block_had_load. Save stores a full reply per block and stamps it, while Merge applies pushed
 * partial updates. GetTile reads the per-block cache and falls back to a tile built locally from
 * MapCreater. Every tile added, replaced or dropped lands in m_changed_map_dict for callers to
 * poll and clear, and a timer removes marches once they end so their blocks are fetched again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// All state and methods are static, so one map model serves the whole client; switching servers
/// goes through SetMapSvrId, which wipes every cache through Init.
/// </summary>
public class MapModel
{
    // server types of a world map tile (MapTileBase.m_server_type), SVR_WILD_TYPE's: WorldmapTile shows 0, 1, 2, 8, 10, 11,
    // WorldmapTileCtl.CheckTileType hands 3 and 9 to MapMonster, 4 and 6 to MapNest
    public enum ServerMapTileType
    {
        /// <summary>
        /// Members carry explicit values with gaps at 5 and 7, so casting an int of 5 or 7 yields a
        /// value with no named member.
        /// </summary>
        TILE = 0,
        CITY_TILE = 1,
        SUPER_TILE = 2,
        MONSTER = 3,
        BEAST_TILE = 4,
        VOLCANO_BEAST_TILE = 6,
        KING_TILE = 8,
        WORLD_BOSS_MONSTER = 9,
        WAR = 10,
        MAILCITY_TILE = 11,
    }

    // 已请求/制造/经过的地区[请求服务器+本地制造]
    static private Dictionary<int, long> m_block_had_load = new Dictionary<int, long>();


    // 本地地图地块缓存
    private static Hashtable m_block_cache;


    // 当前屏幕最近的上次矩形范围[做滑动缓冲]
    static private MapArea m_last_area;


    // 自己的行军[活动+建城]地图数据
    static private Dictionary<long, ActionDetail> m_map_task_hash = new Dictionary<long, ActionDetail>();


    /// <summary>
    /// Position value stored by SetCurCenterPos and returned by GetCurCenterPos; nothing else in
    /// this class reads it, and neither Init nor ClearCache resets it.
    /// </summary>
    static int m_cur_center_pos = 0;
    // 特殊地块
    static private Dictionary<int, int> m_special_tile_block;
    /// <summary>
    /// Tile id to the newest version of each tile added, replaced or removed since the last
    /// ClearChangedMapDict; a removed tile is stored with its last cached value so callers still
    /// know which position to redraw.
    /// </summary>
    static private Dictionary<int, MapTileBase> m_changed_map_dict = new Dictionary<int, MapTileBase>();

    // 服务器[使用地图的影响范围]
    static private int m_svr_id;
    /// <summary>
    /// Kept apart from m_svr_id: only CurrMapSvrId reads and writes it, while Request, Save, Merge
    /// and LocalMapTile all use m_svr_id.
    /// </summary>
    static private int m_map_svr_id;
    /// <summary>
    /// Resets every cache for a fresh map. It must run before Request, Save, Merge or GetTile,
    /// because m_block_cache and m_special_tile_block are only created here and those methods use
    /// them without null checks. It always returns 0.
    /// </summary>
    static public int Init()
    {
        MapArea a0 = default(MapArea);
        m_last_area = a0;
        // A new dictionary is made here even though ClearCache below would empty it; ClearCache
        // skips null fields, so on the first call this line is what creates it.
        m_special_tile_block = new Dictionary<int, int>();

        //reset map cache
        m_block_cache = new Hashtable();

        // Empties the load stamps, marches and changed-tile list, which are created at their
        // declarations and would otherwise survive from the previous server.
        ClearCache();

        // reset last eliminate time
        m_last_eliminate_time = 0f;

        // Drops the procedural map data; SetMapSvrId calls MapCreater.Parse again afterwards for
        // the new server.
        MapCreater.Clear();
        
        return 0;
    }

    /// <summary>
    /// Switches to another map server: stores the id, wipes all caches through Init, then makes
    /// sure that server's lake table is loaded before MapCreater.Parse builds the local terrain
    /// that GetTileTypeByPos and LocalMapTile read.
    /// </summary>
    public static void SetMapSvrId(int svr_id)
    {
        m_svr_id = svr_id;

        Init();

        // The table name embeds the server id, so each server has its own lake table; when it is
        // already in DataManager it is reused and only the parse step runs.
        DataTable table = DataManager.GetTable("op_" + m_svr_id + "_all_lake");
        if (table == null)
        {
            string target_file = "op_" + m_svr_id + "_all_lake" + ".bytes.txt";

            // If the file has not been downloaded, neither loading nor Parse happens and nothing
            // is logged, so MapCreater stays in the state Init's Clear left it in.
            if (AssetUpdateManager.IsAssetDownloaded("static_files", target_file))
            {
                // 加载数据
                Load load = new Load("static_files", target_file);
                if (load.bytes != null)
                {
                    // GetMapSvrId returns the m_svr_id set at the top of this method, so this is
                    // the same name GetTable looked up above.
                    DataManager.LoadLocalTable("op_" + GetMapSvrId() + "_all_lake", load.bytes);

                    MapCreater.Parse();
                }
                else
                {
                    Debuger.LogError("[Switch Scene]Load lake data failed");
                }
            }

        }
        else
        {
            MapCreater.Parse();
        }
    }

    /// <summary>
    /// Unlike SetMapSvrId, setting this only stores the value; it does not reset caches or reload
    /// terrain.
    /// </summary>
    public static int CurrMapSvrId
    {
        get { return m_map_svr_id; }
        set { m_map_svr_id = value; }
    }

    static public int GetMapSvrId()
    {
        return m_svr_id;
    }

    static public int GetCurCenterPos()
    {
        return m_cur_center_pos;
    }

    static public void SetCurCenterPos(int pos)
    {
        m_cur_center_pos = pos;
    }

    static public void RequestFailed(string block_id)
    {

    }

    // 获取某个坐标的类型
    static public int GetTileTypeByPos(int x, int y)
    {
        // The type comes from the locally generated terrain, not from server data;
        // ParseMapTileBasic uses it to override the type of common tiles.
        return MapCreater.GetTileTypeByPos(x, y);
    }

    // 清除地图里的缓存
    static public int ClearCache()
    {
        // m_block_had_load maps a block id to the game time Save received it; Request never asks
        // for a stamped block until EliminateCache ages the stamp out, EliminateCache(int) evicts
        // the block, or Fresh removes the stamp.
        if (m_block_had_load != null)
            m_block_had_load.Clear();

        // m_block_cache maps a block id to a MapCacheNode whose m_tile_cache maps tile id to
        // MapTileBase; it is null before the first Init, hence the check.
        if (m_block_cache != null)
            m_block_cache.Clear();

        // m_map_task_hash holds only other players' actions, filtered through IsOtherTask and
        // keyed by action id; the player's own actions are read from ActionModel instead.
        if (m_map_task_hash != null)
            m_map_task_hash.Clear();

        if (m_changed_map_dict != null)
            m_changed_map_dict.Clear();

        // m_special_tile_block maps a tile id to the block the server filed it under when that
        // differs from GetBlock of its coordinate, so GetTile can look in the right block.
        if (m_special_tile_block != null)
            m_special_tile_block.Clear();

        return 0;
    }

    /*
     * 检查传入的server_id是否为当前地图内的服务器，如果不是，做一个反回
     */
    public static void CheckAndGetRealCoord(int sid, ref float rate_x, ref float rate_y)
    {
        // Does nothing when sid is the current map server, leaving rate_x and rate_y as the caller
        // passed them; otherwise both are overwritten with an offset from the current server's
        // tile toward the other server's tile.
        if (sid != MapModel.GetMapSvrId())
        {
            ServerBrief sb = ServerModel.GetTileBySvrId(MapModel.GetMapSvrId());
            Coord c1 = CityModel.IdToCoord(sb.m_tile_id);


            Coord c2 = CityModel.IdToCoord(ServerModel.GetTileBySvrId(sid).m_tile_id);
            // Scales the tile offset so |rate_x| ends at most 500 and |rate_y| at most 1200, with
            // one of them at its limit. Example: current tile at (100,100) and other at (150,400)
            // give 500/50 = 10 and 1200/300 = 4, so rate is 4, rate_x = 200 and rate_y = 1200. A
            // zero difference on one axis gives infinity for that ratio, so Mathf.Min takes the
            // other axis.
            float rate = Mathf.Min(500.0f / Mathf.Abs(c1.m_x - c2.m_x), 1200.0f / Mathf.Abs(c1.m_y - c2.m_y));
            rate_x = rate * (c2.m_x - c1.m_x);
            rate_y = rate * (c2.m_y - c1.m_y);
        }
    }

    // 请求块的地图[被限制的块]
    static public int Request(int min_x, int max_x, int min_y, int max_y)
    {
        // 清除老的地图缓存
        EliminateCache();

        // Because EliminateCache ran just above, blocks whose stamp is older than
        // Const.MAP_ABANDON_INT count as not loaded in the loop below and are asked for again. The
        // rectangle is kept in m_last_area.
        m_last_area.m_min_x = min_x;
        m_last_area.m_min_y = min_y;

        m_last_area.m_max_x = max_x;
        m_last_area.m_max_y = max_y;

        // 获取所弄块地图
        List<int> blocks_to_request = GetCoverBlockList(m_last_area);
        // GetCoverBlockList returns each block touched by the inclusive rectangle once, without
        // negative block ids.
        int block;

        string request_string = string.Empty;
        // 拼接要请求的内容
        MapArea area;
        for (int i = 0; i < blocks_to_request.Count; ++i)
        {
            block = blocks_to_request[i];
            // Only the load stamps decide here: a block whose stamp was aged out is asked for
            // again even though its tiles may still sit in m_block_cache.
            if (!m_block_had_load.ContainsKey(block))
            {
                area = GetBlockArea(block);

                if (request_string != string.Empty)
                    request_string += ";";

                // Each block becomes min_x,max_x,min_y,max_y from GetBlockArea, joined with
                // semicolons. Example: blocks 2001 and 2002 give 20,30,0,10;20,30,10,20.
                request_string += area.m_min_x + "," + area.m_max_x + "," + area.m_min_y + "," + area.m_max_y;
            }
        }

        // 判断是否需要请求
        if (request_string != string.Empty)
        {
            // Nothing is sent when every covered block is already stamped. key1 names the map the
            // rectangle belongs to, and Save ignores a reply whose svr_id differs from m_svr_id at
            // that time.
            MdNetParam param = new MdNetParam(Const.s_server_url, "map_get", 4, false, true, false, false, false);
            param.AddParam("key0", request_string);
            param.AddParam("key1", m_svr_id);
            // The fail callback does nothing, and stamps are only written by a successful Save, so
            // blocks of a failed request stay unstamped and are asked for on the next Request.
            param.m_fail_callback = FailCallBack;

            NetProtocol.AsyncRequest(param);

        }


        // Always 0, whether or not a request went out.
        return 0;
    }


    // 做自主的请求地图，不通过http请求
    static public MdNetParam RequestSyncData(int min_x, int max_x, int min_y, int max_y)
    {
        // 清除老的地图缓存
        EliminateCache();

        // Same block selection and request string as Request, but the parameters are returned for
        // the caller to send, with no fail callback set.
        m_last_area.m_min_x = min_x;
        m_last_area.m_min_y = min_y;

        m_last_area.m_max_x = max_x;
        m_last_area.m_max_y = max_y;

        // 获取所弄块地图
        List<int> blocks_to_request = GetCoverBlockList(m_last_area);
        int block;

        string request_string = string.Empty;
        // 拼接要请求的内容
        MapArea area;
        for (int i = 0; i < blocks_to_request.Count; ++i)
        {
            block = blocks_to_request[i];
            if (!m_block_had_load.ContainsKey(block))
            {
                area = GetBlockArea(block);
                if (request_string != string.Empty)
                    request_string += ";";

                request_string += area.m_min_x + "," + area.m_max_x + "," + area.m_min_y + "," + area.m_max_y;
            }
        }

        // 判断是否需要请求
        if (request_string != string.Empty)
        {
            MdNetParam param = new MdNetParam(Const.s_server_url, "map_get", 4, false, true, false, false, false);
            param.AddParam("key0", request_string);
            param.AddParam("key1", m_svr_id);
            // Stamps are still only written when the reply goes through Save.
            return param;
        }


        // null means every covered block is already stamped, so callers must check before sending.
        return null;
    }

    /// <summary>
    /// Drops the load stamp of the block holding (x, y) so the next Request or RequestSyncData asks
    /// for it again; its cached tiles stay, and GetTile keeps returning them until a new reply
    /// replaces them.
    /// </summary>
    static public int Fresh(int x, int y)
    {
        int block = GetBlock(x, y);
        if (m_block_had_load.ContainsKey(block))
            m_block_had_load.Remove(block);

        // Logged at error level on every call, not only on failure.
        UnityEngine.Debug.LogError("[Fresh map]:" + x + "," + y);

        return 0;
    }

    /// <summary>
    /// Overload for a Coord; the block is computed from its x and y, and the result is always 0.
    /// </summary>
    static public int Fresh(Coord cur_coord)
    {
        int x = cur_coord.m_x;
        int y = cur_coord.m_y;

        Fresh(x, y);

        return 0;
    }


    /// <summary>
    /// server_id goes through CityModel.IdToCoord, the same conversion used for tile ids elsewhere,
    /// and the block of the resulting coordinate is unstamped.
    /// </summary>
    static public int Fresh(int server_id)
    {
        Coord cur_coord = CityModel.IdToCoord(server_id);
        int x = cur_coord.m_x;
        int y = cur_coord.m_y;

        Fresh(x, y);

        return 0;
    }




    // 发送失败的回掉
    static public void FailCallBack(NetParam param)
    {

    }

    // 存储地图数据
    public static int Save(NetParam param, JSONObject json_map_data)
    {
        // Reply layout read here: bid_list holds the block ids the reply covers, list the tile
        // entries, map_action_list optional action entries, and svr_id the server the data belongs
        // to.
        JSONObject block_list = json_map_data["bid_list"];// 当前返回的块
        JSONObject tile_list = json_map_data["list"];// [请求得到的]服务器数据
        int cur_svr_id = (int)json_map_data["svr_id"].n1;

        //将之前缓存的都存储到临时变量里。为了删除那些消失的地块
        Hashtable old_tiles = new Hashtable();

        // A reply for another server, such as one requested before SetMapSvrId switched, is
        // dropped without touching any cache; the return is 0 either way.
        if (cur_svr_id != m_svr_id)
        {
            return 0;
        }

        // 缓存之前的缓存
        for (int i = 0; i < block_list.list_count; i++)
        {
            // For each covered block, the tiles it held are copied into old_tiles and the block's
            // table is emptied in place, so afterwards only tiles the server sent again remain;
            // old_tiles is used at the end to find those that vanished.
            int block_id = (int)block_list[i].n;
            if (m_block_cache.ContainsKey(block_id))
            {
                MapCacheNode map_cache = (MapCacheNode)m_block_cache[block_id];
                Hashtable tiles = map_cache.m_tile_cache;
                foreach (DictionaryEntry item in tiles)
                {
                    if (!old_tiles.ContainsKey(item.Key))
                    {
                        old_tiles.Add(item.Key, item.Value);
                    }
                    else
                    {
                        // A tile id found in two returned blocks keeps its first copy; the second
                        // only logs.
                        UnityEngine.Debug.LogError("[Map Save dumplicate].");
                    }
                }

                tiles.Clear();
            }


            // Marches that start or end in this block are dropped before the reply's action list
            // is read, so marches that no longer exist disappear and current ones are added back
            // below.
            CheckAndDelTask(block_id);

            if (m_block_had_load.ContainsKey(block_id))
            {
                m_block_had_load.Remove(block_id);
            }

            // Stamps the block with the current game time; the Remove above is needed because
            // Dictionary.Add throws on an existing key.
            m_block_had_load.Add(block_id, TimerManager.GameTime());
        }

        // Actions are read before tiles because ParseMapTileBase reads m_map_task_hash to work out
        // load rates and occupation times of resource tiles.
        if (json_map_data.HasField("map_action_list"))
        {
           
            JSONObject task_json = json_map_data["map_action_list"];
            for (int i = 0; i < task_json.list_count; i++)
            {
                if (task_json[i].type == JSONObject.JSONObjectType.NULL)
                    continue;

                ActionDetail cur_detail = ActionModel.ParseActionDetail(task_json[i]);
                // Actions with status 3 and the player's own actions are not kept; a repeated
                // action id replaces the older entry.
                if (cur_detail.m_action_status != 3 &&
                    IsOtherTask(cur_detail))
                {
                    if (m_map_task_hash.ContainsKey(cur_detail.m_action_id))
                        m_map_task_hash.Remove(cur_detail.m_action_id);
                    m_map_task_hash.Add(cur_detail.m_action_id, cur_detail);
                }
            }
        }

        for (int i = 0; i < tile_list.list_count; i++)
        {
            
            if (tile_list[i].type == JSONObject.JSONObjectType.NULL)
            {
                continue;
            }

            // Every parsed tile is recorded as changed, even when nothing in it differs from the
            // cached copy.
            MapTileBase tile = ParseMapTileBase(tile_list[i]);
            CheckChangedTile(tile);

            // The server's block id can differ from the one computed from the coordinate, and such
            // tiles are remembered so GetTile looks in the server's block. Example: a tile at
            // (25,7) computes block 2001; if the server files it under 2002, its id maps to 2002.
            // The capacity check below runs before each tile is cached.
            int block_id = GetBlock(tile.m_tile_coord.m_x, tile.m_tile_coord.m_y);
            int t_block_id = (int)tile.m_block_id;
            if (t_block_id != block_id)
            {
                if (m_special_tile_block.ContainsKey(tile.m_tile_id))
                    m_special_tile_block.Remove(tile.m_tile_id);
                m_special_tile_block.Add(tile.m_tile_id, t_block_id);
            }

            // 更新在内存中数据之前先清理下缓存
            EliminateCache(t_block_id);

            // 更新块地图的缓存
            AddBlockCache(tile);
        }

        // Old tiles not sent again are reported as changed with their last value so their
        // positions get redrawn, where GetTile now falls back to a local tile, and their special
        // block entries are removed. A block missing from m_block_cache here was evicted while
        // tiles were added above.
        foreach (DictionaryEntry item in old_tiles)
        {
            // The old tile's own m_block_id is the block it was cached under.
            int t_block_id = ((MapTileBase)item.Value).m_block_id;
            if (!m_block_cache.ContainsKey(t_block_id))
            {
                if (m_special_tile_block.ContainsKey((int)item.Key))
                    m_special_tile_block.Remove((int)item.Key);

                CheckChangedTile((MapTileBase)item.Value);
            }
            else
            {
                Hashtable tiles = ((MapCacheNode)m_block_cache[t_block_id]).m_tile_cache;
                if (!tiles.ContainsKey((int)item.Key))
                {
                    if (m_special_tile_block.ContainsKey((int)item.Key))
                        m_special_tile_block.Remove((int)item.Key);

                    CheckChangedTile((MapTileBase)(item.Value));
                }
            }
        }

        // Re-arms the removal timer for whichever stored march ends first.
        CheckAndAddMapTaskTimer(GetRecentAction());

        return 0;
    }

    /*
     * 做向今天的地图数据中，增加其它玩家的功能
     */
    public static int Merge(JSONObject json_map_data)
    {
        // Unlike Save, svr_id is optional here; a push without it is applied to the current map.
        if (json_map_data.HasField("svr_id") && json_map_data["svr_id"].n1 != m_svr_id)
            return 0;

        if (json_map_data.HasField("map_action_list"))
        {
            JSONObject task_json = json_map_data["map_action_list"];
            // Actions are keyed by action id; a null value means the action is gone and removes
            // it, whether or not it was stored.
            BetterList<string> tasks = task_json.keys;
            for (int i = 0; i < task_json.keys_count; ++i)
            {
                string key = tasks[i];
                long task_id = 0;
                // A key that does not parse leaves task_id at 0.
                long.TryParse(key, out task_id);

                JSONObject temp_json = task_json[key];
                if (temp_json.type == JSONObject.JSONObjectType.NULL)
                {
                    if (m_map_task_hash.ContainsKey(task_id))
                        m_map_task_hash.Remove(task_id);
                    continue;
                }

                // Kept only when not status 3 and not the player's own, replacing any entry with
                // the same id.
                ActionDetail cur_detail = ActionModel.ParseActionDetail(temp_json);
                if (cur_detail.m_action_status != 3 &&
                    IsOtherTask(cur_detail))
                {
                    if (m_map_task_hash.ContainsKey(cur_detail.m_action_id))
                        m_map_task_hash.Remove(cur_detail.m_action_id);
                    m_map_task_hash.Add(cur_detail.m_action_id, cur_detail);
                }
            }
        }

        // 检查服务器的id
        if (!json_map_data.HasField("list"))
            return 0;


        // 循环添加
        Hashtable tiles = new Hashtable();
        int key_temp;
        MapTileBase temp_tile;
        // Keys of list are tile ids as strings; values are tile entries, or null for a removed
        // tile.
        JSONObject tiles_list = json_map_data["list"];

        //排序只是为了加速添加List;
        List<int> int_keys = new List<int>();
        // A key that does not parse becomes tile id 0.
        foreach(string key in tiles_list.keys)
        {
            key_temp = 0;
            int.TryParse(key, out key_temp);
            int_keys.Add(key_temp);
        }

        // Sorting by computed block puts each block's tiles next to each other, so the loop below
        // fetches a block table once, applies all its tiles and writes it back when the block
        // changes. Tiles of the same block compare equal, so their order among themselves is not
        // fixed.
        int_keys.Sort(delegate(int x, int y) {
            Coord temp_coord = CityModel.IdToCoord(x);
            int m_block_first = GetBlock(temp_coord);
            temp_coord = CityModel.IdToCoord(y);
            int m_block_second = GetBlock(temp_coord);
            return m_block_first.CompareTo(m_block_second);
            });

        // Block currently being filled; -1 means none yet, which cannot clash with a real block
        // since GetBlock gives at least 1 for coordinates of 1 or more.
        int block_cache = -1;
        for (int i = 0; i < int_keys.Count; ++i)
        {
            key_temp = int_keys[i];

            Coord cur_coord = CityModel.IdToCoord(key_temp);
            // Unlike Save, tiles are filed under the block computed from their coordinate, not the
            // server's m_block_id, and m_special_tile_block is not updated.
            int cur_block = GetBlock(cur_coord);
            // The block just finished is written back as a new MapCacheNode with a fresh
            // m_cache_time; Remove comes first because Hashtable.Add throws on an existing key.
            if(block_cache != -1 && block_cache != cur_block)
            {
                MapCacheNode map_cache = new MapCacheNode();
                map_cache.m_tile_cache = tiles;
                map_cache.m_cache_time = TimerManager.GameTime();

                m_block_cache.Remove(block_cache);
                m_block_cache.Add(block_cache, map_cache);
            }
            if (block_cache != cur_block)
            {
                // Continues with the cached table when the block exists, otherwise starts a new
                // one; the cached table is changed in place, so GetTile sees its new tiles even
                // before the write-back.
                if (m_block_cache.ContainsKey(cur_block))
                    tiles = ((MapCacheNode)m_block_cache[cur_block]).m_tile_cache;
                else
                    tiles = new Hashtable();
                
                block_cache = cur_block;
            }

            temp_tile = default(MapTileBase);
            // A null entry removes the tile from its block and reports its last value as changed;
            // if the tile was not cached, nothing is reported.
            if (tiles_list[key_temp.ToString()].type == JSONObject.JSONObjectType.NULL)
            {
                if (tiles.ContainsKey(key_temp))
                {
                    temp_tile = (MapTileBase)tiles[key_temp];
                    tiles.Remove(key_temp);

                    CheckChangedTile(temp_tile);
                }

                continue;
            }

            temp_tile = ParseMapTileBase(tiles_list[key_temp.ToString()]);

            CheckChangedTile(temp_tile);

            // The new value replaces any old one and is always reported as changed.
            if (tiles.ContainsKey(key_temp))
                tiles.Remove(key_temp);
            tiles.Add(key_temp, temp_tile);
        }

        // Writes back the last block, which the in-loop write never reaches. Merge neither stamps
        // blocks as loaded nor runs the capacity check of EliminateCache(int).
        if (block_cache != -1)
        {
            MapCacheNode cache = new MapCacheNode();
            cache.m_tile_cache = tiles;
            cache.m_cache_time = TimerManager.GameTime();

            m_block_cache.Remove(block_cache);
            m_block_cache.Add(block_cache, cache);
        }

        // Re-arms the removal timer, since the action list may have gained or lost the
        // earliest-ending march.
        CheckAndAddMapTaskTimer(GetRecentAction());

        return 0;
    }

    /// <summary>
    /// Files the tile under its server m_block_id, creating the block when needed; the capacity
    /// limit is not applied here, so Save calls EliminateCache(int) first.
    /// </summary>
    public static void AddBlockCache(MapTileBase tile)
    {
        // 添加块地图的缓存
        Hashtable tiles_cache = new Hashtable();
        int block_id = (int)tile.m_block_id;
        int tile_id = tile.m_tile_id;

        if (m_block_cache.ContainsKey(block_id))
        {
            tiles_cache = ((MapCacheNode)m_block_cache[block_id]).m_tile_cache;
            if (tiles_cache.ContainsKey(tile_id))
                tiles_cache.Remove(tile_id);

            tiles_cache.Add(tile_id, tile);

            // A new node replaces the old one only to renew m_cache_time; it wraps the same tile
            // table object.
            MapCacheNode tiles_cache_node = new MapCacheNode();
            tiles_cache_node.m_tile_cache = tiles_cache;
            tiles_cache_node.m_cache_time = TimerManager.GameTime();

            // 更新缓存
            m_block_cache.Remove(block_id);
            m_block_cache.Add(block_id, tiles_cache_node);
        }
        else
        {
            tiles_cache = new Hashtable();
            tiles_cache.Add(tile_id, tile);

            MapCacheNode tiles_cache_node = new MapCacheNode();
            tiles_cache_node.m_tile_cache = tiles_cache;
            tiles_cache_node.m_cache_time = TimerManager.GameTime();

            m_block_cache.Add(block_id, tiles_cache_node);
        }
    }

    /// <summary>
    /// Keeps only the latest version per tile id; callers read the set through GetChangedMapDict
    /// and empty it with ClearChangedMapDict.
    /// </summary>
    static void CheckChangedTile(MapTileBase tile)
    {
        if (m_changed_map_dict.ContainsKey(tile.m_tile_id))
        {
            m_changed_map_dict.Remove(tile.m_tile_id);
        }
        m_changed_map_dict.Add(tile.m_tile_id, tile);
    }

    /// <summary>
    /// Timer callback set by CheckAndAddMapTaskTimer; hash holds the action id and detail passed
    /// with AddParam. For each action still stored, it unstamps the source and target blocks so
    /// they are fetched again, removes the action, re-arms the timer for the next ending action and
    /// broadcasts action_logic_get_map.
    /// </summary>
    static void DeleteTaskCallBack(Hashtable hash)
    {
        foreach (DictionaryEntry item in hash)
        {
            if (m_map_task_hash.ContainsKey((long)item.Key))
            {
                ActionDetail cur_back_detail = m_map_task_hash[(long)item.Key];
                // m_source_crood and m_target_crood are Coords, so these calls go to the Coord
                // overload of Fresh.
                Fresh(cur_back_detail.m_source_crood);
                Fresh(cur_back_detail.m_target_crood);

                m_map_task_hash.Remove((long)item.Key);
            }
        }

        CheckAndAddMapTaskTimer(GetRecentAction());

        MsgManager.Broadcast(MsgHelper.Action("system", "action_logic_get_map"));
    }

    /// <summary>
    /// Returns the stored action with the smallest m_time_end, or a value carrying
    /// INVALID_ACTION_ID when the hash is empty. The test is strict, so among equal end times the
    /// first enumerated wins, and an action ending at long.MaxValue is never picked.
    /// </summary>
    static ActionDetail GetRecentAction()
    {
        // 最近一次结束的时间
        long m_end_time_max = long.MaxValue;
        ActionDetail m_recent_action = default(ActionDetail);
        m_recent_action.m_time_end = m_end_time_max;
        m_recent_action.m_action_id = ActionDetail.INVALID_ACTION_ID;
        foreach (KeyValuePair<long, ActionDetail> item in m_map_task_hash)
        {
            ActionDetail cur_detail = item.Value;
            if (cur_detail.m_time_end < m_end_time_max)
            {
                m_end_time_max = item.Value.m_time_end;
                m_recent_action = item.Value;
            }
        }

        return m_recent_action;
    }

    // 计时事件删除[可以是被征服，也可能是撤退]的活动
    static void CheckAndAddMapTaskTimer(ActionDetail cur_detail)
    {
        // 计时事件的刷新
        TimerManager.RemoveTimer(4);
        //基础时间延后预加载结束时间 
        if (cur_detail.m_action_id != ActionDetail.INVALID_ACTION_ID)
        {
            // Timer 4 is removed on every call above, even when no new timer is added. The new
            // MAP_TASK_TIMER runs Const.FORCE_FRESH_ACTION_DELAY_TIME after the action ends; for
            // example an end time of 1000 with a delay of 5 fires at 1005.
            TimerInfo timer_info = new TimerInfo(long.MaxValue);
            timer_info.m_type = (int)TimerManager.TimerType.MAP_TASK_TIMER;
            timer_info.m_run_time = cur_detail.m_time_end + Const.FORCE_FRESH_ACTION_DELAY_TIME;

            timer_info.m_call_back = DeleteTaskCallBack;
            timer_info.AddParam(cur_detail.m_action_id, cur_detail);

            TimerManager.AddTimer(timer_info);
        }
    }

    /// <summary>
    /// True when the action's source user differs from the logged-in user; Save and Merge use it to
    /// keep only other players' marches.
    /// </summary>
    static bool IsOtherTask(ActionDetail cur_detail)
    {
        // 检查是不是其他玩家的action
        bool is_other_task = cur_detail.m_source_user_id != UserData.GetUserId();
        return is_other_task;
    }

    /// <summary>
    /// Buffer reused between calls; keys are collected first because removing from m_map_task_hash
    /// while enumerating it would throw InvalidOperationException.
    /// </summary>
    static BetterList<long> m_need_delete_task = new BetterList<long>();
    // 检查地块修改情况并从缓存的task里删除。以此提升查询效率，如果不修改，只有全屏查看才检查
    static void CheckAndDelTask(int block_to_eliminate)
    {
        m_need_delete_task.Clear();
        // 循环task,检查是否存在被修改的块地图; 不用list是因为这个比list效率高
        foreach (KeyValuePair<long, ActionDetail> item in m_map_task_hash)
        {
            int source = GetBlock(item.Value.m_source_crood);
            int target = GetBlock(item.Value.m_target_crood);

            // A march is dropped when either end lies in the block, with both ends mapped through
            // GetBlock of their coordinates, not any server block id.
            if (source == block_to_eliminate || target == block_to_eliminate)
            {
                if (!m_need_delete_task.Contains((long)item.Key))
                    m_need_delete_task.Add(item.Key);
            }
        }

        // 删除行军地图
        for (int i = 0; i < m_need_delete_task.size; ++i)
        {
            m_map_task_hash.Remove(m_need_delete_task[i]);
        }
    }

    /// <summary>
    /// True once any tile has been added, replaced or removed since the last ClearChangedMapDict.
    /// </summary>
    static public bool NeedRefreshChangedMapTile()
    {
        return m_changed_map_dict.Count > 0;
    }

    /// <summary>
    /// Returns the live dictionary, not a copy; Save and Merge keep writing into it.
    /// </summary>
    static public Dictionary<int, MapTileBase> GetChangedMapDict()
    {
        return m_changed_map_dict;
    }

    static public void ClearChangedMapDict()
    {
        m_changed_map_dict.Clear();
    }



    // 获取全部行军+建城 数据
    // !!!行军数据获取注意提前判断是否有了第一次请求，
    // 否则返回的行军数据要么不包含自己所有行军数据要么性能再次降低
    static public Dictionary<long, ActionDetail> GetMapTask()
    {
        // Returns the live dictionary of other players' stored actions; it only has data for
        // blocks that Save has already received.
        return m_map_task_hash;
    }
  
    /// <summary>
    /// A missing id yields a value carrying INVALID_ACTION_ID, so callers compare m_action_id
    /// rather than test for null.
    /// </summary>
    static public ActionDetail GetMapAction(long action_id)
    {
        ActionDetail detail = default(ActionDetail);
        detail.m_action_id = ActionDetail.INVALID_ACTION_ID;

        if (m_map_task_hash.ContainsKey(action_id))
            detail = m_map_task_hash[action_id];

        return detail;
    }

    //刷新地图行军数据
    static public ActionDetail GetMapTaskDetail(MapTileBase mtb)
    {
        ActionDetail detail = default(ActionDetail);
        detail.m_action_id = ActionDetail.INVALID_ACTION_ID;

        foreach (KeyValuePair<long,ActionDetail> item in m_map_task_hash)
        {
            ActionDetail detail_temp = item.Value;
            // Matches an action aimed at this tile by the tile's owner; the loop has no break, so
            // with several matches the last one enumerated is returned.
            if (detail_temp.m_target_city_id == mtb.m_tile_id &&
                detail_temp.m_source_user_id == mtb.m_owner_id)
                detail = detail_temp;
        }

        return detail;
    }

    //刷新地图行军数据
    // action_status=0表示判断是否完成
    static public ActionDetail GetMapTaskDetail(int tile_coord, int action_status)
    {
        ActionDetail detail = default(ActionDetail);
        detail.m_action_id = ActionDetail.INVALID_ACTION_ID;

        foreach (KeyValuePair<long, ActionDetail> item in m_map_task_hash)
        {
            ActionDetail detail_temp = item.Value;
            // With action_status 0, actions whose end time has passed are treated as status 0;
            // ActionDetail is a struct, since default(ActionDetail) takes field writes, so the
            // change lands on a copy and the stored action keeps its status.
            if (action_status == 0 && detail_temp.m_time_end <= TimerManager.GameTime())
            {
                 detail_temp.m_action_status =action_status;
            }
            // tile_coord is compared with m_target_city_id; the last match in enumeration order
            // wins.
            if (detail_temp.m_target_city_id == tile_coord &&
                detail_temp.m_action_status == action_status)
                detail = detail_temp;
        }

        return detail;
    }
    /// <summary>
    /// Collects every stored action aimed at the given target id, whatever its status; the list is
    /// empty when none match.
    /// </summary>
    static public List<ActionDetail> GetMapTaskDetailList(int tile_coord)
    {
        List<ActionDetail> detail = new List<ActionDetail>();

        foreach (KeyValuePair<long, ActionDetail> item in m_map_task_hash)
        {
            ActionDetail detail_temp = item.Value;
            if (detail_temp.m_target_city_id == tile_coord)
                detail.Add(detail_temp);
        }

        return detail;
    }

    // 删除老的地图缓存[不频繁，但是删除的是地图缓存]
    static BetterList<int> m_block_to_delete = new BetterList<int>();
    /// <summary>
    /// Ages out load stamps older than Const.MAP_ABANDON_INT so Request asks for those blocks
    /// again; the tiles stay in m_block_cache until the new reply replaces them.
    /// </summary>
    static private int EliminateCache()
    {
        m_block_to_delete.Clear();
        foreach (KeyValuePair<int, long> item in m_block_had_load)
        {
            if (TimerManager.GameTime() - item.Value > Const.MAP_ABANDON_INT)
            {
                m_block_to_delete.Add(item.Key);
            }
        }
        // Removed after the loop because a Dictionary cannot be changed while it is enumerated.
        for (int i = 0; i < m_block_to_delete.size; ++i)
            m_block_had_load.Remove(m_block_to_delete[i]);


        return 0;
    }

    static float m_last_eliminate_time = 0.0f;
    /// <summary>
    /// Capacity check Save runs before caching each tile. Nothing happens while m_block_cache holds
    /// Const.MAX_CACHE_CAPACITY blocks or fewer, or when new_block is already cached; otherwise the
    /// one block whose center is farthest from new_block is removed together with its load stamp,
    /// so Request will ask for it again.
    /// </summary>
    static private int EliminateCache(int new_block)
    {
        // 如果总数小于最大限制，直接添加
        if (m_block_cache.Count <= Const.MAX_CACHE_CAPACITY)
            return 0;

        // 如果是已经有了，直接不添加
        if (m_block_cache.ContainsKey(new_block))
            return 0;

        // 获取新加载的块距离
        int cur_block_to_delete = 0;
        float block_distance_max = 0.0f;
        float block_distance_temp = 0.0f;
        foreach (DictionaryEntry item in m_block_cache)
        {
            int block_id = (int)item.Key;

            block_distance_temp = BlockDistance(new_block, block_id);
            // With >=, a later block at the same distance replaces the earlier choice. Example:
            // new block 1 with cached blocks 1001 and 3001 gives distances 10 and 30, so 3001 is
            // evicted.
            if (block_distance_temp >= block_distance_max)
            {
                block_distance_max = block_distance_temp;
                cur_block_to_delete = block_id;
            }
            
        }

        UnityEngine.Debug.LogWarning("abandon by distance: " + cur_block_to_delete);

        // Tiles of the evicted block are dropped without being reported as changed, and
        // m_special_tile_block entries pointing at it stay.
        m_block_cache.Remove(cur_block_to_delete);

        // 清除地图的可视范围
        if (m_block_had_load.ContainsKey(cur_block_to_delete))
            m_block_had_load.Remove(cur_block_to_delete);
        else
            UnityEngine.Debug.LogError("map cache error. not in load hash:" + cur_block_to_delete);

        return 0;
    }

    /// <summary>
    /// Takes a tile id, converts it to a coordinate and looks it up through the Coord overload.
    /// </summary>
    static public MapTileBase GetTile(int id)
    {
        Coord coord = CityModel.IdToCoord(id);

        return GetTile(coord);
    }

    // 获取某个地块的信息
    static public MapTileBase GetTile(Coord coord)
    {
        MapTileBase mtb = default(MapTileBase);

        // 获取坐标对应的块
        int cur_block = GetBlock(coord.m_x, coord.m_y);

        // The lookup key is the coordinate's id; the block is the computed one unless
        // m_special_tile_block says the server filed this tile elsewhere.
        int coord_id = CityModel.CoordToId(coord);

        // 如果是特殊坐标，换个块找
        if (m_special_tile_block.ContainsKey(coord_id))
        {
            cur_block = m_special_tile_block[coord_id];
        }

        // 在缓存中查找
        if (m_block_cache.ContainsKey(cur_block))
        {
            Hashtable tiles = ((MapCacheNode)(m_block_cache[cur_block])).m_tile_cache;
            if (tiles.ContainsKey(coord_id))
            {
                mtb = (MapTileBase)tiles[coord_id];
            }
            else
            {
                // A miss marks the default value invalid so the local fallback below runs.
                mtb.m_is_valid = false;
            }
        }
        else
        {
            mtb.m_is_valid = false;
        }

        // 如果没找到，使用本地生成的
        if (mtb.m_is_valid == false)
        {
            // A cached tile the server sent without basic data also has m_is_valid false and is
            // replaced here. The local tile is returned without being stored in the cache.
            mtb = LocalMapTile(coord);
        }

        return mtb;
    }


   
    // 获取包含矩形范围的完整块信息
    static private List<int> GetCoverBlockList(MapArea area)
    {
        // Visits every coordinate of the inclusive rectangle, so a view from 1 to 31 on both axes
        // makes 961 GetBlock calls, while List.Contains keeps each block once in first-seen order.
        List<int> ret = new List<int>();

        for (int x = area.m_min_x; x <= area.m_max_x; ++x)
        {
            for (int y = area.m_min_y; y <= area.m_max_y; ++y)
            {
                int block = GetBlock(x, y);
                // Negative block ids are left out.
                if (block >= 0 && !ret.Contains(block))
                    ret.Add(block);
            }
        }


        return ret;
    }

    // 获取某个坐标对应的块
    static private int GetBlock(int x, int y)
    {
        // 1-10 a=0, 11-20 a=1
        int a = (int)Mathf.Floor((x - 1) / 10);
        // Both divisions are on ints, so they truncate before Mathf.Floor receives them.
        int b = (int)Mathf.Floor((y - 1) / 10);

        int base_num = 1000;
        // The block id packs the column a in thousands and the row b plus one. Example: (25, 7)
        // gives a = 24/10 = 2, b = 6/10 = 0 and block 2001; (1, 1) and (10, 10) both give block 1.
        int cur_block = a * base_num + b + 1;

        return cur_block;
    }
    // 获取某个坐标对应的块
    static private int GetBlock(Coord cur_coord)
    {
        return GetBlock(cur_coord.m_x, cur_coord.m_y);
    }


    // 通过块数获取块地图的范围
    static private MapArea GetBlockArea(int block_id)
    {
        // Reverses GetBlock's packing with a = (id-1)/1000 and b = (id-1)%1000. Example: 2001
        // gives a = 2 and b = 0, so x from 20 to 30 and y from 0 to 10. That range includes x =
        // 20, which GetBlock maps to a = 1, so requested areas overlap their neighbors by one
        // coordinate on each axis.
        MapArea ret = default(MapArea);

        int base_num = 1000;
        // 1~10 a=0   1~20 a=1
        int a = (block_id - 1) / base_num;
        int b = (block_id - 1) % base_num;


        ret.m_min_x = a * 10;
        ret.m_max_x = (a + 1) * 10;

        ret.m_min_y = b * 10;
        ret.m_max_y = (b + 1) * 10;

        return ret;
    }

    /// <summary>
    /// Builds the tile for a position without server data: unowned, level 1, COMMON_TILE server
    /// type, terrain type from MapCreater and the current m_svr_id. It is valid unless the terrain
    /// is Util.EmptyTileType; only Forest1 and Desert1 tiles get a fire marker from NeedShowFire,
    /// all others 0.
    /// </summary>
    static private MapTileBase LocalMapTile(Coord coord)
    {
        MapTileBase t_tile = default(MapTileBase);

        int id = CityModel.CoordToId(coord);
        t_tile.m_tile_id = id;
        t_tile.m_tile_coord = coord;

        t_tile.m_block_id = GetBlock(coord);
        t_tile.m_tile_type = GetTileTypeByPos(coord.m_x, coord.m_y);
        t_tile.m_server_type = (int)MapUtil.ETileServerType.COMMON_TILE;

        t_tile.m_province_id = CityModel.CoordToProvince(t_tile.m_tile_coord);
        t_tile.m_belong_type = (int)MapUtil.ETileBelongType.UNOWNED;

        t_tile.m_tile_level = 1;

        if (t_tile.m_tile_type != Util.EmptyTileType)
            t_tile.m_is_valid = true;

        t_tile.m_server_id = m_svr_id;

        if (t_tile.m_tile_type == (int)ForestTile.Tile.Forest1 ||
           t_tile.m_tile_type == (int)DesertTile.Tile.Desert1)
        {
            t_tile.m_need_show_fire = NeedShowFire(t_tile.m_tile_coord.m_x, t_tile.m_tile_coord.m_y, t_tile.m_tile_type);
        }
        else
        {
            t_tile.m_need_show_fire = 0;
        }

        return t_tile;
    }

    // 解析地块信息
    static private MapTileBase ParseMapTileBase(JSONObject map_data)
    {
        // Builds a full tile from one server entry; m_is_valid is set only when the basic part is
        // present, so an entry without it is later replaced by a local tile in GetTile.
        MapTileBase t_tile = default(MapTileBase);

        t_tile.m_tile_name = string.Empty;
        t_tile.m_tile_desc = string.Empty;

        //解析tile的basic数据
        JSONObject tile_basic_data = map_data[MapUtil.MAP_BASIC];
        if (JSONObject.IsValid(tile_basic_data))
        {
            t_tile.m_is_valid = true;

            ParseMapTileBasic(tile_basic_data, ref t_tile);
        }

        // Attack limits default to no selection with 1 to int.MaxValue units; ParseWildBase runs
        // after and overwrites them when the entry carries ak_type, so it must stay after these
        // defaults.
        t_tile.m_knight_limit.m_select_type = (int)AtkTypeLimitSelect.TYPE_NONE;
        t_tile.m_knight_limit.m_lower_limit_num = 1;
        t_tile.m_knight_limit.m_upper_limit_num = int.MaxValue;

        t_tile.m_dragon_limit.m_select_type = (int)AtkTypeLimitSelect.TYPE_NONE;
        t_tile.m_dragon_limit.m_lower_limit_num = 1;
        t_tile.m_dragon_limit.m_upper_limit_num = int.MaxValue;

        t_tile.m_troop_limit.m_select_type = (int)AtkTypeLimitSelect.TYPE_NONE;
        t_tile.m_troop_limit.m_lower_limit_num = 1;
        t_tile.m_troop_limit.m_upper_limit_num = int.MaxValue;

        ParseWildBase(ref t_tile, map_data[MapUtil.MAP_WILD]);

        // attack_info entries are read as user id, combo level, end time; only the logged-in
        // user's entry is used, and with several the last wins.
        int player_id = UserData.GetUserId();
        JSONObject user_combo_level_info_list = map_data["attack_info"];
        if (JSONObject.IsValid(user_combo_level_info_list))
        {
            JSONObject user_combo_level_info;
            for (int index = 0; index < user_combo_level_info_list.list_count; index++)
            {
                user_combo_level_info = user_combo_level_info_list[index];
                if (JSONObject.IsValid(user_combo_level_info) && (int)user_combo_level_info[0].l == player_id)
                {
                    t_tile.m_combo_level = (int)user_combo_level_info[1].l;
                    t_tile.m_combo_end_time = user_combo_level_info[2].l;
                }
            }
        }

        // 获取连击信息
        JSONObject user_alli_combo_level_info_list = map_data["al_attack_info"];
        // al_attack_info entries are read the same way but matched against the player's alliance
        // id; the combo buff is looked up only for a positive count and stays 0 otherwise.
        if (JSONObject.IsValid(user_alli_combo_level_info_list))
        {

            for (int index = 0; index < user_alli_combo_level_info_list.list_count; index++)
            {
                JSONObject user_alli_combo_level_info = user_alli_combo_level_info_list[index];
                if (JSONObject.IsValid(user_alli_combo_level_info) && (int)user_alli_combo_level_info[0].l == AllianceModel.AllianceId())
                {
                    t_tile.m_alli_combo_num = (int)user_alli_combo_level_info[1].l;
                    t_tile.m_alli_combo_end_time = user_alli_combo_level_info[2].l;
                    t_tile.m_alli_combo_buff = 0;
                    if (t_tile.m_alli_combo_num > 0)
                        t_tile.m_alli_combo_buff = HeroSkillModel.GetDragonAllyComboEffect(t_tile.m_alli_combo_num);
                }
            }
        }

        // Resource camps and mines with a fixed reward get supply, load and occupation figures;
        // other tiles skip all of it. This reads m_map_task_hash, so marches from the same reply
        // must already be stored.
        if (t_tile.m_server_type == (int)MapUtil.ETileServerType.RESOURCE_CAMP ||
            t_tile.m_server_type == (int)MapUtil.ETileServerType.RESOURCE_MINE)
        {
            if (t_tile.m_wild_base.m_reward_get_way == (int)MapUtil.ETileRewardGetWay.FIXED_REWARD)
            {
                int left_load_num = 0;

                // A camp's remaining supply is the sum of all reward amounts, a mine's is the
                // first reward's amount, or 0 with no rewards.
                if (t_tile.m_server_type == (int)MapUtil.ETileServerType.RESOURCE_CAMP)
                {
                    for (int index = t_tile.m_wild_base.m_reward_list.Count - 1; index >= 0; index--)
                    {
                        left_load_num += t_tile.m_wild_base.m_reward_list[index].m_num;
                    }
                }
                else if (t_tile.m_server_type == (int)MapUtil.ETileServerType.RESOURCE_MINE &&
                    t_tile.m_wild_base.m_reward_list.Count > 0)
                {
                    left_load_num = t_tile.m_wild_base.m_reward_list[0].m_num;
                }
                t_tile.m_supply_left_num = left_load_num;

                // Scales by m_supply_left_rate over MapUtil.PER_WILD_BASE. Example: rewards of 300
                // and 200 on a camp give 500, and a rate of half of PER_WILD_BASE turns that into
                // 250.
                t_tile.m_supply_left_num = Mathf.CeilToInt(t_tile.m_supply_left_num * t_tile.m_supply_left_rate / MapUtil.PER_WILD_BASE);

                //计算拿点数据逻辑
                //当前战报参数
                t_tile.m_all_load_rate = 0f;
                t_tile.m_all_load_rate_list = new List<float>();
                t_tile.m_all_load_time = new List<long>();
                // Adds up other players' marches aimed at this tile whose status is not 2 and that
                // have not ended: their load rates, start times, and what they already carry in
                // resources plus gems.
                foreach (KeyValuePair<long, ActionDetail> item in m_map_task_hash)
                {
                    ActionDetail detail_temp = item.Value;
                    ActionParamMarch cur_param;
                    if (detail_temp.m_target_city_id == t_tile.m_tile_id &&
                        detail_temp.m_action_status != 2)
                    {
                        cur_param = (ActionParamMarch)detail_temp.m_param;
                        if (detail_temp.m_time_end < TimerManager.GameTime())
                            continue;

                        t_tile.m_all_load_rate += (float)cur_param.m_new_load_rate;

                        t_tile.m_all_load_rate_list.Add((float)cur_param.m_new_load_rate);
                        t_tile.m_all_load_time.Add(detail_temp.m_time_begin);

                        t_tile.m_has_load_num += MapModel.GetHasLoadFromResourceList(cur_param.m_resource_list);
                        t_tile.m_has_load_num += cur_param.m_gem;
                    }
                }

                // With an owner, the occupying action is found: among the player's own arrived
                // OCCUPY_FIXED and OCCUPY_FIXED_AGENCY actions for own tiles, otherwise among
                // stored marches of the owner aimed at this tile.
                if (t_tile.m_owner_id > 0)
                {
                    ActionDetail m_cur_coucur_detail = default(ActionDetail);
                    m_cur_coucur_detail.m_action_id = ActionDetail.INVALID_ACTION_ID;
                    if (t_tile.m_belong_type == (int)MapUtil.ETileBelongType.TYPE_SELF)
                    {

                        List<ActionDetail> temp_list = ActionModel.GetActionDetailListByStatus((int)ActionModel.ACTION_TYPE_OCCUPY_FIXED,
                            ActionModel.ACTION_STATUS_ARRIVED);
                        List<ActionDetail> temp_list_agency = ActionModel.GetActionDetailListByStatus(
                            (int)ActionModel.ACTION_TYPE_OCCUPY_FIXED_AGENCY,
                            ActionModel.ACTION_STATUS_ARRIVED);
                        temp_list.AddRange(temp_list_agency);
                        foreach (ActionDetail temp_detail in temp_list)
                        {
                            if (temp_detail.m_target_city_id == t_tile.m_tile_id)
                            {
                                m_cur_coucur_detail = temp_detail;
                                break;
                            }
                        }
                    }
                    else
                    {
                        m_cur_coucur_detail = MapModel.GetMapTaskDetail(t_tile);
                    }

                    // When found, its times and status are copied to the tile; for an own tile its
                    // rate and carried load are added as well, since the player's marches are not
                    // in m_map_task_hash and were not counted above.
                    if (m_cur_coucur_detail.m_action_id != ActionDetail.INVALID_ACTION_ID)
                    {
                        t_tile.m_occupy_time = m_cur_coucur_detail.m_time_begin;
                        t_tile.m_end_time = m_cur_coucur_detail.m_time_end;
                        t_tile.m_action_status = m_cur_coucur_detail.m_action_status;

                        ActionParamMarch action_param = (ActionParamMarch)m_cur_coucur_detail.m_param;

                        if (t_tile.m_belong_type == (int)MapUtil.ETileBelongType.TYPE_SELF)
                        {
                            t_tile.m_all_load_rate_list.Add((float)action_param.m_new_load_rate);
                            t_tile.m_all_load_time.Add(m_cur_coucur_detail.m_time_begin);

                            t_tile.m_has_load_num += MapModel.GetHasLoadFromResourceList(action_param.m_resource_list);
                            t_tile.m_has_load_num += action_param.m_gem;
                        }

                        //计算draw_speed
                        //首先假定一个时间，例如1秒，
                        //固定产出：这一秒中拿取的资源数量
                        //随机产出：每次倒计时获得的数量
                        if (t_tile.m_wild_base.m_tile_content_type == (int)MapUtil.ETileContentType.FIXED_RESOURCE)
                        {
                            // Fixed output uses the occupier's load rate as speed; varying output
                            // spreads the remaining supply over the occupier's load time.
                            t_tile.m_draw_speed = action_param.m_new_load_rate;
                        }
                        else if (t_tile.m_wild_base.m_tile_content_type == (int)MapUtil.ETileContentType.VARY_RESOURCE)
                        {
                            t_tile.m_draw_speed = t_tile.m_supply_left_num / action_param.m_load_time;
                        }
                    }
                    else
                    {
                        // An owned tile with no matching action only logs; its occupation fields
                        // keep their defaults.
                        UnityEngine.Debug.LogError("action error!");
                    }

                }

                // Remaining supply is reported including what marches already carry.
                t_tile.m_supply_left_num += (int)t_tile.m_has_load_num;
            }
        }

        // Server tiles never show the fire marker; only LocalMapTile computes it.
        t_tile.m_need_show_fire = 0;

        return t_tile;

    }

    //通过数据层的数据组装tileDtat
    public static void ParseMapTileBasic(JSONObject data, ref MapTileBase tile)
    {
        // Fields are read by position through E_MAP_TILE_BASIC; coordinate and province always
        // follow from the tile id.
        tile.m_tile_id = (int)data[(int)E_MAP_TILE_BASIC.ID].l;
        tile.m_block_id = (int)data[(int)E_MAP_TILE_BASIC.BLOCK_ID].l;
        tile.m_tile_coord = CityModel.IdToCoord(tile.m_tile_id);
        tile.m_province_id = CityModel.CoordToProvince(tile.m_tile_coord);

        tile.m_tile_type = (int)data[(int)E_MAP_TILE_BASIC.TYPE].l;
        tile.m_tile_level = (int)data[(int)E_MAP_TILE_BASIC.LEVEL].l;
        // Level 0 is read as 1, which keeps level-minus-one indexes such as those in ParseWildBase
        // at 0 or above.
        if (tile.m_tile_level == 0)
            tile.m_tile_level = 1;

        tile.m_status = (int)data[(int)E_MAP_TILE_BASIC.STATUS].l;
        tile.m_force = data[(int)E_MAP_TILE_BASIC.FORCE].l;
        tile.m_force_kill = data[(int)E_MAP_TILE_BASIC.FORCE_KILL].l;

        tile.m_owner_id = (int)data[(int)E_MAP_TILE_BASIC.OWNER_ID].l;
        tile.m_owner_name = data[(int)E_MAP_TILE_BASIC.OWNER_NAME].str;

        tile.m_alliance_id = (int)data[(int)E_MAP_TILE_BASIC.ALLIANCE_ID].l;
        tile.m_alliance_name = data[(int)E_MAP_TILE_BASIC.ALLIANCE_NAME].str;
        // Tiles without an alliance show label 25 instead of the server's alliance name.
        if (tile.m_alliance_id == 0)
        {
            tile.m_alliance_name = DocmData.GetLabel(25);
        }
        //since 0.1
        tile.m_tile_name = data[(int)E_MAP_TILE_BASIC.NAME].str;

        tile.m_supply_left_rate = data[(int)E_MAP_TILE_BASIC.SUPPLY_LEFT_RATE].l;

        tile.m_server_type = (int)data[(int)E_MAP_TILE_BASIC.SERVER_TYPE].l;
        tile.m_player_icon_name = DataUtil.GetIconName(ICON_TYPE.PLAYER, (int)data[(int)E_MAP_TILE_BASIC.PLAYER_ICON].l);

        tile.m_city_heart_type = (int)data[(int)E_MAP_TILE_BASIC.IS_CITY_HEART].l;

        //since 0.2
        tile.m_alliance_nick_name = data[(int)E_MAP_TILE_BASIC.ALLIANCE_NICK].str;

        tile.m_block_size = (int)data[(int)E_MAP_TILE_BASIC.TILE_SIZE].l;

        //since 0.3

        tile.m_alliance_flag_id = (int)data[(int)E_MAP_TILE_BASIC.ALLIANCE_ICON].l;

        tile.m_war_smoke_end_time = data[(int)E_MAP_TILE_BASIC.WAR_SMOKE_END_TIME].l;

        //since 0.4
        tile.m_monster_cur_hp = (int)data[(int)E_MAP_TILE_BASIC.MONSTER_CUR_HP].l;
        tile.m_tile_end_time = data[(int)E_MAP_TILE_BASIC.TILE_END_TIME].l;

        tile.m_server_id = (int)data[(int)E_MAP_TILE_BASIC.TILE_SERVER_ID].l;

        // Flags arrive as ints and only the value 1 counts as true.
        tile.m_has_capture_dragon = (int)data[(int)E_MAP_TILE_BASIC.IS_CAPTURE_DRAGON].l == 1;

        tile.m_war_fire_end_time = data[(int)E_MAP_TILE_BASIC.WAR_FIRE_END_TIME].l;

        tile.m_reinforce_queue_limit = (int)data[(int)E_MAP_TILE_BASIC.REINFORCE_QUEUE_LIMIT].l;
        tile.m_reinforce_queue_num = (int)data[(int)E_MAP_TILE_BASIC.REINFORCE_QUEUE_NUM].l;
        tile.m_age = data[(int)E_MAP_TILE_BASIC.TILE_AGE].n1;

        tile.m_owner_vip_level = (int)data[(int)E_MAP_TILE_BASIC.PLAYER_VIP_LEVEL].l;
        tile.m_owner_vip_end_time = data[(int)E_MAP_TILE_BASIC.PLAYER_VIP_END_TIME].l;
        tile.m_owner_alliance_pos = (int)data[(int)E_MAP_TILE_BASIC.PLAYER_ALLIANCE_POS].l;

        tile.m_throne_tax_rate = (int)data[(int)E_MAP_TILE_BASIC.THRONE_TAX_RATE].l;
        tile.m_owner_level = (int)data[(int)E_MAP_TILE_BASIC.PLAYER_LEVEL].l;
        //统一保护时间
        tile.m_protect_end_time = (int)data[(int)E_MAP_TILE_BASIC.PROTECT_TIME].l;

        tile.m_city_tile_id = (int)data[(int)E_MAP_TILE_BASIC.CITY_TILE_ID].l;
        tile.m_is_move_city = (int)data[(int)E_MAP_TILE_BASIC.IS_MOVE_CITY].l == 1 ? true : false;

        // Positions 37, 39, 40 and 41 are read by number rather than through E_MAP_TILE_BASIC.
        tile.m_gathering_player_num = data[37].n1;
        tile.m_reinforce_limit = data[39].n1;
        tile.m_reinforce_num = data[40].n1;

        // Common tiles take their type from the local terrain, overriding the server value, so
        // they match what LocalMapTile builds.
        if (tile.m_server_type == (int)MapUtil.ETileServerType.COMMON_TILE)
        {
            //读取类型
            tile.m_tile_type = MapModel.GetTileTypeByPos(tile.m_tile_coord.m_x, tile.m_tile_coord.m_y);
        }

        tile.m_alliance_relation = AllianceModel.GetAllianceRelation(tile.m_alliance_id);

        // m_kindom_id must be set before UpdateTileBelongType, which reads it through
        // CheckTileIsEnemy; the belong update stays last because it also needs owner, alliance,
        // server type and server id.
        tile.m_kindom_id = data[41].n1;

        // 更新归属类型：己方、盟友、中立、敌对、丢失[占领活动时归属为中立议会]
        UpdateTileBelongType(ref tile);
    }


    /// <summary>
    /// Prices a GATHER march to the coordinate and returns the time MarchSelectModel computes; what
    /// it writes to t0 is discarded. RequestHeroAttack and RequestHeroOccupy send this as key0.
    /// </summary>
    public static long GetTileArriveTime(Coord coord)
    {
        MarchSelectParam param = default(MarchSelectParam);
        param.m_march_type = MarchSelectModel.MarchType.GATHER;
        param.m_target_coord = coord;
        float t0 = 0f;
        long diff = MarchSelectModel.GetMarchTime(ref param,ref t0);
        return diff;
    }

    static private void ParseWildBase(ref MapTileBase tile, JSONObject data)
    {

        WildBase wild_base = default(WildBase);
        // m_server_tile_type stays -1 when the entry has no valid wild data, and everything else
        // below keeps its default.
        wild_base.m_server_tile_type = -1;
        if (JSONObject.IsValid(data) && JSONObject.IsValid(data["basic"]))
        {
            wild_base.m_server_tile_type = (int)data["basic"]["a0"].l;
            wild_base.m_reward_get_way = (int)data["basic"]["a1"].l;
            wild_base.m_tile_content_type = (int)data["basic"]["a2"].l;
            wild_base.m_tile_content_get_way = (int)data["basic"]["a3"].l;
            wild_base.m_tile_lottery_get_way = (int)data["basic"]["a4"].l;
            wild_base.m_tile_cost_energy_way = (int)data["basic"]["a5"].l;
            if (data["basic"].HasField("a14"))
            {
                // a11 and a12 are per-level arrays indexed by level minus one, read only when a14
                // exists; a level 3 tile reads a11[2] and a12[2].
                wild_base.m_max_gather_player_num = (int)data["basic"]["a11"][tile.m_tile_level - 1].l;
                wild_base.m_nest_disappear_time = (long)data["basic"]["a12"][tile.m_tile_level - 1].l;
                wild_base.m_original_monster_id = (int)data["basic"]["a14"].n1;
            }

            wild_base.m_reward_list = DataUtil.ParseRewardList(data["reward"]);

            // The icon and background names come from the MAP_WILD_UI part, the reward list from
            // reward.
            wild_base.m_icon_name = data[MapUtil.MAP_WILD_UI]["a0"].str;
            wild_base.m_background_name = data[MapUtil.MAP_WILD_UI]["a1"].str;



            if (JSONObject.IsValid(data["ak_type"]))
            {
                // ak_type holds three entries in order dragon, knight, troop, each read as select
                // type, lower limit and upper limit.
                tile.m_dragon_limit.m_select_type = (int)data["ak_type"][0]["a0"].l;
                tile.m_dragon_limit.m_lower_limit_num = (int)data["ak_type"][0]["a1"].l;
                tile.m_dragon_limit.m_upper_limit_num = (int)data["ak_type"][0]["a2"].l;


                tile.m_knight_limit.m_select_type = (int)data["ak_type"][1]["a0"].l;
                tile.m_knight_limit.m_lower_limit_num = (int)data["ak_type"][1]["a1"].l;
                tile.m_knight_limit.m_upper_limit_num = (int)data["ak_type"][1]["a2"].l;


                tile.m_troop_limit.m_select_type = (int)data["ak_type"][2]["a0"].l;
                tile.m_troop_limit.m_lower_limit_num = (int)data["ak_type"][2]["a1"].l;
                tile.m_troop_limit.m_upper_limit_num = (int)data["ak_type"][2]["a2"].l;
            }

            if (JSONObject.IsValid(data["dragon_energy_cost"]))
            {
                //基础伤害
                int energy_cost = (int)data["dragon_energy_cost"].l;

                //额外的寻路降低
                int buff = BuffModel.GetTotalBuff((int)BufferType.RESEARCH_HEROENERGY_ROLLBACK, true);
                // The buff counts in steps of 0.01 percent: cost / (1 + buff * 0.0001). Example:
                // cost 100 with buff 2500 gives 100 / 1.25 = 80. The unbuffed cost is kept for
                // UpdateTileHeroEnergyCost.
                tile.m_hero_energy_cost = (int)(energy_cost / (1.0f + buff * 0.0001f));

                tile.m_hero_energy_def_cost = energy_cost;

                //能产出的资源上限
                if (tile.m_hero_energy_cost != 0)
                {
                    // Max cost is the largest whole multiple of the cost that the hero's energy
                    // covers, at least one. Example: energy 250 and cost 80 give 3 and a max of
                    // 240; energy 50 gives 0, raised to 1, so 80. A zero cost uses the hero's
                    // maximum energy instead.
                    int mult = UserData.GetHeroEnergy() / tile.m_hero_energy_cost;
                    if (mult <= 0)
                    {
                        mult = 1;
                    }
                    tile.m_hero_energy_max_cost = mult * tile.m_hero_energy_cost;
                }
                else
                {
                    tile.m_hero_energy_max_cost = UserData.GetHeroMaxEnergy();
                }
            }
            //monster数据
            if (JSONObject.IsValid(data["monster_conf"]))
            {
                // monster_conf is read by position as required level, total hp, defense and force.
                tile.m_monster_request_level = (int)data["monster_conf"][0].l;
                tile.m_monster_total_hp = (int)data["monster_conf"][1].l;
                tile.m_monster_defense = (int)data["monster_conf"][2].l;

                tile.m_monster_force = (int)data["monster_conf"][3].l;
            }

            //城堡等级需求
            if (JSONObject.IsValid(data["r"]))
            {
                tile.m_castle_require_level = (int)data["r"].l;
            }
            //建筑物需求的科技
            JSONObject research_json = data["research"];
            if (JSONObject.IsValid(research_json))
            {
                // The list is created only when research is present, so m_depend_research_id_list
                // stays null for tiles without it.
                tile.m_depend_research_id_list = new List<int>();
                for (int i = 0; i < research_json.list_count; i++)
                {
                    tile.m_depend_research_id_list.Add((int)research_json[i].l);
                }
            }
            //sub_series
            if (JSONObject.IsValid(data["sub_series"]))
                tile.m_sub_series = (int)data["sub_series"].l;
        }
        // Assigned in one step at the end; an entry without valid data resets m_wild_base to the
        // default with type -1.
        tile.m_wild_base = wild_base;
    }

    private static bool IsCoordInRect(Vector2 left_down, Vector2 right_up, Coord coord)
    {
        // Corners may come in any order since min and max are taken per axis, and edges count as
        // inside. Float corners are truncated toward zero, so (2.7, 3.9) acts as (2, 3).
        int m_min_x = (int)Mathf.Min(left_down.x, right_up.x);
        int m_max_x = (int)Mathf.Max(left_down.x, right_up.x);

        int m_min_y = (int)Mathf.Min(left_down.y, right_up.y);
        int m_max_y = (int)Mathf.Max(left_down.y, right_up.y);

        if (coord.m_x >= m_min_x &&
            coord.m_x <= m_max_x &&
            coord.m_y >= m_min_y &&
            coord.m_y <= m_max_y)
            return true;

        return false;
    }


    private static float BlockDistance(int block_0, int block_1)
    {
        // Euclidean distance between block centers, in coordinate units, from GetBlockArea.
        // Example: block 1 spans 0 to 10 with center (5, 5), block 1001 spans 10 to 20 with center
        // (15, 5), so the distance is 10.
        float dis = 0.0f;
        MapArea map_area_0 = GetBlockArea(block_0);
        MapArea map_area_1 = GetBlockArea(block_1);


        float ct_x_0 = ((float)map_area_0.m_max_x + (float)map_area_0.m_min_x) / 2.0f;
        float ct_y_0 = ((float)map_area_0.m_max_y + (float)map_area_0.m_min_y) / 2.0f;


        float ct_x_1 = ((float)map_area_1.m_max_x + (float)map_area_1.m_min_x) / 2.0f;
        float ct_y_1 = ((float)map_area_1.m_max_y + (float)map_area_1.m_min_y) / 2.0f;

        dis = Mathf.Sqrt(Mathf.Pow(ct_x_0 - ct_x_1, 2.0f) + Mathf.Pow(ct_y_0 - ct_y_1, 2.0f));

        return dis;
    }

    /// <summary>
    /// 根据服务器类型,归属联盟信息和玩家联盟信息更新块的归属类型
    /// </summary>
    /// <param name="tile"></param>
    public static void UpdateTileBelongType(ref MapTileBase tile)
    {
        // Starts as UNOWNED; monster territory and united tomb tiles return with that value and
        // skip the resource override at the end as well.
        tile.m_belong_type = (int)MapUtil.ETileBelongType.UNOWNED;

        //谷场和怪物巢穴不存在归属
        if (tile.m_server_type == (int)MapUtil.ETileServerType.MONSTER_TERRITORY ||
            tile.m_server_type == (int)MapUtil.ETileServerType.UNITED_TOMB)
            return;

        //先用玩家id判断
        if (tile.m_owner_id == UserData.GetUserId())
        {
            // Ownership by player id is checked first, before any alliance test.
            tile.m_belong_type = (int)MapUtil.ETileBelongType.TYPE_SELF;
        }
        //如果玩家id不匹配，就判断联盟，要求客户端玩家有联盟，并且对方联盟id有效
        else if (AllianceModel.HasJoin() && AllianceModel.IsValidId(tile.m_alliance_id))
        {
            //联盟id和客户端联盟inid匹配，则为盟友（自己的联盟都没有，不可能联盟）
            if (tile.m_alliance_id == AllianceModel.AllianceId())
            {
                // Order inside the alliance branch: same alliance, then theme-event enemy, then
                // diplomatic relation, where 3 and 1 are handled as marked below.
                tile.m_belong_type = (int)MapUtil.ETileBelongType.TYPE_UNION;
            }
            //联盟id不匹配，需要判断客户端是否设定了这个块的仇恨
            else if (CheckTileIsEnemy(tile))
            {
                tile.m_belong_type = (int)MapUtil.ETileBelongType.TYPE_CONFLICT;
            }
            //联盟不匹配，没有仇恨则判断属于什么关系
            else
            {
                int alliance_relation = AllianceModel.GetAllianceRelation(tile.m_alliance_id);
                if (alliance_relation == 3)//盟友
                    tile.m_belong_type = (int)MapUtil.ETileBelongType.TYPE_WERID;
                else if (alliance_relation == 1)//敌对
                    tile.m_belong_type = (int)MapUtil.ETileBelongType.TYPE_FOE;
                else//不是盟友\敌对，中立
                    tile.m_belong_type = (int)MapUtil.ETileBelongType.TYPE_UNKNOWN;
            }
        }
        //客户端没联盟被敌对设定，则判断块的归属玩家是否被敌对
        else if (CheckTileIsEnemy(tile))
        {
            // Without alliances on both sides, the enemy check still runs; otherwise any tile with
            // an owner becomes TYPE_UNKNOWN, and an ownerless one stays UNOWNED.
            tile.m_belong_type = (int)MapUtil.ETileBelongType.TYPE_CONFLICT;
        }
        //如果有归属玩家，设为归属，不能是无归属玩家里包括有玩家或者联盟的
        else if (tile.m_owner_id > 0)
        {
            tile.m_belong_type = (int)MapUtil.ETileBelongType.TYPE_UNKNOWN;
        }

        //以上只是根据协议修正己方和归属类型，如果必须是己方，则需要行军数据判断
        if (tile.m_server_type == (int)MapUtil.ETileServerType.RESOURCE_CAMP ||
            tile.m_server_type == (int)MapUtil.ETileServerType.RESOURCE_MINE)
        {
            // For camps and mines held by the player's alliance, an arrived OCCUPY_FIXED action of
            // the player on this tile makes it the player's own and rewrites m_owner_id, which
            // ParseMapTileBase then relies on to find the occupying action; only OCCUPY_FIXED is
            // checked here, while ParseMapTileBase also looks at the agency type.
            if (tile.m_owner_id > 0 && AllianceModel.HasJoin() && tile.m_alliance_id == AllianceModel.AllianceId())
            {
                List<ActionDetail> detail_arrive_list = ActionModel.GetActionDetailListByStatus(
                    ActionModel.ACTION_TYPE_OCCUPY_FIXED,
                    ActionModel.ACTION_STATUS_ARRIVED);
                for (int i = 0; i < detail_arrive_list.Count; ++i)
                {
                    if (detail_arrive_list[i].m_target_city_id == tile.m_tile_id)
                    {
                        tile.m_belong_type = (int)MapUtil.ETileBelongType.TYPE_SELF;
                        tile.m_owner_id = UserData.GetUserId();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks which id goes to ThemeEventModel.IsEnemiesCity per server type: the server id for
    /// manors and fire idols, the kingdom id for captain cities, DUI cities and camps; camps and
    /// fire idols also need an owner. Any other type is never an enemy.
    /// </summary>
    private static bool CheckTileIsEnemy(MapTileBase tile)
    {
        bool is_enemy = false;
        switch (tile.m_server_type)
        {
            case (int)MapUtil.ETileServerType.MANOR:
                if (ThemeEventModel.IsEnemiesCity(tile.m_server_id))
                {
                    is_enemy = true;
                }
                break;
            case (int)MapUtil.ETileServerType.CITY_CAPTAIN:
            case (int)MapUtil.ETileServerType.DUI_CITY:
                if (ThemeEventModel.IsEnemiesCity(tile.m_kindom_id))
                {
                    is_enemy = true;
                }
                break;
            case (int)MapUtil.ETileServerType.RESOURCE_CAMP:
                if (tile.m_owner_id > 0 && ThemeEventModel.IsEnemiesCity(tile.m_kindom_id))
                {
                    is_enemy = true;
                }
                break;
            case (int)MapUtil.ETileServerType.FIRE_IDOL:
                if (tile.m_owner_id > 0 && ThemeEventModel.IsEnemiesCity(tile.m_server_id))
                {
                    is_enemy = true;
                }
                break;
            default:
                is_enemy = false;
                break;
        }

        return is_enemy;
    }

    /// <summary>
    /// 响应active变化，刷新能量消耗
    /// </summary>
    /// <param name="tile"></param>
    public static void UpdateTileHeroEnergyCost(ref MapTileBase tile)
    {
        // Recomputes only the buffed cost from the stored unbuffed one, with the same formula as
        // ParseWildBase; m_hero_energy_max_cost is left as it was.
        int energy_cost = tile.m_hero_energy_def_cost;

        int buff = BuffModel.GetTotalBuff((int)BufferType.RESEARCH_HEROENERGY_ROLLBACK, true);
        tile.m_hero_energy_cost = (int)(energy_cost / (1.0f + buff * 0.0001f));
    }

    public static MdNetParam RequestHeroAttack(MapTileBase mtb, bool is_max_atk = false)
    {
        // Only builds the march_hero_attack parameters for the caller to send; key2 is 1 for a max
        // attack, else 0.
        MdNetParam param = new MdNetParam(Const.s_server_url, "march_hero_attack", 0, false, false, false, false, false);
        param.AddParam("key0", GetTileArriveTime(mtb.m_tile_coord));
        param.AddParam("key1", mtb.m_tile_id);
        param.AddParam("key2", is_max_atk?1:0);

        return param;
    }

    public static MdNetParam RequestHeroOccupy(MapTileBase mtb)
    {
        // Only builds the march_hero_occupy parameters, with the arrival time computed at build
        // time.
        MdNetParam param = new MdNetParam(Const.s_server_url, "march_hero_occupy", 0, false, false, false, false, false);
        param.AddParam("key0", GetTileArriveTime(mtb.m_tile_coord));
        param.AddParam("key1", mtb.m_tile_id);

        return param;
    }

    /// <summary>
    /// //获取一个类型中最近坐标
    /// </summary>
    /// <param name="tile_type"></param>
    /// <returns></returns>
    public static Coord GetMinDistanceCoordByTileType(int tile_type)
    {
        // -1 is what GetTileTypeByResId returns for an unknown resource; it is rejected with (-1,
        // -1).
        if (tile_type == -1)
        {
            UnityEngine.Debug.LogError("the tile type is error, tile_type=" + tile_type);
            return new Coord(-1, -1);
        }

        Coord main_city_coord = CityModel.IdToCoord(UserData.GetCityId());

        int min_dis = int.MaxValue;
        Coord min_coord = new Coord(-1, -1);
        // Only tiles in m_block_cache are searched, so the result is the nearest loaded tile of
        // that type to the player's city, or (-1, -1) if none is loaded. Distances are rounded up,
        // and on a tie the first tile found is kept.
        foreach (DictionaryEntry item in m_block_cache)
        {
            Hashtable tiles = ((MapCacheNode)m_block_cache[item.Key]).m_tile_cache;
            foreach (DictionaryEntry child_item in tiles)
            {
                MapTileBase dis_tile = (MapTileBase)tiles[child_item.Key];

                int temp_dis = Mathf.CeilToInt(MarchSelectModel.GetDistance(main_city_coord, dis_tile.m_tile_coord));

                if (dis_tile.m_tile_type == tile_type &&
                    temp_dis < min_dis)
                {
                    min_coord = dis_tile.m_tile_coord;
                    min_dis = temp_dis;
                }
            }
        }

        return min_coord;
    }

    /// <summary>
    /// //获取一个类型中最近坐标
    /// </summary>
    /// <returns></returns>
    public static Coord GetMinDistanceAttackedPlayerCoord()
    {

        Coord main_city_coord = CityModel.IdToCoord(UserData.GetCityId());

        int min_dis = int.MaxValue;
        Coord min_coord = new Coord(-1, -1);
        // Same search over loaded tiles, for captain cities of unknown belonging that are city
        // hearts.
        foreach (DictionaryEntry item in m_block_cache)
        {
            Hashtable tiles = ((MapCacheNode)m_block_cache[item.Key]).m_tile_cache;
            foreach (DictionaryEntry child_item in tiles)
            {
                MapTileBase dis_tile = (MapTileBase)tiles[child_item.Key];

                int temp_dis = Mathf.CeilToInt(MarchSelectModel.GetDistance(main_city_coord, dis_tile.m_tile_coord));

                if (dis_tile.m_server_type == (int)MapUtil.ETileServerType.CITY_CAPTAIN &&
                    dis_tile.m_belong_type == (int)MapUtil.ETileBelongType.TYPE_UNKNOWN &&
                    dis_tile.m_city_heart_type == (int)MapUtil.ETileCityHeartType.YES &&
                    temp_dis < min_dis)
                {
                    min_coord = dis_tile.m_tile_coord;
                    min_dis = temp_dis;
                }
            }
        }

        return min_coord;
    }

    public static Coord GetMinDistanceResCoordById(int res_id)
    {
        // Maps the resource id to a tile type and searches for it; the -1 check repeats the one in
        // GetMinDistanceCoordByTileType.
        int tile_type = GetTileTypeByResId(res_id);
        if (tile_type == -1)
        {
            UnityEngine.Debug.LogError("the resource id is error, tile_type=" + tile_type);
            return new Coord(-1, -1);
        }

        return GetMinDistanceCoordByTileType(tile_type);
    }

    public static int GetTileTypeByResId(int res_id)
    {
        int tile_type = -1;
        // Resource ids 0 to 4 map to food, wood, stone, silver and gold tile types; any other id
        // gives -1.
        switch (res_id)
        {
            case 0:
                tile_type = (int)CityTile.Tile.Food;
                break;
            case 1:
                tile_type = (int)LumberTile.Tile.Wood1;
                break;
            case 2:
                tile_type = (int)StoneTile.Tile.Stone1;
                break;
            case 3:
                tile_type = (int)SilverTile.Tile.Silver1;
                break;
            case 4:
                tile_type = (int)GoldTile.Tile.Gold;
                break;
        }

        return tile_type;
    }

    /// <summary>
    /// 更新块的基础信息
    /// </summary>
    /// <param name="tile"></param>
    public static void UpdateTileNameDesc(ref MapTileBase tile)
    {
        //buff之类的暂时没有名字
        switch (tile.m_server_type)
        {
            // Terrain-like types take name and level description from the tile tables; manors and
            // fire idols get only a name; other types keep the name already set from server data.
            case (int)MapUtil.ETileServerType.COMMON_TILE:
            case (int)MapUtil.ETileServerType.RESOURCE_CAMP:
            case (int)MapUtil.ETileServerType.RESOURCE_MINE:
            case (int)MapUtil.ETileServerType.MONSTER_TERRITORY:
            case (int)MapUtil.ETileServerType.UNITED_TOMB:
            case (int)MapUtil.ETileServerType.VIP_SMALL_CITY:
            case (int)MapUtil.ETileServerType.VIP_MEDIUM_CITY:
            case (int)MapUtil.ETileServerType.VIP_LARGE_CITY:
               tile.m_tile_name = MapModel.TileName(tile.m_tile_type);
                tile.m_tile_desc = MapModel.TileDesc(tile.m_tile_type, tile.m_tile_level);
                break;
            case (int)MapUtil.ETileServerType.MANOR:
                tile.m_tile_name = ManorModel.GetManorName(tile); 
                break;
            case (int)MapUtil.ETileServerType.FIRE_IDOL:
                tile.m_tile_name = MapIdolModel.GetIdolName(MapIdolModel.MapPosToIdolId(tile.m_tile_id));
                break;
            default:
                break;
    
        }
    }

    /// <summary>
    /// Converts between two id schemes: the center goes from CityModel ids to FreeMapCreate ids,
    /// FreeMapCreate lists the area, and each result is converted back to CityModel ids.
    /// </summary>
    public static List<int> GetAllCoords(int center, int size)
    {
        Coord center_coord = CityModel.IdToCoord(center);
        int center_new = FreeMapCreate.CoordToId(center_coord.m_x, center_coord.m_y);

        List<int> temp_id = FreeMapCreate.GetAllCoords(center_new, size);
        List<int> temp_id_new = new List<int>();

        foreach (int id in temp_id)
        {
            temp_id_new.Add(CityModel.CoordToId(FreeMapCreate.IdToCoord(id)));
        }

        return temp_id_new;
    }

    //精简的坐标环绕
    public static List<int> GetAllDirCoords(int center_x, int center_y, int r)
    {
        List<int> temp_id_new = new List<int>();

        // Covers the square of side 2r+1 around the center but skips cells where |x|+|y| is 2r or
        // more, which are only the four corners. Example: r = 1 keeps 5 of 9 cells, a plus shape;
        // r = 2 keeps 21 of 25; r = 0 keeps none. Cells failing MdUtil.CheckCoordVaild are
        // dropped.
        for (int x = -r; x <= r; x++)
        {
            for (int y = -r; y <= r; y++)
            {
                if (Mathf.Abs(x) + Mathf.Abs(y) < r * 2)
                {
                    int x_new = (int)(x + center_x);
                    int y_new = (int)(y + center_y);
                    if(MdUtil.CheckCoordVaild(x_new,y_new))
                        temp_id_new.Add(CityModel.CoordToId(x_new,y_new));
                }
            }
        }

        return temp_id_new;
    }

    /// <summary>
    /// Sums m_own over the list; an empty list gives 0.
    /// </summary>
    public static long GetHasLoadFromResourceList(List<Resource> m_resource)
    {
        long has_load = 0L;
        for (int i = 0, count = m_resource.Count; i < count; ++i)
        {
            has_load += m_resource[i].m_own;
        }

        return has_load;
    }

    public static bool IsPeaceTime(MapTileBase tile)
    {
        bool ret = false;

        // Fire idols are at peace only when the status is exactly 4, manors only when it is
        // exactly 1, other tiles when bit 0 or bit 2 is set. Example: status 5 is peace for an
        // ordinary tile but for neither a manor nor a fire idol.
        if (tile.m_server_type == (int)MapUtil.ETileServerType.FIRE_IDOL)
            ret = tile.m_status == (1 << 2);
        else if (tile.m_server_type == (int)MapUtil.ETileServerType.MANOR)
            ret = tile.m_status == (1 << 0);
        else
            ret = ((tile.m_status & (1 << 0)) == (1 << 0) || (tile.m_status & (1 << 2)) == (1 << 2)) ? true : false;

        return ret;
    }

    public static bool IsStatusFit(MapTileBase tile, int status)
    {
        // True when every bit of status is set on the tile; a status of 0 always gives true.
        return (tile.m_status & status) == status;
    }

    public static bool IsMapTileChange(MapTileBase m_map_tile, MapTileBase m_last_map_tile)
    {
        // Lists the fields that count as a visible change; supply, combo and limit fields are not
        // compared, so a change only there returns false.
        if (m_map_tile.m_tile_id != m_last_map_tile.m_tile_id ||
        m_map_tile.m_server_type != m_last_map_tile.m_server_type ||
        m_map_tile.m_tile_type != m_last_map_tile.m_tile_type ||
        m_map_tile.m_tile_level != m_last_map_tile.m_tile_level ||
        m_map_tile.m_status != m_last_map_tile.m_status ||
        m_map_tile.m_player_icon_name != m_last_map_tile.m_player_icon_name ||
        m_map_tile.m_force != m_last_map_tile.m_force ||
        m_map_tile.m_owner_id != m_last_map_tile.m_owner_id ||
        m_map_tile.m_alliance_id != m_last_map_tile.m_alliance_id ||
        m_map_tile.m_protect_end_time != m_last_map_tile.m_protect_end_time ||
        m_map_tile.m_alliance_relation != m_last_map_tile.m_alliance_relation ||
        m_map_tile.m_belong_type != m_last_map_tile.m_belong_type ||
        m_map_tile.m_monster_cur_hp != m_last_map_tile.m_monster_cur_hp ||
        m_map_tile.m_is_valid != m_last_map_tile.m_is_valid ||
        m_map_tile.m_has_capture_dragon != m_last_map_tile.m_has_capture_dragon ||
        m_map_tile.m_alliance_nick_name != m_last_map_tile.m_alliance_nick_name ||
        m_map_tile.m_owner_name != m_last_map_tile.m_owner_name ||
        m_map_tile.m_alliance_name != m_last_map_tile.m_alliance_name ||
        m_map_tile.m_war_fire_end_time != m_last_map_tile.m_war_fire_end_time ||
        m_map_tile.m_war_smoke_end_time != m_last_map_tile.m_war_smoke_end_time ||
        m_map_tile.m_end_time != m_last_map_tile.m_end_time ||
        m_map_tile.m_kindom_id != m_last_map_tile.m_kindom_id)
            return true;

        return false;
    }

    public static string TileName(int type)
    {
        // Forest0 shares Forest1's name entry.
        if (type == (int)ForestTile.Tile.Forest0)
            type = (int)ForestTile.Tile.Forest1;

        DocmBaseData.Tile tile = new DocmBaseData.Tile();
        if (DocmData.TryGetTileById(type, ref tile))
        {
            return tile.name;
        }
        else
            return "fake_tile_name:" + type;
    }

    public static string TileDesc(int type, int level)
    {
        DocmBaseData.Tile tile = new DocmBaseData.Tile();
        if (DocmData.TryGetTileById(type, ref tile))
        {
            List<string> d = tile.level_desc;
            if (d != null)
            {
                // A level from 1 to the list size picks that entry; any other level, 0 or above
                // the size, falls back to the first. Example: with 3 descriptions, level 2 gives
                // d[1] and level 5 gives d[0]. A null or empty list gives the fake description.
                if (level <= d.Count && level - 1 >= 0)
                {
                    return d[level - 1];
                }
                else if (d.Count > 0)
                {
                    return d[0];
                }
            }
            return "fake_tile_desc:" + type + ", " + level;
        }
        else
            return "fake_tile_name";
    }

   

    public static string GetIndexStr(int id)
    {
        // Ids 1 to 3 have fixed labels; any other id uses label 136 filled with the id.
        switch (id)
        {
            case 1:
                return DocmData.GetLabel(133);
            case 2:
                return DocmData.GetLabel(134);
            case 3:
                return DocmData.GetLabel(135);
            default:
                return DocmData.GetEscLabel(136,id.ToString());
        }
    }


    /// <summary>
    /// Cached grid periods for forest fire markers; 0 in both means not computed yet. Once set they
    /// persist, since Init does not reset them.
    /// </summary>
    private static int m_normal_x = 0;
    private static int m_normal_y = 0;

    /// <summary>
    /// The same cache for desert tiles.
    /// </summary>
    private static int m_desert_x = 0;
    private static int m_desert_y = 0;

    /// <summary>
    /// Decides whether a forest or desert tile shows fire: 0 for none, 1 or 2 for the two kinds.
    /// count1 weighs kind 1 and precision is the sum of both factors; tiles are picked on a grid
    /// whose periods from GetBase multiply to about 100 / precision, offset per tile by
    /// MapCreater's seed.
    /// </summary>
    private static int NeedShowFire(int x, int y, int type)
    {
        int precision = 0;
        int base_x = 0;
        int base_y = 0;
        float total = 0;
        int count1;
        if (type == (int)ForestTile.Tile.Forest1)
        {
            count1 = GameData.GetBasicFactor(CityConstFactorType.FOREST_TILE_GATHER_FIRE_RATE);
            precision = count1 + GameData.GetBasicFactor(CityConstFactorType.FOREST_TILE_GATHER_FIRE_RATE_TOTAL);
            if (m_normal_x == 0 && m_normal_y == 0)
            {
                // Example: weights 2 and 3 give precision 5 and total 20, and GetBase returns
                // periods 4 and 5.
                total = 100f / precision;
                GetBase(total, ref base_x, ref base_y);
                m_normal_x = base_x;
                m_normal_y = base_y;
            }
            else
            {
                base_x = m_normal_x;
                base_y = m_normal_y;
            }
        }
        else
        {
            count1 = GameData.GetBasicFactor(CityConstFactorType.DESERT_TILE_GATHER_FIRE_RATE);
            precision = GameData.GetBasicFactor(CityConstFactorType.DESERT_TILE_GATHER_FIRE_RATE_TOTAL) + count1;
            if (m_desert_x == 0 && m_desert_y == 0)
            {
                total = 100.0f / precision;
                GetBase(total, ref base_x, ref base_y);
                m_desert_x = base_x;
                m_desert_y = base_y;
            }
            else
            {
                base_x = m_desert_x;
                base_y = m_desert_y;
            }
        }

        int temp = MapCreater.GetSeed(x, y);
        // A tile shows fire only when its own x and y remainders match the seed's remainders for
        // those periods.
        int xx = temp % base_x;
        int yy = temp % base_y;

        if (x % base_x == xx && y % base_y == yy)
        {
            // Random.Range with ints excludes the upper bound, so rd runs from 1 to precision-1;
            // with precision 5 and count1 2, values 1 and 2 give kind 1 and values 3 and 4 give
            // kind 2. The draw happens per call, so the same tile can get a different kind each
            // time it is built.
            int rd = UnityEngine.Random.Range(1, precision);
            return rd <= count1 ? 1 : 2;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Splits total into two whole periods with x*y near total: x is the integer square root, and y
    /// is the whole number on either side of total/x whose product is closer. Example: total 12.5
    /// gives x = 3, the loop moves s to 4 and over to 5, and since 12.5 - 12 = 0.5 is not more than
    /// 15 - 12.5 = 2.5, y = 4.
    /// </summary>
    static private void GetBase(float total, ref int x, ref int y)
    {
        x = (int)Mathf.Sqrt(total);
        int mid = (int)total / x;
        int s = 0;
        int over = mid;
        while (x * over < total)
        {
            s = over;
            over++;
        }
        // When the loop never runs, s stays 0; for total 20 with x = 4 and over = 5, the test 20 >
        // 0 holds and y = 5.
        if (total - s * x > over * x - total)
        {
            y = over;
        }
        else
        {
            y = s;
        }
    }
}
