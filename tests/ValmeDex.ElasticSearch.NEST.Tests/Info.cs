/*
 * Builds the search parameters every query test starts from, all aimed at site 1 through
 * SiteFixture.Site with ten results per page. Defaults pick country 2, category 7 and an article
 * list of positions 1 to 10 filtered by site. A test then changes only the field it checks.
 */
using VerticalPlatform.Elastic.Core.Data.CompositeEntities;
using VerticalPlatform.Elastic.Core.Data.Entities;
using VerticalPlatform.Elastic.Core.QueryBuilders.Parameter;

namespace ValmeDex.ElasticSearch.NEST.Tests
{
    /// <summary>
    /// The search information a caller of site 1 hands in.
    /// </summary>
    public static class Info
    {
        public static SiteSearchInformation Site(string text, int country = 2)
        {
            // With the default country 2, product 103, listed only under country 3, drops out of
            // site searches.
            return new SiteSearchInformation { Index = SiteFixture.Site, SearchText = text, Size = 10, Country = new Country { Id = country } };
        }

        public static CategorySearchInformation Category(string text = null, int category = 7)
        {
            return new CategorySearchInformation { Index = SiteFixture.Site, SearchText = text, Size = 10, Category = new Category { Id = category } };
        }

        public static CategorySearchFeaturedProductInformation Featured(string text = null)
        {
            return new CategorySearchFeaturedProductInformation { Index = SiteFixture.Site, SearchText = text, Size = 10, Category = new Category { Id = 7 } };
        }

        public static ArticleListQueryParameter ArticleList(string sortBy = "7")
        {
            return new ArticleListQueryParameter { SiteId = 1, StartIndex = 1, EndIndex = 10, SortBy = sortBy, FilterBySite = true };
        }
    }
}
