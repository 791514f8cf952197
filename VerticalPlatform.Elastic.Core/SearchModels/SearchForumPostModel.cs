/*
 * Holds one forum post for indexing. It carries its own ContentId and does not derive from
 * SearchBaseModel.
 */
namespace VerticalPlatform.Elastic.Core.SearchModels
{
    /// <summary>
    /// A post of a forum thread.
    /// </summary>
    public class SearchForumPostModel
    {
        public int ContentId { get; set; }

        public string UserFirstName { get; set; }

        public string Nickname { get; set; }

        public string Subject { get; set; }

        public string Post { get; set; }

        public int Status { get; set; }

        public string AdminNote { get; set; }
    }
}
