/*
 * Checks the category-listing, featured, vendor-compressed, progressive-filter and ranking queries
 * of ElasticSearchQueries against SiteFixture's products. Category 7, the Info.Category default,
 * holds 101 to 104, while 105 sits in category 8 and never appears. The private Ids helper keeps
 * the query's own order, so filter tests sort the ids themselves and sorting tests do not. For 101
 * to 104, the search option is 500 + rank, ranks above 2 carry "steel" and the rest "brass",
 * prices are 50, 30, null and 40, and countries are 0, 2, 3 and 0.
 */
using System.Collections.Generic;
using System.Linq;
using VerticalPlatform.Elastic.Core.Data.CompositeEntities;
using VerticalPlatform.Elastic.Core.Data.Entities;
using VerticalPlatform.Elastic.Core.Enums;
using Xunit;

namespace ValmeDex.ElasticSearch.NEST.Tests
{
    [Collection("site")]
    public class CategoryTests
    {
        private readonly ElasticSearchQueries queries = new ElasticSearchQueries();

        public CategoryTests(SiteFixture site)
        {
        }

        private IEnumerable<int> Ids(CategorySearchInformation info)
        {
            return queries.SearchFilteredCategoryProducts(info).Hits.Hits.Select(h => h.Id);
        }

        [Fact]
        public void CategoryListingReturnsTheCategorysProductsWithTheirFieldsAndTotals()
        {
            var info = Info.Category();
            info.SortBy = "price";
            info.SortOrder = "asc";
            info.RetrieveUniqueVendors = true;
            info.IncludeTotalProductData = true;

            var result = queries.SearchFilteredCategoryProducts(info);
            var idsOnly = queries.SearchSqlBasedCategoryProducts(Info.Category("pump"));

            Assert.Equal(4, result.Hits.Total);
            // Ascending price gives 102 (30), 104 (40) and 101 (50), then 103, whose price is
            // null.
            Assert.Equal(new[] { 102, 104, 101, 103 }, result.Hits.Hits.Select(h => h.Id));
            var first = result.Hits.Hits[0].Fields;
            Assert.Equal("Beta Pump", first.Name);
            Assert.Equal(30m, first.Vendors[0].Prices[0].Price);
            // Product 102 has rank 4, so its enabled spec 1020 is "steel" and its disabled spec
            // 1021 is "4 kg".
            Assert.Equal("steel", first.Specifications.SearchEnabledSpecs[1020].Value);
            Assert.Equal("4 kg", first.Specifications.SearchDisabledSpecs[1021].Value);
            Assert.Equal(new[] { 11, 12 }, result.Aggregations.Vendors.Buckets.Select(b => b.Term).OrderBy(t => t));
            Assert.Equal(4, result.Aggregations.Hit.Terms.Count);
            // Each product carries one review id (900 + id), so four products give four review
            // buckets.
            Assert.Equal(4, result.Aggregations.Reviews.Buckets.Count);
            Assert.Equal(4, idsOnly.Hits.Total);
            // The SQL-based call returns hits without fields, so Name stays null on every one.
            Assert.All(idsOnly.Hits.Hits, h => Assert.Null(h.Fields.Name));
        }

        [Fact]
        public void CategoryCountCountsTheFilteredProducts()
        {
            var info = Info.Category();
            info.DiscardProductIds = "101,";

            Assert.Equal(4, queries.GetFilteredCategoryProductsCount(Info.Category()));
            // The trailing comma in "101," is accepted and removes exactly one product from the
            // count.
            Assert.Equal(3, queries.GetFilteredCategoryProductsCount(info));
        }

        [Fact]
        public void FeaturedProductsAreRanksThreeAndFourBySearchRank()
        {
            // Only 102 and 101, whose SearchRank is 4 and 3, come back, highest first.
            var featured = queries.SearchFeaturedProducts(Info.Featured());
            var sqlBased = queries.SearchSqlBasedFeaturedProducts(Info.Featured());

            Assert.Equal(new[] { 102, 101 }, featured.Hits.Hits.Select(h => h.Id));
            Assert.Equal(new[] { 102, 101 }, sqlBased.Hits.Hits.Select(h => h.Id));
            Assert.Contains("\"categories.content_id\"", featured.FeaturedProductsQuery);
            Assert.Contains("\"categories.content_id\"", sqlBased.FeaturedProductsQuery);
        }

