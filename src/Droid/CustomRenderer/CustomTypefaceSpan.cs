using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using Label = Xamarin.Forms.Label;

namespace BELLERA.BRIRITRO.TaskFlow.Droid.CustomRenderer
{
    /// <summary>
    /// Draws a formatted-text span in the span's own font, falling back to the label's font family.
    /// </summary>
    public class CustomTypefaceSpan : MetricAffectingSpan
    {
        readonly Typeface _typeface;

        public CustomTypefaceSpan(TextView control, Label element, Xamarin.Forms.Font font)
        {
            _typeface = Typeface.Create(font.FontFamily ?? element.FontFamily, control.Typeface?.Style ?? TypefaceStyle.Normal);
        }

        public override void UpdateDrawState(TextPaint ds)
        {
            ds.SetTypeface(_typeface);
        }

        public override void UpdateMeasureState(TextPaint paint)
        {
            paint.SetTypeface(_typeface);
        }
    }
}
