using System.Collections.Generic;
using System.Data;
using VALRELIO.Runtime.DataService;
using Client = VALRELIO.Runtime.GSql.Client.ADO;

namespace VALRELIO.Services.GSqlWraper
{
    /// <summary>
    /// Static facade that resolves a named data source to a connection and forwards every call to
    /// LiteDB.
    /// </summary>
    public class DB
    {
        /// <summary>
        /// 测试连接是否成功
        /// </summary>
        /// <param name="providerName">连接数据库的Provider</param>
        /// <param name="databaseType">数据库类型：sqlserver， mysql，Oracle</param>
        /// <param name="dataSource"></param>
        /// <param name="initialCatalog"></param>
        /// <param name="userId"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static bool TestConnect(string providerName, string databaseType, string dataSource,
            string initialCatalog, string userId, string password)
        {
            // Opens no pooled connection of its own; the raw settings go straight to LiteDB.
            return LiteDB.TestConnect(providerName, databaseType, dataSource, initialCatalog, userId, password);
        }

        /// <summary>
        /// Every public method below calls this once per call, so each call works on the connection
        /// that ConnectionHelper returns for that name.
        /// </summary>
        private static Client.GSqlConnection GetGSqlConnection(string dataSourceName)
        {
            // The name is passed through unchanged; an unknown name is handled entirely by
            // ConnectionHelper.
            return ConnectionHelper.GetConnection(dataSourceName);
        }

        /// <summary>
        /// 执行最简化的SQL，并映射为T对象。
        /// 
        /// 当您不需要构建连接池，不需要处理OUTPUT参数，直接把执行后数据映射为T对象时，可调用此方法。
        /// 
        /// 不支持多结果集。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="gsql">待执行的SQL</param>
        /// <param name="recordMapper">映射方法，用于映射数据！</param>
        /// <param name="parameterMapper">参数映射方法</param>
        /// <param name="outputMapper">输出参数映射方法</param>
        /// <param name="dsName">数据源名称</param>
        /// <returns></returns>
        public static T ExecuteAndGetInstance<T>(string gsql, RecordMapper<T> recordMapper, ParameterMapper parameterMapper,
            OutputParameterMapper outputMapper = null, string dsName = "default") where T : new()
        {
            // Wraps the single mapper in a one-element array, so only the first result set is
            // mapped.
            return LiteDB.ExecuteAndGetInstance<T>(gsql, new RecordMapper<T>[] { recordMapper }, parameterMapper, outputMapper, dsName, GetGSqlConnection(dsName));
        }

        /// <summary>
        /// 
        /// 执行包含存储过程调用的简化SQL, 并映射为T对象
        /// 
        /// 当您不需要构建连接池，不需要处理OUTPUT参数，直接把执行后数据映射为T对象时，可调用此方法。
        /// 
        /// 不支持多结果集。
        /// </summary>
        /// <param name="procedureName">存储过程名称</param>
        /// <param name="recordMapper">映射方法，用于映射数据</param>
        /// <param name="parameterMapper">参数映射方法</param>
        /// <param name="outputMapper">输出参数映射方法</param>
        /// <param name="dsName">数据源名称</param>
        /// <returns></returns>
        public static T ExecuteProAndGetInstance<T>(string procedureName, RecordMapper<T> recordMapper, ParameterMapper parameterMapper,
            OutputParameterMapper outputMapper = null, string dsName = "default") where T : new()
        {
            // Same single-mapper wrapping as the SQL overload, but the text is a procedure name.
            return LiteDB.ExecuteProAndGetInstance<T>(procedureName, new RecordMapper<T>[] { recordMapper }, parameterMapper, outputMapper, dsName, GetGSqlConnection(dsName));
        }

        /// <summary>
        /// 执行最简化的SQL，并映射为T对象。
        /// 
        /// 当您不需要构建连接池，不需要处理OUTPUT参数，直接把执行后数据映射为T对象时，可调用此方法。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="gsql">待执行的SQL</param>
        /// <param name="recordMappers">映射方法，用于映射数据！</param>
        /// <param name="parameterMapper">参数映射方法</param>
        /// <param name="outputMapper">输出参数映射方法</param>
        /// <param name="dsName">数据源名称</param>
        /// <returns></returns>
        public static T ExecuteAndGetInstance<T>(string gsql, RecordMapper<T>[] recordMappers, ParameterMapper parameterMapper,
            OutputParameterMapper outputMapper = null, string dsName = "default") where T : new()
        {
            // Mapper i is meant for result set i; the array order must follow the order of the
            // SELECTs in the SQL.
            return LiteDB.ExecuteAndGetInstance<T>(gsql, recordMappers, parameterMapper, outputMapper, dsName, GetGSqlConnection(dsName));
        }

