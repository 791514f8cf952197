/*
 * Builds NEST filter, query and search-request objects for the product, article, vendor, category,
 * forum and mixed-content searches run against Elasticsearch. Callers work in two steps. A
 * Generate… method turns a search-information or parameter object into a scoring query: AND/OR
 * term filters, a relevancy query (multi-match, query-string or constant-score) and, for most
 * product queries, a function-score script. That query is then passed to a
 * Get…ExecutionSearchQuery method, which adds the index, paging, sort list, returned source
 * fields, aggregations and script fields. Sort lists are always produced by GetSortingString from
 * position-keyed field/direction pairs. The class keeps no state besides one shared field array,
 * but a few methods write back into the objects they receive.
 */
using Nest;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using VerticalPlatform.Elastic.Core.Data.Collections;
using VerticalPlatform.Elastic.Core.Data.CompositeEntities;
using VerticalPlatform.Elastic.Core.Data.Entities;
using VerticalPlatform.Elastic.Core.Enums;
using VerticalPlatform.Elastic.Core.QueryBuilders.Parameter;
using ValmeDex.ElasticSearch.NEST.QueryBuilders.Aggregation;
using ValmeDex.ElasticSearch.NEST.QueryBuilders.Filter;
using ValmeDex.ElasticSearch.NEST.QueryBuilders.Query;
using SortOrder = VerticalPlatform.Elastic.Core.Enums.SortOrder;

namespace ValmeDex.ElasticSearch.NEST.Helpers
{
    /// <summary>
    /// Static helper holding only the shared multi-match field array below. Most methods create new
    /// builder objects on every call. GenerateExclusiveFilter and GenerateCustomFilter instead add
    /// to and return the filter they are given, so the caller decides which AND or OR group
    /// receives their filters.
    /// </summary>
    public static class SearchHelper
    {
        #region Search Query Generator

        /// <summary>
        /// Default fields for the multi-match relevancy queries. Every multi-match built here
        /// passes this same array instance, except the all-content search, which uses its own array
        /// holding "_all" alone. Because the field is not readonly and its contents can be changed,
        /// any change would affect every one of those queries at once.
        /// </summary>
        private static string[] _multiMatchFields = { "_all", "catalog" };

        #region Product Relevancy Query

        /// <summary>
        /// Generates the category search query.
        /// </summary>
        /// <param name="info">The inf.</param>
        /// <returns></returns>
        public static QueryBase GenerateCategorySearchQuery(CategorySearchInformation info)
        {
            // Every filter in this AND group must match. The category filter is added first and
            // unconditionally, so each result has to belong to info.Category; the filters that
            // follow only narrow that set further.
            AndFilter combinedFilters = new AndFilter();

            combinedFilters.Filters.Add(GetCategoryFilter(info.Category.Id));

            // Created here, but filled only on the text-plus-aspects path further down. There it
            // collects the per-aspect filters, so a document that matches any one aspect passes
            // this group.
            OrFilter innerProductFilters = new OrFilter();
            if (info.EnableShowInMatrixFilter)
            {
                combinedFilters.Filters.Add(GetShowInMatrixFilter());
            }

            // Search options are grouped by search group inside GetSearchOptionsFilter: options
            // are ORed within a group and the groups are ANDed together.
            if (info.SearchOptions.Count > 0)
            {
                combinedFilters.Filters.Add(GetSearchOptionsFilter(info.SearchOptions));
            }

            // FilterVendorIds is a comma-separated list matched against manufacturer_id. Empty
            // pieces, such as the one after a trailing comma, are skipped by the filter builder.
            if (!string.IsNullOrEmpty(info.FilterVendorIds))
            {
                combinedFilters.Filters.Add(GetProductVendorsFilter(info.FilterVendorIds));
            }

            // The country restriction is optional here, unlike the site-wide searches, which
            // always read Country.Id. With no country, products from every country can match.
            if (info.Country != null)
            {
                combinedFilters.Filters.Add(GetGeoLocationFilter(info.Country.Id));
            }

            // Rank is matched exactly, as a single term.
            if (info.Rank.HasValue)
            {
                combinedFilters.Filters.Add(GetRankFilter(info.Rank.Value));
            }

            // The discard list is wrapped in a NOT filter, so any product whose content_id is in
            // the comma-separated list is excluded even if every other filter matches.
            if (!string.IsNullOrEmpty(info.DiscardProductIds))
            {
                combinedFilters.Filters.Add(GetDiscardProductFilter(info.DiscardProductIds));
            }

            QueryBase containerQuery = null;
            // Without search text there is no relevancy to compute, so the else branch scores all
            // filtered documents equally. With text, a filtered query pairs a scoring query with
            // the combined filters.
            if (!string.IsNullOrEmpty(info.SearchText))
            {
                FilteredQueryBuilder filteredQueryBuilder = new FilteredQueryBuilder();

                if (info.AspectContents.Count > 0)
                {
                    // The escaped text is written back to info.SearchText, so the caller's object
                    // holds the escaped form afterwards. Calling again with the same object
                    // escapes a second time: "+" first becomes two backslashes and a plus, then
                    // four backslashes and a plus.
                    info.SearchText = EscapeCommandCharacters(info.SearchText);

                    // All specification-aspect contents go into one filter, which matches the text
                    // against search-enabled spec values whose spec type is in the aspect ids.
                    if (info.AspectContents.Any(ac => ac.ContentType == ContentType.SpecificationAspect))
                    {
                        innerProductFilters.Filters.Add(GetSpecificationAspectFilter(info.AspectContents, info.SearchText));
                    }

                    // All search-group-aspect contents likewise become one filter, matching the
                    // text against option names within the listed search groups.
                    if (info.AspectContents.Any(ac => ac.ContentType == ContentType.SearchGroupAspect))
                    {
                        innerProductFilters.Filters.Add(GetSearchGroupAspectFilter(info.AspectContents, info.SearchText));
                    }

                    // Product aspects give one match filter per aspect field, such as name or
                    // catalog. AddRange puts them side by side in the OR group rather than nesting
                    // them.
                    if (info.AspectContents.Any(ac => ac.ContentType == ContentType.ProductAspect))
                    {
                        innerProductFilters.Filters.AddRange(GetProductAspectFilter(info.AspectContents, info.SearchText));
                    }

                    // The OR group is only attached when it has children. Aspect contents of other
                    // types, such as a lone CategoryAspect, add nothing above, and in that case no
                    // empty OR group joins the AND.
                    if (innerProductFilters.Filters.Any())
                    {
                        combinedFilters.Filters.Add(innerProductFilters);
                    }

                    // With aspects present, relevancy comes from a query-string query over the
                    // aspect-derived field list, with a default AND operator, using the escaped
                    // text.
                    filteredQueryBuilder.SearchQuery = GetRelevancyQuery(info.SearchText, info.AspectContents);
                }
                else
                {
                    // Without aspects the raw, unescaped text is used in a best-fields multi-match
                    // with the AND operator. Every term must then appear within a single one of
                    // the fields "_all" or "catalog".
                    filteredQueryBuilder.SearchQuery = GetRelevancyMultiMatchQuery(info.SearchText, _multiMatchFields, Operator.And, TextQueryType.BestFields);
                }

                // The filter decides which documents qualify, and the search query decides how
                // they rank.
                filteredQueryBuilder.SearchFilter = combinedFilters.GetContainer();
                containerQuery = filteredQueryBuilder.GetQuery();
            }
            else
            {
                // Every document passing the filter gets the same score. If scripts are enabled,
                // the _score seen by the function-score script below is that constant.
                containerQuery = new ConstantScoreQuery()
                {
                    Filter = combinedFilters.GetContainer()
                };
            }

            QueryBase executionQuery = null;
            // DisableScripts returns the filtered or constant-score query as is, so results are
            // ranked by text relevancy alone, without rank_weight, completeness or business_value.
            if (info.DisableScripts)
            {
                executionQuery = containerQuery;
            }
            else
            {
                FunctionScoreQueryBuilder functionScoreQueryBuilder = new FunctionScoreQueryBuilder();
                functionScoreQueryBuilder.Query = containerQuery;
                // In Replace mode the script's result becomes the document's final score instead
                // of being combined with the query score.
                functionScoreQueryBuilder.BoostMode = FunctionBoostMode.Replace;

                #region Script

                var score = "_score";
                var rankWeight = "doc['rank_weight'].value";
                var completeness = "doc['completeness'].value";
                // The multipliers are pasted into the script text in the invariant culture, so
                // the decimal separator is always a point.
                string completenessMultiplier = info.CompletenessMultiplier.ToString(CultureInfo.InvariantCulture);
                string businessValue = "doc['business_value'].value";
                string businessValueMultiplier = info.BusinessValueMultiplier.ToString(CultureInfo.InvariantCulture);

                // Worked example: _score 2, rank_weight 0.5, completeness 80, completeness
                // multiplier 1, business_value 50, business-value multiplier 2 gives 2 + 1 + 1.6 +
                // 2 = 6.6. With the constant-score path and a score of 1, the same document would
                // get 1 + 0.5 + 0.8 + 1 = 3.3.
                functionScoreQueryBuilder.Script = $"{score} + ({score} * {rankWeight}) + (0.01 * {score} * {completeness} * {completenessMultiplier}) + (0.01 * {score} * {businessValue} * {businessValueMultiplier})";

                #endregion

                executionQuery = functionScoreQueryBuilder.GetFunctionScoreQuery();
            }

            return executionQuery;
        }

        /// <summary>
        /// Gets the product ids execution search query.
        /// </summary>
        /// <param name="basicSearchQuery">The basic search query.</param>
        /// <param name="info">The information.</param>
        /// <param name="indexName">Name of the index.</param>
        /// <returns></returns>
        public static SearchRequest GetProductIdsExecutionSearchQuery(QueryContainer basicSearchQuery, CategorySearchInformation info, string indexName)
        {
            // Sort entries are keyed by position because GetSortingString reads keys 0, 1, 2 and
            // so on in order. Using sortQuery.Count as the next key keeps those keys contiguous
            // from zero.
            Dictionary<int, KeyValuePair<string, string>> sortQuery = new Dictionary<int, KeyValuePair<string, string>>();

            string sortField = string.Empty;
            if (!string.IsNullOrEmpty(info.SortBy))
            {
                // The SortBy comparison is case-insensitive. A value outside these four cases
                // leaves sortField empty, and only the three default sorts are applied.
                switch (info.SortBy.ToLowerInvariant())
                {
                    case "specification":
                        // Sorting by specification uses the untouched spec value from either the
                        // search-enabled or the search-disabled spec list, depending on
                        // SortBySearchEnabledSpec.
                        if (info.SortBySearchEnabledSpec)
                        {
                            sortField = "specifications.search_enabled_specs.spec_value.untouched";
                        }
                        else
                        {
                            sortField = "specifications.search_disabled_specs.spec_value.untouched";
                        }

                        break;                    
                    case "price":
                        sortField = "usd_price";
                        break;
                    case "product":
                        sortField = "name.untouched";
                        break;
                    case "vendor":
                        sortField = "manufacturer_name.keyword";
                        break;
                }
            }

            // The user's chosen sort, when present, gets key 0 and so takes precedence. The
            // relevancy and name tie-breakers follow it. Example: SortBy "Price" with SortOrder
            // "asc" yields usd_price ascending (missing prices last), then _score descending,
            // manufacturer name ascending and product name ascending.
            if (!string.IsNullOrEmpty(sortField))
            {
                sortQuery.Add(sortQuery.Count, new KeyValuePair<string, string>(sortField, info.SortOrder));
            }

            sortQuery.Add(sortQuery.Count, new KeyValuePair<string, string>("_score", "desc"));
            sortQuery.Add(sortQuery.Count, new KeyValuePair<string, string>("manufacturer_name.keyword", "asc"));
            sortQuery.Add(sortQuery.Count, new KeyValuePair<string, string>("name.untouched", "asc"));

            AggregationDictionary aggregations = new AggregationDictionary();

            // This aggregation collects up to 5000 distinct content_id values across every
            // matching product, independent of the From/Size page, so the caller can see more than
            // one page of ids.
            if (info.IncludeTotalProductData)
            {
                TermsAggregationBuilder productIds = new TermsAggregationBuilder();
                productIds.Name = "productids";
                productIds.TermField = "content_id";
                productIds.Size = 5000;
                productIds.SortOrder = Nest.SortOrder.Descending;
                aggregations.Add("productids", productIds.GetContainer());
            }

            // Distinct manufacturer ids of all matches, capped at 1000 buckets.
            if (info.RetrieveUniqueVendors)
            {
                TermsAggregationBuilder vendors = new TermsAggregationBuilder();
                vendors.Name = "vendors";
                vendors.TermField = "manufacturer_id";
                vendors.Size = 1000;
                vendors.SortOrder = Nest.SortOrder.Descending;
                aggregations.Add("vendors", vendors.GetContainer());
            }

            SearchRequest executionRequest = new(indexName);
            // TrackTotalHits asks for an exact total hit count rather than a capped estimate.
            executionRequest.TrackTotalHits = true;           
            executionRequest.From = info.From;
            executionRequest.Size = info.Size;
            executionRequest.Query = basicSearchQuery;
            executionRequest.Sort = GetSortingString(sortQuery);
            // Only content_id is returned from each hit's source, so this request yields ordered
            // ids plus aggregations and not full product documents.
            executionRequest.Source = new SourceFilter
            {
                Includes = new[]
                {
                    "content_id"
                }
            };

            // Aggregations are attached only when at least one was requested, which keeps an empty
            // aggregation block out of the request.
            if (aggregations.Count() > 0)
            {
                executionRequest.Aggregations = aggregations;
            }

            return executionRequest;
        }

