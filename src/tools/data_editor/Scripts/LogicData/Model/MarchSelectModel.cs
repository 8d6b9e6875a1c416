/*
 * Supports the march-selection flow: it picks troops up to a capacity, estimates travel time, lays
 * out queue slots and builds the server request for a march. GetMarchTime chooses a land speed and
 * a city speed from the march type and the troops. It then walks the points from GetRoadList,
 * where distance across city tiles is scaled before it is divided by the city speed. The
 * quick-pick methods start from GetTroopBriefList and return TroopSize lists, which RequestMarch
 * encodes through GetTroopCommandDesc. Four static lists cache slot layouts, and Init empties them
 * so the getters rebuild them on their next call.
 */
using System.Collections.Generic;
using UnityEngine;

public class MarchSelectModel
{
    // march types of MarchSelectParam.m_march_type, as MARCH_TYPE
    public static class MarchType
    {
        /// <summary>
        /// GATHER holds the same integer as MARCH_TYPE.DRAGON_ATTACK, so any comparison against
        /// GATHER matches that march type.
        /// </summary>
        public const int GATHER = (int)MARCH_TYPE.DRAGON_ATTACK;
    }

    // march targets of the MarchSelect window ("type"), as MARCH_TYPE
    public enum MarchTarget
    {
        /// <summary>
        /// MANOR_OCCUPY takes the numeric value of MARCH_TYPE.REINFORCE_THRONE.
        /// </summary>
        MANOR_OCCUPY = MARCH_TYPE.REINFORCE_THRONE,
    }

