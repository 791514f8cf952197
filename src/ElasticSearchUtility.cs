/*
 * Sends NEST requests through one shared ElasticClient and turns the responses into the site's
 * result documents. The Send methods run a search, count or multi-search request. All of them
 * except the multi-search one throw ElasticRequestException with the text from ErrorMessage when
 * the response is invalid, so Decode methods fed by them can assume a successful response. The
 * Decode methods read hits and named terms aggregations and copy them into documents, either
 * through the shared AutoMapper instance or by serializing the response to JSON and reading it
 * back as a document type. Both MapSpecifications overloads turn boosted specification lists into
 * id-keyed dictionaries on decoded hits, and BuildMultiSearchQuery formats one header and body
 * pair for a multi-search body.
 */
using AutoMapper;
using Nest;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VerticalPlatform.Elastic.Core.Data.CompositeEntities;
using VerticalPlatform.Elastic.Core.QueryBuilders.Document;
using ValmeDex.ElasticSearch.NEST.ElasticModels;
using ValmeDex.ElasticSearch.NEST.ResponseModels;
using Newtonsoft.Json;
using ValmeDex.ElasticSearch.NEST.Configurations;
using ValmeDex.ElasticSearch.NEST.Exceptions;

namespace ValmeDex.ElasticSearch.NEST
{
    public static class ElasticSearchUtility
    {
        /// <summary>
        /// Created once when the class is first used and shared by every Send method, so all
        /// requests go through the same client and its connection settings.
        /// </summary>
        private static ElasticClient _elasticClient = ElasticSearchClient.GetClient(null);
        /// <summary>
        /// Built once from AutomapperConfigurations; every _mapper.Map call below depends on the
        /// maps registered there for hits, buckets and specifications.
        /// </summary>
        private static readonly Mapper _mapper = new Mapper(AutomapperConfigurations.InitializeAutoMapper());

        #region ArticleResponseModel

        public static ISearchResponse<ArticleResponseModel> SendArticleSearchRequest(SearchRequest searchRequest)
        {
            var response = _elasticClient.Search<ArticleResponseModel>(searchRequest);

            // An invalid response covers both transport failures and server errors, so callers of
            // this method never receive a failed search response.
            if (!response.IsValid)
                throw new ElasticRequestException(ErrorMessage(response));
            return response;
        }

        /// <summary>
        /// The underlying error message of an invalid response, or the server's error when the
        /// call itself succeeded.
        /// </summary>
        internal static string ErrorMessage(IResponse response)
        {
            // Prefers the exception message; when neither an exception nor a server error is
            // present the result is null, and the thrown exception carries no message text.
            return response.OriginalException?.Message ?? response.ServerError?.ToString();
        }

        #endregion
        /// <summary>
        /// Same check-and-throw pattern as SendArticleSearchRequest, typed to product documents.
        /// </summary>
        public static ISearchResponse<ProductResponseModel> SendProductSearchRequest(SearchRequest searchRequest)
        {
            var response = _elasticClient.Search<ProductResponseModel>(searchRequest);

            if (!response.IsValid)
                throw new ElasticRequestException(ErrorMessage(response));
            return response;
        }
        #region SearchDynamicRequest

        /// <summary>
        /// Returns untyped sources, which the JSON round-trip decoders below turn into their own
        /// document types.
        /// </summary>
        public static ISearchResponse<object> SendSearchRequestDynamic(SearchRequest searchRequest)
        {
            var response = _elasticClient.Search<object>(searchRequest);

            if (!response.IsValid)
                throw new ElasticRequestException(ErrorMessage(response));
            return response;
        }

        #endregion

        #region CountRequest

        public static CountResponse SendCountRequest(CountRequest countRequest)
        {
            var response = _elasticClient.Count(countRequest);

            if (!response.IsValid)
                throw new ElasticRequestException(ErrorMessage(response));
            return response;
        }

        #endregion

        #region MultiSearchRequest

