/*
 * Builds one AutoMapper configuration for the search layer. It maps search-side model types and
 * response models to each other in both directions, and maps NEST search responses, aggregations,
 * hits and buckets into result documents for category product listings and site search. The
 * configuration is built on the first call and kept in a static field, and later calls return that
 * same instance. Several maps rely on others: a search response's aggregations go through the
 * aggregation-dictionary map, whose terms aggregates go through the terms maps, whose buckets go
 * through the keyed-bucket map.
 */
using System;
using System.Linq;
using AutoMapper;
using Nest;
using VerticalPlatform.Elastic.Core.SearchModels;
using VerticalPlatform.Elastic.Core.QueryBuilders.Document;
using ValmeDex.ElasticSearch.NEST.ElasticModels;
using ValmeDex.ElasticSearch.NEST.ResponseModels;

namespace ValmeDex.ElasticSearch.NEST.Configurations
{
    /// <summary>
    /// Exposes the shared configuration through a single static method, with no instance state.
    /// </summary>
    public static class AutomapperConfigurations
    {
        /// <summary>
        /// Cached configuration; it stays null until the first call to InitializeAutoMapper and
        /// then holds the one instance that every call returns.
        /// </summary>
        private static MapperConfiguration config;

        /// <summary>
        /// Returns the configuration from which mappers are created; the maps registered in the
        /// lambda below are all it knows.
        /// </summary>
        public static MapperConfiguration InitializeAutoMapper()
        {
            // Only a call that finds the field null builds the configuration, so the registration
            // lambda runs only while the field is still unset.
            if (config == null)
            {
                // All maps have to be registered inside this lambda, because an AutoMapper
                // MapperConfiguration cannot take new maps once its constructor has returned.
                config = new MapperConfiguration(cfg =>
                {
                    #region Search Response Mapping
                    // With no ForMember calls, members are matched by name, and ReverseMap
                    // registers the opposite direction too, so each pair in this region converts
                    // both ways.
                    cfg.CreateMap<SearchArticleModel, ArticleModel>().ReverseMap();
                    cfg.CreateMap<SearchArticleTypeModel, ArticleTypeModel>().ReverseMap();
                    cfg.CreateMap<SearchCustomPropertyModel, CustomPropertyModel>().ReverseMap();
                    cfg.CreateMap<SearchSectionModel, SectionModel>().ReverseMap();
                    cfg.CreateMap<SearchAuthorModel, AuthorModel>().ReverseMap();
                    cfg.CreateMap<SearchVendorModel, VendorModel>().ReverseMap();
                    cfg.CreateMap<SearchForumThreadModel, ForumThreadModel>().ReverseMap();
                    cfg.CreateMap<SearchForumPostModel, ForumPostModel>().ReverseMap();
                    cfg.CreateMap<SearchProductModel, ProductModel>().ReverseMap();
                    cfg.CreateMap<SearchChildProductModel, ChildProductModel>().ReverseMap();
                    cfg.CreateMap<SearchProductArticleModel, ProductArticleModel>().ReverseMap();
                    cfg.CreateMap<SearchSpecificationTypeModel, SpecificationTypeModel>().ReverseMap();
                    cfg.CreateMap<SearchSpecificationModel, SpecificationModel>().ReverseMap();
                    cfg.CreateMap<SearchCategoryModel, CategoryModel>().ReverseMap();
                    cfg.CreateMap<SearchProductVendorModel, ProductVendorModel>().ReverseMap();
                    cfg.CreateMap<SearchPriceModel, PriceModel>().ReverseMap();
                    // Like the pairs above, this one copies same-named members in both directions.
                    cfg.CreateMap< SearchSearchGroupModel, SearchGroupModel> ().ReverseMap();
                    #endregion

                    #region Category Product Hit Documents
                    // Only Aggregations is taken from the response, and it is converted by the
                    // AggregateDictionary map below; the ignored members are never filled from the
                    // response, so for example Hits is not built from the response hits.
                    cfg.CreateMap<SearchResponse<object>, CategoryProductResultDocument>()
                        .ForMember(dest => dest.Aggregations, opt => opt.MapFrom(src => src.Aggregations))
                        .ForMember(dest => dest.Hits, opt => opt.Ignore())
                        .ForMember(dest => dest.AllProductsRequestTime, opt => opt.Ignore())
                        .ForMember(dest => dest.FeaturedProductsRequestTime, opt => opt.Ignore())
                        .ForMember(dest => dest.AllProductsQuery, opt => opt.Ignore())
                        .ForMember(dest => dest.FeaturedProductsQuery, opt => opt.Ignore())
                        .ForMember(dest => dest.Count, opt => opt.Ignore())
                        .ForMember(dest => dest.Shards, opt => opt.Ignore());

                    // The vendor and review terms aggregations are looked up by key, so the keys
                    // "vendors" and "reviews" must match the aggregation names used in the query.
                    // Hit is ignored and not filled from the dictionary.
                    cfg.CreateMap<AggregateDictionary, CategoryProductAggregationsDocument>()
                        .ForMember(dest => dest.Vendors,opt=>opt.MapFrom(src => src.Terms("vendors")))
                        .ForMember(dest => dest.Reviews,opt=>opt.MapFrom(src => src.Terms("reviews")))
                        .ForMember(dest => dest.Hit, opt => opt.Ignore());

                    // Each terms bucket is converted by the KeyedBucket to
                    // AggregationBucketDocument map registered below.
                    cfg.CreateMap<TermsAggregate<string>, ProductVendorHitDocument>()
                        .ForMember(dest => dest.Buckets, opt => opt.MapFrom(src => src.Buckets));
                    // The reviews aggregation has the same shape as the vendors one, so it reuses
                    // the same bucket conversion.
                    cfg.CreateMap<TermsAggregate<string>, ReviewHitDocument>()
                        .ForMember(dest => dest.Buckets, opt => opt.MapFrom(src => src.Buckets));

                    // A bucket with Key "12" and DocCount 5 becomes a document with Term "12" and
                    // Count 5.
                    cfg.CreateMap<KeyedBucket<string>, AggregationBucketDocument>()
                        .ForMember(dest => dest.Term, opt => opt.MapFrom(src => src.Key))
                        .ForMember(dest => dest.Count, opt => opt.MapFrom(src => src.DocCount));
                    #endregion

                    #region Site Search Hit Documents
                    // This map uses the same bucket source type but another destination: the
                    // bucket key becomes Id, while ContentName and FixedUrl are set to empty
                    // strings rather than left null.
                    cfg.CreateMap<KeyedBucket<string>, SiteSearchCommonResultDocument>()
                        .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Key))
                        .ForMember(dest => dest.ContentName, opt => opt.MapFrom(src => string.Empty))
                        .ForMember(dest => dest.FixedUrl, opt => opt.MapFrom(src => string.Empty));

                    // Articles is set to a new empty list for each mapped type, so it starts empty
                    // instead of null. Id and Name are renamed to ArticleTypeId and
                    // ArticleTypeName.
                    cfg.CreateMap<ArticleTypeModel, SiteSearchArticleTypeResultDocument>()
                        .ForMember(dest => dest.Articles, opt => opt.MapFrom(src => new System.Collections.Generic.List<SiteSearchCommonResultDocument>()))
                        .ForMember(dest => dest.ArticleTypeId, opt => opt.MapFrom(src => src.Id))
                        .ForMember(dest => dest.ArticleTypeName, opt => opt.MapFrom(src => src.Name));

                    // For a plain article model, Score is read from the model's own Score
                    // property, not from a search hit.
                    cfg.CreateMap<ArticleResponseModel, SiteSearchCommonResultDocument>()
                        .ForMember(dest => dest.ContentName, opt => opt.MapFrom(src => src.DisplayName))
                        .ForMember(dest => dest.FixedUrl, opt => opt.MapFrom(src => src.FixedUrl))
                        .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
                        .ForMember(dest => dest.Synopsis, opt => opt.MapFrom(src => src.Synopsis))
                        .ForMember(dest => dest.Score, opt => opt.MapFrom(src => src.Score));

                    // In this hit map Id and Score come from the hit itself, not the source document,
                    // as in the product hit map below.
                    cfg.CreateMap<IHit<ArticleResponseModel>, SiteSearchCommonResultDocument>()
                        .ForMember(dest => dest.ContentName, opt => opt.MapFrom(src => src.Source.DisplayName))
                        .ForMember(dest => dest.FixedUrl, opt => opt.MapFrom(src => src.Source.FixedUrl))
                        .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
                        .ForMember(dest => dest.Synopsis, opt => opt.MapFrom(src => src.Source.Synopsis))
                        .ForMember(dest => dest.Score, opt => opt.MapFrom(src => src.Score));

                    // Several members are renamed here: DisplayName to Name, PublishedDate to
                    // Date, FeaturedId to FeaturedIdentifier and OpenNewWindow to OpenInNewWindow.
                    // The nested ArticleType and the collection members are converted by whichever
                    // registered maps match their types, such as the ones that follow.
                    cfg.CreateMap<ArticleResponseModel, ArticleFieldsDocument>()
                        .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                        .ForMember(dest => dest.Date, opt => opt.MapFrom(src => src.PublishedDate))
                        .ForMember(dest => dest.Synopsis, opt => opt.MapFrom(src => src.Synopsis))
                        .ForMember(dest => dest.ThumbnailImageCode, opt => opt.MapFrom(src => src.ThumbnailImageCode))
                        .ForMember(dest => dest.FeaturedIdentifier, opt => opt.MapFrom(src => src.FeaturedId))
                        .ForMember(dest => dest.SiteId, opt => opt.MapFrom(src => src.SiteId))
                        .ForMember(dest => dest.OpenInNewWindow, opt => opt.MapFrom(src => src.OpenNewWindow))
                        .ForMember(dest => dest.CustomProperties, opt => opt.MapFrom(src => src.CustomProperties))
                        .ForMember(dest => dest.Authors, opt => opt.MapFrom(src => src.Authors))
                        .ForMember(dest => dest.Sections, opt => opt.MapFrom(src => src.Sections))
                        .ForMember(dest => dest.FixedUrl, opt => opt.MapFrom(src => src.FixedUrl))
                        .ForMember(dest => dest.ArticleType, opt => opt.MapFrom(src => src.ArticleType));

                    // Id and Name are mapped explicitly even though their names already match.
                    cfg.CreateMap<ArticleTypeModel, ArticleTypeDocument>()
                        .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
                        .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name));

