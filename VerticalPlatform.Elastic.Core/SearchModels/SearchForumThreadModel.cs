using System.Collections.Generic;

namespace VerticalPlatform.Elastic.Core.SearchModels
{
    /// <summary>
    /// A forum thread as the site hands it in for indexing, with its posts.
    /// </summary>
    public class SearchForumThreadModel
    {
        public int SiteId { get; set; }

        public int ContentId { get; set; }

        public string FixedUrl { get; set; }

        public string ContentName { get; set; }

        public string UserFirstName { get; set; }

        public string Nickname { get; set; }

        public string ForumTitle { get; set; }

        public string ForumDescription { get; set; }

        public string Status { get; set; }

        public List<SearchForumPostModel> Posts { get; set; }
    }
}
