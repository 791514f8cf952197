/*
 * Five fields shared by the article, product, category, author, section, custom property and
 * vendor models. Derived types add their own fields beside these in the same JSON object.
 */
using Nest;

namespace ValmeDex.ElasticSearch.NEST.ElasticModels
{
    public class BaseModel
    {
        [PropertyName("site_id")]
        public int SiteId { get; set; }

        [PropertyName("content_id")]
        public int ContentId { get; set; }

        [PropertyName("fixed_url")]
        public string FixedUrl { get; set; }

        [PropertyName("name")]
        public string ContentName { get; set; }

        [PropertyName("display_name")]
        public string DisplayName { get; set; }
    }
}