        /// <summary>
        /// Generates the featured products search query.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <returns></returns>
        public static QueryBase GenerateFeaturedProductsSearchQuery(CategorySearchFeaturedProductInformation info)
        {
            // This builds the same kind of query as GenerateCategorySearchQuery but adds the
            // featured filter and leaves out the rank and discard filters. Its text, aspect and
            // script handling follows the same steps, including writing the escaped text back into
            // info.
            AndFilter combinedFilters = new AndFilter();
            OrFilter innerProductFilters = new OrFilter();

            combinedFilters.Filters.Add(GetCategoryFilter(info.Category.Id));
            // Restricts results to products whose rank is 3 or 4; see GetFeaturedFilter.
            combinedFilters.Filters.Add(GetFeaturedFilter());

            if (info.EnableShowInMatrixFilter)
            {
                combinedFilters.Filters.Add(GetShowInMatrixFilter());
            }

            if (info.SearchOptions.Count > 0)
            {
                combinedFilters.Filters.Add(GetSearchOptionsFilter(info.SearchOptions));
            }

            if (!string.IsNullOrEmpty(info.FilterVendorIds))
            {
                combinedFilters.Filters.Add(GetProductVendorsFilter(info.FilterVendorIds));
            }

            if (info.Country != null)
            {
                combinedFilters.Filters.Add(GetGeoLocationFilter(info.Country.Id));
            }

            QueryBase containerQuery = null;
            if (!string.IsNullOrEmpty(info.SearchText))
            {
                FilteredQueryBuilder filteredQueryBuilder = new FilteredQueryBuilder();

                if (info.AspectContents.Count > 0)
                {
                    // As in the category query, this escaping overwrites info.SearchText on the
                    // caller's object.
                    info.SearchText = EscapeCommandCharacters(info.SearchText);

                    if (info.AspectContents.Any(content => content.ContentType == ContentType.SpecificationAspect))
                    {
                        innerProductFilters.Filters.Add(GetSpecificationAspectFilter(info.AspectContents, info.SearchText));
                    }

                    if (info.AspectContents.Any(content => content.ContentType == ContentType.SearchGroupAspect))
                    {
                        innerProductFilters.Filters.Add(GetSearchGroupAspectFilter(info.AspectContents, info.SearchText));
                    }

                    if (info.AspectContents.Any(content => content.ContentType == ContentType.ProductAspect))
                    {
                        innerProductFilters.Filters.AddRange(GetProductAspectFilter(info.AspectContents, info.SearchText));
                    }

                    if (innerProductFilters.Filters.Any())
                    {
                        combinedFilters.Filters.Add(innerProductFilters);
                    }

                    filteredQueryBuilder.SearchQuery = GetRelevancyQuery(info.SearchText, info.AspectContents);
                }
                else
                {
                    filteredQueryBuilder.SearchQuery = GetRelevancyMultiMatchQuery(info.SearchText, _multiMatchFields, Operator.And, TextQueryType.BestFields);
                }

                filteredQueryBuilder.SearchFilter = combinedFilters.GetContainer();
                containerQuery = filteredQueryBuilder.GetQuery();
            }
            else
            {
                containerQuery = new ConstantScoreQuery()
                {
                    Filter = combinedFilters.GetContainer()
                };
            }

            QueryBase executionQuery = null;
            if (info.DisableScripts)
            {
                executionQuery = containerQuery;
            }
            else
            {
                FunctionScoreQueryBuilder functionScoreQueryBuilder = new FunctionScoreQueryBuilder();
                functionScoreQueryBuilder.Query = containerQuery;
                functionScoreQueryBuilder.BoostMode = FunctionBoostMode.Replace;

                var score = "_score";
                var rankWeight = "doc['rank_weight'].value";
                var completeness = "doc['completeness'].value";
                string completenessMultiplier = info.CompletenessMultiplier.ToString(CultureInfo.InvariantCulture);
                string businessValue = "doc['business_value'].value";
                string businessValueMultiplier = info.BusinessValueMultiplier.ToString(CultureInfo.InvariantCulture);

                // This is the same scoring formula as the category search, applied to featured
                // products, and the multipliers come from the featured-product information object.
                functionScoreQueryBuilder.Script = $"{score} + ({score} * {rankWeight}) + (0.01 * {score} * {completeness} * {completenessMultiplier}) + (0.01 * {score} * {businessValue} * {businessValueMultiplier})";

                executionQuery = functionScoreQueryBuilder.GetFunctionScoreQuery();
            }

            return executionQuery;
        }

        /// <summary>
        /// Generates the child products search query.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <returns></returns>
        public static QueryBase GenerateChildProductsSearchQuery(CategorySearchInformation info)
        {
            FilteredQueryBuilder filteredQueryBuilder = new FilteredQueryBuilder();
            // SearchText is used as is, with no escaping and no empty check, and the query is
            // scored without a function-score script.
            filteredQueryBuilder.SearchQuery = GetRelevancyMultiMatchQuery(info.SearchText, _multiMatchFields, Operator.And, TextQueryType.BestFields);

            TermsFilter childProductsFilter = new TermsFilter();
            childProductsFilter.Field = "content_id";
            childProductsFilter.SearchTexts = new StringCollection();

            // ChildProductIds is split on commas and empty pieces are skipped, so "5,,7," yields 5
            // and 7. Pieces are not trimmed, so "5, 7" gives "5" and " 7".
            var childProductIds = info.ChildProductIds.Split(',');
            foreach (var childProductId in childProductIds)
            {
                if (!string.IsNullOrEmpty(childProductId))
                {
                    childProductsFilter.SearchTexts.Add(childProductId);
                }
            }

            filteredQueryBuilder.SearchFilter = childProductsFilter.GetContainer();

            return filteredQueryBuilder.GetQuery();
        }

        /// <summary>
        /// Serializes the search request, or a query part of one, to indented JSON.
        /// </summary>
        /// <param name="nestQuery">The search request or query.</param>
        /// <param name="elasticSearchClient">The client whose serializer is used.</param>
        /// <returns></returns>
        public static string NestQueryToString<T>(this T nestQuery, ElasticClient elasticSearchClient) where T : class
        {
            // An extension method usable on a SearchRequest or any query object. It uses the
            // client's own request/response serializer, so the indented JSON matches what that
            // client sends.
            return Elasticsearch.Net.ElasticsearchSerializerExtensions.SerializeToString(elasticSearchClient.RequestResponseSerializer, nestQuery, Elasticsearch.Net.SerializationFormatting.Indented);
        }

        public static SearchRequest GetSqlFeaturedProductsExecutionSearchQuery(QueryContainer basicSearchQuery, CategorySearchFeaturedProductInformation info, string indexName)
        {
            Dictionary<int, KeyValuePair<string, string>> sortQuery = new Dictionary<int, KeyValuePair<string, string>>();
            // Fixed sort keys 0 to 3: search_rank descending comes first, and relevancy and names
            // only break ties within the same search_rank. No size or source filter is set, so
            // hits carry their full source.
            sortQuery.Add(0, new KeyValuePair<string, string>("search_rank", "desc"));
            sortQuery.Add(1, new KeyValuePair<string, string>("_score", "desc"));
            sortQuery.Add(2, new KeyValuePair<string, string>("manufacturer_name.keyword", "asc"));
            sortQuery.Add(3, new KeyValuePair<string, string>("name.untouched", "asc"));

            SearchRequest executionSearchRequest = new(indexName);
            executionSearchRequest.TrackTotalHits = true;
            executionSearchRequest.Query = basicSearchQuery;
            executionSearchRequest.Sort = GetSortingString(sortQuery);
            return executionSearchRequest;
        }

        public static SearchRequest GetUniqueVendorExecutionSearchQuery(QueryContainer basicSearchQuery, CategorySearchInformation info, string indexName)
        {
            AggregationDictionary aggregations = new AggregationDictionary();

            TermsAggregationBuilder vendors = new TermsAggregationBuilder();
            vendors.Name = "vendors";
            vendors.TermField = "manufacturer_id";

            // A Size of 0 leaves the bucket count to the aggregation builder. Any other value caps
            // the number of distinct vendors returned.
            if (info.Size != 0)
            {
                vendors.Size = info.Size;
            }

            vendors.SortOrder = Nest.SortOrder.Descending;

            aggregations.Add("vendors", vendors.GetContainer());

            SearchRequest executionRequest = new(indexName);
            executionRequest.Aggregations = aggregations;
            executionRequest.Query = basicSearchQuery;
            return executionRequest;
        }

        public static SearchRequest GetCompressedVendorExecutionSearchQuery(QueryContainer basicSearchQuery, CategorySearchInformation info, int resultsCount, string indexName)
        {
            AggregationDictionary aggregations = new AggregationDictionary();

            TermsAggregationBuilder vendors = new TermsAggregationBuilder();
            vendors.Name = "vendors";
            vendors.TermField = "manufacturer_id";

            // A resultsCount of 0 leaves the bucket size at the builder's setting. Otherwise it
            // caps how many vendors come back.
            if (resultsCount != 0)
            {
                vendors.Size = resultsCount;
            }

            vendors.SortOrder = Nest.SortOrder.Descending;
            // Buckets are ordered by the max of the vendor_stats sub-aggregation, which is the
            // highest _score among each vendor's matches. The vendor with the single best-scoring
            // product comes first, not the one with the most products.
            vendors.SortBy = "vendor_stats.max";
            vendors.Aggregation = new AggregationDictionary();

            StatsAggregationBuilder statsAggBuilder = new StatsAggregationBuilder();
            statsAggBuilder.Name = "vendor_stats";
            statsAggBuilder.Script = new InlineScript("_score");
            vendors.Aggregation.Add("vendor_stats", statsAggBuilder.GetContainer());

            aggregations.Add("vendors", vendors.GetContainer());

            TermsAggregationBuilder reviews = new TermsAggregationBuilder();
            reviews.Name = "reviews";
            reviews.TermField = "reviews";
            // A terms aggregation over the reviews field with up to 300000 buckets, so the
            // distinct review values of the whole result set can be returned.
            reviews.Size = 300000;
            reviews.SortOrder = Nest.SortOrder.Descending;

            aggregations.Add(reviews.Name, reviews.GetContainer());

            SearchRequest executionRequest = new(indexName);
            // From 0 and Size 0 make the request return no hits, only the aggregations and the hit
            // count.
            executionRequest.From = 0;
            executionRequest.Size = 0;
            executionRequest.Query = basicSearchQuery;
            executionRequest.Aggregations = aggregations;
            return executionRequest;
        }       

        public static SearchRequest GetFeaturedCompressedVendorExecutionSearchQuery(QueryContainer basicSearchQuery, CategorySearchFeaturedProductInformation info, int resultsCount, string indexName)
        {
            AggregationDictionary aggregations = new AggregationDictionary();

            TermsAggregationBuilder vendors = new TermsAggregationBuilder();
            vendors.Name = "vendors";
            vendors.TermField = "manufacturer_id";

            if (resultsCount != 0)
            {
                vendors.Size = resultsCount;
            }

            vendors.SortOrder = Nest.SortOrder.Descending;
            vendors.SortBy = "vendor_stats.max";
            vendors.Aggregation = new AggregationDictionary();

            StatsAggregationBuilder statsAggBuilder = new StatsAggregationBuilder();
            statsAggBuilder.Name = "vendor_stats";
            // Each vendor is ranked by the max of search_rank × 1000 + _score. Example:
            // search_rank 2 with score 0 gives 2000, and search_rank 1 with score 999 gives 1999.
            // So while scores stay below 1000, any vendor with a higher search_rank product is
            // ranked first.
            statsAggBuilder.Script = new InlineScript("doc['search_rank'].value * 1000 + _score");
            vendors.Aggregation.Add("vendor_stats", statsAggBuilder.GetContainer());

            aggregations.Add("vendors", vendors.GetContainer());

            SearchRequest executionRequest = new(indexName);
            // MinScore drops every matching document scoring below the threshold before
            // aggregation, so low-relevance products do not put their vendors in the buckets.
            executionRequest.MinScore = info.MinScore;
            executionRequest.Query = basicSearchQuery;
            executionRequest.Aggregations = aggregations;
            return executionRequest;
        }

