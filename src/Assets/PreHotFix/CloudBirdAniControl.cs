/*
 * Spawns and recycles birds (type 0, BirdRoot prefab) or clouds (type 1, CloudRoot) from one
 * ObjInstantian pool under a parent. GenerateItem adds up to two sprites round a centre, limited
 * by m_max_count in all and by m_area_max_count inside the padded area. Each sprite calls
 * DestoryItem when its flight ends, which sends it on while it is still in the area and returns it
 * to the pool once it has left. Close returns every item to the pool and Clear goes through
 * ObjInstantian.Clear; both forget the tracked list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CloudBirdAniControl
{
	private ObjInstantian m_instant = new ObjInstantian();

	private int m_max_count;

	private int m_area_max_count;

	private int m_type;

	private float m_size;

	private Vector2 m_area;

	private Vector3 m_center_pos;

	private List<Transform> m_trans_list = new List<Transform>();

	private string m_plugin_path = "animation/effect/scene_effect/";

	/// <summary>
	/// Padding that CheckInArea adds on every side of the area.
	/// </summary>
	private int m_extra_area = 10;

	public void Init(Transform parent, Vector2 area, int type, int max_count = 10, int area_max_count = 3, float size = 1f)
	{
		this.m_max_count = max_count;
		this.m_area_max_count = area_max_count;
		this.m_area = area;
		this.m_type = type;
		this.m_size = size;
		string text = string.Empty;
		int num = type;
		if (num != 0)
		{
			if (num == 1)
			{
				text = "CloudRoot";
			}
		}
		else
		{
			text = "BirdRoot";
		}
		GameObject prefab = (GameObject)ResourceManager.Load(this.m_plugin_path + text, null);
		this.m_instant.Init(parent, prefab, 0f, 0f, 1);
	}

	public void Close()
	{
		this.m_instant.ReturnAllItem();
		this.m_trans_list.Clear();
	}

	public void Clear()
	{
		this.m_instant.Clear();
		this.m_trans_list.Clear();
	}

	public void GenerateItem(Vector3 center_pos)
	{
		// Also moves the area that CheckInArea and DestoryItem test against, for every tracked
		// sprite.
		this.m_center_pos = center_pos;
		// 0, 1 or 2 attempts. E.g. with 2 sprites already in the area and a limit of 3, the first
		// new sprite starts inside the area, so the second attempt stops.
		int num = UnityEngine.Random.Range(0, 3);
		for (int i = 0; i < num; i++)
		{
			if (this.m_trans_list.Count >= this.m_max_count || this.CaculateBirdNumInArea() >= this.m_area_max_count)
			{
				break;
			}
			Transform transform = this.m_instant.AddItem();
			this.m_trans_list.Add(transform);
			if (this.m_type == 0)
			{
				BirdAnim component = transform.GetComponent<BirdAnim>();
				component.Init(this, this.m_area, this.m_size);
				component.BirdRandomMove(this.m_center_pos);
			}
			else if (this.m_type == 1)
			{
				CloudAni component2 = transform.GetComponent<CloudAni>();
				component2.Init(this, this.m_area, this.m_size);
				component2.CloudRandomMove(this.m_center_pos);
			}
		}
	}

	private int CaculateBirdNumInArea()
	{
		int num = 0;
		foreach (Transform current in this.m_trans_list)
		{
			if (this.CheckInArea(current.localPosition))
			{
				num++;
			}
		}
		return num;
	}

	private bool CheckInArea(Vector3 cur_pos)
	{
		bool result = false;
		// Strict bounds; e.g. area (200, 100) round (0, 0) keeps x between -110 and 110 and y
		// between -60 and 60, both exclusive.
		if (cur_pos.x > this.m_center_pos.x - this.m_area.x / 2f - (float)this.m_extra_area && cur_pos.x < this.m_center_pos.x + this.m_area.x / 2f + (float)this.m_extra_area && cur_pos.y > this.m_center_pos.y - this.m_area.y / 2f - (float)this.m_extra_area && cur_pos.y < this.m_center_pos.y + this.m_area.y / 2f + (float)this.m_extra_area)
		{
			result = true;
		}
		return result;
	}

	public void DestoryItem(Transform trans)
	{
		// A sprite ends its first flight at the area's edge, inside the padding, so it is always
		// extended once if the centre has not moved. E.g. it flies from -100 to 100, then on to
		// 300, where it is returned.
		if (this.CheckInArea(trans.localPosition))
		{
			if (this.m_type == 0)
			{
				BirdAnim component = trans.GetComponent<BirdAnim>();
				component.ExtendMoveTime();
			}
			else if (this.m_type == 1)
			{
				CloudAni component2 = trans.GetComponent<CloudAni>();
				component2.ExtendMoveTime();
			}
		}
		else
		{
			this.m_instant.ReturnItem(trans, false);
			this.m_trans_list.Remove(trans);
		}
	}
}
