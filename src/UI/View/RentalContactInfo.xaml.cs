/*
 * Contact block whose three phone labels open the dialer when tapped. One tap recognizer is shared
 * by all three labels, and its handler takes the number from whichever label raised the tap.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class RentalContactInfo : StackLayout
    {
        public RentalContactInfo()
        {
            // Must run first, because it creates the LblPhone labels used below.
            InitializeComponent();

            // A single recognizer is enough, since the sender identifies the tapped label.
            TapGestureRecognizer tapRecognizer = new TapGestureRecognizer();
            tapRecognizer.Tapped += DialNumber;

            LblPhone1.GestureRecognizers.Add(tapRecognizer);
            LblPhone2.GestureRecognizers.Add(tapRecognizer);
            LblPhone3.GestureRecognizers.Add(tapRecognizer);

        }

        private void DialNumber(object sender, EventArgs eventArgs)
        {
            // phone number click action
            var lblObj = (sender as Label);
            // Spaces are removed before building the URI, so "0123 456" becomes "tel:0123456".
            Device.OpenUri(new Uri("tel:" + lblObj.Text.Replace(" ", String.Empty)));
        }
    }
}
