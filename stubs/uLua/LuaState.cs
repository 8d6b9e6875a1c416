// Stand-in for uLua (LuaInterface): one Lua virtual machine over the KeraLua package (native Lua 5.4),
// with its tables and functions seen from C#. C# objects pushed to Lua are userdata holding an id into
// the state's handle table; the userdata's __gc frees the id.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;
using CSFunction = KeraLua.LuaFunction;

namespace LuaInterface
{
	public class LuaState : IDisposable
	{
		static readonly Dictionary<IntPtr, LuaState> s_states = new Dictionary<IntPtr, LuaState>();
		static readonly IntPtr ERR_MARK = 0x4c55;

		const string HELPER = @"
local ERR = ...
local select, error, rawget, tostring = select, error, rawget, tostring
local function chk(...)
	if ... == ERR then error((select(2, ...)), 2) end
	return ...
end
local function wrapcf(f) return function(...) return chk(f(...)) end end
local function makeclass(lib, getters, setters, base_index)
	local mt = {}
	mt.__index = function(o, k)
		local v = rawget(lib, k)
		if v ~= nil then return v end
		local g = getters[k]
		if g ~= nil then return g(o, k) end
		if base_index ~= nil then return base_index(o, k) end
		return nil
	end
	mt.__newindex = function(o, k, v)
		local s = setters[k]
		if s ~= nil then return s(o, k, v) end
		error('field or property ' .. tostring(k) .. ' does not exist', 2)
	end
	return mt
end
local function index(t, k) return t[k] end
local function traceback(msg) return debug.traceback(tostring(msg), 2) end
return wrapcf, makeclass, index, traceback
";

		internal readonly Lua m_lua;
		readonly Dictionary<int, object> m_objects = new Dictionary<int, object>();
		readonly Dictionary<object, int> m_object_ids = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
		readonly Dictionary<Type, int> m_class_mt = new Dictionary<Type, int>();
		readonly Dictionary<Type, int> m_mt_for_type = new Dictionary<Type, int>();
		// registered C# functions stay alive as long as the state
		readonly List<CSFunction> m_keep = new List<CSFunction>();
		int m_next_id;
		readonly int m_cache_ref, m_default_mt_ref, m_wrapcf_ref, m_makeclass_ref, m_index_ref, m_traceback_ref;
		readonly CSFunction m_gc, m_tostring;

		/// <summary>
		/// This stub's constructor opens none of Lua's standard libraries (LuaScriptMgr opens them
		/// afterwards), whereas LuaInterface's LuaState opens them itself, so a LuaState made
		/// directly here has no string, table, math or debug libraries.
		/// </summary>
		public LuaState()
		{
			m_lua = new Lua();
			m_lua.Encoding = Encoding.UTF8;
			s_states[m_lua.Handle] = this;

			if (m_lua.LoadString(HELPER, "=luahelper") != LuaStatus.OK)
				throw new LuaScriptException(m_lua.ToString(-1));
			m_lua.PushLightUserData(ERR_MARK);
			if (m_lua.PCall(1, 4, 0) != LuaStatus.OK)
				throw new LuaScriptException(m_lua.ToString(-1));
			m_traceback_ref = m_lua.Ref(LuaRegistry.Index);
			m_index_ref = m_lua.Ref(LuaRegistry.Index);
			m_makeclass_ref = m_lua.Ref(LuaRegistry.Index);
			m_wrapcf_ref = m_lua.Ref(LuaRegistry.Index);

			// id -> userdata, weak values, so one object is one userdata while Lua holds it
			m_lua.NewTable();
			m_lua.NewTable();
			m_lua.PushString("v");
			m_lua.SetField(-2, "__mode");
			m_lua.SetMetaTable(-2);
			m_cache_ref = m_lua.Ref(LuaRegistry.Index);

			m_gc = OnGc;
			m_tostring = OnToString;
			m_lua.NewTable();
			SetObjectMetaFields(m_lua);
			m_default_mt_ref = m_lua.Ref(LuaRegistry.Index);
		}

