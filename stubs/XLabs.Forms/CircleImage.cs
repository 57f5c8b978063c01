// Stand-in for XLabs.Forms' CircleImage: the app uses only what it inherits from Xamarin.Forms.Image.
using Xamarin.Forms;

namespace XLabs.Forms.Controls
{
    public class CircleImage : Image
    {
    }
}