        public static SearchRequest GetCategoryFilteredExecutionSearchQuery(QueryContainer basicSearchQuery, CategorySearchInformation info, string indexName)
        {
            // Fields returned from each product's source. Unlike the id-only product request, this
            // one returns display data, specifications, articles and vendors.
            var returnFields = new List<Field>
            {
                "display_name",
                "fixed_url",
                "catalog",
                "content_id",
                "has_image",
                "rank",
                "search_rank",
                "manufacturer_id",
                "specifications",
                "articles",
                "vendors"
            };

            // In debug mode the three stored inputs of the scoring script are returned as well, so
            // the computed score can be checked against them.
            if(info.Debug) 
            {                
                returnFields.Add("completeness");
                returnFields.Add("business_value");
                returnFields.Add("rank_weight");
            }

            // The sort list and the optional productids and vendors aggregations below follow the
            // same rules as in GetProductIdsExecutionSearchQuery.
            Dictionary<int, KeyValuePair<string, string>> sortQuery = new Dictionary<int, KeyValuePair<string, string>>();

            string sortField = string.Empty;
            if (!string.IsNullOrEmpty(info.SortBy))
            {
                switch (info.SortBy.ToLowerInvariant())
                {
                    case "specification":
                        if (info.SortBySearchEnabledSpec)
                        {
                            sortField = "specifications.search_enabled_specs.spec_value.untouched";
                        }
                        else
                        {
                            sortField = "specifications.search_disabled_specs.spec_value.untouched";
                        }

                        break;                    
                    case "price":
                        sortField = "usd_price";
                        break;
                    case "product":
                        sortField = "name.untouched";
                        break;
                    case "vendor":
                        sortField = "manufacturer_name.keyword";
                        break;
                }
            }

            if (!string.IsNullOrEmpty(sortField))
            {
                sortQuery.Add(sortQuery.Count, new KeyValuePair<string, string>(sortField, info.SortOrder));
            }

            sortQuery.Add(sortQuery.Count, new KeyValuePair<string, string>("_score", "desc"));
            sortQuery.Add(sortQuery.Count, new KeyValuePair<string, string>("manufacturer_name.keyword", "asc"));
            sortQuery.Add(sortQuery.Count, new KeyValuePair<string, string>("name.untouched", "asc"));

            AggregationDictionary aggregations = new AggregationDictionary();

            if (info.IncludeTotalProductData)
            {
                TermsAggregationBuilder productIds = new TermsAggregationBuilder();
                productIds.Name = "productids";
                productIds.TermField = "content_id";
                productIds.Size = 5000;
                productIds.SortOrder = Nest.SortOrder.Descending;
                aggregations.Add("productids", productIds.GetContainer());
            }

            if (info.RetrieveUniqueVendors)
            {
                TermsAggregationBuilder vendors = new TermsAggregationBuilder();
                vendors.Name = "vendors";
                vendors.TermField = "manufacturer_id";
                vendors.Size = 1000;
                vendors.SortOrder = Nest.SortOrder.Descending;
                aggregations.Add("vendors", vendors.GetContainer());
            }

            // The reviews aggregation is added unconditionally, so this request always carries at
            // least that one aggregation.
            TermsAggregationBuilder reviews = new TermsAggregationBuilder();
            reviews.Name = "reviews";
            reviews.TermField = "reviews";
            reviews.Size = 300000;
            reviews.SortOrder = Nest.SortOrder.Descending;

            aggregations.Add(reviews.Name, reviews.GetContainer());

            SearchRequest executionRequest = new(indexName);
            executionRequest.TrackTotalHits = true;            
            executionRequest.From = info.From;
            executionRequest.Size = info.Size;
            executionRequest.Query = basicSearchQuery;
            executionRequest.Sort = GetSortingString(sortQuery);
            executionRequest.Source = new SourceFilter
            {
                Includes = returnFields.ToArray()
            };

            if (aggregations.Count() > 0)
            {
                executionRequest.Aggregations = aggregations;
            }

            return executionRequest;
        }

        public static SearchRequest GetFeaturedProductsExecutionSearchQuery(QueryContainer basicSearchQuery, CategorySearchFeaturedProductInformation info, string indexName)
        {
            var returnFields = new List<Field>
            {
                "display_name",
                "fixed_url",
                "catalog",
                "content_id",
                "has_image",
                "rank",
                "search_rank",
                "manufacturer_id",
                "specifications",
                "articles",
                "vendors"
            };

            if (info.Debug) 
            {                
                returnFields.Add("completeness");
                returnFields.Add("business_value");
                returnFields.Add("rank_weight");
            }

            Dictionary<int, KeyValuePair<string, string>> sortQuery = new Dictionary<int, KeyValuePair<string, string>>();
            // Featured results sort by search_rank first, then relevancy, then manufacturer and
            // product name.
            sortQuery.Add(0, new KeyValuePair<string, string>("search_rank", "desc"));
            sortQuery.Add(1, new KeyValuePair<string, string>("_score", "desc"));
            sortQuery.Add(2, new KeyValuePair<string, string>("manufacturer_name.keyword", "asc"));
            sortQuery.Add(3, new KeyValuePair<string, string>("name.untouched", "asc"));

            SearchRequest executionSearchRequest = new(indexName);
            executionSearchRequest.TrackTotalHits = true;
            // Only Size is set, with no From, so this request always reads from the first hit.
            // MinScore removes hits scoring below info.MinScore.
            executionSearchRequest.Size = info.Size;
            executionSearchRequest.MinScore = info.MinScore;
            executionSearchRequest.Source = new SourceFilter
            {
                Includes = returnFields.ToArray()
            };
            executionSearchRequest.Sort = GetSortingString(sortQuery);
            executionSearchRequest.Query = basicSearchQuery;
            return executionSearchRequest;
        }

        public static SearchRequest GetChildProductsExecutionSearchQuery(QueryContainer basicSearchQuery, CategorySearchInformation info, string indexName)
        {
            // The request returns only content_id for up to info.Size child products, in default
            // relevancy order.
            SearchRequest executionSearchRequest = new(indexName);
            executionSearchRequest.TrackTotalHits = true;
            executionSearchRequest.Size = info.Size;            
            executionSearchRequest.Source = new SourceFilter
            {
                Includes = new[]
                {
                    "content_id",                
                }
            };
            executionSearchRequest.Query = basicSearchQuery;
            return executionSearchRequest;
        }

        #endregion

        #region Site Search Query

        #region Article Search

        /// <summary>
        /// The article query always filters by country, reading info.Country.Id with no null check,
        /// so Country must be set. Vendor and article-type filters are optional, and the query has
        /// no scoring script.
        /// </summary>
        public static QueryBase GenerateSiteWideArticleSearchQuery(SiteSearchInformation info)
        {
            FilteredQueryBuilder filteredQueryBuilder = new FilteredQueryBuilder();
            filteredQueryBuilder.SearchQuery = GetRelevancyMultiMatchQuery(info.SearchText, _multiMatchFields, Operator.And, TextQueryType.BestFields);

            AndFilter combinedFilters = new AndFilter();

            // The geo filter also admits documents whose countries field holds "0"; see
            // GetGeoLocationFilter.
            combinedFilters.Filters.Add(GetGeoLocationFilter(info.Country.Id));

            if (!string.IsNullOrEmpty(info.VendorIds))
            {
                combinedFilters.Filters.Add(GetArticleVendorFilter(info.VendorIds));
            }

            if (info.ArticleTypes.Count > 0)
            {
                combinedFilters.Filters.Add(GetArticleTypeFilter(info.ArticleTypes));
            }

            filteredQueryBuilder.SearchFilter = combinedFilters.GetContainer();

            return filteredQueryBuilder.GetQuery();
        }

        /// <summary>
        /// Builds the article-list query. Manual ids take over completely. Otherwise an optional
        /// text query is combined with three filter sets: auto filters (ids, products, vendors,
        /// categories, search options), exclusive filters (type, site, options, featured, author,
        /// recency, tags) and custom filters (vendor, category, custom properties). OrFilterEnabled
        /// and CustomFilterAndFilterEnabled decide which of these sets are ANDed or ORed together.
        /// </summary>
        public static BoolQuery GenerateArticleSearchQuery(ArticleListQueryParameter parameter)
        {
            // A non-empty manual id list returns at once, ignoring search text and every other
            // filter on the parameter.
            if (parameter.ManualArticleIds.Count > 0)
            {
                return GenerateManualArticleSearchQuery(parameter);
            }

            FilteredQueryBuilder filteredQueryBuilder = new FilteredQueryBuilder();

            // Only null is checked, so an empty SearchText still produces a multi-match query.
            if (parameter.SearchText != null)
            {
                filteredQueryBuilder.SearchQuery = GetRelevancyMultiMatchQuery(parameter.SearchText, _multiMatchFields, Operator.And, TextQueryType.BestFields);
            }

            // OrFilterEnabled decides whether the auto filters below must all match (AND) or
            // whether any one of them is enough (OR).
            BaseFilter combinedFilters;
            if (parameter.OrFilterEnabled)
            {
                combinedFilters = new OrFilter();
            }
            else
            {
                combinedFilters = new AndFilter();
            }

            // The auto filters are added only when AutoFilteringEnabled is set, and each list
            // contributes a filter only when it is non-empty.
            if (parameter.AutoFilteringEnabled)
            {
                if (parameter.ArticleIdList.Count > 0)
                {
                    combinedFilters.Filters.Add(GetArticleIdFilter(parameter.ArticleIdList));
                }

                if (parameter.ProductIdList.Count > 0)
                {
                    combinedFilters.Filters.Add(GetArticleProductFilter(parameter.ProductIdList));
                }

                if (parameter.VendorIdList.Count > 0)
                {
                    combinedFilters.Filters.Add(GetArticleVendorFilter(parameter.VendorIdList));
                }

                if (parameter.CategoryIdList.Count > 0)
                {
                    combinedFilters.Filters.Add(GetArticleCategoryFilter(parameter.CategoryIdList));
                }

                if (parameter.SearchOptionIdList.Count > 0)
                {
                    combinedFilters.Filters.Add(GetArticleSearchOptionFilter(parameter.SearchOptionIdList));
                }
            }

            // AND mode: the exclusive filters are added straight into combinedFilters, the same
            // AND instance, so auto and exclusive filters must all match.
            if (parameter.OrFilterEnabled == false)
            {
                BaseFilter exclusiveFilter = GenerateExclusiveFilter(parameter, combinedFilters);
                if (parameter.CustomFilterAndFilterEnabled)
                {
                    // With CustomFilterAndFilterEnabled the custom filters go into that same AND
                    // as well, and a single filter container results.
                    filteredQueryBuilder.SearchFilter = GenerateCustomFilter(parameter, exclusiveFilter).GetContainer();
                }
                else
                {
                    // Otherwise the custom filters are collected in their own OR group and passed
                    // as a separate filter container, and only when at least one custom filter was
                    // produced.
                    BaseFilter optionalFilter = GenerateCustomFilter(parameter, new OrFilter());
                    filteredQueryBuilder.SearchFilter = exclusiveFilter.GetContainer();
                    if (optionalFilter.Filters.Count > 0)
                    {
                        filteredQueryBuilder.SearchFilters.Add(optionalFilter.GetContainer());
                    }
                }
            }
            else
            {
                // OR mode: the exclusive filters get a fresh AND group, so they stay mandatory
                // while the auto filters in combinedFilters remain alternatives.
                BaseFilter exclusiveFilter = GenerateExclusiveFilter(parameter, new AndFilter());
                if (parameter.CustomFilterAndFilterEnabled)
                {
                    // The custom filters join the exclusive AND group. The OR group of auto
                    // filters is added as its own container, and only when it has children.
                    BaseFilter optionalFilter = GenerateCustomFilter(parameter, exclusiveFilter);
                    filteredQueryBuilder.SearchFilter = optionalFilter.GetContainer();
                    if (combinedFilters.Filters.Count > 0)
                    {
                        filteredQueryBuilder.SearchFilters.Add(combinedFilters.GetContainer());
                    }
                }
                else
                {
                    // Here the custom filters are added to the auto-filter OR group, so any auto
                    // or custom filter can satisfy it, while the exclusive AND group is the main
                    // filter.
                    BaseFilter optionalFilter = GenerateCustomFilter(parameter, combinedFilters);
                    filteredQueryBuilder.SearchFilter = exclusiveFilter.GetContainer();
                    if (optionalFilter.Filters.Count > 0)
                    {
                        filteredQueryBuilder.SearchFilters.Add(optionalFilter.GetContainer());
                    }
                }
            }

            return filteredQueryBuilder.GetQuery();
        }

        private static BoolQuery GenerateManualArticleSearchQuery(ArticleListQueryParameter parameter)
        {
            FilteredQueryBuilder filteredQueryBuilder = new FilteredQueryBuilder();

            var andFilter = new AndFilter();

            // The article ids are the only criterion, so there is no text query and no other
            // filter. Results depend solely on the listed ids.
            if (parameter.ManualArticleIds.Count > 0)
            {
                andFilter.Filters.Add(GetArticleIdFilter(parameter.ManualArticleIds));
            }

            filteredQueryBuilder.SearchFilter = andFilter.GetContainer();

            return filteredQueryBuilder.GetQuery();
        }

