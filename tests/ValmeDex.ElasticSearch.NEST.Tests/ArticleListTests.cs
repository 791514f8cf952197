/*
 * Checks the article-list queries of ElasticSearchQueries against the three articles SiteFixture
 * indexes for site 1: 201 and 203 are News (type 1) and 202 is a Review (type 2). The private Ids
 * helper runs SearchArticlesForArticleList and sorts the ids, so tests that compare sets ignore
 * the query's own order. Each parameter starts from Info.ArticleList, which filters by site 1 and
 * asks for positions 1 to 10, and each test then changes only the filter it checks.
 */
using System.Collections.Generic;
using System.Linq;
using VerticalPlatform.Elastic.Core.Enums;
using VerticalPlatform.Elastic.Core.QueryBuilders.Parameter;
using Xunit;

namespace ValmeDex.ElasticSearch.NEST.Tests
{
    [Collection("site")]
    public class ArticleListTests
    {
        private readonly ElasticSearchQueries queries = new ElasticSearchQueries();

        public ArticleListTests(SiteFixture site)
        {
        }

        private IEnumerable<int> Ids(ArticleListQueryParameter parameter)
        {
            return queries.SearchArticlesForArticleList(parameter).Hits.Hits.Select(h => h.Id).OrderBy(i => i);
        }

        [Fact]
        public void ArticleListFiltersPagesAndSorts()
        {
            // Type 1 sorted by ascending publication date puts 203, published two years earlier,
            // before 201, published today.
            var parameter = Info.ArticleList(((int)ArticleSort.PublicationDate).ToString());
            parameter.ArticleTypeIds.Add(1);
            parameter.FilterBySite = false;
            parameter.SortByOrder = SortOrder.Ascending;
            var secondPage = Info.ArticleList(((int)ArticleSort.CommentCount).ToString());
            secondPage.SortByOrder = SortOrder.Descending;
            // Comment counts are id minus 200, so descending order is 203 (3), 202 (2), 201 (1).
            // Positions 2 to 3 then hold 202 and 201, while Total still counts all three matches.
            secondPage.StartIndex = 2;
            secondPage.EndIndex = 3;

            var result = queries.SearchArticlesForArticleList(parameter);
            var page = queries.SearchArticlesForArticleList(secondPage);

            Assert.Equal(2, result.Hits.Total);
            Assert.Equal(new[] { 203, 201 }, result.Hits.Hits.Select(h => h.Id));
            Assert.Equal("News", result.Hits.Hits[0].Fields.ArticleType.Name);
            Assert.Equal("About Pump history", result.Hits.Hits[0].Fields.Synopsis);
            Assert.Equal(3, page.Hits.Total);
            Assert.Equal(new[] { 202, 201 }, page.Hits.Hits.Select(h => h.Id));
        }

        [Fact]
        public void CustomPropertiesOfTheListedArticles()
        {
            // Property 601 belongs to type 1 articles and 602 to type 2, so of 201 and 202 only
            // 201 carries 601.
            var result = queries.SearchCustomPropertiesForArticleList(1, "201,202", new List<int> { 601 });

            var hit = Assert.Single(result.Hits.Hits);
            Assert.Equal(201, hit.Id);
            Assert.Equal(("Colour", "colour", "red"), (hit.Fields.CustomProperties[0].CustomPropertyName, hit.Fields.CustomProperties[0].CustomPropertyType, hit.Fields.CustomProperties[0].CustomPropertyValue));
        }

        [Fact]
        public void ArticleSectionIsTheArticleHoldingTheSection()
        {
            // Section 702 is article 202's page 2 section (500 + 202). The hit returns all of that
            // article's sections, including 602 on page 1.
            var result = queries.GetArticleSection(1, 702);

            var hit = Assert.Single(result.Hits.Hits);
            Assert.Equal(202, hit.Id);
            Assert.Equal(new[] { (602, 1), (702, 2) }, hit.Fields.Sections.Select(s => (s.SectionId, s.PageNumber)));
        }

        [Fact]
        public void AuthorInformationOfTheGivenArticles()
        {
            var result = queries.GetAuthorInformation(1, "201,203");

            Assert.Equal(new[] { "Ann201", "Ann203" }, result.Hits.Hits.Select(h => h.Fields.Authors[0].FirstName));
            Assert.Equal("Dr", result.Hits.Hits[0].Fields.Authors[0].Title);
        }