        [Fact]
        public void VendorCompressedProductsListEachVendorsProductsInTurn()
        {
            // Vendors are listed as 12, then 11, so 12's products come first, each vendor's
            // ordered by rank: 102 (4), 104 (2), then 101 (3), 103 (1). The featured call lists 11
            // first, so 101 comes before 102.
            var products = queries.SearchVendorCompressedProducts(Info.Category(), new List<int> { 12, 11 });
            var featured = queries.SearchVendorCompressedFeaturedProducts(Info.Featured(), new List<int> { 11, 12 });

            Assert.Equal(new[] { 102, 104, 101, 103 }, products.Hits.Hits.Select(h => h.Id));
            Assert.Equal(4, products.Hits.Total);
            Assert.Equal(new[] { 101, 102 }, featured.Hits.Hits.Select(h => h.Id));
        }

        [Fact]
        public void CategoryVendorsAreCountedAndOrderedByTheirBestProduct()
        {
            var info = Info.Category();
            // With Size 0, the vendor terms are still counted: 11 and 12 each have two products in
            // category 7.
            info.Size = 0;
            var unique = queries.SearchUniqueVendors(info);
            var compressed = queries.SearchCompressedVendors(Info.Category(), 0);
            var featured = queries.SearchFeaturedCompressedVendors(Info.Featured(), 10);

            Assert.Equal(new[] { (11, 2L), (12, 2L) }, unique.Select(b => (b.Term, b.Count)).OrderBy(b => b.Term));
            Assert.Equal(new[] { 11, 12 }, compressed.Aggregations.Vendors.Buckets.Select(b => b.Term).OrderBy(t => t));
            Assert.Equal(4, compressed.Aggregations.Reviews.Buckets.Count);
            // The featured vendors come back with 12 first because its best product, 102, has rank
            // 4 against 101's 3.
            Assert.Equal(new[] { 12, 11 }, featured.Select(b => b.Term));
        }

        [Fact]
        public void ChildProductsAreTheListedIdsThatMatchTheText()
        {
            var info = Info.Category("pump");
            // Product 105 is listed but is the "Omega Valve", so the text "pump" leaves 101 and
            // 103. The trailing comma is accepted.
            info.ChildProductIds = "101,103,105,";

            Assert.Equal(new[] { 101, 103 }, queries.SearchChildProducts(info).Select(h => h.Id));
        }

        [Fact]
        public void ProgressiveFiltersGiveTheValuesStillValidWithTheirCounts()
        {
            var vendorFacet = new ProgressiveFilterInformation { FacetName = "vendor", ContentType = ContentType.VendorAspect, SearchInfo = Info.Category() };
            var groupFacet = new ProgressiveFilterInformation { FacetName = "material", ContentType = ContentType.SearchGroupAspect, ContentId = 5, SearchInfo = Info.Category() };
            // This vendor filter applies only to the second facet's search, so its counts cover
            // vendor 12's products: 104 with option 502 and 102 with 504.
            groupFacet.SearchInfo.FilterVendorIds = "12";

            var filters = queries.GetValidSearchOptionAndVendorValues(new List<ProgressiveFilterInformation> { vendorFacet, groupFacet });

            Assert.Equal(new Dictionary<int, long> { { 11, 2 }, { 12, 2 } }, filters[0].ValidContents);
            Assert.Equal(new Dictionary<int, long> { { 504, 1 }, { 502, 1 } }, filters[1].ValidContents);
            // An empty facet list gives an empty result, not an error.
            Assert.Empty(queries.GetValidSearchOptionAndVendorValues(new List<ProgressiveFilterInformation>()));
        }

        [Fact]
        public void SearchOptionsAreOredWithinAGroupAndAndedAcrossGroups()
        {
            var sameGroup = Info.Category();
            sameGroup.SearchOptions.Add(new SearchOption { Id = 503, SearchGroupId = 5 });
            sameGroup.SearchOptions.Add(new SearchOption { Id = 504, SearchGroupId = 5 });
            var twoGroups = Info.Category();
            twoGroups.SearchOptions.Add(new SearchOption { Id = 503, SearchGroupId = 5 });
            twoGroups.SearchOptions.Add(new SearchOption { Id = 501, SearchGroupId = 6 });

            // Options 503 and 504 share group 5 and are ORed, matching 101 and 102. Option 501
            // from group 6, which no product carries, is ANDed in and leaves nothing.
            Assert.Equal(new[] { 101, 102 }, Ids(sameGroup).OrderBy(i => i));
            Assert.Empty(Ids(twoGroups));
        }

