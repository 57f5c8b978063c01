// Stand-in for the shop's TaskFlow web service: the answers about tasks, bookings, rentals, activities and
// notifications, computed from the data in memory and the request.
using BELLERA.BRIRITRO.TaskFlow.Core;
using M = BELLERA.BRIRITRO.TaskFlow.DataAccess.Model;

namespace TaskFlowServer
{
    public partial class Service
    {
        /// <summary>The time of a change, to the second, as the seed's times are written.</summary>
        private static DateTime Now() => new DateTime(DateTime.Now.Ticks / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond, DateTimeKind.Unspecified);

        #region Tasks

        private M.Task.TaskDetails DetailsOf(Job j)
        {
            var staff = Emp(j.EmployeeId);
            var booking = j.Type == 0 ? D.Bookings.FirstOrDefault(b => SameId(b.Id, j.SubjectId)) : null;
            var rental = j.Type == 7 ? D.Rentals.FirstOrDefault(r => SameId(r.Id, j.SubjectId)) : null;
            var activity = D.Activities.FirstOrDefault(a => a.Days != null && a.Days.Any(d => SameId(d.Id.ToString(), j.SubjectId)));
            return new M.Task.TaskDetails
            {
                Id = j.Id,
                From = j.From,
                Until = j.Until,
                Status = j.Status,
                Comment = j.Comment,
                EmployeeId = staff?.Id,
                EmployeeName = NameOf(staff),
                Employee = staff == null ? null : EmployeeOf(staff),
                Language = LanguageOf(j.Language?.Id),
                WorkType = WorkTypeOf(j.WorkType?.Id),
                NeededSkillIds = j.NeededSkillIds ?? new List<string>(),
                Type = j.Type,
                SubjectId = j.SubjectId,
                Attachments = j.Comments.Select(CommentOf).ToList(),
                ActivityCode = booking?.ReservationActivity?.Name ?? activity?.Code,
                ActivityName = booking?.ReservationActivity?.Description ?? activity?.Name,
                RentalNo = rental?.RentalNo,
                BookingName = booking != null ? BookingName(booking) : rental?.ReservationId != null ? BookingName(D.Bookings.FirstOrDefault(b => b.Id == rental.ReservationId)) : null
            };
        }

        private static string BookingName(Booking b) =>
            b == null ? null : b.ReservationNo + " " + (b.ReservationActivity?.Description ?? b.Description);

        private M.TaskComment.EmployeeTaskAttachment CommentOf(M.TaskComment.EmployeeTaskAttachment comment)
        {
            comment.EmployeeName = NameOf(Emp(comment.EmployeeId));
            return comment;
        }

        private M.Task.EmployeeTask Plain(Job j) => new M.Task.EmployeeTask
        {
            Id = j.Id, From = j.From, Until = j.Until, Status = j.Status, Comment = j.Comment, EmployeeId = j.EmployeeId,
            EmployeeName = j.EmployeeName, Language = j.Language, WorkType = WorkTypeOf(j.WorkType?.Id), Type = j.Type, NeededSkillIds = j.NeededSkillIds
        };

        private object GetTaskList(Call c)
        {
            var request = c.Query<M.Task.TaskListRequest>();
            IEnumerable<Job> tasks = D.Tasks;
            if (!string.IsNullOrEmpty(request.Id))
                tasks = tasks.Where(t => SameId(t.Id, request.Id));
            else
            {
                DateTime? from = c.Date(request.From), until = c.Date(request.Until);
                var groups = (request.WorkGroups ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                tasks = tasks.Where(t => Overlaps(t.From, t.Until, from, until)
                    && (string.IsNullOrEmpty(request.EmployeeId) || SameId(t.EmployeeId, request.EmployeeId))
                    && (groups.Length == 0 || groups.Contains(GroupOf(t)))
                    && (request.AssignType != 1 || t.EmployeeId != null)
                    && (request.AssignType != 2 || t.EmployeeId == null)
                    && (string.IsNullOrEmpty(request.SubjectId) || SameId(t.SubjectId, request.SubjectId))
                    && (string.IsNullOrEmpty(request.Type) || t.Type.ToString() == request.Type));
            }
            var list = tasks.OrderBy(t => t.From).Select(DetailsOf).ToList();
            return new M.Task.TaskListResponse
            {
                Success = list.Count > 0 || string.IsNullOrEmpty(request.Id),
                Message = list.Count == 0 && !string.IsNullOrEmpty(request.Id) ? "Task not found." : null,
                EmployeeTasks = list
            };
        }

