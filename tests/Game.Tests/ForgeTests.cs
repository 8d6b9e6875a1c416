/*
 * UI-level tests of the Forge and the windows it leads to, run against the live game. Each test
 * opens a window through the fixture or by broadcasting a window action, taps parts found by name,
 * and advances the player loop until a condition holds or a time limit passes. It then checks the
 * label texts shown and the server requests captured. The helpers Label, Labels, Tap, Part, Shows
 * and Rows all search under the object named plugin + WindowManager.WINDOW_END, so they work only
 * while that window is open. All tests share one GameFixture and its served tables, so a test that
 * changes served data snapshots the tables first and puts them back afterwards, and closes every
 * window it may have opened.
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
    /// xUnit runs the tests of one collection one after another and hands each the same fixture
    /// instance, so no test may leave a window open, a filter switched or a served table changed
    /// behind it.
    /// </summary>
    [Collection("Game")]
    public class ForgeTests
    {
        /// <summary>
        /// the shared game: it opens and closes windows, captures requests and holds the served
        /// tables, and one instance lives across every test of the collection.
        /// </summary>
        readonly GameFixture m_game;

        /// <summary>
        /// xUnit builds a new ForgeTests for every test and passes in the collection's single
        /// fixture, so whatever a test leaves behind lives in the fixture and the game, not in this
        /// class.
        /// </summary>
        public ForgeTests(GameFixture game)
        {
            m_game = game;
        }

        /// <summary>
        /// reads the first label named `name` under the plugin's window, or null when none matches,
        /// so Assert.Equal against an expected string fails with a readable message instead of
        /// throwing; where several labels share the name, only the first in Program.Labels' order
        /// is read, and Labels or Shown see them all.
        /// </summary>
        static string Label(string plugin, string name)
        {
            UILabel label = Program.Labels(plugin + WindowManager.WINDOW_END).FirstOrDefault(l => l.name == name);
            return label == null ? null : label.text;
        }

        /// <summary>
        /// returns every label of that name under the window, in Program.Labels' order, or an empty
        /// array when none matches, which Assert.Contains then reports as a failure.
        /// </summary>
        static string[] Labels(string plugin, string name)
        {
            return Program.Labels(plugin + WindowManager.WINDOW_END).Where(l => l.name == name).Select(l => l.text).ToArray();
        }

        // a tap on the part of that name that shows under a window
        static bool Tap(string plugin, string name)
        {
            // GetComponentsInChildren without its flag returns only active objects, so hidden
            // parts are never tapped; the first match in depth-first order wins, so a name
            // repeated in several rows taps the first row's part; a window that is not open makes
            // GameObject.Find return null and the call throw.
            return UICamera.Click(GameObject.Find(plugin + WindowManager.WINDOW_END).GetComponentsInChildren<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name));
        }

        // a list item's button as the view names it ("[<id>]..._item"), under `depth` parents when the Ctl reads an ancestor's name
        static Transform Button(string name, int depth = 0)
        {
            // each pass hangs one new child under the last and the deepest comes back: with depth
            // 2 the chain is name, child0, child1, and child1 is returned, so a Ctl that climbs
            // two parents from the button it is handed reaches the object bearing the list item's
            // name; depth 0 returns that object itself.
            Transform button = new GameObject(name).transform;
            for (int i = 0; i < depth; i++)
            {
                Transform child = new GameObject("child" + i).transform;
                child.parent = button;
                button = child;
            }
            return button;
        }

        bool Opens(string plugin, string action, Transform button, string window)
        {
            // the message carries a "button" entry only when a Transform is given; actions that
            // read no button get an empty Hashtable.
            MsgManager.Broadcast(MsgHelper.Action(plugin, action), button == null ? new Hashtable() : new Hashtable { { "button", button } });
            // polls the player loop for at most 10 s and returns false on time-out, so the
            // caller's Assert.True fails at this step rather than at a later lookup in a window
            // that never opened.
            return PlayerLoop.RunUntil(() => Program.IsOpen(window + WindowManager.WINDOW_END), 10f);
        }

        // as BuildingBlockPopCtl opens it from the Forge building (position 8 of the served city)
        GameObject OpenForge()
        {
            // the two entries are the building's position on the map and the index of its
            // function, the pair BuildingBlockPopCtl passes; callers check the returned window
            // with Assert.NotNull.
            return m_game.Open("Forge", new Hashtable { { "building_pos", 8 }, { "function_idx", 0 } });
        }

        [Fact]
        public void ForgeShowsItsBuilding()
        {
            // title and level come from the served building at position 8, so changing that
            // building in the served data changes the expected texts.
            Assert.NotNull(OpenForge());
            Assert.Equal("Forge", Label("Forge", "title_desc"));
            Assert.Equal("3", Label("Forge", "level_desc"));
            m_game.Close("Forge");
        }

        [Fact]
        public void ForgeEntriesOpenTheirWindowsAndClosingThemKeepsTheForge()
        {
            Assert.NotNull(OpenForge());
            // each pair is a Forge part whose action opens a window, then that window's name; the
            // action is "action_" plus the part's name.
            string[][] entries =
            {
                new[] { "compose_matter_info_root", "ForgeCompose" },
                new[] { "forge_info_root", "ForgeScrollsForge" },
                new[] { "store_info_root", "ForgeScrollsStore" },
            };
            foreach (string[] entry in entries)
            {
                MsgManager.Broadcast(MsgHelper.Action("Forge", "action_" + entry[0]), new Hashtable());
                // the window's name is the assertion's message, so a failure names the entry that
                // did not open.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen(entry[1] + WindowManager.WINDOW_END), 10f), entry[1]);
                m_game.Close(entry[1]);
                // checked after every child closes, so a child whose close takes the Forge down
                // with it fails on that very entry.
                Assert.True(Program.IsOpen("Forge_uiwindow"));
            }
            m_game.Close("Forge");
        }

        [Fact]
        public void ForgeMatterListsTheServedMaterialsAndCrystalsAndTheirDetails()
        {
            Assert.NotNull(OpenForge());
            // no button is passed, so the message's Hashtable is empty; the materials entry opens
            // ForgeMatter on its materials.
            Assert.True(Opens("Forge", "action_materials_info_root", null, "ForgeMatter"));
            // Iron Ore of level 2 and 1, then Dragon Hide (display order, then the higher level first)
            Assert.Equal(new[] { "Iron Ore", "Iron Ore", "Dragon Hide" }, Shown("ForgeMatter", "name_desc"));
            // counts pair with the names above by position: 1 of the level-2 Iron Ore, 9 of level
            // 1 and 4 Dragon Hide; the compose and forging tests below start from these same
            // numbers.
            Assert.Equal(new[] { "1", "9", "4" }, Shown("ForgeMatter", "num_desc"));
            // the row name carries the material's id in brackets; 4001 is the level-1 Iron Ore,
            // whose details open next.
            Assert.True(Tap("ForgeMatter", "[4001]material_mat_item"));
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ForgeMatterDetails_uiwindow"), 10f));
            // Contains rather than Equal, since the details window may hold several "desc" labels.
            Assert.Contains("Ore for the forge.", Labels("ForgeMatterDetails", "desc"));
            m_game.Close("ForgeMatterDetails");
            m_game.Close("ForgeMatter");

            // the crystals entry opens the same ForgeMatter window, now listing crystals; the
            // action's name is used exactly as the window declares it.
            Assert.True(Opens("Forge", "action_cystals_info_root", null, "ForgeMatter"));
            Assert.Equal(new[] { "Ruby Crystal" }, Shown("ForgeMatter", "name_desc"));
            Assert.Equal(new[] { "5" }, Shown("ForgeMatter", "num_desc"));
            // here the filter button is only checked to open ForgeFilter; what its choices do is
            // tested further down.
            Assert.True(Opens("ForgeMatter", "action_filter_btn", null, "ForgeFilter"));
            m_game.Close("ForgeFilter");
            m_game.Close("ForgeMatter");
            m_game.Close("Forge");
        }

        // a crystal's details after a material's: its page shows the crystal's name alone, the material page's name
        // (under its own page) hidden with it
        [Fact]
        public void ForgeMatterDetailsOfACrystalAfterAMaterialShowsTheCrystalAlone()
        {
            Assert.NotNull(OpenForge());
            try
            {
                // the material's details are opened first, so the crystal's details that follow
                // must replace everything the material left on the page.
                Assert.True(Opens("Forge", "action_materials_info_root", null, "ForgeMatter"));
                Assert.True(Tap("ForgeMatter", "[4001]material_mat_item"));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ForgeMatterDetails_uiwindow"), 10f));
                m_game.Close("ForgeMatterDetails");
                m_game.Close("ForgeMatter");
                Assert.True(Opens("Forge", "action_cystals_info_root", null, "ForgeMatter"));
                // the crystal's row is found by its "Ruby Crystal" label, not by id: the first
                // active part whose name ends in "_mat_item" and holds such a label among its
                // children; First throws when no row qualifies.
                Assert.True(UICamera.Click(GameObject.Find("ForgeMatter_uiwindow").GetComponentsInChildren<Transform>().First(t => t.name.EndsWith("_mat_item") && t.GetComponentsInChildren<UILabel>().Any(l => l.text == "Ruby Crystal")).gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ForgeMatterDetails_uiwindow"), 10f));
                // a few frames after the window opens let its page fill before its labels are
                // read.
                PlayerLoop.RunFrames(5);
                // the predicate accepts a name label that carries more than the bare crystal name.
                Assert.Contains(Shown("ForgeMatterDetails", "name_desc"), t => t.Contains("Ruby Crystal"));
                Assert.DoesNotContain(Shown("ForgeMatterDetails", "name_desc"), t => t.Contains("Iron Ore"));
            }
            finally
            {
                m_game.Close("ForgeMatterDetails");
                m_game.Close("ForgeMatter");
                m_game.Close("Forge");
            }
        }

        [Fact]
        public void ForgeComposeSendsAMaterialOfFourOrMoreAndRefusesFewer()
        {
            // snapshot of the served material counts, put back in finally, so later tests see 1, 9
            // and 4 again after the composes below.
            System.Text.Json.Nodes.JsonNode materials = m_game.Server.GetTable("svr_material");
            System.Collections.Generic.List<string> thrown = new System.Collections.Generic.List<string>();
            // collects only exception-type log entries, text and stack together; the list is
            // locked both where it is filled and where it is checked.
            Application.LogCallback on_log = (text, stack, type) => { if (type == LogType.Exception) lock (thrown) thrown.Add(text + stack); };
            Assert.NotNull(OpenForge());
            Assert.True(Opens("Forge", "action_compose_matter_info_root", null, "ForgeCompose"));
            try
            {
                // Lv.2 Iron Ore: 1 owned, four make one
                Assert.Equal(new[] { "Iron Ore", "Iron Ore", "Dragon Hide" }, Shown("ForgeCompose", "name_desc"));
                // the "[0][4002]" row is the level-2 Iron Ore: with one owned, fewer than the four
                // a compose takes, the compose button must send nothing.
                Assert.True(Tap("ForgeCompose", "[0][4002]crystal_mat_item"));
                // an empty capture shows the page held the compose back itself; no
                // compose_material request left the client.
                Assert.Empty(m_game.Requests("compose_material", () => MsgManager.Broadcast(MsgHelper.Action("ForgeCompose", "action_compose_btn"), new Hashtable()), 1f));

                // Iron Ore: 9 owned
                Assert.True(Tap("ForgeCompose", "[0][4001]crystal_mat_item"));
                // the level-1 Iron Ore row is chosen: nine owned are enough to compose.
                var sent = m_game.Requests("compose_material", () => MsgManager.Broadcast(MsgHelper.Action("ForgeCompose", "action_compose_btn"), new Hashtable()), 4f);
                Assert.Single(sent);
                // key0 is the tapped material's id; key1 "0" asks for a single compose, against
                // the "1" of compose all further down.
                Assert.Equal("4001", sent[0]["key0"]);
                Assert.Equal("0", sent[0]["key1"]);
                // four taken, one of the next level made: the page, refreshed, shows 2 of level 2 and 5 of level 1
                Assert.True(PlayerLoop.RunUntil(() => Shown("ForgeCompose", "num_desc").SequenceEqual(new[] { "2", "5", "4" }), 10f));
                // a second compose, once the first's mask (the net's, then its own for 2.4 s) has gone: its mask goes too
                PlayerLoop.Run(1.5f);
                // the second compose starts from 5 level-1 ore: four are taken and 1 is left, and
                // level 2 goes from 2 to 3, as the next line waits for.
                Assert.Single(m_game.Requests("compose_material", () => MsgManager.Broadcast(MsgHelper.Action("ForgeCompose", "action_compose_btn"), new Hashtable()), 4f));
                Assert.True(PlayerLoop.RunUntil(() => Shown("ForgeCompose", "num_desc").SequenceEqual(new[] { "3", "1", "4" }), 10f));
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("Mask_uiwindow"), 5f));

                // Dragon Hide (its next level is not owned): its get button opens Get, whose close refreshes the page
                Assert.True(Tap("ForgeCompose", "[0][4011]crystal_mat_item"));
                // Get opens from the crystal get button while the Dragon Hide row is the chosen
                // one.
                Assert.True(Opens("ForgeCompose", "action_get_crystal_btn", null, "Get"));
                // the handler is attached only now, so only exceptions raised by Get's close and
                // the page refresh that follows are caught.
                Application.logMessageReceived += on_log;
                m_game.Close("Get");
                PlayerLoop.RunFrames(10);
                // any exception logged during the ten frames after the close fails the test, with
                // its text and stack in the failure.
                lock (thrown) Assert.Empty(thrown);
                // the refreshed page must still list the same three rows in the same order.
                Assert.Equal(new[] { "Iron Ore", "Iron Ore", "Dragon Hide" }, Shown("ForgeCompose", "name_desc"));
            }
            finally
            {
                // removing a handler that was never added does nothing in C#, so this line holds
                // even when a step failed before the handler was attached.
                Application.logMessageReceived -= on_log;
                // closes whichever of Get, ForgeCompose and Forge is still open, whatever step
                // failed.
                m_game.Close("Get");
                m_game.Close("ForgeCompose");
                m_game.Close("Forge");
                // PutBack restores the snapshot from the start, undoing both composes on the
                // served side.
                m_game.PutBack("svr_material", materials);
            }
        }

        // compose all (key1 1): each four of the one named make one of the next; the page shows the new counts
        [Fact]
        public void ForgeComposeAllTakesEveryFourOfTheMaterialAndAddsTheNext()
        {
            // snapshot restored in finally, as compose all changes the served counts.
            System.Text.Json.Nodes.JsonNode materials = m_game.Server.GetTable("svr_material");
            Assert.NotNull(OpenForge());
            Assert.True(Opens("Forge", "action_compose_matter_info_root", null, "ForgeCompose"));
            try
            {
                Assert.True(Tap("ForgeCompose", "[0][4001]crystal_mat_item"));
                // compose all goes out for the chosen row only.
                var sent = m_game.Requests("compose_material", () => MsgManager.Broadcast(MsgHelper.Action("ForgeCompose", "action_compose_all_btn"), new Hashtable()), 4f);
                // Assert.Single returns the only request sent, whose key1 "1" marks compose all.
                Assert.Equal("1", Assert.Single(sent)["key1"]);
                // 9 Iron Ore: 1 left, 2 more of level 2 (3)
                Assert.True(PlayerLoop.RunUntil(() => Shown("ForgeCompose", "num_desc").SequenceEqual(new[] { "3", "1", "4" }), 10f));
            }
            finally
            {
                // the compose's Mask lifts (2.4 s) before the player can close it: left up, it held back the pops after it
                PlayerLoop.RunUntil(() => !WindowManager.GetAtive("Mask"), 10f);
                // ForgeCompose is closed only after the mask wait above.
                m_game.Close("ForgeCompose");
                m_game.Close("Forge");
                m_game.PutBack("svr_material", materials);
            }
        }

        [Fact]
        public void ForgeScrollsStoreShowsTheServedSeriesAndOpensItsDesigns()
        {
            // snapshot of the served scrolls, put back at the end, since buying a scroll adds to
            // them.
            System.Text.Json.Nodes.JsonNode scrolls = m_game.Server.GetTable("svr_scrolls_new");
            Assert.NotNull(OpenForge());
            // opens the store on its series list; the only "name_desc" label read first is the
            // Armour series'.
            Assert.True(Opens("Forge", "action_store_info_root", null, "ForgeScrollsStore"));
            Assert.Equal("Armour", Label("ForgeScrollsStore", "name_desc"));
            // the series are rows "[<series id>]series_list_item": a tap opens the series' designs
            Transform armour = GameObject.Find("ForgeScrollsStore_uiwindow").GetComponentsInChildren<Transform>().Single(t => t.name == "[4001]series_list_item");
            // Single both finds the Armour row and fails if that series is listed twice or not at
            // all.
            Assert.True(UICamera.Click(armour.gameObject));
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ForgeScrollsDesign_uiwindow"), 10f));
            // the designs window takes its title from the series that was tapped.
            Assert.Equal("Armour", Label("ForgeScrollsDesign", "title"));
            Assert.Contains("Ember Plate", Labels("ForgeScrollsDesign", "name_desc"));
            // each design shows one of its require states: the Lv.3 helm can be forged, the Lv.20 plate needs the forge at Lv.20
            Assert.Equal(new[] { "Requires forge Lv.20" }, Shown("ForgeScrollsDesign", "dragon_lv_not_meet_status"));
            // exactly one design shows max_quality_lb, the state left to the helm once the plate
            // shows its unmet level.
            Assert.Single(Shown("ForgeScrollsDesign", "max_quality_lb"));
            // buying the plate's scroll costs its served 80 gems
            // the design's buttons lie under its row (four and three levels), as ForgeScrollsDesignCtl climbs back to it
            Transform plate = GameObject.Find("ForgeScrollsDesign_uiwindow").GetComponentsInChildren<Transform>().Single(t => t.name == "[4002]scrolls_equip_item");
            // the buy button is looked up only under the plate's row, so the helm's button of the
            // same name is never the one clicked.
            var sent = m_game.Requests("buy_scroll_new", () => Assert.True(UICamera.Click(plate.GetComponentsInChildren<Transform>().Single(t => t.name == "get_scrolls_btn").gameObject)));
            Assert.Single(sent);
            // key0 is the bought scroll's id and key1 its served gem price.
            Assert.Equal(new[] { "4002", "80" }, new[] { sent[0]["key0"], sent[0]["key1"] });
            // a design's detail button shows its equipment
            Assert.True(UICamera.Click(plate.GetComponentsInChildren<Transform>().Single(t => t.name == "scrolls_detail_btn").gameObject));
            // the detail window must show the design whose button was clicked, not the first in
            // the list.
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ForgeScrollsDetail_uiwindow"), 10f));
            Assert.Equal("Ember Plate", Label("ForgeScrollsDetail", "name_desc"));
            m_game.Close("ForgeScrollsDetail");
            m_game.Close("ForgeScrollsDesign");
            // the store's bag tab lists both scrolls, each row with its own require state
            MsgManager.Broadcast(MsgHelper.Action("ForgeScrollsStore", "action_bag_group_btn"), new Hashtable());
            // the bag tab is switched by message and no window opens, so ten frames run before its
            // labels are read.
            PlayerLoop.RunFrames(10);
            Assert.Contains("Ember Plate", Shown("ForgeScrollsStore", "name_desc"));
            Assert.Contains("Ember Helm", Shown("ForgeScrollsStore", "name_desc"));
            // as in the designs list, only the plate misses its requirement, now read from the
            // store's bag tab.
            Assert.Equal(new[] { "Requires forge Lv.20" }, Shown("ForgeScrollsStore", "dragon_lv_not_meet_status"));
            Assert.Single(Shown("ForgeScrollsStore", "max_quality_lb"));
            // the bought scroll is in the bag; the plate asks for a dragon of level 20 (the served dragon's is 5)
            Assert.True(Opens("ForgeScrollsStore", "action_scrolls_bag_btn", null, "ForgeScrollsBag"));
            // Rows orders by height on screen, so section headers and scrolls interleave: the helm
            // under the forgeable header, the plate under the other.
            Assert.Equal(new[] { "Scrolls you can forge", "Ember Helm", "Scrolls you can't forge yet", "Ember Plate" },
                Rows("ForgeScrollsBag", "srolls_bag_list_root", "desc", "name_desc"));
            m_game.Close("ForgeScrollsBag");
            m_game.Close("ForgeScrollsStore");
            m_game.Close("Forge");
            // PutBack removes the bought scroll again for the tests that follow.
            m_game.PutBack("svr_scrolls_new", scrolls);
        }

        // the themed series (4002, ui_status 1): its tap turns the store to its theme page, which lists its theme (Ember
        // Set, 4001), whose tap opens the theme's designs
        [Fact]
        public void ForgeScrollsStoresThemedSeriesOpensItsThemePage()
        {
            Assert.NotNull(OpenForge());
            try
            {
                Assert.True(Opens("Forge", "action_store_info_root", null, "ForgeScrollsStore"));
                // the themed series, 4002, turns the store to another page instead of opening a
                // window, so ten frames run before its labels are read.
                Assert.True(Tap("ForgeScrollsStore", "[4002]series_list_item"));
                PlayerLoop.RunFrames(10);
                // Equal against a one-element array also checks that no second title is showing.
                Assert.Equal(new[] { "Themed Sets" }, Shown("ForgeScrollsStore", "title"));
                Assert.Equal(new[] { "Ember Set" }, Shown("ForgeScrollsStore", "name_desc"));
                Assert.True(Tap("ForgeScrollsStore", "[4001]theme_list_item"));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ForgeScrollsDesign_uiwindow"), 10f));
                // the designs window is titled by the tapped theme, not by its series.
                Assert.Equal("Ember Set", Label("ForgeScrollsDesign", "title"));
            }
            finally
            {
                m_game.Close("ForgeScrollsDesign");
                m_game.Close("ForgeScrollsStore");
                m_game.Close("Forge");
            }
        }

        // the store's bag tab lists the owned scrolls; the helm's discard button (two levels under its row, as
        // ForgeScrollsStoreCtl climbs back to it), tapped and confirmed, sends the scroll's dismissal
        [Fact]
        public void ForgeScrollsStoresBagDiscardsTheTappedScroll()
        {
            // snapshot of the served scrolls, as the discard removes the helm's scroll.
            System.Text.Json.Nodes.JsonNode scrolls = m_game.Server.GetTable("svr_scrolls_new");
            Assert.NotNull(OpenForge());
            Assert.True(Opens("Forge", "action_store_info_root", null, "ForgeScrollsStore"));
            // the store must be on its bag tab before the helm's row is shown.
            MsgManager.Broadcast(MsgHelper.Action("ForgeScrollsStore", "action_bag_group_btn"), new Hashtable());
            PlayerLoop.RunFrames(10);
            Assert.Contains("Ember Helm", Shown("ForgeScrollsStore", "name_desc"));
            // the discard button is found by name alone, so the first active one in the window is
            // tapped.
            Assert.True(Tap("ForgeScrollsStore", "discard_all_btn"));
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
            // the confirmation text and its button come from the shared Error window.
            Assert.Equal("Discard all of these scrolls?", Label("Error", "normal_desc"));
            Assert.Equal(new[] { "Discard" }, Shown("Error", "left_btn"));
            // tapping Discard sends a single scroll_dismiss whose key0 is the helm's scroll id.
            var sent = m_game.Requests("scroll_dismiss", () => Assert.True(Tap("Error", "left_btn")));
            Assert.Equal("4001", Assert.Single(sent)["key0"]);
            // waits until no shown name is the helm, the page having refreshed after the
            // dismissal.
            Assert.True(PlayerLoop.RunUntil(() => !Shown("ForgeScrollsStore", "name_desc").Contains("Ember Helm"), 10f));
            m_game.Close("Error");
            m_game.Close("ForgeScrollsStore");
            m_game.Close("Forge");
            // PutBack brings the helm's scroll back for later tests.
            m_game.PutBack("svr_scrolls_new", scrolls);
        }

        [Fact]
        public void ForgeScrollsForgeShowsTheChancesOfTheBestOwnedMaterialsAndTheScrollDetail()
        {
            Assert.NotNull(OpenForge());
            // the forge entry opens ForgeScrollsForge on the owned scrolls; the helm's row is
            // found by its name label.
            Assert.True(Opens("Forge", "action_forge_info_root", null, "ForgeScrollsForge"));
            Assert.Contains("Ember Helm", Labels("ForgeScrollsForge", "name_desc"));
            // the helm takes two Iron Ore and two Dragon Hide; the owned level-2 Iron Ore goes first: levels 1-1-1-2
            Assert.Equal(new[] { "60%", "30%", "10%", "0%", "0%", "0%" }, Labels("ForgeScrollsForge", "desc"));
            // the buffs shown are the best quality's (Fine); a quality's button (two levels under the row's quality part, as
            // ForgeScrollsForgeCtl climbs back to the row) shows that quality's
            Assert.Equal("Fine", Label("ForgeScrollsForge", "num_lb"));
            // "[1]" is the second quality button of the row; the quality label must change to
            // Common within 5 s.
            Assert.True(Tap("ForgeScrollsForge", "[1]equip_item_quality_btn"));
            Assert.True(PlayerLoop.RunUntil(() => Label("ForgeScrollsForge", "num_lb") == "Common", 5f));
            // the helm's detail button, two levels under its row (as ForgeScrollsForgeCtl climbs back to it), tapped
            Assert.True(Tap("ForgeScrollsForge", "detail_btn"));
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ForgeScrollsDetail_uiwindow"), 10f));
            Assert.Equal("Ember Helm", Label("ForgeScrollsDetail", "name_desc"));
            // the detail also lists the helm's materials under "name_desc" labels, Iron Ore among
            // them.
            Assert.Contains("Iron Ore", Labels("ForgeScrollsDetail", "name_desc"));
            m_game.Close("ForgeScrollsDetail");
            m_game.Close("ForgeScrollsForge");
            m_game.Close("Forge");
        }

        [Fact]
        public void ForgeForgingDetailsForgesTheEquipmentWithTheChosenMaterials()
        {
            // four tables are saved: forging adds an action, later a finished helm, spends
            // materials and queues a reward pop, and finally restores each one.
            System.Text.Json.Nodes.JsonNode actions = m_game.Server.GetTable("svr_action_list");
            System.Text.Json.Nodes.JsonNode equips = m_game.Server.GetTable("svr_equip");   // the helm finished joins
            System.Text.Json.Nodes.JsonNode materials = m_game.Server.GetTable("svr_material");
            System.Text.Json.Nodes.JsonNode rewards = m_game.Server.GetTable("svr_reward_window_new");
            Assert.NotNull(OpenForge());
            Assert.True(Opens("Forge", "action_forge_info_root", null, "ForgeScrollsForge"));
            // the first active can-forge button in the window is the helm's.
            Assert.True(Tap("ForgeScrollsForge", "normal_can_forge_btn"));
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ForgeForgingDetails_uiwindow"), 10f));
            Assert.Equal("Ember Helm", Label("ForgeForgingDetails", "title_desc"));
            // the gold cost is read straight off the details page as served.
            Assert.Equal("500", Label("ForgeForgingDetails", "gold_num_desc"));
            // the helm's hour (game_dragon: the level-1 materials' time factor 1)
            Assert.Equal("01:00:00", Label("ForgeForgingDetails", "time_desc"));

            // forging is sent by broadcasting the details' forge action rather than by a tap.
            var sent = m_game.Requests("compose_equip", () => MsgManager.Broadcast(MsgHelper.Action("ForgeForgingDetails", "action_forging_btn"), new Hashtable()), 4f);
            Assert.Single(sent);
            // key0 is the design's id.
            Assert.Equal("4001", sent[0]["key0"]);
            // key3 is the forging time in seconds: 3600 s is the 01:00:00 shown above.
            Assert.Equal("3600", sent[0]["key3"]);
            // key2 lists the four slot materials in slot order, joined by ':': the one level-2
            // Iron Ore (4002) first, then a level-1 Iron Ore (4001), then two Dragon Hides (4011),
            // the slots having been filled from the owned stock with the higher level first.
            Assert.Equal("4002:4001:4011:4011", sent[0]["key2"]);
            // forging closes the details and the Forge
            Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("Forge_uiwindow"), 10f));
            // ForgeScrollsForge is closed by hand before the Forge is reopened.
            m_game.Close("ForgeScrollsForge");
            try
            {
                // the server keeps the forging: the Forge shows it, and the forge button offers to finish it first
                Assert.NotNull(OpenForge());
                // Shows finds the forging part by the end of its path and requires it to be active
                // in the hierarchy.
                Assert.True(Shows("Forge", "forge_main_page/forging_equip_info_root"));
                Assert.Equal("Forging Ember Helm", Label("Forge", "action_desc"));
                // the materials named are taken: 8 Lv.1 Iron Ore and 2 Dragon Hides are left, the Lv.2 Iron Ore is gone
                Assert.True(Opens("Forge", "action_materials_info_root", null, "ForgeMatter"));
                // exactly two counts are expected, so a zero-count row left for the spent level-2
                // Iron Ore would fail here.
                Assert.Equal(new[] { "8", "2" }, Shown("ForgeMatter", "num_desc"));
                m_game.Close("ForgeMatter");
                // a second forge with what is left offers to finish the first one: its speed-up sends gem_speed_up
                Assert.True(Opens("Forge", "action_forge_info_root", null, "ForgeScrollsForge"));
                // with the first forging still running, the same button opens ForgeForgingFinish
                // instead of the details.
                Assert.True(Tap("ForgeScrollsForge", "normal_can_forge_btn"));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ForgeForgingFinish_uiwindow"), 10f));
                // the speed-up asks for confirmation in PromptInfo before anything is sent.
                Assert.True(Tap("ForgeForgingFinish", "speed_up_btn"));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
                // PromptInfo's right button confirms, and exactly one gem_speed_up must follow.
                Assert.Single(m_game.Requests("gem_speed_up", () => Assert.True(Tap("PromptInfo", "right_btn"))));
                // finished, it leaves the Forge, and the forged helm pops up (svr_reward_window_new's compose entry)
                Assert.True(PlayerLoop.RunUntil(() => !Shows("Forge", "forge_main_page/forging_equip_info_root"), 10f));
                // the finished helm arrives as a RewardShow pop.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("RewardShow_uiwindow"), 10f));
                // Part reaches the name through its parent equip_info_root, since RewardShow may
                // hold other name_desc labels.
                Assert.Equal("Ember Helm", Part("RewardShow", "equip_info_root/name_desc").GetComponent<UILabel>().text);
                // and the second forge goes on: the details open on the helm
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ForgeForgingDetails_uiwindow"), 10f));
                // the second forge carries on by itself: its details show the helm again.
                Assert.Equal("Ember Helm", Label("ForgeForgingDetails", "title_desc"));
            }
            finally
            {
                // closes every window any step may have left open, then restores the four saved
                // tables.
                m_game.Close("RewardShow");
                m_game.Close("PromptInfo");
                m_game.Close("ForgeForgingDetails");
                m_game.Close("ForgeForgingFinish");
                m_game.Close("ForgeScrollsForge");
                m_game.Close("Forge");
                m_game.Close("ForgeMatter");
                m_game.Server.PutTable("svr_equip", equips);
                m_game.Server.PutTable("svr_material", materials);
                m_game.Server.PutTable("svr_reward_window_new", rewards);
                m_game.PutBack("svr_action_list", actions);
            }
        }

        // the helm forged from the Forge (ForgeScrollsForge, its details' forge button), which closes the Forge; its action's
        // id is the request's number
        string ForgeTheHelm()
        {
            // used twice by the alliance test, once outside an alliance and once inside; callers
            // save the tables it changes and restore them.
            Assert.NotNull(OpenForge());
            Assert.True(Opens("Forge", "action_forge_info_root", null, "ForgeScrollsForge"));
            Assert.True(Tap("ForgeScrollsForge", "normal_can_forge_btn"));
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ForgeForgingDetails_uiwindow"), 10f));
            // the details' forge button is tapped here, not broadcast as in the forging test
            // above.
            var sent = m_game.Requests("compose_equip", () => Assert.True(Tap("ForgeForgingDetails", "forging_btn")), 4f);
            // waits for the Forge to close, so the caller's OpenForge opens it fresh on the new
            // forging.
            Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("Forge_uiwindow"), 10f));
            m_game.Close("ForgeScrollsForge");
            // the request's reqno comes back; the later al_help_request carries the same value as
            // its key0.
            return Assert.Single(sent)["reqno"];
        }

        // the Forge's forging bar: its speed-up opens SpeedUp on the forging, whose instant finishes it (the helm pops, the
        // bar goes); in an alliance the bar offers the help first (al_help_request), then the speed-up, and the help page
        // (Main's help button) lists the player's own request first, with no help button, then Brenna's
        [Fact]
        public void TheForgesForgingBarSpeedsUpTheForgingAndAsksTheAlliancesHelp()
        {
            // five tables are saved, since this test forges twice and joins an alliance.
            System.Text.Json.Nodes.JsonNode actions = m_game.Server.GetTable("svr_action_list");
            System.Text.Json.Nodes.JsonNode al_actions = m_game.Server.GetTable("svr_al_action_list");
            System.Text.Json.Nodes.JsonNode equips = m_game.Server.GetTable("svr_equip");
            System.Text.Json.Nodes.JsonNode materials = m_game.Server.GetTable("svr_material");
            System.Text.Json.Nodes.JsonNode rewards = m_game.Server.GetTable("svr_reward_window_new");
            try
            {
                // the first forging's reqno is not needed outside an alliance.
                ForgeTheHelm();
                Assert.NotNull(OpenForge());
                // outside an alliance the forging bar shows its speed-up state.
                Assert.True(Shows("Forge", "forging_equip_info_root/speed_up_status"));
                Assert.True(Tap("Forge", "speed_up_btn"));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("SpeedUp_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // the remaining time shows 00:59 with any seconds, the hour-long forge having just
                // begun; Single also checks that only one progress bar shows.
                Assert.Matches("^00:59:[0-9][0-9]$", Assert.Single(Shown("SpeedUp", "progress_bar")));
                // its instant (gems) button, as the tap hands it on
                Transform instant = GameObject.Find("SpeedUp_uiwindow").transform.Find("normal_tab/instant_btn");
                // exactly one gem_speed_up follows the instant button's action.
                Assert.Single(m_game.Requests("gem_speed_up", () => MsgManager.Broadcast(MsgHelper.Action("SpeedUp", "action_instant_btn"), new Hashtable { { "button", instant } })));
                // the instant finish pops RewardShow with the forged helm.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("RewardShow_uiwindow"), 10f));
                Assert.Equal("Ember Helm", Part("RewardShow", "equip_info_root/name_desc").GetComponent<UILabel>().text);
                // the still-open Forge must hide its forging part after the finish.
                Assert.False(Shows("Forge", "forge_main_page/forging_equip_info_root"));
                m_game.Close("RewardShow");
                m_game.Close("Forge");

                // the join leaves the Alliance and AllianceRecommend windows up, and both are
                // closed next.
                m_game.JoinTheFirstRecommendedAlliance();
                m_game.Close("Alliance");
                m_game.Close("AllianceRecommend");
                // the second forging's reqno is kept as the action id the help request must name.
                string action_id = ForgeTheHelm();
                Assert.NotNull(OpenForge());
                // in an alliance the help state shows in place of the speed-up state.
                Assert.True(Shows("Forge", "forging_equip_info_root/help_status"));
                Assert.False(Shows("Forge", "forging_equip_info_root/speed_up_status"));
                // tapping forge_help_btn sends al_help_request for this forging.
                var sent = m_game.Requests("al_help_request", () => Assert.True(Tap("Forge", "forge_help_btn")));
                Assert.Equal(action_id, Assert.Single(sent)["key0"]);
                // after the request the bar falls back to its speed-up state.
                Assert.True(PlayerLoop.RunUntil(() => Shows("Forge", "forging_equip_info_root/speed_up_status"), 10f));
                Assert.False(Shows("Forge", "forging_equip_info_root/help_status"));

                // Alliance opened with status 1 lands on its help list.
                m_game.Open("Alliance", new Hashtable { { "status", 1 } });
                // each row joins its name, help and count labels with spaces, top to bottom; the
                // own forging's help shows 0 of 5, the second row comes from the served alliance
                // actions.
                Assert.Equal(new[] { "Help Forge Ember Helm Helped: 0/5", "Brenna Upgrade to Lv.4 Farm Helped: 2/5" },
                    Rows("Alliance", "have_alliance_help_list_root", "name_desc", "help_info", "count_desc"));
                // the own request's row is addressed by the action id in brackets; its help button
                // must be hidden while row 7001's is shown.
                Assert.False(Shows("Alliance", "[" + action_id + "]alliance_help_item/status_root/can_help_status/alliance_item_help_btn"));
                Assert.True(Shows("Alliance", "[7001]alliance_help_item/status_root/can_help_status/alliance_item_help_btn"));
            }
            finally
            {
                m_game.Close("RewardShow");
                m_game.Close("SpeedUp");
                m_game.Close("ForgeForgingDetails");
                m_game.Close("ForgeScrollsForge");
                m_game.Close("Forge");
                // leaving in finally keeps later tests outside the alliance whatever step failed.
                m_game.LeaveTheAlliance();
                m_game.Server.PutTable("svr_equip", equips);
                m_game.Server.PutTable("svr_material", materials);
                m_game.Server.PutTable("svr_reward_window_new", rewards);
                m_game.Server.PutTable("svr_al_action_list", al_actions);
                m_game.PutBack("svr_action_list", actions);
            }
        }

        // a part of an open window by the end of its path ("[1]slot_crystal_info/inlay_status/inlay_crystal_btn")
        static Transform Part(string plugin, string path)
        {
            // matches the path from its end upwards, so it need not start at the window root; the
            // first transform in depth-first order whose own name and ancestors' names fit wins.
            string[] names = path.Split('/');
            // the true flag includes inactive objects, so hidden parts are found too, which Shows
            // needs in order to report them as not shown.
            foreach (Transform t in GameObject.Find(plugin + WindowManager.WINDOW_END).GetComponentsInChildren<Transform>(true))
            {
                Transform cur = t;
                // i starts at the last segment and steps back one segment for every parent
                // climbed.
                int i = names.Length - 1;
                // climbing stops at the first name that differs, at the top of the scene, or once
                // every segment has matched.
                while (i >= 0 && cur != null && cur.name == names[i])
                {
                    cur = cur.parent;
                    i--;
                }
                // for "[1]slot_crystal_info/inlay_status/inlay_crystal_btn" a transform named
                // inlay_crystal_btn under inlay_status under [1]slot_crystal_info takes i from 2
                // down to -1 and is returned.
                if (i < 0)
                {
                    return t;
                }
            }
            // null when no part ends with that path; callers other than Shows then throw on it.
            return null;
        }

        // the shown rows of a list root from top to bottom, each as its labels' texts
        static string[] Rows(string plugin, string root, params string[] labels)
        {
            // Cast<Transform> walks the root's direct children only; activeSelf reads each row's
            // own flag; sorting by descending local y puts the top row first; each row joins its
            // matching non-empty label texts, hidden ones included, with spaces, and a row with
            // none becomes an empty string.
            return Part(plugin, root).Cast<Transform>().Where(t => t.gameObject.activeSelf).OrderByDescending(t => t.localPosition.y)
                .Select(t => string.Join(" ", t.GetComponentsInChildren<UILabel>(true).Where(l => labels.Contains(l.name) && l.text.Length > 0).Select(l => l.text))).ToArray();
        }

        // a tap on the Forge (position 8) opens its pop with its forge and its inlay page (Config/building_block_pop_config):
        // the Inlay button opens the Forge on its equipment, materials and crystals (status 1)
        [Fact]
        public void ForgesPopOffersItsInlayPage()
        {
            try
            {
                // GameObject.Find with slashes follows the hierarchy path from a root object down
                // to the building's collider.
                Assert.True(UICamera.Click(GameObject.Find("FreeMap_scene/map_obj_root/[8]place/scale_root/block_mesh_collider")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("BuildingBlockPop_uiwindow"), 10f));
                // forty frames let the pop lay out its functions before they are read.
                PlayerLoop.RunFrames(40);
                // the pop must list exactly these three functions, in this order.
                Assert.Equal(new[] { "Upgrade", "Forge", "Inlay" }, Shown("BuildingBlockPop", "function_status"));
                // function index 2 is the third entry listed, Inlay.
                MsgManager.Broadcast(MsgHelper.Action("BuildingBlockPop", "action_building_function_2_btn"), new Hashtable());
                // requires both that the Forge opens and that the pop closes.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Forge_uiwindow") && !Program.IsOpen("BuildingBlockPop_uiwindow"), 10f));
                // activeInHierarchy requires every ancestor to be active as well, so the inlay
                // page must truly be showing.
                Assert.True(Part("Forge", "inlay_status_root").gameObject.activeInHierarchy);
                Assert.False(Part("Forge", "base_status_root").gameObject.activeInHierarchy);
            }
            finally
            {
                m_game.Close("Forge");
                m_game.Close("BuildingBlockPop");
            }
        }

        [Fact]
        public void ForgePackListsTheServedEquipmentAndItsDetailSendsItsRequests()
        {
            // both tables are saved: inlaying, removing and destroying change the equipment and
            // queue rewards.
            System.Text.Json.Nodes.JsonNode rewards = m_game.Server.GetTable("svr_reward_window_new");
            System.Text.Json.Nodes.JsonNode equips = m_game.Server.GetTable("svr_equip");
            Assert.NotNull(OpenForge());
            Assert.True(Opens("Forge", "action_inventory_info_root", null, "ForgePack"));
            try
            {
                // the helm's name must be among the pack's listed equipment.
                Assert.Contains("Ember Helm", Labels("ForgePack", "name_desc"));

                // the helm's detail (level 2): its served buff, its quality's buff, the crystal in its first slot with its buff
                Assert.True(Tap("ForgePack", "[40001]equip_pack_item"));
                // waits until the detail page has drawn its buff headers.
                Assert.True(PlayerLoop.RunUntil(() => Labels("ForgePack", "quality_title_lb").Length > 0, 10f));
                // the detail's title is told apart from other "title" labels by its grandparent,
                // forge_equip_details_page.
                Assert.Equal("Ember Helm", Program.Labels("ForgePack_uiwindow").Single(l => l.name == "title" && l.transform.parent.parent.name == "forge_equip_details_page").text);
                // the buff list is read row by row, header first, then its value.
                Assert.Equal(new[] { "Quality Uncommon", "Troop Might +200", "Quality bonus Uncommon", "Troop Might +200", "Crystal 1 Common", "Troop Might +50" },
                    Rows("ForgePack", "equip_buff_list_root", "quality_title_lb", "quality_name_lb", "name_desc", "num_desc"));

                // slot 1 is empty: its inlay button offers the owned crystals
                MsgManager.Broadcast(MsgHelper.Action("ForgePack", "action_inlay_crystal_btn"), new Hashtable { { "button", Part("ForgePack", "[1]slot_crystal_info/inlay_status/inlay_crystal_btn") } });
                // the crystal choice window opens on the inlay button's slot.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ForgeHeroInlaySelectCrystal_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // the five owned Ruby Crystals are offered.
                Assert.Contains("5", Labels("ForgeHeroInlaySelectCrystal", "num_desc"));
                // Single fails if the crystal 4021 row is missing or listed twice.
                Transform crystal = GameObject.Find("ForgeHeroInlaySelectCrystal_uiwindow").GetComponentsInChildren<Transform>().Single(t => t.name == "[4021]crystal_list_item");
                Assert.True(UICamera.Click(crystal.gameObject));
                // the tapped row shows its selected mark before the choice is confirmed.
                Assert.True(crystal.Find("tab_selected_bg").gameObject.activeInHierarchy);
                // the ok action sends the inlay.
                var sent = m_game.Requests("crystal_insert", () => MsgManager.Broadcast(MsgHelper.Action("ForgeHeroInlaySelectCrystal", "action_ok_resolve_equip"), new Hashtable()));
                Assert.Single(sent);
                // key0 is the equipment id, key1 the crystal id and key2 the slot, 1.
                Assert.Equal(new[] { "40001", "4021", "1" }, new[] { sent[0]["key0"], sent[0]["key1"], sent[0]["key2"] });
                m_game.Close("ForgeHeroInlaySelectCrystal");
                // the helm holds it in slot 1 (the second crystal's buffs listed)
                Assert.True(PlayerLoop.RunUntil(() => Labels("ForgePack", "quality_title_lb").Contains("Crystal 2"), 10f));

                // slot 0 holds a level-1 crystal: every remover (level 3 and up) may take it; the served one is the level-3 tongs
                MsgManager.Broadcast(MsgHelper.Action("ForgePack", "action_move_crystal_btn"), new Hashtable { { "button", Part("ForgePack", "[0]slot_crystal_info/move_status/move_crystal_btn") } });
                // slot 0's move button, passed the same way, opens the remover list.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ForgeRemoveCrystal_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // remover rows are picked out by a parent name starting with "[2", which keeps
                // other title labels out; hierarchy order gives the order shown.
                Assert.Equal(new[] { "Crystal Tongs", "Fine Crystal Tongs", "Master Crystal Tongs", "Grand Crystal Tongs" },
                    GameObject.Find("ForgeRemoveCrystal_uiwindow").GetComponentsInChildren<UILabel>().Where(l => l.name == "title_desc" && l.transform.parent.name.StartsWith("[2")).Select(l => l.text));
                // none owned: its row's buy button asks for the gems first
                Transform tongs = GameObject.Find("ForgeRemoveCrystal_uiwindow").GetComponentsInChildren<Transform>().First(t => t.name == "[218]remove_item_list_item");
                // the buy button is looked up only under the 218 row.
                Assert.True(UICamera.Click(tongs.GetComponentsInChildren<Transform>().First(t => t.name == "buy_use_item_btn").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
                // PromptInfo's right button confirms the gem purchase and sends crystal_remove.
                sent = m_game.Requests("crystal_remove", () => MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new Hashtable()));
                Assert.Single(sent);
                // the tongs bought for their price (key2) and used at once
                Assert.Equal(new[] { "40001", "0", ItemModel.GetItemNowPrice(218).ToString() }, new[] { sent[0]["key0"], sent[0]["key1"], sent[0]["key2"] });
                m_game.Close("ForgeRemoveCrystal");
                // with slot 0 empty, the buff headers are the quality, the quality bonus and slot
                // 1's crystal.
                Assert.True(PlayerLoop.RunUntil(() => Shown("ForgePack", "quality_title_lb").SequenceEqual(new[] { "Quality", "Quality bonus", "Crystal 2" }), 10f));

                // resolving asks first; its left button sends equip_destroy (the server keeps its data)
                MsgManager.Broadcast(MsgHelper.Action("ForgePack", "action_resolve_equip_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                // the confirmation's buttons must read Destroy and Cancel.
                Assert.Equal(new[] { "Destroy", "Cancel" }, new[] { Label("Error", "left_btn"), Label("Error", "right_btn") });
                // the left button, Destroy, sends equip_destroy.
                sent = m_game.Requests("equip_destroy", () => MsgManager.Broadcast(MsgHelper.Action("Error", "action_left_btn"), new Hashtable()));
                Assert.Single(sent);
                // key0 names the destroyed equipment, 40001.
                Assert.Equal("40001", sent[0]["key0"]);
                // the pack holds no equipment any more
                Assert.True(PlayerLoop.RunUntil(() => Shown("ForgePack", "no_equip_desc").SequenceEqual(new[] { "No equipment of this kind." }), 10f));
            }
            finally
            {
                // closes whatever any step left open before the tables are restored.
                m_game.Close("Error");
                m_game.Close("RewardShow");
                m_game.Close("ForgeRemoveCrystal");
                m_game.Close("ForgeHeroInlaySelectCrystal");
                m_game.Close("ForgePack");
                m_game.Close("Forge");
                // equip_destroy's reward would come again with every login
                m_game.Server.PutTable("svr_reward_window_new", rewards);
                // PutBack returns the destroyed helm for later tests.
                m_game.PutBack("svr_equip", equips);
            }
        }

        [Fact]
        public void ForgeScrollsBagListsTheOwnedScrollsByWhetherTheirMaterialsAreOwnedAndOpensTheirDetail()
        {
            // the bag is reached through the store, which the finally closes too.
            Assert.NotNull(OpenForge());
            Assert.True(Opens("Forge", "action_store_info_root", null, "ForgeScrollsStore"));
            try
            {
                // the scroll bag opens from the store's bag button.
                Assert.True(Opens("ForgeScrollsStore", "action_scrolls_bag_btn", null, "ForgeScrollsBag"));
                // the bag's own title confirms the window.
                Assert.Equal("Scroll Bag", Label("ForgeScrollsBag", "title_desc"));
                // the helm's scroll: its two Iron Ore and two Dragon Hide are owned, so it can be forged; no other scroll is owned
                Assert.Equal(new[] { "Scrolls you can forge", "Ember Helm", "Scrolls you can't forge yet", "No other scrolls." },
                    Rows("ForgeScrollsBag", "srolls_bag_list_root", "desc", "name_desc"));

                // the helm's bag row is found through Part and clicked.
                Assert.True(UICamera.Click(Part("ForgeScrollsBag", "[4001]srolls_bag_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ForgeScrollsDetail_uiwindow"), 10f));
                // a few frames let the detail fill before its name is read.
                PlayerLoop.RunFrames(5);
                Assert.Equal("Ember Helm", Label("ForgeScrollsDetail", "name_desc"));
            }
            finally
            {
                m_game.Close("ForgeScrollsDetail");
                m_game.Close("ForgeScrollsBag");
                m_game.Close("ForgeScrollsStore");
                m_game.Close("Forge");
            }
        }

        [Fact]
        public void ForgeForgingFinishShowsTheGemCostOfTheSpeedUp()
        {
            // as ForgeScrollsForgeCtl opens it while an equipment is being forged
            Assert.NotNull(m_game.Open("ForgeForgingFinish", new Hashtable { { "gem_cost", 1250 }, { "action_callback", MsgHelper.Action("ForgeScrollsForge", "action_speed_up_callback") } }));
            // the gem cost shows with a thousands separator: 1250 reads "1,250".
            Assert.Equal("1,250", Label("ForgeForgingFinish", "gem_num_desc"));
            Assert.Equal("Finish Forging", Label("ForgeForgingFinish", "title_desc"));    // its own title, not ForgeFilter's
            m_game.Close("ForgeForgingFinish");
        }

        [Fact]
        public void ForgeUnlockEquipGrideOffersTheBagSlotsItemAndBuysSlots()
        {
            // snapshot of the served bag slots, as buying slots changes them.
            System.Text.Json.Nodes.JsonNode grid = m_game.Server.GetTable("svr_equip_gride");
            // as ForgeForgingDetailsCtl opens it when the forge bag is full
            Assert.NotNull(m_game.Open("ForgeUnlockEquipGride"));
            try
            {
                // the offered item's name is read from the window itself.
                Assert.Equal("Forge Bag Slots", Label("ForgeUnlockEquipGride", "name_desc"));
                // the buy action asks for confirmation in PromptInfo first.
                MsgManager.Broadcast(MsgHelper.Action("ForgeUnlockEquipGride", "action_buy_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
                // the confirming right button sends add_equip_grid.
                var sent = m_game.Requests("add_equip_grid", () => MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new Hashtable()));
                Assert.Single(sent);
                // no item owned: gems buy four slots, at the item's price while the bag has its first slots (game_init_data),
                // which the bag then has
                Assert.Equal(new[] { "100", "4", "0" }, new[] { sent[0]["key0"], sent[0]["key1"], sent[0]["key2"] });
                // the player's bag limit, read from EquipmentModel, must reach 24 once the
                // purchase is answered.
                Assert.True(PlayerLoop.RunUntil(() => EquipmentModel.GetPlayerGridLimit() == 24, 10f));
            }
            finally
            {
                m_game.Close("PromptInfo");
                m_game.Close("ForgeUnlockEquipGride");
                m_game.PutBack("svr_equip_gride", grid);
            }
        }

        [Fact]
        public void ForgeOthersEquipBriefShowsAnotherPlayersDragonEquipment()
        {
            // as ManorMainCtl opens another player's info; the server answers player_info_get with svr_player_info_list
            Assert.NotNull(m_game.Open("PlayerInfo", new Hashtable { { "player_id", 1002 } }));
            try
            {
                Assert.Equal("Bertram", Label("PlayerInfo", "name_desc"));
                // the list button comes from Button with depth 0, so the action reads the
                // "[1]equipment_item" name straight off the object it is handed.
                Assert.True(Opens("PlayerInfo", "action__d_equipment_item", Button("[1]equipment_item"), "ForgeOthersEquipBrief"));
                // the brief shows the other player's equipment, not the player's own.
                Assert.Equal("Ember Helm", Label("ForgeOthersEquipBrief", "equip_title_desc"));
            }
            finally
            {
                m_game.Close("ForgeOthersEquipBrief");
                m_game.Close("PlayerInfo");
            }
        }

        /// <summary>
        /// false both when no part ends with the path and when it exists but it or an ancestor is
        /// inactive.
        /// </summary>
        static bool Shows(string plugin, string path)
        {
            Transform part = Part(plugin, path);
            return part != null && part.gameObject.activeInHierarchy;
        }

        // ForgeMatter's filter button opens ForgeFilter on the buff attributes; a tap on a row switches it off, the
        // filter button hands the choice back to the crystals, which show that a filter is on
        [Fact]
        public void ForgeFilterSwitchesATappedAttributeOffAndHandsTheChoiceBackToTheCrystals()
        {
            Assert.NotNull(OpenForge());
            Assert.True(Opens("Forge", "action_cystals_info_root", null, "ForgeMatter"));
            try
            {
                Assert.True(Opens("ForgeMatter", "action_filter_btn", null, "ForgeFilter"));
                // exactly two attribute rows are offered.
                Assert.Equal(new[] { "Attack", "Output" }, Shown("ForgeFilter", "name_desc"));
                // at the start every attribute is on, so select-all shows selected.
                Assert.True(Shows("ForgeFilter", "select_all_btn/can_select_status/tab_selected_bg"));
                // tapping row 0, Attack, switches it off.
                Assert.True(Tap("ForgeFilter", "[0]filter_list_item"));
                // five frames let the marks redraw before they are read.
                PlayerLoop.RunFrames(5);
                // row 0 now shows its unselected mark and hides its selected one.
                Assert.True(Shows("ForgeFilter", "[0]filter_list_item/can_select_status/tab_unselect_bg"));
                Assert.False(Shows("ForgeFilter", "[0]filter_list_item/can_select_status/tab_selected_bg"));
                // row 1, Output, stays selected.
                Assert.True(Shows("ForgeFilter", "[1]filter_list_item/can_select_status/tab_selected_bg"));
                // select-all drops to unselected, since not every row is on.
                Assert.True(Shows("ForgeFilter", "select_all_btn/can_select_status/tab_unselect_bg"));
                Assert.True(Tap("ForgeFilter", "filter_btn"));
                // the filter button closes ForgeFilter and hands the choice back.
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("ForgeFilter_uiwindow"), 10f));
                // the status text is compared with DocmData's label 48101 rather than with a
                // literal.
                Assert.Equal(new[] { DocmData.GetLabel(48101) }, Shown("ForgeMatter", "filter_status_desc"));

                // all chosen again, as the served data has it
                Assert.True(Opens("ForgeMatter", "action_filter_btn", null, "ForgeFilter"));
                // select-all turns every row on again.
                Assert.True(Tap("ForgeFilter", "select_all_btn"));
                PlayerLoop.RunFrames(5);
                Assert.True(Shows("ForgeFilter", "[0]filter_list_item/can_select_status/tab_selected_bg"));
                Assert.True(Tap("ForgeFilter", "filter_btn"));
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("ForgeFilter_uiwindow"), 10f));
                // with every row on, the status text is DocmData's label 48102.
                Assert.Equal(new[] { DocmData.GetLabel(48102) }, Shown("ForgeMatter", "filter_status_desc"));
            }
            finally
            {
                m_game.Close("ForgeFilter");
                m_game.Close("ForgeMatter");
                m_game.Close("Forge");
            }
        }

        // ForgeScrollsForge's forge button opens the helm's details: a tap on a material slot lists the owned materials of
        // its kind, a tap on one puts it in the slot (the chances follow its level), a tap on a quality shows its buffs,
        // and the forge button sends the chosen materials
        [Fact]
        public void ForgeForgingDetailsPutsATappedMaterialInTheTappedSlotAndForgesWithIt()
        {
            // saved tables are restored in finally: forging adds an action and spends materials.
            System.Text.Json.Nodes.JsonNode actions = m_game.Server.GetTable("svr_action_list");
            System.Text.Json.Nodes.JsonNode materials = m_game.Server.GetTable("svr_material");
            Assert.NotNull(OpenForge());
            Assert.True(Opens("Forge", "action_forge_info_root", null, "ForgeScrollsForge"));
            Assert.True(Tap("ForgeScrollsForge", "normal_can_forge_btn"));
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ForgeForgingDetails_uiwindow"), 10f));
            try
            {
                // slot 0's material button opens the list of its material kind.
                Assert.True(Tap("ForgeForgingDetails", "[0]forge_material_btn"));
                PlayerLoop.RunFrames(5);
                // the slot shows its selected mark.
                Assert.True(Shows("ForgeForgingDetails", "[0]forge_material_btn/tab_selected_bg"));
                // the owned Iron Ore, less those in the slots: the level-2 one is in slot 0, a level-1 one in slot 1
                Assert.Equal(new[] { "Lv.2 Iron Ore 0", "Lv.1 Iron Ore 8" }, Rows("ForgeForgingDetails", "matter_list_root", "name_desc", "level_desc", "num_desc").Where(r => r.Length > 0));
                // tapping the level-1 Iron Ore row puts it in slot 0.
                Assert.True(Tap("ForgeForgingDetails", "[4001]material_item"));
                PlayerLoop.RunFrames(5);
                // the level-2 ore returns to the list as the level-1 ore leaves it: level 2 from 0
                // to 1, level 1 from 8 to 7.
                Assert.Equal(new[] { "Lv.2 Iron Ore 1", "Lv.1 Iron Ore 7" }, Rows("ForgeForgingDetails", "matter_list_root", "name_desc", "level_desc", "num_desc").Where(r => r.Length > 0));
                // with four level-1 materials the chances become 80% and 20%, against 60%, 30% and
                // 10% with the level-2 ore in.
                Assert.Equal(new[] { "80%", "20%", "0%", "0%", "0%", "0%" }, Shown("ForgeForgingDetails", "desc"));

                // the second quality button is tapped.
                Assert.True(Tap("ForgeForgingDetails", "[1]equip_quality_btn"));
                PlayerLoop.RunFrames(5);
                Assert.True(Shows("ForgeForgingDetails", "[1]equip_quality_btn/tab_selected_bg"));
                // only texts starting with '+' are buff values; the second quality shows one,
                // +100.
                Assert.Equal(new[] { "+100" }, Shown("ForgeForgingDetails", "num_desc").Where(n => n.StartsWith("+")));

                // the page's help button opens HelpInfo.
                Assert.True(Tap("ForgeForgingDetails", "forging_details_help_btn"));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("HelpInfo_uiwindow"), 10f));
                // FirstOrDefault yields null, failing the Equal, when no title shows.
                Assert.Equal("Forging", Shown("HelpInfo", "title").FirstOrDefault());
                m_game.Close("HelpInfo");

                // the tap sends compose_equip with the chosen slots.
                var sent = m_game.Requests("compose_equip", () => Assert.True(Tap("ForgeForgingDetails", "forging_btn")), 4f);
                // key2 now starts with 4001, the ore put in slot 0, where the untouched page sent
                // 4002 first.
                Assert.Equal("4001:4001:4011:4011", Assert.Single(sent)["key2"]);
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("Forge_uiwindow"), 10f));
            }
            finally
            {
                m_game.Close("HelpInfo");
                m_game.Close("ForgeForgingDetails");
                m_game.Close("ForgeScrollsForge");
                m_game.Close("Forge");
                m_game.Server.PutTable("svr_material", materials);
                m_game.PutBack("svr_action_list", actions);
            }
        }

        // the store's filter button: ForgeFilter hands its choice to ForgeScrollsDesign, which lists the designs whose
        // buffs have a chosen attribute (the helm's and the plate's are Attack) above its filter bar, whose button opens the
        // filter again
        [Fact]
        public void ForgeFilterFromTheStoreOpensTheDesignsOfTheChosenAttributes()
        {
            // the filter is reached from the store, which the finally closes too.
            Assert.NotNull(OpenForge());
            Assert.True(Opens("Forge", "action_store_info_root", null, "ForgeScrollsStore"));
            try
            {
                // the store's own filter button opens ForgeFilter.
                Assert.True(Opens("ForgeScrollsStore", "action_filter_btn", null, "ForgeFilter"));
                // switching row 1 off leaves only Attack on.
                Assert.True(Tap("ForgeFilter", "[1]filter_list_item"));
                PlayerLoop.RunFrames(5);
                Assert.True(Tap("ForgeFilter", "filter_btn"));
                // from the store, the filter's button opens the designs window instead of
                // returning to the store.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ForgeScrollsDesign_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // only the names starting with "Ember" are kept, in the order shown: plate, then
                // helm.
                Assert.Equal(new[] { "Ember Plate", "Ember Helm" }, Shown("ForgeScrollsDesign", "name_desc").Where(n => n.StartsWith("Ember")));
                // the filter bar's button opens the filter again: Attack off too empties the list, on again shows both rows
                foreach (int count in new[] { 0, 2 })
                {
                    // the filter bar's button reopens ForgeFilter on each pass.
                    Assert.True(Tap("ForgeScrollsDesign", "set_filter_btn"));
                    Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ForgeFilter_uiwindow"), 10f));
                    Assert.True(Tap("ForgeFilter", "[0]filter_list_item"));
                    PlayerLoop.RunFrames(5);
                    Assert.True(Tap("ForgeFilter", "filter_btn"));
                    Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("ForgeFilter_uiwindow"), 10f));
                    PlayerLoop.RunFrames(5);
                    // the first pass switches Attack off as well and leaves 0 designs; the second
                    // switches it back on and shows both, 2.
                    Assert.Equal(count, Shown("ForgeScrollsDesign", "name_desc").Count(n => n.StartsWith("Ember")));
                }
                // its close button closes it
                Assert.True(Tap("ForgeScrollsDesign", "set_filter_btn"));
                // the filter reopens once more to test its close button.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ForgeFilter_uiwindow"), 10f));
                Assert.True(Tap("ForgeFilter", "close_btn"));
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("ForgeFilter_uiwindow"), 10f));
            }
            finally
            {
                // the store's filter choice lives in EquipmentModel past the windows, so it is
                // reset here or later tests would start filtered.
                EquipmentModel.ResetScrollFilterList();
                m_game.Close("ForgeFilter");
                m_game.Close("ForgeScrollsDesign");
                m_game.Close("ForgeScrollsStore");
                m_game.Close("Forge");
            }
        }

        // the pack's filter: with Attack switched off the Ember Helm (an Attack buff) leaves the pack, which says it is empty
        [Fact]
        public void ForgeFilterFromThePackHidesTheEquipmentOfAnAttributeSwitchedOff()
        {
            // the filter is reached from the pack, which the finally closes too.
            Assert.NotNull(OpenForge());
            Assert.True(Opens("Forge", "action_inventory_info_root", null, "ForgePack"));
            try
            {
                // the helm is listed before filtering.
                Assert.Contains("Ember Helm", Shown("ForgePack", "name_desc"));
                // the pack's filter button opens ForgeFilter.
                Assert.True(Opens("ForgePack", "action_filter_btn", null, "ForgeFilter"));
                // switching row 0, Attack, off removes the helm, whose buff is Attack.
                Assert.True(Tap("ForgeFilter", "[0]filter_list_item"));
                PlayerLoop.RunFrames(5);
                Assert.True(Tap("ForgeFilter", "filter_btn"));
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("ForgeFilter_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // after the filter closes, the helm must be gone from the pack's names.
                Assert.DoesNotContain("Ember Helm", Shown("ForgePack", "name_desc"));
                // the empty-pack text is compared with DocmData's label 49282.
                Assert.Equal(new[] { DocmData.GetLabel(49282) }, Shown("ForgePack", "no_equip_desc"));
            }
            finally
            {
                // the pack filter's state outlives the windows, so this flag is set before they
                // close, whatever step failed.
                EquipmentModel.need_reset_equip_pack_filter = true;
                m_game.Close("ForgeFilter");
                m_game.Close("ForgePack");
                m_game.Close("Forge");
            }
        }

        // ForgeMatter opened from the Forge's Materials entry: its crystal tab lists the crystals (no filter chosen yet)
        [Fact]
        public void ForgeMatterFromTheMaterialsEntryListsTheCrystalsOnItsCrystalTab()
        {
            // ForgeMatter is opened from the materials entry, not the crystals one.
            Assert.NotNull(OpenForge());
            Assert.True(Opens("Forge", "action_materials_info_root", null, "ForgeMatter"));
            try
            {
                // the crystal tab is switched by message.
                MsgManager.Broadcast(MsgHelper.Action("ForgeMatter", "action_crystal_tab_btn"), new Hashtable());
                // waits until exactly the one served crystal is listed.
                Assert.True(PlayerLoop.RunUntil(() => Shown("ForgeMatter", "name_desc").SequenceEqual(new[] { "Ruby Crystal" }), 10f));
            }
            finally
            {
                m_game.Close("ForgeMatter");
                m_game.Close("Forge");
            }
        }

        // the inlay's crystal choice with both attributes filtered off: the Ctl empties the list, and its rows and the chosen
        // crystal's details (under the has-crystal status) leave with it
        [Fact]
        public void TheInlaysCrystalChoiceShowsNoneWithBothAttributesFilteredOff()
        {
            // the crystal choice is reached through the pack's equipment detail.
            Assert.NotNull(OpenForge());
            Assert.True(Opens("Forge", "action_inventory_info_root", null, "ForgePack"));
            try
            {
                // the helm's detail must be open before its slot buttons can be used.
                Assert.True(Tap("ForgePack", "[40001]equip_pack_item"));
                Assert.True(PlayerLoop.RunUntil(() => Labels("ForgePack", "quality_title_lb").Length > 0, 10f));
                MsgManager.Broadcast(MsgHelper.Action("ForgePack", "action_inlay_crystal_btn"), new Hashtable { { "button", Part("ForgePack", "[1]slot_crystal_info/inlay_status/inlay_crystal_btn") } });
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ForgeHeroInlaySelectCrystal_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // one crystal is offered before any filtering.
                Assert.Equal(new[] { "Ruby Crystal Lv.1" }, Shown("ForgeHeroInlaySelectCrystal", "crystal_name_desc"));
                // the crystal choice's own filter button opens ForgeFilter.
                Assert.True(Opens("ForgeHeroInlaySelectCrystal", "action_filter_btn", null, "ForgeFilter"));
                // tapping both rows switches both attributes off.
                Assert.True(Tap("ForgeFilter", "[0]filter_list_item"));
                Assert.True(Tap("ForgeFilter", "[1]filter_list_item"));
                PlayerLoop.RunFrames(5);
                Assert.True(Tap("ForgeFilter", "filter_btn"));
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("ForgeFilter_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // the count, the crystal name and the details labels must all be gone.
                Assert.Empty(Shown("ForgeHeroInlaySelectCrystal", "num_desc"));
                Assert.Empty(Shown("ForgeHeroInlaySelectCrystal", "crystal_name_desc"));
                Assert.Empty(Shown("ForgeHeroInlaySelectCrystal", "name_desc"));
            }
            finally
            {
                // the inlay filter's state outlives the windows, so its flag is set before they
                // close.
                MatterModel.need_reset_crystal_inlay_filter = true;
                m_game.Close("ForgeFilter");
                m_game.Close("ForgeHeroInlaySelectCrystal");
                m_game.Close("ForgePack");
            }
        }

        // ForgeCompose's get buttons open Get on the forge's chests: the material one (types 7 and 2) lists the served
        // Material Chest, the crystal one (type 3) the Crystal Chest; so does ForgePack's crystal button
        [Fact]
        public void TheForgesGetButtonsListTheMaterialAndCrystalChests()
        {
            // the get buttons are reached through ForgeCompose, and later the pack.
            Assert.NotNull(OpenForge());
            Assert.True(Opens("Forge", "action_compose_matter_info_root", null, "ForgeCompose"));
            try
            {
                // the material get button opens Get on its chest.
                Assert.True(Opens("ForgeCompose", "action_get_material_btn", null, "Get"));
                // waits until exactly the Material Chest is listed.
                Assert.True(PlayerLoop.RunUntil(() => Shown("Get", "name_desc").SequenceEqual(new[] { "Material Chest" }), 10f));
                m_game.Close("Get");
                // the crystal get button opens Get on the crystal chest.
                Assert.True(Opens("ForgeCompose", "action_get_crystal_btn", null, "Get"));
                Assert.True(PlayerLoop.RunUntil(() => Shown("Get", "name_desc").SequenceEqual(new[] { "Crystal Chest" }), 10f));
                m_game.Close("Get");
                // ForgeCompose is closed before the pack is opened from the Forge.
                m_game.Close("ForgeCompose");
                Assert.True(Opens("Forge", "action_inventory_info_root", null, "ForgePack"));
                // ForgePack's crystal get button must list the same Crystal Chest.
                Assert.True(Opens("ForgePack", "action_get_crystal_btn", null, "Get"));
                Assert.True(PlayerLoop.RunUntil(() => Shown("Get", "name_desc").SequenceEqual(new[] { "Crystal Chest" }), 10f));
            }
            finally
            {
                m_game.Close("Get");
                m_game.Close("ForgePack");
                m_game.Close("ForgeCompose");
                m_game.Close("Forge");
            }
        }
    }
}
