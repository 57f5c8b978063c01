/*
 * Android renderer for ImageCircle that draws the image clipped to a circle. DrawChild clips the
 * canvas to a circle centered in the view, draws the image, then restores the canvas.
 * OnElementChanged switches to software drawing on old Android versions so that this path clip
 * takes effect.
 */
using System;
using BELLERA.BRIRITRO.TaskFlow;
using BELLERA.BRIRITRO.TaskFlow.Core;
using Xamarin.Forms; 
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

[assembly: ExportRenderer(typeof(BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer.ImageCircle), typeof(ImageCircleRenderer))]


namespace BELLERA.BRIRITRO.TaskFlow
{
    public class ImageCircleRenderer : ImageRenderer
    { 
        public ImageCircleRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement == null)
            {
                // This runs only on first attachment; below API 18 the view uses a software layer,
                // since the path clip in DrawChild relies on it there.
                if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.JellyBeanMr2)
                    SetLayerType(Android.Views.LayerType.Software, null);
            }
        }
        protected override bool DrawChild(Android.Graphics.Canvas canvas, Android.Views.View child, long drawingTime)
        {
            try
            {

                // The radius is half the shorter side less half the 10-pixel stroke width: a 200
                // by 100 view gives 50 - 5 = 45, a circle centered at (100, 50).
                int smallerSide = Math.Min(Width, Height) / 2;

                int strokeWidth = 10;

                smallerSide = smallerSide - (strokeWidth / 2);
                Android.Graphics.Path path = new Android.Graphics.Path();
                path.AddCircle(Width / 2, Height / 2, smallerSide, Android.Graphics.Path.Direction.Ccw);
                canvas.Save();
                canvas.ClipPath(path);

                var result = base.DrawChild(canvas, child, drawingTime);
                canvas.Restore();


                path = new Android.Graphics.Path();
                path.AddCircle(Width / 2, Height / 2, smallerSide, Android.Graphics.Path.Direction.Ccw);

                path.Dispose();
                return result;


            }
            catch (Exception ex)
            {
                // On any error the exception is logged and the base class draws the child without
                // the clip.
                Logger.Log("Error in ImageCircleRenderer : ", ex);
            }

            return base.DrawChild(canvas, child, drawingTime);
        }
    }
}