    //存储Reinforce出征选兵界面下方出征队列的位置状态信息；
    static List<MarchQueuePosBrief> m_reinforce_march_queue_brief_list = new List<MarchQueuePosBrief>();
    //存储没有带龙的出征队列的位置状态信息；
    static List<MarchQueuePosBrief> m_no_dragon_march_queue_brief_list = new List<MarchQueuePosBrief>();
    //存储带龙的出征队列的位置状态信息；
    static List<MarchQueuePosBrief> m_with_dragon_march_queue_brief_list = new List<MarchQueuePosBrief>();
    //存储运输界面下出征队列的位置状态信息；
    static List<MarchQueuePosBrief> m_transpirt_queue_brief_list = new List<MarchQueuePosBrief>();
    /// <summary>
    /// The getters below rebuild a layout only when its list is empty, so calling Init is the way
    /// shown here to force every cached layout to be recomputed. It recreates any null list before
    /// clearing it.
    /// </summary>
    public static void Init()
    {
        if (m_reinforce_march_queue_brief_list == null)
        {
            m_reinforce_march_queue_brief_list = new List<MarchQueuePosBrief>();
        }
        m_reinforce_march_queue_brief_list.Clear();

        if (m_no_dragon_march_queue_brief_list == null)
        {
            m_no_dragon_march_queue_brief_list = new List<MarchQueuePosBrief>();
        }
        m_no_dragon_march_queue_brief_list.Clear();

        if (m_with_dragon_march_queue_brief_list == null)
        {
            m_with_dragon_march_queue_brief_list = new List<MarchQueuePosBrief>();
        }
        m_with_dragon_march_queue_brief_list.Clear();

        if (m_transpirt_queue_brief_list == null)
        {
            m_transpirt_queue_brief_list = new List<MarchQueuePosBrief>();
        }
        m_transpirt_queue_brief_list.Clear();
    }
    /// <summary>
    /// 获取兵种列表
    /// </summary>
    /// <returns></returns>
    public static List<TroopBrief> GetTroopBriefList()
    {
        // RemoveAt works on the list that TrainModel returns, so that list itself loses the
        // entries with no troops owned.
        List<TroopBrief> list = TrainModel.GetTroopBriefList();
        // Walking backwards means RemoveAt only shifts entries that have already been checked, so
        // no entry is skipped.
        for (int i = list.Count - 1; i >= 0; i--)
        {
            if (list[i].m_own <= 0) list.RemoveAt(i);
        }
        return list;
    }
    /// <summary>
    /// Remaining reinforcement room on a tile, for example a limit of 500 with 320 present gives
    /// 180. The result is negative when the count is above the limit.
    /// </summary>
    public static int GetReinforceLimit(MapTileBase map)
    {
        return (int)map.m_reinforce_limit - map.m_reinforce_num;
    }
    /// <summary>
    /// Builds capacity from the TROOP_BOARD buff, then adds a percentage from TROOP_BOARD_ADD,
    /// which is stored in hundredths of a percent.
    /// </summary>
    public static long GetTroopsLimit(bool has_hero = true, int reinforce_limit = -1)
    {
        int limit = BuffModel.GetTotalBuff((int)MyColorData.BUFF_ARMY_TYPE.TROOP_BOARD, has_hero);
        // Dividing by 100 twice turns a buff of 2500 into the fraction 0.25.
        float percent = BuffModel.GetTotalBuff((int)MyColorData.BUFF_ARMY_TYPE.TROOP_BOARD_ADD, has_hero) / 100f / 100f;
        // With a base of 10000 and a percent of 0.25, the limit becomes 12500, and the int cast
        // drops any fraction.
        limit += (int)(limit * percent);
        // The default of -1 means no cap. Any value of 0 or more caps the result, so 12500 with a
        // reinforce_limit of 3000 gives 3000.
        if (reinforce_limit > -1)
            limit = Mathf.Min(limit, reinforce_limit);
        // While GuideModel reports a guide in progress, a limit of zero or below is replaced by
        // 200.
        if (GuideModel.IsGuideing() && limit <= 0)
            limit = 200;
        return limit;
    }
    /// <summary>
    /// Total carrying load: each troop's load times its count is summed, then raised by LOAD_BUFF
    /// in hundredths of a percent. Casting the load to long before multiplying keeps large counts
    /// from overflowing int. Entries with zero or negative counts add nothing.
    /// </summary>
    public static long GetLoadNum(List<TroopSize> troop_list, bool has_hero = true)
    {
        long loader_num = 0;
        foreach (TroopSize ts in troop_list)
        {
            if (ts.m_num > 0)
                loader_num += (long)TrainModel.GetTroopLoad(ts.m_id) * ts.m_num;
        }
        int buff = BuffModel.GetTotalBuff((int)MyColorData.BUFF_ARMY_TYPE.LOAD_BUFF, has_hero);
        // Integer arithmetic truncates. For example, 500 load with a buff of 2000 adds
        // 500*2000/10000 = 100, giving 600.
        loader_num += loader_num * buff / 10000;
        return loader_num;
    }
    /// <summary>
    /// Returns the rounded-up travel time for march_param. ret_buff is written only in the
    /// transport branch, so for every other type the caller's value stays as it was.
    /// </summary>
    public static int GetMarchTime(ref MarchSelectParam march_param, ref float ret_buff)
    {
        var TransTime = 0.0f;//运输时间；
        // MinSpeed divides land distance and MaxSpeed divides city distance. Both start at
        // float.MaxValue so any real speed lowers them; if nothing lowers MinSpeed, the guard
        // further down leaves the time at 0.
        var MinSpeed = float.MaxValue;//兵种最慢速度；
        var MaxSpeed = float.MaxValue;//兵种最快速度；
        //侦察出征直接按字典表速度填写；
        if (march_param.m_march_type == (int)MyColorData.MarchType.MT_SCOUT)
        {
            // Scouts use one table speed for both land and city segments.
            MinSpeed = (float)GameData.GetBasicFactor(129);
            MaxSpeed = MinSpeed;
        }
        else if(march_param.m_march_type == (int)MyColorData.MarchType.MT_DISPATCH_HERO)
        {
            //派遣英雄直接取地块到达时间；
            return (int)MapModel.GetTileArriveTime(march_param.m_target_coord);
        }
        else if (march_param.m_march_type == (int)MyColorData.MarchType.MT_TRANSPORT)
        {
            // ret_buff collects the TRANSPORT and SPEED_BOOST buffs, each divided by 100, so it is
            // a percent. Buffs of 2000 and 1000 give 30, which multiplies the base speed by 1.3.
            ret_buff = 0;
            MinSpeed = (float)GameData.GetBasicFactor(115);//运送资源按字典表基础运输速度；
            // 运转速度增加
            ret_buff += BuffModel.GetTotalBuff((int)MyColorData.BUFF_ARMY_TYPE.TRANSPORT, true) / 100.0f;
            // 运转速度加成(城管府印章)，奇石buff
            ret_buff += BuffModel.GetTotalBuff((int)MyColorData.BUFF_ARMY_TYPE.SPEED_BOOST, true) / 100.0f;
            MinSpeed *= 1.0f + ret_buff / 100.0f;
            MaxSpeed = MinSpeed;
        }
        else if(march_param.m_march_type == (int)MyColorData.MarchType.MT_DRAGON_ATTACK)
        {
            // A dragon attack starts from a table speed raised by DRAGON_FLY in hundredths of a
            // percent, so a buff of 1500 gives a factor of 1.15.
            MinSpeed = (float)GameData.GetBasicFactor(62);
            var buff_value = BuffModel.GetTotalBuff((int)MyColorData.BUFF_ARMY_TYPE.DRAGON_FLY, true);
            MinSpeed *= 1.0f + (float)buff_value / 10000.0f;
            MaxSpeed = MinSpeed;
        }
        else
        {
            // 龙出征增加的速度
            float dragon_inc_speed = 0f;
            // 行军速度增加 
            if (march_param.m_march_type == (int)MyColorData.MarchType.MT_REINFORCE ||
                march_param.m_march_type == (int)MyColorData.MarchType.MT_RALLY_REINFORCE ||
                march_param.m_march_type == (int)MyColorData.MarchType.MT_HELP)
                dragon_inc_speed += BuffModel.GetTotalBuff((int)MyColorData.BUFF_ARMY_TYPE.TROOP_SPEED, march_param.m_has_dragon) / 10000.0f;
            // The three type groups do not overlap, so each march type receives at most one of
            // TROOP_SPEED, TROOP_SPEED_CAMP or TROOP_SWAMP_SPEED. Each buff is queried with
            // m_has_dragon and divided by 10000 into a fraction.
            if (march_param.m_march_type == (int)MyColorData.MarchType.MT_RALLY_ATTACK ||
                march_param.m_march_type == (int)MyColorData.MarchType.MT_THRONE_DISPATCH)
                dragon_inc_speed += BuffModel.GetTotalBuff((int)MyColorData.BUFF_ARMY_TYPE.TROOP_SPEED_CAMP, march_param.m_has_dragon) / 10000.0f;
            if (march_param.m_march_type == (int)MyColorData.MarchType.MT_OCCUPY)
                dragon_inc_speed += BuffModel.GetTotalBuff((int)MyColorData.BUFF_ARMY_TYPE.TROOP_SWAMP_SPEED, march_param.m_has_dragon) / 10000.0f;
            // Only entries with a non-zero count take part, so the slowest troop actually sent
            // sets both speeds.
            foreach (TroopSize ts in march_param.m_troop_list)
            {
                if (ts.m_num != 0)
                {
                    // Speed is the base speed times one plus the shared fraction plus this troop's
                    // own buff. For example, base 20 with a shared fraction of 0.1 and a troop
                    // buff of 500 gives 20*1.15 = 23.
                    float speed = TrainModel.GetTroopSpeed(ts.m_id) * (1.0f + dragon_inc_speed + TrainModel.GetTroopSpeedBuff(ts.m_id, march_param.m_has_dragon) / 10000.0f);
                    if (MinSpeed > speed)
                        MinSpeed = speed;
                    // For MT_OCCUPY only the speed that feeds MaxSpeed also gets GROUND_SPEED,
                    // queried with true. City segments therefore move faster than land segments;
                    // for every other type MaxSpeed ends up equal to MinSpeed.
                    if (march_param.m_march_type == (int)MyColorData.MarchType.MT_OCCUPY)
                        speed = TrainModel.GetTroopSpeed(ts.m_id) * (1.0f + dragon_inc_speed + (TrainModel.GetTroopSpeedBuff(ts.m_id, march_param.m_has_dragon) + BuffModel.GetTotalBuff((int)MyColorData.BUFF_ARMY_TYPE.GROUND_SPEED, true)) / 10000.0f);  // 沼泽承包移动速度加成是后面的（城管府印章，水晶塔buff，奇石buff，宝箱buff）
                    if (MaxSpeed > speed)
                        MaxSpeed = speed;
                }
            }


        }
        // Source and target both use the current map server id, so the per-server offsets in
        // GetRoadList are looked up for that one server.
        var RoadList = GetRoadList(CityModel.GetCurrCoord(), march_param.m_target_coord, MapModel.GetMapSvrId(), MapModel.GetMapSvrId());

        var LandDis = 0.0f;//陆地路程距离；
        var CityDis = 0.0f;//都城路程的距离；
        // City distances are multiplied by 10000 over a table factor, so a factor of 5000 would
        // make each city segment count double.
        var EnemySpeed = 10000.0f / GameData.GetBasicFactor(124);
        var ExistCity = false;
        // Each pair of neighbouring points forms one segment, typed by its starting point. An
        // empty or one-point list runs no iterations and leaves both distances at 0.
        for (int i = 1; i < RoadList.Count; ++i)
        {
            MarchRoad tmp = RoadList[i - 1];
            MarchRoad road = RoadList[i];
            float dis = GetDistance(tmp.m_x, tmp.m_y, road.m_x, road.m_y);
            if (tmp.m_type == (int)MapData.TileType.TILE_CITY)//如果有都城位置，按手册计算；
            {
                ExistCity = true;
                dis *= EnemySpeed;//都城内敌人速度；

                CityDis += dis;
            }
            else
            {
                LandDis += dis;
            }
        }
        // The guard skips the formula when no troop lowered MinSpeed, for example an empty troop
        // list, so TransTime stays 0.
        if (0.0f < MinSpeed && MinSpeed < float.MaxValue)
            TransTime = (LandDis / MinSpeed + CityDis / MaxSpeed) * GameData.GetBasicFactor(128);
        // Minimum times apply only to a positive result, so a zero-length or unpriced march still
        // returns 0.
        if (TransTime > 0)
        {
            if (ExistCity)
            {
                // A route touching city tiles is raised to the table minimum. Otherwise occupy
                // types are floored at 5, a dragon attack at 3, and all other types at another
                // table minimum.
                TransTime = Mathf.Max(TransTime, GameData.GetBasicFactor(125));
            }
            else if (march_param.m_march_type == (int)MyColorData.MarchType.MT_OCCUPY ||
                    march_param.m_march_type == (int)MyColorData.MarchType.MT_DRAGON_OCCUPY)
            {
                TransTime = Mathf.Max(TransTime, 5.0f);
            }
            else if (march_param.m_march_type == (int)MyColorData.MarchType.MT_DRAGON_ATTACK)
            {
                TransTime = Mathf.Max(TransTime, 3.0f);
            }
            else
            {
                TransTime = Mathf.Max(TransTime, GameData.GetBasicFactor(130));
            }
        }
        // CeilToInt rounds any fraction up, so 12.2 becomes 13.
        return Mathf.CeilToInt(TransTime);
    }
    /// <summary>
    /// Samples the straight line between the two coords, each shifted by its server's offset. It
    /// records the start, every point where the line enters or leaves a city tile, and finally the
    /// target. The same coord on the same server returns an empty list.
    /// </summary>
    public static List<MarchRoad> GetRoadList(Coord source_coord, Coord target_coord, int source_sid, int target_sid)
    {
        var Roads = new List<MarchRoad>();
        if (source_coord.m_x == target_coord.m_x && source_coord.m_y == target_coord.m_y && source_sid == target_sid)
        {
            return Roads;
        }
        var source_offset_x = 0.0f;
        var source_offset_y = 0.0f;
        var target_offset_x = 0.0f;
        var target_offset_y = 0.0f;
        // The offsets are returned as floats but are truncated to int before being added to the
        // coords.
        MapModel.CheckAndGetRealCoord(source_sid, ref source_offset_x, ref source_offset_y);
        source_coord = new Coord(source_coord.m_x + (int)source_offset_x, source_coord.m_y + (int)source_offset_y);
        MapModel.CheckAndGetRealCoord(target_sid, ref target_offset_x, ref target_offset_y);
        target_coord = new Coord(target_coord.m_x + (int)target_offset_x, target_coord.m_y + (int)target_offset_y);

        var start = new MarchRoad();
        start.m_x = source_coord.m_x;
        start.m_y = source_coord.m_y;
        start.m_type = GetMarchTileTypeByPos(source_coord.m_x, source_coord.m_y);
        Roads.Add(start);

        var last_road_type = start.m_type;
        //*****让直线式画法在一定情况下尽可能转化为斜线画法 init*****
        if (source_coord.m_x == target_coord.m_x || Mathf.Abs(source_coord.m_y - target_coord.m_y) > Mathf.Abs(source_coord.m_x - target_coord.m_x))
        {
            //竖线作为 x = f[y] 处理
            var _dy = (source_coord.m_y <= target_coord.m_y) ? 1 : -1;
            //基于方程 (source_coord.m_x - target_coord.m_x)/(source_coord.m_y - target_coord.m_y) = (x - target_coord.m_x)/(y - target_coord.m_y)
            for (var y = source_coord.m_y; y != target_coord.m_y + _dy; y += _dy)
            {
                // The loop visits every y from source to target inclusive. Its first step samples
                // the start again, but that tile type matches last_road_type, so the start is not
                // added twice. For example, from (0,0) to (2,4), _h is -2y and x = y/2, so y = 1
                // gives x = 0.5, looked up as column 1.
                var _h = (source_coord.m_x - target_coord.m_x) * y + source_coord.m_y * target_coord.m_x - source_coord.m_x * target_coord.m_y;
                var x = 1.0f * _h / (source_coord.m_y - target_coord.m_y);
                // Rounding up picks the tile for the type lookup, while the stored point keeps the
                // fractional x.
                var x_i = Mathf.CeilToInt(x);
                var _road_type = GetMarchTileTypeByPos(x_i, y);
                // A point is recorded only when the sampled tile crosses the city boundary in
                // either direction, so long land or city stretches reduce to their end points.
                if ((_road_type == (int)MapData.TileType.TILE_CITY && last_road_type != (int)MapData.TileType.TILE_CITY) ||
                    (_road_type != (int)MapData.TileType.TILE_CITY && last_road_type == (int)MapData.TileType.TILE_CITY))
                {
                    var road = new MarchRoad();
                    road.m_x = x;
                    road.m_y = y;
                    road.m_type = _road_type;
                    Roads.Add(road);
                    last_road_type = _road_type;
                }
            }
        }
        else
        {
            //横线依然处理成 y = f[x]
            var _dx = (source_coord.m_x <= target_coord.m_x) ? 1 : -1;
            //基于 (source_coord.m_y - target_coord.m_y)/(source_coord.m_x - target_coord.m_x) = (y - target_coord.m_y)/(x - target_coord.m_x)
            for (var x = source_coord.m_x; x != target_coord.m_x + _dx; x += _dx)
            {
                // Same scheme stepped along x for flatter lines. For example, from (0,0) to (4,1),
                // _h is -x and y = x/4, so x = 2 gives y = 0.5, looked up as row 1.
                var _h = (source_coord.m_y - target_coord.m_y) * x + source_coord.m_x * target_coord.m_y - source_coord.m_y * target_coord.m_x;
                var y = 1.0f * _h / (source_coord.m_x - target_coord.m_x);
                var y_i = Mathf.CeilToInt(y);
                var _road_type = GetMarchTileTypeByPos((int)x, y_i);
                if ((_road_type == (int)MapData.TileType.TILE_CITY && last_road_type != (int)MapData.TileType.TILE_CITY) ||
                    (_road_type != (int)MapData.TileType.TILE_CITY && last_road_type == (int)MapData.TileType.TILE_CITY))
                {
                    var road = new MarchRoad();
                    road.m_x = x;
                    road.m_y = y;
                    road.m_type = _road_type;
                    Roads.Add(road);
                    last_road_type = _road_type;
                }
            }
        }
        //*****让直线式画法在一定情况下尽可能转化为斜线画法 done*****

        //如果画线完毕，Roads.Last 未补写，补写
        var lastRoad = Roads[Roads.Count - 1];
        // The target is appended only when the last recorded point is somewhere else; a target
        // reached by a boundary crossing has already been recorded.
        if (lastRoad.m_x != target_coord.m_x || lastRoad.m_y != target_coord.m_y)
        {
            lastRoad.m_x = target_coord.m_x;
            lastRoad.m_y = target_coord.m_y;
            lastRoad.m_type = GetMarchTileTypeByPos(target_coord.m_x, target_coord.m_y);
            Roads.Add(lastRoad);
        }
        return Roads;
    }
    static int GetMarchTileTypeByPos(int x, int y)
    {
        var tile_type = 0;
        tile_type = MapModel.GetTileTypeByPos(x, y);
        return tile_type;
    }
    /// <summary>
    /// 获取出征列表中界面中，出征队列的位置信息
    /// </summary>
    /// <returns></returns>
    public static List<MarchQueuePosBrief> GetReinforceMarchQueueBriefList()
    {
        // Built on first use with width 470 and 3 columns. The no-dragon list uses the same
        // arguments but keeps its own cache.
        if (m_reinforce_march_queue_brief_list == null)
        {
            m_reinforce_march_queue_brief_list = new List<MarchQueuePosBrief>();
        }
        if (m_reinforce_march_queue_brief_list.Count <= 0)
        {
            m_reinforce_march_queue_brief_list = GetMarchQueueBriefList(470, 3);
        }
        return m_reinforce_march_queue_brief_list;
    }

