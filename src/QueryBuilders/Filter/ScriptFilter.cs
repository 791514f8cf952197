namespace ValmeDex.ElasticSearch.NEST.QueryBuilders.Filter
{
    using Nest;

    /// <summary>
    /// ScriptFilter
    /// </summary>
    public class ScriptFilter : BaseFilter
    {
        /// <summary>
        /// Gets or sets the script.
        /// </summary>
        /// <value>The script.</value>
        public string Script { get; set; }

        /// <summary>
        /// The script runs once for each candidate document and must give a true or false result.
        /// </summary>
        public override QueryContainer GetContainer()
        {
            return new ScriptQuery
                       {
                           Script = new InlineScript(Script)
                       };
        }
    }
}
