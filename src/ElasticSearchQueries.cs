namespace ValmeDex.ElasticSearch.NEST
{
    using AutoMapper;
    using Nest;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using VerticalPlatform.Elastic.Core.Data.CompositeEntities;
    using VerticalPlatform.Elastic.Core.Enums;
    using VerticalPlatform.Elastic.Core.Interfaces;
    using VerticalPlatform.Elastic.Core.QueryBuilders.Document;
    using VerticalPlatform.Elastic.Core.QueryBuilders.Parameter;
    using ValmeDex.ElasticSearch.NEST.Configurations;
    using ValmeDex.ElasticSearch.NEST.Helpers;
    using ValmeDex.ElasticSearch.NEST.ResponseModels;

    /// <summary>
    /// Runs every catalogue search against the search engine. Each public method builds a query,
    /// picks the index from the site prefix and decodes the response. Almost every method changes
    /// the passed-in search information in place, so callers see the cleaned text and any other
    /// fields set here.
    /// </summary>
    public class ElasticSearchQueries : IElasticSearchQueries
    {
        /// <summary>
        /// Passes the Automapper configuration file to Mapper to initialize AutoMapper instance
        /// </summary>
        private readonly Mapper _mapper;

        /// <summary>
        /// Holds the existing elastic client
        /// </summary>
        private ElasticClient _elasticClient;

        /// <summary>
        /// Constructor
        /// </summary>
        public ElasticSearchQueries()
        {
            // Every request from this instance goes through the shared client setup. The admin
            // methods also pass this client when turning requests into query text.
            _elasticClient = ElasticSearchClient.GetClient(null);
            _mapper = new Mapper(AutomapperConfigurations.InitializeAutoMapper());
        }


        /// <summary>
        /// Retrieves site wide filtered articles
        /// </summary>
        /// <param name="info">Holds the search information</param>
        /// <returns>Site wide filtered article result model</returns>
        public SiteSearchArticleResultDocument SearchSiteWideFilteredArticlesWithGroup(SiteSearchInformation info)
        {
            // The cleaned text is written back onto the caller's object, so it stays cleaned after
            // the call and any later search with the same object uses it.
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            // Index names are the site prefix plus a content suffix, lowercased because the search
            // engine only accepts lowercase index names. For example, an Index of "Site12" gives
            // "site12_article".
            string addedIndex = $"{info.Index}_article".ToLowerInvariant();

            // The inner call builds the bare article query and the outer call wraps it with
            // paging, filters and the target index. Only the outer result is sent.
            ISearchResponse<ArticleResponseModel> response = ElasticSearchUtility.SendArticleSearchRequest(SearchHelper.GetFilteredArticleExecutionSearchQuery(SearchHelper.GenerateSiteWideArticleSearchQuery(info), info, addedIndex));
            // This decoder keeps the article type grouping. The list overload below returns the
            // same hits without it.
            return ElasticSearchUtility.DecodeSiteWideFilteredArticleResultsWithGroups(response);
        }

        /// <summary>
        /// Retrieves site wide filtered articles
        /// </summary>
        /// <param name="info">Holds the search information</param>
        /// <returns>Site wide filtered article result model</returns>
        public List<SiteSearchCommonResultDocument> SearchSiteWideFilteredArticles(SiteSearchInformation info)
        {
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            string addedIndex = $"{info.Index}_article".ToLowerInvariant();

            // This sends the same request as the grouped method above but decodes it into a flat
            // list.
            ISearchResponse<ArticleResponseModel> response = ElasticSearchUtility.SendArticleSearchRequest(SearchHelper.GetFilteredArticleExecutionSearchQuery(SearchHelper.GenerateSiteWideArticleSearchQuery(info), info, addedIndex));
            return ElasticSearchUtility.DecodeSiteWideFilteredArticleResults(response);
        }

        /// <summary>
        /// Retrieves site wide filtered categories
        /// </summary>
        /// <param name="info">Holds the search information</param>
        /// <returns>Site wide filtered category result model</returns>
        public SiteSearchCategoryResultDocument SearchSiteWideFilteredCategories(SiteSearchInformation info)
        {
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            // Categories have no index of their own. They are found by searching the product index
            // and decoding the categories of the matching products.
            string addedIndex = $"{info.Index}_product".ToLowerInvariant();

            ISearchResponse<ProductResponseModel> response = ElasticSearchUtility.SendProductSearchRequest(SearchHelper.GetFilteredCategoryExecutionSearchQuery(SearchHelper.GenerateSiteWideProductSearchQuery(info), info, addedIndex));
            return ElasticSearchUtility.DecodeSiteWideFilteredCategoryResults(response);
        }

        /// <summary>
        /// Retrieves site wide filtered products
        /// </summary>
        /// <param name="info">Holds the search information</param>
        /// <returns>Site wide filtered product result model</returns>
        public SiteSearchProductResultDocument SearchSiteWideFilteredProducts(SiteSearchInformation info)
        {
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            string addedIndex = $"{info.Index}_product".ToLowerInvariant();

            
            // The request is built once so that both sends below use the same query.
            var request = SearchHelper.GetFilteredProductExecutionSearchQuery(SearchHelper.GenerateSiteWideProductSearchQuery(info), info, addedIndex);

            ISearchResponse<ProductResponseModel> response = ElasticSearchUtility.SendProductSearchRequest(request);

            ElasticSearchUtility.SendSearchRequestDynamic(request);

            // Only the typed response decides the result.
            return ElasticSearchUtility.DecodeSiteWideFilteredProductResults(response);
        }

        /// <summary>
        /// Retrieves site wide filtered vendors
        /// </summary>
        /// <param name="info">Holds the search information</param>
        /// <returns>Site wide filtered vendor result model</returns>
        public SiteSearchVendorResultDocument SearchSiteWideFilteredVendors(SiteSearchInformation info)
        {
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            // The first search runs on the vendor index and finds the vendors whose own data
            // matches the text.
            string addedIndex = $"{info.Index}_vendor".ToLowerInvariant();
            SiteSearchVendorResultDocument vendorResults = ElasticSearchUtility.DecodeSiteWideFilteredVendorResults(ElasticSearchUtility.SendProductSearchRequest(SearchHelper.GetFilteredVendorExecutionSearchQuery(SearchHelper.GenerateSiteWideVendorSearchQuery(info), info, addedIndex)));
            // These IDs limit the two follow-up searches to the vendors found above. If none were
            // found, this is an empty string.
            string vendorIds = GetCommaSeparatedString(vendorResults.Vendors, x => x.Id);

            // The caller's object is changed here and is not restored. A size of 0 asks for no
            // hits, only the vendor aggregation, and the vendor ID and RetrieveVendorsData
            // settings stay on the object after the call.
            info.Size = 0;
            info.VendorIds = vendorIds;
            info.RetrieveVendorsData = true;
            addedIndex = $"{info.Index}_product".ToLowerInvariant();
            // The product search is rerun with the vendor restriction, and its "vendors"
            // aggregation lists the vendors that actually have matching products.
            ProductVendorResultDocument productVendorResults = ElasticSearchUtility.DecodeUniqueVendorResults(ElasticSearchUtility.SendProductSearchRequest(SearchHelper.GetFilteredProductExecutionSearchQuery(SearchHelper.GenerateSiteWideProductSearchQuery(info), info, addedIndex)), "vendors");

            addedIndex = $"{info.Index}_article".ToLowerInvariant();
            // The same is done for articles, reusing the restricted search information and
            // pointing it at the article index.
            ProductVendorResultDocument articleVendorResults = ElasticSearchUtility.DecodeUniqueVendorResults(ElasticSearchUtility.SendProductSearchRequest(SearchHelper.GetFilteredArticleExecutionSearchQuery(SearchHelper.GenerateSiteWideArticleSearchQuery(info), info, addedIndex)), "vendors");

            // The result keeps only vendors that matched by text and also appear in a product or
            // article aggregation. Vendors with no matching content are dropped.
            SiteSearchVendorResultDocument vendorModel = new SiteSearchVendorResultDocument();
            vendorModel.Vendors = new List<SiteSearchCommonResultDocument>();

            // Product buckets are added first, so their order comes before any vendor found only
            // through articles.
            foreach (AggregationBucketDocument term in productVendorResults.Aggregations.Hit.Buckets)
            {
                // This skips a vendor that is already in the result, so a vendor present in both
                // aggregations appears once.
                if (vendorModel.Vendors.FirstOrDefault(x => x.Id == term.Term) == null)
                {
                    // Bucket terms are compared with vendor IDs as they are. A bucket whose term
                    // matches no vendor from the first search is ignored.
                    SiteSearchCommonResultDocument vendor = vendorResults.Vendors.FirstOrDefault(x => x.Id == term.Term);
                    if (vendor != null)
                    {
                        vendorModel.Vendors.Add(vendor);
                    }
                }
            }

            // Article buckets add only vendors not already taken from the products, keeping the
            // bucket order.
            foreach (AggregationBucketDocument term in articleVendorResults.Aggregations.Hit.Buckets)
            {
                if (vendorModel.Vendors.FirstOrDefault(x => x.Id == term.Term) == null)
                {
                    SiteSearchCommonResultDocument vendor = vendorResults.Vendors.FirstOrDefault(x => x.Id == term.Term);
                    if (vendor != null)
                    {
                        vendorModel.Vendors.Add(vendor);
                    }
                }
            }

            return vendorModel;
        }

        /// <summary>
        /// Retrieves filtered category products
        /// </summary>
        /// <param name="info">Holds the search information</param>
        /// <returns>Filtered category product result model</returns>
        public CategoryProductResultDocument SearchFilteredCategoryProducts(CategorySearchInformation info)
        {
            // The time covers cleaning, query building, the round trip and decoding. It is stored
            // as whole milliseconds, truncated by the int cast.
            DateTime allProductsSearchStart = DateTime.UtcNow;
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            string addedIndex = $"{info.Index}_product".ToLowerInvariant();

            // The response is read as dynamic so the decoder can pull both hits and aggregations
            // from it.
            CategoryProductResultDocument resultDocument = ElasticSearchUtility.DecodeFilteredCategoryProductResults(ElasticSearchUtility.SendSearchRequestDynamic(SearchHelper.GetCategoryFilteredExecutionSearchQuery(SearchHelper.GenerateCategorySearchQuery(info), info, addedIndex)));
            DateTime allProductsSearchEnd = DateTime.UtcNow;
            resultDocument.AllProductsRequestTime = (int)(allProductsSearchEnd - allProductsSearchStart).TotalMilliseconds;

            return resultDocument;
        }

        /// <summary>
        /// Retrieves filtered SQL based category products
        /// </summary>
        /// <param name="info">Holds the search information</param>
        /// <returns>Filtered category product result model</returns>
        public CategoryProductResultDocument SearchSqlBasedCategoryProducts(CategorySearchInformation info)
        {
            DateTime allProductsSearchStart = DateTime.UtcNow;
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            string addedIndex = $"{info.Index}_product".ToLowerInvariant();

            // This uses the same category query as the filtered method but a different execution
            // wrapper.
            CategoryProductResultDocument resultDocument = ElasticSearchUtility.DecodeFilteredCategoryProductResults(ElasticSearchUtility.SendSearchRequestDynamic(SearchHelper.GetProductIdsExecutionSearchQuery(SearchHelper.GenerateCategorySearchQuery(info), info, addedIndex)));
            DateTime allProductsSearchEnd = DateTime.UtcNow;
            resultDocument.AllProductsRequestTime = (int)(allProductsSearchEnd - allProductsSearchStart).TotalMilliseconds;

            return resultDocument;
        }

        /// <summary>
        /// Retrieves action vendor compressed setup
        /// </summary>
        /// <param name="info">Holds the information</param>
        /// <param name="pagedVendors">Holds the information</param>
        /// <returns>Information</returns>
        public CategoryProductResultDocument SearchVendorCompressedProducts(CategorySearchInformation info, List<int> pagedVendors)
        {
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            string addedIndex = $"{info.Index}_product".ToLowerInvariant();

            // Each vendor becomes one sub-search keyed "{vendor}_query". A vendor ID listed twice
            // makes Dictionary.Add throw. An empty list yields a multi-search with no operations.
            Dictionary<string, ISearchRequest> multiSearchOperation = new Dictionary<string, ISearchRequest>();
            foreach (int vendor in pagedVendors)
            {
                // The shared search information is overwritten on each pass, so each query is
                // built for exactly one vendor. After the loop it is left holding the last vendor.
                info.FilterVendorIds = vendor.ToString(CultureInfo.InvariantCulture);

                // The query must be built inside the loop, after the vendor filter is set. A
                // request built once outside would carry only one vendor.
                var searchRequest = SearchHelper.GetCategoryFilteredExecutionSearchQuery(SearchHelper.GenerateCategorySearchQuery(info), info, addedIndex);
                multiSearchOperation.Add($"{vendor}_query", searchRequest);
            }

            var request = new MultiSearchRequest()
            {
                Operations = multiSearchOperation
            };

            // The decoder merges the per-vendor responses into one result document.
            return ElasticSearchUtility.DecodeVendorCompressedProductsResults(ElasticSearchUtility.SendMultiSearchRequest(request));
        }

        /// <summary>
        /// Retrieves vendor compressed featured products
        /// </summary>
        /// <param name="info">Holds the information</param>
        /// <param name="pagedVendors">Holds the specific vendors to iterate</param>
        /// <returns>Information</returns>
        public CategoryProductResultDocument SearchVendorCompressedFeaturedProducts(CategorySearchFeaturedProductInformation info, List<int> pagedVendors)
        {
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            string addedIndex = $"{info.Index}_product".ToLowerInvariant();
            Dictionary<string, ISearchRequest> multiSearchOperation = new Dictionary<string, ISearchRequest>();
            // The featured version follows the same one-sub-search-per-vendor pattern and the same
            // duplicate-key rule. The last vendor is left on the search information.
            foreach (int vendor in pagedVendors)
            {
                // This must be set before the featured query is generated so that each sub-search
                // is limited to its own vendor.
                info.FilterVendorIds = vendor.ToString(CultureInfo.InvariantCulture);

                SearchRequest finalQuery = SearchHelper.GetFeaturedProductsExecutionSearchQuery(SearchHelper.GenerateFeaturedProductsSearchQuery(info), info, addedIndex);
                multiSearchOperation.Add($"{vendor}_query", finalQuery);
            }

            var request = new MultiSearchRequest()
            {
                Operations = multiSearchOperation
            };

            return ElasticSearchUtility.DecodeVendorCompressedProductsResults(ElasticSearchUtility.SendMultiSearchRequest(request));
        }

        /// <summary>
        /// Retrieves filtered featured products
        /// </summary>
        /// <param name="info">Holds the search information</param>
        /// <returns>Filtered category product result model</returns>
        public CategoryProductResultDocument SearchFeaturedProducts(CategorySearchFeaturedProductInformation info)
        {
            DateTime featuredProductsSearchStart = DateTime.UtcNow;
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            string addedIndex = $"{info.Index}_product".ToLowerInvariant();

            // The query is kept in its own variable because its text is returned for diagnostics
            // below.
            QueryBase query = SearchHelper.GenerateFeaturedProductsSearchQuery(info);
            SearchRequest finalQuery = SearchHelper.GetFeaturedProductsExecutionSearchQuery(query, info, addedIndex);

            CategoryProductResultDocument resultDocument = ElasticSearchUtility.DecodeFilteredCategoryProductResults(ElasticSearchUtility.SendSearchRequestDynamic(finalQuery));
            DateTime featuredProductsSearchEnd = DateTime.UtcNow;
            resultDocument.FeaturedProductsRequestTime = (int)(featuredProductsSearchEnd - featuredProductsSearchStart).TotalMilliseconds;
            // Only the query part is turned into JSON text. Paging and index settings from the
            // execution wrapper are not included.
            resultDocument.FeaturedProductsQuery = SearchHelper.NestQueryToString(finalQuery.Query, _elasticClient);

            return resultDocument;
        }

        /// <summary>
        /// Retrieves filtered featured products
        /// </summary>
        /// <param name="info">Holds the search information</param>
        /// <returns>Filtered category product result model</returns>
        public CategoryProductResultDocument SearchSqlBasedFeaturedProducts(CategorySearchFeaturedProductInformation info)
        {
            DateTime featuredProductsSearchStart = DateTime.UtcNow;
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            string addedIndex = $"{info.Index}_product".ToLowerInvariant();

            QueryBase query = SearchHelper.GenerateFeaturedProductsSearchQuery(info);
            // This uses the same featured query as above, wrapped for the SQL-based execution.
            SearchRequest finalQuery = SearchHelper.GetSqlFeaturedProductsExecutionSearchQuery(query, info, addedIndex);

            CategoryProductResultDocument resultDocument = ElasticSearchUtility.DecodeFilteredCategoryProductResults(ElasticSearchUtility.SendSearchRequestDynamic(finalQuery));
            DateTime featuredProductsSearchEnd = DateTime.UtcNow;
            resultDocument.FeaturedProductsRequestTime = (int)(featuredProductsSearchEnd - featuredProductsSearchStart).TotalMilliseconds;
            resultDocument.FeaturedProductsQuery = SearchHelper.NestQueryToString(finalQuery.Query, _elasticClient);

            return resultDocument;
        }

        /// <summary>
        /// Retrieves unique vendors based on category search information
        /// </summary>
        /// <param name="info">Holds the search information</param>
        /// <returns>Aggregation bucket document</returns>
        public List<AggregationBucketDocument> SearchUniqueVendors(CategorySearchInformation info)
        {
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            string addedIndex = $"{info.Index}_product".ToLowerInvariant();

            // Only the buckets of the "vendors" aggregation are returned. The hits and the other
            // decoded fields are discarded.
            return ElasticSearchUtility.DecodeUniqueVendorResults(ElasticSearchUtility.SendSearchRequestDynamic(SearchHelper.GetUniqueVendorExecutionSearchQuery(SearchHelper.GenerateCategorySearchQuery(info), info, addedIndex)), "vendors").Aggregations.Hit.Buckets;
        }

        /// <summary>
        /// Retrieves vendors filtered by search information
        /// </summary>
        /// <param name="info">Holds the search information</param>
        /// <param name="resultsCount">The result count</param>
        /// <returns>Category product result model</returns>
        public CategoryProductResultDocument SearchCompressedVendors(CategorySearchInformation info, int resultsCount)
        {
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            string addedIndex = $"{info.Index}_product".ToLowerInvariant();

            // The result count is passed to the query builder, which uses it when building the
            // request.
            return ElasticSearchUtility.DecodeCompressedVendorResults(ElasticSearchUtility.SendSearchRequestDynamic(SearchHelper.GetCompressedVendorExecutionSearchQuery(SearchHelper.GenerateCategorySearchQuery(info), info, resultsCount, addedIndex)));
        }

        /// <summary>
        /// Retrieves vendors filtered by search information
        /// </summary>
        /// <param name="info">Holds the search information</param>
        /// <param name="resultsCount">The result count</param>
        /// <returns>Category product result model</returns>
        public List<AggregationBucketDocument> SearchFeaturedCompressedVendors(CategorySearchFeaturedProductInformation info, int resultsCount)
        {
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            string addedIndex = $"{info.Index}_product".ToLowerInvariant();

            // This returns only the "vendors" buckets, built from the featured query rather than
            // the category query.
            return ElasticSearchUtility.DecodeUniqueVendorResults(ElasticSearchUtility.SendSearchRequestDynamic(SearchHelper.GetFeaturedCompressedVendorExecutionSearchQuery(SearchHelper.GenerateFeaturedProductsSearchQuery(info), info, resultsCount, addedIndex)), "vendors").Aggregations.Hit.Buckets;
        }

        /// <summary>
        /// Retrieves child products of parent products based on category search information
        /// </summary>
        /// <param name="info">Holds the search information</param>
        /// <returns>Category child product hits</returns>
        public List<CategoryProductHitDocument> SearchChildProducts(CategorySearchInformation info)
        {
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            string addedIndex = $"{info.Index}_product".ToLowerInvariant();

            // Only the hit list is returned. The counts and aggregations decoded alongside it are
            // not used.
            return ElasticSearchUtility.DecodeFilteredCategoryProductResults(ElasticSearchUtility.SendSearchRequestDynamic(SearchHelper.GetChildProductsExecutionSearchQuery(SearchHelper.GenerateChildProductsSearchQuery(info), info, addedIndex))).Hits.Hits;
        }

        /// <summary>
        /// Retrieves admin category searchinformation
        /// </summary>
        /// <param name="basicInfo">Holds the basic information</param>
        /// <param name="result">Holds the admin result</param>
        /// <returns>Admin category search information</returns>
        public AdminCategorySearchInformation GetAdminCategorySearchInfo(CategorySearchInformation basicInfo, AdminCategorySearchInformation result)
        {
            // One stopwatch serves the whole method. Readings are taken at each stage and
            // subtracted, so the split depends on the order of these steps.
            Stopwatch watch = Stopwatch.StartNew();
            basicInfo.SearchText = SearchHelper.RemoveSpecialCharacters(basicInfo.SearchText);
            string addedIndex = $"{basicInfo.Index}_product".ToLowerInvariant();
            var searchRequest = SearchHelper.GetCategoryFilteredExecutionSearchQuery(SearchHelper.GenerateCategorySearchQuery(basicInfo), basicInfo, addedIndex);
            // The query text is produced before the request is sent, so the admin view gets it
            // even if the send fails.
            result.AllProductsSearchQuery = SearchHelper.NestQueryToString(searchRequest, _elasticClient);

            long start = watch.ElapsedMilliseconds;
            ISearchResponse<dynamic> response = ElasticSearchUtility.SendSearchRequestDynamic(searchRequest);


            // The round trip ends once the response has returned.
            long elasticEnd = watch.ElapsedMilliseconds;

            // Decoding time is measured from the round trip's end to after this call.
            result.AllProductResults = ElasticSearchUtility.DecodeFilteredCategoryProductResults(response);
            long decodingEnd = watch.ElapsedMilliseconds;
            // Took is the time the search engine reports for running the query itself.
            result.AllProductsElasticSearchTime = result.AllProductResults.Took;
            result.AllProductsDecodingTime = decodingEnd - elasticEnd;
            // Retrieval time is the round trip minus the engine's own time, which leaves network
            // and client overhead. For example, 120 ms elapsed with a Took of 85 gives 35.
            result.AllProductsRetrievalTime = (elasticEnd - start) - result.AllProductsElasticSearchTime;
            watch.Stop();
            watch.Reset();
            return result;
        }

        /// <summary>
        /// Retrieves admin category searchinformation
        /// </summary>
        /// <param name="featuredInfo">Holds the feature information</param>
        /// <param name="result">Holds the admin result</param>
        /// <returns>Admin category search information</returns>
        public AdminCategorySearchInformation GetAdminCategorySearchFeaturedInfo(CategorySearchFeaturedProductInformation featuredInfo, AdminCategorySearchInformation result)
        {
            Stopwatch watch = Stopwatch.StartNew();
            featuredInfo.SearchText = SearchHelper.RemoveSpecialCharacters(featuredInfo.SearchText);
            string addedIndex = $"{featuredInfo.Index}_product".ToLowerInvariant();

            QueryBase query = SearchHelper.GenerateFeaturedProductsSearchQuery(featuredInfo);
            var searchRequest = SearchHelper.GetFeaturedProductsExecutionSearchQuery(query, featuredInfo, addedIndex);
            // The featured admin method follows the same stage split as the category one, with the
            // featured query and result fields.
            result.FeaturedProductsSearchQuery = SearchHelper.NestQueryToString(searchRequest, _elasticClient);

            long start = watch.ElapsedMilliseconds;
            ISearchResponse<dynamic> response = ElasticSearchUtility.SendSearchRequestDynamic(searchRequest);


            long elasticEnd = watch.ElapsedMilliseconds;

            result.FeaturedProductsResults = ElasticSearchUtility.DecodeFilteredCategoryProductResults(response);
            long decodingEnd = watch.ElapsedMilliseconds;
            result.FeaturedProductsElasticSearchTime = result.FeaturedProductsResults.Took;
            result.FeaturedProductsDecodingTime = decodingEnd - elasticEnd;
            // For example, a 95 ms round trip with a Took of 70 reports 25 ms of retrieval time.
            result.FeaturedProductsRetrievalTime = (elasticEnd - start) - result.FeaturedProductsElasticSearchTime;
            watch.Stop();
            watch.Reset();
            return result;
        }

        /// <summary>
        /// Retrieves admin category searchinformation
        /// </summary>
        /// <param name="basicInfo">Holds the basic information</param>
        /// <param name="result">Holds the admin result</param>
        /// <param name="vendors">Holds the vendors</param>
        /// <returns>Admin category search information</returns>
        public AdminCategorySearchInformation GetAdminVendorCompressedCategorySearchInfo(CategorySearchInformation basicInfo, AdminCategorySearchInformation result, List<int> vendors)
        {
            Stopwatch watch = Stopwatch.StartNew();
            basicInfo.SearchText = SearchHelper.RemoveSpecialCharacters(basicInfo.SearchText);
            string addedIndex = $"{basicInfo.Index}_product".ToLowerInvariant();
            Dictionary<string, ISearchRequest> multiSearchOperation = new Dictionary<string, ISearchRequest>();
            // This collects the text form of every sub-search, so the admin view shows the whole
            // multi-search and not one query.
            StringBuilder multiSearchQuery = new StringBuilder();
            foreach (int vendor in vendors)
            {
                // The vendor filter is set per pass, and the search information keeps the last
                // vendor after the loop.
                basicInfo.FilterVendorIds = vendor.ToString(CultureInfo.InvariantCulture);

                var searchRequest = SearchHelper.GetCategoryFilteredExecutionSearchQuery(SearchHelper.GenerateCategorySearchQuery(basicInfo), basicInfo, addedIndex);
                multiSearchOperation.Add($"{vendor}_query", searchRequest);

                var subSearchRequestNest = SearchHelper.NestQueryToString(searchRequest, _elasticClient);

                // Each sub-search is written with an empty header object, "{}", followed by its
                // body. This matches the header-then-body pairing of the multi-search format.
                multiSearchQuery.Append(ElasticSearchUtility.BuildMultiSearchQuery("{}", subSearchRequestNest));
            }

            result.AllProductsSearchQuery = multiSearchQuery.ToString();

            var request = new MultiSearchRequest()
            {
                Operations = multiSearchOperation
            };

            long start = watch.ElapsedMilliseconds;
            // All vendor queries go in one round trip, so the timings below cover the multi-search
            // as a whole.
            MultiSearchResponse multiResponse = ElasticSearchUtility.SendMultiSearchRequest(request);

            long elasticEnd = watch.ElapsedMilliseconds;

            result.AllProductResults = ElasticSearchUtility.DecodeVendorCompressedProductsResults(multiResponse);
            long decodingEnd = watch.ElapsedMilliseconds;
            // Took comes from the merged decoded result, so it reflects whatever the decoder takes
            // from the combined responses.
            result.AllProductsElasticSearchTime = result.AllProductResults.Took;
            result.AllProductsDecodingTime = decodingEnd - elasticEnd;
            result.AllProductsRetrievalTime = (elasticEnd - start) - result.AllProductsElasticSearchTime;
            watch.Stop();
            watch.Reset();
            return result;
        }

        /// <summary>
        /// Retrieves admin category searchinformation
        /// </summary>
        /// <param name="featuredInfo">Holds the feature information</param>
        /// <param name="result">Holds the admin result</param>
        /// <param name="vendors">Holds the vendors</param>
        /// <returns>Admin category search information</returns>
        public AdminCategorySearchInformation GetAdminVendorCompressedCategorySearchFeaturedInfo(CategorySearchFeaturedProductInformation featuredInfo, AdminCategorySearchInformation result, List<int> vendors)
        {
            Stopwatch watch = Stopwatch.StartNew();
            featuredInfo.SearchText = SearchHelper.RemoveSpecialCharacters(featuredInfo.SearchText);
            string addedIndex = $"{featuredInfo.Index}_product".ToLowerInvariant();

            Dictionary<string, ISearchRequest> multiSearchOperation = new Dictionary<string, ISearchRequest>();
            StringBuilder multiSearchQuery = new StringBuilder();
            foreach (int vendor in vendors)
            {
                // The featured query for this vendor is generated right after the filter is set,
                // as in the non-admin version.
                featuredInfo.FilterVendorIds = vendor.ToString(CultureInfo.InvariantCulture);
                var searchRequest = SearchHelper.GetFeaturedProductsExecutionSearchQuery(SearchHelper.GenerateFeaturedProductsSearchQuery(featuredInfo), featuredInfo, addedIndex);
                multiSearchOperation.Add($"{vendor}_query", searchRequest);

                var subSearchRequestNest = SearchHelper.NestQueryToString(searchRequest, _elasticClient);

                multiSearchQuery.Append(ElasticSearchUtility.BuildMultiSearchQuery("{}", subSearchRequestNest));
            }

            // The text form is stored before sending, together with the same header-and-body
            // pairs.
            result.FeaturedProductsSearchQuery = multiSearchQuery.ToString();

            var request = new MultiSearchRequest()
            {
                Operations = multiSearchOperation
            };


            long start = watch.ElapsedMilliseconds;
            // Duplicate vendor IDs would already have made Dictionary.Add throw in the loop above,
            // before this send.
            MultiSearchResponse multiResponse = ElasticSearchUtility.SendMultiSearchRequest(request);

            long elasticEnd = watch.ElapsedMilliseconds;

            result.FeaturedProductsResults = ElasticSearchUtility.DecodeVendorCompressedProductsResults(multiResponse);
            long decodingEnd = watch.ElapsedMilliseconds;
            result.FeaturedProductsElasticSearchTime = result.FeaturedProductsResults.Took;
            result.FeaturedProductsDecodingTime = decodingEnd - elasticEnd;
            result.FeaturedProductsRetrievalTime = (elasticEnd - start) - result.FeaturedProductsElasticSearchTime;
            watch.Stop();
            watch.Reset();
            return result;
        }

        /// <summary>
        /// Retrieves the admin search query and the count for each result from the given site search information
        /// </summary>
        /// <param name="info">Holds the basic information</param>
        /// <returns>Dictionary of ContentType and key-value paired dictionary
        /// The keys are the content Ids, and their values respectively are their search scores
        /// </returns>
        public Dictionary<ContentType, Dictionary<int, double>> GetAdminSiteSearchInfo(SiteSearchInformation info)
        {
            // The cleaned text is written back once here, and the three searches below all reuse
            // it.
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            Dictionary<ContentType, Dictionary<int, double>> result = new Dictionary<ContentType, Dictionary<int, double>>();

            // All three content types are always present in the result, even when their searches
            // find nothing.
            result.Add(ContentType.Article, new Dictionary<int, double>());
            result.Add(ContentType.Product, new Dictionary<int, double>());
            result.Add(ContentType.Category, new Dictionary<int, double>());

            // A content ID that appears twice makes Add throw, and a hit without a score makes
            // Score.Value throw.
            foreach (SiteSearchArticleTypeResultDocument articleResults in this.SearchSiteWideFilteredArticlesWithGroup(info).ArticleTypes)
            {
                foreach (SiteSearchCommonResultDocument item in articleResults.Articles)
                {
                    result[ContentType.Article].Add(item.Id, item.Score.Value);
                }
            }

            foreach (SiteSearchCommonResultDocument item in this.SearchSiteWideFilteredProducts(info).Products)
            {
                result[ContentType.Product].Add(item.Id, item.Score.Value);
            }

            // The category loop must stay last. It changes Size and CategoryIds on the shared
            // search information, which would otherwise narrow the article and product searches
            // above.
            foreach (SiteSearchCommonResultDocument item in this.SearchSiteWideFilteredCategories(info).Categories)
            {
                // A size of 1 fetches only the best-scoring product in the category. That
                // product's score becomes the category's score.
                info.Size = 1;
                info.CategoryIds = item.Id.ToString(CultureInfo.InvariantCulture);
                // This indexes the first product directly, so it throws if the category search
                // returns no products. The Size and CategoryIds changes also stay on the caller's
                // object.
                SiteSearchCommonResultDocument product = this.SearchSiteWideFilteredProducts(info).Products[0];

                result[ContentType.Category].Add(item.Id, product.Score.Value);
            }

            return result;
        }

        /// <summary>
        /// Based on the number of results, retrieves the valid search option and vendor values for the given progressive filter information
        /// </summary>
        /// <param name="filters">Holds the progressive filter information list</param>
        /// <returns>Progressive filter information with the valid values</returns>
        public List<ProgressiveFilterInformation> GetValidSearchOptionAndVendorValues(List<ProgressiveFilterInformation> filters)
        {
            // An empty list is returned unchanged, and no request is sent.
            if (filters.Count > 0)
            {
                // The index comes from the first filter only. All filters are expected to share
                // the same site index.
                string addedIndex = $"{filters[0].SearchInfo.Index}_product".ToLowerInvariant();
                Dictionary<string, ISearchRequest> multiSearchOperation = new Dictionary<string, ISearchRequest>();
                foreach (ProgressiveFilterInformation item in filters)
                {
                    var request = SearchHelper.GetValidSearchOptionAndVendorValuesExecutionSearchQuery(SearchHelper.GenerateCategorySearchQuery(item.SearchInfo), item, addedIndex);
                    // One sub-search is made per facet, keyed "{FacetName}_query". Two filters
                    // with the same facet name make Dictionary.Add throw.
                    multiSearchOperation.Add($"{item.FacetName}_query", request);
                }

                var requestCategoryTerms = new MultiSearchRequest()
                {
                    Operations = multiSearchOperation
                };

                MultiSearchProgressiveFilterDocument multiResponse = ElasticSearchUtility.DecodeValidSearchOptionAndVendorValues(ElasticSearchUtility.SendMultiSearchRequest(requestCategoryTerms), filters);

                Dictionary<string, ProgressiveFilterHitDocument> aggregations = new Dictionary<string, ProgressiveFilterHitDocument>();
                // Aggregations from all sub-responses are merged into one map keyed by name. The
                // same name arriving from two responses makes Add throw.
                foreach (CategoryTermsAggregationResultDocument categoryTermsResponse in multiResponse.Responses) //// Get category terms
                {
                    // Responses that have no aggregations are skipped.
                    if (categoryTermsResponse.Aggregations != null)
                    {
                        foreach (KeyValuePair<string, ProgressiveFilterHitDocument> aggregation in categoryTermsResponse.Aggregations)
                        {
                            aggregations.Add(aggregation.Key, aggregation.Value);
                        }
                    }
                }

                foreach (ProgressiveFilterInformation item in filters)
                {
                    // A facet with no aggregation keeps its existing ValidContents.
                    if (aggregations.ContainsKey(item.FacetName))
                    {
                        foreach (AggregationBucketDocument attribute in aggregations[item.FacetName].Buckets)
                        {
                            // Each bucket term is recorded with its document count. ValidContents
                            // must not already hold the term, because Add throws on a duplicate.
                            item.ValidContents.Add(attribute.Term, attribute.Count);
                        }
                    }
                }
            }

            return filters;
        }

        /// <summary>
        /// Retrieves filtered category products
        /// </summary>
        /// <param name="info">Holds the search information</param>
        /// <returns>Filtered category product result model</returns>
        public int GetFilteredCategoryProductsCount(CategorySearchInformation info)
        {
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            string addedIndex = $"{info.Index}_product".ToLowerInvariant();

            QueryBase query = SearchHelper.GenerateCategorySearchQuery(info);
            // A count request carries only the query. Paging, sorting and aggregations do not
            // affect the total.
            CountRequest request = new CountRequest(addedIndex)
            {
                Query = query
            };

            return ElasticSearchUtility.DecodeFilteredCategoryProductsCount(ElasticSearchUtility.SendCountRequest(request));
        }

        /// <summary>
        /// Retrieves site wide forum threads
        /// </summary>
        /// <param name="info">Holds the search information</param>
        /// <returns>Site wide filtered forum thread result model</returns>
        public SiteSearchForumThreadResultDocument SearchSiteWideFilteredForumThreads(SiteSearchInformation info)
        {
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            // The lowercase step turns "_forumThread" into "_forumthread". For example, "Site3"
            // gives "site3_forumthread".
            string addedIndex = $"{info.Index}_forumThread".ToLowerInvariant();

            return ElasticSearchUtility.DecodeSiteWideFilteredForumThreadResults(ElasticSearchUtility.SendSearchRequestDynamic(SearchHelper.GetFilteredForumSearchExecutionSearchQuery(SearchHelper.GenerateSiteWideForumThreadSearchQuery(info), info, addedIndex)));
        }

        /// <summary>
        /// Retrieves articles based on the parameter for the Article List
        /// </summary>
        /// <param name="parameter">Holds the necessary search parameter</param>
        /// <returns>General article result document</returns>
        public GeneralArticleResultDocument SearchArticlesForArticleList(ArticleListQueryParameter parameter)
        {
            parameter.SearchText = SearchHelper.RemoveSpecialCharacters(parameter.SearchText);
            // Article list indices come from the site ID rather than an Index field. For example,
            // a site ID of 7 gives "7_article".
            string addedIndex = $"{parameter.SiteId}_article".ToLowerInvariant();

            return ElasticSearchUtility.DecodeArticleSearchArticleResults(ElasticSearchUtility.SendSearchRequestDynamic(SearchHelper.GetFilteredArticleSearchExecutionQuery(SearchHelper.GenerateArticleSearchQuery(parameter), parameter, addedIndex)));
        }

        /// <summary>
        /// Retrieves articles based on the parameter for the Article List
        /// </summary>
        /// <param name="siteId">Holds the ID of the site</param>
        /// <param name="articleIds">Holds the list of IDs of articles</param>
        /// <param name="customPropertyIds">Holds the list of Custom Properties that to be included in the result</param>
        /// <returns>General article result document</returns>
        public GeneralArticleResultDocument SearchCustomPropertiesForArticleList(int siteId, string articleIds, List<int> customPropertyIds)
        {
            // The article IDs are passed on as a single string, and the text is not cleaned here
            // because there is no search text.
            string addedIndex = $"{siteId}_article".ToLowerInvariant();
            return ElasticSearchUtility.DecodeArticleSearchArticleResults(ElasticSearchUtility.SendSearchRequestDynamic(SearchHelper.GetFilteredCustomPropertiesExecutionQuery(SearchHelper.GenerateCustomPropertySearchQuery(articleIds, customPropertyIds), addedIndex)));
        }

        /// <summary>
        /// Retrieves the article section based on given id
        /// </summary>
        /// <param name="siteId">Holds the ID of the site</param>
        /// <param name="articleSectionId">Holds the ID of the article section</param>
        /// <returns>General article result document</returns>
        public GeneralArticleResultDocument GetArticleSection(int siteId, int articleSectionId)
        {
            string addedIndex = $"{siteId}_article".ToLowerInvariant();

            return ElasticSearchUtility.DecodeArticleSearchArticleResults(ElasticSearchUtility.SendSearchRequestDynamic(SearchHelper.GetFilteredSectionExecutionQuery(SearchHelper.GenerateSectionSearchQuery(articleSectionId), addedIndex)));
        }

        /// <summary>
        /// Retrieves the authors information based on the given author ids
        /// </summary>
        /// <param name="siteId">Holds the ID of the site</param>
        /// <param name="articleIds">Holds the IDs of articles</param>
        /// <returns>General article result document with author information</returns>
        public GeneralArticleResultDocument GetAuthorInformation(int siteId, string articleIds)
        {
            string addedIndex = $"{siteId}_article".ToLowerInvariant();

            // The request size is the number of comma-separated IDs. For example, "4,7,9" gives 3.
            // An empty string still splits into one element, giving 1.
            return ElasticSearchUtility.DecodeArticleSearchArticleResults(ElasticSearchUtility.SendSearchRequestDynamic(SearchHelper.GetFilteredAuthorExecutionQuery(SearchHelper.GenerateAuthorSearchQuery(articleIds), articleIds.Split(',').Length, addedIndex)));
        }

        /// <summary>
        /// Retrieves the article list if some of the products are parents
        /// </summary>
        /// <param name="siteId">Holds the site identifier</param>
        /// <param name="articleTypeId">Holds the article type identifier</param>
        /// <param name="productId">Holds the product identifier</param>
        /// <returns>Article result document</returns>
        public GeneralArticleResultDocument GetArticlesByProductId(int siteId, int articleTypeId, int productId)
        {
            string addedIndex = $"{siteId}_article".ToLowerInvariant();

            return ElasticSearchUtility.DecodeArticleSearchArticleResults(ElasticSearchUtility.SendSearchRequestDynamic(SearchHelper.GetFilteredProductArticleSearchExecutionQuery(SearchHelper.GenerateProductArticleSearchQuery(articleTypeId, productId), addedIndex)));
        }

        /// <summary>
        /// Retrieves filtered site wide all content
        /// </summary>
        /// <param name="info">Holds the search information</param>
        /// <returns>Site wide filtered all results document</returns>
        public SiteSearchAllResultsListDocument SearchSiteWideFilteredAllContent(SiteSearchInformation info)
        {
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            string productIndex = $"{info.Index}_product".ToLowerInvariant();
            string articleIndex = $"{info.Index}_article".ToLowerInvariant();
            string vendorIndex = $"{info.Index}_vendor".ToLowerInvariant();
            // The three indices are joined with commas so that one request searches all of them.
            // For example, "s1_product,s1_article,s1_vendor".
            string addedIndex = string.Join(",", productIndex, articleIndex, vendorIndex);

            return ElasticSearchUtility.DecodeSiteWideFilteredAllContentResults(ElasticSearchUtility.SendSearchRequestDynamic(SearchHelper.GetFilteredAllContentExecutionSearchQuery(SearchHelper.GenerateSiteWideAllContentSearchQuery(info), info, addedIndex)));
        }

        /// <summary>
        /// Retrieves site wide filtered categories with score
        /// </summary>
        /// <param name="info">Holds the search information</param>
        /// <returns>Site wide filtered category result model</returns>
        public SiteSearchCategoryResultDocument SearchSiteWideFilteredCategoriesWithScore(SiteSearchInformation info)
        {
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            string addedIndex = $"{info.Index}_product".ToLowerInvariant();

            // This searches the same product index as the category search above but decodes with
            // scores kept.
            return ElasticSearchUtility.DecodeSiteWideFilteredCategoryWithScore(ElasticSearchUtility.SendProductSearchRequest(SearchHelper.GetFilteredCategoryExecutionSearchQuery(SearchHelper.GenerateSiteWideProductSearchQuery(info), info, addedIndex)));
        }

        #region Wildcard Query

        /// <summary>
        /// Retrieves site wide filtered products
        /// </summary>
        /// <param name="info">Holds the search information</param>
        /// <returns>Site wide filtered product result model</returns>
        public SiteSearchProductResultDocument SearchSiteWideProductsWithWildcard(SiteSearchInformation info)
        {
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            string addedIndex = $"{info.Index}_product".ToLowerInvariant();

            // The query builder here is the wildcard one. The execution wrapper and decoder are
            // the same as for the filtered product search.
            return ElasticSearchUtility.DecodeSiteWideFilteredProductResults(ElasticSearchUtility.SendProductSearchRequest(SearchHelper.GetFilteredProductExecutionSearchQuery(SearchHelper.GenerateSiteWideSearchQueryWithWildcard(info), info, addedIndex)));
        }

        /// <summary>
        /// Retrieves site wide filtered categories
        /// </summary>
        /// <param name="info">Holds the search information</param>
        /// <returns>Site wide filtered category result model</returns>
        public SiteSearchCategoryResultDocument SearchSiteWideCategoriesWithWildcard(SiteSearchInformation info)
        {
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            string addedIndex = $"{info.Index}_product".ToLowerInvariant();

            // These are category results from the product index, built with the wildcard query.
            return ElasticSearchUtility.DecodeSiteWideFilteredCategoryWithScore(ElasticSearchUtility.SendProductSearchRequest(SearchHelper.GetFilteredCategoryExecutionSearchQuery(SearchHelper.GenerateSiteWideSearchQueryWithWildcard(info), info, addedIndex)));
        }

        /// <summary>
        /// Retrieves site wide filtered articles
        /// </summary>
        /// <param name="info">Holds the search information</param>
        /// <returns>Site wide filtered article result model</returns>
        public List<SiteSearchCommonResultDocument> SearchSiteWideArticlesWithWildcard(SiteSearchInformation info)
        {
            info.SearchText = SearchHelper.RemoveSpecialCharacters(info.SearchText);
            string addedIndex = $"{info.Index}_article".ToLowerInvariant();

            // This is the article search with the wildcard query and the flat list decoding.
            ISearchResponse<ArticleResponseModel> response = ElasticSearchUtility.SendArticleSearchRequest(SearchHelper.GetFilteredArticleExecutionSearchQuery(SearchHelper.GenerateSiteWideSearchQueryWithWildcard(info), info, addedIndex));
            return ElasticSearchUtility.DecodeSiteWideFilteredArticleResults(response);
        }

        #endregion

        /// <summary>
        /// Returns a comma separated string containing a given field values from a list of objects.
        /// </summary>
        public static string GetCommaSeparatedString<T>(IEnumerable<T> list, Func<T, object> selector)
        {
            StringBuilder result = new StringBuilder();

            foreach (T item in list)
            {
                result.Append(selector(item));
                // A comma follows every item, and the last one is removed below. For example, [3,
                // 8] builds "3,8," and returns "3,8".
                result.Append(",");
            }

            // The guard avoids removing from an empty builder when the list had no items.
            if (result.Length > 0)
            {
                result.Remove(result.Length - 1, 1);
            }

            return result.ToString();
        }
    }
}
