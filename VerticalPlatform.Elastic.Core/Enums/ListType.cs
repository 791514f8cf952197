namespace VerticalPlatform.Elastic.Core.Enums
{
    /// <summary>
    /// How a search group lists its options.
    /// </summary>
    public enum ListType
    {
        List,
        AlphabeticalIndex
    }
}
