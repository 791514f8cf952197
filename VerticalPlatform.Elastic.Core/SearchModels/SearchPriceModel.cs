namespace VerticalPlatform.Elastic.Core.SearchModels
{
    /// <summary>
    /// One price of a vendor, per currency.
    /// </summary>
    public class SearchPriceModel
    {
        public int Currency { get; set; }

        public decimal Price { get; set; }

        public long Flag1 { get; set; }

        public long Flag2 { get; set; }

        public long Flag3 { get; set; }

        public long Flag4 { get; set; }
    }
}