        /// <summary>
        /// 
        /// 执行包含存储过程调用的简化SQL, 并映射为T对象
        /// 
        /// 当您不需要构建连接池，不需要处理OUTPUT参数，直接把执行后数据映射为T对象时，可调用此方法。
        /// </summary>
        /// <param name="procedureName">存储过程名称</param>
        /// <param name="recordMappers">映射方法，用于映射数据</param>
        /// <param name="parameterMapper">参数映射方法</param>
        /// <param name="outputMapper">输出参数映射方法</param>
        /// <param name="dsName">数据源名称</param>
        /// <returns></returns>
        public static T ExecuteProAndGetInstance<T>(string procedureName, RecordMapper<T>[] recordMappers, ParameterMapper parameterMapper,
            OutputParameterMapper outputMapper = null, string dsName = "default") where T : new()
        {
            // Procedure variant of the multi-mapper call; mapper order follows the procedure's
            // result sets.
            return LiteDB.ExecuteProAndGetInstance<T>(procedureName, recordMappers, parameterMapper, outputMapper, dsName, GetGSqlConnection(dsName));
        }

        /// <summary>
        /// 执行最简化的SQL，并映射为T对象。
        /// 
        /// 当您不需要构建连接池，不需要处理OUTPUT参数，直接把执行后数据映射为T对象时，可调用此方法。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="gsql">待执行的SQL</param>
        /// <param name="recordMapper">映射方法，用于映射数据！</param>
        /// <param name="parameterMapper">参数映射方法</param>
        /// <param name="outputMapper">输出参数映射方法</param>
        /// <param name="dsName">数据源名称</param>
        /// <returns></returns>
        public static List<T> ExecuteAndGetInstanceList<T>(string gsql, RecordMapper<T> recordMapper, ParameterMapper parameterMapper,
            OutputParameterMapper outputMapper = null, string dsName = "default") where T : new()
        {
            // The single mapper runs for each row of the first result set to build the list.
            return LiteDB.ExecuteAndGetInstanceList<T>(gsql, new RecordMapper<T>[] { recordMapper }, parameterMapper, outputMapper, dsName, GetGSqlConnection(dsName));
        }

        /// <summary>
        /// 
        /// 执行包含存储过程调用的简化SQL, 并映射为T对象
        /// 
        /// 当您不需要构建连接池，不需要处理OUTPUT参数，直接把执行后数据映射为T对象时，可调用此方法。
        /// </summary>
        /// <param name="procedureName">存储过程名称</param>
        /// <param name="recordMapper">映射方法，用于映射数据</param>
        /// <param name="parameterMapper">参数映射方法</param>
        /// <param name="outputMapper">输出参数映射方法</param>
        /// <param name="dsName">数据源名称</param>
        /// <returns></returns>
        public static List<T> ExecuteProAndGetInstanceList<T>(string procedureName, RecordMapper<T> recordMapper, ParameterMapper parameterMapper,
            OutputParameterMapper outputMapper = null, string dsName = "default") where T : new()
        {
            // Procedure version of the single-mapper list call.
            return LiteDB.ExecuteProAndGetInstanceList<T>(procedureName, new RecordMapper<T>[] { recordMapper }, parameterMapper, outputMapper, dsName, GetGSqlConnection(dsName));
        }



        /// <summary>
        /// 执行最简化的SQL，并映射为T对象。
        /// 
        /// 当您不需要构建连接池，不需要处理OUTPUT参数，直接把执行后数据映射为T对象时，可调用此方法。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="gsql">待执行的SQL</param>
        /// <param name="recordMappers">映射方法，用于映射数据！</param>
        /// <param name="parameterMapper">参数映射方法</param>
        /// <param name="outputMapper">输出参数映射方法</param>
        /// <param name="dsName">数据源名称</param>
        /// <returns></returns>
        public static List<T> ExecuteAndGetInstanceList<T>(string gsql, RecordMapper<T>[] recordMappers, ParameterMapper parameterMapper,
            OutputParameterMapper outputMapper = null, string dsName = "default") where T : new()
        {
            // List variant with one mapper per result set, in result-set order.
            return LiteDB.ExecuteAndGetInstanceList<T>(gsql, recordMappers, parameterMapper, outputMapper, dsName, GetGSqlConnection(dsName));
        }

        /// <summary>
        /// 
        /// 执行包含存储过程调用的简化SQL, 并映射为T对象
        /// 
        /// 当您不需要构建连接池，不需要处理OUTPUT参数，直接把执行后数据映射为T对象时，可调用此方法。
        /// </summary>
        /// <param name="procedureName">存储过程名称</param>
        /// <param name="recordMappers">映射方法，用于映射数据</param>
        /// <param name="parameterMapper">参数映射方法</param>
        /// <param name="outputMapper">输出参数映射方法</param>
        /// <param name="dsName">数据源名称</param>
        /// <returns></returns>
        public static List<T> ExecuteProAndGetInstanceList<T>(string procedureName, RecordMapper<T>[] recordMappers, ParameterMapper parameterMapper,
            OutputParameterMapper outputMapper = null, string dsName = "default") where T : new()
        {
            // Procedure list variant; mapper order follows the procedure's result sets.
            return LiteDB.ExecuteProAndGetInstanceList<T>(procedureName, recordMappers, parameterMapper, outputMapper, dsName, GetGSqlConnection(dsName));
        }

