/*
 * Copies approved workflow requests into the payroll database and then marks them synced in the
 * workflow database. SyncRequestWithPayRoll picks a routine by request type. Most routines read
 * approved, unsynced, uncancelled master requests joined to a detail table over the workflow
 * connection. They write to payroll inside one TransactionScope per master request and commit only
 * when some row was affected, and only a committed request gets IsSynced set. SaveMasterRequests
 * holds these shared steps for routines that pass just a detail table, its columns and a save
 * delegate, while the new-job, rehire and renew-contract routines spell them out inline.
 * Exceptions from any dispatched routine are logged to WF_SyncLogException instead of being
 * rethrown.
 */
using Dapper;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Enums;
using DAL.Workflow.IRepositories;
using DAL.Workflow.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Transactions;
using SST.ArchitectureBase;
using DALTATO.Dapper;

namespace DAL.Workflow.Repositories
{
    /// <summary>
    /// Represents a repository that synchronizes workflow requests with payroll.
    /// </summary>
    /// <seealso cref="IDisposable" />
    public partial class SyncWithPayRollRepo : ISyncWithPayRollRepo, IDisposable
    {
        #region private Methods

        /// <summary>
        /// Inserts one OverTimeRequests row on a connection the caller supplies, so the row joins
        /// whatever ambient transaction that caller holds. It returns Dapper's affected-row count,
        /// which is 1 when the insert succeeds.
        /// </summary>
        private static int SaveOverTimeSymphonyRequest(OverTimeRequestModel overTimeRequest, IDbConnection db)
        {
            var insert = new StringBuilder();
            insert.Append("INSERT INTO dbo.OverTimeRequests ");
            insert.Append("(Serial, EmployeeCode, RequestDate, RequestDateHijri, RequestReason, MinutesCount, RequesStatus, StepNumber, ");
            insert.Append("TrackCode, RecordAddBy, RecordAddDate, RecordLastChangeBy, RecordChangeDate, AddDateHijri, Approved1, ");
            insert.Append("Approved1UserFullName, Approved1Date, Approved1DateHijri, Approved1Comment, Approved2, Approved2UserFullName, ");
            insert.Append("Approved2Date, Approved2DateHijri, Approved2Comment, TimeFrom, TimeTo, OvertimeTypeCode, MinutesCountAfterFactor, ");
            insert.Append("Cost, HoursCountAfterFactor, SectionCode, SectionCodeRequest) ");
            insert.Append("VALUES (@Serial, @EmployeeCode, @RequestDate, @RequestDateHijri, @RequestReason, @MinutesCount, @RequesStatus, @StepNumber, ");
            insert.Append("@TrackCode, @RecordAddBy, @RecordAddDate, @RecordLastChangeBy, @RecordChangeDate, @AddDateHijri, @Approved1, ");
            insert.Append("@Approved1UserFullName, @Approved1Date, @Approved1DateHijri, @Approved1Comment, @Approved2, @Approved2UserFullName, ");
            insert.Append("@Approved2Date, @Approved2DateHijri, @Approved2Comment, @TimeFrom, @TimeTo, @OvertimeTypeCode, @MinutesCountAfterFactor, ");
            insert.Append("@Cost, @HoursCountAfterFactor, @SectionCode, @SectionCodeRequest)");


            // Each @name is bound to the model property of the same name, so renaming a property
            // or a parameter alone makes the insert fail on a missing parameter.
            return db.Execute(insert.ToString(), overTimeRequest);
        } 
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SyncWithPayRollRepo"/> class.
        /// </summary>
        public SyncWithPayRollRepo(WorkflowContext context)
        {
            // The context is owned from here on and released by Dispose(true).
            _context = context;
        }

        public void Dispose()
        {
            // Suppressing finalization after the managed release means a finalizer never runs a
            // second cleanup pass.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // A finalizer-style call (disposing false) must not touch the managed context, so it
            // does nothing.
            if (!disposing)
                return;
            if (_context == null)
                return;
            _context.Dispose();
            // Nulling the field makes a second Dispose call return at the null check instead of
            // disposing the context again.
            _context = null;
        }

