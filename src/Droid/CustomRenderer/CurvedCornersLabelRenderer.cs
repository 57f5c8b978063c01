/*
 * Renders a CurvedCornersLabel on Android by giving its native view a rounded-rectangle
 * background. The fill colour comes from the element's CurvedBackgroundColor and the corner radius
 * from its CurvedCornerRadius, with the radius converted from density-independent units to pixels
 * for the current screen.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CurvedCornersLabel), typeof(BELLERA.BRIRITRO.TaskFlow.Droid.CustomRenderer.CurvedCornersLabelRenderer))]

namespace BELLERA.BRIRITRO.TaskFlow.Droid.CustomRenderer
{
    public class CurvedCornersLabelRenderer : LabelRenderer
    {
        GradientDrawable _gradientBackground;
        public CurvedCornersLabelRenderer(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            var label = (CurvedCornersLabel)Element;

            // Element is null when the renderer is detached, so nothing is drawn in that case.
            if (label == null)
                return;

            // The drawable is built only when the element changes, so the colour and radius are
            // read at that moment only.
            _gradientBackground = new GradientDrawable();
            //Set the shape on the gradient
            _gradientBackground.SetShape(ShapeType.Rectangle);

            //Set the fill color for the gradient
            _gradientBackground.SetColor(label.CurvedBackgroundColor.ToAndroid());

            //Set the corner radius as obtained from the label
            _gradientBackground.SetCornerRadius(this.DpToPixels(Android.App.Application.Context, Convert.ToSingle(label.CurvedCornerRadius)));

            //Set the background of the label to the shape you created
            Control.SetBackground(_gradientBackground);
        }

        /// <summary>
        /// Example: 8 dp on a screen with a density factor of 2 becomes 16 pixels, through
        /// ApplyDimension's dip scaling.
        /// </summary>
        private float DpToPixels(Context context, float valueInDp)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, valueInDp, metrics);
        }
    }
}
