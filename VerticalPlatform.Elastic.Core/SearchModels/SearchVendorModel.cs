namespace VerticalPlatform.Elastic.Core.SearchModels
{
    /// <summary>
    /// A vendor as the site hands it in for indexing.
    /// </summary>
    public class SearchVendorModel : SearchBaseModel
    {
    }
}
