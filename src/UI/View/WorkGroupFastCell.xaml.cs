/*
 * Fills the cell's views from a bound WorkGroup; IsShow chooses the checked or unchecked icon and
 * the 1 or 0 after the "|" in the image's StyleId.
 */
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class WorkGroupFastCell : ViewCell
    {
        public WorkGroupFastCell()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (this.BindingContext is WorkGroup item)
            {
                this.gridWorkGroupMain.StyleId = item.Id;
                this.workGroupName.Text = item.Name;
                this.imgWorkGroupSelected.StyleId = item.Id + "|" + (item.IsShow ? 1 : 0);
                this.imgWorkGroupSelected.Source = item.IsShow ? "icn_checked.png" : "icn_unchecked.png";
            }
        }
    }
}
