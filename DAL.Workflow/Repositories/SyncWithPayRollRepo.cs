/*
 * Copies workflow requests that were approved in a branch database into the payroll database, then
 * flags them as synced in the branch. Each sync reads department-approved rows with IsSynced=0
 * from a branch table and skips any whose link key already exists in payroll. It inserts the rest
 * with a Serial one past the payroll maximum inside a TransactionScope, then sets IsSynced=1 on
 * the branch row. Permissions and vacations have their own code paths, which also read branch
 * ConfigParameter flags; most other request kinds pass table and column strings to the shared
 * SyncOwnTableRequestWithPayRoll. Later HR approvals reach payroll through
 * SyncFinalRequestWithPayRoll, and vacations also copy their signature rows and may add or delete
 * a payroll transaction row.
 */
using Dapper;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Enums;
using DAL.Workflow.IRepositories;
using DAL.Workflow.Models;
using DALTATO.Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Transactions;

namespace DAL.Workflow.Repositories
{
    public partial class SyncWithPayRollRepo: ISyncWithPayRollRepo, IDisposable
    {
        private WorkflowContext _context;




        /// <summary>
        /// Entry point for permission requests. A permissionRequestId of zero or less syncs every
        /// pending approval row, and a positive id limits the query to that one request. Negation
        /// calls go to the cancel path and return. The approval query below therefore runs only for
        /// other main types, and it always selects MainType=0 rows whichever non-negation value was
        /// passed.
        /// </summary>
        public void SyncPermissionRequestWithPayRoll(string branchConnectionString, string payrollConnectionString,byte mainType, long permissionRequestId)
        {

            // The flag is looked up using the enum member's name as the config key. With no
            // matching row, FirstOrDefault yields null and Convert.ToBoolean on a null string
            // gives false, so the permission is treated as not needing approval and is
            // auto-approved below. A stored value other than True or False text, such as "1",
            // makes Convert.ToBoolean throw a FormatException before anything is synced.
            string sqlText = " Select ConfigValue from ConfigParameter where configkey='" +
                                  Convert.ToString(ConfigParametersKeys.SyncPermissionNeedApprove) + "'";
            var permissionNeedApprove = Convert.ToBoolean(DapperDataLayer.Query<string>(branchConnectionString, sqlText, null).FirstOrDefault());

            if (mainType == (int)MainTypes.Negation)
            {
                this.SyncCancelPermissionRequestWithPayRoll(branchConnectionString, payrollConnectionString, permissionNeedApprove, permissionRequestId);
                return;
            }

            StringBuilder mSql = new StringBuilder();
            mSql.AppendLine(" SELECT PermissionRequestId ,EmployeeId ,AddBy ,AddDate ,DepartmentApproval ,HRApproval ,HRApprovalUserId ,HRApprovalDate ");
            mSql.AppendLine(" ,HRApprovalComment ,MainType ,Status ,CancelRequestNumber ,AddDateHijri ,HRApprovalDateHijri ,TrackCode ");
            mSql.AppendLine(" ,isnull(Reason,'') Reason ,PermissionsDate ,TimeFrom ,TimeTo ,TotalMinutes ,TotalMinutesActual ,LastChangeBy ");
            mSql.AppendLine(" ,ChangeDate ,ComeLateOrOutEarly ,TimePermissionCode ,Closed ,EquivalentDate ,CurrentBalance ,NewBalance ,PermissionsDateHijri ");
             mSql.AppendLine(" ,PYear ,Period,InsteadTimeSignCode,PartShiftNo  ");
            mSql.AppendLine(" FROM dbo.WF_PermissionRequest  ");
            // Takes only rows the department approved, not yet synced, not closed and not tied to
            // a cancel request. Closed and CancelRequestNumber count as open when they are null or
            // 0.
            mSql.AppendLine("  where  DepartmentApproval=1  and MainType=0 and IsSynced=0 and  (Closed is null or Closed=0) and  (CancelRequestNumber is null or CancelRequestNumber=0)");

            if (permissionRequestId>0)
            {
                mSql.AppendLine(string.Format(" and PermissionRequestId={0} ", permissionRequestId));
            }

            // When nothing is pending the method returns before opening any payroll connection.
            var queryResult = DapperDataLayer.Query<PermissionRequestModel>(branchConnectionString, mSql.ToString(), null).ToList();
            if (queryResult.Count == 0)
                return;

            // Maps each branch row onto the payroll model. The branch id becomes WebLinkSerial,
            // cast to int, and payroll uses it to find this row again. TimeFrom and TimeTo keep
            // the first five characters of their text form, so 08:30:00 becomes 08:30; a text
            // shorter than five characters would make Substring throw. Single quotes in Reason
            // become backticks, and Reason is never null here because the query wraps it in
            // isnull.
            var timePermissions = queryResult.Select(s =>
                new TimePermissionsModel
                {
                    WebLinkSerial = (int)s.PermissionRequestId,
                    EmployeeCode = s.EmployeeId,
                    PermissionsDate = s.PermissionsDate,
                    TimeFrom = s.TimeFrom.ToString().Substring(0,5),
                    TimeTo = s.TimeTo.ToString().Substring(0, 5),
                    TotalMinutes = s.TotalMinutes,
                    MainType = s.MainType,
                    Status = s.Status,
                    TotalMinutesActual = s.TotalMinutesActual,
                    CurrentBalance = s.CurrentBalance,
                    NewBalance = s.NewBalance,
                    PermissionsDateHijri = s.PermissionsDateHijri,
                    Approved1 = s.DepartmentApproval,
                    Approved2 = s.HRApproval,
                    Approved2Comment = s.HRApprovalComment,
                    Approved2Date = s.HRApprovalDate,
                    Closed = s.Closed,
                    ComeLateOrOutEarly = s.ComeLateOrOutEarly,
                    TimePermissionCode = s.TimePermissionCode,
                    Period = s.Period,
                    PYear = s.PYear,
                    ChangeDate = s.ChangeDate,
                    AddDate = s.AddDate,
                    Reason = s.Reason.Replace("'","`"),
                    InsteadOfTimeSignCode = s.InsteadTimeSignCode,
                    PartCode = s.PartShiftNo
                }).ToList();






            // Each permission gets its own scope, so its payroll insert commits or rolls back
            // apart from the others. The branch flag is written only after the scope has ended.
            foreach (var timePermission in timePermissions)
            {
                int result = 0;
                int mySerialCount = 0;
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required))
                {
                    using (IDbConnection connection = new SqlConnection(payrollConnectionString))
                    {


                        // Counts payroll rows already linked to this request. A rerun over the
                        // same branch row therefore skips the insert.
                        mySerialCount = connection.Query<int>("SELECT  MySerial from dbo.TimePermissions where WebLinkSerial=@WebLinkSerial ",
                                                new { WebLinkSerial = timePermission.WebLinkSerial }).Count();

                        if (mySerialCount == 0)
                        {

                               // When the branch config says permissions need no approval, the
                               // payroll row is written as HR-approved, with the current UTC date
                               // at midnight and a fixed comment. These replace the branch HR
                               // values mapped above.
                               if (!permissionNeedApprove)
                                    {
                                        timePermission.Approved2 = 1;
                                        timePermission.Approved2Comment = "Permission dont need to approve";
                                        timePermission.Approved2Date = DateTime.UtcNow.Date;
                                    }

                            // The next MySerial is the table maximum plus one, and isnull makes it
                            // 1 on an empty table. For example, a maximum of 41 yields 42.
                            var maxSerial = connection.Query<int>(
                                "SELECT  isnull(Max(MySerial),0) from dbo.TimePermissions ").FirstOrDefault();

                            timePermission.MySerial = maxSerial + 1;
                            timePermission.MDT = DateTime.Now;



                            var sql = new StringBuilder();
                            sql.AppendLine(" INSERT INTO dbo.TimePermissions ");
                            sql.AppendLine("  (MySerial ,EmployeeCode ,Reason ,PermissionsDate ,TimeFrom ,TimeTo ,TotalMinutes ,TotalMinutesActual ");
                            sql.AppendLine("       ,AddDate  ,ChangeDate ,MainType ,ComeLateOrOutEarly ,TimePermissionCode ,Closed ,EquivalentDate ");
                            sql.AppendLine("   ,Approved1 ,Approved1Date ,Approved1Comment ,Approved2 ,Approved2Date ,Approved2Comment ,Status");
                            sql.AppendLine("  ,CurrentBalance ,NewBalance ,PermissionsDateHijri ,PYear ,Period,InsteadOfTimeSignCode,PartCode,MDT,WebLinkSerial) ");
                            sql.AppendLine("VALUES");
                            sql.AppendLine("          (@MySerial, @EmployeeCode, @Reason, @PermissionsDate, @TimeFrom, @TimeTo, @TotalMinutes, @TotalMinutesActual,");
                            sql.Append("    @AddDate,  @ChangeDate, @MainType, @ComeLateOrOutEarly, @TimePermissionCode, @Closed, @EquivalentDate,  ");
                            sql.Append("     @Approved1,  @Approved1Date, @Approved1Comment, @Approved2,  @Approved2Date, @Approved2Comment, @Status, @CurrentBalance, ");
                            sql.Append("    @NewBalance, @PermissionsDateHijri, @PYear, @Period,@InsteadOfTimeSignCode,@PartCode,@MDT,@WebLinkSerial )  ");
                            // Dapper binds each @name to the model property of the same name. The
                            // result is the affected row count, which is 1 for a successful
                            // insert.
                            result = connection.Execute(sql.ToString(), timePermission);



                        }
                    }




                    // If a new permission's insert affected no rows, the scope is left without
                    // Complete, so it rolls back and continue skips the branch update. The row
                    // stays unsynced and is picked up again on the next run. When payroll already
                    // held the row, the scope completes with nothing written and the branch row is
                    // still flagged.
                    if (result == 0 && mySerialCount == 0)
                    {
                        continue;
                    }

                    scope.Complete();
                }