        public static BoolQuery GenerateCustomPropertySearchQuery(string articleIds, List<int> customPropertyIds)
        {
            FilteredQueryBuilder filteredQueryBuilder = new FilteredQueryBuilder();

            // Combine filters
            AndFilter combinedFilters = new AndFilter();

            if (!string.IsNullOrEmpty(articleIds))
            {
                // articleIds is comma-separated, and empty pieces are skipped by
                // GetArticleIdFilter.
                combinedFilters.Filters.Add(GetArticleIdFilter(articleIds));
            }

            if (customPropertyIds.Count > 0)
            {
                // isId true matches custom_properties.content_id, and isAnd false sets the
                // filter's execution type to "or".
                combinedFilters.Filters.Add(GetCustomPropertiesFilter(customPropertyIds, true, false));
            }

            filteredQueryBuilder.SearchFilter = combinedFilters.GetContainer();

            return filteredQueryBuilder.GetQuery();
        }

        public static BoolQuery GenerateSectionSearchQuery(int articleSectionId)
        {
            FilteredQueryBuilder filteredQueryBuilder = new FilteredQueryBuilder();
            AndFilter combinedFilters = new AndFilter();

            // A section id of 0 or less adds no filter, leaving the AND group empty.
            if(articleSectionId > 0)
            {
                combinedFilters.Filters.Add(GetArticleSectionFilter(articleSectionId));
            }

            filteredQueryBuilder.SearchFilter = combinedFilters.GetContainer();

            return filteredQueryBuilder.GetQuery();
        }

        public static BoolQuery GenerateAuthorSearchQuery(string articleIds)
        {
            FilteredQueryBuilder filteredQueryBuilder = new FilteredQueryBuilder();

            // Combine filters
            AndFilter combinedFilters = new AndFilter();

            if (!string.IsNullOrEmpty(articleIds))
            {
                combinedFilters.Filters.Add(GetArticleIdFilter(articleIds));
            }

            // The exists filter is always added, so only articles with an authors field match,
            // whether or not ids were given.
            combinedFilters.Filters.Add(GetAuthorExistsFilter());

            filteredQueryBuilder.SearchFilter = combinedFilters.GetContainer();

            return filteredQueryBuilder.GetQuery();
        }

        public static BoolQuery GenerateProductArticleSearchQuery(int articleTypeId, int productId)
        {
            FilteredQueryBuilder filteredQueryBuilder = new FilteredQueryBuilder();
            AndFilter combinedFilters = new AndFilter();			
        	// One-element lists reuse the generic list overloads: the article must have this type
        	// and be linked to this product.
        	combinedFilters.Filters.Add(GetArticleTypeFilter(new List<int>() { articleTypeId }));
            combinedFilters.Filters.Add(GetArticleProductFilter(new List<int>() { productId }));

			filteredQueryBuilder.SearchFilter = combinedFilters.GetContainer();

            return filteredQueryBuilder.GetQuery();
        }

        /// <summary>
        /// Adds the article type, site, search option, featured, author, recency and tag filters to the given filter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="filter">The filter to extend.</param>
        /// <returns></returns>
        public static BaseFilter GenerateExclusiveFilter(ArticleListQueryParameter parameter, BaseFilter filter)
        {
            // Adds the exclusive article filters to the given filter and returns that same
            // instance, so the caller's filter is changed in place.
            if (parameter.ArticleTypeIds.Count > 0)
            {
                // With FilterBySite and cross-site types, the cross-site ids are appended to
                // parameter.ArticleTypeIds itself. The caller's list grows on every call, so a
                // second call adds them again.
                if (parameter.FilterBySite && parameter.CrossSiteArticleTypeIds.Count > 0)
                {
                    parameter.ArticleTypeIds.AddRange(parameter.CrossSiteArticleTypeIds);
                    filter.Filters.Add(GetArticleTypeFilter(parameter.ArticleTypeIds));
                }
                else
                {
                    filter.Filters.Add(GetArticleTypeFilter(parameter.ArticleTypeIds));
                }
            }

            // The site_id term filter is added only when FilterBySite is false.
            if (!parameter.FilterBySite)
            {
                filter.Filters.Add(GetArticleSiteIdFilter(parameter.SiteId));
            }

            // The search-option filter is added here only when auto filtering is off. When it is
            // on, GenerateArticleSearchQuery has already added the same filter among the auto
            // filters.
            if (!parameter.AutoFilteringEnabled && parameter.SearchOptionIdList.Count > 0)
            {
                filter.Filters.Add(GetArticleSearchOptionFilter(parameter.SearchOptionIdList));
            }

            if (parameter.FeaturedLevel.HasValue)
            {
                // The featured level is matched with a script and not a term; see
                // GetArticleFeaturedFilter for the bitwise test and the subhome case.
                filter.Filters.Add(GetArticleFeaturedFilter(parameter.FeaturedLevel.Value, parameter.SubhomeFilteringEnabled));
            }

            if (parameter.AuthorIds.Count > 0)
            {
                filter.Filters.Add(GetArticleAuthorFilter(parameter.AuthorIds));
            }

            if (parameter.DisplayRecentArticles)
            {
                // RecentArticlesFrom is a number of months back from today.
                filter.Filters.Add(GetArticleRecentFilter(parameter.RecentArticlesFrom));
            }

            // Tags are used only when FilterByTags is set and the comma-separated tag string is
            // non-empty.
            if (parameter.FilterByTags && !string.IsNullOrEmpty(parameter.FilteringTags))
            {
                filter.Filters.Add(GetArticleTagFilter(parameter.FilteringTags));
            }

            return filter;
        }

        /// <summary>
        /// Adds the vendor, category and custom property filters to the given filter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="filter">The filter to extend.</param>
        /// <returns></returns>
        public static BaseFilter GenerateCustomFilter(ArticleListQueryParameter parameter, BaseFilter filter)
        {
            // Adds the custom filters to the given filter and returns the same instance. The
            // vendor, category and custom-property parts are each added only when their input is
            // set.
            if (parameter.FilterVendorId > 0)
            {
                // The parent vendor id is always included first, and any child vendor ids are
                // appended, so articles of the vendor or of its children match.
                var vendorIds = new List<int>() { parameter.FilterVendorId };
                if (parameter.FilterChildVendorIdList.Count > 0)
                {
                    vendorIds.AddRange(parameter.FilterChildVendorIdList);
                }

                filter.Filters.Add(GetArticleVendorFilter(vendorIds));
            }

            if (parameter.FilterCategoryId > 0)
            {
                filter.Filters.Add(GetArticleCategoryFilter(new List<int>() { parameter.FilterCategoryId }));
            }

            // The two custom-property filters go into their own AND group, which is nested in the
            // target filter. Both must match even when the target is an OR group.
            BaseFilter customPropertyFilters = new AndFilter();

            if (parameter.CustomFilterParameterId.Count > 0)
            {
                // Ids are matched on custom_properties.content_id and values on
                // custom_property_type. CustomFilterAndFilterEnabled sets the execution type of
                // both to "and", otherwise "or".
                customPropertyFilters.Filters.Add(GetCustomPropertiesFilter(parameter.CustomFilterParameterId, true, parameter.CustomFilterAndFilterEnabled));
            }

            if (parameter.CustomFilterParameterValues.Count > 0)
            {
                customPropertyFilters.Filters.Add(GetCustomPropertiesFilter(parameter.CustomFilterParameterValues, false, parameter.CustomFilterAndFilterEnabled));
            }

            // The AND group is nested only if it holds at least one filter.
            if (customPropertyFilters.Filters.Count > 0)
            {
                filter.Filters.Add(customPropertyFilters);
            }

            return filter;
        }

        #endregion

        #endregion

        #endregion

        #region Generate Execution Query

        #region BOL API

        /// <summary>
        /// Gets the filtered article execution search query.
        /// </summary>
        /// <param name="basicQuery">The basic query.</param>
        /// <param name="info">The information.</param>
        /// <param name="indexName">Name of the index.</param>
        /// <returns></returns>
        public static SearchRequest GetFilteredArticleExecutionSearchQuery(QueryContainer basicQuery, SiteSearchInformation info, string indexName)
        {
            var returnFields = new List<Field>();

            AggregationDictionary aggregations = new AggregationDictionary();

            // These vendor buckets use the article field vendor_ids, not the product field
            // manufacturer_id.
            if (info.RetrieveVendorsData)
            {
                TermsAggregationBuilder vendors = new TermsAggregationBuilder();
                vendors.Name = "vendors";
                vendors.TermField = "vendor_ids";
                vendors.Size = 1000;
                vendors.SortOrder = Nest.SortOrder.Descending;

                aggregations.Add("vendors", vendors.GetContainer());
            }

            SearchRequest executionRequest = new(indexName);
            executionRequest.Size = info.Size;
            executionRequest.Query = basicQuery;

            // Only the display name, URL and article type are returned for each site-search
            // article hit.
            returnFields.Add("display_name");
            returnFields.Add("fixed_url");
            returnFields.Add("article_type");

            executionRequest.Source = new SourceFilter
            {
                Includes = returnFields.ToArray()
            };

            //Sorting
            if (!string.IsNullOrEmpty(info.SortBy) && info.SortBy.Equals("published_date"))
            {
                // An explicit sort applies only when SortBy is exactly "published_date". The
                // comparison is case-sensitive, and any other value leaves the default relevancy
                // order.
                Dictionary<int,KeyValuePair<string,string>> sortFields = new Dictionary<int, KeyValuePair<string, string>>();
                sortFields.Add(0, new KeyValuePair<string, string>("published_date", "desc"));
                executionRequest.Sort = GetSortingString(sortFields);
            }

            if (aggregations.Count() > 0)
            {
                executionRequest.Aggregations = aggregations;
            }

            return executionRequest;
        }

        /// <summary>
        /// Gets the filtered article search execution query.
        /// </summary>
        /// <param name="basicQuery">The basic query.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="indexName">Name of the index.</param>
        /// <returns></returns>
        public static SearchRequest GetFilteredArticleSearchExecutionQuery(QueryContainer basicQuery, ArticleListQueryParameter parameter, string indexName)
        {
            AggregationDictionary aggregations = new AggregationDictionary();

            // The vendor aggregation is requested only when the parameter carries vendor ids.
            if (parameter.VendorIdList.Count > 0)
            {
                TermsAggregationBuilder vendors = new TermsAggregationBuilder();
                vendors.Name = "vendors";
                vendors.TermField = "vendor_ids";
                vendors.Size = 1000;
                vendors.SortOrder = Nest.SortOrder.Descending;

                aggregations.Add("vendors", vendors.GetContainer());
            }

            SearchRequest executionRequest = new(indexName);
            executionRequest.TrackTotalHits = true;
            executionRequest.Query = basicQuery;

            // StartIndex and EndIndex are 1-based and inclusive. Start 1 and End 10 give From 0
            // and Size 10; Start 11 and End 20 give From 10 and Size 10.
            executionRequest.From = parameter.StartIndex - 1;
            executionRequest.Size = parameter.EndIndex - (parameter.StartIndex - 1);

            executionRequest.Source = new SourceFilter
            {
                Includes = new[]
                {
                    "display_name",
                    "fixed_url",
                    "article_type",
                    "name",
                    "published_date",
                    "short_title",
                    "synopsis",
                    "featured_id",
                    "thumbnail_image_code",
                    "open_new_window",
                    "site_id",
                    "search_options"
                }
            };

            if (aggregations.Count() > 0)
            {
                executionRequest.Aggregations = aggregations;
            }

            Dictionary<int, KeyValuePair<string, string>> sortFields = new Dictionary<int, KeyValuePair<string, string>>();

            // SortBy holds the numeric value of an ArticleSort member as a string. int.Parse
            // throws on non-numeric text and on null.
            ArticleSort sortOption = (ArticleSort)int.Parse(parameter.SortBy);
            switch (sortOption)
            {
                case ArticleSort.DisplayName:
                    // Each sortable case uses a single sort field. GetSortOrder turns the
                    // parameter's order into "asc" or "desc", and any order other than Ascending
                    // gives "desc".
                    sortFields.Add(0, new KeyValuePair<string, string>("display_name", GetSortOrder(parameter.SortByOrder)));
                    executionRequest.Sort = GetSortingString(sortFields);
                    break;
                case ArticleSort.CreatedDate:
                    sortFields.Add(0, new KeyValuePair<string, string>("published_date", GetSortOrder(parameter.SortByOrder)));
                    executionRequest.Sort = GetSortingString(sortFields);
                    break;
                case ArticleSort.CommentCount:
                    sortFields.Add(0, new KeyValuePair<string, string>("comment_count", GetSortOrder(parameter.SortByOrder)));
                    executionRequest.Sort = GetSortingString(sortFields);
                    break;
                case ArticleSort.ViewsWeekly:
                    sortFields.Add(0, new KeyValuePair<string, string>("views_weekly", GetSortOrder(parameter.SortByOrder)));
                    executionRequest.Sort = GetSortingString(sortFields);
                    break;
                case ArticleSort.ViewsAllTime:
                    sortFields.Add(0, new KeyValuePair<string, string>("views_all_time", GetSortOrder(parameter.SortByOrder)));
                    executionRequest.Sort = GetSortingString(sortFields);
                    break;
                case ArticleSort.PublicationDate:
                    sortFields.Add(0, new KeyValuePair<string, string>("published_date", GetSortOrder(parameter.SortByOrder)));
                    executionRequest.Sort = GetSortingString(sortFields);
                    break;
                // SearchOrder adds no sort, so hits keep relevancy order. Numbers matching no case
                // also leave the request unsorted.
                case ArticleSort.SearchOrder:
                    break;
                case ArticleSort.PinnedValue:
                    // Sorting on search_options becomes a script sort on how many values the field
                    // holds; see GetSortingString.
                    sortFields.Add(0, new KeyValuePair<string, string>("search_options", GetSortOrder(parameter.SortByOrder)));
                    executionRequest.Sort = GetSortingString(sortFields);
                    break;
            }

            return executionRequest;
        }

