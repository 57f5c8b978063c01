/*
 * Fills a reusable list cell from an Employees object set as its binding context, showing a name,
 * an initial, a function and department caption, a selection marker, and either a fetched photo or
 * a colored initial badge. Each bind sets these views again, so a recycled cell shows the new
 * employee. Tapping the initial area sends an "EmployeeDetails" message through MessagingCenter,
 * with the cell as sender.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
	public partial class EmployeeViewCell : ViewCell
	{
        private DataAccess.Model.Task.Employees _selectedEmployee;

        public DataAccess.Model.Task.Employees SelectedEmployee
        {
            get { return _selectedEmployee; }
            set { _selectedEmployee = value; }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The "as" cast gives null for a null context or any other type, and then the cell's
            // views keep their earlier contents.
            var selectedValue = BindingContext as DataAccess.Model.Task.Employees;
            if (selectedValue != null)
            {
                SelectedEmployee = selectedValue;

                EmployeeItemRoot.StyleId = selectedValue.EmployeeId;

                LblInitial.Text = selectedValue.InitialLetter;
                LblEmpName.Text = selectedValue.FullName;
                LblEmpFunction.IsVisible = true;

                // If Function is "Nurse" and Department is null, the caption is "Nurse"; if
                // Department is "Cardiology" as well, it is "Nurse, Cardiology".
                if (selectedValue.Function != null && selectedValue.Department == null)
                {
                    LblEmpFunction.Text = selectedValue.Function.Name;
                }
                else if (selectedValue.Function == null && selectedValue.Department != null)
                {
                    LblEmpFunction.Text = selectedValue.Department.Name;
                }
                else if (selectedValue.Function != null && selectedValue.Department != null)
                {
                    LblEmpFunction.Text = selectedValue.Function.Name + ", " + selectedValue.Department.Name;
                }
                else if (selectedValue.Function == null && selectedValue.Department == null)
                {
                    // The label is hidden here and shown again above for the next employee bound
                    // to a reused cell.
                    LblEmpFunction.IsVisible = false;
                }

                // A null source clears the marker, so a reused cell doesn't keep the previous
                // employee's selection.
                ImgSkillSelected.Source = selectedValue.IsSelected ? "ic_emp_selection.png" : null;

                if (string.IsNullOrEmpty(selectedValue.PictureUrl))
                {
                    ImgPerson.IsVisible = false;
                    LblInitial.IsVisible = true;
                    // GetCircleColor gives a hex string for the initial letter, and Color.FromHex
                    // parses it.
                    LblInitial.CurvedBackgroundColor = Color.FromHex(Core.Common.GetCircleColor(selectedValue.InitialLetter));
                }
                else
                {
                    ImgPerson.IsVisible = true;
                    LblInitial.IsVisible = false;
                    //Fetch pic 
                    var pictureService = Core.Properties.GetApplicationProperty("WSDLURL", true)?.ToString() +
                                          "WebShopImageService.svc/" + selectedValue.PictureUrl;
                    // The URL is the WSDLURL application property, then the image service path,
                    // then PictureUrl. The fetch returns bytes directly, so binding waits for it.
                    var imgByteArray = Core.ImageUtils.GetByteFromUri(pictureService);
                    if (imgByteArray != null)
                    {
                        ImgPerson.Source = Core.ExtensionMethod.ToImageSource(imgByteArray);
                    }
                }
            }
        }

        private void OpenEmployeeDetails(object sender, System.EventArgs e)
        {
            // The message carries only true and no employee; a subscriber can read the sender's
            // SelectedEmployee.
            MessagingCenter.Send<EmployeeViewCell, bool>(this, "EmployeeDetails", true);
        }

        public EmployeeViewCell ()
		{
			InitializeComponent ();

            // The recognizer is added once, in the constructor, so rebinding a recycled cell never
            // adds more tap handlers.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OpenEmployeeDetails;
            LayInitial.GestureRecognizers.Add(tapGestureRecognizer);
        }
	}
}
