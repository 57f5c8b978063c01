/*
 * Exercises the task wizard and the unassigned-task screens end to end through Harness commands.
 * These cover choosing a work type and time span, language and comment, skills and an employee,
 * the summary with create or update, a server warning on overlap, validation toasts and the cancel
 * prompt. They also cover assigning and reassigning employees and filtering the unassigned list.
 * StepOne is shared set-up that returns a signed-in Harness already on step 1 with times filled;
 * the caller owns and disposes it. Each "answer" replies to the next date, time or choice prompt
 * the app raises, so their order must match the prompts. Some tests first change the seed through
 * Harness.Seed.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace TaskFlow.Tests
{
    /// <summary>Adding or editing a task with the wizard, and unassigned tasks with assigning an employee.</summary>
    public class AddAndAssignTaskTests
    {
        /// <summary>
        /// Gives the yyyy-MM-dd form that date prompts accept; Day(3) is three days after today.
        /// </summary>
        static string Day(int days) => DateTime.Today.AddDays(days).ToString("yyyy-MM-dd");

        /// <summary>Signs the planner in and fills step 1: work type Repair, the day's from/to times.</summary>
        static Harness StepOne(int day, string from, string to, string dataFile = null)
        {
            var h = new Harness(dataFile);
            h.Login();
            h.Run("tap Skip", "menu", "item ListSideMenu 3", "tap LayWorkType", "item listWorkType 0", "tap imgSave",
                "tap LayFrom", $"answer {Day(day)}", $"answer {from}", "tap LayTo", $"answer {Day(day)}", $"answer {to}");
            return h;
        }

        [Fact]
        public void AddTaskWithWizardSavesItAndOpensIt()
        {
            // Bart has no first phone number but a second and a third; Dana, who can do the work too, has an empty name.
            var data = Harness.Seed(d =>
            {
                // Employees are picked by index in the seed array. The changes leave one employee
                // with a null first phone and a third number, and give another a blank name plus
                // the Repair work type and low-voltage skill, so that employee is offered too.
                var bart = d["Employees"][1];
                bart["Phone1"] = null;
                bart["Phone3"] = "+32 16 11 22 09";
                var dana = d["Employees"][3];
                dana["Employee"]["Name"] = new JObject { ["First"] = "", ["Last"] = "" };
                ((JArray)dana["WorkTypeIds"]).Add("wt-repair");
                ((JArray)dana["SkillIds"]).Add("sk-lowvoltage");
            });
            using var h = StepOne(3, "10:00", "12:00", data);
            // Step 1 continues with language and comment; on the skills step item 0 selects the
            // low-voltage skill.
            h.Run("tap LayLang", "answer Dutch", "type editorComment Fix the door", "tap Next");
            Assert.Contains("LV-Low voltage", h.Run("item listSkills 0"));
            var s = h.Run("tap Next");
            // The employee with the blank name still gets a row, shown with "U" in its initial
            // column.
            Assert.Contains("(tap) | U |", s);
            // Typing in the search narrows the employee list by name, so other employees drop out.
            s = h.Run("type searchItems bart");
            Assert.Contains("Bart Janssens", s);
            Assert.DoesNotContain("Anna Peeters", s);
            // The contact panel shows the second and third numbers because the first one is null.
            s = h.Run("tap LayInitial");
            Assert.Contains("+32 470 11 22 02", s);
            Assert.Contains("+32 16 11 22 09", s);
            // Back closes the panel; item 0 is the only search result, so it becomes the chosen
            // employee.
            h.Run("back", "item listEmployees 0");
            s = h.Run("tap Next");
            Assert.Contains("Task summary", s);
            Assert.Contains("- Low voltage", s);
            Assert.Contains("Dutch", s);
            Assert.Contains("Do you want to create this task?", h.Run("tap LblCreate"));
            Assert.Contains("The task has been created.", h.Run("answer Yes"));
            // The confirmation offers Open task, which shows the new task titled by its work type.
            s = h.Run("answer Open task");
            Assert.StartsWith("page: TaskDetailPage \"Repair\"", s);
            Assert.Contains("Bart Janssens", s);
            Assert.Contains("Fix the door", s);

            // Editing opens the wizard filled; Update saves the change.
            s = h.Run("tap Edit");
            Assert.Contains("editorComment: \"Fix the door\"", s);
            // Three Next taps pass the skills and employee steps unchanged and reach the summary,
            // where the save label reads Update.
            h.Run("type editorComment Fix the back door", "tap Next", "tap Next", "tap Next");
            Assert.Contains("label LblSave: Update", h.Screen);
            Assert.Contains("Do you want to update this task?", h.Run("tap LblCreate"));
            s = h.Run("answer Yes", "answer Open task");
            Assert.StartsWith("page: TaskDetailPage", s);
            Assert.Contains("Fix the back door", s);

            // The assignee finds it in his list of that day.
            h.Run("menu", "item ListSideMenu 10", "answer Yes", "type EntryUser bart", "type EntryPassword bart123", "tap ButtonLogin", "tap Skip", "menu", "item ListSideMenu 1");
            // The date strip entry three days ahead shows the task with its 10:00–12:00 span.
            s = h.Run("tap " + DateTime.Today.AddDays(3).ToString("ddMMyyyy"));
            Assert.Contains("10:00 | image imageLine | 12:00 | Repair", s);
        }

        [Fact]
        public void WizardMistakesAreCaught()
        {
            using var h = new Harness();
            h.Login();
            // Next without a work type is refused with a toast and the wizard stays on step 1.
            var s = h.Run("tap Skip", "menu", "item ListSideMenu 3", "tap Next");
            Assert.Contains("toast: The work type is mandatory.", s);
            Assert.Contains("Define task", s);

            h.Run("tap LayWorkType", "item listWorkType 0", "tap imgSave", "tap LayFrom", $"answer {Day(4)}", "answer 10:00");
            // The end label is captured so the refused inputs below can be shown to leave it
            // untouched.
            var to = Line(h.Screen, "LblTo:");
            // An end on an earlier day, or on the same day at an earlier hour, is refused.
            Assert.Contains("toast: The end date must be after the start date.", h.Run("tap LayTo", $"answer {Day(3)}"));
            Assert.Contains("toast: The end date must be after the start date.", h.Run("tap LayTo", $"answer {Day(4)}", "answer 09:00"));
            Assert.Equal(to, Line(h.Screen, "LblTo:"));

            h.Run("tap LayTo", $"answer {Day(4)}", "answer 11:00", "tap Next", "tap Next");
            // With no employee chosen, Next asks first: No stays on the employee step, and Yes
            // goes to a summary without an EMPLOYEE section.
            Assert.Contains("No employee is selected. Do you want to continue?", h.Run("tap Next"));
            Assert.Contains("Select employee", h.Run("answer No"));
            s = h.Run("tap Next", "answer Yes");
            Assert.Contains("Task summary", s);
            Assert.DoesNotContain("EMPLOYEE", s);

            // imgClose asks to cancel; No keeps the summary, and Yes leaves the wizard for the
            // booking list.
            Assert.Contains("Do you want to cancel this task?", h.Run("tap imgClose"));
            Assert.Contains("Task summary", h.Run("answer No"));
            Assert.StartsWith("page: BookingListPage", h.Run("tap imgClose", "answer Yes"));
        }

        [Fact]
        public void ServerWarningAsksToContinueAnyway()
        {
            // Bart has a task today from 08:00 to 09:00.
            using var h = StepOne(0, "08:30", "10:00");
            // The 08:30–10:00 span overlaps the employee's 08:00–09:00 task, so the server answers
            // Create with a warning. Yes sends it again and the task is created.
            var s = h.Run("tap Next", "tap Next", "type searchItems bart", "item listEmployees 0", "tap Next", "tap LblCreate", "answer Yes");
            Assert.Contains("Bart Janssens already has a task", s);
            Assert.Contains("Continue anyway?", s);
            Assert.Contains("The task has been created.", h.Run("answer Yes"));
            s = h.Run("answer Open task");
            Assert.StartsWith("page: TaskDetailPage", s);
            Assert.Contains("Bart Janssens", s);
        }

        [Fact]
        public void AssignUnassignedTask()
        {
            using var h = new Harness();
            h.Login();
            // Side-menu item 2 lists unassigned tasks under work-group headers.
            var s = h.Run("tap Skip", "menu", "item ListSideMenu 2");
            Assert.Contains("-- Maintenance --", s);
            Assert.Contains("15:00 | image imageLine | 16:00 | Repair", s);
            // A row is tapped by the task id followed by "|0", which opens employee selection.
            s = h.Run("tap c2d1e7a0-0004-4b7e-8f00-000000000004|0", "type searchItems bart");
            Assert.StartsWith("page: SelectEmployeePage", s);
            Assert.DoesNotContain("Anna Peeters", s);
            // Assign task asks for confirmation; No leaves the selection page open.
            h.Run("item listEmployees 0", "tap Assign task");
            Assert.Contains("Assign this task to Bart Janssens", h.Screen);
            Assert.StartsWith("page: SelectEmployeePage", h.Run("answer No"));
            // After Yes the task is gone from the list, and a Refresh from the server still leaves
            // it out.
            s = h.Run("tap Assign task", "answer Yes");
            Assert.StartsWith("page: UnassignedTaskListPage", s);
            Assert.DoesNotContain("Repair", s);
            Assert.DoesNotContain("Repair", h.Run("tap Refresh"));

            // Bart is told of it, by the planner of the task's work group.
            h.Run("menu", "item ListSideMenu 10", "answer Yes", "type EntryUser bart", "type EntryPassword bart123", "tap ButtonLogin", "tap Skip");
            // The notification names the planner of the task's work group and gives the task's
            // time span.
            Assert.Matches(@"Repair has been assigned to you by Anna Peeters\.[^\n]*15:00 - 16:00", h.Run("tap Notifications"));
        }

        [Fact]
        public void DetailReassignChangesTheAssignee()
        {
            using var h = StepOne(3, "10:00", "12:00");
            h.Run("tap Next", "tap Next", "type searchItems bart", "item listEmployees 0", "tap Next", "tap LblCreate", "answer Yes", "answer Open task");
            // Tapping employeeInfo on the detail opens the same selection; confirming replaces the
            // assignee instead of adding one.
            var s = h.Run("tap employeeInfo", "type searchItems anna", "item listEmployees 0", "tap Assign task", "answer Yes");
            Assert.StartsWith("page: TaskDetailPage", s);
            Assert.Contains("Anna Peeters", s);
            Assert.DoesNotContain("Bart Janssens", s);
        }

        [Fact]
        public void UnassignedFilterChangesTheList()
        {
            using var h = new Harness();
            h.Login("dana", "dana123");
            var s = h.Run("tap Skip", "menu", "item ListSideMenu 2");
            // The default unassigned filter leaves out the Set-up task, which starts tomorrow at
            // 09:00.
            Assert.DoesNotContain("Set-up", s);
            // An end date before the start is refused with a toast.
            s = h.Run("tap Filter", "tap LblToTime", $"answer {Day(-1)}");
            Assert.Contains("toast: The end date must be after the start date.", s);
            // Extending the end to tomorrow 23:00 brings in the Set-up task under its Cleaning
            // group.
            s = h.Run("tap LblToTime", $"answer {Day(1)}", "answer 23:00", "tap Apply");
            Assert.Contains("-- Cleaning --", s);
            Assert.Contains("09:00 | image imageLine | 10:00 | Set-up", s);
            // Toggling the first work group would leave none selected, which is refused.
            Assert.Contains("toast: At least one option must be selected.", h.Run("tap Filter", "item listWorkGroup 0"));
            // Toggling stackChkTaskTodo and applying hides the Set-up task again.
            s = h.Run("tap stackChkTaskTodo", "tap Apply");
            Assert.DoesNotContain("Set-up", s);
        }

        /// <summary>
        /// Returns the first line containing the text; First throws InvalidOperationException when
        /// none matches.
        /// </summary>
        static string Line(string screen, string start) => screen.Split('\n').First(l => l.Contains(start));
    }
}
