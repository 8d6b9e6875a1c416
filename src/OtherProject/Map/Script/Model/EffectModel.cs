/*
 * Builds the descriptions used by the reward collection effect. A CollectEffectParam gathers a
 * start point, a scale, rewards and buffs, and the GetCollectEffectBrief methods turn each reward
 * or buff into a CollectEffectBrief whose effect type follows the reward, resource or buff kind.
 * The building and research helpers find the start point by converting a free-map cell id to
 * screen pixels through the FreeMap_scene container and its scene camera. Other callers pass
 * screen positions directly through GetSimpleCollectParam. The container is found lazily and
 * cached until Init clears it, and the class also reports the current and next age.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectModel
{
	/// <summary>
	/// Cached wrapper around the FreeMap_scene transform; it is null until first found and is reset
	/// by Init.
	/// </summary>
	private static TransContainer container;

	public static bool m_is_playing_tween = false;

	public static TransContainer free_map_trans_container
	
	{
		get
		{
			// GameObject.Find runs only while nothing is cached; when the scene object is missing,
			// null is returned and nothing is cached, so the next access searches again.
			if (container == null)
			{
				GameObject t_free_map = GameObject.Find("FreeMap_scene");
				if (t_free_map == null)
				{
					return null;
				}
				container = new TransContainer(t_free_map.transform);
			}
			return container;
		}
	}

	public static void Init()
	{
		// Clearing the cache forces the next access to look the scene object up again.
		container = null;
	}

	/// <summary>
	/// 机器人的时代
	/// </summary>
	public static int GetCurrentAge()
	{
		// Always returns ROBOT; no data is read.
		return (int)AGE_TYPE.ROBOT;
	}

	public static int GetNextAge()
	{
		int age = GetCurrentAge ();
		// Keeps the current age when it is already the highest enum value; otherwise adds 1 to its
		// integer value.
		if(age != GetMaxAge())
		{
			age ++;
		}
		return age;
	}
	
	private static int GetMaxAge()
	{
		// Starts at int.MinValue so that any enum value replaces it.
		int max = int.MinValue;
		foreach (int value in System.Enum.GetValues(typeof(AGE_TYPE)))
		{
			if(max < value)
			{
				max = value;
			}
		}
		return max;
	}


	public static List<CollectEffectBrief> GetCollectEffectBriefListWithPosList(CollectEffectParam param)
	{

		
		CollectEffectBrief temp;
	
		List<CollectEffectBrief> result = new List<CollectEffectBrief>();
		// screen_pos_start_list is indexed with the same i as reward_list, so it needs at least as
		// many entries; buff_list is not read here.
		if (param.reward_list != null)
		{
			for (int i = 0; i < param.reward_list.Count; i++)
			{
				temp = ParseReward(param.screen_pos_start_list[i], param.reward_list[i], param.screen_pos_end);
				temp.scale_start = param.scale_start;
				temp.play_immediately = param.play_immediately;
				// Briefs typed NONE are left out of the result.
				if (temp.collect_efffect_type != (int)COLLECT_EFFECT_TYPE.NONE)
				{
					result.Add(temp);
				}
			}

		}
		return result;
	}
	/// <summary>
	/// 将CollectEffectParam转换为CollectEffectBrief  list
	/// </summary>
	/// <returns>The collect effect brief list.</returns>
	/// <param name="param">Parameter.</param>
	public static List<CollectEffectBrief> GetCollectEffectBriefList(CollectEffectParam param)
	{
		CollectEffectBrief temp;

		List<CollectEffectBrief> result = new List<CollectEffectBrief>();
		if (param.reward_list != null)
		{
			for (int i = 0; i < param.reward_list.Count; i++)
			{
				temp = ParseReward(param.screen_pos_start, param.reward_list[i],param.screen_pos_end);
				temp.scale_start = param.scale_start;
				temp.play_immediately = param.play_immediately;
				//大福袋显示位置不同处理
				if(param.m_is_lucky_bag)
				{
					//显示按照面板上 奖励的位置的方式
					temp.collect_efffect_type = (int)COLLECT_EFFECT_TYPE.LUCKY_BAG;
					// The lucky bag path reads screen_pos_start_list[i], so that list must be at
					// least as long as reward_list even though this method otherwise uses the
					// single start point.
					temp.screen_pos_start = param.screen_pos_start_list[i];
					temp.reward = param.reward_list[i];
					temp.m_end_pos_need_move = param.m_end_pos_need_move;
				}

				if (temp.collect_efffect_type != (int)COLLECT_EFFECT_TYPE.NONE)
				{
					result.Add(temp);
				}
			}

		}
		if (param.buff_list != null)
		{
			for (int i = 0; i < param.buff_list.Count; i++)
			{
				// Buff effects always start at the single screen_pos_start and get no end
				// position.
				temp = ParseBuffReward(param.screen_pos_start, param.buff_list[i]);
				temp.scale_start = param.scale_start;
				temp.play_immediately = param.play_immediately;
				if (temp.collect_efffect_type != (int)COLLECT_EFFECT_TYPE.NONE)
				{
					result.Add(temp);
				}
			}
		
		}
		return result;
	}
	private static CollectEffectBrief ParseReward(Vector3 pos, Reward reward, Vector3 end_pos)
	{
		CollectEffectBrief result;
		result = new CollectEffectBrief();
		result.screen_pos_start = pos;
		// The end position is stored unchanged as init_wrold_pos_end.
		result.init_wrold_pos_end = end_pos;
		switch ((REWARD_TYPE)reward.m_type)
		{
			case REWARD_TYPE.REWARD_EXP:
				// Experience gets a burst effect, and the reward itself is not attached.
				result.collect_efffect_type = (int)COLLECT_EFFECT_TYPE.EXPLODE_LIGHT;
				break;
			case REWARD_TYPE.REWARD_GEM:
				result.collect_efffect_type = (int)COLLECT_EFFECT_TYPE.COIN;
                    result.reward = reward;
				break;
			case REWARD_TYPE.REWARD_ITEM:
				result.collect_efffect_type = (int)COLLECT_EFFECT_TYPE.ITEMS;
				result.reward = reward;
				break;
			case REWARD_TYPE.REWARD_RESOURCE:
				// Resource rewards get a per-resource effect type from GetResourceCollectType.
				result.collect_efffect_type = (int)GetResourceCollectType(reward.m_id);
				result.reward = reward;
				break;
			case REWARD_TYPE.LUCKY_MONEY_REPORT:
				result.collect_efffect_type = (int)COLLECT_EFFECT_TYPE.REPORT;
				result.reward = reward;
				
				break;

                case REWARD_TYPE.DRAGON_SEED:
                    result.collect_efffect_type = (int)COLLECT_EFFECT_TYPE.DRAGON_SEED;
                    result.reward = reward;
                    break;
			default:
				// Reward types not listed above fall back to a generic effect that carries the
				// reward.
				result.collect_efffect_type = (int)COLLECT_EFFECT_TYPE.GENERIC_REWARD;
				result.reward = reward;
				break;
		}
		return result;
	}
	
	private static CollectEffectBrief ParseBuffReward(Vector3 pos, BuffReward buff)
	{
		CollectEffectBrief result;
		result = new CollectEffectBrief();
		result.screen_pos_start = pos;
		switch ((BUFF)buff.m_id)
		{
			case BUFF.QUICK_EXP:
				result.collect_efffect_type = (int)COLLECT_EFFECT_TYPE.QUICK_EXP;
				break;
			default:
				// Only QUICK_EXP has an effect; other buffs become NONE, and the callers drop
				// them.
				result.collect_efffect_type = (int)COLLECT_EFFECT_TYPE.NONE;
				break;
		}
		return result;
	}
	
	private static COLLECT_EFFECT_TYPE GetResourceCollectType(long resource_id)
	{
		// Resource ids without a case keep this GEMS default.
		COLLECT_EFFECT_TYPE temp = COLLECT_EFFECT_TYPE.GEMS;
		switch ((RESOURCE_ID)resource_id)
		{
			case RESOURCE_ID.FOOD:
				temp = COLLECT_EFFECT_TYPE.RESOURCE_FOOD;
				break;
			case RESOURCE_ID.GOLD:
				temp = COLLECT_EFFECT_TYPE.RESOURCE_GOLD;
				break;
			case RESOURCE_ID.ORE:
				temp = COLLECT_EFFECT_TYPE.RESOURCE_IRON;
				break;
			case RESOURCE_ID.STRONE:
				temp = COLLECT_EFFECT_TYPE.RESOURCE_STONE;
				break;
			case RESOURCE_ID.WOOD:
				temp = COLLECT_EFFECT_TYPE.RESOURCE_WOOD;
				break;
			case RESOURCE_ID.GEM:
				temp = COLLECT_EFFECT_TYPE.GEMS;
				break;

		}
		return temp;
	}

	public static CollectEffectParam GetBuildingCollectParam(int pos_id)
	{
		BuildingDetail info = BuildingModel.GetBuildingDetailByPos(pos_id);
		return GetBuildingCollectParam (info);
	}

	public static CollectEffectParam GetBuildingCollectParam(BuildingDetail detail)
	{
		CollectEffectParam param;
		param = new CollectEffectParam();

		TransContainer container = free_map_trans_container;
		if (container == null)
		{
			// Without the free map scene, the param is returned with no positions or rewards.
			return param;
		}

		Camera scene_camera = container["scene_camera"].gameObject.GetComponent<Camera>();

		//世界坐标
		Vector3 screen_pos = FreeMapCreate.IdToPos(detail.m_pos_id,
			Const.FREE_MAP_WIDTH,Const.FREE_MAP_HEIGHT);

		// IdToPos gives the cell position in the map root's local space, TransformPoint turns it
		// into a world position, and the scene camera then maps that to screen pixels.
		Vector3 world_pos = container.root.transform.TransformPoint(screen_pos);
		//屏幕坐标（地图做过编号左上角为0.0，右下角为width, height）
		Vector3 float_score_pos = scene_camera.WorldToScreenPoint(world_pos);
	
		param.screen_pos_start = float_score_pos;
		param.scale_start = Vector3.one;
		param.play_immediately = false;
		
		//此处取上一级，该级建筑到达后服务器返回下一级，我们要获取的是上一级奖励信息。
		int prev_level = detail.m_level - 1;
		// Clamps at 0 so a level 0 building does not read level -1; for example, a level 5
		// building reads level 4 rewards.
		if (prev_level < 0)
		{
			prev_level = 0;
		}
		BuildingDetail prev = BuildingModel.GetBuildingDetail(detail.m_id, prev_level,detail.m_pos_id);
		param.reward_list = prev.m_reward_list;
		param.buff_list = prev.m_buff_list;
	

		return param;
	}

	public static CollectEffectParam GetResearchCollectParam(int pos_id, ActionParamResearch research_param)
	{
		// Uses the level below the target, like the building variant, but with no clamping, so a
		// target level of 0 passes -1.
		return GetResearchCollectParam(pos_id, research_param.m_id, research_param.m_target_level - 1);
	}

	public static CollectEffectParam GetResearchCollectParam(int pos_id, int research_id, int research_level)
	{
		
		CollectEffectParam param;
		param = new CollectEffectParam();
		
		TransContainer container = free_map_trans_container;
		if (container == null)
		{
			return param;
		}

		Camera scene_camera = container["scene_camera"].gameObject.GetComponent<Camera>();
		
		//世界坐标
		Vector3 screen_pos = FreeMapCreate.IdToPos(pos_id,
		                                           Const.FREE_MAP_WIDTH,	Const.FREE_MAP_HEIGHT);
		
		Vector3 world_pos = container.root.transform.TransformPoint(screen_pos);
		//屏幕坐标（地图做过编号左上角为0.0，右下角为width, height）
		Vector3 float_score_pos = scene_camera.WorldToScreenPoint(world_pos);
		
		param.screen_pos_start = float_score_pos;
		param.scale_start = Vector3.one;
		param.play_immediately = false;

		//正在升级的等级对应的buff和奖励……是上一级相比的buff和奖励值增加……加的是官衔
		List<BuffReward> buff_list = ResearchModel.GetResearchBuffReward (research_id, research_level);
		// research_level is passed to ResearchModel unchanged.
		List<Reward> reward_list = ResearchModel.GetResearchReward (research_id, research_level);
		
		param.reward_list = reward_list;
		param.buff_list = buff_list;
		
		return param;
		
	}


	//其它位置开始收集时调用
	public static CollectEffectParam GetSimpleCollectParam(Vector3 screen_pos_start,
	                                                   List<Reward> reward_list, List<BuffReward> buff_list = null,
	                                                        Vector3 screen_pos_end = new Vector3(),bool is_lucky_bag = false)
	{
		// Sets a single start point and leaves screen_pos_start_list unset, while the lucky bag
		// path of GetCollectEffectBriefList reads that list.
		return new CollectEffectParam()
		{
			screen_pos_start = screen_pos_start,
			scale_start = Vector3.one,
				play_immediately = false,
				reward_list = reward_list,
				buff_list = buff_list,
				screen_pos_end = screen_pos_end,
				m_is_lucky_bag = is_lucky_bag

		};
	}
	
	public static CollectEffectParam GetSimpleCollectParam(List<Vector3> screen_pos_start_list,
	                                                       List<Reward> reward_list, List<BuffReward> buff_list,
	                                                       Vector3 screen_pos_end = new Vector3(),bool is_lucky_bag = false,bool move_end_pos = true)
	{
		// Sets per-reward start points for GetCollectEffectBriefListWithPosList or the lucky bag
		// path; screen_pos_start keeps its default, and m_end_pos_need_move defaults to true.
		return new CollectEffectParam()
		{
			screen_pos_start_list = screen_pos_start_list,
			scale_start = Vector3.one,
			play_immediately = false,
			reward_list = reward_list,
			buff_list = buff_list,
			screen_pos_end = screen_pos_end,
			m_is_lucky_bag = is_lucky_bag,
			m_end_pos_need_move = move_end_pos
		};
	}
}
