// Stand-in for the game's servers, from the command line:
//   dotnet run --project stubs/GameServer -- [--port N] [--data DIR] [--error COMMAND=CODE]...
using System;
using System.Threading;

namespace GameServerStandIn
{
    public static class Program
    {
        public const int DEFAULT_PORT = 27500;

        public static int Main(string[] args)
        {
            int port = DEFAULT_PORT;
            string data = null;
            GameServer server = null;
            System.Collections.Generic.Dictionary<string, int> errors = new System.Collections.Generic.Dictionary<string, int>();
            for (int i = 0; i < args.Length; ++i)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--port":
                        port = int.Parse(value);
                        ++i;
                        break;
                    case "--data":
                        data = value;
                        ++i;
                        break;
                    case "--error":
                        string[] kv = value.Split('=');
                        errors[kv[0]] = int.Parse(kv[1]);
                        ++i;
                        break;
                    default:
                        Console.Error.WriteLine("usage: GameServer [--port N] [--data DIR] [--error COMMAND=CODE]...");
                        return 2;
                }
            }
            server = new GameServer(data);
            foreach (var kv in errors)
            {
                server.Errors[kv.Key] = kv.Value;
            }
            server.Start(port);
            ManualResetEvent quit = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
            quit.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
