using VerticalPlatform.Elastic.Core.Data.Collections;
using VerticalPlatform.Elastic.Core.Data.Entities;

namespace VerticalPlatform.Elastic.Core.Data.CompositeEntities
{
    /// <summary>
    /// What a category page search asks for: the category, its filters, ranking weights, sort
    /// and page.
    /// </summary>
    public class CategorySearchInformation
    {
        /// <summary>
        /// The site's index prefix, for example "s1" for the index "s1_product".
        /// </summary>
        public string Index { get; set; }

        public Category Category { get; set; }

        public string SearchText { get; set; }

        public int From { get; set; }

        public int Size { get; set; }

        public Country Country { get; set; }

        public SearchOptionCollection SearchOptions { get; set; } = new SearchOptionCollection();

        public CategorySearchAspectContentCollection AspectContents { get; set; } = new CategorySearchAspectContentCollection();

        /// <summary>
        /// Comma-separated vendor ids the products are limited to.
        /// </summary>
        public string FilterVendorIds { get; set; }

        /// <summary>
        /// Comma-separated product ids left out of the results.
        /// </summary>
        public string DiscardProductIds { get; set; }

        /// <summary>
        /// Comma-separated ids of the child products to find.
        /// </summary>
        public string ChildProductIds { get; set; }

        public int? Rank { get; set; }

        public bool EnableShowInMatrixFilter { get; set; }

        public bool DisableScripts { get; set; }

        public double CompletenessMultiplier { get; set; }

        public double BusinessValueMultiplier { get; set; }

        /// <summary>
        /// specification, price, product or vendor.
        /// </summary>
        public string SortBy { get; set; }

        /// <summary>
        /// asc or desc.
        /// </summary>
        public string SortOrder { get; set; }

        public bool SortBySearchEnabledSpec { get; set; }

        public bool IncludeTotalProductData { get; set; }

        public bool RetrieveUniqueVendors { get; set; }

        public bool Debug { get; set; }
    }
}
