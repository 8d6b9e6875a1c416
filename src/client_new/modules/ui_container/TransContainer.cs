//-----------------------------------------
//            界面节点容器
// 按名字查找并缓存界面根节点下的节点，eg: m_ui_container["page"]["ok_btn"].text
//-----------------------------------------

using UnityEngine;

public class TransContainer
{
	/// <summary>
	/// All lookups go through this one wrapper, so names found once stay in its name cache.
	/// </summary>
	UITransform m_root;

	public TransContainer(Transform root)
	{
		m_root = new UITransform(root);
	}

	/*
	 * 根节点
	 * */
	public UITransform root
	{
		get
		{
			return m_root;
		}
	}

	/*
	 * 预先查找并缓存节点
	 * */
	public void Prepare(params string[] names)
	{
		for (int i = 0; i < names.Length; i++)
		{
			// The result is thrown away; the lookup only fills the root's name cache for later.
			UITransform temp = m_root[names[i]];
		}
	}

	/*
	 * 根节点下名为name的节点(任意层级)
	 * */
	public UITransform this[string name]
	{
		get
		{
			return m_root[name];
		}
	}

	public UITransform this[Transform trans]
	{
		get
		{
			// The Transform is not checked to lie under the root, and the wrapper is built anew on
			// each call.
			return m_root[trans];
		}
	}

	public UITransform this[GameObject obj]
	{
		get
		{
			return obj == null ? null : m_root[obj.transform];
		}
	}
}
