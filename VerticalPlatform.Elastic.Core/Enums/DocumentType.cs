namespace VerticalPlatform.Elastic.Core.Enums
{
    /// <summary>
    /// The kinds of document a site keeps, one index each.
    /// </summary>
    public enum DocumentType
    {
        Product,
        Vendor,
        Article,
        ForumThread
    }
}
