/*
 * Shows an update offer and, when accepted, downloads and installs a new APK. BtnUpdateNow_Clicked
 * pulls a metadata URL and token out of the stored download string, fetches the release JSON, then
 * starts an unawaited file download into a taskflow folder under Downloads. ProgessChanged writes
 * the percentage onto the button, and Extract hands ApkName, set before the download begins, to
 * the install service. Any failure goes through DownloadFailed, which re-enables the controls so
 * the user can retry or close.
 */
using Rg.Plugins.Popup.Services;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Update;
using System;
using System.ComponentModel;
using System.Net;
using System.IO;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    // ReSharper disable once RedundantExtendsListEntry
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpUpdate : PopupPage
    {
        public string ApkName = string.Empty;

        private readonly FireStoreDocument _fireStoreData;

        public PopUpUpdate(FireStoreDocument fireStoreDocument)
        {
            InitializeComponent();

            // The version shown in the message comes from the SERVICEVERSION application property,
            // not from the passed document.
            var fireStoreData = Convert.ToString(Properties.GetApplicationProperty("SERVICEVERSION", true));
            lblNewUpdate.Text = string.Format(AppResource.NewUpdateText, fireStoreData);
            lblSkip.Text = AppResource.Skip;
            lblNew.Text = AppResource.NewUpdateAvailable;
            btnUpdateNow.Text = AppResource.Update;
            btnUpdateLater.Text = AppResource.UpdateLater;
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += TapGestrureRecognizer_Tapped;
            lblSkip.GestureRecognizers.Add(tapGestureRecognizer);

            _fireStoreData = fireStoreDocument;

            btnUpdateNow.IsEnabled = true;
            btnUpdateLater.IsEnabled = true;
            lblSkip.IsEnabled = true;
        }
        private async void TapGestrureRecognizer_Tapped(object sender, EventArgs e)
        {
            await PopupNavigation.PopAsync(true);
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.PopAsync(true);
        }

        private async void BtnUpdateNow_Clicked(object sender, EventArgs e)
        {
            // All three controls are disabled first so another tap cannot start a second download
            // or close the popup while one is running.
            btnUpdateNow.IsEnabled = false;
            btnUpdateLater.IsEnabled = false;
            lblSkip.IsEnabled = false;
            btnUpdateNow.BackgroundColor = Color.White;
            btnUpdateNow.Text = AppResource.Downloading;
            var dirPath = System.IO.Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).ToString(), "taskflow");
            // The name is built from the current time down to the second, so each attempt writes a
            // new file, and Extract later installs by this same name.
            ApkName = "update_" + DateTime.Now.ToString("dd_MM_yyyy_hh_mm_ss") + ".apk";
            if (!Directory.Exists(dirPath.ToString()))
            {
                Directory.CreateDirectory(dirPath.ToString());
            }

            WebClient webClient = new WebClient();

            // The string is split on double quotes, so the odd indices hold the quoted parts: for
            // a text shaped like a "U" -H "a" -H "X-API-Token: T", index 1 is U and index 5 is
            // X-API-Token: T.
            var strArr = _fireStoreData.Downloadurl.Split('"');

            var url = strArr[1];

            var httpToken = strArr[5].Replace("X-API-Token:", string.Empty).Trim();

            webClient.Headers.Add("accept", "application/json");
            webClient.Headers.Add("X-API-Token", httpToken);

            try
            {
                // A WebException during this metadata request is caught below, which resets the
                // popup.
                var responseContent = await webClient.DownloadStringTaskAsync(url);

                var obj = JsonConvert.DeserializeObject<AppCenterResponse>(responseContent);
                var downloadUrl = new Uri(obj.Download_url);

                // A fresh client gets the handlers attached before DownloadFileAsync starts, so no
                // progress or completion event is missed. Errors from this unawaited call reach
                // Extract through e.Error rather than the catch.
                webClient = new WebClient();
                webClient.DownloadProgressChanged += ProgessChanged;
                webClient.DownloadFileCompleted += Extract;
                webClient.DownloadFileAsync(downloadUrl, dirPath + "/" + ApkName);
            }
            catch (WebException)
            {
                DownloadFailed();
            }
        }

        /// <summary>
        /// The release could not be fetched: the offer is shown again, ready for another try.
        /// </summary>
        private void DownloadFailed()
        {
            btnUpdateNow.IsEnabled = true;
            btnUpdateLater.IsEnabled = true;
            lblSkip.IsEnabled = true;
            btnUpdateNow.BackgroundColor = Color.FromHex("#1096D9");
            btnUpdateNow.Text = AppResource.Update;
            Common.ShowToast(AppResource.ServiceIsNotAvailable, 2);
        }

        private void ProgessChanged(Object s, DownloadProgressChangedEventArgs e)
        {
            btnUpdateNow.Text = AppResource.Downloading + "(" + e.ProgressPercentage + "%)";
        }

        private void Extract(Object s, AsyncCompletedEventArgs e)
        {
            // An error or a cancelled download leads to DownloadFailed instead of installing a
            // missing or partial file.
            if (e.Error != null || e.Cancelled)
            {
                DownloadFailed();
                return;
            }
            btnUpdateNow.Text = AppResource.Installing;
            DependencyService.Get<IFireStoreRepository<FireStoreDocument>>().Install(ApkName);
        }
    }
}
