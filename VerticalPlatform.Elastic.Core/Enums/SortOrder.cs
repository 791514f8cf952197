namespace VerticalPlatform.Elastic.Core.Enums
{
    /// <summary>
    /// Direction of an article list sort.
    /// </summary>
    public enum SortOrder
    {
        Ascending,
        Descending
    }
}
