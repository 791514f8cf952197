/*
 * Builds the NEST type mapping for forum thread documents. Dynamic mapping is off both at the top
 * level and inside the posts object. Fields not listed are therefore kept in _source but are
 * neither indexed nor searchable.
 */
using Nest;
using ValmeDex.ElasticSearch.NEST.ElasticModels;

namespace ValmeDex.ElasticSearch.NEST.Helpers
{
    /// <summary>
    /// Builds the explicit index mapping for forum thread documents; the thread's text fields and
    /// its posts' text are copied into the combined "_all" field.
    /// </summary>
    internal class ForumThreadMappingHelper
    {
        /// <summary>
        /// Returns a new descriptor on each call, so callers can change what they get without
        /// affecting other callers.
        /// </summary>
        public static TypeMappingDescriptor<ForumThreadModel> MapForumThread()
        {
            // Status is a keyword on the thread but a long on each post. ContentName has a
            // "keyword" subfield for exact matching, sorting and aggregations. Posts is a plain
            // object, not nested, so a query can match Subject from one post and Nickname from
            // another. AdminNote is not copied to "_all", so searching that field never finds it.
            return new TypeMappingDescriptor<ForumThreadModel>()
                .Dynamic(false)
                .Properties(props => new PropertiesDescriptor<ForumThreadModel>()
                    .Text(t => t.Name("_all"))
                    .Number(k => k.Name(o => o.ContentId).Type(NumberType.Long))
                    .Number(k => k.Name(o => o.SiteId).Type(NumberType.Long))
                    .Keyword(k => k.Name(o => o.FixedUrl))
                    .Keyword(k => k.Name(o => o.Status))
                    .Text(t => t.Name(o => o.ContentName).CopyTo(c => c.Field("_all")).Fields(f => f.Keyword(k => k.Name("keyword"))))
                    .Text(t => t.Name(o => o.UserFirstName).CopyTo(c => c.Field("_all")))
                    .Text(t => t.Name(o => o.Nickname).CopyTo(c => c.Field("_all")))
                    .Text(t => t.Name(o => o.ForumTitle).CopyTo(c => c.Field("_all")))
                    .Text(t => t.Name(o => o.ForumDescription).CopyTo(c => c.Field("_all")))
                    .Object<ForumPostModel>(po => po
                        .Name(o => o.Posts)
                        .Dynamic(false)
                        .Properties(poProps => poProps
                            .Number(k => k.Name(o => o.ContentId).Type(NumberType.Long))
                            .Number(k => k.Name(o => o.Status).Type(NumberType.Long))
                            .Keyword(k => k.Name(o => o.AdminNote))
                            .Text(t => t.Name(o => o.UserFirstName).CopyTo(c => c.Field("_all")))
                            .Text(t => t.Name(o => o.Nickname).CopyTo(c => c.Field("_all")))
                            .Text(t => t.Name(o => o.Subject).CopyTo(c => c.Field("_all")))
                            .Text(t => t.Name(o => o.Post).CopyTo(c => c.Field("_all")))
                        )
                    ));
        }
    }
}
