namespace VerticalPlatform.Elastic.Core.Enums
{
    /// <summary>
    /// Article list sorts; the list parameter carries the number as text, so each member keeps
    /// its value.
    /// </summary>
    public enum ArticleSort
    {
        DisplayName = 1,
        CreatedDate = 2,
        CommentCount = 3,
        ViewsWeekly = 4,
        ViewsAllTime = 5,
        PublicationDate = 6,
        SearchOrder = 7,
        PinnedValue = 8
    }
}
