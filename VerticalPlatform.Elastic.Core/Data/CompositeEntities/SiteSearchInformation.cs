using VerticalPlatform.Elastic.Core.Data.Collections;
using VerticalPlatform.Elastic.Core.Data.Entities;

namespace VerticalPlatform.Elastic.Core.Data.CompositeEntities
{
    /// <summary>
    /// What a site-wide search asks for; the searches write the cleaned text and some settings
    /// back onto it.
    /// </summary>
    public class SiteSearchInformation
    {
        /// <summary>
        /// The site's index prefix, for example "s1" for the index "s1_product".
        /// </summary>
        public string Index { get; set; }

        public string SearchText { get; set; }

        public int Size { get; set; }

        public Country Country { get; set; }

        /// <summary>
        /// Comma-separated vendor ids the search is limited to.
        /// </summary>
        public string VendorIds { get; set; }

        /// <summary>
        /// Comma-separated category ids the product search is limited to.
        /// </summary>
        public string CategoryIds { get; set; }

        public ArticleTypeCollection ArticleTypes { get; set; } = new ArticleTypeCollection();

        public bool RetrieveVendorsData { get; set; }

        public string SortBy { get; set; }

        /// <summary>
        /// The specification whose value is returned as a product's synopsis; 0 for none.
        /// </summary>
        public long SpecTypeId { get; set; }
    }
}
