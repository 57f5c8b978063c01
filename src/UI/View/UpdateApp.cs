/*
 * Shows a page offering a newer app release, then downloads and installs it on request. The
 * constructor fills the labels from app resources and the given FireStoreDocument, whose
 * Downloadurl the click handler later parses for a metadata URL and token. A click fetches JSON
 * metadata, then starts a file download into a taskflow folder under the public Downloads
 * directory. Progress updates the button text, and the completion handler either restores the
 * button through DownloadFailed or installs the file named by ApkName, which both handlers share.
 */
using Android.OS;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Animations;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Update;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateApp : ContentPage
    {
        /// <summary>
        /// Set by the click handler and read by Extract when the download finishes, so it must not
        /// change in between; the disabled button keeps a second click from replacing it.
        /// </summary>
        public string ApkName = string.Empty;
        private readonly FireStoreDocument _fireStoreData;
        public UpdateApp(FireStoreDocument fireStoreDocument)
        {
            InitializeComponent();
            // Hides only the navigation bar's back button, so the toolbar offers no way off this
            // page.
            NavigationPage.SetHasBackButton(this, false);
            imageMain.Source = "logo.png";
            string serviceVersion = Convert
              .ToString(Properties.
              GetApplicationProperty("SERVICEVERSION", true));
            labelCopyRights.Text = string.Format(AppResource.Copyright, DateTime.Now.Year);
            labelText.Text = string.Format(AppResource.UpdateText, serviceVersion);
            labelUpdateNow.Text = AppResource.UpdateNow + "!";
            labelVersion.Text = fireStoreDocument.Version_name;
            _fireStoreData = fireStoreDocument;
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += TapGestrureRecognizer_Tapped;
            labelLink.GestureRecognizers.Add(tapGestureRecognizer);
        }
        private void TapGestrureRecognizer_Tapped(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("https://www.vendor.example/"));
        }
        private async void BtnUpdateNowOnClicked(object sender, EventArgs eventArgs)
        {
            // Disabling comes first so no second download can start; only DownloadFailed enables
            // the button again.
            btnUpdateNow.IsEnabled = false;
            btnUpdateNow.BackgroundColor = Color.White;
            btnUpdateNow.Text = AppResource.Downloading;
            var path = Path.Combine(Android.OS.Environment
                .GetExternalStoragePublicDirectory
                (Android.OS.Environment.DirectoryDownloads).ToString(), "taskflow");
            ApkName = "update_" + DateTime.Now.ToString("dd_MM_yyyy_hh_mm_ss") + ".apk";
            if (!Directory.Exists(path.ToString()))
            {
                Directory.CreateDirectory(path.ToString());
            }
            WebClient webClient = new System.Net.WebClient();
            // Splitting on double quotes puts the first quoted segment at index 1 and the third at
            // index 5, e.g. a "URL" "accept: ..." "X-API-Token: abc" layout gives the URL and the
            // token "abc". Fewer than three quoted segments throws here, outside the try.
            var data = _fireStoreData.Downloadurl.Split('"');
            var url = data[1];
            var token = data[5].Replace("X-API-Token:", string.Empty).Trim();
            webClient.Headers.Add("accept", "application/json");
            webClient.Headers.Add("X-API-Token", token);
            try
            {
                var appCenterReponse = await webClient.DownloadStringTaskAsync(url);
                var obj = JsonConvert.DeserializeObject<AppCenterResponse>(appCenterReponse);
                var downloadUrl = new Uri(obj.Download_url);
                webClient = new System.Net.WebClient();
                webClient.DownloadProgressChanged += ProgessChanged;
                webClient.DownloadFileCompleted += Extract;
                // DownloadFileAsync returns at once, so file download errors reach Extract through
                // AsyncCompletedEventArgs, not the catch below.
                webClient.DownloadFileAsync(downloadUrl, path + "/" + ApkName);
            }
            catch (WebException)
            {
                DownloadFailed();
            }
        }
        /// <summary>
        /// The release could not be fetched: the button is offered again, ready for another try.
        /// </summary>
        private void DownloadFailed()
        {
            btnUpdateNow.IsEnabled = true;
            btnUpdateNow.ClearValue(BackgroundColorProperty);
            btnUpdateNow.Text = AppResource.UpdateNow;
            Common.ShowToast(AppResource.ServiceIsNotAvailable, 2);
        }
        private void ProgessChanged(object s, DownloadProgressChangedEventArgs e)
        {
            // e.g. 512 of 2048 bytes received gives ProgressPercentage 25 and the text
            // "Downloading(25%)".
            btnUpdateNow.Text = AppResource.Downloading + "(" + e.ProgressPercentage.ToString() + "%)";
        }
        private void Extract(object s, AsyncCompletedEventArgs e)
        {
            // An error or a cancellation resets the button instead of passing a partial file to
            // the installer.
            if (e.Error != null || e.Cancelled)
            {
                DownloadFailed();
                return;
            }
            btnUpdateNow.Text = AppResource.Installing;
            // Only the file name is passed, so the installer must resolve it against the same
            // taskflow download folder.
            DependencyService.Get<IFireStoreRepository<FireStoreDocument>>().Install(ApkName);
        }
    }
}
