/*
 * Debug overlay drawn each frame: the operate id near the top right, and down the left the names
 * of inactive UIDrawCall objects that no active draw call shares.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DebugInfo : MonoBehaviour
{
	private Dictionary<string, bool> active_hash = new Dictionary<string, bool>();

	private Dictionary<string, bool> inactive_hash = new Dictionary<string, bool>();

	private void Awake()
	{
		// Removes itself in release builds, so IS_RELEASE must be set before this Awake runs.
		if (Const.IS_RELEASE)
		{
			UnityEngine.Object.DestroyImmediate(this);
		}
	}

	private void OnGUI()
	{
		int num = Screen.width - 105;
		int num2 = Screen.height * 3 / 20;
		GUI.color = Color.red;
		GUI.Label(new Rect((float)num, (float)num2, 100f, 40f), "opid:" + UserData.GetOperateId());
		BetterList<UIDrawCall> activeList = UIDrawCall.activeList;
		this.active_hash.Clear();
		// Active names are collected first so the second loop can skip names that also have an
		// active draw call; duplicates show once.
		for (int i = 0; i < activeList.size; i++)
		{
			if (!this.active_hash.ContainsKey(activeList[i].cachedTransform.name))
			{
				this.active_hash.Add(activeList[i].cachedTransform.name, true);
			}
		}
		activeList = UIDrawCall.inactiveList;
		this.inactive_hash.Clear();
		for (int j = 0; j < activeList.size; j++)
		{
			if (!this.active_hash.ContainsKey(activeList[j].cachedTransform.name) && !this.inactive_hash.ContainsKey(activeList[j].cachedTransform.name))
			{
				// Rows are placed by index j, so skipped entries leave gaps; at height 800, j=2
				// sits at 120 + 45 + 90 = 255.
				GUI.Label(new Rect(100f, (float)(num2 + 45 + j * 45), 100f, 40f), activeList[j].cachedTransform.name);
				this.inactive_hash.Add(activeList[j].cachedTransform.name, true);
			}
		}
	}
}
