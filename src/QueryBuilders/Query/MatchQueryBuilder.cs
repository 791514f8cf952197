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
        /// Any Operator text other than the exact name of And gives Or; a null Operator throws here
        /// before the query is built.
        /// </summary>
        public QueryBase GetContainer()
        {
            return new MatchQuery
            {
                Field = Field,
                Query = this.SearchText,
                Operator = Operator.Equals(Nest.Operator.And.ToString()) ? Nest.Operator.And : Nest.Operator.Or
            };
        }
    }
}
