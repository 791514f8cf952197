namespace VerticalPlatform.Elastic.Core.Data.Entities
{
    /// <summary>
    /// A chosen search option and the search group it belongs to.
    /// </summary>
    public class SearchOption
    {
        public int Id { get; set; }

        public int SearchGroupId { get; set; }
    }
}
