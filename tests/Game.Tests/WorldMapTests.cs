/*
 * Drives the running game through the world map, the server map, the tiles' windows and the march,
 * rally, bookmark and idol windows they lead to, and checks both the labels shown and the requests
 * the fake server records. Each test sends UI actions, either as MsgManager broadcasts of a
 * window's action or as UICamera clicks on its objects, then pumps frames with PlayerLoop until a
 * window opens or a request shows up. Every test shares one GameFixture with its server tables and
 * scene state. A test that changes a table copies it first, and its finally block closes the
 * windows it may have opened, puts the tables back and returns to the city. Helpers such as Tap,
 * JumpTo, AsksFor, OpenTheServedRally and BringTheServersTables bundle the steps several tests
 * repeat.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time. These tests need that, since they all
    /// drive the same game, its current scene and its open windows.
    /// </summary>
    [Collection("Game")]
    public class WorldMapTests
    {
        /// <summary>
        /// The shared game and its fake server. GetTable and PutTable read and replace a served
        /// table, Server.Requests records every command sent, and Requests(command, action,
        /// timeout) returns the requests of that command sent while the action runs.
        /// </summary>
        readonly GameFixture m_game;

        /// <summary>
        /// xUnit builds a new instance for every test, so this wait for the Main screen runs before
        /// each one.
        /// </summary>
        public WorldMapTests(GameFixture game)
        {
            m_game = game;
            // start from the Main screen, after whatever an earlier test left settling (a reload, a scene switch)
            m_game.WaitForMain();
            // Thirty frames let windows and animations left by the wait settle, so the test's
            // first click or broadcast lands on a steady screen.
            PlayerLoop.RunFrames(30);
        }

        // after a test put back the server's tables: a trip to the map brings them (its map_get answer carries them all)
        void BringTheServersTables()
        {
            // Starting from the city makes the world button's broadcast a real scene switch, which
            // is what makes the map send its map_get and take the server's answer.
            m_game.BackToTheCity();
            MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_world_map_btn"), new Hashtable());
            // The scene name can change before the scene's root object exists, so both are waited
            // on. The result is not asserted: this helper only refreshes tables, and a test's own
            // asserts come afterwards.
            PlayerLoop.RunUntil(() => SceneManager.GetCurScene() == "WorldMap" && GameObject.Find("WorldMap_scene") != null, 20f);
            // These frames let the map_get answer arrive and be taken into the models before the
            // game leaves the map again.
            PlayerLoop.RunFrames(30);
            // Callers and the next test expect to start in the city, as the constructor's wait for
            // Main does.
            m_game.BackToTheCity();
        }

        // a tap on a cell: its MapBlockControl sends the map's block click
        static void Tap(string cell_name)
        {
            // GetComponentsInChildren(true) also searches inactive cells. First throws when no
            // cell has that "x,y" name, so a cell outside the laid-out map fails the test at this
            // line.
            GameObject cell = GameObject.Find("WorldMap_scene").GetComponentsInChildren<Transform>(true).First(t => t.name == cell_name).gameObject;
            // The click goes through the UI camera the way a player's tap does; the assert fails
            // the test if the click is not taken.
            Assert.True(UICamera.Click(cell));
            // The wait is not asserted, so Tap returns after ten seconds even when no tile window
            // opens. Callers that depend on the window check Program.IsOpen themselves, and
            // monster and nest cells, which open other windows, are reached by broadcasting the
            // block click instead.
            PlayerLoop.RunUntil(() => Program.IsOpen("WorldmapTile_uiwindow"), 10f);
            // Twenty more frames let the tile window fill its labels from MapModel before callers
            // read them.
            PlayerLoop.RunFrames(20);
        }

        /// <summary>
        /// Unity's GameObject.Find only finds active objects, so Text throws a
        /// NullReferenceException for a label that is hidden or missing. Waits that poll a label
        /// therefore check Find for null before calling Text.
        /// </summary>
        static string Text(string path)
        {
            return GameObject.Find(path).GetComponent<UILabel>().text;
        }

        // Main's coordinate button opens CoordJump on the city's place (125, 251 in kingdom 1), the jump button beside
        // the coordinates; a tap on it (its page's form sends the coordinates) opens the world map there
        [Fact]
        public void CoordJumpShowsTheCitysPlaceAndItsJumpButtonOpensTheMapThere()
        {
            // Open returns the window's root object (see JumpTo), but this test only needs
            // CoordJump open, since the later lookups go by full path.
            m_game.Open("CoordJump");
            try
            {
                // The page path shows the kingdom page is the one opened; the x label must be
                // active, not just present.
                GameObject x = GameObject.Find("CoordJump_uiwindow/kindom_map_page/kindom_x_input/kindom_x_desc");
                Assert.True(x.activeInHierarchy);
                Assert.Equal("125", x.GetComponent<UILabel>().text);
                Assert.Equal("251", Text("CoordJump_uiwindow/kindom_map_page/kindom_y_input/kindom_y_desc"));
                GameObject jump = GameObject.Find("CoordJump_uiwindow/kindom_map_page/btn_root/kindom_jump_btn");
                // The jump is wrapped in Requests with a five second timeout, so the map_get that
                // the jump sends is caught even if it goes out a few frames after the click;
                // NotEmpty accepts one or more.
                Assert.NotEmpty(m_game.Requests("map_get", () => Assert.True(UICamera.Click(jump)), 5f));
                // Only the scene switch and the scene root are checked here; the place the map
                // centres on is covered by the coordinate labels above.
                Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetCurScene() == "WorldMap" && GameObject.Find("WorldMap_scene") != null, 20f));
            }
            finally
            {
                // CoordJump is closed and the city shown again even on failure, so the next test's
                // constructor finds Main.
                m_game.Close("CoordJump");
                m_game.BackToTheCity();
            }
        }

        // Back on the world map from the server map, Main's server coordinate button opens CoordJump's kingdom page; its jump
        // to the kingdom typed (Brightvale, 2) switches to the server map under the cloud and chooses the kingdom there (the
        // block click it sends the closed scene), so Main offers its enter button, whose tap opens the map of that kingdom
        [Fact]
        public void CoordJumpsKingdomJumpChoosesTheKingdomAndMainOffersToEnterIt()
        {
            try
            {
                // The server map opens from the world map, so the world map is opened first.
                m_game.OpenWorldMap();
                MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_server_map_btn"), new Hashtable());
                // The cloud window covers the switch between scenes; waiting for it to close as
                // well as for the scene name means the server map is in use before Main is asked
                // for the world again.
                Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetCurScene() == "ServerMap" && !Program.IsOpen("Cloud_uiwindow"), 20f));
                // Back on the world map from the server map, which is the state the server
                // coordinate button is tested in.
                m_game.OpenWorldMap();
                MsgManager.Broadcast(MsgHelper.Action("Main", "action_server_coord_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("CoordJump_uiwindow"), 10f));
                UIInput kingdom = GameObject.Find("CoordJump_uiwindow/server_map_page/server_k_input").GetComponent<UIInput>();
                // Setting value alone does not run the input's submit handling; Submit makes the
                // window take the typed kingdom, as a player's Enter would.
                kingdom.value = "2";
                kingdom.Submit();
                Assert.True(UICamera.Click(GameObject.Find("CoordJump_uiwindow/server_map_page/btn_root/server_jump_btn")));
                Transform enter = null;
                // Main's enter button is created only after the jump chooses the kingdom, so the
                // lookup runs inside the wait and keeps the found button in enter for the next
                // line; FirstOrDefault yields null until then.
                Assert.True(PlayerLoop.RunUntil(() => (enter = GameObject.Find("Main_uiwindow").GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == "kindom_enter_btn")) != null, 20f));
                // key1 of map_get carries the kingdom's id, as the later move test also reads;
                // Contains passes if any map_get sent during the tap asks for kingdom 2.
                Assert.Contains(m_game.Requests("map_get", () => Assert.True(UICamera.Click(enter.gameObject)), 5f), r => r["key1"] == "2");
            }
            finally
            {
                m_game.Close("CoordJump");
                // Whatever the test reached, the map is sent back to kingdom 1 on the city's place
                // (125, 251), where the other tests expect the player's cells to be laid out.
                MdUtil.SwitchToWorldMap(1, 125, 251, true, false);
                // The wait also checks MapModel's server id, since the scene is already WorldMap
                // while kingdom 2 is shown, and a name check alone would pass at once.
                PlayerLoop.RunUntil(() => SceneManager.GetCurScene() == "WorldMap" && MapModel.GetMapSvrId() == 1 && !Program.IsOpen("Cloud_uiwindow"), 20f);
                m_game.BackToTheCity();
            }
        }

        [Fact]
        public void TheWorldButtonShowsTheServedTilesAndATapOpensTheTile()
        {
            try
            {
                m_game.OpenWorldMap();
                // Server.Requests holds every command sent so far; ToList takes a snapshot, so
                // requests arriving during the assert do not change what it reads.
                Assert.Contains(m_game.Server.Requests.ToList(), r => r["command"] == "map_get");
                // The served owner is in MapModel after the map's answer and before any tap, so
                // the tile window has nothing more to ask for.
                Assert.Equal("Aldric", MapModel.GetTile(new Coord(125, 251)).m_owner_name);

                // a tap on the player's city shows WorldmapTile's city page with the tile's served owner, level and place
                Tap("125,251");
                // Tap does not assert the tile's opening, so it is asserted here before any label
                // is read.
                Assert.True(Program.IsOpen("WorldmapTile_uiwindow"));
                string page = "WorldmapTile_uiwindow/player_city_page/detail_info/";
                Assert.Equal("Aldric", Text(page + "player_name_desc"));
                Assert.Equal("Lv.12 Aldric's Keep", Text(page + "city_name_desc"));
                Assert.Equal("K:1 X:125 Y:251", Text(page + "city_location_desc"));
                // Several force_num_desc labels exist across the tile's pages; Single with
                // activeInHierarchy requires exactly one of them to be shown, and fails if none or
                // two are.
                Assert.Equal("Power: 48,250", Program.Labels("WorldmapTile_uiwindow").Single(l => l.name == "force_num_desc" && l.gameObject.activeInHierarchy).text);
            }
            finally
            {
                m_game.BackToTheCity();
            }
        }

        // a tap on the served camp (Brenna's, 127,253) shows WorldmapTile's camp page with its owner and place; once the
        // player has joined her Iron Wolves (AllianceRecommend's join, al_join), her tile is a member's (TYPE_UNION): the
        // camp page shows the member's status, not a stranger's. The player's own camp (124,252, arrived: svr_action_list's
        // 9900017): its camp troops opens March on the camp's troops, and its recall, confirmed, sends the camp's recall (Main's
        // queue names the march returning), as March's recall of the arrived march does. The player's own city and camp read
        // his alliance (al_join writes it on his tiles), and None once he has left it
        [Fact]
        public void ATapOnACampShowsItsOwnerAndPlace()
        {
            // Copies of the tables this test changes, taken before any change: the alliance join
            // writes al_members, and the recalls change the action list.
            JsonNode members = m_game.Server.GetTable("al_members");
            JsonNode actions = m_game.Server.GetTable("svr_action_list");
            try
            {
                m_game.OpenWorldMap();
                // 124,252 is the player's own camp, whose march (action 9900017) the served action
                // list holds as arrived.
                Tap("124,252");
                // activeSelf of self_status is the own-camp status; the other statuses are tested
                // on Brenna's camp further down.
                Assert.True(GameObject.Find("WorldmapTile_uiwindow/camp_page/status_root/self_status").activeSelf);
                MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_camp_troops_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("March_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                // The num_desc labels come out in window order, so the assert checks both the
                // camp's troop counts and their order.
                Assert.Equal(new[] { "120", "80" }, Program.Labels("March_uiwindow").Where(l => l.name == "num_desc").Select(l => l.text));
                MsgManager.Broadcast(MsgHelper.Action("March", "action_detail_recall_use_noting_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
                // The prompt's right button confirms; Single requires exactly one action_recall,
                // and its key0 is the camp march's action id.
                Assert.Equal("9900017", m_game.Requests("action_recall", () => MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new Hashtable())).Single()["key0"]);
                // Main's queue reflects the server's answer: the march turns to returning, named
                // by the camp's place.
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("Main_uiwindow").Any(l => l.name == "progress_label" && l.text == "Returning from X:124 Y:252"), 10f));
                m_game.Close("March");
                // The recall changed the served action list; putting it back makes the camp march
                // arrived again, so the tile's own recall below can be tested on it.
                m_game.PutBack("svr_action_list", actions);
                Tap("124,252");
                MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_camp_recall_btn"), new Hashtable());
                // The tile's recall asks through the Error window, whose left button is its
                // confirm here.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                Assert.Equal("9900017", m_game.Requests("action_recall", () => MsgManager.Broadcast(MsgHelper.Action("Error", "action_left_btn"), new Hashtable())).Single()["key0"]);
                // Put back again after the second recall, so the camp shows as arrived for the
                // alliance checks and the finally block finds the table unchanged.
                m_game.PutBack("svr_action_list", actions);
                m_game.Close("Error");
                // Both windows are closed so that Tap's wait below sees the tile window open anew.
                m_game.Close("WorldmapTile");

                Tap("127,253");
                GameObject name = GameObject.Find("WorldmapTile_uiwindow/camp_page/detail_info/player_name_desc");
                Assert.True(name.activeInHierarchy);
                Assert.Equal("Brenna", name.GetComponent<UILabel>().text);
                Assert.Equal("K:1 X:127 Y:253", Text("WorldmapTile_uiwindow/camp_page/detail_info/city_location_desc"));

                m_game.BackToTheCity();
                // Joining changes how the other player's tile is classed, which the status checks
                // below rely on; the Alliance window it leaves open is closed before the map is
                // opened.
                m_game.JoinTheFirstRecommendedAlliance();
                m_game.Close("Alliance");
                m_game.OpenWorldMap();
                Tap("127,253");
                Transform status = GameObject.Find("WorldmapTile_uiwindow/camp_page/status_root").transform;
                Assert.True(status.Find("friendly_city_status").gameObject.activeSelf);
                Assert.False(status.Find("unfriend_city_status").gameObject.activeSelf);
                // Each call closes the open tile first, so Tap's wait sees the new tile open, then
                // reads the alliance label of the given page, since a city and a camp show it on
                // different pages.
                System.Func<string, string, string> alliance = (cell, page) =>
                {
                    m_game.Close("WorldmapTile");
                    Tap(cell);
                    return Text("WorldmapTile_uiwindow/" + page + "/detail_info/alliance_name_desc");
                };
                // "(IRW)" is the alliance tag shown before its name; the city's page and the
                // camp's page must both read the joined alliance.
                Assert.Equal("Alliance: (IRW)Iron Wolves", alliance("125,251", "player_city_page"));
                Assert.Equal("Alliance: (IRW)Iron Wolves", alliance("124,252", "camp_page"));
                m_game.BackToTheCity();
                // The alliance is left from the city, and the map is opened again so the tiles are
                // fetched with no alliance on them.
                m_game.LeaveTheAlliance();
                m_game.OpenWorldMap();
                Assert.Equal("Alliance: None", alliance("125,251", "player_city_page"));
                Assert.Equal("Alliance: None", alliance("124,252", "camp_page"));
            }
            finally
            {
                // Windows are closed in the reverse order the test could have opened them, then
                // both changed tables are restored and the alliance left, whichever step failed.
                m_game.Close("PromptInfo");
                m_game.Close("March");
                m_game.PutBack("svr_action_list", actions);
                m_game.BackToTheCity();
                m_game.LeaveTheAlliance();
                m_game.Server.PutTable("al_members", members);
            }
        }

        // March's free recall of the arrived camp march (its row's recall_use_noting_btn, four levels under the row): the
        // prompt's confirm button names the recall (doc_label 35), and its tap sends it with no item (key1 -1)
        [Fact]
        public void MarchsFreeRecallConfirmNamesTheRecall()
        {
            // The recall changes the served action list, so it is copied to put back afterwards.
            JsonNode actions = m_game.Server.GetTable("svr_action_list");
            try
            {
                GameObject march = m_game.Open("March", new Hashtable());   // as Main's march button
                // The row is named from the march's action id in brackets; the recall button sits
                // four levels under the row, so four parents are walked up to match the arrived
                // camp march's row and no other.
                Transform recall = march.GetComponentsInChildren<Transform>().First(t => t.name == "recall_use_noting_btn" && t.parent.parent.parent.parent.name == "[9900017][17]march_item");
                Assert.True(UICamera.Click(recall.gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
                // GameFixture.Shown returns the texts of the shown labels of that name, so this
                // checks that the confirm button reads Recall and that no other shown right_btn
                // label appears.
                Assert.Equal(new[] { "Recall" }, GameFixture.Shown("PromptInfo", "right_btn"));
                GameObject confirm = GameObject.Find("PromptInfo_uiwindow/prompt_info_page/button_tab_group/two_btn_tab_status/right_btn");
                // Assert.Single both requires exactly one action_recall from the click and returns
                // its keys.
                Dictionary<string, string> sent = Assert.Single(m_game.Requests("action_recall", () => Assert.True(UICamera.Click(confirm))));
                Assert.Equal(new[] { "9900017", "-1" }, new[] { sent["key0"], sent["key1"] });
            }
            finally
            {
                m_game.Close("PromptInfo");
                m_game.Close("March");
                m_game.PutBack("svr_action_list", actions);
            }
        }

        // Brenna's city (128,254, where players and al_members place it), the player in her Iron Wolves: its tile shows the
        // member's city page, whose reinforce button opens MarchSelect on the reinforcements her city takes (its tile's 20,000)
        [Fact]
        public void AMembersCityShowsTheMembersPageWhoseReinforceOpensTheMarch()
        {
            try
            {
                // The player must be in Brenna's alliance for her city to be shown as a member's;
                // the Alliance window the join leaves open is closed before the map.
                m_game.JoinTheFirstRecommendedAlliance();
                m_game.Close("Alliance");
                m_game.OpenWorldMap();
                Tap("128,254");
                Assert.Equal("Brenna", Text("WorldmapTile_uiwindow/player_city_page/detail_info/player_name_desc"));
                // The search includes inactive objects, and Single requires exactly one
                // member_city_status in the window, whether shown or not.
                Transform member = GameObject.Find("WorldmapTile_uiwindow").GetComponentsInChildren<Transform>(true).Single(t => t.name == "member_city_status");
                Assert.True(member.gameObject.activeSelf);
                // Only the direct children of the status root are checked (t.parent ==
                // member.parent); every status other than the member's must be hidden, so a
                // stranger's or an enemy's buttons are not offered too.
                Assert.All(member.parent.GetComponentsInChildren<Transform>(true).Where(t => t.parent == member.parent && t != member), t => Assert.False(t.gameObject.activeSelf));
                MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_reinforce_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MarchSelect_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                // Nothing is chosen yet, so the reinforcements read 0 out of the 20,000 her city
                // takes.
                Assert.Equal(new[] { "Reinforcements:0/20,000" }, GameFixture.Shown("MarchSelect", "reinforce_troops_desc"));
            }
            finally
            {
                // The city first, then leaving the alliance, so the next test starts as a player
                // in none.
                m_game.BackToTheCity();
                m_game.LeaveTheAlliance();
            }
        }

        // In Iron Wolves, the king Godfrey's city (130,320, where ManorMain's king location leads) names its relation to
        // his Crown Guard, which Iron Wolves' diplomacy list leaves out: none, neutral (0, as AllianceDetails reads it)
        [Fact]
        public void AnotherAlliancesCityNamesItsRelation()
        {
            try
            {
                m_game.JoinTheFirstRecommendedAlliance();
                m_game.Close("Alliance");
                // ManorMain is opened with no parameters, as the throne's own window; its king
                // location action leads to the king's city.
                m_game.Open("ManorMain", null);
                MsgManager.Broadcast(MsgHelper.Action("ManorMain", "action_kingdom_location_desc"), new Hashtable());
                // The tile's name label is checked for null before Text reads it, since the jump
                // to the king's city takes a scene move and Text throws while the label is
                // missing.
                Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("WorldmapTile_uiwindow/player_city_page/detail_info/player_name_desc") != null
                    && Text("WorldmapTile_uiwindow/player_city_page/detail_info/player_name_desc") == "Godfrey", 20f));
                Assert.Equal("Relation: Neutral", Text("WorldmapTile_uiwindow/player_city_page/detail_info/alliance_diplomacy_desc"));
            }
            finally
            {
                m_game.Close("ManorMain");
                // JumpTo returns the map to the city's place, where the other tests find their
                // cells laid out.
                JumpTo(125, 251);
                m_game.BackToTheCity();
                m_game.LeaveTheAlliance();
            }
        }

        // Another lord's city: its tile's attack button opens MarchSelect (the served city's War Hall lets troops
        // march; the dragon's icon shows in the march queue beside its select status group); the march of the chosen
        // troops goes to the server with the march time the distance and the slowest troop give, and the server's answer
        // shows it on the map as an arrow to the target and in Main's queue as an attack
        [Fact]
        public void AMarchFromMarchSelectReachesTheServerAndShowsOnTheMap()
        {
            // The march adds an action to the served list, so the list is copied to put back.
            JsonNode actions = m_game.Server.GetTable("svr_action_list");
            try
            {
                m_game.OpenWorldMap();
                // 127,251 is Bertram's city in the served map, the target of every march test
                // here.
                Tap("127,251");
                Assert.Equal("Bertram", Text("WorldmapTile_uiwindow/player_city_page/detail_info/player_name_desc"));
                MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_attack_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MarchSelect_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                // The troop names come out in the window's order, so the assert checks the served
                // troops and their order.
                List<string> troops = Program.Labels("MarchSelect_uiwindow").Where(l => l.name == "item_name").Select(l => l.text).ToList();
                Assert.Equal(new[] { "Swordsman", "Archer", "Rider" }, troops);
                // GetComponentsInChildren without true skips inactive objects, so this requires
                // the dragon's icon to be shown, not just present.
                Assert.Contains(GameObject.Find("MarchSelect_uiwindow").GetComponentsInChildren<Transform>(), t => t.name == "dragon_bg_icon");

                // with no troops chosen, the march can't go and says so
                MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_next_btn"), new Hashtable());
                // The Error window opens instead of the march being sent, and its labels carry the
                // reason.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 5f));
                Assert.Contains("Choose the troops to send first.", Program.Labels("Error_uiwindow").Select(l => l.text));
                m_game.Close("Error");

                // quick select fills the march up to its size (200) from the served troops, then the march goes
                int sent = m_game.Server.Requests.Count;
                MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_quick_select_btn"), new Hashtable());
                PlayerLoop.RunFrames(10);
                MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_next_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => m_game.Server.Requests.Skip(sent).Any(r => r["command"] == "march_attack"), 10f));
                // The first march_attack after the count is the one this test sent.
                Dictionary<string, string> march = m_game.Server.Requests.Skip(sent).First(r => r["command"] == "march_attack");
                // The target's place packed as x * 10000 + y: 127 * 10000 + 251 gives 1270251.
                Assert.Equal("1270251", march["key1"]);
                Assert.Equal("150", march["key0"]); // distance 2 at the slowest speed 80: 2 / 80 * 6000 s
                Assert.Equal("3", march["key2"]);   // the free knight
                // Troops sent per type in list order, colon separated: 80 + 80 + 40 = 200, the
                // march size quick select fills up to.
                Assert.Equal("80:80:40", march["key3"]);
                // GetMarchList(0) holds the march only once the server's answer is taken, so this
                // waits for that answer.
                Assert.True(PlayerLoop.RunUntil(() => ActionModel.GetMarchList(0).Any(a => a.m_target_city_id == 1270251), 10f));
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("Main_uiwindow").Any(l => l.name == "progress_label" && l.text == "Attacking X:127 Y:251"), 10f));
                // MarchSelect closes after the march goes; the frames after it let the map lay out
                // the march's arrow.
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("MarchSelect_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                // the march's arrow beside that of Bertram's served attack on the city
                Assert.Equal(2, GameObject.Find("WorldMap_scene").GetComponentsInChildren<WorldMapArrow>().Count(a => a.gameObject.activeInHierarchy));
                // their footprints' textures (worldmap_footprint's own) laid from the bottom along the marches
                UITexture[] footprints = GameObject.Find("WorldMap_scene").GetComponentsInChildren<UITexture>(true).Where(t => t.name == "worldmap_footprint").ToArray();
                Assert.NotEmpty(footprints);
                // All footprint textures, hidden ones too, must have the bottom pivot.
                Assert.All(footprints, f => Assert.Equal(UIBasicSprite.Pivot.Bottom, f.pivot));

                // the Main screen's march button: March lists the march, its troops and its target's place
                MsgManager.Broadcast(MsgHelper.Action("Main", "action_main_march_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("March_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                List<UILabel> labels = Program.Labels("March_uiwindow");
                // The window's title names the player's marches.
                Assert.Equal("Aldric's Marches", labels.First(l => l.name == "march_list_page_title").text);
                labels = labels.Where(l => l.transform.parent.name.EndsWith("[12]march_item")).ToList();   // its row, below the served camp's
                Assert.Equal(new[] { "K:1 X:127 Y:251" }, labels.Where(l => l.name == "march_list_location").Select(l => l.text));
                Assert.Equal(new[] { "Attack" }, labels.Where(l => l.name == "march_list_type").Select(l => l.text));
                Assert.Equal(new[] { "Marching" }, labels.Where(l => l.name == "march_list_status").Select(l => l.text));
                // the march the server keeps holds its target (Bertram's city, from the map) and its troops
                Assert.Equal(new[] { "Target: Bertram's Hold" }, labels.Where(l => l.name == "march_list_target").Select(l => l.text));
                Assert.Equal(new[] { "Troops: 200" }, labels.Where(l => l.name == "march_list_troop_num").Select(l => l.text));
                // the row's place button opens TroopPop on the march, whose owner the server filled in
                Transform pos = GameObject.Find("March_uiwindow").GetComponentsInChildren<Transform>().First(t => t.name == "march_list_pos_btn" && t.parent.parent.parent.name.EndsWith("[12]march_item"));
                Assert.True(UICamera.Click(pos.gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("TroopPop_uiwindow"), 10f));
                // The owner is filled in by the server's answer, so the label is waited on rather
                // than read at once.
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("TroopPop_uiwindow").Any(l => l.name == "owner_desc" && l.text == "Owner: Aldric"), 10f));
                m_game.Close("TroopPop");
                // WorldmapTile is closed too, so the wait on it after the place's tap below sees
                // it open anew rather than passing on an old one.
                m_game.Close("WorldmapTile");
                // the row's place (its Form sends the place label) opens the map there, on Bertram's city
                MsgManager.Broadcast(MsgHelper.Action("Main", "action_main_march_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("March_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                // The location label itself takes the tap; its row is matched by the same
                // [12]march_item suffix.
                Assert.True(UICamera.Click(GameObject.Find("March_uiwindow").GetComponentsInChildren<Transform>().First(t => t.name == "march_list_location" && t.parent.name.EndsWith("[12]march_item")).gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("WorldmapTile_uiwindow") && Text("WorldmapTile_uiwindow/player_city_page/detail_info/player_name_desc") == "Bertram", 10f));
                // so does the target's place on the march's detail (the row's tap opens it; the place's Form sends it)
                m_game.Close("WorldmapTile");
                MsgManager.Broadcast(MsgHelper.Action("Main", "action_main_march_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("March_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                // Tapping the row opens the march's detail page inside March, where the target's
                // place is tapped next.
                Transform row = GameObject.Find("March_uiwindow").GetComponentsInChildren<Transform>().First(t => t.name.EndsWith("[12]march_item"));
                Assert.True(UICamera.Click(row.gameObject));
                PlayerLoop.RunFrames(10);
                Assert.True(UICamera.Click(GameObject.Find("March_uiwindow").GetComponentsInChildren<Transform>().First(t => t.name == "detail_info_target_loc").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("WorldmapTile_uiwindow") && Text("WorldmapTile_uiwindow/player_city_page/detail_info/player_name_desc") == "Bertram", 10f));
                // Closed here; the finally block only restores the action list and refreshes the
                // tables.
                m_game.Close("March");
            }
            finally
            {
                // PutTable restores the server's copy, and BringTheServersTables makes the game
                // take it through a trip to the map.
                m_game.Server.PutTable("svr_action_list", actions);
                BringTheServersTables();
            }
        }

        // the tile's march buttons check what the march needs before they open their windows: a city without a War Hall
        // (building function 6) nor the Scouting research (62), and a player in no alliance
        [Fact]
        public void TheTilesMarchButtonsAskForWhatTheMarchNeeds()
        {
            // The city and research tables are copied before being stripped, so finally can
            // restore both.
            JsonNode city = m_game.Server.GetTable("svr_city_list");
            JsonNode research = m_game.Server.GetTable("svr_research");
            try
            {
                // DeepClone leaves the copy in city untouched, so the served copy can change
                // without losing the original.
                JsonNode without_hall = city.DeepClone();
                // 8001 is the War Hall's position in the served city, the building RallyField
                // opens on with building_pos 8001.
                without_hall[0]["building"].AsObject().Remove("8001");
                m_game.Server.PutTable("svr_city_list", without_hall);
                JsonNode without_scouting = research.DeepClone();
                // Removing research 62 makes Scouting's level 0, which the wait below checks.
                without_scouting.AsObject().Remove("62");
                m_game.Server.PutTable("svr_research", without_scouting);
                m_game.OpenWorldMap();
                // The map's answer must be taken into the models before the buttons are tried, or
                // they would still see the old War Hall and research.
                Assert.True(PlayerLoop.RunUntil(() => BuildingModel.GetMaxLevelByFunction(6) == 0 && ResearchModel.GetLevel(62) == 0, 10f));
                AsksFor("attack_btn", "Build a War Hall first.");
                AsksFor("scout_btn", "Research Scouting first.");

                // the served War Hall again: a rally needs an alliance
                m_game.Server.PutTable("svr_city_list", city);
                // A trip to the city and back to the map makes the game fetch the restored city
                // table.
                m_game.BackToTheCity();
                m_game.OpenWorldMap();
                Assert.True(PlayerLoop.RunUntil(() => BuildingModel.GetMaxLevelByFunction(6) > 0, 10f));
                AsksFor("rally_war_btn", "Join an alliance first.");
                // None of the three buttons may have opened its window; each only showed its
                // error.
                Assert.False(Program.IsOpen("MarchScout_uiwindow") || Program.IsOpen("MarchSelect_uiwindow") || Program.IsOpen("RallyTime_uiwindow"));
            }
            finally
            {
                m_game.Server.PutTable("svr_city_list", city);
                m_game.Server.PutTable("svr_research", research);
                BringTheServersTables();
            }
        }

        /// <summary>
        /// Opens Bertram's tile, sends the given button's action, and checks the Error window's
        /// message.
        /// </summary>
        void AsksFor(string button, string error)
        {
            Tap("127,251");
            MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_" + button), new Hashtable());
            // The button name is the assert's message, so a timeout names which button failed to
            // ask.
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f), button);
            // Reads the error's message label, whichever of the Error window's layouts shows it.
            Assert.Equal(error, Program.Labels("Error_uiwindow").First(l => l.name == "normal_desc" || l.name == "two_button_desc" && l.text != "").text);
            // Both windows are closed so the next call's Tap sees the tile window open afresh.
            m_game.Close("Error");
            m_game.Close("WorldmapTile");
        }

        // the tile's scout button (with the served scouting research and War Hall): MarchScout shows the gold a scout of the tile's level costs
        // and the time the scout's speed gives; its scout button sends the scout to the server, which Main's queue names
        [Fact]
        public void AScoutFromMarchScoutReachesTheServer()
        {
            // The scout adds an action to the served list, so it is copied to put back.
            JsonNode actions = m_game.Server.GetTable("svr_action_list");
            try
            {
                m_game.OpenWorldMap();
                Tap("127,251");
                MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_scout_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MarchScout_uiwindow"), 10f));
                // The window fills its cost and time from the tile's level and the scout's speed;
                // ten frames let it do so.
                PlayerLoop.RunFrames(10);
                Assert.Equal("5,000", Text("MarchScout_uiwindow/require_root/normal_status/resource_num_desc")); // level 10: game_scout[9]
                Assert.Equal("2m", Text("MarchScout_uiwindow/scout_time_root/time_lb"));                        // 2 / speed 100 * 6000 s
                // Requests counted before the scout's button, so Skip(sent) finds only what it
                // sent.
                int sent = m_game.Server.Requests.Count;
                MsgManager.Broadcast(MsgHelper.Action("MarchScout", "action_scout_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => m_game.Server.Requests.Skip(sent).Any(r => r["command"] == "march_scout"), 10f));
                Dictionary<string, string> scout = m_game.Server.Requests.Skip(sent).First(r => r["command"] == "march_scout");
                // key0 is the march's seconds: distance 2 / speed 100 * 6000 = 120, the same two
                // minutes the window showed.
                Assert.Equal("120", scout["key0"]);
                // The target's place packed as x * 10000 + y, as for the march.
                Assert.Equal("1270251", scout["key1"]);
                // MarchScout closes once the scout is sent.
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("MarchScout_uiwindow"), 10f));
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("Main_uiwindow").Any(l => l.name == "progress_label" && l.text == "Scouting X:127 Y:251"), 10f));
            }
            finally
            {
                m_game.Close("MarchScout");
                m_game.PutBack("svr_action_list", actions);
                m_game.BackToTheCity();
            }
        }

        // the tile's march boost button: MarchEffect opens on the march speed items' page
        [Fact]
        public void MarchEffectOffersTheMarchBoosts()
        {
            try
            {
                m_game.OpenWorldMap();
                Tap("127,251");
                // The tile's boost action goes by this name, though it opens MarchEffect.
                MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_improve_march_num"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MarchEffect_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // The title and text are read from the open page, showing it opened on the march
                // speed items' page.
                Assert.Equal("March Boosts", Text("MarchEffect_uiwindow/window_title_desc"));
                Assert.Equal("Use an item to speed up your marches.", Text("MarchEffect_uiwindow/desc"));
            }
            finally
            {
                m_game.Close("MarchEffect");
                m_game.BackToTheCity();
            }
        }

        // a tap on a served monster's cell opens MapMonster with its name, level, place and health (its bar shows, also after
        // the elite monster's hid it); its icon opens MonsterHelp
        [Fact]
        public void AMonstersTileShowsItAndItsHelp()
        {
            try
            {
                m_game.OpenWorldMap();
                // The elite monster at 123,253 is opened first: its window hides the health bar,
                // and the check below shows the ordinary monster's window shows it again.
                GameObject elite = GameObject.Find("WorldMap_scene").GetComponentsInChildren<Transform>(true).First(t => t.name == "123,253").gameObject;
                // The block click is broadcast as a tap on the cell sends it, with the cell and a
                // screen position; Tap would wait for WorldmapTile, which a monster cell does not
                // open.
                MsgManager.Broadcast(MsgHelper.Action("WorldMap", "action_block_click"), new Hashtable { { "block", elite }, { "block_screen_pos", Vector3.zero } });
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MapMonster_uiwindow"), 10f));
                m_game.Close("MapMonster");
                GameObject cell = GameObject.Find("WorldMap_scene").GetComponentsInChildren<Transform>(true).First(t => t.name == "123,251").gameObject;
                MsgManager.Broadcast(MsgHelper.Action("WorldMap", "action_block_click"), new Hashtable { { "block", cell }, { "block_screen_pos", Vector3.zero } });
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MapMonster_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                // A monster's cell opens MapMonster in place of the tile window.
                Assert.False(Program.IsOpen("WorldmapTile_uiwindow"));
                string info = "MapMonster_uiwindow/monster_page/monster_info/";
                Assert.Equal("Goblin Raiders Lv.2", Text(info + "monster_name_desc"));   // doc_tile 301, the tile's level
                Assert.Equal("K:1 X:123 Y:251", Text(info + "monster_location_desc"));
                Assert.Equal("50.00%", Text(info + "monster_hp_progress_bar/monster_hp_value_desc")); // 5000 of 10000
                // The bar's own object must be active in the hierarchy, which the elite monster's
                // window had turned off.
                Assert.True(GameObject.Find(info + "monster_hp_progress_bar").activeInHierarchy);
                // the dragon's energy against the monster's cost (10): nothing thrown, and the map is not asked for again
                // and again (the served reinforcement in the city is no change)
                int sent = m_game.Server.Requests.Count;
                PlayerLoop.RunFrames(90);
                Assert.Equal("40/100", Text("MapMonster_uiwindow/monster_page/hero_energy_progress_bar/hero_energy_desc"));
                // At most one map_get in those 90 frames, so the window does not keep asking for
                // the map.
                Assert.True(m_game.Server.Requests.Skip(sent).Count(r => r["command"] == "map_get") < 2);
                MsgManager.Broadcast(MsgHelper.Action("MapMonster", "action_monster_icon"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MonsterHelp_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // MonsterHelp writes the level before the name, while MapMonster writes it after.
                Assert.Equal("Lv.2 Goblin Raiders", Text("MonsterHelp_uiwindow/basic_info_root/title_name_desc"));
                Assert.Equal("A war band of goblins.", Text("MonsterHelp_uiwindow/basic_info_root/desc")); // doc_tile's level 2 text
            }
            finally
            {
                m_game.Close("MonsterHelp");
                m_game.Close("MapMonster");
                m_game.BackToTheCity();
            }
        }

        // the monster's attack button (with the served War Hall) sends the dragon to it, with the time the dragon's
        // flying speed gives (basic factor 62: distance 2 / 100 * 6000 s)
        [Fact]
        public void TheDragonsAttackOnTheMonsterReachesTheServer()
        {
            try
            {
                m_game.OpenWorldMap();
                // 123,251 is the ordinary monster; its block click is broadcast, since Tap waits
                // for the tile window.
                GameObject cell = GameObject.Find("WorldMap_scene").GetComponentsInChildren<Transform>(true).First(t => t.name == "123,251").gameObject;
                MsgManager.Broadcast(MsgHelper.Action("WorldMap", "action_block_click"), new Hashtable { { "block", cell }, { "block_screen_pos", Vector3.zero } });
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MapMonster_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                // Single requires exactly one march_dragon_attack from the attack button and
                // returns its keys.
                Dictionary<string, string> attack = Assert.Single(m_game.Requests("march_dragon_attack",
                    () => MsgManager.Broadcast(MsgHelper.Action("MapMonster", "action_hero_attack_btn"), new Hashtable())));
                // The monster's place packed as x * 10000 + y: 123 * 10000 + 251 gives 1230251.
                Assert.Equal("1230251", attack["key1"]);
                // key0 is the march's seconds, 2 / 100 * 6000 = 120, as the comment above the test
                // gives.
                Assert.Equal("120", attack["key0"]);
                // MapMonster closes once the attack is sent.
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("MapMonster_uiwindow"), 10f));
            }
            finally
            {
                m_game.Close("MapMonster");
                m_game.BackToTheCity();
            }
        }

        // HeroAddEnergy opened from MapMonster opens the tile again when it closes (WorldmapTile, which hands the monster's
        // tile to MapMonster and closes); the attack sent from MapMonster then closes it for good: the map's answer refreshes
        // no closed WorldmapTile (Unity starts no coroutine on an inactive object), so MapMonster does not open again
        [Fact]
        public void MapMonsterStaysClosedAfterItsAttackOnceHeroAddEnergyWasOpenedFromIt()
        {
            try
            {
                m_game.OpenWorldMap();
                GameObject cell = GameObject.Find("WorldMap_scene").GetComponentsInChildren<Transform>(true).First(t => t.name == "123,251").gameObject;
                MsgManager.Broadcast(MsgHelper.Action("WorldMap", "action_block_click"), new Hashtable { { "block", cell }, { "block_screen_pos", Vector3.zero } });
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MapMonster_uiwindow"), 10f));
                // HeroAddEnergy opened from MapMonster; its back button is the path that reopens
                // the tile and then MapMonster.
                MsgManager.Broadcast(MsgHelper.Action("MapMonster", "action_hero_energy_add_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("HeroAddEnergy_uiwindow"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("HeroAddEnergy", "action_back_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("HeroAddEnergy_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                // After the back button, MapMonster must be open again, which is the state the
                // attack below starts from.
                Assert.True(Program.IsOpen("MapMonster_uiwindow"));
                // Requests counted before the attack, so the map_get wait below sees only the one
                // the attack leads to.
                int sent = m_game.Server.Requests.Count;
                Assert.Single(m_game.Requests("march_dragon_attack", () => MsgManager.Broadcast(MsgHelper.Action("MapMonster", "action_hero_attack_btn"), new Hashtable())));
                // the map asked for again after the attack, and its answer taken
                Assert.True(PlayerLoop.RunUntil(() => m_game.Server.Requests.Skip(sent).Any(r => r["command"] == "map_get"), 10f));
                // A full second after the map_get lets its answer be taken, which is when a closed
                // WorldmapTile could have reopened MapMonster.
                PlayerLoop.Run(1f);
                Assert.False(Program.IsOpen("MapMonster_uiwindow"));
            }
            finally
            {
                m_game.Close("HeroAddEnergy");
                m_game.Close("MapMonster");
                m_game.BackToTheCity();
            }
        }

        // the dragon's attack on the served elite monster (Goblin Warlord, server type 9): the server's answer shows the
        // challenger reward (svr_reward_window_new type 19), so PopTipsCtl pops DragonChallengerReward with the reward's
        // name; its open button uses the item (item_use) and OpenItem shows what the chest gave
        [Fact]
        public void TheDragonsAttackOnTheEliteMonsterPopsTheChallengerReward()
        {
            // Using the chest takes it out of the served bag, so the bag is copied to put back.
            JsonNode bag = m_game.Server.GetTable("svr_bag");   // the chest used leaves the bag
            try
            {
                m_game.OpenWorldMap();
                // the pops come one at a time: what the login popped is dismissed first
                m_game.Close("CastleReward");
                // 123,253 is the served elite monster, the one the reward comes from.
                GameObject cell = GameObject.Find("WorldMap_scene").GetComponentsInChildren<Transform>(true).First(t => t.name == "123,253").gameObject;
                MsgManager.Broadcast(MsgHelper.Action("WorldMap", "action_block_click"), new Hashtable { { "block", cell }, { "block_screen_pos", Vector3.zero } });
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MapMonster_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                Assert.Equal("Challenger: Aldric", Text("MapMonster_uiwindow/monster_page/monster_info/challenger_name_desc"));
                Dictionary<string, string> attack = Assert.Single(m_game.Requests("march_dragon_attack",
                    () => MsgManager.Broadcast(MsgHelper.Action("MapMonster", "action_hero_attack_btn"), new Hashtable())));
                // The elite monster's place packed as x * 10000 + y.
                Assert.Equal("1230253", attack["key1"]);
                // The reward pops only after the server's answer is taken and the pop queue
                // reaches it, hence the longer wait.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("DragonChallengerReward_uiwindow"), 15f));
                PlayerLoop.RunFrames(5);
                GameObject window = GameObject.Find("DragonChallengerReward_uiwindow");
                Assert.Equal("Supply Chest", window.GetComponentsInChildren<UILabel>().Single(l => l.name == "reward_desc").text);
                Dictionary<string, string> use = Assert.Single(m_game.Requests("item_use",
                    () => Assert.True(UICamera.Click(window.transform.Find("can_collect_tab/open_btn").gameObject))));
                // key0 is the item used, the chest's id.
                Assert.Equal("3001", use["key0"]);
                // OpenItem opens and DragonChallengerReward closes, both from the item_use answer.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("OpenItem_uiwindow") && !Program.IsOpen("DragonChallengerReward_uiwindow"), 10f));
            }
            finally
            {
                m_game.Close("OpenItem");
                m_game.Close("DragonChallengerReward");
                m_game.Close("MapMonster");
                m_game.BackToTheCity();
                // The bag is put back after leaving the map, so the next test starts with the
                // chest in it again.
                m_game.PutBack("svr_bag", bag);
            }
        }

        // a tap on a served monster nest's cell opens MapNest: its name, level and place, its time left (hours: init sets
        // its end three hours on), nobody holds it, and the player (in no alliance) is told to join one to gather there
        [Fact]
        public void AMonsterNestsTileShowsIt()
        {
            try
            {
                m_game.OpenWorldMap();
                // 121,251 is the served nest no one holds; the block click is broadcast, since the
                // nest opens MapNest and not the tile.
                GameObject cell = GameObject.Find("WorldMap_scene").GetComponentsInChildren<Transform>(true).First(t => t.name == "121,251").gameObject;
                MsgManager.Broadcast(MsgHelper.Action("WorldMap", "action_block_click"), new Hashtable { { "block", cell }, { "block_screen_pos", Vector3.zero } });
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MapNest_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                Assert.Equal("Lv.1 Wolf Den", Text("MapNest_uiwindow/nest_page/city_name_desc"));   // doc_tile 401
                Assert.Equal("K:1 X:121 Y:251", Text("MapNest_uiwindow/nest_page/city_location_desc"));
                // The end three hours on, less the seconds the test has taken, reads as 2h or 3h;
                // the word boundary after h lets the minutes follow.
                Assert.Matches(@"^[23]h\b", Text("MapNest_uiwindow/nest_page/detail_info/detail_info/left_time_root/left_time_desc"));
                Assert.Equal("Unoccupied", Text("MapNest_uiwindow/nest_page/detail_info/alliance_status/name_desc"));
                // GameObject.Find only finds active objects, so NotNull means the no-alliance
                // status is shown and Null that the own-occupation status is not.
                Assert.NotNull(GameObject.Find("MapNest_uiwindow/nest_page/status_root/no_join_alliance_status"));
                Assert.Null(GameObject.Find("MapNest_uiwindow/nest_page/status_root/occupied_myself_status"));
            }
            finally
            {
                m_game.Close("MapNest");
                m_game.BackToTheCity();
            }
        }

        // the nest beside it (121,253) is held by Corliss of Iron Wolves: the player in Iron Wolves, its tile shows the ally's
        // page, with its gatherers, its supply (its first reward, the nest a mine to MapModel) and its occupy button, which
        // opens MarchSelect to gather there, its load up to the supply; the gather goes to the server (march_occupy)
        [Fact]
        public void ANestHeldByAnAllyShowsTheAllysPageAndItsOccupyGathersThere()
        {
            JsonNode actions = m_game.Server.GetTable("svr_action_list");
            try
            {
                // The player must be in Corliss's alliance to get the ally's page; the Alliance
                // window the join leaves open is closed first.
                m_game.JoinTheFirstRecommendedAlliance();
                m_game.Close("Alliance");
                m_game.OpenWorldMap();
                // 121,253 is the nest Corliss holds.
                GameObject cell = GameObject.Find("WorldMap_scene").GetComponentsInChildren<Transform>(true).First(t => t.name == "121,253").gameObject;
                MsgManager.Broadcast(MsgHelper.Action("WorldMap", "action_block_click"), new Hashtable { { "block", cell }, { "block_screen_pos", Vector3.zero } });
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MapNest_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                Assert.Equal("Corliss", Text("MapNest_uiwindow/nest_page/detail_info/alliance_status/name_desc"));
                Transform status = GameObject.Find("MapNest_uiwindow/nest_page/status_root").transform;
                // Only the direct children of the status root are checked, and ally_status must be
                // the only one of them shown.
                Assert.Equal(new[] { "ally_status" }, status.GetComponentsInChildren<Transform>(true).Where(t => t.parent == status && t.gameObject.activeSelf).Select(t => t.name));
                Assert.Equal("Gatherers: 3/5", Text("MapNest_uiwindow/nest_page/status_root/ally_status/gathering_player_num_desc"));
                Assert.True(status.Find("ally_status/occupy_root/occupy_btn").gameObject.activeSelf);
                // The supply shown is the nest's first reward.
                Assert.Equal("5,000", Text("MapNest_uiwindow/nest_page/supply_num_desc"));
                Assert.True(UICamera.Click(status.Find("ally_status/occupy_root/occupy_btn").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MarchSelect_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                // Nothing is chosen yet; the load limit is the nest's supply, 5,000, shown as 5K.
                Assert.Equal(new[] { "0/5K" }, GameFixture.Shown("MarchSelect", "load_limit_progress_bar"));
                MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_quick_select_btn"), new Hashtable());
                PlayerLoop.RunFrames(10);
                // Single requires exactly one march_occupy from the next button and returns its
                // keys.
                Dictionary<string, string> gather = Assert.Single(m_game.Requests("march_occupy",
                    () => MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_next_btn"), new Hashtable())));
                // The nest's place packed as x * 10000 + y: 121 * 10000 + 253 gives 1210253.
                Assert.Equal("1210253", gather["key1"]);
            }
            finally
            {
                m_game.Close("MapNest");
                // The occupy added an action to the served list, so it is put back before the
                // alliance is left.
                m_game.PutBack("svr_action_list", actions);
                m_game.BackToTheCity();
                m_game.LeaveTheAlliance();
            }
        }

        // MapNest's equipment button: NestHelp names the nest and its reward, and lists the equipment of the nest's sub series
        // (equip_scroll_theme 4001: its scrolls shown in the store, each scroll's equipment by name)
        [Fact]
        public void NestHelpListsTheNestsEquipment()
        {
            try
            {
                m_game.OpenWorldMap();
                // The unheld nest's block click is broadcast, as in the nest test above.
                GameObject cell = GameObject.Find("WorldMap_scene").GetComponentsInChildren<Transform>(true).First(t => t.name == "121,251").gameObject;
                MsgManager.Broadcast(MsgHelper.Action("WorldMap", "action_block_click"), new Hashtable { { "block", cell }, { "block_screen_pos", Vector3.zero } });
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MapNest_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                MsgManager.Broadcast(MsgHelper.Action("MapNest", "action_equip_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("NestHelp_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal("The Wolf Den may drop this equipment:", Text("NestHelp_uiwindow/detail_info/prompt_desc"));
                Assert.Equal("Defeat the Wolf Den to win Food.", Text("NestHelp_uiwindow/detail_info/reward_desc"));
                // The equipment names come in list order, one for each scroll of the nest's
                // series.
                Assert.Equal(new[] { "Ember Helm", "Ember Plate" }, Program.Labels("NestHelp_uiwindow").Where(l => l.name == "reward_item_name_desc").Select(l => l.text));
            }
            finally
            {
                m_game.Close("NestHelp");
                m_game.Close("MapNest");
                m_game.BackToTheCity();
            }
        }

        // the tile's rally button (in an alliance, with the served War Hall and Embassy): RallyTime offers the gathering times
        // (game_rally_war), a row each; the third row's box picks an hour, and set, it hands the rally to MarchSelect, whose
        // rally (with that hour to gather) the server keeps: RallyWar lists it with room for reinforcements (buff 130), its
        // leader's slot shows a row a troop sent after a hide and a show, its locked slot (not full) opens RallyLock, and
        // dismissed (rally_dismiss), the rally is gone
        [Fact]
        public void RallyTimeOffersTheGatheringTimesAndHandsTheRallyToMarchSelect()
        {
            // Copies of the three tables the rally changes: the player's alliance, the alliance's
            // actions and the rally's detail.
            JsonNode player = m_game.Server.GetTable("svr_player");
            JsonNode al_actions = m_game.Server.GetTable("svr_al_action_list");
            JsonNode rally_info = m_game.Server.GetTable("svr_rally_war_info");
            try
            {
                JsonNode in_alliance = player.DeepClone();
                // A non-zero aid puts the served player in an alliance, which the rally button
                // requires.
                in_alliance["aid"] = 8001;
                m_game.Server.PutTable("svr_player", in_alliance);
                m_game.OpenWorldMap();
                // The rally needs the alliance and the Embassy (building function 4), so both must
                // be in the models before the button is tried.
                Assert.True(PlayerLoop.RunUntil(() => AllianceModel.HasJoin() && BuildingModel.GetMaxLevelByFunction(4) > 0, 10f));
                Tap("127,251");
                MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_rally_war_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("RallyTime_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                // Four gathering times, one time_desc for each row.
                Assert.Equal(4, Program.Labels("RallyTime_uiwindow").Count(l => l.name == "time_desc"));
                Transform window = GameObject.Find("RallyTime_uiwindow").transform;
                // Rows are named by a zero-based index, so [2]time_item is the third row.
                Transform row = window.GetComponentsInChildren<Transform>().Single(t => t.name == "[2]time_item");
                Assert.Equal("1h", row.Find("time_desc").GetComponent<UILabel>().text);
                Assert.True(UICamera.Click(row.Find("select_box_btn").gameObject));
                PlayerLoop.RunFrames(5);
                // The row's select sprite turns on once its box is tapped.
                Assert.True(row.Find("select_box_btn/select_sp").gameObject.activeSelf);
                Assert.True(UICamera.Click(window.Find("rally_time_page/set_btn").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MarchSelect_uiwindow"), 10f));
                // RallyTime closes once MarchSelect opens with the chosen time.
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("RallyTime_uiwindow"), 10f));

                // the rally goes to the server, which keeps it in the alliance's actions: RallyWar lists it, its detail
                // (rally_war_info) shows its target, and a locked slot opens RallyLock
                PlayerLoop.RunFrames(10);
                MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_quick_select_btn"), new Hashtable());
                PlayerLoop.RunFrames(10);
                // Single requires exactly one rally_attack from the next button; its reqno names
                // the rally's rows in RallyWar below.
                Dictionary<string, string> rally = m_game.Requests("rally_attack", () => MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_next_btn"), new Hashtable())).Single();
                // key4 is the gathering time in seconds: the third row's 1h is 3600.
                Assert.Equal("3600", rally["key4"]);
                // The server keeps the rally in the alliance's actions, and the model lists it
                // once the answer is taken.
                Assert.True(PlayerLoop.RunUntil(() => RallyWarModel.GetRallyWarAttack().Count == 1, 10f));
                m_game.BackToTheCity();
                MsgManager.Broadcast(MsgHelper.Action("Main", "action_rally_war_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("RallyWar_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                // The attack row is named by its index and the rally's request number, so the row
                // of this rally is found without knowing its server id.
                Transform item = GameObject.Find("RallyWar_uiwindow").GetComponentsInChildren<Transform>().First(t => t.name == "[0][" + rally["reqno"] + "]attack_list_item");
                // The 200 troops the quick select sent, against the rally's capacity of 1,200.
                Assert.Equal("200/1,200", item.Find("force_progress_bar/desc").GetComponent<UILabel>().text);
                Assert.True(UICamera.Click(item.gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("RallyWar_uiwindow").Any(l => l.name == "city_name_desc" && l.text == "Attacking Bertram's Hold"), 10f));
                PlayerLoop.RunFrames(10);
                Transform leader = GameObject.Find("RallyWar_uiwindow").GetComponentsInChildren<Transform>().First(t => t.name == "[0][" + rally["reqno"] + "]assist_list_item");
                // Hide then show re-lays out the leader's row; the troop labels must survive both.
                foreach (string button in new[] { "hide_btn", "show_btn" })
                {
                    Assert.True(UICamera.Click(leader.Find("show_status_root/" + button).gameObject));
                    PlayerLoop.RunFrames(10);
                }
                // The leader's troops per type, the same 80, 80 and 40 split that quick select
                // made for the march.
                Assert.Equal(new[] { "x80", "x80", "x40" }, leader.GetComponentsInChildren<UILabel>().Where(l => l.name == "troop_num_desc").Select(l => l.text));
                // The [1][-1] slot is the second slot, which holds no march yet.
                Transform slot = GameObject.Find("RallyWar_uiwindow").GetComponentsInChildren<Transform>().First(t => t.name == "[1][-1]assist_list_item");
                Assert.Contains(slot.GetComponentsInChildren<Transform>(), t => t.name == "lock_status");
                // The slot must show as locked and not as at its limit, so its lock button is the
                // one to tap.
                Assert.DoesNotContain(slot.GetComponentsInChildren<Transform>(), t => t.name == "limit_status");
                // The lock button is passed in the message's button entry, as the window reads it
                // from there.
                MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_lock_btn"), new Hashtable { { "button", slot.Find("slot_status_root/lock_status/lock_btn") } });
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("RallyLock_uiwindow"), 10f));
                m_game.Close("RallyLock");
                // its cancel, paid (no Recall Order in the bag), dismisses it
                MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_cancel_btn"), new Hashtable());
                // With no Recall Order in the bag, the cancel asks to pay through the
                // ForgeUnlockEquipGride window.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ForgeUnlockEquipGride_uiwindow"), 10f));
                var dismiss = m_game.Requests("rally_dismiss", () => MsgManager.Broadcast(MsgHelper.Action("ForgeUnlockEquipGride", "action_buy_btn"), new Hashtable()));
                // The dismiss names the rally by the request number its attack was sent with.
                Assert.Equal(rally["reqno"], Assert.Single(dismiss)["key0"]);
                // Once the dismiss is answered, the model holds no rally any more.
                Assert.True(PlayerLoop.RunUntil(() => RallyWarModel.GetRallyWarAttack().Count == 0, 10f));
            }
            finally
            {
                m_game.Close("ForgeUnlockEquipGride");
                m_game.Close("RallyLock");
                m_game.Close("RallyWar");
                m_game.Close("MarchSelect");
                m_game.Close("RallyTime");
                // Puts the three tables back and brings them to the game through a trip to the
                // map.
                PutBackTheRally(player, al_actions, rally_info);
            }
        }

        // the tile's transport button: TransportSelect offers the city's served resources; sending none says so; 5,000 food
        // typed in its row's input and submitted go to the server with the transport, which Main's queue names
        [Fact]
        public void TransportSelectOffersTheCitysResources()
        {
            // The transport adds an action to the served list, so the list is copied to put back.
            JsonNode actions = m_game.Server.GetTable("svr_action_list");
            try
            {
                m_game.OpenWorldMap();
                Tap("127,251");
                MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_transport_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("TransportSelect_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                List<UILabel> labels = Program.Labels("TransportSelect_uiwindow");
                // The resource rows come in this order; row [1] below is the food.
                Assert.Equal(new[] { "Food", "Wood", "Stone", "Iron", "Gold" }, labels.Where(l => l.name == "item_name_desc").Select(l => l.text));
                // Food and gold stock read from the served city, rounded to K.
                Assert.Equal("48K", labels.First(l => l.name == "food_desc").text);
                Assert.Equal("12.5K", labels.First(l => l.name == "gold_desc").text);
                // the load chosen of what a transport carries (buff 105, TRANSPORT_LIMIT)
                Assert.Equal("0/100K", labels.First(l => l.name == "desc" && l.transform.parent.name == "load_progress_bar").text);
                MsgManager.Broadcast(MsgHelper.Action("TransportSelect", "action_transport_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                // With nothing chosen, the transport is not sent and the Error window says why.
                Assert.Equal("Choose the resources to send.", Text("Error_uiwindow/error_tab_root/normal_tab/normal_desc"));
                m_game.Close("Error");
                Transform window = GameObject.Find("TransportSelect_uiwindow").transform;
                // [1]resource_list_item is the food row, the second row after the zero-based
                // index.
                UIInput food = window.GetComponentsInChildren<Transform>().Single(t => t.name == "[1]resource_list_item").Find("item_input").GetComponent<UIInput>();
                food.value = "5000";
                food.Submit();
                // The labels list keeps the same UILabel objects, so the food label now shows the
                // stock after the typed amount: 48K - 5,000 = 43K.
                Assert.Equal("43K", labels.First(l => l.name == "food_desc").text);
                // Requests counted before the click, so Skip(sent) finds only the transport.
                int sent = m_game.Server.Requests.Count;
                Assert.True(UICamera.Click(window.Find("select_resources_page/transport_btn").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => m_game.Server.Requests.Skip(sent).Any(r => r["command"] == "transport"), 10f));
                Dictionary<string, string> transport = m_game.Server.Requests.Skip(sent).First(r => r["command"] == "transport");
                Assert.Equal("1270251", transport["key1"]);
                Assert.Equal("0:5000:0:0:0", transport["key2"]); // by resource id, gold first
                Assert.Equal("110", transport["key0"]);     // the march's seconds at the transport's speed (basic factor 115)
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("TransportSelect_uiwindow"), 10f));
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("Main_uiwindow").Any(l => l.name == "progress_label" && l.text == "Transporting to X:127 Y:251"), 10f));
                // the transport queues (buff 186, TRANSPORT_QUEUE_NUM: 1) are full: the tile's transport button says so
                Assert.True(PlayerLoop.RunUntil(() => ActionModel.GetMarchList(0).Any(a => a.m_action_type == (int)ACTION_TYPE.TRANSPORT), 10f));
                Tap("127,251");
                MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_transport_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                // The full queue stops the button before TransportSelect opens.
                Assert.False(Program.IsOpen("TransportSelect_uiwindow"));
            }
            finally
            {
                m_game.Close("TransportSelect");
                m_game.PutBack("svr_action_list", actions);
                m_game.BackToTheCity();
            }
        }

        // MapManorGuide's idol places (as Main's idol guide button opens it) jump to the idol tiles: WorldmapTile shows the
        // idol's page; ManorMain's king location leads to the king's city, whose page names Godfrey
        [Fact]
        public void TheIdolsAndTheKingsCityStandOnTheMap()
        {
            try
            {
                // Main's idol guide button opens MapManorGuide with no parameters of its own.
                MsgManager.Broadcast(MsgHelper.Action("Main", "action_manor_idol_guide_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MapManorGuide_uiwindow"), 10f));
                // P2 is the second idol's entry in the guide; its place button jumps the map to
                // that idol.
                Assert.True(UICamera.Click(GameObject.Find("MapManorGuide_uiwindow/P2/lb_root/lb_btn")));
                // The label is checked for null before Text reads it, since the jump takes a scene
                // move.
                Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("WorldmapTile_uiwindow/idol_page/idol_name_desc") != null
                    && Text("WorldmapTile_uiwindow/idol_page/idol_name_desc") == "Statue of Dusk", 20f));
                Assert.Equal("K:1 X:221 Y:629", Text("WorldmapTile_uiwindow/idol_page/city_location_desc"));
                // The tile is closed so the king's jump below is seen opening it anew.
                m_game.Close("WorldmapTile");

                m_game.Open("ManorMain", null);
                // The window's title label is filled after it opens, so it is waited on.
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("ManorMain_uiwindow").Any(l => l.name == "window_title_desc" && l.text == "Throne of Aldmere"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("ManorMain", "action_kingdom_location_desc"), new Hashtable());
                // As for the idol, the label's existence is checked before its text.
                Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("WorldmapTile_uiwindow/player_city_page/detail_info/player_name_desc") != null
                    && Text("WorldmapTile_uiwindow/player_city_page/detail_info/player_name_desc") == "Godfrey", 20f));
                Assert.Equal("K:1 X:130 Y:320", Text("WorldmapTile_uiwindow/player_city_page/detail_info/city_location_desc"));
            }
            finally
            {
                m_game.Close("ManorMain");
                m_game.Close("MapManorGuide");
                JumpTo(125, 251);   // the map back on the city's place for the other tests
                m_game.BackToTheCity();
            }
        }

        // the tile's bookmark button: BookmarkRename offers the owner's name; confirmed, the bookmark goes to the server and
        // the Main screen's Bookmark list holds it after the player's own city
        [Fact]
        public void ABookmarkOfATileReachesTheServerAndTheBookmarkList()
        {
            // The bookmark adds and renames change the served list, so it is copied to put back.
            JsonNode bookmarks = m_game.Server.GetTable("svr_bookmark_list");
            try
            {
                m_game.OpenWorldMap();
                Tap("127,251");
                MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_book_mark_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("BookmarkRename_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                // The rename input is filled with the tile owner's name as the default.
                UILabel input = Program.Labels("BookmarkRename_uiwindow").First(l => l.name == "input_lb");
                Assert.Equal("Bertram", input.text);
                // Requests counted before the confirm, so Skip(sent) finds only the bookmark_add.
                int sent = m_game.Server.Requests.Count;
                // The confirm action is sent with the button itself in the message's button entry,
                // found among inactive objects too.
                MsgManager.Broadcast(MsgHelper.Action("BookmarkRename", "action_confirm_btn"), new Hashtable { { "button", GameObject.Find("BookmarkRename_uiwindow").GetComponentsInChildren<Transform>(true).First(t => t.name == "confirm_btn") } });
                Assert.True(PlayerLoop.RunUntil(() => m_game.Server.Requests.Skip(sent).Any(r => r["command"] == "bookmark_add"), 10f));
                Dictionary<string, string> add = m_game.Server.Requests.Skip(sent).First(r => r["command"] == "bookmark_add");
                // key0 is the place packed as x * 10000 + y, key1 the bookmark's name.
                Assert.Equal("1270251", add["key0"]);
                Assert.Equal("Bertram", add["key1"]);
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("BookmarkRename_uiwindow"), 10f));

                // The re_pos entry is passed as Main's bookmark button opens the list.
                m_game.Open("Bookmark", new Hashtable { { "re_pos", true } });
                string[] names = Program.Labels("Bookmark_uiwindow").Where(l => l.name.EndsWith("_item_name")).Select(l => l.text).ToArray();
                // The list shows the player's own city first, then the new bookmark, then the
                // served Goblin Raiders.
                Assert.Equal(new[] { "Aldric", "Bertram", "Goblin Raiders" }, names);
                // in edit mode, a tap on Bertram's edit button (six levels under his row, as BookmarkCtl climbs back to it)
                // opens BookmarkRename on his bookmark; a name typed and saved goes to the server (the save button reads the
                // input's label beside it)
                MsgManager.Broadcast(MsgHelper.Action("Bookmark", "action_footer_edit_btn"), new Hashtable());
                PlayerLoop.RunFrames(10);
                // Bookmark rows are named by bracketed fields ending in bookmark_item; Bertram's
                // is the one whose name holds his place 1270251.
                Transform row = GameObject.Find("Bookmark_uiwindow").GetComponentsInChildren<Transform>().Single(t => t.name.EndsWith("]bookmark_item") && t.name.Contains("1270251"));
                Assert.True(UICamera.Click(row.GetComponentsInChildren<Transform>().Single(t => t.name == "item_edit_btn").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("BookmarkRename_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                Assert.Equal("Bertram", Program.Labels("BookmarkRename_uiwindow").First(l => l.name == "input_lb").text);
                Transform rename = GameObject.Find("BookmarkRename_uiwindow").transform;
                // The value is set without Submit, since the save button reads the input's label.
                rename.Find("input_bar").GetComponent<UIInput>().value = "Bertram's keep";
                // Counted again, so Skip(sent) now finds only the bookmark_updt.
                sent = m_game.Server.Requests.Count;
                Assert.True(UICamera.Click(rename.Find("confirm_btn").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => m_game.Server.Requests.Skip(sent).Any(r => r["command"] == "bookmark_updt"), 10f));
                // key1 of the update is the new name.
                Assert.Equal("Bertram's keep", m_game.Server.Requests.Skip(sent).First(r => r["command"] == "bookmark_updt")["key1"]);
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("BookmarkRename_uiwindow"), 10f));
                // the list holds the bookmark renamed
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("Bookmark_uiwindow").Any(l => l.name.EndsWith("_item_name") && l.text == "Bertram's keep"), 10f));
                m_game.Close("Bookmark");
            }
            finally
            {
                // The list goes back on the server, and the trip to the map brings it to the game.
                m_game.Server.PutTable("svr_bookmark_list", bookmarks);
                BringTheServersTables();
            }
        }

        // CoordJump's jump to the place typed in its inputs: the map opens there on the place's tile (WorldmapTile)
        void JumpTo(int x, int y)
        {
            // Open returns the CoordJump window's root, under which the kingdom page's inputs are
            // found.
            GameObject jump = m_game.Open("CoordJump");
            // One pass per coordinate: each pair is the input's name and the value typed into it.
            foreach (string[] coord in new[] { new[] { "kindom_x_input", x.ToString() }, new[] { "kindom_y_input", y.ToString() } })
            {
                UIInput input = jump.transform.Find("kindom_map_page/" + coord[0]).GetComponent<UIInput>();
                input.value = coord[1];
                // Submit makes the window take the typed value, as the kingdom jump test does for
                // its input.
                input.Submit();
            }
            Assert.True(UICamera.Click(jump.transform.Find("kindom_map_page/btn_root/kindom_jump_btn").gameObject));
            // The jump opens the tile window on that place, and the model's tile there must be
            // valid, so the map around it has been fetched.
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("WorldmapTile_uiwindow") && MapModel.GetTile(new Coord(x, y)).m_is_valid, 20f));
            // Twenty frames let the tile window fill its labels before the caller reads them.
            PlayerLoop.RunFrames(20);
        }

        // the served farmland beside the city (125,253, server type 2), its cell tapped: its tile shows the resource page
        // with the food it holds; its occupy button opens MarchSelect, whose gather goes to the server (march_occupy); so
        // does a camp from the empty tile beside it (126,252, its camp button: march_camp), which Main's queue names a camp
        [Fact]
        public void AGatherAndACampFromTheirTilesReachTheServer()
        {
            // The gather and the camp add actions to the served list, so it is copied to put back.
            JsonNode actions = m_game.Server.GetTable("svr_action_list");
            try
            {
                m_game.OpenWorldMap();
                // 125,253 is the served farmland beside the city.
                Tap("125,253");
                Assert.True(Program.IsOpen("WorldmapTile_uiwindow"));
                Assert.Equal("Lv.3 Farmland", Text("WorldmapTile_uiwindow/resource_station_page/resource_name_desc"));
                // Several supply_num_desc labels exist on the tile's pages; Single requires
                // exactly one of them shown.
                Assert.Equal("20,000", Program.Labels("WorldmapTile_uiwindow").Single(l => l.name == "supply_num_desc" && l.gameObject.activeInHierarchy).text);
                MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_occupy_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MarchSelect_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_quick_select_btn"), new Hashtable());
                PlayerLoop.RunFrames(10);
                // Single requires exactly one march_occupy from the next button.
                Dictionary<string, string> gather = Assert.Single(m_game.Requests("march_occupy",
                    () => MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_next_btn"), new Hashtable())));
                // The farmland's place packed as x * 10000 + y: 125 * 10000 + 253 gives 1250253.
                Assert.Equal("1250253", gather["key1"]);
                // the server keeps the march: March lists it (an occupy, action type 13) marching
                GameObject march = m_game.Open("March", new Hashtable());
                // Only rows named with [13] are read, so the served camp's row does not count.
                Assert.Equal(new[] { "Marching" }, march.GetComponentsInChildren<UILabel>().Where(l => l.name == "march_list_status" && l.transform.parent.name.EndsWith("[13]march_item")).Select(l => l.text));
                m_game.Close("March");
                // MarchSelect may still be open behind March, so both are closed before the table
                // is put back.
                m_game.Close("MarchSelect");
                m_game.PutBack("svr_action_list", actions);   // the knight the gather took free again
                // 126,252 is the empty tile beside the farmland, whose tile offers the camp
                // button.
                Tap("126,252");
                MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_camp_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MarchSelect_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_quick_select_btn"), new Hashtable());
                PlayerLoop.RunFrames(10);
                // The camp's request number names its progress row in Main, which the wait below
                // looks for.
                string id = Assert.Single(m_game.Requests("march_camp", () => MsgManager.Broadcast(MsgHelper.Action("MarchSelect", "action_next_btn"), new Hashtable())))["reqno"];
                // The label is matched through its row's name, so a different progress row with
                // the same text would not pass.
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("Main_uiwindow").Any(l => l.name == "progress_label"
                    && l.transform.parent.parent.name == "[" + id + "]progress_list_item" && l.text == "Marching to camp at X:126 Y:252"), 10f));
            }
            finally
            {
                m_game.Close("March");
                m_game.Close("MarchSelect");
                m_game.PutBack("svr_action_list", actions);
                m_game.BackToTheCity();
            }
        }

        // the throne's place jumped to (250,600): WorldmapTile shows the served throne (server type 8) on its manor page
        // with its name and king, protected (its peace time: the holder's time, counting); its buttons open ManorRank (its
        // holders), ManorMain and ManorOccupy
        [Fact]
        public void TheThronesTileShowsItsKingAndOpensTheThronesWindows()
        {
            try
            {
                // JumpTo opens the tile window on the throne's place, so its labels can be read at
                // once.
                JumpTo(250, 600);
                Assert.Equal("Throne of Aldmere", Text("WorldmapTile_uiwindow/manor_page/manor_name_desc"));
                // Single with activeInHierarchy requires exactly one shown king label among the
                // tile's pages.
                Assert.Equal("King: (CRW)Godfrey", Program.Labels("WorldmapTile_uiwindow").Single(l => l.name == "king_desc" && l.gameObject.activeInHierarchy).text);
                UILabel time = Program.Labels("WorldmapTile_uiwindow").Single(l => l.name == "time_desc" && l.gameObject.activeInHierarchy);
                // The time label sits under peacetime_root, the root shown while the throne is
                // protected.
                Assert.Equal("peacetime_root", time.transform.parent.name);
                Assert.StartsWith("Held for ", time.text);
                // The held time must have moved from zero, so it is counting and not just laid
                // out.
                Assert.NotEqual("Held for 00:00:00", time.text);
                // The control time button opens ManorRank, whose holders' rows are waited on.
                Assert.True(UICamera.Click(GameObject.Find("WorldmapTile_uiwindow/manor_page/detail_info/manor_info_status_root/control_time_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("ManorRank_uiwindow").Any(l => l.name == "rank_name_desc" && l.text == "(CRW)Crown Guard"), 10f));
                m_game.Close("ManorRank");

                // The tile is tapped again before each of the next two buttons, so each action
                // goes to a freshly opened tile.
                Tap("250,600");
                MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_manor_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("ManorMain_uiwindow").Any(l => l.name == "window_title_desc" && l.text == "Throne of Aldmere"), 10f));
                m_game.Close("ManorMain");

                Tap("250,600");
                MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_encamped_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("ManorOccupy_uiwindow").Any(l => l.name == "target_crood_desc" && l.text == "K:1 X:250 Y:600"), 10f));
            }
            finally
            {
                // Each window the test could have left open is closed, then the map is sent back
                // to the city's place.
                foreach (string window in new[] { "ManorRank", "ManorMain", "ManorOccupy" })
                {
                    m_game.Close(window);
                }
                // the map back on the city's place, where the world button shows it to the other tests
                JumpTo(125, 251);
                m_game.BackToTheCity();
            }
        }

        // MainMetro's map buttons are one SetTab group (main_map_root): the city shows the world button, and the server map
        // button, hidden, takes no tap (the server map opens from the world, which makes the map cells' pool)
        [Fact]
        public void TheCityShowsTheWorldButtonAndNoServerMapButton()
        {
            // The map buttons sit under main_map_root in MainMetro.
            Transform map_root = GameObject.Find("MainMetro_uiwindow").transform.Find("main_map_root");
            Assert.True(map_root.Find("world_map_btn").gameObject.activeInHierarchy);
            // A hidden button takes no click, so UICamera.Click returns false for the server map
            // button here.
            Assert.False(UICamera.Click(map_root.Find("server_map_btn").gameObject));
        }

        // the server map, opened from the world, shows the served kingdom's cell; a tap on it offers to enter the kingdom,
        // and again once the kingdom was entered (the view looks the tapped cell up among the map's own cells)
        [Fact]
        public void TheServerMapShowsTheServedKingdom()
        {
            try
            {
                // The server map opens from the world map, so the world map is opened first.
                MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_world_map_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetCurScene() == "WorldMap" && GameObject.Find("WorldMap_scene") != null, 20f));
                // Two passes: the first enters the kingdom from the server map, and the second
                // checks that the tap still offers to enter after a kingdom was entered.
                for (int i = 0; i < 2; i++)
                {
                    MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_server_map_btn"), new Hashtable());
                    Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetCurScene() == "ServerMap" && GameObject.Find("ServerMap_scene") != null, 20f));
                    PlayerLoop.RunFrames(30);
                    // ServerModel places kingdom 1 at 250,500, the cell tapped below.
                    Assert.Equal(new Coord(250, 500), ServerModel.GetTileBySvrId(1).m_tile_coord);
                    // The cell is found among inactive objects too, as the map's cells may be
                    // pooled.
                    GameObject cell = GameObject.Find("ServerMap_scene").GetComponentsInChildren<Transform>(true).First(t => t.name == "250,500").gameObject;
                    Assert.True(UICamera.Click(cell));
                    Transform enter = null;
                    // The enter button appears only after the tap, so its lookup runs inside the
                    // wait, and the message names the pass that failed.
                    Assert.True(PlayerLoop.RunUntil(() => (enter = GameObject.Find("Main_uiwindow").GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == "kindom_enter_btn")) != null, 10f), "enter " + i);
                    Assert.True(UICamera.Click(enter.gameObject));
                    Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetCurScene() == "WorldMap" && GameObject.Find("WorldMap_scene") != null, 20f));
                    PlayerLoop.RunFrames(30);
                }
                // the map back on the city's place, where the world button shows it to the other tests
                JumpTo(125, 251);
            }
            finally
            {
                m_game.BackToTheCity();
            }
        }

        // the server map's second kingdom (Brightvale, 2), entered from its cell: a tile's move button (251,601) opens
        // Itemlocationshift with the Kingdom Teleport (item 333, one in the bag: its use button); the move, confirmed, reaches
        // the server, which keeps the shield it starts (an action of type 49, eight hours), and CountDown opens on the shield's
        // time left; the server keeps the city's new place and kingdom (key5, key4): Main's locate button opens the city's
        // tile at K:2 X:251 Y:601; the minute's login_get makes the city's kingdom the player's (svr_player's ksid), which the
        // Castle names, and after a switch to the city and back the world map asks for Brightvale's tiles around it;
        // kingdom 1's map then holds no tile of the city at its old place (125,251), only its camp beside it
        [Fact]
        public void AMoveToAnotherKingdomOpensCountDownAndTakesTheCityThere()
        {
            // Five tables the move changes or uses are copied first: the bag's teleport, the
            // shield's action, the player's kingdom, the city's place and the map's tiles.
            JsonNode bag = m_game.Server.GetTable("svr_bag");
            JsonNode actions = m_game.Server.GetTable("svr_action_list");
            JsonNode player = m_game.Server.GetTable("svr_player");
            JsonNode city = m_game.Server.GetTable("svr_city_list");
            JsonNode tiles = m_game.Server.GetTable("svr_map");
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_server_map_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetCurScene() == "ServerMap" && GameObject.Find("ServerMap_scene") != null, 20f));
                PlayerLoop.Run(3f);     // the kingdoms' list (svr_get) comes and the map lays its cells out again
                // The kingdom cell named 252,500 directly under world_map is the second kingdom's;
                // other objects with the same name sit elsewhere in the scene.
                GameObject cell = GameObject.Find("ServerMap_scene").GetComponentsInChildren<Transform>(true).First(t => t.name == "252,500" && t.parent.name == "world_map").gameObject;
                MsgManager.Broadcast(MsgHelper.Action("ServerMap", "action_block_click"), new Hashtable { { "block", cell } });
                PlayerLoop.Run(1f);     // the camera moves onto the kingdom, then Main offers to enter it
                Transform enter = GameObject.Find("Main_uiwindow").GetComponentsInChildren<Transform>().First(t => t.name == "kindom_enter_btn");
                Assert.True(UICamera.Click(enter.gameObject));
                // The wait checks MapModel's server id as well, since the scene name stays
                // WorldMap on either kingdom.
                Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetCurScene() == "WorldMap" && MapModel.GetMapSvrId() == 2 && GameObject.Find("WorldMap_scene") != null, 20f));
                PlayerLoop.RunFrames(30);
                // Entering the kingdom can leave a tile window open; it is closed so Tap's wait
                // sees the new one.
                m_game.Close("WorldmapTile");
                Tap("251,601");
                MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_move_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Itemlocationshift_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                GameObject window = GameObject.Find("Itemlocationshift_uiwindow");
                Assert.Equal("Kingdom Teleport", Text("Itemlocationshift_uiwindow/title_desc"));
                // The teleport's use button asks for a confirm in PromptInfo, whose right button
                // is sent next.
                Assert.True(UICamera.Click(window.GetComponentsInChildren<Transform>().First(t => t.name == "use_submit_btn").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("CountDown_uiwindow"), 15f));
                // Last picks the newest move_city_new, the one the confirm just sent.
                var move = m_game.Server.Requests.Last(r => r["command"] == "move_city_new");
                // key0 is the item used (333), key4 the kingdom (2), key5 the new place packed as
                // x * 10000 + y: 251 * 10000 + 601 gives 2510601.
                Assert.Equal(new[] { "333", "2", "2510601" }, new[] { move["key0"], move["key4"], move["key5"] });
                PlayerLoop.RunFrames(10);
                string shown = Program.Labels("CountDown_uiwindow").Single(l => l.name == "normal_desc").text;
                // The shield's eight hours, less up to a minute the test may have taken, read
                // 08:00:00 or 07:59:ss.
                Assert.Matches("^Your peace shield ends in (08:00:00|07:59:[0-5][0-9])$", shown);
                m_game.Close("CountDown");
                MsgManager.Broadcast(MsgHelper.Action("Main", "action_my_city_locate_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("WorldmapTile_uiwindow"), 10f));
                PlayerLoop.RunFrames(20);
                // Any label of the tile showing the city's new place in kingdom 2 passes.
                Assert.Contains("K:2 X:251 Y:601", Program.Labels("WorldmapTile_uiwindow").Select(l => l.text));
                m_game.BackToTheCity();
                // login_get is sent directly through NetProtocol, as the game's own minute login
                // would, so the player's kingdom is taken from svr_player.
                m_game.Requests("login_get", () => NetProtocol.AsyncRequest(new MdNetParam(Const.s_server_url, "login_get", 0, false, false, false, false, false)));
                // The Castle is opened on building 1's first function, where the kingdom's name
                // shows.
                m_game.Open("Castle", new Hashtable { { "building_pos", 1 }, { "function_idx", 1 } });
                Assert.Contains("Kingdom: Kingdom of Brightvale", Program.Labels("Castle_uiwindow").Select(l => l.text));
                m_game.Close("Castle");
                var map = m_game.Requests("map_get", () => MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_world_map_btn"), new Hashtable()), 5f);
                // key1 of the map's request is the kingdom, now Brightvale's 2.
                Assert.Equal("2", map[0]["key1"]);
                // key0 lists the asked blocks, separated by semicolons; one must be the block of x
                // 250 to 260 and y 600 to 610, the one holding the city at 251,601.
                Assert.Contains("250,260,600,610", map[0]["key0"].Split(';'));
                MdUtil.SwitchToWorldMap(1, 125, 251, true, false);
                // The wait checks the camp's name at 124,252, so kingdom 1's tiles have been taken
                // before the old place is read.
                Assert.True(PlayerLoop.RunUntil(() => MapModel.GetMapSvrId() == 1 && MapModel.GetTile(new Coord(124, 252)).m_tile_name == "Aldric's Camp", 20f));
                // Owner id 0 at 125,251 means kingdom 1 no longer holds the city there.
                Assert.Equal(0, MapModel.GetTile(new Coord(125, 251)).m_owner_id);
            }
            finally
            {
                m_game.Close("CountDown");
                m_game.Close("Castle");
                // The server's tables are put back first, then svr_player through PutBack, so the
                // player's kingdom is kingdom 1 again.
                m_game.Server.PutTable("svr_action_list", actions);
                m_game.Server.PutTable("svr_city_list", city);
                m_game.Server.PutTable("svr_map", tiles);
                m_game.PutBack("svr_player", player);
                MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_world_map_btn"), new Hashtable());
                // The map must come back on the player's server, the one UserData names, before
                // the city is shown again.
                PlayerLoop.RunUntil(() => MapModel.GetMapSvrId() == UserData.GetServerId() && SceneManager.GetCurScene() == "WorldMap", 20f);
                PlayerLoop.RunFrames(30);
                m_game.BackToTheCity();
                // The bag goes back last, with the teleport the move used.
                m_game.PutBack("svr_bag", bag);
            }
        }

        // the served War Hall's function (the building pop's button): RallyField shows the marches and troops a march takes
        [Fact]
        public void RallyFieldShowsTheMarchQueuesAndSize()
        {
            try
            {
                // 8001 is the War Hall's building position, opened on its first function as the
                // building pop's button does.
                m_game.Open("RallyField", new Hashtable { { "building_pos", 8001 }, { "function_idx", 1 } });
                Assert.Equal("2", Text("RallyField_uiwindow/march_num_item/desc"));     // buff 44
                Assert.Equal("200", Text("RallyField_uiwindow/troops_num_item/desc"));  // buff 48
            }
            finally
            {
                m_game.Close("RallyField");
            }
        }

        // the served Gem Mine's function (the building pop's button): GemMine lists the veins of the mine's level; a tap on a vein opens
        // SetGemMine with its gem rate, the workers the player's gems allow and the gems they bring; digging goes to the server
        [Fact]
        public void GemMineListsItsVeinsAndADigReachesTheServer()
        {
            JsonNode gem_mine = m_game.Server.GetTable("svr_gem_mine");
            try
            {
                // 64 is the Gem Mine's building position, opened on its first function.
                m_game.Open("GemMine", new Hashtable { { "building_pos", 64 }, { "function_idx", 1 } });
                List<UILabel> labels = Program.Labels("GemMine_uiwindow");
                Assert.Equal(new[] { "Shallow Vein", "Deep Vein" }, labels.Where(l => l.name == "gem_mine_name_desc").Select(l => l.text));
                // Each vein's dig time, in list order.
                Assert.Equal(new[] { "1 day", "3 days" }, labels.Where(l => l.name == "dig_time_lb").Select(l => l.text));

                // the mine is free, and says so beside its status (not hidden by it)
                Assert.Equal("Mining is free.", labels.Single(l => l.name == "info_top_free_desc" && l.gameObject.activeInHierarchy).text);

                // [0]gem_mine_list_item is the first vein, the Shallow Vein.
                Transform vein = GameObject.Find("GemMine_uiwindow").GetComponentsInChildren<Transform>().First(t => t.name == "[0]gem_mine_list_item");
                Assert.True(UICamera.Click(vein.gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("SetGemMine_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                string root = "SetGemMine_uiwindow/gem_mine_item_basic_root/";
                Assert.Equal("Shallow Vein", Text(root + "item_name"));
                Assert.Equal("Gems: +20.00%", Text(root + "reward_rate"));
                Assert.Equal("Workers: 5", Text(root + "worker_num"));        // the vein's most workers, as the player's gems allow
                Assert.Equal("Gems expected: 6", Text(root + "expect_gem_num")); // 5 + 5 * 20%
                // the input shows the workers the slider's change set; those typed (its submit) go with the dig
                UIInput input = GameObject.Find("SetGemMine_uiwindow").GetComponentsInChildren<UIInput>().Single(i => i.name == "item_train_slider_input");
                // The input starts at the vein's most workers, 5.
                Assert.Equal("5", input.value);
                input.value = "3";
                // Submit makes the window take the typed workers, which the worker label then
                // shows.
                input.Submit();
                Assert.Equal("Workers: 3", Text(root + "worker_num"));
                // Requests counted before the dig, so Skip(sent) finds only the start_mining.
                int sent = m_game.Server.Requests.Count;
                MsgManager.Broadcast(MsgHelper.Action("SetGemMine", "action_start_to_dig_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => m_game.Server.Requests.Skip(sent).Any(r => r["command"] == "start_mining"), 10f));
                Dictionary<string, string> dig = m_game.Server.Requests.Skip(sent).First(r => r["command"] == "start_mining");
                // key0 carries the 3 workers typed.
                Assert.Equal("3", dig["key0"]);
                // key1 is the dig time in seconds: the Shallow Vein's one day is 86400.
                Assert.Equal("86400", dig["key1"]);
                Assert.Equal("0", dig["key2"]);
                Assert.Equal("1", dig["key3"]);
                // the server keeps the dig: GemMine shows it and its time left
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("GemMine_uiwindow").Any(l => l.name == "info_top_digging_desc" && l.gameObject.activeInHierarchy), 10f));
                // The one-day dig, less the seconds passed, reads 24:00:00 or 23:mm:ss; the label
                // is polled as it counts down.
                Assert.True(PlayerLoop.RunUntil(() => System.Text.RegularExpressions.Regex.IsMatch(Program.Labels("GemMine_uiwindow").Single(l => l.name == "time_desc" && l.gameObject.activeInHierarchy).text, @"^2[34]:\d\d:\d\d$"), 5f));
            }
            finally
            {
                m_game.Close("SetGemMine");
                m_game.Close("GemMine");
                // The gem mine's table goes back, and Reload restarts the game on it; the next
                // test's constructor waits for Main after that reload.
                m_game.Server.PutTable("svr_gem_mine", gem_mine);
                m_game.Reload();
            }
        }

        // the Main screen's rally button: RallyWar opens on its attack page; the served player leads no rally, so it says none
        [Fact]
        public void RallyWarShowsNoRallyForThePlayer()
        {
            // Main's rally button opens RallyWar, on its attack page.
            MsgManager.Broadcast(MsgHelper.Action("Main", "action_rally_war_btn"), new Hashtable());
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("RallyWar_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal("Rally Wars", Text("RallyWar_uiwindow/war_page/window_top_root/window_title_desc"));
                // Find only finds active objects, so NotNull means the no-war status is shown and
                // Null that the status with wars is not.
                Assert.NotNull(GameObject.Find("RallyWar_uiwindow/war_page/war_tab_group/attack_tab_status/no_war_status"));
                Assert.Null(GameObject.Find("RallyWar_uiwindow/war_page/war_tab_group/attack_tab_status/have_war_status"));
            }
            finally
            {
                m_game.Close("RallyWar");
            }
        }

        // the player's rally on Bertram, preparing for an hour: its leader's march of 100 troops and room for 400 more in the
        // rally's slots (basic factor 64: 4), none of them opened yet
        // the player in an alliance (9800) with his rally on Bertram served (svr_al_action_list, its detail svr_rally_war_info):
        // Main's rally button opens RallyWar on it
        void OpenTheServedRally(JsonNode player)
        {
            // DeepClone keeps the caller's copy of the player untouched for putting back.
            JsonNode in_alliance = player.DeepClone();
            // Aid 9800 is the alliance that Rally() serves the rally in.
            in_alliance["aid"] = 9800;
            m_game.Server.PutTable("svr_player", in_alliance);
            // The alliance's actions hold the rally under its id 9801.
            m_game.Server.PutTable("svr_al_action_list", new JsonObject { ["9801"] = Rally() });
            // The rally's detail has the same rally as its main action and no reinforcing
            // attackers.
            m_game.Server.PutTable("svr_rally_war_info", new JsonObject { ["main_action"] = Rally(), ["reinforce_attacker"] = new JsonArray() });
            // A trip to the map brings the changed tables into the game.
            BringTheServersTables();
            // The model must hold exactly the served rally before RallyWar is opened.
            Assert.True(PlayerLoop.RunUntil(() => RallyWarModel.GetRallyWarAttack().Count == 1, 10f));
            MsgManager.Broadcast(MsgHelper.Action("Main", "action_rally_war_btn"), new Hashtable());
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("RallyWar_uiwindow"), 10f));
            PlayerLoop.RunFrames(10);
        }

        // the tables a rally test changed, put back and brought to the game
        void PutBackTheRally(JsonNode player, JsonNode al_actions, JsonNode rally_info)
        {
            // Puts back the three tables a rally test changed, and a trip to the map brings them
            // to the game.
            m_game.Server.PutTable("svr_player", player);
            m_game.Server.PutTable("svr_al_action_list", al_actions);
            m_game.Server.PutTable("svr_rally_war_info", rally_info);
            BringTheServersTables();
        }

        /// <summary>
        /// Builds the served rally as a new node on each call: System.Text.Json throws when a node
        /// that already has a parent is added to a second parent, and the rally goes into two
        /// tables. Its start is now and its end now + 3600, an hour of preparing; its 100 troops
        /// and reinforce limit of 400 give the 100/500 that RallyWar shows.
        /// </summary>
        static JsonNode Rally()
        {
            long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return JsonNode.Parse("{\"basic\": [9801, 1001, 1250251, 9800, 1002, 1270251, 0, " + now + ", 3600, " + (now + 3600) + ", 24, 8, 0, 0, 0, 0, 1, 1, 0],"
                + " \"name_info\": {\"source\": [\"Aldric\", \"Aldric's Keep\", \"Iron Wolves\", \"IWF\"], \"target\": [\"Bertram\", \"Bertram's Hold\", \"\", \"\"]},"
                + " \"param\": {\"troop\": [100], \"troop_num\": 100, \"knight\": [], \"dragon\": []},"
                + " \"rally_attacker\": {\"reinforce_troop_num\": 0, \"reinforce_troop_force\": 0, \"total_troop_num\": 100, \"total_troop_force\": 500,"
                + " \"reinforce_troop_limit\": 400, \"slot\": [], \"total_troop\": [100]}}");
        }

        // the Main screen's rally button with the player's rally served (svr_al_action_list): RallyWar lists it; its detail
        // (rally_war_info: svr_rally_war_info) shows its title, the target and the locked slots; a slot's lock button opens
        // RallyLock with the slot items' gem prices (items 303, 304); the leader holds a private slot already, so buying one
        // says so; a public slot is bought from the server (rally_buy_slot), and the detail asks for the rally again, which
        // shows that slot open
        [Fact]
        public void RallyLockOffersTheSlotsOfTheRallysDetail()
        {
            JsonNode player = m_game.Server.GetTable("svr_player");
            JsonNode al_actions = m_game.Server.GetTable("svr_al_action_list");
            JsonNode rally_info = m_game.Server.GetTable("svr_rally_war_info");
            try
            {
                OpenTheServedRally(player);
                List<UILabel> labels = Program.Labels("RallyWar_uiwindow");
                // The source's name info gives the tag and name: (IWF) and Aldric.
                Assert.Equal("(IWF)Aldric's Rally", labels.First(l => l.name == "source_desc").text);
                // The rally's troops against their total room: 100 now, 100 + 400 = 500.
                Assert.Equal("100/500", labels.First(l => l.name == "desc").text);

                // Requests counted before the row's tap, so the rally_war_info it sends is found.
                int sent = m_game.Server.Requests.Count;
                // The row is two levels above its source label; its name carries the rally's index
                // and id.
                Transform item = labels.First(l => l.name == "source_desc").transform.parent.parent;
                Assert.Equal("[0][9801]attack_list_item", item.name);
                Assert.True(UICamera.Click(item.gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("RallyWar_uiwindow").Any(l => l.name == "city_name_desc"), 10f));
                PlayerLoop.RunFrames(10);
                Dictionary<string, string> detail = m_game.Server.Requests.Skip(sent).First(r => r["command"] == "rally_war_info");
                // key0 is the rally's id, 9801.
                Assert.Equal("9801", detail["key0"]);
                Assert.Equal("0", detail["key1"]);
                labels = Program.Labels("RallyWar_uiwindow");
                Assert.Equal("Attacking Bertram's Hold", labels.First(l => l.name == "city_name_desc").text);
                Assert.Equal("K:1 X:127 Y:251", labels.First(l => l.name == "city_crood_desc").text);
                Assert.Contains(labels, l => l.name == "window_title_desc" && l.text == "Rally Wars");
                Transform slot = GameObject.Find("RallyWar_uiwindow").GetComponentsInChildren<Transform>().First(t => t.name == "[1][-1]assist_list_item");
                // The second slot starts locked.
                Assert.True(slot.Find("slot_status_root/lock_status").gameObject.activeSelf);

                // The lock action is sent with the slot's lock status in the message's button
                // entry.
                MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_lock_btn"), new Hashtable { { "button", slot.Find("slot_status_root/lock_status") } });
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("RallyLock_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal("Unlock a Rally Slot", Text("RallyLock_uiwindow/pop_window_frame/window_title_desc"));
                // The private slot's gem price and the public slot's below it, one for each slot
                // item.
                Assert.Equal("2,000", Text("RallyLock_uiwindow/private_status_root/buy_status/gem_num_desc"));
                Assert.Equal("500", Text("RallyLock_uiwindow/public_status_root/buy_status/gem_num_desc"));

                MsgManager.Broadcast(MsgHelper.Action("RallyLock", "action_private_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                // The served leader already holds a private slot, so the private buy is refused
                // before anything is sent.
                Assert.Equal("You hold a private slot in this rally already.", Program.Labels("Error_uiwindow").First(l => l.name == "normal_desc").text);
                m_game.Close("Error");

                // Counted again, so only the buy and the detail request after it are found.
                sent = m_game.Server.Requests.Count;
                MsgManager.Broadcast(MsgHelper.Action("RallyLock", "action_public_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => m_game.Server.Requests.Skip(sent).Any(r => r["command"] == "rally_buy_slot"), 10f));
                Dictionary<string, string> buy = m_game.Server.Requests.Skip(sent).First(r => r["command"] == "rally_buy_slot");
                // The buy names the rally (9801), the item bought (304) and its price (500).
                Assert.Equal(new[] { "9801", "0", "304", "500", "0", "0" }, new[] { buy["key0"], buy["key1"], buy["key2"], buy["key3"], buy["key4"], buy["key5"] });
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("RallyLock_uiwindow"), 10f));
                // After the buy the detail asks for the rally again.
                Assert.True(PlayerLoop.RunUntil(() => m_game.Server.Requests.Skip(sent).Any(r => r["command"] == "rally_war_info"), 10f));
                // The same slot object is polled until its public status shows, then its lock
                // status must be hidden.
                Assert.True(PlayerLoop.RunUntil(() => slot.Find("slot_status_root/public_status").gameObject.activeSelf, 10f));
                Assert.False(slot.Find("slot_status_root/lock_status").gameObject.activeSelf);
            }
            finally
            {
                m_game.Close("Error");
                m_game.Close("RallyLock");
                m_game.Close("RallyWar");
                PutBackTheRally(player, al_actions, rally_info);
            }
        }

        // an idol's tile button (WorldmapTile's idol button sends the idol's place): MapIdol asks the server for the idol's
        // state (svr_idol_detail_info: unoccupied and protected until its end time), shows its inactive page and the time
        // left, and asks no more while the time runs
        [Fact]
        public void MapIdolAsksForTheIdolsState()
        {
            // Requests counted before MapIdol opens, so its get_idol_info is found, and counted
            // later.
            int sent = m_game.Server.Requests.Count;
            // The first idol's place from Const, as WorldmapTile's idol button sends it.
            m_game.Open("MapIdol", new Hashtable { { "map_pos", Const.MAP_IDOL_POS_LIST[0] } });
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => m_game.Server.Requests.Skip(sent).Any(r => r["command"] == "get_idol_info"), 10f));
                // key0 is the idol's place, as the window was opened with.
                Assert.Equal(Const.MAP_IDOL_POS_LIST[0].ToString(), m_game.Server.Requests.Skip(sent).First(r => r["command"] == "get_idol_info")["key0"]);
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("MapIdol_uiwindow").Any(l => l.name == "unactive_detail_desc"), 10f));
                // Ninety frames while the time runs; Single then requires that no second
                // get_idol_info was sent.
                PlayerLoop.RunFrames(90);
                Assert.Single(m_game.Server.Requests.Skip(sent), r => r["command"] == "get_idol_info");
                // The shown time left must end in a number with d, h, m or s.
                Assert.Matches(@"\d+[dhms]$", Program.Labels("MapIdol_uiwindow").Single(l => l.name == "time_desc" && l.gameObject.activeInHierarchy).text);
            }
            finally
            {
                m_game.Close("MapIdol");
            }
        }

        // the Main screen's kingdom coordinates button: CoordJump starts at the player's city in the player's kingdom
        [Fact]
        public void CoordJumpStartsAtThePlayersCity()
        {
            // Main's kingdom coordinates button opens CoordJump with nothing else passed.
            MsgManager.Broadcast(MsgHelper.Action("Main", "action_kindom_coord_btn"), new Hashtable());
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("CoordJump_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                UIInput[] inputs = GameObject.Find("CoordJump_uiwindow").GetComponentsInChildren<UIInput>(true);
                // The inputs are read with inactive ones included, on the city's place and the
                // player's kingdom.
                Assert.Equal("125", inputs.First(i => i.name == "kindom_x_input").value);
                Assert.Equal("251", inputs.First(i => i.name == "kindom_y_input").value);
                Assert.Equal("1", inputs.First(i => i.name == "kindom_k_input").value);
            }
            finally
            {
                m_game.Close("CoordJump");
            }
        }

        // Main's bookmark button: in edit mode (the footer's edit button) a tap on the served Goblin Raiders bookmark's row
        // selects it, and the footer's delete button sends it to the server; the list then holds only the player's city
        [Fact]
        public void ABookmarkSelectedInEditModeIsDeleted()
        {
            // The delete changes the served bookmark list, so it is copied to put back.
            JsonNode bookmarks = m_game.Server.GetTable("svr_bookmark_list");
            MsgManager.Broadcast(MsgHelper.Action("Main", "action_bookmark_btn"), new Hashtable());
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Bookmark_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                Transform window = GameObject.Find("Bookmark_uiwindow").transform;
                Assert.True(UICamera.Click(window.Find("footer_normal_status/footer_edit_btn").gameObject));
                PlayerLoop.RunFrames(10);
                // The Goblin Raiders row, named by its kingdom, its place and a third bracketed
                // field.
                Transform row = window.GetComponentsInChildren<Transform>().Single(t => t.name == "[1][1230251][1]bookmark_item");
                // In edit mode the row's tap selects it, which its select status shows.
                Assert.True(UICamera.Click(row.gameObject));
                PlayerLoop.RunFrames(10);
                Assert.True(row.Find("edit_status/select_status").gameObject.activeInHierarchy);
                // The footer's delete button sends bookmark_del for the selected bookmarks.
                List<Dictionary<string, string>> sent = m_game.Requests("bookmark_del", () => Assert.True(UICamera.Click(window.Find("footer_edit_status/footer_delete_btn").gameObject)));
                // key0 is the bookmark's place and key1 its kingdom.
                Assert.Equal("1230251", Assert.Single(sent)["key0"]);
                Assert.Equal("1", sent[0]["key1"]);
                PlayerLoop.RunFrames(10);
                // After the delete the list holds only the player's city.
                Assert.Equal(new[] { "Aldric" }, Program.Labels("Bookmark_uiwindow").Where(l => l.name.EndsWith("_item_name")).Select(l => l.text).ToArray());
            }
            finally
            {
                m_game.Close("Bookmark");
                m_game.Server.PutTable("svr_bookmark_list", bookmarks);
                BringTheServersTables();
            }
        }

        // MapIdol's layout: the second idol (held by Iron Wolves) shows its rank tab's rows ([N]rank_item) under the
        // player's own row; a tap on Silver Oaks' row asks the server for the alliance and shows it in AllianceDetails.
        [Fact]
        public void MapIdolRankRowsOpenTheAlliancesDetails()
        {
            m_game.Open("MapIdol", new Hashtable { { "map_pos", Const.MAP_IDOL_POS_LIST[1] } });
            try
            {
                // The second idol's title label must be shown before its rank tab is tapped.
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("MapIdol_uiwindow").Any(l => l.name == "title_desc" && l.text == "Statue of Dusk" && l.gameObject.activeInHierarchy), 10f));
                GameObject window = GameObject.Find("MapIdol_uiwindow");
                // The rank tab's button is found among active objects and clicked.
                Assert.True(UICamera.Click(window.GetComponentsInChildren<Transform>().First(t => t.name == "rank_tab_btn").gameObject));
                PlayerLoop.RunFrames(5);
                // Lists the texts of the named labels from top to bottom of the screen, so the
                // asserts check the order as it is shown.
                System.Func<string, string[]> shown = name => window.GetComponentsInChildren<UILabel>().Where(l => l.name == name).OrderByDescending(l => l.transform.position.y).Select(l => l.text).ToArray();
                Assert.Equal(new[] { "(IRW)Iron Wolves", "(SOK)Silver Oaks" }, shown("item_name_desc"));
                Assert.Equal(new[] { "5200", "3100" }, shown("item_point_desc"));

                // Silver Oaks' row is named from its alliance id 3002 through Util.AddParam.
                GameObject oaks = window.GetComponentsInChildren<Transform>().First(t => t.name == Util.AddParam(3002) + "rank_item").gameObject;
                var asked = m_game.Requests("al_info_get", () => Assert.True(UICamera.Click(oaks)));
                // Single requires exactly one al_info_get from the row's tap, naming the
                // alliance's id.
                Assert.Equal("3002", Assert.Single(asked)["key0"]);
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("AllianceDetails_uiwindow").Any(l => l.name == "alliance_name" && l.text == "(SOK)Silver Oaks"), 10f));
                // Both windows are closed before the third idol's window opens on its own.
                m_game.Close("AllianceDetails");
                m_game.Close("MapIdol");

                // the third idol has lapsed: it opens on its participants, whose rows open the alliance's details too
                m_game.Open("MapIdol", new Hashtable { { "map_pos", Const.MAP_IDOL_POS_LIST[2] } });
                // The third idol's window is waited on until its participants' rows are laid out.
                Assert.True(PlayerLoop.RunUntil(() => window.GetComponentsInChildren<Transform>().Any(t => t.name == Util.AddParam(3001) + "participants_item"), 10f));
                Assert.Equal(new[] { "(SOK)Silver Oaks", "(IRW)Iron Wolves" }, shown("item_name_desc"));
                GameObject wolves = window.GetComponentsInChildren<Transform>().First(t => t.name == Util.AddParam(3001) + "participants_item").gameObject;
                asked = m_game.Requests("al_info_get", () => Assert.True(UICamera.Click(wolves)));
                // The participants' rows ask for the alliance the same way the rank rows do.
                Assert.Equal("3001", Assert.Single(asked)["key0"]);
            }
            finally
            {
                m_game.Close("AllianceDetails");
                m_game.Close("MapIdol");
            }
        }

        // MarchEffect as the tile's march boost button opens it: the served March Boost (8101) comes from its row
        // prefab; its buy button (three levels under the row, MarchEffectCtl reads the item from the row's name),
        // tapped and confirmed, buys and uses it.
        [Fact]
        public void MarchEffectBuyButtonTappedBuysTheBoost()
        {
            // Status 0 is passed as the tile's march boost button opens the window.
            GameObject window = m_game.Open("MarchEffect", new Hashtable { { "status", 0 } });
            try
            {
                Transform buy = window.GetComponentsInChildren<Transform>().Single(t => t.name == "buy_btn");
                // The row three levels above the buy button is named from its index and the item,
                // 8101.
                Assert.StartsWith("[0][8101]", buy.parent.parent.parent.name);
                Assert.True(UICamera.Click(buy.gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
                // The buy is confirmed in PromptInfo, and Single requires exactly one
                // item_buy_and_use.
                var sent = m_game.Requests("item_buy_and_use", () => MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new Hashtable())).Single();
                // key0 is the item bought and used.
                Assert.Equal("8101", sent["key0"]);
                Assert.Equal("100", sent["key2"]);
            }
            finally
            {
                m_game.Close("PromptInfo");
                m_game.Close("MarchEffect");
            }
        }

        // MarchSelect (a march on Bertram's city), its button tapped: MarchEffect opens on that button's page (its title), its
        // item's row made from the layout's template row under items_list_root (no 'has no child' logged), whose buy,
        // confirmed, sends the item. The plus button beside the troops bar opens the capacity page, listing the Army Expansion
        // (function 110); the boost button the boost page, listing the March Boost (march speed, function 10003)
        [Theory]
        [InlineData("plus_btn", "March Size", 8201)]
        [InlineData("boost_btn", "March Speed", 8101)]
        public void MarchSelectsButtonOpensItsMarchEffectPage(string button, string title, int item)
        {
            // Collects every message Unity logs while the test runs, so a "has no child" warning
            // from the row's creation can be checked.
            List<string> logged = new List<string>();
            Application.LogCallback log = (text, stack, type) => logged.Add(text);
            // The handler is added here and removed in finally, so later tests' messages are not
            // gathered.
            Application.logMessageReceived += log;
            try
            {
                m_game.OpenWorldMap();
                Tap("127,251");
                // MarchSelect is opened as for a march on Bertram's city, so its buttons are the
                // ones the march offers.
                MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_attack_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MarchSelect_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                // Single requires exactly one object with the button's name in MarchSelect.
                Assert.True(UICamera.Click(GameObject.Find("MarchSelect_uiwindow").GetComponentsInChildren<Transform>().Single(t => t.name == button).gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MarchEffect_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal(title, Text("MarchEffect_uiwindow/window_title_desc"));
                Transform buy = GameObject.Find("MarchEffect_uiwindow").GetComponentsInChildren<Transform>().Single(t => t.name == "buy_btn");
                // The row three levels above the buy button is named from its index and the item
                // of that page.
                Assert.Equal("[0][" + item + "]items_list_item", buy.parent.parent.parent.name);
                Assert.True(UICamera.Click(buy.gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
                var sent = m_game.Requests("item_buy_and_use", () => MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new Hashtable())).Single();
                // No "has no child" message may have been logged while the row was made.
                Assert.DoesNotContain(logged, l => l.Contains("has no child"));
                Assert.Equal(item.ToString(), sent["key0"]);
            }
            finally
            {
                // The log handler is removed first, whichever step failed.
                Application.logMessageReceived -= log;
                m_game.Close("PromptInfo");
                m_game.Close("MarchEffect");
                m_game.BackToTheCity();
            }
        }

        // the served rally's detail: its join says the player is in the rally already; the leader's row's hide button, tapped,
        // shows its show button, whose tap shows the hide button again, the row's troops kept through each re-layout (its slot
        // statuses under slot_status_root); the target's coordinates (their label sends its text), tapped, open the map on the
        // target's tile, whose rally button says the player leads a rally already
        [Fact]
        public void ARallyRowHidesAndShowsAgainAndItsTargetsCoordinatesOpenTheMapThere()
        {
            JsonNode player = m_game.Server.GetTable("svr_player");
            JsonNode al_actions = m_game.Server.GetTable("svr_al_action_list");
            JsonNode rally_info = m_game.Server.GetTable("svr_rally_war_info");
            try
            {
                OpenTheServedRally(player);
                GameObject window = GameObject.Find("RallyWar_uiwindow");
                // The served rally's row opens its detail, whose city name label shows once it is
                // taken.
                Assert.True(UICamera.Click(window.GetComponentsInChildren<Transform>().First(t => t.name == "[0][9801]attack_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("RallyWar_uiwindow").Any(l => l.name == "city_name_desc"), 10f));
                PlayerLoop.RunFrames(10);
                // The player leads the served rally, so the join is refused with the Error window.
                MsgManager.Broadcast(MsgHelper.Action("RallyWar", "action_join_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                Assert.Equal("You are in this rally already.", Text("Error_uiwindow/error_tab_root/normal_tab/normal_desc"));
                m_game.Close("Error");

                // The leader's row in the detail, named by its index and the rally id 9801.
                Transform row = window.GetComponentsInChildren<Transform>().First(t => t.name == "[0][9801]assist_list_item");
                // Both buttons are held as objects, so their state can be read after each
                // re-layout.
                GameObject hide = row.Find("show_status_root/hide_btn").gameObject, show = row.Find("show_status_root/show_btn").gameObject;
                Assert.True(hide.activeInHierarchy);
                Assert.True(UICamera.Click(hide));
                PlayerLoop.RunFrames(5);
                Assert.True(show.activeInHierarchy);
                Assert.False(hide.activeInHierarchy);
                // The leader's 100 troops must still show after the hide.
                Assert.Contains("x100", row.GetComponentsInChildren<UILabel>().Where(l => l.name == "troop_num_desc").Select(l => l.text));
                Assert.True(UICamera.Click(show));
                PlayerLoop.RunFrames(5);
                Assert.True(hide.activeInHierarchy);
                Assert.Contains("x100", row.GetComponentsInChildren<UILabel>().Where(l => l.name == "troop_num_desc").Select(l => l.text));

                // The target's coordinates label takes the tap, and sends its own text as the
                // place to open.
                Assert.True(UICamera.Click(Program.Labels("RallyWar_uiwindow").First(l => l.name == "city_crood_desc")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("WorldmapTile_uiwindow") && GameObject.Find("WorldmapTile_uiwindow/player_city_page/detail_info/player_name_desc") != null
                    && Text("WorldmapTile_uiwindow/player_city_page/detail_info/player_name_desc") == "Bertram", 20f));
                // The tap must open the map without an error.
                Assert.False(Program.IsOpen("Error_uiwindow"));
                MsgManager.Broadcast(MsgHelper.Action("WorldmapTile", "action_rally_war_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                // The tile's rally button is refused because the player leads a rally already.
                Assert.Equal("You lead a rally already.", Text("Error_uiwindow/error_tab_root/normal_tab/normal_desc"));
            }
            finally
            {
                m_game.Close("Error");
                m_game.Close("RallyWar");
                PutBackTheRally(player, al_actions, rally_info);
            }
        }

        // Bookmarks in two kingdoms: with Goblin Raiders (1:1230251) and a camp in kingdom 2 (2:1240251) selected in edit
        // mode, a tap on the row of kingdom 1's 1240251 selects that one (it is neither) and a second tap unselects it alone:
        // delete sends the two other pairs
        [Fact]
        public void ABookmarkWhoseKingdomAndPositionEachMatchAnotherSelectedOneIsSelectedAndUnselectedByItself()
        {
            // The bookmark list is copied and then served with three bookmarks: each entry gives
            // the kingdom, the place and, last, a name and time.
            JsonNode bookmarks = m_game.Server.GetTable("svr_bookmark_list");
            // Kingdom 2's camp and kingdom 1's near camp share the place 1240251, and Goblin
            // Raiders shares kingdom 1 with the near camp.
            m_game.PutBack("svr_bookmark_list", JsonNode.Parse(
                "[[1, 1230251, 3, \"Goblin Raiders\", 1796900000], [2, 1240251, 3, \"Far camp\", 1796900000], [1, 1240251, 3, \"Near camp\", 1796900000]]"));
            MsgManager.Broadcast(MsgHelper.Action("Main", "action_bookmark_btn"), new Hashtable());
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Bookmark_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                Transform window = GameObject.Find("Bookmark_uiwindow").transform;
                Assert.True(UICamera.Click(window.Find("footer_normal_status/footer_edit_btn").gameObject));
                PlayerLoop.RunFrames(10);
                // Each of the three rows is tapped once in edit mode, selecting all three.
                foreach (string name in new[] { "[1][1230251][1]bookmark_item", "[2][1240251][1]bookmark_item", "[1][1240251][1]bookmark_item" })
                {
                    Assert.True(UICamera.Click(window.GetComponentsInChildren<Transform>().Single(t => t.name == name).gameObject));
                    PlayerLoop.RunFrames(10);
                }
                // The near camp, the row whose kingdom matches one selected bookmark and whose
                // place matches another's.
                Transform near = window.GetComponentsInChildren<Transform>().Single(t => t.name == "[1][1240251][1]bookmark_item");
                Assert.True(near.Find("edit_status/select_status").gameObject.activeInHierarchy);
                Assert.True(UICamera.Click(near.gameObject));
                PlayerLoop.RunFrames(10);
                // The second tap unselects only the near camp; the other two stay selected.
                Assert.False(near.Find("edit_status/select_status").gameObject.activeInHierarchy);
                List<Dictionary<string, string>> sent = m_game.Requests("bookmark_del", () => Assert.True(UICamera.Click(window.Find("footer_edit_status/footer_delete_btn").gameObject)));
                // The delete sends the two remaining bookmarks: places in key0 and their kingdoms
                // in key1, paired by position, so 1230251 goes with kingdom 1 and 1240251 with
                // kingdom 2.
                Assert.Equal("1230251,1240251", Assert.Single(sent)["key0"]);
                Assert.Equal("1,2", sent[0]["key1"]);
            }
            finally
            {
                m_game.Close("Bookmark");
                // PutBack restores the served list after the Bookmark window is closed.
                m_game.PutBack("svr_bookmark_list", bookmarks);
            }
        }
    }
}