        /// <summary>
        /// Routes one sync by requestType, which is compared with RequestTypeIds values. mainType
        /// separates approval from negation for the routines that read it. A requestId of 0 lets
        /// the shown routines take every pending request of that type. An unlisted type returns
        /// without any database call.
        /// </summary>
        public void SyncRequestWithPayRoll(int requestType, string connectionString, string payrollConnectionString, byte mainType, long requestId = 0)
        {
            // Any exception from a routine is caught below and recorded, so the caller gets no
            // signal that the sync failed; only a failure while writing the log escapes.
            try
            {
                switch (requestType)
                {
                    case (int)RequestTypeIds.BudgetRequest:
                        {
                            // Budget requests are synced only for a positive requestId; with 0
                            // neither branch runs, unlike the other types, where 0 means all
                            // pending requests.
                            if (mainType == (int)MainTypes.Approval && requestId > 0)
                            {
                                SaveBudgetRequest(requestId, connectionString, payrollConnectionString);
                            }
                            else if (mainType == (int)MainTypes.Negation && requestId > 0)
                            {
                                // A negated budget request removes the payroll budget row that the
                                // approval added.
                                CancelBudgetRequest(requestId, connectionString, payrollConnectionString);
                            }
                        }
                        break;
                    case (int)RequestTypeIds.BackToWork:
                        {
                            SaveBackToWorkRequest(connectionString, payrollConnectionString, mainType, requestId);
                        }
                        break;
                    case (int)RequestTypeIds.SocialCare:
                        {
                            SaveSocialCareRequest(connectionString, payrollConnectionString, mainType, requestId);
                        }
                        break;
                    case (int)RequestTypeIds.Assignment:
                        {
                            SaveAssignmentRequest(connectionString, payrollConnectionString, mainType, requestId);
                        }
                        break;
                    case (int)RequestTypeIds.Transfer:
                        {
                            SaveTransferRequest(connectionString, payrollConnectionString, mainType, requestId);
                        }
                        break;
                    case (int)RequestTypeIds.MonthlyEffects:
                        {
                            SaveMonthlyEffectsRequest(connectionString, payrollConnectionString, mainType, requestId);
                        }
                        break;
                    case (int)RequestTypeIds.TimeSheet:
                        {
                            SaveTimeSheetRequest(connectionString, payrollConnectionString, mainType, requestId);
                        }
                        break;
                    case (int)RequestTypeIds.BonusRequestRequest:
                        {
                            // Order matters here: the first call marks each master request it
                            // commits as synced, and the second selects only IsSynced=0, so a
                            // master request committed by the first call is not picked up again by
                            // the appraisal pass.
                            SaveBonusRequestRequest(connectionString, payrollConnectionString, mainType, requestId);
                            SaveBonusRequestRequestFromAppraisal(connectionString, payrollConnectionString, mainType, requestId);
                        }
                        break;
                    case (int)RequestTypeIds.ChangeEmployeeDataRequest:
                        {
                            SaveChangeEmployeeDataRequest(connectionString, payrollConnectionString, mainType, requestId);
                        }
                        break;
                    case (int)RequestTypeIds.RenewContractRequest:
                        {
                            SaveRenewContractRequest(connectionString, payrollConnectionString, mainType, requestId);
                        }
                        break;
                    case (int)RequestTypeIds.NewJobRequest:
                        {
                            SaveNewJobRequest(connectionString, payrollConnectionString, mainType, requestId);
                        }
                        break;
                    case (int)RequestTypeIds.RehireEmployeeRequest:
                        {
                            SaveRehireEmployeeRequest(connectionString, payrollConnectionString, mainType, requestId);
                        }
                        break;
                    case (int)RequestTypeIds.PermissionRequest:
                        {
                            SyncPermissionRequestWithPayRoll(connectionString, payrollConnectionString, mainType, requestId);
                        }
                        break;
                    case (int)RequestTypeIds.VacationRequest:
                        {
                            SyncVacationRequestWithPayRoll(connectionString, payrollConnectionString, mainType, requestId);
                        }
                        break;
                    case (int)RequestTypeIds.OverTimeRequest:
                        {
                            // Convert.ToString of the enum value gives its member name, which is
                            // used as the ConfigKey.
                            var overTimeTableQuery = " Select ConfigValue from ConfigParameter where configkey='" + Convert.ToString(ConfigParametersKeys.WFOvertimeTable) + "'";
                            var isWFOverTime = DapperDataLayer.Query<string>(connectionString, overTimeTableQuery, null).FirstOrDefault();
                            // Only the exact string "1" picks the workflow overtime path; a
                            // missing key (null) or any other value goes to the Symphony path,
                            // which ignores mainType.
                            if (isWFOverTime == "1")
                            {
                                SyncOverTimeRequestWithPayRoll(connectionString, payrollConnectionString, mainType, requestId);
                            }
                            else
                            {
                                SyncOverTimeSymphonyRequestWithPayRoll(connectionString, payrollConnectionString, requestId);
                            }

                        }
                        break;
                    case (int)RequestTypeIds.OvertimeFinalImplementation:
                        {  
                            SyncOverTimeFinalRequestWithPayRoll(connectionString, payrollConnectionString, mainType, requestId);
                        }
                        break;
                    case (int)RequestTypeIds.FingerPrint:
                        {
                            SyncFingerPrintRequestWithPayRoll(connectionString, payrollConnectionString, requestId);
                        }
                        break;
                    case (int)RequestTypeIds.CompensationTransaction:
                        {
                            SyncCompensationRequestWithPayRoll(connectionString, payrollConnectionString, requestId);
                        }
                        break;
                    case (int)RequestTypeIds.CompensationTransactionFinalImplementation:
                        {
                            SyncCompensationFinalRequestWithPayRoll(connectionString, payrollConnectionString, requestId);
                        }
                        break;
                    case (int)RequestTypeIds.LoanRequest:
                        {
                            SyncLoanRequestWithPayRoll(connectionString, payrollConnectionString, requestId);
                        }
                        break;
                    case (int)RequestTypeIds.PenaltyRequest:
                        {
                            SyncPenaltyRequestWithPayRoll(connectionString, payrollConnectionString, requestId);
                        }
                        break;
                    case (int)RequestTypeIds.PromotionRequest:
                        {
                            SyncPromotionRequestWithPayRoll(connectionString, payrollConnectionString, requestId);
                        }
                        break;
                    case (int)RequestTypeIds.AirTicketRequest:
                        {
                            SyncAirTicketRequestWithPayRoll(connectionString, payrollConnectionString, requestId);
                        }
                        break;
                    case (int)RequestTypeIds.NewHireRequest:
                        {
                            SyncNewHireRequestWithPayRoll(connectionString, payrollConnectionString, requestId);
                        }
                        break;
                    case (int)RequestTypeIds.ResignationRequest:
                        {
                            SyncResignationRequestWithPayRoll(connectionString, payrollConnectionString, requestId);
                        }
                        break;
                    default:
                        // Unknown request types are ignored silently, and nothing is logged for
                        // them.
                        return;
                }
            }
            catch (Exception exception)
            {
                // Only the exception message is kept, not the stack or inner exception, and
                // CreationDate is local server time.
                var syncLogException = new SyncLogException()
                {
                    Exception = exception.Message,
                    RequestTypeCode = requestType,
                    RequestId = requestId,
                    CreationDate = DateTime.Now
                };
                // The log goes to the workflow database, not to payroll.
                SaveSyncLogException(syncLogException, connectionString);
            }
        }

