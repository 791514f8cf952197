namespace VerticalPlatform.Elastic.Core.SearchModels
{
    /// <summary>
    /// An author of an article.
    /// </summary>
    public class SearchAuthorModel : SearchBaseModel
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Title { get; set; }
    }
}
