/*
 * Pathfinding enums: a flag set of arithmetic operations and a flag set of object kinds, then a
 * path's processing stage, its result quality and its logging level.
 */
using System;
using UnityEngine;
using Pathfinding;

#region temp add
[Flags]
public enum MetaOp
{
		None	= 0,
		Add		= 1,
		Sub		= 2,
		Mul		= 4,
		Div		= 8,
		Eq		= 16,
		Neg		= 32,
		/// <summary>
		/// ALL ORs the six single bits, so it is 63.
		/// </summary>
		ALL         = Add | Sub | Mul | Div | Eq | Neg,
}
public enum ObjAmbig
{
		None   = 0x0,
		U3dObj = 0x1, 
		NetObj = 0x2, 
		/// <summary>
		/// All is U3dObj | NetObj, so its value is 3.
		/// </summary>
		All    = U3dObj | NetObj
}
#endregion

/** Processing state for paths */
public enum PathState {
	/// <summary>
	/// The members take 0 to 4 in the order a path moves through the queues, so ordered comparisons
	/// follow that flow.
	/// </summary>
	Created,
	 /** Path queue contains this path but is not started yet */
	PathQueue,
	 /** Path is being processed */
	Processing,
	 /** Path queue contains this pathbut it have been processed */
	ReturnQueue,
	 /** Path has been returned and is no longer in any queue */
	Returned
}

/** Current state of a path */
public enum PathCompleteState {
	 /** Path has not yet been fully calculated */
	NotCalculated = 0,
	 /** There is no known path to the target */
	Error         = 1,
	 /** The pathfinder found a valid path all the way to the end */
	Complete      = 2,
	 /** A valid path was found but it does not end at the specified end node */
	Partial       = 3
}

/** How path results are logged */
public enum PathLog {
	/// <summary>
	/// None is 0, which is also the value of a field that was never set.
	/// </summary>
	None,
	Normal,
	Heavy,
	InGame,
	OnlyErrors
}
