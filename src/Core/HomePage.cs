namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// Screens the app can open on; the name is stored in HOMESCREEN and HOMEPAGE.
    /// </summary>
    public enum HomePage
    {
        TASKS,
        BOOKINGS,
        ACTIVITIES
    }
}
