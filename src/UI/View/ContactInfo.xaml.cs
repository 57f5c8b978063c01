/*
 * Turns the phone and email labels of this layout into tap targets. Each kind of label shares one
 * recognizer, and each handler takes the tapped label from the sender and opens its text on the
 * device as a tel: or mailto: URI.
 */
using System;
using BELLERA.BRIRITRO.TaskFlow.UI.View;
using Xamarin.Forms;
using BELLERA.BRIRITRO.TaskFlow.Core;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class ContactInfo : StackLayout
    {
        public ContactInfo()
        {
            InitializeComponent();

            var tgrPhone = new TapGestureRecognizer();
            tgrPhone.Tapped += DialNumber;
            LblPhone1.GestureRecognizers.Add(tgrPhone);
            LblPhone2.GestureRecognizers.Add(tgrPhone);
            LblPhone3.GestureRecognizers.Add(tgrPhone);

            var tgrEmail = new TapGestureRecognizer();
            tgrEmail.Tapped += SendEmail;
            LblEmail1.GestureRecognizers.Add(tgrEmail);
            LblEmail2.GestureRecognizers.Add(tgrEmail);
        }

        private void DialNumber(object sender, EventArgs eventArgs)
        {
            Label lbl = (sender as Label);
            // Spaces are removed first, so "600 11 22" becomes tel:6001122.
            Device.OpenUri(new Uri("tel:" + lbl.Text.Replace(" ", string.Empty)));
        }

        private void SendEmail(object sender, EventArgs e)
        {
            Label lbl = (sender as Label);
            Device.OpenUri(new Uri("mailto:" + lbl.Text));
        }
    }
}
