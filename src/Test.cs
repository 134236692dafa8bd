/*
 * Shows how the static DB helpers are called: a two-statement batch into a DataSet, mapping one or
 * several result sets onto a User, a list query with an input-output parameter read back by an
 * output mapper, a transactional non-query, a stored procedure with a return value, and a scalar
 * query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using VALRELIO.Runtime.DataService;
using Client = VALRELIO.Runtime.GSql.Client.ADO;

namespace VALRELIO.Services.GSqlWraper
{
    [Obsolete]
    public class Test
    {
        void Main()
        {
            // Both statements go in one batch, and the parameter mapper supplies the value for the
            // :F_PLAT_ID placeholder.
            DB.ExecuteDataSet(@"
                SELECT * FROM  T_TPM_REL_COMPUTER_SERVICE;
                SELECT * FROM  T_TPM_PLAT_SETTING where F_PLAT_ID=:F_PLAT_ID;
                    ", (a) =>
                    {
                        a.AddWithValue(":F_PLAT_ID", 10001);
                    }, null);

            // DB wraps this single mapper into a one-element array before handing it on.
            DB.ExecuteAndGetInstance<User>("select top 1 * from GSql", (rec, t) =>
            {
                t.UserId = rec.GetInt32(0);
            }, null);

            string gsql = @"
                    select top 1 * from GSql;
                    select top 10 * from GSql;
                    ";

            // The second mapper adds to t.Children, which the User constructor has already
            // created, so Add has a list to work on.
            DB.ExecuteAndGetInstance<User>(gsql, new RecordMapper<User>[]
            {
                (rec, t)=> //映射第一个结果集
                {
                    t.UserId = rec.Get("userId", 0);
                },
                (rec, t)=> //映射第二个结果集
                {
                    t.Children.Add(new User
                    {
                        UserId = rec.Get("userId", 0),
                        UserName = rec.Get("UserName")
                    });
                }
            }, (x) =>
                {
                    x.AddWithValue("userId", 123);
                    x.AddWithValue("name", "david");

                });

            // Set by the output mapper lambda further down.
            string outParameter = "";
            // Built by hand so that Direction can be InputOutput, then passed whole to
            // AddWithValue in the list call.
            Client.GSqlParameter para = new Client.GSqlParameter();
            para.Direction = ParameterDirection.InputOutput;
            para.ParameterName = "ParameterName";
            para.Value = 132132;

            DB.ExecuteAndGetInstanceList<User>("select * from GSql", new RecordMapper<User>[] { (rec, t) =>
            {
                t.UserId =  rec.GetInt32(0);
                t.UserName = rec.Get("UserName", "");
            } }, (x) =>
            {
                x.AddWithValue("userId", 123);
                x.AddWithValue("name", "david");
                x.AddWithValue(para);
            }, (output) =>
            {
                outParameter = output.GetValue("ParameterName").ToString();
            });


            // true is the useTransaction argument of ExecuteNonQuery.
            DB.ExecuteNonQuery("INSERT table",
               (a) =>
               {
                   a.AddWithValue("", "");
               }, true);

            int CheckReturn = 0, count = 0;
            // The record mapper does nothing; count takes the InputOutput :CheckReturn value and
            // CheckReturn takes the :return value.
            DB.ExecuteProAndGetInstanceList<User>("CheckReturn", (r, t) =>
            {

            }, (a) =>
                {
                    a.AddWithValue(":CheckReturn", 112316, ParameterDirection.InputOutput);
                    a.AddWithValue(":return", null, ParameterDirection.ReturnValue);

                }, (a) =>
                {
                    count = a.GetValue<int>(":CheckReturn");
                    CheckReturn = a.GetValue<int>(":return");
                });

            // Only the SQL and parameter mapper are given, so outputMapper is null and dsName is
            // "default".
            DB.ExecuteScalar<int>("",
                (a) =>
                {
                    a.AddWithValue("", "");
                });
        }

        public class User
        {
            public User()
            {
                Children = new List<User>();
            }

            public int UserId { get; set; }
            public string UserName { get; set; }

            public List<User> Children { get; set; }
        }
    }
}
