/*
 * Runs the dragon level-up window. On open it reads the next level, the level-up rewards and the
 * skill points granted at the current level from DragonModel, puts them into the parameter table
 * and renders the view. Both buttons wait half a second, send the collect-reward request and, on
 * success, broadcast a refresh. If no further level-up is possible the window closes; otherwise it
 * reopens itself and reads the next set of rewards. The static flag and DragonModel.UpgradeShowing
 * are set only after a render and are cleared on close.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class DragonUpgradeCtl : WindowBaseCtl {

	private List<Reward> m_reward_list = null;
	/// <summary>
	/// Static, so all instances share it; it is set true only after a successful render and false
	/// on close.
	/// </summary>
	static bool is_open = false;
	public DragonUpgradeCtl() {
	}
	
	public static void Init() {
	}

	public override IEnumerator action_open (Hashtable hash_param)
	{
		MusicManager.StartPlayProminentMusic(Enum_Music.dragon_levelup.ToString());
		if (!gameObject.activeSelf)
			gameObject.SetActive (true);
		// The shown level is one above the current level, and the skill point getters receive
		// level-1, the current level: at level 4 the title shows 5 and the getters receive 4.
		int level = DragonModel.GetSelfDragonLevel()+1;
		m_reward_list = DragonModel.GetLevelUpReward ();
		// Only the first skill-point reward is removed, because the loop stops after it; skill
		// points are shown through skill_point and monster_skill_point instead.
		for(int i=0; i<m_reward_list.Count; i++)
		{
			if( m_reward_list[i].m_type == (int)RewardType.DRAGON_SKILL_POINT )
			{
				m_reward_list.RemoveAt(i);
				break;
			}
		}
		// When nothing is left after that removal, the window is not rendered and both flags keep
		// their old values.
		if (m_reward_list==null || m_reward_list.Count<=0)
			yield break;
		int skill_point = DragonModel.GetNextLevelDragonSkillPoint (level-1);
		int monster_skill_point = DragonModel.GetNextLevelMonsterSkillPoint (level-1);
		AddParam(hash_param, "level", level);
		AddParam (hash_param, "reward_list", m_reward_list);
		AddParam (hash_param, "skill_point", skill_point);
		AddParam (hash_param, "monster_skill_point", monster_skill_point);
		// The view uses moretimes to choose which status block to show.
		bool more_times = DragonModel.CanLevelUpMoreTimes ();
		AddParam (hash_param, "moretimes", more_times);
		is_open = true;
        DragonModel.UpgradeShowing = true;
		RenderView (hash_param);
	}

	public override IEnumerator action_close(Hashtable hash_param)
	{
		ClearParam (hash_param);
		is_open = false;
        DragonModel.UpgradeShowing = false;
		RenderView (hash_param);
		yield break;
	}

	IEnumerator action_ok_btn(Hashtable hash_param){
		yield return new UnityEngine.WaitForSeconds(0.5f);
		MdNetParam mdnp = DragonModel.RequestCollectLevelUpReward ();
		// SyncRequest runs as a nested coroutine, so the error code is read only after the reply
		// has arrived.
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));	
		int error_code = NetProtocol.GetErrCode (mdnp, true);
		if (error_code == 0) {
			MsgManager.Broadcast (MsgHelper.Action ("refresh", "action_hero_exp_update"), null);
			// Reopening through action_open reads rewards again, so repeated level-ups are shown
			// one after another.
			if(!DragonModel.CanLevelUp()){
                if (SceneManager.GetCurScene() == "FreeMap" || SceneManager.GetCurScene() == "WorldMap")
                {
                    // The tween flag is set before the half-second wait and the effect broadcast,
                    // and only on the two map scenes.
                    EffectModel.m_is_playing_tween = true;
                    yield return new UnityEngine.WaitForSeconds(0.5f);
                    PlayCollectEffect(hash_param);
                }
				MsgManager.Broadcast(MsgHelper.Action (m_cur_plugin, "action_close"), null);
			}else{
				MsgManager.Broadcast(MsgHelper.Action (m_cur_plugin, "action_open"), null );
			}
		}
		
	}

	void PlayCollectEffect(Hashtable map)
	{
		//播放特效
		UnityEngine.Transform button = (UnityEngine.Transform)map["button"];
		// The effect starts at the clicked button's screen position, found through the UI camera.
		UnityEngine.Vector3 start_pos = UICameraManeger.GetInstance().GetUICamera().WorldToScreenPoint(button.position);
		// Uses m_reward_list from the last open, which already lacks the removed skill-point
		// entry.
		CollectEffectParam c_param = EffectModel.GetSimpleCollectParam(start_pos, m_reward_list,null,new UnityEngine.Vector3(),false);
		Hashtable par =new Hashtable();
		par.Add("collect_effect_parma",c_param);
		par.Add("play_sound", true);
		MsgManager.Broadcast (MsgHelper.Action ("Effect", "action_collect_effect"), par);
	}
	
	IEnumerator action_fenpei_btn(Hashtable hash_param){
		yield return new UnityEngine.WaitForSeconds(0.5f);
		MdNetParam mdnp = DragonModel.RequestCollectLevelUpReward ();
		yield return StartCoroutine(NetProtocol.SyncRequest(mdnp));	
		int error_code = NetProtocol.GetErrCode (mdnp, true);
		if (error_code == 0) {
			MsgManager.Broadcast (MsgHelper.Action ("refresh", "action_hero_exp_update"), null);
			if(!DragonModel.CanLevelUp()){
				MsgManager.Broadcast(MsgHelper.Action (m_cur_plugin, "action_close"), null);
				MsgManager.Broadcast(MsgHelper.Action ("DragonSkill", "action_open"),new Hashtable() );
			}else{
				MsgManager.Broadcast(MsgHelper.Action (m_cur_plugin, "action_open"), null );
			}
		}
	}
	
	static void CloseAllWindow(){
		MdUtil.CloseAllWindow();
	}

}