        private object SaveTaskStatus(Call c)
        {
            var request = c.Json<M.TaskComment.TaskStatusRequest>();
            var task = D.Tasks.FirstOrDefault(t => SameId(t.Id, request?.Id));
            if (task == null)
                return new M.TaskComment.TaskStatusResponse { Success = true, ValidationResult = new M.TaskComment.ValidationResult { IsValid = false, Message = "Task not found.", BrokenRuleName = "TaskNotFound" } };
            task.Status = request.Status;
            Notify(0, 1, request.EmployeeId, Concerned(task), task: task);
            return new M.TaskComment.TaskStatusResponse { Success = true, ValidationResult = new M.TaskComment.ValidationResult { IsValid = true } };
        }

        /// <summary>Creates (no Id) or changes an app task (Type 4). Problems the planner may override come back as warnings.</summary>
        private object SaveTask(Call c)
        {
            var request = c.Json<M.Task.SaveEmpTaskRequest>();
            var given = request?.EmployeeTask;
            var existing = given?.Id == null ? null : D.Tasks.FirstOrDefault(t => SameId(t.Id, given.Id));
            var staff = Emp(given?.EmployeeId);
            string error = given == null ? "No task given."
                : given.Id != null && existing == null ? "Task not found."
                : existing != null && existing.Type != 4 ? "Only tasks created in the app can be changed."
                : WorkTypeOf(given.WorkType?.Id) == null ? "Work type not found."
                : given.Until <= given.From ? "The end must be after the start."
                : given.EmployeeId != null && (staff == null || staff.Employee.IsBlocked) ? "Employee not found."
                : null;
            string rule = error == null ? null : "Invalid";
            if (error == null && staff != null && !request.IgnoreWarnings)
            {
                var clash = D.Tasks.FirstOrDefault(t => t != existing && SameId(t.EmployeeId, staff.Id) && t.From < given.Until && t.Until > given.From);
                var missing = (given.NeededSkillIds ?? new List<string>()).Where(s => !staff.SkillIds.Contains(s)).ToList();
                if (clash != null)
                {
                    error = $"{staff.Employee.FullName} already has a task from {clash.From:dd/MM HH:mm} to {clash.Until:dd/MM HH:mm}.";
                    rule = "EmployeeNotAvailable";
                }
                else if (missing.Count > 0)
                {
                    error = $"{staff.Employee.FullName} lacks a needed skill.";
                    rule = "SkillsMissing";
                }
            }
            if (error != null)
                return new M.Task.SaveEmpTaskResponse { Success = true, Result = new M.Task.Result { EmployeeTask = given, ValidationResult = new M.Task.ValidationResult { IsValid = false, Message = error, BrokenRuleName = rule } } };

