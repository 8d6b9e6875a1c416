//-----------------------------------------
//            列表项池
// 根节点下的子节点是各种列表项的样本，按样本名取出复制的列表项，用完一起回收
//-----------------------------------------

using System.Collections.Generic;
using UnityEngine;

public class ListItemPool
{
	Transform m_root;
	/// <summary>
	/// Samples are the root's children, hidden at Init; on a duplicate name the first child wins.
	/// </summary>
	Dictionary<string, GameObject> m_sample_hash = new Dictionary<string, GameObject>();
	Dictionary<string, List<Transform>> m_free_hash = new Dictionary<string, List<Transform>>();
	/// <summary>
	/// Items handed out since the last ReturnItems.
	/// </summary>
	List<Transform> m_use_list = new List<Transform>();
	Dictionary<Transform, string> m_item_name_hash = new Dictionary<Transform, string>();   // 列表项的样本名

	public void Init(Transform root)
	{
		m_root = root;
		m_sample_hash.Clear();
		m_free_hash.Clear();
		m_use_list.Clear();
		m_item_name_hash.Clear();
		for (int i = 0; i < root.childCount; i++)
		{
			GameObject sample = root.GetChild(i).gameObject;
			if (!m_sample_hash.ContainsKey(sample.name))
			{
				m_sample_hash.Add(sample.name, sample);
				sample.SetActive(false);
			}
		}
	}

	/*
	 * 取一个名为item_name的列表项(未激活)
	 * */
	public Transform AddItem(string item_name)
	{
		List<Transform> free_list = null;
		Transform item = null;
		// Reuses the last freed item of this kind. Both a reused item and a fresh copy of the
		// inactive sample come back inactive, so the caller must show them.
		if (m_free_hash.TryGetValue(item_name, out free_list) && free_list.Count > 0)
		{
			item = free_list[free_list.Count - 1];
			free_list.RemoveAt(free_list.Count - 1);
		}
		else
		{
			GameObject sample = null;
			if (!m_sample_hash.TryGetValue(item_name, out sample))
			{
				Transform sample_trans = m_root.Find(item_name);
				if (sample_trans == null)
				{
					Debuger.LogError("[ListItemPool] item not exist: " + item_name);
					return null;
				}
				sample = sample_trans.gameObject;
				sample.SetActive(false);
				m_sample_hash.Add(item_name, sample);
			}
			GameObject obj = Object.Instantiate(sample) as GameObject;
			obj.name = item_name;
			item = obj.transform;
			item.parent = m_root;
			item.localScale = sample.transform.localScale;
			// A fresh copy starts at the sample's local position and scale; a reused one keeps its
			// last position.
			item.localPosition = sample.transform.localPosition;
			// Add, not assignment, since every copy is a new object.
			m_item_name_hash.Add(item, item_name);
		}
		// Restores the sample name in case the caller renamed a reused item.
		item.name = item_name;
		m_use_list.Add(item);
		return item;
	}

	/*
	 * 回收所有列表项
	 * */
	public void ReturnItems()
	{
		// Destroyed entries are skipped; every live item goes back to the free list of the name it
		// was created with.
		for (int i = 0; i < m_use_list.Count; i++)
		{
			Transform item = m_use_list[i];
			if (item == null)
			{
				continue;
			}
			item.gameObject.SetActive(false);
			List<Transform> free_list = null;
			// Every item in the use list came through AddItem, which recorded its name when it was
			// created.
			string item_name = m_item_name_hash[item];
			if (!m_free_hash.TryGetValue(item_name, out free_list))
			{
				free_list = new List<Transform>();
				m_free_hash.Add(item_name, free_list);
			}
			free_list.Add(item);
		}
		// Cleared afterwards, so a second ReturnItems does not free any item twice.
		m_use_list.Clear();
	}
}