        public static MultiSearchResponse SendMultiSearchRequest(MultiSearchRequest searchRequest)
        {
            // Unlike the other Send methods this does not check IsValid, so a failed call, or a
            // failed individual search, reaches the caller and the decoders that read its
            // responses.
            var multiSearchResponse = _elasticClient.MultiSearch(searchRequest);
            return multiSearchResponse;
        }

        #endregion

        #region CompleteProductResults
        public static SiteSearchArticleResultDocument DecodeSiteWideFilteredArticleResultsWithGroups(ISearchResponse<ArticleResponseModel> results)
        {
            var resultDocument = new SiteSearchArticleResultDocument
            {
                ArticleTypes = new List<SiteSearchArticleTypeResultDocument>()
            };

            // Groups hits by article type id in the order each type is first seen: hits of types
            // 3, 5, 3 give two groups, type 3 holding the first and third articles and type 5 the
            // second.
            foreach (var result in results.Hits)
            {
                // A hit whose ArticleType is null throws NullReferenceException here.
                var articleTypeResult = resultDocument.ArticleTypes.FirstOrDefault(a => a.ArticleTypeId == result.Source.ArticleType.Id);
                if (articleTypeResult == null)
                {
                    articleTypeResult = _mapper.Map<SiteSearchArticleTypeResultDocument>(result.Source.ArticleType);
                    resultDocument.ArticleTypes.Add(articleTypeResult);
                }
                var document = _mapper.Map<SiteSearchCommonResultDocument>(result);
                // Looks the group up again, finding the one just found or added, and appends the
                // mapped hit to it.
                resultDocument.ArticleTypes.FirstOrDefault(a => a.ArticleTypeId == result.Source.ArticleType.Id).Articles.Add(document);
            }
            return resultDocument;
        }

        public static List<SiteSearchCommonResultDocument> DecodeSiteWideFilteredArticleResults(ISearchResponse<ArticleResponseModel> results)
        {
            // Flat variant: each hit maps to one document, keeping hit order and ignoring article
            // types.
            return _mapper.Map<List<IHit<ArticleResponseModel>>, List<SiteSearchCommonResultDocument>>(results.Hits.ToList());
        }
        #endregion

        #region SearchResultDecoder
        public static SiteSearchCategoryResultDocument DecodeSiteWideFilteredCategoryResults(ISearchResponse<ProductResponseModel> results)
        {
            var categoryResult = new SiteSearchCategoryResultDocument
            {
                Categories = new List<SiteSearchCommonResultDocument>()
            };
            // Reads the terms aggregation named "categories"; the request must include it, since
            // Buckets is read with no null check.
            foreach (var result in results.Aggregations.Terms("categories").Buckets)
            {
                categoryResult.Categories.Add(_mapper.Map<SiteSearchCommonResultDocument>(result));
            }
            return categoryResult;
        }

        public static SiteSearchProductResultDocument DecodeSiteWideFilteredProductResults(ISearchResponse<ProductResponseModel> results)
        {
            var productResult = new SiteSearchProductResultDocument
            {
                Products = new List<SiteSearchCommonResultDocument>()
            };
            // One result document per hit, in the order the hits were returned.
            foreach (var result in results.Hits)
            {
                productResult.Products.Add(_mapper.Map<SiteSearchCommonResultDocument>(result));
            }
            return productResult;
        }


        public static SiteSearchVendorResultDocument DecodeSiteWideFilteredVendorResults(ISearchResponse<ProductResponseModel> results)
        {
            var vendorResult = new SiteSearchVendorResultDocument
            {
                Vendors = new List<SiteSearchCommonResultDocument>()
            };
            // Same per-hit mapping as the product decoder; the vendor list is built from hits
            // rather than from an aggregation.
            foreach (var result in results.Hits)
            {
                vendorResult.Vendors.Add(_mapper.Map<SiteSearchCommonResultDocument>(result));
            }
            return vendorResult;
        }

