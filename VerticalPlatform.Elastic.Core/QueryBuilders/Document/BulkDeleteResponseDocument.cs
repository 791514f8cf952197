using System.Collections.Generic;

namespace VerticalPlatform.Elastic.Core.QueryBuilders.Document
{
    /// <summary>
    /// The answer to a bulk index or delete call: whether any item failed, the transport error
    /// if any, and the ids the server answered for.
    /// </summary>
    public class BulkDeleteResponseDocument
    {
        public bool IsError { get; set; }

        public string Exception { get; set; }

        public List<int> DeletedIds { get; set; }
    }
}
