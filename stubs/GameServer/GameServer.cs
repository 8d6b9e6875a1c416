// Stand-in for the game's servers (login, game, chat, rank and static-data servers), on 127.0.0.1.
// One TCP port speaks both of the client's transports:
//  - the socket protocol of AsynchronousClient/AsynchronousSocket: packages framed and coded by the game's own
//    Pomelo.DotNetClient.PackageProtocol, a ClientRequest in, a ClientResponse out whose table_dom_data carries tables;
//  - plain HTTP/1.1 GETs (what WWW fetches): game requests (answered with a package, as DataManager.LoadDataPB
//    reads it) and files under Data/files/.
// The static data (LoginCtl.LoadStaticFiles) ships as JSON: each folder Data/static/<file>/ holds one <table>.json a
// table, and the server builds <file> from it at start as the client reads it (a raw ClientResponse whose
// table_dom_data are the tables as json text; another language's document holds only its translated entries, laid over
// the English document's tables); a plain file Data/static/<file> is served as it is. The table op_meta
// lists them (package static_files, md5, size) with the server's own url, so the client's AssetUpdateManager fetches them.
// It does no game rules. The player's tables are the files Data/tables/<table_name>.json; every answer (but a heart
// beat's, and but a request's for another player or alliance, a copying "from" rule's: only what it asks for) carries all of them as they are now, and a request of a command listed in writes.json first changes the
// tables in memory as its rule says (a mail marked read or deleted, a name changed). Tables server.json lists in "sent_on"
// go only with the answers to the commands named there (the mail list with mail_get), as a real server sends them. server.json "errors" (or Errors) answers a command
// with a ret_code and no tables, e.g. {"init": 40001} for a failed login.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using client_netio_protocol;
using Pomelo.DotNetClient;

namespace GameServerStandIn
{
    public class GameServer
    {
        // service types of the socket protocol (see SocketNet, AsynchronousClient, MdNetParam)
        public const int SERVICE_HEART_BEAT = 2001;
        public const int SERVICE_HEART_BEAT_RESPONSE = 2002;
        public const int SERVICE_RESPONSE = 2004;

        private readonly object m_lock = new object();
        private readonly Dictionary<string, JsonNode> m_tables = new Dictionary<string, JsonNode>();
        private readonly List<Socket> m_clients = new List<Socket>();
        private readonly Dictionary<string, byte[]> m_static_files = new Dictionary<string, byte[]>();
        // the static tables by "<file>/<table>" (game.bytes.txt/game_chest), which a "from" rule may pick in
        private readonly Dictionary<string, JsonNode> m_static_tables = new Dictionary<string, JsonNode>();
        private JsonObject m_writes = new JsonObject();
        // server.json "sent_on": table -> the commands whose answers carry it (a list the client asks for and keeps, and
        // empties when it comes again, e.g. the mail list on mail_get); the other tables go with every answer
        private readonly Dictionary<string, List<string>> m_sent_on = new Dictionary<string, List<string>>();
        // server.json "sent_once": tables of news the server gives once (a window to pop): emptied once an answer carries them
        private readonly List<string> m_sent_once = new List<string>();
        // server.json "actions": the tables of actions (id -> {basic: [..., 9: its end]}); an action whose end has passed is
        // dropped, and the rules its request held with "ends" are applied then, with that request's values
        private readonly List<string> m_actions = new List<string>();
        private readonly List<(string action, JsonObject rule, Dictionary<string, string> values)> m_ends = new List<(string action, JsonObject rule, Dictionary<string, string> values)>();
        // the tables this answer carries filtered ("only" rules: a search), the server's own left whole
        private readonly Dictionary<string, JsonNode> m_only = new Dictionary<string, JsonNode>();
        // the "each" items ("" for a rule without) for which a rule of this request, not an "else" one, picked an element
        // ("else" rules run for an item only when none did)
        private readonly HashSet<string> m_picked = new HashSet<string>();
        private uint m_svr_seq = 0;
        private TcpListener m_listener;
        private Thread m_accept_thread;
        private volatile bool m_running;

        public string DataDir { get; private set; }
        public int Port { get; private set; }
        public int Uid { get; private set; }
        public int Sid { get; private set; }

        // the requests answered, in order: their url parameters with "command" (what a test reads to see an action reached the server)
        public List<Dictionary<string, string>> Requests { get; } = new List<Dictionary<string, string>>();

        // command -> ret_code the server answers it with (0 or absent: answered normally)
        public Dictionary<string, int> Errors { get; } = new Dictionary<string, int>();

        // what the server did, one line each (the player prints it)
        public Action<string> Log = s => Console.WriteLine("[GameServer] " + s);

        public GameServer(string data_dir = null)
        {
            DataDir = data_dir ?? DefaultDataDir();
        }

        public static string DefaultDataDir()
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Data");
            if (Directory.Exists(dir))
            {
                return dir;
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "Data");
        }

        // Starts listening on 127.0.0.1:port (0: any free port) and returns the port.
        public int Start(int port)
        {
            m_listener = new TcpListener(IPAddress.Loopback, port);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            LoadData();
            PackageProtocol.Init();
            m_running = true;
            m_accept_thread = new Thread(AcceptLoop) { IsBackground = true, Name = "GameServer" };
            m_accept_thread.Start();
            Log("listening on 127.0.0.1:" + Port + ", data " + DataDir + ", " + m_tables.Count + " tables");
            return Port;
        }

