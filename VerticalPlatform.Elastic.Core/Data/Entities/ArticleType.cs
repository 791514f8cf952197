namespace VerticalPlatform.Elastic.Core.Data.Entities
{
    /// <summary>
    /// An article type that a site search is limited to.
    /// </summary>
    public class ArticleType
    {
        public int Id { get; set; }
    }
}
