using System.Collections.Generic;
using Newtonsoft.Json;

namespace VerticalPlatform.Elastic.Core.QueryBuilders.Document
{
    /// <summary>
    /// The hits of a search response, read from the JSON of the client's response object, where
    /// they stand under its property names.
    /// </summary>
    public class GeneralHitsDocument<THit>
    {
        /// <summary>
        /// Set by the decoder from the response's total; the JSON holds it as an object.
        /// </summary>
        [JsonIgnore]
        public int Total { get; set; }

        public double? MaxScore { get; set; }

        public List<THit> Hits { get; set; }
    }

    /// <summary>
    /// One hit; Fields holds the stored document, read under its index field names.
    /// </summary>
    public class GeneralHitDocument<TFields>
    {
        public int Id { get; set; }

        public double? Score { get; set; }

        [JsonProperty("Source")]
        public TFields Fields { get; set; }
    }

    /// <summary>
    /// The article hits of an article list search.
    /// </summary>
    public class GeneralArticleResultDocument
    {
        [JsonProperty("HitsMetadata")]
        public GeneralHitsDocument<GeneralHitDocument<ArticleFieldsDocument>> Hits { get; set; }
    }

    /// <summary>
    /// The hits of a forum thread search.
    /// </summary>
    public class GeneralForumThreadResultDocument
    {
        [JsonProperty("HitsMetadata")]
        public GeneralHitsDocument<GeneralHitDocument<ForumThreadFieldsDocument>> Hits { get; set; }
    }

    /// <summary>
    /// The stored fields of a forum thread hit.
    /// </summary>
    public class ForumThreadFieldsDocument
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("fixed_url")]
        public string FixedUrl { get; set; }
    }

    /// <summary>
    /// The hits of a search over products, articles and vendors at once.
    /// </summary>
    public class GeneralAllContentResultDocument
    {
        [JsonProperty("HitsMetadata")]
        public GeneralHitsDocument<AllContentHitDocument> Hits { get; set; }
    }

    /// <summary>
    /// One all-content hit; Type reads the index the hit came from, which tells a product from
    /// an article or a vendor.
    /// </summary>
    public class AllContentHitDocument
    {
        public int Id { get; set; }

        public double? Score { get; set; }

        [JsonProperty("Index")]
        public string Type { get; set; }

        public AllContentFieldsDocument Source { get; set; }
    }

    /// <summary>
    /// The stored fields of an all-content hit.
    /// </summary>
    public class AllContentFieldsDocument
    {
        [JsonProperty("display_name")]
        public string Name { get; set; }

        [JsonProperty("fixed_url")]
        public string FixedUrl { get; set; }

        [JsonProperty("has_image")]
        public bool HasImage { get; set; }

        [JsonProperty("thumbnail_image_code")]
        public string ThumbNailImageCode { get; set; }

        [JsonProperty("article_type")]
        public ArticleTypeDocument ArticleType { get; set; }
    }
}
