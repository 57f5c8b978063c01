/*
 * Walks through first start, connecting to a shop, signing in, the side menu, changing the
 * password, signing out and resuming, asserting on the screen text the harness returns. Every test
 * starts a new Harness on the set-up page. Home signs in through h.Login and leaves the first-run
 * tour. ChangePassword opens the form from the menu and fills its three entries. Server changes
 * such as a new password outlast sign-out and restarts, so later steps in a test depend on earlier
 * ones.
 */
using Xunit;

namespace TaskFlow.Tests
{
    /// <summary>Set-up, sign-in, the main menu, change password, sign out and resume.</summary>
    public class SetUpAndLoginTests
    {
        /// <summary>Signs in on a new install and leaves the first-run app tour for the home page.</summary>
        static string Home(Harness h, string user = "anna", string password = "anna123")
        {
            // Asserts the tour's Skip button is showing before tapping it, so Home fails early if
            // sign-in did not reach the tour.
            Assert.Contains("button: Skip", h.Login(user, password));
            return h.Run("tap Skip");
        }

        /// <summary>
        /// Does not check the outcome; callers assert on the returned screen.
        /// </summary>
        static string ChangePassword(Harness h, string current, string next, string confirm) =>
            h.Run("menu", "tap Change password", $"type EntryCurrentPassword {current}", $"type EntryNewPassword {next}",
                $"type EntryConfirmPassword {confirm}", "tap ButtonChangePassword");

        [Fact]
        public void StartRoutesByConnectionAndKeptSession()
        {
            using var h = new Harness();
            // A new install opens on set-up, with the shop URL entry showing.
            Assert.StartsWith("page: PreferencesPage", h.Screen);
            Assert.Contains("entry EntryWebShopUrl", h.Screen);
            h.Connect();
            // Once connected, a restart opens login: the connection is kept, but no session exists
            // yet.
            Assert.StartsWith("page: LoginPage", h.Run("restart"));
            h.Run("type EntryUser anna", "type EntryPassword anna123", "tap ButtonLogin", "tap Skip");
            // After a sign-in, a restart goes straight to the bookings home, so the session was
            // kept.
            Assert.StartsWith("page: BookingListPage", h.Run("restart"));
            // The menu header names the kept employee.
            Assert.Contains("LblEmpName: Anna Peeters", h.Run("menu"));
        }

        [Fact]
        public void ConnectOpensLoginAndConfigIsOfferedOnNewInstall()
        {
            using var h = new Harness();
            var screen = h.Connect();
            Assert.StartsWith("page: LoginPage", screen);
            Assert.Contains("toast: Connection successful.", screen);
            // A new install on the same phone: the app's settings are gone, the config file on the storage stays.
            h.Run("pause");
            // Deleting properties.json while paused stands for a reinstall; the later alert comes
            // from the config file left on storage.
            File.Delete(Path.Combine(h.DataDir, "properties.json"));
            // The restart offers the saved configuration, and answering OK fills the URL and shop
            // id from it.
            Assert.Contains("alert \"Load configuration\": A saved configuration was found. Do you want to load it?", h.Run("restart"));
            screen = h.Run("answer OK");
            Assert.Contains($"entry EntryWebShopUrl: \"{h.Url}\"", screen);
            Assert.Contains("entry EntryWebShopId: \"1001\"", screen);
            Assert.StartsWith("page: LoginPage", h.Run("tap Connect"));
        }

        [Fact]
        public void ConnectMistakesStayOnSetUp()
        {
            using var h = new Harness();
            // Each case gives the URL, shop id, password and expected toast. Empty fields are
            // caught before any call; an address where nothing answers and a wrong password both
            // end in the same unavailable toast.
            foreach (var (url, id, password, toast) in new[] {
                ("", "1001", "shop1001", "Please enter the webshop URL."),
                (h.Url, " ", "shop1001", "Please enter the webshop id."),
                ("http://127.0.0.1:9/", "1001", "shop1001", "The service is not available."),
                (h.Url, "1001", "wrong", "The service is not available.") })
            {
                // Every case types all three entries, so no text carries over from the previous
                // case.
                var screen = h.Run($"type EntryWebShopUrl {url}", $"type EntryWebShopId {id}", $"type EntryWebPassword {password}", "tap Connect");
                Assert.StartsWith("page: PreferencesPage", screen);
                Assert.Contains("toast: " + toast, screen);
            }
            // A failed Connect from the login page leaves signing in with the connected shop.
            h.Connect();
            // Opens the configuration from the login page, fails to connect, then goes back.
            h.Run("tap Configuration", "type EntryWebShopUrl http://127.0.0.1:9/", "tap Connect", "back");
            // Signing in still reaches the tour, so the failed attempt did not replace the working
            // connection.
            Assert.Contains("button: Skip", h.Run("type EntryUser anna", "type EntryPassword anna123", "tap ButtonLogin"));
        }

