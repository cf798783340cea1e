// Stand-in for the GameSparks client SDK, talking to the server stand-in in stubs/Server (GAMESPARKS_URL, default http://127.0.0.1:5080).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

namespace GameSparks
{
static class Net
{
    internal static readonly ConcurrentQueue<Action> Main = new();
    static readonly string Url = Environment.GetEnvironmentVariable("GAMESPARKS_URL") ?? "http://127.0.0.1:5080", Device = Guid.NewGuid().ToString("N");
    static readonly ConcurrentDictionary<int, Action<JsonObject>> wait = new();
    static Task<ClientWebSocket> link;
    static string user; static int next;
    internal static void Request(JsonObject q, Action<JsonObject> done)
    {
        int id = Interlocked.Increment(ref next);
        q["id"] = id; q["uid"] = user; q["deviceId"] = Device;
        wait[id] = done;
        Task<ClientWebSocket> l;
        lock (wait) l = link = link != null && (!link.IsCompleted || link.IsCompletedSuccessfully && link.Result.State == WebSocketState.Open) ? link : Open();
        l.ContinueWith(t => { if (t.IsCompletedSuccessfully) Send(t.Result, q); else Fail(id, "no connection to " + Url); });
    }
    static void Fail(int id, string why)
    {
        if (wait.TryRemove(id, out var d)) Main.Enqueue(() => d(new JsonObject { ["error"] = new JsonObject { ["connection"] = why } }));
    }
    static async Task<ClientWebSocket> Open()
    {
        var s = await Connect(new(), "ws" + Url[4..].TrimEnd('/') + "/gs");
        _ = Task.Run(async () =>
        {
            try
            {
                await foreach (var j in Read(s))
                    if (j["id"] is JsonNode id) { user = (string)j["userId"] ?? user; if (wait.TryRemove((int)id, out var d)) Main.Enqueue(() => d(j)); }
                    else if ((string)j["@class"] == ".MatchFoundMessage") Main.Enqueue(() => MatchFoundMessage.Listener?.Invoke(new(j)));
                    else Main.Enqueue(() => MatchNotFoundMessage.Listener?.Invoke(new()));
            }
            catch { }
            foreach (var k in wait.Keys) Fail(k, "connection closed");
        });
        return s;
    }
    internal static async Task<ClientWebSocket> Connect(ClientWebSocket s, string url)
    {
        s.Options.Proxy = null;
        await s.ConnectAsync(new Uri(url), new CancellationTokenSource(10000).Token);
        return s;
    }
    internal static void Send(WebSocket w, JsonNode m)
    {
        lock (w) try { w.SendAsync(Encoding.UTF8.GetBytes(m.ToJsonString() + "\n"), WebSocketMessageType.Text, true, default).Wait(); } catch { }
    }
    internal static async IAsyncEnumerable<JsonObject> Read(WebSocket w)
    {
        using var r = new StreamReader(WebSocketStream.Create(w, WebSocketMessageType.Text, false));
        for (string l; (l = await r.ReadLineAsync()) != null;) yield return JsonNode.Parse(l).AsObject();
    }
}
}

namespace GameSparks.Core
{
public class GSData
{
    internal readonly JsonObject O;
    internal GSData(JsonObject o = null) => O = o ?? new();
    public string JSON => O.ToJsonString();
}
public class GSRequestData : GSData
{
    public GSRequestData() { }
    public GSRequestData(string json) : base(JsonNode.Parse(json).AsObject()) { }
    public GSRequestData AddString(string key, string value) { O[key] = value; return this; }
    public GSRequestData AddNumber(string key, double? value) { O[key] = value; return this; }
}
public class GSEnumerable<T> : List<T> { internal GSEnumerable(IEnumerable<T> e) : base(e) { } }
public class GSPump : MonoBehaviour { void Update() { while (Net.Main.TryDequeue(out var a)) a(); } }
}

namespace GameSparks.Api.Requests
{
public abstract class GSRequestBase<TSelf, TResp> where TResp : GSResponse, new()
{
    readonly JsonObject q = new();
    protected GSRequestBase() => q["@class"] = "." + GetType().Name;
    protected TSelf Set(string key, JsonNode value) { q[key] = value; return (TSelf)(object)this; }
    public void Send(Action<TResp> callback) => Net.Request(q, j => callback(new TResp { J = j }));
}
public class DeviceAuthenticationRequest : GSRequestBase<DeviceAuthenticationRequest, AuthenticationResponse> { }
public class ListGameFriendsRequest : GSRequestBase<ListGameFriendsRequest, ListGameFriendsResponse> { }
public class FacebookConnectRequest : GSRequestBase<FacebookConnectRequest, AuthenticationResponse>
{
    public FacebookConnectRequest SetAccessToken(string token) => Set("accessToken", token);
    public FacebookConnectRequest SetSegments(GSRequestData segments) => Set("segments", segments.O.DeepClone());
}
public class MatchmakingRequest : GSRequestBase<MatchmakingRequest, MatchmakingResponse>
{
    public MatchmakingRequest SetMatchShortCode(string code) => Set("matchShortCode", code);
    public MatchmakingRequest SetSkill(long? skill) => Set("skill", skill);
    public MatchmakingRequest SetParticipantData(GSRequestData data) => Set("participantData", data.O.DeepClone());
    public MatchmakingRequest SetCustomQuery(GSRequestData query) => Set("customQuery", query.O.DeepClone());
}
}

