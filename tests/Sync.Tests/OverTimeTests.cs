/*
 * Checks overtime requests: which workflow table they are read from, and how the
 * final-implementation sync later writes the HR approval into payroll. Columns is shared by the
 * inserts into both overtime tables, and the tests treat the two tables as having the same layout.
 */
using DAL.Workflow.Enums;
using Xunit;

namespace Sync.Tests
{
    public class OverTimeTests : StandIn
    {
        private const string Columns = "(OverTimeRequestId, EmployeeId, DepartmentApproval, HRApproval, HRApprovalDate, HRApprovalComment, RequestDate, RequestReason, TimeFrom, TimeTo, MinutesCount)";

        /// <summary>
        /// Without WFOvertimeTable the rows are expected to come from WF_OverTimeSymphonyRequest.
        /// With the value '1' they come from WF_OverTimeRequest.
        /// </summary>
        [Theory]
        [InlineData(null, "WF_OverTimeSymphonyRequest")]
        [InlineData("1", "WF_OverTimeRequest")]
        public void OverTimeLandsFromTheTableThatWFOvertimeTableSelects(string wfOvertimeTable, string table)
        {
            if (wfOvertimeTable != null) Workflow($"insert into ConfigParameter values ('WFOvertimeTable', '{wfOvertimeTable}')");
            // Both tables get the same ids, with RequestReason set to the table name, so the
            // landed row shows which table was read.
            foreach (var branchTable in new[] { "WF_OverTimeSymphonyRequest", "WF_OverTimeRequest" })
            {
                Workflow($"insert into {branchTable} {Columns} values (11, 100, 1, 1, null, null, '2026-12-01 10:00', '{branchTable}', '17:00', '19:30', 150), (12, 100, 0, 0, null, null, '2026-12-01', '', null, null, 60)");
            }

            Sync(RequestTypeIds.OverTimeRequest);
            // The second run checks that request 11 is not copied twice.
            Sync(RequestTypeIds.OverTimeRequest);

            // RequestDate loses its 10:00 time and the times keep hours and minutes. Approved1 is
            // 1 and Approved2 is 0. Unapproved request 12 is absent.
            Assert.Equal(new[] { $"11|100|2026-12-01 00:00:00|{table}|17:00|19:30|150|1|0" }, PayrollRows("Serial, EmployeeCode, RequestDate, RequestReason, TimeFrom, TimeTo, MinutesCount, Approved1, Approved2", "OverTimeRequests"));
            // Only request 11 in the selected table is flagged as synced.
            Assert.Equal(new[] { "11|1", "12|0" }, WorkflowRows("OverTimeRequestId, IsSynced", table + " order by OverTimeRequestId"));
        }

        [Fact]
        public void OverTimeFinalImplementationSetsTheHRApproval()
        {
            // Request 11 has HR approval with a date and comment. Request 12 has neither.
            Workflow($"insert into WF_OverTimeRequest {Columns} values (11, 100, 1, 1, '2026-12-03', 'paid', '2026-12-01', '', null, null, 60), (12, 100, 1, 0, null, null, '2026-12-01', '', null, null, 60)");
            Payroll("insert into OverTimeRequests (Serial, Approved2) values (11, 0), (12, 0)");

            Sync(RequestTypeIds.OvertimeFinalImplementation);

            // Only serial 11 gets Approved2 1 with the HR date and comment. Row 12 keeps 0, and
            // its nulls are skipped.
            Assert.Equal(new[] { "11|1|2026-12-03 00:00:00|paid", "12|0" }, PayrollRows("Serial, Approved2, Approved2Date, Approved2Comment", "OverTimeRequests order by Serial"));
        }
    }
}
