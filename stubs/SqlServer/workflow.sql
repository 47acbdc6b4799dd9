-- Stand-in for SQL Server: the workflow database on PostgreSQL, with every table and column that the
-- DAL's SQL touches. Loading it again drops and recreates schema dbo.
set client_min_messages = warning;
drop schema if exists dbo cascade;
create schema dbo;
set search_path = dbo, public;
create function dbo.isnull(anycompatible, anycompatible) returns anycompatible language sql immutable as 'select coalesce($1, $2)';

create table ConfigParameter (
    ConfigKey varchar, ConfigValue varchar);
create table SecurityUser (
    SecurityUserCode int, UserName varchar, Name varchar, Arabic_Name varchar);
create table Employees (
    EmployeeCode int, LevelCode smallint);
create table WF_SyncLogException (
    RequestTypeCode int, RequestId bigint, Exception varchar, CreationDate timestamp);
create table WF_PermissionRequest (
    PermissionRequestId bigint, EmployeeId int, AddBy int, AddDate timestamp, DepartmentApproval smallint,
    HRApproval smallint, HRApprovalUserId int, HRApprovalDate timestamp, HRApprovalComment varchar,
    MainType smallint, Status smallint, CancelRequestNumber bigint, AddDateHijri varchar,
    HRApprovalDateHijri varchar, TrackCode int, Reason varchar, PermissionsDate timestamp, TimeFrom time,
    TimeTo time, TotalMinutes int, TotalMinutesActual int, LastChangeBy int, ChangeDate timestamp,
    ComeLateOrOutEarly smallint, TimePermissionCode smallint, Closed smallint, EquivalentDate timestamp,
    CurrentBalance numeric(18,3), NewBalance numeric(18,3), PermissionsDateHijri varchar, PYear int, Period smallint,
    InsteadTimeSignCode smallint, PartShiftNo int, IsSynced smallint default 0);
create table WF_VacationRequest (
    VacationRequestId bigint, VacationTypeId smallint, EmployeeId int, FromDate timestamp, ToDate timestamp,
    DaysCount numeric(18,3), EffectDaysCount numeric(18,3), Comment varchar, AddBy int, AddDate timestamp,
    DepartmentApproval smallint, HRApproval smallint, HRApprovalUserId int, HRApprovalDate timestamp,
    HRApprovalComment varchar, MainType smallint, Status smallint, CalcelLink double precision,
    CancelRequestNumber bigint, CurrentBalance numeric(18,3), NewBalance numeric(18,3), FromDateHijri varchar,
    ToDateHijri varchar, AddDateHijri varchar, HRApprovalDateHijri varchar, ReplacementEmployeeCode int,
    RequesStatus smallint, TrackCode int, StepNumber int, SalaryAdvanceRequired boolean, AirTicketRequired boolean,
    Canceled smallint, UnitNumber bigint, ShowVacationTime boolean, MissionPlaceCode int, PYear int, Period smallint,
    IsSynced smallint default 0);
create table WF_VacationRequestSignature (
    VacationRequestId bigint, StepNumber int, UserId int, Approved boolean, SignatureDate timestamp,
    SignatureTime time, SignatureComment varchar, Turn int, SignatureDateHijri varchar);
create table WF_MissionPlace (
    MissionPlaceCode int, BandCode int);
create table WF_MissionPlaceLevel (
    MissionPlaceCode int, LevelCode int, Amount int);
