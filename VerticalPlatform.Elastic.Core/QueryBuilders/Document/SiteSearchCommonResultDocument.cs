namespace VerticalPlatform.Elastic.Core.QueryBuilders.Document
{
    /// <summary>
    /// One site search result of any content type.
    /// </summary>
    public class SiteSearchCommonResultDocument
    {
        public int Id { get; set; }

        public string ContentName { get; set; }

        public string FixedUrl { get; set; }

        public string Synopsis { get; set; }

        public double? Score { get; set; }

        public bool HasImage { get; set; }
    }
}
