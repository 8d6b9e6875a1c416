/*
 * Drives the game's alliance windows end to end against one running game and the fixture's server.
 * Each test opens a window through the fixture or broadcasts a button's action, pumps the player
 * loop until the expected window, label or server request appears, then checks what the UI, the
 * client models and the server hold. The game, the player and the server tables carry over from
 * test to test, so each test undoes its changes in a finally block: it closes the windows it may
 * have left open, leaves the alliance it joined or created, and puts back the tables it saved
 * first. Many tests assume the player starts with no alliance, which that cleanup keeps true.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;
using static Game.Tests.GameFixture;

namespace Game.Tests
{
    /// <summary>
    /// xUnit runs the test classes of one collection one after another and never in parallel with
    /// each other, which these tests need, since they all drive a single game, one player and one
    /// server.
    /// </summary>
    [Collection("Game")]
    public class AllianceTests
    {
        /// <summary>
        /// The shared running game. Its server tables, its open windows and the player's alliance
        /// are left from the test before, so every test has to hand them back as it found them.
        /// </summary>
        readonly GameFixture m_game;

        /// <summary>
        /// Static, so it lives for the whole run while xUnit builds a new instance of the class for
        /// every test; the settling in the constructor happens once, before this class's first
        /// test, and not before each one.
        /// </summary>
        static bool s_settled;

        public AllianceTests(GameFixture game)
        {
            m_game = game;
            if (!s_settled)
            {
                // a test of another class may have reloaded the game just before: its login (and the socket it
                // reconnects) finishes after Main shows again, and a request sent meanwhile times out
                m_game.WaitForMain();
                // The condition is never true, so this always pumps the loop for the full 5
                // seconds, giving a pending login and its reconnect time to finish before the
                // first request is sent.
                PlayerLoop.RunUntil(() => false, 5f);
                s_settled = true;
            }
        }

        /// <summary>
        /// Takes the full window object name, with its _uiwindow suffix, and returns the text of
        /// the first label of that name, or null when the window shows none. Several waits below
        /// compare the result with null to tell that a label has not been built yet.
        /// </summary>
        static string Label(string window, string name)
        {
            UILabel label = Program.Labels(window).FirstOrDefault(l => l.name == name);
            return label == null ? null : label.text;
        }

        // The create button's handler sends the three inputs' values.
        static Hashtable CreateInput(string name, string nickname)
        {
            // The keys are the input fields' object names, which the create handler reads from the
            // broadcast's table; the description is the same in every call, as no test checks it.
            Hashtable map = new Hashtable();
            map.Add("create_alliance_name_insert", name);
            map.Add("create_alliance_nickname_insert", nickname);
            map.Add("create_alliance_desc_insert", "We build.");
            return map;
        }

        /// <summary>
        /// Submits the create form and returns the error window's text, closing that window so the
        /// next call waits for a fresh one. RunUntil's result is not checked: when no error shows
        /// within 5 seconds, Label gives null and the caller's equality assert fails on that null.
        /// </summary>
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
            // The true argument includes inactive objects, so callers can assert on a child that
            // is hidden; the search includes the window itself and takes the first match in
            // hierarchy order, and null means nothing of that name exists.
            Transform t = window.GetComponentsInChildren<Transform>(true).FirstOrDefault(c => c.name == name);
            return t == null ? null : t.gameObject;
        }

        // AllianceJoin shows a player who never joined (svr_login.first_al_time 0) the first join's advantages, and its ok
        // closes it; once he has joined (al_join sets first_al_time, the Alliance window's login_get brings it) and left,
        // it shows its normal page
        [Fact]
        public void AllianceJoinShowsTheFirstJoinAdvantagesToAPlayerWhoNeverJoinedAndItsOkCloses()
        {
            // DeepClone gives an independent copy: writing first_al_time on it leaves the saved
            // login node untouched, so the finally block can put the table back exactly as it was
            // served.
            System.Text.Json.Nodes.JsonNode login = m_game.Server.GetTable("svr_login"), never = login.DeepClone();
            never["first_al_time"] = 0;     // as served (another test's join sets it)
            m_game.PutBack("svr_login", never);
            GameObject window = m_game.Open("AllianceJoin", new Hashtable());
            try
            {
                Assert.NotNull(window);
                // Both status roots exist in the window at once; which of the two is active is
                // what tells the first-join page from the normal page.
                Assert.True(Child(window, "first_time_join_alliance_status").activeSelf);
                Assert.False(Child(window, "normal_join_alliance_status").activeSelf);
                MsgManager.Broadcast(MsgHelper.Action("AllianceJoin", "action_ok_btn"), new Hashtable());
                // The ok is broadcast rather than tapped; five frames let the close it starts take
                // effect before IsOpen is read.
                PlayerLoop.RunFrames(5);
                Assert.False(Program.IsOpen("AllianceJoin_uiwindow"));

                // Joining and leaving sets first_al_time on the server, so when the window opens
                // again it has to pick the normal page instead.
                m_game.JoinTheFirstRecommendedAlliance();
                m_game.LeaveTheAlliance();
                window = m_game.Open("AllianceJoin", new Hashtable());
                Assert.True(Child(window, "normal_join_alliance_status").activeSelf);
                Assert.False(Child(window, "first_time_join_alliance_status").activeSelf);
            }
            finally
            {
                // The login table goes back last, after the leave, so it is the final write to
                // that table in this test.
                m_game.Close("AllianceJoin");
                m_game.LeaveTheAlliance();
                m_game.PutBack("svr_login", login);
            }
        }

        // The tip a player sees after leaving the newcomers' alliance: its ok leads to the recommended alliances.
        [Fact]
        public void AllianceNewhandQuitTipOkOpensTheRecommendedAlliances()
        {
            Assert.NotNull(m_game.Open("AllianceNewhandQuitTip", new Hashtable()));
            try
            {
                // The ok passes through other windows before AllianceRecommend; all three are
                // closed in finally, whichever point the test stopped at.
                MsgManager.Broadcast(MsgHelper.Action("AllianceNewhandQuitTip", "action_ok_btn"), new Hashtable());
                // RunUntil returns whether its condition came true in time, so wrapping it in
                // Assert.True turns a timeout into a failure instead of letting the test go on.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceRecommend_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.False(Program.IsOpen("AllianceNewhandQuitTip_uiwindow"));
            }
            finally
            {
                m_game.Close("AllianceNewhandQuitTip");
                m_game.Close("AllianceJoin");
                m_game.Close("AllianceRecommend");
            }
        }

        // AllianceRecommend's more page lists the served alliances; a name searched there lists only the alliances so named.
        // Crown Guard, the throne's holder (Buff lists its Manor Bonus to no player outside it), found so and joined: Alliance
        // shows its manor row (its leader Godfrey is the king) and Buff the Manor Bonus, whose row and detail show its text and,
        // with no throne window opened, the throne's bonuses.
        [Fact]
        public void AllianceSearchListsOnlyTheAlliancesNamed()
        {
            // Saved before the join, because the join adds the player to the served members; the
            // finally block puts the table back after the leave.
            System.Text.Json.Nodes.JsonNode members = m_game.Server.GetTable("al_members");
            // Checked before joining: the Manor Bonus has to appear only through membership in the
            // throne's alliance.
            Assert.DoesNotContain("Manor Bonus", BuffNames());
            GameObject window = m_game.Open("AllianceRecommend", new Hashtable());
            try
            {
                // Exactly one al_list_get must go out for the more button; Single fails on none
                // and on two.
                Assert.Single(m_game.Requests("al_list_get", () => MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_more_btn"), new Hashtable())));
                // The search text is set straight on the input's value, which the search button's
                // handler reads and sends as key1 of its request.
                Child(window, "itme_search_input").GetComponent<UIInput>().value = "silver";
                Assert.Equal("silver", m_game.Requests("al_list_get", () => UICamera.Click(Child(window, "itme_search_btn"))).Single()["key1"]);
                // Only alliance_name_desc labels under the more list's root are read, so the
                // recommended rows elsewhere in the window do not join the list.
                Assert.Equal(new[] { "(SOK)Silver Oaks" }, Child(window, "more_alliance_items_list_root").GetComponentsInChildren<UILabel>()
                    .Where(l => l.name == "alliance_name_desc").Select(l => l.text).ToArray());
                Child(window, "itme_search_input").GetComponent<UIInput>().value = "crown";
                Assert.Equal("crown", m_game.Requests("al_list_get", () => UICamera.Click(Child(window, "itme_search_btn"))).Single()["key1"]);
                // Rows carry the alliance id in brackets before their name; the tap goes to the
                // select area under the row, not to the row itself.
                Assert.True(UICamera.Click(Child(window, "[7001]alliance_more_item").transform.Find("alliance_more_select_click").gameObject));
                // key0 of the al_join request is the selected alliance's id, so 7001 shows that
                // the tapped row is the one selected.
                Assert.Equal("7001", m_game.Requests("al_join", () => MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_request_btn"), new Hashtable())).Single()["key0"]);
                // The manor row reads its position only once the join's answers have reached the
                // Alliance window, so this wait also waits for the join itself.
                Assert.True(PlayerLoop.RunUntil(() => Label("Alliance_uiwindow", "manor_pos_btn") == "K:1 X:250 Y:600", 10f));
                // Its text alone is not enough: the row also has to be shown in the window's
                // hierarchy.
                Assert.True(Program.Labels("Alliance_uiwindow").Single(l => l.name == "manor_pos_btn").gameObject.activeInHierarchy);
                Assert.Equal("Throne of Aldmere", Label("Alliance_uiwindow", "kindom_desc"));
                // Open gives the Buff window, whose row is then looked up by its full bracketed
                // name.
                GameObject manor = Child(m_game.Open("Buff"), "[0][1][1]buff_normal_list_item");
                Assert.Equal("Your alliance holds this kingdom's manor.", manor.transform.Find("info_desc").GetComponent<UILabel>().text);
                // The tap opens the row's detail; ten frames let it lay out before Shown reads the
                // labels shown.
                Assert.True(UICamera.Click(manor));
                PlayerLoop.RunFrames(10);
                Assert.Equal(new[] { "Your alliance holds this kingdom's manor." }, Shown("Buff", "info_desc"));
                // With no throne window opened, the detail still lists the throne's two bonuses.
                Assert.Equal(new[] { "Troop Attack", "Troop Defense" }, Shown("Buff", "boost_name_desc"));
                m_game.Close("Buff");
            }
            finally
            {
                // The leave comes before the members table goes back, so the served members end as
                // they were before the join.
                m_game.LeaveTheAlliance();
                m_game.Server.PutTable("al_members", members);
            }
        }

        // A member of the king's alliance (Crown Guard, joined from its details, as ManorRank opens them) taps Alliance's manor
        // row: ManorMain shows the king and his alliance, and its bonus, title and tax rows open their windows.
        [Fact]
        public void TheKingsAllianceManorRowOpensManorMainWithItsRows()
        {
            System.Text.Json.Nodes.JsonNode members = m_game.Server.GetTable("al_members");
            try
            {
                // JoinCrownGuard joins through the alliance's details; the wait after it covers
                // the join's answers reaching the Alliance window.
                m_game.JoinCrownGuard();
                Assert.True(PlayerLoop.RunUntil(() => Label("Alliance_uiwindow", "manor_pos_btn") == "K:1 X:250 Y:600", 10f));
                Assert.True(UICamera.Click(Child(GameObject.Find("Alliance_uiwindow"), "alliance_manor_item")));
                // ManorMain fills its rows from the server, so the test waits for the king's name
                // rather than reading it at once.
                Assert.True(PlayerLoop.RunUntil(() => Shown("ManorMain", "player_name_desc").SequenceEqual(new[] { "(CRW)Godfrey" }), 10f));
                Assert.Equal(new[] { "Alliance: (CRW)Crown Guard" }, Shown("ManorMain", "desc"));
                Assert.Equal(new[] { "Your alliance holds this manor." }, Shown("ManorMain", "tip_desc"));   // a member's tip (60203), not the king's
                // Each pair is a row of ManorMain and the window its tap opens; two rows lead to
                // ManorTitle.
                foreach (var (row, window) in new[] { ("manor_bonus_item", "ManorBonus"), ("manor_loyola_item", "ManorTitle"), ("manor_traitor_item", "ManorTitle"), ("tax_item", "ManorTax") })
                {
                    Assert.True(UICamera.Click(Child(GameObject.Find("ManorMain_uiwindow"), row)));
                    Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen(window + "_uiwindow"), 10f));
                    // Closing each window before the next row matters: left open, the ManorTitle
                    // opened from the loyalty row would satisfy the traitor row's wait at once.
                    m_game.Close(window);
                }
            }
            finally
            {
                m_game.Close("ManorMain");
                m_game.LeaveTheAlliance();
                m_game.Server.PutTable("al_members", members);
            }
        }

        // the names of the buffs Buff lists
        string[] BuffNames()
        {
            // Waits up to 10 seconds for any name to be filled, then keeps only labels shown in
            // the hierarchy, so hidden rows are not counted; the window is closed again before
            // returning, and on a timeout the names shown by then are returned.
            m_game.Open("Buff");
            PlayerLoop.RunUntil(() => Program.Labels("Buff_uiwindow").Any(l => l.name == "name_desc" && l.text != ""), 10f);
            string[] names = Program.Labels("Buff_uiwindow").Where(l => l.name == "name_desc" && l.gameObject.activeInHierarchy).Select(l => l.text).ToArray();
            m_game.Close("Buff");
            return names;
        }

        // AllianceRecommend picks the first recommended alliance; its join button asks the server to join it, and with
        // the player in it the main Alliance window opens; AllianceLeave's confirm leaves it again, and the server takes him out
        // of its members.
        [Fact]
        public void JoiningTheFirstRecommendedAllianceThenLeavingIt()
        {
            List<string> requests = new List<string>();
            // Server.Log is swapped for one that gathers the logged lines; the saved log is put
            // back in finally so later tests log as before.
            System.Action<string> log = m_game.Server.Log;
            // The lambda and the asserts below take the same lock on the list, so a line logged
            // while the list is read cannot change it under them.
            m_game.Server.Log = s => { lock (requests) requests.Add(s); };
            try
            {
                Assert.NotNull(m_game.Open("AllianceRecommend", new Hashtable()));
                MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_join_alliance_btn"), new Hashtable());
                // 3001 is the first recommended alliance's id; the player's alliance id changes
                // only once the server's answer to the join has been handled.
                Assert.True(PlayerLoop.RunUntil(() => UserData.GetAllianceId() == 3001, 10f));
                Assert.True(AllianceModel.HasJoin());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Alliance_uiwindow"), 10f));
                Assert.False(Program.IsOpen("AllianceRecommend_uiwindow"));
                // the main page shows the served alliance: tag and name, power, leader, members of the limit, language
                PlayerLoop.RunFrames(5);
                Assert.Equal("(IRW)Iron Wolves", Label("Alliance_uiwindow", "alliance_name_lb"));
                // The power shows with thousands separators.
                Assert.Equal("1,850,000", Label("Alliance_uiwindow", "alliance_force_lb"));
                Assert.Equal("Leader: Brenna", Label("Alliance_uiwindow", "alliance_leader_lb"));
                // Members over the limit: the alliance's 4 members of at most 100.
                Assert.Equal("4/100", Label("Alliance_uiwindow", "alliance_member_lb"));
                Assert.Equal("Language: English", Label("Alliance_uiwindow", "language_lb"));

                Assert.NotNull(m_game.Open("AllianceLeave", new Hashtable()));
                // The leave's confirm is broadcast to AllianceLeave's handler instead of a button
                // being tapped.
                MsgManager.Broadcast(MsgHelper.Action("AllianceLeave", "action_confrm_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => UserData.GetAllianceId() == 0, 10f));
                PlayerLoop.RunFrames(10);
                Assert.False(Program.IsOpen("AllianceLeave_uiwindow"));
                Assert.False(Program.IsOpen("Alliance_uiwindow"));
                // After the leave the self alliance is an empty record: its name reads as the
                // empty string, not null.
                Assert.Equal(string.Empty, AllianceModel.GetSelfAlliance().m_name);
                lock (requests)
                {
                    // StartsWith limits the check to the command name, whatever keys follow it on
                    // the logged line.
                    Assert.Contains(requests, r => r.StartsWith("request al_join "));
                    Assert.Contains(requests, r => r.StartsWith("request al_leave "));
                }
                // the server has taken him out of its members too: the alliance's member list no more shows him
                Hashtable alliance = new Hashtable();
                alliance.Add("aid", 3001);
                m_game.Open("AllianceDetails", alliance);
                MsgManager.Broadcast(MsgHelper.Action("AllianceDetails", "action_show_members_btn"), new Hashtable());
                // SequenceEqual checks the order too: the three remaining members, without the
                // player.
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("AllianceMember_uiwindow").Where(l => l.name == "name_desc").Select(l => l.text).SequenceEqual(new[] { "Brenna", "Corliss", "Oswin" }), 10f));
            }
            finally
            {
                m_game.Close("AllianceMember");
                m_game.Close("AllianceDetails");
                m_game.Server.Log = log;
                // Leaves only if the test stopped while still in the alliance, with the same
                // confirm as the test; RunUntil's result is not checked here.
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
            // The test depends on the player starting with no alliance, which every other test's
            // cleanup leaves.
            Assert.Equal(0, UserData.GetAllianceId());
            // Broadcasting the main screen button's action runs its handler as a tap would.
            MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_main_alliance_btn"), new Hashtable());
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceRecommend_uiwindow"), 10f));
                // Without an alliance the button must lead to the recommendations, not to the main
                // Alliance window.
                Assert.False(Program.IsOpen("Alliance_uiwindow"));
            }
            finally
            {
                m_game.Close("AllianceJoin");
                m_game.Close("AllianceRecommend");
                m_game.Close("Alliance");
            }
        }

        [Fact]
        public void AllianceCreateShowsTheLanguageChecksNameAndTagThenSendsTheRequest()
        {
            // Saved before the create, since creating adds the new alliance's members; the finally
            // block puts the table back.
            System.Text.Json.Nodes.JsonNode members = m_game.Server.GetTable("al_members");
            m_game.Open("AllianceCreate", new Hashtable());
            List<string> commands = new List<string>();
            System.Action<string> log = m_game.Server.Log;
            try
            {
                // A language is preselected before the player picks one.
                Assert.Equal("English", Label("AllianceCreate_uiwindow", "select_language_lb"));

                // Each call checks one rule: an empty name, then a name of two letters, then a
                // good name with a two-letter tag.
                Assert.Equal("Please enter a name.", ErrorShownAfter(CreateInput("", "ABC")));
                Assert.Equal("The name is too short or holds characters that can't be used.", ErrorShownAfter(CreateInput("Ab", "ABC")));
                Assert.Equal("The tag must be 3 letters or digits.", ErrorShownAfter(CreateInput("Iron Wolves", "AB")));

                // The log is swapped only now, so the lines gathered are those of the valid form;
                // finally puts the saved log back.
                m_game.Server.Log = s => { lock (commands) commands.Add(s); };
                MsgManager.Broadcast(MsgHelper.Action("AllianceCreate", "action_can_create_btn"), CreateInput("Oak Shields", "OKS"));
                // The lock is taken inside the wait's condition, since the list fills from the
                // server's log while the loop runs.
                Assert.True(PlayerLoop.RunUntil(() => { lock (commands) return commands.Any(c => c.StartsWith("request al_create")); }, 10f));
                PlayerLoop.RunFrames(10);
                Assert.False(Program.IsOpen("AllianceCreate_uiwindow"));
                // the player leads the new alliance: Alliance shows it
                Assert.True(PlayerLoop.RunUntil(() => Label("Alliance_uiwindow", "alliance_name_lb") == "(OKS)Oak Shields", 10f));
                Assert.Equal("Leader: Aldric", Label("Alliance_uiwindow", "alliance_leader_lb"));
                Assert.False(Program.IsOpen("AllianceRecommend_uiwindow"));
                // its members: the leader
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_member_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("AllianceMember_uiwindow").Where(l => l.name == "name_desc").Select(l => l.text).SequenceEqual(new[] { "Aldric" }), 10f));
                // 1001 is the player; position 6 is the top place, the one the leadership tests
                // give the player through alpos 6.
                Assert.Equal(6, AllianceModel.GetAllianceMemberById(1001).m_alliance_position_id);
                // its pages list none of Iron Wolves' rows (Brenna's help and resource requests, the wall, Corliss's report,
                // Brenna's event points): the help and comment pages, the reports, the assistance, the missions (the player's own points)
                m_game.Close("AllianceMember");
                // Each triple names a main page item (its action is action_alliance_ plus the item
                // plus _list_item, e.g. action_alliance_report_list_item), the command it sends
                // and the window whose labels are then searched.
                foreach (var (item, command, window) in new[] { ("help", "login_get", "Alliance"), ("comment", "al_wall_msg_get", "Alliance"),
                    ("report", "al_report_get", "AllianceReports"), ("assistance", "al_assist_get", "AllianceAssistance"), ("mission", "all_event_get", "AllianceMission") })
                {
                    // Only the window's labels are checked afterwards; the list of requests
                    // Requests returns is dropped.
                    m_game.Requests(command, () => MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_alliance_" + item + "_list_item"), new Hashtable()));
                    // Neither of the other alliance's members may appear anywhere in the window's
                    // labels.
                    Assert.DoesNotContain(Program.Labels(window + "_uiwindow"), l => l.text.Contains("Brenna") || l.text.Contains("Corliss"));
                }
                // The mission tab is tapped on the window AllianceMission opened from the loop
                // above.
                Assert.True(UICamera.Click(Child(GameObject.Find("AllianceMission_uiwindow"), "alliance_mission_tab_btn")));
                PlayerLoop.RunFrames(5);
                // Only name labels whose parent's name ends in member_item are the members' rows,
                // so other name labels in the window are left out.
                Assert.Equal(new[] { "Aldric" }, Program.Labels("AllianceMission_uiwindow").Where(l => l.name == "name_desc" && l.transform.parent.name.EndsWith("member_item")).Select(l => l.text));
            }
            finally
            {
                // The members table goes back first; the windows close, the log is restored, and
                // the alliance is left only if the player still has one.
                m_game.Server.PutTable("al_members", members);
                m_game.Close("AllianceMission");
                m_game.Close("AllianceAssistance");
                m_game.Close("AllianceReports");
                m_game.Close("AllianceMember");
                m_game.Server.Log = log;
                if (UserData.GetAllianceId() != 0)
                {
                    MsgManager.Broadcast(MsgHelper.Action("AllianceLeave", "action_confrm_btn"), new Hashtable());
                    PlayerLoop.RunUntil(() => UserData.GetAllianceId() == 0, 10f);
                }
                m_game.Close("AllianceLeave");
                m_game.Close("AllianceJoin");
                m_game.Close("AllianceCreate");
                m_game.Close("AllianceRecommend");
                m_game.Close("Alliance");
            }
        }

        // AllianceCreate's language button opens AllianceSelectLanguage with the languages; an item tapped and confirmed
        // goes back to AllianceCreate, which shows that language's name.
        [Fact]
        public void AllianceSelectLanguageListsTheLanguagesAndItsChoiceShowsInAllianceCreate()
        {
            // Opened with no parameters, as the recommendations' create button would leave it.
            m_game.Open("AllianceCreate", new Hashtable());
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("AllianceCreate", "action_language_change_button"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceSelectLanguage_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                GameObject window = GameObject.Find("AllianceSelectLanguage_uiwindow");
                // Inactive objects are included; the items are found by the name suffix that
                // follows their bracketed index.
                List<Transform> items = window.GetComponentsInChildren<Transform>(true)
                    .Where(t => t.name.EndsWith("]alliance_language_item")).ToList();
                // the list makes the items its panel shows, in the languages' order
                string[] languages = { "English", "Deutsch", "Français", "Português", "Español", "Русский", "中文" };
                // At least three and not seven, since the list makes only the items its panel
                // shows.
                Assert.True(items.Count >= 3);
                foreach (Transform shown in items)
                {
                    // The first bracket value in an item's name is its index into the languages:
                    // the item named with [2] must read Français.
                    int idx = int.Parse(Util.GetParamList(shown.name)[0]);
                    Assert.Equal(languages[idx], shown.GetComponentsInChildren<UILabel>(true).First(l => l.name == "language_lb").text);
                }

                // The item whose name starts with index 2's prefix, the one reading Français.
                Transform item = items.First(t => t.name.StartsWith(Util.AddParam(2)));
                Assert.True(UICamera.Click(item.Find("item_click_btn").gameObject));
                // The tap marks the item as selected before the confirm is broadcast.
                Assert.True(item.Find("selected_bg").gameObject.activeInHierarchy);
                MsgManager.Broadcast(MsgHelper.Action("AllianceSelectLanguage", "action_confrm_btn"), new Hashtable());
                // AllianceCreate names the chosen language otherwise than the list: the item
                // reading Français shows here as French.
                Assert.True(PlayerLoop.RunUntil(() => Label("AllianceCreate_uiwindow", "select_language_lb") == "French", 10f));
                PlayerLoop.RunFrames(5);
                Assert.False(Program.IsOpen("AllianceSelectLanguage_uiwindow"));
            }
            finally
            {
                m_game.Close("AllianceSelectLanguage");
                m_game.Close("AllianceCreate");
            }
        }

        // A tap on another recommended alliance's select button (under its row, whose name AllianceRecommendCtl reads)
        // selects it: its row is marked, and the join button asks to join that one; the server keeps the join: the
        // Alliance window shows Silver Oaks, and its members hold the player.
        [Fact]
        public void AllianceRecommendJoinsTheAllianceTappedOn()
        {
            // Saved before the join, which adds the player to the served members.
            System.Text.Json.Nodes.JsonNode members = m_game.Server.GetTable("al_members");
            try
            {
                GameObject window = m_game.Open("AllianceRecommend", new Hashtable());
                // Single over the active transforms only, so the row must exist exactly once among
                // the shown objects.
                System.Func<string, Transform> row = name => window.GetComponentsInChildren<Transform>().Single(t => t.name == name);
                // The select area sits under the row; the tap goes to it, not to the row.
                Assert.True(UICamera.Click(row("[3002]alliance_recommend_item").Find("alliance_recommend_select_click")));
                PlayerLoop.RunFrames(5);
                Assert.True(row("[3002]alliance_recommend_item").Find("selected_bg").gameObject.activeSelf);
                // Selecting a row clears the mark of the row selected before, here the first
                // recommended alliance's.
                Assert.False(row("[3001]alliance_recommend_item").Find("selected_bg").gameObject.activeSelf);
                var sent = m_game.Requests("al_join", () => MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_join_alliance_btn"), new Hashtable()));
                // Assert.Single returns the one al_join request, whose key0 is the alliance id
                // sent.
                Assert.Equal("3002", Assert.Single(sent)["key0"]);
                Assert.True(PlayerLoop.RunUntil(() => Label("Alliance_uiwindow", "alliance_name_lb") == "(SOK)Silver Oaks", 10f));
                Assert.Equal("Leader: Corwin", Label("Alliance_uiwindow", "alliance_leader_lb"));
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_member_btn"), new Hashtable());
                // Sorted by name before comparing, so the check does not depend on the order the
                // list shows the members in.
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("AllianceMember_uiwindow").Where(l => l.name == "name_desc").Select(l => l.text).OrderBy(n => n)
                    .SequenceEqual(new[] { "Aldric", "Corwin", "Ysolde" }), 10f));
            }
            finally
            {
                m_game.Close("AllianceMember");
                m_game.LeaveTheAlliance();
                m_game.Server.PutTable("al_members", members);
            }
        }

        // As JoiningTheFirstRecommendedAllianceThenLeavingIt does: join from AllianceRecommend (the Alliance window opens)
        // Each member AllianceMember lists (al_members) opens PlayerInfo on that member (his row, as the list shows it)
        [Fact]
        public void EachListedMemberOpensPlayerInfo()
        {
            // Each triple is an alliance id, a member's user id and the name PlayerInfo must show,
            // tag in square brackets.
            foreach (var (aid, uid, name) in new[] { (3001, 2005, "[IRW]Oswin"), (3002, 2007, "[SOK]Ysolde") })
            {
                // The parameters open the member list of the given alliance directly, without the
                // player joining it.
                GameObject window = m_game.Open("AllianceMember", new Hashtable { { "aid", aid }, { "newhand_alliance", false } });
                try
                {
                    // The member's row is named by his user id in brackets before
                    // member_list_item.
                    Assert.True(UICamera.Click(Child(window, Util.AddParam(uid) + "member_list_item")));
                    Assert.True(PlayerLoop.RunUntil(() => Label("PlayerInfo_uiwindow", "name_desc") == name, 10f));
                }
                finally
                {
                    // Both windows close after each pass, so the next alliance's list opens fresh.
                    m_game.Close("PlayerInfo");
                    m_game.Close("AllianceMember");
                }
            }
        }

        // A created alliance's leader: its name and tag changes cost basic factors 52 and 53's gems; its requests page
        // lists Bertram's join request (svr_al_request_list) in a copy of its list's row, whose mail button opens his PlayerInfo
        // and whose approval the server keeps (he joins the members, the list empties), and his member row leads to
        // AllianceManagePosition; its gift page lists no gift (Iron Wolves' are their own)
        [Fact]
        public void ACreatedAlliancesLeaderApprovesAJoinRequest()
        {
            // Both tables are saved first: the approval adds a member and empties the request list
            // on the server.
            System.Text.Json.Nodes.JsonNode members = m_game.Server.GetTable("al_members"), requests = m_game.Server.GetTable("svr_al_request_list");
            m_game.Open("AllianceCreate", new Hashtable());
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("AllianceCreate", "action_can_create_btn"), CreateInput("Oak Shields", "OKS"));
                // Both conditions are needed: the player must manage the alliance and the Alliance
                // window must be open before its buttons are broadcast.
                Assert.True(PlayerLoop.RunUntil(() => AllianceModel.CanManageAlliance() && Program.IsOpen("Alliance_uiwindow"), 10f));
                // Each pair is a change button and the gem price AllianceChangeName must show for
                // it.
                foreach (var (button, price) in new[] { ("action_name_change_btn", "500"), ("action_nickname_change_btn", "300") })
                {
                    MsgManager.Broadcast(MsgHelper.Action("Alliance", button), new Hashtable());
                    // Only an active gem label with the price counts, as the window may hold
                    // hidden ones.
                    Assert.True(PlayerLoop.RunUntil(() => Program.Labels("AllianceChangeName_uiwindow").Any(l => l.name == "gem_lb" && l.gameObject.activeInHierarchy && l.text == price), 10f));
                    // Closed before the next button, so the second wait sees the window opened for
                    // the tag.
                    m_game.Close("AllianceChangeName");
                }

                GameObject window = GameObject.Find("Alliance_uiwindow");
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_alliance_request_btn"), new Hashtable());
                // The request row is named by the requester's id and name in brackets; Child gives
                // null until the list is built.
                Assert.True(PlayerLoop.RunUntil(() => Child(window, "[1002][Bertram]alliance_apply_item") != null, 10f));
                // The first child of the list root keeps the bare template name, so the shown rows
                // are copies made beside it.
                Assert.Equal("alliance_apply_item", Child(window, "request_list_root").transform.GetChild(0).name);   // the list's own row
                // The mail button sits under the request row; its tap opens the requester's
                // PlayerInfo.
                Assert.True(UICamera.Click(Child(Child(window, "[1002][Bertram]alliance_apply_item"), "apply_mail_btn")));   // its mail button: his PlayerInfo
                Assert.True(PlayerLoop.RunUntil(() => Label("PlayerInfo_uiwindow", "name_desc") == "Bertram", 10f));
                // The broadcast carries the row's transform as button, which selects that request
                // before approve is broadcast.
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action__d__d_alliance_apply_item"), new Hashtable { { "button", Child(window, "[1002][Bertram]alliance_apply_item").transform } });
                Assert.Equal("1002", m_game.Requests("al_allow_join", () => MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_approve_btn"), new Hashtable())).Single()["key0"]);
                // Both the model's list and the row must clear; the row stays in the hierarchy,
                // inactive, so Child still finds it.
                Assert.True(PlayerLoop.RunUntil(() => AllianceModel.GetAllianceApplyList().Count == 0 && !Child(window, "[1002][Bertram]alliance_apply_item").activeInHierarchy, 10f));

                // 3100 is the created alliance's id; its member list now holds the approved
                // member.
                GameObject list = m_game.Open("AllianceMember", new Hashtable { { "aid", 3100 }, { "newhand_alliance", false } });
                Assert.True(UICamera.Click(Child(list, Util.AddParam(1002) + "member_list_item")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceMemberDialog_uiwindow"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("AllianceMemberDialog", "action_manage_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceManagePosition_uiwindow"), 10f));
                // NotEmpty rather than Single, so the check does not depend on how many
                // al_gift_get the gift button sends.
                Assert.NotEmpty(m_game.Requests("al_gift_get", () => MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_gift_btn"), new Hashtable())));
                // A new alliance's gift bar starts at level 0 with 0 of 1,000 points.
                Assert.True(PlayerLoop.RunUntil(() => Label("Alliance_uiwindow", "alliance_gift_progress_bar") == "Gift Lv.0: 0/1,000", 10f));
                // Neither gift title label may exist, as the new alliance has no gift.
                Assert.DoesNotContain(Program.Labels("Alliance_uiwindow"), l => l.name == "gift_title_lb" || l.name == "mission_gift_title_lb");
            }
            finally
            {
                m_game.Close("PlayerInfo");
                m_game.Close("AllianceManagePosition");
                m_game.Close("AllianceMemberDialog");
                m_game.Close("AllianceMember");
                m_game.Close("AllianceChangeName");
                m_game.Close("AllianceCreate");
                m_game.LeaveTheAlliance();
                m_game.Server.PutTable("al_members", members);
                m_game.PutBack("svr_al_request_list", requests);
            }
        }

        // The main page's comment button asks for the alliance's wall (al_wall_msg_get) and shows the served messages
        // under the page's title
        [Fact]
        public void AlliancesCommentPageShowsTheWallsMessages()
        {
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                // Nothing marks when the refresh ends, so the loop runs a fixed two seconds
                // instead of waiting on a condition.
                PlayerLoop.Run(2f);   // the join's answers refresh the main page first
                // Transform.Find takes the path from the window down to the item.
                Transform button = GameObject.Find("Alliance_uiwindow").transform.Find("alliance_main_page/alliance_comment_list_item");
                Assert.True(UICamera.Click(button.gameObject));
                // Label gives null until a content label exists, so this waits for the wall's
                // first message to be built.
                Assert.True(PlayerLoop.RunUntil(() => Label("Alliance_uiwindow", "content_lb") != null, 10f));
                Assert.Equal("Comments", Label("Alliance_uiwindow", "alliance_comment_page_title"));
                // One name label per message, in the order served.
                Assert.Equal(new[] { "Brenna", "Corliss" }, Program.Labels("Alliance_uiwindow").Where(l => l.name == "champion_name_desc").Select(l => l.text));
                Assert.Equal("Welcome to the Iron Wolves! Ask for help on every build.", Label("Alliance_uiwindow", "content_lb"));
            }
            finally
            {
                m_game.LeaveTheAlliance();
            }
        }

        // A member's alliance chat (Chat as Main's alliance chat button opens it, status 1) sends the line typed in the
        // footer its view shows there (the world one; the alliance footer stays hidden) as an alliance line (type 1: the
        // group list), which the chat shows; an empty line is not sent
        [Fact]
        public void AMembersAllianceChatLineIsSentAndShown()
        {
            // The chat table is saved, since the line sent here is stored in it.
            System.Text.Json.Nodes.JsonNode chat = m_game.Server.GetTable("svr_chat");
            m_game.JoinTheFirstRecommendedAlliance();
            // status world_map opens Chat as Main's alliance chat button does.
            GameObject window = m_game.Open("Chat", new Hashtable { { "status", (int)MainScene.world_map } });
            try
            {
                UIInput input = Child(window, "world_input").GetComponent<UIInput>();
                // Only spaces: the send must be refused, so after ten frames the server's group
                // list is still empty.
                input.value = "   ";
                Assert.True(UICamera.Click(Child(window, "world_send_btn")));
                PlayerLoop.RunFrames(10);
                Assert.Empty(m_game.Server.GetTable("svr_chat")["group_list"].AsArray());
                input.value = "Hail, wolves";
                Assert.True(UICamera.Click(Child(window, "world_send_btn")));
                // The group list is where the server keeps alliance lines; it gains exactly one
                // entry.
                Assert.True(PlayerLoop.RunUntil(() => m_game.Server.GetTable("svr_chat")["group_list"].AsArray().Count == 1, 10f));
                // Index 3 of the stored entry holds the line's text.
                Assert.Equal("Hail, wolves", (string)m_game.Server.GetTable("svr_chat")["group_list"][0][3]);
                Assert.Contains(Program.Labels("Chat_uiwindow"), l => l.name == "msg_desc" && l.text.Contains("Hail, wolves"));
            }
            finally
            {
                m_game.Close("Chat");
                m_game.LeaveTheAlliance();
                m_game.Server.PutTable("svr_chat", chat);
            }
        }

        // A member's leave from the manage page (its leave button, the prompt's OK) runs to its end: the window closes with its
        // tween, the leave's callback tells the game (system action_alliance_leave), and Chat's alliance tab, in the next
        // alliance, lists none of the old one's lines
        [Fact]
        public void LeavingFromTheManagePageClearsTheOldAlliancesChatLines()
        {
            System.Text.Json.Nodes.JsonNode chat = m_game.Server.GetTable("svr_chat");
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                // A line is first posted in the first alliance, so there is one that must not
                // reach the next alliance's chat.
                GameObject window = m_game.Open("Chat", new Hashtable { { "status", (int)MainScene.world_map } });
                Child(window, "world_input").GetComponent<UIInput>().value = "Hail, wolves";
                Assert.True(UICamera.Click(Child(window, "world_send_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("Chat_uiwindow").Any(l => l.name == "msg_desc" && l.text.Contains("Hail, wolves")), 10f));
                m_game.Close("Chat");
                // The manage page is reached by broadcast; its leave button raises PromptInfo,
                // whose right button confirms.
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_manage_btn"), new Hashtable());
                PlayerLoop.RunFrames(5);
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_leave_alliance_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 5f));
                MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => UserData.GetAllianceId() == 0, 10f));
                // Thirty frames for the window's close tween and the leave's callback to run
                // before the next join.
                PlayerLoop.RunFrames(30);
                // JoinCrownGuard leaves Alliance and AllianceDetails open; both are closed before
                // Chat opens.
                m_game.JoinCrownGuard();
                m_game.Close("Alliance");
                m_game.Close("AllianceDetails");
                m_game.Open("Chat", new Hashtable { { "status", (int)MainScene.world_map } });
                // One second for the chat to load its lines before the old line is looked for.
                PlayerLoop.Run(1f);
                Assert.DoesNotContain(Program.Labels("Chat_uiwindow"), l => l.name == "msg_desc" && l.text.Contains("Hail, wolves"));
            }
            finally
            {
                m_game.Close("Chat");
                m_game.Close("PromptInfo");
                m_game.LeaveTheAlliance();
                m_game.Server.PutTable("svr_chat", chat);
            }
        }

        // The main page's gift button asks for the alliance's gifts (al_gift_get) and lists the served ones: an unopened
        // gift by its name with its time left, an opened mission gift with what it gave and its points
        [Fact]
        public void AlliancesGiftPageListsTheServedGifts()
        {
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                // The main page has to finish its refresh before the gift button is broadcast.
                PlayerLoop.Run(2f);   // the join's answers refresh the main page first
                Assert.NotEmpty(m_game.Requests("al_gift_get", () => MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_gift_btn"), new Hashtable())));
                GameObject window = GameObject.Find("Alliance_uiwindow");
                // Rows are named by the gift id and a second bracket value; the test waits for the
                // last row it reads.
                Assert.True(PlayerLoop.RunUntil(() => Child(window, "[9102][2]alliance_gift_item") != null, 10f));
                Transform unopened = Child(window, "[9101][0]alliance_gift_item").transform;
                Assert.Equal("Merchant's Gift", unopened.Find("gift_description_info/other_gift_tab_status/gift_title_lb").GetComponent<UILabel>().text);
                // Time left reads as days, then hours, minutes and seconds, e.g. 3d 04:05:06.
                Assert.Matches(@"^\d+d \d\d:\d\d:\d\d$", unopened.Find("alliance_gift_list_open_status/gift_open_status/time_left").GetComponent<UILabel>().text);   // till 1900000000
                Transform opened = Child(window, "[9102][2]alliance_gift_item").transform;
                // Child finds inactive rows too, so being shown is asserted apart.
                Assert.True(opened.gameObject.activeInHierarchy);
                Assert.Equal("Mission Gift", opened.Find("gift_description_info/mission_gift_tab_status/mission_gift_title_lb").GetComponent<UILabel>().text);
                Assert.Equal("Food x5000", opened.Find("alliance_gift_list_clear_status/gift_reward_lb").GetComponent<UILabel>().text);
                Assert.Equal("Gift points: 150", opened.Find("alliance_gift_list_clear_status/gift_point_lb").GetComponent<UILabel>().text);
            }
            finally
            {
                m_game.LeaveTheAlliance();
            }
        }

        // A gift row's open and clear buttons (five and three levels under the row, as AllianceCtl reads its name) send
        // their gift; the opened gift shows what it gave (its served reward); the expired gift shows its reward and its
        // own clear button (five levels under the row) sends it.
        [Fact]
        public void AGiftRowsOpenAndClearButtonsSendTheirGift()
        {
            // Saved first: opening and clearing gifts change the alliance's served gifts.
            System.Text.Json.Nodes.JsonNode alliance = m_game.Server.GetTable("svr_alliance");
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                // Two seconds for the join's answers to refresh the main page before its gift
                // button is used.
                PlayerLoop.Run(2f);
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_gift_btn"), new Hashtable());
                GameObject window = GameObject.Find("Alliance_uiwindow");
                Assert.True(PlayerLoop.RunUntil(() => Child(window, "[9102][2]alliance_gift_item") != null, 10f));
                // The open button lies levels below the row; Child finds it by name at any depth.
                GameObject open = Child(Child(window, "[9101][0]alliance_gift_item"), "alliance_gift_open_btn");
                // Assert.True inside the action makes a missed tap fail the test; Assert.Single
                // then requires exactly one al_gift_open, whose key0 is the gift id.
                Assert.Equal("9101", Assert.Single(m_game.Requests("al_gift_open", () => Assert.True(UICamera.Click(open))))["key0"]);
                // After the open, the row's reward label shows what the server gave for that gift.
                Assert.True(PlayerLoop.RunUntil(() => Child(Child(window, "[9101][0]alliance_gift_item"), "gift_reward_lb").GetComponent<UILabel>().text == "Wood x3000", 10f));
                GameObject clear = Child(Child(window, "[9102][2]alliance_gift_item"), "alliance_gift_clear_btn");
                Assert.Equal("9102", Assert.Single(m_game.Requests("al_gift_clear", () => Assert.True(UICamera.Click(clear))))["key0"]);
                // The expired gift's own status root holds both its reward and its own clear
                // button.
                GameObject expired = Child(Child(window, "[9103][1]alliance_gift_item"), "gift_expired_status");
                Assert.Equal("Food x2000", Child(expired, "gift_reward_lb").GetComponent<UILabel>().text);
                Assert.Equal("9103", Assert.Single(m_game.Requests("al_gift_clear", () => Assert.True(UICamera.Click(Child(expired, "gift_expired_btn")))))["key0"]);
            }
            finally
            {
                m_game.LeaveTheAlliance();
                m_game.PutBack("svr_alliance", alliance);
            }
        }

        // The consulate's reinforce button opens the member list of the player's alliance: it asks the server for the
        // members and shows them under their positions, highest position first, then by power.
        [Fact]
        public void AllianceMemberShowsTheServedMembersByPositionThenPower()
        {
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                Hashtable param = new Hashtable();
                param.Add("aid", 3001);
                param.Add("newhand_alliance", false);
                // Opened directly with the alliance id and the newhand flag off.
                GameObject window = m_game.Open("AllianceMember", param);
                Assert.NotNull(window);
                PlayerLoop.RunFrames(10);
                // the list shows the positions' titles and under each its members, from the top (the panel shows the first ones)
                List<UILabel> labels = window.GetComponentsInChildren<UILabel>(false).OrderByDescending(l => l.transform.position.y).ToList();
                Assert.Equal("Leader", labels.First(l => l.name == "pos_desc").text);
                // population is the position's count over its limit: one leader of one.
                Assert.Equal("1/1", labels.First(l => l.name == "population").text);
                Assert.Equal("Brenna", labels.First(l => l.name == "name_desc").text);
                Assert.Equal("Power: 640,000", labels.First(l => l.name == "force_desc").text);

                // members go by position then power, or by loyalty when the list is sorted so; a search keeps the names holding it
                Assert.Equal(new[] { "Brenna", "Corliss", "Oswin", "Aldric" }, AllianceModel.GetAllianceMemberList().Select(m => m.m_user_name));
                // Sort 1 orders by loyalty, which swaps the last two members.
                Assert.Equal(new[] { "Brenna", "Corliss", "Aldric", "Oswin" }, AllianceModel.GetAllianceMemberList(1).Select(m => m.m_user_name));
                // The search ignores case: osw finds Oswin.
                Assert.Equal(new[] { "Oswin" }, AllianceModel.GetAllianceMemberList(0, "osw").Select(m => m.m_user_name));
            }
            finally
            {
                m_game.Close("AllianceMember");
                m_game.LeaveTheAlliance();
            }
        }

        // The main page's notice button opens AllianceNoticeBoard with the served notice; saving a new one sends it, and
        // on closing, the main page shows it.
        [Fact]
        public void AllianceNoticeBoardShowsTheNoticeAndASavedOneShowsOnTheMainPage()
        {
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_edit_notice_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceNoticeBoard_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // The board shows the notice the server served for the alliance.
                Assert.Equal("Rally at the river at 20:00.", Label("AllianceNoticeBoard_uiwindow", "alliance_desc_lb"));

                // The save handler reads the notice from the input named itme_text_box, passed
                // here in the broadcast's table.
                Hashtable input = new Hashtable();
                input.Add("itme_text_box", "Gather at dawn.");
                MsgManager.Broadcast(MsgHelper.Action("AllianceNoticeBoard", "action_desc_save_button"), input);
                // The self alliance's notice changes only once the save's answer has been handled.
                Assert.True(PlayerLoop.RunUntil(() => AllianceModel.GetSelfAlliance().m_notice == "Gather at dawn.", 10f));
                m_game.Close("AllianceNoticeBoard");
                // The main page shows the new notice after the board is closed.
                Assert.True(PlayerLoop.RunUntil(() => Label("Alliance_uiwindow", "alliance_notice_desc") == "Gather at dawn.", 10f));
            }
            finally
            {
                m_game.Close("AllianceNoticeBoard");
                m_game.LeaveTheAlliance();
            }
        }

        // A leader's notice board: its edit button and its editing buttons (save, cancel) switch as one group under a
        // parent of their own, so the rest of the page stays shown; save sends the notice typed.
        [Fact]
        public void AllianceNoticeBoardSwitchesItsEditButtonsAndSavesTheTypedNotice()
        {
            m_game.Open("AllianceCreate", new Hashtable());
            try
            {
                // The player creates and so leads the alliance, which the edit buttons need.
                MsgManager.Broadcast(MsgHelper.Action("AllianceCreate", "action_can_create_btn"), CreateInput("Oak Shields", "OKS"));
                Assert.True(PlayerLoop.RunUntil(() => AllianceModel.CanManageAlliance() && Program.IsOpen("Alliance_uiwindow"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_edit_notice_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceNoticeBoard_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                GameObject window = GameObject.Find("AllianceNoticeBoard_uiwindow");
                // Three objects: the text box, the edit button and edit_partent, the parent of the
                // save and cancel buttons.
                GameObject text_box = Child(window, "itme_text_box"), edit = Child(window, "desc_edit_button"), editing = Child(window, "edit_partent");
                Assert.True(edit.activeInHierarchy && text_box.activeInHierarchy);
                // Before editing, the editing group is hidden while the text box stays shown.
                Assert.False(editing.activeInHierarchy);

                // A real tap on edit rather than a broadcast, so the button's own handler switches
                // the groups.
                Assert.True(UICamera.Click(edit));
                PlayerLoop.RunFrames(5);
                // Editing shows the group and keeps the text box; only the edit button hides.
                Assert.True(editing.activeInHierarchy && text_box.activeInHierarchy);
                Assert.False(edit.activeInHierarchy);
                UIInput input = text_box.GetComponent<UIInput>();
                input.value = "Gather at dawn.";
                // Submit commits the typed value before save is tapped.
                input.Submit();
                List<Dictionary<string, string>> sent = m_game.Requests("al_notice_change", () => UICamera.Click(Child(window, "desc_save_button")));
                // The notice goes out as key0 of al_notice_change.
                Assert.Equal("Gather at dawn.", Assert.Single(sent)["key0"]);
            }
            finally
            {
                m_game.Close("AllianceNoticeBoard");
                m_game.Close("AllianceCreate");
                m_game.LeaveTheAlliance();
            }
        }

        // The description button opens AllianceDescription with the served description; a saved one is sent and shown.
        [Fact]
        public void AllianceDescriptionShowsTheDescriptionAndSavesANewOne()
        {
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_alliance_description_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceDescription_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // The window shows the served description.
                Assert.Equal("Active every day, all welcome.", Label("AllianceDescription_uiwindow", "display_desc"));

                // The save handler takes the text from the broadcast's table under the name
                // alliance_desc_lb.
                Hashtable input = new Hashtable();
                input.Add("alliance_desc_lb", "Builders first.");
                MsgManager.Broadcast(MsgHelper.Action("AllianceDescription", "action_desc_save_button"), input);
                Assert.True(PlayerLoop.RunUntil(() => Label("AllianceDescription_uiwindow", "display_desc") == "Builders first.", 10f));
            }
            finally
            {
                m_game.Close("AllianceDescription");
                m_game.LeaveTheAlliance();
            }
        }

        // The comment page's send button opens PostNotice: a typed text shows on the input's label, counts against its
        // limit and enables send, whose form sends it to the alliance's wall; the wall then shows it under the player's name.
        [Fact]
        public void PostNoticeSendsTheTypedTextToTheWall()
        {
            // Saved first, since the send adds a message to the served wall.
            System.Text.Json.Nodes.JsonNode wall = m_game.Server.GetTable("svr_wall_msg");
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                PlayerLoop.Run(2f);   // the join's answers refresh the main page first; the send button is on the comment page
                Assert.True(UICamera.Click(GameObject.Find("Alliance_uiwindow").transform.Find("alliance_main_page/alliance_comment_list_item").gameObject));
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_comment_send_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PostNotice_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Transform window = GameObject.Find("PostNotice_uiwindow").transform;
                // Setting the input's value is what updates the count label checked next.
                window.Find("alliancedescription_scroll_view/text_box").GetComponent<UIInput>().value = "Meet at the wall.";
                // The count in white color markup: Meet at the wall. is 17 characters of the 500
                // allowed.
                Assert.Equal("[FFFFFF]17/500[-]", Label("PostNotice_uiwindow", "text_desc"));
                // With text typed, the send button is shown.
                Assert.True(window.Find("send_btn").gameObject.activeSelf);
                List<Dictionary<string, string>> sent = m_game.Requests("al_wall_msg_add", () => UICamera.Click(window.Find("send_btn").gameObject));
                Assert.Equal("Meet at the wall.", Assert.Single(sent)["key0"]);
                // The window closes after the send.
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("PostNotice_uiwindow"), 10f));
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("Alliance_uiwindow").Any(l => l.name == "content_lb" && l.text == "Meet at the wall."), 10f));
                // The player's message follows the two served ones.
                Assert.Equal(new[] { "Brenna", "Corliss", "Aldric" }, Program.Labels("Alliance_uiwindow").Where(l => l.name == "champion_name_desc").Select(l => l.text));
            }
            finally
            {
                m_game.Server.PutTable("svr_wall_msg", wall);
                m_game.Close("PostNotice");
                m_game.LeaveTheAlliance();
            }
        }

        // The player's own message on the wall (served with al_wall_msg_get) shows the member's delete button, the others'
        // don't; tapped, it sends al_wall_msg_del with the message and the wall no longer shows it.
        [Fact]
        public void APlayersOwnWallMessageShowsItsDeleteButtonWhichTakesItOffTheWall()
        {
            System.Text.Json.Nodes.JsonNode wall = m_game.Server.GetTable("svr_wall_msg");
            // A copy with one more message, so the saved wall goes back unchanged in finally.
            System.Text.Json.Nodes.JsonNode with_own = wall.DeepClone();
            // A wall row as an array: index 2 holds the alliance (3001, the one joined), index 4
            // the poster (1001, the player), and 7003 is the message's id.
            with_own.AsArray().Add(System.Text.Json.Nodes.JsonNode.Parse("[7003, 1796899500, 3001, 1, 1001, \"Aldric\", \"Mine to take back.\", 1, 0]"));
            // Put before the join, so the wall answers served after the join already hold it.
            m_game.Server.PutTable("svr_wall_msg", with_own);
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                PlayerLoop.Run(2f);   // the join's answers refresh the main page first
                GameObject window = GameObject.Find("Alliance_uiwindow");
                Assert.True(UICamera.Click(window.transform.Find("alliance_main_page/alliance_comment_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Child(window, "[7003]alliance_comment_item") != null, 10f));
                // Another member's message keeps its delete button hidden.
                Assert.False(Child(Child(window, "[7001]alliance_comment_item"), "alliance_comment_delete_btn").activeInHierarchy);
                GameObject delete = Child(Child(window, "[7003]alliance_comment_item"), "alliance_comment_delete_btn");
                // The delete's key0 is the message's id.
                Assert.Equal("7003", Assert.Single(m_game.Requests("al_wall_msg_del", () => Assert.True(UICamera.Click(delete))))["key0"]);
                // The wait ends once no content label holds the deleted text.
                Assert.True(PlayerLoop.RunUntil(() => !Program.Labels("Alliance_uiwindow").Any(l => l.name == "content_lb" && l.text == "Mine to take back."), 10f));
                Assert.Equal(new[] { "Brenna", "Corliss" }, Program.Labels("Alliance_uiwindow").Where(l => l.name == "champion_name_desc").Select(l => l.text));
            }
            finally
            {
                m_game.Server.PutTable("svr_wall_msg", wall);
                m_game.LeaveTheAlliance();
            }
        }

        /// <summary>
        /// Submits a rename with the name in change_name_label, waits up to 5 seconds for the error
        /// window, closes it and returns its text; null when none showed.
        /// </summary>
        string ErrorShownAfterRenaming(string name)
        {
            Hashtable input = new Hashtable();
            input.Add("change_name_label", name);
            MsgManager.Broadcast(MsgHelper.Action("AllianceChangeName", "action_change_name_btn"), input);
            PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 5f);
            string text = Label("Error_uiwindow", "normal_desc");
            m_game.Close("Error");
            return text;
        }

        // The name button opens AllianceChangeName with the name; the same name or a bad one shows its error, a good
        // one is sent, the window closes and the main page shows it.
        [Fact]
        public void AllianceChangeNameChecksTheNameThenRenamesTheAlliance()
        {
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_name_change_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceChangeName_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // The input starts with the current name, without its tag.
                Assert.Equal("Iron Wolves", Label("AllianceChangeName_uiwindow", "change_name_label"));

                // Giving the same name back is refused with its own message.
                Assert.Equal("That is the name already.", ErrorShownAfterRenaming("Iron Wolves"));
                // A two-letter name fails the length rule.
                Assert.Equal("The name is too short or holds characters that can't be used.", ErrorShownAfterRenaming("Ab"));

                Hashtable input = new Hashtable();
                input.Add("change_name_label", "Iron Bears");
                MsgManager.Broadcast(MsgHelper.Action("AllianceChangeName", "action_change_name_btn"), input);
                // A good name closes the window once its answer is handled.
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("AllianceChangeName_uiwindow"), 10f));
                // The tag stays: only the part after (IRW) changes.
                Assert.True(PlayerLoop.RunUntil(() => Label("Alliance_uiwindow", "alliance_name_lb") == "(IRW)Iron Bears", 10f));
            }
            finally
            {
                m_game.Close("AllianceChangeName");
                m_game.LeaveTheAlliance();
            }
        }

        // A created alliance's leader renames it and changes its tag (the name and tag buttons' AllianceChangeName): his city
        // tile on the world map reads the new name and tag (al_name_change and al_nick_change write them on his tiles)
        [Fact]
        public void ARenamedAlliancesNameAndTagShowOnTheLeadersCityTile()
        {
            m_game.Open("AllianceCreate", new Hashtable());
            try
            {
                // The player creates the alliance and leads it, which the name and tag buttons
                // need.
                MsgManager.Broadcast(MsgHelper.Action("AllianceCreate", "action_can_create_btn"), CreateInput("Oak Shields", "OKS"));
                Assert.True(PlayerLoop.RunUntil(() => AllianceModel.CanManageAlliance() && Program.IsOpen("Alliance_uiwindow"), 10f));
                // Each tuple: the Alliance button that opens AllianceChangeName, the action its
                // change button sends, the input's name and the value; the first renames, the
                // second changes the tag.
                foreach (var (button, change, input, name) in new[] { ("action_name_change_btn", "action_change_name_btn", "change_name_label", "Oak Hammers"),
                    ("action_nickname_change_btn", "action_change_nick_name_btn", "change_nick_name_label", "OKH") })
                {
                    MsgManager.Broadcast(MsgHelper.Action("Alliance", button), new Hashtable());
                    Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceChangeName_uiwindow"), 10f));
                    PlayerLoop.RunFrames(5);
                    // Broadcast with the value keyed by the input's name, as the change handler
                    // reads it.
                    MsgManager.Broadcast(MsgHelper.Action("AllianceChangeName", change), new Hashtable { { input, name } });
                    Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("AllianceChangeName_uiwindow"), 10f));
                }
                // Alliance is closed before the main screen's world map button is broadcast.
                m_game.Close("Alliance");
                MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_world_map_btn"), new Hashtable());
                // Waits for both the scene switch and the leader's tile at 125,251 being loaded,
                // up to 20 seconds.
                Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetCurScene() == "WorldMap" && MapModel.GetTile(new Coord(125, 251)).m_is_valid, 20f));
                // Thirty frames for the map to build its tile objects.
                PlayerLoop.RunFrames(30);
                // Tile objects are named by their coordinates; inactive objects are included in
                // the search.
                Assert.True(UICamera.Click(GameObject.Find("WorldMap_scene").GetComponentsInChildren<Transform>(true).First(t => t.name == "125,251").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("WorldmapTile_uiwindow"), 10f));
                PlayerLoop.RunFrames(20);
                // Only the active alliance label counts; it must show the new tag and the new
                // name.
                Assert.Equal(new[] { "Alliance: (OKH)Oak Hammers" }, Program.Labels("WorldmapTile_uiwindow").Where(l => l.name == "alliance_name_desc" && l.gameObject.activeInHierarchy).Select(l => l.text));
            }
            finally
            {
                // BackToTheCity leaves the world map before the windows are closed and the
                // alliance is left.
                m_game.BackToTheCity();
                m_game.Close("AllianceChangeName");
                m_game.Close("AllianceCreate");
                m_game.LeaveTheAlliance();
            }
        }

        // The main page's store opens AllianceStore with the items sold for loyalty; an item's buy button opens
        // AllianceStoreBuy on its member page (name, loyalty price), whose buy sends the item and the count.
        [Fact]
        public void AllianceStoreListsTheLoyaltyItemsAndAllianceStoreBuySendsThePurchase()
        {
            // Saved first, since the purchase changes the served bag.
            System.Text.Json.Nodes.JsonNode bag = m_game.Server.GetTable("svr_bag");
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_alliance_store_list_item"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceStore_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                GameObject store = GameObject.Find("AllianceStore_uiwindow");
                // The store item is named by the item id and a second bracket value before
                // alliance_shop_item.
                Transform item = Child(store, Util.AddParam(6001) + Util.AddParam(0) + "alliance_shop_item").transform;
                Assert.Equal("Alliance Banner", item.GetComponentsInChildren<UILabel>().First(l => l.name == "name_desc").text);
                Assert.Equal("500", item.GetComponentsInChildren<UILabel>().First(l => l.name == "can_buy_item_price").text);
                // Only active labels are read, so a buyable item must have no no_buy_item_price
                // label shown.
                Assert.DoesNotContain(item.GetComponentsInChildren<UILabel>(), l => l.name == "no_buy_item_price");

                // the buy button sits four levels under the item in the prefab, on the tab shown to a player with the loyalty
                Assert.True(UICamera.Click(item.GetComponentsInChildren<Transform>().Single(t => t.name == "loyalty_buy_btn").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceStoreBuy_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                GameObject buy = GameObject.Find("AllianceStoreBuy_uiwindow");
                // activeSelf: the member page's own flag is on.
                Assert.True(Child(buy, "member_page").activeSelf);
                Assert.Equal("Alliance Banner", Label("AllianceStoreBuy_uiwindow", "window_title_desc"));
                Assert.Equal("500", Label("AllianceStoreBuy_uiwindow", "fund_desc"));

                Hashtable input = new Hashtable();
                // The count typed in member_desc, 2, goes out as key1.
                input.Add("member_desc", "2");
                MsgManager.Broadcast(MsgHelper.Action("AllianceStoreBuy", "action_member_buy_btn"), input);
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("AllianceStoreBuy_uiwindow"), 10f));
                // Server.Requests is read under its own lock, as the server adds to it while the
                // game runs.
                lock (m_game.Server.Requests)
                {
                    // Each request is a map of its command and keys: the item 6001 as key0 and the
                    // count 2 as key1.
                    Assert.Contains(m_game.Server.Requests, r => r["command"] == "al_item_exchange" && r["key0"] == "6001" && r["key1"] == "2");
                }
            }
            finally
            {
                m_game.Close("AllianceStoreBuy");
                m_game.Close("AllianceStore");
                m_game.LeaveTheAlliance();
                m_game.PutBack("svr_bag", bag);
            }
        }

        // AllianceStore's catalog tab opens on its combat catalog: the combat items of the shop the alliance may stock
        // (the War Horn) at their loyalty price.
        [Fact]
        public void AllianceStoresCatalogListsTheCombatItemsItMayStock()
        {
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_alliance_store_list_item"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceStore_uiwindow"), 10f));
                // Broadcast right after the open, without a wait for the store to fill.
                MsgManager.Broadcast(MsgHelper.Action("AllianceStore", "action_catalog_tab_btn"), new Hashtable());
                GameObject store = GameObject.Find("AllianceStore_uiwindow");
                // The catalog row: the item id, a second bracket value, then
                // member_catalog_list_item; the leader's row has another suffix.
                string row = Util.AddParam(7101) + Util.AddParam(0) + "member_catalog_list_item";
                Assert.True(PlayerLoop.RunUntil(() => Child(store, row) != null, 10f));
                GameObject item = Child(store, row);
                Assert.Equal("War Horn", Child(item, "name_desc").GetComponent<UILabel>().text);
                // The loyalty price with thousands separators.
                Assert.Equal("1,000", Child(item, "funds_desc").GetComponent<UILabel>().text);
            }
            finally
            {
                m_game.Close("AllianceStore");
                m_game.LeaveTheAlliance();
            }
        }

        // A member's catalog row marks the War Horn (kept in svr_al_store's marked_item, its count, store_item[2], one up);
        // with the marks cleared by the leader before, at the next login the row offers the unmark and the count 1; the
        // unmark sends it and takes the count back.
        [Fact]
        public void AllianceStoresCatalogMarksAnItemAndOffersItsUnmarkAtTheNextLogin()
        {
            // Saved first: the test rewrites a count and the mark and unmark change the served
            // store.
            System.Text.Json.Nodes.JsonNode saved = m_game.Server.GetTable("svr_al_store");
            string row = Util.AddParam(7101) + Util.AddParam(0) + "member_catalog_list_item";
            // Opens the store from Alliance, switches to the catalog, waits for the row and
            // returns the named child under it; used before and after the reload.
            System.Func<string, GameObject> button = name =>
            {
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_alliance_store_list_item"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceStore_uiwindow"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("AllianceStore", "action_catalog_tab_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Child(GameObject.Find("AllianceStore_uiwindow"), row) != null, 10f));
                return Child(Child(GameObject.Find("AllianceStore_uiwindow"), row), name);
            };
            // The row's count label, looked up again each time, as the row may be rebuilt.
            System.Func<string> count = () => Child(Child(GameObject.Find("AllianceStore_uiwindow"), row), "item_catalog_num").GetComponent<UILabel>().text;
            System.Text.Json.Nodes.JsonNode cleared = saved.DeepClone();
            cleared["store_item"][0][2] = 0;    // as al_item_mark_clear leaves it
            // Put before the join, so the store served in this test starts from the count 0.
            m_game.Server.PutTable("svr_al_store", cleared);
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                // key0 of the mark is the item id.
                Assert.Equal("7101", Assert.Single(m_game.Requests("al_item_mark", () => Assert.True(UICamera.Click(button("member_star_tab_btn")))))["key0"]);
                m_game.Close("AllianceStore");
                // After the reload the row is built again from the served store.
                m_game.Reload();
                // Alliance is opened again, as the store helper starts from its button.
                m_game.Open("Alliance");
                GameObject unmark = button("member_unstar_tab_btn");
                // The count 1: the cleared 0 plus the one mark the server kept.
                Assert.Equal("1", count());
                Assert.Equal("7101", Assert.Single(m_game.Requests("al_item_unmark", () => Assert.True(UICamera.Click(unmark))))["key0"]);
                // The unmark takes it back to 0.
                Assert.True(PlayerLoop.RunUntil(() => count() == "0", 10f));
            }
            finally
            {
                m_game.Close("AllianceStore");
                m_game.PutBack("svr_al_store", saved);
                m_game.LeaveTheAlliance();
            }
        }

        // AllianceStore's history tab opens on the members' loyalty (Brenna, Corliss ...), whose rows lie under its funds
        // status: its purchase tab and the store tab show none of them.
        [Fact]
        public void AllianceStoresLoyaltyRowsShowOnTheHistorysFundsTabOnly()
        {
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_alliance_store_list_item"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceStore_uiwindow"), 10f));
                GameObject store = GameObject.Find("AllianceStore_uiwindow");
                // A real tap on the history tab, which fills from the server, hence the wait
                // below.
                Assert.True(UICamera.Click(Child(store, "history_tab_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Shown("AllianceStore", "name_desc").Contains("Corliss"), 10f));
                Assert.Contains("Brenna", Shown("AllianceStore", "name_desc"));
                Assert.True(UICamera.Click(Child(store, "purchase_tab_btn")));
                PlayerLoop.RunFrames(5);
                // The purchase tab shows none of the members' loyalty rows.
                Assert.DoesNotContain("Brenna", Shown("AllianceStore", "name_desc"));
                Assert.True(UICamera.Click(Child(store, "store_tab_btn")));
                PlayerLoop.RunFrames(5);
                // The store tab shows the single item sold.
                Assert.Equal(new[] { "Alliance Banner" }, Shown("AllianceStore", "name_desc"));
            }
            finally
            {
                m_game.Close("AllianceStore");
                m_game.LeaveTheAlliance();
            }
        }

        /// <summary>
        /// Confirms the shown relation, waits up to 5 seconds for the error window, closes it and
        /// returns its text, null when none showed.
        /// </summary>
        string ErrorShownAfterConfirmingTheRelation()
        {
            MsgManager.Broadcast(MsgHelper.Action("AllianceDiplomacy", "action_confirm_btn"), new Hashtable());
            PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 5f);
            string text = Label("Error_uiwindow", "normal_desc");
            m_game.Close("Error");
            return text;
        }

        // A recommended alliance tapped opens AllianceDetails with its served brief; its diplomacy button opens
        // AllianceDiplomacy: the relation it has already is refused, another one is sent and kept by the server.
        [Fact]
        public void AllianceDetailsShowsARecommendedAllianceAndAllianceDiplomacySetsItsRelation()
        {
            GameObject recommend = m_game.Open("AllianceRecommend", new Hashtable());
            try
            {
                // 3002 is the second recommended alliance; its name label must be shown before the
                // row is tapped.
                GameObject silver_oaks = Child(recommend, Util.AddParam(3002) + "alliance_recommend_item");
                Assert.True(Child(silver_oaks, "alliance_name_desc").activeInHierarchy);
                Assert.True(UICamera.Click(silver_oaks));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceDetails_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal("(SOK)Silver Oaks", Label("AllianceDetails_uiwindow", "alliance_name"));
                Assert.Equal("Leader: (SOK)Corwin", Label("AllianceDetails_uiwindow", "alliance_leader_name"));
                Assert.Equal("920,000", Label("AllianceDetails_uiwindow", "force_lb"));
                Assert.Equal("21", Label("AllianceDetails_uiwindow", "member_num_lb"));
                // Neutral is relation 0, the value the finally block restores.
                Assert.Equal("Neutral", Label("AllianceDetails_uiwindow", "alliance_diplomacy"));

                // its members are Silver Oaks' (al_member_get by the alliance asked); its leader's button shows Corwin
                MsgManager.Broadcast(MsgHelper.Action("AllianceDetails", "action_show_members_btn"), new Hashtable());
                // The members come from al_member_get for 3002, not from any alliance of the
                // player's.
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("AllianceMember_uiwindow").Where(l => l.name == "name_desc").Select(l => l.text).SequenceEqual(new[] { "Corwin", "Ysolde" }), 10f));
                m_game.Close("AllianceMember");
                MsgManager.Broadcast(MsgHelper.Action("AllianceDetails", "action_leader_detail_btn"), new Hashtable());
                // The leader's name in PlayerInfo carries the tag in square brackets.
                Assert.True(PlayerLoop.RunUntil(() => Label("PlayerInfo_uiwindow", "name_desc") == "[SOK]Corwin", 10f));
                m_game.Close("PlayerInfo");

                MsgManager.Broadcast(MsgHelper.Action("AllianceDetails", "action_diplomacy_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceDiplomacy_uiwindow"), 10f));
                // Confirming the relation already held raises this error.
                Assert.Equal("That is the relation already.", ErrorShownAfterConfirmingTheRelation());
                MsgManager.Broadcast(MsgHelper.Action("AllianceDiplomacy", "action_hostility_select_btn"), new Hashtable());
                MsgManager.Broadcast(MsgHelper.Action("AllianceDiplomacy", "action_confirm_btn"), new Hashtable());
                // Hostility is relation 1 in the model.
                Assert.True(PlayerLoop.RunUntil(() => AllianceModel.GetAllianceRelation(3002) == 1, 10f));
                PlayerLoop.RunFrames(5);
                Assert.False(Program.IsOpen("AllianceDiplomacy_uiwindow"));
            }
            finally
            {
                // Restores the neutral relation only if it changed, reopening AllianceDiplomacy
                // with the alliance, its current relation and the owner id.
                if (AllianceModel.GetAllianceRelation(3002) != 0)
                {
                    Hashtable back = new Hashtable();
                    back.Add("aid", 3002);
                    back.Add("al_relation", AllianceModel.GetAllianceRelation(3002));
                    back.Add("owner_id", 2002);
                    m_game.Open("AllianceDiplomacy", back);
                    MsgManager.Broadcast(MsgHelper.Action("AllianceDiplomacy", "action_normal_select_btn"), new Hashtable());
                    MsgManager.Broadcast(MsgHelper.Action("AllianceDiplomacy", "action_confirm_btn"), new Hashtable());
                    PlayerLoop.RunUntil(() => AllianceModel.GetAllianceRelation(3002) == 0, 10f);
                }
                m_game.Close("AllianceDiplomacy");
                m_game.Close("AllianceDetails");
                m_game.Close("AllianceRecommend");
            }
        }

        // PlayerInfo and AllianceDetails opened by id (as the chat, the members and the map open them) show the player and
        // the alliance the server answers for that id.
        [Fact]
        public void PlayerInfoAndAllianceDetailsShowThePlayerAndAllianceAskedFor()
        {
            // Each entry: a player id, the end of his shown name, and his level label.
            foreach (object[] player in new[] { new object[] { 2003, "Corliss", "Lv.17" }, new object[] { 1002, "Bertram", "Lv.9" } })
            {
                Hashtable param = new Hashtable();
                param.Add("player_id", player[0]);
                m_game.Open("PlayerInfo", param);
                // EndsWith allows for a tag shown before the name.
                Assert.EndsWith((string)player[1], Label("PlayerInfo_uiwindow", "name_desc"));
                Assert.Equal(player[2], Label("PlayerInfo_uiwindow", "level_desc"));
                m_game.Close("PlayerInfo");
            }
            Hashtable alliance = new Hashtable();
            alliance.Add("aid", 3001);
            GameObject details = m_game.Open("AllianceDetails", alliance);
            Assert.Equal("(IRW)Iron Wolves", Label("AllianceDetails_uiwindow", "alliance_name"));
            Assert.Equal("Leader: (IRW)Brenna", Label("AllianceDetails_uiwindow", "alliance_leader_name"));
            // its stars (al_star 2): two full, the third empty
            Transform level = Child(details, "alliance_level_root").transform;
            Assert.True(level.gameObject.activeSelf);
            // Star roots count from 0: [1] is the second star, full, so its no_star is hidden; [2]
            // is the third, so its star is hidden.
            Assert.False(level.Find("[1]star_root/no_star").gameObject.activeSelf);
            Assert.False(level.Find("[2]star_root/star").gameObject.activeSelf);
            m_game.Close("AllianceDetails");
        }

        // Alliance's list button opens AllianceListInfo: all alliances (svr_alliance_list), and on its tabs the friendly
        // and the hostile ones (svr_alliance_friend, svr_alliance_hostile, by the relations of svr_diplomacy_list)
        [Fact]
        public void AllianceListInfoTabsListTheServedAlliances()
        {
            GameObject window = m_game.Open("AllianceListInfo", new Hashtable());
            try
            {
                // All four served alliances, in the served order.
                Assert.True(PlayerLoop.RunUntil(() => Names().SequenceEqual(new[] { "(IRW)Iron Wolves", "(SOK)Silver Oaks", "(BRV)Black Ravens", "(CRW)Crown Guard" }), 10f));
                // Rows are named by their index; the first row of the all tab shows no relation
                // icon.
                Assert.False(Child(Child(window, "[0]alliacne_info_item"), "relation_icon").activeSelf);
                MsgManager.Broadcast(MsgHelper.Action("AllianceListInfo", "action_friendly_tab_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Names().SequenceEqual(new[] { "(GST)Golden Stags" }), 10f));
                // the first row again, now the friendly alliance's, shows its relation
                Assert.True(Child(Child(window, "[0]alliacne_info_item"), "relation_icon").activeInHierarchy);
                MsgManager.Broadcast(MsgHelper.Action("AllianceListInfo", "action_hostile_tab_btn"), new Hashtable());
                // The hostile tab lists only the hostile alliance.
                Assert.True(PlayerLoop.RunUntil(() => Names().SequenceEqual(new[] { "(BRV)Black Ravens" }), 10f));
            }
            finally
            {
                m_game.Close("AllianceListInfo");
            }
        }

        // A search that finds no hostile alliance empties AllianceListInfo's list; the search cleared lists them again.
        [Fact]
        public void AllianceListInfoListsAgainAfterASearchFoundNone()
        {
            GameObject window = m_game.Open("AllianceListInfo", new Hashtable());
            try
            {
                // The all tab must have its four rows before the hostile tab is chosen.
                Assert.True(PlayerLoop.RunUntil(() => Names().Length == 4, 10f));
                MsgManager.Broadcast(MsgHelper.Action("AllianceListInfo", "action_hostile_tab_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Names().SequenceEqual(new[] { "(BRV)Black Ravens" }), 10f));
                // The search text is set on the input directly; zzz matches no alliance.
                window.transform.Find("member_input_item").GetComponent<UIInput>().value = "zzz";
                Assert.True(UICamera.Click(window.transform.Find("search_btn").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Names().Length == 0, 10f));
                // The clear button empties the search, and the hostile tab lists its alliance
                // again.
                MsgManager.Broadcast(MsgHelper.Action("AllianceListInfo", "action_input_clear_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Names().SequenceEqual(new[] { "(BRV)Black Ravens" }), 10f));
            }
            finally
            {
                m_game.Close("AllianceListInfo");
            }
        }

        /// <summary>
        /// The texts of AllianceListInfo's name labels in hierarchy order; empty when the window
        /// shows none.
        /// </summary>
        static string[] Names()
        {
            return Program.Labels("AllianceListInfo_uiwindow").Where(l => l.name == "name_desc").Select(l => l.text).ToArray();
        }

        /// <summary>
        /// Taps the row of a position ([pos]pos_item), checks its select sprite shows, then
        /// broadcasts assign; the caller checks what follows.
        /// </summary>
        void TapPosition(GameObject window, int pos)
        {
            GameObject item = Child(window, Util.AddParam(pos) + "pos_item");
            Assert.True(UICamera.Click(item));
            Assert.True(Child(item, "select_sp").activeInHierarchy);
            MsgManager.Broadcast(MsgHelper.Action("AllianceManagePosition", "action_assign_btn"), new Hashtable());
        }

        // The leader taps an officer in AllianceMember: AllianceMemberDialog shows its manage buttons, whose manage
        // opens AllianceManagePosition; the leader's place asks first, another place is sent and the member list,
        // asked again, shows the member there; the kick asks first, then removes the member.
        [Fact]
        public void TheLeaderMovesAnOfficerThroughAllianceMemberDialogAndAllianceManagePosition()
        {
            m_game.JoinTheFirstRecommendedAlliance();
            // Taken after the join, so the saved members include the player; finally puts them
            // back before the leave.
            System.Text.Json.Nodes.JsonNode members = m_game.Server.GetTable("al_members");
            System.Text.Json.Nodes.JsonNode player = m_game.Server.GetTable("svr_player");
            // alpos 6 makes the player the leader, who gets the manage buttons.
            player["alpos"] = 6;
            m_game.Server.PutTable("svr_player", player);
            System.Text.Json.Nodes.JsonNode led = members.DeepClone();
            // The first served member becomes an officer (5), which the manage window titles
            // Officer.
            led[0]["alpos"] = 5;
            m_game.Server.PutTable("al_members", led);
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_member_btn"), new Hashtable());
                // Also waits for the player's position to read 6, so the dialog opened next offers
                // the manage buttons.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceMember_uiwindow") && UserData.GetAlliancePos() == 6, 10f));
                PlayerLoop.RunFrames(5);
                Hashtable tap = new Hashtable();
                // The handler reads the tapped row from button in the table.
                tap.Add("button", Child(GameObject.Find("AllianceMember_uiwindow"), Util.AddParam(2001) + "member_list_item").transform);
                MsgManager.Broadcast(MsgHelper.Action("AllianceMember", "action__d_member_list_item"), tap);
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceMemberDialog_uiwindow"), 10f));
                // The leader sees the dialog's manage root.
                Assert.True(Child(GameObject.Find("AllianceMemberDialog_uiwindow"), "manage_root").activeSelf);

                MsgManager.Broadcast(MsgHelper.Action("AllianceMemberDialog", "action_manage_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceManagePosition_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                GameObject manage = GameObject.Find("AllianceManagePosition_uiwindow");
                Assert.Equal("Officer", Child(manage, Util.AddParam(5) + "pos_item").GetComponentsInChildren<UILabel>(true).First(l => l.name == "pos_desc").text);

                // Position 6, the leader's place, asks to hand over the leadership instead of
                // assigning.
                TapPosition(manage, 6);
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 5f));
                Assert.Equal("Hand the leadership over to this member?", Label("Error_uiwindow", "normal_desc"));
                m_game.Close("Error");

                // Position 4 is assigned: the window closes and the member's position reads 4.
                TapPosition(manage, 4);
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("AllianceManagePosition_uiwindow"), 10f));
                Assert.True(PlayerLoop.RunUntil(() => AllianceModel.GetAllianceMemberById(2001).m_alliance_position_id == 4, 10f));

                // the kick asks first; its confirm sends the kick and the member leaves the list (the dialog closed on
                // manage: the member is tapped again)
                tap["button"] = Child(GameObject.Find("AllianceMember_uiwindow"), Util.AddParam(2001) + "member_list_item").transform;
                MsgManager.Broadcast(MsgHelper.Action("AllianceMember", "action__d_member_list_item"), tap);
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceMemberDialog_uiwindow"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("AllianceMemberDialog", "action_manage_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceManagePosition_uiwindow"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("AllianceManagePosition", "action_kick_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 5f));
                PlayerLoop.RunFrames(5);
                Assert.Equal("Remove this member from the alliance?", Label("PromptInfo_uiwindow", "info_desc"));
                // The confirm sends exactly one al_kick, whose key0 is the member's id.
                var kick = m_game.Requests("al_kick", () => MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new Hashtable())).Single();
                Assert.Equal("2001", kick["key0"]);
                // The lookup of 2001 no longer gives a brief with that id once the member has
                // left.
                Assert.True(PlayerLoop.RunUntil(() => AllianceModel.GetAllianceMemberById(2001).m_user_id != 2001, 10f));
            }
            finally
            {
                m_game.Server.PutTable("al_members", members);
                m_game.Close("Error");
                m_game.Close("PromptInfo");
                m_game.Close("AllianceManagePosition");
                m_game.Close("AllianceMemberDialog");
                m_game.Close("AllianceMember");
                m_game.LeaveTheAlliance();
            }
        }

        // The main page's reports open AllianceReports: it asks the server for the alliance's reports and lists them
        // with who attacked whom. A tap on its incoming tab asks for the incoming ones (2; "all" is 0).
        [Fact]
        public void AllianceReportsListsTheServedAllianceReports()
        {
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_alliance_report_list_item"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceReports_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // Report rows are named by their index; [0] is the first.
                GameObject item = Child(GameObject.Find("AllianceReports_uiwindow"), Util.AddParam(0) + "alliance_report_list_item");
                Assert.NotNull(item);
                List<UILabel> labels = item.GetComponentsInChildren<UILabel>(true).ToList();
                Assert.Equal("(IRW)Corliss", labels.First(l => l.name == "from_desc").text);
                Assert.Equal("Bertram", labels.First(l => l.name == "to_desc").text);
                // the row shows, placed in the list panel's box (its layout file)
                Assert.True(item.activeInHierarchy);
                // Only one report is served, so no second row exists.
                Assert.Null(Child(GameObject.Find("AllianceReports_uiwindow"), Util.AddParam(1) + "alliance_report_list_item"));

                // The incoming tab asks for the reports again, with key0 2.
                var incoming = m_game.Requests("al_report_get", () => Assert.True(UICamera.Click(Child(GameObject.Find("AllianceReports_uiwindow"), "report_incomming_btn")))).Single();
                Assert.Equal("2", incoming["key0"]);
                // Corliss's attack is outgoing: the incoming tab lists no row
                Assert.DoesNotContain(GameObject.Find("AllianceReports_uiwindow").GetComponentsInChildren<Transform>(), t => t.name.EndsWith("alliance_report_list_item"));
                // the empty tab leaves the tab buttons: "all" lists the row again
                Assert.True(UICamera.Click(Child(GameObject.Find("AllianceReports_uiwindow"), "report_all_btn")));
                // The all tab lists the row again.
                Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("AllianceReports_uiwindow").GetComponentsInChildren<Transform>().Any(t => t.name.EndsWith("alliance_report_list_item")), 10f));
            }
            finally
            {
                m_game.Close("AllianceReports");
                m_game.LeaveTheAlliance();
            }
        }

        // The main page's flag opens AllianceChangeFlag with the served flag range and the alliance's flag chosen;
        // another flag tapped and bought is sent, and the alliance has it.
        [Fact]
        public void AllianceChangeFlagListsTheFlagsAndChangesTheAlliancesFlag()
        {
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_alliance_change_icon_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceChangeFlag_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal("Alliance Flag", Label("AllianceChangeFlag_uiwindow", "title_lb"));
                Assert.Equal("200", Label("AllianceChangeFlag_uiwindow", "gem_lb"));   // basic factor 46
                GameObject window = GameObject.Find("AllianceChangeFlag_uiwindow");
                // Flag rows are found by the name suffix after their bracket values.
                List<Transform> flags = window.GetComponentsInChildren<Transform>()
                    .Where(t => t.name.EndsWith("]flag_change_list_item")).ToList();
                // Twelve flags; each row's name begins with its index and then its flag id.
                Assert.Equal(12, flags.Count);

                // Index 6, the seventh row, holds flag 7, the id the alliance ends with.
                Transform seventh = flags.First(t => t.name.StartsWith(Util.AddParam(6) + Util.AddParam(7)));
                Assert.True(UICamera.Click(seventh.gameObject));
                PlayerLoop.RunFrames(5);
                // The tapped flag shows its selection mark.
                Assert.True(seventh.Find("select_flag_tab").gameObject.activeInHierarchy);
                MsgManager.Broadcast(MsgHelper.Action("AllianceChangeFlag", "action_buy_use_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => AllianceModel.GetSelfAlliance().m_flag_id == 7, 10f));
            }
            finally
            {
                m_game.Close("AllianceChangeFlag");
                m_game.LeaveTheAlliance();
            }
        }

        // A gift item used from the shop opens GiftSelectMember (ShopCtl's parameters): it asks for the members and shows
        // its member page, as the alliance has members of the player's kingdom; its next opens GiftWishesPost with the
        // chosen members, whose send gives the gift to them with the wish.
        [Fact]
        public void GiftSelectMemberShowsTheMembersAndGiftWishesPostSendsTheGift()
        {
            // Saved first, since giving the gift uses up the served bag.
            System.Text.Json.Nodes.JsonNode bag = m_game.Server.GetTable("svr_bag");
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                // the Alliance Banner (a gift, 10064) in the shop's own misc items: its use button
                GameObject shop = m_game.Open("Shop");
                // My items, then the misc group, each given ten frames to lay out.
                MsgManager.Broadcast(MsgHelper.Action("Shop", "action_my_item_group_btn"), new Hashtable());
                PlayerLoop.RunFrames(10);
                MsgManager.Broadcast(MsgHelper.Action("Shop", "action_misc_group_btn"), new Hashtable());
                PlayerLoop.RunFrames(10);
                // Single over active rows: the banner must appear once among the shown items.
                Transform banner = shop.GetComponentsInChildren<Transform>().Single(t => t.name == "[6001]normal_item");
                Assert.True(UICamera.Click(banner.Find("use_root/can_use_status/use_btn").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("GiftSelectMember_uiwindow"), 10f));
                GameObject window = GameObject.Find("GiftSelectMember_uiwindow");
                PlayerLoop.RunFrames(5);
                // The member page shows and the empty page hides.
                Assert.True(Child(window, "member_page").activeInHierarchy);
                Assert.False(Child(window, "empty_page").activeInHierarchy);
                Assert.Equal("Gift to Members", Label("GiftSelectMember_uiwindow", "title"));
                // the member rows, placed in the list panel's box (its layout file), by position
                Assert.Equal(new[] { "Brenna", "Corliss", "Oswin" }, window.GetComponentsInChildren<UILabel>()
                    .Where(l => l.name == "name_desc" && l.transform.parent.name.EndsWith("member_list_item")).Select(l => l.text).ToArray());

                // GiftWishesPost takes the chosen members as a map of user id to brief.
                Dictionary<int, PlayerBrief> chosen = new Dictionary<int, PlayerBrief>();
                chosen.Add(2001, AllianceModel.GetAllianceMemberById(2001));
                Hashtable next = new Hashtable();
                next.Add("member_list", chosen);
                next.Add("gift_id", 6001);
                Assert.NotNull(m_game.Open("GiftWishesPost", next));
                Hashtable wish = new Hashtable();
                wish.Add("wishes_desc", "For the walls.");
                MsgManager.Broadcast(MsgHelper.Action("GiftWishesPost", "action_send_btn"), wish);
                // Both windows close after the send.
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("GiftWishesPost_uiwindow") && !Program.IsOpen("GiftSelectMember_uiwindow"), 10f));
                lock (m_game.Server.Requests)
                {
                    // give_gift carries the gift id, the wish and the chosen member's id.
                    Assert.Contains(m_game.Server.Requests, r => r["command"] == "give_gift" && r["key0"] == "6001" && r["key1"] == "For the walls." && r["key2"] == "2001");
                }
            }
            finally
            {
                m_game.Close("GiftWishesPost");
                m_game.Close("GiftSelectMember");
                m_game.Close("Shop");
                m_game.LeaveTheAlliance();
                m_game.PutBack("svr_bag", bag);
            }
        }

        // The main page's missions open AllianceMission (it asks for the events first), its members' tab asks the
        // server for the members; the assistance item opens AllianceAssistance, which asks for the assists; on its request
        // tab a resource typed in its input is sent by the send button (the footer's send and can't-send buttons a tab
        // group of their own, which the page's status SetTab leaves shown).
        [Fact]
        public void AllianceMissionAndAllianceAssistanceOpenFromTheMainPageAndAskTheServer()
        {
            System.Text.Json.Nodes.JsonNode assists = m_game.Server.GetTable("svr_al_assist_list");
            m_game.JoinTheFirstRecommendedAlliance();
            // The number of requests before the missions, so only those sent from here on are
            // checked below.
            int asked;
            lock (m_game.Server.Requests)
            {
                asked = m_game.Server.Requests.Count;
            }
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_alliance_mission_list_item"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceMission_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal("Alliance Missions", Label("AllianceMission_uiwindow", "window_title_desc"));
                // the served alliance event (svr_event_list 0, with all_event_get): its points and its goals on the bar
                GameObject mission = GameObject.Find("AllianceMission_uiwindow");
                Assert.True(Child(mission, "have_mission_status").activeInHierarchy);
                Assert.Equal("1,500", Label("AllianceMission_uiwindow", "cur_points"));
                // Single, and only the point_desc under point_root, as other point labels exist.
                Assert.Equal("1,500 points", mission.GetComponentsInChildren<UILabel>().Single(l => l.name == "point_desc" && l.transform.parent.name == "point_root").text);
                // The goals' labels in the bar's order.
                Assert.Equal(new[] { "(1,000)", "(5,000)" }, mission.GetComponentsInChildren<UILabel>().Where(l => l.name == "label_desc").Select(l => l.text).ToArray());
                MsgManager.Broadcast(MsgHelper.Action("AllianceMission", "action_solo_history_tab_btn"), new Hashtable());
                PlayerLoop.RunFrames(10);
                // its view button opens EventReward on the mission's rank rewards, a row a rank range
                MsgManager.Broadcast(MsgHelper.Action("AllianceMission", "action_view_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("EventReward_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                UILabel[] shown = GameObject.Find("EventReward_uiwindow").GetComponentsInChildren<UILabel>();
                // Two reward rows: a single rank and a range of ranks.
                Assert.Equal(new[] { "Rank 1", "Ranks 2-10" }, shown.Where(l => l.name == "rank_desc").Select(l => l.text).ToArray());
                Assert.Equal(new[] { "*1000", "*500" }, shown.Where(l => l.name == "num_desc").Select(l => l.text).ToArray());
                m_game.Close("EventReward");
                m_game.Close("AllianceMission");

                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_alliance_assistance_list_item"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceAssistance_uiwindow"), 10f));
                // the served request (svr_al_assist_list): Brenna lacks 5,000 food and 2,000 stone; another member may send
                Assert.True(PlayerLoop.RunUntil(() => Child(GameObject.Find("AllianceAssistance_uiwindow"), "[1280254][5][1]transport_item") != null, 10f));
                GameObject request = Child(GameObject.Find("AllianceAssistance_uiwindow"), "[1280254][5][1]transport_item");
                Assert.True(request.activeInHierarchy);
                Assert.Equal("Brenna", request.transform.Find("name_desc").GetComponent<UILabel>().text);
                // Five resource slots under the row, resource_item[0] to [4]: 5,000 shows as 5K,
                // slots not asked for as -.
                Assert.Equal(new[] { "5K", "-", "2K", "-", "-" }, Enumerable.Range(0, 5)
                    .Select(i => request.transform.Find("resource_item[" + i + "]/resource_desc").GetComponent<UILabel>().text).ToArray());
                Assert.True(request.transform.Find("transport_btn").gameObject.activeInHierarchy);
                lock (m_game.Server.Requests)
                {
                    // Skip drops the requests counted before the missions were opened.
                    List<string> commands = m_game.Server.Requests.Skip(asked).Select(r => r["command"]).ToList();
                    Assert.Contains("all_event_get", commands);
                    Assert.Contains("al_member_get", commands);
                    Assert.Contains("al_assist_get", commands);
                }

                GameObject assistance = GameObject.Find("AllianceAssistance_uiwindow");
                Assert.True(UICamera.Click(Child(assistance, "request_tab_btn")));
                PlayerLoop.RunFrames(5);
                // The request tab hides the row shown on the other tab.
                Assert.False(request.activeInHierarchy);
                // The food input on the request page's can-send status.
                UIInput food = assistance.transform.Find("page_root/request_page_tab/request_scroll_view/status_root/can_send_status/resource_item[0]/input").GetComponent<UIInput>();
                food.value = "10";
                food.Submit();
                var sent = m_game.Requests("al_assist_send", () => Assert.True(UICamera.Click(Child(assistance, "send_btn")))).Single();
                // key1 lists the five amounts joined by colons, food first; the 10 typed goes out
                // as 10000, so the input counts thousands.
                Assert.Equal("10000:0:0:0:0", sent["key1"]);
            }
            finally
            {
                m_game.Close("EventReward");
                m_game.Close("AllianceMission");
                m_game.Close("AllianceAssistance");
                m_game.LeaveTheAlliance();
                m_game.PutBack("svr_al_assist_list", assists);
            }
        }

        // A resource help request sent from AllianceAssistance's request tab shows there as sent, with the time till the
        // next one may go (basic factor 94), and the requirement tab lists it under the player's name (basic factor 104).
        [Fact]
        public void ASentResourceHelpRequestShowsInAllianceAssistance()
        {
            System.Text.Json.Nodes.JsonNode assists = m_game.Server.GetTable("svr_al_assist_list");
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_alliance_assistance_list_item"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceAssistance_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                GameObject assistance = GameObject.Find("AllianceAssistance_uiwindow");
                Assert.True(UICamera.Click(Child(assistance, "request_tab_btn")));
                PlayerLoop.RunFrames(5);
                UIInput food = assistance.transform.Find("page_root/request_page_tab/request_scroll_view/status_root/can_send_status/resource_item[0]/input").GetComponent<UIInput>();
                food.value = "10";
                food.Submit();
                Assert.Single(m_game.Requests("al_assist_send", () => Assert.True(UICamera.Click(Child(assistance, "send_btn")))));
                // After the send the page switches to its can't-send status.
                Assert.True(PlayerLoop.RunUntil(() => Child(assistance, "can_not_send_request_status").activeInHierarchy, 10f));
                // An hour till the next request; the pattern allows 00:59:40 to 00:59:59 for
                // seconds passed before the label is read.
                Assert.Matches(@"^(01:00:00|00:59:[45]\d)$", Label("AllianceAssistance_uiwindow", "refresh_time_desc"));
                // 0 of the 10 asked for received so far.
                Assert.Equal("0/10", Label("AllianceAssistance_uiwindow", "cur_resource_desc"));
                Assert.True(UICamera.Click(Child(assistance, "requirement_tab_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("AllianceAssistance_uiwindow").Any(l => l.name == "name_desc" && l.text == "Aldric"), 10f));
            }
            finally
            {
                m_game.Close("AllianceAssistance");
                m_game.LeaveTheAlliance();
                m_game.PutBack("svr_al_assist_list", assists);
            }
        }

        // A gift an ally sent in a mail conversation (the served 5001 with Bertram): tapping it opens GiftAnim, whose box
        // tapped asks the server to collect it (mail_reward_collect), then GiftOpenSuc shows the gift's wishes, received;
        // the conversation, opened again, shows it opened.
        [Fact]
        public void AGiftInAMailConversationOpensGiftAnimThenGiftOpenSuc()
        {
            // Finds in the named window the first active transform whose name ends in the suffix;
            // null when none.
            System.Func<string, string, Transform> shown = (window, suffix) => GameObject.Find(window).GetComponentsInChildren<Transform>(false)
                .FirstOrDefault(t => t.name.EndsWith(suffix));
            // Saved first, since collecting the gift changes the conversations.
            System.Text.Json.Nodes.JsonNode conversations = m_game.Server.GetTable("mail_details");
            try
            {
                m_game.Open("Mail");
                // The mail list handler reads the tapped row from button; the conversation's row
                // ends with [5001][0]mail_list_item.
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action__d__d__d_mail_list_item"), new Hashtable { { "button", shown("Mail_uiwindow", "[5001][0]mail_list_item") } });
                // Waits for both the detail window and the gift row inside it.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MailDetail_uiwindow") && shown("MailDetail_uiwindow", "][9501][1]mail_list_item") != null, 10f));
                Transform gift = shown("MailDetail_uiwindow", "][9501][1]mail_list_item");
                Assert.Equal("Alliance Banner", gift.GetComponentsInChildren<UILabel>(true).First(l => l.name == "gift_name_desc").text);
                Assert.Equal("Tap to open the gift", gift.GetComponentsInChildren<UILabel>(true).First(l => l.name == "gift_lb").text);

                // The gift row passed as button opens GiftAnim.
                MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action__d__d__d_mail_list_item"), new Hashtable { { "button", gift } });
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("GiftAnim_uiwindow"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("GiftAnim", "action_gift_bg_btn"), new Hashtable());
                // A wait of 15 seconds, longer than the others in this class.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("GiftOpenSuc_uiwindow"), 15f));
                lock (m_game.Server.Requests)
                {
                    // The collect's key0 is the gift's id.
                    Assert.Contains(m_game.Server.Requests, r => r["command"] == "mail_reward_collect" && r["key0"] == "9501");
                }
                PlayerLoop.RunFrames(5);
                Assert.Equal("For your walls.", Label("GiftOpenSuc_uiwindow", "wishes_lb"));
                Assert.Equal("Gift received", Label("GiftOpenSuc_uiwindow", "receive_lb"));
                // GiftAnim closes without being closed by the test.
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("GiftAnim_uiwindow"), 10f));

                m_game.Close("GiftOpenSuc");
                m_game.Close("MailDetail");
                m_game.Close("Mail");
                // Reopened from the list, the conversation is built again from the server's
                // answers.
                m_game.Open("Mail");
                MsgManager.Broadcast(MsgHelper.Action("Mail", "action__d__d__d_mail_list_item"), new Hashtable { { "button", shown("Mail_uiwindow", "[5001][0]mail_list_item") } });
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MailDetail_uiwindow") && shown("MailDetail_uiwindow", "][9501][1]mail_list_item") != null, 10f));
                // The gift row now reads as opened.
                Assert.True(PlayerLoop.RunUntil(() => shown("MailDetail_uiwindow", "][9501][1]mail_list_item").GetComponentsInChildren<UILabel>(true).First(l => l.name == "gift_lb").text == "Gift opened", 10f));
            }
            finally
            {
                m_game.Server.PutTable("mail_details", conversations);
                m_game.Close("GiftOpenSuc");
                m_game.Close("GiftAnim");
                m_game.Close("MailDetail");
                m_game.Close("Mail");
            }
        }

        // The main screen's theme event button opens AllianceThemeEvent; a player without an alliance is sent to the
        // Alliance window instead, which for him opens the recommended alliances.
        [Fact]
        public void AllianceThemeEventWithoutAnAllianceLeadsToTheRecommendedAlliances()
        {
            // The test depends on the player having no alliance.
            Assert.Equal(0, UserData.GetAllianceId());
            Hashtable param = new Hashtable();
            param.Add("back_event_list", true);
            MsgManager.Broadcast(MsgHelper.Action("AllianceThemeEvent", "action_open"), param);
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceRecommend_uiwindow"), 10f));
                // The theme event window must not open for a player without an alliance.
                Assert.False(Program.IsOpen("AllianceThemeEvent_uiwindow"));
            }
            finally
            {
                m_game.Close("AllianceJoin");
                m_game.Close("AllianceRecommend");
                m_game.Close("Alliance");
                m_game.Close("AllianceThemeEvent");
            }
        }

        // AllianceMember's layout: every position's title and member shows as a row ([N]member_list_item); a tap on
        // Corliss's row opens AllianceMemberDialog with the buttons of a member who manages no one, and its view button
        // asks the server for Corliss and shows him in PlayerInfo.
        [Fact]
        public void AllianceMemberRowsOpenTheMembersDialogAndItsViewButtonShowsThePlayer()
        {
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_member_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceMember_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                GameObject window = GameObject.Find("AllianceMember_uiwindow");
                // Active labels ordered from the top of the screen down.
                List<UILabel> shown = window.GetComponentsInChildren<UILabel>(false).OrderByDescending(l => l.transform.position.y).ToList();
                // All five positions' titles show, also those with no member.
                Assert.Equal(new[] { "Leader", "Officer", "Elite", "Veteran", "Member" }, shown.Where(l => l.name == "pos_desc").Select(l => l.text));
                Assert.Equal(new[] { "Brenna", "Corliss", "Oswin", "Aldric" }, shown.Where(l => l.name == "name_desc").Select(l => l.text));

                GameObject corliss = window.GetComponentsInChildren<Transform>(false).First(t => t.name == Util.AddParam(2003) + "member_list_item").gameObject;
                Assert.True(UICamera.Click(corliss));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceMemberDialog_uiwindow"), 10f));
                GameObject dialog = GameObject.Find("AllianceMemberDialog_uiwindow");
                // A member who manages no one sees the dialog without its manage root.
                Assert.False(Child(dialog, "manage_root").activeSelf);
                GameObject view = dialog.GetComponentsInChildren<Transform>(false).First(t => t.name == "view_player_btn").gameObject;
                var asked = m_game.Requests("player_info_get", () => Assert.True(UICamera.Click(view)));
                // The view button asks for the tapped member, 2003, as key0.
                Assert.Equal("2003", Assert.Single(asked)["key0"]);
                Assert.True(PlayerLoop.RunUntil(() => Label("PlayerInfo_uiwindow", "name_desc") == "[IRW]Corliss", 10f));
            }
            finally
            {
                m_game.Close("PlayerInfo");
                m_game.Close("AllianceMemberDialog");
                m_game.Close("AllianceMember");
                m_game.LeaveTheAlliance();
            }
        }

        // AllianceMemberDialog's reinforce button on Corliss opens MarchSelect for him: it asks the server for Corliss
        // (player_info_get, answered with him alone) and lists the troops with no exception thrown meanwhile
        [Fact]
        public void ReinforceFromAllianceMemberDialogOpensMarchSelectForTheMember()
        {
            m_game.JoinTheFirstRecommendedAlliance();
            List<string> thrown = new List<string>();
            // Gathers the texts of messages logged as exceptions; adding and the final check take
            // the same lock.
            Application.LogCallback on_log = (text, stack, type) => { if (type == LogType.Exception) lock (thrown) thrown.Add(text); };
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_member_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceMember_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                GameObject window = GameObject.Find("AllianceMember_uiwindow");
                Assert.True(UICamera.Click(window.GetComponentsInChildren<Transform>(false).First(t => t.name == Util.AddParam(2003) + "member_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceMemberDialog_uiwindow"), 10f));
                GameObject reinforce = GameObject.Find("AllianceMemberDialog_uiwindow").GetComponentsInChildren<Transform>(false).First(t => t.name == "reinforce_btn").gameObject;
                // Subscribed only just before the reinforce tap, so only exceptions from the
                // reinforce flow are gathered; finally unsubscribes.
                Application.logMessageReceived += on_log;
                var asked = m_game.Requests("player_info_get", () => Assert.True(UICamera.Click(reinforce)));
                Assert.Equal("2003", Assert.Single(asked)["key0"]);
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MarchSelect_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                // The player's troops listed by MarchSelect.
                Assert.Equal(new[] { "Swordsman", "Archer", "Rider" }, Program.Labels("MarchSelect_uiwindow").Where(l => l.name == "item_name").Select(l => l.text));
                lock (thrown) Assert.Empty(thrown);
            }
            finally
            {
                Application.logMessageReceived -= on_log;
                m_game.Close("MarchSelect");
                m_game.Close("AllianceMemberDialog");
                m_game.Close("AllianceMember");
                m_game.LeaveTheAlliance();
            }
        }

        // A tap on an alliance's row in AllianceListInfo opens AllianceDetails on it.
        [Fact]
        public void AllianceListInfoRowTappedOpensItsAllianceDetails()
        {
            GameObject window = m_game.Open("AllianceListInfo", new Hashtable());
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Names().Length == 4, 10f));
                // [1] is the second row, Silver Oaks in the served order.
                Assert.True(UICamera.Click(Child(window, "[1]alliacne_info_item")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceDetails_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal("(SOK)Silver Oaks", Label("AllianceDetails_uiwindow", "alliance_name"));
            }
            finally
            {
                m_game.Close("AllianceDetails");
                m_game.Close("AllianceListInfo");
            }
        }

        // GiftSelectMember as the shop opens it for a gift: a member's select box tapped chooses them, and the next
        // button, tapped, opens GiftWishesPost for the chosen member; a wish typed there counts against its input's limit
        // and its send button gives the gift with it.
        [Fact]
        public void GiftSelectMemberChoosesAMemberByTapsAndGoesOnToTheWishes()
        {
            System.Text.Json.Nodes.JsonNode bag = m_game.Server.GetTable("svr_bag");
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                Hashtable param = new Hashtable();
                param.Add("aid", 3001);
                param.Add("newhand_alliance", false);
                param.Add("gift_id", 6001);
                param.Add("num", 1);
                // The parameters of a gift's use: the alliance, the gift id, the number and the
                // gift type.
                param.Add("type", GIFT_TYPES.GIFT);
                GameObject window = m_game.Open("GiftSelectMember", param);
                GameObject corliss = Child(window, "[2003]member_list_item");
                // The select box under the row takes the tap that chooses the member.
                Assert.True(UICamera.Click(corliss.transform.Find("item_select_box_btn").gameObject));
                PlayerLoop.RunFrames(5);
                Assert.True(Child(corliss, "item_select_box_selected_sp").activeInHierarchy);
                Assert.True(UICamera.Click(Child(window, "gift_select_status").transform.Find("next_btn").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("GiftWishesPost_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // Before typing, the count reads 19 of the 100 allowed, for the text the input
                // starts with.
                Assert.Equal("[FFFFFF]19/100[-]", Label("GiftWishesPost_uiwindow", "text_desc"));
                Transform wishes = GameObject.Find("GiftWishesPost_uiwindow").transform.Find("wishes_page");
                UIInput input = wishes.Find("text_box").GetComponent<UIInput>();
                // OnClick selects the input before the text is set.
                input.OnClick();
                input.value = "For the walls.";
                // For the walls. is 14 characters.
                Assert.Equal("[FFFFFF]14/100[-]", Label("GiftWishesPost_uiwindow", "text_desc"));
                List<Dictionary<string, string>> sent = m_game.Requests("give_gift", () => UICamera.Click(wishes.Find("send_btn").gameObject));
                Assert.Equal("For the walls.", Assert.Single(sent)["key1"]);
                Assert.Equal("2003", sent[0]["key2"]);
            }
            finally
            {
                // The input selected by OnClick stays the UI's selected object; clearing it leaves
                // no selection for the next test.
                UICamera.selectedObject = null;
                m_game.Close("GiftWishesPost");
                m_game.Close("GiftSelectMember");
                m_game.LeaveTheAlliance();
                m_game.PutBack("svr_bag", bag);
            }
        }

        // Alliance's main page: its items, tapped, open the alliance's windows (the reports, the store) and pages (the
        // help page, which hides the main page; a request's help button there sends al_help).
        [Fact]
        public void AllianceMainPageItemsTappedOpenTheirWindowsAndPages()
        {
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                PlayerLoop.RunFrames(5);
                GameObject window = GameObject.Find("Alliance_uiwindow");
                Assert.True(UICamera.Click(Child(window, "alliance_report_list_item")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceReports_uiwindow"), 10f));
                m_game.Close("AllianceReports");
                Assert.True(UICamera.Click(Child(window, "alliance_store_list_item")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceStore_uiwindow"), 10f));
                m_game.Close("AllianceStore");
                // Opening the store must not raise a reward dialog.
                Assert.False(Program.IsOpen("RewardDialog_uiwindow"));

                Assert.True(UICamera.Click(Child(window, "alliance_help_list_item")));
                PlayerLoop.RunFrames(10);
                Assert.True(Child(window, "alliance_help_page_title").activeInHierarchy);
                Assert.Equal("Alliance Help", Label("Alliance_uiwindow", "alliance_help_page_title"));
                // The help page hides the main page's name label.
                Assert.False(Child(window, "alliance_name_lb").activeInHierarchy);
                // the served help request (svr_al_action_list: Brenna's farm) and the day's loyalty (basic factor 30)
                Assert.Equal("Loyalty today: 0/1,000", Label("Alliance_uiwindow", "loyalty_lb"));
                GameObject help = Child(window, Util.AddParam(7001) + "alliance_help_item");
                Assert.True(help.activeInHierarchy);
                // Each label name paired with its expected text, in the same order.
                Assert.Equal(new[] { "Brenna", "Upgrade to Lv.4 Farm", "Helped: 2/5" }, new[] { "name_desc", "help_info", "count_desc" }
                    .Select(n => Child(help, n).GetComponent<UILabel>().text).ToArray());
                // its help button, three levels under the row, helps that request
                var helped = m_game.Requests("al_help", () => Assert.True(UICamera.Click(Child(help, "alliance_item_help_btn")))).Single();
                Assert.Equal("7001", helped["key0"]);
            }
            finally
            {
                m_game.Close("AllianceReports");
                m_game.Close("AllianceStore");
                m_game.LeaveTheAlliance();
            }
        }

        // A tap on an alliance report's row opens Report on it.
        [Fact]
        public void AllianceReportsRowTappedOpensTheReport()
        {
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                GameObject window = m_game.Open("AllianceReports", new Hashtable());
                // Waits for the first row before tapping it.
                Assert.True(PlayerLoop.RunUntil(() => Child(window, Util.AddParam(0) + "alliance_report_list_item") != null, 10f));
                Assert.True(UICamera.Click(Child(window, Util.AddParam(0) + "alliance_report_list_item")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Report_uiwindow"), 10f));
                // Opening the report must not raise a reward dialog.
                Assert.False(Program.IsOpen("RewardDialog_uiwindow"));
            }
            finally
            {
                m_game.Close("Report");
                m_game.Close("AllianceReports");
                m_game.LeaveTheAlliance();
            }
        }

        // AllianceMission's history tab lists the members by their event points; a tap on a member's row opens
        // PlayerInfo on them.
        [Fact]
        public void AllianceMissionHistoryRowTappedOpensTheMember()
        {
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                GameObject window = m_game.Open("AllianceMission", new Hashtable());
                MsgManager.Broadcast(MsgHelper.Action("AllianceMission", "action_solo_history_tab_btn"), new Hashtable());
                // History rows are named by member id.
                Assert.True(PlayerLoop.RunUntil(() => Child(window, "[2001]history_list_item") != null, 10f));
                PlayerLoop.RunFrames(5);
                GameObject brenna = Child(window, "[2001]history_list_item");
                Assert.Equal("Brenna", Child(brenna, "name_desc").GetComponent<UILabel>().text);
                // The member's points label is shown.
                Assert.True(Child(brenna, "num_desc").activeInHierarchy);
                Assert.True(UICamera.Click(brenna));
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("PlayerInfo_uiwindow").Any(l => l.name == "name_desc" && l.text == "[IRW]Brenna"), 10f));
            }
            finally
            {
                m_game.Close("PlayerInfo");
                m_game.Close("AllianceMission");
                m_game.LeaveTheAlliance();
            }
        }

        // The members' cities are served near the player's (x*10000+y, as CityModel decodes them): a tap on Corliss's row in
        // AllianceMember, then on the dialog's reinforce button, opens MarchSelect on the troops to send (the march range
        // error, 10185, showed for every member when their cities lay off the map)
        [Fact]
        public void AMembersReinforceButtonOpensMarchSelectWithinMarchRange()
        {
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_member_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceMember_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                GameObject corliss = GameObject.Find("AllianceMember_uiwindow").GetComponentsInChildren<Transform>(false).First(t => t.name == Util.AddParam(2003) + "member_list_item").gameObject;
                Assert.True(UICamera.Click(corliss));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceMemberDialog_uiwindow"), 10f));
                GameObject reinforce = GameObject.Find("AllianceMemberDialog_uiwindow").GetComponentsInChildren<Transform>(false).First(t => t.name == "reinforce_btn").gameObject;
                Assert.True(UICamera.Click(reinforce));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MarchSelect_uiwindow") && Program.Labels("MarchSelect_uiwindow").Any(l => l.name == "item_name"), 10f));
                // No error window opens over MarchSelect.
                Assert.False(Program.IsOpen("Error_uiwindow"));
            }
            finally
            {
                m_game.Close("MarchSelect");
                m_game.Close("Error");
                m_game.Close("AllianceMemberDialog");
                m_game.Close("AllianceMember");
                m_game.LeaveTheAlliance();
            }
        }

        // AllianceMission's mission tab shows the event's info (its time left), goals and members' points together (each
        // root under a parent of its own, so the info's SetTab at the open no longer hides the others); its members page
        // lists the members' points beside their rows' statuses, and no time, and a tap on a member's row opens PlayerInfo.
        [Fact]
        public void AllianceMissionShowsTheGoalsAndTheMembersPointsAndAMembersRowOpensThePlayer()
        {
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                PlayerLoop.Run(2f);   // the join's answers refresh the main page first
                Assert.True(UICamera.Click(GameObject.Find("Alliance_uiwindow").transform.Find("alliance_main_page/alliance_mission_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceMission_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                GameObject mission = GameObject.Find("AllianceMission_uiwindow");
                Assert.True(UICamera.Click(Child(mission, "alliance_mission_tab_btn")));
                PlayerLoop.RunFrames(5);
                UILabel[] shown = mission.GetComponentsInChildren<UILabel>();
                Assert.Equal(new[] { "Goal 1: 1,000 pts", "Goal 2: 5,000 pts" }, shown.Where(l => l.name == "goal_desc").Select(l => l.text));
                // Exactly one time label shows on the mission tab.
                Assert.Single(shown, l => l.name == "time_desc");
                // Points read only under alliance_member_root, in the order shown.
                Assert.Equal(new[] { "900", "600" }, Child(mission, "alliance_member_root").GetComponentsInChildren<UILabel>().Where(l => l.name == "num_desc").Select(l => l.text));

                Assert.True(UICamera.Click(Child(mission, "member_view_btn")));
                PlayerLoop.RunFrames(5);
                // The members page shows no time label.
                Assert.DoesNotContain(mission.GetComponentsInChildren<UILabel>(), l => l.name == "time_desc");
                GameObject brenna = Child(mission, "[2001]member_list_item");
                Assert.True(Child(brenna, "num_desc").activeInHierarchy);
                Assert.Equal("900", Child(brenna, "num_desc").GetComponent<UILabel>().text);
                Assert.True(UICamera.Click(brenna));
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("PlayerInfo_uiwindow").Any(l => l.name == "name_desc" && l.text == "[IRW]Brenna"), 10f));
            }
            finally
            {
                m_game.Close("PlayerInfo");
                m_game.Close("AllianceMission");
                m_game.LeaveTheAlliance();
            }
        }

        // The leader of a created alliance: the wall's messages keep their age beside the pin buttons when the wall is laid
        // out again, and the gift rows keep their titles after a gift is opened (each title under its status, the
        // mission's or the others'); the Mission Gift's title opens AllianceMission, on the new alliance's own points (its
        // leader's 600, not Iron Wolves' 1,500).
        [Fact]
        public void ALeadersWallAgesAndTheGiftTitlesStayThroughARefreshAndTheMissionGiftOpensAllianceMission()
        {
            System.Text.Json.Nodes.JsonNode members = m_game.Server.GetTable("al_members"), alliance = m_game.Server.GetTable("svr_alliance"), wall = m_game.Server.GetTable("svr_wall_msg");
            // the new alliance's wall: Iron Wolves' two messages, posted on it (3100)
            System.Text.Json.Nodes.JsonNode own = wall.DeepClone();
            // Every served message moves to the new alliance, 3100, through index 2.
            foreach (System.Text.Json.Nodes.JsonNode message in own.AsArray())
            {
                message[2] = 3100;
            }
            m_game.Server.PutTable("svr_wall_msg", own);
            // and Iron Wolves' three gifts, given to it
            System.Text.Json.Nodes.JsonNode gifts = alliance.DeepClone();
            // Every served gift is given to 3100 through its index 6.
            foreach (System.Text.Json.Nodes.JsonNode gift in gifts["al_gift_list"].AsArray())
            {
                gift[6] = 3100;
            }
            // Put before the create, so the new alliance's first answers already carry them.
            m_game.Server.PutTable("svr_alliance", gifts);
            m_game.Open("AllianceCreate", new Hashtable());
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("AllianceCreate", "action_can_create_btn"), CreateInput("Oak Shields", "OKS"));
                Assert.True(PlayerLoop.RunUntil(() => Label("Alliance_uiwindow", "alliance_leader_lb") == "Leader: Aldric", 10f));
                PlayerLoop.Run(2f);
                GameObject window = GameObject.Find("Alliance_uiwindow");
                Assert.True(UICamera.Click(window.transform.Find("alliance_main_page/alliance_comment_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Child(window, "[7002]alliance_comment_item") != null, 10f));
                // The refresh lays the wall out again; its ages must survive it.
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_refresh_comment_list"), new Hashtable());
                PlayerLoop.Run(1f);
                string[] ages = window.GetComponentsInChildren<UILabel>().Where(l => l.name == "champion_daycount_desc").Select(l => l.text).ToArray();
                Assert.Equal(2, ages.Length);
                Assert.All(ages, age => Assert.EndsWith(" ago", age));

                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_gift_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Child(window, "[9102][2]alliance_gift_item") != null, 10f));
                GameObject open = Child(Child(window, "[9101][0]alliance_gift_item"), "alliance_gift_open_btn");
                Assert.Single(m_game.Requests("al_gift_open", () => Assert.True(UICamera.Click(open))));
                PlayerLoop.RunFrames(10);
                UILabel[] shown = window.GetComponentsInChildren<UILabel>();
                // After the open, the other two gifts keep their titles under the others' status
                // and the mission gift under its own.
                Assert.Equal(new[] { "Merchant's Gift", "Merchant's Gift" }, shown.Where(l => l.name == "gift_title_lb").Select(l => l.text));
                Assert.Equal(new[] { "Mission Gift" }, shown.Where(l => l.name == "mission_gift_title_lb").Select(l => l.text));
                Assert.True(UICamera.Click(shown.Single(l => l.name == "mission_gift_title_lb")));
                // The mission's points read the new alliance's 600.
                Assert.True(PlayerLoop.RunUntil(() => Label("AllianceMission_uiwindow", "cur_points") == "600", 10f));
            }
            finally
            {
                m_game.Close("AllianceMission");
                m_game.Close("AllianceCreate");
                m_game.LeaveTheAlliance();
                m_game.Server.PutTable("al_members", members);
                m_game.Server.PutTable("svr_wall_msg", wall);
                m_game.PutBack("svr_alliance", alliance);
            }
        }

        // In an alliance the stables' training offers help (the server writes a new action with no help asked, basic[3]
        // 0); the help button sends al_help_request for the training, which the server keeps: the speed-up shows instead
        [Fact]
        public void ATrainingsHelpButtonShowsInAnAllianceUntilHelpIsAsked()
        {
            System.Text.Json.Nodes.JsonNode actions = m_game.Server.GetTable("svr_action_list");
            System.Text.Json.Nodes.JsonNode al_actions = m_game.Server.GetTable("svr_al_action_list");
            try
            {
                m_game.Open("TrainTroops", new Hashtable { { "troop_id", 2 }, { "cur_status", 0 } });
                // The train request's reqno is the action's id, which the help request later sends
                // as key0.
                string id = m_game.Requests("troop_train", () => MsgManager.Broadcast(MsgHelper.Action("TrainTroops", "action_train_btn"), new Hashtable { { "num_lb", "50" } })).Single()["reqno"];
                m_game.Close("TrainTroops");
                m_game.JoinTheFirstRecommendedAlliance();
                m_game.Close("Alliance");
                // Train opened on the building at position 26, function 0.
                GameObject train = m_game.Open("Train", new Hashtable { { "building_pos", 26 }, { "function_idx", 0 } });
                GameObject help = Child(train, "item_help_btn");
                // The help button shows once the player is in an alliance.
                Assert.True(help.activeInHierarchy);
                Assert.Equal(id, m_game.Requests("al_help_request", () => Assert.True(UICamera.Click(help))).Single()["key0"]);
                // The help button hides and the speed-up shows once the server keeps the request.
                Assert.True(PlayerLoop.RunUntil(() => !help.activeInHierarchy && Child(train, "item_speed_up_btn").activeInHierarchy, 10f));
            }
            finally
            {
                m_game.Close("Train");
                m_game.LeaveTheAlliance();
                m_game.Server.PutTable("svr_al_action_list", al_actions);
                m_game.PutBack("svr_action_list", actions);
            }
        }

        // The leader's tap on a wall message's pin (al_wall_msg_top, key1 1) is kept and comes with its answer: the
        // refreshed wall shows the message's unpin button
        [Fact]
        public void APinnedWallMessageShowsItsUnpinButton()
        {
            System.Text.Json.Nodes.JsonNode wall = m_game.Server.GetTable("svr_wall_msg");
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                System.Text.Json.Nodes.JsonNode player = m_game.Server.GetTable("svr_player");
                player["alpos"] = 6;
                // alpos 6 gives the player the leader's pin buttons.
                m_game.PutBack("svr_player", player);
                GameObject window = GameObject.Find("Alliance_uiwindow");
                Assert.True(UICamera.Click(window.transform.Find("alliance_main_page/alliance_comment_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Child(window, "[7002]alliance_comment_item") != null, 10f));
                PlayerLoop.RunFrames(5);
                Transform row = Child(window, "[7002]alliance_comment_item").transform;
                // Single: the row shows one pin button.
                Transform top = row.GetComponentsInChildren<Transform>().Single(t => t.name == "top_btn");
                var sent = m_game.Requests("al_wall_msg_top", () => Assert.True(UICamera.Click(top.gameObject)));
                // key1 1 pins the message.
                Assert.Equal("1", Assert.Single(sent)["key1"]);
                Assert.True(PlayerLoop.RunUntil(() => Child(window, "[7002]alliance_comment_item").GetComponentsInChildren<Transform>().Any(t => t.name == "untop_btn"), 10f));
            }
            finally
            {
                m_game.Server.PutTable("svr_wall_msg", wall);
                m_game.LeaveTheAlliance();
            }
        }

        // The leader's clear of an item's marks in the store's catalog (al_item_mark_clear) is kept: the War Horn's row,
        // marked by two, shows none
        [Fact]
        public void ClearingAnItemsMarksInTheStoresCatalogIsKept()
        {
            System.Text.Json.Nodes.JsonNode saved = m_game.Server.GetTable("svr_al_store");
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                System.Text.Json.Nodes.JsonNode player = m_game.Server.GetTable("svr_player");
                player["alpos"] = 6;
                m_game.PutBack("svr_player", player);
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_alliance_store_list_item"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceStore_uiwindow"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("AllianceStore", "action_catalog_tab_btn"), new Hashtable());
                // The leader's catalog row, with its own suffix.
                string row = Util.AddParam(7101) + Util.AddParam(0) + "Chancellor_catalog_list_item";
                System.Func<GameObject> item = () => Child(GameObject.Find("AllianceStore_uiwindow"), row);
                // The War Horn starts marked by two.
                Assert.True(PlayerLoop.RunUntil(() => item() != null && Child(item(), "item_catalog_num").GetComponent<UILabel>().text == "2", 10f));
                Assert.Equal("7101", Assert.Single(m_game.Requests("al_item_mark_clear", () => Assert.True(UICamera.Click(Child(item(), "clear_btn")))))["key0"]);
                // After the clear the count reads 0.
                Assert.True(PlayerLoop.RunUntil(() => Child(item(), "item_catalog_num").GetComponent<UILabel>().text == "0", 10f));
            }
            finally
            {
                m_game.Close("AllianceStore");
                m_game.PutBack("svr_al_store", saved);
                m_game.LeaveTheAlliance();
            }
        }

        // The leader makes the friendly Golden Stags (3004) hostile from its details (al_diplomacy_set copies it from
        // alliances): the hostile tab lists it beside Black Ravens
        [Fact]
        public void TheLeaderMakesTheGoldenStagsHostile()
        {
            // All three tables change when a relation is set, so all are saved.
            string[] tables = { "svr_diplomacy_list", "svr_alliance_friend", "svr_alliance_hostile" };
            System.Text.Json.Nodes.JsonNode[] saved = tables.Select(t => m_game.Server.GetTable(t)).ToArray();
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                System.Text.Json.Nodes.JsonNode player = m_game.Server.GetTable("svr_player");
                player["alpos"] = 6;
                m_game.PutBack("svr_player", player);
                GameObject list = m_game.Open("AllianceListInfo", new Hashtable());
                MsgManager.Broadcast(MsgHelper.Action("AllianceListInfo", "action_friendly_tab_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Names().SequenceEqual(new[] { "(GST)Golden Stags" }), 10f));
                Assert.True(UICamera.Click(Child(list, "[0]alliacne_info_item")));
                Assert.True(PlayerLoop.RunUntil(() => Label("AllianceDetails_uiwindow", "alliance_name") == "(GST)Golden Stags", 10f));
                Assert.True(UICamera.Click(Child(GameObject.Find("AllianceDetails_uiwindow"), "diplomacy_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceDiplomacy_uiwindow"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("AllianceDiplomacy", "action_hostility_select_btn"), new Hashtable());
                // The confirm sends one al_diplomacy_set.
                Assert.Single(m_game.Requests("al_diplomacy_set", () => MsgManager.Broadcast(MsgHelper.Action("AllianceDiplomacy", "action_confirm_btn"), new Hashtable())));
                MsgManager.Broadcast(MsgHelper.Action("AllianceListInfo", "action_hostile_tab_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Names().SequenceEqual(new[] { "(BRV)Black Ravens", "(GST)Golden Stags" }), 10f));
            }
            finally
            {
                m_game.Close("AllianceDiplomacy");
                m_game.Close("AllianceDetails");
                m_game.Close("AllianceListInfo");
                // Each table goes back in the order saved, before the leave.
                for (int i = 0; i < tables.Length; i++)
                {
                    m_game.Server.PutTable(tables[i], saved[i]);
                }
                m_game.LeaveTheAlliance();     // its answer brings them back
            }
        }

        // A member's mark of the War Horn in the store's catalog (marked by two others) is shown at once: the row, set
        // again on the refresh, offers the unmark in place of the mark, with the count one up
        [Fact]
        public void AMarkedCatalogRowOffersItsUnmarkAtOnce()
        {
            System.Text.Json.Nodes.JsonNode saved = m_game.Server.GetTable("svr_al_store");
            m_game.JoinTheFirstRecommendedAlliance();
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Alliance", "action_alliance_store_list_item"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceStore_uiwindow"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("AllianceStore", "action_catalog_tab_btn"), new Hashtable());
                string row = Util.AddParam(7101) + Util.AddParam(0) + "member_catalog_list_item";
                System.Func<GameObject> item = () => Child(GameObject.Find("AllianceStore_uiwindow"), row);
                // The War Horn starts marked by two.
                Assert.True(PlayerLoop.RunUntil(() => item() != null && Child(item(), "item_catalog_num").GetComponent<UILabel>().text == "2", 10f));
                Assert.True(UICamera.Click(Child(item(), "member_star_tab_btn")));
                // The member's mark raises the count from 2 to 3.
                Assert.True(PlayerLoop.RunUntil(() => Child(item(), "item_catalog_num").GetComponent<UILabel>().text == "3", 10f));
                PlayerLoop.RunFrames(5);
                // The row offers the unmark tab in place of the mark tab.
                Assert.True(Child(item(), "member_unstar_tab").activeInHierarchy);
                Assert.False(Child(item(), "member_star_tab").activeInHierarchy);
            }
            finally
            {
                m_game.Close("AllianceStore");
                m_game.PutBack("svr_al_store", saved);
                m_game.LeaveTheAlliance();
            }
        }
    }
}
