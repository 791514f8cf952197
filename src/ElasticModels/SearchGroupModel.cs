/*
 * Pairs a search group id with its option names, which are held as one string.
 */
using Nest;

namespace ValmeDex.ElasticSearch.NEST.ElasticModels
{
    public class SearchGroupModel
    {
        [PropertyName("search_group_id")]
        public int Id { get; set; }
             
        [PropertyName("search_option_names")]
        public string SearchOptionNames { get; set; }
    }
}
