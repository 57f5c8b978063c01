/*
 * Describes an employee as returned in the employee list, with properties computed for display.
 * These cover the full name, an upper-cased initial and its circle color, and whether to show a
 * picture or an initial. They also build an image URI, a combined function and department label,
 * and up to three phone slots that skip blank numbers. Organisation is the employee's nested
 * organisation record and has its own FullName fallback.
 */
using System;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    using Common = BELLERA.BRIRITRO.TaskFlow.Core.Common;

    public partial class Employees
    {
        public string EmployeeId { get; set; }
        public string Code { get; set; }
        public DateTime BirthDate { get; set; }
        public int Gender { get; set; }
        public EmployeeName Name { get; set; }
        /// <summary>
        /// A null Name gives "Unknown user". A Name whose parts are both null gives a single space,
        /// which InitialLetter treats as blank.
        /// </summary>
        public string FullName => Name == null ? "Unknown user" : Name.First + " " + Name.Last;
        public bool IsSelected { get; set; }
        public string PictureUrl { get; set; }
        public Department Department { get; set; }
        public Function Function { get; set; }
        public Organisation Organisation { get; set; }
        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
        public string Phone3 { get; set; }
        public string Email { get; set; }
        public string Email2 { get; set; }

        /// <summary>
        /// A Name whose First and Last are both empty gives the first letter of UnknownUser.
        /// </summary>
        public string InitialLetter => (!string.IsNullOrWhiteSpace(FullName) ? FullName.Trim().Substring(0, 1) : AppResource.UnknownUser.Trim().Substring(0, 1)).ToUpper();

        /// <summary>
        /// Takes the upper-cased initial, so "anna" and "Anna" get the same color input.
        /// </summary>
        public string CurvedBackgroundColor => Common.GetCircleColor(InitialLetter);

        /// <summary>
        /// ImgPerson and LblInitial are exact opposites, so the picture or the initial is shown,
        /// never both.
        /// </summary>
        public bool ImgPerson => !string.IsNullOrEmpty(PictureUrl);
        public bool LblInitial => string.IsNullOrEmpty(PictureUrl);

        /// <summary>
        /// The address is the WSDLURL application property with "WebShopImageService.svc/" and
        /// PictureUrl appended, with no separator checks.
        /// </summary>
        public Uri ImgUrl => new Uri(Properties.GetApplicationProperty("WSDLURL", true)?.ToString() + "WebShopImageService.svc/" + PictureUrl);

        public string FuncDeptName
        {
            get
            {
                // Function "Nurse" with Department "Ward A" gives "Nurse, Ward A". Either one
                // alone gives just its Name, and neither gives null.
                if (this.Function != null && this.Department == null)
                {
                    return this.Function.Name;
                }
                else if (this.Function == null && this.Department != null)
                {
                    return this.Department.Name;
                }
                else if (this.Function != null && this.Department != null)
                {
                    return this.Function.Name + ", " + this.Department.Name;
                }
                else if (this.Function == null && this.Department == null)
                {
                    return null;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// This is false when both are null. It is also false when only one is present and its Name
        /// is empty.
        /// </summary>
        public bool IsFunction => !string.IsNullOrEmpty(FuncDeptName);

        /// <summary>
        /// HasPhoneNumber and HasAtleastOnePhoneNumber are true in exactly the same cases.
        /// </summary>
        public bool HasPhoneNumber => CustomerPhoneNumberCount > 0;

        public bool HasAtleastOnePhoneNumber => CustomerPhoneNumberCount >= 1;

        public bool HasAtleastTwoPhoneNumber => CustomerPhoneNumberCount >= 2;

        public bool HasAtleastThreePhoneNumber => CustomerPhoneNumberCount >= 3;

        /// <summary>
        /// The phone slots are filled in order, skipping blanks: with only Phone3 set, PhoneNumber1
        /// and PhoneNumber2 both return Phone3, and the HasAtLeast flags decide which slots are
        /// shown. With Phone1 blank, PhoneNumber2 is Phone3, as Phone2 fills the first slot.
        /// </summary>
        public string PhoneNumber1 => !string.IsNullOrWhiteSpace(Phone1) ? Phone1 : (!string.IsNullOrWhiteSpace(Phone2) ? Phone2 : Phone3);

        public string PhoneNumber2 => !string.IsNullOrWhiteSpace(Phone1) && !string.IsNullOrWhiteSpace(Phone2) ? Phone2 : Phone3;

        /// <summary>
        /// Returned as-is because the third slot is shown only when all three numbers are set, so
        /// it is never blank there.
        /// </summary>
        public string PhoneNumber3 => Phone3;

        /// <summary>
        /// Counts the non-blank numbers, from 0 to 3. Whitespace-only values count as blank,
        /// matching the PhoneNumber slot rules.
        /// </summary>
        private int CustomerPhoneNumberCount
        {
            get
            {
                int count = 0;
                if (!string.IsNullOrWhiteSpace(Phone1))
                {
                    count++;
                }

                if (!string.IsNullOrWhiteSpace(Phone2))
                {
                    count++;
                }

                if (!string.IsNullOrWhiteSpace(Phone3))
                {
                    count++;
                }

                return count;
            }
        }

    }

    public partial class Organisation
    {
        public string Id { get; set; }
        public object Code { get; set; }
        public string Email { get; set; }
        public int Gender { get; set; }
        public object Language { get; set; }
        public Name Name { get; set; }
        public Address Address { get; set; }
        public object Phone { get; set; }
        public object CellPhone { get; set; }
        public object NationalNumber { get; set; }
        public bool IsBlocked { get; set; }
        public int Type { get; set; }
        public bool Parent { get; set; }
        public bool Disabled { get; set; }
        public bool HeadOfFamily { get; set; }
        public object Title { get; set; }
        public object Phone2 { get; set; }
        public object Email2 { get; set; }
        public object ExternCustomerNumber { get; set; }

        /// <summary>
        /// Gives the same fallback as Employees.FullName. Name here is of type Name, not
        /// EmployeeName.
        /// </summary>
        public string FullName => Name == null ? "Unknown user" : Name.First + " " + Name.Last;
    }
}
