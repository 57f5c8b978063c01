/*
 * Empty request type for fetching locations; it carries no fields.
 */
using Newtonsoft.Json;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Locations
{
    public class GetLocationsRequest
    {
    }
}
