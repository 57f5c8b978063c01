/*
 * Drives the app through the Harness's text commands to check the activity screens. These cover
 * the day list grouped by location with its sort, linked and place filters, the activity detail,
 * marking presence by row tap, bulk buttons or card scan, a server refusal, search and the
 * calendar. Each test builds its own Harness, reaches the Activities list through OpenActivities
 * and then sends command batches with Run, asserting on the screen text each batch returns. Counts
 * and Rows reduce that text to short strings, so assertions compare present/absent totals and row
 * titles in screen order. Expected values depend on the seed data and on today's date.
 */
using Xunit;

namespace TaskFlow.Tests
{
    /// <summary>Activities of a day, their detail, participants and cards (seed: dana has the linked "Welcome desk" task on
    /// today's Summer camp day; Lotte is present, Milan and Noah absent; CARD-0001 Lotte, CARD-0002 Milan, CARD-0009 nobody booked).</summary>
    public class ActivityTests
    {
        /// <summary>
        /// Formatted as dd/MM/yyyy because that is how list rows and the detail render activity
        /// times, so the expected strings hold on any run date.
        /// </summary>
        static readonly string Today = DateTime.Today.ToString("dd/MM/yyyy");

        /// <summary>Signs in, turns on "Show activities" in Settings and opens the Activities list.</summary>
        static string OpenActivities(Harness h, string user = "dana")
        {
            h.Login(user, user + "123");
            return h.Run("tap Skip", "menu", "item ListSideMenu 5", "type entryPIN 1234", "tap btnOk", "tap imageChkChangeActivity",
                "menu", "item ListSideMenu 1");
        }

        /// <summary>
        /// Lands on the participant list of the first activity in the Youth centre group, which the
        /// seed makes Summer camp (SC01).
        /// </summary>
        static string OpenSummerCampParticipants(Harness h)
        {
            OpenActivities(h);
            return h.Run("tap Youth centre", "item listActivity 0", "tap Mark attendance");
        }

        /// <summary>
        /// Keeps the present and absent count label lines, takes the text after ": " on each and
        /// joins them with "/". A screen showing labelPresentCount: 1 and labelAbsentCount: 2 gives
        /// "1/2". With neither label on screen the result is an empty string.
        /// </summary>
        static string Counts(string screen) =>
            string.Join("/", screen.Split('\n').Where(l => l.StartsWith("label labelPresentCount") || l.StartsWith("label labelAbsentCount"))
                .Select(l => l.Substring(l.IndexOf(": ") + 2)));

        /// <summary>
        /// Rows look like "  [0] Summer camp | SC01 | ...". Everything up to "] " is cut and the
        /// text before the first " | " is kept, giving "Summer camp", and the names are joined with
        /// commas in screen order. Only rows on screen count, so rows of closed groups never
        /// appear.
        /// </summary>
        static string Rows(string screen) =>
            string.Join(",", screen.Split('\n').Where(l => l.StartsWith("  [")).Select(l => l.Substring(l.IndexOf("] ") + 2).Split(" | ")[0]));

