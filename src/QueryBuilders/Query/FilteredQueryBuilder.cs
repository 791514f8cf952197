/*
 * Gathers query and filter containers and turns them into one bool query. Callers fill
 * SearchQueries, or set SearchQuery with SearchFilter and SearchFilters, then call GetQuery; a
 * non-empty SearchQueries list wins and the rest is ignored.
 */
namespace ValmeDex.ElasticSearch.NEST.QueryBuilders.Query
{
    using Nest;

    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// FilteredQueryBuilder
    /// </summary>
    public class FilteredQueryBuilder
    {
        private List<QueryContainer> _searchFilters = new List<QueryContainer>();

        private List<QueryContainer> _searchQueries = new List<QueryContainer>();

        public QueryContainer SearchQuery { get; set; }

        public List<QueryContainer> SearchQueries { get { return _searchQueries; } }

        public QueryContainer SearchFilter { get; set; }

        public List<QueryContainer> SearchFilters { get { return _searchFilters; } }

        public BoolQuery GetQuery()
        {
            var boolQuery = new BoolQuery();

            if (this.SearchQueries.Any())
            {
                boolQuery.Must =this.SearchQueries;
                return boolQuery;
            }

            // Without a query list, SearchQuery becomes the single Must clause; the empty Filter
            // set here is replaced by one of the branches below.
            if (this.SearchQuery != null)
            {
                boolQuery.Must = new[] { this.SearchQuery };
                boolQuery.Filter = new QueryContainer[0];
            }

            // For example, SearchQuery q, SearchFilter f and SearchFilters [a, b] give Must [q]
            // and Filter [f, a, b].
            if (SearchFilters.Count > 0)
            {
                // The single SearchFilter stays mandatory beside the list; NEST drops it when it
                // is null or empty.
                var filters = new List<QueryContainer> { SearchFilter };

                foreach (var queryContainer in SearchFilters)
                {
                    filters.Add(queryContainer);
                }

                boolQuery.Filter = filters;
            }
            else
            {
                boolQuery.Filter = new List<QueryContainer> { SearchFilter };
            }

            return boolQuery;
        }
    }
}