namespace GameSparks.Api.Responses
{
public class GSResponse
{
    internal JsonObject J;
    GSData Get(string key) => J[key] is JsonObject o ? new(o) : null;
    public bool HasErrors => Errors != null;
    public GSData Errors => Get("error");
    public GSData ScriptData => Get("scriptData");
}
public class AuthenticationResponse : GSResponse { public string UserId => (string)J["userId"]; }
public class RegistrationResponse : AuthenticationResponse { }
public class MatchmakingResponse : GSResponse { }
public class ListGameFriendsResponse : GSResponse
{
    public class _Player { public string Id { get; init; } public string DisplayName { get; init; } }
    public GSEnumerable<_Player> Friends => new(J["friends"]?.AsArray().Select(f => new _Player { Id = (string)f["id"], DisplayName = (string)f["displayName"] }) ?? []);
}
public class FindMatchResponse
{
    readonly JsonObject d;
    public FindMatchResponse(GSRequestData data) => d = data.O;
    public string Host => (string)d["host"];
    public int? Port => (int?)(double?)d["port"];
    public string AccessToken => (string)d["accessToken"];
}
}

namespace GameSparks.Api.Messages
{
public class MatchFoundMessage
{
    public static Action<MatchFoundMessage> Listener;
    public class _Participant { public string Id { get; init; } public int? PeerId { get; init; } }
    readonly JsonObject j;
    internal MatchFoundMessage(JsonObject j) => this.j = j;
    public string MatchId => (string)j["matchId"];
    public string Host => (string)j["host"];
    public int? Port => (int?)j["port"];
    public string AccessToken => (string)j["accessToken"];
    public GSEnumerable<_Participant> Participants => new(j["participants"].AsArray().Select(p => new _Participant { Id = (string)p["id"], PeerId = (int?)p["peerId"] }));
}
public class MatchNotFoundMessage { public static Action<MatchNotFoundMessage> Listener; internal MatchNotFoundMessage() { } }
}

namespace GameSparks.RT
{
public static class GameSparksRT { public enum DeliveryIntent { RELIABLE, UNRELIABLE } }
public class RTPacket { public int OpCode { get; init; } public int Sender { get; init; } public RTData Data { get; init; } }
public class RTData : IDisposable
{
    internal readonly JsonObject O;
    internal RTData(JsonObject o) => O = o ?? new();
    public static RTData Get() => new(null);
    public void Dispose() { }
    JsonNode N(int i) => O[i + ""];
    public void SetInt(int index, int? value) => O[index + ""] = value;
    public void SetString(int index, string value) => O[index + ""] = value;
    public void SetVector2(int index, Vector2 v) => O[index + ""] = new JsonArray(v.x, v.y);
    public void SetVector3(int index, Vector3 v) => O[index + ""] = new JsonArray(v.x, v.y, v.z);
    public int? GetInt(int index) => N(index) is JsonValue v && v.TryGetValue(out int r) ? r : null;
    public string GetString(int index) => N(index) is JsonValue v && v.TryGetValue(out string r) ? r : null;
    public Vector2? GetVector2(int index) => N(index) is JsonArray a ? new Vector2((float)a[0], (float)a[1]) : null;
    public Vector3? GetVector3(int index) => N(index) is JsonArray { Count: 3 } a ? new Vector3((float)a[0], (float)a[1], (float)a[2]) : null;
}
public class GameSparksRTUnity : MonoBehaviour
{
    FindMatchResponse match; Action<int> conn, disc; Action<bool> ready; Action<RTPacket> packet; ClientWebSocket ws;
    readonly ConcurrentQueue<Action> queue = new();
    public void Configure(FindMatchResponse response, Action<int> onPlayerConnect, Action<int> onPlayerDisconnect, Action<bool> onReady, Action<RTPacket> onPacket)
        => (match, conn, disc, ready, packet) = (response, onPlayerConnect, onPlayerDisconnect, onReady, onPacket);
    public void Connect()
    {
        if (ws != null || match == null) return;
        var s = ws = new ClientWebSocket();
        Task.Run(async () =>
        {
            try
            {
                await Net.Connect(s, $"ws://{match.Host}:{match.Port}/rt?token={match.AccessToken}");
                if (ws != s) await s.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", default);
                await foreach (var j in Net.Read(s))
                {
                    var p = (int?)j["p"] ?? 0;
                    Post(s, (string)j["t"] switch
                    {
                        "ready" => () => ready?.Invoke(true),
                        "conn" => () => conn?.Invoke(p),
                        "disc" => () => disc?.Invoke(p),
                        _ => () => packet?.Invoke(new RTPacket { OpCode = (int)j["op"], Sender = (int)j["s"], Data = new RTData(j["d"] as JsonObject) })
                    });
                }
            }
            catch { }
            Post(s, () => { ws = null; ready?.Invoke(false); });
        });
    }
    void Post(WebSocket s, Action a) => queue.Enqueue(() => { if (ws == s) a(); });
    public void Disconnect()
    {
        var s = ws; ws = null; queue.Clear();
        if (s != null) Task.Run(() => s.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", default));
    }
    public void SendData(int opCode, GameSparksRT.DeliveryIntent intent, RTData data, params int[] targetPeers)
    {
        // In this stub the delivery intent is ignored and every message goes over the single
        // WebSocket, unlike GameSparks RT, which sends UNRELIABLE data over UDP.
        if (ws != null) Net.Send(ws, new JsonObject { ["op"] = opCode, ["d"] = data?.O.DeepClone(), ["to"] = new JsonArray(targetPeers.Select(p => (JsonNode)p).ToArray()) });
    }
    void Update() { while (queue.TryDequeue(out var a)) a(); }
}
}
