/*
 * Builds a query that requires every child filter to match, joining each child's container with
 * NEST's && operator.
 */
namespace ValmeDex.ElasticSearch.NEST.QueryBuilders.Filter
{
    using Nest;

    using System.Collections.Generic;

    /// <summary>
    /// AndFilter
    /// </summary>
    public class AndFilter : BaseFilter
    {
        /// <summary>
        /// _filters
        /// </summary>
        private List<BaseFilter> _filters = new List<BaseFilter>();

        public override List<BaseFilter> Filters { get { return _filters; } }

        public override QueryContainer GetContainer()
        {
            // Starts empty, so with no children the result stays an empty container; callers fill
            // Filters before calling this.
            var andQueryContainer = new QueryContainer();

            foreach (var filter in this.Filters)
            {
                andQueryContainer = andQueryContainer && filter.GetContainer();
            }

            return andQueryContainer;
        }
    }
}
