/*
 * Creates the example_user table if it is missing and stores ids 1 and 2 with their names through
 * :name parameters. It then reads the rows back in id order into User objects and prints each one
 * as its id and name.
 */
using System;
using System.Collections.Generic;
using VALRELIO.Runtime.DataService;

namespace VALRELIO.Services.GSqlWraper.Example
{
    /// <summary>
    /// Writes two users through parameters into the "default" data source of DatabaseConfig.xml and
    /// reads them back.
    /// </summary>
    public class Program
    {
        public class User
        {
            public int UserId { get; set; }
            public string UserName { get; set; }
        }

        public static void Main()
        {
            DB.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS example_user (id INT PRIMARY KEY, name VARCHAR(50))", null);
            // REPLACE INTO deletes any row that has the same primary key before inserting. A
            // second run therefore rewrites ids 1 and 2 instead of failing on a duplicate key.
            DB.ExecuteNonQuery("REPLACE INTO example_user (id, name) VALUES (:id1, :name1), (:id2, :name2)", p =>
            {
                p.AddWithValue(":id1", 1);
                p.AddWithValue(":name1", "david");
                p.AddWithValue(":id2", 2);
                p.AddWithValue(":name2", "mary");
            }, true);

            List<User> users = DB.ExecuteAndGetInstanceList<User>("SELECT id, name FROM example_user ORDER BY id", (rec, t) =>
            {
                // Get with a default converts the column to int and gives 0 for a NULL id. The
                // one-argument Get gives null for a NULL name.
                t.UserId = rec.Get("id", 0);
                t.UserName = rec.Get("name");
            }, null);
            foreach (User user in users)
            {
                Console.WriteLine(user.UserId + " " + user.UserName);
            }
        }
    }
}
