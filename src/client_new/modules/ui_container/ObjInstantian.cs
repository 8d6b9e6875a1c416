//-----------------------------------------
//            列表项实例化
// 以父节点下的第一个子节点(或给定的预制体)为样本，按行列排出列表项
// 父节点下同名(或名字以样本名结尾)的子节点，和给过这个列表的项(调用者改了名也算)，就是列表项，不够时复制样本，多余的隐藏
//-----------------------------------------

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One instance drives one list parent; Init picks the parent and sample before Instantiate,
/// AddItem or the return calls.
/// </summary>
public class ObjInstantian
{
	/// <summary>
	/// 多种样本的列表：样本名、高度、每行个数
	/// </summary>
	public struct Item
	{
		public string m_name;
		/// <summary>
		/// Row spacing for this kind; GopInstantiate does not measure the sample's height.
		/// </summary>
		public float m_height;
		/// <summary>
		/// Items per row; values below 1 count as 1.
		/// </summary>
		public int m_line_num;
	}

	Transform m_parent;
	GameObject m_sample;
	string m_sample_name;           // 样本名(去掉参数前缀)
	/// <summary>
	/// The sample's local position when it is a child of the parent, else zero; item 0 sits there
	/// and the rest are offset from it.
	/// </summary>
	Vector3 m_sample_pos;
	float m_height;                 // 行距
	float m_width;                  // 列距
	int m_line_num = 1;             // 每行个数

	List<Item> m_item_type_list = null;
	/// <summary>
	/// One sample per entry of m_item_type_list, at the same index, null where no child has that
	/// name.
	/// </summary>
	List<GameObject> m_type_sample_list = new List<GameObject>();

	List<Transform> m_item_list = new List<Transform>();    // 正在用的列表项
	/// <summary>
	/// Static and shared by all lists, so an item moved under another parent is still known by the
	/// list that gave it out.
	/// </summary>
	static Dictionary<Transform, Transform> s_item_parent = new Dictionary<Transform, Transform>();    // 给出过的列表项 -> 它的列表父节点

	/*
	 * parent      :列表父节点，第一个子节点为样本
	 * height      :行距，0为样本高度
	 * width       :列距，0为样本宽度
	 * line_num    :每行个数
	 * force_bounds:true时按给定的行距列距，不用样本大小
	 * */
	public void Init(Transform parent, float height = 0, float width = 0, int line_num = 1, bool force_bounds = false)
	{
		GameObject sample = null;
		if (parent.childCount > 0)
		{
			// The first child becomes the sample, whatever its name.
			sample = parent.GetChild(0).gameObject;
		}
		else
		{
			Transform sample_trans = parent.Find(parent.name + "_item");
			if (sample_trans != null)
			{
				sample = sample_trans.gameObject;
			}
		}
		Init(parent, sample, height, width, line_num, force_bounds);
	}

	/*
	 * original    :列表项的预制体
	 * */
	public void Init(Transform parent, GameObject original, float height = 0, float width = 0, int line_num = 1, bool force_bounds = false)
	{
		m_parent = parent;
		// Raised to at least 1 so the row and column math in SetItemPos never divides by zero.
		m_line_num = Mathf.Max(1, line_num);
		m_height = height;
		m_width = width;
		m_item_type_list = null;
		m_item_list.Clear();
		m_sample = original;
		// Without a sample GetItem returns null, so Instantiate and AddItem produce nothing.
		if (m_sample == null)
		{
			Debuger.LogError("[ObjInstantian] Init Error! " + parent.name + " has no item.");
			return;
		}
		// Example: a sample named [3][1001]reward_item gives reward_item, the name every item is
		// given.
		m_sample_name = GetBaseName(m_sample.name);
		// A prefab from outside the parent adds no offset.
		m_sample_pos = m_sample.transform.parent == parent ? m_sample.transform.localPosition : Vector3.zero;
		// Only a spacing of zero or less is replaced by the measured size of the sample, inactive
		// widgets included.
		if (!force_bounds)
		{
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(m_sample.transform, true);
			if (m_height <= 0)
			{
				m_height = bounds.size.y;
			}
			if (m_width <= 0)
			{
				m_width = bounds.size.x;
			}
		}
	}

