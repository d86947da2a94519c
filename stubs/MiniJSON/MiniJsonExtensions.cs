// Stand-in for the MiniJSON helper (plain, not the vendor's code), handing on to System.Text.Json:
// objects become Hashtable, arrays ArrayList, numbers double, strings string, true/false bool; bad JSON gives null.
using System.Collections;
using System.Text.Json;

public static class MiniJsonExtensions
{
    public static Hashtable hashtableFromJson(this string json)
    {
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
                return ToObject(doc.RootElement) as Hashtable;
        }
        catch (JsonException) { return null; }
    }

    static object ToObject(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                Hashtable h = new Hashtable();
                foreach (JsonProperty p in e.EnumerateObject()) h[p.Name] = ToObject(p.Value);
                return h;
            case JsonValueKind.Array:
                ArrayList a = new ArrayList();
                foreach (JsonElement i in e.EnumerateArray()) a.Add(ToObject(i));
                return a;
            case JsonValueKind.String: return e.GetString();
            case JsonValueKind.Number: return e.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }
}
