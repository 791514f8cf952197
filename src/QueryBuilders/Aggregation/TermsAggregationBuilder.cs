namespace ValmeDex.ElasticSearch.NEST.QueryBuilders.Aggregation
{
    using Nest;

    using System.Collections.Generic;

    /// <summary>
    /// TermsAggregationBuilder
    /// </summary>
    public class TermsAggregationBuilder
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the term field.
        /// </summary>
        /// <value>The term field.</value>
        public string TermField { get; set; }

        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        /// <value>The size.</value>
        public int Size { get; set; }

        /// <summary>
        /// Gets or sets a value indicating all terms.
        /// </summary>
        /// <value>
        /// <c>true</c> if to get all terms records; otherwise, <c>false</c>.
        /// </value>
        public bool AllTerms { get; set; }

        /// <summary>
        /// Gets or sets the sort by.
        /// </summary>
        /// <value>The sort by.</value>
        public string SortBy { get; set; }

        /// <summary>
        /// Gets or sets the sort order.
        /// </summary>
        /// <value>The sort order.</value>
        public SortOrder SortOrder { get; set; }

        /// <summary>
        /// Gets or sets the aggregation.
        /// </summary>
        /// <value>The aggregation.</value>
        public AggregationDictionary Aggregation { get; set; }

        /// <summary>
        /// Size caps the number of buckets returned; when AllTerms is set or Size is 0 the size is left
        /// unset, so the server's default bucket count applies.
        /// </summary>
        public TermsAggregation GetContainer()
        {
            var terms = new TermsAggregation(this.Name);

            terms.Field = this.TermField;

            var size = this.AllTerms ? 0 : this.Size;

            if (!string.IsNullOrEmpty(this.SortBy))
            {
                terms.Order = new List<TermsOrder> { new TermsOrder() { Key = this.SortBy, Order = this.SortOrder } };
            }

            if (size != 0)
            {
                terms.Size = size;
            }

            if (this.Aggregation != null)
            {
                // Sub-aggregations run inside each bucket, so names in Aggregation must be
                // distinct from each other.
                terms.Aggregations = this.Aggregation;
            }

            return terms;
        }
    }
}
