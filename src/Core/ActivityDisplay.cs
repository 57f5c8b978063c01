/*
 * Display modes for activities; ActivityDesc, All and Timeline all alias Description, value 0.
 */
namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    public enum ActivityDisplay
    {
        Description = 0,
        ActivityCode = 1,
        ActivityDesc = Description,
        All = Description,
        Timeline = Description
	}
}
