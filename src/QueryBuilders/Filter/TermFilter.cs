namespace ValmeDex.ElasticSearch.NEST.QueryBuilders.Filter
{
    using Nest;

    /// <summary>
    /// Term Filter
    /// </summary>
    public class TermFilter : BaseFilter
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
        public string SearchText { get; set; }

        /// <summary>
        /// A term query is not analyzed, so SearchText must match the stored token exactly, case
        /// included.
        /// </summary>
        public override QueryContainer GetContainer()
        {
            return new TermQuery { Field = Field, Value = this.SearchText };
        }
    }
}
