/*
 * Builds a query that any one child filter can satisfy, joining each child's container with NEST's
 * || operator into should clauses.
 */
namespace ValmeDex.ElasticSearch.NEST.QueryBuilders.Filter
{
    using Nest;

    using System.Collections.Generic;

    /// <summary>
    /// OrFilter
    /// </summary>
    public class OrFilter : BaseFilter
    {
        /// <summary>
        /// _filters
        /// </summary>
        private List<BaseFilter> _filters = new List<BaseFilter>();

        public override List<BaseFilter> Filters { get { return _filters; } }

        public override QueryContainer GetContainer()
        {
            // Starts empty, so an empty Filters list yields an empty container; callers add
            // children before calling this.
            var orQueryContainer = new QueryContainer();

            foreach (var filter in this.Filters)
            {
                orQueryContainer = orQueryContainer || filter.GetContainer();
            }
            return orQueryContainer;
        }
    }
}
