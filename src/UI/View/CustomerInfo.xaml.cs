/*
 * Wires the three phone labels and two email labels of this customer layout to two shared tap
 * recognizers. A tap passes the label as the sender to the matching handler. That handler opens
 * the label's text on the device: phone text goes under tel: with spaces removed, and email text
 * goes under mailto: unchanged.
 */
using System;
using BELLERA.BRIRITRO.TaskFlow.UI.View;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class CustomerInfo : StackLayout
    {
        public CustomerInfo()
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
            Device.OpenUri(new Uri("tel:" + lbl.Text.Replace(" ", string.Empty)));
        }

        private void SendEmail(object sender, EventArgs e)
        {
            Label lbl = (sender as Label);
            Device.OpenUri(new Uri("mailto:" + lbl.Text));
        }
    }
}
