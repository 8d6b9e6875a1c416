/*
 * Starts one copy of the game for a test collection, with an in-process game server and settings
 * directories of its own, and gives tests ways to drive it as a player would. The constructor
 * starts the server, points the game at it, builds the start scene and runs frames until Main is
 * open. Helpers then broadcast the game's own actions or click its buttons, and run frames until a
 * condition holds or a timeout passes. Requests reads the server's log of requests and keeps the
 * ones a single action caused. Dispose quits the game before stopping the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GamePlayer;
using GameServer = GameServerStandIn.GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // One game for the whole suite, started as the player starts it: the server stand-in in-process, the game's
    // settings pointed at it, the start scene with GameStart, frames until the login is over and Main is open.
    public sealed class GameFixture : IDisposable
    {
        /// <summary>
        /// Tests read Server.Requests and call PutTable through this; it is set once, in the
        /// constructor.
        /// </summary>
        public GameServer Server { get; private set; }

        public GameFixture()
        {
            // A new GUID in "N" format gives 32 hex digits, so each run gets a directory of its
            // own for data and preferences.
            string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            Environment.SetEnvironmentVariable("GAME_PREFS_DIR", dir);
            Server = new GameServer();
            Server.Log = s => { };
            // Start is given 0 and returns the port that the game is then pointed at.
            int port = Server.Start(0);
            Program.PointGameAt("127.0.0.1", port);
            Program.MakeStartScene();
            PlayerLoop.Pace = true;
            // WaitForMain returns false after 90 seconds, and the fixture then throws, so no test
            // runs against a game that never logged in.
            if (!WaitForMain())
            {
                throw new InvalidOperationException("the game did not log in to the Main window");
            }
            CloseLoginTips();
        }

        // The news served with the first login pop one after the other: the finished task (TaskEncourage), the bounty's
        // node reached (BountyReward), the rating (Rate), the event goals (svr_event_reward_window); the player closes each
        // with its button
        public void CloseLoginTips()
        {
            // The order must match the order in which the tips pop up, because each step waits for
            // its own window before it clicks.
            foreach (string tip in new[] { "TaskEncourage/ok_btn", "BountyReward/close_btn", "Rate/close_btn", "ThemeEventRewardTip/close_btn", "EventRewardTip/close_btn" })
            {
                // For "TaskEncourage/ok_btn", window is "TaskEncourage" plus WINDOW_END, and the
                // button's path is that window followed by "/ok_btn".
                string window = tip.Substring(0, tip.IndexOf('/')) + WindowManager.WINDOW_END;
                // The result is ignored: if a tip does not appear within 15 seconds, the loop goes
                // on to the click anyway.
                PlayerLoop.RunUntil(() => Program.IsOpen(window), 15f);
                UICamera.Click(GameObject.Find(window + tip.Substring(tip.IndexOf('/'))));
                PlayerLoop.RunFrames(5);
            }
        }

        /// <summary>
        /// Returns true once the condition holds within the given seconds and false on timeout. The
        /// constructor throws on false, and Reload asserts the result.
        /// </summary>
        public bool WaitForMain(float seconds = 90f)
        {
            // a reload destroys the windows at the end of its frame and starts a new login (DataManager.LoginOver unset);
            // the login is over when its window has gone
            PlayerLoop.RunFrame();
            // Running one frame first lets a reload destroy the old windows, so the old Main
            // cannot satisfy the condition.
            return PlayerLoop.RunUntil(() => DataManager.LoginOver && Program.IsOpen("Main_uiwindow") && !Program.IsOpen("Login_uiwindow"), seconds);
        }

        // The served tables reach the game with the answers of its login: it reloads and logs in again.
        public void Reload()
        {
            MsgManager.Broadcast(MsgHelper.Action("system", "reload"));
            PlayerLoop.RunFrames(5);
            Assert.True(WaitForMain());
        }

        // A served table put back as it was (a test's writes undone); the next answer that carries it (a plain login_get, or
        // the command it is sent with) brings it to the game.
        public void PutBack(string table, System.Text.Json.Nodes.JsonNode saved, string command = "login_get")
        {
            Server.PutTable(table, saved);
            // The command is sent through the game's own request path, and Requests waits until
            // the server has logged it.
            Requests(command, () => NetProtocol.AsyncRequest(new MdNetParam(Const.s_server_url, command, 0, false, false, false, false, false)));
        }

        // Opens a window the way the game's callers do, and runs frames until it stands in the scene.
        public GameObject Open(string plugin, Hashtable param = null, float seconds = 10f)
        {
            MsgManager.Broadcast(MsgHelper.Action(plugin, "action_open"), param ?? new Hashtable());
            // The wait's result is ignored, so the returned GameObject is null if the window never
            // opens.
            PlayerLoop.RunUntil(() => Program.IsOpen(plugin + WindowManager.WINDOW_END), seconds);
            PlayerLoop.RunFrames(5);
            return GameObject.Find(plugin + WindowManager.WINDOW_END);
        }

        // Runs an action as its button does and returns the requests of a command the server gets meanwhile: waits for the
        // first (a loaded machine may take three times as long as given), then a second for its answer.
        public List<Dictionary<string, string>> Requests(string command, Action act, float seconds = 2f)
        {
            // Counting before act marks where this action's requests begin: if 12 are logged,
            // Skip(12) only looks at the new ones. The list is read under its lock each time.
            List<Dictionary<string, string>> all = Server.Requests;
            int before;
            lock (all)
            {
                before = all.Count;
            }
            act();
            // With the default of 2 seconds this waits up to 6. On timeout it goes on and the
            // result may be empty.
            PlayerLoop.RunUntil(() => { lock (all) { return all.Skip(before).Any(r => r["command"] == command); } }, seconds * 3);
            // One more second lets the answer arrive and gathers any further requests of the same
            // command.
            PlayerLoop.Run(1f);
            lock (all)
            {
                // Returns every matching request after the mark, in logged order.
                return all.Skip(before).Where(r => r["command"] == command).ToList();
            }
        }

        public void Close(string plugin)
        {
            MsgManager.Broadcast(MsgHelper.Action(plugin, "action_close"), new Hashtable());
            PlayerLoop.RunFrames(5);
        }

        // the texts of the labels of that name that show (active in the hierarchy) under a window
        public static string[] Shown(string plugin, string name)
        {
            GameObject go = GameObject.Find(plugin + WindowManager.WINDOW_END);
            // Without the true argument, GetComponentsInChildren returns only active labels. A
            // missing window gives an empty array.
            return go == null ? new string[0] : go.GetComponentsInChildren<UILabel>().Where(l => l.name == name).Select(l => l.text).ToArray();
        }

        // AllianceRecommend's join (al_join): the player joins the first recommended alliance, Iron Wolves (3001), and the
        // Alliance window opens on it
        public void JoinTheFirstRecommendedAlliance()
        {
            Open("AllianceRecommend", new Hashtable());
            MsgManager.Broadcast(MsgHelper.Action("AllianceRecommend", "action_join_alliance_btn"), new Hashtable());
            // Assert.True turns a timed-out wait into a failed test.
            Assert.True(PlayerLoop.RunUntil(() => UserData.GetAllianceId() == 3001, 10f));
            Assert.True(PlayerLoop.RunUntil(() => Program.IsOpen("Alliance_uiwindow"), 10f));
        }

        // AllianceDetails' join (al_join), as ManorRank opens the king's alliance's details: the player joins Crown Guard (7001)
        public void JoinCrownGuard()
        {
            GameObject details = Open("AllianceDetails", new Hashtable { { "top", true }, { "aid", 7001 } });
            // Passing true includes inactive objects in the search, and First throws if no child
            // has that name.
            Assert.True(UICamera.Click(details.GetComponentsInChildren<Transform>(true).First(t => t.name == "can_request_to_jion_btn").gameObject));
            Assert.True(PlayerLoop.RunUntil(() => UserData.GetAllianceId() == 7001, 10f));
        }

        // the Main screen's world button: the map asks the server for the tiles around the city and keeps what it serves
        public void OpenWorldMap()
        {
            MsgManager.Broadcast(MsgHelper.Action("MainMetro", "action_world_map_btn"), new Hashtable());
            Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetCurScene() == "WorldMap" && GameObject.Find("WorldMap_scene") != null, 20f));
            // Waits until MapModel reports the tile at that coordinate as valid, which needs the
            // served tiles to have arrived.
            Assert.True(PlayerLoop.RunUntil(() => MapModel.GetTile(new Coord(127, 251)).m_is_valid, 20f));
            PlayerLoop.RunFrames(30);
        }

        // From the world map back to the city: the map's windows closed, the main scene again, Main open
        public void BackToTheCity()
        {
            Close("MarchSelect");
            Close("WorldmapTile");
            Close("Error");
            MdUtil.SwitchToMainScene();
            // Also waits for Cloud_uiwindow to go; the result is not checked, and the 60 frames
            // that follow let the city settle.
            PlayerLoop.RunUntil(() => SceneManager.GetCurScene() == "FreeMap" && Program.IsOpen("Main_uiwindow") && !Program.IsOpen("Cloud_uiwindow"), 20f);
            PlayerLoop.RunFrames(60);
        }

        // Leaves the alliance, if the player is in one, through AllianceLeave's confirm and closes the alliance's windows
        public void LeaveTheAlliance()
        {
            // An alliance id of 0 means the player is in no alliance, so the confirm is only sent
            // when there is one to leave.
            if (UserData.GetAllianceId() != 0)
            {
                Open("AllianceLeave");
                MsgManager.Broadcast(MsgHelper.Action("AllianceLeave", "action_confrm_btn"), new Hashtable());
                PlayerLoop.RunUntil(() => UserData.GetAllianceId() == 0, 10f);
                PlayerLoop.RunFrames(10);
            }
            // These closes run whether or not the player was in an alliance.
            Close("AllianceLeave");
            Close("Alliance");
            Close("AllianceRecommend");
        }

        public void Dispose()
        {
            // The game gets one frame to act on Quit while the server is still up, and only then
            // does the server stop.
            Application.Quit();
            PlayerLoop.RunFrame();
            Server.Stop();
        }
    }

    /// <summary>
    /// xUnit creates one GameFixture for all test classes marked with the "Game" collection and
    /// disposes of it after the last of them has run.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