            var task = existing ?? new Job { Id = Guid.NewGuid().ToString(), Type = 4 };
            int change = existing == null || !SameId(existing.EmployeeId, given.EmployeeId) ? 0
                : existing.WorkType?.Id != given.WorkType?.Id ? 4
                : existing.From != given.From || existing.Until != given.Until ? 5 : 6;
            task.From = given.From;
            task.Until = given.Until;
            task.Comment = given.Comment;
            task.EmployeeId = staff?.Id;
            task.EmployeeName = NameOf(staff);
            task.Language = LanguageOf(given.Language?.Id);
            task.WorkType = new M.Task.WorkType { Id = given.WorkType.Id };
            task.NeededSkillIds = given.NeededSkillIds ?? new List<string>();
            if (existing == null)
                D.Tasks.Add(task);
            Notify(0, change, request.SavedByEmployeeId, Concerned(task), task: task);
            return new M.Task.SaveEmpTaskResponse { Success = true, Result = new M.Task.Result { EmployeeTask = Plain(task), ValidationResult = new M.Task.ValidationResult { IsValid = true } } };
        }

        private object DeleteTask(Call c)
        {
            var request = c.Query<M.Task.DeleteTaskRequest>();
            var task = D.Tasks.FirstOrDefault(t => SameId(t.Id, request.TaskId ?? c.Id));
            if (task == null)
                return new M.Common.CommonResponse { Success = false, Message = "Task not found." };
            if (task.Type != 4)
                return new M.Common.CommonResponse { Success = false, Message = "Only tasks created in the app can be deleted." };
            D.Tasks.Remove(task);
            Notify(0, 2, request.DeletedByEmployeeId, Concerned(task), task: task);
            return new M.Common.CommonResponse { Success = true };
        }

        private object AssignEmployee(Call c)
        {
            var request = c.Json<M.Task.AssignEmployeeRequest>();
            var staff = Emp(request?.EmployeeId);
            var tasks = (request?.EmployeeTaskIds ?? new List<string>()).Select(id => D.Tasks.FirstOrDefault(t => SameId(t.Id, id))).ToList();
            if (staff == null || staff.Employee.IsBlocked)
                return new M.Common.CommonResponse { Success = false, Message = "Employee not found." };
            if (tasks.Count == 0 || tasks.Contains(null))
                return new M.Common.CommonResponse { Success = false, Message = "Task not found." };
            foreach (var task in tasks)
            {
                task.EmployeeId = staff.Id;
                task.EmployeeName = NameOf(staff);
                // Made by the planner responsible for the task's work group.
                var planner = D.WorkGroups.FirstOrDefault(g => g.Id == GroupOf(task))?.ResponsibleIds.FirstOrDefault();
                Notify(0, 3, planner, new[] { staff.Id }, task: task);
            }
            return new M.Common.CommonResponse { Success = true };
        }

        private object GetTaskComments(Call c)
        {
            var request = c.Query<M.TaskComment.TaskCommentRequest>();
            var task = D.Tasks.FirstOrDefault(t => SameId(t.Id, request.EmployeeTaskId ?? c.Id));
            var comments = task?.Comments.Where(x => string.IsNullOrEmpty(request.Id) || SameId(x.Id, request.Id))
                .OrderByDescending(x => x.CreationDate).Select(CommentOf).ToList();
            return new M.TaskComment.TaskCommentResponse
            {
                Success = task != null,
                Message = task == null ? "Task not found." : null,
                EmployeeTaskAttachments = comments ?? new List<M.TaskComment.EmployeeTaskAttachment>()
            };
        }

