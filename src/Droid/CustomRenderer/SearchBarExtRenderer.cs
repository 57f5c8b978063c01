/*
 * Renders SearchBarExt on Android. It can give the search view a rounded background with a light
 * grey outline, and it tints the magnifier icon dark grey. Any failure is logged instead of
 * thrown.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;
using Android.Content;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using BELLERA.BRIRITRO.TaskFlow.Core;

[assembly: ExportRenderer(typeof(SearchBarExt), typeof(BELLERA.BRIRITRO.TaskFlow.Droid.CustomRenderer.SearchBarExtRenderer))]

namespace BELLERA.BRIRITRO.TaskFlow.Droid.CustomRenderer
{
    public class SearchBarExtRenderer : SearchBarRenderer
    {
        public SearchBarExtRenderer(Context context) : base(context)
        {

        }
        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            try
            {
                base.OnElementChanged(e);
                var element = (SearchBarExt)Element;

                var searchView = Control;
                // Clears the renderer's own background so that only the drawable set on the
                // control shows.
                Background = null;
                if (element.IsBorderRadiusOnDroid)
                {
                    var shape = new Android.Graphics.Drawables.GradientDrawable();
                    // The fill colour is read before BackgroundColor is overwritten below, so the
                    // shape keeps the element's original colour.
                    shape.SetColor(element.BackgroundColor.ToAndroid());
                    // The radius of 10 and the stroke width of 3 are raw pixel values, not
                    // density-independent units.
                    shape.SetCornerRadius(10);
                    
                    shape.SetStroke(3, Android.Graphics.Color.LightGray);
                    Control.SetBackgroundDrawable(shape);
                    element.BackgroundColor = element.IsBorderRadiusOnDroidColor;
                }

                // The platform magnifier icon is looked up by resource name; a result of 0 means
                // it was not found, and the tint is skipped.
                int searchImgId = searchView.Resources.GetIdentifier("android:id/search_mag_icon", null, null);
                if (searchImgId > 0)
                {
                    var searchImgIcon = searchView.FindViewById(searchImgId);
                    (searchImgIcon as Android.Widget.ImageView).SetColorFilter(Android.Graphics.Color.ParseColor("#444444"), PorterDuff.Mode.SrcIn);
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Error in EntryExtRenderer : ", ex);
            }
        }
    }
}
