/*
 * Describes the article document that NEST writes to and reads from Elasticsearch; each
 * PropertyName attribute sets the stored JSON field name, which can differ from the C# name. The
 * site_id, content_id, fixed_url, name and display_name fields come from BaseModel. The article
 * type, custom properties, sections and authors are embedded inside the article rather than
 * referenced. The last three also extend BaseModel, so each embedded item carries its own copy of
 * those five fields.
 */
using Nest;
using System.Collections.Generic;

namespace ValmeDex.ElasticSearch.NEST.ElasticModels
{
    /// <summary>
    /// IdProperty makes NEST take the document _id from the inherited ContentId, so indexing an
    /// article whose ContentId already exists overwrites that document.
    /// </summary>
    [ElasticsearchType(IdProperty = "ContentId")]
    public class ArticleModel : BaseModel
    {
        [PropertyName("synopsis")]
        public string Synopsis { get; set; }

        [PropertyName("short_title")]
        public string ShortTitle { get; set; }

        [PropertyName("article_type")]
        public ArticleTypeModel ArticleType { get; set; }

        [PropertyName("custom_properties")]
        public List<CustomPropertyModel> CustomProperties { get; set; }

        [PropertyName("sections")]
        public List<SectionModel> Sections { get; set; }

        [PropertyName("authors")]
        public List<AuthorModel> Authors { get; set; }

        [PropertyName("vendor_ids")]
        public List<int> VendorIds { get; set; }

        [PropertyName("vendors")]
        public List<string> Vendors { get; set; }

        [PropertyName("vendor_keywords")]
        public List<string> VendorKeywords { get; set; }

        [PropertyName("search_options")]
        public List<int> SearchOptions { get; set; }

        /// <summary>
        /// A Dictionary is serialized as a JSON object whose property names are the int keys
        /// written as text, for example key 5 becomes "5".
        /// </summary>
        [PropertyName("boosted_search_groups")]
        public Dictionary<int, string> BoostedSearchGroupsMap { get; set; }

        [PropertyName("search_groups")]
        public List<SearchGroupModel> SearchGroups { get; set; }

        [PropertyName("grouped_options")]
        public Dictionary<int, List<int>> GroupedOptions { get; set; }

        [PropertyName("categories")]
        public List<int> Categories { get; set; }

        [PropertyName("thumbnail_image_code")]
        public string ThumbnailImageCode { get; set; }

        /// <summary>
        /// These are plain value types, so a returned document that lacks the field reads back as 0
        /// or false.
        /// </summary>
        [PropertyName("featured_id")]
        public int FeaturedId { get; set; }

        /// <summary>
        /// The stored name keeps the capital I, and Elasticsearch field names are case-sensitive,
        /// so queries must spell template_Id exactly.
        /// </summary>
        [PropertyName("template_Id")]
        public int TemplateId { get; set; }

        [PropertyName("tags")]
        public List<string> Tags { get; set; }

        [PropertyName("views_weekly")]
        public int WeeklyViews { get; set; }

        [PropertyName("views_all_time")]
        public int AllTimeViews { get; set; }

        [PropertyName("comment_count")]
        public int CommentCount { get; set; }

        [PropertyName("open_new_window")]
        public bool OpenNewWindow { get; set; }

        [PropertyName("is_cross_posted")]
        public bool IsCrossPosted { get; set; }
        
        [PropertyName("products")]
        public List<string> ArticleProducts { get; set; }

        [PropertyName("product_ids")]
        public List<int> ArticleProductIds { get; set; }
        
        [PropertyName("countries")]
        public List<int> Countries { get; set; }

        [PropertyName("published_date")]
        public int PublishedDate { get; set; }
    }

    public class ArticleTypeModel
    {
        [PropertyName("article_type_id")]
        public int Id { get; set; }

        [PropertyName("article_type_name")]
        public string Name { get; set; }
    }
}
