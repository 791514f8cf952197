using System.Collections.Generic;

namespace VerticalPlatform.Elastic.Core.QueryBuilders.Document
{
    /// <summary>
    /// Site search articles, grouped by article type.
    /// </summary>
    public class SiteSearchArticleResultDocument
    {
        public List<SiteSearchArticleTypeResultDocument> ArticleTypes { get; set; }
    }

    /// <summary>
    /// The site search articles of one article type.
    /// </summary>
    public class SiteSearchArticleTypeResultDocument
    {
        public int ArticleTypeId { get; set; }

        public string ArticleTypeName { get; set; }

        public List<SiteSearchCommonResultDocument> Articles { get; set; }
    }

    /// <summary>
    /// Site search categories.
    /// </summary>
    public class SiteSearchCategoryResultDocument
    {
        public List<SiteSearchCommonResultDocument> Categories { get; set; }
    }

    /// <summary>
    /// Site search products.
    /// </summary>
    public class SiteSearchProductResultDocument
    {
        public List<SiteSearchCommonResultDocument> Products { get; set; }
    }

    /// <summary>
    /// Site search vendors.
    /// </summary>
    public class SiteSearchVendorResultDocument
    {
        public List<SiteSearchCommonResultDocument> Vendors { get; set; }
    }

    /// <summary>
    /// Site search forum threads.
    /// </summary>
    public class SiteSearchForumThreadResultDocument
    {
        public List<SiteSearchCommonResultDocument> ForumThreads { get; set; }
    }

    /// <summary>
    /// Every kind of site search content in one list.
    /// </summary>
    public class SiteSearchAllResultsListDocument
    {
        public List<SiteSearchAllResultDocument> ResultList { get; set; }
    }

    /// <summary>
    /// One result of the all-content list; ContentType is the index the hit came from, for
    /// example "s1_product".
    /// </summary>
    public class SiteSearchAllResultDocument
    {
        public string ContentType { get; set; }

        public string ArticleTypeName { get; set; }

        public SiteSearchCommonResultDocument CommonResult { get; set; }
    }
}