        private object SaveTaskComment(Call c)
        {
            var request = c.Json<M.TaskSaveComment.TaskSaveCommentRequest>();
            var task = D.Tasks.FirstOrDefault(t => SameId(t.Id, request?.EmployeeTaskId));
            var comment = request?.Id == null ? null : task?.Comments.FirstOrDefault(x => SameId(x.Id, request.Id));
            string error = task == null ? "Task not found."
                : request.Id != null && comment == null ? "Comment not found."
                : comment != null && !SameId(comment.EmployeeId, request.EmployeeId) ? "Only your own comments can be changed."
                : string.IsNullOrWhiteSpace(request.Comment) && string.IsNullOrWhiteSpace(request.Description) ? "The comment is empty."
                : null;
            if (error != null)
                return new M.TaskSaveComment.TaskSaveCommentResponse { Success = true, ValidationResult = new M.TaskSaveComment.ValidationResult { IsValid = false, Message = error, BrokenRuleName = "Invalid" } };
            if (comment == null)
            {
                comment = new M.TaskComment.EmployeeTaskAttachment { Id = Guid.NewGuid().ToString(), EmployeeTaskId = task.Id, EmployeeId = request.EmployeeId, CreationDate = Now() };
                task.Comments.Add(comment);
            }
            else
                comment.ModificationDate = Now();
            comment.Description = request.Description;
            comment.Comment = request.Comment;
            Notify(1, request.Id == null ? 0 : 1, request.EmployeeId, Concerned(task), task: task, commentId: comment.Id);
            return new M.TaskSaveComment.TaskSaveCommentResponse { Success = true, ValidationResult = new M.TaskSaveComment.ValidationResult { IsValid = true, EmployeeTaskAttachment = CommentOf(comment) } };
        }

        /// <summary>Who hears of a change to a task: its employee, else the planners of its work group.</summary>
        private IEnumerable<string> Concerned(Job task) =>
            task.EmployeeId != null ? new[] { task.EmployeeId }
            : D.WorkGroups.FirstOrDefault(g => g.Id == GroupOf(task))?.ResponsibleIds ?? new List<string>();

        #endregion

        #region Bookings and rentals

        private IEnumerable<Job> TasksOf(string subjectId, int type) => D.Tasks.Where(t => t.Type == type && SameId(t.SubjectId, subjectId));

        private object GetBookingList(Call c)
        {
            var request = c.Query<M.Booking.BookingOverviewRequest>();
            DateTime? from = c.Date(request.StartTime), until = c.Date(request.EndTime);
            var list = D.Bookings.Where(b => Overlaps(b.StartDateTime, b.EndDateTime, from, until) && (request.IncludeOptionalReservation || !b.IsOptional))
                .OrderBy(b => b.StartDateTime).Select(b =>
                {
                    var (place, infra) = PlaceOf(b.Place?.Id);
                    return new M.Booking.BookingOverview
                    {
                        ReservationId = b.Id,
                        StartDateTime = b.StartDateTime,
                        EndDateTime = b.EndDateTime,
                        CustomerName = new M.Booking.CustomerName { First = b.Customer?.Name?.First, Last = b.Customer?.Name?.Last, Middle = b.Customer?.Name?.Middle },
                        InfrastructureId = infra?.Id,
                        InfrastructureCode = infra?.Name,
                        InfrastructureDescription = infra?.Description,
                        HasAttachments = b.CommentList?.Any() ?? false,
                        PlaceId = place?.Id,
                        PlaceName = place?.Name,
                        ActivityId = b.ReservationActivity?.Id,
                        ActivityName = b.ReservationActivity?.Name,
                        ActivityDescription = b.ReservationActivity?.Description,
                        IsOptionalReservation = b.IsOptional,
                        HasBeenInvoiced = b.HasBeenInvoiced,
                        EmployeeTasks = TasksOf(b.Id, 0).Select(t => new M.Booking.EmployeeTask
                        {
                            Id = t.Id, EmployeeId = t.EmployeeId, EmployeeFirstName = Emp(t.EmployeeId)?.Employee.Name?.First, EmployeeLastName = Emp(t.EmployeeId)?.Employee.Name?.Last
                        }).ToList()
                    };
                }).ToList();
            return new M.Booking.BookingOverviewResponse { Success = true, Reservations = list };
        }

