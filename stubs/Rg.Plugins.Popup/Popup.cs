// Stand-in for Rg.Plugins.Popup (1.x API): a PopupPage is shown as a modal page of Xamarin.Forms, pushed and
// popped by PopupNavigation on Application.Current.MainPage's navigation; the Android platform stand-in draws it
// over the page below, which stays shown. Only the members the app uses.
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// Nothing to set up: popups are the platform's modal pages.
        /// </summary>
        public static void Init(object context, object bundle)
        {
        }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        public IPopupAnimation Animation { get; set; } = new ScaleAnimation();
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static Task PushAsync(PopupPage page, bool animate = true)
        {
            return Application.Current.MainPage.Navigation.PushModalAsync(page, animate);
        }

        /// <summary>
        /// Pops the top modal page when it is a popup.
        /// </summary>
        public static Task PopAsync(bool animate = true)
        {
            var navigation = Application.Current.MainPage.Navigation;
            if (navigation.ModalStack.LastOrDefault() is PopupPage)
                return navigation.PopModalAsync(animate);
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    /// <summary>
    /// The namespace the app imports; it calls none of the extension methods.
    /// </summary>
    public static class NavigationExtension
    {
    }
}
