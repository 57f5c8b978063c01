/*
 * Extends CarouselPage with one bindable boolean, StopOrientation, which defaults to false and is
 * read and written through GetValue and SetValue.
 */
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer
{
    public class CustomHelpPage : CarouselPage
    {
        public bool StopOrientation
        {
            get { return (bool)GetValue(StopOrientationProperty); }
            set { SetValue(StopOrientationProperty, value); }
        }

        public static readonly BindableProperty StopOrientationProperty =
            BindableProperty.Create<CustomHelpPage, bool>(
                p => p.StopOrientation, false);
    }
}
