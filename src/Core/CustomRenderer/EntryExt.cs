/*
 * Extends Entry with four bindable properties: a custom font name, two boolean flags that default
 * to false, and a color. Each CLR property is a thin wrapper that casts the result of GetValue.
 * The value itself is held by the bindable property system, so XAML, styles or bindings can set
 * it.
 */
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer
{
    public class EntryExt : Entry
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
        /// Defaults to Color.Transparent, so an instance where it was never set carries no visible
        /// color.
        /// </summary>
        public static readonly BindableProperty IsBorderRadiusOnDroidColorProperty =
            BindableProperty.Create<EntryExt, Color>(
                p => p.IsBorderRadiusOnDroidColor, Color.Transparent);

        /// <summary>
        /// Defaults to an empty string, not null, when no font has been assigned.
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
    }
}
