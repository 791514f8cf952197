/*
 * Carries one product for indexing, on top of the base fields. It adds catalogue and ranking
 * numbers, manufacturer, a USD price, vendors with their prices, categories, search options and
 * groups, specifications, linked articles, child products, countries and review ids.
 */
using System.Collections.Generic;

namespace VerticalPlatform.Elastic.Core.SearchModels
{
    /// <summary>
    /// A product as the site hands it in for indexing.
    /// </summary>
    public class SearchProductModel : SearchBaseModel
    {
        public string Catalog { get; set; }

        public int Completeness { get; set; }

        public int BusinessValue { get; set; }

        public int Rank { get; set; }

        /// <summary>
        /// A double. The example sets it to 0.8, 0.2 and 0.5 for its three products.
        /// </summary>
        public double RankWeight { get; set; }

        public double SearchRank { get; set; }

        public int Status { get; set; }

        public string ManufacturerName { get; set; }

        public int ManufacturerId { get; set; }

        /// <summary>
        /// Nullable, so a product may carry no USD price. The example sets it equal to its one
        /// vendor price.
        /// </summary>
        public decimal? UsdPrice { get; set; }

        public List<SearchProductVendorModel> Vendors { get; set; }

        public List<SearchCategoryModel> Categories { get; set; }

        public List<int> SearchOptions { get; set; }

        public SearchSpecificationTypeModel Specifications { get; set; }

        public Dictionary<int, string> BoostedSearchGroupsMap { get; set; }

        public List<SearchSearchGroupModel> SearchGroups { get; set; }

        public Dictionary<int, List<int>> GroupedOptions { get; set; }

        public List<SearchProductArticleModel> Articles { get; set; }

        public bool HasImage { get; set; }

        public bool ShowInMatrix { get; set; }

        public bool IsParent { get; set; }

        public List<int> Countries { get; set; }

        /// <summary>
        /// Child products are listed here, and IsParent is a separate flag; nothing here ties the
        /// two together.
        /// </summary>
        public List<SearchChildProductModel> Children { get; set; }

        public List<int> Reviews { get; set; }
    }
}
