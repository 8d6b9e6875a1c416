//-----------------------------------------
//            对象缓存池
// 按名字缓存对象，超过容量时删除最久未用且允许删除的对象
//-----------------------------------------

using System.Collections.Generic;

/// <summary>
/// A least-recently-used cache of values by key, with an optional veto on removal. m_object_hash
/// holds the values and m_use_list orders keys from oldest to newest use; GetObject and AddObject
/// move a key to the end. When the pool is full, AddObject walks from the oldest key and removes
/// those CanRemove allows, calling HandleRemove, until there is room. Keys that are refused are
/// skipped, so the pool can grow past m_max_num.
/// </summary>
public class ObjectPool<K, V>
{
	public delegate void HandleAddFunc();
	public delegate bool MatchFunc(K key, V obj);
	public delegate void HandleFunc(K key, V obj);

	public HandleAddFunc HandlePreAddCallback = null;  // 添加前的回调
	public MatchFunc CanRemove = null;                 // 是否允许删除
	public HandleFunc HandleRemove = null;             // 删除时的回调

	int m_max_num;
	Dictionary<K, V> m_object_hash = new Dictionary<K, V>();
	LinkedList<K> m_use_list = new LinkedList<K>();     // 最近使用的在最后

	public ObjectPool(int max_num)
	{
		m_max_num = max_num;
	}

	public V this[K key]
	{
		get
		{
			return m_object_hash[key];
		}
	}

	public bool ContainsKey(K key)
	{
		return m_object_hash.ContainsKey(key);
	}

	public int GetObjectSize()
	{
		return m_object_hash.Count;
	}

	public Dictionary<K, V> GetObjectHash()
	{
		return m_object_hash;
	}

	/*
	 * 获取对象，不存在时obj保持原值
	 * */
	public bool GetObject(K key, ref V obj)
	{
		V value;
		if (!m_object_hash.TryGetValue(key, out value))
		{
			return false;
		}
		// LinkedList.Remove(key) searches linearly, so every hit costs time in proportion to the
		// pool size.
		m_use_list.Remove(key);
		m_use_list.AddLast(key);
		obj = value;
		return true;
	}

	public void AddObject(K key, V obj)
	{
		// Runs on every add, including when an existing key's value is only replaced.
		if (HandlePreAddCallback != null)
		{
			HandlePreAddCallback();
		}

		// Replacing an existing key's value never evicts anything and does not call HandleRemove
		// for the old value.
		if (m_object_hash.ContainsKey(key))
		{
			m_object_hash[key] = obj;
			m_use_list.Remove(key);
			m_use_list.AddLast(key);
			return;
		}

		// 超出容量时删除最久未用的对象
		if (m_object_hash.Count >= m_max_num)
		{
			LinkedListNode<K> node = m_use_list.First;
			// With max 3 and keys A, B, C where CanRemove refuses A, adding D removes B and stops.
			// If every key is refused, the walk ends at null and D is added anyway, giving 4
			// entries.
			while (node != null && m_object_hash.Count >= m_max_num)
			{
				// Saved before DeleteObject unlinks the current node, so the walk can continue.
				LinkedListNode<K> next = node.Next;
				V old = m_object_hash[node.Value];
				if (CanRemove == null || CanRemove(node.Value, old))
				{
					DeleteObject(node.Value);
				}
				node = next;
			}
		}

		m_object_hash.Add(key, obj);
		m_use_list.AddLast(key);
	}

	/*
	 * 删除对象，并回调HandleRemove
	 * */
	public void DeleteObject(K key)
	{
		V obj;
		if (!m_object_hash.TryGetValue(key, out obj))
		{
			return;
		}
		m_object_hash.Remove(key);
		m_use_list.Remove(key);
		if (HandleRemove != null)
		{
			HandleRemove(key, obj);
		}
	}

	public void Clear()
	{
		// Drops everything without calling HandleRemove.
		m_object_hash.Clear();
		m_use_list.Clear();
	}
}
