/*
 * A sample enum with values 1 to 4, so zero names no member.
 */
using LuaInterface;
using UnityEngine;

public enum LuaEnumType{
	AAA = 1,
	BBB = 2,
	CCC = 3,
	DDD = 4,
}
