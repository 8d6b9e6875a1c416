/*
 * Drives the level-up window. On open it gathers the reward list, skill points, force gain and
 * remaining points into the parameter table and renders the view, and it sets
 * PlayerModel.UpgradeShowing until close. Both buttons wait half a second, send the reward-collect
 * request and, on success, broadcast an exp refresh. If another level-up is pending they reopen
 * this window; otherwise the OK button closes it, with a collect effect on the map scenes, and the
 * other button closes it and opens the Lord window.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static GameBaseData;

public class HeroUpgradeCtl : WindowBaseCtl
{
	/// <summary>
	/// Reward list from the latest open, also used by PlayCollectEffect to build the flying-reward
	/// effect.
	/// </summary>
	List<Reward> m_reward_list;

	public static void Init()
	{

	}

	public override IEnumerator action_open(Hashtable hash_param)
	{
		MusicManager.StartPlayProminentMusic(Enum_Music.heroshengji.ToString(), 0.5f, 0.5f);

		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true); 
		}

		int level = UserData.GetUserLevel() + 1; // model层玩家数据已经更新了 所以这里需要加1
		m_reward_list = PlayerModel.GetLevelUpReward();
		//剔除掉金钱信息
		for (int i = 0; i < m_reward_list.Count; i++)
		{
			if (m_reward_list[i].m_type == 9)
			{
				m_reward_list.RemoveAt(i);
				break;
			}
		}
		// With no rewards left the view is never rendered and UpgradeShowing stays unchanged.
		if (m_reward_list==null ||m_reward_list.Count <= 0) yield break;
		//级数相同,天赋点数增加
		int skill_point = HeroModel.GetNextLevelSkillPoint(level - 1);
        // Force stays int.MaxValue unless LordExp rows exist for both the new and previous level;
        // otherwise it is the difference of their a2 values, e.g. 1200 − 1000 = 200.
        int force = int.MaxValue;
        LordExp cur_level = new LordExp();
        LordExp pre_level = new LordExp();
        if (GameData.TryGetLordExpById(level,ref cur_level) && GameData.TryGetLordExpById(level - 1,ref pre_level))
        {
            force = cur_level.a2 - pre_level.a2;
        }
        AddParam(hash_param, "level", level);
		AddParam(hash_param, "reward_list", m_reward_list);
		AddParam(hash_param, "skill_point", skill_point);
		AddParam(hash_param, "force", force);
		AddParam(hash_param, "moretimes", PlayerModel.CanLevelUpMoreTimes());
		//model层经验没有更新， 点数也没有生成
		AddParam(hash_param, "remain_point", UserData.GetLordRemainPoint() + skill_point);

		PlayerModel.UpgradeShowing = true;
		RenderView(hash_param);
		yield break;
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		ClearParam(hash_param);
		PlayerModel.UpgradeShowing = false;

		RenderView(hash_param);
		yield break;
	}


	/// <summary>
	/// A failed request leaves the window open with no feedback from this method.
	/// </summary>
	IEnumerator action_ok_btn(Hashtable hash_param)
	{
		yield return new WaitForSeconds(0.5f);
		MdNetParam mdnp = PlayerModel.RequestCollectLevelUpReward();
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

		int error_code = NetProtocol.GetErrCode(mdnp);

		if (error_code == 0)
		{
			MsgManager.Broadcast(MsgHelper.Action("refresh", "action_player_exp_update"));
			//如果玩家没有其他升级则关闭升级界面
			if (!PlayerModel.CanLevelUp())
			{
				// The collect effect plays only on these two scenes, after the tween flag is set
				// and a further half-second wait.
				if (SceneManager.GetCurScene() == "FreeMap" || SceneManager.GetCurScene() == "WorldMap")
				{
					EffectModel.m_is_playing_tween = true;
					yield return new WaitForSeconds(0.5f);
					PlayCollectEffect(hash_param);
				}
				MsgManager.Broadcast(MsgHelper.Action("HeroUpgrade", "action_close"));
			}
			else
			{
				// When more level-ups are pending, the window reopens for the next level instead
				// of closing.
				MsgManager.Broadcast(MsgHelper.Action("HeroUpgrade", "action_open"));
			}
		}
	}

	void PlayCollectEffect(Hashtable map)
	{
		// Expects the clicked button's Transform under "button" in the table. Its world position
		// is converted to screen space with the UI camera as the effect's start point.
		Transform ok_btn = (Transform)map["button"];

		Vector3 temp_pos = UICameraManeger.GetInstance().GetUICamera().WorldToScreenPoint(ok_btn.position);
		CollectEffectParam _param = EffectModel.GetSimpleCollectParam(temp_pos, m_reward_list);
		Hashtable p_params = new Hashtable();
		p_params.Add("collect_effect_parma", _param);
		p_params.Add("play_sound", true);
		MsgManager.Broadcast(MsgHelper.Action("Effect", "action_collect_effect"), p_params);
	}

	IEnumerator action_fenpei_btn(Hashtable hash_param)
	{
		yield return new WaitForSeconds(0.5f);
		MdNetParam mdnp = PlayerModel.RequestCollectLevelUpReward();
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));

		int error_code = NetProtocol.GetErrCode(mdnp);

		if (error_code == 0)
		{
			MsgManager.Broadcast(MsgHelper.Action("refresh", "action_player_exp_update"));
			//这里如果没有升级，先关闭升级界面，然后直接打开君主，显示属性分配
			if (!PlayerModel.CanLevelUp())
			{
				MsgManager.Broadcast(MsgHelper.Action("HeroUpgrade", "action_close"));
				Hashtable hash_map = new Hashtable();
				// Opens the Lord window with status 1 and top set, after this window is closed.
				hash_map.Add("top", true);
				hash_map.Add("status", 1);
				MsgManager.Broadcast(MsgHelper.Action("Lord", "action_open"), hash_map);
			}
			else
			{
				MsgManager.Broadcast(MsgHelper.Action("HeroUpgrade", "action_open"));
			}
		}
	}

	static void CloseAllWindow()
	{
		MdUtil.CloseAllWindow(string.Empty);
	}
}
