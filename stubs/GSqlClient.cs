// Stand-in for the maker's runtime (namespace VALRELIO.Runtime.GSql.Client.ADO), which no registry
// serves: only the members that this project calls, written from their callers. The real work is
// handed on to the ADO.NET provider that DbProviderFactories finds (MySqlConnector here).
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace VALRELIO.Runtime.GSql.Client.ADO
{
    /// <summary>
    /// A connection made from raw settings, which writes gsql (parameters as :name) in the form of
    /// its database type.
    /// </summary>
    public class GSqlConnection
    {
        /// <summary>
        /// A quoted string, kept as written, or a :name outside of one.
        /// </summary>
        private static readonly Regex GSqlToken = new Regex("'[^']*'|\"[^\"]*\"|:([A-Za-z_]\\w*)");

        private readonly DbConnection connection;
        private readonly string parameterPrefix;

        static GSqlConnection()
        {
            DbProviderFactories.RegisterFactory("MySql.Data.MySqlClient", MySqlConnectorFactory.Instance);
        }

        public GSqlConnection(string providerName, string databaseType, string dataSource,
            string initialCatalog, string userId, string password)
        {
            DbProviderFactory factory = DbProviderFactories.GetFactory(providerName);
            DbConnectionStringBuilder builder = factory.CreateConnectionStringBuilder();
            builder["Data Source"] = dataSource;
            builder["Initial Catalog"] = initialCatalog;
            builder["User ID"] = userId;
            builder["Password"] = password;
            connection = factory.CreateConnection();
            connection.ConnectionString = builder.ConnectionString;
            parameterPrefix = string.Equals(databaseType, "oracle", StringComparison.OrdinalIgnoreCase) ? ":" : "@";
        }

        public void Open()
        {
            connection.Open();
        }

        public void Close()
        {
            connection.Close();
        }

        public DbTransaction BeginTransaction()
        {
            return connection.BeginTransaction();
        }

        /// <summary>
        /// A command for the gsql text, with every parameter of the collection bound to it.
        /// </summary>
        public DbCommand CreateCommand(string gsql, CommandType commandType, GSqlParameterCollection parameters)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandType = commandType;
            command.CommandText = GSqlToken.Replace(gsql,
                match => match.Groups[1].Success ? parameterPrefix + match.Groups[1].Value : match.Value);
            foreach (GSqlParameter parameter in parameters)
            {
                DbParameter bound = command.CreateParameter();
                bound.ParameterName = parameterPrefix + GSqlParameterCollection.BareName(parameter.ParameterName);
                bound.Value = parameter.Value ?? DBNull.Value;
                bound.Direction = parameter.Direction;
                command.Parameters.Add(bound);
                parameter.Bound = bound;
            }
            return command;
        }
    }

    /// <summary>
    /// One parameter of a call.
    /// </summary>
    public class GSqlParameter
    {
        public string ParameterName { get; set; }
        public object Value { get; set; }
        public ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        /// <summary>
        /// The provider's parameter that this one was handed on as; it holds what the database wrote back.
        /// </summary>
        internal DbParameter Bound;
    }

    /// <summary>
    /// The parameters of a call; a name matches with or without its leading : or @.
    /// </summary>
    public class GSqlParameterCollection : Collection<GSqlParameter>
    {
        public void AddWithValue(string name, object value)
        {
            AddWithValue(name, value, ParameterDirection.Input);
        }

        public void AddWithValue(string name, object value, ParameterDirection direction)
        {
            Add(new GSqlParameter { ParameterName = name, Value = value, Direction = direction });
        }

        public void AddWithValue(GSqlParameter parameter)
        {
            Add(parameter);
        }

        /// <summary>
        /// The parameter's value as the database wrote it back; null for NULL.
        /// </summary>
        public object GetValue(string name)
        {
            GSqlParameter parameter = this.First(p => BareName(p.ParameterName) == BareName(name));
            object value = parameter.Bound != null ? parameter.Bound.Value : parameter.Value;
            return value is DBNull ? null : value;
        }

        public T GetValue<T>(string name)
        {
            object value = GetValue(name);
            return value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T));
        }

        internal static string BareName(string name)
        {
            return name.TrimStart(':', '@');
        }
    }
}