	/*
	 * 多种样本的列表，样本为父节点下的同名子节点
	 * */
	public void Init(Transform parent, List<Item> item_list)
	{
		m_parent = parent;
		m_sample = null;
		m_item_type_list = item_list;
		m_type_sample_list.Clear();
		m_item_list.Clear();
		for (int i = 0; i < item_list.Count; i++)
		{
			// Searches direct children by name; a missing sample leaves null, and that type yields
			// no items.
			Transform sample = parent.Find(item_list[i].m_name);
			m_type_sample_list.Add(sample == null ? null : sample.gameObject);
		}
		m_sample_pos = Vector3.zero;
	}

	/*
	 * 显示need_num个列表项，其余隐藏
	 * re_position :重新排列位置
	 * */
	public void Instantiate(int need_num, ref List<Transform> need_list, bool re_position = true)
	{
		if (need_list == null)
		{
			need_list = new List<Transform>();
		}
		need_list.Clear();
		// All earlier items are hidden first and then reused in child order, so copies are made
		// only when the existing items run out.
		ReturnAllItem();
		for (int i = 0; i < need_num; i++)
		{
			Transform item = GetItem(m_sample, m_sample_name);
			if (item == null)
			{
				// Stops when there is no sample, so need_list can hold fewer than need_num.
				break;
			}
			m_item_list.Add(item);
			need_list.Add(item);
			if (re_position)
			{
				SetItemPos(item, i);
			}
		}
	}

	public List<Transform> Instantiate(int need_num)
	{
		List<Transform> need_list = new List<Transform>();
		Instantiate(need_num, ref need_list, true);
		return need_list;
	}

	/*
	 * 多种样本的列表：从头排need_num个obj_index类的项
	 * */
	public void GopInstantiate(int need_num, ref List<Transform> need_list, int obj_index, bool re_position = true)
	{
		if (need_list == null)
		{
			need_list = new List<Transform>();
		}
		if (m_item_type_list == null || obj_index < 0 || obj_index >= m_item_type_list.Count)
		{
			return;
		}
		ReturnAllItem();
		Item type = m_item_type_list[obj_index];
		int line_num = Mathf.Max(1, type.m_line_num);
		GameObject sample = m_type_sample_list[obj_index];
		float width = 0;
		// Column width is measured only when a row holds more than one item; with one per row x
		// stays 0.
		if (sample != null && line_num > 1)
		{
			width = NGUIMath.CalculateRelativeWidgetBounds(sample.transform, true).size.x;
		}
		for (int i = 0; i < need_num; i++)
		{
			Transform item = GetItem(sample, type.m_name);
			if (item == null)
			{
				break;
			}
			if (re_position)
			{
				int row = i / line_num;
				int col = i % line_num;
				// Example: m_height 80, line_num 3, i = 4 gives row 1, col 1, position (width,
				// -80, 0); no sample offset is added here.
				item.localPosition = new Vector3(col * width, -row * type.m_height, 0);
			}
			m_item_list.Add(item);
			need_list.Add(item);
		}
	}

	/*
	 * 在末尾加一项
	 * */
	public Transform AddItem()
	{
		Transform item = GetItem(m_sample, m_sample_name);
		if (item == null)
		{
			return null;
		}
		m_item_list.Add(item);
		// Placed at the next slot after every item this list already uses.
		SetItemPos(item, m_item_list.Count - 1);
		return item;
	}

	/*
	 * 回收一项
	 * re_position :其余项重新排列
	 * */
	public void ReturnItem(Transform item, bool re_position = true)
	{
		// Items this list is not using now are ignored.
		if (item == null || !m_item_list.Remove(item))
		{
			return;
		}
		item.gameObject.SetActive(false);
		if (re_position)
		{
			// The remaining items close the gap in their current order.
			for (int i = 0; i < m_item_list.Count; i++)
			{
				SetItemPos(m_item_list[i], i);
			}
		}
	}

	/*
	 * 隐藏所有列表项
	 * */
	public void ReturnAllItem()
	{
		// 用过的项(包括被移到别的父节点下的)收回到列表父节点下
		for (int i = 0; i < m_item_list.Count; i++)
		{
			if (m_item_list[i] != null)
			{
				m_item_list[i].gameObject.SetActive(false);
				// Items the caller moved under another parent come back here, so the child scan
				// below and later reuse see them.
				m_item_list[i].parent = m_parent;
			}
		}
		m_item_list.Clear();
		if (m_parent == null)
		{
			return;
		}
		// Also hides matching children not handed out this time, such as the sample and items left
		// from earlier Init calls.
		for (int i = 0; i < m_parent.childCount; i++)
		{
			Transform child = m_parent.GetChild(i);
			if (IsItem(child))
			{
				child.gameObject.SetActive(false);
			}
		}
	}

