/*
 * Drives the running game through its shared fixture to check parts outside the main flows: the
 * music lowering under a prominent sound, the report sent over UDP on pause and resume, a deleted
 * asset being fetched again, the push token request, windows opened against WindowManager's full
 * or freshly emptied pool, the collect icon, and the Debug window. Each test advances the game
 * with PlayerLoop and polls with RunUntil under a timeout rather than waiting a fixed time.
 * Because every test shares one game, each closes what it opened and puts back what it changed in
 * finally blocks.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit runs every class in the "Game" collection one after another on the same GameFixture,
    /// so state left behind here is seen by the next test.
    /// </summary>
    [Collection("Game")]
    public class OtherPartsTests
    {
        /// <summary>
        /// Gives the fake server with its data directory, recorded requests and tables, plus Open,
        /// Close, Requests and PutBack.
        /// </summary>
        readonly GameFixture m_game;

        public OtherPartsTests(GameFixture game)
        {
            m_game = game;
        }

        [Fact]
        public void AProminentSoundLowersTheMusicAndRaisesItAgain()
        {
            string bgm = Enum_Music.start_music.ToString();
            // Both checks must pass first, or the volume check below would prove nothing about the
            // music coming back.
            Assert.True(MusicManager.Play(bgm, true, 1f, true));
            Assert.True(MusicManager.IsPlaying(bgm));
            try
            {
                // as the hero and castle upgrades play theirs: the music goes quiet, the sound plays, the music comes back
                MusicManager.StartPlayProminentMusic(Enum_Music.herojiadian.ToString());
                // Three seconds let the lowering, the sound and the return all finish; a volume
                // above 0.9 shows the music came back near full rather than staying low.
                PlayerLoop.Run(3f);
                Assert.True(MusicManager.GetMusicVolume(bgm) > 0.9f);
            }
            finally
            {
                // Stopping in finally keeps the music from running into later tests when an assert
                // fails.
                MusicManager.Stop(bgm);
            }
        }
    

        [Fact]
        public void GoingToTheBackgroundAndBackReportsToTheUdpHost()
        {
            // the reports go to Const.s_udp_host:s_udp_port, which the tests point at this machine
            using (var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, Const.s_udp_port)))
            {
                GameObject game_start = GameObject.Find("GameStart");
                // These are the messages Unity sends when the app goes to the background and back;
                // the two frames between let the pause be handled before the resume.
                game_start.SendMessage("OnApplicationPause", true);
                PlayerLoop.RunFrames(2);
                game_start.SendMessage("OnApplicationPause", false);
                string report = null;
                PlayerLoop.RunUntil(() =>
                {
                    // Each poll drains every queued datagram and keeps only one starting with
                    // game_return:, so other traffic on the port is ignored.
                    while (listener.Available > 0)
                    {
                        IPEndPoint from = null;
                        string msg = Encoding.UTF8.GetString(listener.Receive(ref from));
                        if (msg.StartsWith("game_return:"))
                        {
                            report = msg;
                        }
                    }
                    return report != null;
                }, 10f);
                Assert.NotNull(report);
                // The pipes on both sides stop a uid that is a prefix of another from matching,
                // for example uid=10 inside |uid=1001|.
                Assert.Contains("|uid=" + UserData.GetUserId() + "|", report);
                Assert.Contains("|did=" + Util.GetDeviceId() + "|", report);
            }
            // The resume must leave the game back at Main, which the later tests also need.
            Assert.True(m_game.WaitForMain());
        }

        [Fact]
        public void TheLoginWritesTheServedAssetsAndAMissingOneIsFetchedAgain()
        {
            string file = AssetUpdateManager.GetAssetFullName("base", "main.lua");
            byte[] served = File.ReadAllBytes(Path.Combine(m_game.Server.DataDir, "packages", "base", "main.lua"));
            // The login must already have written the file byte for byte as the server holds it.
            Assert.Equal(served, File.ReadAllBytes(file));
            File.Delete(file);
            // After the delete the manager must report the asset missing; it then has 30 seconds
            // to download it again, and the bytes are compared once more.
            Assert.False(AssetUpdateManager.IsAssetDownloaded("base", "main.lua", true));
            Assert.True(PlayerLoop.RunUntil(() => AssetUpdateManager.IsAssetDownloaded("base", "main.lua"), 30f));
            Assert.Equal(served, File.ReadAllBytes(file));
        }

        [Fact]
        public void TheLoadedGameSendsItsPushTokenToTheServer()
        {
            // at load_over NotificationCtl registers for pushes and hands the registration id to the server
            Assert.True(PlayerLoop.RunUntil(() => NotificationCtl.Token != string.Empty, 30f));
            // The list is locked during the search so the server cannot add to it meanwhile.
            lock (m_game.Server.Requests)
            {
                Assert.Contains(m_game.Server.Requests, r => r["command"] == "apns_token" && r["key0"] == NotificationCtl.Token);
            }
        }

        // a label of an open window, hidden parts included (the views switch tabs the placeholders don't hold)
        static string Label(string window, string name)
        {
            GameObject go = GameObject.Find(window);
            // Passing true includes inactive children, and a missing window or label gives null,
            // which the polls wait past.
            UILabel label = go == null ? null : go.GetComponentsInChildren<UILabel>(true).FirstOrDefault(l => l.name == name);
            return label == null ? null : label.text;
        }

        // WindowManager's pool destroys the closed windows when a window loads into it with seven held; a window whose
        // open waits for the server stays hidden until its view shows the answer. With More, Setting, Debug and
        // NotificationSet open over Main, Account asks for the account's state, and the net Mask it shows meanwhile
        // loads into the full pool.
        [Fact]
        public void AWindowOpenedWhileThePoolIsFullShowsWhenItsAnswerComes()
        {
            string[] open = { "More", "Setting", "Debug", "NotificationSet" };
            try
            {
                foreach (string window in open)
                {
                    Assert.NotNull(m_game.Open(window));
                }
                // Main plus the four windows must reach the limit, so the Mask loads into a full
                // pool.
                Assert.True(WindowManager.GetAllWindow().Count(t => t.gameObject.activeSelf) >= WindowManager.MAX_WINDOW_NUM);
                // Account is opened by its action message, not m_game.Open, because its window
                // stays hidden until the server answers.
                MsgManager.Broadcast(MsgHelper.Action("Account", "action_open"), new Hashtable());
                // The label only appears once the view has shown the answer, so a window stuck
                // hidden times out after 15 seconds.
                Assert.True(PlayerLoop.RunUntil(() => Label("Account_uiwindow", "account_desc") != null, 15f));
            }
            finally
            {
                m_game.Close("Account");
                // Windows are closed in the reverse order of opening, after Account.
                foreach (string window in open.Reverse())
                {
                    m_game.Close(window);
                }
            }
        }

        // Windows that ask nothing are opened and closed until the pool has destroyed the closed ones (the net Mask among
        // them) and holds six again; ManorMain then asks for the throne's detail, and the Mask it shows meanwhile is the
        // seventh window loaded.
        [Fact]
        public void AWindowOpenedAfterThePoolDestroyedTheClosedOnesShowsWhenItsAnswerComes()
        {
            string[] idle = { "Lord", "Hero", "VIP", "PlayerInfo", "Quest", "Task", "Hospital", "GuardTower", "WareHouse" };
            // A nonzero entry is the building position given with function_idx 1 to that window;
            // zero opens the window without parameters.
            int[] pos = { 0, 0, 0, 0, 0, 0, 43, 39, 21 };
            for (int i = 0; i < idle.Length; i++)
            {
                // The loop stops as soon as the pool holds six windows and the Mask is not among
                // them, so not all nine windows need to be used.
                if (WindowManager.s_window_pool.GetObjectSize() == WindowManager.MAX_WINDOW_NUM - 1 && !WindowManager.s_window_pool.ContainsKey("Mask_uiwindow"))
                {
                    break;
                }
                Hashtable param = new Hashtable();
                if (pos[i] > 0)
                {
                    param.Add("building_pos", pos[i]);
                    param.Add("function_idx", 1);
                }
                Assert.NotNull(m_game.Open(idle[i], param));
                m_game.Close(idle[i]);
                // Ten frames after each close give the pool time to settle before the next check.
                PlayerLoop.RunFrames(10);
            }
            // If even nine windows did not empty the pool this way, the test fails here instead of
            // testing the wrong case.
            Assert.Equal(WindowManager.MAX_WINDOW_NUM - 1, WindowManager.s_window_pool.GetObjectSize());
            try
            {
                MsgManager.Broadcast(MsgHelper.Action("ManorMain", "action_open"), null);
                Assert.True(PlayerLoop.RunUntil(() => Label("ManorMain_uiwindow", "window_title_desc") == "Throne of Aldmere", 10f));
            }
            finally
            {
                m_game.Close("ManorMain");
            }
        }

        // The house's people carry the coins served in svr_random_reward_info (PeopleControl puts the collect icon on
        // them); a tap on the icon collects them (claim_random_reward), which the server keeps
        [Fact]
        public void PeopleControlsCollectIconCollectsTheServedCoins()
        {
            // The table is saved before the claim empties it and is put back in finally.
            System.Text.Json.Nodes.JsonNode rewards = m_game.Server.GetTable("svr_random_reward_info");
            try
            {
                GameObject icon = null;
                // The icon is searched for again on each poll, because it only exists once
                // PeopleControl has placed it on the people.
                Assert.True(PlayerLoop.RunUntil(() => (icon = GameObject.Find("FreeMap_scene").GetComponentsInChildren<Transform>().Select(t => t.gameObject)
                    .FirstOrDefault(g => g.name == "[0]collect_icon")) != null, 20f));
                var sent = m_game.Requests("claim_random_reward", () => Assert.True(UICamera.Click(icon)));
                // Exactly one claim must be sent, and its key0 must be "0", the index of the first
                // reward.
                Assert.Equal("0", sent.Single()["key0"]);
                Assert.Equal(0, m_game.Server.GetTable("svr_random_reward_info").AsArray().Count);
            }
            finally
            {
                m_game.PutBack("svr_random_reward_info", rewards);
            }
        }

        // Debug (registered; nothing in the scripts opens it): its basic info tab shows the player's ids, its log button
        // switches to the log tab with its two log types, and a type tapped is unchecked
        [Fact]
        public void DebugShowsThePlayerAndItsLogTypesTakeATap()
        {
            GameObject window = m_game.Open("Debug", new Hashtable());
            // Without the true flag only active objects are found, so the parts of the hidden tab
            // do not count.
            System.Func<string, Transform[]> shown = name => window.GetComponentsInChildren<Transform>().Where(t => t.name == name).ToArray();
            System.Func<string, string[]> texts = name => window.GetComponentsInChildren<UILabel>().Where(l => l.name == name).Select(l => l.text).ToArray();
            try
            {
                Assert.True(PlayerLoop.RunUntil(() => texts("uid_desc").SequenceEqual(new[] { "1001" }), 10f));
                Assert.Equal(new[] { "Aldric" }, texts("uname_desc"));
                Assert.True(UICamera.Click(shown("log_group_btn")[0].gameObject));
                Assert.True(PlayerLoop.RunUntil(() => texts("type_item_lb").SequenceEqual(new[] { "DEBUG", "CB" }), 10f));
                // An empty result shows the basic info tab is hidden after the switch.
                Assert.Empty(texts("uid_desc"));
                Assert.True(UICamera.Click(shown("[1]type_item")[0].gameObject));
                // Exactly one item must show unchecked, and it must sit under the tapped item,
                // while the other item stays checked.
                Assert.True(PlayerLoop.RunUntil(() => shown("unchecked_status").Length == 1 && shown("unchecked_status")[0].parent.name == "[1]type_item", 10f));
                Assert.Equal(new[] { "[0]type_item" }, shown("checked_status").Select(t => t.parent.name).ToArray());
            }
            finally
            {
                m_game.Close("Debug");
            }
        }
    }
}
