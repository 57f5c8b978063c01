/*
 * Extends Label with three bindable properties: a custom font name plus strikeout and underline
 * flags. Each wrapper property casts what GetValue returns, so a value set from XAML or a binding
 * is stored by the bindable property system.
 */
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer
{
    public class LabelExt : Label
    {
        public string CustomFont
        {
            get { return (string)GetValue(CustomFontProperty); }
            set { SetValue(CustomFontProperty, value); }
        }

        public bool IsStrikeout
        {
            get { return (bool)GetValue(IsStrikeoutProperty); }
            set { SetValue(IsStrikeoutProperty, value); }
        }

        public bool IsUnderLine
        {
            get { return (bool)GetValue(IsUnderLineProperty); }
            set { SetValue(IsUnderLineProperty, value); }
        }

        /// <summary>
        /// Defaults to an empty string, not null.
        /// </summary>
        public static readonly BindableProperty CustomFontProperty =
            BindableProperty.Create<LabelExt, string>(
                p => p.CustomFont, string.Empty);

        /// <summary>
        /// Both text-decoration flags default to false and are independent of each other, so both
        /// can be true at once.
        /// </summary>
        public static readonly BindableProperty IsStrikeoutProperty =
            BindableProperty.Create<LabelExt, bool>(
                p => p.IsStrikeout, false);

        public static readonly BindableProperty IsUnderLineProperty =
            BindableProperty.Create<LabelExt, bool>(
                p => p.IsUnderLine, false);
    }
}
