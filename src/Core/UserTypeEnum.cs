namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Default user type before a login has set it.
    /// </summary>
    public enum UserTypeEnum
    {
        ACCEPTED = UserType.ExternalEmployeeWithActivity
    }
}