        [Fact]
        public void ArticlesOfAProductByArticleType()
        {
            // Both 202 and 203 are linked to product 102, so the second argument, the article
            // type, decides between them: type 1 picks 203 and type 2 picks 202.
            Assert.Equal(new[] { 203 }, queries.GetArticlesByProductId(1, 1, 102).Hits.Hits.Select(h => h.Id));
            Assert.Equal(new[] { 202 }, queries.GetArticlesByProductId(1, 2, 102).Hits.Hits.Select(h => h.Id));
        }

        [Fact]
        public void AutoFiltersAreAndedOrOredByTheMode()
        {
            var and = Info.ArticleList();
            and.AutoFilteringEnabled = true;
            and.ProductIdList.Add(101);
            and.VendorIdList.Add(12);
            var or = Info.ArticleList();
            or.AutoFilteringEnabled = true;
            or.OrFilterEnabled = true;
            or.ProductIdList.Add(101);
            or.VendorIdList.Add(12);
            var andWithType = Info.ArticleList();
            andWithType.ArticleTypeIds.Add(1);
            andWithType.FilterVendorId = 12;
            var orWithType = Info.ArticleList();
            orWithType.AutoFilteringEnabled = true;
            orWithType.OrFilterEnabled = true;
            orWithType.CustomFilterAndFilterEnabled = true;
            orWithType.ProductIdList.Add(101);
            orWithType.VendorIdList.Add(12);
            orWithType.ArticleTypeIds.Add(2);

            // In AND mode no article has both product 101 and vendor 12. In OR mode 201 matches by
            // product and 202 by vendor, while 203 (product 102, vendor 11) matches neither.
            Assert.Empty(Ids(and));
            Assert.Equal(new[] { 201, 202 }, Ids(or));
            // With CustomFilterAndFilterEnabled, the type 2 filter applies on top of the OR group,
            // leaving only 202. The andWithType case finds nothing because both type 1 articles
            // belong to vendor 11.
            Assert.Equal(new[] { 202 }, Ids(orWithType));
            Assert.Empty(Ids(andWithType));
        }

        [Fact]
        public void ExclusiveFiltersNarrowTheList()
        {
            var featured = Info.ArticleList();
            featured.FeaturedLevel = 6;
            var featuredTwo = Info.ArticleList();
            featuredTwo.FeaturedLevel = 2;
            var subhome = Info.ArticleList();
            subhome.FeaturedLevel = 6;
            subhome.SubhomeFilteringEnabled = true;
            var author = Info.ArticleList();
            author.AuthorIds.Add(502);
            var recent = Info.ArticleList();
            recent.DisplayRecentArticles = true;
            recent.RecentArticlesFrom = 12;
            var tags = Info.ArticleList();
            tags.FilterByTags = true;
            tags.FilteringTags = "review,";
            var crossSite = Info.ArticleList();
            crossSite.ArticleTypeIds.Add(2);
            crossSite.CrossSiteArticleTypeIds.Add(1);

            // FeaturedId is 2 for 201, 4 for 202 and 0 for 203. Level 6 returns the first two and
            // level 2 only 201, while the subhome variant returns only 203.
            Assert.Equal(new[] { 201, 202 }, Ids(featured));
            Assert.Equal(new[] { 201 }, Ids(featuredTwo));
            Assert.Equal(new[] { 203 }, Ids(subhome));
            // Author 502 is 300 + 202. The recent window drops 203, published two years back. The
            // tag list keeps its trailing comma and still matches 202's "review" tag. The
            // cross-site type ids add both type 1 articles to the type 2 result.
            Assert.Equal(new[] { 202 }, Ids(author));
            Assert.Equal(new[] { 201, 202 }, Ids(recent));
            Assert.Equal(new[] { 202 }, Ids(tags));
            Assert.Equal(new[] { 201, 202, 203 }, Ids(crossSite));
        }

        [Fact]
        public void CustomFiltersAndManualIds()
        {
            var vendor = Info.ArticleList();
            vendor.FilterVendorId = 12;
            var property = Info.ArticleList();
            property.CustomFilterParameterId.Add(602);
            var category = Info.ArticleList();
            category.FilterCategoryId = 8;
            var manual = Info.ArticleList();
            manual.ManualArticleIds.Add(203);
            manual.ArticleTypeIds.Add(2);

            // Vendor 12 and custom property 602 belong only to 202, and category 8 holds no
            // article since all are in category 7. The manual id 203 comes back even though the
            // type filter asks for type 2 and 203 is type 1.
            Assert.Equal(new[] { 202 }, Ids(vendor));
            Assert.Equal(new[] { 202 }, Ids(property));
            Assert.Empty(Ids(category));
            Assert.Equal(new[] { 203 }, Ids(manual));
        }
    }
}
