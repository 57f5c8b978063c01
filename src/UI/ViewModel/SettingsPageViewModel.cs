/*
 * Drives the settings page by offering four bottom-sheet pickers (language, home screen, currency
 * and number separator) and saving notification and place settings to the server. Each picker
 * lists the names of an enum, marks the stored value with a radio icon, and hands the chosen name
 * to an Apply method. That method parses the name back to the enum, writes it to the application
 * properties and sends "RefreshPage". The save operations run on background tasks and post their
 * data through ServiceManager. On a non-success response they queue themselves again, sharing one
 * ApiCallAttempt counter that only ApplyLanguage resets to zero.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Infrastructure;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager;
using BELLERA.BRIRITRO.TaskFlow.UI.CustomControls;
using BELLERA.BRIRITRO.TaskFlow.UI.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using static BELLERA.BRIRITRO.TaskFlow.Core.Common;

using BELLERA.BRIRITRO.TaskFlow.Core.Enums;

namespace BELLERA.BRIRITRO.TaskFlow.UI.ViewModel
{
    public class SettingsPageViewModel : AbstractViewModel
    {
        /// <summary>
        /// Static, so each new instance's constructor replaces the service used by every instance.
        /// </summary>
        private static IAnalyticsService _analytics;
        /// <summary>
        /// Flag for api hit check
        /// </summary>
        public int ApiCallAttempt { get; set; } = 0;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dialogs"></param>
        public SettingsPageViewModel(IUserDialogs dialogs) : base(dialogs)
        {
            _analytics = DependencyService.Get<IAnalyticsService>();
            LanguageBottomSheet = CreateLanguageBottomSheetCommand();
            HomeScreenSheet = CreateHomeScreenSheetCommand();
            SetCurrency = CreateCurrencySheetCommand();
            SetSeparator = CreateSeparatorSheetCommand();

            // Task.Run keeps the blocking HTTP call off the UI thread; the command does not await
            // the task, so its exceptions never reach the caller.
            SaveNotificationSettingCommand = new Command(() => Task.Run(SaveNotificationSettings));
            SavePlaceCommand = new Command(() => Task.Run(SavePlaces));
        }

        /// <summary>
        /// Language bottom sheet selected language
        /// </summary>
        public ICommand LanguageBottomSheet { get; }

        /// <summary>
        /// Default app screen  bottom sheet selected option
        /// </summary>
        public ICommand HomeScreenSheet { get; }

        /// <summary>
        /// Set Currency selected option
        /// </summary>
        public ICommand SetCurrency { get; }

        /// <summary>
        /// Set Separator selected option
        /// </summary>
        public ICommand SetSeparator { get; }

        /// <summary>
        /// Save notification settings command
        /// </summary>
        public ICommand SaveNotificationSettingCommand { get; set; }

        /// <summary>
        /// save User selected place command
        /// </summary>
        public ICommand SavePlaceCommand { get; set; }

        /// <summary>
        /// Shows any result message from the base view model as a plain alert.
        /// </summary>
        protected override void Result(string msg)
        {
            Dialogs.Alert(msg);
        }

        private void ApplyDefaultScreen(string item)
        {
            // The parse ignores case, and item always comes from Enum.GetNames, so it matches; the
            // canonical enum name is what gets stored.
            HomePage homeScreen = (HomePage)Enum.Parse(typeof(HomePage), item, true);
            Properties.SetApplicationProperty("HOMESCREEN", homeScreen.ToString());
            // Subscribers on the page reload with the new home screen.
            MessagingCenter.Send(this, "RefreshPage", true);
            if (App.EventLogManager.IsStartTracingEvents) App.EventLogManager.AddLog(TracingEvent.SETTING_CHANGED, "HomeScreenChanged | " + item);
            _analytics.Track(EnumAnalytics.SettingPage, "Homescreen Changed", item);
        }

        /// <summary>
        /// Capitalises only the first character, for example "bookings" becomes "Bookings"; throws
        /// on null or empty input.
        /// </summary>
        private string FirstCharToUpper(string input)
        {
            if (string.IsNullOrEmpty(input))
                throw new ArgumentException("ARGH!");
            return input.First().ToString().ToUpper() + input.Substring(1);
        }

        private ICommand CreateLanguageBottomSheetCommand()
        {
            // The current language is read once, when the command is created, not each time the
            // sheet opens.
            string language = Properties.GetApplicationProperty("LANGUAGE").ToString();

            return new Command(() =>
            {
                var actionSheetConfig = new ActionSheetConfig().SetTitle(AppResource.SelectLanguage).SetUseBottomSheet(true); // show bottom sheet

                // binding all supported language on sheet
                var iconImage = "radio_button_on.png";
                // The comparison below is exact and case-sensitive, which works because
                // ApplyLanguage stores the enum's own name.
                foreach (var item in Enum.GetNames(typeof(Language)))
                {
                    if (language == item)
                    {
                        iconImage = "radio_button_on.png";
                    }
                    else
                    {
                        iconImage = "radio_button_off.png";
                    }
                    // Each option's lambda gets its own item, because a C# foreach variable is
                    // fresh on every pass.
                    actionSheetConfig.Add(GetLanguageFromResource(item), () => ApplyLanguage(item),iconImage);
                }
                // Closing the sheet also sends "RefreshPage".
                actionSheetConfig.SetDestructive(AppResource.Close, () => { MessagingCenter.Send(this, "RefreshPage", true); }, null);
                Dialogs.ActionSheet(actionSheetConfig);
            });
        }

        private ICommand CreateHomeScreenSheetCommand()
        {
            // Defaults to BOOKINGS and writes that default back when no HOMESCREEN key exists, so
            // the property is always set after construction.
            var homescreen = HomePage.BOOKINGS.ToString();
            if (Properties.KeyExistInApplicationProperty("HOMESCREEN"))
                homescreen = Properties.GetApplicationProperty("HOMESCREEN").ToString();
            else
                Properties.SetApplicationProperty("HOMESCREEN", HomePage.BOOKINGS.ToString());

            return new Command(() =>
            {
                var actionSheetConfig = new ActionSheetConfig().SetTitle(AppResource.SelectHomeScreen).SetUseBottomSheet(true); // show bottom sheet

                // binding all supported screens on sheet
                var iconImage = "radio_button_on.png";
                foreach (var item in Enum.GetNames(typeof(HomePage)))
                {
                    //Setting not allowed by user
                    if ((item.Equals(HomePage.BOOKINGS.ToString()) && !Convert.ToBoolean(Properties.GetApplicationProperty("ShowBooking"))) || (item.Equals(HomePage.ACTIVITIES.ToString()) && !Convert.ToBoolean(Properties.GetApplicationProperty("SHOW_ACTIVITIES"))))
                    {
                        continue;

                    }

                    // homescreen was captured when the command was built, so it reflects the value
                    // at construction.
                    if (homescreen == item)
                        iconImage = "radio_button_on.png";
                    else
                        iconImage = "radio_button_off.png";

                    actionSheetConfig.Add(GetScreenNameFromResource(item), () => ApplyDefaultScreen(item), iconImage);
                }
                actionSheetConfig.SetDestructive(AppResource.Close, () => { MessagingCenter.Send(this, "RefreshPage", true); }, "radio_button_off.png");
                Dialogs.ActionSheet(actionSheetConfig);
            });
        }

        private ICommand CreateCurrencySheetCommand()
        {
            return new Command(() =>
            {
                // Unlike the language and home screen pickers, this reads the stored currency each
                // time the sheet opens.
                var selectedCurrency = Properties.GetApplicationProperty("CURRENCY");
                // A missing currency becomes "None", which the case-insensitive check below
                // matches to the enum name "NONE".
                if (selectedCurrency == null) selectedCurrency = "None";

                var actionSheetConfig = new ActionSheetConfig().SetTitle(AppResource.Currency).SetUseBottomSheet(true); // show bottom sheet

                // binding all supported currencies on sheet
                var iconImage = "radio_button_on.png";
                foreach (var item in Enum.GetNames(typeof(Currency)))
                {
                    // Ignoring case lets "None" match "NONE" and tolerates stored values in other
                    // casing.
                    if (string.Equals(selectedCurrency.ToString(), item, StringComparison.OrdinalIgnoreCase))
                    {
                        iconImage = "radio_button_on.png";
                    }
                    else
                    {
                        iconImage = "radio_button_off.png";
                    }
                    actionSheetConfig.Add(GetCurrency(item), () => ApplyCurrency(item), iconImage);
                }
                actionSheetConfig.SetDestructive(AppResource.Close, () => { MessagingCenter.Send(this, "RefreshPage", true); }, "radio_button_off.png");
                Dialogs.ActionSheet(actionSheetConfig);
            });
        }

        private ICommand CreateSeparatorSheetCommand()
        {
            return new Command(() =>
            {
                // Read each time the sheet opens and compared below with object.Equals, which is
                // case-sensitive.
                var selectedSeparator = Properties.GetApplicationProperty("Separator");

                var actionSheetConfig = new ActionSheetConfig().SetTitle(AppResource.Separator).SetUseBottomSheet(true); // show bottom sheet

                // binding all supported separators on sheet
                var iconImage = "radio_button_on.png";
                foreach (var item in Enum.GetNames(typeof(Separator)))
                {
                    if (selectedSeparator.Equals(item))
                    {
                        iconImage = "radio_button_on.png";
                    }
                    else
                    {
                        iconImage = "radio_button_off.png";
                    }
                    actionSheetConfig.Add(GetSeparator(item), () => ApplySeparator(item), iconImage);
                }
                actionSheetConfig.SetDestructive(AppResource.Close, () => { MessagingCenter.Send(this, "RefreshPage", true); }, "radio_button_off.png");
                Dialogs.ActionSheet(actionSheetConfig);
            });
        }

        private void ApplySeparator(string item)
        {
            // Parse ignores case; the canonical name is stored so the Equals check in the sheet
            // matches on the next open.
            Separator separator = (Separator)Enum.Parse(typeof(Separator), item, true);
            Properties.SetApplicationProperty("Separator", separator.ToString());
            MessagingCenter.Send(this, "RefreshPage", true);
        }
        /// <summary>
        /// Get separator name
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private string GetSeparator(string item)
        {
            // Maps a separator enum name to its label; any other name gives an empty label.
            switch (item)
            {
                case "COMMA":
                    return "Comma";
                case "DOT":
                    return "Dot";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Apply the selected currency in the page properties
        /// </summary>
        /// <param name="item"></param>
        private void ApplyCurrency(string item)
        {
            Currency currency = (Currency)Enum.Parse(typeof(Currency), item, true);
            Properties.SetApplicationProperty("CURRENCY", currency.ToString());
            MessagingCenter.Send(this, "RefreshPage", true);
        }

        /// <summary>
        /// Gets the currency name from the string
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private string GetCurrency(string item)
        {
            // Fixed labels, not localised; an unknown name gives an empty label.
            switch (item)
            {
                case "EURO":
                    return "Euro";
                case "GBP":
                    return "GBP";
                case "USD":
                    return "USD";
                case "NONE":
                    return "None";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets the respected language from the global resource file
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private string GetLanguageFromResource(string item)
        {
            // Labels come from AppResource, so they follow the language set by Common.SetLanguage.
            switch (item)
            {
                case "English":
                    return AppResource.English;
                case "French":
                    return AppResource.French;
                case "Dutch":
                    return AppResource.Dutch;
                case "German":
                    return AppResource.German;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets the respected Screen from the global resource file
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private string GetScreenNameFromResource(string item)
        {
            // Lowercases the resource text and then capitalises it, for example "BOOKINGS" gives
            // "bookings" and then "Bookings".
            switch (item)
            {
                case "BOOKINGS":
                    return FirstCharToUpper(AppResource.Bookings.ToLower());
                case "ACTIVITIES":
                    return FirstCharToUpper(AppResource.Activities.ToLower());
                case "TASKS":
                    return FirstCharToUpper(AppResource.Tasks.ToLower());
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Apply the respected language in the page properties
        /// </summary>
        /// <param name="item"></param>
        private void ApplyLanguage(string item)
        {
            // The order matters: store the property, switch the app language, then refresh, so the
            // page reloads with the new resource strings.
            Language language = (Language)Enum.Parse(typeof(Language), item, true);
            Properties.SetApplicationProperty("LANGUAGE", language.ToString());
            Common.SetLanguage(language.ToString());
            MessagingCenter.Send(this, "RefreshPage", true);
            // Resets the shared retry counter before a new server save, so the language save gets
            // its full set of retries.
            ApiCallAttempt = 0;
            // Sends the enum's description rather than its name as the language code, on a
            // background task so the UI is not blocked.
            Task.Run(() => SaveUserDetails(language.GetDescription()));
            if (App.EventLogManager.IsStartTracingEvents) App.EventLogManager.AddLog(TracingEvent.SETTING_CHANGED, "LanguageChanged | " + item);
            _analytics.Track(EnumAnalytics.SettingPage, "Language Changed", item);
        }

        /// <summary>
        /// Save user selected language for the notification to user
        /// </summary>
        /// <param name="language"></param>
        private void SaveUserDetails(string language)
        {
            // Any platform other than "Android" is reported as IOS.
            DeviceType deviceType = Device.RuntimePlatform.Equals("Android") ? DeviceType.ANDROID : DeviceType.IOS;
            var webShopId = Convert.ToString(Properties.GetApplicationProperty("WEBSHOPID", true));
            var currentLanguage = Convert.ToString(Properties.GetApplicationProperty("LANGUAGE"));
            var request = new SaveUserDetailsRequest { DeviceToken = App.DeviceToken, DeviceType = (int)deviceType, EmployeeId= App.Employee?.EmployeeId, ShopId = webShopId, LanguageCode = language };
            // Synchronous call; this method always runs on a pool thread because every caller uses
            // Task.Run.
            var response = ServiceManager.GetInstance().HttpRequest<CommonResponse>(SoapMethod.SaveDeviceDetails, request, HttpMethod.POST);

            //call again
            if (response != null && !response.Success && ApiCallAttempt < 3)
            {
                // ApiCallAttempt is shared with SavePlaces and SaveNotificationSettings, so
                // failures in one use up the retries left for the others.
                ApiCallAttempt++;
                // Queues a new task instead of recursing on the same stack.
                Task.Run(() => SaveUserDetails(language));
            }
        }
        private void SavePlaces()
        {
            // The Places property holds a JSON list of Place objects, which is deserialized on
            // every save.
            var placeData = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Place>>(Convert.ToString(Properties.GetApplicationProperty("Places")));

            //Save which places are allowed to show
            List<string> placeIds = placeData.Where(place => place.IsShow).Select(place => place.Id).ToList();
            // Only the IDs of places with IsShow set are sent; hidden places are left out of the
            // list.
            var request = new SaveUserPlaceSettingsRequest { EmployeeId = App.Employee.EmployeeId, PlaceIds = placeIds };
            var response = ServiceManager.GetInstance().HttpRequest<CommonResponse>(SoapMethod.SavePlaceSettings, request, HttpMethod.POST);

            //call again
            if (response != null && !response.Success && ApiCallAttempt < 3)
            {
                // The counter is not reset by the save commands, so retries left over from earlier
                // failures carry over.
                ApiCallAttempt++;
                // Runs again with a fresh read of the Places property.
                Task.Run(() => SavePlaces());
            }
        }
        private void SaveNotificationSettings()
        {
            // Each enabled flag adds a fixed code, for example TaskNoti and BookingNoti on gives
            // [0, 2]; a null property converts to false and is left out.
            List<int> notificationTypes = new List<int>();
            if (Convert.ToBoolean(Properties.GetApplicationProperty("TaskNoti")))
            {
                notificationTypes.Add(0);
            }
            if (Convert.ToBoolean(Properties.GetApplicationProperty("TaskCommentNoti")))
            {
                notificationTypes.Add(1);
            }
            if (Convert.ToBoolean(Properties.GetApplicationProperty("BookingNoti")))
            {
                notificationTypes.Add(2);
            }
            if (Convert.ToBoolean(Properties.GetApplicationProperty("BookingCommentNoti")))
            {
                notificationTypes.Add(3);
            }

            // The list may be empty when every notification is off, and it is still sent.
            var request = new SaveUserNotificationSettingsRequest { EmployeeId = App.Employee.EmployeeId, NotificationTypes = notificationTypes };
            var response = ServiceManager.GetInstance().HttpRequest<CommonResponse>(SoapMethod.SaveNotificationSettings, request, HttpMethod.POST);

            //call again
            if (response != null && !response.Success && ApiCallAttempt < 3)
            {
                // Uses the same shared counter as the other save methods.
                ApiCallAttempt++;
                // Retries from a fresh read of the notification properties, so changes made in
                // between are picked up.
                Task.Run(() => SaveNotificationSettings());
            }
        }
    }
}
