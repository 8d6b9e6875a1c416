using System.Collections;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class HeroTests
    {
        readonly GameFixture m_game;

        public HeroTests(GameFixture game)
        {
            m_game = game;
        }

        static string Label(string plugin, string name)
        {
            UILabel label = Program.Labels(plugin + WindowManager.WINDOW_END).FirstOrDefault(l => l.name == name);
            return label == null ? null : label.text;
        }

        static string[] Labels(string plugin, string name)
        {
            return Program.Labels(plugin + WindowManager.WINDOW_END).Where(l => l.name == name).Select(l => l.text).ToArray();
        }

        [Fact]
        public void HeroShowsTheServedDragon()
        {
            Assert.NotNull(m_game.Open("Hero"));
            Assert.Equal("Ember", Label("Hero", "name_desc"));
            Assert.Equal("5", Label("Hero", "lv_desc"));
            m_game.Close("Hero");
        }

        [Fact]
        public void LordShowsThePlayer()
        {
            // MainCtl opens it with no parameters
            Assert.NotNull(m_game.Open("Lord"));
            Assert.Equal("Aldric", Label("Lord", "name_desc"));
            Assert.Contains("48,250", Labels("Lord", "desc"));
            m_game.Close("Lord");
        }

        [Fact]
        public void PlayerInfoShowsTheServedPlayer()
        {
            Assert.NotNull(m_game.Open("PlayerInfo"));
            Assert.Equal("Aldric", Label("PlayerInfo", "name_desc"));
            Assert.Equal("48,250", Label("PlayerInfo", "king_force_desc"));
            m_game.Close("PlayerInfo");
        }

        [Fact]
        public void HeroSettingContactShowsTheServedSupportAddress()
        {
            Assert.NotNull(m_game.Open("HeroSettingContact"));
            Assert.Equal("help@keep-support.example", Label("HeroSettingContact", "email_desc"));
            m_game.Close("HeroSettingContact");
        }

        [Fact]
        public void HeroChangeNameRenamesTheDragonOnTheServerAndRefusesTheSameName()
        {
            Assert.NotNull(m_game.Open("HeroChangeName"));
            Assert.Equal("Ember", Label("HeroChangeName", "change_name_input"));

            // the same name: the error window, no request
            MsgManager.Broadcast(MsgHelper.Action("HeroChangeName", "action_use_btn"), new Hashtable { { "label", "Ember" } });
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
            m_game.Close("Error");

            try
            {
                MsgManager.Broadcast(MsgHelper.Action("HeroChangeName", "action_use_btn"), new Hashtable { { "label", "Blaze" } });
                Assert.True(PlayerLoop.RunUntil(() => DragonModel.GetSelfDragonBrief().m_name == "Blaze", 10f));
                Assert.Equal("Blaze", (string)m_game.Server.GetTable("svr_player")["dragon"]["name"]);
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("HeroChangeName_uiwindow"), 10f));
            }
            finally
            {
                m_game.Open("HeroChangeName");
                MsgManager.Broadcast(MsgHelper.Action("HeroChangeName", "action_use_btn"), new Hashtable { { "label", "Ember" } });
                PlayerLoop.RunUntil(() => DragonModel.GetSelfDragonBrief().m_name == "Ember", 10f);
                m_game.Close("HeroChangeName");
            }
        }
    }
}
