using System.Collections.Generic;

namespace VerticalPlatform.Elastic.Core.QueryBuilders.Document
{
    /// <summary>
    /// One terms bucket: the term and how many documents hold it.
    /// </summary>
    public class AggregationBucketDocument
    {
        public int Term { get; set; }

        public long Count { get; set; }
    }

    /// <summary>
    /// The buckets of the vendors aggregation.
    /// </summary>
    public class ProductVendorHitDocument
    {
        public List<AggregationBucketDocument> Buckets { get; set; }
    }

    /// <summary>
    /// The buckets of the reviews aggregation.
    /// </summary>
    public class ReviewHitDocument
    {
        public List<AggregationBucketDocument> Buckets { get; set; }
    }

    /// <summary>
    /// The buckets of one progressive filter facet.
    /// </summary>
    public class ProgressiveFilterHitDocument
    {
        public List<AggregationBucketDocument> Buckets { get; set; }
    }

    /// <summary>
    /// The product ids of the whole result set.
    /// </summary>
    public class CategoryProductAggregationHitDocument
    {
        public List<AggregationBucketDocument> Terms { get; set; }
    }

    /// <summary>
    /// The aggregations of a category product search.
    /// </summary>
    public class CategoryProductAggregationsDocument
    {
        public ProductVendorHitDocument Vendors { get; set; }

        public ReviewHitDocument Reviews { get; set; }

        public CategoryProductAggregationHitDocument Hit { get; set; }
    }

    /// <summary>
    /// The vendors aggregation of a vendor search.
    /// </summary>
    public class VendorAggregationsDocument
    {
        public ProductVendorHitDocument Hit { get; set; }
    }

    /// <summary>
    /// The vendors found by a vendor search.
    /// </summary>
    public class ProductVendorResultDocument
    {
        public VendorAggregationsDocument Aggregations { get; set; }
    }

    /// <summary>
    /// The facets of one progressive filter search, by facet name.
    /// </summary>
    public class CategoryTermsAggregationResultDocument
    {
        public Dictionary<string, ProgressiveFilterHitDocument> Aggregations { get; set; }
    }

    /// <summary>
    /// The answers of a progressive filter multi-search, in request order.
    /// </summary>
    public class MultiSearchProgressiveFilterDocument
    {
        public List<CategoryTermsAggregationResultDocument> Responses { get; set; }
    }
}
