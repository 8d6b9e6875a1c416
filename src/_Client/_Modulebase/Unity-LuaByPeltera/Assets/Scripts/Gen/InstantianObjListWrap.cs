/*
 * Exposes InstantianObjList to Lua through the LuaInterface binding layer. Register builds one
 * table of method callbacks and one of field accessors, then hands both to
 * LuaScriptMgr.RegisterLib under the Lua name "InstantianObjList". Each callback reads its
 * arguments from the Lua stack by position, with slot 1 holding the instance for instance members.
 * It then calls the matching C# member, pushes any result and returns how many values it pushed.
 * Where a delegate is expected, a Lua function is wrapped in a C# lambda that captures the
 * LuaFunction and the state pointer L and calls back into Lua when the instance invokes it.
 */
using LuaInterface;
using UnityEngine;

public class InstantianObjListWrap
{
	public InstantianObjListWrap()
	{
	}

	/// <summary>
	/// Cached Type object that GetClassType pushes, so each call avoids a fresh typeof lookup.
	/// </summary>
	private static System.Type classType = typeof(InstantianObjList);

	/// <summary>
	/// Must run against a Lua state before scripts touch InstantianObjList. The method table maps
	/// Lua names to the static callbacks below, including "New" for construction and
	/// "GetClassType". The field table maps member names to getter/setter pairs. RegisterLib
	/// receives both tables, the C# type and typeof(object) as the base type.
	/// </summary>
	public static void Register(System.IntPtr L)
	{
		// The string in each entry is the name Lua scripts call. It must match the C# callback
		// wired beside it, or scripts will reach the wrong member.
		LuaMethod[] regs = new LuaMethod[]{
			new LuaMethod("CenterLocalPos", CenterLocalPos),
			new LuaMethod("ViewSize", ViewSize),
			new LuaMethod("Init", Init),
			new LuaMethod("GetOtherItemTrans", GetOtherItemTrans),
			new LuaMethod("GetHeaderItemTrans", GetHeaderItemTrans),
			new LuaMethod("ChangeCameraViewPort", ChangeCameraViewPort),
			new LuaMethod("GetParentPos", GetParentPos),
			new LuaMethod("LuaInstantiate", LuaInstantiate),
			new LuaMethod("SetDynamic", SetDynamic),
			new LuaMethod("SetDyItemSize", SetDyItemSize),
			new LuaMethod("SetDragBottomCallback", SetDragBottomCallback),
			new LuaMethod("SetDragReleaseBottom", SetDragReleaseBottom),
			new LuaMethod("SetDragTopCallback", SetDragTopCallback),
			new LuaMethod("SetLayerMaxIdx", SetLayerMaxIdx),
			new LuaMethod("GetTransfromList", GetTransfromList),
			new LuaMethod("OnUpdate", OnUpdate),
			new LuaMethod("PreviewIndex", PreviewIndex),
			new LuaMethod("LookAtVertical", LookAtVertical),
			new LuaMethod("ConstrainToBounds", ConstrainToBounds),
			new LuaMethod("AdjustCameraToBottom", AdjustCameraToBottom),
			new LuaMethod("New", _CreateInstantianObjList),
			new LuaMethod("GetClassType", GetClassType),
		};

		// Every field gets both a getter and a setter. Getters read the instance from slot 1.
		// Setters read the new value from slot 3.
		LuaField[] fields = new LuaField[]{
			new LuaField("m_top_left", get_m_top_left, set_m_top_left),
			new LuaField("m_button_right", get_m_button_right, set_m_button_right),
			new LuaField("cur_dragable_camera_sp", get_cur_dragable_camera_sp, set_cur_dragable_camera_sp),
			new LuaField("cur_parent", get_cur_parent, set_cur_parent),
			new LuaField("m_cur_root", get_m_cur_root, set_m_cur_root),
			new LuaField("SetItemValue", get_SetItemValue, set_SetItemValue),
		};

		LuaScriptMgr.RegisterLib(L, "InstantianObjList", typeof(InstantianObjList), regs, fields, typeof(object));
	}

