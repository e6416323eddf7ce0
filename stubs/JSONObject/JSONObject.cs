// Stand-in for the JSONObject library: the members the game calls, over System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();
    public string str;
    public double n;
    public bool b;

    public JSONObject() {}

    // Text that does not parse leaves a NULL object.
    public JSONObject(string json)
    {
        if (string.IsNullOrEmpty(json)) return;
        try
        {
            using (JsonDocument d = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                Load(d.RootElement);
        }
        catch (JsonException) { type = Type.NULL; list.Clear(); keys.Clear(); }
    }

    JSONObject(JsonElement e) { Load(e); }

    void Load(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                foreach (JsonProperty p in e.EnumerateObject()) { keys.Add(p.Name); list.Add(new JSONObject(p.Value)); }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                foreach (JsonElement i in e.EnumerateArray()) list.Add(new JSONObject(i));
                break;
            case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
            case JsonValueKind.Number: type = Type.NUMBER; n = e.GetDouble(); break;
            case JsonValueKind.True: case JsonValueKind.False: type = Type.BOOL; b = e.GetBoolean(); break;
        }
    }

    public static implicit operator bool(JSONObject o) { return (object)o != null; }

    public bool IsString() { return type == Type.STRING; }
    public bool IsNumber() { return type == Type.NUMBER; }
    public bool IsArray() { return type == Type.ARRAY; }

    public JSONObject GetField(string name)
    {
        int i = type == Type.OBJECT ? keys.IndexOf(name) : -1;
        return i < 0 ? null : list[i];
    }

    public bool HasField(string name) { return type == Type.OBJECT && keys.Contains(name); }
    public JSONObject this[string name] { get { return GetField(name); } }

    public void AddField(string name, bool val) { AddField(name, new JSONObject { type = Type.BOOL, b = val }); }
    public void AddField(string name, string val) { AddField(name, val == null ? new JSONObject() : new JSONObject { type = Type.STRING, str = val }); }
    public void AddField(string name, int val) { AddField(name, new JSONObject { type = Type.NUMBER, n = val }); }
    public void AddField(string name, long val) { AddField(name, new JSONObject { type = Type.NUMBER, n = val }); }
    // Through the float's shortest text, so 0.1f is kept as 0.1 rather than 0.100000001490116.
    public void AddField(string name, float val)
    {
        AddField(name, new JSONObject { type = Type.NUMBER, n = double.Parse(val.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture) });
    }

    public void AddField(string name, JSONObject obj)
    {
        // Turning a value that is not an object into one here drops any array items it held; the
        // JSONObject library instead keeps them under the keys "0", "1" and so on.
        if (type != Type.OBJECT) { type = Type.OBJECT; list.Clear(); keys.Clear(); }
        keys.Add(name);
        // A null obj is stored as a NULL field in this stub, unlike the JSONObject library, which
        // adds nothing when obj is null.
        list.Add(obj ?? new JSONObject());
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        Write(sb);
        return sb.ToString();
    }

    void Write(StringBuilder sb)
    {
        switch (type)
        {
            case Type.STRING: sb.Append(MiniJSON.Json.Serialize(str)); break;
            case Type.NUMBER: sb.Append(double.IsNaN(n) || double.IsInfinity(n) ? "null" : n.ToString("R", CultureInfo.InvariantCulture)); break;
            case Type.BOOL: sb.Append(b ? "true" : "false"); break;
            case Type.OBJECT:
            case Type.ARRAY:
                sb.Append(type == Type.OBJECT ? '{' : '[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    if (type == Type.OBJECT) sb.Append(MiniJSON.Json.Serialize(keys[i])).Append(':');
                    list[i].Write(sb);
                }
                sb.Append(type == Type.OBJECT ? '}' : ']');
                break;
            default: sb.Append("null"); break;
        }
    }
}
