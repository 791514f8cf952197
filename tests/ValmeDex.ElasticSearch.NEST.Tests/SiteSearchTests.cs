/*
 * Runs the site-wide search queries against a shared Elasticsearch site and checks articles
 * (grouped and flat), products, categories, vendors, forum threads, mixed content, wildcard
 * matches and the error path. Each test builds its request with Info.Site and asserts the exact
 * ids, their order and selected fields of the decoded results. One test feeds a hand-written
 * response straight to the decoder, and another points a request at an absent index to get the
 * exception.
 */
using System.IO;
using System.Linq;
using System.Text;
using Nest;
using ValmeDex.ElasticSearch.NEST.Exceptions;
using Xunit;

namespace ValmeDex.ElasticSearch.NEST.Tests
{
    /// <summary>
    /// Being in the "site" collection lets xUnit give every test here the same SiteFixture
    /// instance, and these tests do not run in parallel with the collection's other tests.
    /// </summary>
    [Collection("site")]
    public class SiteSearchTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test gets its own
        /// ElasticSearchQueries.
        /// </summary>
        private readonly ElasticSearchQueries queries = new ElasticSearchQueries();

        /// <summary>
        /// The fixture parameter is never used; the class takes it only as the fixture of its
        /// collection.
        /// </summary>
        public SiteSearchTests(SiteFixture site)
        {
        }

        [Fact]
        public void ArticlesComeGroupedByArticleTypeAndAsAFlatList()
        {
            var grouped = queries.SearchSiteWideFilteredArticlesWithGroup(Info.Site("pump"));
            var flat = queries.SearchSiteWideFilteredArticles(Info.Site("pump"));

            // Article 202 is the only Review, so it is alone in the second group and sits between
            // 201 and 203 in the flat list.
            Assert.Equal(new[] { "News", "Review" }, grouped.ArticleTypes.Select(t => t.ArticleTypeName));
            Assert.Equal(new[] { 201, 203 }, grouped.ArticleTypes[0].Articles.Select(a => a.Id));
            Assert.Equal(new[] { 202 }, grouped.ArticleTypes[1].Articles.Select(a => a.Id));
            Assert.Equal(new[] { 201, 202, 203 }, flat.Select(a => a.Id));
            Assert.Equal("Pump review", flat[1].ContentName);
            Assert.All(flat, a => Assert.True(a.Score > 0));
        }

        [Fact]
        public void ProductsMatchTheTextInTheCountryOrInCountryZero()
        {
            var products = queries.SearchSiteWideFilteredProducts(Info.Site("pump")).Products;

            Assert.Equal(new[] { 101, 102, 104 }, products.Select(p => p.Id));
            Assert.Equal("/p/102", products[1].FixedUrl);
            Assert.All(products, p => Assert.Equal(1.5, p.Score));
        }

        [Fact]
        public void CategoriesComeFromTheMatchingProducts()
        {
            var categories = queries.SearchSiteWideFilteredCategories(Info.Site("pump")).Categories;
            var withScore = queries.SearchSiteWideFilteredCategoriesWithScore(Info.Site("valve", 0)).Categories;

            Assert.Equal(new[] { 7 }, categories.Select(c => c.Id));
            Assert.Equal(new[] { 105 }, withScore.Select(c => c.Id));
            Assert.Equal(1.5, withScore[0].Score);
        }

        [Fact]
        public void VendorsAreKeptOnlyWhenTheyHaveMatchingProductsOrArticles()
        {
            var vendors = queries.SearchSiteWideFilteredVendors(Info.Site("pumps")).Vendors;

            // Vendor 12 comes before 11, so the result order comes from the search and not from
            // the ids.
            Assert.Equal(new[] { 12, 11 }, vendors.Select(v => v.Id));
            Assert.Equal("Bolt Pumps", vendors[0].ContentName);
        }

        [Fact]
        public void ForumThreadsMatchTheirOwnTextAndTheirPosts()
        {
            var threads = queries.SearchSiteWideFilteredForumThreads(Info.Site("pump")).ForumThreads;
            // The second word narrows the hits to 701 alone, so a thread must match every word.
            var everyWord = queries.SearchSiteWideFilteredForumThreads(Info.Site("pump hums")).ForumThreads;

            Assert.Equal(new[] { 701, 702 }, threads.Select(t => t.Id));
            Assert.Equal("/f/702", threads[1].FixedUrl);
            Assert.Equal(new[] { 701 }, everyWord.Select(t => t.Id));
        }

        [Fact]
        public void AllContentListsProductsAndArticlesWithTheirIndex()
        {
            var results = queries.SearchSiteWideFilteredAllContent(Info.Site("review")).ResultList;

            Assert.Single(results);
            Assert.Equal("1_article", results[0].ContentType);
            Assert.Equal("Review", results[0].ArticleTypeName);
            Assert.Equal(202, results[0].CommonResult.Id);
            // A different word checks that product hits are labelled with the 1_product index and
            // that at least one of them has HasImage set.
            Assert.Contains(queries.SearchSiteWideFilteredAllContent(Info.Site("alpha")).ResultList, r => r.ContentType == "1_product" && r.CommonResult.HasImage);

            // This hit has an _index, an _id and a score but no _source, which is the smallest hit
            // the decoder has to accept.
            var withoutSource = "{\"hits\":{\"total\":{\"value\":1,\"relation\":\"eq\"},\"hits\":[{\"_index\":\"1_product\",\"_id\":\"101\",\"_score\":1.0}]}}";
            // The client's own serializer parses this JSON into the same response type that a live
            // search returns.
            var response = ElasticSearchClient.GetClient().RequestResponseSerializer.Deserialize<SearchResponse<object>>(new MemoryStream(Encoding.UTF8.GetBytes(withoutSource)));
            var decoded = ElasticSearchUtility.DecodeSiteWideFilteredAllContentResults(response).ResultList.Single();
            Assert.Equal(101, decoded.CommonResult.Id);
            // With no source document, the id is taken from _id and HasImage stays false.
            Assert.False(decoded.CommonResult.HasImage);
        }

        [Fact]
        public void WildcardSearchesMatchTheWholeDisplayName()
        {
            Assert.Equal(new[] { 101 }, queries.SearchSiteWideProductsWithWildcard(Info.Site("Alpha Pum?")).Products.Select(p => p.Id));
            Assert.Equal(new[] { 102 }, queries.SearchSiteWideCategoriesWithWildcard(Info.Site("?eta Pump")).Categories.Select(c => c.Id));
            Assert.Equal(new[] { 202 }, queries.SearchSiteWideArticlesWithWildcard(Info.Site("Pump revie?")).Select(a => a.Id));
            // One word that covers only part of a display name matches nothing, because the
            // pattern has to match the whole name.
            Assert.Empty(queries.SearchSiteWideProductsWithWildcard(Info.Site("Pump")).Products);
        }

        [Fact]
        public void AFailedSearchThrowsElasticRequestExceptionWithTheServersError()
        {
            var info = Info.Site("pump");
            // An index that does not exist makes the server reply with index_not_found_exception,
            // and that text must reach the caller in the ElasticRequestException message.
            info.Index = "nosuchsite";

            var error = Assert.Throws<ElasticRequestException>(() => queries.SearchSiteWideFilteredProducts(info));
            Assert.Contains("index_not_found_exception", error.Message);
        }
    }
}
