using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class AllianceTests
    {
        readonly GameFixture m_game;

        public AllianceTests(GameFixture game)
        {
            m_game = game;
        }

        static string Label(string window, string name)
        {
            UILabel label = Program.Labels(window).FirstOrDefault(l => l.name == name);
            return label == null ? null : label.text;
        }

        // The create button's handler sends the three inputs' values.
        static Hashtable CreateInput(string name, string nickname)
        {
            Hashtable map = new Hashtable();
            map.Add("create_alliance_name_insert", name);
            map.Add("create_alliance_nickname_insert", nickname);
            map.Add("create_alliance_desc_insert", "We build.");
            return map;
        }

        string ErrorShownAfter(Hashtable create_input)
        {
            MsgManager.Broadcast(MsgHelper.Action("AllianceCreate", "action_can_create_btn"), create_input);
            PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 5f);
            string text = Label("Error_uiwindow", "normal_desc");
            m_game.Close("Error");
            return text;
        }

        static GameObject Child(GameObject window, string name)
        {
            Transform t = window.GetComponentsInChildren<Transform>(true).FirstOrDefault(c => c.name == name);
            return t == null ? null : t.gameObject;
        }

        [Fact]
        public void AllianceJoinShowsTheFirstJoinAdvantagesToAPlayerWhoNeverJoinedAndItsOkCloses()
        {
            GameObject window = m_game.Open("AllianceJoin", new Hashtable());
            try
            {
                Assert.NotNull(window);
                Assert.True(Child(window, "first_time_join_alliance_status").activeSelf);
                Assert.False(Child(window, "normal_join_alliance_status").activeSelf);
                MsgManager.Broadcast(MsgHelper.Action("AllianceJoin", "action_ok_btn"), new Hashtable());
                PlayerLoop.RunFrames(5);
                Assert.False(Program.IsOpen("AllianceJoin_uiwindow"));
            }
            finally
            {
                m_game.Close("AllianceJoin");
            }
        }

        // The tip a player sees after leaving the newcomers' alliance: its ok leads to the recommended alliances.
        [Fact]
        public void AllianceNewhandQuitTipOkOpensTheRecommendedAlliances()
        {
            Assert.NotNull(m_game.Open("AllianceNewhandQuitTip", new Hashtable()));
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("AllianceNewhandQuitTip", "action_ok_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceRecommend_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.False(Program.IsOpen("AllianceNewhandQuitTip_uiwindow"));
            }
            finally
            {
                m_game.Close("AllianceNewhandQuitTip");
                m_game.Close("AllianceRecommend");
            }
        }

        // AllianceRecommend picks the first recommended alliance; its join button asks the server to join it, and with
        // the player in it the main Alliance window opens; AllianceLeave's confirm leaves it again.
        [Fact]
        public void JoiningTheFirstRecommendedAllianceThenLeavingIt()
        {
            List<string> requests = new List<string>();
            System.Action<string> log = m_game.Server.Log;
            m_game.Server.Log = s => { lock (requests) requests.Add(s); };
            try
            {
                Assert.NotNull(m_game.Open("AllianceRecommend", new Hashtable()));
                MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_join_alliance_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => UserData.GetAllianceId() == 3001, 10f));
                Assert.True(AllianceModel.HasJoin());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Alliance_uiwindow"), 10f));
                Assert.False(Program.IsOpen("AllianceRecommend_uiwindow"));

                Assert.NotNull(m_game.Open("AllianceLeave", new Hashtable()));
                MsgManager.Broadcast(MsgHelper.Action("AllianceLeave", "action_confrm_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => UserData.GetAllianceId() == 0, 10f));
                PlayerLoop.RunFrames(10);
                Assert.False(Program.IsOpen("AllianceLeave_uiwindow"));
                Assert.False(Program.IsOpen("Alliance_uiwindow"));
                lock (requests)
                {
                    Assert.Contains(requests, r => r.StartsWith("request al_join "));
                    Assert.Contains(requests, r => r.StartsWith("request al_leave "));
                }
            }
            finally
            {
                m_game.Server.Log = log;
                if (UserData.GetAllianceId() != 0)
                {
                    MsgManager.Broadcast(MsgHelper.Action("AllianceLeave", "action_confrm_btn"), new Hashtable());
                    PlayerLoop.RunUntil(() => UserData.GetAllianceId() == 0, 10f);
                }
                m_game.Close("AllianceLeave");
                m_game.Close("Alliance");
                m_game.Close("AllianceRecommend");
            }
        }

        [Fact]
        public void MainAllianceButtonWithoutAnAllianceOpensTheRecommendedAlliances()
        {
            Assert.Equal(0, UserData.GetAllianceId());
            MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_main_alliance_btn"), new Hashtable());
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceRecommend_uiwindow"), 10f));
                Assert.False(Program.IsOpen("Alliance_uiwindow"));
            }
            finally
            {
                m_game.Close("AllianceRecommend");
                m_game.Close("Alliance");
            }
        }

        [Fact]
        public void AllianceCreateShowsTheLanguageChecksNameAndTagThenSendsTheRequest()
        {
            m_game.Open("AllianceCreate", new Hashtable());
            List<string> commands = new List<string>();
            System.Action<string> log = m_game.Server.Log;
            try
            {
                Assert.Equal("International", Label("AllianceCreate_uiwindow", "select_language_lb"));

                Assert.Equal("Please enter a name.", ErrorShownAfter(CreateInput("", "ABC")));
                Assert.Equal("The name is too short or holds characters that can't be used.", ErrorShownAfter(CreateInput("Ab", "ABC")));
                Assert.Equal("The tag must be 3 letters or digits.", ErrorShownAfter(CreateInput("Iron Wolves", "AB")));

                m_game.Server.Log = s => { lock (commands) commands.Add(s); };
                MsgManager.Broadcast(MsgHelper.Action("AllianceCreate", "action_can_create_btn"), CreateInput("Iron Wolves", "IRW"));
                Assert.True(PlayerLoop.RunUntil(() => { lock (commands) return commands.Any(c => c.StartsWith("request al_create")); }, 10f));
                PlayerLoop.RunFrames(10);
                Assert.False(Program.IsOpen("AllianceCreate_uiwindow"));
            }
            finally
            {
                m_game.Server.Log = log;
                m_game.Close("AllianceCreate");
                m_game.Close("AllianceRecommend");
                m_game.Close("Alliance");
            }
        }
    }
}
