/*
 * Builds the explicit Elasticsearch mapping used for VendorModel documents.
 */
using Nest;
using ValmeDex.ElasticSearch.NEST.ElasticModels;

namespace ValmeDex.ElasticSearch.NEST.Helpers
{
    internal class VendorMappingHelper
    {
        public static TypeMappingDescriptor<VendorModel> MapVendor()
        {
            // Dynamic(false) keeps unlisted fields in the source but leaves them unsearchable.
            // ContentName is analyzed text, is copied into _all, and gets a keyword subfield;
            // FixedUrl and DisplayName are keyword only, and both ints map as long.
            return new TypeMappingDescriptor<VendorModel>()
                .Dynamic(false)
                .Properties(props => new PropertiesDescriptor<VendorModel>()
                    .Text(t => t.Name("_all"))
                    .Number(k => k.Name(o => o.ContentId).Type(NumberType.Long))
                    .Number(k => k.Name(o => o.SiteId).Type(NumberType.Long))
                    .Keyword(k => k.Name(o => o.FixedUrl))
                    .Keyword(k => k.Name(o => o.DisplayName))
                    .Text(t => t.Name(o => o.ContentName).CopyTo(c => c.Field("_all")).Fields(f => f.Keyword(k => k.Name("keyword")))));
        }
    }
}
