/*
 * Two sort directions for activity locations, implicitly numbered 0 and 1.
 */
namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    public enum ActivityLocationSort
    {
        Ascending,
        Descedning
    }
}