        public static CategoryProductResultDocument DecodeFilteredCategoryProductResults(ISearchResponse<object> results)
        {
            // Copies the whole response into the document by serializing it to JSON and reading it
            // back, so hits and other values land wherever the document type's JSON names match;
            // the aggregation part is rebuilt below.
            CategoryProductResultDocument resultDocument = JsonConvert.DeserializeObject<CategoryProductResultDocument>(JsonConvert.SerializeObject(results));

            // With no aggregations, Aggregations keeps whatever the JSON copy produced.
            if (results.Aggregations.Count != 0)
            {
                resultDocument.Aggregations = new CategoryProductAggregationsDocument();

                // All three bucket lists are created first, so callers find empty lists rather
                // than null for any aggregation that is absent.
                resultDocument.Aggregations.Reviews = new ReviewHitDocument
                {
                    Buckets = new List<AggregationBucketDocument>()
                };
                resultDocument.Aggregations.Hit = new CategoryProductAggregationHitDocument
                {
                    Terms = new List<AggregationBucketDocument>()
                };
                resultDocument.Aggregations.Vendors = new ProductVendorHitDocument
                {
                    Buckets = new List<AggregationBucketDocument>()
                };

                // Each terms aggregation is read only when the request asked for it, so a search
                // without unique vendors or reviews keeps those lists empty.
                if (results.Aggregations.Terms("productids") != null)
                {
                    foreach (var result in results.Aggregations.Terms("productids").Buckets)
                    {
                        // Null buckets are skipped so they never reach the mapper.
                        if (result != null)
                        {
                            resultDocument.Aggregations.Hit.Terms.Add(_mapper.Map<AggregationBucketDocument>(result));
                        }
                    }
                }

                // A missing aggregation falls back to an empty list, with the same effect as the
                // null check above.
                foreach (var result in results.Aggregations.Terms("vendors")?.Buckets ?? new List<KeyedBucket<string>>())
                {
                    resultDocument.Aggregations.Vendors.Buckets.Add(_mapper.Map<AggregationBucketDocument>(result));
                }

                foreach (var result in results.Aggregations.Terms("reviews")?.Buckets ?? new List<KeyedBucket<string>>())
                {
                    resultDocument.Aggregations.Reviews.Buckets.Add(_mapper.Map<AggregationBucketDocument>(result));
                }

            }

            // The total is taken from the typed response metadata rather than the JSON copy, and
            // narrowed from long to int.
            resultDocument.Hits.Total = (int)results.HitsMetadata.Total.Value;
            // When no max score came through, the first hit's score is used, e.g. hits scored 4.2
            // then 3.1 give a MaxScore of 4.2; with no hits MaxScore stays null.
            if (resultDocument.Hits.MaxScore == null && resultDocument.Hits.Hits.Count > 0)
            {
                resultDocument.Hits.MaxScore = resultDocument.Hits.Hits.FirstOrDefault().Score;
            }

            foreach (var hit in resultDocument.Hits.Hits)
            {
                // Boosted specifications, when present, are converted into the id-keyed
                // Specifications dictionaries through MapSpecifications.
                if (hit.Fields.BoostedSpecifications != null)
                {
                    hit.Fields.Specifications = MapSpecifications(hit.Fields.BoostedSpecifications);
                }
            }
            return resultDocument;
        }

