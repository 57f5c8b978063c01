namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// User type numbers held in App.UserType: login stores 0 for a responsible of a work group
    /// and 1 for any other employee.
    /// </summary>
    public static class UserType
    {
        public const int Planner = 0;
        public const int EmployeeWithActivity = 0;
        public const int ExternalEmployeeWithActivity = 1;
        public const int ClientDispatcher = 2;
    }
}
