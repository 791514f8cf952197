// A plain stand-in for an Elasticsearch 7 server, for machines that cannot run one. It keeps
// indexes and documents in memory and computes every answer from what was stored and what the
// request asks, in Elasticsearch 7's JSON shapes. It answers the calls NEST 7.17 makes for this
// library: server info, index create and exists, bulk, search, count and multi-search.
// Not run: the long Painless scripts with loops that script_fields carry; their fields are left
// out of the hits.
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace ElasticsearchStandIn
{
    public static class Program
    {
        private static readonly Dictionary<string, StoredIndex> Indexes = new Dictionary<string, StoredIndex>();

        /// <summary>
        /// Elasticsearch has more built-in tokenizers and token filters than these two sets list.
        /// CheckAnalyzers here refuses a custom analyzer that names one of the others, which
        /// Elasticsearch would accept.
        /// </summary>
        private static readonly HashSet<string> BuiltInTokenizers = new HashSet<string> { "standard", "keyword", "whitespace", "letter", "lowercase", "classic", "ngram", "edge_ngram", "pattern", "uax_url_email", "path_hierarchy" };

        private static readonly HashSet<string> BuiltInFilters = new HashSet<string> { "lowercase", "uppercase", "snowball", "stop", "asciifolding", "porter_stem", "kstem", "stemmer", "trim", "unique", "reverse", "shingle", "word_delimiter", "word_delimiter_graph" };

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 9200;
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Prefixes.Add($"http://localhost:{port}/");
            listener.Start();
            Console.WriteLine($"Elasticsearch stand-in listening on http://127.0.0.1:{port}/");
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                }
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            var parts = request.Url.AbsolutePath.Trim('/').Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            var typedKeys = request.QueryString["typed_keys"] == "true";
            int status;
            JsonNode answer;
            try
            {
                (status, answer) = Route(request.HttpMethod, parts, body, typedKeys);
            }
            catch (EsException ex)
            {
                (status, answer) = (ex.Status, ex.ToJson());
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidOperationException || ex is System.Text.Json.JsonException || ex is InvalidCastException)
            {
                var error = new EsException(400, "parsing_exception", ex.Message);
                (status, answer) = (error.Status, error.ToJson());
            }

            var response = context.Response;
            response.StatusCode = status;
            response.Headers["X-elastic-product"] = "Elasticsearch";
            response.ContentType = "application/json; charset=UTF-8";
            var bytes = Encoding.UTF8.GetBytes(answer?.ToJsonString() ?? string.Empty);
            if (request.HttpMethod != "HEAD")
            {
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }

            response.Close();
        }

        private static (int, JsonNode) Route(string method, string[] parts, string body, bool typedKeys)
        {
            if (parts.Length == 0)
            {
                return (200, ServerInfo());
            }

            var action = parts[^1];
            var target = parts.Length > 1 ? parts[0] : null;
            switch (action)
            {
                case "_bulk":
                    return (200, Bulk(target, body));
                case "_search":
                    return (200, Search(target, JsonBody(body), typedKeys));
                case "_count":
                    var found = SearchEngine.Match(ResolveIndexes(target), JsonBody(body)?["query"]);
                    return (200, new JsonObject { ["count"] = found.Count, ["_shards"] = Shards() });
                case "_msearch":
                    return (200, MultiSearch(target, body, typedKeys));
            }

            if (parts.Length == 1 && method == "HEAD")
            {
                return (Indexes.ContainsKey(parts[0]) ? 200 : 404, null);
            }

            if (parts.Length == 1 && method == "PUT")
            {
                if (Indexes.ContainsKey(parts[0]))
                {
                    throw new EsException(400, "resource_already_exists_exception", $"index [{parts[0]}] already exists", parts[0]);
                }

                var settings = JsonBody(body) as JsonObject ?? new JsonObject();
                CheckAnalyzers(settings["settings"]?["analysis"] as JsonObject);
                // Any index name is accepted on create in this stub, where Elasticsearch refuses
                // invalid names such as ones with uppercase letters.
                Indexes[parts[0]] = new StoredIndex(parts[0], settings);
                return (200, new JsonObject { ["acknowledged"] = true, ["shards_acknowledged"] = true, ["index"] = parts[0] });
            }

            throw new EsException(400, "illegal_argument_exception", $"no handler for [{method}] /{string.Join("/", parts)}");
        }

        /// <summary>
        /// Refuses, as Elasticsearch does, a custom analyzer whose tokenizer or token filter is
        /// neither built in nor declared beside it.
        /// </summary>
        private static void CheckAnalyzers(JsonObject analysis)
        {
            foreach (var analyzer in (analysis?["analyzer"] as JsonObject ?? new JsonObject()).Where(a => (string)a.Value["type"] == "custom"))
            {
                var tokenizer = (string)analyzer.Value["tokenizer"];
                if (tokenizer == null || (!BuiltInTokenizers.Contains(tokenizer) && analysis["tokenizer"]?[tokenizer] == null))
                {
                    throw new EsException(400, "illegal_argument_exception", $"failed to find tokenizer under name [{tokenizer}]");
                }

                foreach (var filter in (analyzer.Value["filter"] as JsonArray ?? new JsonArray()).Select(f => (string)f))
                {
                    if (filter == null || (!BuiltInFilters.Contains(filter) && analysis["filter"]?[filter] == null))
                    {
                        throw new EsException(400, "illegal_argument_exception", $"Custom Analyzer [{analyzer.Key}] failed to find filter under name [{filter}]");
                    }
                }
            }
        }

        private static JsonObject ServerInfo()
        {
            return new JsonObject
            {
                ["name"] = "standin",
                ["cluster_name"] = "elasticsearch",
                ["cluster_uuid"] = "standin-cluster",
                ["version"] = new JsonObject
                {
                    ["number"] = "7.17.9",
                    ["build_flavor"] = "default",
                    ["build_type"] = "tar",
                    ["lucene_version"] = "8.11.1",
                    ["minimum_wire_compatibility_version"] = "6.8.0",
                    ["minimum_index_compatibility_version"] = "6.0.0-beta1"
                },
                ["tagline"] = "You Know, for Search"
            };
        }

        internal static JsonObject Shards()
        {
            return new JsonObject { ["total"] = 1, ["successful"] = 1, ["skipped"] = 0, ["failed"] = 0 };
        }

        private static JsonNode JsonBody(string body)
        {
            return string.IsNullOrWhiteSpace(body) ? null : JsonNode.Parse(body);
        }

        private static List<StoredIndex> ResolveIndexes(string target)
        {
            // Names are matched literally: a wildcard pattern or an alias finds no index here and
            // gives index_not_found_exception, whereas Elasticsearch expands both.
            var names = string.IsNullOrEmpty(target) || target == "_all" ? Indexes.Keys.ToList() : target.Split(',').ToList();
            var found = new List<StoredIndex>();
            foreach (var name in names)
            {
                if (!Indexes.TryGetValue(name, out var index))
                {
                    throw new EsException(404, "index_not_found_exception", $"no such index [{name}]", name);
                }

                found.Add(index);
            }

            return found;
        }

        private static JsonObject Search(string target, JsonNode request, bool typedKeys)
        {
            return SearchEngine.Search(ResolveIndexes(target), request as JsonObject ?? new JsonObject(), typedKeys);
        }

        private static JsonObject Bulk(string target, string body)
        {
            var lines = body.Split('\n', StringSplitOptions.RemoveEmptyEntries);
            var items = new JsonArray();
            for (var i = 0; i < lines.Length; i++)
            {
                var header = JsonNode.Parse(lines[i]).AsObject().First();
                var meta = header.Value.AsObject();
                var indexName = (string)meta["_index"] ?? target;
                var id = (string)meta["_id"] ?? Guid.NewGuid().ToString("N");
                // Only these characters are refused. Elasticsearch also rejects names with
                // uppercase letters or starting with _, - or +, which this stub creates instead.
                if (!Indexes.TryGetValue(indexName, out var index) && indexName.IndexOfAny(new[] { ' ', '"', '*', '\\', '<', '|', ',', '>', '/', '?', '#' }) >= 0)
                {
                    // Elasticsearch fails each item whose index it cannot create under that name.
                    var error = new EsException(400, "invalid_index_name_exception", $"Invalid index name [{indexName}], must not contain the following characters [ , \", *, \\, <, |, ,, >, /, ?, #]", indexName);
                    items.Add(new JsonObject { [header.Key] = new JsonObject { ["_index"] = indexName, ["_type"] = "_doc", ["_id"] = id, ["status"] = 400, ["error"] = error.ToJson()["error"].DeepClone() } });
                    i += header.Key == "delete" ? 0 : 1;
                    continue;
                }

                if (index == null)
                {
                    index = Indexes[indexName] = new StoredIndex(indexName, new JsonObject());
                }

                string result;
                int status;
                switch (header.Key)
                {
                    case "index":
                    // A create whose id already exists overwrites the document and reports updated
                    // with 200 here. Elasticsearch fails that item with 409 and
                    // version_conflict_engine_exception.
                    case "create":
                        var source = JsonNode.Parse(lines[++i]).AsObject();
                        var existed = index.Put(id, source);
                        (result, status) = existed ? ("updated", 200) : ("created", 201);
                        break;
                    case "delete":
                        (result, status) = index.Delete(id) ? ("deleted", 200) : ("not_found", 404);
                        break;
                    default:
                        // An update action lands here and fails the whole request, even though the
                        // message lists it. Elasticsearch applies partial updates in bulk.
                        throw new EsException(400, "illegal_argument_exception", $"Malformed action/metadata line [{i + 1}], expected one of [create, delete, index, update] but found [{header.Key}]");
                }

                // _version is always 1 and _seq_no and _primary_term are left out. Elasticsearch
                // raises the version on each overwrite and delete and reports both fields.
                items.Add(new JsonObject
                {
                    [header.Key] = new JsonObject
                    {
                        ["_index"] = indexName,
                        ["_type"] = "_doc",
                        ["_id"] = id,
                        ["_version"] = 1,
                        ["result"] = result,
                        ["_shards"] = Shards(),
                        ["status"] = status
                    }
                });
            }

            // took is a fixed 1 rather than the measured milliseconds Elasticsearch reports.
            return new JsonObject { ["took"] = 1, ["errors"] = items.Any(item => item.AsObject().First().Value["error"] != null), ["items"] = items };
        }

        private static JsonObject MultiSearch(string target, string body, bool typedKeys)
        {
            var lines = body.Split('\n', StringSplitOptions.RemoveEmptyEntries);
            var responses = new JsonArray();
            for (var i = 0; i + 1 < lines.Length; i += 2)
            {
                var header = JsonNode.Parse(lines[i]) as JsonObject ?? new JsonObject();
                var indexNode = header["index"];
                var indexNames = indexNode is JsonArray list ? string.Join(",", list.Select(n => (string)n)) : (string)indexNode ?? target;
                try
                {
                    var response = Search(indexNames, JsonNode.Parse(lines[i + 1]), typedKeys);
                    response["status"] = 200;
                    responses.Add(response);
                }
                catch (EsException ex)
                {
                    var error = ex.ToJson();
                    responses.Add(error);
                }
            }

            return new JsonObject { ["took"] = 1, ["responses"] = responses };
        }
    }

    /// <summary>
    /// An error answered in Elasticsearch's shape.
    /// </summary>
    public class EsException : Exception
    {
        public EsException(int status, string type, string reason, string index = null) : base(reason)
        {
            Status = status;
            Type = type;
            Index = index;
        }

        public int Status { get; }

        public string Type { get; }

        public string Index { get; }

        public JsonObject ToJson()
        {
            var cause = new JsonObject { ["type"] = Type, ["reason"] = Message };
            if (Index != null)
            {
                cause["index"] = Index;
            }

            var error = (JsonObject)cause.DeepClone();
            error["root_cause"] = new JsonArray(cause);
            return new JsonObject { ["error"] = error, ["status"] = Status };
        }
    }

    /// <summary>
    /// One index: its settings and mappings as created, and its documents in the order they were
    /// first stored.
    /// </summary>
    public class StoredIndex
    {
        private readonly Dictionary<string, JsonObject> documents = new Dictionary<string, JsonObject>();

        private readonly List<string> order = new List<string>();

        public StoredIndex(string name, JsonObject definition)
        {
            Name = name;
            Definition = definition;
        }

        public string Name { get; }

        public JsonObject Definition { get; }

        public IEnumerable<KeyValuePair<string, JsonObject>> Documents => order.Select(id => new KeyValuePair<string, JsonObject>(id, documents[id]));

        public bool Put(string id, JsonObject source)
        {
            var existed = documents.ContainsKey(id);
            if (!existed)
            {
                order.Add(id);
            }

            documents[id] = source;
            return existed;
        }

        public bool Delete(string id)
        {
            order.Remove(id);
            return documents.Remove(id);
        }
    }
}
