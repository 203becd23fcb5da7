// Stand-in for the JSONObject parser of the Unity asset store (not available here): a string indexer and str over System.Text.Json.
using System.Text.Json;

public partial class JSONObject
{
    JsonElement e;

    public JSONObject(string json) { e = JsonDocument.Parse(json).RootElement; }

    JSONObject(JsonElement e) { this.e = e; }

    public JSONObject this[string key]
    {
        get
        {
            JsonElement v;
            return e.ValueKind == JsonValueKind.Object && e.TryGetProperty(key, out v) ? new JSONObject(v) : null;
        }
    }

    public string str { get { return e.ValueKind == JsonValueKind.String ? e.GetString() : null; } }
}
