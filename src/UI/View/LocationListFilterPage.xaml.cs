/*
 * Lets the user choose which stored locations are shown. OnAppearing loads the "LOCATIONS"
 * application property as a JSON list and binds it to the list view. Taps flip an item's IsShow
 * flag, and Reset marks every item as shown. OnDisappearing writes the edited list back to the
 * same property.
 */
using Newtonsoft.Json;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Locations;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class LocationListFilterPage : ContentPage
    {
        /// <summary>
        /// Stays null until OnAppearing runs, so Reset does nothing before then.
        /// </summary>
        List<LocationDetails> _locations = null;

        public LocationListFilterPage()
            : base()
        {
            InitializeComponent();
        }

        public void Reset(object sender, EventArgs e)
        {
            _locations?.ForEach(l => l.IsShow = true);
        }

        public void ListLocation_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item is LocationDetails details)
            {
                // The tapped item is an element of _locations, so the change is included in the
                // save on disappearing.
                details.IsShow = !details.IsShow;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            _locations = JsonConvert.DeserializeObject<List<LocationDetails>>(Convert.ToString(Properties.GetApplicationProperty("LOCATIONS", false)));
            if (_locations != null && _locations.Count > 0)
            {
                listLocations.ItemsSource = _locations;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // A null or empty list is never written, so it cannot overwrite the stored value.
            if (_locations != null && _locations.Count > 0)
            {
                Properties.SetApplicationProperty("LOCATIONS", JsonConvert.SerializeObject(_locations), false);
            }
        }
    }
}