		internal static LuaState FromPtr(IntPtr L)
		{
			LuaState state;
			if (s_states.TryGetValue(Lua.FromIntPtr(L).MainThread.Handle, out state))
				return state;
			throw new LuaScriptException("no LuaState for this lua_State");
		}

		public object[] DoString(string chunk, string chunkName = "chunk")
		{
			int top = m_lua.GetTop();
			PushRef(m_lua, m_traceback_ref);
			if (m_lua.LoadString(chunk, chunkName) != LuaStatus.OK)
			{
				string err = m_lua.ToString(-1);
				m_lua.SetTop(top);
				throw new LuaScriptException(err);
			}
			return PCallAndCollect(top, 0);
		}

		// Runs the function lying above the traceback handler at top + 1 with nargs arguments above it.
		internal object[] PCallAndCollect(int top, int nargs)
		{
			if (m_lua.PCall(nargs, -1, top + 1) != LuaStatus.OK)
			{
				string err = m_lua.ToString(-1);
				m_lua.SetTop(top);
				throw new LuaScriptException(err);
			}
			int n = m_lua.GetTop() - top - 1;
			object[] results = new object[n];
			for (int i = 0; i < n; i++)
				results[i] = ToObject(m_lua, top + 2 + i);
			return results;
		}

		public LuaTable GetTable(string fullPath)
		{
			return GetPath(fullPath) as LuaTable;
		}

		object GetPath(string fullPath)
		{
			string[] names = fullPath.Split('.');
			int top = m_lua.GetTop();
			m_lua.PushGlobalTable();
			for (int i = 0; i < names.Length; i++)
			{
				if (m_lua.Type(-1) != LuaType.Table && m_lua.Type(-1) != LuaType.UserData)
				{
					m_lua.SetTop(top);
					return null;
				}
				PushRef(m_lua, m_traceback_ref);
				PushRef(m_lua, m_index_ref);
				m_lua.PushCopy(-3);
				m_lua.PushString(names[i]);
				if (m_lua.PCall(2, 1, -4) != LuaStatus.OK)
				{
					string err = m_lua.ToString(-1);
					m_lua.SetTop(top);
					throw new LuaScriptException(err);
				}
				m_lua.Remove(-2);
				m_lua.Remove(-2);
			}
			object result = ToObject(m_lua, -1);
			m_lua.SetTop(top);
			return result;
		}

		internal object GetField(int table_ref, object key)
		{
			int top = m_lua.GetTop();
			PushRef(m_lua, m_traceback_ref);
			PushRef(m_lua, m_index_ref);
			PushRef(m_lua, table_ref);
			Push(m_lua, key);
			object[] r = PCallAndCollect(top, 2);
			m_lua.SetTop(top);
			return r.Length > 0 ? r[0] : null;
		}

		internal void PushTraceback(Lua l)
		{
			PushRef(l, m_traceback_ref);
		}

		internal static void PushRef(Lua l, int reference)
		{
			l.RawGetInteger(LuaRegistry.Index, reference);
		}

		internal int MakeRef(Lua l, int index)
		{
			l.PushCopy(index);
			return l.Ref(LuaRegistry.Index);
		}

		internal void Unref(int reference)
		{
			if (s_states.ContainsKey(m_lua.Handle))
				m_lua.Unref(LuaRegistry.Index, reference);
		}

		// Pushes a Lua function that calls the C# function; an exception in it (luaL_error among them)
		// becomes a Lua error at the caller.
		internal void PushCSFunction(Lua l, CSFunction func)
		{
			CSFunction tramp = (IntPtr ptr) =>
			{
				try
				{
					return func(ptr);
				}
				catch (Exception e)
				{
					Lua cur = Lua.FromIntPtr(ptr);
					cur.SetTop(0);
					cur.PushLightUserData(ERR_MARK);
					cur.PushString(e is LuaScriptException ? e.Message : e.GetType().Name + ": " + e.Message);
					return 2;
				}
			};
			m_keep.Add(tramp);
			PushRef(l, m_wrapcf_ref);
			l.PushCFunction(tramp);
			l.Call(1, 1);
		}