        /// <summary>
        /// Gets the filtered custom properties execution query.
        /// </summary>
        /// <param name="basicQuery">The basic query.</param>
        /// <param name="indexName">Name of the index.</param>
        /// <returns></returns>
        public static SearchRequest GetFilteredCustomPropertiesExecutionQuery(QueryContainer basicQuery, string indexName)
        {
            SearchRequest executionRequest = new(indexName);
            executionRequest.TrackTotalHits = true;
            // Up to 10000 hits, each returning only its id and custom properties.
            executionRequest.Size = 10000;
            executionRequest.Query = basicQuery;
            executionRequest.Source = new SourceFilter
            {
                Includes = new[]
                {
                    "content_id",
                    "custom_properties"
                }
            };

            return executionRequest;
        }

        /// <summary>
        /// Gets the filtered section execution query.
        /// </summary>
        /// <param name="basicQuery">The basic query.</param>
        /// <param name="indexName">Name of the index.</param>
        /// <returns></returns>
        public static SearchRequest GetFilteredSectionExecutionQuery(QueryContainer basicQuery, string indexName)
        { 
            SearchRequest executionRequest = new(indexName);
            executionRequest.TrackTotalHits = true;
            // Only the top hit is fetched, and only its section page numbers and ids are returned.
            executionRequest.Size = 1;
            executionRequest.Source = new SourceFilter
            {
                Includes = new[]
                {
                    "sections.page_number",
                    "sections.content_id"
                }
            };
            executionRequest.Query = basicQuery;

            return executionRequest;
        }

        /// <summary>
        /// Gets the filtered author execution query.
        /// </summary>
        /// <param name="basicQuery">The basic query.</param>
        /// <param name="count">The count.</param>
        /// <param name="indexName">Name of the index.</param>
        /// <returns></returns>
        public static SearchRequest GetFilteredAuthorExecutionQuery(QueryContainer basicQuery, int count, string indexName)
        {
            SearchRequest executionRequest = new(indexName);
            executionRequest.TrackTotalHits = true;
            // A count of 0 or less leaves Size unset, so the request's default hit count applies.
            if(count > 0)
            {
                executionRequest.Size = count;
            }
            executionRequest.Query = basicQuery;
            executionRequest.Source = new SourceFilter
            {
                Includes = new[]
                {
                    "authors.first_name",
                    "authors.title",
                    "authors.last_name"
                }
            };

            return executionRequest;
        }

        /// <summary>
        /// Gets the filtered product article search execution query.
        /// </summary>
        /// <param name="basicQuery">The basic query.</param>
        /// <param name="indexName">Name of the index.</param>
        /// <returns></returns>
        public static SearchRequest GetFilteredProductArticleSearchExecutionQuery(QueryContainer basicQuery, string indexName)
        {
            SearchRequest executionRequest = new(indexName);
            executionRequest.TrackTotalHits = true;
            // At most 100 articles are returned, with the same source fields as the article list
            // request.
            executionRequest.Size = 100;
            executionRequest.Query = basicQuery;
            executionRequest.Source = new SourceFilter
            {
                Includes = new[]
                {
                    "display_name",
                    "fixed_url",
                    "article_type",
                    "name",
                    "published_date",
                    "short_title",
                    "synopsis",
                    "featured_id",
                    "thumbnail_image_code",
                    "open_new_window",
                    "site_id",
                    "search_options"
                }
            };

            return executionRequest;
        }

        #endregion

        public static QueryBase GenerateSiteWideProductSearchQuery(SiteSearchInformation info)
        {
            AndFilter combinedFilters = new AndFilter();

            // Country is required here, since Id is read without a null check. Vendor and category
            // filters are optional comma-separated lists.
            combinedFilters.Filters.Add(GetGeoLocationFilter(info.Country.Id));

            if (!string.IsNullOrEmpty(info.VendorIds))
            {
                combinedFilters.Filters.Add(GetProductVendorsFilter(info.VendorIds));
            }

            if (!string.IsNullOrEmpty(info.CategoryIds))
            {
                combinedFilters.Filters.Add(GetProductCategoriesFilter(info.CategoryIds));
            }

            FilteredQueryBuilder filteredQueryBuilder = new FilteredQueryBuilder();
            filteredQueryBuilder.SearchQuery = GetRelevancyMultiMatchQuery(info.SearchText, _multiMatchFields, Operator.And, TextQueryType.BestFields);
            filteredQueryBuilder.SearchFilter = combinedFilters.GetContainer();

            FunctionScoreQueryBuilder functionScoreQueryBuilder = new FunctionScoreQueryBuilder();
            functionScoreQueryBuilder.Query = filteredQueryBuilder.GetQuery();
            functionScoreQueryBuilder.BoostMode = FunctionBoostMode.Replace;
            // Worked example: a relevancy score of 4 with rank_weight 0.25 gives 4 × 1.25 = 5. A
            // rank_weight of 0 keeps the text score unchanged.
            functionScoreQueryBuilder.Script = "_score * (1 + doc['rank_weight'].value)";

            return functionScoreQueryBuilder.GetFunctionScoreQuery();
        }

        public static MultiMatchQuery GenerateSiteWideVendorSearchQuery(SiteSearchInformation info)
        {
            // Vendor search is a plain multi-match with no filters and no scoring script.
            return GetRelevancyMultiMatchQuery(info.SearchText, _multiMatchFields, Operator.And, TextQueryType.BestFields);
        }

        #region Aggregated Search

        /// <summary>
        /// Gets the filtered category execution search query.
        /// </summary>
        /// <param name="basicQuery">The basic query.</param>
        /// <param name="info">The information.</param>
        /// <param name="indexName">Name of the index.</param>
        /// <returns></returns>
        public static SearchRequest GetFilteredCategoryExecutionSearchQuery(QueryContainer basicQuery, SiteSearchInformation info, string indexName)
        {
            AggregationDictionary aggregations = new AggregationDictionary();

            TermsAggregationBuilder categories = new TermsAggregationBuilder();
            categories.Name = "categories";
            categories.TermField = "categories.content_id";

            // A Size of 0 or less sets the bucket count to int.MaxValue, so every matching
            // category is returned.
            if (info.Size > 0)
            {
                categories.Size = info.Size;
            }
            else
            {
                categories.Size = int.MaxValue;
            }

            categories.SortOrder = Nest.SortOrder.Descending;
            // Categories are ordered by the highest _score of any matching product in them,
            // through the category_stats sub-aggregation.
            categories.SortBy = "category_stats.max";
            categories.Aggregation = new AggregationDictionary();

            StatsAggregationBuilder statsAggBuilder = new StatsAggregationBuilder();
            statsAggBuilder.Name = "category_stats";
            statsAggBuilder.Script = new InlineScript("_score");
            categories.Aggregation.Add("category_stats", statsAggBuilder.GetContainer());

            aggregations.Add("categories", categories.GetContainer());

            SearchRequest executionRequest = new(indexName);
            executionRequest.Query = basicQuery;
            // Besides the category buckets, the top 10 product hits come back with their full
            // source.
            executionRequest.Size = 10;
            executionRequest.Aggregations = aggregations;
            return executionRequest;
        }

        /// <summary>
        /// Gets the filtered product execution search query.
        /// </summary>
        /// <param name="basicQuery">The basic query.</param>
        /// <param name="info">The information.</param>
        /// <param name="indexName">Name of the index.</param>
        /// <returns></returns>
        public static SearchRequest GetFilteredProductExecutionSearchQuery(QueryContainer basicQuery, SiteSearchInformation info, string indexName)
        {
            Dictionary<int, KeyValuePair<string, string>> sortQuery = new Dictionary<int, KeyValuePair<string, string>>();
            // A single _score descending sort with key 0, so hits are ordered by relevancy alone.
            sortQuery.Add(0, new KeyValuePair<string, string>("_score", "desc"));

            AggregationDictionary aggregations = new AggregationDictionary();

            if (info.RetrieveVendorsData)
            {
                TermsAggregationBuilder vendors = new TermsAggregationBuilder();
                vendors.Name = "vendors";
                vendors.TermField = "manufacturer_id";
                vendors.Size = 1000;
                vendors.SortOrder = Nest.SortOrder.Descending;

                aggregations.Add("vendors", vendors.GetContainer());
            }

            SearchRequest executionRequest = new(indexName);
            executionRequest.Size = info.Size;
            executionRequest.Source = new SourceFilter
            {
                Includes = new[]
                {
                    "display_name",
                    "has_image",
                    "fixed_url"
                }
            };
            executionRequest.Sort = GetSortingString(sortQuery);
            executionRequest.Query = basicQuery;

            if (aggregations.Count() > 0)
            {
                executionRequest.Aggregations = aggregations;
            }

            // Synopsis (Specification variable synopsis)
            if (info.SpecTypeId > 0)
            {
                // When a spec type is given, each hit gets a "synopsis" script field holding that
                // spec's value; see BuildSourceScript.
                string sourceScript = BuildSourceScript((int)info.SpecTypeId);

                executionRequest.ScriptFields = new ScriptFields
                {
                    {
                        "synopsis", new ScriptField
                        {
                            Script = new InlineScript(sourceScript)
                        }
                    }
                };
            }

            return executionRequest;
        }

        public static SearchRequest GetFilteredVendorExecutionSearchQuery(QueryContainer basicQuery, SiteSearchInformation info, string indexName)
        {
            SearchRequest executionRequest = new(indexName);
            executionRequest.Size = info.Size;
            // Returns the id and display name of up to info.Size vendor hits, in default relevancy
            // order.
            executionRequest.Source = new SourceFilter
            {
                Includes = new[]
                {
                    "content_id",
                    "display_name"
                }
            };
            executionRequest.Query = basicQuery;

            return executionRequest;
        }

        public static SearchRequest GetValidSearchOptionAndVendorValuesExecutionSearchQuery(QueryContainer basicSearchQuery, ProgressiveFilterInformation filter, string indexName)
        {
            AggregationDictionary aggregations = new AggregationDictionary();

            TermsAggregationBuilder agg = new TermsAggregationBuilder();
            // FacetName is used both as the aggregation's name and as its key in the dictionary,
            // so the caller reads the buckets under that name.
            agg.Name = filter.FacetName;
            agg.Size = 1000;
            agg.SortOrder = Nest.SortOrder.Descending;

            // Only vendor and search-group aspects set a term field. Other content types leave
            // TermField unset.
            switch (filter.ContentType)
            {
                case ContentType.VendorAspect:
                    agg.TermField = "manufacturer_id";
                    break;

                case ContentType.SearchGroupAspect:
                    // Each search group has its own field. Example: ContentId 15 gives
                    // "grouped_options.15".
                    agg.TermField = "grouped_options." + filter.ContentId.ToString(CultureInfo.InvariantCulture);
                    break;
            }

            aggregations.Add(filter.FacetName, agg.GetContainer());

            SearchRequest executionSearchRequest = new(indexName);
            executionSearchRequest.Query = basicSearchQuery;
            executionSearchRequest.Aggregations = aggregations;
            executionSearchRequest.Size = filter.SearchInfo.Size;
            executionSearchRequest.From = filter.SearchInfo.From;
            return executionSearchRequest;
        }

        #endregion

        #region Active Vendor Search

        /// <summary>
        /// Generates the site wide all content search query.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <returns></returns>
        public static QueryBase GenerateSiteWideAllContentSearchQuery(SiteSearchInformation info)
        {
            AndFilter combinedFilters = new AndFilter();
            combinedFilters.Filters.Add(GetGeoLocationFilter(info.Country.Id));

            // Only "_all" is searched here, unlike the shared default list, which also has
            // "catalog".
            string[] allContentFields = { "_all" };

            FilteredQueryBuilder filteredQueryBuilder = new FilteredQueryBuilder();
            filteredQueryBuilder.SearchQuery = GetRelevancyMultiMatchQuery(info.SearchText, allContentFields, Operator.And, TextQueryType.BestFields);
            filteredQueryBuilder.SearchFilter = combinedFilters.GetContainer();

            return filteredQueryBuilder.GetQuery();
        }

