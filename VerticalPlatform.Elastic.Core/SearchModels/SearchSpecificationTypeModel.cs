using System.Collections.Generic;

namespace VerticalPlatform.Elastic.Core.SearchModels
{
    /// <summary>
    /// A product's specifications, split into boosted, search-enabled and search-disabled sets.
    /// </summary>
    public class SearchSpecificationTypeModel
    {
        public Dictionary<int, SearchSpecificationModel> BoostedSpecsMap { get; set; }

        public List<SearchSpecificationModel> SearchEnabledSpecs { get; set; }

        public List<SearchSpecificationModel> SearchDisabledSpecs { get; set; }
    }
}
