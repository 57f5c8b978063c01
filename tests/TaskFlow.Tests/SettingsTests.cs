/*
 * Checks the settings screen behind its PIN, along with About, the app tour and help. It covers
 * the module and notification switches, the home screen, language, currency display and the
 * tracing log. Each test signs in through SignIn, which skips the tour, and reaches settings with
 * OpenSettings, which types a PIN and taps OK. Some tests seed their own data file through
 * Harness.Seed and delete it at the end. Settings saved on the server are checked by leaving and
 * reopening the screen, which reads them back.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace TaskFlow.Tests
{
    /// <summary>Settings and its PIN, switches, home screen, language, currency and tracing log; About; app tour and
    /// help.</summary>
    public class SettingsTests
    {
        /// <summary>
        /// Toast shown when the switch for the current default home screen is tapped.
        /// </summary>
        const string DefaultHomeToast = "toast: Change the default home screen in the settings.";

        static string SignIn(Harness h)
        {
            // Login leaves the first-run tour showing, and Skip closes it.
            h.Login();
            return h.Run("tap Skip");
        }

        /// <summary>
        /// The default 1234 is the PIN the seeded shop accepts; tests pass another PIN after
        /// changing it.
        /// </summary>
        static string OpenSettings(Harness h, string pin = "1234") => h.Run("menu", "tap SETTINGS", "type entryPIN " + pin, "tap btnOk");

        [Fact]
        public void SettingsAskTheShopPinAndChangePinSetsTheNextOne()
        {
            using var h = new Harness();
            SignIn(h);
            Assert.StartsWith("page: EnterSettingPIN", h.Run("menu", "tap SETTINGS"));
            // A wrong PIN stays on the PIN page with a toast.
            Assert.Contains("toast: Incorrect PIN.", h.Run("type entryPIN 9999", "tap btnOk"));
            var screen = h.Run("type entryPIN 1234", "tap btnOk");
            Assert.StartsWith("page: SettingsPage", screen);
            // Settings shows the connected shop's URL and id.
            Assert.Contains($"entry EntryWebShopUrl: \"{h.Url}\"", screen);
            Assert.Contains("entry EntryWebShopId: \"1001\"", screen);

            // Mismatched PINs keep the change page open with a toast.
            screen = h.Run("tap changePIN", "type entryPIN 1111", "type entryConfirmPIN 2222", "tap btnChangePIN");
            Assert.StartsWith("page: ChangeSettingPIN", screen);
            Assert.Contains("toast: Both PINs should be the same.", screen);
            Assert.StartsWith("page: SettingsPage", h.Run("type entryConfirmPIN 1111", "tap btnChangePIN"));

            h.Run("back");
            // After the change, the default PIN is refused and 1111 opens settings.
            Assert.Contains("toast: Incorrect PIN.", OpenSettings(h));
            Assert.StartsWith("page: SettingsPage", h.Run("type entryPIN 1111", "tap btnOk"));
            // The barcode image in settings leads to the set-up page.
            Assert.StartsWith("page: PreferencesPage", h.Run("tap ImageBarcode"));
        }

        [Fact]
        public void ShopWithoutPinOpensSettingsAtOnceAndOffersANewPin()
        {
            // Empties the shop's SettingAuthPin in the seed, so no PIN exists.
            var file = Harness.Seed(data => data["Shop"]["Configurations"][0]["Config"]["SettingAuthPin"] = "");
            using var h = new Harness(file);
            SignIn(h);
            var screen = h.Run("menu", "tap SETTINGS");
            // With no PIN, SETTINGS skips the PIN page, and the change option reads New PIN.
            Assert.StartsWith("page: SettingsPage", screen);
            Assert.Contains("label lblChangePIN: New PIN", screen);
            Assert.Contains("label lblHeader: New PIN", h.Run("tap changePIN"));
            // Removes the seed file written for this test.
            File.Delete(file);
        }

        [Fact]
        public void ModuleSwitchesChangeTheMenuAndNotificationSwitchesAreSavedOnTheServer()
        {
            using var h = new Harness();
            SignIn(h);
            OpenSettings(h);
            // Bookings are the default home, so they cannot be hidden.
            var screen = h.Run("tap imageChkChangeHome");
            // The tap is refused: the toast shows and the switch stays checked.
            Assert.Contains(DefaultHomeToast, screen);
            Assert.Contains("image imageChkChangeHome (tap) [icn_checked.png]", screen);

            Assert.Contains("action sheet \"Select home screen\" [Close] [Tasks] [Bookings]", h.Run("tap defaultHome"));
            // Tasks becomes the home screen, so the bookings switch is free to change.
            Assert.Contains("label homeScreenValue: Tasks", h.Run("answer Tasks"));
            // Hides bookings, shows activities and turns off task notifications; the last of these
            // goes to the server.
            h.Run("tap imageChkChangeHome", "tap imageChkChangeActivity", "tap taskNoti");
            screen = h.Run("menu");
            // Menu rows print as a bracketed marker and then the title, so "] Bookings" matches
            // only a menu row.
            Assert.DoesNotContain("] Bookings", screen);
            Assert.Contains("] Activities", screen);
            // Closing the menu and going back lands on the new home, the task list.
            Assert.StartsWith("page: TaskListPage", h.Run("menu", "back"));

            // Reopening settings reads the notification settings back from the server.
            screen = OpenSettings(h);
            // Only the task switch was turned off; task comments stay on, and booking
            // notifications are off while bookings are hidden.
            Assert.Contains("image imageTaskNoti [icn_unchecked.png]", screen);
            Assert.Contains("image imageTaskCommentNoti [icn_checked.png]", screen);
            Assert.Contains("image imageBookingNoti [icn_unchecked.png]", screen);
            Assert.Contains("image imageChkChangeHome (tap) [icn_unchecked.png]", screen);

            // Activities as home cannot be hidden either; bookings on again saves both booking types.
            h.Run("tap defaultHome", "answer Activities");
            // With Activities as home, its switch is refused the same way.
            screen = h.Run("tap imageChkChangeActivity");
            Assert.Contains(DefaultHomeToast, screen);
            Assert.Contains("image imageChkChangeActivity (tap) [icn_checked.png]", screen);
            // Turns bookings back on, then leaves settings.
            h.Run("tap imageChkChangeHome", "back");
            screen = OpenSettings(h);
            // Both booking switches come back checked from the server.
            Assert.Contains("image imageBookingNoti [icn_checked.png]", screen);
            Assert.Contains("image imageBookingCommentNoti [icn_checked.png]", screen);
        }

        [Fact]
        public void LanguageChangesTheTextsAndTheTourAndIsSentToTheServer()
        {
            using var h = new Harness();
            SignIn(h);
            OpenSettings(h);
            Assert.Contains("action sheet \"Select language\" [Close] [English] [French] [Dutch] [German]", h.Run("tap language"));
            // Choosing Dutch retitles the page at once and shows the language's own name.
            var screen = h.Run("answer Dutch");
            Assert.StartsWith("page: SettingsPage \"Instellingen\"", screen);
            Assert.Contains("label languageValue: Nederlands", screen);
            // The language code sent to the server appears in the log.
            Assert.Contains("\"LanguageCode\":\"nl-NL\"", h.Logcat());
            // Menu row 8 opens the tour, whose images now come from the Dutch set.
            screen = h.Run("menu", "item ListSideMenu 8");
            Assert.Contains("image imageHelp1 [nl_screen_1.jpg]", screen);
            Assert.Contains("image imageHelp5 [nl_screen_5.jpg]", screen);
        }

        [Fact]
        public void CurrencyAndSeparatorChangeHowAmountsAreShown()
        {
            // Seeds a booking total of 1250 and a line amount of 1234.5 to show how amounts are
            // formatted.
            var file = Harness.Seed(data =>
            {
                data["Bookings"][0]["TotalAmount"] = "1250";
                data["Bookings"][0]["ReservationArticleSales"][0]["Amount"] = "1234.5";
            });
            using var h = new Harness(file);
            SignIn(h);
            OpenSettings(h);
            // Selects pounds and the dot separator, then applies.
            h.Run("tap Currency", "tap layoutGBP", "tap layoutDot", "tap Apply");
            Assert.Contains("image imageGBP [icn_checked.png]", h.Run("tap Currency"));
            h.Run("back", "back");
            var screen = h.Run("item listBooking 0");
            // With the dot separator, 1250 shows as £1.250 and 1234.5 as £1.234,50, with a comma
            // before the two decimals.
            Assert.Contains("label: £1.250", screen);
            Assert.Contains("£1.234,50", screen);

            OpenSettings(h);
            h.Run("tap Currency", "tap layoutEuro", "tap layoutSepNone", "tap Apply", "back");
            // Euro with no separator shows the total as €1250.
            Assert.Contains("label: €1250", h.Run("item listBooking 0"));
            File.Delete(file);
        }

        [Fact]
        public void TracingLogRecordsActionsAndServiceCallsAndIsShared()
        {
            using var h = new Harness();
            SignIn(h);
            OpenSettings(h);
            var screen = h.Run("tap imageAppTracing");
            // Turning tracing on shows the log path, whose name starts with Taskflow_.
            Assert.Contains("label AppTracingPath: Taskflow_", screen);
            // Two setting changes, then sharing; the shared text holds the URL, the service call
            // and both changes.
            screen = h.Run("tap taskNoti", "tap imageChkChangeActivity", "tap stackAppTracing");
            Assert.Contains("shared \"Taskflow log\": ", screen);
            Assert.Contains($"Url : {h.Url}", screen);
            Assert.Contains("| Service Call Start | EmployeeSaveNotificationSettings", screen);
            Assert.Contains("| Setting Changed | TaskNotification | false", screen);
            Assert.Contains("| Setting Changed | showActivities | true", screen);
            h.Run("back");
            // Exactly one log file is expected under the EventLogs folder on the emulated storage.
            var log = Directory.GetFiles(Path.Combine(h.DataDir, "sdcard", "TaskFlow", "EventLogs")).Single();
            // Leaving settings is written to the file as a closed screen.
            Assert.Contains("| Screen Close | SettingPage", File.ReadAllText(log));

            // No log file: sharing gives its toast instead.
            OpenSettings(h);
            // The log is deleted while settings is open, so sharing finds no file.
            File.Delete(log);
            Assert.Contains("toast: Enable file sharing to send the tracing log.", h.Run("tap stackAppTracing"));
        }

        [Fact]
        public void AboutShowsVersionAndOpensItsLinks()
        {
            using var h = new Harness();
            SignIn(h);
            var screen = h.Run("menu", "tap ABOUT US");
            Assert.StartsWith("page: AboutUsPage", screen);
            // Version and build as the app reports them.
            Assert.Contains("label labelVersion: Version 1.6.0.0 (Build 1)", screen);
            Assert.Contains("label labelCopyright: Copyright © " + DateTime.Now.Year, screen);
            Assert.Contains("opened: android.intent.action.VIEW https://www.facebook.com/", h.Run("tap imageFb"));
            Assert.Contains("opened: android.intent.action.VIEW https://twitter.com/", h.Run("tap imageTw"));
            Assert.Contains("opened: android.intent.action.VIEW https://www.linkedin.com/company/", h.Run("tap imageIn"));
            // Only the host is matched loosely; the support path must follow it.
            Assert.Matches("opened: android.intent.action.VIEW https://www\\.\\w+\\.com/support/", h.Run("tap contact"));
            // Help opens the English tour images.
            Assert.Contains("image imageHelp1 [en_screen_1.jpg]", h.Run("tap help"));
        }

        [Fact]
        public void AppTourGoesHomeAndHelpOpensTheRemoteAddress()
        {
            using var h = new Harness();
            SignIn(h);
            var screen = h.Run("menu", "tap App tour");
            // The tour shows its third English image.
            Assert.Contains("image imageHelp3 [en_screen_3.jpg]", screen);
            Assert.StartsWith("page: BookingListPage", h.Run("tap Skip"));
            // HELP opens an external VIEW intent for the remote help address.
            Assert.Contains("opened: android.intent.action.VIEW https://taskflow.example/help", h.Run("menu", "tap HELP"));
        }
    }
}
