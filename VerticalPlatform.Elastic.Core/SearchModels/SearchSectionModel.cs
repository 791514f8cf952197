namespace VerticalPlatform.Elastic.Core.SearchModels
{
    /// <summary>
    /// A page of an article.
    /// </summary>
    public class SearchSectionModel : SearchBaseModel
    {
        public string Title { get; set; }

        public string Text { get; set; }

        public int PageNumber { get; set; }
    }
}