        [Fact]
        public void ActivitiesOfTheDayAreGroupedByLocationAndFollowTheFilters()
        {
            using var h = new Harness();
            var s = OpenActivities(h);
            Assert.Contains("page: ActivityListPage", s);
            // In the default order Park pavilion comes first, and its yoga row is shown as [0].
            Assert.True(s.IndexOf("| Park pavilion --") < s.IndexOf("| Youth centre --"));
            Assert.Contains($"[0] Yoga in the park | YOGA | {Today} 18:00 - {Today} 19:00", s);

            // Filter choices carry over between Run batches. After Z-A the Youth centre group
            // leads and shows its rows.
            s = h.Run("tap Filter", "tap stackRdActivityAZSortDes", "tap Apply");
            Assert.True(s.IndexOf("| Youth centre --") < s.IndexOf("| Park pavilion --"));
            Assert.Contains($"[0] Summer camp | SC01 | {Today} 09:00 - {Today} 16:00", s);
            Assert.Equal("Summer camp,Craft workshop", Rows(s));
            // Time-descending order swaps the two rows within the group.
            Assert.Equal("Craft workshop,Summer camp", Rows(h.Run("tap Filter", "tap stackRdActivityTimeSortDes", "tap Apply")));

            // The linked switch leaves only the activity tied to the user's task, so a location
            // with no such activity vanishes entirely.
            s = h.Run("tap Filter", "tap switchChkActivityLinked", "tap Apply");
            Assert.Equal("Summer camp", Rows(s));
            Assert.DoesNotContain("Park pavilion", s);

            // Reset clears the earlier sort and linked choices before the first location is
            // picked; afterwards only the yoga activity's location remains.
            s = h.Run("tap Filter", "tap Reset", "tap stackChkActivityPlace", "item listLocations 0", "back", "tap Apply");
            Assert.Contains("Yoga in the park", s);
            Assert.DoesNotContain("Youth centre", s);
        }

        [Fact]
        public void ActivityDetailShowsTheDayItsCountsAndLinkedTasks()
        {
            using var h = new Harness();
            OpenActivities(h);
            // Opening an activity marks it as the open one, which the group tap below must keep
            // open.
            h.Run("tap Youth centre", "item listActivity 0");
            // Back in the list, a tap on the opened activity's group keeps it open.
            Assert.Equal("Summer camp,Craft workshop", Rows(h.Run("back", "tap Youth centre")));
            var s = h.Run("item listActivity 0");
            Assert.Contains("page: ActivityDetailPage \"SC01 - Summer camp\"", s);
            Assert.Contains($"label: {Today} 09:00 - {Today} 16:00", s);
            // The three labels are total, present and absent participants: 3, 1 and 2 in the seed.
            Assert.Contains("label: 3\nlabel: 1\nlabel: 2\n", s);
            Assert.Contains("(tap): Welcome desk", s);

            // The linked task row leads to the task's own detail. Back returns to the activity
            // detail, where Mark attendance is available.
            s = h.Run("tap Welcome desk");
            Assert.Contains("page: TaskDetailPage \"Welcome desk\"", s);
            s = h.Run("back", "tap Mark attendance");
            Assert.Contains("page: ParticipantListPage \"SC01 - Summer camp\"", s);
        }

        [Fact]
        public void ParticipantsPresenceIsSavedCountedSearchedAndFiltered()
        {
            using var h = new Harness();
            var s = OpenSummerCampParticipants(h);
            Assert.Equal("Lotte Vermeulen,Milan De Smet,Noah Lambert", Rows(s));
            Assert.Equal("1/2", Counts(s));

            // Tapping a row toggles presence: the second, absent row becomes present, so the
            // counts go from "1/2" to "2/1".
            s = h.Run("item listParticipants 1");
            Assert.Equal("2/1", Counts(s));
            // Present, Absent and All switch the row filter, and the search then narrows within
            // All; the uppercase "LAM" still finds the surname.
            Assert.Equal("Lotte Vermeulen,Milan De Smet", Rows(h.Run("tap Present")));
            Assert.Equal("Noah Lambert", Rows(h.Run("tap Absent")));
            Assert.Equal("Noah Lambert", Rows(h.Run("tap All", "type searchParticipants LAM")));
            Assert.Contains("label labelNoParticipants: No participant found.", h.Run("type searchParticipants zzz"));

            // The saved presence comes back from the server in the detail's counts.
            s = h.Run("back");
            Assert.Contains("label: 3\nlabel: 2\nlabel: 1\n", s);

            // All absent marks every participant absent. Leaving and reopening the list still
            // shows "0/3", so the change was saved and not only drawn.
            s = h.Run("tap Mark attendance", "tap All absent");
            Assert.Equal("0/3", Counts(s));
            Assert.Equal("0/3", Counts(h.Run("back", "tap Mark attendance")));
            Assert.Equal("3/0", Counts(h.Run("tap All present")));
        }

