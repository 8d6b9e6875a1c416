using System.Collections;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class ForgeTests
    {
        readonly GameFixture m_game;

        public ForgeTests(GameFixture game)
        {
            m_game = game;
        }

        static string Label(string plugin, string name)
        {
            UILabel label = Program.Labels(plugin + WindowManager.WINDOW_END).FirstOrDefault(l => l.name == name);
            return label == null ? null : label.text;
        }

        // as BuildingBlockPopCtl opens it from the Forge building (position 8 of the served city)
        GameObject OpenForge()
        {
            return m_game.Open("Forge", new Hashtable { { "building_pos", 8 }, { "function_idx", 0 } });
        }

        [Fact]
        public void ForgeShowsItsBuilding()
        {
            Assert.NotNull(OpenForge());
            Assert.Equal("Forge", Label("Forge", "title_desc"));
            Assert.Equal("3", Label("Forge", "level_desc"));
            m_game.Close("Forge");
        }

        [Fact]
        public void ForgeEntriesOpenTheirWindowsAndClosingThemKeepsTheForge()
        {
            Assert.NotNull(OpenForge());
            string[][] entries =
            {
                new[] { "compose_matter_info_root", "ForgeCompose" },
                new[] { "forge_info_root", "ForgeScrollsForge" },
                new[] { "store_info_root", "ForgeScrollsStore" },
            };
            foreach (string[] entry in entries)
            {
                MsgManager.Broadcast(MsgHelper.Action("Forge", "action_" + entry[0]), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen(entry[1] + WindowManager.WINDOW_END), 10f), entry[1]);
                m_game.Close(entry[1]);
                Assert.True(Program.IsOpen("Forge_uiwindow"));
            }
            m_game.Close("Forge");
        }
    }
}