        /// <summary>
        /// Opens its own connection for the insert, so the log row is written even when the failed
        /// routine's payroll transaction was rolled back.
        /// </summary>
        private void SaveSyncLogException(SyncLogException syncLogException, string connectionString)
        {
            var insert = new StringBuilder();
            insert.AppendLine("INSERT INTO dbo.WF_SyncLogException");
            insert.AppendLine("    (RequestTypeCode, RequestId, Exception, CreationDate)");
            insert.AppendLine("VALUES");
            insert.AppendLine("    (@RequestTypeCode, @RequestId, @Exception, @CreationDate)");

            using (IDbConnection connection = new SqlConnection(connectionString))
            {
                connection.Execute(insert.ToString(), syncLogException);
            }
        }

        /// <summary>
        /// For an approved new-job request, ensures that payroll has a position with the request's
        /// Name and a budget row pairing that position with the request's section.
        /// </summary>
        private void SaveNewJobRequest(string connectionString, string payrollConnectionString, byte mainType, long requestId)
        {
            // Negation and other main types are not synced for new jobs.
            if (mainType != (int)MainTypes.Approval) return;

            StringBuilder selectQuery = new StringBuilder();
            selectQuery.AppendLine($" SELECT WF_MasterRequests.MasterRequestCode,LevelCode,Name,Arabic_Name,SectionCode,EmployeeGradeCode ");
            selectQuery.AppendLine($" FROM dbo.WF_MasterRequests   ");
            selectQuery.AppendLine($" inner join WF_NewJobRequest on WF_newJobRequest.MasterRequestCode=WF_MasterRequests.MasterRequestCode ");
            // Pending means the department approved it, MainType is 0, it isn't synced yet, it
            // isn't cancelled and it has no cancel request.
            selectQuery.AppendLine($"  where  DepartmentApproval=1  and MainType=0 and WF_MasterRequests.IsSynced=0 and  (Canceled is null or Canceled=0)");
            selectQuery.AppendLine($"  and CancelRequestNumber is null and WF_MasterRequests.RequestTypeCode={(int)RequestTypeIds.NewJobRequest} ");

            // A positive requestId narrows the batch to that one master request; 0 syncs every
            // pending new-job request.
            if (requestId > 0)
            {
                selectQuery.AppendLine($" and WF_MasterRequests.MasterRequestCode={requestId} ");
            }

            var requests = DapperDataLayer.Query<NewJobRequestModel>(connectionString, selectQuery.ToString(), null).ToList();

            // With nothing pending, the method returns before opening any payroll connection.
            if (requests.Count == 0) return;

            StringBuilder insertQuery = new StringBuilder();

            foreach (var request in requests)
            {
                // The affected rows; they decide whether the transaction commits.
                var results = 0;
                // The payroll connection opened inside this scope enlists in its transaction; if
                // the scope is disposed without Complete, both the position and the budget inserts
                // roll back.
                using (var scope = new TransactionScope(TransactionScopeOption.Required))
                {
                    using (IDbConnection connection = new SqlConnection(payrollConnectionString))
                    {
                        // A position is matched by Name only. If one already exists, no position
                        // row is inserted and request.PositionCode takes the existing code.
                        request.PositionCode = connection.Query<string>(" SELECT PositionCode from dbo.Positions where [Name]=@Name ", new { Name = request.Name }).FirstOrDefault();
                        // The new code is the largest numeric PositionCode plus one: with 41 as
                        // the current maximum, the request gets "42".
                        if (request.PositionCode == null)
                        {
                            var maxPositionCode = connection.Query<int>($"SELECT  max(convert(int, PositionCode)) from dbo.Positions ").FirstOrDefault();
                            maxPositionCode++;
                            request.PositionCode = maxPositionCode.ToString();
                            // MDT is stamped in UTC here and for the budget row, whereas the other
                            // routines use local time.
                            request.MDT = DateTime.UtcNow;
                            insertQuery.Clear();
                            insertQuery.AppendLine(@" INSERT INTO dbo.Positions ");
                            insertQuery.AppendLine(@" (PositionCode,Name,Arabic_Name,LevelCode,GradeCode,MDT) ");
                            insertQuery.AppendLine(@" VALUES(@PositionCode,@Name,@Arabic_Name,@LevelCode,@EmployeeGradeCode,@MDT) ");

                            results = connection.Execute(insertQuery.ToString(), request);
                        }

                        // Without a SectionCode, only the position step runs and no budget row is
                        // considered.
                        if (!string.IsNullOrEmpty(request.SectionCode))
                        {
                            // The budget row is inserted only when the (PositionCode, SectionCode)
                            // pair isn't already present.
                            if (connection.Query<int>(" SELECT PositionCode from dbo.Budget where [PositionCode]=@PositionCode and SectionCode=@SectionCode  ", new { PositionCode = request.PositionCode, SectionCode = request.SectionCode ?? "0" }).Count() == 0)
                            {
                                var insertBudgetQuery = @"INSERT INTO dbo.Budget (PositionCode, SectionCode, MDT) VALUES (@PositionCode, @SectionCode, @MDT)";
                                var budgetParameters = new
                                {
                                    PositionCode = request.PositionCode,
                                    SectionCode = request.SectionCode,
                                    MDT = DateTime.UtcNow
                                };
                                results += connection.Execute(insertBudgetQuery, budgetParameters);
                            }
                        }
                    }
                    // If the position already existed and the budget row was already there, or no
                    // section was given, results stays 0. The request is then not committed and
                    // stays unsynced, so a later run selects it again.
                    if (results != 0)
                    {
                        scope.Complete();
                    }
                    else
                    {
                        // continue leaves the using block, which disposes the scope uncommitted
                        // and skips the IsSynced update.
                        continue;
                    }
                }

                // Runs after the payroll scope has committed and outside it, on the workflow
                // connection.
                UpdateMasterRequestIsSync(connectionString, request.MasterRequestCode);
            }
        }
        /// <summary>
        /// Rehires an employee from an approved request in three steps. It keeps the old hiring,
        /// resignation and contract data in a new Rehire row, deletes the employee's resignation
        /// reasons, and updates Employees with the new contract and a reset resignation state.
        /// </summary>
        private void SaveRehireEmployeeRequest(string connectionString, string payrollConnectionString, byte mainType, long requestId)
        {
            // Negation and other main types are not synced for rehire requests.
            if (mainType != (int)MainTypes.Approval) return;

            var selectQuery = new StringBuilder();
            selectQuery.AppendLine($" SELECT WF_RehireEmployeeRequest.MasterRequestCode,EmployeeCode,ContractCode,HiringDate, ");
            selectQuery.AppendLine($" ContractDate,ContractExpiryDate,Notes");
            selectQuery.AppendLine($" FROM dbo.WF_MasterRequests  ");
            selectQuery.AppendLine($"  inner join WF_RehireEmployeeRequest on WF_RehireEmployeeRequest.MasterRequestCode=WF_MasterRequests.MasterRequestCode  ");
            selectQuery.AppendLine($"  where  DepartmentApproval=1  and MainType=0 and WF_MasterRequests.IsSynced=0 and  (Canceled is null or Canceled=0)");
            selectQuery.AppendLine($"  and CancelRequestNumber is null and WF_MasterRequests.RequestTypeCode={(int)RequestTypeIds.RehireEmployeeRequest} ");

            if (requestId > 0)
            {
                selectQuery.AppendLine($" and WF_MasterRequests.MasterRequestCode={requestId} ");
            }

            // With nothing pending, the method returns before any payroll work.
            var requests = DapperDataLayer.Query<RehireEmployeeRequestModel>(connectionString, selectQuery.ToString(), null).ToList();
            if (requests.Count == 0) return;
            // The two builders are reused for every request and cleared before each use.
            var insert = new StringBuilder();
            var updateEmployee = new StringBuilder();
            foreach (var request in requests)
            {
                var results = 0;
                using (var scope = new TransactionScope(TransactionScopeOption.Required))
                {
                    using (IDbConnection connection = new SqlConnection(payrollConnectionString))
                    {
                        // Hijri forms of both contract dates are computed first because the
                        // Employees update binds them.
                        request.ContractDateHijri = SharedKernel.Global.Helper.DateUtilities.ConvertDateToHijri(request.ContractDate);
                        request.ContractExpiryDateHijri = SharedKernel.Global.Helper.DateUtilities.ConvertDateToHijri(request.ContractExpiryDate);

                        // The aliases map the current Employees columns onto the Old* properties
                        // of RehireModel, so the Rehire row records what is about to be
                        // overwritten.
                        var rehireModel = connection.Query<RehireModel>("SELECT EmployeeCode,HiringDate OldHiringDate,ResignationDate OldResignationDate ,ResignationCode OldResignationCode,ResignationComment OldResignationComment ,ContractDate OldContractDate,ContractExpireDate OldContractExpireDate FROM dbo.Employees  where  EmployeeCode=@EmployeeCode  ", new { EmployeeCode = request.EmployeeCode }).FirstOrDefault();
                        // isnull makes an empty Rehire table start at 1; with 17 as the current
                        // maximum, the new row gets Serial 18.
                        var serial = connection.Query<int>($"SELECT  isnull(Max(Serial),0) from dbo.Rehire ").FirstOrDefault();
                        rehireModel.Serial = serial + 1;
                        rehireModel.AddDate = DateTime.Now;
                        rehireModel.NewHiringDate = request.HiringDate;
                        rehireModel.NewContractDate = request.ContractDate;
                        rehireModel.NewContractExpireDate = request.ContractExpiryDate;
                        rehireModel.RehireReason = request.Notes;
                        rehireModel.MDT = DateTime.Now;
                        insert.Clear();
                        insert.AppendLine("INSERT INTO dbo.Rehire");
                        insert.AppendLine("    (Serial, EmployeeCode, AddDate, OldHiringDate, OldResignationDate,");
                        insert.AppendLine("     OldContractDate, OldContractExpireDate, OldResignationCode, OldResignationComment,");
                        insert.AppendLine("     NewHiringDate, NewContractDate, NewContractExpireDate, RehireReason, MDT)");
                        insert.AppendLine("VALUES");
                        insert.AppendLine("    (@Serial, @EmployeeCode, @AddDate, @OldHiringDate, @OldResignationDate,");
                        insert.AppendLine("     @OldContractDate, @OldContractExpireDate, @OldResignationCode, @OldResignationComment,");
                        insert.Append("     @NewHiringDate, @NewContractDate, @NewContractExpireDate, @RehireReason, @MDT)");
                        results = connection.Execute(insert.ToString(), rehireModel);
                        // Deleted reason rows add to the count, so the commit decision includes
                        // them alongside the insert and the update.
                        results += connection.Execute(" Delete EmployeeResignationReasons where EmployeeCode=@EmployeeCode ", new { EmployeeCode = request.EmployeeCode });
                        updateEmployee.Clear();
                        updateEmployee.AppendLine("UPDATE dbo.Employees");
                        updateEmployee.AppendLine("SET HiringDate  = @HiringDate ,");
                        updateEmployee.AppendLine("    ContractCode = @ContractCode,");
                        updateEmployee.AppendLine("    ContractDate = @ContractDate,");
                        updateEmployee.AppendLine("    ContractExpireDate  = @ContractExpireDate,");
                        updateEmployee.AppendLine("    ContractDateHijri = @ContractDateHijri,");
                        updateEmployee.AppendLine("    ContractExpireDateHijri = @ContractExpireDateHijri,");
                        // The resignation fields are overwritten with fixed values, and Active and
                        // New are set to 1, which reverses the employee's resignation state.
                        updateEmployee.AppendLine("    ResignationCode  = 0 ,");
                        updateEmployee.AppendLine("    ResignationDate  = '12/12/2112' ,");
                        updateEmployee.AppendLine("    ResignationComment   = ''  ,");
                        updateEmployee.AppendLine("    Active    = 1  ,");
                        updateEmployee.AppendLine("    New     = 1  ,");
                        updateEmployee.AppendLine("    MDT = @MDT");
                        updateEmployee.AppendLine("WHERE EmployeeCode = @EmployeeCode");

                        var employee = new
                        {
                            EmployeeCode = request.EmployeeCode,
                            HiringDate = request.HiringDate,
                            ContractCode = request.ContractCode,
                            ContractDate = request.ContractDate,
                            ContractExpireDate = request.ContractExpiryDate,
                            ContractDateHijri = request.ContractDateHijri,
                            ContractExpireDateHijri = request.ContractExpiryDateHijri,
                            MDT = rehireModel.MDT
                        };
                        results += connection.Execute(updateEmployee.ToString(), employee);
                    }
                    // Any nonzero total commits the insert, the delete and the update together;
                    // otherwise all three roll back and the request stays unsynced.
                    if (results != 0)
                    {
                        scope.Complete();
                    }
                    else
                    {
                        continue;
                    }
                }
                // Reached only after a commit; marks the request synced on the workflow database.
                UpdateMasterRequestIsSync(connectionString, request.MasterRequestCode);
            }
        }