        [Fact]
        public void VendorCountryRankAndDiscardFiltersNarrowTheListing()
        {
            var vendor = Info.Category();
            vendor.FilterVendorIds = "12";
            var country = Info.Category();
            country.Country = new Country { Id = 3 };
            var rank = Info.Category();
            rank.Rank = 2;
            var discard = Info.Category();
            discard.DiscardProductIds = "101,102";

            Assert.Equal(new[] { 102, 104 }, Ids(vendor).OrderBy(i => i));
            // Country 3 matches 103, listed there, and 101 and 104, listed under country 0.
            // Product 102 is listed only under country 2.
            Assert.Equal(new[] { 101, 103, 104 }, Ids(country).OrderBy(i => i));
            Assert.Equal(new[] { 104 }, Ids(rank));
            Assert.Equal(new[] { 103, 104 }, Ids(discard).OrderBy(i => i));
        }

        [Fact]
        public void SortKeysOrderTheListingAndPriceMissingStaysLast()
        {
            var priceDown = Info.Category();
            priceDown.SortBy = "Price";
            priceDown.SortOrder = "desc";
            var byName = Info.Category();
            byName.SortBy = "product";
            byName.SortOrder = "asc";
            var bySpec = Info.Category();
            bySpec.SortBy = "specification";
            bySpec.SortOrder = "asc";
            bySpec.SortBySearchEnabledSpec = false;

            // The capitalised "Price" still sorts by price: 50, 40, 30. Product 103, which has no
            // price, stays last in descending order too.
            Assert.Equal(new[] { 101, 104, 102, 103 }, Ids(priceDown));
            Assert.Equal(new[] { 101, 102, 104, 103 }, Ids(byName));
            // With SortBySearchEnabledSpec false, the sort uses the disabled spec values "1 kg" to
            // "4 kg", giving 103, 104, 101, 102.
            Assert.Equal(new[] { 103, 104, 101, 102 }, Ids(bySpec));
        }

        [Fact]
        public void AspectsLimitTheTextToTheirSpecificationsOrProductFields()
        {
            var specification = Info.Category("steel");
            specification.AspectContents.Add(new CategorySearchAspectContent { ContentType = ContentType.SpecificationAspect, ContentId = 15 });
            var productField = Info.Category("gamma");
            productField.AspectContents.Add(new CategorySearchAspectContent { ContentType = ContentType.ProductAspect, ContentName = "name", Boost = 2 });
            var searchGroup = Info.Category("brass");
            searchGroup.AspectContents.Add(new CategorySearchAspectContent { ContentType = ContentType.SearchGroupAspect, ContentId = 5 });

            // Spec type 15 holds "steel" for 101 and 102. The name field matches "gamma" only in
            // 103. Search group 5 names "brass" for ranks 1 and 2, which are products 103 and 104.
            Assert.Equal(new[] { 101, 102 }, Ids(specification).OrderBy(i => i));
            Assert.Equal(new[] { 103 }, Ids(productField));
            Assert.Equal(new[] { 103, 104 }, Ids(searchGroup).OrderBy(i => i));
        }

        [Fact]
        public void RankingScriptWeighsRankWeightCompletenessAndBusinessValue()
        {
            var info = Info.Category();
            info.CompletenessMultiplier = 1;
            info.BusinessValueMultiplier = 2;
            var unscripted = Info.Category();
            unscripted.DisableScripts = true;

            // The expected top score adds 1, every product's RankWeight 0.5, 0.8 matching
            // Completeness 80 with multiplier 1, and 0.2 matching BusinessValue 10 with multiplier
            // 2. The comparison is to six decimals.
            Assert.Equal(1 + 0.5 + 0.8 + 0.2, queries.SearchFilteredCategoryProducts(info).Hits.MaxScore.Value, 6);
            // With scripts disabled, the top match keeps the plain score of 1.
            Assert.Equal(1, queries.SearchFilteredCategoryProducts(unscripted).Hits.MaxScore);
        }
    }
}
