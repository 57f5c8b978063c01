/*
 * Login reply. Result reports success or an error and carries the employee id, profile, WSDL URL
 * and user type. Employee holds profile data and the Taskflow settings flags that other models
 * read, such as hiding prices or showing customer details, plus the allowed infrastructures. Name,
 * Address and WorkType are plain value holders.
 */
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login
{

    public class LoginUserResponse : CommonResponse
    {
        public Result Result { get; set; }
    }

    public class Result
    {
        public bool HasSucceeded { get; set; }
        public string Error { get; set; }
        public string EmployeeId { get; set; }
        public Employee Employee { get; set; }
        public string WSDLUrl { get; set; }
        public int UserType { get; set; }
    }
    public class Employee
    {
        public string EmployeeId { get; set; }
        public string Id { get; set; }
        public string Code { get; set; }
        public Name Name { get; set; }
        public string FullName
        {
            get
            {
                // Null when Name is null. Otherwise the first and last names are joined by one
                // space, with a null part treated as empty, so First A and Last null give A
                // followed by a space.
                return this.Name != null ? this.Name.First + " " + this.Name.Last : null;
            }
        }
        public string Email { get; set; }
        public string BirthDate { get; set; }
        public string PictureUri { get; set; }
        public bool IsBlocked { get; set; }
        public int Gender { get; set; }
        public byte[] Picture { get; set; }

        public bool TaskflowShowCustomerDetails { get; set; }

        public bool TaskflowHidePrices { get; set; }

        public bool TaskflowUpdateParticipantCount { get; set; }

        public bool TaskflowHideMyTasks { get; set; }
        public System.Collections.Generic.List<AllowedInfrastructures> TaskflowAllowedInfrastructures { get; set; }

    }


    public class Name
    {
        public string First { get; set; }
        public string Last { get; set; }
        public string Middle { get; set; }

        public object Initials { get; set; }

        public string CustomerFullName
        {
            get
            {
                // Same join as Employee.FullName, but never null, because it reads its own fields.
                return First + " " + Last;
            }
        }
    }

    public class Address
    {
        public string Street { get; set; }
        public string Number { get; set; }
        public string Box { get; set; }
        public string ZipCode { get; set; }
        public string Town { get; set; }
        public string Country { get; set; }
        public object LocationName { get; set; }
    }

    public class WorkType
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
