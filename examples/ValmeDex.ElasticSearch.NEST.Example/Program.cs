/*
 * Drives the library in one pass. An ElasticSearchIndexing instance creates the indexes and
 * bulk-loads models, then a separate ElasticSearchQueries instance searches with the same "demo"
 * site code the bulk calls used, so the searches come after the loading. Every server argument is
 * null. Product builds each test product, and the printing loops rely on its shape of exactly one
 * vendor with one price.
 */
using System;
using System.Collections.Generic;
using ValmeDex.ElasticSearch.NEST;
using VerticalPlatform.Elastic.Core.Data.CompositeEntities;
using VerticalPlatform.Elastic.Core.Data.Entities;
using VerticalPlatform.Elastic.Core.SearchModels;

namespace ValmeDex.ElasticSearch.NEST.Example
{
    /// <summary>
    /// Creates site "demo"'s product and article indexes when they are missing, indexes a few
    /// documents, then runs a site-wide product search and a category product listing and prints
    /// what they return.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var indexing = new ElasticSearchIndexing();
            // One entry, key 5 and value 2, shared by the product and article index definitions.
            var searchGroups = new Dictionary<int, int> { { 5, 2 } };
            // Creating an index that already exists fails, so a second run indexes into the ones it made.
            if (!indexing.IndexExists("demo_product", null))
            {
                // These are full index names, while the bulk calls below pass only the site code
                // "demo".
                indexing.CreateProductIndex("demo_product", "standard", null, searchGroups, new Dictionary<int, int> { { 15, 3 } });
                indexing.CreateArticleIndex("demo_article", "standard", null, searchGroups);
            }

            // Traced through Product, the first entry gets UsdPrice 40 and a vendor 11 price of
            // 40. The three prices are 40, 30 and 20, and vendor 11 sells products 1 and 3.
            var products = new List<SearchProductModel>
            {
                Product(1, "Steel Water Pump", 11, 4, 0.8),
                Product(2, "Brass Garden Pump", 12, 3, 0.2),
                Product(3, "Ball Valve", 11, 2, 0.5)
            };
            var indexed = indexing.IndexProductBulk(products, "demo", null);
            // Prints the DeletedIds list of the bulk-index response, because the interface returns
            // a BulkDeleteResponseDocument for indexing too.
            Console.WriteLine($"Indexed products: {string.Join(", ", indexed.DeletedIds)}");
            var articles = indexing.IndexArticleBulk(new List<SearchArticleModel>
            {
                new SearchArticleModel { ContentId = 21, DisplayName = "Choosing a pump", FixedUrl = "/a/21", Countries = new List<int> { 0 }, ArticleType = new SearchArticleTypeModel { Id = 1, Name = "Guide" } }
            }, "demo", null);
            Console.WriteLine($"Indexed articles: {string.Join(", ", articles.DeletedIds)}");

            var queries = new ElasticSearchQueries();
            // Of the three product names, "Steel Water Pump" and "Brass Garden Pump" contain the
            // search word, and "Ball Valve" does not.
            var found = queries.SearchSiteWideFilteredProducts(new SiteSearchInformation { Index = "demo", SearchText = "pump", Size = 10, Country = new Country { Id = 1 } });
            Console.WriteLine("Site-wide search for \"pump\":");
            foreach (var product in found.Products)
            {
                Console.WriteLine($"  {product.Id} {product.ContentName} {product.FixedUrl} score {product.Score}");
            }

            // All three products were stored under category 7, the one asked for here, at prices
            // 40, 30 and 20.
            var listing = queries.SearchFilteredCategoryProducts(new CategorySearchInformation
            {
                Index = "demo",
                Category = new Category { Id = 7 },
                Size = 10,
                SortBy = "price",
                SortOrder = "asc",
                RetrieveUniqueVendors = true
            });
            Console.WriteLine($"Category 7, by price ({listing.Hits.Total} products):");
            foreach (var hit in listing.Hits.Hits)
            {
                // These [0] lookups rely on every product having exactly one vendor with one
                // price, as Product builds them.
                Console.WriteLine($"  {hit.Id} {hit.Fields.Name} {hit.Fields.Vendors[0].Prices[0].Price} USD");
            }

            foreach (var vendor in listing.Aggregations.Vendors.Buckets)
            {
                Console.WriteLine($"  vendor {vendor.Term}: {vendor.Count} products");
            }
        }

        /// <summary>
        /// vendorId becomes both ManufacturerId and the single vendor's ContentId. price times ten
        /// becomes both UsdPrice and that vendor's price, with Currency 1; for example, price 3
        /// gives 30. Every product gets country 0 and category 7.
        /// </summary>
        private static SearchProductModel Product(int id, string name, int vendorId, int price, double rankWeight)
        {
            return new SearchProductModel
            {
                ContentId = id,
                ContentName = name,
                DisplayName = name,
                FixedUrl = "/p/" + id,
                ManufacturerId = vendorId,
                RankWeight = rankWeight,
                UsdPrice = price * 10,
                Countries = new List<int> { 0 },
                Categories = new List<SearchCategoryModel> { new SearchCategoryModel { ContentId = 7, ContentName = "Pumps and valves" } },
                Vendors = new List<SearchProductVendorModel> { new SearchProductVendorModel { ContentId = vendorId, Prices = new List<SearchPriceModel> { new SearchPriceModel { Currency = 1, Price = price * 10 } } } }
            };
        }
    }
}
