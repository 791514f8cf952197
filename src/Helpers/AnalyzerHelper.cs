namespace ValmeDex.ElasticSearch.NEST.Helpers
{
    using Nest;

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
            var analyzers = new AnalysisDescriptor();

            if (!string.IsNullOrEmpty(synonymFile))
            {
                analyzers.Analyzers(a => a
               .Custom("default", c => c.Tokenizer(tokenizer).Filters("lowercase", "snowball", "synonym")));
            }
            else
            {
                analyzers.Analyzers(a => a.Custom("default", c => c.Tokenizer(tokenizer).Filters("lowercase", "snowball")));

            }

            // This call replaces the default analyzer set above with a standard tokenizer without
            // synonyms, and adds a keyword analyzer that splits on word delimiters.
            analyzers.Analyzers(a => a
            .Custom("default", c => c.Tokenizer("standard").Filters("lowercase", "snowball"))
            .Custom("word_delimiter_analyzer", c => c.Tokenizer("keyword").Filters("word_delimiter_filter", "lowercase", "snowball"))
        ).TokenFilters(tokenFilters => tokenFilters.
        WordDelimiter("word_delimiter_filter", WordDelimiter =>
        WordDelimiter.
        CatenateAll(true).PreserveOriginal(true)));

            if (!string.IsNullOrEmpty(synonymFile))
            {
                // The synonym file is read from an analysis folder under the engine's own
                // configuration path.
                analyzers.TokenFilters(tokenFilters => tokenFilters.Synonym("synonym", Synonym => Synonym.SynonymsPath("analysis/" + synonymFile)).Lowercase("ignore_case", null));
            }

            return analyzers;
        }
    }
}
