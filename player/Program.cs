// The player: does Unity's part for the game and no more. It starts the server stand-in in-process when nothing
// listens on its port, points the game at it through the game's own settings (Meau's parameters, Const's hosts),
// makes the start scene (a GameObject with GameStart and the fonts the scene's inspector sets), runs the frame loop
// and stops on Application.Quit or after the given seconds; then it prints the main screen's values.
//   dotnet run --project player -- [--seconds 30] [--port 27500] [--data DIR] [--error COMMAND=CODE]
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameServerStandIn;

namespace GamePlayer
{
    /// <summary>
    /// Every member is static, so the flags, the server and the game's static settings live for the
    /// one run that Main drives.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Main parses the arguments first, then starts or reuses a server, points the game at it,
        /// makes the start scene and runs frames. The process's exit code is 0 when login was seen
        /// to finish and 1 otherwise. An unknown argument prints the usage and returns 2 before
        /// anything starts.
        /// </summary>
        public static int Main(string[] args)
        {
            float seconds = 30f;
            int port = GameServerStandIn.Program.DEFAULT_PORT;
            string data = null;
            Dictionary<string, int> errors = new Dictionary<string, int>();
            for (int i = 0; i < args.Length; ++i)
            {
                // Each flag takes the following argument as its value, and the case then skips it
                // with ++i. For example, "--port 27600 --seconds 5" sets port 27600 and 5 seconds.
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    // InvariantCulture makes "1.5" parse as one and a half seconds whatever the
                    // machine's locale is.
                    case "--seconds": seconds = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); ++i; break;
                    case "--port": port = int.Parse(value); ++i; break;
                    case "--data": data = value; ++i; break;
                    case "--error":
                        // "--error login=3" splits at '=' into "login" and "3". A later --error
                        // for the same command replaces the earlier code, because the dictionary
                        // indexer overwrites it.
                        string[] kv = value.Split('=');
                        errors[kv[0]] = int.Parse(kv[1]);
                        ++i;
                        break;
                    default:
                        Console.Error.WriteLine("usage: player [--seconds S] [--port N] [--data DIR] [--error COMMAND=CODE]");
                        return 2;
                }
            }

            GameServer server = null;
            // The in-process server starts only when the port is free, so the --data and --error
            // options take effect only in that case. A server that already listens is used as it
            // is.
            if (!GameServer.IsListening(port))
            {
                server = new GameServer(data);
                foreach (var kv in errors)
                {
                    // The error codes are copied into the server before Start is called.
                    server.Errors[kv.Key] = kv.Value;
                }
                server.Start(port);
                Say("started the server stand-in in-process on 127.0.0.1:" + port);
            }
            else
            {
                Say("a server listens on 127.0.0.1:" + port + ", using it");
            }

            // This must come before MakeStartScene, because GameStart reads these static settings
            // once it runs.
            PointGameAt("127.0.0.1", port);
            GameObject start = MakeStartScene();
            Say("start scene made: " + start.name + " with GameStart; running frames for " + seconds + " s");

            PlayerLoop.Pace = true;
            // Each flag makes its message print once, on the first frame its condition holds, even
            // though the checks repeat every frame.
            bool login_over = false;
            bool main_open = false;
            bool error_open = false;
            DateTime until = DateTime.UtcNow.AddSeconds(seconds);
            // The loop ends at the deadline or as soon as the game has called Application.Quit,
            // whichever comes first.
            while (DateTime.UtcNow < until && !PlayerLoop.QuitRequested)
            {
                PlayerLoop.RunFrame();
                if (!main_open && IsOpen("Main_uiwindow"))
                {
                    main_open = true;
                    Say("the Main window is open (frame " + Time.frameCount + ")");
                }
                if (!login_over && DataManager.LoginOver)
                {
                    login_over = true;
                    Say("login over (frame " + Time.frameCount + ")");
                }
                if (!error_open && IsOpen("Error_uiwindow"))
                {
                    error_open = true;
                    Say("the Error window is open: " + string.Join(" | ", Labels("Error_uiwindow").Select(l => l.name + "=" + l.text)));
                }
            }
            Say(PlayerLoop.QuitRequested ? "Application.Quit called" : "time is up after " + seconds + " s");

            // The main screen is printed before Application.Quit, while the windows and their
            // labels still exist.
            PrintMainScreen();

            // Unity tells the scripts the player quits; the game's socket thread stops with DataManager.IsPlaying.
            if (!PlayerLoop.QuitRequested)
            {
                Application.Quit();
                PlayerLoop.RunFrame();
            }
            if (server != null)
            {
                // Only a server this process started is stopped; an outside server keeps running.
                server.Stop();
            }
            // the player's process ends here, as Unity's does, whatever threads the game still runs
            Environment.Exit(login_over ? 0 : 1);
            return 0;
        }

        // The game's own settings for its servers, set before GameStart runs: the socket host of the login (Const's
        // init host), Const's urls and Meau's parameters (GameStart.SetHost copies those into Const's urls in a build
        // whose Config/game_config has IS_RELEASE false), no url replacement from Config/UrlReplaceJson (it would probe and
        // pick the hosts listed there), and plain (unencrypted) request urls, as in the Windows editor.
        public static void PointGameAt(string host, int port)
        {
            Const.NEED_REPLACE_URL = false;
            Const.s_init_host = host;
            Const.s_init_port = port;
            Const.s_socket_url = host + ":" + port;
            Const.s_udp_host = host;
            Const.s_udp_port = port;
            Const.WITH_ENCRYPT = false;
            Meau.WITH_ENCRYPT = false;
            string root = "http://" + host + ":" + port + "/";
            // a release build (IS_RELEASE) keeps Const's own urls, a debug build takes Meau's: both name the stand-in
            Const.s_server_url = root + "server?";
            Const.m_rank_url = root + "rank?";
            Const.s_iap_url = root + "iap?";
            Const.s_chat_url = root + "chat?";
            Const.s_account_url = root + "account?";
            Const.s_static_url = root + "static?";
            Meau.USE_MEAU_PARAM = true;
            Meau.s_server_url = root + "server?";
            Meau.m_rank_url = root + "rank?";
            Meau.s_static_url = root + "static?";
            Meau.s_iap_url = root + "iap?";
            Meau.s_chat_url = root + "chat?";
            Meau.s_account_url = root + "account?";
            Meau.s_help_url = root + "help?";
        }

        // The start scene as Unity loads it: one GameObject with GameStart, its fonts set as in the inspector.
        public static GameObject MakeStartScene()
        {
            // the game is the Android build (Google Play billing, GCM push): Unity's Android player says so
            Application.platform = RuntimePlatform.Android;
            // The object's name is the one GameObject.Find and the start message see.
            GameObject go = new GameObject("GameStart");
            GameStart game_start = go.AddComponent<GameStart>();
            Font font = new Font();
            font.name = "base_font";
            // m_base_font gets a one-element array holding a single font named base_font.
            game_start.m_base_font = new Font[] { font };
            return go;
        }

        /// <summary>
        /// A window counts as open when any object of that name can be found.
        /// </summary>
        public static bool IsOpen(string window)
        {
            return GameObject.Find(window) != null;
        }

        // The labels under an open window.
        public static List<UILabel> Labels(string window)
        {
            // Each label's parents are walked up to the root, and the label is kept when one of
            // them has the window's name. For example, lv_lb under Top under Main_uiwindow matches
            // on the third step. The break adds a label only once, even under two objects with the
            // same name.
            List<UILabel> labels = new List<UILabel>();
            foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
            {
                for (Transform t = label.transform; t != null; t = t.parent)
                {
                    if (t.name == window)
                    {
                        labels.Add(label);
                        break;
                    }
                }
            }
            return labels;
        }

        // The main screen's values: the player's name (UserData), and what the Main window's labels show.
        public static void PrintMainScreen()
        {
            Say("main screen:");
            // Safe turns an exception into text such as "(NullReferenceException: ...)", so the
            // report always finishes and the exit code is still set.
            Console.WriteLine("  player name : " + Safe(() => UserData.GetUserName()));
            Console.WriteLine("  user level  : " + Safe(() => UserData.GetUserLevel().ToString()));
            if (!IsOpen("Main_uiwindow"))
            {
                Console.WriteLine("  (the Main window is not open)");
                return;
            }
            List<UILabel> labels = Labels("Main_uiwindow");
            // These are label names looked up under the Main window; the five resource labels are
            // told apart by their [0] to [4] prefixes.
            string[] names = { "lv_lb", "force_lb", "gem_num_lb", "[0]resouce_item", "[1]resouce_item", "[2]resouce_item", "[3]resouce_item", "[4]resouce_item" };
            foreach (string name in names)
            {
                // The first label with the name is used, and a name with no label prints "(no
                // label)". PadRight(16) lines up the colons.
                UILabel label = labels.FirstOrDefault(l => l.name == name);
                Console.WriteLine("  " + name.PadRight(16) + ": " + (label == null ? "(no label)" : label.text));
            }
        }

        static string Safe(Func<string> get)
        {
            // Any exception becomes its type name and message in parentheses instead of
            // propagating.
            try { return get(); } catch (Exception e) { return "(" + e.GetType().Name + ": " + e.Message + ")"; }
        }

        static void Say(string s)
        {
            // Every message carries the "[player] " prefix, which sets it apart from the game's
            // own console output.
            Console.WriteLine("[player] " + s);
        }
    }
}
