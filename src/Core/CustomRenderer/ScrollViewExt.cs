using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer
{
    /// <summary>
    /// Empty subclass; it adds no members and differs from ScrollView by type only.
    /// </summary>
    public class ScrollViewExt : ScrollView
    {
    }
}
