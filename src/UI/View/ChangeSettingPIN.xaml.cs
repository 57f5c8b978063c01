/*
 * Popup page for setting or replacing a PIN kept as the application property SETTINGPIN. The
 * constructor titles the page as new or change depending on whether a PIN is stored. The change
 * button saves the PIN only when both entries are non-empty and equal, also records
 * ISSETTINGPINCHANGEDBYUSER, shows the settings page through App and closes the popup. Finishing
 * each entry moves focus forward, and cancel or a tap closes without saving.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using BELLERA.BRIRITRO.TaskFlow.Core;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeSettingPIN : Rg.Plugins.Popup.Pages.PopupPage
    {
        public ChangeSettingPIN()
        {
            InitializeComponent();
            entryPIN.Focus();
            // Convert.ToString turns a missing (null) property into an empty string, so a PIN that
            // was never stored selects the NewPIN header.
            var savedPIN = Convert.ToString(Properties.GetApplicationProperty("SETTINGPIN", true));
            if (string.IsNullOrEmpty(savedPIN))
            {
                lblHeader.Text = AppResource.NewPIN;
            }
            else
            {
                lblHeader.Text = AppResource.ChangePIN;
            }
        }

        private async void TapGestrureRecognizer_Tapped(object sender, EventArgs e)
        {
            await PopupNavigation.PopAsync(true);
        }

        private async void BtnCancel_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.PopAsync(true);
        }

        private void BtnChangePIN_Clicked(object sender, EventArgs e)
        {
            // Empty input is ignored silently, with no message, and the popup stays open.
            if (string.IsNullOrEmpty(entryPIN.Text) || string.IsNullOrEmpty(entryConfirmPIN.Text))
            {
                return;
            }
            var savedPIN = Convert.ToString(Properties.GetApplicationProperty("SETTINGPIN", true));
            if (entryPIN.Text == entryConfirmPIN.Text)
            {
                Properties.SetApplicationProperty("SETTINGPIN", entryPIN.Text, true);
                Properties.SetApplicationProperty("ISSETTINGPINCHANGEDBYUSER", true, true);
                var app = (App)App.Current;
                app.DisplaySettinsPage();
                PopupNavigation.PopAsync(true);
            }
            else
            {
                // Entries that differ keep the popup open so the user can type them again.
                Core.Common.ShowToast(AppResource.BothPINshouldbesame, ToastPosition.Bottom);
            }
        }

        private void EntryPIN_OnCompleted(object sender, EventArgs e)
        {
            entryConfirmPIN.Focus();
        }

        private void EntryConfirmPIN_OnCompleted(object sender, EventArgs e)
        {
            btnChangePIN.Focus();
        }
    }
}
