namespace ValmeDex.ElasticSearch.NEST.QueryBuilders.Query
{
    using Nest;

    /// <summary>
    /// QueryStringQueryBuilder
    /// </summary>
    public class QueryStringQueryBuilder
    {
        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        /// <value>The search text.</value>
        public string SearchText { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [use dis max].
        /// </summary>
        /// <value><c>true</c> if [use dis max]; otherwise, <c>false</c>.</value>
        public bool UseDisMax { get; set; }

        /// <summary>
        /// Gets or sets the default operator.
        /// </summary>
        /// <value>The default operator.</value>
        public Operator DefaultOperator { get; set; }

        /// <summary>
        /// Gets or sets the search fields.
        /// </summary>
        /// <value>The search fields.</value>
        public Fields SearchFields { get; set; }

        /// <summary>
        /// MostFields adds up the score of every listed field that matches, so text found in
        /// several fields ranks higher.
        /// </summary>
        public QueryBase GetContainer()
        {
            return new QueryStringQuery
            {
                DefaultOperator = this.DefaultOperator,
                Query = this.SearchText,
                Fields = this.SearchFields,
                Type =  TextQueryType.MostFields
            };
        }
    }
}
