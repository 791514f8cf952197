// Part of the plain stand-in for an Elasticsearch 7 server: a stored document seen as the list
// of its leaf values under their dotted paths, which is how queries, sorts and scripts read it.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ElasticsearchStandIn
{
    /// <summary>
    /// A document's leaf values by dotted path; arrays add one entry per element.
    /// </summary>
    public class DocumentView
    {
        private static readonly string[] SubFields = { "keyword", "untouched", "norms_omitted" };

        public DocumentView(string index, string id, JsonObject source, List<KeyValuePair<string, JsonValue>> entries = null)
        {
            Index = index;
            Id = id;
            Source = source;
            Entries = entries ?? new List<KeyValuePair<string, JsonValue>>();
            if (entries == null)
            {
                Flatten(source, string.Empty, Entries);
            }
        }

        public string Index { get; }

        public string Id { get; }

        public JsonObject Source { get; }

        public List<KeyValuePair<string, JsonValue>> Entries { get; }

        public static void Flatten(JsonNode node, string path, List<KeyValuePair<string, JsonValue>> entries)
        {
            switch (node)
            {
                case JsonObject obj:
                    foreach (var property in obj)
                    {
                        Flatten(property.Value, path.Length == 0 ? property.Key : path + "." + property.Key, entries);
                    }

                    break;
                case JsonArray array:
                    foreach (var element in array)
                    {
                        Flatten(element, path, entries);
                    }

                    break;
                case JsonValue value:
                    entries.Add(new KeyValuePair<string, JsonValue>(path, value));
                    break;
            }
        }

        /// <summary>
        /// The values of a field: "_all" gives every text value, a "*" in the name matches any
        /// part of a path, and the sub-fields keyword, untouched and norms_omitted read their
        /// parent field.
        /// </summary>
        public List<JsonValue> Values(string field)
        {
            if (field == "_all")
            {
                return Entries.Where(e => e.Value.GetValueKind() == JsonValueKind.String).Select(e => e.Value).ToList();
            }

            var lastDot = field.LastIndexOf('.');
            if (lastDot > 0 && SubFields.Contains(field.Substring(lastDot + 1)))
            {
                field = field.Substring(0, lastDot);
            }

            if (field.Contains('*'))
            {
                var pattern = new Regex("^" + Regex.Escape(field).Replace("\\*", ".*") + "$");
                return Entries.Where(e => pattern.IsMatch(e.Key)).Select(e => e.Value).ToList();
            }

            return Entries.Where(e => e.Key == field).Select(e => e.Value).ToList();
        }

        public bool Has(string field)
        {
            return Values(field).Count > 0 || Entries.Any(e => e.Key.StartsWith(field + ".", StringComparison.Ordinal));
        }

        /// <summary>
        /// One view per object under the nested path, each seeing the rest of the document and
        /// only its own object at that path.
        /// </summary>
        public IEnumerable<DocumentView> Nested(string path)
        {
            var outside = Entries.Where(e => e.Key != path && !e.Key.StartsWith(path + ".", StringComparison.Ordinal)).ToList();
            foreach (var element in NodesAt(Source, path.Split('.')))
            {
                var entries = new List<KeyValuePair<string, JsonValue>>(outside);
                Flatten(element, path, entries);
                yield return new DocumentView(Index, Id, Source, entries);
            }
        }

        private static IEnumerable<JsonNode> NodesAt(JsonNode node, IEnumerable<string> segments)
        {
            if (node is JsonArray array)
            {
                return array.SelectMany(element => NodesAt(element, segments));
            }

            if (!segments.Any())
            {
                return node == null ? Enumerable.Empty<JsonNode>() : new[] { node };
            }

            return node is JsonObject obj && obj.TryGetPropertyValue(segments.First(), out var child)
                ? NodesAt(child, segments.Skip(1))
                : Enumerable.Empty<JsonNode>();
        }

        public static string Text(JsonNode node)
        {
            if (node is JsonValue value && value.GetValueKind() == JsonValueKind.String)
            {
                return value.GetValue<string>();
            }

            return node?.ToJsonString();
        }

        public static double? Number(JsonNode node)
        {
            if (node is not JsonValue value)
            {
                return null;
            }

            switch (value.GetValueKind())
            {
                case JsonValueKind.Number:
                    return value.GetValue<double>();
                case JsonValueKind.True:
                    return 1;
                case JsonValueKind.False:
                    return 0;
                case JsonValueKind.String:
                    return double.TryParse(value.GetValue<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : null;
            }

            return null;
        }

        public static List<string> Tokens(string text)
        {
            return Regex.Split((text ?? string.Empty).ToLowerInvariant(), @"[^\p{L}\p{Nd}]+").Where(t => t.Length > 0).ToList();
        }
    }
}
