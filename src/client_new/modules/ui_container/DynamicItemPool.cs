//-----------------------------------------
//            动态列表的列表项池
// 滚出可视区域的列表项放回池里，按名字复用；SetActive时隐藏池里的项
//-----------------------------------------

using System.Collections.Generic;
using UnityEngine;

public class DynamicItemPool
{
	Transform m_root;
	/// <summary>
	/// One sample per name from the root's children at Init; on a duplicate name the first child
	/// wins.
	/// </summary>
	Dictionary<string, GameObject> m_sample_hash = new Dictionary<string, GameObject>();
	/// <summary>
	/// GetItem takes from the end, so items returned without hide are reused before the hidden
	/// batch.
	/// </summary>
	List<Transform> m_free_list = new List<Transform>();
	/// <summary>
	/// Filled on first sight of an item, so a later rename does not change the kind it is pooled
	/// under.
	/// </summary>
	Dictionary<Transform, string> m_item_name_hash = new Dictionary<Transform, string>();   // 列表项的样本名

	public void Init(Transform root)
	{
		m_root = root;
		m_sample_hash.Clear();
		m_free_list.Clear();
		m_item_name_hash.Clear();
		for (int i = 0; i < root.childCount; i++)
		{
			GameObject sample = root.GetChild(i).gameObject;
			if (!m_sample_hash.ContainsKey(sample.name))
			{
				m_sample_hash.Add(sample.name, sample);
			}
		}
	}

	/*
	 * 取一个名为item_name的项(显示着，量得出大小)，池里没有时复制样本
	 * */
	public Transform GetItem(string item_name)
	{
		// Scans from the end for a free item of this kind; null entries for destroyed objects are
		// skipped but stay in the list.
		for (int i = m_free_list.Count - 1; i >= 0; i--)
		{
			if (m_free_list[i] != null && GetItemName(m_free_list[i]) == item_name)
			{
				Transform item = m_free_list[i];
				m_free_list.RemoveAt(i);
				item.name = item_name;
				item.gameObject.SetActive(true);
				return item;
			}
		}

		GameObject sample = null;
		if (!m_sample_hash.TryGetValue(item_name, out sample))
		{
			Transform sample_trans = m_root.Find(item_name);
			if (sample_trans == null)
			{
				Debuger.LogError("[DynamicItemPool] item not exist: " + item_name);
				return null;
			}
			sample = sample_trans.gameObject;
			m_sample_hash.Add(item_name, sample);
		}
		// The copy goes under the root with the sample's scale.
		GameObject obj = Object.Instantiate(sample) as GameObject;
		obj.name = item_name;
		Transform new_item = obj.transform;
		new_item.parent = m_root;
		new_item.localScale = sample.transform.localScale;
		obj.SetActive(true);
		m_item_name_hash[new_item] = item_name;
		return new_item;
	}

	string GetItemName(Transform item)
	{
		string item_name = null;
		if (!m_item_name_hash.TryGetValue(item, out item_name))
		{
			item_name = item.name;
			m_item_name_hash.Add(item, item_name);
		}
		return item_name;
	}

	/*
	 * 放回池里
	 * hide    :立即隐藏，否则到SetActive时隐藏
	 * */
	public void AddItem(Transform item, bool hide)
	{
		if (item == null || m_free_list.Contains(item))
		{
			return;
		}
		if (m_sample_hash.ContainsValue(item.gameObject))
		{
			// 样本只用来复制，不当列表项给出
			item.gameObject.SetActive(false);
			return;
		}
		// Records the item's current name as its kind if none is known yet, so GetItem can match
		// it later.
		GetItemName(item);
		if (hide)
		{
			// 整批放回的(容器下的各项，按排列的次序)垫在池底，按原次序取回
			m_free_list.Insert(0, item);
			item.gameObject.SetActive(false);
		}
		else
		{
			// Not hidden now: it stays visible until SetActive, unless GetItem hands it out first.
			m_free_list.Add(item);
		}
	}

	/*
	 * 隐藏池里的项
	 * */
	public void SetActive()
	{
		// Hides items returned without hide; items taken back before this call are out of the list
		// and stay shown.
		for (int i = 0; i < m_free_list.Count; i++)
		{
			if (m_free_list[i] != null && m_free_list[i].gameObject.activeSelf)
			{
				m_free_list[i].gameObject.SetActive(false);
			}
		}
	}

	public void Clear()
	{
		// Only forgets the free items; their objects stay under the root as they are, and cached
		// names are kept.
		m_free_list.Clear();
	}
}
