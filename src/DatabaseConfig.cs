/*
 * Settings for one database connection: provider, database type, server, catalog, credentials,
 * plus a Status pair.
 */
using System.Collections.Generic;

namespace VALRELIO.Services.GSqlWraper
{
    public class DatabaseConfig
    {
        public string ConfigName { get; set; }
        public string Description { get; set; }
        public string ProviderName { get; set; }
        public string DatabaseType { get; set; }
        public string DataSource { get; set; }
        public string InitialCatalog { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Status pairs a bool with a message string; this class only stores it and derives nothing
        /// from the other settings.
        /// </summary>
        public KeyValuePair<bool, string> Status { get; set; }

    }
}
