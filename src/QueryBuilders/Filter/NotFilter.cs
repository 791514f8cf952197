namespace ValmeDex.ElasticSearch.NEST.QueryBuilders.Filter
{
    using Nest;

    /// <summary>
    /// NotFilter
    /// </summary>
    public class NotFilter : BaseFilter
    {
        /// <summary>
        /// Gets or sets the inner filter.
        /// </summary>
        /// <value>The inner filter.</value>
        public BaseFilter InnerFilter { get; set; }

        /// <summary>
        /// InnerFilter must be set, since it is called without a null check.
        /// </summary>
        public override QueryContainer GetContainer()
        {
            return (!InnerFilter.GetContainer());
        }
    }
}
