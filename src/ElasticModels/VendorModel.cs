/*
 * Vendor document with only the BaseModel fields, keyed by ContentId.
 */
using Nest;

namespace ValmeDex.ElasticSearch.NEST.ElasticModels
{
    [ElasticsearchType(IdProperty = "ContentId")]
    internal class VendorModel : BaseModel
    {
    }
}