		// uLua's RegisterLib: a global table of methods, and the metatable that the objects of type t get.
		internal void RegisterLib(Lua l, string libName, Type t, LuaMethod[] regs, LuaField[] fields, Type baseType)
		{
			string[] names = libName.Split('.');
			l.PushGlobalTable();
			for (int i = 0; i < names.Length; i++)
			{
				l.PushString(names[i]);
				if (l.RawGet(-2) != LuaType.Table)
				{
					l.Pop(1);
					l.NewTable();
					l.PushCopy(-1);
					l.SetField(-3, names[i]);
				}
				l.Remove(-2);
			}
			int lib = l.GetTop();
			foreach (LuaMethod m in regs)
			{
				PushCSFunction(l, m.func);
				l.SetField(lib, m.name);
			}

			PushRef(l, m_makeclass_ref);
			l.PushCopy(lib);
			l.NewTable();
			l.NewTable();
			foreach (LuaField f in fields)
			{
				if (f.getter != null)
				{
					PushCSFunction(l, f.getter);
					l.SetField(-3, f.name);
				}
				if (f.setter != null)
				{
					PushCSFunction(l, f.setter);
					l.SetField(-2, f.name);
				}
			}
			int base_mt;
			if (baseType != null && m_class_mt.TryGetValue(baseType, out base_mt))
			{
				PushRef(l, base_mt);
				l.GetField(-1, "__index");
				l.Remove(-2);
			}
			else
			{
				l.PushNil();
			}
			l.Call(4, 1);
			SetObjectMetaFields(l);
			m_class_mt[t] = l.Ref(LuaRegistry.Index);
			m_mt_for_type.Clear();
			l.Pop(1);
		}

		void SetObjectMetaFields(Lua l)
		{
			l.PushBoolean(true);
			l.SetField(-2, "__cs");
			l.PushCFunction(m_gc);
			l.SetField(-2, "__gc");
			PushCSFunction(l, m_tostring);
			l.SetField(-2, "__tostring");
		}

		int MetatableFor(Type type)
		{
			int mt;
			if (m_mt_for_type.TryGetValue(type, out mt))
				return mt;
			mt = m_default_mt_ref;
			for (Type t = type; t != null; t = t.BaseType)
			{
				if (m_class_mt.TryGetValue(t, out mt))
					break;
				mt = m_default_mt_ref;
			}
			m_mt_for_type[type] = mt;
			return mt;
		}

		internal void PushObject(Lua l, object o)
		{
			if (o == null)
			{
				l.PushNil();
				return;
			}
			int id;
			if (m_object_ids.TryGetValue(o, out id))
			{
				PushRef(l, m_cache_ref);
				if (l.RawGetInteger(-1, id) == LuaType.UserData)
				{
					l.Remove(-2);
					return;
				}
				l.Pop(2);
			}
			id = ++m_next_id;
			m_objects[id] = o;
			m_object_ids[o] = id;
			IntPtr block = l.NewUserData(sizeof(int));
			Marshal.WriteInt32(block, id);
			PushRef(l, MetatableFor(o.GetType()));
			l.SetMetaTable(-2);
			PushRef(l, m_cache_ref);
			l.PushCopy(-2);
			l.RawSetInteger(-2, id);
			l.Pop(1);
		}

		// Numbers, strings, booleans, Lua tables and functions go as Lua values; anything else as an object.
		internal void Push(Lua l, object o)
		{
			if (o == null) { l.PushNil(); return; }
			switch (Type.GetTypeCode(o.GetType()))
			{
				case TypeCode.Boolean: l.PushBoolean((bool)o); return;
				case TypeCode.String: l.PushString((string)o); return;
				case TypeCode.Char: l.PushString(o.ToString()); return;
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
					// Whole-number types go as Lua 5.4 integers, so in Lua math.type reports them
					// as "integer"; uLua runs on Lua 5.1 or LuaJIT, where every number is a
					// double. UInt64 goes as a double below.
					l.PushInteger(Convert.ToInt64(o)); return;
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					l.PushNumber(Convert.ToDouble(o)); return;
			}
			LuaBase lb = o as LuaBase;
			if (lb != null)
			{
				PushRef(l, lb.m_ref);
				return;
			}
			PushObject(l, o);
		}

