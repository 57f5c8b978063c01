/*
 * Renders ScrollViewExt on Android and hides the scroll bars of the native view's first child. The
 * hiding runs on every property change of the element, so it is applied again each time once a
 * child exists.
 */
using System.ComponentModel;
using Android.Content;
using Android.Runtime;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ScrollViewExtRenderer = BELLERA.BRIRITRO.TaskFlow.Droid.CustomRenderer.ScrollViewExtRenderer;

[assembly: ExportRenderer(typeof(ScrollViewExt), typeof(ScrollViewExtRenderer))]

namespace BELLERA.BRIRITRO.TaskFlow.Droid.CustomRenderer
{
    public class ScrollViewExtRenderer : ScrollViewRenderer
    {
        public ScrollViewExtRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);
            if (Element == null) return;
            // Unsubscribing from the old element stops it from calling this renderer after it has
            // been replaced.
            if (e.OldElement != null) e.OldElement.PropertyChanged -= OnElementPropertyChanged;
            e.NewElement.PropertyChanged += OnElementPropertyChanged;
        }
        protected void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // With no child yet there is nothing to change; a later property change applies it
            // once the child exists.
            if (ChildCount > 0)
            {
                GetChildAt(0).HorizontalScrollBarEnabled = false;
                GetChildAt(0).VerticalScrollBarEnabled = false;
            }
        }
    }
}
