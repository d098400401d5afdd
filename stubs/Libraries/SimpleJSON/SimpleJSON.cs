// Stand-in for the SimpleJSON library: a small JSON reader written for this project on System.Text.Json.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    /// <summary>
    /// A read-only view of a JSON value. A missing key or index (and a JSON null) gives a node that
    /// equals null and can still be indexed further.
    /// </summary>
    public class JSONNode
    {
        private readonly JsonNode _node;

        private JSONNode(JsonNode node)
        {
            _node = node;
        }

        /// <summary>The parsed text, or null when the text holds no JSON (empty or invalid).</summary>
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            try
            {
                JsonNode node = JsonNode.Parse(text);
                return node == null ? null : new JSONNode(node);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public JSONNode this[string key] =>
            new JSONNode(_node is JsonObject obj && key != null && obj.TryGetPropertyValue(key, out JsonNode child) ? child : null);

        public JSONNode this[int index] =>
            new JSONNode(_node is JsonArray array && index >= 0 && index < array.Count ? array[index] : null);

        /// <summary>The value as an int: a number (truncated) or a numeric string; 0 otherwise.</summary>
        public int AsInt
        {
            get
            {
                string text = this;
                int i;
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                    return i;
                double d;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    return (int)d;
                return 0;
            }
        }

        /// <summary>A string node gives its value, any other value its JSON text, a missing node null.</summary>
        public static implicit operator string(JSONNode node)
        {
            if (IsNothing(node))
                return null;
            JsonValue value = node._node as JsonValue;
            string s;
            if (value != null && value.TryGetValue<string>(out s))
                return s;
            return node._node.ToJsonString();
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null || (b is JSONNode && IsNothing((JSONNode)b)))
                return IsNothing(a);
            if (IsNothing(a))
                return false;
            JSONNode other = b as JSONNode;
            return !ReferenceEquals(other, null) && ReferenceEquals(a._node, other._node);
        }

        public static bool operator !=(JSONNode a, object b) => !(a == b);

        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => _node == null ? 0 : _node.GetHashCode();
        public override string ToString() => _node == null ? "null" : _node.ToJsonString();

        private static bool IsNothing(JSONNode node) => ReferenceEquals(node, null) || node._node == null;
    }
}
