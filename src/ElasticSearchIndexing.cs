/*
 * Creates Elasticsearch indexes for articles, vendors, forum threads and products, and bulk-writes
 * or bulk-deletes their documents in indexes named after a site code. Every method asks
 * ElasticSearchClient for a shared client. The Create methods pass no host, so they reach the
 * server named in the app settings; the bulk and exists methods reach the server host the caller
 * passes. The bulk methods use AutoMapper to turn search models into the Elastic models, send one
 * bulk request, and gather the per-item results into a BulkDeleteResponseDocument. The mapper
 * built in the constructor is the only state an instance keeps.
 */
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Nest;
using VerticalPlatform.Elastic.Core.Enums;
using VerticalPlatform.Elastic.Core.Interfaces;
using VerticalPlatform.Elastic.Core.QueryBuilders.Document;
using VerticalPlatform.Elastic.Core.SearchModels;
using ValmeDex.ElasticSearch.NEST.Configurations;
using ValmeDex.ElasticSearch.NEST.ElasticModels;
using ValmeDex.ElasticSearch.NEST.Exceptions;
using ValmeDex.ElasticSearch.NEST.Helpers;

namespace ValmeDex.ElasticSearch.NEST
{
    public class ElasticSearchIndexing : IElasticSearchIndexing
    {
        private readonly Mapper _autoMapper;

        public ElasticSearchIndexing()
        {
            // Each instance builds its own mapper from AutomapperConfigurations, and all four bulk
            // index methods use it to convert the Search*Model lists.
            _autoMapper = new Mapper(AutomapperConfigurations.InitializeAutoMapper());
        }

        #region Indexing Create

        /// <summary>
        /// Elasticsearch only accepts lowercase index names, so the name is lowercased first. The
        /// analysis settings come from AnalyzerHelper using the tokenizer and synonym file.
        /// ArticleMappingHelper builds the ArticleModel mapping, using searchGroupIdsandBoost as
        /// the boost for each search group id.
        /// </summary>
        public void CreateArticleIndex(string indexName, string tokenizer, string synonymFile, 
            Dictionary<int, int> searchGroupIdsandBoost)
        {
            var client = ElasticSearchClient.GetClient();
            // A failure, such as an index that already exists, is thrown with the server's error.
            var response = client.Indices.Create(indexName.ToLowerInvariant(),
                i => i.Settings(s => s.Analysis(a => AnalyzerHelper.GetAnalyzer(tokenizer, synonymFile))).Map<ArticleModel>(m =>
                    ArticleMappingHelper.MapArticle(searchGroupIdsandBoost)));
            // A response that is not valid becomes an ElasticRequestException holding the message
            // built by ElasticSearchUtility.ErrorMessage, so the caller never gets a half-checked
            // result.
            if (!response.IsValid)
                throw new ElasticRequestException(ElasticSearchUtility.ErrorMessage(response));
        }
        
        /// <summary>
        /// Builds the same analysis as the article index but maps VendorModel, and the vendor
        /// mapping takes no boost tables.
        /// </summary>
        public void CreateVendorIndex(string indexName, string tokenizer, string synonymFile)
        {
            var client = ElasticSearchClient.GetClient();
            var response = client.Indices.Create(indexName.ToLowerInvariant(),
                i => i.Settings(s => s.Analysis(a => AnalyzerHelper.GetAnalyzer(tokenizer,synonymFile))).Map<VendorModel>(m =>
                    VendorMappingHelper.MapVendor()));
            if (!response.IsValid)
                throw new ElasticRequestException(ElasticSearchUtility.ErrorMessage(response));
        }

        public void CreateForumThreadIndex(string indexName, string tokenizer,string synonymFile)
        {
            var client = ElasticSearchClient.GetClient();
            var response = client.Indices.Create(indexName.ToLowerInvariant(),
                i => i.Settings(s => s.Analysis(a => AnalyzerHelper.GetAnalyzer(tokenizer,synonymFile))).Map<ForumThreadModel>(m =>
                    ForumThreadMappingHelper.MapForumThread()));
            if (!response.IsValid)
                throw new ElasticRequestException(ElasticSearchUtility.ErrorMessage(response));
        }

        /// <summary>
        /// ProductMappingHelper gets two boost tables, one keyed by search group id and one keyed
        /// by spec type id, so both can weight product fields.
        /// </summary>
        public void CreateProductIndex(string indexName, string tokenizer,string synonymFile, 
            Dictionary<int, int> searchGroupIdsandBoost,Dictionary<int, int> specTypeIdsandBoost)
        {
            var client = ElasticSearchClient.GetClient();
            var response = client.Indices.Create(indexName.ToLowerInvariant(),
                i => i.Settings(s => s.Analysis(a => AnalyzerHelper.GetAnalyzer(tokenizer,synonymFile))).Map<ProductModel>(m =>
                    ProductMappingHelper.MapProduct(searchGroupIdsandBoost,specTypeIdsandBoost)));
            if (!response.IsValid)
                throw new ElasticRequestException(ElasticSearchUtility.ErrorMessage(response));
        }
        #endregion
        #region Document Indexing 
        
