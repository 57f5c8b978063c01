/*
 * Holds a customer contact person and decides which phone numbers and email addresses a view can
 * show. IsShowContacts needs a non-blank first or last name. The count, PhoneNumber1 and
 * PhoneNumber3 all check it first, so for a nameless contact they report nothing. Name must be
 * set, since ContactFullName reads it directly.
 */
using System;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingDetails
{
    public class Contacts
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public int Gender { get; set; }
        public string Initials { get; set; }
        public Name Name { get; set; }
        public string BirthDate { get; set; }
        /// <summary>
        /// The JSON fields Telephone1, Telephone2 and Telephone3 fill Phone, CellPhone and Phone2,
        /// in that order.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Telephone1")]
        public string Phone { get; set; }
        [Newtonsoft.Json.JsonProperty("Telephone2")]
        public string CellPhone { get; set; }
        [Newtonsoft.Json.JsonProperty("Telephone3")]
        public string Phone2 { get; set; }
        public string Email2 { get; set; }
        public string ContactFullName
        {
            get
            {
                // Concatenation turns null parts into empty strings, so with both parts missing
                // the result is a single space and IsShowContacts is false.
                return Name.First + " " + Name.Last;
            }
        }
        public bool IsShowContacts
        {
            get
            {
                return !string.IsNullOrWhiteSpace(ContactFullName);
            }
        }

        public int CustomerPhoneNumberCount
        {
            get
            {
                // Counts the non-blank numbers among Phone, Phone2 and CellPhone, from 0 to 3, but
                // only when the contact has a name; e.g. Phone and CellPhone set gives 2.
                int count = 0;
                if (IsShowContacts && !string.IsNullOrWhiteSpace(Phone))
                {
                    count++;
                }
                if (IsShowContacts && !string.IsNullOrWhiteSpace(Phone2))
                {
                    count++;
                }
                if (IsShowContacts && !string.IsNullOrWhiteSpace(CellPhone))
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
                // Gives the same result as HasAtleastOnePhoneNumber, since the count is never
                // negative.
                return CustomerPhoneNumberCount > 0;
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
                // Email and Email2 are checked with IsNullOrEmpty, so an address made only of
                // spaces still counts, unlike in the phone checks.
                return (!String.IsNullOrEmpty(Email) || !string.IsNullOrEmpty(Email2));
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
                if (IsShowContacts)
                {
                    // Takes the first non-blank of Phone, Phone2 and CellPhone; when all three are
                    // blank it returns CellPhone as it is.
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
                // Not gated on IsShowContacts. Trace: Phone blank, Phone2 and CellPhone set gives
                // PhoneNumber1 = Phone2 and this = CellPhone. Phone set and Phone2 blank gives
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
                if (IsShowContacts)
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
                // Needs a name with a non-blank character: if both parts are blank, the trimmed
                // string is empty and Substring throws.
                return ContactFullName.Trim().Substring(0, 1).ToUpper();
            }
        }
    }
}
