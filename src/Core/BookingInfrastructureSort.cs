/*
 * Sort directions where None aliases Ascending, so both compare equal at 0.
 */
namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    public enum BookingInfrastructureSort
    {
        Ascending,
        Descedning,
        None = Ascending
    }
}
