/*
 * Response returning a list of place ids and a Result flag, on top of the shared CommonResponse
 * fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Common;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login;
using static BELLERA.BRIRITRO.TaskFlow.Core.Constant;

namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Booking
{
    public class PlaceListResponse : CommonResponse
    {
        public List<string> PlaceIds { get; set; }
        public bool Result { get; set; }
    }
}
