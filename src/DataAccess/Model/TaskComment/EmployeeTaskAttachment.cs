using System;
using BELLERA.BRIRITRO.TaskFlow.Core;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskComment
{
    using Common = BELLERA.BRIRITRO.TaskFlow.Core.Common;

    public partial class EmployeeTaskAttachment
    {
        /// <summary>
        /// Links Comment and Attachment to Employee Task
        /// </summary>
        public string EmployeeTaskId { get; set; }

        /// <summary>
        /// Task State Change Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Description of Attachment
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Notes of Employee's Task
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// User Key of Comment Posted
        /// </summary>
        public string EmployeeId { get; set; }

        public EmployeeName EmployeeName { get; set; }

        /// <summary>
        /// Creation Date of Comment Posted
        /// </summary>
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Modification Date of Comment Posted (Modification date is optional)
        /// </summary>
        public DateTime ModificationDate { get; set; }

        public Attachment Attachment { get; set; }

        /// <summary>
        /// An unset ModificationDate is detected by its text "00:00 01-01"; a real edit at midnight
        /// on 1 January would also read as unedited and fall back to CreationDate.
        /// </summary>
        public DateTime DateToCompare => ModificationDate.ToString("HH:mm dd-MM").Equals("00:00 01-01") ? CreationDate : ModificationDate;

        public string CommentDisplayTime => ModificationDate.ToString("HH:mm dd-MM").Equals("00:00 01-01") ? Common.TimeAgo(CreationDate) : Common.TimeAgo(ModificationDate);

        public string FullDisplayTime => ModificationDate.ToString("HH:mm dd-MM").Equals("00:00 01-01") ? CreationDate.ToString("dd MMM yy", Common.GetCulturalInfo()) + " @ " + CreationDate.ToString("HH:mm") : ModificationDate.ToString("dd MMM yy", Common.GetCulturalInfo()) + " @ " + ModificationDate.ToString("HH:mm");

        /// <summary>
        /// Empty when the name was not included, which makes NameInitial use the unknown-user text.
        /// </summary>
        public string FullName => this.EmployeeName == null ? string.Empty : this.EmployeeName.First + " " + this.EmployeeName.Last;

        public string FileName => this.Attachment?.FileName;

        /// <summary>
        /// Assumes the trimmed name or resource text is not empty, or Substring throws.
        /// </summary>
        public string NameInitial => !string.IsNullOrWhiteSpace(FullName) ? FullName.Trim().Substring(0, 1) : AppResource.UnknownUser.Trim().Substring(0, 1);

        public string ProfileCircleColor => Common.GetCircleColor(NameInitial);

        public bool IsCommentEdited => !ModificationDate.ToString("HH:mm dd-MM").Equals("00:00 01-01");
    }
}