create table WF_NewHireRequest (
    NewHireRequestCode bigint, TrackCode int, DepartmentApproval smallint, CancelRequestNumber bigint, CreatedBy int,
    CreationDate timestamp, CreationDateHijri varchar, Closed boolean, MainType smallint, ModifiedBy int,
    ModificationDate timestamp, ModificationDateHijri varchar, EmployeeCode int, Name varchar, Arabic_Name varchar,
    BirthDate timestamp, BirthDateHijri varchar, NationalityCode int, MaritalCode int, GenderCode int,
    LocationCode smallint, DivisionCode varchar, DepartmentCode varchar, SectionCode varchar, PositionCode varchar,
    LevelCode smallint, SecurityLevel int, CurrencyCode int, VacationCalcCode int, ContractCode int,
    GeneralTypeCode int, HRStatusCode int, HiringDate timestamp, HiringDateHijri varchar, ContractDate timestamp,
    ContractDateHijri varchar, ProbationEndDate timestamp, ProbationEndDateHijri varchar, ContractEndDate timestamp,
    ContractEndDateHijri varchar, TotalSalary numeric(18,3), TotalSalaryLocal numeric(18,3), InsuranceCode int,
    InsurerCode int, InsuranceNumber varchar, InsuranceDate timestamp, InsuranceDateHijri varchar,
    EmployeeBasic numeric(18,3), CompanyBasic numeric(18,3), EmployeeVariable numeric(18,3),
    CompanyVariable numeric(18,3), EmployeeTotal numeric(18,3), CompanyTotal numeric(18,3), HRApproval smallint,
    HRApprovalUserCode int, HRApprovalDate timestamp, HRApprovalComment varchar, HRApprovalDateHijri varchar,
    BasicMaxLimit numeric(18,3), VariableMaxLimit numeric(18,3), IDTypeCode int, IDCityCode int,
    PassportNumber varchar, PassportIssueFromAR varchar, PassportIssueFromEN varchar, PassportIssueDate timestamp,
    PassportIssueDateHijri varchar, PassportExpireDate timestamp, PassportExpireDateHijri varchar,
    IDPoliceStation varchar, AirTicketAdultCount int, AirTicketChildCount int, AirTicketInfantCount int,
    AirTicketForEveryYearCode int, TicketTypeCode int, ClassTypeCode int, EmploymentStatusCode int,
    HousingAmount numeric(18,3), EducationAllowanceAmount numeric(18,3), NoEligibleDependent int,
    OvertimeEligibility boolean, DestinationAirlineCode int, TicketReservationTypeCode int, ReligionCode int,
    CurrentAddress varchar, IDAddress varchar, CubeIssueDate timestamp, CubeIssuePlace varchar,
    CubeSavedDate timestamp, MilitaryCityCode int, MilitaryDate timestamp, MilitaryExpireDate timestamp,
    District varchar, CertificationNumber varchar, StandbyExpireDate timestamp, MilitaryCode int,
    CurrentAddressAr varchar, CityCode int, CubeCardNo varchar, IdNumber varchar, IdIssueFrom varchar,
    IdIssueFromArabic varchar, IdIssueDate timestamp, IdExpireDate timestamp, BirthCityCode int,
    BirthDestination varchar, BirthDestinationArabic varchar, IdIssueDateHijri varchar, IdExpireDateHijri varchar,
    ForeignerUserCode int, EmployeeImage bytea, CardNumber varchar, IssuePlace varchar, IssueDate timestamp,
    IssueDateHijri varchar, ExpireDate timestamp, ExpireDateHijri varchar, HealthInsuranceTypeCode int,
    ResidenceCode int, ResidenceNumber varchar, ResidenceJob varchar, ResidenceSource varchar,
    ResidenceIssueDate timestamp, ResidenceIssueDateHijri varchar, ResidenceExpireDate timestamp,
    ResidenceExpireDateHijri varchar, EntryNumber varchar, EntryPort varchar, EntryDate timestamp,
    EntryDateHijri varchar, EstablishmentCode int, VisaNumber varchar, Email varchar, Mobile varchar,
    IsSynced smallint default 0);
create table WF_SalaryDetail (
    SalaryDetailCode int, BandCode int, Amount numeric(18,3), CurrencyCode int, LocalAmount numeric(18,3),
    Insurable boolean, NewHireRequestCode bigint, LocalAmountNumberingEn varchar, LocalAmountNumberingAr varchar);
create table WF_ResignationRequest (
    ResignationRequestCode bigint, EmployeeCode int, ResignationDate timestamp, ResignationDateHijri varchar,
    Comment varchar, ResignationCode int, TrackCode int, DepartmentApproval smallint, CancelRequestNumber bigint,
    HRApproval smallint, HRApprovalUserCode int, HRApprovalDate timestamp, HRApprovalComment varchar,
    HRApprovalDateHijri varchar, CreatedBy int, CreationDate timestamp, CreationDateHijri varchar, Closed boolean,
    MainType smallint, ModifiedBy int, ModificationDate timestamp, ModificationDateHijri varchar,
    PostingDate timestamp, PostingDateHijri varchar, AttachementFilePath varchar, IsSynced smallint default 0);
create table WF_ResignationRequestSignature (
    ResignationRequestCode bigint, StepNumber int, UserCode int, Approved boolean, SignatureDate timestamp, Turn int,
    SignatureDateHijri varchar, SignatureTime time, SignatureComment varchar);
