/*
 * Checks permission and vacation requests: when permissions land and whether they arrive approved,
 * how cancellations delete earlier payroll rows, and how vacations bring along their signatures
 * and mission amounts. The Vacation helper seeds one vacation with two signature steps, and the
 * tests pair it with SecurityUser rows so that user ids resolve to names. The mission test also
 * seeds mission place, employee and payroll Closing rows, and the expected transaction depends on
 * all of them.
 */
using DAL.Workflow.Enums;
using Xunit;

namespace Sync.Tests
{
    public class PermissionAndVacationTests : StandIn
    {
        /// <summary>
        /// Insert prefix for permissions. Tests append the value tuples.
        /// </summary>
        private const string Permission = "insert into WF_PermissionRequest (PermissionRequestId, EmployeeId, DepartmentApproval, MainType, Reason, TimeFrom, TimeTo) values ";

        [Fact]
        public void ApprovedPermissionLandsOnceAndWaitsForApproval()
        {
            // With SyncPermissionNeedApprove true, permissions are expected to arrive still
            // waiting for the second approval.
            Workflow("insert into ConfigParameter values ('SyncPermissionNeedApprove', 'true')");
            // Request 7 is approved and its reason holds an escaped apostrophe. Request 8 is
            // unapproved.
            Workflow(Permission + "(7, 100, 1, 0, 'it''s', '08:30', '10:00'), (8, 100, 0, 0, '', '08:30', '10:00')");

            Sync(RequestTypeIds.PermissionRequest);
            // Resetting IsSynced checks that request 7 is not inserted twice.
            Workflow("update WF_PermissionRequest set IsSynced = 0");
            Sync(RequestTypeIds.PermissionRequest);

            // The apostrophe becomes a backtick. Approved2 is null and concat_ws skips it, so
            // eight columns give seven fields.
            Assert.Equal(new[] { "1|100|it`s|08:30|10:00|1|7" }, PayrollRows("MySerial, EmployeeCode, Reason, TimeFrom, TimeTo, Approved1, Approved2, WebLinkSerial", "TimePermissions"));
            Assert.Equal(new[] { "7|1", "8|0" }, WorkflowRows("PermissionRequestId, IsSynced", "WF_PermissionRequest order by PermissionRequestId"));
        }

        [Fact]
        public void PermissionThatNeedsNoApprovalArrivesApproved()
        {
            // With the flag false, the permission is expected to arrive already approved, with a
            // fixed comment.
            Workflow("insert into ConfigParameter values ('SyncPermissionNeedApprove', 'false')");
            Workflow(Permission + "(7, 100, 1, 0, '', '08:30', '10:00')");

            Sync(RequestTypeIds.PermissionRequest, 0, 7);

            Assert.Equal(new[] { "1|Permission dont need to approve" }, PayrollRows("Approved2, Approved2Comment", "TimePermissions"));
        }

        [Fact]
        public void PermissionCancellationDeletesTheRequestItCancels()
        {
            Payroll("insert into TimePermissions (MySerial, WebLinkSerial) values (1, 7), (2, 9)");
            // MainType 1 with CancelRequestNumber 7 cancels the payroll permission linked to
            // workflow request 7.
            Workflow("insert into WF_PermissionRequest (PermissionRequestId, DepartmentApproval, MainType, CancelRequestNumber) values (8, 1, 1, 7)");

            // Main type 1 selects cancellations.
            Sync(RequestTypeIds.PermissionRequest, 1);

            // Only the permission linked to 9 remains.
            Assert.Equal(new[] { "9" }, PayrollRows("WebLinkSerial", "TimePermissions"));
        }

        /// <summary>
        /// Seeds vacation id for employee 100, with UnitNumber equal to id and mission place 3 in
        /// year 2026. User 1 signs step 1 with 'first' and user 2 signs step 2 with 'last'.
        /// </summary>
        private static void Vacation(long id, int mainType, long? cancelRequestNumber, bool showVacationTime, int period)
        {
            // A null cancelRequestNumber is written as the SQL literal null.
            Workflow("insert into WF_VacationRequest (VacationRequestId, EmployeeId, AddBy, DepartmentApproval, MainType, CancelRequestNumber, UnitNumber, ShowVacationTime, MissionPlaceCode, PYear, Period) " +
                $"values ({id}, 100, 1, 1, {mainType}, {cancelRequestNumber?.ToString() ?? "null"}, {id}, {showVacationTime}, 3, 2026, {period})");
            Workflow($"insert into WF_VacationRequestSignature (VacationRequestId, StepNumber, UserId, SignatureComment) values ({id}, 1, 1, 'first'), ({id}, 2, 2, 'last')");
        }

