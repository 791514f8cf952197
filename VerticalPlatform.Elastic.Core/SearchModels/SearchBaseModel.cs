/*
 * Holds the site, content id, fixed URL and names that the article and product models inherit.
 */
namespace VerticalPlatform.Elastic.Core.SearchModels
{
    /// <summary>
    /// Fields every indexed content shares.
    /// </summary>
    public class SearchBaseModel
    {
        public int SiteId { get; set; }

        public int ContentId { get; set; }

        public string FixedUrl { get; set; }

        public string ContentName { get; set; }

        public string DisplayName { get; set; }
    }
}
