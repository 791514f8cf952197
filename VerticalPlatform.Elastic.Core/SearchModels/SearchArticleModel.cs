/*
 * Carries one article for indexing, on top of the base fields. It adds text, type, custom
 * properties, sections, authors, linked vendors and products, search options and groups,
 * categories, tags, countries, and view and comment counts.
 */
using System.Collections.Generic;

namespace VerticalPlatform.Elastic.Core.SearchModels
{
    /// <summary>
    /// An article as the site hands it in for indexing.
    /// </summary>
    public class SearchArticleModel : SearchBaseModel
    {
        public string Synopsis { get; set; }

        public string ShortTitle { get; set; }

        public SearchArticleTypeModel ArticleType { get; set; }

        public List<SearchCustomPropertyModel> CustomProperties { get; set; }

        public List<SearchSectionModel> Sections { get; set; }

        public List<SearchAuthorModel> Authors { get; set; }

        /// <summary>
        /// VendorIds, Vendors and VendorKeywords are three separate lists, and nothing here keeps
        /// them the same length or order. ArticleProducts and ArticleProductIds are the same.
        /// </summary>
        public List<int> VendorIds { get; set; }

        public List<string> Vendors { get; set; }

        public List<string> VendorKeywords { get; set; }

        public List<int> SearchOptions { get; set; }

        /// <summary>
        /// Search groups appear three ways: a map from int to string here, a list of group models
        /// and a map from int to lists of option ids.
        /// </summary>
        public Dictionary<int, string> BoostedSearchGroupsMap { get; set; }

        public List<SearchSearchGroupModel> SearchGroups { get; set; }

        public Dictionary<int, List<int>> GroupedOptions { get; set; }

        public List<int> Categories { get; set; }

        public string ThumbnailImageCode { get; set; }

        public int FeaturedId { get; set; }

        public int TemplateId { get; set; }

        public List<string> Tags { get; set; }

        public int WeeklyViews { get; set; }

        public int AllTimeViews { get; set; }

        public int CommentCount { get; set; }

        public bool OpenNewWindow { get; set; }

        public bool IsCrossPosted { get; set; }

        public List<string> ArticleProducts { get; set; }

        public List<int> ArticleProductIds { get; set; }

        public List<int> Countries { get; set; }

        /// <summary>
        /// An int, not a DateTime.
        /// </summary>
        public int PublishedDate { get; set; }
    }
}
