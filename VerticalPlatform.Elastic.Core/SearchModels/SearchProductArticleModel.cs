namespace VerticalPlatform.Elastic.Core.SearchModels
{
    /// <summary>
    /// How many articles of one type a product has.
    /// </summary>
    public class SearchProductArticleModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int Count { get; set; }
    }
}