        /// <summary>
        /// Renews an employee's contract from an approved request. It records the old and new
        /// contract in a ContractsRenewal row, then moves Employees to the new contract.
        /// </summary>
        private void SaveRenewContractRequest(string connectionString, string payrollConnectionString, byte mainType, long requestId)
        {
            if (mainType != (int)MainTypes.Approval) return;

            // Convert.ToBoolean accepts "True"/"False" in any case and gives false for a missing
            // key (null). Any other text, such as "1", throws, and the exception is logged by
            // SyncRequestWithPayRoll.
            bool isTransferContractAfterDocumented = Convert.ToBoolean(
                DapperDataLayer.Query<string>(connectionString,
                "Select ConfigValue from ConfigParameter " +
                " where ConfigKey ='WF_TransferContractAfterDocumented'", null).FirstOrDefault());
            var selectQuery = new StringBuilder();
            selectQuery.AppendLine($" SELECT WF_RenewContractRequests.MasterRequestCode,EmployeeCode,ContractCode, ");
            selectQuery.AppendLine($" ContractFromDate,ContractToDate ");
            selectQuery.AppendLine($" FROM dbo.WF_MasterRequests  ");
            selectQuery.AppendLine($"  inner join WF_RenewContractRequests on WF_RenewContractRequests.MasterRequestCode=WF_MasterRequests.MasterRequestCode  ");
            selectQuery.AppendLine($"  where  DepartmentApproval=1  and MainType=0 and WF_MasterRequests.IsSynced=0 and  (Canceled is null or Canceled=0)");
            selectQuery.AppendLine($"  and CancelRequestNumber is null and WF_MasterRequests.RequestTypeCode={(int)RequestTypeIds.RenewContractRequest} ");

            if (requestId > 0)
            {
                selectQuery.AppendLine($" and WF_MasterRequests.MasterRequestCode={requestId} ");
            }
            // With the setting on, only documented requests are synced; the flag is also stored as
            // DocumentationDone on the renewal row.
            if (isTransferContractAfterDocumented)
            {
                selectQuery.AppendLine($" and WF_RenewContractRequests.IsDocumented=1");
            }

            var requests = DapperDataLayer.Query<RenewContractRequestModel>(connectionString, selectQuery.ToString(), null).ToList();
            if (requests.Count == 0) return;
            var insert = new StringBuilder();
            foreach (var request in requests)
            {
                var results = 0;
                using (var scope = new TransactionScope(TransactionScopeOption.Required))
                {
                    using (IDbConnection connection = new SqlConnection(payrollConnectionString))
                    {
                        // A missing date leaves its Hijri field at its default value, and that
                        // value is written to Employees.
                        if (request.ContractFromDate != null)
                            request.ContractFromDateHijri = SharedKernel.Global.Helper.DateUtilities.ConvertDateToHijri(request.ContractFromDate.GetValueOrDefault());
                        if (request.ContractToDate != null)
                            request.ContractToDateHijri = SharedKernel.Global.Helper.DateUtilities.ConvertDateToHijri(request.ContractToDate.GetValueOrDefault());
                        request.MDT = DateTime.Now;
                        // The aliases load the employee's current contract into the *Old
                        // properties; ContractCode keeps the old code.
                        var contractModel = connection.Query<ContractDataModel>("SELECT EmployeeCode,ContractCode,ContractDate ContractFromDateOld,ContractExpireDate ContractToDateOld FROM dbo.Employees  where  EmployeeCode=@EmployeeCode  ", new { EmployeeCode = request.EmployeeCode }).FirstOrDefault();
                        var serial = connection.Query<int>($"SELECT  isnull(Max(Serial),0) from dbo.ContractsRenewal ").FirstOrDefault();
                        // Serial is the current maximum plus one, starting at 1 on an empty table.
                        contractModel.Serial = serial + 1;
                        contractModel.ContractCodeNew = request.ContractCode;
                        contractModel.ContractDateNew = request.ContractFromDate;
                        contractModel.ContractExpireDateNew = request.ContractToDate;
                        contractModel.DocumentationDone = isTransferContractAfterDocumented;
                        insert.Clear();
                        insert.AppendLine("INSERT INTO dbo.ContractsRenewal");
                        insert.AppendLine("    (Serial, EmployeeCode, ContractCodeOld, ContractDateOld, ContractExpireDateOld,");
                        insert.AppendLine("     ContractCodeNew, ContractDateNew, ContractExpireDateNew,MDT,DocumentationDone)");
                        insert.AppendLine("VALUES");
                        // @ContractCode binds contractModel.ContractCode, the code read from
                        // Employees, which fills ContractCodeOld.
                        insert.AppendLine("    (@Serial, @EmployeeCode, @ContractCode, @ContractFromDateOld, @ContractToDateOld,");
                        insert.Append("     @ContractCodeNew, @ContractDateNew, @ContractExpireDateNew,@MDT,@DocumentationDone)");
                        results = connection.Execute(insert.ToString(), contractModel);
                        var updateEmployee = new StringBuilder();
                        updateEmployee.AppendLine("UPDATE dbo.Employees");
                        updateEmployee.AppendLine("SET ContractCode = @ContractCode,");
                        updateEmployee.AppendLine("    ContractDate = @ContractDate,");
                        updateEmployee.AppendLine("    ContractExpireDate = @ContractExpireDate,");
                        updateEmployee.AppendLine("    ContractDateHijri = @ContractDateHijri,");
                        updateEmployee.AppendLine("    ContractExpireDateHijri = @ContractExpireDateHijri,");
                        updateEmployee.AppendLine("    MDT = @MDT");
                        updateEmployee.AppendLine("WHERE EmployeeCode = @EmployeeCode");

                        var employee = new
                        {
                            EmployeeCode = request.EmployeeCode,
                            ContractCode = request.ContractCode,
                            ContractDate = request.ContractFromDate,
                            ContractExpireDate = request.ContractToDate,
                            ContractDateHijri = request.ContractFromDateHijri,
                            ContractExpireDateHijri = request.ContractToDateHijri,
                            MDT = request.MDT,
                        };
                        
                        // The update's affected-row count is not added to results, so the commit
                        // decision rests on the ContractsRenewal insert alone.
                        connection.Execute(updateEmployee.ToString(), employee);
                    }
                    // If the insert affected no rows, the Employees update rolls back with it and
                    // the request stays unsynced.
                    if (results != 0)
                    {
                        scope.Complete();
                    }
                    else
                    {
                        continue;
                    }
                }
                // Reached only after a commit; marks the request synced on the workflow database.
                UpdateMasterRequestIsSync(connectionString, request.MasterRequestCode);
            }
        }

