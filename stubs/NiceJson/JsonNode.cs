// Stand-in for the NiceJson library (namespace NiceJson): parsing JSON text into nodes read by key,
// with conversions to plain values, handed on to Newtonsoft.Json's JToken.
using System;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace NiceJson
{
    public class JsonNode
    {
        internal readonly JToken token;

        internal JsonNode(JToken token) { this.token = token; }

        /// <summary>Parses JSON text; objects come back as JsonObject.</summary>
        public static JsonNode ParseJsonString(string jsonString)
        {
            return Wrap(JToken.Parse(jsonString));
        }

        internal static JsonNode Wrap(JToken token)
        {
            if (token == null) return null;
            return token is JObject ? new JsonObject((JObject)token) : new JsonNode(token);
        }

        public static implicit operator int(JsonNode node) { return node.token.Value<int>(); }
        public static implicit operator long(JsonNode node) { return node.token.Value<long>(); }
        public static implicit operator float(JsonNode node) { return node.token.Value<float>(); }
        public static implicit operator double(JsonNode node) { return node.token.Value<double>(); }
        public static implicit operator bool(JsonNode node) { return node.token.Value<bool>(); }

        public static implicit operator string(JsonNode node)
        {
            if (node == null || node.token.Type == JTokenType.Null) return null;
            return node.token.Type == JTokenType.String ? (string)node.token : node.token.ToString(Newtonsoft.Json.Formatting.None);
        }

        public override string ToString() { return token.ToString(Newtonsoft.Json.Formatting.None); }
    }

    public class JsonObject : JsonNode
    {
        internal JsonObject(JObject obj) : base(obj) { }

        public bool ContainsKey(string key) { return ((JObject)token).ContainsKey(key); }

        /// <summary>The value under the key; a missing key throws KeyNotFoundException.</summary>
        public JsonNode this[string key]
        {
            get
            {
                JToken value;
                if (!((JObject)token).TryGetValue(key, out value))
                    throw new System.Collections.Generic.KeyNotFoundException("No key '" + key + "' in JSON object.");
                return Wrap(value);
            }
        }
    }
}
