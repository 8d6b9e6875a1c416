/*
 * Lets Lua coroutines sleep for some seconds. A Lua chunk keeps a list of waiting coroutines, and
 * one MonoBehaviour on its own GameObject calls the chunk's Update with Time.deltaTime every
 * frame. WaitSeconds works only inside a coroutine, and only after Init has run.
 */
using LuaInterface;
using UnityEngine;

/// <summary>
/// lua协程里的等待：lua里 WaitSeconds(sec) 挂起当前协程，sec秒后由这里每帧的Update恢复
/// base包加载后调用 Init(lua虚拟机)，重置虚拟机后要重新Init
/// </summary>
public class LuaWaitSeconds : MonoBehaviour
{
    /// <summary>
    /// Update swaps in an empty list before resuming anything, so a resumed coroutine that waits
    /// again lands in the new list. For example, a 0.5 s wait with 0.2 s frames goes 0.3, 0.1, then
    /// -0.1, and resumes on the third frame.
    /// </summary>
    const string LUA_WAIT_SECONDS = @"
LuaWaitSeconds = { wait_list = {} }

function WaitSeconds(sec)
    local co = coroutine.running()
    table.insert(LuaWaitSeconds.wait_list, { time = sec, co = co })
    return coroutine.yield()
end

function LuaWaitSeconds.Update(delta)
    local list = LuaWaitSeconds.wait_list
    LuaWaitSeconds.wait_list = {}
    for i = 1, #list do
        local wait = list[i]
        wait.time = wait.time - delta
        if wait.time <= 0 then
            local ok, err = coroutine.resume(wait.co)
            if not ok then
                print('[LuaWaitSeconds] ' .. tostring(err))
            end
        else
            table.insert(LuaWaitSeconds.wait_list, wait)
        end
    end
end
";

    static LuaFunction s_update_func = null;

    public static void Init(LuaScriptMgr lua_mgr)
    {
        // Running the chunk again replaces the LuaWaitSeconds table, so waits still pending in the
        // old table are never resumed.
        lua_mgr.DoString(LUA_WAIT_SECONDS, "LuaWaitSeconds");
        LuaTable wait_table = lua_mgr.GetLuaTable("LuaWaitSeconds");
        s_update_func = wait_table == null ? null : wait_table["Update"] as LuaFunction;

        // 挂在自己的节点上：重新加载游戏(ManagerUnInit)会销毁Manager节点，lua虚拟机和base包却还在
        if (GameObject.Find("LuaWaitSeconds") == null)
        {
            new GameObject("LuaWaitSeconds").AddComponent<LuaWaitSeconds>();
        }
    }

    void Update()
    {
        if (s_update_func != null)
        {
            s_update_func.Call(Time.deltaTime);
        }
    }
}