        /// <summary>
        /// Gets the filtered all content execution search query.
        /// </summary>
        /// <param name="basicQuery">The basic query.</param>
        /// <param name="info">The information.</param>
        /// <param name="indexName">Name of the index.</param>
        /// <returns></returns>
        public static SearchRequest GetFilteredAllContentExecutionSearchQuery(QueryContainer basicQuery, SiteSearchInformation info, string indexName)
        {
            Dictionary<int, KeyValuePair<string, string>> sortQuery = new Dictionary<int, KeyValuePair<string, string>>();
            sortQuery.Add(0, new KeyValuePair<string, string>("_score", "desc"));

            AggregationDictionary aggregations = new AggregationDictionary();

            if (info.RetrieveVendorsData)
            {
                TermsAggregationBuilder vendors = new TermsAggregationBuilder();
                vendors.Name = "vendors";
                vendors.TermField = "manufacturer_id";
                vendors.Size = 1000;
                vendors.SortOrder = Nest.SortOrder.Descending;

                aggregations.Add("vendors", vendors.GetContainer());
            }

            SearchRequest executionRequest = new SearchRequest(indexName);
            executionRequest.Query = basicQuery;
            executionRequest.Size = info.Size;
            executionRequest.Source = new SourceFilter
            {
                Includes = new[]
                {
                    "display_name",
                    "has_image",
                    "article_type",
                    "thumbnail_image_code",
                    "fixed_url"
                }
            };

            executionRequest.Sort = GetSortingString(sortQuery);

            if (aggregations.Count() > 0)
            {
                executionRequest.Aggregations = aggregations;
            }

            // Synopsis (Specification variable synopsis)
            if (info.SpecTypeId > 0)
            {                
                // The tripled braces in the interpolated string give a literal brace, the spec
                // script and a closing brace. Hits from an index whose name contains "product" get
                // the spec value, and hits from an "article" index return their stored synopsis.
                string sourceScript = $"if(doc['_index'].value.contains('product')){{{BuildSourceScript((int)info.SpecTypeId)}}}else if(doc['_index'].value.contains('article')){{ return params._source.synopsis; }}";

                executionRequest.ScriptFields = new ScriptFields
                {
                    {
                        "synopsis", new ScriptField
                        {
                            Script = new InlineScript(sourceScript)
                        }
                    }
                };
            }

            return executionRequest;
        }

        #endregion

        #region Misc

        /// <summary>
        /// Generates the site wide search query with wildcard.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <returns></returns>
        public static QueryBase GenerateSiteWideSearchQueryWithWildcard(SiteSearchInformation info)
        {
            // SearchText is used unaltered as the wildcard pattern on display_name, so the caller
            // supplies any * or ? wildcards. Without them the pattern has to match the whole
            // value.
            return new WildcardQuery
            {
                Field = "display_name",
                Value = info.SearchText
            };
        }

        /// <summary>
        /// Gets the query string relevancy query over the aspect content fields.
        /// </summary>
        /// <param name="searchText">The search text.</param>
        /// <param name="contents">The contents.</param>
        /// <returns></returns>
        private static QueryBase GetRelevancyQuery(string searchText, CategorySearchAspectContentCollection contents)
        {
            // The query-string query uses the field list from GetProductSearchRelevancyFields,
            // including any "^boost" suffixes, and requires every term through the AND default
            // operator.
            QueryStringQueryBuilder queryStringQueryBuilder = new QueryStringQueryBuilder();
            List<Field> searchFields = GetProductSearchRelevancyFields(contents);
            queryStringQueryBuilder.SearchFields = searchFields.ToArray();
            queryStringQueryBuilder.SearchText = searchText;
            queryStringQueryBuilder.DefaultOperator = Operator.And;
            return queryStringQueryBuilder.GetContainer();
        }

        /// <summary>
        /// Builds a single-field match query, with the operator given as text such as "and".
        /// </summary>
        private static MatchQueryBuilder GetRelevancyTextQuery(string searchText, string field, string operation)
        {
            return new MatchQueryBuilder
            {
                SearchText = searchText,
                Field = field,
                Operator = operation
            };
        }

        /// <summary>
        /// Builds a single-field match query, with the operator given as text; the forum search
        /// passes "and".
        /// </summary>
        private static MatchQueryBuilder GetRelevancyMatchQuery(string searchText, string field, string operation)
        {
            return new MatchQueryBuilder
            {
                SearchText = searchText,
                Field = field,
                Operator = operation
            };
        }

        /// <summary>
        /// Builds the sort list from the ordered field and direction pairs.
        /// </summary>
        /// <param name="parameters">The sort fields keyed by position.</param>
        /// <returns></returns>
        private static List<ISort> GetSortingString(Dictionary<int, KeyValuePair<string, string>> parameters)
        {
            // Reads keys 0 to Count−1 in order, so the dictionary's keys must run contiguously
            // from 0, or the lookup throws. Only the exact value "asc" sorts ascending; "desc",
            // "ASC" or anything else sorts descending.
            List<ISort> sorts = new List<ISort>();
            for (int index = 0; index < parameters.Count; index++)
            {
                var sortParameter = parameters[index];
                var order = sortParameter.Value.Equals(GetSortOrder(SortOrder.Ascending)) ? Nest.SortOrder.Ascending : Nest.SortOrder.Descending;

                // When sorting by price, documents without a usd_price are placed last whichever
                // direction is used.
                if (sortParameter.Key == "usd_price")
                {
                    sorts.Add(new FieldSort
                    {
                        Missing = "_last",
                        Order = order,
                        Field = sortParameter.Key
                    });
                }
                else if (sortParameter.Key == "search_options")
                {
                    // search_options is sorted by a numeric script that returns how many values
                    // each document holds in that field, not by the values themselves.
                    sorts.Add(new ScriptSort
                    {
                        Script = new InlineScript("doc['" + sortParameter.Key + "'].values.size"),
                        Order = order,
                        Type = "number"
                    });
                }
                else
                {
                    sorts.Add(new FieldSort
                    {
                        Field = sortParameter.Key,
                        Order = order
                    });
                }
            }

            return sorts;
        }

        /// <summary>
        /// All relevancy multi-matches in this class go through here. Callers pass Operator.And
        /// with BestFields.
        /// </summary>
        private static MultiMatchQuery GetRelevancyMultiMatchQuery(string searchText, string[] fields, Operator operation, TextQueryType type)
        {
            return new MultiMatchQuery
            {
                Query = searchText,
                Fields = fields,
                Operator = operation,
                Type = type
            };
        }

        #endregion

        #region Forum Search

        public static QueryBase GenerateSiteWideForumThreadSearchQuery(SiteSearchInformation info)
        {
            // The forum search is a match query on "_all" with every term required. It has no
            // filters and no scoring script.
            return GetRelevancyMatchQuery(info.SearchText, "_all", "and").GetContainer();
        }

        public static SearchRequest GetFilteredForumSearchExecutionSearchQuery(QueryContainer basicQuery, SiteSearchInformation info, string indexName)
        {
            SearchRequest executionRequest = new(indexName);
            executionRequest.Query = basicQuery;
            executionRequest.Size = info.Size;
            // Returns the id, name and URL of up to info.Size forum hits.
            executionRequest.Source = new SourceFilter
            {
                Includes = new[]
                {
                    "content_id",
                    "name",
                    "fixed_url",
                }
            };

            return executionRequest;
        }

        #endregion

        #region Search Filters

        /// <summary>
        /// Groups the options by SearchGroupId, then ANDs the groups and ORs the options within
        /// each group. Example: options 10 and 11 in group 1 and option 20 in group 2 give (10 OR
        /// 11) AND 20 on search_options.
        /// </summary>
        public static AndFilter GetSearchOptionsFilter(SearchOptionCollection searchOptions)
        {
            AndFilter andFilter = new AndFilter();

            Dictionary<int, SearchOptionCollection> optionCollections = new Dictionary<int, SearchOptionCollection>();
            foreach (var option in searchOptions)
            {
                if (!optionCollections.ContainsKey(option.SearchGroupId))
                {
                    var options = new SearchOptionCollection();
                    options.Add(option);
                    optionCollections.Add(option.SearchGroupId, options);
                }
                else
                {
                    optionCollections[option.SearchGroupId].Add(option);
                }
            }

            foreach (var optionCollection in optionCollections.Values)
            {
                OrFilter optionFilters = new OrFilter();

                // The OR group is added before it is filled. Since each group holds at least one
                // option, no group ends up empty.
                andFilter.Filters.Add(optionFilters);

                foreach (var option in optionCollection)
                {
                    var optionFilter = new TermFilter();
                    optionFilter.Field = "search_options";
                    optionFilter.SearchText = option.Id.ToString(CultureInfo.InvariantCulture);
                    optionFilters.Filters.Add(optionFilter);
                }
            }

            return andFilter;
        }

        public static TermsFilter GetArticleVendorFilter(string filteredVendorIds)
        {
            TermsFilter termsFilter = new TermsFilter();
            termsFilter.Field = "vendor_ids";
            termsFilter.SearchTexts = new StringCollection();

            // The comma-separated vendor ids are split, and empty pieces are skipped; pieces are
            // not trimmed.
            var vendorIds = filteredVendorIds.Split(',');
            foreach (var vendorId in vendorIds)
            {
                if (!string.IsNullOrEmpty(vendorId))
                {
                    termsFilter.SearchTexts.Add(vendorId);
                }
            }

            return termsFilter;
        }

        public static TermsFilter GetArticleVendorFilter<T>(List<T> filteredVendorIds)
        {
            TermsFilter termsFilter = new TermsFilter();
            termsFilter.Field = "vendor_ids";
            termsFilter.SearchTexts = new StringCollection();

            // Each element is turned into text with ToString, so a list of numbers becomes their
            // decimal strings.
            foreach (string vendorId in filteredVendorIds.Select(i => i.ToString()))
            {
                if (!string.IsNullOrEmpty(vendorId))
                {
                    termsFilter.SearchTexts.Add(vendorId);
                }
            }

            return termsFilter;
        }

        public static BaseFilter GetProductVendorsFilter(string filteredVendorIds)
        {         
            TermsFilter termsFilter = new TermsFilter();
            termsFilter.Field = "manufacturer_id";
            termsFilter.SearchTexts = new StringCollection();

            // Same split-and-skip handling as the article vendor filter, but matched against the
            // product field manufacturer_id.
            var vendorIds = filteredVendorIds.Split(',');
            foreach (var vendorId in vendorIds)
            {
                if (!string.IsNullOrEmpty(vendorId))
                {
                    termsFilter.SearchTexts.Add(vendorId);
                }
            }

            return termsFilter;
        }

        public static BaseFilter GetProductCategoriesFilter(string categoryIds)
        {
            TermsFilter categoriesFilter = new TermsFilter();
            categoriesFilter.Field = "categories.content_id";
            categoriesFilter.SearchTexts = new StringCollection();

            // Category ids are matched on categories.content_id, so a product listed in any one of
            // them passes.
            var catIds = categoryIds.Split(',');
            foreach (var catId in catIds)
            {
                if (!string.IsNullOrEmpty(catId))
                {
                    categoriesFilter.SearchTexts.Add(catId);
                }
            }

            return categoriesFilter;
        }

        /// <summary>
        /// Matching content ids are excluded rather than required, because the terms filter sits
        /// inside a NOT filter.
        /// </summary>
        public static NotFilter GetDiscardProductFilter(string discardIds)
        {
            NotFilter notFilter = new NotFilter();

            TermsFilter termsFilter = new TermsFilter();
            termsFilter.Field = "content_id";
            termsFilter.SearchTexts = new StringCollection();

            var ids = discardIds.Split(',');
            foreach (var id in ids)
            {
                if (!string.IsNullOrEmpty(id))
                {
                    termsFilter.SearchTexts.Add(id);
                }
            }

            notFilter.InnerFilter = termsFilter;

            return notFilter;
        }

        public static TermsFilter GetFeaturedFilter()
        {
            TermsFilter filter = new TermsFilter
            {
                Field = "rank",
                SearchTexts = new StringCollection()
            };
            // A product passes if its rank is 3 or 4. The values are formatted with the invariant
            // culture.
            filter.SearchTexts.Add(3.ToString(CultureInfo.InvariantCulture));
            filter.SearchTexts.Add(4.ToString(CultureInfo.InvariantCulture));
            return filter;
        }

        public static TermFilter GetShowInMatrixFilter()
        {
            // Matches only documents whose show_in_matrix term is the lowercase text "true".
            return new TermFilter
            {
                Field = "show_in_matrix",
                SearchText = bool.TrueString.ToLowerInvariant()
            };
        }

