namespace ValmeDex.ElasticSearch.NEST.ResponseModels
{
    using ValmeDex.ElasticSearch.NEST.ElasticModels;

    using Nest;

    /// <summary>
    /// Result shape for product hits: the product fields plus an Id and the hit score, both read
    /// from fields named exactly "Id" and "Score".
    /// </summary>
    public class ProductResponseModel : ProductModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductResponseModel" /> class.
        /// </summary>
        public ProductResponseModel()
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