	/// <summary>
	/// Backs InstantianObjList.New in Lua. Only a call with no arguments builds an instance and
	/// pushes it as the single return value.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateInstantianObjList(System.IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		if (count == 0)
		{
			InstantianObjList obj = new InstantianObjList();
			LuaScriptMgr.PushObject(L, obj);
			return 1;
		}

		// Any non-zero argument count ends here; for example, New(5) gives a stack top of 1 and
		// raises this Lua error.
		LuaDLL.luaL_error(L, "invalid arguments to method: InstantianObjList.New");
		return 0;
	}

	/// <summary>
	/// Ignores its arguments and always returns exactly one value, the cached classType.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetClassType(System.IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	/// <summary>
	/// Pattern shared by every getter and setter below. GetLuaObject fetches slot 1, and a null
	/// result picks between two errors. A Lua table at slot 1 means the member name was looked up
	/// on something that is not a bound instance. Anything else is reported as indexing a nil
	/// value.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_top_left(System.IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		InstantianObjList obj = (InstantianObjList)o;

		if (obj == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name m_top_left");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index m_top_left on a nil value");
			}
		}

		// Reached only when obj is non-null or after the error call. The field value is pushed as
		// the single result.
		LuaScriptMgr.Push(L, obj.m_top_left);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_button_right(System.IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		InstantianObjList obj = (InstantianObjList)o;

		if (obj == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name m_button_right");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index m_button_right on a nil value");
			}
		}

		LuaScriptMgr.Push(L, obj.m_button_right);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_cur_dragable_camera_sp(System.IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		InstantianObjList obj = (InstantianObjList)o;

		if (obj == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name cur_dragable_camera_sp");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index cur_dragable_camera_sp on a nil value");
			}
		}

		LuaScriptMgr.Push(L, obj.cur_dragable_camera_sp);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_cur_parent(System.IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		InstantianObjList obj = (InstantianObjList)o;

		if (obj == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name cur_parent");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index cur_parent on a nil value");
			}
		}

		LuaScriptMgr.Push(L, obj.cur_parent);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_m_cur_root(System.IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		InstantianObjList obj = (InstantianObjList)o;

		if (obj == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name m_cur_root");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index m_cur_root on a nil value");
			}
		}

		LuaScriptMgr.Push(L, obj.m_cur_root);
		return 1;
	}

	/// <summary>
	/// Pushes the stored delegate itself, so Lua receives whatever set_SetItemValue last assigned,
	/// including a lambda wrapping a Lua function.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_SetItemValue(System.IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		InstantianObjList obj = (InstantianObjList)o;

		if (obj == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name SetItemValue");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index SetItemValue on a nil value");
			}
		}

		LuaScriptMgr.Push(L, obj.SetItemValue);
		return 1;
	}

	/// <summary>
	/// Setters follow the (object, key, value) order of a Lua assignment. Slot 2, the member name,
	/// is not read, and the value comes from slot 3.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_top_left(System.IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		InstantianObjList obj = (InstantianObjList)o;

		if (obj == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name m_top_left");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index m_top_left on a nil value");
			}
		}

		// GetUnityObject converts slot 3 to a GameObject before the cast. The other setters below
		// do the same with their own Unity types.
		obj.m_top_left = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.GameObject));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_button_right(System.IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		InstantianObjList obj = (InstantianObjList)o;

		if (obj == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name m_button_right");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index m_button_right on a nil value");
			}
		}

		obj.m_button_right = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.GameObject));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_cur_dragable_camera_sp(System.IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		InstantianObjList obj = (InstantianObjList)o;

		if (obj == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name cur_dragable_camera_sp");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index cur_dragable_camera_sp on a nil value");
			}
		}

		obj.cur_dragable_camera_sp = (UIDraggableCamera)LuaScriptMgr.GetUnityObject(L, 3, typeof(UIDraggableCamera));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_cur_parent(System.IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		InstantianObjList obj = (InstantianObjList)o;

		if (obj == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name cur_parent");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index cur_parent on a nil value");
			}
		}

		obj.cur_parent = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.Transform));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_m_cur_root(System.IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		InstantianObjList obj = (InstantianObjList)o;

		if (obj == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name m_cur_root");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index m_cur_root on a nil value");
			}
		}

		obj.m_cur_root = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.Transform));
		return 0;
	}

	/// <summary>
	/// Accepts either a Lua function or an existing C# OnInitializeItem delegate, so scripts can
	/// assign a plain Lua function to this field.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_SetItemValue(System.IntPtr L)
	{
		object o = LuaScriptMgr.GetLuaObject(L, 1);
		InstantianObjList obj = (InstantianObjList)o;

		if (obj == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name SetItemValue");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index SetItemValue on a nil value");
			}
		}

		// The type check on slot 3 chooses the branch. Only a true Lua function takes the wrapping
		// path.
		if (LuaDLL.lua_type(L, 3) == LuaTypes.LUA_TFUNCTION)
		{
			LuaFunction func = LuaScriptMgr.ToLuaFunction(L, 3);
			// The wrapper calls back into Lua with a Transform and an int. BeginPCall records the
			// stack top, both values are pushed, and PCall runs with 2 arguments. EndPCall then
			// restores the stack to oldTop. Any values the Lua function returns are collected in
			// objs_ and discarded.
			obj.SetItemValue = (Transform param0,System.Int32 param1) => 
			{
				int oldTop = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				LuaScriptMgr.Push(L, param1);
				System.Object[]  objs_ = func.PCall(oldTop,2);
				func.EndPCall(oldTop);
			};
		}
		else
		{
			// Any non-function value must already be an OnInitializeItem delegate object created
			// on the C# side.
			obj.SetItemValue = (InstantianObjList.OnInitializeItem)LuaScriptMgr.GetNetObject(L, 3, typeof(InstantianObjList.OnInitializeItem));
		}

		return 0;
	}

	/// <summary>
	/// The count of 1 is the instance alone, as in obj:CenterLocalPos(). The Vector3 result is
	/// pushed as one return value.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int CenterLocalPos(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		// GetNetObjectSelf retrieves the instance from slot 1. The string names the type for its
		// error reporting.
		InstantianObjList obj = (InstantianObjList)LuaScriptMgr.GetNetObjectSelf(L, 1, "InstantianObjList");
		UnityEngine.Vector3 o = obj.CenterLocalPos();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ViewSize(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		InstantianObjList obj = (InstantianObjList)LuaScriptMgr.GetNetObjectSelf(L, 1, "InstantianObjList");
		UnityEngine.Vector3 o = obj.ViewSize();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	/// <summary>
	/// Picks an Init overload by total stack size, self included. A count of 5 passes two
	/// Transforms, a List of Item and a ScrollDirection. A count of 9 passes two Transforms, a
	/// GameObject, two floats, an int, a ScrollDirection and a bool. Any other count reaches the
	/// error at the end.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Init(System.IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		if (count == 5)
		{
			InstantianObjList obj = (InstantianObjList)LuaScriptMgr.GetNetObjectSelf(L, 1, "InstantianObjList");
			UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.Transform));
			UnityEngine.Transform arg1 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.Transform));
			// The item list must already be a C# List of InstantianObjList.Item object; a Lua
			// table is not converted here.
			System.Collections.Generic.List<InstantianObjList.Item> arg2 = (System.Collections.Generic.List<InstantianObjList.Item>)LuaScriptMgr.GetNetObject(L, 4, typeof(System.Collections.Generic.List<InstantianObjList.Item>));
			InstantianObjList.ScrollDirection arg3 = (InstantianObjList.ScrollDirection)LuaScriptMgr.GetNetObject(L, 5, typeof(InstantianObjList.ScrollDirection));
			obj.Init(arg0, arg1, arg2, arg3);
			return 0;
		}
		else if (count == 9)
		{
			InstantianObjList obj = (InstantianObjList)LuaScriptMgr.GetNetObjectSelf(L, 1, "InstantianObjList");
			UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.Transform));
			UnityEngine.Transform arg1 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.Transform));
			UnityEngine.GameObject arg2 = (UnityEngine.GameObject)LuaScriptMgr.GetUnityObject(L, 4, typeof(UnityEngine.GameObject));
			// Lua numbers arrive as doubles and are narrowed to float.
			float arg3 = (float)LuaScriptMgr.GetNumber(L, 5);
			float arg4 = (float)LuaScriptMgr.GetNumber(L, 6);
			// The cast truncates toward zero, so a Lua value of 2.7 becomes 2 and -1.5 becomes -1.
			int arg5 = (int)LuaScriptMgr.GetNumber(L, 7);
			InstantianObjList.ScrollDirection arg6 = (InstantianObjList.ScrollDirection)LuaScriptMgr.GetNetObject(L, 8, typeof(InstantianObjList.ScrollDirection));
			bool arg7 = LuaScriptMgr.GetBoolean(L, 9);
			obj.Init(arg0, arg1, arg2, arg3, arg4, arg5, arg6, arg7);
			return 0;
		}

		// Covers every count other than 5 or 9; for example, passing only self gives count 1 and
		// lands here.
		LuaDLL.luaL_error(L, "invalid arguments to method: InstantianObjList.Init");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetOtherItemTrans(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		InstantianObjList obj = (InstantianObjList)LuaScriptMgr.GetNetObjectSelf(L, 1, "InstantianObjList");
		UnityEngine.Transform o = obj.GetOtherItemTrans();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetHeaderItemTrans(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		InstantianObjList obj = (InstantianObjList)LuaScriptMgr.GetNetObjectSelf(L, 1, "InstantianObjList");
		UnityEngine.Transform o = obj.GetHeaderItemTrans();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	/// <summary>
	/// Expects self plus two Transforms, a total of 3. Nothing is returned to Lua.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ChangeCameraViewPort(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		InstantianObjList obj = (InstantianObjList)LuaScriptMgr.GetNetObjectSelf(L, 1, "InstantianObjList");
		UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.Transform));
		UnityEngine.Transform arg1 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.Transform));
		obj.ChangeCameraViewPort(arg0, arg1);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetParentPos(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		InstantianObjList obj = (InstantianObjList)LuaScriptMgr.GetNetObjectSelf(L, 1, "InstantianObjList");
		UnityEngine.Vector3 o = obj.GetParentPos();
		LuaScriptMgr.Push(L, o);
		return 1;
	}

	/// <summary>
	/// Reads an int at slot 2 and two bools at slots 3 and 4. It pushes the returned List of
	/// Transform with PushObject, so Lua gets the C# list object as one value.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LuaInstantiate(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 4);
		InstantianObjList obj = (InstantianObjList)LuaScriptMgr.GetNetObjectSelf(L, 1, "InstantianObjList");
		// The index is truncated like other integer arguments, so 3.9 becomes 3.
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 2);
		bool arg1 = LuaScriptMgr.GetBoolean(L, 3);
		bool arg2 = LuaScriptMgr.GetBoolean(L, 4);
		System.Collections.Generic.List<UnityEngine.Transform> o = obj.LuaInstantiate(arg0, arg1, arg2);
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	/// <summary>
	/// Same choice as set_SetItemValue: slot 2 may be a Lua function, which gets wrapped, or a C#
	/// OnInitializeItem delegate. The result is passed straight to obj.SetDynamic.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetDynamic(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		InstantianObjList obj = (InstantianObjList)LuaScriptMgr.GetNetObjectSelf(L, 1, "InstantianObjList");
		InstantianObjList.OnInitializeItem arg0 = null;
		LuaTypes funcType3 = LuaDLL.lua_type(L,2);

		// A non-function value at slot 2 is converted as a C# delegate object instead of being
		// wrapped.
		if (funcType3 != LuaTypes.LUA_TFUNCTION)
		{
			 arg0 = (InstantianObjList.OnInitializeItem)LuaScriptMgr.GetNetObject(L, 2, typeof(InstantianObjList.OnInitializeItem));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 2);
			// Same call sequence as the SetItemValue wrapper: it pushes the Transform and the int,
			// runs PCall with 2 arguments, and EndPCall restores the stack.
			arg0 = (Transform param0,System.Int32 param1) => 
			{
				int oldTop = func.BeginPCall();
				LuaScriptMgr.Push(L, param0);
				LuaScriptMgr.Push(L, param1);
				System.Object[]  objs_ = func.PCall(oldTop,2);
				func.EndPCall(oldTop);
			};
		}

		obj.SetDynamic(arg0);
		return 0;
	}

	/// <summary>
	/// Takes only self and forwards to SetDyItemSize, pushing nothing back.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetDyItemSize(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		InstantianObjList obj = (InstantianObjList)LuaScriptMgr.GetNetObjectSelf(L, 1, "InstantianObjList");
		obj.SetDyItemSize();
		return 0;
	}

	/// <summary>
	/// Slot 2 is a parameterless Callback and slot 3 an int. A Lua function becomes a lambda that
	/// runs func.Call() with no arguments each time the callback fires.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetDragBottomCallback(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		InstantianObjList obj = (InstantianObjList)LuaScriptMgr.GetNetObjectSelf(L, 1, "InstantianObjList");
		Callback arg0 = null;
		LuaTypes funcType3 = LuaDLL.lua_type(L,2);

		if (funcType3 != LuaTypes.LUA_TFUNCTION)
		{
			 arg0 = (Callback)LuaScriptMgr.GetNetObject(L, 2, typeof(Callback));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 2);
			arg0 = () => 
			{
				func.Call();
			};
		}

		int arg1 = (int)LuaScriptMgr.GetNumber(L, 3);
		obj.SetDragBottomCallback(arg0, arg1);
		return 0;
	}

	/// <summary>
	/// Takes two callbacks at slots 2 and 3 and an int at slot 4, for 4 stack values in all. Each
	/// callback is converted on its own, so one can be a Lua function and the other a C# Callback.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetDragReleaseBottom(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 4);
		InstantianObjList obj = (InstantianObjList)LuaScriptMgr.GetNetObjectSelf(L, 1, "InstantianObjList");
		Callback arg0 = null;
		LuaTypes funcType3 = LuaDLL.lua_type(L,2);

		if (funcType3 != LuaTypes.LUA_TFUNCTION)
		{
			 arg0 = (Callback)LuaScriptMgr.GetNetObject(L, 2, typeof(Callback));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 2);
			arg0 = () => 
			{
				func.Call();
			};
		}

		// The second callback goes through the same function-or-delegate check as the first, keyed
		// on slot 3.
		Callback arg1 = null;
		LuaTypes funcType5 = LuaDLL.lua_type(L,3);

		if (funcType5 != LuaTypes.LUA_TFUNCTION)
		{
			 arg1 = (Callback)LuaScriptMgr.GetNetObject(L, 3, typeof(Callback));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 3);
			arg1 = () => 
			{
				func.Call();
			};
		}

		// The int comes last on the stack, after both callbacks, so argument order in Lua must be
		// callback, callback, number.
		int arg2 = (int)LuaScriptMgr.GetNumber(L, 4);
		obj.SetDragReleaseBottom(arg0, arg1, arg2);
		return 0;
	}

	/// <summary>
	/// Same layout as SetDragBottomCallback: a Callback at slot 2, wrapped if it is a Lua function,
	/// then an int at slot 3.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetDragTopCallback(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		InstantianObjList obj = (InstantianObjList)LuaScriptMgr.GetNetObjectSelf(L, 1, "InstantianObjList");
		Callback arg0 = null;
		LuaTypes funcType3 = LuaDLL.lua_type(L,2);

		if (funcType3 != LuaTypes.LUA_TFUNCTION)
		{
			 arg0 = (Callback)LuaScriptMgr.GetNetObject(L, 2, typeof(Callback));
		}
		else
		{
			LuaFunction func = LuaScriptMgr.GetLuaFunction(L, 2);
			arg0 = () => 
			{
				func.Call();
			};
		}

		int arg1 = (int)LuaScriptMgr.GetNumber(L, 3);
		obj.SetDragTopCallback(arg0, arg1);
		return 0;
	}

	/// <summary>
	/// Reads an int at slot 2 and two bools at slots 3 and 4, forwarding them in that order.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetLayerMaxIdx(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 4);
		InstantianObjList obj = (InstantianObjList)LuaScriptMgr.GetNetObjectSelf(L, 1, "InstantianObjList");
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 2);
		bool arg1 = LuaScriptMgr.GetBoolean(L, 3);
		bool arg2 = LuaScriptMgr.GetBoolean(L, 4);
		obj.SetLayerMaxIdx(arg0, arg1, arg2);
		return 0;
	}

	/// <summary>
	/// Takes only self. The returned List of Transform is pushed with PushObject as a single C#
	/// object.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetTransfromList(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		InstantianObjList obj = (InstantianObjList)LuaScriptMgr.GetNetObjectSelf(L, 1, "InstantianObjList");
		System.Collections.Generic.List<UnityEngine.Transform> o = obj.GetTransfromList();
		LuaScriptMgr.PushObject(L, o);
		return 1;
	}

	/// <summary>
	/// Takes only self and forwards to OnUpdate. Nothing is returned to Lua.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int OnUpdate(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		InstantianObjList obj = (InstantianObjList)LuaScriptMgr.GetNetObjectSelf(L, 1, "InstantianObjList");
		obj.OnUpdate();
		return 0;
	}

	/// <summary>
	/// Self plus one number. The index is truncated to int before PreviewIndex receives it.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int PreviewIndex(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		InstantianObjList obj = (InstantianObjList)LuaScriptMgr.GetNetObjectSelf(L, 1, "InstantianObjList");
		int arg0 = (int)LuaScriptMgr.GetNumber(L, 2);
		obj.PreviewIndex(arg0);
		return 0;
	}

	/// <summary>
	/// Converts slot 2 to a Transform and passes it to LookAtVertical.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LookAtVertical(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		InstantianObjList obj = (InstantianObjList)LuaScriptMgr.GetNetObjectSelf(L, 1, "InstantianObjList");
		UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.Transform));
		obj.LookAtVertical(arg0);
		return 0;
	}

	/// <summary>
	/// Takes only self and forwards to ConstrainToBounds, pushing nothing back.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ConstrainToBounds(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		InstantianObjList obj = (InstantianObjList)LuaScriptMgr.GetNetObjectSelf(L, 1, "InstantianObjList");
		obj.ConstrainToBounds();
		return 0;
	}

	/// <summary>
	/// Two Lua numbers at slots 2 and 3 are narrowed to float and passed in order to
	/// AdjustCameraToBottom.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AdjustCameraToBottom(System.IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		InstantianObjList obj = (InstantianObjList)LuaScriptMgr.GetNetObjectSelf(L, 1, "InstantianObjList");
		float arg0 = (float)LuaScriptMgr.GetNumber(L, 2);
		float arg1 = (float)LuaScriptMgr.GetNumber(L, 3);
		obj.AdjustCameraToBottom(arg0, arg1);
		return 0;
	}
}
