/*
 * Covers the app's version gates and its reporting: the remote config can demand a newer build, a
 * service of another TaskFlow version is refused, and an update document offers a release. The app
 * also reports crashes of the last run and logs analytics events and crash keys. Most tests write
 * a file into h.DataDir and then restart or connect, because the app reads these files only at
 * those points. Update builds the update document, and its defaults describe a release that
 * applies to the installed build.
 */
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TaskFlow.Tests
{
    /// <summary>Latest-version gate, server version gate and update offer; analytics and crash keys.</summary>
    public class VersionAndAnalyticsTests
    {
        /// <summary>
        /// The defaults make a release that applies: code 2, platform "a" and service version
        /// 4.2.0. The theory below changes one of these at a time. The download address is a curl
        /// command with escaped quotes around the release address, which is the URL passed in with
        /// v0.1/apps/taskflow/TaskFlow-Android/releases/2 appended.
        /// </summary>
        static string Update(string url, string type, int code = 2, string updatefor = "a", string wsdl = "4.2.0") =>
            "{\"Taskflow\": [{\"updatefor\":\"" + updatefor + "\",\"release_id\":2,\"update_type\":\"" + type + "\",\"version_code\":" + code
            + ",\"version_name\":\"1.7.0.0\",\"wsdl_versions\":[\"" + wsdl + "\"],\"downloadurl\":\"curl -X GET \\\"" + url
            + "v0.1/apps/taskflow/TaskFlow-Android/releases/2\\\" -H \\\"accept: application/json\\\" -H \\\"X-API-Token: release-token-1\\\"\"}]}";

        /// <summary>The user's last answer to App Center's crash confirmation, as the stand-in recorded it.</summary>
        static string LastConfirmation(Harness h) =>
            ((System.Collections.IEnumerable)h.Phone.Static("Plugins", "Microsoft.AppCenter.Crashes.Crashes", "UserConfirmations")).Cast<object>().Last().ToString();

        [Fact]
        public void AnotherPublishedVersionShowsLatestVersionAndClosesTheApp()
        {
            using var h = new Harness();
            Assert.DoesNotContain("latest version", h.Screen);
            File.WriteAllText(Path.Combine(h.DataDir, "remote_config.json"), "{ \"TASKFLOW_LATEST_VERSION\": \"1.6.0.1\" }");
            // The remote config is read only at start-up, so the message appears after a restart.
            Assert.Contains("Please install the latest version of TaskFlow (1.6.0.1).", h.Run("restart"));
            Assert.Contains("(app closed)", h.Run("answer OK"));
        }

        [Fact]
        public void ServerOfAnotherTaskFlowVersionIsRefusedAtConnect()
        {
            using var h = new Harness();
            var data = Path.Combine(h.DataDir, "other-version.json");
            // Copies the harness's server data with only the TaskFlowVersion changed, for a second
            // server.
            File.WriteAllText(data, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")).Replace("\"TaskFlowVersion\": \"1.6.0.0\"", "\"TaskFlowVersion\": \"1.7.0.0\""));
            // Binding to port 0 makes the system choose a free port. It is released at once so the
            // second server can take it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            listener.Stop();
            var server = TaskFlowServer.Program.Create(new[] { "--urls", url.TrimEnd('/') }, data);
            server.StartAsync().Wait();
            try
            {
                // Connect goes to the second server with the same shop credentials as the default
                // one.
                var screen = h.Run($"type EntryWebShopUrl {url}", "type EntryWebShopId 1001", "type EntryWebPassword shop1001", "tap Connect");
                Assert.StartsWith("page: PreferencesPage", screen);
                Assert.Contains("toast: The web service version does not match this version of TaskFlow.", screen);
                // Connecting to the harness's own server then succeeds, so the refusal is not
                // kept.
                Assert.StartsWith("page: LoginPage", h.Connect());
            }
            finally
            {
                // Stops the second server even when an assertion fails, freeing the port.
                server.StopAsync().Wait();
            }
        }

        [Fact]
        public void UpdateOfferDownloadsTheReleaseAndAsksToInstallIt()
        {
            using var h = new Harness();
            // The document has a field the app does not know, before the ones it reads.
            File.WriteAllText(Path.Combine(h.DataDir, "firestore.json"), Update(h.Url, "o").Replace("{\"updatefor\"", "{\"notes\":\"Spring release\",\"updatefor\""));
            var screen = h.Connect();
            Assert.Contains("page: PopUpUpdate", screen);
            Assert.Contains("button btnUpdateLater: Update later", screen);
            // Put off, the offer leaves the login page to sign in; the menu offers it again.
            Assert.StartsWith("page: LoginPage", h.Run("tap btnUpdateLater"));
            // Signing in brings the offer back after it was put off.
            Assert.Contains("page: PopUpUpdate", h.Run("type EntryUser anna", "type EntryPassword anna123", "tap ButtonLogin"));
            // A release the service refuses leaves the offer as it was, to try again.
            File.WriteAllText(Path.Combine(h.DataDir, "firestore.json"), Update(h.Url, "o").Replace("release-token-1", "wrong-token"));
            // The update document is read again at start, so a restart is needed for the changed
            // token.
            Assert.Contains("page: PopUpUpdate", h.Run("restart"));
            screen = h.Run("tap btnUpdateNow");
            Assert.Contains("toast: The service is not available.", screen);
            // The button keeps its label, so the offer can be tried again.
            Assert.Contains("button btnUpdateNow: Update", screen);
            File.WriteAllText(Path.Combine(h.DataDir, "firestore.json"), Update(h.Url, "o"));
            h.Run("restart");
            screen = h.Run("tap btnUpdateNow");
            Assert.Contains("opened: android.intent.action.INSTALL_PACKAGE content://bellera.briritro.taskflow.com.package.name.provider/taskflow/", screen);
            // Exactly one package file is expected in the download folder. Its content names the
            // release and its code.
            var package = Assert.Single(Directory.GetFiles(Path.Combine(h.DataDir, "sdcard", "Download", "taskflow")));
            Assert.Equal("TaskFlow-Android 1.7.0.0 (2)\n", File.ReadAllText(package));

            // A forced update replaces the app by the update page, whose back key closes the app.
            File.WriteAllText(Path.Combine(h.DataDir, "firestore.json"), Update(h.Url, "f"));
            // A phone that does not allow installs from the app gets its setting opened at the start.
            File.WriteAllText(Path.Combine(h.DataDir, "unknown_app_installs_denied"), "");
            screen = h.Run("restart");
            Assert.Contains("opened: android.settings.MANAGE_UNKNOWN_APP_SOURCES package:bellera.briritro.taskflow", screen);
            // The forced update opens its own page instead of the login page or the task screens.
            Assert.StartsWith("page: UpdateApp", screen);
            Assert.Contains("label labelVersion: 1.7.0.0", screen);
            File.WriteAllText(Path.Combine(h.DataDir, "firestore.json"), Update(h.Url, "f").Replace("release-token-1", "wrong-token"));
            Assert.Contains("toast: The service is not available.", h.Run("restart", "tap btnUpdateNow"));
            Assert.Contains("(app closed)", h.Run("back"));
        }

        [Theory]
        [InlineData(1, "a", "4.2.0")]   // not newer than the installed build
        [InlineData(2, "i", "4.2.0")]   // for the other platform
        [InlineData(2, "a", "4.1.0")]   // for another web service version
        public void NoUpdateIsOfferedForADocumentThatDoesNotApply(int code, string updatefor, string wsdl)
        {
            using var h = new Harness();
            File.WriteAllText(Path.Combine(h.DataDir, "firestore.json"), Update(h.Url, "f", code, updatefor, wsdl));
            // Logging in first makes the restart land on the normal start screen, where an offer
            // would appear.
            h.Login();
            var screen = h.Run("restart");
            Assert.DoesNotContain("PopUpUpdate", screen);
            Assert.DoesNotContain("UpdateApp", screen);
        }

        [Fact]
        public void CrashOfTheLastRunIsReportedAsTheUserChooses()
        {
            using var h = new Harness();
            // A download address without its quoted parts; the app dies of it on the main thread.
            File.WriteAllText(Path.Combine(h.DataDir, "firestore.json"), Update(h.Url, "o").Replace("\\\"", ""));
            h.Login();
            Assert.Contains("error: IndexOutOfRangeException: Index was outside the bounds of the array.", h.Run("tap btnUpdateNow"));
            const string sheet = "action sheet \"TaskFlow closed unexpectedly. Send a crash report?\" [Send] [Always send] [Don't send]";
            // The crash is reported only at the next start, through the action sheet.
            Assert.Contains(sheet, h.Run("restart"));
            h.Run("answer Don't send");
            Assert.Equal("DontSend", LastConfirmation(h));
            // After Don't send nothing is sent to the crash service.
            Assert.DoesNotContain("sent crash report", h.Logcat());

            // A second crash so the next start asks again.
            h.Run("restart", "tap btnUpdateNow");
            Assert.Contains(sheet, h.Run("restart"));
            h.Run("answer Always send");
            Assert.Equal("AlwaysSend", LastConfirmation(h));
            // Always send both records the choice and sends the report.
            Assert.Contains("AppCenterCrashes: sent crash report", h.Logcat());
        }

        [Fact]
        public void ScreensAndSignInReachAnalyticsAndCrashKeys()
        {
            // Another employee, whose id begins with Bart's, plans a work group: Bart is still an operator.
            using var h = new Harness(Harness.Seed(d =>
            {
                // Cloned from the second employee, so every field other than the user name and the
                // ids matches an existing record.
                var erik = (JObject)d["Employees"][1].DeepClone();
                erik["UserName"] = "erik";
                // Both id fields get the same value, which extends the other employee's id by one
                // character, so only a whole-id comparison tells the two apart.
                erik["Employee"]["EmployeeId"] = erik["Employee"]["Id"] = "6f1c2a10-0002-4c1e-9a01-0000000000021";
                ((JArray)d["Employees"]).Add(erik);
                // The third work group now has only the new employee as its planner.
                d["WorkGroups"][2]["ResponsibleIds"] = new JArray("6f1c2a10-0002-4c1e-9a01-0000000000021");
            }));
            h.Login("bart", "bart123");
            var log = h.Logcat();
            Assert.Contains("FA: Logging event: name=PreferencePage, params=Bundle[]", log);
            // The user type logged at sign-in must be Operator, showing the planner check did not
            // match the new employee by prefix.
            Assert.Contains("FA: Logging event: name=LoginPage, params=Bundle[item_id=User Type, item_name=Operator]", log);
            Assert.Contains("FA: Logging event: name=EmployeeName, params=Bundle[item_id=EmployeeName, item_name=Bart Janssens]", log);
            Assert.Contains("FA: Logging event: name=LoginPage, params=Bundle[item_id=LoginPage, item_name=Login]", log);
            // The crash keys must include the service address, both version numbers, the shop id
            // and the signed-in user.
            foreach (var key in new[] { "webservice_url=" + h.Url, "webservice_version=4.2.0", "taskflow_version=1.6.0.0", "webshop_id=1001", "username=bart", "fullname=Bart Janssens" })
                Assert.Contains("FirebaseCrashlytics: custom key " + key, log);
        }
    }
}
