using System.Collections.Generic;
using Newtonsoft.Json;

namespace VerticalPlatform.Elastic.Core.QueryBuilders.Document
{
    /// <summary>
    /// The stored fields of an article hit, under their index field names.
    /// </summary>
    public class ArticleFieldsDocument
    {
        [JsonProperty("display_name")]
        public string Name { get; set; }

        [JsonProperty("fixed_url")]
        public string FixedUrl { get; set; }

        [JsonProperty("synopsis")]
        public string Synopsis { get; set; }

        /// <summary>
        /// The published date as a number, year and day of year, for example 2024045.
        /// </summary>
        [JsonProperty("published_date")]
        public int Date { get; set; }

        [JsonProperty("thumbnail_image_code")]
        public string ThumbnailImageCode { get; set; }

        [JsonProperty("featured_id")]
        public int FeaturedIdentifier { get; set; }

        [JsonProperty("site_id")]
        public int SiteId { get; set; }

        [JsonProperty("open_new_window")]
        public bool OpenInNewWindow { get; set; }

        [JsonProperty("article_type")]
        public ArticleTypeDocument ArticleType { get; set; }

        [JsonProperty("custom_properties")]
        public List<ArticleCustomPropertyDocument> CustomProperties { get; set; }

        [JsonProperty("authors")]
        public List<ArticleAuthorDocument> Authors { get; set; }

        [JsonProperty("sections")]
        public List<ArticleSectionDocument> Sections { get; set; }
    }

    /// <summary>
    /// The type of an article.
    /// </summary>
    public class ArticleTypeDocument
    {
        [JsonProperty("article_type_id")]
        public int Id { get; set; }

        [JsonProperty("article_type_name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// A custom property of an article.
    /// </summary>
    public class ArticleCustomPropertyDocument
    {
        [JsonProperty("content_id")]
        public int CustomPropertyId { get; set; }

        [JsonProperty("name")]
        public string CustomPropertyName { get; set; }

        [JsonProperty("custom_property_type")]
        public string CustomPropertyType { get; set; }

        [JsonProperty("custom_property_value")]
        public string CustomPropertyValue { get; set; }
    }

    /// <summary>
    /// An author of an article.
    /// </summary>
    public class ArticleAuthorDocument
    {
        [JsonProperty("content_id")]
        public int AuthorId { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }
    }

    /// <summary>
    /// A page of an article.
    /// </summary>
    public class ArticleSectionDocument
    {
        [JsonProperty("content_id")]
        public int SectionId { get; set; }

        [JsonProperty("page_number")]
        public int PageNumber { get; set; }
    }
}
