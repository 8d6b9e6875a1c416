/*
 * Holds everything known about one map tile as a plain value, from position and owner to monster
 * stats, march limits, reinforcements and resource gathering. m_server_type is compared against
 * the SERVER_TYPE constants, which reuse SVR_WILD_TYPE values. Because this is a struct,
 * assignment copies it, but its list fields and any class-typed members stay shared between
 * copies, and that includes GetClone. Log writes a one-line summary of the identifying fields.
 */
using System.Collections.Generic;

public struct MapTileBase {
    /// <summary>
    /// These constants are SVR_WILD_TYPE members cast to int, so they compare directly with
    /// m_server_type without a cast.
    /// </summary>
    public const int SERVER_TYPE_CITY_PLAYER = (int)SVR_WILD_TYPE.CITY;          //玩家城市
    public const int SERVER_TYPE_MONSTER_NOVICE = (int)SVR_WILD_TYPE.MONSTER;     //普通怪物
    public const int SERVER_TYPE_MONSTER_ELITE = (int)SVR_WILD_TYPE.ELITE_MONSTER; //精英怪物

    public int m_tile_id;                       //地块ID       
    public int m_block_id;                      //所在数据块ID
    public int m_server_type;                   //服务器类型
    public int m_tile_type;                     //地块类型
    public Coord m_tile_coord;                  //坐标
    public int m_tile_level;                    //地块等级
    public int m_status;                        //状态     
    public string m_player_icon_name;           //player图标
    public string m_tile_name;                  //地块名称
    public string m_tile_desc;                  //地块描述
    public long m_force;                        //地块战斗力
    public int m_owner_id;                      //所属玩家ID
    public int m_owner_level;                   //玩家等级
    public string m_owner_name;                 //玩家名称
    public int m_manor_owner_vip_level;         //指玩家城市、堡垒等的主人vip等级.
    public int m_owner_vip_level;               //以下两个只用于详情面板展示软妹币有效
    public long m_owner_vip_end_time;           //VIP时间,这个的用处是展示玩家的VIP信息
    public int m_owner_alliance_pos;            //玩家联盟职位
    public int m_owner_city_idx;                //城市序号
    public int m_protect_end_time;              //保护结束时间
    public int m_alliance_id;                   //联盟ID
    public string m_alliance_name;              //联盟名称
    public string m_alliance_nick_name;         //联盟简称
    public int m_alliance_relation;             //联盟地块和我的联盟关系, 1 友善 2 敌对 3 中立 (for flag color)
    public int m_province_id;                   //属地ID
    public int m_belong_type;                   //城市类型（ 玩家城，联盟城）
    public long m_occupy_time;                  //占领时间
    public int m_supply_left_num;               //大地图产出减半剩余地块数
    public long m_supply_left_rate;             //产出减半剩余比例
    public long m_end_time;                     //计数结束时间
    public long m_compute_time;                 //同个玩家，挖回来的计时和stop_time不一样，通过这个值计算时间变化
    public float m_draw_speed;                  //同个地块动画播放速度不一样，记录下该速度
    public int m_action_status;                 //服务器camp的标志 0 非我方 1 向上 2 向下
    public WildBase m_wild_base;                //地块详细信息
    public MarchSelectLimit m_dragon_limit;     //侦查行军上限
    public MarchSelectLimit m_knight_limit;     //雪雕的上限
    public MarchSelectLimit m_troop_limit;      //小兵的上限
    public int m_server_id;                     //服务器ID
    public int m_kindom_id;                     //所属王国ID
    public int m_hero_energy_def_cost;          //标准战力下的耐力消耗
    public int m_hero_energy_cost;              //自己战斗力下耐力消耗
    public int m_hero_energy_max_cost;          //本次行军最大耐力消耗
    public int m_monster_request_level;         //怪物要求的玩家等级
    public int m_monster_cur_hp;                //怪物当前血量
    public int m_monster_total_hp;              //怪物总血量
    public int m_monster_defense;               //怪物防御力
    public int m_monster_force;                 //怪物战斗力
    public int m_combo_level;                   //连击数
    public long m_combo_end_time;               //连击结束时间
    /// <summary>
    /// A list is a reference type inside the struct, so every copy of a tile points at the same
    /// list, and a change made through one copy shows in all of them.
    /// </summary>
    public List<TroopBrief> m_troop_list;       //驻兵列表
    /// <summary>
    /// In a default-constructed tile m_is_valid is false, numbers are zero, and every list and
    /// string is null, so code reading a fresh tile must allow for null lists.
    /// </summary>
    public bool m_is_valid;                     //表示地块是否可用
    public int m_city_heart_type;               //心脏的类型
    public int m_block_size;                    //地块的大小
    public int m_alliance_flag_id;              //联盟旗帜
    public int m_city_tile_id;                  //城市中心点的gid;
    public long m_war_smoke_end_time;           //烟的结束时间
    public long m_war_fire_end_time;            //火的结束时间
    public long m_tile_end_time;                //地块结束时间, 如点了gift后变色
    public int m_castle_require_level;          //占领要求联盟等级
    public bool m_has_capture_dragon;           //是不是有捕获的龙
    public List<int> m_depend_research_id_list; //依赖的研究ID
    public bool m_is_move_city;                 //是不是迁城城池
    public int m_reinforce_queue_limit;         //援兵队列上限
    public int m_reinforce_queue_num;           //援兵当前队列
    public int m_reinforce_limit;               //援兵兵力上限
    public int m_reinforce_num;                 //援兵兵力当前
    public int m_age;                           //年代
    public long m_force_kill;                   //武力击杀排行 (>0显示武力击杀排行)
    public int m_alli_combo_num;                //联盟连击数
    public float m_alli_combo_buff;             //联盟连击buff
    public long m_alli_combo_end_time;          //联盟连击结束
    public int m_sub_series;                    //马车相关子系id
    public long m_throne_tax_rate;              //皇城税率
    public int m_gathering_player_num;          //聚集人数(聚点旗帜逻辑只判断我方人才显示)
    public float m_all_load_rate;               //总负重系数
    public List<float> m_all_load_rate_list;    //负重系数列表
    public List<long> m_all_load_time;          //负重时间点
    public long m_has_load_num;                 //已经挖到的资源
    public int m_need_show_fire;                //是否开启领土被攻击效果

    public void Log() {
        // m_server_type and m_status are cast to SVR_WILD_TYPE and WILD_STATE so the log shows
        // enum names; a value with no named member prints as its number. Fields are joined with "
        // , ", and the line ends with a trailing separator.
        Debuger.Log(
            m_tile_id + " , " +
            ((SVR_WILD_TYPE)m_server_type) + "  , " +
            m_tile_type + " , " +
            ((WILD_STATE)m_status) + " , " +
            m_tile_name + " , " +
            m_owner_id + " , " +
            m_owner_name + " , " +
            m_owner_city_idx + " , " +
            m_alliance_id + " , " +
            m_alliance_name + " , " );
    }

    /// <summary>
    /// MemberwiseClone boxes the struct and copies it field by field. Value fields become
    /// independent, but m_troop_list, m_depend_research_id_list, m_all_load_rate_list and
    /// m_all_load_time stay shared with the source. A clone only gets its own lists if new ones are
    /// created for it.
    /// </summary>
    public MapTileBase GetClone() {
        return (MapTileBase)this.MemberwiseClone();
    }
}
