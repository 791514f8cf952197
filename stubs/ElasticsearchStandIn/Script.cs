// Part of the plain stand-in for an Elasticsearch 7 server: the one-line scripts this library
// sends, arithmetic and comparisons over _score, numbers, doc['field'].value and
// doc['field'].values.size, evaluated for real. Longer scripts are refused.
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ElasticsearchStandIn
{
    /// <summary>
    /// Evaluates a one-line script for one document; comparisons give 1 or 0.
    /// </summary>
    public class Script
    {
        private static readonly Regex TokenPattern = new Regex(@"\s*(\d+(\.\d+)?|_score|doc\s*\[\s*'[^']*'\s*\]\s*\.\s*values\s*\.\s*size(\s*\(\s*\))?|doc\s*\[\s*'[^']*'\s*\]\s*\.\s*value|==|!=|>=|<=|&&|\|\||[-+*/&()<>])\s*");

        private readonly List<string> tokens = new List<string>();

        private readonly DocumentView document;

        private readonly double score;

        private int position;

        private Script(string source, DocumentView document, double score)
        {
            this.document = document;
            this.score = score;
            var at = 0;
            while (at < source.Length)
            {
                var match = TokenPattern.Match(source, at);
                if (!match.Success || match.Index != at)
                {
                    throw new EsException(400, "script_exception", $"compile error: the stand-in does not run [{source}]");
                }

                tokens.Add(match.Groups[1].Value);
                at += match.Length;
            }
        }

        public static string Source(JsonNode script)
        {
            return script is JsonObject obj ? (string)(obj["source"] ?? obj["inline"]) : (string)script;
        }

        public static double Run(JsonNode script, DocumentView document, double score)
        {
            var source = Source(script);
            var parser = new Script(source, document, score);
            var value = parser.Or();
            if (parser.position != parser.tokens.Count)
            {
                throw new EsException(400, "script_exception", $"compile error: unexpected [{parser.tokens[parser.position]}] in [{source}]");
            }

            return value;
        }

        private bool Next(params string[] options)
        {
            if (position < tokens.Count && options.Contains(tokens[position]))
            {
                position++;
                return true;
            }

            return false;
        }

        private double Or()
        {
            var value = And();
            // || and && share one level here and run left to right, so a || b && c gives (a || b)
            // && c, whereas Painless, like Java, binds && tighter than ||.
            while (position < tokens.Count && (tokens[position] == "||" || tokens[position] == "&&"))
            {
                var op = tokens[position++];
                var right = And();
                value = op == "||" ? (value != 0 || right != 0 ? 1 : 0) : (value != 0 && right != 0 ? 1 : 0);
            }

            return value;
        }

        private double And()
        {
            var value = Equality();
            while (Next("&"))
            {
                value = (long)value & (long)Equality();
            }

            return value;
        }

        private double Equality()
        {
            var value = Comparison();
            while (position < tokens.Count && (tokens[position] == "==" || tokens[position] == "!="))
            {
                var op = tokens[position++];
                var equal = value == Comparison();
                value = equal == (op == "==") ? 1 : 0;
            }

            return value;
        }

        private double Comparison()
        {
            var value = Sum();
            while (position < tokens.Count && new[] { "<", ">", "<=", ">=" }.Contains(tokens[position]))
            {
                var op = tokens[position++];
                var right = Sum();
                var result = op switch
                {
                    "<" => value < right,
                    ">" => value > right,
                    "<=" => value <= right,
                    _ => value >= right
                };
                value = result ? 1 : 0;
            }

            return value;
        }

        private double Sum()
        {
            var value = Product();
            while (position < tokens.Count && (tokens[position] == "+" || tokens[position] == "-"))
            {
                value = tokens[position++] == "+" ? value + Product() : value - Product();
            }

            return value;
        }

        private double Product()
        {
            var value = Unary();
            while (position < tokens.Count && (tokens[position] == "*" || tokens[position] == "/"))
            {
                // Every value is a double, so 7 / 2 gives 3.5 here, where Painless divides two int
                // literals to 3.
                value = tokens[position++] == "*" ? value * Unary() : value / Unary();
            }

            return value;
        }

        private double Unary()
        {
            if (Next("-"))
            {
                return -Unary();
            }

            if (Next("("))
            {
                var value = Or();
                if (!Next(")"))
                {
                    throw new EsException(400, "script_exception", "compile error: missing )");
                }

                return value;
            }

            if (position >= tokens.Count)
            {
                throw new EsException(400, "script_exception", "compile error: unexpected end of script");
            }

            var token = tokens[position++];
            if (token == "_score")
            {
                return score;
            }

            if (token.StartsWith("doc", StringComparison.Ordinal))
            {
                var field = token.Substring(token.IndexOf('\'') + 1);
                field = field.Substring(0, field.IndexOf('\''));
                var values = field == "_index" ? new List<JsonValue> { JsonValue.Create(document.Index) } : document.Values(field);
                if (token.Contains("values"))
                {
                    return values.Count;
                }

                // A field with no numeric value gives 0 here, unlike Elasticsearch 7, which throws
                // when .value is read on a document that has no value for the field.
                return values.Select(DocumentView.Number).FirstOrDefault(n => n.HasValue) ?? 0;
            }

            if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
            {
                return number;
            }

            throw new EsException(400, "script_exception", $"compile error: unexpected [{token}]");
        }
    }
}
