// Stand-in for the maker's runtime (namespace VALRELIO.Runtime.DataService), which no registry
// serves: only the members that this project calls, written from their callers.
using System;
using System.Data;
using VALRELIO.Runtime.GSql.Client.ADO;

namespace VALRELIO.Runtime.DataService
{
    /// <summary>
    /// Maps the current row of a result set onto an instance.
    /// </summary>
    public delegate void RecordMapper<T>(IDataRecord record, T instance);

    /// <summary>
    /// Adds the parameters of a call before it runs.
    /// </summary>
    public delegate void ParameterMapper(GSqlParameterCollection parameters);

    /// <summary>
    /// Reads the parameters of a call once the database has written its output values back.
    /// </summary>
    public delegate void OutputParameterMapper(GSqlParameterCollection parameters);

    /// <summary>
    /// Reads columns of a record by name.
    /// </summary>
    public static class DataRecordExtensions
    {
        /// <summary>
        /// The column's value converted to the type of the default, or the default when it is NULL.
        /// </summary>
        public static T Get<T>(this IDataRecord record, string name, T defaultValue)
        {
            object value = record[name];
            return value is DBNull ? defaultValue : (T)Convert.ChangeType(value, typeof(T));
        }

        /// <summary>
        /// The column's value as a string, null when it is NULL.
        /// </summary>
        public static string Get(this IDataRecord record, string name)
        {
            object value = record[name];
            return value is DBNull ? null : Convert.ToString(value);
        }
    }
}