        [Fact]
        public void ScanningACardMarksTheBookedPersonPresent()
        {
            using var h = new Harness();
            OpenSummerCampParticipants(h);
            Assert.Contains("page: QRScanPage", h.Run("tap Scan"));
            // The scan command feeds a card code to the QR page. A booked card marks its holder
            // present and returns to the list.
            var s = h.Run("scan CARD-0002");
            Assert.Contains("page: ParticipantListPage", s);
            Assert.Equal("2/1", Counts(s));
            Assert.Equal("Lotte Vermeulen,Milan De Smet", Rows(h.Run("tap Present")));

            // A repeated card, a card with no booking and a string that is not a card code each
            // give a toast. The invalid code leaves the scanner open, and backing out shows the
            // counts unchanged.
            Assert.Contains("toast: The participant is already present.", h.Run("tap Scan", "scan CARD-0002"));
            Assert.Contains("toast: No participant found.", h.Run("tap Scan", "scan CARD-0009"));
            s = h.Run("tap Scan", "scan NO-SUCH-CARD");
            Assert.Contains("toast: Invalid QR code.", s);
            Assert.Contains("page: QRScanPage", s);
            Assert.Equal("2/1", Counts(h.Run("back")));
        }

        [Fact]
        public void PresenceRefusedByTheServerShowsItsMessageAndKeepsTheCounts()
        {
            using var h = new Harness();
            OpenActivities(h);
            // The date strip entry is named by the day in ddMMyyyy form; tomorrow's first activity
            // has a single participant.
            var s = h.Run("tap " + DateTime.Today.AddDays(1).ToString("ddMMyyyy"), "item listActivity 0", "tap Mark attendance");
            Assert.Equal("Lotte Vermeulen", Rows(s));
            s = h.Run("item listParticipants 0");
            // The server refuses presence before the activity day: its message is shown and the
            // counts stay "0/1", also after All present.
            Assert.Contains("toast: Presence cannot be registered before the activity day.", s);
            Assert.Equal("0/1", Counts(s));
            Assert.Equal("0/1", Counts(h.Run("tap All present")));
        }

        [Fact]
        public void SearchFindsActivitiesOfTheDayAndOpensTheirDetail()
        {
            using var h = new Harness();
            OpenActivities(h);
            var s = h.Run("tap Search");
            Assert.Contains("Yoga in the park", s);
            // The uppercase query still matches. Results reuse listActivity, so item 0 opens that
            // activity's detail.
            s = h.Run("type searchItems CAMP");
            Assert.Equal("Summer camp", Rows(s));
            Assert.Contains("page: ActivityDetailPage \"SC01 - Summer camp\"", h.Run("item listActivity 0"));
            Assert.Contains("label: No results found", h.Run("back", "type searchItems xyz"));
        }

        [Fact]
        public void CalendarShowsActivityDaysAndSavesTheChosenDay()
        {
            using var h = new Harness();
            OpenActivities(h);
            // The seed has an activity two days ahead and none three days ahead. Calendar dots are
            // images named by DateTime.ToString() of the day.
            var day = DateTime.Today.AddDays(2);
            var s = h.Run("tap LayCurrentDate");
            Assert.Contains("page: CalendarPage", s);
            // When the target day falls in next month, labelNext pages the calendar forward before
            // the dots are checked.
            if (day.Month != DateTime.Today.Month)
                s = h.Run("tap labelNext");
            Assert.Contains("image " + day.ToString(), s);
            Assert.DoesNotContain("image " + DateTime.Today.AddDays(3).ToString(), s);

            // Tapping the day number picks that cell, and Save returns to that day's list, where
            // Summer camp runs but the yoga does not.
            s = h.Run("tap " + day.Day, "tap Save");
            Assert.Contains("page: ActivityListPage", s);
            Assert.Contains($"[0] Summer camp | SC01 | {day:dd/MM/yyyy} 09:00 - {day:dd/MM/yyyy} 16:00", s);
            Assert.DoesNotContain("Yoga in the park", s);
        }
    }
}
