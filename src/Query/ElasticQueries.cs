using Elasticsearch.Net;
using Nest;

namespace ValmeDex.ElasticSearch.NEST.Query
{
    public class ElasticQueries
    {
        private ElasticClient _elasticClient;

        /// <summary>
        /// Each instance asks ElasticSearchClient for its client once and reuses it for every
        /// search.
        /// </summary>
        public ElasticQueries()
        {
            _elasticClient = ElasticSearchClient.GetClient();
        }

        /// <summary>
        /// Posts a raw search body to the given index list and returns the engine's JSON text
        /// unparsed; from and size page the hits, for example from 20 and size 10 give hits 21 to
        /// 30.
        /// </summary>
        public string ExecuteSearch(string indexes, int fromParam, int sizeParam, string queryString)
        {
            // The caller's query text is sent as the query object itself, not as a JSON string.
            var response = _elasticClient.LowLevel.Search<StringResponse>(indexes, PostData.String($"{{\"from\":{fromParam},\"size\":{sizeParam},\"query\":{queryString}}}"));

            return response.Body;

        }
    }
}
