// Stand-in for the game's server: an HTTP listener on 127.0.0.1 answering K1DBRequest's actions from what it was sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

namespace GameServerStandIn
{
    // POST <base>/<Action> with form fields Params (JSON string array, [0] = player id) and Hash
    // (taken as sent). Reply: {"error": null | text, "results": [[[field, ...], ...], ...]}.
    // State is kept in memory; the public collections may be set by the host or a test.
    public class GameServer
    {
        public class Player
        {
            public string Id, Name = string.Empty;
            public int Level = 1, Hired;
            public int[] Equip = new int[8];
        }

        public class PvpPlayer
        {
            public string Id, Name = string.Empty, Day = string.Empty, RewardDay = string.Empty;
            public int Level = 1, Onslaught = 1, Wave = 1, Kills, DayBase, DayKills, PastKills, Challenges;
            public int[] Equip = new int[8];
        }

        public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
        public readonly Dictionary<string, PvpPlayer> PvpPlayers = new Dictionary<string, PvpPlayer>();
        public readonly Dictionary<string, string[]> Backups = new Dictionary<string, string[]>(); // id -> id, key list, content
        public readonly List<string[]> Bulletins = new List<string[]>();                          // message, url, json news
        public readonly List<int[]> ShopData = new List<int[]>();                                 // store id, money type, cost, state, enable
        public int SerialNumberSwitch = -1;                                                       // second shop result set when >= 0
        public readonly List<object[]> ServerActions = new List<object[]>();                      // 22 columns; 14, 15 filled with the server's date, time
        public readonly Dictionary<string, int[]> PromoCodes = new Dictionary<string, int[]>();   // code -> type, count
        public readonly HashSet<string> Redeemed = new HashSet<string>();                         // id + "|" + code
        public int[] PaymentMethod = { 0, 0, 0 };                                                 // use_cht, use_cmgc, use_wo
        public readonly List<object[]> PvpRewards = new List<object[]>();                         // name JSON, gem, honor, silver (tiers 1..10)
        public readonly List<string[]> IapLog = new List<string[]>();                             // params of each store log call
        public int PvpFreeChallenges = 10, PvpListSize = 50;

        private HttpListener m_listener;
        private Thread m_thread;

        public GameServer()
        {
            for (int i = 1; i <= 10; ++i)
            {
                PvpRewards.Add(new object[] { "{\"ENG\":\"Top " + (i * 10) + "%\"}",
                    i <= 3 ? 4 - i : 0, i > 3 && i <= 6 ? (7 - i) * 100 : 0, i > 6 ? (11 - i) * 1000 : 0 });
            }
        }

        // Listens on 127.0.0.1 (a free port when 0) and returns the base URL, e.g. "http://127.0.0.1:5123/".
        public string Start(int port)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            string url = "http://127.0.0.1:" + port + "/";
            m_listener = new HttpListener();
            m_listener.Prefixes.Add(url);
            m_listener.Start();
            m_thread = new Thread(_Serve) { IsBackground = true, Name = "GameServerStandIn" };
            m_thread.Start();
            return url;
        }

        public void Stop()
        {
            if (m_listener == null) return;
            m_listener.Close();
            m_listener = null;
        }