        /// <summary>
        /// Adds the budget row (PositionCode, SectionCode) of the given budget request unless
        /// payroll already holds that pair, as SaveNewJobRequest's budget step does.
        /// </summary>
        private void SaveBudgetRequest(long requestId, string connectionString, string payrollConnectionString)
        {
            // The delegate returns 0 when the pair already exists. If a master request's rows are
            // all existing pairs, SaveMasterRequests commits nothing and leaves the request
            // unsynced, so later runs select it again.
            SaveMasterRequests<BudgetRequestModel>(connectionString, payrollConnectionString, (byte)MainTypes.Approval, requestId,
                RequestTypeIds.BudgetRequest, "WF_BudgetRequest", "PositionCode,SectionCode",
                (connection, request) => connection.Query<string>(" SELECT PositionCode from dbo.Budget where PositionCode=@PositionCode and SectionCode=@SectionCode ", request).Any()
                    ? 0
                    : connection.Execute("INSERT INTO dbo.Budget (PositionCode, SectionCode, MDT) VALUES (@PositionCode, @SectionCode, @MDT)", request));
        }

        /// <summary>
        /// Removes the budget row that the given budget request added, whatever its IsSynced.
        /// </summary>
        private void CancelBudgetRequest(long requestId, string connectionString, string payrollConnectionString)
        {
            // The detail rows are read by MasterRequestCode alone, with none of the approval or
            // IsSynced filters used for syncing.
            var budgets = DapperDataLayer.Query<BudgetRequestModel>(connectionString,
                " SELECT MasterRequestCode,PositionCode,SectionCode FROM dbo.WF_BudgetRequest where MasterRequestCode=@MasterRequestCode ",
                new { MasterRequestCode = requestId }).ToList();
            foreach (var budget in budgets)
            {
                // Each delete runs on its own with no transaction scope, and IsSynced is left
                // unchanged; a pair with no budget row deletes nothing and raises no error.
                DapperDataLayer.Execute(payrollConnectionString, " Delete from dbo.Budget where PositionCode=@PositionCode and SectionCode=@SectionCode ", budget);
            }
        }

