/*
 * Shows a help tour of five screenshots picked by the stored app language, and logs analytics and
 * screen trace events. OnAppearing tracks the page, logs an open event when tracing is on, then
 * loads the images. OnDisappearing logs the close event. The back button and the on-page button
 * both leave the page.
 */
using System;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class HelpPage : CustomHelpPage
    {
        private readonly IAnalyticsService _analytics;

        public HelpPage()
        {
            InitializeComponent();
            _analytics = DependencyService.Get<IAnalyticsService>();
            Common.DisplayLoader(false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _analytics.Track(EnumAnalytics.AppTourPage);
            
            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_OPEN, "AppTourPage");

            SetImages();
        }

        protected override bool OnBackButtonPressed()
        {
            // More than one entry means a page lies beneath to return to; otherwise the root is
            // replaced with the default home page.
            if (Navigation.NavigationStack.Count > 1)
                Navigation.PopAsync();
            else
                ((App) Application.Current).ChangePage(Common.GetDefaultHomePage());
            // Returning true marks the back press as handled, so the platform does not apply its
            // own back behaviour.
            return true;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // A square size (width equal to height) counts as portrait.
            if (width > height)
                Console.WriteLine("Landscape");
            else
                Console.WriteLine("Portrait");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(TracingEvent.SCREEN_CLOSE, "HelpPage");
        }

        private void SetImages()
        {
            var strLanguage = string.Empty;
            // Parsing ignores case, so a stored "french" yields French. An empty or unmatched
            // value makes Enum.Parse throw.
            var language = (Language)Enum.Parse(typeof(Language), Convert.ToString(Properties.GetApplicationProperty("LANGUAGE", false)), true);

            // Any language without a case here leaves the prefix empty, giving names like
            // "_screen_1.jpg".
            switch (language)
            {
                case Core.Language.English:
                    {
                        strLanguage = "en";
                    }
                    break;
                case Core.Language.Dutch:
                    {
                        strLanguage = "nl";
                    }
                    break;
                case Core.Language.French:
                    {
                        strLanguage = "fr";
                    }
                    break;
                case Core.Language.German:
                    {
                        strLanguage = "de";
                    }
                    break;
            }

            // For Dutch this gives "nl_screen_1.jpg"; the string converts to a file image source.
            imageHelp1.Source = $"{strLanguage}_screen_1.jpg";
            imageHelp2.Source = $"{strLanguage}_screen_2.jpg";
            imageHelp3.Source = $"{strLanguage}_screen_3.jpg";
            imageHelp4.Source = $"{strLanguage}_screen_4.jpg";
            imageHelp5.Source = $"{strLanguage}_screen_5.jpg";
        }

        private void Button_OnClicked(object sender, EventArgs e)
        {
            ((App) Application.Current).ChangePage(Common.GetDefaultHomePage());
        }
    }
}
