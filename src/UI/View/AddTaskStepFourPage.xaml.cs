/*
 * Code-behind for a StackLayout view whose content comes entirely from its XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class AddTaskStepFourPage : StackLayout
    {
        public AddTaskStepFourPage()
        {
            InitializeComponent();
        }
    }
}
