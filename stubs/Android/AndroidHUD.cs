// Stand-in for AndroidHUD (AndHUD): the app imports the namespace and calls nothing from it; its
// loading indicator is the Acr.UserDialogs one.
namespace AndroidHUD
{
    public class AndHUD
    {
    }
}
