using System;
using System.Reflection;
using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Gms.Common;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Core.App;
using Java.Net;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using Rg.Plugins.Popup;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager;
using BELLERA.BRIRITRO.TaskFlow.UI.View;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using AlertDialog = Android.App.AlertDialog;
using BELLERA.BRIRITRO.TaskFlow.Droid.Anayltics;
using AndroidHUD;
using Firebase.Crashlytics;
using ZXing.Mobile;

namespace BELLERA.BRIRITRO.TaskFlow.Droid
{
    [Activity(Label = "TaskFlow", Icon = "@drawable/ic_launcher", RoundIcon = "@drawable/ic_round_launcher", MainLauncher = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, Theme = "@style/MyTheme")]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        bool _isReturnFromSettings = false;
        public static MainActivity CurrentActivity { get; } = null;
        internal static readonly string CHANNEL_ID = "my_notification_channel";
        internal static readonly int NOTIFICATION_ID = 100;

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            if (grantResults != null && grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted &&
                    permissions[0].Contains("CAMERA", StringComparison.OrdinalIgnoreCase))
            {
                ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            }
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void OnBackPressed()
        {
            if (Xamarin.Forms.Application.Current.MainPage is NavigationPage currentPage)
            {
                if (currentPage.CurrentPage.ToString() == "BELLERA.BRIRITRO.TaskFlow.UI.View.UpdateApp")
                {
                    Activity activity = (Activity)Forms.Context;
                    activity.FinishAffinity();
                }
                else
                {
                    base.OnBackPressed();
                }
            }
            else
            {
                base.OnBackPressed();
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            this.SetValuesFromIntent(intent);
            this.LoadApplication(new App());
        }

        async Task bts()
        {
            await CheckCameraPermissionAsync();
        }

        protected override void OnCreate(Bundle bundle)
        {
            Firebase.Crashlytics.FirebaseCrashlytics.Instance.SetCrashlyticsCollectionEnabled(true);
            Firebase.Crashlytics.FirebaseCrashlytics.Instance.Log("Test andriod");
            Firebase.Crashlytics.FirebaseCrashlytics.Instance.SetCustomKey("com.google.firebase.crashlytics.mapping_file_id", "1.0");
            Firebase.Crashlytics.FirebaseCrashlytics.Instance.SetUserId("Android");
            Firebase.Crashlytics.FirebaseCrashlytics.Instance.SendUnsentReports();
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.O && !PackageManager.CanRequestPackageInstalls())
            {
                StartActivity(new Intent(Android.Provider.Settings.ActionManageUnknownAppSources,
                      Android.Net.Uri.Parse("package:" + Android.App.Application.Context.PackageName)));
            }
            FirestoreService.Init(this);
            ToolbarResource = Resource.Layout.toolbar;
            base.OnCreate(bundle);
            Xamarin.Essentials.Platform.Init(this, bundle);
            Popup.Init(this, bundle);
            if (this.Intent != null)
            {
                this.SetValuesFromIntent(this.Intent);
            }

            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Window.DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.Visible;

                FieldInfo field = typeof(Xamarin.Forms.Platform.Android.FormsAppCompatActivity).GetField("statusBarHeight", BindingFlags.NonPublic | BindingFlags.Instance);
                if (field == null)
                    field = typeof(Xamarin.Forms.Platform.Android.FormsAppCompatActivity).GetField("_statusBarHeight", BindingFlags.NonPublic | BindingFlags.Instance);
                field?.SetValue(this, 0);
                Window.SetStatusBarColor(new Android.Graphics.Color(18, 52, 86, 255));
            }

            MobileBarcodeScanner.Initialize(Application);

