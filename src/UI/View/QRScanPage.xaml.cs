using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.DataAccess;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Participant;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.ServiceManager;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Net.Mobile.Forms;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Scanning = ZXing.Net.Mobile.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{

    /// <summary>
    /// \~english The type QRScanPage. 
    /// \~german Typ QRScanPage.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class QRScanPage : ContentPage
    {
        #region Private Variables
        private string _webShopId;
        private string _webShopUrl;
        private IAnalyticsService _analytics;
        private ZXingScannerView _scanner;
        private ZXingDefaultOverlay _overlay;
        private bool _isPoped = false;

        #endregion Private Variables

        #region Custom Methods

        /// <summary>
        /// \~english Constructor of QRScanPage 
        /// \~german Constructor der QRScanPage
        /// </summary>
        public QRScanPage()
        {
            InitializeComponent();
            _analytics = DependencyService.Get<IAnalyticsService>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                await RequestCameraPermission();
            });

        }

        /// <summary>
        ///  \~english Result which we got from scanner.
        ///  \~german Ergebnis, das wir vom Scanner erhalten haben.
        /// </summary>
        /// <param name="result">\~english Scanner result. \~german Ergebnis scannen.</param>
        public void Handle_OnScanResult(ZXing.Result result)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Assumes the page that pushed this one sits just below it in the stack; with
                // fewer than two pages this index is out of range.
                Page lastPage = Navigation.NavigationStack[Navigation.NavigationStack.Count - 2];
                if (lastPage is PreferencesPage)
                {
                    try
                    {
                        // A shop code must be "url|id"; anything without a separator is rejected
                        // before splitting.
                        if (result.Text == null || !result.Text.Contains("|"))
                        {
                            _analytics.Track(EnumAnalytics.QRScanPage, "Fail");
                            Common.ShowToast(AppResource.InvalidQRCode, 2);
                            ReleaseScanner();
                            ChangeToolbar(true);
                            return;
                        }

                        // Stop analysing before navigating so further frames do not raise more
                        // results while the pop is pending.
                        if (_scanner != null)
                        {
                            _scanner.IsAnalyzing = false;
                            _scanner.IsScanning = false;
                        }

                        // Only the first two parts are used, so "a|b|c" sets the URL to "a" and
                        // the ID to "b" and drops "c".
                        string[] urlAndId = result.Text.Split('|');
                        _webShopUrl = urlAndId[0];
                        _webShopId = urlAndId[1];

                        (lastPage as PreferencesPage).WebShopUrl = _webShopUrl;
                        (lastPage as PreferencesPage).WebShopId = _webShopId;
                        (lastPage as PreferencesPage).WebPassword = string.Empty;

                        // Popping is queued as a separate main-thread callback so the preferences
                        // values are set before the page leaves.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.PopAsync();
                        });

                    }
                    catch (Exception ex)
                    {
                        // On an exception the scanner is switched back on so the user can try
                        // another code without pressing Retry.
                        _analytics.Track(EnumAnalytics.QRScanPage, "Fail");
                        if (_scanner != null)
                        {
                            _scanner.IsAnalyzing = true;
                            _scanner.IsScanning = true;
                        }
                        Console.WriteLine(ex);
                    }
                }
                else if (lastPage is ParticipantListPage)
                {
                    // A frame that arrived before analysing stopped is not looked up again.
                    if (_scanner == null || !_scanner.IsAnalyzing)
                        return;
                    try
                    {
                        GetCardResponse objCardResponse = null;
                        // Analysing stops while the card is looked up, so further frames do not
                        // send more requests.
                        _scanner.IsAnalyzing = false;
                        // The raw scanned text is sent as the card key; the request runs off the
                        // main thread.
                        objCardResponse = await Task.Run(() => ServiceManager.GetInstance().HttpRequest<GetCardResponse>(SoapMethod.GetCard, null, Core.HttpMethod.GET, result.Text));

                        // A null response is treated as the service being unreachable, not as an
                        // unknown card.
                        if (objCardResponse == null)
                        {
                            _analytics.Track(EnumAnalytics.QRScanPage, "Fail");
                            Common.ShowToast(AppResource.ServiceIsNotAvailable, 2);
                            ReleaseScanner();
                            ChangeToolbar(true);
                            return;
                        }
                        else
                        {
                            if (objCardResponse.Success)
                            {
                                _analytics.Track(EnumAnalytics.QRScanPage, "Success");
                                ChangeToolbar(false);
                                ReleaseScanner();

                                // Scan results can arrive several times before the scanner stops;
                                // the flag makes sure the card is handed over and the page popped
                                // only once.
                                if (!_isPoped)
                                {
                                    (lastPage as ParticipantListPage).OnScanCard(objCardResponse.Card);
                                    Navigation.PopAsync();

                                    _isPoped = true;
                                }
                            }
                            else
                            {
                                _analytics.Track(EnumAnalytics.QRScanPage, "Fail");
                                ReleaseScanner();
                                ChangeToolbar(true);
                                Common.ShowToast(AppResource.InvalidQRCode, 2);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        _analytics.Track(EnumAnalytics.QRScanPage, "Fail");
                        ReleaseScanner();
                        ChangeToolbar(true);
                        Console.WriteLine("Exception in GetParticpantList");
                    }
                    finally
                    {
                        // Always hides the loader, whatever the lookup returned or threw.
                        Common.DisplayLoader(false);
                    }

                }
            });

        }

        ///<summary>
        ///\~english Action to retry scanning when user tap on "Retry" button. 
        ///\~german Aktion zum Wiederholen des Scannens, wenn der Benutzer auf die Schaltfläche "Wiederholen" tippt.
        /// </summary>
        /// <param name="sender">\~english Sender parameter. \~german Absender Parameter.</param>
        /// <param name="e">\~english Event arguments parameter. \~german Ereignisargument-Parameter.</param>
        public void ToolResetEvent(object sender, EventArgs e)
        {
            // Retry only builds a scanner when none exists, so repeated taps never stack views.
            if (_scanner == null)
            {
                CreateScanner();
            }
        }

        ///<summary>
        ///\~english Action to get call when screen is just about to display. 
        ///\~german Aktion zum Abrufen des Anrufs, wenn das Bildschirm-Display im letzten Moment angezeigt wird.
        /// </summary>
        protected override void OnAppearing()
        {
            _analytics.Track(EnumAnalytics.QRScanPage);
            if (App.EventLogManager.IsStartTracingEvents) App.EventLogManager.AddLog(TracingEvent.SCREEN_OPEN, "QRScanPage");
            base.OnAppearing();
            // With no scanner (permission pending or released) the Retry bar is shown.
            if (_scanner == null)
            {
                ChangeToolbar(true);
            }
        }

        ///<summary>
        ///\~english Action to get call when screen is just about to dispose or hide. 
        ///\~german Aktion, um den Anruf zu erhalten, wenn der Bildschirm gerade vorher oder ausgeblendet wird.
        /// </summary>
        protected override void OnDisappearing()
        {
            // Releasing on disappear frees the camera whenever another page covers this one or it
            // is popped.
            ReleaseScanner();
            base.OnDisappearing();
            if (App.EventLogManager.IsStartTracingEvents) App.EventLogManager.AddLog(TracingEvent.SCREEN_CLOSE, "QRScanPage");
        }

        /// <summary>
        /// \~english Method to change Toolbar Visibility.
        /// \~german Methode zum Ändern der Toolbar-Sichtbarkeit.
        /// </summary>
        private void ChangeToolbar(bool isVisible)
        {
            InvalidStack.IsVisible = isVisible;
        }

        /// <summary>
        /// \~english Request the list of permission in dependency. 
        /// \~german Fordern Sie die zulässige Liste an.
        /// </summary>
        private async Task RequestCameraPermission()
        {
            try
            {
                // Permission is only requested when it is not already granted; the rationale alert
                // comes first if the platform asks for one.
                PermissionStatus status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);

                if (status != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera))
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResource.CameraPermission, AppResource.CameraPermissionMsg, AppResource.Ok);
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                    // The request result replaces the status only when the camera entry is
                    // granted; otherwise the earlier status stands.
                    foreach (var item in results)
                    {
                        if (item.Key == Permission.Camera && item.Value == PermissionStatus.Granted)
                        {
                            status = PermissionStatus.Granted;
                        }
                    }
                }

                if (status == PermissionStatus.Granted)
                {
                    CreateScanner();
                }
                else if (status != PermissionStatus.Unknown)
                {
                    // On iOS the user may open the settings page or leave; other platforms just
                    // close this page.
                    if (Device.RuntimePlatform.Equals("iOS"))
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            bool isOkBtnClicked = await DisplayAlert(AppResource.CameraPermission, AppResource.CameraPermissionMsg, AppResource.Settings, AppResource.Later);
                            if (isOkBtnClicked)
                            {
                                CrossPermissions.Current.OpenAppSettings();
                            }
                            else
                            {
                                ReleaseScanner();
                                await Navigation.PopAsync();
                            }
                        });
                    }
                    else
                    {
                        ReleaseScanner();
                        await Navigation.PopAsync();
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// \~english Method to create QR scanner.
        /// \~german Methode zum Erstellen des QR-Scanners.
        /// </summary>
        private void CreateScanner()
        {
            // Any existing scanner is released first so a second view is never added over the old
            // one.
            ReleaseScanner();
            ChangeToolbar(false);
            // Both the release and the creation are queued on the main thread, so they run in that
            // order.
            Device.BeginInvokeOnMainThread(() =>
            {
                _scanner = new ZXingScannerView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    AutomationId = "zxingScannerView",
                    IsScanning = true,
                    IsAnalyzing = true,
                };

                _overlay = new ZXingDefaultOverlay
                {
                    TopText = AppResource.ScanningTop,
                    BottomText = AppResource.ScanningBottom,
                    ShowFlashButton = false
                };

                // The handler is detached in ReleaseScanner; each new scanner gets exactly one
                // subscription.
                _scanner.OnScanResult += Handle_OnScanResult;
                ScanView.Children.Add(_scanner);
                ScanView.Children.Add(_overlay);

            });
        }

        /// <summary>
        /// \~english Method to stop QR scanner.
        /// \~german Methode zum Stoppen des QR-Scanners.
        /// </summary>
        private void ReleaseScanner()
        {
            // Queued on the main thread because it changes the layout's children and may be called
            // from a scan callback.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_scanner != null)
                {
                    _scanner.IsTorchOn = false;
                    _scanner.IsAnalyzing = false;
                    _scanner.IsScanning = false;
                    _scanner.IsVisible = false;
                    _scanner.OnScanResult -= Handle_OnScanResult;
                    ScanView.Children.Remove(_scanner);
                    ScanView.Children.Remove(_overlay);
                    // Clearing the field is what CreateScanner, Retry and OnAppearing check to
                    // know no scanner is active.
                    _scanner = null;
                }
            });
        }
        #endregion Custom Methods
    }
}