        /// <summary>
        /// Sets the back-to-work date on the payroll vacation request that the branch vacation
        /// request became.
        /// </summary>
        private void SaveBackToWorkRequest(string connectionString, string payrollConnectionString, byte mainType, long requestId)
        {
            // Payroll vacation requests are found by WebLinkSerial equal to the workflow
            // VacationRequestId. When no payroll row matches, the update affects 0 rows, nothing
            // commits and the request stays unsynced.
            SaveMasterRequests<BackToWorkRequestModel>(connectionString, payrollConnectionString, mainType, requestId,
                RequestTypeIds.BackToWork, "WF_BackToWorkRequest", "EmployeeCode,VacationRequestId,BackToWorkDate",
                (connection, request) => connection.Execute("update dbo.VacationRequest set BackToWorkDate=@BackToWorkDate where WebLinkSerial=@VacationRequestId", request));
        }

        private void SaveSocialCareRequest(string connectionString, string payrollConnectionString, byte mainType, long requestId)
        {
            // Social care amounts become payroll transactions labelled "Web SocialCareRequest".
            SaveTransactionRequests(connectionString, payrollConnectionString, mainType, requestId, RequestTypeIds.SocialCare, "WF_SocialCareRequest", "Web SocialCareRequest");
        }

        private void SaveAssignmentRequest(string connectionString, string payrollConnectionString, byte mainType, long requestId)
        {
            SaveMasterRequests<AssignmentRequestModel>(connectionString, payrollConnectionString, mainType, requestId,
                RequestTypeIds.Assignment, "WF_AssignmentRequest", "EmployeeCode,PositionCode,SectionCode,FromDate,ToDate",
                (connection, request) =>
                {
                    // The serial is taken on the same payroll connection inside the scope, before
                    // the row that binds request.Serial is written.
                    request.Serial = NextSerial(connection, "Assignments");
                    return InsertRow(connection, "Assignments", "Serial, EmployeeCode, PositionCode, SectionCode, FromDate, ToDate, MDT", request);
                });
        }

