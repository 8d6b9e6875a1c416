// Stand-in for uLua's LuaScriptMgr: the game's Lua machine (over the KeraLua package) and the static helpers
// that the generated wraps (XxxWrap.Register) call to register classes and move values between C# and Lua.
// As uLua's LuaBinder does, a global that Lua reads and that is not set yet is looked up as a class
// "<name>Wrap" with a static Register(IntPtr), which is then run once.
using System;
using System.Collections.Generic;
using System.Reflection;
using KeraLua;
using LuaFunction = LuaInterface.LuaFunction;
using LuaInterface;
using CSFunction = KeraLua.LuaFunction;

public struct LuaMethod
{
	public string name;
	public CSFunction func;

	public LuaMethod(string str, CSFunction f)
	{
		name = str;
		func = f;
	}
}

public struct LuaField
{
	public string name;
	public CSFunction getter;
	public CSFunction setter;

	public LuaField(string str, CSFunction g, CSFunction s)
	{
		name = str;
		getter = g;
		setter = s;
	}
}

// Members that the wrap generator leaves out.
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class)]
public sealed class NoToLuaAttribute : Attribute
{
}

public class LuaScriptMgr : IDisposable
{
	public LuaState lua;
	readonly HashSet<string> m_not_wrapped = new HashSet<string>();
	readonly CSFunction m_bind;

	public LuaScriptMgr()
	{
		lua = new LuaState();
		Lua l = lua.m_lua;
		// The standard libraries are opened here because this stub's LuaState constructor opens
		// none, unlike LuaInterface's LuaState, which opens them itself when it creates the state.
		l.OpenLibs();
		m_bind = Bind;
		l.PushGlobalTable();
		l.NewTable();
		lua.PushCSFunction(l, m_bind);
		l.SetField(-2, "__index");
		l.SetMetaTable(-2);
		l.Pop(1);
	}

	// _G.__index: registers the wrap of a class the first time Lua names it
	int Bind(IntPtr ptr)
	{
		Lua l = Lua.FromIntPtr(ptr);
		if (l.Type(2) != LuaType.String)
			return 0;
		string name = l.ToString(2, false);
		if (m_not_wrapped.Contains(name))
			return 0;
		m_not_wrapped.Add(name);
		MethodInfo register = null;
		foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
		{
			Type t = asm.GetType(name + "Wrap", false);
			if (t != null)
			{
				register = t.GetMethod("Register", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(IntPtr) }, null);
				if (register != null)
					break;
			}
		}
		if (register == null)
			return 0;
		register.Invoke(null, new object[] { ptr });
		l.PushString(name);
		l.RawGet(1);
		return 1;
	}

	public object[] DoString(string str, string chunkName = "chunk")
	{
		return lua.DoString(str, chunkName);
	}

	public LuaTable GetLuaTable(string tableName)
	{
		return lua.GetTable(tableName);
	}

	public void Destroy()
	{
		Dispose();
	}

	public void Dispose()
	{
		lua.Dispose();
	}

	public static void RegisterLib(IntPtr L, string libName, Type t, LuaMethod[] regs, LuaField[] fields, Type baseType)
	{
		LuaState.FromPtr(L).RegisterLib(Lua.FromIntPtr(L), libName, t, regs, fields, baseType);
	}

	public static void PushObject(IntPtr L, object o)
	{
		LuaState.FromPtr(L).PushObject(Lua.FromIntPtr(L), o);
	}

	public static void Push(IntPtr L, object o)
	{
		LuaState.FromPtr(L).Push(Lua.FromIntPtr(L), o);
	}

	public static object GetLuaObject(IntPtr L, int stackPos)
	{
		return LuaState.FromPtr(L).GetObject(Lua.FromIntPtr(L), stackPos);
	}

	public static object GetNetObjectSelf(IntPtr L, int stackPos, string type)
	{
		object o = GetLuaObject(L, stackPos);
		if (o == null)
			throw new LuaScriptException(string.Format("{0} expected, got nil (call with ':' not '.'?)", type));
		return o;
	}

	public static object GetUnityObject(IntPtr L, int stackPos, Type type)
	{
		return GetNetObject(L, stackPos, type);
	}

	public static object GetNetObject(IntPtr L, int stackPos, Type type)
	{
		LuaState state = LuaState.FromPtr(L);
		Lua l = Lua.FromIntPtr(L);
		switch (l.Type(stackPos))
		{
			case LuaType.None:
			case LuaType.Nil:
				return null;
			case LuaType.Number:
				double d = l.ToNumber(stackPos);
				if (type.IsEnum)
					return Enum.ToObject(type, (long)d);
				if (type.IsPrimitive)
					return Convert.ChangeType(d, type);
				if (type == typeof(object))
					return d;
				break;
			case LuaType.UserData:
				object o = state.GetObject(l, stackPos);
				if (o != null && type.IsInstanceOfType(o))
					return o;
				break;
			default:
				object v = state.ToObject(l, stackPos);
				if (v != null && type.IsInstanceOfType(v))
					return v;
				break;
		}
		throw new LuaScriptException(string.Format("bad argument #{0} ({1} expected, got {2})", stackPos, type.Name, l.TypeName(l.Type(stackPos))));
	}

	public static double GetNumber(IntPtr L, int stackPos)
	{
		Lua l = Lua.FromIntPtr(L);
		if (!l.IsNumber(stackPos))
			throw new LuaScriptException(string.Format("bad argument #{0} (number expected, got {1})", stackPos, l.TypeName(l.Type(stackPos))));
		return l.ToNumber(stackPos);
	}

	public static bool GetBoolean(IntPtr L, int stackPos)
	{
		Lua l = Lua.FromIntPtr(L);
		if (l.Type(stackPos) != LuaType.Boolean)
			throw new LuaScriptException(string.Format("bad argument #{0} (boolean expected, got {1})", stackPos, l.TypeName(l.Type(stackPos))));
		return l.ToBoolean(stackPos);
	}

	public static void CheckArgsCount(IntPtr L, int count)
	{
		int n = Lua.FromIntPtr(L).GetTop();
		if (n != count)
			throw new LuaScriptException(string.Format("no overload for method takes '{0}' arguments", n));
	}

	public static LuaFunction GetLuaFunction(IntPtr L, int stackPos)
	{
		Lua l = Lua.FromIntPtr(L);
		if (l.Type(stackPos) == LuaType.Nil)
			return null;
		if (l.Type(stackPos) != LuaType.Function)
			throw new LuaScriptException(string.Format("bad argument #{0} (function expected, got {1})", stackPos, l.TypeName(l.Type(stackPos))));
		return (LuaFunction)LuaState.FromPtr(L).ToObject(l, stackPos);
	}

	public static LuaFunction ToLuaFunction(IntPtr L, int stackPos)
	{
		return GetLuaFunction(L, stackPos);
	}
}
