namespace VerticalPlatform.Elastic.Core.Data.CompositeEntities
{
    /// <summary>
    /// A category search for featured products, which may ask for a least score.
    /// </summary>
    public class CategorySearchFeaturedProductInformation : CategorySearchInformation
    {
        public double? MinScore { get; set; }
    }
}
