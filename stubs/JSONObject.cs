// Stand-in for the JSONObject asset: parses JSON text and hands on to System.Text.Json.
using System.Text.Json;

public class JSONObject
{
    readonly JsonElement element;

    public JSONObject(string json) => element = JsonDocument.Parse(json).RootElement;
    JSONObject(JsonElement e) => element = e;

    /// <summary>The named field of an object, or null when it has none.</summary>
    public JSONObject GetField(string name) =>
        element.ValueKind == JsonValueKind.Object && element.TryGetProperty(name, out var v) ? new JSONObject(v) : null;

    /// <summary>The JSON text: a string keeps its quotes.</summary>
    public override string ToString() => element.GetRawText();
}
