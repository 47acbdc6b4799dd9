/*
 * Copies department-approved, not-yet-synced workflow requests from a branch database into a
 * payroll database, covering new-hire, resignation and Symphony overtime requests. Each public
 * method reads the pending rows over the branch connection, enriches them with branch data such as
 * user names, salary details or approval signatures, and writes each request to payroll inside its
 * own TransactionScope. After each request is handled, the branch row's IsSynced flag is set to 1
 * outside that scope, so later runs skip it. A positive request id narrows a run to one request,
 * while zero or a negative id processes every pending row.
 */
using Dapper;
using SharedKernel;
using DALTATO.Dapper;
using DAL.Workflow.Enums;
using DAL.Workflow.IRepositories;
using DAL.Workflow.Models;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using static Dapper.SqlMapper;
using System.Data.SqlClient;
using System.Data;
using System.Transactions;

namespace DAL.Workflow.Repositories
{
    public partial class SyncWithPayRollRepo : ISyncWithPayRollRepo, IDisposable
    {
        /// <summary>
        /// Copies approved, unsynced new-hire requests and their salary lines to payroll. An
        /// employee code already present in payroll gets only its CancelRequestNumber updated.
        /// Otherwise the full request and its salary details are inserted. A newHireRequestCode of
        /// 0 or less syncs all pending requests.
        /// </summary>
        public void SyncNewHireRequestWithPayRoll(string branchConnectionString, string payrollConnectionString, long newHireRequestCode)
        {
            StringBuilder stb = new StringBuilder();

            // The selected columns feed the NewHireRequestModel properties that later bind, by
            // name, to the @parameters of the payroll INSERT. A column used there but missing here
            // leaves that property at its default value.
            stb.Append("SELECT NewHireRequestCode,TrackCode,DepartmentApproval,CancelRequestNumber,CreatedBy,CreationDate,");
            stb.Append("CreationDateHijri,Closed,MainType,ModifiedBy,ModificationDate,ModificationDateHijri,EmployeeCode,Name,Arabic_Name,BirthDate,BirthDateHijri," );
            stb.Append("NationalityCode,MaritalCode,GenderCode,LocationCode,DivisionCode,DepartmentCode,SectionCode,PositionCode,LevelCode,SecurityLevel,CurrencyCode,");
            stb.Append("VacationCalcCode,ContractCode,GeneralTypeCode,HRStatusCode,HiringDate,HiringDateHijri,ContractDate,ContractDateHijri,ProbationEndDate,");
            stb.Append("ProbationEndDateHijri,ContractEndDate,ContractEndDateHijri,TotalSalary,TotalSalaryLocal,InsuranceCode,InsurerCode,InsuranceNumber,");
            stb.Append("InsuranceDate,InsuranceDateHijri,EmployeeBasic,CompanyBasic,EmployeeVariable,CompanyVariable,EmployeeTotal,CompanyTotal,HRApproval,");
            stb.Append("HRApprovalUserCode,HRApprovalDate,HRApprovalComment,HRApprovalDateHijri,BasicMaxLimit,VariableMaxLimit,IDTypeCode,IDCityCode,PassportNumber");
            stb.Append(",PassportIssueFromAR,PassportIssueFromEN,PassportIssueDate,PassportIssueDateHijri,PassportExpireDate,PassportExpireDateHijri,IDPoliceStation,");
            stb.Append("AirTicketAdultCount,AirTicketChildCount,AirTicketInfantCount,AirTicketForEveryYearCode,TicketTypeCode,ClassTypeCode,EmploymentStatusCode,");
            stb.Append("HousingAmount,EducationAllowanceAmount,NoEligibleDependent,OvertimeEligibility,DestinationAirlineCode,TicketReservationTypeCode,ReligionCode,");
            stb.Append("CurrentAddress,IDAddress,CubeIssueDate,CubeIssuePlace,CubeSavedDate,MilitaryCityCode,MilitaryDate,MilitaryExpireDate,District,CertificationNumber,");
            stb.Append("StandbyExpireDate,MilitaryCode,CurrentAddressAr,CityCode,CubeCardNo,IdNumber,IdIssueFrom,IdIssueFromArabic,IdIssueDate,IdExpireDate,BirthCityCode");
            stb.Append(",BirthDestination,BirthDestinationArabic,IdIssueDateHijri,IdExpireDateHijri,ForeignerUserCode,EmployeeImage,CardNumber,IssuePlace,IssueDate");
            stb.Append(",IssueDateHijri,ExpireDate,ExpireDateHijri,HealthInsuranceTypeCode,ResidenceCode,ResidenceNumber,ResidenceJob,ResidenceSource,ResidenceIssueDate");
            stb.Append(",ResidenceIssueDateHijri,ResidenceExpireDate,ResidenceExpireDateHijri,EntryNumber,EntryPort,EntryDate,EntryDateHijri,EstablishmentCode,VisaNumber");
            stb.Append(",Email,Mobile FROM dbo.WF_NewHireRequest ");
            // Only requests with DepartmentApproval=1 and IsSynced=0 are picked up. Marking a row
            // synced at the end of the loop keeps it out of later runs.
            stb.Append("WHERE DepartmentApproval=1 and IsSynced=0 ");


            // The numeric code is written straight into the SQL text. A value of 5 adds "and
            // WF_newHireRequest.NewHireRequestCode=5".
            if (newHireRequestCode > 0)
            {
                stb.AppendLine($" and WF_newHireRequest.NewHireRequestCode={newHireRequestCode} ");
            }




            var newHireRequestList = DapperDataLayer.Query<NewHireRequestModel>(branchConnectionString, stb.ToString()).ToList();

            // If no pending request matches, the method returns without opening any payroll
            // connection.
            if (newHireRequestList.Count == 0)
            {
                return;
            }

            foreach (var newHireRequest in newHireRequestList)
            {
                // Closed is forced to false before the copy, so the payroll row starts open
                // whatever the branch value was.
                newHireRequest.Closed = false;
                // CreatedByUserName is not a branch column of WF_NewHireRequest, so it is looked
                // up from SecurityUser. FirstOrDefault gives null when the user code has no match,
                // and null is then inserted.
                newHireRequest.CreatedByUserName = DapperDataLayer.Query<string>(branchConnectionString, $@"SELECT  UserName from dbo.SecurityUser where SecurityUserCode={newHireRequest.CreatedBy}").FirstOrDefault();

                // ModifiedBy is nullable. It is looked up only when set, so an unmodified request
                // leaves ModifiedByUserName null.
                if (newHireRequest.ModifiedBy !=null)
                {
                    newHireRequest.ModifiedByUserName = DapperDataLayer.Query<string>(branchConnectionString, $@"SELECT  UserName from dbo.SecurityUser where SecurityUserCode={newHireRequest.ModifiedBy}").FirstOrDefault();
                }
               // The salary lines are read from the branch before the payroll transaction opens.
               // They are used only on the insert path, not when the employee already exists in
               // payroll.
               var salaryDetailList = DapperDataLayer.Query<SalaryDetailModel>(branchConnectionString, $@"SELECT SalaryDetailCode,BandCode,Amount,CurrencyCode,LocalAmount,Insurable,NewHireRequestCode," +
                    $"LocalAmountNumberingEn,LocalAmountNumberingAr FROM dbo.WF_SalaryDetail " +
                    $" where  NewHireRequestCode={newHireRequest.NewHireRequestCode} ").ToList();

                
                  // Every payroll write for this one request shares this scope. If the scope is
                  // disposed without Complete, the writes roll back, so a request is never left
                  // half-copied in payroll.
                  using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required))
                {
                    // The connection is created inside the scope, so when Dapper opens it, it
                    // enlists in the ambient transaction.
                    using (IDbConnection payrollDB = new SqlConnection(payrollConnectionString))
                    {


                        // result adds up the affected-row counts of the payroll writes, and it
                        // alone decides whether the scope is completed.
                        int result = 0;
                        // A new hire counts as already in payroll when any payroll
                        // WF_NewHireRequest row has the same EmployeeCode. The match does not use
                        // NewHireRequestCode.
                        if (payrollDB.Query<int>(@"SELECT  EmployeeCode from dbo.WF_NewHireRequest where EmployeeCode=@code", new { code = newHireRequest.EmployeeCode }).Count() > 0)
                        {
                            // On the existing-employee path, only CancelRequestNumber changes.
                            // Every other field and the salary details in payroll stay as they
                            // were.
                            result = payrollDB.Execute("Update dbo.WF_NewHireRequest   set CancelRequestNumber=@CancelRequestNumber where EmployeeCode=@EmployeeCode", newHireRequest);
                        }
                        else
                        {

                            // The payroll insert lists CreatedByUserName and ModifiedByUserName,
                            // which are absent from the branch SELECT and are filled by the
                            // lookups above. The HR approval columns that the SELECT reads are not
                            // inserted.
                            StringBuilder stbNewHireRequest = new StringBuilder();
                            stbNewHireRequest.Append("INSERT INTO dbo.WF_NewHireRequest ");
                            stbNewHireRequest.Append("(NewHireRequestCode,TrackCode,DepartmentApproval,CancelRequestNumber,CreatedBy,CreationDate,CreationDateHijri,Closed,MainType,ModifiedBy,ModificationDate,ModificationDateHijri,");
                            stbNewHireRequest.Append("EmployeeCode,Name,Arabic_Name,BirthDate,BirthDateHijri,NationalityCode,MaritalCode,GenderCode,LocationCode,DivisionCode,DepartmentCode,SectionCode,");
                            stbNewHireRequest.Append("PositionCode,LevelCode,SecurityLevel,CurrencyCode,VacationCalcCode,ContractCode,GeneralTypeCode,HRStatusCode,HiringDate,HiringDateHijri,ContractDate,");
                            stbNewHireRequest.Append("ContractDateHijri,ProbationEndDate,ProbationEndDateHijri,ContractEndDate,ContractEndDateHijri,TotalSalary,TotalSalaryLocal,InsuranceCode,InsurerCode,");
                            stbNewHireRequest.Append("InsuranceNumber,InsuranceDate,InsuranceDateHijri,EmployeeBasic,CompanyBasic,EmployeeVariable,CompanyVariable,EmployeeTotal,CompanyTotal,BasicMaxLimit,");
                            stbNewHireRequest.Append("VariableMaxLimit,CreatedByUserName,ModifiedByUserName,IDTypeCode,IDCityCode,PassportNumber,PassportIssueFromAR,PassportIssueFromEN,PassportIssueDate,");
                            stbNewHireRequest.Append("PassportIssueDateHijri,PassportExpireDate,PassportExpireDateHijri,IDPoliceStation,AirTicketAdultCount,AirTicketChildCount,AirTicketInfantCount,");
                            stbNewHireRequest.Append("AirTicketForEveryYearCode,TicketTypeCode,ClassTypeCode,EmploymentStatusCode,HousingAmount,EducationAllowanceAmount,NoEligibleDependent,OvertimeEligibility,");
                            stbNewHireRequest.Append("DestinationAirlineCode,TicketReservationTypeCode,ReligionCode,CurrentAddress,IDAddress,CubeIssueDate,CubeIssuePlace,CubeSavedDate,MilitaryCityCode,");
                            stbNewHireRequest.Append("MilitaryDate,MilitaryExpireDate,District,CertificationNumber,StandbyExpireDate,MilitaryCode,CurrentAddressAr,CityCode,CubeCardNo,IdNumber,IdIssueFrom,");
                            stbNewHireRequest.Append("IdIssueFromArabic,IdIssueDate,IdExpireDate,BirthCityCode,BirthDestination,BirthDestinationArabic,IdIssueDateHijri,IdExpireDateHijri,ForeignerUserCode,");
                            stbNewHireRequest.Append("EmployeeImage,CardNumber,IssuePlace,IssueDate,IssueDateHijri,ExpireDate,ExpireDateHijri,HealthInsuranceTypeCode,ResidenceCode,ResidenceNumber,");
                            stbNewHireRequest.Append("ResidenceJob,ResidenceSource,ResidenceIssueDate,ResidenceIssueDateHijri,ResidenceExpireDate,ResidenceExpireDateHijri,EntryNumber,EntryPort,EntryDate,");
                            stbNewHireRequest.Append("EntryDateHijri,EstablishmentCode,VisaNumber,Email,Mobile) ");
                            stbNewHireRequest.Append("VALUES ");
                            stbNewHireRequest.Append("(@NewHireRequestCode,@TrackCode,@DepartmentApproval,@CancelRequestNumber,@CreatedBy,@CreationDate,@CreationDateHijri,@Closed,@MainType,@ModifiedBy,@ModificationDate,@ModificationDateHijri,");
                            stbNewHireRequest.Append("@EmployeeCode,@Name,@Arabic_Name,@BirthDate,@BirthDateHijri,@NationalityCode,@MaritalCode,@GenderCode,@LocationCode,@DivisionCode,@DepartmentCode,@SectionCode,");
                            stbNewHireRequest.Append("@PositionCode,@LevelCode,@SecurityLevel,@CurrencyCode,@VacationCalcCode,@ContractCode,@GeneralTypeCode,@HRStatusCode,@HiringDate,@HiringDateHijri,@ContractDate,");
                            stbNewHireRequest.Append("@ContractDateHijri,@ProbationEndDate,@ProbationEndDateHijri,@ContractEndDate,@ContractEndDateHijri,@TotalSalary,@TotalSalaryLocal,@InsuranceCode,@InsurerCode,");
                            stbNewHireRequest.Append("@InsuranceNumber,@InsuranceDate,@InsuranceDateHijri,@EmployeeBasic,@CompanyBasic,@EmployeeVariable,@CompanyVariable,@EmployeeTotal,@CompanyTotal,@BasicMaxLimit,");
                            stbNewHireRequest.Append("@VariableMaxLimit,@CreatedByUserName,@ModifiedByUserName,@IDTypeCode,@IDCityCode,@PassportNumber,@PassportIssueFromAR,@PassportIssueFromEN,@PassportIssueDate,");
                            stbNewHireRequest.Append("@PassportIssueDateHijri,@PassportExpireDate,@PassportExpireDateHijri,@IDPoliceStation,@AirTicketAdultCount,@AirTicketChildCount,@AirTicketInfantCount,");
                            stbNewHireRequest.Append("@AirTicketForEveryYearCode,@TicketTypeCode,@ClassTypeCode,@EmploymentStatusCode,@HousingAmount,@EducationAllowanceAmount,@NoEligibleDependent,@OvertimeEligibility,");
                            stbNewHireRequest.Append("@DestinationAirlineCode,@TicketReservationTypeCode,@ReligionCode,@CurrentAddress,@IDAddress,@CubeIssueDate,@CubeIssuePlace,@CubeSavedDate,@MilitaryCityCode,");
                            stbNewHireRequest.Append("@MilitaryDate,@MilitaryExpireDate,@District,@CertificationNumber,@StandbyExpireDate,@MilitaryCode,@CurrentAddressAr,@CityCode,@CubeCardNo,@IdNumber,@IdIssueFrom,");
                            stbNewHireRequest.Append("@IdIssueFromArabic,@IdIssueDate,@IdExpireDate,@BirthCityCode,@BirthDestination,@BirthDestinationArabic,@IdIssueDateHijri,@IdExpireDateHijri,@ForeignerUserCode,");
                            stbNewHireRequest.Append("@EmployeeImage,@CardNumber,@IssuePlace,@IssueDate,@IssueDateHijri,@ExpireDate,@ExpireDateHijri,@HealthInsuranceTypeCode,@ResidenceCode,@ResidenceNumber,");
                            stbNewHireRequest.Append("@ResidenceJob,@ResidenceSource,@ResidenceIssueDate,@ResidenceIssueDateHijri,@ResidenceExpireDate,@ResidenceExpireDateHijri,@EntryNumber,@EntryPort,@EntryDate,");
                            stbNewHireRequest.Append("@EntryDateHijri,@EstablishmentCode,@VisaNumber,@Email,@Mobile)");


                            // Dapper binds each @name to the property of the same name on
                            // newHireRequest.
                            result = payrollDB.Execute(stbNewHireRequest.ToString(), newHireRequest);


                            // The Where repeats the NewHireRequestCode filter of the branch query,
                            // so it yields the same rows. SalaryDetailCode is left out of the
                            // insert column list.
                            foreach (var salaryDetail in salaryDetailList.Where(w => w.NewHireRequestCode == newHireRequest.NewHireRequestCode))
                            {
                                StringBuilder stbSalaryDetail = new StringBuilder();
                                stbSalaryDetail.Append("  INSERT INTO dbo.WF_SalaryDetail   ");
                                stbSalaryDetail.Append("  (BandCode,Amount,CurrencyCode,LocalAmount,Insurable,NewHireRequestCode,LocalAmountNumberingEn,LocalAmountNumberingAr) ");
                                stbSalaryDetail.Append(" VALUES(@BandCode,@Amount,@CurrencyCode,@LocalAmount,@Insurable,@NewHireRequestCode,@LocalAmountNumberingEn,@LocalAmountNumberingAr) ");

                                // Each salary line adds its row count. A request with one header
                                // row and three salary lines ends with result = 4.
                                result = result + payrollDB.Execute(stbSalaryDetail.ToString(), salaryDetail);
                            }
                        }
                        // The scope completes only when at least one payroll row changed. An
                        // update that touches no row leaves result at 0, and the scope rolls back.
                        if (result > 0)
                        {
                            scope.Complete();

                        }
                    }

                }

