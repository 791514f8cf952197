/*
 * Per-type article tally on a product; it reuses the article type field names and adds
 * article_count.
 */
using Nest;

namespace ValmeDex.ElasticSearch.NEST.ElasticModels
{
    public class ProductArticleModel
    {
        [PropertyName("article_type_id")]
        public int Id { get; set; }

        [PropertyName("article_type_name")]
        public string Name { get; set; }

        [PropertyName("article_count")]
        public int Count { get; set; }
    }
}
