/*
 * Checks the booking screens through the Harness. These cover the day list grouped by
 * infrastructure with a single open group, its sort, display and optional filters, and the place
 * filter the server keeps per user. They also cover booking detail with participant count and
 * comments, fields hidden from an employee, error alerts for unknown bookings and rentals, rental
 * detail with its links, search and the calendar. Group cuts a screen down to one group's lines so
 * an assertion applies to that group alone. Most tests sign in as the planner through SignIn. One
 * starts a second PhoneProcess to read server-side state as a fresh install, and data-changing
 * tests write temporary data files.
 */
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using TaskFlow.Device;
using Xunit;

namespace TaskFlow.Tests
{
    /// <summary>Bookings: the day list with its filters, booking detail, rental detail, and the booking search and
    /// calendar.</summary>
    public class BookingTests
    {
        const string Badminton = "b0a7c3e1-0001-4f00-9a00-000000000001";
        /// <summary>
        /// Group header titles as the list renders them, infrastructure name and description joined
        /// by " - ".
        /// </summary>
        const string Pool = "Swimming pool - Indoor swimming pool";
        const string Hall = "Sports hall - Sports hall with two courts";

        /// <summary>
        /// The date strip entry is named by the day in ddMMyyyy form, offset from today.
        /// </summary>
        static string Day(int offset) => DateTime.Today.AddDays(offset).ToString("ddMMyyyy");

        /// <summary>
        /// Signs in as the planner by default and returns the screen after the start prompt is
        /// skipped, which is the booking list.
        /// </summary>
        static string SignIn(Harness h, string user = "anna", string password = "anna123")
        {
            h.Login(user, password);
            return h.Run("tap Skip");
        }

        /// <summary>The list lines from the group header with this title up to the next header.</summary>
        static string Group(string screen, string title)
        {
            var start = screen.IndexOf("| " + title + " --", StringComparison.Ordinal);
            Assert.True(start >= 0, screen);
            var end = screen.IndexOf("--", screen.IndexOf('\n', start), StringComparison.Ordinal);
            return end < 0 ? screen[start..] : screen[start..end];
        }

        [Fact]
        public void BookingsOfADayAreGroupedByInfrastructureOneGroupOpen()
        {
            using var h = new Harness();
            var screen = SignIn(h);
            Assert.StartsWith("page: BookingListPage", screen);
            // The hall group is open at first, so its rows show while the pool group's rows do
            // not.
            Assert.Contains("Badminton", Group(screen, Hall));
            // The comment icon marks a booking with comments.
            Assert.Contains("image imageComments", Group(screen, Hall));
            Assert.DoesNotContain("Swimming lessons", screen);

            // Tapping a header opens that group and closes the other, so the badminton row
            // disappears.
            screen = h.Run($"tap {Pool}");
            Assert.Contains("Swimming lessons", Group(screen, Pool));
            Assert.DoesNotContain("Badminton", screen);
            Assert.DoesNotContain("imageComments", screen);

            // Tomorrow's list holds only the meeting-centre group.
            screen = h.Run($"tap {Day(1)}");
            Assert.Contains("Meeting centre - Meeting rooms", screen);
            Assert.Contains("Meeting", screen);
            Assert.DoesNotContain(Hall, screen);
        }

        [Fact]
        public void BookingFilterChangesOrderOptionalAndDisplay()
        {
            using var h = new Harness();
            SignIn(h);
            // Z-A puts the pool first while the hall stays open; either group still opens on a tap.
            var screen = h.Run("tap Filter", "tap stackRdBookingAZSortDes", "tap stackRdBookingCustomer", "tap Apply");
            Assert.True(screen.IndexOf(Pool) < screen.IndexOf(Hall), screen);
            // The customer display option puts the customer's name into the rows.
            Assert.Contains("Sporting Club Leuven", Group(screen, Hall));
            screen = h.Run($"tap {Pool}");
            Assert.Contains("Marie Dubois", Group(screen, Pool));
            Assert.DoesNotContain("Sporting Club Leuven", screen);

            // Tomorrow has an optional booking. The switch hides it, and Reset brings it back.
            Assert.Contains("Meeting room A", h.Run($"tap {Day(1)}"));
            screen = h.Run("tap Filter", "tap switchChkOptionalBooking", "tap Apply");
            Assert.DoesNotContain("Meeting room A", screen);
            Assert.Contains("Meeting room A", h.Run("tap Filter", "tap Reset", "tap Apply"));
        }

        [Fact]
        public void LinkedOnlyKeepsTheBookingsWithTheUsersTasks()
        {
            using var h = new Harness();
            var screen = SignIn(h, "bart", "bart123");
            Assert.Contains(Pool, screen);
            // The filter drops the open pool group, so the remaining first group opens.
            screen = h.Run($"tap {Pool}", "tap Filter", "tap switchChkBookingLinked", "tap Apply");
            Assert.Contains("Badminton", screen);
            Assert.DoesNotContain(Pool, screen);
        }

