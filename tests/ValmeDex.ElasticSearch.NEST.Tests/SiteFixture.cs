/*
 * Starts one server per test run and fills site 1's product, article, vendor and forum-thread
 * indexes, so every class in the "site" collection reads the same data. StartStandIn runs the
 * server's Main on a background thread and waits until its port accepts a TCP connection. Only
 * then does the constructor create the four indexes and bulk-index the documents, keeping the four
 * bulk responses for IndexingTests. Products and Articles derive ids, options and values from a
 * few arguments each, so the tests' expected results can be traced back here.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Sockets;
using System.Threading;
using VerticalPlatform.Elastic.Core.QueryBuilders.Document;
using VerticalPlatform.Elastic.Core.SearchModels;
using Xunit;

namespace ValmeDex.ElasticSearch.NEST.Tests
{
    /// <summary>
    /// Starts the Elasticsearch stand-in on the port the app settings name, then creates site 1's
    /// indexes and indexes its documents through ElasticSearchIndexing, as a caller would.
    /// </summary>
    public class SiteFixture
    {
        /// <summary>
        /// The site id doubles as the prefix of the index names, as in "1_product", and as the
        /// Index value in Info's parameters.
        /// </summary>
        public const string Site = "1";

        /// <summary>
        /// Guards started, so concurrent callers of StartStandIn launch only one server thread.
        /// </summary>
        private static readonly object StartLock = new object();

        private static bool started;

        public SiteFixture()
        {
            // The server must accept connections before any index call, so it is started first.
            StartStandIn();
            var indexing = new ElasticSearchIndexing();
            // Search group 5 gets boost 2 in both the product and the article index. Spec type 15
            // gets boost 3 in the product index only.
            var searchGroupBoosts = new Dictionary<int, int> { { 5, 2 } };
            indexing.CreateProductIndex("1_product", "standard", null, searchGroupBoosts, new Dictionary<int, int> { { 15, 3 } });
            indexing.CreateArticleIndex("1_article", "standard", null, searchGroupBoosts);
            indexing.CreateVendorIndex("1_vendor", "standard", null);
            indexing.CreateForumThreadIndex("1_forumThread", "standard", null);
            // The bulk calls take the site prefix, not an index name, and the method picks the
            // index kind.
            ProductResponse = indexing.IndexProductBulk(Products(), Site, null);
            ArticleResponse = indexing.IndexArticleBulk(Articles(), Site, null);
            VendorResponse = indexing.IndexVendorBulk(new List<SearchVendorModel>
            {
                new SearchVendorModel { ContentId = 11, SiteId = 1, ContentName = "Acme Pumps", DisplayName = "Acme Pumps", FixedUrl = "/acme" },
                new SearchVendorModel { ContentId = 12, SiteId = 1, ContentName = "Bolt Pumps", DisplayName = "Bolt Pumps", FixedUrl = "/bolt" },
                new SearchVendorModel { ContentId = 13, SiteId = 1, ContentName = "Corex Pumps", DisplayName = "Corex Pumps", FixedUrl = "/corex" }
            }, Site, null);
            // Thread 703 has no posts and post 802 has no subject, so an empty post list and a
            // missing subject are both indexed.
            ForumThreadResponse = indexing.IndexForumThreadBulk(new List<SearchForumThreadModel>
            {
                new SearchForumThreadModel { ContentId = 701, SiteId = 1, ContentName = "Pump noise", FixedUrl = "/f/701", ForumTitle = "Pumps", Status = "open", Posts = new List<SearchForumPostModel> { new SearchForumPostModel { ContentId = 801, Subject = "Noise", Post = "My pump hums" } } },
                new SearchForumThreadModel { ContentId = 702, SiteId = 1, ContentName = "Valve leak", FixedUrl = "/f/702", ForumTitle = "Valves", Status = "open", Posts = new List<SearchForumPostModel> { new SearchForumPostModel { ContentId = 802, Post = "The valve on my pump leaks" } } },
                new SearchForumThreadModel { ContentId = 703, SiteId = 1, ContentName = "Motor sizes", FixedUrl = "/f/703", ForumTitle = "Motors", Status = "open" }
            }, Site, null);
        }

        public BulkDeleteResponseDocument ProductResponse { get; }

        public BulkDeleteResponseDocument ArticleResponse { get; }

        public BulkDeleteResponseDocument VendorResponse { get; }

        public BulkDeleteResponseDocument ForumThreadResponse { get; }

        public static void StartStandIn()
        {
            lock (StartLock)
            {
                // Once a connection has succeeded, later calls return at once without starting
                // another server thread.
                if (started)
                {
                    return;
                }

                // A missing or non-numeric setting makes int.Parse throw below, and the
                // SocketException handler does not catch that.
                var port = ConfigurationManager.AppSettings["VerticalPlatform.ElasticSearch.SearchProvider.ServerPort"];
                // The thread is a background thread, so it does not keep the test process alive
                // after the tests finish.
                new Thread(() => ElasticsearchStandIn.Program.Main(new[] { port })) { IsBackground = true }.Start();
                // Up to 100 attempts, 100 ms apart, give about ten seconds. If none connects, the
                // loop ends with started still false and no exception.
                for (var attempt = 0; attempt < 100 && !started; attempt++)
                {
                    try
                    {
                        // The connection is only a probe: opening it proves the port listens, and
                        // disposing it closes it at once.
                        using (new TcpClient("127.0.0.1", int.Parse(port)))
                        {
                            started = true;
                        }
                    }
                    catch (SocketException)
                    {
                        Thread.Sleep(100);
                    }
                }
            }
        }

        /// <summary>
        /// Derives most fields from id and rank. For example, Product(103, …, rank 1, price null,
        /// …) gets option 501, the value "brass", spec 1030 "brass" and spec 1031 "1 kg". A null
        /// price leaves UsdPrice null but sets the vendor price to 0. RankWeight 0.5, Completeness
        /// 80 and BusinessValue 10 are the numbers the ranking test sums.
        /// </summary>
        private static SearchProductModel Product(int id, string name, int vendorId, string vendorName, int categoryId, string categoryName, int rank, decimal? price, int country)
        {
            return new SearchProductModel
            {
                ContentId = id,
                SiteId = 1,
                ContentName = name,
                DisplayName = name,
                FixedUrl = "/p/" + id,
                Catalog = "CAT-" + id,
                Rank = rank,
                RankWeight = 0.5,
                SearchRank = rank,
                Completeness = 80,
                BusinessValue = 10,
                ManufacturerId = vendorId,
                ManufacturerName = vendorName,
                UsdPrice = price,
                HasImage = true,
                ShowInMatrix = true,
                Countries = new List<int> { country },
                Reviews = new List<int> { 900 + id },
                Categories = new List<SearchCategoryModel> { new SearchCategoryModel { ContentId = categoryId, ContentName = categoryName, ShortName = categoryName } },
                Vendors = new List<SearchProductVendorModel>
                {
                    new SearchProductVendorModel { ContentId = vendorId, Name = vendorName, Prices = new List<SearchPriceModel> { new SearchPriceModel { Currency = 1, Price = price ?? 0 } } }
                },
                SearchOptions = new List<int> { 500 + rank },
                GroupedOptions = new Dictionary<int, List<int>> { { 5, new List<int> { 500 + rank } } },
                SearchGroups = new List<SearchSearchGroupModel> { new SearchSearchGroupModel { Id = 5, SearchOptionNames = rank > 2 ? "steel" : "brass" } },
                Specifications = new SearchSpecificationTypeModel
                {
                    SearchEnabledSpecs = new List<SearchSpecificationModel> { new SearchSpecificationModel { SpecificationId = id * 10, SpecTypeId = 15, Value = rank > 2 ? "steel" : "brass" } },
                    SearchDisabledSpecs = new List<SearchSpecificationModel> { new SearchSpecificationModel { SpecificationId = id * 10 + 1, SpecTypeId = 16, Value = rank + " kg" } }
                },
                Articles = new List<SearchProductArticleModel> { new SearchProductArticleModel { Id = 1, Name = "News", Count = 1 } }
            };
        }

        /// <summary>
        /// Four products in category 7 (pumps) and one in category 8 (valves); vendors 11 and 12.
        /// </summary>
        public static List<SearchProductModel> Products()
        {
            return new List<SearchProductModel>
            {
                Product(101, "Alpha Pump", 11, "Acme", 7, "Pumps", 3, 50m, 0),
                Product(102, "Beta Pump", 12, "Bolt", 7, "Pumps", 4, 30m, 2),
                Product(103, "Gamma Pump", 11, "Acme", 7, "Pumps", 1, null, 3),
                Product(104, "Delta Pump", 12, "Bolt", 7, "Pumps", 2, 40m, 0),
                Product(105, "Omega Valve", 11, "Acme", 8, "Valves", 3, 20m, 0)
            };
        }

        /// <summary>
        /// Derives values from the id: CommentCount is id - 200, the author 300 + id, the sections
        /// 400 + id on page 1 and 500 + id on page 2, and the custom property 600 + type id. So 201
        /// gets comment count 1, author 501, sections 601 and 701, and property 601. Tags hold the
        /// lower-cased type name.
        /// </summary>
        private static SearchArticleModel Article(int id, string name, int typeId, string typeName, int vendorId, int productId, int featured, int published)
        {
            return new SearchArticleModel
            {
                ContentId = id,
                SiteId = 1,
                ContentName = name,
                DisplayName = name,
                FixedUrl = "/a/" + id,
                Synopsis = "About " + name,
                ArticleType = new SearchArticleTypeModel { Id = typeId, Name = typeName },
                VendorIds = new List<int> { vendorId },
                ArticleProductIds = new List<int> { productId },
                Categories = new List<int> { 7 },
                SearchOptions = new List<int> { 503 },
                Countries = new List<int> { 0 },
                FeaturedId = featured,
                PublishedDate = published,
                CommentCount = id - 200,
                Tags = new List<string> { typeName.ToLowerInvariant() },
                Authors = new List<SearchAuthorModel> { new SearchAuthorModel { ContentId = 300 + id, FirstName = "Ann" + id, LastName = "Lee", Title = "Dr" } },
                Sections = new List<SearchSectionModel> { new SearchSectionModel { ContentId = 400 + id, PageNumber = 1, Title = "Intro" }, new SearchSectionModel { ContentId = 500 + id, PageNumber = 2, Title = "More" } },
                CustomProperties = new List<SearchCustomPropertyModel> { new SearchCustomPropertyModel { ContentId = 600 + typeId, ContentName = "Colour", CustomPropertyType = "colour", Value = "red" } }
            };
        }

        /// <summary>
        /// The published date as the index keeps it: year and day of year, for example 2024045.
        /// </summary>
        public static int PublishedDate(DateTime date)
        {
            // Day of year never exceeds 366, so the thousands keep the year apart and comparing
            // these integers orders the dates correctly.
            return date.Year * 1000 + date.DayOfYear;
        }

        /// <summary>
        /// Three articles: two news (type 1) and one review (type 2); 203 was published two years
        /// ago, the others today.
        /// </summary>
        public static List<SearchArticleModel> Articles()
        {
            // Dates are taken from DateTime.Today when the fixture is built, so 201 and 202 stay
            // inside the recent window of the article tests while 203 stays outside it.
            return new List<SearchArticleModel>
            {
                Article(201, "Pump maintenance", 1, "News", 11, 101, 2, PublishedDate(DateTime.Today)),
                Article(202, "Pump review", 2, "Review", 12, 102, 4, PublishedDate(DateTime.Today)),
                Article(203, "Pump history", 1, "News", 11, 102, 0, PublishedDate(DateTime.Today.AddYears(-2)))
            };
        }
    }

    /// <summary>
    /// Ties the name "site" used by [Collection] to one SiteFixture shared by all those classes.
    /// xUnit builds it once and runs that collection's tests one at a time.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }
}
