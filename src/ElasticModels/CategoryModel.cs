/*
 * Category embedded in a product's categories list; it carries its own list of vendor entries
 * beside BaseModel's fields.
 */
using Nest;
using System.Collections.Generic;

namespace ValmeDex.ElasticSearch.NEST.ElasticModels
{
    public class CategoryModel : BaseModel
    {
        [PropertyName("short_name")]
        public string ShortName { get; set; }

        [PropertyName("vendors")]
        public List<ProductVendorModel> Vendors { get; set; }
    }
}
