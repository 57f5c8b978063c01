/*
 * A settings screen for choosing a currency and a number separator, each picked by tapping one row
 * of a group. OnAppearing loads the saved choices and checks their icons. A tap clears the current
 * choice's icon, checks the tapped row's icon and records the new choice in the matching field.
 * ButtonApply_OnClicked saves the two fields, each as the name of its parsed enum value, and
 * leaves the page.
 */
using BELLERA.BRIRITRO.TaskFlow.Core;
using System;
using Xamarin.Forms;
using static System.Enum;
using static BELLERA.BRIRITRO.TaskFlow.Core.Properties;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
	public partial class CurrenyPage : ContentPage
    {
        /// <summary>
        /// Holds the currency selected on screen, as one of the literals handled by SetCurrency; it
        /// is saved only when Apply is pressed.
        /// </summary>
        private string _currency = "NONE";
        /// <summary>
        /// Holds the separator selected on screen, as one of the literals handled by SetSeparator.
        /// </summary>
        private string _separator = "DOT";

        public CurrenyPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Convert.ToString returns an empty string for a null object, so a missing property
            // also falls through to the default.
            _currency = Convert.ToString(GetApplicationProperty("CURRENCY"));
            if (string.IsNullOrEmpty(_currency))
                _currency = "NONE";


            _separator = Convert.ToString(GetApplicationProperty("Separator"));
            if (string.IsNullOrEmpty(_separator))
                _separator = "DOT";

            // Only the saved choices are checked here; every other icon keeps whatever state the
            // page markup gives it.
            SetCurrency(_currency, true);
            SetSeparator(_separator, true);
        }

        private void ButtonApply_OnClicked(object sender, EventArgs e)
        {
            // Enum.Parse ignores case here and throws ArgumentException if the stored text names
            // no Currency member, so the saved value is always a member name.
            var parsedCurrency = (Currency) Parse(typeof(Currency), _currency, true);
            SetApplicationProperty("CURRENCY", parsedCurrency.ToString());

            var parsedSeparator = (Separator)Parse(typeof(Separator), _separator, true);
            SetApplicationProperty("Separator", parsedSeparator.ToString());

            // The navigation task is not awaited, so the handler returns before the page has
            // finished popping.
            Navigation.PopAsync();
        }

        private void SeparatorTapEvent(object sender, EventArgs e)
        {
            // Clears the old choice first, so at most one separator icon is checked after a tap.
            SetSeparator(_separator, false);
            if (sender is StackLayout mystack)
            {
                // The row is identified by the StyleId of the tapped StackLayout, which must match
                // one of these literals exactly.
                string styleId = mystack.StyleId;
                if (styleId.Equals("layoutDot"))
                {
                    SetSeparator("DOT", true);
                    _separator = "DOT";
                }
                else if (styleId.Equals("layoutComma"))
                {
                    SetSeparator("COMMA", true);
                    _separator = "COMMA";
                }
                else if (styleId.Equals("layoutSepNone"))
                {
                    SetSeparator("None", true);
                    _separator = "None";
                }
            }
        }

        private void CurrencyTapEvent(object sender, EventArgs e)
        {
            // Unchecks the current currency before checking the tapped one, so one currency icon
            // stays checked.
            SetCurrency(_currency, false);
            if (sender is StackLayout mystack)
            {
                string styleId = mystack.StyleId;
                if (styleId.Equals("layoutGBP"))
                {
                    SetCurrency("GBP", true);
                    _currency = "GBP";
                }
                else if (styleId.Equals("layoutUSD"))
                {
                    SetCurrency("USD", true);
                    _currency = "USD";
                }
                else if (styleId.Equals("layoutEuro"))
                {
                    SetCurrency("EURO", true);
                    _currency = "EURO";
                }
                else if (styleId.Equals("layoutNone"))
                {
                    SetCurrency("NONE", true);
                    _currency = "NONE";

                }
            }
        }

        /// <summary>
        /// Shows a checked or unchecked icon for the named separator and stores "one" or "zero" in
        /// that image's StyleId to record its state.
        /// </summary>
        private void SetSeparator(string item, bool isChecked)
        {
            string imageName;
            string selectedCount;
            if (isChecked)
            {
                imageName = "icn_checked.png";
                selectedCount = Number.One.GetDescription();
            }
            else
            {
                imageName = "icn_unchecked.png";
                selectedCount = Number.Zero.GetDescription();
            }

            // Matching is case-sensitive; an unknown name falls to the default branch and changes
            // no image.
            switch (item)
            {
                case "DOT":
                    imageDot.Source = imageName;
                    imageDot.StyleId = selectedCount;
                    break;
                case "COMMA":
                    imageComma.Source = imageName;
                    imageComma.StyleId = selectedCount;
                    break;
                case "None":
                    imageSepNone.Source = imageName;
                    imageSepNone.StyleId = selectedCount;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Works like SetSeparator, but for the currency images.
        /// </summary>
        private void SetCurrency(string item, bool isChecked)
        {
            string imageName;
            string selectedCount;

            if (isChecked)
            {
                imageName = "icn_checked.png";
                selectedCount = Number.One.GetDescription();
            }
            else
            {
                imageName = "icn_unchecked.png";
                selectedCount = Number.Zero.GetDescription();
            }
            switch (item)
            {
                case "EURO":
                    imageEuro.Source = imageName;
                    imageEuro.StyleId = selectedCount;
                    break;
                case "GBP":
                    imageGBP.Source = imageName;
                    imageGBP.StyleId = selectedCount;
                    break;
                case "USD":
                    imageUSD.Source = imageName;
                    imageUSD.StyleId = selectedCount;
                    break;
                case "NONE":
                    imageNone.Source = imageName;
                    imageNone.StyleId = selectedCount;
                    break;
                // Any unrecognised currency name updates the NONE image, so a bad stored value
                // shows as no currency.
                default:
                    imageNone.Source = imageName;
                    imageNone.StyleId = selectedCount;
                    break;
            }
        }
    }
}
