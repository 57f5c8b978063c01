using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using System;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class AboutUsPage : ContentPage
    {
        /// <summary>
        /// Resolved in the constructor, before OnAppearing uses it.
        /// </summary>
        IAnalyticsService _analytics;

        public AboutUsPage()
        {
            InitializeComponent();

            imageMain.Source = "logo.png";
            _analytics = DependencyService.Get<IAnalyticsService>();

            imageFb.Source = "icn_social_facebook.png";
            imageTw.Source = "icn_social_twitter.png";
            imageIn.Source = "icn_social_linkedin.png";

            // One recognizer serves all five views, and the handler tells them apart by the
            // sender's StyleId, which must match the switch cases.
            var TgRecognizer = new TapGestureRecognizer();
            TgRecognizer.Tapped += TgRecognizer_Tapped;
            imageFb.GestureRecognizers.Add(TgRecognizer);
            imageTw.GestureRecognizers.Add(TgRecognizer);
            imageIn.GestureRecognizers.Add(TgRecognizer);
            help.GestureRecognizers.Add(TgRecognizer);
            contact.GestureRecognizers.Add(TgRecognizer);
            // The year comes from the device clock when the page is built.
            labelCopyright.Text = "Copyright © " + DateTime.Now.Year + " Pelnorex";
            labelVersion.Text = AppResource.Version + " " + Common.GetVersionNumber() + " " + Constant.BUILD_NUMBER;
        }

        /// <summary>
        /// Returning true consumes the back press. The page is replaced with the default home page
        /// on the main thread instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                (Application.Current as App).ChangePage(Common.GetDefaultHomePage());
            });

            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _analytics.Track(EnumAnalytics.AboutUsPage);

            if (App.EventLogManager.IsStartTracingEvents) App.EventLogManager.AddLog(TracingEvent.SCREEN_OPEN, $"AboutUsPage");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (App.EventLogManager.IsStartTracingEvents) App.EventLogManager.AddLog(TracingEvent.SCREEN_CLOSE, $"AboutUsPage");
        }

        private void TgRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Only an exact Image type takes the first branch. Any other sender is cast to
                // StackLayout, and if that cast yields null, reading StyleId throws into the catch
                // below, which logs it.
                var eventType = typeof(Image) == sender.GetType() ? (sender as Image).StyleId : (sender as StackLayout).StyleId;

                // "fb", "tw", "in" and "contact" open external pages, and "help" opens the in-app
                // help page. Unknown ids reach default and do nothing.
                switch (eventType)
                {
                    case "fb":
                        Device.OpenUri(new Uri("https://www.facebook.com/pelnorex/"));
                        break;
                    case "tw":
                        Device.OpenUri(new Uri("https://twitter.com/PelnorexGroup"));
                        break;
                    case "in":
                        Device.OpenUri(new Uri("https://www.linkedin.com/company/pelnorex-electronic-gmbh/"));
                        break;
                    case "help":
                        (Application.Current as App).DisplayHelpPage();
                        break;
                    case "contact":
                        Device.OpenUri(new Uri("https://www.pelnorex.com/support/"));
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Error in Open social media link : ", ex);
            }
        }
    }
}