        public static TermsFilter GetGeoLocationFilter(int countryId)
        {
            TermsFilter filter = new TermsFilter();
            filter.Field = "countries";
            filter.SearchTexts = new StringCollection();
            // A document passes if its countries field contains "0" or the given country id.
            filter.SearchTexts.Add("0");
            filter.SearchTexts.Add(countryId.ToString(CultureInfo.InvariantCulture));
            return filter;
        }

        public static TermFilter GetRankFilter(int rank)
        {
            return new TermFilter
            {
                Field = "rank",
                SearchText = rank.ToString(CultureInfo.InvariantCulture)
            };
        }

        public static TermFilter GetCategoryFilter(int categoryId)
        {
            // Exact match of one category id on the products' categories.content_id field.
            return new TermFilter
            {
                Field = "categories.content_id",
                SearchText = categoryId.ToString(CultureInfo.InvariantCulture)
            };
        }

        #endregion

        #region Article Search Filters

        /// <summary>
        /// Overload for an article-type collection that uses each element's Id, formatted with the
        /// invariant culture. Unlike the list overload, it does not skip empty values.
        /// </summary>
        private static TermsFilter GetArticleTypeFilter(ArticleTypeCollection articleTypes)
        {
            var termsFilter = new TermsFilter();
            termsFilter.Field = "article_type.article_type_id";

            var articleTypeIds = new StringCollection();
            foreach (var articleType in articleTypes)
            {
                articleTypeIds.Add(articleType.Id.ToString(CultureInfo.InvariantCulture));
            }

            termsFilter.SearchTexts = articleTypeIds;
            return termsFilter;
        }

        /// <summary>
        /// Article types are matched on article_type.article_type_id. Each element's ToString value
        /// is added, and empty strings are skipped.
        /// </summary>
        private static TermsFilter GetArticleTypeFilter<T>(List<T> articleTypes)
        {
            var termsFilter = new TermsFilter();
            termsFilter.Field = "article_type.article_type_id";
            termsFilter.SearchTexts = new StringCollection();

            foreach (var articleType in articleTypes.Select(i => i.ToString()))
            {
                if (!string.IsNullOrEmpty(articleType))
                {
                    termsFilter.SearchTexts.Add(articleType);
                }
            }

            return termsFilter;
        }

        private static TermsFilter GetArticleSearchOptionFilter<T>(List<T> searchOptionIds)
        {
            var termsFilter = new TermsFilter();
            termsFilter.Field = "search_options";
            termsFilter.SearchTexts = new StringCollection();
            // The filter's execution type is set to "and" here, while the other article filters
            // keep the builder's default.
            termsFilter.ExecutionType = "and";

            foreach (var searchOptionId in searchOptionIds.Select(i => i.ToString()))
            {
                if (!string.IsNullOrEmpty(searchOptionId))
                {
                    termsFilter.SearchTexts.Add(searchOptionId);
                }
            }

            return termsFilter;
        }

        private static TermsFilter GetCustomPropertiesFilter<T>(List<T> customProperties, bool isId, bool isAnd)
        {
            var termsFilter = new TermsFilter();
            // isId chooses between matching custom_properties.content_id (true) and
            // custom_properties.custom_property_type (false).
            termsFilter.Field = "custom_properties." + (isId ? "content_id" : "custom_property_type");
            termsFilter.SearchTexts = new StringCollection();
            termsFilter.ExecutionType = isAnd ? "and" : "or";

            foreach (var customProperty in customProperties.Select(i => i.ToString()))
            {
                if (!string.IsNullOrEmpty(customProperty))
                {
                    termsFilter.SearchTexts.Add(customProperty);
                }
            }

            return termsFilter;
        }

        private static TermsFilter GetArticleCategoryFilter<T>(List<T> categories)
        {
            var termsFilter = new TermsFilter();
            // Articles keep their category ids in the top-level categories field, not in
            // categories.content_id as products do.
            termsFilter.Field = "categories";
            termsFilter.SearchTexts = new StringCollection();

            foreach (var category in categories.Select(i => i.ToString()))
            {
                if (!string.IsNullOrEmpty(category))
                {
                    termsFilter.SearchTexts.Add(category);
                }
            }

            return termsFilter;
        }

        private static TermsFilter GetArticleIdFilter<T>(List<T> articleIds)
        {
            var termsFilter = new TermsFilter();
            // Matches the given ids against content_id. Both overloads skip empty values; this one
            // accepts a list of any element type.
            termsFilter.Field = "content_id";
            termsFilter.SearchTexts = new StringCollection();

            foreach (var articleId in articleIds.Select(i => i.ToString()))
            {
                if (!string.IsNullOrEmpty(articleId))
                {
                    termsFilter.SearchTexts.Add(articleId);
                }

            }

            return termsFilter;
        }

        private static TermsFilter GetArticleIdFilter(string articleIds)
        {
            var termsFilter = new TermsFilter();
            termsFilter.Field = "content_id";
            termsFilter.SearchTexts = new StringCollection();

            // The comma-separated ids are split, and empty pieces are skipped. Used by the
            // manual-free custom property and author queries.
            var ids = articleIds.Split(',');
            foreach (var articleId in ids)
            {
                if (!string.IsNullOrEmpty(articleId))
                {
                    termsFilter.SearchTexts.Add(articleId);
                }
            }

            return termsFilter;
        }        

        private static ExistsFilter GetAuthorExistsFilter()
        {
            // Matches articles that have any value in the authors field.
            return new ExistsFilter
            {
                Field = "authors"
            };
        }

        private static TermFilter GetArticleSectionFilter(int articleSectionId)
        {
            // Matches articles that contain the given section id in sections.content_id.
            return new TermFilter
            {
                Field = "sections.content_id",
                SearchText = articleSectionId.ToString()
            };
        }       

        private static TermFilter GetArticleSiteIdFilter(int siteId)
        {
            // Matches articles whose site_id equals the given id.
            return new TermFilter
            {
                Field = "site_id",
                SearchText = siteId.ToString()
            };
        }

        private static ScriptFilter GetArticleFeaturedFilter(int articleFeaturedValue, bool isSubHomeEnabled)
        {
            var scriptFilter = new ScriptFilter();
            if(!isSubHomeEnabled)
            {
                // Bitwise test: featured level 6 (binary 110) matches a featured_id of 2 or 4,
                // since they share a set bit, but not 1. A level of 0 matches nothing.
                scriptFilter.Script = $"(({articleFeaturedValue} & doc['featured_id'].value) > 0)";
            }
            else
            {
                // With subhome filtering on, the level is ignored, and only articles with
                // featured_id 0 match.
                scriptFilter.Script = "(doc['featured_id'].value == 0)";
            }
            return scriptFilter;

        }
        
        private static ScriptFilter GetArticleRecentFilter(int months)
        {
            var scriptFilter = new ScriptFilter();
            // The cutoff is today minus the given number of months, so 0 gives today.
            DateTime date = DateTime.Today.AddMonths(-months);
            // The cutoff becomes the four-digit year followed by the day of the year padded to
            // three digits: day 45 gives the year digits then 045. published_date is compared with
            // that seven-digit number.
            string dateFilter = string.Format("{0:yyyy}{1:D3}", date, date.DayOfYear);
            scriptFilter.Script = $"(doc['published_date'].value > {dateFilter} )";
            return scriptFilter;
        }

        private static TermsFilter GetArticleProductFilter<T>(List<T> productIds)
        {
            var termsFilter = new TermsFilter();
            // Matches articles linked to any of the listed product ids through product_ids.
            termsFilter.Field = "product_ids";
            termsFilter.SearchTexts = new StringCollection();

            foreach (var productId in productIds.Select(i => i.ToString()))
            {
                if (!string.IsNullOrEmpty(productId))
                {
                    termsFilter.SearchTexts.Add(productId);
                }
            }

            return termsFilter;
        }

        private static TermsFilter GetArticleAuthorFilter<T>(List<T> authorIds)
        {
            var termsFilter = new TermsFilter();
            // Matches articles having any of the listed authors in authors.content_id.
            termsFilter.Field = "authors.content_id";
            termsFilter.SearchTexts = new StringCollection();

            foreach (var authorId in authorIds.Select(i => i.ToString()))
            {
                if (!string.IsNullOrEmpty(authorId))
                {
                    termsFilter.SearchTexts.Add(authorId);
                }
            }

            return termsFilter;
        }

        private static TermsFilter GetArticleTagFilter(string articleTags)
        {
            TermsFilter termsFilter = new TermsFilter
            {
                Field = "tags",
                SearchTexts = []
            };

            // The comma-separated tags are split, and empty pieces are skipped; an article with
            // any one listed tag matches.
            var tags = articleTags.Split(',');
            foreach (var tag in tags)
            {
                if (!string.IsNullOrEmpty(tag))
                {
                    termsFilter.SearchTexts.Add(tag);
                }
            }

            return termsFilter;
        }

        #endregion
          
        /// <summary>
        /// Only Ascending gives "asc". Descending and any other value give "desc". The result is
        /// the exact text GetSortingString compares against.
        /// </summary>
        private static string GetSortOrder(SortOrder sortOrder)
        {
            var sort = "desc"; // default should be descending
            switch (sortOrder)
            {
                case SortOrder.Ascending:
                    sort = "asc";
                    break;
                case SortOrder.Descending:
                    sort = "desc";
                    break;
            }

            return sort;
        }
       
        #region Misc

        /// <summary>
        /// Gets the product search relevancy fields.
        /// </summary>
        /// <param name="contents">The contents.</param>
        /// <returns></returns>
        public static List<Field> GetProductSearchRelevancyFields(CategorySearchAspectContentCollection contents)
        {
            // Each aspect content gives one field path. An empty collection falls through to the
            // fixed default field list.
            if (contents.Count > 0)
            {
                var fields = new List<Field>();
                for (var index = 0; index < contents.Count; index++)
                {
                    var fieldPath = string.Empty;
                    switch (contents[index].ContentType)
                    {
                        case ContentType.SpecificationAspect:
                            if (contents[index].Boost > 0)
                            {
                                // A boosted spec has its own field under the spec id. Example:
                                // ContentId 42 with Boost 2 gives
                                // "specifications.boosted_specs.42.spec_value^2".
                                fieldPath = $"specifications.boosted_specs.{contents[index].ContentId}.spec_value";
                            }
                            else
                            {
                                fieldPath = "specifications.search_enabled_specs.spec_value";
                            }

                            break;

                        case ContentType.SearchGroupAspect:
                            if (contents[index].Boost > 0)
                            {
                                // Boosted search groups likewise use a field per group id, and
                                // unboosted ones share the option-names field.
                                fieldPath = $"boosted_search_groups.{contents[index].ContentId}";
                            }
                            else
                            {
                                fieldPath = "search_groups.search_option_names";
                            }

                            break;

                        case ContentType.ProductAspect:
                            // For product aspects the content name itself is the field path.
                            fieldPath = contents[index].ContentName; // ex: name, catalog
                            break;
                    }

                    if (contents[index].OmitNorms)
                    {
                        // The ".norms_omitted" suffix goes before the boost. Example: name with
                        // OmitNorms and Boost 3 gives "name.norms_omitted^3".
                        fieldPath += ".norms_omitted"; // For OmitNorms flag
                    }

                    if (contents[index].Boost > 0)
                    {
                        // Only a positive Boost adds the "^boost" suffix; 0 or less leaves the
                        // field at its default weight.
                        fieldPath = $"{fieldPath}^{contents[index].Boost}";
                    }

                    fields.Add(fieldPath);
                }

                return fields;
            }

            // Reached only with an empty collection, in which case every boost below stays 0.
            return GetProductSearchFields(contents);
        }

        /// <summary>
        /// Gets the specification aspect filter.
        /// </summary>
        /// <param name="contents">The contents.</param>
        /// <param name="searchText">The search text.</param>
        /// <returns></returns>
        public static BaseFilter GetSpecificationAspectFilter(CategorySearchAspectContentCollection contents, string searchText)
        {
            // One filter covers all spec aspects. Its FilterIds hold the ContentId of each
            // SpecificationAspect content, matched against spec_type_id, and the text is matched
            // against spec_value.
            var searchEnabledSpecFilter = new SearchAspectFilter
            {
                Path = "specifications.search_enabled_specs",
                Field = "specifications.search_enabled_specs.spec_value",
                SearchText = searchText,
                FilterIds = contents.Where(c => c.ContentType == ContentType.SpecificationAspect).Select(c => c.ContentId).ToList(),
                FilterField = "specifications.search_enabled_specs.spec_type_id"
            };

            return searchEnabledSpecFilter;
        }

        /// <summary>
        /// Gets the search group aspect filter.
        /// </summary>
        /// <param name="contents">The contents.</param>
        /// <param name="searchText">The search text.</param>
        /// <returns></returns>
        public static BaseFilter GetSearchGroupAspectFilter(CategorySearchAspectContentCollection contents, string searchText)
        {
            // Same shape as the spec filter, for search groups: ids are matched on search_group_id
            // and text on search_option_names.
            var searchGroupFilter = new SearchAspectFilter
            {
                Path = "search_groups",
                Field = "search_groups.search_option_names",
                SearchText = searchText,
                FilterIds = contents.Where(c => c.ContentType == ContentType.SearchGroupAspect).Select(c => c.ContentId).ToList(),
                FilterField = "search_groups.search_group_id"
            };

            return searchGroupFilter;
        }

