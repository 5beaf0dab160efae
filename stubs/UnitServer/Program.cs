// Stand-in for the unit, the broadcast/chime device that utl/EtherClient.cs talks to. It is not the device's
// software: a small Kestrel server that plays the unit so that EtherClient runs here. It keeps the unit's state
// in memory (accounts, sessions, schedule, function keys, clock offset, play parameters, configuration, event log)
// and the files sent to it in a folder, and computes every answer from that state:
//   wss://{ip}/request (one JSON reply per request), wss://{ip}/push?{sessionid} (pushes),
//   GET https://{ip}/download?file_name=NAME, POST https://{ip}/upload (multipart, part "upfile").
// Start: dotnet stubs/UnitServer/bin/Debug/net10.0/UnitServer.dll --operator PASS --admin PASS --developer PASS
//        [--urls https://127.0.0.1:443] [--sd-size KB (0 = no SD card)] [--store FOLDER]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace UnitServer
{
    class Program
    {
        static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            // Only warnings and errors are logged, so Kestrel's per-request information lines are
            // dropped.
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            // A --urls argument wins. The default address and port apply only when there is none.
            if (builder.Configuration["urls"] == null)
            {
                builder.WebHost.UseUrls("https://127.0.0.1:443");
            }

            // 起動ごとに自己署名証明書を作る (EtherClient はどの証明書も受け入れる)
            using (var rsa = RSA.Create(2048))
            {
                var req = new CertificateRequest("CN=unit", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var san = new SubjectAlternativeNameBuilder();
                san.AddIpAddress(IPAddress.Loopback);
                san.AddDnsName("localhost");
                req.CertificateExtensions.Add(san.Build());
                // Validity starts a day back, so the certificate is already current on a clock
                // running slightly behind.
                using (var made = req.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1)))
                {
                    // CreateSelfSigned gives an ephemeral private key, which SslStream on Windows
                    // cannot use for a server. Exporting to PFX and loading it back gives a key it
                    // can use.
                    var cert = X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
                    builder.WebHost.ConfigureKestrel(k =>
                    {
                        // Kestrel's default caps a body at about 30 MB. Together with the
                        // multipart limit below, lifting the cap lets large audio and update files
                        // be uploaded.
                        k.Limits.MaxRequestBodySize = null;
                        k.ConfigureHttpsDefaults(h => h.ServerCertificate = cert);
                    });
                }
            }
            builder.Services.Configure<FormOptions>(o => o.MultipartBodyLengthLimit = long.MaxValue);

            var app = builder.Build();
            // The --operator, --admin, --developer, --sd-size and --store arguments reach Unit
            // through this configuration.
            var unit = new Unit(app.Configuration);
            // This must come before the maps, so that /request and /push see upgraded WebSocket
            // requests.
            app.UseWebSockets();
            app.Map("/request", (RequestDelegate)unit.Request);
            app.Map("/push", (RequestDelegate)unit.Push);
            app.MapGet("/download", (RequestDelegate)unit.Download);
            app.MapPost("/upload", (RequestDelegate)unit.Upload);
            app.Run();
        }
    }

    /// <summary>
    /// The unit's state and its answers.
    /// </summary>
    class Unit
    {
        const string SubProtocol = "pm5000-extend-protocol";

        /// <summary>
        /// One WebSocket. SessionId is set only on push sockets.
        /// </summary>
        class Peer
        {
            public WebSocket Socket;
            public string SessionId;
            /// <summary>
            /// A WebSocket allows one send at a time, and a reply and pushes from other requests or
            /// from Update can reach the same socket together.
            /// </summary>
            public SemaphoreSlim SendLock = new SemaphoreSlim(1);
        }

        /// <summary>
        /// Shared state is read and written under this lock, because requests, the Update task and
        /// the HTTPS handlers run on different threads.
        /// </summary>
        private readonly object gate = new object();
        /// <summary>
        /// Each entry is the lower-case hex MD5. Login compares the client's password field with it
        /// as is, so the client must send the hash.
        /// </summary>
        private readonly Dictionary<string, string> passwords = new Dictionary<string, string>();   // user -> MD5
        /// <summary>
        /// Session ids stay valid until logout; nothing expires them.
        /// </summary>
        private readonly HashSet<string> sessions = new HashSet<string>();
        private readonly List<Peer> peers = new List<Peer>();
        /// <summary>
        /// Files prepared by a file/request call, keyed by name, stay here until
        /// file/download/completion removes them.
        /// </summary>
        private readonly Dictionary<string, byte[]> ready = new Dictionary<string, byte[]>();      // file/download/ready
        private readonly List<(DateTime time, string kind, string text)> events = new List<(DateTime, string, string)>();
        private readonly string store;
        private readonly long sdSize;   // KB

        private string address = "127.0.0.1";
        private bool operating;
        private bool playing;
        private readonly bool[] func = new bool[8];
        private TimeSpan clockOffset = TimeSpan.Zero;
        private string system = "Normal";
        private JsonNode extUnit = new JsonArray(Ext(), Ext());
        private JsonNode play = new JsonObject { ["type"] = "", ["list"] = "", ["id"] = "", ["audio"] = "", ["vol"] = "", ["repeat"] = "", ["ch"] = new JsonArray(), ["unit"] = new JsonArray() };
        private int version;

        public Unit(IConfiguration config)
        {
            foreach (var user in new[] { "operator", "admin", "developer" })
            {
                // A role given no argument gets the hash of an empty password.
                passwords[user] = Md5(config[user] ?? "");
            }
            // The size is 8000000 KB when --sd-size is absent. A value that is not a whole number
            // stops startup with a FormatException.
            sdSize = long.Parse(config["sd-size"] ?? "8000000");
            // The default folder is named after the process id. It is created here and never
            // emptied.
            store = config["store"] ?? Path.Combine(Path.GetTempPath(), "unitserver-" + Environment.ProcessId);
            Directory.CreateDirectory(store);
            Log("OK", "power on");
        }

        private static JsonObject Ext()
        {
            return new JsonObject { ["ipAddress"] = "0.0.0.0", ["status"] = "off" };
        }

        private static string Md5(string text)
        {
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }

        private DateTime Now
        {
            // clockOffset is fixed against the PC clock, so a time set by operation/datetime keeps
            // running from there.
            get { return DateTime.Now + clockOffset; }
        }

        private void Log(string kind, string text)
        {
            events.Add((Now, kind, text));
        }

        /// <summary>
        /// The unit keeps bare file names. The program builds its paths with backslashes, so on Linux the
        /// name it sends still holds its folders ("prj\public\system.json"): they are cut off here too.
        /// </summary>
        private string FilePath(string name)
        {
            // A null name gives the store folder itself, which File.Exists reports as missing.
            return Path.Combine(store, Path.GetFileName((name ?? "").Replace('\\', '/')));
        }

        private static string Str(JsonNode node, string key)
        {
            // Returns null when the node or key is missing. Numbers come back as their digits, so
            // "no": 3 and "no": "3" read alike.
            return node?[key]?.ToString();
        }

        #region WebSocket
        public async Task Request(HttpContext context)
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                return;
            }
            var peer = new Peer { Socket = await context.WebSockets.AcceptWebSocketAsync(SubProtocol) };
            var local = context.Connection.LocalIpAddress;
            // This is the address the client reached, given in dotted IPv4 form when it came
            // through an IPv4-mapped socket. status/unit reports it.
            string ip = (local.IsIPv4MappedToIPv6 ? local.MapToIPv4() : local).ToString();
            string text;
            // One socket carries many requests. The loop ends when Receive returns null on close
            // or error.
            while ((text = await Receive(peer.Socket)) != null)
            {
                var pushes = new List<(string uri, JsonObject body)>();
                JsonNode message;
                try
                {
                    message = JsonNode.Parse(text);
                }
                catch (Exception)
                {
                    // JSON でない要求には答えない (EtherClient はタイムアウトで失敗とする)
                    continue;
                }
                JsonObject reply;
                // Handle runs under the lock while sending happens outside it, because await
                // cannot be used inside lock. Pushes are collected meanwhile and sent after the
                // reply, so the caller sees its answer first.
                lock (gate)
                {
                    // The reported address follows whichever client sent the last request.
                    address = ip;
                    reply = Handle(message, pushes);
                }
                await Send(peer, reply);
                foreach (var p in pushes)
                {
                    await PushAll(p.uri, p.body);
                }
            }
        }

        public async Task Push(HttpContext context)
        {
            // The query is the bare session id, as "?abc", not a key=value pair.
            string sid = context.Request.QueryString.Value?.TrimStart('?') ?? "";
            bool known;
            lock (gate)
            {
                known = sessions.Contains(sid);
            }
            if (!context.WebSockets.IsWebSocketRequest || !known)
            {
                context.Response.StatusCode = 401;
                return;
            }
            var peer = new Peer { Socket = await context.WebSockets.AcceptWebSocketAsync(SubProtocol), SessionId = sid };
            lock (gate)
            {
                peers.Add(peer);
            }
            // Anything the client sends here is read and dropped. The loop only keeps the socket
            // open until it closes.
            while (await Receive(peer.Socket) != null)
            {
            }
            lock (gate)
            {
                peers.Remove(peer);
            }
        }

        private static async Task<string> Receive(WebSocket socket)
        {
            var buffer = new byte[4096];
            var data = new MemoryStream();
            try
            {
                while (true)
                {
                    var res = await socket.ReceiveAsync(buffer, CancellationToken.None);
                    if (res.MessageType == WebSocketMessageType.Close)
                    {
                        // This answers the close handshake, and null ends the caller's loop.
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        return null;
                    }
                    // A message split over several frames is joined until EndOfMessage.
                    data.Write(buffer, 0, res.Count);
                    if (res.EndOfMessage)
                    {
                        return Encoding.UTF8.GetString(data.ToArray());
                    }
                }
            }
            catch (Exception)
            {
                // A broken connection counts as closed.
                return null;
            }
        }

        private static async Task Send(Peer peer, JsonObject message)
        {
            var bytes = Encoding.UTF8.GetBytes(message.ToJsonString());
            await peer.SendLock.WaitAsync();
            try
            {
                // A failed send is dropped. The peer leaves the list only when its own receive
                // loop ends.
                await peer.Socket.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (Exception)
            {
            }
            finally
            {
                peer.SendLock.Release();
            }
        }

        /// <summary>
        /// push を全セッションへ送る。update/start だけは "response" キーで届く
        /// </summary>
        private async Task PushAll(string uri, JsonObject body)
        {
            Peer[] list;
            lock (gate)
            {
                // The list is copied so that the sends, which await, run outside the lock.
                list = peers.ToArray();
            }
            foreach (var peer in list)
            {
                var header = new JsonObject { ["method"] = "POST", ["uri"] = uri, ["sequence"] = 0, ["sessionid"] = peer.SessionId };
                // A JsonNode can have only one parent, so each peer gets its own copy of the body;
                // adding the same node twice would throw.
                await Send(peer, new JsonObject { ["header"] = header, [uri == "update/start" ? "response" : "push"] = body.DeepClone() });
            }
        }
        #endregion

        #region Requests
        private JsonObject Handle(JsonNode message, List<(string uri, JsonObject body)> pushes)
        {
            var header = message["header"];
            string uri = Str(header, "uri");
            string code = "200";
            var res = new JsonObject { ["id"] = "100", ["action"] = "200", ["description"] = "" };

            // Only login goes without a session. A missing sessionid is looked up as "", which no
            // login hands out.
            if (uri != "account/login" && !sessions.Contains(Str(header, "sessionid") ?? ""))
            {
                code = "401";
                res["action"] = "401";
                res["description"] = "Unauthorized";
            }
            else
            {
                try
                {
                    // The switch key is the method and the uri joined by a space, as "POST
                    // account/login".
                    code = Answer(Str(header, "method") + " " + uri, header, message["request"], res, pushes);
                }
                catch (Exception)
                {
                    // 要求の項目が足りない・不正
                    code = "400";
                    res["action"] = "400";
                }
            }

            return new JsonObject
            {
                ["header"] = header?.DeepClone(),
                ["status"] = new JsonObject { ["code"] = code, ["message"] = "", ["details"] = "" },
                ["response"] = res,
            };
        }

        private string Answer(string call, JsonNode header, JsonNode req, JsonObject res, List<(string uri, JsonObject body)> pushes)
        {
            string uri = Str(header, "uri");
            string code = "200";
            switch (call)
            {
                case "POST account/login":
                    string user = Str(req?["account"], "user");
                    // user is checked for null first, because Dictionary.TryGetValue throws on a
                    // null key.
                    if (user != null && passwords.TryGetValue(user, out var md5) && md5 == Str(req["account"], "password"))
                    {
                        // The id is 32 hex digits without hyphens.
                        string sid = Guid.NewGuid().ToString("N");
                        sessions.Add(sid);
                        res["sessionid"] = sid;
                        Log("OK", "login " + user);
                    }
                    else
                    {
                        code = "401";
                        res["action"] = "401";
                        res["description"] = "Unauthorized";
                        Log("NG", "login refused " + user);
                    }
                    break;
                case "POST account/logout":
                    sessions.Remove(Str(header, "sessionid"));
                    Log("OK", "logout");
                    break;
                case "POST system/start":
                case "POST system/stop":
                    // One case serves both uris, and the uri decides the new state.
                    operating = uri == "system/start";
                    Log("OK", operating ? "schedule start" : "schedule stop");
                    // The push goes to every push socket, including the caller's.
                    pushes.Add(("status/operation", new JsonObject { ["id"] = "100", ["unit"] = Operation() }));
                    break;
                case "POST file/transfer/start":
                case "POST file/transfer/end":
                    Log("OK", uri == "file/transfer/start" ? "transfer start" : "transfer end");
                    break;
                case "POST configuration/unit":
                    // A request without extUnit throws here and is answered 400.
                    extUnit = req["extUnit"].DeepClone();
                    Log("OK", "extension units set");
                    break;
                case "POST configuration/system":
                    system = Str(req, "system");
                    Log("OK", "system " + system);
                    break;
                case "POST operation/datetime":
                    // Only this exact format is accepted; anything else is answered 400. The
                    // offset is the requested time minus PC time, so a setting one hour ahead
                    // keeps Now one hour ahead from then on.
                    clockOffset = DateTime.ParseExact(Str(req, "datetime"), "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture) - DateTime.Now;
                    Log("OK", "clock set");
                    break;
                case "POST operation/function/push":
                    // Keys 1 to 8 map to func[0] to func[7]. Each push flips the key, so sending
                    // "no": "3" twice leaves func[2] as it was.
                    if (int.TryParse(Str(req, "no"), out int no) && no >= 1 && no <= 8)
                    {
                        func[no - 1] = !func[no - 1];
                        string state = func[no - 1] ? "on" : "off";
                        Log("OK", "function " + no + " " + state);
                        pushes.Add(("status/function", new JsonObject { ["id"] = "100", ["func"] = new JsonObject { ["id"] = no.ToString(), ["status"] = state } }));
                    }
                    else
                    {
                        code = "400";
                        res["action"] = "400";
                    }
                    break;
                case "POST operation/play/start":
                case "POST operation/play/stop":
                    playing = uri == "operation/play/start";
                    if (playing)
                    {
                        // A start replaces the play settings whole. A stop keeps them, so GET
                        // configuration/play still reports the last start.
                        play = req.DeepClone();
                    }
                    Log("OK", playing ? "play start " + Str(play, "audio") + " " + Str(play, "id") : "play stop");
                    pushes.Add(("status/play", new JsonObject { ["status"] = PlayStatus() }));
                    break;
                case "POST update/start":
                    string firm = Str(req, "filename");
                    // The update file must already be uploaded. Otherwise the action is 404 while
                    // the status code stays 200.
                    if (File.Exists(FilePath(firm)))
                    {
                        Log("OK", "update start");
                        // Update runs on its own, so this reply goes out at once; its progress
                        // arrives as pushes.
                        _ = Task.Run(() => Update(firm));
                    }
                    else
                    {
                        res["action"] = "404";
                    }
                    break;
                case "POST file/request/log/system":
                case "POST file/request/log/user":
                    string logName = Str(req, "filename");
                    // Both log kinds come from the same event list. A .zip name gives one CSV per
                    // day, and any other name gives one CSV of everything.
                    Ready(pushes, logName, logName.EndsWith(".zip") ? LogZip() : Csv(events));
                    break;
                case "POST file/request/logfile/user":
                    string day = Path.GetFileNameWithoutExtension(Str(req, "filename"));
                    // The file name without its extension is compared with each event's yyyyMMdd
                    // stamp. No match gives an empty file.
                    Ready(pushes, Str(req, "filename"), Csv(events.Where(e => e.time.ToString("yyyyMMdd") == day)));
                    break;
                case "POST file/request/loglist/user":
                    var days = events.Select(e => e.time.ToString("yyyyMMdd") + ".csv").Distinct();
                    // The list has one yyyyMMdd.csv name per line, each ending in CRLF.
                    Ready(pushes, Str(req, "filename"), Encoding.UTF8.GetBytes(string.Join("\r\n", days) + "\r\n"));
                    break;
                case "POST file/request/configuration":
                    Ready(pushes, Str(req, "filename"), ConfigZip());
                    break;
                case "POST file/request/playlist":
                    // 転送されたプレイリスト。まだなければ空のプレイリスト
                    string list = FilePath(Str(req, "filename"));
                    Ready(pushes, Str(req, "filename"), File.Exists(list) ? File.ReadAllBytes(list) : Encoding.UTF8.GetBytes("{\"playlist\":[],\"saveDate\":\"\"}"));
                    break;
                case "POST file/request/audiolist":
                    // With no SD card only the sd list is refused; any other type is answered.
                    if (Str(req, "type") == "sd" && sdSize == 0)
                    {
                        code = "403";
                        res["action"] = "403";
                    }
                    else
                    {
                        Ready(pushes, Str(req, "filename"), AudioList(Str(req, "type")));
                    }
                    break;
                case "POST file/request/audiofile":
                    // The request names the file without its extension. The first stored file with
                    // that stem is sent, and the ready name carries its extension.
                    string audio = Directory.GetFiles(store).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Str(req, "filename"));
                    if (audio != null)
                    {
                        Ready(pushes, Path.GetFileName(audio), File.ReadAllBytes(audio));
                    }
                    else
                    {
                        res["action"] = "404";
                    }
                    break;
                case "POST file/download/completion":
                    ready.Remove(Str(req, "filename") ?? "");
                    break;
                case "POST file/upload/notification":
                    break;
                case "POST file/upload/completion":
                    // This only checks that the HTTPS upload left the file in the store.
                    if (File.Exists(FilePath(Str(req, "filename"))))
                    {
                        Log("OK", "file stored " + Path.GetFileName(Str(req, "filename")));
                    }
                    else
                    {
                        res["action"] = "404";
                    }
                    break;

                case "GET status/unit":
                    res["unit"] = UnitData();
                    break;
                case "GET status/operation":
                    res["unit"] = Operation();
                    break;
                case "GET file/sd/status":
                    if (sdSize == 0)
                    {
                        // With no card the action is 501 while the status code stays 200.
                        res["action"] = "501";
                    }
                    else
                    {
                        // Each file counts in whole KB, rounded up: 1 byte is 1 KB and 1025 bytes
                        // are 2 KB. With 400000 KB used of 8000000, use is 5; it is truncated and
                        // capped at 100.
                        long used = Directory.GetFiles(store).Sum(f => (new FileInfo(f).Length + 1023) / 1024);
                        res["sd_status"] = new JsonObject
                        {
                            ["size"] = sdSize.ToString(),
                            ["used"] = used.ToString(),
                            ["available"] = Math.Max(0, sdSize - used).ToString(),
                            ["use"] = Math.Min(100, used * 100 / sdSize).ToString(),
                        };
                    }
                    break;
                case "GET configuration/unit":
                    res["extUnit"] = extUnit.DeepClone();
                    break;
                case "GET configuration/play":
                    res["type"] = Str(play, "type");
                    res["list"] = Str(play, "list");
                    res["no"] = Str(play, "id");
                    res["audio"] = Str(play, "audio");
                    res["vol"] = Str(play, "vol");
                    res["repeat"] = Str(play, "repeat");
                    res["ch"] = play["ch"]?.DeepClone() ?? new JsonArray();
                    // There is one ctrlout array per entry of the last play request's unit list.
                    // An entry without one gives an empty array.
                    res["ctrlout"] = new JsonArray((play["unit"]?.AsArray() ?? new JsonArray()).Select(u => u?["ctrlout"]?.DeepClone() ?? new JsonArray()).ToArray());
                    break;
                case "GET configuration/function":
                    res["button"] = Buttons();
                    break;
                case "GET status/function":
                    // The result lists the ids of the keys that are on, as strings: keys 1 and 3
                    // on give ["1","3"].
                    res["func"] = new JsonArray(Enumerable.Range(1, 8).Where(i => func[i - 1]).Select(i => (JsonNode)i.ToString()).ToArray());
                    break;
                case "GET configuration/system":
                    res["system"] = system;
                    break;
                case "GET operation/datetime":
                    res["datetime"] = Now.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
                    break;
                case "GET status/play":
                    res["status"] = PlayStatus();
                    break;
                default:
                    code = "404";
                    res["action"] = "404";
                    break;
            }
            return code;
        }

        private void Ready(List<(string uri, JsonObject body)> pushes, string name, byte[] data)
        {
            // A second request for the same name replaces the earlier data.
            ready[name] = data;
            pushes.Add(("file/download/ready", new JsonObject { ["id"] = "100", ["action"] = "200", ["description"] = "", ["filename"] = name }));
        }

        private JsonObject UnitData()
        {
            return new JsonObject
            {
                ["id"] = "A",
                ["ip_address"] = address,
                ["mac_address"] = "00:00:5E:00:53:00",
                ["model"] = "UnitServer",
                ["version"] = "1." + version.ToString("D2"),
                ["connection"] = "online",
                ["status"] = "normal",
                ["power"] = playing ? "output" : "standby",
            };
        }

        private JsonObject Operation()
        {
            return new JsonObject
            {
                ["status"] = operating ? "operating" : "stop",
                ["audio"] = playing ? Str(play, "audio") : "",
                ["priority"] = "",
            };
        }

        private string PlayStatus()
        {
            return playing ? "play" : "stop";
        }

        /// <summary>
        /// ファンクションキーの設定は転送された function.json の1台目から
        /// </summary>
        private JsonArray Buttons()
        {
            JsonNode keys = null;
            if (File.Exists(FilePath("function.json")))
            {
                // A function.json that is not valid JSON throws, and the request is answered 400.
                keys = JsonNode.Parse(File.ReadAllText(FilePath("function.json")))?["unit"]?[0]?["funcKey"];
            }
            var list = new JsonArray();
            for (int i = 0; i < 8; i++)
            {
                // There are always 8 buttons. Keys missing from the file come out with empty
                // fields.
                var key = keys is JsonArray a && i < a.Count ? a[i] : null;
                list.Add(new JsonObject
                {
                    ["id"] = (i + 1).ToString(),
                    ["name"] = Str(key, "name") ?? "",
                    ["type"] = Str(key, "type") ?? "",
                    ["paramname"] = Str(key?["audio"]?["file"], "name") ?? Str(key?["pattern"], "id") ?? "",
                });
            }
            return list;
        }

        // The unit's audio list is the registry (audio_user_internal.json / audio_user_sd.json) that
        // the program uploaded with the project; an empty registry when none was uploaded.
        private byte[] AudioList(string type)
        {
            string registry = FilePath("audio_user_" + type + ".json");
            return File.Exists(registry) ? File.ReadAllBytes(registry) : Encoding.UTF8.GetBytes("{\"chime\":[],\"announce\":[],\"bgm\":[]}");
        }

        private static byte[] Csv(IEnumerable<(DateTime time, string kind, string text)> list)
        {
            var sb = new StringBuilder();
            foreach (var e in list)
            {
                // Invariant culture keeps the date and time fields in this form whatever the PC's
                // culture.
                sb.Append(e.time.ToString("yyyy/MM/dd,HH:mm:ss", CultureInfo.InvariantCulture) + "," + e.kind + "," + e.text + "\r\n");
            }
            return Encoding.UTF8.GetBytes(sb.ToString());
        }

        private static byte[] Zip(IEnumerable<(string name, byte[] data)> entries)
        {
            var ms = new MemoryStream();
            // leaveOpen keeps ms usable after the archive is disposed. The archive's directory is
            // written only on dispose, so ToArray must come after this block.
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                foreach (var (name, data) in entries)
                {
                    using (var s = zip.CreateEntry(name).Open())
                    {
                        s.Write(data);
                    }
                }
            }
            return ms.ToArray();
        }

        private byte[] LogZip()
        {
            return Zip(events.GroupBy(e => e.time.ToString("yyyyMMdd")).Select(g => (g.Key + ".csv", Csv(g))));
        }

        /// <summary>
        /// 本体設定と、転送された設定ファイル(*.json)をまとめた zip
        /// </summary>
        private byte[] ConfigZip()
        {
            // unit.json comes first, followed by every .json file uploaded to the store.
            var unit = new JsonObject { ["system"] = system, ["extUnit"] = extUnit.DeepClone(), ["version"] = "1." + version.ToString("D2") };
            var entries = new List<(string, byte[])> { ("unit.json", Encoding.UTF8.GetBytes(unit.ToJsonString())) };
            entries.AddRange(Directory.GetFiles(store, "*.json").Select(f => (Path.GetFileName(f), File.ReadAllBytes(f))));
            return Zip(entries);
        }

        /// <summary>
        /// 受け取った更新ファイルで更新する: 進捗を push し、100 で版を上げる
        /// </summary>
        private async Task Update(string file)
        {
            await PushAll("update/start", new JsonObject { ["id"] = "100", ["action"] = "200", ["description"] = "" });
            // There are eleven pushes, 0 to 100 in steps of 10 and 200 ms apart, about 2.2 s in
            // all.
            for (int progress = 0; progress <= 100; progress += 10)
            {
                await Task.Delay(200);
                if (progress == 100)
                {
                    // This runs on a pool thread beside the requests, hence the lock. The version
                    // goes up before the 100 push, so the status/unit push after the loop carries
                    // the new one. The file is deleted, so repeating update/start with it gets
                    // 404.
                    lock (gate)
                    {
                        version++;
                        File.Delete(FilePath(file));
                        Log("OK", "update done 1." + version.ToString("D2"));
                    }
                }
                var state = new JsonObject { ["id"] = "A", ["status"] = "updating", ["progress"] = progress.ToString() };
                await PushAll("update/status", new JsonObject { ["id"] = "100", ["unit"] = new JsonArray(state) });
            }
            JsonObject unit;
            lock (gate)
            {
                unit = UnitData();
            }
            await PushAll("status/unit", new JsonObject { ["id"] = "100", ["unit"] = new JsonArray(unit) });
        }
        #endregion

        #region HTTPS
        public async Task Download(HttpContext context)
        {
            string name = context.Request.Query["file_name"].ToString();
            byte[] data;
            lock (gate)
            {
                // A prepared file wins; otherwise a stored file by that name is served. The
                // prepared one stays until download/completion, so it can be fetched again.
                if (!ready.TryGetValue(name, out data) && File.Exists(FilePath(name)))
                {
                    data = File.ReadAllBytes(FilePath(name));
                }
            }
            if (data == null)
            {
                context.Response.StatusCode = 404;
                return;
            }
            context.Response.ContentType = "application/octet-stream";
            await context.Response.Body.WriteAsync(data);
        }

        public async Task Upload(HttpContext context)
        {
            var form = await context.Request.ReadFormAsync();
            var file = form.Files["upfile"];
            if (file == null)
            {
                context.Response.StatusCode = 400;
                return;
            }
            // Folders in the client's name are dropped, and an existing file of that name is
            // overwritten.
            using (var output = new FileStream(FilePath(file.FileName), FileMode.Create))
            {
                await file.CopyToAsync(output);
            }
        }
        #endregion
    }
}