        [Fact]
        public void SavedSettingsReopenSetUpFilledIn()
        {
            using var h = new Harness();
            h.Run($"type EntryWebShopUrl {h.Url}", "type EntryWebShopId 1001", "type EntryWebPassword shop1001");
            // Save stores the settings without connecting.
            Assert.Contains("toast: Configuration saved.", h.Run("tap Save"));
            // After a restart, set-up opens again with the saved URL filled in, and one Connect
            // reaches login.
            var screen = h.Run("restart");
            Assert.StartsWith("page: PreferencesPage", screen);
            Assert.Contains($"entry EntryWebShopUrl: \"{h.Url}\"", screen);
            Assert.StartsWith("page: LoginPage", h.Run("tap Connect"));
        }

        [Fact]
        public void QrCodeFillsShopOrIsRefused()
        {
            using var h = new Harness();
            h.Run("tap ImageBarcode");
            // A code without the '|' separator is refused with a toast; Retry reopens the scanner.
            var screen = h.Run("scan no-separator");
            Assert.Contains("toast: Invalid QR code.", screen);
            h.Run("tap Retry");
            // A valid code is the URL, then '|', then the shop id, and both fill their entries.
            screen = h.Run($"scan {h.Url}|1001");
            Assert.StartsWith("page: PreferencesPage", screen);
            Assert.Contains($"entry EntryWebShopUrl: \"{h.Url}\"", screen);
            Assert.Contains("entry EntryWebShopId: \"1001\"", screen);
        }

        [Theory]
        [InlineData("anna", "anna123", "Anna Peeters", true)]
        [InlineData("bart", "bart123", "Bart Janssens", false)]
        public void PlannerAndOperatorSignInToTheirMenu(string user, string password, string name, bool planner)
        {
            using var h = new Harness();
            // Both roles land on the bookings home.
            Assert.StartsWith("page: BookingListPage", Home(h, user, password));
            var menu = h.Run("menu");
            Assert.Contains("LblEmpName: " + name, menu);
            // Only the planner sees the unassigned-tasks and add-task items; the flag in each case
            // says which role it is.
            Assert.Equal(planner, menu.Contains("Unassigned tasks"));
            Assert.Equal(planner, menu.Contains("Add new task"));
        }

        [Fact]
        public void LoginMistakesAreRefused()
        {
            using var h = new Harness();
            h.Connect();
            // Each case gives the user, password and expected toast. Empty fields are checked
            // first; a wrong password and an unknown user share one message.
            foreach (var (user, password, toast) in new[] {
                ("", "x", "Please enter the user name."),
                ("anna", "", "Please enter the password."),
                ("anna", "wrong", "Invalid user name or password."),
                ("chris", "chris123", "Invalid user name or password.") })
            {
                // Entries are typed again for each case, and the page must stay on login.
                var screen = h.Run($"type EntryUser {user}", $"type EntryPassword {password}", "tap ButtonLogin");
                Assert.StartsWith("page: LoginPage", screen);
                Assert.Contains("toast: " + toast, screen);
            }
        }

