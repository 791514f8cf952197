using System.Collections.Generic;
using Newtonsoft.Json;

namespace VerticalPlatform.Elastic.Core.QueryBuilders.Document
{
    /// <summary>
    /// A category product search: its hits, aggregations, the server's time and, for the admin
    /// screens, the query text and request times.
    /// </summary>
    public class CategoryProductResultDocument
    {
        [JsonProperty("HitsMetadata")]
        public CategoryProductHitsDocument Hits { get; set; }

        public CategoryProductAggregationsDocument Aggregations { get; set; }

        /// <summary>
        /// The server's own time for the search, in milliseconds.
        /// </summary>
        public int Took { get; set; }

        public object Shards { get; set; }

        public int Count { get; set; }

        public int AllProductsRequestTime { get; set; }

        public int FeaturedProductsRequestTime { get; set; }

        public string AllProductsQuery { get; set; }

        public string FeaturedProductsQuery { get; set; }
    }

    /// <summary>
    /// The product hits of a category search.
    /// </summary>
    public class CategoryProductHitsDocument : GeneralHitsDocument<CategoryProductHitDocument>
    {
    }

    /// <summary>
    /// One product hit.
    /// </summary>
    public class CategoryProductHitDocument : GeneralHitDocument<CategoryProductFieldsDocument>
    {
    }

    /// <summary>
    /// The stored fields of a product hit, under their index field names.
    /// </summary>
    public class CategoryProductFieldsDocument
    {
        [JsonProperty("content_id")]
        public int ContentId { get; set; }

        [JsonProperty("display_name")]
        public string Name { get; set; }

        [JsonProperty("fixed_url")]
        public string FixedUrl { get; set; }

        [JsonProperty("catalog")]
        public string Catalog { get; set; }

        [JsonProperty("has_image")]
        public bool HasImage { get; set; }

        [JsonProperty("rank")]
        public int Rank { get; set; }

        [JsonProperty("rank_weight")]
        public double RankWeight { get; set; }

        [JsonProperty("search_rank")]
        public double SearchRank { get; set; }

        [JsonProperty("completeness")]
        public int Completeness { get; set; }

        [JsonProperty("business_value")]
        public int BusinessValue { get; set; }

        [JsonProperty("manufacturer_id")]
        public int ManufacturerId { get; set; }

        [JsonProperty("vendors")]
        public List<ProductVendorDocument> Vendors { get; set; }

        [JsonProperty("articles")]
        public List<ProductArticleDocument> Articles { get; set; }

        /// <summary>
        /// The stored specifications, as lists.
        /// </summary>
        [JsonProperty("specifications")]
        public BoostedSpecificationTypeDocument BoostedSpecifications { get; set; }

        /// <summary>
        /// The same specifications keyed by specification id, built by the decoder.
        /// </summary>
        [JsonIgnore]
        public SpecificationTypeDocument Specifications { get; set; }
    }

    /// <summary>
    /// A product's specifications as stored, in two lists.
    /// </summary>
    public class BoostedSpecificationTypeDocument
    {
        [JsonProperty("search_enabled_specs")]
        public List<SpecificationDocument> SearchEnabledSpecs { get; set; } = new List<SpecificationDocument>();

        [JsonProperty("search_disabled_specs")]
        public List<SpecificationDocument> SearchDisabledSpecs { get; set; } = new List<SpecificationDocument>();
    }

    /// <summary>
    /// A product's specifications keyed by specification id.
    /// </summary>
    public class SpecificationTypeDocument
    {
        public Dictionary<int, SpecificationDocument> SearchEnabledSpecs { get; set; }

        public Dictionary<int, SpecificationDocument> SearchDisabledSpecs { get; set; }
    }

    /// <summary>
    /// One specification value of a product.
    /// </summary>
    public class SpecificationDocument
    {
        [JsonProperty("specification_id")]
        public int SpecificationId { get; set; }

        [JsonProperty("spec_type_id")]
        public int SpecTypeId { get; set; }

        [JsonProperty("spec_value")]
        public string Value { get; set; }

        [JsonProperty("display_options")]
        public int DisplayOptions { get; set; }

        [JsonProperty("spec_enabled")]
        public bool? Enabled { get; set; }
    }

    /// <summary>
    /// A vendor of a product hit, with its prices.
    /// </summary>
    public class ProductVendorDocument
    {
        [JsonProperty("content_id")]
        public int ContentId { get; set; }

        [JsonProperty("vendor_name")]
        public string Name { get; set; }

        [JsonProperty("vendor_keywords")]
        public string Keywords { get; set; }

        [JsonProperty("vendor_manufacturer")]
        public bool Manufacturer { get; set; }

        [JsonProperty("vendor_prices")]
        public List<PriceDocument> Prices { get; set; }

        [JsonProperty("parent_vendor_id")]
        public int ParentVendorId { get; set; }

        [JsonProperty("show_get_quote")]
        public bool ShowGetQuote { get; set; }

        [JsonProperty("lead_enabled")]
        public bool LeadEnabled { get; set; }

        [JsonProperty("has_image")]
        public bool HasImage { get; set; }

        [JsonProperty("rank")]
        public int Rank { get; set; }
    }

    /// <summary>
    /// One price of a vendor.
    /// </summary>
    public class PriceDocument
    {
        [JsonProperty("currency")]
        public int Currency { get; set; }

        [JsonProperty("price")]
        public decimal Price { get; set; }

        [JsonProperty("flag_1")]
        public long Flag1 { get; set; }

        [JsonProperty("flag_2")]
        public long Flag2 { get; set; }

        [JsonProperty("flag_3")]
        public long Flag3 { get; set; }

        [JsonProperty("flag_4")]
        public long Flag4 { get; set; }
    }

    /// <summary>
    /// How many articles of one type a product has.
    /// </summary>
    public class ProductArticleDocument
    {
        [JsonProperty("article_type_id")]
        public int Id { get; set; }

        [JsonProperty("article_type_name")]
        public string Name { get; set; }

        [JsonProperty("article_count")]
        public int Count { get; set; }
    }
}
