using System;
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    public partial class CommentDetails
    {
        /// <summary>
        /// User Profile Image Byte Data or Ms
        /// </summary>
        public byte[] UserImg { get; set; }

        /// <summary>
        /// User Full Name 
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Comment Description Text
        /// </summary>
        public string CommentDescription { get; set; }

        /// <summary>
        /// Creation Date of Comment Posted
        /// </summary>
        public DateTime CommentTime { get; set; }

        public string CommentDisplayTime
        {
            // Format has no year and uses a 24-hour clock, e.g. "14:05 03/07".
            get { return CommentTime.ToString("HH:mm dd/MM"); }
        }
    }
}
