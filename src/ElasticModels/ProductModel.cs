/*
 * Describes the product document, keyed by the ContentId inherited from BaseModel. Vendors appear
 * twice: once directly in vendors and again inside each embedded category, and each copy is a full
 * ProductVendorModel with its prices. The search option and search group fields use the same JSON
 * names as ArticleModel. The specifications field holds one SpecificationTypeModel, which splits
 * specs into boosted, search-enabled and search-disabled groups.
 */
using Nest;
using System.Collections.Generic;

namespace ValmeDex.ElasticSearch.NEST.ElasticModels
{
    [ElasticsearchType(IdProperty = "ContentId")]
    public class ProductModel : BaseModel
    {
        [PropertyName("catalog")]
        public string Catalog { get; set; }

        [PropertyName("completeness")]
        public int Completeness { get; set; }

        [PropertyName("business_value")]
        public int BusinessValue { get; set; }

        [PropertyName("rank")]
        public int Rank { get; set; }

        [PropertyName("rank_weight")]
        public double RankWeight { get; set; }

        [PropertyName("search_rank")]
        public double SearchRank { get; set; }

        [PropertyName("status")]
        public int Status { get; set; }

        [PropertyName("manufacturer_name")]
        public string ManufacturerName { get; set; }

        [PropertyName("manufacturer_id")]
        public int ManufacturerId { get; set; }

        /// <summary>
        /// Nullable, so a product with no price stays distinct from one priced at zero.
        /// </summary>
        [PropertyName("usd_price")]
        public decimal? UsdPrice { get; set; }

        [PropertyName("vendors")]
        public List<ProductVendorModel> Vendors { get; set; }

        [PropertyName("categories")]
        public List<CategoryModel> Categories { get; set; }

        [PropertyName("search_options")]
        public List<int> SearchOptions { get; set; }

        [PropertyName("specifications")]
        public SpecificationTypeModel Specifications { get; set; }

        /// <summary>
        /// Int keys become text property names in the stored JSON object, for example key 3 becomes
        /// "3".
        /// </summary>
        [PropertyName("boosted_search_groups")]
        public Dictionary<int, string> BoostedSearchGroupsMap { get; set; }

        [PropertyName("search_groups")]
        public List<SearchGroupModel> SearchGroups { get; set; }

        [PropertyName("grouped_options")]
        public Dictionary<int, List<int>> GroupedOptions { get; set; }

        [PropertyName("articles")]
        public List<ProductArticleModel> Articles { get; set; }

        [PropertyName("has_image")]
        public bool HasImage { get; set; }

        [PropertyName("show_in_matrix")]
        public bool ShowInMatrix { get; set; }

        [PropertyName("is_parent")]
        public bool IsParent { get; set; }
        
        [PropertyName("countries")]
        public List<int> Countries { get; set; }

        /// <summary>
        /// Child entries are ChildProductModel items, which hold far fewer fields than a product.
        /// </summary>
        [PropertyName("children")]
        public List<ChildProductModel> Children { get; set; }

        [PropertyName("reviews")]
        public List<int> Reviews { get; set; }
    }
}
