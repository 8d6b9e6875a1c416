/*
 * Builds a reward icon under a root transform. Reset first decides whether to destroy the root's
 * children or keep the existing icon. It stores that choice in the static m_need_delete, which
 * LoadPrefab, SetDepthAndTextureSize and the other steps read afterwards. SetReward then loads or
 * reuses a prefab picked by reward type and fills in its icon fields. It offsets the prefab's
 * depths and scales it to the root widget's width, and hides that widget. Finally it records the
 * reward in a RewardForm so the next call can compare against it, and adds or removes click
 * handling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RewardUtil
{
	private static string asset_path = "prefab/ui/ui_reward/";

	/// <summary>
	/// Shared by every call and left over from the most recent Reset; SetReward and its helpers
	/// always run after Reset in the same call.
	/// </summary>
	private static bool m_need_delete;

	public static void SetReward(Transform root, Reward reward, bool show_dialog = true, bool big_icon = false, bool special_gem = false)
	{
		Reset(root, reward);
		TransContainer _root = new TransContainer(root);
		GameObject _obj;
		// Types 25, 32 and 33 get a level label. Types 24 and 35 also raise the equipment icon one
		// depth above the quality frame.
		switch (reward.m_type)
		{
		case 25:
		case 32:
		case 33:
		{
			string _prefab5 = "equip_matter_reward";
			_obj = LoadPrefab(root, _prefab5);
			_root[_obj]["equipment_icon"].icon = reward.m_icon_name;
			_root[_obj]["level"].text = DocmData.GetEscLabel(ESC_TYPE.ITEM_LV, reward.m_level.ToString());
			_root[_obj]["quality_icon"].icon = reward.m_quality_icon;
			break;
		}
		case 23:
		{
			string _prefab3 = "equipment_reward";
			_obj = LoadPrefab(root, _prefab3);
			_root[_obj]["equipment_icon"].icon = reward.m_icon_name;
			_root[_obj]["quality_icon"].icon = reward.m_quality_icon;
			break;
		}
		case 24:
		case 35:
		{
			string _prefab6 = "equip_matter_reward";
			_obj = LoadPrefab(root, _prefab6);
			_root[_obj]["equipment_icon"].icon = reward.m_icon_name;
			_root[_obj]["equipment_icon"].depth = _root[_obj]["quality_icon"].depth + 1;
			_root[_obj]["level"].text = DocmData.GetEscLabel(ESC_TYPE.ITEM_LV, reward.m_level.ToString());
			_root[_obj]["quality_icon"].icon = reward.m_quality_icon;
			break;
		}
		case 1:
			if (special_gem)
			{
				string _prefab = "default_reward";
				_obj = LoadPrefab(root, _prefab);
				_root[_obj].icon = DataUtil.GetIconName(ICON_TYPE.RESOURCE, 5);
			}
			else
			{
				string _prefab = "default_reward";
				_obj = LoadPrefab(root, _prefab);
				_root[_obj].icon = ((!big_icon) ? reward.m_icon_name : reward.m_big_icon_name);
			}
			break;
		default:
			// Type 0 chests that ItemModel reports as equipment chests are shown using the first
			// entry of their reward list.
			if (reward.m_type == 0 && ItemModel.IsEquipmentChest(reward.m_id))
			{
				Chest chestById = ItemModel.GetChestById((int)reward.m_id);
				string _prefab2 = "equipment_reward";
				_obj = LoadPrefab(root, _prefab2);
				_root[_obj]["equipment_icon"].icon = chestById.m_reward_list[0].m_icon_name;
				_root[_obj]["quality_icon"].icon = chestById.m_reward_list[0].m_quality_icon;
			}
			else
			{
				string _prefab4 = "default_reward";
				_obj = LoadPrefab(root, _prefab4);
				_root[_obj].icon = ((!big_icon) ? reward.m_icon_name : reward.m_big_icon_name);
			}
			break;
		}
		UIWidget _wi = root.GetComponent<UIWidget>();
		// Without a UIWidget on the root, depth and scale are left untouched and only an error is
		// logged.
		if (_wi == null)
		{
			UnityEngine.Debug.LogError("need set a widget");
		}
		else
		{
			SetDepthAndTextureSize(_obj.transform, _wi);
			_wi.enabled = false;
		}
		SaveReward(_obj.transform, reward);
		SetDialog(root, show_dialog);
	}

	public static void Reset(Transform parent, Reward reward)
	{
		// Defaults to rebuilding. The existing child is kept only when the root already holds a
		// named reward of type other than -1 and HasRewardTypeChange finds no layout change.
		m_need_delete = true;
		RewardForm rewardForm = Util.GetOneWidget<RewardForm>(parent);
		if (rewardForm != null && reward.m_type != -1)
		{
			Reward rewardForm2 = rewardForm.m_reward;
			if (!string.IsNullOrEmpty(rewardForm2.m_name))
			{
				m_need_delete = HasRewardTypeChange(rewardForm2, reward);
			}
		}
		// DestroyImmediate removes the child at once, so the loop keeps taking index 0 until the
		// root is empty.
		while (m_need_delete && parent.childCount > 0)
		{
			UnityEngine.Object.DestroyImmediate(parent.GetChild(0).gameObject);
		}
	}

	/// <summary>
	/// Returns true when the types differ and either one uses an equipment-style prefab, or when
	/// either reward is an equipment chest. For example, switching from type 1 to type 23 rebuilds,
	/// while switching from type 1 to type 0 keeps the child.
	/// </summary>
	private static bool HasRewardTypeChange(Reward reward1, Reward reward2)
	{
		bool result = false;
		if (reward1.m_type != reward2.m_type && (IsSpecialRewardType(reward1) || IsSpecialRewardType(reward2)))
		{
			result = true;
		}
		if ((reward1.m_type == 0 && ItemModel.IsEquipmentChest(reward1.m_id)) || (reward2.m_type == 0 && ItemModel.IsEquipmentChest(reward2.m_id)))
		{
			result = true;
		}
		return result;
	}

	public static bool IsSpecialRewardType(Reward reward)
	{
		return reward.m_type == 23 || reward.m_type == 24 || reward.m_type == 25 || reward.m_type == 35 || reward.m_type == 32 || reward.m_type == 33;
	}

	public static void SetDialog(Transform root, bool show_diaglog = true)
	{
		// Only the first child, the reward prefab, receives or loses click handling.
		if (root.childCount > 0)
		{
			Transform child = root.GetChild(0);
			if (show_diaglog)
			{
				AddBoxCollider(child);
			}
			else
			{
				RemoveBoxCollider(child);
			}
		}
	}

	private static GameObject LoadPrefab(Transform parent, string prefab_name)
	{
		GameObject gameObject;
		if (m_need_delete)
		{
			gameObject = ResourceManager.LoadInstantiate(asset_path + prefab_name);
			gameObject.transform.parent = parent;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localEulerAngles = Vector3.zero;
			Util.SetLayer(gameObject, parent.gameObject.layer);
		}
		else
		{
			// Reuses the child that Reset chose to keep.
			gameObject = parent.GetChild(0).gameObject;
		}
		Util.SetActive(gameObject, true);
		return gameObject;
	}

	private static void SetDepthAndTextureSize(Transform trans, UIWidget wi)
	{
		int depth = wi.depth;
		List<UIWidget> _wgt_list = new List<UIWidget>();
		Util.GetAllWidget<UIWidget>(trans, ref _wgt_list);
		foreach (UIWidget item in _wgt_list)
		{
			// Depth is added only to freshly instantiated prefabs, so a kept child does not
			// collect the offset again on every refresh.
			if (m_need_delete)
			{
				item.depth += depth;
			}
		}
		if (m_need_delete)
		{
			SetRewardScale(trans, wi.width);
		}
	}

	/// <summary>
	/// Resets the scale before measuring, so the bounds reflect the prefab's natural size.
	/// </summary>
	public static void SetRewardScale(Transform cur_trans, float value)
	{
		cur_trans.localScale = Vector3.one;
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(cur_trans);
		float f = bounds.size.y / bounds.size.x;
		// Example: a root width of 100 and bounds of 50 by 50 give x = 2 and f = 1, so the scale
		// becomes (2, 2, 1).
		float x = value / bounds.size.x;
		cur_trans.localScale = new Vector3(x, x * f, 1f);
	}

	private static void AddBoxCollider(Transform root)
	{
		BoxCollider boxCollider = root.GetComponent<BoxCollider>();
		if (boxCollider == null)
		{
			boxCollider = root.gameObject.AddComponent<BoxCollider>();
			boxCollider.isTrigger = true;
		}
		NGUITools.UpdateWidgetCollider(root.gameObject);
		// After the collider is fitted to the widgets, its center is moved 10 units along negative
		// z.
		boxCollider.center += new Vector3(0f, 0f, -10f);
		OnClickHandle onClickHandle = root.GetComponent<OnClickHandle>();
		if (onClickHandle == null)
		{
			onClickHandle = root.gameObject.AddComponent<OnClickHandle>();
		}
	}

	private static void RemoveBoxCollider(Transform root)
	{
		BoxCollider component = root.GetComponent<BoxCollider>();
		if (component != null)
		{
			UnityEngine.Object.DestroyImmediate(component);
		}
		OnClickHandle component2 = root.GetComponent<OnClickHandle>();
		if (component2 != null)
		{
			UnityEngine.Object.DestroyImmediate(component2);
		}
	}

	private static void SaveReward(Transform root, Reward reward)
	{
		RewardForm rewardForm = root.GetComponent<RewardForm>();
		if (rewardForm == null)
		{
			rewardForm = root.gameObject.AddComponent<RewardForm>();
		}
		rewardForm.m_reward = reward;
	}
}
