/*
 * Static helpers for the Android Xamarin.Forms app. They show toasts, the loader and the error
 * dialog through UserDialogs, pick the culture, language code and home page, read the package
 * version, format dates and relative times, and work out whether the task or booking list filters
 * differ from their default state. Most of the state is shared through application properties such
 * as LANGUAGE, HOMESCREEN, the filter keys and the stored work-group JSON, so the key names and
 * stored formats must match whatever writes them. GetDefaultHomePage reads the HOMESCREEN value
 * that SetScreenName stores. IsTaskFilerApplied depends on IsWorkGroupFilterApplied, which calls
 * GetSelctedWorkGroups, and every work-group helper keeps only the groups whose Responsibles
 * include the current App.Employee.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Telephony;
using Newtonsoft.Json;
using Plugin.Connectivity;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Booking;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Infrastructure;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using BELLERA.BRIRITRO.TaskFlow.UI.View;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.Core {
    /// <summary>
    /// Common class for droid
    /// </summary>
    public static class Common {

        /// <summary>
        /// Show Toast
        /// </summary>
        /// <param name="description"></param>
        /// <param name="timeSpan"></param>
        public static void ShowToast(string description, int timeSpan = 2) {
            // The duration is taken as whole seconds, so the enum-based overloads below cast their
            // enum values to an int second count before reaching this overload; with no argument
            // the toast lasts two seconds.
            UserDialogs.Instance.Toast(new ToastConfig(description).SetDuration(TimeSpan.FromSeconds(timeSpan)).SetAction(action => { }));
        }

        /// <summary>
        /// Show Toast for the given duration
        /// </summary>
        public static void ShowToast(string description, ToastNotifyDuration duration) {
            // The numeric value of the ToastNotifyDuration member is used directly as a number of
            // seconds.
            ShowToast(description, (int)duration);
        }

        /// <summary>
        /// Show Toast of the given kind, for the short duration
        /// </summary>
        public static void ShowToast(string description, ToastAs toastAs) {
            // The toast lasts as many seconds as the int value of ToastDuration.Short and goes
            // through the seconds-based overload.
            ShowToast(description, (int)ToastDuration.Short);
        }

        /// <summary>
        /// Show Toast of the given notification type, for the short duration
        /// </summary>
        public static void ShowToast(string description, Plugin.Toasts.ToastNotificationType notificationType) {
            ShowToast(description, (int)ToastDuration.Short);
        }

        /// <summary>
        /// Show Toast at the given position, for the short duration
        /// </summary>
        public static void ShowToast(string description, ToastPosition position) {
            // This overload builds its own ToastConfig because the seconds-based overload cannot
            // set a position. The duration is still ToastDuration.Short read as seconds.
            UserDialogs.Instance.Toast(new ToastConfig(description).SetDuration(TimeSpan.FromSeconds((int)ToastDuration.Short)).SetPosition(position).SetAction(action => { }));
        }

        /// <summary>
        /// Displays the loader.
        /// </summary>
        /// <param name="isShow">If set to <c>true</c> is show.</param>
        public static void DisplayLoader(bool isShow) {
            try {
                // BeginInvokeOnMainThread only queues the lambda, so this method returns before
                // the loader changes. The surrounding catch covers the scheduling call, not
                // exceptions thrown later inside the lambda on the UI thread.
                Device.BeginInvokeOnMainThread(
                        () => {
                            if (isShow) {
                                // The loader shows an empty title and a null mask type.
                                UserDialogs.Instance.ShowLoading(string.Empty, null);
                            } else {
                                UserDialogs.Instance.HideLoading();
                            }
                        }
                    );
            } catch (Exception ex) {
                Logger.Log("Error in DisplayLoader : ", ex);
            }
        }

        /// <summary>
        /// Displays the error dialog.
        /// </summary>
        /// <param name="isShow">If set to <c>true</c> is show.</param>
        public static void DisplayErrorDialog(bool isShow) {
            try {
                // Unlike DisplayLoader, this runs on the calling thread. Passing true shows a
                // fixed alert, and passing false hides the loader instead of closing an alert.
                if (isShow)
                    UserDialogs.Instance.Alert("Error in loading data", "Error", "Ok");
                else {
                    UserDialogs.Instance.HideLoading();
                }
            } catch (Exception ex) {
                Logger.Log("Error in DisplayLoader : ", ex);
            }
        }

        /// <summary>
        /// Sets the language.
        /// </summary>
        /// <param name="language">Language.</param>
        public static void SetLanguage(string language) {
            // Null, empty or whitespace input falls back to the English member name.
            if (string.IsNullOrWhiteSpace(language)) {
                language = Language.English.ToString();
            }

            // Enum.Parse here is case sensitive, so the text must be a Language member name or its
            // number, or an ArgumentException leaves this method. The member's GetDescription text
            // becomes the culture name, and only AppResource.Culture is changed; no property is
            // stored.
            AppResource.Culture = CultureInfo.CreateSpecificCulture(((Language)Enum.Parse(typeof(Language), language)).GetDescription());
        }


        /// <summary>
        /// Sets the name of the screen.
        /// </summary>
        /// <param name="screenName">Screen name.</param>
        public static void SetScreenName(string screenName) {

            // The name is parsed and then turned back into text, so a numeric string that matches
            // a member's value is stored as that member's name. A name that is not a HomePage
            // member throws ArgumentException before anything is stored.
            if (string.IsNullOrWhiteSpace(screenName)) {
                screenName = HomePage.BOOKINGS.ToString();
            }

            // Stores the HomePage name as the home screen. An empty name falls back to BOOKINGS.
            Properties.SetApplicationProperty("HOMESCREEN", ((HomePage)Enum.Parse(typeof(HomePage), screenName)).ToString());
        }



        /// <summary>
        /// Gets the language for services that needs two digit language codes like Taskedge Attachment metadata contentLanguageCode
        /// </summary>
        /// <returns>The languageI d for service.</returns>
        public static string GetLanguageIDForService() {
            // If LANGUAGE is not stored, the English member is used; Convert.ToString turns it
            // into its name. This parse ignores case, unlike the one in SetLanguage.
            Language language = (Language)Enum.Parse(typeof(Language), Convert.ToString(Properties.GetApplicationProperty("LANGUAGE") ?? Language.English), true);
            // Substring(3, 2) takes the fourth and fifth characters of the description, which
            // suits descriptions shaped like "en-EN" (giving "EN"). A description shorter than
            // five characters throws ArgumentOutOfRangeException.
            return language.GetDescription().Substring(3, 2);
        }

        /// <summary>
        /// Gets the version number.
        /// </summary>
        /// <returns>The version number.</returns>
        public static string GetVersionNumber() {
            // The app's own package info is read from Android's PackageManager with no flags;
            // VersionName is the display version string.
            Context context = Android.App.Application.Context;
            PackageManager manager = context.PackageManager;
            PackageInfo info = manager.GetPackageInfo(context.PackageName, 0);
            return info.VersionName;
        }

        /// <summary>
        /// Gets the version number.
        /// </summary>
        /// <returns>The version code.</returns>
        public static int GetVersionCode() {
            // Same lookup as GetVersionNumber, but returns the integer VersionCode instead of the
            // name.
            Context context = Android.App.Application.Context;
            PackageManager manager = context.PackageManager;
            PackageInfo info = manager.GetPackageInfo(context.PackageName, 0);
            return info.VersionCode;
        }

        /// <summary>
        /// Make clone object
        /// </summary>
        /// <returns></returns>
        /// <param name="source"></param>
        /// <typeparam name="T"></typeparam>
        public static T Clone<T>(T source) {
            // Deep copy by a JSON round trip with default Newtonsoft settings. Only members
            // Newtonsoft serializes carry over, and the result shares no references with the
            // source.
            string serializeObject = JsonConvert.SerializeObject(source);
            return JsonConvert.DeserializeObject<T>(serializeObject);

        }

        /// <summary>
        /// Gets the navigation bar style.
        /// </summary>
        /// <returns>The navigation bar style.</returns>
        public static Style GetNavigationBarStyle() {
            // The application resources must contain a Style under "NavigationBarStyle"; otherwise
            // the lookup or the cast throws.
            return (Xamarin.Forms.Style)Xamarin.Forms.Application.Current.Resources["NavigationBarStyle"];
        }

        /// <summary>
        /// Waits for the execute.
        /// </summary>
        /// <returns>The and execute.</returns>
        /// <param name="milisec">Milisec.</param>
        /// <param name="actionToExecute">Action to execute.</param>
        public static async Task WaitAndExecute(int milisec, Action actionToExecute) {
            // Task.Delay waits without blocking a thread, and the action runs after the await, on
            // the captured context if one exists.
            await Task.Delay(milisec);

            // A null action is skipped, so the call then only waits.
            actionToExecute?.Invoke();
        }

        /// <summary>
        /// Are the network available.
        /// </summary>
        /// <returns><c>true</c>, if network available was ised, <c>false</c> otherwise.</returns>
        public static bool IsNetworkAvailable() {
            // Reports only whether a connection exists, as seen by Plugin.Connectivity, not
            // whether a server can be reached.
            return CrossConnectivity.Current.IsConnected;
        }

        /// <summary>
        /// Get the sentence case
        /// </summary>
        /// <returns>The sentence case.</returns>
        /// <param name="reqdString">Reqd string.</param>
        public static string GetSentenceCase(this string reqdString ) {
            // The result is rebuilt one character at a time: the first is upper-cased and all the
            // rest lower-cased, using the current culture. For example, "hELLO wORLD" becomes
            // "Hello world". An empty string returns empty, and a null receiver throws
            // NullReferenceException on Length.
            string value = string.Empty;
            for (int i = 0; i < reqdString.Length; i++) {
                if (i == 0) {
                    value = reqdString.Substring(i, 1).ToUpper();
                } else {
                    value += reqdString.Substring(i, 1).ToLower();
                }
            }
            return value;
        }

        /// <summary>
        /// Gets the color of the circle.
        /// </summary>
        /// <returns>The circle color.</returns>
        /// <param name="initialLetter">Initial letter.</param>
        public static string GetCircleColor(string initialLetter) {
            // Convert.ToChar needs a string of exactly one character, or it throws. Subtracting 65
            // ('A') gives the letter's index, and % 9 cycles through nine colours. For example,
            // "k" gives 'K' = 75, 75 - 65 = 10, 10 % 9 = 1, so Green. Characters below 'A' give
            // negative remainders (for '0', -17 % 9 = -8), and those fall to the final else,
            // BabyPink, as does index 8 ('I').
            var blocks = (Char.ToUpper(Convert.ToChar(initialLetter)) - 65) % 9;

            if (blocks == 0)
                return CircleColors.Blue.GetDescription();
            else if (blocks == 1)
                return CircleColors.Green.GetDescription();
            else if (blocks == 2)
                return CircleColors.Yellow.GetDescription();
            else if (blocks == 3)
                return CircleColors.Pink.GetDescription();
            else if (blocks == 4)
                return CircleColors.Teal.GetDescription();
            else if (blocks == 5)
                return CircleColors.Indigo.GetDescription();
            else if (blocks == 6)
                return CircleColors.Orange.GetDescription();
            else if (blocks == 7)
                return CircleColors.RoyalBlue.GetDescription();
            else
                return CircleColors.BabyPink.GetDescription();

        }

        /// <summary>
        /// Times the ago.
        /// </summary>
        /// <returns>The ago.</returns>
        /// <param name="dt">Dt.</param>
        /// <param name="isForNotification">If set to <c>true</c> is for notification.</param>
        public static string TimeAgo(DateTime dt, bool isForNotification = false) {

            // A time in the future is shown as "now" instead of a negative span.
            if (dt > DateTime.Now) return AppResource.Now;

            TimeSpan span = DateTime.Now.Subtract(dt);
            // Notifications keep the relative form for up to 10 whole days; other callers switch
            // to a date after 7.
            int dayCountToCompare = isForNotification ? 10 : 7;

            // span.Days counts whole days only. A span of 8 days 3 hours is shown as a "dd MMM yy"
            // date for normal callers, since 8 > 7, but as "8" plus AppResource.D for
            // notifications, since 8 ≤ 10. Month names come from the current culture.
            if (span.Days > dayCountToCompare) {
                return dt.ToString("dd MMM yy") ?? "";
            }
            // Only the largest non-zero unit is shown, and Hours and Minutes are components, not
            // totals. For example, 1 day 5 hours gives "1 " + AppResource.D. The hour and minute
            // forms end with a trailing space; the day form does not.
            if (span.Days > 0)
                return string.Format("{0} {1}", span.Days, AppResource.D);
            if (span.Hours > 0)
                return string.Format("{0} {1} ", span.Hours, AppResource.H);
            if (span.Minutes > 0)
                return string.Format("{0} {1} ", span.Minutes, AppResource.M);
            // The span cannot be negative at this point, so any remainder under one minute meets
            // one of these two checks and returns AppResource.Now.
            if (span.Seconds > 5)
                return AppResource.Now;
            if (span.Seconds > -5)
                return AppResource.Now;
            return string.Empty;
        }

        /// <summary>
        /// Check datetime is in range
        /// </summary>
        /// <param name="dateToCheck"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public static bool InRange(this DateTime dateToCheck, DateTime startDate, DateTime endDate) {
            // Both ends are inclusive. If startDate is later than endDate, no date can match.
            return dateToCheck >= startDate && dateToCheck <= endDate;
        }

        /// <summary>
        /// Times the in range.
        /// </summary>
        /// <returns><c>true</c>, if in range was timed, <c>false</c> otherwise.</returns>
        /// <param name="dateToCheck">Date to check.</param>
        /// <param name="startDate">Start date.</param>
        /// <param name="endDate">End date.</param>
        public static bool TimeInRange(this DateTime dateToCheck, DateTime startDate, DateTime endDate) {
            // Only the time of day is compared, inclusively, so the calendar dates are ignored. A
            // window that crosses midnight, such as start 22:00 and end 06:00, matches no time.
            return dateToCheck.TimeOfDay >= startDate.TimeOfDay && dateToCheck.TimeOfDay <= endDate.TimeOfDay;
        }

        /// <summary>
        /// Gets the current top page.
        /// </summary>
        /// <returns>The current page.</returns>
        public static Page GetCurrentPage() {
            // Starts from MainPage and returns the last page pushed on its navigation stack. Modal
            // pages are not looked at, and MainPage itself is returned when its stack is empty.
            Page topPage = Xamarin.Forms.Application.Current.MainPage;

            if (topPage != null && topPage.Navigation != null && topPage.Navigation.NavigationStack.Count > 0)
                topPage = topPage.Navigation.NavigationStack.Last();

            return topPage;
        }


        /// <summary>
        /// Check if date is last day of a month
        /// </summary>
        /// <param name="date">Date.</param>
        public static bool IsLastDayOfMonth(this DateTime date) {
            // The last day is found by moving to the first of the next month and stepping back one
            // day, so month lengths and leap-year Februaries need no table. The time of day is
            // ignored by comparing .Date.
            DateTime firstDayOfMonth = new DateTime(date.Year, date.Month, 1);
            DateTime last = firstDayOfMonth.AddMonths(1).AddDays(-1);
            return date.Date == last.Date;
        }

        /// <summary>
        /// Get the selected culture as per selected language.
        /// </summary>
        /// <returns>The cultural info.</returns>
        public static CultureInfo GetCulturalInfo() {
            // English is used when no LANGUAGE property is stored, as in GetLanguageIDForService.
            var selectedLanguage = Convert.ToString(Properties.GetApplicationProperty("LANGUAGE") ?? Language.English);
            // This parse ignores case, and the member's description is taken as the culture name.
            string stringLanguage = ((Language)Enum.Parse(typeof(Language), selectedLanguage, true)).GetDescription();

            // Any description containing "en-EN" becomes the neutral "en". Every other description
            // goes to the CultureInfo constructor as-is, which throws CultureNotFoundException for
            // names it does not know.
            if (stringLanguage.Contains("en-EN"))
                stringLanguage = "en";

            return new CultureInfo(stringLanguage);
        }

        /// <summary>
        /// Determines whether Task Filter is Applied
        /// </summary>
        /// <returns><c>true</c>, if task filer was applyed, <c>false</c> otherwise.</returns>
        public static bool IsTaskFilerApplied(bool isUnassignedTaskFilter = false) {
            // The assigned and unassigned lists each keep their own property set; the unassigned
            // keys end in "UnAssigned". A missing property turns into 0 through Convert.ToInt32
            // and false through Convert.ToBoolean.
            try {
                var selectedTaskStatusFilter = (TaskStatusFilter)(isUnassignedTaskFilter ? Convert.ToInt32(Properties.GetApplicationProperty("TaskStatusFilterUnAssigned")): Convert.ToInt32(Properties.GetApplicationProperty("TaskStatusFilter")));
                var selectedTaskTimeSort = (TaskTimeSort)(isUnassignedTaskFilter ? Convert.ToInt32(Properties.GetApplicationProperty("TaskTimeSortUnAssigned")): Convert.ToInt32(Properties.GetApplicationProperty("TaskTimeSort")));
                // All three link flags (booking, rental, other) must be true for the link part to
                // count as default, so a single missing or false flag marks the filter as applied.
                var isLinkAllforTask = !isUnassignedTaskFilter ? (Convert.ToBoolean(Properties.GetApplicationProperty("TaskLinkBooking")) && Convert.ToBoolean(Properties.GetApplicationProperty("TaskLinkRental")) && Convert.ToBoolean(Properties.GetApplicationProperty("TaskLinkOther")))
                    : (Convert.ToBoolean(Properties.GetApplicationProperty("TaskLinkBookingUnAssigned")) && Convert.ToBoolean(Properties.GetApplicationProperty("TaskLinkRentalUnAssigned")) && Convert.ToBoolean(Properties.GetApplicationProperty("TaskLinkOtherUnAssigned")));
                // Only EmployeeWithActivity users depend on the stored "MyTasks" flag; for every
                // other user type this is true.
                var myTasks = (App.UserType != UserType.EmployeeWithActivity || Convert.ToBoolean(Properties.GetApplicationProperty("MyTasks"))) ;
                if (!isUnassignedTaskFilter) {
                    // Outside the default state the result is true. The default here needs
                    // AllUnassigned, OutsideScheduledTime, all link flags, and
                    // IsWorkGroupFilterApplied(false), which returns true only when the number of
                    // selected groups equals the number of the employee's groups. A false myTasks
                    // forces true as well. Because that helper returns false for
                    // ExternalEmployeeWithActivity, this branch returns true for those users.
                    return !(selectedTaskStatusFilter == TaskStatusFilter.AllUnassigned &&
                        selectedTaskTimeSort == TaskTimeSort.OutsideScheduledTime &&
                        isLinkAllforTask && IsWorkGroupFilterApplied(false)) || !myTasks;
                }
                else
                {
                    var isVisiblityRangeChanged = false;
                    var tempFromTime = DateTime.Now;
                    var tempToTime = DateTime.Now;
                    try {
                        // The first attempt uses the exact "dd/MM/yyyy hh:mm tt" pattern with the
                        // current culture. If it fails, Convert.ToDateTime tries a general parse.
                        // A missing property gives "", which fails the exact parse and then
                        // becomes DateTime.MinValue through Convert.ToDateTime(null). That always
                        // counts as a changed range.
                        tempFromTime = DateTime.ParseExact(Convert.ToString(Properties.GetApplicationProperty("UnassignedFromTime")), "dd/MM/yyyy hh:mm tt",null);
                    } catch (Exception) {                   
                        tempFromTime = Convert.ToDateTime(Properties.GetApplicationProperty("UnassignedFromTime"));
                    }
                try {
                    // Same two-step parse as the from time. If both attempts fail, the exception
                    // reaches the outer catch, and the method returns false.
                    tempToTime = DateTime.ParseExact(Convert.ToString(Properties.GetApplicationProperty("UnassignedToTime")), "dd/MM/yyyy hh:mm tt", null);
                } catch (Exception) {
                    tempToTime = Convert.ToDateTime(Properties.GetApplicationProperty("UnassignedToTime"));
                }

            DateTime today = DateTime.Today;
                    // The default visibility window runs from today 00:00 to 23:59 (tomorrow minus
                    // one minute). Equality is exact to the tick, so a stored value with seconds
                    // counts as changed.
                    var tomorrow = today.AddDays(1).AddMinutes(-1);
                    if (tempFromTime != DateTime.Today || tempToTime != tomorrow) {
                        isVisiblityRangeChanged = true;
                    }

                // The work-group test here sits outside the negated default check, so a false
                // result from IsWorkGroupFilterApplied(true) alone makes the result true. For
                // ExternalEmployeeWithActivity users that helper always returns false, so this
                // branch always returns true for them. A changed visibility window also returns
                // true.
                return (!(selectedTaskStatusFilter == TaskStatusFilter.AllUnassigned &&
                        selectedTaskTimeSort == TaskTimeSort.OutsideScheduledTime &&
                        isLinkAllforTask) || !IsWorkGroupFilterApplied(true)) || isVisiblityRangeChanged;
                }
            }
            catch (Exception ex) {
                // Any failure, such as a non-numeric stored value in Convert.ToInt32, is reported
                // as no filter applied.
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Determines whether this instance is booking filer applyed.
        /// </summary>
        /// <returns><c>true</c> if this instance is booking filer applyed; otherwise, <c>false</c>.</returns>
        public static bool IsBookingFilerApplied() {
            try {
                // Six filter enums are read from stored integers; a missing property becomes
                // member value 0 of each enum.
                var selectedTimeSort = (BookingTimeSort)Convert.ToInt32(Properties.GetApplicationProperty("BookingTimeSort"));
                var selectedInfrastructureSort = (BookingInfrastructureSort)Convert.ToInt32(Properties.GetApplicationProperty("BookingInfrastructureSort"));
                var selectedLinkBooking = (BookingLinkFilter)Convert.ToInt32(Properties.GetApplicationProperty("BookingLinkFilter"));
                var isOptionalBookingSelected = (ShowOptionalBooking)Convert.ToInt32(Properties.GetApplicationProperty("OptionalBooking"));
                var selectedBookingStatus = (BookingDisplay)Convert.ToInt32(Properties.GetApplicationProperty("BookingDisplay"));
                var activityDisplayType= (ActivityDisplay)Convert.ToInt32(Properties.GetApplicationProperty("ActivityDisplay"));


                // Places and Infrastructures are stored as JSON lists. A missing property becomes
                // "", which Newtonsoft deserializes to null.
                var selectedPlaces = JsonConvert.DeserializeObject<List<Place>>(Convert.ToString(Properties.GetApplicationProperty("Places")));
                var selectedInfrastructures = JsonConvert.DeserializeObject<List<InfrastructureDetails>>(Convert.ToString(Properties.GetApplicationProperty("Infrastructures")));
                // Only when both lists are null does the method return false here. If just one is
                // null, Any below throws ArgumentNullException, and the catch also returns false.
                if (selectedPlaces == null && selectedInfrastructures == null)
                    return false;

                // An entry with IsShow false counts as deselected and marks the filter as applied.
                bool anyPlaceDeselected = selectedPlaces.Any((Place place) => !place.IsShow);
                bool anyInfrastructureDeselected = selectedInfrastructures.Any((InfrastructureDetails infra) => !infra.IsShow);

                // The result is true unless every sort and filter is at its None, DoNothing or All
                // default and no place or infrastructure is hidden. Independently, any
                // ActivityDisplay other than All makes it true.
                return !(selectedTimeSort == BookingTimeSort.None && selectedInfrastructureSort == BookingInfrastructureSort.None && selectedLinkBooking == BookingLinkFilter.None &&
                            !anyPlaceDeselected && !anyInfrastructureDeselected && isOptionalBookingSelected == ShowOptionalBooking.DoNothing && selectedBookingStatus == BookingDisplay.All)
                    || activityDisplayType != ActivityDisplay.All;
            } catch (Exception ex) {
                // Parse or cast failures are reported as no filter applied.
                var error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Get Current Month from resources
        /// </summary>
        /// <returns>The month string from resource.</returns>
        /// <param name="currentDate">Current date.</param>
        public static string GetMonthStringFromResource(this DateTime currentDate) {
            // The two-digit month number picks a localized name from AppResource, so the text
            // follows AppResource.Culture rather than the formatting culture's month names.
            switch (currentDate.Date.ToString("MM")) {
            case "01":
                return AppResource.January;
            case "02":
                return AppResource.February;
            case "03":
                return AppResource.March;
            case "04":
                return AppResource.April;
            case "05":
                return AppResource.May;
            case "06":
                return AppResource.June;
            case "07":
                return AppResource.July;
            case "08":
                return AppResource.August;
            case "09":
                return AppResource.September;
            case "10":
                return AppResource.October;
            case "11":
                return AppResource.November;
            case "12":
                return AppResource.December;

            default:
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the name of the week day.
        /// </summary>
        /// <returns>The day text.</returns>
        /// <param name="dayOfWeek">Day of week.</param>
        public static string GetDayText(this DayOfWeek dayOfWeek) {
            // The name comes from AppResource; a value outside the seven defined days returns an
            // empty string.
            switch (dayOfWeek) {
            case DayOfWeek.Monday:
                return AppResource.Monday;
            case DayOfWeek.Tuesday:
                return AppResource.Tuesday;
            case DayOfWeek.Wednesday:
                return AppResource.Wednesday;
            case DayOfWeek.Thursday:
                return AppResource.Thursday;
            case DayOfWeek.Friday:
                return AppResource.Friday;
            case DayOfWeek.Saturday:
                return AppResource.Saturday;
            case DayOfWeek.Sunday:
                return AppResource.Sunday;
            default:
                return string.Empty;
            }
        }

        /// <summary>
        /// HOMESCREEN holds a HomePage member name, written by SetScreenName. BOOKINGS and
        /// ACTIVITIES map to their list pages, and any other value, including a missing property,
        /// gives TaskListPage. Every call builds a new page instance.
        /// </summary>
        public static Page GetDefaultHomePage() {
            if (Convert.ToString(Properties.GetApplicationProperty("HOMESCREEN")) == HomePage.BOOKINGS.ToString()) {
                return new BookingListPage();
            } else if (Convert.ToString(Properties.GetApplicationProperty("HOMESCREEN")) == HomePage.ACTIVITIES.ToString()) {
                return new ActivityListPage();
            }
            else {
                return new TaskListPage();
            }
        }

        /// <summary>
        /// Convert WorkType to WorkGroup list
        /// </summary>
        /// <returns>The work group response.</returns>
        /// <param name="workTypeResponse">Work type response.</param>
        public static GetWorkGroupResponse GetWorkGroupResponse(this GetWorkTypeResponse workTypeResponse) {
            // With null input, the new response is returned without WorkGroups being assigned
            // here.
            GetWorkGroupResponse getWorkGroupResponse = new GetWorkGroupResponse();
            List<WorkGroup> workGroupList = new List<WorkGroup>();
            if (workTypeResponse == null) {
                return getWorkGroupResponse;
            }

            // Work types without a WorkGroup are skipped, and groups are kept in first-seen order
            // with duplicate Ids dropped. For example, work types with groups A, A, B give [A, B].
            foreach (var workType in workTypeResponse.WorkTypes) {
                if (workType.WorkGroup != null) {
                    if (!workGroupList.Exists(id => id.Id == workType.WorkGroup.Id)) {
                        workGroupList.Add(workType.WorkGroup);
                    }
                }
            }

            getWorkGroupResponse.WorkGroups = workGroupList;

            return getWorkGroupResponse;
        }

        public static double ConvertAmount(string amount) {
            double amountValue;
            // Parsing uses the invariant culture with NumberStyles.Number, so "1,234.50" gives
            // 1234.5. Null or unparsable text returns 0, which looks the same as a real zero
            // amount.
            if (!double.TryParse(amount, System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out amountValue)) {
                return 0;
            }

            return amountValue;
        }

        public static string GetSelctedWorkGroups(bool isFromUnAssignedFilter = false) {
            string selectedWorkGrouds = null;
            // There is no catch here, so missing or malformed stored work-group JSON throws to the
            // caller. IsWorkGroupFilterApplied catches that; other callers must handle it.
            var workGrp = JsonConvert.DeserializeObject<GetWorkGroupResponse>(isFromUnAssignedFilter? Convert.ToString(Properties.GetApplicationProperty("WorkGroupsUnAssigned", true)) : Convert.ToString(Properties.GetApplicationProperty("WorkGroups", true)));
            // SelectMany yields one entry per responsible matching the current employee, so a
            // group that lists the employee twice is visited, and appended, twice.
            foreach (var workGroup in workGrp.WorkGroups.SelectMany(workGroup => workGroup.Responsibles.Where(responsibility => responsibility.EmployeeId.Equals(BELLERA.BRIRITRO.TaskFlow.UI.View.App.Employee.EmployeeId)),
                (workGroup, responsibility) => new
                {
                    workGroup
                })) {
                if (workGroup.workGroup.IsShow) {
                    // Every entry is written with a leading comma. For example, shown groups 12
                    // and 40 build ",12,40", and the Remove below strips the first comma to give
                    // "12,40".
                    selectedWorkGrouds = selectedWorkGrouds + "," + workGroup.workGroup.Id;
                }
            }
            // When no group is shown, the result is null rather than an empty string.
            return !string.IsNullOrEmpty(selectedWorkGrouds) ? selectedWorkGrouds.Remove(0,1) : null;
        }

        /// <summary>
        /// Returns true when any of the current employee's groups has this Id and IsShow is set.
        /// The assigned or unassigned stored list is chosen as in GetSelctedWorkGroups.
        /// </summary>
        public static bool IsWorkGroupSelected(this string workgroupId, bool isFromUnAssigned = false) {
            bool isSelected = false;
            var workGrp = JsonConvert.DeserializeObject<GetWorkGroupResponse>(isFromUnAssigned?Convert.ToString(Properties.GetApplicationProperty("WorkGroupsUnAssigned", true)) : Convert.ToString(Properties.GetApplicationProperty("WorkGroups", true)));
            foreach (var workGroup in workGrp.WorkGroups.SelectMany(workGroup => workGroup.Responsibles.Where(responsibility => responsibility.EmployeeId.Equals(
                BELLERA.BRIRITRO.TaskFlow.UI.View.App.Employee.EmployeeId)),
                (workGroup, responsibility) => new {
                    workGroup
                })) {
                if (workGroup.workGroup.Id.Equals(workgroupId) && workGroup.workGroup.IsShow) {
                    isSelected = true;
                }
            }
            return isSelected;
        }

        /// <summary>
        /// Same employee-group scan as IsWorkGroupSelected, but IsShow is ignored and only the
        /// assigned "WorkGroups" list is read.
        /// </summary>
        public static bool IsWorkGroupAssigned(this string workgroupId) {
            bool isWorkgoupAssigned = false;
            var workGrp = JsonConvert.DeserializeObject<GetWorkGroupResponse>(Convert.ToString(Properties.GetApplicationProperty("WorkGroups", true)));
            foreach (var workGroup in workGrp.WorkGroups.SelectMany(workGroup => workGroup.Responsibles.Where(responsibility => responsibility.EmployeeId.Equals(
                BELLERA.BRIRITRO.TaskFlow.UI.View.App.Employee.EmployeeId)),
                (workGroup, responsibility) => new {
                    workGroup
                })) {
                if (workGroup.workGroup.Id.Equals(workgroupId)) {
                    isWorkgoupAssigned = true;
                }
            }
            return isWorkgoupAssigned;
        }

        public static void ShowLog(string message) {
        }

        /// <summary>
        /// Returns true only when every group the current employee is responsible for is selected.
        /// ExternalEmployeeWithActivity users always get false, as do a missing selection and any
        /// failure.
        /// </summary>
        private static bool IsWorkGroupFilterApplied(bool isFromUnAssigned) {
            try {
                if(App.UserType == UserType.ExternalEmployeeWithActivity) {
                    return false;
                }
                var workGrp = JsonConvert.DeserializeObject<GetWorkGroupResponse>(isFromUnAssigned ?Convert.ToString(Properties.GetApplicationProperty("WorkGroupsUnAssigned",true)): Convert.ToString(Properties.GetApplicationProperty("WorkGroups", true)));
                // This counts (group, matching responsible) pairs, the same pairing
                // GetSelctedWorkGroups walks, so the two sides of the comparison below count
                // alike.
                int workGroupCount = workGrp.WorkGroups.SelectMany(workGroup => workGroup.Responsibles.Where(responsibility => responsibility.EmployeeId.Equals(
                BELLERA.BRIRITRO.TaskFlow.UI.View.App.Employee.EmployeeId)),
                (workGroup, responsibility) => new {
                    workGroup
                }).Count();
                if(string.IsNullOrEmpty(GetSelctedWorkGroups(isFromUnAssigned))) {
                    return false;
                }
                var workGroupArray = GetSelctedWorkGroups(isFromUnAssigned).Split(',');
                // Example: the employee is responsible in three groups and two are shown. The
                // string "a,b" splits into 2 entries, 2 ≠ 3, so the result is false.
                return workGroupCount== workGroupArray.Length;
            } catch(Exception ex) {
                var error = ex.Message;
                return false;
            }
        }
    }
}