    /// <summary>
    /// 获取不带龙出征界面下对话框的位置信息；
    /// </summary>
    /// <returns></returns>
    public static List<MarchQueuePosBrief> GetNoDragonMarchQueueBriefList()
    {
        if (m_no_dragon_march_queue_brief_list == null)
        {
            m_no_dragon_march_queue_brief_list = new List<MarchQueuePosBrief>();
        }
        if (m_no_dragon_march_queue_brief_list.Count <= 0)
        {
            m_no_dragon_march_queue_brief_list = GetMarchQueueBriefList(470, 3);
        }
        return m_no_dragon_march_queue_brief_list;
    }
    /// <summary>
    /// 获取带龙出征界面下对话框的位置信息；
    /// </summary>
    /// <returns></returns>
    public static List<MarchQueuePosBrief> GetHaveDragonMarchQueueBriefList()
    {
        if (m_with_dragon_march_queue_brief_list == null)
        {
            m_with_dragon_march_queue_brief_list = new List<MarchQueuePosBrief>();
        }
        if (m_with_dragon_march_queue_brief_list.Count <= 0)
        {
            // The dragon layout uses a narrower width of 170 and 2 columns.
            m_with_dragon_march_queue_brief_list = GetMarchQueueBriefList(170, 2);
        }
        return m_with_dragon_march_queue_brief_list;
    }