create table WF_OverTimeSymphonyRequest (
    OverTimeRequestId bigint, EmployeeId int, RecordAddBy int, RecordAddDate timestamp, DepartmentApproval smallint,
    HRApproval smallint, HRApprovalUserId int, HRApprovalDate timestamp, HRApprovalComment varchar,
    RequesStatus smallint, CancelRequestNumber bigint, AddDateHijri varchar, HRApprovalDateHijri varchar,
    TrackCode int, RequestReason varchar, RequestDate timestamp, MinutesCount int, RecordLastChangeBy int,
    RecordChangeDate timestamp, Closed smallint, RequestDateHijri varchar, PYear int, Period smallint,
    MainType smallint, TimeFrom time, TimeTo time, OvertimeTypeCode int, MinutesCountAfterFactor int,
    Cost numeric(18,3), HoursCountAfterFactor numeric(18,3), SectionCode varchar, SectionCodeRequest varchar,
    IsSynced smallint default 0);
create table WF_OverTimeRequest (like WF_OverTimeSymphonyRequest including all);
create table WF_CompensationRequestForADayOfRest (
    CompensationRequestForADayOfRestId bigint, EmployeeId int, DayOfRestDate timestamp, CompensationDate timestamp,
    Reason varchar, HRApproval smallint, HRApprovalDate timestamp, HRApprovalComment varchar,
    DepartmentApproval smallint, IsSynced smallint default 0);
create table WF_FingerPrintRequest (
    FingerPrintRequestId bigint, EmployeeId int, FingerPrintDate timestamp, TimeIn time, TimeOut time,
    Reason varchar, DepartmentApproval smallint, IsSynced smallint default 0);
create table WF_LoanRequest (
    LoanRequestId bigint, EmployeeId int, Amount numeric(18,3), InstallmentsCount int, PYear int, Period smallint,
    Reason varchar, DepartmentApproval smallint, IsSynced smallint default 0);
create table WF_PenaltyRequest (
    PenaltyRequestId bigint, EmployeeId int, PenaltyCode int, PenaltyDate timestamp, DaysCount int,
    Amount numeric(18,3), Reason varchar, DepartmentApproval smallint, IsSynced smallint default 0);
create table WF_PromotionRequest (
    PromotionRequestId bigint, EmployeeId int, PositionCode varchar, LevelCode smallint, PromotionDate timestamp,
    DepartmentApproval smallint, IsSynced smallint default 0);
create table WF_AirTicketRequest (
    AirTicketRequestCode bigint, EmployeeCode int, TravelDate timestamp, ReturnDate timestamp, AdultCount int,
    ChildCount int, InfantCount int, DepartmentApproval smallint, IsSynced smallint default 0);
create table WF_MasterRequests (
    MasterRequestCode bigint, RequestTypeCode int, DepartmentApproval smallint, MainType smallint,
    IsSynced smallint default 0, Canceled smallint, CancelRequestNumber bigint);
create table WF_NewJobRequest (
    MasterRequestCode bigint, LevelCode smallint, Name varchar, Arabic_Name varchar, SectionCode varchar,
    EmployeeGradeCode int);
create table WF_RehireEmployeeRequest (
    MasterRequestCode bigint, EmployeeCode int, ContractCode int, HiringDate timestamp, ContractDate timestamp,
    ContractExpiryDate timestamp, Notes varchar);
create table WF_RenewContractRequests (
    MasterRequestCode bigint, EmployeeCode int, ContractCode int, ContractFromDate timestamp,
    ContractToDate timestamp, IsDocumented smallint);
create table WF_BudgetRequest (
    MasterRequestCode bigint, PositionCode varchar, SectionCode varchar);
create table WF_BackToWorkRequest (
    MasterRequestCode bigint, EmployeeCode int, VacationRequestId bigint, BackToWorkDate timestamp);
create table WF_SocialCareRequest (
    MasterRequestCode bigint, EmployeeCode int, BandCode int, Amount numeric(18,3), PYear int, Period smallint);
create table WF_MonthlyEffectsRequest (like WF_SocialCareRequest including all);
create table WF_BonusRequest (like WF_SocialCareRequest including all);
create table WF_BonusRequestAppraisal (like WF_SocialCareRequest including all);
create table WF_AssignmentRequest (
    MasterRequestCode bigint, EmployeeCode int, PositionCode varchar, SectionCode varchar, FromDate timestamp,
    ToDate timestamp);
create table WF_TransferRequest (
    MasterRequestCode bigint, EmployeeCode int, LocationCode smallint, DivisionCode varchar, DepartmentCode varchar,
    SectionCode varchar, TransferDate timestamp);
create table WF_TimeSheetRequest (
    MasterRequestCode bigint, EmployeeCode int, PYear int, Period smallint, WorkDays int, AbsenceDays int);
create table WF_ChangeEmployeeDataRequest (
    MasterRequestCode bigint, EmployeeCode int, Mobile varchar, Email varchar, CurrentAddress varchar,
    MaritalCode int);
