// Stand-in for uLua (LuaInterface): the raw Lua calls that the generated wraps make, handed on to the
// KeraLua package (native Lua 5.4). luaL_error does not long-jump through managed frames here: it throws
// LuaScriptException, which the trampoline around every registered C# function turns into a Lua error.
using System;
using KeraLua;

namespace LuaInterface
{
	public enum LuaTypes
	{
		LUA_TNONE = -1,
		LUA_TNIL = 0,
		LUA_TBOOLEAN = 1,
		LUA_TLIGHTUSERDATA = 2,
		LUA_TNUMBER = 3,
		LUA_TSTRING = 4,
		LUA_TTABLE = 5,
		LUA_TFUNCTION = 6,
		LUA_TUSERDATA = 7,
		LUA_TTHREAD = 8,
	}

	// Marks a static method that native code calls back (kept for the wraps; nothing to do on .NET).
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type t) { }
	}

	public class LuaScriptException : Exception
	{
		public LuaScriptException(string message) : base(message) { }
	}

	public static class LuaDLL
	{
		public static int lua_gettop(IntPtr L)
		{
			return Lua.FromIntPtr(L).GetTop();
		}

		public static LuaTypes lua_type(IntPtr L, int index)
		{
			return (LuaTypes)(int)Lua.FromIntPtr(L).Type(index);
		}

		public static int luaL_error(IntPtr L, string message)
		{
			throw new LuaScriptException(message);
		}
	}
}