	/*
	 * 销毁复制出的列表项，样本保留
	 * */
	public void Clear()
	{
		m_item_list.Clear();
		if (m_parent == null)
		{
			return;
		}
		// The sample and type samples are kept but hidden; every other item child is destroyed,
		// and Destroy takes effect at the end of the frame.
		for (int i = m_parent.childCount - 1; i >= 0; i--)
		{
			Transform child = m_parent.GetChild(i);
			if (IsItem(child) && !IsSample(child))
			{
				Object.Destroy(child.gameObject);
			}
			else if (IsItem(child))
			{
				child.gameObject.SetActive(false);
			}
		}
	}

	bool IsSample(Transform trans)
	{
		if (m_sample != null && trans == m_sample.transform)
		{
			return true;
		}
		for (int i = 0; i < m_type_sample_list.Count; i++)
		{
			if (m_type_sample_list[i] != null && trans == m_type_sample_list[i].transform)
			{
				return true;
			}
		}
		return false;
	}

	bool IsItem(Transform trans)
	{
		// An item is a child named as the sample, with or without a ] prefix, or one this list
		// gave out under this parent, whatever it is called now.
		if (m_sample != null && (IsNameOf(trans, m_sample_name) || IsGivenItem(trans)))
		{
			return true;
		}
		for (int i = 0; i < m_type_sample_list.Count; i++)
		{
			if (m_type_sample_list[i] != null && IsNameOf(trans, m_item_type_list[i].m_name))
			{
				return true;
			}
		}
		return false;
	}

	// 名字为样本名，或带参数前缀的样本名 eg: [3][1001]reward_item
	static string GetBaseName(string name)
	{
		// Only the text after the last ] counts; a name without ] is returned whole.
		int index = name.LastIndexOf(']');
		return index < 0 ? name : name.Substring(index + 1);
	}

	static bool IsNameOf(Transform trans, string sample_name)
	{
		// Example: [3][1001]reward_item matches reward_item, but my_reward_item does not, since ]
		// must come right before the name.
		return trans.name == sample_name || trans.name.EndsWith("]" + sample_name);
	}

	// 父节点下未用的同类项，没有时复制样本
	Transform GetItem(GameObject sample, string sample_name)
	{
		if (sample == null || m_parent == null)
		{
			return null;
		}
		Transform item = null;
		for (int i = 0; i < m_parent.childCount; i++)
		{
			Transform child = m_parent.GetChild(i);
			// Takes the first unused matching child in sibling order; renamed given items count
			// only for the main sample, not for type samples.
			if ((IsNameOf(child, sample_name) || sample == m_sample && IsGivenItem(child)) && !m_item_list.Contains(child))
			{
				item = child;
				break;
			}
		}
		if (item == null)
		{
			// A copy takes the sample's scale and rotation but not its position, which the
			// caller's positioning sets.
			GameObject obj = Object.Instantiate(sample) as GameObject;
			item = obj.transform;
			item.parent = m_parent;
			item.localScale = sample.transform.localScale;
			item.localRotation = sample.transform.localRotation;
		}
		// Clears any caller name or parameter prefix back to the base name.
		item.name = sample_name;
		item.gameObject.SetActive(true);
		// Records which list parent gave out the item, replacing any earlier entry.
		s_item_parent[item] = m_parent;
		return item;
	}

	// 给过这个列表的项，不管调用者后来怎么改名
	bool IsGivenItem(Transform trans)
	{
		Transform parent;
		// True only for items given out under the current parent.
		return s_item_parent.TryGetValue(trans, out parent) && parent == m_parent;
	}

	void SetItemPos(Transform item, int index)
	{
		int row = index / m_line_num;
		int col = index % m_line_num;
		// Example: line_num 2, m_width 100, m_height 50, index 3 gives row 1, col 1, so the
		// position is m_sample_pos + (100, -50, 0).
		item.localPosition = m_sample_pos + new Vector3(col * m_width, -row * m_height, 0);
	}
}
