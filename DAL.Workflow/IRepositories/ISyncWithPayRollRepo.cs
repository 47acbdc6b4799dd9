/*
 * Declares one void synchronization method per request kind. Each takes a source connection
 * string, a payroll connection string and the identifier of the record to sync. Because every
 * method returns void, no result value comes back to the caller. Since both connection strings are
 * passed on each call, one repository instance can sync against different branch and payroll
 * databases.
 */
using DAL.Workflow.Entities;
using System;

namespace DAL.Workflow.IRepositories
{
    public interface ISyncWithPayRollRepo : IDisposable
    {
        /// <summary>
        /// requestId defaults to 0 when omitted, and requestType is an int here rather than a
        /// record id. This member and the next four are the only ones that also take a mainType
        /// byte.
        /// </summary>
        public void SyncRequestWithPayRoll(int requestType, string connectionString, string payrollConnectionString
            , byte mainType, long requestId = 0);
        public void SyncPermissionRequestWithPayRoll(string branchConnectionString, string payrollConnectionString
            , byte mainType, long permissionRequestId);
        /// <summary>
        /// The vacation record is identified by unitNumber rather than by a request id.
        /// </summary>
        public void SyncVacationRequestWithPayRoll(string branchConnectionString, string payrollConnectionString, byte mainType, long unitNumber);
        public void SyncOverTimeRequestWithPayRoll(string branchConnectionString, string payrollConnectionString, byte mainType, long overTimeRequestId);
        /// <summary>
        /// Takes the same parameters as the non-final overtime sync, so callers choose between them
        /// by name only.
        /// </summary>
        public void SyncOverTimeFinalRequestWithPayRoll(string branchConnectionString, string payrollConnectionString, byte mainType, long overTimeRequestId);
        public void SyncFingerPrintRequestWithPayRoll(string branchConnectionString, string payrollConnectionString, long fingerPrintRequestId);
        public void SyncCompensationRequestWithPayRoll(string branchConnectionString, string payrollConnectionString, long compensationRequestForADayOfRestId);
        /// <summary>
        /// Same signature as the compensation sync above, which makes the method name the only
        /// difference between the two.
        /// </summary>
        public void SyncCompensationFinalRequestWithPayRoll(string branchConnectionString, string payrollConnectionString, long compensationRequestForADayOfRestId);
        public void SyncLoanRequestWithPayRoll(string connectionString, string payrollConnectionString, long loanRequestId);
        public void SyncPenaltyRequestWithPayRoll(string branchConnectionString, string payrollConnectionString, long penaltyRequestId);
        public void SyncPromotionRequestWithPayRoll(string branchConnectionString, string payrollConnectionString, long promotionRequestId);
        /// <summary>
        /// Airline tickets and new hires are keyed by a long code rather than a request id.
        /// </summary>
        public void SyncAirTicketRequestWithPayRoll(string branchConnectionString,string payrollConnectionString,long airTicketRequestCode);
        public void SyncNewHireRequestWithPayRoll(string branchConnectionString, string payrollConnectionString, long newHireRequestCode);
        public void SyncResignationRequestWithPayRoll(string connectionString, string payrollConnectionString, long resignationRequestId);
        public void SyncOverTimeSymphonyRequestWithPayRoll(string connectionString, string payrollConnectionString, long overTimeRequestId);

    }
}
