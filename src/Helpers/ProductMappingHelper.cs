/*
 * Builds the Elasticsearch index mapping for product documents with the NEST client's fluent
 * descriptors. Two caller-supplied dictionaries are first turned into property mappings by
 * MappingHelper, and those are spliced into the large property chain as the fields of the two
 * boosted-map objects. Many text, keyword and number fields copy their values into one explicit
 * "_all" text field, so a single field can match across names, catalogs, vendors, specifications
 * and search options. Nested collections are also flattened into the parent, so both nested and
 * plain field queries can reach them.
 */
using Nest;
using System;
using System.Collections.Generic;
using ValmeDex.ElasticSearch.NEST.ElasticModels;

namespace ValmeDex.ElasticSearch.NEST.Helpers
{
    /// <summary>
    /// Holds only a static method and keeps no state, so calls with different dictionaries give
    /// independent mappings.
    /// </summary>
    class ProductMappingHelper
    {
        /// <summary>
        /// Returns a descriptor and sends nothing to the cluster; it takes effect only once passed
        /// into an index-creation or put-mapping request. Because the root and each object set
        /// Dynamic(false), document fields left out of this mapping stay in _source but are not
        /// indexed or searchable. Vendors is mapped twice with different shapes: inside Categories
        /// it has no Prices and no norms_omitted subfields, and there its Rank is copied into _all,
        /// while the root Vendors has Prices and does not copy Rank.
        /// </summary>
        public static TypeMappingDescriptor<ProductModel> MapProduct(Dictionary<int, int> searchGroups, Dictionary<int, int> specTypesWithBoost)
        {
            // Computed once, before the chain. The Properties lambda of BoostedSearchGroupsMap
            // ignores its descriptor argument and returns this result directly, so that object's
            // fields come entirely from the searchGroups dictionary. An empty dictionary leaves
            // the object with no indexed fields, and with Dynamic(false) on that object any values
            // stored under it are not searchable.
            var boostedSearchGroupMappings = MappingHelper.SearchGroupMappings(searchGroups);
            // Used the same way for BoostedSpecsMap under Specifications: its Properties lambda
            // returns this value unchanged, so the spec-type dictionary alone decides which
            // boosted specification fields are indexed and how.
            var boostedSpecTypes = MappingHelper.SpecificationTypeMappings(specTypesWithBoost);
            // Subfield names repeat across the chain. "keyword" is an untokenized copy for exact
            // match, sorting and aggregations. "norms_omitted" is analyzed text with norms off, so
            // field length does not affect its score. "untouched" is another keyword copy. Catalog
            // uses the analyzer "word_delimiter_analyzer", which the index settings must define,
            // or index creation fails. Nested with IncludeInParent(true) indexes each SearchGroups
            // and specification entry as its own hidden document and also copies its fields into
            // the product. GroupedOptions is flattened, so its inner keys never add mapping
            // fields. Prices sets no Dynamic of its own and so inherits false from Vendors.
            return new TypeMappingDescriptor<ProductModel>()
                .Dynamic(false)
                .Properties(props => new PropertiesDescriptor<ProductModel>()
                     .Text(t => t.Name("_all"))
                     .Number(k => k.Name(o => o.ContentId).Type(NumberType.Long))
                     .Number(k => k.Name(o => o.SiteId).Type(NumberType.Long))
                     .Keyword(k => k.Name(o => o.FixedUrl))
                     .Keyword(k => k.Name(o => o.DisplayName))
                     .Number(k => k.Name(o => o.BusinessValue).Type(NumberType.Long))
                     .Text(t => t.Name(o => o.ManufacturerName).CopyTo(c => c.Field("_all")).Fields(f => f.Keyword(k => k.Name("keyword"))))
                     .Text(t => t.Name(o => o.ContentName).CopyTo(c => c.Field("_all")).Fields(f => f.Text(no => no.Name("norms_omitted").Norms(false)).Keyword(no => no.Name("untouched")).Keyword(k => k.Name("keyword"))))
                     .Text(t => t.Name(o => o.Catalog).CopyTo(c => c.Field("_all")).Fields(f => f.Text(no => no.Name("norms_omitted").Norms(false)).Keyword(k => k.Name("keyword"))).Analyzer("word_delimiter_analyzer"))
                     .Number(k => k.Name(o => o.Completeness).Type(NumberType.Long))
                     .Number(k => k.Name(o => o.Countries).Type(NumberType.Long))
                     .Number(k => k.Name(o => o.Reviews).Type(NumberType.Long).CopyTo(c => c.Field("_all")))
                     .Boolean(k => k.Name(o => o.HasImage))
                     .Boolean(k => k.Name(o => o.IsParent))
                     .Number(k => k.Name(o => o.ManufacturerId).Type(NumberType.Long))
                     .Number(k => k.Name(o => o.Rank).Type(NumberType.Long))
                     .Number(k => k.Name(o => o.RankWeight).Type(NumberType.Double))
                     .Number(k => k.Name(o => o.SearchOptions).Type(NumberType.Long))
                     .Number(k => k.Name(o => o.SearchRank).Type(NumberType.Double))
                     .Boolean(k => k.Name(o => o.ShowInMatrix))
                     .Text(t => t.Name("size").CopyTo(c => c.Field("_all")).Fields(f => f.Keyword(k => k.Name("keyword"))))
                     .Number(k => k.Name(o => o.Status).Type(NumberType.Long))
                     .Number(k => k.Name(o => o.UsdPrice).Type(NumberType.Double))
                     .Object<ProductArticleModel>(pa => pa.Name(o => o.Articles).Dynamic(false).Properties(paProps => paProps
                          .Keyword(k => k.Name(o => o.Name).CopyTo(c => c.Field("_all")))
                          .Number(k => k.Name(o => o.Count).Type(NumberType.Long))
                          .Number(k => k.Name(o => o.Id).Type(NumberType.Long))))
                     .Object<CategoryModel>(c => c.Name(o => o.Categories).Dynamic(false).Properties(cProps => cProps
                          .Number(k => k.Name(o => o.ContentId).Type(NumberType.Long))
                          .Number(k => k.Name(o => o.SiteId).Type(NumberType.Long))
                          .Keyword(k => k.Name(o => o.DisplayName))
                          .Keyword(k => k.Name(o => o.FixedUrl))
                          .Text(t => t.Name(o => o.ContentName).CopyTo(ct => ct.Field("_all")).Fields(f => f.Text(no => no.Name("norms_omitted").Norms(false)).Keyword(k => k.Name("keyword"))))
                          .Text(t => t.Name(o => o.ShortName).CopyTo(ct => ct.Field("_all")).Fields(f => f.Text(no => no.Name("norms_omitted").Norms(false)).Keyword(k => k.Name("keyword"))))
                          .Object<ProductVendorModel>(pv => pv.Name(o => o.Vendors).Dynamic(false).Properties(pvProps => pvProps
                               .Number(k => k.Name(o => o.ContentId).Type(NumberType.Long))
                               .Boolean(k => k.Name(o => o.HasImage))
                               .Boolean(k => k.Name(o => o.LeadEnabled))
                               .Number(k => k.Name(o => o.ParentVendorId).Type(NumberType.Long))
                               .Number(k => k.Name(o => o.Rank).Type(NumberType.Long).CopyTo(ct => ct.Field("_all")))
                               .Boolean(k => k.Name(o => o.ShowGetQuote))
                               .Text(t => t.Name(o => o.Keywords).CopyTo(ct => ct.Field("_all")).Fields(f => f.Keyword(k => k.Name("keyword"))))
                               .Boolean(k => k.Name(o => o.Manufacturer))
                               .Text(t => t.Name(o => o.Name).CopyTo(ct => ct.Field("_all")).Fields(f => f.Keyword(k => k.Name("keyword"))))
                           ))
                     ))
                     .Object<ChildProductModel>(cp => cp.Name(o => o.Children).Dynamic(false).Properties(cpProps => cpProps
                          .Text(t => t.Name(o => o.Catalog).CopyTo(ct => ct.Field("_all")).Fields(f => f.Keyword(k => k.Name("keyword"))))
                          .Number(k => k.Name(o => o.ContentId).Type(NumberType.Long))
                          .Text(t => t.Name(o => o.ContentName).CopyTo(ct => ct.Field("_all")).Fields(f => f.Keyword(k => k.Name("keyword"))))
                          .Text(t => t.Name(o => o.Specifications).CopyTo(ct => ct.Field("_all")).Fields(f => f.Keyword(k => k.Name("keyword"))))
                     ))
                     .Object<Dictionary<int, string>>(dicStr => dicStr.Name(o => o.BoostedSearchGroupsMap).Dynamic(false).Properties(sgProps => boostedSearchGroupMappings))
                     .Nested<SearchGroupModel>(sgm => sgm.Name(o => o.SearchGroups).Dynamic(false).IncludeInParent(true).Properties(sgmProps => sgmProps
                          .Number(k => k.Name(o => o.Id).Type(NumberType.Long))
                          .Text(t => t.Name(o => o.SearchOptionNames).CopyTo(ct => ct.Field("_all")).Fields(f => f.Keyword(k => k.Name("keyword")).Text(no => no.Name("norms_omitted").Norms(false)))))
                     )
                     .Flattened(dicIntList => dicIntList.Name(o => o.GroupedOptions))
                     .Object<ProductVendorModel>(pv => pv.Name(o => o.Vendors).Dynamic(false).Properties(pvProps => pvProps
                          .Number(k => k.Name(o => o.ContentId).Type(NumberType.Long))
                          .Boolean(k => k.Name(o => o.HasImage))
                          .Boolean(k => k.Name(o => o.LeadEnabled))
                          .Number(k => k.Name(o => o.ParentVendorId).Type(NumberType.Long))
                          .Number(k => k.Name(o => o.Rank).Type(NumberType.Long))
                          .Boolean(k => k.Name(o => o.ShowGetQuote))
                          .Text(t => t.Name(o => o.Keywords).CopyTo(ct => ct.Field("_all")).Fields(f => f.Text(no => no.Name("norms_omitted").Norms(false)).Keyword(k => k.Name("keyword"))))
                          .Boolean(k => k.Name(o => o.Manufacturer))
                          .Text(t => t.Name(o => o.Name).CopyTo(ct => ct.Field("_all")).Fields(f => f.Text(no => no.Name("norms_omitted").Norms(false)).Keyword(k => k.Name("keyword"))))
                          .Object<PriceModel>(p => p.Name(o => o.Prices).Properties(pmProps => pmProps
                               .Number(k => k.Name(o => o.Currency).Type(NumberType.Double))
                               .Number(k => k.Name(o => o.Flag1).Type(NumberType.Long))
                               .Number(k => k.Name(o => o.Flag2).Type(NumberType.Long))
                               .Number(k => k.Name(o => o.Flag3).Type(NumberType.Long))
                               .Number(k => k.Name(o => o.Flag4).Type(NumberType.Long))
                               .Number(k => k.Name(o => o.Price).Type(NumberType.Long))))
                     ))
                     .Object<SpecificationTypeModel>(st => st.Name(o => o.Specifications).Dynamic(false).Properties(stProps => stProps
                          .Object<Dictionary<int, SpecificationModel>>(dicSm => dicSm.Name(o => o.BoostedSpecsMap).Dynamic(false).Properties(dicSmProps => boostedSpecTypes))
                          .Nested<SpecificationModel>(dicSm => dicSm.Name(o => o.SearchEnabledSpecs).Dynamic(false).IncludeInParent(true).Properties(smProps => smProps
                               .Number(k => k.Name(o => o.DisplayOptions).Type(NumberType.Long))
                               .Number(k => k.Name(o => o.SpecTypeId).Type(NumberType.Long))
                               .Number(k => k.Name(o => o.SpecificationId).Type(NumberType.Long))
                               .Boolean(k => k.Name(o => o.Enabled))
                               .Text(t => t.Name(o => o.Value).CopyTo(ct => ct.Field("_all")).Fields(f => f.Text(no => no.Name("norms_omitted").Norms(false)).Keyword(no => no.Name("untouched")).Keyword(k => k.Name("keyword"))))
                          ))
                          .Nested<SpecificationModel>(dicSm => dicSm.Name(o => o.SearchDisabledSpecs).Dynamic(false).IncludeInParent(true).Properties(smProps => smProps
                               .Number(k => k.Name(o => o.DisplayOptions).Type(NumberType.Long))
                               .Number(k => k.Name(o => o.SpecTypeId).Type(NumberType.Long))
                               .Number(k => k.Name(o => o.SpecificationId).Type(NumberType.Long))
                               .Boolean(k => k.Name(o => o.Enabled))
                               .Keyword(k => k.Name(o => o.Value).Fields(f => f.Text(no => no.Name("norms_omitted").Norms(false)).Keyword(no => no.Name("untouched"))))
                          ))
                     ))
                 );
        }
    }
}
