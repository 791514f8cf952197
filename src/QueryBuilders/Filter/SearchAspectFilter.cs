/*
 * Builds a nested query at Path whose inner bool query requires both a terms match of FilterField
 * against FilterIds and a phrase match of SearchText on Field. GetContainer makes the two queries
 * and GetSearchAspectNestedQueries wraps them through FilteredQueryBuilder.
 */
namespace ValmeDex.ElasticSearch.NEST.QueryBuilders.Filter
{
    using Nest;

    using System.Collections.Generic;
    using System.Linq;

    using ValmeDex.ElasticSearch.NEST.QueryBuilders.Query;

    /// <summary>
    /// Search Aspect Filter
    /// </summary>
    public class SearchAspectFilter : BaseFilter
    {
        public string Field { get; set; }

        public string FilterField { get; set; }

        public List<int> FilterIds { get; set; }

        public string FilterText { get; set; }

        public string SearchText { get; set; }

        public string Path { get; set; }

        public override QueryContainer GetContainer()
        {
            var termsFilter = new TermsQuery();
            termsFilter.Field = FilterField;
            // FilterIds must be set, since Cast over a null list throws; the ints are boxed to
            // objects because Terms holds objects.
            termsFilter.Terms = this.FilterIds.Cast<object>();

            var matchQuery = new MatchPhraseQuery { Query = this.SearchText, Field = this.Field };

            var nestedQuery = GetSearchAspectNestedQueries(termsFilter, matchQuery);

            return nestedQuery;
        }

        public NestedQuery GetSearchAspectNestedQueries(TermsQuery termsFilter, MatchPhraseQuery matchQuery)
        {
            // Adding to SearchQueries makes GetQuery put them all in Must and return before any
            // filter is read.
            var qry = new FilteredQueryBuilder();
            qry.SearchQueries.Add(new TermsQuery { });
            qry.SearchQueries.Add(termsFilter);
            qry.SearchQueries.Add(matchQuery);

            var nestedQuery = new NestedQuery { Path = Path, Query = qry.GetQuery() };
            return nestedQuery;
        }
    }
}
