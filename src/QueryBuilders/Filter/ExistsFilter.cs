namespace ValmeDex.ElasticSearch.NEST.QueryBuilders.Filter
{
    using Nest;

    using System.Collections.Specialized;

    /// <summary>
    /// ExistsFilter
    /// </summary>
    public class ExistsFilter : BaseFilter
    {
        /// <summary>
        /// Gets or sets the field.
        /// </summary>
        /// <value>The field.</value>
        public string Field { get; set; }

        /// <summary>
        /// Gets or sets the search text.
        /// </summary>
        /// <value>The search text.</value>
        public StringCollection SearchTexts { get; set; }

        /// <summary>
        /// Gets or sets the type of the execution.
        /// </summary>
        /// <value>The <see cref="string" />.</value>
        public string ExecutionType { get; set; }

        /// <summary>
        /// Gets the container.
        /// </summary>
        /// <returns></returns>
        public override QueryContainer GetContainer()
        {
            // Only Field is used: it matches documents that have any value in it, and SearchTexts
            // and ExecutionType are ignored.
            return new ExistsQuery { Field = Field };
        }
    }
}