    /// <summary>
    /// 获取读取列表的一种方式；
    /// </summary>
    /// <param name="width"></param>
    /// <param name="col_num"></param>
    /// <returns></returns>
    static List<MarchQueuePosBrief> GetMarchQueueBriefList(int width, int col_num = 3)
    {
        // Produces one slot per troop type, filled row by row. Each next column moves left by
        // width/col_num, and each row rises, shrinks and fades.
        List<MarchQueuePosBrief> result_list = new List<MarchQueuePosBrief>();
        int troop_type_num = TrainModel.GetTroopTypeNum();
        // Integer division, so 9 types in 3 columns give 3 rows and 470/3 gives a column gap of
        // 156.
        int row_num = troop_type_num / col_num;
        int col_gap = width / col_num;
        // Spreads half the alpha range over the rows, so with 3 rows gap is 1/6 and row 2 gets
        // alpha 1 - 2/6 ≈ 0.67.
        float gap = 0.5f / row_num;
        const int BASEORDER = 1000;
        const int BASEPOS = -2000;
        for (int i = 0; i < troop_type_num; i++)
        {
            int row = i / col_num;
            int col = i % col_num;
            // With 3 columns, column 0 shifts 15 left per row, column 1 shifts 10 right, and the
            // last column shifts 20 right. The else-if keeps column 1 from also taking the
            // last-column shift.
            float x = -1 * col_gap * col;
            if (col_num == 2)
            {
                if (col == 0) x += row * 10;
                if (col == 1) x += row * 20;
            }
            else
            {
                if (col == 0) x -= row * 15;
                if (col == 1) x += row * 10;
                else if (col == col_num - 1) x += row * 20;
            }
            // Rows rise 25.5 units each, and scale drops 0.15 per row, so row 2 is drawn at 0.7
            // size.
            float y = 0.85f * row * 30;
            float h = 1 - gap * row;
            Vector3 pos = new Vector3(x, y, BASEPOS);
            Vector3 scale = new Vector3(1 - 0.15f * row, 1 - 0.15f * row, 1);
            // Slot 15 onward and row 5 onward get alpha 0. With 3 columns both rules start at slot
            // 15; with 2 columns row 5 begins at slot 10.
            if (i >= 15)
            {
                h = 0;
            }
            if (row >= 5) h = 0;
            MarchQueuePosBrief march_queue_brief = new MarchQueuePosBrief();
            march_queue_brief.pos = pos;
            march_queue_brief.scale = scale;
            // Order falls by one per slot, from 1000 for the first slot to 1000 - i for slot i.
            march_queue_brief.order = -i + BASEORDER;
            march_queue_brief.alpha = h;

            // 将队列方块的位置信息保存在链表中备用，待出征队列发生改变时也能正确的变化
            result_list.Add(march_queue_brief);
        }
        return result_list;
    }
    /// <summary>
    /// Fills the ten fixed transport slots on first use. An index at or past the count returns slot
    /// 0; a negative index is not handled and throws from the list indexer.
    /// </summary>
    public static MarchQueuePosBrief GetTransportQueueBriefByIndex(int index)
    {
        if (m_transpirt_queue_brief_list == null)
        {
            m_transpirt_queue_brief_list = new List<MarchQueuePosBrief>();
        }

        if (m_transpirt_queue_brief_list.Count <= 0)
        {
            InitTransportQueueBriefList();
        }

        if (m_transpirt_queue_brief_list.Count > index)
        {
            return m_transpirt_queue_brief_list[index];
        }
        else
        {
            return m_transpirt_queue_brief_list[0];
        }
    }
    /// <summary>
    /// 按深到浅，按液化左到右，由某一个位置集合确定的，5大行10小列；
    /// </summary>
    static void InitTransportQueueBriefList()
    {
        // Scale and alpha are set once here, and between adds only pos and order are reassigned.
        MarchQueuePosBrief tmp = new MarchQueuePosBrief();
        tmp.pos = new Vector3(0.0f, 0.0f, 0);
        tmp.scale = Vector3.one;
        tmp.order = GetTransportQueueOrder();
        tmp.alpha = 1;

        //第一行；
        tmp.pos = new Vector3(185.0f, -190.0f, 0);
        // Each order is computed from the count before the Add, so the ten slots get orders 1000
        // down to 991.
        tmp.order = GetTransportQueueOrder();
        m_transpirt_queue_brief_list.Add(tmp);

        tmp.pos = new Vector3(141.0f, -160.0f, 0);
        tmp.order = GetTransportQueueOrder();
        m_transpirt_queue_brief_list.Add(tmp);

        tmp.pos = new Vector3(235.0f, -180.0f, 0);
        tmp.order = GetTransportQueueOrder();
        m_transpirt_queue_brief_list.Add(tmp);

        //第二行；
        tmp.pos = new Vector3(201.0f, -154.0f, 0);
        tmp.order = GetTransportQueueOrder();
        m_transpirt_queue_brief_list.Add(tmp);

        tmp.pos = new Vector3(186.0f, -128, 0);
        tmp.order = GetTransportQueueOrder();
        m_transpirt_queue_brief_list.Add(tmp);

        tmp.pos = new Vector3(273.0f, -153.0f, 0);
        tmp.order = GetTransportQueueOrder();
        m_transpirt_queue_brief_list.Add(tmp);

        //第三行；
        tmp.pos = new Vector3(240.0f, -122.0f, 0);
        tmp.order = GetTransportQueueOrder();
        m_transpirt_queue_brief_list.Add(tmp);

        tmp.pos = new Vector3(324.0f, -134.0f, 0);
        tmp.order = GetTransportQueueOrder();
        m_transpirt_queue_brief_list.Add(tmp);

        //第四行；
        tmp.pos = new Vector3(288.0f, -113.0f, 0);
        tmp.order = GetTransportQueueOrder();
        m_transpirt_queue_brief_list.Add(tmp);

        //第五行；
        tmp.pos = new Vector3(242.0f, -100.0f, 0);
        tmp.order = GetTransportQueueOrder();
        m_transpirt_queue_brief_list.Add(tmp);
    }

