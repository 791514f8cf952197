using System.Collections.Generic;

namespace VerticalPlatform.Elastic.Core.SearchModels
{
    /// <summary>
    /// A child product of a parent product.
    /// </summary>
    public class SearchChildProductModel
    {
        public int ContentId { get; set; }

        public string ContentName { get; set; }

        public string Catalog { get; set; }

        public List<string> Specifications { get; set; }
    }
}
