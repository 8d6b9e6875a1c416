using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The texts the windows show come from the served doc_label, doc_err_info and doc_buff_info: a label id with no text
    // shows as "labelNNNN", an error code with none as doc_err_info's 1000 ("Something went wrong.").
    [Collection("Game")]
    public class TextsTests
    {
        readonly GameFixture m_game;

        public TextsTests(GameFixture game)
        {
            m_game = game;
        }

        static Hashtable Param(params object[] pairs)
        {
            Hashtable param = new Hashtable();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                param.Add(pairs[i], pairs[i + 1]);
            }
            return param;
        }

        // the active labels of a window that show a raw label key or the unknown error's text
        static string[] RawTexts(string window)
        {
            return Program.Labels(window + WindowManager.WINDOW_END)
                .Where(l => l.gameObject.activeInHierarchy && l.text != null)
                .Where(l => Regex.IsMatch(l.text, @"label\d+") || l.text.Contains("Something went wrong."))
                .Select(l => l.name + ": " + l.text).ToArray();
        }

        [Fact]
        public void WindowsOfSeveralGroupsShowNoRawLabelKey()
        {
            // as their callers open them: the castle's and hotel's function buttons, Main's lord, quest and VIP buttons,
            // the mail menu, an empty building spot
            object[][] windows =
            {
                new object[] { "Castle", Param("building_pos", 1, "function_idx", 1) },
                new object[] { "Hotel", Param("building_pos", 23, "function_idx", 1) },
                new object[] { "CreateBuilding", Param("building_pos", 20) },
                new object[] { "Lord", new Hashtable() },
                new object[] { "Quest", new Hashtable() },
                new object[] { "VIP", new Hashtable() },
                new object[] { "Mail", new Hashtable() },
            };
            foreach (object[] window in windows)
            {
                string name = (string)window[0];
                Assert.NotNull(m_game.Open(name, (Hashtable)window[1]));
                try
                {
                    Assert.Empty(RawTexts(name));
                }
                finally
                {
                    m_game.Close(name);
                }
            }
        }

        // Bounty's help button (as Main's bounty button opens it) opens HelpInfo on the served help of the bounty (doc_help 47)
        [Fact]
        public void BountyHelpButtonShowsTheServedHelp()
        {
            MsgManager.Broadcast(MsgHelper.Action("Main", "action_bounty_info_btn"), new Hashtable());
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Bounty_uiwindow"), 10f));
            try
            {
                GameObject window = GameObject.Find("Bounty" + WindowManager.WINDOW_END);
                Assert.True(UICamera.Click(window.transform.Find("help_info_btn").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("HelpInfo_uiwindow"), 10f));
                Assert.Equal(new[] { "Bounty" }, Program.Labels("HelpInfo_uiwindow")
                    .Where(l => l.name == "title" && l.gameObject.activeInHierarchy).Select(l => l.text));
            }
            finally
            {
                m_game.Close("HelpInfo");
                m_game.Close("Bounty");
            }
        }

        [Fact]
        public void HelpButtonsShowTheirWindowsHelp()
        {
            var windows = new[] { ("Lord", "skill_help_btn", "Ruler Skills"), ("Quest", "daily_help_btn", "Daily Quests"),
                ("ForgeCompose", "help_info_btn", "Compose"), ("ForgeScrollsStore", "help_info_btn", "Scroll Chests") };
            foreach (var (name, button, title) in windows)
            {
                GameObject window = m_game.Open(name, new Hashtable());
                try
                {
                    Assert.True(UICamera.Click(window.transform.Find(button).gameObject));
                    Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("HelpInfo_uiwindow"), 10f));
                    Assert.Equal(new[] { title }, Program.Labels("HelpInfo_uiwindow")
                        .Where(l => l.name == "title" && l.gameObject.activeInHierarchy).Select(l => l.text));
                }
                finally
                {
                    m_game.Close("HelpInfo");
                    m_game.Close(name);
                }
            }
        }
    }
}