        /// <summary>
        /// The index name is the site code plus "_article", lowercased, so site code "ABC" writes
        /// to "abc_article". An empty list still sends the request, and the output then has no ids.
        /// </summary>
        public BulkDeleteResponseDocument IndexArticleBulk(List<SearchArticleModel> documents,string siteCode,string server)
        {
            var client = ElasticSearchClient.GetClient(server);
            var index = $"{siteCode}_article".ToLowerInvariant();
            var mappedDocuments = _autoMapper.Map<List<ArticleModel>>(documents);
            var response = client.IndexMany(mappedDocuments, index);
            // DeletedIds is shared with the delete path, so here it lists the ids that were
            // indexed, not deleted.
            var output = new BulkDeleteResponseDocument();
            // IsError is true if the request or any single item failed; only the items the server
            // took are added to DeletedIds below.
            output.IsError = !response.IsValid;
            // OriginalException is only set when the call itself failed, such as on a transport
            // error, so item-level failures leave Exception null while IsError is true.
            output.Exception = response.OriginalException?.Message;
            output.DeletedIds = new List<int>();
            foreach (var item in response.Items.Where(i => i.IsValid))
            {
                // Each id the server returns is parsed back to an int, and int.Parse throws a
                // FormatException if an id is not a number.
                output.DeletedIds.Add(int.Parse(item.Id));
            }
            return output;
        }
        public BulkDeleteResponseDocument IndexForumThreadBulk(List<SearchForumThreadModel> documents, string siteCode,string server)
        {
            var client = ElasticSearchClient.GetClient(server);
            // ToLowerInvariant lowercases the suffix as well, so site code "ABC" gives
            // "abc_forumthread".
            var index = $"{siteCode}_forumThread".ToLowerInvariant();
            var mappedDocuments = _autoMapper.Map<List<ForumThreadModel>>(documents);
            var response = client.IndexMany(mappedDocuments, index);
            var output = new BulkDeleteResponseDocument();
            output.IsError = !response.IsValid;
            output.Exception = response.OriginalException?.Message;
            output.DeletedIds = new List<int>();
            foreach (var item in response.Items.Where(i => i.IsValid))
            {
                output.DeletedIds.Add(int.Parse(item.Id));
            }
            return output;
        }

        public BulkDeleteResponseDocument IndexProductBulk(List<SearchProductModel> documents,string siteCode,string server)
        {
            var client = ElasticSearchClient.GetClient(server);
            var index = $"{siteCode}_product".ToLowerInvariant();
            var mappedDocuments = _autoMapper.Map<List<ProductModel>>(documents);
            var response = client.IndexMany(mappedDocuments, index);
            var output = new BulkDeleteResponseDocument();
            output.IsError = !response.IsValid;
            output.Exception = response.OriginalException?.Message;
            output.DeletedIds = new List<int>();
            foreach (var item in response.Items.Where(i => i.IsValid))
            {
                output.DeletedIds.Add(int.Parse(item.Id));
            }
            return output;
        }


        public BulkDeleteResponseDocument IndexVendorBulk(List<SearchVendorModel> documents, string siteCode,string server)
        {
            var client = ElasticSearchClient.GetClient(server);
            var index = $"{siteCode}_vendor".ToLowerInvariant();
            var mappedDocuments = _autoMapper.Map<List<VendorModel>>(documents);
            var response = client.IndexMany(mappedDocuments, index);
            var output = new BulkDeleteResponseDocument();
            output.IsError = !response.IsValid;
            output.Exception = response.OriginalException?.Message;
            output.DeletedIds = new List<int>();
            foreach (var item in response.Items.Where(i => i.IsValid))
            {
                output.DeletedIds.Add(int.Parse(item.Id));
            }
            return output;
        }
        


        /// <summary>
        /// Each id goes into an otherwise empty model of the chosen type with only ContentId set.
        /// DeleteMany then sends one delete per model in a single request to the site's index for
        /// that type.
        /// </summary>
        public BulkDeleteResponseDocument DeleteBulkByIds(string siteCode, List<int> documents, DocumentType indexType, string server)
        {
            var client = ElasticSearchClient.GetClient(server);
            // index starts empty and response starts null, and both are only set inside the
            // matching case below.
            var index = string.Empty;
            BulkResponse response = null;
            var output = new BulkDeleteResponseDocument();
            switch (indexType)
            {
                case DocumentType.Product:
                    index = $"{siteCode}_product".ToLowerInvariant();
                    response = client.DeleteMany(documents.Select(x => new ProductModel()
                    {
                        ContentId = x
                    }),index);
                    break;
                case DocumentType.Vendor:
                    index = $"{siteCode}_vendor".ToLowerInvariant();
                    response = client.DeleteMany(documents.Select(x => new VendorModel()
                    {
                        ContentId = x
                    }),index);
                    break;
                case DocumentType.Article:
                    index = $"{siteCode}_article".ToLowerInvariant();
                    response = client.DeleteMany(documents.Select(x => new ArticleModel()
                    {
                        ContentId = x
                    }),index);
                    break;
                case DocumentType.ForumThread:
                    index = $"{siteCode}_forumThread".ToLowerInvariant();
                    response = client.DeleteMany(documents.Select(x => new ForumThreadModel()
                    {
                        ContentId = x
                    }),index);
                    break;
            }
            output.IsError = !response.IsValid;
            output.Exception = response.OriginalException?.Message;
            output.DeletedIds = new List<int>();
            // Only items the server reports as valid are added, so the caller can tell which of
            // the requested ids were removed. For example, if 3 ids are sent and 1 fails, that one
            // is left out and IsError is true.
            foreach (var item in response.Items.Where(i => i.IsValid))
            {
                output.DeletedIds.Add(int.Parse(item.Id));
            }
            return output;
        }
        
        /// <summary>
        /// The index name is passed to the Exists call unchanged, and the method returns the Exists
        /// flag from the response.
        /// </summary>
        public bool IndexExists(string index,string server)
        {
            var client = ElasticSearchClient.GetClient(server);
            var response = client.Indices.Exists(index);
            if (response.Exists)
            {
                return true;
            }
            return false;
        }
        
        #endregion
    }
}
