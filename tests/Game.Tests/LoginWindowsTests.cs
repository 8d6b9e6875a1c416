/*
 * Runs the game's main-screen, More, settings, language, account, maintenance, rate, notice, mask
 * and scene-switch windows the way a player reaches them, and checks what they show and send.
 * Actions are broadcast on MsgManager or clicked through UICamera, then PlayerLoop pumps frames
 * until the expected window opens or a time limit runs out. Shown texts are compared with the
 * server's served tables and with the static JSON text tables under its data directory. All tests
 * share one GameFixture, so each one closes what it opened and restores any table it changed in a
 * finally block, leaving the game on its main screen for the next test. Request checks record the
 * server's request count first and then look only at requests added after it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The main screen's menu (MainMetro), the More window and the settings, opened as the player reaches them.
    [Collection("Game")]
    public class LoginWindowsTests
    {
        /// <summary>
        /// The shared fixture: every test in the "Game" collection gets this same instance, so
        /// windows, server tables, config and language left over by one test are what the next one
        /// starts from.
        /// </summary>
        readonly GameFixture m_game;

        /// <summary>
        /// xUnit passes in the collection's single fixture, so no test owns the game or may tear it
        /// down.
        /// </summary>
        public LoginWindowsTests(GameFixture game)
        {
            m_game = game;
        }

        /// <summary>
        /// Matches on a plain suffix of the full hierarchy path, so several labels can match a
        /// short path and the first one in Program.Labels' order wins; "a/b" also matches "xa/b",
        /// because the match is not anchored at a slash. Returns null when nothing matches.
        /// </summary>
        static UILabel FindLabel(string window, string path)
        {
            return Program.Labels(window).FirstOrDefault(l => PathOf(l.transform).EndsWith(path));
        }

        /// <summary>
        /// Null means that no label matched. Tests assert null to show that a label is not among
        /// the window's labels.
        /// </summary>
        static string Label(string window, string path)
        {
            UILabel label = FindLabel(window, path);
            // Callers compare the result directly with expected strings, so a missing label fails
            // as a mismatch with null instead of throwing.
            return label == null ? null : label.text;
        }

        /// <summary>
        /// Builds the slash-joined path from the scene root down to t by prepending each ancestor's
        /// name. For example, a label item_desc under row [0]item under item_list_root gives
        /// ".../item_list_root/[0]item/item_desc". The root's own name, such as More_uiwindow, is
        /// the first segment.
        /// </summary>
        static string PathOf(Transform t)
        {
            string p = t.name;
            // Reuses t as the cursor. The loop stops after the root, whose parent is null.
            for (t = t.parent; t != null; t = t.parent)
            {
                p = t.name + "/" + p;
            }
            return p;
        }

        // A tap on a button: the prefab's buttons carry the game's OnClickHandle, which broadcasts "action_<button name>"
        // to the window holding the button, with the button.
        static void Tap(string window, Transform button)
        {
            // Hashtable is the message parameter type that MsgManager.Broadcast takes here.
            Hashtable param = new Hashtable();
            // The handler gets the tapped transform under DATA_BUTTON, so it can read which row
            // was tapped from the button itself, for example a More row's name.
            param.Add(MsgConst.DATA_BUTTON, button);
            // The action name is "action_" plus the button's own object name, matching what a real
            // tap on that object broadcasts.
            MsgManager.Broadcast(MsgHelper.Action(window, "action_" + button.name), param);
            // Ten frames let the handler run and any window it opens start opening. Callers that
            // need the window fully shown still wait on it.
            PlayerLoop.RunFrames(10);
        }

        // Types into an input as the player does: its value, then the keyboard's Done.
        static void Type(Transform input, string text)
        {
            // Throws if the transform has no UIInput, so a wrong prefab path fails here and not
            // later.
            UIInput field = input.GetComponent<UIInput>();
            // Setting value alone puts the text in the field, as typing would.
            field.value = text;
            // Submit runs the input's submit handlers as the keyboard's Done does, so code that
            // reacts on submit, such as enabling a page's button, sees the new text.
            field.Submit();
        }

        JsonNode Static(string file, string table)
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(m_game.Server.DataDir, "static", file, table + ".json")));
        }

        void OpenMore()
        {
            // Broadcasts the menu button's action directly instead of clicking it. The click path
            // is covered by its own test.
            MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_main_more_btn"), new Hashtable());
            // Asserts instead of returning a result, so every caller fails at once if More does
            // not open within ten seconds.
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("More_uiwindow"), 10f));
            // Five more frames let More fill its dynamic list before callers read its rows.
            PlayerLoop.RunFrames(5);
        }

        List<Transform> MoreItems()
        {
            // GameObject.Find only finds active objects. If More is not open this returns null and
            // the .transform access throws.
            Transform root = GameObject.Find("More_uiwindow").transform.Find("more_page/item_dyn_list_panel/item_list_root");
            List<Transform> items = new List<Transform>();
            // Iterating a Transform visits its direct children in sibling order. That is the order
            // the display-order test compares.
            foreach (Transform t in root)
            {
                // Only active rows count, so rows the list keeps hidden neither shift the order
                // nor add entries.
                if (t.gameObject.activeSelf)
                {
                    items.Add(t);
                }
            }
            return items;
        }

        [Fact]
        public void MainOpensItsMenuWithTheUnreadMailCount()
        {
            // The test starts from the main screen, which the fixture's login and the other tests'
            // cleanup leave open.
            Assert.True(Program.IsOpen("MainMetro_uiwindow"));
            // the unread mails and reports (svr_stat, in step with their lists)
            JsonArray mails = m_game.Server.GetTable("svr_mail_total_list")["entries"].AsArray();
            // Reports count toward the same badge as mails, so both served lists are read.
            JsonArray reports = m_game.Server.GetTable("svr_report_total_list")["entries"].AsArray();
            // Counts entries whose head has read 0 in each list and adds the two counts. For
            // example, 3 unread mails and 2 unread reports expect the label "5". The casts throw
            // if a head or read field is missing.
            int unread = mails.Count(m => (int)m["head_mail"]["read"] == 0) + reports.Count(r => (int)r["head_report"]["read"] == 0);
            // Served data with no unread entry would test nothing, so the test needs at least one.
            Assert.True(unread > 0);
            // The label text is compared as the decimal string of the sum.
            Assert.Equal(unread.ToString(), Label("MainMetro_uiwindow", "mail_num_root/new_mail_count_desc"));
        }

        // MainMetro's items and more buttons: the window they open (Shop, More) marks its menu button selected while it
        // is open (btn_type: the menu's index) and unmarks it when it closes; full-screen, it leaves MainMetro's world
        // button shown again as it closes
        [Fact]
        public void TheItemsAndMoreButtonsAreSelectedWhileTheirWindowIsOpen()
        {
            // Held across both loop turns. The same metro transform is used to find each button's
            // selected marker and the world button.
            Transform metro = GameObject.Find("MainMetro_uiwindow").transform;
            // Each pair is a MainMetro button name and the window prefix it opens: Shop for items
            // and More for more.
            foreach (string[] menu in new[] { new[] { "main_items_btn", "Shop" }, new[] { "main_more_btn", "More" } })
            {
                // Taken before the tap so the same object can be watched going on and then off.
                GameObject selected = metro.Find(menu[0] + "/selected_bg").gameObject;
                // The try/finally makes sure the opened window is closed even if a wait fails, so
                // the next pair and the next test start with it shut.
                try
                {
                    // The broadcast goes to MainMetro itself, since the buttons' actions are
                    // handled there.
                    MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_" + menu[0]), new Hashtable());
                    // Waits until both the window is open and its button is marked. The button
                    // name is passed as the failure message, so a failure shows which pair broke.
                    Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen(menu[1] + "_uiwindow") && selected.activeSelf, 10f), menu[0]);
                    // Waits a full second of play time, not frames, so the window's opening has
                    // finished before it is closed.
                    PlayerLoop.Run(1f);     // its open ends: from then it counts as full-screen
                }
                finally
                {
                    // Closing here, before the deselect checks, is what the next two waits
                    // observe.
                    m_game.Close(menu[1]);
                }
                // The marker must go off within five seconds of the close.
                Assert.True(PlayerLoop.RunUntil(() => !selected.activeSelf, 5f), menu[0]);
                // Uses activeInHierarchy because the world button can be hidden by an ancestor
                // while its own flag stays on.
                Assert.True(PlayerLoop.RunUntil(() => metro.Find("main_map_root/world_map_btn").gameObject.activeInHierarchy, 5f), menu[0]);
            }
        }

        // A tap on MainMetro's more button, a part no layout holds (its prefab's OnClickHandle on it), reaches
        // action_main_more_btn and opens More: the placeholder never makes the game's RewardForm, which would open RewardDialog
        [Fact]
        public void ATapOnAButtonNoLayoutHoldsRunsItsAction()
        {
            // Found under the metro's transform by relative path, so only this window's more
            // button is used.
            GameObject more = GameObject.Find("MainMetro_uiwindow").transform.Find("main_more_btn").gameObject;
            // Adds the prefab's click component only if it is missing, so the click below takes
            // the same route a real tap takes.
            if (more.GetComponent<OnClickHandle>() == null)
            {
                more.AddComponent<OnClickHandle>();
            }
            try
            {
                // UICamera.Click returns whether the click was delivered. False means the object
                // took no click.
                Assert.True(UICamera.Click(more));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("More_uiwindow"), 10f));
                // RewardDialog must stay shut. A tap that went another way could open it.
                Assert.False(Program.IsOpen("RewardDialog_uiwindow"));
            }
            finally
            {
                // Both closes run even on failure. RewardDialog is closed first in case the click
                // opened it over More.
                m_game.Close("RewardDialog");
                m_game.Close("More");
            }
        }

        [Fact]
        public void MoreListsTheShownEntriesInDisplayOrder()
        {
            // OpenMore asserts, so a More that does not open fails here before the try. Nothing
            // then needs closing.
            OpenMore();
            try
            {
                // The title label is found by path suffix under More.
                Assert.Equal("More", Label("More_uiwindow", "window_top_root/window_title_desc"));
                // game_more_interface: u = 1 shown, ordered by d, then by id; names from doc_more
                JsonObject rows = Static("game.bytes.txt", "game_more_interface").AsObject();
                // doc_more is keyed by the same row ids as game_more_interface, which is how each
                // row gets its name.
                JsonNode names = Static("document_english.bytes.txt", "doc_more");
                // Keeps rows with u equal to 1, orders them by d, and breaks ties by numeric id
                // (int.Parse, so id 10 sorts after id 9). For example, rows 1 {u 1, d 2}, 2 {u 0,
                // d 1} and 3 {u 1, d 2} give the names of 1 then 3.
                List<string> expected = rows.Where(r => (int)r.Value["u"] == 1)
                    .OrderBy(r => (int)r.Value["d"]).ThenBy(r => int.Parse(r.Key))
                    .Select(r => (string)names[r.Key]["name"]).ToList();
                // Reads each active row's item_desc label, in sibling order.
                List<string> shown = MoreItems().Select(t => Label("More_uiwindow", t.name + "/item_desc")).ToList();
                // Assert.Equal on the lists checks both the count and the order.
                Assert.Equal(expected, shown);
                // Petition must be absent whatever the served rows say.
                Assert.DoesNotContain("Petition", shown);
            }
            finally
            {
                m_game.Close("More");
            }
        }

        // Setting's change button opens SettingSelectLanguage on the offered languages, the player's marked; a tap on
        // another language's row marks it instead
        [Fact]
        public void SettingSelectLanguageMarksTheTappedLanguage()
        {
            // Opens the language window with the callback Setting uses, so closing it returns to
            // Setting's action_open.
            Hashtable param = new Hashtable();
            param.Add("callback", MsgHelper.Action("Setting", "action_open"));
            // The callback gets an empty parameter table.
            param.Add("callback_param", new Hashtable());
            // m_game.Open returns the window's root object, which the row search below is run on.
            GameObject window = m_game.Open("SettingSelectLanguage", param);
            try
            {
                // Rows are named "[n]language_item". The "]" in the suffix leaves out an
                // unprefixed template named just "language_item". GetComponentsInChildren lists
                // them in hierarchy order, so rows[0] is the first row shown.
                Transform[] rows = window.GetComponentsInChildren<Transform>().Where(t => t.name.EndsWith("]language_item")).ToArray();
                // English is expected as the first row and, on the next line, as the marked one.
                Assert.Equal("English", rows[0].Find("language_lb").GetComponent<UILabel>().text);
                Assert.True(rows[0].Find("selected_bg").gameObject.activeInHierarchy);
                // Single throws unless exactly one row reads Deutsch, so a duplicated or missing
                // language fails here.
                Transform deutsch = rows.Single(t => t.Find("language_lb").GetComponent<UILabel>().text == "Deutsch");
                // A real click on the row object, not a broadcast.
                Assert.True(UICamera.Click(deutsch.gameObject));
                // The tapped row is now marked, and on the next line the previously marked first
                // row is not, so only one row is marked at a time.
                Assert.True(deutsch.Find("selected_bg").gameObject.activeInHierarchy);
                Assert.False(rows[0].Find("selected_bg").gameObject.activeInHierarchy);
            }
            finally
            {
                // Closing without confirming leaves the game's language unchanged.
                m_game.Close("SettingSelectLanguage");
            }
        }

        [Fact]
        public void MoreOpensSettingsAndTheSettingsShowTheLanguageAndVersion()
        {
            OpenMore();
            // the entries are rows "[<index>]item": a tap on Settings' reaches action__d_item
            Transform settings = MoreItems().First(t => Label("More_uiwindow", t.name + "/item_desc") == "Settings");
            // The row's label must be active for the row to be clickable as shown.
            Assert.True(settings.Find("item_desc").gameObject.activeInHierarchy);
            // Clicking the row broadcasts its row action, as the existing comment above states.
            Assert.True(UICamera.Click(settings.gameObject));
            try
            {
                // Setting replaces More: the next check needs More gone once Setting is open.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Setting_uiwindow"), 10f));
                // Five frames let Setting fill its labels.
                PlayerLoop.RunFrames(5);
                Assert.False(Program.IsOpen("More_uiwindow"));
                Assert.Equal("Settings", Label("Setting_uiwindow", "window_title_desc"));
                // "langage_info" is the prefab's node name as spelled.
                Assert.Equal("English", Label("Setting_uiwindow", "langage_info/language_desc"));
                // CLIENT_VERSION is formatted with one decimal place, so a version of 2 shows as
                // "Version 2.0".
                Assert.Equal("Version " + Const.CLIENT_VERSION.ToString("0.0"), Label("Setting_uiwindow", "footer/version_desc"));
            }
            finally
            {
                // Only Setting is closed, since More has already closed itself.
                m_game.Close("Setting");
            }
        }

        // The king's name: the same name or a short one is refused with its message and sends nothing; a new one is
        // sent to the server, which keeps it, and the settings show it.
        [Fact]
        public void SettingsChangeTheKingsNameOnlyToAValidNewOne()
        {
            // Saved before any rename. It is both the first refused name and what the finally
            // block restores.
            string old_name = UserData.GetUserName();
            // Setting is opened once and stays open through all three renames.
            m_game.Open("Setting");
            try
            {
                // The expected refusal texts come from the served error table, so wording changes
                // in the data do not break the test.
                JsonNode errors = Static("document_english.bytes.txt", "doc_err_info");
                // Each pair is a name and the message it must produce: the unchanged name gives
                // error 10032, and the two-letter name gives error 10008.
                foreach (string[] refused in new[] { new[] { old_name, (string)errors["10032"]["info"] }, new[] { "ab", (string)errors["10008"]["info"] } })
                {
                    Hashtable param = new Hashtable();
                    // The action reads the new name from the "name" parameter and does not read
                    // any input.
                    param.Add("name", refused[0]);
                    MsgManager.Broadcast(MsgHelper.Action("Setting", "action_change_king_name"), param);
                    // Every refused name must open Error. The wait also lets any request the
                    // rename sends reach the server before the next check.
                    Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                    PlayerLoop.RunFrames(5);
                    Assert.Equal(refused[1], Label("Error_uiwindow", "normal_desc"));
                    // Error is closed each turn so the next wait sees a newly opened one.
                    m_game.Close("Error");
                    // The server's stored name must still be the old one, showing the refusal sent
                    // nothing that changed it.
                    Assert.Equal(old_name, (string)m_game.Server.GetTable("svr_player")["uname"]);
                }

                Hashtable rename = new Hashtable();
                rename.Add("name", "Beren");
                MsgManager.Broadcast(MsgHelper.Action("Setting", "action_change_king_name"), rename);
                // UserData changes only after the server answers, so waiting on it waits for the
                // round trip.
                Assert.True(PlayerLoop.RunUntil(() => UserData.GetUserName() == "Beren", 10f));
                // The server's svr_player uname holds the new name too.
                Assert.Equal("Beren", (string)m_game.Server.GetTable("svr_player")["uname"]);
            }
            finally
            {
                // Renames back only if the name changed, since renaming to the same name would
                // itself be refused.
                if (UserData.GetUserName() != old_name)
                {
                    Hashtable back = new Hashtable();
                    back.Add("name", old_name);
                    MsgManager.Broadcast(MsgHelper.Action("Setting", "action_change_king_name"), back);
                    // The wait's result is ignored: this is cleanup, and an assert here would hide
                    // the test's own failure.
                    PlayerLoop.RunUntil(() => UserData.GetUserName() == old_name, 10f);
                }
                m_game.Close("Setting");
            }
        }

        // A maintenance announced in the served op_new_maintain opens Maintain with its text, the time put in, at the
        // next answer of the server.
        [Fact]
        public void AnnouncedMaintenanceOpensMaintainWithItsTime()
        {
            // The live table, kept to put back afterwards.
            JsonNode saved = m_game.Server.GetTable("op_new_maintain");
            // Changes are made on a deep copy so the saved table stays as served.
            JsonNode maintain = saved.DeepClone();
            // Begin is one hour of game time ahead. For example, a game time of 1000 gives begin
            // 4600 and end 11800.
            long begin = TimerManager.GameTime() + 3600;
            // Status 1 marks the maintenance as announced.
            maintain["global"]["status"] = 1;
            maintain["global"]["begin"] = begin;
            maintain["global"]["end"] = begin + 7200;
            // $MAINTAIN_TIME$ is the token the shown text gets the begin time put into.
            maintain["base"]["to_maintain"] = "Maintenance at $MAINTAIN_TIME$.";
            // From here every server answer carries the announcement.
            m_game.Server.PutTable("op_new_maintain", maintain);
            try
            {
                // Renaming to the current name is a request whose only use here is to get a server
                // answer that carries the new table.
                NetProtocol.AsyncRequest(UserData.ChangePlayerName(UserData.GetUserName()));
                // Maintain opens when that answer is read.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Maintain_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // The expected time is formatted by the game's own Util.GetMonthDayTimeTelve from
                // begin, so the check does not depend on the clock's format.
                Assert.Equal("Maintenance at " + Util.GetMonthDayTimeTelve(begin) + ".", Label("Maintain_uiwindow", "normal_desc"));
                // The title comes from the window's own text, not from the served table.
                Assert.Equal("Server Maintenance", Label("Maintain_uiwindow", "title_lb"));
                // only announced: the requests still go out
                Assert.NotEqual(0, NetProtocol.AsyncRequest(UserData.ChangePlayerName(UserData.GetUserName())));
            }
            finally
            {
                // Restores the served table first, so the next answer brings status 0.
                m_game.Server.PutTable("op_new_maintain", saved);
                // Another request fetches the restored table.
                NetProtocol.AsyncRequest(UserData.ChangePlayerName(UserData.GetUserName()));
                // Waits until the client's MaintainModel reads status 0 before closing, so
                // Maintain does not open again after the close.
                PlayerLoop.RunUntil(() => MaintainModel.GetMaintain().m_status == 0, 10f);
                // Closing last keeps a reopened Maintain from staying on the next test's screen.
                m_game.Close("Maintain");
            }
        }

        // More's Blog entry opens the blog page in the web view, with the player's base parameters.
        [Fact]
        public void MoreOpensTheBlogPageWithThePlayersParameters()
        {
            // Opening More asserts; the row is found by its shown name before tapping.
            OpenMore();
            // Uses Tap instead of a click, so the handler gets the row transform under
            // DATA_BUTTON.
            Tap("More", MoreItems().First(t => Label("More_uiwindow", t.name + "/item_desc") == "Blog"));
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("WebPageBlog_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // The title label is found by path suffix under the web page window.
                Assert.Equal("Blog", Label("WebPageBlog_uiwindow", "window_top_root/title_desc"));
                // The web view is searched for in the window's children.
                UniWebView web = GameObject.Find("WebPageBlog_uiwindow").GetComponentInChildren<UniWebView>();
                // The address must start with the blog address followed directly by the time
                // parameter.
                Assert.StartsWith(Const.s_blog_url + "time=", web.url);
                // The uid is appended as "&uid=" followed by the player's id, after other
                // parameters.
                Assert.Contains("&uid=" + UserData.GetUserId(), web.url);
            }
            finally
            {
                m_game.Close("WebPageBlog");
            }
        }

        // More's Notifications entry (game_more_interface's NotificationSet row, named in doc_more) opens NotificationSet
        [Fact]
        public void MoreOpensNotificationSet()
        {
            // The entry is found by its doc_more name, as the existing comment above describes.
            OpenMore();
            Transform entry = MoreItems().First(t => Label("More_uiwindow", t.name + "/item_desc") == "Notifications");
            try
            {
                // Clicked inside the try, so More and the new window are both closed even if the
                // click fails.
                Assert.True(UICamera.Click(entry.gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("NotificationSet_uiwindow"), 10f));
                // More closes itself when it opens NotificationSet.
                Assert.False(Program.IsOpen("More_uiwindow"));
            }
            finally
            {
                m_game.Close("NotificationSet");
                // More is closed too, in case NotificationSet did not open and More stayed open.
                m_game.Close("More");
            }
        }

        // The debug window shows the served player and the build time that ships in Config/build_config.
        [Fact]
        public void DebugShowsThePlayerAndTheBuildTime()
        {
            // Debug is opened directly through the fixture and not from a menu.
            m_game.Open("Debug");
            try
            {
                // The uid label shows the served id as a plain integer string.
                Assert.Equal(UserData.GetUserId().ToString(), Label("Debug_uiwindow", "uid_desc"));
                // The cname label shows the served player's city name text exactly as served.
                Assert.Equal("Aldric's Keep", Label("Debug_uiwindow", "cname_desc"));
                // The build time is formatted with the game's Util.SecToYMDHMS from the shipped
                // BUILD_VERSION_TIME, so the check follows the game's date format.
                Assert.Equal(Util.SecToYMDHMS(Const.BUILD_VERSION_TIME), Label("Debug_uiwindow", "build_time_desc"));
            }
            finally
            {
                m_game.Close("Debug");
            }
        }

        // Settings' language button lists the served languages that are on (doc_language status 1), in id order,
        // the current one first; cancelling keeps the language.
        [Fact]
        public void SettingsListTheLanguagesThatAreOn()
        {
            // Setting must be open first: its action opens the language window on top of it.
            m_game.Open("Setting");
            try
            {
                // The change button's action is broadcast directly on Setting.
                MsgManager.Broadcast(MsgHelper.Action("Setting", "action_change_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("SettingSelectLanguage_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // The languages table in the English document gives each language's status and
                // shown desc.
                JsonObject languages = Static("document_english.bytes.txt", "doc_language").AsObject();
                // Keeps languages whose status is 1, orders them by numeric id, and maps them to
                // desc.
                List<string> on = languages.Where(l => (int)l.Value["status"] == 1).OrderBy(l => int.Parse(l.Key))
                    .Select(l => (string)l.Value["desc"]).ToList();
                // Shown rows are ordered by their parent's name, "[n]language_item", as strings.
                // That matches numeric order only while ids are single digits, since "[10]" sorts
                // before "[2]".
                List<string> shown = Program.Labels("SettingSelectLanguage_uiwindow").Where(l => l.name == "language_lb")
                    .OrderBy(l => l.transform.parent.name).Select(l => l.text).ToList();
                // An empty list would make the next check pass trivially.
                Assert.NotEmpty(shown);
                // Take(shown.Count) accepts a window that shows the first n of the enabled
                // languages. The check still fails if any shown row is out of order or not
                // enabled.
                Assert.Equal(on.Take(shown.Count), shown);
                // English is expected first as the player's current language.
                Assert.Equal("English", shown[0]);

                // Cancel must not apply anything: the language config still reads 0 afterwards.
                MsgManager.Broadcast(MsgHelper.Action("SettingSelectLanguage", "action_cancel_btn"), new Hashtable());
                PlayerLoop.RunFrames(10);
                Assert.Equal(0, ConfigUtil.GetIntField(ConfigType.LANGUAGE));
            }
            finally
            {
                // Closed in this order so the language window goes before the Setting under it.
                m_game.Close("SettingSelectLanguage");
                m_game.Close("Setting");
            }
        }

        // SettingSelectLanguage's confirm on Deutsch reloads the game into Main in German (its loading texts and
        // document); switching back to English the same way brings the English texts again.
        [Fact]
        public void ALanguageSwitchReloadsIntoMainInThatLanguage()
        {
            try
            {
                // The switch reloads the game. SwitchLanguage waits for Main and checks that the
                // config holds id 1.
                SwitchLanguage(1);
                // The chat name label's channel prefix is read from the loaded language's texts,
                // so it shows the German channel name.
                Assert.Equal("[Welt] Bertram", Label("Main_uiwindow", "chat2/chat_name"));
                // More's entries too, on the way to the settings
                OpenMore();
                // The first active More row's name is the first doc_more name in German.
                Assert.Equal("Einstellungen", Label("More_uiwindow", MoreItems()[0].name + "/item_desc"));
            }
            finally
            {
                // More is closed before switching back, since the switch opens the language window
                // on the main screen.
                m_game.Close("More");
                // Switching back always runs, so later tests see English even when the German
                // checks fail.
                SwitchLanguage(0);
            }
            // Checked after finally: the English texts are back once the reload into English
            // completes.
            Assert.Equal("[World] Bertram", Label("Main_uiwindow", "chat2/chat_name"));
        }

        /// <summary>
        /// Opens the language window, clicks the row for id, confirms, waits for the reload into
        /// Main, and checks that the config holds id. Main must be reachable, since the reload ends
        /// there.
        /// </summary>
        void SwitchLanguage(int id)
        {
            // An empty parameter table gives no callback. The reload takes over after confirm
            // anyway.
            m_game.Open("SettingSelectLanguage", new Hashtable());
            // Rows are matched by exact name: Util.AddParam(id) must give the same prefix the rows
            // carry, followed by "language_item".
            Transform row = GameObject.Find("SettingSelectLanguage_uiwindow").GetComponentsInChildren<Transform>()
                .Single(t => t.name == Util.AddParam(id) + "language_item");
            // The click marks the row, which is what confirm then applies.
            Assert.True(UICamera.Click(row.gameObject));
            // "action_confrm_btn" is the action name as the window handles it.
            MsgManager.Broadcast(MsgHelper.Action("SettingSelectLanguage", "action_confrm_btn"), new Hashtable());
            // A few frames let the confirm start the reload before the wait.
            PlayerLoop.RunFrames(5);
            // WaitForMain's result is asserted, so a reload that never reaches Main fails here.
            Assert.True(m_game.WaitForMain());
            // The config field is compared with the language id that was picked.
            Assert.Equal(id, ConfigUtil.GetIntField(ConfigType.LANGUAGE));
        }

        // Rate: the gem picture is the largest gem pack not above the served rating reward (svr_login.rating_gem);
        // rating sends rating_reward_collect with that reward and closes the window.
        [Fact]
        public void RateShowsTheRewardAndRatingCollectsIt()
        {
            // The reward is read before opening, from the same served login table the window uses.
            int reward = (int)m_game.Server.GetTable("svr_login")["rating_gem"];
            // Rate is opened directly, not from a menu.
            GameObject window = m_game.Open("Rate");
            try
            {
                Assert.NotNull(window);
                // The gem pack sizes that have a picture. The sprite name is the pack size
                // followed by "gems".
                int[] packs = { 10, 50, 100, 240, 375, 665, 1600 };
                // Picks the largest pack not above the reward, or the smallest pack when the
                // reward is below all of them. For example, a reward of 300 keeps 10, 50, 100 and
                // 240 and gives 240; a reward of 5 keeps none and DefaultIfEmpty gives 10.
                int pack = packs.Where(p => reward >= p).DefaultIfEmpty(packs[0]).Max();
                // GetComponentsInChildren(true) includes inactive sprites, so the gem icon is
                // found even if hidden.
                UISprite gem = window.transform.GetComponentsInChildren<UISprite>(true).First(s => s.name == "gem_icon");
                Assert.Equal(pack + "gems", gem.spriteName);

                // The server's request log. It is read under its lock, as at every read in this
                // file that takes the lock.
                List<Dictionary<string, string>> all = m_game.Server.Requests;
                int before;
                lock (all)
                {
                    // The count before the action, so requests from earlier tests or the open are
                    // skipped below.
                    before = all.Count;
                }
                MsgManager.Broadcast(MsgHelper.Action("Rate", "action_rate_btn"), new Hashtable());
                // Two seconds of play time let the request go out and the window close.
                PlayerLoop.Run(2f);
                Dictionary<string, string> sent;
                lock (all)
                {
                    // Only requests added after the recorded count are searched, and the first
                    // rating_reward_collect among them is taken.
                    sent = all.Skip(before).FirstOrDefault(r => r["command"] == "rating_reward_collect");
                }
                Assert.NotNull(sent);
                // key0 carries the reward as a decimal string.
                Assert.Equal(reward.ToString(), sent["key0"]);
                // Rating closes Rate by itself.
                Assert.False(Program.IsOpen("Rate_uiwindow"));
            }
            finally
            {
                // Closing runs even after a failure that left Rate open.
                m_game.Close("Rate");
            }
        }

        // PostNotice (the alliance wall's own message): it opens empty with send off; an empty message shows its error and
        // sends nothing; a message goes to the server as al_wall_msg_add and the window closes.
        [Fact]
        public void PostNoticeRefusesAnEmptyMessageAndSendsAWrittenOne()
        {
            // Kept so the finally block can put the table back. The send below makes the server
            // keep a new message.
            JsonNode wall = m_game.Server.GetTable("svr_wall_msg");   // the server keeps the message posted
            // PostNotice is opened directly, with no parameters.
            GameObject window = m_game.Open("PostNotice");
            try
            {
                Assert.NotNull(window);
                // GetComponentsInChildren(true) includes the inactive send button, which the next
                // check expects to find switched off.
                Transform[] all_trans = window.GetComponentsInChildren<Transform>(true);
                // With nothing typed, send is off and the disabled not_send button shows instead.
                Assert.False(all_trans.First(t => t.name == "send_btn").gameObject.activeSelf);
                Assert.True(all_trans.First(t => t.name == "not_send_btn").gameObject.activeSelf);
                // nothing typed of the input's limit (the prefab's characterLimit), in white
                Assert.Equal("[FFFFFF]0/500[-]", Label("PostNotice_uiwindow", "bg_root/text_desc"));

                // The request log, read under its lock.
                List<Dictionary<string, string>> all = m_game.Server.Requests;
                int before;
                lock (all)
                {
                    // Count recorded before the two sends, so both are judged against it.
                    before = all.Count;
                }
                Hashtable empty = new Hashtable();
                // The text is passed as alliance_desc, not typed. Spaces only count as empty.
                empty.Add("alliance_desc", "   ");
                MsgManager.Broadcast(MsgHelper.Action("PostNotice", "action_send_btn"), empty);
                // Error opens for the blank message within five seconds.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 5f));
                PlayerLoop.RunFrames(5);
                // The expected text is error 10201 from the served error table.
                Assert.Equal((string)Static("document_english.bytes.txt", "doc_err_info")["10201"]["info"], Label("Error_uiwindow", "normal_desc"));
                // Closing Error before the next send lets a new failure be told apart.
                m_game.Close("Error");

                Hashtable written = new Hashtable();
                // A message with text is passed the same way.
                written.Add("alliance_desc", "We build.");
                MsgManager.Broadcast(MsgHelper.Action("PostNotice", "action_send_btn"), written);
                // Two seconds let the request go out and PostNotice close.
                PlayerLoop.Run(2f);
                List<Dictionary<string, string>> sent;
                lock (all)
                {
                    // Collects every al_wall_msg_add sent after the recorded count.
                    sent = all.Skip(before).Where(r => r["command"] == "al_wall_msg_add").ToList();
                }
                // Single shows that the blank attempt sent none and the written one sent exactly
                // one.
                Assert.Single(sent);
                // key0 is the message as written.
                Assert.Equal("We build.", sent[0]["key0"]);
                // A successful send closes PostNotice.
                Assert.False(Program.IsOpen("PostNotice_uiwindow"));
            }
            finally
            {
                m_game.Close("PostNotice");
                // Puts the saved wall table back after the window is closed.
                m_game.Server.PutTable("svr_wall_msg", wall);
            }
        }

        // Mask: without a status its loading picture shows after a second; status 1 keeps it hidden. Each open counts:
        // the mask stays until as many closes have come.
        [Fact]
        public void MaskShowsItsLoadingPictureAfterASecondAndStaysUntilEveryOpenerCloses()
        {
            // A first Mask with no parameters.
            GameObject window = m_game.Open("Mask");
            try
            {
                Assert.NotNull(window);
                // Inactive objects are included, since ui-load starts hidden.
                GameObject load = window.GetComponentsInChildren<Transform>(true).First(t => t.name == "ui-load").gameObject;
                // Checked at once: the picture does not show at open.
                Assert.False(load.activeSelf);
                // 1.3 s of play time goes past the one-second delay with some margin.
                PlayerLoop.Run(1.3f);
                Assert.True(load.activeSelf);

                Hashtable quiet = new Hashtable();
                // Status 1 asks for a mask without the loading picture.
                quiet.Add("status", 1);
                // The second open is counted on top of the first.
                m_game.Open("Mask", quiet);
                // The picture is hidden again and stays hidden through the quiet open's wait.
                PlayerLoop.Run(1.2f);
                Assert.False(load.activeSelf);
                // First close of two: one opener still remains.
                m_game.Close("Mask");
                PlayerLoop.Run(0.2f);
                // Mask is still open after one close, because two opens were made.
                Assert.True(Program.IsOpen("Mask_uiwindow"));
            }
            finally
            {
                // Balances the second open. If the test failed before the quiet open, this single
                // close balances the only open.
                m_game.Close("Mask");
                // Lets the close take effect before the check after finally.
                PlayerLoop.Run(0.2f);
            }
            // Checked outside finally, once every open has been closed.
            Assert.False(Program.IsOpen("Mask_uiwindow"));
        }

        // NotificationSet lists the served push switches (svr_login.apns_switch, one a type from 1, type 7 left out) by
        // their doc_notification_type names, the served state selected; switching one off sends apns_switch type 0.
        [Fact]
        public void NotificationSetListsTheSwitchesAndTurnsOneOff()
        {
            // The whole login table, saved so PutBack can restore it after a switch is turned off.
            JsonNode login = m_game.Server.GetTable("svr_login");
            // apns_switch holds one state per type, indexed by type. Index 0 is not a shown type.
            JsonArray flags = m_game.Server.GetTable("svr_login")["apns_switch"].AsArray();
            JsonNode names = Static("document_english.bytes.txt", "doc_notification_type");
            // Types run from 1 to one below the array length, without 7. For example, a length of
            // 9 gives 1, 2, 3, 4, 5, 6 and 8.
            List<int> types = Enumerable.Range(1, flags.Count - 1).Where(t => t != 7).ToList();
            // Opened after the served data are read, so the expected list is fixed first.
            GameObject window = m_game.Open("NotificationSet");
            try
            {
                Assert.NotNull(window);
                // every served switch shows as a row, by name, the served state selected
                List<Transform> items = window.GetComponentsInChildren<Transform>()
                    .Where(t => t.name.EndsWith("notification_list_item") && t.name != "notification_list_item").ToList();
                // Each row's name_desc label, in the rows' hierarchy order.
                List<string> shown = items.Select(t => t.GetComponentsInChildren<UILabel>().First(l => l.name == "name_desc").text).ToList();
                // Names are looked up in doc_notification_type by type, in the same order as the
                // rows.
                Assert.Equal(types.Select(t => (string)names[t.ToString()]["name"]), shown);

                // The first listed type and its row are the ones switched off.
                int on = types[0];
                Transform item = items[0];
                // The button names, indexed by state: 0 is off, 1 is text and 2 is text with
                // sound.
                string[] buttons = { "close_btn", "open_text_btn", "open_sound_text_btn" };
                // The served state picks the button that should show selected. A state outside 0
                // to 2 throws here.
                Transform selected_btn = item.GetComponentsInChildren<Transform>().First(t => t.name == buttons[(int)flags[on]]);
                // The first type must start on, or switching it off would change nothing.
                Assert.NotEqual(0, (int)flags[on]);
                // Selection shows as the button's tab_selected_bg.
                Assert.True(selected_btn.Find("tab_selected_bg").gameObject.activeSelf);

                // The request log, read under its lock.
                List<Dictionary<string, string>> all = m_game.Server.Requests;
                int before;
                lock (all)
                {
                    // Count recorded before the click.
                    before = all.Count;
                }
                // the switch off of the first row, where the prefab holds it (the Ctl reads the type from its row's name)
                Assert.True(UICamera.Click(item.GetComponentsInChildren<Transform>().First(t => t.name == "close_btn").gameObject));
                // Two seconds let the switch request reach the server.
                PlayerLoop.Run(2f);
                Dictionary<string, string> sent;
                lock (all)
                {
                    // The first apns_switch sent after the recorded count.
                    sent = all.Skip(before).FirstOrDefault(r => r["command"] == "apns_switch");
                }
                Assert.NotNull(sent);
                // key0 is the type and key1 is the new state, 0 for off.
                Assert.Equal(on.ToString(), sent["key0"]);
                Assert.Equal("0", sent["key1"]);
                // kept: opened again, the row shows the switch off
                m_game.Close("NotificationSet");
                // Reopened so the rows are rebuilt from what the game now holds.
                window = m_game.Open("NotificationSet");
                // The row is found by exact name: Util.AddParam(on) gives the same prefix the rows
                // carry, followed by "notification_list_item".
                item = window.GetComponentsInChildren<Transform>().First(t => t.name == Util.AddParam(on) + "notification_list_item");
                // The off button now shows selected, so the change was kept.
                Assert.True(item.GetComponentsInChildren<Transform>().First(t => t.name == "close_btn").Find("tab_selected_bg").gameObject.activeSelf);
            }
            finally
            {
                m_game.Close("NotificationSet");
                // Restores the saved login table through PutBack, so later tests get the served
                // switches again.
                m_game.PutBack("svr_login", login);
            }
        }

        // AMeau (the debug start menu over Meau's settings): after login it offers the way back, shows the quick-login uid
        // kept in the config and which account path the next start takes; its custom json button shows the player's
        // custom_avatar on its label (the served player has none); its return button closes it.
        [Fact]
        public void AMeauShowsTheStartPathFromTheConfig()
        {
            // AMeau is opened directly, after login.
            GameObject window = m_game.Open("AMeau");
            try
            {
                Assert.NotNull(window);
                // Inactive objects are included so the return button's own active flag can be
                // checked.
                Transform[] all_trans = window.GetComponentsInChildren<Transform>(true);
                // The return button is active because the game has already logged in.
                Assert.True(all_trans.First(t => t.name == "return_btn").gameObject.activeSelf);
                // The quick-login uid kept in the config.
                int uid = ConfigUtil.GetIntField(ConfigType.QUICK_LOGIN_KEY);
                UIInput input = all_trans.First(t => t.name == "login_uid_input").GetComponent<UIInput>();
                // The uid input starts with the kept uid as a decimal string.
                Assert.Equal(uid.ToString(), input.value);
                // The status text depends on the config: IS_ACCOUNT_REPLACE gives the first text
                // whatever else is set; otherwise USE_QUICK_LOGIN off gives the second text, and
                // on gives the third text followed by the uid. All three are compared exactly as
                // written.
                string path = ConfigUtil.GetField(ConfigType.IS_ACCOUNT_REPLACE).b ? "当前使用新账号"
                    : !ConfigUtil.GetField(ConfigType.USE_QUICK_LOGIN).b ? "当前走正常账号流程" : "当前使用UID ：" + uid;
                // The status label is found by object name among AMeau's labels.
                Assert.Equal(path, Program.Labels("AMeau_uiwindow").First(l => l.name == "load_status_info_lb").text);
                // The custom json button reads the player's custom_avatar and writes the outcome
                // on its label.
                MsgManager.Broadcast(MsgHelper.Action("AMeau", "action_custom_json_btn"), new Hashtable());
                // Two frames are enough for the label to update.
                PlayerLoop.RunFrames(2);
                // The served player has no custom_avatar field, so the label shows the
                // missing-field message.
                Assert.Equal("svr_player has not field custom_avatar", Program.Labels("AMeau_uiwindow").First(l => l.name == "custom_json_lb").text);

                // Return must close AMeau by itself; the finally block closes it otherwise.
                MsgManager.Broadcast(MsgHelper.Action("AMeau", "action_return_btn"), new Hashtable());
                // Ten frames let the close finish.
                PlayerLoop.RunFrames(10);
                Assert.False(Program.IsOpen("AMeau_uiwindow"));
            }
            finally
            {
                m_game.Close("AMeau");
            }
        }

        // WebPageHelp, opened as a mail's help link opens it (no status: the help page), loads the help address with the
        // player's base parameters in the UniWebView stand-in.
        [Fact]
        public void WebPageHelpLoadsTheHelpPageWithThePlayersParameters()
        {
            // Opened by broadcast with an empty table. Without a status it opens the help page.
            MsgManager.Broadcast(MsgHelper.Action("WebPageHelp", "action_open"), new Hashtable());
            try
            {
                // Waits up to ten seconds for the help window to open.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("WebPageHelp_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // The help page's title label reads "Help".
                Assert.Equal("Help", Label("WebPageHelp_uiwindow", "window_top_root/title_desc"));
                UniWebView web = GameObject.Find("WebPageHelp_uiwindow").GetComponentInChildren<UniWebView>();
                // The address must start with the help address followed directly by the time
                // parameter.
                Assert.StartsWith(Const.s_help_url + "time=", web.url);
                // The uid is appended as "&uid=" followed by the player's id.
                Assert.Contains("&uid=" + UserData.GetUserId(), web.url);
            }
            finally
            {
                m_game.Close("WebPageHelp");
            }
        }

        // Account, opened as a mail's account link opens it, asks the account service for the account's status: never
        // bound, it shows the account page. Its create button opens AccountInput's register page, whose mail check refuses
        // a bad address typed before anything is sent; its help opens AccountPop's tips page. The register button sends
        // what is typed on its own page (the other pages hold inputs of the same names); the tips' OK (the callback named
        // on AccountInput as it closed) closes the pop and Account.
        [Fact]
        public void AccountShowsTheServedStatusAndItsInputChecksTheMail()
        {
            // Recorded before the open, so the status request can be found among later requests.
            int before = m_game.Server.Requests.Count;
            MsgManager.Broadcast(MsgHelper.Action("Account", "action_open"), new Hashtable());
            try
            {
                // Waits for the window and for its account text, which appear once the status
                // answer has come back, up to fifteen seconds.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Account_uiwindow") && Label("Account_uiwindow", "account_desc") != null, 15f));
                PlayerLoop.RunFrames(5);
                // The list is copied with ToList before it is searched, and only requests after
                // the recorded count are checked.
                Assert.Contains(m_game.Server.Requests.ToList().Skip(before), r => r["command"] == "check_account_status");
                Assert.Equal("Account", Label("Account_uiwindow", "window_title_desc"));
                // The never-bound status shows text that starts "Your game is not bound".
                Assert.StartsWith("Your game is not bound", Label("Account_uiwindow", "account_desc"));

                // Create opens AccountInput on its register page.
                MsgManager.Broadcast(MsgHelper.Action("Account", "action_create_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AccountInput_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal("Register Account", Label("AccountInput_uiwindow", "window_title_desc"));
                // Inputs are found under regist_page, because the other pages hold inputs with the
                // same names.
                Transform page = GameObject.Find("AccountInput_uiwindow").transform.Find("regist_page");
                // A mail with no "@" is what the check must refuse.
                Type(page.Find("regist_mail_input_root/mail_input"), "aldric");
                // Both password fields hold the same value, so only the mail can fail the check.
                Type(page.Find("regist_password_input_root/password_input"), "keep1234");
                Type(page.Find("password_enter_input_root/password_enter_input"), "keep1234");
                // The register button lives under the page's can-create tab status.
                Transform regist = page.Find("create_btn_tab_group/can_create_tab_status/regist_btn");
                // The typed fields must have turned the register button on.
                Assert.True(regist.gameObject.activeInHierarchy);
                // Count taken just before the click, so both register checks look only at requests
                // sent from here on.
                int sent = m_game.Server.Requests.Count;
                Assert.True(UICamera.Click(regist.gameObject));
                // The mail check answers with Error.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // The refusal message is compared exactly as shown.
                Assert.Equal("Please enter a valid email address.", Label("Error_uiwindow", "normal_desc"));
                // Nothing named register was sent for the bad address.
                Assert.DoesNotContain(m_game.Server.Requests.ToList().Skip(sent), r => r["command"] == "register");
                // Error is closed before the help button is used.
                m_game.Close("Error");

                // The help action opens AccountPop.
                MsgManager.Broadcast(MsgHelper.Action("AccountInput", "action_help_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AccountPop_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // AccountPop's title reads "Help" for the tips page.
                Assert.Equal("Help", Label("AccountPop_uiwindow", "window_title_desc"));
                // The tips page's enter button reads "Contact Support".
                Assert.Equal("Contact Support", Label("AccountPop_uiwindow", "enter_btn/desc"));
                // the switch button's question shows on the chose page alone: the tips page's texts go with their page
                MsgManager.Broadcast(MsgHelper.Action("Account", "action_change_account_btn"), new Hashtable());
                // Five frames let AccountPop switch to the chose page.
                PlayerLoop.RunFrames(5);
                Assert.Equal("Switch Account", Label("AccountPop_uiwindow", "window_title_desc"));
                // Null here means the tips page's labels are not found once the chose page shows.
                Assert.Null(Label("AccountPop_uiwindow", "tips_desc"));
                Assert.Null(Label("AccountPop_uiwindow", "enter_btn/desc"));
                // AccountPop is closed before registering again.
                m_game.Close("AccountPop");

                // a valid address is registered with the account service (the native crypt_compress keeps it) and
                // AccountPop shows the service's answer
                Type(page.Find("regist_mail_input_root/mail_input"), "aldric@example.com");
                // The same register button is clicked again, now with a valid mail.
                Assert.True(UICamera.Click(regist.gameObject));
                // A successful register closes AccountInput and leaves AccountPop open.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AccountPop_uiwindow") && !Program.IsOpen("AccountInput_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // key0 of the register request is the typed mail.
                Assert.Contains(m_game.Server.Requests.ToList().Skip(sent), r => r["command"] == "register" && r["key0"] == "aldric@example.com");
                // The tips text carries the mail it was sent to.
                Assert.Equal("A mail was sent to aldric@example.com.", Label("AccountPop_uiwindow", "tips_desc"));
                // GameObject.Find with a path finds the tips page's enter button.
                Assert.True(UICamera.Click(GameObject.Find("AccountPop_uiwindow/tips_page/enter_btn")));
                // OK closes both the pop and Account.
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("AccountPop_uiwindow") && !Program.IsOpen("Account_uiwindow"), 10f));
            }
            finally
            {
                // Cleared first, so whatever the service kept for the registered mail does not
                // stay with the served player.
                AccountUtil.ClearAccount();     // the served player has no account
                // Closes run from the top window down, and each one runs whether or not its window
                // opened.
                m_game.Close("Error");
                m_game.Close("AccountPop");
                m_game.Close("AccountInput");
                m_game.Close("Account");
            }
        }

        // Account's multi-device button opens AccountPop's multi-device page, which lists the served tips (doc_account) numbered
        [Fact]
        public void AccountsMultiDevicePageListsItsNumberedTips()
        {
            // Account is opened by broadcast, as a mail's account link opens it.
            MsgManager.Broadcast(MsgHelper.Action("Account", "action_open"), new Hashtable());
            try
            {
                // Waits only for the window: the multi-device page does not need the status text.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Account_uiwindow"), 15f));
                MsgManager.Broadcast(MsgHelper.Action("Account", "action_multidevice_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AccountPop_uiwindow"), 10f));
                // Five frames let the page fill its tips.
                PlayerLoop.RunFrames(5);
                // The index labels read 1, 2 and 3, in hierarchy order.
                Assert.Equal(new[] { "1", "2", "3" }, Program.Labels("AccountPop_uiwindow").Where(l => l.name == "index_desc").Select(l => l.text));
                // ElementAt(1) is the second tip's text.
                Assert.StartsWith("On the other device", Program.Labels("AccountPop_uiwindow").Where(l => l.name == "index_tips_desc").ElementAt(1).text);
            }
            finally
            {
                // The pop is closed before Account, top window first.
                m_game.Close("AccountPop");
                m_game.Close("Account");
            }
        }

        // An account whose login has run out (op_account_status 3: its password changed elsewhere): Account asks for its
        // status, and the Error that opens on it reloads the game at its ok; the game logs in again into Main.
        [Fact]
        public void AnAccountWhoseLoginRanOutReloadsTheGameIntoMain()
        {
            // Saved so the served status can be put back.
            JsonNode status = m_game.Server.GetTable("op_account_status");
            // Status 3 marks the login as run out.
            m_game.Server.PutTable("op_account_status", JsonNode.Parse("{\"status\": 3}"));
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Account", "action_open"), new Hashtable());
                // Opening Account asks for the status, and status 3 opens Error.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 15f));
                // Five frames let Error set up its button.
                PlayerLoop.RunFrames(5);
                // m_game.Requests is given the "init" command and the ok press. A non-empty result
                // is the test's evidence that the ok started the login again.
                Assert.NotEmpty(m_game.Requests("init", () => MsgManager.Broadcast(MsgHelper.Action("Error", "action_ok_btn"), new Hashtable())));
                // The reload must end on Main.
                Assert.True(m_game.WaitForMain());
            }
            finally
            {
                // Restored before the closes, so nothing reopens on status 3.
                m_game.Server.PutTable("op_account_status", status);
                // Error and Account are closed even if the reload never happened.
                m_game.Close("Error");
                m_game.Close("Account");
            }
        }

        // A server error of 50000-59999 (al_recommend_get answered 50001) opens Error (DataRefreshCtl) with the reload as its
        // one button's callback: the button closes Error and reloads the game, which logs in again into Main.
        [Fact]
        public void AServerErrorsButtonReloadsTheGameIntoMain()
        {
            // Errors maps a command to the code the server answers it with. 50001 falls in the
            // 50000 to 59999 range the existing comment describes.
            m_game.Server.Errors["al_recommend_get"] = 50001;
            try
            {
                // Opening the recommend window sends al_recommend_get.
                MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_open"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 15f));
                // Removed as soon as Error opens, so the reload's own requests are answered
                // normally.
                m_game.Server.Errors.Remove("al_recommend_get");
                PlayerLoop.RunFrames(5);
                // The one-button tab's center button is clicked inside the init capture. A
                // non-empty result shows the press started the login.
                Assert.NotEmpty(m_game.Requests("init", () => Assert.True(UICamera.Click(GameObject.Find("Error_uiwindow/error_tab_root/normal_tab/one_button_tab/center_btn")))));
                // The reload must end on Main.
                Assert.True(m_game.WaitForMain());
            }
            finally
            {
                // Removed again in case a failure came before the removal above.
                m_game.Server.Errors.Remove("al_recommend_get");
                m_game.Close("Error");
            }
        }

        // No sign-in succeeds: the account service refuses a login (AccountInput's login page, confirmed on AccountPop's
        // warning) as an unknown account, so Error shows why and the game keeps its player, no account kept and no
        // reload; a bind to that account (the binding page, confirmed on the chose page) is refused the same way.
        [Fact]
        public void TheAccountServiceRefusesALoginAndABind()
        {
            MsgManager.Broadcast(MsgHelper.Action("Account", "action_open"), new Hashtable());
            try
            {
                // Waits for the status text so Account has its answer before its buttons are used.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Account_uiwindow") && Label("Account_uiwindow", "account_desc") != null, 15f));
                // The login and binding pages share their layout, with node names built from the
                // page name.
                foreach (string page in new[] { "login", "binding" })
                {
                    // Login and bind use different Account buttons.
                    MsgManager.Broadcast(MsgHelper.Action("Account", page == "login" ? "action_login_btn" : "action_bind_btn"), new Hashtable());
                    Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AccountInput_uiwindow"), 10f));
                    PlayerLoop.RunFrames(5);
                    // For example, the login page is login_page, with
                    // login_mail_input_root/mail_input and
                    // login_tab_group/can_login_tab_status/login_btn.
                    Transform form = GameObject.Find("AccountInput_uiwindow").transform.Find(page + "_page");
                    Type(form.Find(page + "_mail_input_root/mail_input"), "aldric@example.com");
                    // A mail and password are typed on the page in use.
                    Type(form.Find(page + "_password_input_root/password_input"), "keep1234");
                    // The page's own button under its can tab status.
                    Assert.True(UICamera.Click(form.Find(page + "_tab_group/can_" + page + "_tab_status/" + page + "_btn").gameObject));
                    // Both pages ask for confirmation on AccountPop.
                    Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AccountPop_uiwindow"), 10f));
                    PlayerLoop.RunFrames(5);
                    // Login is confirmed with the warning page's left button, and bind with the
                    // chose page's right button.
                    string confirm = page == "login" ? "warning_page/left_btn" : "chose_page/btn_tab_group/unload_status/right_btn";
                    // Captures the login or binding_product requests sent by the confirming click.
                    List<Dictionary<string, string>> sent = m_game.Requests(page == "login" ? "login" : "binding_product",
                        () => UICamera.Click(GameObject.Find("AccountPop_uiwindow").transform.Find(confirm).gameObject));
                    // The captured request carries the typed mail in key0.
                    Assert.Contains(sent, r => r["key0"] == "aldric@example.com");
                    // The refusal opens Error.
                    Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                    PlayerLoop.RunFrames(5);
                    // Each refusal has its own message.
                    Assert.Equal(page == "login" ? "No account matches this email and password." : "The account could not be bound.",
                        Label("Error_uiwindow", "normal_desc"));
                    // No account is kept after either refusal.
                    Assert.False(AccountUtil.HaveAccount());
                    // Account stays open: the refusal causes no reload.
                    Assert.True(Program.IsOpen("Account_uiwindow"));
                    m_game.Close("Error");
                    m_game.Close("AccountPop");
                    // The three windows are closed each turn, so the binding turn starts from
                    // Account alone.
                    m_game.Close("AccountInput");
                }
            }
            finally
            {
                AccountUtil.ClearAccount();
                m_game.Close("Error");
                m_game.Close("AccountPop");
                m_game.Close("AccountInput");
                m_game.Close("Account");
                // Waits for Main without asserting, as cleanup after a possible failure.
                m_game.WaitForMain();
            }
        }

        // The world button switches the scene under the Cloud (MdUtil): the cloud covers the switch, the city scene is
        // closed, and the cloud goes once the world map and Main have opened; back to the city the same way.
        // A login whose account is unknown (init answered 1004) opens AccountInput's switch page before the login is over;
        // a sign-in there refused by the account service (40019) shows why in Error, from the loading texts
        [Fact]
        public void ASignInRefusedBeforeTheLoginIsOverShowsWhy()
        {
            // Answers init with 1004, so the reload's login meets an unknown account.
            m_game.Server.Errors["init"] = 1004;
            try
            {
                // The system reload starts the login over.
                MsgManager.Broadcast(MsgHelper.Action("system", "reload"));
                // AccountInput must open while the login is still not over. Sixty seconds allows
                // for the reload.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AccountInput_uiwindow") && !DataManager.LoginOver, 60f));
                // Removed once AccountInput shows, so the login can finish later.
                m_game.Server.Errors.Remove("init");
                PlayerLoop.RunFrames(5);
                // The switch page's inputs are found under change_page.
                Transform page = GameObject.Find("AccountInput_uiwindow").transform.Find("change_page");
                Type(page.Find("change_mail_input_root/mail_input"), "aldric@example.com");
                Type(page.Find("change_password_input_root/password_input"), "keep1234");
                // The change login button under the page's can-change tab status.
                Assert.True(UICamera.Click(page.Find("change_login_tab_group/can_change_tab_status/change_login_btn").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // The refusal message is compared exactly as shown.
                Assert.Equal("No account matches this email and password.", Label("Error_uiwindow", "normal_desc"));
            }
            finally
            {
                // Removed again in case a failure came first.
                m_game.Server.Errors.Remove("init");
                m_game.Close("Error");
                AccountUtil.ClearAccount();     // the switch is given up: the login goes on with the served player
                m_game.Close("AccountInput");
                // WaitForMain is asserted: giving up the switch must let the login finish on Main.
                Assert.True(m_game.WaitForMain());
            }
        }

        [Fact]
        public void TheCloudCoversTheSwitchToTheWorldMapAndBack()
        {
            // The world button's action is broadcast on MainMetro.
            MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_world_map_btn"), new Hashtable());
            try
            {
                // The Cloud opens first to cover the switch.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Cloud_uiwindow"), 10f));
                // The current scene already reads WorldMap while the Cloud is up.
                Assert.Equal("WorldMap", SceneManager.GetCurScene());
                // Up to thirty seconds for the world map to finish and the Cloud to go.
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("Cloud_uiwindow"), 30f));
                // The world map's root object is active.
                Assert.True(GameObject.Find("WorldMap_scene") != null);
                // The city scene is either gone or not active.
                Assert.True(GameObject.Find("FreeMap_scene") == null || !GameObject.Find("FreeMap_scene").activeInHierarchy);
                // Main is open over the world map.
                Assert.True(Program.IsOpen("Main_uiwindow"));
            }
            finally
            {
                // Switching back always runs, so later tests start in the city.
                MdUtil.SwitchToMainScene();
                PlayerLoop.RunUntil(() => Program.IsOpen("Cloud_uiwindow"), 10f);
                // Waits for the city scene, Main, and the Cloud gone, up to thirty seconds.
                PlayerLoop.RunUntil(() => SceneManager.GetCurScene() == "FreeMap" && Program.IsOpen("Main_uiwindow") && !Program.IsOpen("Cloud_uiwindow"), 30f);
                // Sixty frames let the city settle.
                PlayerLoop.RunFrames(60);
            }
            // Checked after finally: the scene is the city again.
            Assert.Equal("FreeMap", SceneManager.GetCurScene());
        }

        // The main screen's resource bar: its items are named "[<resource id>]resouce_item"; a tap on the food opens
        // Resource on food (MainCtl reads the id in the brackets). The bar shows again after a trip to the world map
        // (whose full-screen button, switched with its normal one, hid Main's parts beside it).
        [Fact]
        public void MainResourceItemTappedOpensResourceOnIt()
        {
            // First a trip to the world map, after which the existing comment says the bar must
            // show again.
            MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_world_map_btn"), new Hashtable());
            Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetCurScene() == "WorldMap" && GameObject.Find("WorldMap_scene") != null, 20f));
            // Thirty frames on the world map before switching back.
            PlayerLoop.RunFrames(30);
            MdUtil.SwitchToMainScene();
            // Waits for the city, Main, and the Cloud gone before reading the bar.
            Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetCurScene() == "FreeMap" && Program.IsOpen("Main_uiwindow") && !Program.IsOpen("Cloud_uiwindow"), 20f));
            // Sixty frames let Main show its parts again.
            PlayerLoop.RunFrames(60);
            // Single throws unless exactly one item is named "[1]resouce_item", with the spelling
            // as written.
            Transform food = GameObject.Find("Main_uiwindow").GetComponentsInChildren<Transform>().Single(t => t.name == "[1]resouce_item");
            // An empty label would mean the bar was not filled after the trip.
            Assert.NotEqual("", food.GetComponent<UILabel>().text);
            try
            {
                // A real click on the food item.
                Assert.True(UICamera.Click(food.gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Resource_uiwindow"), 10f));
                // The click must open Resource and not RewardDialog.
                Assert.False(Program.IsOpen("RewardDialog_uiwindow"));
            }
            finally
            {
                // Only Resource is closed; Main stays open for the next test.
                m_game.Close("Resource");
            }
        }
    }
}
