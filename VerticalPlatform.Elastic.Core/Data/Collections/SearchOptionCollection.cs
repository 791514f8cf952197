using System.Collections.Generic;
using VerticalPlatform.Elastic.Core.Data.Entities;

namespace VerticalPlatform.Elastic.Core.Data.Collections
{
    /// <summary>
    /// Search options chosen on a category page.
    /// </summary>
    public class SearchOptionCollection : List<SearchOption>
    {
    }
}
