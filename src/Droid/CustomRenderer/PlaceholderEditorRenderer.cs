/*
 * Renders PlaceholderEditor on Android as a native editor with a transparent background. The hint
 * shows the placeholder text in the placeholder colour, and an optional custom font is loaded from
 * the fonts asset folder.
 */
using BELLERA.BRIRITRO.TaskFlow.Core;
using System;
using Android.App;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using PlaceholderEditorRenderer = BELLERA.BRIRITRO.TaskFlow.Droid.CustomRenderer.PlaceholderEditorRenderer;
using Color = Android.Graphics.Color;

[assembly: ExportRenderer(typeof(PlaceholderEditor), typeof(PlaceholderEditorRenderer))]
namespace BELLERA.BRIRITRO.TaskFlow.Droid.CustomRenderer
{
    public class PlaceholderEditorRenderer : EditorRenderer
    {
        public PlaceholderEditorRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            // Returns when the renderer is detached, before the cast and Control access below.
            if (Element == null) return;
     
            PlaceholderEditor psEditor = (PlaceholderEditor) Element;
            Control.Hint = psEditor.Placeholder;
            Control.SetBackgroundColor(Color.Transparent);
            Control.SetHintTextColor(psEditor.PlaceholderColor.ToAndroid());

            if (!string.IsNullOrWhiteSpace(psEditor.CustomFont))
            {
                // The parse ignores case; a name that is not a Fonts member throws
                // ArgumentException out of this method, since nothing here catches it.
                Fonts appFont = (Fonts)Enum.Parse(typeof(Fonts), psEditor.CustomFont, true);
                Control.Typeface =
                    Android.Graphics.Typeface.CreateFromAsset(Android.App.Application.Context.ApplicationContext.Assets,
                        "fonts/" + appFont.GetDescription());
            }
        }
    }
}
