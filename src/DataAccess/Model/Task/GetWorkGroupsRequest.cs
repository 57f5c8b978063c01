/*
 * Empty request type for reading work groups; it carries no fields.
 */
using Newtonsoft.Json;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Task
{
    public class GetWorkGroupsRequest
    {
    }
}
