/*
 * Groups a product's specifications: an int-keyed map of boosted specs, plus separate lists of
 * search-enabled and search-disabled specs.
 */
using Nest;
using System.Collections.Generic;

namespace ValmeDex.ElasticSearch.NEST.ElasticModels
{
    public class SpecificationTypeModel
    {
        [PropertyName("boosted_specs")]
        public Dictionary<int, SpecificationModel> BoostedSpecsMap { get; set; }
     
        [PropertyName("search_enabled_specs")]
        public List<SpecificationModel> SearchEnabledSpecs { get; set; }

        [PropertyName("search_disabled_specs")]
        public List<SpecificationModel> SearchDisabledSpecs { get; set; }
    }
}
