/*
 * Checks that the base Lua package served at login was run, and that WaitSeconds holds a Lua
 * coroutine until enough loop time has passed.
 */
using LuaInterface;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class LuaTests
    {
        readonly GameFixture m_game;

        public LuaTests(GameFixture game)
        {
            m_game = game;
        }

        [Fact]
        public void TheServedBasePackageRunsAtLoginAndItsCoroutinesWait()
        {
            // the login fetched the base package and MainLua ran it and its EventRegister
            Assert.True(MainLua.init_base_package);
            Assert.Equal(true, Manager.GameLua.GetLuaTable("base")["registered"]);

            // WaitSeconds (LuaWaitSeconds) resumes a Lua coroutine as frames pass
            Manager.GameLua.DoString("base.waited = false; coroutine.wrap(function() WaitSeconds(0.5); base.waited = true end)()", "test");
            // Three frames are too short for the half-second wait, so the flag is still false. A
            // full second of loop time then lets the coroutine resume and set it.
            PlayerLoop.RunFrames(3);
            Assert.Equal(false, Manager.GameLua.GetLuaTable("base")["waited"]);
            PlayerLoop.Run(1f);
            Assert.Equal(true, Manager.GameLua.GetLuaTable("base")["waited"]);
        }
    }
}