        /// <summary>
        /// The transfer row keeps the employee's old codes, read from payroll Employees before the
        /// employee is moved to the new ones in the same transaction.
        /// </summary>
        private void SaveTransferRequest(string connectionString, string payrollConnectionString, byte mainType, long requestId)
        {
            SaveMasterRequests<TransferRequestModel>(connectionString, payrollConnectionString, mainType, requestId,
                RequestTypeIds.Transfer, "WF_TransferRequest", "EmployeeCode,LocationCode,DivisionCode,DepartmentCode,SectionCode,TransferDate",
                (connection, request) =>
                {
                    // The serial is assigned before the insert because the SELECT below binds
                    // @Serial.
                    request.Serial = NextSerial(connection, "Transfers");
                    // The SELECT takes the old Location, Division, Department and Section codes
                    // from the employee's current Employees row and pairs them with the requested
                    // new codes.
                    var results = InsertRow(connection, "Transfers",
                        "Serial, EmployeeCode, LocationCodeOld, LocationCodeNew, DivisionCodeOld, DivisionCodeNew, DepartmentCodeOld, DepartmentCodeNew, SectionCodeOld, SectionCodeNew, TransferDate, MDT", request,
                        " SELECT @Serial, EmployeeCode, LocationCode, @LocationCode, DivisionCode, @DivisionCode, DepartmentCode, @DepartmentCode, SectionCode, @SectionCode, @TransferDate, @MDT FROM dbo.Employees where EmployeeCode=@EmployeeCode ");
                    // The Employees update has to come after the insert; in the other order the
                    // row would record the new codes as the old ones. The two counts are summed
                    // for the commit decision.
                    return results + connection.Execute("UPDATE dbo.Employees SET LocationCode=@LocationCode, DivisionCode=@DivisionCode, DepartmentCode=@DepartmentCode, SectionCode=@SectionCode, MDT=@MDT WHERE EmployeeCode=@EmployeeCode", request);
                });
        }

        private void SaveMonthlyEffectsRequest(string connectionString, string payrollConnectionString, byte mainType, long requestId)
        {
            // Monthly effects become payroll transactions labelled "Web MonthlyEffectsRequest".
            SaveTransactionRequests(connectionString, payrollConnectionString, mainType, requestId, RequestTypeIds.MonthlyEffects, "WF_MonthlyEffectsRequest", "Web MonthlyEffectsRequest");
        }

        private void SaveTimeSheetRequest(string connectionString, string payrollConnectionString, byte mainType, long requestId)
        {
            SaveMasterRequests<TimeSheetRequestModel>(connectionString, payrollConnectionString, mainType, requestId,
                RequestTypeIds.TimeSheet, "WF_TimeSheetRequest", "EmployeeCode,PYear,Period,WorkDays,AbsenceDays",
                (connection, request) =>
                {
                    request.Serial = NextSerial(connection, "TimeSheets");
                    // The serial is taken on the same payroll connection inside the scope, before
                    // the row that binds request.Serial is written.
                    return InsertRow(connection, "TimeSheets", "Serial, EmployeeCode, PYear, Period, WorkDays, AbsenceDays, MDT", request);
                });
        }

        private void SaveBonusRequestRequest(string connectionString, string payrollConnectionString, byte mainType, long requestId)
        {
            // Bonus detail rows become payroll transactions labelled "Web BonusRequest".
            SaveTransactionRequests(connectionString, payrollConnectionString, mainType, requestId, RequestTypeIds.BonusRequestRequest, "WF_BonusRequest", "Web BonusRequest");
        }

        /// <summary>
        /// Bonus requests whose rows were made from an appraisal.
        /// </summary>
        private void SaveBonusRequestRequestFromAppraisal(string connectionString, string payrollConnectionString, byte mainType, long requestId)
        {
            // It uses the same request type as the bonus routine but a different detail table and
            // AddBy label, so payroll rows can be told apart by source.
            SaveTransactionRequests(connectionString, payrollConnectionString, mainType, requestId, RequestTypeIds.BonusRequestRequest, "WF_BonusRequestAppraisal", "Web BonusRequestAppraisal");
        }

        /// <summary>
        /// Changes each of the employee's data that the request gives; the others keep their value.
        /// </summary>
        private void SaveChangeEmployeeDataRequest(string connectionString, string payrollConnectionString, byte mainType, long requestId)
        {
            // isnull keeps the stored value for each field the request leaves null. If Mobile is
            // null and Email is given, only Email and MDT change.
            SaveMasterRequests<ChangeEmployeeDataRequestModel>(connectionString, payrollConnectionString, mainType, requestId,
                RequestTypeIds.ChangeEmployeeDataRequest, "WF_ChangeEmployeeDataRequest", "EmployeeCode,Mobile,Email,CurrentAddress,MaritalCode",
                (connection, request) => connection.Execute("UPDATE dbo.Employees SET Mobile=isnull(@Mobile, Mobile), Email=isnull(@Email, Email), " +
                    "CurrentAddress=isnull(@CurrentAddress, CurrentAddress), MaritalCode=isnull(@MaritalCode, MaritalCode), MDT=@MDT WHERE EmployeeCode=@EmployeeCode", request));
        }

