/*
 * Type and value pair embedded in an article's custom_properties list, alongside the BaseModel
 * fields.
 */
using Nest;

namespace ValmeDex.ElasticSearch.NEST.ElasticModels
{
    public class CustomPropertyModel : BaseModel
    {
        [PropertyName("custom_property_type")]
        public string CustomPropertyType { get; set; }

        [PropertyName("custom_property_value")]
        public string Value { get; set; }
    }
}
