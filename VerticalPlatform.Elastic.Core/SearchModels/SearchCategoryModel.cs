using System.Collections.Generic;

namespace VerticalPlatform.Elastic.Core.SearchModels
{
    /// <summary>
    /// A category a product is listed in.
    /// </summary>
    public class SearchCategoryModel : SearchBaseModel
    {
        public string ShortName { get; set; }

        public List<SearchProductVendorModel> Vendors { get; set; }
    }
}
