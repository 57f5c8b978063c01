/*
 * Device registration after login: employee, device token and type, shop id and language code.
 */
namespace BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Login
{
    public class SaveUserDetailsRequest
    {
        public string EmployeeId { get; set; }
        public string DeviceToken { get; set; }
        public string ShopId { get; set; }
        public int DeviceType { get; set; }
        public string LanguageCode { get; set; }
    }
}
