namespace ValmeDex.ElasticSearch.NEST.QueryBuilders.Filter
{
    using Nest;

    using System.Collections.Generic;

    /// <summary>
    /// BaseFilter
    /// </summary>
    public abstract class BaseFilter
    {
        /// <summary>
        /// Gets the container.
        /// </summary>
        /// <returns></returns>
        public abstract QueryContainer GetContainer();

        /// <summary>
        /// Gets the filters.
        /// </summary>
        /// <value>The filters.</value>
        public virtual List<BaseFilter> Filters { get; }
    }
}
