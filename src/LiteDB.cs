/*
 * Runs gsql text or procedure names on a connection handed in and turns the outcome into mapped
 * instances, lists, datasets, scalars or affected-row counts. Every public method except
 * TestConnect forwards to Execute, which owns the open, run and close cycle. Execute fills a fresh
 * parameter collection through the parameter mapper, builds the command and runs a delegate chosen
 * by the caller. It then gives the same collection to the output mapper. GetInstance and
 * GetInstanceList build their delegate on Map, which pairs record mappers with result sets by
 * position. Only the two non-query methods can ask for a transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using VALRELIO.Runtime.DataService;
using Client = VALRELIO.Runtime.GSql.Client.ADO;

namespace VALRELIO.Services.GSqlWraper
{
    /// <summary>
    /// Executor behind DB: each call opens the connection it is handed, runs the text as SQL or as a
    /// procedure name, hands what comes back to the mappers and closes the connection again.
    /// </summary>
    public static class LiteDB
    {
        /// <summary>
        /// True when a connection with these raw settings opens.
        /// </summary>
        public static bool TestConnect(string providerName, string databaseType, string dataSource,
            string initialCatalog, string userId, string password)
        {
            // Any exception is turned into false, whether it comes from an unknown provider name,
            // bad settings or a refused login. Callers only learn whether the open succeeded.
            try
            {
                Client.GSqlConnection connection = new Client.GSqlConnection(providerName, databaseType, dataSource, initialCatalog, userId, password);
                connection.Open();
                connection.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the text as SQL and returns the single T that GetInstance creates. That T keeps its
        /// default field values when the query returns no rows.
        /// </summary>
        public static T ExecuteAndGetInstance<T>(string gsql, RecordMapper<T>[] recordMappers, ParameterMapper parameterMapper,
            OutputParameterMapper outputMapper, string dsName, Client.GSqlConnection connection) where T : new()
        {
            return GetInstance(gsql, CommandType.Text, recordMappers, parameterMapper, outputMapper, connection);
        }

        public static T ExecuteProAndGetInstance<T>(string procedureName, RecordMapper<T>[] recordMappers, ParameterMapper parameterMapper,
            OutputParameterMapper outputMapper, string dsName, Client.GSqlConnection connection) where T : new()
        {
            return GetInstance(procedureName, CommandType.StoredProcedure, recordMappers, parameterMapper, outputMapper, connection);
        }

        /// <summary>
        /// Gives one new T per row, in reader order, across every result set that has a mapper.
        /// </summary>
        public static List<T> ExecuteAndGetInstanceList<T>(string gsql, RecordMapper<T>[] recordMappers, ParameterMapper parameterMapper,
            OutputParameterMapper outputMapper, string dsName, Client.GSqlConnection connection) where T : new()
        {
            return GetInstanceList(gsql, CommandType.Text, recordMappers, parameterMapper, outputMapper, connection);
        }

        public static List<T> ExecuteProAndGetInstanceList<T>(string procedureName, RecordMapper<T>[] recordMappers, ParameterMapper parameterMapper,
            OutputParameterMapper outputMapper, string dsName, Client.GSqlConnection connection) where T : new()
        {
            return GetInstanceList(procedureName, CommandType.StoredProcedure, recordMappers, parameterMapper, outputMapper, connection);
        }

        /// <summary>
        /// Returns the count from ExecuteNonQuery. With useTransaction true, a later statement of
        /// the same text that throws undoes the earlier ones.
        /// </summary>
        public static int ExecuteNonQuery(string gsql, ParameterMapper parameterMapper, bool useTransaction,
            OutputParameterMapper outputMapper, string dsName, Client.GSqlConnection connection)
        {
            return Execute(connection, gsql, CommandType.Text, parameterMapper, outputMapper, useTransaction, command => command.ExecuteNonQuery());
        }

        public static int ExecuteProNonQuery(string procedureName, ParameterMapper parameterMapper, bool useTransaction,
            OutputParameterMapper outputMapper, string dsName, Client.GSqlConnection connection)
        {
            return Execute(connection, procedureName, CommandType.StoredProcedure, parameterMapper, outputMapper, useTransaction, command => command.ExecuteNonQuery());
        }

        public static DataSet ExecuteDataSet(string gsql, ParameterMapper parameterMapper,
            OutputParameterMapper outputMapper, string dsName, Client.GSqlConnection connection)
        {
            return Execute(connection, gsql, CommandType.Text, parameterMapper, outputMapper, false, FillDataSet);
        }

        public static DataSet ExecuteProDataSet(string procedureName, ParameterMapper parameterMapper,
            OutputParameterMapper outputMapper, string dsName, Client.GSqlConnection connection)
        {
            return Execute(connection, procedureName, CommandType.StoredProcedure, parameterMapper, outputMapper, false, FillDataSet);
        }

        /// <summary>
        /// The first row's first column, as T.
        /// </summary>
        public static T ExecuteScalar<T>(string gsql, ParameterMapper parameterMapper,
            OutputParameterMapper outputMapper, string dsName, Client.GSqlConnection connection)
        {
            // ExecuteScalar yields null when there is no row, and ConvertTo turns that into
            // default(T), for example 0 for int.
            return Execute(connection, gsql, CommandType.Text, parameterMapper, outputMapper, false, command => ConvertTo<T>(command.ExecuteScalar()));
        }

        /// <summary>
        /// The value of the procedure's first parameter that is not Input, as T.
        /// </summary>
        public static T ExecuteProScalar<T>(string procedureName, ParameterMapper parameterMapper,
            OutputParameterMapper outputMapper, string dsName, Client.GSqlConnection connection)
        {
            return Execute(connection, procedureName, CommandType.StoredProcedure, parameterMapper, outputMapper, false, command =>
            {
                // The procedure runs for its effects and its output values; any rows it returns
                // are not read.
                command.ExecuteNonQuery();
                // First takes the earliest added parameter whose direction is Output, InputOutput
                // or ReturnValue. With minId as Input and total as Output, that is total. It
                // throws InvalidOperationException when every parameter is Input.
                return ConvertTo<T>(command.Parameters.Cast<DbParameter>().First(p => p.Direction != ParameterDirection.Input).Value);
            });
        }

        private static T GetInstance<T>(string text, CommandType commandType, RecordMapper<T>[] recordMappers,
            ParameterMapper parameterMapper, OutputParameterMapper outputMapper, Client.GSqlConnection connection) where T : new()
        {
            // Created before Execute, so the same object goes to every mapper call and is returned
            // even when no row arrives.
            T instance = new T();
            return Execute(connection, text, commandType, parameterMapper, outputMapper, false, command =>
            {
                // The target ignores the row and always returns this one instance, so mappers
                // accumulate into it, and for plain fields the last mapped row wins.
                Map(command, recordMappers, () => instance);
                return instance;
            });
        }

        private static List<T> GetInstanceList<T>(string text, CommandType commandType, RecordMapper<T>[] recordMappers,
            ParameterMapper parameterMapper, OutputParameterMapper outputMapper, Client.GSqlConnection connection) where T : new()
        {
            List<T> list = new List<T>();
            return Execute(connection, text, commandType, parameterMapper, outputMapper, false, command =>
            {
                Map(command, recordMappers, () =>
                {
                    // Each row gets its own T, added to the list before the mapper fills it. Rows
                    // of a second result set therefore follow those of the first in the same list.
                    T item = new T();
                    list.Add(item);
                    return item;
                });
                return list;
            });
        }

        /// <summary>
        /// Runs mapper i for every row of result set i, on the instance that target gives for that row.
        /// </summary>
        private static void Map<T>(DbCommand command, RecordMapper<T>[] recordMappers, Func<T> target)
        {
            // The reader is disposed inside run, before Execute calls the output mapper. ADO.NET
            // providers fill output parameters only once the reader is closed.
            using (DbDataReader reader = command.ExecuteReader())
            {
                int resultSet = 0;
                do
                {
                    // The length check comes before Read, so result sets past the last mapper are
                    // skipped by NextResult without being read. With two mappers and three result
                    // sets, the third set's rows are dropped, and an empty mapper array maps
                    // nothing.
                    while (resultSet < recordMappers.Length && reader.Read())
                    {
                        recordMappers[resultSet](reader, target());
                    }
                    // The counter rises for every result set, empty ones included, so mapper i
                    // always pairs with result set i.
                    resultSet++;
                } while (reader.NextResult());
            }
        }

        /// <summary>
        /// One table for each result set, in order.
        /// </summary>
        private static DataSet FillDataSet(DbCommand command)
        {
            DataSet dataSet = new DataSet();
            using (DbDataReader reader = command.ExecuteReader())
            {
                // DataTable.Load reads the current result set and moves the reader to the next
                // one, closing it after the last. The loop therefore stops on IsClosed rather than
                // on NextResult.
                while (!reader.IsClosed)
                {
                    // Names follow position: Table1, Table2 and so on.
                    DataTable table = new DataTable("Table" + (dataSet.Tables.Count + 1));
                    table.Load(reader);
                    dataSet.Tables.Add(table);
                }
            }
            return dataSet;
        }

        private static T ConvertTo<T>(object value)
        {
            // Convert.ChangeType also converts between numeric types, so a 64-bit count comes back
            // as an int when T is int. A value it cannot convert throws.
            return value == null || value is DBNull ? default(T) : (T)Convert.ChangeType(value, typeof(T));
        }

        /// <summary>
        /// Opens the connection, lets the parameter mapper add the parameters, runs the command (in a
        /// transaction that commits when run returns and rolls back when it throws), then lets the
        /// output mapper read the parameters and closes the connection.
        /// </summary>
        private static TResult Execute<TResult>(Client.GSqlConnection connection, string text, CommandType commandType,
            ParameterMapper parameterMapper, OutputParameterMapper outputMapper, bool useTransaction, Func<DbCommand, TResult> run)
        {
            // A fresh collection for each call. The same object later goes to the output mapper,
            // whose GetValue reads through each parameter's Bound provider parameter.
            Client.GSqlParameterCollection parameters = new Client.GSqlParameterCollection();
            // Opened before the parameter mapper runs, so the finally block closes it even when
            // the mapper or command creation throws.
            connection.Open();
            try
            {
                if (parameterMapper != null)
                {
                    parameterMapper(parameters);
                }
                DbCommand command = connection.CreateCommand(text, commandType, parameters);
                TResult result;
                // A using statement accepts null, so without a transaction nothing is disposed.
                // When run throws, Commit is skipped and disposing the transaction rolls it back.
                using (DbTransaction transaction = useTransaction ? connection.BeginTransaction() : null)
                {
                    // Assigned even when null, which leaves the command outside any transaction.
                    command.Transaction = transaction;
                    result = run(command);
                    if (transaction != null)
                    {
                        transaction.Commit();
                    }
                }
                // Runs only after run has returned and any transaction has committed, and it is
                // skipped when run throws.
                if (outputMapper != null)
                {
                    outputMapper(parameters);
                }
                return result;
            }
            finally
            {
                connection.Close();
            }
        }
    }
}
