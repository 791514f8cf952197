namespace ValmeDex.ElasticSearch.NEST.QueryBuilders.Query
{
    using Nest;

    /// <summary>
    /// MatchQueryBuilder
    /// </summary>
    public class MatchQueryBuilder
    {
        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        /// <value>The search text.</value>
        public string SearchText { get; set; }

        /// <summary>
        /// Gets or sets the field.
        /// </summary>
        /// <value>The field.</value>
        public string Field { get; set; }

        /// <summary>
        /// Gets or sets the operator.
        /// </summary>
        /// <value>The operator.</value>
        public string Operator { get; set; }

        /// <summary>
        /// Operator text naming And in any case gives And, any other gives Or; a null Operator throws
        /// here before the query is built.
        /// </summary>
        public QueryBase GetContainer()
        {
            return new MatchQuery
            {
                Field = Field,
                Query = this.SearchText,
                Operator = Operator.Equals(Nest.Operator.And.ToString(), System.StringComparison.OrdinalIgnoreCase) ? Nest.Operator.And : Nest.Operator.Or
            };
        }
    }
}
