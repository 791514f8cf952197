using VerticalPlatform.Elastic.Core.QueryBuilders.Document;

namespace VerticalPlatform.Elastic.Core.Data.CompositeEntities
{
    /// <summary>
    /// A category search as the admin screens show it: the query text, the results and the
    /// time each stage took, in milliseconds.
    /// </summary>
    public class AdminCategorySearchInformation
    {
        public string AllProductsSearchQuery { get; set; }

        public CategoryProductResultDocument AllProductResults { get; set; }

        public long AllProductsElasticSearchTime { get; set; }

        public long AllProductsRetrievalTime { get; set; }

        public long AllProductsDecodingTime { get; set; }

        public string FeaturedProductsSearchQuery { get; set; }

        public CategoryProductResultDocument FeaturedProductsResults { get; set; }

        public long FeaturedProductsElasticSearchTime { get; set; }

        public long FeaturedProductsRetrievalTime { get; set; }

        public long FeaturedProductsDecodingTime { get; set; }
    }
}
