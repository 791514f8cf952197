namespace ValmeDex.ElasticSearch.NEST.QueryBuilders.Filter
{
    using System.Collections.Specialized;
    using System.Linq;

    using Nest;
    using ValmeDex.ElasticSearch.NEST;

    /// <summary>
    /// TermsFilter
    /// </summary>
    public class TermsFilter : BaseFilter
    {
        /// <summary>
        /// Gets or sets the field.
        /// </summary>
        /// <value>The field.</value>
        public string Field { get; set; }

        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        /// <value>The search text.</value>
        public StringCollection SearchTexts { get; set; }

        /// <summary>
        /// Gets or sets the type of the execution.
        /// </summary>
        /// <value>The <see cref="string" />.</value>
        public string ExecutionType { get; set; }

        /// <summary>
        /// SearchTexts must not be null; a document matches when Field holds any one of the given
        /// strings exactly.
        /// </summary>
        public override QueryContainer GetContainer()
        {
            var termsFilter = new TermsQuery { Field = Field, Terms = SearchTexts.Cast<string>() };
            return termsFilter;
        }
    }
}
