-- Stand-in for SQL Server: the payroll database on PostgreSQL, with every table and column that the
-- DAL's SQL touches. Loading it again drops and recreates schema dbo.
set client_min_messages = warning;
drop schema if exists dbo cascade;
create schema dbo;
set search_path = dbo, public;
create function dbo.isnull(anycompatible, anycompatible) returns anycompatible language sql immutable as 'select coalesce($1, $2)';

create table Employees (
    EmployeeCode int, PositionCode varchar, LevelCode smallint, LocationCode smallint, DivisionCode varchar,
    DepartmentCode varchar, SectionCode varchar, HiringDate timestamp, ResignationDate timestamp,
    ResignationCode int, ResignationComment varchar, ContractCode int, ContractDate timestamp,
    ContractExpireDate timestamp, ContractDateHijri varchar, ContractExpireDateHijri varchar, Active smallint,
    New smallint, StopSalary smallint, StopSalaryReason varchar, Mobile varchar, Email varchar,
    CurrentAddress varchar, MaritalCode int, MDT timestamp);
create table TimePermissions (
    MySerial int, EmployeeCode int, Reason varchar, PermissionsDate timestamp, TimeFrom varchar, TimeTo varchar,
    TotalMinutes int, TotalMinutesActual int, AddDate timestamp, ChangeDate timestamp, MainType smallint,
    ComeLateOrOutEarly smallint, TimePermissionCode smallint, Closed smallint, EquivalentDate timestamp,
    Approved1 smallint, Approved1Date timestamp, Approved1Comment varchar, Approved2 smallint,
    Approved2Date timestamp, Approved2Comment varchar, Status int, CurrentBalance numeric(18,3),
    NewBalance numeric(18,3), PermissionsDateHijri varchar, PYear int, Period smallint,
    InsteadOfTimeSignCode smallint, PartCode int, MDT timestamp, WebLinkSerial int);
create table VacationRequest (
    WebLinkSerial bigint, Serial double precision, VacationCode smallint, EmployeeCode int, FromDate timestamp,
    ToDate timestamp, DaysCount numeric(18,3), Comment varchar, AddBy varchar, AddDate timestamp,
    ToUserNameSigner varchar, Approved1 smallint, Approved1UserFullName varchar, Approved1Date timestamp,
    Approved1Comment varchar, Approved2 smallint, Approved2UserFullName varchar, Approved2Date timestamp,
    Approved2Comment varchar, MainType smallint, BusTicketFrom varchar, BusTicketTo varchar, Status smallint,
    BusDirectionCode int, CalcelLink double precision, CancelRequestNumber bigint, LeaveTransactionSerial int,
    CurrentBalance numeric(18,3), NewBalance numeric(18,3), FromDateHijri varchar, ToDateHijri varchar,
    AddDateHijri varchar, Approved1DateHijri varchar, Approved2DateHijri varchar, ReplacementEmployeeCode int,
    RequesStatus smallint, TrackCode int, StepNumber int, SalaryAdvanceRequired boolean, AirTicketRequired boolean,
    Canceled smallint, UnitNumber bigint, MDT timestamp, BackToWorkDate timestamp);
create table VacationsRequestsSignatures (
    LinkSerial int, SignerNumber int, UserName varchar, UserFullName varchar, UserArabic_Name varchar,
    Approved boolean, SignDate timestamp, SignTime time, SignComment varchar, Turn int, SignDatehijri varchar,
    MDT timestamp);
create table Closing (
    PYear int, Period smallint);
create table WebTransactions (
    EmployeeCode int, BandCode int, Amount numeric(18,3), PYear int, Period smallint, WebLinkSerial bigint,
    AddBy varchar, MDT timestamp);
create table Transactions (like WebTransactions including all);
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
    BasicMaxLimit numeric(18,3), VariableMaxLimit numeric(18,3), CreatedByUserName varchar,
    ModifiedByUserName varchar, IDTypeCode int, IDCityCode int, PassportNumber varchar, PassportIssueFromAR varchar,
    PassportIssueFromEN varchar, PassportIssueDate timestamp, PassportIssueDateHijri varchar,
    PassportExpireDate timestamp, PassportExpireDateHijri varchar, IDPoliceStation varchar, AirTicketAdultCount int,
    AirTicketChildCount int, AirTicketInfantCount int, AirTicketForEveryYearCode int, TicketTypeCode int,
    ClassTypeCode int, EmploymentStatusCode int, HousingAmount numeric(18,3), EducationAllowanceAmount numeric(18,3),
    NoEligibleDependent int, OvertimeEligibility boolean, DestinationAirlineCode int, TicketReservationTypeCode int,
    ReligionCode int, CurrentAddress varchar, IDAddress varchar, CubeIssueDate timestamp, CubeIssuePlace varchar,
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
    EntryDateHijri varchar, EstablishmentCode int, VisaNumber varchar, Email varchar, Mobile varchar);
create table WF_SalaryDetail (
    SalaryDetailCode serial, BandCode int, Amount numeric(18,3), CurrencyCode int, LocalAmount numeric(18,3),
    Insurable boolean, NewHireRequestCode bigint, LocalAmountNumberingEn varchar, LocalAmountNumberingAr varchar);
