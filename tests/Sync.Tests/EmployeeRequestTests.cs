/*
 * Checks how employee-related workflow requests reach the payroll database through
 * SyncRequestWithPayRoll: new hires, resignations, new jobs, rehires and contract renewals. Each
 * test seeds rows with the Workflow and Payroll helpers inherited from StandIn, runs Sync once for
 * one request type, then compares rows read back as '|'-joined strings. Seeding order matters
 * where rows point at one another: SecurityUser comes before the request whose CreatedBy refers to
 * it, and Master comes before the detail row keyed by that MasterRequestCode. Expected strings
 * list values in the same order as the column text passed to PayrollRows or WorkflowRows.
 */
using DAL.Workflow.Enums;
using Xunit;

namespace Sync.Tests
{
    public class EmployeeRequestTests : StandIn
    {
        [Fact]
        public void NewHireLandsWithItsSalaryDetails()
        {
            // CreatedBy = 1 in the request refers to this user, and the payroll row is expected to
            // carry the name 'ali' in CreatedByUserName instead of the code.
            Workflow("insert into SecurityUser (SecurityUserCode, UserName) values (1, 'ali')");
            Workflow("insert into WF_NewHireRequest (NewHireRequestCode, DepartmentApproval, CreatedBy, Closed, EmployeeCode, Name, LocationCode, SectionCode) values (3, 1, 1, true, 200, 'Omar', 2, 'S1')");
            Workflow("insert into WF_SalaryDetail (SalaryDetailCode, BandCode, Amount, NewHireRequestCode) values (1, 10, 5000, 3), (2, 11, 800, 3)");

            // Main type 0 with request id 3 targets the new-hire request seeded above by its
            // NewHireRequestCode.
            Sync(RequestTypeIds.NewHireRequest, 0, 3);

            // The workflow row has Closed true, but the expected payroll Closed is 'f', so the
            // sync is expected not to carry that flag over.
            Assert.Equal(new[] { "3|200|Omar|2|S1|f|ali" }, PayrollRows("NewHireRequestCode, EmployeeCode, Name, LocationCode, SectionCode, Closed, CreatedByUserName", "WF_NewHireRequest"));
            // Amounts come back with three decimals, so 5000 reads as '5000.000'. Ordering by
            // BandCode keeps the array order fixed.
            Assert.Equal(new[] { "10|5000.000|3", "11|800.000|3" }, PayrollRows("BandCode, Amount, NewHireRequestCode", "WF_SalaryDetail order by BandCode"));
            // The source request is expected to be flagged as synced afterwards.
            Assert.Equal(new[] { "1" }, WorkflowRows("IsSynced", "WF_NewHireRequest"));
        }

        [Fact]
        public void NewHireOfAnEmployeeAlreadyInPayrollOnlyChangesCancelRequestNumber()
        {
            // Payroll already holds employee 200 under a different NewHireRequestCode (2).
            Payroll("insert into WF_NewHireRequest (NewHireRequestCode, EmployeeCode, Name) values (2, 200, 'Omar')");
            Workflow("insert into SecurityUser (SecurityUserCode, UserName) values (1, 'ali')");
            // Same employee 200, with a different Name and CancelRequestNumber 9.
            Workflow("insert into WF_NewHireRequest (NewHireRequestCode, DepartmentApproval, CreatedBy, EmployeeCode, Name, CancelRequestNumber) values (3, 1, 1, 200, 'Other', 9)");
            Workflow("insert into WF_SalaryDetail (SalaryDetailCode, BandCode, NewHireRequestCode) values (1, 10, 3)");

            Sync(RequestTypeIds.NewHireRequest);

            // The existing row keeps code 2 and the name 'Omar' and only picks up
            // CancelRequestNumber 9. No row for request 3 appears.
            Assert.Equal(new[] { "2|200|Omar|9" }, PayrollRows("NewHireRequestCode, EmployeeCode, Name, CancelRequestNumber", "WF_NewHireRequest"));
            // Salary details of request 3 are expected not to be copied when the employee is
            // already in payroll.
            Assert.Empty(PayrollRows("BandCode", "WF_SalaryDetail"));
        }

