/*
 * Lists the log categories.
 */
using UnityEngine;

public enum LOG_TYPE
{
	DEBUG = 0,
	CB,
	/// <summary>
	/// TYPE_COUNT is 2, the number of members declared above it.
	/// </summary>
	TYPE_COUNT,
}
