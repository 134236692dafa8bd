using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Client = VALRELIO.Runtime.GSql.Client.ADO;

namespace VALRELIO.Services.GSqlWraper
{
    /// <summary>
    /// Resolves a data source name to a connection, from the DatabaseConfig.xml file in the
    /// application's base directory.
    /// </summary>
    public static class ConnectionHelper
    {
        /// <summary>
        /// A new connection for the entry whose ConfigName is the name; an unknown name throws.
        /// </summary>
        public static Client.GSqlConnection GetConnection(string dataSourceName)
        {
            List<DatabaseConfig> configs;
            using (FileStream stream = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DatabaseConfig.xml")))
            {
                configs = (List<DatabaseConfig>)new XmlSerializer(typeof(List<DatabaseConfig>)).Deserialize(stream);
            }

            DatabaseConfig config = configs.Find(c => c.ConfigName == dataSourceName);
            if (config == null)
            {
                throw new ArgumentException("Unknown data source name: " + dataSourceName, "dataSourceName");
            }
            return new Client.GSqlConnection(config.ProviderName, config.DatabaseType, config.DataSource,
                config.InitialCatalog, config.UserID, config.Password);
        }
    }
}
