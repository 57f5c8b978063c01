/*
 * Android label renderer that keeps a typed reference to the CurvedCornersLabel it renders,
 * captured when an element is first attached; drawing is otherwise left to the base LabelRenderer.
 */
using Android.Content;
using Android.Graphics;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using BELLERA.BRIRITRO.TaskFlow.Droid.UI.CustomRenderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BELLERA.BRIRITRO.TaskFlow.Droid.UI.CustomRenderer
{
    public class CurvedCornersLabelRenderer : LabelRenderer
    {
        CurvedCornersLabel label;
        public CurvedCornersLabelRenderer (Context context) : base (context)
        {

        }

        protected override void OnElementChanged (ElementChangedEventArgs < Label > e)
        {
            // The base call runs first so the native label is set up before the element is stored.
            base.OnElementChanged (e);

            // Only the first attach stores the element; the cast throws if the label is not a
            // CurvedCornersLabel.
            if (e.OldElement == null) {
                this.label = (CurvedCornersLabel)e.NewElement;
            }
        }
    }
}
