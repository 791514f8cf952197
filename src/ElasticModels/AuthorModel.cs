/*
 * Author embedded in an article's authors list; adds name parts and a title to the BaseModel
 * fields.
 */
using Nest;

namespace ValmeDex.ElasticSearch.NEST.ElasticModels
{
    public class AuthorModel : BaseModel
    {
        [PropertyName("first_name")]
        public string FirstName { get; set; }

        [PropertyName("last_name")]
        public string LastName { get; set; }

        [PropertyName("title")]
        public string Title { get; set; }
    }
}
