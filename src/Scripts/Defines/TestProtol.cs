/*
 * Holds one shared static LuaStringBuffer field, which stays null until something assigns it.
 */
using LuaInterface;

public static class TestProtol
{
  public static LuaStringBuffer data;
}
