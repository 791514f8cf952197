/*
 * Turns one field and its search text into a full-text match query, usable wherever BaseFilter
 * containers are combined.
 */
namespace ValmeDex.ElasticSearch.NEST.QueryBuilders.Filter
{
    using Nest;

    using System.Collections.Generic;

    /// <summary>
    /// Match Filter
    /// </summary>
    public class MatchFilter : BaseFilter
    {
        public string Field { get; set; }

        public string FilterField { get; set; }

        public List<int> FilterIds { get; set; }

        public string FilterText { get; set; }

        public string SearchText { get; set; }

        public string Path { get; set; }

        /// <summary>
        /// The query is built from Field and SearchText alone, and the text is analyzed the way
        /// Field is at search time.
        /// </summary>
        public override QueryContainer GetContainer()
        {
            var matchQuery = new MatchQuery
            {
                Field = Field,
                Query = SearchText
            };

            return matchQuery;
        }
    }
}
