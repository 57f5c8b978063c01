/*
 * A list cell that shows one Place with a checkbox image that toggles its IsShow flag. The image's
 * StyleId holds the place id and the current state. The tap handler reads that string, flips the
 * image, the StyleId and the bound Place, and then publishes the new StyleId as an UpdateStatus
 * message.
 */
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Infrastructure;
using System;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class PlaceFastCell : ViewCell
    {
        private Place _placeDetails;
        private TapGestureRecognizer _tgr = new TapGestureRecognizer();

        public PlaceFastCell()
        {
            InitializeComponent();
            _tgr.Tapped += Tgr_Tapped;
            gridPlaceMain.GestureRecognizers.Add(_tgr);
        }

        protected override void OnBindingContextChanged()
        {
            // A null context keeps the previous Place and the values already displayed.
            if (BindingContext != null) _placeDetails = BindingContext as Place;
            if (_placeDetails != null)
            {
                gridPlaceMain.StyleId = _placeDetails.Id;
                if (!string.IsNullOrEmpty(_placeDetails.Description))
                {
                    placeName.Text = _placeDetails.Name + " - " + _placeDetails.Description;
                }
                else
                {
                    placeName.Text = _placeDetails.Name;
                }

                // Example: Id "P7" shown gives "P7|1", and hidden gives "P7|0".
                imgPlaceSelected.StyleId = _placeDetails.Id + "|" + ((_placeDetails.IsShow) ? 1 : 0);
                if (_placeDetails.IsShow)
                {
                    imgPlaceSelected.Source = "icn_checked.png";
                }
                else
                {
                    imgPlaceSelected.Source = "icn_unchecked.png";
                }
            }
        }

        private void Tgr_Tapped(object sender, EventArgs e)
        {
            // The checkbox is reached as the grid's third child, so the order of children in the
            // markup matters.
            Image imgPlace = ((sender as Grid).Children[2] as Image);
            string placeId = imgPlace.StyleId.Split('|')[0];
            if (imgPlace.StyleId.Split('|')[1] == Convert.ToString((int)Core.Number.One))
            {
                imgPlace.Source = "icn_unchecked.png";
                imgPlace.StyleId = placeId + "|" + Convert.ToString((int)Core.Number.Zero);
                _placeDetails.IsShow = false;
            }
            else
            {
                imgPlace.Source = "icn_checked.png";
                imgPlace.StyleId = placeId + "|" + Convert.ToString((int)Core.Number.One);
                _placeDetails.IsShow = true;
            }
            // Listeners receive the "id|state" string and can split it the same way.
            MessagingCenter.Send(this, "UpdateStatus", imgPlace.StyleId);
        }
    }
}
