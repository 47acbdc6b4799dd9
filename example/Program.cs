/*
 * Builds a WorkflowContext on SQL Server that takes its migrations from the Migrations.Workflow
 * assembly. It then either runs one payroll sync for the request type, main type and optional
 * request id given on the command line, or prints the migration script. Any other arguments print
 * a usage line and return 1.
 */
using System;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Repositories;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Example
{
    /// <summary>
    /// The caller's part: builds the workflow context and runs one payroll sync, or prints the
    /// migrations' script.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Each connection string comes from its environment variable and falls back to a local
        /// default only when the variable is unset.
        /// </summary>
        public static string WorkflowConnection =>
            Environment.GetEnvironmentVariable("WORKFLOW_CONNECTION") ?? "Server=localhost;Database=workflow;User Id=postgres;Password=postgres";

        public static string PayrollConnection =>
            Environment.GetEnvironmentVariable("PAYROLL_CONNECTION") ?? "Server=localhost;Database=payroll;User Id=postgres;Password=postgres";

        public static WorkflowContext CreateContext()
        {
            var options = new DbContextOptionsBuilder<WorkflowContext>()
                .UseSqlServer(WorkflowConnection, sql => sql.MigrationsAssembly("Migrations.Workflow"))
                .Options;
            return new WorkflowContext(options);
        }

        public static int Main(string[] args)
        {
            // For example, sync 13 0 7 syncs request type 13 (PermissionRequest) with main type 0
            // (Approval) and request id 7; leaving out the fourth argument passes 0.
            if (args.Length >= 3 && args[0] == "sync")
            {
                using (var repo = new SyncWithPayRollRepo(CreateContext()))
                {
                    // The parses run after the repository is built, so a non-numeric argument
                    // throws out of Main after the using block disposes the repository.
                    repo.SyncRequestWithPayRoll(int.Parse(args[1]), WorkflowConnection, PayrollConnection, byte.Parse(args[2]),
                        args.Length > 3 ? long.Parse(args[3]) : 0);
                }
                return 0;
            }
            if (args.Length == 1 && args[0] == "script")
            {
                using (var context = CreateContext())
                {
                    // GenerateScript with no arguments scripts every migration, from the empty
                    // database to the latest.
                    Console.WriteLine(context.GetService<IMigrator>().GenerateScript());
                }
                return 0;
            }
            Console.Error.WriteLine("usage: sync <requestType> <mainType> [requestId] | script");
            return 1;
        }
    }
}
