/*
 * Drives the game's UI end to end against served test state. Each test rewrites server tables
 * through the shared GameFixture, reloads or opens a window, then taps parts or broadcasts the
 * window's action messages. It then checks the labels that show and the requests the client sends.
 * Helpers find parts by name under a window, either only shown ones or hidden ones as well, and
 * count or capture server requests by command. Tests that change a served table save it first and
 * put it back afterwards, mostly in a finally block, so the next test starts from the served
 * defaults.
 */
using System.Linq;
using System.Text.Json.Nodes;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests in the "Game" collection run one after another, never in parallel, which the shared
    /// served tables and open windows need.
    /// </summary>
    [Collection("Game")]
    public class ResearchItemsTests
    {
        /// <summary>
        /// The id of the one research action ServeResearchAction serves; action_cancel,
        /// free_speed_up and al_help_request are expected to carry its text form as key0.
        /// </summary>
        const long ACTION_ID = 9001;
        /// <summary>
        /// The shared game: its server tables, window opening and closing, reloads and the capture
        /// of sent requests.
        /// </summary>
        readonly GameFixture m_game;

        readonly JsonNode m_actions;   // the served actions (the player's camp)
        readonly JsonNode m_al_actions;   // the alliance's (Brenna's help request)

        /// <summary>
        /// xUnit builds a new instance for each test, so both action lists are read from the server
        /// before every test, and PutBackActions restores that state rather than an older one.
        /// </summary>
        public ResearchItemsTests(GameFixture game)
        {
            m_game = game;
            m_actions = game.Server.GetTable("svr_action_list");
            m_al_actions = game.Server.GetTable("svr_al_action_list");
        }

        // A research (action type 3, status 0: running; 1 is over) of Agriculture (101) to level 2 under way on the server,
        // ending left seconds from now.
        void ServeResearchAction(long left)
        {
            // The times are built from the client's game clock, so the left seconds count from the
            // moment the action is served.
            long now = TimerManager.GameTime();
            // The three times agree: (now − 100) + (left + 100) = now + left. With now 10000 and
            // left 1800 they are 9900, 1900 and 11800, so a window reading the timer shows
            // 00:30:00 less whatever time has run.
            string action = "{\"" + ACTION_ID + "\":{\"basic\":[" + ACTION_ID + ",1001,1,0,1001,1,0," + (now - 100) + "," + (left + 100) + ","
                + (now + left) + ",3,0,0,0,0,0,0,1,0,1,1,1,1],"
                + "\"name_info\":{\"source\":[\"Aldric\",\"Aldric's Keep\",\"\",\"\"],\"target\":[\"Aldric\",\"Aldric's Keep\",\"\",\"\"]},"
                + "\"param\":{\"id\":101,\"target_lv\":2}}}";
            // Replaces the whole action list with this one action, so any other served action is
            // gone until PutBackActions.
            m_game.Server.PutTable("svr_action_list", JsonNode.Parse(action));
            // Reloads so the client reads the table just put; windows opened after this see the
            // research under way.
            m_game.Reload();
        }

        /// <summary>
        /// Puts both lists back as they were read at construction, undoing ServeResearchAction and
        /// any other change to either list since then, and reloads so the client matches the server
        /// again.
        /// </summary>
        void PutBackActions()
        {
            m_game.Server.PutTable("svr_action_list", m_actions);
            m_game.Server.PutTable("svr_al_action_list", m_al_actions);
            m_game.Reload();
        }

        /// <summary>
        /// Text of a label of that name under a window, found through Program.Labels; null when the
        /// window has no such label, so callers can compare directly or poll until the text
        /// appears.
        /// </summary>
        static string Label(string window, string path_end)
        {
            // FirstOrDefault: when two labels share the name, the first in Program.Labels' order
            // wins.
            UILabel label = Program.Labels(window).FirstOrDefault(l => l.name == path_end);
            return label == null ? null : label.text;
        }

        /// <summary>
        /// Serves Agriculture's research with 1800 s left and opens Research on its list page. The
        /// gem count must equal the player's gems, the progress bar must count down from the served
        /// time, and the Economy tree must mark the tech under research.
        /// </summary>
        [Fact]
        public void ResearchOpensWithTheResearchUnderWayAndTheGems()
        {
            ServeResearchAction(1800);
            // The try/finally closes Research and restores the served actions even when an
            // assertion fails.
            try
            {
                GameObject go = m_game.Open("Research", new System.Collections.Hashtable());
                Assert.NotNull(go);
                // Gems are read from UserData when the assertion runs, so the label must match
                // what the client holds, not a fixed number.
                Assert.Equal(UserData.GetGems().ToString(), Label("Research_uiwindow", "gem_num_desc"));
                // 1800 s is 00:30:00; the pattern also takes 00:29:xx, since seconds pass between
                // serving the action and reading the label.
                Assert.Matches("^00:(29|30):[0-9][0-9]$", Label("Research_uiwindow", "researching_progress_bar"));
                // in its category's tree the tech under research shows its researching status, the techs after it theirs
                Assert.True(UICamera.Click(Shown(go.transform, "[1]research_list_item")));
                // RunUntil runs the player loop until the condition holds or 10 s pass, and
                // returns whether it held; the tree fills over frames after the tap.
                Assert.True(PlayerLoop.RunUntil(() => Shown(go, "tech_name_desc").SequenceEqual(new[] { "Agriculture", "Masonry" }), 10f));
                // [0]tech_item is the first row, Agriculture. Shown returns null for a hidden
                // part, so NotNull proves its researching sprite shows.
                Assert.NotNull(Shown(Shown(go.transform, "[0]tech_item").transform, "researching_sp"));
            }
            finally
            {
                m_game.Close("Research");
                PutBackActions();
            }
        }

        // The tree's "Researching: Agriculture" line opens the research guide (152) over Research, which stays open: its
        // tap area stands over Agriculture's slot, and a tap on it opens Agriculture's detail
        [Fact]
        public void TheLastResearchsLineGuidesToItsTech()
        {
            // 1800 s keeps the research running for the whole test.
            ServeResearchAction(1800);
            try
            {
                GameObject go = m_game.Open("Research", new System.Collections.Hashtable());
                Assert.True(UICamera.Click(Shown(go.transform, "[1]research_list_item")));
                // The line's label shows only once the Economy tree has loaded, so waiting on it
                // also waits for the tree.
                Assert.True(PlayerLoop.RunUntil(() => Shown(go, "last_operate_research_desc").SequenceEqual(new[] { "Researching: Agriculture" }), 10f));
                Assert.True(UICamera.Click(Shown(go.transform, "last_operate_research_status")));
                // The guide's text is the sign that QuestGuide has opened and filled its labels;
                // polling waits through its load.
                Assert.True(PlayerLoop.RunUntil(() => Label("QuestGuide_uiwindow", "new_hand_desc") == "Tap the research to go on with it.", 10f));
                // GetComponentsInChildren(true) also returns inactive parts. The tap area can
                // still be inactive here, and First would throw without it.
                GameObject fake = GameObject.Find("QuestGuide_uiwindow").GetComponentsInChildren<Transform>(true).First(t => t.name == "fake_click_button").gameObject;
                // The tap area counts as placed only once it is active and its BoxCollider has a
                // nonzero size; a collider of zero size could not take the click below.
                Assert.True(PlayerLoop.RunUntil(() => fake.activeInHierarchy && fake.GetComponent<BoxCollider>().size != Vector3.zero, 10f));
                // Research must still be open for the guide to lead into it, unlike the
                // requirement-row guides further down, which close it.
                Assert.True(Program.IsOpen("Research_uiwindow"));
                // The click goes to the guide's tap area, not to Research's own row, and must
                // still land on Agriculture's detail.
                Assert.True(UICamera.Click(fake));
                Assert.True(PlayerLoop.RunUntil(() => Shown(go, "detail_page_title_desc").SequenceEqual(new[] { "Agriculture" }), 10f));
            }
            finally
            {
                // QuestGuide is closed first, as it stands over Research.
                m_game.Close("QuestGuide");
                m_game.Close("Research");
                PutBackActions();
            }
        }

        // The categories of the served research tree show as rows; a tap on Economy opens its tree with its techs' names and
        // levels (Agriculture 1/3, Masonry 0/2), and a tap on Agriculture its detail: its level and the time its next takes;
        // the detail's help button opens HelpInfo on the tech (doc_research, a list indexed by the research id); the detail's
        // back button shows the tree again with each tech once.
        [Fact]
        public void ResearchCategoryAndTechTapsLeadToTheTechsDetail()
        {
            GameObject window = m_game.Open("Research", new System.Collections.Hashtable());
            Assert.NotNull(window);
            try
            {
                // The category rows' name labels, in the order the window lays them out.
                Assert.Equal(new[] { "Economy", "Military" }, Shown(window, "tech_type_meet_name_desc"));
                // [1]research_list_item is the row these tests tap as Economy; [2] is Military.
                Assert.True(UICamera.Click(Shown(window.transform, "[1]research_list_item")));
                // Levels read as current/max: Agriculture 1 of 3, Masonry 0 of 2, in the tree's
                // order.
                Assert.True(PlayerLoop.RunUntil(() => Shown(window, "tech_level_desc").SequenceEqual(new[] { "1/3", "0/2" }), 10f));
                Assert.Equal(new[] { "Agriculture", "Masonry" }, Shown(window, "tech_name_desc"));
                // [0]tech_item is Agriculture, the first tech in the Economy tree.
                Assert.True(UICamera.Click(Shown(window.transform, "[0]tech_item")));
                // time_info is the duration of the next level, 30 minutes for Agriculture's level
                // 2; waiting on it waits for the detail page to fill.
                Assert.True(PlayerLoop.RunUntil(() => Shown(window, "time_info").SequenceEqual(new[] { "00:30:00" }), 10f));
                // Several labels are named desc; one of them must hold the level 1/3.
                Assert.Contains("1/3", Shown(window, "desc"));
                Assert.True(UICamera.Click(Shown(window.transform, "research_help_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("HelpInfo_uiwindow"), 10f));
                // A few frames let HelpInfo fill its labels after it opens; the title is read
                // once, not polled.
                PlayerLoop.RunFrames(5);
                Assert.Equal("Agriculture", Label("HelpInfo_uiwindow", "title"));
                m_game.Close("HelpInfo");
                // Back is pressed by broadcasting the button's action message, as the button
                // would, not by a click.
                MsgManager.Broadcast(MsgHelper.Action("Research", "action_detail_back_btn"), new System.Collections.Hashtable());
                PlayerLoop.RunFrames(10);
                Assert.Equal(new[] { "Agriculture", "Masonry" }, Shown(window, "tech_name_desc"));
            }
            finally
            {
                // HelpInfo is closed again in case an assertion failed while it was open.
                m_game.Close("HelpInfo");
                m_game.Close("Research");
            }
        }

        // Research at once (research_up, key0 2) of Swordsmanship, its gems confirmed: the server keeps the level, and the
        // Military tree shows it 1/3
        [Fact]
        public void ResearchAtOnceRaisesTheTechsLevel()
        {
            // The served research levels, saved so that the instant research can be undone at the
            // end.
            JsonNode research = m_game.Server.GetTable("svr_research");
            GameObject window = m_game.Open("Research", new System.Collections.Hashtable());
            try
            {
                // [2] is the Military row; its tree holds a single tech at 0/3, Swordsmanship.
                Assert.True(UICamera.Click(Shown(window.transform, "[2]research_list_item")));
                Assert.True(PlayerLoop.RunUntil(() => Shown(window, "tech_level_desc").SequenceEqual(new[] { "0/3" }), 10f));
                Assert.True(UICamera.Click(Shown(window.transform, "[0]tech_item")));
                // Frames for the detail page to settle before the instant button's action is
                // broadcast.
                PlayerLoop.RunFrames(10);
                // Researching at once asks for a gem confirmation first; PromptInfo's right button
                // is the confirmation.
                MsgManager.Broadcast(MsgHelper.Action("Research", "action_research_instant_btn"), new System.Collections.Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
                // Requests runs the action and returns the research_up requests sent while it ran;
                // Single fails if none or more than one went out.
                var sent = m_game.Requests("research_up", () => MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new System.Collections.Hashtable())).Single();
                // key1 is the tech id 201 and key2 the target level: a tech at 0/3 researched once
                // goes to 1.
                Assert.Equal(new[] { "2", "201", "1" }, new[] { sent["key0"], sent["key1"], sent["key2"] });
                // The tree shows 1/3 once the answer updates the client's research levels.
                Assert.True(PlayerLoop.RunUntil(() => Shown(window, "tech_level_desc").SequenceEqual(new[] { "1/3" }), 10f));
            }
            finally
            {
                m_game.Close("PromptInfo");
                m_game.Close("Research");
                // PutBack puts back the research table saved before the window opened.
                m_game.PutBack("svr_research", research);
            }
        }

        // Research's list page offers the running research's buttons under the statuses that offer them: none with nothing
        // researched; while one runs its cancel, whose prompt's OK cancels it (action_cancel of its id), and its speed-up;
        // under the free time its free speed-up (free_speed_up); in an alliance its help (al_help_request), then its speed-up
        [Fact]
        public void ResearchsListPageOffersTheRunningResearchsButtonsAsItsStatusSays()
        {
            // The player is saved so that the alliance id set below can be undone.
            JsonNode player = m_game.Server.GetTable("svr_player");
            // The four buttons in the order the assertions expect them; Where keeps this order, so
            // the expected arrays must follow it.
            string[] buttons = { "researching_cancel_btn", "researching_speed_up_btn", "researching_free_btn", "researching_help_btn" };
            GameObject window = m_game.Open("Research", new System.Collections.Hashtable());
            try
            {
                // Part also finds hidden parts, so each button is tested for showing rather than
                // for existing; with no action served, none shows.
                Assert.Empty(buttons.Where(b => Part(window, b).activeInHierarchy));
                m_game.Close("Research");
                // The time left is the free time plus 30 minutes, so the research can't be sped up
                // for free and the paid speed-up shows.
                ServeResearchAction(DataUtil.GetFreeInstantTime() + 1800);
                // Research is reopened after each served change so that its list page reads the
                // new status.
                window = m_game.Open("Research", new System.Collections.Hashtable());
                Assert.Equal(new[] { "researching_cancel_btn", "researching_speed_up_btn" }, buttons.Where(b => Part(window, b).activeInHierarchy));
                Assert.True(UICamera.Click(Part(window, "researching_cancel_btn")));
                // The cancel asks first in the Error window; its recommend_desc is polled until
                // the question shows.
                Assert.True(PlayerLoop.RunUntil(() => Label("Error_uiwindow", "recommend_desc") == "Cancel it now?", 10f));
                // The OK is broadcast to Error as its button would send it; only action_cancel
                // requests sent meanwhile are captured.
                var sent = m_game.Requests("action_cancel", () => MsgManager.Broadcast(MsgHelper.Action("Error", "action_ok_btn"), new System.Collections.Hashtable()));
                Assert.Equal(ACTION_ID.ToString(), sent.Single()["key0"]);
                // Once the cancel is answered, the running research is gone and its cancel button
                // hides.
                Assert.True(PlayerLoop.RunUntil(() => !Part(window, "researching_cancel_btn").activeInHierarchy, 10f));
                m_game.Close("Research");

                // 60 s left is under the free time, so the free speed-up takes the paid one's
                // place.
                ServeResearchAction(60);
                window = m_game.Open("Research", new System.Collections.Hashtable());
                Assert.Equal(new[] { "researching_cancel_btn", "researching_free_btn" }, buttons.Where(b => Part(window, b).activeInHierarchy));
                // The click runs inside Requests so that the free_speed_up request it sends is
                // captured; its key0 must be the action id.
                Assert.Equal(ACTION_ID.ToString(), m_game.Requests("free_speed_up", () => Assert.True(UICamera.Click(Part(window, "researching_free_btn")))).Single()["key0"]);
                m_game.Close("Research");

                // DeepClone leaves the saved player as served for the finally block.
                JsonNode in_alliance = player.DeepClone();
                // A nonzero alliance id puts the player in an alliance, which offers help in place
                // of the paid speed-up until help is asked.
                in_alliance["aid"] = 3001;
                m_game.Server.PutTable("svr_player", in_alliance);
                // Back above the free time, so the help shows where the paid speed-up otherwise
                // would.
                ServeResearchAction(DataUtil.GetFreeInstantTime() + 1800);
                window = m_game.Open("Research", new System.Collections.Hashtable());
                Assert.Equal(new[] { "researching_cancel_btn", "researching_help_btn" }, buttons.Where(b => Part(window, b).activeInHierarchy));
                Assert.Equal(ACTION_ID.ToString(), m_game.Requests("al_help_request", () => Assert.True(UICamera.Click(Part(window, "researching_help_btn")))).Single()["key0"]);
                // After the help request, the help button gives way to the speed-up again; this is
                // polled because the answer arrives over frames.
                Assert.True(PlayerLoop.RunUntil(() => buttons.Where(b => Part(window, b).activeInHierarchy).SequenceEqual(new[] { "researching_cancel_btn", "researching_speed_up_btn" }), 10f));
            }
            finally
            {
                // Error is closed in case the cancel prompt was left open.
                m_game.Close("Error");
                m_game.Close("Research");
                m_game.Server.PutTable("svr_player", player);
                PutBackActions();
            }
        }

        // The detail of the research under way (Agriculture's, opened as MapMonster and ForgePack open it) offers its free
        // speed-up under the free time (free_speed_up of its id) and, in an alliance, its help (al_help_request), not both
        [Fact]
        public void TheDetailOfTheResearchUnderWayOffersItsFreeSpeedUpOrItsHelpAsItsStatusSays()
        {
            JsonNode player = m_game.Server.GetTable("svr_player");
            GameObject window = null;
            try
            {
                ServeResearchAction(60);
                // page_status 2 with tech_id 101 opens Research straight on Agriculture's detail,
                // as its callers open it.
                window = m_game.Open("Research", new System.Collections.Hashtable { { "page_status", 2 }, { "tech_id", 101 } });
                // The detail fills over frames; the free button showing is the sign that it has
                // loaded.
                Assert.True(PlayerLoop.RunUntil(() => Part(window, "research_free_btn").activeInHierarchy, 10f));
                Assert.False(Part(window, "research_help_upgrade_btn").activeInHierarchy || Part(window, "research_speed_up_btn").activeInHierarchy);
                Assert.Equal(ACTION_ID.ToString(), m_game.Requests("free_speed_up", () => Assert.True(UICamera.Click(Part(window, "research_free_btn")))).Single()["key0"]);
                m_game.Close("Research");

                JsonNode in_alliance = player.DeepClone();
                in_alliance["aid"] = 3001;
                m_game.Server.PutTable("svr_player", in_alliance);
                // Above the free time and in the alliance, the help button is the one offered.
                ServeResearchAction(DataUtil.GetFreeInstantTime() + 1800);
                window = m_game.Open("Research", new System.Collections.Hashtable { { "page_status", 2 }, { "tech_id", 101 } });
                Assert.True(PlayerLoop.RunUntil(() => Part(window, "research_help_upgrade_btn").activeInHierarchy, 10f));
                Assert.False(Part(window, "research_free_btn").activeInHierarchy || Part(window, "research_speed_up_btn").activeInHierarchy);
                Assert.Equal(ACTION_ID.ToString(), m_game.Requests("al_help_request", () => Assert.True(UICamera.Click(Part(window, "research_help_upgrade_btn")))).Single()["key0"]);
                // Once help is asked, the detail offers the paid speed-up.
                Assert.True(PlayerLoop.RunUntil(() => Part(window, "research_speed_up_btn").activeInHierarchy, 10f));
            }
            finally
            {
                m_game.Close("Research");
                m_game.Server.PutTable("svr_player", player);
                PutBackActions();
            }
        }

        // The research's speed-up button opens SpeedUp on the running action; it stays open while the action runs
        // (its view checks the action every second and closes once it is over) and shows the time left; it offers the
        // general speed-ups (function 10001) and the research's own (10048).
        [Fact]
        public void SpeedUpOpensFromResearchAndStaysOpenWhileTheActionRuns()
        {
            // The time left is beyond the free time, so the list page shows the paid speed-up
            // button.
            ServeResearchAction(DataUtil.GetFreeInstantTime() + 1800);
            try
            {
                Assert.NotNull(m_game.Open("Research", new System.Collections.Hashtable()));
                // Single over active parts: exactly one shown speed-up button must stand under
                // Research, or the test fails here.
                GameObject speed_up = GameObject.Find("Research_uiwindow").GetComponentsInChildren<Transform>().Single(t => t.name == "researching_speed_up_btn").gameObject;
                Assert.True(UICamera.Click(speed_up));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("SpeedUp_uiwindow"), 10f));
                // A condition that never holds just runs the loop for 3 s. Its result is ignored;
                // the window staying open afterwards is the check.
                PlayerLoop.RunUntil(() => false, 3f);
                Assert.True(Program.IsOpen("SpeedUp_uiwindow"));
                // The pattern takes 00:30:00 to 00:49:59, the range the time left is expected to
                // fall in: free time plus 1800 s, less the seconds run.
                Assert.Contains(Program.Labels("SpeedUp_uiwindow"), l => l.name == "progress_bar" && l.text != null && System.Text.RegularExpressions.Regex.IsMatch(l.text, "^00:(3[0-9]|4[0-9]):[0-9][0-9]$"));
                // Every item row's title label, to check that both speed-up kinds are offered.
                string[] titles = Program.Labels("SpeedUp_uiwindow").Where(l => l.name == "title").Select(l => l.text).ToArray();
                Assert.Contains("Speed Up 5 Min", titles);
                Assert.Contains("Research Speed Up 30 Min", titles);
                m_game.Close("SpeedUp");
                m_game.Close("Research");
            }
            finally
            {
                PutBackActions();
            }
        }

        // The gem cost of the time left after the free minutes: the cheapest mix of the served speed-ups by seconds
        // (function 10001: 60 s for 1, 300 s for 5, 3600 s for 50, 28800 s for 300); other speed-ups don't count.
        [Theory]
        [InlineData(1800, 30)]
        [InlineData(3700, 52)]
        [InlineData(10800, 150)]
        public void SpeedUpCostsTheGemsOfTheTimeLeftAfterTheFreeTime(long beyond_free, int gems)
        {
            // The time left is the free time plus beyond_free, so exactly beyond_free seconds cost
            // gems.
            ServeResearchAction(DataUtil.GetFreeInstantTime() + beyond_free);
            try
            {
                // GetSpeedUpBase reads the client's model of the served action, so the action must
                // be served and reloaded first.
                SpeedUpBase speed_up = SpeedUpModel.GetSpeedUpBase(ACTION_ID);
                Assert.Equal(ACTION_ID, speed_up.m_action_id);
                // 1800 s is six 300 s blocks at 5 gems, 30. 3700 s is 3600 s at 50 plus 100 s as
                // two 60 s blocks at 1, 52. 10800 s is three 3600 s blocks, 150, less than one
                // 28800 s block at 300.
                Assert.Equal(gems, speed_up.m_cost_gem);
                // Above the free time, the speed-up is of the kind paid in gems.
                Assert.Equal((int)SpeedUpType.NormalUseGem, speed_up.m_speedup_type);
            }
            finally
            {
                PutBackActions();
            }
        }
        // Buying in the Shop (its row's buy button, then the gem confirmation) sends item_buy with the item and its price to the server.
        [Fact]
        public void ShopBuySendsTheItemAndItsPriceToTheServer()
        {
            // Opened with no parameters, on the Shop's default tab, whose row [0]normal_item is
            // the item expected as key0 0.
            GameObject shop = m_game.Open("Shop");
            try
            {
                // the row's buy button (under its row, whose name ShopCtl reads) asks to confirm the gems first
                Assert.True(UICamera.Click(shop.GetComponentsInChildren<Transform>().Single(t => t.name == "[0]normal_item").Find("buy_root/buy_btn")));
                // The confirmation opens over the Shop, and its text is checked before confirming.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
                Assert.Equal("Spend gems to buy this item?", Program.Labels("PromptInfo_uiwindow").Single(l => l.name == "info_desc").text);
                // PromptInfo's right button confirms; only item_buy requests sent while it runs
                // are captured.
                var sent = m_game.Requests("item_buy", () => MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new System.Collections.Hashtable()));
                // Assert.Single checks that one request was sent and returns it; key0 is the item
                // 0 and key1 its price 1000.
                Assert.Equal(new[] { "0", "1000" }, new[] { Assert.Single(sent)["key0"], sent[0]["key1"] });
            }
            finally
            {
                m_game.Close("PromptInfo");
                m_game.Close("Shop");
            }
        }
        // The Shop's My items, misc tab: one row for each owned item (the bag's Dimension Door 0, Kingdom Teleport 333,
        // the lord's and the city's rename cards 6 and 8, Knight Tome 1101, Alliance Banner 6001), as the dynamic list
        // places its rows by the item template's height; a rename card's use sends no item_use and opens EditName on the
        // lord's name (6) or the city's (8)
        [Fact]
        public void ShopMyItemsListsEachOwnedItemOnceAndTheRenameCardsOpenEditName()
        {
            GameObject shop = m_game.Open("Shop");
            try
            {
                // My items first, then its misc tab, each given frames to rebuild the list.
                MsgManager.Broadcast(MsgHelper.Action("Shop", "action_my_item_group_btn"), new System.Collections.Hashtable());
                PlayerLoop.RunFrames(10);
                MsgManager.Broadcast(MsgHelper.Action("Shop", "action_misc_group_btn"), new System.Collections.Hashtable());
                PlayerLoop.RunFrames(10);
                // First, not Single: only the misc list's root is needed.
                Transform list = shop.GetComponentsInChildren<Transform>().First(t => t.name == "items_my_normal_list_root");
                // Only direct children count (parent == list), so each row's own parts and the
                // root itself are left out; a row laid out twice would show as a repeated name.
                Assert.Equal(new[] { "[0]normal_item", "[333]normal_item", "[6]normal_item", "[8]normal_item", "[1101]normal_item", "[6001]normal_item" },
                    list.GetComponentsInChildren<Transform>().Where(t => t.parent == list).Select(t => t.name));
                // Two cases in one loop: the lord's card with its title and the lord's name, and
                // the city's card with the city's name; each must prefill EditName.
                foreach (var (row, card, title, name) in new[] { ("[6]normal_item", "Lord Rename Card", "Change Name", "Aldric"), ("[8]normal_item", "City Rename Card", "Change City Name", "Aldric's Keep") })
                {
                    Transform item = list.Find(row);
                    Assert.Equal(card, item.Find("item_name").GetComponent<UILabel>().text);
                    // Requests waits only 0.3 s here, long enough to see that using a rename card
                    // sends no item_use.
                    Assert.Empty(m_game.Requests("item_use", () => Assert.True(UICamera.Click(item.Find("use_root/can_use_status/use_btn").gameObject)), 0.3f));
                    Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("EditName_uiwindow"), 10f));
                    Assert.Equal(title, Label("EditName_uiwindow", "change_name_title"));
                    // The input's label holds the current name the rename starts from.
                    Assert.Equal(name, GameObject.Find("EditName_uiwindow").transform.Find("change_name_input/label").GetComponent<UILabel>().text);
                    // Closed inside the loop so the second card opens a fresh EditName.
                    m_game.Close("EditName");
                }
            }
            finally
            {
                m_game.Close("EditName");
                m_game.Close("Shop");
            }
        }
        // The quests' help button opens HelpInfo on the help text of the quests (doc_help 10): its title and its paragraphs.
        [Fact]
        public void HelpInfoShowsTheServedHelpOfItsSource()
        {
            System.Collections.Hashtable param = new System.Collections.Hashtable();
            // The source type picks which help text HelpInfo shows; TASK is the quests'.
            param.Add("src_type", (int)SRC_TYPE.TASK);
            Assert.NotNull(m_game.Open("HelpInfo", param));
            // All the window's label texts, so the title and paragraphs can be checked without
            // their part names.
            string[] texts = Program.Labels("HelpInfo_uiwindow").Select(l => l.text).ToArray();
            Assert.Contains("Quests", texts);
            Assert.Contains("Complete quests to earn resources and items.", texts);
            Assert.Contains("Collect the reward of a finished quest in the quest list.", texts);
            m_game.Close("HelpInfo");
        }

        // A one-button prompt (as the chat opens it): the default title, the content and the button's label; its button
        // closes it and sends the caller's callback with the caller's parameters (here: open the quests' help).
        [Fact]
        public void PromptInfoShowsItsTextAndItsButtonRunsTheCallback()
        {
            // The parameters the callback is sent with: open HelpInfo on the quests.
            System.Collections.Hashtable help = new System.Collections.Hashtable();
            help.Add("src_type", (int)SRC_TYPE.TASK);
            System.Collections.Hashtable param = new System.Collections.Hashtable();
            // One button, the center one, labelled with DocmData label 16, which is read back as
            // the button's text below.
            param.Add("button_num", 1);
            param.Add("content", "Name your lord first.");
            param.Add("center_btn_lb", DocmData.GetLabel(16));
            // ok_callback is the message PromptInfo broadcasts from its button, here HelpInfo's
            // open action.
            param.Add("ok_callback", MsgHelper.Action("HelpInfo", "action_open"));
            param.Add("call_back_param", help);
            Assert.NotNull(m_game.Open("PromptInfo", param));
            // No title was given, so the default shows.
            Assert.Equal("Notice", Label("PromptInfo_uiwindow", "window_title_desc"));
            Assert.Equal("Name your lord first.", Label("PromptInfo_uiwindow", "info_desc"));
            Assert.Equal("OK", Label("PromptInfo_uiwindow", "center_btn"));
            // Broadcast as the center button would send it.
            MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_center_btn"), new System.Collections.Hashtable());
            // Both must hold at once: the callback opened HelpInfo and the prompt closed itself.
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("HelpInfo_uiwindow") && !Program.IsOpen("PromptInfo_uiwindow"), 10f));
            m_game.Close("HelpInfo");
        }
        // A normal tip (as the free map adds one when a building can't be placed) pops up from the tip queue with its
        // text, and closes itself after its stay time.
        [Fact]
        public void TipPopsUpFromTheQueueAndClosesItselfAfterItsStayTime()
        {
            TipDetail tip = new TipDetail();
            tip.m_content = "You can't place the building here.";
            tip.m_icon_name = DataUtil.GetIconName(ICON_TYPE.ICON_MISSING, 18);
            // Type 1 is the normal tip, the kind that closes itself.
            tip.m_tip_type = 1;
            // The tip goes on TipModel's queue, and the Tip window pops up from it over the next
            // frames.
            TipModel.AddTips(tip);
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Tip_uiwindow"), 10f));
            Assert.Equal("You can't place the building here.", Label("Tip_uiwindow", "content_desc"));
            // Waits out the tip's stay time plus 5 s of slack for it to close itself.
            Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("Tip_uiwindow"), tip.m_stay_time + 5f));
        }
        // The login opens the Effect layer (collect effects, attack warnings) over the Main window; it stays open.
        [Fact]
        public void EffectLayerStandsOpenOverMainAfterTheLogin()
        {
            // WaitForMain returns whether the Main window came up after login; the Effect layer
            // must already be open then.
            Assert.True(m_game.WaitForMain());
            Assert.True(Program.IsOpen("Effect_uiwindow"));
        }

        /// <summary>
        /// The Supply Chest's item id, used in row names and as key0 of the chest requests.
        /// </summary>
        const int CHEST_ID = 3001;

        // Runs act with the chest rewards, the bag and the buffs of the server kept as they were. It starts from a fresh
        // login: once seven windows are loaded, loading one more destroys the inactive ones (WindowManager's pool), and a
        // chest's answer loads RewardShow right after ItemChestDetail, which is still inactive until its open runs.
        void KeepingTheBagAndRewards(System.Action act)
        {
            // The three tables are read after this reload, and they are what the finally puts
            // back, whatever act puts meanwhile.
            m_game.Reload();
            // The tables act may change: the rewards served in answers, the bag's counts and the
            // buffs.
            JsonNode rewards = m_game.Server.GetTable("svr_reward_window_new");
            JsonNode bag = m_game.Server.GetTable("svr_bag");
            JsonNode buff = m_game.Server.GetTable("svr_buff");
            try
            {
                act();
            }
            finally
            {
                m_game.Server.PutTable("svr_reward_window_new", rewards);
                m_game.Server.PutTable("svr_bag", bag);
                m_game.Server.PutTable("svr_buff", buff);
                // Reloads after restoring so the client's bag and buffs match the server again for
                // the next test.
                m_game.Reload();
            }
        }

        /// <summary>
        /// Finds a shown transform of that name anywhere whose ancestors include one named after
        /// the window; returns null when there is none.
        /// </summary>
        static Transform ListItem(string window, string name)
        {
            // FindObjectsOfType returns active objects only, so hidden rows are never found.
            foreach (Transform t in Object.FindObjectsOfType<Transform>())
            {
                // The name test sits in the loop's condition. A transform of another name never
                // climbs; a matching one climbs through its parents until it meets the window, and
                // the first such match is returned.
                for (Transform p = t; t.name == name && p != null; p = p.parent)
                {
                    if (p.name == window)
                    {
                        return t;
                    }
                }
            }
            // Returning null lets callers poll until a row appears, as the Buff test does.
            return null;
        }

        // the part of that name under a window, shown or not
        static GameObject Part(GameObject window, string name)
        {
            // Single with hidden parts included: exactly one part of that name must exist under
            // the window, shown or hidden, or this throws.
            return window.GetComponentsInChildren<Transform>(true).Single(t => t.name == name).gameObject;
        }

        // the part of that name under a row or window that shows (active in the hierarchy)
        static GameObject Shown(Transform root, string name)
        {
            // Active parts only; FirstOrDefault gives the first in hierarchy order, or null when
            // none shows. Tests use it both to find a part and to prove a part hidden.
            return root.GetComponentsInChildren<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
        }

        // the texts of the labels of that name that show under a window
        static string[] Shown(GameObject window, string name)
        {
            // Hidden labels are skipped, so an empty array means that no label of that name shows;
            // the order is the hierarchy's.
            return window.GetComponentsInChildren<UILabel>().Where(l => l.name == name).Select(l => l.text).ToArray();
        }

        /// <summary>
        /// True when the transform or one of its ancestors carries the window's name; used to keep
        /// a search within one window.
        /// </summary>
        static bool Under(Transform t, string window)
        {
            for (Transform p = t; p != null; p = p.parent)
            {
                if (p.name == window)
                {
                    return true;
                }
            }
            return false;
        }

        int CountRequests(string command, string key0)
        {
            // The count runs under the lock on the request list, so it never reads the list
            // mid-change by code holding the same lock.
            lock (m_game.Server.Requests)
            {
                // A null key0 counts every request of the command; otherwise a request needs an
                // equal key0. Tests count before acting and wait for count + 1, so earlier
                // requests don't matter.
                return m_game.Server.Requests.Count(r => r["command"] == command && (key0 == null || (r.ContainsKey("key0") && r["key0"] == key0)));
            }
        }

        // ForgeCompose's soul button opens Get on the chests of types 7 and 5: it lists the served Supply Chest (type 5)
        // with the player's three; without batch opening its use button opens OpenItem, which sends item_use for the chest
        // and lists the rewards the answer carries (svr_reward_window_new: the chest's served contents, 5000 food and two
        // 5-minute speed-ups), a row each, and the two chests left.
        [Fact]
        public void GetListsTheServedChestAndItsUseOpensItWithTheAnsweredRewards()
        {
            KeepingTheBagAndRewards(() =>
            {
                // The buff table is a JSON array indexed by buff id.
                JsonArray buff = m_game.Server.GetTable("svr_buff").AsArray();
                buff[209] = 0;    // no batch opening: OpenItem opens one chest
                // Put, then reload, so the client reads the buff before Get opens.
                m_game.Server.PutTable("svr_buff", buff);
                m_game.Reload();
                System.Collections.Hashtable param = new System.Collections.Hashtable();
                param.Add("chest_type_status", 1);
                // Get opens on chests of types 7 and 5, as ForgeCompose's soul button opens it.
                param.Add("chest_type_list", new System.Collections.Generic.List<int> { 7, 5 });
                // Title from DocmData label 61003, read back below as "Get Souls".
                param.Add("window_title", DocmData.GetLabel(61003));
                Assert.NotNull(m_game.Open("Get", param));
                // The row's name is Util.AddParam's prefix for the chest id followed by
                // matter_list_item; rows in the Shop and Buff are named the same way.
                Transform item = ListItem("Get_uiwindow", Util.AddParam(CHEST_ID) + "matter_list_item");
                Assert.NotNull(item);
                // EndsWith, as the name label may carry text before the chest's name.
                Assert.EndsWith("Supply Chest", item.Find("name_desc").GetComponent<UILabel>().text);
                Assert.Equal("Get Souls", Label("Get_uiwindow", "title"));
                // Counted before the tap; the wait below needs exactly one more.
                int sent = CountRequests("item_use", CHEST_ID.ToString());
                Assert.True(UICamera.Click(Shown(item, "usel_chest_btn")));
                // Both at once: OpenItem opened, and one item_use for the chest went out.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("OpenItem_uiwindow") && CountRequests("item_use", CHEST_ID.ToString()) == sent + 1, 10f));
                // reward_lv shows the food amount once the answer's rewards are listed; Label
                // reads the first such label.
                Assert.True(PlayerLoop.RunUntil(() => Label("OpenItem_uiwindow", "reward_lv") == "* 5000", 10f));
                Transform rows = GameObject.Find("OpenItem_uiwindow/get_moreitem_page/chest_list_root").transform;
                // The list root's direct children that show, each read as its name plus its
                // amount; rows laid out but hidden are left out.
                string[] shown = Enumerable.Range(0, rows.childCount).Select(i => rows.GetChild(i)).Where(r => r.gameObject.activeInHierarchy)
                    .Select(r => r.Find("reward_name").GetComponent<UILabel>().text + " " + r.Find("reward_lv").GetComponent<UILabel>().text).ToArray();
                Assert.Equal(new[] { "Food * 5000", "Speed Up 5 Min * 2" }, shown);
                // Three chests owned, one opened: two left.
                Assert.Equal("Chests left: 2", Label("OpenItem_uiwindow", "chest_left_desc"));
                m_game.Close("OpenItem");
                m_game.Close("Get");
            });
        }

        // With the served batch opening of advanced chests (209: two at once), Get's use of the Supply Chest (function
        // 10031) opens OpenItemMulti, as the Shop's does
        [Fact]
        public void GetsUseOfTheSupplyChestOpensOpenItemMulti()
        {
            KeepingTheBagAndRewards(() =>
            {
                System.Collections.Hashtable param = new System.Collections.Hashtable();
                param.Add("chest_type_status", 1);
                param.Add("chest_type_list", new System.Collections.Generic.List<int> { 7, 5 });
                Assert.NotNull(m_game.Open("Get", param));
                // Finds the Supply Chest's row in Get and taps its use button in one step.
                Assert.True(UICamera.Click(Shown(ListItem("Get_uiwindow", Util.AddParam(CHEST_ID) + "matter_list_item"), "usel_chest_btn")));
                // With the served batch buff left as it is, the use opens OpenItemMulti instead of
                // OpenItem.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("OpenItemMulti_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // The label under open_muti_btn tells how many chests one open takes: 2, by the
                // served buff.
                Assert.Contains(Program.Labels("OpenItemMulti_uiwindow"), l => l.transform.parent.name == "open_muti_btn" && l.text == "Open 2");
                m_game.Close("OpenItemMulti");
                m_game.Close("Get");
            });
        }

        // With no Supply Chest left, Get's buy button opens OpenItem, which buys and opens one (item_buy_and_use) and
        // lists the rewards its answer carries
        [Fact]
        public void GetsBuyOfAChestOpensItWithTheAnsweredRewards()
        {
            KeepingTheBagAndRewards(() =>
            {
                JsonNode bag = m_game.Server.GetTable("svr_bag");
                // With no chest left, the row offers buying instead of using.
                bag["item_list"][CHEST_ID.ToString()] = 0;
                m_game.PutBack("svr_bag", bag);
                System.Collections.Hashtable param = new System.Collections.Hashtable();
                param.Add("chest_type_status", 1);
                param.Add("chest_type_list", new System.Collections.Generic.List<int> { 7, 5 });
                Assert.NotNull(m_game.Open("Get", param));
                Transform item = ListItem("Get_uiwindow", Util.AddParam(CHEST_ID) + "matter_list_item");
                // The buy button both buys and opens, so exactly one item_buy_and_use is sent.
                Assert.Single(m_game.Requests("item_buy_and_use", () => Assert.True(UICamera.Click(Shown(item, "buy_crystal_chest_btn")))));
                // The rewards come from the answer, as for a chest used from the bag.
                Assert.True(PlayerLoop.RunUntil(() => Label("OpenItem_uiwindow", "reward_lv") == "* 5000", 10f));
                m_game.Close("OpenItem");
                m_game.Close("Get");
            });
        }

        // The Shop's use of the bag's Supply Chest, none left, buys and opens one (item_buy_and_use): OpenItem shows the
        // rewards its answer carries
        [Fact]
        public void TheShopsUseOfAChestNoneLeftBuysItAndShowsItsRewards()
        {
            KeepingTheBagAndRewards(() =>
            {
                JsonNode bag = m_game.Server.GetTable("svr_bag");
                bag["item_list"][CHEST_ID.ToString()] = 0;
                m_game.PutBack("svr_bag", bag);
                System.Collections.Hashtable param = new System.Collections.Hashtable();
                param.Add("Tab", (int)ItemButton.TAB_TYPE.MY_ITEM);
                // Opens the Shop on My items with the chest category chosen.
                param.Add("Button", (int)ITEM_CATEGORY.CHEST);
                Assert.NotNull(m_game.Open("Shop", param));
                Transform item = ListItem("Shop_uiwindow", Util.AddParam(CHEST_ID) + "chest_item");
                // With none owned, the use button buys and opens in one request.
                Assert.Single(m_game.Requests("item_buy_and_use", () => Assert.True(UICamera.Click(Shown(item, "use_btn")))));
                Assert.True(PlayerLoop.RunUntil(() => Label("OpenItem_uiwindow", "reward_lv") == "* 5000", 10f));
                m_game.Close("OpenItem");
                m_game.Close("Shop");
            });
        }

        // The Material Chest (3004) bought on the Shop's own chests (item_buy, the gems confirmed) and used from the bag's
        // (item_use): OpenItem lists what the served game_chest gives, which the answer's reward window carries; once it
        // closes, the Shop's my items show the chest no longer owned (OpenItem's call_back, the Shop's refresh)
        [Fact]
        public void TheMaterialChestBoughtAndUsedInTheShopShowsItsContents()
        {
            KeepingTheBagAndRewards(() =>
            {
                // The Material Chest's row name, used both on the Shop's chest tab and in My
                // items.
                string chest = Util.AddParam(3004) + "chest_item";
                GameObject shop = m_game.Open("Shop", new System.Collections.Hashtable());
                // The Shop's own chest tab, where the chest is for sale.
                MsgManager.Broadcast(MsgHelper.Action("Shop", "action_chest_group_btn"), new System.Collections.Hashtable());
                // Waits until the chest's row shows before tapping its buy button.
                Assert.True(PlayerLoop.RunUntil(() => Shown(shop.transform, chest) != null, 10f));
                Assert.True(UICamera.Click(Shown(Shown(shop.transform, chest).transform, "buy_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
                // Confirming the gems sends the buy; Single fails unless exactly one item_buy went
                // out.
                Assert.Single(m_game.Requests("item_buy", () => MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new System.Collections.Hashtable())));
                MsgManager.Broadcast(MsgHelper.Action("Shop", "action_my_item_group_btn"), new System.Collections.Hashtable());
                // My items has rows with use buttons once its list is built.
                Assert.True(PlayerLoop.RunUntil(() => Shown(shop.transform, "use_btn") != null, 10f));
                // A tap on the bought chest's use button sends one item_use.
                Assert.Single(m_game.Requests("item_use", () => Assert.True(UICamera.Click(Shown(Shown(shop.transform, chest).transform, "use_btn")))));
                // Two rewards of 4 each, as the served game_chest gives them, in OpenItem's order.
                Assert.True(PlayerLoop.RunUntil(() => GameFixture.Shown("OpenItem", "reward_lv").SequenceEqual(new[] { "* 4", "* 4" }), 10f));
                Assert.Equal(new[] { "Iron Ore", "Dragon Hide" }, GameFixture.Shown("OpenItem", "reward_name"));
                m_game.Close("OpenItem");
                // OpenItem's close calls back the Shop's refresh; the count is polled until it
                // reads 0.
                Assert.True(PlayerLoop.RunUntil(() => Shown(Shown(shop.transform, chest).transform, "item_num").GetComponent<UILabel>().text == "Own: 0", 10f));
                m_game.Close("Shop");
            });
        }

        // The bag's chests in the Shop (my items, chests): using the Resource Crate (a chest of function 1) sends item_use
        // and, once answered, opens ItemChestDetail on what the crate holds (its served rewards: 2,000 food, 2,000 wood);
        // a tap on a reward opens RewardDialog on it. The second crate opens the closed ItemChestDetail again.
        [Fact]
        public void UsingAChestOfTheBagInTheShopShowsItsContentsInItemChestDetailAndATapOnOneShowsIt()
        {
            KeepingTheBagAndRewards(() =>
            {
                System.Collections.Hashtable param = new System.Collections.Hashtable();
                param.Add("Tab", (int)ItemButton.TAB_TYPE.MY_ITEM);
                param.Add("Button", (int)ITEM_CATEGORY.CHEST);
                Assert.NotNull(m_game.Open("Shop", param));
                // The Resource Crate's row in My items.
                Transform item = ListItem("Shop_uiwindow", Util.AddParam(3002) + "chest_item");
                Assert.NotNull(item);
                // Counted before the tap, as the waits below need an exact increase.
                int sent = CountRequests("item_use", "3002");
                Assert.True(UICamera.Click(Shown(item, "use_btn")));
                // The detail opens only after the answer, so both the window and the extra
                // item_use must hold.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ItemChestDetail_uiwindow") && CountRequests("item_use", "3002") == sent + 1, 10f));
                PlayerLoop.RunFrames(5);
                string[] texts = Program.Labels("ItemChestDetail_uiwindow").Select(l => l.text).ToArray();
                // Two rewards of 2000 each, food and wood.
                Assert.Equal(2, texts.Count(t => t == "x2000"));
                Assert.Contains("Food", texts);
                Assert.Contains("Wood", texts);
                // a tap on a reward's icon opens RewardDialog on that reward (its RewardForm, OnClickHandle)
                Transform icon = Object.FindObjectsOfType<OnClickHandle>().Select(h => h.transform).First(t => Under(t, "ItemChestDetail_uiwindow") && t.GetComponent<RewardForm>() != null);
                Assert.True(UICamera.Click(icon.gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("RewardDialog_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // RewardDialog shows the name of the reward that the tapped icon's RewardForm
                // holds.
                Assert.Equal(icon.GetComponent<RewardForm>().m_reward.m_name, Label("RewardDialog_uiwindow", "item_name"));
                // The description is the name prefixed with "Resource: ", as both rewards are
                // resources.
                Assert.Equal("Resource: " + Label("RewardDialog_uiwindow", "item_name"), Label("RewardDialog_uiwindow", "item_desc"));
                m_game.Close("RewardDialog");
                m_game.Close("ItemChestDetail");
                // The row is found again after the dialogs close; the second use must reopen the
                // ItemChestDetail that was closed.
                Assert.True(UICamera.Click(Shown(ListItem("Shop_uiwindow", Util.AddParam(3002) + "chest_item"), "use_btn")));
                // sent + 2: the first use plus this one.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ItemChestDetail_uiwindow") && CountRequests("item_use", "3002") == sent + 2, 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal(2, Program.Labels("ItemChestDetail_uiwindow").Count(l => l.text == "x2000"));
                m_game.Close("ItemChestDetail");
                m_game.Close("Shop");
            });
        }

        // With the buff of batch opening of advanced chests (209: up to that many at once) the Shop's use of the Supply
        // Chest (three in the bag) opens OpenItemMulti offering as many as the buff allows but no more than the bag holds;
        // opening them sends vip_open_chest for that many and shows what the answer gave in ItemChestDetail (5000 food,
        // two 5-minute speed-ups); the bag holds that many chests fewer.
        [Theory]
        [InlineData(2, 2)]
        [InlineData(5, 3)]
        public void OpenItemMultiOpensAsManyChestsAsTheBuffAllowsAndShowsTheAnsweredRewards(int batch, int opened)
        {
            KeepingTheBagAndRewards(() =>
            {
                JsonArray buff = m_game.Server.GetTable("svr_buff").AsArray();
                // The batch size under test; the bag holds three chests, so the offer is the
                // smaller of the two.
                buff[209] = batch;
                m_game.Server.PutTable("svr_buff", buff);
                m_game.Reload();
                System.Collections.Hashtable param = new System.Collections.Hashtable();
                param.Add("Tab", (int)ItemButton.TAB_TYPE.MY_ITEM);
                param.Add("Button", (int)ITEM_CATEGORY.CHEST);
                Assert.NotNull(m_game.Open("Shop", param));
                Transform item = ListItem("Shop_uiwindow", Util.AddParam(CHEST_ID) + "chest_item");
                Assert.True(UICamera.Click(Shown(item, "use_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("OpenItemMulti_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // With three owned, batch 2 offers Open 2 and batch 5 offers Open 3.
                Assert.Contains(Program.Labels("OpenItemMulti_uiwindow"), l => l.transform.parent.name == "open_muti_btn" && l.text == "Open " + opened);
                int sent = CountRequests("vip_open_chest", CHEST_ID.ToString());
                System.Collections.Hashtable open = new System.Collections.Hashtable();
                // The button goes in the parameters as a click would send it.
                open.Add("button", GameObject.Find("OpenItemMulti_uiwindow").transform.Find("open_muti_btn"));
                MsgManager.Broadcast(MsgHelper.Action("OpenItemMulti", "action_open_muti_btn"), open);
                // ItemChestDetail opens on the answer, and OpenItemMulti closes.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ItemChestDetail_uiwindow") && !Program.IsOpen("OpenItemMulti_uiwindow"), 10f));
                Assert.Equal(sent + 1, CountRequests("vip_open_chest", CHEST_ID.ToString()));
                // key1 carries the number of chests opened.
                Assert.Equal(opened.ToString(), m_game.Server.Requests.Last(r => r["command"] == "vip_open_chest")["key1"]);
                PlayerLoop.RunFrames(5);
                string[] texts = Program.Labels("ItemChestDetail_uiwindow").Select(l => l.text).ToArray();
                Assert.Contains("x5000", texts);
                Assert.Contains("x2", texts);
                // With three owned, 3 − 2 leaves 1 and 3 − 3 leaves 0.
                Assert.Equal(3 - opened, ItemModel.GetItemOwn(CHEST_ID));    // the server took the chests opened off the bag
                m_game.Close("ItemChestDetail");
                m_game.Close("Shop");
            });
        }

        // OpenItemMulti's "Open one" (batch buff 2) sends item_use for one chest and OpenItem shows what the answer gave.
        [Fact]
        public void OpenItemMultisOpenOneShowsTheChestsRewardsInOpenItem()
        {
            KeepingTheBagAndRewards(() =>
            {
                JsonArray buff = m_game.Server.GetTable("svr_buff").AsArray();
                // Batch buff 2 makes the use open OpenItemMulti, whose single open is under test
                // here.
                buff[209] = 2;
                m_game.Server.PutTable("svr_buff", buff);
                m_game.Reload();
                System.Collections.Hashtable param = new System.Collections.Hashtable();
                param.Add("Tab", (int)ItemButton.TAB_TYPE.MY_ITEM);
                param.Add("Button", (int)ITEM_CATEGORY.CHEST);
                Assert.NotNull(m_game.Open("Shop", param));
                Transform item = ListItem("Shop_uiwindow", Util.AddParam(CHEST_ID) + "chest_item");
                Assert.True(UICamera.Click(Shown(item, "use_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("OpenItemMulti_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                int sent = CountRequests("item_use", CHEST_ID.ToString());
                System.Collections.Hashtable open = new System.Collections.Hashtable();
                // The single button is passed as a click would send it.
                open.Add("button", GameObject.Find("OpenItemMulti_uiwindow").transform.Find("open_single_btn"));
                MsgManager.Broadcast(MsgHelper.Action("OpenItemMulti", "action_open_single_btn"), open);
                // A single open leads to OpenItem, not ItemChestDetail, and the multi window
                // closes.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("OpenItem_uiwindow") && !Program.IsOpen("OpenItemMulti_uiwindow"), 10f));
                Assert.Equal(sent + 1, CountRequests("item_use", CHEST_ID.ToString()));
                Assert.True(PlayerLoop.RunUntil(() => Label("OpenItem_uiwindow", "reward_lv") == "* 5000", 10f));
                m_game.Close("OpenItem");
                m_game.Close("Shop");
            });
        }

        // The Shop's use of the dimension door (item 0) opens ItemDimensionDoor on the served provinces (doc_province) of the
        // player's kingdom (doc_world 1), the first chosen; choosing the second and confirming the move (PromptInfo) sends move_city_prepare_new and then
        // move_city_new to that province.
        [Fact]
        public void ItemDimensionDoorListsTheProvincesAndMovesToTheChosenOne()
        {
            // The bag is saved here and put back at the end.
            JsonNode bag = m_game.Server.GetTable("svr_bag");
            System.Collections.Hashtable param = new System.Collections.Hashtable();
            param.Add("callback", MsgHelper.Action("Shop", "action_refresh"));
            System.Collections.Hashtable cparam = new System.Collections.Hashtable();
            cparam.Add("need_re_pos", false);
            // The callback is the Shop's refresh, sent with need_re_pos false, as the Shop's use
            // of the door passes it.
            param.Add("callback_param", cparam);
            Assert.NotNull(m_game.Open("ItemDimensionDoor", param));
            string[] texts = Program.Labels("ItemDimensionDoor_uiwindow").Select(l => l.text).ToArray();
            Assert.Equal("Dimension Door", Label("ItemDimensionDoor_uiwindow", "title_desc"));
            Assert.Contains("North Province of Kingdom of Aldmere", texts);
            Assert.Contains("South Province of Kingdom of Aldmere", texts);
            // Util.AddParam(2) names the second province's row, the south one.
            Transform south = ListItem("ItemDimensionDoor_uiwindow", Util.AddParam(2) + "province_item");
            // Before the tap only the first province is chosen, so the second shows its unselect
            // status.
            Assert.True(south.Find("unselect_status").gameObject.activeInHierarchy);
            Assert.True(UICamera.Click(south.gameObject));
            PlayerLoop.RunFrames(5);
            Assert.True(south.Find("select_status").gameObject.activeInHierarchy);
            int prepared = CountRequests("move_city_prepare_new", null);
            // Counted before submitting, so each request can be checked to have gone out exactly
            // once.
            int moved = CountRequests("move_city_new", null);
            Assert.True(UICamera.Click(ListItem("ItemDimensionDoor_uiwindow", "submit_btn").gameObject));
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
            Assert.Equal("Move your city to the place chosen?", Label("PromptInfo_uiwindow", "info_desc"));
            // The confirm is broadcast to PromptInfo; the prepare request and then the move
            // follow.
            MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new System.Collections.Hashtable());
            // 15 s allows for both round trips, prepare and move.
            Assert.True(PlayerLoop.RunUntil(() => CountRequests("move_city_new", null) == moved + 1, 15f));
            Assert.Equal(prepared + 1, CountRequests("move_city_prepare_new", null));
            // key6 of the move is the chosen province's id, 2.
            Assert.Equal("2", m_game.Server.Requests.Last(r => r["command"] == "move_city_new")["key6"]);
            // The door's window closes after the move.
            Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("ItemDimensionDoor_uiwindow"), 10f));
            m_game.PutBack("svr_bag", bag);
        }

        // The map tile's move button opens Itemlocationshift (move item 1, the Teleport, the tile's coordinates): it shows where
        // the city stands (the served city 125,251 in the player's kingdom) and the gems the move costs (item 1 not owned: its
        // price); coordinates off the map are refused with their error and nothing is sent; the tile's own coordinates (empty
        // land), in the player's own kingdom, move the city there once confirmed (the Teleport is not a kingdom-change item),
        // where the world map then shows its tile, gone from the old place.
        [Fact]
        public void ItemlocationshiftShowsTheCityAndRefusesCoordinatesOffTheMap()
        {
            JsonNode served_city = m_game.Server.GetTable("svr_city_list");
            JsonNode player = m_game.Server.GetTable("svr_player");
            // City, player and map tables are saved, since the move is really sent and the world
            // map is checked afterwards; all three go back at the end.
            JsonNode tiles = m_game.Server.GetTable("svr_map");
            // The player's own kingdom id is passed, so the move stays within the kingdom.
            int svr_id = PlayerModel.GetSelfPlayerDetail().m_svr_id;
            System.Collections.Hashtable param = new System.Collections.Hashtable();
            // The tile tapped, 130,260, whose coordinates prefill the inputs.
            param.Add("default_coord", new Coord(130, 260));
            // Item 1, the Teleport, none of which is owned, so its price shows.
            param.Add("item_id", 1);
            param.Add("svr_id", svr_id);
            param.Add("callback", MsgHelper.Action("WorldmapTile", "action_close"));
            GameObject window = m_game.Open("Itemlocationshift", param);
            Assert.NotNull(window);
            Coord city = CityModel.GetCurrCoord();
            // The served city stands at 125,251, the place the move is from.
            Assert.Equal(new Coord(125, 251), city);
            Assert.Equal("Kingdom #" + svr_id + " X:125 Y:251", Label("Itemlocationshift_uiwindow", "cur_pos"));
            Assert.Equal("Teleport", Label("Itemlocationshift_uiwindow", "title_desc"));
            // Not owned, the Teleport's gem price shows, with a thousands separator.
            Assert.Equal("2,000", Label("Itemlocationshift_uiwindow", "gems_cost_lb"));
            // the tile's coordinates are in the inputs (the kingdom can't be changed for this item); x is typed off the map
            Assert.Equal(new[] { "130", "260" }, new[] { "x_input", "y_input" }.Select(n => Shown(window.transform, n).GetComponent<UIInput>().value).ToArray());
            // 600 is off the map; the input's value is set directly rather than typed.
            Shown(window.transform, "x_input").GetComponent<UIInput>().value = "600";
            int sent = CountRequests("move_city_prepare_new", null);
            Assert.True(UICamera.Click(Shown(window.transform, "buy_submit_btn")));
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
            Assert.Equal("These coordinates are not on the map.", Label("Error_uiwindow", "normal_desc"));
            // Refused coordinates send nothing: the prepare count stays where it was.
            Assert.Equal(sent, CountRequests("move_city_prepare_new", null));
            m_game.Close("Error");

            // Back to the tile's own x, on empty land.
            Shown(window.transform, "x_input").GetComponent<UIInput>().value = "130";
            int moved = CountRequests("move_city_new", null);
            Assert.True(UICamera.Click(Shown(window.transform, "buy_submit_btn")));
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
            MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new System.Collections.Hashtable());
            Assert.True(PlayerLoop.RunUntil(() => CountRequests("move_city_new", null) == moved + 1, 15f));
            var move = m_game.Server.Requests.Last(r => r["command"] == "move_city_new");
            // key0 is the item used, 1.
            Assert.Equal("1", move["key0"]);
            // key5 is the target tile's id as CityModel derives it from the coordinates.
            Assert.Equal(CityModel.CoordToId(new Coord(130, 260)).ToString(), move["key5"]);
            Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("Itemlocationshift_uiwindow"), 10f));
            // The world map is opened to check the tiles the move changed.
            m_game.OpenWorldMap();
            // The city's name shows on the new tile once the map has loaded it.
            Assert.True(PlayerLoop.RunUntil(() => MapModel.GetTile(new Coord(130, 260)).m_tile_name == "Aldric's Keep", 10f));
            // Owner id 0: the old place is empty.
            Assert.Equal(0, MapModel.GetTile(new Coord(125, 251)).m_owner_id);
            // Back to the city before the tables are restored.
            m_game.BackToTheCity();
            m_game.Server.PutTable("svr_map", tiles);
            m_game.Server.PutTable("svr_player", player);
            m_game.PutBack("svr_city_list", served_city);
        }

        // Itemlocationshift as the map tile's move opens it switches its buttons by the bag: the Kingdom Teleport (333, one
        // owned) shows its use button and count; the Teleport (1, none owned) then its buy button and price alone. With one
        // Teleport and no Kingdom Teleport in the bag, the Teleport shows its count and the Kingdom Teleport its own price.
        [Fact]
        public void ItemlocationshiftShowsTheCountOfAnItemOwnedAndThePriceOfOneNot()
        {
            JsonNode bag = m_game.Server.GetTable("svr_bag");
            // Each call closes any open Itemlocationshift first, so every check reads a window
            // built for the given item and kingdom.
            System.Func<int, int, GameObject> open = (item_id, svr_id) =>
            {
                m_game.Close("Itemlocationshift");
                System.Collections.Hashtable param = new System.Collections.Hashtable();
                param.Add("default_coord", new Coord(127, 253));
                param.Add("item_id", item_id);
                param.Add("svr_id", svr_id);
                param.Add("callback", MsgHelper.Action("WorldmapTile", "action_close"));
                return m_game.Open("Itemlocationshift", param);
            };
            try
            {
                // Kingdom Teleport, one owned: its count shows and no price.
                GameObject window = open(333, 2);
                Assert.Equal(new[] { "Owned: 1" }, Shown(window, "own_num_lb"));
                Assert.Empty(Shown(window, "gems_cost_lb"));
                // Teleport, none owned: its price shows.
                window = open(1, 1);
                Assert.Equal(new[] { "2,000" }, Shown(window, "gems_cost_lb"));
                Assert.Empty(Shown(window, "own_num_lb"));
                // Shown returns null for a hidden part, which proves the use button doesn't show.
                Assert.Null(Shown(window.transform, "use_submit_btn"));

                // Parsing the serialized bag gives a separate copy, so the saved bag stays as
                // served.
                JsonNode one = JsonNode.Parse(bag.ToJsonString());
                one["item_list"]["1"] = 1;
                // One Teleport owned, and the Kingdom Teleport taken out of the bag entirely.
                one["item_list"].AsObject().Remove("333");
                m_game.PutBack("svr_bag", one);
                window = open(1, 1);
                Assert.Equal(new[] { "Owned: 1" }, Shown(window, "own_num_lb"));
                Assert.Null(Shown(window.transform, "buy_submit_btn"));
                window = open(333, 2);
                // The Kingdom Teleport's own price, not the Teleport's.
                Assert.Equal(new[] { "3,000" }, Shown(window, "gems_cost_lb"));
                Assert.Empty(Shown(window, "own_num_lb"));
            }
            finally
            {
                m_game.Close("Itemlocationshift");
                m_game.PutBack("svr_bag", bag);
            }
        }

        // The buff info button opens Buff: it lists the shown buffs the player has items for (Gathering Speed: the bag's
        // Gathering Boost has its function); a buff's row opens its detail with those items, and using one sends item_use.
        // Back on the list, the Duke title's row shows its bonus and opens its detail with its bonus and boost alone.
        [Fact]
        public void BuffListsTheServedBuffAndItsDetailUsesItsItem()
        {
            JsonNode bag = m_game.Server.GetTable("svr_bag");
            // Buff opens on its list; rows appear over frames, so the lookups below are polled.
            Assert.NotNull(m_game.Open("Buff"));
            Transform row = null;
            // The row name joins three Util.AddParam prefixes, the last the player's server id;
            // assigning inside the condition keeps the row once it is found.
            Assert.True(PlayerLoop.RunUntil(() => (row = ListItem("Buff_uiwindow", Util.AddParam(3001) + Util.AddParam(0) + Util.AddParam(UserData.GetServerId()) + "buff_normal_list_item")) != null, 10f));
            Assert.Equal("Gathering Speed", row.Find("name_desc").GetComponent<UILabel>().text);
            Assert.True(row.Find("name_desc").gameObject.activeInHierarchy);
            Assert.True(UICamera.Click(row.gameObject));
            Transform item = null;
            // The detail's row for item 3003, the Gathering Boost, which has the buff's function.
            Assert.True(PlayerLoop.RunUntil(() => (item = ListItem("Buff_uiwindow", Util.AddParam(3003) + "buff_items_list_item")) != null, 10f));
            Assert.Equal("Gathering Speed", Label("Buff_uiwindow", "buff_detail_page_title"));
            Assert.EndsWith("Gathering Boost", item.Find("name_desc").GetComponent<UILabel>().text);
            int sent = CountRequests("item_use", "3003");
            Assert.True(UICamera.Click(Shown(item, "item_use_btn")));
            // The use sends item_use for 3003; the wait is for exactly one more than before.
            Assert.True(PlayerLoop.RunUntil(() => CountRequests("item_use", "3003") == sent + 1, 10f));
            // Frames for the answer to land before going back.
            PlayerLoop.RunFrames(10);
            // Back is broadcast as the button would send it.
            MsgManager.Broadcast(MsgHelper.Action("Buff", "action_buff_detail_page_back_btn"), new System.Collections.Hashtable());
            // The Duke title's row, found by the same three-prefix name.
            Assert.True(PlayerLoop.RunUntil(() => (row = ListItem("Buff_uiwindow", Util.AddParam(7001) + Util.AddParam(2) + Util.AddParam(UserData.GetServerId()) + "buff_normal_list_item")) != null, 10f));
            Assert.Equal("Troop attack +10%", row.Find("info_desc").GetComponent<UILabel>().text);
            Assert.True(UICamera.Click(row.gameObject));
            PlayerLoop.RunFrames(10);
            Assert.Equal(new[] { "Troop Attack" }, Shown(GameObject.Find("Buff_uiwindow"), "boost_name_desc"));
            // The title's detail shows its single boost and its bonus.
            Assert.Equal(new[] { "Troop attack +10%" }, Shown(GameObject.Find("Buff_uiwindow"), "info_desc"));
            m_game.Close("Buff");
            m_game.PutBack("svr_bag", bag);
        }

        // The dragon trial's rage button opens GetViolentModel when the rage mode is off: with rage potions (item 835) in
        // the bag it shows how many and its use button sends trial_rage_mode, then closes.
        [Fact]
        public void GetViolentModelShowsTheRagePotionsAndItsUseSendsTheRageMode()
        {
            // The trial is saved outside the helper, since KeepingTheBagAndRewards restores only
            // rewards, bag and buffs.
            JsonNode trial = m_game.Server.GetTable("svr_trial");
            KeepingTheBagAndRewards(() =>
            {
                JsonNode bag = m_game.Server.GetTable("svr_bag");
                // Two rage potions in the bag.
                bag["item_list"]["835"] = 2;
                m_game.Server.PutTable("svr_bag", bag);
                // Reloads so the client reads the two potions before the window opens.
                m_game.Reload();
                GameObject window = m_game.Open("GetViolentModel");
                Assert.NotNull(window);
                Assert.Equal("Owned: 2", Label("GetViolentModel_uiwindow", "own_desc"));
                int sent = CountRequests("trial_rage_mode", null);
                System.Collections.Hashtable click = new System.Collections.Hashtable();
                // The use button is passed in the parameters as a click would send it.
                click.Add("button", window.transform.Find("go_to_use_btn"));
                MsgManager.Broadcast(MsgHelper.Action("GetViolentModel", "action_go_to_use_btn"), click);
                // Both must hold: the rage-mode request went out and the window closed.
                Assert.True(PlayerLoop.RunUntil(() => CountRequests("trial_rage_mode", null) == sent + 1 && !Program.IsOpen("GetViolentModel_uiwindow"), 10f));
            });
            // Put back after the helper has restored the bag and rewards.
            m_game.PutBack("svr_trial", trial, "all_event_get");
        }

        // Confirming the forge's resolve of an equipment (ForgePack's ok on the helm's detail) sends equip_destroy; the
        // materials its answer gives (svr_reward_window_new, got by destroying: two Iron Bars of level 1) pop up in RewardShow.
        [Fact]
        public void RewardShowPopsUpWithTheMaterialsAnEquipmentResolveGave()
        {
            // The equipment table is saved and put back, since the resolve is really sent.
            JsonNode equips = m_game.Server.GetTable("svr_equip");
            KeepingTheBagAndRewards(() =>
            {
                try
                {
                    m_game.Open("ForgePack", new System.Collections.Hashtable { { "status", 0 } });
                    // The row of equipment 40001, the helm.
                    Assert.True(UICamera.Click(ListItem("ForgePack_uiwindow", "[40001]equip_pack_item").gameObject));
                    // quality_title_lb appears once the helm's detail has loaded.
                    Assert.True(PlayerLoop.RunUntil(() => Label("ForgePack_uiwindow", "quality_title_lb") != null, 10f));
                    int sent = CountRequests("equip_destroy", null);
                    // The resolve's ok is broadcast as its confirm would send it.
                    MsgManager.Broadcast(MsgHelper.Action("ForgePack", "action_ok_resolve_equip"), new System.Collections.Hashtable());
                    // 15 s, since RewardShow waits on the destroy's answer.
                    Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("RewardShow_uiwindow"), 15f));
                    Assert.Equal(sent + 1, CountRequests("equip_destroy", null));
                    PlayerLoop.RunFrames(5);
                    // Level, name and count of the one material the answer gave.
                    Assert.Equal("Lv.1 Iron Bar x2", Label("RewardShow_uiwindow", "name_desc"));
                    Assert.Equal("Material", Label("RewardShow_uiwindow", "matter_title_desc"));
                    // The matter page's close button is broadcast, and RewardShow must close.
                    MsgManager.Broadcast(MsgHelper.Action("RewardShow", "action_matter_page_close_btn"), new System.Collections.Hashtable());
                    Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("RewardShow_uiwindow"), 10f));
                }
                finally
                {
                    m_game.Close("ForgePack");
                    // The inner finally restores the equipment even when an assertion fails; the
                    // outer helper then restores bag, rewards and buffs.
                    m_game.Server.PutTable("svr_equip", equips);
                }
            });
        }

        // Resource opened on food as Main's resource bar opens it: every tab's icon shows beside its status, the served
        // Food Pack (100, one in the bag) shows in the food list, a tap on its use button sends item_use for it, and a tap on the
        // stone tab lists the Stone Pack
        [Fact]
        public void ResourceListsTheFoodPackAndItsUseButtonUsesIt()
        {
            // The bag is put back at the end, since the Food Pack is used.
            JsonNode bag = m_game.Server.GetTable("svr_bag");
            System.Collections.Hashtable param = new System.Collections.Hashtable();
            // resource_id 1 opens Resource on food.
            param.Add("resource_id", 1);
            GameObject window = m_game.Open("Resource", param);
            try
            {
                Assert.True(window.transform.Find("btn_group/food_tab/icon_sp").gameObject.activeInHierarchy);
                // Both the food tab's and the iron tab's icons show, not only the chosen tab's.
                Assert.True(window.transform.Find("btn_group/iron_tab/icon_sp").gameObject.activeInHierarchy);
                // The Food Pack's row, named by its two prefixes.
                Transform item = ListItem("Resource_uiwindow", "[100][10]item");
                Assert.Equal(new[] { "Food Pack" }, Shown(window, "title_lb"));
                Assert.Equal(new[] { "You own: 1" }, Shown(window, "own_desc"));
                // The use sends exactly one item_use, with the pack's id 100 as key0.
                var sent = m_game.Requests("item_use", () => Assert.True(UICamera.Click(Shown(item, "use_btn"))));
                Assert.Equal("100", Assert.Single(sent)["key0"]);
                // the stone tab lists the Stone Pack, for sale
                Assert.True(UICamera.Click(window.transform.Find("btn_group/stone_tab").gameObject));
                PlayerLoop.RunFrames(10);
                Assert.Equal(new[] { "Stone Pack" }, Shown(window, "title_lb"));
                // Not owned, the Stone Pack shows its price of 10 gems.
                Assert.Equal(new[] { "10" }, Shown(window, "gem_num"));
            }
            finally
            {
                m_game.Close("Resource");
                m_game.PutBack("svr_bag", bag);
            }
        }

        // A chest's row in the Shop (my items, chests) opens its detail page on what the chest holds (the Resource Crate:
        // 2,000 food and 2,000 wood); Back shows the chests again, the detail's name and rows gone with their page.
        [Fact]
        public void AChestsDetailPageListsWhatItHoldsAndBackLeavesTheList()
        {
            System.Collections.Hashtable param = new System.Collections.Hashtable();
            param.Add("Tab", (int)ItemButton.TAB_TYPE.MY_ITEM);
            param.Add("Button", (int)ITEM_CATEGORY.CHEST);
            GameObject shop = m_game.Open("Shop", param);
            try
            {
                // Tapping the row itself, not its use button, opens the detail page.
                Assert.True(UICamera.Click(ListItem("Shop_uiwindow", Util.AddParam(3002) + "chest_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Shown(shop, "chest_name").SequenceEqual(new[] { "Resource Crate" }), 10f));
                Assert.Equal(new[] { "Food", "Wood" }, Shown(shop, "item_name"));
                // Each reward's total: 2000 of each.
                Assert.Equal(new[] { "x2000", "x2000" }, Shown(shop, "item_total_num"));
                Assert.True(UICamera.Click(Shown(shop.transform, "items_chest_detail_back_btn")));
                // Frames for the page to switch back.
                PlayerLoop.RunFrames(5);
                // No chest name shows once the detail page is gone.
                Assert.Empty(Shown(shop, "chest_name"));
                // The shown item names are the chests again, Supply Chest then Resource Crate; the
                // detail's Food and Wood no longer show.
                Assert.Equal(new[] { "Supply Chest", "Resource Crate" }, Shown(shop, "item_name"));
            }
            finally
            {
                m_game.Close("Shop");
            }
        }

        // The bag's one 5-minute speed-up used in SpeedUp (on a research) turns its row to the buy status: the row shows
        // its price and no more its owned count (own_num_label lies in the use status).
        [Fact]
        public void ASpeedUpUsedUpShowsItsPriceAndNoMoreItsOwnedCount()
        {
            JsonNode bag = m_game.Server.GetTable("svr_bag");
            // A separate copy of the bag with exactly one 5-minute speed-up, item 2.
            JsonNode one = JsonNode.Parse(bag.ToJsonString());
            one["item_list"]["2"] = 1;
            // No reload here: ServeResearchAction below reloads once for both tables.
            m_game.Server.PutTable("svr_bag", one);
            ServeResearchAction(DataUtil.GetFreeInstantTime() + 1800);
            try
            {
                System.Collections.Hashtable param = new System.Collections.Hashtable();
                // SpeedUp is opened straight on the served action.
                param.Add("action_id", ACTION_ID);
                m_game.Open("SpeedUp", param);
                // The row of item 2, the 5-minute speed-up.
                Transform row = ListItem("SpeedUp_uiwindow", Util.AddParam(2) + "speedup_list_item");
                Assert.Equal(new[] { "Owned: 1" }, Shown(row.gameObject, "own_num_label"));
                // Using it sends exactly one item_use.
                Assert.Single(m_game.Requests("item_use", () => Assert.True(UICamera.Click(Shown(row, "use_item_btn")))));
                // With none left, the row shows its price of 5 gems.
                Assert.True(PlayerLoop.RunUntil(() => Shown(row.gameObject, "gem_num_desc").SequenceEqual(new[] { "5" }), 10f));
                Assert.Empty(Shown(row.gameObject, "own_num_label"));
            }
            finally
            {
                m_game.Close("SpeedUp");
                m_game.Server.PutTable("svr_bag", bag);
                PutBackActions();
            }
        }

        // a requirement row's guide button in Research's detail (four levels under the row, whose name the Ctl reads)
        static GameObject RowGuide(GameObject window, string row)
        {
            // The part four levels up is the requirement row, whose name must start with the
            // prefix. Single over shown parts: exactly one shown guide button under such a row, or
            // this throws.
            return window.GetComponentsInChildren<Transform>().Single(t => t.name == "guide_btn" && t.parent.parent.parent.parent.name.StartsWith(row)).gameObject;
        }

        // Research opened on Masonry's detail as MapMonster and ForgePack open it (page_status 2): the guide of its
        // Agriculture Lv.2 row closes Research and opens the research guide (103)
        [Fact]
        public void AResearchRowsGuideOnADetailOpenedByItsCallerOpensTheResearchGuide()
        {
            System.Collections.Hashtable param = new System.Collections.Hashtable();
            param.Add("page_status", 2);
            // page_status 2 with tech 102 opens straight on Masonry's detail.
            param.Add("tech_id", 102);
            GameObject window = m_game.Open("Research", param);
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Shown(window, "detail_page_title_desc").SequenceEqual(new[] { "Masonry" }), 10f));
                // The prefix [8][101] picks the Agriculture Lv.2 requirement row.
                Assert.True(UICamera.Click(RowGuide(window, "[8][101]")));
                Assert.True(PlayerLoop.RunUntil(() => Label("QuestGuide_uiwindow", "new_hand_desc") == "Tap the Academy to research.", 10f));
                // This guide closes Research, unlike the researching line's guide, which leaves it
                // open.
                Assert.False(Program.IsOpen("Research_uiwindow"));
            }
            finally
            {
                m_game.Close("QuestGuide");
                m_game.Close("Research");
            }
        }

        // With 1,200 gold, Agriculture's next level (2,000 gold) lacks it: the gold row's guide opens Resource on gold,
        // its tab showing the 800 missing
        [Fact]
        public void AResourceRowsGuideOpensResourceOnTheResourceLacking()
        {
            JsonNode city = m_game.Server.GetTable("svr_city_list");
            // A copy of the city list with the first resource of the first city set to 1200 gold.
            JsonNode poor = JsonNode.Parse(city.ToJsonString());
            poor[0]["resource"][0] = 1200;
            // PutBack serves the poorer city list; the original goes back in the finally.
            m_game.PutBack("svr_city_list", poor);
            GameObject window = m_game.Open("Research", new System.Collections.Hashtable());
            try
            {
                Assert.True(UICamera.Click(Shown(window.transform, "[1]research_list_item")));
                // Two tech names showing means the Economy tree has loaded.
                Assert.True(PlayerLoop.RunUntil(() => Shown(window, "tech_name_desc").Length == 2, 10f));
                Assert.True(UICamera.Click(Shown(window.transform, "[0]tech_item")));
                Assert.True(PlayerLoop.RunUntil(() => Shown(window, "detail_page_title_desc").SequenceEqual(new[] { "Agriculture" }), 10f));
                // [3][0] starts the gold requirement row's name.
                Assert.True(UICamera.Click(RowGuide(window, "[3][0]")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Resource_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // 2000 needed − 1200 held = 800 missing, shown as -800 on the gold tab's label.
                Assert.Equal("-800", GameObject.Find("Resource_uiwindow").transform.Find("btn_group/gold_tab/tab_selected_bg/Label").GetComponent<UILabel>().text);
            }
            finally
            {
                m_game.Close("Resource");
                m_game.Close("Research");
                m_game.PutBack("svr_city_list", city);
            }
        }

        // Masonry needs the Quarry Lv.3 (by function, type 31; the city's is Lv.2): it offers no research (its research
        // button hidden with its status tab), and its row's guide closes Research and opens the building's upgrade guide (101)
        [Fact]
        public void ABuildingRowsGuideOpensTheUpgradeGuide()
        {
            GameObject window = m_game.Open("Research", new System.Collections.Hashtable());
            try
            {
                Assert.True(UICamera.Click(Shown(window.transform, "[1]research_list_item")));
                Assert.True(PlayerLoop.RunUntil(() => Shown(window, "tech_name_desc").Length == 2, 10f));
                Assert.True(UICamera.Click(Shown(window.transform, "[1]tech_item")));
                Assert.True(PlayerLoop.RunUntil(() => Shown(window, "detail_page_title_desc").SequenceEqual(new[] { "Masonry" }), 10f));
                // Part includes hidden parts, so the research button exists but must not show
                // while the building requirement is unmet.
                Assert.False(Part(window, "research_btn").activeInHierarchy);
                // [31][17] starts the Quarry requirement row's name.
                Assert.True(UICamera.Click(RowGuide(window, "[31][17]")));
                Assert.True(PlayerLoop.RunUntil(() => Label("QuestGuide_uiwindow", "new_hand_desc") == "Tap the building to upgrade it.", 10f));
                // The upgrade guide closes Research.
                Assert.False(Program.IsOpen("Research_uiwindow"));
            }
            finally
            {
                m_game.Close("QuestGuide");
                m_game.Close("Research");
            }
        }

        // Agriculture, whose requirements are met, offers its research: the button sends research_up (key0 0: an action) of
        // Agriculture to level 2
        [Fact]
        public void ATechWhoseRequirementsAreMetSendsItsResearch()
        {
            GameObject window = m_game.Open("Research", new System.Collections.Hashtable());
            try
            {
                Assert.True(UICamera.Click(Shown(window.transform, "[1]research_list_item")));
                Assert.True(PlayerLoop.RunUntil(() => Shown(window, "tech_name_desc").Length == 2, 10f));
                Assert.True(UICamera.Click(Shown(window.transform, "[0]tech_item")));
                Assert.True(PlayerLoop.RunUntil(() => Shown(window, "detail_page_title_desc").SequenceEqual(new[] { "Agriculture" }), 10f));
                // Found with Part, since it is clicked without first waiting for it to show.
                GameObject research = Part(window, "research_btn");
                // Exactly one research_up must go out on the tap.
                var sent = m_game.Requests("research_up", () => Assert.True(UICamera.Click(research))).Single();
                // key0 0 is the plain research, key1 the tech 101, and key2 the target level: a
                // tech at 1/3 goes to 2.
                Assert.Equal(new[] { "0", "101", "2" }, new[] { sent["key0"], sent["key1"], sent["key2"] });
            }
            finally
            {
                m_game.Close("Research");
                // Puts back the action lists read at construction after the research was sent.
                PutBackActions();
            }
        }

        // A mastered tech's detail (Masonry 2/2) hides its requirements, rewards and level buff; the next tech's detail
        // (Agriculture 1/3) shows its own again
        [Fact]
        public void ATechsDetailAfterAMasteredTechsShowsItsRequirementsRewardsAndBuff()
        {
            JsonNode research = m_game.Server.GetTable("svr_research");
            JsonNode mastered = research.DeepClone();
            // A copy of the research levels with Masonry (102) at 2, its maximum.
            mastered["102"] = 2;
            m_game.PutBack("svr_research", mastered);
            GameObject window = m_game.Open("Research", new System.Collections.Hashtable());
            try
            {
                Assert.True(UICamera.Click(Shown(window.transform, "[1]research_list_item")));
                // Masonry shows 2/2 in the tree.
                Assert.True(PlayerLoop.RunUntil(() => Shown(window, "tech_level_desc").SequenceEqual(new[] { "1/3", "2/2" }), 10f));
                Assert.True(UICamera.Click(Shown(window.transform, "[1]tech_item")));
                // A mastered tech's detail shows its max-level status root.
                Assert.True(PlayerLoop.RunUntil(() => Shown(window.transform, "max_level_status_root") != null, 10f));
                // Null from Shown: the requirements are hidden.
                Assert.Null(Shown(window.transform, "require_info_root"));
                MsgManager.Broadcast(MsgHelper.Action("Research", "action_detail_back_btn"), new System.Collections.Hashtable());
                PlayerLoop.RunFrames(10);
                // Back, then Agriculture: its detail must show again what Masonry's hid.
                Assert.True(UICamera.Click(Shown(window.transform, "[0]tech_item")));
                Assert.True(PlayerLoop.RunUntil(() => Shown(window, "time_info").SequenceEqual(new[] { "00:30:00" }), 10f));
                Assert.NotNull(Shown(window.transform, "require_info_root"));
                Assert.NotNull(Shown(window.transform, "reward_info_root"));
                // Agriculture's current level buff.
                Assert.Equal(new[] { "Current: 5%" }, Shown(window, "cur_desc"));
            }
            finally
            {
                m_game.Close("Research");
                m_game.PutBack("svr_research", research);
            }
        }
    }
}
