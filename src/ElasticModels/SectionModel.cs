/*
 * One page of article text embedded in the sections list, with the BaseModel fields and a page
 * number.
 */
using Nest;

namespace ValmeDex.ElasticSearch.NEST.ElasticModels
{
    public class SectionModel : BaseModel
    {
        [PropertyName("section_title")]
        public string Title { get; set; }

        [PropertyName("section_text")]
        public string Text { get; set; }

        [PropertyName("page_number")]
        public int PageNumber { get; set; }
    }
}
