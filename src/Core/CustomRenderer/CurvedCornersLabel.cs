using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer
{
    /// <summary>
    /// Label drawn on a background with rounded corners; colour and radius are bindable.
    /// </summary>
    public class CurvedCornersLabel : LabelExt
    {
        public Color CurvedBackgroundColor
        {
            get { return (Color)GetValue(CurvedBackgroundColorProperty); }
            set { SetValue(CurvedBackgroundColorProperty, value); }
        }

        public double CurvedCornerRadius
        {
            get { return (double)GetValue(CurvedCornerRadiusProperty); }
            set { SetValue(CurvedCornerRadiusProperty, value); }
        }

        /// <summary>
        /// Defaults are the default colour and square corners.
        /// </summary>
        public static readonly BindableProperty CurvedBackgroundColorProperty =
            BindableProperty.Create(nameof(CurvedBackgroundColor), typeof(Color), typeof(CurvedCornersLabel), Color.Default);

        public static readonly BindableProperty CurvedCornerRadiusProperty =
            BindableProperty.Create(nameof(CurvedCornerRadius), typeof(double), typeof(CurvedCornersLabel), 0.0);
    }
}
