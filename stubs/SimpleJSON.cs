// Replacement for the SimpleJSON reader: the members the game reads, with the parsing handed to
// System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>Text that holds no JSON, such as an empty or failed response, gives no root node.</summary>
        public static JSONNode Parse(string text)
        {
            try
            {
                return new JSONNode(JsonDocument.Parse(text).RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }

    public class JSONNode
    {
        protected readonly JsonElement element;

        public JSONNode(JsonElement element)
        {
            this.element = element;
        }

        /// <summary>A missing key gives a node that reads as null.</summary>
        public JSONNode this[string key]
        {
            get
            {
                JsonElement value;
                return element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out value) ? new JSONNode(value) : new JSONNode(default(JsonElement));
            }
        }

        public JSONArray AsArray { get { return new JSONArray(element); } }

        public static implicit operator string(JSONNode node)
        {
            switch (node.element.ValueKind)
            {
                case JsonValueKind.String:
                    return node.element.GetString();
                case JsonValueKind.Undefined:
                case JsonValueKind.Null:
                    return null;
                default:
                    return node.element.GetRawText();
            }
        }
    }

    public class JSONArray : JSONNode, IEnumerable
    {
        public JSONArray(JsonElement element) : base(element)
        {
        }

        public IEnumerator GetEnumerator()
        {
            List<JSONNode> items = new List<JSONNode>();
            if (element.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement item in element.EnumerateArray())
                {
                    items.Add(new JSONNode(item));
                }
            }
            return items.GetEnumerator();
        }
    }
}
