/*
 * Drives the logged-in game through xUnit facts that share one GameFixture, so every fact works on
 * the same session and must leave it as it found it. Each fact acts as the player or the server
 * would, by broadcasting MsgHelper actions, clicking NGUI objects through UICamera, or changing
 * the fixture server's tables and errors. It then pumps PlayerLoop until a window opens or a label
 * reads as expected. Facts that change served data or open windows undo that in finally blocks,
 * reloading where a table changed, so the next fact starts from Main again.
 */
using System.Collections;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Sharing the "Game" collection makes xUnit give these facts the same fixture instance and run
    /// them one at a time, never alongside other classes in that collection.
    /// </summary>
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture m_game;

        /// <summary>
        /// xUnit builds the class anew for each fact and passes in the collection's shared fixture,
        /// so only the fixture's state carries from one fact to the next.
        /// </summary>
        public StartTests(GameFixture game)
        {
            m_game = game;
        }

        static string Label(string window, string name)
        {
            // Takes the first label with exactly that object name in the window. When none matches
            // it returns null rather than throwing, so an assert can compare the result with an
            // expected text directly.
            UILabel label = Program.Labels(window).FirstOrDefault(l => l.name == name);
            return label == null ? null : label.text;
        }

        // login_get and the update check go on their own timers: a chat answer leaves login_get's where it was (svr_login
        // goes only with the answers that fetch it), and op_md5 has set the update check's
        [Fact]
        public void LoginGetAndTheUpdateCheckKeepTheirTimers()
        {
            // One second of loop runs before the run time is sampled, so timer changes still
            // pending from earlier frames are done and cannot be taken for an effect of the chat
            // request.
            PlayerLoop.Run(1f);
            long run_time = TimerManager.GetTimer((int)RequestType.base_data).m_run_time;
            // Exactly one chat request must go out for the single get-message call. The comparison
            // below then shows that answering it left base_data's run time unchanged.
            Assert.Single(m_game.Requests("chat", () => NetProtocol.AsyncRequest(ChatModel.RequestGetMessage(true))));
            Assert.Equal(run_time, TimerManager.GetTimer((int)RequestType.base_data).m_run_time);
            // The maintain timer only has to exist here; its run time is not checked.
            Assert.NotNull(TimerManager.GetTimer((int)RequestType.maintain));
        }

        [Fact]
        public void LoginOpensMainWithTheServedPlayer()
        {
            // Main's labels show the served values formatted, for example force with a thousands
            // separator as "48,250".
            Assert.True(DataManager.LoginOver);
            Assert.Equal("Aldric", UserData.GetUserName());
            Assert.Equal("12", Label("Main_uiwindow", "lv_lb"));
            Assert.Equal("48,250", Label("Main_uiwindow", "force_lb"));
            Assert.Equal("350", Label("Main_uiwindow", "gem_num_lb"));
        }

        // Main's status groups switch under parents of their own: the VIP label stays through the user info's updates
        // (its VIP status switched beside it), the buff icon's tween root through the icons' (the buff status beside it),
        // and the task button (its task status switched beside it) opens Task
        [Fact]
        public void MainKeepsTheVipLabelAndTheTaskButtonThroughTheirStatusSwitches()
        {
            // Each broadcast is followed by two frames so Main's handlers can rebuild its widgets
            // before they are read.
            MsgManager.Broadcast(MsgHelper.Action("Main", "action_update_user_info"), null);
            PlayerLoop.RunFrames(2);
            Assert.Equal("VIP 10", Label("Main_uiwindow", "vip_lv_desc"));
            MsgManager.Broadcast(MsgHelper.Action("Main", "action_update_icon_status"), null);
            PlayerLoop.RunFrames(2);
            Assert.NotNull(GameObject.Find("Main_uiwindow/buff_info_root/buff_tween_root"));
            // Without the true argument GetComponentsInChildren skips inactive objects, so the
            // task button is found only if its status group left it shown.
            Transform task = GameObject.Find("Main_uiwindow").GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == "task_btn");
            try
            {
                // The null check is inside the assert, so a missing button fails the fact instead
                // of throwing, and the click must also report that it hit.
                Assert.True(task != null && UICamera.Click(task.gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Task_uiwindow"), 10f));
            }
            finally
            {
                // Task is closed even when an assert fails, so later facts don't find it open over
                // Main.
                m_game.Close("Task");
            }
        }

        [Fact]
        public void LoginErrorOpensTheErrorWindowThenAReloadLogsIn()
        {
            // The fixture server answers the init command with this error for as long as the key
            // stays in Errors.
            m_game.Server.Errors["init"] = 40001;
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("system", "reload"));
                // The wait allows sixty seconds because the reload goes through the whole login
                // before the error shows; Main must not have opened meanwhile.
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Error_uiwindow"), 60f));
                Assert.False(Program.IsOpen("Main_uiwindow"));
            }
            finally
            {
                // The error is removed before the second reload, so that reload logs in normally.
                // The wait for Main after the finally block then fails the fact if it does not.
                m_game.Server.Errors.Remove("init");
                MsgManager.Broadcast(MsgHelper.Action("system", "reload"));
            }
            Assert.True(m_game.WaitForMain());
        }

        // Main's queue: each row's buttons lie under the row, whose name the Ctl reads the action from. Two building
        // upgrades under way: a tap on the one's speed-up button opens SpeedUp on its time left, on the other's free button
        // (within the free time) sends free_speed_up for it.
        [Fact]
        public void MainsQueueRowsSpeedUpAndFreeTheirOwnActions()
        {
            // The served action list is kept so the finally block can put back exactly what was
            // there.
            System.Text.Json.Nodes.JsonNode actions = m_game.Server.GetTable("svr_action_list");
            long now = TimerManager.GameTime();
            // Builds one served row keyed by the id, which is also the first basic field. Its time
            // fields are now - 100, left + 100 and now + left, so the second always equals the
            // third minus the first. For id 9002 with left 60 they read now - 100, 160 and now +
            // 60.
            System.Func<long, int, long, string> upgrade = (id, pos, left) => "\"" + id + "\":{\"basic\":[" + id + ",1001,0,0,0,0,0," + (now - 100) + "," + (left + 100)
                + "," + (now + left) + ",1,0,0,0,0,0,1,1,1],\"param\":{\"id\":" + pos + ",\"pos\":" + pos + ",\"target_lv\":4}}";
            // Row 9001 gets 1800 s more than the free instant time, which is where the SpeedUp
            // regex below gets its lower bound of 30 minutes. Row 9002 gets 60 s.
            m_game.Server.PutTable("svr_action_list", System.Text.Json.Nodes.JsonNode.Parse("{" + upgrade(9001, 2, DataUtil.GetFreeInstantTime() + 1800) + "," + upgrade(9002, 3, 60) + "}"));
            // The client reads the changed table only on reload, so the rows appear in Main after
            // it.
            m_game.Reload();
            try
            {
                Transform[] parts = GameObject.Find("Main_uiwindow").GetComponentsInChildren<Transform>();
                // Buttons are told apart by their parent row's name, which carries the action id
                // in brackets. Single fails if that button under that row is missing or appears
                // twice.
                Assert.True(UICamera.Click(parts.Single(t => t.name == "speed_up_type" && t.parent.name == "[9001]progress_list_item").gameObject));
                Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("SpeedUp_uiwindow"), 10f));
                PlayerLoop.RunFrames(5);
                // The regex accepts 00:30:00 to 00:49:59, which leaves room for the seconds that
                // pass before the window reads the time.
                Assert.Matches("^00:(3[0-9]|4[0-9]):[0-9][0-9]$", Label("SpeedUp_uiwindow", "progress_bar"));
                m_game.Close("SpeedUp");
                // parts was collected before SpeedUp opened, so this lookup relies on Main's rows
                // not having been rebuilt since.
                var sent = m_game.Requests("free_speed_up", () => UICamera.Click(parts.Single(t => t.name == "free_type" && t.parent.name == "[9002]progress_list_item").gameObject));
                Assert.Equal("9002", Assert.Single(sent)["key0"]);
            }
            finally
            {
                m_game.Close("SpeedUp");
                // The saved table is put back and reloaded, so later facts see the original
                // actions.
                m_game.Server.PutTable("svr_action_list", actions);
                m_game.Reload();
            }
        }
    }
}
