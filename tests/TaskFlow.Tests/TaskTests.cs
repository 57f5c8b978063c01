/*
 * Drives the TaskFlow app through Harness text commands and checks the task list, done marking,
 * filter, search, calendar and task detail against the rendered screen text. OpenTasks has to run
 * first in each test, because it is what logs in and reaches the list. The other helpers then act
 * on that session. Rows reduces a screen to the times of its list rows so the order can be
 * compared as one string. DeleteOnServer changes the shop's data behind the app's back, so the
 * app's cached list and its save errors can be checked.
 */
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TaskFlow.Tests
{
    /// <summary>The task list of a day, marking done, filter, search, calendar and task detail. Seed: anna's own "Inspection" today 10:00 (created in the app) and "Repair" tomorrow 09:00 (rental R-1002);
    /// with "my tasks" off she also sees Bart's "Repair" today 08:00 (booking RES-24101) of her Maintenance group.</summary>
    public class TaskTests
    {
        const string Inspection = "c2d1e7a0-0003-4b7e-8f00-000000000003";

        /// <summary>
        /// Formats the day with no separators, the same text the date strip uses as a tap target.
        /// An offset of 1 selects tomorrow's cell and -1 yesterday's.
        /// </summary>
        static string Day(int offset) => DateTime.Today.AddDays(offset).ToString("ddMMyyyy");

        /// <summary>The first text of each list row, e.g. "10:00,08:00".</summary>
        static string Rows(string screen) =>
            string.Join(",", screen.Split('\n').Where(l => l.StartsWith("  [")).Select(l => l.Substring(l.IndexOf("] ") + 2).Split(" | ")[0]));

        /// <summary>
        /// Also taps Skip, the screen shown right after login, before the side menu opens the task
        /// list.
        /// </summary>
        static string OpenTasks(Harness h)
        {
            h.Login();
            return h.Run("tap Skip", "menu", "tap TASKS");
        }

        /// <summary>
        /// Ticking stackChkMyTask turns the filter off, so tasks of the user's work groups appear
        /// as well as her own. A filter saved this way carries over to later screens and restarts.
        /// </summary>
        static string MyTasksOff(Harness h) => h.Run("tap Filter", "tap stackChkMyTask", "tap Apply");

        /// <summary>Another employee deletes a task on the shop's service.</summary>
        static void DeleteOnServer(Harness h, string taskId)
        {
            // Each call uses its own client, disposed on return. The request is sent
            // synchronously, so the deletion is complete before the app is asked to refresh or
            // save.
            using var client = new HttpClient();
            var request = new HttpRequestMessage(HttpMethod.Delete, h.Url + "Task/Delete?TaskId=" + taskId);
            request.Headers.Add("ApiKey", "1001");
            request.Headers.Add("Password", "shop1001");
            // A delete the service does not confirm fails here, instead of surfacing later as a
            // confusing row count.
            Assert.Contains("\"Success\":true", client.Send(request).Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void TasksOfTheSelectedDayAndRefresh()
        {
            using var h = new Harness();
            var s = OpenTasks(h);
            Assert.Contains("page: TaskListPage", s);
            // Only one row is asserted: on the default filter the group task at 08:00 is hidden.
            Assert.Equal("10:00", Rows(s));
            Assert.Contains("| Inspection | Others |", s);

            s = h.Run("tap " + Day(1));
            // The header shows the selected day upper-cased in day, month-abbreviation and year
            // form.
            Assert.Contains("label LabelCurrentDate: " + DateTime.Today.AddDays(1).ToString("dd MMM yyyy").ToUpper(), s);
            Assert.Equal("09:00", Rows(s));
            Assert.Contains("| Repair | RENTAL |", s);

            s = h.Run("tap " + Day(-1));
            // A day with no tasks gives an empty string from Rows, not an error.
            Assert.Equal("", Rows(s));

            s = h.Run("tap " + Day(0));
            Assert.Equal("10:00", Rows(s));
            // The list is not reloaded by the deletion itself. Only Refresh drops the row, which
            // shows that the list is served from what was last loaded.
            DeleteOnServer(h, Inspection);
            Assert.Equal("", Rows(h.Run("tap Refresh")));
        }

        [Fact]
        public void MarkDoneAndNotDoneSavesTheStatusAndARefusalKeepsIt()
        {
            using var h = new Harness();
            OpenTasks(h);
            // The tap target is the task id plus a suffix and addresses the done control of that
            // task's row, not the row itself.
            var s = h.Run($"tap {Inspection}|0");
            Assert.Contains("toast: Task marked as done.", s);
            Assert.Contains("[icn_done_highlighted.png]", s);
            // Opening the detail shows Completed there too, proving the status was saved and not
            // only the icon changed.
            Assert.Contains("label labelStatus (tap): Completed", h.Run("item list 0"));

            // Back is needed first, because the previous step left the detail page open.
            s = h.Run("back", $"tap {Inspection}|0");
            Assert.Contains("toast: Task marked as not done.", s);
            Assert.Contains("[icn_done_default.png]", s);
            Assert.Contains("label labelStatus (tap): To do", h.Run("item list 0"));

            // With only "to do" shown, a task marked done leaves the list.
            Assert.Equal("10:00", Rows(h.Run("back", "tap Filter", "tap stackChkTaskComplete", "tap Apply")));
            // The task is now done, and with completed tasks hidden the list becomes empty.
            Assert.Equal("", Rows(h.Run($"tap {Inspection}|0")));

            // The reset makes the done task visible again. The server-side delete then makes the
            // next status save fail.
            h.Run("tap Filter", "tap Reset", "tap Apply");
            DeleteOnServer(h, Inspection);
            s = h.Run($"tap {Inspection}|0");
            Assert.Contains("toast: The task status could not be saved.", s);
            // The task was done before the tap. The icon staying highlighted shows that a failed
            // save restores the previous status rather than showing the new one.
            Assert.Contains("[icn_done_highlighted.png]", s);
        }

        [Fact]
        public void FilterChangesWhichTasksShowSurvivesARestartAndResets()
        {
            using var h = new Harness();
            OpenTasks(h);
            // Ascending by time: the group task at 08:00 comes before the own task at 10:00.
            Assert.Equal("08:00,10:00", Rows(MyTasksOff(h)));
            Assert.Equal("10:00,08:00", Rows(h.Run("tap Filter", "tap stackRdTaskSortDes", "tap Apply")));

            // Both kept on a restart.
            Assert.Equal("10:00,08:00", Rows(h.Run("restart", "menu", "tap TASKS")));

            // Unticking booking hides the 08:00 task, which is linked to a booking, and leaves the
            // unlinked one.
            Assert.Equal("10:00", Rows(h.Run("tap Filter", "tap stackChkTaskBooking", "tap Apply")));
            // Filter ticks persist between openings: booking comes back on while others goes off,
            // so only the booking-linked task remains.
            Assert.Equal("08:00", Rows(h.Run("tap Filter", "tap stackChkTaskBooking", "tap stackChkTaskOthers", "tap Apply")));
            // With to-do unticked only completed tasks show, and neither task is completed.
            Assert.Equal("", Rows(h.Run("tap Filter", "tap stackChkTaskTodo", "tap Apply")));

            // The last option of a kind cannot be unticked.
            Assert.Contains("toast: At least one option must be selected.", h.Run("tap Filter", "tap stackChkTaskComplete"));
            // Others is already unticked. Once rental is also off, booking is the last link type
            // left and refuses to go.
            Assert.Contains("toast: At least one option must be selected.", h.Run("tap stackChkTaskRental", "tap stackChkTaskBooking"));
            // The list holds a single work group, so unticking it is refused the same way.
            Assert.Contains("toast: At least one option must be selected.", h.Run("item listWorkGroup 0"));

            // Reset: every status and link type, ascending, my tasks only.
            Assert.Equal("10:00", Rows(h.Run("tap Reset", "tap Apply")));
            Assert.Equal("08:00,10:00", Rows(MyTasksOff(h)));
        }

        [Fact]
        public void FiltersOfAPlannerListedTwiceKeepEachWorkGroupOnce()
        {
            // Anna is named twice among the planners of Maintenance.
            using var h = new Harness(Harness.Seed(d => ((JArray)d["WorkGroups"][0]["ResponsibleIds"]).Add("6f1c2a10-0001-4c1e-9a01-000000000001")));
            OpenTasks(h);
            // The filter is saved twice, from two entries into the page via the side menu, to see
            // whether the duplicated planner entry causes the group to be stored twice.
            h.Run("tap Filter", "tap Apply", "menu", "item ListSideMenu 2", "tap Filter", "tap Apply");
            // Side menu item 10, confirmed with Yes, signs out. The login that follows has to load
            // the saved filter.
            var s = h.Run("menu", "item ListSideMenu 10", "answer Yes", "type EntryUser anna", "type EntryPassword anna123", "tap ButtonLogin");
            Assert.DoesNotContain("page: LoginPage", s);
            s = h.Run("tap Skip", "menu", "tap TASKS", "tap Filter");
            // One match means the group name is listed once in the filter page despite the
            // duplicate id.
            Assert.Single(Regex.Matches(s, "Maintenance"));
        }

        [Fact]
        public void SearchNarrowsTheLoadedTasksAndOpensADetail()
        {
            using var h = new Harness();
            OpenTasks(h);
            MyTasksOff(h);
            // Search starts from the tasks already loaded with the current filter, so both rows
            // are listed before any text is typed.
            var s = h.Run("tap Search");
            Assert.Contains("page: SearchPage", s);
            Assert.Equal("08:00,10:00", Rows(s));
            // The query matches text of the group task only.
            Assert.Equal("08:00", Rows(h.Run("type searchItems net on court")));
            s = h.Run("type searchItems nothing like this");
            Assert.Equal("", Rows(s));
            // A query that matches nothing shows a message besides the empty list.
            Assert.Contains("label: No results found", s);
            // A person's name finds the task tied to that person.
            Assert.Equal("10:00", Rows(h.Run("type searchItems Anna")));
            Assert.Contains("page: TaskDetailPage \"Inspection\"", h.Run("item listTasks 0"));
        }

        [Fact]
        public void SearchOfAnOperatorMatchesATaskWithoutWorkGroup()
        {
            // Repair belongs to no work group; Bart, an operator, sees his repair of today.
            using var h = new Harness(Harness.Seed(d => d["WorkTypes"][0]["WorkGroupId"] = null));
            h.Login("bart", "bart123");
            var s = h.Run("tap Skip", "menu", "tap TASKS", "tap Search", "type searchItems net on court");
            Assert.Contains("page: SearchPage", s);
            // The operator still finds the task although no work group links him to it.
            Assert.Equal("08:00", Rows(s));
        }

        [Fact]
        public void CalendarShowsTheMonthsTaskDaysAndSavesTheChosenDay()
        {
            using var h = new Harness();
            OpenTasks(h);
            MyTasksOff(h);
            var today = DateTime.Today;
            var s = h.Run("tap LayCurrentDate");
            Assert.Contains("label labelMonth: " + today.ToString("MMM yyyy"), s);
            // Days that have tasks are shown by an image keyed with the date's default string
            // form.
            Assert.Contains("image " + today, s);
            Assert.DoesNotContain("image " + today.AddDays(3), s);
            // Reads a counter from the latest screen, so it always reflects the most recent Run.
            int Count(string name) => int.Parse(Regex.Match(h.Screen, "label " + name + ": (\\d+)").Groups[1].Value);
            // Both of today's tasks are still to do. The sum is asserted because which of the two
            // counters each falls in may vary.
            Assert.Equal(2, Count("lblDueCount") + Count("lblPendingCount"));
            Assert.Equal(0, Count("lblCompletedCount"));

            s = h.Run("tap labelNext");
            Assert.Contains("label labelMonth: " + today.AddMonths(1).ToString("MMM yyyy"), s);
            Assert.DoesNotContain("image " + today, s);
            // Going back a month brings today's marker back.
            Assert.Contains("image " + today, h.Run("tap labelPrev"));
            // Today fetches the current month's tasks, from another month too.
            Assert.Contains("image " + today, h.Run("tap labelNext", "tap LblToday"));

            // Tomorrow's own rental task, or yesterday's completed group task on the last days of a month.
            var offset = today.AddDays(1).Month == today.Month ? 1 : -1;
            var day = today.AddDays(offset);
            h.Run("tap " + day);
            Assert.Equal(1, Count(offset == 1 ? "lblPendingCount" : "lblCompletedCount"));
            // Save makes the chosen day the list's day, shown in the header and in the rows.
            s = h.Run("tap Save");
            Assert.Contains("label LabelCurrentDate: " + day.ToString("dd MMM yyyy").ToUpper(), s);
            Assert.Equal(offset == 1 ? "09:00" : "17:00", Rows(s));
        }

        [Fact]
        public void TaskDetailCommentsEditAndDelete()
        {
            using var h = new Harness();
            OpenTasks(h);
            var s = h.Run("item list 0");
            Assert.Contains("page: TaskDetailPage \"Inspection\"", s);
            Assert.Contains("label: Check the fire extinguishers in the sports hall", s);
            // This task was created in the app, so its toolbar offers Edit and Delete.
            Assert.Contains("toolbar: [Home] [Edit] [Delete]", s);

            s = h.Run("type entryComment First note", "tap buttonComment");
            Assert.Contains("label stackCommentTitleTasks: Comments (1)", s);
            Assert.Contains("label: Anna Peeters\nlabel: First note", s);

            // Comment labels are named by a 36-character id followed by "|0 (tap)". The id is
            // taken from the screen so the comment can be tapped to edit it.
            var comment = Regex.Match(s, @"label ([0-9a-f-]{36})\|0 \(tap\)").Groups[1].Value;
            Assert.Contains("editor entryComment: \"First note\"", h.Run("tap " + comment));
            h.Run("type entryComment First note, corrected", "tap buttonUpdate");
            // Reopening the detail shows the saved text together with an Edited mark.
            s = h.Run("back", "item list 0");
            Assert.Contains("label: First note, corrected\nlabel: Edited", s);

            // Marked done, the page still shows a new comment; the edit page's back key closes only that page.
            s = h.Run("tap labelStatus", "type entryComment Second note", "tap buttonComment");
            Assert.Contains("label stackCommentTitleTasks: Comments (2)", s);
            // Back on the edit page asks to discard the edit. Yes must return to the detail and
            // not past it.
            Assert.StartsWith("page: TaskDetailPage", h.Run("tap Edit", "back", "answer Yes"));

            s = h.Run("tap Edit");
            Assert.Contains("page: AddNewTaskPage", s);
            Assert.Contains("label: Inspection", s);
            Assert.Contains("editor editorComment: \"Check the fire extinguishers in the sports hall\"", s);
            // Closing the edit page also asks for confirmation before discarding.
            h.Run("tap imgClose", "answer Yes");

            s = h.Run("tap Delete");
            Assert.Contains("alert \"Confirmation\": Do you want to delete Inspection ?", s);
            // Cancel leaves the task and the page as they were.
            Assert.Contains("page: TaskDetailPage", h.Run("answer Cancel"));
            s = h.Run("tap Delete", "answer Delete");
            Assert.Contains("page: TaskListPage", s);
            Assert.Equal("", Rows(s));
            // The refresh stays empty, so the delete reached the server and did not only remove
            // the row locally.
            Assert.Equal("", Rows(h.Run("tap Refresh")));
        }

        [Fact]
        public void TaskDetailCommentOrderLinksAndAnUnknownTask()
        {
            using var h = new Harness();
            OpenTasks(h);
            var s = h.Run("tap " + Day(1), "item list 0");
            Assert.Contains("label labelBookingInfo (tap): R-1002", s);
            // The newline appended to the screen lets this match even if the toolbar line is last.
            // It shows that Home is the only button on a task linked to a rental.
            Assert.Contains("toolbar: [Home]\n", s + "\n");
            Assert.Contains("page: RentalDetailPage \"Rental R-1002\"", h.Run("tap labelBookingInfo"));
            // Back from a linked page the detail listens again: the employee block opens the employee choice.
            Assert.StartsWith("page: SelectEmployeePage", h.Run("back", "tap employeeInfo"));

            h.Run("back", "back", "tap " + Day(0));
            MyTasksOff(h);
            // The first row is now the 08:00 group task, which is linked to a booking.
            Assert.Contains("label labelBookingInfo (tap): RES-24101 Badminton", h.Run("item list 0"));
            Assert.Contains("page: BookingDetailPage \"RES-24101\"", h.Run("tap labelBookingInfo"));
            s = h.Run("back", "type entryComment Ladder is in room 3", "tap buttonComment");
            // Three comments: the new one plus two already in the seed.
            Assert.Contains("label stackCommentTitleTasks: Comments (3)", s);
            // Newest first; only her own comments can be edited.
            Assert.Matches("Ladder is in room 3(.|\n)*I will bring the ladder(.|\n)*The spare net is in storage room 2", s);
            Assert.DoesNotContain("image d9e0f1a2-0001-4000-8000-000000000002 [ic_edit.png]", s);
            // The edit icon appears only on the comment whose id belongs to the signed-in user.
            Assert.Contains("image d9e0f1a2-0001-4000-8000-000000000001 [ic_edit.png]", s);

            h.Run("back");
            DeleteOnServer(h, Inspection);
            // Row 1 is the 10:00 task, already deleted on the server, so opening it fails.
            s = h.Run("item list 1");
            Assert.Contains("alert \"Error\": Task not found.", s);
            // Ok on the error returns to the list rather than leaving an empty detail.
            Assert.Contains("page: TaskListPage", h.Run("answer Ok"));
        }
    }
}
