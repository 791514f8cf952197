namespace VerticalPlatform.Elastic.Core.Data.Entities
{
    /// <summary>
    /// The category a category page lists products of.
    /// </summary>
    public class Category
    {
        public int Id { get; set; }
    }
}