                    // The source's generic content fields are renamed for the document: ContentId
                    // to CustomPropertyId, ContentName to CustomPropertyName and Value to
                    // CustomPropertyValue.
                    cfg.CreateMap<CustomPropertyModel, ArticleCustomPropertyDocument>()
                        .ForMember(dest => dest.CustomPropertyId, opt => opt.MapFrom(src => src.ContentId))
                        .ForMember(dest => dest.CustomPropertyName, opt => opt.MapFrom(src => src.ContentName))
                        .ForMember(dest => dest.CustomPropertyType, opt => opt.MapFrom(src => src.CustomPropertyType))
                        .ForMember(dest => dest.CustomPropertyValue, opt => opt.MapFrom(src => src.Value));

                    // ContentId becomes AuthorId, and the name and title members are copied as
                    // they are.
                    cfg.CreateMap<AuthorModel, ArticleAuthorDocument>()
                        .ForMember(dest => dest.AuthorId, opt => opt.MapFrom(src => src.ContentId))
                        .ForMember(dest => dest.FirstName, opt => opt.MapFrom(src => src.FirstName))
                        .ForMember(dest => dest.LastName, opt => opt.MapFrom(src => src.LastName))
                        .ForMember(dest => dest.Title, opt => opt.MapFrom(src => src.Title));