        public static CategoryProductResultDocument DecodeVendorCompressedProductsResults(MultiSearchResponse results)
        {
            CategoryProductResultDocument resultDocument = new CategoryProductResultDocument();
            // The hits list is created up front because hits from every response are appended to
            // it.
            resultDocument.Hits = new CategoryProductHitsDocument();
            resultDocument.Hits.Hits = new List<CategoryProductHitDocument>();

            foreach (var response in results.AllResponses)
            {
                // Each response is cast to SearchResponse<object>; a response of any other type
                // throws InvalidCastException.
                var searchResponse = (SearchResponse<object>)response;
                resultDocument.Hits.Hits.AddRange(JsonConvert.DeserializeObject<List<CategoryProductHitDocument>>(JsonConvert.SerializeObject(searchResponse.Hits)));
                // This loop covers every hit gathered so far, so hits from earlier responses are
                // converted again on later passes, each time from the same boosted specifications.
                foreach (var hit in resultDocument.Hits.Hits)
                {
                    if (hit.Fields.BoostedSpecifications != null)
                    {
                        hit.Fields.Specifications = MapSpecifications(hit.Fields.BoostedSpecifications);
                    }
                }
                // Took is summed across responses, e.g. searches taking 12 and 8 ms give 20.
                resultDocument.Took = resultDocument.Took + (int)searchResponse.Took;
            }

            // Total is the number of merged hits, not the server-side totals of the individual
            // searches.
            resultDocument.Hits.Total = resultDocument.Hits.Hits.Count;
            if (resultDocument.Hits.Hits.Count > 0)
            {
                // MaxScore is the score of the first merged hit, which comes from the first
                // response that returned any hits.
                resultDocument.Hits.MaxScore = resultDocument.Hits.Hits[0].Score;
            }
            return resultDocument;
        }

        public static ProductVendorResultDocument DecodeUniqueVendorResults(ISearchResponse<object> searchResults, string aggregationKey)
        {
            ProductVendorResultDocument result = new ProductVendorResultDocument();

            result.Aggregations = new VendorAggregationsDocument();

            result.Aggregations.Hit = new ProductVendorHitDocument
            {
                Buckets = new List<AggregationBucketDocument>()
            };

            // aggregationKey names the terms aggregation to read; it must be present in the
            // response, as Buckets is read with no null check.
            foreach (var vendorResult in searchResults.Aggregations.Terms(aggregationKey).Buckets)
            {
                result.Aggregations.Hit.Buckets.Add(_mapper.Map<AggregationBucketDocument>(vendorResult));
            }

            return result;
        }

        public static MultiSearchProgressiveFilterDocument DecodeValidSearchOptionAndVendorValues(MultiSearchResponse results, List<ProgressiveFilterInformation> filters)
        {
            MultiSearchProgressiveFilterDocument resultDocument = new MultiSearchProgressiveFilterDocument();
            resultDocument.Responses = new List<CategoryTermsAggregationResultDocument>();

            foreach (var filter in filters)
            {
                // Each facet's search is looked up by name: a filter with FacetName "color" reads
                // the search named "color_query" and its terms aggregation named "color", so the
                // request builder must use both names.
                var searchResult = results.GetResponse<object>(filter.FacetName + "_query");
                CategoryTermsAggregationResultDocument optionAggregationResult = new CategoryTermsAggregationResultDocument();
                optionAggregationResult.Aggregations = new Dictionary<string, ProgressiveFilterHitDocument>();
                var terms = new List<AggregationBucketDocument>();

                foreach (var bucket in searchResult.Aggregations.Terms(filter.FacetName).Buckets)
                {
                    terms.Add(_mapper.Map<AggregationBucketDocument>(bucket));
                }

                // Each response document holds one dictionary entry keyed by the facet name, and
                // responses keep the order of the filters list.
                optionAggregationResult.Aggregations.Add(filter.FacetName, new ProgressiveFilterHitDocument()
                {
                    Buckets = terms
                });
                resultDocument.Responses.Add(optionAggregationResult);
            }

            return resultDocument;
        }

        public static int DecodeFilteredCategoryProductsCount(CountResponse results)
        {
            // Count is a long and is narrowed to int here.
            return (int)results.Count;
        }

        public static CategoryProductResultDocument DecodeCompressedVendorResults(ISearchResponse<object> searchResults)
        {
            // Only aggregations are filled; Hits is left unset on this document.
            CategoryProductResultDocument resultDocument = new CategoryProductResultDocument();

            resultDocument.Aggregations = new CategoryProductAggregationsDocument();

            resultDocument.Aggregations.Reviews = new ReviewHitDocument
            {
                Buckets = new List<AggregationBucketDocument>()
            };
            resultDocument.Aggregations.Vendors = new ProductVendorHitDocument
            {
                Buckets = new List<AggregationBucketDocument>()
            };

            // Unlike DecodeFilteredCategoryProductResults, both "vendors" and "reviews" must be
            // present here, since neither Terms result is checked for null.
            foreach (var result in searchResults.Aggregations.Terms("vendors").Buckets)
            {
                resultDocument.Aggregations.Vendors.Buckets.Add(_mapper.Map<AggregationBucketDocument>(result));
            }

            foreach (var result in searchResults.Aggregations.Terms("reviews").Buckets)
            {
                resultDocument.Aggregations.Reviews.Buckets.Add(_mapper.Map<AggregationBucketDocument>(result));
            }

            return resultDocument;
        }

