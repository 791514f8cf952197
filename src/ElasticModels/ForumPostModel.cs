/*
 * Single post stored inside a forum thread's posts list. Unlike the thread, it has no
 * ElasticsearchType attribute, and its status is an int while the thread's status is a string.
 */
using Nest;

namespace ValmeDex.ElasticSearch.NEST.ElasticModels
{
    internal class ForumPostModel
    {
        [PropertyName("content_id")]
        public int ContentId { get; set; }

        [PropertyName("first_name")]
        public string UserFirstName { get; set; }

        [PropertyName("nickname")]
        public string Nickname { get; set; }

        [PropertyName("subject")]
        public string Subject { get; set; }

        [PropertyName("post")]
        public string Post { get; set; }

        [PropertyName("status")]
        public int Status { get; set; }

        [PropertyName("admin_note")]
        public string AdminNote { get; set; }
    }
}