                    // ContentId becomes SectionId, and PageNumber is copied.
                    cfg.CreateMap<SectionModel, ArticleSectionDocument>()
                        .ForMember(dest => dest.SectionId, opt => opt.MapFrom(src => src.ContentId))
                        .ForMember(dest => dest.PageNumber, opt => opt.MapFrom(src => src.PageNumber));

                    // Score comes from the hit itself here, so products are ordered by the
                    // engine's relevance score for this query, like article hits.
                    cfg.CreateMap<IHit<ProductResponseModel>, SiteSearchCommonResultDocument>()
                        .ForMember(dest => dest.ContentName, opt => opt.MapFrom(src => src.Source.DisplayName))
                        .ForMember(dest => dest.FixedUrl, opt => opt.MapFrom(src => src.Source.FixedUrl))
                        .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
                        .ForMember(dest => dest.Score, opt => opt.MapFrom(src => src.Score))
                        .ForMember(dest => dest.HasImage, opt => opt.MapFrom(src => src.Source.HasImage));
                    #endregion

                    #region Product Hit Documents
                    // Builds the field document for a category product listing. DisplayName
                    // becomes Name, the ranking members are copied one by one, and Vendors,
                    // Specifications and Articles are converted through the maps that follow.
                    cfg.CreateMap<ProductResponseModel, CategoryProductFieldsDocument>()
                        .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                        .ForMember(dest => dest.FixedUrl, opt => opt.MapFrom(src => src.FixedUrl))
                        .ForMember(dest => dest.Rank, opt => opt.MapFrom(src => src.Rank))
                        .ForMember(dest => dest.RankWeight, opt => opt.MapFrom(src => src.RankWeight))
                        .ForMember(dest => dest.SearchRank, opt => opt.MapFrom(src => src.SearchRank))
                        .ForMember(dest => dest.ContentId, opt => opt.MapFrom(src => src.ContentId))
                        .ForMember(dest => dest.Catalog, opt => opt.MapFrom(src => src.Catalog))
                        .ForMember(dest => dest.HasImage, opt => opt.MapFrom(src => src.HasImage))
                        .ForMember(dest => dest.Completeness, opt => opt.MapFrom(src => src.Completeness))
                        .ForMember(dest => dest.BusinessValue, opt => opt.MapFrom(src => src.BusinessValue))
                        .ForMember(dest => dest.ManufacturerId, opt => opt.MapFrom(src => src.ManufacturerId))
                        .ForMember(dest => dest.Vendors, opt => opt.MapFrom(src => src.Vendors))
                        .ForMember(dest => dest.Specifications, opt => opt.MapFrom(src => src.Specifications))
                        .ForMember(dest => dest.Articles, opt => opt.MapFrom(src => src.Articles));

                    // Each vendor's Prices are converted element by element through the PriceModel
                    // to PriceDocument map.
                    cfg.CreateMap<ProductVendorModel, ProductVendorDocument>()
                        .ForMember(dest => dest.Prices, opt => opt.MapFrom(src => src.Prices));

                    // This map and the three after it have no ForMember calls, so they copy
                    // members by matching names only.
                    cfg.CreateMap<PriceModel, PriceDocument>();

                    cfg.CreateMap<SpecificationTypeModel, SpecificationTypeDocument>();

                    cfg.CreateMap<SpecificationModel, SpecificationDocument>();

                    // Product article entries inside CategoryProductFieldsDocument.Articles are
                    // converted by this name-matched map.
                    cfg.CreateMap<ProductArticleModel, ProductArticleDocument>();
                    #endregion
                });
            }

            // On every call after the first, this returns the instance that the first call stored.
            return config;
        }
    }
}
