namespace ValmeDex.ElasticSearch.NEST.Helpers
{
    using Nest;

    using System;

    /// <summary>
    /// Analyzer Helper Class 
    /// </summary>
    internal class AnalyzerHelper
    {
        /// <summary>
        /// Builds the index analysis settings; the synonym filter is only declared when a synonym
        /// file name is given.
        /// </summary>
        public static AnalysisDescriptor GetAnalyzer(string tokenizer, string synonymFile)
        {
            var analysis = new AnalysisDescriptor();
            // Each Analyzers or TokenFilters call replaces what an earlier one set, so the default
            // analyzer chosen here joins the one Analyzers call below.
            Func<AnalyzersDescriptor, AnalyzersDescriptor> defaultAnalyzer;

            if (!string.IsNullOrEmpty(synonymFile))
            {
                defaultAnalyzer = a => a
               .Custom("default", c => c.Tokenizer(tokenizer).Filters("lowercase", "snowball", "synonym"));
            }
            else
            {
                defaultAnalyzer = a => a.Custom("default", c => c.Tokenizer(tokenizer).Filters("lowercase", "snowball"));

            }

            // Beside the default analyzer, a keyword analyzer that splits on word delimiters.
            analysis.Analyzers(a => defaultAnalyzer(a)
            .Custom("word_delimiter_analyzer", c => c.Tokenizer("keyword").Filters("word_delimiter_filter", "lowercase", "snowball"))
        ).TokenFilters(tokenFilters => tokenFilters.
        WordDelimiter("word_delimiter_filter", wordDelimiter =>
        wordDelimiter.
        CatenateAll(true).PreserveOriginal(true)));

            if (!string.IsNullOrEmpty(synonymFile))
            {
                // The synonym file is read from an analysis folder under the engine's own
                // configuration path. Both filters join the word delimiter filter declared above.
                var tokenFilters = ((IAnalysis)analysis).TokenFilters;
                tokenFilters.Add("synonym", new SynonymTokenFilter { SynonymsPath = "analysis/" + synonymFile });
                tokenFilters.Add("ignore_case", new LowercaseTokenFilter());
            }

            return analysis;
        }
    }
}
