/*
 * Renders the dragon level-up window. view_init prepares the named widgets and sets up a
 * horizontal reward list whose items SetRewardItemValue fills on demand. It also loads the dragon
 * model into hero_icon with its own lights and starts the animation loop once the load finishes.
 * view_open reads level, rewards, skill points and moretimes from the map the controller filled.
 * It then writes the texts, restarts the animation, sizes the list and switches the status blocks.
 * PlayDragonAnim plays a wing-touch clip once and then loops idle clips until it is stopped.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DragonUpgradeView : WindowBaseView
{
	private UIPlayTween play_tween;
	/// <summary>
	/// These names are prepared on the container in view_init, so lookups of these keys in later
	/// calls depend on this list.
	/// </summary>
	static string[] needAddWidgetObj = new string[]{"heroupgrade_list_panel","heroupgrade_list_root","window_bg_root","title_desc","skill_num","hero_icon","hero_upgrade_anim_root","skill_point_root"};
	private InstantianObjList m_reward_objlist = new InstantianObjList();
	private List<Reward> m_reward_list = new List<Reward>();
	private GameObject m_dragon_light;
	private Animation m_dragon_animation;
	public DragonUpgradeView(){
	}

	public override void view_init(Hashtable map){
		play_tween = m_trans.GetComponent<UIPlayTween>();
		m_ui_container.Prepare(needAddWidgetObj);
		m_reward_objlist.Init(m_ui_container["heroupgrade_list_panel"].transform,m_ui_container["heroupgrade_list_root"].transform,null,150,120,1000,InstantianObjList.ScrollDirection.Horizontal, false);
		// The list calls SetRewardItemValue with each item's transform and index to fill it.
		m_reward_objlist.SetDynamic (SetRewardItemValue);
		
		// The callback runs when loading completes. Until then m_dragon_light and
		// m_dragon_animation stay null, which is why view_open and PlayDragonAnim check for null.
		UiUtil.LoadDragonModel(m_ui_container["hero_icon"].gameObject, delegate(UnityEngine.Object obj) {
			if (obj != null) {
				UiUtil.CleanWeakLoad (m_ui_container ["hero_icon"].transform);
				UnityEngine.Transform imprison_unit = Util.AddChild (m_ui_container ["hero_icon"].gameObject, obj as UnityEngine.GameObject).transform;
				ShaderUtil.FixDragonModel (imprison_unit);
				
				GameObject dragon_lights = ResourceManager.Load ("prefab/scene/DragonScene/DragonLights") as GameObject;
				m_dragon_light = Util.AddChild (m_ui_container ["hero_icon"].gameObject, dragon_lights);
				Light[] lights = m_dragon_light.GetComponentsInChildren<Light> ();
				foreach (var light in lights) {
					// Each light's culling mask holds only the model's layer bit: a model on layer
					// 8 gives a mask of 256.
					light.cullingMask = (1 << imprison_unit.gameObject.layer);
				}
				
				imprison_unit.localEulerAngles = new UnityEngine.Vector3 (0f, 145f, 0f);
				m_dragon_light.transform.localEulerAngles = new UnityEngine.Vector3 (0f, 145f, 0f);
				imprison_unit.localPosition = new UnityEngine.Vector3 (0, 0.01f, 0);
				m_ui_container ["hero_icon"].transform.localScale = UnityEngine.Vector3.one * 12;
				m_ui_container ["hero_icon"].transform.localEulerAngles = new UnityEngine.Vector3 (-23f, 0f, 0f);
				
				m_dragon_animation = m_ui_container ["hero_icon"].gameObject.GetComponentInChildren<Animation> ();
								// The coroutine is started by name so it can be stopped by name;
								// stopping it first keeps a single animation loop running.
								StopCoroutine("PlayDragonAnim");
				StartCoroutine("PlayDragonAnim");
			}
		});
	}
	
	public override IEnumerator view_open (Hashtable map)
	{
		Util.SetActive (m_trans, true);
		play_tween.Play (true);
		m_ui_container["window_bg_root"]["bg_left"].icon = DataUtil.GetIconName (1001, 33);
		int level = (int)map["level"];
		int skill_point = (int)map["skill_point"];
		int monster_skill_point = (int)map["monster_skill_point"];
		m_reward_list = (List<Reward>)map["reward_list"];
		m_ui_container["title_desc"].text = DocmData.GetEscLabel (47071, level.ToString ());
		// The total adds the remaining dragon and monster points to the points granted by this
		// level: 2 + 1 + 3 + 0 shows 6.
		int skill_count = UserData.GetDragonRemainPoint () + UserData.GetMonsterRemainPoint () + skill_point + monster_skill_point;
		m_ui_container["desc1"].text = DocmData.GetEscLabel (47077, skill_count.ToString ());
		
		StopCoroutine("PlayDragonAnim");
		StartCoroutine("PlayDragonAnim");
		// The list is sized to the reward count, and it is scrolled to the first item only when
		// there is at least one reward.
		m_reward_objlist.SetLayerMaxIdx(m_reward_list.Count,true,false);
		if( m_reward_list.Count>0 )
		{
			m_reward_objlist.PreviewIndex(0);
		}
		if (m_ui_container ["hero_upgrade_anim_root"].active){
			m_ui_container ["hero_upgrade_anim_root"].active = false;
		}
		ResourceManager.LoadAnimation (m_ui_container ["hero_upgrade_anim_root"].transform, "animation/ui-hero_upgrade");
		m_ui_container ["hero_upgrade_anim_root"].active = true;

		bool moretimes = (bool)map["moretimes"];
		if (moretimes) {
			m_ui_container ["skill_point_root"].active = false;
			m_ui_container ["moretimes_status"].active = true;
			m_ui_container ["normal_status"].active = false;
		} else {
			m_ui_container ["skill_point_root"].active = true;
			m_ui_container ["moretimes_status"].active = false;
			m_ui_container ["normal_status"].active = true;
		}

		// On open, the lights' mask is switched to the window's own layer, replacing the
		// model-layer mask set in view_init.
		if (m_dragon_light != null){
			Light[] light = m_dragon_light.GetComponentsInChildren<Light> ();
			for (int i=0; i<light.Length; i++){
				light[i].cullingMask = (1 << m_trans.gameObject.layer);
			}
		}
		yield break;
	}
	
	public IEnumerator PlayDragonAnim(){
		if (m_dragon_animation != null) {
			// The touch clip plays once, and the loop below waits frame by frame until it has
			// finished.
			m_dragon_animation.CrossFade ("touch_right_wing");
			m_dragon_animation.wrapMode = UnityEngine.WrapMode.Once;
			while (m_dragon_animation.isPlaying) {
				yield return new UnityEngine.WaitForEndOfFrame ();
			}
			// This loop never exits by itself; it runs until the coroutine is stopped or its
			// object stops running it.
			while (true) {
				// stand_02 is chosen only when the draw is 0, otherwise stand_01, and the matching
				// sound named "dragon_" plus the clip name is played with it.
				string new_action = NGUITools.RandomRange (0, 5) == 0 ? "stand_02" : "stand_01";
				MusicManager.Play ("dragon_" + new_action);
				m_dragon_animation.wrapMode = UnityEngine.WrapMode.Once;
				m_dragon_animation.CrossFade (new_action);
				while (m_dragon_animation.isPlaying) {
					yield return new UnityEngine.WaitForEndOfFrame ();
				}
			}
		}
	}
	
	public override IEnumerator view_close (Hashtable hash_param)
	{
		m_ui_container ["hero_upgrade_anim_root"].active = false;
		// Without a tween component, the root is deactivated directly instead of being tweened
		// out.
		if (play_tween != null) {
			play_tween.Play (false);
		} else {
			m_ui_container[m_trans].active = false;
		}
		yield break;
	}
	
	void SetRewardItemValue(UnityEngine.Transform go, int idx)
	{
		// The name is built from the index, so the name of a clicked item carries its position in
		// the list.
		go.transform.name = Util.AddParam(idx) + "heroupgrade_list_item";
		// Items beyond the reward count are renamed but left unfilled.
		if( idx >= m_reward_list.Count )
			return;
		if (m_reward_list [idx].m_type == (int)RewardType.FREE_RESOURCE && m_reward_list [idx].m_type == (int)ResourceType.MONEY) {
		} else {
			m_ui_container [go] ["icon"].reward = m_reward_list [idx];
			m_ui_container [go] ["desc"].text = DocmData.GetEscLabel (61, Util.LongValueToCommaString (m_reward_list [idx].m_num));
		}
	}
}
