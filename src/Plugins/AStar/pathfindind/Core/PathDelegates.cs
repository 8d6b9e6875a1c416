/*
 * Callback types for the pathfinding library: per node, when a path is done, when the AstarPath
 * component scans, when a graph updates, and for scan progress.
 */
using UnityEngine;

public delegate void NodeDelegate (Pathfinding.GraphNode node);
public delegate void OnPathDelegate (Pathfinding.Path p);

public delegate void OnScanDelegate (AstarPath script);

/** Delegate for graph updates.
 *
 * The graph is locked when this delegate is called.
 * Not used at the moment except for custom graphs, this may change in the future.
 */
public delegate void OnGraphDelegate (Pathfinding.NavGraph graph);

public delegate void OnScanStatus (Pathfinding.Progress progress);