        public void Stop()
        {
            m_running = false;
            try { m_listener?.Stop(); } catch (Exception) { }
            lock (m_clients)
            {
                foreach (Socket s in m_clients)
                {
                    try { s.Close(); } catch (Exception) { }
                }
                m_clients.Clear();
            }
            m_accept_thread?.Join(2000);
        }

        // True when something accepts connections on 127.0.0.1:port.
        public static bool IsListening(int port)
        {
            try
            {
                using (TcpClient c = new TcpClient())
                {
                    return c.ConnectAsync(IPAddress.Loopback, port).Wait(500) && c.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        #region data

        private void LoadData()
        {
            lock (m_lock)
            {
                m_tables.Clear();
                JsonObject conf = ReadJson(Path.Combine(DataDir, "server.json")) as JsonObject ?? new JsonObject();
                Uid = conf["uid"] != null ? (int)conf["uid"] : 0;
                Sid = conf["sid"] != null ? (int)conf["sid"] : 0;
                if (conf["errors"] is JsonObject errors)
                {
                    foreach (var kv in errors)
                    {
                        if (!Errors.ContainsKey(kv.Key))
                        {
                            Errors[kv.Key] = (int)kv.Value;
                        }
                    }
                }
                m_writes = ReadJson(Path.Combine(DataDir, "writes.json")) as JsonObject ?? new JsonObject();
                m_sent_on.Clear();
                if (conf["sent_on"] is JsonObject sent_on)
                {
                    foreach (var kv in sent_on)
                    {
                        m_sent_on[kv.Key] = kv.Value.AsArray().Select(n => (string)n).ToList();
                    }
                }

                m_sent_once.Clear();
                if (conf["sent_once"] is JsonArray sent_once)
                {
                    m_sent_once.AddRange(sent_once.Select(n => (string)n));
                }

                m_actions.Clear();
                m_ends.Clear();
                if (conf["actions"] is JsonArray actions)
                {
                    m_actions.AddRange(actions.Select(n => (string)n));
                }

                string table_dir = Path.Combine(DataDir, "tables");
                if (Directory.Exists(table_dir))
                {
                    foreach (string file in Directory.GetFiles(table_dir, "*.json").OrderBy(f => f, StringComparer.Ordinal))
                    {
                        JsonNode table = ReadJson(file);
                        if (table != null)
                        {
                            m_tables[Path.GetFileNameWithoutExtension(file)] = table;
                        }
                    }
                }
                LoadStatic();
            }
        }

        // Data/static: the static files and their op_meta (asset key "<file>---.force": the client fetches them at login)
        private void LoadStatic()
        {
            m_static_files.Clear();
            m_static_tables.Clear();
            string static_dir = Path.Combine(DataDir, "static");
            if (!Directory.Exists(static_dir))
            {
                return;
            }
            JsonObject assets = new JsonObject();
            long ts = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            foreach (string entry in Directory.GetFileSystemEntries(static_dir).OrderBy(f => f, StringComparer.Ordinal))
            {
                string name = Path.GetFileName(entry).ToLowerInvariant();
                byte[] bytes;
                if (Directory.Exists(entry))
                {
                    ClientResponse rsp = new ClientResponse();
                    // another language's document (document_german.bytes.txt) holds only its translated entries: the
                    // English document's tables, its own entries over theirs
                    string english = System.Text.RegularExpressions.Regex.Replace(entry, "document_[a-z]+\\.bytes\\.txt$", "document_english.bytes.txt");
                    foreach (string file in Directory.GetFiles(Directory.Exists(english) ? english : entry, "*.json").OrderBy(f => f, StringComparer.Ordinal))
                    {
                        JsonNode table = ReadJson(file);
                        JsonObject own = english != entry ? ReadJson(Path.Combine(entry, Path.GetFileName(file))) as JsonObject : null;
                        if (own != null)
                        {
                            JsonObject merged = new JsonObject();
                            foreach (JsonProperty p in JsonDocument.Parse(table.ToJsonString()).RootElement.EnumerateObject())
                            {
                                merged[p.Name] = JsonNode.Parse(p.Value.GetRawText());
                            }
                            foreach (KeyValuePair<string, JsonNode> kv in own)
                            {
                                merged[kv.Key] = kv.Value?.DeepClone();
                            }
                            table = merged;
                        }
                        TableDomData tdd = new TableDomData();
                        tdd.table_name = Path.GetFileNameWithoutExtension(file);
                        m_static_tables[name + "/" + tdd.table_name] = table;
                        tdd.updt_type = 0;
                        tdd.dom_type = 1;       // json text
                        tdd.dom_data = Encoding.UTF8.GetBytes(table.ToJsonString());
                        rsp.table_dom_data.Add(tdd);
                    }
                    using (MemoryStream ms = new MemoryStream())
                    {
                        ProtoBuf.Serializer.Serialize(ms, rsp);
                        bytes = ms.ToArray();
                    }
                }
                else
                {
                    bytes = File.ReadAllBytes(entry);
                }
                AddAsset(assets, "static_files", name, bytes, ts);
            }
            JsonObject pkg = new JsonObject { ["static_files"] = assets };
            // Data/packages/<package>/<file>: the asset packages (the Lua base package's main.lua), fetched the same way
            string packages_dir = Path.Combine(DataDir, "packages");
            if (Directory.Exists(packages_dir))
            {
                foreach (string dir in Directory.GetDirectories(packages_dir).OrderBy(f => f, StringComparer.Ordinal))
                {
                    JsonObject files = new JsonObject();
                    foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        AddAsset(files, Path.GetFileName(dir), Path.GetFileName(file).ToLowerInvariant(), File.ReadAllBytes(file), ts);
                    }
                    pkg[Path.GetFileName(dir)] = files;
                }
            }
            JsonObject meta = new JsonObject();
            meta["url"] = "http://127.0.0.1:" + Port + "/static";
            meta["url_bak"] = "http://127.0.0.1:" + Port + "/static";
            meta["pkg"] = pkg;
            m_tables["op_meta"] = meta;
        }

        // one asset of a package, key "<file>---.force" (the client fetches it at login), served as static/<package>/<key>
        private void AddAsset(JsonObject assets, string package, string name, byte[] bytes, long ts)
        {
            string key = name + "---.force";
            m_static_files[package + "/" + key] = bytes;
            JsonObject info = new JsonObject();
            info["md5"] = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(bytes)).ToLowerInvariant();
            info["size"] = bytes.Length;
            info["ts"] = ts;
            assets[key] = info;
        }

        // The server's own address stands in the files as "$HOST" and "$PORT" (e.g. svr_user_link).
        private JsonNode ReadJson(string file)
        {
            if (!File.Exists(file))
            {
                return null;
            }
            string text = File.ReadAllText(file);
            text = text.Replace("\"$PORT\"", Port.ToString()).Replace("$HOST", "127.0.0.1").Replace("$PORT", Port.ToString());
            return JsonNode.Parse(text, documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
        }

        // A copy of a table as the server holds it now (null when it has none).
        public JsonNode GetTable(string name)
        {
            lock (m_lock)
            {
                JsonNode table;
                return m_tables.TryGetValue(name, out table) ? table.DeepClone() : null;
            }
        }

        // Replaces (or adds) a table; the next answers carry it.
        public void PutTable(string name, JsonNode table)
        {
            lock (m_lock)
            {
                m_tables[name] = table.DeepClone();
            }
        }

        #endregion

        #region requests

        // The answer to one request: heart beats get an empty 2002, every other request a 2004 with its ret_code and
        // (when it is 0) all the player's tables.
        public ClientResponse Answer(ClientRequest req)
        {
            ClientResponse rsp = new ClientResponse();
            rsp.seq = req.seq;
            rsp.uid = (uint)Uid;
            rsp.sid = Sid;
            rsp.game_time = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            rsp.cost_time = 0;
            rsp.fresh_code = 0;
            if (req.service_type == SERVICE_HEART_BEAT)
            {
                rsp.service_type = SERVICE_HEART_BEAT_RESPONSE;
                return rsp;
            }
            rsp.service_type = SERVICE_RESPONSE;

            Dictionary<string, string> param = ParseUrl(req.req_url == null ? string.Empty : Encoding.UTF8.GetString(req.req_url));
            string cmd = !string.IsNullOrEmpty(req.cmd) ? req.cmd : (param.ContainsKey("command") ? param["command"] : string.Empty);

            lock (m_lock)
            {
                Dictionary<string, string> logged = new Dictionary<string, string>(param);
                logged["command"] = cmd;
                lock (Requests)
                {
                    Requests.Add(logged);
                }
                rsp.svr_seq = ++m_svr_seq;
                int err;
                if (Errors.TryGetValue(cmd, out err) && err != 0)
                {
                    rsp.ret_code = err;
                    Log("request " + cmd + " (seq " + req.seq + ") -> ret_code " + err);
                    return rsp;
                }

                m_only.Clear();
                m_picked.Clear();
                ApplyWrites(cmd, param);
                // an action that ends at the request's own time (an instant one) has ended
                long sent_time;
                EndActions(param.ContainsKey("time") && long.TryParse(param["time"], out sent_time) ? Math.Max(sent_time, rsp.game_time) : rsp.game_time);
                // the rules every request runs ("*": an alliance's rows served to its members alone)
                ApplyWrites("*", param);
                // the answer's sid, which the client takes for the kingdom it plays in: the player's (a kingdom move writes it)
                rsp.sid = (int)((long?)m_tables["svr_player"]["sid"] ?? Sid);

                // a request for another player or alliance (a "from" rule that copies, no "set") is answered with what it
                // asks for alone
                JsonArray alone = m_writes[cmd] is JsonArray from_rules && from_rules.Any(r => r["from"] != null && r["set"] == null && r["add"] == null && r["then"] == null) ? from_rules : null;
                foreach (var kv in m_tables)
                {
                    List<string> sent_on;
                    if (m_sent_on.TryGetValue(kv.Key, out sent_on) && !sent_on.Contains(cmd))
                    {
                        continue;
                    }
                    if (alone != null && !alone.Any(r => (string)r["table"] == kv.Key))
                    {
                        continue;
                    }
                    TableDomData tdd = new TableDomData();
                    tdd.table_name = kv.Key;
                    tdd.updt_type = 0;      // whole table
                    tdd.dom_type = 1;       // json text
                    JsonNode only;
                    tdd.dom_data = Encoding.UTF8.GetBytes((m_only.TryGetValue(kv.Key, out only) ? only : kv.Value).ToJsonString());
                    tdd.seq = rsp.svr_seq;
                    rsp.table_dom_data.Add(tdd);
                }
                foreach (string once in m_sent_once)
                {
                    if (rsp.table_dom_data.Any(t => t.table_name == once))
                    {
                        m_tables[once] = new JsonArray();
                    }
                }
                Log("request " + cmd + " (service " + req.service_type + ", seq " + req.seq + ") -> " + m_tables.Count + " tables");
            }
            return rsp;
        }

        // The request's parameters from its url: host?request=lrct=10&reqno=1&...&command=init&key0=...
        public static Dictionary<string, string> ParseUrl(string url)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            int q = url.IndexOf('?');
            string query = q >= 0 ? url.Substring(q + 1) : url;
            foreach (string pair in query.Split('&'))
            {
                string p = pair;
                if (p.StartsWith("request=", StringComparison.Ordinal))
                {
                    p = p.Substring("request=".Length);
                }
                int eq = p.IndexOf('=');
                if (eq <= 0)
                {
                    continue;
                }
                string key = p.Substring(0, eq);
                string value = Uri.UnescapeDataString(p.Substring(eq + 1).Replace('+', ' '));
                param[key] = value;
            }
            return param;
        }

        // the "each" item a rule's values were made for ("" for a rule without)
        private static string EachItem(Dictionary<string, string> values)
        {
            return values.TryGetValue("each", out string item) ? item : string.Empty;
        }

        // writes.json: command -> list of rules, each
        //   { "table": T, "path": "a/b", "each": "key0", "split": ",", "part": ":",
        //     "find": "entries", "where": "head_mail/id", "equals": "{1}",
        //     "set": { "field/path": "{key0}" } | "remove": true }
        // "each" runs the rule once for each item of the parameter (split by "split", its parts by "part" as {0},{1}..);
        // "path" picks a node of the table (default the table); "find" an array under it and "where"/"equals" the
        // elements it applies to; "set" writes fields (a value that is one placeholder keeps a number a number),
        // "remove" deletes the picked elements (or the field named by the path); "add" appends the element (arrays and
        // objects filled in part by part) to the array the path names; "when" applies the rule only to requests with those
        // parameters (e.g. a chat send, cmd=1); "from" picks the elements in that table instead, and the table becomes a
        // copy of them (of the first, when the table is no list: the player or alliance a request asks for); "has" applies
        // the rule only when the table holds that path (the action a speed-up item is used on). "find" with no "where"
        // picks every element; "count" writes the number picked into that field (a list's counters); "from" with "set"
        // sets the node the path names in the table with the first element picked lending its values (to the path too: {from:basic/2},
        // "#{from}" the whole element; "pick" names the node of the other table the elements are picked in); "from" with
        // "add" appends the element filled with them (a wall message with its poster's name); a "when" value may name
        // another parameter ({uid}: a request about the player himself), or be true (any value: a name searched).
        // "ends" holds the rule back until the action it names ends (see EndActions); "only" filters this answer's copy
        // of the table to the elements picked (a search), "contains" picks those whose field holds the value, "above" those
        // whose field is a number greater than it (none when it is no number: chat lines after the tick asked for). "every" runs
        // the rule once for each child of the node it names ({every}: its key); "find" on an object picks its values (and
        // "remove" deletes them by their keys). "else" applies the rule only when no rule before it, but an "else" one, picked
        // an element for its "each" item (a mail to a player with no conversation starts one, for each name sent to).
        // "where" may list paths (any matching picks: a report from or to the alliance), and "via" compares what another
        // table holds for the value found (see Via). "from" with "then" applies the rule "then" holds to the table with
        // the first element picked lending its values. The rules under "*" run for every request, after its own.
        private void ApplyWrites(string cmd, Dictionary<string, string> param, JsonArray rules = null)
        {
            rules = rules ?? m_writes[cmd] as JsonArray;
            if (rules == null)
            {
                return;
            }
            foreach (JsonNode node in rules)
            {
                JsonObject rule = node as JsonObject;
                string table_name = (string)rule["table"];
                if (rule == null || table_name == null || !m_tables.ContainsKey(table_name))
                {
                    continue;
                }
                // a "when" value true: a parameter the request names, whatever its value (a name searched)
                if (rule["when"] is JsonObject when && when.Any(kv => !param.ContainsKey(kv.Key) || (kv.Value.GetValueKind() != JsonValueKind.True && param[kv.Key] != Fill((string)kv.Value, param))))
                {
                    continue;
                }
                if (rule["ends"] != null)
                {
                    // applied when the action it names ends
                    m_ends.Add((Fill((string)rule["ends"], param), rule, param));
                    continue;
                }
                List<Dictionary<string, string>> items = new List<Dictionary<string, string>>();
                if (rule["each"] != null)
                {
                    string list;
                    param.TryGetValue((string)rule["each"], out list);
                    string split = rule["split"] != null ? (string)rule["split"] : ",";
                    string part = rule["part"] != null ? (string)rule["part"] : ":";
                    foreach (string item in (list ?? string.Empty).Split(new[] { split }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        Dictionary<string, string> values = new Dictionary<string, string>(param);
                        string[] parts = item.Split(new[] { part }, StringSplitOptions.None);
                        for (int i = 0; i < parts.Length; ++i)
                        {
                            values[i.ToString()] = parts[i];
                        }
                        values["each"] = item;
                        items.Add(values);
                    }
                }
                else
                {
                    items.Add(param);
                }
                foreach (Dictionary<string, string> values in items)
                {
                    if (rule["else"] != null && (m_picked.Contains("") || m_picked.Contains(EachItem(values))))
                    {
                        continue;
                    }
                    if (rule["every"] != null)
                    {
                        // once for each child of the node "every" names, its key as {every} (each conversation of mail_details)
                        JsonNode every = Walk(m_tables[table_name], Fill((string)rule["every"], values), false);
                        List<string> keys = every is JsonObject every_obj ? every_obj.Select(kv => kv.Key).ToList()
                            : every is JsonArray every_arr ? Enumerable.Range(0, every_arr.Count).Select(i => i.ToString()).ToList() : new List<string>();
                        foreach (string key in keys)
                        {
                            ApplyRule(table_name, rule, new Dictionary<string, string>(values) { ["every"] = key });
                        }
                        continue;
                    }
                    ApplyRule(table_name, rule, values);
                }
                Log("write " + cmd + " -> " + table_name);
            }
        }

        // The actions whose end has passed go (a training done, a march arrived or back; a speed-up sets the end to 0),
        // and the rules their requests held with "ends" are applied now with those requests' values; an action removed
        // otherwise (cancelled) takes its "ends" rules with it.
        private void EndActions(long now)
        {
            List<string> ended = new List<string>();
            foreach (string name in m_actions)
            {
                if (m_tables.ContainsKey(name) && m_tables[name] is JsonObject actions)
                {
                    foreach (var kv in actions.ToList())
                    {
                        JsonNode end = Walk(kv.Value, "basic/9", false);
                        long end_time;
                        if (end != null && long.TryParse(ValueText(end), out end_time) && end_time <= now)
                        {
                            actions.Remove(kv.Key);
                            ended.Add(kv.Key);
                        }
                    }
                }
            }
            foreach (var pending in m_ends.ToList())
            {
                if (ended.Contains(pending.action))
                {
                    JsonObject rule = (JsonObject)pending.rule.DeepClone();
                    rule.Remove("ends");
                    ApplyWrites("end of " + pending.action, pending.values, new JsonArray(rule));
                }
                if (!m_actions.Any(name => m_tables.ContainsKey(name) && m_tables[name] is JsonObject actions && actions.ContainsKey(pending.action)))
                {
                    m_ends.Remove(pending);
                }
            }
        }

        // append the filled element to the array the path names in the node (made when missing)
        private void Append(JsonNode target, string path, JsonNode add, Dictionary<string, string> values)
        {
            int slash = path.LastIndexOf('/');
            JsonObject parent = (slash < 0 ? target : Walk(target, path.Substring(0, slash), true)) as JsonObject;
            string key = slash < 0 ? path : path.Substring(slash + 1);
            if (path.Length > 0 && parent != null && !(parent[key] is JsonArray))
            {
                parent[key] = new JsonArray();
            }
            JsonArray list = path.Length == 0 ? target as JsonArray : parent?[key] as JsonArray;
            list?.Add(FillValue(add, values));
        }

        // "via": "table/key/field": the value found names an element of that table by its key, whose field is compared
        // instead (a row naming a member: the member's alliance in al_members)
        private JsonNode Via(JsonObject rule, JsonNode value)
        {
            if (rule["via"] == null || value == null)
            {
                return value;
            }
            string[] via = ((string)rule["via"]).Split('/', 3);
            JsonNode table;
            m_tables.TryGetValue(via[0], out table);
            IEnumerable<JsonNode> elements = table is JsonArray list ? list : table is JsonObject obj ? obj.Select(kv => kv.Value) : Enumerable.Empty<JsonNode>();
            JsonNode found = elements.FirstOrDefault(e => Walk(e, via[1], false) is JsonNode key && ValueText(key) == ValueText(value));
            return found == null ? null : Walk(found, via[2], false);
        }

        private void ApplyRule(string table_name, JsonObject rule, Dictionary<string, string> values)
        {
            string from_name = rule["from"] != null ? (string)rule["from"] : table_name;
            // a "from" may name a static table (a chest's contents in game.bytes.txt/game_chest)
            JsonNode target = m_tables.ContainsKey(from_name) ? m_tables[from_name] : m_static_tables[from_name];
            if (rule["only"] != null)
            {
                // this answer's copy of the table, with only the elements picked (the server's own stays whole)
                if (!m_only.ContainsKey(table_name))
                {
                    m_only[table_name] = target.DeepClone();
                }
                target = m_only[table_name];
            }
            if (rule["has"] != null && Walk(target, Fill((string)rule["has"], values), false) == null)
            {
                return;
            }
            string path = rule["path"] != null ? Fill((string)rule["path"], values) : string.Empty;
            bool remove = rule["remove"] != null && (bool)rule["remove"];
            if (rule["find"] == null && remove)
            {
                // remove the field the path names
                int slash = path.LastIndexOf('/');
                JsonObject parent = (slash < 0 ? target : Walk(target, path.Substring(0, slash), false)) as JsonObject;
                parent?.Remove(slash < 0 ? path : path.Substring(slash + 1));
                return;
            }
            if (rule["add"] != null && rule["from"] == null)
            {
                Append(target, path, rule["add"], values);
                return;
            }
            target = Walk(target, rule["from"] != null ? Fill((string)rule["pick"] ?? string.Empty, values) : path, true);
            List<JsonNode> picked = new List<JsonNode>();
            if (rule["find"] != null)
            {
                JsonNode found = Walk(target, Fill((string)rule["find"], values), false);
                JsonArray array = found as JsonArray;
                // an object's values are its elements too (an action list by id), removed by their keys
                List<string> keys = found is JsonObject found_obj ? found_obj.Select(kv => kv.Key).ToList() : null;
                if (array == null && keys == null)
                {
                    return;
                }
                // "where" a list of paths: an element is picked when any of them matches
                List<string> wheres = rule["where"] is JsonArray where_list ? where_list.Select(n => (string)n).ToList() : rule["where"] != null ? new List<string> { (string)rule["where"] } : null;
                string equals = Fill((string)rule["equals"] ?? string.Empty, values);
                string contains = rule["contains"] != null ? Fill((string)rule["contains"], values) : null;
                string above = rule["above"] != null ? Fill((string)rule["above"], values) : null;
                for (int i = (array != null ? array.Count : keys.Count) - 1; i >= 0; --i)
                {
                    JsonNode element = array != null ? array[i] : found[keys[i]];
                    if (wheres == null || wheres.Select(w => Via(rule, Walk(element, w, false))).Any(field => field != null && (contains != null ? ValueText(field).IndexOf(contains, StringComparison.OrdinalIgnoreCase) >= 0
                        : above != null ? long.TryParse(above, out long least) && long.TryParse(ValueText(field), out long number) && number > least : ValueText(field) == equals)))
                    {
                        if (remove && array != null)
                        {
                            array.RemoveAt(i);
                        }
                        else if (remove)
                        {
                            found.AsObject().Remove(keys[i]);
                        }
                        else
                        {
                            picked.Insert(0, element);
                        }
                    }
                    else if (rule["only"] != null && array != null)
                    {
                        array.RemoveAt(i);
                    }
                    else if (rule["only"] != null)
                    {
                        found.AsObject().Remove(keys[i]);
                    }
                }
            }
            else
            {
                picked.Add(target);
            }
            if (picked.Count > 0 && rule["else"] == null)
            {
                m_picked.Add(EachItem(values));
            }
            if (rule["count"] != null)
            {
                // the number of elements picked, written into the field of the node the path names
                if (target is JsonObject count_in)
                {
                    count_in[Fill((string)rule["count"], values)] = picked.Count;
                }
                return;
            }
            if (rule["from"] != null && (rule["set"] != null || rule["add"] != null || rule["then"] != null))
            {
                // the first element picked lends its fields ({from:basic/2}) to what is set in the node the path names
                // (or to what is added to the array it names)
                if (picked.Count == 0)
                {
                    return;
                }
                values = new Dictionary<string, string>(values);
                Flatten(picked[0], "from:", values);
                if (rule["then"] is JsonObject then)
                {
                    // a rule of its own on the table, with those values (the player's tiles take his alliance's names)
                    ApplyRule(table_name, then, values);
                    return;
                }
                string from_path = Fill((string)rule["path"] ?? string.Empty, values);
                if (rule["add"] != null)
                {
                    Append(m_tables[table_name], from_path, rule["add"], values);
                    return;
                }
                picked = new List<JsonNode> { Walk(m_tables[table_name], from_path, true) };
            }
            else if (rule["from"] != null)
            {
                m_tables[table_name] = m_tables[table_name] is JsonArray ? new JsonArray(picked.Select(n => n.DeepClone()).ToArray()) : picked.FirstOrDefault()?.DeepClone() ?? new JsonObject();
                return;
            }
            if (rule["set"] is JsonObject set)
            {
                foreach (JsonNode element in picked)
                {
                    foreach (var kv in set)
                    {
                        string field_path = Fill(kv.Key, values);
                        int slash = field_path.LastIndexOf('/');
                        JsonNode parent = slash < 0 ? element : Walk(element, field_path.Substring(0, slash), true);
                        string field = slash < 0 ? field_path : field_path.Substring(slash + 1);
                        int idx;
                        if (parent is JsonObject parent_obj)
                        {
                            // {value}: the field's value now (0 when it has none: a count that starts)
                            parent_obj[field] = FillValue(kv.Value, new Dictionary<string, string>(values) { ["value"] = parent_obj[field] != null ? ValueText(parent_obj[field]) : "0" });
                        }
                        else if (parent is JsonArray parent_arr && int.TryParse(field, out idx) && idx >= 0 && idx < parent_arr.Count)
                        {
                            // an element of an array, by its index (e.g. "base/2", the city's name); {value} is its value now
                            parent_arr[idx] = FillValue(kv.Value, new Dictionary<string, string>(values) { ["value"] = ValueText(parent_arr[idx]) });
                        }
                    }
                }
            }
        }

        // The values under node by their paths (prefix + "basic/2"), as placeholders.
        private static void Flatten(JsonNode node, string prefix, Dictionary<string, string> values)
        {
            if (node is JsonObject obj)
            {
                foreach (var kv in obj)
                {
                    Flatten(kv.Value, prefix + kv.Key + "/", values);
                }
            }
            else if (node is JsonArray array)
            {
                for (int i = 0; i < array.Count; ++i)
                {
                    Flatten(array[i], prefix + i + "/", values);
                }
            }
            if (node != null)
            {
                values[prefix.TrimEnd('/', ':')] = ValueText(node);
            }
        }

        // The node at a/b/c under node (an array index where the node is an array); creates objects when asked.
        private static JsonNode Walk(JsonNode node, string path, bool create)
        {
            foreach (string key in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                if (node is JsonArray array)
                {
                    int idx;
                    node = int.TryParse(key, out idx) && idx >= 0 && idx < array.Count ? array[idx] : null;
                }
                else if (node is JsonObject obj)
                {
                    if (obj[key] == null && create)
                    {
                        obj[key] = new JsonObject();
                    }
                    node = obj[key];
                }
                else
                {
                    return null;
                }
                if (node == null)
                {
                    return null;
                }
            }
            return node;
        }

        private static string ValueText(JsonNode node)
        {
            if (node is JsonValue v && v.TryGetValue(out string s))
            {
                return s;
            }
            return node.ToJsonString();
        }

        private static string Fill(string template, Dictionary<string, string> values)
        {
            foreach (var kv in values)
            {
                template = template.Replace("{" + kv.Key + "}", kv.Value);
            }
            return template;
        }

        // A string value is filled in as a string; "#{key0}" makes the filled value a number ("#{a}+{b}" their sum).
        private static JsonNode FillValue(JsonNode template, Dictionary<string, string> values)
        {
            if (template is JsonArray list)
            {
                return new JsonArray(list.Select(n => FillValue(n, values)).ToArray());
            }
            if (template is JsonObject obj)
            {
                JsonObject filled = new JsonObject();
                foreach (var kv in obj)
                {
                    filled[kv.Key] = FillValue(kv.Value, values);
                }
                return filled;
            }
            if (template is JsonValue v && v.TryGetValue(out string s))
            {
                if (s.StartsWith("#", StringComparison.Ordinal))
                {
                    string text = Fill(s.Substring(1), values);
                    long l;
                    double d;
                    if (long.TryParse(text, out l))
                    {
                        return JsonValue.Create(l);
                    }
                    // "#{time}+{key0}": a sum of numbers (a march's end: it starts now and lasts what the request says);
                    // a term "a/b" or "a%b" their quotient or remainder (a compose of all: each four make one)
                    string[] terms = text.Split('+');
                    if (terms.All(t => Term(t) != null))
                    {
                        return JsonValue.Create(terms.Sum(t => Term(t).Value));
                    }
                    if (double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
                    {
                        return JsonValue.Create(d);
                    }
                    if (text.StartsWith("{", StringComparison.Ordinal) || text.StartsWith("[", StringComparison.Ordinal))
                    {
                        // "#{from}": a whole element as it is
                        return JsonNode.Parse(text);
                    }
                    return JsonValue.Create(text);
                }
                return JsonValue.Create(Fill(s, values));
            }
            return template?.DeepClone();
        }

        private static long? Term(string text)
        {
            long a, b;
            int op = text.IndexOfAny(new[] { '/', '%' });
            if (op < 0)
            {
                return long.TryParse(text, out a) ? a : null;
            }
            if (!long.TryParse(text.Substring(0, op), out a) || !long.TryParse(text.Substring(op + 1), out b) || b == 0)
            {
                return null;
            }
            return text[op] == '/' ? a / b : a % b;
        }

        #endregion

        #region transport

        private void AcceptLoop()
        {
            while (m_running)
            {
                Socket client;
                try
                {
                    client = m_listener.AcceptSocket();
                }
                catch (Exception)
                {
                    break;
                }
                lock (m_clients)
                {
                    m_clients.Add(client);
                }
                new Thread(() => Serve(client)) { IsBackground = true, Name = "GameServer client" }.Start();
            }
        }

        private void Serve(Socket client)
        {
            try
            {
                using (NetworkStream stream = new NetworkStream(client, true))
                {
                    int first = stream.ReadByte();
                    if (first < 0)
                    {
                        return;
                    }
                    if (first >= 'A' && first <= 'Z')
                    {
                        ServeHttp(stream, (byte)first);
                    }
                    else
                    {
                        ServeSocket(stream, (byte)first);
                    }
                }
            }
            catch (Exception e)
            {
                if (m_running && !(e is IOException) && !(e is ObjectDisposedException))
                {
                    Log("connection error: " + e.Message);
                }
            }
            finally
            {
                lock (m_clients)
                {
                    m_clients.Remove(client);
                }
            }
        }

        // The socket protocol: 17-byte head (total length first), then the body; see PackageProtocol.
        private void ServeSocket(NetworkStream stream, byte first)
        {
            Log("socket connected");
            byte[] head = new byte[PackageProtocol.HEAD_LENGTH];
            head[0] = first;
            int have = 1;
            while (m_running)
            {
                if (!ReadFully(stream, head, have, head.Length - have))
                {
                    break;
                }
                have = 0;
                int total = (int)PackageProtocol.readUInt(0, head);
                if (total < PackageProtocol.HEAD_LENGTH || total > 64 * 1024 * 1024)
                {
                    Log("bad package length " + total);
                    break;
                }
                byte[] buffer = new byte[total];
                Array.Copy(head, buffer, head.Length);
                if (!ReadFully(stream, buffer, head.Length, total - head.Length))
                {
                    break;
                }
                Package pkg = PackageProtocol.decode(buffer);
                if (pkg.m_request == null)
                {
                    Log("package without a request");
                    continue;
                }
                Package answer = new Package();
                answer.m_response_list = new List<ClientResponse> { Answer(pkg.m_request) };
                byte[] bytes = PackageProtocol.encode(answer);
                stream.Write(bytes, 0, bytes.Length);
            }
            Log("socket closed");
        }

        private static bool ReadFully(Stream stream, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int n = stream.Read(buffer, offset, count);
                if (n <= 0)
                {
                    return false;
                }
                offset += n;
                count -= n;
            }
            return true;
        }

        // HTTP: a game request (a url with command=...) is answered as on the socket, in the text form; any other GET
        // with the file under Data/files/ (a trailing _<timestamp> of the asset urls is let go).
        private void ServeHttp(NetworkStream stream, byte first)
        {
            List<byte> head = new List<byte> { first };
            while (head.Count < 65536)
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    return;
                }
                head.Add((byte)b);
                int n = head.Count;
                if (n >= 4 && head[n - 4] == '\r' && head[n - 3] == '\n' && head[n - 2] == '\r' && head[n - 1] == '\n')
                {
                    break;
                }
            }
            string[] request_line = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n")[0].Split(' ');
            string target = request_line.Length > 1 ? request_line[1] : "/";
            int q = target.IndexOf('?');
            string path = Uri.UnescapeDataString(q >= 0 ? target.Substring(0, q) : target).TrimStart('/');

            if (q >= 0 && target.IndexOf("command=", q, StringComparison.Ordinal) >= 0)
            {
                // a game request over WWW (NetParam not on the socket): the same answer, in the text form WWW reads
                Dictionary<string, string> param = ParseUrl(target);
                ClientRequest req = new ClientRequest();
                req.service_type = 2003;
                uint seq;
                req.seq = param.ContainsKey("sn") && uint.TryParse(param["sn"], out seq) ? seq : 0;
                req.cmd = param.ContainsKey("command") ? param["command"] : string.Empty;
                req.req_url = Encoding.UTF8.GetBytes(target);
                WriteHttp(stream, "200 OK", TextAnswer(Answer(req)));
                return;
            }

            // an asset: static/<package>/<asset key>_<timestamp>
            if (path.StartsWith("static/", StringComparison.Ordinal))
            {
                string key = path.Substring("static/".Length);
                int us = key.LastIndexOf('_');
                if (us > 0 && key.Substring(us + 1).All(char.IsDigit))
                {
                    key = key.Substring(0, us);
                }
                byte[] data;
                lock (m_lock)
                {
                    m_static_files.TryGetValue(key, out data);
                }
                Log("http " + request_line[0] + " /" + path + " -> " + (data != null ? "200 OK" : "404 Not Found"));
                WriteHttp(stream, data != null ? "200 OK" : "404 Not Found", data ?? Encoding.UTF8.GetBytes("not found: " + path));
                return;
            }

            string root = Path.GetFullPath(Path.Combine(DataDir, "files"));
            string file = Path.GetFullPath(Path.Combine(root, path));
            if (!File.Exists(file))
            {
                int us = file.LastIndexOf('_');
                if (us > 0 && file.Substring(us + 1).All(char.IsDigit))
                {
                    file = file.Substring(0, us);
                }
            }
            byte[] body;
            string status;
            if (file.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal) && File.Exists(file))
            {
                body = File.ReadAllBytes(file);
                status = "200 OK";
            }
            else
            {
                body = Encoding.UTF8.GetBytes("not found: " + path);
                status = "404 Not Found";
            }
            Log("http " + request_line[0] + " /" + path + " -> " + status);
            WriteHttp(stream, status, body);
        }

        // A request over WWW (not on the socket, so not protobuf: the account service) reads its answer as text
        // (DataManager.LoadDataBytes): a byte, the header {"ret_code":..,"ret_time_s":..,"sid":..}, then one module
        // "[name:md5:time:0:length]", 9 bytes and its data: the tables, each in the same form with its json.
        private static byte[] TextAnswer(ClientResponse rsp)
        {
            List<byte> tables = new List<byte>();
            foreach (TableDomData tdd in rsp.table_dom_data)
            {
                AddTextEntry(tables, tdd.table_name, tdd.dom_data, rsp.game_time);
            }
            List<byte> body = new List<byte> { (byte)' ' };
            body.AddRange(Encoding.UTF8.GetBytes("{\"ret_code\":" + rsp.ret_code + ",\"ret_time_s\":" + rsp.game_time + ",\"sid\":" + rsp.sid + "}"));
            AddTextEntry(body, "data", tables.ToArray(), rsp.game_time);
            return body.ToArray();
        }

        private static void AddTextEntry(List<byte> to, string name, byte[] data, uint time)
        {
            string md5 = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(data)).ToLowerInvariant();
            to.AddRange(Encoding.UTF8.GetBytes("[" + name + ":" + md5 + ":" + time + ":0:" + data.Length + "]"));
            to.AddRange(Encoding.ASCII.GetBytes("         "));
            to.AddRange(data);
        }

        private static void WriteHttp(NetworkStream stream, string status, byte[] body)
        {
            byte[] header = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length +
                "\r\nContent-Type: application/octet-stream\r\nConnection: close\r\n\r\n");
            stream.Write(header, 0, header.Length);
            stream.Write(body, 0, body.Length);
        }

        #endregion
    }
}