            CrossCurrentActivity.Current.Init(this, bundle);
            Forms.SetFlags("RadioButton_Experimental");
            Forms.Init(this, bundle);
            LoadApplication(new App());

            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);

            Acr.UserDialogs.UserDialogs.Init(this);
            this.StartCrashReporting();

            try
            {
                IsPlayServicesAvailable();
                CreateNotificationChannel();
                global::Android.Util.Log.Debug("FCM", "InstanceID token: " + Firebase.Iid.FirebaseInstanceId.Instance.Token);
                App.DeviceToken = Firebase.Iid.FirebaseInstanceId.Instance.Token;
            }
            catch (MalformedURLException)
            {
                this.CreateAndShowDialog("There was an error creating the client. Verify the URL.", "Error");
            }
            catch (Exception e)
            {
                this.CreateAndShowDialog(e.Message, "Error");
            }
        }

        protected override void OnResume()
        {
            this.ValidateUserAsync();
            base.OnResume();
        }


        protected override void OnRestart()
        {
            base.OnRestart();
            if (_isReturnFromSettings)
            {
                Task.Run(bts);
                _isReturnFromSettings = false;
            }
            PullNotificationManager notificationManager = new PullNotificationManager();
            notificationManager.GetNotifications(false);
        }

        private void CreateAndShowDialog(string message, string title)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);

            builder.SetMessage(message);
            builder.SetTitle(title);
            builder.Create().Show();
        }

        private void SetValuesFromIntent(Intent intent)
        {
            if (intent != null && intent.HasExtra("NotificationType"))
            {
                App.EntityId = intent.GetStringExtra("EntityId");
                App.NotificationType = intent.GetStringExtra("NotificationType");
                App.NotificationId = intent.GetStringExtra("NotificationId");
                App.SubNotificationType = intent.GetStringExtra("SubNotificationType");
                if (App.NotificationIds == null)
                {
                    App.NotificationIds = new System.Collections.Generic.List<string>();
                }
                App.NotificationIds.Add(intent.GetStringExtra("NotificationId"));
            }
        }

        private async Task CheckCameraPermissionAsync()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);

                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    AlertDialog.Builder builder = new AlertDialog.Builder(this);

                    builder.SetMessage(AppResource.CameraPermissionMsg);
                    builder.SetTitle(AppResource.CameraPermission);
                    builder.SetPositiveButton(AppResource.Ok, OkAction);
                    builder.Create().Show();
                }
                else
                {
                    ActivityCompat.RequestPermissions(this, new string[] { Manifest.Permission.Camera },
                                     1);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        private void OkAction(object sender, DialogClickEventArgs e)
        {
            ActivityCompat.RequestPermissions(this, new string[] { Manifest.Permission.Camera },
                                1);
        }
        private void CancelAction(object sender, DialogClickEventArgs e)
        {
        }

        private void StartCrashReporting()
        {
            var androidAppCenter = string.Empty;

#if ADHOC
            androidAppCenter = "<APPCENTER_ADHOC_APP_SECRET>";
#elif RELEASE
            androidAppCenter = "<APPCENTER_RELEASE_APP_SECRET>";
#endif
            AppCenter.Start(androidAppCenter, typeof(Crashes));
        }

        private bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    throw new System.InvalidOperationException(GoogleApiAvailability.Instance.GetErrorString(resultCode));
                else
                {
                    throw new System.InvalidOperationException("This device is not supported");
                }
            }
            return true;
        }

        private LoginUserResponse ValidateUser()
        {
            var userName = Convert.ToString(Core.Properties.GetApplicationProperty("USERNAME", true));
            var password = Convert.ToString(Core.Properties.GetApplicationProperty("PASSWORD", true));
            LoginUserRequest loginUserRequest = new LoginUserRequest() { UserName = userName, Password = password };
            LoginUserResponse response = ServiceManager.GetInstance().HttpRequest<LoginUserResponse>(
               SoapMethod.LoginUser, loginUserRequest,
               HttpMethod.POST);
            return response;
        }

        LoginUserResponse btt()
        {
            return ValidateUser();
        }
        private async void ValidateUserAsync()
        {
            var userName = Convert.ToString(Core.Properties.GetApplicationProperty("USERNAME", true));
            var password = Convert.ToString(Core.Properties.GetApplicationProperty("PASSWORD", true));

            if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(password))
            {
                LoginUserResponse response = await Task.Run(btt);

                if (!(response != null && response.Result.HasSucceeded) || response.Result.Employee.IsBlocked)
                {
                    LoginPage login = new LoginPage("");
                    NavigationPage.SetHasNavigationBar(login, false);
                    Core.Properties.SetApplicationProperty("AutoLogin", false, false);
                    Xamarin.Forms.Application.Current.MainPage = new NavigationPage(login);
                    App.Employee = null;
                    App.EntityId = null;
                    App.NotificationType = null;
                    App.SubNotificationType = null;
                }
            }
        }

        private void CreateNotificationChannel()
        {
            if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification
                // channel on older versions of Android.
                return;
            }

            var channel = new Android.App.NotificationChannel(CHANNEL_ID,
                                                              "FCM Notifications",
                                                              Android.App.NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            var notificationManager = (Android.App.NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
    }
}
