/*
 * Checks the admin search calls of ElasticSearchQueries, the raw ExecuteSearch call of
 * ElasticQueries, and the static text helpers of SearchHelper, ElasticSearchUtility and
 * ElasticSearchQueries. Every query test reads documents that the shared SiteFixture indexed for
 * site 1 before any test in the "site" collection runs. The expected ids, counts and scores
 * therefore follow from that fixture's products and articles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using ValmeDex.ElasticSearch.NEST.Helpers;
using ValmeDex.ElasticSearch.NEST.Query;
using VerticalPlatform.Elastic.Core.Data.CompositeEntities;
using VerticalPlatform.Elastic.Core.Enums;
using VerticalPlatform.Elastic.Core.QueryBuilders.Document;
using Xunit;

namespace ValmeDex.ElasticSearch.NEST.Tests
{
    [Collection("site")]
    public class AdminAndOtherTests
    {
        private readonly ElasticSearchQueries queries = new ElasticSearchQueries();

        /// <summary>
        /// The fixture parameter is unused. It only receives the collection's shared instance,
        /// whose construction has already filled the indexes.
        /// </summary>
        public AdminAndOtherTests(SiteFixture site)
        {
        }

        [Fact]
        public void AdminCategorySearchGivesTheQueryTextResultsAndTimings()
        {
            var all = queries.GetAdminCategorySearchInfo(Info.Category(), new AdminCategorySearchInformation());
            var featured = queries.GetAdminCategorySearchFeaturedInfo(Info.Featured(), new AdminCategorySearchInformation());
            // Vendors are passed in the order 12, then 11. So vendor 12's products 102 and 104
            // come before vendor 11's 101 and 103 in the order asserted below.
            var compressed = queries.GetAdminVendorCompressedCategorySearchInfo(Info.Category(), new AdminCategorySearchInformation(), new List<int> { 12, 11 });
            var compressedFeatured = queries.GetAdminVendorCompressedCategorySearchFeaturedInfo(Info.Featured(), new AdminCategorySearchInformation(), new List<int> { 11 });

            Assert.Contains("\"categories.content_id\"", all.AllProductsSearchQuery);
            Assert.Equal(4, all.AllProductResults.Hits.Total);
            // Took is the server's own timing, so the reported search time must equal it. The
            // decoding time only has to be non-negative.
            Assert.Equal(all.AllProductResults.Took, all.AllProductsElasticSearchTime);
            Assert.True(all.AllProductsDecodingTime >= 0);
            Assert.Equal(new[] { 102, 101 }, featured.FeaturedProductsResults.Hits.Hits.Select(h => h.Id));
            Assert.Contains("\"search_rank\"", featured.FeaturedProductsSearchQuery);
            Assert.Equal(new[] { 102, 104, 101, 103 }, compressed.AllProductResults.Hits.Hits.Select(h => h.Id));
            // The compressed query is a multi-search body with one "{}" header line per listed
            // vendor, so two vendors give exactly two such lines.
            Assert.Equal(2, compressed.AllProductsSearchQuery.Split(Environment.NewLine).Count(line => line == "{}"));
            Assert.Equal(new[] { 101 }, compressedFeatured.FeaturedProductsResults.Hits.Hits.Select(h => h.Id));
        }

        [Fact]
        public void AdminSiteSearchScoresEachContentType()
        {
            var scores = queries.GetAdminSiteSearchInfo(Info.Site("pump"));

            // Products 101 and 104 are listed under country 0 and 102 under country 2, so all
            // three match "pump" for the default country 2. Product 103 is listed only in country
            // 3 and 105 is the valve, so both are absent.
            Assert.Equal(new[] { 201, 202, 203 }, scores[ContentType.Article].Keys.OrderBy(k => k));
            Assert.All(scores[ContentType.Article].Values, score => Assert.True(score > 0));
            Assert.Equal(new Dictionary<int, double> { { 101, 1.5 }, { 102, 1.5 }, { 104, 1.5 } }, scores[ContentType.Product]);
            Assert.Equal(new Dictionary<int, double> { { 7, 1.5 } }, scores[ContentType.Category]);
        }

        [Fact]
        public void ExecuteSearchAnswersTheServersJson()
        {
            // The arguments 1 and 2 skip one hit and take two, which leaves 102 and 103. The total
            // of 7 counts the four pump products and the three pump articles across both indexes.
            var answer = JObject.Parse(new ElasticQueries().ExecuteSearch("1_product,1_article", 1, 2, "{\"match\":{\"name\":\"pump\"}}"));

            Assert.Equal(7, (int)answer["hits"]["total"]["value"]);
            Assert.Equal(new[] { "102", "103" }, answer["hits"]["hits"].Select(h => (string)h["_id"]));
        }

        [Fact]
        public void LabelsForTheAdminScreens()
        {
            Assert.Equal("Catalog Number", SearchHelper.GetProductSearchFieldName(ProductSearchField.Catalog));
            Assert.Equal("categories.short_name", SearchHelper.GetProductSearchFieldValue(ProductSearchField.CategoryShortName));
            Assert.Equal("Alphabetical Index", SearchHelper.GetSearchGroupDisplayMethod(ListType.AlphabeticalIndex));
            Assert.Equal("None", SearchHelper.GetSearchGroupNavigationLevel(NavigationLevel.Cross));
        }

        [Fact]
        public void SearchTextIsCleanedAndEscaped()
        {
            // The inner "and", the word "the" and the brackets disappear, but the leading "and"
            // stays. The removed pieces leave a double space and a trailing space.
            Assert.Equal("and pump valve  kit ", SearchHelper.RemoveSpecialCharacters("and pump and valve (the kit)"));
            Assert.Equal("pump  seal", SearchHelper.RemoveSpecialCharacters("pump&reg;/seal"));
            Assert.Null(SearchHelper.RemoveSpecialCharacters(null));
            // The expected value is a verbatim string, so each escaped character is preceded by
            // two literal backslashes.
            Assert.Equal(@"a\\+b\\-c\\:d", SearchHelper.EscapeCommandCharacters("a+b-c:d"));
        }

        [Fact]
        public void MultiSearchLinesHoldNoLineBreaksOfTheirOwn()
        {
            // The second query holds both a CRLF and a lone CR. The expected text shows both
            // removed and each query ended with Environment.NewLine, so the multi-search body
            // keeps one line per query.
            var text = ElasticSearchUtility.BuildMultiSearchQuery("{}", "{\r\n\"size\":1,\r\"from\":0}");

            Assert.Equal("{}" + Environment.NewLine + "{\"size\":1,\"from\":0}" + Environment.NewLine, text);
        }

        [Fact]
        public void CommaSeparatedStringJoinsTheSelectedValues()
        {
            var items = new List<SiteSearchCommonResultDocument> { new SiteSearchCommonResultDocument { Id = 3 }, new SiteSearchCommonResultDocument { Id = 8 } };

            Assert.Equal("3,8", ElasticSearchQueries.GetCommaSeparatedString(items, x => x.Id));
            // An empty list gives an empty string, not null.
            Assert.Equal(string.Empty, ElasticSearchQueries.GetCommaSeparatedString(new List<SiteSearchCommonResultDocument>(), x => x.Id));
        }
    }
}