    /// <summary>
    /// The result depends on the current list length, so it must be read before the matching Add.
    /// </summary>
    static int GetTransportQueueOrder()
    {
        const int BASEORDER = 1000;
        return BASEORDER - m_transpirt_queue_brief_list.Count;
    }

    /// <summary>
    /// 快速选兵
    /// </summary>
    public static List<TroopSize> QuickChooseMarchTroops()
    {
        // Fills the troop limit from the highest tier down. Within a tier it repeatedly takes an
        // equal share from every type that still has troops, until either the tier is empty or the
        // limit reaches 0.
        List<TroopBrief> troop_list = GetTroopBriefList();
        // A copy taken before any subtraction; each final count is the copy's m_own minus the
        // reduced m_own at the same index.
        List<TroopBrief> init_troop_list = new List<TroopBrief>(troop_list);
        List<TroopSize> max_troop_list = new List<TroopSize>();
        long limit = GetTroopsLimit();
        bool break_cirle = false;
        // Tiers run from the maximum down to 1; tier 0 is never visited.
        int max_tier = TrainModel.GetTroopMaxTier();
        for (int i = max_tier; i > 0; i--)
        {
            if (break_cirle) break;
            bool isGo = true;
            while (isGo)
            {
                if (break_cirle) break;
                isGo = false;
                // perTroop becomes the smallest remaining stock in the tier, capped by the limit.
                // For a limit of 1000 and stocks of 300 and 900, pass one takes 300 of each,
                // leaving a limit of 400. Pass two takes 400 more of the second type, ending at
                // 300 and 700.
                long perTroop = limit;
                int temp_length = 0;
                int left = 0;
                for (int j = 0; j < troop_list.Count; j++)
                {
                    if (i == troop_list[j].m_tier && troop_list[j].m_own != 0)
                    {
                        if (perTroop > troop_list[j].m_own)
                            perTroop = troop_list[j].m_own;
                        temp_length++;
                    }
                }
                // When equal shares would exceed the limit, the limit is split evenly. A limit of
                // 10 over three types gives 3 each with a remainder of 1. A tier with no stock has
                // temp_length 0, so the test reads limit < 0 and no division happens.
                if (limit - perTroop * temp_length < 0)
                {
                    perTroop = limit / temp_length;
                    left = (int)limit % temp_length;
                }
                for (int j = 0; j < troop_list.Count; j++)
                {
                    TroopBrief tmp = new TroopBrief();
                    tmp = troop_list[j];
                    if (i == tmp.m_tier && tmp.m_own != 0)
                    {
                        tmp.m_own = (int)(tmp.m_own - perTroop);
                        limit -= + perTroop;
                        // The remainder goes one troop at a time to the earliest types in list
                        // order, so the example above takes 4, 3 and 3.
                        if (left > 0 && troop_list[j].m_own > 0)
                        {
                            limit--;
                            tmp.m_own -= 1;
                            left--;
                        }
                        troop_list[j] = tmp;
                        if (tmp.m_own != 0)
                        {
                            // Stops every loop as soon as the limit is used up while this type
                            // still has troops.
                            if (limit == 0)
                            {
                                break_cirle = true;
                                break;
                            }
                            isGo = true;
                        }
                        else
                        {
                            if (limit == 0)
                            {
                                break_cirle = true;
                            }
                        }
                    }
                }
            }
        }

        // Every owned type appears in the result, including ones with a count of 0. Force is the
        // type's force attribute times the chosen count.
        for (int i = 0; i < troop_list.Count; i++)
        {
            TroopSize tmp = new TroopSize();
            tmp.m_id = init_troop_list[i].m_id;
            tmp.m_name = init_troop_list[i].m_name;
            tmp.m_num = init_troop_list[i].m_own - troop_list[i].m_own;
            TroopDetail troop = TrainModel.GetTroopDetail(tmp.m_id);
            tmp.m_force = troop.m_attribute.m_force * tmp.m_num;
            tmp.m_icon_name = init_troop_list[i].m_icon_name;
            tmp.m_display_order = init_troop_list[i].m_display_order;
            max_troop_list.Add(tmp);
        }
        return max_troop_list;
    }

    /// <summary>
    /// Returns the entries of one tier in their original order.
    /// </summary>
    private static List<TroopBrief> GetSameTierTroopsList(List<TroopBrief> troops_list, int tier)
    {
        List<TroopBrief> same_tier_troops = new List<TroopBrief>();

        for (int i = 0; i < troops_list.Count; i++)
        {
            if (troops_list[i].m_tier == tier)
            {
                same_tier_troops.Add(troops_list[i]);
            }
        }

        return same_tier_troops;
    }