        /// <summary>
        /// Runs once with WFStopSalary 'true', expecting StopSalary 1 and the reason 'Resignation
        /// Request'. Runs again with the parameter absent, expecting both columns null, which
        /// concat_ws turns into ''.
        /// </summary>
        [Theory]
        [InlineData("true", "1|Resignation Request")]
        [InlineData(null, "")]
        public void ResignationLandsWithItsSignaturesAndStopsTheSalaryWhenConfigured(string stopSalary, string salary)
        {
            // The ConfigParameter row is inserted only in the first case. The second case depends
            // on the parameter being missing.
            if (stopSalary != null) Workflow($"insert into ConfigParameter values ('WFStopSalary', '{stopSalary}')");
            Workflow("insert into SecurityUser values (1, 'ali', 'Ali', 'A')");
            Workflow("insert into WF_ResignationRequest (ResignationRequestCode, EmployeeCode, ResignationDate, Comment, DepartmentApproval, CreatedBy) values (4, 100, '2026-12-31', 'I''m off', 1, 1)");
            Workflow("insert into WF_ResignationRequestSignature (ResignationRequestCode, StepNumber, UserCode, SignatureComment) values (4, 1, 1, 'ok')");
            Payroll("insert into Employees (EmployeeCode) values (100)");

            Sync(RequestTypeIds.ResignationRequest);

            // The apostrophe is expected to arrive in payroll as a backtick ('I`m off').
            Assert.Equal(new[] { "4|100|I`m off|ali" }, PayrollRows("ResignationRequestCode, EmployeeCode, Comment, CreatedByUserName", "WF_ResignationRequest"));
            // Signature columns are renamed on the way across: ResignationRequestCode becomes
            // LinkSerial, StepNumber becomes SignerNumber, UserCode becomes the user name, and
            // SignatureComment becomes SignComment.
            Assert.Equal(new[] { "4|1|ali|ok" }, PayrollRows("LinkSerial, SignerNumber, UserName, SignComment", "ResignationRequestsSignatures"));
            // Reads the single employee row seeded above.
            Assert.Equal(new[] { salary }, PayrollRows("StopSalary, StopSalaryReason", "Employees"));
        }

        [Fact]
        public void NewJobAddsThePositionWithTheNextCodeAndItsBudgetOrBudgetsTheExistingPosition()
        {
            // Position '57' Clerk already exists. Position codes are strings.
            Payroll("insert into Positions (PositionCode, Name) values ('57', 'Clerk')");
            Master(6, RequestTypeIds.NewJobRequest);
            // Request 7 is not department-approved and should be left untouched.
            Master(7, RequestTypeIds.NewJobRequest, departmentApproval: 0);
            Master(8, RequestTypeIds.NewJobRequest);
            // Request 6 asks for a new name, 'Engineer'. Request 8 asks for 'Clerk', a name that
            // already exists.
            Workflow("insert into WF_NewJobRequest (MasterRequestCode, LevelCode, Name, SectionCode, EmployeeGradeCode) values (6, 3, 'Engineer', 'S1', 4), (7, 3, 'Pilot', 'S1', 4), (8, 3, 'Clerk', 'S2', 4)");

            Sync(RequestTypeIds.NewJobRequest);

            // Engineer is expected to get the next code, 58, one above 57, with level 3 and grade
            // 4. The existing Clerk row is unchanged, and the unapproved Pilot is absent.
            Assert.Equal(new[] { "57|Clerk", "58|Engineer|3|4" }, PayrollRows("PositionCode, Name, LevelCode, GradeCode", "Positions order by PositionCode"));
            // Both approved requests get a budget row: new position 58 in S1 and the existing
            // Clerk position 57 in S2.
            Assert.Equal(new[] { "57|S2", "58|S1" }, PayrollRows("PositionCode, SectionCode", "Budget order by PositionCode"));
            // Only the approved masters 6 and 8 are flagged as synced.
            Assert.Equal(new[] { "6|1", "7|0", "8|1" }, WorkflowRows("MasterRequestCode, IsSynced", "WF_MasterRequests order by MasterRequestCode"));
        }

