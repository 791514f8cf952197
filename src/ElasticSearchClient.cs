using System;
using System.Collections.Generic;
using System.Configuration;
using Nest;

namespace ValmeDex.ElasticSearch.NEST
{
    /// <summary>
    /// Holds one ElasticClient for each server the process reaches; the first GetClient call for
    /// a server fixes its port and timeout.
    /// </summary>
    public static class ElasticSearchClient
    {
        private static readonly int defaultESPort = 9200;

        private static readonly Dictionary<Uri, ElasticClient> clients = new Dictionary<Uri, ElasticClient>();
        
        private static string GetElasticSearchServerAddress()
        {
            return ConfigurationManager.AppSettings["VerticalPlatform.ElasticSearch.SearchProvider.ServerAddress"];
        }
        
        private static int GetElasticSearchServerPort()
        {
            // If the setting is missing or not a number, the default port 9200 is kept.
            return int.TryParse(ConfigurationManager.AppSettings["VerticalPlatform.ElasticSearch.SearchProvider.ServerPort"], out var port) ? port : defaultESPort;
        }
        
        public static ElasticClient GetClient(string host = null)
        {
            // Without a host argument, the host the app settings name is reached.
            if (string.IsNullOrEmpty(host))
            {
                host = GetElasticSearchServerAddress();
            }

            var port = GetElasticSearchServerPort();
            var server = new Uri(string.Format("http://{0}:{1}", host, port));

            // Callers on several threads share the clients, so only one is made for each server.
            lock (clients)
            {
                if (!clients.TryGetValue(server, out var client))
                {
                    var connectionSettings = new ConnectionSettings(server);
                    BuildConnectionSettings(connectionSettings);
                    client = new ElasticClient(connectionSettings);
                    clients[server] = client;
                }

                return client;
            }
        }
        
        private static void BuildConnectionSettings(ConnectionSettings settings)
        {
            // Field names are sent exactly as the model properties are written, with no
            // camel-casing.
            settings.DefaultFieldNameInferrer(dfni => dfni);
            var timeout = ConfigurationManager.AppSettings["VerticalPlatform.ElasticSearch.SearchProvider.Timeout"];
            if (!string.IsNullOrEmpty(timeout))
            {
                // The setting is read as whole seconds; a non-numeric value throws here, on the
                // first GetClient call.
                settings.RequestTimeout(new TimeSpan(0,0, int.Parse(timeout)));
            }
        }
    }
}
