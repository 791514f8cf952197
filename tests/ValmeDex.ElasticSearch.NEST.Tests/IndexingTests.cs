/*
 * Checks ElasticSearchIndexing: index creation, the ids reported by bulk indexing, and deletion by
 * id. The site 1 bulk responses come from SiteFixture. The other tests build their own t-prefixed
 * indexes on the same server, so site 1's data stays as the query tests expect.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using ValmeDex.ElasticSearch.NEST.Exceptions;
using ValmeDex.ElasticSearch.NEST.Query;
using VerticalPlatform.Elastic.Core.Enums;
using VerticalPlatform.Elastic.Core.SearchModels;
using Xunit;

namespace ValmeDex.ElasticSearch.NEST.Tests
{
    [Collection("site")]
    public class IndexingTests
    {
        private readonly SiteFixture site;

        public IndexingTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void CreateIndexesMakesEachKindOfIndexAndIndexExistsTellsThem()
        {
            var indexing = new ElasticSearchIndexing();
            // The mixed-case name "T2_Product" is found later as "t2_product", so index names end
            // up in lower case.
            indexing.CreateProductIndex("T2_Product", "standard", null, new Dictionary<int, int> { { 5, 2 } }, new Dictionary<int, int> { { 15, 3 } });
            indexing.CreateArticleIndex("t2_article", "standard", null, new Dictionary<int, int>());
            indexing.CreateVendorIndex("t2_vendor", "standard", null);
            indexing.CreateForumThreadIndex("t2_forumThread", "standard", null);
            indexing.CreateProductIndex("t5_product", "whitespace", "pumps.txt", new Dictionary<int, int>(), new Dictionary<int, int>());
            // An unknown tokenizer makes the server refuse the index, and the thrown
            // ElasticRequestException carries the tokenizer name in its message.
            var unknownTokenizer = Assert.Throws<ElasticRequestException>(() => indexing.CreateVendorIndex("t5_vendor", "no_such_tokenizer", null));

            Assert.True(indexing.IndexExists("t2_product", null));
            Assert.True(indexing.IndexExists("t2_article", null));
            Assert.True(indexing.IndexExists("t2_vendor", null));
            Assert.True(indexing.IndexExists("t2_forumthread", null));
            // Index t3 was never created, so the check answers false instead of throwing.
            Assert.False(indexing.IndexExists("t3_product", null));
            Assert.True(indexing.IndexExists("t5_product", null));
            Assert.Contains("no_such_tokenizer", unknownTokenizer.Message);
        }

        [Fact]
        public void BulkIndexingReportsTheIdsTheServerAnswered()
        {
            Assert.False(site.ProductResponse.IsError);
            // DeletedIds holds the ids the server answered for each bulk call, in the order sent,
            // even though these calls only indexed documents.
            Assert.Equal(new[] { 101, 102, 103, 104, 105 }, site.ProductResponse.DeletedIds);
            Assert.Equal(new[] { 201, 202, 203 }, site.ArticleResponse.DeletedIds);
            Assert.Equal(new[] { 11, 12, 13 }, site.VendorResponse.DeletedIds);
            Assert.Equal(new[] { 701, 702, 703 }, site.ForumThreadResponse.DeletedIds);

            var indexing = new ElasticSearchIndexing();
            var vendors = new List<SearchVendorModel> { new SearchVendorModel { ContentId = 1, DisplayName = "One" } };
            // A space in the prefix makes the server refuse the request, and the second call names
            // another host. Both give IsError with no ids. A null host means the configured
            // server, so the IndexExists check confirms nothing from the t8 call landed there.
            var refused = indexing.IndexVendorBulk(vendors, "t 6", null);
            var otherServer = indexing.IndexVendorBulk(vendors, "t8", "127.0.0.2");
            Assert.True(refused.IsError);
            Assert.Empty(refused.DeletedIds);
            Assert.True(otherServer.IsError);
            Assert.Empty(otherServer.DeletedIds);
            Assert.False(indexing.IndexExists("t8_vendor", null));
        }

        [Fact]
        public void DeleteBulkByIdsRemovesTheDocumentsFromTheKindsIndex()
        {
            var indexing = new ElasticSearchIndexing();
            // The prefix t9 becomes the index t9_vendor, which the search below reads without a
            // CreateVendorIndex call first.
            indexing.IndexVendorBulk(new List<SearchVendorModel>
            {
                new SearchVendorModel { ContentId = 1, DisplayName = "One" },
                new SearchVendorModel { ContentId = 2, DisplayName = "Two" }
            }, "t9", null);

            var response = indexing.DeleteBulkByIds("t9", new List<int> { 1 }, DocumentType.Vendor, null);

            Assert.Equal(new[] { 1 }, response.DeletedIds);
            // After id 1 is deleted, only vendor 2 is left.
            var left = JObject.Parse(new ElasticQueries().ExecuteSearch("t9_vendor", 0, 10, "{\"match_all\":{}}"));
            Assert.Equal(new[] { "2" }, left["hits"]["hits"].Select(h => (string)h["_id"]));
        }
    }
}
