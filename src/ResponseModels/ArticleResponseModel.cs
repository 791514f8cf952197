namespace ValmeDex.ElasticSearch.NEST.ResponseModels
{
    using ValmeDex.ElasticSearch.NEST.ElasticModels;

    using Nest;

    using Newtonsoft.Json;


    /// <summary>
    /// Documents of this type take their id from the ContentId property, so ContentId must be set
    /// before indexing or the engine assigns one.
    /// </summary>
    [ElasticsearchType(IdProperty = "ContentId")]
    public class ArticleResponseModel : ArticleModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ArticleResponseModel" /> class.
        /// </summary>
        public ArticleResponseModel()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the ids.
        /// </summary>
        [PropertyName("Id")]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the score.
        /// </summary>
        [PropertyName("Score")]
        public double Score { get; set; }

        #endregion
    }
}
