/*
 * Vendor entry embedded in a product or category, with its prices nested as PriceModel items. It
 * does not extend BaseModel and keeps its own content_id, vendor_name and rank.
 */
using Nest;
using System.Collections.Generic;

namespace ValmeDex.ElasticSearch.NEST.ElasticModels
{
    public class ProductVendorModel
    {
        [PropertyName("content_id")]
        public int ContentId { get; set; }

        [PropertyName("vendor_name")]
        public string Name { get; set; }

        /// <summary>
        /// This is a single string, whereas ArticleModel stores vendor keywords as a list under the
        /// same vendor_keywords name.
        /// </summary>
        [PropertyName("vendor_keywords")]
        public string Keywords { get; set; }

        [PropertyName("vendor_manufacturer")]
        public bool Manufacturer { get; set; }

        [PropertyName("vendor_prices")]
        public List<PriceModel> Prices { get; set; }

        [PropertyName("parent_vendor_id")]
        public int ParentVendorId { get; set; }

        [PropertyName("show_get_quote")]
        public bool ShowGetQuote { get; set; }

        [PropertyName("lead_enabled")]
        public bool LeadEnabled { get; set; }

        [PropertyName("has_image")]
        public bool HasImage { get; set; }
         
        [PropertyName("rank")]
        public int Rank { get; set; }
    }
}