        [Fact]
        public void RehireRecordsTheOldDataAndReactivatesTheEmployee()
        {
            // An inactive employee with an old hiring date and resignation code 5.
            Payroll("insert into Employees (EmployeeCode, HiringDate, ResignationCode, Active) values (100, '2020-01-01', 5, 0)");
            Payroll("insert into EmployeeResignationReasons values (100, 5)");
            Master(8, RequestTypeIds.RehireEmployeeRequest);
            // Positional values for master 8: employee 100, then 2 and the dates. The assertions
            // show 2 landing in ContractCode and '2026-12-01' becoming the new hiring date.
            Workflow("insert into WF_RehireEmployeeRequest values (8, 100, 2, '2026-12-01', '2026-12-01', '2027-11-30', 'back')");

            Sync(RequestTypeIds.RehireEmployeeRequest);

            // The Rehire row keeps the old hiring date and resignation code beside the new date
            // and the reason. Serial starts at 1.
            Assert.Equal(new[] { "1|100|2020-01-01 00:00:00|5|2026-12-01 00:00:00|back" }, PayrollRows("Serial, EmployeeCode, OldHiringDate, OldResignationCode, NewHiringDate, RehireReason", "Rehire"));
            // The employee is expected to be reactivated: new hiring date, contract 2, a Hijri
            // contract date string, ResignationCode reset to 0, Active 1 and MDT set.
            Assert.Equal(new[] { "2026-12-01 00:00:00|2|1448/06/21|0|1|t" }, PayrollRows("HiringDate, ContractCode, ContractDateHijri, ResignationCode, Active, MDT is not null", "Employees"));
            // The resignation reasons for employee 100 are expected to be removed.
            Assert.Empty(PayrollRows("EmployeeCode", "EmployeeResignationReasons"));
        }

        [Fact]
        public void RenewContractRecordsTheOldContractAndUpdatesTheEmployee()
        {
            // Current contract 1, dated 2025-01-01, before the renewal.
            Payroll("insert into Employees (EmployeeCode, ContractCode, ContractDate) values (100, 1, '2025-01-01')");
            Master(9, RequestTypeIds.RenewContractRequest);
            // The last positional value, 0, reads back as DocumentationDone 'f'.
            Workflow("insert into WF_RenewContractRequests values (9, 100, 2, '2026-01-01', null, 0)");

            Sync(RequestTypeIds.RenewContractRequest);

            // The old contract code and date are kept beside the new ones.
            Assert.Equal(new[] { "1|100|1|2025-01-01 00:00:00|2|2026-01-01 00:00:00|f" }, PayrollRows("Serial, EmployeeCode, ContractCodeOld, ContractDateOld, ContractCodeNew, ContractDateNew, DocumentationDone", "ContractsRenewal"));
            // The employee gets the new contract and a Hijri contract date string.
            Assert.Equal(new[] { "2|2026-01-01 00:00:00|1447/07/12" }, PayrollRows("ContractCode, ContractDate, ContractDateHijri", "Employees"));
        }

        [Fact]
        public void RenewContractAfterDocumentationTakesOnlyDocumentedRenewals()
        {
            // With this flag set, only renewals whose documentation value is 1 are expected to
            // transfer.
            Workflow("insert into ConfigParameter values ('WF_TransferContractAfterDocumented', 'True')");
            Payroll("insert into Employees (EmployeeCode) values (100), (101)");
            Master(9, RequestTypeIds.RenewContractRequest);
            Master(10, RequestTypeIds.RenewContractRequest);
            // Request 9 is documented (last value 1) and request 10 is not.
            Workflow("insert into WF_RenewContractRequests values (9, 100, 2, '2026-01-01', null, 1), (10, 101, 2, '2026-01-01', null, 0)");

            Sync(RequestTypeIds.RenewContractRequest);

            // Only employee 100's renewal lands.
            Assert.Equal(new[] { "100|t" }, PayrollRows("EmployeeCode, DocumentationDone", "ContractsRenewal"));
            // Master 10 stays unsynced because it is not documented.
            Assert.Equal(new[] { "9|1", "10|0" }, WorkflowRows("MasterRequestCode, IsSynced", "WF_MasterRequests order by MasterRequestCode"));
        }
    }
}
