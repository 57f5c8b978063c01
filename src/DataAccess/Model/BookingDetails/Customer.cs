/*
 * Holds the customer of a rental and decides which phone numbers and email addresses a view may
 * show, following the same rules as Contacts. HasPhoneNumber and HasEmail also require the
 * signed-in employee's TaskflowShowCustomerDetails setting. HasAtleastOnePhoneNumber,
 * HasAtleastTwoPhoneNumber, HasAtleastThreePhoneNumber, HasEmail1 and HasEmail2 ignore that
 * setting. Name must be set before any name-based getter runs.
 */
using System;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login;
using BELLERA.BRIRITRO.TaskFlow.UI.View;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingDetails
{
    public class Customer
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public int Gender { get; set; }
        public string Language { get; set; }
        public Name Name { get; set; }
        public Address Address { get; set; }
        public string Phone { get; set;  }
        public string CellPhone { get; set; }
        public bool IsBlocked { get; set; }
        public string Phone2 { get; set; }
        public string Email2 { get; set; }
        public string CustomerFullName
        {
            get
            {
                // Null parts become empty strings, so a customer without first and last name
                // yields a single space and IsShowCustomer is false.
                return Name.First + " " + Name.Last;
            }
        }
        public bool IsShowCustomer
        {
            get
            {
                return !string.IsNullOrWhiteSpace(CustomerFullName);
            }
        }
        public int CustomerPhoneNumberCount
        {
            get
            {
                // Counts non-blank values among Phone, Phone2 and CellPhone, only for a named
                // customer. E.g. Phone2 alone set gives 1, so HasAtleastOnePhoneNumber is true and
                // HasAtleastTwoPhoneNumber is false.
                int count = 0;
                if (IsShowCustomer && !string.IsNullOrWhiteSpace(Phone))
                {
                    count++;
                }
                if (IsShowCustomer && !string.IsNullOrWhiteSpace(Phone2))
                {
                    count++;
                }
                if (IsShowCustomer && !string.IsNullOrWhiteSpace(CellPhone))
                {
                    count++;
                }
                return count;


            }
        }
        public bool HasPhoneNumber
        {
            get
            {
                // Unlike HasAtleastOnePhoneNumber, this also returns false whenever the employee
                // setting hides customer details.
                return CustomerPhoneNumberCount > 0 && App.Employee.TaskflowShowCustomerDetails;
            }
        }
        public bool HasAtleastOnePhoneNumber
        {
            get
            {
                return CustomerPhoneNumberCount >= 1;
            }
        }
        public bool HasAtleastTwoPhoneNumber
        {
            get
            {
                return CustomerPhoneNumberCount >= 2;
            }
        }
        public bool HasAtleastThreePhoneNumber
        {
            get
            {
                return CustomerPhoneNumberCount >= 3;
            }
        }
        public bool HasEmail
        {
            get
            {
                // Either address being non-empty is enough, but the employee setting must also
                // allow customer details.
                return (!String.IsNullOrEmpty(Email) || !string.IsNullOrEmpty(Email2)) && App.Employee.TaskflowShowCustomerDetails;
            }
        }
        public bool HasEmail1
        {
            get
            {
                return !String.IsNullOrEmpty(Email);
            }
        }
        public bool HasEmail2
        {
            get
            {
                return !String.IsNullOrEmpty(Email2);
            }
        }
        public string PhoneNumber1
        {
            get
            {
                if (IsShowCustomer)
                {
                    // Returns the first non-blank of Phone, Phone2 and CellPhone. If all are
                    // blank, CellPhone is returned unchanged, and an unnamed customer gets null.
                    return !string.IsNullOrWhiteSpace(Phone) ? Phone : !string.IsNullOrWhiteSpace(Phone2) ? Phone2 : CellPhone;
                }
                else
                {
                    return null;
                }
            }
        }
        public string PhoneNumber2
        {
            get
            {
                // Not gated on IsShowCustomer. Trace: Phone and CellPhone set with Phone2 blank
                // gives PhoneNumber1 = Phone and this = CellPhone. With Phone blank it is always
                // CellPhone.
                if (!string.IsNullOrWhiteSpace(Phone))
                {
                    return !string.IsNullOrWhiteSpace(Phone2) ? Phone2 : CellPhone;
                }
                else
                {
                    return CellPhone;
                }
            }
        }
        public string PhoneNumber3
        {
            get
            {
                if (IsShowCustomer)
                {
                    return CellPhone;
                }
                else
                {
                    return null;
                }
            }
        }
        public string InitialLetter
        {
            get
            {
                // Substring throws when both name parts are blank, because the trimmed name is
                // then empty, so IsShowCustomer must be true before this is read.
                return CustomerFullName.Trim().Substring(0, 1).ToUpper();
            }
        }
    }
}