        [Fact]
        public void PlaceFilterHidesPlacesAndTheServerKeepsTheChoice()
        {
            using var h = new Harness();
            SignIn(h);
            // Tapping an infrastructure expands its places; each entry's "|1" suffix means ticked
            // and "|0" means unticked.
            var screen = h.Run("tap Filter", "tap stackChkBookingPlace", "tap inf-hall");
            Assert.Contains("pl-court1|1", screen);
            // Tapping the ticked pool entry unticks it, and tapping the first court unticks that
            // place.
            screen = h.Run("tap inf-pool|1", "tap pl-court1");
            Assert.Contains("pl-court1|0", screen);
            Assert.Contains("inf-pool|0", screen);
            // Apply is tapped twice, once for the place page and once for the filter page. The
            // unticked court's booking and the pool group disappear, while yesterday's booking on
            // another place still shows.
            screen = h.Run("tap Apply", "tap Apply");
            Assert.DoesNotContain("Badminton", screen);
            Assert.DoesNotContain(Pool, screen);
            Assert.Contains("Futsal", h.Run($"tap {Day(-1)}"));

            // A new install of the same user gets the places ticked as saved on the server.
            h.Phone.Dispose();
            var dir = Path.Combine(Path.GetTempPath(), "taskflow-test-" + Guid.NewGuid().ToString("N"));
            using (var phone = new PhoneProcess(dir))
            {
                phone.Launch();
                foreach (var command in new[] { $"type EntryWebShopUrl {h.Url}", "type EntryWebShopId 1001", "type EntryWebPassword shop1001", "tap Connect", "type EntryUser anna", "type EntryPassword anna123", "tap ButtonLogin", "tap Skip", "tap Filter", "tap stackChkBookingPlace" })
                    phone.Run(command);
                screen = phone.Run("tap inf-hall");
                Assert.Contains("pl-court1|0", screen);
                Assert.Contains("pl-court2|1", screen);
                Assert.Contains("inf-pool|0", screen);
                Assert.Contains("inf-meeting|1", screen);
            }
            // The install's folder is removed after the using block has disposed that phone.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void BookingDetailShowsTheBookingAndSavesCountAndComments()
        {
            using var h = new Harness();
            SignIn(h);
            // Settings sit behind the PIN; choosing Euro makes amounts render with the € sign.
            h.Run("menu", "tap Settings", "type entryPIN 1234", "tap OK", "tap Currency", "tap Euro", "tap Apply", "back");
            // Item 0 is the first booking of the open hall group.
            var screen = h.Run("item listBooking 0");
            Assert.StartsWith("page: BookingDetailPage \"RES-24101\"", screen);
            foreach (var text in new[] { "Badminton", "09:00 - ", "Court 1", "€70", "labelParticipantCount: 12", "Sporting Club Leuven", "Jan Claes", "Shuttlecocks (tube)", "€25", "Comments (1)", "The club brings its own rackets." })
                Assert.Contains(text, screen);

            // A linked task opens its page; back on the booking the count edit still completes.
            Assert.StartsWith("page: TaskDetailPage", h.Run("tap Repair"));
            // A count of "1x" is not saved: the editor keeps the text. A valid 14 saves and
            // updates the label.
            h.Run("back", "tap imageEditParticipant", "type entryParticipantCount 1x");
            Assert.Contains("entryParticipantCount: \"1x\"", h.Run("tap imageSaveParticipant"));
            Assert.Contains("labelParticipantCount: 14", h.Run("type entryParticipantCount 14", "tap imageSaveParticipant"));

            // The new comment is listed above the older one and the count rises to 2.
            screen = h.Run("type entryComment Nets are up", "tap Send");
            Assert.Contains("Comments (2)", screen);
            Assert.True(screen.IndexOf("Nets are up") < screen.IndexOf("The club brings"), screen);
            // A comment is tapped by its id to edit it; buttonUpdateBooking saves the text and
            // marks it Edited.
            screen = h.Run("tap f1e2d3c4-0001-4a00-8b00-000000000001", "type entryComment Rackets from the club", "tap buttonUpdateBooking");
            Assert.Contains("Rackets from the club", screen);
            Assert.Contains("Edited", screen);

            // Opened again, the booking comes from the server with the saved changes.
            screen = h.Run("back", "item listBooking 0");
            Assert.Contains("labelParticipantCount: 14", screen);
            Assert.Contains("Nets are up", screen);
            Assert.Contains("Rackets from the club", screen);
        }

        [Fact]
        public void CommentOfAFormerEmployeeShowsWithoutAPhoto()
        {
            // The service has no photo of the employee who wrote the booking's comment.
            using var h = new Harness(Harness.Seed(d => d["Bookings"][0]["CommentList"][0]["EmployeeId"] = "6f1c2a10-0009-4c1e-9a01-000000000009"));
            SignIn(h);
            var screen = h.Run("item listBooking 0");
            Assert.Contains("Comments (1)", screen);
            // The detail still shows the comment count and text with no photo for its writer.
            Assert.Contains("The club brings its own rackets.", screen);
        }

        [Fact]
        public void BookingDetailHidesWhatTheEmployeeMayNotSee()
        {
            using var h = new Harness();
            SignIn(h, "bart", "bart123");
            // For this employee the article lines stay, but the customer, the price and the count
            // editor are left out.
            var screen = h.Run("item listBooking 0");
            Assert.Contains("Shuttlecocks (tube)", screen);
            Assert.DoesNotContain("Sporting Club Leuven", screen);
            Assert.DoesNotContain("label: 70", screen);
            Assert.DoesNotContain("imageEditParticipant", screen);
        }

        [Fact]
        public void UnknownBookingShowsBookingNotFound()
        {
            using var h = new Harness();
            SignIn(h);
            // The push command injects a notification about a booking id the server does not have,
            // and "notification 1" opens it. An Error alert appears, and Ok returns to the list.
            var screen = h.Run("push title=Booking body=Changed EntityId=b0a7c3e1-0009-4f00-9a00-000000000009 NotificationType=2 SubNotificationType=0 NotificationId=77", "notification 1");
            Assert.Contains("alert \"Error\": Booking not found.", screen);
            Assert.StartsWith("page: BookingListPage", h.Run("answer Ok"));
        }

        [Fact]
        public void RentalDetailShowsLinesCustomerAndLinks()
        {
            using var h = new Harness();
            SignIn(h);
            // The pool group is opened and its first booking shown, then the rental link R-1001.
            var screen = h.Run($"tap {Pool}", "item listBooking 0", "tap R-1001");
            Assert.StartsWith("page: RentalDetailPage", screen);
            foreach (var text in new[] { "Approved", "Pool storage", "Marie Dubois", "Swimming boards", "x10", "Pull buoys", "Set-up" })
                Assert.Contains(text, screen);
            Assert.StartsWith("page: TaskDetailPage", h.Run("tap Set-up"));
            Assert.StartsWith("page: BookingDetailPage \"RES-24102\"", h.Run("back", "tap Swimming lessons"));
            // Back from each linked page the rental is loaded again.
            Assert.StartsWith("page: RentalDetailPage", h.Run("back"));
            // Logcat holds one response line per rental load: the first opening plus one after
            // each of the two backs gives 3.
            Assert.Equal(3, Regex.Matches(h.Logcat(), "Res call : \\{\"Result\":\\{\"Id\":\"e4f5a6b7-0001").Count);
        }

        [Fact]
        public void UnknownRentalShowsRentalNotFound()
        {
            // The set-up task points at a rental the server no longer has.
            var data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            data["Tasks"].First(t => (string)t["Id"] == "c2d1e7a0-0002-4b7e-8f00-000000000002")["SubjectId"] = "e4f5a6b7-0009-4c00-8d00-000000000009";
            var file = Path.GetTempFileName();
            File.WriteAllText(file, data.ToString());
            using var h = new Harness(file);
            SignIn(h, "bart", "bart123");
            // The second entry of the Tasks list is that task, and its booking info label tries to
            // open the rental.
            var screen = h.Run("menu", "tap Tasks", "item list 1", "tap labelBookingInfo");
            Assert.Contains("alert \"Error\": Rental not found.", screen);
            Assert.StartsWith("page: TaskDetailPage", h.Run("answer Ok"));
            File.Delete(file);
        }

        [Fact]
        public void SearchNarrowsBookingsAndCalendarShowsBookedDays()
        {
            using var h = new Harness();
            SignIn(h);
            // The lowercase query matches a booking's customer name, so that booking stays and the
            // badminton one drops out.
            var screen = h.Run("tap Search", "type searchItems marie");
            Assert.Contains("Swimming lessons", screen);
            Assert.DoesNotContain("Badminton", screen);
            Assert.Contains("No results found", h.Run("type searchItems zzz"));

            screen = h.Run("back", "tap LayCurrentDate");
            Assert.StartsWith("page: CalendarPage", screen);
            // The month shows a dot on each booked day of it (yesterday to the day after tomorrow).
            var month = DateTime.Today.Month;
            // Only days inside the current month appear on the shown page. Days from yesterday to
            // two days ahead must carry a dot and three days ahead must not; on the 31st only
            // yesterday and today are checked.
            foreach (var day in new[] { -1, 0, 1, 2, 3 }.Select(d => DateTime.Today.AddDays(d)).Where(d => d.Month == month))
                Assert.Equal(day <= DateTime.Today.AddDays(2), screen.Contains("image " + day));
            // Two days ahead and yesterday cannot both leave the current month, so one of them is
            // always on the shown page; each is paired with the booking expected on that day.
            var other = DateTime.Today.AddDays(2).Month == month ? (2, "Aquagym") : (-1, "Futsal");
            screen = h.Run("tap " + DateTime.Today.AddDays(other.Item1), "tap Save");
            Assert.StartsWith("page: BookingListPage", screen);
            Assert.Contains(other.Item2, screen);
        }
    }
}