        private Booking Fill(Booking b)
        {
            var (place, infra) = PlaceOf(b.Place?.Id);
            b.Place = place ?? b.Place;
            b.Infrastructure = infra == null ? null : new M.Infrastructure.InfrastructureDetails { Id = infra.Id, Name = infra.Name, Description = infra.Description };
            b.EmployeeTasks = TasksOf(b.Id, 0).Select(DetailsOf).ToList();
            b.EmployeeTaskIds = b.EmployeeTasks.Select(t => t.Id).ToList();
            b.RentalDetails = D.Rentals.Where(r => r.ReservationId == b.Id).Select(FillRental).ToList();
            b.ReservationRentalOrders = b.RentalDetails.SelectMany(r => r.RentalOrderLines ?? new List<M.BookingDetails.RentalOrders>()).ToList();
            b.CommentList ??= new List<M.BookingComment.BookingCommentDetail>();
            foreach (var comment in b.CommentList)
                comment.EmployeeName = LoginNameOf(Emp(comment.EmployeeId));
            b.ReservationArticleSales ??= new List<M.BookingDetails.ReservationArticleSale>();
            foreach (var sale in b.ReservationArticleSales)
                sale.ReservationId = b.Id;
            return b;
        }

        private M.BookingDetails.Rental FillRental(M.BookingDetails.Rental r)
        {
            r.EmployeeTasks = TasksOf(r.Id, 7).Select(DetailsOf).ToList();
            r.EmployeeTaskIds = r.EmployeeTasks.Select(t => t.Id).ToList();
            var booking = D.Bookings.FirstOrDefault(b => b.Id == r.ReservationId);
            r.BookingName = BookingName(booking);
            r.ActivityName = booking?.ReservationActivity?.Description;
            foreach (var line in r.RentalOrderLines ?? new List<M.BookingDetails.RentalOrders>())
            {
                line.RentalOrderId = r.Id;
                line.RentalNo = r.RentalNo;
            }
            return r;
        }

        private object GetBookingDetail(Call c)
        {
            var request = c.Query<M.BookingDetails.BookingDetailRequest>();
            var booking = D.Bookings.FirstOrDefault(b => SameId(b.Id, request.ReservationId ?? c.Id));
            return new M.BookingDetails.BookingDetailResponse
            {
                Success = booking != null,
                Message = booking == null ? "Booking not found." : null,
                Reservations = booking == null ? new List<M.BookingDetails.BookingDetail>() : new List<M.BookingDetails.BookingDetail> { Fill(booking) }
            };
        }

        private object GetBookingComments(Call c)
        {
            var request = c.Query<M.BookingComment.BookingCommentRequest>();
            var booking = D.Bookings.FirstOrDefault(b => SameId(b.Id, request.ReservationId ?? c.Id));
            var comments = booking == null ? null : Fill(booking).CommentList
                .Where(x => string.IsNullOrEmpty(request.Id) || SameId(x.Id, request.Id)).OrderByDescending(x => x.CreationDate).ToList();
            return new M.BookingComment.BookingCommentResponse
            {
                Success = booking != null,
                Message = booking == null ? "Booking not found." : null,
                ReservationAttachments = comments ?? new List<M.BookingComment.BookingCommentDetail>()
            };
        }