        public static SiteSearchForumThreadResultDocument DecodeSiteWideFilteredForumThreadResults(ISearchResponse<object> results)
        {
            SiteSearchForumThreadResultDocument resultDocument = new SiteSearchForumThreadResultDocument()
            {
                ForumThreads = new List<SiteSearchCommonResultDocument>()
            };

            // Reads hits through a JSON copy of the response, so name and fixed URL come from each
            // hit's fields section as GeneralForumThreadResultDocument lays it out.
            var generalResultDocument = JsonConvert.DeserializeObject<GeneralForumThreadResultDocument>(JsonConvert.SerializeObject(results));

            foreach (var hit in generalResultDocument.Hits.Hits)
            {
                var document = new SiteSearchCommonResultDocument
                {
                    ContentName = hit.Fields.Name,
                    Id = hit.Id,
                    Score = hit.Score,
                    FixedUrl = hit.Fields.FixedUrl
                };
                resultDocument.ForumThreads.Add(document);
            }

            return resultDocument;
        }

        public static GeneralArticleResultDocument DecodeArticleSearchArticleResults(ISearchResponse<object> results)
        {
            GeneralArticleResultDocument resultDocument = JsonConvert.DeserializeObject<GeneralArticleResultDocument>(JsonConvert.SerializeObject(results));
            // Without hit metadata the total is left as the JSON copy produced it.
            if (results.HitsMetadata != null)
            {
                resultDocument.Hits.Total = (int)results.HitsMetadata.Total.Value;
            }
            return resultDocument;
        }

        public static SiteSearchAllResultsListDocument DecodeSiteWideFilteredAllContentResults(ISearchResponse<object> results)
        {
            SiteSearchAllResultsListDocument resultDocument = new SiteSearchAllResultsListDocument();
            resultDocument.ResultList = new List<SiteSearchAllResultDocument>();
            var docElements = new List<string>();

            // Synopsis values are collected from the response's field values, one for each entry
            // in Fields.
            if (results.Fields.FirstOrDefault() != null)
            {
                foreach (var field in results.Fields)
                {
                    docElements.Add(field.Value<string>("synopsis"));
                }
            }

            var generalResultDocument = JsonConvert.DeserializeObject<GeneralAllContentResultDocument>(JsonConvert.SerializeObject(results));
            var count = 0;
            foreach (var hit in generalResultDocument.Hits.Hits)
            {
                var document = new SiteSearchAllResultDocument();
                var commonResult = new SiteSearchCommonResultDocument
                {
                    ContentName = hit.Source?.Name,
                    FixedUrl = hit.Source?.FixedUrl,
                    Id = hit.Id,
                    Score = hit.Score,
                    HasImage = hit.Source?.HasImage ?? false,
                };

                // A thumbnail code alone marks the result as having an image, even when HasImage
                // was false.
                if (!string.IsNullOrEmpty(hit.Source?.ThumbNailImageCode))
                {
                    commonResult.HasImage = true;
                }

                if (docElements.Any())
                {
                    // Synopses are matched to hits by position: the third hit gets the third
                    // synopsis. This needs at least as many synopses as hits, since ElementAt
                    // throws once the list runs out.
                    commonResult.Synopsis = docElements.ElementAt(count);
                    count++;
                }
                document.ContentType = hit.Type;
                // Null-conditional access leaves the name null when a hit has no source or no
                // article type.
                document.ArticleTypeName = hit.Source?.ArticleType?.Name;
                document.CommonResult = commonResult;
                resultDocument.ResultList.Add(document);
            }
            return resultDocument;
        }

