/*
 * Declares the delegate and interface types used to read Lua stack values and to expose a backing
 * LuaTable.
 */
using System;
using System.Runtime.InteropServices;

namespace LuaInterface
{
  internal delegate object ExtractValue(IntPtr luaState, int stackPos);

  public interface ILuaGeneratedType
  {
    LuaTable __luaInterface_getLuaTable();
  }

  /// <summary>
  /// Marked Cdecl so native Lua code can call the delegate through a function pointer.
  /// </summary>
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
  public delegate int LuaCSFunction(IntPtr luaState);
}
