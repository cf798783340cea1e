// Stand-in for the game web API (reached through http_proxy) and the GameSparks backend (sign-in, friends, matchmaking, real-time relay).
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

var b = WebApplication.CreateBuilder(args);
if (b.Configuration["urls"] == null) b.WebHost.UseUrls("http://127.0.0.1:5080");
var data = JsonNode.Parse(File.ReadAllText(b.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json")));
var timeout = TimeSpan.FromSeconds(b.Configuration.GetValue("match-timeout", 10.0));
var players = data["players"].AsObject();
var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAEAAAABACAAAAACPAi4CAAAAOUlEQVR4nO3XsQ0AAAgCQfZfGoegM+cAFkThSceJBTRwB36BH/BEuSAb8QFGwolYWV/QmfTGPtfgAKcL8OITZjUVAAAAAElFTkSuQmCC");
var devices = new ConcurrentDictionary<string, string>();
var users = new ConcurrentDictionary<string, WebSocket>();
var tokens = new ConcurrentDictionary<string, (ConcurrentDictionary<int, WebSocket>, int)>();
var queue = new List<Wait>();
int count = 0;
var app = b.Build();
app.UseWebSockets();

// Web API: requests come through the proxy in absolute form; only the path's end counts. Any .png is a white 64x64 PNG.
app.Map("/{**path}", async (HttpContext c, string path) =>
{
    if (path.EndsWith(".png")) return Results.Bytes(png, "image/png");
    var f = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : null;
    var r = new JsonObject { ["status"] = "0" };
    lock (players)
        if (players[f?["player_id"] + ""] is JsonObject p)
            if (path.EndsWith("/player/info")) r = new() { ["status"] = "1", ["info"] = p.DeepClone() };
            else if (path.EndsWith("/player/update_gold") && int.TryParse(f["gold_amount"], out var n))
                r = new() { ["status"] = "1", ["gold"] = (string)(p["current_gold"] = int.Parse((string)p["current_gold"]) + n + "") };
    return Results.Json(r);
});

app.Map("/gs", async (HttpContext c) =>
{
    var ws = await c.WebSockets.AcceptWebSocketAsync();
    string user = null;
    try
    {
        await foreach (var q in Read(ws))
        {
            user ??= (string)q["uid"];
            var r = new JsonObject { ["id"] = q["id"]?.DeepClone(), ["scriptData"] = new JsonObject() };
            Action then = null;
            switch ((string)q["@class"])
            {
                case ".DeviceAuthenticationRequest":
                    r["userId"] = user = devices.GetOrAdd((string)q["deviceId"] + "", _ => "device-user-" + Interlocked.Increment(ref count)); break;
                case ".FacebookConnectRequest":
                    if (data["facebook"]?[(string)q["accessToken"] ?? ""] is JsonNode u) r["userId"] = user = (string)u;
                    else r["error"] = new JsonObject { ["accessToken"] = "NOTAUTHORIZED" }; break;
                case ".ListGameFriendsRequest":
                    r["friends"] = data["friends"]?[user ?? ""]?.DeepClone() ?? new JsonArray(); break;
                case ".MatchmakingRequest":
                    if (user == null) r["error"] = new JsonObject { ["authentication"] = "NOTAUTHORIZED" };
                    else then = Match(new(user, (string)q["matchShortCode"], q["participantData"], q["customQuery"], c.Request.Host.Host, c.Request.Host.Port ?? 80)); break;
            }
            if (user != null) users[user] = ws;
            Send(ws, r);
            then?.Invoke();
        }
    }
    catch { }
    if (user != null && users.TryRemove(new(user, ws))) lock (queue) queue.RemoveAll(w => w.User == user);
});

app.Map("/rt", async (HttpContext c) =>
{
    if (!tokens.TryGetValue(c.Request.Query["token"] + "", out var t)) return;
    var (peers, me) = t;
    var ws = peers[me] = await c.WebSockets.AcceptWebSocketAsync();
    Send(ws, new JsonObject { ["t"] = "ready" });
    Tell(peers, me, "conn");
    try
    {
        await foreach (var q in Read(ws))
        {
            var to = q["to"]?.AsArray().Select(x => (int)x).ToList() ?? [];
            q.Remove("to"); q["t"] = "pkt"; q["s"] = me;
            foreach (var o in peers) if (to.Count == 0 ? o.Key != me : to.Contains(o.Key)) Send(o.Value, q);
        }
    }
    catch { }
    if (peers.TryRemove(new(me, ws))) Tell(peers, me, "disc");
});

app.Run();

Action Match(Wait w)
{
    Wait o;
    lock (queue)
    {
        queue.RemoveAll(x => x.User == w.User);
        o = queue.FirstOrDefault(x => x.Code == w.Code && Fits(x, w) && Fits(w, x));
        if (o == null) queue.Add(w); else queue.Remove(o);
    }
    if (o == null) return () => Task.Delay(timeout).ContinueWith(_ =>
    {
        lock (queue) if (!queue.Remove(w)) return;
        Push(w.User, new JsonObject { ["@class"] = ".MatchNotFoundMessage", ["matchShortCode"] = w.Code });
    });
    var id = Guid.NewGuid().ToString("N");
    var peers = new ConcurrentDictionary<int, WebSocket>();
    return () =>
    {
        int n = 0;
        foreach (var x in new[] { o, w })
        {
            tokens[id + "." + ++n] = (peers, n);
            Push(x.User, new JsonObject { ["@class"] = ".MatchFoundMessage", ["matchId"] = id, ["host"] = x.Host, ["port"] = x.Port, ["accessToken"] = id + "." + n,
                ["participants"] = new JsonArray(new JsonObject { ["id"] = o.User, ["peerId"] = 1 }, new JsonObject { ["id"] = w.User, ["peerId"] = 2 }) });
        }
    };
}

static bool Fits(Wait a, Wait b) => b.Query is not JsonObject q || q.All(kv =>
    !kv.Key.StartsWith("players.participantData.") || a.Data?[kv.Key[24..]]?.ToJsonString() == kv.Value?.ToJsonString());

void Push(string user, JsonObject m) { if (users.TryGetValue(user, out var w)) Send(w, m); }

static void Tell(ConcurrentDictionary<int, WebSocket> peers, int me, string what)
{
    foreach (var o in peers) if (o.Key != me) Send(o.Value, new JsonObject { ["t"] = what, ["p"] = me });
}

static void Send(WebSocket w, JsonNode m)
{
    lock (w) try { w.SendAsync(Encoding.UTF8.GetBytes(m.ToJsonString() + "\n"), WebSocketMessageType.Text, true, default).Wait(); } catch { }
}

static async IAsyncEnumerable<JsonObject> Read(WebSocket w)
{
    using var r = new StreamReader(WebSocketStream.Create(w, WebSocketMessageType.Text, false));
    for (string l; (l = await r.ReadLineAsync()) != null;) yield return JsonNode.Parse(l).AsObject();
}

record Wait(string User, string Code, JsonNode Data, JsonNode Query, string Host, int Port);