        /// <summary>
        /// Same per-hit mapping as DecodeSiteWideFilteredProductResults, unlike
        /// DecodeSiteWideFilteredCategoryResults, which builds categories from aggregation buckets.
        /// </summary>
        public static SiteSearchCategoryResultDocument DecodeSiteWideFilteredCategoryWithScore(ISearchResponse<ProductResponseModel> results)
        {
            var categoryResult = new SiteSearchCategoryResultDocument
            {
                Categories = new List<SiteSearchCommonResultDocument>()
            };
            foreach (var result in results.Hits)
            {
                categoryResult.Categories.Add(_mapper.Map<SiteSearchCommonResultDocument>(result));
            }
            return categoryResult;
        }

        /// <summary>
        /// Copies each list into a dictionary keyed by SpecificationId; a duplicate id within one
        /// list makes Dictionary.Add throw ArgumentException, while the same id may appear once in
        /// each of the two dictionaries.
        /// </summary>
        public static SpecificationTypeDocument MapSpecifications(SpecificationTypeModel specs)
        {
            SpecificationTypeDocument document = new SpecificationTypeDocument();

            document.SearchDisabledSpecs = new Dictionary<int, SpecificationDocument>();
            document.SearchEnabledSpecs = new Dictionary<int, SpecificationDocument>();

            foreach (var spec in specs.SearchEnabledSpecs)
            {
                document.SearchEnabledSpecs.Add(spec.SpecificationId, _mapper.Map<SpecificationDocument>(spec));
            }

            foreach (var spec in specs.SearchDisabledSpecs)
            {
                document.SearchDisabledSpecs.Add(spec.SpecificationId, _mapper.Map<SpecificationDocument>(spec));
            }

            return document;
        }

        /// <summary>
        /// Same conversion for the boosted form carried in decoded hits' fields, as used by the
        /// product decoders above.
        /// </summary>
        public static SpecificationTypeDocument MapSpecifications(BoostedSpecificationTypeDocument specs)
        {
            SpecificationTypeDocument document = new SpecificationTypeDocument();

            document.SearchDisabledSpecs = new Dictionary<int, SpecificationDocument>();
            document.SearchEnabledSpecs = new Dictionary<int, SpecificationDocument>();

            foreach (var spec in specs.SearchEnabledSpecs)
            {
                document.SearchEnabledSpecs.Add(spec.SpecificationId, _mapper.Map<SpecificationDocument>(spec));
            }

            foreach (var spec in specs.SearchDisabledSpecs)
            {
                document.SearchDisabledSpecs.Add(spec.SpecificationId, _mapper.Map<SpecificationDocument>(spec));
            }

            return document;
        }
        #endregion
        #region LogicHelpers

        /// <summary>
        /// Builds one header and body pair in the newline-delimited multi-search format, where each
        /// line is a separate JSON object, so the body has to be a single line.
        /// </summary>
        public static string BuildMultiSearchQuery(string metadata, string originalQuery)
        {
            StringBuilder multiSearch = new StringBuilder();
            //Remove carriage return and linefeed characters from the original query
            originalQuery = originalQuery.Replace(Environment.NewLine, string.Empty);
            // A lone "\r" or "\n" survives the Environment.NewLine replace, for example in a query
            // that uses "\n" as its only line break on Windows, so each is stripped separately.
            originalQuery = originalQuery.Replace("\r", string.Empty).Replace("\n", string.Empty);

            //Build multi search header
            multiSearch.AppendLine(metadata);
            // AppendLine ends both lines with Environment.NewLine, so the output of several calls
            // can be joined into one multi-search body.
            multiSearch.AppendLine(originalQuery);

            // For example a body of "{", a line break, "size": 0, a line break, "}" is appended as
            // {"size": 0}.
            return multiSearch.ToString();
        }
        #endregion
    }
}
