using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskComment;
using BELLERA.BRIRITRO.TaskFlow.UI.View;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    public class TaskDetails
    {
        public string Id { get; set; }
        public DateTime From { get; set; }
        DateTime _until;
        /// <summary>
        /// The getter moves a stored value that is exactly at midnight back by one second, so 15
        /// Jan 00:00:00 reads as 14 Jan 23:59:59 and the task stays on the day it ends.
        /// DateTime.MinValue is left alone because it means the value was never set.
        /// </summary>
        public DateTime Until
        {
            get
            {
                if (_until != DateTime.MinValue && _until.ToString("HH:mm").Equals("00:00"))
                {
                    // The stored field is changed by this read. A value at 00:00 is moved only
                    // once, because after that its time reads 23:59.
                    _until = _until.AddSeconds(-1);
                }
                return _until;
            }
            set { _until = value; }
        }
        public DateTime CurrentSelectedDate { get; set; }
        public int Status { get; set; }
        public string Comment { get; set; }
        public string ActivityName { get; set; }
        public string ActivityCode { get; set; }
        public string RentalNo { get; set; }
        public string EmployeeId { get; set; }
        public EmployeeName EmployeeName { get; set; }
        public Language Language { get; set; }
        public WorkType WorkType { get; set; }
        public Employees Employee { get; set; }
        public List<string> NeededSkillIds { get; set; }
        /// <summary>
        /// WorkType has no null check here, so reading or writing this throws when WorkType is
        /// null.
        /// </summary>
        public string WorkTypeName { get { return WorkType.Name; } set { WorkType.Name = value; } }
        /// <summary>
        /// The getter falls back to a prompt text when WorkType is null, but the setter still
        /// throws in that case.
        /// </summary>
        public string SeelctedWorkTypeName { get { return WorkType == null ? AppResource.SelectWorkType : WorkType.Name; } set { WorkType.Name = value; } }
        public int Type { get; set; }
        public string SubjectId { get; set; }
        public IList<EmployeeTaskAttachment> Attachments { get; set; }

        public string BookingName { get; set; }

        public string Origin
        {
            get
            {
                // Type 0 is a booking and 7 is a rental; every other value is grouped as others.
                // IsBooking uses the same two codes.
                switch (Type)
                {
                    case 0:
                        return AppResource.Bookings;
                    case 7:
                        return AppResource.Rental;
                    default:
                        return AppResource.Others;
                }
            }
        }
        public string OriginText
        {
            get
            {
                switch (Type)
                {
                    case 0:
                        return AppResource.Reservation;
                    case 7:
                        return AppResource.Rental;
                    default:
                        return AppResource.Others;
                }
            }

        }

        /// <summary>
        /// Number of days for repeats Tasks.
        /// </summary>
        public string RepeatDays { get { return Convert.ToString(DaysInterval) + " " + (DaysInterval == 1 ? AppResource.Day : AppResource.Days); } }

        /// <summary>
        /// Bind Style of Label
        /// </summary>
        public string StyleId { get { return Id + "|" + (0).ToString(); } }

        /// <summary>
        /// Completed Task Label Opacity(0.5 values used Completed task(Faded))
        /// </summary>
        public double TaskLblOpacity { get { return (Convert.ToInt32(Status) == 3 ? 0.5 : 1); } }
        /// <summary>
        /// BindDSource to Check the Task is completed(image highlighted) or not(Default image).
        /// </summary>
        public string CompletedImgSource { get { return Convert.ToInt32(Status) != 3 ? "icn_done_default.png" : "icn_done_highlighted.png"; } }

        /// <summary>
        /// To Check the EmployeeId empty or not
        /// </summary>
        public bool IsEmployeeInfo { get { return !string.IsNullOrEmpty(EmployeeId); } }
        /// <summary>
        /// Time formate to HH:mm
        /// </summary>
        public string StartTime { get { return From.ToString("HH:mm"); } }
        /// <summary>
        /// Time formate to HH:mm and Substract -1 seconds from date
        /// </summary>
        public string EndTime { get { return !Until.ToString("HH:mm").Equals("00:00") ? Until.ToString("HH:mm") : Until.AddSeconds(-1).ToString("HH:mm"); } }
        /// <summary>
        /// Time slot formate to HH:mm|HH:mm
        /// </summary>
        public string TimeSlot { get { return From.ToString("HH:mm") + "\n|\n" + Until.ToString("HH:mm"); } }
        /// <summary>
        /// To show particular Task is Multiday Task or not
        /// </summary>
        public bool IsMultiDays { get { return (Convert.ToInt32((EmployeeName == null ? Until.AddSeconds(-1).Date - System.DateTime.Today.Date : Until.AddSeconds(-1).Date - CurrentSelectedDate.Date).TotalDays)) > 0 ? true : false; } }

        /// <summary>
        /// To get Task Timeslot Dpend On Current Date
        /// </summary>
        public int DaysInterval
        {
            // This is the whole-day gap between the end day and a reference day. Until is moved
            // back one second first, so an end exactly at midnight counts for the previous day.
            // The reference is today when EmployeeName is null, and CurrentSelectedDate otherwise.
            // For example, an end of 17 Jan 10:00 with a reference of 15 Jan gives 2.
            get
            {
                return Convert.ToInt32((EmployeeName == null ? Until.AddSeconds(-1).Date - System.DateTime.Today.Date : Until.AddSeconds(-1).Date - CurrentSelectedDate.Date).TotalDays);
            }
        }

        /// <summary>
        /// To get Timeslot 
        /// </summary>
        public string TimeSlotDetail
        {
            get
            {
                // After the Until getter has run, its time no longer reads 00:00, so the
                // one-second adjustment in the first branch is only a fallback.
                switch (Until.ToString("HH:mm"))
                {
                    case "00:00":
                        // ToTitleCase uses the current culture, but the dates are formatted with
                        // the app culture. The two can differ, so a month name can come out
                        // capitalised.
                        return (CultureInfo.CurrentCulture.TextInfo).ToTitleCase(From.ToString("dd MMM yyyy HH:mm", Core.Common.GetCulturalInfo()) + " - " + Until.AddSeconds(-1).ToString("dd MMM yyyy HH:mm", Core.Common.GetCulturalInfo()));
                    default:
                        return (CultureInfo.CurrentCulture.TextInfo).ToTitleCase(From.ToString("dd MMM yyyy HH:mm", Core.Common.GetCulturalInfo()) + " - " + Until.ToString("dd MMM yyyy HH:mm", Core.Common.GetCulturalInfo()));
                }
            }
        }
        /// <summary>
        /// To check the task is Booking Task o Nor
        /// </summary>

        public bool IsBooking { get { return Type == 0 || Type == 7 ? true : false; } }
        /// <summary>
        /// To Check the Task is Own Task or Not.
        /// </summary>
        public bool IsOwnTask { get { return EmployeeId?.Equals(App.Employee.EmployeeId) ?? false; } }
        /// <summary>
        /// Comment and Attachments Count greater the zero to show or not.
        /// </summary>
        public bool IsShowCommentList { get { return Attachments != null && Attachments.Count > 0 ? true : false; } }
        /// <summary>
        /// To Get FullName of the Employyes.
        /// </summary>
        public string FullName { get { return EmployeeName == null ? "Unknown user" : EmployeeName.First + " " + EmployeeName.Last; } }
        /// <summary>
        /// To Check Task Language is Empty or not
        /// </summary>
        public bool IsLanguageShow { get { return !string.IsNullOrWhiteSpace(Language?.Name) ? true : false; } }
        /// <summary>
        /// To check Task Description is available or not
        /// </summary>
        public bool IsDesciptionShow { get { return !string.IsNullOrWhiteSpace(Comment) ? true : false; } }

        public string TaskStatus
        {
            get
            {
                switch (Status)
                {
                    // Status 3 is the only value treated as completed. Any other value, including
                    // unknown ones, shows as to-do.
                    case 0:
                        return AppResource.Todo;
                    case 3:
                        return AppResource.Completed;
                    default:
                        return AppResource.Todo;
                }
            }
        }
        public string StatusIcon
        {
            get
            {
                switch (Status)
                {
                    case 0:
                        return "ic_new_order";
                    case 3:
                        return "ic_approved";
                    default:
                        return "ic_new_order";
                }
            }
        }
        /// <summary>
        /// Every type other than 0 is labelled as a rental, including types that Origin reports as
        /// others.
        /// </summary>
        public string LinkName { get { return Type == 0 ? BELLERA.BRIRITRO.TaskFlow.Core.Common.GetSentenceCase(AppResource.Reservation) + ": " : BELLERA.BRIRITRO.TaskFlow.Core.Common.GetSentenceCase(AppResource.Rental) + ": "; } }

        /// <summary>
        /// Before colouring, this method overwrites CurrentSelectedDate from the "SetDate"
        /// application property. This changes the later results of DaysInterval and IsMultiDays.
        /// The exact format "dd/MM/yyyy hh:mm tt" is tried first, and general culture parsing is
        /// used when it fails.
        /// </summary>
        public Color GetColor()
        {
            try
            {
                CurrentSelectedDate = DateTime.ParseExact(Convert.ToString(BELLERA.BRIRITRO.TaskFlow.Core.Properties.GetApplicationProperty("SetDate", false)), "dd/MM/yyyy hh:mm tt", null);
            }
            catch (Exception)
            {
                // If this fallback also fails to parse, the exception reaches the caller.
                CurrentSelectedDate = Convert.ToDateTime(BELLERA.BRIRITRO.TaskFlow.Core.Properties.GetApplicationProperty("SetDate", false));
            }
            // The checks run in order: completed tasks are green whatever their date, then the
            // selected day is compared with today.
            if (Status == 3)
            {
                return Color.FromHex("#00b149");// Green
            }
            else if (CurrentSelectedDate == System.DateTime.Today.Date)
            {
                // Only the time of day of Until is compared, and its date is ignored. A multi-day
                // task that ends later in the day counts as pending.
                if (Until.TimeOfDay > System.DateTime.Now.TimeOfDay)
                {
                    return Color.FromHex("#1097d9");// Blue for Today's pending tasks
                }
                else
                    return Color.FromHex("#fcc110");// if time is passed then show yellow for pending tasks
            }
            else if (CurrentSelectedDate > System.DateTime.Today.Date)
            {
                return Color.FromHex("#1097d9");// Blue for Future dates
            }
            else
            {
                return Color.FromHex("#fcc110");// Past dates yellow
            }
        }
        /// <summary>
        /// This has the same logic and side effect as GetColor, so a change to the rules must be
        /// made in both.
        /// </summary>
        public Color GetGetColor()
        {
            try
            {
                CurrentSelectedDate = DateTime.ParseExact(Convert.ToString(BELLERA.BRIRITRO.TaskFlow.Core.Properties.GetApplicationProperty("SetDate", false)), "dd/MM/yyyy hh:mm tt", null);
            }
            catch (Exception)
            {
                CurrentSelectedDate = Convert.ToDateTime(BELLERA.BRIRITRO.TaskFlow.Core.Properties.GetApplicationProperty("SetDate", false));
            }
            if (Status == 3)
            {
                return Color.FromHex("#00b149");// Green
            }
            else if (CurrentSelectedDate == System.DateTime.Today.Date)
            {
                if (Until.TimeOfDay > System.DateTime.Now.TimeOfDay)
                {
                    return Color.FromHex("#1097d9");// Blue for Today's pending tasks
                }
                else
                    return Color.FromHex("#fcc110");// if time is passed then show yellow for pending tasks
            }
            else if (CurrentSelectedDate > System.DateTime.Today.Date)
            {
                return Color.FromHex("#1097d9");// Blue for Future dates
            }
            else
            {
                return Color.FromHex("#fcc110");// Past dates yellow
            }
        }
    }
}