    /// <summary>
    /// 快速选择最大负载兵种
    /// </summary>
    /// <param name="max_troop_num">士兵数量上线</param>
    /// <param name="max_load">载重上线</param>
    public static List<TroopSize> QuickChooseMaxLoaTroops(long max_troop_num, long max_load, bool over = true)
    {
        List<TroopBrief> troop_list = GetTroopBriefList();
        List<TroopSize> max_troop_list = new List<TroopSize>();
        long month = 0;//剩余载重
        int l_buff = BuffModel.GetTotalBuff((int)MyColorData.BUFF_ARMY_TYPE.LOAD_BUFF, true);
        long allTroopNum = 0;
        long temp_num = 0;
        for (int i = 0; i < troop_list.Count; i++)
        {
            bool over_flag = false;
            // Once the load cap is met exactly, no further types are considered.
            if (month != max_load)
            {
                TroopSize temp = new TroopSize();
                float l = troop_list[i].m_load * (1 + l_buff * 0.0001f);
                if (l <= 0)
                {
                    l = troop_list[i].m_load;
                }
                // allTroopNum first holds the running troop count, then is reused as the load
                // projected after this type.
                allTroopNum = temp_num + troop_list[i].m_own;
                // Past the troop cap, only the troops still allowed are priced. For a cap of 1000
                // with 600 already taken and 800 owned, 400 are priced.
                if (allTroopNum > max_troop_num)
                {
                    allTroopNum = month + (int)(l * (max_troop_num - temp_num));
                    over_flag = true;
                }
                else
                {
                    allTroopNum = month + (int)(l * troop_list[i].m_own);
                }
                if (allTroopNum > max_load)
                {
                    temp.m_id = troop_list[i].m_id;
                    // Continuing the example: 1200 load taken, a cap of 5000 and load 10 give
                    // 3800/10 = 380, plus 1 when over is true, so the load cap is reached or
                    // passed.
                    temp.m_num = (int)((max_load - month) / l + (over == false ? 0 : 1));
                    month = max_load;
                }
                else
                {
                    month += (int)(troop_list[i].m_own * l);
                    temp.m_id = troop_list[i].m_id;
                    if (over_flag)
                    {
                        temp.m_num = (int)(max_troop_num - temp_num);
                    }
                    else
                    {
                        temp.m_num = troop_list[i].m_own;
                    }
                }
                max_troop_list.Add(temp);
                temp_num += temp.m_num;
                // The walk stops only when the running total equals the troop cap exactly.
                if (temp_num == max_troop_num)
                {
                    break;
                }
            }
            else
            {
                break;
            }
        }
        return max_troop_list;
    }
    /// <summary>
    /// 获取行军加速
    /// </summary>
    /// <returns></returns>
    public static List<Item> GetMarchBuffItemList()
    {
        // Collects items for five speed-related functions into one list, grouped in this call
        // order.
        List<Item> item_model_list = ItemModel.GetItemsByFunction((int)ITEM_FUNCTION.ACCELERATE_MARCH, false, false);
        item_model_list.AddRange(ItemModel.GetItemsByFunction((int)ITEM_FUNCTION.OCCUPY_SPEED, false, false));
        item_model_list.AddRange(ItemModel.GetItemsByFunction((int)ITEM_FUNCTION.TRAIN_SPEED_BOOST, false, false));
        item_model_list.AddRange(ItemModel.GetItemsByFunction((int)ITEM_FUNCTION.ROB_SPEEDUP, false, false));
        item_model_list.AddRange(ItemModel.GetItemsByFunction((int)ITEM_FUNCTION.KNIGHTS_ACT_SPEEDUP, false, false));
        return item_model_list;
    }
    /// <summary>
    /// 是否已达行军队列上限
    /// </summary>
    /// <returns></returns>
    public static bool HasReachMarchSizeLimit()
    {
        int limit_num = ActionModel.GetMaxMarcheNum();
        int now_num = ActionModel.GetMarchListNum();
        // Reached when the active march count is at or above the maximum.
        return now_num >= limit_num;
    }
    /// <summary>
    /// 是否已达运输队列上限
    /// </summary>
    /// <returns></returns>
    public static bool HasReachTransportSizeLimit()
    {
        // The transport cap comes from the TRANS_CAPACITY buff, and both plain transports and
        // throne resource donations count toward it. A cap of 0 always reports reached.
        int limit_num = BuffModel.GetTotalBuff((int)MyColorData.BUFF_ARMY_TYPE.TRANS_CAPACITY, true);
        List<ActionDetail> detail_list = ActionModel.GetMarchList(0);
        int trans_num = 0;
        for (int i = 0; i < detail_list.Count; i++)
        {
            if (detail_list[i].m_action_type != (int)MyColorData.ACTION_TYPE.TRANSPORT &&
                detail_list[i].m_action_type != (int)MyColorData.ACTION_TYPE.THRONE_DONATE_RES)
                continue;
            trans_num++;
        }
        return trans_num >= limit_num;
    }
    /// <summary>
    /// 是否已达侦查上限
    /// </summary>
    /// <returns></returns>
    public static bool HasReachScoutSizeLimit()
    {
        List<ActionDetail> sy_detail_list = ActionModel.GetActionDetailList((int)MyColorData.ACTION_TYPE.SCOUT, 0);
        // Any existing scout action counts as reaching the limit, so only one scout can be active.
        return sy_detail_list.Count > 0;
    }

