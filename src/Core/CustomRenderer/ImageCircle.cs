using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer
{
    /// <summary>
    /// Empty subclass; it adds no members of its own and differs from Image by type only.
    /// </summary>
    public class ImageCircle : Image
    {
    }
}
