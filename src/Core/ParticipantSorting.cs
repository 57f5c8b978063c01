/*
 * Participant list filter. ParticipantListPage parses button StyleIds into these names, so
 * renaming a member breaks those buttons.
 */
namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    public enum ParticipantSorting
    {
        All,
        Present,
        Absent
    }
}
