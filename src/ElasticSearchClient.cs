using System;
using System.Configuration;
using Nest;

namespace ValmeDex.ElasticSearch.NEST
{
    /// <summary>
    /// Holds one shared ElasticClient for the process; the first GetClient call fixes its host,
    /// port and timeout.
    /// </summary>
    public static class ElasticSearchClient
    {
        private static readonly int defaultESPort = 9200;

        private static ElasticClient client = null;
        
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
            // Once a client exists, any later host argument is ignored, so every caller reaches
            // the first host used.
            if (client == null)
            {
                if (string.IsNullOrEmpty(host))
                {
                    host = GetElasticSearchServerAddress();
                }
                
                var port = GetElasticSearchServerPort();

                var connectionSettings = new ConnectionSettings(new Uri(string.Format("http://{0}:{1}", host, port)));
                BuildConnectionSettings(connectionSettings);
                client = new ElasticClient(connectionSettings);
            }

            return client;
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
