//-----------------------------------------
//            场景对象池
// 按名字缓存用过的对象(放在池根节点下隐藏)，取用时复用
//-----------------------------------------

using System.Collections.Generic;
using UnityEngine;

public class GameObjectPool
{
	Transform m_root;
	/// <summary>
	/// Lists are keyed by the object's name when it is returned, so renaming an object before
	/// Return files it under the new name.
	/// </summary>
	Dictionary<string, List<Transform>> m_pool_hash = new Dictionary<string, List<Transform>>();

	public void Init(Transform root)
	{
		m_root = root;
		m_pool_hash.Clear();
	}

	/*
	 * 放入一个新对象
	 * */
	public void Add(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}
		// Goes through Return, so a new object is hidden and moved under the pool root right away.
		Return(obj.transform);
	}

	/*
	 * 是否有名为name的对象可复用
	 * */
	public bool Check(string name)
	{
		List<Transform> list = null;
		if (!m_pool_hash.TryGetValue(name, out list))
		{
			return false;
		}
		// Destroyed entries are dropped here, so the count covers usable objects only.
		list.RemoveAll(item => item == null);
		return list.Count > 0;
	}

	/*
	 * 取出名为name的对象(已激活)，没有时为null
	 * */
	public Transform Get(string name)
	{
		if (!Check(name))
		{
			return null;
		}
		List<Transform> list = m_pool_hash[name];
		// Takes the most recently returned object; it stays under the pool root until the caller
		// moves it.
		Transform trans = list[list.Count - 1];
		list.RemoveAt(list.Count - 1);
		trans.gameObject.SetActive(true);
		return trans;
	}

	/*
	 * 用完放回
	 * */
	public void Return(Transform trans)
	{
		if (trans == null)
		{
			return;
		}
		string name = trans.name;
		List<Transform> list = null;
		if (!m_pool_hash.TryGetValue(name, out list))
		{
			list = new List<Transform>();
			m_pool_hash.Add(name, list);
		}
		// A second Return of the same object is ignored, so it cannot be handed out twice.
		if (list.Contains(trans))
		{
			return;
		}
		trans.gameObject.SetActive(false);
		// With no root the object keeps its parent but is still hidden.
		if (m_root != null)
		{
			trans.parent = m_root;
		}
		list.Add(trans);
	}

	/*
	 * 销毁池里名为name的对象
	 * */
	public void Destory(string name)
	{
		List<Transform> list = null;
		if (!m_pool_hash.TryGetValue(name, out list))
		{
			return;
		}
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null)
			{
				Object.Destroy(list[i].gameObject);
			}
		}
		// The whole entry is removed, so Check returns false until an object with that name is
		// returned.
		m_pool_hash.Remove(name);
	}
}
