/*
 * Checks request types kept in their own workflow tables, whose id lands in payroll as
 * WebLinkSerial: loans, penalties, fingerprint corrections, day-of-rest compensation, promotions
 * and air tickets. As the assertions show, each new payroll row takes a Serial one past the
 * table's highest, or 1 when the table is empty. The promotion tests also cover a sync that cannot
 * complete: nothing is written and the request stays unsynced.
 */
using DAL.Workflow.Enums;
using Xunit;

namespace Sync.Tests
{
    public class OwnTableRequestTests : StandIn
    {
        [Fact]
        public void LoanLandsOnceAndUnapprovedLoansStay()
        {
            // An existing loan with serial 4, so the new loan should get 5.
            Payroll("insert into Loans (Serial, WebLinkSerial) values (4, 90)");
            Workflow("insert into WF_LoanRequest (LoanRequestId, EmployeeId, Amount, InstallmentsCount, PYear, Period, Reason, DepartmentApproval) values (1, 100, 3000, 6, 2026, 12, 'car', 1), (2, 100, 10, 1, 2026, 12, '', 0)");

            Sync(RequestTypeIds.LoanRequest);
            // Clearing IsSynced makes request 1 eligible again. The next run targets it by id and
            // must not add a second loan.
            Workflow("update WF_LoanRequest set IsSynced = 0");
            Sync(RequestTypeIds.LoanRequest, 0, 1);

            // One new loan (serial 5, link 1) despite two runs. Unapproved request 2 is absent.
            Assert.Equal(new[] { "4|90|f", "5|100|3000.000|6|2026|12|car|1|t" }, PayrollRows("Serial, EmployeeCode, Amount, InstallmentsCount, PYear, Period, Reason, WebLinkSerial, MDT is not null", "Loans order by Serial"));
            // Request 1 is flagged as synced again. Request 2 stays 0.
            Assert.Equal(new[] { "1|1", "2|0" }, WorkflowRows("LoanRequestId, IsSynced", "WF_LoanRequest order by LoanRequestId"));
        }

        [Fact]
        public void PenaltyLands()
        {
            Workflow("insert into WF_PenaltyRequest values (3, 100, 7, '2026-12-02', 2, 150, 'late', 1)");

            Sync(RequestTypeIds.PenaltyRequest, 0, 3);

            // PenaltyDate gains a midnight time, and WebLinkSerial is the workflow id 3.
            Assert.Equal(new[] { "1|100|7|2026-12-02 00:00:00|2|150.000|late|3" }, PayrollRows("Serial, EmployeeCode, PenaltyCode, PenaltyDate, DaysCount, Amount, Reason, WebLinkSerial", "Penalties"));
        }

        [Fact]
        public void FingerPrintLandsWithItsTimesAsHoursAndMinutes()
        {
            // TimeIn carries seconds and TimeOut does not.
            Workflow("insert into WF_FingerPrintRequest values (4, 100, '2026-12-02', '07:45:10', '16:05', 'forgot', 1)");

            Sync(RequestTypeIds.FingerPrint);

            // The seconds are dropped, so both times land as hours and minutes.
            Assert.Equal(new[] { "1|100|07:45|16:05|forgot|4" }, PayrollRows("Serial, EmployeeCode, TimeIn, TimeOut, Reason, WebLinkSerial", "FingerPrintRequests"));
        }

        [Fact]
        public void CompensationLandsApprovedByTheDepartmentAndTheFinalImplementationApprovesIt()
        {
            // Two compensation requests, both with HRApproval 0 at first.
            Workflow("insert into WF_CompensationRequestForADayOfRest values (5, 100, '2026-12-04', '2026-12-10', 'friday', 0, null, null, 1), (6, 100, '2026-12-11', '2026-12-17', '', 0, null, null, 1)");

            Sync(RequestTypeIds.CompensationTransaction);
            // HR approves only request 5 between the two syncs.
            Workflow("update WF_CompensationRequestForADayOfRest set HRApproval = 1, HRApprovalDate = '2026-12-12', HRApprovalComment = 'ok' where CompensationRequestForADayOfRestId = 5");
            // The final-implementation type writes the HR approval onto rows that are already in
            // payroll.
            Sync(RequestTypeIds.CompensationTransactionFinalImplementation);

            // Row 1 carries Approved2 1 with the HR date and comment. Row 2 keeps Approved2 0, and
            // its empty reason shows as an empty field between two bars, because '' is not null.
            Assert.Equal(new[] { "1|100|2026-12-04 00:00:00|friday|1|1|2026-12-12 00:00:00|ok|5", "2|100|2026-12-11 00:00:00||1|0|6" },
                PayrollRows("Serial, EmployeeCode, DayOfRestDate, Reason, Approved1, Approved2, Approved2Date, Approved2Comment, WebLinkSerial", "CompensationRequests order by Serial"));
        }

        [Fact]
        public void PromotionKeepsTheOldPositionAndPromotesTheEmployee()
        {
            // Employee 101 is a control row that must stay unchanged.
            Payroll("insert into Employees (EmployeeCode, PositionCode, LevelCode) values (100, '12', 2), (101, '13', 2)");
            Workflow("insert into WF_PromotionRequest values (6, 100, '20', 3, '2026-12-01', 1)");

            Sync(RequestTypeIds.PromotionRequest);

            // Promotions keeps the old position and level beside the new ones.
            Assert.Equal(new[] { "1|100|12|2|20|3|6" }, PayrollRows("Serial, EmployeeCode, PositionCodeOld, LevelCodeOld, PositionCodeNew, LevelCodeNew, WebLinkSerial", "Promotions"));
            // Only employee 100 changes and gets MDT set.
            Assert.Equal(new[] { "100|20|3|t", "101|13|2|f" }, PayrollRows("EmployeeCode, PositionCode, LevelCode, MDT is not null", "Employees order by EmployeeCode"));
        }

        [Fact]
        public void PromotionOfAnEmployeeMissingFromPayrollRollsBackAndStaysUnsynced()
        {
            // Employee 100 is not seeded in payroll Employees.
            Workflow("insert into WF_PromotionRequest values (6, 100, '20', 3, '2026-12-01', 1)");

            Sync(RequestTypeIds.PromotionRequest);

            // No Promotions row is expected to remain.
            Assert.Empty(PayrollRows("Serial", "Promotions"));
            // The request stays unsynced.
            Assert.Equal(new[] { "0" }, WorkflowRows("IsSynced", "WF_PromotionRequest"));
        }

        [Fact]
        public void AirTicketLands()
        {
            Workflow("insert into WF_AirTicketRequest values (7, 100, '2027-01-05', '2027-01-20', 2, 1, 0, 1)");

            Sync(RequestTypeIds.AirTicketRequest, 0, 7);

            // Dates gain midnight times, passenger counts copy as given, and WebLinkSerial is 7.
            Assert.Equal(new[] { "1|100|2027-01-05 00:00:00|2027-01-20 00:00:00|2|1|0|7" }, PayrollRows("Serial, EmployeeCode, TravelDate, ReturnDate, AdultCount, ChildCount, InfantCount, WebLinkSerial", "AirTicketRequests"));
        }
    }
}
