namespace ValmeDex.ElasticSearch.NEST.QueryBuilders.Query
{
    using Nest;

    using System.Collections.Generic;

    /// <summary>
    /// FunctionScoreQueryBuilder
    /// </summary>
    public class FunctionScoreQueryBuilder
    {
        /// <summary>
        /// Gets or sets the search builder.
        /// </summary>
        /// <value>The search builder.</value>
        public QueryContainer Query { get; set; }

        /// <summary>
        /// Gets or sets the script.
        /// </summary>
        /// <value>The script.</value>
        public string Script { get; set; }

        /// <summary>
        /// Gets or sets the boost mode.
        /// </summary>
        /// <value>The boost mode.</value>
        public FunctionBoostMode BoostMode { get; set; }

        /// <summary>
        /// Gets the function score query.
        /// </summary>
        /// <returns></returns>
        public FunctionScoreQuery GetFunctionScoreQuery()
        {
            // Wraps Query so one script can rescore its hits; BoostMode decides how the script
            // result mixes with the query score.
            var functionScoreQuery = new FunctionScoreQuery()
            {
                BoostMode = this.BoostMode,
                Query = this.Query
            };

            // Exactly one scoring function is sent, so the whole score change must fit in Script.
            functionScoreQuery.Functions =
                new List<IScoreFunction>
                                             {
                                                 new ScriptScoreFunction()
                                                     {
                                                         // The script is run in the expression language,
                                                         // which only takes numeric expressions over document
                                                         // fields and the score.
                                                         Script =
                                                             new InlineScript(Script)
                                                                 {
                                                                     Lang = "expression"
                                                                 }
                                                     }
                                             };

            return functionScoreQuery;
        }
    }
}
