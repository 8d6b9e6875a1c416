/*
 * Drives the running game through its quest, task, bounty, guide, lottery, mail and event windows,
 * and checks both what they show and which requests they send to the server. Each test opens a
 * window through the shared GameFixture or by broadcasting a button's action name through
 * MsgManager. It then steps frames with PlayerLoop until a condition holds or a time bound runs
 * out, and reads labels by name from the live hierarchy. Requests are checked either by
 * remembering the length of m_game.Server.Requests and scanning past that index, or through
 * m_game.Requests wrapped around an action. The fixture and its server serve every test in the
 * collection, so each test saves the tables it changes, then closes its windows, restores the
 * tables and leaves any alliance it joined in a finally block.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GamePlayer;
using UnityEngine;
using GameServer = GameServerStandIn.GameServer;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests in the xUnit collection named Game share one GameFixture and do not run in parallel
    /// with each other. A window left open, a table left changed or an alliance left joined is
    /// therefore what the next test in the collection starts from.
    /// </summary>
    [Collection("Game")]
    public class QuestEventTests
    {
        /// <summary>
        /// The collection's fixture, injected by xUnit through the constructor. It opens and closes
        /// windows by name, reloads the game and exposes the server, whose tables and request log
        /// the tests read and change.
        /// </summary>
        readonly GameFixture m_game;

        public QuestEventTests(GameFixture game)
        {
            m_game = game;
        }

        // the texts of the labels of that name that show (active in the hierarchy) under a window
        static string[] Shown(string window, string name)
        {
            // GameObject.Find only sees active objects, so the named window must be open and
            // active in the scene. GetComponentsInChildren without its includeInactive flag skips
            // every label under an inactive branch, so an empty result means no label of that name
            // shows. Results come in depth-first hierarchy order, which lets SequenceEqual checks
            // also check the order of rows.
            return GameObject.Find(window).GetComponentsInChildren<UILabel>().Where(l => l.name == name).Select(l => l.text).ToArray();
        }

        // Event's parameters for an event's detail page (the event type's) on one of its tabs
        static Hashtable EventDetail(FEType type, EVENT_TAB_STATUS tab)
        {
            // Each call builds a fresh Hashtable, so one test's changes cannot reach another. The
            // page and tab go in as their enum values, while the event type goes in as its int
            // value.
            Hashtable param = new Hashtable();
            param.Add("page_state", EVENT_PAGE.EVENT_DETAIL_PAGE);
            param.Add("event_type", (int)type);
            param.Add("top", true);
            param.Add("tab_state", tab);
            return param;
        }

        /// <summary>
        /// Searches the root and every descendant, inactive ones included because of the true flag,
        /// in depth-first order, and returns the first whose name matches, or null when none does.
        /// The root itself is among the candidates, and many rows hold parts with the same names.
        /// Callers that need one row's part therefore find the row first and then search within it.
        /// </summary>
        static GameObject Child(GameObject root, string name)
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            {
                if (t.name == name)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        // DataRefreshCtl opens GuideWarning while the city changes age, with the served text (doc_err_info 10136)
        // and FreeMap's callback; its continue button runs the callback and closes it
        [Fact]
        public void GuideWarningShowsTheAgeChangeTextAndContinues()
        {
            Hashtable param = new Hashtable();
            param.Add("layer", true);
            // The text is taken from the served doc_err_info entry 10136 with both age names
            // passed in one string joined by &. Both names must appear in the caption asserted
            // below for the test to pass.
            param.Add("text", DocmData.GetErrorDesc(10136, "Bronze Age&Iron Age"));
            // The callback is given as a message address on FreeMap. The only proof that
            // GuideWarning ran it is the AgeEffect window that the later wait requires.
            param.Add("call_back", MsgHelper.Action("FreeMap", "action_age_change"));
            GameObject window = m_game.Open("GuideWarning", param);
            try
            {
                Assert.NotNull(window);
                // Child finds the label even in an inactive branch, so this checks the caption's
                // text, not whether it shows.
                Assert.Equal("Your city grows from the Bronze Age into the Iron Age.", Child(window, "new_hand_desc").GetComponent<UILabel>().text);
                // The continue button's handler is reached by broadcasting its action name with an
                // empty Hashtable, not by a click, so the button's position and collider play no
                // part here.
                MsgManager.Broadcast(MsgHelper.Action("GuideWarning", "action_continue_btn"), new Hashtable());
                // RunUntil steps the game's frames until the predicate holds or the seconds run
                // out. Asserting its result turns a wait that never ends into a failed test rather
                // than a hang.
                Assert.True(PlayerLoop.RunUntil(() => !window.activeSelf, 10f));
                // the callback runs the city's age change to its end: the camera's zoom, age_upgrade, then AgeEffect
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AgeEffect_uiwindow") && !Program.IsOpen("Mask_uiwindow"), 20f));
            }
            finally
            {
                // The windows are closed in finally so that a failed assertion does not leave them
                // open for the next test of the collection.
                m_game.Close("GuideWarning");
                m_game.Close("AgeEffect");
            }
        }

        // Main's bounty button opens Bounty (open: game_func_open 2, svr_bounty): 4 stars passed the first stage (3),
        // so the next is 6, and it ends within a week; a goal shows its current stage's target (the second, 100,000) and
        // its progress; the detail button shows all the stars
        [Fact]
        public void BountyShowsTheStageReachedAndTheGoalsCurrentTarget()
        {
            // Bounty is opened through Main's own button action, so the path the player takes is
            // the one under test. Main's handler runs before Bounty exists.
            MsgManager.Broadcast(MsgHelper.Action("Main", "action_bounty_info_btn"), new Hashtable());
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Bounty_uiwindow"), 10f));
            // Five more frames after Bounty opens let it fill its labels before they are read.
            PlayerLoop.RunFrames(5);
            try
            {
                // All label texts are read once into an array. Contains compares whole strings, so
                // "4/6" must be a label's entire text, not part of one.
                string[] labels = Program.Labels("Bounty_uiwindow").Select(l => l.text).ToArray();
                Assert.Contains("4/6", labels);
                // Single requires exactly one shown end-time label. The pattern accepts only 0 to
                // 6 whole days before a two-digit clock, so "Ends in 3d 04:05:06" passes, while
                // "Ends in 7d 00:00:00" or any extra text fails.
                Assert.Matches(@"^Ends in [0-6]d \d\d:\d\d:\d\d$", Shown("Bounty_uiwindow", "bounty_end_time_desc").Single());
                Assert.Contains("Stockpile", labels);
                Assert.Contains("Hold 100,000 resources in your city.", labels);
                Assert.Contains("60,000/100,000", labels);
                // The detail page replaces the main page in the same window, so the checks that
                // follow read Bounty_uiwindow again rather than another window.
                MsgManager.Broadcast(MsgHelper.Action("Bounty", "action_bounty_info_root"), new Hashtable());
                // Waits until a label named bounty_star_num_desc reads 9, the last stage on the
                // bar checked below. This shows the detail has filled before the stage labels are
                // compared.
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("Bounty_uiwindow").Any(l => l.name == "bounty_star_num_desc" && l.text == "9"), 10f));
                // the stars of each stage on the detail's progress bar; the main page's goals are gone with their page
                Assert.Equal(new[] { "(3)", "(6)", "(9)" }, Shown("Bounty_uiwindow", "label_desc"));
                Assert.DoesNotContain("Stockpile", Shown("Bounty_uiwindow", "name_desc"));
                // The model's m_finish flag stays false with 4 of the 9 stars, in line with what
                // the page shows.
                Assert.False(BountyModel.GetBountyDetail().m_finish);
            }
            finally
            {
                m_game.Close("Bounty");
            }
        }

        // PopTipsHelper opens BountyReward for a bounty stage reached (page 1) with that stage's served reward; its
        // check button closes it and opens Bounty
        [Fact]
        public void BountyRewardShowsTheStageReachedAndLeadsToTheBounty()
        {
            // The brief reuses the live bounty's current stars, total stars and star list, so
            // BountyReward sees the same numbers as Bounty.
            BountyDetail bounty = BountyModel.GetBountyDetail();
            BountyBrief brief = new BountyBrief();
            brief.m_cur_star = bounty.m_cur_star;
            brief.m_total_star = bounty.m_total_star;
            brief.m_star_list = bounty.m_star_list;
            // The stage is fixed at 1 and paired with element 0 of m_reward_list. That element is
            // the reward the window must show as "Gems x50".
            brief.m_cur_stage = 1;
            brief.m_reward_list = bounty.m_reward_list[0];
            Hashtable param = new Hashtable();
            param.Add("page_state", 1);
            param.Add("bounty_brief", brief);
            GameObject window = m_game.Open("BountyReward", param);
            try
            {
                Assert.NotNull(window);
                string[] labels = Program.Labels("BountyReward_uiwindow").Select(l => l.text).ToArray();
                Assert.Contains("Stage 1 reached!", labels);
                Assert.Contains("Gems x50", labels);
                Hashtable click = new Hashtable();
                // The check button's handler is given the clicked button under "button". Here the
                // window's own transform is passed as that button.
                click.Add("button", window.transform);
                MsgManager.Broadcast(MsgHelper.Action("BountyReward", "action_check_bounty_btn"), click);
                // Bounty must be both registered as open and active in the scene. IsOpen alone
                // would also accept a window that is still hidden.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Bounty_uiwindow") && GameObject.Find("Bounty_uiwindow").activeSelf, 10f));
            }
            finally
            {
                m_game.Close("BountyReward");
                m_game.Close("Bounty");
            }
        }

        // the first login's news (svr_news, sent once): a finished task pops TaskEncourage, the bounty's node reached
        // BountyReward, the rating switch Rate with its gems; served again, a login pops each once, the next login none
        [Fact]
        public void TheFirstLoginsNewsPopTheirWindowsOnce()
        {
            try
            {
                // svr_news is read fresh from tables/svr_news.json in the server's data directory
                // and put on the server before the reload, so the reload's login carries it. No
                // saved copy is put back afterwards.
                m_game.Server.PutTable("svr_news", JsonNode.Parse(File.ReadAllText(Path.Combine(m_game.Server.DataDir, "tables", "svr_news.json"))));
                m_game.Reload();
                // Waits on the encourage text as well as the window, because the window can be
                // open before its label is filled. Fifteen seconds covers the reload and the
                // login.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("TaskEncourage_uiwindow") && Shown("TaskEncourage_uiwindow", "task_encourage_desc").Length > 0, 15f));
                Assert.Equal(new[] { "Your army grows." }, Shown("TaskEncourage_uiwindow", "task_encourage_desc"));
                // Each pop is closed by a real click on its close or ok button, found by path. The
                // next window is only waited for after that, so these waits also check the chain's
                // order: TaskEncourage, then BountyReward, then Rate.
                Assert.True(UICamera.Click(GameObject.Find("TaskEncourage_uiwindow/ok_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("BountyReward_uiwindow"), 15f));
                // Exactly two name_desc labels must show, in hierarchy order: the reward first,
                // then the goal's name.
                Assert.Equal(new[] { "Gems x10", "Stockpile" }, Shown("BountyReward_uiwindow", "name_desc"));
                Assert.True(UICamera.Click(GameObject.Find("BountyReward_uiwindow/close_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Rate_uiwindow"), 15f));
                // Rate's gems are checked by the icon's sprite name. Child finds the icon even
                // when it is hidden, so only the sprite is checked here, not whether the icon
                // shows.
                Assert.Equal("100gems", Child(GameObject.Find("Rate_uiwindow"), "gem_icon").GetComponent<UISprite>().spriteName);
                Assert.True(UICamera.Click(GameObject.Find("Rate_uiwindow/close_btn")));
                m_game.Close("CastleReward");

                // The second reload is given a fixed five seconds rather than a RunUntil, because
                // the test needs windows to stay absent, and no condition marks when that is
                // settled.
                m_game.Reload();
                PlayerLoop.Run(5f);
                Assert.False(Program.IsOpen("TaskEncourage_uiwindow") || Program.IsOpen("BountyReward_uiwindow") || Program.IsOpen("Rate_uiwindow"));
            }
            finally
            {
                // Every window the chain may have opened is closed by name, so a failure part way
                // through still closes the rest.
                foreach (string window in new[] { "TaskEncourage", "BountyReward", "Rate", "CastleReward" })
                {
                    m_game.Close(window);
                }
            }
        }

        // New Game, on AccountInput's change page (where a login whose account is gone lands), confirmed in AccountPop: the
        // login starts again with init key4=1, answered with a player whose guide is not done, so NewHandGuide leads him
        // through stage 2, the Academy's (op_guide guid_config, captions from doc_guide): a tap on the guide's tap area over
        // the Academy opens its pop, one over the pop's Research button opens Research; the last step's ok sends
        // guide_finish_stage, the guide closes and Research, open on the Academy, turns to its list page with nothing thrown
        [Fact]
        public void ANewGameRunsTheNewHandGuideToItsEnd()
        {
            // The served login table is saved before anything changes it. The finally puts this
            // copy back and reloads, so later tests meet the served player again, whose guide is
            // done.
            JsonNode login = m_game.Server.GetTable("svr_login");
            List<string> thrown = new List<string>();
            // The handler keeps the text of each logged exception only. It is attached after the
            // guide's first caption shows, so exceptions during the failed login and the reload
            // are not counted against the guide.
            Application.LogCallback on_log = (text, stack, type) => { if (type == LogType.Exception) lock (thrown) thrown.Add(text); };
            try
            {
                // With this error set, the server answers init with 1004. The reload broadcast
                // next then has to end on AccountInput, which the 60 s wait requires.
                m_game.Server.Errors["init"] = 1004;
                MsgManager.Broadcast(MsgHelper.Action("system", "reload"));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AccountInput_uiwindow"), 60f));
                // The error is cleared before New Game so that the next init, the one this test
                // checks, gets a normal answer.
                m_game.Server.Errors.Remove("init");
                MsgManager.Broadcast(MsgHelper.Action("AccountInput", "action_new_game_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AccountPop_uiwindow"), 10f));
                // Requests gathers the init requests sent while AccountPop's left button action
                // runs, within 10 s. Assert.Single then requires exactly one, whose key4 must be
                // "1".
                List<Dictionary<string, string>> init = m_game.Requests("init", () => MsgManager.Broadcast(MsgHelper.Action("AccountPop", "action_left_btn"), new Hashtable()), 10f);
                Assert.Equal("1", Assert.Single(init)["key4"]);
                Assert.True(m_game.WaitForMain());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("NewHandGuide_uiwindow") && GameObject.Find("NewHandGuide_uiwindow").activeSelf, 30f));
                GameObject window = GameObject.Find("NewHandGuide_uiwindow");
                UILabel caption = Child(window, "new_hand_desc").GetComponent<UILabel>();
                // Each step's caption is waited for by its exact text before the next click, so
                // every click lands on the step the test means.
                Assert.True(PlayerLoop.RunUntil(() => caption.text == "Your Academy stands. Let us see what it studies.", 10f));
                Application.logMessageReceived += on_log;
                // UICamera.Click's result is asserted, so a click on a target that cannot take it
                // fails at once instead of leaving the guide stuck until a later timeout.
                Assert.True(UICamera.Click(Child(window, "new_hand_caption_next_button")));
                Assert.True(PlayerLoop.RunUntil(() => caption.text == "Tap the Academy to research." && Child(window, "fake_click_button").activeInHierarchy, 10f));
                Assert.True(UICamera.Click(Child(window, "fake_click_button")));
                // The wait needs three things together, because the tap area comes back before the
                // pop has opened: the next caption, BuildingBlockPop open, and the tap area active
                // again.
                Assert.True(PlayerLoop.RunUntil(() => caption.text == "Tap Research to see the techs." && Program.IsOpen("BuildingBlockPop_uiwindow") && Child(window, "fake_click_button").activeInHierarchy, 10f));
                Assert.True(UICamera.Click(Child(window, "fake_click_button")));
                Assert.True(PlayerLoop.RunUntil(() => caption.text == "Well done, my lord!" && Program.IsOpen("Research_uiwindow"), 10f));
                // The ok click runs inside Requests so that the guide_finish_stage request it
                // sends is caught. Its key0 must be "2", the stage this guide runs.
                List<Dictionary<string, string>> finish = m_game.Requests("guide_finish_stage", () => Assert.True(UICamera.Click(Child(window, "new_hand_caption_ok_button"))), 20f);
                Assert.Equal("2", Assert.Single(finish)["key0"]);
                Assert.True(PlayerLoop.RunUntil(() => !window.activeSelf, 20f));
                // The server's stored guide_flag must now be exactly [2]. Each element is
                // serialized with ToJsonString, so a number 2 gives "2", while a string "2" would
                // give "\"2\"" and fail.
                Assert.Equal(new[] { "2" }, m_game.Server.GetTable("svr_login")["guide_flag"].AsArray().Select(n => n.ToJsonString()));
                // Thirty frames let Research turn to its list page. After that, exactly one
                // title_desc label may show, holding the Academy's name.
                PlayerLoop.RunFrames(30);
                Assert.Equal(new[] { "Academy" }, Shown("Research_uiwindow", "title_desc"));
                // The same lock as the handler's guards the list while it is read.
                lock (thrown) Assert.Empty(thrown);
            }
            finally
            {
                // The handler is detached first in finally, so it never outlives the test, whether
                // or not an assertion failed after it was attached.
                Application.logMessageReceived -= on_log;
                m_game.Close("Research");
                // the guide answers the game's requests itself while it runs: the served player comes back with a login
                m_game.Server.Errors.Remove("init");
                m_game.Server.PutTable("svr_login", login);
                m_game.Reload();
            }
            // This runs after the finally and only when the test body passed. It requires that the
            // restored login and reload leave no guide running.
            Assert.False(GuideModel.IsGuideing());
        }

        // the new-hand guide: the served player has done stage 2 (guide_flag), so nothing guides it; a player who has
        // not, and meets its trigger (a building of function 2, the Academy, at level 1), is led by NewHandGuide from the
        // stage's first served step (op_guide guid_config, its caption from doc_guide)
        [Fact]
        public void NewHandGuideLeadsAPlayerThroughAStageNotDone()
        {
            // Preconditions taken from the served login: stage 2 is claimed and finished, and no
            // guide runs. Only guide_flag is changed below.
            Assert.True(GuideModel.IsClaim(2));
            Assert.True(GuideModel.IsFinishWithPlayerData(2));
            Assert.False(GuideModel.IsGuideing());
            JsonNode login = m_game.Server.GetTable("svr_login");
            try
            {
                // DeepClone lets guide_flag be edited without touching the saved login, which the
                // finally puts back as it was.
                JsonNode not_done = login.DeepClone();
                // The new array holds only the number 1, so stage 2 is no longer among the stages
                // the served player has done.
                not_done["guide_flag"] = new JsonArray(1);
                // PutBack brings the changed login to the game. The guide window appearing within
                // 20 s is the proof that the game took it.
                m_game.PutBack("svr_login", not_done);
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("NewHandGuide_uiwindow") && GameObject.Find("NewHandGuide_uiwindow").activeSelf, 20f));
                // Stage index 2 shows that the trigger chose the stage just taken out of
                // guide_flag.
                Assert.Equal(2, GuideModel.GetCurStageIndex());
                UILabel caption = Child(GameObject.Find("NewHandGuide_uiwindow"), "new_hand_desc").GetComponent<UILabel>();
                Assert.True(PlayerLoop.RunUntil(() => caption.text == "Your Academy stands. Let us see what it studies.", 10f));
            }
            finally
            {
                // left mid-stage, the guide answers the game's requests itself: the served player comes back with a login
                m_game.Server.PutTable("svr_login", login);
                // The guide window is closed after the login is put back and before the reload, so
                // the reload starts with no guide window open.
                m_game.Close("NewHandGuide");
                m_game.Reload();
            }
            // Like the first guide test, this runs only when the body passed.
            Assert.False(GuideModel.IsGuideing());
        }

        // a quest's guide button opens QuestGuide for a building under way (type 150), or for one to build (100): it leads
        // through the served steps (op_guide's quest_guide_config), each step's caption from doc_guide, by a tap on the
        // caption's shown button; the last step's closes it
        [Fact]
        public void QuestGuideLeadsThroughItsStepsAndCloses()
        {
            // Each entry pairs a quest_guide_type and id for QuestGuide with the captions it must
            // show, in order. The last caption of each list is the step whose button closes the
            // guide.
            var guides = new[] {
                new { type = 150, id = 2, captions = new[] { "Your builders are at work on this building.", "Speed them up to finish sooner." } },
                new { type = 100, id = 21, captions = new[] { "Open the build list to raise a new building.", "Choose the building and a free place in your city." } } };
            // Each guide gets its own open and its own finally, so a failure in the first one
            // closes QuestGuide before the exception leaves the loop.
            foreach (var guide in guides)
            {
                Hashtable param = new Hashtable();
                param.Add("quest_guide_type", guide.type);
                param.Add("id", guide.id);
                GameObject window = m_game.Open("QuestGuide", param);
                try
                {
                    Assert.NotNull(window);
                    UILabel caption = Child(window, "new_hand_desc").GetComponent<UILabel>();
                    foreach (string text in guide.captions)
                    {
                        // C# gives each foreach pass its own text variable, so the lambda compares
                        // the caption with this step's text and not with the last one.
                        Assert.True(PlayerLoop.RunUntil(() => caption.text == text, 10f));
                        // Exactly one of the next and ok buttons must be active, or Single throws.
                        // The test clicks whichever one shows, so it does not need to know which
                        // step is the last.
                        GameObject button = new[] { "new_hand_caption_next_button", "new_hand_caption_ok_button" }.Select(n => Child(window, n)).Single(b => b.activeInHierarchy);
                        Assert.True(UICamera.Click(button));
                    }
                    // The guide is done when its window's own active flag turns off after the last
                    // step's click.
                    Assert.True(PlayerLoop.RunUntil(() => !window.activeSelf, 10f));
                }
                finally
                {
                    m_game.Close("QuestGuide");
                }
            }
        }

        // Main's mystery gift opens MysteryGift: the served gift's time is over, so it can be collected; the collect
        // button sends mistery_gift_collect
        [Fact]
        public void MysteryGiftCanBeCollectedOnceItsTimeIsOver()
        {
            // svr_time_quest is saved because the collect may change the server's quests. The
            // finally hands it back through PutBack together with all_event_get, the request whose
            // answer brings these tables to the game.
            JsonNode quests = m_game.Server.GetTable("svr_time_quest");
            // the gift comes with the event request's answer after the login, as the trial does
            Assert.True(PlayerLoop.RunUntil(() => UserData.GetMysteryGift().m_is_valid, 15f));
            MsgManager.Broadcast(MsgHelper.Action("Main", "action_mystery_gift_root"), new Hashtable());
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MysteryGift_uiwindow"), 10f));
            // Five frames let MysteryGift choose between its tabs before their flags are read.
            PlayerLoop.RunFrames(5);
            GameObject window = GameObject.Find("MysteryGift_uiwindow");
            try
            {
                // activeSelf compares the tabs' own flags, so these two checks hold even while a
                // parent is still hidden.
                Assert.True(Child(window, "can_collect_tab").activeSelf);
                Assert.False(Child(window, "not_collect_tab").activeSelf);
                // The request log's length is taken just before the action. Skip(before) then
                // looks only at requests sent afterwards, so an earlier collect from another test
                // cannot satisfy the wait.
                int before = m_game.Server.Requests.Count;
                Hashtable param = new Hashtable();
                // Transform.Find walks a path relative to the tab, here straight to its child
                // can_collect_btn, and hands the handler that transform as the clicked button.
                param.Add("button", Child(window, "can_collect_tab").transform.Find("can_collect_btn"));
                MsgManager.Broadcast(MsgHelper.Action("MysteryGift", "action_can_collect_btn"), param);
                Assert.True(PlayerLoop.RunUntil(() => m_game.Server.Requests.Skip(before).Any(r => r["command"] == "mistery_gift_collect"), 10f));
            }
            finally
            {
                m_game.Close("MysteryGift");
                // Putting the quests back through all_event_get restores the gift for later tests.
                m_game.PutBack("svr_time_quest", quests, "all_event_get");
            }
        }

        // the dragon trial comes with the answer to the event request the game sends after the login (all_event_get)
        static bool TrialServed()
        {
            // True once UserData holds a trial, false if none arrives within 15 s. Tests assert it
            // before opening trial windows.
            return PlayerLoop.RunUntil(() => UserData.GetDragonTrial() != null, 15f);
        }

        /// <summary>
        /// Scans only the requests recorded after index before. It is true as soon as one of them
        /// has the given command, and false after 10 s without one.
        /// </summary>
        static bool Sent(GameFixture game, int before, string command)
        {
            return PlayerLoop.RunUntil(() => game.Server.Requests.Skip(before).Any(r => r["command"] == command), 10f);
        }

        // the event building's second button opens RegularsGift: the served trial gift (svr_trial), its reward and
        // the time left (a day from the login); collecting sends trial_gift_collect
        [Fact]
        public void RegularsGiftShowsTheTrialGiftAndCollectsIt()
        {
            // The trial table is saved because collecting changes what the server holds. The
            // finally restores it through all_event_get.
            JsonNode trial = m_game.Server.GetTable("svr_trial");
            // The trial is asserted first so that RegularsGift, opened with an empty Hashtable,
            // finds it already in the game.
            Assert.True(TrialServed());
            GameObject window = m_game.Open("RegularsGift", new Hashtable());
            try
            {
                Assert.NotNull(window);
                // The reward is read from collect_num without waiting, so the window must fill it
                // on opening.
                Assert.Equal("Gems *30", Child(window, "collect_num").GetComponent<UILabel>().text);
                // Two digits each for hours, minutes and seconds. A time of 100 hours or more, or
                // one with a days part, would not match.
                Assert.Matches("^Gone in: \\d\\d:\\d\\d:\\d\\d$", Child(window, "collect_time_desc").GetComponent<UILabel>().text);
                int before = m_game.Server.Requests.Count;
                Hashtable param = new Hashtable();
                // collect_num's transform is passed as the clicked button; the handler is shown to
                // have run only by the trial_gift_collect request.
                param.Add("button", Child(window, "collect_num").transform);
                MsgManager.Broadcast(MsgHelper.Action("RegularsGift", "action_can_collect_btn"), param);
                Assert.True(Sent(m_game, before, "trial_gift_collect"));
            }
            finally
            {
                m_game.Close("RegularsGift");
                m_game.PutBack("svr_trial", trial, "all_event_get");
            }
        }

        // DragonTrial's lucky bag icon opens SmallLuckyBag (common status); a tap on a bag sends trial_lucky_bag_normal,
        // the tapped bag shows the first served reward and another bag the second
        [Fact]
        public void SmallLuckyBagOpensAPickedBag()
        {
            Assert.True(TrialServed());
            Hashtable open = new Hashtable();
            // DragonTrial's collect callback is passed as the address SmallLuckyBag calls back to.
            open.Add("callback", MsgHelper.Action("DragonTrial", "action_lucky_bag_collect_callback"));
            // Saved before the window opens, so PutTrialBack restores the table from before any
            // bag was opened.
            System.Text.Json.Nodes.JsonNode trial = m_game.Server.GetTable("svr_trial");
            GameObject window = m_game.Open("SmallLuckyBag", open);
            try
            {
                Assert.NotNull(window);
                Assert.Equal("Small Lucky Bag", Child(window, "title_desc").GetComponent<UILabel>().text);
                int before = m_game.Server.Requests.Count;
                // Each bag row has its own can_collect_btn, so row 1 is found first by its name
                // built with Util.AddParam, and the button is then searched within that row.
                Assert.True(UICamera.Click(Child(Child(window, Util.AddParam(1) + "reward_item"), "can_collect_btn")));
                Assert.True(Sent(m_game, before, "trial_lucky_bag_normal"));
                // The GameObject overload of Shown returns null while desc is hidden. The wait
                // therefore covers the label turning on as well as its text becoming "5*Gems".
                Assert.True(PlayerLoop.RunUntil(() => Shown(Child(window, Util.AddParam(1) + "reward_item"), "desc") == "5*Gems", 10f));
                // The other two bags are read without waiting. Their rewards must already show by
                // the time the tapped bag shows its own: "1000*Gold" on row 0 and "1000*Food" on
                // row 2.
                Assert.Equal("1000*Gold", Shown(Child(window, Util.AddParam(0) + "reward_item"), "desc"));
                Assert.Equal("1000*Food", Shown(Child(window, Util.AddParam(2) + "reward_item"), "desc"));
            }
            finally
            {
                m_game.Close("SmallLuckyBag");
                PutTrialBack(trial);
            }
        }

        // the text of a label under a part when it is shown (active in the hierarchy), else null
        static string Shown(GameObject root, string name)
        {
            // Child finds even a hidden label, but its text is returned only when it is active in
            // the hierarchy. A label that does not exist and one that is hidden both give null, so
            // a null check cannot tell them apart.
            GameObject label = Child(root, name);
            return label != null && label.activeInHierarchy ? label.GetComponent<UILabel>().text : null;
        }

        // the lucky bags send all the monster's attacks (trial_attack), which the server keeps, and the game keeps the
        // count it sent: both go back, and the game asks for the trial again
        void PutTrialBack(System.Text.Json.Nodes.JsonNode trial)
        {
            // The saved trial goes back on the server first, so the request below fetches it
            // rather than the changed one.
            m_game.Server.PutTable("svr_trial", trial);
            // Sets the game's DRAGON_TRIAL_ATTACK config to a JSONObject built from 0, the game's
            // own count of attacks sent.
            ConfigUtil.ModifyField(ConfigType.DRAGON_TRIAL_ATTACK, new JSONObject(0));
            // Asks for all events again and waits until all_event_get has been sent, so the game
            // takes the trial back from the restored table.
            m_game.Requests("all_event_get", () => NetProtocol.AsyncRequest(EventModel.RequestAllEventInfo()));
        }

        // DragonTrial's lucky bag icon opens BigLuckyBag (rage status): opened once, its bags can be opened up to the
        // lucky-gems bag (the second of the three served); a tap on a bag opens it (trial_lucky_bag_rage 2) and shows
        // the lucky gems in it, and the goblin walks off with the rest (1.5 s on, for 2 s): a bag tapped meanwhile starts
        // another walk, whose goblin the first one destroys; once the walks are over, nothing is thrown
        [Fact]
        public void BigLuckyBagCanBeOpenedUpToTheLuckyGemsBag()
        {
            List<string> thrown = new List<string>();
            // The stack is kept with the text, since an exception from a destroyed goblin may only
            // be traceable by where it was thrown.
            Application.LogCallback on_log = (text, stack, type) => { if (type == LogType.Exception) lock (thrown) thrown.Add(text + stack); };
            Assert.True(TrialServed());
            // Preconditions read from the model before the window opens: one opening done, two
            // allowed in all, three bags.
            BigLuckyBagNeedData data = DragonTrialModel.GetBigLuckyBagNeedData();
            Assert.Equal(1, data.m_cur_times);
            Assert.Equal(2, data.m_can_collect_times);
            Assert.Equal(3, data.m_bag_num);
            Hashtable open = new Hashtable();
            open.Add("callback", MsgHelper.Action("DragonTrial", "action_lucky_bag_collect_callback"));
            System.Text.Json.Nodes.JsonNode trial = m_game.Server.GetTable("svr_trial");
            GameObject window = m_game.Open("BigLuckyBag", open);
            try
            {
                Assert.NotNull(window);
                Assert.True(window.activeSelf);
                GameObject bag = Child(window, Util.AddParam(3) + "reward_item");
                // Before the tap, the bag's reward_info is hidden, so Shown gives null.
                Assert.Null(Shown(bag, "reward_info"));
                // The tap on the bag's uncollect image runs inside Requests. Single requires
                // exactly one trial_lucky_bag_rage request, whose key0 must be "2".
                var rage = m_game.Requests("trial_lucky_bag_rage", () => Assert.True(UICamera.Click(Child(bag, "uncollect_img")))).Single();
                Assert.Equal("2", rage["key0"]);
                // The lucky gems are read right after the request, with no wait. The bag must show
                // "* 50" as soon as the answer has been taken.
                Assert.Equal("* 50", Shown(bag, "reward_info"));
                // Timeline from the first tap at 0 s: its goblin comes on at 1.5 s and walks until
                // 3.5 s. The second tap here, at 1.5 s, starts a walk that comes on at 3.0 s and
                // ends at 5.0 s.
                PlayerLoop.Run(1.5f);
                Assert.True(UICamera.Click(Child(Child(window, Util.AddParam(4) + "reward_item"), "uncollect_img")));
                // At 6.0 s both walks are over. Only then is the handler attached, so only
                // exceptions in the next 0.5 s, after the walks, are counted.
                PlayerLoop.Run(4.5f);
                Application.logMessageReceived += on_log;
                PlayerLoop.Run(0.5f);
                Assert.Empty(thrown);
            }
            finally
            {
                Application.logMessageReceived -= on_log;
                m_game.Close("BigLuckyBag");
                PutTrialBack(trial);
            }
        }

        // ThemeEvent's send button, for a player in no alliance, says to join one first
        [Fact]
        public void ThemeEventsSendButtonOutOfAnAllianceSaysToJoinOne()
        {
            Hashtable param = new Hashtable();
            param.Add("back_event_list", true);
            // The window Open returns is not kept, because every check goes through broadcasts and
            // Program.Labels.
            m_game.Open("ThemeEvent", param);
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("ThemeEvent", "action_send_btn"), new Hashtable());
                // Error must open within 5 s of the send button's action.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 5f));
                // The no-alliance case holds here whatever ran before, because every test that
                // joins an alliance calls LeaveTheAlliance in its finally.
                Assert.Contains("Join an alliance first.", Program.Labels("Error_uiwindow").Select(l => l.text));
            }
            finally
            {
                m_game.Close("Error");
                m_game.Close("ThemeEvent");
            }
        }

        // Main's theme event button opens ThemeEvent: it asks for the events (all_event_get) and shows the served
        // event (svr_theme_event_list), the player's score and how points are scored; its rank reward button opens
        // ThemeEventRankRewards with the event's rank rewards (a single rank, then a range)
        [Fact]
        public void ThemeEventShowsTheEventAndItsRankRewards()
        {
            Hashtable param = new Hashtable();
            param.Add("back_event_list", true);
            // The log length is taken before Open, since opening ThemeEvent is what sends
            // all_event_get.
            int before = m_game.Server.Requests.Count;
            GameObject window = m_game.Open("ThemeEvent", param);
            try
            {
                Assert.NotNull(window);
                Assert.True(Sent(m_game, before, "all_event_get"));
                // The page is waited for by the event's name on name_lb, since the labels fill
                // only once the answer has come.
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("ThemeEvent_uiwindow").Any(l => l.name == "name_lb" && l.text == "Dragon Hunt"), 10f));
                string[] labels = Program.Labels("ThemeEvent_uiwindow").Select(l => l.text).ToArray();
                // The event page shows the score as "1200" with no separator, while the goal tab
                // below shows it as "1,200", so both formats are checked.
                Assert.Contains("1200", labels);
                Assert.Contains("Kill a monster", labels);
                // the goal tab: the player's points and the goals on the progress bar, not the event page's scoring
                MsgManager.Broadcast(MsgHelper.Action("ThemeEvent", "action_goal_tab_btn"), new Hashtable());
                // Both goals must show on the bar, in order: (1,000) then (2,000). The scoring
                // text must be gone with its page.
                Assert.True(PlayerLoop.RunUntil(() => Shown("ThemeEvent_uiwindow", "label_desc").SequenceEqual(new[] { "(1,000)", "(2,000)" }), 10f));
                Assert.DoesNotContain("Kill a monster", Shown("ThemeEvent_uiwindow", "name_desc"));
                Assert.Equal(new[] { "1,200" }, Shown("ThemeEvent_uiwindow", "cur_points_desc"));
                // the rank tab: when the ranking was updated, each rank's kingdom and the player's own rank
                MsgManager.Broadcast(MsgHelper.Action("ThemeEvent", "action_rank_tab_btn"), new Hashtable());
                // Waits until exactly four server_desc labels show, one for each ranked entry,
                // before their texts and the player's own rank are compared.
                Assert.True(PlayerLoop.RunUntil(() => Shown("ThemeEvent_uiwindow", "server_desc").Length == 4, 10f));
                Assert.Equal(new[] { "K1", "K1", "K1", "K1" }, Shown("ThemeEvent_uiwindow", "server_desc"));
                Assert.Equal(new[] { "3" }, Shown("ThemeEvent_uiwindow", "rank_desc"));
                // Only the fixed start of the refresh label is checked, since the time after it
                // varies.
                Assert.StartsWith("Last updated: 2026-", Shown("ThemeEvent_uiwindow", "refresh_time_desc").Single());
                MsgManager.Broadcast(MsgHelper.Action("ThemeEvent", "action_rank_reward_btn"), new Hashtable());
                // The rewards window counts as ready once it shows the range label. The
                // single-rank label is then read without waiting.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ThemeEventRankRewards_uiwindow") && Program.Labels("ThemeEventRankRewards_uiwindow").Any(l => l.text == "Ranks 2-10"), 10f));
                Assert.Contains("Rank 1", Program.Labels("ThemeEventRankRewards_uiwindow").Select(l => l.text));
            }
            finally
            {
                m_game.Close("ThemeEventRankRewards");
                m_game.Close("ThemeEvent");
            }
        }

        // ThemeEvent's contribution button opens ThemeEventContribution: it asks for the events and lists the alliance
        // members who scored in the served contribution list (a member with no score is left out), in its order
        [Fact]
        public void ThemeEventContributionListsTheMembersWhoScored()
        {
            // Taken before Open, since opening the window sends the event request.
            int before = m_game.Server.Requests.Count;
            GameObject window = m_game.Open("ThemeEventContribution", new Hashtable());
            try
            {
                Assert.NotNull(window);
                Assert.True(Sent(m_game, before, "all_event_get"));
                // The model is checked first for the scorers in served order. The row label is
                // waited for after it, since the rows are drawn later than the model is filled.
                Assert.Equal(new[] { "Aldric", "Bertram" }, ThemeEventModel.GetThemeEventAlMember().Select(m => m.m_name));
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("ThemeEventContribution_uiwindow").Any(l => l.name == "name_desc" && l.text == "Aldric"), 10f));
            }
            finally
            {
                m_game.Close("ThemeEventContribution");
            }
        }

        // The event goals the server reports with the login (svr_event_reward_window, given once): PopTipsCtl pops the
        // theme event's tip (its title, the goal reached, the player's score); its claim button fetches mail list 5 and
        // opens MailDetail on the tip's event mail (type 999: its texts, the theme event's title and points, its reward),
        // whose collect button claims it and whose back button lists the event mails under their title; once the tip is
        // gone the alliance event's pops, titled as Event titles it, and its claim opens Event on the event's detail (with
        // no points: the player is in no alliance, so no alliance's result is his)
        [Fact]
        public void TheEventRewardTipsPopAfterTheLogin()
        {
            // Both mail tables are saved because collecting the mail reward changes them. The
            // finally puts them back. svr_event_reward_window is not restored, because the server
            // gives it once.
            JsonNode details = m_game.Server.GetTable("mail_details");
            JsonNode saved_detail = m_game.Server.GetTable("svr_mail_detail_list");
            // The reward window table is read from tables/svr_event_reward_window.json under
            // GameServer.DefaultDataDir() and served before the reload, so the reload's login
            // reports it.
            m_game.Server.PutTable("svr_event_reward_window", JsonNode.Parse(File.ReadAllText(Path.Combine(GameServer.DefaultDataDir(), "tables", "svr_event_reward_window.json"))));
            m_game.Reload();
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ThemeEventRewardTip_uiwindow"), 15f));
                string[] labels = Program.Labels("ThemeEventRewardTip_uiwindow").Select(l => l.text).ToArray();
                Assert.Contains("Theme Event", labels);
                Assert.Contains("Goal reached: 1000 points", labels);
                Assert.Contains("1,200", labels);
                // The claim button is found by its full path under the tip's
                // bottom_btn_status_root.
                Assert.True(UICamera.Click(GameObject.Find("ThemeEventRewardTip_uiwindow/bottom_btn_status_root/go_to_claim_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MailDetail_uiwindow"), 10f));
                // Five frames let MailDetail fill its labels after it opens.
                PlayerLoop.RunFrames(5);
                Assert.Equal(new[] { "Dragon Hunt: goal reached" }, Shown("MailDetail_uiwindow", "title_content_lb"));
                Assert.Equal(new[] { "You reached 1000 points in Dragon Hunt. Here is your reward." }, Shown("MailDetail_uiwindow", "mail_detail_text"));
                Assert.Equal(new[] { "Dragon Hunt" }, Shown("MailDetail_uiwindow", "event_title_desc"));
                Assert.Equal(new[] { "1,200" }, Shown("MailDetail_uiwindow", "point_desc"));
                // The reward label's text must be exactly "Gems * 50", with spaces around the
                // star.
                Assert.Equal(new[] { "Gems * 50" }, Shown("MailDetail_uiwindow", "desc"));
                GameObject mail = GameObject.Find("MailDetail_uiwindow");
                // The collect click runs inside Requests. Its single mail_reward_collect request
                // must carry "5003" as key0.
                var sent = m_game.Requests("mail_reward_collect", () => UICamera.Click(Child(mail, "collect_btn")));
                Assert.Equal("5003", Assert.Single(sent)["key0"]);
                // After collecting, the not-collected status shows in the hierarchy and the
                // collected status's own flag is off.
                Assert.True(PlayerLoop.RunUntil(() => Child(mail, "have_no_collect_status").activeInHierarchy && !Child(mail, "have_collect_status").activeSelf, 5f));
                // its back button opens the event mails' list (5), under its own title
                MsgManager.Broadcast(MsgHelper.Action("MailDetail", "action_mail_page_list_back_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("MailListInfo_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal(new[] { "Event Mail" }, Shown("MailListInfo_uiwindow", "mail_page_title"));
                // Closing the list and the mail lets the next tip pop. It is waited for for up to
                // 15 s.
                m_game.Close("MailListInfo");
                m_game.Close("MailDetail");
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("EventRewardTip_uiwindow"), 15f));
                PlayerLoop.RunFrames(5);
                // the alliance event's tip (event_type 0) is titled as Event titles it, and its claim opens the event's detail
                Assert.Equal(new[] { "Alliance Event" }, Shown("EventRewardTip_uiwindow", "window_title_lb"));
                labels = Program.Labels("EventRewardTip_uiwindow").Select(l => l.text).ToArray();
                Assert.Contains("Goal reached: 1000 points", labels);
                // The tip reports the alliance event's 1,500 points. Event, opened from the claim,
                // shows "0" instead, as its wait below requires.
                Assert.Contains("1,500", labels);
                Assert.True(UICamera.Click(GameObject.Find("EventRewardTip_uiwindow/bottom_btn_status_root/go_to_claim_btn")));
                // The wait needs both Event open and cur_points showing exactly "0", because the
                // points label may show before its value is set.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Event_uiwindow") && Shown("Event_uiwindow", "cur_points").SequenceEqual(new[] { "0" }), 10f));
                Assert.Equal(new[] { "Alliance Event" }, Shown("Event_uiwindow", "window_title_desc"));
                // The tip must have closed on the claim.
                Assert.False(Program.IsOpen("EventRewardTip_uiwindow"));
            }
            finally
            {
                // Every window this chain can open is closed. The mail tables go back after the
                // windows are closed.
                m_game.Close("MailListInfo");
                m_game.Close("MailDetail");
                m_game.Close("ThemeEventRewardTip");
                m_game.Close("EventRewardTip");
                m_game.Close("Event");
                m_game.Server.PutTable("svr_mail_detail_list", saved_detail);
                m_game.Server.PutTable("mail_details", details);
            }
        }

        // ThemeEvent's history button opens ThemeEventHistory: it asks the server (theme_event_history_info_get) and
        // lists the served past events with their titles
        [Fact]
        public void ThemeEventHistoryAsksTheServerAndListsThePastEvents()
        {
            // Taken before Open, since opening the window sends the history request.
            int before = m_game.Server.Requests.Count;
            GameObject window = m_game.Open("ThemeEventHistory", new Hashtable());
            try
            {
                Assert.NotNull(window);
                Assert.True(Sent(m_game, before, "theme_event_history_info_get"));
                Assert.True(PlayerLoop.RunUntil(() => Child(window, "title_lb").GetComponent<UILabel>().text == "Event History", 10f));
                // The empty-list label's own flag is off, since the served history is not empty.
                Assert.False(Child(window, "no_event_list_lb").activeSelf);
                Assert.Equal(new[] { "Harvest Festival" }, Program.Labels("ThemeEventHistory_uiwindow").Where(l => l.name == "event_title_desc").Select(l => l.text));
                // the past event's ranking, then its rank rewards (its reward.rank_reward)
                Assert.True(UICamera.Click(Child(window, Util.AddParam(5001) + "event_list_item")));
                // The rank reward button is reached through its action name, once the past event's
                // ranking is shown.
                MsgManager.Broadcast(MsgHelper.Action("ThemeEventHistory", "action_rank_reward_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ThemeEventRankRewards_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // Two rank_desc labels in order: the single rank's, then the range's.
                Assert.Equal(new[] { "Rank 1", "Ranks 2-10" }, Shown("ThemeEventRankRewards_uiwindow", "rank_desc"));
            }
            finally
            {
                m_game.Close("ThemeEventRankRewards");
                m_game.Close("ThemeEventHistory");
            }
        }

        // GiftSelectMember opens ThemeEventScoreDonate for the member picked, with the player's event score; the
        // donate button sends send_event_score for that member
        [Fact]
        public void ThemeEventScoreDonateShowsTheScoreAndDonatesToTheMember()
        {
            // The theme list is saved because donating may change the score the server holds. The
            // finally restores it through all_event_get.
            JsonNode theme = m_game.Server.GetTable("svr_theme_event_list");
            Hashtable param = new Hashtable();
            // The window is given the member's uid, the score to offer and goal 0 directly, as
            // GiftSelectMember would pass them.
            param.Add("target_uid", 1250252);
            param.Add("total_score", 120);
            param.Add("goal", 0);
            GameObject window = m_game.Open("ThemeEventScoreDonate", param);
            try
            {
                Assert.NotNull(window);
                // The score passed in, 120, shows as "120". Below 1,000 there is no separator to
                // add.
                Assert.Equal("120", Child(window, "extra_point_desc").GetComponent<UILabel>().text);
                int before = m_game.Server.Requests.Count;
                MsgManager.Broadcast(MsgHelper.Action("ThemeEventScoreDonate", "action_donate_btn"), new Hashtable());
                // The command and the member's uid are matched in one predicate, so a
                // send_event_score for another member would not satisfy the wait.
                Assert.True(PlayerLoop.RunUntil(() => m_game.Server.Requests.Skip(before).Any(r => r["command"] == "send_event_score" && r["key0"] == "1250252"), 10f));
            }
            finally
            {
                m_game.Close("ThemeEventScoreDonate");
                m_game.PutBack("svr_theme_event_list", theme, "all_event_get");
            }
        }

        // MainMetro's quest button opens Quest; the empire tab shows the served quests that can be claimed
        [Fact]
        public void QuestOpensOnTheEmpireTabWithQuestsToClaim()
        {
            // svr_quest is saved because the claims below change the server's quests. It is put
            // back after Quest closes.
            JsonNode quests = m_game.Server.GetTable("svr_quest");
            GameObject window = m_game.Open("Quest");
            try
            {
                Assert.NotNull(window);
                // The empire tab opens on its to-claim state: only empire_have_collect_status is
                // on.
                Assert.True(Child(window, "empire_have_collect_status").activeSelf);
                Assert.False(Child(window, "empire_no_collect_status").activeSelf);
                Assert.False(Child(window, "no_empire_quest_status").activeSelf);
                // the served quests to claim show as rows; a tap on one opens its detail with its reward, whose claim
                // button sends quest_claim
                Assert.Equal(new[] { "Lumber Mill level 2", "Build a Farm" }, Shown("Quest_uiwindow", "time_quest_name"));
                // The row is found by scanning every active transform in the window and taking the
                // first named "[103]top_quest_to_claim_item".
                Assert.True(UICamera.Click(window.GetComponentsInChildren<Transform>().First(t => t.name == "[103]top_quest_to_claim_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Shown("Quest_uiwindow", "title_label").SequenceEqual(new[] { "Lumber Mill to level 2" }), 10f));
                Assert.Equal(new[] { "x800" }, Shown("Quest_uiwindow", "item_num"));
                // The claim button is found the same way, inside the detail page that the tap
                // opened. Exactly one quest_claim must be sent, and its key0 "103" matches the
                // tapped row.
                var sent = m_game.Requests("quest_claim", () => UICamera.Click(window.GetComponentsInChildren<Transform>().First(t => t.name == "quest_detail_claim_btn").gameObject));
                Assert.Single(sent);
                Assert.Equal("103", sent[0]["key0"]);
                // claimed, it is no more among those to claim
                Assert.True(PlayerLoop.RunUntil(() => QuestModel.GetQuestList().m_finish_list.Select(q => q.m_name).SequenceEqual(new[] { "Build a Farm" }), 10f));
                Assert.True(PlayerLoop.RunUntil(() => Shown("Quest_uiwindow", "time_quest_name").SequenceEqual(new[] { "Build a Farm" }), 10f));
                // a detail's back button brings the list back
                Assert.True(UICamera.Click(window.GetComponentsInChildren<Transform>().First(t => t.name == "[101]top_quest_to_claim_item").gameObject));
                // Waits for the detail page of row 101 to be active in the hierarchy before its
                // back button is clicked.
                Assert.True(PlayerLoop.RunUntil(() => Child(window, "quest_detail_page").activeInHierarchy, 10f));
                Assert.True(UICamera.Click(Child(window, "quest_detail_page_back_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Shown("Quest_uiwindow", "time_quest_name").SequenceEqual(new[] { "Build a Farm" }), 10f));
                // a row's own collect button (under the row, whose name QuestCtl reads) claims its quest
                var collect = m_game.Requests("quest_claim", () => Assert.True(UICamera.Click(Child(Child(window, "[101]top_quest_to_claim_item"), "top_quest_collect_btn"))));
                Assert.Equal("101", Assert.Single(collect)["key0"]);
            }
            finally
            {
                m_game.Close("Quest");
                m_game.PutBack("svr_quest", quests);
            }
        }

        // a quest's detail shows only its tab's and status's parts: an empire quest's text is gone from a daily quest's
        // (one daily quest waits to be collected, so the others wait)
        [Fact]
        public void QuestDetailShowsOnlyTheTextOfItsQuestsStatus()
        {
            GameObject window = m_game.Open("Quest");
            try
            {
                // The empire row 103 opens its detail. Exactly one normal_desc_label must show for
                // it.
                Assert.True(UICamera.Click(Child(window, "[103]top_quest_to_claim_item")));
                Assert.True(PlayerLoop.RunUntil(() => Shown("Quest_uiwindow", "normal_desc_label").Length == 1, 10f));
                Assert.True(UICamera.Click(Child(window, "quest_detail_page_back_btn")));
                // Five frames after the back button, and again after the daily tab, let each page
                // settle before the next action.
                PlayerLoop.RunFrames(5);
                MsgManager.Broadcast(MsgHelper.Action("Quest", "action_daily_tab_btn"), new Hashtable());
                PlayerLoop.RunFrames(5);
                Hashtable tap = new Hashtable();
                // Daily row 0 is tapped through the action name. The row's transform is passed as
                // the button, and the handler reads which quest was tapped from that transform.
                tap.Add("button", window.GetComponentsInChildren<Transform>().First(t => t.name == Util.AddParam(0) + "time_quest_normal_item"));
                MsgManager.Broadcast(MsgHelper.Action("Quest", "action__d_time_quest_normal_item"), tap);
                Assert.True(PlayerLoop.RunUntil(() => Shown("Quest_uiwindow", "daily_wait_desc_label").SequenceEqual(new[] { "Scout the roads around the city." }), 10f));
                // The empire quest's text is gone: no normal_desc_label is shown on the daily
                // quest's detail.
                Assert.Empty(Shown("Quest_uiwindow", "normal_desc_label"));
            }
            finally
            {
                m_game.Close("Quest");
            }
        }

        // Quest's daily tab lists the served daily quests (svr_time_quest, names from doc_daily_quest) and their refresh within
        // a day; a quest's start button sends quest_start with the tab's type and the quest's index, and the quest shows
        // running; the tab's badge of the quests waiting to start hides while the auto-finished one waits to be collected
        // and while one runs
        [Fact]
        public void QuestDailyTabListsTheDailyQuestsAndStartsOne()
        {
            JsonNode quests = m_game.Server.GetTable("svr_time_quest");
            GameObject window = m_game.Open("Quest");
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Quest", "action_daily_tab_btn"), new Hashtable());
                PlayerLoop.RunFrames(5);
                // Row 0 of the daily list is the first served daily quest, still waiting to start.
                GameObject item = Child(window, Util.AddParam(0) + "time_quest_normal_item");
                Assert.Equal("Scout the Roads", Child(item, "quest_name").GetComponent<UILabel>().text);
                // The quest's time is shown as hours, minutes and seconds, here ten minutes.
                Assert.Equal("00:10:00", Child(item, "time_cost").GetComponent<UILabel>().text);
                Assert.Equal("50", Child(window, "time_quest_refresh_gem_num").GetComponent<UILabel>().text);   // the refresh item's (126) price
                Assert.Matches(@"^\d\d:\d\d:\d\d$", Child(window, "daily_refresh_time_cost").GetComponent<UILabel>().text);
                // The waiting-to-start badge is hidden before the start, as the tab's state at
                // opening requires.
                Assert.Null(Shown(window, "daily_waitstart_num_label"));
                Hashtable tap = new Hashtable();
                // The start button sits at a fixed path under its row, which Transform.Find walks.
                tap.Add("button", item.transform.Find("statrt_btn_status_root/start_status/quest_list_start_btn"));
                // First takes the first quest_start sent during the action, so a second one would
                // not fail this line.
                var start = m_game.Requests("quest_start", () => MsgManager.Broadcast(MsgHelper.Action("Quest", "action_quest_list_start_btn"), tap)).First();
                // key0 "1" is the daily tab's type. key1 "0" is the tapped row's index, row 0.
                Assert.Equal("1", start["key0"]);
                Assert.Equal("0", start["key1"]);
                // The started quest's name appears among the shown time_quest_name labels once its
                // row is drawn as running.
                Assert.True(PlayerLoop.RunUntil(() => Shown("Quest_uiwindow", "time_quest_name").Contains("Scout the Roads"), 10f));
                // Row 0 now has an ongoing item active, and the badge stays hidden while the quest
                // runs.
                Assert.True(Child(window, Util.AddParam(0) + "time_quest_ongoing_item").activeInHierarchy);
                Assert.Null(Shown(window, "daily_waitstart_num_label"));
            }
            finally
            {
                m_game.Close("Quest");
                m_game.PutBack("svr_time_quest", quests, "all_event_get");
            }
        }

        // Quest's daily tab lists a finished daily quest to collect first; its collect button (under its row) sends
        // quest_reward_collect with the tab's type and the quest's index, which the server keeps: the quest leaves the
        // list, and the waiting quests show their start buttons; the auto-finished quest (status 4) opens its detail's
        // auto-finish page, whose button collects it too: the tab's badge then counts the two waiting to start
        [Fact]
        public void QuestDailyTabCollectsAFinishedQuest()
        {
            JsonNode quests = m_game.Server.GetTable("svr_time_quest");
            GameObject window = m_game.Open("Quest");
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Quest", "action_daily_tab_btn"), new Hashtable());
                PlayerLoop.RunFrames(5);
                // Row 2 holds the finished quest as an ongoing item. It must be active before its
                // collect button is clicked.
                GameObject item = Child(window, Util.AddParam(2) + "time_quest_ongoing_item");
                Assert.True(item.activeInHierarchy);
                var sent = m_game.Requests("quest_reward_collect", () => Assert.True(UICamera.Click(item.GetComponentsInChildren<Transform>().First(t => t.name == "quest_finish_collect_btn").gameObject)));
                // Both keys come from one request: "1" for the daily tab and "2" for row 2, the
                // row collected.
                Assert.Equal(new[] { "1", "2" }, new[] { sent.Single()["key0"], sent.Single()["key1"] });
                // No time_quest_name shows once the finished quest has left the list.
                Assert.True(PlayerLoop.RunUntil(() => Shown("Quest_uiwindow", "time_quest_name").Length == 0, 10f));
                // Row 0's start status is active again now that nothing is finished or running.
                Assert.True(Child(window, Util.AddParam(0) + "time_quest_normal_item").transform.Find("statrt_btn_status_root/start_status").gameObject.activeInHierarchy);
                // Row 3 is the auto-finished quest. Tapping it through the action opens its
                // detail's auto-finish page.
                MsgManager.Broadcast(MsgHelper.Action("Quest", "action__d_time_quest_normal_item"), new Hashtable { { "button", Child(window, Util.AddParam(3) + "time_quest_normal_item").transform } });
                Assert.True(PlayerLoop.RunUntil(() => Shown("Quest_uiwindow", "daily_auto_finish_desc_label").SequenceEqual(new[] { "Train the new recruits." }), 10f));
                sent = m_game.Requests("quest_reward_collect", () => Assert.True(UICamera.Click(Child(window, "daily_detail_auto_finish_btn"))));
                // The second collect sends "1" and "3": the daily tab and row 3.
                Assert.Equal(new[] { "1", "3" }, new[] { sent.Single()["key0"], sent.Single()["key1"] });
                // After both collects the badge reads "2", the two quests still waiting to start.
                Assert.True(PlayerLoop.RunUntil(() => Shown(window, "daily_waitstart_num_label") == "2", 10f));
            }
            finally
            {
                m_game.Close("Quest");
                m_game.PutBack("svr_time_quest", quests, "all_event_get");
            }
        }

        // MainMetro's quests badge counts the quests that can start (MainMetroCtl recounts on svr_login, which quest_start's
        // answer brings): a daily quest started leaves the alliance's and the VIP's two, while MainMetro stays open
        [Fact]
        public void MainMetroQuestsBadgeCountsADailyQuestStarted()
        {
            JsonNode quests = m_game.Server.GetTable("svr_time_quest");
            GameObject window = m_game.Open("Quest");
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Quest", "action_daily_tab_btn"), new Hashtable());
                PlayerLoop.RunFrames(5);
                // the finished quest is collected first: none starts while one is finished or running
                GameObject finished = Child(window, Util.AddParam(2) + "time_quest_ongoing_item");
                // Assert.Single requires exactly one quest_reward_collect for the click on row 2's
                // collect button.
                Assert.Single(m_game.Requests("quest_reward_collect", () => Assert.True(UICamera.Click(finished.GetComponentsInChildren<Transform>().First(t => t.name == "quest_finish_collect_btn").gameObject))));
                Assert.True(PlayerLoop.RunUntil(() => Shown("Quest_uiwindow", "time_quest_name").Length == 0, 10f));
                // MainMetro must be open and active for Shown to find it. Contains compares whole
                // elements, so one label must read exactly "4".
                Assert.Contains("4", Shown("MainMetro_uiwindow", "complete_quest_count_desc"));
                // Row 0's start button is found by its path under the row and clicked for real.
                // Exactly one quest_start must be sent.
                Transform start_btn = Child(window, Util.AddParam(0) + "time_quest_normal_item").transform.Find("statrt_btn_status_root/start_status/quest_list_start_btn");
                Assert.Single(m_game.Requests("quest_start", () => Assert.True(UICamera.Click(start_btn.gameObject))));
                // The badge drops from 4 to 2 once the started quest's answer arrives, with
                // MainMetro open the whole time.
                Assert.True(PlayerLoop.RunUntil(() => Shown("MainMetro_uiwindow", "complete_quest_count_desc").Contains("2"), 10f));
            }
            finally
            {
                m_game.Close("Quest");
                m_game.PutBack("svr_time_quest", quests, "all_event_get");
            }
        }

        // a quest to claim is offered only once its prequel is claimed (102 waits for 101), in recommend order
        [Fact]
        public void QuestsToClaimWaitForTheirPrequelAndFollowTheRecommendOrder()
        {
            // Read straight from the model: 102 is not offered, and the order is the recommend
            // order, not the ids' order.
            List<string> names = QuestModel.GetQuestList().m_finish_list.Select(q => q.m_name).ToList();
            Assert.Equal(new[] { "Lumber Mill level 2", "Build a Farm" }, names);
        }
            // Lottery (registered now): the four best prizes of the served daily lottery, one won by another player
        [Fact]
        public void LotteryShowsTheBestPrizesAndWhoWonThem()
        {
            // Open without parameters. The best prizes come from the served daily lottery.
            GameObject window = m_game.Open("Lottery");
            try
            {
                Assert.NotNull(window);
                // Row 1 is the prize won by another player, and row 0 one nobody has won. Only
                // activeSelf flags are compared.
                GameObject won = Child(window, Util.AddParam(1) + "best_prize_item");
                GameObject free = Child(window, Util.AddParam(0) + "best_prize_item");
                Assert.True(Child(won, "prize_other_status").activeSelf);
                Assert.False(Child(won, "prize_nobody_status").activeSelf);
                Assert.True(Child(free, "prize_nobody_status").activeSelf);
                // The model's statuses match the rows: 2 at index 1 is the won prize, and 0 at
                // index 0 is the free one.
                Assert.Equal(new[] { 0, 2, 0, 0 }, LotteryModel.GetLotteryInfo().m_big_list.Select(b => b.m_collect_status));
            }
            finally
            {
                m_game.Close("Lottery");
            }
        }
        // Lottery's draw button sends lottery_spin with the tickets a draw takes (basic factor 43: one of the three in the
        // bag); the wheel stops on the served result (index 5: 10,000 gold) and shows it
        [Fact]
        public void LotteryDrawSpinsToTheServedPrize()
        {
            // The bag is saved because a draw spends a ticket. It is put back after Lottery
            // closes.
            JsonNode bag = m_game.Server.GetTable("svr_bag");
            GameObject window = m_game.Open("Lottery");
            try
            {
                // Three tickets in the bag against one per draw.
                Assert.Equal(new[] { "Tickets: 3/1" }, Shown("Lottery_uiwindow", "normal_require_lb"));
                // Single requires exactly one lottery_spin during the click. Its keys are checked
                // as they stand.
                var spin = m_game.Requests("lottery_spin", () => Assert.True(UICamera.Click(Child(window, "normal_draw_btn")))).Single();
                Assert.Equal("1", spin["key0"]);
                Assert.Equal("252", spin["key2"]);
                Assert.Equal("1", spin["key3"]);
                // Twenty seconds lets the wheel finish its spin before the prize label is read.
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("Lottery_uiwindow").Any(l => l.name == "prize_selected_name_lb" && l.text == "You won Gold x10000!"), 20f));
                // the draw hid the window's close button (no prize page after a daily draw): the wheel's own closes it
                Assert.True(UICamera.Click(Child(Child(window, "lottery_page"), "close_btn")));
                // Lottery closes within 5 s of that click.
                Assert.True(PlayerLoop.RunUntil(() => !Program.IsOpen("Lottery_uiwindow"), 5f));
            }
            finally
            {
                m_game.Close("Lottery");
                m_game.PutBack("svr_bag", bag);
            }
        }

            // MainCtl's task button opens Task: the first task of the served display order is the recommended one
        [Fact]
        public void TaskOpensWithTheRecommendedTaskFirst()
        {
            Hashtable param = new Hashtable();
            // The window is given the model's current task status, as MainCtl passes it.
            param.Add("task_status", TaskModel.GetTaskNotiStatus());
            GameObject window = m_game.Open("Task", param);
            try
            {
                Assert.NotNull(window);
                GameObject recommend = Child(window, "recommend_task_list_item");
                // The recommended row's own flag is on, and its finish status shows since that
                // task is finished.
                Assert.True(recommend.activeSelf);
                Assert.Equal("Train your army", Shown(recommend, "name_desc"));
                Assert.True(Child(recommend, "finish_status").activeInHierarchy);
                // the other tasks are rows "[<task id>]task_list_item", their status beside their texts; one that can be
                // done, with a guide for its condition, takes a tap that opens its quest guide
                GameObject farm = Child(window, Util.AddParam(1) + "task_list_item");
                Assert.Equal("Grow your farms", Shown(farm, "name_desc"));
                // The farm task shows its progress as current over target: 1 of 3.
                Assert.Equal("1/3", Shown(farm, "progress_desc"));
                Assert.True(Child(farm, "guide_status").activeInHierarchy);
                // A tap on the row itself, with its guide status showing, opens QuestGuide.
                Assert.True(UICamera.Click(farm));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("QuestGuide_uiwindow"), 10f));
            }
            finally
            {
                m_game.Close("QuestGuide");
                m_game.Close("Task");
            }
        }

        // Task's recommended task (train troops) leads to its quest guide (107, op_guide's quest_guide_config): QuestGuide
        // opens and Task closes; the guide points at the barracks ([25]place, found by the name BaseGuideUtil writes): its
        // tap area stands over the building with the arrow beside it, and a tap on it opens the barracks' pop
        [Fact]
        public void TheQuestGuidesStepOnABuildingPointsAtItAndATapOpensIt()
        {
            Hashtable param = new Hashtable();
            // Opened with the same task status as in the previous test. Only the recommended row's
            // action is used here.
            param.Add("task_status", TaskModel.GetTaskNotiStatus());
            m_game.Open("Task", param);
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("Task", "action_recommend_task_list_item"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("QuestGuide_uiwindow"), 10f));
                GameObject window = GameObject.Find("QuestGuide_uiwindow");
                PlayerLoop.RunFrames(5);
                // Five frames after QuestGuide opens, Task must no longer be open.
                Assert.False(Program.IsOpen("Task_uiwindow"));
                GameObject fake = Child(window, "fake_click_button");
                // The tap area counts as placed once it is active and its BoxCollider has a
                // non-zero size, which it takes over the barracks.
                Assert.True(PlayerLoop.RunUntil(() => fake.activeInHierarchy && fake.GetComponent<BoxCollider>().size != Vector3.zero, 10f));
                // The arrow has left its zero local position and stands beside the building.
                Assert.True(PlayerLoop.RunUntil(() => Child(window, "arrow_root").transform.localPosition != Vector3.zero, 5f));
                Assert.True(UICamera.Click(fake));
                // A click on the tap area must open the barracks' BuildingBlockPop.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("BuildingBlockPop_uiwindow"), 10f));
            }
            finally
            {
                m_game.Close("BuildingBlockPop");
                m_game.Close("QuestGuide");
                m_game.Close("Task");
            }
        }

        // a task's progress stops at its target; a finished task waits to be claimed, an unfinished one is doing
        [Fact]
        public void TaskProgressIsCappedAndAFinishedTaskWaitsToBeClaimed()
        {
            TaskList list = TaskModel.GetDoingTaskList();
            // The recommended id is 2. TaskEncourage's test further on opens on GetTaskDetail(2),
            // the army task.
            Assert.Equal(2, list.m_recommend_task_id);
            TaskDetail army = list.m_task_list[0];
            TaskDetail farm = list.m_task_list[1];
            // The army task's progress reads 50, its target, and its condition counts as finished.
            Assert.Equal(50, army.m_condition_list[0].m_cur_progress);
            Assert.True(army.m_condition_list[0].m_has_finished);
            // The enum is cast to int because m_status holds an int.
            Assert.Equal((int)TASK_STATUS.WAITING_COMPLETE, army.m_status);
            // The farm task is at 1 of 3, not finished, so it stays DOING.
            Assert.Equal(1, farm.m_condition_list[0].m_cur_progress);
            Assert.Equal(3, farm.m_condition_list[0].m_total_progress);
            Assert.False(farm.m_condition_list[0].m_has_finished);
            Assert.Equal((int)TASK_STATUS.DOING, farm.m_status);
        }
            // PopTips opens TaskEncourage with the task just finished: it shows the task's finish text
        [Fact]
        public void TaskEncourageShowsTheFinishedTasksText()
        {
            Hashtable param = new Hashtable();
            // Task 2 is the finished army task, whose finish text the window must show.
            param.Add("task_detail", TaskModel.GetTaskDetail(2));
            param.Add("need_delay", false);
            GameObject window = m_game.Open("TaskEncourage", param);
            try
            {
                Assert.NotNull(window);
                // The detail page's own flag must be on when the window opens.
                Assert.True(Child(window, "detail_page").activeSelf);
                Assert.Equal("Your army grows.", Child(window, "task_encourage_desc").GetComponent<UILabel>().text);
            }
            finally
            {
                m_game.Close("TaskEncourage");
            }
        }
        // Event needs its building (63) in the city: without the served Event Center it says so and stays closed
        [Fact]
        public void EventWithoutItsBuildingSaysSoAndStaysClosed()
        {
            JsonNode city = m_game.Server.GetTable("svr_city_list");
            // The served city is cloned, and building 63 is removed from the first city's building
            // object in the clone only.
            JsonNode no_center = city.DeepClone();
            no_center[0]["building"].AsObject().Remove("63");
            m_game.Server.PutTable("svr_city_list", no_center);
            try
            {
                // A login_get request brings the changed city to the game. HasBuilding(63) turning
                // false shows it arrived.
                NetProtocol.AsyncRequest(new MdNetParam(Const.s_server_url, "login_get", 0, false, false, false, false, false));
                Assert.True(PlayerLoop.RunUntil(() => !BuildingModel.HasBuilding(63), 10f));
                // Event is opened through its action name, which first looks for its building.
                MsgManager.Broadcast(MsgHelper.Action("Event", "action_open"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 10f));
                Assert.Contains("Build the Event Center to take part in events.", Program.Labels("Error_uiwindow").Select(l => l.text));
                PlayerLoop.RunFrames(5);
                // Five frames later, Event must be either not open or inactive.
                Assert.False(Program.IsOpen("Event_uiwindow") && GameObject.Find("Event_uiwindow").activeSelf);
            }
            finally
            {
                // The served city is put back first. The closes follow, then another login_get so
                // the game has building 63 again.
                m_game.Server.PutTable("svr_city_list", city);
                m_game.Close("Error");
                m_game.Close("Event");
                NetProtocol.AsyncRequest(new MdNetParam(Const.s_server_url, "login_get", 0, false, false, false, false, false));
                // This wait's result is not asserted. It only bounds the cleanup to 10 s.
                PlayerLoop.RunUntil(() => BuildingModel.HasBuilding(63), 10f);
            }
        }

        // MailDetail's brief of an event that is over opens Event on its history, which asks the server for it
        // (event_history_info_get) and lists the served past solo event's ranked players; a tap on one opens
        // EventReward on SOLO_ONE: the player's name, the rank and that rank's reward
        [Fact]
        public void EventHistoryPlayerOpensEventRewardOnThatRanksReward()
        {
            Hashtable param = EventDetail(FEType.FE_Solo, EVENT_TAB_STATUS.EVENT_HISTORY_TAB);
            try
            {
                // Opening Event runs inside Requests. Exactly one event_history_info_get must be
                // sent, and its key0 must be "1".
                var asked = m_game.Requests("event_history_info_get", () => m_game.Open("Event", param));
                Assert.Equal("1", asked.Single()["key0"]);
                GameObject window = GameObject.Find("Event_uiwindow");
                // Only name_desc labels whose parent's name ends in player_item are taken, so the
                // window's other name labels are left out.
                Assert.Equal(new[] { "Brenna", "Corliss" }, window.GetComponentsInChildren<UILabel>()
                    .Where(l => l.name == "name_desc" && l.transform.parent.name.EndsWith("player_item")).Select(l => l.text).ToArray());
                // The row name is built from two Util.AddParam values, 0 and 1: the second player
                // of the first past event, ranked 2.
                Assert.True(UICamera.Click(Child(window, Util.AddParam(0) + Util.AddParam(1) + "player_item")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("EventReward_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal(new[] { "Corliss" }, Shown("EventReward_uiwindow", "player_name"));
                Assert.Equal(new[] { "Rank 2" }, Shown("EventReward_uiwindow", "rank_desc"));
                // Reward names and counts pair by position: Gems *800 and Supply Chest *1.
                Assert.Equal(new[] { "Gems", "Supply Chest" }, Shown("EventReward_uiwindow", "name_desc"));
                Assert.Equal(new[] { "*800", "*1" }, Shown("EventReward_uiwindow", "num_desc"));
            }
            finally
            {
                m_game.Close("EventReward");
                m_game.Close("Event");
            }
        }

        // Event opened on the alliance event (FEType.FE_Alliance, 0, as the views read it), as MailDetail's event brief
        // opens it: its title, texts, points, goals on the progress bar and members' points (it had none of them at 1000);
        // member_view_btn's tween brings the all-members page's list on, its rows hold the members' points, and a row
        // opens that member's PlayerInfo (the player joined Iron Wolves: the server lists its members' points)
        [Fact]
        public void TheAllianceEventsDetailShowsItsTitleTextsGoalsAndMembers()
        {
            Hashtable param = EventDetail(FEType.FE_Alliance, EVENT_TAB_STATUS.EVENT_DETAIL_TAB);
            // AllianceRecommend is opened first so that its join button's action has a window to
            // run in.
            m_game.Open("AllianceRecommend", new Hashtable());
            MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_join_alliance_btn"), new Hashtable());
            try
            {
                // The join must be done before Event opens, or the event would show no alliance's
                // points.
                Assert.True(PlayerLoop.RunUntil(() => AllianceModel.HasJoin(), 10f));
                // Alliance is closed so that Event opens with no other window over it.
                m_game.Close("Alliance");
                m_game.Open("Event", param);
                // Event counts as ready once cur_points shows exactly "1,500".
                Assert.True(PlayerLoop.RunUntil(() => Shown("Event_uiwindow", "cur_points").SequenceEqual(new[] { "1,500" }), 10f));
                // The goals on the bar, in order: 1,000 and 5,000.
                Assert.Equal(new[] { "(1,000)", "(5,000)" }, Shown("Event_uiwindow", "label_desc"));
                Assert.Equal(new[] { "Alliance Event" }, Shown("Event_uiwindow", "window_title_desc"));
                Assert.Equal(new[] { "Score points to win rewards." }, Shown("Event_uiwindow", "desc1"));
                Assert.Equal(new[] { "Alliance Points" }, Shown("Event_uiwindow", "point_lb"));
                GameObject window = GameObject.Find("Event_uiwindow");
                // Only labels active under alliance_member_root are read, in row order.
                Assert.Equal(new[] { "Brenna", "Aldric" }, Child(window, "alliance_member_root").GetComponentsInChildren<UILabel>().Where(l => l.name == "name_desc").Select(l => l.text).ToArray());
                Assert.True(UICamera.Click(Child(window, "member_view_btn")));
                // The page is taken as switched once the window's title reads "Alliance Members".
                Assert.True(PlayerLoop.RunUntil(() => Shown("Event_uiwindow", "window_title_desc").SequenceEqual(new[] { "Alliance Members" }), 10f));
                Assert.Equal(new[] { "Brenna", "Aldric" }, Shown("Event_uiwindow", "name_desc"));
                // Points pair with the names above by position: 900 for the first member and 600
                // for the second.
                Assert.Equal(new[] { "900", "600" }, Shown("Event_uiwindow", "num_desc"));
                // Row 2001 is clicked inside Requests. Exactly one player_info_get must carry
                // "2001".
                var asked = m_game.Requests("player_info_get", () => Assert.True(UICamera.Click(Child(window, "[2001]member_list_item"))));
                Assert.Equal("2001", Assert.Single(asked)["key0"]);
                // PlayerInfo shows the member's name after the alliance's short tag in brackets.
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("PlayerInfo_uiwindow").Any(l => l.name == "name_desc" && l.text == "[IRW]Brenna"), 10f));
            }
            finally
            {
                m_game.Close("PlayerInfo");
                m_game.Close("Event");
                // Leaving the alliance returns the player to no alliance, which other tests in the
                // collection count on.
                m_game.LeaveTheAlliance();
            }
        }

        // The alliance event's detail, opened as MailDetail's event brief opens it, lists under How to Score the event's
        // score rules (svr_event_list 0's calc_score), named by doc_event, with their points from game_event
        [Fact]
        public void TheAllianceEventsDetailListsItsScoreRulesWithTheirPoints()
        {
            Hashtable param = EventDetail(FEType.FE_Alliance, EVENT_TAB_STATUS.EVENT_DETAIL_TAB);
            try
            {
                m_game.Open("Event", param);
                // The rules page is ready once a title_desc label reads "How to Score".
                Assert.True(PlayerLoop.RunUntil(() => Shown("Event_uiwindow", "title_desc").Contains("How to Score"), 10f));
                // Rules are read only from under guide_info_root, so the window's other name_desc
                // labels are left out.
                UILabel[] rules = Child(GameObject.Find("Event_uiwindow"), "guide_info_root").GetComponentsInChildren<UILabel>();
                Assert.Equal(new[] { "Train a soldier", "Gather 1,000 resources", "Help an alliance member", "Kill a monster" },
                    rules.Where(l => l.name == "name_desc").Select(l => l.text).ToArray());
                // Points pair with the rule names by position, so "+10 pts" belongs to helping an
                // alliance member.
                Assert.Equal(new[] { "+2 pts", "+1 pts", "+10 pts", "+50 pts" }, rules.Where(l => l.name == "point_desc").Select(l => l.text).ToArray());
            }
            finally
            {
                m_game.Close("Event");
            }
        }

        // Event's detail, goal and rank tabs (their buttons) on the alliance event each show only their own part: the
        // detail's text, the goal rewards' title or the rank rewards' title
        [Fact]
        public void TheEventDetailsTabsEachShowOnlyTheirOwnContents()
        {
            Hashtable param = EventDetail(FEType.FE_Alliance, EVENT_TAB_STATUS.EVENT_DETAIL_TAB);
            // The three parts whose shown texts are flattened and compared below. For each tab,
            // exactly one text may show across all three.
            string[] parts = { "desc1", "goals_rewards_info_desc", "rank_rewards_info_desc" };
            try
            {
                GameObject window = m_game.Open("Event", param);
                // On the detail tab only desc1 shows. The goal and rank titles must be hidden.
                Assert.True(PlayerLoop.RunUntil(() => parts.SelectMany(p => Shown("Event_uiwindow", p)).SequenceEqual(new[] { "Score points to win rewards." }), 10f));
                Assert.True(UICamera.Click(Child(window, "solo_goal_tab_btn")));
                // The goal tab shows only the goal rewards' title. The rank tab's check follows
                // the same pattern.
                Assert.True(PlayerLoop.RunUntil(() => parts.SelectMany(p => Shown("Event_uiwindow", p)).SequenceEqual(new[] { "Goal Rewards" }), 10f));
                Assert.True(UICamera.Click(Child(window, "solo_rank_tab_btn")));
                Assert.True(PlayerLoop.RunUntil(() => parts.SelectMany(p => Shown("Event_uiwindow", p)).SequenceEqual(new[] { "Rank high when the event ends for more rewards." }), 10f));
            }
            finally
            {
                m_game.Close("Event");
            }
        }

        // ThemeEventContribution's layout: the members who scored show as rows ([N]member_item) with their ranks; a tap on
        // Bertram's row asks the server for him and shows him in PlayerInfo.
        [Fact]
        public void ThemeEventContributionRowsOpenTheMembersInfo()
        {
            Hashtable param = new Hashtable();
            param.Add("back_event_list", true);
            m_game.Open("ThemeEvent", param);
            try
            {
                // The contribution window is reached through ThemeEvent's button action. The wait
                // requires exactly two shown names.
                MsgManager.Broadcast(MsgHelper.Action("ThemeEvent", "action_contribution_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ThemeEventContribution_uiwindow") && Shown("ThemeEventContribution_uiwindow", "name_desc").Length == 2, 10f));
                Assert.Equal(new[] { "Aldric", "Bertram" }, Shown("ThemeEventContribution_uiwindow", "name_desc"));
                // Ranks follow the rows: 1 for the first scorer and 2 for the second.
                Assert.Equal(new[] { "1", "2" }, Shown("ThemeEventContribution_uiwindow", "rank_desc"));
                // The second scorer's row, built from 1002 with Util.AddParam. The player_info_get
                // below must carry the same number.
                GameObject bertram = Child(GameObject.Find("ThemeEventContribution_uiwindow"), Util.AddParam(1002) + "member_item");
                var asked = m_game.Requests("player_info_get", () => Assert.True(UICamera.Click(bertram)));
                Assert.Equal("1002", Assert.Single(asked)["key0"]);
                // EndsWith allows a tag before the member's name in PlayerInfo.
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("PlayerInfo_uiwindow").Any(l => l.name == "name_desc" && l.text.EndsWith("Bertram")), 10f));
            }
            finally
            {
                m_game.Close("PlayerInfo");
                m_game.Close("ThemeEventContribution");
                m_game.Close("ThemeEvent");
            }
        }

        // A tap on one of Lottery's best prizes (Brenna's Food) pops its detail up beside it
        [Fact]
        public void LotteryBestPrizeTapShowsItsDetail()
        {
            GameObject window = m_game.Open("Lottery", new Hashtable());
            try
            {
                // No item_name label shows before the tap.
                Assert.Empty(Shown("Lottery_uiwindow", "item_name"));
                Assert.True(UICamera.Click(Child(window, Util.AddParam(1) + "best_prize_item")));
                // After the tap on row 1, exactly one item detail shows, naming the prize.
                Assert.True(PlayerLoop.RunUntil(() => Shown("Lottery_uiwindow", "item_name").Length == 1, 5f));
                Assert.Equal(new[] { "Food" }, Shown("Lottery_uiwindow", "item_name"));
            }
            finally
            {
                m_game.Close("Lottery");
            }
        }

        // A lucky point campaign (served for this test: the served lottery is the daily one): its draw spins to the served
        // prize and shows it on the prize page, whose claim button brings the wheel back; the goal reward page lists its
        // goals, and the claim button of the goal reached (100 of the player's 150 points) sends its claim and marks it
        // claimed, the goal not reached (300) shows no claim.
        [Fact]
        public void LotteryCampaignDrawAndGoalClaim()
        {
            JsonNode bag = m_game.Server.GetTable("svr_bag");
            JsonNode lottery = m_game.Server.GetTable("svr_daily_lottery");
            // A JSON round trip copies the served lottery, so the changes below leave the saved
            // table as it was.
            JsonNode campaign = JsonNode.Parse(lottery.ToJsonString());
            // lottery_type 2 makes the copy a campaign. campain_info, used as named, brings 150
            // lucky points and two goals, at 100 and at 300 points.
            campaign["common_info"]["lottery_type"] = 2;
            campaign["campain_info"] = JsonNode.Parse(@"{ ""start_time"": 1796800000, ""end_time"": 1900000000, ""lucky_point"": 150, ""claimed_goal"": [],
                ""lucky_point_goal"": { ""0"": { ""point"": 100, ""reward_list"": [[3, 0, 5000]] }, ""1"": { ""point"": 300, ""reward_list"": [[1, 0, 10]] } } }");
            m_game.Server.PutTable("svr_daily_lottery", campaign);
            // The reload brings the campaign to the game before Lottery opens.
            m_game.Reload();
            GameObject window = m_game.Open("Lottery", new Hashtable());
            try
            {
                var spin = m_game.Requests("lottery_spin", () => Assert.True(UICamera.Click(Child(window, "activity_draw_btn"))));
                // key0 follows the served lottery_type: "2" here, where the daily draw's request
                // carried "1".
                Assert.Equal("2", spin.Single()["key0"]);
                // The prize page is ready once exactly one prize_neme_lb label shows.
                Assert.True(PlayerLoop.RunUntil(() => Shown("Lottery_uiwindow", "prize_neme_lb").Length == 1, 20f));
                Assert.Equal(new[] { "x10000" }, Shown("Lottery_uiwindow", "prize_number_lb"));
                // the draw hid the wheel's close button: the prize page has its own
                Assert.True(Child(Child(window, "prize_page"), "close_btn").activeInHierarchy);
                Assert.True(UICamera.Click(Child(window, "prize_claim_btn")));
                // The claim hides the prize page within 5 s.
                Assert.True(PlayerLoop.RunUntil(() => !Child(window, "prize_page").activeInHierarchy, 5f));

                Assert.True(UICamera.Click(Child(window, "activity_goal_reward_btn")));
                // The goal page counts as ready once it shows both goals' lucky_point_lb labels.
                Assert.True(PlayerLoop.RunUntil(() => Shown("Lottery_uiwindow", "lucky_point_lb").Length == 2, 5f));
                GameObject reached = Child(window, Util.AddParam(0) + "lucky_point_goal_item");
                // Goal 1 needs 300 points against the player's 150, so its claim button stays
                // hidden.
                Assert.False(Child(Child(window, Util.AddParam(1) + "lucky_point_goal_item"), "lucky_point_claim_btn").activeInHierarchy);
                // Goal 0 needs 100 and the player has 150, so its claim is sent with key0 "0", the
                // goal's key in lucky_point_goal.
                var claim = m_game.Requests("lottery_event_claim", () => Assert.True(UICamera.Click(Child(reached, "lucky_point_claim_btn"))));
                Assert.Equal("0", claim.Single()["key0"]);
                // Read right after the request, with no wait: the row swaps its claim button for
                // the claimed status as soon as the answer is taken.
                Assert.True(Child(reached, "lucky_point_claimed_status").activeInHierarchy);
                Assert.False(Child(reached, "lucky_point_claim_btn").activeInHierarchy);
            }
            finally
            {
                m_game.Close("Lottery");
                // The served daily lottery goes back and the game reloads, so later Lottery tests
                // meet the daily draw. The bag is put back last.
                m_game.Server.PutTable("svr_daily_lottery", lottery);
                m_game.Reload();
                m_game.PutBack("svr_bag", bag);
            }
        }

        // A tap on a past event in ThemeEventHistory shows its ranking (svr_theme_event_history_list's result): the
        // player's place first, then the top players; a tap on a player's row opens PlayerInfo on them.
        [Fact]
        public void ThemeEventHistoryEventTappedShowsItsRankingAndAPlayerTappedOpensPlayerInfo()
        {
            GameObject window = m_game.Open("ThemeEventHistory", new Hashtable());
            try
            {
                // Waits until the row exists, since Child gives null before the history has been
                // drawn.
                Assert.True(PlayerLoop.RunUntil(() => Child(window, "[5001]event_list_item") != null, 10f));
                Assert.True(UICamera.Click(Child(window, "[5001]event_list_item")));
                // Ten frames let the ranking fill before its names are read.
                PlayerLoop.RunFrames(10);
                // The player's own place comes first, then the top players. Names carry the
                // alliance tag in parentheses where there is one.
                Assert.Equal(new[] { "Aldric", "(IRW)Brenna", "Bertram", "(IRW)Corliss" }, window.GetComponentsInChildren<UILabel>()
                    .Where(l => l.name == "name_desc").Select(l => l.text).ToArray());
                // The row whose name holds 1002 opens PlayerInfo on that player.
                Assert.True(UICamera.Click(Child(window, "[1002]rank_list_item")));
                Assert.True(PlayerLoop.RunUntil(() => Program.Labels("PlayerInfo_uiwindow").Any(l => l.name == "name_desc" && l.text == "Bertram"), 10f));
            }
            finally
            {
                m_game.Close("PlayerInfo");
                m_game.Close("ThemeEventHistory");
            }
        }

        // Event's list, opened from the Event Center, shows each served event once with only its own status: the two theme
        // events (Dragon Hunt, the alliance's; the alliance event, type 0, EventModel leaves to Alliance's missions); the row of the kingdom event, not served, stays
        // hidden (shown again, it held the labels of the row it was before: a second Dragon Hunt). A tap on Dragon Hunt's
        // theme status opens ThemeEvent
        [Fact]
        public void EventListShowsEachServedEventOnceAndItsThemeRowOpensThemeEvent()
        {
            // Event is opened with building_pos 63, the number of the Event Center that the
            // building test takes out of the city.
            m_game.Open("Event", new Hashtable { { "building_pos", 63 } });
            try
            {
                // Ten more frames after Dragon Hunt first shows let the other rows settle before
                // they are read.
                Assert.True(PlayerLoop.RunUntil(() => Shown("Event_uiwindow", "name_desc").Contains("Dragon Hunt"), 10f));
                PlayerLoop.RunFrames(10);
                Transform root = Child(GameObject.Find("Event_uiwindow"), "event_list_root").transform;
                // Only the direct children of event_list_root that are active and named as list
                // rows are taken.
                List<Transform> rows = Enumerable.Range(0, root.childCount).Select(i => root.GetChild(i))
                    .Where(t => t.gameObject.activeInHierarchy && t.name.EndsWith("event_list_item")).ToList();
                // Each row is described as its name followed by its active statuses. The
                // descriptions are sorted so the order of rows does not matter, giving for example
                // "[1000]event_list_item theme_event_status".
                Assert.Equal(new[] { "[1000]event_list_item theme_event_status", "[999]event_list_item theme_event_status" },
                    rows.Select(r => r.name + " " + string.Join(",", new[] { "normal_event_status", "theme_event_status" }.Where(s => r.Find(s).gameObject.activeSelf))).OrderBy(s => s).ToArray());
                // Empty names are dropped before sorting, so only rows with a shown name count.
                Assert.Equal(new[] { "Alliance Muster", "Dragon Hunt" }, Shown("Event_uiwindow", "name_desc").Where(t => t != "").OrderBy(t => t).ToArray());
                // The theme status of row 999 is clicked, not the row itself.
                Assert.True(UICamera.Click(rows.Single(r => r.name == "[999]event_list_item").Find("theme_event_status").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ThemeEvent_uiwindow"), 10f));
            }
            finally
            {
                m_game.Close("ThemeEvent");
                m_game.Close("Event");
            }
        }

        // A member's tap on the alliance theme event's row in Event opens AllianceThemeEvent on its event page (the served
        // event's title, description and scoring); a tap on the goals tab shows the alliance's points on the progress bar
        // and hides the event page, the rank tab when the ranking was updated (lately), the contribution tab lists the
        // members who scored, and a tap on a member asks the
        // server for that player. ThemeEvent's alliance tab, for him, keeps its progress bar beside its status group
        [Fact]
        public void AllianceThemeEventShowsItsPagesAndAMembersTapAsksForThePlayer()
        {
            m_game.Open("AllianceRecommend", new Hashtable());
            MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_join_alliance_btn"), new Hashtable());
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => AllianceModel.HasJoin(), 10f));
                m_game.Open("Event", new Hashtable { { "building_pos", 63 } });
                GameObject row = null;
                // the alliance theme's row (1000), not the event of type 1000 named alike
                Assert.True(PlayerLoop.RunUntil(() => (row = GameObject.Find("Event_uiwindow").GetComponentsInChildren<Transform>().Where(t => t.name == "theme_event_status" && t.parent.name == "[1000]event_list_item").Select(t => t.parent.gameObject).FirstOrDefault()) != null, 10f));
                Assert.True(UICamera.Click(row.transform.Find("theme_event_status").gameObject));
                // The window counts as ready once exactly one event_info_desc shows.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("AllianceThemeEvent_uiwindow") && Shown("AllianceThemeEvent_uiwindow", "event_info_desc").Length == 1, 10f));
                GameObject window = GameObject.Find("AllianceThemeEvent_uiwindow");
                // The event page's two name labels in order: the scoring rule and the event's own
                // name.
                Assert.Equal(new[] { "Train a soldier", "Alliance Muster" }, Shown("AllianceThemeEvent_uiwindow", "name_desc"));
                Assert.Equal(new[] { "Train troops together to score points." }, Shown("AllianceThemeEvent_uiwindow", "event_info_desc"));
                Assert.True(UICamera.Click(Child(window, "goal_tab_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Shown("AllianceThemeEvent_uiwindow", "label_desc").SequenceEqual(new[] { "(5,000)", "(10,000)" }), 10f));
                Assert.Equal(new[] { "5,200" }, Shown("AllianceThemeEvent_uiwindow", "cur_points_desc"));
                // The event description is gone with the event page once the goal tab shows.
                Assert.Empty(Shown("AllianceThemeEvent_uiwindow", "event_info_desc"));
                Assert.True(UICamera.Click(Child(window, "rank_tab_btn")));
                // The rank tab counts as ready once exactly one refresh label shows. Only its
                // fixed start is checked.
                Assert.True(PlayerLoop.RunUntil(() => Shown("AllianceThemeEvent_uiwindow", "refresh_time_desc").Length == 1, 10f));
                Assert.StartsWith("Last updated: 2026-", Shown("AllianceThemeEvent_uiwindow", "refresh_time_desc").Single());
                Assert.True(UICamera.Click(Child(window, "contribution_tab_btn")));
                Assert.True(PlayerLoop.RunUntil(() => Shown("AllianceThemeEvent_uiwindow", "name_desc").Contains("Bertram"), 10f));
                // No goal labels are left on the contribution tab.
                Assert.Empty(Shown("AllianceThemeEvent_uiwindow", "label_desc"));
                // The second scorer's row, found by its full name [1002]member_item, sends exactly
                // one player_info_get carrying "1002".
                var asked = m_game.Requests("player_info_get", () => Assert.True(UICamera.Click(Child(window, "[1002]member_item"))));
                Assert.Equal("1002", asked.Single()["key0"]);
                // Event is still open under AllianceThemeEvent. Its row 999's theme status opens
                // ThemeEvent.
                Assert.True(UICamera.Click(Child(GameObject.Find("Event_uiwindow"), "[999]event_list_item").transform.Find("theme_event_status").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ThemeEvent_uiwindow"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("ThemeEvent", "action_alliance_tab_btn"), new Hashtable());
                // GameObject.Find by path finds the bar only when every object on that path is
                // active, so this wait also shows that the alliance tab is on.
                Assert.True(PlayerLoop.RunUntil(() => GameObject.Find("ThemeEvent_uiwindow/theme_tab_root/alliance_root/point_progress_bar") != null, 10f));
                // its alliance goals on the progress bar and the alliance's points
                Assert.True(PlayerLoop.RunUntil(() => Shown("ThemeEvent_uiwindow", "label_desc").SequenceEqual(new[] { "(1,500)", "(3,000)" }), 10f));
                // The alliance's 2,000 points lie between its goals of 1,500 and 3,000.
                Assert.Equal(new[] { "2,000" }, Shown("ThemeEvent_uiwindow", "cur_points_desc"));
            }
            finally
            {
                m_game.Close("ThemeEvent");
                m_game.Close("PlayerInfo");
                m_game.Close("AllianceThemeEvent");
                m_game.Close("Event");
                m_game.LeaveTheAlliance();
            }
        }

        // ThemeEvent's send button, for a member, opens GiftSelectMember on the points above the last goal reached
        // (user_goal_get 1: 1,200 less the 1,000 of the first goal); the member picked, ThemeEventScoreDonate offers them
        [Fact]
        public void ThemeEventsSendOffersThePointsAboveTheGoalReached()
        {
            m_game.Open("AllianceRecommend", new Hashtable());
            MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_join_alliance_btn"), new Hashtable());
            try
            {
                // The player must have joined before ThemeEvent opens, since the send button only
                // offers members for a player in an alliance.
                Assert.True(PlayerLoop.RunUntil(() => AllianceModel.HasJoin(), 10f));
                Assert.NotNull(m_game.Open("ThemeEvent", new Hashtable { { "back_event_list", true } }));
                Assert.True(PlayerLoop.RunUntil(() => Shown("ThemeEvent_uiwindow", "name_lb").Contains("Dragon Hunt"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("ThemeEvent", "action_send_btn"), new Hashtable());
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("GiftSelectMember_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                GameObject select = GameObject.Find("GiftSelectMember_uiwindow");
                // Row 2001's select box is clicked inside its own row, since every row has an
                // item_select_box_btn.
                Assert.True(UICamera.Click(Child(Child(select, "[2001]member_list_item"), "item_select_box_btn")));
                // Single requires exactly one next_btn in GiftSelectMember.
                Assert.True(UICamera.Click(select.GetComponentsInChildren<Transform>().Single(t => t.name == "next_btn").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("ThemeEventScoreDonate_uiwindow"), 10f));
                Assert.Equal(new[] { "200" }, Shown("ThemeEventScoreDonate_uiwindow", "extra_point_desc"));
            }
            finally
            {
                m_game.Close("ThemeEventScoreDonate");
                m_game.Close("GiftSelectMember");
                m_game.Close("ThemeEvent");
                m_game.LeaveTheAlliance();
            }
        }

        // A past event's player ranked below every rank reward bracket (11th: the brackets end at 10) opens EventReward
        // on no reward, not the last bracket's
        [Fact]
        public void EventHistoryPlayerRankedBeyondTheRewardsOpensEventRewardOnNoReward()
        {
            JsonNode history = m_game.Server.GetTable("svr_event_history_list");
            // A JSON round trip copies the served history, so the saved one stays as it was.
            JsonNode served = JsonNode.Parse(history.ToJsonString());
            // A player ranked 11 is appended to the result of the first entry of history list "1".
            served["1"][0]["result"]["rank_result"].AsArray().Add(JsonNode.Parse(@"{ ""id"": 2004, ""name"": ""Dunstan"", ""score"": 900, ""rank"": 11, ""sid"": 1, ""al_short_name"": """" }"));
            m_game.Server.PutTable("svr_event_history_list", served);
            try
            {
                m_game.Requests("event_history_info_get", () => m_game.Open("Event", EventDetail(FEType.FE_Solo, EVENT_TAB_STATUS.EVENT_HISTORY_TAB)));
                // Index 2 is the third row of that past event: two served players, then the one
                // appended above.
                Assert.True(UICamera.Click(Child(GameObject.Find("Event_uiwindow"), Util.AddParam(0) + Util.AddParam(2) + "player_item")));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("EventReward_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                Assert.Equal(new[] { "Dunstan" }, Shown("EventReward_uiwindow", "player_name"));
                // No reward name shows for rank 11.
                Assert.Empty(Shown("EventReward_uiwindow", "name_desc"));
            }
            finally
            {
                m_game.Close("EventReward");
                m_game.Close("Event");
                // The history is put back through event_history_info_get, the request that brings
                // it to the game.
                m_game.PutBack("svr_event_history_list", history, "event_history_info_get");
            }
        }

        // ThemeEvent's rank tab while nobody is ranked yet says so; opened again once the served ranking has players, it
        // lists them
        [Fact]
        public void ThemeEventsRankTabListsThePlayersRankedAfterAnEmptyRanking()
        {
            JsonNode events = m_game.Server.GetTable("svr_theme_event_list");
            JsonNode empty = JsonNode.Parse(events.ToJsonString());
            // The copy's ranking is emptied to an empty array. The saved events stay as served.
            empty["result"]["rank_result"] = new JsonArray();
            m_game.Server.PutTable("svr_theme_event_list", empty);
            try
            {
                m_game.Open("ThemeEvent", new Hashtable { { "back_event_list", true } });
                Assert.True(PlayerLoop.RunUntil(() => Shown("ThemeEvent_uiwindow", "name_lb").Contains("Dragon Hunt"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("ThemeEvent", "action_rank_tab_btn"), new Hashtable());
                // The rank tab counts as ready once its refresh label shows. No server_desc label
                // may show with nobody ranked.
                Assert.True(PlayerLoop.RunUntil(() => Shown("ThemeEvent_uiwindow", "refresh_time_desc").Length == 1, 10f));
                Assert.Empty(Shown("ThemeEvent_uiwindow", "server_desc"));
                // ThemeEvent is closed before the served list goes back, so the reopen below reads
                // the restored ranking.
                m_game.Close("ThemeEvent");
                m_game.Server.PutTable("svr_theme_event_list", events);
                m_game.Open("ThemeEvent", new Hashtable { { "back_event_list", true } });
                Assert.True(PlayerLoop.RunUntil(() => Shown("ThemeEvent_uiwindow", "name_lb").Contains("Dragon Hunt"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("ThemeEvent", "action_rank_tab_btn"), new Hashtable());
                // Reopened, the rank tab shows four server_desc labels, one for each ranked entry.
                Assert.True(PlayerLoop.RunUntil(() => Shown("ThemeEvent_uiwindow", "server_desc").Length == 4, 10f));
            }
            finally
            {
                m_game.Close("ThemeEvent");
                m_game.PutBack("svr_theme_event_list", events, "all_event_get");
            }
        }

        // A theme event with a single goal (2,000, above the player's 1,200 points): ThemeEvent's goal tab shows that
        // goal on the progress bar and the player's points
        [Fact]
        public void ThemeEventsGoalTabShowsASingleGoal()
        {
            JsonNode theme = m_game.Server.GetTable("svr_theme_event_list");
            JsonNode single = JsonNode.Parse(theme.ToJsonString());
            // Removing the first user goal leaves only the 2,000 goal, where the served event had
            // goals at 1,000 and 2,000.
            single["reward"]["user_goal_reward"].AsArray().RemoveAt(0);
            m_game.Server.PutTable("svr_theme_event_list", single);
            try
            {
                Assert.NotNull(m_game.Open("ThemeEvent", new Hashtable { { "back_event_list", true } }));
                Assert.True(PlayerLoop.RunUntil(() => Shown("ThemeEvent_uiwindow", "name_lb").Contains("Dragon Hunt"), 10f));
                MsgManager.Broadcast(MsgHelper.Action("ThemeEvent", "action_goal_tab_btn"), new Hashtable());
                // The bar shows exactly that one goal.
                Assert.True(PlayerLoop.RunUntil(() => Shown("ThemeEvent_uiwindow", "label_desc").SequenceEqual(new[] { "(2,000)" }), 10f));
                // The player's 1,200 points show even though they lie below the only goal.
                Assert.Equal(new[] { "1,200" }, Shown("ThemeEvent_uiwindow", "cur_points_desc"));
            }
            finally
            {
                m_game.Close("ThemeEvent");
                // The served list goes back through all_event_get after ThemeEvent closes.
                m_game.PutBack("svr_theme_event_list", theme, "all_event_get");
            }
        }
    }
}
