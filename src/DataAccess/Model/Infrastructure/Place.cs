/*
 * A place inside an infrastructure, with dressing-room and IsShow flags plus the id and name of
 * its infrastructure.
 */
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Infrastructure
{
    public class Place
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsDressingRoom { get; set; }
        public bool IsShow { get; set; }
        public string InfraId { get; set; }
        public string InfraName { get; set; }
    }
}
