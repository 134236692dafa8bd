/*
 * Integration tests against the database of the default data source. The Schema fixture drops and
 * recreates the gsql_user and gsql_log tables and two procedures once for the test class. Each
 * test then runs one execution form and checks rows, output parameters, affected counts or
 * rollback. gsql_user holds ids 1 to 3, with id 3's name NULL, and many expected values depend on
 * that. Tests that write to gsql_log empty it first because all tests in the class share the
 * fixture's tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using VALRELIO.Runtime.DataService;
using Xunit;

namespace VALRELIO.Services.GSqlWraper.Tests
{
    /// <summary>
    /// The tables and procedures of the tests, made anew in the MariaDB of the default data source.
    /// </summary>
    public class Schema
    {
        /// <summary>
        /// xUnit builds this once before the class's tests run. Dropping first keeps rows from
        /// earlier runs out of the expected counts.
        /// </summary>
        public Schema()
        {
            foreach (string sql in new[]
            {
                "DROP TABLE IF EXISTS gsql_user",
                "CREATE TABLE gsql_user (id INT PRIMARY KEY, name VARCHAR(50) NULL)",
                "INSERT INTO gsql_user VALUES (1, 'ann'), (2, 'bob'), (3, NULL)",
                "DROP TABLE IF EXISTS gsql_log",
                "CREATE TABLE gsql_log (id INT PRIMARY KEY, name VARCHAR(50))",
                "DROP PROCEDURE IF EXISTS gsql_users",
                "CREATE PROCEDURE gsql_users(IN minId INT, OUT total INT) BEGIN SELECT id, name FROM gsql_user WHERE id >= minId ORDER BY id; SELECT COUNT(*) INTO total FROM gsql_user WHERE id >= minId; END",
                "DROP PROCEDURE IF EXISTS gsql_log_add",
                "CREATE PROCEDURE gsql_log_add(IN newId INT, IN newName VARCHAR(50)) INSERT INTO gsql_log VALUES (newId, newName)",
            })
            {
                DB.ExecuteNonQuery(sql, null);
            }
        }
    }

    public class Row
    {
        public int Id;
        public string Name;
        /// <summary>
        /// Collects rows from a later result set or a procedure onto one root Row.
        /// </summary>
        public List<Row> Children = new List<Row>();
    }

    public class DBTests : IClassFixture<Schema>
    {
        /// <summary>
        /// Shared mapper: id as an int with 0 for NULL, and name as a string or null.
        /// </summary>
        private static void ToRow(IDataRecord record, Row row)
        {
            row.Id = record.Get("id", 0);
            row.Name = record.Get("name");
        }

        /// <summary>
        /// Parameters of gsql_users: users from id 2 on, and their count as output.
        /// </summary>
        private static readonly ParameterMapper UsersFrom2 = parameters =>
        {
            // minId without a colon and :total with one are both accepted, since the collection
            // strips a leading : or @ when binding. total goes in as NULL and the procedure sets
            // it.
            parameters.AddWithValue("minId", 2);
            parameters.AddWithValue(":total", null, ParameterDirection.Output);
        };

        private static int LogCount()
        {
            return DB.ExecuteScalar<int>("SELECT COUNT(*) FROM gsql_log", null);
        }

        [Fact]
        public void TestConnect_OpensWithRightSettings_FailsWithWrongPassword()
        {
            // The settings are the same except the password, and the second call is expected to
            // report false rather than throw.
            Assert.True(DB.TestConnect("MySql.Data.MySqlClient", "mysql", "localhost", "gsql_test", "gsql", "gsql"));
            Assert.False(DB.TestConnect("MySql.Data.MySqlClient", "mysql", "localhost", "gsql_test", "gsql", "wrong"));
        }

        [Fact]
        public void ExecuteAndGetInstance_MapsTheRow()
        {
            Row row = DB.ExecuteAndGetInstance<Row>("SELECT id, name FROM gsql_user WHERE id = :id", ToRow, p => p.AddWithValue(":id", 2));

            Assert.Equal(2, row.Id);
            Assert.Equal("bob", row.Name);
        }

        [Fact]
        public void ExecuteAndGetInstance_TwoResultSetsGoToTwoMappersInOrder()
        {
            // Two statements give two result sets. The first fills root from id 1 and the second
            // adds a child for each id above 1, which are 2 and 3.
            Row root = DB.ExecuteAndGetInstance<Row>("SELECT id, name FROM gsql_user WHERE id = 1; SELECT id FROM gsql_user WHERE id > 1 ORDER BY id",
                new RecordMapper<Row>[] { ToRow, (record, t) => t.Children.Add(new Row { Id = record.Get("id", 0) }) }, null);

            Assert.Equal("ann", root.Name);
            Assert.Equal(new[] { 2, 3 }, root.Children.Select(c => c.Id));
        }

        [Fact]
        public void ExecuteProAndGetInstance_MapsTheProcedureRows()
        {
            // Only one mapper is given, so only the procedure's row set is mapped; with minId 2 it
            // holds ids 2 and 3.
            Row root = DB.ExecuteProAndGetInstance<Row>("gsql_users", (record, t) => t.Children.Add(new Row { Id = record.Get("id", 0) }), UsersFrom2);

            Assert.Equal(new[] { 2, 3 }, root.Children.Select(c => c.Id));
        }

        [Fact]
        public void ExecuteAndGetInstanceList_GivesOneInstancePerRow()
        {
            List<Row> rows = DB.ExecuteAndGetInstanceList<Row>("SELECT id, name FROM gsql_user ORDER BY id", ToRow, null);

            // Id 3's NULL name is expected to come back as null.
            Assert.Equal(new[] { "ann", "bob", null }, rows.Select(r => r.Name));
        }

        [Fact]
        public void ExecuteProAndGetInstanceList_ReturnsRowsAndOutputParameter()
        {
            int total = 0;
            // The output lambda reads total once the rows are done; 2 rows have id 2 or higher.
            List<Row> rows = DB.ExecuteProAndGetInstanceList<Row>("gsql_users", ToRow, UsersFrom2, output => total = output.GetValue<int>("total"));

            Assert.Equal(new[] { 2, 3 }, rows.Select(r => r.Id));
            Assert.Equal(2, total);
        }

        [Fact]
        public void ExecuteNonQuery_ReturnsAffectedRows()
        {
            DB.ExecuteNonQuery("DELETE FROM gsql_log", null);

            // Both rows reuse the same two parameters, with :id + 1 giving ids 1 and 2, so 2 rows
            // are expected as affected.
            int affected = DB.ExecuteNonQuery("INSERT INTO gsql_log VALUES (:id, :name), (:id + 1, :name)", p =>
            {
                p.AddWithValue("id", 1);
                p.AddWithValue("name", "one");
            });

            Assert.Equal(2, affected);
            Assert.Equal(2, LogCount());
        }

        [Fact]
        public void ExecuteNonQuery_FailingHalfway_RollsBackOnlyInATransaction()
        {
            // The second insert repeats primary key 5 and fails after the first has succeeded.
            const string twice = "INSERT INTO gsql_log VALUES (5, 'a'); INSERT INTO gsql_log VALUES (5, 'b')";
            DB.ExecuteNonQuery("DELETE FROM gsql_log", null);

            // With the transaction flag set, the first insert is expected to be undone, leaving 0
            // rows.
            Assert.ThrowsAny<DbException>(() => DB.ExecuteNonQuery(twice, null, true));
            Assert.Equal(0, LogCount());

            // Without a transaction the first insert is expected to stay, leaving 1 row.
            Assert.ThrowsAny<DbException>(() => DB.ExecuteNonQuery(twice, null));
            Assert.Equal(1, LogCount());
        }

        [Fact]
        public void ExecuteProNonQuery_RunsTheProcedure()
        {
            DB.ExecuteNonQuery("DELETE FROM gsql_log", null);

            int affected = DB.ExecuteProNonQuery("gsql_log_add", p =>
            {
                p.AddWithValue(":newId", 9);
                p.AddWithValue(":newName", "nine");
            });

            Assert.Equal(1, affected);
            Assert.Equal("nine", DB.ExecuteScalar<string>("SELECT name FROM gsql_log WHERE id = 9", null));
        }

        [Fact]
        public void ExecuteDataSet_GivesOneTablePerResultSet()
        {
            // The first result set is expected to hold all 3 ids and the second, with id bound to
            // 2, bob's name.
            DataSet dataSet = DB.ExecuteDataSet("SELECT id FROM gsql_user; SELECT name FROM gsql_user WHERE id = :id", p => p.AddWithValue("id", 2));

            Assert.Equal(2, dataSet.Tables.Count);
            Assert.Equal(3, dataSet.Tables[0].Rows.Count);
            Assert.Equal("bob", dataSet.Tables[1].Rows[0]["name"]);
        }

        [Fact]
        public void ExecuteProDataSet_GivesTheProcedureRows()
        {
            DataSet dataSet = DB.ExecuteProDataSet("gsql_users", UsersFrom2);

            Assert.Equal(new object[] { 2, 3 }, dataSet.Tables[0].Rows.Cast<DataRow>().Select(r => r["id"]));
        }

        [Fact]
        public void ExecuteScalar_GivesTheFirstCell()
        {
            Assert.Equal(2, DB.ExecuteScalar<int>("SELECT COUNT(*) FROM gsql_user WHERE id > :id", p => p.AddWithValue(":id", 1)));
        }

        [Fact]
        public void ExecuteProScalar_GivesTheFirstOutputParameter()
        {
            // The first non-input parameter of gsql_users is total, which counts ids 2 and 3.
            Assert.Equal(2, DB.ExecuteProScalar<int>("gsql_users", UsersFrom2));
        }

        [Fact]
        public void DataSourceName_IsReadFromTheSettingsFile_UnknownNameFails()
        {
            // The "default" name is expected to reach the fixture's 3 rows, and an unknown name to
            // throw with that name in the message.
            Assert.Equal(3, DB.ExecuteScalar<int>("SELECT COUNT(*) FROM gsql_user", null, null, "default"));

            Exception error = Assert.ThrowsAny<Exception>(() => DB.ExecuteScalar<int>("SELECT 1", null, null, "nowhere"));
            Assert.Contains("nowhere", error.Message);
        }

        [Fact]
        public void GSql_NamesWithOrWithoutColon_QuotedText_NullColumn()
        {
            Assert.Equal("ann", DB.ExecuteScalar<string>("SELECT name FROM gsql_user WHERE id = :id", p => p.AddWithValue(":id", 1)));
            Assert.Equal("ann", DB.ExecuteScalar<string>("SELECT name FROM gsql_user WHERE id = :id", p => p.AddWithValue("id", 1)));
            // ':text' sits inside quotes, so the token pattern leaves it as written and the query
            // returns it literally.
            Assert.Equal(":text", DB.ExecuteScalar<string>("SELECT ':text'", null));

            // Id 3's name is NULL, so Get returns the given default "none".
            Row row = DB.ExecuteAndGetInstance<Row>("SELECT name FROM gsql_user WHERE id = 3", (record, t) => t.Name = record.Get("name", "none"), null);
            Assert.Equal("none", row.Name);
        }
    }
}
