/*
 * Builds the Elasticsearch index mapping for article documents with the NEST fluent API and hands
 * it back to the caller. Most searchable text fields use two patterns. They copy their content
 * into a root-level "_all" text field for broad full-text search. They also carry a "keyword"
 * subfield for exact matching, sorting or aggregation. Nested objects turn off dynamic mapping
 * like the root does. The mapping for the boosted search group map is built first from the
 * caller's dictionary and then inserted as it stands.
 */
namespace ValmeDex.ElasticSearch.NEST.Helpers
{
    using Nest;
    using System.Collections.Generic;
    using ValmeDex.ElasticSearch.NEST.ElasticModels;

    /// <summary>
    /// Has no state, so its single static method can be called any number of times. Each call
    /// builds a new descriptor, which depends only on the dictionary passed in.
    /// </summary>
    internal class ArticleMappingHelper
    {
        /// <summary>
        /// Takes the search group dictionary only to produce the properties under
        /// BoostedSearchGroupsMap. Every other field is fixed, so two calls with equal dictionaries
        /// give equal mappings.
        /// </summary>
        public static TypeMappingDescriptor<ArticleModel> MapArticle(Dictionary<int, int> searchGroups)
        {
            // The helper's result is computed once, before the descriptor chain is built. The
            // Properties lambda for BoostedSearchGroupsMap ignores its own descriptor argument and
            // returns this value. Whatever MappingHelper produces for the dictionary therefore
            // becomes those property definitions directly.
            var boostedSearchGroupMappings = MappingHelper.SearchGroupMappings(searchGroups);

            // "_all" has to be declared explicitly as a text field because the CopyTo calls target
            // it. Numeric fields are all mapped as long, including collections such as VendorIds
            // and Categories, which are indexed as multi-valued fields. PublishedDate uses the
            // shared MappingHelper.DateFormatString, so serialized dates must match that format.
            // Author names are keywords copied into "_all". Section Text is copied there as well
            // but has no keyword subfield. SearchOptionNames adds a "norms_omitted" text subfield
            // with norms disabled, so field length does not affect scoring on it. GroupedOptions
            // is flattened, so its keys need no individual mappings.
            var map = new TypeMappingDescriptor<ArticleModel>()
                .Dynamic(false) //disables creation of mappings on an object from an existing document in the cluster, allows us to not map everything perfectly
                .Properties(props => props
                    .Text(t => t.Name("_all"))
                    .Number(k => k.Name(o => o.ContentId).Type(NumberType.Long))
                    .Number(k => k.Name(o => o.SiteId).Type(NumberType.Long))
                    .Keyword(k => k.Name(o => o.FixedUrl))
                    .Keyword(k => k.Name(o => o.DisplayName))
                    .Keyword(k => k.Name(o => o.ThumbnailImageCode))
                    .Keyword(k => k.Name(o => o.Tags))
                    .Text(t => t.Name(o => o.ShortTitle).CopyTo(c => c.Field("_all")).Fields(f => f.Keyword(k => k.Name("keyword"))))
                    .Text(t => t.Name(o => o.Synopsis).CopyTo(c => c.Field("_all")).Fields(f => f.Keyword(k => k.Name("keyword"))))
                    .Text(t => t.Name(o => o.ContentName).CopyTo(c => c.Field("_all")).Fields(f => f.Keyword(k => k.Name("keyword"))))
                    .Number(k => k.Name(o => o.VendorIds).Type(NumberType.Long))
                    .Text(t => t.Name(o => o.Vendors).CopyTo(c => c.Field("_all")).Fields(f => f.Keyword(k => k.Name("keyword"))))
                    .Text(t => t.Name(o => o.VendorKeywords).CopyTo(c => c.Field("_all")).Fields(f => f.Keyword(k => k.Name("keyword"))))
                    .Text(t => t.Name(o => o.ArticleProducts).CopyTo(c => c.Field("_all")).Fields(f => f.Keyword(k => k.Name("keyword"))))
                    .Number(k => k.Name(o => o.ArticleProductIds).Type(NumberType.Long))
                    .Number(k => k.Name(o => o.Countries).Type(NumberType.Long))
                    .Number(k => k.Name(o => o.SearchOptions).Type(NumberType.Long))
                    .Number(k => k.Name(o => o.Categories).Type(NumberType.Long))
                    .Date(d => d.Name(o => o.PublishedDate).Format(MappingHelper.DateFormatString))
                    .Number(k => k.Name(o => o.FeaturedId).Type(NumberType.Long))
                    .Number(k => k.Name(o => o.TemplateId).Type(NumberType.Long))
                    .Boolean(k => k.Name(o => o.OpenNewWindow))
                    .Number(k => k.Name(o => o.WeeklyViews).Type(NumberType.Long))
                    .Number(k => k.Name(o => o.AllTimeViews).Type(NumberType.Long))
                    .Number(k => k.Name(o => o.CommentCount).Type(NumberType.Long))
                    .Boolean(k => k.Name(o => o.IsCrossPosted))
                    .Object<ArticleTypeModel>(arty => arty
                        .Name(o => o.ArticleType)
                        .Dynamic(false)
                        .Properties(artyProps => artyProps
                            .Text(t => t
                                .Name("_all")
                                .Fields(f => f
                                    .Keyword(k => k
                                        .Name("keyword")
                                    )
                                )
                            )
                            .Text(t => t
                                .Name(o => o.Name)
                                .CopyTo(c => c.Field("_all"))
                                .Fields(f => f
                                    .Keyword(k => k
                                        .Name("keyword")
                                    )
                                )
                            )
                            .Number(k => k
                                .Name(o => o.Id)
                                .Type(NumberType.Long)
                            )
                        )
                    )
                    .Object<CustomPropertyModel>(cupr => cupr
                        .Name(o => o.CustomProperties)
                        .Dynamic(false)
                        .Properties(cuprProps => cuprProps
                            .Number(k => k
                                .Name(o => o.ContentId)
                                .Type(NumberType.Long)
                            )
                            .Number(k => k
                                .Name(o => o.SiteId)
                                .Type(NumberType.Long)
                            )
                            .Keyword(k => k.Name(o => o.ContentName))
                            .Keyword(k => k.Name(o => o.CustomPropertyType))
                            .Text(t => t.Name(o => o.Value).CopyTo(c => c.Field("_all")).Fields(f => f.Keyword(k => k.Name("keyword"))))
                        )
                    )
                    .Object<SectionModel>(se => se
                        .Name(o => o.Sections)
                        .Dynamic(false)
                        .Properties(seProps => seProps
                            .Number(k => k.Name(o => o.ContentId).Type(NumberType.Long))
                            .Number(k => k.Name(o => o.PageNumber).Type(NumberType.Long))
                            .Number(k => k.Name(o => o.SiteId).Type(NumberType.Long))
                            .Text(t => t.Name(o => o.Title).CopyTo(c => c.Field("_all")).Fields(f => f.Keyword(k => k.Name("keyword"))))
                            .Text(t => t.Name(o => o.Text).CopyTo(c => c.Field("_all")))
                        )
                    )
                    .Object<AuthorModel>(au => au
                        .Name(o => o.Authors)
                        .Dynamic(false)
                        .Properties(auProps => auProps
                            .Number(k => k.Name(o => o.ContentId).Type(NumberType.Long))
                            .Number(k => k.Name(o => o.SiteId).Type(NumberType.Long))
                            .Keyword(k => k.Name(o => o.Title))
                            .Keyword(k => k.Name(o => o.FirstName).CopyTo(c => c.Field("_all")))
                            .Keyword(k => k.Name(o => o.LastName).CopyTo(c => c.Field("_all")))
                        )
                    )
                    .Object<Dictionary<int, string>>(dicStr => dicStr
                        .Name(o => o.BoostedSearchGroupsMap)
                        .Dynamic(false)
                        .Properties(sgProps => boostedSearchGroupMappings)
                    )
                    .Object<SearchGroupModel>(sgm => sgm
                        .Name(o => o.SearchGroups)
                        .Dynamic(false)
                        .Properties(sgmProps => sgmProps
                            .Number(k => k.Name(o => o.Id).Type(NumberType.Long))
                            .Text(t => t.Name(o => o.SearchOptionNames)
                                .Fields(f => f
                                    .Keyword(k => k.Name("keyword"))
                                    .Text(no => no.Name("norms_omitted").Norms(false))
                                )
                            )
                        )
                    )
                    .Flattened(dicIntList => dicIntList
                        .Name(o => o.GroupedOptions)
                    )
                );

            // Only the descriptor is returned, and nothing is sent to the cluster here. The caller
            // must apply it when creating the index or putting the mapping.
            return map;
        }
    }
}
