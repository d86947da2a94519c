// Stand-in for the SimpleJSON parser as the game's copy names it (plain, not the vendor's code), handing on to System.Text.Json.
// A node's ToString() is its JSON text (strings quoted); (string)node is the plain value; a missing key gives an empty node.
using System.Text.Json;

namespace SimpleJSON
{
    public class JObject
    {
        readonly JsonElement? element;
        public JObject(JsonElement? element) { this.element = element; }

        public JObject this[string key]
        {
            get
            {
                JsonElement v;
                if (element.HasValue && element.Value.ValueKind == JsonValueKind.Object && element.Value.TryGetProperty(key, out v))
                    return new JObject(v);
                return new JObject(null);
            }
        }

        public static explicit operator string(JObject node)
        {
            if (node == null || !node.element.HasValue) return null;
            JsonElement e = node.element.Value;
            return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
        }

        public override string ToString() { return element.HasValue ? element.Value.GetRawText() : string.Empty; }
    }

    public static class JSON
    {
        public static JObject Parse(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
                return new JObject(doc.RootElement.Clone());
        }
    }
}