create table WF_ResignationRequest (
    ResignationRequestCode bigint, EmployeeCode int, ResignationDate timestamp, ResignationDateHijri varchar,
    Comment varchar, ResignationCode int, TrackCode int, DepartmentApproval smallint, CancelRequestNumber bigint,
    HRApproval smallint, HRApprovalUserCode int, HRApprovalDate timestamp, HRApprovalComment varchar,
    HRApprovalDateHijri varchar, CreatedByUserName varchar, CreatedBy int, CreationDate timestamp,
    CreationDateHijri varchar, Closed boolean, MainType smallint, ModifiedBy int, ModifiedByUserName varchar,
    ModificationDate timestamp, ModificationDateHijri varchar, PostingDate timestamp, PostingDateHijri varchar,
    AttachementFilePath varchar, MDT timestamp);
create table ResignationRequestsSignatures (
    LinkSerial bigint, SignerNumber int, UserName varchar, UserFullName varchar, UserArabic_Name varchar,
    Approved boolean, Turn int, SignDate timestamp, SignDateHijri varchar, SignTime time, SignComment varchar,
    MDT timestamp);
create table OverTimeRequests (
    Serial int, EmployeeCode int, RequestDate timestamp, RequestDateHijri varchar, RequestReason varchar,
    MinutesCount int, RequesStatus smallint, StepNumber int, TrackCode int, RecordAddBy int, RecordAddDate timestamp,
    RecordLastChangeBy int, RecordChangeDate timestamp, AddDateHijri varchar, Approved1 smallint,
    Approved1UserFullName varchar, Approved1Date timestamp, Approved1DateHijri varchar, Approved1Comment varchar,
    Approved2 smallint, Approved2UserFullName varchar, Approved2Date timestamp, Approved2DateHijri varchar,
    Approved2Comment varchar, TimeFrom varchar, TimeTo varchar, OvertimeTypeCode int, MinutesCountAfterFactor int,
    Cost numeric(18,3), HoursCountAfterFactor numeric(18,3), SectionCode varchar, SectionCodeRequest varchar);
create table Positions (
    PositionCode varchar, Name varchar, Arabic_Name varchar, LevelCode smallint, GradeCode int, MDT timestamp);
create table Budget (
    PositionCode varchar, SectionCode varchar, MDT timestamp);
create table Rehire (
    Serial int, EmployeeCode int, AddDate timestamp, OldHiringDate timestamp, OldResignationDate timestamp,
    OldContractDate timestamp, OldContractExpireDate timestamp, OldResignationCode int,
    OldResignationComment varchar, NewHiringDate timestamp, NewContractDate timestamp,
    NewContractExpireDate timestamp, RehireReason varchar, MDT timestamp);
create table EmployeeResignationReasons (
    EmployeeCode int, ResignationReasonCode int);
create table ContractsRenewal (
    Serial int, EmployeeCode int, ContractCodeOld int, ContractDateOld timestamp, ContractExpireDateOld timestamp,
    ContractCodeNew int, ContractDateNew timestamp, ContractExpireDateNew timestamp, MDT timestamp,
    DocumentationDone boolean);
create table CompensationRequests (
    Serial int, EmployeeCode int, DayOfRestDate timestamp, CompensationDate timestamp, Reason varchar,
    Approved1 smallint, Approved2 smallint, Approved2Date timestamp, Approved2Comment varchar, WebLinkSerial bigint,
    MDT timestamp);
create table FingerPrintRequests (
    Serial int, EmployeeCode int, FingerPrintDate timestamp, TimeIn varchar, TimeOut varchar, Reason varchar,
    WebLinkSerial bigint, MDT timestamp);
create table Loans (
    Serial int, EmployeeCode int, Amount numeric(18,3), InstallmentsCount int, PYear int, Period smallint,
    Reason varchar, WebLinkSerial bigint, MDT timestamp);
create table Penalties (
    Serial int, EmployeeCode int, PenaltyCode int, PenaltyDate timestamp, DaysCount int, Amount numeric(18,3),
    Reason varchar, WebLinkSerial bigint, MDT timestamp);
create table Promotions (
    Serial int, EmployeeCode int, PositionCodeOld varchar, LevelCodeOld smallint, PositionCodeNew varchar,
    LevelCodeNew smallint, PromotionDate timestamp, WebLinkSerial bigint, MDT timestamp);
create table AirTicketRequests (
    Serial int, EmployeeCode int, TravelDate timestamp, ReturnDate timestamp, AdultCount int, ChildCount int,
    InfantCount int, WebLinkSerial bigint, MDT timestamp);
create table Assignments (
    Serial int, EmployeeCode int, PositionCode varchar, SectionCode varchar, FromDate timestamp, ToDate timestamp,
    MDT timestamp);
create table Transfers (
    Serial int, EmployeeCode int, LocationCodeOld smallint, LocationCodeNew smallint, DivisionCodeOld varchar,
    DivisionCodeNew varchar, DepartmentCodeOld varchar, DepartmentCodeNew varchar, SectionCodeOld varchar,
    SectionCodeNew varchar, TransferDate timestamp, MDT timestamp);
create table TimeSheets (
    Serial int, EmployeeCode int, PYear int, Period smallint, WorkDays int, AbsenceDays int, MDT timestamp);
