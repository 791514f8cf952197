using System.Collections.Generic;
using VerticalPlatform.Elastic.Core.Data.Entities;

namespace VerticalPlatform.Elastic.Core.Data.Collections
{
    /// <summary>
    /// Article types a site search is limited to.
    /// </summary>
    public class ArticleTypeCollection : List<ArticleType>
    {
    }
}
