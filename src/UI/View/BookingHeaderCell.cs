/*
 * A Xamarin.Forms list cell whose content InitializeComponent builds from XAML markup.
 */
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class BookingHeaderCell : ViewCell
    {
        public BookingHeaderCell()
        {
            InitializeComponent();
        }
    }
}
