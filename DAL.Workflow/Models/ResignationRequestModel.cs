/*
 * Defines the resignation request row and its signature rows. The request has one HR approval with
 * user, date, Hijri date and comment, plus creator, modifier and posting details. Each signature
 * row holds one signer's number, turn, approval, date, time and comment, and its LinkSerial is a
 * long like ResignationRequestCode.
 */
using System;

namespace DAL.Workflow.Models
{
    public class ResignationRequestModel
    {
        public long ResignationRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public DateTime? ResignationDate { get; set; }
        public string ResignationDateHijri { get; set; }
        public string Comment { get; set; }
        public int? ResignationCode { get; set; }
        public int? TrackCode { get; set; }
        public byte? DepartmentApproval { get; set; }
        public long? CancelRequestNumber { get; set; }
        public byte? HRApproval { get; set; }
        public int? HRApprovalUserCode { get; set; }
        public DateTime? HRApprovalDate { get; set; }
        public string HRApprovalComment { get; set; }
        public string HRApprovalDateHijri { get; set; }
        public string CreatedByUserName { get; set; }
        /// <summary>
        /// CreatedBy is required while ModifiedBy is nullable.
        /// </summary>
        public int CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        /// <summary>
        /// Closed is a non-nullable bool here, while the other request models keep Closed as a
        /// byte?.
        /// </summary>
        public bool Closed { get; set; }
        public byte? MainType { get; set; }
        public int? ModifiedBy { get; set; }
        public string ModifiedByUserName { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        public DateTime? PostingDate { get; set; }
        public string PostingDateHijri { get; set; }
        public string AttachementFilePath { get; set; }
        public DateTime MDT { get; set; }
    }

    public class ResignationRequestsSignatureModel
    {
        public long LinkSerial { get; set; }
        public int SignerNumber { get; set; }
        public string UserName { get; set; }
        public string UserFullName { get; set; }
        public string UserArabic_Name { get; set; }
        /// <summary>
        /// A nullable bool, so null is kept apart from false.
        /// </summary>
        public bool? Approved { get; set; }
        public int? Turn { get; set; }
        public DateTime? SignDate { get; set; }
        public string SignDateHijri { get; set; }
        public TimeSpan? SignTime { get; set; }
        public string SignComment { get; set; }
        public DateTime MDT { get; set; }
    }
}
