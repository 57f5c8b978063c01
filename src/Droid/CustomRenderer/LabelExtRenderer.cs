/*
 * Renders LabelExt on Android, applying an optional custom typeface from the app's font assets
 * plus strike-through or underline paint flags. Any failure, including a CustomFont name that is
 * not a Fonts member, is logged, and the label keeps whatever the base renderer had already set.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using LabelExtRenderer = BELLERA.BRIRITRO.TaskFlow.Droid.CustomRenderer.LabelExtRenderer;

[assembly: ExportRenderer(typeof(LabelExt), typeof(LabelExtRenderer))]

namespace BELLERA.BRIRITRO.TaskFlow.Droid.CustomRenderer
{
    class LabelExtRenderer : LabelRenderer
    {
        public LabelExtRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            try
            {
                base.OnElementChanged(e);
                var element = (LabelExt)Element;

                if (!string.IsNullOrWhiteSpace(element.CustomFont))
                {
                    // The parse ignores case; the asset file name is the member's GetDescription
                    // placed under the fonts folder.
                    Fonts appFont = (Fonts)Enum.Parse(typeof(Fonts), element.CustomFont, true);
                    Control.Typeface =
                        Typeface.CreateFromAsset(Android.App.Application.Context.ApplicationContext.Assets,
                            "fonts/" + appFont.GetDescription());
                }
                if (element.IsStrikeout)
                {
                    // OR-ing keeps the existing paint flags, so strike-through and underline can
                    // both be on at once.
                    Control.PaintFlags = Control.PaintFlags | Android.Graphics.PaintFlags.StrikeThruText;
                }
                if (element.IsUnderLine)
                {
                    Control.PaintFlags = Control.PaintFlags | Android.Graphics.PaintFlags.UnderlineText;
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Error in LabelExtRenderer : ", ex);
            }
        }
    }
}