        [Fact]
        public void VacationAndItsSignaturesLandInPayroll()
        {
            Workflow("insert into SecurityUser values (1, 'ali', 'Ali', 'A'), (2, 'sara', 'Sara', 'S')");
            Vacation(5, 0, null, false, 6);

            Sync(RequestTypeIds.VacationRequest);

            // AddBy shows user 1's name. Approved1UserFullName and Approved1Comment come from the
            // last step, signed by user 2.
            Assert.Equal(new[] { "1|100|ali|Sara|last|5" }, PayrollRows("Serial, EmployeeCode, AddBy, Approved1UserFullName, Approved1Comment, WebLinkSerial", "VacationRequest"));
            // Each signature links to payroll serial 1 and carries its comment and user name.
            Assert.Equal(new[] { "1|first|ali", "1|last|sara" }, PayrollRows("LinkSerial, SignComment, UserName", "VacationsRequestsSignatures order by SignerNumber"));
            // With ShowVacationTime false, no amount is expected in either transaction table.
            Assert.Empty(PayrollRows("AddBy", "WebTransactions union all select AddBy from Transactions"));
            Assert.Equal(new[] { "1" }, WorkflowRows("IsSynced", "WF_VacationRequest"));
        }

        [Fact]
        public void VacationWithoutSignaturesLandsWithoutTheFirstApprover()
        {
            Workflow("insert into SecurityUser values (1, 'ali', 'Ali', 'A')");
            // No signature rows are seeded.
            Workflow("insert into WF_VacationRequest (VacationRequestId, EmployeeId, AddBy, DepartmentApproval, MainType, UnitNumber, ShowVacationTime) values (5, 100, 1, 1, 0, 5, false)");

            Sync(RequestTypeIds.VacationRequest);

            // Approved1UserFullName is null and skipped, so only three fields show.
            Assert.Equal(new[] { "1|100|5" }, PayrollRows("Serial, EmployeeCode, Approved1UserFullName, WebLinkSerial", "VacationRequest"));
            Assert.Equal(new[] { "1" }, WorkflowRows("IsSynced", "WF_VacationRequest"));
        }

        [Theory]
        [InlineData("true", "WebTransactions")]
        [InlineData("false", "Transactions")]
        public void MissionAmountOfAClosedPriorPeriodIsAddedToTheTransactions(string useWebTransaction, string table)
        {
            Workflow($"insert into ConfigParameter values ('SyncUsedWebTransaction', '{useWebTransaction}')");
            Workflow("insert into SecurityUser values (1, 'ali', 'Ali', 'A'), (2, 'sara', 'Sara', 'S')");
            // Mission place 3 carries 40, which lands as BandCode. The place 3 and 2 pair carries
            // 750, which lands as Amount. The workflow Employees row gives employee 100 the value
            // 2 that pairs with it.
            Workflow("insert into WF_MissionPlace values (3, 40); insert into Employees values (100, 2); insert into WF_MissionPlaceLevel values (3, 2, 750)");
            // Payroll year 2025, period 12 is recorded in Closing.
            Payroll("insert into Closing values (2025, 12)");
            // Vacation in period 1 of 2026, with ShowVacationTime true.
            Vacation(5, 0, null, true, 1);

            Sync(RequestTypeIds.VacationRequest);

            // The amount is expected for 2026 period 1 in whichever table the flag selects.
            Assert.Equal(new[] { "100|40|750.000|2026|1|5|Web VacationRequest" }, PayrollRows("EmployeeCode, BandCode, Amount, PYear, Period, WebLinkSerial, AddBy", table));
        }

        [Fact]
        public void VacationCancellationLinksTheOriginalAndDeletesItsTransactions()
        {
            Workflow("insert into ConfigParameter values ('SyncUsedWebTransaction', 'true')");
            Workflow("insert into SecurityUser values (1, 'ali', 'Ali', 'A'), (2, 'sara', 'Sara', 'S')");
            // Payroll vacation serial 1, linked to workflow request 4.
            Payroll("insert into VacationRequest (Serial, UnitNumber, WebLinkSerial) values (1, 4, 4)");
            // Two transactions share link 4. Only the one added by 'Web VacationRequest' should be
            // deleted.
            Payroll("insert into WebTransactions (EmployeeCode, WebLinkSerial, AddBy) values (100, 4, 'Web VacationRequest'), (100, 4, 'Web Other')");
            // Vacation 5 with main type 1 cancels request 4.
            Vacation(5, 1, 4, false, 6);

            Sync(RequestTypeIds.VacationRequest);

            // The cancellation lands as serial 2 with the comment 'Cancel Request', and the
            // original gets CalcelLink 2 pointing to it.
            Assert.Equal(new[] { "1|2", "2|Cancel Request" }, PayrollRows("Serial, CalcelLink, Comment", "VacationRequest order by Serial"));
            // Only the transaction from the other source survives.
            Assert.Equal(new[] { "Web Other" }, PayrollRows("AddBy", "WebTransactions"));
        }
    }
}
