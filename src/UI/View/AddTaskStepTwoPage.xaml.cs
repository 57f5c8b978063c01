/*
 * Turns taps on skill rows into "SkillClicked" messages carrying the item id and a select or
 * unselect flag, then clears the list selection.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class AddTaskStepTwoPage : StackLayout
    {
        public AddTaskStepTwoPage()
        {
            InitializeComponent();
        }

        private void ListItem_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var tappedItem=e.Item as SkillSubCategory;
            // Taps on items that are not SkillSubCategory are ignored.
            if (tappedItem == null)
                return;
            if (tappedItem.IsSelected)
            {
                // A tap on an already selected item requests UnSelect; the payload is "id|flag"
                // with the flag as its integer value.
                MessagingCenter.Send(this, "SkillClicked", tappedItem.Id + "|" + (int)IsSkillUnSelect.UnSelect);
            }
            else
            {
                MessagingCenter.Send(this, "SkillClicked", tappedItem.Id + "|" + (int)IsSkillUnSelect.Select);
            }
            // Clears the list's own highlight; IsSelected itself is not changed here.
            listSkills.SelectedItem = null;
        }

    }
}