                // This branch update runs after the scope, whether or not Complete was called, so
                // every request read in this run is marked IsSynced=1.
                DapperDataLayer.Execute(branchConnectionString, $@"update WF_NewHireRequest set  IsSynced =1 where NewHireRequestCode={newHireRequest.NewHireRequestCode}");
            }

        }

        /// <summary>
        /// Copies approved, unsynced resignation requests and their approval signatures to payroll.
        /// When the WFStopSalary setting is on, it also flags the employee's salary as stopped.
        /// resignationRequestId works like the new-hire code: 0 or less means all pending rows.
        /// </summary>
        public void SyncResignationRequestWithPayRoll(string connectionString, string payrollConnectionString, long resignationRequestId)
        {



            StringBuilder stb = new StringBuilder();

            stb.Append("SELECT ResignationRequestCode,EmployeeCode,ResignationDate,ResignationDateHijri,Comment,ResignationCode,");
            stb.Append("TrackCode,DepartmentApproval,CancelRequestNumber,HRApproval,HRApprovalUserCode,HRApprovalDate,HRApprovalComment,HRApprovalDateHijri,CreatedBy,");
            stb.Append("CreationDate,CreationDateHijri,Closed,MainType,ModifiedBy,ModificationDate,ModificationDateHijri,PostingDate,PostingDateHijri,AttachementFilePath");
            stb.Append(" FROM dbo.WF_ResignationRequest");
            stb.Append(" WHERE DepartmentApproval=1 and IsSynced=0 ");


            if (resignationRequestId > 0)
            {
                stb.AppendLine($" and ResignationRequestCode={resignationRequestId} ");
            }



            // The pending resignations are read once, and each is then handled in its own payroll
            // transaction in the loop below.
            var resignationRequestList = DapperDataLayer.Query<ResignationRequestModel>(connectionString, stb.ToString()).ToList();

            if (resignationRequestList.Count == 0)
            {
                return;
            }
            // The setting key is the enum member's name, built by Convert.ToString on
            // ConfigParametersKeys.WFStopSalary.
            StringBuilder sqlStrSetting = new StringBuilder();

            sqlStrSetting.Append(" Select ConfigValue from ConfigParameter where configkey='" + Convert.ToString(ConfigParametersKeys.WFStopSalary) + "'");

            // Convert.ToBoolean turns a missing row (null) into false and throws on text other
            // than "True" or "False", in any letter case. The flag is read once and applies to
            // every request in this run.
            bool allowStopSalary = Convert.ToBoolean(DapperDataLayer.Query<string>(connectionString, sqlStrSetting.ToString()).FirstOrDefault());
            foreach (var resignationRequest in resignationRequestList)
            {

                // result and existingCount are reset per request, and together they decide below
                // whether the scope completes and the branch row is marked synced.
                int result = 0;
                int existingCount = 0;

                // CreatedByUserName is looked up by user code in SecurityUser and is null when no
                // user matches. It is inserted into payroll by SaveResignationRequest.
                resignationRequest.CreatedByUserName = DapperDataLayer.Query<string>(connectionString, $@"SELECT  UserName from dbo.SecurityUser where SecurityUserCode={resignationRequest.CreatedBy}").FirstOrDefault();

               

                if (resignationRequest.ModifiedBy != null)
                {
                    resignationRequest.ModifiedByUserName = DapperDataLayer.Query<string>(connectionString, $@"SELECT  UserName from dbo.SecurityUser where SecurityUserCode={resignationRequest.ModifiedBy}").FirstOrDefault();
                }

                // The aliases rename branch signature columns to the property names of
                // ResignationRequestsSignatureModel. Those properties then bind to the payroll
                // insert below, with LinkSerial carrying the branch ResignationRequestCode.
                StringBuilder stbSignature = new StringBuilder();
                stbSignature.Append("SELECT ResignationRequestCode AS LinkSerial,StepNumber AS SignerNumber,SecurityUser.UserName AS UserName,");
                stbSignature.Append("SecurityUser.Name AS UserFullName,SecurityUser.Arabic_Name AS UserArabic_Name,Approved,SignatureDate AS SignDate,");
                stbSignature.Append("Turn,SignatureDateHijri AS SignDatehijri,SignatureTime AS SignTime,SignatureComment AS SignComment");
                stbSignature.Append(" FROM dbo.WF_ResignationRequestSignature");
                // A LEFT JOIN keeps a signature row even when its UserCode has no SecurityUser
                // match. The user name columns are then null.
                stbSignature.Append(" LEFT JOIN SecurityUser ON SecurityUser.SecurityUserCode=WF_ResignationRequestSignature.UserCode");
                stbSignature.Append($" WHERE ResignationRequestCode={resignationRequest.ResignationRequestCode}");
                var signatureList = DapperDataLayer.Query<ResignationRequestsSignatureModel>(connectionString, stbSignature.ToString()).ToList();


                // Signatures are loaded before this scope opens. Only the payroll writes run
                // inside the transaction.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required))
                {
                    using (IDbConnection payrollDB = new SqlConnection(payrollConnectionString))
                    {



                        // A resignation is treated as already copied when payroll holds one for
                        // the same employee and resignation date; then nothing is written and the
                        // request is only marked synced.
                        existingCount = payrollDB.Query<int>(@"SELECT  EmployeeCode from dbo.WF_ResignationRequest where EmployeeCode=@EmployeeCode and ResignationDate=@ResignationDate ", new { EmployeeCode = resignationRequest.EmployeeCode, ResignationDate = resignationRequest.ResignationDate }).Count();
                        if (existingCount == 0)
                        {
                            // Single quotes in the comment become backticks before the insert. A
                            // null comment stays null.
                            resignationRequest.Comment = resignationRequest.Comment?.Replace("'", "`");
                            resignationRequest.Closed = false;
                            // MDT is set to the local time of the copy and is stored in payroll
                            // through SaveResignationRequest.
                            resignationRequest.MDT = DateTime.Now;
                            // The header is inserted first, and its row count starts result. Each
                            // signature and the stop-salary update add to it.
                            result = SaveResignationRequest(resignationRequest, payrollDB);
                            // Signatures are inserted only on the new-resignation path. A
                            // resignation that already exists in payroll gets no new signature
                            // rows.
                            foreach (var signature in signatureList)
                            {
                                signature.MDT = DateTime.Now;
                                StringBuilder stbInsert = new StringBuilder();
                                stbInsert.Append("INSERT INTO dbo.ResignationRequestsSignatures ");
                                stbInsert.Append("(LinkSerial,SignerNumber,UserName,UserFullName,UserArabic_Name,Approved,Turn,SignDate,");
                                stbInsert.Append("SignDateHijri,SignTime,SignComment) ");
                                stbInsert.Append("VALUES(@LinkSerial,@SignerNumber,@UserName,@UserFullName,@UserArabic_Name,@Approved,@Turn,@SignDate,");
                                stbInsert.Append("@SignDateHijri,@SignTime,@SignComment)");

                                result = result + payrollDB.Execute(stbInsert.ToString(), signature);
                            }
                            if (allowStopSalary)
                            {

                                // StopSalaryReason is the fixed text 'Resignation Request'.
                                // Because this update shares the scope, it rolls back together
                                // with the resignation if the scope does not complete.
                                result = result + payrollDB.Execute("Update dbo.Employees  set StopSalary=1,StopSalaryReason='Resignation Request' where EmployeeCode=@EmployeeCode ", new { EmployeeCode = resignationRequest.EmployeeCode });
                            }



                        }

                    }

                    // The continue leaves the scope undisposed-complete, so the transaction rolls
                    // back and IsSynced stays 0; the request is retried next run. A matching row
                    // already in payroll falls through and the request is marked synced.
                    if (result == 0 && existingCount == 0)
                    {
                        continue;
                    }

                    // This is reached when rows were written, or when a matching resignation
                    // already existed, in which case the scope has nothing to commit.
                    scope.Complete();


                }

                // Marking synced happens only for requests that did not take the continue above,
                // unlike the new-hire method.
                DapperDataLayer.Execute(connectionString, $@"update WF_ResignationRequest set  IsSynced =1 where ResignationRequestCode={resignationRequest.ResignationRequestCode}");
            }

        }

        /// <summary>
        /// Inserts one resignation header into payroll through the given connection, which the
        /// caller opened inside its TransactionScope. It returns Dapper's affected-row count, which
        /// becomes the caller's starting result.
        /// </summary>
        private static int SaveResignationRequest(ResignationRequestModel resignationRequest, IDbConnection db)
        {
            StringBuilder stb = new StringBuilder();
            stb.Append("INSERT INTO dbo.WF_ResignationRequest ");
            stb.Append("(ResignationRequestCode,EmployeeCode,ResignationDate,ResignationDateHijri,Comment,ResignationCode,TrackCode,DepartmentApproval,");
            stb.Append("CancelRequestNumber,CreatedByUserName,CreatedBy,CreationDate,CreationDateHijri,Closed,MainType,ModifiedByUserName,ModificationDate,");
            stb.Append("ModificationDateHijri,PostingDate,PostingDateHijri,AttachementFilePath,MDT) ");
            stb.Append("VALUES(@ResignationRequestCode,@EmployeeCode,@ResignationDate,@ResignationDateHijri,@Comment,@ResignationCode,@TrackCode,@DepartmentApproval,");
            stb.Append("@CancelRequestNumber,@CreatedByUserName,@CreatedBy,@CreationDate,@CreationDateHijri,@Closed,@MainType,@ModifiedByUserName,@ModificationDate,");
            stb.Append("@ModificationDateHijri,@PostingDate,@PostingDateHijri,@AttachementFilePath,@MDT)");

           // Each @name binds to the ResignationRequestModel property of the same name, including
           // the user names and MDT that the caller filled in.
           return db.Execute(stb.ToString(), resignationRequest);

        }


        /// <summary>
        /// Public entry for Symphony overtime. It runs the shared routine against the
        /// WF_OverTimeSymphonyRequest branch table.
        /// </summary>
        public void SyncOverTimeSymphonyRequestWithPayRoll(string connectionString, string payrollConnectionString, long overTimeRequestId)
        {
            SyncOverTimeSymphonyRequestWithPayRoll(connectionString, payrollConnectionString, overTimeRequestId, "WF_OverTimeSymphonyRequest");
        }

        /// <summary>
        /// The Symphony path on a given branch table: WF_OverTimeSymphonyRequest, or WF_OverTimeRequest
        /// for SyncOverTimeRequestWithPayRoll.
        /// </summary>
        private void SyncOverTimeSymphonyRequestWithPayRoll(string connectionString, string payrollConnectionString, long overTimeRequestId, string branchTable)
        {

            StringBuilder stb = new StringBuilder();


            // ISNULL turns a missing EmployeeId into 0 at the database. The mapping below also
            // applies ?? 0, so EmployeeCode is never null.
            stb.Append("SELECT OverTimeRequestId, ISNULL(EmployeeId, 0) EmployeeId, RecordAddBy, RecordAddDate, ");
            stb.Append("DepartmentApproval, HRApproval, HRApprovalUserId, HRApprovalDate, HRApprovalComment, ");
            stb.Append("RequesStatus, CancelRequestNumber, AddDateHijri, HRApprovalDateHijri, TrackCode, ");
            stb.Append("RequestReason, RequestDate, MinutesCount, RecordLastChangeBy, RecordChangeDate, Closed, ");
            stb.Append("RequestDateHijri, PYear, Period, MainType, TimeFrom, TimeTo, OvertimeTypeCode, ");
            stb.Append("MinutesCountAfterFactor, Cost, HoursCountAfterFactor, SectionCode, SectionCodeRequest ");
            // The table name is put into the SQL text, since a table name cannot be a query
            // parameter. The final IsSynced update uses the same table.
            stb.Append($"FROM dbo.{branchTable} ");
            stb.Append(" WHERE DepartmentApproval=1 and IsSynced=0 ");


            if (overTimeRequestId > 0)
            {
                // A positive id limits the run to that one request, and 0 or less leaves every
                // pending row in scope.
                stb.AppendLine($" and OverTimeRequestId={overTimeRequestId} ");
            }



            var symphonyRequestList = DapperDataLayer.Query<OverTimeSymphonyRequestModel>(connectionString, stb.ToString()).ToList();
            // An empty result returns before the mapping or any payroll connection.
            if (symphonyRequestList.Count == 0)
            {
                return;
            }

            // Maps each branch row to the payroll OverTimeRequestModel. Serial and
            // OverTimeRequestId are both cast to int from the branch id. RequestDate keeps only
            // the date part. Approved1 carries the department approval, which the query fixed at
            // 1. Approved2 is always 0.
            var overTimeRequestList = symphonyRequestList.Select(s => new OverTimeRequestModel
            {

                Serial = (int)s.OverTimeRequestId,
                OverTimeRequestId = (int)s.OverTimeRequestId,
                EmployeeCode = s.EmployeeId ?? 0,
                RequestDate = s.RequestDate.Date,
                MinutesCount = s.MinutesCount,
                RequesStatus = s.RequesStatus,
                RequestDateHijri = s.RequestDateHijri,
                Approved1 = s.DepartmentApproval,
                Approved2 = 0,
                Approved2Comment = s.HRApprovalComment,
                Approved2Date = s.HRApprovalDate,
                RecordChangeDate = s.RecordChangeDate,
                RecordAddDate = s.RecordAddDate,
                RequestReason =s.RequestReason!=null? s.RequestReason.Replace("'", "`"):"",
                TimeFrom =s.TimeFrom==null?string.Empty :$"{s.TimeFrom}".Substring(0,5),
                TimeTo = s.TimeTo == null ? string.Empty : $"{s.TimeTo}".Substring(0, 5),
                OvertimeTypeCode = s.OvertimeTypeCode,
                MinutesCountAfterFactor = s.MinutesCountAfterFactor,
                Cost =s.Cost,
                HoursCountAfterFactor = s.HoursCountAfterFactor,
                SectionCode = s.SectionCode,
                SectionCodeRequest = s.SectionCodeRequest

            }).ToList();


            foreach (var overTimeRequest in overTimeRequestList)
            {
                // Reset per request, like the resignation loop. A zero result with no existing row
                // leaves the request unsynced for the next run.
                int result = 0;
                int existingCount = 0;
                // One scope per request keeps a failure on one overtime request from undoing the
                // ones already committed.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required))
                {
                    using (IDbConnection payrollDB = new SqlConnection(payrollConnectionString))
                    {

                        // Serial equals the branch OverTimeRequestId, so an existing payroll row
                        // with that serial means the request is not inserted again, only marked synced.
                        existingCount = payrollDB.Query<int>(@"SELECT  Serial from dbo.OverTimeRequests where Serial=@serial  ", new { serial = overTimeRequest.Serial }).Count();
                        if (existingCount == 0)
                        {

                            // The returned value becomes result. If it is 0, the scope is not
                            // completed and the continue below skips the IsSynced update.
                            result = SaveOverTimeSymphonyRequest(overTimeRequest, payrollDB);
                        }

                    }

                    if (result == 0 && existingCount == 0)
                    {
                        continue;
                    }
                    // Completes both on a successful insert and when the serial was already
                    // present, so a duplicate request is still marked synced.
                    scope.Complete();

                }

                // The branch id is written into the SQL text, and the table name is the same
                // branchTable value the rows were read from.
                DapperDataLayer.Execute(connectionString, $@"update {branchTable} set  IsSynced =1 where OverTimeRequestId={overTimeRequest.OverTimeRequestId}");
            }


        }

    }
}
