/*
 * Settings screen code-behind that reads persisted application properties into checkbox images and
 * labels, and writes them back when the user taps a row. Each checkbox is an Image whose StyleId
 * holds its state as the string of Number.One or Number.Zero, and the tap handlers read that
 * StyleId to decide which way to toggle. The constructor wires the gesture recognizers and applies
 * the booking, notification and PIN state. OnAppearing refreshes the labels, checkboxes and
 * tracing state each time the page is shown. Changes to the booking or activity options rebuild
 * the page by swapping in a new SettingsPage, while notification and tracing changes update the
 * current controls in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Services;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Infrastructure;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using HttpMethod = BELLERA.BRIRITRO.TaskFlow.Core.HttpMethod;
using Newtonsoft.Json;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using Plugin.Share;
using Plugin.Share.Abstractions;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class SettingsPage
    {
        /// <summary>
        /// View model that is also the BindingContext; its commands save notification settings and
        /// places, and open the language and home-screen sheets.
        /// </summary>
        readonly SettingsPageViewModel _oModel;
        /// <summary>
        /// Guard so one tap on the preferences image, language row or default-home row opens only
        /// one sheet or page; TgrBarcode_Tapped clears it and OnAppearing sets it again.
        /// </summary>
        private bool _flagGesture = true;
        /// <summary>
        /// Kept as a field because the same recognizer serves the task notification rows here and
        /// is later added to, or cleared from, the booking notification rows in SetBookingSetting.
        /// </summary>
        private TapGestureRecognizer _tgrNotiCheck;
        private IAnalyticsService _analytics;
        
        public SettingsPage()
        {
            InitializeComponent();
            // The view model is created before BindingContext is set so that bindings resolve
            // against it from the start.
            _oModel = new SettingsPageViewModel(Acr.UserDialogs.UserDialogs.Instance);
            _analytics = DependencyService.Get<IAnalyticsService>();
            BindingContext = _oModel;

            // Both web shop entries are filled from the stored properties, with true as the second
            // argument, the same way TgrBarcode_Tapped reads them for PreferencesPage.
            EntryWebShopUrl.Text = Convert.ToString(Properties.GetApplicationProperty(DataAccess.ConstantApp.WEBSHOPURL,true));
            EntryWebShopId.Text = Convert.ToString(Properties.GetApplicationProperty(DataAccess.ConstantApp.WEBSHOPID,true));

            // One recognizer serves three views; TgrBarcode_Tapped tells them apart by StyleId
            // ("language", "defaultHome", or anything else for the image).
            var tgrBarcode = new TapGestureRecognizer();
            tgrBarcode.Tapped += TgrBarcode_Tapped;
            ImageBarcode.GestureRecognizers.Add(tgrBarcode);
            language.GestureRecognizers.Add(tgrBarcode);
            defaultHome.GestureRecognizers.Add(tgrBarcode);

            TapGestureRecognizer TGRLanguageTap = new TapGestureRecognizer();
            TGRLanguageTap.Tapped += TgrChangePIN_Tapped;
            changePIN.GestureRecognizers.Add(TGRLanguageTap);


            var tgrCheck = new TapGestureRecognizer();
            tgrCheck.Tapped += TgrCheckTapped;
            imageChkChangeHome.GestureRecognizers.Add(tgrCheck);

            // The task and task-comment rows share this handler, which reads the sender
            // StackLayout's StyleId to find out which setting was tapped.
            _tgrNotiCheck = new TapGestureRecognizer();
            _tgrNotiCheck.Tapped += TgrNotiCheckTapped;
            taskNoti.GestureRecognizers.Add(_tgrNotiCheck);
            taskCommentNoti.GestureRecognizers.Add(_tgrNotiCheck);

            TapGestureRecognizer tgrAppTracing = new TapGestureRecognizer();
            tgrAppTracing.Tapped += AppTracingTapped;
            imageAppTracing.GestureRecognizers.Add(tgrAppTracing);

            // Tapping the image toggles tracing, while tapping the surrounding stack shares the
            // current log through SendTracingLog.
            var appTracingTgr = new TapGestureRecognizer();
            appTracingTgr.Tapped += SendTracingLog;
            stackAppTracing.GestureRecognizers.Add(appTracingTgr);

            // Runs last in the constructor, after all recognizers exist, because SetBookingSetting
            // attaches _tgrNotiCheck to the booking rows and then calls SetNotificationStatus.
            SetBookingSetting(Convert.ToBoolean(Properties.GetApplicationProperty(Constant.ShowBooking,false)));
            SetNotificationStatus();
            SetPinHeader();
        }

        protected override void OnAppearing()
        {
            // Re-arms the single-tap guard when the page comes back from a sheet or from
            // PreferencesPage.
            _flagGesture = true;
            base.OnAppearing();
            _analytics.Track(EnumAnalytics.SettingPage);
            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_OPEN, "SettingPage");
            SetTracingPreference();
            try
            {
                // An unknown or empty stored language shows as an empty label; see
                // GetLanguageFromResource.
                languageValue.Text = GetLanguageFromResource(Convert.ToString(Properties.GetApplicationProperty(Constant.LANGUAGE,false)));
                homeScreenValue.Text = GetScreenNameFromResource(Convert.ToString(Properties.GetApplicationProperty("HOMESCREEN", false)));

                // defaultHome stays visible while either SHOW_ACTIVITIES or ShowBooking is true
                // and is hidden only when both are false. For example, with activities false and
                // booking true, this block leaves it alone and the booking block below sets it
                // visible.
                if (Convert.ToBoolean(Properties.GetApplicationProperty(Constant.SHOW_ACTIVITIES, false)))
                {
                    imageChkChangeActivity.Source = "icn_checked.png";
                    imageChkChangeActivity.StyleId = Number.One.GetDescription();
                    defaultHome.IsVisible = true;
                }
                else
                {
                    imageChkChangeActivity.Source = "icn_unchecked.png";
                    imageChkChangeActivity.StyleId = Number.Zero.GetDescription();
                    if (!Convert.ToBoolean(Properties.GetApplicationProperty(Constant.ShowBooking, false)))
                    {
                        defaultHome.IsVisible = false;
                    }
                }

                if (Convert.ToBoolean(Properties.GetApplicationProperty(Constant.ShowBooking, false)))
                {
                    imageChkChangeHome.Source = "icn_checked.png";
                    imageChkChangeHome.StyleId = Number.One.GetDescription();
                    defaultHome.IsVisible = true;
                }
                else
                {
                    imageChkChangeHome.Source = "icn_unchecked.png";
                    imageChkChangeHome.StyleId = Number.Zero.GetDescription();
                    if (!Convert.ToBoolean(Properties.GetApplicationProperty(Constant.SHOW_ACTIVITIES, false)))
                    {
                        defaultHome.IsVisible = false;
                    }
                }
            }
            catch (Exception err)
            {
                // Any failure reading or converting the properties is logged and the rest of the
                // refresh is skipped.
                Logger.Log("Error in SettingPage : ",err);
            }
        }

        /// <summary>
        /// Hanlded the Back button pressed event to redirect to the selected default screen
        /// </summary>
        /// <returns></returns>
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press; navigation instead replaces the app page
            // with whichever default home page Common reports, and runs on the main thread.
            Device.BeginInvokeOnMainThread(() => { ((App)Application.Current).ChangePage(Common.GetDefaultHomePage()); });
            return true;
        }

        protected override void OnDisappearing()
        {
            // Resets the view model's attempt counter so the next visit starts at zero.
            _oModel.ApiCallAttempt = 0;
            base.OnDisappearing();
            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_CLOSE, "SettingPage");
        }

        /// <summary>
        /// Upper-cases only the first character, using the current culture, and keeps the rest as
        /// given; for example "bookings" becomes "Bookings". Null or empty input throws
        /// ArgumentException carrying AppResource.Err.
        /// </summary>
        private static string FirstCharToUpper(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                throw new ArgumentException(AppResource.Err);
            }
            char firstChar = input.First();
            string result = firstChar.ToString().ToUpper() + input.Substring(1);
            return result;
        }

        private void SendTracingLog(object sender, EventArgs e)
        {
            // Works only while tracing is on, because AppTracingPath is visible only then.
            if (AppTracingPath.IsVisible)
            {
                // The assignment inside the call both resets the label to the stored tracing file
                // path and passes that same path to LoadText.
                var txt = App.EventLogManager.LoadText((AppTracingPath.Text = Convert.ToString(Properties.GetApplicationProperty(Constant.TracingFilePath, false))));
                // An empty log or the FILE_ERROR marker shows a toast asking the user to enable
                // file sharing; otherwise the text goes to the platform share sheet.
                if (string.IsNullOrEmpty(txt) || txt.Equals(Constant.FILE_ERROR))
                {
                    Common.ShowToast(AppResource.EnableFileShare, 3);
                }
                else
                    CrossShare.Current.Share(new ShareMessage
                    {
                        Title = "Taskflow log",
                        Text = txt
                    });
            }
        }

        /// <summary>
        /// Tap event gesture recognizer to check/uncheck the activity radio button
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Argument</param>
        private void ActivityTgrCheckTapped(object sender, EventArgs e)
        {
            // The sender must be the activity checkbox Image, since its StyleId holds the current
            // state.
            var img = sender as Image;
            Common.DisplayLoader(true);
            if (img.StyleId == Convert.ToString((int)Number.One))
            {
                // Switching activities off is refused while ACTIVITIES is the default home screen;
                // the loader is hidden and a toast tells the user to change the home page first.
                if (Convert.ToString(Properties.GetApplicationProperty("HOMESCREEN", false)).Equals(HomePage.ACTIVITIES.ToString()))
                {
                    Common.DisplayLoader(false);
                    Common.ShowToast(AppResource.ChangeDefaultHomePage, 2);
                    return;
                }
                Properties.SetApplicationProperty(Constant.SHOW_ACTIVITIES, false, false);
                img.Source = "icn_unchecked.png";
                img.StyleId = Convert.ToString((int)Number.Zero);
                // defaultHome is hidden only when bookings are also off, keeping the rule that
                // either option keeps it visible.
                if (!Convert.ToBoolean(Properties.GetApplicationProperty(Constant.ShowBooking, false)))
                {
                    defaultHome.IsVisible = false;
                }
                if (App.EventLogManager.IsStartTracingEvents)
                    App.EventLogManager.AddLog(TracingEvent.SETTING_CHANGED, "showActivities | false");
            }
            else
            {
                Properties.SetApplicationProperty(Constant.SHOW_ACTIVITIES, true, false);
                img.Source = "icn_checked.png";
                img.StyleId = Convert.ToString((int)Number.One);
                defaultHome.IsVisible = true;
                if (App.EventLogManager.IsStartTracingEvents)
                    App.EventLogManager.AddLog(TracingEvent.SETTING_CHANGED, "showActivities | true");
            }
            ((App)Application.Current).ChangePage(new SettingsPage());
        }
        /// <summary>
        /// Tap event gesture recognizer to check/uncheck the personal radio button
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Argument</param>
        private void TgrCheckTapped(object sender, EventArgs e)
        {
            Common.DisplayLoader(true);
            // When the pending notification type is "2" or "3", it is cleared and the sub-type is
            // set to "100" before the booking setting changes.
            if (!string.IsNullOrEmpty(App.NotificationType)
                && (App.NotificationType.Equals("2")
                    || App.NotificationType.Equals("3")))
            {
                App.NotificationType = null;
                App.SubNotificationType = Convert.ToString(100);
            }
            // isChanged is the new state, true when the checkbox was unchecked and is being
            // switched on. For example, StyleId "0" gives true, so bookings and both booking
            // notifications are enabled.
            var isChanged = imageChkChangeHome.StyleId != Convert.ToString((int)Number.One);
            // Switching bookings off is refused while BOOKINGS is the default home screen; nothing
            // is persisted in that case.
            if (!isChanged && Convert.ToString(Properties.GetApplicationProperty("HOMESCREEN", false)).Equals(HomePage.BOOKINGS.ToString()))
            {
                Common.DisplayLoader(false);
                Common.ShowToast(AppResource.ChangeDefaultHomePage, 2);
            }
            else
            {
                Properties.SetApplicationProperty(Constant.ShowBooking, isChanged, false);
                if (isChanged)
                {
                    // Booking and booking-comment notifications follow the booking switch: both on
                    // when bookings are enabled, both off when disabled.
                    Properties.SetApplicationProperty(Constant.BookingNoti, true, false);
                    Properties.SetApplicationProperty(Constant.BookingCommentNoti, true, false);
                }
                else
                {
                    Properties.SetApplicationProperty(Constant.BookingNoti, false, false);
                    Properties.SetApplicationProperty(Constant.BookingCommentNoti, false, false);
                }
                ((App)Application.Current).ChangePage(new SettingsPage());
                _oModel.SaveNotificationSettingCommand.Execute(null);
            }
        }

       
        /// <summary>
        /// Initialize Settings
        /// </summary>
        /// <param name="isEnabled">isEnabled</param>
        private void SetBookingSetting(bool isEnabled)
        {
            // Called from the constructor with the stored ShowBooking flag, and from nowhere else
            // in this class.
            if (isEnabled)
            {
                // Not awaited, so place loading runs in the background while the rest of the UI is
                // set up.
                UpdatePlaceList();
                
                imageChkChangeHome.Source = "icn_checked.png";
                imageChkChangeHome.StyleId = Convert.ToString((int)Number.One);
                defaultHome.IsVisible = true;
                if (App.EventLogManager.IsStartTracingEvents)
                    App.EventLogManager.AddLog(TracingEvent.SETTING_CHANGED, "ShowBookings | true");
                // Booking notification rows respond to taps only while bookings are enabled; the
                // else branch clears all of their recognizers.
                bookingCommentNoti.GestureRecognizers.Add(_tgrNotiCheck);
                bookingNoti.GestureRecognizers.Add(_tgrNotiCheck);
                // The closing SetNotificationStatus call rewrites both booking images from the
                // stored BookingNoti and BookingCommentNoti flags, so the final state comes from
                // the properties.
                imageBookingNoti.Source = "icn_checked.png";
                imageBookingNoti.StyleId = Convert.ToString((int)Number.One);
                imageBookingCommentNoti.Source = "icn_checked.png";
                imageBookingCommentNoti.StyleId = Convert.ToString((int)Number.One);
            }
            else
            {
                imageChkChangeHome.Source = "icn_unchecked.png";
                imageChkChangeHome.StyleId = Convert.ToString((int)Number.Zero);
                if (App.EventLogManager.IsStartTracingEvents)
                    App.EventLogManager.AddLog(TracingEvent.SETTING_CHANGED, "ShowBookings | false");
                if (!Convert.ToBoolean(Properties.GetApplicationProperty(Constant.SHOW_ACTIVITIES, false)))
                {
                    defaultHome.IsVisible = false;
                }
                bookingCommentNoti.GestureRecognizers.Clear();
                bookingNoti.GestureRecognizers.Clear();
                 imageBookingNoti.Source = "icn_unchecked.png";
                imageBookingNoti.StyleId = Convert.ToString((int)Number.Zero);
                imageBookingCommentNoti.Source = "icn_unchecked.png";
                imageBookingCommentNoti.StyleId = Convert.ToString((int)Number.Zero);
            }
            SetNotificationStatus();
        }

        /// <summary>
        /// Tap event gesture recognizer to check/uncheck the tracing radio button
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event Argument</param>
        private async void AppTracingTapped(object sender, EventArgs e)
        {
            // The sender must be imageAppTracing, whose StyleId holds the tracing state.
            var img = sender as Image;
            if (img.StyleId == Convert.ToString((int)Number.One))
            {
                // Switching off persists false, stops the event log manager and hides the file
                // name, with no permission check.
                Properties.SetApplicationProperty(Constant.AppTracing, false, false);
                img.Source = "icn_unchecked.png";
                img.StyleId = Convert.ToString((int)Number.Zero);
                App.EventLogManager.StopTracking();
                AppTracingPath.IsVisible = false;
            }
            else
            {
                // Switching on persists true before the permission check; if storage permission is
                // then denied, AskPermission sets the flag back to false and unchecks the image.
                Properties.SetApplicationProperty(Constant.AppTracing, true, false);
                img.Source = "icn_checked.png";
                img.StyleId = Convert.ToString((int)Number.One);
                await CheckStoragePermission();
            }
        }

        private async Task CheckStoragePermission()
        {
            try
            {
                // When storage access is already granted, tracing starts at once; otherwise an
                // explanatory alert may be shown before the request.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                if (status != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                    {
                        await DisplayAlert(AppResource.Alert, AppResource.AppTracing, AppResource.Ok);
                    }
                    // AskPermission is async void and not awaited, so this method returns before
                    // the user answers the permission request.
                    AskPermission();
                }
                else
                {
                    StartTracing();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the permission plugin are only written to the console, leaving
                // the checkbox as it was.
                Console.WriteLine(ex);
            }
        }

        private void StartTracing()
        {
            // The label shows "Taskflow_", the build version and today's date as two-digit day,
            // two-digit month and four-digit year joined by hyphens, with a .txt extension;
            // SetTracingPreference builds the same name.
            AppTracingPath.Text = "Taskflow_" + Constant.BUILD_VERSION + "_" + DateTime.Now.ToString("dd-MM-yyyy") + ".txt";
            AppTracingPath.IsVisible = true;
            // Tracking starts before the configuration file is created or updated and then loaded.
            App.EventLogManager.StartTracking();
            ConfigurationManager.CreateOrUpdateConfigFile();
            ConfigurationManager.LoadConfig();
            AppTracingPath.IsVisible = true;
        }

        private void TgrNotiCheckTapped(object sender, EventArgs e)
        {
            // Expects the sender StackLayout's first child to be a Grid whose second child is the
            // checkbox Image; a different row layout breaks these casts.
            StackLayout stack=sender as StackLayout;
            var grid = stack.Children[0] as Grid;
            var img = grid.Children[1] as Image;
            // The row's StyleId must equal one of the four notification property names; a row
            // matching none of them is ignored.
            if (stack.StyleId.Equals(Constant.TaskNoti))
            {
				if (img.StyleId == Convert.ToString((int)Number.One))
                {
                    Properties.SetApplicationProperty(Constant.TaskNoti, false, false);
                    img.Source = "icn_unchecked.png";
                    img.StyleId = Convert.ToString((int)Number.Zero);
                    // The property is written before SaveNotificationSettingCommand runs, and the
                    // tracing log and analytics record the new value.
                    _oModel.SaveNotificationSettingCommand.Execute(null);
                    if (App.EventLogManager.IsStartTracingEvents)
                        App.EventLogManager.AddLog(TracingEvent.SETTING_CHANGED, "TaskNotification | false");
                    _analytics.Track(EnumAnalytics.SettingPage, "Task Notification", "Unselected");
                }
                else
                {
                    Properties.SetApplicationProperty(Constant.TaskNoti, true, false);
                    img.Source = "icn_checked.png";
                    img.StyleId = Convert.ToString((int)Number.One);
                    _oModel.SaveNotificationSettingCommand.Execute(null);
                    if (App.EventLogManager.IsStartTracingEvents)
                        App.EventLogManager.AddLog(TracingEvent.SETTING_CHANGED, "TaskNotification | true");
                    _analytics.Track(EnumAnalytics.SettingPage, "Task Notification", "Selected");
                }
                
            }
            else if (stack.StyleId.Equals(Constant.BookingNoti))
            {
                if (img.StyleId == Convert.ToString((int)Number.One))
                {
                    Properties.SetApplicationProperty(Constant.BookingNoti, false, false);
                    img.Source = "icn_unchecked.png";
                    img.StyleId = Convert.ToString((int)Number.Zero);
                    _oModel.SaveNotificationSettingCommand.Execute(null);
                    if (App.EventLogManager.IsStartTracingEvents)
                        App.EventLogManager.AddLog(TracingEvent.SETTING_CHANGED, "BookingNotification | false");
                    _analytics.Track(EnumAnalytics.SettingPage, "Booking Notification", "Unselected");
                }
                else
                {
                    Properties.SetApplicationProperty(Constant.BookingNoti, true, false);
                    img.Source = "icn_checked.png";
                    img.StyleId = Convert.ToString((int)Number.One);
                    _oModel.SaveNotificationSettingCommand.Execute(null);
                    if (App.EventLogManager.IsStartTracingEvents)
                        App.EventLogManager.AddLog(TracingEvent.SETTING_CHANGED, "BookingNotification | true");
                    _analytics.Track(EnumAnalytics.SettingPage, "Booking Notification", "Selected");
                }
            }
            else if (stack.StyleId.Equals(Constant.TaskCommentNoti))
            {
                if (img.StyleId == Convert.ToString((int)Number.One))
                {
                    Properties.SetApplicationProperty(Constant.TaskCommentNoti, false, false);
                    img.Source = "icn_unchecked.png";
                    img.StyleId = Convert.ToString((int)Number.Zero);
                    _oModel.SaveNotificationSettingCommand.Execute(null);
                    if (App.EventLogManager.IsStartTracingEvents)
                        App.EventLogManager.AddLog(TracingEvent.SETTING_CHANGED, "TaskCommentNotification | false");
                    _analytics.Track(EnumAnalytics.SettingPage, "Setting: Task Comment Notification", "Unselected");
                }
                else
                {
                    Properties.SetApplicationProperty(Constant.TaskCommentNoti, true, false);
                    img.Source = "icn_checked.png";
                    img.StyleId = Convert.ToString((int)Number.One);
                    _oModel.SaveNotificationSettingCommand.Execute(null);
                    if (App.EventLogManager.IsStartTracingEvents)
                        App.EventLogManager.AddLog(TracingEvent.SETTING_CHANGED, "TaskCommentNotification | true");
                    _analytics.Track(EnumAnalytics.SettingPage, "Setting: Task Comment Notification", "Selected");
                }

            }
            else if (stack.StyleId.Equals(Constant.BookingCommentNoti))
            {
                if (img.StyleId == Convert.ToString((int)Number.One))
                {
                    Properties.SetApplicationProperty(Constant.BookingCommentNoti, false, false);
                    img.Source = "icn_unchecked.png";
                    img.StyleId = Convert.ToString((int)Number.Zero);
                    _oModel.SaveNotificationSettingCommand.Execute(null);
                    if (App.EventLogManager.IsStartTracingEvents)
                        App.EventLogManager.AddLog(TracingEvent.SETTING_CHANGED, "BookingCommentNotification | false");
                    _analytics.Track(EnumAnalytics.SettingPage, "Setting: Booking Comment Notification", "Unselected");
                }
                else
                {
                    Properties.SetApplicationProperty(Constant.BookingCommentNoti, true, false);
                    img.Source = "icn_checked.png";
                    img.StyleId = Convert.ToString((int)Number.One);
                    _oModel.SaveNotificationSettingCommand.Execute(null);
                    if (App.EventLogManager.IsStartTracingEvents)
                        App.EventLogManager.AddLog(TracingEvent.SETTING_CHANGED, "BookingCommentNotification | true");
                    _analytics.Track(EnumAnalytics.SettingPage, "Setting: Booking Comment Notification", "Selected");
                }
            }
        }
        /// <summary>
        /// Maps the stored English language name to its localized label; any other value, including
        /// null or empty, gives an empty string.
        /// </summary>
        private string GetLanguageFromResource(string item)
        {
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
        /// Maps a stored home screen key to its localized name, lower-cased and then capitalized by
        /// FirstCharToUpper. For example, a resource of "MY TASKS" would show as "My tasks".
        /// Unknown keys give an empty string.
        /// </summary>
        private string GetScreenNameFromResource(string item)
        {
            switch (item)
            {
                case Constant.BOOKINGS:
                    return  FirstCharToUpper(AppResource.Bookings.ToLower());
                case Constant.TASKS:
                    return FirstCharToUpper(AppResource.Tasks.ToLower());
                case Constant.ACTIVITIES:
                    return FirstCharToUpper(AppResource.Activities.ToLower());
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Shared by the preferences image, the language row and the default-home row. _flagGesture
        /// blocks further taps until OnAppearing runs again.
        /// </summary>
        private void TgrBarcode_Tapped(object sender, EventArgs e)
        {
            if (!_flagGesture)
                return;

            _flagGesture = false;
            // A sender that is not an Element would make this cast return null and throw on the
            // StyleId access.
            if ((sender as Element).StyleId=="language")
            {
                _oModel.LanguageBottomSheet.Execute(null);
            }
            else if ((sender as Element).StyleId == "defaultHome")
            {
                _oModel.HomeScreenSheet.Execute(null);
            }
            else
            {
                // Any sender other than the two named rows opens PreferencesPage with the stored
                // web shop URL, id and password.
                var OPreferencesPage = new PreferencesPage(Convert.ToString(Properties.GetApplicationProperty(DataAccess.ConstantApp.WEBSHOPURL, true)), Convert.ToString(Properties.GetApplicationProperty(DataAccess.ConstantApp.WEBSHOPID,true)), Convert.ToString(Properties.GetApplicationProperty(DataAccess.ConstantApp.WEBPASSWORD, true)), true);
                Navigation.PushAsync(OPreferencesPage);
            }
        }


        /// <summary>
        /// async void and started from SetBookingSetting without awaiting, so callers continue
        /// while this runs and exceptions outside the try are not seen by them.
        /// </summary>
        private async void UpdatePlaceList()
        {
            // Offline, only the booking icon is reset to unchecked; its StyleId and the stored
            // ShowBooking flag are left unchanged.
            if (!Common.IsNetworkAvailable())
            {
                Common.ShowToast(AppResource.NoInternet, 2);
                imageChkChangeHome.Source = "icn_unchecked.png";
            }
            else
            {
                Common.DisplayLoader(true);
                // The network call and JSON work run on a worker thread; the loader is hidden
                // after it finishes, whether it succeeds or fails.
                await Task.Run(() =>
                {
                    try
                    {
                        var infra = Properties.GetApplicationProperty("Infrastructures", false);
                        // Infrastructures are fetched only when none are stored yet, so after one
                        // successful save this block is skipped.
                        if (infra == null)
                        {
                            InfrastructureListResponse oInfrastructureResponse = ServiceManager.GetInstance().HttpRequest<InfrastructureListResponse>(SoapMethod.GetInfrastructureList, null, HttpMethod.GET, null);

                            //Update Infrasructure
                            var listInfratructure = new List<InfrastructureDetails>();
                            var selectedInfratructure =
                                JsonConvert.DeserializeObject<List<InfrastructureDetails>>(Convert.ToString(Properties.GetApplicationProperty("Infrastructures", false)));
                            if (selectedInfratructure == null)
                            {
                                // With no saved selection, every fetched infrastructure is marked
                                // shown.
                                listInfratructure = oInfrastructureResponse.Infrastructures.ToList();
                                foreach (InfrastructureDetails infra1 in listInfratructure)
                                {
                                    infra1.IsShow = true;
                                }
                            }
                            else
                            {
                                foreach (InfrastructureDetails infra1 in selectedInfratructure)
                                {
                                    // An entry is shown when the saved list is null or has no
                                    // entry with its Id; otherwise it keeps the IsShow of the
                                    // saved entry with that Id.
                                    infra1.IsShow = !(selectedInfratructure!=null && !selectedInfratructure.All(p => p.Id != infra1.Id)) || selectedInfratructure.Single(p => p.Id == infra1.Id).IsShow;
                                    listInfratructure.Add(infra1);
                                }
                            }

                            // An empty list is not saved, so the stored property stays empty and
                            // the next call fetches again.
                            if (listInfratructure.Any())
                                Properties.SetApplicationProperty("Infrastructures", JsonConvert.SerializeObject(listInfratructure), false);

                            //Update Place
                            var listPlace = new List<Place>();
                            var selectedPlace = JsonConvert.DeserializeObject<List<Place>>(Convert.ToString(Properties.GetApplicationProperty("Places", false)));
                            // Places are collected in infrastructure Name order, and each is
                            // tagged with its infrastructure's Id and Description.
                            foreach (var infrastructure in oInfrastructureResponse.Infrastructures.OrderBy(i => i.Name).ToList())
                            {
                                foreach (var place in infrastructure.Places)
                                {
                                    place.InfraId = infrastructure.Id;
                                    place.InfraName = infrastructure.Description;
                                    // A place with no saved entry defaults to shown, while a known
                                    // place keeps its earlier IsShow. Single throws if two saved
                                    // places share an Id, and the catch below logs it.
                                    place.IsShow = !(selectedPlace != null && !selectedPlace.All(p => p.Id != place.Id)) || selectedPlace.Single(p => p.Id == place.Id).IsShow;
                                    listPlace.Add(place);
                                }
                            }

                            if (listPlace.Any())
                                Properties.SetApplicationProperty("Places", JsonConvert.SerializeObject(listPlace), false);

                            // Runs on the worker thread after both properties are written, so the
                            // command sees the updated places.
                            _oModel.SavePlaceCommand.Execute(null);
                        }
                    }
                    catch (Exception err)
                    {
                        // Any failure in the fetch, deserialization or save is logged, and the
                        // loader is still hidden afterwards.
                        Logger.Log("Error in SwitchShowBooking_OnPropertyChanged : ", err);
                    }
                });
                Common.DisplayLoader(false);
            }
        }
        /// <summary>
        /// Task images follow their own flags, while booking images are checked only when
        /// ShowBooking and their own flag are both true. For example, ShowBooking false and
        /// BookingNoti true still shows booking notifications unchecked.
        /// </summary>
        private void SetNotificationStatus()
        {
            if (Convert.ToBoolean(Properties.GetApplicationProperty(Constant.TaskNoti, false)))
            {
                imageTaskNoti.Source = "icn_checked.png";
                imageTaskNoti.StyleId = Convert.ToString((int)Number.One);
            }
            else
            {
                imageTaskNoti.Source = "icn_unchecked.png";
                imageTaskNoti.StyleId = Convert.ToString((int)Number.Zero);

            }
            if (Convert.ToBoolean(Properties.GetApplicationProperty(Constant.TaskCommentNoti, false)))
            {
                imageTaskCommentNoti.Source = "icn_checked.png";
                imageTaskCommentNoti.StyleId = Convert.ToString((int)Number.One);
            }
            else
            {
                imageTaskCommentNoti.Source = "icn_unchecked.png";
                imageTaskCommentNoti.StyleId = Convert.ToString((int)Number.Zero);

            }

            if (Convert.ToBoolean(Properties.GetApplicationProperty(Constant.ShowBooking, false)) && Convert.ToBoolean(Properties.GetApplicationProperty(Constant.BookingNoti, false)))
            {
                imageBookingNoti.Source = "icn_checked.png";
                imageBookingNoti.StyleId = Convert.ToString((int)Number.One);
            }
            else
            {
                imageBookingNoti.Source = "icn_unchecked.png";
                imageBookingNoti.StyleId = Convert.ToString((int)Number.Zero);

            }

            if (Convert.ToBoolean(Properties.GetApplicationProperty(Constant.ShowBooking, false)) && Convert.ToBoolean(Properties.GetApplicationProperty(Constant.BookingCommentNoti, false)))
            {
                imageBookingCommentNoti.Source = "icn_checked.png";
                imageBookingCommentNoti.StyleId = Convert.ToString((int)Number.One);
            }
            else
            {
                imageBookingCommentNoti.Source = "icn_unchecked.png";
                imageBookingCommentNoti.StyleId = Convert.ToString((int)Number.Zero);
                // In this branch the booking-comment image is enabled only while bookings are
                // shown.
                imageBookingCommentNoti.IsEnabled = Convert.ToBoolean(Properties.GetApplicationProperty(Constant.ShowBooking, false));
            }
        }

        /// <summary>
        /// Restores the tracing checkbox from the stored AppTracing flag on every appearance. The
        /// label shows a file name built from today's date, not the stored tracing path that
        /// SendTracingLog reads.
        /// </summary>
        private void SetTracingPreference()
        {
            if (Convert.ToBoolean(Properties.GetApplicationProperty(Constant.AppTracing, false)))
            {
                imageAppTracing.Source = "icn_checked.png";
                imageAppTracing.StyleId = Convert.ToString((int)Number.One);
                AppTracingPath.Text = "Taskflow_" + Constant.BUILD_VERSION + "_" + DateTime.Now.ToString("dd-MM-yyyy") + ".txt";
                AppTracingPath.IsVisible = true;
            }
            else
            {
                imageAppTracing.Source = "icn_unchecked.png";
                imageAppTracing.StyleId = Convert.ToString((int)Number.Zero);
                AppTracingPath.IsVisible = false;
            }
        }

        private async void AskPermission()
        {
            // The result maps each requested permission to its status; only a Granted entry for
            // Storage counts as consent.
            var result = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
            var isPermissionGiven = false;
            foreach (var item in result)
            {
                if (item.Key == Permission.Storage)
                {
                    if (item.Value == PermissionStatus.Granted)
                    {
                        isPermissionGiven = true;
                    }
                }
            }
            // On denial, undoes what AppTracingTapped did: persists false, unchecks the image,
            // stops tracking and hides the file name.
            if (isPermissionGiven)
            {
                StartTracing();
            }
            else
            {
                Properties.SetApplicationProperty(Constant.AppTracing, false, false);
                imageAppTracing.Source = "icn_unchecked.png";
                imageAppTracing.StyleId = Convert.ToString((int)Number.Zero);
                App.EventLogManager.StopTracking();
                AppTracingPath.IsVisible = false;
            }

        }
        /// <summary>
        /// Pushes the currency page onto the navigation stack without awaiting it.
        /// </summary>
        private void CurrencyTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new CurrenyPage());
        }

        /// <summary>
        /// Wired to changePIN in the constructor through the recognizer named TGRLanguageTap; shows
        /// the PIN popup without awaiting it.
        /// </summary>
        void TgrChangePIN_Tapped(object sender, EventArgs e)
        {
           PopupNavigation.PushAsync(new ChangeSettingPIN());// Use default settings
        }
        /// <summary>
        /// Run once from the constructor, so the label keeps its text until a new SettingsPage is
        /// built.
        /// </summary>
        void SetPinHeader()
        {
           // The stored setting PIN is read with true as the second argument, like the web shop
           // values.
           string Password = Convert.ToString(Properties.GetApplicationProperty(DataAccess.ConstantApp.SETTINGPIN, true));
            if (string.IsNullOrEmpty(Password))// If value is not null or empty, it will show Change pin : Otherwise show new pin for user
            {
                lblChangePIN.Text = AppResource.NewPIN;
            }
            else
            {
                lblChangePIN.Text = AppResource.ChangePIN;
            }
        }
    }
}
