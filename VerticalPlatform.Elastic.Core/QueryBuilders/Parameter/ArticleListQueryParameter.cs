using System.Collections.Generic;
using VerticalPlatform.Elastic.Core.Enums;

namespace VerticalPlatform.Elastic.Core.QueryBuilders.Parameter
{
    /// <summary>
    /// What an article list asks for: its filters, page and sort.
    /// </summary>
    public class ArticleListQueryParameter
    {
        public int SiteId { get; set; }

        public string SearchText { get; set; }

        /// <summary>
        /// First and last place of the page, counted from 1.
        /// </summary>
        public int StartIndex { get; set; }

        public int EndIndex { get; set; }

        /// <summary>
        /// An <see cref="ArticleSort"/> value as a number, for example "1".
        /// </summary>
        public string SortBy { get; set; }

        public SortOrder SortByOrder { get; set; }

        /// <summary>
        /// Articles picked by hand; when any are given, every other filter is left out.
        /// </summary>
        public List<int> ManualArticleIds { get; set; } = new List<int>();

        public bool AutoFilteringEnabled { get; set; }

        public bool OrFilterEnabled { get; set; }

        public List<int> ArticleIdList { get; set; } = new List<int>();

        public List<int> ProductIdList { get; set; } = new List<int>();

        public List<int> VendorIdList { get; set; } = new List<int>();

        public List<int> CategoryIdList { get; set; } = new List<int>();

        public List<int> SearchOptionIdList { get; set; } = new List<int>();

        public List<int> ArticleTypeIds { get; set; } = new List<int>();

        public List<int> CrossSiteArticleTypeIds { get; set; } = new List<int>();

        public bool FilterBySite { get; set; }

        public int? FeaturedLevel { get; set; }

        public bool SubhomeFilteringEnabled { get; set; }

        public List<int> AuthorIds { get; set; } = new List<int>();

        public bool DisplayRecentArticles { get; set; }

        /// <summary>
        /// How many months back a recent article may be published.
        /// </summary>
        public int RecentArticlesFrom { get; set; }

        public bool FilterByTags { get; set; }

        /// <summary>
        /// Comma-separated tags.
        /// </summary>
        public string FilteringTags { get; set; }

        public int FilterVendorId { get; set; }

        public List<int> FilterChildVendorIdList { get; set; } = new List<int>();

        public int FilterCategoryId { get; set; }

        public bool CustomFilterAndFilterEnabled { get; set; }

        public List<int> CustomFilterParameterId { get; set; } = new List<int>();

        public List<string> CustomFilterParameterValues { get; set; } = new List<string>();
    }
}