        /// <summary>
        /// Gets the product aspect filter.
        /// </summary>
        /// <param name="contents">The contents.</param>
        /// <param name="searchText">The search text.</param>
        /// <returns></returns>
        public static List<BaseFilter> GetProductAspectFilter(CategorySearchAspectContentCollection contents, string searchText)
        {
            // Only product-aspect contents are used, and each gives a match filter on its own
            // field name with the same search text.
            var productContents = contents.Where(c => c.ContentType == ContentType.ProductAspect);

            var productAspectFilters = new List<BaseFilter>();
            foreach (var p in productContents)
            {
                var matchFilter = new MatchFilter
                {
                    Field = p.ContentName,
                    SearchText = searchText
                };
                productAspectFilters.Add(matchFilter);
            }

            return productAspectFilters;
        }

        /// <summary>
        /// Gets the product search fields.
        /// </summary>
        /// <param name="contents">The contents.</param>
        /// <returns></returns>
        public static List<Field> GetProductSearchFields(CategorySearchAspectContentCollection contents)
        {
            // Each boost starts at 0, so a field whose aspect is absent is added without a "^"
            // suffix.
            double vendorBoost = 0;
            double categoryBoost = 0;
            double catalogBoost = 0;
            double nameBoost = 0;

            // Only the first matching content of each kind is used, and names are compared
            // case-insensitively. The category boost comes from the first CategoryAspect whatever
            // its name.
            var catalogContent = contents.FirstOrDefault(c => string.Equals(c.ContentName, "catalog", StringComparison.OrdinalIgnoreCase) && c.ContentType == ContentType.ProductAspect);
            var nameContent = contents.FirstOrDefault(c => string.Equals(c.ContentName, "name", StringComparison.OrdinalIgnoreCase) && c.ContentType == ContentType.ProductAspect);
            var categoryContent = contents.FirstOrDefault(c => c.ContentType == ContentType.CategoryAspect);
            var vendorContent = contents.FirstOrDefault(c => string.Equals(c.ContentName, "vendor_name", StringComparison.OrdinalIgnoreCase) && c.ContentType == ContentType.ProductAspect);

            if (catalogContent != null)
            {
                catalogBoost = catalogContent.Boost;
            }

            if (nameContent != null)
            {
                nameBoost = nameContent.Boost;
            }

            if (categoryContent != null)
            {
                categoryBoost = categoryContent.Boost;
            }

            if (vendorContent != null)
            {
                vendorBoost = vendorContent.Boost;
            }

            var fields = new List<Field>();
            // Example: name boost 2 and no other aspects give "name^2", "catalog",
            // "categories.name", "vendors.vendor_name", then the five fixed fields below.
            if (nameBoost > 0)
            {
                fields.Add($"name^{nameBoost}");
            }
            else
            {
                fields.Add("name");
            }

            if (catalogBoost > 0)
            {
                fields.Add($"catalog^{catalogBoost}");
            }
            else
            {
                fields.Add("catalog");
            }

            if (categoryBoost > 0)
            {
                fields.Add($"categories.name^{categoryBoost}");
            }
            else
            {
                fields.Add("categories.name");
            }

            if (vendorBoost > 0)
            {
                fields.Add($"vendors.vendor_name^{vendorBoost}");
            }
            else
            {
                fields.Add("vendors.vendor_name");
            }

            // These five fields are always added without a boost, so the list always has nine
            // entries.
            fields.Add("categories.short_name");
            fields.Add("vendors.vendor_keywords");
            fields.Add("categories.vendors.vendor_name");
            fields.Add("categories.vendors.vendor_keywords");

            // The wildcard path covers spec_value under every search-enabled spec type.
            fields.Add("specifications.search_enabled_specs.*.spec_value");            

            return fields;
        }

        #endregion

        #region Help methods        

        /// <summary>
        /// Removes the special characters.
        /// </summary>
        /// <param name="searchText">The search text.</param>
        /// <returns></returns>
        public static string RemoveSpecialCharacters(string searchText)
        {
            // Replaces each listed token with a space, working on the output of the previous
            // replacement. Matching is case-sensitive, so " AND " survives. Word tokens need a
            // space on both sides, so a word at the very start or end of the text is kept.
            string normalizedSearchText = searchText;
            if (!string.IsNullOrEmpty(normalizedSearchText))
            {
                Dictionary<string, string> replacements = new Dictionary<string, string>();

                // **** NOTE: Do not modify these values. The search server will not find results 
                // otherwise. They were created to augment the existing behavior of escaping the                
                // reserved keywords below.
                // https://www.elastic.co/guide/en/elasticsearch/reference/current/query-dsl-query-string-query.html
                replacements.Add("*", " ");
                // Matches do not overlap. In "x a a y" the first " a " is replaced, the scan
                // resumes at the second "a", which has no leading space left, and the result is "x
                // a y".
                replacements.Add(" and ", " ");
                replacements.Add(" or ", " ");
                replacements.Add("\"", " ");
                replacements.Add("(", " ");
                replacements.Add(")", " ");
                replacements.Add(" at ", " ");
                replacements.Add(" a ", " ");
                replacements.Add(" the ", " ");
                replacements.Add(" it ", " ");
                replacements.Add(" for ", " ");
                replacements.Add(" & ", " ");
                replacements.Add("®", " ");

                // vendor extended characters
                replacements.Add("&#174;", " ");
                replacements.Add("&reg;", " ");
                replacements.Add("%ae", " ");
                replacements.Add("™", " ");
                replacements.Add("&trade;", " ");
                replacements.Add("%99", " ");

                replacements.Add("\\", " ");
                replacements.Add("\t", " ");
                replacements.Add("/", " ");
                replacements.Add("[", " ");
                replacements.Add("]", " ");

                // Null or empty text is returned unchanged by the guard above.
                foreach (var replacement in replacements.Keys)
                {
                    var replacementValue = replacements[replacement];
                    normalizedSearchText = normalizedSearchText.Replace(replacement, replacementValue);
                }
            }

            return normalizedSearchText;
        }

        /// <summary>
        /// Escapes the command characters.
        /// </summary>
        /// <param name="searchText">The search text.</param>
        /// <returns></returns>
        public static string EscapeCommandCharacters(string searchText)
        {
            // Prefixes each listed query-string operator character with two backslash characters.
            // No replacement value contains another key, so the order of replacement does not
            // change the result. Null or empty text comes back unchanged.
            string normalizedSearchText = searchText;
            if (!string.IsNullOrEmpty(normalizedSearchText))
            {
                Dictionary<string, string> replacements = new Dictionary<string, string>();

                // https://www.elastic.co/guide/en/elasticsearch/reference/current/query-dsl-query-string-query.html
                replacements.Add("+", "\\\\+");
                replacements.Add("-", "\\\\-");
                replacements.Add("!", "\\\\!");
                replacements.Add("^", "\\\\^");
                replacements.Add("~", "\\\\~");
                replacements.Add("*", "\\\\*");
                replacements.Add("?", "\\\\?");
                replacements.Add(":", "\\\\:");

                foreach (var replacement in replacements.Keys)
                {
                    var replacementValue = replacements[replacement];
                    normalizedSearchText = normalizedSearchText.Replace(replacement, replacementValue);
                }
            }

            return normalizedSearchText;
        }

        /// <summary>
        /// Gets the product search field.
        /// </summary>
        /// <param name="searchField">The search field.</param>
        /// <returns></returns>
        public static string GetProductSearchFieldName(ProductSearchField searchField)
        {
            // Display label for a search field. Any value without a case gives an empty string.
            // The cases mirror GetProductSearchFieldValue, so both switches have to be kept in
            // step.
            string searchFieldText = string.Empty;
            switch (searchField)
            {
                case ProductSearchField.Name:
                    searchFieldText = "Product Name";
                    break;
                case ProductSearchField.Catalog:
                    searchFieldText = "Catalog Number";
                    break;
                case ProductSearchField.Category:
                    searchFieldText = "Category Name";
                    break;
                case ProductSearchField.CategoryShortName:
                    searchFieldText = "Category Short Name";
                    break;
                case ProductSearchField.Vendor:
                    searchFieldText = "Vendor Name";
                    break;
                case ProductSearchField.VendorKeywords:
                    searchFieldText = "Vendor Keywords";
                    break;
            }

            return searchFieldText;
        }

        /// <summary>
        /// Gets the product search field.
        /// </summary>
        /// <param name="searchField">The search field.</param>
        /// <returns></returns>
        public static string GetProductSearchFieldValue(ProductSearchField searchField)
        {
            // Index field name for the same enum values as GetProductSearchFieldName; an unmatched
            // value gives an empty string.
            string searchFieldValue = string.Empty;
            switch (searchField)
            {
                case ProductSearchField.Name:
                    searchFieldValue = "name";
                    break;
                case ProductSearchField.Catalog:
                    searchFieldValue = "catalog";
                    break;
                case ProductSearchField.Category:
                    searchFieldValue = "categories.name";
                    break;
                case ProductSearchField.CategoryShortName:
                    searchFieldValue = "categories.short_name";
                    break;
                case ProductSearchField.Vendor:
                    searchFieldValue = "vendors.vendor_name";
                    break;
                case ProductSearchField.VendorKeywords:
                    searchFieldValue = "vendors.vendor_keywords";
                    break;
            }

            return searchFieldValue;
        }

        /// <summary>
        /// Gets the search group display method.
        /// </summary>
        /// <param name="searchGroupListType">Type of the search group list.</param>
        /// <returns></returns>
        public static string GetSearchGroupDisplayMethod(ListType searchGroupListType)
        {
            // Display label for a list type. Types other than List and AlphabeticalIndex give an
            // empty string.
            string searchGroupDisplayMethod = string.Empty;
            switch (searchGroupListType)
            {
                case ListType.List:
                    searchGroupDisplayMethod = "Search Option List";
                    break;

                case ListType.AlphabeticalIndex:
                    searchGroupDisplayMethod = "Alphabetical Index";
                    break;
            }

            return searchGroupDisplayMethod;
        }

        /// <summary>
        /// Gets the search group navigation level.
        /// </summary>
        /// <param name="navigationLevel">The navigation level.</param>
        /// <returns></returns>
        public static string GetSearchGroupNavigationLevel(NavigationLevel navigationLevel)
        {
            // Display label for a navigation level. Cross is shown as "None", and unmatched levels
            // give an empty string.
            string searchGroupNavigationLevel = string.Empty;
            switch (navigationLevel)
            {
                case NavigationLevel.Primary:
                    searchGroupNavigationLevel = "Primary";
                    break;
                case NavigationLevel.Secondary:
                    searchGroupNavigationLevel = "Secondary";
                    break;
                case NavigationLevel.Cross:
                    searchGroupNavigationLevel = "None";
                    break;
            }

            return searchGroupNavigationLevel;
        }

        /// <summary>
        /// Determines whether the specified value is odd.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        ///   <c>true</c> if the specified value is odd; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsOdd(int value)
        {
            // Negative numbers work too: -3 % 2 is -1, which is non-zero, so -3 counts as odd.
            return value % 2 != 0;
        }

        /// <summary>
        /// Builds the source script.
        /// </summary>
        /// <param name="specTypeId">The spec type identifier.</param>
        /// <returns></returns>
        public static string BuildSourceScript(int specTypeId)
        {
            // Produces a Painless script (doubled braces escape string.Format) that looks for the
            // spec id first among the search-disabled specs, then among the search-enabled ones.
            // Within a list the last match wins, because the loop keeps assigning. The script
            // returns that spec_value or an empty string, and both placeholders receive the same
            // id.
            return string.Format(
                "def specEnabled;" +
                "def specDisabled;" +
                "for(int i=0;i<params._source.specifications.search_disabled_specs.length;i ++)" +
                "{{" +
                "if(params._source.specifications.search_disabled_specs[i].specification_id=={0})" +
                "{{" +
                "specDisabled=params._source.specifications.search_disabled_specs[i].spec_value" +
                "}}" +
                "}}" +
                "if(specDisabled!=null)" +
                "{{" +
                "return specDisabled" +
                "}}" +
                "else" +
                "{{" +
                "for(int i=0;i<params._source.specifications.search_enabled_specs.length;i ++)" +
                "{{" +
                "if(params._source.specifications.search_enabled_specs[i].specification_id=={1})" +
                "{{" +
                "specEnabled=params._source.specifications.search_enabled_specs[i].spec_value" +
                "}}" +
                "}}" +
                "if(specEnabled!=null)" +
                "{{" +
                "return specEnabled" +
                "}}" +
                "else" +
                "{{" +
                "return''" +
                "}}" +
                "}}", specTypeId, specTypeId);
        }

        #endregion

        #endregion
    }  
}
