/*
 * Runs two end-to-end checks. A sync whose config value cannot be parsed must leave a log row
 * instead of throwing, and the migration script must put the AccountCode drop ahead of the
 * HideFromRequest column.
 */
using System;
using System.IO;
using DAL.Workflow.Enums;
using Xunit;

namespace Sync.Tests
{
    public class DispatcherTests : StandIn
    {
        [Fact]
        public void AFailingSyncIsLoggedAndNotThrown()
        {
            // maybe is not a Boolean, so reading SyncPermissionNeedApprove fails with the .NET
            // message for text that is not a valid Boolean.
            Workflow("insert into ConfigParameter values ('SyncPermissionNeedApprove', 'maybe')");

            Sync(RequestTypeIds.PermissionRequest, 0, 7);

            // The expected row reads 13 for PermissionRequest, 7 for the request id, and then the
            // exception message.
            Assert.Equal(new[] { "13|7|String 'maybe' was not recognized as a valid Boolean." }, WorkflowRows("RequestTypeCode, RequestId, Exception", "WF_SyncLogException"));
        }

        [Fact]
        public void ScriptPrintsBothMigrationsInDateOrder()
        {
            var output = new StringWriter();
            var standardOutput = Console.Out;
            Console.SetOut(output);

            Assert.Equal(0, Example.Program.Main(new[] { "script" }));
            Console.SetOut(standardOutput);

            var script = output.ToString();
            var dropAccountCode = script.IndexOf("ALTER TABLE [Divisions] DROP COLUMN [AccountCode]");
            // Requiring a value above 0 means the statement must be present, since IndexOf returns
            // -1 when it is not.
            Assert.True(dropAccountCode > 0);
            Assert.True(script.IndexOf("ALTER TABLE [ResignationReasons] ADD [HideFromRequest] bit NOT NULL DEFAULT CAST(0 AS bit)") > dropAccountCode);
        }
    }
}