    public static List<Resource> GetResourceList()
    {
        // Each entry gets its icon name from DataUtil before it is added to the returned list.
        List<Resource> list = new List<Resource>();
        List<Resource> res_list = UserData.GetResoureList();
        for (int i = 0; i < res_list.Count; i++)
        {
            Resource tmp = res_list[i];
            tmp.m_icon_name = DataUtil.GetIconName(ICON_TYPE.RESOURCE, tmp.m_id);
            list.Add(tmp);
        }
        return list;
    }
    // 仅限NPC或PVP情况判断时使用（MC不使用该接口）
    /// <summary>
    /// 是否处于免战状态
    /// </summary>
    /// <returns></returns>
    public static bool IsInPeaceTime()
    {
        ActionDetail ad = ActionModel.GetItemActionByBuffId((int)BUFFCode.PEACE_SHEILD_BUFF);
        // The shield is active only when a valid action exists for the peace buff and its end time
        // is still ahead of GameTime.
        if (ad.m_action_id != ActionDetail.INVALID_ACTION_ID && ad.m_time_end > TimerManager.GameTime())
        {
            return true;
        }
        return false;
    }
    // 发送出征请求
    public static MdNetParam RequestMarch(MarchSelectParam march_param)
    {
        // Builds the request by march type: a command string plus positional key0, key1 and so on.
        // An unmatched type returns the parameter with no command or keys set.
        MdNetParam param = new MdNetParam(Const.s_server_url);

        // MT_HELP with a dragon, sent by a player whom ManorModel reports as king, is rewritten to
        // MT_DISPATCH_HERO before the switch, so it is sent as throne_dispatch.
        if (march_param.m_march_type == (int)MyColorData.MarchType.MT_HELP &&
            ManorModel.IsKing(UserData.GetUserId(), true) && march_param.m_has_dragon)
        {
            march_param.m_march_type = (int)MyColorData.MarchType.MT_DISPATCH_HERO;
        }
        switch (march_param.m_march_type)
        {
            case (int)MyColorData.MarchType.MT_ATTACK:
                // A target whose id is 2500600 uses the throne command. An id in MAP_IDOL_POS_LIST
                // uses idol_attack only while the idol function is open.
                if (CityModel.CoordToId(march_param.m_target_coord) == 2500600)
                {
                    param.m_command = "throne_attack";
                }
                else if (Const.MAP_IDOL_POS_LIST.Contains(CityModel.CoordToId(march_param.m_target_coord)) && MapIdolModel.IsIdolFunctionOpen())
                {
                    param.m_command = "idol_attack";
                }
                else
                {
                    param.m_command = "march_attack";
                }

                param.AddParam("key0", march_param.m_cost_time);                        // 行军时间
                param.AddParam("key1", CityModel.CoordToId(march_param.m_target_coord));  // 目的地
                param.AddParam("key2", march_param.m_knight_id);                        // 护卫骑士
                param.AddParam("key3", GetTroopCommandDesc(march_param.m_troop_list));       // 部队命令
                param.AddParam("key4", march_param.m_has_dragon ? 1 : 0);               // 龙
                break;
            case (int)MyColorData.MarchType.MT_SCOUT:
                param.m_command = "march_scout";
                // An instant scout sends 1 in key0, with the target and a gem cost converted from
                // the march time. A normal scout sends the time in key0 and a resource string in
                // key3.
                if (march_param.m_is_instant)
                {
                    param.AddParam("key0", 1);                  // 1代表即时占领
                    param.AddParam("key1", CityModel.CoordToId(march_param.m_target_coord));
                    param.AddParam("key2", DataUtil.TimeToGem(march_param.m_cost_time));
                }
                else
                {
                    param.AddParam("key0", march_param.m_cost_time);
                    param.AddParam("key1", CityModel.CoordToId(march_param.m_target_coord));
                    param.AddParam("key2", 0);
                    param.AddParam("key3", GetResourceCommandDesc(march_param.m_resource_list));
                }
                break;
            case (int)MyColorData.MarchType.MT_OCCUPY:
                param.m_command = "march_occupy";
                param.AddParam("key0", march_param.m_cost_time);
                param.AddParam("key1", CityModel.CoordToId(march_param.m_target_coord));
                param.AddParam("key2", march_param.m_knight_id);
                param.AddParam("key3", GetTroopCommandDesc(march_param.m_troop_list));
                param.AddParam("key4", march_param.m_has_dragon ? 1 : 0);   // 龙
                // Occupy adds the load value as a sixth key after the dragon flag.
                param.AddParam("key5", march_param.m_occupy_load_value);
                break;
            case (int)MyColorData.MarchType.MT_TRANSPORT:
                if (CityModel.CoordToId(march_param.m_target_coord) == 2500600)
                {
                    param.m_command = "throne_donate_res";
                }
                else
                {
                    param.m_command = "transport";
                }
                param.AddParam("key0", march_param.m_cost_time);
                param.AddParam("key1", CityModel.CoordToId(march_param.m_target_coord));
                param.AddParam("key2", GetResourceCommandDesc(march_param.m_resource_list));
                // Transport sends two strings in the same format: the resources carried and the
                // m_tax_list amounts.
                param.AddParam("key3", GetResourceCommandDesc(march_param.m_tax_list));
                break;
            case (int)MyColorData.MarchType.MT_HELP:
                param.m_command = "throne_reinforce";
                param.AddParam("key0", march_param.m_cost_time);
                param.AddParam("key1", CityModel.CoordToId(march_param.m_target_coord));
                param.AddParam("key2", GetTroopCommandDesc(march_param.m_troop_list));
                param.AddParam("key3", march_param.m_rally_action_id);
                // Help always sends 1 in key4, where rally reinforcement sends its side value.
                param.AddParam("key4", 1);　　// 远征军
                break;
            case (int)MyColorData.MarchType.MT_REINFORCE:
                // 如果是都城驻防出征
                if (CityModel.CoordToId(march_param.m_target_coord) == 2500600)
                {
                    param.m_command = "throne_reinforce";
                    param.AddParam("key0", march_param.m_cost_time);
                    param.AddParam("key1", CityModel.CoordToId(march_param.m_target_coord));
                    param.AddParam("key2", GetTroopCommandDesc(march_param.m_troop_list));
                    param.AddParam("key3", march_param.m_rally_action_id);
                    param.AddParam("key4", 1);
                }
                else
                {
                    // Outside the throne, a reinforcement sends the knight id instead of the rally
                    // action and side fields.
                    param.m_command = "reinforce";
                    param.AddParam("key0", march_param.m_cost_time);
                    param.AddParam("key1", CityModel.CoordToId(march_param.m_target_coord));
                    param.AddParam("key2", march_param.m_knight_id);                        // 骑士检查参数
                    param.AddParam("key3", GetTroopCommandDesc(march_param.m_troop_list));
                }
                break;
            case (int)MyColorData.MarchType.MT_DRAGON_ATTACK:
                param.m_command = "march_dragon_attack";
                param.AddParam("key0", march_param.m_cost_time);
                param.AddParam("key1", CityModel.CoordToId(march_param.m_target_coord));
                // Dragon attacks send no troops, only the max-attack flag as 1 or 0.
                param.AddParam("key2", march_param.m_is_max_attack ? 1 : 0);
                break;
            case (int)MyColorData.MarchType.MT_DRAGON_OCCUPY:
                param.m_command = "march_dragon_occupy";
                param.AddParam("key0", march_param.m_cost_time);
                param.AddParam("key1", CityModel.CoordToId(march_param.m_target_coord));
                break;
            case (int)MyColorData.MarchType.MT_RALLY_ATTACK:
                if (CityModel.CoordToId(march_param.m_target_coord) == 2500600)
                {
                    param.m_command = "throne_rally_war";
                }
                else
                {
                    param.m_command = "rally_attack";
                }
                param.AddParam("key0", march_param.m_cost_time);                        // 行军时间
                param.AddParam("key1", CityModel.CoordToId(march_param.m_target_coord));  // 目的地
                param.AddParam("key2", march_param.m_knight_id);                        // 护卫骑士
                param.AddParam("key3", GetTroopCommandDesc(march_param.m_troop_list));       // 部队命令
                // A rally attack adds the preparation time in key4, which pushes the dragon flag
                // to key5.
                param.AddParam("key4", march_param.m_prepare_time);                      // 准备时间
                if (march_param.m_has_dragon)
                    param.AddParam("key5", 1);                           // 龙
                else
                    param.AddParam("key5", 0);                           // 龙
                break;
            case (int)MyColorData.MarchType.MT_RALLY_REINFORCE:
                // Side 0 joins the rally through the throne or rally command. Any other side is
                // sent as a plain reinforce with no rally id.
                if (march_param.m_side == 0)
                {
                    //如果是都城行列驻守，
                    if (CityModel.CoordToId(march_param.m_target_coord) == 2500600)
                    {
                        param.m_command = "throne_reinforce";
                        param.AddParam("key0", march_param.m_cost_time);
                        param.AddParam("key1", CityModel.CoordToId(march_param.m_target_coord));
                        param.AddParam("key2", GetTroopCommandDesc(march_param.m_troop_list));
                        param.AddParam("key3", march_param.m_rally_action_id);
                        param.AddParam("key4", march_param.m_side);
                    }
                    else
                    {
                        param.m_command = "rally_reinforce";
                        param.AddParam("key0", march_param.m_cost_time);                        // 行军时间
                        param.AddParam("key1", CityModel.CoordToId(march_param.m_target_coord));  // 目的地
                        param.AddParam("key2", march_param.m_knight_id);
                        param.AddParam("key3", GetTroopCommandDesc(march_param.m_troop_list));
                        param.AddParam("key4", march_param.m_rally_action_id);
                        param.AddParam("key5", march_param.m_side);
                    }
                }
                else
                {
                    param.m_command = "reinforce";
                    param.AddParam("key0", march_param.m_cost_time);                        // 行军时间
                    param.AddParam("key1", CityModel.CoordToId(march_param.m_target_coord));  // 目的地
                    param.AddParam("key2", march_param.m_knight_id);
                    param.AddParam("key3", GetTroopCommandDesc(march_param.m_troop_list));
                }
                break;
            case (int)MyColorData.MarchType.MT_DISPATCH_HERO:
                // In a hero dispatch the dragon flag comes before the troop string, unlike the
                // attack layout.
                param.m_command = "throne_dispatch";
                param.AddParam("key0", march_param.m_cost_time);
                param.AddParam("key1", CityModel.CoordToId(march_param.m_target_coord));
                param.AddParam("key2", march_param.m_knight_id);
                param.AddParam("key3", march_param.m_has_dragon ? 1 : 0);               // 龙
                param.AddParam("key4", GetTroopCommandDesc(march_param.m_troop_list));
                break;
            case (int)MyColorData.MarchType.MT_CAMP:
                param.m_command = "march_camp";
                param.AddParam("key0", march_param.m_cost_time);
                param.AddParam("key1", CityModel.CoordToId(march_param.m_target_coord));
                param.AddParam("key2", march_param.m_knight_id);
                param.AddParam("key3", GetTroopCommandDesc(march_param.m_troop_list));
                break;
            default:
                break;
        }
        return param;
    }
    //使用坐标距离公式计算距；
    public static float GetDistance(Coord a, Coord b)
    {
        // Plain Euclidean distance, so (0,0) to (3,4) gives 5. The squares are computed in int
        // before the square root.
        float dis_2 = (a.m_x - b.m_x) * (a.m_x - b.m_x) + (a.m_y - b.m_y) * (a.m_y - b.m_y);
        return Mathf.Sqrt(dis_2);
    }
    //使用坐标距离公式计算距；
    public static float GetDistance(float x1, float y1, float x2, float y2)
    {
        // The float overload serves road points, whose sampled coordinates can be fractional.
        float dis_2 = (x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2);
        return Mathf.Sqrt(dis_2);
    }
    /// <summary>
    /// 获取兵种命令字符串
    /// </summary>
    /// <param name="ts_list"></param>
    /// <returns></returns>
    public static string GetTroopCommandDesc(List<TroopSize> ts_list)
    {
        // Sorts the caller's list by id in place, then writes counts at the positions given by
        // their ids, with 0 for missing ids. For example, ids 1 and 3 with counts 50 and 20 give
        // ":0:50:0:20", which loses its leading colon. An empty list gives an empty string.
        string desc = string.Empty;
        if (ts_list.Count > 0)
        {
            ts_list.Sort((X, Y) =>
            {
                return X.m_id.CompareTo(Y.m_id);
            });
            int index = 0;
            for (int i = 0, len = ts_list.Count; i < len; i++)
            {
                while (index < ts_list[i].m_id)
                {
                    desc += ":0";
                    index++;
                }
                desc += ":" + ts_list[i].m_num;
                index++;
            }
            desc = desc.Substring(1);
        }
        return desc;
    }

