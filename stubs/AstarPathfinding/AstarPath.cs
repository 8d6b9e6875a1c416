// Stand-in for the A* Pathfinding Project (AstarPath, Seeker, Pathfinding.Path, GridGraph, GridNode, ...).
// The scene's AstarPath object is not shipped: AstarPath.active makes one when none is there. Its one grid
// graph (the package's default size: 10 x 10 nodes of 1 unit, centred on the origin) lies in the XY plane,
// as the game's 2D map does. There are no colliders to scan, so every node is walkable and a path from A to B
// is the straight line; the Seeker hands it to its callback on its next Update, as the package does a frame
// or more later.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public struct Progress
	{
		public float progress;
		public string description;

		public Progress(float p, string d)
		{
			progress = p;
			description = d;
		}
	}

	public class Path
	{
		public List<Vector3> vectorPath = new List<Vector3>();
	}

	public abstract class GraphNode
	{
		public bool Walkable { get; set; }
		/// <summary>
		/// A Vector3 here; in the A* Pathfinding Project a node's position is an Int3 in
		/// thousandths of a unit.
		/// </summary>
		public Vector3 position;
	}

	public class GridNode : GraphNode
	{
	}

	public abstract class NavGraph
	{
		public abstract void Scan();
	}

	public class GridGraph : NavGraph
	{
		public int width = 10;
		public int depth = 10;
		public float nodeSize = 1f;
		public Vector3 center = Vector3.zero;
		public GridNode[] nodes;

		public override void Scan()
		{
			nodes = new GridNode[width * depth];
			Vector3 origin = center - new Vector3(width * nodeSize * 0.5f, depth * nodeSize * 0.5f, 0f);
			for (int z = 0; z < depth; z++)
				for (int x = 0; x < width; x++)
				{
					GridNode node = new GridNode();
					node.Walkable = true;
					node.position = origin + new Vector3((x + 0.5f) * nodeSize, (z + 0.5f) * nodeSize, 0f);
					nodes[z * width + x] = node;
				}
		}
	}
}

public class AstarPath : MonoBehaviour
{
	static AstarPath s_active;

	public Pathfinding.NavGraph[] graphs = new Pathfinding.NavGraph[] { new Pathfinding.GridGraph() };

	public static AstarPath active
	{
		get
		{
			if (s_active == null)
				s_active = new GameObject("AstarPath").AddComponent<AstarPath>();
			return s_active;
		}
	}

	void Awake()
	{
		if (s_active == null)
			s_active = this;
		Scan();
	}

	void OnDestroy()
	{
		if (s_active == this)
			s_active = null;
	}

	public void Scan()
	{
		foreach (Pathfinding.NavGraph graph in graphs)
			graph.Scan();
	}

	// Re-checks the nodes inside the bounds for obstacles; with no colliders to test, they stay as they are.
	public void UpdateGraphs(Bounds bounds, float delay)
	{
	}
}

public class Seeker : MonoBehaviour
{
	public Action<Pathfinding.Path> pathCallback;

	// the path asked for last; a new request replaces one not handed over yet
	Pathfinding.Path m_pending;
	Action<Pathfinding.Path> m_pending_callback;

	public Pathfinding.Path StartPath(Vector3 start, Vector3 end, Action<Pathfinding.Path> callback = null)
	{
		Pathfinding.Path p = new Pathfinding.Path();
		// vectorPath is filled before StartPath returns, while the package fills it only once the
		// path has been calculated.
		p.vectorPath.Add(start);
		p.vectorPath.Add(end);
		m_pending = p;
		m_pending_callback = callback;
		return p;
	}

	void Update()
	{
		if (m_pending == null)
			return;
		Pathfinding.Path p = m_pending;
		Action<Pathfinding.Path> callback = m_pending_callback;
		m_pending = null;
		m_pending_callback = null;
		if (callback != null)
			callback(p);
		if (pathCallback != null)
			pathCallback(p);
	}
}
