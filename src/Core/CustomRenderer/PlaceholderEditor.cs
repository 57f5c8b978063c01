using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer
{
    /// <summary>
    /// Forms editor with a custom font held as a bindable property; Placeholder and
    /// PlaceholderColor come from Editor.
    /// </summary>
    public class PlaceholderEditor : Editor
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
            BindableProperty.Create(nameof(CustomFont), typeof(string), typeof(PlaceholderEditor), string.Empty);
    }
}
