/*
 * Drives the app through the harness to check notifications. It covers the pull into local storage
 * on sign-in, resume or opening the list; the list's order and taps; and push messages that post a
 * system notification opening a task or booking. Each test builds its own Harness and signs in
 * with SignIn, then changes server data through Call, which acts as another client with the shop's
 * headers, so the next pause and resume or list opening pulls that change. HasNotification reads
 * the app's HasNotification flag from Application.Current.Properties. Row turns screen text into a
 * row index so taps hit the intended item.
 */
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TaskFlow.Tests
{
    /// <summary>Notifications: the pull into SQLite, the list, and push messages with the intents they open.</summary>
    public class NotificationTests
    {
        /// <summary>
        /// Ids of seeded tasks, of one seeded notification and of employees, used in service calls,
        /// pushes, seed data and stored-notification lookups.
        /// </summary>
        const string Inspection = "c2d1e7a0-0003-4b7e-8f00-000000000003";
        const string Repair = "c2d1e7a0-0001-4b7e-8f00-000000000001";
        const string InspectionNote = "a1000000-0005-4000-8000-000000000005";
        const string Anna = "6f1c2a10-0001-4c1e-9a01-000000000001";
        const string Bart = "6f1c2a10-0002-4c1e-9a01-000000000002";
        const string Dana = "6f1c2a10-0004-4c1e-9a01-000000000004";

        /// <summary>Signs anna in, with or without "remember me", and skips the app tour.</summary>
        static string SignIn(Harness h, bool remember = true)
        {
            // Connect comes first so the login page is showing before the user and password
            // entries are typed.
            h.Connect();
            h.Run("type EntryUser anna", "type EntryPassword anna123");
            // stackRemember is tapped only when remember is true, so the theory below runs the
            // pull both with and without a kept session.
            if (remember)
                h.Run("tap stackRemember");
            // The returned screen is the one left after Skip closes the tour, i.e. the home page.
            return h.Run("tap ButtonLogin", "tap Skip");
        }

        /// <summary>
        /// The harness reads the static Application.Current, and the flag is taken from its
        /// Properties dictionary under the key HasNotification.
        /// </summary>
        static bool HasNotification(Harness h) =>
            Convert.ToBoolean(((IDictionary<string, object>)h.Phone.Static("Xamarin.Forms.Core", "Xamarin.Forms.Application", "Current").Properties)["HasNotification"]);

        /// <summary>The index of the notification row that shows the text.</summary>
        static int Row(string screen, string text) =>
            int.Parse(Regex.Match(screen, @"\[(\d+)\][^\n]*" + Regex.Escape(text)).Groups[1].Value);

        /// <summary>Another employee's call to the shop's service (with the shop's headers); returns the answer.</summary>
        static string Call(Harness h, HttpMethod method, string path, string json = null)
        {
            // A new client per call; Send is synchronous and Result blocks, so the service has
            // finished the change before the app is made to pull.
            using var client = new HttpClient();
            var request = new HttpRequestMessage(method, h.Url + path);
            // The same shop id and password the set-up tests type into the app, so the call
            // reaches the same shop's data.
            request.Headers.Add("ApiKey", "1001");
            request.Headers.Add("Password", "shop1001");
            if (json != null)
                request.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
            // The body is returned whatever the status code, and callers assert on its text.
            return client.Send(request).Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Runs once with "remember me" and once without; the seed adds, at the front of the
        /// notification list, a notice with no creator addressed to the Anna employee.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PullStoresOthersNotificationsAndKeepsThemAfterRestart(bool remember)
        {
            // The first notice, made by the service itself, names no creator.
            using var h = new Harness(Harness.Seed(d => ((JArray)d["Notifications"]).Insert(0, new JObject
            {
                ["Id"] = "a1000000-0009-4000-8000-000000000009", ["Kind"] = 0, ["Type"] = 1, ["TaskId"] = Inspection,
                ["EmployeeIds"] = new JArray(Anna), ["NotificationDate"] = "@now-0.5", ["TaskCreationDate"] = "@D-2T09:00"
            })));
            // Signing in pulls, and the flag is set because the pull stored notifications.
            SignIn(h, remember);
            Assert.True(HasNotification(h));

            // Restarting before the list opens shows that the rows stored by the sign-in pull
            // survive.
            var screen = h.Run("restart", "tap Notifications");
            Assert.StartsWith("page: NotificationList", screen);
            Assert.Contains("Table tennis at Court 2 has been canceled by Dana Willems.", screen);
            Assert.Contains("City Council has optionally booked Room A for Meeting.", screen);
            // Anna's own booking comment is never stored; the task notice addressed to her comes with or without
            // "remember me", since the pull asks for the signed-in employee's notifications.
            Assert.Contains("The status of Inspection has been changed to To do by Bart Janssens.", screen);
            // With no creator the sentence ends in "by ." with nothing between; matching up to
            // that point checks the empty name is printed as empty.
            Assert.Contains("U | The status of Inspection has been changed to To do by .", screen);
            // Counts lines that begin with two spaces and a bracketed index, i.e. rows; four means
            // the employee's own comment was left out.
            Assert.Equal(4, Regex.Matches(screen, @"^  \[\d+\]", RegexOptions.Multiline).Count);
            // Opening the list cleared the flag.
            Assert.False(HasNotification(h));
        }

        [Fact]
        public void DeletionMarksTheEarlierRowsOfThatTask()
        {
            using var h = new Harness();
            SignIn(h);
            // A stored notification keeps the status it was made with, though the next pull reads it again.
            Call(h, HttpMethod.Post, "Task/Status", $"{{\"Id\":\"{Inspection}\",\"Status\":3,\"EmployeeId\":\"{Bart}\"}}");
            // This pull stores the row for status 3, which the list shows as Completed.
            h.Run("pause", "resume");
            Call(h, HttpMethod.Post, "Task/Status", $"{{\"Id\":\"{Inspection}\",\"Status\":0,\"EmployeeId\":\"{Bart}\"}}");
            // After the second change to status 0 and another pull, the stored row still reads
            // Completed.
            Assert.Contains("The status of Inspection has been changed to Completed by Bart Janssens.", h.Run("pause", "resume", "tap Notifications"));
            h.Run("back");
            // The deletion goes through the service, and its JSON answer must report success
            // before the list is checked.
            Assert.Contains("\"Success\":true", Call(h, HttpMethod.Delete, $"Task/Delete?TaskId={Inspection}&DeletedByEmployeeId={Bart}"));

            // The list pulls as it opens, and the pull flags the earlier rows without waiting: the second opening shows them flagged.
            var screen = h.Run("pause", "resume", "tap Notifications", "back", "tap Notifications");
            // The deletion notice is the newest, so it is the top row.
            Assert.Equal(0, Row(screen, "Inspection has been deleted by Bart Janssens."));
            // The status row pulled before the deletion is now flagged, so tapping it stays on the
            // list and shows a toast.
            screen = h.Run($"item listNotification {Row(screen, "The status of Inspection has been changed")}");
            Assert.StartsWith("page: NotificationList", screen);
            Assert.Contains("toast: Could not open: the task has been deleted.", screen);
        }

        [Fact]
        public void PullSkipsBookingNotificationsOfHiddenPlaces()
        {
            using var h = new Harness();
            SignIn(h);
            // Hides one booking place through the filter before any comments exist, so the next
            // pull has a hidden place to skip.
            h.Run("tap Filter", "tap stackChkBookingPlace", "tap inf-meeting|1", "tap buttonApply", "tap buttonApply");
            // The Dana employee comments on two seeded bookings; only one of them should reach the
            // list.
            foreach (var booking in new[] { "b0a7c3e1-0003-4f00-9a00-000000000003", "b0a7c3e1-0001-4f00-9a00-000000000001" })
                Call(h, HttpMethod.Post, "Booking/SaveComment", $"{{\"ReservationId\":\"{booking}\",\"Comment\":\"Hi\",\"EmployeeId\":\"{Dana}\"}}");

            var screen = h.Run("pause", "resume", "tap Notifications");
            Assert.Contains("Dana Willems has commented on booking Badminton.", screen);
            // Exactly one comment row: the comment on the hidden place's booking was not stored.
            Assert.Single(Regex.Matches(screen, "has commented on booking"));
        }

        [Fact]
        public void ListShowsNewestFirstAndATapMarksReadAndOpensTheTaskOrBooking()
        {
            using var h = new Harness();
            SignIn(h);
            var list = h.Run("tap Notifications");
            // Smaller row index means higher in the list, so Table tennis is newest, then the
            // Inspection status, then City Council.
            Assert.True(Row(list, "Table tennis") < Row(list, "The status of Inspection") && Row(list, "The status of Inspection") < Row(list, "City Council"));

            // Indices taken from list are reused after back, which relies on the list keeping the
            // same order.
            var screen = h.Run($"item listNotification {Row(list, "The status of Inspection")}");
            Assert.StartsWith("page: TaskDetailPage \"Inspection\"", screen);
            // Reads the stored row through App.NotificationDb and waits on its task; IsRead equal
            // to 1 means the tap marked it read.
            Assert.Equal(1, (int)h.Phone.Static("TaskFlow", "BELLERA.BRIRITRO.TaskFlow.UI.View.App", "NotificationDb").GetNotificationById(InspectionNote).Result.IsRead);

            screen = h.Run("back", $"item listNotification {Row(list, "City Council")}");
            Assert.StartsWith("page: BookingDetailPage", screen);
            Assert.Contains("Board meeting", screen);

            // The Table tennis booking behind this notice is gone, so the tap shows a toast and
            // stays on the list.
            screen = h.Run("back", $"item listNotification {Row(list, "Table tennis")}");
            Assert.StartsWith("page: NotificationList", screen);
            Assert.Contains("toast: Could not open: the booking has been deleted.", screen);
        }

        [Fact]
        public void PushPostsANotificationThatOpensItsTask()
        {
            using var h = new Harness();
            SignIn(h);
            // Opening and leaving the list clears the flag, so only the push can set it again.
            h.Run("tap Notifications", "back");
            Assert.False(HasNotification(h));

            // Title and body form the shown text "Task - Changed"; EntityId, NotificationType,
            // SubNotificationType and NotificationId travel as data that decide what a tap opens.
            var screen = h.Run($"push title=Task body=Changed EntityId={Inspection} NotificationType=0 SubNotificationType=1 NotificationId={InspectionNote}");
            Assert.Contains("notification 1: Task - Changed", screen);
            Assert.True(HasNotification(h));

            // Tapping opens the task and takes the notification out of the tray.
            screen = h.Run("notification 1");
            Assert.StartsWith("page: TaskDetailPage \"Inspection\"", screen);
            Assert.DoesNotContain("notification 1:", screen);

            // A message with only data, and one without a notification id, are posted too; each opens its own task.
            screen = h.Run("back", $"push EntityId={Repair} NotificationType=0 SubNotificationType=1 NotificationId=n2", $"push title=Task body=Again EntityId={Inspection} NotificationType=0 SubNotificationType=1");
            // The data-only message was posted as notification 1 and the titled one as 2, which
            // the next two taps rely on.
            Assert.Contains("notification 2: Task - Again", screen);
            Assert.StartsWith("page: TaskDetailPage \"Inspection\"", h.Run("notification 2"));
            Assert.StartsWith("page: TaskDetailPage \"Repair\"", h.Run("back", "notification 1"));
        }

        [Theory]
        [InlineData("0", "2", "Could not open: the task has been deleted.")]
        [InlineData("2", "4", "Could not open: the booking has been deleted.")]
        public void PushAboutADeletedEntityShowsItsAlert(string type, string subType, string alert)
        {
            using var h = new Harness();
            SignIn(h);
            // EntityId x names no entity, and the app is paused so the tap arrives from the
            // background; type 0 with sub-type 2 gives the task alert, type 2 with sub-type 4 the
            // booking alert.
            var screen = h.Run("pause", $"push title=Gone body=Deleted EntityId=x NotificationType={type} SubNotificationType={subType} NotificationId=n1", "notification 1");
            Assert.Contains(alert, screen);
        }
    }
}