        private void _Serve()
        {
            HttpListener listener = m_listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                try
                {
                    string body;
                    using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                    Dictionary<string, string> form = ParseForm(body, ctx.Request.Url.Query);
                    string sParams;
                    form.TryGetValue("Params", out sParams);
                    byte[] reply = Encoding.UTF8.GetBytes(Handle(ctx.Request.Url.AbsolutePath.Trim('/'), ParseParams(sParams)));
                    ctx.Response.ContentType = "application/json; charset=utf-8";
                    ctx.Response.Headers["Date"] = DateTime.UtcNow.ToString("r");
                    ctx.Response.ContentLength64 = reply.Length;
                    ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                    ctx.Response.Close();
                }
                catch (Exception e)
                {
                    Console.WriteLine("GameServerStandIn: " + e.Message);
                    try { ctx.Response.Abort(); } catch (Exception) { }
                }
            }
        }

        // Form fields of a urlencoded body (and of the query string).
        public static Dictionary<string, string> ParseForm(string body, string query)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in ((query ?? string.Empty).TrimStart('?') + "&" + body).Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) form[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }

        public static string[] ParseParams(string json)
        {
            if (string.IsNullOrEmpty(json)) return new string[0];
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    if (doc.RootElement.ValueKind != JsonValueKind.Array) return new string[0];
                    return doc.RootElement.EnumerateArray().Select(e => e.ValueKind == JsonValueKind.String ? e.GetString()
                        : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText()).ToArray();
                }
            }
            catch (JsonException) { return new string[0]; }
        }

        private static string Reply(string error, params List<object[]>[] sets)
        {
            Dictionary<string, object> reply = new Dictionary<string, object>();
            reply["error"] = error;
            reply["results"] = sets;
            return JsonSerializer.Serialize(reply, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }

        private static List<object[]> Rows(params object[][] rows)
        {
            return new List<object[]>(rows);
        }

        private static int Int(string[] p, int i)
        {
            int v;
            return (i < p.Length && int.TryParse(p[i], out v)) ? v : 0;
        }

        private static string Str(string[] p, int i)
        {
            return i < p.Length && p[i] != null ? p[i] : string.Empty;
        }

        private static string Today
        {
            get { return DateTime.Now.ToString("yyyy-MM-dd"); }
        }

        private PvpPlayer _Pvp(string id)
        {
            PvpPlayer pp;
            if (!PvpPlayers.TryGetValue(id, out pp)) PvpPlayers[id] = pp = new PvpPlayer { Id = id };
            if (pp.Day != Today)
            {
                pp.PastKills = pp.Day == string.Empty ? 0 : pp.DayKills;
                pp.DayBase = pp.Kills;
                pp.DayKills = pp.Challenges = 0;
                pp.Day = Today;
            }
            return pp;
        }

        private void _SetKills(PvpPlayer pp, int kills)
        {
            pp.Kills = kills;
            pp.DayKills = Math.Max(0, kills - pp.DayBase);
        }

        private List<PvpPlayer> _Ranked(bool daily)
        {
            List<PvpPlayer> all = PvpPlayers.Keys.ToList().Select(_Pvp).ToList();
            return daily ? all.OrderByDescending(x => x.DayKills).ThenByDescending(x => x.Kills).ThenBy(x => x.Id, StringComparer.Ordinal).ToList()
                         : all.OrderByDescending(x => x.Kills).ThenBy(x => x.Id, StringComparer.Ordinal).ToList();
        }

        // CPvpEntry's columns: id, name, level, 8 equips, onslaught, wave, kills, rank, free count, reward flag.
        private object[] _PvpRow(PvpPlayer pp, bool daily)
        {
            List<object> row = new List<object> { pp.Id, pp.Name, pp.Level };
            row.AddRange(pp.Equip.Cast<object>());
            row.AddRange(new object[] { pp.Onslaught, pp.Wave, daily ? pp.DayKills : pp.Kills, _Ranked(false).IndexOf(pp) + 1,
                Math.Max(0, PvpFreeChallenges - pp.Challenges), pp.RewardDay == Today ? 1 : 0 });
            return row.ToArray();
        }

        private static object[] _PlayerRow(Player pl)
        {
            List<object> row = new List<object> { pl.Id, pl.Name, pl.Level };
            row.AddRange(pl.Equip.Cast<object>());
            return row.ToArray();
        }

        // Answers one action; the listener calls it for each request, a host or test may call it directly.
        public string Handle(string action, string[] p)
        {
            lock (this)
            {
                string id = Str(p, 0);
                Player pl;
                PvpPlayer pp;
                switch (action)
                {
                    case "Login":
                        if (!Players.TryGetValue(id, out pl)) Players[id] = pl = new Player { Id = id };
                        if (Str(p, 1) != string.Empty) pl.Name = p[1];
                        return Reply(null, Rows(new object[] { pl.Id, pl.Name }));
                    case "UpdatePlayerData":
                        if (!Players.TryGetValue(id, out pl)) Players[id] = pl = new Player { Id = id };
                        pl.Name = Str(p, 1);
                        pl.Level = Int(p, 2);
                        for (int i = 0; i < 8; ++i) pl.Equip[i] = Int(p, 3 + i);
                        return Reply(null, Rows(_PlayerRow(pl)));
                    case "UpdateHireCount":
                        if (Players.TryGetValue(Str(p, 1), out pl)) pl.Hired++;
                        return Reply(null, Rows(new object[] { Str(p, 1), pl != null ? pl.Hired : 0 }));
                    case "Test_GetAllPlayerID":
                        return Reply(null, Players.Keys.Where(k => k != id).Select(k => new object[] { k }).ToList());
                    case "LoadFriendList":
                        return Reply(null, p.Skip(1).Where(f => f != null && Players.ContainsKey(f)).Distinct().Select(f => _PlayerRow(Players[f])).ToList());
                    case "BackupSaveData":
                        Backups[id] = new[] { id, Str(p, 1), Str(p, 2) };
                        return Reply(null, Rows(Backups[id]));
                    case "BackupLoadData":
                        return Reply(null, Backups.ContainsKey(id) ? Rows(Backups[id]) : Rows());
                    case "GetPvpPlayer":
                        return Reply(null, PvpPlayers.ContainsKey(id) ? Rows(_PvpRow(_Pvp(id), false)) : Rows());
                    case "UpdatePvpPlayer":
                        pp = _Pvp(id);
                        pp.Name = Str(p, 1);
                        pp.Level = Int(p, 2);
                        for (int i = 0; i < 8; ++i) pp.Equip[i] = Int(p, 3 + i);
                        pp.Onslaught = Int(p, 11);
                        pp.Wave = Int(p, 12);
                        _SetKills(pp, Int(p, 13));
                        return Reply(null, Rows(_PvpRow(pp, false)));
                    case "UpdatePvpKillCount":
                        pp = _Pvp(id);
                        _SetKills(pp, Int(p, 1));
                        return Reply(null, Rows(_PvpRow(pp, false)));
                    case "UpdatePvpChallenge":
                        pp = _Pvp(id);
                        pp.Challenges++;
                        return Reply(null, Rows(_PvpRow(pp, false)));
                    case "GetPvpList":
                    {
                        List<PvpPlayer> daily = _Ranked(true), total = _Ranked(false);
                        List<object[]> summary = new List<object[]>();
                        if (PvpPlayers.ContainsKey(id))
                        {
                            pp = _Pvp(id);
                            int dailyRank = daily.IndexOf(pp) + 1;
                            int tier = (10 * dailyRank + daily.Count - 1) / daily.Count;
                            summary.Add(new object[] { tier, daily.Count, total.Count, pp.PastKills, dailyRank });
                        }
                        return Reply(null, daily.Take(PvpListSize).Select(x => _PvpRow(x, true)).ToList(),
                            total.Take(PvpListSize).Select(x => _PvpRow(x, false)).ToList(), PvpRewards.ToList(), summary);
                    }
                    case "ReceivePvpReward":
                        if (!PvpPlayers.ContainsKey(id)) return Reply("Unknown pvp player");
                        pp = _Pvp(id);
                        if (pp.RewardDay == Today) return Reply("Reward already received");
                        pp.RewardDay = Today;
                        return Reply(null, Rows(new object[] { 1 }));
                    case "BulletinRequest":
                        return Reply(null, Bulletins.Select(x => x.Cast<object>().ToArray()).ToList());
                    case "DownloadShopData":
                    {
                        List<object[]> shop = ShopData.Select(x => x.Cast<object>().ToArray()).ToList();
                        return SerialNumberSwitch >= 0 ? Reply(null, shop, Rows(new object[] { SerialNumberSwitch })) : Reply(null, shop);
                    }
                    case "QueryServerAction":
                        return Reply(null, ServerActions.Select(x =>
                        {
                            object[] row = (object[])x.Clone();
                            if (row.Length > 15)
                            {
                                row[14] = DateTime.Now.ToString("yyyy-MM-dd");
                                row[15] = DateTime.Now.ToString("HH:mm:ss");
                            }
                            return row;
                        }).ToList());
                    case "CheckPaymentMethod":
                        return Reply(null, Rows(PaymentMethod.Cast<object>().ToArray()));
                    case "RedeemPromoCode":
                    {
                        int[] code;
                        if (!PromoCodes.TryGetValue(Str(p, 1), out code)) return Reply(null, Rows());
                        bool used = !Redeemed.Add(id + "|" + p[1]);
                        return Reply(null, Rows(new object[] { used ? 1 : 0, code[0], code[1] }));
                    }
                    case "IapLogRecord":
                    case "TWMIapLogRecord":
                        IapLog.Add(p);
                        return Reply(null, Rows(new object[] { 1 }));
                }
                return Reply("Unknown action: " + action);
            }
        }
    }
}