    private static string GetMarchRoadCommandDesc(List<MarchRoad> road_list)
    {
        // Encodes the route as a JSON array of [x, y, type] arrays, with coordinates as doubles.
        JSONObject road_list_json = new JSONObject(JSONObject.Type.ARRAY);

        foreach (MarchRoad road in road_list)
        {
            JSONObject road_json = new JSONObject(JSONObject.Type.ARRAY);
            road_json.Add(new JSONObject((double)road.m_x));
            road_json.Add(new JSONObject((double)road.m_y));
            road_json.Add(new JSONObject(road.m_type));
            road_list_json.Add(road_json);
        }

        return road_list_json.ToString();
    }

    // 获取资源命令
    private static string GetResourceCommandDesc(List<Resource> res_list)
    {
        // Uses the same positional scheme as the troop string, with m_own as each amount and the
        // caller's list sorted in place.
        string desc = string.Empty;
        if (res_list.Count > 0)
        {
            res_list.Sort((x, y) =>
            {
                return x.m_id.CompareTo(y.m_id);
            });
            int index = 0;
            for (int i = 0, len = res_list.Count; i < len; i++)
            {
                while (index < res_list[i].m_id)
                {
                    desc += ":0";
                    index++;
                }
                desc += ":" + res_list[i].m_own;
                index++;
            }
            desc = desc.Substring(1);
        }
        return desc;
    }
    // 是否已经有最大buff上限
    public static bool HasUseMaxBuffItem(int item_func)
    {
        // 如果有行军中已经有buff上限
        ActionDetail ad = ActionModel.GetItemActionByItemFunc(item_func);
        // Without a running item action for this function the answer is false. Otherwise the
        // action's item id is compared with the strongest item ItemModel reports for the function.
        if (ad.m_action_id == ActionDetail.INVALID_ACTION_ID)
        {
            return false;
        }
        Item item = ItemModel.GetMaxBuffItemByItemFunc(item_func);

        if (((ActionParamItem)ad.m_param).m_id == item.m_id)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 获取战斗集合点并进行排序；
    /// </summary>
    /// <returns></returns>
    public static List<int> GetRallyTimelist()
    {
        List<int> list = new List<int>();
        GameBaseData.RallyWarTime data = new GameBaseData.RallyWarTime();
        // Missing data is logged and returns null rather than an empty list, so callers must check
        // for null.
        if (!GameData.TryGetRallyWarTime(ref data))
        {
            Debug.LogError("have no rally time data");
            return null;
        }

        // Values are copied in their stored order; no sorting happens here.
        for (int i = 0; i < data.a0.list.Count; i++)
        {
            list.Add(data.a0.list[i]);
        }

        return list;
    }
    public static int GetThroneReinforceLimit(bool world_map_enter = false)
    {
        //如果直接进入世界界面
        if (world_map_enter)
        {
            // In world-map mode the limit comes from the manor JSON and is 0 when the field is
            // absent. Otherwise it is the m_troop_max_num that ManorModel returns for 20 and the
            // player's alliance.
            JSONObject json = UserData.GetManorJson();
            if (json.HasField("reinforce_troop_limit"))
            {
                int limit = (int)json["reinforce_troop_limit"].n;
                return limit;
            }
        }
        else
        {
            return (int)ManorModel.GetStationTroop(20, UserData.GetAllianceId()).m_troop_max_num;
        }
        return 0;
    }
    // 获取当前玩家士兵驻防数量
    public static int GetThroneReinforceNum(bool world_map_enter = false)
    {
        if (world_map_enter)
        {
            // In world-map mode the count comes from the reinforce_troop_num field of the manor
            // JSON, and 0 is returned when the field tested is absent.
            JSONObject json = UserData.GetManorJson();
            if (json.HasField("reinforce_troop_limit"))
            {
                int num = (int)json["reinforce_troop_num"].n;
                return num;
            }
        }
        else
        {
            return (int)ManorModel.GetStationTroop(20, UserData.GetAllianceId()).m_troop_total_num;
        }
        return 0;
    }
    public static int GetTransportErrorCode(Coord target_coord, int sid)
    {
        // The checks run in a fixed order and the first failing one decides the code. A missing
        // function-10 building comes first, with a separate code for the 2500600 target. Then come
        // the transport cap, then distance and server; 0 means all checks passed.
        bool has_market = BuildingModel.GetMaxLevelByFunction(10) > 0;
        if (!has_market)
        {
            if (CityModel.CoordToId(target_coord) == 2500600)
            {
                return 10207;
            }
            else
            {
                return 10193;
            }
        }
        if (HasReachTransportSizeLimit())
        {
            return 10217;
        }
        // 货物飞行距离
        int dis = GameData.GetBasicFactor(81);
        // The table range is scaled by CARRY_DISTANCE_BUFF in hundredths of a percent, so 100 with
        // a buff of 2500 becomes 125.
        dis = Mathf.RoundToInt(dis * (1f + BuffModel.GetTotalBuff((int)MyColorData.BUFF_ARMY_TYPE.CARRY_DISTANCE_BUFF, true) / 10000f));
        // The distance from the player's city is rounded up, so a target 125.2 away fails against
        // a range of 125. A different server fails regardless of distance.
        int distance = Mathf.CeilToInt(GetDistance(CityModel.IdToCoord(UserData.GetCityId()), target_coord));
        if (dis < distance || sid != UserData.GetServerId())
        {
            return 10185;
        }
        return 0;
    }
    ///<summary>
    /// 获取行军状态中文
    ///</summary>
    public static string GetMarchStatusLabel(int status)
    {
        DocmBaseData.MarchStatus status_data = new DocmBaseData.MarchStatus();
        // Falls back to the raw number as text when no table entry exists.
        if (DocmData.TryMarchStatusById(status, ref status_data))
        {
            return status_data.name;
        }
        return status.ToString();
    }
    ///<summary>
    /// 获取行军类型中文
    ///</summary>
    public static string GetMarchTypeLabel(int march_type)
    {
        DocmBaseData.MarchType type_data = new DocmBaseData.MarchType();
        // Same lookup as for status, with the number as text when no entry matches.
        if (DocmData.TryMarchTypeById(march_type, ref type_data))
        {
            return type_data.name;
        }
        return march_type.ToString();
    }
}
