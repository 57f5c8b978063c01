/*
 * Reply carrying version details under Result: service, storage and TaskFlow versions plus the
 * WSDL URL, alongside the common reply fields.
 */
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.GetCurrentWsdlVersion
{
    public class GetCurrentWsdlVersionResponse : CommonResponse
    {
        public VersionInformation Result { get; set; }
    }

    public class VersionInformation
    {
        public string ServiceVersion { get; set; }
        public string StorageVersion { get; set; }
        public string WSDLUrl { get; set; }
        public string TaskFlowVersion { get; set; }
    }

}
