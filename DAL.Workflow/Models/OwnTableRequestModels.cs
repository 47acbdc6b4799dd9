/*
 * Defines branch requests read under payroll column names. PayrollRequestModel gives each of them
 * a payroll Serial, a long WebLinkSerial, the employee and MDT, and each derived type adds its own
 * dates, amounts or codes. FingerPrintRequestModel also formats its times as text, and
 * FinalApprovalModel carries an approval date and comment keyed by the same WebLinkSerial.
 */
using System;

namespace DAL.Workflow.Models
{
    /// <summary>
    /// A branch request read under the payroll names: WebLinkSerial is the branch key.
    /// </summary>
    public class PayrollRequestModel
    {
        public int Serial { get; set; }
        /// <summary>
        /// Serial is an int but WebLinkSerial is a long, so values cannot move from the second to
        /// the first without a range check.
        /// </summary>
        public long WebLinkSerial { get; set; }
        public int EmployeeCode { get; set; }
        public DateTime MDT { get; set; }
    }

    public class CompensationRequestModel : PayrollRequestModel
    {
        public DateTime? DayOfRestDate { get; set; }
        public DateTime? CompensationDate { get; set; }
        public string Reason { get; set; }
    }

    public class FingerPrintRequestModel : PayrollRequestModel
    {
        public DateTime? FingerPrintDate { get; set; }
        public TimeSpan? TimeIn { get; set; }
        public TimeSpan? TimeOut { get; set; }
        public string Reason { get; set; }
        /// <summary>
        /// The hh\:mm format keeps only the hours and minutes components. For example, 8 h 5 min
        /// gives 08:05, a span of 1 day 2 h 30 min gives 02:30, and a null TimeIn gives null.
        /// </summary>
        public string TimeInText => TimeIn?.ToString(@"hh\:mm");
        public string TimeOutText => TimeOut?.ToString(@"hh\:mm");
    }

    public class LoanRequestModel : PayrollRequestModel
    {
        public decimal? Amount { get; set; }
        public int? InstallmentsCount { get; set; }
        public int? PYear { get; set; }
        public byte? Period { get; set; }
        public string Reason { get; set; }
    }

    public class PenaltyRequestModel : PayrollRequestModel
    {
        public int? PenaltyCode { get; set; }
        public DateTime? PenaltyDate { get; set; }
        public int? DaysCount { get; set; }
        public decimal? Amount { get; set; }
        public string Reason { get; set; }
    }

    public class PromotionRequestModel : PayrollRequestModel
    {
        public string PositionCodeNew { get; set; }
        /// <summary>
        /// The new level is a byte code, matching the byte? LevelCode of NewJobRequestModel.
        /// </summary>
        public byte? LevelCodeNew { get; set; }
        public DateTime? PromotionDate { get; set; }
    }

    public class AirTicketRequestModel : PayrollRequestModel
    {
        public DateTime? TravelDate { get; set; }
        public DateTime? ReturnDate { get; set; }
        public int? AdultCount { get; set; }
        public int? ChildCount { get; set; }
        public int? InfantCount { get; set; }
    }

    /// <summary>
    /// The HR approval of a branch request, for the final routines.
    /// </summary>
    public class FinalApprovalModel
    {
        public long WebLinkSerial { get; set; }
        public DateTime? Approved2Date { get; set; }
        public string Approved2Comment { get; set; }
    }
}
