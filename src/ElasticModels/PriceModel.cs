/*
 * One entry in a vendor's vendor_prices list: an int currency, a decimal amount and four long flag
 * fields. None of these is nullable, so absent values read back as 0.
 */
using Nest;

namespace ValmeDex.ElasticSearch.NEST.ElasticModels
{
    public class PriceModel
    {
        [PropertyName("currency")]
        public int Currency { get; set; }

        [PropertyName("price")]
        public decimal Price { get; set; }

        [PropertyName("flag_1")]
        public long Flag1 { get; set; }

        [PropertyName("flag_2")]
        public long Flag2 { get; set; }

        [PropertyName("flag_3")]
        public long Flag3 { get; set; }

        [PropertyName("flag_4")]
        public long Flag4 { get; set; }
    }
}
