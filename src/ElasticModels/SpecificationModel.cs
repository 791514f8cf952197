/*
 * One specification value with its spec type id and display options. Enabled is nullable, so it
 * can be true, false or absent.
 */
using Nest;

namespace ValmeDex.ElasticSearch.NEST.ElasticModels
{
    public class SpecificationModel
    {
        [PropertyName("specification_id")]
        public int SpecificationId { get; set; }

        [PropertyName("spec_type_id")]
        public int SpecTypeId { get; set; }

        [PropertyName("spec_value")]
        public string Value { get; set; }

        [PropertyName("display_options")]
        public int DisplayOptions { get; set; }

        [PropertyName("spec_enabled")]
        public bool? Enabled { get; set; }
    }
}
