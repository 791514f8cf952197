namespace VerticalPlatform.Elastic.Core.SearchModels
{
    /// <summary>
    /// A custom property of an article.
    /// </summary>
    public class SearchCustomPropertyModel : SearchBaseModel
    {
        public string CustomPropertyType { get; set; }

        public string Value { get; set; }
    }
}
