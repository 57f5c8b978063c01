/*
 * Extends SearchBar with the same four bindable properties as EntryExt: a custom font name, two
 * boolean flags and a color. The wrapper properties read and write through GetValue and SetValue
 * using the fields declared here, so a value set on a search bar stays on that instance.
 */
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer
{
    public class SearchBarExt : SearchBar
    {
        public string CustomFont
        {
            get { return (string)GetValue(CustomFontProperty); }
            set { SetValue(CustomFontProperty, value); }
        }

        public bool IsBorderRadiusOnDroid
        {
            get { return (bool)GetValue(IsBorderRadiusOnDroidProperty); }
            set { SetValue(IsBorderRadiusOnDroidProperty, value); }
        }

        public bool IsMultiline
        {
            get { return (bool)GetValue(IsMultilineProperty); }
            set { SetValue(IsMultilineProperty, value); }
        }

        public Color IsBorderRadiusOnDroidColor
        {
            get { return (Color)GetValue(IsBorderRadiusOnDroidColorProperty); }
            set { SetValue(IsBorderRadiusOnDroidColorProperty, value); }
        }

        /// <summary>
        /// Each registration below names its property with a lambda selector and supplies the
        /// default returned before any value is set.
        /// </summary>
        public static readonly BindableProperty CustomFontProperty =
            BindableProperty.Create<EntryExt, string>(
                p => p.CustomFont, string.Empty);

        public static readonly BindableProperty IsBorderRadiusOnDroidProperty =
            BindableProperty.Create<EntryExt, bool>(
                p => p.IsBorderRadiusOnDroid, false);

        public static readonly BindableProperty IsMultilineProperty =
            BindableProperty.Create<EntryExt, bool>(
                p => p.IsMultiline, false);

        /// <summary>
        /// Defaults to Color.Transparent.
        /// </summary>
        public static readonly BindableProperty IsBorderRadiusOnDroidColorProperty =
            BindableProperty.Create<EntryExt, Color>(
                p => p.IsBorderRadiusOnDroidColor, Color.Transparent);
    }
}
