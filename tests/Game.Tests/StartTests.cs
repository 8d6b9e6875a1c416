using System.Collections;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture m_game;

        public StartTests(GameFixture game)
        {
            m_game = game;
        }

        static string Label(string window, string name)
        {
            UILabel label = Program.Labels(window).FirstOrDefault(l => l.name == name);
            return label == null ? null : label.text;
        }

        [Fact]
        public void LoginOpensMainWithTheServedPlayer()
        {
            Assert.True(DataManager.LoginOver);
            Assert.Equal("Aldric", UserData.GetUserName());
            Assert.Equal("12", Label("Main_uiwindow", "lv_lb"));
            Assert.Equal("48,250", Label("Main_uiwindow", "force_lb"));
            Assert.Equal("350", Label("Main_uiwindow", "gem_num_lb"));
        }

        [Fact]
        public void LoginErrorOpensTheErrorWindowThenAReloadLogsIn()
        {
            m_game.Server.Errors["init"] = 40001;
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("system", "reload"));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 60f));
                Assert.False(Program.IsOpen("Main_uiwindow"));
            }
            finally
            {
                m_game.Server.Errors.Remove("init");
                MsgManager.Broadcast(MsgHelper.Action("system", "reload"));
            }
            Assert.True(m_game.WaitForMain());
        }
    }
}