        private object SaveBookingComment(Call c)
        {
            var request = c.Json<M.BookingsSaveComment.BookingSaveCommentRequest>();
            var booking = D.Bookings.FirstOrDefault(b => SameId(b.Id, request?.ReservationId));
            var comment = request?.Id == null ? null : booking?.CommentList?.FirstOrDefault(x => SameId(x.Id, request.Id));
            string error = booking == null ? "Booking not found."
                : request.Id != null && comment == null ? "Comment not found."
                : comment != null && !SameId(comment.EmployeeId, request.EmployeeId) ? "Only your own comments can be changed."
                : string.IsNullOrWhiteSpace(request.Comment) && string.IsNullOrWhiteSpace(request.Description) ? "The comment is empty."
                : null;
            if (error != null)
                return new M.BookingsSaveComment.BookingSaveCommentResponse { Success = true, ValidationResult = new M.BookingsSaveComment.ValidationResult { IsValid = false, Message = error, BrokenRuleName = "Invalid" } };
            if (comment == null)
            {
                comment = new M.BookingComment.BookingCommentDetail { Id = Guid.NewGuid().ToString(), ReservationId = booking.Id, EmployeeId = request.EmployeeId, CreationDate = Now() };
                (booking.CommentList ??= new List<M.BookingComment.BookingCommentDetail>()).Add(comment);
            }
            else
                comment.ModificationDate = Now();
            comment.Description = request.Description;
            comment.Comment = request.Comment;
            Notify(3, request.Id == null ? 0 : 1, request.EmployeeId, new string[0], booking: booking, commentId: comment.Id);
            return new M.BookingsSaveComment.BookingSaveCommentResponse
            {
                Success = true,
                ValidationResult = new M.BookingsSaveComment.ValidationResult
                {
                    IsValid = true,
                    ReservationAttachment = new M.BookingsSaveComment.ReservationAttachment
                    {
                        ReservationId = booking.Id, Id = comment.Id, Description = comment.Description, Comment = comment.Comment, EmployeeId = comment.EmployeeId,
                        EmployeeName = LoginNameOf(Emp(comment.EmployeeId)), CreationDate = comment.CreationDate, ModificationDate = comment.ModificationDate
                    }
                }
            };
        }

        private object UpdateBookingParticipant(Call c)
        {
            var request = c.Json<M.Booking.UpdateBookingParticipantBody>();
            var booking = D.Bookings.FirstOrDefault(b => SameId(b.Id, request?.Id));
            var staff = Emp(request?.EmployeeId);
            string error = booking == null ? "Booking not found."
                : staff == null || !staff.Employee.TaskflowUpdateParticipantCount ? "This employee may not change the number of participants."
                : request.NumberOfParticipants < 0 ? "The number of participants cannot be negative."
                : null;
            if (error == null)
                booking.ParticipantsCount = request.NumberOfParticipants;
            return new M.Common.CommonResponse { Success = error == null, Message = error };
        }

        private object GetRentalDetail(Call c)
        {
            var request = c.Query<M.BookingDetails.RentalDetailRequest>();
            var rental = D.Rentals.FirstOrDefault(r => SameId(r.Id, request.RentalOrderID ?? c.Id));
            return new M.BookingDetails.RentalDetailResponse
            {
                Success = rental != null,
                Message = rental == null ? "Rental not found." : null,
                Result = rental == null ? null : FillRental(rental)
            };
        }

        #endregion

        #region Activities

        private M.Activities.ActivityDetail FillActivity(M.Activities.ActivityDetail a, string employeeId)
        {
            var location = D.Locations.FirstOrDefault(l => l.Id == a.Location?.LocationId);
            if (location != null)
            {
                a.Location.LocationName = location.LocationName;
                a.Location.Street = location.Address?.Street;
                a.Location.Number = location.Address?.Number;
                a.Location.ZipCode = location.Address?.ZipCode;
                a.Location.Town = location.Address?.Town;
                a.Location.Country = location.Address?.Country;
            }
            a.Days ??= new List<M.Activities.Day>();
            foreach (var day in a.Days)
            {
                var people = D.Participants.Where(p => p.DayId == day.Id).ToList();
                day.TotalParticipants = people.Count;
                day.ArrivedParticipants = people.Count(p => p.Attendance);
                day.FreePlaces = Math.Max(0, a.TotalPlaces - people.Count);
                day.HasLinkedTasks = D.Tasks.Any(t => SameId(t.SubjectId, day.Id.ToString()) && (string.IsNullOrEmpty(employeeId) || SameId(t.EmployeeId, employeeId)));
            }
            a.NumberOfDays = a.Days.Count;
            a.ReservedPlacesOverall = D.Participants.Count(p => a.Days.Any(d => d.Id == p.DayId));
            return a;
        }

