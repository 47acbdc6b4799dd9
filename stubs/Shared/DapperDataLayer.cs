// Stand-in for the shared DALTATO.Dapper library: one SqlConnection per call, handed on to Dapper.
using System.Collections.Generic;
using System.Data.SqlClient;
using Dapper;

namespace DALTATO.Dapper
{
    public static class DapperDataLayer
    {
        public static IEnumerable<T> Query<T>(string connectionString, string sql, object param = null)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                return connection.Query<T>(sql, param);
            }
        }

        public static int Execute(string connectionString, string sql, object param = null)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                return connection.Execute(sql, param);
            }
        }
    }
}
