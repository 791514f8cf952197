/*
 * Reduced product entry embedded in a product's children list. It does not extend BaseModel, so
 * only content_id, name, catalog and specifications are stored.
 */
using Nest;
using System.Collections.Generic;

namespace ValmeDex.ElasticSearch.NEST.ElasticModels
{
    public class ChildProductModel
    {
        [PropertyName("content_id")]
        public int ContentId { get; set; }

        [PropertyName("name")]
        public string ContentName { get; set; }

        [PropertyName("catalog")]
        public string Catalog { get; set; }

        [PropertyName("specifications")]
        public List<string> Specifications { get; set; }
    }
}
