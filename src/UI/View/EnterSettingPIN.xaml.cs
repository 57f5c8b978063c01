/*
 * Popup that asks for a PIN and opens the settings page only when the entry matches the stored
 * setting PIN; tapping the tap-gesture area or pressing Cancel just closes it.
 */
using System;

using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EnterSettingPIN : Rg.Plugins.Popup.Pages.PopupPage {
		public EnterSettingPIN() {
			InitializeComponent();
			// Focus goes to the PIN field once the controls from InitializeComponent exist.
			entryPIN.Focus();
		}

		private async void TapGestrureRecognizer_Tapped(object sender, EventArgs e) {
			await PopupNavigation.PopAsync();
		}

		private async void BtnCancel_Clicked(object sender, EventArgs e) {
			await PopupNavigation.PopAsync();
		}

		void BtnOk_Clicked(object sender, EventArgs e) {
			// The stored PIN is converted to a string so it can be compared directly with the
			// entry text.
			string stSettingPin = Convert.ToString(BELLERA.BRIRITRO.TaskFlow.Core.Properties.GetApplicationProperty("SETTINGPIN", true));

			if (entryPIN.Text == stSettingPin) {
				((App)App.Current).DisplaySettinsPage();
				PopupNavigation.PopAsync();
			} else {
				// Null text, as before any input, shows no toast; any other mismatch shows the
				// incorrect-PIN toast and leaves the popup open.
				if (entryPIN.Text != null) {
					BELLERA.BRIRITRO.TaskFlow.Core.Common.ShowToast(AppResource.IncorrectPIN, 2);
				}
			}
		}

		private void EntryPIN_OnCompleted(object sender, EventArgs e) {
			// Completing the entry only moves focus to OK; it does not check the PIN.
			btnOk.Focus();
		}
	}
}