        private object FindActivity(Call c)
        {
            List<M.Activities.ActivityDetail> list;
            if (c.Id != null)
                list = D.Activities.Where(a => SameId(a.Id.ToString(), c.Id)).Select(a => FillActivity(a, null)).ToList();
            else
            {
                var request = c.Query<M.Activities.FindActivityRequest>();
                DateTime? from = c.Date(request.From), until = c.Date(request.Until);
                list = D.Activities.Where(a => a.Days != null && a.Days.Any(d => Overlaps(d.Period.From.DateTime, d.Period.Until.DateTime, from, until)))
                    .Select(a => FillActivity(a, request.EmployeeId)).ToList();
            }
            return new M.Activities.FindActivityResponse
            {
                Success = list.Count > 0 || c.Id == null,
                Message = list.Count == 0 && c.Id != null ? "Activity not found." : null,
                Activities = list
            };
        }

        private object GetParticipants(Call c)
        {
            var request = c.Query<M.Participant.GetActivityDayParticipantsRequest>();
            var list = request.Booked ? D.Participants.Where(p => p.DayId == request.ActiveDayId).Cast<M.Participant.ActivityDayParticipant>().ToList() : new List<M.Participant.ActivityDayParticipant>();
            bool known = D.Activities.Any(a => a.Days != null && a.Days.Any(d => d.Id == request.ActiveDayId));
            return new M.Participant.GetActivityDayParticipantsResponse
            {
                Success = known,
                Message = known ? null : "Activity day not found.",
                Result = new M.Participant.Result { ActivityDayParticipants = list }
            };
        }

        /// <summary>Marks one participant (by entry participant id) or, with empty ids, everyone of the day present or absent.</summary>
        private object UpdatePresence(Call c)
        {
            var request = c.Json<M.Participant.UpdateParticipantPresenceRequest>();
            // Presence is registered from the activity day on, not ahead of it.
            bool early = request != null && D.Activities.Where(a => a.Days != null).SelectMany(a => a.Days)
                .Any(d => d.Id == request.ActivityDayId && d.Period.From.Date > DateTime.Today);
            var people = request == null || early ? new List<Attendee>() : D.Participants.Where(p => p.DayId == request.ActivityDayId
                && (request.EntryParticipantId == Guid.Empty || p.EntryParticipant?.Id == request.EntryParticipantId)).ToList();
            foreach (var person in people)
                person.Attendance = request.Present;
            return new M.Participant.UpdateParticipantPresenceResponse
            {
                Success = true,
                ValidationResult = new M.Participant.PresenceResponse
                {
                    IsValid = people.Count > 0,
                    Message = early ? "Presence cannot be registered before the activity day." : people.Count > 0 ? null : "Participant not found.",
                    BrokenRuleName = early ? "ActivityDayNotStarted" : people.Count > 0 ? null : "ParticipantNotFound"
                }
            };
        }

        private object GetCard(Call c)
        {
            string text = (c.Id ?? "").Trim();
            var card = D.Cards.FirstOrDefault(x => string.Equals(x.CardNumber, text, StringComparison.OrdinalIgnoreCase)
                || x.Number.ToString() == text || SameId(x.Id.ToString(), text));
            return new M.Participant.GetCardResponse { Success = card != null, Message = card == null ? "Card not found." : null, Card = card };
        }

        #endregion

        #region Notifications

        private object GetNotifications(Call c)
        {
            var request = c.Query<M.Notification.NotificationListRequest>();
            DateTime? from = c.Date(request.From), until = c.Date(request.Until);
            var kinds = new[] { request.IncludeTask, request.IncludeTaskAttachment, request.IncludeReservation, request.IncludeReservationAttachment };
            var list = D.Notifications.Where(n => kinds[n.Kind]
                    && (from == null || n.NotificationDate >= from) && (until == null || n.NotificationDate <= until)
                    && (n.EmployeeIds.Count == 0 || n.EmployeeIds.Any(id => SameId(id, request.EmployeeId))))
                .OrderBy(n => n.NotificationDate).Select(FillNote).ToList();
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(new M.Notification.NotificationListResponse
            {
                Success = true,
                EmployeeNotifications = list.Cast<M.Notification.EmployeeNotification>().ToList()
            }, Json.Settings);
            // The service names the kind "$type" (the app renames it back to NotificationType).
            return json.Replace("\"NotificationType\":", "\"$type\":");
        }

