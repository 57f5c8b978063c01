// Stand-in for Plugin.Toasts (Toasts.Forms.Plugin): the app uses only the notification type it passes to its own
// Common.ShowToast, which shows toasts through Acr.UserDialogs.
namespace Plugin.Toasts
{
    public enum ToastNotificationType
    {
        Error
    }
}

namespace Toasts.Forms.Plugin.Abstractions
{
    /// <summary>
    /// The v1 namespace the app imports; it uses nothing from it.
    /// </summary>
    public interface IToastNotificator
    {
    }
}