        /// <summary>
        /// 
        /// 执行存储过程调用SQL, 并返回受影响的行数。
        /// 
        /// 当您不需要构建连接池，直接调用此方法。
        /// </summary>
        /// <param name="procedureName">存储过程的名称</param>
        /// <param name="parameterMapper">参数映射方法</param>
        /// <param name="useTransaction">是否启用事务</param>
        /// <param name="outputMapper">输出参数映射方法</param>
        /// <param name="dsName">数据源名称</param>
        /// <returns></returns>
        public static int ExecuteProNonQuery(string procedureName, ParameterMapper parameterMapper,
            bool useTransaction = false, OutputParameterMapper outputMapper = null, string dsName = "default")
        {
            // useTransaction defaults to false, so without it each statement runs outside a
            // transaction.
            return LiteDB.ExecuteProNonQuery(procedureName, parameterMapper, useTransaction, outputMapper, dsName, GetGSqlConnection(dsName));
        }

        /// <summary>
        /// 
        /// 执行SQL, 并返回受影响的行数。
        /// 
        /// 当您不需要构建连接池，直接调用此方法。
        /// </summary>
        /// <param name="gsql">待执行的SQL，支持使用:ParamaterName方式来进行参数化查询。</param>
        /// <param name="parameterMapper">参数映射方法</param>
        /// <param name="useTransaction">是否启用事务</param>
        /// <param name="outputMapper">输出参数映射方法</param>
        /// <param name="dsName">数据源名称</param>
        /// <returns></returns>
        public static int ExecuteNonQuery(string gsql, ParameterMapper parameterMapper,
            bool useTransaction = false, OutputParameterMapper outputMapper = null, string dsName = "default")
        {
            // The returned count is whatever LiteDB reports as affected rows.
            return LiteDB.ExecuteNonQuery(gsql, parameterMapper, useTransaction, outputMapper, dsName, GetGSqlConnection(dsName));
        }

        /// <summary>
        /// 
        /// 执行存储过程调用SQL,并返回多结果集的Dataset。
        /// 
        /// 当您不需要构建连接池，直接调用此方法。
        /// </summary>
        /// <param name="procedureName">存储过程的名称</param>
        /// <param name="parameterMapper">参数映射方法</param>
        /// <param name="outputMapper">输出参数映射方法</param>
        /// <param name="dsName">数据源名称</param>
        /// <returns></returns>
        public static DataSet ExecuteProDataSet(string procedureName, ParameterMapper parameterMapper,
            OutputParameterMapper outputMapper = null, string dsName = "default")
        {
            // Every result set of the procedure lands in the returned DataSet.
            return LiteDB.ExecuteProDataSet(procedureName, parameterMapper, outputMapper, dsName, GetGSqlConnection(dsName));
        }

        /// <summary>
        /// 
        /// 执行SQL,并返回多结果集的Dataset。
        /// 
        /// 当您不需要构建连接池，直接调用此方法。
        /// </summary>
        /// <param name="gsql">待执行的SQL，支持使用:ParamaterName方式来进行参数化查询。</param>
        /// <param name="parameterMapper">参数映射方法</param>
        /// <param name="outputMapper">输出参数映射方法</param>
        /// <param name="dsName">数据源名称</param>
        /// <returns></returns>
        public static DataSet ExecuteDataSet(string gsql, ParameterMapper parameterMapper,
            OutputParameterMapper outputMapper = null, string dsName = "default")
        {
            // A multi-statement SQL yields one table per result set in the DataSet.
            return LiteDB.ExecuteDataSet(gsql, parameterMapper, outputMapper, dsName, GetGSqlConnection(dsName));
        }

        /// <summary>
        /// 
        /// 执行SQL, 并返回结果集的第一行、第一列。。
        /// 
        /// 当您不需要构建连接池，直接调用此方法。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="gsql">待执行的SQL，支持使用:ParamaterName方式来进行参数化查询。</param>
        /// <param name="parameterMapper">参数映射方法</param>
        /// <param name="outputMapper">输出参数映射方法</param>
        /// <param name="dsName">数据源名称</param>
        /// <returns></returns>
        public static T ExecuteScalar<T>(string gsql, ParameterMapper parameterMapper,
            OutputParameterMapper outputMapper = null, string dsName = "default")
        {
            // T is the type the first-row, first-column value is returned as.
            return LiteDB.ExecuteScalar<T>(gsql, parameterMapper, outputMapper, dsName, GetGSqlConnection(dsName));
        }

        /// <summary>
        /// 
        /// 执行存储过程调用SQL, 并返回第一个出参。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="procedureName">存储过程的名称</param>
        /// <param name="parameterMapper">参数映射方法</param>
        /// <param name="outputMapper">输出参数映射方法</param>
        /// <param name="dsName">数据源名称</param>
        /// <returns></returns>
        public static T ExecuteProScalar<T>(string procedureName, ParameterMapper parameterMapper,
            OutputParameterMapper outputMapper = null, string dsName = "default")
        {
            // Unlike ExecuteScalar, this returns the procedure's first output parameter rather
            // than a result cell.
            return LiteDB.ExecuteProScalar<T>(procedureName, parameterMapper, outputMapper, dsName, GetGSqlConnection(dsName));
        }
    }

}
