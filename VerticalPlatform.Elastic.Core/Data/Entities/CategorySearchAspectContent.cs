using VerticalPlatform.Elastic.Core.Enums;

namespace VerticalPlatform.Elastic.Core.Data.Entities
{
    /// <summary>
    /// One aspect a category search weighs: a specification type, a search group or a product
    /// field, with its boost.
    /// </summary>
    public class CategorySearchAspectContent
    {
        public ContentType ContentType { get; set; }

        /// <summary>
        /// The specification type or search group id.
        /// </summary>
        public int ContentId { get; set; }

        /// <summary>
        /// The product field name of a product aspect, for example name or catalog.
        /// </summary>
        public string ContentName { get; set; }

        public double Boost { get; set; }

        public bool OmitNorms { get; set; }
    }
}
