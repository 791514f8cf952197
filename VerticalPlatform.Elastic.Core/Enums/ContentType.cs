namespace VerticalPlatform.Elastic.Core.Enums
{
    /// <summary>
    /// Content kinds of site search results and of the aspects a category search may weigh.
    /// </summary>
    public enum ContentType
    {
        Article,
        Product,
        Category,
        SpecificationAspect,
        SearchGroupAspect,
        ProductAspect,
        CategoryAspect,
        VendorAspect
    }
}
