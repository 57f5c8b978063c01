/*
 * Page for changing the password. The button runs the view model's change command, and when the
 * view model replies with "PasswordChange" the three entry fields are emptied. The subscription
 * exists only while the page is visible. The hardware back button swaps in the default home page
 * instead of popping a navigation stack.
 */
using System;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class PasswordChanged : ContentPage
    {
        private readonly ChangePasswordViewModel _oModel;

        public PasswordChanged()
        {
            InitializeComponent();
            _oModel = new ChangePasswordViewModel();
            BindingContext = _oModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // There is no sender filter, so a message from any ChangePasswordViewModel clears
            // these fields, and the bool value is not read.
            MessagingCenter.Subscribe<ChangePasswordViewModel, bool>(this, "PasswordChange", PasswordChange);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<ChangePasswordViewModel, bool>(this, "PasswordChange");
        }

        /// <summary>
        /// Back goes to the default home page, as on the other pages the side menu opens.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                (Application.Current as App).ChangePage(Common.GetDefaultHomePage());
            });
            // Returning true stops the default back handling; the page switch runs on a later
            // main-thread turn.
            return true;
        }

        private void ButtonChangePassword_OnClicked(object sender, EventArgs e)
        {
            _oModel.ChangePasswordCommand.Execute(null);
        }

        /// <summary>
        /// The password was saved, so the fields are cleared.
        /// </summary>
        private void PasswordChange(ChangePasswordViewModel model, bool isChanged)
        {
            EntryCurrentPassword.Text = string.Empty;
            EntryNewPassword.Text = string.Empty;
            EntryConfirmPassword.Text = string.Empty;
        }
    }
}
