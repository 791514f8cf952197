namespace VerticalPlatform.Elastic.Core.SearchModels
{
    /// <summary>
    /// The type of an article.
    /// </summary>
    public class SearchArticleTypeModel
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