        [Fact]
        public void MenuItemsOpenTheirPages()
        {
            using var h = new Harness();
            Home(h);
            // Each pair is a menu item and the page it must open; the menu is reopened before
            // every tap.
            foreach (var (item, page) in new[] {
                ("TASKS", "page: TaskListPage"), ("Unassigned tasks", "page: UnassignedTaskListPage"),
                ("Notifications", "page: NotificationList"), ("ABOUT US", "page: AboutUsPage"),
                ("Change password", "page: PasswordChanged"), ("Bookings", "page: BookingListPage"),
                ("SETTINGS", "page: EnterSettingPIN") })
                Assert.StartsWith(page, h.Run("menu", "tap " + item));
            // Back leaves the PIN page that SETTINGS opened.
            h.Run("back");
            // Menu row 7 starts an external VIEW intent instead of opening a page.
            Assert.Contains("opened: android.intent.action.VIEW", h.Run("menu", "item ListSideMenu 7"));
            Assert.Contains("button: Skip", h.Run("menu", "tap App tour"));
            // Left with Back, the tour opens again, from the menu and after About's help.
            Assert.Contains("button: Skip", h.Run("back", "menu", "tap App tour"));
            Assert.Contains("button: Skip", h.Run("back", "menu", "tap ABOUT US", "tap help", "back", "menu", "tap App tour"));
            // Skip leaves the tour before the planner-only Add new task item is opened.
            Assert.StartsWith("page: AddNewTaskPage", h.Run("tap Skip", "menu", "tap Add new task"));
        }

        [Fact]
        public void ChangePasswordValidatesAndSavesOnServer()
        {
            using var h = new Harness();
            Home(h);
            h.Run("menu", "tap Change password");
            // Each case types one more field and then taps, so the toast names the next missing or
            // wrong value; the first case types nothing.
            foreach (var (field, text, toast) in new[] {
                ("", "", "Current password is required."), ("EntryCurrentPassword", "anna123", "New password is required."),
                ("EntryNewPassword", "new1", "Confirm password is required."), ("EntryConfirmPassword", "new2", "The passwords do not match.") })
            {
                if (field != "") h.Run($"type {field} {text}");
                Assert.Contains("toast: " + toast, h.Run("tap ButtonChangePassword"));
            }
            // The confirmation now matches new1, so only the wrong current password is left to
            // refuse.
            Assert.Contains("toast: The current password is incorrect.", h.Run("type EntryCurrentPassword wrong", "type EntryConfirmPassword new1", "tap ButtonChangePassword"));
            // A successful change returns to the bookings home.
            Assert.StartsWith("page: BookingListPage", h.Run("type EntryCurrentPassword anna123", "tap ButtonChangePassword"));
            h.Run("menu", "tap SIGN OUT", "answer Yes");
            // After sign-out the old password is refused and the new one signs in, so the change
            // was saved on the server.
            Assert.Contains("Invalid user name or password.", h.Run("type EntryUser anna", "type EntryPassword anna123", "tap ButtonLogin"));
            Assert.StartsWith("page: BookingListPage", h.Run("type EntryPassword new1", "tap ButtonLogin"));
        }

        [Fact]
        public void SignOutAsksThenOpensLogin()
        {
            using var h = new Harness();
            Home(h);
            Assert.Contains("Do you want to sign out?", h.Run("menu", "tap SIGN OUT"));
            // Answering No keeps the session.
            Assert.StartsWith("page: BookingListPage", h.Run("answer No"));
            h.Run("menu", "tap SIGN OUT");
            Assert.StartsWith("page: LoginPage", h.Run("answer Yes"));
            // Sign-out survives a restart.
            Assert.StartsWith("page: LoginPage", h.Run("restart"));
            // Only the password is typed, so the login page kept the user name and greets the
            // employee by name.
            Assert.Contains("toast: Welcome back Anna Peeters", h.Run("type EntryPassword anna123", "tap ButtonLogin"));
        }

        [Fact]
        public void ResumeSignsInAgainOrOpensLogin()
        {
            using var h = new Harness();
            Home(h);
            // With the stored session, resuming signs in again and stays on the home page.
            Assert.StartsWith("page: BookingListPage", h.Run("pause", "resume"));
            // The stored password no longer signs in once it has been changed.
            ChangePassword(h, "anna123", "new1", "new1");
            // The password was changed above, so the stored one fails and resume falls back to
            // login.
            Assert.StartsWith("page: LoginPage", h.Run("pause", "resume"));
            // With nobody signed in, resuming (and its notification pull) does not crash the app.
            Assert.DoesNotContain("error:", h.Run("pause", "resume"));
            Assert.StartsWith("page: LoginPage", h.Run("restart"));
        }
    }
}
