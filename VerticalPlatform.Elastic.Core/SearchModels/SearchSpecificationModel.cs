namespace VerticalPlatform.Elastic.Core.SearchModels
{
    /// <summary>
    /// One specification value of a product.
    /// </summary>
    public class SearchSpecificationModel
    {
        public int SpecificationId { get; set; }

        public int SpecTypeId { get; set; }

        public string Value { get; set; }

        public int DisplayOptions { get; set; }

        public bool? Enabled { get; set; }
    }
}