        private Note FillNote(Note n)
        {
            n.NotificationType = ((NotificationType)n.Kind).GetDescription();
            var creator = Emp(n.CreatedById);
            // A notification the service made by itself names no creator.
            n.CreatedBy = n.CreatedById == null ? null : new M.Login.Employee
            {
                Id = n.CreatedById,
                EmployeeId = n.CreatedById,
                Name = LoginNameOf(creator) ?? new M.Login.Name { First = "Unknown", Last = "user" },
                PictureUri = creator == null ? null : $"Employee/{D.Shop.Id}/{creator.Id}"
            };
            // A notification keeps the task's state it was made with (a seed one takes it at its first answer).
            var task = D.Tasks.FirstOrDefault(t => SameId(t.Id, n.TaskId));
            if (task != null && n.TaskWorkType == null)
            {
                var workType = D.WorkTypes.FirstOrDefault(w => w.Id == task.WorkType?.Id);
                n.WorkType = n.TaskWorkType = workType == null ? null : new M.Login.WorkType { Id = workType.Id, Code = workType.Code, Name = workType.Name };
                n.From = task.From;
                n.Until = task.Until;
                n.Status = task.Status;
            }
            var booking = D.Bookings.FirstOrDefault(b => SameId(b.Id, n.ReservationId));
            if (booking != null)
            {
                var (place, infra) = PlaceOf(booking.Place?.Id);
                n.ReservationName = booking.ReservationActivity?.Description ?? booking.Description;
                n.PlaceId = place?.Id;
                n.PlaceName = place?.Name;
                n.PlaceDescription = place?.Description;
                n.InfrastructureId = infra?.Id;
                n.InfrastructureName = infra?.Name;
                n.InfrastructureDescription = infra?.Description;
                n.CustomerName = booking.Customer?.Name == null ? null : new M.Login.Name { First = booking.Customer.Name.First, Last = booking.Customer.Name.Last };
                n.From = booking.StartDateTime;
                n.Till = booking.EndDateTime;
                n.ReservationIsOptional = booking.IsOptional;
            }
            return n;
        }

        /// <summary>Records what a save changed, for the employees concerned (everyone when none are named).</summary>
        private void Notify(int kind, int type, string byId, IEnumerable<string> to, Job task = null, Booking booking = null, string commentId = null)
        {
            var now = Now();
            var note = new Note
            {
                Id = Guid.NewGuid().ToString(),
                Kind = kind,
                Type = type,
                CreatedById = byId,
                EmployeeIds = to.Where(id => id != null).Distinct().ToList(),
                NotificationDate = now,
                ModificationDate = type == 1 && commentId != null ? now : default,
                TaskId = task?.Id,
                TaskCreationDate = now,
                TaskAttachmentId = kind == 1 ? commentId : null,
                TaskAttachmentCreationDate = now,
                ReservationId = booking?.Id,
                ReservationCreationDate = now,
                ReservationAttachmentId = kind == 3 ? commentId : null,
                ReservationAttachmentCreationDate = now
            };
            if (task != null)
            {
                // A deleted task is gone from the list, so the notification keeps what it was.
                var workType = D.WorkTypes.FirstOrDefault(w => w.Id == task.WorkType?.Id);
                note.WorkType = note.TaskWorkType = workType == null ? null : new M.Login.WorkType { Id = workType.Id, Code = workType.Code, Name = workType.Name };
                note.From = task.From;
                note.Until = task.Until;
                note.Status = task.Status;
                if (note.EmployeeIds.Count == 0)
                    return;
            }
            D.Notifications.Add(note);
        }

        #endregion
    }
}
