/*
 * Identifiers handed to IAnalyticsService.Track. Most of them name a screen, and a few name an
 * action or a setting value.
 */
namespace BELLERA.BRIRITRO.TaskFlow.Core.Enums
{
    /// <summary>
    /// Analytics events; the name is the event name sent.
    /// </summary>
    public enum EnumAnalytics
    {
        /// <summary>
        /// Members have implicit values counting up from 0, so inserting one shifts the number of
        /// every member after it.
        /// </summary>
        AboutUsPage,
        ActivityFilterPage,
        ActivityListPage,
        AddNewTaskPage,
        AddTaskPage,
        AppTourPage,
        BookingDetailPage,
        BookingFilterPage,
        BookingListPage,
        CalendarPage,
        EditCommentPage,
        EmployeeName,
        HelpPage,
        LoginPage,
        Logout,
        NotificationListPage,
        PlaceListFilterPage,
        PreferencePage,
        QRScanPage,
        RentalDetailPage,
        SearchPage,
        SelectEmployeePage,
        SettingPage,
        TaskDetailpage,
        TaskFilterPage,
        TaskListPage,
        UnAssignedTaskFilter,
        UnAssignedTaskListPage,
        WSDLUrl,
        WebshopId
    }
}