        /// <summary>
        /// Adds one payroll transaction a detail row, into WebTransactions or Transactions by
        /// ConfigParameter SyncUsedWebTransaction (missing or unreadable: WebTransactions).
        /// </summary>
        private void SaveTransactionRequests(string connectionString, string payrollConnectionString, byte mainType, long requestId,
            RequestTypeIds requestType, string detailTable, string addBy)
        {
            // Starts as true so that a failed or missing config read still selects
            // WebTransactions.
            var isWebTransaction = true;
            try
            {
                var configValue = DapperDataLayer.Query<string>(connectionString, " Select ConfigValue from ConfigParameter where configkey=@ConfigKey ",
                    new { ConfigKey = Convert.ToString(ConfigParametersKeys.SyncUsedWebTransaction) }).FirstOrDefault();
                // A null value gives true; "True" or "False" is parsed; any other text throws and
                // is swallowed below, so the value stays true.
                isWebTransaction = configValue == null || Convert.ToBoolean(configValue);
            }
            catch (Exception)
            {}

            // Each detail row maps to one TransactionsModel. WebLinkSerial carries the
            // MasterRequestCode so the payroll row points back to its workflow request, and AddBy
            // names the source.
            SaveMasterRequests<TransactionRequestModel>(connectionString, payrollConnectionString, mainType, requestId,
                requestType, detailTable, "EmployeeCode,BandCode,Amount,PYear,Period",
                (connection, request) => InsertTransaction(connection, new TransactionsModel
                {
                    EmployeeCode = request.EmployeeCode,
                    BandCode = request.BandCode,
                    Amount = request.Amount,
                    PYear = request.PYear,
                    Period = request.Period,
                    WebLinkSerial = request.MasterRequestCode,
                    AddBy = addBy,
                    MDT = request.MDT
                }, isWebTransaction));
        }

        /// <summary>
        /// The steps the master-request routines share, as SaveRenewContractRequest does them: the
        /// approved, unsynced, uncancelled master requests of one kind with their detail rows; per
        /// master request one payroll scope in which save writes each detail row; a commit when
        /// rows changed, else the request stays unsynced; then the master request is marked
        /// synced. Only Approval is handled.
        /// </summary>
        private void SaveMasterRequests<T>(string connectionString, string payrollConnectionString, byte mainType, long requestId,
            RequestTypeIds requestType, string detailTable, string detailColumns, Func<IDbConnection, T, int> save) where T : MasterRequestModel
        {
            // Negation and other main types return here for every routine built on this method.
            if (mainType != (int)MainTypes.Approval) return;

            var selectQuery = new StringBuilder();
            // detailTable and detailColumns are spliced into the SQL text and have to be
            // identifiers whose columns map to T's properties. The filter values are bound as
            // parameters instead.
            selectQuery.AppendLine($" SELECT {detailTable}.MasterRequestCode,{detailColumns} ");
            selectQuery.AppendLine($" FROM dbo.WF_MasterRequests  ");
            selectQuery.AppendLine($"  inner join {detailTable} on {detailTable}.MasterRequestCode=WF_MasterRequests.MasterRequestCode  ");
            selectQuery.AppendLine($"  where  DepartmentApproval=1  and MainType=0 and WF_MasterRequests.IsSynced=0 and  (Canceled is null or Canceled=0)");
            selectQuery.AppendLine($"  and CancelRequestNumber is null and WF_MasterRequests.RequestTypeCode=@RequestTypeCode ");

            // MasterRequestCode is always passed to the query but filters only when requestId is
            // positive; 0 selects every pending request of the type.
            if (requestId > 0)
            {
                selectQuery.AppendLine($" and WF_MasterRequests.MasterRequestCode=@MasterRequestCode ");
            }

            var requests = DapperDataLayer.Query<T>(connectionString, selectQuery.ToString(),
                new { RequestTypeCode = (int)requestType, MasterRequestCode = requestId }).ToList();

            // A master request with several detail rows gets one scope. If its three rows return
            // 1, 0 and 1, results is 2 and all of them commit together.
            foreach (var masterRequest in requests.GroupBy(r => r.MasterRequestCode))
            {
                var results = 0;
                using (var scope = new TransactionScope(TransactionScopeOption.Required))
                {
                    using (IDbConnection connection = new SqlConnection(payrollConnectionString))
                    {
                        foreach (var request in masterRequest)
                        {
                            // MDT is stamped in local time just before each row is saved, so save
                            // delegates can bind @MDT.
                            request.MDT = DateTime.Now;
                            // The payroll connection opened inside the scope enlists in its
                            // transaction, so every row of this master request commits or rolls
                            // back together.
                            results += save(connection, request);
                        }
                    }
                    if (results != 0)
                    {
                        scope.Complete();
                    }
                    else
                    {
                        // A total of 0 disposes the scope uncommitted and skips the IsSynced
                        // update, so the request is retried on a later run.
                        continue;
                    }
                }
                // Key is the MasterRequestCode shared by the group; it is marked synced after the
                // payroll commit and outside that transaction.
                UpdateMasterRequestIsSync(connectionString, masterRequest.Key);
            }
        }

        /// <summary>
        /// Marks the master request synced, on the workflow connection.
        /// </summary>
        private static void UpdateMasterRequestIsSync(string connectionString, long masterRequestCode)
        {
            // Runs on the workflow connection; every synced request passes through here exactly
            // once per successful commit.
            DapperDataLayer.Execute(connectionString, "update WF_MasterRequests set IsSynced =1 where MasterRequestCode=@MasterRequestCode",
                new { MasterRequestCode = masterRequestCode });
        }
    }
}
