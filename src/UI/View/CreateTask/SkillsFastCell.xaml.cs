/*
 * Fills the cell's views in code from a bound SkillSubCategory each time the binding context
 * changes; any other context leaves the views as they were. The StyleIds carry the id and
 * selection state joined by "|", so handlers can read both from the tapped element.
 */
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View.CreateTask
{
    public partial class SkillsFastCell : ViewCell
    {
        public SkillsFastCell()
        {
            InitializeComponent();
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (this.BindingContext is SkillSubCategory skillItem)
            {
                this.LaySkillMain.StyleId = skillItem.Id;
                this.LblSkillName.Text = skillItem.Code + "-" + skillItem.Description;
                this.LblSkillCatName.Text = skillItem.SkillCatDescription;
                // For id "S7" and a selected item this gives "S7|1", and "S7|0" when unselected.
                this.ImgSkillSelected.StyleId = skillItem.Id + "|" + (skillItem.IsSelected ? 1 : 0);
                this.LaySkillMain.StyleId = skillItem.Id + "|" + (skillItem.IsSelected ? 1 : 0);
                this.SkillItemRoot.StyleId = skillItem.Id + "|" + (skillItem.IsSelected ? 1 : 0);
                this.ImgSkillSelected.Source = skillItem.IsSelected ? "icn_checked.png" : "icn_unchecked.png";
            }
        }
    }
}
