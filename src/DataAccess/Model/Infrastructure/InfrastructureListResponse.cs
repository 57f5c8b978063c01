/*
 * Reply listing infrastructures under the common message and success fields. Each entry carries
 * its nested places, the dates bounding online reservation creation, an untyped location and image
 * URL, and an IsShow flag.
 */
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using System.Collections.Generic;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Infrastructure
{

    public class InfrastructureListResponse : CommonResponse
    {
        public IList<InfrastructureDetails> Infrastructures { get; set; }
    }
    public class InfrastructureDetails
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public object Location { get; set; }
        public string Comment { get; set; }
        public System.DateTime LastChanged { get; set; }
        public IList<Place> Places { get; set; }
        public System.DateTime CreateOnlineReservationFrom { get; set; }
        public System.DateTime CreateOnlineReservationTo { get; set; }
        public object ImageUrl { get; set; }
        public bool IsShow { get; set; }
    }
}
