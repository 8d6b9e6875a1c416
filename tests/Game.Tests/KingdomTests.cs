/*
 * Drives the client's kingdom windows (rankings, the throne with its tax, titles, bonuses and
 * garrison, the jail, altar, embassy and prison) against the shared test server, checking labels
 * and the requests each action sends. Small helpers find labels and parts by name: Shown and
 * ShownPart see only active objects, while AllLabels, Label, Labels and Part also reach hidden
 * ones, so each assertion picks the helper matching whether visibility is part of the claim. The
 * server's Requests list is locked on every read or clear, since the tests share it with the
 * server; clearing it before an action lets Asked prove that this action sent a command. Tests
 * that change server tables keep the served copy first and restore it in a finally block, often
 * re-requesting login_get or title info so the client's models match again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Same collection as HeroTests: one fixture for both classes, tests run one at a time.
    /// </summary>
    [Collection("Game")]
    public class KingdomTests
    {
        /// <summary>
        /// The shared client and server, set once by the constructor.
        /// </summary>
        readonly GameFixture m_game;

        public KingdomTests(GameFixture game)
        {
            m_game = game;
        }

        // Main's rank button opens Rank, which asks the rank server for the kingdom's ranking at once.
        [Fact]
        public void RankOpensOnTheKingdomRankingAndAnErrorAnswerClosesIt()
        {
            // Log lines written while the rank button acts; locked because the server's log
            // callback and the polling reader both touch this list.
            List<string> requests = new List<string>();
            // The server's own logger, saved so the finally block can put it back.
            System.Action<string> log = m_game.Server.Log;
            m_game.Server.Log = s => { lock (requests) requests.Add(s); };
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Main", "action_main_rank_btn"), new Hashtable());
                // A line starting "request rank " proves the window asked the rank server on
                // opening, with no further tap.
                Assert.True(PlayerLoop.RunUntil(() => { lock (requests) return requests.Any(r => r.StartsWith("request rank ")); }, 10f));
                // Ten frames more, so a window that closes on its answer would already be gone
                // before it is checked open.
                PlayerLoop.RunFrames(10);
                Assert.True(Program.IsOpen("Rank_uiwindow"));
                m_game.Close("Rank");

                // From here the rank command answers with error 1.
                m_game.Server.Errors["rank"] = 1;
                // Rank opened directly this time; the error answer must close it within 20 frames.
                m_game.Open("Rank", new Hashtable());
                PlayerLoop.RunFrames(20);
                Assert.False(Program.IsOpen("Rank_uiwindow"));
            }
            finally
            {
                // Error answers for rank are switched off and the logger restored before any
                // window is closed.
                m_game.Server.Errors.Remove("rank");
                m_game.Server.Log = log;
                m_game.Close("Rank");
                m_game.Close("Error");
            }
        }
    

        // the labels of an open window, hidden parts included (the views switch tabs the placeholders don't hold)
        static UILabel[] AllLabels(string window, string name)
        {
            // GameObject.Find only sees an active window; a closed one gives an empty array rather
            // than null.
            GameObject go = GameObject.Find(window);
            // includeInactive true reaches labels on hidden tabs.
            return go == null ? new UILabel[0] : go.GetComponentsInChildren<UILabel>(true).Where(l => l.name == name).ToArray();
        }

        // the texts of the labels of that name that show (active in the hierarchy)
        static string[] Shown(string window, string name)
        {
            GameObject go = GameObject.Find(window);
            // Without includeInactive, labels under inactive parts are left out, which is what
            // makes these texts the shown ones.
            return go == null ? new string[0] : go.GetComponentsInChildren<UILabel>().Where(l => l.name == name).Select(l => l.text).ToArray();
        }

        // the part of that name that shows under a window
        static GameObject ShownPart(string window, string name)
        {
            GameObject go = GameObject.Find(window);
            // First active part with that name, or null when the window or the part is missing.
            return go == null ? null : go.GetComponentsInChildren<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
        }

        static string Label(string window, string name)
        {
            // The first label of that name, hidden or shown; null both when the window is closed
            // and when no label has the name.
            UILabel label = AllLabels(window, name).FirstOrDefault();
            return label == null ? null : label.text;
        }

        static string[] Labels(string window, string name)
        {
            // Empty texts are dropped so unfilled template labels do not pad the arrays being
            // compared.
            return AllLabels(window, name).Where(l => l.text != "").Select(l => l.text).ToArray();
        }

        static GameObject Part(string window, string path)
        {
            GameObject go = GameObject.Find(window);
            // Transform.Find follows a slash-separated path from the window root and also finds
            // inactive children, so callers check activeSelf themselves.
            Transform t = go == null ? null : go.transform.Find(path);
            return t == null ? null : t.gameObject;
        }

        bool Asked(string command)
        {
            // Locked because the server shares this same list.
            lock (m_game.Server.Requests)
            {
                // True when any request recorded since the last Clear named this command.
                return m_game.Server.Requests.Any(r => r["command"] == command);
            }
        }

        // The world map's throne tile opens ManorMain (no parameters): it asks for the throne's detail and shows its king.
        GameObject OpenManorMain()
        {
            // Cleared first, so Asked afterwards sees only what opening ManorMain sent.
            lock (m_game.Server.Requests) m_game.Server.Requests.Clear();
            GameObject go = m_game.Open("ManorMain", null);
            // The title appears only once the throne's detail has arrived, so this wait covers the
            // round trip.
            Assert.True(PlayerLoop.RunUntil(() => Label("ManorMain_uiwindow", "window_title_desc") == "Throne of Aldmere", 10f));
            return go;
        }

        void CloseManor()
        {
            // Every throne window these tests may leave open, sub windows before ManorMain and
            // Error last.
            foreach (string w in new[] { "ManorRank", "ManorBonus", "ManorTitle", "ManorTax", "ManorMain", "Error" })
            {
                m_game.Close(w);
            }
        }

        [Fact]
        public void ManorMainShowsTheThroneItsKingAndHisAlliance()
        {
            try
            {
                Assert.NotNull(OpenManorMain());
                // Opening ManorMain by itself asked for the throne's detail.
                Assert.True(Asked("get_throne_info"));
                Assert.Equal(new[] { "Throne of Aldmere" }, Shown("ManorMain_uiwindow", "window_title_desc"));
                Assert.Equal(new[] { "(CRW)Godfrey" }, Shown("ManorMain_uiwindow", "player_name_desc"));
                Assert.Equal(new[] { "Alliance: (CRW)Crown Guard" }, Shown("ManorMain_uiwindow", "desc"));
                // the king's city 1300320 is x 130, y 320 of kingdom 1
                Assert.Equal(new[] { "Kingdom #1 X:130 Y:320" }, Shown("ManorMain_uiwindow", "kingdom_location_desc"));
                // the player (no alliance) is not of the holding alliance
                Assert.Equal(new[] { "The throne belongs to another alliance." }, Shown("ManorMain_uiwindow", "tip_desc"));
            }
            finally
            {
                CloseManor();
            }
        }

        // ManorMain's rank item opens ManorRank: the alliances that held the throne, longest first, the holder's running time counted.
        [Fact]
        public void ManorRankSortsTheHoldersByTheirTimeOnTheThrone()
        {
            try
            {
                OpenManorMain();
                // The rank item is reached by its action message.
                MsgManager.Broadcast(MsgHelper.Action("ManorMain", "action_manor_rank_item"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ManorRank_uiwindow"), 10f));
                // Twenty frames let the scroll view place its rows.
                PlayerLoop.RunFrames(20);
                // Crown Guard holds it now (3600 s before, since 1796900000), Sea Wolves held it 7200 s, Oak Riders 5400 s
                Assert.Equal(new[] { "Crown Guard", "Sea Wolves", "Oak Riders" }, ManorModel.GetManorRankList().Select(r => r.m_al_name).ToArray());
                // the rows, placed in the scroll view's box (its layout file) from the top, each named by its alliance (a window
                // opened again reuses its rows in another order); the holder's row is lit
                Assert.Equal(new[] { "(CRW)Crown Guard", "(SEA)Sea Wolves", "(OAK)Oak Riders" },
                    AllLabels("ManorRank_uiwindow", "rank_name_desc").Where(l => l.text != "").OrderByDescending(l => l.transform.position.y).Select(l => l.text));
                // Part reaches the [7003] row by path; a hold of 7200 s formats as 02:00:00.
                Assert.Equal("02:00:00", Part("ManorRank_uiwindow", "rank_detail_list_root/[7003]rank_item/rank_score_desc").GetComponent<UILabel>().text);
                // The lit background marks row [7001] as the current holder's.
                Assert.True(Part("ManorRank_uiwindow", "rank_detail_list_root/[7001]rank_item/highlight_bg").activeSelf);
            }
            finally
            {
                CloseManor();
            }
        }

        // ManorMain's tax item opens ManorTax: the three rates of game_throne_tax, the throne's current one; only the king may change it.
        [Fact]
        public void ManorTaxShowsTheRatesAndOnlyTheKingMayChooseOne()
        {
            try
            {
                OpenManorMain();
                MsgManager.Broadcast(MsgHelper.Action("ManorMain", "action_tax_item"), new Hashtable());
                // tex_level_desc exists only once the tax page is built, so Label is null until
                // then.
                Assert.True(PlayerLoop.RunUntil(() => Label("ManorTax_uiwindow", "tex_level_desc") != null, 10f));
                PlayerLoop.RunFrames(5);
                // Labels drops empty texts, leaving the three filled rates in list order.
                Assert.Equal(new[] { "5%", "10%", "20%" }, Labels("ManorTax_uiwindow", "tex_desc"));
                Assert.Equal("Current tax: 10%", Label("ManorTax_uiwindow", "tex_level_desc"));
                Assert.Equal("Only the king can set the tax.", Label("ManorTax_uiwindow", "tex_tips_desc"));
                // The cant_select_sp mark on a rate row shows the player may not choose.
                Assert.True(Part("ManorTax_uiwindow", "throne_tax_page/tex_root/item_list_root/1_tex_item/cant_select_sp").activeSelf);
                // a rate's box takes no tap from him
                Assert.False(UICamera.Click(Part("ManorTax_uiwindow", "throne_tax_page/tex_root/item_list_root/0_tex_item/select_box_btn")));
            }
            finally
            {
                CloseManor();
            }
        }

        // ManorMain's bonus item tapped opens ManorBonus with the throne's buffs and its holding alliance (al_info_get).
        [Fact]
        public void ManorBonusShowsTheThronesBuffs()
        {
            try
            {
                OpenManorMain();
                // A real tap on the bonus item rather than an action message.
                Assert.True(UICamera.Click(ShownPart("ManorMain_uiwindow", "manor_bonus_item")));
                // Waits until the buff values are shown.
                Assert.True(PlayerLoop.RunUntil(() => Shown("ManorBonus_uiwindow", "buff_num").Length > 0, 10f));
                Assert.Equal(new[] { "+10%", "+5%" }, Shown("ManorBonus_uiwindow", "buff_num"));
                Assert.Equal(new[] { "Held by [CRW]Crown Guard" }, Shown("ManorBonus_uiwindow", "title"));
                Assert.Equal(new[] { "Leader: Godfrey" }, Shown("ManorBonus_uiwindow", "chancellor_lb"));
            }
            finally
            {
                CloseManor();
            }
        }

        // ManorMain's loyal and traitor items open ManorTitle on the titles of their side (not the king's), with their holders.
        [Fact]
        public void ManorTitleListsTheTitlesOfEachSide()
        {
            try
            {
                OpenManorMain();
                // The loyal item opens ManorTitle on the loyal side.
                MsgManager.Broadcast(MsgHelper.Action("ManorMain", "action_manor_loyola_item"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ManorTitle_uiwindow"), 10f));
                PlayerLoop.RunFrames(20);
                // The model splits the served titles by side: 7001 and 7002 loyal, 7003 and 7004
                // traitor.
                Assert.Equal(new[] { 7001, 7002 }, ManorModel.GetTitleList((int)ManorTitleType.Loyola).Select(t => t.m_id).ToArray());
                Assert.Equal(new[] { 7003, 7004 }, ManorModel.GetTitleList((int)ManorTitleType.Traitor).Select(t => t.m_id).ToArray());
                // Title 7001 is held by the player.
                Assert.Equal("Aldric", ManorModel.GetTitle(7001).m_occupy_player_name);
                // the loyal side's rows, placed in the list panel's box (its layout file): the Duke held by Aldric, the Marshal free
                Transform duke = Part("ManorTitle_uiwindow", "title_page/honor_brief_list_root/[7001]honor_brief_list_item").transform;
                Assert.Equal("Duke", duke.Find("honor_name_desc").GetComponent<UILabel>().text);
                Assert.Equal("Aldric", duke.Find("have_assign_status/player_name_desc").GetComponent<UILabel>().text);
                // The [7002] row shows its not_assign_status part: nobody holds that title.
                Assert.True(Part("ManorTitle_uiwindow", "title_page/honor_brief_list_root/[7002]honor_brief_list_item/not_assign_status").activeSelf);
            }
            finally
            {
                CloseManor();
            }
        }

        // The world map's title button on a player's city opens ManorAwardTitle on the honor page (page 0) for that player.
        [Fact]
        public void ManorAwardTitleListsTheTitlesAndWhoHoldsThem()
        {
            // uid 1001 is the player and page_state 0 the honor page.
            Hashtable param = new Hashtable();
            param.Add("uid", 1001);
            param.Add("page_state", 0);
            try
            {
                // ManorMain is opened and closed first, so the throne's detail has been fetched
                // before ManorAwardTitle opens.
                OpenManorMain();
                m_game.Close("ManorMain");
                m_game.Open("ManorAwardTitle", param);
                // Waits for the Duke's row to exist by its path.
                Assert.True(PlayerLoop.RunUntil(() => Part("ManorAwardTitle_uiwindow", "honor_list_panel/honor_list_root/[7001]honor_list_item") != null, 10f));
                Assert.NotNull(Part("ManorAwardTitle_uiwindow", "honor_list_panel/honor_list_root/[7002]honor_list_item"));
                Transform duke = Part("ManorAwardTitle_uiwindow", "honor_list_panel/honor_list_root/[7001]honor_list_item").transform;
                // A held title shows under dismiss_status, which carries both its name and its
                // holder.
                Assert.Equal("Duke", duke.Find("dismiss_status/honor_name_desc").GetComponent<UILabel>().text);
                Assert.Equal("Aldric", duke.Find("dismiss_status/player_name_desc").GetComponent<UILabel>().text);
            }
            finally
            {
                m_game.Close("ManorAwardTitle");
                CloseManor();
            }
        }

        // The world map's capture button on a city opens Prison: it asks for that city's prison and lists the dragons held there, first jailed first.
        [Fact]
        public void PrisonListsTheDragonsACityHolds()
        {
            // The tile a world-map capture button would pass, built by hand.
            MapTileBase tile = new MapTileBase();
            tile.m_owner_id = 7004;
            tile.m_owner_name = "Ingrid";
            tile.m_alliance_id = 7003;
            tile.m_alliance_nick_name = "SEA";
            // The city's tile id; with m_server_id it tells the prison request which city is
            // meant.
            tile.m_tile_id = 1300320;
            tile.m_server_id = 1;
            Hashtable param = new Hashtable();
            param.Add("map_tile_base", tile);
            try
            {
                m_game.Open("Prison", param);
                // The tips label exists once the prison answer has arrived.
                Assert.True(PlayerLoop.RunUntil(() => Label("Prison_uiwindow", "prison_tips_desc") != null, 10f));
                // Opening Prison by itself sent prison_info.
                Assert.True(Asked("prison_info"));
                Assert.Equal("Dragons held by (SEA)Ingrid", Label("Prison_uiwindow", "prison_tips_desc"));
                // the dragons in the order they were jailed; an owner of another kingdom shows with it
                Assert.Equal(new[] { "Frostfang Lv.4", "Ashwing Lv.7" }, Labels("Prison_uiwindow", "hero_name_level_desc"));
                Assert.Equal(new[] { "#2 Osric", "(OAK)Hilda" }, Labels("Prison_uiwindow", "owner_desc"));
            }
            finally
            {
                m_game.Close("Prison");
            }
        }

        // The world map's reinforce button opens Consulate on its page: the embassy (position 35) holds Bertram's 80 troops
        // (svr_p_action_list, stationed), of 20,000 (buff 199); its all troops button sums them up in TotalTroop.
        [Fact]
        public void ConsulateShowsTheEmbassysReinforcementsAndTheirTroops()
        {
            // Dismissing the reinforcements changes this table, so it is kept to put back.
            System.Text.Json.Nodes.JsonNode incoming = m_game.Server.GetTable("svr_p_action_list");
            Hashtable param = new Hashtable();
            // page_status picks the consulate page, as the world map's button does.
            param.Add("page_status", CONSULATE_PAGE.CONSULATE_PAGE);
            try
            {
                m_game.Open("Consulate", param);
                // Waits for the capacity line, 80 held of 20000.
                Assert.True(PlayerLoop.RunUntil(() => Labels("Consulate_uiwindow", "lb").Contains("Allied troops: 80/20000"), 10f));
                Assert.Equal("Embassy", Label("Consulate_uiwindow", "title_desc"));
                MsgManager.Broadcast(MsgHelper.Action("Consulate", "action_all_troop_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("TotalTroop_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // Swordsman 50 and Archer 30 add up to the 80 shown on Consulate.
                Assert.Equal(new[] { "Swordsman", "Archer" }, Labels("TotalTroop_uiwindow", "troop_name_desc"));
                Assert.Equal(new[] { "50", "30" }, Labels("TotalTroop_uiwindow", "item_own_lb"));
                // TotalTroop is closed before the dismiss is sent to Consulate.
                m_game.Close("TotalTroop");
                // its dismiss sends them all home (sendback_all_reinforce): it opens again holding none
                m_game.Requests("sendback_all_reinforce", () => MsgManager.Broadcast(MsgHelper.Action("Consulate", "action_dismiss_btn_callback"), new Hashtable()));
                Assert.True(PlayerLoop.RunUntil(() => Labels("Consulate_uiwindow", "lb").Contains("Allied troops: 0/20000"), 10f));
            }
            finally
            {
                m_game.Close("TotalTroop");
                m_game.Close("Consulate");
                // The reinforcements go back for later tests.
                m_game.PutBack("svr_p_action_list", incoming);
            }
        }

        // Without an embassy in the city, the same button says so and Consulate closes.
        [Fact]
        public void ConsulateWithoutAnEmbassySaysSoAndCloses()
        {
            // The served city, kept for the finally block.
            System.Text.Json.Nodes.JsonNode city = m_game.Server.GetTable("svr_city_list");
            // A deep clone is edited so the kept table stays intact.
            System.Text.Json.Nodes.JsonNode no_embassy = city.DeepClone();
            // Removes building 35, the embassy, from the first city.
            no_embassy[0]["building"].AsObject().Remove("35");
            m_game.Server.PutTable("svr_city_list", no_embassy);
            Hashtable param = new Hashtable();
            param.Add("page_status", CONSULATE_PAGE.CONSULATE_PAGE);
            try
            {
                // The client only sees the change after a fresh login_get; GetPosByType(4) below 0
                // means the building type found at 35 before is gone.
                NetProtocol.AsyncRequest(new MdNetParam(Const.s_server_url, "login_get", 0, false, false, false, false, false));
                Assert.True(PlayerLoop.RunUntil(() => BuildingModel.GetPosByType(4) < 0, 10f));
                // The open action is broadcast directly, with the same page the world map's button
                // passes.
                MsgManager.Broadcast(MsgHelper.Action("Consulate", "action_open"), param);
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                // Ten frames give Consulate time to close after its Error.
                PlayerLoop.RunFrames(10);
                Assert.Equal("Build an Embassy first.", Label("Error_uiwindow", "normal_desc"));
                Assert.False(Program.IsOpen("Consulate_uiwindow"));
            }
            finally
            {
                // City restored, then login_get again and an unasserted wait until the building is
                // found at 35 again.
                m_game.Server.PutTable("svr_city_list", city);
                m_game.Close("Error");
                m_game.Close("Consulate");
                NetProtocol.AsyncRequest(new MdNetParam(Const.s_server_url, "login_get", 0, false, false, false, false, false));
                PlayerLoop.RunUntil(() => BuildingModel.GetPosByType(4) == 35, 10f);
            }
        }

        // Main's idol guide button opens MapManorGuide with the idols' and the kingdom's throne pictures; a place's
        // coordinates (its label's "K: , X: , Y: ") tapped open the world map there.
        [Fact]
        public void MapManorGuideOpensFromMain()
        {
            try
            {
                // Main's guide button opens the guide.
                MsgManager.Broadcast(MsgHelper.Action("Main", "action_manor_idol_guide_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MapManorGuide_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // Each place's picture part must exist.
                foreach (string part in new[] { "P1/img", "P2/img", "P3/img", "V1/img" })
                {
                    Assert.NotNull(Part("MapManorGuide_uiwindow", part));
                }
                // Tapping P2's coordinates label asks the world map; the map_get requests gathered
                // within 5 s are returned.
                var asked = m_game.Requests("map_get", () => Assert.True(UICamera.Click(Part("MapManorGuide_uiwindow", "P2/lb_root/lb_btn"))), 5f);
                // One of them must carry this key0.
                Assert.Contains(asked, r => r["key0"] == "220,230,620,630");
                // The guide closes as the map opens.
                Assert.False(Program.IsOpen("MapManorGuide_uiwindow"));
            }
            finally
            {
                m_game.Close("MapManorGuide");
                m_game.Close("WorldmapTile");
                // If the world map is still up, back to the main scene, waiting for Main to show
                // and the Cloud cover to go, then sixty frames to settle.
                if (SceneManager.GetCurScene() != "FreeMap")
                {
                    MdUtil.SwitchToMainScene();
                    PlayerLoop.RunUntil(() => SceneManager.GetCurScene() == "FreeMap" && Program.IsOpen("Main_uiwindow") && !Program.IsOpen("Cloud_uiwindow"), 20f);
                    PlayerLoop.RunFrames(60);
                }
            }
        }

        // The kingdom event's history button opens KVKEventHistory: it asks for the history and lists each past event's kingdoms as they ranked.
        [Fact]
        public void KVKEventHistoryListsThePastEventsKingdoms()
        {
            try
            {
                // Cleared so Asked proves this open sent the history request.
                lock (m_game.Server.Requests) m_game.Server.Requests.Clear();
                m_game.Open("KVKEventHistory", null);
                Assert.True(PlayerLoop.RunUntil(() => Asked("kvk_event_history_info_get"), 10f));
                // Three shown names, one for each kingdom of the past event.
                Assert.True(PlayerLoop.RunUntil(() => Shown("KVKEventHistory_uiwindow", "name_desc").Length == 3, 10f));
                // Kingdoms in the order they ranked, points falling 182,000, 150,500, 99,000.
                Assert.Equal(new[] { "Norholt", "Aldmere", "Sunreach" }, Shown("KVKEventHistory_uiwindow", "name_desc"));
                Assert.Equal(new[] { "K2", "K1", "K3" }, Shown("KVKEventHistory_uiwindow", "server_num_desc"));
                Assert.Equal(new[] { "182,000", "150,500", "99,000" }, Shown("KVKEventHistory_uiwindow", "points_desc"));
            }
            finally
            {
                m_game.Close("KVKEventHistory");
            }
        }

        // what the building pop's function button sends for the building at a position
        static Hashtable Function(int pos)
        {
            // building_pos picks the building and function_idx 1 its function button, as the
            // building pop sends them.
            Hashtable param = new Hashtable();
            param.Add("building_pos", pos);
            param.Add("function_idx", 1);
            return param;
        }

        // The jail (position 59) lists the dragons held in the city (svr_city_list's prison).
        [Fact]
        public void JailListsTheCapturedDragons()
        {
            try
            {
                m_game.Open("Jail", Function(59));
                // Waits for the captured dragon's row, [7004].
                Assert.True(PlayerLoop.RunUntil(() => ShownPart("Jail_uiwindow", "[7004]capture_list_item") != null, 10f));
                Assert.Equal(new[] { "Jail" }, Shown("Jail_uiwindow", "title_desc"));
                // The jail's level.
                Assert.Equal(new[] { "3" }, Shown("Jail_uiwindow", "level_desc"));
                // Name and level joined as "<name> Lv.<level>".
                Assert.Equal(new[] { "Cinderjaw Lv.9" }, Shown("Jail_uiwindow", "name_desc"));
                Assert.Equal(new[] { "(SEA)Ingrid" }, Shown("Jail_uiwindow", "player_desc"));
            }
            finally
            {
                m_game.Close("Jail");
            }
        }

        // The jail (position 59) and its captured dragon's detail, opened by a tap on its row.
        void OpenTheCapturedDragon()
        {
            // Opens the jail and taps the [7004] row; returns once the detail shows exactly that
            // one dragon.
            m_game.Open("Jail", Function(59));
            Assert.True(PlayerLoop.RunUntil(() => ShownPart("Jail_uiwindow", "[7004]capture_list_item") != null, 10f));
            Assert.True(UICamera.Click(ShownPart("Jail_uiwindow", "[7004]capture_list_item")));
            // SequenceEqual needs exactly one shown name label with that text, so list rows still
            // showing would fail it.
            Assert.True(PlayerLoop.RunUntil(() => Shown("Jail_uiwindow", "hero_name_level_desc").SequenceEqual(new[] { "Cinderjaw Lv.9" }), 10f));
        }

        // A captured dragon's execute button asks in JailExecutePop; its right button sends dragon_kill, which takes the dragon out of the jail.
        [Fact]
        public void JailExecutePopAsksThenPutsTheDragonToDeath()
        {
            // Executing removes the dragon from the served city's prison, so the table is kept.
            System.Text.Json.Nodes.JsonNode city = m_game.Server.GetTable("svr_city_list");
            try
            {
                // the dragon's row opens its detail; its execute button asks first
                OpenTheCapturedDragon();
                // the dragon's model, loaded while the new window was held inactive, found its Animation and stands looping
                Assert.Equal(WrapMode.Loop, ShownPart("Jail_uiwindow", "DragonModel").GetComponent<Animation>().wrapMode);
                // A real tap on the execute button.
                Assert.True(UICamera.Click(ShownPart("Jail_uiwindow", "execute_hero_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("JailExecutePop_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal("Put this dragon to death?", Label("JailExecutePop_uiwindow", "other_desc"));
                // Reads each button's desc label in order: left cancels, right executes.
                Assert.Equal(new[] { "Cancel", "Execute" }, new[] { "left_btn", "right_btn" }.Select(b => ShownPart("JailExecutePop_uiwindow", b).transform.Find("desc").GetComponent<UILabel>().text).ToArray());

                // Cleared so Asked sees only the kill.
                lock (m_game.Server.Requests) m_game.Server.Requests.Clear();
                Assert.True(UICamera.Click(ShownPart("JailExecutePop_uiwindow", "right_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Asked("dragon_kill"), 10f));
                // The client's jail list empties once the answer arrives.
                Assert.True(PlayerLoop.RunUntil(() => JailModel.GetJailBriefList().Count == 0, 10f));
                // The pop closes by itself after the kill.
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("JailExecutePop_uiwindow"), 10f));
            }
            finally
            {
                // The city is restored before the windows close; the login_get that follows
                // carries it back into the client.
                m_game.Server.PutTable("svr_city_list", city);
                m_game.Close("JailExecutePop");
                m_game.Close("Jail");
                // the next answer brings the prisoner back to the client
                MdNetParam login = new MdNetParam(Const.s_server_url, "login_get", 0, false, false, false, false, false);
                NetProtocol.AsyncRequest(login);
                // Not asserted: an attempt to see the prisoner back in the model before the next
                // test.
                PlayerLoop.RunUntil(() => JailModel.GetJailBriefList().Count == 1, 10f);
            }
        }

        // A captured dragon's mail button opens MailWrite to its owner (Ingrid, uid 7004: the address can't be edited), and
        // the mail goes to her by her uid (mail_send_by_id, a player's mail: type 0), not to the support address.
        [Fact]
        public void JailsMailButtonWritesToTheDragonsOwner()
        {
            // the mail starts a conversation with her on the server: put back afterwards
            System.Text.Json.Nodes.JsonNode mails = m_game.Server.GetTable("svr_mail_total_list");
            // The mail's details too.
            System.Text.Json.Nodes.JsonNode details = m_game.Server.GetTable("mail_details");
            try
            {
                OpenTheCapturedDragon();
                // Waits for the mail button on the detail page.
                Assert.True(PlayerLoop.RunUntil(() => ShownPart("Jail_uiwindow", "mail_owner_btn") != null, 10f));
                Assert.True(UICamera.Click(ShownPart("Jail_uiwindow", "mail_owner_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MailWrite_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // The recipient shown is the dragon's owner.
                Assert.Equal(new[] { "Ingrid" }, Shown("MailWrite_uiwindow", "to_display"));
                // The text is typed straight into the UIInput's value.
                ShownPart("MailWrite_uiwindow", "content_input").GetComponent<UIInput>().value = "Release my dragon";
                // Single demands exactly one mail_send_by_id.
                var sent = m_game.Requests("mail_send_by_id", () => MsgManager.Broadcast(MsgHelper.Action("MailWrite", "action_send_btn"), new Hashtable())).Single();
                Assert.Equal("0", sent["key0"]);
                Assert.Equal("7004", sent["key1"]);
                // key3 carries the typed text unchanged.
                Assert.Equal("Release my dragon", sent["key3"]);
            }
            finally
            {
                m_game.Close("MailWrite");
                m_game.Close("Jail");
                // Both mail tables go back.
                m_game.Server.PutTable("svr_mail_total_list", mails);
                m_game.Server.PutTable("mail_details", details);
            }
        }

        // A captured dragon's release button asks in PromptInfo to release it (not to execute it); released, it leaves the jail.
        [Fact]
        public void JailsReleaseButtonAsksToReleaseTheDragon()
        {
            // Releasing takes the dragon out of the served city's prison, so the table is kept.
            System.Text.Json.Nodes.JsonNode city = m_game.Server.GetTable("svr_city_list");
            try
            {
                OpenTheCapturedDragon();
                // The release action is broadcast directly.
                MsgManager.Broadcast(MsgHelper.Action("Jail", "action_release_hero_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PromptInfo_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // Every PromptInfo text, to check the prompt speaks of releasing and nowhere of
                // executing.
                string[] prompt = Program.Labels("PromptInfo_uiwindow").Select(l => l.text).ToArray();
                Assert.Contains("Release Dragon", prompt);
                Assert.Contains("Release this dragon? It goes back to its lord.", prompt);
                Assert.Contains("Release", prompt);
                // "Execut" catches both Execute and Execution in any of the texts.
                Assert.DoesNotContain(prompt, t => t.Contains("Execut"));
                // dragon_release names 7004, the id in the row's name, in key0.
                Assert.Equal("7004", m_game.Requests("dragon_release", () => MsgManager.Broadcast(MsgHelper.Action("PromptInfo", "action_right_btn"), new Hashtable())).Single()["key0"]);
                Assert.True(PlayerLoop.RunUntil(() => JailModel.GetJailBriefList().Count == 0, 10f));
            }
            finally
            {
                m_game.Close("PromptInfo");
                m_game.Close("Jail");
                // Put back, then an unasserted wait for the client's jail list to hold the dragon
                // again.
                m_game.PutBack("svr_city_list", city);
                PlayerLoop.RunUntil(() => JailModel.GetJailBriefList().Count == 1, 10f);
            }
        }

        // The altar (position 42, level 2) shows the boosts an execution would give at its level (game_building 42's b3), none running.
        [Fact]
        public void AltarShowsItsBoostsAtItsLevel()
        {
            try
            {
                m_game.Open("Altar", Function(42));
                // Two boosts are listed at this level.
                Assert.True(PlayerLoop.RunUntil(() => Shown("Altar_uiwindow", "buff_num_desc").Length == 2, 10f));
                Assert.Equal(new[] { "Altar" }, Shown("Altar_uiwindow", "title_desc"));
                // The altar's level, 2.
                Assert.Equal(new[] { "2" }, Shown("Altar_uiwindow", "level_desc"));
                Assert.Equal(new[] { "+2%", "+1%" }, Shown("Altar_uiwindow", "buff_num_desc"));
                // unactive_tab_status is shown: no boost is running.
                Assert.NotNull(ShownPart("Altar_uiwindow", "unactive_tab_status"));
            }
            finally
            {
                m_game.Close("Altar");
            }
        }
    

        // Rank lists each ranking's champion (svr_player_champion); a tap on its alliance button lists the alliances' (svr_alliance_champion, rank types from 100).
        [Fact]
        public void RankListsTheChampionOfEachRanking()
        {
            try
            {
                m_game.Open("Rank", new Hashtable());
                // One champion row for each of the two player rankings.
                Assert.True(PlayerLoop.RunUntil(() => Shown("Rank_uiwindow", "kingdom_list_type").Length == 2, 10f));
                Assert.Equal(new[] { "Power", "Kills" }, Shown("Rank_uiwindow", "kingdom_list_type"));
                // Points in the same order as the ranking types.
                Assert.Equal(new[] { "2,500,000", "18,000" }, Shown("Rank_uiwindow", "kingdom_list_points"));
                Assert.Equal(new[] { "Top: (CRW)Godfrey", "Top: Hilda" }, Shown("Rank_uiwindow", "kingdom_list_rank"));

                // alliance_group_btn is reached by path and tapped for real.
                Assert.True(UICamera.Click(Part("Rank_uiwindow", "rank_page/alliance_group_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Shown("Rank_uiwindow", "alliance_list_type").Length > 0, 10f));
                // The alliance side lists a single ranking.
                Assert.Equal(new[] { "Alliance Power" }, Shown("Rank_uiwindow", "alliance_list_type"));
                Assert.Equal(new[] { "Top: (CRW)Crown Guard" }, Shown("Rank_uiwindow", "alliance_list_rank"));
            }
            finally
            {
                m_game.Close("Rank");
            }
        }

        // A tap on Rank's Kills row lists that ranking alone (svr_player_rank's rows of the type asked, key0 2), its
        // champion first, and the player's own rank and points in it.
        [Fact]
        public void RankKillsRowListsTheKillsRanking()
        {
            try
            {
                m_game.Open("Rank", new Hashtable());
                // [2]rank_item is the Kills row, rank type 2.
                Assert.True(PlayerLoop.RunUntil(() => ShownPart("Rank_uiwindow", "[2]rank_item") != null, 10f));
                Assert.True(UICamera.Click(ShownPart("Rank_uiwindow", "[2]rank_item")));
                // The first detail name is the champion.
                Assert.True(PlayerLoop.RunUntil(() => Shown("Rank_uiwindow", "kingdom_detail_list_player_name").FirstOrDefault() == "Hilda", 10f));
                // Five rows, points falling from the champion down.
                Assert.Equal(new[] { "18,000", "9,000", "6,000", "2,000", "1,200" }, Shown("Rank_uiwindow", "kingdom_detail_list_points"));
                // The player is the fifth and last row, with 1,200.
                Assert.Equal(new[] { "Your rank: 5" }, Shown("Rank_uiwindow", "details_rank_lable"));
                Assert.Equal(new[] { "Your points: 1,200" }, Shown("Rank_uiwindow", "details_points_lable"));
            }
            finally
            {
                m_game.Close("Rank");
            }
        }

        // A member of Crown Guard (joined from its details) opens the alliance ranking: its detail names his alliance's
        // own rank (svr_alliance_rank's self_rank, the row of the request's alliance)
        [Fact]
        public void AllianceRankingNamesTheAlliancesOwnRank()
        {
            // Joining changes the served member list, so it is kept to put back.
            System.Text.Json.Nodes.JsonNode members = m_game.Server.GetTable("al_members");
            try
            {
                m_game.JoinCrownGuard();
                // The Alliance window is closed before Rank opens.
                m_game.Close("Alliance");
                m_game.Open("Rank", new Hashtable());
                Assert.True(UICamera.Click(Part("Rank_uiwindow", "rank_page/alliance_group_btn")));
                // [101] is an alliance ranking, type 101.
                Assert.True(PlayerLoop.RunUntil(() => ShownPart("Rank_uiwindow", "[101]rank_item") != null, 10f));
                Assert.True(UICamera.Click(ShownPart("Rank_uiwindow", "[101]rank_item")));
                // The detail now names the alliance's own rank.
                Assert.True(PlayerLoop.RunUntil(() => Shown("Rank_uiwindow", "details_rank_lable").SequenceEqual(new[] { "Your rank: 1" }), 10f));
                Assert.Equal(new[] { "Your points: 9,800,000" }, Shown("Rank_uiwindow", "details_points_lable"));
            }
            finally
            {
                m_game.Close("Rank");
                m_game.Close("AllianceDetails");
                // Leaves the alliance, then restores the members.
                m_game.LeaveTheAlliance();
                m_game.Server.PutTable("al_members", members);
            }
        }

        // A ranking's detail searched (Rank's search button: action_get_detail) shows the players the server answers with.
        [Fact]
        public void RankDetailSearchedShowsThePlayersFound()
        {
            // The served ranking, kept because the search below replaces it.
            System.Text.Json.Nodes.JsonNode rank = m_game.Server.GetTable("svr_player_rank");
            try
            {
                m_game.Open("Rank", new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => ShownPart("Rank_uiwindow", "[1]rank_item") != null, 10f));
                Assert.True(UICamera.Click(ShownPart("Rank_uiwindow", "[1]rank_item")));
                // Five rows before the search.
                Assert.True(PlayerLoop.RunUntil(() => Shown("Rank_uiwindow", "kingdom_detail_list_player_name").Length == 5, 10f));

                // The served ranking is replaced by its first row alone, so the search's answer
                // holds one player.
                System.Text.Json.Nodes.JsonNode found = rank.DeepClone();
                // Removes index 1 until one row is left: from five rows that is four removals; an
                // empty or one-row list is left as it is.
                while (found["rank_list"].AsArray().Count > 1)
                {
                    found["rank_list"].AsArray().RemoveAt(1);
                }
                m_game.Server.PutTable("svr_player_rank", found);
                // The search text is set on the input directly.
                Part("Rank_uiwindow", "rank_detail_page/search_input_bar").GetComponent<UIInput>().value = "Godfrey";
                Assert.True(UICamera.Click(Part("Rank_uiwindow", "rank_detail_page/search_btn")));
                // One row after the search.
                Assert.True(PlayerLoop.RunUntil(() => Shown("Rank_uiwindow", "kingdom_detail_list_player_name").Length == 1, 10f));
                Assert.Equal(new[] { "(CRW)Godfrey" }, Shown("Rank_uiwindow", "kingdom_detail_list_player_name"));
            }
            finally
            {
                // The full ranking goes back.
                m_game.Server.PutTable("svr_player_rank", rank);
                m_game.Close("Rank");
            }
        }

        // The world map's throne garrison button asks for the throne's detail, then opens ManorOccupy on the throne's tile;
        // its troops bar shows the garrison (svr_throne_detail_info) in its room (basic factor 312); its send button opens
        // MarchSelect on the throne's garrison (within basic factor 26's march distance), whose room MarchSelect reads from ManorModel, and the troops quick
        // select chooses march to the throne (throne_reinforce, within basic factor 81's cells), which goes out. The rows'
        // buttons: the hero icon, hide/show, an open slot's join, the sent march's speed-up, the stationed troops' recall.
        [Fact]
        public void ManorOccupyShowsTheThronesGarrison()
        {
            // Sending the march changes the action list, so it is kept to put back.
            System.Text.Json.Nodes.JsonNode actions = m_game.Server.GetTable("svr_action_list");
            // A clone of the throne detail, taken before the recall changes it.
            System.Text.Json.Nodes.JsonNode throne = m_game.Server.GetTable("svr_throne_detail_info").DeepClone();
            Hashtable param = new Hashtable();
            // Tile 2500600 splits as X 250, Y 600 (250 × 10000 + 600), the same split as 1300320
            // to X 130, Y 320.
            param.Add("tile_id", 2500600);
            // Path to part p under garrison row i; rows are named "[i]assist_list_item".
            System.Func<int, string, GameObject> row = (i, p) => Part("ManorOccupy_uiwindow", "war_detail_scroll_view/assist_list_panel/assist_list_root/[" + i + "]assist_list_item/" + p);
            try
            {
                // ManorMain first, so the throne's detail is loaded, then closed.
                OpenManorMain();
                m_game.Close("ManorMain");
                m_game.Open("ManorOccupy", param);
                // The coordinate label exists once the window has the throne.
                Assert.True(PlayerLoop.RunUntil(() => Label("ManorOccupy_uiwindow", "target_crood_desc") != null, 10f));
                Assert.Equal("Throne Garrison", Label("ManorOccupy_uiwindow", "window_title_desc"));
                // the throne stands at tile 2500600 of the map's kingdom
                Assert.Equal("K:1 X:250 Y:600", Label("ManorOccupy_uiwindow", "target_crood_desc"));
                // the king's dragon (its row first) and the player's 150 troops garrison it; the dragon's icon opens its owner
                Assert.True(Part("ManorOccupy_uiwindow", "reinforce_btn_status_root/all_troop_status").activeSelf);
                // 350 troops of a room of 500,000: the 150 stationed with 200 more from the king's
                // side.
                Assert.Equal("350/500,000", Part("ManorOccupy_uiwindow", "troops_root/troops_progress_bar/desc").GetComponent<UILabel>().text);
                Assert.Equal("Emberwing", Label("ManorOccupy_uiwindow", "hero_name"));
                // The hero icon's collider is enabled, so it takes taps.
                Assert.True(ShownPart("ManorOccupy_uiwindow", "hero_icon").GetComponent<BoxCollider>().enabled);
                // A tap on row 0's icon asks player_info_get for uid 7001, the king.
                Assert.Equal("7001", m_game.Requests("player_info_get", () => UICamera.Click(row(0, "status_root/dragon_occupy_status/hero_info_root/hero_icon"))).Single()["key0"]);
                // PlayerInfo shows the king with his alliance tag in square brackets.
                Assert.True(PlayerLoop.RunUntil(() => Label("PlayerInfo_uiwindow", "name_desc") == "[CRW]Godfrey", 10f));
                m_game.Close("PlayerInfo");
                // the player's stationed troops (9301): hide unfolds them, show folds them; an open slot's join opens MarchSelect
                GameObject troops = row(1, "status_root/occupy_status/troop_detail_info_root");
                // Each tap is checked both as delivered and by its effect on the detail.
                Assert.True(UICamera.Click(row(1, "show_status_root/hide_btn")) && PlayerLoop.RunUntil(() => troops.activeInHierarchy, 10f));
                Assert.True(UICamera.Click(row(1, "show_status_root/show_btn")) && PlayerLoop.RunUntil(() => !troops.activeInHierarchy, 10f));
                // Row 2 is an open slot; its join button opens MarchSelect.
                Assert.True(UICamera.Click(row(2, "status_root/public_status/join_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MarchSelect_uiwindow"), 10f));
                PlayerLoop.RunFrames(10);
                // Quick select fills the troops to send.
                Assert.True(UICamera.Click(Part("MarchSelect_uiwindow", "select_troops_page/quick_select_btn")));
                PlayerLoop.RunFrames(10);
                // Counts the get_throne_info requests so far; a later rise proves the send's call
                // back asked again.
                System.Func<int> asked = () => { lock (m_game.Server.Requests) return m_game.Server.Requests.Count(r => r["command"] == "get_throne_info"); };
                int before = asked();
                // next_btn sends exactly one throne_reinforce: key1 names the throne's tile, key2
                // the chosen troops.
                var march = m_game.Requests("throne_reinforce", () => UICamera.Click(Part("MarchSelect_uiwindow", "select_troops_page/next_btn"))).Single();
                Assert.Equal("2500600", march["key1"]);
                Assert.Equal("80:80:40", march["key2"]);
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("MarchSelect_uiwindow"), 10f));
                // A client action whose id matches the request's reqno and whose target maps back
                // to tile 2500600 shows the march went out.
                Assert.True(PlayerLoop.RunUntil(() => ActionModel.GetAllActionDetail().Any(a => a.m_action_id.ToString() == march["reqno"] && CityModel.CoordToId(a.m_target_crood) == 2500600), 10f));
                // the send's call back asks for the throne again and lays the list anew: the dragon's slot and the open ones still show
                Assert.True(PlayerLoop.RunUntil(() => asked() > before, 10f));
                // A second of play for the list to be laid out anew.
                PlayerLoop.Run(1f);
                Assert.Contains("1. (CRW)Godfrey", Shown("ManorOccupy_uiwindow", "name_desc"));
                Assert.Contains("4. Open slot", Shown("ManorOccupy_uiwindow", "lb"));
                // the march sent, now in the garrison, speeds up in SpeedUp; the stationed troops' recall, confirmed, frees their slot
                Assert.True(UICamera.Click(row(2, "status_root/occupy_status/info_status_root/march_status/speedup_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("SpeedUp_uiwindow"), 10f));
                m_game.Close("SpeedUp");
                // Row 1's recall asks in Error first.
                Assert.True(UICamera.Click(row(1, "status_root/occupy_status/info_status_root/rallied_status/recall_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                // Error's ok confirms; the recall names action 9301, the stationed troops.
                Assert.Equal("9301", m_game.Requests("throne_recall_reinforce", () => MsgManager.Broadcast(MsgHelper.Action("Error", "action_ok_btn"), new Hashtable())).Single()["key0"]);
                // With their slot freed, an open slot now shows as number 3.
                Assert.True(PlayerLoop.RunUntil(() => Shown("ManorOccupy_uiwindow", "lb").Contains("3. Open slot"), 10f));
            }
            finally
            {
                // Every window the test could leave open is closed, then both tables are restored.
                m_game.Close("Error");
                m_game.Close("PlayerInfo");
                m_game.Close("MarchSelect");
                m_game.Close("SpeedUp");
                m_game.Close("ManorOccupy");
                CloseManor();
                m_game.PutBack("svr_action_list", actions);
                m_game.Server.PutTable("svr_throne_detail_info", throne);
            }
        }
    

        // When the player is the king, ManorTax lets him choose a rate: the first one sends throne_tax_set with level 1 and shows 5 %.
        [Fact]
        public void TheKingSetsTheTax()
        {
            System.Text.Json.Nodes.JsonNode throne = m_game.Server.GetTable("svr_throne_detail_info");
            // The player is made king by writing his uid 1001 and name into a clone of the
            // throne's owner.
            System.Text.Json.Nodes.JsonNode mine = throne.DeepClone();
            mine["2500600"]["owner"]["uid"] = 1001;
            mine["2500600"]["owner"]["name"] = "Aldric";
            m_game.Server.PutTable("svr_throne_detail_info", mine);
            try
            {
                OpenManorMain();
                MsgManager.Broadcast(MsgHelper.Action("ManorMain", "action_tax_item"), new Hashtable());
                // The tip changes for the king, which also shows the window was built with the new
                // owner.
                Assert.True(PlayerLoop.RunUntil(() => Label("ManorTax_uiwindow", "tex_tips_desc") == "Choose the tax the kingdom pays you.", 10f));
                Assert.Equal("Current tax: 10%", Label("ManorTax_uiwindow", "tex_level_desc"));
                // The select action reads the tapped box from "button"; here the first rate's box.
                Hashtable click = new Hashtable();
                click.Add("button", Part("ManorTax_uiwindow", "throne_tax_page/tex_root/item_list_root/0_tex_item/select_box_btn").transform);
                MsgManager.Broadcast(MsgHelper.Action("ManorTax", "action_select_box_btn"), click);
                // The first box, index 0, makes the tax 5%.
                Assert.True(PlayerLoop.RunUntil(() => Label("ManorTax_uiwindow", "tex_level_desc") == "Current tax: 5%", 10f));
                lock (m_game.Server.Requests)
                {
                    // The last throne_tax_set sent carries level 1 in key0 for that first box.
                    Assert.Equal("1", m_game.Server.Requests.Last(r => r["command"] == "throne_tax_set")["key0"]);
                }
            }
            finally
            {
                // The served throne goes back before the windows close.
                m_game.Server.PutTable("svr_throne_detail_info", throne);
                CloseManor();
            }
        }
    

        // ManorAwardTitle for a lord who holds a title: entitling him again says he holds one; dismissing his title sends
        // throne_dismiss_title and the title is free again; given again (throne_dub_title), he holds it.
        [Fact]
        public void ManorAwardTitleGivesOneTitleALordAndDismissesIt()
        {
            // Dismissing and dubbing change the served titles, so they are kept to put back.
            System.Text.Json.Nodes.JsonNode titles = m_game.Server.GetTable("svr_all_title_info");
            Hashtable param = new Hashtable();
            param.Add("uid", 1001);
            param.Add("page_state", 0);
            try
            {
                OpenManorMain();
                m_game.Close("ManorMain");
                m_game.Open("ManorAwardTitle", param);
                Assert.True(PlayerLoop.RunUntil(() => Part("ManorAwardTitle_uiwindow", "honor_list_panel/honor_list_root/[7002]honor_list_item") != null, 10f));
                // the rows' buttons lie under their status parts, below the row whose name the Ctl climbs back to
                Assert.True(UICamera.Click(Part("ManorAwardTitle_uiwindow", "honor_list_panel/honor_list_root/[7002]honor_list_item/entitle_status/entitle_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // Entitling a lord who already holds 7001 is refused with this Error text.
                Assert.Equal("That lord already holds a title.", Label("Error_uiwindow", "normal_desc"));
                m_game.Close("Error");

                // Cleared so Asked sees only the dismiss and the dub.
                lock (m_game.Server.Requests) m_game.Server.Requests.Clear();
                // A real tap on the Duke's dismiss button.
                Assert.True(UICamera.Click(Part("ManorAwardTitle_uiwindow", "honor_list_panel/honor_list_root/[7001]honor_list_item/dismiss_status/dismiss_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Asked("throne_dismiss_title"), 10f));
                lock (m_game.Server.Requests)
                {
                    Dictionary<string, string> sent = m_game.Server.Requests.Last(r => r["command"] == "throne_dismiss_title");
                    // key0 is the lord's uid 1001, key1 the title 7001.
                    Assert.Equal(new[] { "1001", "7001" }, new[] { sent["key0"], sent["key1"] });
                }
                // The model marks 7001 free once the answer arrives.
                Assert.True(PlayerLoop.RunUntil(() => !ManorModel.GetTitle(7001).m_has_occupy, 10f));
                // the window reopens on the list: the Duke's shown row (the list's pool keeps hidden rows under their old names)
                // is free to give, its entitle part shown, not its dismiss part
                System.Func<Transform> duke = () => Part("ManorAwardTitle_uiwindow", "honor_list_panel/honor_list_root").transform.Cast<Transform>()
                    .FirstOrDefault(t => t.name == "[7001]honor_list_item" && t.gameObject.activeSelf);
                // Waits until an active Duke row shows its entitle part; duke() is called anew
                // each time because rows may be swapped.
                Assert.True(PlayerLoop.RunUntil(() => duke() != null && duke().Find("entitle_status").gameObject.activeSelf, 10f));
                Assert.False(duke().Find("dismiss_status").gameObject.activeSelf);
                Assert.Equal("Duke", duke().Find("entitle_status/honor_name_desc").GetComponent<UILabel>().text);

                // Entitle on the freed Duke sends throne_dub_title.
                Assert.True(UICamera.Click(duke().Find("entitle_status/entitle_btn").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Asked("throne_dub_title"), 10f));
                // The dismiss part coming back means the title is held again.
                Assert.True(PlayerLoop.RunUntil(() => duke() != null && duke().Find("dismiss_status").gameObject.activeSelf, 10f));
                Assert.Equal("Aldric", duke().Find("dismiss_status/player_name_desc").GetComponent<UILabel>().text);
            }
            finally
            {
                // Titles restored, then get_all_title_info asked again so the client's model sees
                // 7001 held by 1001 once more.
                m_game.Server.PutTable("svr_all_title_info", titles);
                m_game.Close("Error");
                m_game.Close("ManorAwardTitle");
                NetProtocol.AsyncRequest(new MdNetParam(Const.s_server_url, "get_all_title_info", 0, false, false, false, false, false));
                PlayerLoop.RunUntil(() => ManorModel.GetTitle(7001).m_occupy_player_id == 1001, 10f);
            }
        }
    

        // The altar's history button lists the dragons the player put to death and, on its other tab, his dragons others put to death.
        [Fact]
        public void AltarHistoryListsTheExecutions()
        {
            try
            {
                m_game.Open("Altar", Function(42));
                // Waits for the altar's boosts first, so the history button acts on a built
                // window.
                Assert.True(PlayerLoop.RunUntil(() => Labels("Altar_uiwindow", "buff_num_desc").Length == 2, 10f));
                // History opens on the dragons the player executed.
                MsgManager.Broadcast(MsgHelper.Action("Altar", "action_history_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Labels("Altar_uiwindow", "hero_name_level_desc").Length > 0, 10f));
                Assert.Equal(new[] { "Grimscale Lv.6" }, Labels("Altar_uiwindow", "hero_name_level_desc"));
                Assert.Contains("(SEA)Ingrid", Labels("Altar_uiwindow", "desc"));

                // The other tab: the player's dragons that others executed.
                MsgManager.Broadcast(MsgHelper.Action("Altar", "action_be_execute_tab_btn"), new Hashtable());
                // Waits until the list shows the player's own dragon.
                Assert.True(PlayerLoop.RunUntil(() => Labels("Altar_uiwindow", "hero_name_level_desc").Contains("Ember Lv.5"), 10f));
                Assert.Contains("(OAK)Hilda", Labels("Altar_uiwindow", "desc"));
            }
            finally
            {
                m_game.Close("Altar");
            }
        }

        // The embassy's reinforcements show as rows (Consulate's layout): a tap on Bertram's row opens its detail page with
        // his troops, its mail button writes to him, and its recall button, confirmed, sends the troops' repatriation.
        [Fact]
        public void ConsulateRowsOpenTheReinforcementsDetailAndRecallIt()
        {
            Hashtable param = new Hashtable();
            param.Add("page_status", CONSULATE_PAGE.CONSULATE_PAGE);
            // Recalling changes the reinforcements, so they are kept to put back.
            System.Text.Json.Nodes.JsonNode reinforcements = m_game.Server.GetTable("svr_p_action_list");
            try
            {
                m_game.Open("Consulate", param);
                // [0]troop_item is the first reinforcement row.
                Assert.True(PlayerLoop.RunUntil(() => ShownPart("Consulate_uiwindow", "[0]troop_item") != null, 10f));
                Assert.Equal(new[] { "Embassy" }, Shown("Consulate_uiwindow", "title_desc"));
                Assert.Equal(new[] { "Owner: Bertram" }, Shown("Consulate_uiwindow", "item_troop_owner"));
                Assert.Equal(new[] { "Troops: 80" }, Shown("Consulate_uiwindow", "item_troop_num"));
                // The row's mail button, tapped for real, writes to the reinforcement's owner.
                Assert.True(UICamera.Click(ShownPart("Consulate_uiwindow", "troop_list_item_mail_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MailWrite_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal(new[] { "Bertram" }, Shown("MailWrite_uiwindow", "to_display"));
                // MailWrite is closed before the row itself is tapped.
                m_game.Close("MailWrite");

                // Tapping the row opens its detail page.
                Assert.True(UICamera.Click(ShownPart("Consulate_uiwindow", "[0]troop_item")));
                // The detail lists the troop kinds.
                Assert.True(PlayerLoop.RunUntil(() => Shown("Consulate_uiwindow", "name_desc").SequenceEqual(new[] { "Swordsman", "Archer" }), 10f));
                Assert.Equal(new[] { "Bertram" }, Shown("Consulate_uiwindow", "troop_derail_troop_owner"));
                // The list's owner labels are hidden on the detail page.
                Assert.Empty(Shown("Consulate_uiwindow", "item_troop_owner"));
                // Recall asks in Error before sending.
                Assert.True(UICamera.Click(ShownPart("Consulate_uiwindow", "recall_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // The action id is read before confirming, because the list empties afterwards.
                long action_id = ConsulateModel.GetReinforceList()[0].m_action_id;
                var sent = m_game.Requests("repatriate", () => MsgManager.Broadcast(MsgHelper.Action("Error", "action_ok_btn"), new Hashtable()));
                // repatriate names that action id.
                Assert.Equal(action_id.ToString(), Assert.Single(sent)["key0"]);
                // the troops leave the embassy
                Assert.True(PlayerLoop.RunUntil(() => ConsulateModel.GetReinforceList().Count == 0, 10f));
            }
            finally
            {
                // Restores the reinforcements and reloads before closing windows.
                m_game.Server.PutTable("svr_p_action_list", reinforcements);
                m_game.Reload();
                m_game.Close("Error");
                m_game.Close("MailWrite");
                m_game.Close("Consulate");
            }
        }

        // A tap on Rank's power row asks the rank server for that ranking (svr_player_rank) and shows its page: the
        // player's own rank and the ranked lords; a tap on a lord's row opens PlayerInfo on that lord.
        [Fact]
        public void RankRowOpensItsRankingAndALordsRowHisInfo()
        {
            GameObject window = m_game.Open("Rank", new Hashtable());
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Shown("Rank_uiwindow", "kingdom_list_type").Length == 2, 10f));
                // Hidden parts can share the name, so only the active [1]rank_item counts.
                GameObject power = window.GetComponentsInChildren<Transform>(true).Single(t => t.name == "[1]rank_item" && t.gameObject.activeInHierarchy).gameObject;
                // The tap on the power row sends one rank request, for type 1.
                var sent = m_game.Requests("rank", () => Assert.True(UICamera.Click(power)));
                Assert.Equal("1", sent.Single()["key0"]);
                Assert.True(PlayerLoop.RunUntil(() => Shown("Rank_uiwindow", "kingdom_detail_list_player_name").Length == 5, 10f));
                Assert.Equal(new[] { "(CRW)Godfrey", "(IRW)Brenna", "(IRW)Corliss", "Aldric", "Bertram" }, Shown("Rank_uiwindow", "kingdom_detail_list_player_name"));
                // The player ranks fourth of the five.
                Assert.Equal(new[] { "Your rank: 4" }, Shown("Rank_uiwindow", "details_rank_lable"));
                // rows 4 and 5 show their number (the list clones them from its sample as laid out, not from row 1, which hides it)
                Assert.Equal(new[] { "4", "5" }, Shown("Rank_uiwindow", "kingdom_detail_list_rank"));
                // The overview's type labels are hidden on the detail page.
                Assert.Empty(Shown("Rank_uiwindow", "kingdom_list_type"));

                // The [2001] row is found the same way, active only.
                GameObject brenna = window.GetComponentsInChildren<Transform>(true).Single(t => t.name == "[2001]rank_kingdom_detail_list_item" && t.gameObject.activeInHierarchy).gameObject;
                var info = m_game.Requests("player_info_get", () => Assert.True(UICamera.Click(brenna)));
                // player_info_get names uid 2001, the id in the row's name.
                Assert.Equal("2001", info.Single()["key0"]);
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("PlayerInfo_uiwindow"), 10f));
            }
            finally
            {
                m_game.Close("PlayerInfo");
                m_game.Close("Rank");
            }
        }

        // A tap on a held title's row in ManorTitle opens PlayerInfo on its holder.
        [Fact]
        public void ManorTitleHeldTitleTappedOpensItsHolder()
        {
            try
            {
                OpenManorMain();
                MsgManager.Broadcast(MsgHelper.Action("ManorMain", "action_manor_loyola_item"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => ShownPart("ManorTitle_uiwindow", "[7001]honor_brief_list_item") != null, 10f));
                // A tap on the held Duke row.
                Assert.True(UICamera.Click(ShownPart("ManorTitle_uiwindow", "[7001]honor_brief_list_item")));
                // PlayerInfo shows its holder, the player, without an alliance tag.
                Assert.True(PlayerLoop.RunUntil(() => Label("PlayerInfo_uiwindow", "name_desc") == "Aldric", 10f));
            }
            finally
            {
                m_game.Close("PlayerInfo");
                CloseManor();
            }
        }

        // The lords and alliances the throne's windows name are served: ManorMain's king (Godfrey) and the Traitor's holder
        // in ManorTitle (Ingrid) open PlayerInfo on them, a past holder's row in ManorRank (Oak Riders) AllianceDetails.
        [Fact]
        public void TheThronesKingTitleHolderAndPastHolderOpenTheirInfo()
        {
            try
            {
                OpenManorMain();
                // The king's icon action on ManorMain.
                MsgManager.Broadcast(MsgHelper.Action("ManorMain", "action_player_icon"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Label("PlayerInfo_uiwindow", "name_desc") == "[CRW]Godfrey", 10f));
                m_game.Close("PlayerInfo");

                // The traitor item opens ManorTitle on the traitor side, where [7003] is held.
                MsgManager.Broadcast(MsgHelper.Action("ManorMain", "action_manor_traitor_item"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => ShownPart("ManorTitle_uiwindow", "[7003]honor_brief_list_item") != null, 10f));
                Assert.True(UICamera.Click(ShownPart("ManorTitle_uiwindow", "[7003]honor_brief_list_item")));
                Assert.True(PlayerLoop.RunUntil(() => Label("PlayerInfo_uiwindow", "name_desc") == "[SEA]Ingrid", 10f));
                m_game.Close("PlayerInfo");
                // ManorTitle is closed before ManorRank opens.
                m_game.Close("ManorTitle");

                MsgManager.Broadcast(MsgHelper.Action("ManorMain", "action_manor_rank_item"), new Hashtable());
                // [7002] is a past holder's row in ManorRank.
                Assert.True(PlayerLoop.RunUntil(() => ShownPart("ManorRank_uiwindow", "[7002]rank_item") != null, 10f));
                Assert.True(UICamera.Click(ShownPart("ManorRank_uiwindow", "[7002]rank_item")));
                // AllianceDetails opens on that alliance.
                Assert.True(PlayerLoop.RunUntil(() => Label("AllianceDetails_uiwindow", "alliance_name") == "(OAK)Oak Riders", 10f));
            }
            finally
            {
                // Every window the three taps may have left open.
                m_game.Close("AllianceDetails");
                m_game.Close("PlayerInfo");
                CloseManor();
            }
        }
    }
}
