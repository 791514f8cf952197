/*
 * Declares the read side of the catalogue search: each method takes a search description and
 * returns a result document. Site-wide searches all take SiteSearchInformation and differ by
 * content kind and by whether they use wildcards or scores. Category listings take
 * CategorySearchInformation. Featured-product variants take
 * CategorySearchFeaturedProductInformation. Vendor-compressed variants also take a list of vendor
 * ids. The admin methods take an AdminCategorySearchInformation besides the description, and
 * article-list methods take a parameter object or plain site, article and product ids.
 */
using System.Collections.Generic;
using VerticalPlatform.Elastic.Core.Data.CompositeEntities;
using VerticalPlatform.Elastic.Core.Enums;
using VerticalPlatform.Elastic.Core.QueryBuilders.Document;
using VerticalPlatform.Elastic.Core.QueryBuilders.Parameter;

namespace VerticalPlatform.Elastic.Core.Interfaces
{
    /// <summary>
    /// The catalogue searches: site-wide, category pages, featured products, vendors,
    /// progressive filters, article lists and admin diagnostics.
    /// </summary>
    public interface IElasticSearchQueries
    {
        /// <summary>
        /// Returns one article result document, where SearchSiteWideFilteredArticles below returns
        /// a list of common result documents for the same input.
        /// </summary>
        SiteSearchArticleResultDocument SearchSiteWideFilteredArticlesWithGroup(SiteSearchInformation info);

        List<SiteSearchCommonResultDocument> SearchSiteWideFilteredArticles(SiteSearchInformation info);

        SiteSearchCategoryResultDocument SearchSiteWideFilteredCategories(SiteSearchInformation info);

        SiteSearchProductResultDocument SearchSiteWideFilteredProducts(SiteSearchInformation info);

        SiteSearchVendorResultDocument SearchSiteWideFilteredVendors(SiteSearchInformation info);

        /// <summary>
        /// The example sets Index, Category, Size, SortBy "price", SortOrder "asc" and
        /// RetrieveUniqueVendors. It then reads Hits.Total, each hit's Fields and
        /// Aggregations.Vendors.Buckets from the result.
        /// </summary>
        CategoryProductResultDocument SearchFilteredCategoryProducts(CategorySearchInformation info);

        CategoryProductResultDocument SearchSqlBasedCategoryProducts(CategorySearchInformation info);

        /// <summary>
        /// pagedVendors is a list of vendor ids passed beside the description. The result has the
        /// same type as the uncompressed listing above.
        /// </summary>
        CategoryProductResultDocument SearchVendorCompressedProducts(CategorySearchInformation info, List<int> pagedVendors);

        CategoryProductResultDocument SearchVendorCompressedFeaturedProducts(CategorySearchFeaturedProductInformation info, List<int> pagedVendors);

        CategoryProductResultDocument SearchFeaturedProducts(CategorySearchFeaturedProductInformation info);

        CategoryProductResultDocument SearchSqlBasedFeaturedProducts(CategorySearchFeaturedProductInformation info);

        List<AggregationBucketDocument> SearchUniqueVendors(CategorySearchInformation info);

        /// <summary>
        /// resultsCount is given apart from the description. This variant returns a product result
        /// document, while the featured variant below returns aggregation buckets.
        /// </summary>
        CategoryProductResultDocument SearchCompressedVendors(CategorySearchInformation info, int resultsCount);

        List<AggregationBucketDocument> SearchFeaturedCompressedVendors(CategorySearchFeaturedProductInformation info, int resultsCount);

        List<CategoryProductHitDocument> SearchChildProducts(CategorySearchInformation info);

        /// <summary>
        /// The four admin methods take an argument named result of the same type they return. The
        /// vendor-compressed pair also take a list of vendor ids.
        /// </summary>
        AdminCategorySearchInformation GetAdminCategorySearchInfo(CategorySearchInformation basicInfo, AdminCategorySearchInformation result);

        AdminCategorySearchInformation GetAdminCategorySearchFeaturedInfo(CategorySearchFeaturedProductInformation featuredInfo, AdminCategorySearchInformation result);

        AdminCategorySearchInformation GetAdminVendorCompressedCategorySearchInfo(CategorySearchInformation basicInfo, AdminCategorySearchInformation result, List<int> vendors);

        AdminCategorySearchInformation GetAdminVendorCompressedCategorySearchFeaturedInfo(CategorySearchFeaturedProductInformation featuredInfo, AdminCategorySearchInformation result, List<int> vendors);

        /// <summary>
        /// Returns, for each ContentType, a map from int to double.
        /// </summary>
        Dictionary<ContentType, Dictionary<int, double>> GetAdminSiteSearchInfo(SiteSearchInformation info);

        /// <summary>
        /// Takes and returns a list of the same filter type.
        /// </summary>
        List<ProgressiveFilterInformation> GetValidSearchOptionAndVendorValues(List<ProgressiveFilterInformation> filters);

        int GetFilteredCategoryProductsCount(CategorySearchInformation info);

        SiteSearchForumThreadResultDocument SearchSiteWideFilteredForumThreads(SiteSearchInformation info);

        GeneralArticleResultDocument SearchArticlesForArticleList(ArticleListQueryParameter parameter);

        /// <summary>
        /// articleIds is a single string here and in GetAuthorInformation, while customPropertyIds
        /// is a list of ints.
        /// </summary>
        GeneralArticleResultDocument SearchCustomPropertiesForArticleList(int siteId, string articleIds, List<int> customPropertyIds);

        GeneralArticleResultDocument GetArticleSection(int siteId, int articleSectionId);

        GeneralArticleResultDocument GetAuthorInformation(int siteId, string articleIds);

        GeneralArticleResultDocument GetArticlesByProductId(int siteId, int articleTypeId, int productId);

        SiteSearchAllResultsListDocument SearchSiteWideFilteredAllContent(SiteSearchInformation info);

        SiteSearchCategoryResultDocument SearchSiteWideFilteredCategoriesWithScore(SiteSearchInformation info);

        /// <summary>
        /// This method and the two below are the wildcard counterparts of the site-wide product,
        /// category and article searches.
        /// </summary>
        SiteSearchProductResultDocument SearchSiteWideProductsWithWildcard(SiteSearchInformation info);

        SiteSearchCategoryResultDocument SearchSiteWideCategoriesWithWildcard(SiteSearchInformation info);

        List<SiteSearchCommonResultDocument> SearchSiteWideArticlesWithWildcard(SiteSearchInformation info);
    }
}
