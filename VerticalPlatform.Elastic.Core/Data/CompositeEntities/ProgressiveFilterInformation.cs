using System.Collections.Generic;
using VerticalPlatform.Elastic.Core.Enums;

namespace VerticalPlatform.Elastic.Core.Data.CompositeEntities
{
    /// <summary>
    /// One facet of a progressive filter: the search it runs, and the values still valid with
    /// their product counts.
    /// </summary>
    public class ProgressiveFilterInformation
    {
        public string FacetName { get; set; }

        /// <summary>
        /// VendorAspect or SearchGroupAspect.
        /// </summary>
        public ContentType ContentType { get; set; }

        /// <summary>
        /// The search group id of a search group facet.
        /// </summary>
        public int ContentId { get; set; }

        public CategorySearchInformation SearchInfo { get; set; }

        public Dictionary<int, long> ValidContents { get; set; } = new Dictionary<int, long>();
    }
}
