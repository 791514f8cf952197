namespace VerticalPlatform.Elastic.Core.Enums
{
    /// <summary>
    /// Where a search group shows in the navigation.
    /// </summary>
    public enum NavigationLevel
    {
        Primary,
        Secondary,
        Cross
    }
}
