/*
 * Forum thread document keyed by ContentId, with its posts embedded as ForumPostModel items. It
 * repeats BaseModel's site_id, content_id, fixed_url and name field names without inheriting from
 * BaseModel. As a result it has no display_name, and changes to BaseModel do not reach it.
 */
using Nest;
using System.Collections.Generic;

namespace ValmeDex.ElasticSearch.NEST.ElasticModels
{
    [ElasticsearchType(IdProperty = "ContentId")]
    internal class ForumThreadModel
    {
        [PropertyName("site_id")]
        public int SiteId { get; set; }

        [PropertyName("content_id")]
        public int ContentId { get; set; }

        [PropertyName("fixed_url")]
        public string FixedUrl { get; set; }

        [PropertyName("name")]
        public string ContentName { get; set; }

        [PropertyName("first_name")]
        public string UserFirstName { get; set; }

        [PropertyName("nickname")]
        public string Nickname { get; set; }

        [PropertyName("forum_title")]
        public string ForumTitle { get; set; }

        [PropertyName("forum_description")]
        public string ForumDescription { get; set; }

        [PropertyName("status")]
        public string Status { get; set; }

        [PropertyName("posts")]
        public List<ForumPostModel> Posts { get; set; }
    }
}