                // Runs against the branch database outside the scope, after the payroll commit.
                // WebLinkSerial holds the branch id here.
                DapperDataLayer.Execute(branchConnectionString, string.Format("update  WF_PermissionRequest set  IsSynced =1 where PermissionRequestId={0}",timePermission.WebLinkSerial));
            }





        }


        /// <summary>
        /// Handles cancel requests. Each department-approved, unsynced MainType=1 row removes from
        /// payroll the TimePermissions row whose WebLinkSerial equals its CancelRequestNumber,
        /// which is the id of the permission being cancelled. No scope wraps the delete, and the
        /// branch row's IsSynced is not changed here. Later runs therefore select the row again,
        /// and the delete then matches nothing.
        /// </summary>
        private void SyncCancelPermissionRequestWithPayRoll(string branchConnectionString, string payrollConnectionString, bool permissionNeedApprove, long permissionRequestId)
        {
            StringBuilder mSql = new StringBuilder();
            mSql.AppendLine(" SELECT PermissionRequestId ,EmployeeId ,CancelRequestNumber ");
            mSql.AppendLine(" FROM dbo.WF_PermissionRequest  ");
            mSql.AppendLine("  where  DepartmentApproval=1  and IsSynced=0  and MainType=1 ");

            if (permissionRequestId > 0)
            {
                mSql.AppendLine(string.Format(" and PermissionRequestId={0} ", permissionRequestId));
            }

            var queryResult = DapperDataLayer.Query<PermissionRequestModel>(branchConnectionString, mSql.ToString(), null).ToList();
            if (queryResult.Count == 0)
                return;

            foreach (var s in queryResult)
            {


                using (IDbConnection connection = new SqlConnection(payrollConnectionString))
                {


                    var mySerialCount = connection.Query<int>("SELECT  MySerial from dbo.TimePermissions where WebLinkSerial=@WebLinkSerial ",
                                            new { WebLinkSerial = s.CancelRequestNumber }).Count();

                    // The delete runs only when the existence query found a linked row, and it
                    // uses the same CancelRequestNumber as the link key.
                    if (mySerialCount > 0)
                    {
                        connection.Execute(" Delete  dbo.TimePermissions  where WebLinkSerial=@WebLinkSerial",
                            new { WebLinkSerial = s.CancelRequestNumber });

                    }
                }
            }


        }

        /// <summary>
        /// Only Approval is handled. With ConfigParameter WFOvertimeTable = "1" the requests live in
        /// WF_OverTimeRequest and go to payroll the same way as the Symphony ones.
        /// </summary>
        public void SyncOverTimeRequestWithPayRoll(string branchConnectionString, string payrollConnectionString, byte mainType, long overTimeRequestId)
        {
            // Any main type other than Approval returns without touching either database.
            if (mainType != (int)MainTypes.Approval) return;

            SyncOverTimeSymphonyRequestWithPayRoll(branchConnectionString, payrollConnectionString, overTimeRequestId, "WF_OverTimeRequest");
        }

        /// <summary>
        /// Sets the HR approval on the payroll overtime row (Serial = OverTimeRequestId). Only
        /// Approval is handled.
        /// </summary>
        public void SyncOverTimeFinalRequestWithPayRoll(string branchConnectionString, string payrollConnectionString, byte mainType, long overTimeRequestId)
        {
            if (mainType != (int)MainTypes.Approval) return;

            // Payroll overtime rows are matched on their Serial column, which must equal the
            // branch OverTimeRequestId. Compensation rows below are matched on WebLinkSerial
            // instead.
            SyncFinalRequestWithPayRoll(branchConnectionString, payrollConnectionString, overTimeRequestId, "WF_OverTimeRequest", "OverTimeRequestId", "OverTimeRequests", "Serial");
        }

        public void SyncFingerPrintRequestWithPayRoll(string branchConnectionString, string payrollConnectionString, long fingerPrintRequestId)
        {
            // The explicit VALUES list binds @TimeInText and @TimeOutText from the model. Payroll
            // TimeIn and TimeOut therefore receive those properties rather than the selected
            // TimeIn and TimeOut, while every other column binds by its own name.
            SyncOwnTableRequestWithPayRoll<FingerPrintRequestModel>(branchConnectionString, payrollConnectionString, fingerPrintRequestId,
                "WF_FingerPrintRequest", "FingerPrintRequestId", "EmployeeId as EmployeeCode, FingerPrintDate, TimeIn, TimeOut, Reason",
                "FingerPrintRequests", "Serial, EmployeeCode, FingerPrintDate, TimeIn, TimeOut, Reason, WebLinkSerial, MDT",
                "VALUES (@Serial, @EmployeeCode, @FingerPrintDate, @TimeInText, @TimeOutText, @Reason, @WebLinkSerial, @MDT)");
        }

        /// <summary>
        /// The payroll row arrives approved by the department and waits for the HR approval that
        /// SyncCompensationFinalRequestWithPayRoll sets.
        /// </summary>
        public void SyncCompensationRequestWithPayRoll(string branchConnectionString, string payrollConnectionString, long compensationRequestForADayOfRestId)
        {
            // The literals 1 and 0 in the VALUES list write Approved1 and Approved2 directly, so
            // no model property supplies them.
            SyncOwnTableRequestWithPayRoll<CompensationRequestModel>(branchConnectionString, payrollConnectionString, compensationRequestForADayOfRestId,
                "WF_CompensationRequestForADayOfRest", "CompensationRequestForADayOfRestId", "EmployeeId as EmployeeCode, DayOfRestDate, CompensationDate, Reason",
                "CompensationRequests", "Serial, EmployeeCode, DayOfRestDate, CompensationDate, Reason, Approved1, Approved2, WebLinkSerial, MDT",
                "VALUES (@Serial, @EmployeeCode, @DayOfRestDate, @CompensationDate, @Reason, 1, 0, @WebLinkSerial, @MDT)");
        }

        public void SyncCompensationFinalRequestWithPayRoll(string branchConnectionString, string payrollConnectionString, long compensationRequestForADayOfRestId)
        {
            // The final pass matches payroll CompensationRequests on WebLinkSerial, the column the
            // insert above filled with the branch id.
            SyncFinalRequestWithPayRoll(branchConnectionString, payrollConnectionString, compensationRequestForADayOfRestId,
                "WF_CompensationRequestForADayOfRest", "CompensationRequestForADayOfRestId", "CompensationRequests", "WebLinkSerial");
        }

        public void SyncLoanRequestWithPayRoll(string connectionString, string payrollConnectionString, long loanRequestId)
        {
            // No VALUES list is passed, so InsertRow builds one parameter per payroll column name.
            // Every name in the column list must therefore be a property of LoanRequestModel or
            // its base for the insert to bind.
            SyncOwnTableRequestWithPayRoll<LoanRequestModel>(connectionString, payrollConnectionString, loanRequestId,
                "WF_LoanRequest", "LoanRequestId", "EmployeeId as EmployeeCode, Amount, InstallmentsCount, PYear, Period, Reason",
                "Loans", "Serial, EmployeeCode, Amount, InstallmentsCount, PYear, Period, Reason, WebLinkSerial, MDT");
        }

        public void SyncPenaltyRequestWithPayRoll(string branchConnectionString, string payrollConnectionString, long penaltyRequestId)
        {
            // Uses the same generated VALUES path as loans, so PenaltyCode, for example, becomes
            // @PenaltyCode bound from the model.
            SyncOwnTableRequestWithPayRoll<PenaltyRequestModel>(branchConnectionString, payrollConnectionString, penaltyRequestId,
                "WF_PenaltyRequest", "PenaltyRequestId", "EmployeeId as EmployeeCode, PenaltyCode, PenaltyDate, DaysCount, Amount, Reason",
                "Penalties", "Serial, EmployeeCode, PenaltyCode, PenaltyDate, DaysCount, Amount, Reason, WebLinkSerial, MDT");
        }

        /// <summary>
        /// The promotion row keeps the employee's old position and level, read from payroll
        /// Employees before the employee is updated to the new ones in the same transaction.
        /// </summary>
        public void SyncPromotionRequestWithPayRoll(string branchConnectionString, string payrollConnectionString, long promotionRequestId)
        {
            // The insert is an INSERT ... SELECT over payroll Employees, so PositionCodeOld and
            // LevelCodeOld come from the employee's current row. With no matching employee the
            // insert affects zero rows, afterInsert is skipped, the scope rolls back and the
            // branch row stays unsynced. Only after a successful insert does the update move the
            // employee to the new codes. Running the update first would copy the new codes into
            // the old columns.
            SyncOwnTableRequestWithPayRoll<PromotionRequestModel>(branchConnectionString, payrollConnectionString, promotionRequestId,
                "WF_PromotionRequest", "PromotionRequestId", "EmployeeId as EmployeeCode, PositionCode as PositionCodeNew, LevelCode as LevelCodeNew, PromotionDate",
                "Promotions", "Serial, EmployeeCode, PositionCodeOld, LevelCodeOld, PositionCodeNew, LevelCodeNew, PromotionDate, WebLinkSerial, MDT",
                " SELECT @Serial, EmployeeCode, PositionCode, LevelCode, @PositionCodeNew, @LevelCodeNew, @PromotionDate, @WebLinkSerial, @MDT FROM dbo.Employees where EmployeeCode=@EmployeeCode ",
                (connection, request) => connection.Execute("UPDATE dbo.Employees SET PositionCode=@PositionCodeNew, LevelCode=@LevelCodeNew, MDT=@MDT WHERE EmployeeCode=@EmployeeCode", request));
        }

        public void SyncAirTicketRequestWithPayRoll(string branchConnectionString, string payrollConnectionString, long airTicketRequestCode)
        {
            // The branch table already names its column EmployeeCode, so no alias is needed, and
            // the key column AirTicketRequestCode is selected as WebLinkSerial.
            SyncOwnTableRequestWithPayRoll<AirTicketRequestModel>(branchConnectionString, payrollConnectionString, airTicketRequestCode,
                "WF_AirTicketRequest", "AirTicketRequestCode", "EmployeeCode, TravelDate, ReturnDate, AdultCount, ChildCount, InfantCount",
                "AirTicketRequests", "Serial, EmployeeCode, TravelDate, ReturnDate, AdultCount, ChildCount, InfantCount, WebLinkSerial, MDT");
        }

        /// <summary>
        /// The steps the own-table requests share, as SyncPermissionRequestWithPayRoll does them:
        /// each approved, unsynced branch row (selected under the payroll names, its key as
        /// WebLinkSerial) is inserted into the payroll table once, with the next Serial, in its
        /// own scope. When payroll already holds the row nothing is inserted and the branch row is
        /// still marked synced; an insert that changes nothing rolls back and leaves it unsynced.
        /// payrollValues replaces the VALUES list built from payrollColumns; afterInsert runs in
        /// the same scope.
        /// </summary>
        private void SyncOwnTableRequestWithPayRoll<T>(string branchConnectionString, string payrollConnectionString, long requestId,
            string branchTable, string keyColumn, string branchColumns, string payrollTable, string payrollColumns,
            string payrollValues = null, Func<IDbConnection, T, int> afterInsert = null) where T : PayrollRequestModel
        {
            // Table and column names are spliced into the SQL text and must be valid identifiers;
            // only the id is sent as a parameter. Unlike the permission query, this one has no
            // Closed or cancel filter.
            var select = $" SELECT {keyColumn} as WebLinkSerial, {branchColumns} FROM dbo.{branchTable} where DepartmentApproval=1 and IsSynced=0 ";
            if (requestId > 0)
            {
                select += $" and {keyColumn}=@RequestId ";
            }

            // With requestId 0 or less the text has no @RequestId, so every pending row is
            // selected.
            var requests = DapperDataLayer.Query<T>(branchConnectionString, select, new { RequestId = requestId }).ToList();

            foreach (var request in requests)
            {
                int result = 0;
                int existingCount = 0;
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required))
                {
                    using (IDbConnection connection = new SqlConnection(payrollConnectionString))
                    {
                        // The request object itself supplies @WebLinkSerial through its property.
                        existingCount = connection.Query<int>($"SELECT Serial from dbo.{payrollTable} where WebLinkSerial=@WebLinkSerial ", request).Count();

                        if (existingCount == 0)
                        {
                            request.Serial = NextSerial(connection, payrollTable);
                            request.MDT = DateTime.Now;
                            // result adds the insert count and the afterInsert count. For example,
                            // a promotion that inserted its row and updated the employee gives 1 +
                            // 1 = 2.
                            result = InsertRow(connection, payrollTable, payrollColumns, request, payrollValues);
                            if (result > 0 && afterInsert != null)
                            {
                                result += afterInsert(connection, request);
                            }
                        }
                    }

                    // Same rule as for permissions. A failed new insert rolls back and leaves the
                    // branch row unsynced for a later run, while an existing payroll row lets the
                    // branch flag be set.
                    if (result == 0 && existingCount == 0)
                    {
                        continue;
                    }

                    scope.Complete();
                }

                // The request's WebLinkSerial holds the branch key and fills the parameter. The
                // update runs after the scope has ended.
                DapperDataLayer.Execute(branchConnectionString, $"update {branchTable} set IsSynced =1 where {keyColumn}=@WebLinkSerial", request);
            }
        }

        /// <summary>
        /// Sets Approved2 with the HR approval's date and comment on the payroll row of each
        /// HR-approved branch request.
        /// </summary>
        private void SyncFinalRequestWithPayRoll(string branchConnectionString, string payrollConnectionString, long requestId,
            string branchTable, string keyColumn, string payrollTable, string payrollKeyColumn)
        {
            // Unlike the insert passes, this query has no IsSynced filter. With requestId 0, every
            // HR-approved branch row is written again on each run with the same values. A branch
            // row whose payroll row has not been inserted yet matches nothing.
            var select = $" SELECT {keyColumn} as WebLinkSerial, HRApprovalDate as Approved2Date, HRApprovalComment as Approved2Comment FROM dbo.{branchTable} where HRApproval=1 ";
            if (requestId > 0)
            {
                select += $" and {keyColumn}=@RequestId ";
            }

            foreach (var request in DapperDataLayer.Query<FinalApprovalModel>(branchConnectionString, select, new { RequestId = requestId }).ToList())
            {
                // Each update is a separate call, with no TransactionScope around the loop.
                DapperDataLayer.Execute(payrollConnectionString, $" update dbo.{payrollTable} set Approved2=1, Approved2Date=@Approved2Date, Approved2Comment=@Approved2Comment where {payrollKeyColumn}=@WebLinkSerial ", request);
            }
        }

        /// <summary>
        /// The next Serial of a payroll table: one past the current maximum, 1 on an empty table.
        /// </summary>
        private static int NextSerial(IDbConnection connection, string payrollTable)
        {
            // For example, a Max(Serial) of 7 returns 8. On an empty table isnull gives 0, so the
            // result is 1.
            return connection.Query<int>($"SELECT  isnull(Max(Serial),0) from dbo.{payrollTable} ").FirstOrDefault() + 1;
        }

        /// <summary>
        /// Inserts one row into a payroll table, its values the @ parameters of the columns unless
        /// values is given.
        /// </summary>
        private static int InsertRow(IDbConnection connection, string payrollTable, string columns, object row, string values = null)
        {
            // Builds the list by adding @ after each ", " separator, so "Serial, EmployeeCode,
            // MDT" becomes "VALUES (@Serial, @EmployeeCode, @MDT)". Columns must be separated by
            // exactly a comma and one space, or a name loses its @.
            values = values ?? "VALUES (@" + columns.Replace(", ", ", @") + ")";
            return connection.Execute($"INSERT INTO dbo.{payrollTable} ({columns}) {values}", row);
        }

        /// <summary>
        /// Vacation sync filters by UnitNumber rather than by request id, and zero or less takes
        /// all pending rows. Rows must be department-approved, unsynced, not yet HR-approved and
        /// not cancelled. The inner join to SecurityUser drops requests whose AddBy has no user
        /// row.
        /// </summary>
        public void SyncVacationRequestWithPayRoll(string branchConnectionString, string payrollConnectionString, byte mainType, long unitNumber)
        {
            StringBuilder mSql = new StringBuilder();

            mSql.AppendLine(" SELECT VacationRequestId as WebLinkSerial,VacationTypeId VacationCode, EmployeeId as EmployeeCode, FromDate, ToDate, DaysCount, ");
            mSql.AppendLine("isnull(Comment,'') Comment , AddBy, AddDate, DepartmentApproval as Approved1, HRApproval as Approved2, HRApprovalUserId, HRApprovalDate as Approved2Date, HRApprovalComment as Approved2Comment, ");
            mSql.AppendLine(" MainType, Status, CalcelLink, CancelRequestNumber, CurrentBalance, NewBalance, FromDateHijri, ToDateHijri, AddDateHijri, ");
            mSql.AppendLine(" HRApprovalDateHijri as Approved2DateHijri, ReplacementEmployeeCode, RequesStatus, TrackCode, StepNumber, SalaryAdvanceRequired, AirTicketRequired,  ");
            mSql.AppendLine(" Canceled,UnitNumber,ShowVacationTime,MissionPlaceCode,PYear,Period,EffectDaysCount as DaysCount,SecurityUser.UserName as AddBy");
            mSql.AppendLine(" FROM dbo.WF_VacationRequest inner join SecurityUser on SecurityUser.SecurityUserCode=WF_VacationRequest.AddBy  ");
            mSql.AppendLine("   where  DepartmentApproval=1 and IsSynced=0  and (HRApproval=0 or HRApproval is null)  and(Canceled=0 or Canceled is null) ");

            if (unitNumber > 0)
            {
                mSql.AppendLine(string.Format(" and UnitNumber={0} ", unitNumber));
            }

            var queryResult = DapperDataLayer.Query<VacationRequestModel>(branchConnectionString, mSql.ToString(), null).ToList();
            if (queryResult.Count == 0)
                return;

            // Starts as true and stays true if the config read throws, because the catch swallows
            // the error. If the key has no row, FirstOrDefault gives null and Convert.ToBoolean
            // returns false. WebTransactions is therefore used only when the value reads as true
            // or when the lookup fails.
            var isWebTransaction = true;

            try
            {
                string sqlText = " Select ConfigValue from ConfigParameter where configkey='" +
                                      Convert.ToString(ConfigParametersKeys.SyncUsedWebTransaction) + "'";
                 isWebTransaction = Convert.ToBoolean(DapperDataLayer.Query<string>(branchConnectionString, sqlText, null).FirstOrDefault());
            }
            catch (Exception )
            {}


            foreach (var vacationRequest in queryResult)
            {


                // Payroll is checked by UnitNumber, not by WebLinkSerial. When any payroll
                // vacation already carries this unit number, nothing is inserted for this request.
                // The selected values are typed bool, but only whether any exist is used.
                var existingSerials = DapperDataLayer.Query<bool>(payrollConnectionString,
                    "SELECT Serial from dbo.VacationRequest where UnitNumber=@UnitNumber", new Dictionary<string, object>()
                    {
                    { "UnitNumber",vacationRequest.UnitNumber}
                    });

                if (!existingSerials.Any())
                {
                    var trans = new TransactionsModel();
                    var addMissionTransaction = false;

                    var sql = new StringBuilder();

                    sql.AppendLine(" SELECT VacationRequestId as LinkSerial,StepNumber as SignerNumber,SecurityUser.UserName as UserName, ");
                    sql.AppendLine(" SecurityUser.Name as UserFullName,SecurityUser.Arabic_Name as UserArabic_Name,Approved,SignatureDate as SignDate, ");
                    sql.AppendLine(" SignatureTime as SignTime,SignatureComment as SignComment,Turn,SignatureDateHijri as SignDatehijri  ");
                    sql.AppendLine(" FROM dbo.WF_VacationRequestSignature ");
                    sql.AppendLine(" left join SecurityUser on SecurityUser.SecurityUserCode=WF_VacationRequestSignature.UserId ");
                    // Collects the signatures of every branch request that shares this unit
                    // number, so all of them are copied under the new payroll serial.
                    sql.AppendLine(string.Format(" where  VacationRequestId in (select VacationRequestId from WF_VacationRequest where UnitNumber={0} )",vacationRequest.UnitNumber));

                    var signList = DapperDataLayer.Query<VacationsRequestsSignatureModel>(branchConnectionString, sql.ToString(), null).ToList();
                    // The signer with the highest SignerNumber is taken. If no signature rows
                    // exist, this is null and the first approval's signer fields stay empty.
                    var lastSigner = signList.OrderByDescending(x => x.SignerNumber).FirstOrDefault();

                    // The serial is read and incremented as a double. A maximum of 41 gives 42,
                    // and an empty table gives 1.
                    double maxSerial =
                        DapperDataLayer.Query<double>(payrollConnectionString, " SELECT  isnull(Max(Serial),0) from dbo.VacationRequest ")
                            .FirstOrDefault();

                    maxSerial++;

                    vacationRequest.Serial = maxSerial;
                    vacationRequest.MDT = DateTime.Now;
                    vacationRequest.Approved1UserFullName = lastSigner?.UserFullName;
                    vacationRequest.Approved1Comment = lastSigner?.SignComment;
                    vacationRequest.Approved1Date = lastSigner?.SignDate;

                    // Approval comments have their single quotes replaced by backticks. Every
                    // other main type stores the fixed text in place of the user's comment.
                    if (vacationRequest.MainType == (int)MainTypes.Approval)
                    {
                        vacationRequest.Comment = vacationRequest.Comment.Replace("'", "`");
                    }
                    else
                    {
                        vacationRequest.Comment = "Cancel Request";
                    }


                    // ShowVacationTime must have a value. Reading Value on a null throws
                    // InvalidOperationException, which stops the whole sync.
                    if (vacationRequest.ShowVacationTime.Value)
                    {
                        if (vacationRequest.MainType == (int)MainTypes.Approval)
                        {
                             // Checks whether the payroll period before the request's period has a
                             // Closing row. Period 1 of year Y looks at period 12 of Y-1, and
                             // period 5 of Y looks at period 4 of Y. A mission transaction is
                             // prepared only when that row exists.
                             var queryIsClose = string.Format("select * from  Closing  where PYear = {0} and Period={1}", vacationRequest.Period == 1 ? vacationRequest.PYear - 1 : vacationRequest.PYear, vacationRequest.Period == 1 ? (byte)12 : vacationRequest.Period - 1);

                            if (DapperDataLayer.Query<bool>(payrollConnectionString, queryIsClose, null).Any())
                            {
                                addMissionTransaction = true;
                                // The band and amount are read from the branch before the scope
                                // opens, so these reads are outside the payroll transaction.
                                PrepareEmployeeTransaction(branchConnectionString, vacationRequest, trans);
                            }

                        }
                    }

                    // The vacation insert, the signature inserts and the transaction handling
                    // share this scope. Each insert opens its own SqlConnection, which enlists in
                    // the ambient transaction, and nothing is kept unless Complete runs.
                    using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required))
                    {
                        var result = this.InsertVacationRequest(vacationRequest, payrollConnectionString);

                        foreach (var itemSign in signList)
                        {
                            // Signatures point at the new payroll Serial, cast to int, rather than
                            // at the branch id.
                            itemSign.LinkSerial = (int)vacationRequest.Serial;
                            itemSign.MDT = DateTime.Now;
                            result += this.InsertVacationsRequestsSignature(itemSign, payrollConnectionString);

                        }

                        // A successful vacation insert contributes 1, so result is above zero
                        // whenever that row was written, however many signatures there were.
                        if (result > 0)
                        {
                            ManageEmployeeTransaction(payrollConnectionString, isWebTransaction, vacationRequest, trans, addMissionTransaction, maxSerial);

                            scope.Complete();
                        }
                    }
                }



                // The branch row is flagged even when payroll already held the unit or the scope
                // rolled back. Such requests are therefore not selected again on later runs.
                DapperDataLayer.Execute(branchConnectionString, string.Format("update  WF_VacationRequest set  IsSynced =1 where VacationRequestId={0}",vacationRequest.WebLinkSerial));
            }




        }

        /// <summary>
        /// Only two cases act. A negation that references an earlier request links the old payroll
        /// vacation to this one, deletes the transaction row the earlier approval created, and
        /// returns. An approval adds the mission transaction only when the closed-period check set
        /// addMissionTransaction. Any other combination does nothing.
        /// </summary>
        private void ManageEmployeeTransaction(string payrollConnectionString , bool isWebTransaction, VacationRequestModel vacationRequest, TransactionsModel trans, bool addMissionTransaction, double maxSerial)
        {
            if (vacationRequest.MainType == (int)MainTypes.Negation &&
                 vacationRequest.CancelRequestNumber > 0)
            {
                // Sets CalcelLink on the original payroll vacation, found by its WebLinkSerial, to
                // the serial of the cancel row just inserted; the double is written in its text
                // form, such as 42.
                var updateCancelLink =
                    $"update dbo.VacationRequest  set CalcelLink={maxSerial} where  WebLinkSerial={vacationRequest.CancelRequestNumber} ";
                DapperDataLayer.Execute(payrollConnectionString, updateCancelLink);

                var deleteTransaction = string.Empty;

                // The delete must target the table the original transaction went to. Its AddBy
                // filter matches the tag AddMissionAmountToTransaction writes, so only rows
                // created by the vacation sync are removed.
                if (isWebTransaction)
                {
                    deleteTransaction = $"Delete from dbo.WebTransactions where EmployeeCode={vacationRequest.EmployeeCode} "
                        + $" and WebLinkSerial={vacationRequest.CancelRequestNumber} and AddBy='Web VacationRequest' ";
                }
                else
                {
                    deleteTransaction = $"Delete from dbo.Transactions where EmployeeCode={vacationRequest.EmployeeCode} "
                        + $" and WebLinkSerial={vacationRequest.CancelRequestNumber} and AddBy='Web VacationRequest' ";
                }

                DapperDataLayer.Execute(payrollConnectionString, deleteTransaction);
                return;
            }

            if (vacationRequest.MainType == (int)MainTypes.Approval && addMissionTransaction)
            {
                this.AddMissionAmountToTransaction(vacationRequest, payrollConnectionString,
                    trans, isWebTransaction);
            }

        }

        /// <summary>
        /// Fills the band and amount of the mission transaction from branch tables. A missing row
        /// gives 0 through FirstOrDefault: no mission place gives BandCode 0, and no employee gives
        /// level 0, which is then used in the amount lookup. No matching level row leaves Amount at
        /// 0.
        /// </summary>
        private static void PrepareEmployeeTransaction(string branchConnectionString, VacationRequestModel vacationRequest, TransactionsModel trans)
        {
            using (IDbConnection connection = new SqlConnection(branchConnectionString))
            {
                trans.BandCode = connection.Query<int>("SELECT  isnull(BandCode,0) from dbo.WF_MissionPlace where [MissionPlaceCode]=@MissionPlaceCode",
                        new { MissionPlaceCode = vacationRequest.MissionPlaceCode }).FirstOrDefault();

                var employeeLevel = connection.Query<int>("SELECT  [LevelCode] from dbo.Employees where [EmployeeCode]=@EmployeeCode",
                                         new { EmployeeCode = vacationRequest.EmployeeCode }).FirstOrDefault();


                trans.Amount = connection.Query<int>("SELECT  [Amount] from dbo.WF_MissionPlaceLevel where [MissionPlaceCode]=@MissionPlaceCode and [LevelCode]=@LevelCode",
                        new { MissionPlaceCode = vacationRequest.MissionPlaceCode,LevelCode= employeeLevel}).FirstOrDefault();
            }
        }



        /// <summary>
        /// Adds the mission amount as a payroll transaction of the vacation request, on its own
        /// connection, so it joins the ambient TransactionScope.
        /// </summary>
        private void AddMissionAmountToTransaction(VacationRequestModel vacationRequest, string payrollConnectionString, TransactionsModel trans, bool isWebTransaction)
        {
            // WebLinkSerial carries the branch vacation id so that a later cancel can find this
            // row, and AddBy is the tag the cancel delete filters on.
            trans.EmployeeCode = vacationRequest.EmployeeCode;
            trans.PYear = vacationRequest.PYear;
            trans.Period = vacationRequest.Period;
            trans.WebLinkSerial = vacationRequest.WebLinkSerial;
            trans.AddBy = "Web VacationRequest";
            trans.MDT = DateTime.Now;

            using (IDbConnection connection = new SqlConnection(payrollConnectionString))
            {
                InsertTransaction(connection, trans, isWebTransaction);
            }
        }

        /// <summary>
        /// Inserts one payroll transaction row into WebTransactions, or Transactions when
        /// isWebTransaction is false.
        /// </summary>
        private static int InsertTransaction(IDbConnection connection, TransactionsModel trans, bool isWebTransaction)
        {
            // For example, isWebTransaction true writes to WebTransactions. The column list relies
            // on the generated VALUES of InsertRow, so TransactionsModel must expose each named
            // property.
            var table = isWebTransaction ? "WebTransactions" : "Transactions";
            return InsertRow(connection, table, "EmployeeCode, BandCode, Amount, PYear, Period, WebLinkSerial, AddBy, MDT", trans);
        }

        public int InsertVacationsRequestsSignature(VacationsRequestsSignatureModel itemSign,string payrollConnectionString)
        {

            // Each @name binds to the signature model property of the same name, including the MDT
            // and LinkSerial set by the vacation loop.
            var sql = @"INSERT INTO [dbo].[VacationsRequestsSignatures]
    ([LinkSerial], [SignerNumber], [UserName], [UserFullName], [UserArabic_Name], 
     [Approved], [SignDate], [SignTime], [SignComment], [Turn], [SignDatehijri], [MDT])
VALUES
    (@LinkSerial, @SignerNumber, @UserName, @UserFullName, @UserArabic_Name, 
     @Approved, @SignDate, @SignTime, @SignComment, @Turn, @SignDatehijri, @MDT)";

            // Each call opens and disposes its own connection, which enlists in the vacation
            // scope's ambient transaction while that scope is open.
            using (SqlConnection con = new SqlConnection(payrollConnectionString))
            {
                return con.Execute(sql, itemSign);
            }
        }

        public int InsertVacationRequest(VacationRequestModel vacationRequest, string payrollConnectionString)
        {
            // Every column is bound from the VacationRequestModel property of the same name.
            // Properties the branch query did not fill, such as ToUserNameSigner or BusTicketFrom,
            // are written with whatever the model holds.
            var sql = @"
        INSERT INTO [dbo].[VacationRequest]
        (
            [Serial], [EmployeeCode], [VacationCode], [FromDate], [ToDate], 
            [DaysCount], [Comment], [AddBy], [AddDate], [ToUserNameSigner],
            [Approved1], [Approved1UserFullName], [Approved1Date], [Approved1Comment],
            [Approved2], [Approved2UserFullName], [Approved2Date], [Approved2Comment],
            [MainType], [BusTicketFrom], [BusTicketTo], [Status], [BusDirectionCode],
            [CalcelLink], [CancelRequestNumber], [LeaveTransactionSerial],
            [CurrentBalance], [NewBalance], [FromDateHijri], [ToDateHijri],
            [AddDateHijri], [Approved1DateHijri], [Approved2DateHijri],
            [ReplacementEmployeeCode], [RequesStatus], [TrackCode], [StepNumber],
            [SalaryAdvanceRequired], [AirTicketRequired], [Canceled], [UnitNumber], [MDT],[WebLinkSerial]
        )
        VALUES
        (
            @Serial, @EmployeeCode, @VacationCode, @FromDate, @ToDate, 
            @DaysCount, @Comment, @AddBy, @AddDate, @ToUserNameSigner,
            @Approved1, @Approved1UserFullName, @Approved1Date, @Approved1Comment,
            @Approved2, @Approved2UserFullName, @Approved2Date, @Approved2Comment,
            @MainType, @BusTicketFrom, @BusTicketTo, @Status, @BusDirectionCode,
            @CalcelLink, @CancelRequestNumber, @LeaveTransactionSerial,
            @CurrentBalance, @NewBalance, @FromDateHijri, @ToDateHijri,
            @AddDateHijri, @Approved1DateHijri, @Approved2DateHijri,
            @ReplacementEmployeeCode, @RequesStatus, @TrackCode, @StepNumber,
            @SalaryAdvanceRequired, @AirTicketRequired, @Canceled, @UnitNumber, @MDT,@WebLinkSerial
        )";

            using (SqlConnection con = new SqlConnection(payrollConnectionString))
            {
                return con.Execute(sql, vacationRequest);
            }
        }  
    }
}
