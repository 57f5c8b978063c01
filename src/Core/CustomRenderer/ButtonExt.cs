using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer
{
    /// <summary>
    /// Forms button with a custom font held as a bindable property so it can be bound or styled.
    /// </summary>
    public class ButtonExt : Button
    {
        public string CustomFont
        {
            get { return (string)GetValue(CustomFontProperty); }
            set { SetValue(CustomFontProperty, value); }
        }

        /// <summary>
        /// Default is an empty font name.
        /// </summary>
        public static readonly BindableProperty CustomFontProperty =
            BindableProperty.Create(nameof(CustomFont), typeof(string), typeof(ButtonExt), string.Empty);
    }
}
