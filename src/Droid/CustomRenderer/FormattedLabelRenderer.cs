/*
 * Replaces the default Android renderer for every Xamarin.Forms Label so that spans in formatted
 * text get the intended font. After each text or font change, it takes the spanned text the base
 * renderer produced and finds Xamarin.Forms' internal FontSpan objects by reflection. It swaps
 * each of those for a CustomTypefaceSpan over the same range with the same flags, then puts the
 * text back on the control.
 */
using System;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Java.Lang;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using System.ComponentModel;
using Label = Xamarin.Forms.Label;

[assembly: ExportRenderer(typeof(Label), typeof(BELLERA.BRIRITRO.TaskFlow.Droid.CustomRenderer.FormattedLabelRenderer))]

namespace BELLERA.BRIRITRO.TaskFlow.Droid.CustomRenderer
{
    public class FormattedLabelRenderer : SimpleLabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            // Runs after the base call, so Control.TextFormatted already holds the spans that are
            // to be replaced.
            UpdateFormattedText();
        }
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Only changes that can alter the spans or their fonts trigger a rebuild.
            if (e.PropertyName == Label.FormattedTextProperty.PropertyName ||
                e.PropertyName == Label.TextProperty.PropertyName ||
                e.PropertyName == Label.FontAttributesProperty.PropertyName ||
                e.PropertyName == Label.FontProperty.PropertyName ||
                e.PropertyName == Label.FontSizeProperty.PropertyName ||
                e.PropertyName == Label.FontFamilyProperty.PropertyName ||
                e.PropertyName == Label.TextColorProperty.PropertyName)
            {
                UpdateFormattedText();
            }
        }

        void UpdateFormattedText()
        {
            // Labels with plain text have no formatted spans to swap, so they stay as the base
            // renderer drew them.
            if (Element?.FormattedText == null)
                return;

            var type = typeof(FormattedStringExtensions);
            // FontSpan is a non-public nested type of FormattedStringExtensions, so it can only be
            // reached by name through reflection.
            System.Type fontSpanType = type.GetNestedType("FontSpan", System.Reflection.BindingFlags.NonPublic);
            // The text is copied into a new SpannableString so spans can be removed from it and
            // added to it.
            Android.Text.SpannableString target = new Android.Text.SpannableString(Control.TextFormatted);

            var spans = target.GetSpans(0, target.ToString().Length, Java.Lang.Class.FromType(fontSpanType));
            foreach (Java.Lang.Object span in spans)
            {
                var font = (Xamarin.Forms.Font)fontSpanType.GetProperty("Font").GetValue(span, null);
                // A span is replaced only when a font family is set, either on the span's font or
                // on the label.
                if ((font.FontFamily ?? Element.FontFamily) != null)
                {
                    int spanStart = target.GetSpanStart(span);
                    int spanEnd = target.GetSpanEnd(span);
                    // Start, end and flags are read before the span is removed, because they can
                    // no longer be queried afterwards.
                    SpanTypes flags = target.GetSpanFlags(span);
                    target.RemoveSpan(span);
                    CustomTypefaceSpan span1 = new CustomTypefaceSpan(Control, Element, font);
                    target.SetSpan(span1, spanStart, spanEnd, flags);
                }
            }

            Control.TextFormatted = target;
        }
    }
}
