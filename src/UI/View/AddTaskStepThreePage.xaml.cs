/*
 * Handles the employee list and search box of the third step. A tap on an employee that is not
 * already selected is sent as "EmployeeClicked", and every search text change is sent as
 * "OnSearch". The list highlight is cleared after each tap.
 */
using System.CodeDom.Compiler;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ListView = Xamarin.Forms.ListView;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
	public partial class AddTaskStepThreePage : StackLayout
	{
		/// <summary>
		/// Set to false while a tap is handled so that a second tap is ignored.
		/// </summary>
		private bool _flagGesture = true;

		#region CONSTRUCTOR      
		public AddTaskStepThreePage()
		{
			InitializeComponent();
		}
		#endregion

		#region METHODS  
		private void ListItem_OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			if (!_flagGesture)
				return;

			_flagGesture = false;
			var ticketNumber = e.Item as Employees;
			// Non-Employees items and already-selected employees are dropped, but the highlight
			// and the guard are still reset.
			if (ticketNumber == null || ticketNumber.IsSelected)
			{
				listEmployees.SelectedItem = null;
				_flagGesture = true;
				return;
			}

			MessagingCenter.Send<AddTaskStepThreePage, Employees>(this, "EmployeeClicked", ticketNumber);
			listEmployees.SelectedItem = null;
			_flagGesture = true;
		}

		private void SearchTask_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			var query = searchItems.Text;
			MessagingCenter.Send<AddTaskStepThreePage, string>(this, "OnSearch", query);
		}
		#endregion
	}
}
