namespace ValmeDex.ElasticSearch.NEST.QueryBuilders.Aggregation
{
    using Nest;

    /// <summary>
    /// StatsAggregationBuilder
    /// </summary>
    public class StatsAggregationBuilder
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
        /// Gets or sets the script.
        /// </summary>
        /// <value>The script.</value>
        public IScript Script { get; set; }

        public StatsAggregation GetContainer()
        {
            // Name is the key the result is returned under; Script, when set, supplies the values
            // instead of the field.
            var stats = new StatsAggregation(this.Name, this.TermField)
                            {
                                Script = this.Script
                            };

            return stats;
        }
    }
}
