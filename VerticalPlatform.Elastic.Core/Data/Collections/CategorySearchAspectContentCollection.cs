using System.Collections.Generic;
using VerticalPlatform.Elastic.Core.Data.Entities;

namespace VerticalPlatform.Elastic.Core.Data.Collections
{
    /// <summary>
    /// The aspects a category search weighs.
    /// </summary>
    public class CategorySearchAspectContentCollection : List<CategorySearchAspectContent>
    {
    }
}
