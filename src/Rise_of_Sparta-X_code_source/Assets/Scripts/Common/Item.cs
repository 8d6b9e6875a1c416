/*
 * Holds one item's data as public fields with no behavior: identity and text, several prices,
 * display and use flags, effect values, and lists of rewards and dependency entries. The class has
 * no constructor, so its lists stay null until other code assigns them.
 */
using System.Collections.Generic;

public class Item
{
	//道具ID
    public int m_id;
	//道具名称
    public string m_name;
	//道具描述
    public string m_desc;
	//道具价格
    public int m_price;
	//道具种类
    public int m_category;
	//道具功能的具体种类
    public int m_function_type;
	//是否显示
    public bool m_is_show;
	//是否可以用
    public bool m_can_use;
	//道具优惠价格
    public int m_sale_price;
	//道具是否打折，限时商品购买那一栏中，终身商品中标签显示打折
    public bool m_is_sale;
	//玩家等级
    public int m_player_level;
	//显示的优先顺序
    public int m_display_order;
	//是否限时商品
    public bool m_is_chance;
	//道具价格
    public int m_founds_price;
	//忠诚度价格
    public int m_loyalty_price;
	//道具类型
    public int m_type;
	//联盟商城列表排序顺序
    public int m_alliancestore_order;
	//是否拥有
    public int m_own;
	//道具显示的的图标
    public string m_icon_name;
	//效果值
    public int m_function_value;
	//效果的剩余时间
    public int m_function_last_time;
	//服务器确定的使用后自动续费标识
    public bool m_use_automatic;
	//是否联盟商城显示
    public bool m_is_show_alliance;
    //奖励元组
    public List<Reward> m_reward_list;
    //显示依赖的元素
    public List<DisplayRely> m_display_rely_list;
	//是否有使用依赖
    public List<DisplayRely> m_rely_list;
	//是否有使用限制
    public bool m_use_limit;
    //从战利品或者采集箱中开出的道具信息
    public bool m_is_bonus;
    //礼品显示图标
    public int m_gift_icon;
}
