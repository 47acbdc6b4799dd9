/*
 * Defines the two shapes an overtime request takes. The branch row is keyed by a long id, holds
 * TimeSpan times and has department and HR approval flags. The payroll row is keyed by an int id,
 * holds its times as text and has two numbered approval steps. The type, factor, cost and section
 * fields match by name and type in both, but the ids, employee fields and times differ in type, so
 * copying one shape into the other has to convert them.
 */
using System;

namespace DAL.Workflow.Models
{
    /// <summary>
    /// A branch overtime request, read from WF_OverTimeSymphonyRequest or WF_OverTimeRequest.
    /// </summary>
    public class OverTimeSymphonyRequestModel
    {
        /// <summary>
        /// A long, while the payroll OverTimeRequestId is an int, so ids above 2,147,483,647 do not
        /// fit there.
        /// </summary>
        public long OverTimeRequestId { get; set; }
        /// <summary>
        /// Nullable here, while the payroll EmployeeCode is a plain int, so a null has no
        /// counterpart in that shape.
        /// </summary>
        public int? EmployeeId { get; set; }
        public int? RecordAddBy { get; set; }
        public DateTime? RecordAddDate { get; set; }
        /// <summary>
        /// The department and HR approvals are separate byte flags, each null until it is set.
        /// </summary>
        public byte? DepartmentApproval { get; set; }
        public byte? HRApproval { get; set; }
        public int? HRApprovalUserId { get; set; }
        public DateTime? HRApprovalDate { get; set; }
        public string HRApprovalComment { get; set; }
        public byte? RequesStatus { get; set; }
        public long? CancelRequestNumber { get; set; }
        public string AddDateHijri { get; set; }
        public string HRApprovalDateHijri { get; set; }
        public int? TrackCode { get; set; }
        public string RequestReason { get; set; }
        /// <summary>
        /// The only non-nullable date in this shape, so an unset value is DateTime.MinValue.
        /// </summary>
        public DateTime RequestDate { get; set; }
        public int? MinutesCount { get; set; }
        public int? RecordLastChangeBy { get; set; }
        public DateTime? RecordChangeDate { get; set; }
        public byte? Closed { get; set; }
        public string RequestDateHijri { get; set; }
        public int? PYear { get; set; }
        public byte? Period { get; set; }
        public byte? MainType { get; set; }
        /// <summary>
        /// The times are TimeSpan values here but strings in OverTimeRequestModel.
        /// </summary>
        public TimeSpan? TimeFrom { get; set; }
        public TimeSpan? TimeTo { get; set; }
        public int? OvertimeTypeCode { get; set; }
        public int? MinutesCountAfterFactor { get; set; }
        public decimal? Cost { get; set; }
        public decimal? HoursCountAfterFactor { get; set; }
        public string SectionCode { get; set; }
        public string SectionCodeRequest { get; set; }
    }

    /// <summary>
    /// A payroll OverTimeRequests row.
    /// </summary>
    public class OverTimeRequestModel
    {
        public int Serial { get; set; }
        public int OverTimeRequestId { get; set; }
        public int EmployeeCode { get; set; }
        public DateTime RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public string RequestReason { get; set; }
        public int? MinutesCount { get; set; }
        public byte? RequesStatus { get; set; }
        public int? StepNumber { get; set; }
        public int? TrackCode { get; set; }
        public int? RecordAddBy { get; set; }
        public DateTime? RecordAddDate { get; set; }
        public int? RecordLastChangeBy { get; set; }
        public DateTime? RecordChangeDate { get; set; }
        public string AddDateHijri { get; set; }
        /// <summary>
        /// Approved1 and Approved2 each carry a flag, user name, date, Hijri date and comment;
        /// FinalApprovalModel reuses the Approved2Date and Approved2Comment names.
        /// </summary>
        public byte? Approved1 { get; set; }
        public string Approved1UserFullName { get; set; }
        public DateTime? Approved1Date { get; set; }
        public string Approved1DateHijri { get; set; }
        public string Approved1Comment { get; set; }
        public byte? Approved2 { get; set; }
        public string Approved2UserFullName { get; set; }
        public DateTime? Approved2Date { get; set; }
        public string Approved2DateHijri { get; set; }
        public string Approved2Comment { get; set; }
        public string TimeFrom { get; set; }
        public string TimeTo { get; set; }
        public int? OvertimeTypeCode { get; set; }
        public int? MinutesCountAfterFactor { get; set; }
        public decimal? Cost { get; set; }
        public decimal? HoursCountAfterFactor { get; set; }
        public string SectionCode { get; set; }
        public string SectionCodeRequest { get; set; }
    }
}
