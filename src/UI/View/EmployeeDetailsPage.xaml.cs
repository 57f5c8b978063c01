/*
 * A modal page that shows one employee's name, organisation, up to three phone numbers and up to
 * two email addresses, hiding each section that has no data. Tapping a phone or email label opens
 * a tel: or mailto: link built from that label's text. The close icon pops the modal.
 */
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using System;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class EmployeeDetailsPage : ContentPage
    {
        public EmployeeDetailsPage(Employees employees)
        {
            InitializeComponent();
            LblTitle.Text = employees.FullName;
            // Without an organisation the whole row is hidden and its value label is never set.
            if (employees.Organisation != null)
            {
                LblOrganizationValue.Text = employees.Organisation.FullName;
            }
            else
            {
                LayOrganization.IsVisible = false;
            }

            // Within the phone section, each label is shown only when the employee's matching flag
            // says that number exists.
            if (employees.HasPhoneNumber)
            {
                LayPhone.IsVisible = true;
                LblPhone1.IsVisible = employees.HasAtleastOnePhoneNumber;
                LblPhone2.IsVisible = employees.HasAtleastTwoPhoneNumber;
                LblPhone3.IsVisible = employees.HasAtleastThreePhoneNumber;

                LblPhone1.Text = employees.PhoneNumber1;
                LblPhone2.Text = employees.PhoneNumber2;
                LblPhone3.Text = employees.PhoneNumber3;
            }
            else
            {
                LayPhone.IsVisible = false;
            }

            // The email section is hidden only when both addresses are null or empty; otherwise
            // each label shows only when its own address is present.
            if (string.IsNullOrEmpty(employees.Email) && string.IsNullOrEmpty(employees.Email2))
            {
                LayEmail.IsVisible = false;
            }
            else
            {
                LayEmail.IsVisible = true;
                LblEmail1.IsVisible = !string.IsNullOrEmpty(employees.Email);
                LblEmail2.IsVisible = !string.IsNullOrEmpty(employees.Email2);

                LblEmail1.Text = employees.Email;
                LblEmail2.Text = employees.Email2;
            }

            TapGestureRecognizer tgrClick = new TapGestureRecognizer();
            tgrClick.Tapped += TgrOnCloseClick;
            imgClose.GestureRecognizers.Add(tgrClick);

            // One recognizer is shared by all three phone labels; the handler tells them apart by
            // the sender label.
            TapGestureRecognizer tgrDialNumber = new TapGestureRecognizer();
            tgrDialNumber.Tapped += DialNumber;
            LblPhone1.GestureRecognizers.Add(tgrDialNumber);
            LblPhone2.GestureRecognizers.Add(tgrDialNumber);
            LblPhone3.GestureRecognizers.Add(tgrDialNumber);

            // One recognizer also serves both email labels, for the same reason.
            TapGestureRecognizer tgrEmail = new TapGestureRecognizer();
            tgrEmail.Tapped += SendEmail;
            LblEmail1.GestureRecognizers.Add(tgrEmail);
            LblEmail2.GestureRecognizers.Add(tgrEmail);
        }

        /// <summary>
        /// Builds the mailto link from the tapped label's text.
        /// </summary>
        private void SendEmail(object sender, EventArgs e)
        {
            Label lblEmail = sender as Label;
            Device.OpenUri(new Uri("mailto:" + lblEmail.Text));
        }

        /// <summary>
        /// On close event handle to pop model
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void TgrOnCloseClick(object sender, EventArgs e)
        {
            // PopModalAsync expects this page to have been pushed modally.
            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// To dial number 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void DialNumber(object sender, EventArgs eventArgs)
        {
            // Spaces are removed so the tel link holds one unbroken number, e.g. "12 34" becomes
            // "tel:1234".
            Label lblEmail = sender as Label;
            Device.OpenUri(new Uri("tel:" + lblEmail.Text.Replace(" ", string.Empty)));
        }
    }
}
