/*
 * Holds a list of Transforms filled through AddTab, DelTab and DelAll. SetTab activates the single
 * entry that matches a Transform reference or a name and deactivates the rest.
 */
using System.Collections.Generic;
using UnityEngine;

public class TabGroup
{
	public List<Transform> m_tab = new List<Transform>();

	public void AddTab(Transform obj)
	{
		m_tab.Add(obj);
	}

	public void DelTab(Transform obj)
	{
		m_tab.Remove(obj);
	}

	public void DelAll()
	{
		m_tab.Clear();
	}

	public void SetTab(Transform obj)
	{
		for (int i = 0; i < m_tab.Count; i++)
		{
			// Passing null deactivates every tab.
			if (obj != null && m_tab[i] == obj)
			{
				Util.SetActive(m_tab[i], true);
			}
			else
			{
				Util.SetActive(m_tab[i], false);
			}
		}
	}

	public void SetTab(string obj)
	{
		for (int i = 0; i < m_tab.Count; i++)
		{
			// Entries are compared by GameObject name, so a null or empty string deactivates all
			// tabs, and every entry with a matching name is activated.
			if (!string.IsNullOrEmpty(obj) && m_tab[i].name == obj)
			{
				Util.SetActive(m_tab[i], true);
			}
			else
			{
				Util.SetActive(m_tab[i], false);
			}
		}
	}
}
