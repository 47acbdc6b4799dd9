/*
 * Checks request types that hang off WF_MasterRequests rows: budgets, back-to-work dates, social
 * care, monthly effects, bonuses, assignments, transfers, time sheets and employee data changes.
 * Each test seeds a master with Master, adds the detail row keyed by the same code, runs Sync for
 * one request type and reads payroll back as '|'-joined strings. Some tests also seed masters that
 * must not sync, because they are unapproved, canceled or of another type, and assert that their
 * IsSynced stays 0.
 */
using DAL.Workflow.Enums;
using Xunit;

namespace Sync.Tests
{
    public class MasterRequestTests : StandIn
    {
        /// <summary>
        /// Shared column list for WebTransactions and Transactions checks. In these tests AddBy is
        /// expected to be 'Web ' followed by the workflow table name without its WF_ prefix.
        /// </summary>
        private const string Transaction = "EmployeeCode, BandCode, Amount, PYear, Period, WebLinkSerial, AddBy";

        [Fact]
        public void BudgetApprovalAddsTheBudgetRowAndItsNegationRemovesIt()
        {
            // An unrelated budget row for the same position in section S2, used to show that only
            // the synced row is touched.
            Payroll("insert into Budget (PositionCode, SectionCode) values ('20', 'S2')");
            Master(1, RequestTypeIds.BudgetRequest);
            Workflow("insert into WF_BudgetRequest values (1, '20', 'S1')");

            // Main type 0 applies request 1, which adds position 20 in S1.
            Sync(RequestTypeIds.BudgetRequest, 0, 1);
            // The new S1 row has MDT set and the seeded S2 row does not.
            Assert.Equal(new[] { "20|S1|t", "20|S2|f" }, PayrollRows("PositionCode, SectionCode, MDT is not null", "Budget order by SectionCode"));

            // Main type 1 on the same request id reverses it: the S1 row is expected to be removed
            // and the S2 row kept.
            Sync(RequestTypeIds.BudgetRequest, 1, 1);
            Assert.Equal(new[] { "20|S2" }, PayrollRows("PositionCode, SectionCode", "Budget"));
        }

        [Fact]
        public void BackToWorkSetsTheDateOnThePayrollVacation()
        {
            // Two payroll vacations, linked to workflow serials 5 and 6.
            Payroll("insert into VacationRequest (Serial, WebLinkSerial) values (1, 5), (2, 6)");
            Master(2, RequestTypeIds.BackToWork);
            // Positional values: master 2, employee 100, linked vacation 5, then the back-to-work
            // date.
            Workflow("insert into WF_BackToWorkRequest values (2, 100, 5, '2026-12-20')");

            Sync(RequestTypeIds.BackToWork);

            // Only the vacation with WebLinkSerial 5 gets the date. Row 6 has a null date, which
            // concat_ws skips, so it reads as '6'.
            Assert.Equal(new[] { "5|2026-12-20 00:00:00", "6" }, PayrollRows("WebLinkSerial, BackToWorkDate", "VacationRequest order by Serial"));
        }

        [Fact]
        public void SocialCareAddsATransactionARowOfApprovedRequestsOnly()
        {
            Master(3, RequestTypeIds.SocialCare);
            // Master 4 is unapproved, master 5 is canceled, and master 6 is of another type even
            // though it has a social-care detail row.
            Master(4, RequestTypeIds.SocialCare, departmentApproval: 0);
            Master(5, RequestTypeIds.SocialCare, canceled: 1);
            Master(6, RequestTypeIds.MonthlyEffects);
            // Master 3 has two rows, for employees 100 and 101. The other masters carry amount 1,
            // so any leak would show up.
            Workflow("insert into WF_SocialCareRequest values (3, 100, 40, 250, 2026, 12), (3, 101, 40, 300, 2026, 12), (4, 100, 40, 1, 2026, 12), (5, 100, 40, 1, 2026, 12), (6, 100, 40, 1, 2026, 12)");

            Sync(RequestTypeIds.SocialCare);
            // The second run checks that the already synced master 3 is not added again.
            Sync(RequestTypeIds.SocialCare);

            // WebLinkSerial carries the master code 3 for both employees.
            Assert.Equal(new[] { "100|40|250.000|2026|12|3|Web SocialCareRequest", "101|40|300.000|2026|12|3|Web SocialCareRequest" }, PayrollRows(Transaction, "WebTransactions order by EmployeeCode"));
            Assert.Equal(new[] { "3|1", "4|0", "5|0", "6|0" }, WorkflowRows("MasterRequestCode, IsSynced", "WF_MasterRequests order by MasterRequestCode"));
        }

