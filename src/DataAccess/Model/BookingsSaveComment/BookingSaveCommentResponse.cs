/*
 * Reply to saving a booking comment. The ValidationResult wraps the stored ReservationAttachment
 * together with the IsValid, BrokenRuleName and Message fields that describe the validation
 * outcome.
 */
using System;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingsSaveComment
{
    public class BookingSaveCommentResponse : CommonResponse
    {
        public ValidationResult ValidationResult { get; set; }
    }

    /// <summary>
    /// The stored comment as returned by the service, with its creation and modification times.
    /// </summary>
    public class ReservationAttachment
    {
        public string ReservationId { get; set; }
        public string Id { get; set; }
        public string Description { get; set; }
        public string Comment { get; set; }
        public object Attachment { get; set; }
        public string EmployeeId { get; set; }
        public object EmployeeName { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime ModificationDate { get; set; }
    }
    public class ValidationResult
    {
        public ReservationAttachment ReservationAttachment { get; set; }

        public string BrokenRuleName { get; set; }

        public string Message { get; set; }

        public bool IsValid { get; set; }
    }
}
