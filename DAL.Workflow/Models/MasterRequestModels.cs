/*
 * Holds the flat row shapes for master requests and the payroll records they produce, with no
 * logic in any type. Most detail types derive from MasterRequestModel, so they share its
 * MasterRequestCode, Serial and MDT and add only their own employee, position, period or date
 * fields. The NewJob, Rehire and RenewContract request models stand alone and repeat
 * MasterRequestCode without a Serial. RehireModel and ContractDataModel pair the values before a
 * change with those after it.
 */
using System;

namespace DAL.Workflow.Models
{
    /// <summary>
    /// Does not derive from MasterRequestModel, so it has no Serial and declares its own
    /// MasterRequestCode and MDT.
    /// </summary>
    public class NewJobRequestModel
    {
        public long MasterRequestCode { get; set; }
        public byte? LevelCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string SectionCode { get; set; }
        public int? EmployeeGradeCode { get; set; }
        public string PositionCode { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so a row that never sets it holds DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime MDT { get; set; }
    }

    public class RehireEmployeeRequestModel
    {
        public long MasterRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public int? ContractCode { get; set; }
        /// <summary>
        /// HiringDate may be null while ContractDate and ContractExpiryDate cannot; MDT is nullable
        /// here, unlike in NewJobRequestModel.
        /// </summary>
        public DateTime? HiringDate { get; set; }
        public DateTime ContractDate { get; set; }
        public DateTime ContractExpiryDate { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// The Hijri text is kept beside the DateTime values, and nothing in this type keeps the
        /// two in step.
        /// </summary>
        public string ContractDateHijri { get; set; }
        public string ContractExpiryDateHijri { get; set; }
        public DateTime? MDT { get; set; }
    }

    /// <summary>
    /// The employee's payroll data before a rehire, and the rehire history row made from it.
    /// </summary>
    public class RehireModel
    {
        /// <summary>
        /// The Old properties hold the values before the rehire and the New properties those after.
        /// Everything except Serial, EmployeeCode, AddDate and MDT is nullable, so any single value
        /// may be absent.
        /// </summary>
        public int Serial { get; set; }
        public int EmployeeCode { get; set; }
        public DateTime AddDate { get; set; }
        public DateTime? OldHiringDate { get; set; }
        public DateTime? OldResignationDate { get; set; }
        public DateTime? OldContractDate { get; set; }
        public DateTime? OldContractExpireDate { get; set; }
        public int? OldResignationCode { get; set; }
        public string OldResignationComment { get; set; }
        public DateTime? NewHiringDate { get; set; }
        public DateTime? NewContractDate { get; set; }
        public DateTime? NewContractExpireDate { get; set; }
        public string RehireReason { get; set; }
        public DateTime MDT { get; set; }
    }

    public class RenewContractRequestModel
    {
        public long MasterRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        /// <summary>
        /// ContractCode and both contract dates are nullable, so a renewal row may carry only some
        /// of them.
        /// </summary>
        public int? ContractCode { get; set; }
        public DateTime? ContractFromDate { get; set; }
        public DateTime? ContractToDate { get; set; }
        public string ContractFromDateHijri { get; set; }
        public string ContractToDateHijri { get; set; }
        public DateTime MDT { get; set; }
    }

    /// <summary>
    /// The employee's contract before a renewal, and the ContractsRenewal row made from it.
    /// </summary>
    public class ContractDataModel
    {
        public int Serial { get; set; }
        public int EmployeeCode { get; set; }
        public int? ContractCode { get; set; }
        /// <summary>
        /// The Old values describe the contract being renewed and the New values its replacement;
        /// DocumentationDone defaults to false.
        /// </summary>
        public DateTime? ContractFromDateOld { get; set; }
        public DateTime? ContractToDateOld { get; set; }
        public int? ContractCodeNew { get; set; }
        public DateTime? ContractDateNew { get; set; }
        public DateTime? ContractExpireDateNew { get; set; }
        public bool DocumentationDone { get; set; }
        public DateTime? MDT { get; set; }
    }

    /// <summary>
    /// A detail row of a master request (WF_MasterRequests).
    /// </summary>
    public class MasterRequestModel
    {
        /// <summary>
        /// Every detail type deriving from this one inherits these three properties.
        /// </summary>
        public long MasterRequestCode { get; set; }
        public int Serial { get; set; }
        public DateTime MDT { get; set; }
    }

    public class BudgetRequestModel : MasterRequestModel
    {
        public string PositionCode { get; set; }
        public string SectionCode { get; set; }
    }

    public class BackToWorkRequestModel : MasterRequestModel
    {
        public int EmployeeCode { get; set; }
        public long VacationRequestId { get; set; }
        public DateTime? BackToWorkDate { get; set; }
    }

    /// <summary>
    /// A social care, monthly effects or bonus row: one payroll transaction.
    /// </summary>
    public class TransactionRequestModel : MasterRequestModel
    {
        /// <summary>
        /// Shares EmployeeCode, BandCode, Amount, PYear and Period with TransactionsModel, which
        /// carries WebLinkSerial and AddBy instead of the master request keys.
        /// </summary>
        public int EmployeeCode { get; set; }
        public int BandCode { get; set; }
        /// <summary>
        /// Amount is a non-nullable decimal, so an unset amount reads as 0.
        /// </summary>
        public decimal Amount { get; set; }
        public int? PYear { get; set; }
        /// <summary>
        /// Period is a byte, so it holds 0 to 255, and both it and PYear may be null.
        /// </summary>
        public byte? Period { get; set; }
    }

    public class AssignmentRequestModel : MasterRequestModel
    {
        public int EmployeeCode { get; set; }
        public string PositionCode { get; set; }
        public string SectionCode { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
    }

    public class TransferRequestModel : MasterRequestModel
    {
        public int EmployeeCode { get; set; }
        /// <summary>
        /// The location is a byte code, while the division, department and section codes are
        /// strings.
        /// </summary>
        public byte? LocationCode { get; set; }
        public string DivisionCode { get; set; }
        public string DepartmentCode { get; set; }
        public string SectionCode { get; set; }
        public DateTime? TransferDate { get; set; }
    }

    public class TimeSheetRequestModel : MasterRequestModel
    {
        public int EmployeeCode { get; set; }
        public int? PYear { get; set; }
        public byte? Period { get; set; }
        public int? WorkDays { get; set; }
        public int? AbsenceDays { get; set; }
    }

    public class ChangeEmployeeDataRequestModel : MasterRequestModel
    {
        public int EmployeeCode { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string CurrentAddress { get; set; }
        public int? MaritalCode { get; set; }
    }
}
