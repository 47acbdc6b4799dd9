/*
 * Base class for the sync tests. The constructor reloads the workflow and payroll databases from
 * scripts next to the test binaries, and static helpers run SQL against either database, run one
 * sync, and read rows back as strings. Every test writes into the same two databases, so the
 * assembly attribute turns off parallel test runs. Sync opens a SyncWithPayRollRepo over the
 * context from Example.Program and disposes it after each call.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Dapper;
using DAL.Workflow.Enums;
using DAL.Workflow.Repositories;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sync.Tests
{
    /// <summary>
    /// Each test starts on freshly loaded stand-in databases and syncs as the example does.
    /// </summary>
    public abstract class StandIn
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts on freshly loaded data.
        /// </summary>
        protected StandIn()
        {
            // Scripts are read from AppContext.BaseDirectory, so workflow.sql and payroll.sql must
            // be copied to the output folder.
            foreach (var (connection, file) in new[] { (Example.Program.WorkflowConnection, "workflow.sql"), (Example.Program.PayrollConnection, "payroll.sql") })
            {
                Execute(connection, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, file)));
            }
        }

        /// <summary>
        /// Defaults to main type 0 and request id 0. The request type is passed as its int value
        /// together with both connection strings.
        /// </summary>
        protected static void Sync(RequestTypeIds requestType, byte mainType = 0, long requestId = 0)
        {
            using (var repo = new SyncWithPayRollRepo(Example.Program.CreateContext()))
            {
                repo.SyncRequestWithPayRoll((int)requestType, Example.Program.WorkflowConnection, Example.Program.PayrollConnection, mainType, requestId);
            }
        }

        protected static void Workflow(string sql) => Execute(Example.Program.WorkflowConnection, sql);

        protected static void Payroll(string sql) => Execute(Example.Program.PayrollConnection, sql);

        /// <summary>The rows of a payroll query, each as its values joined by '|'.</summary>
        protected static List<string> PayrollRows(string columns, string from) => Rows(Example.Program.PayrollConnection, columns, from);

        protected static List<string> WorkflowRows(string columns, string from) => Rows(Example.Program.WorkflowConnection, columns, from);

        /// <summary>An approved master request of the given kind.</summary>
        protected static void Master(long code, RequestTypeIds requestType, int departmentApproval = 1, int canceled = 0)
        {
            // MainType is always 0 here. Only the approval and cancel flags vary.
            Workflow($"insert into WF_MasterRequests (MasterRequestCode, RequestTypeCode, DepartmentApproval, MainType, Canceled) values ({code}, {(int)requestType}, {departmentApproval}, 0, {canceled})");
        }

        private static List<string> Rows(string connectionString, string columns, string from)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                // concat_ws skips nulls, so a null column leaves no field instead of an empty one.
                // The from text is pasted in as-is, so it can carry order by or union clauses.
                return connection.Query<string>($"select concat_ws('|', {columns}) from {from}").ToList();
            }
        }

        private static void Execute(string connectionString, string sql)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                // Tests pass batches that hold several statements separated by semicolons, and
                // this runs each batch in one call.
                connection.Execute(sql);
            }
        }
    }
}