		internal object GetObject(Lua l, int index)
		{
			if (l.Type(index) != LuaType.UserData || l.GetMetaField(index, "__cs") == LuaType.Nil)
				return null;
			l.Pop(1);
			int id = Marshal.ReadInt32(l.ToUserData(index));
			object o;
			return m_objects.TryGetValue(id, out o) ? o : null;
		}

		internal object ToObject(Lua l, int index)
		{
			switch (l.Type(index))
			{
				case LuaType.Boolean: return l.ToBoolean(index);
				case LuaType.Number: return l.ToNumber(index);
				case LuaType.String: return l.ToString(index, false);
				case LuaType.Table: return new LuaTable(this, MakeRef(l, index));
				case LuaType.Function: return new LuaFunction(this, MakeRef(l, index));
				case LuaType.UserData: return GetObject(l, index);
				default: return null;
			}
		}

		int OnGc(IntPtr ptr)
		{
			IntPtr block = Lua.FromIntPtr(ptr).ToUserData(1);
			if (block == IntPtr.Zero)
				return 0;
			int id = Marshal.ReadInt32(block);
			object o;
			if (m_objects.TryGetValue(id, out o))
			{
				m_objects.Remove(id);
				int cur;
				if (m_object_ids.TryGetValue(o, out cur) && cur == id)
					m_object_ids.Remove(o);
			}
			return 0;
		}

		int OnToString(IntPtr ptr)
		{
			Lua l = Lua.FromIntPtr(ptr);
			object o = GetObject(l, 1);
			l.PushString(o == null ? "null" : o.ToString());
			return 1;
		}

		public void Dispose()
		{
			if (s_states.Remove(m_lua.Handle))
				m_lua.Close();
		}
	}

	// A value held in the Lua registry.
	public abstract class LuaBase : IDisposable
	{
		internal readonly LuaState m_state;
		internal int m_ref;

		internal LuaBase(LuaState state, int reference)
		{
			m_state = state;
			m_ref = reference;
		}

		public void Dispose()
		{
			if (m_ref != 0)
			{
				m_state.Unref(m_ref);
				m_ref = 0;
			}
		}
	}

	public class LuaTable : LuaBase
	{
		internal LuaTable(LuaState state, int reference) : base(state, reference) { }

		/// <summary>
		/// This stub's indexer only reads a field by string key; LuaInterface's LuaTable indexer
		/// can also set a field, and it takes numeric keys too.
		/// </summary>
		public object this[string field]
		{
			get { return m_state.GetField(m_ref, field); }
		}
	}

	public class LuaFunction : LuaBase
	{
		internal LuaFunction(LuaState state, int reference) : base(state, reference) { }

		public object[] Call(params object[] args)
		{
			int top = BeginPCall();
			Lua l = m_state.m_lua;
			if (args != null)
				foreach (object a in args)
					m_state.Push(l, a);
			object[] results = PCall(top, args == null ? 0 : args.Length);
			EndPCall(top);
			return results;
		}

		// Pushes the error handler and the function; returns the old top for PCall and EndPCall.
		public int BeginPCall()
		{
			Lua l = m_state.m_lua;
			int top = l.GetTop();
			m_state.PushTraceback(l);
			LuaState.PushRef(l, m_ref);
			return top;
		}

		public object[] PCall(int oldTop, int args)
		{
			return m_state.PCallAndCollect(oldTop, args);
		}

		public void EndPCall(int oldTop)
		{
			m_state.m_lua.SetTop(oldTop);
		}
	}

	public class LuaStringBuffer
	{
		public byte[] buffer;

		public LuaStringBuffer(byte[] buf)
		{
			buffer = buf;
		}
	}
}
