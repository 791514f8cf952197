namespace VerticalPlatform.Elastic.Core.Enums
{
    /// <summary>
    /// Product fields that a category search can weigh.
    /// </summary>
    public enum ProductSearchField
    {
        Name,
        Catalog,
        Category,
        CategoryShortName,
        Vendor,
        VendorKeywords
    }
}
