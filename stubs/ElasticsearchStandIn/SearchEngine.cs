// Part of the plain stand-in for an Elasticsearch 7 server: queries, scores, sorts, source
// filtering and aggregations, computed over the stored documents. A text query scores by how
// many of its words it matched, times the field's boost; a filter or constant_score gives 1.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ElasticsearchStandIn
{
    /// <summary>
    /// A matched document and its score.
    /// </summary>
    public class Match
    {
        public DocumentView Document { get; set; }

        public double Score { get; set; }
    }

    public static class SearchEngine
    {
        public static List<Match> Match(List<StoredIndex> indexes, JsonNode query)
        {
            if (query != null && query is not JsonObject)
            {
                throw new EsException(400, "parsing_exception", "[query] malformed query, expected [START_OBJECT] but found [VALUE_STRING]");
            }

            var matches = new List<Match>();
            foreach (var index in indexes)
            {
                foreach (var document in index.Documents)
                {
                    var view = new DocumentView(index.Name, document.Key, document.Value);
                    var score = query == null ? 1 : Score((JsonObject)query, view);
                    if (score.HasValue)
                    {
                        matches.Add(new Match { Document = view, Score = score.Value });
                    }
                }
            }

            return matches;
        }

        public static JsonObject Search(List<StoredIndex> indexes, JsonObject request, bool typedKeys)
        {
            var matches = Match(indexes, request["query"]);
            if (request["min_score"] != null)
            {
                matches = matches.Where(m => m.Score >= (double)request["min_score"]).ToList();
            }

            var sorts = SortList(request["sort"]);
            var tracksScores = sorts.Count == 0 || sorts.Any(s => s.Field == "_score");
            var ordered = sorts.Count == 0
                ? matches.OrderByDescending(m => m.Score).ToList()
                : matches.OrderBy(m => m, new SortComparer(sorts)).ToList();
            var from = (int?)request["from"] ?? 0;
            var size = (int?)request["size"] ?? 10;
            var hits = new JsonArray();
            foreach (var match in ordered.Skip(from).Take(size))
            {
                hits.Add(new JsonObject
                {
                    ["_index"] = match.Document.Index,
                    ["_type"] = "_doc",
                    ["_id"] = match.Document.Id,
                    ["_score"] = tracksScores ? match.Score : null,
                    ["_source"] = FilterSource(match.Document.Source, request["_source"])
                });
            }

            // took is always 1 rather than the measured time, and the total is always exact with
            // relation eq, whereas Elasticsearch 7 by default stops counting at 10,000 hits and
            // then reports gte.
            var response = new JsonObject
            {
                ["took"] = 1,
                ["timed_out"] = false,
                ["_shards"] = Program.Shards(),
                ["hits"] = new JsonObject
                {
                    ["total"] = new JsonObject { ["value"] = matches.Count, ["relation"] = "eq" },
                    ["max_score"] = tracksScores && matches.Count > 0 ? matches.Max(m => m.Score) : null,
                    ["hits"] = hits
                }
            };
            var aggregations = (request["aggs"] ?? request["aggregations"]) as JsonObject;
            if (aggregations != null)
            {
                response["aggregations"] = Aggregate(aggregations, matches, typedKeys);
            }

            return response;
        }

        #region Queries

        /// <summary>
        /// The document's score for the query, or null when it does not match.
        /// </summary>
        public static double? Score(JsonObject query, DocumentView document)
        {
            if (query.Count != 1)
            {
                throw new EsException(400, "parsing_exception", "a query must hold exactly one query name");
            }

            var (type, node) = (query.First().Key, query.First().Value);
            var body = node as JsonObject ?? new JsonObject();
            var boost = (double?)body["boost"] ?? 1;
            switch (type)
            {
                case "match_all":
                    return boost;
                case "bool":
                    return Bool(body, document) * boost;
                case "term":
                    {
                        var (field, value) = FieldAndValue(body, "value");
                        return document.Values(field).Any(v => TermMatches(v, DocumentView.Text(value))) ? FieldBoost(body, field) : null;
                    }

                case "terms":
                    {
                        var field = body.First(p => p.Key != "boost");
                        var terms = field.Value.AsArray().Select(DocumentView.Text).ToList();
                        return document.Values(field.Key).Any(v => terms.Any(t => TermMatches(v, t))) ? boost : null;
                    }

                case "match":
                    {
                        var (field, value) = FieldAndValue(body, "query");
                        // Only operator and boost are read from the options; match options that
                        // Elasticsearch honours, such as minimum_should_match, fuzziness and
                        // analyzer, are ignored.
                        var options = body[field] as JsonObject;
                        var words = DocumentView.Tokens(DocumentView.Text(value));
                        return MatchScore(document.Values(field), words, (string)options?["operator"]) * ((double?)options?["boost"] ?? 1);
                    }

                case "match_phrase":
                    {
                        var (field, value) = FieldAndValue(body, "query");
                        // Slop is not read, so the words must stand side by side and in order.
                        var words = DocumentView.Tokens(DocumentView.Text(value));
                        var found = words.Count > 0 && document.Values(field).Any(v => ContainsPhrase(DocumentView.Tokens(DocumentView.Text(v)), words));
                        return found ? words.Count * FieldBoost(body, field) : null;
                    }

                case "multi_match":
                    // Only most_fields sums the field scores; every other type, phrase and
                    // cross_fields included, takes the best field, and tie_breaker is ignored.
                    return MultiMatch(body, document, (string)body["operator"], (string)body["type"] == "most_fields") * boost;
                case "query_string":
                    return QueryString(body, document) * boost;
                case "exists":
                    return document.Has((string)body["field"]) ? boost : null;
                case "wildcard":
                    {
                        var (field, value) = FieldAndValue(body, "value");
                        var pattern = new Regex("^" + Regex.Escape(DocumentView.Text(value)).Replace("\\*", ".*").Replace("\\?", ".") + "$");
                        var found = document.Values(field).Select(DocumentView.Text).Any(v => pattern.IsMatch(v) || DocumentView.Tokens(v).Any(pattern.IsMatch));
                        return found ? FieldBoost(body, field) : null;
                    }

                case "nested":
                    {
                        // The best nested score is kept and score_mode is not read, whereas
                        // Elasticsearch's default score_mode for nested is avg.
                        var scores = document.Nested((string)body["path"]).Select(view => Score(body["query"].AsObject(), view)).Where(s => s.HasValue).ToList();
                        return scores.Count > 0 ? scores.Max() * boost : null;
                    }

                case "constant_score":
                    return Score(body["filter"].AsObject(), document).HasValue ? boost : null;
                case "function_score":
                    return FunctionScore(body, document) * boost;
                case "script":
                    return Script.Run(body["script"], document, 0) != 0 ? boost : null;
                default:
                    throw new EsException(400, "parsing_exception", $"unknown query [{type}]");
            }
        }

        private static (string, JsonNode) FieldAndValue(JsonObject body, string valueName)
        {
            var field = body.First(p => p.Key != "boost");
            var value = field.Value is JsonObject options ? options[valueName] : field.Value;
            return (field.Key, value);
        }

        private static double FieldBoost(JsonObject body, string field)
        {
            return (double?)(body[field] as JsonObject)?["boost"] ?? 1;
        }

        private static List<JsonObject> Clauses(JsonNode node)
        {
            return node switch
            {
                JsonArray array => array.Select(n => n.AsObject()).ToList(),
                JsonObject obj => new List<JsonObject> { obj },
                _ => new List<JsonObject>()
            };
        }

        private static double? Bool(JsonObject body, DocumentView document)
        {
            var must = Clauses(body["must"]);
            var should = Clauses(body["should"]);
            var filter = Clauses(body["filter"]);
            double score = 0;
            foreach (var clause in must)
            {
                var s = Score(clause, document);
                if (!s.HasValue)
                {
                    return null;
                }

                score += s.Value;
            }

            if (filter.Any(clause => !Score(clause, document).HasValue) || Clauses(body["must_not"]).Any(clause => Score(clause, document).HasValue))
            {
                return null;
            }

            var shouldMatched = 0;
            foreach (var s in should.Select(clause => Score(clause, document)).Where(s => s.HasValue))
            {
                score += s.Value;
                shouldMatched++;
            }

            // A string setting such as "75%", which Elasticsearch accepts, cannot be converted to
            // an int here and throws.
            var minimumShould = (int?)body["minimum_should_match"] ?? (must.Count == 0 && filter.Count == 0 && should.Count > 0 ? 1 : 0);
            if (shouldMatched < minimumShould)
            {
                return null;
            }

            // A bool holding only filter clauses scores 1 here, while Elasticsearch gives filter
            // clauses no effect on scoring and returns 0.
            return must.Count == 0 && should.Count == 0 ? 1 : score;
        }

        private static bool TermMatches(JsonValue stored, string term)
        {
            switch (stored.GetValueKind())
            {
                case JsonValueKind.Number:
                    return double.TryParse(term, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) && number == stored.GetValue<double>();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return string.Equals(term, stored.ToJsonString(), StringComparison.OrdinalIgnoreCase);
                default:
                    var text = stored.GetValue<string>();
                    return text == term || DocumentView.Tokens(text).Contains(term);
            }
        }

        /// <summary>
        /// How many of the words the field holds, or null when none, or not all under the and
        /// operator.
        /// </summary>
        private static double? MatchScore(IEnumerable<JsonValue> values, List<string> words, string op)
        {
            var fieldWords = new HashSet<string>(values.SelectMany(v => DocumentView.Tokens(DocumentView.Text(v))));
            var distinct = words.Distinct().ToList();
            var matched = distinct.Count(fieldWords.Contains);
            var all = string.Equals(op, "and", StringComparison.OrdinalIgnoreCase);
            if (matched == 0 || (all && matched < distinct.Count))
            {
                return null;
            }

            return matched;
        }

        private static bool ContainsPhrase(List<string> text, List<string> phrase)
        {
            for (var i = 0; i + phrase.Count <= text.Count; i++)
            {
                if (text.Skip(i).Take(phrase.Count).SequenceEqual(phrase))
                {
                    return true;
                }
            }

            return false;
        }

        private static IEnumerable<(string Field, double Boost)> Fields(JsonNode fields)
        {
            var list = fields is JsonArray array ? array.Select(f => (string)f) : new[] { "_all" };
            foreach (var field in list)
            {
                var caret = field.IndexOf('^');
                yield return caret < 0
                    ? (field, 1)
                    : (field.Substring(0, caret), double.Parse(field.Substring(caret + 1), CultureInfo.InvariantCulture));
            }
        }

        private static double? MultiMatch(JsonObject body, DocumentView document, string op, bool sum)
        {
            var words = DocumentView.Tokens((string)body["query"]);
            var scores = Fields(body["fields"])
                .Select(f => MatchScore(document.Values(f.Field), words, op) * f.Boost)
                .Where(s => s.HasValue)
                .Select(s => s.Value)
                .ToList();
            if (scores.Count == 0)
            {
                return null;
            }

            return sum ? scores.Sum() : scores.Max();
        }

        /// <summary>
        /// The query text's words over the fields: under the and operator each word must stand in
        /// some field; the score adds up every field's matches.
        /// </summary>
        private static double? QueryString(JsonObject body, DocumentView document)
        {
            var words = DocumentView.Tokens(((string)body["query"]).Replace("\\", string.Empty)).Distinct().ToList();
            // The query text is only split into words after dropping backslashes, so Lucene syntax
            // such as AND, OR, field:value, quotes and wildcards is not interpreted as
            // Elasticsearch does; such parts are looked for as plain words.
            var fields = Fields(body["fields"]).Select(f => (Words: new HashSet<string>(document.Values(f.Field).SelectMany(v => DocumentView.Tokens(DocumentView.Text(v)))), f.Boost)).ToList();
            var found = words.Where(w => fields.Any(f => f.Words.Contains(w))).ToList();
            var all = string.Equals((string)body["default_operator"], "and", StringComparison.OrdinalIgnoreCase);
            if (found.Count == 0 || (all && found.Count < words.Count))
            {
                return null;
            }

            return fields.Sum(f => f.Words.Count(found.Contains) * f.Boost);
        }

        private static double? FunctionScore(JsonObject body, DocumentView document)
        {
            var queryScore = body["query"] == null ? 1 : Score(body["query"].AsObject(), document);
            if (!queryScore.HasValue)
            {
                return null;
            }

            double? functionScore = null;
            // A function's filter is not read, so every function applies to every matching
            // document, and the functions are always multiplied together whatever score_mode says.
            foreach (var function in Clauses(body["functions"]))
            {
                var value = function["script_score"] != null
                    ? Script.Run(function["script_score"]["script"], document, queryScore.Value)
                    : (double?)function["weight"] ?? 1;
                functionScore = (functionScore ?? 1) * value;
            }

            if (!functionScore.HasValue)
            {
                return queryScore;
            }

            // boost_mode values other than replace and sum, such as avg, max and min, fall back to
            // multiply here.
            return ((string)body["boost_mode"] ?? "multiply") switch
            {
                "replace" => functionScore,
                "sum" => queryScore + functionScore,
                _ => queryScore * functionScore
            };
        }

        #endregion

        #region Sorting and source

        /// <summary>
        /// One sort: a field, _score, or a script, with its order and where missing values go.
        /// </summary>
        public class Sort
        {
            public string Field { get; set; }

            public JsonNode Script { get; set; }

            public bool Descending { get; set; }

            public bool MissingFirst { get; set; }
        }

        private static List<Sort> SortList(JsonNode node)
        {
            var sorts = new List<Sort>();
            var entries = node is JsonArray array ? array.ToList() : node == null ? new List<JsonNode>() : new List<JsonNode> { node };
            foreach (var entry in entries)
            {
                if (entry is JsonValue)
                {
                    var name = (string)entry;
                    sorts.Add(new Sort { Field = name, Descending = name == "_score" });
                    continue;
                }

                var property = entry.AsObject().First();
                var options = property.Value as JsonObject;
                var order = options != null ? (string)options["order"] : (string)property.Value;
                sorts.Add(new Sort
                {
                    Field = property.Key,
                    Script = property.Key == "_script" ? options?["script"] : null,
                    Descending = order == null ? property.Key == "_score" : order == "desc",
                    MissingFirst = (string)options?["missing"] == "_first"
                });
            }

            return sorts;
        }

        private class SortComparer : IComparer<Match>
        {
            private readonly List<Sort> sorts;

            public SortComparer(List<Sort> sorts)
            {
                this.sorts = sorts;
            }

            public int Compare(Match x, Match y)
            {
                foreach (var sort in sorts)
                {
                    var a = Key(sort, x);
                    var b = Key(sort, y);
                    if (a == null || b == null)
                    {
                        if (a == null && b == null)
                        {
                            continue;
                        }

                        return (a == null) == sort.MissingFirst ? -1 : 1;
                    }

                    var result = a is double da && b is double db ? da.CompareTo(db) : string.CompareOrdinal(a.ToString(), b.ToString());
                    if (result != 0)
                    {
                        return sort.Descending ? -result : result;
                    }
                }

                return 0;
            }

            private static object Key(Sort sort, Match match)
            {
                if (sort.Field == "_score")
                {
                    return match.Score;
                }

                if (sort.Script != null)
                {
                    return Script.Run(sort.Script, match.Document, match.Score);
                }

                var values = match.Document.Values(sort.Field);
                if (values.Count == 0)
                {
                    return null;
                }

                var numbers = values.Select(DocumentView.Number).ToList();
                if (values.All(v => v.GetValueKind() != JsonValueKind.String) && numbers.All(n => n.HasValue))
                {
                    return sort.Descending ? numbers.Max() : numbers.Min();
                }

                var texts = values.Select(DocumentView.Text).OrderBy(t => t, StringComparer.Ordinal).ToList();
                return sort.Descending ? texts.Last() : texts.First();
            }
        }

        private static JsonNode FilterSource(JsonObject source, JsonNode filter)
        {
            if (filter == null || (filter is JsonValue on && on.GetValueKind() == JsonValueKind.True))
            {
                return source.DeepClone();
            }

            if (filter is JsonValue off && off.GetValueKind() == JsonValueKind.False)
            {
                return null;
            }

            // Only includes are read: excludes and wildcard patterns in paths, both supported by
            // Elasticsearch, have no effect, a wildcard path being compared literally.
            var includes = filter switch
            {
                JsonObject obj => obj["includes"] ?? obj["include"],
                _ => filter
            };
            var paths = includes is JsonArray list ? list.Select(p => (string)p).ToList() : new List<string> { (string)includes };
            return Include(source, string.Empty, paths) ?? new JsonObject();
        }

        private static JsonNode Include(JsonNode node, string path, List<string> includes)
        {
            switch (node)
            {
                case JsonObject obj:
                    var kept = new JsonObject();
                    foreach (var property in obj)
                    {
                        var childPath = path.Length == 0 ? property.Key : path + "." + property.Key;
                        if (includes.Any(i => i == childPath || childPath.StartsWith(i + ".", StringComparison.Ordinal)))
                        {
                            kept[property.Key] = property.Value?.DeepClone();
                        }
                        else if (includes.Any(i => i.StartsWith(childPath + ".", StringComparison.Ordinal)))
                        {
                            var child = Include(property.Value, childPath, includes);
                            if (child != null)
                            {
                                kept[property.Key] = child;
                            }
                        }
                    }

                    return kept.Count > 0 || path.Length == 0 ? kept : null;
                case JsonArray array:
                    return new JsonArray(array.Select(e => Include(e, path, includes)).Where(e => e != null).ToArray());
                default:
                    return null;
            }
        }

        #endregion

        #region Aggregations

        public static JsonObject Aggregate(JsonObject definitions, List<Match> matches, bool typedKeys)
        {
            var results = new JsonObject();
            foreach (var definition in definitions)
            {
                var body = definition.Value.AsObject();
                // Only terms and stats are computed; any other type, including metrics
                // Elasticsearch supports such as avg or max, is refused.
                var type = body.Select(p => p.Key).First(k => k != "aggs" && k != "aggregations" && k != "meta");
                var settings = body[type].AsObject();
                var subAggregations = (body["aggs"] ?? body["aggregations"]) as JsonObject;
                var (prefix, result) = type switch
                {
                    "terms" => Terms(definition.Key, settings, subAggregations, matches, typedKeys),
                    "stats" => ("stats", Stats(settings, matches)),
                    _ => throw new EsException(400, "parsing_exception", $"Unknown aggregation type [{type}] did you mean [terms]?")
                };
                results[typedKeys ? prefix + "#" + definition.Key : definition.Key] = result;
            }

            return results;
        }

        private static (string, JsonObject) Terms(string name, JsonObject settings, JsonObject subAggregations, List<Match> matches, bool typedKeys)
        {
            // Only field, size and order are read; settings such as min_doc_count, missing,
            // include and exclude are ignored.
            var size = (int?)settings["size"] ?? 10;
            if (size <= 0)
            {
                throw new EsException(400, "illegal_argument_exception", $"[size] must be greater than 0. Found [{size}] in [{name}]");
            }

            var field = (string)settings["field"];
            var buckets = new Dictionary<string, (JsonValue Key, List<Match> Matches)>();
            foreach (var match in matches)
            {
                foreach (var value in match.Document.Values(field).GroupBy(DocumentView.Text).Select(g => g.First()))
                {
                    var text = DocumentView.Text(value);
                    if (!buckets.TryGetValue(text, out var bucket))
                    {
                        bucket = buckets[text] = (value, new List<Match>());
                    }

                    bucket.Matches.Add(match);
                }
            }

            var numeric = buckets.Count > 0 && buckets.Values.All(b => b.Key.GetValueKind() == JsonValueKind.Number);
            var whole = numeric && buckets.Values.All(b => DocumentView.Number(b.Key) % 1 == 0);
            var results = buckets.Values.Select(b =>
            {
                var bucket = new JsonObject
                {
                    ["key"] = whole ? JsonValue.Create((long)DocumentView.Number(b.Key)) : b.Key.DeepClone(),
                    ["doc_count"] = b.Matches.Count
                };
                var subResults = subAggregations != null ? Aggregate(subAggregations, b.Matches, typedKeys) : new JsonObject();
                foreach (var sub in subResults)
                {
                    bucket[sub.Key] = sub.Value?.DeepClone();
                }

                return (Bucket: bucket, Sub: subResults, Key: b.Key);
            }).ToList();

            IOrderedEnumerable<(JsonObject Bucket, JsonObject Sub, JsonValue Key)> sorted = null;
            var orders = settings["order"] is JsonArray orderList ? orderList.Select(o => o.AsObject().First()).ToList()
                : settings["order"] is JsonObject orderObject ? orderObject.ToList()
                : new List<KeyValuePair<string, JsonNode>> { new("_count", "desc"), new("_key", "asc") };
            foreach (var order in orders)
            {
                var path = order.Key.Split('.');
                Func<(JsonObject Bucket, JsonObject Sub, JsonValue Key), object> key = order.Key switch
                {
                    "_count" => b => (double)(int)b.Bucket["doc_count"],
                    "_key" => b => numeric ? DocumentView.Number(b.Key) : DocumentView.Text(b.Key),
                    _ => b => (double?)b.Sub.FirstOrDefault(p => p.Key == path[0] || p.Key.EndsWith("#" + path[0], StringComparison.Ordinal)).Value?[path[1]] ?? double.MinValue
                };
                var descending = (string)order.Value == "desc";
                sorted = sorted == null
                    ? (descending ? results.OrderByDescending(key) : results.OrderBy(key))
                    : (descending ? sorted.ThenByDescending(key) : sorted.ThenBy(key));
            }

            var kept = sorted.Take(size).ToList();
            var answer = new JsonObject
            {
                ["doc_count_error_upper_bound"] = 0,
                ["sum_other_doc_count"] = sorted.Skip(size).Sum(b => (int)b.Bucket["doc_count"]),
                ["buckets"] = new JsonArray(kept.Select(b => (JsonNode)b.Bucket).ToArray())
            };
            var prefix = !numeric ? "sterms" : whole ? "lterms" : "dterms";
            return (prefix, answer);
        }

        private static JsonObject Stats(JsonObject settings, List<Match> matches)
        {
            var values = new List<double>();
            foreach (var match in matches)
            {
                if (settings["script"] != null)
                {
                    values.Add(Script.Run(settings["script"], match.Document, match.Score));
                }
                else
                {
                    values.AddRange(match.Document.Values((string)settings["field"]).Select(DocumentView.Number).Where(n => n.HasValue).Select(n => n.Value));
                }
            }

            return new JsonObject
            {
                ["count"] = values.Count,
                ["min"] = values.Count > 0 ? values.Min() : null,
                ["max"] = values.Count > 0 ? values.Max() : null,
                ["avg"] = values.Count > 0 ? values.Average() : null,
                ["sum"] = values.Sum()
            };
        }

        #endregion
    }
}
