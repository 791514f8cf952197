/*
 * Holds one vendor of a product: name, keywords, flags, rank, a parent vendor id and a list of
 * prices. The example fills only ContentId and a single price.
 */
using System.Collections.Generic;

namespace VerticalPlatform.Elastic.Core.SearchModels
{
    /// <summary>
    /// A vendor of a product, with its prices.
    /// </summary>
    public class SearchProductVendorModel
    {
        public int ContentId { get; set; }

        public string Name { get; set; }

        public string Keywords { get; set; }

        public bool Manufacturer { get; set; }

        public List<SearchPriceModel> Prices { get; set; }

        public int ParentVendorId { get; set; }

        public bool ShowGetQuote { get; set; }

        public bool LeadEnabled { get; set; }

        public bool HasImage { get; set; }

        public int Rank { get; set; }
    }
}
