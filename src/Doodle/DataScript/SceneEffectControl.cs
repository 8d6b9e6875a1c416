/*
 * Runs timed, rotating particle effects for either the main scene or the world map. Init creates
 * effect roots under the map and the camera and subscribes to event messages. RefreshSceneEffect
 * clears the current effects and starts the StartSceneEffect coroutine. That coroutine picks
 * prefabs and a duration through SetSceneEffectValue, instantiates them, polls once a second, and
 * restarts itself when the shared static duration reaches zero. While a kvk event is active on the
 * world map, Update respawns the effect at the camera whenever the camera's view leaves the area
 * the last effect was placed to cover.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class SceneEffectControl : MonoBehaviour
{
	private string m_scene_efffect_path = "animation/effect/scene_effect/";

	/// <summary>
	/// Half-extents around the camera position at spawn time; SetWorldMapSceneEffect uses them to
	/// build the world-map effect's coverage box.
	/// </summary>
	private float m_particle_size_width = 1200f;

	private float m_particle_size_height = 1800f;

	/// <summary>
	/// Base view size. It is multiplied by orthographicSize and halved to get the camera's
	/// half-extents; for example, orthographicSize 2 gives a half-width of 640 and a half-height of
	/// 960.
	/// </summary>
	private float m_camera_size_width = 640f;

	private float m_camera_size_height = 960f;

	private Transform m_scene_effect_root;

	private Transform m_camera_effect_root;

	public TransContainer m_ui_container;

	/// <summary>
	/// These are static, so every instance shares the chosen prefabs and the remaining time.
	/// StartSceneEffect's wait loop and LeftDurationCountDown both read s_left_duration, and
	/// LeftDurationCountDown also writes it.
	/// </summary>
	public static string s_cur_scene_effect_prefab;

	public static string s_cur_camera_effect_prefab;

	public static float s_left_duration;

	private const int EFFECT_LAYER = 10;

	/// <summary>
	/// Flips on every new pick, so the list's first entry alternates with a randomly chosen other
	/// entry.
	/// </summary>
	private static bool s_is_space_effect;

	private int m_scene_effect_sort_layer_id = 4;

	private SceneEffectType m_scene_effect_type;

	private bool m_is_init;

	private bool m_has_kvk_event;

	private GameObject m_cur_scene_effect_obj;

	private GameObject m_cur_camera_effect_obj;

	/// <summary>
	/// Loaded once in Init; SetSceneEffectValue treats index 0 differently from the other entries.
	/// </summary>
	private List<SceneEffectParam> m_effect_list = new List<SceneEffectParam>();

	private Transform m_camera_tran;

	private GameObject m_want_destory_scene_effect_obj;

	private int m_layer;

	private Camera m_cur_camera;

	private Vector3 m_world_map_effect_left_top_pos;

	private Vector3 m_world_map_effect_right_bottom_pos;

	private GameObject m_shadow_go;

	private Vector3 m_camera_left_top_pos
	{
		get
		{
			Vector3 localPosition = (m_cur_camera).transform.localPosition;
			float x = localPosition.x;
			// Half-width of the visible area. The getter returns the view's top-left corner in the
			// camera's local space, with z set to zero.
			float num = m_camera_size_width * m_cur_camera.orthographicSize / 2f;
			Vector3 localPosition2 = (m_cur_camera).transform.localPosition;
			float y = localPosition2.y;
			return new Vector3(x - num, y + m_camera_size_height * m_cur_camera.orthographicSize / 2f, 0f);
		}
	}

	private Vector3 m_camera_right_bottom_pos
	{
		get
		{
			Vector3 localPosition = (m_cur_camera).transform.localPosition;
			float x = localPosition.x;
			float num = m_camera_size_width * m_cur_camera.orthographicSize / 2f;
			Vector3 localPosition2 = (m_cur_camera).transform.localPosition;
			float y = localPosition2.y;
			return new Vector3(x + num, y - m_camera_size_height * m_cur_camera.orthographicSize / 2f, 0f);
		}
	}

	private void Update()
	{
		// Skips unless this is the world map, a kvk event exists and the config switch is on. It
		// also skips while the camera rectangle lies strictly inside the stored effect box.
		// Example: an effect spawned at camera (0,0) with orthographicSize 1 gives a box of x
		// ±1200, y ±1800 and a camera rectangle of x ±320, y ±480. The camera can then pan just
		// under 880 horizontally or 1320 vertically before a respawn.
		if (m_scene_effect_type != SceneEffectType.WORLD_MAP_SCENE_EFFECT || !m_has_kvk_event || !ConfigUtil.GetBoolField(ConfigType.KVK_EVNT_ANIM_OPEN) || (m_camera_left_top_pos.x > m_world_map_effect_left_top_pos.x && m_camera_left_top_pos.y < m_world_map_effect_left_top_pos.y && m_camera_right_bottom_pos.x < m_world_map_effect_right_bottom_pos.x && m_camera_right_bottom_pos.y > m_world_map_effect_right_bottom_pos.y))
		{
			return;
		}
		if (m_cur_scene_effect_obj != null)
		{
			// The old effect stays alive for ten more seconds before it is destroyed, while the
			// new one is created at the camera.
			UnityEngine.Object.Destroy(m_cur_scene_effect_obj, 10f);
		}
		SetWorldMapSceneEffect();
	}

	/// <summary>
	/// Can be called more than once. Camera, layer and effect type are updated on every call, but
	/// the roots, the effect list and the message listeners are set up only on the first call.
	/// effect_type is cast directly to SceneEffectType.
	/// </summary>
	public void Init(Transform map_trans, Transform camera_trans, int effect_type, int layer = 10)
	{
		Camera component = camera_trans.GetComponent<Camera>();
		m_cur_camera = component;
		m_layer = layer;
		m_camera_tran = camera_trans;
		m_scene_effect_type = (SceneEffectType)effect_type;
		if (!m_is_init)
		{
			m_is_init = true;
			m_ui_container = new TransContainer(base.gameObject.transform);
			m_scene_effect_root = AddEmptyRoot(map_trans, "SceneEffectRoot");
			m_camera_effect_root = AddEmptyRoot(camera_trans, "CameraEffectRoot");
			(m_ui_container[m_camera_effect_root]).sortingLayerID = 4;
			m_has_kvk_event = ThemeEventModel.HasKvkEvent();
			m_effect_list = SceneEffectModel.GetSceneEffectParamList();
			// OnDestroy removes these listeners; it checks m_is_init, so it only unregisters what
			// was registered here.
			MsgManager.AddListener("data:kvk_event_update", action_set_event_anim);
			MsgManager.AddListener(MsgHelper.Action("kvk", "action_kvk_anim_switch_update"), action_kvk_switch_update);
		}
	}

	private void action_kvk_switch_update(Hashtable map)
	{
		// The animation switch only matters while a kvk event exists, so nothing is redrawn
		// otherwise.
		if (m_has_kvk_event)
		{
			RefreshSceneEffect();
		}
	}

	private void action_set_event_anim(Hashtable map)
	{
		bool is_changed = false;
		// Refreshes only when the event's presence actually flips, so repeated update messages
		// with no change leave the running effect alone.
		if (m_has_kvk_event != ThemeEventModel.HasKvkEvent())
		{
			is_changed = true;
		}
		m_has_kvk_event = ThemeEventModel.HasKvkEvent();
		if (is_changed)
		{
			RefreshSceneEffect();
		}
	}

	private Transform AddEmptyRoot(Transform parent, string name)
	{
		GameObject gameObject = new GameObject();
		(gameObject).name = name;
		Util.SetLayer(gameObject, (parent.gameObject).layer);
		(gameObject).transform.parent = parent;
		(gameObject).transform.localPosition = Vector3.zero;
		(gameObject).SetActive(value: true);
		return (gameObject).transform;
	}

	private IEnumerator StartSceneEffect()
	{
		// With no configured effects and no kvk event, the coroutine ends at once and nothing is
		// shown.
		if (m_effect_list.Count > 0 || m_has_kvk_event)
		{
			if (m_ui_container[m_camera_tran].layer != m_layer)
			{
				m_ui_container[m_camera_tran].layer = m_layer;
			}
			SetSceneEffectValue();
			if (m_scene_effect_type == SceneEffectType.MAIN_SCENE_EFFECT)
			{
				SetMainSceneEffect();
				// When both slots name the same prefab, only the scene-attached copy is created,
				// so that prefab is not instantiated twice.
				if (s_cur_camera_effect_prefab != s_cur_scene_effect_prefab)
				{
					SetCameraEffect();
				}
			}
			else if (m_has_kvk_event && ConfigUtil.GetBoolField(ConfigType.KVK_EVNT_ANIM_OPEN))
			{
				if (m_cur_scene_effect_obj != null)
				{
					UnityEngine.Object.Destroy(m_cur_scene_effect_obj, 10f);
				}
				SetWorldMapSceneEffect();
			}
			else if (!string.IsNullOrEmpty(s_cur_camera_effect_prefab))
			{
				SetCameraEffect();
			}
			else
			{
				s_cur_camera_effect_prefab = s_cur_scene_effect_prefab;
				SetCameraEffect();
			}
			// Polls once a second. When the shared duration is used up, RefreshInnerSceneEffect
			// destroys the current objects and starts a new coroutine that picks the next effect,
			// and this loop breaks.
			while (true)
			{
				if (s_left_duration <= 0f)
				{
					RefreshInnerSceneEffect();
					break;
				}
				yield return new WaitForSeconds(1f);
			}
		}
	}

	private void SetSceneEffectValue()
	{
		// A new effect is chosen only when the previous duration has run out.
		if (s_left_duration <= 0f)
		{
			int index = 0;
			bool flag = true;
			// On the world map, the kvk effect is shown only if the current map server id is in
			// the event's kingdom list.
			if (m_scene_effect_type == SceneEffectType.WORLD_MAP_SCENE_EFFECT && !ThemeEventModel.GetKvkKindomIdList().Contains(MapModel.GetMapSvrId()))
			{
				flag = false;
			}
			// The kvk effect uses one fixed prefab for both slots and a 60-second duration. The
			// countdown is cancelled here, so nothing in this class decrements that duration.
			if (m_has_kvk_event && UserData.ShowKvkEvent && flag)
			{
				s_cur_scene_effect_prefab = "ui-huoxing";
				s_cur_camera_effect_prefab = "ui-huoxing";
				s_left_duration = 60f;
				CancelInvoke("LeftDurationCountDown");
				return;
			}
			// When the flag was false, a random index from 1 to Count-1 is used (integer
			// Random.Range excludes its upper bound); otherwise index 0 is used. With four entries
			// the picks run random(1..3), 0, random(1..3), 0, and so on. With a single entry,
			// index 0 is always used.
			if (!s_is_space_effect && m_effect_list.Count > 1)
			{
				index = UnityEngine.Random.Range(1, m_effect_list.Count);
			}
			s_is_space_effect = !s_is_space_effect;
			if (index >= m_effect_list.Count)
			{
				index = (m_effect_list.Count);
			}
			if (m_effect_list.Count > index)
			{
				SceneEffectParam sceneEffectParam = m_effect_list[index];
				s_cur_scene_effect_prefab = sceneEffectParam.scene_effect_prefab;
				s_cur_camera_effect_prefab = sceneEffectParam.camera_effect_prefab;
				s_left_duration = sceneEffectParam.duration;
				CancelInvoke("LeftDurationCountDown");
				InvokeRepeating("LeftDurationCountDown", 0.1f, 1f);
			}
			else
			{
				// An empty list leaves both names empty with a one-second duration and starts no
				// countdown.
				s_cur_scene_effect_prefab = string.Empty;
				s_cur_camera_effect_prefab = string.Empty;
				s_left_duration = 1f;
			}
		}
	}

	/// <summary>
	/// Restarts the shadow sweep timer, for the main scene only: the first run comes after 1
	/// second, then every 200 seconds. It then clears the current effects and starts the cycle only
	/// if this GameObject is active, because coroutines cannot start on inactive objects.
	/// </summary>
	public void RefreshSceneEffect()
	{
		CancelInvoke("SetShadowMove");
		if (m_scene_effect_type == SceneEffectType.MAIN_SCENE_EFFECT)
		{
			InvokeRepeating("SetShadowMove", 1f, 200f);
		}
		StopSceneEffect();
		if (gameObject.activeSelf)
		{
			StartCoroutine(StartSceneEffect());
		}
	}

	/// <summary>
	/// Performs the same restart as RefreshSceneEffect but leaves the shadow timer untouched; it
	/// runs when a timed effect expires.
	/// </summary>
	private void RefreshInnerSceneEffect()
	{
		StopSceneEffect();
		if (gameObject.activeSelf)
		{
			StartCoroutine(StartSceneEffect());
		}
	}

	private void StopSceneEffect()
	{
		// Zeroing the shared duration makes SetSceneEffectValue choose again on the next start.
		s_left_duration = 0f;
		if (m_cur_scene_effect_obj != null)
		{
			UnityEngine.Object.Destroy(m_cur_scene_effect_obj);
		}
		if (m_cur_camera_effect_obj != null)
		{
			UnityEngine.Object.Destroy(m_cur_camera_effect_obj);
		}
	}

	private void SetMainSceneEffect()
	{
		// If the load returns null, no scene effect is created and the method returns without
		// touching the container. Scene effects use sorting order 20000, one below camera effects.
		m_cur_scene_effect_obj = ResourceManager.LoadInstantiate(m_scene_efffect_path + s_cur_scene_effect_prefab);
		if (m_cur_scene_effect_obj == null)
		{
			return;
		}
		Util.SetLayer(m_cur_scene_effect_obj, (m_scene_effect_root.gameObject).layer);
		(m_ui_container[m_cur_scene_effect_obj]).parent = m_scene_effect_root;
		(m_ui_container[m_cur_scene_effect_obj]).transform.localPosition = Vector3.zero;
		(m_ui_container[m_cur_scene_effect_obj]).active = true;
		(m_ui_container[m_cur_scene_effect_obj]).sortingLayerID = m_scene_effect_sort_layer_id;
		(m_ui_container[m_cur_scene_effect_obj]).sortingOrder = 20000;
	}

	/// <summary>
	/// Creates the shadow once. Each call then restarts a 90-second linear move from (1700,-1700)
	/// to (-1700,1700) and snaps the shadow back on completion. With the 200-second repeat, it then
	/// waits about 110 seconds at the start position.
	/// </summary>
	private void SetShadowMove()
	{
		if (m_shadow_go == null)
		{
			m_shadow_go = ResourceManager.LoadInstantiate(m_scene_efffect_path + "mainscene-shadow");
			Util.SetLayer(m_shadow_go, (m_scene_effect_root.gameObject).layer);
			(m_ui_container[m_shadow_go]).parent = m_scene_effect_root;
			(m_ui_container[m_shadow_go]).transform.localPosition = new Vector3(1700f, -1700f, 0f);
			(m_ui_container[m_shadow_go]).sortingLayerID = 3;
		}
		if (m_shadow_go != null)
		{
			(m_ui_container[m_shadow_go]).active = true;
			(m_ui_container[m_shadow_go]).transform.localPosition = new Vector3(1700f, -1700f, 0f);
			// Killing the existing tween first keeps a second tween from running on the same
			// transform.
			m_shadow_go.transform.DOKill(false);
			m_shadow_go.transform.DOLocalMove(new Vector3(-1700f, 1700f, 0f), 90f, false).SetEase(Ease.Linear).OnComplete(() =>
			{
				(m_ui_container[m_shadow_go]).transform.localPosition = new Vector3(1700f, -1700f, 0f);
			});
		}
	}

	private void OnDisable()
	{
		if (m_shadow_go != null)
		{
			// Stops the sweep and parks the shadow at a farther point; the next SetShadowMove call
			// resets it to the start position.
			m_shadow_go.transform.DOKill(false);
			(m_ui_container[m_shadow_go]).transform.localPosition = new Vector3(2200f, -2200f, 0f);
		}
	}

	private void OnDestroy()
	{
		if (m_is_init)
		{
			MsgManager.RemoveListener("data:kvk_event_update", action_set_event_anim);
			MsgManager.RemoveListener(MsgHelper.Action("kvk", "action_kvk_anim_switch_update"), action_kvk_switch_update);
		}
	}

	private void SetCameraEffect()
	{
		// The effect is parented under the camera root, so it moves with the camera; a null load
		// is ignored.
		m_cur_camera_effect_obj = ResourceManager.LoadInstantiate(m_scene_efffect_path + s_cur_camera_effect_prefab);
		if (!(m_cur_camera_effect_obj == null))
		{
			// Sorting order 20001 places this effect one above the scene effect within the same
			// sorting layer.
			Util.SetLayer(m_cur_camera_effect_obj, (m_camera_effect_root.gameObject).layer);
			(m_ui_container[m_cur_camera_effect_obj]).parent = m_camera_effect_root;
			(m_ui_container[m_cur_camera_effect_obj]).transform.localPosition = Vector3.zero;
			(m_ui_container[m_cur_camera_effect_obj]).active = true;
			(m_ui_container[m_cur_camera_effect_obj]).sortingLayerID = m_scene_effect_sort_layer_id;
			(m_ui_container[m_cur_camera_effect_obj]).sortingOrder = 20001;
		}
	}

	private void SetWorldMapSceneEffect()
	{
		m_cur_scene_effect_obj = ResourceManager.LoadInstantiate(m_scene_efffect_path + s_cur_scene_effect_prefab);
		if (!(m_cur_scene_effect_obj == null))
		{
			Util.SetLayer(m_cur_scene_effect_obj, (m_scene_effect_root.gameObject).layer);
			(m_ui_container[m_cur_scene_effect_obj]).parent = m_scene_effect_root;
			(m_ui_container[m_cur_scene_effect_obj]).transform.position = (m_cur_camera).transform.position;
			(m_ui_container[m_cur_scene_effect_obj]).active = true;
			(m_ui_container[m_cur_scene_effect_obj]).sortingLayerID = m_scene_effect_sort_layer_id;
			(m_ui_container[m_cur_scene_effect_obj]).sortingOrder = 20000;
			// The effect was placed at the camera's world position. The coverage box is recorded
			// from the camera's local position, ±1200 horizontally and ±1800 vertically, for
			// Update to test against.
			m_world_map_effect_left_top_pos = new Vector3((m_cur_camera).transform.localPosition.x - m_particle_size_width, (m_cur_camera).transform.localPosition.y + m_particle_size_height, 0f);
			m_world_map_effect_right_bottom_pos = new Vector3((m_cur_camera).transform.localPosition.x + m_particle_size_width, (m_cur_camera).transform.localPosition.y - m_particle_size_height, 0f);
		}
	}

	/// <summary>
	/// InvokeRepeating calls this every second after a 0.1-second delay; StartSceneEffect's loop
	/// ends the effect once the value reaches zero.
	/// </summary>
	private void LeftDurationCountDown()
	{
		s_left_duration -= 1f;
	}
}
