/*
 * Declares the indexing side of the search library. It creates a site's article, vendor, forum
 * thread and product indexes, each from a tokenizer name and a synonym file; the article and
 * product indexes also take maps from int to int. It bulk-indexes each content kind under a site
 * code on a given server, deletes documents by id and checks whether an index exists. Every bulk
 * call returns a BulkDeleteResponseDocument, including the calls that index.
 */
using System.Collections.Generic;
using VerticalPlatform.Elastic.Core.Enums;
using VerticalPlatform.Elastic.Core.QueryBuilders.Document;
using VerticalPlatform.Elastic.Core.SearchModels;

namespace VerticalPlatform.Elastic.Core.Interfaces
{
    /// <summary>
    /// Creates a site's indexes and bulk-indexes or deletes their documents.
    /// </summary>
    public interface IElasticSearchIndexing
    {
        void CreateArticleIndex(string indexName, string tokenizer, string synonymFile, Dictionary<int, int> searchGroupIdsandBoost);

        void CreateVendorIndex(string indexName, string tokenizer, string synonymFile);

        void CreateForumThreadIndex(string indexName, string tokenizer, string synonymFile);

        /// <summary>
        /// Takes two int-to-int maps where the article index takes one. The example passes a map
        /// with key 5 and value 2 to both, and a second map with key 15 and value 3 here.
        /// </summary>
        void CreateProductIndex(string indexName, string tokenizer, string synonymFile, Dictionary<int, int> searchGroupIdsandBoost, Dictionary<int, int> specTypeIdsandBoost);

        BulkDeleteResponseDocument IndexArticleBulk(List<SearchArticleModel> documents, string siteCode, string server);

        BulkDeleteResponseDocument IndexForumThreadBulk(List<SearchForumThreadModel> documents, string siteCode, string server);

        BulkDeleteResponseDocument IndexProductBulk(List<SearchProductModel> documents, string siteCode, string server);

        BulkDeleteResponseDocument IndexVendorBulk(List<SearchVendorModel> documents, string siteCode, string server);

        /// <summary>
        /// Takes plain ids instead of models. A DocumentType stands where the Index* methods are
        /// split by content kind.
        /// </summary>
        BulkDeleteResponseDocument DeleteBulkByIds(string siteCode, List<int> documents, DocumentType indexType, string server);

        bool IndexExists(string index, string server);
    }
}
