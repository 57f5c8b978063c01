using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class WorkTypeFastCell : ViewCell
    {
        public WorkTypeFastCell()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (this.BindingContext is WorkType item)
            {
                this.WorkTypeItemRoot.StyleId = item.Id;
                // Shown as code and name joined by a dash, for example "A1-Cleaning".
                this.LblWorkTypeName.Text = item.Code + "-" + item.Name;

                // With no work group the label is cleared, so a recycled cell does not keep a
                // previous row's group name.
                this.LblWorkGroupName.Text = item.WorkGroup?.Name;

                // Id and selected state as "id|1" or "id|0"; unselected rows show no image.
                this.imgWorkTypeSelected.StyleId = item.Id + "|" + (item.IsSelected ? 1 : 0);
                this.imgWorkTypeSelected.Source = item.IsSelected ? "ic_emp_selection.png" : null;
            }
        }
    }
}
