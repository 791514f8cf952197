namespace VerticalPlatform.Elastic.Core.SearchModels
{
    /// <summary>
    /// A search group and the names of its options.
    /// </summary>
    public class SearchSearchGroupModel
    {
        public int Id { get; set; }

        public string SearchOptionNames { get; set; }
    }
}
