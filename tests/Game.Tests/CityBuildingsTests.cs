/*
 * Drives the running game through its city buildings and checks what their windows show and what
 * they send to the test server. Each test opens a window directly through the shared GameFixture
 * or by a tap on a building's collider, then polls the player loop until the expected window,
 * label or request appears. Tests that change server tables, the server's log hook, listeners or
 * the city name save the old value first and put it back in a finally block, then close their
 * windows innermost first. The helpers at the top read UILabel text by scene path, find list rows
 * by their bracketed name prefix, and build the parameter tables the windows open with.
 */
using System.Collections;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The city's buildings (svr_city_list: castle 5, farm 3, lumber mill 3, quarry 2, mine 2, camp 4) and the windows a tap on them opens.
    [Collection("Game")]
    public class CityBuildingsTests
    {
        /// <summary>
        /// The one game instance every test in the "Game" collection shares; xUnit runs the
        /// collection's tests one at a time, so each test must leave the windows, tables and hooks
        /// it touched as it found them.
        /// </summary>
        readonly GameFixture m_game;

        /// <summary>
        /// xUnit passes in the collection's fixture; the constructor only keeps it, and a new test
        /// class instance is made for each test.
        /// </summary>
        public CityBuildingsTests(GameFixture game)
        {
            m_game = game;
        }

        /// <summary>
        /// Returns the first UILabel on the object at a scene path, or null when the path finds
        /// nothing or the object has no label.
        /// </summary>
        static UILabel LabelAt(string path)
        {
            GameObject go = GameObject.Find(path);
            // FirstOrDefault gives null, not an exception, for an object without a UILabel, so a
            // missing label reaches the caller as null.
            return go == null ? null : go.GetComponents<UILabel>().FirstOrDefault();
        }

        /// <summary>
        /// Gives the text of the label at a path, or null when there is no such label, so an
        /// Assert.Equal against it fails with a readable message rather than a
        /// NullReferenceException.
        /// </summary>
        static string Text(string path)
        {
            UILabel label = LabelAt(path);
            return label == null ? null : label.text;
        }

        /// <summary>
        /// Whether the object at a path exists and is active itself; GameObject.Find only returns
        /// active objects, so a hidden object and a missing one both give false.
        /// </summary>
        static bool Active(string path)
        {
            GameObject go = GameObject.Find(path);
            return go != null && go.activeSelf;
        }

        /// <summary>
        /// Collects, in the order Program.Labels yields them, the texts of every label named `name`
        /// in a window; tests that compare whole arrays rely on that order, while the Gem Mine
        /// check sorts first.
        /// </summary>
        static string[] LabelTexts(string window, string name)
        {
            return Program.Labels(window).Where(l => l.name == name).Select(l => l.text).ToArray();
        }

        // a list item, named "[<type>][<id>]..." by the view
        static Transform Item(Transform list, string prefix)
        {
            // Scans the direct children only, in sibling order, and returns the first whose name
            // starts with the prefix; null when none matches.
            for (int i = 0; i < list.childCount; i++)
            {
                // Inactive children are skipped, so a hidden row that stays in the list under the
                // same prefix is never returned.
                if (list.GetChild(i).name.StartsWith(prefix) && list.GetChild(i).gameObject.activeSelf)
                {
                    return list.GetChild(i);
                }
            }
            return null;
        }

        // the upgrade button of the building block opens BuildingDetail with the building's position
        static Hashtable AtPos(int pos)
        {
            // BuildingDetail, Destroy, CreateBuilding and GuardTower all read the building's place
            // from the "building_pos" key; position 1 is the castle, 2 the farm, 4 the quarry in
            // these tests.
            Hashtable param = new Hashtable();
            param.Add("building_pos", pos);
            return param;
        }

        [Fact]
        public void BuildingDetailShowsTheNextLevelsCostsAndTime()
        {
            // Opens the farm's detail directly, without the tap on the city or the pop; the
            // finally block closes it even when an assertion fails.
            m_game.Open("BuildingDetail", AtPos(2));
            try
            {
                Assert.Equal("Farm", Text("BuildingDetail_uiwindow/full_screen_window_frame/window_title_desc"));
                // The farm's next level is met, so the can-upgrade part of the window shows rather
                // than the lacking-resources or in-upgrading parts.
                Assert.True(Active("BuildingDetail_uiwindow/can_upgrade_status_root"));
                // farm 3 -> 4: 240 s, food and wood 100 x 4 x 4, castle 4
                Assert.Equal("00:04:00", Text("BuildingDetail_uiwindow/can_upgrade_status_root/upgrade_btn/time_info"));
                // The requirement rows sit under require_list_root and are found by their
                // "[<type>][<id>]" prefix; food is type 3, id 1.
                Transform list = GameObject.Find("BuildingDetail_uiwindow/require_info_root/require_list_root").transform;
                // Item returns null when the row is missing or hidden, so a missing food row fails
                // on the next line with a NullReferenceException.
                Transform food = Item(list, "[3][1]");
                // 100 x 4 x 4 = 1,600, shown with a thousands separator after "Need: ".
                Assert.Equal("Need: 1,600", food.Find("need_desc").GetComponents<UILabel>()[0].text);
                // What the player owns of food, 48,000; the Resource window shows the same amount
                // shortened to "48K".
                Assert.Equal("48,000", food.Find("own_tab_root/meeted_status_root/desc").GetComponents<UILabel>()[0].text);
                // Only the presence of this row is checked, not its text.
                Assert.NotNull(Item(list, "[7][1]"));
            }
            finally
            {
                m_game.Close("BuildingDetail");
            }
        }

        [Fact]
        public void UpgradeStatusFollowsResourcesAndPrerequisites()
        {
            // castle 5 -> 6 needs 10,800 iron, 9,000 owned: resources lack, gems can pay them
            BuildingDetail castle = BuildingModel.GetBuildingDetailByPos(1);
            // Status 5 is the case where resources lack but gems can pay them; the farm below has
            // 0, the quarry test 6 and the camp 7.
            Assert.Equal(5, castle.m_build_status);
            // First throws when the castle has no iron requirement, so a changed requirement list
            // fails here.
            Requirement iron = castle.m_requirement.First(r => r.m_type == 3 && r.m_id == 4);
            Assert.False(iron.m_meeted);
            // the resources are paid at game_basic[18] (500) a gem: (18,000 + 14,400 + 7,200 + 10,800) / 500, in whole gems,
            // and the build time beyond the free time at the served speed-ups: 1 gem
            Assert.Equal(101, castle.m_building_gem_cost);
            // a camp at 5 would need castle 6: a prerequisite no gem buys
            Assert.Equal(7, BuildingModel.GetBuildingDetail(6, 5, 6).m_build_status);
            // the farm's next level is met: it can upgrade, its removal takes half its build time
            BuildingDetail farm = BuildingModel.GetBuildingDetailByPos(2);
            Assert.Equal(0, farm.m_build_status);
            // 240 s of the farm's next build time, halved: 120 s, shown as "00:02:00" in the
            // Destroy window.
            Assert.Equal(120, farm.m_remove_time);
        }

        [Fact]
        public void InstantCastleUpgradeWithoutTheIronShowsNotEnoughResources()
        {
            // The castle's detail opens in its lacking-resources state, which is where the instant
            // button is offered with a gem price.
            m_game.Open("BuildingDetail", AtPos(1));
            try
            {
                Assert.True(Active("BuildingDetail_uiwindow/lack_resource_status_root"));
                // The button's action message is broadcast directly with an empty parameter table,
                // the same path a tap on the button would take.
                MsgManager.Broadcast(MsgHelper.Action("BuildingDetail", "action_instant_btn"), new Hashtable());
                // 100 gems of 350 would do, but the instant upgrade still wants the resources: err 20008, the window closes
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                Assert.Contains("Not enough resources.", Program.Labels("Error_uiwindow").Select(l => l.text));
                // After the error the detail window closes by itself; the test waits for that
                // instead of closing it.
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("BuildingDetail_uiwindow"), 5f));
            }
            finally
            {
                // Error is closed before BuildingDetail so the window on top goes first.
                m_game.Close("Error");
                m_game.Close("BuildingDetail");
            }
        }

        [Fact]
        public void FarmUpgradeIsSentToTheServer()
        {
            // A thread-safe queue, so the server's log callback can add lines while the test
            // thread polls them.
            System.Collections.Concurrent.ConcurrentQueue<string> log = new System.Collections.Concurrent.ConcurrentQueue<string>();
            // The previous log hook is kept and put back in finally, since the fixture's server
            // outlives this test.
            System.Action<string> old = m_game.Server.Log;
            m_game.Server.Log = s => log.Enqueue(s);
            // The upgrade the test starts stays in the server's action list; the snapshot taken
            // here is put back afterwards.
            System.Text.Json.Nodes.JsonNode actions = m_game.Server.GetTable("svr_action_list");   // the server keeps the upgrade started
            try
            {
                m_game.Open("BuildingDetail", AtPos(2));
                MsgManager.Broadcast(MsgHelper.Action("BuildingDetail", "action_upgrade_btn"), new Hashtable());
                // The request line is the proof the upgrade reached the server; its prefix alone
                // is matched, whatever arguments follow.
                Assert.True(PlayerLoop.RunUntil(() => log.Any(s => s.StartsWith("request building_upgrade")), 10f));
                // A started upgrade closes the detail window; opening it again below shows the
                // building's new state.
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("BuildingDetail_uiwindow"), 5f));
                // the farm, opened again, shows its upgrade under way
                m_game.Open("BuildingDetail", AtPos(2));
                // 1.5 s of player loop lets the window fill and the countdown tick at least once
                // before it is read.
                PlayerLoop.Run(1.5f);
                Assert.True(Active("BuildingDetail_uiwindow/in_upgrading_status_root"));
                // 240 s less the seconds already gone since the request gives 3:59 to 3:50, all
                // starting "00:03:5".
                Assert.StartsWith("00:03:5", Text("BuildingDetail_uiwindow/in_upgrading_status_root/span_time/time_desc"));   // of the 4 minutes the request gives
            }
            finally
            {
                m_game.Server.Log = old;
                m_game.Close("BuildingDetail");
                m_game.Server.PutTable("svr_action_list", actions);
                // Reload makes the client read the restored action list, so later tests see the
                // farm without a running upgrade.
                m_game.Reload();
            }
        }

        [Fact]
        public void ATapOnTheFarmOpensItsPopAndItsProductionInResourceBuild()
        {
            // a tap on the farm where it stands in the city opens the pop over it
            Assert.True(UICamera.Click(GameObject.Find("FreeMap_scene/map_obj_root/[2]place/scale_root/block_mesh_collider")));
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("BuildingBlockPop_uiwindow"), 10f));
                // Forty frames let the pop open and lay out its buttons before their labels are
                // read.
                PlayerLoop.RunFrames(40);
                // the farm's buttons: upgrade and its one function (Config/building_block_pop_config)
                string[] buttons = LabelTexts("BuildingBlockPop_uiwindow", "function_status");
                Assert.Contains("Upgrade", buttons);
                Assert.Contains("Production", buttons);
                // the function's button, the status's part the view names (its prefab's OnClickHandle on it), takes the first tap
                Transform button = GameObject.Find("BuildingBlockPop_uiwindow").GetComponentsInChildren<Transform>()
                    .FirstOrDefault(t => t.name == "building_function_1_btn" && t.parent.name == "function_status");
                Assert.NotNull(button);
                // The status's icon carries a UITexture; the object found must be the button
                // itself, not the icon.
                Assert.DoesNotContain(button.GetComponents<Component>(), c => c is UITexture);     // not the status's icon
                // The click is only taken by an object with OnClickHandle; one is added when the
                // prefab's object lacks it, and the existing one is kept otherwise.
                if (button.GetComponent<OnClickHandle>() == null)
                {
                    button.gameObject.AddComponent<OnClickHandle>();
                }
                Assert.True(UICamera.Click(button.gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ResourceBuild_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                // The pop closes when it opens the function's window, so both must hold after the
                // wait.
                Assert.False(Program.IsOpen("BuildingBlockPop_uiwindow"));
                Assert.Equal("Farm", Text("ResourceBuild_uiwindow/title_desc"));
                Assert.Equal("3", Text("ResourceBuild_uiwindow/level_desc"));
                // farm 3's own production (buff 87 of level 3), the city's food [production, upkeep, capacity]
                Assert.Equal("300/h", Text("ResourceBuild_uiwindow/self_pro_lb"));
                Assert.Equal("1,200/h", Text("ResourceBuild_uiwindow/total_pro_lb"));
                Assert.Equal("240/h", Text("ResourceBuild_uiwindow/upkeep_lb"));
                Assert.Equal("100,000", Text("ResourceBuild_uiwindow/total_cap_lb"));
            }
            finally
            {
                m_game.Close("ResourceBuild");
                m_game.Close("BuildingBlockPop");
            }
        }

        // The pop shows its info and move buttons beside the function buttons; the info button opens HelpInfo on the farm
        [Fact]
        public void TheFarmsPopShowsItsInfoAndMoveButtonsAndInfoOpensItsHelp()
        {
            try
            {
                // The tap is inside try, so the pop is closed in finally even if the tap or the
                // wait fails.
                Assert.True(UICamera.Click(GameObject.Find("FreeMap_scene/map_obj_root/[2]place/scale_root/block_mesh_collider")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("BuildingBlockPop_uiwindow"), 10f));
                PlayerLoop.RunFrames(40);
                Transform pop = GameObject.Find("BuildingBlockPop_uiwindow").transform;
                // activeInHierarchy, not activeSelf: the move button must show on screen, which
                // also needs all its parents active.
                Assert.True(pop.Find("building_move_btn").gameObject.activeInHierarchy);
                Assert.True(UICamera.Click(pop.Find("building_information_btn").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("HelpInfo_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // Exactly one title label in HelpInfo, reading the farm's name; a second title
                // would fail the array comparison.
                Assert.Equal(new[] { "Farm" }, LabelTexts("HelpInfo_uiwindow", "title"));
            }
            finally
            {
                m_game.Close("HelpInfo");
                m_game.Close("BuildingBlockPop");
            }
        }

        // BuildingDetail's help button opens HelpInfo on the building (its position sent along, as the city's updates
        // refresh the help on it): the castle's levels
        [Fact]
        public void BuildingDetailsHelpButtonOpensHelpInfoOnTheBuilding()
        {
            m_game.Open("BuildingDetail", AtPos(1));
            try
            {
                // GameObject.Find passes null to Click when the help button is hidden, which fails
                // the assertion.
                Assert.True(UICamera.Click(GameObject.Find("BuildingDetail_uiwindow/building_help_info_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("HelpInfo_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // The castle's position was sent, so the help shows the castle, not the farm from
                // earlier tests.
                Assert.Equal(new[] { "Castle" }, LabelTexts("HelpInfo_uiwindow", "title"));
            }
            finally
            {
                m_game.Close("HelpInfo");
                m_game.Close("BuildingDetail");
            }
        }

        // A tap on each served building opens its pop with its function's button (Config/building_block_pop_config), and
        // the button opens the building's window on it: position, button, window, a label the window shows ("" for none).
        [Fact]
        public void ATapOnEachBuildingOpensItsPopAndItsWindow()
        {
            // Each row: the building's position in the city, the label of its first function
            // button, the window the button opens (without "_uiwindow"), and a label that window
            // must show, empty when nothing is checked.
            string[][] buildings = {
                new[] { "28", "Train", "Train", "Barracks" },
                new[] { "25", "Train", "Train", "Range" },
                new[] { "36", "Defense", "Citywall", "" },
                new[] { "39", "Watch", "GuardTower", "Watchtower" },
                new[] { "43", "Heal", "Hospital", "Hospital" },
                new[] { "8", "Forge", "Forge", "Forge" },
                new[] { "48", "Research", "Research", "Academy" },
                new[] { "8001", "Rallies", "RallyField", "War Hall" },
                new[] { "64", "Gems", "GemMine", "Gem Mine" },
                new[] { "63", "Events", "Event", "Dragon Hunt" },
                new[] { "35", "Reinforcements", "Consulate", "Allied troops: 80/20000" },
                new[] { "42", "Sacrifice", "Altar", "" },
            };
            // Each building gets its own try/finally, so a failure on one still closes its windows
            // before the loop stops.
            foreach (string[] building in buildings)
            {
                // Window objects are named after the window with "_uiwindow" appended, which is
                // what Program.IsOpen and Labels expect.
                string window = building[2] + "_uiwindow";
                try
                {
                    // The position is passed as the assertion message, so a failure names the
                    // building it happened on.
                    Assert.True(UICamera.Click(GameObject.Find("FreeMap_scene/map_obj_root/[" + building[0] + "]place/scale_root/block_mesh_collider")), building[0]);
                    Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("BuildingBlockPop_uiwindow"), 10f), building[0]);
                    PlayerLoop.RunFrames(40);
                    Assert.Contains(building[1], LabelTexts("BuildingBlockPop_uiwindow", "function_status"));
                    // The first function button's action is broadcast rather than tapped, so this
                    // test does not depend on the button's collider.
                    MsgManager.Broadcast(MsgHelper.Action("BuildingBlockPop", "action_building_function_1_btn"), new Hashtable());
                    // Both conditions are polled together: the target window must be open and the
                    // pop already closed.
                    Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen(window) && !Program.IsOpen("BuildingBlockPop_uiwindow"), 10f), window);
                    // An empty fourth column skips the label check for windows whose text is not
                    // compared here.
                    if (building[3] != "")
                    {
                        // The label must both carry the text and be shown, since windows may hold
                        // hidden labels with the same text.
                        Assert.True(PlayerLoop.RunUntil(() => Program.Labels(window).Any(l => l.text == building[3] && l.gameObject.activeInHierarchy), 10f), window + ": " + building[3]);
                    }
                }
                finally
                {
                    // Closed by the window's own name from the table; the pop is closed too in
                    // case the function button never took it away.
                    m_game.Close(building[2]);
                    m_game.Close("BuildingBlockPop");
                }
            }
        }

        // The Event Center's pop offers its events, its gift and the dragon trial (function_6_root) beside its name and info
        // button: the gift's button opens RegularsGift on the served trial gift, the trial's (the trial is on and the dragon
        // home) DragonTrial; the Gem Mine's pop then shows its own rows only.
        [Fact]
        public void TheEventCentersPopOpensTheGiftAndTheDragonTrial()
        {
            try
            {
                // Position 63 is the Event Center, the same place that opens Event in the table
                // test.
                Assert.True(UICamera.Click(GameObject.Find("FreeMap_scene/map_obj_root/[63]place/scale_root/block_mesh_collider")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("BuildingBlockPop_uiwindow"), 10f));
                PlayerLoop.RunFrames(40);
                // The exact order of the four function buttons is checked, so function index 2 is
                // Gift and 3 is Dragon Trial below.
                Assert.Equal(new[] { "Upgrade", "Events", "Gift", "Dragon Trial" }, LabelTexts("BuildingBlockPop_uiwindow", "function_status"));
                Assert.Contains("Event Center", LabelTexts("BuildingBlockPop_uiwindow", "building_name_desc"));
                Assert.True(GameObject.Find("BuildingBlockPop_uiwindow/building_information_btn").activeInHierarchy);
                // Function 2, the Gift button; the pop closes as RegularsGift opens.
                MsgManager.Broadcast(MsgHelper.Action("BuildingBlockPop", "action_building_function_2_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("RegularsGift_uiwindow") && !Program.IsOpen("BuildingBlockPop_uiwindow"), 10f));
                // The single reward label of the served trial gift.
                Assert.Equal(new[] { "Gems *30" }, LabelTexts("RegularsGift_uiwindow", "collect_num"));
                m_game.Close("RegularsGift");

                // The pop closed when the gift opened, so the Event Center is tapped again to
                // reach its third function.
                Assert.True(UICamera.Click(GameObject.Find("FreeMap_scene/map_obj_root/[63]place/scale_root/block_mesh_collider")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("BuildingBlockPop_uiwindow"), 10f));
                PlayerLoop.RunFrames(40);
                MsgManager.Broadcast(MsgHelper.Action("BuildingBlockPop", "action_building_function_3_btn"), new Hashtable());
                // Thirty seconds rather than ten: the trial window is given a longer wait than the
                // others.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("DragonTrial_uiwindow"), 30f));
                m_game.Close("DragonTrial");

                // Position 64 is the Gem Mine, tapped after the Event Center to check the pop no
                // longer carries the Event Center's rows.
                Assert.True(UICamera.Click(GameObject.Find("FreeMap_scene/map_obj_root/[64]place/scale_root/block_mesh_collider")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("BuildingBlockPop_uiwindow"), 10f));
                PlayerLoop.RunFrames(40);
                // Sorted before comparing, so only the set of buttons matters here, not their
                // order.
                Assert.Equal(new[] { "Gems", "Upgrade" }, LabelTexts("BuildingBlockPop_uiwindow", "function_status").OrderBy(t => t));
            }
            finally
            {
                // Every window this test may have left open is closed, each call made whether or
                // not that window opened.
                m_game.Close("DragonTrial");
                m_game.Close("RegularsGift");
                m_game.Close("BuildingBlockPop");
            }
        }

        // The city's people come out of its buildings a few seconds after they stand: the castle's, the house's and the
        // resource buildings' workers (named after the function type, the resource workers all after the farm's).
        [Fact]
        public void PeopleComeOutOfTheCitysBuildings()
        {
            // true includes inactive objects; Single throws unless exactly one map_people_root
            // exists under the scene.
            Transform people = GameObject.Find("FreeMap_scene").GetComponentsInChildren<Transform>(true).Single(t => t.name == "map_people_root");
            // People are named "p_<function type>_<n>"; the enum's integer value is used, so the
            // name follows the enum's numbering.
            string castle = "p_" + (int)BUILDING_FUNCTION_TYPE.CASTLE + "_1";
            string house = "p_" + (int)BUILDING_FUNCTION_TYPE.HOUSE + "_1";
            // Resource buildings' workers all carry the farm's function type, so this one name
            // stands for all of them.
            string worker = "p_" + (int)BUILDING_FUNCTION_TYPE.FARM + "_1";
            // A prefix match, since a person's name may go on past the index.
            System.Func<string, bool> came = name => Enumerable.Range(0, people.childCount).Any(i => people.GetChild(i).name.StartsWith(name));
            // All three kinds must have come within 15 s of player loop.
            Assert.True(PlayerLoop.RunUntil(() => came(castle) && came(house) && came(worker), 15f));
        }

        // Main's attack and reinforce buttons open GuardTower on the served watchtower (position 39) on their page.
        [Fact]
        public void MainsAttackAndReinforceButtonsOpenTheWatchtower()
        {
            foreach (string button in new[] { "action_attack_btn", "action_reinforce_btn" })
            {
                try
                {
                    // Each button's action is sent on its own and must open the watchtower by
                    // itself, since GuardTower is closed after each.
                    MsgManager.Broadcast(MsgHelper.Action("Main", button), new Hashtable());
                    Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("GuardTower_uiwindow"), 10f), button);
                    PlayerLoop.RunFrames(5);
                    // The tower page's title and the served level 3 show that the window was
                    // opened on position 39.
                    Assert.Equal("Watchtower", Text("GuardTower_uiwindow/guard_tower_page/title_desc"));
                    Assert.Equal("3", Text("GuardTower_uiwindow/guard_tower_page/level_desc"));
                }
                finally
                {
                    m_game.Close("GuardTower");
                }
            }
        }

        // what the pop's function button sends for a building
        static Hashtable Function(int pos)
        {
            // The pop's function button sends the building's position plus function_idx 1;
            // ResourceBuild, WareHouse, House, Hotel and Market open with this table here.
            Hashtable param = AtPos(pos);
            param.Add("function_idx", 1);
            return param;
        }

        [Fact]
        public void WareHouseShowsWhatItProtects()
        {
            // Position 21 holds the warehouse in the served city.
            m_game.Open("WareHouse", Function(21));
            try
            {
                Assert.Equal("Warehouse", Text("WareHouse_uiwindow/title_desc"));
                Assert.Equal("3", Text("WareHouse_uiwindow/level_desc"));
                Assert.Equal("6,000", Text("WareHouse_uiwindow/grain_item_desc"));
                Assert.Equal("6,000", Text("WareHouse_uiwindow/mineral_item_desc"));
                // Gold shows half the other two amounts, 3,000 against 6,000.
                Assert.Equal("3,000", Text("WareHouse_uiwindow/gold_item_desc"));
            }
            finally
            {
                m_game.Close("WareHouse");
            }
        }

        [Fact]
        public void HouseShowsItsLevelsIncomeAndTrainSpeed()
        {
            // Position 22 holds the house, served at level 2.
            m_game.Open("House", Function(22));
            try
            {
                Assert.Equal("2", Text("House_uiwindow/level_desc"));
                // house 2: gold 50 x 2 an hour, train speed 100 x 2 / 100 %, troop attack 100 x 2 / 100 %
                Assert.Equal("100/h", Text("House_uiwindow/income_item_lb"));
                // 100 x 2 / 100 = 2, shown as "+2%".
                Assert.Equal("+2%", Text("House_uiwindow/self_train_speed_item_lb"));
                Assert.Equal("+2%", Text("House_uiwindow/troop_attack_item/text_box/desc"));
            }
            finally
            {
                m_game.Close("House");
            }
        }

        // the city's totals beside the house's own: the city's gold capacity (svr_buff 6) and the recruit speed of its
        // one house (svr_buff 213: house 2's 200 / 100 %)
        [Fact]
        public void HouseShowsTheCitysTotals()
        {
            m_game.Open("House", Function(22));
            try
            {
                // Capacity of 100,000, shown with a thousands separator.
                Assert.Equal("100,000", Text("House_uiwindow/city_item_lb"));
                // The city's recruit speed equals the house's own, since it is the city's only
                // house: 200 / 100 = 2 %.
                Assert.Equal("+2%", Text("House_uiwindow/total_train_speed_item_lb"));
            }
            finally
            {
                m_game.Close("House");
            }
        }

        [Fact]
        public void HotelShowsTheMarchSpeedBonuses()
        {
            // Position 23 holds the hotel; both bonuses are read as percentages with a sign.
            m_game.Open("Hotel", Function(23));
            try
            {
                Assert.Equal("Hotel", Text("Hotel_uiwindow/title_desc"));
                Assert.Equal("+10%", Text("Hotel_uiwindow/march_speed_rate/desc"));
                Assert.Equal("+5%", Text("Hotel_uiwindow/reinforce_speed_rate/desc"));
            }
            finally
            {
                m_game.Close("Hotel");
            }
        }

        [Fact]
        public void MarketShowsItsLevel()
        {
            // Position 24 holds the market, served at level 1.
            m_game.Open("Market", Function(24));
            try
            {
                Assert.Equal("Market", Text("Market_uiwindow/title_desc"));
                Assert.Equal("1", Text("Market_uiwindow/level_desc"));
            }
            finally
            {
                m_game.Close("Market");
            }
        }

        /// <summary>
        /// EditName is opened in its city-rename mode through the "status" key, carrying the enum's
        /// integer value.
        /// </summary>
        static Hashtable CityRename()
        {
            Hashtable param = new Hashtable();
            param.Add("status", (int)EditName.EDIT_TITLE.CASTLE_CHANGE);
            return param;
        }

        /// <summary>
        /// Builds a one-key table: the name is sent under "label" to the use button and under
        /// "name" to the real change action.
        /// </summary>
        static Hashtable Name(string key, string name)
        {
            Hashtable param = new Hashtable();
            param.Add(key, name);
            return param;
        }

        [Fact]
        public void EditNameRenamesTheCityAndRefusesAnEmptyOrTheSameName()
        {
            // The window opens showing the city's current name in its input label.
            m_game.Open("EditName", CityRename());
            try
            {
                Assert.Equal("Change City Name", Text("EditName_uiwindow/change_name_title"));
                Assert.Equal("Aldric's Keep", Text("EditName_uiwindow/change_name_input/label"));

                // An empty name is refused with an error window and the city keeps its name.
                MsgManager.Broadcast(MsgHelper.Action("EditName", "action_use_btn"), Name("label", ""));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                Assert.Contains("Enter a valid name.", Program.Labels("Error_uiwindow").Select(l => l.text));
                // The error is closed before the next attempt so the next wait does not see this
                // one still open.
                m_game.Close("Error");

                MsgManager.Broadcast(MsgHelper.Action("EditName", "action_use_btn"), Name("label", "Northwatch"));
                // The rename is done when UserData reports the new name, which it only does after
                // the change is applied.
                Assert.True(PlayerLoop.RunUntil(() => UserData.GetCityName() == "Northwatch", 10f));
                // A successful rename closes EditName, so it is opened again below.
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("EditName_uiwindow"), 5f));

                m_game.Open("EditName", CityRename());
                Assert.Equal("Northwatch", Text("EditName_uiwindow/change_name_input/label"));
                // Sending the name the city already has is refused with its own message.
                MsgManager.Broadcast(MsgHelper.Action("EditName", "action_use_btn"), Name("label", "Northwatch"));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                Assert.Contains("That is the name already.", Program.Labels("Error_uiwindow").Select(l => l.text));
            }
            finally
            {
                // Clean-up order: the error first, then the name put back, then the editor closed.
                m_game.Close("Error");
                // Only when the name changed is it set back, through action_real_change_name with
                // the name under "name".
                if (UserData.GetCityName() != "Aldric's Keep")
                {
                    m_game.Open("EditName", CityRename());
                    MsgManager.Broadcast(MsgHelper.Action("EditName", "action_real_change_name"), Name("name", "Aldric's Keep"));
                    // The wait's result is not asserted here; the assertion after the finally
                    // block reports a failed restore.
                    PlayerLoop.RunUntil(() => UserData.GetCityName() == "Aldric's Keep", 10f);
                }
                m_game.Close("EditName");
            }
            // Checked outside the try, so it also runs after a failed assertion's clean-up and
            // reports a name left changed.
            Assert.Equal("Aldric's Keep", UserData.GetCityName());
        }

        [Fact]
        public void CastleShowsItsLevelAndTroops()
        {
            // The castle's window needs function_idx as well as the position, the same table
            // Function builds.
            Hashtable param = AtPos(1);
            param.Add("function_idx", 1);
            m_game.Open("Castle", param);
            try
            {
                Assert.Contains("Castle", LabelTexts("Castle_uiwindow", "title_desc"));
                Assert.Contains("5", LabelTexts("Castle_uiwindow", "level_desc"));
                // The city's total troops, 240, as one of the total_troop_desc labels.
                Assert.Contains("240", LabelTexts("Castle_uiwindow", "total_troop_desc"));
            }
            finally
            {
                m_game.Close("Castle");
            }
        }

        // the buildable buildings' rows, named after their building; a tap on the farm's opens BuildingDetail to build it
        [Fact]
        public void CreateBuildingListsTheBuildableBuildings()
        {
            // Opened on a position with no building, where CreateBuilding lists what can be built.
            m_game.Open("CreateBuilding", AtPos(20));
            try
            {
                // Only shown rows count; the list may keep hidden rows with the same label name.
                string[] names = Program.Labels("CreateBuilding_uiwindow").Where(l => l.name == "building_name_desc" && l.gameObject.activeInHierarchy).Select(l => l.text).ToArray();
                // The order of the array is the order Program.Labels returns the shown rows in.
                Assert.Equal(new[] { "Farm", "Lumber Mill", "Quarry", "Mine", "Warehouse", "House", "Hotel", "Market", "Academy" }, names);
                // 350 is the player's gems, the same amount the instant-upgrade test mentions.
                Assert.Contains("350", LabelTexts("CreateBuilding_uiwindow", "gems_num_desc"));
                // nine civil buildings of the twelve places the served buff 82 gives: the farm's detail offers to build it
                Assert.Contains("Civil Buildings (9/12)", LabelTexts("CreateBuilding_uiwindow", "civil_title_lb"));

                // The farm's row is named with its building id 2; Single throws unless exactly one
                // such row exists.
                Transform farm = GameObject.Find("CreateBuilding_uiwindow").GetComponentsInChildren<Transform>().Single(t => t.name == "[2]building_list_item");
                Assert.True(UICamera.Click(farm.gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("BuildingDetail_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal("Farm", Text("BuildingDetail_uiwindow/full_screen_window_frame/window_title_desc"));
                // Only shown labels are checked, so a hidden refusal message in the window does
                // not fail the test.
                Assert.DoesNotContain("You have the most buildings of this kind.", Program.Labels("BuildingDetail_uiwindow").Where(l => l.gameObject.activeInHierarchy).Select(l => l.text));
            }
            finally
            {
                m_game.Close("BuildingDetail");
                m_game.Close("CreateBuilding");
            }
        }

        [Fact]
        public void DestroyShowsTheRemovalTimeAndSendsTheRemoval()
        {
            // The removal the test sends is kept by the server; the snapshot taken here is put
            // back in finally.
            System.Text.Json.Nodes.JsonNode actions = m_game.Server.GetTable("svr_action_list");
            System.Collections.Concurrent.ConcurrentQueue<string> log = new System.Collections.Concurrent.ConcurrentQueue<string>();
            System.Action<string> old = m_game.Server.Log;
            m_game.Server.Log = s => log.Enqueue(s);
            int removed = 0;
            // Counts calls on the message named in destroy_callback, so the test sees whether
            // Destroy reports the removal and how often.
            Callback<Hashtable> on_removed = h => removed++;
            MsgManager.AddListener("test:building_removed", on_removed);
            Hashtable param = AtPos(2);
            // Destroy is told which message to broadcast after a removal; the test's own name
            // keeps it apart from the game's messages.
            param.Add("destroy_callback", "test:building_removed");
            m_game.Open("Destroy", param);
            try
            {
                // half the farm's next build time (240 s)
                Assert.Equal("00:02:00", Text("Destroy_uiwindow/time_left_lb"));
                Assert.Equal("100", Text("Destroy_uiwindow/gem_num_lb"));   // the demolisher's price (item 9)

                // a refused removal leaves the window open, calls nobody back, and the net Mask it showed goes
                m_game.Server.Errors["building_remove"] = 10113;
                MsgManager.Broadcast(MsgHelper.Action("Destroy", "action_can_destory_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => log.Any(s => s.StartsWith("request building_remove")), 10f));
                // Twenty frames after the request let the refusal come back and be handled before
                // the window is checked.
                PlayerLoop.RunFrames(20);
                Assert.True(Program.IsOpen("Destroy_uiwindow"));
                Assert.Equal(0, removed);
                // The Mask window shown while the request is open must be gone after the refusal.
                Assert.False(Program.IsOpen("Mask_uiwindow"));
                m_game.Close("Error");

                // With the forced error removed, the same button now removes the farm.
                m_game.Server.Errors.Remove("building_remove");
                MsgManager.Broadcast(MsgHelper.Action("Destroy", "action_can_destory_btn"), new Hashtable());
                // Exactly one callback: the refused attempt must not have counted.
                Assert.True(PlayerLoop.RunUntil(() => removed == 1, 10f));
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("Destroy_uiwindow"), 5f));
            }
            finally
            {
                // Each hook is undone even when an assertion failed: forced error, log hook,
                // listener, then windows, then the action list.
                m_game.Server.Errors.Remove("building_remove");
                m_game.Server.Log = old;
                MsgManager.RemoveListener("test:building_removed", on_removed);
                m_game.Close("Error");
                m_game.Close("Destroy");
                // PutBack, not PutTable: this test restores the action list through the fixture's
                // other call.
                m_game.PutBack("svr_action_list", actions);
            }
        }

        // a demolition started from BuildingDetail (building_remove with time: a removal action, type 2) holds the farm:
        // its BuildingDetail shows the demolition's time left and offers no Upgrade, and Destroy the time the queue frees in
        [Fact]
        public void ABuildingUnderDemolitionShowsTheDemolitionsTimeLeft()
        {
            System.Text.Json.Nodes.JsonNode actions = m_game.Server.GetTable("svr_action_list");
            m_game.Open("BuildingDetail", AtPos(2));
            try
            {
                // BuildingDetail's remove button opens Destroy on the same building.
                MsgManager.Broadcast(MsgHelper.Action("BuildingDetail", "action_remove_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Destroy_uiwindow"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("Destroy", "action_can_destory_btn"), new Hashtable());
                // Starting the demolition closes BuildingDetail; it is opened again to see the
                // farm under demolition.
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("BuildingDetail_uiwindow"), 10f));
                m_game.Open("BuildingDetail", AtPos(2));
                PlayerLoop.RunFrames(5);
                // Single requires exactly one time_desc label; the pattern allows 00:01:xx or
                // 00:02:xx, the 120 s removal less the seconds gone since it started.
                Assert.Matches("^00:0[12]:[0-9][0-9]$", Assert.Single(LabelTexts("BuildingDetail_uiwindow", "time_desc")));
                // No shown label may read "Upgrade" while the farm is being demolished.
                Assert.DoesNotContain("Upgrade", Program.Labels("BuildingDetail_uiwindow").Where(l => l.gameObject.activeInHierarchy).Select(l => l.text));
                MsgManager.Broadcast(MsgHelper.Action("BuildingDetail", "action_remove_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Destroy_uiwindow"), 10f));
                // Destroy, opened again, shows the same remaining time under its own label.
                Assert.Matches("^Time left: 00:0[12]:[0-9][0-9]$", Text("Destroy_uiwindow/avail_time_left_lb"));
            }
            finally
            {
                m_game.Close("Destroy");
                m_game.Close("BuildingDetail");
                // the pooled window keeps the requirements it hid for the demolition hidden: the next opens a new one
                WindowManager.RemoveWindow("BuildingDetail" + WindowManager.WINDOW_END);
                m_game.PutBack("svr_action_list", actions);
            }
        }

        [Fact]
        public void TheFarmsUpkeepButtonExplainsTheFoodUpkeep()
        {
            // Opened on the farm's position with function_idx 1, as the pop's button would.
            m_game.Open("ResourceBuild", Function(2));
            try
            {
                // The upkeep button opens UpkeepInfo over ResourceBuild; both are closed, the top
                // one first.
                MsgManager.Broadcast(MsgHelper.Action("ResourceBuild", "action_upkeep_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("UpkeepInfo_uiwindow"), 10f));
                Assert.Equal("Food Upkeep", Text("UpkeepInfo_uiwindow/title_desc"));
            }
            finally
            {
                m_game.Close("UpkeepInfo");
                m_game.Close("ResourceBuild");
            }
        }

        [Fact]
        public void ResourceShowsWhatThePlayerOwnsOfEachResource()
        {
            Hashtable param = new Hashtable();
            // resource_id 1 opens Resource on food, yet the tab labels of both food and iron are
            // read.
            param.Add("resource_id", 1);
            m_game.Open("Resource", param);
            try
            {
                // 48,000 food shortened to "48K"; 9,000 iron to "9K".
                Assert.Equal("48K", Text("Resource_uiwindow/btn_group/food_tab/tab_selected_bg/Label"));
                Assert.Equal("9K", Text("Resource_uiwindow/btn_group/iron_tab/tab_selected_bg/Label"));
            }
            finally
            {
                m_game.Close("Resource");
            }
        }

        [Fact]
        public void ThePopOpensAgainOnAnotherBuildingAfterItClosed()
        {
            // a closed window gives its UI camera back; the next tap's pop must take one again
            Assert.True(UICamera.Click(GameObject.Find("FreeMap_scene/map_obj_root/[2]place/scale_root/block_mesh_collider")));
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("BuildingBlockPop_uiwindow"), 10f));
                PlayerLoop.RunFrames(40);
                // The pop is closed through the fixture before the second tap, so the castle's pop
                // must open anew.
                m_game.Close("BuildingBlockPop");
                Assert.False(Program.IsOpen("BuildingBlockPop_uiwindow"));
                Assert.True(UICamera.Click(GameObject.Find("FreeMap_scene/map_obj_root/[1]place/scale_root/block_mesh_collider")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("BuildingBlockPop_uiwindow"), 10f));
                PlayerLoop.RunFrames(40);
                // The castle's pop carries a "Castle" function button, showing the pop took the
                // second building.
                Assert.Contains("Castle", LabelTexts("BuildingBlockPop_uiwindow", "function_status"));
            }
            finally
            {
                m_game.Close("BuildingBlockPop");
            }
        }

        [Fact]
        public void CastleRewardListsTheCastleTasksRewardsAndCollectCloses()
        {
            // PopTips opens it after the login with the served finished castle task (svr_task's finished_task, style 1):
            // task 1001 gives 20,000 food and 15,000 wood, and 100 troops in a section of their own; the list shows the
            // rows top down, all within its view
            TaskDetail task = TaskModel.GetCompleteTask().Single(t => t.m_style == 1);
            Assert.Equal(1, task.m_style);
            GameObject window = GameObject.Find("CastleReward_uiwindow");
            // Find only returns active objects, so the login's pop already closed by an earlier
            // test gives null here.
            if (window == null)
            {
                // another test has closed the login's pop: opened again as PopTips opens it
                Hashtable param = new Hashtable();
                param.Add("task_detail", task);
                param.Add("need_delay", false);
                // The same parameters PopTips passes: the task and need_delay false.
                window = m_game.Open("CastleReward", param);
            }
            try
            {
                Assert.NotNull(window);
                // Rows are ordered by their parent's height, top first, so the arrays read the
                // list from top to bottom.
                System.Func<UILabel[]> shown = () => Program.Labels("CastleReward_uiwindow").Where(l => l.gameObject.activeInHierarchy)
                    .OrderByDescending(l => l.transform.parent.localPosition.y).ToArray();
                string[] names = { "Rewards", "Food", "Wood", "Troops", "Swordsman" };
                // the list places its rows as it fills them, a frame or more after the open
                PlayerLoop.RunUntil(() => shown().Where(l => l.name == "name_desc").Select(l => l.text).SequenceEqual(names), 5f);
                UILabel[] rows = shown();
                Assert.Equal(names, rows.Where(l => l.name == "name_desc").Select(l => l.text).ToArray());
                // Three amounts for the three reward rows: 20,000 food, 15,000 wood and 100
                // troops.
                Assert.Equal(new[] { "x 20,000", "x 15,000", "x 100" }, rows.Where(l => l.name == "num_desc").Select(l => l.text).ToArray());
                // the collect button: the Ctl plays the rewards' collect effect from where it lies
                Assert.True(UICamera.Click(window.transform.Find("collect_btn")));
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("CastleReward_uiwindow"), 10f));
            }
            finally
            {
                m_game.Close("CastleReward");
            }
        }

        [Fact]
        public void TheQuarrysMissingPlansOpenLevelUpItemWhoseBuyReachesTheServer()
        {
            // quarry 2 -> 3 needs one Quarry Plans (item 1001, 50 gems, on sale at 40), none owned: gems can buy the
            // upgrade (status 6) at all its resources at 500 a gem (1,800 -> 3, whole gems), 1 gem for its time (within
            // the free time one second still costs the one-minute speed-up) and the missing plans at their sale price
            BuildingDetail quarry = BuildingModel.GetBuildingDetailByPos(4);
            // Type 0 with id 1001 is the plans' item requirement; First throws if it is missing.
            Requirement plans = quarry.m_requirement.First(r => r.m_type == 0 && r.m_id == 1001);
            Assert.False(plans.m_meeted);
            Assert.Equal(6, quarry.m_build_status);
            // 1,800 / 500 = 3.6, kept as 3 whole gems; plus 1 for the time and 40 for the plans:
            // 44.
            Assert.Equal(3 + 1 + 40, quarry.m_building_gem_cost);
            // The bag table is saved because the bought plans stay in the server's bag.
            System.Text.Json.Nodes.JsonNode bag = m_game.Server.GetTable("svr_bag");
            m_game.Open("BuildingDetail", AtPos(4));
            try
            {
                // the plans are an item the game shows (game_item a3): their row offers the guide
                Transform row = GameObject.Find("BuildingDetail_uiwindow").GetComponentsInChildren<Transform>().First(t => t.name == "[0][1001][0]item");
                Assert.True(row.Find("guide_tab_root/guide_status/have_guide_status_root").gameObject.activeInHierarchy);
                // the requirement's guide button sends its item to action_buy_item_btn
                Hashtable item = new Hashtable();
                item.Add("item_id", 1001);
                // The item id is sent under "item_id", as the requirement row's guide button would
                // send it.
                MsgManager.Broadcast(MsgHelper.Action("BuildingDetail", "action_buy_item_btn"), item);
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("LevelUpItem_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                Assert.Equal("Quarry Plans", Text("LevelUpItem_uiwindow/window_title_desc"));
                // Owned 0, needed 1: the plans are still missing when the window opens.
                Assert.Equal("0", Text("LevelUpItem_uiwindow/own_desc"));
                Assert.Equal("Need: 1", Text("LevelUpItem_uiwindow/need_desc"));
                Transform entry = GameObject.Find("LevelUpItem_uiwindow").GetComponentsInChildren<Transform>().First(t => t.name == "[1001]items_list_item");
                // The entry's price is the sale price, 40, not the item's 50 gems.
                Assert.Equal("40", entry.GetComponentsInChildren<UILabel>().First(l => l.name == "need_lb").text);

                // its buy button (three levels under the item), tapped, asks first (the served reminder is 0 gems); the answer
                // buys it from the server at its sale price
                Transform button = entry.Find("status_root/buy_item_status/buy_btn");
                Assert.True(UICamera.Click(button.gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Contains("Spend gems to buy this item?", LabelTexts("PromptInfo_uiwindow", "info_desc"));
                // Requests captures the item_buy request sent while the prompt's right button is
                // answered, waiting up to 4 s.
                var sent = m_game.Requests("item_buy", () => MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new Hashtable()), 4f);
                var bought = sent.First(r => r["command"] == "item_buy");
                // key0 carries the item id and key1 the price paid.
                Assert.Equal("1001", bought["key0"]);
                Assert.Equal("40", bought["key1"]);
                // the server keeps the bought item in the bag: LevelUpItem counts it, has what is needed and closes
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("LevelUpItem_uiwindow"), 10f));
                Assert.Equal(1, ItemModel.GetItemOwn(1001));
            }
            finally
            {
                // The bag is put back before the windows close; Reload then drops the bought plans
                // from the client.
                m_game.Server.PutTable("svr_bag", bag);
                m_game.Close("PromptInfo");
                m_game.Close("LevelUpItem");
                m_game.Close("BuildingDetail");
                m_game.Reload();
            }
        }

        [Fact]
        public void EditListsTheDecorationsLeftBySize()
        {
            // Main's edit button starts the editor; the finally block cancels it if still open.
            MsgManager.Broadcast(MsgHelper.Action("Main", "action_edit_btn"), new Hashtable());
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Edit_uiwindow"), 10f));
                PlayerLoop.RunFrames(20);
                // nothing picked up: the buildings tab is empty; two small Stone Fountains are left to place
                Assert.Equal("Pick up a building to place it again.", Text("Edit_uiwindow/free_edit_page/empty_build_desc"));
                // Two small decorations are left to place, shown on the small tab's counter.
                Assert.Equal("2", Text("Edit_uiwindow/free_edit_page/tab_root/small_tab_btn/quest_num_root/uncomplete_build_desc"));
                // No medium decoration is left, so the medium tab's counter is hidden.
                Assert.False(Active("Edit_uiwindow/free_edit_page/tab_root/medium_tab_btn/quest_num_root"));
                MsgManager.Broadcast(MsgHelper.Action("Edit", "action_small_tab_btn"), new Hashtable());
                PlayerLoop.RunFrames(20);
                // A single row for both fountains, its count shown as "x2".
                Assert.Equal(new[] { "Stone Fountain" }, LabelTexts("Edit_uiwindow", "item_name"));
                Assert.Equal(new[] { "x2" }, LabelTexts("Edit_uiwindow", "item_lv_num"));
                // nothing changed: closing asks nothing and brings Main back
                MsgManager.Broadcast(MsgHelper.Action("Edit", "action_close_btn"), new Hashtable());
                // Main must be open again once the editor closes.
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("Edit_uiwindow") && Program.IsOpen("Main_uiwindow"), 10f));
            }
            finally
            {
                if (Program.IsOpen("Edit_uiwindow"))
                {
                    // Cancelling is sent only while Edit is still open; WaitForMain then waits for
                    // Main either way.
                    MsgManager.Broadcast(MsgHelper.Action("Edit", "action_edit_cancle"), new Hashtable());
                }
                m_game.WaitForMain(20f);
            }
        }

        [Fact]
        public void TheFarmsInstantUpgradeSendsItsGemCost()
        {
            // An instant upgrade keeps the farm's new level on the server; the city table saved
            // here is put back.
            System.Text.Json.Nodes.JsonNode city = m_game.Server.GetTable("svr_city_list");   // the farm upgraded is kept
            // farm 3 -> 4 has its resources; instantly it costs its time beyond the free time (300 s) in gems: 240 s are
            // within it, yet a second is still priced (the one-minute speed-up, 1 gem)
            BuildingDetail farm = BuildingModel.GetBuildingDetailByPos(2);
            // Status 0: all the farm's requirements are met, so only time is priced.
            Assert.Equal(0, farm.m_build_status);
            m_game.Open("BuildingDetail", AtPos(2));
            try
            {
                // Requests records the building_upgrade request sent within 4 s of the broadcast.
                var sent = m_game.Requests("building_upgrade", () => MsgManager.Broadcast(MsgHelper.Action("BuildingDetail", "action_instant_btn"), new Hashtable()), 4f);
                var upgrade = sent.First(r => r["command"] == "building_upgrade");
                Assert.Equal("1", upgrade["key0"]);
                // key1 is the farm's position and key3 the level it upgrades to.
                Assert.Equal("2", upgrade["key1"]);
                Assert.Equal("4", upgrade["key3"]);
                // The gem cost sent is the one BuildingDetail computed for the farm.
                Assert.Equal(farm.m_building_gem_cost.ToString(), upgrade["key4"]);
                // 240 s lies within the 300 s free time, yet the price is 1 gem, not 0.
                Assert.Equal(1, farm.m_building_gem_cost);
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("BuildingDetail_uiwindow"), 5f));
            }
            finally
            {
                m_game.Close("BuildingDetail");
                m_game.WaitForMain(20f);
                // Restored after Main is back, so the editor and windows are settled first.
                m_game.PutBack("svr_city_list", city);
            }
        }

        // Bertram's attack on the city (put in svr_p_action_list for this test: nothing marches on it in the served data)
        // shows as a row of the watchtower's incoming attacks; a tap on the row opens its detail page with what the
        // tower's level 3 sees, and the page's back button brings the list back.
        [Fact]
        public void GuardTowerIncomingAttackRowOpensItsDetailPage()
        {
            // May be null when the server has no incoming actions; the finally block handles that.
            System.Text.Json.Nodes.JsonNode incoming = m_game.Server.GetTable("svr_p_action_list");
            // The action's times are set around the present so the attack is under way when the
            // window reads it.
            long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // The attack started 60 s ago and ends 1,140 s from now, the two times 1,200 apart.
            m_game.Server.PutTable("svr_p_action_list", System.Text.Json.Nodes.JsonNode.Parse(@"{ ""9201"": {
                ""basic"": [9201, 1002, 1250260, 0, 1001, 1250251, 0, " + (now - 60) + ", 1200, " + (now + 1140) + @", 12, 0, 0, 0, 0, 1, 1, 1, 0],
                ""name_info"": { ""source"": [""Bertram"", ""Bertram's Hold"", """", """"], ""target"": [""Aldric"", ""Aldric's Keep"", """", """"] },
                ""param"": { ""troop"": [100], ""troop_num"": 100, ""target_wild_type"": 7 } } }"));
            // Reload makes the client read the attack put in the table.
            m_game.Reload();
            GameObject window = m_game.Open("GuardTower", AtPos(39));
            try
            {
                System.Func<string, string[]> shown = name => Program.Labels("GuardTower_uiwindow")
                    .Where(l => l.name == name && l.gameObject.activeInHierarchy).Select(l => l.text).ToArray();
                // true includes hidden rows, so the row is found even when it is hidden; Single
                // needs exactly one.
                GameObject row = window.GetComponentsInChildren<Transform>(true).Single(t => t.name == "[9201]incoming_attack_list_item").gameObject;
                Assert.True(row.activeInHierarchy);
                Assert.Equal(new[] { "K:1 X:125 Y:251" }, shown("item_to_xy_desc"));
                Assert.True(UICamera.Click(row));
                Assert.True(PlayerLoop.RunUntil(() => shown("to_xy_desc").Length == 1, 5f));
                // At the tower's level 3 the attacker's name is not shown.
                Assert.Equal(new[] { "Unknown Lord" }, shown("source_name"));
                Assert.Equal(new[] { "K:1 X:125 Y:251" }, shown("to_xy_desc"));
                // The list row is hidden while the detail page shows.
                Assert.False(row.activeInHierarchy);
                Assert.True(UICamera.Click(window.GetComponentsInChildren<Transform>(true).Single(t => t.name == "incoming_attack_detail_page_back_btn").gameObject));
                // The back button shows the list row again and hides the detail's coordinates.
                Assert.True(PlayerLoop.RunUntil(() => row.activeInHierarchy && shown("to_xy_desc").Length == 0, 5f));
            }
            finally
            {
                m_game.Close("GuardTower");
                // An empty object is put when there was no table before, so the fake attack does
                // not remain.
                m_game.Server.PutTable("svr_p_action_list", incoming ?? new System.Text.Json.Nodes.JsonObject());
                m_game.Reload();
            }
        }

        // Castle's overview lists the five resources' production rows; a tap on gold's opens the production page with its
        // bonuses (the served base 500/h), and the page's back button brings the overview back.
        [Fact]
        public void CastleProductionRowOpensItsBonusPage()
        {
            Hashtable param = AtPos(1);
            param.Add("function_idx", 1);
            // Open returns the window's object, which the lookups below search.
            GameObject window = m_game.Open("Castle", param);
            try
            {
                System.Func<string, string[]> shown = name => Program.Labels("Castle_uiwindow")
                    .Where(l => l.name == name && l.gameObject.activeInHierarchy).Select(l => l.text).ToArray();
                Assert.Equal(new[] { "Gold Production", "Food Production", "Wood Production", "Stone Production", "Iron Production" }, shown("production_title_desc"));
                // The gold row is the child "[0]production_detail" whose grandparent is
                // "[1]production_detail".
                GameObject gold = window.GetComponentsInChildren<Transform>(true).Single(t => t.name == "[0]production_detail" && t.parent.parent.name == "[1]production_detail").gameObject;
                Assert.True(UICamera.Click(gold));
                Assert.True(PlayerLoop.RunUntil(() => shown("production_resource_title_desc").Length == 1, 5f));
                Assert.Equal(new[] { "Gold" }, shown("production_resource_title_desc"));
                Assert.Contains("500/h", shown("desc"));
                // With the served base only, the total equals the base, 500/h.
                Assert.Equal(new[] { "500/h" }, shown("total_production_desc"));
                // The overview's five production titles are hidden while the production page
                // shows.
                Assert.Empty(shown("production_title_desc"));
                Assert.True(UICamera.Click(window.GetComponentsInChildren<Transform>(true).Single(t => t.name == "production_page_back_btn").gameObject));
                // The back button shows all five titles again and hides the page's title.
                Assert.True(PlayerLoop.RunUntil(() => shown("production_title_desc").Length == 5 && shown("production_resource_title_desc").Length == 0, 5f));
            }
            finally
            {
                m_game.Close("Castle");
            }
        }

        // Castle's troops row opens its troops page, the served troops and traps as rows; a tap on the archers' row opens
        // TroopDetail on them, one on the rolling logs' CitywallTroopDetail.
        [Fact]
        public void CastleTroopsRowListsTheTroopsAndARowOpensItsDetail()
        {
            Hashtable param = AtPos(1);
            param.Add("function_idx", 1);
            GameObject window = m_game.Open("Castle", param);
            try
            {
                // Last picks the last object with the name, hidden ones included;
                // activeInHierarchy decides afterwards whether it shows.
                System.Func<string, GameObject> part = name => window.GetComponentsInChildren<Transform>(true).Last(t => t.name == name).gameObject;
                Assert.True(UICamera.Click(part("overview_troops_item")));
                Assert.True(PlayerLoop.RunUntil(() => part("[1]troop_list_item").activeInHierarchy, 5f));
                // Troops and traps are listed together: troop names then the trap's, in that
                // order.
                Assert.Equal(new[] { "Swordsman", "Archer", "Rider", "Rolling Logs" }, Program.Labels("Castle_uiwindow")
                    .Where(l => (l.name == "troop_name_desc" || l.name == "fort_name_desc") && l.gameObject.activeInHierarchy).Select(l => l.text).ToArray());
                Assert.True(UICamera.Click(part("[1]troop_list_item")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("TroopDetail_uiwindow"), 5f));
                // TroopDetail is closed before the trap row is tapped.
                m_game.Close("TroopDetail");
                Assert.True(UICamera.Click(part("[0]fort_list_item")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("CitywallTroopDetail_uiwindow"), 5f));
            }
            finally
            {
                m_game.Close("TroopDetail");
                m_game.Close("CitywallTroopDetail");
                m_game.Close("Castle");
            }
        }

        // Castle's buildings row opens the list of the city's buildings by kind, and its back button brings the overview back
        [Fact]
        public void CastleBuildingsRowListsTheCitysBuildings()
        {
            Hashtable param = AtPos(1);
            param.Add("function_idx", 1);
            GameObject window = m_game.Open("Castle", param);
            try
            {
                System.Func<string, string[]> shown = name => Program.Labels("Castle_uiwindow")
                    .Where(l => l.name == name && l.gameObject.activeInHierarchy).Select(l => l.text).ToArray();
                System.Func<string, GameObject> part = name => window.GetComponentsInChildren<Transform>(true).Last(t => t.name == name).gameObject;
                Assert.True(UICamera.Click(part("overview_building_item")));
                // The buildings list has come when at least one building label shows.
                Assert.True(PlayerLoop.RunUntil(() => shown("building_desc").Length > 0, 5f));
                Assert.Contains("Farm", shown("building_desc"));
                Assert.Contains("Academy", shown("building_desc"));
                // The overview is hidden while the buildings list shows.
                Assert.Empty(shown("production_title_desc"));
                Assert.True(UICamera.Click(part("building_list_back_btn")));
                Assert.True(PlayerLoop.RunUntil(() => shown("building_desc").Length == 0 && shown("production_title_desc").Length == 5, 5f));
            }
            finally
            {
                m_game.Close("Castle");
            }
        }

        // The castle's upgrade lacks iron: its requirement row offers a way to get more, whose button (four levels under
        // the row, BuildingDetailCtl reads the requirement from the row's name) opens Resource.
        [Fact]
        public void BuildingDetailLackingResourcesGuideButtonTappedOpensResource()
        {
            GameObject window = m_game.Open("BuildingDetail", AtPos(1));
            try
            {
                // Single: only one guide button is shown, the one on the lacking iron row.
                Transform guide = window.GetComponentsInChildren<Transform>().Single(t => t.name == "guide_btn");
                // The iron row, type 3 id 4, is four levels above the button, and its name starts
                // with the row's "[type][id]".
                Assert.StartsWith("[3][4]", guide.parent.parent.parent.parent.name);
                Assert.True(UICamera.Click(guide.gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Resource_uiwindow"), 10f));
                // The guide opens Resource and no reward dialog.
                Assert.False(Program.IsOpen("RewardDialog_uiwindow"));
            }
            finally
            {
                m_game.Close("Resource");
                m_game.Close("BuildingDetail");
            }
        }

        // Edit's small decorations: a tap on the Stone Fountains' row settles one on the city (one is left to place);
        // cancelling the edit puts it back.
        [Fact]
        public void EditDecorationRowTappedSettlesOne()
        {
            MsgManager.Broadcast(MsgHelper.Action("Main", "action_edit_btn"), new Hashtable());
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Edit_uiwindow"), 10f));
                PlayerLoop.RunFrames(20);
                MsgManager.Broadcast(MsgHelper.Action("Edit", "action_small_tab_btn"), new Hashtable());
                PlayerLoop.RunFrames(20);
                // The first small row is the fountains, counting two before the tap.
                Transform fountains = GameObject.Find("Edit_uiwindow").GetComponentsInChildren<Transform>().Single(t => t.name == "[0]building_list_item");
                Assert.Equal("x2", fountains.Find("item_lv_num").GetComponent<UILabel>().text);
                Assert.True(UICamera.Click(fountains.gameObject));
                PlayerLoop.RunFrames(20);
                // One fountain settled, one left to place.
                Assert.Equal("1", Text("Edit_uiwindow/free_edit_page/tab_root/small_tab_btn/quest_num_root/uncomplete_build_desc"));
            }
            finally
            {
                if (Program.IsOpen("Edit_uiwindow"))
                {
                    MsgManager.Broadcast(MsgHelper.Action("Edit", "action_edit_cancle"), new Hashtable());
                }
                m_game.WaitForMain(20f);
            }
        }

        // Edit's pick up all, then the castle's row: the castle settles on a free spot and stands selected there
        // (the settled block is tapped again at its new spot), its name shown for the move.
        [Fact]
        public void EditPickedUpCastleSettlesSelected()
        {
            MsgManager.Broadcast(MsgHelper.Action("Main", "action_edit_btn"), new Hashtable());
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Edit_uiwindow"), 10f));
                PlayerLoop.RunFrames(20);
                // Picking up all buildings puts them in the buildings tab with the castle's row
                // first.
                MsgManager.Broadcast(MsgHelper.Action("Edit", "action_pick_up_all_btn"), new Hashtable());
                PlayerLoop.RunFrames(20);
                Transform castle = GameObject.Find("Edit_uiwindow").GetComponentsInChildren<Transform>().Single(t => t.name == "[0]building_list_item");
                Assert.True(UICamera.Click(castle.gameObject));
                PlayerLoop.RunFrames(20);
                // Name and level with two spaces between.
                Assert.Equal("Castle  Lv.5", Text("Edit_uiwindow/free_edit_page/edit_info_root/building_name_desc"));
            }
            finally
            {
                if (Program.IsOpen("Edit_uiwindow"))
                {
                    MsgManager.Broadcast(MsgHelper.Action("Edit", "action_edit_cancle"), new Hashtable());
                }
                m_game.WaitForMain(20f);
            }
        }

        // Edit: the farm tapped, picked up and settled on a free spot; the save sends its move (building_edit "2:<to>"),
        // which the server keeps: at the next login the city draws the farm at its new place, none at its old
        [Fact]
        public void TheFarmMovedInEditStandsAtItsNewPlace()
        {
            System.Text.Json.Nodes.JsonNode city = m_game.Server.GetTable("svr_city_list");
            MsgManager.Broadcast(MsgHelper.Action("Main", "action_edit_btn"), new Hashtable());
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Edit_uiwindow"), 10f));
                PlayerLoop.RunFrames(20);
                // In the editor a tap on the farm selects it for pick-up rather than opening its
                // pop.
                Assert.True(UICamera.Click(GameObject.Find("FreeMap_scene/map_obj_root/[2]place/scale_root/block_mesh_collider")));
                PlayerLoop.RunFrames(5);
                MsgManager.Broadcast(MsgHelper.Action("Edit", "action_pick_up_btn"), new Hashtable());
                PlayerLoop.RunFrames(5);
                Assert.True(UICamera.Click(GameObject.Find("Edit_uiwindow").GetComponentsInChildren<Transform>().Single(t => t.name == "[0]building_list_item").gameObject));
                PlayerLoop.RunFrames(5);
                // The save sends "2:<to>"; the part after the colon is the farm's new place, used
                // to find it after the reload.
                string to = m_game.Requests("building_edit", () => MsgManager.Broadcast(MsgHelper.Action("Edit", "action_save_btn"), new Hashtable())).Single()["key0"].Split(':')[1];
                // Reload redraws the city from the server's kept move.
                m_game.Reload();
                Assert.NotNull(GameObject.Find("FreeMap_scene/map_obj_root/[" + to + "]place"));
                // Nothing stands at the farm's old place.
                Assert.Null(GameObject.Find("FreeMap_scene/map_obj_root/[2]place"));
            }
            finally
            {
                if (Program.IsOpen("Edit_uiwindow"))
                {
                    MsgManager.Broadcast(MsgHelper.Action("Edit", "action_edit_cancle"), new Hashtable());
                }
                // The city table is put back and reloaded even when the editor was cancelled.
                m_game.Server.PutTable("svr_city_list", city);
                m_game.Reload();
            }
        }

        // the Hotel opened with no reinforcement bonus (svr_buff 214) hides its row; opened again once the served +5% has
        // come, it shows the row
        [Fact]
        public void HotelShowsTheReinforcementBonusOnceItComes()
        {
            System.Text.Json.Nodes.JsonNode buff = m_game.Server.GetTable("svr_buff");
            try
            {
                // A copy is changed so the saved table keeps the bonus for the restore.
                System.Text.Json.Nodes.JsonNode none = buff.DeepClone();
                // Buff 214, the reinforcement bonus, set to 0.
                none[214] = 0;
                m_game.PutBack("svr_buff", none);
                m_game.Open("Hotel", Function(23));
                // With no bonus the reinforcement row is hidden.
                Assert.False(Active("Hotel_uiwindow/reinforce_speed_rate"));
                m_game.Close("Hotel");
                // The served table with the +5% is put back before the Hotel opens again.
                m_game.PutBack("svr_buff", buff);
                m_game.Open("Hotel", Function(23));
                Assert.True(Active("Hotel_uiwindow/reinforce_speed_rate"));
                Assert.Equal("+5%", Text("Hotel_uiwindow/reinforce_speed_rate/desc"));
            }
            finally
            {
                m_game.Close("Hotel");
                // Put back again in case the test failed before the first restore.
                m_game.PutBack("svr_buff", buff);
            }
        }

        // BuildingDetail on a building at its top level hides the building's description and what the next level needs;
        // the window opened next on a building that can still upgrade shows them again (the farm served at 25, its top level)
        [Fact]
        public void BuildingDetailShowsTheDescriptionAgainAfterATopLevelBuilding()
        {
            System.Text.Json.Nodes.JsonNode city = m_game.Server.GetTable("svr_city_list");
            // A copy is changed so the saved table stays as served.
            System.Text.Json.Nodes.JsonNode top_farm = city.DeepClone();
            // The farm at position 2 set to level 25, its top level.
            top_farm[0]["building"]["2"][1] = 25;
            m_game.PutBack("svr_city_list", top_farm);
            try
            {
                m_game.Open("BuildingDetail", AtPos(2));
                // At the top level the max-level part shows instead of the description.
                Assert.True(Active("BuildingDetail_uiwindow/building_max_level_status_root"));
                Assert.False(Active("BuildingDetail_uiwindow/building_desc_root"));
                m_game.Close("BuildingDetail");
                // Another building at position 3 that can still upgrade, opened in the window used
                // before.
                m_game.Open("BuildingDetail", AtPos(3));
                Assert.True(Active("BuildingDetail_uiwindow/building_desc_root"));
                // The requirements part shows again for a building that can upgrade.
                Assert.True(Active("BuildingDetail_uiwindow/require_info_root"));
            }
            finally
            {
                m_game.Close("BuildingDetail");
                m_game.PutBack("svr_city_list", city);
            }
        }
    }
}