        [Fact]
        public void MonthlyEffectsGoToTransactionsWhenWebTransactionsAreOff()
        {
            // Setting SyncUsedWebTransaction to false routes the amount to Transactions instead of
            // WebTransactions.
            Workflow("insert into ConfigParameter values ('SyncUsedWebTransaction', 'false')");
            Master(7, RequestTypeIds.MonthlyEffects);
            Workflow("insert into WF_MonthlyEffectsRequest values (7, 100, 41, 90, 2026, 11)");

            Sync(RequestTypeIds.MonthlyEffects, 0, 7);

            Assert.Equal(new[] { "100|41|90.000|2026|11|7|Web MonthlyEffectsRequest" }, PayrollRows(Transaction, "Transactions"));
            // Nothing is expected in WebTransactions.
            Assert.Empty(PayrollRows("AddBy", "WebTransactions"));
        }

        [Fact]
        public void BonusAddsTheTransactionsOfBothBonusAndAppraisalRows()
        {
            Master(8, RequestTypeIds.BonusRequestRequest);
            Master(9, RequestTypeIds.BonusRequestRequest);
            // Both tables are seeded in one batch. Each row keys on its own master, 8 or 9.
            Workflow("insert into WF_BonusRequest values (8, 100, 42, 500, 2026, 12); insert into WF_BonusRequestAppraisal values (9, 101, 43, 700, 2026, 12)");

            Sync(RequestTypeIds.BonusRequestRequest);

            // AddBy names the source table, which tells the bonus row from the appraisal row.
            Assert.Equal(new[] { "100|42|500.000|2026|12|8|Web BonusRequest", "101|43|700.000|2026|12|9|Web BonusRequestAppraisal" }, PayrollRows(Transaction, "WebTransactions order by EmployeeCode"));
        }

        [Fact]
        public void AssignmentIsAddedWithTheNextSerial()
        {
            // The highest existing serial is 3.
            Payroll("insert into Assignments (Serial) values (3)");
            Master(10, RequestTypeIds.Assignment);
            Workflow("insert into WF_AssignmentRequest values (10, 100, '20', 'S1', '2026-12-01', '2026-12-31')");

            Sync(RequestTypeIds.Assignment);

            // The new assignment takes serial 4, one past that maximum. The seeded row keeps only
            // its serial.
            Assert.Equal(new[] { "3", "4|100|20|S1|2026-12-01 00:00:00|2026-12-31 00:00:00" }, PayrollRows("Serial, EmployeeCode, PositionCode, SectionCode, FromDate, ToDate", "Assignments order by Serial"));
        }

        [Fact]
        public void TransferKeepsTheOldCodesAndMovesTheEmployee()
        {
            // Current location 1 with division D1, department P1 and section S1.
            Payroll("insert into Employees (EmployeeCode, LocationCode, DivisionCode, DepartmentCode, SectionCode) values (100, 1, 'D1', 'P1', 'S1')");
            Master(11, RequestTypeIds.Transfer);
            Workflow("insert into WF_TransferRequest values (11, 100, 2, 'D2', 'P2', 'S2', '2027-01-01')");

            Sync(RequestTypeIds.Transfer);

            // Transfers keeps each old code next to its new one. Serial starts at 1.
            Assert.Equal(new[] { "1|100|1|2|D1|D2|P1|P2|S1|S2|2027-01-01 00:00:00" }, PayrollRows("Serial, EmployeeCode, LocationCodeOld, LocationCodeNew, DivisionCodeOld, DivisionCodeNew, DepartmentCodeOld, DepartmentCodeNew, SectionCodeOld, SectionCodeNew, TransferDate", "Transfers"));
            // The employee row moves to the new codes and gets MDT set.
            Assert.Equal(new[] { "2|D2|P2|S2|t" }, PayrollRows("LocationCode, DivisionCode, DepartmentCode, SectionCode, MDT is not null", "Employees"));
        }

        [Fact]
        public void TimeSheetIsAdded()
        {
            Master(12, RequestTypeIds.TimeSheet);
            Workflow("insert into WF_TimeSheetRequest values (12, 100, 2026, 12, 28, 2)");

            Sync(RequestTypeIds.TimeSheet);

            // Serial starts at 1 in an empty table. The other values copy year, period, work days
            // and absence days.
            Assert.Equal(new[] { "1|100|2026|12|28|2" }, PayrollRows("Serial, EmployeeCode, PYear, Period, WorkDays, AbsenceDays", "TimeSheets"));
        }

        [Fact]
        public void ChangeEmployeeDataChangesOnlyWhatTheRequestGives()
        {
            // An employee with all four data fields filled in.
            Payroll("insert into Employees (EmployeeCode, Mobile, Email, CurrentAddress, MaritalCode) values (100, '050', 'a@x', 'Riyadh', 1)");
            Master(13, RequestTypeIds.ChangeEmployeeDataRequest);
            // The request gives a new mobile and a new address, with null email and marital code.
            Workflow("insert into WF_ChangeEmployeeDataRequest values (13, 100, '055', null, 'Jeddah', null)");

            Sync(RequestTypeIds.ChangeEmployeeDataRequest);

            // Null fields leave the existing values, so email 'a@x' and marital code 1 stay.
            Assert.Equal(new[] { "055|a@x|Jeddah|1|t" }, PayrollRows("Mobile, Email, CurrentAddress, MaritalCode, MDT is not null", "Employees"));
        }
    }
}
